/*
 * ECR message types carried as 4-byte BCD in header tag 0x11. Requests and their responses are
 * numbered in pairs; the terminal stand-in shares this enum.
 */
namespace MelraTec.TlvLib
{
    /// <summary>
    /// Values are cast from the BCD number in the header, so the uint base type matches
    /// GetValueUInt32FromBcd and a number with no member still casts without error.
    /// </summary>
    enum MessageType : uint
    {
        HelloRequest = 1,
        HelloResponse = 2,
        KeepAliveRequest = 3,
        KeepAliveResponse = 4,
        ByeRequest = 5,
        ByeResponse = 6,
        TransactionRequest = 7,
        TransactionResponse = 8,
        IntermediateResultRequest = 9,
        IntermediateResultResponse = 10,
        CancelRequest = 11,
        CancelResponse = 12,
        /// <summary>
        /// InformationReport has no response partner, and 14 is left unused, so the request and
        /// response pairs resume at 15.
        /// </summary>
        InformationReport = 13,
        TmsSessionRequest = 15,
        TmsSessionResponse = 16,
        LastTransactionStatusRequest = 17,
        LastTransactionStatusResponse = 18,
        LastTransactionTicketRequest = 19,
        LastTransactionTicketResponse = 20,
        TotalsRequest = 21,
        TotalsResponse = 22,
        SecuritySchemeListRequest = 23,
        SecuritySchemeListResponse = 24,
        AcquirerListRequest = 25,
        AcquirerListResponse = 26,
        AcquirerListPendingMessagesRequest = 27,
        AcquirerListPendingMessagesResponse = 28,
        VersionInformationRequest = 29,
        VersionInformationResponse = 30,
        TmTransparentModeRequest = 31,
        TmTransparentModeResponse = 32,
        TmUiControlRequest = 33,
        TmUiControlResponse = 34,
        TmAuthenticateRequest = 35,
        TmAuthenticateResponse = 36,
        TmReadCardDataRequest = 37,
        /// <summary>
        /// Of these types, Dispatch handles HelloRequest, KeepAliveRequest,
        /// IntermediateResultRequest and InformationReport plus the responses except HelloResponse,
        /// KeepAliveResponse and IntermediateResultResponse.
        /// </summary>
        TmReadCardDataResponse = 38,
    }
}
