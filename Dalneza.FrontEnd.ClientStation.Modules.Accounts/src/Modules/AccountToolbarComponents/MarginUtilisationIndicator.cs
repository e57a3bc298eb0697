/*
 * Draws a horizontal bar whose filled length is the margin utilisation percentage. The bar is
 * colored by a three-stop gradient laid across the full control width. Setting the utilisation or
 * any of the three colors repaints only when the value actually changes. OnPaint clamps the figure
 * to 0–100 before sizing the bar.
 */
using Dalneza.FrontEnd.ClientStation.Modules;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents
{
    public class MarginUtilisationIndicator : UserControl
    {
        private double _marginUtilisation;

        public MarginUtilisationIndicator()
        {
            // UserPaint combined with double buffering lets OnPaint draw the bar off-screen before
            // it is shown.
            SetStyle(ControlStyles.UserPaint, true);
            DoubleBuffered = true;
        }

        /// <summary>
        /// Hidden from the property grid and from designer serialization, so its value is set from
        /// code rather than saved with the layout.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double MarginUtilisation
        {
            get { return _marginUtilisation; }
            set
            {
                // The exact double comparison means any change, however small, causes a repaint.
                if (_marginUtilisation != value)
                {
                    _marginUtilisation = value;
                    Invalidate();
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Lime")]
        public Color StartGradientColor
        {
            get { return _startGradientColor; }
            set
            {
                if (_startGradientColor != value)
                {
                    _startGradientColor = value;
                    Invalidate();
                }
            }
        }

        private Color _startGradientColor = Color.Lime;

        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Yellow")]
         public Color MiddleGradientColor
        {
            get { return _middleGradientColor; }
            set
            {
                if (_middleGradientColor != value)
                {
                    _middleGradientColor = value;
                    Invalidate();
                }
            }
        }
         private Color _middleGradientColor = Color.Yellow;

        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Red")]
        public Color EndGradientColor
        {
            get { return _endGradientColor; }
            set
            {
                if (_endGradientColor != value)
                {
                    _endGradientColor = value;
                    Invalidate();
                }
            }
        }
        
        private Color _endGradientColor = Color.Red;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var graphics = e.Graphics;
            // Out-of-range values are clamped, so 130 fills the whole width and a negative value
            // gives a zero-width bar.
            var utilisation = MathHelper.Clamp(MarginUtilisation, 0, 100);

            // For example, a 200-pixel-wide control at 37.5 gives round(75.0) = 75 pixels.
            var width = (int)Math.Round(ClientRectangle.Width * utilisation / 100);

            var rectangle = new Rectangle(ClientRectangle.X, ClientRectangle.Y, width, ClientRectangle.Height);
            // The brush spans the whole client area, not just the filled part, so colors stay tied
            // to position. A bar at 50 ends on the middle color, not the end color.
            using (var brush = new LinearGradientBrush(ClientRectangle, StartGradientColor, EndGradientColor, LinearGradientMode.Horizontal))
            {
                // Positions 0, 0.5 and 1 place the start, middle and end colors at the left edge,
                // center and right edge. This replaces the two-color blend given to the brush
                // constructor.
                var cBlend = new ColorBlend(3);
                cBlend.Colors = new Color[] { StartGradientColor, MiddleGradientColor, EndGradientColor };
                cBlend.Positions = new float[] { 0, 0.5f, 1 };
                brush.InterpolationColors = cBlend;

                graphics.FillRectangle(brush, rectangle);
            }
        }
    }
}
