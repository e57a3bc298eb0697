/*
 * Flat, borderless button of at most 16 by 16 pixels with a hand cursor. It shows the information
 * icon from the shared icon list, stretched to fit. The standard focus cue is turned off, and a
 * highlight-colored rectangle is drawn over the normal painting while the button has focus.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents
{
    /// <summary>
    /// Button that renders an information icon.
    /// </summary>
    public class InformationButton : Button
    {
        public InformationButton()
        {
            Cursor = Cursors.Hand;
            FlatStyle = FlatStyle.Flat;
            MaximumSize = new Size(16, 16);
            FlatAppearance.BorderSize = 0;

            BackgroundImageLayout = ImageLayout.Stretch;

            if(DesignMode)
            {
                BackgroundImage = UIHelper.DummyIcon();
            }
            else
            {
                int imageIndex = ClientStation.Resources.GetIconIndex(StatusIcon.Information);
                // A negative index means the icon was not found, and the button then has no
                // background image.
                if(imageIndex >= 0)
                {
                    BackgroundImage = ClientStation.Resources.Icons.Images[imageIndex];
                }
            }
        }

        protected override bool ShowFocusCues
        {
            get { return false; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics graphics = e.Graphics;
            if(Focused)
            {
                // Width - 1 and Height - 1 are used because DrawRectangle covers one pixel past
                // the given size. Without them the right and bottom edges would fall outside the
                // control.
                graphics.DrawRectangle(SystemPens.Highlight, 0, 0, Width - 1, Height - 1);
            }
        }
    }
}
