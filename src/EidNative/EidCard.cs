/*
 * Opens a PC/SC connection to a card in a named reader and reads whole files from it with ISO
 * 7816-4 APDUs sent through SCardTransmit. The constructor connects, and ReadRaw is then called
 * once per file. Each ReadRaw call sends the caller's select command and then pages through the
 * file with READ BINARY until the card reports the end. It does all of this inside one card
 * transaction. WinSCard return codes become ReaderException, NoCardException or
 * InvalidOperationException. Dispose closes the card handle.
 */
using System;
using System.Security;

namespace EidNative
{
    /// <exception cref="ReaderException" />
    /// <exception cref="NoCardException" />
    public partial class EidCard : IDisposable
    {
        private SCARDHANDLE m_card;
        /// <summary>
        /// Stored from the caller and passed to SCardConnect.
        /// </summary>
        private readonly SCARDCONTEXT m_context;

        internal EidCard(SCARDCONTEXT context, string readerName)
        {
            m_context = context;
            // Set before connecting because SCardConnect is given ReaderName.
            ReaderName = readerName;
            CardProtocols protocol;
            // Shared mode lets other applications use the same reader, and either T=0 or T=1 is
            // accepted. The negotiated protocol is not kept.
            uint r = WinscardDll.SCardConnect(context, ReaderName, CardShareMode.SCARD_SHARE_SHARED, CardProtocols.SCARD_PROTOCOL_T0 | CardProtocols.SCARD_PROTOCOL_T1, out m_card, out protocol);
            if (r == WinscardDll.SCARD_W_REMOVED_CARD)
            {
                throw new NoCardException("Kaart is niet aanwezig in de lezer.");
            }
            else if (r == WinscardDll.SCARD_E_SHARING_VIOLATION)
            {
                throw new ReaderException("Een andere applicatie probeert reeds met de lezer te communiceren, probeer het later opnieuw.");
            }
            else if (r == 0x80100009)
            {
                throw new ReaderException("De kaartlezer maakt geen gebruik van een gekend register. De lezer werkt waarschijnlijk niet correct.");
            }
            else if (r != 0)
            {
                throw new InvalidOperationException("Onbekende fout bij aanspreking van kaartlezer. SCardConnect gaf return code " + r.ToString("X"));
            }
        }

        /// <summary>
        /// READ BINARY template: CLA 00, INS B0, P1/P2 offset, Le 00 (up to 256 bytes).
        /// </summary>
        static readonly byte[] GetFileOffsetCmd = new byte[] { 0x00, 0xB0, 0x00, 0x00, 0x00 };

