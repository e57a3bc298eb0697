/*
 * Connects PartiallyFilledOrdersMap to the grid's linkage provider: it finds the partial-fill
 * group by the item's Id and lets that group decide the parent and the children.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class PartiallyFilledOrderLinkageProvider : BaseItemLinkageProvider<TradeBlotterModelItem>
    {
        PartiallyFilledOrdersMap _partiallyFilledOrdersMap;

        public PartiallyFilledOrderLinkageProvider(PartiallyFilledOrdersMap partiallyFilledOrdersMap) 
        {
            _partiallyFilledOrdersMap = partiallyFilledOrdersMap;
        }

        public override bool HasLinkedItems
        {
            get { return _partiallyFilledOrdersMap.HasLinkedItems; }
        }

        public override List<TradeBlotterModelItem> GetLinkedItemsInternal(TradeBlotterModelItem item)
        {
            // Indexing throws if no group exists for item.Id, and a non-parent item gets null back
            // because the group returns its list only for the parent's key.
            return _partiallyFilledOrdersMap[item.Id].GetLinkedItems(item);
        }

        public override TradeBlotterModelItem GetParentItemInternal(TradeBlotterModelItem item)
        {
            return _partiallyFilledOrdersMap[item.Id].GetParentItem(item);
        }
    }
}
