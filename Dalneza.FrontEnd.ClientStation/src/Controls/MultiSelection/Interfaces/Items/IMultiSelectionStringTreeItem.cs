/*
 * A string item that nests: Children holds further string tree items, forming a tree.
 */
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items
{
    public interface IMultiSelectionStringTreeItem : IMultiSelectionStringItem, IMultiSelectionItem
    {
        List<IMultiSelectionStringTreeItem> Children { get; }
    }
}
