/*
 * Turns per-entry position and order records from an IPositionsAndOrdersCache into one aggregated
 * line per instrument, contract and account. Both paths resolve each record's instrument through
 * IProvideNetInstrumentLookUp and drop records whose instrument is not valid. They group the rest
 * in a dictionary keyed by the private GroupKey and then reduce each group. Positions become long
 * and short lot totals with open prices, and orders become buy, sell and close amounts that count
 * linked alternate or one-cancels-other orders only once. The netter keeps no state between calls
 * beyond the cache and lookup it was given.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Netting
{
    /// <summary>
    /// Nets positions and orders
    /// </summary>
    public class PositionsAndOrdersNetter
    {
        private readonly IPositionsAndOrdersCache _positionsAndOrdersCache;
        private readonly IProvideNetInstrumentLookUp _instrumentLookUp;

        public PositionsAndOrdersNetter(IPositionsAndOrdersCache positionsAndOrdersCache, IProvideNetInstrumentLookUp instrumentLookUp)
        {
            _positionsAndOrdersCache = positionsAndOrdersCache;
            _instrumentLookUp = instrumentLookUp;
        }

        /// <summary>
        /// Returns an empty list, never null, when the cache reports a nonzero error code, which is
        /// passed back through errorCode. A null symbol and type Forex are the defaults handed to
        /// the cache.
        /// </summary>
        public IList<NetPositionDetails> GetNetPositions(string account, out int errorCode,
                                                         string symbol = null,
                                                         InstrumentTypes type = InstrumentTypes.Forex)
        {
            NetPositionInfoList netPositions;
            // Without an account, the cache is queried by the connection's client id, falling back
            // to 0 when there is no shell or connection.
            if (string.IsNullOrEmpty(account))
            {
                netPositions = _positionsAndOrdersCache.GetNetPositionInfoList(ClientStation.Shell?.Connection?.ClientId ?? 0, symbol, type, out errorCode);
            }
            else
            {
                netPositions = _positionsAndOrdersCache.GetNetPositionInfoList(account, symbol, type, out errorCode);
            }

            if (errorCode != 0)
            {
                return new List<NetPositionDetails>();
            }

            return NetPositions(netPositions);
        }

        /// <summary>
        /// Output order follows the dictionary's enumeration of the groups, not the input order. A
        /// null input yields an empty list.
        /// </summary>
        private IList<NetPositionDetails> NetPositions(IEnumerable<NetPositionInfo> netPositions)
        {
            var retVal = new List<NetPositionDetails>();
            if (netPositions == null)
            {
                return retVal;
            }

            //Group positions into sets to net
            var groupedItems = new Dictionary<GroupKey, IList<NetPositionInfo>>();
            foreach (var netPositionInfo in netPositions)
            {
                var instrument = _instrumentLookUp.GetInstrument(netPositionInfo.Instrument);
                if (!instrument.IsValid) continue;

                // Records of one instrument and contract whose account ids differ only in case
                // fall into the same group, because GroupKey compares accounts ignoring case.
                var key = new GroupKey(instrument, netPositionInfo.Contract, netPositionInfo.AccountId);
                IList<NetPositionInfo> items;
                if (!groupedItems.TryGetValue(key, out items))
                {
                    items = new List<NetPositionInfo>();
                    groupedItems.Add(key, items);
                }

                items.Add(netPositionInfo);
            }

            foreach (var set in groupedItems)
            {
                retVal.Add(GetNetPositionDetails(set.Key.Instrument, set.Key.ContractParams, set.Key.AccountId, set.Value));
            }

            return retVal;
        }

        /// <summary>
        /// Orders are grouped per account only when an account is given. With a null or empty
        /// account, orders of all accounts on the same instrument and contract merge into one line
        /// whose AccountId is null.
        /// </summary>
        public IList<NetOrdersDetails> GetNetOrders(string account, string symbol = null,
                                                    InstrumentTypes type = InstrumentTypes.Forex, int excludeOrderId = -1)
        {
            var ordersList = _positionsAndOrdersCache.GetOrderInfoList(account, symbol, type);
            return NetOrders(ordersList, !string.IsNullOrEmpty(account), excludeOrderId);
        }

        public IList<NetOrdersDetails> NetOrders(IEnumerable<OrderInfo> ordersList, bool groupByAccount = true, int excludeOrderId = -1)
        {
            var retVal = new List<NetOrdersDetails>();
            if (ordersList == null)
            {
                return retVal;
            }

            //Group orders into sets to net
            var groupedItems = new Dictionary<GroupKey, IList<OrderInfo>>();
            foreach (var orderInfo in ordersList)
            {
                var instrument = _instrumentLookUp.GetInstrument(orderInfo.Instrument);
                if (!instrument.IsValid) continue;

                var key = new GroupKey(instrument, orderInfo.Contract, groupByAccount ? orderInfo.Account : null);
                IList<OrderInfo> items;
                if (!groupedItems.TryGetValue(key, out items))
                {
                    items = new List<OrderInfo>();
                    groupedItems.Add(key, items);
                }

                items.Add(orderInfo);
            }

            foreach (var set in groupedItems)
            {
                retVal.Add(GetNetOrdersDetails(set.Key.Instrument, set.Key.ContractParams, set.Key.AccountId,  set.Value, excludeOrderId));
            }

            return retVal;
        }

        /// <summary>
        /// Non-negative amounts add to the long lots, and negative amounts add their magnitude to
        /// the short lots. Each side's price is the AverageOpenPrice of the last entry on that
        /// side. Entries of +100 at 1.10, -30 at 1.20 and +50 at 1.12 give 150 long lots at 1.12
        /// and 30 short lots at 1.20. A side with no entries keeps its lots and price at 0.
        /// </summary>
        private static NetPositionDetails GetNetPositionDetails(InstrumentData instrument, ContractParameters contractParams, string accountId, IList<NetPositionInfo> netPosInfos)
        {
            double lots = 0;
            double shortLots = 0;
            double averageLongPrice = 0;
            double averageShortPrice = 0;
            foreach (var npInfo in netPosInfos)
            {
                if (npInfo.Amount >= 0.0)
                {
                    lots += npInfo.Amount;
                    averageLongPrice = npInfo.AverageOpenPrice;
                }
                else
                {
                    shortLots += -npInfo.Amount;
                    averageShortPrice = npInfo.AverageOpenPrice;
                }
            }

            var npd = new NetPosition(lots, shortLots, averageLongPrice, averageShortPrice);
            return new NetPositionDetails(instrument, contractParams, accountId, npd);
        }

        /// <summary>
        /// Sums the unfilled amount of each order into buy or sell, open or close totals, and any
        /// OpenCloseType other than Close counts as open. Linked alternate or one-cancels-other
        /// orders contribute only the largest unfilled amount of their set.
        /// </summary>
        private static NetOrdersDetails GetNetOrdersDetails(InstrumentData instrument, ContractParameters contractParams,  string account, IEnumerable<OrderInfo> orderInfos, int excludeOrderId)
        {
            int netOrdersCount = 0;
            double buyOrders = 0, sellOrders = 0, buyCloseOrders = 0, sellCloseOrders = 0;
            double includedBuyOrders = 0, includedSellOrders = 0, includedBuyCloseOrders = 0, includedSellCloseOrders = 0;

            // Calculate orders having OrderRelation 'Alternate' or 'OneCancelsAnother'. Order having these type of relation should be grouped together which belongs to same set
            IDictionary<int, OrderInfo> ordersInfoMap = new Dictionary<int, OrderInfo>();
            // Dictionary.Add throws ArgumentException if two orders share an OrderId, so the input
            // must hold each id only once.
            foreach (var orderInfo in orderInfos)
            {
                ordersInfoMap.Add(orderInfo.OrderId, orderInfo);
            }

            bool? isCloseOrderFound = null;
            IDictionary<int, bool> ordersCalculatedMap = new Dictionary<int, bool>();
            // ordersCalculatedMap records the ids already summed, either directly or as the
            // related order of an earlier one, so each linked set is counted once.
            foreach (var kvp in ordersInfoMap)
            {
                OrderInfo orderInfo = kvp.Value;
                // Counts every order in the group, including linked orders whose amount was folded
                // into another order.
                netOrdersCount++;
                isCloseOrderFound = (isCloseOrderFound.GetValueOrDefault() || orderInfo.OpenCloseType != OpenCloseType.Open);
                if (ordersCalculatedMap.ContainsKey(orderInfo.OrderId) == false)
                {
                    // This is the unfilled remainder: an amount of 100 with 20 filled gives 80,
                    // regardless of the sign of either field.
                    double mtdAmount = Math.Abs(orderInfo.Amount) - Math.Abs(orderInfo.AmountFilled);
                    if (orderInfo.OrderRelation == OpenOrderRelation.Alternate || orderInfo.OrderRelation == OpenOrderRelation.OneCancelOther)
                    {
                        OrderInfo relatedOrderInfo;
                        // A related order is folded in only if it is in this group, not yet
                        // summed, and itself marked Alternate or OneCancelOther. For example,
                        // order A with 80 unfilled linked to B with 50 unfilled gives max(80, 50)
                        // = 80 for the pair, and B is then skipped when it is reached.
                        if (orderInfo.RelatedOrderId > 0)
                        {
                            bool isRelatedOrderFound = ordersInfoMap.TryGetValue(orderInfo.RelatedOrderId, out relatedOrderInfo);
                            if (isRelatedOrderFound && !ordersCalculatedMap.ContainsKey(relatedOrderInfo.OrderId))
                            {
                                if (relatedOrderInfo.OrderRelation == OpenOrderRelation.Alternate || relatedOrderInfo.OrderRelation == OpenOrderRelation.OneCancelOther)
                                {
                                    mtdAmount = Math.Max(mtdAmount, (Math.Abs(relatedOrderInfo.Amount) - Math.Abs(relatedOrderInfo.AmountFilled)));
                                    ordersCalculatedMap.Add(relatedOrderInfo.OrderId, true);
                                }
                            }
                        }

                        // The same folding applies to a second linked order, so a set of three
                        // counts as the largest of the three remainders.
                        if (orderInfo.RelatedSecondOrderId > 0)
                        {
                            OrderInfo secondRelatedOrderInfo;
                            bool isSecondRelatedOrderFound = ordersInfoMap.TryGetValue(orderInfo.RelatedSecondOrderId, out secondRelatedOrderInfo);
                            if (isSecondRelatedOrderFound && !ordersCalculatedMap.ContainsKey(secondRelatedOrderInfo.OrderId))
                            {
                                if (secondRelatedOrderInfo.OrderRelation == OpenOrderRelation.Alternate || secondRelatedOrderInfo.OrderRelation == OpenOrderRelation.OneCancelOther)
                                {
                                    mtdAmount = Math.Max(mtdAmount, (Math.Abs(secondRelatedOrderInfo.Amount) - Math.Abs(secondRelatedOrderInfo.AmountFilled)));
                                    ordersCalculatedMap.Add(secondRelatedOrderInfo.OrderId, true);
                                }
                            }
                        }
                    }

                    // An excludeOrderId of 0 or -1 disables the check. Otherwise the order is
                    // flagged when it is that order or links to it through either related id. A
                    // flagged order's remainder is added to the matching included* total as well
                    // as to the regular total.
                    bool excludeOrder = (excludeOrderId != 0 && excludeOrderId != -1 &&
                                        (orderInfo.OrderId == excludeOrderId || orderInfo.RelatedOrderId == excludeOrderId || orderInfo.RelatedSecondOrderId == excludeOrderId));
                    switch (orderInfo.OpenCloseType)
                    {
                        case OpenCloseType.Close:
                            if (orderInfo.BuySell == BuySellType.Buy)
                            {
                                includedBuyCloseOrders += (excludeOrder ? mtdAmount : 0);
                                buyCloseOrders += mtdAmount;
                            }
                            else
                            {
                                includedSellCloseOrders += (excludeOrder ? mtdAmount : 0);
                                sellCloseOrders += mtdAmount;

                            }
                            break;
                        default:
                            if (orderInfo.BuySell == BuySellType.Buy)
                            {
                                includedBuyOrders += (excludeOrder ? mtdAmount : 0);
                                buyOrders += mtdAmount;
                            }
                            else
                            {
                                includedSellOrders += (excludeOrder ? mtdAmount : 0);
                                sellOrders += mtdAmount;
                            }
                            break;
                    }
                    // Marks this order as summed; its related orders were already marked above if
                    // they were folded in.
                    ordersCalculatedMap.Add(orderInfo.OrderId, true);
                }
            }
            var netOrders = new NetOrders(buyOrders, buyCloseOrders, sellOrders, sellCloseOrders, netOrdersCount,
                includedBuyOrders, includedBuyCloseOrders, includedSellOrders, includedSellCloseOrders);
            return new NetOrdersDetails(instrument, contractParams, account, netOrders);
        }

        /// <summary>
        /// Grouping key of instrument, contract parameters and account id. Instrument and contract
        /// compare through their own Equals, and the account compares ordinally ignoring case, with
        /// two null accounts treated as equal.
        /// </summary>
        private class GroupKey : IEquatable<GroupKey>
        {
            private readonly InstrumentData _instrument;
            private readonly ContractParameters _contractParams;
            private readonly string _accountId;

            public GroupKey(InstrumentData instrument, ContractParameters contractParams, string accountId)
            {
                _instrument = instrument;
                _contractParams = contractParams;
                _accountId = accountId;
            }

            public InstrumentData Instrument => _instrument;

            public ContractParameters ContractParams => _contractParams;

            public string AccountId => _accountId;

            public bool Equals(GroupKey other)
            {
                if(ReferenceEquals(other, null)) return false;
                if (ReferenceEquals(this, other)) return true;
                return Equals(other._instrument, _instrument) &&
                       Equals(other._contractParams, _contractParams) &&
                       string.Compare(other._accountId, _accountId, StringComparison.OrdinalIgnoreCase) == 0;
            }

            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                if (ReferenceEquals(this, obj)) return true;
                // Only an object of exactly type GroupKey can be equal.
                if (obj.GetType() != typeof(GroupKey)) return false;
                return Equals((GroupKey)obj);
            }

            public override int GetHashCode()
            {
                // The account hash uses the same case-insensitive comparer as Equals, so keys that
                // are equal under Equals also hash alike. unchecked lets the multiplication by 397
                // wrap on overflow even in a checked build context.
                unchecked
                {
                    return ((_instrument != null ? _instrument.GetHashCode() : 0) * 397) ^
                           (_contractParams != null ? _contractParams.GetHashCode() : 0) ^
                           (_accountId != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(_accountId) : 0);
                }
            }

            public static bool operator ==(GroupKey left, GroupKey right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(GroupKey left, GroupKey right)
            {
                return !Equals(left, right);
            }
        }

    }
}
