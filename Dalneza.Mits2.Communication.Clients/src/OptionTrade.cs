/*
 * Drives one option order ticket over a connection. SetOrderInstrument fills the shared TradeData
 * with defaults for a chosen option and sends it; place, change, cancel and exercise requests then
 * act on that state. Incoming server traffic reaches the overridden hooks and TreatMessage, which
 * turn it into the public events. Price updates read dealer prices from TradeData and mark them
 * old or withheld. The _initialData flag ties the first price update after an instrument is set to
 * a one-time snapshot of market limits.
 */
using System;
using Dalneza.Mits2.Communication.Clients.Trade;
using EventHandler = System.EventHandler;

namespace Dalneza.Mits2.Communication.Clients
{
    internal class OptionTrade : TradeBase, IOptionTrade
    {
        /// <summary>
        /// True from an instrument reset or set until the next price update consumes it; only that
        /// update carries InitialOptionPriceFields.
        /// </summary>
        private bool _initialData;

        /// <summary>
        /// Captured on the first price update after a reset; while true, every price type becomes
        /// DataWithheld.
        /// </summary>
        private bool _noDataAccess;

        public int UniqueId { get; set; }

        public OptionTrade(Connection connection) : base(connection)
        {
            ResetInstrumentInfo();
        }

        /// <summary>
        /// Subscribers are detached only on the first disposing call, before the base class
        /// finishes disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                OrderPriceUpdate = null;
                OrderCanceled = null;
                RequestCancelOrderRejected = null;
                OrderPlaced = null;
                RequestPlaceOrderRejected = null;
                RequestChangeOrderRejected = null;
                RequestExerciseRejected = null;
                RequestExerciseAccepted = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// These trade hooks are no-ops for options, and OnTradeSupportMessage returns false for
        /// every message.
        /// </summary>
        protected override void OnPriceUpdate(bool tradeable)
        {
        }

        protected override void OnQuoteTimeout()
        {
        }

        protected override void OnTradeExecuted(TradeData msgTradeData)
        {
        }

        protected override void OnQuoteCancel(RejectReason reason)
        {
        }

        protected override bool OnTradeSupportMessage(MitsMessage message)
        {
            return false;
        }

        protected override void OnMarketDepthUpdate(MarketDepthData marketDepthData, bool tradeable, System.Collections.Generic.ICollection<FeedData> updates)
        {
        }

        /// <summary>
        /// Only place, change and cancel rejections become events; any other state is just logged
        /// at debug level.
        /// </summary>
        protected override void OnRequestRejected(TradeData msgTradeData)
        {
            switch (msgTradeData.TradeState)
            {
                case TradeMsgStates.RequestPlaceOrderRejected:
                    RaiseRequestPlaceOrderRejected(msgTradeData.Account, msgTradeData.InstrumentType,
                        msgTradeData.Instrument, GetOrderParameters(msgTradeData), msgTradeData.ErrorCode);
                    break;
                case TradeMsgStates.RequestChangeOrderRejected:
                    RaiseRequestChangeOrderRejected(msgTradeData.Account, msgTradeData.InstrumentType,
                        msgTradeData.Instrument, GetOrderParameters(msgTradeData), msgTradeData.ErrorCode);
                    break;
                case TradeMsgStates.RequestCancelOrderRejected:
                    RaiseRequestCancelOrderRejected(msgTradeData.Account, msgTradeData.OrderId, msgTradeData.ErrorCode);
                    break;
                default:
                    Log.DebugFormat("Unhandled rejected request in OptionTrade. State={0} TradeData={1}",
                        msgTradeData.TradeState, msgTradeData);
                    break;
            }
        }

