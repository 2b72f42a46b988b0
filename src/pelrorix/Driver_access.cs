/*
 * Exposes the driver's fields as properties. Setters fill values that the request methods put into
 * outgoing messages, and getters return values that reply handling copied from gateway messages.
 * Apart from CompletedCommand and CompletedDeviceEvent, which clear their value when read, each
 * accessor only stores or returns its field without checks. A value set here takes effect on the
 * next request that sends it, and a getter reflects the most recent reply that carried its
 * attribute.
 */
namespace pelrorix
{
    public partial class Driver : DriverBase
    {
        /**
         *  Set ASync mode.
         *  @parm value: 1=asynchronous, 0=synchronous
         */
        public int Async
        {
            // Each request method checks this after sending: 0 blocks in WaitComplete, and any
            // other value returns at once.
            get {return m_async;}
            set {m_async = value;}
        }
        /**
         *  Set Timeout in milliseconds.
         *  @parm value: timeout in milli seconds
         */
        public int Timeout
        {
            // Milliseconds, 3,600,000 by default. Each request passes it to WaitComplete, while
            // Complete takes its own timeout.
            get {return m_timeout;}
            set {m_timeout = value;}
        }
        /**
         *  Values for status.
         */
        public int Status
        {
            // Read-only. Request methods and incoming replies change it through SetState.
            get {return m_status;}
        }

/********************************/

