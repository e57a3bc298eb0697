/*
 * Runs the state machine of one trade ticket. TradeInstanceState starts at NoInstrumentSet and
 * becomes InstrumentChanged or OrderInstrumentChanged once an instrument is sent. Server replies
 * then move it between the valid, quote, pending and invalid states, and SetNoInstrument brings it
 * back to the start. Subclasses build requests with the Internal... methods and the static
 * UpdateTradeData helpers, which all end in SendTradeMessage. Incoming messages enter through
 * TreatMessage, update TradeData, the instrument details and the state, call the abstract On...
 * hooks, and finish in OnTradeFeedUpdate. TreatLogInCompleted sends the current subscription again
 * after a login, so a subscription outlives a dropped connection.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// The trade sub-object under the per-asset trade classes. It keeps one instrument subscription
    /// in TradeData, sends it and the quote, execute and order requests as trade messages, and
    /// turns the server's trade, market depth, trade extension and trade support messages into
    /// the On... callbacks of the subclass and the TradeFeedUpdate event.
    /// </summary>
    internal abstract class TradeBase : ConnectionSubObject, ITrade
    {
        #region Construction

        protected TradeBase(IConnectionInternal connection)
            : base(connection)
        {
            // One TradeData object serves for the object's whole life. Reset calls TradeData.Reset
            // on it instead of replacing it, so the private setter is used only here.
            TradeData = new TradeData();
            TradeInstanceState = TradeStates.NoInstrumentSet;
            InstrumentRejectReason = RejectReason.NoReason;
        }

        /// <summary>
        /// The server's trade instance is closed before the handlers are released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                // InstanceClosed is sent only when an instrument was set and the connection is
                // logged in. A disconnected or never-subscribed ticket just drops its handlers.
                if (TradeInstanceState != TradeStates.NoInstrumentSet && Connection != null && Connection.IsLoggedIn)
                {
                    SendTradeMessage(TradeMsgStates.InstanceClosed);
                }
                TradeFeedUpdate = null;
                InvalidInstrument = null;
                ConnectionStateChanged = null;
            }
            base.Dispose(disposing);
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// The current subscription; it also collects the prices received for it.
        /// </summary>
        protected TradeData TradeData { get; private set; }

        /// <summary>
        /// Changed by subclasses when they send requests and by the reply handling below.
        /// EnableMarketDepth, the request methods and IsOrderSubscription all branch on it.
        /// </summary>
        protected TradeStates TradeInstanceState { get; set; }

        /// <summary>
        /// Set by subclasses whose instruments can have level 2 prices.
        /// </summary>
        protected bool MarketDepthSupport { get; set; }

        /// <summary>
        /// Chooses the exchange-rate flag of the incremental subscription built in
        /// GetIncrementalSubscription.
        /// </summary>
        protected bool IsExchangeRateSubscription { get; set; }

        /// <summary>
        /// The fields set by SetFieldSubscription; null when every field is reported.
        /// </summary>
        protected ICollection<TradeFeedField> SubscribedFields { get; private set; }

        protected TradeFeedSubscriptionOptions SubscriptionOptions { get; private set; }

        // Instrument details sent with the first price of an instrument (TradeDataExt
        // NewInstrumentBasic); NaN (invalid factors) until then.
        protected double InitialMargin { get; private set; }
        protected double MaintenanceMargin { get; private set; }
        protected PriceFactors MaxInMarket { get; private set; }
        protected PriceFactors MaxFromMarket { get; private set; }
        protected DataProvider DataProvider { get; private set; }

        /// <summary>
        /// Set by the subclass when it sets an instrument; the next order price update then
        /// carries the instrument's initial data, after which it is cleared.
        /// </summary>
        protected bool InitialData { get; set; }

        #endregion Properties

        #region ITrade

        public event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdate;

        public event EventHandler<RejectedEventArgs> InvalidInstrument;

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Holds the error code of the last invalid-instrument reply that matched the current
        /// subscription. Reset sets it back to NoReason.
        /// </summary>
        public RejectReason InstrumentRejectReason { get; private set; }

        private bool _enableMarketDepth;

        /// <summary>
        /// Can only be changed while no instrument is set.
        /// </summary>
        public bool EnableMarketDepth
        {
            get { return _enableMarketDepth; }
            set
            {
                CheckState();
                // Setting the current value again does nothing, even while an instrument is set.
                // Only a real change is checked.
                if (value == _enableMarketDepth)
                    return;
                // The market depth flag goes out only with NewInstrument or NewOrderInstrument, so
                // a change during a running subscription would never reach the server.
                if (TradeInstanceState != TradeStates.NoInstrumentSet)
                    throw new InvalidOperationException("Market depth can only be changed when no instrument is set.");
                // Turning market depth off needs no support check, but turning it on needs
                // MarketDepthSupport from the subclass.
                if (value && !MarketDepthSupport)
                    throw new NotSupportedException("Market depth is not supported.");
                _enableMarketDepth = value;
            }
        }

        /// <summary>
        /// Closes the server's trade instance and forgets the subscription.
        /// </summary>
        public bool SetNoInstrument()
        {
            CheckState();
            bool result = true;
            // With no instrument set there is nothing to close, so only the local reset happens
            // and the result is true.
            if (TradeInstanceState != TradeStates.NoInstrumentSet)
            {
                result = SendTradeMessage(TradeMsgStates.InstanceClosed);
            }
            // The local state is reset even when the close message could not be sent. The false
            // result is the only sign of that.
            Reset();
            TradeInstanceState = TradeStates.NoInstrumentSet;
            return result;
        }

        /// <summary>
        /// Limits the TradeFeedUpdate events to the given fields; false when a field cannot be
        /// subscribed to.
        /// </summary>
        public bool SetFieldSubscription(TradeFeedSubscriptionOptions options, IEnumerable<TradeFeedField> fields)
        {
            CheckState();
            var subscribedFields = new List<TradeFeedField>();
            // A null list leaves SubscribedFields empty rather than null. That differs from its
            // starting value of null, which lets every field through.
            foreach (TradeFeedField field in fields ?? new TradeFeedField[0])
            {
                // One field that cannot be subscribed to rejects the whole call and keeps the
                // previous fields and options.
                if (!TradeDataHelper.IsFieldValidForSubscription(field))
                    return false;
                subscribedFields.Add(field);
            }
            // The local filter applies from the next update on. The server-side field list only
            // goes out with the next NewInstrument or NewOrderInstrument.
            SubscribedFields = subscribedFields;
            SubscriptionOptions = options;
            return true;
        }

        #endregion ITrade

        #region Requests

        protected bool SendTradeMessage(TradeMsgStates tradeState)
        {
            // These two overloads send the ticket's own TradeData. Requests that must not disturb
            // it, such as cancel and change, pass a fresh TradeData to the generic overload.
            return SendTradeMessage(tradeState, TradeData, null);
        }

        protected bool SendTradeMessage(TradeMsgStates tradeState, TradeDataExt tradeDataExt)
        {
            return SendTradeMessage(tradeState, TradeData, tradeDataExt);
        }

        /// <summary>
        /// Sends the trade data, in the given state, as a trade message of this sub-object. A new
        /// instrument asks for level 2 prices when EnableMarketDepth is set.
        /// </summary>
        protected bool SendTradeMessage<T>(TradeMsgStates tradeState, T tradeData, TradeDataExt tradeDataExt = null) where T : TradeData
        {
            // The state is written into the object passed in, so after a send TradeData keeps the
            // last state it was sent with.
            tradeData.TradeState = tradeState;
            if (EnableMarketDepth && (tradeState == TradeMsgStates.NewInstrument || tradeState == TradeMsgStates.NewOrderInstrument))
            {
                tradeData.SetEnableMarketDepth();
            }
            // Extension data given by the caller takes precedence. The incremental subscription is
            // added only when none is given, and only for a new instrument.
            if (tradeDataExt == null && (tradeState == TradeMsgStates.NewInstrument || tradeState == TradeMsgStates.NewOrderInstrument))
            {
                tradeDataExt = GetIncrementalSubscription();
            }
            var stream = new MsgStream();
            // When ToStream returns false, the data's state is logged and nothing is sent.
            if (!tradeData.ToStream(stream, tradeDataExt))
            {
                Log.ErrorFormat("TradeBase.SendTradeMessage - trade data does not fit the message: {0}", tradeData.GetStateAsText());
                return false;
            }
            TraceHelper.TraceLog(Log, SubObjectHandle, tradeData, false);
            return Send(MessageTypes.Trade, stream);
        }

        /// <summary>
        /// The subscribed fields the server sends (market data), asked for with a new instrument;
        /// null when there are none.
        /// </summary>
        private TradeDataExt GetIncrementalSubscription()
        {
            var fields = new List<ushort>();
            foreach (TradeFeedField field in SubscribedFields ?? new TradeFeedField[0])
            {
                // Only fields that IsFieldValidForServerSubscription accepts are sent to the
                // server. The rest stay in SubscribedFields for the local filter.
                if (TradeDataHelper.IsFieldValidForServerSubscription(field))
                    fields.Add((ushort)field);
            }
            if (fields.Count == 0)
                return null;
            var tradeDataExt = new TradeDataExt { ExtTradeDataType = ExtTradeDataTypes.IncrementalSubscription };
            // The sub-object handle, cast to 16 bits, identifies the subscription. In an unchecked
            // context a handle above 32767 wraps to a negative id.
            tradeDataExt.IncrementalSubscriptionData.SubscriptionId = (short)SubObjectHandle;
            tradeDataExt.IncrementalSubscriptionData.SubscriptionFlags = (byte)(IsExchangeRateSubscription ? IncrementalSubscriptionFlags.ExchangeRateSubscription : IncrementalSubscriptionFlags.None);
            tradeDataExt.IncrementalSubscriptionData.SubscriptionCommand = (byte)IncrementalSubscriptionCommand.Subscribe;
            tradeDataExt.IncrementalSubscriptionData.Fields = fields.ToArray();
            return tradeDataExt;
        }

        /// <summary>
        /// Asks for a dealer quote of the current instrument.
        /// </summary>
        protected bool InternalRequestQuote(int closePositionId)
        {
            // A quote needs an instrument the server has confirmed. While an execution is pending,
            // or while the instrument is unconfirmed or invalid, nothing is sent and the result is
            // false.
            if (TradeInstanceState != TradeStates.ValidInstrument && TradeInstanceState != TradeStates.ValidQuote)
                return false;
            TradeData.OtherPositionId = closePositionId;
            return SendTradeMessage(TradeMsgStates.RequestQuote);
        }

        /// <summary>
        /// Executes a trade on the current quote (or price); the outcome arrives as
        /// OnTradeExecuted or OnRequestRejected.
        /// </summary>
        protected bool InternalRequestExecuteTrade(BuySellType buySell, int closePositionId, int hedgePositionId, AllocationParameters allocationParameters)
        {
            if (TradeInstanceState != TradeStates.ValidInstrument && TradeInstanceState != TradeStates.ValidQuote)
                return false;
            if (buySell != BuySellType.Buy && buySell != BuySellType.Sell)
                return false;
            TradeData.BuySell = buySell;
            // The price comes from the last dealer prices, and Math.Abs removes the sign
            // NegateOldPrice gives to old prices: a DealerAsk of -1.2345 sends 1.2345 for a buy.
            TradeData.Price = buySell == BuySellType.Buy ? Math.Abs(TradeData.DealerAsk) : Math.Abs(TradeData.DealerBid);
            TradeData.OtherPositionId = closePositionId;
            TradeData.SecondOtherPositionId = hedgePositionId;
            SetAllocation(allocationParameters, TradeData);
            // ExecutePending blocks further quote and execute requests until an execution or
            // rejection reply moves the state back to ValidInstrument, or a new quote sets
            // ValidQuote.
            TradeInstanceState = TradeStates.ExecutePending;
            return SendTradeMessage(TradeMsgStates.RequestExecute);
        }

        protected bool InternalRequestCancelOrder(string account, int orderId, bool keepOtherRelatedOrder)
        {
            if (string.IsNullOrEmpty(account))
                throw new InvalidOperationException("Account must be set.");
            // A separate TradeData leaves the subscription and its prices untouched. Only the
            // instrument type and symbol are copied from it.
            var tradeData = new TradeData
            {
                OrderId = orderId,
                Account = account,
                InstrumentType = TradeData.InstrumentType,
                Instrument = TradeData.Instrument
            };
            // Sets the keep-other-related-order bit and leaves the other InstrSpecFlags bits as
            // they are.
            if (keepOtherRelatedOrder)
                tradeData.InstrSpecFlags |= TradeData.ISF_KEEP_OTHER_RELATED_ORDER;
            return SendTradeMessage(TradeMsgStates.CancelOrder, tradeData);
        }

        protected bool InternalRequestChangeOrder(string account, OrderParameters orderParameters)
        {
            // Zero names no order, so a change needs an existing OrderId. This check comes before
            // the account check.
            if (orderParameters.OrderId == 0)
                throw new ArgumentException("Order ID should be non-zero", "orderParameters");
            if (string.IsNullOrEmpty(account))
                throw new InvalidOperationException("Account must be set.");
            var tradeData = new TradeData
            {
                Account = account,
                InstrumentType = TradeData.InstrumentType,
                Instrument = TradeData.Instrument
            };
            // UpdateTradeDataForPlaceOrder sets OrderId to zero, so the id is written back right
            // after.
            UpdateTradeDataForPlaceOrder(orderParameters, null, tradeData);
            tradeData.OrderId = orderParameters.OrderId;
            TradeDataExt tradeDataExt;
            // Passes the order type as the caller gave it, because UpdateTradeDataForPlaceOrder
            // adjusted only its own local copy.
            UpdateTradeDataWithAlgorithmicOrderData(orderParameters, orderParameters.OrderType, tradeData, out tradeDataExt);
            return SendTradeMessage(TradeMsgStates.ChangeOrderRequest, tradeData, tradeDataExt);
        }

        /// <summary>
        /// Writes a new order into the trade data; the instrument and account stay as they are.
        /// </summary>
        protected static void UpdateTradeDataForPlaceOrder(OrderParameters orderParameters, AllocationParameters allocationParameters, TradeData tradeData)
        {
            var orderType = orderParameters.OrderType;
            var trailingStopPriceDistance = orderParameters.TrailingStopPriceDistance;
            var trailingStopPriceChangeThreshold = orderParameters.TrailingStopPriceChangeThreshold;
            // Works on local copies, so the caller's OrderParameters keep their original order
            // type and trailing stop values.
            TradeHelper.AdjustOrderTypeToServer(ref orderType, ref trailingStopPriceDistance, ref trailingStopPriceChangeThreshold);
            var expiryDate = orderParameters.OrderDuration.ExpiryDate;
            // For any duration other than GoodTillDate, a set expiry date is replaced by
            // DateTimeHelper.OAZeroDateTime.
            ZeroNonGtdExpiryDate(orderParameters.OrderDuration.Duration, ref expiryDate);

            // OrderId is cleared for every new order. Change requests set it again afterwards.
            tradeData.OrderId = 0;
            tradeData.BuySell = orderParameters.BuySell;
            tradeData.OpenCloseType = orderParameters.OpenClose;
            tradeData.PlaceOrderType = orderType;
            tradeData.Amount = orderParameters.Amount;
            // A NaN or auto-suggest order price is sent as 0.
            tradeData.Price = TradeHelper.IsNaNOrAutoSuggestPriceValue(orderParameters.OrderPrice) ? 0 : orderParameters.OrderPrice;
            tradeData.PriceLevel2 = orderParameters.PriceLevel2;
            tradeData.PlaceOrderDuration = orderParameters.OrderDuration.Duration;
            tradeData.OrderExpiryDateTime = expiryDate;
            tradeData.TrailingStopPriceDiff = trailingStopPriceDistance;
            tradeData.TrailingStopPriceChangeThreshold = trailingStopPriceChangeThreshold;
            tradeData.PlaceOrderRelation = orderParameters.OrderRelation;
            tradeData.OtherOrderId = orderParameters.RelatedOrderId;
            tradeData.SecondOtherOrderId = orderParameters.SecondRelatedOrderId;
            tradeData.OtherPositionId = orderParameters.ClosePositionId;
            tradeData.RecommendationId = orderParameters.TradeMakerId;
            tradeData.OrderNote = orderParameters.Note ?? string.Empty;
            tradeData.MaxSlippage = orderParameters.MaxSlippage;
            tradeData.MaxSlippageValue = orderParameters.MaxSlippageValue;
            tradeData.MaxSlippageFormat = orderParameters.MaxSlippageFormat;
            tradeData.BidPriceUsedForMaxSlippage = orderParameters.BidPriceUsedForMaxSlippage;
            tradeData.AskPriceUsedForMaxSlippage = orderParameters.AskPriceUsedForMaxSlippage;
            tradeData.AlgoStrategyId = orderParameters.AlgorithmicOrderStrategyId;
            // Without allocation parameters, the allocation fields keep whatever the trade data
            // already held. Calling SetAllocation with null would instead set them to zero.
            if (allocationParameters != null)
                SetAllocation(allocationParameters, tradeData);
        }

        /// <summary>
        /// Algorithmic orders carry their strategy parameters in trade extension data; other
        /// orders get none.
        /// </summary>
        protected static void UpdateTradeDataWithAlgorithmicOrderData(OrderParameters orderParameters, OrderType orderType, TradeData tradeData, out TradeDataExt tradeDataExt)
        {
            tradeDataExt = null;
            if (!TradeHelper.IsAlgorithmicOrder(orderType))
                return;
            // The strategy id goes both into the trade data and into the extension.
            tradeData.AlgoStrategyId = orderParameters.AlgorithmicOrderStrategyId;
            tradeDataExt = new TradeDataExt { ExtTradeDataType = ExtTradeDataTypes.Algorithmic };
            tradeDataExt.AlgorithmicData.AlgorithmicStrategyID = orderParameters.AlgorithmicOrderStrategyId;
            // A null parameter list gives an extension with the strategy id and no items.
            foreach (var algoParameter in orderParameters.AlgorithmicOrderParameterList ?? new AlgorithmicOrderParameterList())
            {
                SetAlgoParameterValue(tradeDataExt, algoParameter);
            }
        }

        /// <summary>
        /// Adds one strategy parameter, typed by its value, to the algorithmic extension data.
        /// </summary>
        protected static void SetAlgoParameterValue(TradeDataExt tradeDataExt, IAlgorithmicOrderParameter parameter)
        {
            object value = parameter.ValueAsObject;
            RawAlgorithmicStrategyDataItem item;
            // The types are tested in order, and Enum and string come last: true becomes byte 1,
            // an enum becomes its Int32 number, and any other value becomes its Convert.ToString
            // text. An enum value that does not fit Int32 makes Convert.ToInt32 throw.
            if (value is int)
                item = new RawAlgorithmicStrategyDataItem(parameter.MetaParameterId, (int)value);
            else if (value is double)
                item = new RawAlgorithmicStrategyDataItem(parameter.MetaParameterId, (double)value);
            else if (value is byte)
                item = new RawAlgorithmicStrategyDataItem(parameter.MetaParameterId, (byte)value);
            else if (value is bool)
                item = new RawAlgorithmicStrategyDataItem(parameter.MetaParameterId, (bool)value ? (byte)1 : (byte)0);
            else if (value is char)
                item = new RawAlgorithmicStrategyDataItem(parameter.MetaParameterId, (char)value);
            else if (value is Enum)
                item = new RawAlgorithmicStrategyDataItem(parameter.MetaParameterId, Convert.ToInt32(value));
            else
                item = new RawAlgorithmicStrategyDataItem(parameter.MetaParameterId, Convert.ToString(value));
            tradeDataExt.AlgorithmicData.Items.Add(item);
        }

        /// <summary>
        /// Only good-till-date orders carry an expiry date.
        /// </summary>
        protected static void ZeroNonGtdExpiryDate(DurationType duration, ref DateTime expiryDate)
        {
            if (duration != DurationType.GoodTillDate)
                expiryDate = DateTimeHelper.OAZeroDateTime;
        }

        private static void SetAllocation(AllocationParameters allocationParameters, TradeData tradeData)
        {
            // Null parameters set both fields to key 0 and no position build-up.
            tradeData.AllocationKeyId = allocationParameters == null ? 0 : allocationParameters.AllocationKeyId;
            tradeData.PositionBuildUp = allocationParameters != null && allocationParameters.PositionBuildUp;
        }

        #endregion Requests

        #region Helpers for subclasses

        public static bool IsSameInstrumentSubscription(TradeData tradeData, string account, Instrument instrument, ContractParameters contractParameters, bool allowDateCheck)
        {
            return tradeData.IsSameInstrumentSubscription(account, instrument.Symbol, instrument.Type, contractParameters, allowDateCheck);
        }

        public static bool IsSameInstrumentSubscription(TradeData tradeData, string account, string symbol, InstrumentTypes instrumentType, ContractParameters contractParameters, bool allowDateCheck)
        {
            return tradeData.IsSameInstrumentSubscription(account, symbol, instrumentType, contractParameters, allowDateCheck);
        }

        /// <summary>
        /// An old price is kept negative, so its magnitude survives and its sign tells it is old.
        /// </summary>
        public static double NegateOldPrice(double price, bool oldPrice)
        {
            // 1.5 with oldPrice true gives -1.5, and -1.5 with oldPrice false gives 1.5. The sign
            // of the input never affects the result.
            return oldPrice ? -Math.Abs(price) : Math.Abs(price);
        }

        /// <summary>
        /// Forgets the subscription and what was received for it.
        /// </summary>
        protected void Reset()
        {
            // InitialData is not cleared here. It keeps its value until the next order price
            // update.
            TradeData.Reset();
            InstrumentRejectReason = RejectReason.NoReason;
            ResetInstrumentInfo();
        }

        protected void ResetInstrumentInfo()
        {
            // NaN margins and empty price factors mark that no NewInstrumentBasic has arrived for
            // the current instrument.
            InitialMargin = MaintenanceMargin = double.NaN;
            MaxInMarket = MaxFromMarket = new PriceFactors();
            DataProvider = DataProvider.None;
            // Lets the subclass clear its own per-instrument data in the same step.
            DoResetInstrumentInfo();
        }

        /// <summary>
        /// The price type from the prices and state of trade data: negative prices are old.
        /// </summary>
        protected virtual PriceType GetPriceType(TradeData tradeData, bool validForTrade)
        {
            // Delayed and modified prices are treated alike: either attribute bit sets the flag.
            bool delayedOrModified = (tradeData.TradeDataAttributes & (TradeDataAttributes.DelayedPrice | TradeDataAttributes.ModifiedPrice)) != 0;
            return PriceTypeHelper.CreatePriceType(tradeData.DealerBid, tradeData.DealerAsk, validForTrade, delayedOrModified, tradeData.ErrorCode);
        }

        /// <summary>
        /// The order a trade message tells of.
        /// </summary>
        protected virtual OrderParameters GetOrderParameters(TradeData tradeData)
        {
            // The link fields and the algorithmic strategy id are set after construction.
            // Algorithmic parameter values are not read back from the message.
            return new OrderParameters(tradeData.BuySell, tradeData.OpenCloseType, tradeData.PlaceOrderType,
                new OrderDuration(tradeData.PlaceOrderDuration, tradeData.OrderExpiryDateTime), tradeData.Amount, 0,
                tradeData.Price, tradeData.PriceLevel2, tradeData.TrailingStopPriceDiff, tradeData.TrailingStopPriceChangeThreshold,
                tradeData.PlaceOrderRelation, tradeData.OtherOrderId, tradeData.SecondOtherOrderId, tradeData.OtherPositionId,
                tradeData.RecommendationId, tradeData.OrderNote)
            {
                OrderId = tradeData.OrderId,
                LinkId = tradeData.LinkId,
                LinkType = tradeData.LinkType,
                AlgorithmicOrderStrategyId = tradeData.AlgoStrategyId
            };
        }

        protected void RaiseInvalidInstrument(RejectReason reason)
        {
            var handler = InvalidInstrument;
            // The event name uses the runtime type, so it names the concrete subclass, not
            // TradeBase.
            if (handler != null)
                RaiseConnectionEvent(handler, new RejectedEventArgs(reason), GetType().Name + ".InvalidInstrument");
        }

        private void RaiseConnectionStateChanged()
        {
            var handler = ConnectionStateChanged;
            if (handler != null)
                RaiseConnectionEvent(handler, new ConnectionStateChangedEventArgs(Connection.IsLoggedInStandard, Connection.IsLoggedIn), GetType().Name + ".ConnectionStateChanged");
        }

        #endregion Helpers for subclasses

        #region Callbacks

        protected abstract void OnPriceUpdate(bool tradeable);
        protected abstract void OnQuoteTimeout();
        protected abstract void OnTradeExecuted(TradeData msgTradeData);
        protected abstract void OnOrderPlaced(TradeData msgTradeData);
        protected abstract void OnOrderCanceled(TradeData msgTradeData);
        protected abstract void OnRequestRejected(TradeData msgTradeData);
        protected abstract void OnQuoteCancel(RejectReason reason);
        protected abstract void OnOrderPriceUpdate();
        protected abstract void OnMarketDepthUpdate(MarketDepthData marketDepthData, bool tradeable, ICollection<FeedData> updates);
        protected abstract bool OnTradeSupportMessage(MitsMessage message);
        protected abstract void DoResetInstrumentInfo();

        protected virtual void OnInvalidInstrument(RejectReason reason)
        {
            RaiseInvalidInstrument(reason);
        }

        /// <summary>
        /// Raises TradeFeedUpdate with the updated fields, less those not subscribed to.
        /// </summary>
        protected virtual void OnTradeFeedUpdate(bool tradable, ICollection<FeedData> updatedFields)
        {
            // With no subscriber, the field filtering is skipped entirely.
            var handler = TradeFeedUpdate;
            if (handler == null)
                return;
            var updates = new List<FeedData>();
            // Null means SetFieldSubscription was never called, so every updated field is passed
            // on.
            if (SubscribedFields == null)
                updates.AddRange(updatedFields);
            else
                TradeDataHelper.FilterFields(updatedFields, SubscribedFields, updates);
            // When no field is left after filtering, no event is raised, so subscribers only hear
            // of changes to fields they asked for.
            if (updates.Count > 0)
            {
                // Account, instrument, contract and amount come from the ticket's TradeData, not
                // from the incoming message.
                RaiseConnectionEvent(handler, new TradeFeedUpdateEventArgs(TradeData.Account,
                    new Instrument(TradeData.Instrument, TradeData.InstrumentType, false), TradeData.ContractParameters(),
                    TradeData.Amount, updates), GetType().Name + ".TradeFeedUpdate");
            }
        }

        /// <summary>
        /// Keeps the instrument details of NewInstrumentBasic and the data provider; true when
        /// the extension data was used.
        /// </summary>
        protected virtual bool OnTradeDataExtUpdate(TradeDataExt tradeDataExt, bool fromMsgTradeExt, ICollection<FeedData> updates)
        {
            switch (tradeDataExt.ExtTradeDataType)
            {
                case ExtTradeDataTypes.NewInstrumentBasic:
                    var basic = tradeDataExt.NewInstrumentBasic;
                    // Each NewInstrumentBasic replaces all the stored details and also adds them
                    // to updates, so subscribers see the margins and limits as feed fields.
                    InitialMargin = basic.InitialMarginReq;
                    MaintenanceMargin = basic.MaintenanceMarginReq;
                    // With UseMaxInMarketInTicks true the factor is PipsOrTicks, with false it is
                    // Percentage. Both raw values are kept either way.
                    MaxInMarket = new PriceFactors(basic.MaxInMarket, basic.MaxInMarketInTicks,
                        basic.UseMaxInMarketInTicks ? PriceValueFormat.PipsOrTicks : PriceValueFormat.Percentage);
                    MaxFromMarket = new PriceFactors(basic.MaxFromMarket, basic.MaxFromMarketInTicks,
                        basic.UseMaxFromMarketInTicks ? PriceValueFormat.PipsOrTicks : PriceValueFormat.Percentage);
                    DataProvider = basic.DataProvider;
                    updates.Add(new FeedData(TradeFeedField.InitialMargin, InitialMargin));
                    updates.Add(new FeedData(TradeFeedField.MaintenanceMargin, MaintenanceMargin));
                    updates.Add(new FeedData(TradeFeedField.MaxInMarket, basic.MaxInMarket));
                    updates.Add(new FeedData(TradeFeedField.MaxFromMarket, basic.MaxFromMarket));
                    updates.Add(new FeedData(TradeFeedField.MaxInMarketInTicks, basic.MaxInMarketInTicks));
                    updates.Add(new FeedData(TradeFeedField.MaxFromMarketInTicks, basic.MaxFromMarketInTicks));
                    return true;
                case ExtTradeDataTypes.PriceInfo:
                    // PriceInfo only updates the data provider and adds no feed fields.
                    DataProvider = tradeDataExt.PriceInformation.DataProvider;
                    return true;
                case ExtTradeDataTypes.IncrementalUpdate:
                    // The legacy (deep) block: the subscribed fields as the price feed sends them,
                    // u16 field, i16 size 8, f64 value.
                    if (tradeDataExt.IncrementalUpdateData.Format != 0)
                        return false;
                    var block = new MsgStream(tradeDataExt.IncrementalUpdateData.Blob);
                    // Each record is 12 bytes (2 + 2 + 8), and a trailing piece shorter than that
                    // is left unread. For example, a 30-byte blob yields two fields and leaves 6
                    // bytes.
                    while (block.CanReadBytes(12))
                    {
                        var field = (TradeFeedField)block.ReadUShort();
                        // The size field is read only to move past it. Its value is not checked.
                        block.ReadShort();
                        updates.Add(new FeedData(field, block.ReadDouble()));
                    }
                    return true;
                default:
                    return false;
            }
        }

        #endregion Callbacks

        #region Incoming messages

        public override bool IsMessageTypeSupported(MessageTypes type)
        {
            // Trade2 is not in this list. MultiLegOrderTrade adds it.
            return type == MessageTypes.Trade || type == MessageTypes.msgTradeExt
                   || type == MessageTypes.TradeSupport || type == MessageTypes.msgMarketDepth;
        }

        public override bool TreatMessage(MitsMessage message)
        {
            switch (message.Type)
            {
                case MessageTypes.Trade:
                    var msgTradeData = new TradeData();
                    var tradeDataExt = new TradeDataExt();
                    // A body that cannot be read returns false, so the message counts as not
                    // handled.
                    if (!msgTradeData.FromStream(message.Body, ref tradeDataExt))
                        return false;
                    TraceHelper.TraceLog(Log, SubObjectHandle, msgTradeData, true);
                    TreatTradeData(msgTradeData, tradeDataExt);
                    return true;
                case MessageTypes.msgTradeExt:
                    // Only the TradeDataExt sub-function is handled. Any other first byte is
                    // consumed and false is returned.
                    if (message.Body.ReadByte() != (byte)MsgTradeExtSubFunc.TradeDataExt)
                        return false;
                    var ext = new TradeDataExt();
                    if (!ext.FromStream(message.Body))
                        return false;
                    var extUpdates = new List<FeedData>();
                    // The bool result is not used. Extension data that adds no fields leads
                    // OnTradeFeedUpdate to raise nothing. This data is not compared with the
                    // current subscription.
                    OnTradeDataExtUpdate(ext, true, extUpdates);
                    OnTradeFeedUpdate(TradeInstanceState == TradeStates.ValidQuote, extUpdates);
                    return true;
                case MessageTypes.TradeSupport:
                    return OnTradeSupportMessage(message);
                case MessageTypes.msgMarketDepth:
                    var marketDepthData = new MarketDepthData();
                    // The depth data reads the rest of the body, from the current position to the
                    // end.
                    if (!marketDepthData.FromStream(message.Body, message.Body.Length - message.Body.Position))
                        return false;
                    TraceHelper.TraceLog(Log, SubObjectHandle, marketDepthData, true);
                    // Depth data for another subscription is consumed without any update, and the
                    // message still counts as handled.
                    if (!TradeData.IsSameSubscription(marketDepthData))
                        return true;
                    TradeData.UpdateFromMarketDepthData(marketDepthData);
                    var depthUpdates = new List<FeedData>();
                    bool tradeable = TradeInstanceState == TradeStates.ValidQuote;
                    OnMarketDepthUpdate(marketDepthData, tradeable, depthUpdates);
                    OnTradeFeedUpdate(tradeable, depthUpdates);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Prices apply only to the current subscription; order and request outcomes are passed on
        /// whatever the instrument.
        /// </summary>
        private void TreatTradeData(TradeData msgTradeData, TradeDataExt tradeDataExt)
        {
            switch (msgTradeData.TradeState)
            {
                case TradeMsgStates.PriceUpdate:
                case TradeMsgStates.DealerQuote:
                case TradeMsgStates.AutoQuote:
                case TradeMsgStates.OrderPriceUpdate:
                    TreatPriceUpdate(msgTradeData, tradeDataExt);
                    break;
                case TradeMsgStates.QuoteTimeout:
                    // Only an active quote falls back to ValidInstrument. Other states,
                    // ExecutePending among them, stay as they were.
                    if (TradeInstanceState == TradeStates.ValidQuote)
                        TradeInstanceState = TradeStates.ValidInstrument;
                    OnQuoteTimeout();
                    break;
                case TradeMsgStates.CancelQuote:
                    if (TradeInstanceState == TradeStates.ValidQuote)
                        TradeInstanceState = TradeStates.ValidInstrument;
                    OnQuoteCancel(msgTradeData.ErrorCode);
                    break;
                case TradeMsgStates.OrderExecuted:
                case TradeMsgStates.OrderPartiallyExecuted:
                    // A full or partial execution both end a pending execute.
                    if (TradeInstanceState == TradeStates.ExecutePending)
                        TradeInstanceState = TradeStates.ValidInstrument;
                    OnTradeExecuted(msgTradeData);
                    break;
                case TradeMsgStates.OrderPlaced:
                case TradeMsgStates.OrderChanged:
                    OnOrderPlaced(msgTradeData);
                    break;
                case TradeMsgStates.OrderCanceled:
                    OnOrderCanceled(msgTradeData);
                    break;
                case TradeMsgStates.InvalidInstrument:
                    // Rejections of an earlier instrument are ignored, so they cannot mark the
                    // current subscription invalid.
                    if (!msgTradeData.IsSameInstrumentLight(TradeData))
                        break;
                    // The kind of subscription is read from the old state before it is
                    // overwritten: an order subscription becomes InvalidOrderInstrument, any other
                    // becomes InvalidInstrument.
                    TradeInstanceState = IsOrderSubscription ? TradeStates.InvalidOrderInstrument : TradeStates.InvalidInstrument;
                    InstrumentRejectReason = msgTradeData.ErrorCode;
                    OnInvalidInstrument(msgTradeData.ErrorCode);
                    break;
                case TradeMsgStates.RequestQuoteRejected:
                case TradeMsgStates.RequestExecuteRejected:
                case TradeMsgStates.RequestPlaceRejected:
                case TradeMsgStates.RequestChangeRejected:
                case TradeMsgStates.RequestCancelRejected:
                    // Only a pending execute is released. A rejected quote, place, change or
                    // cancel in any other state leaves the state alone.
                    if (TradeInstanceState == TradeStates.ExecutePending)
                        TradeInstanceState = TradeStates.ValidInstrument;
                    OnRequestRejected(msgTradeData);
                    break;
            }
        }

        private bool IsOrderSubscription
        {
            get
            {
                return TradeInstanceState == TradeStates.OrderInstrumentChanged
                       || TradeInstanceState == TradeStates.ValidOrderInstrument
                       || TradeInstanceState == TradeStates.InvalidOrderInstrument;
            }
        }

        /// <summary>
        /// Copies the new prices into TradeData, tells the subclass and raises TradeFeedUpdate
        /// with the fields that changed.
        /// </summary>
        private void TreatPriceUpdate(TradeData msgTradeData, TradeDataExt tradeDataExt)
        {
            // Prices that arrive before any instrument is set, or that belong to a previous
            // instrument, are dropped.
            if (TradeInstanceState == TradeStates.NoInstrumentSet || !msgTradeData.IsSameInstrumentLight(TradeData))
                return;
            var updates = new List<FeedData>();
            // GetUpdatedFields fills updates from the message, and that same list is then applied
            // to TradeData, so the stored prices and the event agree.
            TradeData.GetUpdatedFields(msgTradeData, false, updates);
            TradeData.UpdateTradeDataFields(updates);
            TradeData.MarketDepthState = msgTradeData.MarketDepthState;
            // Extension fields are appended after the price fields, so one TradeFeedUpdate carries
            // both.
            if (tradeDataExt != null && tradeDataExt.ExtTradeDataType != ExtTradeDataTypes.UnknownType)
                OnTradeDataExtUpdate(tradeDataExt, false, updates);

            // Only dealer and auto quotes are tradeable. A plain price update or order price
            // update is not.
            bool tradeable = msgTradeData.TradeState == TradeMsgStates.DealerQuote || msgTradeData.TradeState == TradeMsgStates.AutoQuote;
            if (IsOrderSubscription)
            {
                // Any price reply confirms an order subscription, even one marked
                // InvalidOrderInstrument.
                TradeInstanceState = TradeStates.ValidOrderInstrument;
                OnOrderPriceUpdate();
                // Cleared after OnOrderPriceUpdate, so the subclass sees InitialData set during
                // that call.
                InitialData = false;
            }
            else
            {
                // A quote sets ValidQuote from any state, ExecutePending included. A plain price
                // only promotes InstrumentChanged or InvalidInstrument, so ValidQuote and
                // ExecutePending stay as they were.
                if (tradeable)
                    TradeInstanceState = TradeStates.ValidQuote;
                else if (TradeInstanceState == TradeStates.InstrumentChanged || TradeInstanceState == TradeStates.InvalidInstrument)
                    TradeInstanceState = TradeStates.ValidInstrument;
                OnPriceUpdate(tradeable);
            }
            OnTradeFeedUpdate(tradeable, updates);
        }

        /// <summary>
        /// After a reconnect the subscription is sent again.
        /// </summary>
        public override void TreatLogInCompleted()
        {
            // A login that is not standard leaves the subscription and state untouched and raises
            // no ConnectionStateChanged.
            if (!Connection.IsLoggedInStandard)
                return;
            if (TradeInstanceState != TradeStates.NoInstrumentSet)
            {
                // The subscription keeps its order or price kind. Only the state falls back to the
                // matching ...Changed value until the server answers again.
                if (IsOrderSubscription)
                {
                    TradeInstanceState = TradeStates.OrderInstrumentChanged;
                    SendTradeMessage(TradeMsgStates.NewOrderInstrument);
                }
                else
                {
                    TradeInstanceState = TradeStates.InstrumentChanged;
                    SendTradeMessage(TradeMsgStates.NewInstrument);
                }
            }
            RaiseConnectionStateChanged();
        }

        public override void TreatDisconnected()
        {
            // After Dispose the handlers are already cleared, so nothing is raised.
            if (IsDisposed)
                return;
            RaiseConnectionStateChanged();
        }

        #endregion Incoming messages
    }
}
