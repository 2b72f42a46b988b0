/*
 * Drives a card terminal through TLV messages over TCP or a serial port on behalf of the billing
 * engine. The static members (Init, PerformUpdate, ReqSqlForInit, AddParamPos,
 * PerformUpdateAnyTable) read and seed settings and build the instance. The constructor then
 * starts a foreground thread that repeatedly waits for the terminal and hands the link to a
 * ConnectionHandler, whose incoming messages reach the IMessageHandler methods here. RequestDebit
 * builds a transaction request and shows IngenicoForm modally; the response handlers fill the
 * shared ingenicoForm field with tickets and set its DialogResult, and RequestDebit then turns the
 * response into a tagged string and a confirmation. Log lines go to the activity form or, while it
 * is closed, to a bounded buffer.
 */
using MercatorApi;
using MercatorController;
using ValreZo;
using ZenmeRio.Ingenico;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MelraTec.TlvCashRegisterLib;
using MelraTec.TlvLib;
using MelraTec.Utilities;
using ApplicationId = MelraTec.TlvLib.ApplicationId;

namespace ZenmeRio {
    /// <summary>
    /// Serves both the PayTerm hooks called by the billing engine and the IMessageHandler callbacks
    /// called for each terminal message; the two sides share state through mConnectionHandler,
    /// mTerminalId, ingenicoForm and the enabled flag.
    /// </summary>
    public class PayTermIngenico : PayTerm, IMessageHandler {
        #region config
        /// <summary>
        /// An empty string selects TCP in WaitForClient; any other value is taken as the serial
        /// port name, and _tcpPort is then not used.
        /// </summary>
        private string _comPort;
        private int _tcpPort;
        public override string Lib { get { return "Ingenico"; } }
        /// <summary>
        /// Dispose sets this to null, which is the signal that ends the ThreadFunction loop once
        /// the current connection is over.
        /// </summary>
        private volatile Thread mThread = null;
        internal volatile ConnectionHandler mConnectionHandler = null;
        /// <summary>
        /// Filled by HandleHelloRequest and written into every message header; CreateMessage waits
        /// for it before building a header.
        /// </summary>
        private string mTerminalId;
        private string mLogicalId;
        private string mSerialNumber;
        private string mCashRegisterId = "Mercator"; // A string that provides an ID for the (operator of the) connected cash register.
        /// <summary>
        /// Incremented before use in CreateMessage, so each message carries the next number. It is
        /// reset to 0 on every hello request, and as a ushort it wraps from 65535 back to 0.
        /// </summary>
        private ushort mSentMessageSequenceNr = 0;
        /// <summary>
        /// The two latest keep-alive arrival times; only DisplayKeepAlive reads them, to show the
        /// gap between them.
        /// </summary>
        private DateTime mKeepAliveTimeLast;
        private DateTime mKeepAliveTimeCurrent;
        /// <summary>
        /// One-shot watchdog: armed in HandleHelloRequest and restarted by each keep-alive; if it
        /// ever fires, the connection is closed.
        /// </summary>
        private System.Timers.Timer mKeepAliveTimer = null;
        /// <summary>
        /// Keep-alive interval in seconds, settled in HandleHelloRequest; 0 leaves the watchdog
        /// unarmed.
        /// </summary>
        private ushort mKeepAliveInterval = 0;
        private ulong mCounterKeepAlive = 0;
        private ulong mCounterStatusUpdate = 0;
        /// <summary>
        /// Set when the terminal id is not licensed; from then on WaitForClient returns false, so
        /// the connection thread ends instead of waiting again.
        /// </summary>
        private bool voucherNotOk = false;
        /// <summary>
        /// Ticket line width sent with each transaction; 0 makes RequestDebit fall back to 36.
        /// </summary>
        internal byte IGNCO_WDTH = 0;
        private int IGNCO_KALV = -1; //-1: Terminal, 0: none, >0: seconds

        /// <summary>
        /// TERMINAL sends print mode 1 in RequestDebit and ECR sends print mode 2; the constructor
        /// maps any setting other than TERMINAL to ECR.
        /// </summary>
        internal TicketEnum IGNCO_PRNT;
        public enum TicketEnum { ECR, TERMINAL };

        internal delegate void GenericDelegateVoidNoParam();

        #endregion

        #region ThreadFonction

        /// <summary>
        /// Serial settings parsed from IGNCO_CCOM in the constructor; they are read only when
        /// _comPort is not empty.
        /// </summary>
        private Api.ComPortConfig comPortConfig = null;

        public PayTermIngenico(string comPort, int tcpPort, string IGNCO_CCOM, string IGNCO_PRNT, string IGNCO_WDTH, int IGNCO_KALV, string sha1) {
            // Construction fails unless sha1 equals what Api.Xsha1Internal returns for the COM
            // port, the fixed text, the TCP port and today's date as ddMMyyyy. Init builds the
            // same value, so the two must run on the same calendar day.
            if (sha1 != Api.Xsha1Internal(comPort + "IngeNic@" + tcpPort.ToString() + "|" + DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo)))
                throw new ApplicationException("Impossible to instanciate Ingenico with these parameters !");
            _comPort = comPort;
            _tcpPort = tcpPort;
            if (IGNCO_PRNT == "TERMINAL") this.IGNCO_PRNT = TicketEnum.TERMINAL; else this.IGNCO_PRNT = TicketEnum.ECR;
            this.IGNCO_KALV = IGNCO_KALV;
            byte B;
            // Text that does not parse as a number from 0 to 255 leaves IGNCO_WDTH at 0, which
            // RequestDebit treats as 36.
            if (byte.TryParse(IGNCO_WDTH, out B)) this.IGNCO_WDTH = B;
            this.comPortConfig = Api.StringToComPortConfig(IGNCO_CCOM);
            // init can return before starting the thread, so a constructed instance is not
            // necessarily going to connect.
            this.init();
        }

        /// <summary>
        /// Starts the connection thread only if the INGENICO option is present, the version is at
        /// least 1040 and, when a UI exists, PIEDS_V has the INGENICO column. Otherwise it shows
        /// the reason and returns without a thread, so nothing ever connects.
        /// </summary>
        void init() {
            if (!Globals.MercatorOptions.Contains("INGENICO")) {
                Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Option {0} not found !", "Optie {0} niet gevonden !", "Option {0} non trouvée !"), "INGENICO"));
                return;
            }
            if (Globals._mercatorVersion < 1040) {
                Api.Stop("INGENICO : min. vers. = 10.4 !");
                return;
            }
            if (Globals.MercatorUi != null) {
                if (!Globals.MercatorUi.PiedvContains("INGENICO")) {
                    Api.Stop("PIEDS_V : structure incorrecte / incorrecte structuur / incorrect structure :\r\n       INGENICO : varchar(MAX)");
                    return;
                }
            }
            this.mThread = new Thread(ThreadFunction);
            // A foreground thread keeps the process alive until it ends; Dispose clears mThread
            // and joins the thread so it can finish.
            this.mThread.IsBackground = false;
            this.mThread.Start();
            this.readyForLocalComputer = true;
        }
        /// <summary>
        /// Loops once per terminal connection: it resets the per-connection counters, blocks in
        /// WaitForClient until a terminal connects, then runs ProcessMessages until the link ends.
        /// It exits when Dispose has cleared mThread, when WaitForClient fails, or when an
        /// exception escapes; in that last case it only logs the loss.
        /// </summary>
        private void ThreadFunction() {
            try {
                while (this.mThread != null) {
                    // clear operational values
                    this.mCounterKeepAlive = 0;
                    this.mCounterStatusUpdate = 0;
                    this.mKeepAliveTimeLast = DateTime.MinValue;
                    if (!WaitForClient()) {
                        break;
                    }
                    if (this.mConnectionHandler != null) {
                        // A false return from ProcessMessages is logged as an unexpected
                        // disconnect; the same cleanup follows either way.
                        if (!this.mConnectionHandler.ProcessMessages()) {
                            this.SetStatusMessage("Terminal disconnected unexpectly.");
                        }
                        // disable keep-alive timer
                        if (this.mKeepAliveTimer != null) {
                            // The watchdog must stop here, or it could fire later and close the
                            // handler of the next connection.
                            this.mKeepAliveTimer.Stop();
                            this.mKeepAliveTimer.Dispose();
                            this.mKeepAliveTimer = null;
                        }
                        // Cleared so the next pass creates a fresh handler and Dispose has no
                        // finished handler to close.
                        this.mConnectionHandler = null;
                        ClientDisconnected();
                    }
                }
            } catch (Exception) {
                AddMessage("Exception in connection handler thread, connection lost.", false, Color.Empty, Color.Empty);
            }
        }
        /// <summary>
        /// Creates a TCP or serial ConnectionHandler, calls Connect and returns true once
        /// connected. Any exception during creation or connect is logged, the handler is cleared
        /// and false is returned, which ends ThreadFunction for good rather than retrying.
        /// </summary>
        private bool WaitForClient() {
            if (voucherNotOk) return false;
            // Shows the counters that ThreadFunction has just reset, so the log reflects the new
            // wait.
            this.DisplayKeepAlive();
            try {
                // create a connection handler and wait for connection
                if (_comPort == string.Empty) { // TCP
                    SetStatusMessage(string.Format("Waiting for terminal on TCP port {0}", this._tcpPort));
                    this.mConnectionHandler = new TcpConnectionHandler(this._tcpPort, this); // wait for connection to terminal
                } else { // COM
                    string comPort = this._comPort;
                    int baudRate = this.comPortConfig.BaudRate;
                    int dataBits = this.comPortConfig.DataBits;
                    Parity parity = this.comPortConfig.Parity;
                    StopBits stopBits = this.comPortConfig.StopBits;
                    Handshake flowControl = this.comPortConfig.FlowControl;
                    SetStatusMessage(string.Format("Waiting for terminal on serial port {0}. Connection settings: [baud rate: {1}, data bits: {2}, parity: {3}, stop bits: {4}, flow control: {5}]", comPort, baudRate, dataBits, parity, stopBits, flowControl));
                    this.mConnectionHandler = new SerialConnectionHandler(comPort, baudRate, dataBits, parity, stopBits, flowControl, this);
                }
                this.mConnectionHandler.Connect();
                // ClientConnected sets enabled, which RequestDebit and the last-transaction menu
                // check before they act.
                ClientConnected();
            } catch (Exception ex) {
                SetStatusMessage(string.Format("Exception: " + ex.Message));
                this.mConnectionHandler = null;
                return false;
            }
            return true;
        }
        private void ClientConnected() {
            SetStatusMessage("Connection open. Now listening.");
            this.enabled = true;
        }
        private void ClientDisconnected() {
            SetStatusMessage("Client disconnected.");
            this.enabled = false;
        }
        /// <summary>
        /// Refreshes the activity form text and mirrors enabled onto the Last Transaction menu. The
        /// menu change is posted with BeginInvoke so it runs on the main form's thread, and it is
        /// skipped when no main form exists.
        /// </summary>
        public override void OnEnabledChanged() {
            if(activityForm != null) { activityForm.setText(); }
            if (menuLastTransaction != null) {
                if (Globals.starterMainForm != null)
                    Globals.starterMainForm.BeginInvoke(new System.Windows.Forms.MethodInvoker(() => {
                        menuLastTransaction.Enabled = this.enabled;
                    }));
            }
        }