        /// <exception cref="ReaderException" />
        /// <exception cref="NoCardException" />
        public byte[] ReadRaw(byte[] fileSelect)
        {
            // The transaction keeps other applications off the card between the select command and
            // the reads, so the card's selected file cannot change midway.
            uint r = WinscardDll.SCardBeginTransaction(m_card);
            if (r == WinscardDll.SCARD_E_READER_UNAVAILABLE)
            {
                throw new ReaderException("Kaartlezer is uitgeschakeld.");
            }
            else if (r == WinscardDll.SCARD_W_REMOVED_CARD)
            {
                throw new NoCardException("Kaart is niet aanwezig in de lezer.");
            }
            else if (r != 0)
            {
                throw new InvalidOperationException("Fout bij aanvang transactie met kaart. SCardBeginTransaction gaf return code " + r.ToString("X"));
            }
            try
            {
                // The buffer is 0x102 = 258 bytes: 256 data bytes plus the two status bytes.
                // remainBytes is in/out, holding the capacity on entry and the received length on
                // return.
                int remainBytes = 0x102;
                byte[] currentRecv = new byte[remainBytes];
                r = WinscardDll.SCardTransmit(m_card, WinscardDll.SCARD_PCI_Tn, fileSelect, fileSelect.Length, null, currentRecv, ref remainBytes);
                if (r == WinscardDll.SCARD_E_READER_UNAVAILABLE)
                {
                    throw new ReaderException("Kaartlezer is uitgeschakeld.");
                }
                else if (r == WinscardDll.SCARD_W_REMOVED_CARD)
                {
                    throw new NoCardException("Kaart is niet aanwezig in de lezer.");
                }
                else if (r != 0)
                {
                    throw new InvalidOperationException("Fout bij lezen van kaart. SCardTransmit gaf return code " + r.ToString("X"));
                }
                if (remainBytes < 0)
                {
                    throw new InvalidOperationException("buffer overrun 1");
                }
                // The select reply must begin with status 90 00, so the card must return only a
                // status word here.
                if (currentRecv[0] != 0x90 || currentRecv[1] != 0x00)
                {
                    throw new InvalidOperationException("Fout bij lezen van kaart. Reader gaf response " + currentRecv[0].ToString("X") + " " + currentRecv[1].ToString("X"));
                }

                int offset = 0x0000;
                // The request is a per-call copy because the offset and Le bytes are rewritten
                // below; writing into the static template would alter it for later calls.
                byte[] GetFileOffsetReq = new byte[GetFileOffsetCmd.Length];
                Array.Copy(GetFileOffsetCmd, GetFileOffsetReq, GetFileOffsetReq.Length);
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                do
                {
                    // The offset is split big-endian across P1 and P2; offset 0x0200 gives P1 02,
                    // P2 00.
                    GetFileOffsetReq[2] = (byte)(offset >> 8);
                    GetFileOffsetReq[3] = (byte)(offset & 0x00FF);
                    remainBytes = currentRecv.Length;
                    r = WinscardDll.SCardTransmit(m_card, WinscardDll.SCARD_PCI_Tn, GetFileOffsetReq, GetFileOffsetReq.Length, null, currentRecv, ref remainBytes);
                    if (r == WinscardDll.SCARD_E_READER_UNAVAILABLE)
                    {
                        throw new ReaderException("Kaartlezer is uitgeschakeld.");
                    }
                    else if (r == WinscardDll.SCARD_W_REMOVED_CARD)
                    {
                        throw new NoCardException("Kaart is niet aanwezig in de lezer.");
                    }
                    else if (r != 0)
                    {
                        throw new InvalidOperationException("Fout bij lezen van kaart. SCardTransmit gaf return code " + r.ToString("X"));
                    }
                    if (remainBytes < 0)
                    {
                        throw new InvalidOperationException("buffer overrun 2");
                    }

                    // Status 6B 00 means the offset is past the file end. This happens when the
                    // file length is an exact multiple of 256, so the data read so far is
                    // complete.
                    if (currentRecv[remainBytes - 2] == 0x6B && currentRecv[remainBytes - 1] == 0x00)
                    {
                        break;
                    }
                    else if (currentRecv[remainBytes - 2] == 0x6C)
                    {
                        // Status 6C XX gives the exact remaining length in XX, and the read is
                        // retried at the same offset with Le = XX. In a do-while, continue still
                        // evaluates the loop condition, which stays true because currentRecv[0] is
                        // 0x6C.
                        GetFileOffsetReq[4] = currentRecv[1];
                        continue;
                    }
                    else if (currentRecv[remainBytes - 2] != 0x90 || currentRecv[remainBytes - 1] != 0x00)
                    {
                        throw new InvalidOperationException("Fout bij het lezen van kaart. Reader gaf response " + currentRecv[0].ToString("X") + " " + currentRecv[1].ToString("X"));
                    }
                    // Only data bytes are kept, with the two trailing status bytes dropped, and
                    // the offset advances by the same count.
                    ms.Write(currentRecv, 0, remainBytes - 2);
                    offset += remainBytes - 2;

                } while (remainBytes == 0x102 || currentRecv[0] == 0x6C);

                return ms.ToArray();
            }
            finally
            {
                // SCARD_LEAVE_CARD leaves the card as it is when the transaction ends. This runs
                // on success and on error, so a failure here surfaces as one of the same exception
                // types.
                r = WinscardDll.SCardEndTransaction(m_card, CardDisposition.SCARD_LEAVE_CARD);
                if (r == WinscardDll.SCARD_E_READER_UNAVAILABLE)
                {
                    throw new ReaderException("Kaartlezer is uitgeschakeld.");
                }
                else if (r == WinscardDll.SCARD_W_REMOVED_CARD)
                {
                    throw new NoCardException("Kaart is niet aanwezig in de lezer.");
                }
                else if (r != 0)
                {
                    throw new InvalidOperationException("Fout bij de beindiging van de transactie met de kaart. SCardEndTransaction gaf return code " + r.ToString("X"));
                }
            }
        }

        #region IDisposable betreffende

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the card handle is released, and only when called with managed true and the handle
        /// is still valid and open.
        /// </summary>
        protected virtual void Dispose(bool managed)
        {
            if (managed)
            {
                if (!m_card.IsInvalid)
                {
                    if (!m_card.IsClosed)
                    {
                        m_card.Close();
                    }
                }
            }
        }

        #endregion
        public string ReaderName { get; private set;}

        ~EidCard()
        {
            Dispose(false);
        }
    }

    [Serializable]
    public class ReaderException : Exception
    {
        public ReaderException(string msg) : base(msg) { }

    }

    [Serializable]
    public class NoCardException : ReaderException
    {
        public NoCardException(string msg) : base(msg) { }
    }

    [Serializable]
    public class UnsupportedCardException : Exception
    {
        public UnsupportedCardException(string msg) : base(msg) { }
    }
}