        /**
         *  Values for autoMode.
         */
        public int AutoMode
        {
            // Write-only. Sent with open, close, query-status and connectproperties requests.
            set {m_autoMode = value;}
        }
        /**
         *  Values for cashier.
         */
        public int Cashier
        {
            get {return m_cashier;}
            set {m_cashier = value;}
        }
        /**
         *  Values for ecrid.
         */
        public string ECRId
        {
            get {return m_ecrid;}
            // Sent with most requests as ecrid; defaults to "1".
            set {m_ecrid = value;}
        }
        /**
         *  Values for useMode.
         */
        public int UseMode
        {
            // Write-only. Goes out with open-request, connectproperties-request and abort.
            set {m_useMode = value;}
        }
        /**
         *  Values for useModeReply.
         */
        public int UseModeReply
        {
            // Changes only when a device-control-request completes.
            get {return m_useModeReply;}
        }
        /**
         *  Values for ecrseq.
         */
        public int ECRSequence
        {
            // Read-only. Refreshed by transaction, open, close and balance replies.
            get {return m_ecrseq;}
        }
        /**
         *  Values for entryMode.
         */
        public string EntryMode
        {
            // Defaults to "M" and is sent with every transaction-start and validation-request.
            set {m_entryMode = value;}
        }
        /**
         *  Values for track2.
         */
        public string Track2
        {
            // Write-only. Sent through the encrypting attribute setter.
            set {m_track2 = value;}
        }
        /**
         *  Values for track3.
         */
        public string Track3
        {
            set {m_track3 = value;}
        }
        /**
         *  Values for amount.
         */
        public int Amount
        {
            get {return m_amount;}
            // Transaction and Validation overwrite this with their amount argument before sending.
            // Setting it only matters for the getter and for messages that read it without an
            // argument.
            set {m_amount = value;}
        }
        /**
         *  Values for amountOrig.
         */
        public int AmountOrig
        {
            get {return m_amountOrig;}
            // The only way to supply amount-orig; no reply changes it.
            set {m_amountOrig = value;}
        }
        /**
         *  Values for amountOther.
         */
        public int AmountOther
        {
            get {return m_amountOther;}
            // A transaction-auth reply to transaction-start replaces the value set here.
            set {m_amountOther = value;}
        }
        /**
         *  Values for feeAmount.
         */
        public int FeeAmount
        {
            // Zero until a transaction-auth reply to transaction-start sets it.
            get {return m_feeAmount;}
        }
        /**
         *  Values for currency.
         */
        public string Currency
        {
            get {return m_currency;}
            // Defaults to CHF; sent with transaction-start and validation-request.
            set {m_currency = value;}
        }
        /**
         *  Values for printerWidth.
         */
        public int PrinterWidth
        {
            // Write-only. Defaults to 24 and is sent with open, connectproperties and the READY
            // transaction-start.
            set {m_printerWidth = value;}
        }
        /**
         *  Values for operationMode.
         */
        public string OperationMode
		{
			get { return m_operationMode; }
			// Sent as operation-mode with open-request, balance-request and
			// connectproperties-request; defaults to "interactive".
			set { m_operationMode = value; }
		}
		/**
         *  Values for time.
         */
        public string Time
        {
            get {return m_time;}
        }
        /**
         *  Values for aid.
         */
        public string AID
        {
            get {return m_aid;}
        }
		/**
         *  Values for trxTimeout.
         */
		public int TrxTimeout
		{
			// Seconds for the terminal, default 60; not the local wait set through Timeout.
			set { m_trxTimeout = value; }
		}
		/**
         *  Values for cardRemoveIndicator.
         */
		public int CardRemoveIndicator
		{
			set { m_cardRemoveIndicator = value; }
		}
		/**
         *  Values for suppressReceiptOnTrm.
         */
		public int SuppressReceiptOnTrm
		{
			set { m_suppressReceiptOnTrm = value; }
		}
		/**
         *  Values for displayText1:
		 */
		public int DisplayText1
		{
			set { m_displayText1 = value; }
		}
		/**
         *  Values for displayText2:
		 */
		public int DisplayText2
		{
			set { m_displayText2 = value; }
		}
		/**
		 * Values for dccMode
		 */
		public int DccMode
		{
			// The value set is sent with transaction-start, and a transaction-auth reply then
			// replaces it.
			get { return m_dccMode; }
			set { m_dccMode = value; }
		}
		/**
		 * Values for dccCurrency
		 */
		public string DccCurrency
		{
			// Defaults to CHF until a transaction-auth reply supplies dcc-currency.
			get { return m_dccCurrency; }
		}
		/**
		 * Values for dccAmount
		 */
		public int DccAmount
		{
			get { return m_dccAmount; }
		}
		/**
		 * Values for dccAmountExp
		 */
		public int DccAmountExp
		{
			// Returned as received; no scaling is applied to DccAmount here.
			get { return m_dccAmountExp; }
		}
		/**
		 * Values for dccExrate
		 */
		public string DccExrate
		{
			get { return m_dccExrate; }
		}
		/**
		 * Values for dccExrateExp
		 */
		public int DccExrateExp
		{
			get { return m_dccExrateExp; }
		}
		/**
		 * Values for dccOriginalDate
		 */
		public string DccOriginalDate
		{
			// Write-only. Sent as dcc-original-date with every transaction-start.
			set { m_dccOriginalDate = value; }
		}
		/**
		 * Values for topupIssuerName
		 */
		public string TopupIssuerName
		{
			set { m_topupIssuerName = value; }
		}
		/**
		 * Values for topupRefillCode
		 */
		public string TopupRefillCode
		{
			get { return m_topupRefillCode; }
		}
		/**
		 * Values for topupSerialNumber
		 */
		public string TopupSerialNumber
		{
			get { return m_topupSerialNumber; }
		}
		/**
         *  Values for exceptionMessage: 
         */
		public string ExceptionMessage
		{
			// Filled by exception messages and also overwritten by every status message.
			get { return m_exceptionMessage; }
		}
		/**
         *  Values for exceptionCode: 
         */
		public int ExceptionCode
		{
			// Set only by an exception message; a later successful reply does not reset it.
			get { return m_exceptionCode; }
		}
		/**
         *  Values for nativeMessage: 
         */
		public string NativeMessage
		{
			get { return m_nativeMessage; }
		}
		/**
         *  Values for nativeStatus: 
         */
		public string NativeStatus
		{
			get { return m_nativeStatus; }
		}
		/**
         *  Values for refNumber:
         */
		public string RefNumber
		{
			get { return m_refNumber; }
			// Sent with transaction-start and validation-request, then replaced by the ref-number
			// of the transaction-auth reply.
			set { m_refNumber = value; }
		}
		/**
         *  Values for trxSeqNum:
         */
		public string TrxSeqNum
		{
			get { return m_trxSeqNum; }
			set { m_trxSeqNum = value; }
		}
		/**
         *  Values for trxRefNum:
		 */
		public string TrxRefNum
		{
			get { return m_trxRefNum; }
			// Like RefNumber, sent with transaction-start and validation-request and replaced from
			// transaction-auth.
			set { m_trxRefNum = value; }
		}
		/**
         *  Values for authCode:
         */
		public string AuthCode
		{
			get { return m_authCode; }
			set { m_authCode = value; }
		}
		/**
         *  Values for receiptText:
         */
		public string ReceiptText
		{
			get { return m_receiptText; }
		}

