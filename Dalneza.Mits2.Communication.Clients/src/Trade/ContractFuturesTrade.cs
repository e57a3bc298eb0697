/*
 * Runs a futures order ticket over one connection, with a single TradeData object shared by every
 * method. SetOrderInstrument checks the account, symbol, type and contract count, then fills
 * TradeData with defaults. It sets the state to OrderInstrumentChanged and sends a
 * create-single-trade message. In that state or in ValidOrderInstrument, RequestPlaceOrder writes
 * the order into the same TradeData and sends it, while CreatePlaceOrderTradeData prepares a
 * separate TradeData and sends nothing. The overridden On* hooks turn incoming TradeData, market
 * depth books and reject messages into the public events, and the two private fields carry details
 * from the initial price update into later price-type calculations.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal.Extensions;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    internal class ContractFuturesTrade : TradeBase, IContractFuturesTrade
    {
        /// <summary>
        /// Reject reason copied from TradeData.ErrorCode during the initial order price update.
        /// GetPriceType uses it for every later price type until DoResetInstrumentInfo sets it back
        /// to None.
        /// </summary>
        private RejectReason _initialRejectReason;
        /// <summary>
        /// Read only from the DelayedPrices bit of InstrSpecFlags on the initial update. Later
        /// normal updates keep passing the value captured then.
        /// </summary>
        private bool _delayedPrices;

        public int UniqueId { get; set; }

        public ContractFuturesTrade(Dalneza.Mits2.Communication.Clients.Internal.IConnectionInternal connection)
            : base(connection)
        {
            ResetInstrumentInfo();
            this.MarketDepthSupport = true;
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers are cleared only on an explicit dispose that has not already run, which
            // drops this object's references to subscribers. The base Dispose is called in every
            // case.
            if (disposing && IsDisposed == false)
            {
                OrderPlaced = null;
                OrderCanceled = null;
                RequestPlaceOrderRejected = null;
                RequestCancelOrderRejected = null;
                RequestChangeOrderRejected = null;
                InitialOrderPriceUpdate = null;
                OrderPriceUpdate = null;
                MarketDepthPriceUpdate = null;
            }

            base.Dispose(disposing);
        }

        #region old interface methods
        /// <summary>
        /// Older overload. The contract parameters are not read. The amount is cast to int, so 2.9
        /// contracts becomes 2, and market depth is not requested. A null orderParameters returns
        /// false after CheckState has run.
        /// </summary>
        public bool SetOrderInstrument(string account, Instrument instrument, ContractParameters contractParameters,
            OrderParameters orderParameters)
        {
            CheckState();

            if (orderParameters == null)
                return false;

            return SetOrderInstrument(account, instrument, (int)orderParameters.Amount, false,
                orderParameters.AlgorithmicOrderStrategyId);
        }

        public bool RequestCancelOrder(string account, int orderId, bool keepOtherRelatedOrder)
        {
            CheckState();

            return InternalRequestCancelOrder(account, orderId, keepOtherRelatedOrder);
        }
        #endregion

        #region IContractFuturesTrade Members

        /// <summary>
        /// Builds place-order data from the current ticket without sending anything. Both outputs
        /// stay null when the method returns false. The OrderId check comes after the readiness
        /// test, so a ticket that is not ready returns false before a non-zero id can throw.
        /// </summary>
        public bool CreatePlaceOrderTradeData(ExtendedOrderParameters extendedOrderParameters,
            out TradeData tradeData, out TradeDataExt tradeDataExt)
        {
            tradeData = null;
            tradeDataExt = null;
            CheckState();

            // Rechecks the values already stored on the ticket. If SetOrderInstrument never
            // succeeded, the empty account or symbol makes this return false.
            if (TradeData == null || !ReadyToSetInstrument(TradeData.Account, TradeData.Instrument, TradeData.InstrumentType,
                    TradeData.Amount))
                return false;

            var orderParameters = extendedOrderParameters.OrderParameters;
            var orderType = orderParameters.OrderType;
            if (orderParameters.OrderId != 0)
                throw new ArgumentException("Order ID should be 0", nameof(orderParameters));

            // The order updates below go to this new object built from the current TradeData, not
            // to the ticket's own TradeData.
            tradeData = new TradeData(TradeData);

            UpdateTradeDataForPlaceOrder(orderParameters, extendedOrderParameters.AllocationParameters, tradeData);

            UpdateTradeDataWithAlgorithmicOrderData(orderParameters, orderType, tradeData, out tradeDataExt);

            return true;
        }

        /// <summary>
        /// Unlike CreatePlaceOrderTradeData, this writes the order into the ticket's own TradeData
        /// and sends it. A non-zero OrderId throws even when the state would otherwise reject the
        /// request.
        /// </summary>
        public bool RequestPlaceOrder(OrderParameters orderParameters, AllocationParameters allocationParameters,
            bool joinRequest, bool tradeTicketRequest)
        {
            CheckState();

            if (orderParameters.OrderId != 0)
                throw new ArgumentException("Order ID should be 0", nameof(orderParameters));

            var currentState = TradeInstanceState;
            // Placing is accepted only after an instrument has been set or confirmed. In any other
            // state the method returns false without changing TradeData.
            if (currentState == TradeStates.OrderInstrumentChanged || currentState == TradeStates.ValidOrderInstrument)
            {
                var orderType = orderParameters.OrderType;
                UpdateTradeDataForPlaceOrder(orderParameters, allocationParameters, TradeData);
                TradeDataExt tradeDataExt;
                UpdateTradeDataWithAlgorithmicOrderData(orderParameters, orderType, TradeData, out tradeDataExt);
                // The extended data produced by the algorithmic update travels with the
                // place-order message. The send result becomes the return value.
                return SendTradeMessage(TradeMsgStates.MsgPlaceOrderRequest, tradeDataExt);
            }

            return false;
        }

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

        #endregion

        #region IContractFuturesTrade new Members

        /// <summary>
        /// Returns false without touching any state when the instrument is null or
        /// ReadyToSetInstrument rejects it. For example, a non-futures type or a negative contract
        /// count fails here.
        /// </summary>
        public bool SetOrderInstrument(string account, Instrument instrument,
            int contracts, bool marketDepth, int algorithmicOrderStrategyId = 0)
        {
            CheckState();
            if (instrument == null || !ReadyToSetInstrument(account, instrument.Symbol, instrument.Type, contracts))
                return false;

            // Reset runs only when the requested subscription differs from the current one.
            // Setting the same account and instrument again keeps the existing ticket state.
            if (!IsSameInstrumentSubscription(TradeData, account, instrument, null,
                    true))

                Reset();

            // Fields are initialised for a fresh market order with no order id and no side.
            // Slippage is NaN, and strike and allocation are cleared. Strike is later read back as
            // the notice date in OnOrderPriceUpdate.
            TradeData.Account = account;
            TradeData.InstrumentType = InstrumentTypes.Futures;
            TradeData.Instrument = instrument.Symbol;
            TradeData.PlaceOrderType = OrderType.Market;
            TradeData.Amount = contracts;
            TradeData.OrderId = 0;
            TradeData.BuySell = BuySellType.NotApplicable; // So we will see buy/sell markers
            TradeData.MaxSlippage = Double.NaN;
            TradeData.MaxSlippageValue = Double.NaN;
            TradeData.MaxSlippageFormat = DistanceFormat.Pips;
            TradeData.Strike = -1;
            TradeData.AllocationKeyId = 0;
            TradeData.PositionBuildUp = false;

            // The state is changed before the message is sent, so RequestPlaceOrder accepts a
            // place request straight after this call.
            TradeInstanceState = TradeStates.OrderInstrumentChanged;
            // Dealer, spot and swap prices start at -1 until the first price data overwrites them.
            TradeData.DealerBid = TradeData.DealerAsk = -1;
            TradeData.SpotBid = TradeData.SpotAsk = -1;
            TradeData.SwapBid = TradeData.SwapAsk = -1;

            TradeData.MarketDepthState = marketDepth ? MarketDepthStates.Requested : MarketDepthStates.NotRequested;
            TradeData.AlgoStrategyId = algorithmicOrderStrategyId;

            // Sends the next OnOrderPriceUpdate down its initial branch, which raises
            // InitialOrderPriceUpdate with contract details instead of a plain price update.
            InitialData = true;

            return SendTradeMessage(TradeMsgStates.MsgCreateSingleTrade, null);
        }


        public event EventHandler<ContractFuturesInitialOrderPriceUpdateEventArgs> InitialOrderPriceUpdate;
        public event EventHandler<ContractFuturesOrderPriceUpdateEventArgs> OrderPriceUpdate;
        public event EventHandler<ContractFuturesMarketDepthPriceUpdateEventArgs> MarketDepthPriceUpdate;

        #endregion IContractFuturesTrade new Members

        #region Raise events
        /// <summary>
        /// Adds MaxInMarket and MaxFromMarket from the base class to the passed values. It wraps
        /// both price types, DataProvider and the exchange id into a PriceInfo.
        /// </summary>
        private void RaiseInitialOrderPriceUpdate(double bid, double ask, int bidSize, int askSize,
            double commissionIfFilled, string currency, DateTime expiryDate, DateTime noticeDate,
            double priceToContractFactor, double initialMargin, double maintenanceMargin, double tickSize, bool marketDepthSupported, bool pitTrade, bool delayedPrices,
            PriceType priceTypeBid, PriceType priceTypeAsk, int displayExchangeId)
        {
            // The handler is read once into a local, so the null check and the raise use the same
            // delegate even if a subscriber detaches in between.
            var l = InitialOrderPriceUpdate;
            if (l != null)
                RaiseConnectionEvent(l, new ContractFuturesInitialOrderPriceUpdateEventArgs(bid, ask, bidSize, askSize,
                        commissionIfFilled, currency, expiryDate, noticeDate,
                        priceToContractFactor,
                        initialMargin, maintenanceMargin, tickSize, marketDepthSupported, pitTrade, delayedPrices, MaxInMarket, MaxFromMarket,
                        new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId)),
                    "ContractFuturesTrade.InitialPriceUpdate");
        }

        private void RaiseOrderPriceUpdate(double bid, double ask, int bidSize, int askSize, bool delayedPrices, PriceType priceTypeBid, PriceType priceTypeAsk, int displayExchangeId)
        {
            var l = OrderPriceUpdate;
            if (l != null)
                RaiseConnectionEvent(l,
                    new ContractFuturesOrderPriceUpdateEventArgs(bid, ask, bidSize, askSize, new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId)),
                    "ContractFuturesTrade.PriceUpdate");
        }

        /// <summary>
        /// The market depth event is raised first. OrderPriceUpdate follows only when priceUpdate
        /// is true, meaning the book had at least one bid or offer level.
        /// </summary>
        private void RaisePriceUpdateMarketDepth(MarketDepthInfo marketDepthInfo, bool priceUpdate, double bid,
            double ask,
            int bidSize,
            int askSize, PriceType priceTypeBid, PriceType priceTypeAsk, int displayExchangeId)
        {
            var mdpuHandler = MarketDepthPriceUpdate;
            if (mdpuHandler != null)
                RaiseConnectionEvent(mdpuHandler,
                    new ContractFuturesMarketDepthPriceUpdateEventArgs(marketDepthInfo, new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId)),
                    "ContractFuturesTrade.MarketDepthPriceUpdate");
            var opuHandler = OrderPriceUpdate;
            if (opuHandler != null && priceUpdate)
                RaiseConnectionEvent(opuHandler,
                    new ContractFuturesOrderPriceUpdateEventArgs(bid, ask, bidSize, askSize, new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId)),
                    "ContractFuturesTrade.PriceUpdate");
        }

        /// <summary>
        /// The connection is told the action completed before the OrderPlaced event is raised. This
        /// happens whether or not anyone subscribes, unlike the other raise methods.
        /// </summary>
        private void RaiseOrderPlaced(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters)
        {
            var args = new OrderPlacedEventArgs(account, new Instrument(instrumentSymbol, instrumentType), orderParameters, null);
            Connection.OnTradeActionCompleted(args);
            RaiseConnectionEvent(OrderPlaced, args, "ContractFuturesTrade.OrderPlaced");
        }

        private void RaiseRequestPlaceOrderRejected(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters, RejectReason reason)
        {
            var l = RequestPlaceOrderRejected;
            if (l != null)
                RaiseConnectionEvent(l,
                    new RequestPlaceOrderRejectedEventArgs(account, new Instrument(instrumentSymbol, instrumentType), orderParameters, reason, null),
                    "ContractFuturesTrade.RequestPlaceOrderRejected");
        }

        private void RaiseOrderCanceled(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters)
        {
            var eh = OrderCanceled;
            if (eh != null)
                RaiseConnectionEvent(eh, new OrderCanceledEventArgs(account, new Instrument(instrumentSymbol, instrumentType), orderParameters, null),
                    "ContractFuturesTrade.OrderCanceled");
        }

        private void RaiseRequestCancelOrderRejected(string account, int orderId, RejectReason reason)
        {
            var eh = RequestCancelOrderRejected;
            if (eh != null)
                RaiseConnectionEvent(eh, new RequestCancelOrderRejectedEventArgs(account, orderId, reason),
                    "ContractFuturesTrade.RequestCancelOrderRejected");
        }

        private void RaiseRequestChangeOrderRejected(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters, RejectReason reason)
        {
            var eh = RequestChangeOrderRejected;
            if (eh != null)
                RaiseConnectionEvent(eh, new RequestChangeOrderRejectedEventArgs(account, new Instrument(instrumentSymbol, instrumentType, true),
                    orderParameters, reason, null), "ContractFuturesTrade.RequestChangeOrderRejected");
        }
        #endregion // Raise Interface events

        #region Modified price/quote events

        /// <summary>
        /// validForTrade is not consulted. The type comes from the stored dealer prices, which may
        /// be signed, plus the delayed flag and the reject reason captured on the initial update.
        /// </summary>
        protected override PriceType GetPriceType(TradeData tradeData, bool validForTrade)
        {
            var priceType = PriceTypeHelper.CreatePriceType(tradeData.DealerBid, tradeData.DealerAsk, false, _delayedPrices, _initialRejectReason);
            return priceType;
        }

        /// <summary>
        /// Left empty, so these base notifications raise nothing from this class.
        /// </summary>
        protected override void OnPriceUpdate(bool tradeable)
        {
        }

        protected override void OnQuoteTimeout()
        {
        }

        /// <summary>
        /// Turns the current TradeData into either the initial update or a normal price update,
        /// depending on InitialData.
        /// </summary>
        protected override void OnOrderPriceUpdate()
        {
            double dealerBid = TradeData.DealerBid;
            double dealerAsk = TradeData.DealerAsk;

            if (InitialData)
            {
                // A non-zero result of the mask means the DelayedPrices bit is set. For example,
                // flags that include that bit give true and all other flags give false.
                _delayedPrices = (TradeData.InstrSpecFlags & (int)InstrSpecificationFlags.DelayedPrices) != 0;
                _initialRejectReason = TradeData.ErrorCode;
                var msgPriceTypeBid = TradeData.PriceTypeBid;
                var msgPriceTypeAsk = TradeData.PriceTypeAsk;
                var priceTypeFromFeds = GetPriceType(TradeData, false);
                // The message's price type for each side is checked against the type derived from
                // dealer prices. The label string names this call site.
                msgPriceTypeBid = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(msgPriceTypeBid, priceTypeFromFeds, "ContractFuturesTrade.OnOrderPriceUpdate - Initial Bid", TradeData);
                msgPriceTypeAsk = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(msgPriceTypeAsk, priceTypeFromFeds, "ContractFuturesTrade.OnOrderPriceUpdate - Initial Ask", TradeData);

                // Magnitudes are reported because a stored dealer price can carry a sign, so
                // -101.5 is reported as 101.5.
                var bid = Math.Abs(dealerBid);
                var ask = Math.Abs(dealerAsk);
                // Sizes are reported as zero in both branches. Real sizes reach subscribers only
                // through the market depth path.
                var bidSize = 0;
                var askSize = 0;
                var commissionIfFilled = TradeData.CommissionIfFilled;
                var currency = TradeData.PriceCurrency;
                var expiryDate = TradeData.ExpiryDate;
                // The notice date is carried in the Strike field as an OLE Automation date number.
                var noticeDate = DateTimeHelper.FromOADate(TradeData.Strike); // NoticeDate
                var priceToContractFactor = TradeData.MarketPriceToContractPrice;
                var initialMargin = InitialMargin;
                var maintenanceMargin = MaintenanceMargin;
                // The tick size is carried in the SpotDate field and turned back into a double
                // with ToOADate.
                var tickSize = TradeData.SpotDate.ToOADate();

                RaiseInitialOrderPriceUpdate(bid, ask, bidSize, askSize,
                    commissionIfFilled, currency, expiryDate, noticeDate,
                    priceToContractFactor, initialMargin, maintenanceMargin,
                    tickSize, TradeData.HasMarketDepthAccess(),
                    (TradeData.InstrSpecFlags & (int)InstrSpecificationFlags.PitTrade) != 0,
                    _delayedPrices, msgPriceTypeBid, msgPriceTypeAsk, TradeData.DisplayExchangeId);
            }
            else
            {
                var msgPriceTypeBid = TradeData.PriceTypeBid;
                var msgPriceTypeAsk = TradeData.PriceTypeAsk;
                var priceTypeFromFeds = GetPriceType(TradeData, false);
                msgPriceTypeBid = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(msgPriceTypeBid, priceTypeFromFeds, "ContractFuturesTrade.OnOrderPriceUpdate - normal update Bid", TradeData);
                msgPriceTypeAsk = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(msgPriceTypeAsk, priceTypeFromFeds, "ContractFuturesTrade.OnOrderPriceUpdate - normal update Ask", TradeData);

                // Normal updates pass the same absolute dealer prices and zero sizes, together
                // with the delayed flag captured on the initial update.
                RaiseOrderPriceUpdate(Math.Abs(dealerBid), Math.Abs(dealerAsk), 0, 0, _delayedPrices, msgPriceTypeBid, msgPriceTypeAsk, TradeData.DisplayExchangeId);
            }
        }

        /// <summary>
        /// Takes the top of the depth book as bid and ask and updates TradeData and its price
        /// types. It appends field updates to the caller's collection, then raises the events.
        /// </summary>
        protected override void OnMarketDepthUpdate(MarketDepthData marketDepthData, bool tradeable, ICollection<FeedData> updates)
        {
            MarketDepthBook marketDepthBook = marketDepthData.MarketDepthBook;

            int numOfBids = marketDepthBook.NoOfBids;
            int numOfOffers = marketDepthBook.NoOfOffers;
            // A price counts as old when either side has no levels or either top size is zero or
            // less. For example, 3 bids and 2 offers with AskSizesArray[0] = 0 make oldPrice true.
            bool oldPrice = numOfBids <= 0 || numOfOffers <= 0 ||
                            marketDepthBook.BidSizesArray.Length == 0 || marketDepthBook.BidSizesArray[0] <= 0 ||
                            marketDepthBook.AskSizesArray.Length == 0 || marketDepthBook.AskSizesArray[0] <= 0;
            // Becomes true when either side has levels. It decides whether OrderPriceUpdate is
            // raised along with the depth event.
            bool price = false;
            double bid;
            double ask;
            int bidSize = 0;
            int askSize = 0;

            if (numOfBids > 0)
            {
                price = true;
                // The array-length guards give 0 when NoOfBids is positive but the arrays are
                // empty, so indexing [0] cannot throw.
                bid = marketDepthBook.BidsArray.Length == 0 ? 0 : marketDepthBook.BidsArray[0];
                bidSize = marketDepthBook.BidSizesArray.Length == 0 ? 0 : marketDepthBook.BidSizesArray[0];
                // The stored DealerBid goes through NegateOldPrice using oldPrice. The local bid
                // keeps the raw top-of-book value for the event.
                TradeData.DealerBid = NegateOldPrice(bid, oldPrice);
            }
            else
            {
                // A side with no levels falls back to the stored DealerBid, passed on with
                // whatever sign it holds.
                bid = TradeData.DealerBid;
            }
            if (numOfOffers > 0)
            {
                price = true;
                ask = marketDepthBook.AsksArray.Length == 0 ? 0 : marketDepthBook.AsksArray[0];
                askSize = marketDepthBook.AskSizesArray.Length == 0 ? 0 : marketDepthBook.AskSizesArray[0];
                TradeData.DealerAsk = NegateOldPrice(ask, oldPrice);
            }
            else
            {
                ask = TradeData.DealerAsk;
            }

            var priceTypeBidFromMd = marketDepthData.PriceTypeBid;
            var priceTypeAskFromMd = marketDepthData.PriceTypeAsk;
            var priceTypeRejectReason = marketDepthData.ErrorCode;
            // One merged type built from oldPrice and the book's error code is the reference for
            // checking both sides.
            var mergedPriceType = PriceTypeHelper.CreatePriceType(oldPrice, priceTypeRejectReason);
            priceTypeBidFromMd = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(priceTypeBidFromMd, mergedPriceType, "ContractFuturesTrade.OnMarketDepthUpdate Bid", TradeData);
            priceTypeAskFromMd = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(priceTypeAskFromMd, mergedPriceType, "ContractFuturesTrade.OnMarketDepthUpdate Ask", TradeData);
            // Stored so that TradeData carries the checked price types for later use.
            TradeData.PriceTypeBid = priceTypeBidFromMd;
            TradeData.PriceTypeAsk = priceTypeAskFromMd;

            MarketDepthInfo marketDepthInfo = MarketDepthHelper.GetMarketDepthInfo(marketDepthBook);
            IList<FeedData> mdUpdates = MarketDepthHelper.GetMarketDepthFieldUpdates(marketDepthInfo, marketDepthBook.UsingOrders);
            // The collection belongs to the caller. Depth field updates are appended first, then
            // the two price-type fields as bytes.
            updates.AddRange(mdUpdates);

            updates.Add(new FeedData(TradeFeedField.PriceTypeBid, (byte)priceTypeBidFromMd));
            updates.Add(new FeedData(TradeFeedField.PriceTypeAsk, (byte)priceTypeAskFromMd));

            RaisePriceUpdateMarketDepth(marketDepthInfo, price,
                bid, ask,
                bidSize, askSize, priceTypeBidFromMd, priceTypeAskFromMd, TradeData.DisplayExchangeId);
        }

        protected override void OnTradeExecuted(TradeData msgTradeData)
        {
        }

        /// <summary>
        /// GetOrderParameters rebuilds the order details from the incoming message, not from the
        /// ticket's own TradeData.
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
        /// Chooses the reject event by message state. Cancel rejects carry only the account and
        /// order id, and any other state raises nothing.
        /// </summary>
        protected override void OnRequestRejected(TradeData msgTradeData)
        {
            switch (msgTradeData.TradeState)
            {
                case TradeMsgStates.MsgPlaceOrderReject:
                    RaiseRequestPlaceOrderRejected(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument,
                        GetOrderParameters(msgTradeData),
                        msgTradeData.ErrorCode);
                    break;
                case TradeMsgStates.MsgChangeOrderReject:
                    RaiseRequestChangeOrderRejected(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters(msgTradeData),
                        msgTradeData.ErrorCode);
                    break;
                case TradeMsgStates.MsgCancelOrderReject:
                    RaiseRequestCancelOrderRejected(msgTradeData.Account, msgTradeData.OrderId,
                        msgTradeData.ErrorCode);
                    break;
            }
        }

        protected override void OnQuoteCancel(RejectReason reason)
        {
        }

        /// <summary>
        /// Returns false for every support message, reporting it as not handled here.
        /// </summary>
        protected override bool OnTradeSupportMessage(MitsMessage message)
        {
            return false;
        }

        /// <summary>
        /// Clears both values captured from the initial update, so a new instrument starts with no
        /// delayed flag and no reject reason.
        /// </summary>
        protected override void DoResetInstrumentInfo()
        {
            _initialRejectReason = RejectReason.None;
            _delayedPrices = false;
        }
        #endregion // Modified price/quote events

        /// <summary>
        /// Contracts is a double so the stored TradeData.Amount can be checked too. Zero passes,
        /// while -1, NaN and infinity fail, as do an empty account or symbol and any type other
        /// than Futures.
        /// </summary>
        private bool ReadyToSetInstrument(string account, string symbol, InstrumentTypes type, double contracts)
        {
            if (string.IsNullOrEmpty(account))
                return false;

            if (string.IsNullOrEmpty(symbol))
                return false;

            if (type != InstrumentTypes.Futures)
                return false;

            if (contracts < 0 || double.IsNaN(contracts) || double.IsInfinity(contracts))
                return false;
            
            return true;
        }
    }
}
