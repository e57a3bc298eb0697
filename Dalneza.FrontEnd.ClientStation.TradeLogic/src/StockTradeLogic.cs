/*
 * Runs the stock order ticket by keeping the order inputs inherited from TradeLogic in step with
 * an IStockTrade service taken from the service provider. DoSetInstrument sends the current
 * account, instrument, amount and order fields to that service. The service's price and market
 * depth events then refresh the dealer bid and ask, the costs and the suggested order prices, each
 * inside a DeferChanges block. Quick (advanced) trades pass through CanAdvancedOrderTrade,
 * GetAdvancedOrderTradeOrderParameters and order approval before DoRequestPlaceOrChangeOrder sends
 * them. The placed, canceled and rejected events then clear IsTradePending. The service is
 * subscribed to in the constructor and disposed together with this object.
 */
using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Trade;

namespace Dalneza.FrontEnd.ClientStation
{
    public class StockTradeLogic : TradeLogic
    {
        /// <summary>
        /// Depth-of-book snapshots, one per side. Each market depth event replaces them with new
        /// objects, and ResetMarketInfo sets them back to empty.
        /// </summary>
        private MarketInfo _bidInfo = new MarketInfo();
        private MarketInfo _askInfo = new MarketInfo();

        /// <summary>
        /// Carries every request sent from here and raises every event handled here. It is taken
        /// once from the service provider, and Dispose sets it to null.
        /// </summary>
        private IStockTrade _stockTrade;

        /// <summary>
        /// Top-of-book prices from the latest price or depth event. ResetTradeData sets them to
        /// NaN, and they stay NaN until a price arrives.
        /// </summary>
        private double _dealerBid;
        private double _dealerAsk;
        private DateTime _valueDate;
        /// <summary>
        /// Cost for the current BuySell side. _costBuy and _costSell keep both sides, which quick
        /// trades need. Each price update refreshes all three.
        /// </summary>
        private double _orderCost;
        private double _costBuy;
        private double _costSell;
        /// <summary>
        /// Last value written through EnableMarketDepth. It is kept so it can be applied to the
        /// service again after each successful instrument set.
        /// </summary>
        private bool _enableMarketDepth;
        /// <summary>
        /// Null means unknown, for example before the first price event or after a failed
        /// instrument set. IsMarketDepthSupported treats null the same as false.
        /// </summary>
        private bool? _isMarketDepthSupported;
        private bool _modifiedPrices;
        private bool _marketClosed;

        /// <summary>
        /// Fields subscribed on every call to DoSetInstrument, whether or not an instrument is set.
        /// </summary>
        private static readonly TradeFeedField[] s_tradeFeedFields = new TradeFeedField[] { TradeFeedField.TickerInfo, TradeFeedField.MarketInfo };

        public const InstrumentTypes SupportedInstrumentTypesFilter = InstrumentTypes.Stock;