        /// <summary>
        /// Shows msg through Api.Stop without blocking the caller. With a main form, the call is
        /// posted to that form's thread and the optional callback runs there after the message.
        /// Without a main form, Api.Stop runs on a thread-pool task and the callback is never
        /// invoked.
        /// </summary>
        private void stopInMainThread(string msg, GenericDelegateVoidNoParam doSomethingInMainThread = null) {
            var starterMainForm = Globals.starterMainForm;
            if (starterMainForm == null) {
                Task.Run(() => {
                    Api.Stop(msg);
                });
            } else {
                starterMainForm.BeginInvoke(new System.Windows.Forms.MethodInvoker(() => {
                    Api.Stop(msg, starterMainForm);
                    doSomethingInMainThread?.Invoke();
                }));
            }
        }

        /// <summary>
        /// Clearing mThread first makes ThreadFunction leave its loop, and closing the handler ends
        /// ProcessMessages. The pause and message pump give other threads time to finish before the
        /// join, which gives up after one second.
        /// </summary>
        public override void Dispose() {
            var t = this.mThread;
            this.mThread = null;
            if (mConnectionHandler != null) {
                this.mConnectionHandler.Close();
            }
            Thread.Sleep(500);
            Application.DoEvents(); // geef andere threads de kans om af te werken
            t?.Join(1000); // wait for thread to finish (max 1 second)
        }

        /// <summary>
        /// Logs msg with a time-of-day stamp, and unless suppressed also shows the unstamped text
        /// on the payment form. With no activity form open the line is queued; once the queue
        /// passes 100 entries the oldest is dropped, so the 100 newest lines wait there until
        /// currentActivity_Click drains them.
        /// </summary>
        public void SetStatusMessage(string msg, bool doNotDisplayOnIngenicoForm = false) {
            if(!doNotDisplayOnIngenicoForm) ingenicoForm?.display(msg);

            msg = DateTime.Now.ToString("HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo) + "  " + msg;
            if (this.activityForm != null) {
                this.activityForm.AddMessage(msg);
            } else {
                this.bufferedMessages.Enqueue(msg);
                if (this.bufferedMessages.Count > 100) {
                    this.bufferedMessages.TryDequeue(out _);
                }
            }
        }

        private void SetMerchantMessage(string msg) {
            SetStatusMessage(msg);
        }
        /// <summary>
        /// Logs the status-update and keep-alive counters without touching the payment form. The
        /// interval appears only once mKeepAliveTimeLast is no longer MinValue, which in a fresh
        /// instance is from the second keep-alive on; arrivals at 10:00:00 and 10:00:30 show 30.00
        /// s.
        /// </summary>
        public void DisplayKeepAlive() {
            if (mCounterStatusUpdate != 0)
                SetStatusMessage(string.Format("Received status updates: {0}", mCounterStatusUpdate), true);
            else
                SetStatusMessage("Waiting for status updates...", true);

            if (this.mCounterKeepAlive == 0) {
                SetStatusMessage("Waiting for keep-alive...", true);
            } else if (this.mKeepAliveTimeLast == DateTime.MinValue) {
                SetStatusMessage(string.Format("Received keep-alives: {0}", this.mCounterKeepAlive), true);
            } else {
                SetStatusMessage(string.Format("Received keep-alives: {0} [Interval: {1:f2} s.]", this.mCounterKeepAlive, (this.mKeepAliveTimeCurrent - this.mKeepAliveTimeLast).TotalSeconds), true);
            }
        }

        /// <summary>
        /// The bold and colour arguments have no effect here; the text goes to SetStatusMessage
        /// like any other line.
        /// </summary>
        private void AddMessage(string msg, bool bold = false, Color backgroundColor = new Color(), Color textColor = new Color()) {
            SetStatusMessage(msg);
        }

        #endregion

        #region tlv messages

        /// <summary>
        /// Builds a message with a filled header and empty request and response bodies for the
        /// caller to fill. It first spins for up to 10 seconds while mTerminalId is null, because
        /// the header needs the id learnt from the hello request; after that it builds the header
        /// whatever the id holds.
        /// </summary>
        internal TlvMessageEcr CreateMessage(MessageType messageType) {
            var time = DateTime.Now;
            while (mTerminalId == null && DateTime.Now.Subtract(time).TotalSeconds < 10) { Console.WriteLine("Waiting form mTerminalId"); }

            TlvConstructed messageHeader;
            TlvConstructed requestBody;
            TlvConstructed responseBody;
            messageHeader = new TlvConstructed(225); // header
            messageHeader.AddTlvUInt32AsBcd(16, 1); // sender = ECR
            messageHeader.AddTlvUInt32AsBcd(17, (uint)messageType); // message_type
            messageHeader.AddTlvAsString(18, mTerminalId); // id_terminal
            messageHeader.AddTlvAsString(19, mCashRegisterId); // id_cash_register
            messageHeader.AddTlvUInt16AsHex(20, ++this.mSentMessageSequenceNr); // ecr_sequence_number

            requestBody = new TlvConstructed(226); // requestBody
            responseBody = new TlvConstructed(227); // responseBody

            return new TlvMessageEcr(messageHeader, requestBody, responseBody);
        }

        private void SendSignalIntermediateResultReply(bool productDelivered, uint finalTransactionAmount) {
            TlvMessageEcr request = CreateMessage(MessageType.IntermediateResultResponse);
            request.Body.AddTlvUInt8AsHex(86, productDelivered ? (byte)0 : (byte)1); // intermediate_reason
            request.Body.AddTlvUInt32AsBcd(80, finalTransactionAmount); // final_amount
            try {
                mConnectionHandler.SendMessage(request);
                ConnectionHandler.WriteToFile(request, "IntermediateResultResponse.msg");
            } catch (Exception ex) {
                AddMessage(string.Format("Error sending Intermediate Result response: {0}", ex.Message), true, Color.White, Color.Red);
            }
        }

        private void SendByeRequest(ByeReason reason) {
            TlvMessageEcr request = CreateMessage(MessageType.ByeRequest);
            request.Body.AddTlvUInt8AsHex(23, (byte)reason); // bye_reason
            try {
                mConnectionHandler.SendMessage(request);
                ConnectionHandler.WriteToFile(request, "ByeRequest.msg");
            } catch (Exception ex) {
                AddMessage(string.Format("Error sending bye request: {0}", ex.Message), true, Color.White, Color.Red);
            }
        }

        private void SendVersionInformationRequest(ApplicationId applicationId) {
            TlvMessageEcr request = CreateMessage(MessageType.VersionInformationRequest);
            request.Body.AddTlvUInt8AsHex((uint)Tag.ProtocolApplication, (byte)applicationId); // protocol_application
            try {
                mConnectionHandler.SendMessage(request);
                ConnectionHandler.WriteToFile(request, "VersionInformationRequest.msg");
            } catch (Exception ex) {
                AddMessage(string.Format("Error sending version information request: {0}", ex.Message), true, Color.White, Color.Red);
            }
        }

        /// <summary>
        /// Asks the terminal to cancel the running transaction with reason 0, and
        /// HandleCancelResponse gets the outcome. If the send itself throws, the payment form is
        /// closed with Cancel right away so the dialog is not left open.
        /// </summary>
        internal void CancelRequest() {
            TlvMessageEcr request = CreateMessage(MessageType.CancelRequest);
            request.Body.AddTlvUInt8AsHex((uint)Tag.CancelReason, (byte)0);
            try {
                mConnectionHandler.SendMessage(request);
                ConnectionHandler.WriteToFile(request, "CancelRequest.msg");
            } catch (Exception ex) {
                AddMessage(string.Format("Error sending cancel request: {0}", ex.Message), true, Color.White, Color.Red);
                if (ingenicoForm != null) ingenicoForm.DialogResult = DialogResult.Cancel;
            }
        }
        public override void AfterLogin() {
            if (!enabled) {
                return;
            }
        }

        public override void AfterLogoff() {
            if (!enabled) {
                return;
            }
        }

        /// <summary>
        /// Never changes the amount: it returns false with new_amount 0.
        /// </summary>
        public override bool ChangeAmountAfterDebit(DataSet billingEngineDataSet, int i_paiem, out double new_amount) {
            new_amount = 0;
            return false;
        }

        public override List<PayTermHisCaiss> ChangeCmdSqlHiscaiss(DataSet billingEngineDataSet, bool doPieds2, BindingList<DataRow> pieds2) {
            return null;
        }

        /// <summary>
        /// Maps the card brand of the last successful RequestDebit to a local payment type.
        /// lastMode, an INGENICO_TYPES id, gives a Description, and the first PAIEM row whose
        /// ingenico column equals that Description supplies the type; for example lastMode 2002
        /// finds Visa. It returns false with 0 when lastMode is empty, the table is absent or
        /// either lookup finds nothing.
        /// </summary>
        public override bool ChangeTypePaiemAfterDebit(DataSet billingEngineDataSet, int i_paiem, out short new_type) {
            if (!string.IsNullOrEmpty(lastMode) && billingEngineDataSet.Tables.Contains("INGENICO_TYPES")) {
                DataRow[] drModes = billingEngineDataSet.Tables["INGENICO_TYPES"].Select(string.Format("id={0}", lastMode));
                if (0 != drModes.Length) {
                    // the desired paym is found among the payms in paiem
                    DataRow[] paims = billingEngineDataSet.Tables["PAIEM"].Select(string.Format("ingenico='{0}'", drModes[0]["Description"]));
                    if (0 != paims.Length) {
                        new_type = Convert.ToInt16(paims[0]["type"]);
                        return true;
                    }
                }
            }
            new_type = 0;
            return false;
        }

        /// <summary>
        /// Decides whether a payment line goes to the terminal. Null means the PAIEM type is
        /// unknown or has no ingenico value, and an amount that rounds to 0.00 gets a fresh result
        /// with Enabled left unset. Otherwise the currency must be ID_DEV_BAS, taken from dev when
        /// several currencies are in use and from id_dev_pieds when not; if it differs, a message
        /// is shown and Error is set.
        /// </summary>
        public override RetIsPaymentReadyForPayTerm GetRetIsPaymentReady(Int32 i_paiem, double amount, object type_paiem, string id_dev_pieds, object dev, DataSet billingEngineDataSet, Boolean multipleCurrency, ApiLangues langue) {
            RetIsPaymentReadyForPayTerm ret = new RetIsPaymentReadyForPayTerm();
            DataRow[] drPaiements = billingEngineDataSet.Tables["PAIEM"].Select("type=" + type_paiem.ToString());
            if (drPaiements.Length == 0) return null;
            if (drPaiements[0]["ingenico"].ToString() == "") return null;
            if (Math.Round(amount, 2) == 0) return ret;
            ret.Amount = amount;
            if (multipleCurrency) {
                if (dev == null || dev.ToString() != Globals._params["ID_DEV_BAS"]) {
                    Api.Stop(Api.Iif_langue(langue, "Incorrect currency !", "De valuta is onjuist !", "La devise est incorrecte !"));
                    ret.Error = true;
                    return ret;
                }
            } else if (id_dev_pieds != Globals._params["ID_DEV_BAS"]) {
                Api.Stop(Api.Iif_langue(langue, "Incorrect currency !", "De valuta is onjuist !", "La devise est incorrecte !"));
                ret.Error = true;
                return ret;
            }
            ret.Enabled = true;
            return ret;
        }

        #endregion

        #region handling incoming messages
        /// <summary>
        /// Log lines held while no activity form is open; SetStatusMessage keeps it at 100 entries.
        /// </summary>
        private ConcurrentQueue<string> bufferedMessages = new ConcurrentQueue<string>();
        /// <summary>
        /// The modal form of the running payment, assigned only inside RequestDebit's using block;
        /// the response handlers write tickets and results into it, and it is null between
        /// payments.
        /// </summary>
        private IngenicoForm ingenicoForm = null;
        /// <summary>
        /// Set by ToolsMenu; it stays null if the menu was never built, which is why every use is
        /// checked.
        /// </summary>
        private IMenuElement menuLastTransaction = null;
        private Ingenico.ActivityForm activityForm = null;

        internal enum CommandsEnum { Transaction };

        /// <summary>
        /// Handles the first message of a connection. It resets the sequence, checks that the
        /// terminal id is licensed, stores the serial and logical ids, settles the keep-alive
        /// interval, arms the watchdog and sends the hello response. After a licence failure it
        /// returns false, which closes the connection as in HandleByeResponse, and voucherNotOk
        /// then stops any reconnection.
        /// </summary>
        bool IMessageHandler.HandleHelloRequest(TlvMessageEcr tlvRequestMessage) {
            // response
            mSentMessageSequenceNr = 0;

            var tlvTerminalId = tlvRequestMessage.Header.FindTlv((uint)Tag.TerminalId);
            if (tlvTerminalId != null) {
                mTerminalId = tlvTerminalId.GetValueFromString();
                // Appending a slash gives the INGENICO segment a closing separator even when it is
                // the last option. The segment is then wrapped in plus signs so an id matches only
                // as a whole item: +111+222 becomes +111+222+, which contains +222+ but not +22+.
                string strIngenico = Api.StrExtract(Globals.MercatorOptions + "/", "INGENICO", "/");
                if (!strIngenico.StartsWith("+")) strIngenico = "+" + strIngenico;
                if (!strIngenico.EndsWith("+")) strIngenico += "+";
                if (!strIngenico.Contains("+" + mTerminalId + "+")) {
                    voucherNotOk = true;
                    // Both flags are set and the stop message is shown before returning false, so
                    // the user sees why the terminal is refused.
                    readyForLocalComputer = false;
                    string msg = 
                        string.Format(Api.Iif_langue(Api.ApiLangue, 
                        "Your Mercator licence does not support the terminal {0}!", 
                        "Uw Mercator licentie ondersteunt de terminal {0} niet!", 
                        "Votre licence ne permet pas l'utilisation du terminal {0} !"), 
                        mTerminalId);
                    SetStatusMessage(msg);
                    stopInMainThread(msg);
                    return false;
                }
            }
            var tlvSerialNumber = tlvRequestMessage.Body.FindTlv((uint)Tag.SerialNumber);
            if (tlvSerialNumber != null)
                mSerialNumber = tlvSerialNumber.GetValueFromString();

            var tlvLogicalID = tlvRequestMessage.Body.FindTlv((uint)Tag.LogicalId);
            if (tlvLogicalID != null)
                mLogicalId = tlvLogicalID.GetValueFromString();

            // determine keep-alive interval (-1: follow the terminal, 0: none, >0: interval)
            ushort requestedKeepAliveInterval = 0;
            var DiaTlv = tlvRequestMessage.Body.FindTlvConstructed((uint)Tag.DeviceInformation); //164
            if (DiaTlv != null) {
                var DIitlv = DiaTlv.FindTlv((uint)Tag.DeviceInterval); //73
                if (DIitlv != null) requestedKeepAliveInterval = DIitlv.GetValueUInt16FromBcd();
            }
            // Below 0 follows the interval the terminal asked for (0 when it sent none), 0 turns
            // keep-alive off, and a positive value is used as it stands. A request of 30 gives 30
            // with IGNCO_KALV -1 and 60 with IGNCO_KALV 60.
            if (IGNCO_KALV < 0) {
                mKeepAliveInterval = requestedKeepAliveInterval;
            } else if (IGNCO_KALV == 0) {
                mKeepAliveInterval = 0;
            } else {
                mKeepAliveInterval = (ushort)IGNCO_KALV;
            }

            SetMerchantMessage("Terminal connected.");
            AddMessage(string.Format("Hello request received from: {0} [{1}], Requested keep-alive interval: {2}, Used keep-alive interval: {3}", mTerminalId, mSerialNumber, (object)requestedKeepAliveInterval, mKeepAliveInterval));

            // enable/disable keep-aliver timer
            if (this.mKeepAliveInterval > 0) {
                if (this.mKeepAliveTimer != null) {
                    this.mKeepAliveTimer.Stop();
                    this.mKeepAliveTimer.Dispose();
                }

                // The watchdog waits two full intervals before giving up: an interval of 30 s
                // gives 60000 ms, so one late keep-alive does not drop the link.
                this.mKeepAliveTimer = new System.Timers.Timer(2 * this.mKeepAliveInterval * 1000);// twice the keep-alive interval
                this.mKeepAliveTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.KeepAliveTime_Elapsed);
                this.mKeepAliveTimer.AutoReset = false; // true: repeat, false: run only once
                this.mKeepAliveTimer.Start();
            }

            // Built after the sequence reset, so this reply is numbered 1. It reports
            // mKeepAliveInterval, which can differ from what the terminal asked for.
            TlvMessageEcr response = CreateMessage(MessageType.HelloResponse);
            response.Body.AddTlvUInt16AsHex((uint)Tag.EcrResult, 0);
            var rdiTlv = new TlvConstructed((uint)Tag.DeviceInformation);
            rdiTlv.AddTlvUInt16AsBcd((uint)Tag.DeviceInterval, mKeepAliveInterval);
            response.Body.AddTlv(rdiTlv);
            try {
                mConnectionHandler.SendMessage(response);
                ConnectionHandler.WriteToFile(response, "HelloResponse.msg");
            } catch (Exception ex) {
                AddMessage(string.Format("Error sending hello response: {0}", ex.Message), true, Color.White, Color.Red);
            }
            return true;
        }

