/*
 * Orders grid items, reports whether it is active or compares by a column, and copies itself
 * without one.
 */
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties
{
    public interface IGridItemComparer : IComparer<IGridItem>
    {
        bool IsActive();
        bool IsComparingByColumn(string PropertyName);
        IGridItemComparer CopyWithColumnRemoved(string PropertyName);
    }
}
