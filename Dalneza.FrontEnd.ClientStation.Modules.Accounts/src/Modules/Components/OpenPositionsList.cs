/*
 * Keeps the client's open positions keyed by item id and merges each new snapshot into them, so
 * rows already shown keep their object identity while their state is refreshed. Update sorts
 * incoming items into added, updated and removed, detaches sub positions whose net position
 * vanished, and relinks net positions to the instances the list holds. It then raises ListChanged
 * once with all three sets. AllItems exposes the stored items to the price subscription base
 * class.
 */
using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.PriceManager;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public class OpenPositionsList : PriceSubscriptionListBase<PositionModelItemBase>
    {
        /// <summary>
        /// Keyed by ItemId. A stored instance stays in place across updates, and a later item with
        /// the same id only feeds its UpdateState.
        /// </summary>
        readonly Dictionary<string, PositionModelItemBase> _items = new Dictionary<string, PositionModelItemBase>();

        public event EventHandler<OpenPositionsListChangedEventArgs> ListChanged;           

        void OnListChanged(OpenPositionsListChangedEventArgs args)
        {
            ListChanged.SafeInvoke(this, args);
        }

        public override IEnumerable<PositionModelItemBase> AllItems => _items.Values;

        /// <summary>
        /// The prices, the market status and the forex option figures the position rows read in
        /// UpdatePrice.
        /// </summary>
        public override TradeFeedField[] DataFieldSubscriptions { get; } =
        {
            TradeFeedField.Bid, TradeFeedField.Ask, TradeFeedField.PriceTypeBid, TradeFeedField.PriceTypeAsk,
            TradeFeedField.LastTraded, TradeFeedField.LastPrice, TradeFeedField.Delay, TradeFeedField.BoxedPrice,
            TradeFeedField.TradeDataAttributes, TradeFeedField.ForexOptionGamma, TradeFeedField.ForexOptionDelta,
            TradeFeedField.ForexOptionTheta, TradeFeedField.ForexOptionVega, TradeFeedField.ForexOptionMidVol, TradeFeedField.SpotBid,
            TradeFeedField.SpotAsk
        };

        /// <summary>
        /// Treats positionItems as the full current set, so any stored id missing from it is
        /// removed, and a null argument removes every item. ListChanged fires once per call, even
        /// when all three lists are empty.
        /// </summary>
        public void Update(IEnumerable<PositionModelItemBase> positionItems, bool highlightItems)
        {
            // Highlighting is dropped on the first fill: with 0 stored items, a first load of 5
            // positions arrives unhighlighted.
            highlightItems = highlightItems && _items.Count > 0;

            var oldItems = new List<string>(_items.Keys); // to hold identifiers of the positions previously on the list, so that at the end we can determine removed positions
            var addedPositions = new List<PositionModelItemBase>();
            var updatedPositions = new List<PositionModelItemBase>();
            var removedPositions = new List<PositionModelItemBase>(); 
            var receivedNetPositionIds = new List<string>(); // required to re-set related positions for sub positions  

            if (positionItems != null)
                foreach (PositionModelItemBase positionItem in positionItems)
                {
                    oldItems.Remove(positionItem.ItemId);

                    PositionModelItemBase existingItem;

                    if (_items.TryGetValue(positionItem.ItemId, out existingItem)) // update existing
                    {
                        // Measured before UpdateState, which may alter the stored item, so the
                        // comparison still sees the old amount.
                        var isChangedAmount = (existingItem.Amount != positionItem.Amount);
                        bool isChanged = existingItem.UpdateState(positionItem);
                        if (isChanged)
                        {
                            if (isChangedAmount)
                            {
                                // ItemUpdated is raised only for an amount change that UpdateState
                                // also reports. Other changes reach listeners only through
                                // UpdatedPositions.
                                base.OnItemUpdated(new ItemUpdatedEventArgs<PositionModelItemBase>(existingItem));
                            }
                            updatedPositions.Add(existingItem);
                            if (existingItem.PositionType == PositionModelItemBase.PositionTypes.NetPosition)
                            {
                                receivedNetPositionIds.Add(existingItem.ItemId);
                            }

                        }
                    }
                    else // add new 
                    {
                        addedPositions.Add(positionItem);
                        // The incoming object itself becomes the stored instance.
                        _items[positionItem.ItemId] = positionItem;
                        if (positionItem.PositionType == PositionModelItemBase.PositionTypes.NetPosition)
                        {
                            receivedNetPositionIds.Add(positionItem.ItemId);
                        }

                    }
                }

            // Whatever is left in oldItems was not received this time.
            foreach (var oldItemKey in oldItems)
            {
                var item = _items[oldItemKey]; // remove old item
                _items.Remove(oldItemKey);
                if (item.PositionType == PositionModelItemBase.PositionTypes.NetPosition)
                {
                    foreach (var otherItem in _items.Values)
                    {
                        // Picks the sub positions of the removed net position that stay on the
                        // list. Those still in oldItems are skipped because they are removed in
                        // their own pass.
                        if (otherItem.NetPositionId == item.NetPositionId && !oldItems.Contains(otherItem.ItemId) && otherItem.PositionType != PositionModelItemBase.PositionTypes.NetPosition)
                        {
                            // Reported as removed and again as added, with the parent link
                            // cleared, so a view can take the row out from under the net position
                            // and show it on its own.
                            removedPositions.Add(otherItem);
                            if (otherItem is PositionModelItem)
                            {
                                ((PositionModelItem) otherItem).ParentPosition = null;
                            }
                            if (!addedPositions.Contains(otherItem))
                            {
                                addedPositions.Add(otherItem);
                            }
                        }
                    }
                }
                removedPositions.Add(item);
            }

            // Relinks each received net position to the stored instances, since its
            // RelatedPositions may hold objects from the snapshot rather than those on the list.
            // Related ids not on the list, or not PositionModelItem, are dropped.
            foreach (var itemId in receivedNetPositionIds)
            {
                PositionModelItemBase item;
                _items.TryGetValue(itemId, out item);
                NetPositionModelItem netPosition = item as NetPositionModelItem;
                if (netPosition != null)
                {
                    List<PositionModelItem> relatedPositions = new List<PositionModelItem>();
                    foreach (PositionModelItem relatedPos in netPosition.RelatedPositions)
                    {
                        if (_items.TryGetValue(relatedPos.ItemId, out var itemRelated))
                        {
                            PositionModelItem sub = itemRelated as PositionModelItem;
                            if (sub != null)
                            {
                                relatedPositions.Add(sub);
                            }
                        }
                    }
                    netPosition.SetRelatedPositions(relatedPositions);
                }
            }
            OnListChanged(new OpenPositionsListChangedEventArgs(addedPositions, removedPositions, updatedPositions, highlightItems));
        }
    }
}
