/*
 * Scrolls a windowed group when the user presses the mouse on the first or last visible child row
 * of that group, and keeps scrolling while the button stays down. MouseDown finds the clicked row
 * by hit test, shifts the group's FirstVisibleIndex by one, captures the mouse and starts a 100 ms
 * timer; each tick first counts down a delay, then moves one more row in the same direction.
 * MouseUp releases capture and stops the timer, so repeat lasts only while the button is held.
 */
using System;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
#pragma warning disable 1591
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.Windowed
{
    /// <summary>
    ///  Handle event interaction for a Windoewd 
    /// </summary>
    public class WindowedGridViewInteractionHandler : IDisposable
    {

        private GridView _gridView;
        private Timer _timer;
        /// <summary>
        /// Ticks left before auto-repeat begins; set to 6 on each press, so the first repeat step
        /// comes on the seventh tick, about 0.7 s after the press.
        /// </summary>
        private int _countdownToRepeat;
        private bool _repeatUpClick;
        private IWindowedGroupItem _repeatGroupTarget;
        private string _activeColumnName;

        public WindowedGridViewInteractionHandler(GridView gridView)
        {
            _timer = new Timer();
            _timer.Tick += Timer_Tick;
            _timer.Interval = 100; // milliseconds

            _gridView = gridView;
            _gridView.MouseDown += GridView_MouseDown;
            _gridView.MouseUp += GridView_MouseUp;
         
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        /// <summary>
        /// Specifies that the grid clicks should only execute relative to a specfied column
        /// </summary>
        public string ActiveColumnName
        {
            get { return _activeColumnName; }
            set { _activeColumnName = value; }
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            // Once the countdown is spent, every tick scrolls one row and stops moving at either
            // end because of the CanScroll checks, while the timer itself keeps running until
            // MouseUp.
            if (_countdownToRepeat <= 0)
            {
                if (_repeatUpClick)
                {
                    if (_repeatGroupTarget.CanScrollUp)
                        _repeatGroupTarget.FirstVisibleIndex--;
                }
                else
                {
                    if (_repeatGroupTarget.CanScrollDown)
                        _repeatGroupTarget.FirstVisibleIndex++;
                }
                return;
            }
            _countdownToRepeat--;
        }

        void GridView_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing capture and stopping the timer on every mouse-up ends repeat regardless of
            // where the press began.
            _gridView.Capture = false;
            _timer.Stop();
        }

        void GridView_MouseDown(object sender, MouseEventArgs e)
        {
            GridViewHitTestInfo hitTestInfo = _gridView.HitTest(e.X, e.Y);
            if (hitTestInfo.Column == null)
                return;
            // When ActiveColumnName is set, presses in other columns are ignored; null or empty
            // means any column.
            if (!string.IsNullOrEmpty(_activeColumnName) && hitTestInfo.Column.Name != _activeColumnName)
                return;
            if (hitTestInfo.RowIndex < 0)
                return;
            IGridItem clickedItem = _gridView.ViewModel.DisplayList[hitTestInfo.RowIndex];
            IGridRowItem rowItem = clickedItem as IGridRowItem;
            if (rowItem == null)
                return;
            IWindowedGroupItem groupParent = rowItem.ParentItem as IWindowedGroupItem;
            if (groupParent == null)
                return;
            // Position within the group's full child list, the same scale that FirstVisibleIndex
            // and LastVisibleIndex use.
            int offsetIndex = groupParent.ChildItems.IndexOf(rowItem);

            // Countdown and target are reset on every press that reaches here, but the timer only
            // starts when one of the two edge cases below scrolls.
            _countdownToRepeat = 6;
            _repeatGroupTarget = groupParent;
            if ((offsetIndex == groupParent.FirstVisibleIndex) && (groupParent.CanScrollUp))
            {
                groupParent.FirstVisibleIndex--;
                _repeatUpClick = true;
                _timer.Start();
                _gridView.Capture = true;
            }

            if ((offsetIndex == groupParent.LastVisibleIndex) && (groupParent.CanScrollDown))
            {
                groupParent.FirstVisibleIndex++;
                _repeatUpClick = false;
                _timer.Start();
                _gridView.Capture = true;
            }
        }


    }
}
#pragma warning restore 1591
