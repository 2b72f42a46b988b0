/*
 * Declares the callbacks a cash-register side implements to react to each kind of incoming
 * payment-terminal message. Each callback receives the parsed TLV message, a TlvMessageEcr for the
 * hello request and a TlvConstructed for the rest, and returns a bool.
 */
using MelraTec.TlvLib;

namespace MelraTec.TlvCashRegisterLib
{
    internal interface IMessageHandler
    {
        bool HandleHelloRequest(TlvMessageEcr tlvMessage);
        bool HandleKeepAliveRequest(TlvConstructed tlvMessage);
        bool HandleByeResponse(TlvConstructed tlvMessage);
        bool HandleTransactionResponse(TlvConstructed tlvMessage);
        bool HandleSignalIntermediateResultRequest(TlvConstructed tlvMessage);
        bool HandleCancelResponse(TlvConstructed tlvMessage);
        bool HandleInformationReport(TlvConstructed tlvMessage);
        bool HandleTmsSessionResponse(TlvConstructed tlvMessage);
        bool HandleLastTransactionStatusResponse(TlvConstructed tlvMessage);
        bool HandleLastTransactionTicketResponse(TlvConstructed tlvMessage);
        bool HandleTotalsResponse(TlvConstructed tlvMessage);
        bool HandleSecuritySchemeListResponse(TlvConstructed tlvMessage);
        bool HandleAcquirerListResponse(TlvConstructed tlvMessage);
        bool HandleAcquirerListPendingMessagesResponse(TlvConstructed tlvMessage);
        bool HandleVersionInformationResponse(TlvConstructed tlvMessage);
        bool HandleTmTransparentModeResponse(TlvConstructed tlvMessage);
        bool HandleTmUiControlResponse(TlvConstructed tlvMessage);
        bool HandleTmAuthenticateResponse(TlvConstructed tlvMessage);
        bool HandleTmReadCardDataResponse(TlvConstructed tlvMessage);
        /// <summary>
        /// Passes a status text for display. The optional flag, false by default, asks that the
        /// text not be shown on one particular form.
        /// </summary>
        void SetStatusMessage(string msg, bool doNotDisplayOnIngenicoForm = false);
    }
}
