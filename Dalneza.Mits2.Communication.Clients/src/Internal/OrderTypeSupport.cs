/*
 * Stores, per instrument category, the order types a client may use, filled from comma- or
 * semicolon-separated text and read back by instrument type and trade sub-type. SetOrderTypes and
 * GetOrderTypes test InstrumentTypes flags in the same fixed order and stop at the first match, so
 * a value is read back from the field it was stored in. Forex spot and forward keep separate
 * arrays for the Dma sub-type; all other categories ignore the sub-type. A category that was never
 * set, or was reset, reports null rather than an empty array.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    public sealed class OrderTypeSupport
    {
        /// <summary>
        /// Shared zero-length OrderType array that callers can use as an empty value instead of
        /// null.
        /// </summary>
        public static readonly OrderType[] EmptyOrderTypes = new OrderType[0];

        /// <summary>
        /// Each field stays null until SetOrderTypes assigns it; null means no order types were
        /// configured for that category.
        /// </summary>
        private OrderType[] _forexSpotOrderTypes;
        private OrderType[] _forexSpotDmaOrderTypes;
        private OrderType[] _forexForwardOrderTypes;
        private OrderType[] _forexForwardDmaOrderTypes;
        private OrderType[] _stockOrderTypes;
        private OrderType[] _cfdOrderTypes;
        private OrderType[] _futuresOrderTypes;
        private OrderType[] _futuresStrategiesOrderTypes;
        private OrderType[] _mutualFundsOrderTypes;
        private OrderType[] _bondsOrderTypes;
        private OrderType[] _cfdOnFuturesOrderTypes;

        private OrderType[] _futuresOptionsOrderTypes;
        private OrderType[] _stockOptionsOrderTypes;
        private OrderType[] _stockIndexOptionsOrderTypes;

        public OrderTypeSupport()
        {
        }

        /// <summary>
        /// Copies array references, not contents, so both instances share the same arrays.
        /// SetOrderTypes replaces arrays rather than editing them, so a later set on either
        /// instance does not change the other.
        /// </summary>
        public OrderTypeSupport(OrderTypeSupport source)
        {
            _forexSpotOrderTypes = source._forexSpotOrderTypes;
            _forexSpotDmaOrderTypes = source._forexSpotDmaOrderTypes;
            _forexForwardOrderTypes = source._forexForwardOrderTypes;
            _forexForwardDmaOrderTypes = source._forexForwardDmaOrderTypes;
            _stockOrderTypes = source._stockOrderTypes;
            _cfdOrderTypes = source._cfdOrderTypes;
            _futuresOrderTypes = source._futuresOrderTypes;
            _futuresStrategiesOrderTypes = source._futuresStrategiesOrderTypes;
            _mutualFundsOrderTypes = source._mutualFundsOrderTypes;
            _bondsOrderTypes = source._bondsOrderTypes;
            _cfdOnFuturesOrderTypes = source._cfdOnFuturesOrderTypes;
            _futuresOptionsOrderTypes = source._futuresOptionsOrderTypes;
            _stockIndexOptionsOrderTypes = source._stockIndexOptionsOrderTypes;
            _stockOptionsOrderTypes = source._stockOptionsOrderTypes;
        }

        /// <summary>
        /// Returns every category to null, the same state a newly constructed instance has.
        /// </summary>
        public void Reset()
        {
            _forexSpotOrderTypes = null;
            _forexSpotDmaOrderTypes = null;
            _forexForwardOrderTypes = null;
            _forexForwardDmaOrderTypes = null;
            _stockOrderTypes = null;
            _cfdOrderTypes = null;
            _futuresOrderTypes = null;
            _futuresStrategiesOrderTypes = null;
            _mutualFundsOrderTypes = null;
            _bondsOrderTypes = null;
            _cfdOnFuturesOrderTypes = null;
            _futuresOptionsOrderTypes = null;
            _stockIndexOptionsOrderTypes = null;
            _stockOptionsOrderTypes = null;
        }

        /// <summary>
        /// Parses orderTypeValue and stores the result for the category chosen by instrumentType; a
        /// null, empty or fully filtered value stores null, which clears that category. Peg is
        /// expanded: it is removed, and TrailingStop, OnBalanceSheet and Pegged are added where
        /// absent. For example, "Peg,Pegged" becomes [Pegged, TrailingStop, OnBalanceSheet].
        /// </summary>
        public void SetOrderTypes(string orderTypeValue, InstrumentTypes instrumentType, TradeSubTypes tradeSubType = TradeSubTypes.None)
        {
            OrderType[] orderTypes = null;
            if (!string.IsNullOrEmpty(orderTypeValue))
            {
                orderTypes = ParseHelper.ParseToEnumArray<OrderType>(orderTypeValue);
            }
            // ParseToEnumArray returns an empty array rather than null, so an empty result is
            // mapped to null here to keep "not configured" as a single state.
            if (orderTypes != null && orderTypes.Length == 0)
            {
                orderTypes = null;
            }
            if (orderTypes != null && orderTypes.Contains(OrderType.Peg))
            {
                // The absence checks test the original array, so each added value appears once,
                // after the remaining parsed values.
                var lst = orderTypes.ToList();
                lst.Remove(OrderType.Peg);
                if (!orderTypes.Contains(OrderType.TrailingStop))
                {
                    lst.Add(OrderType.TrailingStop);
                }
                if (!orderTypes.Contains(OrderType.OnBalanceSheet))
                {
                    lst.Add(OrderType.OnBalanceSheet);
                }
                if (!orderTypes.Contains(OrderType.Pegged))
                {
                    lst.Add(OrderType.Pegged);
                }
                orderTypes = lst.ToArray();
            }
            // The first flag whose bits are all present wins. For example, a value carrying both
            // the ForexSpot and Futures bits is stored only as forex spot. An instrumentType that
            // matches none of the listed flags stores nothing.
            if ((instrumentType & InstrumentTypes.ForexSpot) == InstrumentTypes.ForexSpot)
            {
                // Only here and in the CashFutures branch does tradeSubType matter; any sub-type
                // other than Dma selects the non-DMA array.
                if (tradeSubType == TradeSubTypes.Dma)
                {
                    _forexSpotDmaOrderTypes = orderTypes;
                }
                else
                {
                    _forexSpotOrderTypes = orderTypes;
                }
            }
            else if ((instrumentType & InstrumentTypes.CashFutures) == InstrumentTypes.CashFutures) // forward instrument = Forward DMA or Forward
            {
                if (tradeSubType == TradeSubTypes.Dma)
                {
                    _forexForwardDmaOrderTypes = orderTypes;
                }
                else
                {
                    _forexForwardOrderTypes = orderTypes;
                }
            }
            else if ((instrumentType & InstrumentTypes.Futures) == InstrumentTypes.Futures)
            {
                _futuresOrderTypes = orderTypes;
            }
            else if ((instrumentType & InstrumentTypes.Strategy) == InstrumentTypes.Strategy)
            {
                _futuresStrategiesOrderTypes = orderTypes;
            }
            else if ((instrumentType & InstrumentTypes.Cfd) == InstrumentTypes.Cfd)
            {
                _cfdOrderTypes = orderTypes;
            }
            else if ((instrumentType & InstrumentTypes.MutualFund) == InstrumentTypes.MutualFund)
            {
                _mutualFundsOrderTypes = orderTypes;
            }
            else if ((instrumentType & InstrumentTypes.CashEquity) == InstrumentTypes.CashEquity)
            {
                _stockOrderTypes = orderTypes;
            }
            else if ((instrumentType & InstrumentTypes.FixedIncome) == InstrumentTypes.FixedIncome)
            {
                _bondsOrderTypes = orderTypes;
            }
            else if ((instrumentType & InstrumentTypes.CfdOnFutures) == InstrumentTypes.CfdOnFutures)
            {
                _cfdOnFuturesOrderTypes = orderTypes;
            }
            else if ((instrumentType & InstrumentTypes.FuturesOptions) == InstrumentTypes.FuturesOptions)
            {
                _futuresOptionsOrderTypes = orderTypes;
            }
            else if ((instrumentType & InstrumentTypes.EquityIndexOptions) == InstrumentTypes.EquityIndexOptions)
            {
                _stockIndexOptionsOrderTypes = orderTypes;
            } 
            else if ((instrumentType & InstrumentTypes.StockOptions) == InstrumentTypes.StockOptions) 
            {
                _stockOptionsOrderTypes = orderTypes;
            }
        }

        /// <summary>
        /// Uses the same flag order as SetOrderTypes and returns the stored array itself, not a
        /// copy. Returns null when the category was never set, was reset, or when instrumentType
        /// matches no listed flag.
        /// </summary>
        public OrderType[] GetOrderTypes(InstrumentTypes instrumentType, TradeSubTypes tradeSubType)
        {
            OrderType[] ret = null;
            if ((instrumentType & InstrumentTypes.ForexSpot) == InstrumentTypes.ForexSpot)
            {
                if (tradeSubType == TradeSubTypes.Dma)
                {
                    ret = _forexSpotDmaOrderTypes;
                }
                else
                {
                    ret = _forexSpotOrderTypes;
                }
            }
            else if ((instrumentType & InstrumentTypes.CashFutures) == InstrumentTypes.CashFutures) // forward instrument = Forward DMA or Forward
            {
                if (tradeSubType == TradeSubTypes.Dma)
                {
                    ret = _forexForwardDmaOrderTypes;
                }
                else
                {
                    ret = _forexForwardOrderTypes;
                }
            }
            else if ((instrumentType & InstrumentTypes.Futures) == InstrumentTypes.Futures)
            {
                ret = _futuresOrderTypes;
            }
            else if ((instrumentType & InstrumentTypes.Strategy) == InstrumentTypes.Strategy)
            {
                ret = _futuresStrategiesOrderTypes;
            }
            else if ((instrumentType & InstrumentTypes.Cfd) == InstrumentTypes.Cfd)
            {
                ret = _cfdOrderTypes;
            }
            else if ((instrumentType & InstrumentTypes.MutualFund) == InstrumentTypes.MutualFund)
            {
                ret = _mutualFundsOrderTypes;
            }
            else if ((instrumentType & InstrumentTypes.CashEquity) == InstrumentTypes.CashEquity)
            {
                ret = _stockOrderTypes;
            }
            else if ((instrumentType & InstrumentTypes.FixedIncome) == InstrumentTypes.FixedIncome)
            {
                ret = _bondsOrderTypes;
            }
            else if ((instrumentType & InstrumentTypes.CfdOnFutures) == InstrumentTypes.CfdOnFutures)
            {
                ret = _cfdOnFuturesOrderTypes;
            }
            else if ((instrumentType & InstrumentTypes.FuturesOptions) == InstrumentTypes.FuturesOptions)
            {
                ret = _futuresOptionsOrderTypes;
            }
            else if ((instrumentType & InstrumentTypes.EquityIndexOptions) == InstrumentTypes.EquityIndexOptions)
            {
                ret = _stockIndexOptionsOrderTypes;
            }
            else if ((instrumentType & InstrumentTypes.StockOptions) == InstrumentTypes.StockOptions)
            {
                ret = _stockOptionsOrderTypes;
            }
            return ret;
        }
    }
}
