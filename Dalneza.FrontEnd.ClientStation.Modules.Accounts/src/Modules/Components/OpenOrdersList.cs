/*
 * Keeps the client's open orders in a dictionary keyed by order key, merges fresh order snapshots
 * into it and reports each merge as lists of added and removed items. The snapshot overload of
 * Update diffs the incoming orders against the held ones. Changed orders go into both lists, so a
 * listener can replace them, and changed orders can also pull in related or linked orders. The
 * net-position overload writes a NetPosition onto held items. Every change passes through
 * OnListChanged, which recomputes HasContractOptions before raising ListChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public class OpenOrdersList : PriceManager.PriceSubscriptionListBase<OpenOrdersModelItem>
    {
        /// <summary>
        /// Only entries of the concrete model type are listed here; _items may also hold other
        /// IOpenOrdersModelItem implementations, and AllItemsAndLinkItems exposes those as well.
        /// </summary>
        public override IEnumerable<OpenOrdersModelItem> AllItems => _items.Values.OfType<OpenOrdersModelItem>();
        public IEnumerable<IOpenOrdersModelItem> AllItemsAndLinkItems => _items.Values;

        /// <summary>
        /// The bid and ask (with their price types) the distance to market is measured from.
        /// </summary>
        public override TradeFeedField[] DataFieldSubscriptions { get; } =
        {
            TradeFeedField.Bid, TradeFeedField.Ask, TradeFeedField.PriceTypeBid, TradeFeedField.PriceTypeAsk,
            TradeFeedField.LastTraded, TradeFeedField.Delay
        };

        /// <summary>
        /// Keyed by each item's OrderKey, the order ID as a string, so RelatedOrderId.ToString()
        /// lookups in Update hit the same keys; a held value may be null, and Update then skips it.
        /// </summary>
        private readonly Dictionary<string, IOpenOrdersModelItem> _items = new Dictionary<string, IOpenOrdersModelItem>();

        public event EventHandler<OpenOrdersListChangedEventArgs> ListChanged;

        /// <summary>
        /// HasContractOptions is recomputed before the event fires, so handlers reading it see the
        /// state after the change.
        /// </summary>
        protected void OnListChanged(OpenOrdersListChangedEventArgs args)
        {
            UpdateHasContractOptions();
            ListChanged.SafeInvoke(this, args);
        }

        private bool _hasContractOptions;
        public bool HasContractOptions
        {
            get { return _hasContractOptions; }
            private set
            {
                // PropertyChanged is raised only when the flag actually flips, not on every
                // recomputation.
                if(_hasContractOptions != value)
                {
                    _hasContractOptions = value;
                    OnPropertyChanged("HasContractOptions");
                }
            }
        }

        private void UpdateHasContractOptions()
        {
            // Stops at the first options order found; an empty list leaves the flag false.
            foreach (var openOrder in this.AllItems)
            {
                if(openOrder.IsContractOptionsOrder)
                {
                    HasContractOptions = true;
                    return;
                }
            }
            HasContractOptions = false;
        }

        public void Update(IEnumerable<IOpenOrdersModelItem> openOrders, bool highlightItems)
        {
            // Highlighting is turned off when the list was empty beforehand, so the first load is
            // never highlighted.
            highlightItems = highlightItems && _items.Count != 0;
            // Starts from every held key, and each incoming order strikes its own key off;
            // whatever is left at the end is treated as removed.
            var removedOrderKeys = new List<string>(_items.Keys);
            var addedOrders = new List<IOpenOrdersModelItem>();
            var updatedOrders = new List<IOpenOrdersModelItem>();

            if(openOrders != null)
            {
                foreach(var openOrder in openOrders)
                {
                    removedOrderKeys.Remove(openOrder.OrderKey);
                    IOpenOrdersModelItem localModelItem;
                    if(_items.TryGetValue(openOrder.OrderKey, out localModelItem))
                    {
                        if(localModelItem == null)
                        {
                            continue;
                        }
                        // UpdateState copies the new state into the held item and returns whether
                        // any compared value differed; unchanged orders produce no entries in the
                        // event.
                        var isUpdated = localModelItem.UpdateState(openOrder);
                        if(!isUpdated)
                        {
                            continue;
                        }
                        updatedOrders.Add(localModelItem);
                        switch (localModelItem.OrderRelation)
                        {
                            // A leg of a BO link is reported on its own, without related orders.
                            case OpenOrderRelation.LinkLegMO:
                            {
                                continue;
                            }
                            case OpenOrderRelation.Linked:
                            {
                                // A changed linked order pulls in every incoming order that shares
                                // its LinkId, as the item this list holds for it.
                                updatedOrders.AddRange(openOrders.Where(o => o.LinkId == openOrder.LinkId).Select(o => _items.TryGetValue(o.OrderKey, out var held) ? held : o));
                                continue;
                            }
                        }
                        // Non-working orders do not pull their related orders into the update.
                        if(localModelItem.IsNonWorkingOrder)
                        {
                            continue;
                        }
                        IOpenOrdersModelItem linkedOrder;
                        // Related orders are looked up by ID string; an ID with no held item is
                        // ignored.
                        if(_items.TryGetValue(openOrder.RelatedOrderId.ToString(), out linkedOrder))
                        {
                            updatedOrders.Add(linkedOrder);
                        }
                        if(_items.TryGetValue(openOrder.RelatedSecondOrderId.ToString(), out linkedOrder))
                        {
                            updatedOrders.Add(linkedOrder);
                        }
                        continue;
                    }
                    // The incoming object itself becomes the held item, so later snapshots are
                    // merged into it through UpdateState.
                    addedOrders.Add(openOrder);
                    _items[openOrder.OrderKey] = openOrder;
                }
            }

            // Removed items are taken out of a copy of ItemsInView, and that copy is assigned back
            // only if its size changed.
            var updatedItemsInView = new List<IOpenOrdersModelItem>(ItemsInView);
            var removedOrders = new List<IOpenOrdersModelItem>();
            foreach(var key in removedOrderKeys)
            {
                // Each remaining key came from _items.Keys and none of them was removed yet, so
                // this lookup finds an entry.
                var orderItem = _items[key];
                updatedItemsInView.Remove(orderItem);
                _items.Remove(key);
                removedOrders.Add(orderItem);
            }
            if(updatedItemsInView.Count != ItemsInView.Count())
            {
                ItemsInView = updatedItemsInView.OfType<OpenOrdersModelItem>();
            }
            // Each updated item is listed as both added and removed so listeners replace it; the
            // Contains checks drop repeats, such as one linked order pulled in by several legs.
            foreach(var updatedOrder in updatedOrders)
            {
                if(!addedOrders.Contains(updatedOrder))
                {
                    addedOrders.Add(updatedOrder);
                }
                if(!removedOrders.Contains(updatedOrder))
                {
                    removedOrders.Add(updatedOrder);
                }
            }
            updatedOrders.Clear();
            OnListChanged(new OpenOrdersListChangedEventArgs(addedOrders, removedOrders, highlightItems));
        }

        /// <summary>
        /// Assigns net positions to held orders of one account, matched case-insensitively, or to
        /// all held orders when account is null or empty.
        /// </summary>
        public void Update(IList<NetPositionDetails> netPositions, String account)
        {
            var openOrders = String.IsNullOrEmpty(account) ? _items.Values : _items.Values.Where(openOrder => String.Compare(account, openOrder.AccountID, StringComparison.OrdinalIgnoreCase) == 0);
            foreach (var openOrder in openOrders.OfType<OpenOrdersModelItem>())
            {
                // The first matching position wins; an order with no match gets NetPosition.Zero.
                var matchingPosition = netPositions.FirstOrDefault(netPosition => NetMatches(openOrder, netPosition));
                openOrder.NetPosition = matchingPosition != null ? matchingPosition.NetPosition: NetPosition.Zero;
            }
            // Null lists tell listeners that only values on existing items changed.
            OnListChanged(new OpenOrdersListChangedEventArgs(null,null,false));
        }

        /// <summary>
        /// A position matches an order when both are non-null, their instruments compare equal with
        /// != and the account IDs are equal under ordinal, case-insensitive comparison.
        /// </summary>
        public static bool NetMatches(IOpenOrdersModelItem netOrders, NetPositionDetails netPosition)
        {
            if (netOrders == null || netPosition == null)
                return false;

            if (netOrders.InstrumentData != netPosition.Instrument)
                return false;

            if (String.Compare(netOrders.AccountID, netPosition.AccountId, StringComparison.OrdinalIgnoreCase) != 0)
                return false;

            return true;
        }
    }

    public class OpenOrdersListChangedEventArgs : EventArgs
    {
        public List<IOpenOrdersModelItem> AddedOrders { get; private set; }
        public List<IOpenOrdersModelItem> RemovedOrders { get; private set; }
        public bool HighlightItems { get; private set; }

        public OpenOrdersListChangedEventArgs(List<IOpenOrdersModelItem> addedOrders, List<IOpenOrdersModelItem> removedOrders, bool highlightItems)
        {
            AddedOrders = addedOrders;
            RemovedOrders = removedOrders;
            HighlightItems = highlightItems;
        }
    }
}
