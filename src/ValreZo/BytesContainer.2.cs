/*
 * Wraps a byte array whose reference only the constructor sets.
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
