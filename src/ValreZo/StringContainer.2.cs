/*
 * Wraps a string set once by the constructor, then read-only.
 */
namespace ValreZo
{
	public class StringContainer
	{
		public string String { get; private set; }
		public StringContainer(string s)
		{
			String = s;
		}
	}
}
