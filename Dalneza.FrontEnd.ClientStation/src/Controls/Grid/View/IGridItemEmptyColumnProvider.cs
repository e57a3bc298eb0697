/*
 * Decides whether a grid item has no content in a given column.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public interface IGridItemEmptyColumnProvider
    {
        bool IsColumnEmpty(IGridItem gridItem, GridViewColumn column);
    }
}