        /// <summary>
        /// Runs when no keep-alive arrived within two intervals. It discards the timer, clears
        /// enabled so no new payment starts, and closes the handler; that ends ProcessMessages, and
        /// ThreadFunction then waits for the terminal again.
        /// </summary>
        private void KeepAliveTime_Elapsed(object sender, EventArgs e) {
            if (this.mKeepAliveTimer != null) {
                this.mKeepAliveTimer.Stop();
                this.mKeepAliveTimer.Dispose();
            }
            this.mKeepAliveTimer = null;
            this.enabled = false;
            SetStatusMessage("Connection was lost (keep-alive time-out)");

            if (mConnectionHandler != null) {
                this.mConnectionHandler.Close();
            }
        }

        /// <summary>
        /// Answers every keep-alive with the same reason and result 0. The watchdog is stopped on
        /// arrival and started again at the end, which restarts the full two-interval wait. A
        /// status-reason message only bumps the status counter; any other reason updates the
        /// keep-alive count and the two timestamps DisplayKeepAlive shows.
        /// </summary>
        bool IMessageHandler.HandleKeepAliveRequest(TlvConstructed tlvRequestMessage) {
            // reset keep-alive timer
            if (this.mKeepAliveTimer != null)
                this.mKeepAliveTimer.Stop();

            // response
            KeepAliveReason keepAliveReason = (KeepAliveReason)tlvRequestMessage.FindTlv((uint)Tag.KeepAliveReason).GetValueUInt8FromHex();
            TlvMessageEcr response = CreateMessage(MessageType.KeepAliveResponse);
            response.Body.AddTlvUInt8AsHex((uint)Tag.KeepAliveReason, (byte)keepAliveReason);
            response.Body.AddTlvUInt16AsHex((uint)Tag.EcrResult, 0);
            try {
                mConnectionHandler.SendMessage(response);
                ConnectionHandler.WriteToFile(response, "KeepAliveResponse.msg");
            } catch (Exception ex) {
                AddMessage(string.Format("Error sending keep-alive response: {0}", ex.Message), true, Color.White, Color.Red);
            }

            if (keepAliveReason == KeepAliveReason.Status) {
                this.mCounterStatusUpdate++;
            } else {
                // keep track of timing
                this.mCounterKeepAlive++;
                this.mKeepAliveTimeLast = this.mKeepAliveTimeCurrent;
                this.mKeepAliveTimeCurrent = DateTime.Now;
            }
            DisplayKeepAlive();

            // restart keep-alive timer
            if (this.mKeepAliveTimer != null)
                this.mKeepAliveTimer.Start();

            return true;
        }

