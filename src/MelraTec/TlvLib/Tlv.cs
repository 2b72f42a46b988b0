/*
 * Leaf TLV element whose value is a raw byte array. It is built from bytes or UTF-8 text, or by
 * flattening a TlvConstructed's encoded children into one value. Typed getters decode that value
 * through Conversions as big-endian, BCD, UTF-8 or a BCD timestamp. Serialise writes tag, length
 * and value to a stream. DeserialiseLengthValue is called after TlvUtils has already read the tag
 * and chosen this class.
 */
using MelraTec.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace MelraTec.TlvLib
{
    class Tlv : TlvBase
    {
        public Tlv(uint tag)
            : base(tag)
        {
        }
        public Tlv(uint tag, byte[] value)
            : base(tag)
        {
            this.mValue = value;
        }
        public Tlv(uint tag, string value)
            : base(tag)
        {
            this.mValue = Encoding.UTF8.GetBytes(value);
        }
        /// <summary>
        /// Keeps the group's tag but stores the children's encoding as opaque bytes. TlvMessage
        /// relies on this to get the exact body bytes for its checksum; IsConstructed still reports
        /// true because it looks only at the tag.
        /// </summary>
        public Tlv(TlvConstructed tlv)
            : base(tlv.Tag)
        {
            MemoryStream ms = new MemoryStream();
            tlv.SerialiseValue(ms);
            this.mValue = ms.ToArray();
        }
        /// <summary>
        /// Copies the value bytes, so changes to the copy do not reach source.
        /// </summary>
        public Tlv(Tlv source)
            : base(source)
        {
            if (source.mValue != null)
            {
                this.mValue = new byte[source.mValue.Length];
                source.mValue.CopyTo(this.mValue, 0);
            }
        }
        public override int Length
        {
            get { return (this.mValue != null) ? mValue.Length : 0; }
        }
        public virtual byte[] Value
        {
            get { return mValue; }
            // Stores the given array itself, not a copy.
            set { mValue = value; }
        }
        public byte GetValueUInt8FromHex()
        {
            return this.mValue[0];
        }
        /// <summary>
        /// The hex getters read only the first 2, 4 or 8 bytes as big-endian; any longer tail is
        /// ignored.
        /// </summary>
        public UInt16 GetValueUInt16FromHex()
        {
            return Conversions.HexToUInt16(mValue);
        }
        public UInt32 GetValueUInt32FromHex()
        {
            return Conversions.HexToUInt32(mValue);
        }
        public UInt64 GetValueUInt64FromHex()
        {
            return Conversions.HexToUInt64(mValue);
        }
        public byte GetValueUInt8FromBcd()
        {
            return Conversions.BcdToUInt8(mValue[0]);
        }
        public UInt16 GetValueUInt16FromBcd()
        {
            return Conversions.BcdToUInt16(mValue);
        }
        public UInt32 GetValueUInt32FromBcd()
        {
            return Conversions.BcdToUInt32(mValue);
        }
        public UInt64 GetValueUInt64FromBcd()
        {
            return Conversions.BcdToUInt64(mValue);
        }
        public string GetValueFromString()
        {
            return Encoding.UTF8.GetString(mValue);
        }
        public DateTime GetValueFromDateTime()
        {
            return Conversions.BcdToDateTime(mValue);
        }
        public override int Serialise(Stream stream)
        {
            int length = 0;
            length += TlvUtils.SerialiseTag(this.mTag, stream);
            length += TlvUtils.SerialiseLength(mValue != null ? mValue.Length : 0, stream);
            if (mValue != null && mValue.Length > 0)
            {
                stream.Write(mValue, 0, mValue.Length);
                length += mValue.Length;
            }
            return length;
        }
        /// <summary>
        /// Returns the number of length and value bytes consumed, or 0 if the value could not be
        /// read in full. In that case mValue is left as an empty array.
        /// </summary>
        public override int DeserialiseLengthValue(Stream stream)
        {
            int lengthLength, valueLength;
            lengthLength = TlvUtils.DeserialiseLength(stream, out valueLength);
            mValue = new byte[0];
            if (valueLength > 0)
            {
                byte[] value = ReadValue(stream, valueLength);
                if (value == null)
                    return 0;
                mValue = value;
            }
            return lengthLength + valueLength;
        }
        /// <summary>
        /// Fails early when a seekable stream has fewer bytes left than count. Otherwise it reads
        /// in chunks of at most 4096 bytes, so memory grows with the bytes actually read rather
        /// than with a length field taken from the stream.
        /// </summary>
        private static byte[] ReadValue(Stream stream, int count)
        {
            if (stream.CanSeek && count > stream.Length - stream.Position)
            {
                return null;
            }
            MemoryStream ms = new MemoryStream();
            byte[] chunk = new byte[Math.Min(count, 4096)];
            while (count > 0)
            {
                int n = Math.Min(count, chunk.Length);
                if (!TlvUtils.Read(stream, chunk, 0, n))
                {
                    return null;
                }
                ms.Write(chunk, 0, n);
                count -= n;
            }
            return ms.ToArray();
        }
        private byte[] mValue = null;
    }
}
