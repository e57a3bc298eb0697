/*
 * Draws a one-pixel border in a configurable color just inside a panel's edge, and repaints when
 * that color changes.
 */
using Dalneza.FrontEnd.ClientStation.Modules;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents
{
    public class BorderPanel : Panel
    {
        [Category("Appearance")]
        // Must have a default, otherwise the designer fails
        [DefaultValue(typeof(Color), "WindowFrame")]
        public Color BorderColor
        {
            get
            {
                return _borderColor;
            }

            set
            {
                // Assigning the color it already has does not trigger a repaint.
                if (_borderColor != value)
                {
                    _borderColor = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Starts at the same system color the DefaultValue attribute names, so the designer sees
        /// the property as unchanged and does not serialize it.
        /// </summary>
        private Color _borderColor = SystemColors.WindowFrame;

        public BorderPanel()
        {
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The border is drawn after the base fill, so the fill cannot cover it.
            base.OnPaintBackground(e);

            // Paint border
            Graphics g = e.Graphics;
            using (Pen pen = new Pen(BorderColor))
            {
                Rectangle rc = ClientRectangle;
                // DrawRectangle with a one-pixel pen spans Width+1 by Height+1 pixels, so
                // shrinking by one keeps the right and bottom edges visible; a 100x20 panel gets
                // edges at x 0 and 99 and y 0 and 19.
                rc.Width -= 1;
                rc.Height -= 1;
                g.DrawRectangle(pen, rc);
            }
        }
    }
}
