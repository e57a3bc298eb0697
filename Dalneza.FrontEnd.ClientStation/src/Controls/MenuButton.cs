using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Button that, while ShowArrow is set, draws a drop-down arrow at its right and opens its
    /// ContextMenuStrip under itself when pressed with the left button.
    /// </summary>
    public class MenuButton : Button
    {
        private const int ArrowWidth = 7;
        private const int ArrowRightMargin = 4;

        private bool _showArrow = true;

        [DefaultValue(true)]
        public bool ShowArrow
        {
            get { return _showArrow; }
            set
            {
                _showArrow = value;
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            if (_showArrow && mevent.Button == MouseButtons.Left && ContextMenuStrip != null)
            {
                ContextMenuStrip.Show(this, new Point(0, Height));
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (_showArrow)
            {
                // A downward triangle, vertically centred, at the right edge.
                int left = ClientRectangle.Right - ArrowWidth - ArrowRightMargin;
                int top = ClientRectangle.Top + (ClientRectangle.Height - ArrowWidth / 2) / 2;
                Point[] arrow =
                {
                    new Point(left, top),
                    new Point(left + ArrowWidth, top),
                    new Point(left + ArrowWidth / 2, top + ArrowWidth / 2 + 1)
                };
                using (Brush brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
                {
                    pevent.Graphics.FillPolygon(brush, arrow);
                }
            }
        }
    }
}
