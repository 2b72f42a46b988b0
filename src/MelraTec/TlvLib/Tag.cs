/*
 * The tags of the ECR protocol's elements and the values some of them carry. Tags whose first
 * byte has the 0x20 bit are constructed (groups); FindTlvConstructed finds only those. The member
 * names also name the elements of the result PayTermIngenico stores.
 */
namespace MelraTec.TlvLib
{
    enum Tag : uint
    {
        TerminalId = 0x12,
        CancelReason = 0x18,
        ByeReason = 0x17,
        EcrResult = 0x16,
        TransactionId = 0x1A,
        SerialNumber = 0x41,
        LogicalId = 0x42,
        ProtocolApplication = 0x43,
        ModelVersionString = 0x44,
        ModelVersionCoded = 0x45,
        KeepAliveReason = 0x46,
        TransactionStage = 0x47,
        TransactionStageInformation = 0x48,
        DeviceInterval = 0x49,
        TicketType = 0x4A,
        TicketSpecifierData = 0x4B,
        Ticket = 0x4C,
        PrintMode = 0x4E,
        LineWidth = 0x4F,
        Amount = 0x50,
        /// <summary>The amount of an intermediate result: the same tag as Amount.</summary>
        FinalAmount = 0x50,
        CurrencyCode = 0x51,
        Precision = 0x52,
        DateTime = 0x53,
        TransactionType = 0x54,
        OperatorId = 0x55,
        ActionResultCode = 0x56,
        IntermediateMode = 0x58,
        LibraryId = 0x5A,
        LibraryVersion = 0x5B,
        LibraryUnit = 0x5C,
        DatastreamCards = 0x5D,
        TransactionData = 0xA3,
        DeviceInformation = 0xA4,
        TransactionResult = 0xA7,
        SecuritySchemeList = 0xA8,
        AcquirerList = 0xA9,
        LibrariesInfo = 0xAA,
        DataGroup = 0xEF,
        ActionApplication = 0xDF30,
        AcquirerIdCode = 0xDF68,
        AcquirerLabel = 0xDF69,
    }

    internal enum KeepAliveReason { Interval = 0x00, Status = 0x01 };
    internal enum TicketType { CardHolder = 0x00, Merchant = 0x01 };
    internal enum TransactionResult { Ok = 0x00, Declined = 0x01, Cancelled = 0x02, Failed = 0x03 };
    internal enum TransactionStage { Idle = 0x00, CardEntry = 0x01, PinEntry = 0x02, Authorisation = 0x03, Completed = 0x04 };
    internal enum TransactionType { Payment = 0x00, Refund = 0x01 };
    internal enum UnitPrefix : sbyte { Milli = -3, None = 0, Kilo = 3, Mega = 6 };
    internal enum Unit { None = 0x00, Byte = 0x01, Second = 0x02 };
}