        /// <summary>
        /// Logs the bye outcome and returns false, which closes the connection whatever the result
        /// code.
        /// </summary>
        bool IMessageHandler.HandleByeResponse(TlvConstructed tlvResponseMessage) {
            var tlvResult = tlvResponseMessage.FindTlv((uint)Tag.EcrResult);
            var ecrResultCode = (EcrResultCode)tlvResult.GetValueUInt16FromHex();
            if (ecrResultCode == EcrResultCode.ResultOK) {
                SetMerchantMessage(string.Format("Terminal disconnected. Bye reason: {0}", (ByeReason)tlvResponseMessage.FindTlv((uint)Tag.ByeReason).GetValueUInt8FromHex()));
            } else {
                SetMerchantMessage(string.Format("Terminal diconnection failed: {0}", ecrResultCode));
            }
            return false; // close connection
        }

        /// <summary>
        /// Final answer to a transaction request. Data groups inside tag 166 carry the tickets,
        /// which are filed by ticket type into the payment form, and other types are skipped. The
        /// response is stored on the form, and its DialogResult is set to OK only for
        /// TransactionResult.Ok and to No otherwise; that closes the modal form and lets
        /// RequestDebit continue.
        /// </summary>
        bool IMessageHandler.HandleTransactionResponse(TlvConstructed tlvResponseMessage) {
            var TTA = tlvResponseMessage.FindTlvConstructed(166); // transaction action
            foreach (TlvConstructed item in TTA.FindAll((uint)Tag.DataGroup)) { //239
                switch ((TicketType)item.FindTlv((uint)Tag.TicketType).GetValueUInt8FromHex()) { //74
                    case TicketType.CardHolder:
                        ingenicoForm.cardholderTicket = item.FindTlv((uint)Tag.Ticket).GetValueFromString(); //76
                        break;
                    case TicketType.Merchant:
                        ingenicoForm.merchantTicket = item.FindTlv((uint)Tag.Ticket).GetValueFromString(); //76
                        break;
                }
            }
            TransactionResult transactionResult = (TransactionResult)tlvResponseMessage.FindTlv((uint)Tag.ActionResultCode).GetValueUInt8FromHex(); //86
            EcrResultCode ecrResultCode = (EcrResultCode)tlvResponseMessage.FindTlv((uint)Tag.EcrResult).GetValueUInt16FromHex(); //22
            SetMerchantMessage(string.Format("Transaction result received: {0} [Result code: {1}]", transactionResult, ecrResultCode));
            ingenicoForm.msg = string.Format("{0} [Result code: {1}]", transactionResult, ecrResultCode);
            ingenicoForm.display(Api.Iif_langue(Globals.Langue, "Command completed:", "Command completed:", "Commande terminée :") + ingenicoForm.msg);
            ingenicoForm.tlvResponseMessage = tlvResponseMessage;
            ingenicoForm.please_abort_if_cancel = false;
            ingenicoForm.DialogResult = transactionResult == TransactionResult.Ok ? DialogResult.OK : DialogResult.No;
            return true;
        }

        bool IMessageHandler.HandleSignalIntermediateResultRequest(TlvConstructed tlvRequestMessage) {
            TransactionResult transactionResult = (TransactionResult)tlvRequestMessage.FindTlv((uint)Tag.ActionResultCode).GetValueUInt8FromHex(); // action_result_code
            uint finalTransactionAmount = tlvRequestMessage.FindTlv((uint)Tag.FinalAmount).GetValueUInt32FromBcd(); // final_amount
            IntermediateResultMode resultMode = (IntermediateResultMode)(((tlvRequestMessage.FindTlv((uint)Tag.IntermediateMode)) ==  null) ? 0 : tlvRequestMessage.FindTlv((uint)Tag.IntermediateMode).GetValueUInt8FromHex()); // intermediate_mode

            return true;
        }

        /// <summary>
        /// A cancel reply closes the payment form with Cancel, and RequestDebit then returns null,
        /// unless the cancel was rejected or failed; the form then waits for the transaction response.
        /// </summary>
        bool IMessageHandler.HandleCancelResponse(TlvConstructed tlvResponseMessage) {
            EcrResultCode resultCode = (EcrResultCode)tlvResponseMessage.FindTlv((uint)Tag.EcrResult).GetValueUInt16FromHex(); // ecr_result_code
            switch (resultCode) {
                case EcrResultCode.ResultOK:
                    AddMessage("Cancellation request acknowledged.", false, Color.Empty, Color.Empty);
                    break;
                case EcrResultCode.Rejected:
                    AddMessage("Cancellation request rejected.", false, Color.Red, Color.Empty);
                    break;
                case EcrResultCode.CancelFailed:
                    AddMessage("Cancellation request rejected.", false, Color.Red, Color.Empty);
                    break;
                default:
                    AddMessage(string.Format("Cancellation request error: {0}", resultCode), false, Color.Empty, Color.Empty);
                    break;
            }
            if (ingenicoForm != null && resultCode != EcrResultCode.Rejected && resultCode != EcrResultCode.CancelFailed) ingenicoForm.DialogResult = DialogResult.Cancel;  //IngenicoForm can already been disposed

            return true;
        }

        /// <summary>
        /// Progress report during a transaction: the stage and its text go to the log. Ticket
        /// specifier data is also appended to the form's merchantMessage, one CRLF-separated line
        /// per report, and RequestDebit adds that text to the final confirmation.
        /// </summary>
        bool IMessageHandler.HandleInformationReport(TlvConstructed tlvReportMessage) {
            // transaction stage
            TransactionStage transactionStage = (TransactionStage)tlvReportMessage.FindTlv((uint)Tag.TransactionStage).GetValueUInt8FromHex(); // transaction_stage
            var tlvTsi = tlvReportMessage.FindTlv((uint)Tag.TransactionStageInformation);
            if (tlvTsi != null) SetMerchantMessage(string.Format("{0} {1}", transactionStage, tlvTsi.GetValueFromString().Replace("\n", " ")));

            // merchant message
            var tlvTsD = tlvReportMessage.FindTlv((uint)Tag.TicketSpecifierData);
            if (tlvTsD != null) {
                SetMerchantMessage(tlvTsD.GetValueFromString().Replace("\n", " "));
                ingenicoForm.merchantMessage += (ingenicoForm.merchantMessage == null ? "" : "\r\n") + tlvTsD.GetValueFromString().Replace("\n", "\r\n");
            }
            return true;
        }

        bool IMessageHandler.HandleTmsSessionResponse(TlvConstructed tlvResponseMessage) {
            SetMerchantMessage("TMS session finished");
            return true;
        }

        /// <summary>
        /// Answers a last-transaction request in one of two ways. While a payment form is open it
        /// follows the transaction-response path: a failure closes the form with No, and success
        /// calls getTicket. With no form open (the menu command) it builds a readable summary and
        /// shows it through stopInMainThread, enabling the menu again afterwards. When the result
        /// code is not OK or no transaction result block came, the form offers a retry or the menu
        /// user gets a no-record message.
        /// </summary>
        bool IMessageHandler.HandleLastTransactionStatusResponse(TlvConstructed tlvResponseMessage) {
            var ecrResultCode = (EcrResultCode)tlvResponseMessage.FindTlv((uint)Tag.EcrResult).GetValueUInt16FromHex(); // ecr_result_code
            SetMerchantMessage(string.Format("Last transaction status response: {0}", ecrResultCode));

            TlvConstructed tlvTransactionResult = tlvResponseMessage.FindTlvConstructed((uint)Tag.TransactionResult);
            if (ecrResultCode == EcrResultCode.ResultOK && tlvTransactionResult != null) {
                if (ingenicoForm != null) {
                    var transactionResult = (TransactionResult)tlvTransactionResult.FindTlv((uint)Tag.ActionResultCode).GetValueUInt8FromHex(); // actionResultCode
                    SetMerchantMessage(string.Format("Transaction result received: {0} [Result code: {1}]", transactionResult, ecrResultCode));
                    ingenicoForm.msg = string.Format("{0} [Result code: {1}]", transactionResult, ecrResultCode);
                    ingenicoForm.display(Api.Iif_langue(Globals.Langue, "Command completed:", "Command completed:", "Commande terminée :") + ingenicoForm.msg);
                    ingenicoForm.tlvResponseMessage = tlvResponseMessage;
                    ingenicoForm.please_abort_if_cancel = false;
                    if (transactionResult != TransactionResult.Ok)
                        ingenicoForm.DialogResult = DialogResult.No;
                    else //else goto HandleLastTransactionTicketResponse
                        ingenicoForm.getTicket();
                } else {
                    var tlvAmount = tlvTransactionResult.FindTlv((uint)Tag.Amount); // amount
                    var tlvPrecision = tlvTransactionResult.FindTlv((uint)Tag.Precision);
                    // The amount is the BCD integer divided by ten to the power of the precision:
                    // 1250 with precision 2 gives 12.5.
                    double amount = tlvAmount.GetValueUInt32FromBcd() / Math.Pow(10, tlvPrecision.GetValueUInt8FromBcd());
                    var sb = new StringBuilder();
                    var tlvTransactionId = tlvResponseMessage.FindTlv((uint)Tag.TransactionId); // transactionId
                    if (tlvTransactionId != null) {
                        sb.AppendFormat("Transaction ID: {0}\n", tlvTransactionId.GetValueUInt64FromHex());
                    } else {
                        sb.Append("Transaction ID: [no ID given]\n");
                    }
                    var tlvCurrencyCode = tlvTransactionResult.FindTlv((uint)Tag.CurrencyCode);
                    var currencyCode = CurrencyCodeExtensions.Create(tlvCurrencyCode.GetValueUInt16FromBcd());
                    sb.AppendFormat("{0}: {1} {2}\n", Api.Iif_langue(Api.ApiLangue,"Amount","Bedrag","Montant"), currencyCode.ToCurrencySign(), amount);
                    var tlvDateTime = tlvTransactionResult.FindTlv((uint)Tag.DateTime); // dateTime
                    // A date/time that cannot be decoded gives a placeholder line instead of
                    // aborting the summary.
                    try {
                        sb.AppendFormat("{0}: {1}\n", Api.Iif_langue(Api.ApiLangue, "Moment", "Moment", "Moment"), tlvDateTime.GetValueFromDateTime());
                    } catch (Exception) {
                        sb.AppendFormat("{0}: [no (correct) date/time given]\n", Api.Iif_langue(Api.ApiLangue, "Moment", "Moment", "Moment"));
                    }
                    var transactionResult = (TransactionResult)tlvTransactionResult.FindTlv((uint)Tag.ActionResultCode).GetValueUInt8FromHex(); // actionResultCode
                    sb.AppendFormat("Transaction result: {0}\n", transactionResult);
                    // Newlines become CRLF for the message box, and the callback re-enables the
                    // menu that lastTransaction_Click disabled.
                    stopInMainThread(sb.ToString().Replace("\n", "\r\n"),() => { menuLastTransaction.Enabled = true; });
                }
            } else {
                AddMessage("No transaction information! (transaction ID not found?)", false, Color.Orange, Color.Empty);
                if (ingenicoForm == null)
                    stopInMainThread(Api.Iif_langue(Api.ApiLangue, IifLangueEnum.NoRecordFound), () => { menuLastTransaction.Enabled = enabled; });
                else {
                    ingenicoForm.visibleButtonRetry();
                    ingenicoForm.enableButtonRetry();
                }
            }

            return true;
        }