		/**
         *  Values for receiptMerchantText:
         */
		public string ReceiptMerchantText
		{
			get { return m_receiptMerchantText; }
		}

		/**
         *  Values for contractNumber:
         */
		public string ContractNumber
		{
			get { return m_contractNumber; }
		}
		/**
         *  Values for cardNumber:
		 */
		public string CardNumber
		{
			// The latest of transaction-auth, status or exception, read through the encrypting
			// attribute reader.
			get { return m_cardNumber; }
		}
		/**
         *  Values for cardExpiration:
		 */
		public string CardExpiration
		{
			get { return m_cardExpiration; }
		}
		/**
         *  Values for printableCardNumber:
		 */
		public string PrintableCardNumber
		{
			get { return m_printableCardNumber; }
		}
		/**
         *  Values for posEntryMode:
		 */
		public string PosEntryMode
		{
			get { return m_posEntryMode; }
		}
		/**
         *  Values for authText:
         */
		public string AuthText
		{
			get { return m_authText; }
		}
		/**
         *  Values for bookingPeriod:
         */
		public string BookingPeriod
		{
			get { return m_bookingPeriod; }
		}
		/**
         *  Values for applicationName:
         */
		public string ApplicationName
		{
			// Changed by transaction-auth, status and exception messages, whichever came last.
			get { return m_applicationName; }
		}
		/**
         *  Values for applicationKey:
         */
		public string ApplicationKey
		{
			get { return m_applicationKey; }
		}
		/**
         *  Values for customerLanguage:
         */
		public string CustomerLanguage
		{
			get { return m_customerLanguage; }
		}
		/**
         *  Values for cardLanguage:
         */
		public string CardLanguage
		{
			get { return m_cardLanguage; }
		}
		/**
         *  Values for brandId:
         */
		public int BrandId
		{
			get { return m_brandId; }
		}
		/**
         *  Values for tipAmount:
         */
		public int TipAmount
		{
			get { return m_tipAmount; }
		}
		/**
         *  Values for encryptedPan:
         */
		public string EncryptedPan
		{
			get { return m_encryptedPan; }
		}
		/**
         *  Values for referralPhoneNumber:
         */
		public string ReferralPhoneNumber
		{
			get { return m_referralPhoneNumber; }
		}
		/**
         *  Values for saldoFlag:
         */
		public bool SaldoFlag
		{
			// Read together with Saldo from a transaction-auth reply to transaction-start.
			get { return m_saldoFlag; }
		}
		/**
         *  Values for saldo:
         */
		public int Saldo
		{
			get { return m_saldo; }
		}
		/**
         *  Values for couponValueUnit:
         */
		public string CouponValueUnit
		{
			get { return m_couponValueUnit; }
		}
		/**
         *  Values for couponValue:
         */
		public int CouponValue
		{
			get { return m_couponValue; }
		}
		/**
         *  Values for couponType:
         */
		public int CouponType
		{
			get { return m_couponType; }
		}
		/**
         *  Values for couponPromNumber:
         */
		public int CouponPromNumber
		{
			get { return m_couponPromNumber; }
		}
		/**
         *  Values for couponReferenceNumber:
         */
		public string CouponReferenceNumber
		{
			get { return m_couponReferenceNumber; }
			// Sent only by transaction-start from EXECUTING or PREPARED, not from READY; a
			// transaction-auth reply refreshes it.
			set { m_couponReferenceNumber = value; }
		}
		/**
         *  Values for outcome:
		 */
		public bool Outcome
		{
			// Holds the Commit argument until transaction-end replaces it with the gateway's
			// outcome.
			get { return m_outcome; }
		}
		/**
         *  Values for options:
		 */
		public int Options
		{
			// This and Function reflect the last Transaction or Validation call, even one refused
			// as busy.
			get { return m_options; }
		}
		/**
         *  Values for function:
		 */
		public string Function
		{
			get { return m_function; }
		}
		/**
         *  Values for language:
		 */
		public string Language
		{
			get { return m_language; }
			// Sent with transaction-start, validation, device-control, open and connectproperties
			// requests.
			set { m_language = value; }
		}
		/**
         *  Values for id:
		 */
		public string Id
		{
			get { return m_id; }
			// Sent as id with every outgoing message built in this class.
			set { m_id = value; }
		}
		/**
         *  Values for terminalId:
         */
		public string TerminalId
		{
			get { return m_terminalId; }
			// Settable, but open-response and transaction-auth replies replace it.
			set { m_terminalId = value; }
		}
		/**
         *  Values for mpdServerVersion:
         */
		public string MpdServerVersion
		{
			get { return m_mpdServerVersion; }
		}
		public string MpdClientVersion
		{
			// Read-only. Always the value given in the constructor.
			get { return m_mpdClientVersion; }
		}
		/**
         *  Values for activationSequence:
         */
		public string ActivationSequence
		{
			get { return m_actseq; }
			// Settable, and replaced by transaction-auth and open-response replies.
			set { m_actseq = value; }
		}
		/**
         *  Values for activationState:
         */
		public int ActivationState
		{
			// Updated by each status message.
			get { return m_activationState; }
		}
		/**
         *  Values for ecrManufacturer:
         */
		public string EcrManufacturer
		{
			// This and the following ECR and EFT module setters are write-only and used only by
			// Open.
			set { m_ecrManufacturer = value; }
		}
		/**
         *  Values for ecrName:
         */
		public string EcrName
		{
			set { m_ecrName = value; }
		}
		/**
         *  Values for ecrVersion:
         */
		public string EcrVersion
		{
			set { m_ecrVersion = value; }
		}
		/**
         *  Values for eftModuleManufacturer:
         */
		public string EftModuleManufacturer
		{
			set { m_eftModuleManufacturer = value; }
		}
		/**
         *  Values for eftModuleName:
         */
		public string EftModuleName
		{
			set { m_eftModuleName = value; }
		}
		/**
         *  Values for eftModuleVersion:
         */
		public string EftModuleVersion
		{
			set { m_eftModuleVersion = value; }
		}
		/**
         *  Values for deviceStatusCode:
         */
		public int DeviceStatusCode
		{
			// Keeps the constructor's value until the first status message.
			get { return m_deviceStatusCode; }
		}
		/**
         *  Values for deviceEventCode:
         */
		public int DeviceEventCode
		{
			// Read from each status message just before OnDeviceEvent is called with it.
			get { return m_deviceEventCode; }
		}
		/**
         *  Values for deviceApplicationKey:
         */
		public string DeviceApplicationKey
		{
			get { return m_deviceApplicationKey; }
		}
		/**
         *  Values for deviceAid:
         */
		public string DeviceAid
		{
			get { return m_deviceAid; }
		}
		/**
         *  Values for deviceId:
         */
		public string DeviceId
		{
			get { return m_deviceId; }
			// Sent as device-id with almost every request, abort excepted.
			set { m_deviceId = value; }
		}
		/**
         *  Values for deviceMsgCode:
         */
		public int DeviceMsgCode
		{
			get { return m_deviceMsgCode; }
		}
		/**
         *  Values for deviceMsg:
         */
		public string DeviceMsg
		{
			get { return m_deviceMsg; }
		}
		/**
         *  Values for deviceControlClass:
         */
		public int DeviceControlClass
		{
			get { return m_deviceControlClass; }
		}
		/**
         *  Values for deviceControlCommand:
         */
		public int DeviceControlCommand
		{
			get { return m_deviceControlCommand; }
		}
		/**
         *  Values for deviceControlData:
         */
		public string DeviceControlData
		{
			// Overwritten by every device-control-response, even one that completes no request.
			get { return m_deviceControlData; }
		}
		/**
         *  Values for deviceControlResult:
         */
		public int DeviceControlResult
		{
			get { return m_deviceControlResult; }
		}
		/**
         *  Values for balanceTime:
         */
		public string BalanceTime
		{
			get { return m_balanceTime; }
		}
		/**
         *  Values for receiptCopyCount:
         */
		public int ReceiptCopyCount
		{
			// Refreshed by most completion replies and by exception messages.
			get { return m_receiptCopyCount; }
		}
		/**
         *  Values for receiptMerchantCount:
         */
		public int ReceiptMerchantCount
		{
			get { return m_receiptMerchantCount; }
		}
		/**
         *  Values for receiptSignatureFlag:
         */
		public int ReceiptSignatureFlag
		{
			get { return m_receiptSignatureFlag; }
		}
		/**
         *  Values for receiptOptions:
         */
		public int ReceiptOptions
		{
			// Sent as receipt-options with open-request and connectproperties-request.
			get { return m_receiptOptions; }
			set { m_receiptOptions = value; }
		}
		/**
         *  Values for receiptPrintFlag:
         */
		public int ReceiptPrintFlag
		{
			get { return m_receiptPrintFlag; }
			set { m_receiptPrintFlag = value; }
		}
		/**
         *  Values for cvc:
         */
		public string Cvc
		{
			get { return m_cvc; }
			// Sent only with the transaction-start built in the READY state.
			set { m_cvc = value; }
		}
		/**
         *  Values for driverAddress:
         */
		public string DriverAddress
		{
			get { return m_driverAddress; }
			// Defaults to the loopback address 127.0.0.1.
			set { m_driverAddress = value; }
		}
		/**
         *  Values for commitPartialTimeout:
         */
		public int CommitPartialTimeout
		{
			// Write-only. Sent with each transaction-pcommit-request.
			set { m_commitPartialTimeout = value; }
		}
		/**
         *  Values for commitPartialAmount:
         */
		public int CommitPartialAmount
        {
			// CommitPartial overwrites this with its argument, so a value set here is not what
			// gets sent.
			set { m_commitPartialAmount = value; }
		}
		/**
         *  Values for commitedAmount:
         */
		public int CommitedAmount
		{
			// Set only by transaction-end.
			get { return m_commitedAmount; }
		}
		/**
         *  Values for iccCommandCode:
         */
		public int IccCommandCode
		{
			get { return m_iccCommandCode; }
			// IccControl overwrites this with its argument before sending.
			set { m_iccCommandCode = value; }
		}
		/**
         *  Values for iccDeviceId:
         */
		public string IccDeviceId
		{
			get { return m_iccDeviceId; }
			set { m_iccDeviceId = value; }
		}
		/**
         *  Values for iccApduRequest:
         */
		public string IccApduRequest
		{
			get { return m_iccApduRequest; }
			// Sent with icc-control-request and replaced by the request value echoed in the
			// matching response.
			set { m_iccApduRequest = value; }
		}
		/**
         *  Values for iccCardAtr:
         */
		public string IccCardAtr
		{
			get { return m_iccCardAtr; }
		}
		/**
         *  Values for iccApduResponse:
         */
		public string IccApduResponse
		{
			get { return m_iccApduResponse; }
		}
		/**
         *  Values for deviceAccessId:
         */
		public string DeviceAccessId
		{
			get { return m_deviceAccessId; }
			// DeviceAccess overwrites this with its argument.
			set { m_deviceAccessId = value; }
		}
		/**
         *  Values for deviceAccessData:
         */
		public string DeviceAccessData
		{
			get { return m_deviceAccessData; }
			// Set the payload before DeviceAccess. A matching response replaces it with the reply
			// data.
			set { m_deviceAccessData = value; }
		}
		/**
         *  Values for deviceAccessResult:
         */
		public int DeviceAccessResult
		{
			get { return m_deviceAccessResult; }
		}
		/**
         *  Values for completedCommand:
         */
		public int CompletedCommand
		{
			// Reading returns the stored value and resets it to EFT_COMMAND_NONE. For example, two
			// reads in a row give the command and then EFT_COMMAND_NONE.
			get { int rc = m_completedCommand; m_completedCommand = EFT_COMMAND_NONE; return rc; }
		}
		/**
         *  Values for completedDeviceEvent:
         */
		public int CompletedDeviceEvent
		{
			// Read-and-clear like CompletedCommand; the value falls back to EFT_EVENT_NONE after
			// each read.
			get { int rc = m_completedDeviceEvent; m_completedDeviceEvent = EFT_EVENT_NONE; return rc; }
		}
		/**
         *  Values for cardsRetained:
         */
		public int CardsRetained
		{
			get { return m_cardsRetained; }
			// Counted from the status and device messages that report a retained card; settable
			// to start the count again.
			set { m_cardsRetained = value; }
		}
		/**
         *  Values for extraXmlNode:
         */
		public string ExtraXmlNode
		{
			// Write-only. Takes effect only for requests that call AddExtraXml.
			set { m_extraXmlNode = value; }
		}
		/**
         *  Values for printCharSet:
         */
		public int PrintCharSet
		{
			// Defaults to 1. Sent with every print-request.
			set { m_printCharSet = value; }
		}
		/**
         *  Values for printerState:
         */
		public int PrinterState
		{
			get { return m_printerState; }
		}
		/**
         *	Values for trxAddMode
		 */
		public int TrxAddMode
		{
			// Write-only. Sent as trx-add-mode; the gateway's answer is read through TrxAddReply.
			set { m_trxAddMode = value; }
		}
		/**
         *  Values for trxAddReply:
         */
		public int TrxAddReply
		{
			get { return m_trxAddReply; }
		}
		/**
         *  Values for nbrInstalments:
         */
		public int NbrInstalments
		{
			get { return m_nbrInstalments; }
			// Sent only by the transaction-start issued in PREPARED, and refreshed from
			// transaction-auth.
			set { m_nbrInstalments = value; }
		}
		/**
         *  Values for hasCardInfos
		 */
		public int HasCardInfos
		{
			// This and the status-driven card properties below change with every status message,
			// in any state.
			get { return m_hasCardInfos; }
		}
		/**
         *	Values for processingTarget
		 */
		public int ProcessingTarget
		{
			get { return m_processingTarget; }
		}
		/**
         *	Values for contextId
		 */
		public int ContextId
		{
			get { return m_contextId; }
		}
		/**
         *	Values for cardTrack2
		 */
		public string CardTrack2
		{
			// Read through the encrypting attribute reader, while CardTrack3 is read as plain
			// text.
			get { return m_cardTrack2; }
		}
		/**
         *	Values for cardTrack3
		 */
		public string CardTrack3
		{
			get { return m_cardTrack3; }
		}
		/**
         *	Values for cardIcc
		 */
		public string CardIcc
		{
			get { return m_cardIcc; }
		}
		/**
         *	Values for cardAppExpDate
		 */
		public string CardAppExpDate
		{
			get { return m_cardAppExpDate; }
		}
		/**
         *	Values for cardPanHash
		 */
		public string CardPanHash
		{
			get { return m_cardPanHash; }
		}
		/**
         *	Values for chipPanHash
		 */
		public string ChipPanHash
		{
			get { return m_chipPanHash; }
		}
		/**
         *	Values for dccDisclaimerText
		 */
		public string DccDisclaimerText
		{
			// Filled from a transaction-auth reply to transaction-start, as is FeeDisclaimerText.
			get { return m_dccDisclaimerText; }
		}
		/**
         *	Values for feeDisclaimerText
		 */
		public string FeeDisclaimerText
		{
			get { return m_feeDisclaimerText; }
		}
    }
}
