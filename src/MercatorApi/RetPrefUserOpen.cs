/*
 * Holds a size and a screen location as two public fields.
 */
using System.Drawing;

namespace MercatorApi
{
    public class RetPrefUserOpen {
		public System.Drawing.Size size;
		public System.Drawing.Point location;
	}
}
