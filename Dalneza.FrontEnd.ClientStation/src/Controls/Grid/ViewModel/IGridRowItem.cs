/*
 * A data row in the grid: an indexer gets and sets values by property name, and members expose
 * linked rows, highlight, selection, alternation index and user group.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    public interface IGridRowItem : IGridItem
    {
        object this[string propertyName] { get; set; }

        IList<IGridRowItem> LinkedItems { get; }

        bool IsLinkedChildItem { get; }

        bool IsLinkedParentItem { get; }

        bool IsHighlighted { get; }

        bool IsSelected { get; set; }

        int AlternationIndex { get; }

        string UserGroup { get; }

        void SetCollapsedWithoutNotify(bool value);
    }
}
