/*
 * Runs a card terminal session through a gateway using one message per request. Each public
 * request method first calls SetupConnection. It then stores its arguments in fields, checks
 * m_status, builds a named outgoing message from the fields, sets EXECUTING and sends.
 * ProcessIncomingMessage receives the replies. It matches each reply by message name and by the
 * operation saved in m_operation, copies reply attributes into the same fields, and moves the
 * state to READY, PREPARED or EXCEPTION. A card payment must run Transaction first, because Commit
 * and CommitPartial both need the PREPARED state that only a matching reply sets.
 */
namespace pelrorix
{
    public partial class Driver : DriverBase
    {
        // property values
        private int        m_autoMode;
        /// <summary>
        /// Sent as cashier in open, close and connectproperties requests. Of the three
        /// transaction-start variants, only the one sent from READY includes it.
        /// </summary>
        private int        m_cashier;
        /// <summary>
        /// Identifies the ECR to the gateway. Almost every request sends it, including abort, but
        /// the transaction-start sent from EXECUTING or PREPARED does not.
        /// </summary>
        private string     m_ecrid;
        /// <summary>
        /// Outgoing use-mode, sent with open-request, connectproperties-request and abort. The
        /// matching reply value arrives separately in m_useModeReply.
        /// </summary>
        private int        m_useMode;
        /// <summary>
        /// Filled only from a device-control-response that completes a device-control-request.
        /// </summary>
        private int        m_useModeReply;
        /// <summary>
        /// Never sent. It is overwritten from the ecrseq attribute of transaction-auth,
        /// open-response, close-response and balance-response.
        /// </summary>
        private int        m_ecrseq;
        private string     m_entryMode;
        /// <summary>
        /// Sent through SetMessageAttributeEncrypt in transaction-start and validation-request,
        /// while track3 goes out as a plain attribute.
        /// </summary>
        private string     m_track2;
        private string     m_track3;
        /// <summary>
        /// Carries the requested amount out and the gateway's amount back. Transaction and
        /// Validation overwrite it with their argument. After that, transaction-auth,
        /// transaction-end and transaction-pcommit-response each replace it with the amount the
        /// gateway reports.
        /// </summary>
        private int        m_amount;
        /// <summary>
        /// Only the caller sets this, through AmountOrig. It is sent in every transaction-start and
        /// validation-request and is never read back from a reply.
        /// </summary>
        private int        m_amountOrig;
        /// <summary>
        /// Sent with transaction-start and validation-request. A transaction-auth reply to
        /// transaction-start replaces it with the gateway's value.
        /// </summary>
        private int        m_amountOther;
        /// <summary>
        /// Read only from a transaction-auth reply to transaction-start. A transaction-finish reply
        /// does not update it.
        /// </summary>
        private int        m_feeAmount;
        private int        m_printerWidth;
        private string     m_operationMode;
        private string     m_time;
        private string     m_aid;
        /// <summary>
        /// Whole seconds passed to the terminal as trx-timeout. It is separate from m_timeout, the
        /// local wait in milliseconds.
        /// </summary>
        private int        m_trxTimeout;
        private int        m_cardRemoveIndicator;
        private int        m_suppressReceiptOnTrm;
        private int        m_displayText1;
        private int        m_displayText2;
        /// <summary>
        /// Goes both ways: sent as dcc-mode with every transaction-start, then replaced by the
        /// dcc-mode of any transaction-auth reply.
        /// </summary>
        private int        m_dccMode;
        private string     m_dccCurrency;
        /// <summary>
        /// Stored exactly as received, together with m_dccAmountExp from the same reply. No scaling
        /// by the exponent happens in this class.
        /// </summary>
        private int        m_dccAmount;
        private int        m_dccAmountExp;
        /// <summary>
        /// Kept as a string, unlike the integer DCC amount; its exponent arrives separately in
        /// m_dccExrateExp.
        /// </summary>
        private string     m_dccExrate;
        private int        m_dccExrateExp;
        private string     m_dccOriginalDate;
        private string     m_topupIssuerName;
        private string     m_topupRefillCode;
        private string     m_topupSerialNumber;
        /// <summary>
        /// This field and m_nativeStatus are filled only from an exception message.
        /// </summary>
        private string     m_nativeMessage;
        private string     m_nativeStatus;
        private string     m_refNumber;
        private string     m_trxSeqNum;
        private string     m_trxRefNum;
        private string     m_authCode;
        private string     m_contractNumber;
        /// <summary>
        /// Holds whichever of transaction-auth, status or exception arrived last. All three read it
        /// through GetMessageAttributeEncrypt.
        /// </summary>
        private string     m_cardNumber;
        private string     m_cardExpiration;
        private string     m_printableCardNumber;
        private string     m_posEntryMode;
        private string     m_authText;
        private string     m_bookingPeriod;
        private string     m_applicationName;
        private string     m_applicationKey;
        private string     m_customerLanguage;
        private string     m_cardLanguage;
        private int        m_tipAmount;
        private string     m_encryptedPan;
        private string     m_referralPhoneNumber;
        /// <summary>
        /// Read with GetMessageAttributeBoolean from a transaction-auth reply to transaction-start,
        /// together with the saldo amount.
        /// </summary>
        private bool       m_saldoFlag;
        private int        m_saldo;
        private string     m_couponValueUnit;
        private int        m_couponValue;
        private int        m_couponType;
        private int        m_couponPromNumber;
        private string     m_couponReferenceNumber;
        /// <summary>
        /// Commit sets it from its argument and sends it. The transaction-end reply then replaces
        /// it, so Outcome shows the gateway's result once the commit completes.
        /// </summary>
        private bool       m_outcome;
        /// <summary>
        /// Transaction and Validation set this together with m_function and m_amount; the caller
        /// can read them back through Options and Function.
        /// </summary>
        private int        m_options;
        private string     m_function;
        private string     m_terminalId;
        private string     m_mpdServerVersion;
        private string     m_mpdClientVersion;
        /// <summary>
        /// Filled from transaction-auth and open-response replies, and can also be set through
        /// ActivationSequence. None of the request messages here send it.
        /// </summary>
        private string     m_actseq;
        private int        m_activationState;
        private string     m_ecrManufacturer;
        private string     m_ecrName;
        private string     m_ecrVersion;
        private string     m_eftModuleManufacturer;
        private string     m_eftModuleName;
        private string     m_eftModuleVersion;
        /// <summary>
        /// Only a status message updates it. Until one arrives it keeps the constructor's value.
        /// </summary>
        private int        m_deviceStatusCode;
        private string     m_deviceAid;
        private string     m_deviceId;
        private int        m_deviceControlClass;
        private int        m_deviceControlCommand;
        private string     m_deviceControlData;
        /// <summary>
        /// Read from every device-control-response, whether or not a device-control-request is
        /// waiting.
        /// </summary>
        private int        m_deviceControlResult;
        private string     m_balanceTime;
        private int        m_receiptCopyCount;
        private int        m_receiptMerchantCount;
        private int        m_receiptSignatureFlag;
        private int        m_receiptOptions;
        private int        m_receiptPrintFlag;
        private string     m_cvc;
        /// <summary>
        /// Sent as commit-partial-timeout with every transaction-pcommit-request.
        /// </summary>
        private int        m_commitPartialTimeout;
        private int        m_commitPartialAmount;
        /// <summary>
        /// Set only from a transaction-end reply that finishes a commit.
        /// </summary>
        private int        m_commitedAmount;
        private int        m_iccCommandCode;
        private string     m_iccDeviceId;
        private string     m_iccApduRequest;
        private string     m_iccCardAtr;
        private string     m_iccApduResponse;
        private string     m_deviceAccessId;
        private string     m_deviceAccessData;
        private int        m_deviceAccessResult;
        private string     m_printText;
        private int        m_printOptions;
        private int        m_printCharSet;
        /// <summary>
        /// Set from a print-response that completes a print-request.
        /// </summary>
        private int        m_printerState;
        /// <summary>
        /// Sent as trx-add-mode with every transaction-start; the gateway's answer comes back in
        /// m_trxAddReply from transaction-auth.
        /// </summary>
        private int        m_trxAddMode;
        private int        m_trxAddReply;
        /// <summary>
        /// Sent as nbr-instalments only by the transaction-start issued in the PREPARED state. It
        /// is read back from transaction-auth.
        /// </summary>
        private int        m_nbrInstalments;
        /// <summary>
        /// This field and the card fields below are updated by every status message, in any state.
        /// </summary>
        private int        m_hasCardInfos;
        private int        m_processingTarget;
        private int        m_contextId;
        private string     m_cardTrack2;
        private string     m_cardTrack3;
        private string     m_cardIcc;
        private string     m_cardAppExpDate;
        private string     m_cardPanHash;
        private string     m_chipPanHash;
        private string     m_dccDisclaimerText;
        private string     m_feeDisclaimerText;

