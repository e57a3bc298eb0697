/*
 * Forex open order item that picks its default duration and its supported order types from the
 * order's side and price. Primary market orders, and limit orders judged aggressive against the
 * current bid and ask, default to a day duration, or to DayNoDelay when the parent uses DMA
 * prices. Any other order defaults to good-till-cancel. A buy/sell change refreshes the supported
 * types, which are filtered by side, and the current order type is remapped to match the side.
 */
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class ForexOpenOrderItem : OpenOrderItem
    {
        public ForexOpenOrderItem(IOrderTradeLogic parent)
            : base(parent)
        {
        }

        public ForexOpenOrderItem(IOrderTradeLogic parent, OrderInfo original)
            : base(parent, original)
        {
        }

        /// <summary>
        /// Order types removed from the supported list for sells.
        /// </summary>
        private static readonly OrderType[] s_stopIfOfferedOrderTypes = { OrderType.StopIfOffered, OrderType.DecreaseAtLimitIfOffered };
        /// <summary>
        /// Order types removed from the supported list for buys.
        /// </summary>
        private static readonly OrderType[] s_stopIfBidOrderTypes = { OrderType.StopIfBid, OrderType.IncreaseAtLimitIfBid };

        /// <summary>
        /// The tick size passed to the aggressiveness check falls back to 1 when Parent or its
        /// Instrument is null.
        /// </summary>
        protected override DurationType GetDefaultDurationTypeForCurrentOrderSettings()
        {
            // for primary orders on/close to market price, use DMA over DAY
            if (IsPrimaryOrder && (TradeHelper.IsMarketOrder(OrderType) || PriceHelper.IsAggressiveLimitOrder(
                    BuySell, OrderType, Price, Parent.TradeLogic.MarketBidPrice, Parent.TradeLogic.MarketAskPrice, Parent?.Instrument?.GetTickSize(Price) ?? 1)))
            {
                return Parent.IsDmaPrice ? DurationType.DayNoDelay : DurationType.Day;
            }

            // otherwise use GTC
            return DurationType.GoodTillCancel;
        }

        protected override void OnBuySellChanged()
        {
            base.OnBuySellChanged();
            // Recomputed after the base reacts, because the stop-type filter in
            // SetSupportedOrderTypes depends on BuySell.
            UpdateSupportedOrderTypes();
        }

        protected override void AdjustOrderTypeOnSupportedOrderTypesChenged()
        {
            // The current order type is mapped to its counterpart for the current side before the
            // base adjustment runs, and the flag for a user-set type is kept.
            SetOrderType(TradeHelper.MapOrderTypeToMatchBuySell(OrderType, BuySell), IsOrderTypeSetByUser);

            base.AdjustOrderTypeOnSupportedOrderTypesChenged();
        }

        protected override void SetSupportedOrderTypes(OrderType[] orderTypes)
        {
            // Sells drop the stop-if-offered types, and buys the stop-if-bid types. Any other side
            // passes the list through unchanged.
            if (BuySell == BuySellType.Sell)
            {
                orderTypes = orderTypes.Subtraction(s_stopIfOfferedOrderTypes);
            }
            else if (BuySell == BuySellType.Buy)
            {
                orderTypes = orderTypes.Subtraction(s_stopIfBidOrderTypes);
            }
            base.SetSupportedOrderTypes(orderTypes);
        }
    }
}
