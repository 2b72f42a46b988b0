/*
 * Holds one byte array, set by the constructor, in a reference wrapper.
 */
namespace ValreZo
{
    public class BytesContainer
    {
        public byte[] Bytes { get; private set; }
        public BytesContainer(byte[] bytes)
        {
            Bytes = bytes;
        }
    }
}
