/*
 * Stock-specific order trade logic. It fixes the instrument type to Stock and uses a
 * StockTradeLogic for pricing and order cost. When trade data changes while the logic is idle, it
 * refreshes bid/ask, the primary order's cost and the prices. While it is busy, it defers the
 * refresh to a later point.
 */
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class StockOrderTradeLogic : OrderTradeLogic
    {
        /// <summary>
        /// This overload creates its own StockTradeLogic and marks itself as its owner. The other
        /// overload takes one supplied by the caller, whose ownership is not taken here.
        /// </summary>
        public StockOrderTradeLogic(IServiceProviderExt serviceProvider, IPositionsAndOrdersCache positionsAndOrdersCache, ISynchronizeInvoke control) : this(serviceProvider, positionsAndOrdersCache, new StockTradeLogic(serviceProvider, control))
        {
            IsOwnerOfTradeLogic = true;
        }

        public StockOrderTradeLogic(IServiceProviderExt serviceProvider, IPositionsAndOrdersCache positionsAndOrdersCache, StockTradeLogic tradeLogic) : base(serviceProvider, positionsAndOrdersCache, tradeLogic)
        {
        }

        protected override InstrumentTypes InstrumentType
        {
            get { return InstrumentTypes.Stock; }
        }

        private StockTradeLogic TypedTradeLogic
        {
            // The constructors only accept a StockTradeLogic, so this cast holds for whatever the
            // base stores from them.
            get { return TradeLogic as StockTradeLogic; }
        }

        protected override void OnTradeDataUpdated()
        {
            if(!Working)
            {
                OnBidAskChanged();

                // Copies the freshly computed cost onto the primary order before the prices are
                // updated.
                if (OrderPrimary != null) OrderPrimary.Cost = TypedTradeLogic.OrderCost;

                // Prices are recalculated only from valid trade data. Bid/ask change notifications
                // are still raised either way.
                if (TradeLogic.IsTradeDataValid)
                {
                    UpdatePrices();
                }

                RaiseBidAskChanged();
            }
            else if(!IsTradeDataUpdatedDefered) DeferTradeDataUpdated(true);
            // Data-changed listeners are notified in both branches, even when the price work was
            // deferred.
            OnDataChanged();
        }

        public override IOpenOrderItem CreateOpenOrderItem()
        {
            return new StockOpenOrderItem(this);
        }

        protected override IOpenOrderItem CreateOpenOrderItem(OrderInfo original)
        {
            return new StockOpenOrderItem(this, original);
        }
    }
}
