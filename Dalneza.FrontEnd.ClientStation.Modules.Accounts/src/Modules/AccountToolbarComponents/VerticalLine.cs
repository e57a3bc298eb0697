/*
 * Draws a separator control: a one-pixel vertical line in a configurable colour, centred in the
 * client area over a transparent background, and redrawn on resize or colour change.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents
{
    /// <summary>
    /// Separator that draws a one-pixel vertical line in LineColor down the middle of its client
    /// area.
    /// </summary>
    public class VerticalLine : Control
    {
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "ControlDark")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }

            set
            {
                // Invalidates only when the colour really changes.
                if (_lineColor != value)
                {
                    _lineColor = value;
                    Invalidate();
                }
            }
        }

        private Color _lineColor = SystemColors.ControlDark;

        public VerticalLine()
        {
            // ResizeRedraw repaints on every size change, so the line stays centred.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Transparent;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            using (Pen pen = new Pen(LineColor))
            {
                // Integer halving: a width of 7 gives x = 3. Bottom is exclusive, hence the minus
                // one.
                int x = ClientRectangle.Width / 2;
                e.Graphics.DrawLine(pen, x, ClientRectangle.Top, x, ClientRectangle.Bottom - 1);
            }
        }
    }
}