        /// <summary>
        /// The base constructor receives serviceProvider before the null check here runs. The
        /// service events are then wired to the handlers at the end of this class.
        /// </summary>
        public StockTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke control)
            : base(serviceProvider, control)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            _stockTrade = serviceProvider.GetService<IStockTrade>();
            _stockTrade.InvalidInstrument += StockTrade_InvalidInstrument;
            _stockTrade.OrderCanceled += StockTrade_OrderCanceled;
            _stockTrade.OrderPlaced += StockTrade_OrderPlaced;
            _stockTrade.OrderPriceUpdate += StockTrade_OrderPriceUpdate;
            _stockTrade.MarketDepthPriceUpdate += StockTrade_MarketDepthPriceUpdate;
            _stockTrade.RequestCancelOrderRejected += StockTrade_RequestCancelOrderRejected;
            _stockTrade.RequestChangeOrderRejected += StockTrade_RequestChangeOrderRejected;
            _stockTrade.RequestPlaceOrderRejected += StockTrade_RequestPlaceOrderRejected;
            _stockTrade.ConnectionStateChanged += StockTrade_ConnectionStateChanged;
        }


        /// <summary>
        /// The IStockTrade service is owned by this object, so it is disposed and the reference
        /// cleared when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && !IsDisposed)
            {
                if (_stockTrade != null)
                {
                    _stockTrade.Dispose();
                    _stockTrade = null;
                }
            }
        }


        /// <summary>
        /// Puts prices back to NaN and costs, value date and flags back to empty values, so a new
        /// instrument never shows figures left over from the old one.
        /// </summary>
        protected override void ResetTradeData()
        {
            base.ResetTradeData();
            _dealerBid = double.NaN;
            _dealerAsk = double.NaN;
            ResetPriceMovement();
            _valueDate = new DateTime();
            _orderCost = 0.0;
            _costBuy = 0.0;
            _costSell = 0.0;
            PriceToContractFactor = 0.0;
            DelayedPrices = false;
            _modifiedPrices = false;
            _marketClosed = false;
        }


        protected override void ResetMarketInfo()
        {
            base.ResetMarketInfo();
            _bidInfo = new MarketInfo();
            _askInfo = new MarketInfo();
        }


        /// <summary>
        /// Sends the current order to the service and returns whether the service accepted it.
        /// Advanced mode needs only an account, a supported instrument and an amount of zero or
        /// more. Orders mode also needs a side, an order type and a price that can be used for that
        /// type. On failure the service is told there is no instrument, and depth support goes back
        /// to unknown with listeners notified.
        /// </summary>
        protected internal override bool DoSetInstrument()
        {
            bool result = false;

            if (Instrument != null)
            {
                // An empty duration takes the first supported duration and keeps the current
                // expiry date. If the list is empty, the duration stays empty.
                if (OrderDuration.Duration == DurationType.Empty)
                {
                    //If duration is not set - set it to the first supported value
                    if (SupportedOrderDurations.Length > 0)
                    {
                        OrderDuration = new OrderDuration(SupportedOrderDurations[0], OrderDuration.ExpiryDate);
                    }
                }
            }
            UpdateFieldSubscription(s_tradeFeedFields);

            // The (int) casts below truncate the amount toward zero, so an amount of 150.7 is sent
            // as 150.
            if (!string.IsNullOrEmpty(Account) && Instrument != null && IsSupportedInstrumentType(Instrument.Type) && Amount >= 0.0)
            {
                switch (TradeMode)
                {
                    case TradeMode.Advanced:
                        result = _stockTrade.SetOrderInstrument(Account, Instrument, (int)Amount, AlgorithmicOrderStrategyId);
                        break;

                    case TradeMode.Orders:
                        // Market orders pass whatever price is entered. Other types need a zero
                        // price, a price valid for the instrument, or a NaN or auto-suggest value.
                        // A side and an order type are always required.
                        if ((TradeHelper.IsMarketOrder(OrderType) ||
                            PriceHelper.IsZeroOrValidPriceValueForInstrument(OrderPrice, Instrument) ||
                            PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice)) &&
                            BuySell != BuySellType.Empty && OrderType != OrderType.Empty)
                        {
                            double price;
                            // NaN and auto-suggest values are sent as 0, for example NaN becomes
                            // 0.
                            price = PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) ? 0 : OrderPrice;
                            if (TradeHelper.IsMarketOrder(OrderType))
                            {
                                //ORD-16065 Front-End: Entering Stock market order with non zero price, after the order was placed, the price was displayed as 0.00
                                price = 0;
                            }
                            result = _stockTrade.SetOrderInstrument(Account, Instrument, BuySell, OrderType, (int)Amount, price, AlgorithmicOrderStrategyId);
                        }
                        break;
                }
            }
            if (!result)
            {
                _stockTrade.SetNoInstrument();
                _isMarketDepthSupported = null;
                OnMarketDepthSupportUpdated();
            }
            else
            {
                // Applies the remembered depth setting again, because the instrument just set on
                // the service may not carry it.
                _stockTrade.EnableMarketDepth = _enableMarketDepth;
            }
            return result;
        }


        public override ITrade TradeObjectBase
        {
            get { return _stockTrade; }
        }


        public IStockTrade TradeObject
        {
            get { return _stockTrade; }
        }


        /// <summary>
        /// The getter reads from the service. The setter writes to the service and also stores the
        /// value for DoSetInstrument to apply again later.
        /// </summary>
        public override bool EnableMarketDepth
        {
            get { return _stockTrade.EnableMarketDepth; }
            set { _stockTrade.EnableMarketDepth = value; _enableMarketDepth = value; }
        }


        public override InstrumentTypes SupportedInstrumentTypes
        {
            get { return SupportedInstrumentTypesFilter; }
        }


        /// <summary>
        /// This is an exact equality test, not a flag test, so only the Stock type is supported.
        /// </summary>
        public override bool IsSupportedInstrumentType(InstrumentTypes type)
        {
            return (type == SupportedInstrumentTypesFilter);
        }


        /// <summary>
        /// If the second price level is NaN or auto-suggest and the trade data is valid, it is
        /// filled with a stop limit suggestion built from side, order price and instrument before
        /// the base handler runs. BeginChanges and EndChanges group this into one change.
        /// </summary>
        protected override void OnPriceLevel2Changed()
        {
            try
            {
                BeginChanges();
                if (PriceHelper.IsNaNOrAutoSuggestPriceValue(PriceLevel2))
                {
                    if (IsTradeDataValid)
                    {
                        SetPriceLevel2Internal(SuggestStopLimitOrderPrice(BuySell, OrderPrice, Instrument));
                    }
                }

                base.OnPriceLevel2Changed();
            }
            finally
            {
                EndChanges();
            }
        }


        /// <summary>
        /// In Advanced mode, a change to the slippage switch reruns every price update action.
        /// </summary>
        protected override void OnUseMaxSlippageChanged()
        {
            try
            {
                BeginChanges();
                base.OnUseMaxSlippageChanged();

                if (TradeMode == TradeMode.Advanced)
                {
                    PerformActions(TradeLogic.Actions.AllPriceUpdateActions);
                }
            }
            finally
            {
                EndChanges();
            }
        }


        /// <summary>
        /// Does the same for a change to the slippage amount, so quick trade values are computed
        /// again with the new setting.
        /// </summary>
        protected override void OnMaxSlippageChanged()
        {
            try
            {
                BeginChanges();
                base.OnMaxSlippageChanged();

                if (TradeMode == TradeMode.Advanced)
                {
                    PerformActions(TradeLogic.Actions.AllPriceUpdateActions);
                }
            }
            finally
            {
                EndChanges();
            }
        }


        /// <summary>
        /// A quick trade has a price only when prices are neither delayed nor modified, the trade
        /// maps to a market side, its order type is supported, and that side's price type is
        /// Market.
        /// </summary>
        public override bool GetHasAdvancedOrderPrice(AdvancedTradeType trade)
        {
            if (DelayedPrices || ModifiedPrices)
            {
                return false;
            }

            MarketSide side = GetMarketSide(trade);
            if (side == MarketSide.None)
            {
                return false;
            }
            if (!IsSupportedOrderType(GetAdvancedTradeOrderType(trade)))
            {
                return false;
            }
            PriceType priceType = GetPriceType(side);
            return priceType == PriceType.Market;
        }


        /// <summary>
        /// Every general condition must hold first, and then the price must be valid for this
        /// trade. The max slippage trades also need UseMaxSlippage and a MaxSlippage of zero or
        /// more. Any trade type not listed, None included, is refused.
        /// </summary>
        public override bool CanAdvancedOrderTrade(AdvancedTradeType trade)
        {
            bool canTrade = CanTrade
                && TradeMode == TradeMode.Advanced
                && GetHasAdvancedOrderPrice(trade)
                && !IsTradePending && AllowAdvancedOrderTrade
                && (IsQuickTradeManuallyEnabled || !EnableBefore(trade))
                && Amount > 0 && ValidationResult.Status != ValidationStatus.Low
                && (AllocationKey == null || CanAllocateOrderTrade());

            if (canTrade)
            {
                canTrade = IsPriceValidForAdvancedTradeOrder(trade);
            }

            if (canTrade)
            {
                switch (trade)
                {
                    case AdvancedTradeType.BuyOffer:
                    case AdvancedTradeType.JoinBid:
                    case AdvancedTradeType.SellBid:
                    case AdvancedTradeType.JoinOffer:
                    case AdvancedTradeType.BuyMarket:
                    case AdvancedTradeType.SellMarket:
                        break;
                    case AdvancedTradeType.BuyMaxSlippage:
                    case AdvancedTradeType.SellMaxSlippage:
                        canTrade = MaxSlippage >= 0 && UseMaxSlippage;
                        break;
                    default:
                        canTrade = false;
                        break;
                }
            }

            return canTrade;
        }


        /// <summary>
        /// Maps a quick trade to side and price. BuyOffer buys at the ask, JoinBid buys at the bid,
        /// SellBid sells at the bid and JoinOffer sells at the ask. The market trades use price 0
        /// and the slippage trades use the max slippage prices, and both kinds force Day duration.
        /// None returns null and an unknown value throws.
        /// </summary>
        public override OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade)
        {
            BuySellType buySell;
            double price;
            DurationType durationType = OrderDuration.Duration;
            if (durationType == DurationType.Empty)
            {
                // An empty duration falls back to GoodTillCancel, or to Day when GoodTillCancel is
                // not supported.
                durationType = IsSupportedOrderDuration(DurationType.GoodTillCancel) ? DurationType.GoodTillCancel : DurationType.Day;
            }
            switch (trade)
            {
                case AdvancedTradeType.BuyOffer:
                    buySell = BuySellType.Buy;
                    price = DealerAskPrice;
                    break;
                case AdvancedTradeType.JoinBid:
                    buySell = BuySellType.Buy;
                    price = DealerBidPrice;
                    break;
                case AdvancedTradeType.SellBid:
                    buySell = BuySellType.Sell;
                    price = DealerBidPrice;
                    break;
                case AdvancedTradeType.JoinOffer:
                    buySell = BuySellType.Sell;
                    price = DealerAskPrice;
                    break;
                case AdvancedTradeType.BuyMarket:
                    buySell = BuySellType.Buy;
                    durationType = DurationType.Day;
                    price = 0;
                    break;
                case AdvancedTradeType.SellMarket:
                    buySell = BuySellType.Sell;
                    durationType = DurationType.Day;
                    price = 0;
                    break;
                case AdvancedTradeType.BuyMaxSlippage:
                    buySell = BuySellType.Buy;
                    durationType = DurationType.Day;
                    price = MaxSlippageAdvancedTradeBuyPrice;
                    break;
                case AdvancedTradeType.SellMaxSlippage:
                    buySell = BuySellType.Sell;
                    durationType = DurationType.Day;
                    price = MaxSlippageAdvancedTradeSellPrice;
                    break;
                case AdvancedTradeType.None:
                    return null;
                default:
                    throw new ArgumentException("Unknown AdvancedTradeType value", "trade");
            }
            
            OrderType orderType = GetAdvancedTradeOrderType(trade);
            // The slippage fields are filled only for the two slippage trades; other trades get
            // NaN and Percents. The market bid and ask are always recorded. If the chosen duration
            // is not supported, the ticket's current OrderDuration is used instead.
            bool isMaxSlippage = (trade == AdvancedTradeType.BuyMaxSlippage || trade == AdvancedTradeType.SellMaxSlippage);
            return new OrderParameters
            {
                BuySell = buySell,
                Amount = Amount,
                OrderPrice = price,
                OrderType = orderType,
                OrderDuration = IsSupportedOrderDuration(durationType) ? new OrderDuration(durationType, OrderDuration.ExpiryDate) : OrderDuration,
                OrderRelation = OpenOrderRelation.None,
                ClosePositionId = ClosePositionId,
                MaxSlippage = isMaxSlippage ? MaxSlippage : double.NaN,
                MaxSlippageFormat = isMaxSlippage ? MaxSlippageFormat : DistanceFormat.Percents,
                MaxSlippageValue = isMaxSlippage ? MaxSlippageValue : double.NaN,
                BidPriceUsedForMaxSlippage = MarketBidPrice,
                AskPriceUsedForMaxSlippage = MarketAskPrice
            };
        }


        /// <summary>
        /// JoinBid and JoinOffer go out as join requests. Proceed from approval sends the order,
        /// Done counts as success without sending, and any other answer returns false.
        /// </summary>
        public override bool RequestAdvancedOrderTrade(AdvancedTradeType trade)
        {
            if (!CanAdvancedOrderTrade(trade))
            {
                return false;
            }
            bool request = trade == AdvancedTradeType.JoinBid || trade == AdvancedTradeType.JoinOffer;
            OrderParameters orderParameters = GetAdvancedOrderTradeOrderParameters(trade);
            AllocationParameters allocationParameters = GetAllocationParameters();
            // A related position passes only its amount, with both prices 0 and no status.
            RelatedOrderInfo relatedOrderInfo = RelatedPosition != null ? new RelatedOrderInfo(RelatedPosition.Amount, 0.0, 0.0, RelatedOrderStatus.None) : null;
            bool result = false;

            OrderApprovalResult approvalResult = OnApproveOrderTrade(orderParameters, allocationParameters, relatedOrderInfo, request, TradeMode == TradeMode.Advanced, trade);

            if (approvalResult == OrderApprovalResult.Proceed)
            {
                result = DoRequestPlaceOrChangeOrder(orderParameters, allocationParameters, request, TradeMode == TradeMode.Advanced);
            }
            else if (approvalResult == OrderApprovalResult.Done)
            {
                result = true;
            }

            return result;
        }
        /// <summary>
        /// OrderId 0 means a new order and any other id changes an existing order. For ticket
        /// requests, a successful placement turns off further quick trades. IsTradePending follows
        /// the request result until a placed, canceled or rejected event clears it.
        /// </summary>
        protected override bool DoRequestPlaceOrChangeOrder(OrderParameters orderParameters, AllocationParameters allocationParameters, bool joinRequest, bool tradeTicketRequest)
        {
            bool result;
            if (orderParameters.OrderId == 0)
            {
                result = _stockTrade.RequestPlaceOrder(orderParameters, allocationParameters, joinRequest, tradeTicketRequest);
                if (tradeTicketRequest)
                {
                    AllowAdvancedOrderTrade = !result;
                }
            }
            else
            {
                result = _stockTrade.RequestChangeOrder(Account, orderParameters);
            }
            IsTradePending = result;
            OnTradeStateUpdated();
            return result;
        }

        /// <summary>
        /// Follows the same pending rule as placement: a successful request sets IsTradePending
        /// until a cancel or reject event clears it.
        /// </summary>
        protected override bool DoRequestCancelOrder(string account, int orderId)
        {
            bool result = _stockTrade.RequestCancelOrder(account, orderId, true);
            IsTradePending = result;
            OnTradeStateUpdated();
            return result;
        }


        public override double DealerBidPrice
        {
            get { return _dealerBid; }
        }


        public override double DealerAskPrice
        {
            get { return _dealerAsk; }
        }

        public double CostBuy
        {
            get { return _costBuy; }
        }

        public double CostSell
        {
            get { return _costSell; }
        }

        /// <summary>
        /// Value of the Value Date field.
        /// </summary>
        public DateTime ValueDate
        {
            get { return _valueDate; }
        }


        /// <summary>
        /// Reports false both when support is unknown and when the service says it is unsupported.
        /// </summary>
        public override bool IsMarketDepthSupported
        {
            get { return _isMarketDepthSupported == true; }
        }


        public override MarketInfo BidInfo
        {
            get { return _bidInfo; }
        }


        public override MarketInfo AskInfo
        {
            get { return _askInfo; }
        }

        /// <summary>
        /// A sell is valued at the dealer bid and a buy at the dealer ask, each with its own side's
        /// cost.
        /// </summary>
        public double TotalSell
        {
            get { return Total(BuySellType.Sell, DealerBidPrice, _costSell); }
        }

        public double TotalBuy
        {
            get { return Total(BuySellType.Buy, DealerAskPrice, _costBuy); }
        }

        public double OrderCost
        {
            get { return _orderCost; }
        }

        /// <summary>
        /// Uses the ticket's own side and its market or order price together with the cost for the
        /// current side.
        /// </summary>
        public double OrderTotal
        {
            get
            {
                return Total(BuySell, MarketOrOrderPrice, _orderCost);
            }
        }


        /// <summary>
        /// Adds the cost to the nominal value of the price for a buy and subtracts it for a sell.
        /// For example, a nominal value of 1000 with a cost of 5 gives 1005 for a buy and 995 for a
        /// sell. A NaN nominal value stays NaN.
        /// </summary>
        private double Total(BuySellType buySell, double price, double cost)
        {
            double total = NominalValue(price);
            if (total != double.NaN)
            {
                if (buySell == BuySellType.Sell)
                {
                    cost = -cost;
                }
                total += cost;
            }
            return total;
        }

        public override bool ModifiedPrices
        {
            get { return _modifiedPrices; }
        }


        /// <summary>
        /// Adds MarketClosed to the base attributes when the last price event said the market was
        /// closed.
        /// </summary>
        public override PriceAttributes PriceAttributes
        {
            get
            {
                PriceAttributes result = base.PriceAttributes;
                if (_marketClosed)
                {
                    result |= PriceAttributes.MarketClosed;
                }
                return result;
            }
        }


        /// <summary>
        /// In Orders mode the cost and total follow the ticket's current side. In Advanced mode
        /// they follow the side of the order being sent, since one quick trade ticket can buy or
        /// sell.
        /// </summary>
        protected override OrderTradeInfo GetOrderTradeInfo(OrderParameters orderParameters)
        {
            OrderTradeInfo orderTradeInfo = base.GetOrderTradeInfo(orderParameters);
            if (TradeMode == TradeMode.Orders)
            {
                orderTradeInfo.Cost = OrderCost;
                orderTradeInfo.OrderTotal = OrderTotal;
            }
            else
            {
                orderTradeInfo.Cost = orderParameters.BuySell == BuySellType.Buy ? CostBuy : CostSell;
                orderTradeInfo.OrderTotal = orderParameters.BuySell == BuySellType.Buy ? TotalBuy : TotalSell;
            }
            return orderTradeInfo;
        }

        /// <summary>
        /// For stocks, the base class is told that market orders are allowed even with zero prices
        /// and no market.
        /// </summary>
        protected override bool AllowMarketOrdersOnZeroPricesAndNoMarket
        {
            get { return true; }
        }

        protected override TradeValidator CreateValidator()
        {
            return TradeValidator.Create(SupportedInstrumentTypesFilter);
        }


        /// <summary>
        /// Passes only the standard login state to the base class.
        /// </summary>
        private void StockTrade_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            OnConnectionStateChanged(e.IsLoggedInStandard);
        }


        /// <summary>
        /// An invalid instrument clears all trade data and state, notifies both data and state
        /// listeners, and then shows the reason as an error.
        /// </summary>
        private void StockTrade_InvalidInstrument(object sender, RejectedEventArgs e)
        {
            ResetTradeData();
            ResetBaseInstrumentTradeData();
            ResetState();
            OnTradeDataUpdated();
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }


        private void StockTrade_OrderCanceled(object sender, OrderCanceledEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
        }


        /// <summary>
        /// Listeners see the pending state cleared and the placement reported before
        /// ResetAfterTrade runs.
        /// </summary>
        private void StockTrade_OrderPlaced(object sender, OrderPlacedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnOrderPlacedOrChange(e);

            ResetAfterTrade();
        }


        /// <summary>
        /// Live top-of-book handler. It is ignored without a trade mode and while an instrument set is in
        /// progress, so prices from the old instrument cannot be applied.
        /// </summary>
        private void StockTrade_OrderPriceUpdate(object sender, StockOrderPriceUpdateEventArgs e)
        {
            // Requires a trade mode, an instrument and no instrument set in progress. GetTickSize
            // and the suggestions below depend on the instrument.
            if (TradeMode != TradeMode.None && Instrument != null && !IsInstrumentSetPending)
            {
                try
                {
                    // Notifications are held back until DeferChanges(false) in finally, so the
                    // many property writes below are seen as one update.
                    DeferChanges(true);
                    _dealerBid = e.MarketBid;
                    _dealerAsk = e.MarketAsk;
                    // Listeners hear only of a real change, and a move from null to false counts
                    // as one.
                    if (_isMarketDepthSupported != e.MarketDepthSupported)
                    {
                        _isMarketDepthSupported = e.MarketDepthSupported;
                        OnMarketDepthSupportUpdated();
                    }
                    _modifiedPrices = e.ModifiedPrices;
                    // Modified prices are rounded to the normal tick size that applies at each
                    // price.
                    if (ModifiedPrices)
                    {
                        _dealerBid = Rounding.RoundPriceToTickSize(_dealerBid, Instrument.GetTickSize(_dealerBid, TickSizeType.Normal));
                        _dealerAsk = Rounding.RoundPriceToTickSize(_dealerAsk, Instrument.GetTickSize(_dealerAsk, TickSizeType.Normal));
                    }

                    OnOrderPriceUpdate(e.PriceTypeBid, e.PriceTypeAsk, _dealerBid, _dealerAsk);

                    DataProvider = e.DataProvider;
                    DisplayExchangeId = e.DisplayExchangeId;
                    DelayedPrices = e.DelayedPrices;
                    _marketClosed = e.MarketClosed;

                    MaxInMarket = e.MaxInMarket;
                    MaxFromMarket = e.MaxFromMarket;

                    _valueDate = e.ValueDate;
                    PriceToContractFactor = e.PriceToContractFactor;

                    // Any side other than Buy, an empty side included, takes the sell cost.
                    if (BuySell == BuySellType.Buy)
                    {
                        _orderCost = e.CostBuy;
                    }
                    else
                    {
                        _orderCost = e.CostSell;
                    }

                    _costBuy = e.CostBuy;
                    _costSell = e.CostSell;

                    // Captured before the order price may be replaced below, so the stop limit
                    // step can still tell that the price was due for a suggestion.
                    bool suggestBecauseNotTrailingStopOrder = (PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) || ForceOrderPriceUpdate);
                    // A new price is worked out if the order price is empty or forced, if the
                    // trailing distance is empty, or if a trailing stop is not in manual mode.
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) ||
                        ForceOrderPriceUpdate ||
                        PriceHelper.IsNaNOrAutoSuggestPriceValue(TrailingStopPriceDistance) ||
                        (TradeHelper.IsTrailingStopOrder(OrderType) && TrailingStopMode != TrailingStopMode.Manual))
                    {
                        if (!TradeHelper.IsTrailingStopOrder(OrderType))
                        {
                            if ((PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) || ForceOrderPriceUpdate) &&
                                IsTradeDataValid)
                            {
                                if (TradeMode == TradeMode.Advanced)
                                {
                                    // Advanced mode uses the larger of bid and ask, raised to at
                                    // least 0 and rounded to the tick. For example, a bid of 10.02
                                    // and an ask of 10.05 give 10.05.
                                    SetOrderPriceInternal(Rounding.RoundPriceToTickSize(Math.Max(0.0, Math.Max(_dealerBid, _dealerAsk)), Instrument));
                                }
                                else
                                {
                                    // Orders mode asks for a suggestion based on side, order type,
                                    // bid and ask.
                                    SetOrderPriceInternal(SuggestPrice(BuySell, OrderType, _dealerBid, _dealerAsk));
                                }
                            }
                        }
                        else
                        {
                            // Trailing stops update the order price and the trailing distance
                            // together, forced when ForceOrderPriceUpdate is set.
                            UpdateOrderPriceAndTrailingStopPriceDistance(ForceOrderPriceUpdate);
                        }
                    }

                    // An empty change threshold on a trailing stop gets a suggested value.
                    if (TradeHelper.IsTrailingStopOrder(OrderType) &&
                        PriceHelper.IsNaNOrAutoSuggestPriceValue(TrailingStopPriceChangeThreshold))
                    {
                        TrailingStopPriceChangeThreshold = SuggestTrailingStopPriceChangeThreshold();
                    }

                    // Stop limit based orders get a new second price when the order price was due
                    // for a suggestion or when the second level is empty.
                    if (TradeHelper.IsBaseStopOrderType(OrderType.StopLimitOrder, OrderType))
                    {
                        if (suggestBecauseNotTrailingStopOrder || PriceHelper.IsNaNOrAutoSuggestPriceValue(PriceLevel2))
                        {
                            PriceLevel2 = SuggestStopLimitOrderPrice(BuySell, OrderPrice, Instrument);
                        }
                    }

                    PerformActions(TradeLogic.Actions.AllPriceUpdateActions);
                }
                finally
                {
                    DeferChanges(false);
                }
            }
        }

        /// <summary>
        /// Replaces both depth snapshots. Only when each side has at least one level do the top
        /// levels become the dealer prices and trigger the price actions. OnMarketInfoUpdated is
        /// raised in every case.
        /// </summary>
        private void StockTrade_MarketDepthPriceUpdate(object sender, StockMarketDepthPriceUpdateEventArgs e)
        {
            if (TradeMode != TradeMode.None && !IsInstrumentSetPending)
            {
                try
                {
                    DeferChanges(true);

                    _bidInfo = new MarketInfo(e.BidInfo);
                    _askInfo = new MarketInfo(e.AskInfo);

                    if (BidInfo.LevelCount > 0 && AskInfo.LevelCount > 0)
                    {
                        _dealerBid = BidInfo[0].Price;
                        _dealerAsk = AskInfo[0].Price;

                        OnOrderPriceUpdate(e.PriceTypeBid, e.PriceTypeAsk, _dealerBid, _dealerAsk);

                        DataProvider = e.DataProvider;
                        DisplayExchangeId = e.DisplayExchangeId;

                        PerformActions(TradeLogic.Actions.AllPriceUpdateActions);
                    }

                    OnMarketInfoUpdated();
                }
                finally
                {
                    DeferChanges(false);
                }
            }
        }


        /// <summary>
        /// Each reject, whether for a cancel, a change or a placement, clears the pending state,
        /// notifies listeners and shows the reason as an error.
        /// </summary>
        private void StockTrade_RequestCancelOrderRejected(object sender, RequestCancelOrderRejectedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }


        private void StockTrade_RequestChangeOrderRejected(object sender, RequestChangeOrderRejectedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }


        private void StockTrade_RequestPlaceOrderRejected(object sender, RequestPlaceOrderRejectedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }
    }
}
