/*
 * Buffers diagnostic lines from any thread in a synchronized queue and writes them to a dated log
 * file from one below-normal-priority background thread. Init must run first: logging is switched
 * on only when eftclient.cfg exists, which may also set the log directory and the level threshold,
 * and only then are the queue, signal and thread created. Print and its overloads filter by level,
 * prefix a timestamp and a level label, and pass the line to PrintS, which queues it and signals
 * the thread. The thread drains the queue through PrintToFile. Dispose cancels and wakes the
 * thread so its loop ends.
 */
using System;
using System.IO;
using System.Collections;
using System.Threading;
using System.Reflection;

namespace pelrorix
{
    public static partial class DebugPrinter
    {
        /// <summary>
        /// Set by Init only when the config file exists; while it is false PrintS drops every line.
        /// </summary>
        public static bool enableClientLog = false;
        /// <summary>
        /// Default directory and threshold, replaced by /TraceDir and /Level in the config file.
        /// </summary>
        static string sLogDir = "C:\\Temp";
        static int iLogLevel = 3;
        /// <summary>
        /// Hour of the last file open. Starting at 25 makes the first PrintToFile build a file
        /// name, since every hour is below 25; afterwards an hour smaller than the stored one means
        /// midnight has passed and a new dated file is due.
        /// </summary>
        static int iLogHour = 25;
        static DateTime dtLogDate = DateTime.MinValue;
        static readonly object swLock = new object();
        static FileInfo? fi = null;
        /// <summary>
        /// Non-null only during a write, because PrintToFile closes it after every line; fi keeps
        /// the chosen file between writes.
        /// </summary>
        static StreamWriter? sw = null;
        const int TRACE_WIDTH = 16;
        static string hextab = "0123456789ABCDEF";
        /// <summary>
        /// Blank template of one hex-dump row: 4-space indent, 3 columns per byte, one gap, then 16
        /// ASCII characters, 69 characters in all.
        /// </summary>
        static string buf1 = new string(' ', 4 + 3 * TRACE_WIDTH + 1 + TRACE_WIDTH);

        //  Message print thread
        static Queue? printQueue;
        static Thread? printThread;
        /// <summary>
        /// Auto-reset, so several Sets before the thread wakes count as one wake; the drain loop
        /// makes up for this by emptying the whole queue.
        /// </summary>
        static AutoResetEvent? printSignal;
        static CancellationTokenSource? cancellationTokenSource = null;

