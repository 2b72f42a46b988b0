/*
 * Draws the bevel that BevelType names (box, frame, single line or an invisible spacer) in the two
 * colours of BevelStyle: a lowered bevel has its shadow on the top and left edges, a raised one on
 * the bottom and right edges.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Bevel
{
    /// <summary>
    /// Paints everything itself in OnPaint with one-pixel lines, and repaints on resize and
    /// whenever one of its four properties changes.
    /// </summary>
    public class BevelControl : Control
    {
        /// <summary>
        /// With these defaults a new control draws a lowered box: shadow on top and left, highlight
        /// on bottom and right, in the system button colours.
        /// </summary>
        private BevelStyle bevelStyle = BevelStyle.Lowered;
        private BevelType bevelType = BevelType.Box;
        private Color highlightColor = SystemColors.ButtonHighlight;
        private Color shadowColor = SystemColors.ButtonShadow;

        public BevelControl()
        {
            // ResizeRedraw is needed because every edge is placed from Width and Height, so a
            // resize must repaint the whole control. UserPaint with AllPaintingInWmPaint leaves
            // the drawing to OnPaint, and double buffering keeps the two passes from flickering.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        /// <summary>
        /// Each setter calls Invalidate even when the value is unchanged, so the next paint picks
        /// up the new style, type or colour.
        /// </summary>
        public BevelStyle BevelStyle { get => bevelStyle; set { bevelStyle = value; Invalidate(); } }
        public BevelType BevelType { get => bevelType; set { bevelType = value; Invalidate(); } }
        public Color HighlightColor { get => highlightColor; set { highlightColor = value; Invalidate(); } }
        public Color ShadowColor { get => shadowColor; set { shadowColor = value; Invalidate(); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Lowered swaps the colours: shadow goes to topLeft and highlight to bottomRight.
            // Raised gives the reverse.
            Color topLeft = bevelStyle == BevelStyle.Lowered ? shadowColor : highlightColor;
            Color bottomRight = bevelStyle == BevelStyle.Lowered ? highlightColor : shadowColor;
            // These are the last pixel's coordinates, not sizes. A 100 by 20 control gives right
            // 99 and bottom 19.
            int right = Width - 1, bottom = Height - 1;
            using (Pen tl = new Pen(topLeft), br = new Pen(bottomRight))
            {
                // A BevelType matched by no case draws nothing beyond base.OnPaint, which leaves
                // an invisible spacer.
                switch (bevelType)
                {
                    case BevelType.Box:
                        // Box draws the four outer edges, one pixel wide: top and left with the
                        // top-left pen, bottom and right with the other.
                        e.Graphics.DrawLine(tl, 0, 0, right, 0);
                        e.Graphics.DrawLine(tl, 0, 0, 0, bottom);
                        e.Graphics.DrawLine(br, 0, bottom, right, bottom);
                        e.Graphics.DrawLine(br, right, 0, right, bottom);
                        break;
                    case BevelType.Frame:
                        // Two nested rectangles in opposite colours make an engraved edge.
                        e.Graphics.DrawRectangle(tl, 0, 0, right - 1, bottom - 1);
                        // For 100 by 20, the first rectangle spans (0,0) to (98,18) and this one
                        // spans (1,1) to (99,19). The second covers the last column and row.
                        e.Graphics.DrawRectangle(br, 1, 1, right - 1, bottom - 1);
                        break;
                    // The single-line types draw two adjacent one-pixel lines, so the control
                    // needs at least two pixels across that side to show both.
                    case BevelType.TopLine:
                        e.Graphics.DrawLine(tl, 0, 0, right, 0);
                        e.Graphics.DrawLine(br, 0, 1, right, 1);
                        break;
                    case BevelType.BottomLine:
                        // The pair sits on the last two rows, bottom-1 and bottom, so it hugs the
                        // lower edge whatever the height.
                        e.Graphics.DrawLine(tl, 0, bottom - 1, right, bottom - 1);
                        e.Graphics.DrawLine(br, 0, bottom, right, bottom);
                        break;
                    case BevelType.LeftLine:
                        e.Graphics.DrawLine(tl, 0, 0, 0, bottom);
                        e.Graphics.DrawLine(br, 1, 0, 1, bottom);
                        break;
                    case BevelType.RightLine:
                        // Mirrors LeftLine on the last two columns.
                        e.Graphics.DrawLine(tl, right - 1, 0, right - 1, bottom);
                        e.Graphics.DrawLine(br, right, 0, right, bottom);
                        break;
                }
            }
        }
    }
}
