using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// Panel that allows scrolling AND that smooths all the refresh issues specific to scrolling
    /// </summary>
    public class SimpleScrollingPanel : Panel
    {

        private Point _displayLocation;

        /// <summary>
        /// Initialize a new instance of the <see cref="SimpleScrollingPanel"/> class
        /// </summary>
        public SimpleScrollingPanel()
        {
            // Double buffering with painting done only in WM_PAINT keeps scrolling from
            // flickering; ResizeRedraw repaints the whole panel on every resize.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();

            //turn on scrolling bars
            HorizontalScroll.Visible = true;
            VerticalScroll.Visible = true;

            //But hide for the moment (can have have benefit of knowing how much we have to scroll without displaying a bar that will
            //require more displaying area -> endless loop)
            HScroll = false;
            VScroll = false;
        }

        /// <summary>
        /// The client area at the scroll position SetScroll last set (its location is minus the scroll).
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get { return new Rectangle(_displayLocation, ClientSize); }
        }

        public void SetScroll(int x, int y)
        {
            // The display rectangle moves to (-x, -y) and the children move with it, as Windows'
            // SetDisplayRectLocation scrolls them. Mono's scroll bar values and SetDisplayRectLocation
            // each moved the children again while its DisplayRectangle stayed at the origin, so the
            // tiles, placed relative to DisplayRectangle, landed two scroll widths off the panel.
            int deltaX = -x - _displayLocation.X;
            int deltaY = -y - _displayLocation.Y;
            _displayLocation = new Point(-x, -y);
            if (deltaX != 0 || deltaY != 0)
            {
                foreach (Control child in Controls)
                {
                    child.Location = new Point(child.Left + deltaX, child.Top + deltaY);
                }
                Invalidate();
            }
            // The client size is forced back to the parent's size after each scroll, so Parent
            // must be set before SetScroll is called.
            SetClientSizeCore(Parent.ClientSize.Width, Parent.ClientSize.Height);
        }
    }
}
