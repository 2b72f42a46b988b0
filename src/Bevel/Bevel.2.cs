/*
 * Declares the choices for drawing a bevel: lowered or raised, and whether it is a box, a frame,
 * one edge line or a spacer.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;


namespace Bevel
{
    /**************************** ENUMERATIONS *****************************/

    public enum BevelStyle : int
    {
        Lowered = 0,
        Raised = 1
    }

    public enum BevelType
    {
        Box = 0,
        Frame = 1,
        TopLine = 2,
        BottomLine = 3,
        LeftLine = 4,
        RightLine = 5,
        Spacer = 6
    }
}
