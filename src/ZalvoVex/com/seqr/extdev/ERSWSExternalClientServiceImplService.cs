using System.Diagnostics;
using System.Xml.Serialization;
using System;
using System.Web.Services.Protocols;
using System.ComponentModel;
using System.Web.Services;

namespace ZalvoVex.com.seqr.extdev
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1038.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "ERSWSExternalClientServiceImplServiceSoapBinding", Namespace = "http://externalclientservice.cashregister.seamless.com/")]
    public class ERSWSExternalClientServiceImplService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {

        private System.Threading.SendOrPostCallback markTransactionPeriodOperationCompleted;

        private System.Threading.SendOrPostCallback refundPaymentOperationCompleted;

        private System.Threading.SendOrPostCallback registerTerminalOperationCompleted;

        private System.Threading.SendOrPostCallback commitReservationOperationCompleted;

        private System.Threading.SendOrPostCallback cancelInvoiceOperationCompleted;

        private System.Threading.SendOrPostCallback executeReportOperationCompleted;

        private System.Threading.SendOrPostCallback confirmCustomerRegistrationOperationCompleted;

        private System.Threading.SendOrPostCallback requestPurchaseOperationCompleted;

        private System.Threading.SendOrPostCallback updateInvoiceOperationCompleted;

        private System.Threading.SendOrPostCallback submitPaymentReceiptOperationCompleted;

        private System.Threading.SendOrPostCallback assignSeqrIdOperationCompleted;

        private System.Threading.SendOrPostCallback requestPrincipalInformationOperationCompleted;

        private System.Threading.SendOrPostCallback unregisterTerminalOperationCompleted;

        private System.Threading.SendOrPostCallback requestTransferOperationCompleted;

        private System.Threading.SendOrPostCallback benchmarkingNopOperationCompleted;

        private System.Threading.SendOrPostCallback changePrincipalPasswordOperationCompleted;

        private System.Threading.SendOrPostCallback sendInvoiceOperationCompleted;

        private System.Threading.SendOrPostCallback requestTopupOperationCompleted;

        private System.Threading.SendOrPostCallback getPaymentStatusOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        public event markTransactionPeriodCompletedEventHandler markTransactionPeriodCompleted;
        public event refundPaymentCompletedEventHandler refundPaymentCompleted;
        public event registerTerminalCompletedEventHandler registerTerminalCompleted;
        public event commitReservationCompletedEventHandler commitReservationCompleted;
        public event cancelInvoiceCompletedEventHandler cancelInvoiceCompleted;
        public event executeReportCompletedEventHandler executeReportCompleted;
        public event confirmCustomerRegistrationCompletedEventHandler confirmCustomerRegistrationCompleted;
        public event requestPurchaseCompletedEventHandler requestPurchaseCompleted;
        public event updateInvoiceCompletedEventHandler updateInvoiceCompleted;
        public event submitPaymentReceiptCompletedEventHandler submitPaymentReceiptCompleted;
        public event assignSeqrIdCompletedEventHandler assignSeqrIdCompleted;
        public event requestPrincipalInformationCompletedEventHandler requestPrincipalInformationCompleted;
        public event unregisterTerminalCompletedEventHandler unregisterTerminalCompleted;
        public event requestTransferCompletedEventHandler requestTransferCompleted;
        public event benchmarkingNopCompletedEventHandler benchmarkingNopCompleted;
        public event changePrincipalPasswordCompletedEventHandler changePrincipalPasswordCompleted;
        public event sendInvoiceCompletedEventHandler sendInvoiceCompleted;
        public event requestTopupCompletedEventHandler requestTopupCompleted;
        public event getPaymentStatusCompletedEventHandler getPaymentStatusCompleted;

        public ERSWSExternalClientServiceImplService()
        {
            this.Url = global::ZalvoVex.Properties.Settings.Default.ZalvoVex_com_seqr_extdev_ERSWSExternalClientServiceImplService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true))
            {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else
            {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public new string Url
        {
            get
            {
                return base.Url;
            }
            set
            {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false)))
                {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        public new bool UseDefaultCredentials
        {
            get
            {
                return base.UseDefaultCredentials;
            }
            set
            {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped,
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsMarkTransactionPeriodResponse markTransactionPeriod([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] parameterMap parameters) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(695842);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        parameters});
            return ((erswsMarkTransactionPeriodResponse)(results[0]));
        }

        public void markTransactionPeriodAsync(clientContext context, parameterMap parameters) {
            this.markTransactionPeriodAsync(context, parameters, null);
        }

        public void markTransactionPeriodAsync(clientContext context, parameterMap parameters, object userState) {
            if ((this.markTransactionPeriodOperationCompleted == null)) {
                this.markTransactionPeriodOperationCompleted = new System.Threading.SendOrPostCallback(this.OnmarkTransactionPeriodOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(695842);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        parameters}, this.markTransactionPeriodOperationCompleted, userState);
        }

        private void OnmarkTransactionPeriodOperationCompleted(object arg) {
            if ((this.markTransactionPeriodCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.markTransactionPeriodCompleted(this, new markTransactionPeriodCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsResponse refundPayment([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string ersReference, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] invoice invoice) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(695885);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        ersReference,
                        invoice});
            return ((erswsResponse)(results[0]));
        }
        
        public void refundPaymentAsync(clientContext context, string ersReference, invoice invoice) {
            this.refundPaymentAsync(context, ersReference, invoice, null);
        }
        
        public void refundPaymentAsync(clientContext context, string ersReference, invoice invoice, object userState) {
            if ((this.refundPaymentOperationCompleted == null)) {
                this.refundPaymentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrefundPaymentOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(695885);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        ersReference,
                        invoice}, this.refundPaymentOperationCompleted, userState);
        }
        
        private void OnrefundPaymentOperationCompleted(object arg) {
            if ((this.refundPaymentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.refundPaymentCompleted(this, new refundPaymentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsRegisterTerminalResponse registerTerminal([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string externalTerminalId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string password, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string name) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(695912);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        externalTerminalId,
                        password,
                        name});
            return ((erswsRegisterTerminalResponse)(results[0]));
        }
        
        public void registerTerminalAsync(clientContext context, string externalTerminalId, string password, string name) {
            this.registerTerminalAsync(context, externalTerminalId, password, name, null);
        }
        
        public void registerTerminalAsync(clientContext context, string externalTerminalId, string password, string name, object userState) {
            if ((this.registerTerminalOperationCompleted == null)) {
                this.registerTerminalOperationCompleted = new System.Threading.SendOrPostCallback(this.OnregisterTerminalOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(695912);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        externalTerminalId,
                        password,
                        name}, this.registerTerminalOperationCompleted, userState);
        }
        
        private void OnregisterTerminalOperationCompleted(object arg) {
            if ((this.registerTerminalCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.registerTerminalCompleted(this, new registerTerminalCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsResponse commitReservation([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] amount amount, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string invoiceReference) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(695945);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        amount,
                        invoiceReference});
            return ((erswsResponse)(results[0]));
        }
        
        public void commitReservationAsync(clientContext context, amount amount, string invoiceReference) {
            this.commitReservationAsync(context, amount, invoiceReference, null);
        }
        
        public void commitReservationAsync(clientContext context, amount amount, string invoiceReference, object userState) {
            if ((this.commitReservationOperationCompleted == null)) {
                this.commitReservationOperationCompleted = new System.Threading.SendOrPostCallback(this.OncommitReservationOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(695945);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        amount,
                        invoiceReference}, this.commitReservationOperationCompleted, userState);
        }
        
        private void OncommitReservationOperationCompleted(object arg) {
            if ((this.commitReservationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.commitReservationCompleted(this, new commitReservationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsResponse cancelInvoice([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string invoiceReference) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(695980);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        invoiceReference});
            return ((erswsResponse)(results[0]));
        }
        
        public void cancelInvoiceAsync(clientContext context, string invoiceReference) {
            this.cancelInvoiceAsync(context, invoiceReference, null);
        }
        
        public void cancelInvoiceAsync(clientContext context, string invoiceReference, object userState) {
            if ((this.cancelInvoiceOperationCompleted == null)) {
                this.cancelInvoiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OncancelInvoiceOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(695980);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        invoiceReference}, this.cancelInvoiceOperationCompleted, userState);
        }
        
        private void OncancelInvoiceOperationCompleted(object arg) {
            if ((this.cancelInvoiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.cancelInvoiceCompleted(this, new cancelInvoiceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsExecuteReportResponse executeReport([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string reportId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string language, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] parameterMap parameters) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696007);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        reportId,
                        language,
                        parameters});
            return ((erswsExecuteReportResponse)(results[0]));
        }
        
        public void executeReportAsync(clientContext context, string reportId, string language, parameterMap parameters) {
            this.executeReportAsync(context, reportId, language, parameters, null);
        }
        
        public void executeReportAsync(clientContext context, string reportId, string language, parameterMap parameters, object userState) {
            if ((this.executeReportOperationCompleted == null)) {
                this.executeReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnexecuteReportOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696007);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        reportId,
                        language,
                        parameters}, this.executeReportOperationCompleted, userState);
        }
        
        private void OnexecuteReportOperationCompleted(object arg) {
            if ((this.executeReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.executeReportCompleted(this, new executeReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsResponse confirmCustomerRegistration([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalId principalId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalId secondaryPrincipalId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string registrationReference) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696034);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        principalId,
                        secondaryPrincipalId,
                        registrationReference});
            return ((erswsResponse)(results[0]));
        }
        
        public void confirmCustomerRegistrationAsync(clientContext context, principalId principalId, principalId secondaryPrincipalId, string registrationReference) {
            this.confirmCustomerRegistrationAsync(context, principalId, secondaryPrincipalId, registrationReference, null);
        }
        
        public void confirmCustomerRegistrationAsync(clientContext context, principalId principalId, principalId secondaryPrincipalId, string registrationReference, object userState) {
            if ((this.confirmCustomerRegistrationOperationCompleted == null)) {
                this.confirmCustomerRegistrationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnconfirmCustomerRegistrationOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696034);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        principalId,
                        secondaryPrincipalId,
                        registrationReference}, this.confirmCustomerRegistrationOperationCompleted, userState);
        }
        
        private void OnconfirmCustomerRegistrationOperationCompleted(object arg) {
            if ((this.confirmCustomerRegistrationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.confirmCustomerRegistrationCompleted(this, new confirmCustomerRegistrationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped,
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsPurchaseResponse requestPurchase([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalId senderPrincipalId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalId receiverPrincipalId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalAccountSpecifier senderAccountSpecifier, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalAccountSpecifier receiverAccountSpecifier, [System.Xml.Serialization.XmlElementAttribute("purchaseOrder", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] purchaseOrderRow[] purchaseOrder) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696089);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        senderPrincipalId,
                        receiverPrincipalId,
                        senderAccountSpecifier,
                        receiverAccountSpecifier,
                        purchaseOrder});
            return ((erswsPurchaseResponse)(results[0]));
        }
        
        public void requestPurchaseAsync(clientContext context, principalId senderPrincipalId, principalId receiverPrincipalId, principalAccountSpecifier senderAccountSpecifier, principalAccountSpecifier receiverAccountSpecifier, purchaseOrderRow[] purchaseOrder) {
            this.requestPurchaseAsync(context, senderPrincipalId, receiverPrincipalId, senderAccountSpecifier, receiverAccountSpecifier, purchaseOrder, null);
        }
        
        public void requestPurchaseAsync(clientContext context, principalId senderPrincipalId, principalId receiverPrincipalId, principalAccountSpecifier senderAccountSpecifier, principalAccountSpecifier receiverAccountSpecifier, purchaseOrderRow[] purchaseOrder, object userState) {
            if ((this.requestPurchaseOperationCompleted == null)) {
                this.requestPurchaseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrequestPurchaseOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696089);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        senderPrincipalId,
                        receiverPrincipalId,
                        senderAccountSpecifier,
                        receiverAccountSpecifier,
                        purchaseOrder}, this.requestPurchaseOperationCompleted, userState);
        }
        
        private void OnrequestPurchaseOperationCompleted(object arg) {
            if ((this.requestPurchaseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.requestPurchaseCompleted(this, new requestPurchaseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped,
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsResponse updateInvoice([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string invoiceReference, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] invoice invoice, [System.Xml.Serialization.XmlElementAttribute("tokens", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] customerToken[] tokens) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696120);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        invoiceReference,
                        invoice,
                        tokens});
            return ((erswsResponse)(results[0]));
        }
        
        public void updateInvoiceAsync(clientContext context, string invoiceReference, invoice invoice, customerToken[] tokens) {
            this.updateInvoiceAsync(context, invoiceReference, invoice, tokens, null);
        }
        
        public void updateInvoiceAsync(clientContext context, string invoiceReference, invoice invoice, customerToken[] tokens, object userState) {
            if ((this.updateInvoiceOperationCompleted == null)) {
                this.updateInvoiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateInvoiceOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696120);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        invoiceReference,
                        invoice,
                        tokens}, this.updateInvoiceOperationCompleted, userState);
        }
        
        private void OnupdateInvoiceOperationCompleted(object arg) {
            if ((this.updateInvoiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateInvoiceCompleted(this, new updateInvoiceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsResponse submitPaymentReceipt([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string ersReference, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] receiptDocument receiptDocument) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696147);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        ersReference,
                        receiptDocument});
            return ((erswsResponse)(results[0]));
        }
        
        public void submitPaymentReceiptAsync(clientContext context, string ersReference, receiptDocument receiptDocument) {
            this.submitPaymentReceiptAsync(context, ersReference, receiptDocument, null);
        }
        
        public void submitPaymentReceiptAsync(clientContext context, string ersReference, receiptDocument receiptDocument, object userState) {
            if ((this.submitPaymentReceiptOperationCompleted == null)) {
                this.submitPaymentReceiptOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsubmitPaymentReceiptOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696147);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        ersReference,
                        receiptDocument}, this.submitPaymentReceiptOperationCompleted, userState);
        }
        
        private void OnsubmitPaymentReceiptOperationCompleted(object arg) {
            if ((this.submitPaymentReceiptCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.submitPaymentReceiptCompleted(this, new submitPaymentReceiptCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsResponse assignSeqrId([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string seqrId) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696188);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        seqrId});
            return ((erswsResponse)(results[0]));
        }
        
        public void assignSeqrIdAsync(clientContext context, string seqrId) {
            this.assignSeqrIdAsync(context, seqrId, null);
        }
        
        public void assignSeqrIdAsync(clientContext context, string seqrId, object userState) {
            if ((this.assignSeqrIdOperationCompleted == null)) {
                this.assignSeqrIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnassignSeqrIdOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696188);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        seqrId}, this.assignSeqrIdOperationCompleted, userState);
        }
        
        private void OnassignSeqrIdOperationCompleted(object arg) {
            if ((this.assignSeqrIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.assignSeqrIdCompleted(this, new assignSeqrIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsPrincipalInformationResponse requestPrincipalInformation([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalId principalId) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696213);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        principalId});
            return ((erswsPrincipalInformationResponse)(results[0]));
        }
        
        public void requestPrincipalInformationAsync(clientContext context, principalId principalId) {
            this.requestPrincipalInformationAsync(context, principalId, null);
        }
        
        public void requestPrincipalInformationAsync(clientContext context, principalId principalId, object userState) {
            if ((this.requestPrincipalInformationOperationCompleted == null)) {
                this.requestPrincipalInformationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrequestPrincipalInformationOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696213);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        principalId}, this.requestPrincipalInformationOperationCompleted, userState);
        }
        
        private void OnrequestPrincipalInformationOperationCompleted(object arg) {
            if ((this.requestPrincipalInformationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.requestPrincipalInformationCompleted(this, new requestPrincipalInformationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsResponse unregisterTerminal([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696268);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context});
            return ((erswsResponse)(results[0]));
        }
        
        public void unregisterTerminalAsync(clientContext context) {
            this.unregisterTerminalAsync(context, null);
        }
        
        public void unregisterTerminalAsync(clientContext context, object userState) {
            if ((this.unregisterTerminalOperationCompleted == null)) {
                this.unregisterTerminalOperationCompleted = new System.Threading.SendOrPostCallback(this.OnunregisterTerminalOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696268);
            this.InvokeAsync(methodName, new object[] {
                        context}, this.unregisterTerminalOperationCompleted, userState);
        }
        
        private void OnunregisterTerminalOperationCompleted(object arg) {
            if ((this.unregisterTerminalCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.unregisterTerminalCompleted(this, new unregisterTerminalCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/",
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsTransferResponse requestTransfer([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalId senderPrincipalId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalId receiverPrincipalId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalAccountSpecifier senderAccountSpecifier, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalAccountSpecifier receiverAccountSpecifier, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string productId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] amount amount) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696305);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        senderPrincipalId,
                        receiverPrincipalId,
                        senderAccountSpecifier,
                        receiverAccountSpecifier,
                        productId,
                        amount});
            return ((erswsTransferResponse)(results[0]));
        }
        
        public void requestTransferAsync(clientContext context, principalId senderPrincipalId, principalId receiverPrincipalId, principalAccountSpecifier senderAccountSpecifier, principalAccountSpecifier receiverAccountSpecifier, string productId, amount amount) {
            this.requestTransferAsync(context, senderPrincipalId, receiverPrincipalId, senderAccountSpecifier, receiverAccountSpecifier, productId, amount, null);
        }
        
        public void requestTransferAsync(clientContext context, principalId senderPrincipalId, principalId receiverPrincipalId, principalAccountSpecifier senderAccountSpecifier, principalAccountSpecifier receiverAccountSpecifier, string productId, amount amount, object userState) {
            if ((this.requestTransferOperationCompleted == null)) {
                this.requestTransferOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrequestTransferOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696305);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        senderPrincipalId,
                        receiverPrincipalId,
                        senderAccountSpecifier,
                        receiverAccountSpecifier,
                        productId,
                        amount}, this.requestTransferOperationCompleted, userState);
        }
        
        private void OnrequestTransferOperationCompleted(object arg) {
            if ((this.requestTransferCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.requestTransferCompleted(this, new requestTransferCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsResponse benchmarkingNop() {
            System.Object[] results = this.Invoke(A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696336), new object[0]);
            return ((erswsResponse)(results[0]));
        }
        
        public void benchmarkingNopAsync() {
            this.benchmarkingNopAsync(null);
        }
        
        public void benchmarkingNopAsync(object userState) {
            if ((this.benchmarkingNopOperationCompleted == null)) {
                this.benchmarkingNopOperationCompleted = new System.Threading.SendOrPostCallback(this.OnbenchmarkingNopOperationCompleted);
            }
            this.InvokeAsync(A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696336), new object[0], this.benchmarkingNopOperationCompleted, userState);
        }
        
        private void OnbenchmarkingNopOperationCompleted(object arg) {
            if ((this.benchmarkingNopCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.benchmarkingNopCompleted(this, new benchmarkingNopCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                        ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                        Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                        RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsResponse changePrincipalPassword([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalId principalId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string newPassword) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696367);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        principalId,
                        newPassword});
            return ((erswsResponse)(results[0]));
        }
        
        public void changePrincipalPasswordAsync(clientContext context, principalId principalId, string newPassword) {
            this.changePrincipalPasswordAsync(context, principalId, newPassword, null);
        }
        
        public void changePrincipalPasswordAsync(clientContext context, principalId principalId, string newPassword, object userState) {
            if ((this.changePrincipalPasswordOperationCompleted == null)) {
                this.changePrincipalPasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnchangePrincipalPasswordOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696367);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        principalId,
                        newPassword}, this.changePrincipalPasswordOperationCompleted, userState);
        }
        
        private void OnchangePrincipalPasswordOperationCompleted(object arg) {
            if ((this.changePrincipalPasswordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.changePrincipalPasswordCompleted(this, new changePrincipalPasswordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                      ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                      Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                      RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsSendInvoiceResponse sendInvoice([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] invoice invoice, [System.Xml.Serialization.XmlElementAttribute("tokens", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] customerToken[] tokens) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696414);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        invoice,
                        tokens});
            return ((erswsSendInvoiceResponse)(results[0]));
        }
        
        public void sendInvoiceAsync(clientContext context, invoice invoice, customerToken[] tokens) {
            this.sendInvoiceAsync(context, invoice, tokens, null);
        }
        
        public void sendInvoiceAsync(clientContext context, invoice invoice, customerToken[] tokens, object userState) {
            if ((this.sendInvoiceOperationCompleted == null)) {
                this.sendInvoiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendInvoiceOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696414);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        invoice,
                        tokens}, this.sendInvoiceOperationCompleted, userState);
        }
        
        private void OnsendInvoiceOperationCompleted(object arg) {
            if ((this.sendInvoiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendInvoiceCompleted(this, new sendInvoiceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsTopupResponse requestTopup([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalId senderPrincipalId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalId topupPrincipalId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalAccountSpecifier senderAccountSpecifier, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] principalAccountSpecifier topupAccountSpecifier, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string productId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] amount amount) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696437);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        senderPrincipalId,
                        topupPrincipalId,
                        senderAccountSpecifier,
                        topupAccountSpecifier,
                        productId,
                        amount});
            return ((erswsTopupResponse)(results[0]));
        }
        
        public void requestTopupAsync(clientContext context, principalId senderPrincipalId, principalId topupPrincipalId, principalAccountSpecifier senderAccountSpecifier, principalAccountSpecifier topupAccountSpecifier, string productId, amount amount) {
            this.requestTopupAsync(context, senderPrincipalId, topupPrincipalId, senderAccountSpecifier, topupAccountSpecifier, productId, amount, null);
        }
        
        public void requestTopupAsync(clientContext context, principalId senderPrincipalId, principalId topupPrincipalId, principalAccountSpecifier senderAccountSpecifier, principalAccountSpecifier topupAccountSpecifier, string productId, amount amount, object userState) {
            if ((this.requestTopupOperationCompleted == null)) {
                this.requestTopupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrequestTopupOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696437);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        senderPrincipalId,
                        topupPrincipalId,
                        senderAccountSpecifier,
                        topupAccountSpecifier,
                        productId,
                        amount}, this.requestTopupOperationCompleted, userState);
        }
        
        private void OnrequestTopupOperationCompleted(object arg) {
            if ((this.requestTopupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.requestTopupCompleted(this, new requestTopupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", ResponseNamespace="http://external.interfaces.ers.seamless.com/", 
                                                                       ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, 
                                                                       Use=System.Web.Services.Description.SoapBindingUse.Literal, 
                                                                       RequestNamespace="http://external.interfaces.ers.seamless.com/")]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public erswsPaymentStatusResponse getPaymentStatus([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] clientContext context, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string invoiceReference, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int invoiceVersion) {
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696462);
            System.Object[] results = this.Invoke(methodName, new object[] {
                        context,
                        invoiceReference,
                        invoiceVersion});
            return ((erswsPaymentStatusResponse)(results[0]));
        }
        
        public void getPaymentStatusAsync(clientContext context, string invoiceReference, int invoiceVersion) {
            this.getPaymentStatusAsync(context, invoiceReference, invoiceVersion, null);
        }
        
        public void getPaymentStatusAsync(clientContext context, string invoiceReference, int invoiceVersion, object userState) {
            if ((this.getPaymentStatusOperationCompleted == null)) {
                this.getPaymentStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPaymentStatusOperationCompleted);
            }
            string methodName = A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696462);
            this.InvokeAsync(methodName, new object[] {
                        context,
                        invoiceReference,
                        invoiceVersion}, this.getPaymentStatusOperationCompleted, userState);
        }
        
        private void OngetPaymentStatusOperationCompleted(object arg) {
            if ((this.getPaymentStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPaymentStatusCompleted(this, new getPaymentStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, A.c01e28be309bbe473aab2bf93ae175cee.c7b83dc47c8bdabc736cb7b7e067cbc20(696495), System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
