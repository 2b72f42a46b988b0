/*
 * What the driver's classes share and nothing else in the tree defines: the driver's constants
 * (connection and session states, operations, events, languages, property tables), the event
 * interfaces and delegates, the command, status and device-event numbers its callers compare,
 * the language numbers of the error texts, the DES cipher of the card data, the application
 * list, and the log levels.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace pelrorix
{
    /// <summary>
    /// DriverConstants inherits the members of ExceptionCodes, so code that names DriverConstants
    /// reaches the exception codes and these constants through one class.
    /// </summary>
    public class DriverConstants : ExceptionCodes
    {
        public const int EFT_E_NONE = 0;

        // connection states; the session states are the same numbers
        public const int EFT_STATUS_IDLE = 0;
        public const int EFT_STATUS_SETTINGUP = 1;
        public const int EFT_STATUS_CONNECTED = 2;
        public const int EFT_STATUS_TRANSACTION_WAIT = 3;
        public const int EFT_STATUS_WAIT_SECONDARY_RESULTS = 4;
        public const int EFT_STATUS_ERROR = 5;
        /// <summary>
        /// The session names give the connection numbers these meanings: READY is 2 (CONNECTED),
        /// EXECUTING 3, PREPARED 4 and EXCEPTION 5. IDLE (0) and SETTINGUP (1) have no session
        /// name.
        /// </summary>
        public const int EFT_STATE_READY = EFT_STATUS_CONNECTED;
        public const int EFT_STATE_EXECUTING = EFT_STATUS_TRANSACTION_WAIT;
        public const int EFT_STATE_PREPARED = EFT_STATUS_WAIT_SECONDARY_RESULTS;
        public const int EFT_STATE_EXCEPTION = EFT_STATUS_ERROR;

        // operations: the element names of the requests
        public const string EFT_OPERATION_TRANSACTION_START = "transaction-start";
        public const string EFT_OPERATION_TRANSACTION_FINISH = "transaction-finish";
        public const string EFT_OPERATION_TRANSACTION_P_COMMIT_REQUEST = "transaction-pcommit-request";
        public const string EFT_OPERATION_OPEN_REQUEST = "open-request";
        public const string EFT_OPERATION_CLOSE_REQUEST = "close-request";
        public const string EFT_OPERATION_PRINT_REQUEST = "print-request";
        public const string EFT_OPERATION_QUERY_STATUS = "query-status";
        public const string EFT_OPERATION_BALANCE_REQUEST = "balance-request";
        public const string EFT_OPERATION_DEVICE_CONTROL_REQUEST = "device-control-request";
        public const string EFT_OPERATION_DEVICE_ACCESS_REQUEST = "device-access-request";
        public const string EFT_OPERATION_ICC_CONTROL_REQUEST = "icc-control-request";
        public const string EFT_OPERATION_VALIDATION_REQUEST = "validation-request";

        public const int EFT_COMMAND_NONE = 0;
        public const int EFT_EVENT_NONE = 0;
        /// <summary>
        /// The card events take the DeviceEvents values, so CARD_READ is 2 (LOAD) and CARD_RETAINED
        /// is 4 (RETAIN). Because these are const, an assembly compiled against them keeps the old
        /// numbers until it is rebuilt, even if the enum changes.
        /// </summary>
        public const int EFT_EVENT_CARD_READ = (int)DeviceEvents.LOAD;
        public const int EFT_EVENT_CARD_RETAINED = (int)DeviceEvents.RETAIN;

        // events a caller may have marshalled to its thread (flags)
        public const int EFT_ME_EV_EVENT_STATE_CHANGED = 1;
        public const int EFT_ME_EV_EVENT_ERROR = 2;
        public const int EFT_ME_EV_EVENT_OP_COMPLETE = 4;
        public const int EFT_ME_EV_EVENT_DEVICE_EVENT = 8;
        public const int EFT_ME_EV_EVENT_DEVICE_MESSAGE = 16;

        // languages of the error texts
        public const int EFT_E_LANG_EN = 0;
        /// <summary>
        /// Every language except English and Bulgarian takes its number from ExceptionDescriptions.
        /// English is 0, which ExceptionDescriptions does not define. Bulgarian is the literal 12,
        /// one above SPANISH (11).
        /// </summary>
        public const int EFT_E_LANG_DE = ExceptionDescriptions.GERMAN;
        public const int EFT_E_LANG_FR = ExceptionDescriptions.FRENCH;
        public const int EFT_E_LANG_IT = ExceptionDescriptions.ITALIAN;
        public const int EFT_E_LANG_PL = ExceptionDescriptions.POLISH;
        public const int EFT_E_LANG_HU = ExceptionDescriptions.HUNGARIAN;
        public const int EFT_E_LANG_SL = ExceptionDescriptions.SLOVENIAN;
        public const int EFT_E_LANG_HR = ExceptionDescriptions.CROATIAN;
        public const int EFT_E_LANG_CS = ExceptionDescriptions.CZECH;
        public const int EFT_E_LANG_SK = ExceptionDescriptions.SLOVAKIAN;
        public const int EFT_E_LANG_RO = ExceptionDescriptions.ROMANIAN;
        public const int EFT_E_LANG_BG = 12;
        public const int EFT_E_LANG_SP = ExceptionDescriptions.SPANISH;

        // property tables; the written ones (RPT, PAR, IFSF) from RPT up
        public const int EFT_TABLE_DATAWIN = 1;
        public const int EFT_TABLE_TEQDEVEVENT = 2;
        public const int EFT_TABLE_RPT = 3;
        public const int EFT_TABLE_PAR = 4;
        public const int EFT_TABLE_IFSF = 5;

        /// <summary>
        /// Property indexes start again at 0 in each table, so an index means nothing without its
        /// table. Index 0 is TERMINALID in PAR, TEXT in IFSF, ACCT_DEPT in RPT, and both
        /// DVERRCODE_0 and DEVAPPKEY_0 among the IND names.
        /// </summary>
        public const int EFT_PROP_PAR_TERMINALID = 0;
        public const int EFT_PROP_PAR_ECRID = 1;
        public const int EFT_PROP_PAR_REFNUM = 2;
        public const int EFT_PROP_PAR_AMOUNT = 3;
        public const int EFT_PROP_PAR_CURR_C = 4;
        public const int EFT_PROP_PAR_CURR_E = 5;
        public const int EFT_PROP_PAR_ACTOR = 6;
        public const int EFT_PROP_PAR_ACTOR_PWD = 7;
        public const int EFT_PROP_PAR_CPMETHOD = 8;
        public const int EFT_PROP_IFSF_TEXT = 0;
        public const int EFT_PROP_IFSF_RESOURCE = 1;
        public const int EFT_PROP_IFSF_TIMEOUT = 2;
        public const int EFT_PROP_IFSF_INPUT_MIN = 3;
        public const int EFT_PROP_IFSF_INPUT_MAX = 4;
        public const int EFT_PROP_IFSF_CONTEXTID = 5;
        public const int EFT_PROP_IFSF_LAST_TRY = 6;
        public const int EFT_PROP_IFSF_SUCCESS_INDICATOR = 7;
        /// <summary>
        /// Each IND name ends in its own value: DVPPKEYOKCNT_8 is 8.
        /// </summary>
        public const int EFT_PROP_IND_DVERRCODE_0 = 0;
        public const int EFT_PROP_IND_DVPPSER_1 = 1;
        public const int EFT_PROP_IND_DVPPPROD_2 = 2;
        public const int EFT_PROP_IND_DVRFSVERS_3 = 3;
        public const int EFT_PROP_IND_DVMCRSER_4 = 4;
        public const int EFT_PROP_IND_DVMCRPROD_5 = 5;
        public const int EFT_PROP_IND_DVMCRSW_6 = 6;
        public const int EFT_PROP_IND_DVMCRRDCYC_7 = 7;
        public const int EFT_PROP_IND_DVPPKEYOKCNT_8 = 8;
        public const int EFT_PROP_IND_DEVAPPKEY_0 = 0;
        public const int EFT_PROP_RPT_ACCT_DEPT = 0;
        public const int EFT_PROP_RPT_ACCT_PERIOD = 1;
        public const int EFT_PROP_RPT_DEVICE_TYPE = 2;
        public const int EFT_PROP_RPT_KTU_CODE = 3;
        public const int EFT_PROP_RPT_STAT_CODE = 4;
        public const int EFT_PROP_RPT_WS_NO = 5;
    }

    /// <summary>
    /// The numbers of the error texts' languages (English is the default case, Bulgarian 12).
    /// </summary>
    public static class ExceptionDescriptions
    {
        public const int GERMAN = 1;
        public const int FRENCH = 2;
        public const int ITALIAN = 3;
        public const int POLISH = 4;
        public const int HUNGARIAN = 5;
        public const int SLOVENIAN = 6;
        public const int CROATIAN = 7;
        public const int CZECH = 8;
        public const int SLOVAKIAN = 9;
        public const int ROMANIAN = 10;
        public const int SPANISH = 11;
    }

    /// <summary>
    /// A listener implements all five callbacks; each has a delegate with the same parameters
    /// declared below.
    /// </summary>
    public interface DriverEventsInterface
    {
        void OnStatusChange(int statusCode);
        void OnError(int exceptionCode, string exceptionMessage);
        void OnCommandComplete(int exceptionCode);
        void OnDeviceEvent(int deviceEventCode, string deviceApplicationKey);
        void OnDeviceMsg(int deviceMsgCode, string deviceMsg);
    }

    public interface SocketHandlerClient
    {
        void OnReceiveData(string data);
        void OnSocketEvent(int ev, int error);
    }

    /// <summary>
    /// These delegates match the interface methods one to one: OnErrorDelegate takes the (int,
    /// string) of OnError. So any implementation's method can be wrapped as its delegate.
    /// </summary>
    public delegate void OnStatusChangeDelegate(int statusCode);
    public delegate void OnErrorDelegate(int exceptionCode, string exceptionMessage);
    public delegate void OnCommandCompleteDelegate(int exceptionCode);
    public delegate void OnDeviceEventDelegate(int deviceEventCode, string deviceApplicationKey);
    public delegate void OnDeviceMsgDelegate(int deviceMsgCode, string deviceMsg);

    /// <summary>The command a completion reports (OnCommandComplete, CompletedCommand).</summary>
    public enum Commands { OPEN = 1, CLOSE = 2, TRANSACTION = 3, COMMIT = 4, PARTIALCOMMIT = 5, QUERYSTATUS = 6, BALANCE = 7, DEVICECONTROL = 8, ICC = 9, VALIDATION = 10, DEVICEACCESS = 11, PRINT = 12 }

    /// <summary>The terminal's device-status-code.</summary>
    public enum Status { STATUS_CLOSED = 0, STATUS_OPEN = 1, STATUS_BUSY = 2, STATUS_NOANSWER = 3, STATUS_NOT_INIT = 4 }

    /// <summary>The card reader's device-event-code (0: no event).</summary>
    public enum DeviceEvents { EMPTY = 1, LOAD = 2, EJECT = 3, RETAIN = 4 }

    /// <summary>
    /// The card data the gateway and the driver exchange (track 2, card number, the receipt's
    /// TURC): DES, as upper-case hexadecimal text.
    /// </summary>
    public class CipherDES
    {
        /// <summary>
        /// The key is the string's eight ASCII bytes, which is DES's key size. Both methods pass
        /// these bytes as the key and again as the IV, so the two methods stay a matching pair.
        /// </summary>
        private static readonly byte[] key = Encoding.ASCII.GetBytes("pelrorix");

        /// <summary>
        /// The text is encoded as UTF-8 and encrypted with DES's .NET defaults, CBC with PKCS7
        /// padding, so the output is always a whole number of 8-byte blocks. Five characters become
        /// 8 bytes, which is 16 hex digits. BitConverter writes "AB-CD-…", and removing the dashes
        /// leaves upper-case hex. Null text throws.
        /// </summary>
        public string DESEncrypt(string text)
        {
            using (DES des = DES.Create())
            using (ICryptoTransform encryptor = des.CreateEncryptor(key, key))
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return BitConverter.ToString(encryptor.TransformFinalBlock(data, 0, data.Length)).Replace("-", "");
            }
        }

        /// <summary>
        /// This reverses DESEncrypt. It uses a new DES object with the same key and IV, so text
        /// encrypted by one CipherDES instance decrypts in any other. A wrong key or damaged data
        /// usually fails the padding check and throws CryptographicException.
        /// </summary>
        public string DESDecrypt(string hex)
        {
            // Each byte takes two hex digits, and an odd trailing digit is dropped: "0A1" gives
            // one byte, 0x0A. Convert.ToByte with base 16 also accepts lower case.
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++) data[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            using (DES des = DES.Create())
            using (ICryptoTransform decryptor = des.CreateDecryptor(key, key))
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
        }
    }

    /// <summary>
    /// Deep copy of an application list element, as Devices is of a device list.
    /// </summary>
    public class Applications
    {
        /// <summary>
        /// The field is null when the constructor got null; Count is then 0 and Item returns null.
        /// </summary>
        private readonly XmlElement m_applicationList;

        /// <summary>
        /// CloneNode(true) copies the whole subtree, so later changes to the source document don't
        /// reach this list. A node that isn't an element makes the cast throw InvalidCastException.
        /// </summary>
        public Applications(XmlNode node)
        {
            if (node != null)
                m_applicationList = (XmlElement)node.CloneNode(true);
        }

        /// <summary>
        /// Count counts every child node of the copied element, not only elements.
        /// </summary>
        public int Count => m_applicationList?.ChildNodes.Count ?? 0;

        /// <summary>
        /// Each call returns a fresh deep copy, so a caller can change the result without touching
        /// the list. An index below 0 or at or past Count gives null instead of throwing.
        /// </summary>
        public XmlElement Item(int index) => index < 0 || index >= Count ? null : (XmlElement)m_applicationList.ChildNodes[index].CloneNode(true);
    }

    public static partial class DebugPrinter
    {
        /// <summary>
        /// These levels line up with LogLevel below: Error and error are 1, Warning is 2,
        /// Information has app's 3, and Debug is socket's 4. flow (5) has no constant here.
        /// </summary>
        public const int Error = 1;
        public const int Warning = 2;
        public const int Information = 3;
        public const int Debug = 4;

        /// <summary>The levels of the log lines, under both namings the files use.</summary>
        public enum LogLevel { error = 1, warning = 2, app = 3, socket = 4, flow = 5, Error = error, Debug = socket }
    }
}
