/*
 * Adapts a futures strategies trade logic to the trade ticket interface. Buy, sell and if-filled
 * costs all report the single cost from the logic. Ask and bid price visibility depend on whether
 * advanced total-price ask or bid trades are allowed. Positions and related orders are switched
 * off for this ticket, while underlying legs are shown.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    public class FuturesStrategiesTradeInterface : TradeInterfaceBase
    {
        private FuturesStrategiesTradeLogic _typedTradeLogic;

        public override bool SupportsCosts => true;
        public override bool SupportsNominalValue => true;

        /// <summary>
        /// The same value backs CostIfFilled, CostBuy and CostSell, so the side does not change the
        /// displayed cost.
        /// </summary>
        public override double CostIfFilled => _typedTradeLogic.Cost;
        public override double CostBuy => _typedTradeLogic.Cost;
        public override double CostSell => _typedTradeLogic.Cost;

        public override bool SupportsDayHighBid => true;
        public override bool SupportsDayLowAsk => true;
        public override bool SupportsExpiryDate => true;
        public override bool SupportsNoticeDate => true;
        public override bool SupportsLotSize => true;
        public override bool SupportsPositions => false;
        public override bool SupportsLastTraded => true;
        public override bool SupportsRelatedOrders => false;
        public override bool SupportsUnderlyingLegs => true;

        /// <summary>
        /// Visibility follows the advanced trade types TotPrcAsk and TotPrcBid, not the quick-trade
        /// check.
        /// </summary>
        public override bool PriceAskVisible => _typedTradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.TotPrcAsk);
        public override bool PriceBidVisible => _typedTradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.TotPrcBid);
        public override bool SupportsAllocation => true;
        public override bool SupportsMargin => true;

        public override bool RequestTrade(BuySellType type)
        {
            return _typedTradeLogic.RequestQuickTrade(type);
        }

        /// <summary>
        /// A missing trade object makes the cancel request a no-op.
        /// </summary>
        public override void RequestCancelOrder(string account, int orderId)
        {
            if (_typedTradeLogic.TradeObject != null)
            {
                _typedTradeLogic.TradeObject.RequestCancelOrder(account, orderId, true);
            }
        }

        /// <summary>
        /// A null cache gives null and leaves OrderTradeLogic unchanged; otherwise the new order
        /// logic is stored and returned.
        /// </summary>
        public override IOrderTradeLogic CreateOrderTradeLogic(IPositionsAndOrdersCache cache)
        {
            if (cache == null)
            {
                return null;
            }

            return OrderTradeLogic = new FuturesStrategiesOrderTradeLogic(ServiceProvider, cache, _typedTradeLogic);
        }
    }
}
