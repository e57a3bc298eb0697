/*
 * Builds a WinForms panel that turns a selected trade idea into three linked orders: a primary
 * entry order, plus take-profit and stop-loss orders on the opposite side. A host first calls
 * ControlInitialize to hand in the shell, the net-orders alerter, the support object and the
 * module properties, and then calls SetSelectedTradeIdea. When the idea's instrument type matches
 * the subclass's GetAcceptableInstrumentTypes, CreateOrderItems does the following: it builds an
 * OrderTradeLogic through the CreateOrderTradeLogic override, adds the three items, binds them to
 * the controls through adapters and applies the idea's suggested prices, types and durations.
 * Events from the logic, the alerter and the child controls go through try/catch handlers into
 * Process* methods, and UpdateOKButton recomputes the button states after most of them. Module
 * state and selection state are not stored; they are pulled from the host each time by raising
 * request events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Trade;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Statistics;
using System.Linq;


namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Subclasses supply CreateOrderTradeLogic and GetAcceptableInstrumentTypes. The base versions
	/// return null and InstrumentTypes.Undefined, so no orders are built until a subclass overrides
	/// both.
	/// </summary>
	public class OrderPanelBase : UserControl
	{
		private IShell _shell = null;
		private ITradeMakerSupport _tradeMakerSupport = null;
		private TradeMaker.ModuleProperties _moduleProperties = null;
		private TradeIdea _selectedTradeIdea = null;
		/// <summary>
		/// Receives exceptions caught by the event handlers below; while it is null,
		/// HandleException rethrows them instead.
		/// </summary>
		private HandleExceptionCallback _exceptionHandler = null; //set by internal call from parent forms
		private ToolTip _toolTip = null;
		#region Order

		/// <summary>
		/// Created lazily by BeginOrderInitialization and disposed by CleanUpOrderSettings. It is
		/// null until an allowed, tradable idea is selected in an open selection, which is why many
		/// handlers check it first.
		/// </summary>
		private OrderTradeLogic _orderTradeLogic = null;
	    private INetOrdersAlerter _netOrdersAlerter = null;
        /// <summary>
        /// Net orders matching the current instrument, contract parameters and account, or null
        /// when the latest alerter update did not match. PopulateToCover reads it.
        /// </summary>
        private NetOrders _currentNetOrders = null;

		/// <summary>
		/// Adapters that bind each order item to its controls and validation provider. This panel
		/// creates them in CreateOrderItems and disposes them in CleanUpOrderSettings.
		/// </summary>
		private OpenOrderItemUIAdapter _ooaPrimary = null;
		private OpenOrderItemUIAdapter _ooaProfit = null;
		private OpenOrderItemUIAdapter _ooaLoss = null;

		/// <summary>
		/// Items returned by OrderTradeLogic.Add. These are only references: cleanup sets them to
		/// null but does not dispose them.
		/// </summary>
		private IOpenOrderItem _ooiPrimary = null;
		private IOpenOrderItem _ooiProfit = null;
		private IOpenOrderItem _ooiLoss = null;

		/// <summary>
		/// Trade service used to cancel an already placed primary order after a related order was
		/// rejected. While it is non-null, UpdateOKButton keeps both the place and enable buttons
		/// disabled; OrderRejectedCleanup disposes it when the outcome arrives.
		/// </summary>
		private IOrderTrade _orderTradeCancel = null;

		#endregion Order

		/// <summary>
		/// Set once the panel has asked the shell to close it; from then on rejection and
		/// user-message processing is skipped.
		/// </summary>
		private bool _cancelInProgress = false;
		/// <summary>
		/// Becomes true after InitializeValidation has set up the providers and added the field
		/// mappings, so later calls skip that setup and only swap the validator.
		/// </summary>
		private bool _firstTime = false;
		private System.ComponentModel.IContainer components;
        private ValidationProvider validationProviderSecondaryStopOrder;
		private ValidationProvider validationProvider;
		private ColorProvider colorProvider;
		private Panel pnlBaseControls;
		private OrderDurationSelector orderDurationSelector;
		private Button btnCancelDialog;
		private Button btnPlaceOrdersDialog;
        private ClientAccountSelector clientAccountSelector;
		private OrderTypeSelector orderTypeSelector1;
		private Button btnPlaceOrders;
		private LinkLabel lblCostEntry;
		private TextBox textBoxCostEntry;
		private TextBox textBoxOrderTypeProfit;
		private AmountSelector amount;
		private Label lblStrategy;
		private Label lblLoss;
		private Label lblTarget;
		private Label lblEntry;
		private TextBox textBoxDurationLoss;
		private TextBox textBoxDurationProfit;
		private Label lblDuration;
		private PriceUpDown priceUpDownLoss;
		private PriceUpDown priceUpDownProfit;
		private PriceUpDown priceUpDownEntry;
		private Label lblPrice;
		private Label lblOrderType;
		private Label lblAmount;
        private LinkIndicator linkIndicatorStopLoss;
        private Label labelTrailingStep;
        private PriceUpDown priceUpDownStopLossTrailingStep;
        private Label labelOrderPriceDistance;
        private PriceUpDown priceUpDownStopLossDistance;
        private OrderTypeSelector otsOrderTypeStopLoss;
        private TextBox textBoxStopLossDistance;
        private TextBox textBoxLoss;
        private Button btnEnableDialog;
		private ValidationProvider validationProviderPrimary;
        private ValidationProvider validationProviderSecondaryLimitOrder;
        private Button btnEnable;
        private OrderType _initialStopOrderType;
        /// <summary>
        /// Entry order type the idea suggested; ProcessEntryOrderTypeSelection compares it against
        /// the type the user picks.
        /// </summary>
        private OrderType _initialEntryOrderType;

        /// <summary>
		/// Raised on shell show message request/><br/>
		/// </summary>
		public event EventHandler<ShellShowMessageEventArgs> OnShellShowMesage;

		/// <summary>
		/// Raised on shell kill me request/><br/>
		/// </summary>
		public event EventHandler<EventArgs> OnRequestShellKillMe;

		/// <summary>
		/// Raised on service provider request/><br/>
		/// </summary>
		public event EventHandler<RequestServiceProviderEventArgs> OnRequestServiceProvider;

		/// <summary>
		/// Raised on module state request/><br/>
		/// </summary>
		public event EventHandler<RequestModuleStateEventArgs> OnRequestModuleState;

		/// <summary>
		/// Raised on shell selection state request/><br/>
		/// </summary>
		public event EventHandler<RequestSelectionStateEventArgs> OnRequestSelectionState;

        /// <summary>
        /// Raised on account changed<br/>
        /// </summary>
        public event EventHandler<EventArgs<Account>> AccountChanged;

	    protected IShell Shell => _shell;

	    protected OrderTradeLogic OrderTradeLogic => _orderTradeLogic;

	    protected TradeIdea SelectedTradeIdea => _selectedTradeIdea;

	    public bool CancelInProgress => _cancelInProgress;

	    public Account SelectedAccount => clientAccountSelector.SelectedAccount;

	    public Client SelectedClient => clientAccountSelector.SelectedClient;

	    public void SetSelectedAccountId(string value, bool accountOrNothing)
	    {
	        clientAccountSelector.SetSelectedAccountId(value, accountOrNothing);
	    }

	    public double Amount => amount.Amount;

	    internal HandleExceptionCallback ExceptionHandler
		{
			set { _exceptionHandler = value; }
		}

		[Browsable(true)]
		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Description("Tooltip provider to use")]
		public ToolTip ToolTipProvider
		{
			get
			{
				return _toolTip; 
			}
			// Assigning a provider pushes it to the child selectors and the stop-loss link
			// indicator at once.
			set
			{
				_toolTip = value;
				UpdateTooltips();
			}
		}

		protected internal OpenOrderItemUIAdapter OoaPrimary => _ooaPrimary;

        /// <summary>
        /// InitializeComponent must run first, because the width calls that follow read controls it
        /// creates.
        /// </summary>
        protected OrderPanelBase()
        {
            InitializeComponent();
            clientAccountSelector.SetSelectorWidth(168);
            clientAccountSelector.SetLabelWidth(lblOrderType.Width + 2);
        }

        /// <summary>
        /// Reclaims the unmanaged resources
        /// </summary>
        /// <param name="disposing">Clean up managed resources when true</param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup: designer components, the alerter subscription, the order logic with
            // its adapters, and any pending cancel trade.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                _shell = null;
                if (_netOrdersAlerter != null)
                {
                    // The handler is removed before the reference is dropped, so the alerter no
                    // longer holds a delegate into this disposed panel.
                    _netOrdersAlerter.SomethingChanged -= NetOrdersAlerter_SomethingChanged;
                    _netOrdersAlerter = null;
                }
                _tradeMakerSupport = null;

                // Detaches every logic and TradeLogic handler and disposes the adapters and the
                // logic; it does nothing if no logic was ever created.
                CleanUpOrderSettings();

                // i.e. after close button pressed, before answer from server
                if (_orderTradeCancel != null)
                {
                    _orderTradeCancel.Dispose();
                    _orderTradeCancel = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Must be called before any idea is selected, because SetSelectedOrder, SetSuggestedValues
        /// and the property handlers use _shell, the alerter and the module properties without null
        /// checks. The account and client id saved in the module properties preselect the account
        /// selector.
        /// </summary>
        internal virtual void ControlInitialize(IShell shell, INetOrdersAlerter netOrdersAlerter, ITradeMakerSupport tradeMakerSupport, TradeMaker.ModuleProperties moduleProperties)
		{
			_shell = shell;
			_netOrdersAlerter = netOrdersAlerter;
			_tradeMakerSupport = tradeMakerSupport;
			_moduleProperties = moduleProperties;

            _netOrdersAlerter.SomethingChanged += NetOrdersAlerter_SomethingChanged;

            clientAccountSelector.Initialize(shell.Services.GetService<IClientInformation>(), GetAcceptableInstrumentTypes(), _moduleProperties.Account, _moduleProperties.ClientId);
		}

        /// <summary>
        /// Selecting the idea that is already shown (same Id) is ignored, so the user's edits are
        /// kept. Null always goes through: IsAllowedInstrumentType is then false, so the panel
        /// hides and the order logic is disposed.
        /// </summary>
        public virtual void SetSelectedTradeIdea(TradeIdea selectedTradeIdea)
		{
			//is the same ?
			if(_selectedTradeIdea != null && selectedTradeIdea != null && _selectedTradeIdea.Id == selectedTradeIdea.Id)
				return;

			_selectedTradeIdea = selectedTradeIdea;

            // The panel is visible only while the idea's instrument type is accepted by the
            // subclass; otherwise any existing orders are torn down.
            bool allowedType = IsAllowedInstrumentType();
            Visible = allowedType;

            if (allowedType)
            {
                SetSelectedOrder();
            }
            else
            {
                CleanUpOrderSettings();
            }
        }

        /// <summary>
        /// Dialog mode, or a requested dialog mode, shows the dialog button set and hides the panel
        /// set. Otherwise the panel set is shown unless the strategy pane is collapsed, and the
        /// dialog set is hidden. Enable buttons also need EnableBeforeOrder from the logic, which
        /// counts as false while no logic exists. TabStop follows visibility so the Tab key skips
        /// hidden buttons.
        /// </summary>
        public virtual void SetupButtons(bool panelStrategyCollapsed)
        {
            //Adjust the placement of the ruffons if it's a Dialog or a normal panel
            if ((GetModuleState() == ModuleState.DialogMode) ||
                (GetModuleState() == ModuleState.DialogModeRequested))
            {
                btnCancelDialog.TabStop = true;
                btnCancelDialog.Visible = true;
                btnPlaceOrdersDialog.TabStop = true;
                btnPlaceOrdersDialog.Visible = true;
                btnEnableDialog.TabStop = true;
                btnEnableDialog.Visible = _orderTradeLogic?.EnableBeforeOrder ?? false;

                btnPlaceOrders.TabStop = false;
                btnPlaceOrders.Visible = false;
                btnEnable.TabStop = false;
                btnEnable.Visible = false;
            }
            else
            {
                // Orderpad is collapsed??
                if (panelStrategyCollapsed)
                {
                    btnPlaceOrders.TabStop = false;
                    btnPlaceOrders.Visible = false;
                    btnEnable.TabStop = false;
                    btnEnable.Visible = false;
                }
                else
                {
                    //normal TM size, show the buttons but inactived
                    btnPlaceOrders.TabStop = true;
                    btnPlaceOrders.Visible = true;
                    btnEnable.TabStop = true;
                    btnEnable.Visible = _orderTradeLogic?.EnableBeforeOrder ?? false;
                }

                btnCancelDialog.TabStop = false;
                btnCancelDialog.Visible = false;
                btnPlaceOrdersDialog.TabStop = false;
                btnPlaceOrdersDialog.Visible = false;
                btnEnableDialog.TabStop = false;
                btnEnableDialog.Visible = false;
            }
        }

		/// <summary>
		/// Can be overriden by children to notify of other Notify events
		/// </summary>
		public virtual void ParentModuleOnNotify(NotifyEventArgs e)
		{
			switch (e.EventType)
			{
				// The trading-enabled flag is copied only when both the logic and its TradeLogic
				// exist, but the buttons are refreshed in every case.
				case ClientStationEvent.parameterEnableNewData:
                    if (_orderTradeLogic != null) // (DEV-269)
                    {
                        if (_orderTradeLogic.TradeLogic != null)
                        {
                            _orderTradeLogic.IsTradingEnabled = _shell.IsTradingEnabled;
                        }
                    }
                    UpdateOKButton();
					break;
                // Safety settings are reread from the shell so the logic applies the new
                // permissions.
                case ClientStationEvent.SettingsPermissionsChanged:
                    if (_orderTradeLogic != null) // (DEV-269)
                    {
                        _orderTradeLogic.TradingSafetySettings = _shell.Settings.TradingSafetySettings;
                    }
                    break;

				// A disclaimer rule whose compatible instrument types share no bit with the
				// current instrument is ignored. A null payload, or a payload that is not a rule,
				// still triggers the disclaimer refresh.
				case ClientStationEvent.DisclaimerDisplayPerm:
                    // (DEV-269)
                    if (_orderTradeLogic != null && _orderTradeLogic.TradeLogic != null && _orderTradeLogic.TradeLogic.Instrument != null)
                    {
					    PreTradeDisclaimerRule rule = e.Data as PreTradeDisclaimerRule;
					    if (rule != null && (rule.CompatibleInstruments & _orderTradeLogic.TradeLogic.Instrument.Type) == 0)
						    break;
					    _orderTradeLogic.TradeLogic.PreTradedeDisclaimersChanged();
                    }
    				break;
			}
		}

		private void ShellShowMessage(string message, int iconId)
		{
			if (OnShellShowMesage != null) 
				OnShellShowMesage(this, new ShellShowMessageEventArgs(message, iconId));
		}

		private void ShellKillMe()
		{
			OnRequestShellKillMe.SafeInvoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Asks the host for a service provider by raising a request event whose handler fills in
		/// the args; with no handler attached the result is null.
		/// </summary>
		protected IServiceProviderExt GetServiceProvider()
		{
			IServiceProviderExt serviceProvider = null;
			if (OnRequestServiceProvider != null) 
			{
				RequestServiceProviderEventArgs e = new RequestServiceProviderEventArgs();
				OnRequestServiceProvider(this, e);
				serviceProvider = e.ServiceProvider;
			}
			return serviceProvider;
		}
		
		/// <summary>
		/// Same request pattern. With no host handler the result is Unknown, which SetupButtons,
		/// InitializeValidation and UpdateOKButton all treat as non-dialog mode.
		/// </summary>
		private ModuleState GetModuleState()
		{
			ModuleState state = ModuleState.Unknown;
			if (OnRequestModuleState != null) 
			{
				RequestModuleStateEventArgs e = new RequestModuleStateEventArgs();
				OnRequestModuleState(this, e);
				state = e.ModuleState;
			}
			return state;	
		}

		/// <summary>
		/// Defaults to Closed when no host answers, which keeps the place buttons disabled and
		/// stops SetSelectedOrder from building orders.
		/// </summary>
		private SelectionStates GetSelectionState()
		{
			SelectionStates state = SelectionStates.Closed;
			if (OnRequestSelectionState != null) 
			{
				RequestSelectionStateEventArgs e = new RequestSelectionStateEventArgs();
				OnRequestSelectionState(this, e);
				state = e.SelectionState;
			}
			return state;
		}
		#region UI Methods
		//do UI updates
		protected virtual void SetUpAmountLabel(Label label)
		{
			//dummy
		}

		/// <summary>
		/// Called from the ToolTipProvider setter. Setting null changes nothing, so the children
		/// keep whatever provider they had before.
		/// </summary>
		private void UpdateTooltips()
		{
			// Colorstations 'calls' a toolTip when it is initialized, this is not appropriate inside this UserControl.
			//     So we put this check here.
			if (_toolTip != null && !this.DesignMode)
			{
                orderDurationSelector.ToolTipProvider = _toolTip;
                clientAccountSelector.AccountSelectorToolTipProvider = _toolTip;
                clientAccountSelector.ClientSelectorToolTipProvider = _toolTip;
                _toolTip.SetToolTip(linkIndicatorStopLoss, ClientStation.Strings.ToolTipTrailingStopLinkIndicator);
			}
		}

		/// <summary>
		/// Every event handler routes its catch through this method. With no handler attached the
		/// exception is rethrown from here, so the code that raised the event receives it.
		/// </summary>
		protected void HandleException(Exception exc)
		{
			if (_exceptionHandler == null)
				throw exc;

			_exceptionHandler(exc);
		}
		#endregion UI methods

		#region General order-related methods
        /// <summary>
        /// Rebuilds all order state from scratch. Any existing logic is disposed first, so
        /// BeginOrderInitialization always creates a fresh OrderTradeLogic. Items and adapters are
        /// created only when the instrument is valid; otherwise the new logic stays open after
        /// BeginInit with no items.
        /// </summary>
        private void CreateOrderItems()
		{
			// check if selected TI was actually changed
            if (_orderTradeLogic != null)
            {
                CleanUpOrderSettings();
            }

	        InstrumentData instrument = null;
	        if (_selectedTradeIdea != null)
	        {
		        // Throws ClientStationException when the subclass supplies no logic for this
		        // instrument type.
		        BeginOrderInitialization(_selectedTradeIdea.Instrument);
		        instrument = _shell.Instruments.GetInstrument(_selectedTradeIdea.Instrument);
	        }

	        if (_orderTradeLogic != null && instrument != null && instrument.IsValid)
			{
				_orderTradeLogic.Instrument = instrument;
				// On every rebuild the amount is reset to the shell's default for this instrument.
				amount.Amount = _shell.Instruments.GetDefaultAmount(_orderTradeLogic.Instrument);

				// Items are added in the order primary, take-profit, stop-loss. The adapters are
				// then built over the logic's OrderPrimary and OrderSecondary* properties, each
				// registered with its own validation provider.
				_ooiPrimary = _orderTradeLogic.Add(OrderItemType.Primary);
				_ooiProfit = _orderTradeLogic.Add(OrderItemType.SecondaryTakeProfit);
				_ooiLoss = _orderTradeLogic.Add(OrderItemType.SecondaryStopLoss);
                _ooaPrimary = new OpenOrderItemUIAdapter(_orderTradeLogic.OrderPrimary); 
				_ooaPrimary.RegisterValidationProvider(validationProviderPrimary);
				_ooaProfit = new OpenOrderItemUIAdapter(_orderTradeLogic.OrderSecondaryTakeProfit); 
				_ooaProfit.RegisterValidationProvider(validationProviderSecondaryLimitOrder);
				_ooaLoss = new OpenOrderItemUIAdapter(_orderTradeLogic.OrderSecondaryStopLoss); 
				_ooaLoss.RegisterValidationProvider(validationProviderSecondaryStopOrder);

				// The stop-loss adapter gets extra controls for the trailing distance, the
				// trailing step, the price link indicator and its own type selector; the
				// take-profit adapter binds only its price.
				_ooaProfit.RegisterPriceControl(priceUpDownProfit);
                _ooaLoss.RegisterPriceControl(priceUpDownLoss, textBoxLoss);
                _ooaLoss.RegisterTrailingStopDiffControl(priceUpDownStopLossDistance, textBoxStopLossDistance);
                _ooaLoss.RegisterTrailingStopStepControl(priceUpDownStopLossTrailingStep);
                _ooaLoss.RegisterOrderPriceLinkIndicator(linkIndicatorStopLoss);
                _ooaLoss.RegisterOrderTypeSelector(otsOrderTypeStopLoss);

				// Amount, duration and entry type selector belong to the primary item only; the
				// exits use the primary's amount through the logic.
				_ooaPrimary.RegisterPriceControl(priceUpDownEntry);
				_ooaPrimary.RegisterSpeedAmountControl(amount);
				_ooaPrimary.RegisterDurationControl(orderDurationSelector);
				_ooaPrimary.RegisterOrderTypeSelector(orderTypeSelector1);
				
                // Cost and info fields are filled, and the adapters populate their controls,
                // before the idea's suggested values are applied in SetUpFieldProperties.
                DoPopulateFields();
				_ooaProfit.PopulateAll();
				_ooaLoss.PopulateAll();
				_ooaPrimary.PopulateAll();
				
                SetUpFieldProperties(true);

                // Both secondary orders are switched on before EndInit closes the initialization
                // that BeginOrderInitialization opened.
                _orderTradeLogic.OrderSecondaryTakeProfit.Active = true;
                _orderTradeLogic.OrderSecondaryStopLoss.Active = true;

                _orderTradeLogic.EndInit();
			}
		}

        /// <summary>
        /// Sets the order fields up for the selected idea: with <paramref name="useSuggestedValues"/>
        /// its prices, order types and durations, then the entry order type selector.
        /// </summary>
        private void SetUpFieldProperties(bool useSuggestedValues)
        {
            if (useSuggestedValues)
            {
                SetSuggestedValues(_selectedTradeIdea);
            }
            PopulateOrderTypeEntry();
        }

		private void PopulateCostFields()
		{
			if (_ooaPrimary != null)
				_ooaPrimary.PopulateEstimatedCost(textBoxCostEntry, lblCostEntry);
		}

        /// <summary>
        /// Applies only to ideas in the Open state whose instrument is valid; otherwise the items
        /// keep their defaults and Mode is not switched to Execute. Each price is rounded with the
        /// tick size valid at that price. For example, an entry of 1.23456 with a tick of 0.0001
        /// becomes a multiple of 0.0001.
        /// </summary>
        private void SetSuggestedValues(TradeIdea selectedTradeIdea)
        {
            if (selectedTradeIdea != null && selectedTradeIdea.State == TradeIdeaState.Open)
            {
                InstrumentData instrument = _shell.Instruments.GetInstrument(_selectedTradeIdea.Instrument);
                if (instrument.IsValid)
                {
                    double price = selectedTradeIdea.EntryPrice;

                    _orderTradeLogic.OrderPrimary.IsPriceSetByUser = true;
                    _orderTradeLogic.OrderPrimary.Price = Rounding.RoundPriceToTickSize(
                        price,
                        instrument.GetTickSize(price, TickSizeType.Price));
                    _ooiPrimary.IsPriceSetByUser = true;
                    _ooiPrimary.Price = Rounding.RoundPriceToTickSize(
                        price, 
                        instrument.GetTickSize(price, TickSizeType.Price));

                    // A Market entry allows only Market. Any other entry type allows that type or
                    // Market, so the entry selector offers at most these two.
                    if (_selectedTradeIdea.EntryOrderType == OrderType.Market)
                    {
                        _ooiPrimary.SetSupportedOrderTypeFilter(new [] { _selectedTradeIdea.EntryOrderType });
                    }
                    else
                    {
                        _ooiPrimary.SetSupportedOrderTypeFilter(new [] { _selectedTradeIdea.EntryOrderType, OrderType.Market });
                    }
                    _ooiPrimary.OrderType = selectedTradeIdea.EntryOrderType;
                    _initialEntryOrderType = selectedTradeIdea.EntryOrderType;
                    _ooiPrimary.TradeMakerId = selectedTradeIdea.Id;
                    // The entry is good-till-cancel and both exits are Day orders. All three carry
                    // the idea's Id as TradeMakerId, which ProcessOrderPlacement later compares to
                    // mark the idea as taken.
                    _ooiPrimary.OrderDuration = new OrderDuration(DurationType.GoodTillCancel);

                    _ooiPrimary.BuySell = selectedTradeIdea.BuySell;

                    price = selectedTradeIdea.LimitPrice;
                    _ooiProfit.IsPriceSetByUser = true;
                    _ooiProfit.Price = Rounding.RoundPriceToTickSize(
                        price, 
                        instrument.GetTickSize(price, TickSizeType.Price));
                    _ooiProfit.SetSupportedOrderTypeFilter(new[] { selectedTradeIdea.LimitOrderType });
                    _ooiProfit.OrderType = selectedTradeIdea.LimitOrderType;
                    _ooiProfit.OrderDuration = new OrderDuration(DurationType.Day);
                    _ooiProfit.TradeMakerId = selectedTradeIdea.Id;
                    // The exits trade the opposite side of the entry: a Buy entry gets a Sell
                    // take-profit and a Sell stop-loss.
                    _ooiProfit.BuySell = TradeHelper.OppositeBuySell(selectedTradeIdea.BuySell);

                    price = selectedTradeIdea.StopPrice;
                    _ooiLoss.IsPriceSetByUser = true;
                    _ooiLoss.Price = Rounding.RoundPriceToTickSize(
                        price, 
                        instrument.GetTickSize(price, TickSizeType.Price));
                    // The stop-loss may also offer the trailing variant of the suggested type; see
                    // GetStopLossOrderTypes.
                    _ooiLoss.SetSupportedOrderTypeFilter(GetStopLossOrderTypes(selectedTradeIdea.StopOrderType).ToArray());
                    _ooiLoss.OrderType = selectedTradeIdea.StopOrderType;
                    _initialStopOrderType = _ooiLoss.OrderType;
                    _ooiLoss.OrderDuration = new OrderDuration(DurationType.Day);
                    _ooiLoss.TradeMakerId = selectedTradeIdea.Id;
                    _ooiLoss.BuySell = TradeHelper.OppositeBuySell(selectedTradeIdea.BuySell);
                    textBoxDurationLoss.Text = StringHelper.GetString(_ooiProfit.OrderDuration.Duration);
                    textBoxDurationProfit.Text = StringHelper.GetString(_ooiLoss.OrderDuration.Duration);
                    textBoxOrderTypeProfit.Text = StringHelper.GetString(_ooiProfit.OrderType, instrument);

                    otsOrderTypeStopLoss.BeginUpdate();
                    otsOrderTypeStopLoss.InstrumentType = instrument.Type;
                    otsOrderTypeStopLoss.OrderType = _ooiLoss.OrderType;
                    otsOrderTypeStopLoss.EndUpdate();

                    // Execute mode is set only after all three items hold the idea's values.
                    _orderTradeLogic.Mode = OrderTradeLogicMode.Execute;
                }
            }
        }

        /// <summary>
        /// Gets all required order type settings for entered value, <br/>
        /// then all order types should be added <br/>
        /// </summary>
        /// <param name="initiallySuggested">Suggested OrderType</param>
        /// <returns>List of required order types</returns>
        private List<OrderType> GetStopLossOrderTypes(OrderType initiallySuggested)
        {
            List<OrderType> supportedTypes = new List<OrderType> { initiallySuggested };
            var trailing = initiallySuggested | OrderType.Trailing;
            if (trailing.IsStopOrder())
            {
                supportedTypes.Add(trailing);
            }
            return supportedTypes;
        }
        /// <summary>
        /// Detaches exactly the handlers BeginOrderInitialization attached, so keep the two lists
        /// in step, then disposes the adapters and finally the logic. Once the logic is null,
        /// calling it again does nothing.
        /// </summary>
        private void CleanUpOrderSettings()
        {
            if(_orderTradeLogic != null)
            {
                _orderTradeLogic.ModeChanged -= OrderTradeLogic_ItemsModeChanged;
                _orderTradeLogic.OrdersRejected -= OrderTradeLogic_OrdersRejected;
                _orderTradeLogic.OrdersPlaced -= OrderTradeLogic_OrdersPlaced;
                _orderTradeLogic.PrimaryOrderClosed -= OrderTradeLogic_PrimaryOrderClosed;
                _orderTradeLogic.OrdersChanged -= OrderTradeLogic_OrdersChanged;
                _orderTradeLogic.DataChanged -= OrderTradeLogic_DataChanged;
                _orderTradeLogic.UserMessage -= OrderTradeLogic_UserMessage;
                _orderTradeLogic.BidAskChanged -= OrderTradeLogic_BidAskChanged;
                _orderTradeLogic.PropertyChanged -= OrderTradeLogic_PropertyChanged;
                _orderTradeLogic.ValidationResultChanged -= OrderTradeLogic_ValidationResultChanged;

                // TradeLogic is read here to unsubscribe, so it must still be set on the logic at
                // this point.
                _orderTradeLogic.TradeLogic.PropertyChanged -= TradeLogic_PropertyChanged;
                _orderTradeLogic.TradeLogic.TradeStateUpdated -= TradeLogic_TradeStateUpdated;
                _orderTradeLogic.ApproveOrders -= OrderTradeLogic_ApproveOrders;
                _orderTradeLogic.TradeLogic.ShowPreTradeDisclaimer -= TradeLogic_ShowPreTradeDisclaimer;

                // Items are only released; the adapters are disposed before the logic they wrap.
                _ooiPrimary = null;
                _ooiProfit = null;
                _ooiLoss = null;

                if (_ooaPrimary != null)
                {
                    _ooaPrimary.Dispose();
                    _ooaPrimary = null;
                }
                if (_ooaProfit != null)
                {
                    _ooaProfit.Dispose();
                    _ooaProfit = null;
                }
                if (_ooaLoss != null)
                {
                    _ooaLoss.Dispose();
                    _ooaLoss = null;
                }

                _orderTradeLogic.Dispose();
                _orderTradeLogic = null;
            }
        }

        /// <summary>
        /// Returns null for disallowed instrument types without calling the factory.
        /// </summary>
        private OrderTradeLogic GetOrderTradeLogic()
		{
			OrderTradeLogic orderTradeLogic = null;
			if (IsAllowedInstrumentType())
			{
				orderTradeLogic = CreateOrderTradeLogic();
			}
			return orderTradeLogic;
		}

		/// <summary>
		/// Bitwise test: the instrument type must share at least one flag with the accepted set.
		/// For example, with accepted A|B, an instrument of type B passes and one of type C fails.
		/// Returns false when no idea is selected.
		/// </summary>
		private bool IsAllowedInstrumentType()
		{
			return SelectedTradeIdea != null && (SelectedTradeIdea.Instrument.Type & GetAcceptableInstrumentTypes()) != 0;
		}

		/// <summary>
		/// Factory hook for subclasses; a null result makes BeginOrderInitialization throw.
		/// </summary>
		protected virtual OrderTradeLogic CreateOrderTradeLogic()
		{
			return null;
		}

		/// <summary>
		/// Flag set of the instrument types this panel handles; ControlInitialize also passes it to
		/// the account selector.
		/// </summary>
		protected virtual InstrumentTypes GetAcceptableInstrumentTypes()
		{
			return InstrumentTypes.Undefined;
		}

		protected virtual void PopulateInfoFields()
		{
			// overriden  by children to add any specific logic
		}

		/// <summary>
		/// Runs during item creation and on every DataChanged from the logic. An override that
		/// skips the base call also drops the estimated cost refresh.
		/// </summary>
		protected virtual void DoPopulateFields()
		{
			PopulateCostFields();
			PopulateInfoFields();
		}

		/// <summary>
		/// Creates and wires a logic only when none exists. It copies the trading-enabled flag and
		/// safety settings from the shell, opens BeginInit (closed by EndInit in CreateOrderItems),
		/// hooks the logic and TradeLogic events, and sets the current account. Validation setup
		/// and the button refresh run on every call.
		/// </summary>
		private void BeginOrderInitialization(Instrument instrument)
		{
            if (_orderTradeLogic == null)
			{
                _orderTradeLogic = GetOrderTradeLogic();
                if (_orderTradeLogic == null)
                {
                    throw new ClientStationException("Instrument Type is not supported.");
                }
                _orderTradeLogic.IsTradingEnabled = _shell.IsTradingEnabled;
                _orderTradeLogic.TradingSafetySettings = _shell.Settings.TradingSafetySettings;
                _orderTradeLogic.BeginInit();

                _orderTradeLogic.ModeChanged += OrderTradeLogic_ItemsModeChanged;
                _orderTradeLogic.OrdersRejected += OrderTradeLogic_OrdersRejected;
                _orderTradeLogic.OrdersPlaced += OrderTradeLogic_OrdersPlaced;
                _orderTradeLogic.PrimaryOrderClosed += OrderTradeLogic_PrimaryOrderClosed;
                _orderTradeLogic.OrdersChanged += OrderTradeLogic_OrdersChanged;
                _orderTradeLogic.DataChanged += OrderTradeLogic_DataChanged;
                _orderTradeLogic.UserMessage += OrderTradeLogic_UserMessage;
                _orderTradeLogic.BidAskChanged += OrderTradeLogic_BidAskChanged;
                _orderTradeLogic.PropertyChanged += OrderTradeLogic_PropertyChanged;
                _orderTradeLogic.ValidationResultChanged += OrderTradeLogic_ValidationResultChanged;

                _orderTradeLogic.TradeLogic.PropertyChanged += TradeLogic_PropertyChanged;
                _orderTradeLogic.TradeLogic.TradeStateUpdated += TradeLogic_TradeStateUpdated;
                _orderTradeLogic.ApproveOrders += OrderTradeLogic_ApproveOrders;
                _orderTradeLogic.TradeLogic.ShowPreTradeDisclaimer += TradeLogic_ShowPreTradeDisclaimer;

                // Takes the account currently shown in the selector; later selector changes reach
                // the logic through ProcessAccountSelection.
                _orderTradeLogic.Account = clientAccountSelector.SelectedAccountId;
                _orderTradeLogic.SetPriceValueFormatUpdateStrategy(new OrderFormPriceValueFormatUpdateStrategy());
			}
			
			// create order items
			InitializeValidation();

		    UpdateOKButton();
		}
		#endregion General order-related methods

		#region Events Handling

        /// <summary>
        /// Ends the cancel attempt started in ProcessOrderRejection. The cancel trade is unhooked
        /// and disposed first so UpdateOKButton can re-enable the buttons. The deferred message box
        /// then shows the rejection text, plus the note that the placed orders were cancelled when
        /// success is true.
        /// </summary>
        private void OrderRejectedCleanup(bool success)
        {
            if (_orderTradeCancel != null)
            {
                _orderTradeCancel.OrderCanceled -= orderTrade_OrderCanceled;
                _orderTradeCancel.RequestCancelOrderRejected -= orderTrade_RequestCancelOrderRejected;
                _orderTradeCancel.Dispose();
                _orderTradeCancel = null;
            }
            UpdateOKButton();

            string sMsg = Strings.ErrorRelatedOrdersRejected;
            if (success)
            {
                sMsg = sMsg + Environment.NewLine + Environment.NewLine;
                sMsg += Strings.ErrorPlacedOrdersWereCancelled;
            }

            DelayedShowErrorMessageBox(sMsg);
        }

        /// <summary>
        /// BeginInvoke queues the call on the UI thread, so the message appears after the current
        /// handler returns; the control's handle must already exist. It uses the same icon id that
        /// ProcessUserMessage uses for errors.
        /// </summary>
        private void DelayedShowErrorMessage(string message)
	    {
	        BeginInvoke((MethodInvoker) (() => ShellShowMessage(message, 304)));
	    }

	    /// <summary>
	    /// Same deferral, but for a modal box owned by the shell's main window.
	    /// </summary>
	    private void DelayedShowErrorMessageBox(string message)
	    {
	        BeginInvoke((MethodInvoker) (() => UserMessageBox.Show(_shell.MainWindow, message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation)));
	    }

        /// <summary>
        /// Acceptance is checked again after the dialog instead of trusting DialogResult.OK, so
        /// orders are sent only when the setting records acceptance for this user. Closing the
        /// dialog without OK returns without sending anything.
        /// </summary>
        protected void ProcessOrders()
        {
			if (!_shell.Settings.IsTradeMakerDisclaimerAccepted(_shell.SessionInfo.UserId))
			{
				using (var dlg = new TradeMakerDisclaimerForm(_shell))
				{
					if (dlg.ShowDialog(this) != DialogResult.OK)
						return;
				}
			}
			if (_shell.Settings.IsTradeMakerDisclaimerAccepted(_shell.SessionInfo.UserId))
			{
				_orderTradeLogic.ExecuteOrders();
				UpdateOKButton();
			}
        }

        /// <summary>
        /// Updates the OKButton enabled state using current Logic object and IsTradingEnabled property
        /// </summary>
        private void UpdateOKButton()
        {
            var canExecuteOrders = GetSelectionState() == SelectionStates.Open && _orderTradeLogic != null && _orderTradeLogic.CanExecuteOrders && _orderTradeCancel == null;
            var canEnableExecute = GetSelectionState() == SelectionStates.Open && _orderTradeLogic != null && _orderTradeLogic.CanEnableExecuteOrder && _orderTradeCancel == null;

            // Expects the selector to have a selected account at this point, because it is read
            // without a null check.
            bool isPreAllocationAccount = clientAccountSelector.SelectedAccount.IsPreAllocationAccount;
            canExecuteOrders = !isPreAllocationAccount && canExecuteOrders;
            canEnableExecute = !isPreAllocationAccount && canEnableExecute;


            btnPlaceOrders.Enabled = canExecuteOrders;
            btnPlaceOrdersDialog.Enabled = canExecuteOrders;

            btnEnable.Enabled = canEnableExecute;
            btnEnable.Visible = (_orderTradeLogic?.EnableBeforeOrder ?? false)
                && (GetModuleState() != ModuleState.DialogMode && GetModuleState() != ModuleState.DialogModeRequested);
            btnEnableDialog.Enabled = canEnableExecute;
            btnEnableDialog.Visible = (_orderTradeLogic?.EnableBeforeOrder ?? false)
                && (GetModuleState() == ModuleState.DialogMode || GetModuleState() == ModuleState.DialogModeRequested);
        }

        private void InitializeValidation()
		{
			if (_orderTradeLogic != null)
			{
				// initialize validation provider
				validationProvider.Validator = _orderTradeLogic;
				// Provider initialization and field mappings happen only on the first call with a
				// logic; later calls only point the main provider at the new logic.
				if (!_firstTime)
				{
					UIHelper.InitializeValidationProvider(validationProvider);
					UIHelper.InitializeValidationProvider(validationProviderPrimary);
					UIHelper.InitializeValidationProvider(validationProviderSecondaryLimitOrder);
                    UIHelper.InitializeValidationProvider(validationProviderSecondaryStopOrder);

					validationProvider.AddMapping("Account", clientAccountSelector.AccountSelector);
					validationProvider.AddMapping("Amount", amount);
					validationProvider.AddMapping("OrderType", orderTypeSelector1);
					validationProviderSecondaryStopOrder.AddMapping("OrderType", otsOrderTypeStopLoss);

					// The catch-all mapping with an empty name is bound to whichever place button
					// matches the module state at that first call, and it stays bound there.
					if ((GetModuleState() == ModuleState.DialogMode) || (GetModuleState() == ModuleState.DialogModeRequested))
					{
						validationProvider.AddMapping("", btnPlaceOrdersDialog);
					}
					else
					{
						validationProvider.AddMapping("", btnPlaceOrders);
					}
					_firstTime = true;
				}
			}
		}

		/// <summary>
		/// Captures the primary price and type and both exit prices, rebuilds through
		/// CreateOrderItems, and writes them back. After a placement or rejection the form
		/// therefore keeps the user's prices. The amount returns to the instrument default, and the
		/// idea's exit types and durations are applied again.
		/// </summary>
		private void CleanupAndRestoreItems()
		{
            if (_orderTradeLogic != null)
            {
                double priceEntry = 0;
                double priceProfit = 0;
                double priceLoss = 0;
                OrderType orderType = OrderType.None;

                bool bRestorePrimary = false;
                bool bRestoreProfit = false;
                bool bRestoreLoss = false;

                if (_orderTradeLogic.OrderPrimary != null)
                {
                    bRestorePrimary = true;
                    priceEntry = _orderTradeLogic.OrderPrimary.Price;
                    orderType = _orderTradeLogic.OrderPrimary.OrderType;
                }
                if (_orderTradeLogic.OrderSecondaryTakeProfit != null)
                {
                    bRestoreProfit = true;
                    priceProfit = _orderTradeLogic.OrderSecondaryTakeProfit.Price;
                }
                if (_orderTradeLogic.OrderSecondaryStopLoss != null)
                {
                    bRestoreLoss = true;
                    priceLoss = _orderTradeLogic.OrderSecondaryStopLoss.Price;
                }

                //recreate the items...
                CreateOrderItems();

                if (bRestorePrimary)
                {
                    _orderTradeLogic.OrderPrimary.Price = priceEntry;
                    _orderTradeLogic.OrderPrimary.OrderType = orderType;
                }
                if (bRestoreProfit)
                {
                    _orderTradeLogic.OrderSecondaryTakeProfit.Price = priceProfit;
                }
                if (bRestoreLoss)
                {
                    _orderTradeLogic.OrderSecondaryStopLoss.Price = priceLoss;
                }
            }
		}

		/// <summary>
		/// Sends an update only when the Taken flag is not yet set. The flag is OR-ed into the
		/// existing user state so other flags survive; for example, a state holding only flag F
		/// becomes F|Taken.
		/// </summary>
		private void MarkTradeIdeaAsTaken(TradeIdea tradeIdea)
		{
			if (tradeIdea != null)
			{
				if ((tradeIdea.UserState & TradeIdeaUserState.Taken) == 0)
				{
					TradeIdeaUserState newUserState = tradeIdea.UserState | TradeIdeaUserState.Taken;
					_tradeMakerSupport.UpdateTradeIdeaUserState(tradeIdea.Id, newUserState);
				}
			}
		}
		
		/// <summary>
		/// The entry type comes from the idea, not from the item. Price editing is disabled
		/// whenever the selector ends up on Market.
		/// </summary>
		private void PopulateOrderTypeEntry()
		{
            if (_selectedTradeIdea != null)
            {
                InstrumentData instrument = _shell.Instruments.GetInstrument(_selectedTradeIdea.Instrument);

                //Entry OrderType   
                orderTypeSelector1.BeginUpdate();
                orderTypeSelector1.InstrumentType = instrument.Type;
                orderTypeSelector1.OrderType = _selectedTradeIdea.EntryOrderType;
                orderTypeSelector1.EndUpdate();
                priceUpDownEntry.Enabled = (orderTypeSelector1.OrderType != OrderType.Market);

            }
		}

		/// <summary>
		/// Orders are built only when the host reports an open selection and the instrument exists
		/// and is tradable; otherwise any previous logic is left as it is.
		/// </summary>
		private void SetSelectedOrder()
		{
			if (_selectedTradeIdea != null)
			{
				InstrumentData instrument = _shell.Instruments.GetInstrument(_selectedTradeIdea.Instrument);

				if (GetSelectionState() == SelectionStates.Open && instrument != null && instrument.IsTradable)
				{
                    CreateOrderItems();
					SetupStrategyTextBox();
				}
			}
		}

		/// <summary>
		/// Fills a Buy or Sell format string with four values: symbol; entry (the Market label for
		/// market entries, else the formatted entry price); limit price; stop price.
		/// </summary>
		private void SetupStrategyTextBox()
		{
			if (_selectedTradeIdea != null)
			{
				if (_selectedTradeIdea.Instrument != null)
				{
					InstrumentData instrument = _shell.Instruments.GetInstrument(_selectedTradeIdea.Instrument);

					string sPriceEntry;
					if (_selectedTradeIdea.EntryOrderType == OrderType.Market)
						sPriceEntry = ClientStation.Strings.OrderTypeMarket;
					else
						sPriceEntry = Formatting.FormatOrderPrice(_selectedTradeIdea.EntryPrice, instrument, PriceValidity.Actual);

					string sBuySell = _selectedTradeIdea.BuySell == BuySellType.Buy ? Strings.StrategySummaryBuy4 : Strings.StrategySummarySell4;

					lblStrategy.Text = String.Format(sBuySell,
						instrument.Symbol,
						sPriceEntry,
						Formatting.FormatOrderPrice(_selectedTradeIdea.LimitPrice, instrument, PriceValidity.Actual),
						Formatting.FormatOrderPrice(_selectedTradeIdea.StopPrice, instrument, PriceValidity.Actual));
				}
			}
		}
		#endregion Events Handling

	  //---------------- Callbacks ------------------

        #region Callbacks
		protected virtual void ProcessBidAskChange(Price bid, Price ask)
		{
			//children implement if needed
		}

		/// <summary>
		/// Keeps the net orders only when the update matches this logic's instrument, contract
		/// parameters and account. A non-matching update, or the absence of a logic, clears them;
		/// the to-cover figure is then recomputed either way.
		/// </summary>
		private void ProcessNetOrdersAlerterChange(InstrumentAlerterEventArgs<NetOrdersDetails, InstrumentContract> e)
		{
            if (_orderTradeLogic != null && 
                NetOrdersAlerter.NetOrdersMatches(
					e.Data,
			        _orderTradeLogic.Instrument,
			        _orderTradeLogic.TradeLogic.GetContractParameters(),
			        _orderTradeLogic.Account))
			{
				_currentNetOrders = e.Data.NetOrders;
			}
			else
			{
				_currentNetOrders = null;
			}
			PopulateToCover();
		}

		/// <summary>
		/// To cover is the net orders' ToCover plus the net position amount. For example, ToCover
		/// -5 with a position of 3 gives -2. With no matching net orders the amount control
		/// receives NaN.
		/// </summary>
		private void PopulateToCover()
		{
			double toCover;
			if (_currentNetOrders == null || amount.NetPositionAmount == Double.NaN)
			{
				toCover = Double.NaN;
			}
			else
			{
				toCover = _currentNetOrders.ToCover + amount.NetPositionAmount;
			}
			amount.ToCoverAmount = toCover;
		}

		/// <summary>
		/// Skipped once closing has started. If the primary order has a non-zero id, one of two
		/// things happens. With no related position, its cancellation is requested and the outcome
		/// arrives in OrderRejectedCleanup. With a related position, only a message box is shown.
		/// Either way the form is then rebuilt.
		/// </summary>
		private void ProcessOrderRejection()
		{
			if (!_cancelInProgress)
			{
				// The reject reason is read now, before CleanupAndRestoreItems disposes the logic
				// that holds it.
				string message = _orderTradeLogic.RejectReasonText;
			    int orderId = _ooiPrimary?.OrderId ?? 0;
			    int positionId = _ooiPrimary?.RelatedPositionId ?? 0;

				// With an order id of zero, no cancel is attempted and the form is not rebuilt;
				// only the reason is shown.
				if (orderId != 0)
				{
					if (positionId == 0)
					{
						_orderTradeCancel = _shell.Services.GetService<IForexTrade>();

						_orderTradeCancel.OrderCanceled += orderTrade_OrderCanceled;
						_orderTradeCancel.RequestCancelOrderRejected += orderTrade_RequestCancelOrderRejected;
						// The service is kept in _orderTradeCancel so UpdateOKButton blocks new
						// orders until one of the two outcome events arrives.
						_orderTradeCancel.RequestCancelOrder(_orderTradeLogic.Account, orderId, false);
					}
					else
                    {
                        // Related Order Rejected but the Close Position was accepted
                        DelayedShowErrorMessageBox( Strings.ErrorRelatedOrdersRejected );
					}
					CleanupAndRestoreItems();
				}

			    DelayedShowErrorMessage(message);
				UpdateOKButton();
			}
		}

		private void ProcessCancelDialog()
		{
			// The flag is set before asking the shell to close, so any later rejection or message
			// callbacks are ignored.
			_cancelInProgress = true;
			ShellKillMe();
		}

		/// <summary>
		/// The idea is marked taken only if the placed primary order or position carries this
		/// idea's Id. In dialog mode the panel then asks to be closed; otherwise it rebuilds for
		/// another order at the same prices.
		/// </summary>
		private void ProcessOrderPlacement()
		{
			if (_selectedTradeIdea != null && _orderTradeLogic != null)
			{
				if ((_orderTradeLogic.OrderPrimary != null && _orderTradeLogic.OrderPrimary.TradeMakerId == _selectedTradeIdea.Id) ||
				   (_orderTradeLogic.Position != null && _orderTradeLogic.Position.TradeMakerId == _selectedTradeIdea.Id))
				{
					MarkTradeIdeaAsTaken(_selectedTradeIdea);
				}
			}

			if ((GetModuleState() == ModuleState.DialogMode) || (GetModuleState() == ModuleState.DialogModeRequested))
			{
				_cancelInProgress = true;
				ShellKillMe();
			}
			else
			{
				CleanupAndRestoreItems();
			}
		}

        /// <summary>
        /// Error maps to icon id 304, Warning to 305 and any other type to 306. Nothing is shown
        /// once closing has started.
        /// </summary>
        private void ProcessUserMessage(MessageEventArgs e)
        {
            if (!_cancelInProgress)
            {
                if (e.MessageType == MessageType.Error)
                {
                    ShellShowMessage(e.Text, 304);
                }
                else if (e.MessageType == MessageType.Warning)
                {
                    ShellShowMessage(e.Text, 305);
                }
                else
                {
                    ShellShowMessage(e.Text, 306);
                }
            }
        }

		/// <summary>
		/// NetPosition sets the amount control's net position (0 when TradeLogic is null) and
		/// recomputes to cover. Instrument and Account both move the alerter's single subscription
		/// to the current contract and account.
		/// </summary>
		private void ProcessPropertyChange(PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "NetPosition":
				{
					amount.NetPositionAmount = _orderTradeLogic.TradeLogic?.NetPosition.Overall ?? 0;
					PopulateToCover();
					break;
				}
                case "Instrument":
				{
					_netOrdersAlerter.SetSingleSubscription(_orderTradeLogic.TradeLogic.GetInstrumentContract(), _orderTradeLogic.TradeLogic.Account);
					break;
				}
                case "Account":
				{
					_netOrdersAlerter.SetSingleSubscription(_orderTradeLogic.TradeLogic.GetInstrumentContract(), _orderTradeLogic.TradeLogic.Account);
					_moduleProperties.Account = _orderTradeLogic.TradeLogic.Account; // synchronize with main module level object - to properly save last used account
                    if (_orderTradeLogic.TradeLogic.ClientInformation != null)
                    {
						// Synchronize ClientId after - to properly restore pair of Account/Client values on next launch
                        var account = _orderTradeLogic.TradeLogic.ClientInformation.GetAccount(_moduleProperties.Account);
                        // The saved client id is left unchanged when the account is unknown to the
                        // client information.
                        if (account != null)
                            _moduleProperties.ClientId = account.ClientId;
                    }
					break;
				}
			}
		}

		/// <summary>
		/// Shows the approval dialog modally with the event's accounts, orders and position data.
		/// Only an Abort result cancels; any other result lets the orders go ahead.
		/// </summary>
		private void ProcessOrdersApproval(ApproveOrdersEventArgs e)
		{
			using (var dlg = new OrderApprovalForm())
			{
		        dlg.OrderApproval = e.OrderApproval;
				dlg.AccountId = e.AccountId;
                dlg.Instrument = e.Instrument;
                dlg.ContractParameters = e.ContractParameters;
				dlg.Order1 = e.Order1;
				dlg.Order2 = e.Order2;
				dlg.Order3 = e.Order3;
				dlg.PositionInfo = e.RelatedPosition;
				dlg.AllocationKey = e.AllocationKey;
				dlg.PositionBuildUp = e.PositionBuildUp;

				if (dlg.ShowDialog(this) == DialogResult.Abort)
					e.Cancel = true;
			}
		}

		private void ProcessAmountSelection()
		{
			// Amount changes made before a logic exists are dropped; CreateOrderItems later sets
			// the instrument default anyway.
			if (_orderTradeLogic == null)
				return;

			_orderTradeLogic.SetAmount(amount.Amount, AmountInputFormat.Amount);
        }

        /// <summary>
        /// Group entries are filtered out of the allocation list. AllocatedAccounts is set before
        /// Account, which then raises the Account property handlers.
        /// </summary>
        private void ProcessAccountSelection()
        {
            if (_orderTradeLogic == null)
                return;
            _orderTradeLogic.AllocatedAccounts = clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList();
            _orderTradeLogic.Account = clientAccountSelector.SelectedAccountId;
        }

        private void ProcessOrderTypeStopLossSelection(OrderTypeSelector ots, bool userInteraction)
		{
			// A sender that is not an OrderTypeSelector is ignored.
			if (ots == null)
				return;

			_ooiLoss.SetOrderType(ots.OrderType, userInteraction);
		}

		/// <summary>
		/// When the idea's entry was Market and the user picks Limit, the primary price is set to
		/// -Double.Epsilon, the negative double nearest to zero.
		/// </summary>
		private void ProcessEntryOrderTypeSelection(bool userInteraction)
		{
			_orderTradeLogic.OrderPrimary.SetOrderType(orderTypeSelector1.OrderType, userInteraction);
			if (_initialEntryOrderType == OrderType.Market && orderTypeSelector1.OrderType == OrderType.Limit)
			{
				_orderTradeLogic.OrderPrimary.Price = -Double.Epsilon;
			}
		}

        #endregion Callbacks

        #region Event handlers

        /// <summary>
        /// Every handler below with a body wraps its work in try/catch and forwards failures to
        /// HandleException.
        /// </summary>
        private void NetOrdersAlerter_SomethingChanged(object sender, InstrumentAlerterEventArgs<NetOrdersDetails, InstrumentContract> e)
		{
            try
            {
                ProcessNetOrdersAlerterChange(e);
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        private void OrderTradeLogic_ItemsModeChanged(object sender, EventArgs e)
		{
		}

		private void OrderTradeLogic_OrdersRejected(object sender, EventArgs e)
		{
            try
            {
                ProcessOrderRejection();
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        /// <summary>
        /// The cancel request was refused, so cleanup shows only the rejection text.
        /// </summary>
        private void orderTrade_RequestCancelOrderRejected(object sender, RequestCancelOrderRejectedEventArgs e)
        {
            try
            {
                OrderRejectedCleanup(false);
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        /// <summary>
        /// The cancel succeeded, so cleanup adds the note that placed orders were cancelled.
        /// </summary>
        private void orderTrade_OrderCanceled(object sender, OrderCanceledEventArgs e)
        {
            try
            {
                OrderRejectedCleanup(true);
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        private void OrderTradeLogic_OrdersPlaced(object sender, EventArgs e)
		{
            try
            {
                ProcessOrderPlacement();
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

		private void OrderTradeLogic_PrimaryOrderClosed(object sender, EventArgs e)
		{
		}

		private void OrderTradeLogic_OrdersChanged(object sender, EventArgs e)
		{
		}

		private void OrderTradeLogic_DataChanged(object sender, EventArgs e)
		{
            try
            {
                DoPopulateFields();
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

		private void OrderTradeLogic_UserMessage(object sender, MessageEventArgs e)
		{
            try
            {
                ProcessUserMessage(e);
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

		/// <summary>
		/// Passes the dealer bid and ask to the subclass hook.
		/// </summary>
		private void OrderTradeLogic_BidAskChanged(object sender, EventArgs e)
		{
            try
            {
                ProcessBidAskChange(_orderTradeLogic.TradeLogic.GetDealerBid(), _orderTradeLogic.TradeLogic.GetDealerAsk());
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

		/// <summary>
		/// Only Account changes are forwarded; AccountChanged carries the selector's account, not
		/// the logic's.
		/// </summary>
		private void OrderTradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
			try
			{
                if (e.PropertyName == "Account")
                    OnAccountChanged();
			}
			catch (Exception exc)
			{
				HandleException(exc);
			}
        }

        private void OrderTradeLogic_ValidationResultChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateOKButton();
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        private void TradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            try
            {
                ProcessPropertyChange(e);
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

		private void TradeLogic_TradeStateUpdated(object sender, EventArgs e)
		{
            try
            {
                UpdateOKButton();
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

		private void OrderTradeLogic_ApproveOrders(object sender, ApproveOrdersEventArgs e)
		{
            try
            {
                ProcessOrdersApproval(e);
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        private void TradeLogic_ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            TradeUIHelper.ShowPreTradeDisclaimers(Shell, e);
        }

        private void amount_AmountSelected(object sender, EventArgs e)
        {
            try
            {
                ProcessAmountSelection();
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        private void accountSelector_AccountSelected(object sender, EventArgs e)
        {
            try
            {
                ProcessAccountSelection();
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

		private void orderTypeSelector1_SelectionChanged(object sender, SelectorEventArgs e)
		{
			try
			{
				ProcessEntryOrderTypeSelection(e.UserInteraction);
			}
			catch (Exception exc)
			{
				HandleException(exc);
			}
		}

		private void btnCancelDialog_Click(object sender, EventArgs e)
		{
			try
			{
				ProcessCancelDialog();
			}
			catch (Exception exc)
			{
				HandleException(exc);
			}
		}

		/// <summary>
		/// Both place buttons share this handler.
		/// </summary>
		private void btnPlaceOrders_Click(object sender, EventArgs e)
		{
			try
			{
				ProcessOrders();
			}
			catch(Exception exc)
			{
				HandleException(exc);
			}
		}

        /// <summary>
        /// Shared by both enable buttons. The logic is not checked for null here; UpdateOKButton
        /// disables these buttons whenever no logic exists.
        /// </summary>
        private void btnEnable_Click(object sender, EventArgs e)
        {
            try
            {
                _orderTradeLogic.EnableExecuteOrder();
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

		private void otsOrderTypeStopLoss_SelectionChanged(object sender, SelectorEventArgs e)
		{
			try
			{
				OrderTypeSelector ots = sender as OrderTypeSelector;
				ProcessOrderTypeStopLossSelection(ots, e.UserInteraction);
			}
			catch(Exception exc)
			{
				HandleException(exc);
			}
		}
        #endregion Event Handlers

        private void OnAccountChanged()
        {
            AccountChanged.SafeInvoke(this, new EventArgs<Account>(clientAccountSelector.SelectedAccount));
        }

        /// <summary>
        /// Opens the trading conditions report with the logic's account (an empty string when it is
        /// null) and, if set, its instrument, placed at this panel's location. It needs an existing
        /// logic.
        /// </summary>
        private void Cost_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ModuleParameters parameters = new ModuleParameters() { Account = _orderTradeLogic.Account ?? string.Empty };
            if (_orderTradeLogic.Instrument != null)
            {
                parameters.Instruments.Add(_orderTradeLogic.Instrument);
            }

            Shell.LaunchModule("MyAccount.Reports.TradingConditions", parameters, LaunchState.Fixed, null, ModuleLaunchHelper.LocationOf(this));
        }
        
        #region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrderPanelBase));
            this.validationProviderSecondaryStopOrder = new ValidationProvider(this.components);
            this.validationProvider = new ValidationProvider(this.components);
            this.colorProvider = new ColorProvider(this.components);
            this.textBoxStopLossDistance = new System.Windows.Forms.TextBox();
            this.textBoxCostEntry = new System.Windows.Forms.TextBox();
            this.textBoxOrderTypeProfit = new System.Windows.Forms.TextBox();
            this.textBoxDurationLoss = new System.Windows.Forms.TextBox();
            this.textBoxDurationProfit = new System.Windows.Forms.TextBox();
            this.textBoxLoss = new System.Windows.Forms.TextBox();
            this.validationProviderPrimary = new ValidationProvider(this.components);
            this.validationProviderSecondaryLimitOrder = new ValidationProvider(this.components);
            this.pnlBaseControls = new System.Windows.Forms.Panel();
            this.otsOrderTypeStopLoss = new OrderTypeSelector();
            this.linkIndicatorStopLoss = new LinkIndicator();
            this.labelTrailingStep = new System.Windows.Forms.Label();
            this.priceUpDownStopLossTrailingStep = new PriceUpDown();
            this.labelOrderPriceDistance = new System.Windows.Forms.Label();
            this.priceUpDownStopLossDistance = new PriceUpDown();
            this.orderDurationSelector = new OrderDurationSelector();
            this.btnCancelDialog = new System.Windows.Forms.Button();
            this.btnPlaceOrdersDialog = new System.Windows.Forms.Button();
            this.btnEnableDialog = new System.Windows.Forms.Button();
            this.clientAccountSelector = new ClientAccountSelector();
            this.orderTypeSelector1 = new OrderTypeSelector();
            this.btnPlaceOrders = new System.Windows.Forms.Button();
            this.btnEnable = new System.Windows.Forms.Button();
            this.lblCostEntry = new System.Windows.Forms.LinkLabel();
            this.amount = new AmountSelector();
            this.lblStrategy = new System.Windows.Forms.Label();
            this.lblLoss = new System.Windows.Forms.Label();
            this.lblTarget = new System.Windows.Forms.Label();
            this.lblEntry = new System.Windows.Forms.Label();
            this.lblDuration = new System.Windows.Forms.Label();
            this.priceUpDownProfit = new PriceUpDown();
            this.priceUpDownEntry = new PriceUpDown();
            this.lblPrice = new System.Windows.Forms.Label();
            this.lblOrderType = new System.Windows.Forms.Label();
            this.lblAmount = new System.Windows.Forms.Label();
            this.priceUpDownLoss = new PriceUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderSecondaryStopOrder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderPrimary)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderSecondaryLimitOrder)).BeginInit();
            this.pnlBaseControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxStopLossDistance
            // 
            this.textBoxStopLossDistance.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxStopLossDistance, Dalneza.FrontEnd.ClientStation.ColorType.ColorDialog);
            this.textBoxStopLossDistance.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxStopLossDistance, "textBoxStopLossDistance");
            this.textBoxStopLossDistance.Name = "textBoxStopLossDistance";
            this.textBoxStopLossDistance.ReadOnly = true;
            this.textBoxStopLossDistance.TabStop = false;
            // 
            // textBoxCostEntry
            // 
            this.textBoxCostEntry.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxCostEntry, Dalneza.FrontEnd.ClientStation.ColorType.ColorDialog);
            this.textBoxCostEntry.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxCostEntry, "textBoxCostEntry");
            this.textBoxCostEntry.Name = "textBoxCostEntry";
            this.textBoxCostEntry.ReadOnly = true;
            this.textBoxCostEntry.TabStop = false;
            // 
            // textBoxOrderTypeProfit
            // 
            this.textBoxOrderTypeProfit.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxOrderTypeProfit, Dalneza.FrontEnd.ClientStation.ColorType.ColorDialog);
            this.textBoxOrderTypeProfit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxOrderTypeProfit, "textBoxOrderTypeProfit");
            this.textBoxOrderTypeProfit.Name = "textBoxOrderTypeProfit";
            this.textBoxOrderTypeProfit.ReadOnly = true;
            this.textBoxOrderTypeProfit.TabStop = false;
            // 
            // textBoxDurationLoss
            // 
            this.textBoxDurationLoss.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxDurationLoss, Dalneza.FrontEnd.ClientStation.ColorType.ColorDialog);
            this.textBoxDurationLoss.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxDurationLoss, "textBoxDurationLoss");
            this.textBoxDurationLoss.Name = "textBoxDurationLoss";
            this.textBoxDurationLoss.ReadOnly = true;
            this.textBoxDurationLoss.TabStop = false;
            // 
            // textBoxDurationProfit
            // 
            this.textBoxDurationProfit.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxDurationProfit, Dalneza.FrontEnd.ClientStation.ColorType.ColorDialog);
            this.textBoxDurationProfit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxDurationProfit, "textBoxDurationProfit");
            this.textBoxDurationProfit.Name = "textBoxDurationProfit";
            this.textBoxDurationProfit.ReadOnly = true;
            this.textBoxDurationProfit.TabStop = false;
            // 
            // textBoxLoss
            // 
            this.textBoxLoss.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxLoss, Dalneza.FrontEnd.ClientStation.ColorType.ColorDialog);
            this.textBoxLoss.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxLoss, "textBoxLoss");
            this.textBoxLoss.Name = "textBoxLoss";
            this.textBoxLoss.ReadOnly = true;
            this.textBoxLoss.TabStop = false;
            // 
            // pnlBaseControls
            // 
            this.pnlBaseControls.BackColor = System.Drawing.Color.Transparent;
            this.pnlBaseControls.Controls.Add(this.textBoxStopLossDistance);
            this.pnlBaseControls.Controls.Add(this.otsOrderTypeStopLoss);
            this.pnlBaseControls.Controls.Add(this.linkIndicatorStopLoss);
            this.pnlBaseControls.Controls.Add(this.labelTrailingStep);
            this.pnlBaseControls.Controls.Add(this.priceUpDownStopLossTrailingStep);
            this.pnlBaseControls.Controls.Add(this.labelOrderPriceDistance);
            this.pnlBaseControls.Controls.Add(this.priceUpDownStopLossDistance);
            this.pnlBaseControls.Controls.Add(this.orderDurationSelector);
            this.pnlBaseControls.Controls.Add(this.btnCancelDialog);
            this.pnlBaseControls.Controls.Add(this.btnPlaceOrdersDialog);
            this.pnlBaseControls.Controls.Add(this.btnEnableDialog);
            this.pnlBaseControls.Controls.Add(this.clientAccountSelector);
            this.pnlBaseControls.Controls.Add(this.orderTypeSelector1);
            this.pnlBaseControls.Controls.Add(this.btnPlaceOrders);
            this.pnlBaseControls.Controls.Add(this.btnEnable);
            this.pnlBaseControls.Controls.Add(this.lblCostEntry);
            this.pnlBaseControls.Controls.Add(this.textBoxCostEntry);
            this.pnlBaseControls.Controls.Add(this.textBoxOrderTypeProfit);
            this.pnlBaseControls.Controls.Add(this.amount);
            this.pnlBaseControls.Controls.Add(this.lblStrategy);
            this.pnlBaseControls.Controls.Add(this.lblLoss);
            this.pnlBaseControls.Controls.Add(this.lblTarget);
            this.pnlBaseControls.Controls.Add(this.lblEntry);
            this.pnlBaseControls.Controls.Add(this.textBoxDurationLoss);
            this.pnlBaseControls.Controls.Add(this.textBoxDurationProfit);
            this.pnlBaseControls.Controls.Add(this.lblDuration);
            this.pnlBaseControls.Controls.Add(this.priceUpDownProfit);
            this.pnlBaseControls.Controls.Add(this.priceUpDownEntry);
            this.pnlBaseControls.Controls.Add(this.lblPrice);
            this.pnlBaseControls.Controls.Add(this.lblOrderType);
            this.pnlBaseControls.Controls.Add(this.lblAmount);
            this.pnlBaseControls.Controls.Add(this.textBoxLoss);
            this.pnlBaseControls.Controls.Add(this.priceUpDownLoss);
            resources.ApplyResources(this.pnlBaseControls, "pnlBaseControls");
            this.pnlBaseControls.Name = "pnlBaseControls";
            // 
            // otsOrderTypeStopLoss
            // 
            this.otsOrderTypeStopLoss.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.otsOrderTypeStopLoss, "otsOrderTypeStopLoss");
            this.otsOrderTypeStopLoss.Name = "otsOrderTypeStopLoss";
            this.otsOrderTypeStopLoss.SelectionChanged += new System.EventHandler<SelectorEventArgs>(this.otsOrderTypeStopLoss_SelectionChanged);
            // 
            // linkIndicatorStopLoss
            // 
            resources.ApplyResources(this.linkIndicatorStopLoss, "linkIndicatorStopLoss");
            this.linkIndicatorStopLoss.Name = "linkIndicatorStopLoss";
            // 
            // labelTrailingStep
            // 
            resources.ApplyResources(this.labelTrailingStep, "labelTrailingStep");
            this.labelTrailingStep.Name = "labelTrailingStep";
            // 
            // priceUpDownStopLossTrailingStep
            // 
            resources.ApplyResources(this.priceUpDownStopLossTrailingStep, "priceUpDownStopLossTrailingStep");
            this.priceUpDownStopLossTrailingStep.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Offset;
            this.priceUpDownStopLossTrailingStep.Name = "priceUpDownStopLossTrailingStep";
            this.priceUpDownStopLossTrailingStep.UseRounding = false;
            // 
            // labelOrderPriceDistance
            // 
            resources.ApplyResources(this.labelOrderPriceDistance, "labelOrderPriceDistance");
            this.labelOrderPriceDistance.Name = "labelOrderPriceDistance";
            // 
            // priceUpDownStopLossDistance
            // 
            resources.ApplyResources(this.priceUpDownStopLossDistance, "priceUpDownStopLossDistance");
            this.priceUpDownStopLossDistance.Mode = Dalneza.FrontEnd.ClientStation.Controls.PriceUpDownMode.Offset;
            this.priceUpDownStopLossDistance.Name = "priceUpDownStopLossDistance";
            this.priceUpDownStopLossDistance.UseRounding = false;
            // 
            // orderDurationSelector
            // 
            this.orderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.orderDurationSelector, "orderDurationSelector");
            this.orderDurationSelector.Name = "orderDurationSelector";
            // 
            // btnCancelDialog
            // 
            resources.ApplyResources(this.btnCancelDialog, "btnCancelDialog");
            this.btnCancelDialog.Name = "btnCancelDialog";
            this.btnCancelDialog.UseVisualStyleBackColor = true;
            this.btnCancelDialog.Click += new System.EventHandler(this.btnCancelDialog_Click);
            // 
            // btnPlaceOrdersDialog
            // 
            resources.ApplyResources(this.btnPlaceOrdersDialog, "btnPlaceOrdersDialog");
            this.btnPlaceOrdersDialog.Name = "btnPlaceOrdersDialog";
            this.btnPlaceOrdersDialog.UseVisualStyleBackColor = true;
            this.btnPlaceOrdersDialog.Click += new System.EventHandler(this.btnPlaceOrders_Click);
            // 
            // btnEnableDialog
            // 
            resources.ApplyResources(this.btnEnableDialog, "btnEnableDialog");
            this.btnEnableDialog.Name = "btnEnableDialog";
            this.btnEnableDialog.UseVisualStyleBackColor = true;
            this.btnEnableDialog.Click += new System.EventHandler(this.btnEnable_Click);
            // 
            // clientAccountSelector
            // 
            resources.ApplyResources(this.clientAccountSelector, "clientAccountSelector");
            this.clientAccountSelector.AllowDrop = true;
            this.clientAccountSelector.EnableAllClientsSelection = true;
            this.clientAccountSelector.Name = "clientAccountSelector";
            this.clientAccountSelector.AccountSelected += new System.EventHandler(this.accountSelector_AccountSelected);
            // 
            // orderTypeSelector1
            // 
            this.orderTypeSelector1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.orderTypeSelector1, "orderTypeSelector1");
            this.orderTypeSelector1.Name = "orderTypeSelector1";
            this.orderTypeSelector1.SelectionChanged += new System.EventHandler<SelectorEventArgs>(this.orderTypeSelector1_SelectionChanged);
            // 
            // btnPlaceOrders
            // 
            resources.ApplyResources(this.btnPlaceOrders, "btnPlaceOrders");
            this.btnPlaceOrders.Name = "btnPlaceOrders";
            this.btnPlaceOrders.UseVisualStyleBackColor = true;
            this.btnPlaceOrders.Click += new System.EventHandler(this.btnPlaceOrders_Click);
            // 
            // btnEnable
            // 
            resources.ApplyResources(this.btnEnable, "btnEnable");
            this.btnEnable.Name = "btnEnable";
            this.btnEnable.UseVisualStyleBackColor = true;
            this.btnEnable.Click += new System.EventHandler(this.btnEnable_Click);
            // 
            // lblCostEntry
            // 
            resources.ApplyResources(this.lblCostEntry, "lblCostEntry");
            this.lblCostEntry.Name = "lblCostEntry";
            this.lblCostEntry.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Cost_LinkClicked);
            // 
            // amount
            // 
            resources.ApplyResources(this.amount, "amount");
            this.amount.Increment = 1D;
            this.amount.Name = "amount";
            this.amount.AmountSelected += new System.EventHandler(this.amount_AmountSelected);
            // 
            // lblStrategy
            // 
            resources.ApplyResources(this.lblStrategy, "lblStrategy");
            this.lblStrategy.Name = "lblStrategy";
            // 
            // lblLoss
            // 
            resources.ApplyResources(this.lblLoss, "lblLoss");
            this.lblLoss.Name = "lblLoss";
            // 
            // lblTarget
            // 
            resources.ApplyResources(this.lblTarget, "lblTarget");
            this.lblTarget.Name = "lblTarget";
            // 
            // lblEntry
            // 
            resources.ApplyResources(this.lblEntry, "lblEntry");
            this.lblEntry.Name = "lblEntry";
            // 
            // lblDuration
            // 
            resources.ApplyResources(this.lblDuration, "lblDuration");
            this.lblDuration.Name = "lblDuration";
            // 
            // priceUpDownProfit
            // 
            resources.ApplyResources(this.priceUpDownProfit, "priceUpDownProfit");
            this.priceUpDownProfit.Name = "priceUpDownProfit";
            // 
            // priceUpDownEntry
            // 
            resources.ApplyResources(this.priceUpDownEntry, "priceUpDownEntry");
            this.priceUpDownEntry.Name = "priceUpDownEntry";
            // 
            // lblPrice
            // 
            resources.ApplyResources(this.lblPrice, "lblPrice");
            this.lblPrice.Name = "lblPrice";
            // 
            // lblOrderType
            // 
            resources.ApplyResources(this.lblOrderType, "lblOrderType");
            this.lblOrderType.Name = "lblOrderType";
            // 
            // lblAmount
            // 
            resources.ApplyResources(this.lblAmount, "lblAmount");
            this.lblAmount.Name = "lblAmount";
            // 
            // priceUpDownLoss
            // 
            resources.ApplyResources(this.priceUpDownLoss, "priceUpDownLoss");
            this.priceUpDownLoss.Name = "priceUpDownLoss";
            // 
            // OrderPanelBase
            // 
            this.colorProvider.SetBackColorType(this, Dalneza.FrontEnd.ClientStation.ColorType.ColorPanel);
            this.Controls.Add(this.pnlBaseControls);
            this.MinimumSize = new System.Drawing.Size(0, 247);
            this.Name = "OrderPanelBase";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderSecondaryStopOrder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderPrimary)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderSecondaryLimitOrder)).EndInit();
            this.pnlBaseControls.ResumeLayout(false);
            this.pnlBaseControls.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion Component Designer generated code
    }
}
