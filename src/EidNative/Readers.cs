/*
 * The PC/SC context over the readers of the machine: WaitForEid returns the card of the first
 * reader that holds one. EidFile holds the SELECT commands of the eID files that ReadRaw reads.
 */
using System;
using System.Threading;

namespace EidNative
{
    public class Readers : IDisposable
    {
        private readonly SCARDCONTEXT m_context;

        /// <exception cref="ReaderException" />
        public Readers(ReaderScope scope)
        {
            // ReaderScope.User is 1 while SCARD_SCOPE_USER is 0 (ContextScope.cs).
            uint r = WinscardDll.SCardEstablishContext(scope == ReaderScope.System ? ContextScope.SCARD_SCOPE_SYSTEM : ContextScope.SCARD_SCOPE_USER, out m_context);
            if (r != 0)
            {
                throw new ReaderException("De kaartlezerdienst is niet beschikbaar. SCardEstablishContext gaf return code " + r.ToString("X"));
            }
        }

        /// <summary>
        /// Polls the readers until one holds a card or the timeout passes.
        /// </summary>
        /// <exception cref="ReaderException">no reader</exception>
        /// <exception cref="NoCardException">no card before the timeout</exception>
        public EidCard WaitForEid(TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            while (true)
            {
                uint r = WinscardDll.SCardListReaders(m_context, out string[] readers);
                if (r != 0)
                {
                    throw new ReaderException("Fout bij het opsommen van de kaartlezers. SCardListReaders gaf return code " + r.ToString("X"));
                }
                if (readers.Length == 0)
                {
                    throw new ReaderException("Geen kaartlezer gevonden.");
                }
                foreach (string reader in readers)
                {
                    if (WinscardDll.SCardGetStatusChange(m_context, reader, out ReaderState state) == 0 && (state & ReaderState.SCARD_STATE_PRESENT) != 0)
                    {
                        return new EidCard(m_context, reader);
                    }
                }
                if (DateTime.Now >= end)
                {
                    throw new NoCardException("Kaart is niet aanwezig in de lezer.");
                }
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            if (!m_context.IsInvalid && !m_context.IsClosed) m_context.Close();
        }
    }

    /// <summary>
    /// SELECT by path from the master file (3F00), eID folder DF01; P2 0C asks for no answer data.
    /// </summary>
    public static class EidFile
    {
        public static byte[] Id => new byte[] { 0x00, 0xA4, 0x08, 0x0C, 0x06, 0x3F, 0x00, 0xDF, 0x01, 0x40, 0x31 };
        public static byte[] Address => new byte[] { 0x00, 0xA4, 0x08, 0x0C, 0x06, 0x3F, 0x00, 0xDF, 0x01, 0x40, 0x33 };
        public static byte[] Photo => new byte[] { 0x00, 0xA4, 0x08, 0x0C, 0x06, 0x3F, 0x00, 0xDF, 0x01, 0x40, 0x35 };
    }
}
