/*
 * Static helpers classify and convert trading enums. They sort order types into stop, trailing,
 * market, limit and algorithmic groups, and map between option types, put/call types and
 * instrument types. They also build the forward value date list and choose a combined price type
 * from bid and ask price types. Trailing stops are a base stop type with TrailingBaseFlag OR-ed
 * in: AdjustOrderTypeToServer clears that flag, and AdjustOrderTypeFromServer sets it again when
 * the trailing price difference is nonzero. The only state is the static read-only arrays and
 * masks, so the methods do not depend on each other's call order.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.Mits2.Communication.Clients
{
    public static class TradeHelper
    {
        /// <summary>
        /// Only IsNaNOrAutoSuggestPriceValue uses this sentinel, and only by exact equality; it
        /// differs from zero and from every normal double, so an exact match cannot be confused
        /// with an ordinary price.
        /// </summary>
        private const double AutoSuggestPriceValue = -double.Epsilon; // -4.9406564584124654E-324
        /// <summary>
        /// IsCashProduct reports cash when an instrument type shares any bit with this mask.
        /// </summary>
        private const InstrumentTypes CashInstrumentTypeMask = (InstrumentTypes)0x7E374;
        /// <summary>
        /// Every bit outside the cash mask counts as margin. A value with bits on both sides makes
        /// both IsCashProduct and IsMarginProduct return true, and a value of 0 makes both return
        /// false.
        /// </summary>
        private const InstrumentTypes MarginInstrumentTypeMask = ~CashInstrumentTypeMask;

        /// <summary>
        /// This one zero-length array is handed out by EmptyOrderTypes without copying; with no
        /// elements, there is nothing a caller could overwrite.
        /// </summary>
        private static readonly OrderType[] s_emptyOrderTypes = new OrderType[0];
        /// <summary>
        /// This list defines what counts as a stop, both basic and trailing. IsStopOrder scans it
        /// linearly, so a type missing from it is not treated as a stop by the classification
        /// helpers or by the trailing-flag logic.
        /// </summary>
        private static readonly OrderType[] s_stopOrderTypes = new[]
            {
                OrderType.StopMarket, OrderType.StopTrailingMarket, 
                OrderType.TakeProfitMarket, OrderType.TakeProfitTrailingMarket,
                OrderType.Stop, OrderType.StopTrailing,
                OrderType.BasicAlgorithmicStop,
                OrderType.StopLimit, OrderType.StopTrailingLimit, 
                OrderType.TakeProfitLimit, OrderType.TakeProfitTrailingLimit
            };
        private static readonly OrderType[] s_normalEntryOrderTypes =
            {
                OrderType.Market, OrderType.Limit
            };


        public static OrderType[] EmptyOrderTypes
        {
            get { return s_emptyOrderTypes; }
        }

        public static OrderType[] StopOrderTypes
        {
            // Each caller gets its own copy, so writing into the returned array cannot change the
            // list that IsStopOrder reads.
            get { return (OrderType[]) s_stopOrderTypes.Clone(); }
        }

        public static OrderType[] NormalEntryOrderTypes
        {
            // The array is cloned for the same reason as StopOrderTypes, which keeps the shared
            // Market/Limit list unchanged.
            get { return (OrderType[]) s_normalEntryOrderTypes.Clone(); }
        }

        public static OrderType BaseStopOrderType(OrderType orderType)
        {
            // Only TrailingBaseFlag is cleared, and a type without the flag comes back unchanged.
            // It works on any order type, so callers that need stop-only behavior check
            // IsStopOrder first, as IsBaseStopOrderType does.
            return (OrderType)((int)orderType & ~(int)OrderType.TrailingBaseFlag);
        }

        public static bool IsStopOrder(OrderType orderType)
        {
            foreach (var t in s_stopOrderTypes)
            {
                if (t == orderType)
                    return true;
            }
            return false;
        }

        public static bool IsBaseStopOrderType(OrderType baseType, OrderType orderType)
        {
            // Any trailing baseType is rejected here, so the check is true only for a basic stop
            // baseType that equals orderType with its trailing bit cleared. A basic stop paired
            // with itself also returns true.
            if (!IsStopOrder(orderType) || !IsBasicStopOrder(baseType))
                return false;

            var orderBaseType = BaseStopOrderType(orderType);
            return orderBaseType == baseType;
        }

        public static bool IsTrailingStopOrder(OrderType orderType)
        {
            // The type must carry the flag bit and also be in the stop list, so a non-stop type
            // that happens to have the bit is not reported as trailing.
            return ((int)orderType & (int)OrderType.TrailingBaseFlag) != 0 && IsStopOrder(orderType);
        }

        public static bool IsBasicStopOrder(OrderType orderType)
        {
            // Within the stop list every type is either trailing or basic, never both; a type
            // outside the list is neither.
            return ((int)orderType & (int)OrderType.TrailingBaseFlag) == 0 && IsStopOrder(orderType);
        }

        public static bool IsMarketOrder(OrderType orderType)
        {
            // BasicAlgorithmicMarket is grouped here with the plain market-style types, while
            // BasicAlgorithmicLimit is grouped with limits below.
            return orderType == OrderType.Market || orderType == OrderType.MarketProtected || orderType == OrderType.PreviousClose || orderType == OrderType.Close || orderType == OrderType.BasicAlgorithmicMarket;
        }

        public static bool IsLimitOrder(OrderType orderType)
        {
            return orderType == OrderType.Limit || orderType == OrderType.BasicAlgorithmicLimit;
        }

        public static bool IsBasicAlgorithmicOrder(OrderType orderType)
        {
            return orderType == OrderType.BasicAlgorithmic;
        }

        public static bool IsAlgorithmicStopOrder(OrderType orderType)
        {
            return orderType == OrderType.BasicAlgorithmicStop;
        }

        public static bool IsAlgorithmicOrder(OrderType orderType)
        {
            // A type is accepted when every bit of AlgorithmicOrderFlag is set. BasicAlgorithmic
            // is also accepted by the check that follows, whether or not its value includes those
            // bits.
            if ((orderType & OrderType.AlgorithmicOrderFlag) == OrderType.AlgorithmicOrderFlag)
                return true;

            return IsBasicAlgorithmicOrder(orderType);
        }

        public static bool IsNonWorkingOrder(OpenOrderRelation orderRelation)
        {
            // Every non-working relation also counts as if-done in IsIfDoneOrder, so the two
            // checks overlap.
            return orderRelation == OpenOrderRelation.IfTriggered || orderRelation == OpenOrderRelation.IfActivated;
        }

        public static bool IsOcoOrder(OpenOrderRelation orderRelation)
        {
            return orderRelation == OpenOrderRelation.Oco;
        }

        public static bool IsIfDoneOrder(OpenOrderRelation orderRelation)
        {
            return IsNonWorkingOrder(orderRelation) || orderRelation == OpenOrderRelation.IfDone;
        }

        /// <summary>
        /// Maps Buy type order to Sell type order if buySell is Sell, and Sell type order to Buy type order if buySell is Buy.
        /// Other order types are returned as passed.
        /// </summary>
        /// <param name="orderType">Required order type.</param>
        /// <param name="buySell">BuySell type.</param>
        /// <returns>Returns order type based on passed BuySell type.</returns>
        public static OrderType MapOrderTypeToMatchBuySell(OrderType orderType, BuySellType buySell)
        {
            // Stop loss order type switching
            if (buySell == BuySellType.Sell)
            {
                if (orderType == (OrderType.TrailingBaseFlag | OrderType.StopMarket))
                {
                    // Buy type trailing stop order switches to Sell type order.
                    return OrderType.TrailingBaseFlag | OrderType.TakeProfitMarket;
                }

                if (orderType == OrderType.StopMarket)
                {
                    // Buy type stop order switches to Sell type order.
                    return OrderType.TakeProfitMarket;
                }
            }
            else if (buySell == BuySellType.Buy)
            {
                if (orderType == (OrderType.TrailingBaseFlag | OrderType.TakeProfitMarket))
                {
                    // Sell type trailing stop order switches to Buy type order.
                    return OrderType.TrailingBaseFlag | OrderType.StopMarket;
                }

                if (orderType == OrderType.TakeProfitMarket)
                {
                    // Sell type stop order switches to Buy type order.
                    return OrderType.StopMarket;
                }
            }

            // Every other pairing passes through unchanged: limit types, types that already match
            // the side, and any buySell that is neither Buy nor Sell.
            return orderType;
        }

        public static bool IsValidId(int id)
        {
            // Only 0 and -1 are rejected, so any other value, including other negative numbers,
            // counts as a valid id.
            return id != 0 && id != -1;
        }

        /// <summary>
        /// The instrument type picks the family and putCall picks the side. A putCall that is
        /// neither Call nor Put breaks out to None, except for SpotIndex and Index, which never
        /// look at putCall.
        /// </summary>
        public static OptionType GetOptionType(InstrumentTypes instrumentType, PutCallType putCall, double lowerBarrier, double upperBarrier)
        {
            switch (instrumentType)
            {
                case InstrumentTypes.CfdCommodityVanillaOption:
                    if (putCall == PutCallType.Call)
                        return OptionType.CommodityCall;
                    else if (putCall == PutCallType.Put)
                        return OptionType.CommodityPut;
                    break;
                case InstrumentTypes.CfdIndexVanillaOption:
                    if (putCall == PutCallType.Call)
                        return OptionType.IndexCall;
                    else if (putCall == PutCallType.Put)
                        return OptionType.IndexPut;
                    break;
                case InstrumentTypes.CfdMarGBPUSDSPXOption:
                    if (putCall == PutCallType.Call)
                    {
                        // A range type needs both barriers positive and different. For example,
                        // lower 1.2 and upper 1.3 gives RangeCall, while upper 0, or both at 1.2,
                        // gives VanillaCall.
                        if (upperBarrier > 0 && lowerBarrier > 0 && lowerBarrier != upperBarrier)
                            return OptionType.MarGbpUsdSpxRangeCall;
                        else
                            return OptionType.MarGbpUsdSpxVanillaCall;
                    }
                    else if (putCall == PutCallType.Put)
                    {
                        if (upperBarrier > 0 && lowerBarrier > 0 && lowerBarrier != upperBarrier)
                            return OptionType.MarGbpUsdSpxRangePut;
                        else
                            return OptionType.MarGbpUsdSpxVanillaPut;
                    }
                    break;
                case InstrumentTypes.CfdMarUSDJPYSPXOption:
                    if (putCall == PutCallType.Call)
                    {
                        if (upperBarrier > 0 && lowerBarrier > 0 && lowerBarrier != upperBarrier)
                            return OptionType.MarUsdJpySpxRangeCall;
                        else
                            return OptionType.MarUsdJpySpxVanillaCall;
                    }
                    else if (putCall == PutCallType.Put)
                    {
                        if (upperBarrier > 0 && lowerBarrier > 0 && lowerBarrier != upperBarrier)
                            return OptionType.MarUsdJpySpxRangePut;
                        else
                            return OptionType.MarUsdJpySpxVanillaPut;
                    }
                    break;
                case InstrumentTypes.FxOption:
                    if (putCall == PutCallType.Call)
                        return OptionType.VanillaCall;
                    else if (putCall == PutCallType.Put)
                        return OptionType.VanillaPut;
                    break;
                case InstrumentTypes.SpotIndex:
                    // SpotIndex uses only the barrier test, with the same positive-and-different
                    // rule as above, to choose between a range trade and flat/one-touch.
                    if (upperBarrier > 0 && lowerBarrier > 0 && lowerBarrier != upperBarrier)
                        return OptionType.SpotIndexRangeTrade;
                    else
                        return OptionType.SpotIndexFlatOrOneTouch;
                case InstrumentTypes.Index:
                    // Index always gives IndexFutures. Any instrument type not listed, FxOption
                    // with an unknown side, or a vanilla family with an unknown side ends in None.
                    return OptionType.IndexFutures;
            }

            return OptionType.None;
        }

        public static PutCallType GetPutCall(OptionType optionType)
        {
            // This reverses the side choice made in GetOptionType. The spot-index types, None,
            // IndexFutures and any unlisted value all fall through to PutCallType.None.
            switch (optionType)
            {
                case OptionType.CommodityPut:
                case OptionType.IndexPut:
                case OptionType.MarGbpUsdSpxVanillaPut:
                case OptionType.MarUsdJpySpxVanillaPut:
                case OptionType.MarGbpUsdSpxRangePut:
                case OptionType.MarUsdJpySpxRangePut:
                case OptionType.VanillaPut:
                    return PutCallType.Put;
                case OptionType.CommodityCall:
                case OptionType.IndexCall:
                case OptionType.MarGbpUsdSpxVanillaCall:
                case OptionType.MarUsdJpySpxVanillaCall:
                case OptionType.MarGbpUsdSpxRangeCall:
                case OptionType.MarUsdJpySpxRangeCall:
                case OptionType.VanillaCall:
                    return PutCallType.Call;
                case OptionType.None:
                case OptionType.SpotIndexFlatOrOneTouch:
                case OptionType.SpotIndexRangeTrade:
                    break;
            }

            return PutCallType.None;
        }

        public static InstrumentTypes GetInstrumentType(OptionType optionType)
        {
            // This reverses the family choice made in GetOptionType for the CFD, MAR and
            // spot-index families. VanillaCall, VanillaPut, None and any unlisted value yield
            // Unknown.
            switch (optionType)
            {
                case OptionType.CommodityCall:
                case OptionType.CommodityPut:
                    return InstrumentTypes.CfdCommodityVanillaOption;
                case OptionType.IndexCall:
                case OptionType.IndexPut:
                    return InstrumentTypes.CfdIndexVanillaOption;
                case OptionType.IndexFutures:
                    return InstrumentTypes.Index;
                case OptionType.MarGbpUsdSpxVanillaCall:
                case OptionType.MarGbpUsdSpxVanillaPut:
                case OptionType.MarGbpUsdSpxRangeCall:
                case OptionType.MarGbpUsdSpxRangePut:
                    return InstrumentTypes.CfdMarGBPUSDSPXOption;
                case OptionType.MarUsdJpySpxVanillaCall:
                case OptionType.MarUsdJpySpxVanillaPut:
                case OptionType.MarUsdJpySpxRangeCall:
                case OptionType.MarUsdJpySpxRangePut:
                    return InstrumentTypes.CfdMarUSDJPYSPXOption;
                case OptionType.SpotIndexFlatOrOneTouch:
                case OptionType.SpotIndexRangeTrade:
                    return InstrumentTypes.SpotIndex;
            }

            return InstrumentTypes.Unknown;
        }

        /// <summary>
        /// The result is built in a fixed order: spot, two IMM dates, one to three weeks, one, two,
        /// three and six months, an optional dated SelectedDate update, and then the SelectedDate
        /// placeholder. It has 11 entries, or 12 when the update is added.
        /// </summary>
        public static ForwardDate[] GenerateForwardDates(ForwardDate updatedForwardDate, DateTime spotValueDate)
        {
            var forwardDates = new List<ForwardDate>();
            
            // Only a MinValue spot date is tagged as UTC. SpecifyKind keeps the ticks, and any
            // other date keeps the Kind the caller passed in.
            if (spotValueDate == DateTime.MinValue)
            {
                spotValueDate = DateTime.SpecifyKind(spotValueDate, DateTimeKind.Utc);
            }

            var t = new ForwardDate(DateTime.MinValue, ForwardDateType.SpotDate, spotValueDate);
            forwardDates.Add(t);

            DateTime nearestImm;
            DateTime nextImm;
            // The two IMM dates come from GetImmDates using the spot value date, and
            // updatedForwardDate never replaces them.
            ForwardDate.GetImmDates(spotValueDate, out nearestImm, out nextImm);
            forwardDates.Add(new ForwardDate(nearestImm, ForwardDateType.ImmPerp1, spotValueDate));
            forwardDates.Add(new ForwardDate(nextImm, ForwardDateType.ImmPerp2, spotValueDate));

            t = new ForwardDate(spotValueDate.AddDays(7), ForwardDateType.OneWeek, spotValueDate);
            // A computed tenor is replaced only by an update of the same type with a strictly
            // later date. For example, with the spot on day 0 the one-week entry is day 7: an
            // update for day 10 replaces it, but an update for day 5 or day 7 is ignored.
            if (updatedForwardDate.Type == ForwardDateType.OneWeek && t.Date < updatedForwardDate.Date)
                t = updatedForwardDate;
            forwardDates.Add(t);
            
            t = new ForwardDate(spotValueDate.AddDays(14), ForwardDateType.TwoWeeks, spotValueDate);
            if (updatedForwardDate.Type == ForwardDateType.TwoWeeks && t.Date < updatedForwardDate.Date)
                t = updatedForwardDate;
            forwardDates.Add(t);

            t = new ForwardDate(spotValueDate.AddDays(21), ForwardDateType.ThreeWeeks, spotValueDate);
            if (updatedForwardDate.Type == ForwardDateType.ThreeWeeks && t.Date < updatedForwardDate.Date)
                t = updatedForwardDate;
            forwardDates.Add(t);
            
            // AddMonths clamps to the last day of a shorter month, so a spot on the 31st gives a
            // one-month date on the 30th or earlier; the month tenors are not fixed day counts.
            t = new ForwardDate(spotValueDate.AddMonths(1), ForwardDateType.OneMonth, spotValueDate);
            if (updatedForwardDate.Type == ForwardDateType.OneMonth && t.Date < updatedForwardDate.Date)
                t = updatedForwardDate;
            forwardDates.Add(t);

            t = new ForwardDate(spotValueDate.AddMonths(2), ForwardDateType.TwoMonths, spotValueDate);
            if (updatedForwardDate.Type == ForwardDateType.TwoMonths && t.Date < updatedForwardDate.Date)
                t = updatedForwardDate;
            forwardDates.Add(t);
            
            t = new ForwardDate(spotValueDate.AddMonths(3), ForwardDateType.ThreeMonths, spotValueDate);
            if (updatedForwardDate.Type == ForwardDateType.ThreeMonths && t.Date < updatedForwardDate.Date)
                t = updatedForwardDate;
            forwardDates.Add(t);

            t = new ForwardDate(spotValueDate.AddMonths(6), ForwardDateType.SixMonths, spotValueDate);
            if (updatedForwardDate.Type == ForwardDateType.SixMonths && t.Date < updatedForwardDate.Date)
                t = updatedForwardDate;
            forwardDates.Add(t);
            
            // An update of type SelectedDate is appended as an extra entry only when it has a real
            // date; a MinValue update is dropped.
            if (updatedForwardDate.Type == ForwardDateType.SelectedDate && updatedForwardDate.Date != DateTime.MinValue)
            {
                forwardDates.Add(updatedForwardDate);
            }

            // The static SelectedDate placeholder is always the last entry, whether or not a dated
            // SelectedDate update was added before it.
            t = ForwardDate.SelectedDate;
            forwardDates.Add(t);

            return forwardDates.ToArray();
        }

        public static BuySellType OppositeBuySell(BuySellType buySell)
        {
            switch (buySell)
            {
                case BuySellType.Buy: return BuySellType.Sell;
                case BuySellType.Sell: return BuySellType.Buy;
            }
            // None, or any value other than Buy or Sell, returns None rather than the input.
            return BuySellType.None;
        }

        public static OpenCloseType OppositeOpenClose(OpenCloseType openClose)
        {
            switch (openClose)
            {
                case OpenCloseType.Open: return OpenCloseType.Close;
                case OpenCloseType.Close: return OpenCloseType.Open;
            }
            // As with OppositeBuySell, any value other than Open or Close returns None.
            return OpenCloseType.None;
        }

        public static bool IsMarketOpened(ExchangeTradeState state)
        {
            // Every other exchange state, including values not named in the enum, counts as
            // closed.
            var ret = state == ExchangeTradeState.AutomatedTrading || state == ExchangeTradeState.PitTrading;
            return ret;
        }

        public static PriceType GetJoinedPriceType(PriceType priceTypeBid, PriceType priceTypeAsk)
        {
            // The rule lives in TradeData, and GetMidPriceType delegates to this same method.
            return TradeData.GetJoinedPriceType(priceTypeBid, priceTypeAsk);
        }
        public static PriceType GetBestPriceType(PriceType priceTypeBid, PriceType priceTypeAsk)
        {
            // If one side is Exchange and the other ranks above it numerically, the result is
            // Exchange. Once past Exchange, the order of preference is Exchange, then Stream, then
            // RatioStream, and only then the larger value. Results depend on the numeric order of
            // the PriceType members, so reordering them changes the outcome.
            if (priceTypeBid == priceTypeAsk)
                return priceTypeBid;
            // When both types sit at or below Exchange in numeric order, the larger of the two is
            // returned straight away.
            var maxExchange = (PriceType)Math.Max((int)priceTypeBid, (int)priceTypeAsk);
            if (maxExchange <= PriceType.Exchange)
                return maxExchange;
            if (priceTypeBid == PriceType.Exchange || priceTypeAsk == PriceType.Exchange)
                return PriceType.Exchange;
            if (priceTypeBid == PriceType.Stream || priceTypeAsk == PriceType.Stream)
                return PriceType.Stream;
            if (priceTypeBid == PriceType.RatioStream || priceTypeAsk == PriceType.RatioStream)
                return PriceType.RatioStream;
            return maxExchange;
        }

        public static PriceType GetLastTradedPriceType(PriceType priceTypeBid, PriceType priceTypeAsk)
        {
            // The priority is LastTrade, then Indicative, then any stream-like or Exchange type,
            // which becomes Stream. For example, an Exchange bid with a None ask gives Stream, and
            // two None values give None.
            if (priceTypeBid == PriceType.LastTrade || priceTypeAsk == PriceType.LastTrade)
                return PriceType.LastTrade;
            if (priceTypeBid == PriceType.Indicative || priceTypeAsk == PriceType.Indicative)
                return PriceType.Indicative;
            if (priceTypeBid == PriceType.Stream || priceTypeAsk == PriceType.Stream ||
                priceTypeBid == PriceType.BackUpStream || priceTypeAsk == PriceType.BackUpStream ||
                priceTypeBid == PriceType.RatioStream || priceTypeAsk == PriceType.RatioStream ||
                priceTypeBid == PriceType.Exchange || priceTypeAsk == PriceType.Exchange)
                return PriceType.Stream;
            return PriceType.None;
        }

        public static PriceType GetHighLowPriceType(PriceType priceType)
        {
            // This uses the same priority as GetLastTradedPriceType but for a single side, so
            // Exchange, BackUpStream and RatioStream all become Stream.
            if (priceType == PriceType.LastTrade)
                return PriceType.LastTrade;
            if (priceType == PriceType.Indicative)
                return PriceType.Indicative;
            if (priceType == PriceType.Stream || priceType == PriceType.Exchange ||
                priceType == PriceType.BackUpStream || priceType == PriceType.RatioStream)
                return PriceType.Stream;
            return PriceType.None;
        }

        public static PriceType GetMidPriceType(PriceType priceTypeBid, PriceType priceTypeAsk)
        {
            return GetJoinedPriceType(priceTypeBid, priceTypeAsk);
        }

        public static void AdjustOrderTypeToServer(ref OrderType orderType, ref double trailingStopPriceDifference, ref double trailingStopPriceChangeThreshold)
        {
            // This check must run before the flag is cleared on the next step, or every trailing
            // stop would lose its trailing difference and threshold. For non-trailing types both
            // values are zeroed, and the caller's variables change through ref.
            if (!IsTrailingStopOrder(orderType))
            {
                trailingStopPriceDifference = 0;
                trailingStopPriceChangeThreshold = 0;
            }

            // The flag is cleared from every type, not only from stops.
            orderType &= ~OrderType.TrailingBaseFlag;

            // This runs after the flag is cleared, so any type that IsAlgorithmicOrder accepts,
            // with or without trailing bits, is sent as plain BasicAlgorithmic.
            if (IsAlgorithmicOrder(orderType))
                orderType = OrderType.BasicAlgorithmic;
        }

        public static OrderType AdjustOrderTypeFromServer(OrderType serverOrderType, double trailingStopPriceDifference, int algorithmicOrderStrategyId, AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo> algorithmicOrderStrategies, AlgorithmicOrderInfoList<AlgorithmicOrderStrategyGroupInfo> algorithmicOrderStrategyGroups, double orderPrice)
        {
            var orderType = serverOrderType;

            // A stop gets its trailing flag back only when the difference is nonzero. A stop sent
            // as trailing with a zero difference therefore comes back as a basic stop.
            if (IsStopOrder(orderType) && trailingStopPriceDifference != 0)
                orderType |= OrderType.TrailingBaseFlag;

            // Price decides the first refinement: a positive price gives BasicAlgorithmicLimit,
            // and zero, negative or NaN gives BasicAlgorithmicMarket, since NaN > 0 is false.
            if (orderType == OrderType.BasicAlgorithmic)
            {
                // Adjust order type
                orderType = orderPrice > 0 ? OrderType.BasicAlgorithmicLimit : OrderType.BasicAlgorithmicMarket;

                // The upgrade to BasicAlgorithmicStop needs all of these: a nonzero strategy id,
                // both lists present, at least one group, a strategy with that id, and a group for
                // it monitored as Stop. If any is missing, the limit/market choice from above
                // stands.
                if (algorithmicOrderStrategyId != 0 && algorithmicOrderStrategies != null && algorithmicOrderStrategyGroups != null && algorithmicOrderStrategyGroups.Count > 0)
                {
                    // Find returns the first strategy with a matching id; a duplicate id later in
                    // the list is never looked at.
                    var strategy = algorithmicOrderStrategies.Find(it => it.AlgorithmicOrderStrategyId == algorithmicOrderStrategyId);
                    if (strategy != null)
                    {
                        AlgorithmicOrderStrategyGroupInfo group = algorithmicOrderStrategyGroups.Find(it => it.Id == strategy.AlgorithmicOrderStrategyGroupId);
                        if (group != null && group.MonitorAsOrderType == OrderType.Stop)
                        {
                            orderType = OrderType.BasicAlgorithmicStop;
                        }
                    }
                }
            }
            return orderType;
        }

        internal static bool IsNaNOrAutoSuggestPriceValue(double value)
        {
            // The IsNaN test is needed because NaN never compares equal to anything, itself
            // included.
            return value == AutoSuggestPriceValue || Double.IsNaN(value);
        }

        public static bool IsMarginProduct(InstrumentTypes instrumentType)
        {
            // Instrument types which are not Cash product types, are margin.
            return ((instrumentType & MarginInstrumentTypeMask) != 0);
        }

        public static bool IsCashProduct(InstrumentTypes instrumentType)
        {
            // Instrument types which are Cash product types, are cash.
            return ((instrumentType & CashInstrumentTypeMask) != 0);
        }
    }
}
