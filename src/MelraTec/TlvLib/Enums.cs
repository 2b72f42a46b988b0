/*
 * Holds fixed-value enums for terminal messages: application ids, bye and cancel reasons,
 * intermediate-result modes and result codes. Every member has an explicit number, so a number
 * cast to one of these enums keeps its value even when no member matches.
 */
using System;

namespace MelraTec.TlvLib
{
    internal enum ApplicationId { Sdk = 0x00, Rdm = 0x01, Ctap = 0x02, Ecr = 0x03, Tsc = 0x04, Mdb = 0x05, Custom = 0x06 };
    internal enum ByeReason { Deactivate = 0x01, Shutdown = 0x02, Reboot = 0x03, Reconnect = 0x04, BatteryEmpty = 0x05 };
    internal enum CancelReason { Manual = 0x00, System = 0x01 };
    internal enum IntermediateResultMode { None = 0x00, IntermediateResult = 0x01, IntermediateResultNoResponse = 0x02 };

    /// <summary>
    /// Result codes are 16-bit values. There are no members for 0x0006 to 0x0009, and the Ctap
    /// codes run from 0x0014 to 0x001E.
    /// </summary>
    internal enum EcrResultCode
    {
        ResultOK = 0x0000,
        PrinterError = 0x0001,
        BatteryError = 0x0002,
        NetworkError = 0x0003,
        RdmBusy = 0x0004,
        TdrFull = 0x0005,
        Cancelled = 0x000A,
        CancelFailed = 0x000B,
        Rejected = 0x000C,
        NotAvailable = 0x000D,
        LastTicketNotPrinted = 0x000E,
        NoPendingPrintRequest = 0x000F,
        IncompatibleVersion = 0x0010,
        CardNotRemoved = 0x0011,
        ParameterMissing = 0x0012,
        ParameterInvalid = 0x0013,
        CtapBlocked = 0x0014,
        CtapInvalidAmount = 0x0015,
        CtapInvalidCurrency = 0x0016,
        CtapCustomerAborted = 0x0017,
        CtapMerchantAborted = 0x0018,
        CtapCardRemoved = 0x0019,
        CtapCardNotSupported = 0x001A,
        CtapCardInvalid = 0x001B,
        CtapCardProblem = 0x001C,
        CtapBusy = 0x001D,
        CtapError = 0x001E,

        /// <summary>
        /// The Tm codes form a separate range, running from 0x03E8 (1000 decimal) to 0x03F0.
        /// </summary>
        TmError = 0x03E8,
        TmNotAvailable = 0x03E9,
        TmTimeout = 0x03EA,
        TmNotInTransparentMode = 0x03EB,
        TmAuthenticationFailed = 0x03EC,
        TmNotAuthenticated = 0x03ED,
        TmReadDataFailed = 0x03EE,
        TmWriteDataFailed = 0x03EF,
        TmAlreadyInTransparentMode = 0x03F0
    };
}
