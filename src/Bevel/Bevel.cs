using System.Drawing.Design;
using System.Windows.Forms;

namespace Bevel
{
	/// <summary>
	/// Represents a member of each of the two groups of predefined border 
	/// types. 
	/// </summary>
	/// <remarks>
	/// In borders identified as <see cref="BevelStyle.Raised"/> the border appears 
	/// raised from the inside while in borders identified as <see cref="BevelStyle.Lowered"/> 
	/// the border appears to be engraved in the drawing surface.
	///	</remarks>
	internal enum BevelStyle
	{
		/// <summary>
		/// Border gives the appearance of being embossed.
		/// </summary>
		Lowered,
		/// <summary>
		/// Border gives the appearance of being raised.
		/// </summary>
		Raised
	}





	/// <summary>
	/// Enumerator to define different symbol objects that can be displayed inside the control.
	/// </summary>
	internal enum BevelType
	{
		/// <summary>
		/// Box - Visible sunken box
		/// </summary>
		Box,
		/// <summary>
		/// Frame - Visible sunken border around the edge
		/// </summary>
		Frame,
		/// <summary>
		/// Top Line - Visible line at the top of the control
		/// </summary>
		TopLine,
		/// <summary>
		/// Bottom Line - Visible line at the bottom of the control
		/// </summary>
		BottomLine,
		/// <summary>
		/// Left Line - Visible line at the left of the control
		/// </summary>
		LeftLine,

		/// <summary>
		/// Right Line - Visible line at the right of the control
		/// </summary>
		RightLine,

		/// <summary>
		/// Spacer - Invisible area that the size of the control.
		/// </summary>
		Spacer
	}
}
