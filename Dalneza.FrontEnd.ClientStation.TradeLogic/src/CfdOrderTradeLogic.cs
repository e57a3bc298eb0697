/*
 * Specializes the order trade logic for CFD instruments. When trade data arrives outside a working
 * phase, it stores the market bid and ask and copies cost, interest, estimated CFD price, margin
 * and borrowing cost onto the primary order item; during a working phase it defers the update
 * instead. It marks DMA pricing in the trade info it builds, resizes an order to its position when
 * CFD RTC prices exist, and raises DmaChanged when the trade logic reports an IsDmaPrice change.
 */
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class CfdOrderTradeLogic : OrderTradeLogic
    {
        /// <summary>
        /// Snapshots that the MarketBid and MarketAsk overrides return; they are refreshed only in
        /// OnTradeDataUpdated while not Working, and stay 0 until the first such update.
        /// </summary>
        private double _marketBid;
        private double _marketAsk;

        /// <summary>
        /// Called when DirectMarketAccess property is changed.
        /// </summary>
        public event EventHandler DmaChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="CfdOrderTradeLogic"/> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <param name="positionsAndOrdersCache">The positions and orders cache.</param>
        /// <param name="control">The control.</param>
        public CfdOrderTradeLogic(IServiceProviderExt serviceProvider,
            IPositionsAndOrdersCache positionsAndOrdersCache,
            System.ComponentModel.ISynchronizeInvoke control)
            : this(serviceProvider, positionsAndOrdersCache, new CfdTradeLogic(serviceProvider, control))
        {
            // This constructor built the CfdTradeLogic itself, so it marks this instance as the
            // owner of that trade logic.
            IsOwnerOfTradeLogic = true;
        }

        public CfdOrderTradeLogic(IServiceProviderExt serviceProvider,
            IPositionsAndOrdersCache positionsAndOrdersCache,
            ICfdTradeLogic tradeLogic)
            : base(serviceProvider, positionsAndOrdersCache, tradeLogic)
		{
		}

        protected override InstrumentTypes InstrumentType
        {
            get
            {
                return InstrumentTypes.Cfd;
            }
        }

        private ICfdTradeLogic TypedTradeLogic
        {
            get
            {
                // The as cast yields null when TradeLogic is not an ICfdTradeLogic;
                // OnTradeDataUpdated and ChangeOrderToMatchPosition use the result without a null
                // check.
                return TradeLogic as ICfdTradeLogic;
            }
        }

        protected override double MarketBid
        {
            get { return _marketBid; }
        }

        protected override double MarketAsk
        {
            get { return _marketAsk; }
        }

        protected override void SetOrderCommon()
        {
			base.SetOrderCommon();
            TradeLogic.PositionBuildUp = PositionBuildUp;
        }

        protected override void SetOrderRelations(IOpenOrderItem item)
        {
            base.SetOrderRelations(item);

            TradeLogic.TradeMakerId = item.TradeMakerId;
        }

        protected override OrderTradeInfo GetOrderTradeInfo(IOpenOrderItem item)
        {
			OrderTradeInfo result = base.GetOrderTradeInfo(item);
            result.IsDma = IsDmaPrice;
		    return result;
		}

        protected override void OnTradeDataUpdated()
        {
            if (!Working)
            {
                // Stored before OnBidAskChanged runs, so that handler already reads the new bid
                // and ask through MarketBid and MarketAsk.
                _marketBid = TradeLogic.MarketBidPrice;
                _marketAsk = TradeLogic.MarketAskPrice;
                OnBidAskChanged();

                if (OrderPrimary != null)
                {
                    // The hard cast relies on order items coming from the CreateOpenOrderItem
                    // overrides below, which always build CfdOpenOrderItem.
                    var item = (CfdOpenOrderItem)OrderPrimary;

                    item.Cost = TypedTradeLogic.OrderCost;
                    item.Interest = TypedTradeLogic.OrderInterest;
                    item.EstimatedCfdPrice = TypedTradeLogic.EstimatedCfdPrice;
                    item.Margin = TypedTradeLogic.MaintenanceMargin;
                    item.BorrowingCost = TypedTradeLogic.OrderBorrowingCost;
                }

                if (TradeLogic.IsTradeDataValid)
                {
                    // Prices are recalculated only from valid trade data, but RaiseBidAskChanged
                    // still fires either way.
                    UpdatePrices();
                }

                RaiseBidAskChanged();
            }
            else if (!IsTradeDataUpdatedDefered)
            {
                // During a working phase the update is deferred once; OnDataChanged below still
                // runs in both branches.
                DeferTradeDataUpdated(true);
            }

            OnDataChanged();
        }

        protected override bool ChangeOrderToMatchPosition(IOpenOrderItem orderItem, IOpenOrderItem position)
        {
            if (TypedTradeLogic.HasCfdRtcPrices)
            {
                double amount;

                // A partly filled position wins over its full size: with AmountFilled 300 and
                // Amount 500 the order becomes 300, and with nothing filled it becomes 500. The
                // method returns true only when the order amount actually changed.
                if (position.AmountFilled > 0)
                {
                    amount = position.AmountFilled; 
                }
                else
                {
                    amount = position.Amount;
                }

                if (orderItem.Amount != amount)
                {
                    orderItem.Amount = amount;
                    return true;
                }
            }

            return false;
        }

        protected override void OnTradeLogicPropertyChanged(string propertyName)
        {
            base.OnTradeLogicPropertyChanged(propertyName);

            if (propertyName == "IsDmaPrice")
            {
                // Supported relations are recomputed before DmaChanged fires, so subscribers see
                // the set that matches the new DMA state.
                UpdateSupportedOrderRelations();
                
                DmaChanged.SafeInvoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Initializes the new OpenOrderItem derived object.
        /// </summary>
        /// <returns>
        /// CFD open order item.
        /// </returns>
        public override IOpenOrderItem CreateOpenOrderItem()
        {
            return new CfdOpenOrderItem(this);
        }

        /// <summary>
        /// Initializes the new OpenOrderItem derived object.
        /// </summary>
        protected override IOpenOrderItem CreateOpenOrderItem(OrderInfo original)
        {
            return new CfdOpenOrderItem(this, original);
        }
    }
}
