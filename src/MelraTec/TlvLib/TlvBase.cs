/*
 * Common base for leaf and constructed TLV nodes. It owns the tag and derives the full encoded
 * size from the tag, the length field and the value, leaving value length and encoding to
 * subclasses.
 */
using System.IO;

namespace MelraTec.TlvLib
{
    abstract class TlvBase
    {
        public TlvBase()
        {
        }
        public TlvBase(uint tag)
        {
            this.mTag = tag;
        }
        public TlvBase(TlvBase source)
        {
            this.mTag = source.mTag;
        }
        public uint Tag
        {
            get { return this.mTag; }
        }
        public int GetTlvSize()
        {
            int length = this.Length;
            // For example, tag 0x9F02 with a 6-byte value gives 2 + 1 + 6 = 9 bytes.
            return TlvUtils.DetermineTagLength(this.mTag) + TlvUtils.DetermineLengthLength(length) + length;
        }
        public abstract int Serialise(Stream stream);
        public abstract int DeserialiseLengthValue(Stream stream);
        public abstract int Length { get; }
        public bool IsConstructed()
        {
            return TlvUtils.IsConstructed(mTag);
        }
        protected uint mTag = 0;
    }
}
