/*
 * Lets a client pick a futures-strategy instrument for an account, request its price quotes, and
 * place, change or cancel orders on it, turning the resulting trade messages into typed events.
 * SetOrderInstrument checks the input, fills the shared TradeData with defaults and asks for
 * quotes. Incoming updates arrive through the base-class overrides, which read TradeData and raise
 * the matching event. The first price update after an instrument is set is raised as
 * InitialOrderPriceUpdate and later ones as OrderPriceUpdate. Order requests depend on an
 * instrument having been set first, because they read or change the same TradeData.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Clients.Internal.Extensions;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// Only orders and quotes of the FuturesStrategy instrument type are handled:
    /// ReadyToSetInstrument rejects every other type and SetOrderInstrument forces that type into
    /// TradeData.
    /// </summary>
    internal class FuturesStrategiesTrade : TradeBase, IFuturesStrategiesTrade
    {
        /// <summary>
        /// Takes the TradeData error code on each price update while InitialData is set, and
        /// DoResetInstrumentInfo puts it back to None.
        /// </summary>
        private RejectReason _initialRejectReason;
        /// <summary>
        /// Set from the DelayedPrices bit of the instrument flags on each initial price update,
        /// passed on in that event, and cleared by DoResetInstrumentInfo.
        /// </summary>
        private bool _delayedPrices;
        public int UniqueId { get; set; }

        /// <summary>
        /// The instrument info is reset at construction, and market depth support is switched on
        /// for every instance of this type.
        /// </summary>
        public FuturesStrategiesTrade(IConnectionInternal connection) : base(connection)
        {
            ResetInstrumentInfo();
            MarketDepthSupport = true;
        }

        /// <summary>
        /// Clearing the eight event fields drops every subscriber, so no event is raised to them
        /// after disposal. The IsDisposed check makes this run only on the first disposing call,
        /// while base.Dispose runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                OrderCanceled = null;
                RequestCancelOrderRejected = null;
                OrderPlaced = null;
                RequestPlaceOrderRejected = null;
                RequestChangeOrderRejected = null;

                InitialOrderPriceUpdate = null;
                OrderPriceUpdate = null;
                MarketDepthPriceUpdate = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A null orderParameters returns false before any state changes. Otherwise the amount goes
        /// through an int cast and the main overload is called with market depth off.
        /// </summary>
        public bool SetOrderInstrument(string account, Instrument instrument, ContractParameters contractParameters, OrderParameters orderParameters)
        {
            CheckState();
            if (orderParameters == null)
            {
                return false;
            }
            return SetOrderInstrument(account, instrument, (int)orderParameters.Amount, false);
        }

        /// <summary>
        /// Checks the state, then passes the call to the base cancel logic with its arguments
        /// unchanged.
        /// </summary>
        public bool RequestCancelOrder(string account, int orderId, bool keepOtherRelatedOrder)
        {
            CheckState();
            return InternalRequestCancelOrder(account, orderId, keepOtherRelatedOrder);
        }

        /// <summary>
        /// Builds a place-order TradeData copy for the caller to use and sends nothing. The current
        /// TradeData must exist and still pass ReadyToSetInstrument. The out values are cleared
        /// first, so both are null whenever false is returned. tradeDataExt is never filled here.
        /// </summary>
        public bool CreatePlaceOrderTradeData(ExtendedOrderParameters extendedOrderParameters, out TradeData tradeData, out TradeDataExt tradeDataExt)
        {
            tradeData = null;
            tradeDataExt = null;
            CheckState();

            if (TradeData != null && ReadyToSetInstrument(TradeData.Account, TradeData.Instrument, TradeData.InstrumentType, TradeData.Amount))
            {
                var orderParameters = extendedOrderParameters.OrderParameters;
                // New orders must arrive with OrderId 0, and a non-zero id throws instead of
                // returning false.
                if (orderParameters.OrderId != 0)
                {
                    throw new ArgumentException("Order ID should be 0", "orderParameters");
                }

                // Changing a copy leaves the shared TradeData as it was, so quote state is not
                // changed by a prepared order.
                tradeData = new TradeData(TradeData);
                UpdateTradeDataForPlaceOrder(orderParameters, extendedOrderParameters.AllocationParameters, tradeData);
                return true;
            }

            return false;
        }
            

        /// <summary>
        /// Unlike CreatePlaceOrderTradeData, this writes the order fields straight into the shared
        /// TradeData and sends ReqPlaceOrder. It goes ahead only after SetOrderInstrument has moved
        /// the state to OrderInstrumentChanged, or when the state is ValidOrderInstrument. Any
        /// other state returns false and sends nothing.
        /// </summary>
        public bool RequestPlaceOrder(OrderParameters orderParameters, AllocationParameters allocationParameters, bool joinRequest, bool tradeTicketRequest)
        {
            CheckState();
            if (orderParameters.OrderId != 0)
            {
                throw new ArgumentException("Order ID should be 0", "orderParameters");
            }

            var instanceState = TradeInstanceState;
            if (instanceState == TradeStates.OrderInstrumentChanged || instanceState == TradeStates.ValidOrderInstrument)
            {
                UpdateTradeDataForPlaceOrder(orderParameters, allocationParameters, TradeData);
                return SendTradeMessage(TradeMsgStates.ReqPlaceOrder, null);
            }
            return false;
        }

        /// <summary>
        /// Checks the state, then passes the call to the base change-order logic.
        /// </summary>
        public bool RequestChangeOrder(string account, OrderParameters orderParameters)
        {
            CheckState();
            return InternalRequestChangeOrder(account, orderParameters);
        }

        public event EventHandler<OrderCanceledEventArgs> OrderCanceled;
        public event EventHandler<RequestCancelOrderRejectedEventArgs> RequestCancelOrderRejected;
        public event EventHandler<OrderPlacedEventArgs> OrderPlaced;
        public event EventHandler<RequestPlaceOrderRejectedEventArgs> RequestPlaceOrderRejected;
        public event EventHandler<RequestChangeOrderRejectedEventArgs> RequestChangeOrderRejected;

/// <summary>
/// Sets the instrument and asks for its quotes. A null instrument or input that fails
/// ReadyToSetInstrument returns false and leaves TradeData as it was. On success, the return value
/// is the result of sending ReqPriceQuotes.
/// </summary>
public bool SetOrderInstrument(string account, Instrument instrument, int contracts, bool marketDepth)
{
    CheckState();
    if (instrument == null || !ReadyToSetInstrument(account, instrument.Symbol, instrument.Type, contracts))
    {
        return false;
    }
    // Reset runs only when the account or instrument differs from the current subscription.
    // Re-selecting the same instrument therefore keeps the existing data and only overwrites the
    // fields below.
    if (!IsSameInstrumentSubscription(TradeData, account, instrument, null, true))
    {
        Reset();
    }

    // The type is forced to FuturesStrategy instead of taken from instrument.Type. That is the
    // same value here, because ReadyToSetInstrument already checked it.
    TradeData.Account = account;
    TradeData.InstrumentType = InstrumentTypes.FuturesStrategy;
    TradeData.Instrument = instrument.Symbol;

    // Defaults for a fresh selection: a market buy with no order id and no allocation key.
    TradeData.PlaceOrderType = OrderType.Market;
    TradeData.Amount = contracts;
    TradeData.OrderId = 0;
    TradeData.BuySell = BuySellType.Buy;
    // NaN marks slippage, strike and the dealer, spot and swap prices as not yet known until
    // quotes arrive.
    TradeData.MaxSlippage = double.NaN;
    TradeData.MaxSlippageValue = double.NaN;
    TradeData.MaxSlippageFormat = DistanceFormat.AbsolutePips;
    TradeData.Strike = double.NaN;
    TradeData.AllocationKeyId = 0;
    TradeData.PositionBuildUp = false;
    // This state is one of the two that RequestPlaceOrder accepts, so an order can be placed
    // straight after selection.
    TradeInstanceState = TradeStates.OrderInstrumentChanged;
    TradeData.DealerBid = TradeData.DealerAsk = double.NaN;
    TradeData.SpotBid = TradeData.SpotAsk = double.NaN;
    TradeData.SwapBid = TradeData.SwapAsk = double.NaN;
    TradeData.MarketDepthState = marketDepth ? MarketDepthStates.Supported : MarketDepthStates.Unsupported;
    // With InitialData set, OnOrderPriceUpdate raises InitialOrderPriceUpdate instead of the plain
    // price event.
    InitialData = true;

    return SendTradeMessage(TradeMsgStates.ReqPriceQuotes, null);
}

        public event EventHandler<FuturesStrategiesInitialOrderPriceUpdateEventArgs> InitialOrderPriceUpdate;
        public event EventHandler<FuturesStrategiesOrderPriceUpdateEventArgs> OrderPriceUpdate;
        public event EventHandler<FuturesStrategiesMarketDepthPriceUpdateEventArgs> MarketDepthPriceUpdate;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a null call. MaxInMarket, MaxFromMarket and DataProvider come
        /// from the base and are added to the event here.
        /// </summary>
        private void RaiseInitialOrderPriceUpdate(double bid, double ask, int bidSize, int askSize, double commissionIfFilled, string currency, DateTime expiryDate,
            DateTime noticeDate, double priceToContractFactor, double initialMargin, double maintenanceMargin, double tickSize, bool marketDepthSupported, bool pitTrade,
            bool delayedPrices, PriceType priceTypeBid, PriceType priceTypeAsk, int displayExchangeId)
        {
            EventHandler<FuturesStrategiesInitialOrderPriceUpdateEventArgs> handler = InitialOrderPriceUpdate;
            if (handler != null)
            {
                RaiseConnectionEvent(handler, new FuturesStrategiesInitialOrderPriceUpdateEventArgs(
                    bid, ask, bidSize, askSize, commissionIfFilled, currency, expiryDate, noticeDate, priceToContractFactor, initialMargin, maintenanceMargin, tickSize,
                    marketDepthSupported, pitTrade, delayedPrices, MaxInMarket, MaxFromMarket, new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId)), "FuturesStrategiesTrade.InitialPriceUpdate");
            }
        }

        private void RaiseOrderPriceUpdate(double bid, double ask, int bidSize, int askSize, PriceType priceTypeBid, PriceType priceTypeAsk, int displayExchangeId)
        {
            EventHandler<FuturesStrategiesOrderPriceUpdateEventArgs> handler = OrderPriceUpdate;
            if (handler != null)
            {
                RaiseConnectionEvent(handler, new FuturesStrategiesOrderPriceUpdateEventArgs(bid, ask, bidSize, askSize, new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId)), "FuturesStrategiesTrade.PriceUpdate");
            }
        }

        /// <summary>
        /// Raises the depth event whenever it has subscribers. It then raises OrderPriceUpdate with
        /// the top of book only when priceUpdate is true, which OnMarketDepthUpdate sets only when
        /// both sides of the book have entries.
        /// </summary>
        private void RaisePriceUpdateMarketDepth(MarketDepthInfo marketDepthInfo, bool priceUpdate, double bid, double ask, int bidSize, int askSize, PriceType priceTypeBid, PriceType priceTypeAsk, int displayExchangeId)
        {
            EventHandler<FuturesStrategiesMarketDepthPriceUpdateEventArgs> handler = MarketDepthPriceUpdate;
            if (handler != null)
            {
                RaiseConnectionEvent(handler, new FuturesStrategiesMarketDepthPriceUpdateEventArgs(marketDepthInfo, 
                    new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId)), "FuturesStrategiesTrade.MarketDepthPriceUpdate");
            }
            EventHandler<FuturesStrategiesOrderPriceUpdateEventArgs> handler2 = OrderPriceUpdate;
            if (handler2 != null && priceUpdate)
            {
                RaiseConnectionEvent(handler2, new FuturesStrategiesOrderPriceUpdateEventArgs(bid, ask, bidSize, askSize,
                    new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId)), "FuturesStrategiesTrade.PriceUpdate");
            }
        }

        /// <summary>
        /// The connection is told about the completed action before OrderPlaced is raised, and this
        /// happens even when no handler is attached.
        /// </summary>
        private void RaiseOrderPlaced(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters)
        {
            var eventArgs = new OrderPlacedEventArgs(account, new Instrument(instrumentSymbol, instrumentType, false), orderParameters, null);
            Connection.OnTradeActionCompleted(eventArgs);
            RaiseConnectionEvent(OrderPlaced, eventArgs, "FuturesStrategiesTrade.OrderPlaced");
        }

        private void RaiseRequestPlaceOrderRejected(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters, RejectReason reason)
        {
            EventHandler<RequestPlaceOrderRejectedEventArgs> handler = RequestPlaceOrderRejected;
            if (handler != null)
            {
                RaiseConnectionEvent(handler, new RequestPlaceOrderRejectedEventArgs(account, new Instrument(instrumentSymbol, instrumentType, false), orderParameters, reason, null), "FuturesStrategiesTrade.RequestPlaceOrderRejected");
            }
        }

        private void RaiseOrderCanceled(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters)
        {
            EventHandler<OrderCanceledEventArgs> handler = OrderCanceled;
            if (handler != null)
            {
                RaiseConnectionEvent(handler, new OrderCanceledEventArgs(account, new Instrument(instrumentSymbol, instrumentType, false), orderParameters, null), "FuturesStrategiesTrade.OrderCanceled");
            }
        }

        private void RaiseRequestCancelOrderRejected(string account, int orderId, RejectReason reason)
        {
            EventHandler<RequestCancelOrderRejectedEventArgs> handler = RequestCancelOrderRejected;
            if (handler != null)
            {
                RaiseConnectionEvent(handler, new RequestCancelOrderRejectedEventArgs(account, orderId, reason), "FuturesStrategiesTrade.RequestCancelOrderRejected");
            }
        }

        private void RaiseRequestChangeOrderRejected(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters, RejectReason reason)
        {
            EventHandler<RequestChangeOrderRejectedEventArgs> handler = RequestChangeOrderRejected;
            if (handler != null)
            {
                // The Instrument here is built with true as its third argument, while the other
                // events in this class pass false.
                RaiseConnectionEvent(handler, new RequestChangeOrderRejectedEventArgs(account, new Instrument(instrumentSymbol, instrumentType, true), orderParameters, reason, null), "FuturesStrategiesTrade.RequestChangeOrderRejected");
            }
        }

        /// <summary>
        /// For this type, plain price updates and quote timeouts raise no event; prices reach
        /// clients through OnOrderPriceUpdate and OnMarketDepthUpdate.
        /// </summary>
        protected override void OnPriceUpdate(bool tradeable)
        {
        }

        protected override void OnQuoteTimeout()
        {
        }

        /// <summary>
        /// Sends TradeData prices to subscribers. Bid and ask sizes are always 0 here, because
        /// sizes come only from the depth book. On the initial path, the notice date is built from
        /// TradeData.Strike with DateTimeHelper.FromOADate, and the tick size argument is
        /// TradeData.SpotDate as an OLE Automation date number.
        /// </summary>
        protected override void OnOrderPriceUpdate()
        {
            if (InitialData)
            {
                // A bitwise AND with the DelayedPrices flag: any non-zero result means the
                // instrument's prices are delayed.
                _delayedPrices = (TradeData.InstrSpecFlags & (int)InstrSpecificationFlags.DelayedPrices) != 0;
                _initialRejectReason = TradeData.ErrorCode;
                RaiseInitialOrderPriceUpdate(TradeData.DealerBid, TradeData.DealerAsk, 0, 0, TradeData.CommissionIfFilled, TradeData.PriceCurrency, TradeData.ExpiryDate,
                    DateTimeHelper.FromOADate(TradeData.Strike), TradeData.MarketPriceToContractPrice, InitialMargin, MaintenanceMargin, TradeData.SpotDate.ToOADate(), 
                    TradeData.HasMarketDepthAccess(), (TradeData.InstrSpecFlags & (int)InstrSpecificationFlags.PitTrade) != 0, _delayedPrices, TradeData.PriceTypeBid, TradeData.PriceTypeAsk, TradeData.DisplayExchangeId);
            }
            else
            {
                RaiseOrderPriceUpdate(TradeData.DealerBid, TradeData.DealerAsk, 0, 0, TradeData.PriceTypeBid, TradeData.PriceTypeAsk, TradeData.DisplayExchangeId);
            }
        }

        /// <summary>
        /// Takes the best bid and ask from the depth book, stores them in TradeData, appends the
        /// depth and price-type fields to updates, then raises the events. For example, with
        /// NoOfBids 3 and NoOfOffers 0, bid and ask stay 0.0, both are written to TradeData, and
        /// only the depth event is raised.
        /// </summary>
        protected override void OnMarketDepthUpdate(MarketDepthData marketDepthData, bool tradeable, ICollection<FeedData> updates)
        {
            var marketDepthBook = marketDepthData.MarketDepthBook;
            var noOfBids = marketDepthBook.NoOfBids;
            var noOfAsks = marketDepthBook.NoOfOffers;
            var priceUpdate = false;
            var bid = 0.0;
            var ask = 0.0;
            var bidSize = 0;
            var askSize = 0;
            // The top of book counts only when both sides have entries; otherwise the zeros above
            // replace the previous dealer prices.
            if (noOfBids > 0 && noOfAsks > 0)
            {
                priceUpdate = true;
                // Each array length is checked on its own, so an empty array gives 0 even when the
                // count fields are positive.
                bid = marketDepthBook.BidsArray.Length > 0 ? marketDepthBook.BidsArray[0] : 0.0;
                ask = marketDepthBook.AsksArray.Length > 0 ? marketDepthBook.AsksArray[0] : 0.0;
                bidSize = marketDepthBook.BidSizesArray.Length > 0 ? marketDepthBook.BidSizesArray[0] : 0;
                askSize = marketDepthBook.AskSizesArray.Length > 0 ? marketDepthBook.AskSizesArray[0] : 0;
            }
            TradeData.DealerBid = bid;
            TradeData.DealerAsk = ask;
            var priceTypeBid = marketDepthData.PriceTypeBid;
            var priceTypeAsk = marketDepthData.PriceTypeAsk;
            TradeData.PriceTypeBid = priceTypeBid;
            TradeData.PriceTypeAsk = priceTypeAsk;

            var marketDepthInfo = MarketDepthHelper.GetMarketDepthInfo(marketDepthBook);
            var fieldUpdates = MarketDepthHelper.GetMarketDepthFieldUpdates(marketDepthInfo, marketDepthBook.UsingOrders);
            // The caller gets the depth field changes and the two price types in the collection it
            // passed in.
            updates.AddRange(fieldUpdates);
            updates.Add(new FeedData(TradeFeedField.BidPriceType, (byte)TradeData.PriceTypeBid));
            updates.Add(new FeedData(TradeFeedField.AskPriceType, (byte)TradeData.PriceTypeAsk));
            RaisePriceUpdateMarketDepth(marketDepthInfo, priceUpdate, bid, ask, bidSize, askSize, priceTypeBid, priceTypeAsk, TradeData.DisplayExchangeId);
        }

        /// <summary>
        /// Trade executions and quote cancels raise no event for this type.
        /// </summary>
        protected override void OnTradeExecuted(TradeData msgTradeData)
        {
        }

        /// <summary>
        /// The order parameters are rebuilt from the incoming message by the base, not taken from
        /// the request sent earlier.
        /// </summary>
        protected override void OnOrderPlaced(TradeData msgTradeData)
        {
            RaiseOrderPlaced(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters(msgTradeData));
        }

        protected override void OnOrderCanceled(TradeData msgTradeData)
        {
            RaiseOrderCanceled(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters(msgTradeData));
        }

        /// <summary>
        /// Only rejections of place, change and cancel requests are raised; any other trade state
        /// is ignored.
        /// </summary>
        protected override void OnRequestRejected(TradeData msgTradeData)
        {
            switch (msgTradeData.TradeState)
            {
                case TradeMsgStates.RejectPlaceOrder:
                    RaiseRequestPlaceOrderRejected(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters(msgTradeData), msgTradeData.ErrorCode);
                    break;
                case TradeMsgStates.RejectChangeOrder:
                    RaiseRequestChangeOrderRejected(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters(msgTradeData), msgTradeData.ErrorCode);
                    break;
                case TradeMsgStates.RejectCancelOrder:
                    // A rejected cancel reports only the account and order id, without instrument
                    // or order parameters.
                    RaiseRequestCancelOrderRejected(msgTradeData.Account, msgTradeData.OrderId, msgTradeData.ErrorCode);
                    break;
            }
        }

        protected override void OnQuoteCancel(RejectReason reason)
        {
        }

        /// <summary>
        /// Returns false for every message, so this type adds no handling of trade support
        /// messages.
        /// </summary>
        protected override bool OnTradeSupportMessage(MitsMessage message)
        {
            return false;
        }

        /// <summary>
        /// Clears only the two fields of this class; the base keeps its own reset logic.
        /// </summary>
        protected override void DoResetInstrumentInfo()
        {
            _initialRejectReason = RejectReason.None;
            _delayedPrices = false;
        }

        /// <summary>
        /// An account or symbol that is null or empty fails, and so does any instrument type other
        /// than FuturesStrategy. The contract count must be a finite value that is not negative: 0
        /// passes, while -1, NaN and infinity fail. The parameter is a double, so callers can pass
        /// int counts and TradeData amounts alike.
        /// </summary>
        private bool ReadyToSetInstrument(string account, string symbol, InstrumentTypes type, double contracts)
        {
            if (String.IsNullOrEmpty(account))
            {
                return false;
            }
            if (String.IsNullOrEmpty(symbol))
            {
                return false;
            }
            if (type != InstrumentTypes.FuturesStrategy)
            {
                return false;
            }
            if (contracts < 0.0 || Double.IsNaN(contracts) || Double.IsInfinity(contracts))
            {
                return false;
            }
            return true;
        }
    }
}
