/*
 * Manages one client connection to a server that exchanges XML messages over a socket, and keeps a
 * connection and transaction status in m_status. A caller opens the link with SetupConnection,
 * builds a request with PrepareOutgoingMessage, the SetMessageAttribute overloads, WriteProperty
 * and AddExtraXml, sends it with SendOutgoingMessage, and then blocks in WaitComplete. Replies
 * arrive through OnReceiveData and are queued. NotifyStateChange drains the queue into the virtual
 * ProcessIncomingMessage, which subclasses override to read attributes, call SetState and store
 * receipts, applications or devices. Status, error and completion events fire directly or go
 * through ISynchronizeInvoke.BeginInvoke, depending on bits in m_EFT_ME_Events. Device messages
 * are handed to a background thread through an AutoResetEvent.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Collections;
using System.Threading;
using System.Collections.Generic;

using pelrorix;
using PelnoVik;
using System.Security.Policy;
using Microsoft.Win32.SafeHandles;
using Ionic.Zip;
using System.Diagnostics;

namespace pelrorix
{
    /// <summary>
    /// Subclasses supply DoConnect and ProcessIncomingMessage; everything else here is shared
    /// plumbing, and OnReceiveData and OnSocketEvent are the callbacks the SocketHandler drives.
    /// </summary>
    public class DriverBase : DriverConstants, DriverEventsInterface, SocketHandlerClient
    {
        const Int32	EFT_EVENT_SINKS_MAX	 		= 1;
        /// <summary>
        /// Used as a millisecond timeout with WaitOne and in WaitComplete's deadline arithmetic, so
        /// 720000 is twelve minutes.
        /// </summary>
        const Int32	EFT_DEFAULT_SERVER_TIMEOUT 	= 720000;

        /// <summary>
        /// Holds one of the EFT_STATUS_* values; socket callbacks change it while the caller's
        /// thread polls it in the wait loops.
        /// </summary>
        public Int32	    m_status;
        /// <summary>
        /// Zero means synchronous. Any other value makes SetState raise OnCommandComplete and makes
        /// SetupConnection set m_timeout to 0.
        /// </summary>
        public Int32	    m_async; 
        public Int32 	    m_timeout; 
        public Int32 	    m_exceptionCode;
        /// <summary>
        /// Incremented whenever SetDeviceEventFlag or SetDeviceMsgFlag sees
        /// EFT_EVENT_CARD_RETAINED; nothing shown here resets it.
        /// </summary>
        public Int32		m_cardsRetained;
        /// <summary>
        /// Compared against the EFT_OPERATION_* strings in SetState to decide which numeric code
        /// goes into m_completedCommand.
        /// </summary>
        public String 	    m_operation; 
        public String	    m_receiptText; 
        public String 	    m_receiptMerchantText; 
        public String	    m_exceptionMessage; 
        public String	    m_id; 
        public String       m_language; 
        public String	    m_driverAddress; 
        /// <summary>
        /// Code of the operation that finished asynchronously, chosen in SetState; WaitComplete
        /// resets it to 0 on entry, along with the device event and message flags.
        /// </summary>
        public Int32	    m_completedCommand; 
        public Int32	    m_completedDeviceEvent; 
        public Int32	    m_deviceEventCode;
        public String	    m_deviceApplicationKey; 
        public Int32	    m_completedDeviceMsg; 
        public Int32	    m_deviceMsgCode;
        public String	    m_deviceMsg; 
        /// <summary>
        /// Raw XML text that AddExtraXml parses and appends to the request when it is not empty;
        /// WriteProperty clears it when it starts a structured ExtraXml element.
        /// </summary>
        public String	    m_extraXmlNode; 
        public String	    m_currency; 
        public Int32	    m_brandId; 
        
        /// <summary>
        /// Created lazily by SetupConnection and released and nulled by CloseConnection, so a later
        /// SetupConnection builds a new one.
        /// </summary>
        SocketHandler		m_socketHandler;
        /// <summary>
        /// Set by NotifyStateChange after each reply or socket event. Because it auto-resets, one
        /// Set releases exactly one WaitOne.
        /// </summary>
        AutoResetEvent		m_signal;
        /// <summary>
        /// Waited on for at most one second by WaitForStateChangeConnect when another thread
        /// already sits in WaitForStateChange.
        /// </summary>
        AutoResetEvent		m_signalConnect;
        /// <summary>
        /// Wakes the device message thread. Dispose also sets it so the thread can observe
        /// cancellation.
        /// </summary>
        AutoResetEvent		m_signalDeviceMsg;
        /// <summary>
        /// 1 while some caller is blocked in WaitForStateChange. WaitForStateChangeConnect reads it
        /// so that two waiters do not compete for m_signal.
        /// </summary>
        int					m_WaitingForSignal; 

        /// <summary>
        /// Request under construction; PrepareOutgoingMessage replaces it each time.
        /// </summary>
        XmlDocument 	    m_outputDoc; 
        /// <summary>
        /// Last parsed reply and its root element. ReadInput nulls both on a parse failure, and
        /// MatchMessage and the Save methods check for that.
        /// </summary>
        XmlDocument 	    m_inputDoc; 
        /// <summary>
        /// Separate document that holds the ExtraXml element WriteProperty fills. AddExtraXml
        /// imports it into the request and drops the reference.
        /// </summary>
        XmlDocument         m_extraXmlDoc; 
        XmlElement 		    m_input; 
        XmlElement		    m_receipt; 
        XmlElement 		    m_output; 
        /// <summary>
        /// Application and device lists persist across replies in their own documents, so reply
        /// nodes must be imported before they are inserted.
        /// </summary>
        XmlElement 		    m_applications; 
        XmlElement 		    m_devices; 
        XmlElement          m_extraXml; 
        XmlElement          m_extraXmlRPT; 
        XmlElement          m_extraXmlPDC; 

        /// <summary>
        /// Synchronized because OnReceiveData enqueues from the socket side while ProcessInputQueue
        /// dequeues.
        /// </summary>
        Queue               m_inputQueue; 
        /// <summary>
        /// Target for BeginInvoke, used only for events whose bit is set in m_EFT_ME_Events.
        /// </summary>
        ISynchronizeInvoke  m_parent; 
        int                 m_EFT_ME_Events; 

        public event OnStatusChangeDelegate OnStatusChangeEvent; 
	    public event OnErrorDelegate 		OnErrorEvent; 
	    public event OnCommandCompleteDelegate OnCommandCompleteEvent; 
	    public event OnDeviceEventDelegate 	OnDeviceEventEvent; 
	    public event OnDeviceMsgDelegate 	OnDeviceMsgEvent; 

        /// <summary>
        /// Runs OnDeviceMsgThreadProc for the lifetime of the object and stops when
        /// cancellationTokenSource is cancelled.
        /// </summary>
        Thread                              m_OnDeviceMsgThread;
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();


        public DriverBase() : base()
        {
            m_status			= EFT_STATUS_IDLE;  
            m_async				= 0;
            m_cardsRetained		= 0;
            m_timeout			= EFT_DEFAULT_SERVER_TIMEOUT;
            m_parent            = null;

            // Logging is initialised first, because the device thread and later calls test
            // DebugPrinter.enableClientLog.
            DebugPrinter.Init();
            m_OnDeviceMsgThread = new Thread(OnDeviceMsgThreadProc);
            // A background thread does not keep the process alive if Dispose is never called.
            m_OnDeviceMsgThread.IsBackground = true;
            

            // Any failure here is swallowed, which would leave the signals and the queue null.
            try
            {
                m_signal            = new AutoResetEvent(false);
                m_signalConnect     = new AutoResetEvent(false);
                m_signalDeviceMsg   = new AutoResetEvent(false);
                m_inputQueue        = Queue.Synchronized(new Queue());

            }
            catch
            {
                
            }
            // Started only after m_signalDeviceMsg exists, because the thread procedure
            // immediately waits on it.
            m_OnDeviceMsgThread.Start();

        }


        ~DriverBase()
        {
            // The finalizer runs the same teardown as an explicit Dispose.
            Dispose();
        }

        public void  Dispose()
        {
            if (m_OnDeviceMsgThread != null)
            {
                // Cancellation is requested before the event is set, so the woken loop sees the
                // request and returns instead of invoking the handler.
                cancellationTokenSource.Cancel(); // Request cancellation
                try
                {
                    // The thread disposes this event itself on exit, so a Set that comes too late
                    // throws ObjectDisposedException and is ignored.
                    m_signalDeviceMsg.Set();          // Unblock WaitOne so the thread can exit
                }
                catch (ObjectDisposedException)
                {
                }
                // Nulling the field makes a second Dispose skip the thread shutdown;
                // CloseConnection below already tolerates repeat calls.
                m_OnDeviceMsgThread = null;
            }
            CloseConnection();
            if (DebugPrinter.enableClientLog)
                DebugPrinter.Dispose();


        }

        /// <summary>
        /// Each EFT_ME_EV_* bit in the mask routes the matching event through parent.BeginInvoke. A
        /// parent is therefore needed before any flagged event fires, and a mask of 0 raises every
        /// event on the calling thread.
        /// </summary>
        public void	SetEventsMarshaled(ISynchronizeInvoke parent, Int32 EFT_ME_Events)
        {
            m_parent = parent;
            m_EFT_ME_Events = EFT_ME_Events;
        }

        /// <summary>
        /// Stores the new status, raises OnStatusChange only when the value actually differs, and
        /// reports completion of an asynchronous command. Example: m_status is TRANSACTION_WAIT,
        /// newStatus is CONNECTED, m_async is 1 and m_operation matches
        /// EFT_OPERATION_TRANSACTION_START. The status event fires, m_completedCommand becomes 3,
        /// and OnCommandComplete receives m_exceptionCode.
        /// </summary>
        public void SetState(Int32 newStatus)
        {
            Boolean changed;
            Boolean completed = false;

            // Completion applies only when leaving TRANSACTION_WAIT or WAIT_SECONDARY_RESULTS for
            // IDLE, CONNECTED, ERROR or WAIT_SECONDARY_RESULTS. WAIT_SECONDARY_RESULTS to itself
            // also counts, even though no status change event follows.
            switch(m_status)
            {
				case EFT_STATUS_TRANSACTION_WAIT:
				case EFT_STATUS_WAIT_SECONDARY_RESULTS:
					switch( newStatus)
					{
						case EFT_STATUS_IDLE:
						case EFT_STATUS_CONNECTED:
						case EFT_STATUS_ERROR:
						case EFT_STATUS_WAIT_SECONDARY_RESULTS:
							completed = true;
							break;
					}
					break;
			}

			// The comparison must happen before the assignment, otherwise every change would look
			// like no change.
			changed = (m_status != newStatus);
            m_status = newStatus;
            if(changed) OnStatusChange(m_status);

            if(completed && m_async != 0)
            {
				// The first operation that matches wins, and an operation not listed produces 0.
				if(MatchOperation(EFT_OPERATION_TRANSACTION_START)) 
					m_completedCommand = 3;
				else if(MatchOperation(EFT_OPERATION_TRANSACTION_FINISH)) 
					m_completedCommand = 4;
				else if(MatchOperation(EFT_OPERATION_TRANSACTION_P_COMMIT_REQUEST)) 
					m_completedCommand = 5;
				else if(MatchOperation(EFT_OPERATION_OPEN_REQUEST)) 
					m_completedCommand = 1;
				else if(MatchOperation(EFT_OPERATION_CLOSE_REQUEST)) 
					m_completedCommand = 2;
				else if(MatchOperation(EFT_OPERATION_PRINT_REQUEST)) 
					m_completedCommand = 12;
				else if(MatchOperation(EFT_OPERATION_QUERY_STATUS)) 
					m_completedCommand = 6;
				else if(MatchOperation(EFT_OPERATION_BALANCE_REQUEST)) 
					m_completedCommand = 7;
				else if(MatchOperation(EFT_OPERATION_DEVICE_CONTROL_REQUEST)) 
					m_completedCommand = 8;
				else if(MatchOperation(EFT_OPERATION_DEVICE_ACCESS_REQUEST)) 
					m_completedCommand = 11;
				else if(MatchOperation(EFT_OPERATION_ICC_CONTROL_REQUEST )) 
					m_completedCommand = 9;
				else if(MatchOperation(EFT_OPERATION_VALIDATION_REQUEST  )) 
					m_completedCommand = 10;
				else 
					m_completedCommand = 0;

				if(DebugPrinter.enableClientLog) DebugPrinter.Print(DebugPrinter.Warning,"Event OnCommandComplete: {0}  error {1}", m_operation, m_exceptionCode);
				// Passes the error code recorded for this operation, which is 0 when
				// PrepareOutgoingMessage reset it and nothing has failed since.
				OnCommandComplete(m_exceptionCode);
            }
        }


        /// <summary>
        /// Blocks until m_signal is set or timeout milliseconds pass, and returns the same way in
        /// both cases; callers must recheck m_status to learn which happened.
        /// </summary>
        void WaitForStateChange(Int32 timeout)
        {
            try
            {

                // Flags the wait so WaitForStateChangeConnect knows m_signal already has a
                // consumer.
                m_WaitingForSignal = 1;
                m_signal.WaitOne(timeout, false);

            }
            catch
            {
                
            }
            m_WaitingForSignal = 0;
            if(DebugPrinter.enableClientLog) DebugPrinter.Print(DebugPrinter.Debug,"WaitForStateChange finished");
        }

        /// <summary>
        /// Waits for the socket to connect after SetupConnection created the handler.
        /// </summary>
        void WaitForStateChangeConnect()
        {
            if(m_WaitingForSignal == 0)
            {
    			// Polls in 500 ms slices until the socket callback moves the status out of
    			// SETTINGUP. There is no overall deadline here.
    			while( m_status == EFT_STATUS_SETTINGUP)
				    WaitForStateChange(500);
            }
            else
            {
                try
                {
                    // Another thread owns m_signal, so this waits on a separate event for at most
                    // one second.
                    m_signalConnect.WaitOne(1000, false);
                }
                catch
                {
                    
                }
            }
        }

        /// <summary>
        /// Draining the queue first means m_status already reflects every queued reply by the time
        /// a waiter wakes.
        /// </summary>
        void NotifyStateChange()
        {
            ProcessInputQueue();
            m_signal.Set();
        }

        /// <summary>
        /// Hook that runs once the socket reports CONNECTED; the base version does nothing.
        /// </summary>
        protected virtual void DoConnect()
        {
        }

        /// <summary>
        /// Returns 0 on success, or when the driver is already past setup. If the socket closes
        /// during setup, it returns EFT_E_CLIENT_NO_CONNECT after recording the error text.
        /// </summary>
        public Int32 SetupConnection()
        {
            // Only an idle driver starts a new setup. A driver that is connected or busy returns 0
            // at the next check without touching the socket.
            if(m_status == EFT_STATUS_IDLE) 
                m_status = EFT_STATUS_SETTINGUP;

            if(m_status != EFT_STATUS_SETTINGUP) 
                return 0;

            // The handler receives this object as its client and connects to m_driverAddress; its
            // OnSocketEvent callback moves m_status to CONNECTED or IDLE.
            if(m_socketHandler == null) 
                m_socketHandler = new SocketHandler(this, m_driverAddress);

            if(m_status == EFT_STATUS_SETTINGUP)
                WaitForStateChangeConnect();

            // Synchronous drivers wait up to the default limit. Asynchronous ones use 0 because
            // completion is reported through events.
            m_timeout = (m_async == 0) ? EFT_DEFAULT_SERVER_TIMEOUT : 0;

            // IDLE here means OnSocketEvent saw FD_CLOSE instead of FD_OPEN during setup.
            if(m_status == EFT_STATUS_IDLE)
            {
				CloseConnection();
				return SetException(EFT_E_CLIENT_NO_CONNECT);
            }

			if(m_status == EFT_STATUS_CONNECTED) 
				DoConnect(); 
					
			return 0;
        }

        /// <summary>
        /// Can be called repeatedly, because the null check makes each call after the first do
        /// nothing but flush logs.
        /// </summary>
        protected void CloseConnection()
        {
            if(m_socketHandler != null) 
            {
                m_socketHandler.Disconnect();
			    m_socketHandler.Dispose();
                m_socketHandler = null;
            }
            if(DebugPrinter.enableClientLog) DebugPrinter.FlushLogs();
        }


        /// <summary>
        /// Records the code and its localized text together, and returns the code so callers can
        /// write return SetException(x).
        /// </summary>
        public Int32 SetException(Int32 code)
        {
            m_exceptionCode = code;
            m_exceptionMessage = ErrorText(code);
            return code;
        }

		/// <summary>
		/// Replaces each "&amp;#" with three decimal digits by that character and skips the entity.
		/// Example "x&amp;#233;y": at i=1 it reads "233", appends 'é', and i+=5 plus the loop's i++
		/// lands on 'y', consuming "&amp;#233;" and giving "xéy". Entities must have exactly three
		/// digits.
		/// </summary>
		String ConvText(String name)
		{
			String res = "";
			Int32 i;
			for(i = 0; i < name.Length; i++)
			{
				if(name[i] == '&' && name[i+1] == '#')
				{
					Int32 c = Convert.ToInt32(name.Substring(i+2, 3));
					res += Convert.ToChar(c);
					i += 5;
				}
				else res += name[i];
			}

			return res;
		}

        /// <summary>
        /// Picks the text table from m_language; null or any unlisted code, including "en", falls
        /// back to English. The returned text then passes through ConvText.
        /// </summary>
        public String ErrorText(Int32 exceptionCode)
        {
			Int32 lang;

            if (m_language == "fr")
				lang = EFT_E_LANG_FR;
			else if (m_language == "it")
				lang = EFT_E_LANG_IT;
			else if (m_language == "de")
				lang = EFT_E_LANG_DE;
			else if (m_language == "pl")
				lang = EFT_E_LANG_PL;
			else if (m_language == "hu")
				lang = EFT_E_LANG_HU;
			else if (m_language == "sl")
				lang = EFT_E_LANG_SL;
			else if (m_language == "hr")
				lang = EFT_E_LANG_HR;
			else if (m_language == "cs")
				lang = EFT_E_LANG_CS;
			else if (m_language == "sk")
				lang = EFT_E_LANG_SK;
				else if (m_language == "ro")
				lang = EFT_E_LANG_RO;
				else if (m_language == "bg")
				lang = EFT_E_LANG_BG;
			else if (m_language == "sp")
				lang = EFT_E_LANG_SP;
            else 
                lang = EFT_E_LANG_EN;

			return ConvText(ExceptionCodes.ErrorText(exceptionCode, lang));
        }

        //----------------------------------------------------------------
        public void	PrepareOutgoingMessage(String operation)
        {
            // Each request starts in a fresh document whose root element is named after the
            // operation, and the previous error code is cleared.
            m_outputDoc = new XmlDocument();
            m_output = m_outputDoc.CreateElement(operation);
            m_outputDoc.AppendChild(m_output);
            m_exceptionCode = 0;
        }

        public void	SetMessageAttribute(String name, String val)
        {
            // Requires PrepareOutgoingMessage to have run first, because m_output is the current
            // root element.
            m_output.SetAttribute(name, val);
        }

        public void SetMessageAttributeEncrypt(String name, String val)
        {
            CipherDES desCipher = new CipherDES();
            // The value is stored after passing through CipherDES.DESEncrypt, and
            // GetMessageAttributeEncrypt applies the matching DESDecrypt on the reading side.
            m_output.SetAttribute(name, desCipher.DESEncrypt( val));
        }

        public void	SetMessageAttribute(String name, Int32 val)
        {
            // XmlConvert writes integers without culture formatting.
            m_output.SetAttribute(name, XmlConvert.ToString(val));
        }

        public void SetMessageAttribute(String name, Boolean val)
        {
            // Booleans travel as "1" or "0", which GetMessageAttributeBoolean reads back as
            // nonzero or zero.
            m_output.SetAttribute(name, val == true ? "1" : "0");
        }

        //----------------------------------------------------------------
        public Int32 SendOutgoingMessage()
        {
            try
            { 
               // InnerXml serializes the whole request. A null handler or a send failure throws,
               // and the catch turns that into EFT_E_CLIENT_SOCKET_CLOSED.
               m_socketHandler.SendData(m_outputDoc.InnerXml);
            }
            catch(Exception ex )
            {
                if(DebugPrinter.enableClientLog) DebugPrinter.Print(DebugPrinter.Error,"SendOutgoingMessage error:" + ex.Message);
                return EFT_E_CLIENT_SOCKET_CLOSED;
            }

            return 0;
        }

        //----------------------------------------------------------------
        public void OnReceiveData(String input  )
        {
            // The raw text is queued and not parsed here; NotifyStateChange below drains the queue
            // on this same call.
            m_inputQueue.Enqueue(input); 
			if(DebugPrinter.enableClientLog) DebugPrinter.Print(DebugPrinter.Debug,"OnReceiveData message enqueued:" + input); 

            NotifyStateChange();
        }

		void ProcessInputQueue()
		{
            // Loops until empty, so messages that arrive together are all processed, in arrival
            // order.
            while ( m_inputQueue.Count > 0)
                ReadInput((String)m_inputQueue.Dequeue());
		}

        /// <summary>
        /// Parses one reply and hands it to ProcessIncomingMessage. Malformed XML, or an exception
        /// from the subclass handler, is logged and dropped.
        /// </summary>
        void ReadInput(String input)
        {
            try
            {
                m_inputDoc = new XmlDocument();

                m_inputDoc.LoadXml(input);
                m_input = m_inputDoc.DocumentElement;

			    if(DebugPrinter.enableClientLog) DebugPrinter.Print(DebugPrinter.Debug,"ReadInput: ProcessIncomingMessage calling, status: {0}", m_status); 
                ProcessIncomingMessage();
			    if(DebugPrinter.enableClientLog) DebugPrinter.Print(DebugPrinter.Debug,"ReadInput: ProcessIncomingMessage successfull, status: {0}", m_status); 
            }
            catch(Exception ex )
            {
                // Clearing both fields makes MatchMessage false and makes the Save methods return
                // early instead of using a stale reply.
                m_input = null;
                m_inputDoc = null;
                if(DebugPrinter.enableClientLog) DebugPrinter.Print(DebugPrinter.Error,"ReadInput error:" + ex.Message);
            }
        }

        /// <summary>
        /// Subclasses inspect m_input here through MatchMessage and the attribute getters.
        /// </summary>
        public virtual void ProcessIncomingMessage()
        {
        }

        public Boolean MatchMessage(String name)
        {
            // m_inputDoc is checked first because m_input is stale or null after a failed parse.
            return m_inputDoc != null && m_input.Name == name;
        }

        public Boolean MatchOperation(String operation)
        {
            return m_operation == operation;
        }

        public String GetMessageAttributeString(String name)
        {
            try
            {
                // A missing attribute or an absent message both give "".
                return m_input.Attributes[name]?.Value ?? "";
            }
            catch
            {
                return "";
            }
        }

        public String GetMessageAttributeEncrypt(String name)
        {
            try
            {
                CipherDES desCipher = new CipherDES();
                // A missing attribute decrypts "", and any decryption failure also gives "".
                return desCipher.DESDecrypt( m_input.Attributes[name]?.Value ?? "");
            }
            catch
            {
                return "";
            }
        }

        public Int32 GetMessageAttributeInteger(String name)
        {
            try
            {
                // A missing attribute defaults to "0"; non-numeric text throws and is also mapped
                // to 0, so 0 cannot be told apart from an error.
                return int.Parse(m_input.Attributes[name]?.Value ?? "0");
            }
            catch
            {
                return 0;
            }
        }

        public Boolean GetMessageAttributeBoolean(String name)
        {
            try
            {
                // Any nonzero integer is true, so "2" and "-1" both read as true, and non-numeric
                // text reads as false.
                return int.Parse(m_input.Attributes[name]?.Value ?? "0") != 0;
            }
            catch
            {
                return false;
            }
        }

        //----------------------------------------------------------------

        public void SetDeviceEventFlag()
        {
            // Records that a device event arrived, counts retained cards, and for a card read
            // takes a brand number from the application key.
            m_completedDeviceEvent = 1;
            if (m_deviceEventCode == EFT_EVENT_CARD_RETAINED)
                m_cardsRetained++;

            if (m_deviceEventCode == EFT_EVENT_CARD_READ)
            {
                m_brandId = 0;
                // The key must have at least three characters and start with 'B'. Example "B12;x":
                // Substring(1) is "12;x", the first ';' piece is "12", and m_brandId becomes 12.
                // "B7" is too short and leaves 0, and "Bxy" fails to parse and also gives 0.
                if (m_deviceApplicationKey.Length > 2)
                {
                    if (m_deviceApplicationKey[0] == 'B')
                    {
                        try
                        {
                            String tmpStr = m_deviceApplicationKey.Substring(1);
                            m_brandId = int.Parse(tmpStr.Split(';')[0]);
                        }
                        catch
                        {
                            m_brandId = 0;
                        }
                    }
                }
            }
        }

        public void SetDeviceMsgFlag()
        {
            m_completedDeviceMsg = 1;
            // This tests m_deviceEventCode, the event code field, and not m_deviceMsgCode.
            if (m_deviceEventCode == EFT_EVENT_CARD_RETAINED)
                m_cardsRetained++;
        }

        //----------------------------------------------------------------
		// PAR TABLE
		public String 	PARTerminalID       { get => ReadProperty(EFT_TABLE_PAR, 0); set => WriteProperty(EFT_TABLE_PAR, 0, value); }
		/// <summary>
		/// PAR getters read attributes of PARRequest in the saved receipt, while setters add
		/// attributes to the pending ExtraXml element.
		/// </summary>
		public String 	PARECRId            { get => ReadProperty(EFT_TABLE_PAR, 1); set => WriteProperty(EFT_TABLE_PAR, 1, value); }
		public String 	PARRefNum           { get => ReadProperty(EFT_TABLE_PAR, 2); set => WriteProperty(EFT_TABLE_PAR, 2, value); }
		/// <summary>
		/// TryParse maps an empty or non-numeric value to 0.
		/// </summary>
		public Int32  	PARAmount           { get => int.TryParse(ReadProperty(EFT_TABLE_PAR, 3), out int v) ? v : 0; set => WriteProperty(EFT_TABLE_PAR, 3, value.ToString()); }
		public String 	PARCurrC            { get => ReadProperty(EFT_TABLE_PAR, 4); set => WriteProperty(EFT_TABLE_PAR, 4, value); }
		public Int32  	PARCurrE            { get => int.TryParse(ReadProperty(EFT_TABLE_PAR, 5), out int v) ? v : 0; set => WriteProperty(EFT_TABLE_PAR, 5, value.ToString()); }
		public String 	PARActor            { get => ReadProperty(EFT_TABLE_PAR, 6); set => WriteProperty(EFT_TABLE_PAR, 6, value); }
		public String 	PARActorPwd         { get => ReadProperty(EFT_TABLE_PAR, 7); set => WriteProperty(EFT_TABLE_PAR, 7, value); }
		/// <summary>
		/// Write-only; it becomes the PARCPMethod attribute of ExtraXml.
		/// </summary>
		public Int32  	PARCPMethod         { set =>	WriteProperty(EFT_TABLE_PAR, 8, value.ToString()); }
		// IFSF TABLE
		public String 	IFSFText            { set =>	WriteProperty(EFT_TABLE_IFSF, 0, value); }
		/// <summary>
		/// All IFSF properties are write-only attributes on ExtraXml, and they reach the server
		/// only after AddExtraXml.
		/// </summary>
		public Int32  	IFSFResource        { set =>	WriteProperty(EFT_TABLE_IFSF, 1, value.ToString()); }
		public Int32  	IFSFTimeout         { set =>	WriteProperty(EFT_TABLE_IFSF, 2, value.ToString()); }
		public Int32  	IFSFInputCharsMin   { set =>	WriteProperty(EFT_TABLE_IFSF, 3, value.ToString()); }
		public Int32  	IFSFInputCharsMax   { set =>	WriteProperty(EFT_TABLE_IFSF, 4, value.ToString()); }
		public Int32  	IFSFContextId       { set =>	WriteProperty(EFT_TABLE_IFSF, 5, value.ToString()); }
        /// <summary>
        /// The indices for SuccessIndicator (7) and LastTry (6) run in the reverse order of the
        /// declarations.
        /// </summary>
        public Int32    IFSFSuccessIndicator { set => WriteProperty(EFT_TABLE_IFSF, 7, value.ToString()); }
        public Int32    IFSFLastTry          { set => WriteProperty(EFT_TABLE_IFSF, 6, value.ToString()); }
		// DATAWIN TABLE
		public Int32  	DvErrCode           { get => int.TryParse(ReadProperty(EFT_TABLE_DATAWIN, 0), out int v) ? v : 0; }
		/// <summary>
		/// DATAWIN values are read-only and come from the DevCmdRes node inside the saved receipt.
		/// </summary>
		public String 	DvPPSer             { get => ReadProperty(EFT_TABLE_DATAWIN, 1); }
		public String 	DvPPProd            { get => ReadProperty(EFT_TABLE_DATAWIN, 2); }
		public String 	DvRfsVers           { get => ReadProperty(EFT_TABLE_DATAWIN, 3); }
		public String 	DvMcrSer            { get => ReadProperty(EFT_TABLE_DATAWIN, 4); }
		public String 	DvMcrProd           { get => ReadProperty(EFT_TABLE_DATAWIN, 5); }
		public String 	DvMcrSW             { get => ReadProperty(EFT_TABLE_DATAWIN, 6); }
		public Int32  	DvMcrRdCyc          { get => int.TryParse(ReadProperty(EFT_TABLE_DATAWIN, 7), out int v) ? v : 0; }
		public Int32  	DvPPKeyOKCnt        { get => int.TryParse(ReadProperty(EFT_TABLE_DATAWIN, 8), out int v) ? v : 0; }
		// RPT TABLE
		public Int32  	RPTAcctDept         { set =>	WriteProperty(EFT_TABLE_RPT, 0, value.ToString()); }
		/// <summary>
		/// Each RPT setter appends a new child element, so setting the same property twice adds two
		/// elements.
		/// </summary>
		public Int32  	RPTAcctPrd          { set =>	WriteProperty(EFT_TABLE_RPT, 1, value.ToString()); }
		public String   RPTDevType          { set =>	WriteProperty(EFT_TABLE_RPT, 2, value); }
		public Int32  	RPTKTUCde           { set =>	WriteProperty(EFT_TABLE_RPT, 3, value.ToString()); }
		public Int32  	RPTStatCde          { set =>	WriteProperty(EFT_TABLE_RPT, 4, value.ToString()); }
		public Int32  	RPTWSNo             { set =>	WriteProperty(EFT_TABLE_RPT, 5, value.ToString()); }

        //----------------------------------------------------------------
        public Int32 WaitComplete(Int32 timeoutin)
        {
			Int32 timeout;
	        Int64 currTime;
	        
            // The flags are cleared so that after this call they show only what happened during
            // this wait.
            m_completedCommand = 0;
            m_completedDeviceEvent = 0;
            m_completedDeviceMsg = 0;

		    // Any negative timeout, not only -1, falls back to the default limit.
		    timeout = (timeoutin >= 0) ? timeoutin : EFT_DEFAULT_SERVER_TIMEOUT;
	        if(DebugPrinter.enableClientLog) DebugPrinter.Print(DebugPrinter.Debug,"WaitComplete entered:  status: {0} , timeout: {1}", m_status, timeout); 
			// The first switch handles the cases that return early; the others fall through to the
			// timed loop and the final mapping.
			switch(m_status)
			{
				case EFT_STATUS_IDLE:
				case EFT_STATUS_CONNECTED:
				case EFT_STATUS_WAIT_SECONDARY_RESULTS:

					switch (timeoutin)
					{
						// A timeout of exactly 1 in these states returns 0 immediately without
						// waiting.
						case 1:
							return 0;

						// -1 waits once for a signal or the default limit. An ERROR status is
						// reset to CONNECTED and returns the stored code, and IDLE reports a
						// closed socket.
						case -1:
                            WaitForStateChange(timeout);
                            if (m_status == EFT_STATUS_ERROR)
							{
								SetState(EFT_STATUS_CONNECTED);
								return m_exceptionCode;
							}
							else if (m_status==EFT_STATUS_IDLE)
								return EFT_E_CLIENT_SOCKET_CLOSED;

							return 0;

						// Other timeouts return at once when connected. IDLE and
						// WAIT_SECONDARY_RESULTS continue to the timed loop and final mapping.
						default: // wait with timeout
							if (m_status == EFT_STATUS_CONNECTED)
								return 0;
							break;
					}
					break;
				case EFT_STATUS_TRANSACTION_WAIT:
					// With -1 during a transaction it keeps waiting in default-length slices until
					// the status leaves TRANSACTION_WAIT, with no overall deadline.
					if(timeoutin == -1)
					{
						while(m_status == EFT_STATUS_TRANSACTION_WAIT)
							WaitForStateChange(timeout);
						if(m_status == EFT_STATUS_ERROR)
						{
							SetState(EFT_STATUS_CONNECTED);
							return m_exceptionCode;
						}
						else if(m_status==EFT_STATUS_IDLE)
							return EFT_E_CLIENT_SOCKET_CLOSED;

						return 0;
					}
					break;
			}
	        
	        // Timed wait. Example: timeout 5000 with status TRANSACTION_WAIT at t=0, and a reply
	        // at t=1200 sets CONNECTED and signals. The next pass hits default, waiting stops, and
	        // the final switch returns 0. Without a reply the loop ends at t>=5000 and returns
	        // EFT_E_TIMEOUT.
	        if ((Int32)timeout > 0)
	        {
		        // DateTime.Now ticks divided by TicksPerMillisecond give a millisecond clock; it
		        // follows the wall clock, so clock adjustments shift the deadline.
		        currTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
		        Int64 timeoutLimit = currTime + (Int32)timeout;
		        Boolean waiting = true;

		        for(; waiting && currTime < timeoutLimit; currTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond)
		        {
			        switch (m_status)
			        {
				        case EFT_STATUS_IDLE:
					        // Unlike the final mapping, a close seen inside the loop also
					        // overwrites the recorded error with EFT_E_CLIENT_SOCKET_CLOSED.
					        return SetException(EFT_E_CLIENT_SOCKET_CLOSED);

				        case EFT_STATUS_TRANSACTION_WAIT:
					        // Only the time left is passed on, so the total wait stays within
					        // timeout.
					        WaitForStateChange((Int32)(timeoutLimit - currTime));
					        break;

				        default:
					        waiting = false;
					        break;
			        }
		        }
	        }
	        
	        switch (m_status)
	        {
				// IDLE here returns whatever code was last recorded, which may be 0.
				case EFT_STATUS_IDLE:
					return m_exceptionCode;

				case EFT_STATUS_SETTINGUP:
				case EFT_STATUS_TRANSACTION_WAIT:
					return EFT_E_TIMEOUT;

				case EFT_STATUS_CONNECTED:
				case EFT_STATUS_WAIT_SECONDARY_RESULTS:
					return 0;

				// The driver goes back to CONNECTED so the next command can run, and the stored
				// error is returned once.
				case EFT_STATUS_ERROR:
					SetState(EFT_STATUS_CONNECTED);
					return m_exceptionCode;
			}

	        // Reached only for a status that none of the cases above lists.
	        return EFT_E_STATE_UNEXPECTED;
  
        }
        //----------------------------------------------------------------
        public void	OnStatusChange(Int32 statusCode)
        {
            if(OnStatusChangeEvent != null)
            {
                // BeginInvoke queues the handler on the parent's thread and returns immediately;
                // without the bit, the handler runs on the calling thread, often the socket
                // callback.
                if ((m_EFT_ME_Events & EFT_ME_EV_EVENT_STATE_CHANGED) != 0  )
                    m_parent.BeginInvoke(OnStatusChangeEvent, new object[] {statusCode});
                else
                    OnStatusChangeEvent(statusCode);
            }
        }

        public void	OnError(Int32 exceptionCode, String exceptionMessage)
        {
            if(OnErrorEvent != null)
            {
                // Same routing rule as OnStatusChange, using the EFT_ME_EV_EVENT_ERROR bit.
                if ((m_EFT_ME_Events & EFT_ME_EV_EVENT_ERROR) != 0 )
                    m_parent.BeginInvoke(OnErrorEvent, new object[] {exceptionCode, exceptionMessage});
                else
                    OnErrorEvent(exceptionCode, exceptionMessage);
            }
        }

        public void		OnCommandComplete(Int32 exceptionCode)
        {
            if(OnCommandCompleteEvent != null)
            {
                // Same routing rule, using the EFT_ME_EV_EVENT_OP_COMPLETE bit.
                if ((m_EFT_ME_Events & EFT_ME_EV_EVENT_OP_COMPLETE) != 0 ) 
                    m_parent.BeginInvoke(OnCommandCompleteEvent, new object[] {exceptionCode});
                else
                    OnCommandCompleteEvent(exceptionCode);
            }
        }

        public void OnDeviceEvent(Int32 deviceEventCode, String deviceApplicationKey)
        {
            if(OnDeviceEventEvent != null)
            {
                if(DebugPrinter.enableClientLog) DebugPrinter.Print(DebugPrinter.Warning,"Event OnDeviceEvent: deviceEventCode {0}", deviceEventCode);
                // Same routing rule, using the EFT_ME_EV_EVENT_DEVICE_EVENT bit; the event is
                // logged before dispatch.
                if ((m_EFT_ME_Events & EFT_ME_EV_EVENT_DEVICE_EVENT) != 0)
                    m_parent.BeginInvoke(OnDeviceEventEvent, new object[] {deviceEventCode, deviceApplicationKey});
                else
                    OnDeviceEventEvent(deviceEventCode, deviceApplicationKey);
            }
        }

        public void OnDeviceMsg(Int32 deviceMsgCode, String deviceMsg)
        {
            if(OnDeviceMsgEvent != null)
            {
                // When not marshaled, the message is not delivered on this thread. The background
                // thread is signaled instead and later reads m_deviceMsgCode and m_deviceMsg, so
                // it sees whatever values those fields hold when it runs.
                if ((m_EFT_ME_Events & EFT_ME_EV_EVENT_DEVICE_MESSAGE) != 0)
                    m_parent.BeginInvoke(OnDeviceMsgEvent, new object[] {deviceMsgCode, deviceMsg});
                else
                    m_signalDeviceMsg.Set();
            }
        }

        /// <summary>
        /// The thread owns disposal of the token source and the event, which is why Dispose
        /// tolerates ObjectDisposedException.
        /// </summary>
        public void OnDeviceMsgThreadProc()
        {
            onDeviceMsgThreadProc();
            cancellationTokenSource.Dispose();
            m_signalDeviceMsg.Dispose();
            
        }
        private void onDeviceMsgThreadProc()
        {

            try
            {
                while (!cancellationTokenSource.Token.IsCancellationRequested)
                {
                    try
                    {
                        bool signaled;
                        do
                        {
                            // The 200 ms timeout lets cancellation be noticed without a Set. A
                            // signal that arrives while no handler is subscribed is consumed and
                            // dropped, because the loop just keeps waiting.
                            signaled = m_signalDeviceMsg.WaitOne(200);
                        } while ((!signaled || OnDeviceMsgEvent == null) && !cancellationTokenSource.Token.IsCancellationRequested);
                        // Checked again after the inner loop, because cancellation also ends that
                        // loop.
                        if (cancellationTokenSource.Token.IsCancellationRequested) return;
                        // An exception from the handler is swallowed by the catch below, and the
                        // loop resumes waiting.
                        OnDeviceMsgEvent(m_deviceMsgCode, m_deviceMsg);
                    }
                    catch (ThreadAbortException)
                    {
                        // Normal cancellation, do nothing
                        break;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception)
            {

            }
        }

        //------------------------------------------------
        public void	SaveApplication()
        {
            // Updates the stored application list from the reply's first-app and application-key
            // attributes. "0" keeps the list, "2" only clears it, and any other value clears it
            // before adding this entry.
            if(m_inputDoc == null) 
                return;

            if (m_applications == null)
            {
                XmlDocument apps = new XmlDocument();
                m_applications = apps.CreateElement("application-list");
            }

            if (m_input.Attributes["first-app"].Value != "0") // clear list
            {
                XmlNodeList nodes = m_applications.ChildNodes;

                while (nodes.Count > 0)
                    m_applications.RemoveChild(nodes[0]);
                if (m_input.Attributes["first-app"].Value == "2")
                    return;
            }

            var nodeList = m_applications.ChildNodes;
            for (int i = 0; i < nodeList.Count; i++)
            {
                var currentNode = (XmlElement)nodeList[i];

                // An entry counts as the same application only when both application-key and
                // currency match.
                if (currentNode != null && currentNode.Attributes["application-key"].Value == m_input.Attributes["application-key"].Value &&
                    currentNode.Attributes["currency"].Value == m_input.Attributes["currency"].Value)
                {
                    // ImportNode is required because m_input belongs to the reply document and not
                    // to the list's document.
                    m_applications.ReplaceChild(m_applications.OwnerDocument.ImportNode(m_input, true), currentNode); // already there, replace existing
                    return;
                }
            }
            // InsertBefore with a null reference appends at the end.
            m_applications.InsertBefore(m_applications.OwnerDocument.ImportNode(m_input, true), null); // not found, add	
        }

        public Applications Applications
        {
            get {
                // A new wrapper is built on each access, around the list element, which is null
                // until SaveApplication has run.
                return new Applications(m_applications);
            }
        }

        public void	SaveDeviceList()
        {
		    // Replaces the stored device list with copies of the children of the reply's first
		    // child element.
		    if(m_inputDoc == null) 
                return;

            if(m_devices == null)
            {
			    XmlDocument devs = new XmlDocument();
			    m_devices = devs.CreateElement("device-list");
            }
            
            // A reply with no children leaves the previous list untouched.
            if(!m_input.HasChildNodes) return;

            while(m_devices.HasChildNodes)
                m_devices.RemoveChild(m_devices.FirstChild);

            for(int i=0; i < m_input.FirstChild.ChildNodes.Count; i++)
                m_devices.InsertBefore(m_devices.OwnerDocument.ImportNode(m_input.FirstChild.ChildNodes[i], true), null); // append new

        }

        public Devices Devices
        {
            get {
                return new Devices(m_devices);
            }
        }

        public void SaveReceipt()
        {
            if (m_inputDoc == null)
                return;

            m_receiptText = "";
            m_receiptMerchantText = "";

            // The receipt is a deep copy, so later replies that replace m_input do not change it.
            m_receipt = (XmlElement)m_input.CloneNode(true);

            XmlNodeList rn = m_receipt.GetElementsByTagName("receipt");
            if (rn.Count > 0)
            {
                XmlNode n = rn[0];

                if (n == null)
                    m_receiptText = "";
                else
                {
                    m_receiptText = n.InnerText;
                    // A TURC attribute holds an encrypted value that is decrypted and substituted
                    // for "(TURC...)" placeholders in the receipt text.
                    XmlAttribute inputTURC = n.Attributes["TURC"];

                    if (inputTURC != null)
                    {
                        CipherDES desCipher = new CipherDES();
                        String r = desCipher.DESDecrypt(inputTURC.Value);

                        String r1 = "";
                        String r2 = "";

                        // Two spaced copies are built. Example r="ABCDEFGH": r1 is "AB CD EF GH "
                        // with a space after every second character, and r2 is "ABCD EFGH " with a
                        // space after every fourth.
                        for (int i = 0; i < r.Length; i++)
                        {
                            r1 += r[i];
                            r2 += r[i];

                            if ((i + 1) % 2 == 0)
                                r1 += (char)' ';
                            if ((i + 1) % 4 == 0)
                                r2 += (char)' ';
                        }

                        String inp = m_receiptText;
                        m_receiptText = "";
                        String tail;
                        Int32 pos;

                        // The character after "(TURC" picks the form: '2' gives r1, '4' gives r2,
                        // and anything else gives r unspaced. Example "Ref (TURC4) end" becomes
                        // "Ref " + r2 + " end".
                        while ((pos = inp.IndexOf("(TURC")) >= 0)
                        {
                            m_receiptText += inp.Substring(0, pos);
                            tail = inp.Substring(pos + 5);

                            if (tail[0] == '2')
                                m_receiptText += r1;
                            else if (tail[0] == '4')
                                m_receiptText += r2;
                            else
                                m_receiptText += r;

                            // Everything up to and including the first ')' after the placeholder
                            // is skipped.
                            inp = tail.Substring(tail.IndexOf(")") + 1);
                        }

                        // The text after the last placeholder is kept as is.
                        m_receiptText += inp;

                    }
                }
            }

            // The merchant copy is taken as plain inner text, with no TURC substitution.
            XmlNodeList mn = m_receipt.GetElementsByTagName("receipt-merchant");
            if (mn.Count > 0)
            {
                XmlNode n = mn[0];
                if (n == null)
                    m_receiptMerchantText = "";
                else
                    m_receiptMerchantText = n.InnerText;
            }
        }

        public Receipt Receipt
        {
            get {
                return new Receipt(m_receipt);
            }
        }

        /// <summary>
        /// Returns "" when there is no saved receipt, the expected child node is missing, or the
        /// table or index is not recognised.
        /// </summary>
        public String	ReadProperty(Int32 table, Int32 index)
        {
            switch(table)
            {
				case EFT_TABLE_DATAWIN:
                    if(m_receipt == null)
                        return "";

                    XmlNodeList dn = m_receipt.GetElementsByTagName("receipt");
                    if(dn.Count > 0)
                    {
                        // DATAWIN values live on the DevCmdRes child of the first receipt element.
                        XmlNode n = dn[0].SelectSingleNode("DevCmdRes");
		                if(n == null) return "";

				        switch(index)
				        {
					        case EFT_PROP_IND_DVERRCODE_0:
						        return n.Attributes["ErrCode"].Value;
					        case EFT_PROP_IND_DVPPSER_1:
						        return n.Attributes["DvPPSer"].Value;
					        case EFT_PROP_IND_DVPPPROD_2:
						        return n.Attributes["DvPPProd"].Value;
					        case EFT_PROP_IND_DVRFSVERS_3:
						        return n.Attributes["DvRfsVers"].Value;
					        case EFT_PROP_IND_DVMCRSER_4:
						        return n.Attributes["DvMcrSer"].Value;
					        case EFT_PROP_IND_DVMCRPROD_5:
						        return n.Attributes["DvMcrProd"].Value;
					        case EFT_PROP_IND_DVMCRSW_6:
						        return n.Attributes["DvMcrSW"].Value;
					        case EFT_PROP_IND_DVMCRRDCYC_7:
						        return n.Attributes["DvMcrRdCyc"].Value;
					        case EFT_PROP_IND_DVPPKEYOKCNT_8:
						        return n.Attributes["DvPPKeyOKCnt"].Value;
				        }
                    }
                    return "";

                case EFT_TABLE_TEQDEVEVENT:
                    // Only index EFT_PROP_IND_DEVAPPKEY_0 is defined, and it returns the last
                    // device event's application key.
                    return index == EFT_PROP_IND_DEVAPPKEY_0 ? m_deviceApplicationKey : "";

                case EFT_TABLE_PAR:
			        if(m_receipt == null)
				        return "";
			        
			        XmlNodeList pn = m_receipt.GetElementsByTagName("receipt");
			        if(pn.Count > 0)
			        {
				        XmlNode n = pn[0].SelectSingleNode("PARRequest");
				        if(n == null) 
					        return "";
				        // A missing PAR attribute makes .Value throw, and the catch turns that
				        // into "".
				        try
				        {
					        switch(index)
					        {
						        case EFT_PROP_PAR_TERMINALID:
							        return (n.Attributes["TerminalID"].Value);
						        case EFT_PROP_PAR_ECRID:
							        return (n.Attributes["ECRId"].Value);
						        case EFT_PROP_PAR_REFNUM:
							        return (n.Attributes["PARRefNum"].Value);
						        case EFT_PROP_PAR_AMOUNT:
							        return (n.Attributes["PARAmount"].Value);
						        case EFT_PROP_PAR_CURR_C:
							        return (n.Attributes["PARCurrC"].Value);
						        case EFT_PROP_PAR_CURR_E:
							        return (n.Attributes["PARCurrE"].Value);
						        case EFT_PROP_PAR_ACTOR:
							        return (n.Attributes["PARActor"].Value);
						        case EFT_PROP_PAR_ACTOR_PWD:
							        return (n.Attributes["PARActorPwd"].Value);
					        }
				        } 
                        catch
                        {
					        return "";
				        }
			        }
			        break;
            }

            return "";

        }

        /// <summary>
        /// Stores a property for the next request. Tables at or above EFT_TABLE_RPT create the
        /// ExtraXml root on demand; other tables write into m_extraXml and depend on it already
        /// existing.
        /// </summary>
        public void WriteProperty(Int32 table, Int32 index, String value)
        {
			if(table >= EFT_TABLE_RPT) // RPT
			{
				// Structured ExtraXml takes over, so any raw XML text set earlier is dropped.
				m_extraXmlNode = "";
				if(m_extraXml == null)
				{
					m_extraXmlDoc = new XmlDocument();
					m_extraXml = m_extraXmlDoc.CreateElement("ExtraXml"); 
					m_extraXmlDoc.AppendChild(m_extraXml);
					// A fresh root means the old RPT and PDC sub-elements belong to the discarded
					// document, so they are forgotten.
					m_extraXmlRPT = null;
					m_extraXmlPDC = null;
				}
			}

			switch(table)
			{
				case EFT_TABLE_RPT:
					if(m_extraXmlRPT == null)
					{
						// Created once per ExtraXml root; each RPT value is appended beneath it as
						// its own element.
						m_extraXmlRPT = m_extraXmlDoc.CreateElement("ep2sbb:RPT");
						m_extraXml.AppendChild(m_extraXmlRPT);
					}

					switch(index)
					{
						case EFT_PROP_RPT_ACCT_DEPT:
							XmlElement n = m_extraXmlDoc.CreateElement("ep2sbb:AcctDept");
							n.InnerText = value;
							m_extraXmlRPT.AppendChild(n);
							break;
						case EFT_PROP_RPT_ACCT_PERIOD:
							XmlElement n1 = m_extraXmlDoc.CreateElement("ep2sbb:AcctPrd");
							n1.InnerText = value;
							m_extraXmlRPT.AppendChild(n1);
							break;
						case EFT_PROP_RPT_DEVICE_TYPE:
							XmlElement n2 = m_extraXmlDoc.CreateElement("ep2sbb:DevType");
							n2.InnerText = value;
							m_extraXmlRPT.AppendChild(n2);
							break;
						case EFT_PROP_RPT_KTU_CODE:
							XmlElement n3 = m_extraXmlDoc.CreateElement("ep2sbb:KTUCde");
							n3.InnerText = value;
							m_extraXmlRPT.AppendChild(n3);
							break;
						case EFT_PROP_RPT_STAT_CODE:
							XmlElement n4 = m_extraXmlDoc.CreateElement("ep2sbb:StatCde");
							n4.InnerText = value;
							m_extraXmlRPT.AppendChild(n4);
							break;
						case EFT_PROP_RPT_WS_NO:
							XmlElement n5 = m_extraXmlDoc.CreateElement("ep2sbb:WSNo");
							n5.InnerText = value;
							m_extraXmlRPT.AppendChild(n5);
							break;
					}
					break;

				case EFT_TABLE_PAR:
					switch(index)
					{
						case EFT_PROP_PAR_TERMINALID:
							m_extraXml.SetAttribute("TerminalID", value); 
							break;
						case EFT_PROP_PAR_ECRID:
							break;
						case EFT_PROP_PAR_REFNUM:
							m_extraXml.SetAttribute("PARRefNum", value); 
							break;
						// Setting the amount also fills in TerminalID, PARRefNum and PARActor from
						// the last receipt's PARRequest when they are not set yet and the receipt
						// has a value. PARCurrC defaults to m_currency.
						case EFT_PROP_PAR_AMOUNT:
							m_extraXml.SetAttribute("PARAmount", value); 
							if(!m_extraXml.HasAttribute("TerminalID"))
							{
								String v = ReadProperty(EFT_TABLE_PAR, EFT_PROP_PAR_TERMINALID);
								if(v != "") m_extraXml.SetAttribute("TerminalID", v); 
							}
							if(!m_extraXml.HasAttribute("PARRefNum"))
							{
								String v = ReadProperty(EFT_TABLE_PAR, EFT_PROP_PAR_REFNUM);
								if(v != "") m_extraXml.SetAttribute("PARRefNum", v); 
							}
							if(!m_extraXml.HasAttribute("PARActor"))
							{
								String v = ReadProperty(EFT_TABLE_PAR, EFT_PROP_PAR_ACTOR);
								if(v != "") m_extraXml.SetAttribute("PARActor", v); 
							}
							if(!m_extraXml.HasAttribute("PARCurrC"))
							{
								m_extraXml.SetAttribute("PARCurrC", m_currency); 
							}
							break;
						case EFT_PROP_PAR_CURR_C:
							m_extraXml.SetAttribute("PARCurrC", value); 
							break;
						case EFT_PROP_PAR_CURR_E:
							m_extraXml.SetAttribute("PARCurrE", value); 
							break;
						case EFT_PROP_PAR_ACTOR:
							m_extraXml.SetAttribute("PARActor", value); 
							break;
						case EFT_PROP_PAR_ACTOR_PWD: 
							m_extraXml.SetAttribute("PARActorPwd", value); 
							break;
						case EFT_PROP_PAR_CPMETHOD: 
							m_extraXml.SetAttribute("PARCPMethod", value); 
							break;
					}
					break;

				case EFT_TABLE_IFSF:
					switch(index)
					{
						case EFT_PROP_IFSF_TEXT:
							m_extraXml.SetAttribute("IFSFText", value); 
							break;
						case EFT_PROP_IFSF_RESOURCE:
							m_extraXml.SetAttribute("IFSFResource", value); 
							break;
						case EFT_PROP_IFSF_TIMEOUT:
							m_extraXml.SetAttribute("IFSFTimeout", value); 
							break;
						case EFT_PROP_IFSF_INPUT_MIN:
							m_extraXml.SetAttribute("IFSFInputCharsMin", value); 
							break;
						case EFT_PROP_IFSF_INPUT_MAX:
							m_extraXml.SetAttribute("IFSFInputCharsMax", value); 
							break;
						case EFT_PROP_IFSF_CONTEXTID:
							m_extraXml.SetAttribute("IFSFContextId", value); 
							break;
						case EFT_PROP_IFSF_LAST_TRY:
							m_extraXml.SetAttribute("IFSFLastTry", value); 
							break;
						case EFT_PROP_IFSF_SUCCESS_INDICATOR:
							m_extraXml.SetAttribute("IFSFSuccessIndicator", value); 
							break;
					}
					break;
			}
		}


        /// <summary>
        /// Must run after PrepareOutgoingMessage and before SendOutgoingMessage. It appends the
        /// structured ExtraXml element first, then any raw XML text, to the current request.
        /// </summary>
        public void	AddExtraXml()
        {
		    if(m_extraXml != null)
		    {
			    try
			    {	
				    m_output.AppendChild(m_outputDoc.ImportNode(m_extraXml, true));
				    // Dropping the reference makes the next WriteProperty start a new ExtraXml
				    // document, so properties apply to one request only.
				    m_extraXml = null;
			    }
			    catch(Exception ex )
			    {
                    if(DebugPrinter.enableClientLog) DebugPrinter.Print(DebugPrinter.Error,"AddExtraXml error:" + ex.Message);
				    // If the structured part fails, the raw text is not tried either.
				    return;
			    }
		    }

		    if(m_extraXmlNode != "")
		    {
			    try
			    {	
				    XmlDocument doc = new XmlDocument();
				    // The raw text must be a single well-formed element; a parse failure is logged
				    // and the text is kept.
				    doc.LoadXml( m_extraXmlNode);

				    m_output.AppendChild(m_outputDoc.ImportNode(doc.DocumentElement, true));
				    m_extraXmlNode = "";
                    m_extraXml = null;

			    }
			    catch(Exception ex )
			    {
                    if(DebugPrinter.enableClientLog) DebugPrinter.Print(DebugPrinter.Error,"AddExtraXml error:" + ex.Message);
			    }
		    }
        }

        protected void DebugPrint(String text)
        {
		    if(DebugPrinter.enableClientLog) DebugPrinter.Print(DebugPrinter.Warning, text);
        }
        protected void LogMethodEntry(String method)
        {
		    // Each of these logging helpers does nothing unless client logging is enabled.
		    if(DebugPrinter.enableClientLog) DebugPrint(method + " method called, async = " + m_async);
        }
        protected void  LogParameter(String name, String value)
        {
		    if(DebugPrinter.enableClientLog) DebugPrint("  method parameter : " + name + " = " + value);
        }
        protected void  LogParameter(String name, Int64 value)
        {
		    if(DebugPrinter.enableClientLog) DebugPrint("  method parameter : " + name + " = " + value);
        }
        protected void  LogParameter(String name, Boolean value)
        {
		    if(DebugPrinter.enableClientLog) DebugPrint("  method parameter : " + name + " = " + value);
        }
        protected Int32 LogReturn(String name, Int32 r)
        {
		    // The return code's text is always logged in English, whatever m_language says.
		    if(DebugPrinter.enableClientLog) DebugPrint(name + " method returns with " + r + ": " + ExceptionCodes.ErrorText(r, EFT_E_LANG_EN));
		    return r;
        }

        /// <summary>
        /// Translates socket open and close notifications into status changes and then wakes any
        /// waiter.
        /// </summary>
        public void OnSocketEvent(Int32 ev, Int32 error)
        {
            switch(ev)
            {
                case SocketHandler.FD_OPEN:
				    if(DebugPrinter.enableClientLog) DebugPrinter.Print(4, "DriverBase: socket connected");
				    // SetState runs before NotifyStateChange, so a thread released from
				    // WaitForStateChange already sees CONNECTED.
				    SetState(EFT_STATUS_CONNECTED);
                    NotifyStateChange();
                    break;

                case SocketHandler.FD_CLOSE:
				    // IDLE is set before the handler is torn down. An asynchronous operation in
				    // TRANSACTION_WAIT therefore completes through SetState, and waiters wake to
				    // see a closed socket.
				    SetState(EFT_STATUS_IDLE);
				    if(DebugPrinter.enableClientLog) DebugPrinter.Print(DebugPrinter.Information, "DriverBase: socket disconnected");
				    CloseConnection();
                    NotifyStateChange();
                    break;

                default:
				    // Any other event code is only logged and changes no state.
				    if(DebugPrinter.enableClientLog) DebugPrinter.Print(2, "DriverBase: unknown socket event");
                    break;

            }
        }       

    }
}
