/*
 * The SDK back-end of eId: the eID card read through the PKCS#11 module of the eID middleware
 * (Pkcs11Interop). The card's fields are public data objects of the token, found by label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;
using Net.Sf.Pkcs11;

namespace GalviLix.EidSdk
{
    /// <summary>
    /// Opens one read-only session on the first slot that holds a token when constructed; GetFile
    /// reads data objects through that session, and Dispose closes the session before the library.
    /// </summary>
    public class ReadData : IDisposable
    {
        /// <summary>The middleware's PKCS#11 module.</summary>
        static string ModuleName => Environment.OSVersion.Platform == PlatformID.Unix ? "libbeidpkcs11.so.0" : "beidpkcs11.dll";

        private IPkcs11Library library;
        private ISession session;

        public ReadData()
        {
            Pkcs11InteropFactories factories = new Pkcs11InteropFactories();
            library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, ModuleName, AppType.SingleThreaded);
            // The slot list is read only here, so a card inserted afterwards is not seen: session
            // stays null, and IsCardInserted reports that.
            ISlot slot = library.GetSlotList(SlotsType.WithTokenPresent).FirstOrDefault();
            if (slot != null) session = slot.OpenSession(SessionType.ReadOnly);
        }

        public bool IsCardInserted() => session != null;

        /// <exception cref="TokenException">the token can't be read</exception>
        public byte[] GetFile(string label)
        {
            if (session == null) throw new TokenException("No card");
            try
            {
                List<IObjectAttribute> template = new List<IObjectAttribute>
                {
                    session.Factories.ObjectAttributeFactory.Create(CKA.CKA_CLASS, CKO.CKO_DATA),
                    session.Factories.ObjectAttributeFactory.Create(CKA.CKA_LABEL, label)
                };
                // Only the first data object with the label is used; none gives null, which
                // GetData turns into an empty string.
                IObjectHandle found = session.FindAllObjects(template).FirstOrDefault();
                if (found == null) return null;
                return session.GetAttributeValue(found, new List<CKA> { CKA.CKA_VALUE })[0].GetValueAsByteArray();
            }
            catch (Pkcs11Exception e)
            {
                // PKCS#11 errors are rethrown as TokenException, with the original as the inner
                // exception.
                throw new TokenException(e.Message, e);
            }
        }

        public string GetData(string label)
        {
            byte[] value = GetFile(label);
            return value == null ? "" : Encoding.UTF8.GetString(value);
        }

        public string GetSurname() => GetData("surname");

        /// <summary>
        /// The date is parsed the same way the native reader parses it; an unreadable date gives
        /// 1900-01-01.
        /// </summary>
        public DateTime GetDateOfBirth() => EidNative.Identity.BirthDate(GetData("date_of_birth"));

        public void Dispose()
        {
            session?.Dispose();
            // Nulling the fields makes a second Dispose do nothing.
            session = null;
            library?.Dispose();
            library = null;
        }
    }
}
