/*
 * Maps a model object to its linked items and a linked item to its parent.
 */
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    public interface IItemLinkageProvider
    {
        List<object> GetLinkedItems(object item);

        object GetParentItem(object linkedItem);

        bool HasLinkedItems { get; }
    }
}
