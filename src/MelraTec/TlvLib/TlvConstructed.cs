/*
 * Constructed TLV element: an ordered list of child elements, leaf or constructed, whose encodings
 * together make its value. Builders add children, with numbers packed by Conversions as big-endian
 * or BCD. Length, Serialise and DeserialiseValue walk the children recursively, and
 * TlvUtils.DeserialiseTlv picks the child type from each tag. The Find methods search only direct
 * children and return the first match by tag.
 */
using MelraTec.Utilities;
using System;
using System.Collections.Generic;
using System.IO;

namespace MelraTec.TlvLib
{
    class TlvConstructed : TlvBase
    {
        public TlvConstructed()
        {
        }
        public TlvConstructed(uint tag)
            : base(tag)
        {
        }
        public void AddTlv(TlvBase tlv)
        {
            // Rejects null and the group itself; deeper loops through other groups are not
            // checked.
            if(tlv == null || tlv == (TlvBase)this)
            {
                // Ignore
                return;
            }
            this.mTlvList.Add(tlv);
        }
        public void AddTlvUInt8AsHex(uint tag, byte value)
        {
            byte[] data = new byte[1];
            data[0] = value;
            this.mTlvList.Add(new Tlv(tag, data));
        }
        public void AddTlvUInt16AsHex(uint tag, UInt16 value)
        {
            this.mTlvList.Add(new Tlv(tag, Conversions.UInt16ToHex(value)));
        }
        public void AddTlvUInt32AsHex(uint tag, UInt32 value)
        {
            this.mTlvList.Add(new Tlv(tag, Conversions.UInt32ToHex(value)));
        }
        public void AddTlvUInt64AsHex(uint tag, UInt64 value)
        {
            this.mTlvList.Add(new Tlv(tag, Conversions.UInt64ToHex(value)));
        }
        public void AddTlvUInt8AsBcd(uint tag, byte value)
        {
            byte[] data = new byte[1];
            data[0] = Conversions.UInt8ToBcd(value);
            this.mTlvList.Add(new Tlv(tag, data));
        }
        public void AddTlvUInt16AsBcd(uint tag, UInt16 value)
        {
            // Uses the default widths from Conversions: 2 bytes here, and 4 and 8 bytes for the
            // larger sizes. For example, AddTlvUInt32AsBcd(tag, 1234) stores 00 00 12 34.
            this.mTlvList.Add(new Tlv(tag, Conversions.UInt16ToBcd(value)));
        }
        public void AddTlvUInt32AsBcd(uint tag, UInt32 value)
        {
            this.mTlvList.Add(new Tlv(tag, Conversions.UInt32ToBcd(value)));
        }
        public void AddTlvUInt64AsBcd(uint tag, UInt64 value)
        {
            this.mTlvList.Add(new Tlv(tag, Conversions.UInt64ToBcd(value)));
        }
        public void AddTlvAsString(uint tag, string str)
        {
            this.mTlvList.Add(new Tlv(tag, str));
        }
        public override int Length
        {
            get
            {
                // Recomputed on every call by summing each child's full tag, length and value
                // size, which walks the whole subtree.
                int length = 0;
                foreach (TlvBase tlv in this.mTlvList)
                {
                    length += tlv.GetTlvSize();
                }
                return length;
            }
        }
        /**
         * <summary>Return the value of the object to work with the tlv objects easily</summary>
         */
        public List<TlvBase> GetTlvList()
        {
            // Returns the live list, so adding to or removing from it changes what is serialised.
            return this.mTlvList;
        }
        public override int Serialise(Stream stream)
        {
            int length = 0;

            length += TlvUtils.SerialiseTag(this.mTag, stream);
            // Length is computed before any child is written, so the length field matches the
            // bytes that SerialiseValue then writes.
            length += TlvUtils.SerialiseLength(this.Length, stream);
            length += this.SerialiseValue(stream);
            return length;
        }
        public int SerialiseValue(Stream stream)
        {
            int length = 0;
            foreach (TlvBase tlv in this.mTlvList)
            {
                length += tlv.Serialise(stream);
            }
            return length;
        }
        /// <summary>
        /// An empty group consumes only its length bytes. A child area that does not parse to
        /// exactly the declared size gives 0.
        /// </summary>
        public override int DeserialiseLengthValue(Stream stream)
        {
            int lengthLength, valueLength;
            lengthLength = TlvUtils.DeserialiseLength(stream, out valueLength);            

            if (valueLength > 0)
            {
                valueLength = this.DeserialiseValue(stream, valueLength);
                if (valueLength == 0)
                {
                    return 0;
                }
            }
            return lengthLength + valueLength;
        }
        /// <summary>
        /// Reads children until offset reaches length. A child is kept even if its own value read
        /// failed, and a zero-byte read stops the loop. The method returns 0 unless the consumed
        /// bytes equal length exactly, so a child running past the boundary is reported as failure.
        /// </summary>
        public int DeserialiseValue(Stream stream, int length)
        {
            int offset = 0;

            while (offset < length)
            {
                int bytesRead;
                TlvBase tlv = TlvUtils.DeserialiseTlv(stream, out bytesRead);
                if (tlv != null)
                {
                    this.mTlvList.Add(tlv);
                }
                if (bytesRead == 0)
                {
                    break;
                }
                offset += bytesRead;
            }
            if (length != offset)
            {
                return 0;
            }
            return offset;
        }
        /**
         * <summary>Find a first tlv object based on tag</summary>
         */
        public TlvBase Find(uint tag)
        {
            return mTlvList.Find(item => item.Tag == tag);
        }
        /**
         * <summary>Find a first leaf tlv object based on tag</summary>
         */
        public Tlv FindTlv(uint tag)
        {
            TlvBase tlv = this.Find(tag);

            if (tlv == null)
            {
                return null;
            }
            else if (tlv.IsConstructed())
            {
                // A leaf Tlv built from a TlvConstructed has a constructed tag, so it is not
                // returned here.
                return null;
            }
            else
            {
                return tlv as Tlv;
            }
        }
        /**
         * <summary>Find a first constructed tlv object based on tag</summary>
         */
        public TlvConstructed FindTlvConstructed(uint tag)
        {
            TlvBase tlv = this.Find(tag);

            if (tlv == null)
            {
                return null;
            }
            else if (!tlv.IsConstructed())
            {
                return null;
            }
            else
            {
                return tlv as TlvConstructed;
            }
        }
        /**
         * <summary>Find a list of tlv objects with the same tag</summary>
         */
        public List<TlvBase> FindAll(uint tag)
        {
            return this.mTlvList.FindAll(item => item.Tag == tag);
        }
        /// <summary>
        /// Insertion order is serialisation order.
        /// </summary>
        private List<TlvBase> mTlvList = new List<TlvBase>();
    }
}
