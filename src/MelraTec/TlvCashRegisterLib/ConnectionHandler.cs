/*
 * The cash register's side of the link to a terminal. Connect blocks until the terminal is there:
 * over TCP the register listens and the terminal connects; over a serial port the port is opened.
 * ProcessMessages then reads ECR messages until the link ends, handing each to the
 * IMessageHandler method of its type (header tag 0x11); the hello request gets the whole message,
 * the others their body. SendMessage may be called from any thread.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using MelraTec.TlvLib;

namespace MelraTec.TlvCashRegisterLib
{
    /// <summary>
    /// Connect must run before SendMessage or ProcessMessages, because only the subclasses' Connect
    /// sets mStream and neither method checks it for null.
    /// </summary>
    internal abstract class ConnectionHandler
    {
        protected readonly IMessageHandler mHandler;
        /// <summary>
        /// One stream is shared by the reading loop in ProcessMessages and by every sender, and
        /// only writes are guarded by mSendLock.
        /// </summary>
        protected Stream mStream;
        private readonly object mSendLock = new object();

        protected ConnectionHandler(IMessageHandler handler)
        {
            mHandler = handler;
        }

        public abstract void Connect();

        public virtual void Close()
        {
            mStream?.Close();
        }

        public void SendMessage(TlvMessageEcr message)
        {
            lock (mSendLock)
            {
                // The message is built in memory first so that it goes out in one Write while the
                // lock is held, which keeps two threads' messages from mixing their bytes on the
                // link.
                MemoryStream ms = new MemoryStream();
                message.Serialise(ms);
                // GetBuffer returns the stream's whole internal array, which can be longer than
                // the data, so the count comes from ms.Length.
                mStream.Write(ms.GetBuffer(), 0, (int)ms.Length);
                mStream.Flush();
            }
        }

        /// <summary>
        /// True when a handler ended the exchange (it returned false), false when the link was
        /// lost or a message could not be read.
        /// </summary>
        public bool ProcessMessages()
        {
            try
            {
                while (true)
                {
                    // Each pass reads into a new message, so nothing from the previous message
                    // carries over.
                    TlvMessageEcr message = new TlvMessageEcr();
                    // Deserialise returning 0 is taken as the end of the link, and a message
                    // without a header has no type tag for Dispatch to read.
                    if (message.Deserialise(mStream) == 0 || message.Header == null)
                        return false;
                    if (!Dispatch(message))
                    {
                        // The link is closed here, before returning true, so that a handler ending
                        // the exchange also frees the stream or port.
                        Close();
                        return true;
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // A lost socket or port, a stream closed by Close on another thread, or a port no
                // longer open all surface as one of these three exceptions, and each is reported
                // as a lost link.
                return false;
            }
        }

        private bool Dispatch(TlvMessageEcr message)
        {
            TlvConstructed body = message.Body;
            // The type tag is 4-byte BCD, so the value bytes 00 00 00 08 read as 8, which is
            // TransactionResponse.
            switch ((MessageType)message.Header.FindTlv(0x11).GetValueUInt32FromBcd())
            {
                case MessageType.HelloRequest: return mHandler.HandleHelloRequest(message);
                case MessageType.KeepAliveRequest: return mHandler.HandleKeepAliveRequest(body);
                case MessageType.ByeResponse: return mHandler.HandleByeResponse(body);
                case MessageType.TransactionResponse: return mHandler.HandleTransactionResponse(body);
                case MessageType.IntermediateResultRequest: return mHandler.HandleSignalIntermediateResultRequest(body);
                case MessageType.CancelResponse: return mHandler.HandleCancelResponse(body);
                case MessageType.InformationReport: return mHandler.HandleInformationReport(body);
                case MessageType.TmsSessionResponse: return mHandler.HandleTmsSessionResponse(body);
                case MessageType.LastTransactionStatusResponse: return mHandler.HandleLastTransactionStatusResponse(body);
                case MessageType.LastTransactionTicketResponse: return mHandler.HandleLastTransactionTicketResponse(body);
                case MessageType.TotalsResponse: return mHandler.HandleTotalsResponse(body);
                case MessageType.SecuritySchemeListResponse: return mHandler.HandleSecuritySchemeListResponse(body);
                case MessageType.AcquirerListResponse: return mHandler.HandleAcquirerListResponse(body);
                case MessageType.AcquirerListPendingMessagesResponse: return mHandler.HandleAcquirerListPendingMessagesResponse(body);
                case MessageType.VersionInformationResponse: return mHandler.HandleVersionInformationResponse(body);
                case MessageType.TmTransparentModeResponse: return mHandler.HandleTmTransparentModeResponse(body);
                case MessageType.TmUiControlResponse: return mHandler.HandleTmUiControlResponse(body);
                case MessageType.TmAuthenticateResponse: return mHandler.HandleTmAuthenticateResponse(body);
                case MessageType.TmReadCardDataResponse: return mHandler.HandleTmReadCardDataResponse(body);
                // Every other type lands here and is reported as a status without ending the loop,
                // including the requests the register sends itself.
                default:
                    mHandler.SetStatusMessage("Unexpected message ignored.", true);
                    return true;
            }
        }

        /// <summary>
        /// Keeps the bytes of the last message of each kind in the temporary folder, for
        /// debugging.
        /// </summary>
        public static void WriteToFile(TlvMessage message, string fileName)
        {
            try
            {
                // File.Create replaces an earlier file of the same name, so each name keeps only
                // the latest message, and an IOException is ignored so that writing the copy never
                // stops the exchange.
                using (FileStream file = File.Create(Path.Combine(Path.GetTempPath(), fileName)))
                    message.Serialise(file);
            }
            catch (IOException) { }
        }
    }

    internal class TcpConnectionHandler : ConnectionHandler
    {
        private readonly int mPort;
        private TcpListener mListener;
        private TcpClient mClient;

        public TcpConnectionHandler(int port, IMessageHandler handler) : base(handler)
        {
            mPort = port;
        }

        public override void Connect()
        {
            // IPAddress.Any makes the register accept the terminal on any of its network
            // interfaces.
            mListener = new TcpListener(IPAddress.Any, mPort);
            mListener.Start();
            try
            {
                // This blocks until the first terminal connects, and the finally block stops the
                // listener even when the accept fails, so the port is free again and a second
                // terminal is refused.
                mClient = mListener.AcceptTcpClient();
            }
            finally
            {
                mListener.Stop();
            }
            mStream = mClient.GetStream();
        }

        public override void Close()
        {
            // Stopping the listener also ends an AcceptTcpClient still waiting in Connect on
            // another thread, which then throws.
            mListener?.Stop();
            mClient?.Close();
            base.Close();
        }
    }

    internal class SerialConnectionHandler : ConnectionHandler
    {
        private readonly SerialPort mPort;

        public SerialConnectionHandler(string portName, int baudRate, int dataBits, Parity parity, StopBits stopBits, Handshake handshake, IMessageHandler handler) : base(handler)
        {
            // SerialPort takes parity before data bits, which is why the arguments change order
            // here.
            mPort = new SerialPort(portName, baudRate, parity, dataBits, stopBits) { Handshake = handshake };
        }

        public override void Connect()
        {
            mPort.Open();
            // BaseStream can only be read once the port is open, so this line must follow Open.
            mStream = mPort.BaseStream;
        }

        public override void Close()
        {
            // The stream is closed before the port that owns it.
            base.Close();
            mPort.Close();
        }
    }
}
