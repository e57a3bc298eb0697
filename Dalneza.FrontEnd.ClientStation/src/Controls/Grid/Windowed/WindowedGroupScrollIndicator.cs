using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
#pragma warning disable 1591
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.Windowed
{
    /// <summary>
    /// This class can be used on grid views that use windowed groups to display a floating scrollbar indicator that shows the scroll position of the timers
    /// </summary>
    public class WindowedGroupScrollIndicator : IDisposable
    {
        /// <summary>
        /// Draws a thin bar beside a windowed group showing which part of its children is visible,
        /// fading out after each scroll.
        /// </summary>
        private double _opacity;
        private RectangleF _locationRectangle;
        private int _groupIndex;
        private readonly GridView _gridView;
        private readonly Timer _timer;
        private readonly string _displayColumn;
        private readonly bool _leftAligned;

        private const int IndicatorWidth = 3;
        private const int MinimumIndicatorHeight = 10;

        /// <summary>
        /// These are placeholder values until the first group update overwrites them.
        /// </summary>
        private int _offsetIndex = 5;
        private int _itemCount = 50;
        private int _windowSize = 10;

        /// <summary>
        /// Turn this off to stop showing scroll indicators
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// GroupIndex is the index of  the Group in the DisplayList of the GridViewModel
        /// </summary>
        public int GroupIndex
        {
            get { return _groupIndex; }
            set { _groupIndex = value; }
        }

        public WindowedGroupScrollIndicator(GridView gridView, string columnName, bool leftAligned)
        {
            _displayColumn = columnName;
            _leftAligned = leftAligned;
            _gridView = gridView;
            _timer = new Timer();
            _timer.Tick += Timer_Tick;
            _timer.Interval = 70; //  milliseconds
            this.Enabled = true;
            gridView.DataGridView.Paint += (s, e) => DataGridViewPaint(e);
            IWindowedGridViewModel gridListener = _gridView.ViewModel as IWindowedGridViewModel;
            gridListener.WindowedGroupUpdated += ViewModel_WindowedGroupUpdated;
        }

        public WindowedGroupScrollIndicator(GridView gridView)
            : this(gridView, null, true)
        {

        }

        /// <summary>
        /// WindowSize is the size of the window for the Windoew of the Group being observed
        /// </summary>
        public int WindowSize
        {
            get { return _windowSize; }
            set { _windowSize = value; }
        }

        /// <summary>
        /// ItemCount is the total item count of the Group being observed
        /// </summary>
        public int ItemCount
        {
            get { return _itemCount; }
            set { _itemCount = value; }
        }

        /// <summary>
        /// OffsetIndex is the index of the window offset of the Group being observed
        /// </summary>
        public int OffsetIndex
        {
            get { return _offsetIndex; }
            set { _offsetIndex = value; }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        /// <summary>
        /// This will show the control for its standard two second interval to fade away, reseting the timer
        /// </summary>
        public void ShowIndicator()
        {
            // Opacity starts at 2 but the alpha is clamped to 255. The bar therefore stays solid
            // for about 10 ticks of 70 ms, then fades over about 10 more, roughly 1.4 s in total.
            _opacity = 2;
            _timer.Start();
        }

        private void ViewModel_WindowedGroupUpdated(object sender, WindowedGroupUpdatedEventArgs e)
        {
            if (!Enabled) return;
            // The old rectangle is invalidated before the fields change, so the previous bar is
            // erased.
            InvalidateScrollRectangle();
            // flag to show next time the grid is painted
            ShowIndicator();

            // GroupIndex is a position in TopLevelItems, not in the display list.
            GroupIndex = _gridView.ViewModel.TopLevelItems.IndexOf(e.WindowedGroupItem);
            OffsetIndex = e.WindowedGroupItem.FirstVisibleIndex;
            ItemCount = e.WindowedGroupItem.ChildItems.Count;
            WindowSize = e.WindowedGroupItem.WindowSize;
        }

        private void InvalidateScrollRectangle()
        {
            // Inflated by a pixel on each side, with extra below, so that antialiased edges are
            // repainted too.
            _gridView.DataGridView.Invalidate(new Rectangle(
                           (int)_locationRectangle.X - 1,
                           (int)_locationRectangle.Y - 1,
                           (int)_locationRectangle.Width + 2,
                           (int)_locationRectangle.Height + 3)); // below two pixels
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            _opacity -= 0.1;
            InvalidateScrollRectangle();
            if (_opacity <= 0)
                _timer.Stop();
        }

        private void DataGridViewPaint(PaintEventArgs e)
        {
            if (_opacity <= 0)
                return;
            // Skips drawing when the stored group index is out of range or no longer refers to a
            // windowed group.
            if ((_gridView.ViewModel == null) || (_gridView.ViewModel.TopLevelItems.Count <= _groupIndex))
                return;
            if (!(_gridView.ViewModel.TopLevelItems[_groupIndex] is IWindowedGroupItem groupItem))
                return;
            if (groupItem.Collapsed)
                return;
            int topGroupRowIndex = groupItem.DisplayListIndex;
            int scrollingColumnIndex = _gridView.DataGridView.FirstDisplayedScrollingColumnIndex;

            // if the group header is at the very top of the viewable area, then just use the group header rectangle size
            // for the top of the scroll bar
            // get the top rectangle of the grid..
            int topRowIndex = Math.Min(_gridView.DataGridView.RowCount - 1, topGroupRowIndex + 1);
            Rectangle topRectangle = _gridView.GetCellBounds(topRowIndex, scrollingColumnIndex);

            // get the second to the visible window size and get the ba nudsrectangle from that row
            int bottomRowIndex = Math.Min(_gridView.DataGridView.RowCount - 1, topGroupRowIndex + WindowSize);
            Rectangle bottomRectangle = _gridView.GetCellBounds(bottomRowIndex, scrollingColumnIndex);

            // A zero height means that row is not on screen. When neither end is visible, nothing
            // is drawn.
            if ((topRectangle.Height == 0) && (bottomRectangle.Height == 0))
                return; // which would mean its invalid
            
            if (topRectangle.Height == 0)
            {
                // The off-screen end is rebuilt from the visible one by assuming every row in the
                // window has the same height.
                Point p = new Point(0, bottomRectangle.Bottom - bottomRectangle.Height * groupItem.WindowSize);
                topRectangle = new Rectangle(p, bottomRectangle.Size);
            }

            if (bottomRectangle.Height == 0)
            {
                Point p = new Point(0, topRectangle.Top + topRectangle.Height * (groupItem.WindowSize - 1));
                bottomRectangle = new Rectangle(p, topRectangle.Size);
            }

            // The minimum height is taken from the track here and added back to the bar below, so
            // the bar is never shorter than 10 px. For example, a 200 px span, 50 items, a window
            // of 10 and an offset of 5 gives a top of 19 and a bottom of 67.
            float sbHeight = (bottomRectangle.Y + bottomRectangle.Height) - (topRectangle.Y);
            sbHeight -= WindowedGroupScrollIndicator.MinimumIndicatorHeight;

            float topPx = OffsetIndex * sbHeight / ItemCount;
            float bottomPx = (WindowSize + (float)OffsetIndex) * sbHeight / ItemCount;
            bottomPx += WindowedGroupScrollIndicator.MinimumIndicatorHeight;

            // Without a display column, the bar sits 1 px from the grid's left edge.
            float locX = 1; // far enough over that it shouldnt break any of the borders
            if (!string.IsNullOrEmpty(_displayColumn))
            {
                Rectangle columnRectangle = _gridView.GetColumnBounds(_displayColumn);
                if (_leftAligned)
                    locX = columnRectangle.X + 1;
                else
                    locX = columnRectangle.X + columnRectangle.Width - WindowedGroupScrollIndicator.IndicatorWidth - 1;
            }
            locX += .5f; // round it, the scaling of the indicator seems to skew some elements (the body is 310px of a 600px space => .5167 and yet leaves a 1px gap....tried to find why!
            PointF pt = new PointF(locX, topRectangle.Y + topPx);
            SizeF size = new SizeF(WindowedGroupScrollIndicator.IndicatorWidth, bottomPx - topPx);
            _locationRectangle = new RectangleF(pt, size);

            // make sure its not below the header row
            Rectangle headerCellRectangle = _gridView.DataGridView.GetCellDisplayRectangle(0, -1, true);
            // The bar is pushed down so it never draws over the column header row.
            if (_locationRectangle.Top < headerCellRectangle.Bottom)
                _locationRectangle = new RectangleF(new PointF(_locationRectangle.X, headerCellRectangle.Bottom), _locationRectangle.Size);
            // draw the rectangle
            int archieveModeValue = (int)(_opacity * 255);
            // Opacity above 1 would exceed 255, so the alpha is clamped to 0 through 255.
            archieveModeValue = Math.Min(255, Math.Max(0, archieveModeValue));
            using (Brush br = new SolidBrush(Color.FromArgb(archieveModeValue, 0, 0, 0)))
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.FillRectangle(br, _locationRectangle);
            }

        }
    }
}
#pragma warning restore 1591