        /// <summary>
        /// Completes the path started by getTicket, taking tickets from tag 166 data groups as
        /// HandleTransactionResponse does. With no data group the form offers a retry. Otherwise
        /// the outcome is read from the response that HandleLastTransactionStatusResponse stored on
        /// the form, and the form closes with OK or No.
        /// </summary>
        bool IMessageHandler.HandleLastTransactionTicketResponse(TlvConstructed tlvResponseMessage) {
            int numValidTickets = 0;
            var ecrResultCode = (EcrResultCode)tlvResponseMessage.FindTlv((uint)Tag.EcrResult).GetValueUInt16FromHex(); // ecr_result_code
            SetMerchantMessage(string.Format("Last ticket response: {0}", ecrResultCode));

            // find transaction tickets
            TlvConstructed tlvTransactionAction = tlvResponseMessage.FindTlvConstructed(166); // transaction_action
            foreach (TlvConstructed item in tlvTransactionAction.FindAll((uint)Tag.DataGroup)) {
                // Every data group is counted, whatever its ticket type.
                numValidTickets++;
                switch ((TicketType)item.FindTlv((uint)Tag.TicketType).GetValueUInt8FromHex()) {
                    case TicketType.CardHolder:
                        ingenicoForm.cardholderTicket = item.FindTlv((uint)Tag.Ticket).GetValueFromString();
                        break;
                    case TicketType.Merchant:
                        ingenicoForm.merchantTicket = item.FindTlv((uint)Tag.Ticket).GetValueFromString();
                        break;
                }
            }
            if (numValidTickets == 0) {// no ticket information
                SetMerchantMessage("No ticket information! (transaction ID not found?)");
                ingenicoForm.visibleButtonRetry();
                ingenicoForm.enableButtonRetry();
            } else {
                TransactionResult transactionResult = (TransactionResult)ingenicoForm.tlvResponseMessage.FindTlv((uint)Tag.ActionResultCode).GetValueUInt8FromHex(); // action_result_code
                ingenicoForm.DialogResult = transactionResult == TransactionResult.Ok ? DialogResult.OK : DialogResult.No;
            }
            return true;
        }

        bool IMessageHandler.HandleTotalsResponse(TlvConstructed tlvResponseMessage) {
            //not used in Ingenico
            return true;
        }

        /// <summary>
        /// Counts the security schemes, builds a list that names each id in hexadecimal (id 4096
        /// becomes 1000), logs the count and passes the list on. An absent or zero-size list block
        /// yields an empty list.
        /// </summary>
        bool IMessageHandler.HandleSecuritySchemeListResponse(TlvConstructed tlvResponseMessage) {
            // find security scheme list
            TlvConstructed tlvSecuritySchemeList = tlvResponseMessage.FindTlvConstructed((uint)Tag.SecuritySchemeList);
            bool hasSecuritySchemeList = false;
            if (tlvSecuritySchemeList != null) {
                int securitySchemeListSize = tlvSecuritySchemeList.GetTlvSize();
                if (securitySchemeListSize > 0) {
                    hasSecuritySchemeList = true;
                }
            }

            // count nr of security schemes
            int numSecuritySchemes = 0;
            if (hasSecuritySchemeList)
                foreach (TlvConstructed item in tlvSecuritySchemeList.FindAll((uint)Tag.DataGroup)) {
                    numSecuritySchemes++;
                }

            List<SecurityScheme> securitySchemeList = new List<SecurityScheme>(numSecuritySchemes);
            if (hasSecuritySchemeList)
                foreach (TlvConstructed item in tlvSecuritySchemeList.FindAll((uint)Tag.DataGroup)) {
                    uint securityId = item.FindTlv(0xDF8204).GetValueUInt32FromHex();
                    SecurityScheme securitySchemeInfo = new SecurityScheme();
                    securitySchemeInfo.SecurityId = (int)securityId;
                    securitySchemeInfo.Name = securityId.ToString("X");
                    securitySchemeList.Add(securitySchemeInfo);
                }
            // show brief information in log window on screen
            SetMerchantMessage(string.Format("List with {0} security scheme(s) received.", securitySchemeList.Count));

            PerformSecuritySchemeDownload(securitySchemeList);
            return true;
        }
        private void PerformSecuritySchemeDownload(List<SecurityScheme> securitySchemes) {
            //not used in Ingenico
        }

        /// <summary>
        /// Builds an id-and-label acquirer entry per data group, logs the count and passes the list
        /// on; an absent or empty AcquirerList block gives an empty list. The first pass only
        /// counts, to size the list.
        /// </summary>
        bool IMessageHandler.HandleAcquirerListResponse(TlvConstructed tlvResponseMessage) {
            // find acquirer list
            TlvConstructed tlvAcquirerList = tlvResponseMessage.FindTlvConstructed((uint)Tag.AcquirerList);
            bool hasAcquirerList = false;
            if (tlvAcquirerList != null) {
                int acquirerListSize = tlvAcquirerList.GetTlvSize();
                if (acquirerListSize > 0) {
                    hasAcquirerList = true;
                }
            }

            // count nr of acquirers
            int numAcquirers = 0;
            if (hasAcquirerList)
                foreach (TlvConstructed item in tlvAcquirerList.FindAll((uint)Tag.DataGroup)) { //239
                    numAcquirers++;
                }

            // look for changed terminal configuration
            List<Acquirer> acquirerChange_List = new List<Acquirer>(numAcquirers);
            if (hasAcquirerList)
                foreach (TlvConstructed item in tlvAcquirerList.FindAll((uint)Tag.DataGroup)) {
                    Acquirer acquirerInfo = new Acquirer();
                    acquirerInfo.AcquirerId = (int)item.FindTlv((uint)Tag.AcquirerIdCode).GetValueUInt32FromHex(); //57192
                    acquirerInfo.Name = item.FindTlv((uint)Tag.AcquirerLabel).GetValueFromString(); //57193
                    acquirerChange_List.Add(acquirerInfo);
                }
            // show brief information in log window on screen
            SetMerchantMessage(string.Format("List with {0} acquirer(s) received.", acquirerChange_List.Count));

            PerformAcquirerDownload(acquirerChange_List);
            return true;
        }

        private void PerformAcquirerDownload(List<Acquirer> acquirers) {
            //not used in Ingenico
        }

        /// <summary>
        /// Parses the acquirer list the same way HandleAcquirerListResponse does; only the final
        /// hand-off differs.
        /// </summary>
        bool IMessageHandler.HandleAcquirerListPendingMessagesResponse(TlvConstructed tlvResponseMessage) {
            // find acquirer list
            TlvConstructed tlvAcquirerList = tlvResponseMessage.FindTlvConstructed((uint)Tag.AcquirerList);
            bool hasAcquirerList = false;
            if (tlvAcquirerList != null) {
                int acquirerListSize = tlvAcquirerList.GetTlvSize();
                if (acquirerListSize > 0) {
                    hasAcquirerList = true;
                }
            }

            // count nr of acquirers
            int numAcquirers = 0;
            if (hasAcquirerList)
                foreach (TlvConstructed item in tlvAcquirerList.FindAll((uint)Tag.DataGroup)) { //239
                    numAcquirers++;
                }

            // look for changed terminal configuration
            List<Acquirer> acquirerChange_List = new List<Acquirer>(numAcquirers);
            if (hasAcquirerList)
                foreach (TlvConstructed item in tlvAcquirerList.FindAll((uint)Tag.DataGroup)) {
                    Acquirer acquirerInfo = new Acquirer();
                    acquirerInfo.AcquirerId = (int)item.FindTlv((uint)Tag.AcquirerIdCode).GetValueUInt32FromHex(); //57192
                    acquirerInfo.Name = item.FindTlv((uint)Tag.AcquirerLabel).GetValueFromString(); //57193
                    acquirerChange_List.Add(acquirerInfo);
                }
            // show brief information in log window on screen
            SetMerchantMessage(string.Format("List with {0} acquirer(s) received.", acquirerChange_List.Count));
            PerformSendOrDeletePendingMessages(acquirerChange_List);
            return true;
        }

        private void PerformSendOrDeletePendingMessages(List<Acquirer> acquirers) {
            //not used in Ingenico
        }

