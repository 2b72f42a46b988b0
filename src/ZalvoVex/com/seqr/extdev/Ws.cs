using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace ZalvoVex.com.seqr.extdev
{
    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void assignSeqrIdCompletedEventHandler(object sender, assignSeqrIdCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void benchmarkingNopCompletedEventHandler(object sender, benchmarkingNopCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void cancelInvoiceCompletedEventHandler(object sender, cancelInvoiceCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void changePrincipalPasswordCompletedEventHandler(object sender,
                                                                      changePrincipalPasswordCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void commitReservationCompletedEventHandler(object sender, commitReservationCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void confirmCustomerRegistrationCompletedEventHandler(object sender,
                                                                          confirmCustomerRegistrationCompletedEventArgs
                                                                              e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void executeReportCompletedEventHandler(object sender, executeReportCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void getPaymentStatusCompletedEventHandler(object sender, getPaymentStatusCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void markTransactionPeriodCompletedEventHandler(object sender,
                                                                    markTransactionPeriodCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void refundPaymentCompletedEventHandler(object sender, refundPaymentCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void registerTerminalCompletedEventHandler(object sender, registerTerminalCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void requestPrincipalInformationCompletedEventHandler(object sender,
                                                                          requestPrincipalInformationCompletedEventArgs
                                                                              e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void requestPurchaseCompletedEventHandler(object sender, requestPurchaseCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void requestTopupCompletedEventHandler(object sender, requestTopupCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void requestTransferCompletedEventHandler(object sender, requestTransferCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void sendInvoiceCompletedEventHandler(object sender, sendInvoiceCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void submitPaymentReceiptCompletedEventHandler(object sender,
                                                                   submitPaymentReceiptCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void unregisterTerminalCompletedEventHandler(object sender, unregisterTerminalCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void updateInvoiceCompletedEventHandler(object sender, updateInvoiceCompletedEventArgs e);

    [GeneratedCode("System.Xml", "4.6.1064.2")]
    [Serializable]
    [XmlType(Namespace = "http://external.interfaces.ers.seamless.com/")]
    public enum acknowledgmentMode
    {
        NO_ACKNOWLEDGMENT,

        OPTIONAL_ACKNOWLEDGMENT,

        REQUIRE_ACKNOWLEDGMENT,
    }

    [GeneratedCode("System.Xml", "4.6.1064.2")]
    [Serializable]
    [XmlType(Namespace = "http://external.interfaces.ers.seamless.com/")]
    public enum invoiceStatus
    {
        ISSUED,

        PAID,

        PENDING_ISSUER_ACKNOWLEDGE,

        CANCELED,

        FAILED,

        RESERVED,

        EXPIRED,
    }

    [GeneratedCode("System.Xml", "4.6.1064.2")]
    [Serializable]
    [XmlType(Namespace = "http://external.interfaces.ers.seamless.com/")]
    public enum paymentMode
    {
        IMMEDIATE_DEBIT,

        RESERVATION_DESIRED,

        RESERVATION_REQUIRED,

        RESERVATION_REQUIRED_PRELIMINARY_AMOUNT,

    }
}
