/*
 * Stand-in for EIDMW, the COM interop of the Windows eID middleware that eId's last back-end
 * calls. The middleware (and COM) can't be had here: creating EIDlibClass fails as a COM class
 * that isn't registered does on Windows (REGDB_E_CLASSNOTREG), so eId reports its "SmartCard
 * reader init" failure; the other members are never reached.
 */
using System;
using System.Runtime.InteropServices;

namespace EIDMW
{
    public class RetStatus
    {
        private readonly int general;
        internal RetStatus(int general) { this.general = general; }
        public int GetGeneral() => general;
    }

    public interface MapCollection
    {
        object GetValue(string key);
    }

    public class MapCollectionClass : MapCollection
    {
        public object GetValue(string key) => DBNull.Value;
    }

    public interface CertifCheck { }

    public class CertifCheckClass : CertifCheck { }

    public class EIDlibClass
    {
        public EIDlibClass()
        {
            throw new COMException("Retrieving the COM class factory for the eID middleware failed: class not registered.", unchecked((int)0x80040154));
        }

        /// <summary>Never reached: the constructor refuses.</summary>
        public RetStatus Init(string readerName, int ocsp, int crl, out int handle)
        {
            handle = 0;
            return new RetStatus(1);
        }

        public void Exit() { }

        public void GetID(out MapCollection map, out CertifCheck check) { map = new MapCollectionClass(); check = new CertifCheckClass(); }
        public void GetAddress(out MapCollection map, out CertifCheck check) { map = new MapCollectionClass(); check = new CertifCheckClass(); }
        public void GetPicture(out MapCollection map, out CertifCheck check) { map = new MapCollectionClass(); check = new CertifCheckClass(); }
    }
}
