/*
 * A grid item that holds child items under one group instance value.
 */
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    public interface IGridGroupItem : IGridItem
    {
        List<IGridItem> ChildItems { get; }

        GroupInstanceValue GroupInstanceValue { get; }

        bool IsNonNullUserGroupItem { get; }
    }
}
