/*
 * Low-level BER-style TLV coding shared by the TLV classes. It covers tag and length sizing,
 * encoding and decoding, choosing a leaf or constructed node from the tag, and blocking reads. The
 * decode helpers return the number of bytes consumed and use 0 to signal failure. Callers such as
 * TlvConstructed.DeserialiseValue and TlvMessage.Deserialise compare those counts against declared
 * lengths. Tags are kept in a uint as their encoded bytes, most significant first.
 */
using System;
using System.IO;
using System.Linq;

namespace MelraTec.TlvLib
{
    static class TlvUtils
    {
        public static bool IsConstructed(uint tag)
        {
            // Shifts down to the first encoded tag byte and tests its 0x20 bit. For example, 0xE1
            // is constructed, while 0x1C and 0x9F02 are not.
            while (tag >= 256)
            {
                tag >>= 8;
            }
            return ((tag & 0x20) == 0x20);
        }
        /**
         * <summary>Calculate how many bytes the tag will occupy</summary>
         */
        public static int DetermineTagLength(uint tag)
        {
            int length = 0;

            // Counts bytes up to the highest non-zero one, so 0x9F02 gives 2.
            while (tag != 0)
            {
                tag >>= 8;
                length++;
            }
            return length;
        }
        /**
         * <summary>Calculate how many bytes the length will occupy</summary>
         */
        public static int DetermineLengthLength(int length)
        {
            // Must agree with SerialiseLength. For example, 200 takes 2 bytes and 300 takes 3.
            if (length < 0x80)
                return 1;
            else if (length < 0x0100)
                return 2;
            else if (length < 0x010000)
                return 3;
            else if (length < 0x01000000)
                return 4;
            else
                return 5;
        }
        /**
         * <summary>Serialise tag into stream</summary>
         */
        internal static int SerialiseTag(uint tag, Stream stream)
        {
            if (tag == 0)
            {
                stream.WriteByte(0);
                return 1;
            }
            else
            {
                int length = 0;
                byte[] buffer = new byte[4];
                int i = 4;
                while (tag != 0)
                {
                    // Fills the buffer from the end, so the tag bytes are written most significant
                    // first and leading zero bytes are skipped.
                    buffer[--i] = (byte)(tag & 0xFF);
                    tag >>= 8;
                    length++;
                }
                stream.Write(buffer, i, length);
                return length;
            }
        }
        /**
         * <summary>Serialise length into stream</summary>
         */
        internal static int SerialiseLength(int length, Stream stream)
        {
            // Values below 0x80 use one byte. Larger values use 0x80 plus the count of following
            // big-endian bytes, for example 300 becomes 82 01 2C.
            if (length < 0x80)
            {
                stream.WriteByte((byte)length);
                return 1;
            }
            else if (length < 0x0100)
            {
                stream.WriteByte(0x81);
                stream.WriteByte((byte)length);
                return 2;
            }
            else if (length < 0x010000)
            {
                stream.WriteByte(0x82);
                stream.WriteByte((byte)(length >> 8));
                stream.WriteByte((byte)length);
                return 3;
            }
            else if (length < 0x01000000)
            {
                stream.WriteByte(0x83);
                stream.WriteByte((byte)(length >> 16));
                stream.WriteByte((byte)(length >> 8));
                stream.WriteByte((byte)length);
                return 4;
            }
            else
            {
                stream.WriteByte(0x84);
                stream.WriteByte((byte)(length >> 24));
                stream.WriteByte((byte)(length >> 16));
                stream.WriteByte((byte)(length >> 8));
                stream.WriteByte((byte)length);
                return 5;
            }
        }
        /**
         * <summary>Deserialise tag from stream</summary>
         */
        internal static int DeserialiseTag(Stream stream, out uint outTag)
        {
            byte[] buffer = new byte[1];
            outTag = 0;
            if (!Read(stream, buffer, 0, 1))
            {
                return 0;
            }
            uint tag = (uint)buffer[0];
            int length = 1;
            // Low five bits all set indicate that the tag is made up of more than 1 byte
            if ((buffer[0] & 0x1F) == 0x1F)
            {
                // For example, 9F 02: 0x9F has its low five bits set, so 0x02 is read and the tag
                // becomes 0x9F02. Bit 0x80 of 0x02 is clear, so reading stops with length 2.
                do
                {
                    if (!Read(stream, buffer, 0, 1))
                    {
                        return 0;
                    }
                    if ((buffer[0] & 0x7F) == 0x00)
                    {
                        // Subsequent bytes of a multibyte tag cannot have all low seven bits cleared
                        return 0;
                    }
                    tag <<= 8;
                    tag |= (uint)buffer[0];
                    length++;
                }
                while ((buffer[0] & 0x80) == 0x80);
            }
            outTag = tag;
            return length;
        }
        /**
         * <summary>Deserialise length from stream</summary>
         */
        internal static int DeserialiseLength(Stream stream, out int outLength)
        {
            outLength = 0;
            byte[] buffer = new byte[1];
            if (!Read(stream, buffer, 0, 1))
            {
                return 0;
            }
            else if ((buffer[0] & 0x80) == 0x80)
            {
                int length = 0;
                // Long form: the low seven bits give how many length bytes follow. More than 4 is
                // refused, and 0x80 alone yields length 0 in one byte.
                int lenLen = buffer[0] & 0x7F;
                if (lenLen > 4)
                {
                    return 0;
                }
                for (int i = 0; i != lenLen; i++)
                {
                    if (!Read(stream, buffer, 0, 1))
                    {
                        return 0;
                    }
                    length <<= 8;
                    length += (int)buffer[0];
                }
                // Four bytes with the top bit set overflow int into a negative value, which is
                // refused.
                if (length < 0)
                {
                    return 0;
                }
                outLength = length;
                return 1 + lenLen;
            }
            else
            {
                outLength = (int)buffer[0];
                return 1;
            }
        }
        internal static TlvBase DeserialiseTlv(Stream stream, out int outBytesRead)
        {
            outBytesRead = 0;
            int length = 0;
            uint tag;
            length += TlvUtils.DeserialiseTag(stream, out tag);

            TlvBase tlv = null;
            // If the tag read fails, tag stays 0 and a leaf Tlv is tried. outBytesRead counts what
            // was consumed, even if the value read failed.
            if (TlvUtils.IsConstructed(tag))
            {
                tlv = new TlvConstructed(tag);
            }
            else
            {
                tlv = new Tlv(tag);
            }
            length += tlv.DeserialiseLengthValue(stream);

            outBytesRead = length;

            return tlv;
        }
        internal static Tlv DeserialiseTlvNonRecursive(Stream stream, out int outBytesRead)
        {
            int length = 0;
            uint tag;
            length += TlvUtils.DeserialiseTag(stream, out tag);

            // Always builds a leaf, so a constructed tag's children stay as raw bytes.
            Tlv tlv = new Tlv(tag);
            length += tlv.DeserialiseLengthValue(stream);

            outBytesRead = length;

            return tlv;
        }
        internal static bool ReadUntilHeaderDetected(Stream stream, byte[] buffer, byte[] header)
        {
            if (header.Length > buffer.Length)
            {
                return false;
            }
            // First fills the whole buffer, then shifts one byte left and reads one new byte at a
            // time until the header matches the buffer's tail. It returns false only when the
            // stream ends first.
            if (!TlvUtils.Read(stream, buffer, 0, buffer.Length))
            {
                return false;
            }
            while (!TlvUtils.DetectHeader(buffer, header))
            {
                Array.Copy(buffer, 1, buffer, 0, buffer.Length - 1);
                if (!TlvUtils.Read(stream, buffer, buffer.Length - 1, 1))
                {
                    return false;
                }
            }
            return true;
        }
        private static bool DetectHeader(byte[] buffer, byte[] header)
        {
            int startOffset = buffer.Length - header.Length;
            for (int i = 0; i != header.Length; i++)
            {
                if (header[i] != buffer[i + startOffset])
                {
                    return false;
                }
            }
            return true;
        }
        internal static bool Read(Stream stream, byte[] buffer, int offset, int count)
        {
            int remaining = count;
            int readLength = 0;
            while (remaining > 0)
            {
                // Stream.Read may return fewer bytes than asked, so the loop keeps reading. A
                // return of 0 means the stream ended before count bytes arrived.
                readLength = stream.Read(buffer, offset, remaining);
                if (readLength <= 0)
                    return false;
                remaining -= readLength;
                offset += readLength;
            }
            return true;
        }
    }
}