        /// <summary>
        /// Logs the application, result, identifiers and version. The coded version holds four BCD
        /// bytes read in order as architecture, major, minor and platform, so bytes 0x01 0x12 0x03
        /// 0x00 print as 1.12.3.0. Each library data group adds one line with the unit suffix from
        /// FormatUnit.
        /// </summary>
        bool IMessageHandler.HandleVersionInformationResponse(TlvConstructed tlvResponseMessage) {
            // application (what main/security information does it concern?)
            ApplicationId application = (ApplicationId)tlvResponseMessage.FindTlv((uint)Tag.ProtocolApplication).GetValueUInt8FromHex(); // protocol_application

            // result
            EcrResultCode resultCode = (EcrResultCode)tlvResponseMessage.FindTlv((uint)Tag.EcrResult).GetValueUInt16FromHex(); // ecr_result_code
            AddMessage(string.Format("Version information response: {0} [{1}]", resultCode, application), true, Color.LightGreen, Color.Empty);

            // show identifications
            string logicalId = tlvResponseMessage.FindTlv((uint)Tag.LogicalId).GetValueFromString(); // logical_id
            string serialNr = tlvResponseMessage.FindTlv((uint)Tag.SerialNumber).GetValueFromString(); // serial_number
            AddMessage(string.Format("Logical ID: {0}, Serial number: {1}", logicalId, serialNr));

            // show version
            string versionString = tlvResponseMessage.FindTlv((uint)Tag.ModelVersionString).GetValueFromString(); // model_version_string
            var versionCoded = tlvResponseMessage.FindTlv((uint)Tag.ModelVersionCoded); // model_version_coded
            byte softwareArchitecture = Conversions.BcdToUInt8(versionCoded.Value[0]);
            byte majorVersion = Conversions.BcdToUInt8(versionCoded.Value[1]);
            byte minorVersion = Conversions.BcdToUInt8(versionCoded.Value[2]);
            byte platform = Conversions.BcdToUInt8(versionCoded.Value[3]);
            AddMessage(string.Format("{0} - Version: {1}.{2}.{3}.{4}", application, softwareArchitecture, majorVersion, minorVersion, platform));
            AddMessage(string.Format("Version string: {0}", versionString));

            // show additional information
            var itemLibrariesInfo = tlvResponseMessage.FindTlvConstructed((uint)Tag.LibrariesInfo); // libraries_info
            if (itemLibrariesInfo != null) {
                foreach (TlvConstructed item in itemLibrariesInfo.FindAll((uint)Tag.DataGroup)) {
                    string libraryId = item.FindTlv((uint)Tag.LibraryId).GetValueFromString(); // library_id
                    string libraryVersion = item.FindTlv((uint)Tag.LibraryVersion).GetValueFromString(); // library_version
                    string unit = FormatUnit(item.FindTlv((uint)Tag.LibraryUnit).Value); // library_unit
                    AddMessage(string.Format("- {0}: {1}{2}", libraryId, libraryVersion, unit));
                }
            }

            return true;
        }
        /// <summary>
        /// Turns a two-byte unit field into a suffix, reading the first byte as a signed prefix and
        /// the second as the unit. No unit gives an empty string, and a prefix other than None is
        /// joined to the lower-case unit name. Otherwise the unit name follows a single space.
        /// </summary>
        private string FormatUnit(byte[] unitBytes) {
            UnitPrefix prefix = (UnitPrefix)unchecked((sbyte)unitBytes[0]);
            Unit unit = (Unit)unitBytes[1];
            if (unit == Unit.None)
                return "";
            else if (prefix != UnitPrefix.None)
                return string.Format(" {0}{1}", prefix, unit.ToString().ToLower());
            else
                return " " + unit;
        }

        bool IMessageHandler.HandleTmTransparentModeResponse(TlvConstructed tlvResponseMessage) {
            //not used in Ingenico
            return true;
        }

        bool IMessageHandler.HandleTmUiControlResponse(TlvConstructed tlvResponseMessage) {
            var resultCode = (EcrResultCode)tlvResponseMessage.FindTlv((uint)Tag.EcrResult).GetValueUInt16FromHex(); // ecr_result_code
            AddMessage(string.Format("UI Control result code: {0}", resultCode));
            return true;
        }

        bool IMessageHandler.HandleTmAuthenticateResponse(TlvConstructed tlvResponseMessage) {
            var resultCode = (EcrResultCode)tlvResponseMessage.FindTlv((uint)Tag.EcrResult).GetValueUInt16FromHex(); // ecr_result_code
            AddMessage(string.Format("Authenticate result code: {0}", resultCode));
            return true;
        }

        /// <summary>
        /// Logs the result code and, when card data is present, its length and bytes as
        /// dash-separated hex (bytes 0x01 0xAB print as 01-AB); the same hex also goes to the debug
        /// output.
        /// </summary>
        bool IMessageHandler.HandleTmReadCardDataResponse(TlvConstructed tlvResponseMessage) {
            var resultCode = (EcrResultCode)tlvResponseMessage.FindTlv((uint)Tag.EcrResult).GetValueUInt16FromHex(); // ecr_result_code

            var cardData = tlvResponseMessage.FindTlv((uint)Tag.DatastreamCards);
            if (cardData != null) {
                AddMessage(string.Format("Read card data result code: {0}, data length: {1}, data: {2}", resultCode, cardData.Length, BitConverter.ToString(cardData.Value)));
                Debug.WriteLine("Card data: {0}", new object[] { BitConverter.ToString(cardData.Value) });
            } else {
                AddMessage(string.Format("Read card data result code: {0}", resultCode));
            }
            return true;
        }

        #endregion

        #region Mercator v10.1

