/*
 * A grid view model that raises WindowedGroupUpdated, and group items with a visible window: a
 * settable first index, a size, a last index, and whether scrolling up or down is possible.
 */
using System;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.Windowed
{
    public interface IWindowedGridViewModel : IGridViewModel
    {
        event EventHandler<WindowedGroupUpdatedEventArgs> WindowedGroupUpdated;
    }

    public interface IWindowedGroupItem : IGridGroupItem
    {
        int FirstVisibleIndex { get; set; }

        int WindowSize { get; }

        int LastVisibleIndex { get; }

        bool CanScrollDown { get; }

        bool CanScrollUp { get; }
    }
}