        /// <summary>
        /// The base class gets the first chance at each message. Only a message it leaves untreated
        /// and whose type is ExerciseRequest is read here, as an int reject reason: NoError raises
        /// the accepted event, and any other value raises the rejected event carrying that reason.
        /// </summary>
        public override bool TreatMessage(MitsMessage message)
        {
            var retVal = base.TreatMessage(message);
            if (!retVal)
            {
                if (message.Type == MessageTypes.ExerciseRequest)
                {
                    var reject = (RejectReason)message.Body.ReadInt();
                    if (reject == RejectReason.NoError)
                    {
                        RaiseRequestExerciseAccepted();
                    }
                    else
                    {
                        RaiseRequestExerciseRejected(reject);
                    }

                    retVal = true;
                }
            }

            return retVal;
        }

        protected override void OnOrderPlaced(TradeData msgTradeData)
        {
            RaiseOrderPlaced(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters(msgTradeData));
        }

        protected override void OnOrderCanceled(TradeData msgTradeData)
        {
            RaiseOrderCanceled(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters(msgTradeData));
        }

        /// <summary>
        /// On the first update after an instrument change, this records whether the server withheld
        /// data and snapshots MaxInMarket and MaxFromMarket, then clears the flag so later updates
        /// pass null. Exercise cost and commission stay NaN unless both bid and ask price types are
        /// valid.
        /// </summary>
        protected override void OnOrderPriceUpdate()
        {
            double bid, ask;
            InitialOptionPriceFields initialFields = null;
            if (_initialData)
            {
                _noDataAccess = (TradeData.ErrorCode == RejectReason.DataWithheld);
                initialFields = new InitialOptionPriceFields(MaxInMarket, MaxFromMarket);
                _initialData = false;
            }

            double estimatedCostToExercise = double.NaN;
            double commissionIfFilled = double.NaN;
            if (TradeData.PriceTypeAsk != PriceType.NotValid && TradeData.PriceTypeBid != PriceType.NotValid)
            {
                estimatedCostToExercise = TradeData.EstimatedCostToExercise;
                commissionIfFilled = TradeData.CommissionIfFilled;
            }

            var oldData = CheckUpdateOldPrices(TradeData, out bid, out ask, out var boxedPrice);

            RaiseOrderPriceUpdate(bid, ask, boxedPrice, oldData, initialFields, estimatedCostToExercise,
                commissionIfFilled, TradeData.DisplayExchangeId);
        }

        protected override void DoResetInstrumentInfo()
        {
            _initialData = true;
            _noDataAccess = false;
        }

        public event EventHandler<OptionPriceUpdateEventArgs> OrderPriceUpdate;

        public event EventHandler<OrderCanceledEventArgs> OrderCanceled;

        public event EventHandler<RequestCancelOrderRejectedEventArgs> RequestCancelOrderRejected;

        public event EventHandler<OrderPlacedEventArgs> OrderPlaced;

        public event EventHandler<RequestPlaceOrderRejectedEventArgs> RequestPlaceOrderRejected;

        public event EventHandler<RequestChangeOrderRejectedEventArgs> RequestChangeOrderRejected;

        public event EventHandler<RequestExerciseRejectedEventArgs> RequestExerciseRejected;

        public event EventHandler<EventArgs> RequestExerciseAccepted;

        /// <summary>
        /// Returns false for null order parameters. The amount is cast to int, which truncates, so
        /// 2.9 contracts becomes 2.
        /// </summary>
        public bool SetOrderInstrument(string account, Instrument instrument, ContractParameters contractParameters,
            OrderParameters orderParameters)
        {
            CheckState();
            if (orderParameters == null)
            {
                return false;
            }

            return SetOrderInstrument(account, instrument, (int)orderParameters.Amount);
        }

