/*
 * Sits between an order form view and an order trade logic object, turning trade-logic events into
 * UI events, alerter subscriptions and user messages. The constructor only checks and stores its
 * collaborators and sets a price-format strategy; BeginInitialization opens the trade logic's
 * BeginInit bracket and attaches every handler, so it must run before events are expected, and
 * EndInitialization or EndInitialize closes the bracket. Several handlers return at once while
 * CancelInProgress is set, and InitializationState decides whether a closed primary order reloads
 * positions or terminates the form. Dispose removes the handlers that BeginInitialization attached
 * and disposes the trade logic if it is disposable.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Core;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Derived forms get the adapters, view and alerter through protected properties and may
    /// override the three Evaluate methods that decide whether secondary amounts stay editable.
    /// </summary>
    public abstract class OrdersFormBaseController : IDisposable, IOrdersFormBaseController
    {
        #region Fields

        /// <summary>
        /// Source of every event handled here; owned by the controller, since Dispose disposes it
        /// when it implements IDisposable.
        /// </summary>
        private readonly IOrderTradeLogic _items;
        private readonly IShellMethods _shellMethods;
        private readonly IModuleHost _moduleHost;
        private readonly IOrdersFormBase _owner;
        private readonly IOrdersFormBaseUIAdapters _ordersFormBaseUIAdapters;
        private readonly IOrderFormView _orderFormView;
        /// <summary>
        /// Narrowed to the current instrument contract and account, and told which order id to
        /// leave out, in TradeLogicPropertyChanged.
        /// </summary>
        private readonly INetOrdersAlerter _netOrdersAlerter;

        #endregion

        #region Instance Management

        /// <summary>
        /// All arguments are checked before any field is assigned, so a null argument throws
        /// ArgumentNullException before items is touched; no handlers are attached here.
        /// </summary>
        protected OrdersFormBaseController(IOrderFormView orderFormView
                                         , INetOrdersAlerter netOrdersAlerter
                                         , IOrderTradeLogic items
                                         , IShellMethods shellMethods
                                         , IModuleHost moduleHost
                                         , IOrdersFormBase owner
                                         , IOrdersFormBaseUIAdapters ordersFormBaseUIAdapters)
        {
            if (orderFormView == null)
                throw new ArgumentNullException("orderFormView");

            if (netOrdersAlerter == null)
                throw new ArgumentNullException("netOrdersAlerter");
            
            if (items == null)
                throw new ArgumentNullException("items");

            if (shellMethods == null)
                throw new ArgumentNullException("shellMethods");

            if (moduleHost == null)
                throw new ArgumentNullException("moduleHost");

            if (owner == null)
                throw new ArgumentNullException("owner");

            if (ordersFormBaseUIAdapters == null)
                throw new ArgumentNullException("ordersFormBaseUIAdapters");

            _orderFormView = orderFormView;            
            _netOrdersAlerter = netOrdersAlerter;
            _items = items;                      
            // The order-form price strategy is installed at construction, so it is already in
            // place when BeginInitialization subscribes to items.
            _items.SetPriceValueFormatUpdateStrategy(new OrderFormPriceValueFormatUpdateStrategy());
            _shellMethods = shellMethods; 
            _moduleHost = moduleHost;
            _owner = owner;
            _ordersFormBaseUIAdapters = ordersFormBaseUIAdapters;
        }

        /// <summary>
        /// Dispose(false) does nothing, because all cleanup sits in the disposing branch.
        /// </summary>
        ~OrdersFormBaseController()
        {
            Dispose(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// While true, OrdersRejected, PrimaryOrderClosed, OrdersChanged, DataChanged and
        /// HandleUserMessage return without doing anything.
        /// </summary>
        public bool CancelInProgress { get; set; }

        /// <summary>
        /// BeginInitialization sets WaitingForOpenOrdersList, OrdersRejected sets Ready and
        /// PrimaryOrderClosed sets WaitingForOpenPositionsList; PrimaryOrderClosed reads it to
        /// choose between reloading and terminating.
        /// </summary>
        public OrderFormInitializationState InitializationState { get; set; }

        //One time flag to figure after which Position Selection we should NOT
        //block access to the Amount of Stop Loss anymore.
        protected internal bool SenseStopLossAccessToAmount { get; set; }

        //One time flag to figure the state of OrderOcoUIAdapter.
        protected internal bool SenseOpenOrderOcoPopulateAll { get; set; }
        #endregion

        #region Events

        /// <summary>
        /// Each parameterless event below is raised through RaiseEventHandler with this controller
        /// as sender and EventArgs.Empty.
        /// </summary>
        public event EventHandler EnableActionButton;
        public event EventHandler DisableActionButton;
        /// <summary>
        /// OrdersRejected drives this pair from CanEnableExecuteOrder, while the pair above follows
        /// CanExecuteOrders.
        /// </summary>
        public event EventHandler EnableEnableActionButton;
        public event EventHandler DisableEnableActionButton;
        public event EventHandler Terminate;

        public event EventHandler UpdateTradeSummary;

        public event EventHandler UpdateUI;
        public event EventHandler PopulateFields;
        public event EventHandler ClearFields;
        public event EventHandler PopulateInfoFields;
        #endregion

        #region Events (implementing IOrdersFormBaseController)

        /// <summary>
        /// Raised both by SelectInstrument and when items report an Instrument property change.
        /// </summary>
        public event EventHandler<EventArgs<InstrumentData>> InstrumentSelected;
        public event EventHandler<EventArgs<AllocationKeyInfo>> AllocationKeySelected;

        #endregion

        #region Base class implementation

        public IOrderTradeLogic Items
        {
            get { return _items; }
        }

        protected IOrdersFormBaseUIAdapters OrdersFormBaseUIAdapters
        {
            get { return _ordersFormBaseUIAdapters; }
        }

        protected internal IOrderFormView OrderFormView
        {
            get { return _orderFormView; }
        }         

        protected internal INetOrdersAlerter NetOrdersAlerter
        {
            get { return _netOrdersAlerter; }
        }

        #endregion
        #region Dispose Pattern

        /// <summary>
        /// Disposal removes the handlers attached in BeginInitialization so items stop calling into
        /// this controller.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)                        
            {
                if (_items != null)
                {
                    _items.ModeChanged -= ItemsModeChanged;
                    _items.OrdersRejected -= OrdersRejected;
                    _items.OrdersPlaced -= OrdersPlaced;
                    _items.PrimaryOrderClosed -= PrimaryOrderClosed;
                    _items.OrdersChanged -= OrdersChanged;
                    _items.DataChanged -= DataChanged;
                    _items.UserMessage -= HandleUserMessage;
                    _items.PropertyChanged -= PropertyChanged;
                    // TradeLogic is null-checked here, whereas BeginInitialization dereferences it
                    // without a check.
                    if (_items.TradeLogic != null)
                    {
                        _items.TradeLogic.PropertyChanged -= TradeLogicPropertyChanged;
                    }
                    // Disposing items happens after every handler is removed, so no handler runs
                    // during that disposal.
                    if (_items is IDisposable)
                    {
                        (_items as IDisposable).Dispose();
                    }
                }
            }
        }
        #endregion

        #region IOrdersFormBaseController Code
       
        /// <summary>
        /// Precondition: items.TradeLogic must be non-null. The trading flag and safety settings
        /// are copied from the shell once, while items are inside BeginInit.
        /// </summary>
        public void BeginInitialization()
        {
            _items.BeginInit();
            _items.IsTradingEnabled = _shellMethods.IsTradingEnabled;
            _items.TradingSafetySettings = _shellMethods.Settings.TradingSafetySettings;
            _items.ModeChanged += ItemsModeChanged;
            _items.OrdersRejected += OrdersRejected;
            _items.OrdersPlaced += OrdersPlaced;
            _items.PrimaryOrderClosed += PrimaryOrderClosed;
            _items.OrdersChanged += OrdersChanged;
            _items.DataChanged += DataChanged;
            _items.UserMessage += HandleUserMessage;
            _items.PropertyChanged += PropertyChanged;
            _items.TradeLogic.PropertyChanged += TradeLogicPropertyChanged;            
            // EndInitialize only closes the BeginInit bracket when it is passed this state.
            InitializationState = OrderFormInitializationState.WaitingForOpenOrdersList;
        }

        /// <summary>
        /// Closes the bracket unconditionally, unlike EndInitialize, which checks the state it is
        /// given.
        /// </summary>
        public void EndInitialization()
        {
            _items.EndInit();
        }

        public void DoClearFields()
        {
            RaiseClearFields();
        }

        /// <summary>
        /// Each "no" panel is shown when its checkbox is unchecked. The primary adapter is filled
        /// first; then, depending on items.Mode, the take-profit and stop-loss adapters or the OCO
        /// adapter are filled and their amount field is locked when the matching Evaluate method
        /// reports equal amounts. For example, primary amount 100000 and stop-loss amount 100000
        /// make EvaluateStopLoss true, so SetAccessToAmount(false).
        /// </summary>
        public void DoPopulateFields()
        {
            _orderFormView.SetPanelNoTakeProfitVisible(!_orderFormView.IsCheckBoxTakeProfitChecked());
            _orderFormView.SetPanelNoStopLossVisible(!_orderFormView.IsCheckBoxStopLossChecked());
            _orderFormView.SetPanelNoOcoVisible(!_orderFormView.IsCheckBoxOcoChecked());

            IOpenOrderItemUIAdapter openOrderItem = _ordersFormBaseUIAdapters.OrderPrimaryUIAdapter;
            if (openOrderItem != null)
            {
                openOrderItem.PopulateAll();
            }

            if (OrderTradeLogicMode.IfDoneOco == _items.Mode
                || OrderTradeLogicMode.StopLossTakeProfitOnly == _items.Mode)
            {
                IOpenOrderItemUIAdapter openOrderItemUIAdapterProfit = _ordersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter;
                if (openOrderItemUIAdapterProfit != null)
                {
                    openOrderItemUIAdapterProfit.PopulateAll();

                    bool result = !this.EvaluateTakeProfit();

                    openOrderItemUIAdapterProfit.SetAccessToAmount(result);
                }

                IOpenOrderItemUIAdapter openOrderItemUIAdapterLoss = _ordersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter;
                if (openOrderItemUIAdapterLoss != null)
                {
                    openOrderItemUIAdapterLoss.PopulateAll();

                    bool result = !this.EvaluateStopLoss();

                    openOrderItemUIAdapterLoss.SetAccessToAmount(result);

                    // Records the stop-loss access decision for derived forms; take profit has no
                    // such flag.
                    SenseStopLossAccessToAmount = result;
                }
            }
            else if (OrderTradeLogicMode.Oco == _items.Mode)
            {
                IOpenOrderItemUIAdapter openOrderItemOco = _ordersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter;
                if (openOrderItemOco != null)
                {
                    openOrderItemOco.PopulateAll();

                    // Set to true as soon as the OCO adapter is filled, whatever the evaluation
                    // below returns.
                    SenseOpenOrderOcoPopulateAll = true;

                    bool result = !this.EvaluateSecondaryOco();

                    openOrderItemOco.SetAccessToAmount(result);
                }
            }

            // Info fields are refreshed last in every mode, including when no secondary adapter
            // exists.
            RaisePopulateInfoFields();
        }

        /// <summary>
        /// The same instrument is pushed to the view, all four amount controls and items before
        /// InstrumentSelected is raised, so listeners see consistent state.
        /// </summary>
        public void SelectInstrument(InstrumentData instrument)
        {
            _orderFormView.SetSelectedInstrumentData(instrument);

            _orderFormView.AmountOrder.Instrument = instrument;
            _orderFormView.AmountOco.Instrument = instrument;
            _orderFormView.AmountStopLoss.Instrument = instrument;
            _orderFormView.AmountProfit.Instrument = instrument;
            _items.Instrument = instrument;
            InstrumentSelected.SafeInvoke(this, new EventArgs<InstrumentData>(instrument));
        }

        /// <summary>
        /// Any other state, such as WaitingForOpenPositionsList set by PrimaryOrderClosed, leaves
        /// the BeginInit bracket open here.
        /// </summary>
        public void EndInitialize(OrderFormInitializationState initializationState)
        {
            if (initializationState == OrderFormInitializationState.WaitingForOpenOrdersList)
            {
                _items.EndInit();
            }
        }

        #endregion

        protected internal void ItemsModeChanged(object sender, EventArgs e)
        {
            RaiseUpdateUI();
        }

        /// <summary>
        /// Success ends the form through the owner; this handler does not look at CancelInProgress.
        /// </summary>
        protected internal void OrdersPlaced(object sender, EventArgs e)
        {
            _owner.RequestShutdown();
        }

        /// <summary>
        /// A rejection makes the form Ready and resets both button pairs from the items' flags
        /// before the reject reason is shown as an error.
        /// </summary>
        protected internal void OrdersRejected(object sender, EventArgs e)
        {
            if (CancelInProgress)
                return;

            InitializationState = OrderFormInitializationState.Ready;

            if (_items.CanExecuteOrders)
            {
                RaiseEnableActionButton();
            }
            else
            {
                RaiseDisableActionButton();
            }

            if (_items.CanEnableExecuteOrder)
            {
                RaiseEnableEnableActionButton();
            }
            else
            {
                RaiseDisableEnableActionButton();
            }

            RaiseUpdateUI();

            _moduleHost.ShowMessage(null, _items.RejectReasonText, MessageType.Error);
            // If the rejected order's position differs from the one the owner holds, for example
            // OrderId 42 against PositionId 17, the owner is repointed to 42 with the items'
            // account and its positions list reloaded; equal ids skip this.
            if (_items.Position != null && _items.Position.OrderId != _owner.Parameters.PositionId)
            {
                _owner.Parameters.PositionId = _items.Position.OrderId;
                _owner.Parameters.Account = _items.Account;
                _owner.RefreshPositionsList(_owner.Parameters.Account);
            }
        }

        /// <summary>
        /// In Ready state, a primary order closed outside intraday netting with If-Done-OCO support
        /// reloads positions; otherwise, with OCO support, the owner switches to a new OCO order.
        /// Outside Ready the form terminates. The closed order id in e.Value is always reported
        /// unless a cancel is in progress.
        /// </summary>
        protected internal void PrimaryOrderClosed(object sender, EventArgs<int> e)
        {
            if (CancelInProgress)
            {
                return;
            }

            if (InitializationState == OrderFormInitializationState.Ready)
            {
                // The mask test needs every bit of IfDoneOco to be set in SupportedOrderRelations,
                // not just one.
                if (_items.IsOwnerInIntradayNettingMode == false && 
                    (_items.SupportedOrderRelations & OrderRelationTypes.IfDoneOco) == OrderRelationTypes.IfDoneOco)
                {
                    // Reopens the BeginInit bracket and waits for the positions list;
                    // EndInitialize will not close it for this state.
                    _items.BeginInit();
                    InitializationState = OrderFormInitializationState.WaitingForOpenPositionsList;
                    _owner.Parameters.Account = _items.Account;
                    _owner.RefreshPositionsList(_owner.Parameters.Account);
                }
                else if((_items.SupportedOrderRelations & OrderRelationTypes.OCO) == OrderRelationTypes.OCO)
                {
                    // OrderId 0 together with Oco mode sets the owner up for a fresh OCO order
                    // rather than the closed one.
                    _owner.Parameters.OrderId = 0;
                    _owner.ModuleProperties.OrderMode = OrderTradeLogicMode.Oco;
                }
            }
            else
            {
                RaiseTerminate();
            }
            
            _moduleHost.ShowMessage(null,
                string.Format(Core.Strings.OrderWasClosed1, e.Value), MessageType.Info);
        }

        /// <summary>
        /// The info message is shown only when no message is already up, so repeated changes do not
        /// stack messages; the UI, fields and trade summary are then refreshed in that order.
        /// </summary>
        protected internal void OrdersChanged(object sender, EventArgs e)
        {
            if (CancelInProgress)
            {
                return;
            }

            if (!_moduleHost.IsShowingMessage(null))
            {
                _moduleHost.ShowMessage(null, Core.Strings.OrdersWereChanged, MessageType.Info);
            }
            RaiseUpdateUI();
            RaisePopulateFields();
            RaiseUpdateTradeSummary();
        }

        protected internal void DataChanged(object sender, EventArgs e)
        {
            if (CancelInProgress)
            {
                return;
            }
            RaiseUpdateUI();
            RaisePopulateInfoFields();
        }

        /// <summary>
        /// The three known message types map one to one; any other value throws
        /// InvalidOperationException inside the items' UserMessage raise.
        /// </summary>
        protected internal void HandleUserMessage(object sender, MessageEventArgs e)
        {
            if (CancelInProgress)
                return;

            MessageType messageType;

            switch (e.MessageType)
            {
                case MessageType.Info:
                    messageType = MessageType.Info;
                    break;
                case MessageType.Warning:
                    messageType = MessageType.Warning;
                    break;
                case MessageType.Error:
                    messageType = MessageType.Error;
                    break;
                default:
                    throw new InvalidOperationException("Unknown message type");
            }
            _moduleHost.ShowMessage(null, e.Text, messageType);
        }

        /// <summary>
        /// Handles items' PropertyChanged; only these three property names are acted on, and any
        /// other name is ignored.
        /// </summary>
        protected internal void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SupportedOrderRelations":
                    RaiseUpdateUI();
                    break;
                case "Instrument":
                {
                    // All four amount controls receive the same order-type filter taken from the
                    // current trade logic.
                    _orderFormView.AmountOrder.OrderTypefilter = Items.TradeLogic.IsSupportedOrderType;
                    _orderFormView.AmountOco.OrderTypefilter = Items.TradeLogic.IsSupportedOrderType;
                    _orderFormView.AmountStopLoss.OrderTypefilter = Items.TradeLogic.IsSupportedOrderType;
                    _orderFormView.AmountProfit.OrderTypefilter = Items.TradeLogic.IsSupportedOrderType;

                    // The instrument passed on is read from TradeLogic, not from items.
                    RaiseSelectInstrument(Items.TradeLogic.Instrument);
                    break;
                }
                case "AllocationKey":
                {                    
                    RaiseSelectAllocationKey(Items.AllocationKey);
                    break;
                }
            }
        }

        /// <summary>
        /// The sender is cast to ITradeLogic, so a sender of another type throws
        /// InvalidCastException.
        /// </summary>
        protected internal void TradeLogicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ITradeLogic tradeLogic = (ITradeLogic)sender;
            switch (e.PropertyName)
            {
                case "Instrument":
                {
                    InstrumentData id = tradeLogic.Instrument;
                    // A valid instrument subscribes the alerter to its contract and account and
                    // picks one order id to exclude: the primary order's id, else the position's
                    // related id, else its second related id, else -1. A null or invalid
                    // instrument clears subscriptions and resets the exclusion to -1.
                    if (id != null && id.IsValid)
                    {
                        NetOrdersAlerter.SetSingleSubscription(tradeLogic.GetInstrumentContract(), 
                                                                     tradeLogic.Account);
                        if (_items.OrderPrimary != null)
                        {
                            NetOrdersAlerter.ExcludeOrderId = _items.OrderPrimary.OrderId;
                        }
                        else if (_items.Position != null)
                        {
                            // Both -1 and 0 count as no related order; with RelatedOrderId 0 and
                            // SecondRelatedOrderId 57, the excluded id becomes 57.
                            if (_items.Position.RelatedOrderId != -1 
                                && _items.Position.RelatedOrderId != 0)
                            {
                                NetOrdersAlerter.ExcludeOrderId = _items.Position.RelatedOrderId;
                            }
                            else if (_items.Position.SecondRelatedOrderId != -1 
                                && _items.Position.SecondRelatedOrderId != 0)
                            {
                                NetOrdersAlerter.ExcludeOrderId = _items.Position.SecondRelatedOrderId;
                            }
                            else
                            {
                                NetOrdersAlerter.ExcludeOrderId = -1;
                            }
                        }
                        else
                        {
                            NetOrdersAlerter.ExcludeOrderId = -1;
                        }                        
                    }
                    else
                    {
                        NetOrdersAlerter.ClearSubscriptions();
                        NetOrdersAlerter.ExcludeOrderId = -1;
                    }
                    // The trade subtype is refreshed on all four amount controls whether or not
                    // the instrument was valid.
                    _orderFormView.AmountOrder.TradeSubType = tradeLogic.TradeSubType;
                    _orderFormView.AmountOco.TradeSubType = tradeLogic.TradeSubType;
                    _orderFormView.AmountStopLoss.TradeSubType = tradeLogic.TradeSubType;
                    _orderFormView.AmountProfit.TradeSubType = tradeLogic.TradeSubType;
                    break;
                }
                case "Account":
                {                    
                    // An account change resubscribes without checking instrument validity and
                    // leaves ExcludeOrderId as it was.
                    NetOrdersAlerter.SetSingleSubscription(tradeLogic.GetInstrumentContract(),
                                                                 tradeLogic.Account);
                    RaiseUpdateUI();
                    break;
                }
                case "IsDmaPrice":
                {                
                    // Only the trade subtype is refreshed, exactly as at the end of the Instrument
                    // case.
                    _orderFormView.AmountOrder.TradeSubType = tradeLogic.TradeSubType;
                    _orderFormView.AmountOco.TradeSubType = tradeLogic.TradeSubType;
                    _orderFormView.AmountStopLoss.TradeSubType = tradeLogic.TradeSubType;
                    _orderFormView.AmountProfit.TradeSubType = tradeLogic.TradeSubType;
                    break;
                }
            }
        }
        #region Methods: EvaluateControl
        /// <summary>
        /// True only when the stop-loss item exists and its Amount equals the primary order's
        /// Amount or, failing that, the position's Amount; any null adapter or item along the way
        /// yields false.
        /// </summary>
        protected internal virtual bool EvaluateStopLoss()
        {
            return OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter != null &&
                OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.OpenOrderItem != null &&
                ((OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter != null &&
                OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter.OpenOrderItem != null &&
                OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.OpenOrderItem.Amount == OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter.OpenOrderItem.Amount)
                ||
                (OrdersFormBaseUIAdapters.PositionUIAdapter != null &&
                OrdersFormBaseUIAdapters.PositionUIAdapter.OpenOrderItem != null &&
                OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.OpenOrderItem.Amount == OrdersFormBaseUIAdapters.PositionUIAdapter.OpenOrderItem.Amount));
        }

        /// <summary>
        /// Same rule as EvaluateStopLoss, applied to the take-profit item: equal to the primary or
        /// position amount means the amount field is locked.
        /// </summary>
        protected internal virtual bool EvaluateTakeProfit()
        {
            return OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter != null &&
                OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.OpenOrderItem != null &&
                ((OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter != null &&
                OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter.OpenOrderItem != null &&
                OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.OpenOrderItem.Amount == OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter.OpenOrderItem.Amount)
                ||
                (OrdersFormBaseUIAdapters.PositionUIAdapter != null &&
                OrdersFormBaseUIAdapters.PositionUIAdapter.OpenOrderItem != null &&
                OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.OpenOrderItem.Amount == OrdersFormBaseUIAdapters.PositionUIAdapter.OpenOrderItem.Amount));
        }

        /// <summary>
        /// Compares AmountRemaining rather than Amount and has no position fallback; primary
        /// remaining 50000 and OCO remaining 50000 give true, which locks the OCO amount.
        /// </summary>
        protected internal virtual bool EvaluateSecondaryOco()
        {
            return OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter != null
                && OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.OpenOrderItem != null
                && OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter != null 
                && OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter.OpenOrderItem != null
                && OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.OpenOrderItem.AmountRemaining == OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter.OpenOrderItem.AmountRemaining;
        }

        #endregion

        #region Event Raising        
        private void RaiseEnableActionButton()
        {
            RaiseEventHandler(EnableActionButton);
        }
        private void RaiseDisableActionButton()
        {
            RaiseEventHandler(DisableActionButton);
        }
        private void RaiseEnableEnableActionButton()
        {
            RaiseEventHandler(EnableEnableActionButton);
        }
        private void RaiseDisableEnableActionButton()
        {
            RaiseEventHandler(DisableEnableActionButton);
        }
        private void RaiseUpdateTradeSummary()
        {
            RaiseEventHandler(UpdateTradeSummary);
        }
        private void RaiseUpdateUI()
        {
            RaiseEventHandler(UpdateUI);
        }
        private void RaiseTerminate()
        {
            RaiseEventHandler(Terminate);
        }
        private void RaisePopulateFields()
        {
            RaiseEventHandler(PopulateFields);
        }
        private void RaiseClearFields()
        {
            RaiseEventHandler(ClearFields);
        }
        private void RaisePopulateInfoFields()
        {
            RaiseEventHandler(PopulateInfoFields);
        }

        #endregion

        #region Event Overrides
        
        /// <summary>
        /// Shared by the Instrument property case; it raises the same event that SelectInstrument
        /// raises directly.
        /// </summary>
        private void RaiseSelectInstrument(InstrumentData instrumentData)
        {
            InstrumentSelected.SafeInvoke(this, new EventArgs<InstrumentData>(instrumentData));
        }

        private void RaiseSelectAllocationKey(AllocationKeyInfo allocationKeyInfo)
        {
            AllocationKeySelected.SafeInvoke(this, new EventArgs<AllocationKeyInfo>(allocationKeyInfo));
        }
        #endregion

        /// <summary>
        /// Every parameterless event goes through this one path, with this controller as sender and
        /// EventArgs.Empty.
        /// </summary>
        private void RaiseEventHandler(EventHandler handler)
        {
            handler.SafeInvoke(this, EventArgs.Empty);
        }
    }
}
