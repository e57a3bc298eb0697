/*
 * An instrument item that nests: Children holds items of the same tree type.
 */
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items
{
    public interface IMultiSelectionInstrumentTreeItem : IMultiSelectionInstrumentItem, IMultiSelectionItem
    {
        List<IMultiSelectionInstrumentTreeItem> Children { get; }
    }
}
