/*
 * Places a rectangle of a given size inside a bounding rectangle for a ContentAlignment or a
 * HorizontalAlignment, keeping a margin from the edges. Each overload picks a horizontal position
 * and, for ContentAlignment, a vertical one. It then clamps the result so the rectangle never
 * starts left of, or above, the margin edge.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    internal static class LayoutHelper
    {
        /// <summary>
        /// A single integer margin becomes equal padding on all four sides.
        /// </summary>
        public static RectangleF GetAlignedRectangle(RectangleF rectangle, RectangleF bounds, ContentAlignment alignment, int margin)
        {
            return GetAlignedRectangle(rectangle, bounds, alignment, new Padding(margin));
        }

        /// <summary>
        /// The column is chosen first and the row second, from the same alignment value.
        /// </summary>
        public static RectangleF GetAlignedRectangle(RectangleF rectangle, RectangleF bounds, ContentAlignment alignment, Padding margin = new Padding())
        {                        
            float x;
            switch (alignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    x = bounds.Left + margin.Left;
                    break;
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    // Centring subtracts both margins from the free width. For example, width 100,
                    // margins 10 and 10, and a 40-wide rectangle give x = Left + 30.
                    x = bounds.Left + margin.Left + (bounds.Width - margin.Horizontal - rectangle.Width) / 2;
                    break;
                // Right-aligned values fall through to here, and so does any value not listed
                // above. For example, width 100, a 40-wide rectangle and a right margin of 10 give
                // x = Left + 50.
                default:
                    x = bounds.Left + (bounds.Width - rectangle.Width) - margin.Right;
                    break;
            }
            
            float y;
            switch (alignment)
            {
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    y = bounds.Top + margin.Top + (bounds.Height - margin.Vertical - rectangle.Height) / 2;
                    break;                
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    y = bounds.Top + (bounds.Height - rectangle.Height) - margin.Bottom;
                    break;
                // The top row and any value not listed fall through to here.
                default:
                    y = bounds.Top + margin.Top;
                    break;
            }

            // A rectangle larger than the free space would compute a start before the margin. It
            // is pinned there and overflows on the right or bottom instead. For example, width 100
            // with a 120-wide rectangle aligned right gives Left - 20, which is clamped to Left +
            // margin.Left.
            x = Math.Max(x, bounds.Left + margin.Left);
            y = Math.Max(y, bounds.Top + margin.Top);

            return new RectangleF(new PointF(x, y), rectangle.Size);
        }

        /// <summary>
        /// Only x is computed here; the rectangle keeps its own Y, so the top and bottom margins
        /// have no effect.
        /// </summary>
        public static RectangleF GetAlignedRectangle(RectangleF rectangle, RectangleF bounds, HorizontalAlignment alignment, Padding margin = new Padding())
        {
            float x;
            switch (alignment)
            {
                case HorizontalAlignment.Left:
                    x = bounds.Left + margin.Left;
                    break;
                case HorizontalAlignment.Center:
                    x = bounds.Left + margin.Left + (bounds.Width - margin.Horizontal - rectangle.Width) / 2;
                    break;
                default:
                    x = bounds.Left + (bounds.Width - rectangle.Width) - margin.Right;
                    break;
            }

            x = Math.Max(x, bounds.Left + margin.Left);

            return new RectangleF(new PointF(x, rectangle.Y), rectangle.Size);
        }
    }
}