        /**
         *  Initializes the driver.
         */
        public Driver()
        {
            // With m_async at 0, every request method blocks in WaitComplete after sending instead
            // of returning straight away.
            m_async = 0;                                // synchronous
            // Limit for each blocking request, in milliseconds: 60 * 60 * 1000 = 3,600,000 ms.
            m_timeout = 60 * 60 * 1000;                 // 1 hour timeout
            m_status = 0;                               // not connected
            m_autoMode = 1;                             // off
            m_cashier = 0;                              // not printed
            // Default ECR id, sent with most requests unless replaced through ECRId before the
            // call.
            m_ecrid = "1";                              // gateway cashier
            m_useMode = 0;                              // normal
            m_useModeReply = 0;                         // normal
            m_ecrseq = 0;                               // ecr sequence number
            m_entryMode = "M";                          // keyed
            m_track2 = "";                              // no track2
            m_track3 = "";                              // no track3
            m_amount = 0;                               // no amount
            m_amountOrig = 0;                           // no amount
            m_amountOther = 0;                          // no amount
            m_feeAmount = 0;                            // fee amount
            // Sent as currency in transaction-start and validation-request; the Currency setter
            // can replace it.
            m_currency = "CHF";                         // hard-coded
            m_printerWidth = 24;                        // fixed width font
            m_operationMode = "interactive";            // interactive
            m_time = "";                                // no time
            m_aid = "";                                 // not yet known
            // Seconds for the terminal, not milliseconds: 60 here is one minute, while m_timeout
            // above is one hour.
            m_trxTimeout = 60;                          //  60 seconds timeout
            m_cardRemoveIndicator = 0;                  // no card remove indication
            m_suppressReceiptOnTrm = 0;                 // print on TRM
            m_displayText1 = 0;
            m_displayText2 = 0;
            m_dccMode = 0;
            m_dccCurrency = "CHF";                       // default currency
            m_dccAmount = 0;                             // no amount
            m_dccAmountExp = 0;                          // no exponent
            m_dccExrate = "0";                           // no exchange rate
            m_dccExrateExp = 0;                          // no exponent
            m_dccOriginalDate = "";
            m_topupIssuerName = "";
            m_topupRefillCode = "";
            m_topupSerialNumber = "";
            m_exceptionMessage = "";                    // no exception
            m_exceptionCode = 0;                        // no exception
            m_nativeMessage = "";                       // no native message
            m_nativeStatus = "";                        // no native status
            m_refNumber = "";                           // no reference number
            m_trxSeqNum = "";                           // no transaction sequence number
            m_trxRefNum = "";                           // no transaction reference number
            m_authCode = "";                            // no authentication code
            m_receiptText = "";                         // no receipt text
            m_receiptMerchantText = "";                 // no receipt text
            m_contractNumber = "";                      // no contract number
            m_cardNumber = "";                          // no card number
            m_cardExpiration = "";                      // no expiration
            m_printableCardNumber = "";                 // no printable card number
            m_posEntryMode = "";                        // no card input mode
            m_authText = "";                            // no authentication text
            m_bookingPeriod = "";                       // unknown
            m_applicationName = "";                     // not yet known
            m_applicationKey = "";                      // not yet known
            m_customerLanguage = "";                    // not yet known
            m_cardLanguage = "";                        // not yet known
            m_brandId = 0;                              // not yet known
            m_tipAmount = 0;                            // not yet known
            m_encryptedPan = "";                        // not yet known
            m_referralPhoneNumber = "";                 // not yet known
            m_saldoFlag = false;                        // not yet known
            m_saldo = 0;                                // no saldo
            m_couponValueUnit = "CHF";                  // default coupon unit
            m_couponValue = 0;                          // no coupon value
            m_couponType = 0;                           // no coupon type
            m_couponPromNumber = 0;                     // no coupon promotional product
            m_couponReferenceNumber = "";               // no coupon reference number
            m_outcome = false;                          // no outcome
            m_options = 0;                              // no options
            m_function = "";                            // no function
            m_language = "";                            // gateway language
            m_id = "";                                  // driver id
            m_terminalId = "";                          // no terminal id
            m_mpdServerVersion = "";                    // mpd server version
            // The only value MpdClientVersion can return; it is sent with open-request,
            // close-request and query-status.
            m_mpdClientVersion = "1.12.002";            // mpd client version
            m_actseq = "";                              // no activation sequence
            m_activationState = 0;                      // no activation state
            m_ecrManufacturer = "";                     // no ECR manufacturer
            m_ecrName = "";                             // no ECR name
            m_ecrVersion = "";                          // no ECR version
            m_eftModuleManufacturer = "";               // no EFT module manufacturer
            m_eftModuleName = "";                       // no EFT module name
            m_eftModuleVersion = "";                    // no EFT module version
            m_deviceStatusCode = 4;                     // not ready
            m_deviceEventCode = 0;                      // no event
            m_deviceApplicationKey = "";                // no application key
            m_deviceAid = "";                           // no AID
            m_deviceId = "";                            // no device id
            m_deviceMsgCode = 0;                        // no message
            m_deviceMsg = "";                           // no message
            m_deviceControlClass = 0;                   // not yet set
            m_deviceControlCommand = 0;                 // not yet set
            m_deviceControlData = "";                   // not yet set
            m_deviceControlResult = 0;                  // not yet set
            m_balanceTime = "";                         // not yet set
            m_receiptCopyCount = 0;
            m_receiptMerchantCount = 0;
            m_receiptSignatureFlag = 0;
            m_receiptOptions = 0;
            m_receiptPrintFlag = 0;
            m_cvc = "";
            // Loopback address by default; can be replaced through DriverAddress.
            m_driverAddress = "127.0.0.1";
            m_commitPartialTimeout = 60;                //  60 seconds timeout
            m_commitPartialAmount = 0;                  // not yet asked so far
            m_commitedAmount = 0;                       // not yet asked so far
            m_iccCommandCode = 0;
            m_iccDeviceId = "";
            m_iccApduRequest = "";
            m_iccCardAtr = "";
            m_iccApduResponse = "";
            m_deviceAccessId = "";
            m_deviceAccessData = "";
            m_deviceAccessResult = 0;
            // CompletedCommand returns this value and then clears it.
            m_completedCommand = 0;                     // not yet executed
            m_completedDeviceEvent = 0;                 // no event
            m_cardsRetained = 0;                        // none retained
            m_extraXmlNode = "";                        // no XML node
            m_printText = "";                           // no text
            m_printOptions = 0;                         // none
            // Sent as print-char-set with every print-request; it can be changed only through
            // PrintCharSet.
            m_printCharSet = 1;                         // default character set
            m_printerState = 0;                         // not yet set
            m_trxAddMode = 0;                           //  not added
            m_trxAddReply = 0;                          //  not added
            m_nbrInstalments = 0;                       //  not defined
            m_hasCardInfos = 0;
            m_processingTarget = 0;
            m_contextId = 0;
            m_cardTrack2 = "";
            m_cardTrack3 = "";
            m_cardIcc = "";
            m_cardAppExpDate = "";
            m_cardPanHash = "";
            m_chipPanHash = "";
            m_dccDisclaimerText = "";
            m_feeDisclaimerText = "";
        }
        /**
         *  Terminates the driver.
         */
        ~Driver()
        {
        }
/***********************************/
/** Send request methods.
/***********************************/
        /**
         *  Performs the selected transaction and returns when ready for acknowledge.
         *  Only valid when not busy.
         *  @param function transaction to perform
         *  @param amount amount for the transaction
         *  @param options additional options
         *  @return NO_ERROR or negative on error
         *  @see Complete
         */
        public int Transaction (string function, int amount, int options)
        {
            // Every request method follows the same order: set up the connection, store the
            // arguments, check m_status, build the message, set EXECUTING, send, then wait or
            // return.
            LogMethodEntry ("Transaction");
            int rc;
            // A connection failure returns before any argument is stored, so Function, Amount and
            // Options keep the values from the previous call.
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("Transaction", rc);
            LogParameter ("function", function);
            LogParameter ("amount", amount);
            LogParameter ("options", options);

            // The arguments are stored before the state check. A call refused as busy still
            // changes what Function, Amount and Options return.
            m_function = function;
            m_amount = amount;
            m_options = options;

            // Three states are accepted, each with its own attribute set. READY sends ecrid,
            // cashier, printer-width and cvc. EXECUTING drops those and adds
            // coupon-reference-number. PREPARED also drops the extra XML and adds nbr-instalments.
            switch (m_status)
            {
            case EFT_STATE_READY:

                // ProcessIncomingMessage checks this value with MatchOperation. A transaction-auth
                // reply is applied only while it equals transaction-start.
                m_operation = "transaction-start";
                PrepareOutgoingMessage ("transaction-start");
                SetMessageAttribute ("id",          m_id);
                AddExtraXml ();
                SetMessageAttribute ("ecrid",       m_ecrid);
                SetMessageAttribute ("cashier",     m_cashier);
                SetMessageAttribute ("printer-width",        m_printerWidth);
                SetMessageAttribute ("amount",      m_amount);
                SetMessageAttribute ("amount-orig", m_amountOrig);
                SetMessageAttribute ("amount-other",m_amountOther);
                SetMessageAttribute ("function",    m_function);
                SetMessageAttribute ("options",     m_options);
                SetMessageAttribute ("language",    m_language);
                SetMessageAttribute ("currency",    m_currency);
                SetMessageAttribute ("ref-number",  m_refNumber);
                SetMessageAttribute ("trx-ref-num", m_trxRefNum);
                SetMessageAttribute ("auth-code",   m_authCode);
                SetMessageAttribute ("entry-mode",  m_entryMode);
                // Track2 is the only card field sent through SetMessageAttributeEncrypt; track3
                // and cvc are set as plain attributes.
                SetMessageAttributeEncrypt("track2",    m_track2);
                SetMessageAttribute ("track3",      m_track3);
                SetMessageAttribute ("cvc",         m_cvc);
                SetMessageAttribute ("device-id",   m_deviceId);
                SetMessageAttribute ("trx-timeout", m_trxTimeout);
                SetMessageAttribute ("card-remove-indicator", m_cardRemoveIndicator);
                SetMessageAttribute ("suppress-receipt-on-trm", m_suppressReceiptOnTrm);
                SetMessageAttribute ("dcc-mode", m_dccMode);
                SetMessageAttribute ("dcc-original-date", m_dccOriginalDate);
                SetMessageAttribute ("topup-issuer-name", m_topupIssuerName);
                SetMessageAttribute ("display-text1", m_displayText1);
                SetMessageAttribute ("display-text2", m_displayText2);
                SetMessageAttribute ("trx-add-mode", m_trxAddMode);

                // Every reply handler requires EXECUTING, so the state must be set before the
                // reply can arrive. If the send fails, the state falls back to READY and nothing
                // is waited for.
                SetState (EFT_STATE_EXECUTING);
                if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
                {
                    SetState (EFT_STATE_READY);
                    return LogReturn ("Transaction", rc);
                }
                break;

            // This branch does not assign m_operation. The reply is matched against whatever
            // operation is already recorded for the request in progress.
            case EFT_STATE_EXECUTING:

                // A second transaction-start sent while one is executing carries the coupon
                // reference. It does not carry ecrid, cashier, printer-width or cvc.
                PrepareOutgoingMessage ("transaction-start");
                SetMessageAttribute ("id",          m_id);
                AddExtraXml ();
                SetMessageAttribute ("amount",      m_amount);
                SetMessageAttribute ("amount-orig", m_amountOrig);
                SetMessageAttribute ("amount-other",m_amountOther);
                SetMessageAttribute ("function",    m_function);
                SetMessageAttribute ("options",     m_options);
                SetMessageAttribute ("language",    m_language);
                SetMessageAttribute ("currency",    m_currency);
                SetMessageAttribute ("ref-number",  m_refNumber);
                SetMessageAttribute ("trx-ref-num", m_trxRefNum);
                SetMessageAttribute ("auth-code",   m_authCode);
                SetMessageAttribute ("entry-mode",  m_entryMode);
                SetMessageAttributeEncrypt("track2",    m_track2);
                SetMessageAttribute ("track3",      m_track3);
                SetMessageAttribute ("device-id",   m_deviceId);
                SetMessageAttribute ("trx-timeout", m_trxTimeout);
                SetMessageAttribute ("card-remove-indicator", m_cardRemoveIndicator);
                SetMessageAttribute ("suppress-receipt-on-trm", m_suppressReceiptOnTrm);
                SetMessageAttribute ("dcc-mode", m_dccMode);
                SetMessageAttribute ("dcc-original-date", m_dccOriginalDate);
                SetMessageAttribute ("topup-issuer-name", m_topupIssuerName);
                SetMessageAttribute ("coupon-reference-number", m_couponReferenceNumber);
                SetMessageAttribute ("display-text1", m_displayText1);
                SetMessageAttribute ("display-text2", m_displayText2);
                SetMessageAttribute ("trx-add-mode", m_trxAddMode);

                SetState (EFT_STATE_EXECUTING);
                if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
                {
                    SetState (EFT_STATE_READY);
                    return LogReturn ("Transaction", rc);
                }
                break;

            // Reached after an earlier transaction-start was authorised and before Commit.
            // m_operation is set back to transaction-start so the new transaction-auth reply is
            // applied.
            case EFT_STATE_PREPARED:

                m_operation = "transaction-start";
                PrepareOutgoingMessage ("transaction-start");
                SetMessageAttribute ("id",          m_id);
                SetMessageAttribute ("amount",      m_amount);
                SetMessageAttribute ("amount-orig", m_amountOrig);
                SetMessageAttribute ("amount-other",m_amountOther);
                SetMessageAttribute ("function",    m_function);
                SetMessageAttribute ("options",     m_options);
                SetMessageAttribute ("language",    m_language);
                SetMessageAttribute ("currency",    m_currency);
                SetMessageAttribute ("ref-number",  m_refNumber);
                SetMessageAttribute ("trx-ref-num", m_trxRefNum);
                SetMessageAttribute ("auth-code",   m_authCode);
                SetMessageAttribute ("entry-mode",  m_entryMode);
                SetMessageAttributeEncrypt("track2",    m_track2);
                SetMessageAttribute ("track3",      m_track3);
                SetMessageAttribute ("device-id",   m_deviceId);
                SetMessageAttribute ("trx-timeout", m_trxTimeout);
                SetMessageAttribute ("card-remove-indicator", m_cardRemoveIndicator);
                SetMessageAttribute ("suppress-receipt-on-trm", m_suppressReceiptOnTrm);
                SetMessageAttribute ("dcc-mode", m_dccMode);
                SetMessageAttribute ("dcc-original-date", m_dccOriginalDate);
                SetMessageAttribute ("topup-issuer-name", m_topupIssuerName);
                SetMessageAttribute ("coupon-reference-number", m_couponReferenceNumber);
                SetMessageAttribute ("display-text1", m_displayText1);
                SetMessageAttribute ("display-text2", m_displayText2);
                SetMessageAttribute ("trx-add-mode", m_trxAddMode);
                // Only this branch sends the instalment count.
                SetMessageAttribute ("nbr-instalments", m_nbrInstalments);

                SetState (EFT_STATE_EXECUTING);
                if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
                {
                    // A failed send returns the state to READY even though the call started in
                    // PREPARED. After that, Commit refuses with EFT_E_NOT_PREPARED.
                    SetState (EFT_STATE_READY);
                    return LogReturn ("Transaction", rc);
                }
                break;

            default:
                // Any other state, including EXCEPTION, is refused here and nothing is sent.
                return LogReturn ("Transaction", SetException (EFT_E_CLIENT_SESSION_BUSY));
            }
            // With m_async at 0, this waits up to m_timeout and returns WaitComplete's code.
            // Otherwise it returns NO_ERROR at once, and the caller finishes with Complete or
            // watches Status.
            return (m_async == 0) ? LogReturn ("Transaction", WaitComplete (m_timeout)) : LogReturn ("Transaction", EFT_E_NONE);
        }
        /**
         *  Performs the acknowledge the transaction.
         *  Only valid when prepared.
         *  @param outcome successful or not
         *  @return NO_ERROR or negative on error
         *  @see Complete
         */
        public int Commit (bool outcome)
        {
            LogMethodEntry ("Commit");
            int rc;
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("Commit", rc);
            LogParameter ("outcome", outcome);

            // The caller's outcome is stored even if the state check below refuses. The
            // transaction-end reply later replaces it.
            m_outcome = outcome;

            // Only a transaction-auth reply to transaction-start, or a
            // transaction-pcommit-response, puts the session in PREPARED.
            if (m_status != EFT_STATE_PREPARED)
                return LogReturn ("Commit", SetException (EFT_E_NOT_PREPARED));

            // Two replies can follow. A transaction-auth for transaction-finish refreshes the
            // transaction fields and keeps EXECUTING. A transaction-end then returns the session
            // to READY.
            m_operation = "transaction-finish";
            PrepareOutgoingMessage ("transaction-finish");
            SetMessageAttribute ("id",      m_id);
            SetMessageAttribute ("outcome", m_outcome);

            SetState (EFT_STATE_EXECUTING);
            if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
            {
                // A failed send ends the prepared state locally, so the commit cannot simply be
                // retried; Commit would now report not prepared.
                SetState (EFT_STATE_READY);
                return LogReturn ("Commit", rc);
            }
            return (m_async == 0) ? LogReturn ("Commit", WaitComplete (m_timeout)) : LogReturn ("Commit", EFT_E_NONE);
        }
        /**
         *  Performs the commit partial transaction.
         *  Only valid when prepared.
         *  @param commitPartialAmount transaction amount to commit partially
         *  @return NO_ERROR or negative on error
         *  @see Complete
         */
        public int CommitPartial (int commitPartialAmount)
        {
            LogMethodEntry ("CommitPartial");
            int rc;
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("CommitPartial", rc);
            LogParameter ("commitPartialAmount", commitPartialAmount);

            // Stored before the state check, so this also replaces any value set through
            // CommitPartialAmount, even when the call is refused.
            m_commitPartialAmount = commitPartialAmount;

            if (m_status != EFT_STATE_PREPARED)
                return LogReturn ("CommitPartial", SetException (EFT_E_NOT_PREPARED));

            // A matching transaction-pcommit-response updates the amount and returns to PREPARED.
            // Commit or another CommitPartial can then follow.
            m_operation = "transaction-pcommit-request";
            PrepareOutgoingMessage ("transaction-pcommit-request");
            SetMessageAttribute ("id", m_id);
            SetMessageAttribute ("commit-partial-amount", m_commitPartialAmount);
            // The timeout goes with the amount in the same message; it defaults to 60 and is set
            // through CommitPartialTimeout.
            SetMessageAttribute ("commit-partial-timeout", m_commitPartialTimeout);

            SetState (EFT_STATE_EXECUTING);
            if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
            {
                SetState (EFT_STATE_READY);
                return LogReturn ("CommitPartial", rc);
            }
            return (m_async == 0) ? LogReturn ("CommitPartial", WaitComplete (m_timeout)) : LogReturn ("CommitPartial", EFT_E_NONE);
        }
        /**
         *  Sends a open request and returns when ready.
         *  Only valid when not busy.
         *  @return NO_ERROR or negative on error
         *  @see Complete
         */
        public int Open ()
        {
            LogMethodEntry ("Open");
            int rc;
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("Open", rc);

            // Opening needs an idle session; an EXECUTING, PREPARED or EXCEPTION state is reported
            // as busy.
            if (m_status != EFT_STATE_READY)
                return LogReturn ("Open", SetException (EFT_E_CLIENT_SESSION_BUSY));

            // A matching open-response saves the receipt, copies terminal id, server version,
            // time, actseq and receipt counts, then sets READY.
            m_operation = "open-request";

            PrepareOutgoingMessage ("open-request");
            SetMessageAttribute ("id",      m_id);
            // Open, Close, DeviceControl and the READY and EXECUTING transaction-start messages
            // call AddExtraXml; the other requests do not.
            AddExtraXml ();
            SetMessageAttribute ("operation-mode",      m_operationMode);
            SetMessageAttribute ("ecrid",       m_ecrid);
            SetMessageAttribute ("cashier",     m_cashier);
            SetMessageAttribute ("use-mode",        m_useMode);
            SetMessageAttribute ("printer-width",        m_printerWidth);
            SetMessageAttribute ("language",    m_language);
            SetMessageAttribute ("device-id",   m_deviceId);
            SetMessageAttribute ("receipt-options", m_receiptOptions);
            SetMessageAttribute ("auto-mode",   m_autoMode);
            SetMessageAttribute ("mpd-client-version", m_mpdClientVersion);
            SetMessageAttribute ("display-text1", m_displayText1);
            SetMessageAttribute ("display-text2", m_displayText2);
            // The ECR and EFT module identity fields are sent only with open-request and can only
            // be set from outside.
            SetMessageAttribute ("ecr-manufacturer", m_ecrManufacturer);
            SetMessageAttribute ("ecr-name", m_ecrName);
            SetMessageAttribute ("ecr-version", m_ecrVersion);
            SetMessageAttribute ("eft-module-manufacturer", m_eftModuleManufacturer);
            SetMessageAttribute ("eft-module-name", m_eftModuleName);
            SetMessageAttribute ("eft-module-version", m_eftModuleVersion);

            SetState (EFT_STATE_EXECUTING);
            if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
            {
                SetState (EFT_STATE_READY);
                return LogReturn ("Open", rc);
            }
            return (m_async == 0) ? LogReturn ("Open", WaitComplete (m_timeout)) : LogReturn ("Open", EFT_E_NONE);
        }
        /**
         *  Sends a close request and returns when ready.
         *  Only valid when not busy.
         *  @see Complete
         */
        public int Close ()
        {
            LogMethodEntry ("Close");
            int rc;
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("Close", rc);

            // Close needs READY, so a transaction left in PREPARED must be committed before the
            // session can be closed.
            if (m_status != EFT_STATE_READY)
                return LogReturn ("Close", SetException (EFT_E_CLIENT_SESSION_BUSY));

            // A matching close-response saves the receipt, updates ecrseq, server version and
            // receipt counts, then sets READY.
            m_operation = "close-request";
            PrepareOutgoingMessage ("close-request");
            SetMessageAttribute ("id",          m_id);
            AddExtraXml ();
            SetMessageAttribute ("ecrid",       m_ecrid);
            SetMessageAttribute ("cashier",     m_cashier);
            SetMessageAttribute ("device-id",   m_deviceId);
            SetMessageAttribute ("auto-mode",   m_autoMode);
            SetMessageAttribute ("mpd-client-version", m_mpdClientVersion);

            SetState (EFT_STATE_EXECUTING);
            if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
            {
                SetState (EFT_STATE_READY);
                return LogReturn ("Close", rc);
            }
            return (m_async == 0) ? LogReturn ("Close", WaitComplete (m_timeout)) : LogReturn ("Close", EFT_E_NONE);
        }
        /**
         *  Sends a balance request and returns when ready.
         *  Only valid when not busy.
         *  @return NO_ERROR or negative on error
         *  @see Complete
         */
        public int Balance ()
        {
            LogMethodEntry ("Balance");
            int rc;
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("Balance", rc);

            // Balance needs READY, like Open and Close.
            if (m_status != EFT_STATE_READY)
                return LogReturn ("Balance", SetException (EFT_E_CLIENT_SESSION_BUSY));

            // A matching balance-response sets BalanceTime and the receipt counts before returning
            // to READY. An application-info message can also change BalanceTime at any time.
            m_operation = "balance-request";
            PrepareOutgoingMessage ("balance-request");
            SetMessageAttribute ("id",          m_id);
            SetMessageAttribute ("operation-mode",      m_operationMode);
            SetMessageAttribute ("ecrid",       m_ecrid);
            SetMessageAttribute ("device-id",   m_deviceId);

            SetState (EFT_STATE_EXECUTING);
            if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
            {
                SetState (EFT_STATE_READY);
                return LogReturn ("Balance", rc);
            }
            return (m_async == 0) ? LogReturn ("Balance", WaitComplete (m_timeout)) : LogReturn ("Balance", EFT_E_NONE);
        }
        /**
         *  Sends a device control request and returns when ready.
         *  Only valid when not busy.
         *  @param deviceControlClass class of device control request
         *  @param deviceControlCommand code of device control request
         *  @return NO_ERROR or negative on error
         *  @see Complete
         */
        public int DeviceControl (int deviceControlClass, int deviceControlCommand)
        {
            LogMethodEntry ("DeviceControl");
            int rc;
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("DeviceControl", rc);
            LogParameter ("deviceControlClass", deviceControlClass);
            LogParameter ("deviceControlCommand", deviceControlCommand);

            // Stored before the state check, but every device-control-response overwrites these
            // again from its own attributes.
            m_deviceControlClass = deviceControlClass;
            m_deviceControlCommand = deviceControlCommand;

            if (m_status != EFT_STATE_READY)
                return LogReturn ("DeviceControl", SetException (EFT_E_CLIENT_SESSION_BUSY));

            // The device-control-response handler reads the class, command, result and data for
            // any such message. Only a reply to this operation while EXECUTING also reads
            // use-mode-reply and receipt counts, saves the device list and sets READY.
            m_operation = "device-control-request";
            PrepareOutgoingMessage ("device-control-request");
            SetMessageAttribute ("id",     m_id);
            AddExtraXml ();
            SetMessageAttribute ("device-id",  m_deviceId);
            SetMessageAttribute ("ecrid",        m_ecrid);
            SetMessageAttribute ("device-control-class", m_deviceControlClass);
            SetMessageAttribute ("device-control-command",   m_deviceControlCommand);
            SetMessageAttribute ("language",   m_language);

            SetState (EFT_STATE_EXECUTING);
            if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
            {
                SetState (EFT_STATE_READY);
                return LogReturn ("DeviceControl", rc);
            }
            return (m_async == 0) ? LogReturn ("DeviceControl", WaitComplete (m_timeout)) : LogReturn ("DeviceControl", EFT_E_NONE);
        }
        /**
         *  Sends a ICC control request and returns when ready.
         *  Only valid when not busy.
         *  @param iccCommandCode command code of ICC control request
         *  @return NO_ERROR or negative on error
         *  @see Complete
         */
        public int IccControl (int iccCommandCode)
        {
            LogMethodEntry ("IccControl");
            int rc;
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("IccControl", rc);
            LogParameter ("iccCommandCode", iccCommandCode);

            // IccControl's argument replaces any value set through IccCommandCode before the call.
            m_iccCommandCode = iccCommandCode;

            if (m_status != EFT_STATE_READY)
                return LogReturn ("IccControl", SetException (EFT_E_CLIENT_SESSION_BUSY));

            // A matching icc-control-response fills the ATR and APDU response. It also overwrites
            // m_iccApduRequest with the request value from the reply.
            m_operation = "icc-control-request";
            PrepareOutgoingMessage ("icc-control-request");
            SetMessageAttribute ("id",                  m_id);
            SetMessageAttribute ("device-id",                 m_deviceId);
            SetMessageAttribute ("icc-command-code",    m_iccCommandCode);
            // The ICC device id and APDU request are not parameters; they must be set through
            // IccDeviceId and IccApduRequest first.
            SetMessageAttribute ("icc-device-id",         m_iccDeviceId);
            SetMessageAttribute ("icc-apdu-request",      m_iccApduRequest);

            SetState (EFT_STATE_EXECUTING);
            if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
            {
                SetState (EFT_STATE_READY);
                return LogReturn ("IccControl", rc);
            }
            return (m_async == 0) ? LogReturn ("IccControl", WaitComplete (m_timeout)) : LogReturn ("IccControl", EFT_E_NONE);
        }
        /**
         *  Sends a device access request and returns when ready.
         *  Only valid when not busy.
         *  @return NO_ERROR or negative on error
         *  @see Complete
         */
        public int DeviceAccess (string deviceAccessId)
        {
            LogMethodEntry ("DeviceAccess");
            int rc;
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("DeviceAccess", rc);
            LogParameter ("deviceAccessId", deviceAccessId);

            // The argument replaces the DeviceAccessId property. The payload sent with it comes
            // from DeviceAccessData, set beforehand.
            m_deviceAccessId = deviceAccessId;

            if (m_status != EFT_STATE_READY)
                return LogReturn ("DeviceAccess", SetException (EFT_E_CLIENT_SESSION_BUSY));

            // A matching device-access-response sets DeviceAccessResult and replaces
            // DeviceAccessData with the reply's data.
            m_operation = "device-access-request";
            PrepareOutgoingMessage ("device-access-request");
            SetMessageAttribute ("id",          m_id);
            SetMessageAttribute ("device-id",         m_deviceId);
            SetMessageAttribute ("device-access-id",  m_deviceAccessId);
            SetMessageAttribute ("device-access-data",m_deviceAccessData);

            SetState (EFT_STATE_EXECUTING);
            if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
            {
                SetState (EFT_STATE_READY);
                return LogReturn ("DeviceAccess", rc);
            }
            return (m_async == 0) ? LogReturn ("DeviceAccess", WaitComplete (m_timeout)) : LogReturn ("DeviceAccess", EFT_E_NONE);
        }
        /**
         *  Sends device control request to query for the device status.
         *  Only valid when not busy.
         *  @return NO_ERROR or negative on error
         *  @see Complete
         */
        public int QueryStatus ()
        {
            LogMethodEntry ("QueryStatus");
            int rc;
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("QueryStatus", rc);

            if (m_status != EFT_STATE_READY)
                return LogReturn ("QueryStatus", SetException (EFT_E_CLIENT_SESSION_BUSY));

            // Status messages arrive in any state. Only one received while EXECUTING with this
            // operation completes the query and sets READY.
            m_operation = "query-status";
            PrepareOutgoingMessage ("query-status");
            SetMessageAttribute ("id",            m_id);
            SetMessageAttribute ("ecrid",         m_ecrid);
            SetMessageAttribute ("device-id",     m_deviceId);
            SetMessageAttribute ("auto-mode",     m_autoMode);
            SetMessageAttribute ("mpd-client-version", m_mpdClientVersion);

            SetState (EFT_STATE_EXECUTING);
            if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
            {
                SetState (EFT_STATE_READY);
                return LogReturn ("QueryStatus", rc);
            }
            return (m_async == 0) ? LogReturn ("QueryStatus", WaitComplete (m_timeout)) : LogReturn ("QueryStatus", EFT_E_NONE);
        }
        /**
         *  Posts a validation request and returns immediately.
         *  Only valid when not busy.
         *  @param function validation type
         *  @param amount validation amount
         *  @param options validation options
         *  @return NO_ERROR or negative on error
         *  @see Complete
         */
        public int Validation (string function, int amount, int options)
        {
            LogMethodEntry ("Validation");
            int rc;
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("Validation", rc);
            LogParameter ("function", function);
            LogParameter ("amount", amount);
            LogParameter ("options", options);

            // Like Transaction, these are stored before the busy check and stay changed even if
            // the call is refused.
            m_function = function;
            m_amount = amount;
            m_options = options;

            if (m_status != EFT_STATE_READY)
                return LogReturn ("Validation", SetException (EFT_E_CLIENT_SESSION_BUSY));

            // A validation-response only saves the receipt and sets READY. In synchronous mode
            // this method waits like every other request, despite its header.
            m_operation = "validation-request";
            PrepareOutgoingMessage ("validation-request");
            SetMessageAttribute ("id",            m_id);
            SetMessageAttribute ("amount",        m_amount);
            SetMessageAttribute ("amount-orig",   m_amountOrig);
            SetMessageAttribute ("amount-other",  m_amountOther);
            SetMessageAttribute ("function",      m_function);
            SetMessageAttribute ("options",       m_options);
            SetMessageAttribute ("language",      m_language);
            SetMessageAttribute ("currency",      m_currency);
            SetMessageAttribute ("ref-number",    m_refNumber);
            SetMessageAttribute ("trx-ref-num",   m_trxRefNum);
            SetMessageAttribute ("auth-code",     m_authCode);
            SetMessageAttribute ("entry-mode",    m_entryMode);
            // Uses the same encrypted track2 as transaction-start, but sends no cvc, timeout or
            // DCC attributes.
            SetMessageAttributeEncrypt("track2",      m_track2);
            SetMessageAttribute ("track3",        m_track3);
            SetMessageAttribute ("device-id",     m_deviceId);

            SetState (EFT_STATE_EXECUTING);
            if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
            {
                SetState (EFT_STATE_READY);
                return LogReturn ("Validation", rc);
            }
            return (m_async == 0) ? LogReturn ("Validation", WaitComplete (m_timeout)) : LogReturn ("Validation", EFT_E_NONE);
        }
        /**
         *  Performs Print text to EFT and returns when ready.
         *  Only valid when not busy.
         *  @param printText text to be printed
         *  @param printOptions print options
         *  @return NO_ERROR or negative on error
         *  @see Complete
         */
        public int PrintOnEFT (string printText, int printOptions)
        {
            LogMethodEntry ("PrintOnEFT");
            int rc;
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("PrintOnEFT", rc);
            LogParameter ("printText", printText);
            LogParameter ("printOptions", printOptions);

            // The text and options are kept even if the call is refused; PrintCharSet supplies the
            // character set.
            m_printText = printText;
            m_printOptions = printOptions;

            if (m_status != EFT_STATE_READY)
                return LogReturn ("PrintOnEFT", SetException (EFT_E_CLIENT_SESSION_BUSY));

            // A matching print-response stores PrinterState and sets READY.
            m_operation = "print-request";
            PrepareOutgoingMessage ("print-request");
            SetMessageAttribute ("id",              m_id);
            SetMessageAttribute ("print-text",      m_printText);
            SetMessageAttribute ("print-options",   m_printOptions);
            SetMessageAttribute ("print-char-set",  m_printCharSet);

            SetState (EFT_STATE_EXECUTING);
            if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
            {
                SetState (EFT_STATE_READY);
                return LogReturn ("PrintOnEFT", rc);
            }
            return (m_async == 0) ? LogReturn ("PrintOnEFT", WaitComplete (m_timeout)) : LogReturn ("PrintOnEFT", EFT_E_NONE);
        }
        /**
         *  Waits for completion of a command.
         *  @param timeout 0=no waiting 1-<0x7FFFFFFF=waiting 0x80000000=forever
         *  @return NO_ERROR or negative on error
         */
        public int Complete (int timeout)
        {
            LogMethodEntry ("Complete");
            LogParameter ("timeout", timeout);
            // Neither connects nor sends; it only waits. This is how a caller in asynchronous mode
            // finishes a request, with its own timeout instead of m_timeout.
            return LogReturn ("Complete", WaitComplete (timeout));
        }
        /**
         *  Aborts any command in preparation.
         *  @return NO_ERROR or negative on error
         */
        public int Abort ()
        {
            LogMethodEntry ("Abort");
            // Abort has no state check, so it can be sent while a request is EXECUTING or a
            // transaction is PREPARED.
            int rc;
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("Abort", rc);

            // Neither m_status nor m_operation changes here. The session leaves EXECUTING or
            // PREPARED only when a later reply, such as an exception, moves it.
            PrepareOutgoingMessage ("abort");
            SetMessageAttribute ("id", m_id);
            SetMessageAttribute ("ecrid", m_ecrid);
            SetMessageAttribute ("use-mode", m_useMode);

            // Returns as soon as the message is sent, even with m_async at 0; no wait follows.
            return ((rc = SendOutgoingMessage ()) != EFT_E_NONE) ? LogReturn ("Abort", rc) : LogReturn ("Abort", EFT_E_NONE);
        }
/***********************************/
/** Network drivers.
/***********************************/
        /**
         *  Performs the connect to the gateway and returns when ready.
         *  @return NO_ERROR or negative on error
         *  @see Complete
         */
        public int Connect ()
        {
            LogMethodEntry ("Connect");
            int rc;
            if ((rc = SetupConnection ()) != EFT_E_NONE)
                return LogReturn ("Connect", rc);

            // connectproperties-request message must not pend behind requests
            if (m_status == EFT_STATE_READY)
            {
                // Unlike the request methods, this neither sets EXECUTING nor records an
                // operation. The properties message needs no matching reply.
                PrepareOutgoingMessage ("connectproperties-request");
                SetMessageAttribute ("id",              m_id);
                SetMessageAttribute ("operation-mode",  m_operationMode);
                SetMessageAttribute ("ecrid",           m_ecrid);
                SetMessageAttribute ("cashier",         m_cashier);
                SetMessageAttribute ("use-mode",        m_useMode);
                SetMessageAttribute ("printer-width",   m_printerWidth);
                SetMessageAttribute ("language",        m_language);
                SetMessageAttribute ("device-id",       m_deviceId);
                SetMessageAttribute ("receipt-options", m_receiptOptions);
                SetMessageAttribute ("auto-mode",       m_autoMode);
                SetMessageAttribute ("display-text1", m_displayText1);
                SetMessageAttribute ("display-text2", m_displayText2);
                // A send failure returns without any state change, since none was made.
                if ((rc = SendOutgoingMessage ()) != EFT_E_NONE)
                    return LogReturn ("Connect", rc);
            }
            return (m_async == 0) ? LogReturn ("Connect", WaitComplete (m_timeout)) : LogReturn ("Connect", EFT_E_NONE);
        }
        /**
         *  Performs the disconnect to the gateway and returns when done.
         *  @return NO_ERROR or negative on error
         *  @see Complete
         */
        public int Disconnect ()
        {
            LogMethodEntry ("Disconnect");
            // Only closes the connection; m_status and m_operation are left as they are.
            CloseConnection ();
            return LogReturn ("Disconnect", EFT_E_NONE);
        }
        /**
         *  Performs a connect request to be issued from the connect thread.
         *  Must be provided by all drivers not overiding the Connect() and Disconnect() methods.
         */
        protected override void DoConnect ()
        {
            // The connect thread runs the full Connect. In synchronous mode that thread may wait
            // up to m_timeout if a request is in progress.
            Connect ();
        }
/***********************************/
/** Network polling.
/***********************************/
        /**
         *  Processes on responses on a soft real-time clock. This function must
         *  be implemented by all network drivers.
         *  During processing the callback functions are called if necessary.
         */
        public override void ProcessIncomingMessage ()
        {
            // Each branch ends with return, so a message is handled by at most one branch. A
            // message name matching none of them is ignored.
            if (MatchMessage ("transaction-auth"))
            {
                // A transaction-auth arriving when no request is executing is dropped without
                // reading any attribute.
                if (m_status == EFT_STATE_EXECUTING)
                {
                    if (MatchOperation ("transaction-start"))
                    {
                        // SaveReceipt runs before the fields are copied, the same as in the other
                        // branches that complete a request.
                        SaveReceipt ();

                        // all done
                        m_amount                 = GetMessageAttributeInteger ("amount");
                        // The authorised values replace what was requested. For example, a
                        // Transaction for 1000 may leave Amount at a different figure if the
                        // gateway reports one.
                        m_amountOther            = GetMessageAttributeInteger ("amount-other");
                        m_feeAmount              = GetMessageAttributeInteger ("fee-amount");
                        m_refNumber              = GetMessageAttributeString ("ref-number");
                        m_trxSeqNum              = GetMessageAttributeString ("trx-seq-num");
                        m_trxRefNum              = GetMessageAttributeString ("trx-ref-num");
                        m_authCode               = GetMessageAttributeString ("auth-code");
                        m_ecrseq                 = GetMessageAttributeInteger ("ecrseq");
                        m_time                   = GetMessageAttributeString ("time");
                        // The card number and track data are read through
                        // GetMessageAttributeEncrypt; the printable card number is read as a plain
                        // string.
                        m_cardNumber             = GetMessageAttributeEncrypt ("card-number");
                        m_cardExpiration         = GetMessageAttributeString ("card-expiration");
                        m_printableCardNumber    = GetMessageAttributeString ("printable-card-number");
                        m_posEntryMode           = GetMessageAttributeString ("pos-entry-mode");
                        m_contractNumber         = GetMessageAttributeString ("contract-number");
                        m_terminalId             = GetMessageAttributeString ("terminal-id");
                        m_applicationName        = GetMessageAttributeString ("application-name");
                        m_applicationKey         = GetMessageAttributeString ("application-key");
                        m_customerLanguage       = GetMessageAttributeString ("customer-language");
                        m_tipAmount              = GetMessageAttributeInteger ("tip-amount");
                        m_brandId                = GetMessageAttributeInteger ("brand-id");
                        m_authText               = GetMessageAttributeString ("auth-text");
                        m_bookingPeriod          = GetMessageAttributeString ("booking-period");
                        m_encryptedPan           = GetMessageAttributeString ("encrypted-pan");
                        m_referralPhoneNumber    = GetMessageAttributeString ("referral-phone-number");
                        m_aid                    = GetMessageAttributeString ("aid");
                        m_actseq                 = GetMessageAttributeString ("actseq");
                        m_receiptCopyCount       = GetMessageAttributeInteger ("receipt-copy-count");
                        m_receiptMerchantCount   = GetMessageAttributeInteger ("receipt-merchant-count");
                        m_receiptSignatureFlag   = GetMessageAttributeInteger ("receipt-signature-flag");
                        m_dccMode                = GetMessageAttributeInteger ("dcc-mode");
                        m_dccCurrency            = GetMessageAttributeString ("dcc-currency");
                        m_dccAmount              = GetMessageAttributeInteger ("dcc-amount");
                        m_dccAmountExp           = GetMessageAttributeInteger ("dcc-amount-exp");
                        m_dccExrate              = GetMessageAttributeString ("dcc-exrate");
                        m_dccExrateExp           = GetMessageAttributeInteger ("dcc-exrate-exp");
                        m_topupRefillCode        = GetMessageAttributeString ("topup-refill-code");
                        m_topupSerialNumber      = GetMessageAttributeString ("topup-serial-number");
                        m_saldoFlag              = GetMessageAttributeBoolean ("saldo-flag");
                        m_saldo                  = GetMessageAttributeInteger ("saldo");
                        m_couponValueUnit        = GetMessageAttributeString ("coupon-value-unit");
                        m_couponValue            = GetMessageAttributeInteger ("coupon-value");
                        m_couponType             = GetMessageAttributeInteger ("coupon-type");
                        m_couponPromNumber       = GetMessageAttributeInteger ("coupon-prom-number");
                        // Read back here and sent again by the transaction-start issued from
                        // EXECUTING or PREPARED.
                        m_couponReferenceNumber  = GetMessageAttributeString ("coupon-reference-number");
                        m_trxAddReply            = GetMessageAttributeInteger ("trx-add-reply");
                        m_nbrInstalments         = GetMessageAttributeInteger ("nbr-instalments");
                        m_dccDisclaimerText      = GetMessageAttributeString ("dcc-disclaimer-text");
                        m_feeDisclaimerText      = GetMessageAttributeString ("fee-disclaimer-text");

                        // PREPARED is the state Commit and CommitPartial require; the session
                        // stays here until the ECR commits or aborts.
                        SetState (EFT_STATE_PREPARED);
                        return;
                    }
                    // A transaction-auth answering transaction-finish refreshes a smaller field
                    // set: no fee, coupon, saldo, top-up or instalment values. It keeps EXECUTING,
                    // so the wait continues until transaction-end.
                    if (MatchOperation ("transaction-finish"))
                    {
                        SaveReceipt ();

                        // all done
                        m_amount                = GetMessageAttributeInteger ("amount");
                        m_refNumber             = GetMessageAttributeString ("ref-number");
                        m_trxSeqNum             = GetMessageAttributeString ("trx-seq-num");
                        m_trxRefNum             = GetMessageAttributeString ("trx-ref-num");
                        m_authCode              = GetMessageAttributeString ("auth-code");
                        m_ecrseq                = GetMessageAttributeInteger ("ecrseq");
                        m_time                  = GetMessageAttributeString ("time");
                        m_cardNumber            = GetMessageAttributeEncrypt ("card-number");
                        m_cardExpiration        = GetMessageAttributeString ("card-expiration");
                        m_printableCardNumber   = GetMessageAttributeString ("printable-card-number");
                        m_posEntryMode          = GetMessageAttributeString ("pos-entry-mode");
                        m_contractNumber        = GetMessageAttributeString ("contract-number");
                        m_terminalId            = GetMessageAttributeString ("terminal-id");
                        m_applicationName       = GetMessageAttributeString ("application-name");
                        m_applicationKey        = GetMessageAttributeString ("application-key");
                        m_authText              = GetMessageAttributeString ("auth-text");
                        m_bookingPeriod         = GetMessageAttributeString ("booking-period");
                        m_encryptedPan          = GetMessageAttributeString ("encrypted-pan");
                        m_referralPhoneNumber   = GetMessageAttributeString ("referral-phone-number");
                        m_aid                   = GetMessageAttributeString ("aid");
                        m_actseq                = GetMessageAttributeString ("actseq");
                        m_receiptCopyCount      = GetMessageAttributeInteger ("receipt-copy-count");
                        m_receiptMerchantCount  = GetMessageAttributeInteger ("receipt-merchant-count");
                        m_receiptSignatureFlag  = GetMessageAttributeInteger ("receipt-signature-flag");
                        m_dccMode               = GetMessageAttributeInteger ("dcc-mode");
                        m_dccCurrency           = GetMessageAttributeString ("dcc-currency");
                        m_dccAmount             = GetMessageAttributeInteger ("dcc-amount");
                        m_dccAmountExp          = GetMessageAttributeInteger ("dcc-amount-exp");
                        m_dccExrate             = GetMessageAttributeString ("dcc-exrate");
                        m_dccExrateExp          = GetMessageAttributeInteger ("dcc-exrate-exp");
                        return;
                    }
                }
                // Also reached when the state is EXECUTING but the operation matches neither
                // branch; nothing is copied then.
                return;
            }
            if (MatchMessage ("transaction-end"))
            {
                // This is the only message that ends a commit and returns the session to READY.
                if ((m_status == EFT_STATE_EXECUTING) && MatchOperation ("transaction-finish"))
                {
                    // all done
                    m_outcome          = GetMessageAttributeBoolean ("outcome");
                    m_amount           = GetMessageAttributeInteger ("amount");
                    // Shows how much was committed in the end; Amount is refreshed from the same
                    // reply.
                    m_commitedAmount   = GetMessageAttributeInteger ("commited-amount");

                    SetState (EFT_STATE_READY);
                }
                return;
            }
            if (MatchMessage ("transaction-pcommit-response"))
            {
                if ((m_status == EFT_STATE_EXECUTING) && MatchOperation ("transaction-pcommit-request"))
                {
                    m_amount          = GetMessageAttributeInteger ("amount");

                    // Returns to PREPARED rather than READY, so the transaction stays open for
                    // Commit or a further CommitPartial.
                    SetState (EFT_STATE_PREPARED);
                }
                return;
            }

            if (MatchMessage ("open-response"))
            {
                // Replies arriving while not executing, or for another operation, are dropped; the
                // same guard applies to each completion branch below.
                if ((m_status == EFT_STATE_EXECUTING) && MatchOperation ("open-request"))
                {
                    SaveReceipt ();

                    // all done
                    m_ecrseq                 = GetMessageAttributeInteger ("ecrseq");
                    m_terminalId             = GetMessageAttributeString ("terminal-id");
                    m_mpdServerVersion       = GetMessageAttributeString ("mpd-server-version");
                    m_time                   = GetMessageAttributeString ("time");
                    m_actseq                 = GetMessageAttributeString ("actseq");
                    m_receiptCopyCount       = GetMessageAttributeInteger ("receipt-copy-count");
                    m_receiptMerchantCount   = GetMessageAttributeInteger ("receipt-merchant-count");
                    SetState (EFT_STATE_READY);
                }
                return;
            }
            if (MatchMessage ("close-response"))
            {
                if ((m_status == EFT_STATE_EXECUTING) && MatchOperation ("close-request"))
                {
                    SaveReceipt ();

                    // all done
                    m_ecrseq                 = GetMessageAttributeInteger ("ecrseq");
                    m_mpdServerVersion       = GetMessageAttributeString ("mpd-server-version");
                    m_receiptCopyCount       = GetMessageAttributeInteger ("receipt-copy-count");
                    m_receiptMerchantCount   = GetMessageAttributeInteger ("receipt-merchant-count");
                    SetState (EFT_STATE_READY);
                }
                return;
            }
            if (MatchMessage ("balance-response"))
            {
                if ((m_status == EFT_STATE_EXECUTING) && MatchOperation ("balance-request"))
                {
                    SaveReceipt ();

                    // all done
                    m_ecrseq                 = GetMessageAttributeInteger ("ecrseq");
                    m_receiptCopyCount       = GetMessageAttributeInteger ("receipt-copy-count");
                    m_receiptMerchantCount   = GetMessageAttributeInteger ("receipt-merchant-count");
                    m_balanceTime            = GetMessageAttributeString ("balance-time");

                    SetState (EFT_STATE_READY);
                }
                return;
            }
            /*
             *  Device control response
             */
            if (MatchMessage ("device-control-response"))
            {
                // Copied before the state check, so a device-control-response that arrives on its
                // own still changes these four values without ending any request.
                m_deviceControlClass        = GetMessageAttributeInteger ("device-control-class");
                m_deviceControlCommand      = GetMessageAttributeInteger ("device-control-command");
                m_deviceControlResult       = GetMessageAttributeInteger ("device-control-result");
                m_deviceControlData         = GetMessageAttributeString ("device-control-data");

                if ((m_status == EFT_STATE_EXECUTING) && MatchOperation ("device-control-request"))
                {
                    SaveReceipt ();

                    // all done
                    m_deviceControlClass        = GetMessageAttributeInteger ("device-control-class");
                    m_deviceControlCommand      = GetMessageAttributeInteger ("device-control-command");
                    m_deviceControlResult       = GetMessageAttributeInteger ("device-control-result");
                    m_deviceControlData         = GetMessageAttributeString ("device-control-data");
                    m_useModeReply              = GetMessageAttributeInteger ("use-mode-reply");
                    m_receiptCopyCount          = GetMessageAttributeInteger ("receipt-copy-count");
                    m_receiptMerchantCount      = GetMessageAttributeInteger ("receipt-merchant-count");

                    // The device list is saved only for a reply that completes this driver's own
                    // request.
                    SaveDeviceList ();
                    SetState (EFT_STATE_READY);
                }
                return;
            }
            /*
             *  ICC control response
             */
            if (MatchMessage ("icc-control-response"))
            {
                if ((m_status == EFT_STATE_EXECUTING) && MatchOperation ("icc-control-request"))
                {
                    // Besides the ATR and APDU response, the reply's icc-apdu-request replaces the
                    // value the caller set.
                    m_iccCardAtr                = GetMessageAttributeString ("icc-card-atr");
                    m_iccApduResponse           = GetMessageAttributeString ("icc-apdu-response");
                    m_iccApduRequest            = GetMessageAttributeString ("icc-apdu-request");

                    SetState (EFT_STATE_READY);
                }
                return;
            }
            /*
             *  Device access response
             */
            if (MatchMessage ("device-access-response"))
            {
                if ((m_status == EFT_STATE_EXECUTING) && MatchOperation ("device-access-request"))
                {
                    m_deviceAccessResult        = GetMessageAttributeInteger ("device-access-result");
                    m_deviceAccessData          = GetMessageAttributeString ("device-access-data");

                    SetState (EFT_STATE_READY);
                }
                return;
            }
            /*
             *  Status information
             */
            if (MatchMessage ("status"))
            {
                // Status is applied in every state and overwrites card data, application name and
                // even ExceptionMessage each time it arrives.
                m_deviceEventCode           = GetMessageAttributeInteger ("device-event-code");
                m_deviceApplicationKey      = GetMessageAttributeString ("device-application-key");
                m_deviceStatusCode          = GetMessageAttributeInteger ("device-status-code");
                m_deviceAid                 = GetMessageAttributeString ("device-aid");
                m_activationState           = GetMessageAttributeInteger ("activation-state");
                m_exceptionMessage          = GetMessageAttributeString ("exception-message");
                m_hasCardInfos              = GetMessageAttributeInteger ("has-card-infos");
                m_processingTarget          = GetMessageAttributeInteger ("processing-target");
                m_contextId                 = GetMessageAttributeInteger ("context-id");
                m_applicationName           = GetMessageAttributeString ("application-name");
                // The card number and track2 use the encrypted reader, while track3 and the chip
                // data are read as plain strings.
                m_cardNumber                = GetMessageAttributeEncrypt ("card-number");
                m_cardAppExpDate            = GetMessageAttributeString ("card-app-exp-date");
                m_cardTrack2                = GetMessageAttributeEncrypt ("card-track2");
                m_cardTrack3                = GetMessageAttributeString ("card-track3");
                m_cardIcc                   = GetMessageAttributeString ("card-icc");
                m_cardPanHash               = GetMessageAttributeString ("card-pan-hash");
                m_chipPanHash               = GetMessageAttributeString ("chip-pan-hash");
                m_cardLanguage              = GetMessageAttributeString ("card-language");

                // The event flag is set and the fields are filled before OnDeviceEvent runs, so
                // the handler can read them through the properties.
                SetDeviceEventFlag ();
                OnDeviceEvent (m_deviceEventCode, m_deviceApplicationKey);

                // A status message completes a request only when it answers query-status;
                // otherwise the current state is kept.
                if ((m_status == EFT_STATE_EXECUTING) && MatchOperation ("query-status"))
                {
                    SetState (EFT_STATE_READY);
                }
                return;
            }
            /*
             *  Device message
             */
            if (MatchMessage ("device-msg"))
            {
                // Device messages never change the state; they carry a receipt and notify through
                // OnDeviceMsg in any state.
                SaveReceipt ();
                m_deviceMsgCode             = GetMessageAttributeInteger ("device-msg-code");
                m_deviceMsg                 = GetMessageAttributeString ("device-msg");
                SetDeviceMsgFlag ();
                OnDeviceMsg (m_deviceMsgCode, m_deviceMsg);
                return;
            }

            /*
             *  Validation response
             */
            if (MatchMessage ("validation-response"))
            {
                // No field is read from a validation-response; only its receipt is kept.
                if ((m_status == EFT_STATE_EXECUTING) && MatchOperation ("validation-request"))
                {
                    SaveReceipt ();

                    // all done
                    SetState (EFT_STATE_READY);
                }
                return;
            }

            /*
             *  Print response
             */
            if (MatchMessage ("print-response"))
            {
                if ((m_status == EFT_STATE_EXECUTING) && MatchOperation ("print-request"))
                {
                    m_printerState              = GetMessageAttributeInteger ("printer-state");

                    // all done
                    SetState (EFT_STATE_READY);
                }
                return;
            }

            /*
             *  Application controls
             */
            if (MatchMessage ("application-info"))
            {
                // Applied in any state, so BalanceTime can change without a balance request.
                m_balanceTime               = GetMessageAttributeString ("balance-time");

                SaveApplication ();
                return;
            }
            /*
             *  Error condition
             */
            if (MatchMessage ("exception"))
            {
                // all done
                m_exceptionCode              = GetMessageAttributeInteger ("exception-code");
                // The error fields are filled in any state, so ExceptionCode and ExceptionMessage
                // also change for exceptions that arrive while READY.
                m_exceptionMessage           = GetMessageAttributeString ("exception-message");
                m_nativeStatus               = GetMessageAttributeString ("native-status");
                m_nativeMessage              = GetMessageAttributeString ("native-message");
                SaveReceipt ();
                m_receiptCopyCount           = GetMessageAttributeInteger ("receipt-copy-count");
                m_receiptMerchantCount       = GetMessageAttributeInteger ("receipt-merchant-count");
                m_referralPhoneNumber        = GetMessageAttributeString ("referral-phone-number");
                m_cardNumber                 = GetMessageAttributeEncrypt ("card-number");
                m_applicationName            = GetMessageAttributeString ("application-name");
                m_contractNumber             = GetMessageAttributeString ("contract-number");

                // EXECUTING and PREPARED become EXCEPTION and READY stays READY. In EXCEPTION,
                // every method that checks for READY or PREPARED refuses.
                if (m_status == EFT_STATE_EXECUTING)
                    SetState (EFT_STATE_EXCEPTION);
                else if (m_status == EFT_STATE_PREPARED)
                    SetState (EFT_STATE_EXCEPTION);
                // The state is set before OnError runs, so the handler sees EXCEPTION when a
                // request or prepared transaction failed.
                OnError (m_exceptionCode, m_exceptionMessage);
                return;
            }
        }
    }
}
