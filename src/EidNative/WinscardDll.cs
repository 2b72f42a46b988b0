/*
 * The PC/SC calls EidCard and Readers make. Windows exports them from winscard.dll with 32-bit
 * DWORD/LONG; pcsc-lite (libpcsclite.so.1) declares those as C long, 64 bits on x86-64, and has
 * no A/W suffixes, so each call has one declaration set per platform, chosen at run time, behind
 * the int/enum-shaped members EidCard calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace EidNative
{
    /// <summary>Context from SCardEstablishContext; closing it releases the context.</summary>
    internal sealed class SCARDCONTEXT : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// base(true) marks the handle as owned, so ReleaseHandle runs when it is closed, disposed
        /// or finalized.
        /// </summary>
        public SCARDCONTEXT() : base(true) { }
        /// <summary>
        /// The context counts as released only when SCardReleaseContext returns 0.
        /// </summary>
        protected override bool ReleaseHandle() => WinscardDll.SCardReleaseContext(handle) == 0;
    }

    /// <summary>Card handle from SCardConnect, with the protocol negotiated for it; closing it
    /// disconnects and leaves the card in the reader.</summary>
    internal sealed class SCARDHANDLE : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SCARDHANDLE() : base(true) { }
        /// <summary>
        /// Set by the SCardConnect wrapper after connecting; SCardTransmit reads it to fill the
        /// protocol of the request header.
        /// </summary>
        internal CardProtocols Protocol;
        /// <summary>
        /// Goes through the IntPtr overload of SCardDisconnect with the raw handle, because the
        /// SafeHandle itself is being released.
        /// </summary>
        protected override bool ReleaseHandle() => WinscardDll.SCardDisconnect(handle, CardDisposition.SCARD_LEAVE_CARD) == 0;
    }

    internal static class WinscardDll
    {
        internal const uint SCARD_W_REMOVED_CARD = 0x80100069;
        internal const uint SCARD_E_SHARING_VIOLATION = 0x8010000B;
        internal const uint SCARD_E_READER_UNAVAILABLE = 0x80100017;
        internal const uint SCARD_E_NO_READERS_AVAILABLE = 0x8010002E;

        /// <summary>T0 or T1, whichever SCardConnect negotiated for the card.</summary>
        internal static readonly CardPCI SCARD_PCI_Tn = CardPCI.SCARD_PCI_T0 | CardPCI.SCARD_PCI_T1;

        /// <summary>
        /// Decided once, when the type is first used: Unix or MacOSX selects the pcsc-lite
        /// declarations, and any other platform the winscard.dll ones.
        /// </summary>
        static readonly bool lite = Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX;

        /// <summary>Size of DWORD in the native declarations.</summary>
        static int DwordSize => lite ? IntPtr.Size : 4;

        /// <summary>
        /// Keeps the low 32 bits of a C long result, so a 64-bit 0x0000000080100069 becomes
        /// 0x80100069 and compares equal with the uint constants above.
        /// </summary>
        static uint Code(IntPtr r) => unchecked((uint)(long)r);

        internal static uint SCardEstablishContext(ContextScope scope, out SCARDCONTEXT context) =>
            lite ? Code(Lite.SCardEstablishContext((IntPtr)(int)scope, IntPtr.Zero, IntPtr.Zero, out context))
                 : Win.SCardEstablishContext((uint)scope, IntPtr.Zero, IntPtr.Zero, out context);

        internal static uint SCardReleaseContext(IntPtr context) =>
            lite ? Code(Lite.SCardReleaseContext(context)) : Win.SCardReleaseContext(context);

        /// <summary>The reader names, empty when there is no reader.</summary>
        internal static uint SCardListReaders(SCARDCONTEXT context, out string[] readers)
        {
            // Set before any call so a caller gets an empty array, never null, on failure or when
            // there is no reader.
            readers = new string[0];
            uint r;
            byte[] buffer = null;
            if (lite)
            {
                IntPtr len = IntPtr.Zero;
                // The first call passes no buffer and only gets back the size the names need, in
                // bytes.
                r = Code(Lite.SCardListReaders(context, null, null, ref len));
                if (r == 0)
                {
                    buffer = new byte[(long)len];
                    // The second call fills a buffer of exactly the size the first call reported.
                    r = Code(Lite.SCardListReaders(context, null, buffer, ref len));
                }
            }
            else
            {
                uint len = 0;
                r = Win.SCardListReaders(context, null, null, ref len);
                if (r == 0)
                {
                    buffer = new byte[len];
                    r = Win.SCardListReaders(context, null, buffer, ref len);
                }
            }
            // No reader is turned into success with the empty array, so WaitForEid sees return
            // code 0 and tests the array length instead.
            if (r == SCARD_E_NO_READERS_AVAILABLE) return 0;
            // The buffer holds the names, each ended by a NUL, plus one final NUL: A, NUL, B, NUL,
            // NUL gives A and B, with the empty entries dropped.
            if (r == 0) readers = Encoding.UTF8.GetString(buffer).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            return r;
        }

        /// <summary>
        /// The state of one reader now (SCARD_READERSTATE with an unaware current state, no wait).
        /// </summary>
        internal static uint SCardGetStatusChange(SCARDCONTEXT context, string reader, out ReaderState state)
        {
            // SCARD_READERSTATE is two pointers (reader name and user data), three DWORDs (current
            // state, event state and ATR length) and the ATR buffer, whose length differs by
            // platform.
            int p = IntPtr.Size, d = DwordSize, atr = lite ? 33 : 36;
            // Rounds the size up to a multiple of the pointer size: 64-bit Windows gives 16 + 12 +
            // 36 = 64, and 64-bit pcsc-lite gives 16 + 24 + 33 = 73, rounded up to 80.
            int size = (2 * p + 3 * d + atr + p - 1) / p * p;
            IntPtr st = Marshal.AllocHGlobal(size);
            IntPtr name = Marshal.StringToHGlobalAnsi(reader);
            try
            {
                // Zeroing leaves the current state at 0 and the user data null, so the call
                // reports the reader's state instead of waiting for a change from a known state.
                for (int i = 0; i < size; i++) Marshal.WriteByte(st, i, 0);
                Marshal.WriteIntPtr(st, 0, name);
                // A timeout of 0 asks for the state now, and a count of 1 passes the single
                // structure.
                uint r = lite ? Code(Lite.SCardGetStatusChange(context, IntPtr.Zero, st, (IntPtr)1))
                              : Win.SCardGetStatusChange(context, 0, st, 1);
                // The event state follows the two pointers and the current state: offset 20 on
                // 64-bit Windows, and 24 on 64-bit pcsc-lite, where the low 32 bits of the 8-byte
                // DWORD are read. It is read whatever r is, so callers test r first, as WaitForEid
                // does.
                state = (ReaderState)Marshal.ReadInt32(st, 2 * p + d);
                return r;
            }
            finally
            {
                // Both unmanaged blocks are freed even when the native call throws.
                Marshal.FreeHGlobal(name);
                Marshal.FreeHGlobal(st);
            }
        }

        internal static uint SCardConnect(SCARDCONTEXT context, string reader, CardShareMode share, CardProtocols preferred, out SCARDHANDLE card, out CardProtocols protocol)
        {
            uint r;
            if (lite)
            {
                r = Code(Lite.SCardConnect(context, reader, (IntPtr)(int)share, (IntPtr)(int)preferred, out card, out IntPtr active));
                protocol = (CardProtocols)(int)active;
            }
            else
            {
                r = Win.SCardConnect(context, reader, (uint)share, (uint)preferred, out card, out uint active);
                protocol = (CardProtocols)active;
            }
            // The negotiated protocol is stored on the handle so that later SCardTransmit calls
            // need not be given it.
            card.Protocol = protocol;
            return r;
        }

        /// <summary>
        /// Takes a raw IntPtr so that SCARDHANDLE.ReleaseHandle can call it with its handle field.
        /// </summary>
        internal static uint SCardDisconnect(IntPtr card, CardDisposition disposition) =>
            lite ? Code(Lite.SCardDisconnect(card, (IntPtr)(int)disposition)) : Win.SCardDisconnect(card, (uint)disposition);

        internal static uint SCardBeginTransaction(SCARDHANDLE card) =>
            lite ? Code(Lite.SCardBeginTransaction(card)) : Win.SCardBeginTransaction(card);

        internal static uint SCardEndTransaction(SCARDHANDLE card, CardDisposition disposition) =>
            lite ? Code(Lite.SCardEndTransaction(card, (IntPtr)(int)disposition)) : Win.SCardEndTransaction(card, (uint)disposition);

        /// <summary>
        /// Sends send[0..sendLength) and receives into recv; recvLength goes in as the buffer size
        /// and comes back as the received length. The request header (SCARD_IO_REQUEST) carries
        /// the card's protocol when it is one of pci; no receive header is taken.
        /// </summary>
        internal static uint SCardTransmit(SCARDHANDLE card, CardPCI pci, byte[] send, int sendLength, byte[] recvPci, byte[] recv, ref int recvLength)
        {
            // The card's protocol is masked by pci: with SCARD_PCI_Tn either negotiated protocol
            // passes through, while a protocol outside pci leaves 0.
            int protocol = (int)card.Protocol & (int)pci;
            int d = DwordSize;
            // SCARD_IO_REQUEST holds the protocol and the header's own length, each DWORD-sized,
            // so the length is 8 on Windows and 16 on 64-bit pcsc-lite. GetBytes writes 4
            // little-endian bytes, and the upper half of an 8-byte field stays zero.
            byte[] header = new byte[2 * d];
            BitConverter.GetBytes(protocol).CopyTo(header, 0);
            BitConverter.GetBytes(2 * d).CopyTo(header, d);
            if (lite)
            {
                // recvLength goes in as the buffer size, and the native call writes back the count
                // of bytes received.
                IntPtr len = (IntPtr)recvLength;
                uint r = Code(Lite.SCardTransmit(card, header, send, (IntPtr)sendLength, recvPci, recv, ref len));
                recvLength = (int)len;
                return r;
            }
            else
            {
                uint len = (uint)recvLength;
                uint r = Win.SCardTransmit(card, header, send, (uint)sendLength, recvPci, recv, ref len);
                recvLength = (int)len;
                return r;
            }
        }

        /// <summary>
        /// winscard.dll, with 32-bit DWORD arguments and the ANSI entry points for the calls that
        /// take or return strings.
        /// </summary>
        static class Win
        {
            const string dll = "winscard.dll";
            [DllImport(dll)] internal static extern uint SCardEstablishContext(uint scope, IntPtr r1, IntPtr r2, out SCARDCONTEXT context);
            [DllImport(dll)] internal static extern uint SCardReleaseContext(IntPtr context);
            [DllImport(dll, EntryPoint = "SCardListReadersA")] internal static extern uint SCardListReaders(SCARDCONTEXT context, byte[] groups, byte[] readers, ref uint length);
            [DllImport(dll, EntryPoint = "SCardGetStatusChangeA")] internal static extern uint SCardGetStatusChange(SCARDCONTEXT context, uint timeout, IntPtr states, uint count);
            [DllImport(dll, EntryPoint = "SCardConnectA", CharSet = CharSet.Ansi)] internal static extern uint SCardConnect(SCARDCONTEXT context, string reader, uint share, uint preferred, out SCARDHANDLE card, out uint active);
            [DllImport(dll)] internal static extern uint SCardDisconnect(IntPtr card, uint disposition);
            [DllImport(dll)] internal static extern uint SCardBeginTransaction(SCARDHANDLE card);
            [DllImport(dll)] internal static extern uint SCardEndTransaction(SCARDHANDLE card, uint disposition);
            [DllImport(dll)] internal static extern uint SCardTransmit(SCARDHANDLE card, byte[] sendPci, byte[] send, uint sendLength, byte[] recvPci, byte[] recv, ref uint recvLength);
        }

        /// <summary>
        /// pcsc-lite, where each DWORD and LONG is a C long and so is passed and returned as
        /// IntPtr.
        /// </summary>
        static class Lite
        {
            const string dll = "libpcsclite.so.1";
            [DllImport(dll)] internal static extern IntPtr SCardEstablishContext(IntPtr scope, IntPtr r1, IntPtr r2, out SCARDCONTEXT context);
            [DllImport(dll)] internal static extern IntPtr SCardReleaseContext(IntPtr context);
            [DllImport(dll)] internal static extern IntPtr SCardListReaders(SCARDCONTEXT context, byte[] groups, byte[] readers, ref IntPtr length);
            [DllImport(dll)] internal static extern IntPtr SCardGetStatusChange(SCARDCONTEXT context, IntPtr timeout, IntPtr states, IntPtr count);
            [DllImport(dll, CharSet = CharSet.Ansi)] internal static extern IntPtr SCardConnect(SCARDCONTEXT context, string reader, IntPtr share, IntPtr preferred, out SCARDHANDLE card, out IntPtr active);
            [DllImport(dll)] internal static extern IntPtr SCardDisconnect(IntPtr card, IntPtr disposition);
            [DllImport(dll)] internal static extern IntPtr SCardBeginTransaction(SCARDHANDLE card);
            [DllImport(dll)] internal static extern IntPtr SCardEndTransaction(SCARDHANDLE card, IntPtr disposition);
            [DllImport(dll)] internal static extern IntPtr SCardTransmit(SCARDHANDLE card, byte[] sendPci, byte[] send, IntPtr sendLength, byte[] recvPci, byte[] recv, ref IntPtr recvLength);
        }
    }
}
