/*
 * Reads identity, address and photo fields from an identity card through one of five back-ends and
 * exposes them as read-only properties. The constructor picks the back-end once, from the reader
 * name, and fills at most one source: the native reader objects, the SDK reader, a one-row
 * DataTable written by an external reader program, the content returned by the payment terminal,
 * or the COM library object. Each property then checks those sources in a fixed order (native,
 * SDK, table, terminal) and otherwise falls back to the COM map collections. Fill1, Fill2 and
 * Fill3 load those collections on first use and cache them. Dispose releases whichever native and
 * COM objects were created, and ReadEidLegacy turns the properties into tag-wrapped text lines.
 */
using System;
using System.Data;
using System.Linq;
using System.Drawing.Imaging;
using System.Drawing;
using MercatorApi;
using EIDMW;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Net.Sf.Pkcs11;
using System.Runtime.InteropServices;
using MercatorController;
using static ZenmeRio.PayTermCzam;

namespace GalviLix
{
    /// <summary>
    /// Disposable because, depending on the back-end, an instance holds native reader objects, an
    /// SDK reader or COM references that Dispose releases.
    /// </summary>
    public class eId : IDisposable
    {
        // belgian eid
        private EIDlibClass eIDlibClass = null;
        /// <summary>
        /// Identity values from the COM library; null until Fill1 runs on the first access to an
        /// identity property.
        /// </summary>
        private MapCollection mapCollection1 = null;
        /// <summary>
        /// Returned next to mapCollection1 by GetID and released only in Dispose.
        /// </summary>
        private CertifCheck certifCheck1 = null;
        /// <summary>
        /// Address values from the COM library, loaded by Fill2 on the first access to an address
        /// property.
        /// </summary>
        private MapCollection mapCollection2 = null;
        private CertifCheck certifCheck2 = null;
        /// <summary>
        /// Picture values from the COM library, loaded by Fill3 on the first access to Picture.
        /// </summary>
        private MapCollection mapCollection3 = null;
        private CertifCheck certifCheck3 = null;
        // external eid
        private DataTable dt_pos_server = null; // pos ou server
        /// <summary>
        /// Set when the native, SDK or COM initialisation fails; ReadEidLegacy then returns an
        /// empty string. The external-program and terminal branches never set it.
        /// </summary>
        private bool error = false;
        /// <summary>
        /// Card content from the payment terminal; stays null when no terminal is configured or it
        /// returned nothing, so the properties then skip this source.
        /// </summary>
        private eIdContent _czamEidContent = null;

        /// <summary>
        /// Set only by the SDK branch; once set, every property reads through it, even when no card
        /// was found.
        /// </summary>
        private GalviLix.EidSdk.ReadData sdkData = null; // SDK
        private EidNative.Readers nativeReaders = null; // native SDK
        private EidNative.EidCard nativeEidCard = null;
        /// <summary>
        /// Last raw files read by DataFile and AddressFile; overwritten on each access and cleared
        /// in Dispose.
        /// </summary>
        private byte[] nativeFileData = null;
        private byte[] nativeFileAddress = null;

        /// <summary>
        /// Starts true, so the external-program and terminal branches, which never change it,
        /// report a card as inserted.
        /// </summary>
        private bool isCardInserted = true;

        /// <summary>
        /// Same as the two-argument constructor with failures reported through Api.Stop.
        /// </summary>
        public eId(string smartReaderName)
        {
            initiate(smartReaderName, false);
        }

        /// <summary>
        /// When silent is true, the Api.Stop calls that report failures are skipped, so a failure
        /// shows only through IsCardInserted and empty or placeholder field values.
        /// </summary>
        public eId(string smartReaderName, bool silent)
        {
            initiate(smartReaderName, silent);
        }

