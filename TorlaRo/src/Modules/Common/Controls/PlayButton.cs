/*
 * A button that paints a filled, right-pointing play triangle centred in its client area. The fill
 * is Color when the button is enabled and dark gray when disabled. The constructor calls
 * InitializeComponent, which attaches the Paint handler that does the drawing.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.Common.Controls
{
    class PlayButton : Button
    {
        private IContainer components;

        private Color _imageColor = Color.Black;
        private Color _disabledColor = Color.DarkGray;

        public Color Color
        {
            get { return this._imageColor; }
            set { this._imageColor = value; }
        }

        public PlayButton()
        {
            InitializeComponent();
        }

        private void PlayButton_Paint(object sender, PaintEventArgs e)
        {
            // The disabled colour is fixed at DarkGray; only the enabled colour can be changed
            // through Color.
            Color fillColor = this.Enabled ? _imageColor : _disabledColor;
            using (Brush brush = new SolidBrush(fillColor))
            {
                Graphics gfx = e.Graphics;
                gfx.SmoothingMode = SmoothingMode.AntiAlias;

                GraphicsPath path = new GraphicsPath(FillMode.Winding);
                Rectangle bounds = this.ClientRectangle;
                float dia = bounds.Height;
                // Height / 2 is integer division before the conversion to float. For example, a
                // height of 31 gives 15, not 15.5.
                float yMid = bounds.Top + (bounds.Height / 2);
                float xMid = bounds.Left + (bounds.Width / 2);

                // The triangle's half-size is one sixth of the client height. For a height of 30
                // this is 5, so the triangle spans xMid±5 horizontally and yMid±5 vertically, with
                // its apex at (xMid+5, yMid).
                var triangleHigh = dia / 6;
                path.AddLine(xMid - triangleHigh, yMid - triangleHigh, xMid + triangleHigh, yMid);
                path.AddLine(xMid + triangleHigh, yMid, xMid - triangleHigh, yMid + triangleHigh);
                path.AddLine(xMid - triangleHigh, yMid + triangleHigh, xMid - triangleHigh, yMid - triangleHigh);

                gfx.FillPath(brush, path);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PlayButton
            // 
            this.Paint += new PaintEventHandler(PlayButton_Paint);
            this.ResumeLayout(false);
        }


    }
}
