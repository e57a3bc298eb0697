/*
 * A node of the grid's item tree: visibility, filtering and collapse state, its parent, key,
 * display list index and row count.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    public interface IGridItem
    {
        bool Visible { get; }

        bool Filtered { get; }

        bool Collapsed { get; set; }

        IGridItem ParentItem { get; }

        int DisplayListIndex { get; }

        object ItemKey { get; }

        int DisplayRowCount { get; }

        #region used for automated unit tests

        object WrappedObject { get; }

        #endregion
    }
}