        /// <summary>
        /// Instrument info is reset only when the symbol or type differs from the current
        /// TradeData. The fields are then reset to a market buy-to-open order with no order ID.
        /// Strike and every bid and ask pair are set to -1, which CheckUpdateOldPrices treats as
        /// old data. The state becomes OrderInstrumentChanged before the message is sent.
        /// </summary>
        public bool SetOrderInstrument(string account, Instrument instrument, int amount)
        {
            CheckState();
            if (instrument == null || !ReadyToSetInstrument(account, instrument.Symbol, instrument.Type, amount))
            {
                return false;
            }

            if (instrument.Symbol != TradeData.Instrument || instrument.Type != TradeData.InstrumentType)
            {
                ResetInstrumentInfo();
            }

            TradeData.Account = account;
            TradeData.InstrumentType = instrument.Type;
            TradeData.Instrument = instrument.Symbol;
            TradeData.PlaceOrderType = OrderType.Market;
            TradeData.Amount = amount;
            TradeData.OrderId = 0;
            TradeData.BuySell = BuySellType.Buy;
            TradeData.MaxSlippage = double.NaN;
            TradeData.MaxSlippageValue = double.NaN;
            TradeData.MaxSlippageFormat = DistanceFormat.Absolute;
            TradeData.OpenCloseType = OpenCloseType.Open;
            TradeData.Strike = -1;
            TradeData.AllocationKeyId = 0;
            TradeData.PositionBuildUp = false;

            TradeInstanceState = TradeStates.OrderInstrumentChanged;
            TradeData.DealerBid = TradeData.DealerAsk = -1;
            TradeData.SpotBid = TradeData.SpotAsk = -1;
            TradeData.SwapBid = TradeData.SwapAsk = -1;
            TradeData.BoxedPrice = double.NaN;
            TradeData.MarketDepthState = MarketDepthStates.None;

            _initialData = true;
            return SendTradeMessage(TradeMsgStates.SetOrderInstrument, null);
        }

        public bool RequestCancelOrder(string account, int orderId, bool keepOtherRelatedOrder)
        {
            CheckState();
            return InternalRequestCancelOrder(account, orderId, keepOtherRelatedOrder);
        }

        /// <summary>
        /// Bid and ask price types from TradeData are merged with the type from GetPriceType
        /// through PriceTypeHelper. Nothing is built when no handler is attached.
        /// </summary>
        private void RaiseOrderPriceUpdate(double bid, double ask, double boxedPrice, bool oldPrices, InitialOptionPriceFields initialFields,
            double estimatedCostToExercise, double commissionIfFilled, int displayExchangeId)
        {
            var handler = OrderPriceUpdate;
            if (handler != null)
            {
                var bidPriceType = TradeData.PriceTypeBid;
                var askPriceType = TradeData.PriceTypeAsk;
                var newPriceType = GetPriceType(_noDataAccess, oldPrices);
                bidPriceType =
                    PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(bidPriceType, newPriceType, "OptionsTrade.RaiseOrderPriceUpdate Bid", TradeData);
                askPriceType =
                    PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(askPriceType, newPriceType, "OptionsTrade.RaiseOrderPriceUpdate Ask", TradeData);

                RaiseConnectionEvent(OrderPriceUpdate,
                    new OptionPriceUpdateEventArgs(new PriceInfo(bidPriceType, askPriceType, DataProvider, displayExchangeId), bid, ask,
                        boxedPrice, initialFields, estimatedCostToExercise, commissionIfFilled),
                    "OptionTrade.OrderPriceUpdate");
            }
        }

        /// <summary>
        /// The connection is told the trade action completed before the OrderPlaced event is
        /// raised. This method does not check for subscribers.
        /// </summary>
        private void RaiseOrderPlaced(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters)
        {
            var eventArgs = new OrderPlacedEventArgs(account, new Instrument(instrumentSymbol, instrumentType, false), orderParameters, null);
            Connection.OnTradeActionCompleted(eventArgs);

            RaiseConnectionEvent(OrderPlaced, eventArgs, "OptionTrade.OrderPlaced");
        }

        private void RaiseRequestPlaceOrderRejected(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters, RejectReason reason)
        {
            var handler = RequestPlaceOrderRejected;
            if (handler != null)
            {
                RaiseConnectionEvent(handler,
                    new RequestPlaceOrderRejectedEventArgs(account, new Instrument(instrumentSymbol, instrumentType, false), orderParameters,
                        reason, null), "OptionTrade.RequestPlaceOrderRejected");
            }
        }

