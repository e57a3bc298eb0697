/*
 * Combines fills that share one Id into a synthetic parent row and a list of child rows. The
 * constructor seeds the parent from the first fill. Each later fill goes through ProcessModelItem,
 * which adds to the parent's amount, keeps its price as a volume-weighted average and keeps its
 * time as the latest. The first fill joins the child list only when the next fill arrives, and it
 * is then returned for insertion, while OnFirstLinkedItemAppeared lets PartiallyFilledOrdersMap
 * count the group.
 */
using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class PartiallyFilledOrdersInfo
    {
        private readonly PartiallyFilledParentModelItem _parentItem;
        private readonly TradeBlotterModelItem _firstComingItemInTheGroup;

        public event EventHandler<EventArgs> OnFirstLinkedItemAppeared;

        private readonly List<TradeBlotterModelItem> _linkedItems;
        //accumulated price volume sum
        private double _accumulatedPriceVolumeSum;

        public bool HasLinkedItems
        {
            get{ return (_linkedItems.Count > 0); } 
        }

        public PartiallyFilledOrdersInfo(TradeBlotterModelItem firstComingItemInTheGroup)
        {
            _firstComingItemInTheGroup = firstComingItemInTheGroup;
            _parentItem = new PartiallyFilledParentModelItem(_firstComingItemInTheGroup,
                                                              string.Format("P-{0}", firstComingItemInTheGroup.Key));
            // The running amount-times-price sum starts with the first fill so that the average
            // computed in ProcessModelItem includes it.
            _accumulatedPriceVolumeSum = _parentItem.Amount * _parentItem.OpenPrice.Value; 
            _linkedItems = new List<TradeBlotterModelItem>();
        }

        public TradeBlotterModelItem ProcessModelItem(TradeBlotterModelItem item)
        {
            TradeBlotterModelItem toBeInserted = null;
            if (item.Id != _parentItem.Id)
            {
                throw new ArgumentException(string.Format("The item provided does not belong to the same partial fill chain.\r\nitem.OriginatedOrderId: {0}\r\n_parentItem.OriginatedOrderId: {1}", item.Id, _parentItem.Id));
            }
            int itemCountBeforeProcessingThis = _linkedItems.Count;
            _linkedItems.Add(item);

            //update everything relevant about tha parent item
            _parentItem.Amount += item.Amount;
            // The parent's cost becomes the larger of the two costs, and the item's cost is
            // reduced by the parent's previous cost; for example, parent 100 and item 150 give
            // parent 150 and item 50.
            double extraAmount = _parentItem.TotalCost;
            _parentItem.TotalCost = Math.Max(_parentItem.TotalCost, item.TotalCost);
            item.TotalCost -= extraAmount;

            _accumulatedPriceVolumeSum += (item.Amount * item.OpenPrice.Value); 
            // The sum is divided by the amount after this fill was added; for example, 10 at 1.2
            // and then 30 at 1.3 gives (12 + 39) / 40 = 1.275.
            _parentItem.SetOpenPrice(_accumulatedPriceVolumeSum / _parentItem.Amount);

            if (item.ExecutionTime > _parentItem.ExecutionTime)
            {
                _parentItem.ExecutionTime = item.ExecutionTime;
            }

            // This is true only for the first fill processed after construction, so the held-back
            // first fill is appended and returned exactly once.
            if (itemCountBeforeProcessingThis == 0 && _linkedItems.Count == 1)
            {
                OnFirstLinkedItemAppeared.SafeInvoke(this, EventArgs.Empty);
                _linkedItems.Add(_firstComingItemInTheGroup);
                toBeInserted = _firstComingItemInTheGroup;
            }
            return toBeInserted;
        }
        public TradeBlotterModelItem GetParentItem(TradeBlotterModelItem item)
        {
            TradeBlotterModelItem retVal = null;
            // The case-insensitive key check leaves out the parent row itself, so the parent gets
            // null while every other row with the same Id gets the parent.
            if ((item.Id == _parentItem.Id) && (string.Compare(item.Key, _parentItem.Key, true) != 0))
            {
                retVal = _parentItem;
            }

            return retVal;
        }

        public List<TradeBlotterModelItem> GetLinkedItems(TradeBlotterModelItem item)
        {
            List <TradeBlotterModelItem> retVal = null;
            if (string.Compare(item.Key, _parentItem.Key, true) == 0)
            {
                // The live list is returned, not a copy.
                retVal = _linkedItems;
            }
            
            return retVal;
        }

        public override string ToString()
        {
            string parentAmount = _parentItem == null ? "null" : _parentItem.Amount.ToString();
            string parentInstrumentData = _parentItem == null ? "null" : _parentItem.InstrumentData.ToString();
            string linkedItemAmounts = string.Empty;
            for (int i = 0; i < _linkedItems.Count; i++)
            {
                linkedItemAmounts += _linkedItems[i].Amount.ToString() + "; ";
            }

            return string.Format("Parent: {0}, {1} # Linked items: {2}", parentAmount, parentInstrumentData, linkedItemAmounts);
        }
    }
}