        /// <summary>
        /// Chooses the back-end from the reader name, compared in upper case: NATIVE, SDK, the
        /// external reader program when it exists next to this assembly, names starting with CZAM
        /// for the payment terminal, and anything else for the COM library. CZAM names are excluded
        /// from the external-program test, so a terminal name always reaches the terminal branch
        /// even when the program is present.
        /// </summary>
        private void initiate(string smartReaderName, bool silent)
        {
            General.TestDll(0);
            // Folder of the executing assembly, where the external reader program is looked for.
            string scriptPath = Api.AddBS(Api.JustPath(Assembly.GetExecutingAssembly().Location));
            if (smartReaderName.ToUpper() == "NATIVE")
            {
                try
                {
                    // Cleared before the wait so that, if WaitForEid throws, IsCardInserted
                    // reports no card; it is set back to true only after a card object is
                    // obtained.
                    isCardInserted = false; // wait for card insertion, no timeout
                    nativeReaders = new EidNative.Readers(EidNative.ReaderScope.User);
                    // Waits up to three seconds. The result is cast to EidCard, which is the
                    // object every native property reads from.
                    nativeEidCard = (EidNative.EidCard)nativeReaders.WaitForEid(new TimeSpan(0, 0, 3));
                    isCardInserted = true;
                }
                catch (Exception e)
                {
                    // nativeEidCard stays null here, so no property takes the native branch.
                    error = true;
                    Api.WaitClear();
                    if (!silent) Api.Stop(Api.Iif_langue(Api.ApiLangue,"Impossible to read the eID !", "Onmogelijk de eId te lezen !", "Impossible de lire l'eID !") + "\r\n" + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
                }
            }
            else if (smartReaderName.ToUpper() == "SDK")
            {
                try
                {
                    // The SDK reader object stays set even when no card is found, so properties
                    // still route through sdkData afterwards.
                    sdkData = new GalviLix.EidSdk.ReadData();
                    isCardInserted = sdkData.IsCardInserted();
                    if (!isCardInserted)
                    {
                        Api.WaitClear();
                        if (!silent) Api.Stop(Api.Iif_langue(Api.ApiLangue,"Impossible to read the eID !", "Onmogelijk de eId te lezen !", "Impossible de lire l'eID !") + "\r\nNO SLOT");
                    }
                    else
                    {
                        // Reading the surname is used as a probe: a null or empty result, or an
                        // exception, counts as an unreadable card and sets isCardInserted to
                        // false.
                        string surname = null;
                        string msgex = "";
                        try
                        {
                            // A failure here is caught by the inner handlers below, not by the
                            // outer one, so error stays false and only the message is shown.
                            surname = sdkData.GetData("surname");
                        }
                        catch (TokenException e)
                        {
                            msgex = e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : "");
                        }
                        catch (Exception e)
                        {
                            msgex = e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : "");
                        }
                        isCardInserted = !string.IsNullOrEmpty(surname);
                        if (string.IsNullOrEmpty(surname))
                        {
                            Api.WaitClear();
                            if (!silent) Api.Stop(Api.Iif_langue(Api.ApiLangue,"Impossible to read the eID !", "Onmogelijk de eId te lezen !", "Impossible de lire l'eID !") + msgex);
                        }
                    }
                }
                catch (Exception e)
                {
                    // error is set only when creating or querying the SDK throws, not when the
                    // card is simply absent or unreadable.
                    error = true;
                    Api.WaitClear();
                    if (!silent) Api.Stop("SmartCard sdk init : " + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
                }
            }
            else if (File.Exists(scriptPath + "GalviLixReader.exe") && !smartReaderName.ToUpper().StartsWith("CZAM") && !(Assembly.GetEntryAssembly() != null && Assembly.GetEntryAssembly().FullName.StartsWith("GalviLixReader")))
            {
                // The branch is skipped when the entry assembly name starts with the reader
                // program's name, so the program does not launch another copy of itself. The
                // program gets the reader name and a temporary XML path, and this process blocks
                // until it exits.
                string fn = Api.TmpFilename("xml");
                Process p=new Process();
                p.StartInfo = new ProcessStartInfo(scriptPath + "GalviLixReader.exe"){UseShellExecute=true};
                // Both arguments are quoted so names with spaces stay single arguments; a blank
                // reader name is sent as the word empty. Example: reader R1 and file x.xml give
                // "R1" "x.xml".
                p.StartInfo.Arguments = "\"" + (smartReaderName == "" ? "empty" : smartReaderName) +  "\" \"" + fn + "\"";

                // This flag becomes true only when starting or waiting for the process throws, and
                // the output file is then ignored even if it exists.
                bool processStarted = false;
                try
                {
                    p.Start();
                    p.WaitForExit();
                }
                catch (Exception e) // toegevoegd voor linux envvironment
                {
                    if (!silent) Api.Stop("Start GalviLixReader.exe : " + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
                    processStarted = true;
                }
                if (!processStarted && File.Exists(fn))
                {
                    // Only the first table of the data set is kept, and every property reads row 0
                    // of it.
                    DataSet ds = Api.DataSetFromXmlFile(fn);
                    if (ds != null)
                        dt_pos_server = ds.Tables[0];
                    // A failed delete is ignored, so the temporary file may remain.
                    try { File.Delete(fn); } catch { } // possible dllomain error ()
                }
                // When the program produced no usable file, an empty table with the same columns
                // is built so that the properties still find the expected columns.
                if (dt_pos_server == null)
                {
                    dt_pos_server = new DataTable("eId");
                    dt_pos_server.Columns.Add("Name", typeof(string));
                    dt_pos_server.Columns.Add("CardNumber", typeof(string));
                    dt_pos_server.Columns.Add("ChipNumber", typeof(string));
                    dt_pos_server.Columns.Add("NationalNumber", typeof(string));
                    dt_pos_server.Columns.Add("FirstName1", typeof(string));
                    dt_pos_server.Columns.Add("FirstName2", typeof(string));
                    dt_pos_server.Columns.Add("FirstName3", typeof(string));
                    dt_pos_server.Columns.Add("BirthPlace", typeof(string));
                    // BirthDate and both validity dates are DateTime columns, which the date
                    // properties read with Convert.ToDateTime.
                    dt_pos_server.Columns.Add("BirthDate", typeof(DateTime));
                    dt_pos_server.Columns.Add("Nationality", typeof(string));
                    dt_pos_server.Columns.Add("Gender", typeof(string));
                    dt_pos_server.Columns.Add("BeginValidityDate", typeof(DateTime));
                    dt_pos_server.Columns.Add("EndValidityDate", typeof(DateTime));
                    dt_pos_server.Columns.Add("Street", typeof(string));
                    dt_pos_server.Columns.Add("HouseNumber", typeof(string));
                    dt_pos_server.Columns.Add("BoxNumber", typeof(string));
                    dt_pos_server.Columns.Add("ZIPCode", typeof(string));
                    dt_pos_server.Columns.Add("Municipality", typeof(string));
                    dt_pos_server.Columns.Add("Country", typeof(string));
                    // Byte array column; the Picture property returns null when this cell holds
                    // DBNull.
                    dt_pos_server.Columns.Add("Picture", typeof(byte[]));
                    // The single row is required: every property reads Rows[0], which would fail
                    // on an empty table.
                    DataRow dr = dt_pos_server.NewRow();
                    Api.DataRowResetContent(dr);
                    dt_pos_server.Rows.Add(dr);
                }
            }
            else if (smartReaderName.ToUpper().StartsWith("CZAM"))
            {
                // Without a shared terminal instance, nothing is read and _czamEidContent stays
                // null.
                if (Globals.payTermCzam == null)
                {
                    if (!silent) Api.Stop(Api.Iif_langue(Api.ApiLangue,"No payment terminal installed !", "Geen betaalterminal geïnstalleerd !", "Aucun terminal de paiement installé !"));
                }
                else
                {
                    // The digits 1, 2 and 3 anywhere in the reader name become three flags; for
                    // example, CZAM13 passes true, false, true. What each flag selects is decided
                    // by RequestEid.
                    eIdContent eidContent = Globals.payTermCzam.RequestEid(smartReaderName.Contains("1"), smartReaderName.Contains("2"), smartReaderName.Contains("3"));
                    if (eidContent == null)
                    {
                        if (!silent) Api.Stop(Api.Iif_langue(Api.ApiLangue,"Impossible to read the eID !", "Onmogelijk de eId te lezen !", "Impossible de lire l'eID !"));
                    }
                    else _czamEidContent = eidContent;
                }
            }
            else
            {
                try
                {
                    eIDlibClass = new EIDlibClass();
                    int outp;
                    // Init takes the reader name and two zeros; any nonzero general status is
                    // treated as a failure.
                    RetStatus retStatus = eIDlibClass.Init(smartReaderName, 0, 0, out outp);
                    if (retStatus.GetGeneral() != 0)
                    {
                        error = true;
                        isCardInserted = false;
                        if (!silent) Api.Stop("SmartCard reader error #" + retStatus.GetGeneral().ToString() + " !");
                    }
                    // The status COM object is released right after its code is read, in both the
                    // success and failure cases.
                    Marshal.ReleaseComObject(retStatus);
                    retStatus = null;
                }
                catch (Exception e)
                {
                    // eIDlibClass may already be assigned when Init throws, and it is then still
                    // released by Dispose.
                    error = true;
                    isCardInserted = false;
                    if (!silent) Api.Stop("SmartCard reader init : " + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
                }
            }
        }

        /// <summary>
        /// Releases every back-end object that was created and sets each reference to null, so a
        /// second call finds nothing left to release.
        /// </summary>
        public void Dispose()
        {
            if (nativeEidCard != null)
            {
                nativeEidCard.Dispose();
                nativeEidCard = null;
            }
            if (nativeReaders != null)
            {
                nativeReaders.Dispose();
                nativeReaders = null;
            }
            nativeFileData = null;
            nativeFileAddress = null;
            if (sdkData != null)
            {
                sdkData.Dispose();
                sdkData = null;
            }
            // The COM map and check objects exist only if the matching Fill method ran; they are
            // released before the library is shut down.
            if (mapCollection1 != null) Marshal.ReleaseComObject(mapCollection1);
            mapCollection1 = null;
            if (certifCheck1 != null) Marshal.ReleaseComObject(certifCheck1);
            certifCheck1 = null;
            if (mapCollection2 != null) Marshal.ReleaseComObject(mapCollection2);
            mapCollection2 = null;
            if (certifCheck2 != null) Marshal.ReleaseComObject(certifCheck2);
            certifCheck2 = null;
            if (mapCollection3 != null) Marshal.ReleaseComObject(mapCollection3);
            mapCollection3 = null;
            if (certifCheck3 != null) Marshal.ReleaseComObject(certifCheck3);
            certifCheck3 = null;
            if (eIDlibClass != null)
            {
                // Exit is called on the library before its last reference is released.
                eIDlibClass.Exit();
                Marshal.ReleaseComObject(eIDlibClass);
                eIDlibClass = null;
            }
        }

        /// <summary>
        /// Loads the identity map through GetID. GetID returns its results through out parameters,
        /// so the instances created just before are replaced by what it returns. If it returns
        /// null, callers return empty or placeholder values and call Fill1 again on the next
        /// access.
        /// </summary>
        private void Fill1()
        {
            mapCollection1 = new MapCollectionClass();
            certifCheck1 = new CertifCheckClass();
            eIDlibClass.GetID(out mapCollection1, out certifCheck1);
        }

        /// <summary>
        /// Loads the address map through GetAddress, independently of the identity map; used by the
        /// address properties in the COM fallback.
        /// </summary>
        private void Fill2()
        {
            mapCollection2 = new MapCollectionClass();
            certifCheck2 = new CertifCheckClass();
            eIDlibClass.GetAddress(out mapCollection2, out certifCheck2);
        }
        /// <summary>
        /// Loads the picture map through GetPicture; used only by the Picture property in the COM
        /// fallback.
        /// </summary>
        private void Fill3()
        {
            mapCollection3 = new MapCollectionClass();
            certifCheck3 = new CertifCheckClass();
            eIDlibClass.GetPicture(out mapCollection3, out certifCheck3);
        }

        /// <summary>
        /// Parses a yyyymmdd value from the COM library; for example, 19850317 becomes 17 March
        /// 1985. Any other length, non-numeric text or impossible day or month gives 1 January
        /// 1900, the placeholder date used throughout this class.
        /// </summary>
        private DateTime toDate(object ox)
        {
            string s=ox.ToString();
            if(s.Length==8) // Yyyymmdd
            {
                try
                {
                    return new DateTime(int.Parse(s.Substring(0, 4)), int.Parse(s.Substring(4, 2)), int.Parse(s.Substring(6, 2)));
                }
                catch
                {
                    return new DateTime(1900, 1, 1);
                }
            }
            else
            {
                return new DateTime(1900, 1, 1);
            }
        }
        private DateTime toDateNative(string s)
        {
            if (s.Length ==10) // dd-mm-yyyy
            {
                try
                {
                    return new DateTime(int.Parse(Api.RightInternal(s,4)), int.Parse(s.Substring(3, 2)), int.Parse(Api.LeftInternal(s,2)));
                }
                catch
                {
                    return new DateTime(1900, 1, 1);
                }
            }
            else
            {
                return new DateTime(1900, 1, 1);
            }
        }
        private DateTime toDate2Native(string s)  // validity begin/end date yymmdd
        {
            if (s.Length >= 8)
            {
                int yyyy=Api.ValSafeInt(Api.LeftInternal(s,2));
                if (yyyy < DateTime.Now.Year - 2000) yyyy += 2000; else yyyy += 1900;
                int mm = Api.ValSafeInt(s.Substring(2,2));
                int dd = Api.ValSafeInt(s.Substring(4,2));
                try
                {
                    return new DateTime(yyyy, mm, dd);
                }
                catch
                {
                    return new DateTime(1900, 1, 1);
                }
            }
            else
            {
                return new DateTime(1900, 1, 1);
            }
        }
        /// <summary>
        /// Parses an exactly ten-character dd-mm-yyyy value from the SDK at fixed positions,
        /// without checking the separators; for example, 05-11-2020 becomes 5 November 2020. A
        /// combination DateTime rejects, such as month 13, and any other length both give 1 January
        /// 1900.
        /// </summary>
        private DateTime toDateSdk(string s)
        {
            if (s.Length == 10) // dd-mm-yyyy
            {
                int dd = Api.ValSafeInt(Api.LeftInternal(s, 2));
                int mm = Api.ValSafeInt(s.Substring(3, 2));
                int yyyy = Api.ValSafeInt(s.Substring(6, 4));
                try
                {
                    return new DateTime(yyyy,mm,dd);
                }
                catch
                {
                    return new DateTime(1900, 1, 1);
                }
            }
            else
            {
                return new DateTime(1900, 1, 1);
            }
        }

        /// <summary>
        /// Reflects the last check made during construction; it is not refreshed later.
        /// </summary>
        public bool IsCardInserted
        {
            get { return isCardInserted; }
        }

        /// <summary>
        /// Every field property checks the sources in the same order: native card, SDK, external
        /// table, terminal content, and finally the COM identity map loaded on demand. Names and
        /// places from the COM maps pass through Api.DecodeFromUtf8, while number-like fields are
        /// returned as stored.
        /// </summary>
        public string Name
        {
            get
            {
                if (nativeEidCard != null) return nativeEidCard.Identity.Surname; // geen isoconverter nodig (zit in eIDMW.dll))
                else if (sdkData != null) return sdkData.GetSurname();
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["Name"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.name;
                else
                {
                    // Fill1 normally runs once per instance; it runs again only if the earlier
                    // GetID call left mapCollection1 null.
                    if (mapCollection1 == null) Fill1();
                    if (mapCollection1 == null) return "";
                    else return Api.DecodeFromUtf8(mapCollection1.GetValue("Name").ToString());
                }
            }
        }

        public string CardNumber
        {
            get
            {
                if (nativeEidCard != null) return nativeEidCard.Identity.CardNr;
                else if (sdkData != null) return sdkData.GetData("card_number");
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["CardNumber"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.cardNumber;
                else
                {
                    if (mapCollection1 == null) Fill1();
                    if (mapCollection1 == null) return "";
                    else return Api.DecodeFromUtf8(mapCollection1.GetValue("CardNumber").ToString());
                }
            }
        }

        public string ChipNumber
        {
            get
            {
                // The native chip number is a byte array and is turned into text by
                // Api.BytesToString.
                if (nativeEidCard != null) return Api.BytesToString(nativeEidCard.Identity.ChipNr);
                else if (sdkData != null) return sdkData.GetData("chip_number");
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["ChipNumber"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.chipNumber;
                else
                {
                    if (mapCollection1 == null) Fill1();
                    if (mapCollection1 == null) return "";
                    else return mapCollection1.GetValue("ChipNumber").ToString();
                }
            }
        }

        public string NationalNumber
        {
            get
            {
                if (nativeEidCard != null) return nativeEidCard.Identity.NationalNr;
                else if (sdkData != null) return sdkData.GetData("national_number");
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["NationalNumber"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.nationalNumber;
                else
                {
                    if (mapCollection1 == null) Fill1();
                    if (mapCollection1 == null) return "";
                    else return mapCollection1.GetValue("NationalNumber").ToString();
                }
            }
        }

        public string FirstName1
        {
            get
            {
                if (nativeEidCard != null)
                {
                    // The native and SDK back-ends give all given names in one space-separated
                    // string, and this property takes the first word. For example, "X Y" gives X,
                    // and an empty string gives an empty result.
                    string[] spl = nativeEidCard.Identity.FirstNames.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (spl.Length > 0) return spl[0]; else return "";
                }
                else if (sdkData != null)
                {
                    string[] spl = sdkData.GetData("firstnames").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (spl.Length > 0) return spl[0]; else return "";
                }
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["FirstName1"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.firstName1;
                else
                {
                    if (mapCollection1 == null) Fill1();
                    if (mapCollection1 == null) return "";
                    else return Api.DecodeFromUtf8(mapCollection1.GetValue("FirstName1").ToString());
                }
            }
        }

        public string FirstName2
        {
            get
            {
                if (nativeEidCard != null)
                {
                    // Takes the second word of the combined given names; for example, "X Y Z"
                    // gives Y, and fewer than two words gives an empty result.
                    string[] spl = nativeEidCard.Identity.FirstNames.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (spl.Length > 1) return spl[1]; else return "";
                }
                else if (sdkData != null)
                {
                    string[] spl = sdkData.GetData("firstnames").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (spl.Length > 1) return spl[1]; else return "";
                }
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["FirstName2"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.firstName2;
                else
                {
                    if (mapCollection1 == null) Fill1();
                    if (mapCollection1 == null) return "";
                    else return Api.DecodeFromUtf8(mapCollection1.GetValue("FirstName2").ToString());
                }
            }
        }

        public string FirstName3
        {
            get
            {
                // The native and SDK back-ends provide only the first letter of the third given
                // name, while the other sources return their stored FirstName3 value.
                if (nativeEidCard != null) return nativeEidCard.Identity.FirstLetterOfThirdGivenName;
                else if (sdkData != null) return sdkData.GetData("first_letter_of_third_given_name");
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["FirstName3"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.firstName3;
                else
                {
                    if (mapCollection1 == null) Fill1();
                    if (mapCollection1 == null) return "";
                    else return Api.DecodeFromUtf8(mapCollection1.GetValue("FirstName3").ToString());
                }
            }
        }

        public string BirthPlace
        {
            get
            {
                if (nativeEidCard != null) return nativeEidCard.Identity.LocationOfBirth;
                else if (sdkData != null) return sdkData.GetData("location_of_birth");
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["BirthPlace"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.birthPlace;
                else
                {
                    if (mapCollection1 == null) Fill1();
                    if (mapCollection1 == null) return "";
                    else return Api.DecodeFromUtf8(mapCollection1.GetValue("BirthPlace").ToString());
                }
            }
        }

        public DateTime BirthDate
        {
            get
            {
                // The native and terminal sources already return DateTime, the table cell is
                // converted, and COM text goes through toDate, so an unreadable COM date becomes 1
                // January 1900.
                if (nativeEidCard != null) return nativeEidCard.Identity.DateOfBirth;
                else if (sdkData != null) return sdkData.GetDateOfBirth();
                else if (dt_pos_server != null) return Convert.ToDateTime(dt_pos_server.Rows[0]["BirthDate"]);
                else if (_czamEidContent != null) return _czamEidContent.birthDate;
                else
                {
                    if (mapCollection1 == null) Fill1();
                    if (mapCollection1 == null) return new DateTime(1900, 1, 1);
                    else return toDate(mapCollection1.GetValue("BirthDate"));
                }
            }
        }

        public string Nationality
        {
            get
            {
                if (nativeEidCard != null) return nativeEidCard.Identity.Nationality;
                else if (sdkData != null) return sdkData.GetData("nationality");
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["Nationality"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.nationality;
                else
                {
                    if (mapCollection1 == null) Fill1();
                    if (mapCollection1 == null) return "";
                    else return mapCollection1.GetValue("Nationality").ToString();
                }
            }
        }

        public string Gender
        {
            get
            {
                // The native gender value is converted to text and cut to its first character.
                if (nativeEidCard != null) return nativeEidCard.Identity.Gender.ToString().Substring(0,1);
                else if (sdkData != null) return sdkData.GetData("gender");
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["Gender"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.gender;
                else
                {
                    if (mapCollection1 == null) Fill1();
                    if (mapCollection1 == null) return "";
                    else return mapCollection1.GetValue("Gender").ToString();
                }
            }
        }

        public DateTime BeginValidityDate
        {
            get
            {
                if (nativeEidCard != null) return nativeEidCard.Identity.ValidityBeginDate;
                else if (sdkData != null) return toDateSdk(sdkData.GetData("validity_begin_date"));
                else if (dt_pos_server != null) return Convert.ToDateTime(dt_pos_server.Rows[0]["BeginValidityDate"]);
                else if (_czamEidContent != null) return _czamEidContent.beginValidityDate;
                else
                {
                    if (mapCollection1 == null) Fill1();
                    if (mapCollection1 == null) return new DateTime(1900, 1, 1);
                    else return toDate(mapCollection1.GetValue("BeginValidityDate"));
                }
            }
        }

        public DateTime EndValidityDate
        {
            get
            {
                if (nativeEidCard != null) return nativeEidCard.Identity.ValidityEndDate;
                else if (sdkData != null) return toDateSdk(sdkData.GetData("validity_end_date"));
                else if (dt_pos_server != null) return Convert.ToDateTime(dt_pos_server.Rows[0]["EndValidityDate"]);
                else if (_czamEidContent != null) return _czamEidContent.endValidityDate;
                else
                {
                    if (mapCollection1 == null) Fill1();
                    if (mapCollection1 == null) return new DateTime(1900, 1, 1);
                    else return toDate(mapCollection1.GetValue("EndValidityDate"));
                }
            }
        }

        public string Street
        {
            get
            {
                // The native and SDK back-ends return street and number as one string, and
                // HouseNumber and BoxNumber return empty for them.
                if (nativeEidCard != null) return nativeEidCard.Address.StreetAndNumber;
                else if (sdkData != null) return sdkData.GetData("address_street_and_number");
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["Street"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.street;
                else
                {
                    // Address properties read the second map, loaded by Fill2 the first time any
                    // of them needs it.
                    if (mapCollection2 == null) Fill2();
                    if (mapCollection2 == null) return "";
                    else return Api.DecodeFromUtf8(mapCollection2.GetValue("Street").ToString());
                }
            }
        }

        public string HouseNumber
        {
            get
            {
                // Always empty for the native and SDK back-ends, whose street value already
                // includes the number.
                if (sdkData != null || nativeEidCard != null) return "";
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["HouseNumber"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.houseNumber;
                else
                {
                    if (mapCollection2 == null) Fill2();
                    if (mapCollection2 == null) return "";
                    else return mapCollection2.GetValue("HouseNumber").ToString();
                }
            }
        }

        public string BoxNumber
        {
            get
            {
                // Always empty for the native and SDK back-ends, which have no separate box number
                // field here.
                if (sdkData != null || nativeEidCard != null) return "";
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["BoxNumber"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.boxNumber;
                else
                {
                    if (mapCollection2 == null) Fill2();
                    if (mapCollection2 == null) return "";
                    else return mapCollection2.GetValue("BoxNumber").ToString();
                }
            }
        }

        public string ZIPCode
        {
            get
            {
                // The postcode is returned as text from every source, without conversion.
                if (nativeEidCard != null) return nativeEidCard.Address.Zip;
                else if (sdkData != null) return sdkData.GetData("address_zip");
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["ZIPCode"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.zIPCode;
                else
                {
                    if (mapCollection2 == null) Fill2();
                    if (mapCollection2 == null) return "";
                    else return mapCollection2.GetValue("ZIPCode").ToString();
                }
            }
        }

        public string Municipality
        {
            get
            {
                if (nativeEidCard != null) return nativeEidCard.Address.Municipality; // geen isoconverter nodig (zit in eIDMW.dll))
                else if (sdkData != null) return sdkData.GetData("address_municipality");
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["Municipality"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.municipality;
                else
                {
                    if (mapCollection2 == null) Fill2();
                    if (mapCollection2 == null) return "";
                    else return Api.DecodeFromUtf8(mapCollection2.GetValue("Municipality").ToString());
                }
            }
        }

        public string Country
        {
            get
            {
                // Always empty for the native and SDK back-ends, which have no country field here.
                if (sdkData != null || nativeEidCard != null) return "";
                else if (dt_pos_server != null) return dt_pos_server.Rows[0]["Country"].ToString();
                else if (_czamEidContent != null) return _czamEidContent.country;
                else
                {
                    if (mapCollection2 == null) Fill2();
                    if (mapCollection2 == null) return "";
                    else return Api.DecodeFromUtf8(mapCollection2.GetValue("Country").ToString());
                }
            }
        }

        public byte[] Picture
        {
            get
            {
                // A DBNull cell in the external table or the COM map gives null instead of a
                // failed cast to byte[]; the native and SDK bytes are returned as they come.
                if (nativeEidCard != null) return nativeEidCard.Picture;
                else if (sdkData != null) return sdkData.GetFile("PHOTO_FILE");
                else if (dt_pos_server != null && dt_pos_server.Rows[0]["Picture"] == DBNull.Value) return null;
                else if (dt_pos_server != null) return (byte[])dt_pos_server.Rows[0]["Picture"];
                else if (_czamEidContent != null) return _czamEidContent.picture;
                else
                {
                    // The picture uses the third map, loaded by Fill3 only when the picture is
                    // requested.
                    if (mapCollection3 == null) Fill3();
                    if (mapCollection3 == null) return null;
                    else
                        if (mapCollection3.GetValue("Picture") == DBNull.Value) return null; else return (byte[])mapCollection3.GetValue("Picture");
                }
            }
        }
        /// <summary>
        /// Raw identity file bytes, available only from the native and SDK back-ends; other sources
        /// return null. The native card is read again on every access, and the latest bytes are
        /// kept in nativeFileData.
        /// </summary>
        public byte[] DataFile
        {
            get
            {
                if (nativeEidCard != null)
                {
                    nativeFileData = nativeEidCard.ReadRaw(EidNative.EidFile.Id);
                    return nativeFileData;
                }
                else if (sdkData != null) return sdkData.GetFile("DATA_FILE");
                else return null;
            }
        }
        /// <summary>
        /// Raw address file bytes, available only from the native and SDK back-ends. Each native
        /// access re-reads the card and stores the result in nativeFileAddress.
        /// </summary>
        public byte[] AddressFile
        {
            get
            {
                if (nativeEidCard != null)
                {
                    nativeFileAddress = nativeEidCard.ReadRaw(EidNative.EidFile.Address);
                    return nativeFileAddress;
                }
                else if (sdkData != null) return sdkData.GetFile("ADDRESS_FILE");
                else return null;
            }
        }

        /// <summary>
        /// Decodes the Picture bytes with System.Drawing and writes them to fileName in the given
        /// format. A failure to decode or save is reported through Api.Stop instead of being thrown
        /// to the caller.
        /// </summary>
        public void SavePicture(string fileName, ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream(Picture ?? new byte[0]))
            {
                try
                {
                    // The memory stream stays open until after Save, because an Image created by
                    // Image.FromStream needs its stream for as long as it is used.
                    using (Image img = Image.FromStream(ms))
                        img.Save(fileName, format);
                }
                catch (Exception e) // toegevoegd voor linux environment
                {
                    Api.Stop("eId.SavePicture : " + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
                }
            }
        }

        /// <summary>
        /// Builds one tag-wrapped line per field, each ending in CRLF, with dates written as
        /// yyyyMMdd; for example, &lt;BirthDate&gt;19850317&lt;/BirthDate&gt;. Returns empty when
        /// initialisation set error. Reading the properties here can trigger the lazy Fill1 and
        /// Fill2 loads. Gender and the picture are not included.
        /// </summary>
        [Obsolete("Do not use if Mercator v8.0 or above")]
        public string ReadEidLegacy()
        {
            if (error) return "";
            return "<Name>" + Name + "</Name>" + "\r\n" +
                    "<CardNumber>" + CardNumber + "</CardNumber>" + "\r\n" +
                    "<ChipNumber>" + ChipNumber + "</ChipNumber>" + "\r\n" +
                    "<NationalNumber>" + NationalNumber + "</NationalNumber>" + "\r\n" +
                    "<FirstName1>" + FirstName1 + "</FirstName1>" + "\r\n" +
                    "<FirstName2>" + FirstName2 + "</FirstName2>" + "\r\n" +
                    "<FirstName3>" + FirstName3 + "</FirstName3>" + "\r\n" +
                    "<BirthPlace>" + BirthPlace + "</BirthPlace>" + "\r\n" +
                    "<BirthDate>" + BirthDate.ToString("yyyyMMdd") + "</BirthDate>" + "\r\n" +
                    "<Nationality>" + Nationality + "</Nationality>" + "\r\n" +
                    "<BeginValidityDate>" + BeginValidityDate.ToString("yyyyMMdd") + "</BeginValidityDate>" + "\r\n" +
                    "<EndValidityDate>" + EndValidityDate.ToString("yyyyMMdd") + "</EndValidityDate>" + "\r\n" +
                    "<Street>" + Street + "</Street>" + "\r\n" +
                    "<HouseNumber>" + HouseNumber + "</HouseNumber>" + "\r\n" +
                    "<BoxNumber>" + BoxNumber + "</BoxNumber>" + "\r\n" +
                    "<ZIPCode>" + ZIPCode + "</ZIPCode>" + "\r\n" +
                    "<Municipality>" + Municipality + "</Municipality>" + "\r\n" +
                    "<Country>" + Country + "</Country>" + "\r\n";
        }

        private byte[] subBytes(byte[] bb, int start, int len)
        {
            byte[] rv=new byte[len];
            Array.Copy(bb, start, rv, 0, len);
            return rv;
        }
        private string getField(string s, int n)
        {
            StringBuilder sb = new StringBuilder();
            if (Globals._params != null && Globals._params.ContainsKey("DEBUGEID") && Globals._params["DEBUGEID"] == "OUI") Api.StrToFile("\r\n" + s, "debugeid.txt", true);  //DEBUG UNIQUEMENT
            int i = 0;
            if (s.Length > 2 && isDelimiter(s[i]))
            {
                sb.Append("|");
                i++;
                if (isDelimiter(s[i])) i++;
            }
            while (i < s.Length - 2)
            {
                if (isDelimiter(s[i]) && isDelimiter(s[i + 1]))
                {
                    sb.Append("|");
                    i += 2;
                }
                else
                {
                    sb.Append(s[i]);
                    i++;
                }
            }
            return Api.StrExtract(sb.ToString(), "|", "|", n).TrimEnd();
        }
        private bool isDelimiter(char c)
        {
            return c < 32 || c == 42 || c == 34;
        }
    }
}