        private void RaiseOrderCanceled(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters)
        {
            var handler = OrderCanceled;
            if (handler != null)
            {
                RaiseConnectionEvent(handler,
                    new OrderCanceledEventArgs(account, new Instrument(instrumentSymbol, instrumentType, false), orderParameters, null),
                    "OptionTrade.OrderCanceled");
            }
        }

        private void RaiseRequestCancelOrderRejected(string account, int orderId, RejectReason reason)
        {
            var handler = RequestCancelOrderRejected;
            if (handler != null)
            {
                RaiseConnectionEvent(handler, new RequestCancelOrderRejectedEventArgs(account, orderId, reason),
                    "OptionTrade.RequestCancelOrderRejected");
            }
        }

        private void RaiseRequestChangeOrderRejected(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters, RejectReason reason)
        {
            var handler = RequestChangeOrderRejected;
            if (handler != null)
            {
                // Unlike the other event arguments built here, the change-rejection Instrument is
                // constructed with true as its third argument.
                RaiseConnectionEvent(handler,
                    new RequestChangeOrderRejectedEventArgs(account, new Instrument(instrumentSymbol, instrumentType, true),
                        orderParameters, reason, null), "OptionTrade.RequestChangeOrderRejected");
            }
        }

        private void RaiseRequestExerciseRejected(RejectReason reason)
        {
            var handler = RequestExerciseRejected;
            if (handler != null)
            {
                RaiseConnectionEvent(handler, new RequestExerciseRejectedEventArgs(reason),
                    "OptionTrade.RequestExerciseRejected");
            }
        }

        private void RaiseRequestExerciseAccepted()
        {
            var handler = RequestExerciseAccepted;
            if (handler != null)
            {
                RaiseConnectionEvent(handler, EventArgs.Empty, "OptionTrade.RequestExerciseAccepted");
            }
        }

        /// <summary>
        /// Works on a copy of TradeData, so the instance's own order state is left unchanged.
        /// tradeDataExt is always null on return. The readiness check runs before the order ID
        /// check, so an instance that is not ready returns false rather than throwing.
        /// </summary>
        public bool CreatePlaceOrderTradeData(ExtendedOrderParameters extendedOrderParameters, out TradeData tradeData, out TradeDataExt tradeDataExt)
        {
            tradeData = null;
            tradeDataExt = null;
            CheckState();
            if (TradeData == null ||
                !ReadyToSetInstrument(TradeData.Account, TradeData.Instrument, TradeData.InstrumentType, TradeData.Amount))
            {
                return false;
            }
            var parameters = extendedOrderParameters.OrderParameters;
            if (parameters.OrderId != 0)
            {
                throw new ArgumentException("Order ID should be 0", "orderParameters");
            }

            tradeData = new TradeData(TradeData);
            UpdateTradeDataForPlaceOrder(parameters, extendedOrderParameters.AllocationParameters, tradeData);

            return true;
        }

        /// <summary>
        /// Accepted only in the OrderInstrumentChanged or ValidOrderInstrument states; otherwise
        /// returns false without sending. Unlike CreatePlaceOrderTradeData, this writes into the
        /// shared TradeData itself.
        /// </summary>
        public bool RequestPlaceOrder(OrderParameters orderParameters, AllocationParameters allocationParameters, bool joinRequest, bool tradeTicketRequest)
        {
            CheckState();
            if (orderParameters.OrderId != 0)
            {
                throw new ArgumentException("Order ID should be 0", nameof(orderParameters));
            }

            var state = TradeInstanceState;
            if (state == TradeStates.OrderInstrumentChanged || state == TradeStates.ValidOrderInstrument)
            {
                UpdateTradeDataForPlaceOrder(orderParameters, allocationParameters, TradeData);
                return SendTradeMessage(TradeMsgStates.PlaceOrder, null);
            }

            return false;
        }

