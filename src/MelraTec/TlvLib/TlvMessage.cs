/*
 * Frames a TLV message. A 4-byte big-endian size comes first, then the message id bytes, then a
 * root group tag and length wrapping header, body and footer groups. The size counts everything
 * after itself. Serialise flattens the body into one leaf Tlv so that subclasses can, through
 * SerialisationCallback, put data derived from the exact body bytes into the footer before any
 * size is computed. Deserialise scans the stream for the message id, reads the body as raw bytes,
 * and lets DeserialisationCallback accept or reject them before parsing them into a group. Both
 * base callbacks do nothing, or accept.
 */
using MelraTec.Utilities;
using System;
using System.IO;
using System.Text;

namespace MelraTec.TlvLib
{
    class TlvMessage
    {
        public TlvMessage(byte[] messageId)
        {
            this.mMessageId = messageId;
        }
        public TlvMessage(string messageId)
        {
            this.mMessageId = Encoding.ASCII.GetBytes(messageId);
        }
        public TlvMessage(byte[] messageId, TlvConstructed headerGroup, TlvConstructed bodyGroup, TlvConstructed footerGroup, uint rootGroupTag)
        {
            this.mMessageId = messageId;
            this.mRootGroupTag = rootGroupTag;
            this.mHeaderGroup = headerGroup;
            this.mBodyGroup = bodyGroup;
            this.mFooterGroup = footerGroup;
        }
        public TlvMessage(string messageId, TlvConstructed headerGroup, TlvConstructed bodyGroup, TlvConstructed footerGroup, uint rootGroupTag)
        {
            this.mMessageId = Encoding.ASCII.GetBytes(messageId);
            this.mRootGroupTag = rootGroupTag;
            this.mHeaderGroup = headerGroup;
            this.mBodyGroup = bodyGroup;
            this.mFooterGroup = footerGroup;
        }
        protected void Clear()
        {
            this.mHeaderGroup = null;
            this.mBodyGroup = null;
            this.mFooterGroup = null;
        }
        public TlvConstructed Header
        {
            get { return mHeaderGroup; }
        }
        public TlvConstructed Body
        {
            get { return mBodyGroup; }
        }
        public TlvConstructed Footer
        {
            get { return mFooterGroup; }
        }
        public int Serialise(Stream stream)
        {
            // The callback must run before the sizes are taken, because it may add or change
            // footer elements.
            Tlv bodyTlv = new Tlv(this.mBodyGroup);
            this.SerialisationCallback(bodyTlv);
            // For example, a 1-byte root tag, a rootGroupSize of 50 and an 8-byte id give
            // totalSize 8 + 50 + 1 + 1 = 60, written as 00 00 00 3C.
            int rootGroupSize = this.mHeaderGroup.GetTlvSize() + bodyTlv.GetTlvSize() + this.mFooterGroup.GetTlvSize();
            int totalSize = this.mMessageId.Length + rootGroupSize + TlvUtils.DetermineTagLength(this.mRootGroupTag) + TlvUtils.DetermineLengthLength(rootGroupSize);
            stream.Write(Conversions.UInt32ToHex((UInt32)totalSize), 0, 4);
            int length = 4;

            stream.Write(this.mMessageId, 0, this.mMessageId.Length);
            length += this.mMessageId.Length;
            length += TlvUtils.SerialiseTag(this.mRootGroupTag, stream);
            length += TlvUtils.SerialiseLength(rootGroupSize, stream);
            length += this.mHeaderGroup.Serialise(stream);
            length += bodyTlv.Serialise(stream);
            length += this.mFooterGroup.Serialise(stream);

            return length;
        }
        public int Deserialise(Stream stream)
        {
            int length = 0;

            this.Clear();

            // Reads the 4 size bytes together with the id and slides forward one byte at a time
            // until the id fills the end of the buffer. The first 4 bytes are then the size
            // prefix.
            byte[] buffer = new byte[4 + this.mMessageId.Length];
            if (!TlvUtils.ReadUntilHeaderDetected(stream, buffer, this.mMessageId))
            {
                System.Diagnostics.Debug.WriteLine("TlvMessage::Deserialise(): No header detected.");
                return 0;
            }
            length += buffer.Length;

            // Adds back the 4 prefix bytes, because length already counts them. For the 60
            // example, the expected total is 64 = 12 + 1 + 1 + 50.
            int totalLength = (int)Conversions.HexToUInt32(buffer) + 4;

            length += TlvUtils.DeserialiseTag(stream, out this.mRootGroupTag);
            int rootLength;
            length += TlvUtils.DeserialiseLength(stream, out rootLength);

            int valueLength;
            // This is null when the read tag is not constructed, because of the as cast.
            this.mHeaderGroup = TlvUtils.DeserialiseTlv(stream, out valueLength) as TlvConstructed;
            length += valueLength;
            // Read as a leaf so the callback sees the body bytes exactly as received.
            Tlv bodyTlv = TlvUtils.DeserialiseTlvNonRecursive(stream, out valueLength);
            length += valueLength;
            this.mFooterGroup = TlvUtils.DeserialiseTlv(stream, out valueLength) as TlvConstructed;
            length += valueLength;

            if (totalLength != length)
            {
                System.Diagnostics.Debug.WriteLine("TlvMessage::Deserialise(): Expected number of bytes != read bytes.");
                return 0;
            }
            if (!this.DeserialisationCallback(bodyTlv))
            {
                System.Diagnostics.Debug.WriteLine("TlvMessage::Deserialise(): MDC not correct.");
                return 0;
            }
            // The body is parsed only after the total size and the callback have both passed. Any
            // failure returns 0 and leaves the groups as they were read or as null.
            MemoryStream ms = new MemoryStream(bodyTlv.Value, false);
            this.mBodyGroup = new TlvConstructed(bodyTlv.Tag);
            if (this.mBodyGroup.DeserialiseValue(ms, bodyTlv.Length) != bodyTlv.Length)
            {
                System.Diagnostics.Debug.WriteLine("TlvMessage::Deserialise(): Deserialised size not as expected.");
                return 0;
            }
            return length;
        }
        protected virtual void SerialisationCallback(Tlv bodyTlv)
        {
        }
        protected virtual bool DeserialisationCallback(Tlv bodyTlv)
        {
            return true;
        }
        protected byte[] mMessageId = null;
        protected uint mRootGroupTag = 0;
        protected TlvConstructed mHeaderGroup = null;
        protected TlvConstructed mBodyGroup = null;
        protected TlvConstructed mFooterGroup = null;
    }
}