        // lastMode (PayTerm's, which LastMode shows): id of the INGENICO_TYPES row matched by the
        // last successful payment, empty otherwise; ChangeTypePaiemAfterDebit reads it.
        /// <summary>
        /// Runs one payment or refund and blocks until the modal payment form closes. It returns
        /// null when the terminal is not enabled, the amount is too large or the form did not end
        /// with OK. Otherwise it shows a confirmation and returns the response as a string of
        /// elements named after the Tag values found, plus the terminal id, brand name and tickets.
        /// </summary>
        public override string RequestDebit(double montant, int appl_id, string mode_lib, string acode, RequestDebitStopDelegate requestDebitStopDelegate, IBillingEngine billingEngine, int i_paiem) {
            lastMode = "";
            if (!enabled) return null;
            TransactionType transactionType; //data card
            DataTable dtModes = null;
            Form parentForm = null;
            if (billingEngine != null) {
                // BillingForm is read by reflection so the payment form and messages can be owned
                // by the billing window. With no billing engine both stay null and the built-in
                // ListTypes table is used.
                var propInfo = billingEngine.GetType().GetProperty("BillingForm");
                parentForm = (Form)propInfo.GetValue(billingEngine, null);
                if (billingEngine.DataSet.Tables.Contains("INGENICO_TYPES")) dtModes = billingEngine.DataSet.Tables["INGENICO_TYPES"];
            }
            if (dtModes == null) dtModes = ListTypes();
            // Amounts whose absolute value is above 21474836.47 are refused before any message is
            // built.
            if (System.Math.Abs(montant).CompareTo(21474836.47,2) > 0) {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Amount is not allowed !", "Bedrag niet geldig !", "Montant non autorisé !"), parentForm);
                return null;
            }
            // The sign picks the type after rounding to cents, so -0.004 rounds to 0 and counts as
            // a payment. The amount field always carries the absolute value in cents: -12.34 sends
            // 1234 as a refund.
            if (Math.Round(montant, 2) < 0) transactionType = TransactionType.Refund; else transactionType = TransactionType.Payment;

            TlvMessageEcr request = CreateMessage(MessageType.TransactionRequest);

            var TDTlv = new TlvConstructed((uint)Tag.TransactionData); //163
            TDTlv.AddTlvUInt32AsBcd((uint)Tag.Amount, System.Convert.ToUInt32(Math.Round(Math.Abs(montant * 100),2))); //80
            TDTlv.AddTlvUInt16AsBcd((uint)Tag.CurrencyCode, 978); //81 //ISO 978 (Euro)
            TDTlv.AddTlvUInt8AsBcd((uint)Tag.Precision, 2); //82 //2 decimales
            TDTlv.AddTlvAsString((uint)Tag.OperatorId, ""); //85 //operator_id
            TDTlv.AddTlvUInt8AsHex((uint)Tag.TransactionType, (byte)transactionType); //84 //refund, payment
            TDTlv.AddTlvUInt8AsHex((uint)Tag.IntermediateMode, (byte)0); //0=no exchange (88)
            // The terminal language follows ApiLangue, with French for any language other than N,
            // E and D.
            switch (Api.ApiLangue) {
                case ApiLangues.N: TDTlv.AddTlvAsString((uint)0xDF1A,"nl"); break;
                case ApiLangues.E: TDTlv.AddTlvAsString((uint)0xDF1A,"en"); break;
                case ApiLangues.D: TDTlv.AddTlvAsString((uint)0xDF1A,"de"); break;
                default: TDTlv.AddTlvAsString((uint)0xDF1A,"fr"); break;
            }
            string idApplication = null;
            // A sub-product is requested only when the version check returns blank and appl_id has
            // more than four digits, as with a row such as 200901. Its ProductCode is sent, and
            // its id is kept so the exact brand row can be picked after the reply.
            if (string.IsNullOrWhiteSpace(General.CheckVersion2(new Version("10.10"))) && appl_id > 9999) { //à partir de 10.10i
                var iName = dtModes.RowsEnumerable(dr => (dr["id"].ToString() == appl_id.ToString())).FirstOrDefault();
                if (iName != null) {
                    TDTlv.AddTlvUInt8AsHex((uint)Tag.ActionApplication, System.Convert.ToByte(iName["ProductCode"])); //57136
                    idApplication = iName["id"].ToString();
                }
            }
            request.Body.AddTlv(TDTlv);

            var TATlv = new TlvConstructed(165); // transaction action
            if (this.IGNCO_PRNT == TicketEnum.TERMINAL) TATlv.AddTlvUInt8AsHex((uint)Tag.PrintMode, 1); else TATlv.AddTlvUInt8AsHex((uint)Tag.PrintMode, 2);
            byte line_width = 36;
            if (this.IGNCO_WDTH > 0) line_width = this.IGNCO_WDTH;
            TATlv.AddTlvUInt8AsBcd((uint)Tag.LineWidth, line_width); //79 // en monospace 25, 30, 36 ou 48 caractères
            request.Body.AddTlv(TATlv);

            Random randomNumber = new Random();
            int rdm = randomNumber.Next(int.MinValue, int.MaxValue); //between int.MinValue and int.MaxValue
            uint lrn = (uint)(rdm + int.MaxValue); //between 0 and uint.MaxValue
            request.Body.AddTlvUInt64AsHex((uint)Tag.TransactionId, lrn); //26

            string ApplName = null;
            StringBuilder formattedTags = null;
            string merchantMessage = null;
            // show form with status
            using (ingenicoForm = new IngenicoForm(CommandsEnum.Transaction, this, montant, parentForm, request)) {
                ingenicoForm.InSelfScan = InSelfScan;
                ingenicoForm.ShowDialog(parentForm);
                if (ingenicoForm.DialogResult == DialogResult.No) Api.Stop(Api.Iif_langue(Globals.Langue,"Impossible to send the payment!","Onmogelijk de betaling te sturen!","Impossible d'envoyer le paiement !") + "\r\n" + ingenicoForm.msg, parentForm);
                if (ingenicoForm.DialogResult != DialogResult.OK) {
                    ingenicoForm = null;
                    return null;
                }

                formattedTags = new StringBuilder(); //formatted according message receved (tags names)
                formattedTags.AppendFormat("<TerminalId>{0}</TerminalId>",mTerminalId);
                // Each Tag value present in the response is written as an element named after the
                // tag; 1-, 2- and 8-byte values are written as numbers read as hex.
                foreach (Tag Itag in Enum.GetValues(typeof(Tag))) {
                    if (ingenicoForm.tlvResponseMessage.FindTlv((uint)Itag) != null) {
                        byte[] value = ingenicoForm.tlvResponseMessage.FindTlv((uint)Itag).Value;
                        if (value != null) {
                            formattedTags.Append("<" + Itag.ToString() + ">");
                            if (value.Length == 1) formattedTags.Append(ingenicoForm.tlvResponseMessage.FindTlv((uint)Itag).GetValueUInt8FromHex());
                            else if (value.Length == 2) formattedTags.Append(ingenicoForm.tlvResponseMessage.FindTlv((uint)Itag).GetValueUInt16FromHex());
                            else if (value.Length == 8) formattedTags.Append(ingenicoForm.tlvResponseMessage.FindTlv((uint)Itag).GetValueUInt64FromHex());
                            else formattedTags.Append(BitConverter.ToString(value));
                            formattedTags.Append("</" + Itag.ToString() + ">");
                        }
                    }
                }

                lastMode = "";
                // Tag 0xDF5F's value is matched against id_ushort, which ListTypes fills by
                // reading each id as hex, so a reply of 0x2009 first matches row 2009. If the
                // requested idApplication, say 200901, starts with that id, row 200901 is used
                // instead, and lastMode and ApplName then name the sub-product.
                var tlvTS_UShort = ingenicoForm.tlvResponseMessage.FindTlv((uint)0xDF5F);
                if (tlvTS_UShort != null) {
                    DataRow[] iMode = dtModes.Select(string.Format("id_ushort={0}",tlvTS_UShort.GetValueUInt16FromHex()));
                    if (iMode.Length > 0) {
                        if (!string.IsNullOrWhiteSpace(idApplication) && idApplication.StartsWith(iMode[0]["id"].ToString())) //202001+ automatically chosen !
                            iMode = dtModes.Select("id='" + idApplication + "'");
                        lastMode = iMode[0]["id"].ToString();
                        ApplName = iMode[0]["Description"].ToString(); //description
                        formattedTags.AppendFormat("<ApplicationName>{0}</ApplicationName>", ApplName); //description
                    }
                }

                if (!string.IsNullOrWhiteSpace(ingenicoForm.cardholderTicket)) formattedTags.AppendFormat("<CardholderTicket>{0}</CardholderTicket>", ingenicoForm.cardholderTicket);
                if (!string.IsNullOrWhiteSpace(ingenicoForm.merchantTicket)) formattedTags.AppendFormat("<MerchantTicket>{0}</MerchantTicket>", ingenicoForm.merchantTicket);

                // Copied out before the field is cleared; the using block disposes the form right
                // after.
                merchantMessage = ingenicoForm.merchantMessage;

                // Cleared inside the using block so handlers that arrive after the dialog see null
                // rather than a disposed form.
                ingenicoForm = null;
            }
            // Reuses a translated SEQR text with SEQR replaced, and always shows EUR to match the
            // fixed currency code sent in the request.
            string mess = Api.Iif_langue(Api.ApiLangue, "SEQR transaction : OK !", "SEQR verrichting : OK !", "Transaction SEQR : OK !").Replace("SEQR","Ingenico") + "\r\n" + ApplName + "\r\n" + Api.Transform(montant, "### ### ##0.00") + " EUR" + (merchantMessage == null ? "" : "\r\n" + merchantMessage);
            // When the billing engine gave a stop delegate, it receives the message with the
            // IGNCO_STOP key; otherwise Api.Stop shows it.
            if (requestDebitStopDelegate != null) requestDebitStopDelegate(mess, parentForm, "IGNCO_STOP"); else Api.Stop(mess, parentForm);
            return formattedTags?.ToString();
        }
        /// <summary>
        /// Builds the brand table used when the billing data set has no INGENICO_TYPES. The first
        /// row is an empty choice with a null id, and the id_ushort loop skips it. id_ushort is the
        /// id read as hexadecimal, so 1001 becomes 4097.
        /// </summary>
        public static DataTable ListTypes() {
            DataTable list_types = new DataTable("INGENICO_TYPES");
            list_types.Columns.Add("id", typeof(String));
            list_types.Columns.Add("Description", typeof(String));
            list_types.Columns.Add("id_ushort",typeof(ushort));
            list_types.Rows.Add(new object[] { DBNull.Value, "" });
            list_types.Rows.Add(new object[] { "1001", "Bancontact/MisterCash (Domestic)" });
            list_types.Rows.Add(new object[] { "1002", "Visa Electron" });
            list_types.Rows.Add(new object[] { "1003", "V-Pay" });
            list_types.Rows.Add(new object[] { "1009", "Maestro" });
            list_types.Rows.Add(new object[] { "1011", "WL Company cards – domestic" });
            list_types.Rows.Add(new object[] { "1012", "WL Company cards – international" });
            list_types.Rows.Add(new object[] { "1013", "Bancontact" });
            list_types.Rows.Add(new object[] { "1020", "Cartes Bancaires" });
            list_types.Rows.Add(new object[] { "1030", "Payconic" });
            list_types.Rows.Add(new object[] { "1040", "GoodPay" });
            list_types.Rows.Add(new object[] { "2002", "Visa" });
            list_types.Rows.Add(new object[] { "2003", "MasterCard" });
            list_types.Rows.Add(new object[] { "2004", "AMEX" });
            list_types.Rows.Add(new object[] { "2005", "Diners/Discover" });
            list_types.Rows.Add(new object[] { "2007", "JCB" });
            list_types.Rows.Add(new object[] { "2008", "UnionPay" });
            list_types.Rows.Add(new object[] { "2009", "Monizze" });
            list_types.Rows.Add(new object[] { "2012", "CMFC" });
            list_types.Rows.Add(new object[] { "2014", "Basic Card" });
            list_types.Rows.Add(new object[] { "3001", "BuyWay" });
            list_types.Rows.Add(new object[] { "3002", "PASS" });
            list_types.Rows.Add(new object[] { "3003", "Sodexo" });
            list_types.Rows.Add(new object[] { "3004", "Edenred" });
            list_types.Rows.Add(new object[] { "3013", "CCV Card" });
            list_types.Rows.Add(new object[] { "3014", "Travelcard" });
            list_types.Rows.Add(new object[] { "3020", "Company Cards" });
            list_types.Rows.Add(new object[] { "3021", "Worldline WL" });
            list_types.Rows.Add(new object[] { "3100", "Equens WL" });
            list_types.Rows.Add(new object[] { "3200", "Yourgift" });
            list_types.Rows.Add(new object[] { "3300", "Giftcard" });
            list_types.Rows.Add(new object[] { "3400", "Kadoz" });
            list_types.Rows.Add(new object[] { "3401", "RES" });

            foreach (DataRow iRw in list_types.Select("id is not null")) iRw["id_ushort"] = System.Convert.ToUInt16(iRw["id"].ToString(), 16);

            // When the version check returns blank, sub-product rows are added with their parent
            // brand's id_ushort and a ProductCode, both parsed as hex: 200901 gets 0x2009 and
            // ProductCode 1, and 2009201 gets ProductCode 0x201, which is 513. They share
            // id_ushort with their parent and come later, so a Select by id_ushort returns the
            // parent row first.
            if (string.IsNullOrWhiteSpace(General.CheckVersion2(new Version("10.10")))) { //à partir de 10.10i
                list_types.Columns.Add("ProductCode", typeof(ushort)); //(57136...)
                list_types.Rows.Add(new object[] { "200901", "Monizze LUNCH", System.Convert.ToUInt16("2009", 16), System.Convert.ToUInt16("01", 16) });
                list_types.Rows.Add(new object[] { "200902", "Monizze ECO", System.Convert.ToUInt16("2009", 16), System.Convert.ToUInt16("02", 16) });
                list_types.Rows.Add(new object[] { "200903", "Monizze CADEAU", System.Convert.ToUInt16("2009", 16), System.Convert.ToUInt16("03", 16) });
                list_types.Rows.Add(new object[] { "200904", "Monizze SPORT", System.Convert.ToUInt16("2009", 16), System.Convert.ToUInt16("04", 16) });
                list_types.Rows.Add(new object[] { "200905", "Monizze BOOK", System.Convert.ToUInt16("2009", 16), System.Convert.ToUInt16("05", 16) });
                list_types.Rows.Add(new object[] { "200906", "Monizze TRANSPORT", System.Convert.ToUInt16("2009", 16), System.Convert.ToUInt16("06", 16) });
                list_types.Rows.Add(new object[] { "200907", "Monizze CONSUMPTION", System.Convert.ToUInt16("2009", 16), System.Convert.ToUInt16("07", 16) });

                list_types.Rows.Add(new object[] { "2009201", "Monizze LUNCH LU", System.Convert.ToUInt16("2009", 16), System.Convert.ToUInt16("201", 16) });
                list_types.Rows.Add(new object[] { "2009203", "Monizze CADEAU LU", System.Convert.ToUInt16("2009", 16), System.Convert.ToUInt16("203", 16) });

                list_types.Rows.Add(new object[] { "300301", "Sodexo LUNCH", System.Convert.ToUInt16("3003", 16), System.Convert.ToUInt16("01", 16) });
                list_types.Rows.Add(new object[] { "300302", "Sodexo ECO", System.Convert.ToUInt16("3003", 16), System.Convert.ToUInt16("02", 16) });
                list_types.Rows.Add(new object[] { "300303", "Sodexo CADEAU", System.Convert.ToUInt16("3003", 16), System.Convert.ToUInt16("03", 16) });
                list_types.Rows.Add(new object[] { "300304", "Sodexo SPORT", System.Convert.ToUInt16("3003", 16), System.Convert.ToUInt16("04", 16) });
                list_types.Rows.Add(new object[] { "300305", "Sodexo BOOK", System.Convert.ToUInt16("3003", 16), System.Convert.ToUInt16("05", 16) });
                list_types.Rows.Add(new object[] { "300306", "Sodexo TRANSPORT", System.Convert.ToUInt16("3003", 16), System.Convert.ToUInt16("06", 16) });
                list_types.Rows.Add(new object[] { "300307", "Sodexo CONSUMPTION", System.Convert.ToUInt16("3003", 16), System.Convert.ToUInt16("07", 16) });

                list_types.Rows.Add(new object[] { "3003201", "Sodexo LUNCH LU", System.Convert.ToUInt16("3003", 16), System.Convert.ToUInt16("201", 16) });
                list_types.Rows.Add(new object[] { "3003203", "Sodexo CADEAU LU", System.Convert.ToUInt16("3003", 16), System.Convert.ToUInt16("203", 16) });

                list_types.Rows.Add(new object[] { "300401", "Edenred LUNCH", System.Convert.ToUInt16("3004", 16), System.Convert.ToUInt16("01", 16) });
                list_types.Rows.Add(new object[] { "300402", "Edenred ECO", System.Convert.ToUInt16("3004", 16), System.Convert.ToUInt16("02", 16) });
                list_types.Rows.Add(new object[] { "300403", "Edenred CADEAU", System.Convert.ToUInt16("3004", 16), System.Convert.ToUInt16("03", 16) });
                list_types.Rows.Add(new object[] { "300404", "Edenred SPORT", System.Convert.ToUInt16("3004", 16), System.Convert.ToUInt16("04", 16) });
                list_types.Rows.Add(new object[] { "300405", "Edenred BOOK", System.Convert.ToUInt16("3004", 16), System.Convert.ToUInt16("05", 16) });
                list_types.Rows.Add(new object[] { "300406", "Edenred TRANSPORT", System.Convert.ToUInt16("3004", 16), System.Convert.ToUInt16("06", 16) });
                list_types.Rows.Add(new object[] { "300407", "Edenred CONSUMPTION", System.Convert.ToUInt16("3004", 16), System.Convert.ToUInt16("07", 16) });

                list_types.Rows.Add(new object[] { "3004201", "Edenred LUNCH LU", System.Convert.ToUInt16("3004", 16), System.Convert.ToUInt16("201", 16) });
                list_types.Rows.Add(new object[] { "3004203", "Edenred CADEAU LU", System.Convert.ToUInt16("3004", 16), System.Convert.ToUInt16("203", 16) });
            }
            return list_types;
        }
        #endregion