        public bool RequestChangeOrder(string account, OrderParameters orderParameters)
        {
            CheckState();
            return InternalRequestChangeOrder(account, orderParameters);
        }

        /// <summary>
        /// A negative dealer bid or ask marks the prices as old, and their absolute values are
        /// returned. For example, DealerBid -1.25 and DealerAsk 1.30 give bid 1.25, ask 1.30 and
        /// true. Two non-negative values are passed through with false.
        /// </summary>
        private static bool CheckUpdateOldPrices(TradeData tradeData, out double bid, out double ask, out double boxedPrice)
        {
            boxedPrice = tradeData.BoxedPrice;

            if (tradeData.DealerBid < 0 || tradeData.DealerAsk < 0)
            {
                bid = Math.Abs(tradeData.DealerBid);
                ask = Math.Abs(tradeData.DealerAsk);

                return true;
            }

            bid = tradeData.DealerBid;
            ask = tradeData.DealerAsk;
            return false;
        }

        /// <summary>
        /// Withheld data takes precedence over staleness. If neither applies, prices are
        /// Indicative.
        /// </summary>
        private static PriceType GetPriceType(bool noDataAccess, bool oldData)
        {
            var newPriceType = oldData ? PriceType.Old : PriceType.Indicative;
            if (noDataAccess)
            {
                newPriceType = PriceType.DataWithheld;
            }

            return newPriceType;
        }

        /// <summary>
        /// Requires a non-empty account and symbol and one of the five option instrument types. The
        /// contract count must be finite and not negative, so zero is accepted.
        /// </summary>
        private bool ReadyToSetInstrument(string account, string symbol, InstrumentTypes type, double contracts)
        {
            if (string.IsNullOrEmpty(account))
            {
                return false;
            }

            if (string.IsNullOrEmpty(symbol))
            {
                return false;
            }

            switch (type)
            {
                case InstrumentTypes.OptionCash:
                case InstrumentTypes.OptionFuture:
                case InstrumentTypes.OptionCfd:
                // The options on cash instruments OptionCash stands for (InstrumentTypes.OptionCash combines them).
                case InstrumentTypes.StockOptions:
                case InstrumentTypes.StockIndexOptions:
                    if (contracts < 0 || double.IsNaN(contracts) || double.IsInfinity(contracts))
                    {
                        return false;
                    }

                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Writes a request-type byte, the current account and instrument from TradeData, then the
        /// position ID. The reply is handled in TreatMessage, so SetOrderInstrument should have run
        /// first.
        /// </summary>
        public bool RequestPositionExercise(int exercisePositionId)
        {
            CheckState();
            var memoryStream = new MsgStream();

            // write request type
            memoryStream.WriteByte((byte)ExerciseTypes.ExercisePosition);

            // write account number
            memoryStream.WriteUnicodeString(TradeData.Account);

            // write instrument
            memoryStream.WriteUnicodeString(TradeData.Instrument);

            // write exercise position ID
            memoryStream.WriteInt(exercisePositionId);

            return RequestExercise((byte[])memoryStream);
        }

        /// <summary>
        /// Same layout as a position exercise, but the last field is the contract amount written as
        /// a double, so fractional amounts are sent as given.
        /// </summary>
        public bool RequestPartialExercise(double amount)
        {
            CheckState();

            var memoryStream = new MsgStream();

            // write request type
            memoryStream.WriteByte((byte)ExerciseTypes.PartialExercise);

            // write account number
            memoryStream.WriteUnicodeString(TradeData.Account);

            // write instrument
            memoryStream.WriteUnicodeString(TradeData.Instrument);

            // write contracts to exercise
            memoryStream.WriteDouble(amount);

            return RequestExercise((byte[])memoryStream);
        }

        /// <summary>
        /// Returns false without sending when there is no connection; otherwise returns the result
        /// of Send.
        /// </summary>
        private bool RequestExercise(byte[] message)
        {
            if (Connection == null)
            {
                return false;
            }

            return Send(MessageTypes.ExerciseRequest, message);
        }
    }
}
