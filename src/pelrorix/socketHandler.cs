/*
 * Keeps a TCP connection to the payment-terminal driver on two background threads: one connects
 * and reads framed messages, the other drains a queue of outgoing strings. Each frame is a
 * five-byte header, whose last two bytes hold the payload length high byte first, followed by that
 * many ASCII bytes. The owning SocketHandlerClient gets each decoded payload through OnReceiveData
 * and connection changes through OnSocketEvent, raised on the reader thread except send failures,
 * which come from the sender thread. Callers queue text with SendData, cancel both threads with
 * Dispose and close the socket with Disconnect.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace pelrorix
{
    public class SocketHandler
    {
        /// <summary>
        /// Event codes passed as the first argument of client.OnSocketEvent; the second argument is
        /// 1 on error paths and 0 after a successful connect or when the read loop ends without an
        /// error.
        /// </summary>
        public const int FD_OPEN = 0x10;
        public const int FD_CLOSE = 0x20;
        SocketHandlerClient client;
        Thread runThread;
        public IPEndPoint driverAddress;
        Socket socket;
        /// <summary>
        /// Synchronized because SendData enqueues from caller threads while the send thread
        /// dequeues.
        /// </summary>
        System.Collections.Queue sendQueue;
        Thread sendThread;
        /// <summary>
        /// SendData sets it to wake the sender; one wake drains everything queued, so several quick
        /// SendData calls need only one signal.
        /// </summary>
        AutoResetEvent sendSignal;
        /// <summary>
        /// Cleared only by Disconnect; lets the reader tell a socket closed on purpose from a lost
        /// connection.
        /// </summary>
        bool enabled = true;
        /// <summary>
        /// Each thread disposes its own token source when its loop returns.
        /// </summary>
        private CancellationTokenSource cancellationTokenSourceRun = new CancellationTokenSource();
        private CancellationTokenSource cancellationTokenSourceSend = new CancellationTokenSource();

        public SocketHandler(SocketHandlerClient c, string ip)
        {
            client = c;
            
            int port = 8137;
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPAddress ipaddress;
            if (ip == null)
                ipaddress = IPAddress.Parse("127.0.0.1");
            else
            {
                int loc;

                if ((loc = ip.IndexOf(':')) > 0)
                {
                    port = int.Parse(ip.Substring(loc + 1));
                    ipaddress = IPAddress.Parse(ip.Substring(0, loc)); 
                }
                else
                    ipaddress = IPAddress.Parse(ip);
            }
            driverAddress = new IPEndPoint(ipaddress, port);
            // The reader starts after sendQueue, sendSignal and the send thread are created.
            sendQueue = System.Collections.Queue.Synchronized(new System.Collections.Queue());
            sendSignal = new AutoResetEvent(false);
            sendThread = new Thread(new ThreadStart(Send));
            sendThread.Priority = ThreadPriority.BelowNormal;
            sendThread.Start();
            runThread = new Thread(new ThreadStart(Run));
            runThread.Start();
        }

        /// <summary>
        /// Waits 200 ms, then cancels both tokens; each thread sees this at its next check, the
        /// sender within about 250 ms. A reader blocked in Receive wakes only on data or when the
        /// socket is closed, as Disconnect does. The catches absorb Cancel on a source a finished
        /// thread has already disposed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Thread.Sleep(200);
                cancellationTokenSourceRun.Cancel();
            }
            catch
            {
            }

            try
            {
                cancellationTokenSourceSend.Cancel();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clearing enabled first makes the reader, whose pending Receive then fails, report
        /// FD_CLOSE and return instead of reconnecting; a failing connect returns without
        /// reporting.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                enabled = false;
                socket.Shutdown(SocketShutdown.Both);
            }
            catch
            {
            }
            socket.Close();
        }

        public void SendData(string data)
        {
            sendQueue.Enqueue(data);
            sendSignal.Set();
        }

        /// <summary>
        /// Thread entry for the sender; once send returns it disposes the token source and the
        /// signal, after which a SendData call would meet a disposed event.
        /// </summary>
        public void Send()
        {
            send();
            cancellationTokenSourceSend.Dispose();
            sendSignal.Dispose();
        }



        /// <summary>
        /// Waits for the signal in 250 ms slices so a cancel is seen promptly, then drains the
        /// queue. The thread ends on cancellation, on a short send (reporting FD_CLOSE with 1) or
        /// on any exception (reporting it unless cancelled); it is not restarted.
        /// </summary>
        public void send()
        {
            while (true)
            {
                try
                {
                    while (!sendSignal.WaitOne(250) && !cancellationTokenSourceSend.Token.IsCancellationRequested)
                    {
                        
                    }

                    // Cancellation is checked before each item, so a cancel can leave items
                    // unsent.
                    while (sendQueue.Count > 0 && !cancellationTokenSourceSend.Token.IsCancellationRequested)
                    {
                        Thread.Sleep(20); // to be sure that tk-server can handle messages -> compatibility with old driver
                        byte[] data = System.Text.Encoding.ASCII.GetBytes((string)sendQueue.Dequeue());
                        // Bytes 0 to 2 stay zero, byte 3 is the length divided by 256 and byte 4
                        // its low byte: a 300-byte payload gets header 0,0,0,1,44.
                        byte[] lenBytes = new byte[5 + data.Length];
                        lenBytes[3] = (byte)(data.Length / 256);
                        lenBytes[4] = (byte)(data.Length);

                        Array.Copy(data, 0, lenBytes, 5, data.Length);

                        if (DebugPrinter.enableClientLog)
                            DebugPrinter.Print((int)DebugPrinter.LogLevel.Debug, "socket send...");
                        // A send that moves fewer bytes than the frame is treated as a lost
                        // connection, not retried.
                        if (this.socket.Send(lenBytes, 0, data.Length + 5, System.Net.Sockets.SocketFlags.None) < data.Length + 5)
                        {
                            if (DebugPrinter.enableClientLog)
                                DebugPrinter.Print((int)DebugPrinter.LogLevel.Error, "socket send: something went wrong -> close");
                            client.OnSocketEvent(FD_CLOSE, 1); // some some bytes arent transfered -> connection lost 
                            if (!cancellationTokenSourceSend.Token.IsCancellationRequested)
                                Thread.Sleep(200);
                            return;
                        }
                    }

                    if (!cancellationTokenSourceSend.Token.IsCancellationRequested)
                        continue;
                }
                catch (ThreadAbortException)
                {
                    // thread forced to abort -> means tk server close this connection or gives some problem... we dont show msg and wait for reconnection
                }
                catch
                {
                    if (!cancellationTokenSourceSend.Token.IsCancellationRequested)
                    {
                        client.OnSocketEvent(FD_CLOSE, 1);
                        try
                        {
                            Thread.Sleep(200);
                        }
                        catch
                        {
                        }
                    }
                }
                break;
            }
        }

        public void Run()
        {
            run();
            cancellationTokenSourceRun.Dispose();
        }

        /// <summary>
        /// Each outer pass connects, reads single bytes until a five-byte header is complete, then
        /// reads the whole payload and hands it to the client as ASCII text. A failed connect ends
        /// the thread, reporting FD_CLOSE unless Disconnect or Dispose caused it; a connection lost
        /// while enabled sets reconnect, so Connect is tried again on a new socket object.
        /// </summary>
        public void run()
        {
            while (!cancellationTokenSourceRun.Token.IsCancellationRequested)
            {
                try
                {
                    byte[] data = new byte[1];
                    byte[] tmp = new byte[1];
                    int header_ok = 0;
                    int ln = 0;
                    bool reconnect = false;


                    if (DebugPrinter.enableClientLog)
                        DebugPrinter.Print((int)DebugPrinter.LogLevel.Debug, "connecting to MPD server socket {0}", driverAddress.ToString());

                    try
                    {
                        socket.Connect(driverAddress);
                        if (socket.Connected)
                        {
                            if (DebugPrinter.enableClientLog)
                                DebugPrinter.Print((int)DebugPrinter.LogLevel.Debug, "socket connected");

                            client.OnSocketEvent(FD_OPEN, 0);
                        }
                    }
                    catch
                    {
                        if (DebugPrinter.enableClientLog)
                            DebugPrinter.Print((int)DebugPrinter.LogLevel.Error, "socket connect failed");

                        if (!enabled || cancellationTokenSourceRun.Token.IsCancellationRequested) // because we created this exception manually
                            return;

                        client.OnSocketEvent(FD_CLOSE, 1);
                        if (!cancellationTokenSourceRun.Token.IsCancellationRequested)
                            Thread.Sleep(200);
                        return;
                    }

                    while (socket.Connected && !cancellationTokenSourceRun.Token.IsCancellationRequested)
                    {
                        int recBytes;

                        try
                        {
                            // Receive returns 0 once the peer shuts the connection down, which is
                            // handled below like a failure.
                            recBytes = socket.Receive(tmp, 1, SocketFlags.None);
                            if (recBytes <= 0 && !cancellationTokenSourceRun.Token.IsCancellationRequested)
                            {
                                if (DebugPrinter.enableClientLog)
                                    DebugPrinter.Print((int)DebugPrinter.LogLevel.Error, "socket.Receive returned {0} -> socket closed", recBytes);


                                // After Disconnect the thread stops once it has reported;
                                // otherwise it reports and reconnects unless a cancel arrived
                                // meanwhile.
                                if (!enabled && !cancellationTokenSourceRun.Token.IsCancellationRequested)
                                {
                                    client.OnSocketEvent(FD_CLOSE, 1);
                                    return;
                                }
                                else
                                {

                                    client.OnSocketEvent(FD_CLOSE, 1);
                                    if (!cancellationTokenSourceRun.Token.IsCancellationRequested)
                                    {
                                        reconnect = true;
                                        break;
                                    }
                                    return;
                                }
                            }
                        }
                        catch
                        {
                            if (cancellationTokenSourceRun.Token.IsCancellationRequested) // because we created this exception manually
                                return;

                            if (DebugPrinter.enableClientLog)
                                DebugPrinter.Print((int)DebugPrinter.LogLevel.Error, "socket.Receive failed -> socket closed");

                            if (!enabled)
                            {
                                client.OnSocketEvent(FD_CLOSE, 1);
                                return;
                            }
                            else
                            {
                                client.OnSocketEvent(FD_CLOSE, 1);
                                reconnect = true;
                                break;
                            }
                        }

                        // header_ok counts header bytes read: index 0 is only logged, 1 and 2 are
                        // ignored, 3 and 4 form the length, so bytes 1 and 44 give ln = 256 + 44 =
                        // 300.
                        switch (header_ok)
                        {
                            case 0:
                                if (DebugPrinter.enableClientLog)
                                {
                                    DebugPrinter.Print((int)DebugPrinter.LogLevel.Debug, "socket.Receive: first byte ok");
                                }
                                break;

                            case 1:
                                /* drop byte */
                                break;

                            case 2:
                                /* drop byte */
                                break;

                            case 3:
                                ln = 256 * tmp[0];
                                break;

                            case 4:
                                ln += tmp[0] % 256;
                                // A zero length gives an empty buffer, and the client then gets an
                                // empty string.
                                data = new byte[ln];

                                break;

                            default:
                                data[header_ok - 5] = (byte)recBytes;
                                break;
                        }

                        header_ok++;

                        if (header_ok == 5)
                        {
                            if (DebugPrinter.enableClientLog)
                                DebugPrinter.Print((int)DebugPrinter.LogLevel.Debug, "socket.Receive: header ok -> receive bytes: {0}", ln);
                            int ln2 = socket.Receive(data, ln, SocketFlags.None);
                            if (DebugPrinter.enableClientLog)
                                DebugPrinter.Print((int)DebugPrinter.LogLevel.Debug, "socket.Receive: received bytes: {0}", ln2);

                            if (ln2 < ln)
                            {
                                // Each extra Receive fills a buffer sized to what is still
                                // missing, copied in at rcv_idx, which then advances by the count
                                // received: for ln 300 and a first read of 200, the next call asks
                                // for 100 bytes at offset 200.
                                for (int rcv_idx = ln2; rcv_idx < ln; rcv_idx += ln2)
                                {
                                    byte[] tmp2 = new byte[ln - rcv_idx];
                                    ln2 = socket.Receive(tmp2, ln - rcv_idx, SocketFlags.None);
                                    if (ln2 <= 0)
                                        throw new SocketException((int)SocketError.ConnectionReset);

                                    if (DebugPrinter.enableClientLog)
                                        DebugPrinter.Print((int)DebugPrinter.LogLevel.Debug, "socket.Receive: received bytes2: {0}", ln2);

                                    for (int fill_idx = 0; fill_idx < ln2; fill_idx++)
                                        data[rcv_idx + fill_idx] = tmp2[fill_idx];
                                }
                            }

                            // Counters are reset before the callback so the next byte starts a new
                            // header.
                            header_ok = 0;
                            ln = 0;

                            client.OnReceiveData(System.Text.Encoding.ASCII.GetString(data));
                        }
                    }

                    if (enabled)
                    {
                        socket.Close();
                        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    }

                    if (reconnect)
                        continue;

                    if (cancellationTokenSourceRun.Token.IsCancellationRequested)
                        return;
                    // Reached when the socket stops reporting Connected without an error; the
                    // outer loop then connects again.
                    client.OnSocketEvent(FD_CLOSE, 0);
                }
                catch (ThreadAbortException)
                {
                    // thread forced to abort -> means tk server close this connection or gives some problem... we dont show msg and wait for reconnection
                }
                catch
                {
                    // Any other exception ends the thread after reporting FD_CLOSE and a short
                    // pause, unless a cancel caused it.
                    if (cancellationTokenSourceRun.Token.IsCancellationRequested)
                        return;
                    client.OnSocketEvent(FD_CLOSE, 1);
                    Thread.Sleep(200);
                    return;
                }
            }
        }
    }
}
