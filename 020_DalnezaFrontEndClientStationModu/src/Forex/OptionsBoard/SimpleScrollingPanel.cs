using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// Panel that allows scrolling AND that smooths all the refresh issues specific to scrolling
    /// </summary>
    public class SimpleScrollingPanel : Panel
    {

        private bool _boolXHasChanged;

        private bool _boolYHasChanged;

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

        public void SetScroll(int x, int y)
        {
            //compute whether scroll has changed previously and if we need to show it
            bool hasChangedXNow = (x != -DisplayRectangle.X);
            bool hasChangedYNow = (y != -DisplayRectangle.Y);

            //only apply the new coordinates if the panel hasn't been updated previously
            //opposite method signature is not from source code but found on MSDN blog:
            //http://social.msdn.microsoft.com/forums/en-us/winforms/thread/2af4ced9-bcbd-475e-ab39-cc0db5f51629/
            if ((hasChangedXNow && !_boolXHasChanged) || (hasChangedYNow && !_boolYHasChanged))
            {
                VerticalScroll.Value = y;
                HorizontalScroll.Value = x;
            }

            SetDisplayRectLocation(-x, -y);
            // The client size is forced back to the parent's size after each scroll, so Parent
            // must be set before SetScroll is called.
            SetClientSizeCore(Parent.ClientSize.Width, Parent.ClientSize.Height);

            //remember the flags if the scroll bar has been updated for the last scroll operation
            _boolXHasChanged |= hasChangedXNow;
            _boolYHasChanged |= hasChangedYNow;
        }
    }
}
