/*
 * Coordinates up to four order items (a primary order, an OCO partner, a take-profit and a
 * stop-loss) and an optional position, all prepared against one trade logic object that validates,
 * prices and submits them. The current mode decides which items are active and which relations
 * they carry. Item property changes flow through OrderItemPropertyChanged into price suggestions,
 * secondary-order synchronisation and validation. Executing runs a small state machine:
 * BeginExecuteOrders marks items Processing, QueueNextOrder sends one item at a time, and the
 * placed, cancelled, executed or rejected callbacks move the queue on until OrdersPlaced or
 * OrdersRejected fires. Nesting counters for deferred changes, deferred price requests and
 * deferred trade-data updates batch work so it runs once, when the outermost scope closes, and
 * cache updates reconcile the items with what the server now holds.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.FrontEnd.Utils;

#endregion

using EventArgs = System.EventArgs<int>;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Abstract base. Derived classes supply item creation (CreateOpenOrderItem), InstrumentType
    /// and OnTradeDataUpdated, and may override the virtual pricing, relation and validation hooks.
    /// Everything else operates on the four item slots and the single TradeLogic reference held
    /// here.
    /// </summary>
    public abstract class OrderTradeLogic
    : NotifyPropertyChangedBase, IDisposable, IOrderTradeLogic, IValidator, INotifyPropertyChanged, ISupportInitialize
    {
        #region Constants

        /// <summary>
        /// These names serve two purposes: they are raised through OnPropertyChanged, and they are
        /// matched as case labels in OnTradeLogicPropertyChanged against the property names the
        /// trade logic reports. Renaming one breaks that matching.
        /// </summary>
        public const string PropertyNameInstrument = "Instrument";
        public const string PropertyNameAccount = "Account";
        public const string PropertyNameAllocationKey = "AllocationKey";
        public const string PropertyNameSupportedOrderRelations = "SupportedOrderRelations";
        public const string PropertyNameBuySell = "BuySell";
        public const string PropertyNameOrderType = "OrderType";

        #endregion

        #region Fields

        private InstrumentData _instrument;
        private string _account;
        private AllocationKeyInfo _allocationKey;
        /// <summary>
        /// When toggled, the setter requests a price update and revalidates. The flag is also
        /// passed to the approval event arguments.
        /// </summary>
        private bool _positionBuildUp;
        /// <summary>
        /// Set only through the Position setter. A non-null value means position mode, where the
        /// primary and OCO slots are cleared and TP/SL attach to the position.
        /// </summary>
        private IOpenOrderItem _position;
        private IOpenOrderItem _orderPrimary;
        private IOpenOrderItem _orderSecondaryOco;
        private IOpenOrderItem _orderSecondaryTakeProfit;
        private IOpenOrderItem _orderSecondaryStopLoss;
        /// <summary>
        /// Nesting depth of BeginInit/EndInit (DeferChanges). Validate returns early while it is
        /// above zero, and the relation update plus Validate run once when it drops back to zero.
        /// </summary>
        private int _deferingChanges;
        /// <summary>
        /// Nesting depth for deferred OnTradeDataUpdated calls. The Working setter closes one level
        /// when work ends.
        /// </summary>
        private int _deferingTradeDataUpdated;
        /// <summary>
        /// Nesting depth of DeferPriceUpdateRequest. While it is above zero, RequestPriceUpdate
        /// only records the request in _deferedPriceUpdateRequest.
        /// </summary>
        private int _deferingPriceUpdateRequest;
        /// <summary>
        /// Holds the largest AutoSuggestOrderPrices value requested while deferred, compared with
        /// "&gt;", so the enum's numeric order decides which request wins. It is replayed and reset
        /// to None when the deferral ends.
        /// </summary>
        private AutoSuggestOrderPrices _deferedPriceUpdateRequest;
        /// <summary>
        /// Suggestion level of the last RequestPriceUpdate that got through. UpdatePrices() reuses
        /// it, and OnDataChanged resets it to None once trade data is valid.
        /// </summary>
        private AutoSuggestOrderPrices _updatingPrice;
        private IPositionsAndOrdersCache _positionsAndOrdersCache;
        private IConnection _connection;
        /// <summary>
        /// Single-slot queue for the next item to send. It waits here until
        /// TradeLogic.IsTradeDataValid, and OnDataChanged or QueueOrder then dispatches it.
        /// </summary>
        private IOpenOrderItem _queuedOrderForExecution;
        private OrderTradeLogicMode _mode;
        private bool _isTradingEnabled;
        private OrderRelationTypes _supportedOrderRelations;
        private ValidationResult _validationResult;
        /// <summary>
        /// Set when a cache update arrives while Working. OnOrdersPlaced and OnOrdersRejected then
        /// run the postponed reconciliation.
        /// </summary>
        private bool _handleOrderChangedExternalPostponed;
        /// <summary>
        /// While true, OnUserMessage drops messages with empty text, so an error shown to the user
        /// is not cleared by an incidental refresh.
        /// </summary>
        private bool _suppressOnUserMessageClearing;
        /// <summary>
        /// Set when a place rejection waits for a position refresh. The positions-updated handler
        /// either clears it, when a fill is found, or raises OnOrdersRejected.
        /// </summary>
        private bool _onOrdersRejectedPostponed;
        /// <summary>
        /// True from ExecuteOrders/BeginExecuteOrders until OnOrdersPlaced or OnOrdersRejected.
        /// While it is true, price updates, validation and cache reconciliation are skipped.
        /// </summary>
        private bool _working;
        private IPriceValueFormatStrategy _defaultPriceValueUpdateStrategy;
        private TradingSafetyFlags _tradingSafetySettings;
        /// <summary>
        /// Last dealer bid and ask, refreshed in OnBidAskChanged. They start as empty Price
        /// instances, so MarketBid/MarketAsk and GetPriceType can be read before any quote arrives.
        /// </summary>
        private Price _lastBid = new Price();
        private Price _lastAsk = new Price();
        /// <summary>
        /// When false, the Mode setter ignores changes, and the automatic conversions in
        /// ChangeOrderToPosition, ChangeFromRelatedOcoToStandaloneOco and OnPrimaryOrderClosed are
        /// skipped.
        /// </summary>
        private bool _modeChangeAllowed = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceProvider">Service Provider useful for getting the Connection object to enquire about error
        /// messages.</param>
        /// <param name="positionsAndOrdersCache">Cache of open orders and positions.</param>
        /// <param name="tradeLogic">The Trade Logic object to use for placing orders (may be null).</param>
        protected OrderTradeLogic(IServiceProviderExt serviceProvider, IPositionsAndOrdersCache positionsAndOrdersCache, ITradeLogic tradeLogic)
        {
            // tradeLogic is not checked. A null TradeLogic skips all the trade logic wiring below,
            // but many members later dereference TradeLogic directly.
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }
            if (positionsAndOrdersCache == null)
            {
                throw new ArgumentNullException(nameof(positionsAndOrdersCache));
            }

            // The lambda reads the TradeLogic property at call time rather than capturing the
            // current instance, so it follows later assignments. Callers can replace it through
            // the public GetMarketData property.
            GetMarketData = () => TradeLogic.GetMarketData();

            // The connection is used only to turn reject reasons into display text.
            _connection = serviceProvider.GetService<IConnection>();
            _positionsAndOrdersCache = positionsAndOrdersCache;
            if (_positionsAndOrdersCache != null)
            {
                // Subscribes to order-list updates, so orders changed elsewhere reach
                // DoHandleOrderChangedExternal through PositionsAndOrdersCacheOrdersListUpdated.
                _positionsAndOrdersCache.RefreshOrdersList(null, PositionsAndOrdersCacheOrdersListUpdated, null, true, false);
            }
            TradeLogic = tradeLogic;
            if (TradeLogic != null)
            {
                // _isTradingEnabled is still its default here, so trading starts disabled in the
                // trade logic until IsTradingEnabled is set. Price adjustment and allocation-key
                // reset are turned off in the trade logic; this class suggests prices itself and
                // resets the allocation key in ResetAfterTrade under its own flag.
                TradeLogic.IsTradingEnabled = IsTradingEnabled;
                TradeLogic.AdjustSuggestedOrderPrice = false;
                TradeLogic.ResetAllocationKeyAfterTrade = false;

                // These subscriptions are mirrored in Dispose(bool). Adding one here needs a
                // matching removal there.
                TradeLogic.PropertyChanged += TradeLogicPropertyChanged;
                TradeLogic.UserMessage += TradeLogicShowUserMessage;
                TradeLogic.TradeDataUpdated += TradeLogicTradeDataUpdated;

                // Copies account, instrument and allocation key from a trade logic that was
                // configured before it was passed in.
                UpdateOrderTradeLogicFromTradeLogic();
            }
            // OrderTrade is the trade object cast to IOrderTrade and is null if the trade object
            // does not implement it. The place, change and cancel callbacks drive the execution
            // queue.
            if (OrderTrade != null)
            {
                OrderTrade.RequestChangeOrderRejected += OrderRequestChangeOrderRejected;
                OrderTrade.OrderPlaced += OrderPlacedOrChanged;
                OrderTrade.RequestPlaceOrderRejected += OrderRequestPlaceOrderRejected;
                OrderTrade.OrderCanceled += OrderCanceled;
                OrderTrade.RequestCancelOrderRejected += OrderRequestCanceledOrderRejected;
            }

            // Direct executions convert the current item into a position through
            // HandleOrderExecuted.
            if (DirectTrade != null)
            {
                DirectTrade.TradeExecuted += DirectTradeTradeExecuted;
            }
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Destructor.
        /// </summary>
        ~OrderTradeLogic()
        {
            // Finalizer path: Dispose(bool) acts only when disposing is true, so nothing is
            // unsubscribed or released from here.
            Dispose(false);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// SetOrder() status returned.
        /// </summary>
        protected enum SetOrderStatus
        {
            /// <summary>
            /// Order has been placed.
            /// </summary>
            OK,
            /// <summary>
            /// An acknowledgement is still outstanding.
            /// </summary>
            WaitForResponse,
            /// <summary>
            /// The order cannot be processed fopr placing/changing so the operation has failed.
            /// </summary>
            Failed
        }

        /// <summary>
        /// Gets a value indicating wether Dispose has been called already and the object is marked for disposal.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Generated if the obhect has been disposed.</exception>
        protected bool IsDisposed
        {
            // Set only by Dispose(), after Dispose(true) has finished.
            get;
            private set;
        }

        /// <summary>
        /// Throws an if the object has already been disposed.
        /// </summary>
        private void CheckNotDisposed()
        {
            // Guards the event handlers and the OrderTrade/DirectTrade getters, so callbacks that
            // arrive after disposal throw ObjectDisposedException instead of touching released
            // state.
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        public void Dispose()
        {
            // IsDisposed is set only after Dispose(true) completes. That lets Dispose(bool) pass
            // its !IsDisposed check and use the OrderTrade/DirectTrade getters, which throw once
            // the flag is set.
            Dispose(true);
            IsDisposed = true;
        }

        /// <summary>
        /// The strategy is stored and applied only to items later built by CreateDefaultOrder.
        /// Items that already exist keep their strategy.
        /// </summary>
        public void SetPriceValueFormatUpdateStrategy(IPriceValueFormatStrategy priceValueFormatUpdateStrategy)
        {
            _defaultPriceValueUpdateStrategy = priceValueFormatUpdateStrategy;
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose() sees IsDisposed true and does nothing, so handlers are removed
            // only once.
            if (disposing && !IsDisposed)
            {
                // The item slots themselves are not cleared. Only this object's handlers are
                // removed from them.
                if (OrderPrimary != null)
                {
                    OrderPrimary.PropertyChanged -= OrderItemPropertyChanged;
                    OrderPrimary.ValidationNeeded -= OrderItemValidationNeeded;
                }
                if (OrderSecondaryOco != null)
                {
                    OrderSecondaryOco.PropertyChanged -= OrderItemPropertyChanged;
                    OrderSecondaryOco.ValidationNeeded -= OrderItemValidationNeeded;
                }
                if (OrderSecondaryTakeProfit != null)
                {
                    OrderSecondaryTakeProfit.PropertyChanged -= OrderItemPropertyChanged;
                    OrderSecondaryTakeProfit.ValidationNeeded -= OrderItemValidationNeeded;
                }
                if (OrderSecondaryStopLoss != null)
                {
                    OrderSecondaryStopLoss.PropertyChanged -= OrderItemPropertyChanged;
                    OrderSecondaryStopLoss.ValidationNeeded -= OrderItemValidationNeeded;
                }
                if (OrderTrade != null)
                {
                    OrderTrade.RequestChangeOrderRejected -= OrderRequestChangeOrderRejected;
                    OrderTrade.RequestPlaceOrderRejected -= OrderRequestPlaceOrderRejected;
                    OrderTrade.OrderPlaced -= OrderPlacedOrChanged;
                    OrderTrade.OrderCanceled -= OrderCanceled;
                    OrderTrade.RequestCancelOrderRejected -= OrderRequestCanceledOrderRejected;
                }
                if (DirectTrade != null)
                {
                    DirectTrade.TradeExecuted -= DirectTradeTradeExecuted;
                }
                if (_positionsAndOrdersCache != null)
                {
                    // UnsubscribeAll removes every cache subscription this object made. Nulling
                    // the field makes late cache callbacks return at their null check.
                    _positionsAndOrdersCache.UnsubscribeAll(this);
                    _positionsAndOrdersCache = null;
                }
                if (TradeLogic != null)
                {
                    TradeLogic.PropertyChanged -= TradeLogicPropertyChanged;
                    TradeLogic.UserMessage -= TradeLogicShowUserMessage;
                    TradeLogic.TradeDataUpdated -= TradeLogicTradeDataUpdated;
                    // The TradeLogic is disposed only when this object owns it. A trade logic
                    // passed in by a caller survives and only loses the handlers added in the
                    // constructor.
                    if (IsOwnerOfTradeLogic)
                    {
                        TradeLogic.Dispose();
                    }
                    TradeLogic = null;
                }
                _connection = null;
            }
        }
        /// <summary>
        /// EventArgs here is the file's alias for EventArgs&lt;int&gt;, which PrimaryOrderClosed
        /// uses to carry the closed order id.
        /// </summary>
        public event EventHandler? DataChanged;
        public event EventHandler? OrdersRejected;
        public event EventHandler? OrdersPlaced;
        public event EventHandler<EventArgs>? PrimaryOrderClosed;
        public event EventHandler? OrdersChanged;
        public event EventHandler? ModeChanged;
        public event EventHandler? BidAskChanged;
        public event EventHandler<MessageEventArgs>? UserMessage;
        public event EventHandler? ValidationResultChanged;
        public event EventHandler<ApproveOrdersEventArgs>? ApproveOrders;
        public event EventHandler? BeforeBeginExecuteOrders;
        #endregion

        #region OrderTradeLogic

        /// <summary>
        /// Preference order: Day, then GoodUntilCancel, then the first supported duration. If the
        /// trade logic reports none (for example no TradeLogic at all), it falls back to Day.
        /// </summary>
        protected virtual OrderDuration DefaultDuration
        {
            get
            {
                if (IsSupportedOrderDuration(DurationType.Day))
                {
                    return new OrderDuration(DurationType.Day, DateTime.MinValue, DurationPeriod.None);
                }
                if (IsSupportedOrderDuration(DurationType.GoodUntilCancel))
                {
                    return new OrderDuration(DurationType.GoodUntilCancel, DateTime.MinValue, DurationPeriod.None);
                }
                // For example, supported durations [GoodUntilDate] give GoodUntilDate. A null or
                // empty list gives Day even though Day is not supported.
                return new OrderDuration(SupportedOrderDurations != null && SupportedOrderDurations.Length != 0 ? SupportedOrderDurations[0] : DurationType.Day);
            }
        }

        /// <summary>
        /// Type given to new primary orders by CreatePrimaryOrder. Derived classes may override it.
        /// </summary>
        protected virtual OrderType DefaultOrderType => OrderType.Limit;

        /// <summary>
        /// Sends one item to the trade logic. It returns the request result, or false after logging
        /// an ArgumentException or any non-critical exception, and BeginExecuteQueuedOrder turns
        /// false into OnOrdersRejected.
        /// </summary>
        protected virtual bool ProcessOrder(IOpenOrderItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            /** Note: If the order is not yet placed we must not check for the Active property first
            * because we want to switch to delete the item if it's currently not active, but needs
            * to be placed! That's why we first check for an existing order ID! */
            CurrentOrder = item;
            try
            {
                // An item that already has a server id but was deactivated is cancelled. For
                // example, OrderId 4711 with Active false becomes RequestCancelOrder(4711), while
                // OrderId 0 always goes to place-or-change.
                if (item.OrderId > 0 && !item.Active)
                {
                    return TradeLogic.RequestCancelOrder(item.OrderId);
                }
                // The entry context passed with every order comes from PrimaryOrPosition, so a
                // TP/SL is sent with its parent's details. OriginalOrder lets the trade logic
                // decide between a new placement and a change.
                return TradeLogic.RequestPlaceOrChangeOrder(item.GetOrderParameters(), false, false, RelatedOrderInfo.Create(RelatedOrdersValidationItem), item.OriginalOrder);
            }
            catch (ArgumentException ex)
            {
                ClientStation.Log!.Error($"{nameof(OrderTradeLogic)}.{nameof(ProcessOrder)}() - error changing/placing order", ex);
            }
            catch (Exception ex)
            {
                // Critical exceptions (as classified by Util.IsCriticalException) are rethrown.
                // Everything else is logged and reported as a failed send.
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }
                ClientStation.Log!.Error($"{nameof(OrderTradeLogic)}.{nameof(ProcessOrder)}() - error changing/placing order", ex);
            }
            return false;
        }

        /// <summary>
        /// Loads one item into the trade logic inside a BeginChanges/EndChanges batch, so the trade
        /// logic recalculates once. The result is WaitForResponse when EndChanges returns true, OK
        /// otherwise, and Failed when an ArgumentException escapes.
        /// </summary>
        protected virtual SetOrderStatus SetOrder(IOpenOrderItem? item)
        {
            SetOrderStatus result;
            try
            {
                // Posting an empty Info message clears the current user message, unless
                // _suppressOnUserMessageClearing blocks it.
                OnUserMessage(this, new MessageEventArgs(string.Empty, MessageType.Info));

                try
                {
                    TradeLogic.BeginChanges();

                    SetOrderCommon();

                    // Without an account, instrument or item, nothing is loaded and trading is
                    // switched off in the trade logic. RequestPriceUpdate uses this with a null
                    // item to erase the trade logic's order.
                    if (!string.IsNullOrEmpty(Account) && Instrument != null && item != null)
                    {
                        // The position flag is set before side, amount and type, so the later
                        // setters see the right mode; SetOrderDurationTypePrices also branches on
                        // it.
                        TradeLogic.OrderRepresentsPosition = item.IsPosition;
                        SetOrderSide(item);
                        SetOrderAmount(item);
                        SetOrderDurationTypePrices(item);
                        SetOrderRelations(item);
                    }
                    else
                    {
                        TradeLogic.IsTradingEnabled = false;
                    }
                }
                finally
                {
                    // We must at least try to invoke the trade logic to clear its state
                    result = TradeLogic.EndChanges() ? SetOrderStatus.WaitForResponse : SetOrderStatus.OK;
                }
            }
            catch (ArgumentException ex)
            {
                // This catch also covers an ArgumentException from EndChanges in the finally
                // block. In both cases the status becomes Failed and the message is shown to the
                // user.
                ClientStation.Log!.Error($"{GetType().Name}.{nameof(SetOrder)}() - Error setting order parameters", ex);
                OnUserMessage(ex.Message, MessageType.Error);
                result = SetOrderStatus.Failed;
            }
            return result;
        }

        protected virtual void SetInstrument(string symbol, InstrumentTypes instrumentType)
        {
            // Goes through the Instrument setter, which resets every item and triggers a price
            // update.
            Instrument = ClientStation.Shell!.Instruments.GetInstrument(symbol, instrumentType);
        }

        #endregion

        #region IOrderTradeLogic Members

        /// <summary>
        /// Determines whether TradeLogic can be disposed.
        /// </summary>
        protected bool IsOwnerOfTradeLogic
        {
            // Defaults to false. Dispose(bool) disposes TradeLogic only when a derived class has
            // set this.
            get;
            set;
        }

        /// <summary>
        /// Gets the order trade object portion of the trade obejct.
        /// </summary>
        private IOrderTrade OrderTrade
        {
            get
            {
                // Throws after disposal, so Dispose(bool) must use this before IsDisposed is set.
                CheckNotDisposed();
                return TradeLogic?.TradeObjectBase as IOrderTrade;
            }
        }

        /// <summary>
        /// Gets the direct trade object portion of the trade obejct.
        /// </summary>
        private IDirectTrade DirectTrade
        {
            get
            {
                CheckNotDisposed();
                return TradeLogic?.TradeObjectBase as IDirectTrade;
            }
        }

        /// <summary>
        /// Gets the Connection object to trade.
        /// </summary>
        private IConnection Connection => _connection;

        /// <summary>
        /// Set once in the constructor and cleared in Dispose(bool). Most members below dereference
        /// it without a null check.
        /// </summary>
        public ITradeLogic TradeLogic { get; private set; }

        /// <summary>
        /// Write-only pass-through to the trade logic.
        /// </summary>
        public List<Account> AllocatedAccounts
        {
            set
            {
                TradeLogic.AllocatedAccounts = value;
            }
        }

        /// <summary>
        /// Gets the relations types supported by the current instrument.
        /// </summary>
        public OrderRelationTypes SupportedOrderRelations => _supportedOrderRelations;

        /// <summary>
        /// Gets a list of all types of order that are supported by the currently selected instrument.
        /// If requesting this information when the instrument is not known (i.e. after construction or
        /// when the order state is "Unsupported Insrument", an empty list will be returned.
        /// </summary>
        public OrderType[] SupportedOrderTypes => GetSupportedOrderTypes(Instrument, TradeSubType);

        /// <summary>
        /// Works for any instrument and subtype, not only the current ones. Without a TradeLogic it
        /// returns the shared empty array rather than null.
        /// </summary>
        public OrderType[] GetSupportedOrderTypes(InstrumentData instrument, TradeSubTypes tradeSubType)
        {
            if (TradeLogic == null)
            {
                return Dalneza.FrontEnd.ClientStation.TradeLogic.EmptyOrderTypes;
            }
            return TradeLogic.GetSupportedOrderTypes(instrument, tradeSubType);
        }

        /// <summary>
        /// Gets the list of order duration types supported by the currently selected instrument.
        /// </summary>
        public DurationType[] SupportedOrderDurations => TradeLogic == null ? Dalneza.FrontEnd.ClientStation.TradeLogic.EmptyOrderDurations : TradeLogic.SupportedOrderDurations;

        public DurationType[] GetSupportedOrderDurations(InstrumentData instrument, TradeSubTypes tradeSubType)
        {
            if (TradeLogic == null)
            {
                return Dalneza.FrontEnd.ClientStation.TradeLogic.EmptyOrderDurations;
            }
            return TradeLogic.GetSupportedDurationTypes(instrument, tradeSubType);
        }

        /// <summary>
        /// False without a TradeLogic, which also makes DefaultDuration fall through to its
        /// list-based fallback.
        /// </summary>
        public bool IsSupportedOrderDuration(DurationType orderDuration)
        {
            if (TradeLogic == null)
            {
                return false;
            }
            return TradeLogic.IsSupportedOrderDuration(orderDuration);
        }

        /// <summary>
        /// These format members forward straight to TradeLogic, which must be set.
        /// </summary>
        public AmountInputFormat[] SupportedAmountValueFormats => TradeLogic.SupportedAmountValueFormats;

        public bool EnableAdvancedAmountValueFormats
        {
            get
            {
                return TradeLogic.EnableAdvancedAmountValueFormats;
            }
            set
            {
                TradeLogic.EnableAdvancedAmountValueFormats = value;
            }

        }
        public PriceValueFormat[] SupportedPriceValueFormats => TradeLogic.SupportedPriceValueFormats;
        public bool EnableAdvancedPriceValueFormats
        {
            get
            {
                return TradeLogic.EnableAdvancedPriceValueFormats;
            }
            set
            {
                TradeLogic.EnableAdvancedPriceValueFormats = value;
            }
        }

        /// <summary>
        /// The primary always gets the amount. An active primary ends the method there; its
        /// secondaries are then synchronised through the AmountValue property change handled in
        /// OrderItemPropertyChanged. Only without an active primary (for example in position mode)
        /// are OCO, SL and TP set directly.
        /// </summary>
        public void SetAmount(double amountValue, AmountInputFormat amountValueFormat)
        {
            if (OrderPrimary != null)
            {
                OrderPrimary.SetAmount(amountValue, amountValueFormat);
            }
            if (OrderPrimary != null && OrderPrimary.Active)
            {
                return;
            }
            if (OrderSecondaryOco != null)
            {
                OrderSecondaryOco.SetAmount(amountValue, amountValueFormat);
            }
            if (OrderSecondaryStopLoss != null)
            {
                OrderSecondaryStopLoss.SetAmount(amountValue, amountValueFormat);
            }
            if (OrderSecondaryTakeProfit != null)
            {
                OrderSecondaryTakeProfit.SetAmount(amountValue, amountValueFormat);
            }
        }

        /// <summary>
        /// Sets the new supported order relations and fires off PropertyChanged for SupportedOrderRelations.
        /// </summary>
        private void SetSupportedOrderRelations(OrderRelationTypes supportedRelations)
        {
            // Only an actual change runs OnSupportedOrderRelationsChanged, which may switch Mode
            // or deactivate items.
            if (_supportedOrderRelations != supportedRelations)
            {
                _supportedOrderRelations = supportedRelations;
                OnSupportedOrderRelationsChanged();
            }
        }

        /// <summary>
        /// Recomputes the relations from instrument, order state, position and netting mode. Called
        /// after trade logic type changes, item activation or order type changes, and at the end of
        /// DeferChanges.
        /// </summary>
        protected virtual void UpdateSupportedOrderRelations()
        {
            OrderRelationTypes supportedRelations = GetSupportedOrderRelations();
            SetSupportedOrderRelations(supportedRelations);
        }

        /// <summary>
        /// Gets a combined bit-field indicating which order relations are currently supported regarding the selected instrument,
        /// trade subtype, account and allocation key settings.
        /// </summary>
        /// <returns>Combined bit-field indicating which order relations are currently supported. If no order relations are supported,
        /// this method returns zero</returns>
        private OrderRelationTypes GetSupportedOrderRelations()
        {
            // Without a valid instrument no relation is allowed, which makes
            // OnSupportedOrderRelationsChanged return early.
            if (Instrument == null || !Instrument.IsValid)
            {
                return OrderRelationTypes.None;
            }

            // Position mode is simply a non-null Position; the primary may still be set alongside
            // it.
            bool isPositio0nMode = Position != null;
            // A primary that already exists on the server and has fills keeps the relations it was
            // placed with instead of those the instrument allows.
            if (OrderPrimary != null && OrderPrimary.OrderId != 0 && OrderPrimary.AmountFilled > 0)
            {
                switch (OrderPrimary.OrderRelation)
                {
                    case OpenOrderRelation.None:
                        return OrderRelationTypes.None;
                    case OpenOrderRelation.OCO:
                        if (!isPositio0nMode)
                        {
                            return OrderRelationTypes.OCO;
                        }
                        return OrderRelationTypes.Related;

                    case OpenOrderRelation.IfDoneOco:
                    case OpenOrderRelation.IfDoneSlave:
                    case OpenOrderRelation.IfDoneLimit:
                        // If-done families allow Dependent alone until both related ids exist,
                        // then Dependent plus OCO. For example, RelatedOrderId 300 and
                        // SecondRelatedOrderId 0 give Dependent only.
                        if (OrderPrimary.RelatedOrderId == 0 || OrderPrimary.SecondRelatedOrderId == 0)
                        {
                            return OrderRelationTypes.Dependent;
                        }
                        return OrderRelationTypes.Dependent | OrderRelationTypes.OCO;
                    default:
                        return OrderRelationTypes.None;
                }
            }
            // Outside position mode, trailing stop primary orders do not support dependent orders.
            OrderRelationTypes supported = Instrument.GetOrderRelationTypes(TradeSubType);
            // Outside position mode, a trailing-stop primary loses Dependent. For example,
            // Limit|OCO|Dependent from the instrument becomes Limit|OCO.
            if (!isPositio0nMode && OrderPrimary != null && TradeHelper.IsTrailingStopOrder(OrderPrimary.OrderType))
            {
                supported &= ~OrderRelationTypes.Dependent;
            }
            // In position mode, an owner in intraday netting loses both Dependent and Related, so
            // no TP/SL can be attached to that position.
            if (IsOwnerInIntradayNettingMode && isPositio0nMode)
            {
                supported &= ~(OrderRelationTypes.Dependent | OrderRelationTypes.Related);
            }
            return supported;
        }

        public bool IsEditingPositionRelatedOrders
        {
            get;
            set;
        }

        public bool IsOwnerInIntradayNettingMode
        {
            get
            {
                // False without a trade logic, without client information, or without an account.
                // Otherwise the account's client must report Intraday netting.
                if (TradeLogic == null || TradeLogic.ClientInformation == null || string.IsNullOrEmpty(Account))
                {
                    return false;
                }

                Client client = TradeLogic.ClientInformation.GetClient(Account);
                return client != null && client.NettingMode == PositionNettingMode.Intraday;
            }
        }


        /// <summary>
        /// This method has to be called when the supported order relations change.
        /// <para> 1.) In case that the Mode = IfDoneOco but the Dependent flag is not set, we switch back to mode Primary. </para>
        /// <para> 2.) In case that the Mode = IfDoneOco but the OCO flag is not set, we deactivate the take profit or stop loss order that is not yet placed.</para>
        /// <para> 3.) In case that the Mode = Oco but the OCO flag is not set, we switch back to mode Primary. </para>
        /// <para> 4.) In case that the Mode = StopLossTakeProfitOnly but the Related flag is not set, we deactivate the take profit or stop loss order
        /// that is not yet placed.</para>
        /// </summary>
        private void OnSupportedOrderRelationsChanged()
        {
            // A change to None adjusts nothing and raises no PropertyChanged for
            // SupportedOrderRelations.
            OrderRelationTypes supportedOrderRelationTypes = SupportedOrderRelations;
            if (supportedOrderRelationTypes == OrderRelationTypes.None)
            {
                return;
            }

            // Outside position mode, a mode whose relation is gone falls back to Primary. In
            // IfDoneOco without OCO, one of the two children is deactivated instead.
            bool isPositionMode = Position != null;
            bool updateSecondaryOrders = false;
            if (!isPositionMode)
            {
                if (Mode == OrderTradeLogicMode.IfDoneOco)
                {
                    if ((supportedOrderRelationTypes & OrderRelationTypes.Dependent) == 0)
                    {
                        // Goes through the Mode setter, which reactivates and reconfigures items
                        // for Primary.
                        Mode = OrderTradeLogicMode.Primary;
                    }
                    else if ((supportedOrderRelationTypes & OrderRelationTypes.OCO) == 0)
                    {
                        updateSecondaryOrders = true;
                    }
                }
                else if (Mode == OrderTradeLogicMode.Oco && (supportedOrderRelationTypes & OrderRelationTypes.OCO) == 0)
                {
                    Mode = OrderTradeLogicMode.Primary;
                }
            }
            else if (Mode == OrderTradeLogicMode.StopLossTakeProfitOnly && (supportedOrderRelationTypes & OrderRelationTypes.Related) == 0)
            {
                updateSecondaryOrders = true;
            }


            // Only a leg that is active but not yet placed is deactivated, and only when the other
            // leg exists or is active. Placed legs are never touched here.
            if (updateSecondaryOrders)
            {
                bool tpExists = OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.OrderId != 0;
                bool isTpActive = OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active;
                bool slExists = OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.OrderId != 0;
                bool isSlActive = OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active;
                // For example, SL active with OrderId 0 and TP placed with OrderId 900: the SL is
                // deactivated so only the already placed TP remains.
                if (isSlActive && !slExists && (tpExists || isTpActive))
                {
                    // Only TP existing, deactivate SL
                    if (OrderSecondaryStopLoss != null)
                        OrderSecondaryStopLoss.Active = false;
                }
                else if (isTpActive && !tpExists && slExists)
                {
                    // Only SL exists, deactivate TP
                    if (OrderSecondaryTakeProfit != null)
                        OrderSecondaryTakeProfit.Active = false;
                }
            }

            // Raised only after any Mode switch or deactivation has taken effect.
            OnPropertyChanged(PropertyNameSupportedOrderRelations);
        }

        /// <summary>
        /// True if any entry is a stop-type order by TradeHelper.IsStopOrder; an empty array gives
        /// false.
        /// </summary>
        public static bool IncludeStopOrders(OrderType[] orderTypes)
        {
            return orderTypes.Any(TradeHelper.IsStopOrder);
        }

        /// <summary>
        /// True when a position is shown together with an active, already placed market primary.
        /// </summary>
        public bool IsClosePositionMode
        {
            get
            {
                return Position != null && OrderPrimary != null && OrderPrimary.Active && OrderPrimary.OrderId != 0 &&
                    TradeHelper.IsMarketOrder(OrderPrimary.OrderType);
            }
        }

        public PositionInfo? RelatedPosition { get; set; }

        /// <summary>
        /// Gets the primary order of the prepared order, otherwise, the position
        /// if a position is set.
        /// </summary>
        private IOpenOrderItem? PrimaryOrPosition => _orderPrimary ?? _position;
        /// <summary>
        /// Setting a position is one-way for primary and OCO: both slots are cleared while TP/SL
        /// stay and become position-related. There is no equality check, so setting the same
        /// position again refreshes the position list again.
        /// </summary>
        public IOpenOrderItem? Position
        {
            get
            {
                return _position;
            }
            set
            {
                // The field is assigned first, so the setters called below see position mode.
                _position = value;
                if (_position != null)
                {
                    OrderPrimary = null;
                    OrderSecondaryOco = null;

                    RequestPriceUpdate(AutoSuggestOrderPrices.None, false, true); // Never change order prices while a position editor is active
                    // Requests the account's positions.
                    // PositionsAndOrdersCachePositionssListUpdated then copies amounts, prices and
                    // related ids from the server.
                    if (!string.IsNullOrEmpty(Account) && _positionsAndOrdersCache != null)
                    {
                        _positionsAndOrdersCache.RefreshPositionsList(Account, PositionsAndOrdersCachePositionssListUpdated, null, true, -1);
                    }
                }
                else
                {
                    // Leaving position mode stops the position updates. The orders-list
                    // subscription from the constructor stays.
                    _positionsAndOrdersCache?.UnsubscribePositionsListUpdated(PositionsAndOrdersCachePositionssListUpdated);
                }
            }
        }

        /// <summary>
        /// Read-only view of the item whose server request is in flight.
        /// </summary>
        public IOpenOrderItem? WorkingOrder => CurrentOrder;

        /// <summary>
        /// Set by ProcessOrder before each request. The placed, cancelled and executed callbacks
        /// apply their result to this item.
        /// </summary>
        protected IOpenOrderItem? CurrentOrder { get; set; }

        /// <summary>
        /// Each setter swaps handler subscriptions. Only ValidationNeeded is added here;
        /// PropertyChanged is added by SetEvents when the item is created, yet both are removed
        /// when the item leaves the slot.
        /// </summary>
        public IOpenOrderItem? OrderPrimary
        {
            get
            {
                return _orderPrimary;
            }
            private set
            {
                if (!ReferenceEquals(_orderPrimary, value))
                {
                    if (_orderPrimary != null)
                    {
                        _orderPrimary.ValidationNeeded -= OrderItemValidationNeeded;
                        _orderPrimary.PropertyChanged -= OrderItemPropertyChanged;
                    }
                    _orderPrimary = value;
                    if (_orderPrimary != null)
                    {
                        // A primary that does not belong to a position ends position mode. One
                        // with a RelatedPositionId keeps the position beside it.
                        if (_orderPrimary.RelatedPositionId == 0)
                        {
                            Position = null;
                        }
                        _orderPrimary.ValidationNeeded += OrderItemValidationNeeded;
                        // None means prices are not re-suggested; the trade logic is only reloaded
                        // with the new item.
                        RequestPriceUpdate(AutoSuggestOrderPrices.None, false, true);
                    }
                }
            }
        }
        public IOpenOrderItem? OrderSecondaryOco
        {
            get
            {
                return _orderSecondaryOco;
            }
            private set
            {
                if (!ReferenceEquals(_orderSecondaryOco, value))
                {
                    if (_orderSecondaryOco != null)
                    {
                        _orderSecondaryOco.ValidationNeeded -= OrderItemValidationNeeded;
                        _orderSecondaryOco.PropertyChanged -= OrderItemPropertyChanged;
                    }
                    _orderSecondaryOco = value;
                    if (_orderSecondaryOco != null)
                    {
                        // An OCO partner always ends position mode, since OCO is paired with a
                        // primary here.
                        Position = null;
                        _orderSecondaryOco.ValidationNeeded += OrderItemValidationNeeded;
                    }
                }
            }
        }
        public IOpenOrderItem? OrderSecondaryTakeProfit
        {
            get
            {
                return _orderSecondaryTakeProfit;
            }
            private set
            {
                if (!ReferenceEquals(_orderSecondaryTakeProfit, value))
                {
                    if (_orderSecondaryTakeProfit != null)
                    {
                        _orderSecondaryTakeProfit.ValidationNeeded -= OrderItemValidationNeeded;
                        _orderSecondaryTakeProfit.PropertyChanged -= OrderItemPropertyChanged;
                    }
                    _orderSecondaryTakeProfit = value;
                    if (_orderSecondaryTakeProfit != null)
                    {
                        // TP and SL do not touch Position, because they are the items that may
                        // hang off a position.
                        _orderSecondaryTakeProfit.ValidationNeeded += OrderItemValidationNeeded;
                    }
                }
            }
        }
        public IOpenOrderItem? OrderSecondaryStopLoss
        {
            get
            {
                return _orderSecondaryStopLoss;
            }
            private set
            {
                if (!ReferenceEquals(_orderSecondaryStopLoss, value))
                {
                    if (_orderSecondaryStopLoss != null)
                    {
                        _orderSecondaryStopLoss.ValidationNeeded -= OrderItemValidationNeeded;
                        _orderSecondaryStopLoss.PropertyChanged -= OrderItemPropertyChanged;
                    }
                    _orderSecondaryStopLoss = value;
                    if (_orderSecondaryStopLoss != null)
                    {
                        _orderSecondaryStopLoss.ValidationNeeded += OrderItemValidationNeeded;
                    }
                }
            }
        }

        /// <summary>
        /// Marks an execution batch. It also switches the suppression of empty messages on or off
        /// and tells the trade logic that working bypasses its enable-before-order step.
        /// </summary>
        public bool Working
        {
            get
            {
                return _working;
            }
            private set
            {
                if (_working != value)
                {
                    _working = value;
                    _suppressOnUserMessageClearing = value;
                    TradeLogic.WorkingBypassesEnableBeforeOrder = _working;
                    // When work ends while trade-data updates are deferred, one deferral level is
                    // closed, which may run OnTradeDataUpdated.
                    if (!_working && IsTradeDataUpdatedDefered)
                    {
                        DeferTradeDataUpdated(false);
                    }
                }
            }

        }

        /// <summary>
        /// Invalid modes are handled in two ways: IfDoneOco or Oco without the needed relation are
        /// ignored silently, while StopLossTakeProfitOnly without any allowed relation throws. All
        /// checks are skipped while Instrument is null.
        /// </summary>
        public OrderTradeLogicMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                if (_mode != value && _modeChangeAllowed)
                {
                    if (Instrument != null)
                    {
                        OrderRelationTypes supported = GetSupportedOrderRelations();
                        if (value == OrderTradeLogicMode.StopLossTakeProfitOnly)
                        {
                            // Throws only if neither of two paths is open. The first is a position
                            // that already has related orders, or an instrument that allows
                            // Related or DependentRelated. The second is a primary order together
                            // with Dependent support.
                            if (Position == null || (Position.RelatedOrderId == 0 && Position.SecondRelatedOrderId == 0 &&
                                (supported & (OrderRelationTypes.Related | OrderRelationTypes.DependentRelated)) == 0))
                            {
                                // in this case related orders are not allowed for the order and instrument type combination
                                if (OrderPrimary == null || (supported & OrderRelationTypes.Dependent) != OrderRelationTypes.Dependent)
                                {
                                    throw new ClientStationException(ClientStation.Strings.ErrorPositionRelatedOrdersNotSupported);
                                }
                            }
                        }
                        if (value == OrderTradeLogicMode.IfDoneOco && (supported & OrderRelationTypes.Dependent) == 0)
                        {
                            // in this case if done oco orders are not allowed for the order and instrument type combination
                            return;
                        }
                        if (value == OrderTradeLogicMode.Oco && (supported & OrderRelationTypes.OCO) == 0)
                        {
                            // in this case oco orders are not allowed for the order and instrument type combination
                            return;
                        }
                    }

                    // Order matters: SelectionUpdated creates and activates items first, then
                    // listeners hear ModeChanged, then supported types are pushed to the now
                    // active items, and relations are set last because they depend on the Active
                    // flags.
                    _mode = value;
                    SelectionUpdated();
                    OnModeChanged();
                    UpdateSupportedOrderTypes();
                    SetWantedOrderRelations();
                }
            }
        }

        /// <summary>
        /// Only the flag is changed; no mode or item state is re-evaluated when it flips.
        /// </summary>
        public bool ModeChangeAllowed
        {
            get
            {
                return _modeChangeAllowed;
            }
            set
            {
                if (_modeChangeAllowed != value)
                {
                    _modeChangeAllowed = value;
                }
            }
        }

        /// <summary>
        /// Sets the relation each item should carry for the current mode, based on which items are
        /// active. The final relation ids are set later by SetOrderRelation during execution.
        /// </summary>
        protected virtual void SetWantedOrderRelations()
        {
            if (PrimaryOrPosition == null)
            {
                return;
            }
            switch (Mode)
            {
                case OrderTradeLogicMode.Primary:
                    if (OrderPrimary != null)
                    {
                        OrderPrimary.OrderRelation = OpenOrderRelation.None;
                    }
                    break;
                // Two active children become IfDoneLimit, so they cancel each other once the entry
                // fills. A single child is IfDoneSlave. The primary is IfDoneOco in both cases.
                case OrderTradeLogicMode.IfDoneOco:
                    if (OrderSecondaryTakeProfit != null && OrderSecondaryStopLoss != null && OrderSecondaryTakeProfit.Active && OrderSecondaryStopLoss.Active)
                    {
                        OrderSecondaryTakeProfit.OrderRelation = OpenOrderRelation.IfDoneLimit;
                        OrderSecondaryStopLoss.OrderRelation = OpenOrderRelation.IfDoneLimit;
                    }
                    else
                    {
                        if (OrderSecondaryTakeProfit != null)
                            OrderSecondaryTakeProfit.OrderRelation = OpenOrderRelation.IfDoneSlave;
                        if (OrderSecondaryStopLoss != null)
                            OrderSecondaryStopLoss.OrderRelation = OpenOrderRelation.IfDoneSlave;
                    }
                    if (OrderPrimary != null)
                        OrderPrimary.OrderRelation = OpenOrderRelation.IfDoneOco;
                    break;
                case OrderTradeLogicMode.Oco:
                    // OCO is marked on both sides only when both are active. Otherwise both revert
                    // to None, so a dropped partner does not leave a one-sided OCO.
                    if (OrderPrimary != null && OrderSecondaryOco != null && OrderPrimary.Active && OrderSecondaryOco.Active)
                    {
                        OrderSecondaryOco.OrderRelation = OpenOrderRelation.OCO;
                        OrderPrimary.OrderRelation = OpenOrderRelation.OCO;
                    }
                    else
                    {
                        if (OrderSecondaryOco != null)
                            OrderSecondaryOco.OrderRelation = OpenOrderRelation.None;
                        if (OrderPrimary != null)
                            OrderPrimary.OrderRelation = OpenOrderRelation.None;
                    }
                    break;
                case OrderTradeLogicMode.StopLossTakeProfitOnly:
                    // Position-only TP and SL become OCO with each other when both are active. A
                    // lone leg stands alone with None.
                    if (OrderSecondaryTakeProfit != null && OrderSecondaryStopLoss != null && OrderSecondaryTakeProfit.Active && OrderSecondaryStopLoss.Active)
                    {
                        OrderSecondaryTakeProfit.OrderRelation = OpenOrderRelation.OCO;
                        OrderSecondaryStopLoss.OrderRelation = OpenOrderRelation.OCO;
                    }
                    else
                    {
                        if (OrderSecondaryTakeProfit != null)
                            OrderSecondaryTakeProfit.OrderRelation = OpenOrderRelation.None;
                        if (OrderSecondaryStopLoss != null)
                            OrderSecondaryStopLoss.OrderRelation = OpenOrderRelation.None;
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Text shown after a rejection. It is emptied when execution starts, after success, after
        /// closure and after external changes.
        /// </summary>
        public string? RejectReasonText { get; private set; }

        /// <summary>
        /// Formats place order error message.
        /// </summary>
        /// <param name="reason">A Reason of the Error.</param>
        /// <param name="instrument">An Instrument whose price is to be placed.</param>
        /// <param name="buySell">Buy or Sell.</param>
        /// <param name="orderType">Type of an order.</param>
        /// <param name="amount">An amount of order.</param>
        /// <param name="price">Price of instrument.</param>
        /// <returns>Formatted Place Order error message.</returns>
        private string FormatPlaceOrderErrorDetails(RejectReason reason, InstrumentData instrument, BuySellType buySell, OrderType orderType, double amount, double price)
        {
            // Builds "reason (side amount @ price type)" for priced orders. Market orders omit the
            // "@ price" part, because they carry no price.
            string rejection = Connection.GetRejectReasonText(reason);
            string buySellString = StringHelper.GetString(buySell);

            string amountDescription = Formatting.FormatAmount(amount);
            string priceString = Formatting.FormatOrderPrice(price, instrument, PriceValidity.None);
            string orderTypeString = StringHelper.GetString(orderType, instrument);

            string formattedErrorMessage;
            if (orderType != OrderType.Market)
            {
                formattedErrorMessage = string.Format("{0} ({1} {2} @ {3} {4})", rejection, buySellString, amountDescription, priceString, orderTypeString);

            }
            else
            {
                formattedErrorMessage = string.Format("{0} ({1} {2} {3})", rejection, buySellString, amountDescription, orderTypeString);
            }

            return formattedErrorMessage;
        }

        /// <summary>
        /// Every existing item is told about the new account.
        /// </summary>
        public string? Account
        {
            get
            {
                return _account;
            }
            set
            {
                if (_account != value)
                {
                    _account = value;
                    if (OrderPrimary != null) { OrderPrimary.OnAccountChanged(value); }
                    if (OrderSecondaryOco != null) { OrderSecondaryOco.OnAccountChanged(value); }
                    if (OrderSecondaryStopLoss != null) { OrderSecondaryStopLoss.OnAccountChanged(value); }
                    if (OrderSecondaryTakeProfit != null) { OrderSecondaryTakeProfit.OnAccountChanged(value); }

                    // Both flags are true so the trade logic is reloaded even though its account
                    // now differs from this one, and so an empty account still erases the trade
                    // logic's order.
                    RequestPriceUpdate(AutoSuggestOrderPrices.None, true, true);
                    // In position mode, positions are requested again for the new account.
                    if (Position != null && !string.IsNullOrEmpty(Account) && _positionsAndOrdersCache != null)
                    {
                        _positionsAndOrdersCache.RefreshPositionsList(Account, PositionsAndOrdersCachePositionssListUpdated, null, true, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Changing the key reloads the trade logic without re-suggesting prices, then revalidates,
        /// because allocation affects related-order blocking in AddAllocationInformation.
        /// </summary>
        public AllocationKeyInfo AllocationKey
        {
            get
            {
                return _allocationKey;
            }
            set
            {
                if (_allocationKey != value)
                {
                    _allocationKey = value;
                    RequestPriceUpdate(AutoSuggestOrderPrices.None);
                    Validate();
                }
            }
        }

        /// <summary>
        /// Read by ResetAfterTrade, which clears AllocationKey after a successful batch when this
        /// is true. The constructor switches off the trade logic's flag of the same name.
        /// </summary>
        public bool ResetAllocationKeyAfterTrade
        {
            get;
            set;
        }


        /// <summary>
        /// Reads false and ignores writes when there is no TradeLogic.
        /// </summary>
        public bool AutoAllocationKeySelectionEnabled
        {
            get
            {
                return TradeLogic != null && TradeLogic.AutoAllocationKeySelectionEnabled;
            }
            set
            {
                if (TradeLogic != null && TradeLogic.AutoAllocationKeySelectionEnabled != value)
                {
                    TradeLogic.AutoAllocationKeySelectionEnabled = value;
                }
            }
        }

        /// <summary>
        /// 0 means no allocation key. OrderBlockedDueToAllocation treats any non-zero id as an
        /// allocated order.
        /// </summary>
        public int AllocationKeyId
        {
            get
            {
                if (_allocationKey == null)
                {
                    return 0;
                }
                return _allocationKey.Id;
            }
        }

        public bool PositionBuildUp
        {
            get
            {
                return _positionBuildUp;
            }
            set
            {
                if (_positionBuildUp != value)
                {
                    _positionBuildUp = value;
                    // Build up setting impacts certain prices under some circumstances, change it immediately
                    RequestPriceUpdate(AutoSuggestOrderPrices.None);
                    Validate();
                }
            }
        }


        /// <summary>
        /// Switching instrument resets every item within a nested deferral and then triggers a
        /// single price update at the end.
        /// </summary>
        public InstrumentData Instrument
        {
            get
            {
                return _instrument;
            }
            set
            {
                if (_instrument != value)
                {
                    AutoSuggestOrderPrices updatePrices;
                    try
                    {
                        // Raises the DeferChanges counter, so Validate calls triggered by item
                        // resets are held until EndInit.
                        BeginInit(); // Just in case we as well call BeginInit/EndInit ourselves.
                        // Each item also batches its own changes. The items are closed again in
                        // the finally block in the same order.
                        SafeBeginChanges(OrderPrimary);
                        SafeBeginChanges(OrderSecondaryOco);
                        SafeBeginChanges(OrderSecondaryStopLoss);
                        SafeBeginChanges(OrderSecondaryTakeProfit);

                        // We must set the trade object's (derived class) order such that Validate() that is called in related
                        // properties validates the combined primary AND secondary order we are currently preparing.
                        InstrumentData old = _instrument;
                        // The field is assigned before the items are reset, so anything they
                        // trigger already sees the new instrument.
                        _instrument = value;

                        if (OrderPrimary != null) { OrderPrimary.ResetOrderItem(value, old); }
                        if (OrderSecondaryOco != null) { OrderSecondaryOco.ResetOrderItem(value, old); }
                        if (OrderSecondaryStopLoss != null) { OrderSecondaryStopLoss.ResetOrderItem(value, old); }
                        if (OrderSecondaryTakeProfit != null) { OrderSecondaryTakeProfit.ResetOrderItem(value, old); }

                        // Re-applies the mode's active flags and creates any missing TP/SL/OCO for
                        // the new instrument.
                        SelectionUpdated();

                        // TradeLogic.Instrument still holds the previous instrument here. When one
                        // was set, every price (including user-entered ones) is re-suggested; for
                        // the very first instrument, user-entered prices are kept.
                        updatePrices = TradeLogic.Instrument != null ? AutoSuggestOrderPrices.All : AutoSuggestOrderPrices.NotPricesSetByUser;

                    }
                    finally
                    {
                        // EndInit runs before the items end their batches, so the validation that
                        // fires when the counter reaches zero happens while the items are still
                        // batching.
                        EndInit();

                        SafeEndChanges(OrderPrimary);
                        SafeEndChanges(OrderSecondaryOco);
                        SafeEndChanges(OrderSecondaryStopLoss);
                        SafeEndChanges(OrderSecondaryTakeProfit);
                    }

                    // Runs after every deferral is closed; the true/true flags push the new
                    // instrument into the trade logic even though it still differs.
                    RequestPriceUpdate(updatePrices, true, true);
                }
            }
        }

        /// <summary>
        /// Null-tolerant helpers for the four optional item slots.
        /// </summary>
        private static void SafeEndChanges(IOpenOrderItem item)
        {
            if (item != null)
            {
                item.EndChanges(false);
            }
        }

        private static void SafeBeginChanges(IOpenOrderItem item)
        {
            if (item != null)
            {
                item.BeginChanges();
            }
        }

        public bool IsTradingEnabled
        {
            get
            {
                return _isTradingEnabled;
            }
            // The value is always forwarded to the trade logic, while state updates and validation
            // run only when it actually changes.
            set
            {
                if (TradeLogic != null)
                {
                    TradeLogic.IsTradingEnabled = value;
                }
                if (value != _isTradingEnabled)
                {
                    _isTradingEnabled = value;
                    OnTradeStateUpdated();
                    Validate();
                }
            }
        }

        public virtual TradingSafetyFlags TradingSafetySettings
        {
            get
            {
                return _tradingSafetySettings;
            }
            // All flags are kept here, but only SafeActivationForGtc reaches the trade logic. For
            // example, AskForApprovalBeforeOrder|SafeActivationForGtc stores both and forwards
            // SafeActivationForGtc; the approval and amount-reset flags are acted on in this
            // class.
            set
            {
                _tradingSafetySettings = value;
                TradeLogic.TradingSafetySettings = _tradingSafetySettings & TradingSafetyFlags.SafeActivationForGtc;
            }
        }

        /// <summary>
        /// Requires: trading enabled in the trade logic, an instrument, no validation error,
        /// position relations in sync with the loaded TP/SL, the trade logic allowing placement in
        /// the current mode, no pre-trade-risk correlation on the primary, and at least one item to
        /// place, change or cancel.
        /// </summary>
        public virtual bool CanExecuteOrders
        {
            get
            {
                // An order correlated for pre-trade risk can never be executed or enabled from
                // here.
                bool isOrderCorrelated = OrderPrimary != null && (OrderPrimary.CorrelationType & CorrelationTypes.PreTradeRisk) != 0;
                if (TradeLogic.IsTradingEnabled && Instrument != null && ValidationResult.Status != ValidationStatus.Error && PositionInSyncWithOrders())
                {
                    // If related to a position then check for CanPlaceOrderInRelatedToPositionMode instead of CanPlaceOrder.
                    if ((PrimaryOrPosition != null && PrimaryOrPosition.IsPosition
                        ? TradeLogic.CanPlaceOrderInRelatedToPositionMode : TradeLogic.CanPlaceOrder)
                        && !isOrderCorrelated)
                    {
                        // The non-short-circuit "|" evaluates both properties; the result is the
                        // same as with "||".
                        return IsThereAnOrderToPlaceOrChange | IsThereAnOrderToCancel;
                    }
                }
                return false;
            }
        }

        public bool EnableBeforeOrder => TradeLogic.EnableBeforeOrder;
        /// <summary>
        /// Same gate as CanExecuteOrders, except it checks TradeLogic.CanEnableOrder and has no
        /// separate rule for position mode.
        /// </summary>
        public virtual bool CanEnableExecuteOrder
        {
            get
            {
                bool isOrderCorrelated = OrderPrimary != null && (OrderPrimary.CorrelationType & CorrelationTypes.PreTradeRisk) != 0;

                return TradeLogic.IsTradingEnabled && Instrument != null && ValidationResult.Status != ValidationStatus.Error &&
                    PositionInSyncWithOrders() && TradeLogic.CanEnableOrder && !isOrderCorrelated && (IsThereAnOrderToPlaceOrChange | IsThereAnOrderToCancel);
            }
        }

        /// <summary>
        /// Blocks execution while the TP/SL loaded here differ from the related order ids the
        /// server reports for the position. With no position it always passes. Only ids accepted by
        /// TradeHelper.IsValidId are collected.
        /// </summary>
        private bool PositionInSyncWithOrders()
        {
            if (Position == null)
            {
                return true;
            }

            List<int> relatedToPosition = new List<int>();
            if (TradeHelper.IsValidId(Position.RelatedOrderId))
            {
                relatedToPosition.Add(Position.RelatedOrderId);
            }
            if (TradeHelper.IsValidId(Position.SecondRelatedOrderId))
            {
                relatedToPosition.Add(Position.SecondRelatedOrderId);
            }

            List<int> relatedInUi = new List<int>();
            if (OrderSecondaryTakeProfit != null && TradeHelper.IsValidId(OrderSecondaryTakeProfit.OrderId))
            {
                relatedInUi.Add(OrderSecondaryTakeProfit.OrderId);
            }
            if (OrderSecondaryStopLoss != null && TradeHelper.IsValidId(OrderSecondaryStopLoss.OrderId))
            {
                relatedInUi.Add(OrderSecondaryStopLoss.OrderId);
            }

            // For example, if the position reports related ids 101 and 102 but only the TP with
            // 101 is loaded, the lists differ and execution waits for the next position update.
            return Algorithms.AreEquivalent(relatedToPosition, relatedInUi);
        }

        /// <summary>
        /// Any active item counts, including new ones not yet sent.
        /// </summary>
        private bool IsThereAnOrderToPlaceOrChange
        {
            get
            {
                return (OrderPrimary != null && OrderPrimary.Active) ||
                (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active) ||
                (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active) ||
                (OrderSecondaryOco != null && OrderSecondaryOco.Active);
            }
        }

        /// <summary>
        /// An item counts when it is still open on the server but has been deactivated;
        /// BeginExecuteOrders then queues it, and ProcessOrder cancels it.
        /// </summary>
        private bool IsThereAnOrderToCancel
        {
            get
            {
                return (OrderPrimary != null && OrderPrimary.OrderStatus == OrderStatus.Open && !OrderPrimary.Active) ||
                (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.OrderStatus == OrderStatus.Open && !OrderSecondaryTakeProfit.Active) ||
                (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.OrderStatus == OrderStatus.Open && !OrderSecondaryStopLoss.Active) ||
                (OrderSecondaryOco != null && OrderSecondaryOco.OrderStatus == OrderStatus.Open && !OrderSecondaryOco.Active);
            }
        }

        protected virtual double MarketBid
        {
            get
            {
                // Value of the last quote from OnBidAskChanged. Before any quote it is whatever an
                // empty Price holds.
                return _lastBid.Value;
            }
        }

        protected virtual double MarketAsk
        {

            get
            {
                return _lastAsk.Value;
            }
        }

        /// <summary>
        /// Only RealTime, Deferred, Indicative and Close prices allow price suggestions.
        /// UpdatePrices skips an item whose market side has any other price type.
        /// </summary>
        protected virtual bool HasValidPrice(MarketSide side)
        {
            Mits2.Communication.Clients.PriceType type = GetPriceType(side);
            return type is Mits2.Communication.Clients.PriceType.RealTime or Mits2.Communication.Clients.PriceType.Deferred or Mits2.Communication.Clients.PriceType.Indicative or Mits2.Communication.Clients.PriceType.Close;
        }

        private Mits2.Communication.Clients.PriceType GetPriceType(MarketSide side)
        {
            // For any side other than Bid or Ask, both quote types are combined with
            // TradeHelper.GetJoinedPriceType.
            return side switch
            {
                MarketSide.Bid => _lastBid.Type,
                MarketSide.Ask => _lastAsk.Type,
                _ => TradeHelper.GetJoinedPriceType(_lastBid.Type, _lastAsk.Type),
            };
        }

        public bool IsDmaPrice => TradeLogic == null ? false : TradeLogic.IsDmaPrice;

        /// <summary>
        /// TradeSubTypes.None without a trade logic, which GetSupportedOrderRelations then passes
        /// to the instrument.
        /// </summary>
        public TradeSubTypes TradeSubType => TradeLogic == null ? TradeSubTypes.None : TradeLogic.TradeSubType;

        public TradeSubTypes DefaultTradeSubType(InstrumentData instrument, string account)
        {
            return TradeLogic == null ? TradeSubTypes.None : TradeLogic.DefaultTradeSubType(instrument, account);
        }

        #endregion

        #region Handlers

        private void OnBeforeBeginExecuteOrders() => BeforeBeginExecuteOrders.SafeInvoke(this, System.EventArgs.Empty);

        /// <summary>
        /// Asks listeners to approve the batch only when an approval flag is set and someone
        /// subscribed. If nothing changed compared with the server orders, the result stays OK and
        /// execution continues at once.
        /// </summary>
        private OrderApprovalResult OnApproveOrders()
        {
            OrderApprovalResult result = OrderApprovalResult.OK;
            if ((TradingSafetySettings & (TradingSafetyFlags.AskForApprovalBeforeOrder | TradingSafetyFlags.AskForApprovalBeforeModifyingAnyWorkingOrder)) != TradingSafetyFlags.None)
            {
                bool handled = false;
                EventHandler<ApproveOrdersEventArgs>? handler = ApproveOrders;
                if (handler != null)
                {
                    handled = true;
                    // hasChange is false when every included order matches its original and no
                    // TP/SL cancellation is requested.
                    bool hasChange = GetApprovalInfo(out OrderTradeData[] approvalData, out PositionInfo? position);
                    if (hasChange)
                    {
                        ApprovalHelper helper = new ApprovalHelper(this);
                        // The three slots of approvalData may be partly null. For example, a lone
                        // primary fills only slot 0.
                        ApproveOrdersEventArgs eventArgs = new ApproveOrdersEventArgs(helper, Account, Instrument, TradeLogic.GetContractParameters(), approvalData[0], approvalData[1], approvalData[2], position, AllocationKey, PositionBuildUp);
                        handler.Invoke(this, eventArgs);

                        // Cancelling after the helper has already started execution throws,
                        // because BeginExecuteOrders cannot be undone.
                        if (eventArgs.Cancel)
                        {
                            result = OrderApprovalResult.Cancel;
                            if (helper.IsApproved)
                            {
                                throw new InvalidOperationException("Cannot cancel order approval which is already completed.");
                            }
                        }
                        else if (helper.IsApproved)
                        {
                            result = OrderApprovalResult.Done;
                        }
                        else if (eventArgs.Pending)
                        {
                            result = OrderApprovalResult.Pending;
                        }
                        else
                        {
                            // A handler that neither approved, cancelled nor deferred counts as a
                            // cancel, and the helper is disabled so it cannot approve later.
                            helper.Disable();
                            result = OrderApprovalResult.Cancel;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Virtual hook so derived classes can add details to the approval data.
        /// </summary>
        protected virtual OrderTradeInfo GetOrderTradeInfo(IOpenOrderItem item)
        {
            OrderTradeInfo orderTradeInfo = item.GetOrderTradeInfo();
            return orderTradeInfo;
        }

        /// <summary>
        /// Builds at most three approval entries: primary with OCO, primary with TP and SL, or TP
        /// and SL of a position. Each carries the relation QueueNextOrder will later assign, and
        /// placed TP/SL that were deactivated appear as cancellation entries.
        /// </summary>
        private bool GetApprovalInfo(out OrderTradeData[] orders, out PositionInfo? position)
        {
            bool hasChange = false;
            // Three is the largest combination: primary plus TP plus SL. An OCO excludes TP/SL, so
            // primary plus OCO uses two.
            orders = new OrderTradeData[3]; // Maximum 3 orders
            position = null;
            int index = 0;
            // Position approval applies only when no primary is loaded, because then only the
            // related orders can change.
            bool isPosition = Position != null && OrderPrimary == null;
            bool hasPrimary = OrderPrimary != null && OrderPrimary.Active;
            bool hasTakeProfit = OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active;
            bool hasStopLoss = OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active;
            bool hasOco = OrderSecondaryOco != null && OrderSecondaryOco.Active;
            // Example: primary active, TP active, SL inactive but placed with id 55. This gives
            // primary IfDoneOco, TP IfDoneSlave, SL marked IsCancel, and hasChange true.
            if (isPosition)
            {
                // Position related primary only -- we cannot change the primary itself,
                // we can only change related orders
                position = RelatedPosition;
            }
            else if (hasPrimary)
            {
                // Uses a trade-adjusted copy of the parameters returned through out, so approval
                // shows what will actually be sent.
                PriceHelper.AdjustOrderParametersForTrade(Instrument, OrderPrimary.OrderType, OrderPrimary.GetOrderParameters(), OrderPrimary.OrderId, out OrderParameters orderParameters);
                if (hasOco)
                {
                    orderParameters.OrderRelation = OpenOrderRelation.OCO;
                }
                else if (hasTakeProfit | hasStopLoss)
                {
                    orderParameters.OrderRelation = OpenOrderRelation.IfDoneOco;
                }
                else
                {
                    orderParameters.OrderRelation = OpenOrderRelation.None;
                }
                OrderTradeInfo orderTradeInfo = GetOrderTradeInfo(OrderPrimary);
                OrderTradeData orderTradeData = new OrderTradeData(orderParameters, orderTradeInfo, OrderPrimary.OriginalOrder);
                orders[index++] = orderTradeData;
                // A new order (no original) or an edited one counts as a change.
                if (OrderPrimary.OriginalOrder == null || OrderPrimary.HasOrderItemChanged)
                {
                    hasChange = true;
                }
            }

            // Handle OCO
            if (hasOco)
            {
                PriceHelper.AdjustOrderParametersForTrade(Instrument, OrderSecondaryOco.OrderType, OrderSecondaryOco.GetOrderParameters(), OrderSecondaryOco.OrderId, out OrderParameters orderParameters);
                orderParameters.OrderRelation = OpenOrderRelation.OCO;
                OrderTradeInfo orderTradeInfo = GetOrderTradeInfo(OrderSecondaryOco);
                OrderTradeData orderTradeData = new OrderTradeData(orderParameters, orderTradeInfo, OrderSecondaryOco.OriginalOrder);
                orders[index++] = orderTradeData;
                if (OrderSecondaryOco.OriginalOrder == null || OrderSecondaryOco.HasOrderItemChanged)
                {
                    hasChange = true;
                }
            }
            else // Handle TP & SL
            {
                if (hasTakeProfit)
                {
                    PriceHelper.AdjustOrderParametersForTrade(Instrument, OrderSecondaryTakeProfit.OrderType, OrderSecondaryTakeProfit.GetOrderParameters(), OrderSecondaryTakeProfit.OrderId, out OrderParameters orderParameters);
                    // For a position, TP and SL are OCO with each other when both are active.
                    // Under a primary they are IfDoneLimit together or IfDoneSlave alone. With
                    // neither, the relation from the item stays.
                    if (isPosition)
                    {
                        if (hasStopLoss)
                        {
                            orderParameters.OrderRelation = OpenOrderRelation.OCO;
                        }
                        else
                        {
                            orderParameters.OrderRelation = OpenOrderRelation.None;
                        }
                    }
                    else if (hasPrimary)
                    {
                        if (hasStopLoss)
                        {
                            orderParameters.OrderRelation = OpenOrderRelation.IfDoneLimit;
                        }
                        else
                        {
                            orderParameters.OrderRelation = OpenOrderRelation.IfDoneSlave;
                        }
                    }
                    OrderTradeInfo xInfo = GetOrderTradeInfo(OrderSecondaryTakeProfit);
                    OrderTradeData xDataInfo = new OrderTradeData(orderParameters, xInfo, OrderSecondaryTakeProfit.OriginalOrder);
                    orders[index++] = xDataInfo;
                    if (OrderSecondaryTakeProfit.OriginalOrder == null || OrderSecondaryTakeProfit.HasOrderItemChanged)
                    {
                        hasChange = true;
                    }
                }
                else if (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.OrderId != 0)
                {
                    // Cancellation entries use the unadjusted parameters; only IsCancel matters
                    // for them.
                    OrderParameters orderParameters = OrderSecondaryTakeProfit.GetOrderParameters();
                    OrderTradeInfo xInfo = GetOrderTradeInfo(OrderSecondaryTakeProfit);
                    OrderTradeData xDataInfo = new OrderTradeData(orderParameters, xInfo, OrderSecondaryTakeProfit.OriginalOrder)
                    {
                        IsCancel = true,
                    };
                    orders[index++] = xDataInfo;
                }

                if (hasStopLoss)
                {
                    PriceHelper.AdjustOrderParametersForTrade(Instrument, OrderSecondaryStopLoss.OrderType, OrderSecondaryStopLoss.GetOrderParameters(), OrderSecondaryStopLoss.OrderId, out OrderParameters orderParameters);
                    if (isPosition)
                    {
                        if (hasTakeProfit)
                        {
                            orderParameters.OrderRelation = OpenOrderRelation.OCO;
                        }
                        else
                        {
                            orderParameters.OrderRelation = OpenOrderRelation.None;
                        }
                    }
                    else if (hasPrimary)
                    {
                        if (hasTakeProfit)
                        {
                            orderParameters.OrderRelation = OpenOrderRelation.IfDoneLimit;
                        }
                        else
                        {
                            orderParameters.OrderRelation = OpenOrderRelation.IfDoneSlave;
                        }
                    }
                    OrderTradeInfo xInfo = GetOrderTradeInfo(OrderSecondaryStopLoss);
                    OrderTradeData xDataInfo = new OrderTradeData(orderParameters, xInfo, OrderSecondaryStopLoss.OriginalOrder);
                    orders[index++] = xDataInfo;
                    if (OrderSecondaryStopLoss.OriginalOrder == null || OrderSecondaryStopLoss.HasOrderItemChanged)
                    {
                        hasChange = true;
                    }

                }
                else if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.OrderId != 0)
                {
                    OrderParameters orderParameters = OrderSecondaryStopLoss.GetOrderParameters();
                    OrderTradeInfo xInfo = GetOrderTradeInfo(OrderSecondaryStopLoss);
                    OrderTradeData xDataInfo = new OrderTradeData(orderParameters, xInfo, OrderSecondaryStopLoss.OriginalOrder)
                    {
                        IsCancel = true,
                    };
                    orders[index++] = xDataInfo;
                }

                // Requesting cancelation of TP & SL will constitute a change to the order set
                if (!hasTakeProfit && OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.OrderId != 0)
                {
                    hasChange = true;
                }
                if (!hasStopLoss && OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.OrderId != 0)
                {
                    hasChange = true;
                }
            }
            return hasChange;
        }
        #endregion

        #region IOrderTradeLogic

        /// <summary>
        /// Checks the same preconditions as execution and then lets the trade logic arm the order.
        /// </summary>
        public virtual bool EnableExecuteOrder()
        {
            if (!CanEnableExecuteOrder)
            {
                return false;
            }
            return TradeLogic.EnableOrder();
        }

        /// <summary>
        /// Working is set before approval, so prices and validation stay frozen while an approval
        /// dialog is open. Only a direct OK returns true; Cancel clears Working, while Pending and
        /// Done leave it to the helper.
        /// </summary>
        public virtual bool ExecuteOrders()
        {
            if (!CanExecuteOrders)
            {
                return false;
            }
            // Clears the current user message before the new attempt.
            OnUserMessage(this, new MessageEventArgs(string.Empty, MessageType.Info));
            Working = true;
            var result = this.OnApproveOrders();
            if (result == OrderApprovalResult.OK)
            {
                return BeginExecuteOrders(false);
            }
            if (result == OrderApprovalResult.Cancel)
            {
                Working = false;
            }
            return false;
        }

        /// <summary>
        /// Marks each item that needs a server request and starts the queue. forced also resends
        /// items that have not changed. This path always returns true; failures surface through
        /// OrdersRejected.
        /// </summary>
        public bool BeginExecuteOrders(bool forced)
        {
            OnBeforeBeginExecuteOrders();

            // Cleared, and Working set, again because the approval helper calls this directly
            // without going through ExecuteOrders.
            RejectReasonText = string.Empty;
            Working = true;

            // An inactive primary is not marked here, so this path never cancels a primary.
            if (OrderPrimary != null && OrderPrimary.Active)
            {
                OrderPrimary.AdjustOrderParametersForTrade();
                // A new or edited primary is sent. An unchanged one whose relations differ is
                // marked CorrectRelations, so QueueNextOrder only rewrites its relation fields.
                if (OrderPrimary.OrderId == 0 || OrderPrimary.HasOrderItemChanged)
                {
                    OrderPrimary.State = OpenOrderItemState.Processing;
                }
                else if (forced || OrderPrimary.CheckOrderItemChanged(true))
                {
                    OrderPrimary.State = OpenOrderItemState.CorrectRelations;
                }
            }
            if (OrderSecondaryOco != null)
            {
                if (OrderSecondaryOco.Active)
                {
                    OrderSecondaryOco.AdjustOrderParametersForTrade();
                    if (forced || OrderSecondaryOco.OrderId == 0 || OrderSecondaryOco.HasOrderItemChanged)
                    {
                        OrderSecondaryOco.State = OpenOrderItemState.Processing;
                    }
                }
                else if (OrderSecondaryOco.OrderId > 0)
                {
                    OrderSecondaryOco.State = OpenOrderItemState.Processing;
                }
            }
            if (OrderSecondaryTakeProfit != null)
            {
                if (OrderSecondaryTakeProfit.Active)
                {
                    OrderSecondaryTakeProfit.AdjustOrderParametersForTrade();
                    if (forced || OrderSecondaryTakeProfit.OrderId == 0 || OrderSecondaryTakeProfit.HasOrderItemChanged)
                    {
                        OrderSecondaryTakeProfit.State = OpenOrderItemState.Processing;
                    }
                }
                else if (OrderSecondaryTakeProfit.OrderId > 0)
                {
                    OrderSecondaryTakeProfit.State = OpenOrderItemState.Processing;
                }
            }
            if (OrderSecondaryStopLoss != null)
            {
                if (OrderSecondaryStopLoss.Active)
                {
                    OrderSecondaryStopLoss.AdjustOrderParametersForTrade();
                    if (forced || OrderSecondaryStopLoss.OrderId == 0 || OrderSecondaryStopLoss.HasOrderItemChanged)
                    {
                        OrderSecondaryStopLoss.State = OpenOrderItemState.Processing;
                    }
                }
                else if (OrderSecondaryStopLoss.OrderId > 0)
                {
                    OrderSecondaryStopLoss.State = OpenOrderItemState.Processing;
                }
            }

            QueueNextOrderOrCallOnOrdersPlaced();

            return true;
        }

        /// <summary>
        /// CorrectRelations also counts as pending work for the primary, but only Processing counts
        /// for the secondaries.
        /// </summary>
        private bool MoreOrdersToProcess()
        {
            if (OrderPrimary != null && (OrderPrimary.State == OpenOrderItemState.Processing || OrderPrimary.State == OpenOrderItemState.CorrectRelations))
            {
                return true;
            }

            if (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.State == OpenOrderItemState.Processing)
            {
                return true;
            }

            if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.State == OpenOrderItemState.Processing)
            {
                return true;

            }

            return OrderSecondaryOco != null && OrderSecondaryOco.State == OpenOrderItemState.Processing;
        }

        /// <summary>
        /// Does nothing once Working is off (after rejection). Otherwise it sends the next item, or
        /// ends the batch with OnOrdersPlaced when nothing is left.
        /// </summary>
        private void QueueNextOrderOrCallOnOrdersPlaced()
        {
            if (!Working)
            {
                return;
            }
            if (!QueueNextOrder())
            {
                OnOrdersPlaced();
            }
        }

        /// <summary>
        /// Picks the next Processing item in a fixed order: a new primary first, then existing TP,
        /// SL and cancels, then the OCO partner, then relation fixes on an existing primary, and
        /// new TP/SL last, so children are sent after the primary has an id. Returns false when
        /// nothing is left and also while a trade is pending; the caller treats both as the end of
        /// the batch.
        /// </summary>
        private bool QueueNextOrder()
        {
            if (!Working || TradeLogic.IsTradePending)
            {
                return false;
            }
            // A new primary goes out first, without relations. Its id, set in
            // HandleOrderPlacedOrChanged, is then available to the children.
            if (OrderPrimary != null && OrderPrimary.State == OpenOrderItemState.Processing && OrderPrimary.OrderId == 0)
            {
                SetOrderRelation(OrderPrimary, null);
                QueueOrder(OrderPrimary);
                return true;
            }
            // Existing TP legs are sent before SL legs. An existing active TP, or an existing TP
            // with no active SL beside it, goes now.
            if (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.OrderId > 0)
            {
                if ((OrderSecondaryTakeProfit.Active || ((OrderSecondaryStopLoss == null || !OrderSecondaryStopLoss.Active) && OrderSecondaryTakeProfit.OrderId > 0)) && OrderSecondaryTakeProfit.State == OpenOrderItemState.Processing)
                {
                    SetOrderRelation(OrderSecondaryTakeProfit, OrderSecondaryStopLoss);
                    QueueOrder(OrderSecondaryTakeProfit);
                    return true;
                }
            }
            if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.OrderId > 0)
            {
                if (OrderSecondaryStopLoss.State == OpenOrderItemState.Processing)
                {
                    SetOrderRelation(OrderSecondaryStopLoss, OrderSecondaryTakeProfit);
                    QueueOrder(OrderSecondaryStopLoss);
                    return true;
                }
            }
            // An inactive existing TP (a cancel) waits until the SL has been handled.
            if (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.OrderId > 0)
            {
                if (!OrderSecondaryTakeProfit.Active && OrderSecondaryTakeProfit.State == OpenOrderItemState.Processing)
                {
                    SetOrderRelation(OrderSecondaryTakeProfit, OrderSecondaryStopLoss);
                    QueueOrder(OrderSecondaryTakeProfit);
                    return true;
                }
            }
            if (OrderSecondaryOco != null)
            {
                if (OrderSecondaryOco.State == OpenOrderItemState.Processing)
                {
                    SetOrderRelation(OrderSecondaryOco, OrderPrimary);
                    QueueOrder(OrderSecondaryOco);
                    return true;
                }
            }
            // The primary is reconsidered here so its relation ids can point at children that
            // already exist on the server.
            if (OrderPrimary != null)
            {
                if (OrderPrimary.State == OpenOrderItemState.Processing || OrderPrimary.State == OpenOrderItemState.CorrectRelations)
                {
                    if (OrderSecondaryOco != null && OrderSecondaryOco.Active)
                    {
                        SetOrderRelation(OrderPrimary, OrderSecondaryOco);
                    }
                    else if ((OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active) || (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active))
                    {
                        // Example: primary.RelatedOrderId 200 matching the active SL 200, with TP
                        // 201, stays Related 200 / Second 201. With no such match the TP goes
                        // first: Related 201 / Second 200. Keeping an existing order avoids
                        // swapping ids on the server.
                        OrderPrimary.RelatedPositionId = 0;

                        OrderPrimary.OrderRelation = OpenOrderRelation.IfDoneOco;
                        if (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active)
                        {
                            if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active && OrderPrimary.RelatedOrderId == OrderSecondaryStopLoss.OrderId)
                            {
                                OrderPrimary.RelatedOrderId = OrderSecondaryStopLoss.OrderId;
                                OrderPrimary.SecondRelatedOrderId = OrderSecondaryTakeProfit.OrderId;
                            }
                            else
                            {
                                OrderPrimary.RelatedOrderId = OrderSecondaryTakeProfit.OrderId;
                                if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active)
                                {
                                    OrderPrimary.SecondRelatedOrderId = OrderSecondaryStopLoss.OrderId;
                                }
                                else
                                {
                                    OrderPrimary.SecondRelatedOrderId = 0;
                                }
                            }
                        }
                        else
                        {
                            if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active)
                            {
                                OrderPrimary.RelatedOrderId = OrderSecondaryStopLoss.OrderId;
                            }
                            else
                            {
                                OrderPrimary.RelatedOrderId = 0;
                            }
                            OrderPrimary.SecondRelatedOrderId = 0;

                        }
                        OrderPrimary.RelatedPositionId = 0;

                    }
                    else
                    {
                        SetOrderRelation(OrderPrimary, null);
                    }

                    // Only an edited primary is resent with the new relation fields.
                    if (OrderPrimary.State == OpenOrderItemState.Processing)
                    {
                        QueueOrder(OrderPrimary);
                        return true;
                    }

                    // A primary in CorrectRelations is not sent; it returns to Edit, and any
                    // remaining new TP/SL are handled next.
                    OrderPrimary.State = OpenOrderItemState.Edit;   // special case when only related oco orders remain which are still processed
                }
            }
            // New TP and SL come last. For example, after a new primary gets id 700, TP goes as
            // IfDoneSlave on 700, then SL goes as IfDoneLimit on 700 with the TP's new id as
            // second related id.
            if (OrderSecondaryTakeProfit != null)
            {
                if (OrderSecondaryTakeProfit.State == OpenOrderItemState.Processing)
                {
                    SetOrderRelation(OrderSecondaryTakeProfit, OrderSecondaryStopLoss);
                    QueueOrder(OrderSecondaryTakeProfit);
                    return true;
                }
            }
            if (OrderSecondaryStopLoss != null)
            {
                if (OrderSecondaryStopLoss.State == OpenOrderItemState.Processing)
                {
                    SetOrderRelation(OrderSecondaryStopLoss, OrderSecondaryTakeProfit);
                    QueueOrder(OrderSecondaryStopLoss);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets relation fields just before an item is sent. Position, primary and OCO items get
        /// position linkage and OCO with their partner. TP/SL under a primary get if-done relations
        /// pointing at the primary and, when it exists, their sibling.
        /// </summary>
        private void SetOrderRelation(IOpenOrderItem orderItem, IOpenOrderItem? relOrderItem)
        {
            // + If position / primary / oco
            if (Position != null || orderItem == OrderPrimary || relOrderItem == OrderPrimary)
            {
                // ... Copy the position ID to each child order.
                orderItem.RelatedPositionId =
                    Position == null || (IsOwnerInIntradayNettingMode && !IsEditingPositionRelatedOrders)
                        ? 0
                        : Position.OrderId;
                // An OCO link is made only to a partner that already has a server id. Otherwise
                // all links are cleared, so the partner links back to this item when it is sent.
                if (relOrderItem == null || relOrderItem.OrderId == 0)
                // ... If no related orders exist, clear the children relation settings
                {
                    orderItem.OrderRelation = OpenOrderRelation.None;
                    orderItem.RelatedOrderId = 0;
                    orderItem.SecondRelatedOrderId = 0;
                }
                else
                // ... If related orders exist then set up the children relation settings
                {
                    orderItem.OrderRelation = OpenOrderRelation.OCO;
                    orderItem.RelatedOrderId = relOrderItem.OrderId;
                    orderItem.SecondRelatedOrderId = 0;
                }
            }
            else
            {
                // ... Clear the related position setting
                orderItem.RelatedPositionId = 0;

                // A sibling that was placed standalone but is now marked IfDoneLimit has not been
                // converted on the server yet, so this leg goes as IfDoneSlave for now.
                if (relOrderItem == null || relOrderItem.OrderId == 0 || (relOrderItem.OriginalOrder != null && relOrderItem.OriginalOrder.OrderRelation == OpenOrderRelation.None && relOrderItem.OrderRelation == OpenOrderRelation.IfDoneLimit))
                {
                    orderItem.OrderRelation = OpenOrderRelation.IfDoneSlave;
                    // This branch is reached only when there is no position, so a primary must
                    // exist here.
                    orderItem.RelatedOrderId = OrderPrimary!.OrderId;
                    orderItem.SecondRelatedOrderId = 0;
                }
                else
                {
                    // ... If there are related (other) orders exist, we set TP or SL contingent on the primary order! 
                    orderItem.OrderRelation = OpenOrderRelation.IfDoneLimit;
                    orderItem.RelatedOrderId = OrderPrimary!.OrderId;
                    orderItem.SecondRelatedOrderId = relOrderItem.OrderId;
                }
            }
        }

        /// <summary>
        /// One slot only: a later call replaces an item still waiting for valid trade data. That
        /// item is sent by OnDataChanged once the trade logic reports valid data.
        /// </summary>
        protected virtual void QueueOrder(IOpenOrderItem item)
        {
            _queuedOrderForExecution = item;
            if (TradeLogic.IsTradeDataValid)
            {
                BeginExecuteQueuedOrder();
            }
        }

        /// <summary>
        /// The slot is emptied before ProcessOrder, so the same item is not sent again by a later
        /// OnDataChanged.
        /// </summary>
        protected void BeginExecuteQueuedOrder()
        {
            if (_queuedOrderForExecution != null && TradeLogic.IsTradeDataValid)
            {
                IOpenOrderItem item = _queuedOrderForExecution;
                _queuedOrderForExecution = null;
                // Allow an exception here to escalate to the user!
                bool status = ProcessOrder(item);
                if (!status)
                {
                    OnOrdersRejected();
                }
            }
        }

        /// <summary>
        /// Creates a new, unplaced primary with the default type, duration and Buy side. Both
        /// prices start at -double.Epsilon, the same value UpdateOrderPriceAndTrailingStop passes
        /// into the price suggestion for values still to be suggested.
        /// </summary>
        protected virtual IOpenOrderItem CreatePrimaryOrder()
        {
            IOpenOrderItem defaultOrder = CreateOpenOrderItem();

            defaultOrder.OrderId = 0;   // Create NEW order
            defaultOrder.OrderType = DefaultOrderType;
            defaultOrder.OrderDuration = DefaultDuration;

            defaultOrder.BuySell = BuySellType.Buy;
            defaultOrder.OpenClose = OpenCloseType.Undefined;
            defaultOrder.Price = -double.Epsilon;
            defaultOrder.PriceLevel2 = -double.Epsilon;

            SetEvents(defaultOrder);  // Setup local events

            // The default amount comes from the trade logic's instrument when it has one,
            // otherwise from this object's InstrumentType.
            if (TradeLogic.Instrument != null)
            {
                defaultOrder.ResetAmount(TradeLogic.Instrument);
            }
            else
            {
                defaultOrder.ResetAmount(InstrumentType);
            }
            return defaultOrder;
        }

        /// <summary>
        /// Builds a default item for a slot but does not assign it. An existing primary is returned
        /// unchanged, skipping the setup below. Secondaries are copied from the primary or position
        /// and then adjusted for side and type.
        /// </summary>
        protected IOpenOrderItem CreateDefaultOrder(OrderItemType selection)
        {
            IOpenOrderItem defaultOrder;
            switch (selection)
            {
                case OrderItemType.Primary:
                    if (OrderPrimary == null)
                    {
                        defaultOrder = CreatePrimaryOrder();
                    }
                    else
                    {
                        return OrderPrimary;
                    }
                    break;
                case OrderItemType.SecondaryOco:
                    if (PrimaryOrPosition == null)
                    {
                        throw new ClientStationException("Expected prepared position or primary order to be initialized.");
                    }
                    // The OCO partner keeps the same side and open/close as its partner, since
                    // both legs close or open in one direction.
                    defaultOrder = PrimaryOrPosition.Copy();
                    defaultOrder.BuySell = PrimaryOrPosition.BuySell; // It is one sided (Buy or Sell only)
                    defaultOrder.OpenClose = PrimaryOrPosition.OpenClose;

                    if (PrimaryOrPosition.Parent.Instrument != null)
                    {
                        PriceDistanceData? priceDistanceData = ClientStation.Shell!.Instruments.GetPriceDistanceData(PrimaryOrPosition.Parent.Instrument);
                        // The instrument's default stop type is applied only if this item supports
                        // it; otherwise the type copied from the parent stays.
                        OrderType newOrderType = priceDistanceData.DefaultStopType(defaultOrder.BuySell);
                        // In case that OCO orders are not allowed for instrument take a default order type that is allowed
                        if (defaultOrder.IsSupportedOrderType(newOrderType))
                        {
                            defaultOrder.OrderType = newOrderType;
                        }
                    }

                    SetEvents(defaultOrder);    // Setup local events
                    break;
                case OrderItemType.SecondaryStopLoss:
                    if (PrimaryOrPosition == null)
                    {
                        throw new ClientStationException("Expected prepared position or primary order to be initialized.");
                    }
                    defaultOrder = PrimaryOrPosition.Copy();
                    // SL and TP take the opposite side of the parent. For example, a Buy/Open
                    // parent gives Sell/Close children, each with a Day duration.
                    defaultOrder.OrderDuration = new OrderDuration(DurationType.Day, DateTime.MinValue, DurationPeriod.None);// Day order should always be valid on all systems and instruments
                    defaultOrder.BuySell = TradeHelper.OppositeBuySell(PrimaryOrPosition.BuySell);
                    defaultOrder.OpenClose = TradeHelper.OppositeOpenClose(PrimaryOrPosition.OpenClose);
                    if (PrimaryOrPosition.Parent.Instrument != null)
                    {
                        var priceDistanceData = ClientStation.Shell!.Instruments.GetPriceDistanceData(PrimaryOrPosition.Parent.Instrument);
                        OrderType newOrderType = priceDistanceData.DefaultStopType(defaultOrder.BuySell);
                        if (defaultOrder.IsSupportedOrderType(newOrderType))
                        {
                            defaultOrder.OrderType = newOrderType; // Switch to default type for instrument
                        }
                    }
                    SetEvents(defaultOrder);    // Setup local events
                    break;
                case OrderItemType.SecondaryTakeProfit:
                    if (PrimaryOrPosition == null)
                    {
                        throw new ClientStationException("Expected prepared position or primary order to be initialized.");
                    }
                    // TP keeps the parent's copied order type. Validate later requires Limit for a
                    // take-profit.
                    defaultOrder = PrimaryOrPosition.Copy();
                    defaultOrder.OrderDuration = new OrderDuration(DurationType.Day, DateTime.MinValue, DurationPeriod.None); // Day order should always be valid on all systems and instruments
                    defaultOrder.BuySell = TradeHelper.OppositeBuySell(PrimaryOrPosition.BuySell);
                    defaultOrder.OpenClose = TradeHelper.OppositeOpenClose(PrimaryOrPosition.OpenClose);
                    // Only PropertyChanged is wired here. ValidationNeeded is added by the slot
                    // setter when the caller assigns the item.
                    SetEvents(defaultOrder);    // Setup local events
                    break;
                default:
                    throw new ClientStationException("Could not create default order.");
            }
            if (_defaultPriceValueUpdateStrategy != null)
            {
                defaultOrder.SetPriceValueFormatUpdateStrategy(_defaultPriceValueUpdateStrategy);
            }
            // Runs before the caller stores the item in its slot. The refresh therefore sees the
            // previous slot contents and syncs the new item only through PrimaryOrPosition.
            OnNewItemAdded(defaultOrder);
            return defaultOrder;
        }


        /// <summary>
        /// Loading an existing order also switches Account and Instrument through their setters,
        /// with all the resets that brings. Any failure is shown as a user message and gives null.
        /// The item is not placed in a slot here.
        /// </summary>
        public IOpenOrderItem? Create(OrderInfo orderInfo)
        {
            try
            {
                Account = orderInfo.Account;
                SetInstrument(orderInfo.Instrument.Symbol, orderInfo.Instrument.Type);
                IOpenOrderItem? item = CreateOpenOrderItem(orderInfo);
                SetEvents(item);
                OnNewItemAdded(item);
                return item;
            }
            catch (Exception ex)
            {
                OnUserMessage(ex.Message, MessageType.Error);
                return null;
            }
        }

        /// <summary>
        /// A failed Create returns null; Add(null) then throws ArgumentNullException, which is
        /// caught here and reported as well. The created item is returned even when Add finds no
        /// slot for it.
        /// </summary>
        public IOpenOrderItem? Add(OrderInfo orderInfo)
        {
            try
            {
                IOpenOrderItem? item = Create(orderInfo);
                Add(item);
                return item;
            }
            catch (Exception ex)
            {
                OnUserMessage(ex.Message, MessageType.Error);
                return null;
            }
        }

        /// <summary>
        /// Places an existing order into a slot from its relation, side and type, and returns null
        /// when it fits nowhere. A primary or position must be added before children that use the
        /// IfDoneSlave or IfDoneLimit paths.
        /// </summary>
        public IOpenOrderItem? Add(IOpenOrderItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            //Primary has no related order.
            if ((item.OrderRelation == OpenOrderRelation.None || item.OrderRelation == OpenOrderRelation.IfDoneOco) && item.RelatedPositionId == 0)
            {
                OrderPrimary = item;
                return item;
            }

            if (item.OrderRelation == OpenOrderRelation.OCO)
            {
                // In an OCO pair from the server, the Limit leg becomes the primary and any other
                // type becomes the OCO partner.
                if (item.OrderType == OrderType.Limit)
                {
                    OrderPrimary = item; // Primary closing order (Position OCO)
                    return item;
                }
                OrderSecondaryOco = item;  // Secondary closing order (Position OCO)
                return item;

            }
            if (item.OrderRelation == OpenOrderRelation.IfDoneSlave)
            {
                // IfDoneSlave children need a parent already loaded. A Limit becomes TP and
                // anything else SL.
                if (PrimaryOrPosition != null)
                {
                    if (item.OrderType == OrderType.Limit)
                    {
                        OrderSecondaryTakeProfit = item;
                        return item;
                    }
                    OrderSecondaryStopLoss = item;
                    return item;
                }
                return null;
            }
            //In the case that an OrderItem is an If Done order, BUT the user has not created it
            // as an If Done order.  If the user created it as such, it would need to have its
            // relations set upon creation.
            // Fallback solution: TP=limit, SL=stop
            if (item.OrderRelation == OpenOrderRelation.IfDoneLimit || item.RelatedPositionId != 0)
            {
                if (PrimaryOrPosition != null)
                {
                    // A Buy Limit is a TP only against a Sell parent and is otherwise rejected
                    // with null. A Buy of any other type is an SL. On the Sell side, Limit means
                    // TP and anything else SL, with no side check.
                    if (item.BuySell == BuySellType.Buy)
                    {
                        if (item.OrderType == OrderType.Limit)
                        {
                            if (PrimaryOrPosition.BuySell != BuySellType.Sell)
                            {
                                return null;
                            }
                            OrderSecondaryTakeProfit = item;
                            return item;
                        }
                        OrderSecondaryStopLoss = item;
                        return item;
                    }
                    else
                    {
                        if (item.OrderType != OrderType.Limit)
                        {
                            OrderSecondaryStopLoss = item;
                            return item;
                        }
                        OrderSecondaryTakeProfit = item;
                        return item;

                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Explicit slot assignment without classification. IfDoneSlave replaces the SL if one is
        /// loaded, otherwise the TP, and does nothing if neither exists.
        /// </summary>
        public void Add(IOpenOrderItem item, OrderItemType type)
        {
            switch (type)
            {
                case OrderItemType.Primary:
                    OrderPrimary = item;
                    break;
                case OrderItemType.SecondaryOco:
                    OrderSecondaryOco = item;
                    break;
                case OrderItemType.SecondaryStopLoss:
                    OrderSecondaryStopLoss = item;
                    break;
                case OrderItemType.SecondaryTakeProfit:
                    OrderSecondaryTakeProfit = item;
                    break;
                case OrderItemType.IfDoneSlave:
                    if (OrderSecondaryStopLoss != null)
                    {
                        OrderSecondaryStopLoss = item;
                    }
                    else if (OrderSecondaryTakeProfit != null)
                    {
                        OrderSecondaryTakeProfit = item;
                    }
                    break;
            }
        }

        /// <summary>
        /// Creates a default item for a slot, stores it and sets its Active flag from the mode.
        /// Instrument price-distance data, when available, also resets the item's price value
        /// format.
        /// </summary>
        public IOpenOrderItem Add(OrderItemType selection)
        {
            PriceDistanceData? priceDistanceData = null;
            if (Instrument != null)
            {
                priceDistanceData = ClientStation.Shell!.Instruments.GetPriceDistanceData(Instrument);
            }
            IOpenOrderItem item;
            switch (selection)
            {
                case OrderItemType.Primary:
                    // The slot setter subscribes ValidationNeeded. Activating the primary raises
                    // an "Active" change that triggers price suggestion.
                    item = OrderPrimary = CreateDefaultOrder(selection);
                    OrderPrimary.Active = true;
                    break;
                case OrderItemType.SecondaryOco:
                    item = OrderSecondaryOco = CreateDefaultOrder(selection);
                    // An OCO partner starts active only in Oco mode.
                    OrderSecondaryOco.Active = Mode == OrderTradeLogicMode.Oco;
                    break;
                case OrderItemType.SecondaryStopLoss:
                    item = OrderSecondaryStopLoss = CreateDefaultOrder(selection);
                    // SL and TP start active only in IfDoneOco, when the instrument prefills
                    // related orders, while the primary is new, and when the item supports at
                    // least one order type.
                    OrderSecondaryStopLoss.Active = Mode == OrderTradeLogicMode.IfDoneOco && priceDistanceData != null && priceDistanceData.PrefillRelatedOrdersForOrders && ((OrderPrimary == null) || (OrderPrimary.OrderId == 0)) && OrderSecondaryStopLoss.SupportedOrderTypes != null && OrderSecondaryStopLoss.SupportedOrderTypes.Length > 0;
                    break;
                case OrderItemType.SecondaryTakeProfit:
                    item = OrderSecondaryTakeProfit = CreateDefaultOrder(selection);
                    OrderSecondaryTakeProfit.Active = Mode == OrderTradeLogicMode.IfDoneOco && priceDistanceData != null && priceDistanceData.PrefillRelatedOrdersForOrders && ((OrderPrimary == null) || (OrderPrimary.OrderId == 0)) && OrderSecondaryTakeProfit.SupportedOrderTypes != null && OrderSecondaryTakeProfit.SupportedOrderTypes.Length > 0;
                    break;
                default:
                    throw new ClientStationException("Could not add default order.");
            }
            if (priceDistanceData != null)
            {
                item.ResetPriceValueFormat(priceDistanceData);
            }
            return item;

        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription, however often this is called for
        /// the same item.
        /// </summary>
        protected void SetEvents(IOpenOrderItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            //Remove all handlers and add them again just in case they haven't been added
            item.PropertyChanged -= OrderItemPropertyChanged;
            item.PropertyChanged += OrderItemPropertyChanged;
        }

        /// <summary>
        /// Keeps secondaries consistent with the primary or position: the OCO takes the same side,
        /// TP and SL the opposite. New secondaries also inherit a duration and a default stop type
        /// the user has not overridden.
        /// </summary>
        private void SynchronizeSecondaryOrders(IOpenOrderItem? primary)
        {
            if (primary != null)
            {
                if (OrderSecondaryOco != null)
                {
                    OrderSecondaryOco.BuySell = primary.BuySell;
                    OrderSecondaryOco.OpenClose = primary.OpenClose;
                    // Only new orders whose duration is still None inherit the primary's duration.
                    // Placed orders keep theirs.
                    if (OrderSecondaryOco.OrderStatus == OrderStatus.NewOrder && OrderSecondaryOco.OrderDuration == OrderDuration.None)
                    {
                        // In order to populate the sec. order's amount correctly
                        // we need to change this so that the amount gets updated
                        // correctly after placing the primary order
                        OrderSecondaryOco.OrderDuration = primary.OrderDuration;
                    }
                    // A new OCO partner whose type the user has not chosen follows the
                    // instrument's default stop type for its (possibly changed) side.
                    if (OrderSecondaryOco.OrderStatus == OrderStatus.NewOrder && !OrderSecondaryOco.IsOrderTypeSetByUser)
                    {
                        if (OrderSecondaryOco.Parent != null && OrderSecondaryOco.Parent.Instrument != null)
                        {
                            PriceDistanceData? priceDistanceData = ClientStation.Shell!.Instruments.GetPriceDistanceData(OrderSecondaryOco.Parent.Instrument);
                            OrderType newOrderType = priceDistanceData.DefaultStopType(OrderSecondaryOco.BuySell);
                            if (OrderSecondaryOco.IsSupportedOrderType(newOrderType))
                            {
                                OrderSecondaryOco.OrderType = newOrderType;
                            }
                        }
                    }
                }

                if (OrderSecondaryTakeProfit != null)
                {
                    OrderSecondaryTakeProfit.BuySell = TradeHelper.OppositeBuySell(primary.BuySell);
                    OrderSecondaryTakeProfit.OpenClose = TradeHelper.OppositeOpenClose(primary.OpenClose);
                    // New TP/SL without a duration default to Day rather than the primary's
                    // duration.
                    if (OrderSecondaryTakeProfit.OrderStatus == OrderStatus.NewOrder && OrderSecondaryTakeProfit.OrderDuration == OrderDuration.None)
                    {
                        OrderSecondaryTakeProfit.OrderDuration = new OrderDuration(DurationType.Day, DateTime.MinValue, DurationPeriod.None);
                    }
                }

                if (OrderSecondaryStopLoss != null)
                {
                    OrderSecondaryStopLoss.BuySell = TradeHelper.OppositeBuySell(primary.BuySell);
                    OrderSecondaryStopLoss.OpenClose = TradeHelper.OppositeOpenClose(primary.OpenClose);
                    if (OrderSecondaryStopLoss.OrderStatus == OrderStatus.NewOrder && OrderSecondaryStopLoss.OrderDuration == OrderDuration.None)
                    {
                        OrderSecondaryStopLoss.OrderDuration = new OrderDuration(DurationType.Day, DateTime.MinValue, DurationPeriod.None);
                    }
                    if (OrderSecondaryStopLoss.OrderStatus == OrderStatus.NewOrder && !OrderSecondaryStopLoss.IsOrderTypeSetByUser && OrderSecondaryStopLoss.Parent.Instrument != null)
                    {
                        PriceDistanceData? priceDistanceData = ClientStation.Shell!.Instruments.GetPriceDistanceData(OrderSecondaryStopLoss.Parent.Instrument);
                        OrderType newOrderType = priceDistanceData.DefaultStopType(OrderSecondaryStopLoss.BuySell);
                        if (OrderSecondaryStopLoss.IsSupportedOrderType(newOrderType))
                        {
                            OrderSecondaryStopLoss.OrderType = newOrderType;
                        }
                    }
                }


            }
        }

        /// <summary>
        /// The OCO partner receives the primary's AmountRemaining, while TP and SL receive its
        /// Amount, so after a partial fill these values can differ. The format is copied before the
        /// value, so the value is read in the right unit.
        /// </summary>
        private void SynchronizeSecondaryOrdersAmount(IOpenOrderItem? primary)
        {
            if (primary != null)
            {
                if (OrderSecondaryOco != null)
                {
                    OrderSecondaryOco.AmountValueFormat = primary.AmountValueFormat;
                    OrderSecondaryOco.Amount = primary.AmountRemaining;
                }

                if (OrderSecondaryTakeProfit != null)
                {
                    OrderSecondaryTakeProfit.AmountValueFormat = primary.AmountValueFormat;
                    OrderSecondaryTakeProfit.Amount = primary.Amount;
                }

                if (OrderSecondaryStopLoss != null)
                {
                    OrderSecondaryStopLoss.AmountValueFormat = primary.AmountValueFormat;
                    OrderSecondaryStopLoss.Amount = primary.Amount;
                }
            }
        }

        /// <summary>
        /// Copies only the amount unit. The amounts themselves follow through the separate
        /// AmountValue notification.
        /// </summary>
        private void SynchronizeSecondaryOrdersAmountValueFormat(IOpenOrderItem? primary)
        {
            if (primary != null)
            {
                if (OrderSecondaryOco != null)
                {
                    OrderSecondaryOco.AmountValueFormat = primary.AmountValueFormat;
                }

                if (OrderSecondaryTakeProfit != null)
                {
                    OrderSecondaryTakeProfit.AmountValueFormat = primary.AmountValueFormat;
                }

                if (OrderSecondaryStopLoss != null)
                {
                    OrderSecondaryStopLoss.AmountValueFormat = primary.AmountValueFormat;
                }
            }
        }

        /// <summary>
        /// The primary or position always receives the lists; secondaries only when active.
        /// Inactive ones are refreshed when they become active through the "Active" handler.
        /// </summary>
        private void UpdateSupportedOrderTypes()
        {
            if (PrimaryOrPosition != null)
            {
                PrimaryOrPosition.UpdateSupportedOrderTypes(SupportedOrderTypes);
            }
            if (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active)
            {
                OrderSecondaryTakeProfit.UpdateSupportedOrderTypes(SupportedOrderTypes);
            }
            if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active)
            {
                OrderSecondaryStopLoss.UpdateSupportedOrderTypes(SupportedOrderTypes);
            }
            if (OrderSecondaryOco != null && OrderSecondaryOco.Active)
            {
                OrderSecondaryOco.UpdateSupportedOrderTypes(SupportedOrderTypes);
            }
        }

        private void UpdateSupportedOrderDurations()
        {
            if (PrimaryOrPosition != null)
            {
                PrimaryOrPosition.UpdateSupportedOrderDurations(SupportedOrderDurations);
            }
            if (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active)
            {
                OrderSecondaryTakeProfit.UpdateSupportedOrderDurations(SupportedOrderDurations);
            }
            if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active)
            {
                OrderSecondaryStopLoss.UpdateSupportedOrderDurations(SupportedOrderDurations);
            }
            if (OrderSecondaryOco != null && OrderSecondaryOco.Active)
            {
                OrderSecondaryOco.UpdateSupportedOrderDurations(SupportedOrderDurations);
            }
        }

        /// <summary>
        /// Same pattern as the order type update; each item decides its formats from its own state.
        /// </summary>
        private void UpdateSupportedAmountValueFormats()
        {
            if (PrimaryOrPosition != null)
            {
                PrimaryOrPosition.UpdateSupportedAmountValueFormats();
            }
            if (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active)
            {
                OrderSecondaryTakeProfit.UpdateSupportedAmountValueFormats();
            }
            if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active)
            {
                OrderSecondaryStopLoss.UpdateSupportedAmountValueFormats();
            }
            if (OrderSecondaryOco != null && OrderSecondaryOco.Active)
            {
                OrderSecondaryOco.UpdateSupportedAmountValueFormats();
            }
        }

        /// <summary>
        /// Triggered by a PriceToContractFactor change, so amounts shown in other units are
        /// recalculated.
        /// </summary>
        private void UpdateAmounts()
        {
            if (PrimaryOrPosition != null)
            {
                PrimaryOrPosition.UpdateAmount();
            }
            if (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active)
            {
                OrderSecondaryTakeProfit.UpdateAmount();
            }
            if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active)
            {
                OrderSecondaryStopLoss.UpdateAmount();
            }
            if (OrderSecondaryOco != null && OrderSecondaryOco.Active)
            {
                OrderSecondaryOco.UpdateAmount();
            }
        }

        /// <summary>
        /// Unlike the updates above, every loaded secondary is refreshed, active or not.
        /// </summary>
        private void UpdateSupportedPriceValueFormats()
        {
            if (PrimaryOrPosition != null)
            {
                PrimaryOrPosition.UpdateSupportedPriceValueFormats();
            }
            if (OrderSecondaryTakeProfit != null)
            {
                OrderSecondaryTakeProfit.UpdateSupportedPriceValueFormats();
            }
            if (OrderSecondaryStopLoss != null)
            {
                OrderSecondaryStopLoss.UpdateSupportedPriceValueFormats();
            }
            if (OrderSecondaryOco != null)
            {
                OrderSecondaryOco.UpdateSupportedPriceValueFormats();
            }
        }

        /// <summary>
        /// Reuses the suggestion level of the last RequestPriceUpdate.
        /// </summary>
        protected void UpdatePrices()
        {
            UpdatePrices(_updatingPrice);
        }

        private void UpdatePrices(AutoSuggestOrderPrices updatingPrice)
        {
            // Prices never move during an execution batch, so sent parameters cannot change under
            // the queue.
            if (Working)
            {
                return;
            }
            UpdatePrices(OrderPrimary, updatingPrice);
            UpdatePrices(OrderSecondaryStopLoss, updatingPrice);
            UpdatePrices(OrderSecondaryTakeProfit, updatingPrice);
            UpdatePrices(OrderSecondaryOco, updatingPrice);
        }

        /// <summary>
        /// Re-suggests prices for one item at the given level. It skips inactive items, batches,
        /// and items whose market side has no usable quote. Main price and trailing values are
        /// updated first; the stop-limit second price and relative-format prices then depend on
        /// whether the main price changed.
        /// </summary>
        private void UpdatePrices(IOpenOrderItem? openOrderItem, AutoSuggestOrderPrices updateNewOrders)
        {
            if (openOrderItem == null || !openOrderItem.Active)
            {
                return;
            }

            if (!HasValidPrice(PriceHelper.GetMarketSide(openOrderItem.BuySell, openOrderItem.OrderType, Instrument?.Type ?? InstrumentTypes.UNKNOWN)) || Working)
            {
                return;
            }

            bool updateNewOrder;
            // None re-suggests nothing beyond what is still unset, NotPricesSetByUser spares
            // user-entered prices, the NotPrimay variant also spares the primary, and All replaces
            // every price.
            switch (updateNewOrders)
            {
                case AutoSuggestOrderPrices.None:
                    updateNewOrder = false;
                    break;
                case AutoSuggestOrderPrices.NotPricesSetByUser:
                    updateNewOrder = !openOrderItem.IsPriceSetByUser;
                    break;
                case AutoSuggestOrderPrices.NotPricesSetByUserAndNotPrimayOrder:
                    updateNewOrder = !openOrderItem.IsPrimaryOrder && !openOrderItem.IsPriceSetByUser;
                    break;
                case AutoSuggestOrderPrices.All:
                    updateNewOrder = true;
                    break;
                default:
                    updateNewOrder = false;
                    break;
            }

            // The item's BeginInit/EndInit batches its notifications, so listeners see one change
            // rather than one per field.
            openOrderItem.BeginInit();
            bool priceWasUpdated = UpdateOrderPriceAndTrailingStop(openOrderItem, updateNewOrder);
            UpdateStopLimitPrice(openOrderItem, priceWasUpdated);
            UpdateOrderPriceByFormat(openOrderItem, priceWasUpdated);
            openOrderItem.EndInit();
        }

        /// <summary>
        /// Suggests the main price and, for trailing stops, the distance and change threshold.
        /// Returns true only when the main price actually changed, which forces the stop-limit
        /// price to follow.
        /// </summary>
        protected virtual bool UpdateOrderPriceAndTrailingStop(IOpenOrderItem openOrderItem, bool forceUpdateNewOrders)
        {
            if (openOrderItem == null || !openOrderItem.Active)
            {
                return false;
            }

            // Items with an undefined or unsupported type get no suggestion.
            bool supported = openOrderItem.OrderType != OrderType.Undefined;
            if (!openOrderItem.IsSupportedOrderType(openOrderItem.OrderType))
            {
                supported = false;
            }
            if (!supported)
            {
                return false;
            }

            bool priceUpdated = false;
            bool isTrailingStopOrder = TradeHelper.IsTrailingStopOrder(openOrderItem.OrderType);
            bool distanceFormat = openOrderItem.TrailingStopMode == TrailingStopMode.DistanceOnly;
            bool priceFormat = openOrderItem.TrailingStopMode == TrailingStopMode.PriceOnly;

            // The price is replaced when it is unset, when a new order is force-updated, or when a
            // trailing stop is entered as distance only, because then the price follows from the
            // distance.
            bool updatePrice = PriceHelper.IsNaNOrAutoSuggestPriceValue(openOrderItem.Price) ||
                            ((openOrderItem.OrderId == 0) && forceUpdateNewOrders) ||
                            (isTrailingStopOrder && distanceFormat); // when the type of a TS changs, the price must change with it 

            // The distance is replaced for trailing stops when it is unset, when a new order is
            // force-updated outside distance mode, or when the stop is in price-only mode. For
            // take-profits it is always handled, because their trailing fields are zeroed below.
            bool updateDistance = (isTrailingStopOrder &&
                                (PriceHelper.IsNaNOrAutoSuggestPriceValue(openOrderItem.TrailingStopPriceDistance) ||
                                (((openOrderItem.OrderId == 0) && forceUpdateNewOrders) && !distanceFormat) ||
                                priceFormat)) || openOrderItem.IsTakeProfitOrder;

            // now check if one of the 2 (price / distance) that need updating was not set by the user
            if (updatePrice || updateDistance)
            {
                // Values to be suggested go in as -double.Epsilon; values to keep go in unchanged
                // and serve as input to the helper.
                double suggestPrice = updatePrice ? -double.Epsilon : openOrderItem.Price;
                double suggestDistance = updateDistance || !isTrailingStopOrder ? -double.Epsilon : openOrderItem.TrailingStopPriceDistance;

                double basePrice = 0;
                var profitLossRelation = ProfitLossRelation.None;
                // TP and SL are priced relative to a base price: the entry price for an entry
                // order, the market for a position.
                if (openOrderItem.IsTakeProfitOrder || openOrderItem.IsStopLossOrder)
                {
                    basePrice = GetBasePrice();
                    // TP and SL only exist with a primary or position, so PrimaryOrPosition is set
                    // here.
                    profitLossRelation = (PrimaryOrPosition.IsPosition) ? ProfitLossRelation.PositionProfitLoss : ProfitLossRelation.EntryOrderProfitLoss;
                }

                var orderDistanceType = OrderDistanceType.TrailingStop;
                if (openOrderItem.IsTakeProfitOrder)
                {
                    orderDistanceType = OrderDistanceType.ProfitDistance;
                }
                else if (openOrderItem.IsStopLossOrder)
                {
                    orderDistanceType = OrderDistanceType.LossDistance;
                }
                PriceDistanceData? priceDistanceData = ClientStation.Shell!.Instruments.GetPriceDistanceData(Instrument);
                PriceHelper.GetOrSuggestOrderPriceAndDistance(Instrument, openOrderItem.BuySell, openOrderItem.OrderType,
                                            MarketBid, MarketAsk, basePrice, profitLossRelation, orderDistanceType,
                                            priceDistanceData, ref suggestPrice, ref suggestDistance);

                try
                {
                    openOrderItem.BeginInit();
                    if (updatePrice)
                    {
                        // A value still unset after suggestion is raised to one tick on
                        // instruments that cannot trade at zero or below. For example, if
                        // -double.Epsilon comes back and the tick is 0.01, the price becomes 0.01.
                        // NaN stays NaN because Math.Max returns NaN for it.
                        bool suggested = PriceHelper.IsNaNOrAutoSuggestPriceValue(suggestPrice);
                        if (suggested)
                        {
                            if ((Instrument != null) && !Instrument.CanTradeZeroAndNegativePrices)
                            {
                                suggestPrice = Math.Max(Instrument.GetTickSize(), suggestPrice);
                            }
                        }
                        // Assigning a suggested price clears the user-set flag, so later
                        // NotPricesSetByUser updates may move it again.
                        if (suggestPrice != openOrderItem.Price)
                        {
                            // OpenOrderItemOrPosition UserSetOrderItemPrice does not cause this.IsPriceSetByUser to be set
                            openOrderItem.IsPriceSetByUser = false;
                            openOrderItem.Price = suggestPrice;
                            priceUpdated = true;
                        }

                    }
                    if (updateDistance)
                    {
                        if (openOrderItem.IsTakeProfitOrder)
                        {
                            openOrderItem.TrailingStopPriceDistance = 0;
                            openOrderItem.TrailingStopPriceChangeThreshold = 0;
                        }
                        else if (isTrailingStopOrder)
                        {
                            openOrderItem.TrailingStopPriceDistance = suggestDistance;
                        }
                    }
                }
                finally
                {
                    openOrderItem.EndInit();
                }
            }

            // The trailing-stop change threshold is recalculated for new force-updated orders or
            // when it is unset, based on the best available price.
            if (isTrailingStopOrder)
            {
                if (((openOrderItem.OrderId == 0) && forceUpdateNewOrders) || PriceHelper.IsNaNOrAutoSuggestPriceValue(openOrderItem.TrailingStopPriceChangeThreshold))
                {
                    // Picks the higher of bid and ask when both are valid, otherwise the valid
                    // side, otherwise the item's own price. For example, bid 99.5 and ask 100 give
                    // 100.
                    double bestPrice = (HasValidPrice(MarketSide.Bid) && HasValidPrice(MarketSide.Ask)) ? Math.Max(MarketBid, MarketAsk) : HasValidPrice(MarketSide.Bid) ? MarketBid : HasValidPrice(MarketSide.Ask) ? MarketAsk : openOrderItem.Price;
                    double thresholdSuggestDistance = PriceHelper.GetTrailingStopPriceChangeThreshold(Instrument, bestPrice);
                    openOrderItem.TrailingStopPriceChangeThreshold = thresholdSuggestDistance;
                }
            }

            return priceUpdated;
        }

        /// <summary>
        /// The reference price for TP/SL distances. A priced entry order uses its own price.
        /// Positions, market entries or unset prices use the market instead, with bid for a Sell
        /// parent and ask for a Buy parent. NaN when there is no parent.
        /// </summary>
        public double GetBasePrice()
        {
            if (PrimaryOrPosition == null)
            {
                return double.NaN;
            }
            double basePrice = PrimaryOrPosition.Price;
            // Reads as (entry order and market) or position or unset price, since && binds tighter
            // than ||.
            if (!PrimaryOrPosition.IsPosition && TradeHelper.IsMarketOrder(PrimaryOrPosition.OrderType) || PrimaryOrPosition.IsPosition || PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice))
            {
                basePrice = PrimaryOrPosition.BuySell == BuySellType.Sell ? MarketBid : MarketAsk;
            }
            return basePrice;
        }

        /// <summary>
        /// Only stop-limit orders have a second price. It is suggested from the main price when
        /// unset, or whenever the main price was just replaced.
        /// </summary>
        protected virtual void UpdateStopLimitPrice(IOpenOrderItem openOrderItem, bool forceUpdate)
        {
            if (openOrderItem == null || !openOrderItem.Active)
            {
                return;
            }

            bool supported = openOrderItem.OrderType == OrderType.StopLimit;
            if (!openOrderItem.IsSupportedOrderType(openOrderItem.OrderType))
            {
                supported = false;
            }
            if (!supported)
            {
                return;
            }

            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(openOrderItem.PriceLevel2) || forceUpdate)
            {
                openOrderItem.PriceLevel2 = PriceHelper.SuggestStopLimitPrice(Instrument, openOrderItem.BuySell, openOrderItem.Price);
            }
        }

        /// <summary>
        /// Converts a relative price value (distance, percentage or similar format) into an
        /// absolute price for TP/SL. It is skipped when the main price was just suggested, because
        /// that suggestion already set it.
        /// </summary>
        private void UpdateOrderPriceByFormat(IOpenOrderItem openOrderItem, bool priceWasUpdated)
        {
            if (openOrderItem == null || !openOrderItem.Active)
            {
                return;
            }

            if (priceWasUpdated || (openOrderItem.PriceValueFormat == PriceValueFormat.AbsolutePrice))
            {
                return;
            }
            if (!openOrderItem.IsTakeProfitOrder && !openOrderItem.IsStopLossOrder)
            {
                return; // Can only use relative prices on take profit/stop loss
            }

            // The conversion is relative to GetBasePrice, so moving the entry price moves a
            // relatively specified TP/SL with it.
            if (PriceValueFormatHelper.ConvertPriceValueToPrice(openOrderItem.PriceValue, GetBasePrice(), openOrderItem.PriceValueFormat, Instrument, TradeHelper.IsStopOrder(openOrderItem.OrderType), openOrderItem.BuySell, out double suggestedPrice))
            {
                openOrderItem.UpdatePrice(suggestedPrice);
            }
        }

        /// <summary>
        /// Checks position, primary, OCO, SL, then TP and returns the first id match. Get(0)
        /// therefore returns the first unplaced item in that order.
        /// </summary>
        public IOpenOrderItem? Get(int orderId)
        {
            IOpenOrderItem? openOrderItem = null;
            if (Position != null && orderId == Position.OrderId)
            {
                openOrderItem = Position;
            }
            else if (OrderPrimary != null && orderId == OrderPrimary.OrderId)
            {
                openOrderItem = OrderPrimary;
            }
            else if (OrderSecondaryOco != null && orderId == OrderSecondaryOco.OrderId)
            {
                openOrderItem = OrderSecondaryOco;
            }
            else if (OrderSecondaryStopLoss != null && orderId == OrderSecondaryStopLoss.OrderId)
            {
                openOrderItem = OrderSecondaryStopLoss;
            }
            else if (OrderSecondaryTakeProfit != null && orderId == OrderSecondaryTakeProfit.OrderId)
            {
                openOrderItem = OrderSecondaryTakeProfit;
            }
            return openOrderItem;
        }

        /// <summary>
        /// Returns the slot's item, creating a default through Add(OrderItemType) when it is empty
        /// and create is true. Position has no case in that Add, so asking for a missing position
        /// with create true throws there.
        /// </summary>
        public IOpenOrderItem? Get(OrderItemType selectionId, bool create = true)
        {
            IOpenOrderItem? openOrderItem = null;
            switch (selectionId)
            {
                case OrderItemType.Position:
                    openOrderItem = Position;
                    break;
                case OrderItemType.Primary:
                    openOrderItem = OrderPrimary;
                    break;
                case OrderItemType.SecondaryOco:
                    openOrderItem = OrderSecondaryOco;
                    break;
                case OrderItemType.SecondaryStopLoss:
                    openOrderItem = OrderSecondaryStopLoss;
                    break;
                case OrderItemType.SecondaryTakeProfit:
                    openOrderItem = OrderSecondaryTakeProfit;
                    break;
                case OrderItemType.IfDoneSlave:
                    if (OrderSecondaryStopLoss != null)
                    {
                        openOrderItem = OrderSecondaryStopLoss;
                    }
                    else if (OrderSecondaryTakeProfit != null)
                    {
                        openOrderItem = OrderSecondaryTakeProfit;
                    }
                    break;
            }
            if (openOrderItem == null & create)
            {
                openOrderItem = Add(selectionId);
            }

            return openOrderItem;
        }

        protected void UpdateTotalOrNominalValue()
        {
            if (OrderPrimary != null)
            {
                // Nominal value is shown only on the primary and comes from the trade logic's
                // latest calculation.
                OrderPrimary.TotalOrNominalValue = TradeLogic.OrderNominalValue;
            }
        }

        /// <summary>
        /// Base settings for every load into the trade logic. Trading permission comes from the
        /// shell here, not from this object's IsTradingEnabled.
        /// </summary>
        protected virtual void SetOrderCommon()
        {
            TradeLogic.TradeMode = TradeMode.Orders;
            TradeLogic.IsTradingEnabled = ClientStation.Shell!.IsTradingEnabled;
            TradeLogic.Account = Account;
            TradeLogic.Instrument = Instrument;
            TradeLogic.AllocationKey = AllocationKey;
        }


        protected virtual void SetOrderSide(IOpenOrderItem item)
        {
            TradeLogic.BuySell = item.BuySell;
        }

        /// <summary>
        /// If the trade logic rejects the item's amount format, the plain amount is sent in Units.
        /// For example, an amount entered in a format the trade logic does not accept, with Amount
        /// 1000, goes as 1000 Units.
        /// </summary>
        private void SetOrderAmount(IOpenOrderItem item)
        {
            if (TradeLogic.IsSupportedAmountValueFormat(item.AmountValueFormat))
            {
                TradeLogic.AmountValue = item.AmountValue;
                TradeLogic.AmountValueFormat = item.AmountValueFormat;
            }
            else
            {
                TradeLogic.AmountValue = item.Amount;
                TradeLogic.AmountValueFormat = AmountInputFormat.Units;
            }
            TradeLogic.AmountFilled = item.AmountFilled;
        }

        /// <summary>
        /// A position is loaded as a closing order: Market with price 0, or Limit at the position's
        /// price when Market is not supported, always GoodUntilCancel.
        /// </summary>
        private void SetOrderDurationTypePrices(IOpenOrderItem item)
        {
            if (item.IsPosition)
            {
                OrderType orderType = OrderType.Market;
                double price = 0;
                if (!TradeLogic.IsSupportedOrderType(orderType))
                {
                    orderType = OrderType.Limit;
                    price = item.Price;
                }
                TradeLogic.SetOrderType(orderType, false);
                TradeLogic.SetOrderDuration(new OrderDuration(DurationType.GoodUntilCancel), false);
                TradeLogic.OrderPrice = price;
                return;
            }

            // For ordinary items the user-set flags tell the trade logic whether the type and
            // duration may be adjusted for it.
            TradeLogic.SetOrderType(item.OrderType, item.IsOrderTypeSetByUser);
            TradeLogic.SetOrderDuration(item.OrderDuration, item.IsOrderDurationSetByUser);
            // Market orders carry price 0, because the trade logic prices them from the market.
            TradeLogic.OrderPrice = TradeHelper.IsMarketOrder(TradeLogic.OrderType) ? 0 : item.Price;

            // Only stop-limit based types keep a second price. For other types, a set second price
            // is reset to 0 so it is not sent.
            if (TradeHelper.IsBaseStopOrderType(OrderType.StopLimit, TradeLogic.OrderType))
            {
                TradeLogic.PriceLevel2 = item.PriceLevel2;
            }
            else if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(TradeLogic.PriceLevel2))
            {
                TradeLogic.PriceLevel2 = 0;
            }

            if (TradeHelper.IsTrailingStopOrder(item.OrderType))
            {
                TradeLogic.TrailingStopPriceDistance = item.TrailingStopPriceDistance;
                TradeLogic.TrailingStopPriceChangeThreshold = item.TrailingStopPriceChangeThreshold;
            }
            else
            {
                TradeLogic.TrailingStopPriceDistance = 0;
                TradeLogic.TrailingStopPriceChangeThreshold = 0;
            }
        }

        /// <summary>
        /// Copies the relation ids prepared by SetOrderRelation. RelatedPositionId becomes the
        /// trade logic's ClosePositionId.
        /// </summary>
        protected virtual void SetOrderRelations(IOpenOrderItem item)
        {
            TradeLogic.RelatedOrderId = item.RelatedOrderId;
            TradeLogic.SecondRelatedOrderId = item.SecondRelatedOrderId;
            TradeLogic.OrderRelation = item.OrderRelation;
            TradeLogic.ClosePositionId = item.RelatedPositionId;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Copies settings from the underlying trade logic object.
        /// <para>This is used when a TradeLogic object is passed to the order
        /// object's constructor rather than being created internally.</para>
        /// </summary>
        private void UpdateOrderTradeLogicFromTradeLogic()
        {
            // The three simulated property changes below would each request a price update. The
            // deferral collapses them into one request when it ends.
            DeferPriceUpdateRequest(true);
            if (!string.IsNullOrEmpty(TradeLogic.Account) && TradeLogic.Account != Account)
            {
                TradeLogicPropertyChanged(TradeLogic, new PropertyChangedEventArgs(PropertyNameAccount));
            }
            if (TradeLogic.Instrument != null && TradeLogic.Instrument.IsValid && TradeLogic.Instrument != Instrument)
            {
                TradeLogicPropertyChanged(TradeLogic, new PropertyChangedEventArgs(PropertyNameInstrument));
            }
            if (TradeLogic.AllocationKey != null && TradeLogic.AllocationKey != AllocationKey)
            {
                TradeLogicPropertyChanged(TradeLogic, new PropertyChangedEventArgs(PropertyNameAllocationKey));
            }
            DeferPriceUpdateRequest(false);
        }
        #endregion

        #region Events Invokers

        private void OnModeChanged()
        {
            ModeChanged.SafeInvoke(this, System.EventArgs.Empty);
        }

        public void OnUserMessage(string text, MessageType messageType)
        {
            OnUserMessage(this, new MessageEventArgs(text, messageType));
        }

        /// <summary>
        /// Empty texts are clear requests. While suppression is active they are dropped, so errors
        /// stay visible during refreshes and batches; non-empty messages always pass.
        /// </summary>
        protected void OnUserMessage(object sender, MessageEventArgs e)
        {
            // This was hiding errors for AmountRemaining with an empty message, other errors are quickly removed when user retries order.
            if (_suppressOnUserMessageClearing && e != null && string.IsNullOrEmpty(e.Text))
            {
                return;
            }
            UserMessage.SafeInvoke(sender, e);
        }

        /// <summary>
        /// Identifies an item's slot by comparison against each slot in turn. None means the item
        /// is not loaded here.
        /// </summary>
        public OrderItemType GetItemType(OpenOrderItem item)
        {
            if (item == Position)
            {
                return OrderItemType.Position;
            }
            if (item == OrderPrimary)
            {
                return OrderItemType.Primary;
            }
            if (item == OrderSecondaryOco)
            {
                return OrderItemType.SecondaryOco;
            }
            if (item == OrderSecondaryStopLoss)
            {
                return OrderItemType.SecondaryStopLoss;
            }
            if (item == OrderSecondaryTakeProfit)
            {
                return OrderItemType.SecondaryTakeProfit;
            }
            return OrderItemType.None;
        }
        /// <summary>
        /// Requests the OrderTradeLogic object to automatically re-calculate order offset prices of the attached
        /// order processor objects. This method does nothing if the attached Trade Logic object is not valid.
        /// </summary>
        /// <param name="autoSuggestOrderPrices">Specifies which order items' price to update.</param>
        /// <param name="alwaysUpdateTradeLogic">Specifies whether to always update the trade logic object even if the
        /// instrument is undetermined (used by OrderList when an order is selected).</param>
        /// <param name="settingPrincipalProperty">Specifies whether the request comes from setting the account, instrument or
        /// an order item, in which case the trade logic is updated even if its account or instrument differ.</param>
        public bool RequestPriceUpdate(AutoSuggestOrderPrices autoSuggestOrderPrices, bool alwaysUpdateTradeLogic = false, bool settingPrincipalProperty = false)
        {
            // Reloads the trade logic with PrimaryOrPosition and records the suggestion level for
            // the next price update. Returns false when blocked, deferred, incomplete, mismatched
            // or without items, and true only when the load did not fail and no instrument change
            // was pending beforehand.
            if (Working)
            {
                return false;
            }
            if (TradeLogic == null) { return false; }

            if (IsPriceUpdateRequestDefered)
            {
                // While deferred, only the strongest request is kept and replayed when
                // DeferPriceUpdateRequest closes the last level.
                if (autoSuggestOrderPrices > _deferedPriceUpdateRequest)
                {
                    _deferedPriceUpdateRequest = autoSuggestOrderPrices;
                }
                return false;
            }

            if (string.IsNullOrEmpty(Account) || Instrument == null)
            {
                // special case when the widget is loaded the order selection might have not been set yet (this is seen that the trade logic is not updated even if no instrument is available)
                if (alwaysUpdateTradeLogic)
                {
                    // With alwaysUpdateTradeLogic, a missing account or instrument still clears
                    // the trade logic's order through SetOrder(null).
                    SetOrder(null); // Erase current order in the trade logic
                }
                return false;
            }
            // Only setters of account, instrument or items may push into a trade logic that
            // currently holds a different account or instrument. Other requests are ignored.
            if (Account != TradeLogic.Account || Instrument != TradeLogic.Instrument)
            {
                if (!settingPrincipalProperty)
                {
                    return false;
                }
            }
            if (PrimaryOrPosition == null) { return false; }
            // All clears every user-set flag, so the following updates replace every price,
            // including typed ones.
            if (autoSuggestOrderPrices == AutoSuggestOrderPrices.All)
            {
                if (OrderPrimary != null)
                    OrderPrimary.IsPriceSetByUser = false;
                if (OrderSecondaryOco != null)
                    OrderSecondaryOco.IsPriceSetByUser = false;
                if (OrderSecondaryTakeProfit != null)
                    OrderSecondaryTakeProfit.IsPriceSetByUser = false;
                if (OrderSecondaryStopLoss != null)
                    OrderSecondaryStopLoss.IsPriceSetByUser = false;
            }
            _updatingPrice = autoSuggestOrderPrices;
            // Read before SetOrder, because loading may itself complete the pending instrument
            // change.
            bool done = TradeLogic.IsInstrumentSetPending;
            SetOrderStatus result = SetOrder(PrimaryOrPosition);
            return result != SetOrderStatus.Failed && !done;
        }

        /// <summary>
        /// Updates the active states for secondary order items (OCO, TP, SL) based on
        /// the current mode.
        /// </summary>
        private void SelectionUpdated()
        {
            // Applies the mode's active flags, creating missing secondaries as needed. Primary
            // activates only the primary. IfDoneOco and StopLossTakeProfitOnly create TP and SL
            // and turn off OCO. Oco creates an OCO partner and turns off TP/SL.
            switch (Mode)
            {
                case OrderTradeLogicMode.Primary:
                    if (OrderPrimary != null) { OrderPrimary.Active = true; }
                    if (OrderSecondaryOco != null) { OrderSecondaryOco.Active = false; }
                    if (OrderSecondaryTakeProfit != null) { OrderSecondaryTakeProfit.Active = false; }
                    if (OrderSecondaryStopLoss != null) { OrderSecondaryStopLoss.Active = false; }

                    break;

                case OrderTradeLogicMode.IfDoneOco:
                case OrderTradeLogicMode.StopLossTakeProfitOnly:
                    if (OrderSecondaryOco != null) { OrderSecondaryOco.Active = false; }

                    PriceDistanceData? priceDistanceData = null;
                    if (Instrument != null)
                    {
                        priceDistanceData = ClientStation.Shell!.Instruments.GetPriceDistanceData(Instrument);
                    }

                    if (OrderSecondaryTakeProfit == null)
                    {
                        // Get creates and stores the item through Add when it is missing. The
                        // assignment here stores the same reference again.
                        OrderSecondaryTakeProfit = Get(OrderItemType.SecondaryTakeProfit);    // create new order
                    }
                    // Active flags of TP and SL are recomputed only while the primary is new and
                    // the leg itself is unplaced. Placed legs keep their state.
                    if (OrderPrimary == null || OrderPrimary.OrderId == 0)
                    {
                        if (OrderSecondaryTakeProfit.OrderId == 0)
                        {
                            OrderSecondaryTakeProfit.Active = Mode == OrderTradeLogicMode.IfDoneOco && priceDistanceData != null && priceDistanceData.PrefillRelatedOrdersForOrders && OrderSecondaryTakeProfit.SupportedOrderTypes != null && OrderSecondaryTakeProfit.SupportedOrderTypes.Length > 0;
                        }
                    }

                    if (OrderSecondaryStopLoss == null)
                    {
                        OrderSecondaryStopLoss = Get(OrderItemType.SecondaryStopLoss);    // create new order
                    }
                    if (OrderPrimary == null || OrderPrimary.OrderId == 0)
                    {
                        if (OrderSecondaryStopLoss.OrderId == 0)
                        {
                            OrderSecondaryStopLoss.Active = Mode == OrderTradeLogicMode.IfDoneOco && priceDistanceData != null && priceDistanceData.PrefillRelatedOrdersForOrders && OrderSecondaryStopLoss.SupportedOrderTypes != null && OrderSecondaryStopLoss.SupportedOrderTypes.Length > 0;
                        }
                    }
                    break;
                case OrderTradeLogicMode.Oco:
                    // Oco needs a primary. Without one, no partner is created and TP/SL are only
                    // turned off.
                    if (OrderPrimary != null)
                    {
                        OrderPrimary.Active = true;
                        if (OrderSecondaryOco == null)
                        {
                            OrderSecondaryOco = Get(OrderItemType.SecondaryOco);  // create new order
                            // The partner takes the complementary type: for example, a Stop
                            // primary gets a Limit partner and a Limit primary a Stop partner.
                            if (TradeHelper.IsStopOrder(OrderPrimary.OrderType))
                            {
                                OrderSecondaryOco.OrderType = OrderType.Limit;
                            }
                            else
                            {
                                OrderSecondaryOco.OrderType = OrderType.Stop;
                            }
                        }
                        OrderSecondaryOco.Active = true;
                    }
                    if (OrderSecondaryTakeProfit != null) { OrderSecondaryTakeProfit.Active = false; }
                    if (OrderSecondaryStopLoss != null) { OrderSecondaryStopLoss.Active = false; }

                    break;
            }
        }

        /// <summary>
        /// Marks the sent item done and adopts the server id only for a new order; changed orders
        /// keep their id. Then it moves on to the next item.
        /// </summary>
        private void HandleOrderPlacedOrChanged(IOpenOrderItem order, int orderId)
        {
            if (order == null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            order.State = OpenOrderItemState.Processed;
            if (order.OrderId == 0)
            {
                order.OrderId = orderId;
            }
            QueueNextOrderOrCallOnOrdersPlaced();
        }

        /// <summary>
        /// A cancelled item returns to id 0, so a later execution would place it again as new.
        /// </summary>
        private void HandleOrderCanceled(IOpenOrderItem order, int orderId)
        {
            if (order == null)
            {
                throw new ArgumentNullException(nameof(order));
            }
            order.State = OpenOrderItemState.Processed;
            order.OrderId = 0;
            QueueNextOrderOrCallOnOrdersPlaced();
        }

        /// <summary>
        /// The executed item becomes a position. With more items pending, the thread pauses 100 ms
        /// before the next item is queued. CurrentOrder is passed in by DirectTradeTradeExecuted,
        /// so an execution without a current item throws here.
        /// </summary>
        private void HandleOrderExecuted(IOpenOrderItem order, TradeExecutedEventArgs args)
        {
            if (order == null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            order.State = OpenOrderItemState.Processed;
            ChangeOrderToPosition(order, args.OrderId, args.Amount);
            if (MoreOrdersToProcess())
            {
                System.Threading.Thread.Sleep(100);
            }
            QueueNextOrderOrCallOnOrdersPlaced();
        }

        /// <summary>
        /// Turns a filled order into the position item. A filled primary or OCO leg then takes the
        /// Position slot, and the remaining TP/SL are re-linked to it, or converted into a
        /// standalone OCO pair when position-related orders are not possible.
        /// </summary>
        private void ChangeOrderToPosition(IOpenOrderItem order, int positionId, double amountFilled, PositionInfo? position = null)
        {
            if (order == null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            // The position id replaces the order id, so later lookups in Get and the cache use the
            // position.
            order.IsPosition = true;
            order.OrderId = positionId;
            order.AmountFilled = amountFilled;

            if (order == OrderPrimary || order == OrderSecondaryOco)
            {
                // DNA-1924
                if (ModeChangeAllowed
                    && (IsOwnerInIntradayNettingMode || (Instrument.GetInstrumentTypeOrderRelationTypes() & OrderRelationTypes.Related) == 0))
                {
                    if (order == OrderPrimary)
                    {
                        if ((OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active)
                            || (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active))
                        {
                            ChangeFromRelatedOcoToStandaloneOco();
                            return;
                        }
                    }
                }

                // The slot is chosen before the slots are cleared. The Position setter already
                // clears primary and OCO, and the next two lines repeat that.
                Position = order == OrderPrimary ? OrderPrimary : OrderSecondaryOco;
                OrderPrimary = null;
                OrderSecondaryOco = null;

                // In case of partially filled orders, the related TP/SL orders sent to the server must match the filled amount.
                // Therefore the supported related orders relation types must be updated based on partially filled amount, which
                // may not exist before this position is updated from cache!
                // In addition, orders may come through cache before the updated position. Also in this case allow related orders.
                OrderRelationTypes supportedRelations = GetSupportedOrderRelations();
                if (position != null)
                {
                    if (position.Amount != order.Amount)
                    {
                        supportedRelations &= ~OrderRelationTypes.Related;
                    }
                    if (position.RelatedPositionId == -1)
                    {
                        supportedRelations &= ~OrderRelationTypes.Related;
                    }
                }

                // Related allowed: TP and SL are linked and then adjusted to the position by the
                // virtual ChangeOrderToMatchPosition.
                if ((supportedRelations & OrderRelationTypes.Related) == OrderRelationTypes.Related)
                {
                    if (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active)
                    {
                        SetOrderRelation(OrderSecondaryTakeProfit, OrderSecondaryStopLoss);
                        ChangeOrderToMatchPosition(OrderSecondaryTakeProfit, Position);
                    }
                    if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active)
                    {
                        SetOrderRelation(OrderSecondaryStopLoss, OrderSecondaryTakeProfit);
                        ChangeOrderToMatchPosition(OrderSecondaryStopLoss, Position);
                    }
                }
                else
                {
                    if (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active)
                    {
                        SetOrderRelation(OrderSecondaryTakeProfit, OrderSecondaryStopLoss);
                    }
                    if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active)
                    {
                        SetOrderRelation(OrderSecondaryStopLoss, OrderSecondaryTakeProfit);
                    }
                }
            }

        }

        /// <summary>
        /// Converts active TP/SL under a filled primary into a standalone primary plus OCO pair. It
        /// only runs when mode changes are allowed, the owner uses intraday netting and at least
        /// one of TP or SL is active; otherwise it returns false.
        /// </summary>
        protected bool ChangeFromRelatedOcoToStandaloneOco()
        {
            // DNA-1924
            if (!ModeChangeAllowed
                || !IsOwnerInIntradayNettingMode ||
                ((OrderSecondaryTakeProfit == null || !OrderSecondaryTakeProfit.Active)
                && (OrderSecondaryStopLoss == null || !OrderSecondaryStopLoss.Active)))
            {
                return false;
            }

            // Move active TP/SL to primary/Oco.
            if (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active)
            {
                OrderPrimary!.Update(OrderSecondaryTakeProfit);
                if (OrderSecondaryOco != null)
                {
                    OrderSecondaryOco.Update(OrderSecondaryStopLoss);
                }
                else if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active)
                {
                    OrderSecondaryOco = OrderSecondaryStopLoss;
                    OrderSecondaryStopLoss = OrderSecondaryStopLoss.Copy().Update(OrderSecondaryStopLoss); // Clear TP
                }
            }
            else
            {
                // Without an active TP, the primary is updated from the SL and an existing OCO
                // partner is updated with null.
                OrderPrimary!.Update(OrderSecondaryStopLoss);
                if (OrderSecondaryOco != null)
                {
                    OrderSecondaryOco.Update(null);
                }
            }

            OrderPrimary.Active = true;
            // The primary is linked to the OCO slot's order id, and the OCO to the primary's,
            // using the position-free rules of SetOrderRelation.
            SetOrderRelation(OrderPrimary, OrderSecondaryOco);
            if (OrderSecondaryOco != null)
            {
                SetOrderRelation(OrderSecondaryOco, OrderPrimary);
            }
            // The old TP/SL legs are deactivated and reset to id 0, so they are not cancelled or
            // resent as children.
            if (OrderSecondaryTakeProfit != null)
            {
                OrderSecondaryTakeProfit.Active = false;
                OrderSecondaryTakeProfit.OrderId = 0;
            }
            if (OrderSecondaryStopLoss != null)
            {
                OrderSecondaryStopLoss.Active = false;
                OrderSecondaryStopLoss.OrderId = 0;
            }

            // Aligns the OCO side with the new primary, then selects Oco or Primary mode. The Mode
            // setter in turn re-runs activation and relations.
            SynchronizeSecondaryOrders(OrderPrimary);

            if (OrderSecondaryOco != null && OrderSecondaryOco.Active)
            {
                Mode = OrderTradeLogicMode.Oco;
            }
            else
            {
                Mode = OrderTradeLogicMode.Primary;
            }

            // The new primary is loaded into the trade logic right away, so it shows the converted
            // order.
            SetOrder(OrderPrimary);
            return true;
        }

        /// <summary>
        /// Base implementation changes nothing. Derived classes can align a TP/SL (for example its
        /// amount) with the position and report whether they did.
        /// </summary>
        protected virtual bool ChangeOrderToMatchPosition(IOpenOrderItem orderItem, IOpenOrderItem position)
        {
            return false;
        }

        /// <summary>
        /// Reconciles the loaded items with the order cache after outside changes. While Working it
        /// only sets a flag; OnOrdersPlaced or OnOrdersRejected runs it later with
        /// reportClosedOrChanged false.
        /// </summary>
        private void DoHandleOrderChangedExternal(bool reportClosedOrChanged)
        {
            if (Working)
            {
                _handleOrderChangedExternalPostponed = true;
                return;
            }

            _handleOrderChangedExternalPostponed = false;

            // Do the following not to interrupt order that are in process and to not interrupt a user input
            // which causes RequestPriceUpdate to update the trade logic halfway

            _suppressOnUserMessageClearing = true;

            // The primary's id is captured before the refresh, because a closed primary may lose
            // it. -1 stands for no primary.
            int activePrimaryOrderId = OrderPrimary?.OrderId ?? -1;

            // Clearing messages is suppressed across the four refreshes, so item updates do not
            // erase the current error text.
            OrderAction primaryOrderReport = UpdateOrderFromOrderCache(OrderPrimary);
            OrderAction ocoReport = UpdateOrderFromOrderCache(OrderSecondaryOco);
            OrderAction slReport = UpdateOrderFromOrderCache(OrderSecondaryStopLoss);
            OrderAction tpReport = UpdateOrderFromOrderCache(OrderSecondaryTakeProfit);
            _suppressOnUserMessageClearing = false;

            // A leg that appeared on the server activates its item and switches mode. TP/SL choose
            // IfDoneOco with an active primary and StopLossTakeProfitOnly otherwise. Later
            // assignments win, so a TP placement decides last.
            if (ocoReport == OrderAction.Placed)
            {
                OrderSecondaryOco!.Active = true;
                Mode = OrderTradeLogicMode.Oco;
            }
            if (slReport == OrderAction.Placed)
            {
                OrderSecondaryStopLoss!.Active = true;
                Mode = (OrderPrimary?.Active ?? false) ? OrderTradeLogicMode.IfDoneOco : OrderTradeLogicMode.StopLossTakeProfitOnly;
            }
            if (tpReport == OrderAction.Placed)
            {
                OrderSecondaryTakeProfit!.Active = true;
                Mode = (OrderPrimary?.Active ?? false) ? OrderTradeLogicMode.IfDoneOco : OrderTradeLogicMode.StopLossTakeProfitOnly;
            }

            // Closed and changed events are raised only for live cache updates, not for postponed
            // runs after a batch.
            if (reportClosedOrChanged)
            {
                if (primaryOrderReport == OrderAction.Closed)
                {
                    OnPrimaryOrderClosed(activePrimaryOrderId);
                }
                if (primaryOrderReport != OrderAction.None || ocoReport != OrderAction.None || slReport != OrderAction.None || tpReport != OrderAction.None)
                {
                    OnOrdersChanged();
                }
            }
        }

        /// <summary>
        /// Compares one item with the cache entry it should match. Open items report Closed when
        /// their order has gone, or Placed/Changed when it differs. Non-open items report Placed
        /// when an expected order now exists, for example a TP placed for the position elsewhere.
        /// </summary>
        private OrderAction UpdateOrderFromOrderCache(IOpenOrderItem? item)
        {
            if (item == null || Working)
            {
                return OrderAction.None;
            }

            // The id to look up depends on the item's role; see ExpectedOrderId. Invalid ids mean
            // there is nothing to look for.
            int expectedOrderId = ExpectedOrderId(item);
            if (item.OrderStatus == OrderStatus.Open)
            {
                int activeOrderId = item.OrderId;
                OrderInfo? orderInfo = TradeHelper.IsValidId(expectedOrderId) ? _positionsAndOrdersCache.GetOrderInfo(expectedOrderId, Account) : null;
                if (orderInfo == null)
                {
                    if (item.UpdateOriginalOrder(null)) // Not found any more, therefore it was cancelled/closed
                    {
                        return OrderAction.Closed;
                    }
                }
                else if (item.UpdateOriginalOrder(orderInfo))
                {
                    // The expected id differs from the item's id when the order was replaced by
                    // another one, which is reported as Placed. The same id with new data is
                    // Changed.
                    if (activeOrderId != expectedOrderId)
                    {
                        return OrderAction.Placed;
                    }
                    else
                    {
                        return OrderAction.Changed;
                    }
                }
            }
            else if (TradeHelper.IsValidId(expectedOrderId))
            {
                // Nothing to do when the order was canceled/closed since placing the order because closing orders are never active, but active.
                // Instead if somebody placed another order elsewhere, the order ID must be looked up.
                OrderInfo orderInfo = _positionsAndOrdersCache.GetOrderInfo(expectedOrderId, Account);
                // UpdateOriginalOrder reports whether anything changed, so an unchanged cache
                // entry gives None.
                if (orderInfo != null && item.UpdateOriginalOrder(orderInfo))
                {
                    return OrderAction.Placed;
                }
            }
            return OrderAction.None;
        }

        /// <summary>
        /// Finds out the order ID currently expected for a position or order item.
        /// </summary>
        /// <param name="item">The order or position item to find out the expected order ID for.</param>
        /// <returns>The expected order ID for the given order or position item which may be -1 if the
        /// order cannot be placed.</returns>
        private int ExpectedOrderId(IOpenOrderItem item)
        {
            if (item == null)
            {
                return -1;
            }
            // Primary and position items expect their own id. OCO partners take the primary's
            // RelatedOrderId. TP and SL take ids from the primary's two relation slots, or from
            // the position's.
            if (item.IsPrimaryOrder || item.IsPosition)
            {
                return item.OrderId;
            }

            if (item.IsSecondaryOcoOrder)
            {
                if (OrderPrimary != null && OrderPrimary.Active && OrderPrimary.OrderRelation == OpenOrderRelation.OCO)
                {
                    return OrderPrimary.RelatedOrderId;
                }
            }
            else if (item.IsStopLossOrder)
            {
                // Under an IfDoneOco primary, an SL whose own id already sits in either slot keeps
                // it, so ids are not swapped.
                if (OrderPrimary != null && OrderPrimary.Active && OrderPrimary.OrderRelation == OpenOrderRelation.IfDoneOco)
                {
                    if (TradeHelper.IsValidId(item.OrderId))
                    {
                        if (item.OrderId == OrderPrimary.RelatedOrderId ||
                             item.OrderId == OrderPrimary.SecondRelatedOrderId)
                        {
                            // The OrderPrimary is allowed to point to either TP or SL so we make
                            // sure we don't switch the order IDs up.
                            return item.OrderId;
                        }
                    }

                    // Otherwise the SL takes the primary's second slot unless the TP already holds
                    // that id; then it falls back to its own RelatedOrderId. For example, primary
                    // slots 300/301 and TP 0 give the SL 301.
                    return (OrderSecondaryTakeProfit != null
                            && TradeHelper.IsValidId(OrderSecondaryTakeProfit.OrderId)
                            && OrderSecondaryTakeProfit.OrderId == OrderPrimary.SecondRelatedOrderId)
                                ? item.RelatedOrderId
                                : OrderPrimary.SecondRelatedOrderId;
                }
                else if (Position != null && Position.Active)
                {
                    // For a position, SL follows the second related id and TP the first.
                    return Position.SecondRelatedOrderId;
                }
            }
            else if (item.IsTakeProfitOrder)
            {
                if (OrderPrimary != null && OrderPrimary.Active && OrderPrimary.OrderRelation == OpenOrderRelation.IfDoneOco)
                {
                    if (TradeHelper.IsValidId(item.OrderId))
                    {
                        if (item.OrderId == OrderPrimary.RelatedOrderId ||
                             item.OrderId == OrderPrimary.SecondRelatedOrderId)
                        {
                            return item.OrderId;
                        }
                    }

                    // Mirror of the SL case: the TP takes the first slot unless the SL holds it,
                    // in which case it uses its own SecondRelatedOrderId.
                    return (OrderSecondaryStopLoss != null
                            && TradeHelper.IsValidId(OrderSecondaryStopLoss.OrderId)
                            && OrderSecondaryStopLoss.OrderId == OrderPrimary.RelatedOrderId)
                                ? item.SecondRelatedOrderId
                                : OrderPrimary.RelatedOrderId;
                }
                else if (Position != null && Position.Active)
                {
                    return Position.RelatedOrderId;
                }
            }

            // -1 means no expected order, for example an OCO partner without an active OCO
            // primary.
            return -1;
        }

        /// <summary>
        /// Refreshes the cached quotes, the price validity of market items and the nominal value.
        /// It does not raise BidAskChanged; RaiseBidAskChanged does that separately.
        /// </summary>
        protected void OnBidAskChanged()
        {
            _lastAsk = TradeLogic.GetDealerAsk();
            _lastBid = TradeLogic.GetDealerBid();
            UpdatePriceValidity();
            UpdateTotalOrNominalValue();
        }

        private void UpdatePriceValidity()
        {
            SetPriceValidity(OrderPrimary);
            SetPriceValidity(OrderSecondaryTakeProfit);
            SetPriceValidity(OrderSecondaryStopLoss);
            SetPriceValidity(OrderSecondaryOco);
        }

        protected void RaiseBidAskChanged() => BidAskChanged.SafeInvoke(this, System.EventArgs.Empty);

        /// <summary>
        /// Only market orders carry a validity, taken from the quote type of the side they would
        /// trade on. Other types are reset to None.
        /// </summary>
        private void SetPriceValidity(IOpenOrderItem? item)
        {
            if (item == null)
            {
                return;
            }
            if (TradeHelper.IsMarketOrder(item.OrderType))
            {
                MarketSide side = PriceHelper.GetMarketSide(item.BuySell, item.OrderType, Instrument?.Type ?? InstrumentTypes.UNKNOWN);
                item.PriceValidity = PriceAid.PriceTypeToPriceValidity(GetPriceType(side));
            }
            else
            {
                item.PriceValidity = PriceValidity.None;
            }
        }

        protected bool IsTradeDataUpdatedDefered
        {
            get
            {
                return _deferingTradeDataUpdated > 0;
            }
        }

        /// <summary>
        /// Nesting counter clamped at zero. OnTradeDataUpdated runs when the value after the step
        /// is exactly zero. For example, a false call at 0 steps to -1, is clamped to 0 and runs
        /// nothing; true then false runs it once.
        /// </summary>
        protected void DeferTradeDataUpdated(bool defer)
        {
            int deferredChanges = (_deferingTradeDataUpdated += defer ? 1 : -1);
            if (_deferingTradeDataUpdated < 0)
            {
                _deferingTradeDataUpdated = 0;
            }
            if (deferredChanges == 0 && !IsDisposed)
            {
                OnTradeDataUpdated();
            }
        }

        /// <summary>
        /// Used by CreatePrimaryOrder to size the default amount when the trade logic has no
        /// instrument yet.
        /// </summary>
        protected abstract InstrumentTypes InstrumentType
        {
            get;
        }

        protected abstract void OnTradeDataUpdated();

        /// <summary>
        /// This method will allow the order trade logic to reset itself to some starting
        /// point between orders. This is for the benefit of the Refresher in particular so
        /// that all values are not just reset when the new order loaded into the order
        /// widget on selection.
        /// </summary>
        protected void ResetAfterTrade()
        {
            // Groups the resets so relations and validation are recomputed once, when
            // DeferChanges(false) runs in the finally block.
            DeferChanges(true);
            try
            {
                // With DisableAmountsAfterOrder, every item's amount returns to its default for
                // the instrument.
                if ((TradingSafetySettings & TradingSafetyFlags.DisableAmountsAfterOrder) != TradingSafetyFlags.None)
                {
                    if (OrderPrimary != null) { OrderPrimary.ResetAmount(Instrument); }
                    if (OrderSecondaryOco != null) { OrderSecondaryOco.ResetAmount(Instrument); }
                    if (OrderSecondaryStopLoss != null) { OrderSecondaryStopLoss.ResetAmount(Instrument); }
                    if (OrderSecondaryTakeProfit != null) { OrderSecondaryTakeProfit.ResetAmount(Instrument); }
                }

                if (ResetAllocationKeyAfterTrade)
                {
                    // The AllocationKey setter requests a price update and revalidates; the
                    // deferral holds back the validation.
                    AllocationKey = null;
                }
            }
            finally
            {
                DeferChanges(false);
            }
        }

        public bool IsSupportedAmountValueFormat(AmountInputFormat amountValueFormat)
        {
            return TradeLogic.IsSupportedAmountValueFormat(amountValueFormat);
        }
        #endregion


        /// <summary>
        /// Implemented by derived classes; CreatePrimaryOrder builds on it.
        /// </summary>
        public abstract IOpenOrderItem CreateOpenOrderItem();

        protected abstract IOpenOrderItem CreateOpenOrderItem(OrderInfo original);



        #region NotifyPropertyChangedBase



        /// <summary>
        /// Refreshes types, formats, side and relations after an item is created. It is called
        /// before the item is stored in a slot, so only the existing slots are refreshed.
        /// </summary>
        private void OnNewItemAdded(IOpenOrderItem item)
        {
            CheckNotDisposed();
            UpdateSupportedOrderTypes();
            UpdateSupportedAmountValueFormats();
            SynchronizeSecondaryOrders(PrimaryOrPosition);
            SetWantedOrderRelations();
        }

        /// <summary>
        /// Reacts to trade logic property changes by refreshing the affected item state. Unknown
        /// names are ignored, and the property name is re-raised for the principal properties even
        /// without a change.
        /// </summary>
        protected virtual void OnTradeLogicPropertyChanged(string propertyName)
        {
            CheckNotDisposed();
            switch (propertyName)
            {
                // Supported types change with account or instrument, so relations are recomputed
                // as well.
                case "SupportedOrderTypes":
                    UpdateSupportedOrderTypes();
                    //Both when the account changes, or the instrument changes.
                    UpdateSupportedOrderRelations();
                    break;
                case "SupportedAmountValueFormats":
                    UpdateSupportedAmountValueFormats();
                    break;
                case "PriceToContractFactor":
                    UpdateAmounts();
                    break;
                case "SupportedPriceValueFormats":
                    UpdateSupportedPriceValueFormats();
                    break;
                case PropertyNameInstrument:
                    // Account, instrument and allocation key are copied together inside one price
                    // deferral, so the three setters lead to a single price request.
                    if (Instrument != TradeLogic.Instrument)
                    {
                        DeferPriceUpdateRequest(true);
                        Instrument = TradeLogic.Instrument;
                        Account = TradeLogic.Account;
                        AllocationKey = TradeLogic.AllocationKey;
                        DeferPriceUpdateRequest(false);
                    }
                    OnPropertyChanged(PropertyNameInstrument);
                    break;
                case PropertyNameAccount:
                    if (Account != TradeLogic.Account)
                    {
                        DeferPriceUpdateRequest(true);
                        Instrument = TradeLogic.Instrument;
                        Account = TradeLogic.Account;
                        AllocationKey = TradeLogic.AllocationKey;
                        DeferPriceUpdateRequest(false);
                    }
                    OnPropertyChanged(PropertyNameAccount);
                    break;
                case PropertyNameAllocationKey:
                    if (AllocationKey != TradeLogic.AllocationKey)
                    {
                        DeferPriceUpdateRequest(true);
                        Instrument = TradeLogic.Instrument;
                        Account = TradeLogic.Account;
                        AllocationKey = TradeLogic.AllocationKey;
                        DeferPriceUpdateRequest(false);
                    }
                    OnPropertyChanged(PropertyNameAllocationKey);
                    break;
                case PropertyNameBuySell:
                    OnPropertyChanged(PropertyNameBuySell);
                    break;
                case PropertyNameOrderType:
                    // An order type change affects supported types, market price validity and
                    // nominal value.
                    UpdateSupportedOrderTypes();
                    UpdatePriceValidity();
                    UpdateTotalOrNominalValue();
                    OnPropertyChanged(PropertyNameOrderType);
                    break;
                case "SupportedOrderDurations":
                case "SupportedOrderDurationPeriodEndDateTimes":
                    UpdateSupportedOrderDurations();
                    break;
                case "Amount":
                case "OrderPrice":
                    UpdateTotalOrNominalValue();
                    break;
            }
        }

        #endregion

        #region IValidator

        /// <summary>
        /// Never null: before the first Validate, the shared empty result is returned.
        /// </summary>
        public IValidationResult ValidationResult => _validationResult ?? Dalneza.FrontEnd.ClientStation.ValidationResult.Empty;

        /// <summary>
        /// Takes the highest status of the four results, starting from 0 and relying on the enum's
        /// numeric order. For example, Success, Warning and Error give Error; all null gives 0.
        /// </summary>
        private ValidationStatus GetAggregateValidationStatus(ValidationResult? result1, ValidationResult? result2, ValidationResult? result3, ValidationResult? result4)
        {
            ValidationStatus status = 0;
            if (result1 != null && result1.Status > status)
            {
                status = result1.Status;
            }
            if (result2 != null && result2.Status > status)
            {
                status = result2.Status;
            }
            if (result3 != null && result3.Status > status)
            {
                status = result3.Status;
            }
            if (result4 != null && result4.Status > status)
            {
                status = result4.Status;
            }
            return status;
        }

        /// <summary>
        /// TP, SL and OCO are validated against PrimaryOrPosition.
        /// </summary>
        private IOpenOrderItem? RelatedOrdersValidationItem => PrimaryOrPosition;

        private bool IsPriceUpdateRequestDefered
        {
            get
            {
                return _deferingPriceUpdateRequest > 0;
            }
        }

        /// <summary>
        /// Same clamped counter as DeferTradeDataUpdated. When it returns to zero, the strongest
        /// recorded request runs once, without the principal-property flags, and is then reset.
        /// </summary>
        private void DeferPriceUpdateRequest(bool defer)
        {
            int deferred = (_deferingPriceUpdateRequest += defer ? 1 : -1);
            if (_deferingPriceUpdateRequest < 0)
            {
                _deferingPriceUpdateRequest = 0;
            }
            if (deferred == 0 && !IsDisposed)
            {
                RequestPriceUpdate(_deferedPriceUpdateRequest);
                _deferedPriceUpdateRequest = AutoSuggestOrderPrices.None;
            }
        }

        public bool IsChangesDefered
        {
            get
            {
                return _deferingChanges > 0;
            }
        }

        private void DeferChanges(bool defer)
        {
            // Mirrors the nesting into the trade logic's BeginChanges/EndChanges. EndChanges is
            // called only while the counter is positive, so an unmatched EndInit does not close a
            // trade logic batch.
            if (TradeLogic != null && !TradeLogic.IsDisposed)
            {
                if (defer)
                {
                    TradeLogic.BeginChanges();
                }
                else if (_deferingChanges > 0)
                {
                    TradeLogic.EndChanges();
                }
            }

            int deferredChanges = (_deferingChanges += defer ? 1 : -1);
            if (_deferingChanges < 0)
            {
                _deferingChanges = 0;
            }
            // At the outermost EndInit, relations are recomputed before validation, because
            // validation reads SupportedOrderRelations.
            if (deferredChanges == 0 && !IsDisposed)
            {
                UpdateSupportedOrderRelations();
                Validate();
            }
        }

        /// <summary>
        /// Builds validation results per item and an aggregate for the batch, publishes the item
        /// results to the items and the aggregate through ValidationResultChanged. It is skipped
        /// while changes are deferred or a batch is running.
        /// </summary>
        public virtual void Validate()
        {
            if (IsChangesDefered || Working)
            {
                return;
            }

            bool isPosition = Position != null;
            bool hasPrimary = OrderPrimary != null && OrderPrimary.Active;
            bool hasTakeProfit = OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active;
            bool hasStopLoss = OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active;
            bool hasOco = OrderSecondaryOco != null && OrderSecondaryOco.Active;

            ValidationResult? primaryValidation = null;
            if (OrderPrimary != null)
            {
                primaryValidation = new ValidationResult();
                ValidateItem(OrderPrimary, primaryValidation, OrderValidationOptions.AllData);

                // Existing algorithmic orders cannot be edited.
                if (TradeHelper.IsAlgorithmicOrder(OrderPrimary.OrderType) && OrderPrimary.OrderId != 0)
                {
                    primaryValidation.AddEntry(ValidationStatus.Error, PropertyNameOrderType, Strings.ErrorCannotEditAlgorithmicOrder);
                }
            }

            ValidationResult? takeProfitValidation = null;
            if (OrderSecondaryTakeProfit != null)
            {
                takeProfitValidation = new ValidationResult();
                // TP and SL get full validation only with an active primary; with a position, only
                // market-price checks apply.
                OrderValidationOptions options = hasPrimary ? OrderValidationOptions.AllData : OrderValidationOptions.MarketPrices;
                ValidateItem(OrderSecondaryTakeProfit, RelatedOrdersValidationItem, OrderSecondaryStopLoss, takeProfitValidation, options);
                if (OrderSecondaryTakeProfit.Active)
                {
                    // TP and SL must trade against their parent's side.
                    if (PrimaryOrPosition.BuySell == OrderSecondaryTakeProfit.BuySell)
                    {
                        takeProfitValidation.AddEntry(ValidationStatus.Error, PropertyNameBuySell, Strings.ErrorBuySellForTakeProfitCannotBeSameAsPrimaryOrder);
                    }

                    if (OrderSecondaryTakeProfit.OrderType != OrderType.Limit)
                    {
                        takeProfitValidation.AddEntry(ValidationStatus.Error, PropertyNameOrderType, Strings.ErrorOrderTypeForTakeProfitCanOnlyBeLimit);
                    }

                    // Against an entry order, a Sell TP must be above the entry and a Buy TP below
                    // it. For example, a Buy Limit entry at 100 with a Sell TP at 99 is an error.
                    // Market entries compare with ask for Buy TPs and bid for Sell TPs.
                    if (hasPrimary)
                    {
                        if (OrderSecondaryTakeProfit.BuySell == BuySellType.Buy)
                        {
                            double masterPrice = TradeHelper.IsMarketOrder(OrderPrimary.OrderType) ? MarketAsk : OrderPrimary.Price;
                            if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(masterPrice) && OrderSecondaryTakeProfit.Price >= masterPrice)
                            {
                                takeProfitValidation.AddEntry(ValidationStatus.Error, "OrderPrice", Strings.ErrorTakeProfitOrderPriceMustBeLowerThanEntryPrice);
                            }
                        }
                        else
                        {
                            double masterPrice = TradeHelper.IsMarketOrder(OrderPrimary.OrderType) ? MarketBid : OrderPrimary.Price;
                            if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(masterPrice) && OrderSecondaryTakeProfit.Price <= masterPrice)
                            {
                                takeProfitValidation.AddEntry(ValidationStatus.Error, "OrderPrice", Strings.ErrorTakeProfitOrderPriceMustBeHigherThanEntryPrice);
                            }
                        }
                    }
                }
            }

            ValidationResult? stopLossValidation = null;
            if (OrderSecondaryStopLoss != null)
            {
                stopLossValidation = new ValidationResult();
                OrderValidationOptions options = hasPrimary ? OrderValidationOptions.AllData : OrderValidationOptions.MarketPrices;
                ValidateItem(OrderSecondaryStopLoss, RelatedOrdersValidationItem, OrderSecondaryTakeProfit, stopLossValidation, options);
                if (OrderSecondaryStopLoss.Active)
                {
                    if (PrimaryOrPosition.BuySell == OrderSecondaryStopLoss.BuySell)
                    {
                        stopLossValidation.AddEntry(ValidationStatus.Error, PropertyNameBuySell, Strings.ErrorBuySellForStopLossOrderCannotBeSameAsPrimaryOrder);
                    }
                    // For SL the direction is reversed: a Sell SL must be below the entry and a
                    // Buy SL above it. For example, a Buy entry at 100 with a Sell SL at 101 is an
                    // error.
                    if (hasPrimary)
                    {
                        if (OrderSecondaryStopLoss.BuySell == BuySellType.Buy)
                        {
                            double masterPrice = TradeHelper.IsMarketOrder(OrderPrimary.OrderType) ? MarketAsk : OrderPrimary.Price;
                            if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(masterPrice) && OrderSecondaryStopLoss.Price <= masterPrice)
                            {
                                stopLossValidation.AddEntry(ValidationStatus.Error, "OrderPrice", Strings.ErrorStopLossOrderPriceMustBeHigherThanEntryPrice);
                            }
                        }
                        else
                        {
                            double masterPrice = TradeHelper.IsMarketOrder(OrderPrimary.OrderType) ? MarketBid : OrderPrimary.Price;
                            if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(masterPrice) && OrderSecondaryStopLoss.Price >= masterPrice)
                            {
                                stopLossValidation.AddEntry(ValidationStatus.Error, "OrderPrice", Strings.ErrorStopLossOrderPriceMustBeLowerThanEntryPrice);
                            }
                        }
                    }
                }
            }

            ValidationResult? ocoValidation = null;
            if (OrderSecondaryOco != null)
            {
                ocoValidation = new ValidationResult();
                ValidateItem(OrderSecondaryOco, RelatedOrdersValidationItem, null, ocoValidation, OrderValidationOptions.MarketPrices);
                // OCO legs share the primary's side and must pair a Limit with a stop type. For
                // example, Limit with Limit is an error, as is a stop-type primary with any
                // non-Limit partner.
                if (OrderSecondaryOco.Active && hasPrimary)
                {
                    if (OrderPrimary!.BuySell != OrderSecondaryOco.BuySell)
                    {
                        ocoValidation.AddEntry(ValidationStatus.Error, PropertyNameBuySell, Strings.ErrorBuySellValuesForOcoOrdersDiffer);
                    }

                    if ((OrderPrimary.OrderType == OrderType.Limit && !TradeHelper.IsStopOrder(OrderSecondaryOco.OrderType)) ||
                        (TradeHelper.IsStopOrder(OrderPrimary.OrderType) && OrderSecondaryOco.OrderType != OrderType.Limit))
                    {
                        ocoValidation.AddEntry(ValidationStatus.Error, PropertyNameOrderType, Strings.ValidationErrorOcoPairMustBeLimitAndStop);
                    }
                }
            }

            // Each item receives its own result, including null for an item that has no result,
            // which clears its previous one.
            if (_orderPrimary != null)
            {
                _orderPrimary.SetValidationResult(primaryValidation);
            }
            if (_orderSecondaryTakeProfit != null)
            {
                _orderSecondaryTakeProfit.SetValidationResult(takeProfitValidation);
            }
            if (_orderSecondaryStopLoss != null)
            {
                _orderSecondaryStopLoss.SetValidationResult(stopLossValidation);
            }
            if (_orderSecondaryOco != null)
            {
                _orderSecondaryOco.SetValidationResult(ocoValidation);
            }

            ValidationResult aggregateResult = new ValidationResult();
            // Without an active primary or a position there is nothing to execute. An active OCO
            // together with active TP/SL, or an OCO without an active primary, is an illegal
            // combination.
            if (!(hasPrimary || isPosition))
            {
                aggregateResult.AddEntry(ValidationStatus.Error, "Status", Strings.ErrorPrimaryOrderNotActive);
            }
            if ((hasTakeProfit | hasStopLoss) & hasOco || hasOco && !hasPrimary)
            {
                aggregateResult.AddEntry(ValidationStatus.Error, "Status", Strings.ErrorOrderSelectionIllegal);
            }

            // Aggregate
            ValidationStatus aggregateStatus = GetAggregateValidationStatus(primaryValidation, takeProfitValidation, stopLossValidation, ocoValidation);
            // An entry with placeholder text carries the worst item status into the aggregate, so
            // CanExecuteOrders sees item errors.
            if (aggregateStatus != ValidationStatus.Success)
            {
                aggregateResult.AddEntry(aggregateStatus, "AggregateStatus", "<N/A>");
            }

            // Save updated validation messages to the current logic and call events for that
            if (TradeLogic != null)
            {
                TradeLogic.ValidateBasicState(aggregateResult);
            }

            AddAllocationInformation(aggregateResult);

            SetValidationResult(aggregateResult, false);
        }

        /// <summary>
        /// Adds an information entry when related orders are allowed but allocation blocks a TP or
        /// SL.
        /// </summary>
        private void AddAllocationInformation(ValidationResult result)
        {
            if ((SupportedOrderRelations & OrderRelationTypes.Dependent) == OrderRelationTypes.Dependent)
            {
                if (OrderBlockedDueToAllocation(OrderItemType.SecondaryTakeProfit) ||
                    OrderBlockedDueToAllocation(OrderItemType.SecondaryStopLoss))
                {

                    var infoText = RelatedPosition != null ? Strings.InformationRelatedOrdersBlockedDueToPositionAllocation : Strings.InformationRelatedOrdersBlockedDueToOrderAllocation;

                    result.AddEntry(ValidationStatus.Information, "", infoText);
                }
            }
        }

        /// <summary>
        /// A null result is replaced by the shared empty result. The event is raised only when the
        /// stored reference changes and noEvents is false.
        /// </summary>
        private bool SetValidationResult(ValidationResult? result, bool noEvents)
        {
            bool resultChanged = false;
            if (result == null)
            {
                result = Dalneza.FrontEnd.ClientStation.ValidationResult.Empty;
            }
            if (_validationResult != result)
            {
                _validationResult = result;
                if (!noEvents)
                {
                    OnValidationResultChanged();
                }
                resultChanged = true;
            }

            return resultChanged;
        }

        /// <summary>
        /// A related leg counts as blocked when it is inactive in either of two cases: a non-owner
        /// account with a pre-trade-risk related position whose TP or SL is also correlated, or an
        /// owner account with a placed primary and an allocation key.
        /// </summary>
        public bool OrderBlockedDueToAllocation(OrderItemType relatedOrderType)
        {
            bool allocationBlockOrder = false;
            IOpenOrderItem? itemToCheck = relatedOrderType switch
            {
                OrderItemType.SecondaryTakeProfit => OrderSecondaryTakeProfit,
                OrderItemType.SecondaryStopLoss => OrderSecondaryStopLoss,
                OrderItemType.SecondaryOco => OrderSecondaryOco,
                _ => null,
            };

            if (itemToCheck != null)
            {
                if (!IsIbAccountSelected() && RelatedPosition != null)
                {
                    if (RelatedPosition.CorrelationType == CorrelationTypes.PreTradeRisk &&
                            ((OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.CorrelationType == CorrelationTypes.PreTradeRisk) ||
                            (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.CorrelationType == CorrelationTypes.PreTradeRisk)))
                    {
                        allocationBlockOrder = !itemToCheck.Active;
                    }
                }
                else if (IsIbAccountSelected() && OrderPrimary != null && OrderPrimary.OrderId != 0 &&
                            AllocationKeyId != 0)
                {
                    allocationBlockOrder = !itemToCheck.Active;
                }
            }

            return allocationBlockOrder;
        }

        /// <summary>
        /// Allows related orders as long as at least one of TP, SL and OCO is not blocked.
        /// </summary>
        public bool AllowRelatedOrdersBasedOnAllocation()
        {
            return !OrderBlockedDueToAllocation(OrderItemType.SecondaryTakeProfit) ||
                !OrderBlockedDueToAllocation(OrderItemType.SecondaryStopLoss) ||
                !OrderBlockedDueToAllocation(OrderItemType.SecondaryOco);
        }

        /// <summary>
        /// True when some client's OwnerId matches the current account's ClientId; with no account
        /// object, 0 is compared instead.
        /// </summary>
        private bool IsIbAccountSelected()
        {
            if (TradeLogic != null)
            {
                int currentAccountId = TradeLogic.AccountObject == null ? 0 : TradeLogic.AccountObject.ClientId;
                if (TradeLogic.ClientInformation != null && TradeLogic.ClientInformation.Clients != null)
                {
                    foreach (var client in TradeLogic.ClientInformation.Clients)
                    {
                        if (client.OwnerId == currentAccountId)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private void OnValidationResultChanged()
        {
            ValidationResultChanged.SafeInvoke(this, System.EventArgs.Empty);
        }

        private void ValidateItem(IOpenOrderItem openOrderItem, ValidationResult result, OrderValidationOptions options)
        {
            ValidateItem(openOrderItem, null, null, result, options);
        }

        /// <summary>
        /// Validates only active items. The validation options are adjusted for position items, and
        /// market data comes from the GetMarketData delegate. The item's supported types and its
        /// original remaining amount (0 for new orders) are added to the validation data.
        /// </summary>
        private void ValidateItem(IOpenOrderItem? openOrderItem, IOpenOrderItem? primaryOrderItem, IOpenOrderItem? otherRelatedOrder, ValidationResult result, OrderValidationOptions options)
        {
            if (openOrderItem != null && openOrderItem.Active && TradeLogic != null)
            {
                OrderParameters orderParameters = openOrderItem.GetOrderParameters();

                OrderValidationOptions optionsCombination =
                    TradeLogic.CreateDefaultOrderValidationOptions(options, openOrderItem.TrailingStopMode);

                if (openOrderItem.IsPosition)
                {
                    optionsCombination |= OrderValidationOptions.OrderRepresentsPosition;
                }
                else
                {
                    optionsCombination &= ~OrderValidationOptions.OrderRepresentsPosition;
                }

                TradeValidationMarketData marketData = GetMarketData();

                OrderValidationData orderValidationData = TradeLogic.GetOrderValidationData();

                SetRelatedOrderValidationData(orderValidationData, openOrderItem, primaryOrderItem, otherRelatedOrder);

                orderValidationData.Options = optionsCombination;
                orderValidationData.OriginalOrderAmountRemaining = openOrderItem.OriginalOrder == null ? 0 : openOrderItem.OriginalOrder.AmountRemaining;
                orderValidationData.SupportedOrderTypes = openOrderItem.SupportedOrderTypes;

                TradeLogic.ValidateOrder(orderParameters, marketData, orderValidationData, result);
            }
        }

        /// <summary>
        /// Base implementation passes only the entry context. Derived classes may also use the
        /// sibling leg.
        /// </summary>
        protected virtual void SetRelatedOrderValidationData(OrderValidationData orderValidationData, IOpenOrderItem openOrderItem, IOpenOrderItem? primaryOrderItem, IOpenOrderItem? otherRelatedOrder)
        {
            orderValidationData.EntryOrderInfo = RelatedOrderInfo.Create(primaryOrderItem);
        }

        /// <summary>
        /// Defaults to TradeLogic.GetMarketData, set in the constructor. It can be replaced, for
        /// example to validate against other market data.
        /// </summary>
        public Func<TradeValidationMarketData> GetMarketData { get; set; }

        private void OrderItemValidationNeeded(object sender, System.EventArgs e)
        {
            CheckNotDisposed();
            Validate();
        }

        private void TradeLogicShowUserMessage(object sender, MessageEventArgs e)
        {
            OnUserMessage(sender, e);
        }

        private void TradeLogicTradeDataUpdated(object sender, System.EventArgs e)
        {
            OnTradeDataUpdated();
        }
        private void TradeLogicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnTradeLogicPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Central reaction to item edits. Each property decides whether to re-suggest prices,
        /// reload the trade logic, resync secondaries or recompute relations. A sender that is not
        /// an IOpenOrderItem throws.
        /// </summary>
        private void OrderItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckNotDisposed();
            if (!(sender is IOpenOrderItem item))
            {
                throw new ArgumentException(nameof(sender));
            }

            switch (e.PropertyName)
            {
                case "Active":
                    // update all open order item prices as the active state may have changed
                    if (item.Active)
                    {
                        UpdatePrices(item, AutoSuggestOrderPrices.NotPricesSetByUser);
                    }
                    UpdateSupportedOrderTypes();
                    UpdateSupportedOrderRelations();
                    if (item.IsStopLossOrder || item.IsTakeProfitOrder)
                    {
                        SetWantedOrderRelations();
                    }
                    break;
                case "AmountValue":
                    {
                        // Only the primary's amount reloads the trade logic and, when active, is
                        // copied to the secondaries.
                        if (item.IsPrimaryOrder)
                        {
                            RequestPriceUpdate(AutoSuggestOrderPrices.NotPricesSetByUser);
                            if (item.Active)
                            {
                                SynchronizeSecondaryOrdersAmount(item);
                            }
                        }

                        break;
                    }
                case "AmountValueFormat":
                    {
                        if (item.IsPrimaryOrder)
                        {
                            RequestPriceUpdate(AutoSuggestOrderPrices.NotPricesSetByUser);
                            if (item.Active)
                            {
                                SynchronizeSecondaryOrdersAmountValueFormat(item);
                            }
                        }

                        break;
                    }
                case "BuySell":
                case "OpenClose":
                    // Special handling --> The price should always be updated when the buy sell is changed
                    if (item.IsPrimaryOrder)
                    {
                        if (!RequestPriceUpdate(AutoSuggestOrderPrices.NotPricesSetByUser))
                        {
                            UpdatePrices();
                        }
                    }
                    else if (item.Active)
                    {
                        item.UpdateSupportedOrderTypes(SupportedOrderTypes);
                        item.UpdateSupportedPriceValueFormats();
                        UpdatePrices(item, AutoSuggestOrderPrices.NotPricesSetByUser);
                    }
                    SynchronizeSecondaryOrders(PrimaryOrPosition);
                    break;
                case "OrderDuration":
                    // A primary duration change reloads the trade logic, which recalculates the
                    // displayed amount, without moving prices.
                    if (item.IsPrimaryOrder) // Special handling --> also trigger re-calculation of the amount displayed
                    {
                        RequestPriceUpdate(AutoSuggestOrderPrices.None);
                    }
                    SynchronizeSecondaryOrders(PrimaryOrPosition);
                    break;
                case PropertyNameOrderType:
                    //Supported relations depend on the order type.
                    if (item.IsPrimaryOrder)
                    {
                        if (!RequestPriceUpdate(AutoSuggestOrderPrices.NotPricesSetByUser))
                        {
                            UpdatePrices();
                        }
                    }
                    else if (item.Active)
                    {
                        UpdatePrices(item, AutoSuggestOrderPrices.NotPricesSetByUser);
                    }
                    UpdateSupportedOrderRelations();
                    item.UpdateSupportedPriceValueFormats();
                    break;
                case "TrailingStopMode":
                    if (item.Active && item.TrailingStopMode != TrailingStopMode.None)
                    {
                        UpdatePrices(item, AutoSuggestOrderPrices.NotPricesSetByUser);
                    }
                    break;
                case "Price":
                    if (item.Active)
                    {
                        // Price change of primary order may have impact on OCO order [DNA-775 #17 (DNA-657)]
                        if (item.IsPrimaryOrder)
                        {
                            UpdatePrices(AutoSuggestOrderPrices.NotPricesSetByUserAndNotPrimayOrder); // Avoid double update for primary
                            _suppressOnUserMessageClearing = true; // Avoid clearing an error message by a change in the secondary order price
                            RequestPriceUpdate(AutoSuggestOrderPrices.NotPricesSetByUserAndNotPrimayOrder);
                            _suppressOnUserMessageClearing = false;
                        }
                        else
                        {
                            UpdatePrices(item, AutoSuggestOrderPrices.None);
                        }
                    }
                    break;
                case "PriceLevel2":
                case "TrailingStopPriceDistance":
                case "TrailingStopPriceChangeThreshold":
                    // Primary second-price and trailing changes reload the trade logic without
                    // suggestion; any active item then updates its dependent prices.
                    if (item.IsPrimaryOrder)
                    {
                        RequestPriceUpdate(AutoSuggestOrderPrices.None);
                    }
                    if (item.Active)
                    {
                        UpdatePrices(item, AutoSuggestOrderPrices.None);
                    }
                    break;
            }
        }

        /// <summary>
        /// Called when an order trade request has been rejected. This happens when an order
        /// could not be placed.
        /// </summary>
        /// <param name="sender">The OrderTrade object that generated the event.</param>
        /// <param name="e">Connection Error ID / Reason for rejection.</param>
        private void OrderRequestPlaceOrderRejected(object sender, RequestPlaceOrderRejectedEventArgs e)
        {
            // Builds the reject text from the request data. When a leg was already processed, or
            // fill-or-kill failed, the order may have partly filled, so the positions are
            // refreshed before the batch is declared rejected.
            CheckNotDisposed();
            RejectReasonText = FormatPlaceOrderErrorDetails(e.Reason, ClientStation.Shell!.Instruments.GetInstrument(e.Instrument), e.BuySell, e.OrderType, e.Amount, e.Price);

            // Handle order errors so that we can do a stable refresh one day where we wait with perfect accuracy for an order (ID) to be rejected or accepted.
            if ((OrderPrimary != null && OrderPrimary.State == OpenOrderItemState.Processed) ||
                (OrderSecondaryOco != null && OrderSecondaryOco.State == OpenOrderItemState.Processed) || e.Reason == RejectReason.FillOrKillFailure)
            {
                CacheResult cacheResult = _positionsAndOrdersCache.RefreshPositionsList(Account, PositionsAndOrdersCachePositionssListUpdated, null, false, -1);
                // If a refresh started, the rejection waits for
                // PositionsAndOrdersCachePositionssListUpdated. That handler may find a fill and
                // continue the queue instead.
                if (cacheResult == CacheResult.Started)
                {
                    _onOrdersRejectedPostponed = true;
                    return;
                }
                else if (IsDisposed || _positionsAndOrdersCache == null)
                {
                    return;
                }
            }
            OnOrdersRejected();
        }

        /// <summary>
        /// Called when an order has been successfully pleaced or changed.
        /// </summary>
        /// <param name="sender">The OrderTrade object that generated the event.</param>
        /// <param name="e">Order ID.</param>
        private void OrderPlacedOrChanged(object sender, OrderPlacedEventArgs e)
        {
            // The acknowledgement is applied to the item ProcessOrder last sent.
            CheckNotDisposed();
            if (CurrentOrder != null)
            {
                HandleOrderPlacedOrChanged(CurrentOrder, e.OrderId);
            }
        }

        /// <summary>
        /// Called when trying to change an order.
        /// </summary>
        /// <param name="sender">The OrderTrade object that generated the event.</param>
        /// <param name="e">Connection Error ID / Reason for rejection.</param>
        private void OrderRequestChangeOrderRejected(object sender, RequestChangeOrderRejectedEventArgs e)
        {
            CheckNotDisposed();
            string messagePrefix;
            // The message prefix names the relation group or order type. Unknown relations fall
            // back to the order id.
            switch (e.OrderRelation)
            {
                case OpenOrderRelation.None:
                    messagePrefix = string.Empty;
                    break;
                case OpenOrderRelation.IfDoneOco:
                    messagePrefix = StringHelper.GetString(OpenOrderRelation.IfDoneOco) + " - ";
                    break;
                case OpenOrderRelation.OCO:
                case OpenOrderRelation.IfDoneSlave:
                case OpenOrderRelation.IfDoneLimit:
                    messagePrefix = StringHelper.GetString(e.OrderType, null) + " - ";
                    break;
                default:
                    messagePrefix = e.OrderId + " - ";
                    break;
            }

            RejectReasonText = messagePrefix + Connection.GetRejectReasonText(e.Reason);

            OnOrdersRejected();
        }

        /// <summary>
        /// Called when an order is cancelled.
        /// </summary>
        /// <param name="sender">The OrderTrade object that generated the event.</param>
        /// <param name="e">Order ID.</param>
        private void OrderCanceled(object sender, OrderCanceledEventArgs e)
        {
            // The cancelled id is not compared with CurrentOrder; the item sent last is reset.
            CheckNotDisposed();
            if (CurrentOrder != null)
            {
                HandleOrderCanceled(CurrentOrder, e.OrderId);
            }
        }

        /// <summary>
        /// Called when attempting to cancel an order.
        /// </summary>
        /// <param name="sender">The OrderTrade object that generated the event.</param>
        /// <param name="e">Order ID and Connection Error ID.</param>
        private void OrderRequestCanceledOrderRejected(object sender, RequestCancelOrderRejectedEventArgs e)
        {
            CheckNotDisposed();
            RejectReasonText = e.OrderId + " - " + Connection.GetRejectReasonText(e.Reason);

            OnOrdersRejected();
        }

        /// <summary>
        /// Called when the positions list is updated from the cache.
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">A list of timestamped positions.</param>
        private void PositionsAndOrdersCachePositionssListUpdated(object? sender, CacheUpdatedEventArgs e)
        {
            // After a position refresh, a primary or OCO that became a position is converted and
            // the queue continues. In position mode, amounts and related ids are copied from the
            // server. Any postponed rejection runs at the end when neither case applies.
            CheckNotDisposed();
            if (_positionsAndOrdersCache == null)
            {
                return;
            }

            // If we have requested an order then we first check for a position with a master or OCO order.
            if (OrderPrimary != null && OrderPrimary.OrderId != 0)
            {
                // A position linked to the sent primary means the order filled, even if a
                // rejection came in for the next leg, so the postponed rejection is dropped.
                PositionInfo? newPosition = _positionsAndOrdersCache.GetRelatedPositionInfo(OrderPrimary.OrderId, Account, out _);
                if (newPosition != null)
                {
                    ChangeOrderToPosition(OrderPrimary, newPosition.PositionId, newPosition.Amount, newPosition);
                    _onOrdersRejectedPostponed = false;
                    QueueNextOrder();
                    return;
                }
            }

            if (OrderSecondaryOco != null && OrderSecondaryOco.OrderId != 0)
            {
                PositionInfo? newPosition = _positionsAndOrdersCache.GetRelatedPositionInfo(OrderSecondaryOco.OrderId, Account, out _);
                if (newPosition != null)
                {
                    ChangeOrderToPosition(OrderSecondaryOco, newPosition.PositionId, newPosition.Amount, newPosition);
                    _onOrdersRejectedPostponed = false;
                    QueueNextOrder();
                    return;
                }
            }

            // If we are dealing with a position we may need to update some attributes.
            // It seems like this is mainly needed when changing a position from the orders tab and setting out orders in progress (probably for the newly created TP/SL orders).
            if (Position != null && OrderPrimary == null)
            {
                // Position mode: price, related ids and amounts follow the server's view of the
                // position.
                PositionInfo? positionInfo = _positionsAndOrdersCache.GetPositionInfo(Position.OrderId, Account, out _, false);
                if (positionInfo != null)
                {
                    // In position mode order prices are allowed to change due to position updates [DNA-230 #4, Refs #1017]
                    Position.Price = positionInfo.OpenPrice;

                    Position.RelatedOrderId = positionInfo.RelatedOrderId;
                    Position.SecondRelatedOrderId = positionInfo.SecondRelatedOrderId;
                    // After a fill, the filled amount is updated; otherwise the amount itself.
                    if (Position.AmountFilled > 0)
                    {
                        Position.AmountFilled = positionInfo.Amount;
                    }
                    else
                    {
                        Position.Amount = positionInfo.Amount;
                    }
                    Position.RelatedPositionRemainingAmount = positionInfo.RemainingAmount;

                    //Normally, only when the positionInfo is different from the current,
                    // but still determine TakeProfit and StopLoss.
                    if (OrderSecondaryTakeProfit != null && OrderSecondaryStopLoss != null)
                    {
                        IOpenOrderItem tp = OrderSecondaryTakeProfit;
                        IOpenOrderItem sl = OrderSecondaryStopLoss;
                        // Swaps the roles of the TP and SL items when the server holds the SL in
                        // the first slot or the TP in the second, so each id lands in the item
                        // that already holds it. For example, RelatedOrderId 500 equal to the SL's
                        // id 500 keeps 500 on the SL item.
                        if (positionInfo.RelatedOrderId != 0 && positionInfo.RelatedOrderId == OrderSecondaryStopLoss.OrderId ||
                            positionInfo.SecondRelatedOrderId != 0 && positionInfo.SecondRelatedOrderId == OrderSecondaryTakeProfit.OrderId)
                        {
                            //Make sure the TakeProfit and StopLoss fill in correctly
                            tp = OrderSecondaryStopLoss;
                            sl = OrderSecondaryTakeProfit;
                        }
                        bool orderChanged = false;
                        //OrderRelation update separately; we may not need to update both children...
                        if (positionInfo.RelatedOrderId != tp.OrderId)
                        {
                            tp.OrderId = positionInfo.RelatedOrderId;
                            orderChanged = true;
                        }
                        if (positionInfo.SecondRelatedOrderId != sl.OrderId)
                        {
                            sl.OrderId = positionInfo.SecondRelatedOrderId;
                            orderChanged = true;
                        }

                        // The relations are re-derived and the legs re-matched to the updated
                        // position, even when no id changed.
                        if (OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active)
                        {
                            SetOrderRelation(OrderSecondaryTakeProfit, OrderSecondaryStopLoss);
                            ChangeOrderToMatchPosition(OrderSecondaryTakeProfit, Position);
                        }
                        if (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active)
                        {
                            SetOrderRelation(OrderSecondaryStopLoss, OrderSecondaryTakeProfit);
                            ChangeOrderToMatchPosition(OrderSecondaryStopLoss, Position);
                        }

                        // New ids from the server lead to a full reconciliation with the order
                        // cache, including the closed and changed events.
                        if (orderChanged)
                        {
                            DoHandleOrderChangedExternal(true);

                        }
                        _onOrdersRejectedPostponed = false;
                        QueueNextOrder();
                        return;
                    }
                }
            }

            // No fill was found, so the rejection that was waiting for this refresh is now raised.
            if (_onOrdersRejectedPostponed)
            {
                OnOrdersRejected();
            }
        }

        /// <summary>
        /// Called when the orders list is updated from the cache.
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">A list of timestamped orders.</param>
        private void PositionsAndOrdersCacheOrdersListUpdated(object? sender, CacheUpdatedEventArgs e)
        {
            // Order list changes from anywhere trigger a reconciliation, or postpone it while a
            // batch is running.
            CheckNotDisposed();
            if (_positionsAndOrdersCache == null)
            {
                return;
            }
            //Various checks regarding the update of the order cache
            DoHandleOrderChangedExternal(true);
        }

        /// <summary>
        /// Called when a non-order related trade is executed, i.e. when a position is closed.
        /// </summary>
        /// <param name="sender">The DirectTrade object that generated the event.</param>
        /// <param name="e">The related Order ID and Amount.</param>
        private void DirectTradeTradeExecuted(object sender, TradeExecutedEventArgs e)
        {
            HandleOrderExecuted(CurrentOrder, e);
        }

        /// <summary>
        /// Ends the batch after a failure: every item goes back to Edit and Working is cleared. Any
        /// reconciliation postponed during the batch runs without closed or changed events before
        /// listeners are told.
        /// </summary>
        private void OnOrdersRejected()
        {
            _onOrdersRejectedPostponed = false;
            if (OrderPrimary != null) { OrderPrimary.State = OpenOrderItemState.Edit; }
            if (OrderSecondaryOco != null) { OrderSecondaryOco.State = OpenOrderItemState.Edit; }
            if (OrderSecondaryTakeProfit != null) { OrderSecondaryTakeProfit.State = OpenOrderItemState.Edit; }
            if (OrderSecondaryStopLoss != null) { OrderSecondaryStopLoss.State = OpenOrderItemState.Edit; }

            Working = false; // Stop progress indicator
            if (_handleOrderChangedExternalPostponed)
            {
                DoHandleOrderChangedExternal(false);
            }

            OrdersRejected.SafeInvoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Ends a successful batch: Working is cleared, the reject text emptied, the postponed
        /// reconciliation run, and amounts and allocation key reset according to the safety
        /// settings before listeners hear OrdersPlaced.
        /// </summary>
        private void OnOrdersPlaced()
        {
            Working = false; // Stop progress indicator
            RejectReasonText = string.Empty;
            if (_handleOrderChangedExternalPostponed)
            {
                DoHandleOrderChangedExternal(false);
            }
            ResetAfterTrade();
            OrdersPlaced.SafeInvoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// When the primary closes, remaining placed TP/SL are converted into a standalone pair,
        /// and in Oco mode a placed partner is promoted to primary. PrimaryOrderClosed is raised
        /// only when no placed primary is left afterwards.
        /// </summary>
        private void OnPrimaryOrderClosed(int primaryOrderId)
        {
            // DNA-1924
            if (ModeChangeAllowed)
            {
                if ((OrderSecondaryTakeProfit != null && OrderSecondaryTakeProfit.Active && TradeHelper.IsValidId(OrderSecondaryTakeProfit.OrderId))
                    || (OrderSecondaryStopLoss != null && OrderSecondaryStopLoss.Active && TradeHelper.IsValidId(OrderSecondaryStopLoss.OrderId)))
                {
                    ChangeFromRelatedOcoToStandaloneOco();
                }
                else if (Mode == OrderTradeLogicMode.Oco && OrderSecondaryOco != null && OrderSecondaryOco.Active && TradeHelper.IsValidId(OrderSecondaryOco.OrderId))
                {
                    // Keep OCO order versions; otherwise the user cannot do much right now but cancel the order
                    IOpenOrderItem? primary = OrderPrimary;
                    // The two OCO items trade slots, and the promoted primary is loaded into the
                    // trade logic.
                    OrderPrimary = OrderSecondaryOco;
                    OrderSecondaryOco = primary;
                    SetOrder(OrderPrimary);
                }
            }

            RejectReasonText = string.Empty;
            if (OrderPrimary == null || !(TradeHelper.IsValidId(OrderPrimary.OrderId)))
            {
                PrimaryOrderClosed.SafeInvoke(this, new EventArgs(primaryOrderId));
            }
        }
        private void OnOrdersChanged()
        {
            RejectReasonText = string.Empty;
            OrdersChanged.SafeInvoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// An item waiting for valid trade data is sent first, and that call ends here without
        /// raising DataChanged or validating. Otherwise the listeners are notified, the price level
        /// is reset once data is valid, and the state is revalidated.
        /// </summary>
        protected void OnDataChanged()
        {
            if (_queuedOrderForExecution != null && TradeLogic.IsTradeDataValid)
            {
                BeginExecuteQueuedOrder();
                return;
            }
            DataChanged.SafeInvoke(this, System.EventArgs.Empty);
            if (TradeLogic.IsTradeDataValid)
            {
                _updatingPrice = AutoSuggestOrderPrices.None;
            }
            Validate();
            OnTradeStateUpdated();
        }

        private void OnTradeStateUpdated()
        {
        }

        /// <summary>
        /// ISupportInitialize maps onto the DeferChanges nesting. Every BeginInit needs a matching
        /// EndInit, and only the outermost EndInit validates.
        /// </summary>
        public void BeginInit()
        {
            DeferChanges(true);
        }

        public void EndInit()
        {
            DeferChanges(false);
        }

        #endregion

        #region Inner Classes

        /// <summary>
        /// This class allows the approval of the order that is being prepared.
        /// </summary>
        private class ApprovalHelper : OrderApprovalBase
        {
            /// <summary>
            /// Cleared on dispose, so CanApprove turns false and a disposed helper cannot execute
            /// orders.
            /// </summary>
            private OrderTradeLogic? _owner;

            public ApprovalHelper(OrderTradeLogic owner)
            {
                _owner = owner;
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (disposing)
                {
                    _owner = null;
                }
            }

            private OrderTradeLogic? Owner => _owner;

            /// <summary>
            /// Re-checks CanExecuteOrders at approval time, so a pending approval cannot go through
            /// once validation fails or the state has changed.
            /// </summary>
            public override bool CanApprove => !IsApproved && !IsDisabled && Owner != null && Owner.CanExecuteOrders;

            /// <summary>
            /// Runs the batch through BeginExecuteOrders. On success it stops listening to
            /// validation changes, because the approval is final.
            /// </summary>
            public override void Approve()
            {
                if (!CanApprove)
                {
                    return;
                }

                if (!IsApproved)
                {
                    IsApproved = Owner.BeginExecuteOrders(false);

                    if (IsApproved)
                    {
                        Unsubscribe();
                    }
                }
            }

            /// <summary>
            /// Removes first so repeated subscriptions leave one handler. Each validation change of
            /// the owner refreshes the approval state through OnRefresh.
            /// </summary>
            protected override void Subscribe()
            {
                Unsubscribe();
                if (Owner != null)
                {
                    Owner.ValidationResultChanged += OwnerValidationResultChanged;
                }
            }

            protected override void Unsubscribe()
            {
                if (Owner != null)
                {
                    Owner.ValidationResultChanged -= OwnerValidationResultChanged;
                }
            }

            private void OwnerValidationResultChanged(object sender, System.EventArgs e)
            {
                OnRefresh();
            }
        }

        #endregion
    }
}