        public static void Init()
        {
            cancellationTokenSource = new CancellationTokenSource();

            // The config file is looked up in the folder of the assembly's first module.
            string sFileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\eftclient.cfg";
            string? sReadError = null;
            if (File.Exists(sFileName))
            {
                enableClientLog = true;
                try
                {
                    using (StreamReader sw = new StreamReader(sFileName))
                    {
                        string? s;
                        while ((s = sw.ReadLine()) != null)
                        {
                            // Words are split on single spaces and i remembers which switch came
                            // last: "/TraceDir D:\Logs /Level 4" sets the directory and level 4,
                            // while unknown words are skipped.
                            string[] sp = s.Split(' ');
                            int i = 0;
                            foreach (string w in sp)
                            {
                                switch (i)
                                {
                                    case 0:
                                        if (w == "/TraceDir")
                                            i = 1;
                                        else if (w == "/Level")
                                            i = 2;
                                        break;
                                    case 1:
                                        sLogDir = w;
                                        i = 0;
                                        break;
                                    case 2:
                                        try
                                        {
                                            // A non-numeric level leaves the previous threshold in
                                            // place.
                                            iLogLevel = Convert.ToInt32(w);
                                        }
                                        catch { };
                                        i = 0;
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    sReadError = "The config file could not be read: " + e.Message;
                }
            }
            // Without a config file no queue or thread is created, so every later Print ends in
            // PrintS.
            if (!enableClientLog)
            {
                return;
            }

            string verStr = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Synchronized because callers enqueue on their own threads while the print thread
            // dequeues.
            printQueue = Queue.Synchronized(new Queue());
            printSignal = new AutoResetEvent(false);
            printThread = new Thread(new ThreadStart(PrintThreadProc));
            printThread.IsBackground = true;
            printThread.Priority = ThreadPriority.BelowNormal;
            printThread.Start();

            Print(0, "*************************************");
            Print(0, $"* Start pelrorix Driver {verStr} *");
            Print(0, "*************************************");
            if (sReadError != null)
                Print(1, sReadError);
        }

        public static void Dispose()
        {
            //  Shut down the print thread.
            if (printThread == null)
                return;
            // Signalling after cancelling wakes a thread blocked in WaitOne so it sees the
            // cancellation; the drain loop checks the token too, so lines still queued are not
            // written.
            cancellationTokenSource.Cancel();
            printSignal?.Set();
            printThread = null;
        }

        /// <summary>
        /// Every label is 11 characters wide, so message text starts in the same column at every
        /// level.
        /// </summary>
        static string sLogLevel(LogLevel l)
        {
            switch (l)
            {
                case LogLevel.error:
                    return "  ERROR    ";
                case LogLevel.warning:
                    return "  WARNING  ";
                case LogLevel.app:
                    return "  applic   ";
                case LogLevel.socket:
                    return "  socket   ";
                case LogLevel.flow:
                    return "  flow     ";
                default:
                    return "           ";
            }
        }

        static void PrintS(string s)
        {
            if (!enableClientLog || printQueue == null)
                return;
            printQueue.Enqueue(s);
            printSignal.Set();
        }

        /// <summary>
        /// The file name is recomputed only on first use or after midnight: first write at 14:10
        /// gives 14 &lt; 25, today's file and iLogHour 14; a write at 15:00 reuses fi because 15
        /// &lt; 14 fails; at 00:05, 0 &lt; 15 picks the new day's file.
        /// </summary>
        public static void PrintToFile(string s)
        {
            lock (swLock)
            try
            {
                if (sw == null)
                {
                    DateTime now = DateTime.Now;
                    if (now.Hour < iLogHour || now.Date != dtLogDate)
                    {
                        fi = new FileInfo(sLogDir + "\\pelrorix_"
                                + now.Year.ToString("D4") + now.Month.ToString("D2") + now.Day.ToString("D2") + ".log");
                        // A new day's file gets a "Date:" header first; the writer is then closed
                        // and reopened for appending below.
                        if (!fi.Exists)
                        {
                            sw = fi.AppendText();
                            sw.WriteLine("Date: " + now.Year.ToString("D4") + "-"
                                + now.Month.ToString("D2") + "-" + now.Day.ToString("D2"));
                            sw.Close();
                        }
                    }
                    iLogHour = now.Hour;
                    dtLogDate = now.Date;
                    sw = fi.AppendText();
                }
                sw.WriteLine(s);
                // Closing after every line leaves the file complete at all times, and the next
                // call reopens it.
                FlushLogs();
            }
            catch { };
        }

        /// <summary>
        /// Lines whose level is above the threshold are dropped, so with the default 3 only levels
        /// 0 to 3 pass. Kept lines look like "09:05:03.007" followed by the 11-character label and
        /// the text.
        /// </summary>
        public static void Print(int level, string s)
        {
            //  Silently discard messages above the threshold
            if (level > iLogLevel)
            {
                return;
            }
            DateTime now = DateTime.Now;
            // Closes a writer still open from before midnight so the next write opens the new
            // day's file.
            if (now.Hour < iLogHour && sw != null)
                lock (swLock)
                    FlushLogs();
            PrintS(now.Hour.ToString("D2") + ":" + now.Minute.ToString("D2") + ":" + now.Second.ToString("D2") + "."
                    + now.Millisecond.ToString("D3") + sLogLevel((LogLevel)level) + s);
        }
        /// <summary>
        /// These overloads format first, so the formatting work is done even for lines the
        /// threshold then drops.
        /// </summary>
        public static void Print(int level, string format, object?[] args)
        {
            string str = String.Format(format, args);
            Print(level, str);
        }
        public static void Print(int level, string format, object? arg0)
        {
            string str = String.Format(format, arg0);
            Print(level, str);
        }
        public static void Print(int level, string format, object? arg0, object? arg1)
        {
            string str = String.Format(format, arg0, arg1);
            Print(level, str);
        }
        public static void Print(int level, string format, object? arg0, object? arg1, object? arg2)
        {
            string str = String.Format(format, arg0, arg1, arg2);
            Print(level, str);
        }
        public static void Print(int level, string format, object? arg0, object? arg1, object? arg2, object? arg3)
        {
            string str = String.Format(format, arg0, arg1, arg2, arg3);
            Print(level, str);
        }
        /// <summary>
        /// Dumps size bytes as rows of 16, each handed straight to PrintS: 20 bytes give one full
        /// row and one row of 4, and a size of 0 writes nothing.
        /// </summary>
        public static void Print(int level, byte[] data, int size)
        {
            int buf_base = 4;
            if (level > iLogLevel)
            {
                return;
            }
            if (size == 0)
            {
                return;
            }
            for (int i = 0, j; i < size; i += TRACE_WIDTH)
            {
                // A fresh copy of the blank template for each row, so unused columns of a short
                // last row stay spaces.
                byte[] buf_ = System.Text.Encoding.ASCII.GetBytes(buf1);
                j = size - i;
                if (j > TRACE_WIDTH)
                    j = TRACE_WIDTH;
                for (int k = 0; k < j; k++)
                {
                    byte n = data[i + k];
                    // High and low nibble as hex digits: 0x41 gives 65 / 16 = 4 and 65 % 16 = 1,
                    // so "41", with 'A' in the ASCII column.
                    buf_[buf_base + 3 * k] = (byte)hextab[n / TRACE_WIDTH];
                    buf_[buf_base + 3 * k + 1] = (byte)hextab[n % TRACE_WIDTH];
                    // Only k = 7 passes, putting a dash between the eighth and ninth byte; k = 15
                    // is excluded by the second test.
                    if (k % 8 == 7 && k % TRACE_WIDTH != 15)
                        buf_[buf_base + 3 * k + 2] = (byte)'-';
                    // Bytes from 32 to 127 show as themselves; all others show as '.'.
                    buf_[buf_base + TRACE_WIDTH * 3 + 1 + k] =
                        (byte)((32 <= n && n < 128) ? n : (byte)'.');
                }
                PrintS(System.Text.Encoding.ASCII.GetString(buf_));
            }
            // The empty line separates the dump from what follows.
            PrintS("");
        }

        public static void FlushLogs()
        {
            if (sw == null) return;
            sw.Flush();
            sw.Close();
            sw = null;
        }

        /// <summary>
        /// Disposes the token source only after the loop has returned, because the loop reads it on
        /// every pass.
        /// </summary>
        public static void PrintThreadProc()
        {
            printThreadProc();
            cancellationTokenSource.Dispose();
        }

        private static void printThreadProc()
        {
            try
            {
                // Each wake drains the queue until empty, since one wake may stand for several
                // queued lines.
                while (!cancellationTokenSource.Token.IsCancellationRequested)
                {
                    try
                    {
                        //  PrintS signals the event whenever a log message is queued.
                        printSignal.WaitOne();
                        //  Write log messages until the queue is empty once more.
                        while (printQueue.Count > 0 && !cancellationTokenSource.Token.IsCancellationRequested)
                            PrintToFile((string?)printQueue.Dequeue());
                    }
                    catch (ThreadAbortException)
                    {
                        //  We've been told to exit, so flush the queue and do the exit.
                        while (printQueue.Count > 0 && !cancellationTokenSource.Token.IsCancellationRequested)
                            PrintToFile((string?)printQueue.Dequeue());
                        FlushLogs();
                        break;
                    }
                    catch (Exception)
                    {
                        //  Ignore all other exceptions: keep going.
                        //  We don't expect any, other than ThreadAbortException.
                    }
                }
            }
            catch (ThreadAbortException)
            {
                //  Sometimes we get the ThreadAbortException at this outer
                //  level instead of the inner level, depending on exactly
                //  what success we had aborting the next.  Anyways, same
                //  clean-up as before.
                while (printQueue.Count > 0 && !cancellationTokenSource.Token.IsCancellationRequested)
                    PrintToFile((string?)printQueue.Dequeue());
                FlushLogs();
            }
            catch (Exception)
            {
                //  Ignore all other exceptions: keep going.
                //  We don't expect any, other than ThreadAbortException.
            }
        }
    }
}
