/*
 * Repaints the rows of a windowed group whenever the view model reports that the group's window
 * moved. The constructor subscribes to WindowedGroupUpdated through an IWindowedGridViewModel
 * cast, so the grid's view model must implement it when this handler is created.
 */
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
#pragma warning disable 1591
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.Windowed
{
    /// <summary>
    /// Managed the invalidation flagging of these rows when a WindowedGroupItem's window is changed
    /// </summary>
    public class WindowedGridViewInvalidationHandler
    {
        private GridView _gridView;

        public WindowedGridViewInvalidationHandler(GridView gridView)
        {
            _gridView = gridView;
            IWindowedGridViewModel gridListener = _gridView.ViewModel as IWindowedGridViewModel;
            gridListener.WindowedGroupUpdated += ViewModel_WindowedGroupUpdated;
        }


        private void ViewModel_WindowedGroupUpdated(object sender, WindowedGroupUpdatedEventArgs e)
        {
            // Child rows start one position after the group header; e.g. a header at index 4 with
            // window size 10 repaints rows 5 to 14.
            _gridView.InvalidateRows(e.WindowedGroupItem.DisplayListIndex + 1, e.WindowedGroupItem.WindowSize);
        }

    }
}
#pragma warning restore 1591