        #region Mercator v9
        /// <summary>
        /// Lists table, column and definition triples to add: an unlimited text INGENICO column on
        /// PIEDS_V, which init requires, and a 35-character INGENICO column on PAIEM. The PAIEM
        /// column holds the brand Description that GetRetIsPaymentReady and
        /// ChangeTypePaiemAfterDebit compare against. The list is empty when the option is absent.
        /// </summary>
        public static List<string[]> PerformUpdateAnyTable() {
            List<string[]> ret = new List<string[]>();
            if (Globals.MercatorOptions.Contains("INGENICO")) {
                ret.Add(new String[] { "PIEDS_V", "INGENICO", "varchar(MAX) NOT NULL default ''" });
                ret.Add(new String[] { "PAIEM", "INGENICO", "char(35) NOT NULL default ''" });
            }
            return ret;
        }
        /// <summary>
        /// Per-POS defaults: no COM port, TCP port 0 and a serial settings string for
        /// Api.StringToComPortConfig. If both ports stay at these defaults, Init creates no
        /// terminal.
        /// </summary>
        public static Dictionary<string, string> AddParamPos() {
            Dictionary<string, string> dico = new Dictionary<string, string>();
            if (Globals.MercatorOptions.Contains("INGENICO")) {
                dico.Add("IGNCO_PCOM", "");
                dico.Add("IGNCO_PTCP", "0");
                dico.Add("IGNCO_CCOM", "115200/8/None/One/RequestToSend");
            }
            return dico;
        }
        public static string NomParams() {
            if (Globals.MercatorOptions.Contains("INGENICO")) return "PARAMINGENICO";
            return "";
        }
        /// <summary>
        /// Returns a SQL script that inserts each PARAMINGENICO option only when no row of that
        /// type exists, so running it again keeps edited values. Item 0 of each array is the
        /// default value, and items 1 to 4 are the labels in the insert's column order. The
        /// defaults are also added to Globals._params when the key is not there yet.
        /// </summary>
        public static string PerformUpdate() {
            StringBuilder sb = new StringBuilder();
            if (Globals.MercatorOptions.Contains("INGENICO")) {
                Dictionary<string, string[]> iOpts = new Dictionary<string, string[]>() {
                    { "IGNCO_STOP", new string[] { "Stop", "Confirmation paiement", "Betalingsbevestiging", "Payment confirmation", "Zahlungsbestätigung" } },
                    { "IGNCO_PRNT", new string[] { "TERMINAL", "Ticket : ECR ou TERMINAL", "Ticket: ECR of TERMINAL", "Ticket: ECR or TERMINAL", "Beleg: ECR oder TERMINAL" } },
                    { "IGNCO_WDTH", new string[] { "36", "Largeur papier", "Papier breedte", "Paper width", "Papierbreite" } },
                    { "IGNCO_KALV", new string[] { "-1", "Keep alive", "Keep alive", "Keep alive", "Keep alive" } }};
                foreach (var iKvp in iOpts) {
                    sb.AppendFormat("if not exists(select * from OPTIONS (NOLOCK) where (type='{0}') and (stem='PARAMINGENICO')) \r\n", iKvp.Key);
                    sb.AppendFormat("    insert into OPTIONS (type,valeur,stem,libelle_f,libelle_n,libelle_e,libelle_d) values ('{0}','{1}','PARAMINGENICO','{2}','{3}','{4}','{5}') \r\n", iKvp.Key, iKvp.Value[0], iKvp.Value[1], iKvp.Value[2], iKvp.Value[3], iKvp.Value[4]);
                    if (!Globals._params.ContainsKey(iKvp.Key)) Globals._params.Add(iKvp.Key, iKvp.Value[0]);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Supplies the type and value rows that Init receives as dt.
        /// </summary>
        public static string ReqSqlForInit() {
            StringBuilder sb = new StringBuilder();
            if (Globals.MercatorOptions.Contains("INGENICO"))
                sb.AppendLine("select type,valeur from OPTIONS (NOLOCK) where stem='PARAMINGENICO'");
            else
                sb.AppendLine("select 'no_ingenico' as no_ingenico"); //pour tjrs retourner qque chose
            return sb.ToString();
        }
        /// <summary>
        /// Creates the terminal if the version is at least 1040 and the option is present, and
        /// returns null when any condition fails. The option rows overwrite Globals._params by
        /// type. The POS must have all three IGNCO keys and either a COM port or a positive TCP
        /// port. With a COM port the TCP test is skipped, so _port stays 0. The hash is built here
        /// the same way the constructor checks it.
        /// </summary>
        public static PayTerm Init(DataTable dt) {
            if ((Globals._mercatorVersion >= 1040) && Globals.MercatorOptions.Contains("INGENICO")) {
                if (dt.Rows.Count == 0) dt = null;
                if (dt != null) foreach (DataRow dr in dt.Rows) { if (!Globals._params.ContainsKey(dr[0].ToString())) Globals._params.Add(dr[0].ToString(), ""); Globals._params[dr[0].ToString()] = dr[1].ToString(); }
                int _port = 0;
                if (Globals._paramPos.ContainsKey("IGNCO_PTCP") && Globals._paramPos.ContainsKey("IGNCO_PCOM") && Globals._paramPos.ContainsKey("IGNCO_CCOM") && ((Globals._paramPos["IGNCO_PCOM"] != "") || (int.TryParse(Globals._paramPos["IGNCO_PTCP"], out _port) && _port > 0))) {
                    string strPrnt = xFunctions.xLookupLocalString(dt, "type='IGNCO_PRNT'", "valeur");
                    string strWdth = xFunctions.xLookupLocalString(dt, "type='IGNCO_WDTH'", "valeur");
                    int intKalv = Api.ValSafeInt(xFunctions.xLookupLocalString(dt, "type='IGNCO_KALV'", "valeur"));
                    return new PayTermIngenico(Globals._paramPos["IGNCO_PCOM"], _port, Globals._paramPos["IGNCO_CCOM"], strPrnt, strWdth, intKalv, Api.Xsha1Internal(Globals._paramPos["IGNCO_PCOM"] + "IngeNic@" + _port.ToString() + "|" + DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo)));
                }
            }
            return null;
        }

        #endregion

        #region menus

        /// <summary>
        /// Adds the two tool entries. Last Transaction starts enabled only if the terminal is
        /// already connected, and OnEnabledChanged keeps it in step afterwards.
        /// </summary>
        public override void ToolsMenu(IMenuElement parentMenu) {
            parentMenu.Add(Api.Iif_langue(Api.ApiLangue, "Activity", "Activiteit", "Activité"), currentActivity_Click, true);
            menuLastTransaction = parentMenu.Add(Api.Iif_langue(Api.ApiLangue, "Last Transaction", "Laatste Transactie", "Dernière Transaction"), lastTransaction_Click, enabled);
        }

        /// <summary>
        /// Opens the activity form once and only brings it to the front on later clicks. On first
        /// open the buffered lines move into it in arrival order, after which SetStatusMessage
        /// writes to it directly.
        /// </summary>
        public void currentActivity_Click(object sender, EventArgs e) {
            if (this.activityForm != null) {
                this.activityForm.BringToFront();
            } else {
                this.activityForm = new ActivityForm(this);
                this.activityForm.Show(Globals.starterMainForm);
                this.activityForm.FormClosed += this.ActivityForm_FormClosed;

                string msg = String.Empty;
                while (this.bufferedMessages.TryDequeue(out msg)) {
                    this.activityForm.AddMessage(msg);
                }
            }
        }

        /// <summary>
        /// Clearing the field sends later lines back to the buffer and lets the next click create a
        /// new form.
        /// </summary>
        private void ActivityForm_FormClosed(object sender, FormClosedEventArgs e) {
            this.activityForm.FormClosed -= this.ActivityForm_FormClosed;
            this.activityForm = null;
        }

        /// <summary>
        /// Asks the terminal for its last transaction with no payment form open, so
        /// HandleLastTransactionStatusResponse takes its summary path. The menu stays disabled
        /// until that handler's callback enables it again.
        /// </summary>
        public void lastTransaction_Click(object sender, EventArgs e) {
            if (!enabled) return;
            if (menuLastTransaction != null) menuLastTransaction.Enabled = false;
            SetStatusMessage("Requesting last transaction information...");
            TlvMessageEcr request = CreateMessage(MessageType.LastTransactionStatusRequest);
            try {
                mConnectionHandler.SendMessage(request);
                ConnectionHandler.WriteToFile(request, "LastTransactionStatusRequest.msg");
            } catch (Exception ex) {
                SetStatusMessage(string.Format("Error sending last transaction status request: {0}", ex.Message));
            }
        }
        #endregion
    }
}
