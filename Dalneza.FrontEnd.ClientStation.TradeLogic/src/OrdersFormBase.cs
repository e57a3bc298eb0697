/*
 * Base for order-entry module forms that create a new order, edit an existing one, or manage the
 * take-profit and stop-loss orders of a position. It works through a controller whose Items object
 * holds the primary, position and secondary order items. Startup runs BeginInitialization and then
 * asks the positions-and-orders cache for the open orders. The cache callbacks drive
 * EndPAndOInitialize through the controller's InitializationState (WaitingForOpenOrdersList,
 * WaitingForOpenPositionsList, Ready) to build the items. Derived forms register their controls
 * through the Register* methods, override the virtual hooks, and must override CreateController
 * because the base throws. Trade-logic, feed and order-item events flow back into UpdateUI,
 * UpdateItemsUI, UpdatePanelUI and the information rows, while the shared flags _mayPopulate,
 * _ordersLoaded and _forceDisable gate repopulation, item event handling and re-enabling.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.FrontEnd.ClientStation.UI;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	public partial class OrdersFormBase : ModulePlugIn, IOrdersFormBase, IUIControlDelegation
	{
		/// <summary>
		/// Taken from the base Properties in the constructor and exposed as ModuleProperties. It
		/// holds the imported launch values (account, instrument, order mode, prefilled order
		/// values) that the initialization methods read and, in places, write back.
		/// </summary>
		private readonly IOrderModuleProperties _moduleProperties;
		private readonly Dalneza.FrontEnd.ClientStation.UI.IUIHelper _uiHelper;
		/// <summary>
		/// Source of the order and position lists and lookups. Dispose unsubscribes and then nulls
		/// it, so the methods that check it for null stop issuing requests after disposal.
		/// </summary>
		private Dalneza.Mits2.Communication.Clients.IPositionsAndOrdersCache _positionsAndOrdersCache;
		/// <summary>
		/// Backing field for Controller; it is created lazily on first access and cleared in
		/// Dispose.
		/// </summary>
		private IOrdersFormBaseController _controller;
		/// <summary>
		/// Last position found by FindAndValidatePosition, or null when that lookup failed;
		/// BuildTradeSummary copies it into an OpenPositionData.
		/// </summary>
		private PositionInfo _positionInfo;
		/// <summary>
		/// Becomes true once InitializeNewOrders, InitializePosition or InitializeExistingOrders
		/// has loaded the items. Until then the secondary items' Active handlers and SetupItemMode
		/// do nothing, so item setup during loading does not re-enter UpdateItemsUI or switch the
		/// mode.
		/// </summary>
		private bool _ordersLoaded;
		/// <summary>
		/// Account used for cache requests; when it is null or has an empty id, requests fall back
		/// to ServerConnection.ClientId. BasicInitialization sets it only when an account plus an
		/// order or position id is passed, and RefreshPositionsList(string) replaces it.
		/// </summary>
		private Account _cacheAccount;
		/// <summary>
		/// Set by ForceDisable and Terminate and cleared by ForceEnable; while it is set, a
		/// ConnectionOk notification leaves the form disabled.
		/// </summary>
		private bool _forceDisable;
		/// <summary>
		/// Gates ClearFields and PopulateFields. It stays false until an initialization path has
		/// created the items, so earlier instrument or account changes do not reach the
		/// controller's clear and populate calls.
		/// </summary>
		private bool _mayPopulate;
		/// <summary>
		/// Account and allocation-key lookups; Dispose disposes and nulls it, after which
		/// GetAllocationKey returns null.
		/// </summary>
		protected IClientInformation ClientInformation { get; private set; }
		private IAccountSelector _accountSelector;
		private IAllocationKeySelector _allocationKeySelector;
		/// <summary>
		/// Main order button; UpdateActionButtons enables it only in the Ready state while
		/// Items.CanExecuteOrders holds.
		/// </summary>
		private Button _actionButton;
		/// <summary>
		/// Secondary button that is shown while Items.EnableBeforeOrder holds; clicking it calls
		/// Items.EnableExecuteOrder.
		/// </summary>
		private Button _enableActionButton;
		/// <summary>
		/// Disabled when registered and enabled once EndPAndOInitialize finishes;
		/// ForceDisable(true) and Terminate keep it, and every container above it, enabled.
		/// </summary>
		private Button _cancelButton;		
		private IInstrumentSelector _instrumentSelector;
		private CheckBox _checkBoxStopLoss;
		private CheckBox _checkBoxTakeProfit;
		private CheckBox _checkBoxOcoOrder;
		private RadioButton _radioButtonRelatedOrderNone;
		private RadioButton _radioButtonRelatedOrdersIfDone;
		private RadioButton _radioButtonRelatedOrdersOco;
		private Label _labelRelatedLimitOrder;
		private Label _labelRelatedStopOrder;
		private Label _labelRelatedOcoOrder;
		private Label _labelNoLimitOrder;
		private Label _labelNoStopOrder;
		private Label _labelNoRelatedOcoOrder;
		private Label _labelAmount;
		private Label _labelRelatedLimitOrderAmount;
		private Label _labelRelatedStopOrderAmount;
		private Label _labelRelatedOcoOrderAmount;
		private Panel _panelIfDoneOrders;
		private Panel _panelOcoOrder;
		private IOrdersFormBaseUIAdapters _ordersFormBaseUIAdapters;
		private CollapsiblePanel _infomationPanel;
		private Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl _infomationDetails;
		/// <summary>
		/// Key of the string launch parameter that InitializePosition reads as a price for a single
		/// active take-profit or stop-loss item; it is checked before Parameters.OrderPrice.
		/// </summary>
		private const string OrderPriceParameter = "OrderPrice";
		/// <summary>
		/// Cached adapter over Controller.Items.Position; the PositionUIAdapter getter rebuilds it
		/// whenever the position item changes.
		/// </summary>
		private IOpenOrderItemUIAdapter _positionUIAdapter;
	    private CollapsiblePanel _greeksPanel;
	    private Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl _greeksDetails;
		/// <summary>
		/// Text the amount label had when it was registered; it is passed to SetAmountLabel as the
		/// default for every amount label when the instrument changes.
		/// </summary>
		private string _labelAmountDefaultText;
		private readonly ITradeSummaryBuilder _tradeSummaryBuilder;
		/// <summary>
		/// Server error code from the latest position lookup, where 0 means none.
		/// FindAndValidatePosition and InitializePosition overwrite it through out parameters, and
		/// it selects the error text that EndPAndOInitialize and the trade summary show.
		/// </summary>
		private int _errorCode;
		private readonly IPositionCacheHelper _positionCacheHelper;
	    private readonly ILog _log;
		/// <summary>
		/// Bit set of the instrument types this form trades. It filters dropped or pasted
		/// instruments, drives the best-match lookup in GetInstrumentToSelect, and is passed to the
		/// module properties.
		/// </summary>
		private readonly InstrumentTypes _supportedInstrumentTypes;
		/// <summary>
		/// Trade logic supplied at construction; RowLinkClicked reads its account and instrument.
		/// Dispose disposes it only when no controller was ever created.
		/// </summary>
		internal protected IOrderTradeLogic OrderTradeLogic { get; private set; }
		/// <summary>
		/// Supplies the net-orders details and leaves out the edited order through ExcludeOrderId;
		/// its SomethingChanged event feeds NetOrders and the to-cover controls.
		/// </summary>
		internal protected Dalneza.FrontEnd.ClientStation.Netting.INetOrdersAlerter NetOrdersAlerter { get; private set; }
		/// <summary>
		/// Set when a loaded order or position carries a nonzero TradeMakerId and the
		/// OptionTradeMaker feature is enabled; it is never reset here.
		/// </summary>
		protected internal bool TradeMakerRelated { get; private set; }

		protected internal IOrdersFormBaseUIAdapters OrdersFormBaseUIAdapters
		{
			get { return _ordersFormBaseUIAdapters; }
			private set { _ordersFormBaseUIAdapters = value; }
		}

		/// <summary>
		/// Leaves every dependency null and skips InitializeComponent, so the validation providers,
		/// the timer and the module properties are not set up; only the other constructor yields a
		/// form that can be initialized.
		/// </summary>
		public OrdersFormBase()
		{
		}
		/// <summary>
		/// Every dependency except supportedInstrumentTypes is checked for null before any state
		/// changes. A missing one therefore throws ArgumentNullException before the adapters are
		/// linked or the components are built.
		/// </summary>
		public OrdersFormBase(InstrumentTypes supportedInstrumentTypes,
																			IOrderTradeLogic orderTradeLogic,
																			IPositionCacheHelper positionCacheHelper,
																			ILog log,
																			INetOrdersAlerter netOrdersAlerter,
																			IPositionsAndOrdersCache positionsAndOrdersCache,
																			IClientInformation clientInformation,
																			Dalneza.FrontEnd.ClientStation.UI.IUIHelper uiHelper,
																			ITradeSummaryBuilder tradeSummaryBuilder,
																			IOrdersFormBaseUIAdapters ordersFormBaseUIAdapters)      
		{
			if(orderTradeLogic == null)
				throw new ArgumentNullException("orderTradeLogic");
			if(positionCacheHelper == null)
				throw new ArgumentNullException("positionCacheHelper");
			if(log == null)
				throw new ArgumentNullException("log");
			if (netOrdersAlerter == null)
			    throw new ArgumentNullException("netOrdersAlerter");
			if (positionsAndOrdersCache == null)
			    throw new ArgumentNullException("positionsAndOrdersCache");
			if (clientInformation == null)
				throw new ArgumentNullException("clientInformation");
			if(uiHelper == null)
				throw new ArgumentNullException("uiHelper");
			if(tradeSummaryBuilder == null)
				throw new ArgumentNullException("tradeSummaryBuilder");
			if(ordersFormBaseUIAdapters == null)
				throw new ArgumentNullException("ordersFormBaseUIAdapters");

			// The adapters get this form as their UI delegate before InitializeComponent creates
			// the validation providers and the timer.
			OrdersFormBaseUIAdapters = ordersFormBaseUIAdapters;
			OrdersFormBaseUIAdapters.SetUIDelegation(this);
			
			TradeMakerRelated = false;

			InitializeComponent();

			_supportedInstrumentTypes = supportedInstrumentTypes;
			OrderTradeLogic = orderTradeLogic;
			_positionCacheHelper = positionCacheHelper;
			_log = log;
			NetOrdersAlerter = netOrdersAlerter;
			_positionsAndOrdersCache = positionsAndOrdersCache;
			_uiHelper = uiHelper;
			_tradeSummaryBuilder = tradeSummaryBuilder;
			ClientInformation = clientInformation;

			// The cast requires the base Properties to be an OrderModuleProperties, which is what
			// ModuleCreateProperties returns; any other type makes the constructor throw
			// InvalidCastException.
			_moduleProperties = (OrderModuleProperties)Properties;
		}

		/// <summary>
		/// Flags that the base hooks UpdateTradeSummary, SetPanelVisibilities, UpdateItemsUI and
		/// SelectInstrument set to true when they run; nothing in this class resets them.
		/// </summary>
		public bool SenseTradeSummeryExecuted { get; set; }
	    public bool SenseSetPanelVisibilitiesExecuted { get; set; }
        public bool SenseUIUpdatedExecuted { get; set; }
        public bool SenseSelectInstrumentExecuted { get; set; }

	    /// <summary>
	    /// Latest net-orders details from NetOrdersAlerter. It stays null until the first
	    /// SomethingChanged event, and while it is null PopulateToCover passes NaN.
	    /// </summary>
	    public NetOrdersDetails NetOrders { get; protected set; }
		
		/// <summary>
		/// On first access CreateController runs and InstrumentSelected is subscribed once, so
		/// every later access returns the same controller until Dispose clears it.
		/// </summary>
		internal protected IOrdersFormBaseController Controller
		{
			get
			{
				if (_controller == null)
				{
					_controller = CreateController();
				    _controller.InstrumentSelected += OrdersControllerInstrumentSelected;
				}
				return _controller;
			}
		}
        
        /// <summary>
        /// The base throws NotSupportedException, so a derived form must return its own controller
        /// or the first Controller access fails.
        /// </summary>
        internal protected virtual IOrdersFormBaseController CreateController()
        {
            throw new NotSupportedException();
        }

		/// <summary>
		/// Empty hook reached through the controller's InstrumentSelected event; derived forms
		/// override it to react when an instrument is selected.
		/// </summary>
		internal protected virtual void OrdersControllerInstrumentSelected(object sender, EventArgs<InstrumentData> e)
		{
		}

		internal protected InstrumentTypes SupportedInstrumentTypes
		{
			get { return _supportedInstrumentTypes; }
		}

		/// <summary>
		/// Releases everything in a fixed order: alerter handlers and alerter, cache subscriptions,
		/// position adapter, UI adapters, controller, trade logic, and client information. Each
		/// reference is nulled afterwards, so a second call skips it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The handlers are removed before the alerter is disposed, so it cannot call back
				// into a form that is half torn down.
				if(NetOrdersAlerter != null)
				{
					NetOrdersAlerter.UserError -= NetOrdersAlerterUserError;
					NetOrdersAlerter.SomethingChanged -= NetOrdersAlerterSomethingChanged;
					((IDisposable)NetOrdersAlerter).Dispose();
					NetOrdersAlerter = null;
				}
                

				if (_positionsAndOrdersCache != null)
				{
					// Drops every cache callback registered with this form as owner, so pending
					// order or position list updates no longer reach it.
					_positionsAndOrdersCache.UnsubscribeAll(this);
					_positionsAndOrdersCache = null;
				}
				
				if (_positionUIAdapter != null)
				{
					_positionUIAdapter.Dispose();
					_positionUIAdapter = null;
				}
			    if (OrdersFormBaseUIAdapters != null)
			    {
			        OrdersFormBaseUIAdapters.Dispose();
			        OrdersFormBaseUIAdapters = null;
			    }

                if (_controller != null)
				{
					_controller.Dispose();
					_controller = null;
					// When a controller exists, the trade-logic reference is only cleared here, so
					// the next block does not dispose it. The trade logic is disposed there only
					// when no controller was ever created.
					OrderTradeLogic = null;
				}

				if (OrderTradeLogic != null)
				{
					OrderTradeLogic.Dispose();
					OrderTradeLogic = null;
				}
				if (ClientInformation != null)
				{
					((IDisposable)ClientInformation).Dispose();
					ClientInformation = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The order matters here. BasicInitialization imports the parameters and sets
		/// _cacheAccount, which BeginPAndOInitialization then uses to pick the account for the
		/// orders request.
		/// </summary>
		internal protected virtual void BeginInitialization()
		{
			BasicInitialization();
			BeginPAndOInitialization();
		}
        
        /// <summary>
        /// Starts the controller's own initialization and then connects its events to this form.
        /// The button events only toggle Enabled on buttons that were registered.
        /// </summary>
        internal protected virtual void InitializeControler()
        {
            Controller.BeginInitialization();
            Controller.UpdateUI += delegate { UpdateUI(); };
            Controller.UpdateTradeSummary += delegate { UpdateTradeSummary(); };
            Controller.EnableActionButton += delegate { if (_actionButton != null) _actionButton.Enabled = true; };
            Controller.DisableActionButton += delegate { if (_actionButton != null) _actionButton.Enabled = false; };
            Controller.EnableEnableActionButton += delegate { if (_enableActionButton != null) _enableActionButton.Enabled = true; };
            Controller.DisableEnableActionButton += delegate { if (_enableActionButton != null) _enableActionButton.Enabled = false; };
            Controller.Terminate += Terminate;
            // A single controller event empties both the information rows and the greeks rows.
            Controller.ClearFields += delegate { ClearInfoFields(); ClearGreeksFields();};
            Controller.PopulateInfoFields+= delegate { PopulateInfoFields();};
            Controller.Items.BidAskChanged += ItemsBidAskChanged;
            Controller.Items.ValidationResultChanged += ItemsValidationResultChanged;
            Controller.Items.TradeLogic.PropertyChanged += TradeLogicPropertyChanged;
            Controller.Items.TradeLogic.TradeStateUpdated += TradeLogicTradeStateUpdated;
            // Turns the trade feed on; TradeLogicTradeFeedUpdate fills the LastTraded, DayHighBid,
            // DayLowAsk and PercentChange rows from it.
            Controller.Items.TradeLogic.EnableTradeFeed = true;
            Controller.Items.TradeLogic.TradeFeedUpdate += TradeLogicTradeFeedUpdate;
            Controller.Items.ApproveOrders += ItemsApproveOrders;
            Controller.Items.TradeLogic.ShowPreTradeDisclaimer += ShowPreTradeDisclaimer;
        }		

		/// <summary>
		/// Imports the launch parameters, resolves the cache account, and installs the copy-trading
		/// modifiers when requested. It then hands the timer to the position cache helper and sets
		/// up validation, the action buttons, and the information and greeks rows.
		/// </summary>
		protected virtual void BasicInitialization()
		{
			ModuleProperties.ImportParameters(Parameters);

            // The cache account is resolved only when an account is given together with an order
            // id or position ids; otherwise the cache requests use the client id.
            if (Parameters.IsAccountValid)
            {
                if (Parameters.IsOrderIdValid || Parameters.IsPositionIdsValid)
                {
                    _cacheAccount = ClientInformation.GetAccount(Parameters.Account);
                }
            }

		    // In copy-trading mode the modifiers lock the primary order's type, side and duration
		    // and the secondary orders' duration. A missing instrument is reported, but
		    // initialization carries on.
		    if (ModuleProperties.CopyTradingModeRequested)
		    {
                OrdersFormBaseUIAdapters.OrderPrimaryUIAdapterModifier = new OrderPrimaryUIAdapterCopyTradingModifier();
                OrdersFormBaseUIAdapters.OrderSecondaryUIAdapterModifier = new OrderSecondaryUIAdapterCopyTradingModifier();
		        if (ModuleProperties.Instrument == Dalneza.Mits2.Communication.Clients.InstrumentData.NoInstrument)
		        {
		            ShowUnsupportedInstrumentErrorMessage(Parameters.Symbol);
		        }
		    }

			// The helper takes over the one-second timer built in InitializeComponent; its
			// StartTimer and StopTimer later drive the TimerTick refresh of the positions list.
			_positionCacheHelper.InitializeTimer(timer);

			// InitializeValidation reads Controller.Items, so the controller exists from here on
			// at the latest. UpdateActionButtons enables the buttons only in the Ready state.
			InitializeValidation();
			UpdateActionButtons();

            InitializeInfoFields();
		    InitializeGreeksFields();
		}

		/// <summary>
		/// Primary-order modifier for copy-trading mode: it returns false for order type, buy/sell
		/// and duration whatever the unmodified value, so those controls stay disabled.
		/// </summary>
		class OrderPrimaryUIAdapterCopyTradingModifier : IOpenOrderItemUIAdapterModifier
		{
			public bool GetOrderTypeEnabled(bool unmodified)
			{
				return false;
			}

			public bool GetBuySellEnabled(bool unmodified)
			{
				return false;
			}
			public bool GetDurationEnabled(bool unmodified)
			{
				return false;
			}
		}

		/// <summary>
		/// Secondary-order modifier for copy-trading mode: order type and buy/sell keep their
		/// unmodified enabled state, while duration is always disabled.
		/// </summary>
		class OrderSecondaryUIAdapterCopyTradingModifier : IOpenOrderItemUIAdapterModifier
		{
			public bool GetOrderTypeEnabled(bool unmodified)
			{
				return unmodified;
			}

			public bool GetBuySellEnabled(bool unmodified)
			{
				return unmodified;
			}
			public bool GetDurationEnabled(bool unmodified)
			{
				return false;
			}
		}

		/// <summary>
		/// Starts the positions and orders part of the initialization: asks the cache for the open
		/// orders, and PositionsAndOrdersCacheOrdersListUpdated carries on with EndPAndOInitialize
		/// once they are there.
		/// </summary>
		protected void BeginPAndOInitialization()
		{
			// After Dispose has cleared the cache there is nothing to request.
			if (_positionsAndOrdersCache == null)
				return;

			// Uses the cache account when it has a non-empty id and otherwise the connection's
			// client id; the callback runs once the list is available.
			CacheResult result = !string.IsNullOrEmpty(_cacheAccount?.AccountId)
				? _positionsAndOrdersCache.RefreshOrdersList(_cacheAccount.AccountId, PositionsAndOrdersCacheOrdersListUpdated)
				: _positionsAndOrdersCache.RefreshOrdersList(ServerConnection.ClientId, PositionsAndOrdersCacheOrdersListUpdated);
			// Only Error and NoAccess are reported here; any other result leaves the callback to
			// continue the initialization.
			if (result == CacheResult.Error || result == CacheResult.NoAccess)
			{
				ShellShowMessage(ClientStation.Strings.ErrorRetrievingPositionData, UserMessageType.Error);
				ClientStation.Log.Warn("OrderFormBase:BeginPAndOInitialization(): Unable to refresh order list. Cache result = " + result);
			}
		}

		/// <summary>
		/// Continues initialization after a cache list arrives by advancing
		/// Controller.InitializationState. After the orders list, a position id switches to waiting
		/// for positions, an order id loads that order, and no id builds a default new order. After
		/// the positions list, the position and its orders are loaded. Each successful path ends in
		/// EndInitialization and the Ready state.
		/// </summary>
		protected virtual void EndPAndOInitialize()
		{
			// A pending cancel stops all further setup, including the button and cancel updates at
			// the end.
			if (Controller.CancelInProgress)
				return;

			try
			{
				if (Controller.InitializationState == OrderFormInitializationState.WaitingForOpenOrdersList)
				{
					if (Parameters.IsPositionIdValid)
					{
						Controller.InitializationState = OrderFormInitializationState.WaitingForOpenPositionsList;
						RefreshPositionsList();
					}
					else if (Parameters.IsOrderIdValid)
					{
						// InitializeExistingOrders returns false when the order belongs to a
						// position and a positions refresh has been started. This method then runs
						// again in the WaitingForOpenPositionsList state.
						if (InitializeExistingOrders(Parameters.OrderId))
						{
							CreateRemainingOrders();
							UpdateUI();
                            Controller.EndInitialization();
                            Controller.InitializationState = OrderFormInitializationState.Ready;
						}						
					}
					else
					{
						CreateDefaultPrimaryOrder();
					}
				}
				else if (Controller.InitializationState == OrderFormInitializationState.WaitingForOpenPositionsList)
				{
					// False means the position is still missing or invalid, or a cancel is
					// pending. The state stays WaitingForOpenPositionsList so a later positions
					// update or timer tick can retry, and the buttons are not touched.
					if (!InitializePosition(_cacheAccount?.AccountId))
					    return;

					CreateRemainingOrders();
					UpdateUI();
                    Controller.EndInitialization();
                    Controller.InitializationState = OrderFormInitializationState.Ready;
				}
				else if (_errorCode != 0)
				{
					ShellShowMessage(UIHelper.GetServerErrorCodeText(_errorCode), UserMessageType.Error);
				}
			}
			catch (ClientStationException ex)
			{
				// A ClientStationException carries text meant for the user, such as an unknown
				// order id or a missing position id, so it is shown. Other non-critical exceptions
				// are only logged, and critical ones are rethrown.
				_log.Warn("OrdersFormBase.EndPAndOInitialize() - initialization failed", ex);
				ShellShowMessage(ex.Message, UserMessageType.Error);
			}
			catch (Exception ex)
			{
				if (Util.IsCriticalException(ex))
					throw;
				_log.Error("OrdersFormBase.EndPAndOInitialize() - initalization failed", ex);
			}
			// Runs whether setup succeeded or failed, so a failed load still leaves the cancel
			// button usable.
			UpdateActionButtons();

			if (_cancelButton != null)
				_cancelButton.Enabled = true;
			// BeginInvoke needs a window handle; the posted call shows any ErrorMessage launch
			// parameter after the current message has been processed.
			if (IsHandleCreated)
			    BeginInvoke(new MethodInvoker(RestoreParameterFields));
		}

	    /// <summary>
	    /// Ends the same way as the order and position paths: it builds new items, adds the missing
	    /// secondaries, refreshes the UI and marks the controller Ready.
	    /// </summary>
	    private void CreateDefaultPrimaryOrder()
	    {
	        InitializeNewOrders();
	        CreateRemainingOrders();
	        UpdateUI();
	        Controller.EndInitialization();
	        Controller.InitializationState = OrderFormInitializationState.Ready;
	    }

	    /// <summary>
	    /// Posts the shutdown through the message loop so the caller's work completes before
	    /// ShellKillMe runs; this needs a created window handle.
	    /// </summary>
	    public void RequestShutdown()
		{
			BeginInvoke(new MethodInvoker(ShellKillMe));
		}

		/// <summary>
		/// The base only records that it ran. Derived forms show or hide their panels from the
		/// seven flags, given in this order: summary, account/instrument, allocation key, order,
		/// related-order selection, if-done orders, OCO order.
		/// </summary>
		protected virtual void SetPanelVisibilities(
			bool showSummary, 
			bool showAccountInstrument, 
			bool showPanelAllocationKey, 
			bool showOrder,
			bool showRelatedOrdersSelection, 
			bool showIfDoneOrders, 
			bool showOcoOrder)
		{
		    SenseSetPanelVisibilitiesExecuted = true;
		}

		/// <summary>
		/// Each selector is changed only when it was registered.
		/// </summary>
		protected void SetAccountInstrumentEnable(bool enabledAccount, bool enabledInstrument)
		{
			if (_accountSelector != null)
				_accountSelector.Enabled = enabledAccount;
			if (_instrumentSelector != null)
				_instrumentSelector.Enabled = enabledInstrument;
		}

		/// <summary>
		/// The base throws NotSupportedException, and FindAndValidatePosition calls this, so
		/// derived forms that load positions must override it.
		/// </summary>
		internal protected virtual bool IsSupportedInstrumentType(InstrumentTypes instrumentType)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The base throws NotSupportedException; derived forms that handle allocation keys must
		/// override it.
		/// </summary>
		protected virtual void DoSelectAllocationKey(AllocationKeyInfo allocationKeyInfo)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The base only records that it ran; derived forms rebuild their summary here, for example
		/// from BuildTradeSummary.
		/// </summary>
		protected virtual void UpdateTradeSummary()
		{
		    SenseTradeSummeryExecuted = true;
		}

		/// <summary>
		/// Rebuilds the information rows from scratch. All rows are removed and SetupInfoFields
		/// adds them again inside one change batch. The preferred size is then recomputed, because
		/// the number of rows changes the panel height.
		/// </summary>
		protected virtual void InitializeInfoFields()
		{
			if (_infomationDetails == null) return;

			_infomationDetails.SuspendLayout();
			try
			{
				_infomationDetails.BeginChanges();
				_infomationDetails.RemoveAllItems();
				SetupInfoFields();
			}
			finally
			{
				_infomationDetails.EndChanges();
			}
			_infomationDetails.ResumeLayout();
			UpdatePreferredSize();
		}

		/// <summary>
		/// Can also be called on its own to add rows; the nested BeginChanges/EndChanges pair keeps
		/// it valid both inside and outside InitializeInfoFields.
		/// </summary>
		protected virtual void SetupInfoFields()
		{
			if (_infomationDetails == null) return;

			try
			{
				_infomationDetails.BeginChanges();
				DoSetupInfoFields();
			}
			finally
			{
				_infomationDetails.EndChanges();
			}
		}

        /// <summary>
        /// Performs the same rebuild as InitializeInfoFields, but for the greeks rows, whose
        /// contents come from DoSetupGreeksFields.
        /// </summary>
        protected virtual void InitializeGreeksFields()
        {
            if (_greeksDetails == null) return;

            _greeksDetails.SuspendLayout();
            try
            {
                _greeksDetails.BeginChanges();
                _greeksDetails.RemoveAllItems();
                SetupGreeksFields();
            }
            finally
            {
                _greeksDetails.EndChanges();
            }
            _greeksDetails.ResumeLayout();
            UpdatePreferredSize();
        }

        protected virtual void SetupGreeksFields()
        {
            if (_greeksDetails == null) return;

            try
            {
                _greeksDetails.BeginChanges();
                DoSetupGreeksFields();
            }
            finally
            {
                _greeksDetails.EndChanges();
            }
        }

        /// <summary>
        /// Adds the default rows in display order. CostIfFilled is visible when there are no items
        /// yet or the primary order is active, and it is a link only when the trading-conditions
        /// module exists. EstimatedNominalValue and EstimatedTotal start hidden.
        /// </summary>
        protected virtual void DoSetupInfoFields()
		{
			InstrumentData instrumentDataRef = Controller.Items?.TradeLogic.Instrument;
		    
		    // The link flag is set only when the module lookup succeeds; RowLinkClicked launches
		    // that same module when the CostIfFilled row is clicked.
		    bool isOrderFormCostCheckEnabled = ((IShell)Shell).Modules.GetModuleItem("MyAccount.Reports.TradingConditions") != null;
		    
            _infomationDetails.AddItem("CostIfFilled", ClientStation.Strings.InformationItemCostIfFilled1, instrumentDataRef, false, isOrderFormCostCheckEnabled);
			// Because && binds tighter than ||, this reads as: no items yet, or a primary order
			// that exists and is active.
			_infomationDetails.SetVisibility("CostIfFilled", Controller.Items == null || Controller
                .Items.OrderPrimary != null && Controller.Items.OrderPrimary.Active);

			// DoClearInfoFields removes this handler, so a clear followed by a setup leaves
			// exactly one subscription.
			_infomationDetails.RowLinkClicked += RowLinkClicked;

			_infomationDetails.AddItem("EstimatedNominalValue", ClientStation.Strings.InformationItemEstimatedNominalValue1, instrumentDataRef, false, false);
			_infomationDetails.SetVisibility("EstimatedNominalValue", false);
			_infomationDetails.AddItem("EstimatedTotal", ClientStation.Strings.InformationItemEstimatedTotal1, instrumentDataRef, false, false);
			_infomationDetails.SetVisibility("EstimatedTotal", false);

            DoSetupPriceInfoFields();

		    _infomationDetails.AddItem("NetPosition", ClientStation.Strings.InformationItemNetPosition, false);
			_infomationDetails.SetVisibility("NetPosition", true);			
			_infomationDetails.AddItem("NetOrders", ClientStation.Strings.InformationItemNetOrders, false);
			_infomationDetails.SetVisibility("NetOrders", true);
		}

        /// <summary>
        /// Adds the price rows; SetBidAsk and TradeLogicTradeFeedUpdate later fill them by these
        /// keys.
        /// </summary>
        protected virtual void DoSetupPriceInfoFields()
        {
            InstrumentData instrumentDataRef = Controller.Items?.TradeLogic.Instrument;

            _infomationDetails.AddItem("BidAsk", ClientStation.Strings.InformationItemBidAsk1, instrumentDataRef, true, false);
            _infomationDetails.SetVisibility("BidAsk", true);
            
            _infomationDetails.AddItem("LastTraded", ClientStation.Strings.InformationItemLastTraded, instrumentDataRef, true, false);
            _infomationDetails.SetVisibility("LastTraded", true);
            _infomationDetails.AddItem("DayHighBid", ClientStation.Strings.InformationItemDayHighBid, instrumentDataRef, true, false);
            _infomationDetails.SetVisibility("DayHighBid", true);
            _infomationDetails.AddItem("DayLowAsk", ClientStation.Strings.InformationItemDayLowAsk, instrumentDataRef, true, false);
            _infomationDetails.SetVisibility("DayLowAsk", true);            
            _infomationDetails.AddItem("PercentChange", ClientStation.Strings.InformationItemPercentChange, instrumentDataRef, true, false);
            _infomationDetails.SetVisibility("PercentChange", true);            
        }

		/// <summary>
		/// Runs DoClearInfoFields as one batch so the control updates only once.
		/// </summary>
		protected virtual void ClearInfoFields()
		{
			if (_infomationDetails == null) return;

			try
			{
				_infomationDetails.BeginChanges();
			    DoClearInfoFields();
			}
			finally
			{
				_infomationDetails.EndChanges();
			}
		}

	    /// <summary>
	    /// Clears the rows that depend on the order and unhooks the link handler. The price rows
	    /// are kept because feed events update them.
	    /// </summary>
	    protected virtual void DoClearInfoFields()
	    {
	        // Clean Up Events
	        _infomationDetails.RowLinkClicked -= RowLinkClicked;

	        // Clear Items
	        _infomationDetails.ClearItem("CostIfFilled"); 
	        _infomationDetails.ClearItem("EstimatedNominalValue");
	        _infomationDetails.ClearItem("EstimatedTotal");
	        _infomationDetails.ClearItem("NetPosition"); 
	        _infomationDetails.ClearItem("NetOrders"); 
	    }

        protected virtual void ClearGreeksFields()
        {
            if (_greeksDetails == null) return;

            try
            {
                _greeksDetails.BeginChanges();
                DoClearGreeksFields();
            }
            finally
            {
                _greeksDetails.EndChanges();
            }
        }

        /// <summary>
        /// Empty hook for derived forms that show greeks rows.
        /// </summary>
        protected virtual void DoClearGreeksFields()
        {
            
        }

        /// <summary>
        /// Empty hook for derived forms that add greeks rows; InitializeGreeksFields calls it after
        /// removing all rows.
        /// </summary>
        protected virtual void DoSetupGreeksFields()
        {

        }

		/// <summary>
		/// Skips the update when the panel is not registered or the controller has no items yet,
		/// because DoPopulateInfoFields dereferences Controller.Items.
		/// </summary>
		protected virtual void PopulateInfoFields()
		{
			if (_infomationDetails == null) return;
			if (Controller.Items == null) return;
			try
		    {
		        _infomationDetails.BeginChanges();
                DoPopulateInfoFields();
		    }
		    finally
		    {
		        _infomationDetails.EndChanges();
		    }
		}

        /// <summary>
        /// Builds net-position details only when the contract, account and net position are all
        /// known, and otherwise passes null. NetOrders is then shown with the to-cover flag.
        /// </summary>
        protected virtual void DoPopulateInfoFields()
        {
            InstrumentContract instrumentContract = Controller.Items.TradeLogic.GetInstrumentContract();
            string account = Controller.Items.TradeLogic.Account;
            NetPosition netPosition = Controller.Items.TradeLogic.NetPosition;
            NetPositionDetails details;
            if (instrumentContract != null && account != null && netPosition != null)
				details = new NetPositionDetails(instrumentContract, account, netPosition);
            else
                details = null;
            _infomationDetails.SetNetPositionText("NetPosition", details, Controller.Items.TradeLogic.IsDmaPrice);

            OrderBuySellType buySellType = OrderBuySellType.LookUp(Controller.Items.TradeLogic.BuySell, Controller.Items.TradeLogic.OpenClose); 
            // The flag is true for buy-to-open and sell-to-close and false for every other side
            // and open/close pair.
            bool isToCover = (buySellType == OrderBuySellType.BuyToOpen || buySellType == OrderBuySellType.SellToClose);
			_infomationDetails.SetNetOrdersText("NetOrders", NetOrders, isToCover);
        }

		/// <summary>
		/// Stores the panels and their flags for later reuse; UpdatePreferredSize applies them
		/// again whenever the information or greeks panels resize or collapse.
		/// </summary>
		protected void UpdatePanelUIState<T>(T[] panels, bool[] visibilities) where T : Control
		{
			_panels = panels;
			_visibilities = visibilities;
			UpdatePreferredSize();
		}

		/// <summary>
		/// Null until the first UpdatePanelUIState call, and UpdatePreferredSize does nothing while
		/// they are null.
		/// </summary>
		private Control[] _panels;
		private bool[] _visibilities;

		/// <summary>
		/// Sets each panel's Visible from its flag and sizes the form to fit the visible panels
		/// stacked: the width is the widest visible panel and the height is their sum. For example,
		/// 200x50 and 300x80 visible with 250x40 hidden gives 300x130. A panel without a matching
		/// flag counts as visible, and null panels are skipped.
		/// </summary>
		private void UpdatePreferredSize()
		{
			if (_panels == null || _visibilities == null) return;
			SuspendLayout();
			int width = 0;
			int height = 0;

			for (int i = 0; i < _panels.Length; ++i)
			{
				var panel = _panels[i];
				if (panel == null) continue;
				bool isVisible = i < _visibilities.Length ? _visibilities[i] : true;
				panel.Visible = isVisible;
				if (isVisible)
				{
					width = Math.Max(width, panel.Width);
					height += panel.Height;
				}
			}

			var size = new Size(width, height);
			MinimumSize = size;
			ModulePreferredSize = SizeMatters.FromSize(size);
			ResumeLayout(true);
		}

		/// <summary>
		/// Empty hook that runs after an existing order or position has been loaded.
		/// </summary>
		protected virtual void SetTradeMakerLink()
		{
		}

		/// <summary>
		/// None leaves every related-order radio unchecked; each other value checks exactly one
		/// radio.
		/// </summary>
		protected enum RelatedOrderSelection
		{
			None,
			NoRelatedOrders,
			LimitAndStop,
			Oco
		};

		/// <summary>
		/// Every registered radio is set, so at most one of them ends up checked.
		/// </summary>
		protected void SetRadioButtons(RelatedOrderSelection selection)
		{
			if (_radioButtonRelatedOrderNone != null)
				_radioButtonRelatedOrderNone.Checked = selection == RelatedOrderSelection.NoRelatedOrders;

			if (_radioButtonRelatedOrdersIfDone != null)
				_radioButtonRelatedOrdersIfDone.Checked = selection == RelatedOrderSelection.LimitAndStop;

			if (_radioButtonRelatedOrdersOco != null)
				_radioButtonRelatedOrdersOco.Checked = selection == RelatedOrderSelection.Oco;
		}

		protected void EnableRadioButtons(bool orderNone, bool ifDone, bool oco)
		{
			if (_radioButtonRelatedOrderNone != null)
				_radioButtonRelatedOrderNone.Enabled = orderNone;

			if (_radioButtonRelatedOrdersIfDone != null)
				_radioButtonRelatedOrdersIfDone.Enabled = ifDone;

			if (_radioButtonRelatedOrdersOco != null)
				_radioButtonRelatedOrdersOco.Enabled = oco;
		}

		/// <summary>
		/// Checked and Enabled get the same value. Changing Checked raises the CheckedChanged
		/// handlers, which copy the value into the secondary items' Active. UpdateItemsUI then
		/// recomputes the boxes from the items and may override both settings.
		/// </summary>
		protected virtual void SetCheckBoxes(bool showTakeProfit, bool showStopLoss)
		{
			// Related Profit
			if (_checkBoxTakeProfit != null)
			{
				_checkBoxTakeProfit.Checked = showTakeProfit;
				_checkBoxTakeProfit.Enabled = showTakeProfit;
			}
			if (_checkBoxStopLoss != null)
			{
				_checkBoxStopLoss.Checked = showStopLoss;
				_checkBoxStopLoss.Enabled = showStopLoss;
			}
			UpdateItemsUI();
		}

		/// <summary>
		/// An item counts only when it exists and is active.
		/// </summary>
		protected virtual void SetCheckBoxes(IOpenOrderItem takeProfitItem, IOpenOrderItem stopLossItem)
		{
			SetCheckBoxes(takeProfitItem != null && takeProfitItem.Active, stopLossItem != null && stopLossItem.Active);
		}

		/// <summary>
		/// Before the order items are loaded, clearing is skipped.
		/// </summary>
		protected virtual void ClearFields()
		{
			if (_mayPopulate)
				Controller.DoClearFields();
		}

		/// <summary>
		/// Before the order items are loaded, populating is skipped.
		/// </summary>
		protected virtual void PopulateFields()
		{
			if (_mayPopulate)
				Controller.DoPopulateFields();
		}

		/// <summary>
		/// Nothing can be dropped or pasted in copy-trading mode. Otherwise the data must hold at
		/// least one instrument of a supported type.
		/// </summary>
		protected virtual bool CanDropOrPaste(IDataObject data)
		{
			if (ModuleProperties.CopyTradingModeRequested)
				return false;
			return UIHelper.HasInstruments(data, SupportedInstrumentTypes, InstrumentOptions.Normal);
		}

		/// <summary>
		/// Only the first instrument found is selected; when the list is empty, nothing is
		/// selected.
		/// </summary>
		protected virtual void DoDropOrPaste(IDataObject data)
		{
			InstrumentDataList list;
			if (UIHelper.GetInstrumentsFromDataObject(data, SupportedInstrumentTypes, InstrumentOptions.Normal, -1, out list) && list.Count >= 1)
				SelectInstrument(list[0]);
		}

		/// <summary>
		/// Replaces the cache account first, so the request and later lookups use the given
		/// account.
		/// </summary>
		public void RefreshPositionsList(string accountId)
		{
			_cacheAccount = ClientInformation.GetAccount(accountId);			
			RefreshPositionsList();
		}
		
		/// <summary>
		/// Asks the cache for positions, and the callback handles the list. The two cached-list
		/// results pass silently; every other result shows an error and is logged.
		/// </summary>
		public void RefreshPositionsList()
		{
			if (_positionsAndOrdersCache == null)
				return;

			CacheResult result;
			if (!string.IsNullOrEmpty(_cacheAccount?.AccountId))
			{
				result = _positionsAndOrdersCache.RefreshPositionsList(_cacheAccount, PositionsAndOrdersCachePositionsListUpdated);
			}
			else
			{
				result = _positionsAndOrdersCache.RefreshPositionsList(ServerConnection.ClientId, PositionsAndOrdersCachePositionsListUpdated);
			}

			switch (result)
			{
				case CacheResult.CachedPositionsListSent:
				case CacheResult.CachedPositionsListIsBeingRefreshed:
					break;
				default:
					ShellShowMessage(ClientStation.Strings.ErrorRetrievingPositionData, UserMessageType.Error);
					ClientStation.Log.Warn("OrderFormBase:RefreshPositionsList(): Unable to refresh position list. Cache result = " + result);
					break;
			}
		}

		public override void ModuleInitializeState(IPersistedDataGetter data)
		{
		}

		public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
		{
		}

		protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
		{
			switch (e.EventType)
			{
				case ClientStationEvent.ConnectionError:
					// Loss of the connection disables the form. On recovery it is enabled again
					// unless ForceDisable or Terminate has set the flag.
					Enabled = false;
					break;
				case ClientStationEvent.ConnectionOk:
					Enabled = !_forceDisable;
					break;
				case ClientStationEvent.IsTradingEnabledChanged:
					if (Controller.Items != null) 
					{
						// The trading-enabled state is copied and the items are revalidated, so
						// the action buttons follow through ValidationResultChanged.
						Controller.Items.IsTradingEnabled = ((IShell)Shell).IsTradingEnabled;
						Controller.Items.Validate();
					}
					break;
				case ClientStationEvent.TradingSafetySettingsChanged:
					if (Controller.Items != null) 
					{
						Controller.Items.TradingSafetySettings = ((IShell)Shell).Settings.TradingSafetySettings;
					}
					break;
				case ClientStationEvent.PreTradeDisclaimerRulesChanged:
                    // A rule whose compatible instrument types share no bit with the current
                    // instrument's type is ignored. A notification without a rule, or with a
                    // matching one, makes the trade logic re-evaluate its disclaimers.
                    if (Controller.Items != null && Controller.Items.TradeLogic != null && Controller.Items.TradeLogic.Instrument != null)
                    {
                        PreTradeDisclaimerRule changedRule = e.Data as PreTradeDisclaimerRule;
                        if (changedRule != null && (changedRule.CompatibleInstruments
                            & Controller.Items.TradeLogic.Instrument.Type) == InstrumentTypes.None)
                            return;
                        Controller.Items.TradeLogic.PreTradedeDisclaimersChanged();
                    }
					break;

				case ClientStationEvent.OrdersAndPositionsEvent:
					// Execution events are ignored until Ready, because the initialization path
					// loads the positions itself.
					if (Controller.InitializationState != OrderFormInitializationState.Ready)
						break;

					// e.Data is unboxed as an int, the id of the affected position; only events
					// for this form's position trigger a refresh.
					if (Parameters.IsPositionIdValid && (int)e.Data == Parameters.PositionId)
					{
						//if we have PositionId parameter, it means the module was launched
						//for existing position. so execution events must be handled.
						RefreshPositionsList();
					}
					break;

			    case ClientStationEvent.AllocationKeysUpdatedOnServer:
			        // ClientInformation can already be null after Dispose.
			        ClientInformation?.RefreshAllocationData();
			        break;

				case ClientStationEvent.SpecialMarketsChanged:
					if (_instrumentSelector != null)
						_instrumentSelector.RefreshRecentlyTradedInstruments();
					break;

				case ClientStationEvent.PriceDistanceDataUpdated:
					if (Controller.Items != null)
						Controller.Items.Validate();
					break;

			}
		}

		/// <summary>
		/// Builds the context menu: select instrument and add to favorites first, then edit amounts
		/// and the related modules when an instrument is set, then copy and paste. It reads
		/// Controller.Items.Instrument, so the items must exist.
		/// </summary>
		protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
		{
			InstrumentData instrument = Controller.Items.Instrument;

			ToolStripMenuItem instrmMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSelectInstrument, null, ContextMenuSelectInstrument_OnClick);
			ToolStripMenuItem addToFavorites = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuAddToFavorites, null, ContextMenuAddToFavorites_OnClick);
			ToolStripMenuItem copyMenuItem = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
			ToolStripMenuItem pasteMenuItem = ContextMenuHelper.MakeModuleMenuPasteItem(ContextMenuEditPaste_OnClick);

			addToFavorites.Enabled = instrument != null;
			copyMenuItem.Enabled = instrument != null;
			// Paste needs both clipboard data this form accepts and a new order whose instrument
			// may still change.
			pasteMenuItem.Enabled = CanDropOrPaste(Clipboard.GetDataObject()) && CanSelectInstruments;
			instrmMenuItem.Visible = CanSelectInstruments && !ModuleProperties.CopyTradingModeRequested;

			menu.Items.AddRange(new ToolStripItem[] { instrmMenuItem, addToFavorites });

			if (instrument != null)
			{
                var name = string.Format(ClientStation.Strings.AmountEditAmount1, ((IShell)Shell).Instruments.GetOptionRootOrInstrument(instrument).Symbol);
				ToolStripMenuItem editAmountMenuItem = new ToolStripMenuItem_WithClickCleanup(name, null, ContextMenuEditAmounts_OnClick);
				menu.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), editAmountMenuItem });
			}

			if (instrument != null) 
			{
				// The trade maker dialog goes into the bottom section and every other module into
				// the top section.
				ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, new List<InstrumentData> { instrument },
					                                         ContextMenuModule_OnClick, ModuleItem,
					                                         o => o.ModuleName == "Trade.All.TradeMakerDialog"
						                                              ? ModulePlacementInMenu.BottomSection
						                                              : ModulePlacementInMenu.TopSection, false);
			}
			menu.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), copyMenuItem, pasteMenuItem });
		}

		protected override ModulePropertiesBase ModuleCreateProperties()
		{
			// Passes this form's supported instrument types; the constructor casts Properties back
			// to this type.
			return new OrderModuleProperties(this, SupportedInstrumentTypes);
		}

		/// <summary>
		/// Stores the controls a derived form provides and hooks their events. Any argument may be
		/// null, and each hook is made only for a registered control.
		/// </summary>
		protected void RegisterGeneralControls(
			IAccountSelector accountSelector,
			IAllocationKeySelector allocationKeySelector,
			IInstrumentSelector instrumentSelector,
			Button actionButton,
			Button enableActionButton,
			Button cancelButton,
			CollapsiblePanel infomationPanel,
			Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl infomationDetails,
			CollapsiblePanel greeksPanel,
			Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl greeksDetails,
            Label labelAmount)
		{
		    _allocationKeySelector = allocationKeySelector;
			_accountSelector = accountSelector;
			_instrumentSelector = instrumentSelector;
			_actionButton = actionButton;
		    _enableActionButton = enableActionButton;
			_cancelButton = cancelButton;
            _infomationPanel = infomationPanel;
            _infomationDetails = infomationDetails;
            _greeksPanel = greeksPanel;
			_greeksDetails = greeksDetails;
		    _labelAmount = labelAmount;

			if (_actionButton != null)
			{
				_actionButton.Click += ActionButtonClick;
				// The empty key maps validation errors that belong to no field onto the action
				// button.
				validationProvider.AddMapping(string.Empty, _actionButton, ErrorIconAlignment.MiddleLeft, 2);
			}
		    if (_enableActionButton != null)
		    {
		        _enableActionButton.Click += EnableActionButtonClick;
		    }
			if (_cancelButton != null)
			{
                _cancelButton.Click += CancelButtonClick;
				// The button stays disabled until EndPAndOInitialize finishes.
				_cancelButton.Enabled = false;
			}

			if (_labelAmount != null)
				_labelAmountDefaultText = _labelAmount.Text;

			if (_infomationDetails != null)
			{
				_infomationDetails.SizeChanged += InfomationDetailsSizeChanged;
				
				_infomationDetails.SetToolTipProvider(ModuleToolTip);
			}

			if (_infomationPanel != null)
			{
                _infomationPanel.CollapsedChanged += InfomationPanelCollapsedChanged;
				_infomationPanel.Interactive = true;
			}

		    if (_greeksDetails != null)
		    {
                _greeksDetails.SizeChanged += GreeksDetailsSizeChanged;
                _greeksDetails.SetToolTipProvider(ModuleToolTip);
            }

		    if (_greeksPanel != null)
		    {
                _greeksPanel.CollapsedChanged += GreeksPanelCollapsedChanged;
                _greeksPanel.Interactive = true;
				// The greeks panel starts collapsed, while the information panel keeps its
				// designed state.
				_greeksPanel.Collapsed = true;
            }

		    RegisterAllocationKeyValidation();
		}

		/// <summary>
		/// Errors keyed AllocationKey and PositionBuildUp from all four order validation providers
		/// are shown on the allocation key selector. The casts require the selector to be a
		/// Control.
		/// </summary>
		private void RegisterAllocationKeyValidation()
		{
			if (_allocationKeySelector != null)
			{
				validationProviderPrimary.AddMapping("AllocationKey", (Control)_allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);
				validationProviderOco.AddMapping("AllocationKey", (Control)_allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);
				validationProviderSecondaryLimitOrder.AddMapping("AllocationKey", (Control)_allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);
				validationProviderSecondaryStopOrder.AddMapping("AllocationKey", (Control)_allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);
				validationProviderPrimary.AddMapping("PositionBuildUp", (Control)_allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);
				validationProviderOco.AddMapping("PositionBuildUp", (Control)_allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);
				validationProviderSecondaryLimitOrder.AddMapping("PositionBuildUp", (Control)_allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);
				validationProviderSecondaryStopOrder.AddMapping("PositionBuildUp", (Control)_allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);
			}
		}

		/// <summary>
		/// Only the if-done and OCO panels are stored; UpdatePanelUI reads their current Visible as
		/// a starting value.
		/// </summary>
		public void RegisterPanelControls(
			Panel panelSummary, 
			Panel panelAccountInstrument,
			Panel panelAllocationKey,
			Panel panelOrder,
			Panel panelRelatedOrdersSelection,
			Panel panelIfDoneOrders,
			Panel panelOcoOrder)
		{
			_panelIfDoneOrders = panelIfDoneOrders;
			_panelOcoOrder = panelOcoOrder;
		}

		/// <summary>
		/// Stores the related-order controls and hooks their change events; the three radios share
		/// RadioRelatedOrdersCheckChanged.
		/// </summary>
		public void RegisterRelatedOrderControls(
			CheckBox checkBoxStopLoss,
			CheckBox checkBoxTakeProfit,
			CheckBox checkBoxOcoOrder,
			RadioButton radioButtonRelatedOrderNone,
			RadioButton radioButtonRelatedOrdersIfDone,
			RadioButton radioButtonRelatedOrdersOco,
			Label labelRelatedLimitOrder,
			Label labelRelatedStopOrder,
			Label labelOcoOrder,
			Label labelNoLimitOrder,
			Label labelNoStopOrder,
			Label labelNoRelatedOcoOrder,
			Label labelRelatedLimitOrderAmount,
			Label labelRelatedStopOrderAmount,
			Label labelRelatedOcoOrderAmount)
		{
			_checkBoxStopLoss = checkBoxStopLoss;
			_checkBoxTakeProfit = checkBoxTakeProfit;
			_checkBoxOcoOrder = checkBoxOcoOrder;
			_radioButtonRelatedOrderNone = radioButtonRelatedOrderNone;
			_radioButtonRelatedOrdersIfDone = radioButtonRelatedOrdersIfDone;
			_radioButtonRelatedOrdersOco = radioButtonRelatedOrdersOco;
			_labelRelatedLimitOrder = labelRelatedLimitOrder;
			_labelRelatedStopOrder = labelRelatedStopOrder;
			_labelRelatedOcoOrder = labelOcoOrder;
			_labelNoLimitOrder = labelNoLimitOrder;
			_labelNoStopOrder = labelNoStopOrder;
			_labelNoRelatedOcoOrder = labelNoRelatedOcoOrder;
			_labelRelatedLimitOrderAmount = labelRelatedLimitOrderAmount;
			_labelRelatedStopOrderAmount = labelRelatedStopOrderAmount;
			_labelRelatedOcoOrderAmount = labelRelatedOcoOrderAmount;

			if (_checkBoxStopLoss != null)
				_checkBoxStopLoss.CheckedChanged += CheckBoxStopLossCheckedChanged;
			if (_checkBoxTakeProfit != null)
				_checkBoxTakeProfit.CheckedChanged += CheckBoxTakeProfitCheckedChanged;
			if (_checkBoxOcoOrder != null)
				_checkBoxOcoOrder.CheckedChanged += CheckBoxOcoOrderCheckedChanged;
			if (_radioButtonRelatedOrderNone != null)
				_radioButtonRelatedOrderNone.CheckedChanged += RadioRelatedOrdersCheckChanged;
			if (_radioButtonRelatedOrdersIfDone != null)
				_radioButtonRelatedOrdersIfDone.CheckedChanged += RadioRelatedOrdersCheckChanged;
			if (_radioButtonRelatedOrdersOco != null)
				_radioButtonRelatedOrdersOco.CheckedChanged += RadioRelatedOrdersCheckChanged;

		}

		/// <summary>
		/// Stores the new net-orders details, then refreshes the to-cover controls and the
		/// information rows that depend on them.
		/// </summary>
		private void NetOrdersAlerterSomethingChanged(object sender, InstrumentAlerterEventArgs<NetOrdersDetails, InstrumentContract> e)
		{
			NetOrders = e.Data;
			PopulateToCover();
			PopulateInfoFields();
		}

        /// <summary>
        /// The to-cover value is the net orders' ToCover plus the overall net position, for example
        /// -3 + 5 = 2. It is NaN when either side is missing. Every registered adapter gets the
        /// same value, and Controller.Items must exist.
        /// </summary>
        private void PopulateToCover()
        {
            double toCover;
            if (NetOrders == null || NetOrders.NetOrders == null || Controller.Items.TradeLogic == null || Controller.Items.TradeLogic.NetPosition == null)
            {
                toCover = Double.NaN;
            }
            else
            {
                toCover = NetOrders.NetOrders.ToCover + Controller.Items.TradeLogic.NetPosition.Overall;
            }
            if (_positionUIAdapter != null)
            {
                _positionUIAdapter.UpdateToCoverControls(toCover);
            }
            if (OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter != null)
            {
                OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter.UpdateToCoverControls(toCover);
            }
            if (OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter != null)
            {
                OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.UpdateToCoverControls(toCover);
            }
            if (OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter != null)
            {
                OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.UpdateToCoverControls(toCover);
            }
            if (OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter != null)
            {
                OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.UpdateToCoverControls(toCover);
            }
        }

		private void NetOrdersAlerterUserError(object sender, ErrorMessageEventArgs e)
		{
			ShellShowMessage(e.Message, UserMessageType.Error);
		}

		/// <summary>
		/// All five providers get the helper's setup, but only the form-level one validates the
		/// items object directly, so Controller.Items must implement IValidator.
		/// </summary>
		private void InitializeValidation()
		{
			_uiHelper.InitializeValidationProvider(validationProvider);
			validationProvider.Validator = (IValidator)Controller.Items;
			_uiHelper.InitializeValidationProvider(validationProviderPrimary);
			_uiHelper.InitializeValidationProvider(validationProviderSecondaryLimitOrder);
			_uiHelper.InitializeValidationProvider(validationProviderSecondaryStopOrder);
			_uiHelper.InitializeValidationProvider(validationProviderOco);
		}

		/// <summary>
		/// Posted after initialization; a missing or empty ErrorMessage parameter shows nothing.
		/// </summary>
		private void RestoreParameterFields()
		{
			if ((Parameters["ErrorMessage"] != null) && (Parameters["ErrorMessage"] != ""))
			{
				ShellShowMessage(Parameters["ErrorMessage"], UserMessageType.Error);
			}
		}
		
		/// <summary>
		/// True when a primary or position exists and at least one secondary adapter holds an order
		/// already on the server, meaning its OrderId is nonzero. UpdatePanelUI then hides the
		/// related-order choices. Missing adapters count as orders that do not exist.
		/// </summary>
		protected bool OrderModeLocked
		{
			get
			{
				if (PrimaryOrPosition != null)
				{
					if ((OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter == null || OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.OpenOrderItem.OrderId == 0) &&
						 (OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter == null || OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.OpenOrderItem.OrderId == 0) &&
						 (OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter == null || OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.OpenOrderItem.OrderId == 0))
					{
						return false;
					}
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gathers the ids for the summary. The first is the position's order id, or the primary's
		/// when there is no position, followed by the existing take-profit, stop-loss and OCO ids
		/// in that order. The last found position is copied, and GetAllocationKey is passed for key
		/// lookups.
		/// </summary>
		protected string BuildTradeSummary()
		{
			int relatedPositionsOrderId = 0;
			if (Controller.Items.Position != null)
				relatedPositionsOrderId = Controller.Items.Position.OrderId;
			else if (Controller.Items.OrderPrimary != null)
				relatedPositionsOrderId = Controller.Items.OrderPrimary.OrderId;

			List<int> relatedOrdersOrderIds = new List<int>();

			if (OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter != null && OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.OpenOrderItem.OrderId > 0)
			{
				relatedOrdersOrderIds.Add(OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.OpenOrderItem.OrderId);
			}
			if (OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter != null && OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.OpenOrderItem.OrderId > 0)
			{
				relatedOrdersOrderIds.Add(OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.OpenOrderItem.OrderId);
			}
			if (OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter != null && OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.OpenOrderItem.OrderId > 0)
			{
				relatedOrdersOrderIds.Add(OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.OpenOrderItem.OrderId);
			}

			OpenPositionData opd = null;
			if (_positionInfo != null)
			{
				opd = new OpenPositionData();
				opd.Update(_positionInfo);
			}

			return _tradeSummaryBuilder.BuildTradeSummary(
			    opd, _errorCode, Controller.Items.Position != null, relatedPositionsOrderId, relatedOrdersOrderIds, GetAllocationKey);
		}

		/// <summary>
		/// The action button is preferred over the enable button. A registered account selector is
		/// focused after either, so it ends up with the focus.
		/// </summary>
		protected virtual void FocusActionButton()
		{
			// Prefer Action Button, When available!
			if (_actionButton != null && _actionButton.Enabled)
				_actionButton.Focus();
			else if (_enableActionButton != null && _enableActionButton.Enabled)
				_enableActionButton.Focus();
			
            if (_accountSelector != null)
				_accountSelector.Focus();
		}

		/// <summary>
		/// true recomputes the buttons from the items. false disables the action button and hides
		/// the enable button, as after orders have been sent.
		/// </summary>
		protected virtual void UpdateActionButtons(bool state)
		{
			if (state)
			{
				UpdateActionButtons();
				return;
			}
			if (_actionButton != null)
				_actionButton.Enabled = false;
			if (_enableActionButton != null)
			{
				_enableActionButton.Visible = false;
				_enableActionButton.Enabled = false;
			}
		}

		/// <summary>
		/// All three conditions need the Ready state and existing items, so the buttons stay off
		/// during initialization and after ProcessOrders.
		/// </summary>
		protected virtual void UpdateActionButtons()
		{
			if (_actionButton != null)
				_actionButton.Enabled = OrderFormInitializationState.Ready == Controller.InitializationState && Controller.Items != null && Controller.Items.CanExecuteOrders;

			if (_enableActionButton != null)
			{
				_enableActionButton.Visible = OrderFormInitializationState.Ready == Controller.InitializationState && Controller.Items != null && Controller.Items.EnableBeforeOrder;
				_enableActionButton.Enabled = OrderFormInitializationState.Ready == Controller.InitializationState && Controller.Items != null && Controller.Items.CanEnableExecuteOrder;
			}
		}
		
		/// <summary>
		/// The preview button's visibility follows the feature flag, and its enabled state uses the
		/// same rule as the action button.
		/// </summary>
		protected virtual void UpdatePreviewButton()
		{
			if (_allocationKeySelector != null)
			{
				bool enablePreview = ((IShell)Shell).IsFeatureEnabled(ClientStationFeature.CurrentOrderPreview);
				_allocationKeySelector.PreviewButtonVisible = enablePreview;
				if (enablePreview)
				{
					_allocationKeySelector.SetPreviewButtonEnableState(
						Controller.InitializationState == OrderFormInitializationState.Ready &&
						Controller.Items != null && Controller.Items.CanExecuteOrders);
				}
			}
		}

		/// <summary>
		/// Fills the bid/ask row and its source tooltip, then the cost row, then the estimated
		/// rows. It returns when no panel is registered or no instrument is set, and
		/// Controller.Items must exist.
		/// </summary>
		protected virtual void SetBidAsk()
		{
		    if (_infomationDetails == null || Controller.Items.TradeLogic.Instrument == null)
		    {
		        return;
		    }

			_infomationDetails.SetBidAskMarketPriceText(
                "BidAsk",
				Controller.Items.TradeLogic.Instrument,
				Controller.Items.TradeLogic.DealerBidPrice,
				PriceAid.PriceTypeToPriceValidity(Controller.Items.TradeLogic.DealerBidPriceType),
				Controller.Items.TradeLogic.DealerAskPrice,
				PriceAid.PriceTypeToPriceValidity(Controller.Items.TradeLogic.DealerAskPriceType),
				Controller.Items.TradeLogic.IsDmaPrice);
			string tooltip = UIHelper.GetSourceAttributionDescriptionTooltip(Controller.Items.TradeLogic.DisplayExchangeId).Replace(Environment.NewLine, string.Empty);
			_infomationDetails.SetToolTip("BidAsk", tooltip);

		    // create: false reads the primary without adding one.
		    IOpenOrderItem primary = Controller.Items.Get(OrderItemType.Primary, create: false);
		    if (primary != null)
		    {
		        _infomationDetails.SetCurrency("CostIfFilled", primary.Cost, 2, 2);
                _infomationDetails.SetToolTip("CostIfFilled", ClientStation.Strings.InformationItemCostIfFilledTooltip);
            }

		    SetEstimatedTotalAndNominal();
		}

		/// <summary>
		/// Both rows show the same TotalOrNominalValue. With an invalid price they show the
		/// invalid-price text instead, and with no primary they are left as they are.
		/// </summary>
		protected virtual void SetEstimatedTotalAndNominal()
		{
            IOpenOrderItem primary = Controller.Items.Get(OrderItemType.Primary, create: false);
            if (primary != null)
            {
                if (primary.PriceValidity == PriceValidity.Valid)
                {
                    _infomationDetails.SetCurrency("EstimatedNominalValue", primary.TotalOrNominalValue, 2, 2);
                    _infomationDetails.SetCurrency("EstimatedTotal", primary.TotalOrNominalValue, 2, 2);
                }
                else
                {
                    _infomationDetails.SetValue("EstimatedNominalValue", Formatting.GetInvalidPriceString(primary.PriceValidity));
                    _infomationDetails.SetValue("EstimatedTotal", Formatting.GetInvalidPriceString(primary.PriceValidity));
                }
            }
        }

		/// <summary>
		/// Applies an account to the items, the account selector, the module properties and the
		/// allocation key selector. Fields are cleared only when the items' account actually
		/// changes, and each other target is set only when it differs or is registered.
		/// </summary>
		internal protected void SetAccount(string accountId)
		{
            Account account = ClientInformation.GetAccount(accountId);
			if (Controller.Items != null)
			{
				if (Controller.Items.Account != accountId)
				{
					ClearFields();
					Controller.Items.Account = accountId;
				}
			}
			if (_accountSelector != null && _accountSelector.SelectedAccount != account)
				_accountSelector.SetSelectedAccount(account);
			if (ModuleProperties.AccountId != accountId)
				ModuleProperties.AccountId = accountId;
			
			if (_allocationKeySelector != null)
				_allocationKeySelector.Account = account;
		}

		protected void ForceDisable()
		{
			ForceDisable(false);
		}

		/// <summary>
		/// Disables the form and sets _forceDisable. With terminate, every direct child except the
		/// cancel button is disabled. The cancel button and every container above it, this form
		/// included, are then enabled again so cancel stays clickable, and the action and enable
		/// buttons are hidden.
		/// </summary>
		protected void ForceDisable(bool terminate)
		{
			_forceDisable = true;
			Enabled = false;
			if (terminate) 
			{
				foreach (Control control in Controls) 
				{
					if (control != _cancelButton)
						control.Enabled = false;
				}
				for (Control control = _cancelButton; control != null; control = control.Parent)
				{
					control.Enabled = true;
				}
				if (_actionButton != null)
					_actionButton.Visible = false;
	            if (_enableActionButton != null)
	                _enableActionButton.Visible = false;
	        }
	    }

	    /// <summary>
	    /// Performs the same steps as ForceDisable(true), with an event-handler signature so it can
	    /// be attached to Controller.Terminate; InitializePosition calls it with nulls.
	    /// </summary>
	    internal protected void Terminate(object sender, System.EventArgs e)
	    {
	        _forceDisable = true;
            Enabled = false;
            foreach (Control control in Controls)
            {
                if (control != _cancelButton)
                    control.Enabled = false;
	        }
	        for (Control control = _cancelButton; control != null; control = control.Parent)
	        {
	            control.Enabled = true;
	        }
	        if (_actionButton != null)
	            _actionButton.Visible = false;
            if (_enableActionButton != null)
                _enableActionButton.Visible = false;
        }

        /// <summary>
        /// Reverses a forced disable and does nothing otherwise, so a form disabled only by a
        /// connection loss is not enabled here.
        /// </summary>
        protected void ForceEnable()
		{
			if (!_forceDisable)
				return;
			_forceDisable = false;
			Enabled = true;
			foreach (Control control in Controls) 
			{
				if (control != _cancelButton)
					control.Enabled = true;
			}
			for (Control control = _cancelButton; control != null; control = control.Parent)
			{
				control.Enabled = true;
			}
			if (_actionButton != null)
				_actionButton.Visible = true;
		    if (_enableActionButton != null)
		        _enableActionButton.Visible = true;
        }

		/// <summary>
		/// On success the buttons are turned off and the state becomes Working. Because
		/// UpdateActionButtons requires Ready, they stay off afterwards, while a failed execution
		/// leaves everything as it was.
		/// </summary>
		protected void ProcessOrders()
		{
			bool success = Controller.Items.ExecuteOrders();
			if (success)
			{
				UpdateActionButtons(false);
			    Controller.InitializationState = OrderFormInitializationState.Working;
			}
		}

		/// <summary>
		/// Only a new order, with OrderId 0, on the position or primary adapter may change its
		/// instrument; existing orders and positions keep theirs.
		/// </summary>
		protected bool CanSelectInstruments
		{
			get { return PrimaryOrPosition != null && PrimaryOrPosition.OpenOrderItem != null && PrimaryOrPosition.OpenOrderItem.OrderId == 0; }
		}

		/// <summary>
		/// A null instrument passes this check, but SelectInstrument returns before it gets here
		/// with null.
		/// </summary>
		protected virtual bool CanSelectInstrument(InstrumentData instrument)
		{
			if (!CanSelectInstruments)
				return false;
			if (instrument == null)
				return true;
			return instrument.IsTradableAs(SupportedInstrumentTypes);
		}

		/// <summary>
		/// Clears the fields first, even when the instrument is then rejected. A tradable
		/// instrument goes to the controller and the module properties, the order to leave out of
		/// the net orders is chosen, and a new primary order may switch to if-done OCO mode. An
		/// ArgumentException shows the unsupported-instrument message.
		/// </summary>
		internal protected void SelectInstrument(InstrumentData instrument)
		{
			ClearFields();
		    SenseSelectInstrumentExecuted = true;
            if (instrument == null)
                return;
			if (!CanSelectInstrument(instrument))
				return;

			try
			{
				InstrumentData instrumentToSelect = GetInstrumentToSelect(instrument);

				if (instrumentToSelect.IsTradable)
				{
					Controller.SelectInstrument(instrumentToSelect);
					ModuleProperties.Instrument = instrumentToSelect;

					// The net orders leave out the edited order itself. That is the primary's own
					// id, or for a position its first related id and then its second, whichever is
					// set to neither -1 nor 0. -1 leaves nothing out.
					if (PrimaryOrPosition != null && PrimaryOrPosition.OpenOrderItem != null)
					{
						if (PrimaryOrPosition.OpenOrderItem.IsPrimaryOrder)
							NetOrdersAlerter.ExcludeOrderId = PrimaryOrPosition.OpenOrderItem.OrderId;
						else if (PrimaryOrPosition.OpenOrderItem.IsPosition == true && PrimaryOrPosition.OpenOrderItem.RelatedOrderId != -1 && PrimaryOrPosition.OpenOrderItem.RelatedOrderId != 0)
							NetOrdersAlerter.ExcludeOrderId = PrimaryOrPosition.OpenOrderItem.RelatedOrderId;
						else if (PrimaryOrPosition.OpenOrderItem.IsPosition == true && PrimaryOrPosition.OpenOrderItem.SecondRelatedOrderId != -1 && PrimaryOrPosition.OpenOrderItem.SecondRelatedOrderId != 0)
							NetOrdersAlerter.ExcludeOrderId = PrimaryOrPosition.OpenOrderItem.SecondRelatedOrderId;
						else
							NetOrdersAlerter.ExcludeOrderId = -1;
					}

					// Applies only to a new order in primary mode. When the price distance data
					// asks for prefilled related orders and the instrument allows if-done OCO
					// relations, both the items and the module properties switch to IfDoneOco.
					if (ModuleProperties.OrderId == 0 && Controller.Items.Instrument != null && ModuleProperties.OrderMode == OrderTradeLogicMode.Primary)
					{
						PriceDistanceData pdd = ((IShell)Shell).Instruments.GetPriceDistanceData(Controller.Items.Instrument);
						bool prefillRealtedOrders = pdd != null && pdd.PrefillRelatedOrdersForOrders && Controller.Items.Instrument.GetOrderRelationTypes(Controller.Items.TradeSubType).HasFlag(OrderRelationTypes.CreateIfDoneOco1TradingBot);
						Controller.Items.Mode = ModuleProperties.OrderMode = prefillRealtedOrders
						                                                     	? OrderTradeLogicMode.IfDoneOco
						                                                     	: OrderTradeLogicMode.Primary;
					}
					ShellHideMessage();
				}
				// Fields are repopulated even when the instrument turned out not to be tradable.
				PopulateFields();
				UpdateActionButtons();
			}
			catch (ArgumentException)
			{
				ShowUnsupportedInstrumentErrorMessage(instrument);
			}
		}

		/// <summary>
		/// An instrument whose type has any bit outside the supported set is replaced by the best
		/// supported match for its symbol. For example, type A|B against supported A gives A, which
		/// differs from A|B, so the lookup runs.
		/// </summary>
		private InstrumentData GetInstrumentToSelect(InstrumentData instrument)
		{
			InstrumentData instrumentToSelect = instrument;
			if ((instrumentToSelect.Type & SupportedInstrumentTypes) != instrumentToSelect.Type)
				instrumentToSelect = ((IShell)Shell).Instruments.GetInstrument(instrumentToSelect.Symbol, SupportedInstrumentTypes); // get best match
			return instrumentToSelect;
		}

		/// <summary>
		/// Items created here are marked as priced by the user; Add may return null.
		/// </summary>
		protected virtual IOpenOrderItem CreateOrderItem(OrderItemType itemType)
		{
			IOpenOrderItem orderItem = Controller.Items.Add(itemType);
			if (orderItem != null)
			{
				orderItem.IsPriceSetByUser = true;
			}
			return orderItem;
		}

		/// <summary>
		/// Returns null for an id of 0 or less, or for one the cache does not know. Otherwise it
		/// adds the server order to the items and marks its price as set by the user.
		/// </summary>
		protected virtual IOpenOrderItem CreateOrderItem(Int32 orderid)
		{
			IOpenOrderItem orderItem = null;
			if (orderid > 0)
			{
				OrderInfo orderInfo = GetOrderInfo(orderid);
				if (orderInfo != null)
				{
					orderItem = Controller.Items.Add(orderInfo);					
				}
			}
			if (orderItem != null)
			{
				orderItem.IsPriceSetByUser = true;
			}
			return orderItem;
		}

		/// <summary>
		/// Looks up the position for the cache account or the client id, records its related order
		/// ids, and tells the position cache helper whether it was found. Messages are checked in
		/// this order: server error, unknown position, unsupported instrument type, closed position
		/// without related orders. A closed position that still has a related order stays valid.
		/// </summary>
		protected virtual bool FindAndValidatePosition(int positionId, out string message)
		{
			message = string.Empty;

            if (!string.IsNullOrEmpty(_cacheAccount?.AccountId))
			{
			    _positionInfo = _positionsAndOrdersCache.GetPositionInfo(positionId, _cacheAccount?.AccountId, out _errorCode); 
			}
			else
			{
				_positionInfo = _positionsAndOrdersCache.GetPositionInfo(positionId, ServerConnection.ClientId, out _errorCode);
			}

			if (_positionInfo != null)
			{
				ModuleProperties.RelatedOrderId = _positionInfo.RelatedOrderId;
				ModuleProperties.RelatedSecondOrderId = _positionInfo.SecondRelatedOrderId;
			}

			// The helper only learns whether a position was found; the type and closed checks
			// below do not change it.
			bool valid = _positionCacheHelper.IsValid = (_positionInfo != null);

			if (_errorCode != 0)
			{
				message = UIHelper.GetServerErrorCodeText(_errorCode);
			}
			else if (!valid)
			{
				message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownPosition1, positionId);
			}
			else if (!IsSupportedInstrumentType(_positionInfo.Instrument.Type))
			{
				message = ClientStation.Strings.ErrorUnsupportedInstrumentType;
				valid = false;
			}
            else if (!_positionInfo.IsOpen && ModuleProperties.RelatedOrderId == 0 && ModuleProperties.RelatedSecondOrderId == 0)
			{
				message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorPositionClosed1, positionId);
				valid = false;
			}
			return valid;
		}

	    /// <summary>
	    /// An id of 0 or less gives null. With returnInactive, an id the client information does
	    /// not know yields an inactive placeholder instead of null.
	    /// </summary>
	    protected Dalneza.Mits2.Communication.Clients.AllocationKeyInfo GetAllocationKey(int allocationKeyId, bool returnInactive)
		{
			if (allocationKeyId <= 0 || ClientInformation == null)
				return null;

			AllocationKeyInfo akInfo = ClientInformation.GetAllocationKey(allocationKeyId);

			if (returnInactive && akInfo == null)
			{
				return AllocationKeyInfo.CreateInactive(allocationKeyId);
			}
			return akInfo;
		}

		/// <summary>
		/// Returns null after Dispose; otherwise the cache answers for the cache account, whose id
		/// may be null.
		/// </summary>
		protected OrderInfo GetOrderInfo(int orderId)
		{
			if (_positionsAndOrdersCache == null)
				return null;
            return _positionsAndOrdersCache.GetOrderInfo(orderId, _cacheAccount?.AccountId);
        }

		/// <summary>
		/// Resolves the instrument, then sets the allocation key (or an inactive placeholder) and
		/// the build-up flag before selecting it. A non-tradable or invalid instrument, or an
		/// ArgumentException, shows the unsupported message and disables the form without
		/// terminating it.
		/// </summary>
		protected virtual bool TryInitItems(Instrument instrument, int allocationKeyId, bool positionBuildUp)
		{
			try
			{
				FocusActionButton();
                InstrumentData instr = ((IShell)Shell).Instruments.GetInstrument(instrument.Symbol, instrument.Type);
				AllocationKeyInfo ak = GetAllocationKey(allocationKeyId, true);
				Controller.Items.AllocationKey = ak;
				Controller.Items.PositionBuildUp = positionBuildUp;
				if (instr.IsTradable && instr.IsValid)
				{
					Controller.SelectInstrument(instr);
					ModuleProperties.Instrument = instr;
					return true;
				}
			}
			catch(ArgumentException e)
			{
				_log.Warn("OrdersFormBase.TryInitItems() - failed", e);
			}
			ShowUnsupportedInstrumentErrorMessage(instrument);
			ForceDisable();
			return false;
		}

		private void ShowUnsupportedInstrumentErrorMessage(Instrument instrument)
		{
			ShowUnsupportedInstrumentErrorMessage(instrument.Symbol);
		}

		private void ShowUnsupportedInstrumentErrorMessage(string symbol)
		{
			string text = string.Format(ClientStation.Strings.ErrorUnsupportedInstrument1, symbol);
			ShellShowMessage(text, UserMessageType.Error);
		}

		/// <summary>
		/// Adds any missing secondary items once a primary or position exists; the OCO item is
		/// added only when no position is loaded.
		/// </summary>
		private void CreateRemainingOrders()
		{
			if (PrimaryOrPosition != null)
			{
				if (Controller.Items.OrderSecondaryOco == null && Controller.Items.Position == null)
				{
					Controller.Items.Add(OrderItemType.SecondaryOco);
				}
				if (Controller.Items.OrderSecondaryStopLoss == null)
				{
					Controller.Items.Add(OrderItemType.SecondaryStopLoss);
				}
				if (Controller.Items.OrderSecondaryTakeProfit == null)
				{
					Controller.Items.Add(OrderItemType.SecondaryTakeProfit);
				}
			}
		}

		/// <summary>
		/// Builds a new order from the module properties: primary and secondary items, account,
		/// instrument, mode and amount, then the prefilled values for the mode's secondary orders.
		/// _mayPopulate is set before SelectInstrument so that its clear and populate calls take
		/// effect.
		/// </summary>
		internal protected virtual void InitializeNewOrders()
		{
			if (Controller.CancelInProgress)
				return;
				  
			IOpenOrderItem primary = Controller.Items.Add(OrderItemType.Primary);
			// The primary starts with an automatic price; values from the module properties can
			// later mark it as set by the user.
			primary.IsPriceSetByUser = false;
			CreateRemainingOrders();

			SetAccount(ModuleProperties.AccountId);
			Controller.Items.Instrument = null;
			_mayPopulate = true;
			SelectInstrument(ModuleProperties.Instrument);

			Controller.Items.Mode = ModuleProperties.OrderMode;			
			// The amount is applied only when it is positive and its input format is known.
			if (ModuleProperties.OrderPrimary.AmountValue > 0 && ModuleProperties.OrderPrimary.AmountValueFormat != AmountInputFormat.NotSet)
				Controller.Items.SetAmount(ModuleProperties.OrderPrimary.AmountValue, ModuleProperties.OrderPrimary.AmountValueFormat);

			PopulateOrderPrimaryFromModuleProperties(Controller.Items.OrderPrimary);

			switch (Controller.Items.Mode)
			{
				case OrderTradeLogicMode.IfDoneOco:
					PopulateOrderTakeProfitFromModuleProperties(Controller.Items.OrderSecondaryTakeProfit);
					PopulateOrderStopLossFromModuleProperties(Controller.Items.OrderSecondaryStopLoss);
					break;
				case OrderTradeLogicMode.Oco:
					PopulateOrderSecondaryOcoFromModuleProperties(Controller.Items.OrderSecondaryOco);
					break;
			}
			
			// From here on the secondary items' Active handlers and SetupItemMode respond.
			_ordersLoaded = true;
			// The account stays selectable, and the instrument too unless copy-trading mode is
			// requested.
			SetAccountInstrumentEnable(true, !ModuleProperties.CopyTradingModeRequested);
			FocusActionButton();
		}

		/// <summary>
		/// Only new orders, with OrderId 0, are prefilled. Each value is copied only when set:
		/// NotSet enums, a None or null duration, and NaN or auto-suggest prices keep the item's
		/// default. The stop-limit price needs a StopLimitOrder, and the trailing values need a
		/// trailing stop type.
		/// </summary>
		protected virtual void PopulateOrderPrimaryFromModuleProperties(IOpenOrderItem item)
		{
			if (item.OrderId != 0)
				return;

			if (ModuleProperties.OrderPrimary.BuySell != BuySellType.NotSet)
				item.BuySell = ModuleProperties.OrderPrimary.BuySell;
			if (ModuleProperties.OrderPrimary.OpenClose != OpenCloseType.NotSet)
				item.OpenClose = ModuleProperties.OrderPrimary.OpenClose;

			if (ModuleProperties.OrderPrimary.OrderType != OrderType.NotSet)
				item.SetOrderType(ModuleProperties.OrderPrimary.OrderType, true);
			if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(ModuleProperties.OrderPrimary.Price))
			{
				item.IsPriceSetByUser = true;
				item.Price = ModuleProperties.OrderPrimary.Price;
			}
			if (ModuleProperties.OrderPrimary.OrderDuration != null && ModuleProperties.OrderPrimary.OrderDuration != OrderDuration.None)
				item.OrderDuration = ModuleProperties.OrderPrimary.OrderDuration;
			if (item.OrderType == OrderType.StopLimitOrder && !PriceHelper.IsNaNOrAutoSuggestPriceValue(ModuleProperties.OrderPrimary.StopLimitPrice))
				item.PriceLevel2 = ModuleProperties.OrderPrimary.StopLimitPrice;
			if (item.OrderType.HasFlag(OrderType.IsTrailingStopOrderType))
			{
				if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(ModuleProperties.OrderPrimary.TrailingStopPriceChangeThreshold))
					item.TrailingStopPriceChangeThreshold = ModuleProperties.OrderPrimary.TrailingStopPriceChangeThreshold;
				if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(ModuleProperties.OrderPrimary.TrailingStopPriceDistance))
					item.TrailingStopPriceDistance = ModuleProperties.OrderPrimary.TrailingStopPriceDistance;
			}
		}

		/// <summary>
		/// A new take-profit is activated only when requested and when the item supports at least
		/// one order type. A price is copied only for a new, active item.
		/// </summary>
		protected virtual void PopulateOrderTakeProfitFromModuleProperties(IOpenOrderItem item)
		{
			if (item.OrderId == 0 && ModuleProperties.OrderRelatedLimit.Active)
			{
				item.Active = item.SupportedOrderTypes != null && item.SupportedOrderTypes.Length > 0;
			}
			if (item.OrderId == 0 && item.Active && !PriceHelper.IsNaNOrAutoSuggestPriceValue(ModuleProperties.OrderRelatedLimit.Price))
			{
				item.IsPriceSetByUser = true;
				item.Price = ModuleProperties.OrderRelatedLimit.Price;
			}
		}

		/// <summary>
		/// A new stop-loss is activated the same way as the take-profit. Its type comes from the
		/// module properties, or else from the instrument's default stop type for the item's side.
		/// The stop-limit and trailing values are copied without a NaN check.
		/// </summary>
		protected virtual void PopulateOrderStopLossFromModuleProperties(IOpenOrderItem item)
		{
			if (item.OrderId == 0 && ModuleProperties.OrderRelatedStop.Active)
			{
				item.Active = item.SupportedOrderTypes != null && item.SupportedOrderTypes.Length > 0;
			}

			if (item.OrderId == 0 && item.Active)
			{
				if (ModuleProperties.OrderRelatedStop.OrderType != OrderType.NotSet)
					item.SetOrderType(ModuleProperties.OrderRelatedStop.OrderType, true);
				else
					item.SetOrderType(((IShell)Shell).Instruments.GetPriceDistanceData(item.Parent.Instrument).DefaultStopType(item.BuySell), false);


				if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(ModuleProperties.OrderRelatedStop.Price))
				{
					item.IsPriceSetByUser = true;
					item.Price = ModuleProperties.OrderRelatedStop.Price;
				}
				item.PriceLevel2 = ModuleProperties.OrderRelatedStop.StopLimitPrice;
				item.TrailingStopPriceChangeThreshold = ModuleProperties.OrderRelatedStop.TrailingStopPriceChangeThreshold;
				item.TrailingStopPriceDistance = ModuleProperties.OrderRelatedStop.TrailingStopPriceDistance;
			}
		}

		/// <summary>
		/// The OCO item follows the related-limit settings when they are active, and the
		/// related-stop settings otherwise; existing orders are left alone.
		/// </summary>
		protected virtual void PopulateOrderSecondaryOcoFromModuleProperties(IOpenOrderItem item)
		{
			if (item.OrderId != 0)
				return;

			if (ModuleProperties.OrderRelatedLimit.Active)
			{
				PopulateOrderTakeProfitFromModuleProperties(item);
			}
			else if (ModuleProperties.OrderRelatedStop.Active)
			{
				PopulateOrderStopLossFromModuleProperties(item);
			}
		}

		/// <summary>
		/// Loads a position by finding its id, from the order if needed, and validating it. It then
		/// sorts the related orders, builds the position, take-profit and stop-loss items, and
		/// applies prefilled prices. It returns false when a cancel is pending, when the order has
		/// no related position (after terminating), or when validation fails, and true otherwise,
		/// even if TryInitItems failed.
		/// </summary>
		protected virtual bool InitializePosition(string accountId)
		{
			if (Controller.CancelInProgress)
				return false;

			// With only an order id, the related position's id is looked up and written into the
			// parameters, so later retries go straight to the position.
			if (!Parameters.IsPositionIdValid && Parameters.IsOrderIdValid)
			{
				PositionInfo pi;

                if (!string.IsNullOrEmpty(accountId))
				{
					pi = _positionsAndOrdersCache.GetRelatedPositionInfo(Parameters.OrderId, accountId, out _errorCode);
				}
				else
				{
					pi = _positionsAndOrdersCache.GetRelatedPositionInfo(Parameters.OrderId, ServerConnection.ClientId, out _errorCode);
				}

				if (pi != null)
				{
					Parameters.PositionId = pi.PositionId;
				}
				else
				{
					Terminate(null, null);
					return false;
				}
			}

			if (!Parameters.IsPositionIdValid)
			{
				// EndPAndOInitialize catches this and shows its message.
				throw new ClientStationException(ClientStation.Strings.ErrorNoPositionSpecified);
			}

		    // Reads the selected account when a selector is registered; the value reaches
		    // SetPanelVisibilities only when the position has an open market order.
		    bool isPreAllocationAccount = _accountSelector != null ? _accountSelector.SelectedAccount.IsPreAllocationAccount : false;

			// Find and validate the position
			string errorMessage;
			if (!FindAndValidatePosition(Parameters.PositionId, out errorMessage))
			{
				// A position the cache is still waiting for, with no server error, is retried by
				// the timer. Any other failure stops the timer and shows the message, and in both
				// cases the form stays disabled.
				if (_positionCacheHelper.State == PositionCacheState.WaitingForPosition && _errorCode == 0)
				{
					_positionCacheHelper.StartTimer();
				}
				else
				{
					_positionCacheHelper.StopTimer();
					ShellShowMessage(errorMessage, UserMessageType.Error);
				}
				UpdateTradeSummary();
				ForceDisable();
				return false;
			}
			_positionCacheHelper.StopTimer();

			ShellHideMessage();
			ForceEnable();

			// Find the orders for this position
			OrderInfo stopLossOrder = null;
			OrderInfo takeProfitOrder = null;
			OrderInfo openOrder = null;

			// Related orders are sorted by type: a market order becomes the open order, stop
			// orders become the stop loss, and all others become the take profit. With several
			// orders of one kind, the last one listed is kept.
			OrderInfoList relatedOrders = _positionsAndOrdersCache.GetRelatedOrderInfoList(_positionInfo.PositionId, _positionInfo.Account);
			if (relatedOrders != null)
			{
				foreach (OrderInfo order in relatedOrders)
				{
					OrderType type = order.OrderType;
					if (type.IsMarketOrder())
					{
						openOrder = order;
					}
					else if (!type.IsStopOrder())
					{
						takeProfitOrder = order;
					}
					else
					{
						stopLossOrder = order;
					}
				}
			}

			// The account is set first so the items and selectors match the position's account.
			// The items are then tied to the position before its item is created.
			SetAccount(_positionInfo.Account);
			Controller.Items.RelatedPosition = _positionInfo;
			IOpenOrderItem position = Controller.Items.CreateOpenOrderItem();
			position.IsPriceSetByUser = false;
			position.RelatedPositionId = _positionInfo.PositionId;
			position.IsPosition = true;
			position.TradeMakerId = _positionInfo.TradeMakerId;

			if (TryInitItems(_positionInfo.Instrument, _positionInfo.AllocationKeyId, _positionInfo.PositionBuildUp))
			{
				position.BuySell = _positionInfo.BuySell;
				position.OpenClose = _positionInfo.OpenCloseType;

				position.SetAmount(_positionInfo.Amount, AmountInputFormat.Units);

				// Position open price
				position.Price = _positionInfo.OpenPrice;
				// The position id is stored as the item's OrderId, so once it becomes
				// Items.Position its adapter counts as an existing order and the instrument is
				// fixed.
				position.OrderId = _positionInfo.PositionId;
				position.OrderType = OrderType.NotSet;
				position.RelatedOrderId = _positionInfo.RelatedOrderId;
				position.SecondRelatedOrderId = _positionInfo.SecondRelatedOrderId;

				// The instrument is reselected only while the primary or position adapter still
				// allows changes.
				if (CanSelectInstrument(Controller.Items.Instrument))
				{
					SelectInstrument(Controller.Items.Instrument);
				}

				if (_positionInfo.OpenPrice == 0) // Positions opened at a price of 0 get the smallest tick instead
				{
					position.Price = Controller.Items.Instrument.GetTickSize(0, TickSizeType.Price);
				}
				
				Controller.Items.Position = position;
				// Close-position mode keeps a primary order for closing; otherwise only the take
				// profit and stop loss are edited.
				Controller.Items.Mode = Controller.Items.IsClosePositionMode ? OrderTradeLogicMode.Primary : OrderTradeLogicMode.StopLossTakeProfitOnly;

				// Open order
				if (openOrder != null)
				{
					IOpenOrderItem item = Controller.Items.Create(openOrder);
					Controller.Items.Add(item, OrderItemType.Primary);
					item.Active = true;

					// An open market order becomes the active primary, and the summary, order and
					// allocation-key panels are shown.
					SetPanelVisibilities(true, false, isPreAllocationAccount, true, false, false, false);
				}

				// Stop Loss
				IOpenOrderItem stopLossItem;
				if (stopLossOrder != null)
				{
					// Loading an existing stop loss or take profit marks the items as editing the
					// position's related orders.
					Controller.Items.IsEditingPositionRelatedOrders = true;
					stopLossItem = Controller.Items.Create(stopLossOrder);
					Controller.Items.Add(stopLossItem, OrderItemType.SecondaryStopLoss);
				}
				else
				{
					stopLossItem = Controller.Items.Add(OrderItemType.SecondaryStopLoss);
					stopLossItem.Price = -double.Epsilon;
					stopLossItem.PriceLevel2 = -double.Epsilon;
                    stopLossItem.RelatedPositionId = _positionInfo.PositionId;
                    // With no type set, the default takes the last supported type from this list:
                    // Limit, MarketIfTouched, the stop type matching the position side,
                    // StopLossLimitComposite. For example, a sell position where MarketIfTouched
                    // and StopSell are supported but the composite type is not gets StopSell.
                    if (stopLossItem.OrderType == OrderType.NotSet)
					{
						OrderType type = OrderType.Limit;
						if (Controller.Items.TradeLogic.IsSupportedOrderType(OrderType.MarketIfTouched))
							type = OrderType.MarketIfTouched;
						if (BuySellType.Sell == position.BuySell && Controller.Items.TradeLogic.IsSupportedOrderType(OrderType.StopSell))
							type = OrderType.StopSell;
						if (BuySellType.Buy == position.BuySell && Controller.Items.TradeLogic.IsSupportedOrderType(OrderType.StopBuy))
							type = OrderType.StopBuy;
						if (Controller.Items.TradeLogic.IsSupportedOrderType(OrderType.StopLossLimitComposite))
							type = OrderType.StopLossLimitComposite;
						stopLossItem.OrderType = type;
					}
				}

				// Take Profit
				IOpenOrderItem takeProfitItem;
				if (takeProfitOrder != null)
				{
					Controller.Items.IsEditingPositionRelatedOrders = true;
					takeProfitItem = Controller.Items.Create(takeProfitOrder);
					Controller.Items.Add(takeProfitItem, OrderItemType.SecondaryTakeProfit);
				}
				else
				{
					takeProfitItem = Controller.Items.Add(OrderItemType.SecondaryTakeProfit);
					takeProfitItem.Price = -double.Epsilon;
                    takeProfitItem.RelatedPositionId = _positionInfo.PositionId;
                }

				// With the position set, no OCO item is added here.
				CreateRemainingOrders();
				PopulateOrderTakeProfitFromModuleProperties(takeProfitItem);
				PopulateOrderStopLossFromModuleProperties(stopLossItem);

				if (takeProfitItem.Active && !stopLossItem.Active)
				{
					if (!string.IsNullOrEmpty(Parameters[OrderPriceParameter]) && !PriceHelper.IsNaNOrAutoSuggestPriceValue(Convert.ToDouble(Parameters[OrderPriceParameter])))
					{
						takeProfitItem.IsPriceSetByUser = true;
						takeProfitItem.Price = Convert.ToDouble(Parameters[OrderPriceParameter]);
					}
					else if (Parameters.IsOrderPriceValid && !PriceHelper.IsNaNOrAutoSuggestPriceValue(Parameters.OrderPrice))
					{
						takeProfitItem.IsPriceSetByUser = true;
						takeProfitItem.Price = Parameters.OrderPrice;
					}
				}
				if (stopLossItem.Active && !takeProfitItem.Active)
				{
					if (!string.IsNullOrEmpty(Parameters[OrderPriceParameter]) && !PriceHelper.IsNaNOrAutoSuggestPriceValue(Convert.ToDouble(Parameters[OrderPriceParameter])))
					{
						stopLossItem.IsPriceSetByUser = true;
						stopLossItem.Price = Convert.ToDouble(Parameters[OrderPriceParameter]);
					}
					else if (Parameters.IsOrderPriceValid && !PriceHelper.IsNaNOrAutoSuggestPriceValue(Parameters.OrderPrice))
					{
						stopLossItem.IsPriceSetByUser = true;
						stopLossItem.Price = Parameters.OrderPrice;
					}
				}

				// The checkboxes follow the items' Active states; their change handlers write the
				// same values back and run UpdateItemsUI.
				SetCheckBoxes(takeProfitItem, stopLossItem);
				_mayPopulate = true;
				PopulateFields();
				// Fresh prices are requested only for prices the user did not set.
				Controller.Items.RequestPriceUpdate(AutoSuggestOrderPrices.NotPricesSetByUser, false);
				UpdateTradeSummary();

				// A trade maker position gets a warning, and TradeMakerRelated is set when that
				// feature is enabled.
				if (_positionInfo.TradeMakerId != 0)
				{
					if (((IShell)Shell).IsFeatureEnabled(ClientStationFeature.OptionTradeMaker))
						TradeMakerRelated = true;

					ShellShowMessage(ClientStation.Strings.TradeMakerOrderModifyWarning, UserMessageType.Warning);
				}

				// The position item is activated only after its related items and prices are in
				// place.
				position.Active = true;
			}
			// Set even when TryInitItems failed, so the item handlers and mode switching are live
			// from here on. The selectors are locked because the position fixes the account and
			// instrument.
			_ordersLoaded = true;
			SetTradeMakerLink();
			SetAccountInstrumentEnable(false, false);
            FocusActionButton();
            
            return true;
		}

	    /// <summary>
	    /// Loads an existing order with its related orders; a zero or unknown id throws
	    /// ClientStationException. An order tied to a position redirects the parameters to that
	    /// position, requests the positions list and returns false. Otherwise it returns true, even
	    /// when TryInitItems failed.
	    /// </summary>
	    protected virtual bool InitializeExistingOrders(int orderId)
		{
			if (Controller.CancelInProgress)
				return false;

			if (orderId == 0)
				throw new ClientStationException(Strings.OrderIdZeroNotValid);

			// Find the order
			OrderInfo orderInfo = GetOrderInfo(orderId);
			if (orderInfo == null)
				throw new ClientStationException(string.Format(Strings.OrderIdNotFound1, orderId));

			ShellHideMessage();
			if (orderInfo.TradeMakerId != 0)
			{
                if (((IShell)Shell).IsFeatureEnabled(ClientStationFeature.OptionTradeMaker))
					TradeMakerRelated = true;

				ShellShowMessage(ClientStation.Strings.TradeMakerOrderModifyWarning, UserMessageType.Warning);
			}
			int relatedOrderId = orderInfo.RelatedOrderId;
			int relatedSecondOrderId = orderInfo.RelatedSecondOrderId;
			int relatedPositionId = orderInfo.RelatedPositionId;
			string account = orderInfo.Account;

			// The parameters are rewritten to describe the position instead of the order, and the
			// module properties are reset and imported again from them. The state moves to
			// WaitingForOpenPositionsList, so the positions callback loads the position through
			// InitializePosition.
			if (relatedPositionId != 0)
			{
				Parameters.PositionId = relatedPositionId;
				Parameters.Account = account;
				Parameters.AllocationParameters.AllocationKeyId = orderInfo.AllocationKeyId;
				Parameters.OrderId = 0;

				// Reset Settings
                ModuleProperties.ResetParameters();
                ModuleProperties.ImportParameters(Parameters);
                
				Controller.InitializationState = OrderFormInitializationState.WaitingForOpenPositionsList;
			    RefreshPositionsList(account);
				return false; // Don't continue - not ready, will get called again!
			}

			// The related ids are recorded only when the module properties name an order.
			if (ModuleProperties.OrderId != 0)
			{
				ModuleProperties.RelatedOrderId = relatedOrderId;
				ModuleProperties.RelatedSecondOrderId = relatedSecondOrderId;
			}

			// The loaded order is added to the items before the account and instrument are set.
			IOpenOrderItem order = CreateOrderItem(orderId);
			// The account dropdown list should already be initilaized, we only need to select the correct item in it.
			SetAccount(account);

			Instrument instr = orderInfo.Instrument;

			// The relation of the loaded order decides which related orders are fetched. IfDone
			// and IfDoneOco (an if-done master, as the trade logic places one) load both related
			// ids, Done and Related load only the second, and Oco loads only the first. With no
			// relation, the requested module mode is kept.
			if (TryInitItems(instr, orderInfo.AllocationKeyId, orderInfo.PositionBuildUp))
			{
				order.IsPriceSetByUser = true;
			    OpenOrderRelation openOrderRelation = orderInfo.OrderRelation;
			    switch (openOrderRelation)
			    {
			        case OpenOrderRelation.None:
						if (ModuleProperties.OrderMode == OrderTradeLogicMode.Oco)
						{
							Controller.Items.Mode = OrderTradeLogicMode.Oco;
						}
						else if (ModuleProperties.OrderMode == OrderTradeLogicMode.IfDoneOco)
						{
							Controller.Items.Mode = OrderTradeLogicMode.IfDoneOco;
						}
						else
						{
							Controller.Items.Mode = OrderTradeLogicMode.Primary;
						}
			            break;
			        case OpenOrderRelation.IfDoneOco:
			        case OpenOrderRelation.IfDone:
			            Controller.Items.Mode = OrderTradeLogicMode.IfDoneOco;
			            if (relatedSecondOrderId != 0)
			            {
			                CreateOrderItem(relatedSecondOrderId);
			            }
			            if (relatedOrderId != 0)
			            {
			                CreateOrderItem(relatedOrderId);
			            }
			            break;
			        case OpenOrderRelation.Done:
			        case OpenOrderRelation.Related:
			            Controller.Items.Mode = OrderTradeLogicMode.IfDoneOco;
			            if (relatedSecondOrderId != 0)
			            {
			                CreateOrderItem(relatedSecondOrderId);
			            }
			            break;
			        case OpenOrderRelation.Oco:
			            Controller.Items.Mode = OrderTradeLogicMode.Oco;
			            if (relatedOrderId != 0)
			            {
			                CreateOrderItem(relatedOrderId);
			            }
			            break;
			    }
			    // Adds whichever secondary items the relation did not load, so every mode has its
			    // items.
			    CreateRemainingOrders();
               
                // Prefilled values reach only new secondary items, because the populate methods
                // skip items that have an OrderId.
                switch (Controller.Items.Mode)
				{
					case OrderTradeLogicMode.IfDoneOco:
						PopulateOrderTakeProfitFromModuleProperties(Controller.Items.OrderSecondaryTakeProfit);
						PopulateOrderStopLossFromModuleProperties(Controller.Items.OrderSecondaryStopLoss);
						break;
					case OrderTradeLogicMode.Oco:
						PopulateOrderSecondaryOcoFromModuleProperties(Controller.Items.OrderSecondaryOco);
						break;
				}

				// The radios and panels follow the final mode; the panel flags show the summary
				// and order panels plus the if-done or OCO panel.
				switch (Controller.Items.Mode)
				{
					case OrderTradeLogicMode.Primary:
						SetRadioButtons(RelatedOrderSelection.NoRelatedOrders);
						break;
					case OrderTradeLogicMode.IfDoneOco:
						SetRadioButtons(RelatedOrderSelection.LimitAndStop);
						SetPanelVisibilities(true, false, false, true, false, true, false);
						SetCheckBoxes(Controller.Items.OrderSecondaryTakeProfit.Active, Controller.Items.OrderSecondaryStopLoss.Active);
						break;
					case OrderTradeLogicMode.Oco:
						SetRadioButtons(RelatedOrderSelection.Oco);
						SetPanelVisibilities(true, false, false, true, false, false, true);
						break;
				}
				_mayPopulate = true;
				UpdateTradeSummary();
			}
			// Set even when TryInitItems failed; the UI refresh, trade maker link and locked
			// selectors follow either way.
			_ordersLoaded = true;
			UpdateUI();
			SetTradeMakerLink();
			SetAccountInstrumentEnable(false, false);
			 FocusActionButton();
            
            return true;
		}

		/// <summary>
		/// Cache callback for the orders list. It acts only while the form waits for that list, and
		/// a pending cancel stops it.
		/// </summary>
		private void PositionsAndOrdersCacheOrdersListUpdated(object sender, CacheUpdatedEventArgs e)
		{
			if (Controller.CancelInProgress)
				return;
		    if (Controller.InitializationState == OrderFormInitializationState.WaitingForOpenOrdersList)
		    {
		        if (Parameters.IsOrderIdValid)
		        {
                    OrderInfo pi = GetOrderInfo(Parameters.OrderId);
		            if (pi == null)
		            {
		                // An order id the cache does not know is retried as a position lookup when
		                // the account nets intraday or the mode is not IfDoneOco, and the
		                // positions callback then handles it.
		                if (_cacheAccount?.NettingMode == PositionNettingMode.IntradayNetting ||
		                    _moduleProperties.OrderMode != OrderTradeLogicMode.IfDoneOco)
		                {
		                    RefreshPositionsList();
		                    return;
		                }
                        // try fetching as a related order (but make sure, once is enough)
                        Parameters.OrderId = 0;
                        _moduleProperties.OrderMode = OrderTradeLogicMode.Oco;
                    }
		        }
		        // Also runs for the fallback, with the order id cleared and OCO mode set.
		        EndPAndOInitialize();
		    }
		}

		/// <summary>
		/// Cache callback for the positions list. While waiting for orders with an order id, a
		/// related position is loaded; while waiting for positions, initialization continues. Once
		/// Ready, the loaded position is checked again and the form is disabled or enabled to
		/// match.
		/// </summary>
		private void PositionsAndOrdersCachePositionsListUpdated(object sender, CacheUpdatedEventArgs e)
		{
			if (Controller.CancelInProgress)
				return;

		    switch (Controller.InitializationState)
		    {
                case OrderFormInitializationState.WaitingForOpenOrdersList:
		            if (Parameters.IsOrderIdValid)
		            {
		                int errorCode;
		                // Passes the cache account id directly, which may be null, instead of
		                // falling back to the client id.
		                PositionInfo pi = _positionsAndOrdersCache.GetRelatedPositionInfo(Parameters.OrderId, _cacheAccount?.AccountId, out errorCode);
                        if (pi != null)
                        {
		                    InitializePosition(_cacheAccount?.AccountId);
                        }
		                EndPAndOInitialize();
                    }
		            break;
		        case OrderFormInitializationState.WaitingForOpenPositionsList:
		            EndPAndOInitialize();
                    break;
                case OrderFormInitializationState.Ready:
                    // A missing or inactive position disables the form and starts the timer, whose
                    // ticks request the list again.
                    if (Controller.Items.Position == null || !Controller.Items.Position.Active)
		            {
		                ForceDisable();
		                _positionCacheHelper.StartTimer();
		            }
		            else
		            {
		                // Find and validate the position
		                string errorMessage;
		                if (!FindAndValidatePosition(Controller.Items.Position.OrderId, out errorMessage))
		                {
		                    ForceDisable();
		                    ShellShowMessage(errorMessage, UserMessageType.Error);
		                    _positionCacheHelper.StartTimer();
		                }
		                else
		                {
		                    // A successful check after retries stops the timer and hides the error
		                    // shown while it ran.
		                    if (_positionCacheHelper.TimerIsRunning())
		                    {
		                        _positionCacheHelper.StopTimer();
		                        ShellHideMessage();
		                    }
		                    UpdateTradeSummary();
		                    ForceEnable();
                        }
		            }
		            break;
		    }
		}

		/// <summary>
		/// A bid/ask change refreshes the price, cost and estimated rows.
		/// </summary>
		private void ItemsBidAskChanged(object sender, System.EventArgs e)
		{
			SetBidAsk();
		}

		/// <summary>
		/// The items ask for approval before sending, and the dialog gets this form as its owner.
		/// </summary>
		private void ItemsApproveOrders(object sender, ApproveOrdersEventArgs e)
		{
			OrderUIHelper.ShowOrderApprovalDialog(this, e);			
		}

	    private void ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
	    {
	        TradeUIHelper.ShowPreTradeDisclaimers(Shell, e);
	    }

	    /// <summary>
	    /// Reacts to trade-logic property changes by name, and nameof yields the plain property
	    /// names. An instrument change relabels every amount label, and an allocation key or
	    /// build-up change refreshes the build-up checkbox, UI and summary. A net-position change
	    /// updates the net-position controls, the to-cover controls and the information rows.
	    /// </summary>
	    internal protected virtual void TradeLogicPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			ITradeLogic tradeLogic = (ITradeLogic)sender;
			var propertyName = e.PropertyName;
		    switch (propertyName)
		    {
		        case nameof(tradeLogic.Instrument):
		            if (_labelAmount != null)
		                _uiHelper.SetAmountLabel(_labelAmount, tradeLogic.Instrument, _labelAmountDefaultText, false);
		            if (_labelRelatedLimitOrderAmount != null)
		                _uiHelper.SetAmountLabel(_labelRelatedLimitOrderAmount, tradeLogic.Instrument, _labelAmountDefaultText, false);
		            if (_labelRelatedStopOrderAmount != null)
		                _uiHelper.SetAmountLabel(_labelRelatedStopOrderAmount, tradeLogic.Instrument, _labelAmountDefaultText, false);
		            if (_labelRelatedOcoOrderAmount != null)
		                _uiHelper.SetAmountLabel(_labelRelatedOcoOrderAmount, tradeLogic.Instrument, _labelAmountDefaultText, false);
		            break;
		        case nameof(tradeLogic.PositionBuildUp):
		        case nameof(tradeLogic.AllocationKey):
		            if (_allocationKeySelector != null)
		                _allocationKeySelector.CheckboxPositionBuildupEnabled = (tradeLogic.AllocationKey != null);
		            UpdateUI();
		            UpdateTradeSummary();
		            break;
                case nameof(tradeLogic.NetPosition):
                    if (_positionUIAdapter != null)
                    {
                        // A missing net position is passed on as NaN.
                        _positionUIAdapter.UpdateNetPositionControls(Controller.Items.TradeLogic.NetPosition?.Overall ?? double.NaN);
                    }
                    if (OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter != null)
                    {
                        OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter.UpdateNetPositionControls(Controller.Items.TradeLogic.NetPosition?.Overall ?? double.NaN);
                    }
                    if (OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter != null)
                    {
                        OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.UpdateNetPositionControls(Controller.Items.TradeLogic.NetPosition?.Overall ?? double.NaN);
                    }
                    if (OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter != null)
                    {
                        OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.UpdateNetPositionControls(Controller.Items.TradeLogic.NetPosition?.Overall ?? double.NaN);
                    }
                    if (OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter != null)
                    {
                        OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.UpdateNetPositionControls(Controller.Items.TradeLogic.NetPosition?.Overall ?? double.NaN);
                    }
                    PopulateToCover();
                    PopulateInfoFields();
                    break;
		    }
        }

		/// <summary>
		/// A trade state change can alter whether orders may be sent or previewed.
		/// </summary>
		private void TradeLogicTradeStateUpdated(object sender, System.EventArgs e)
		{
			UpdateActionButtons();
			UpdatePreviewButton();
		}

		/// <summary>
		/// Applies feed fields to the price rows while an instrument is set. An invalid, NaN,
		/// infinite or non-positive price clears its row, while percent change also accepts zero
		/// and negative values. Each break leaves only the switch, so the loop carries on with the
		/// next field.
		/// </summary>
		private void TradeLogicTradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
		{
			if (Controller.Items.TradeLogic.Instrument != null)
			{
				foreach (FeedData fd in e.UpdatedFields)
				{
				    switch (fd.Field)
				    {
				        case (TradeFeedField.PricePxTrading):
				        {
				            if (!fd.IsValid || double.IsNaN(fd.Value) || double.IsInfinity(fd.Value) || fd.Value <= 0)
				            {
				                _infomationDetails.ClearItem("LastTraded");
				                break;
				            }

				            // The last-traded validity comes from the bid and ask price types
				            // together; the day high and low rows use the bid type only.
				            _infomationDetails.SetValue("LastTraded", Formatting.FormatBasePrice(fd.Value, Controller.Items.TradeLogic.Instrument, PriceAid.PriceTypeToPriceValidity(TradeHelper.GetLastTradedPriceType(Controller.Items.TradeLogic.DealerBidPriceType, Controller.Items.TradeLogic.DealerAskPriceType))));
				            string tooltip = UIHelper
				                .GetSourceAttributionDescriptionTooltip(Controller.Items.TradeLogic.DisplayExchangeId).Replace(Environment.NewLine, string.Empty);
				            _infomationDetails.SetToolTip("LastTraded", tooltip);
				            break;
				        }

				        case (TradeFeedField.MarketBid):
				        {
				            if (!fd.IsValid || double.IsNaN(fd.Value) || double.IsInfinity(fd.Value) || fd.Value <= 0)
				            {
				                _infomationDetails.ClearItem("DayHighBid");
				                break;
				            }

				            _infomationDetails.SetMarketPriceText("DayHighBid", fd.Value, Controller.Items.TradeLogic.Instrument, Controller.Items.TradeLogic.IsDmaPrice, PriceAid.PriceTypeToPriceValidity(TradeHelper.GetHighLowPriceType(Controller.Items.TradeLogic.DealerBidPriceType)));
				            string tooltip = UIHelper
				                .GetSourceAttributionDescriptionTooltip(Controller.Items.TradeLogic.DisplayExchangeId).Replace(Environment.NewLine, string.Empty);
				            _infomationDetails.SetToolTip("DayHighBid", tooltip);
				            break;
				        }

				        case (TradeFeedField.MarketAsk):
				        {
				            if (!fd.IsValid || double.IsNaN(fd.Value) || double.IsInfinity(fd.Value) || fd.Value <= 0)
				            {
				                _infomationDetails.ClearItem("DayLowAsk");
				                break;
				            }

				            _infomationDetails.SetMarketPriceText("DayLowAsk", fd.Value, Controller.Items.TradeLogic.Instrument, Controller.Items.TradeLogic.IsDmaPrice, PriceAid.PriceTypeToPriceValidity(TradeHelper.GetHighLowPriceType(Controller.Items.TradeLogic.DealerBidPriceType)));
				            string tooltip = UIHelper
				                .GetSourceAttributionDescriptionTooltip(Controller.Items.TradeLogic.DisplayExchangeId).Replace(Environment.NewLine, string.Empty);
				            _infomationDetails.SetToolTip("DayLowAsk", tooltip);
				            break;
				        }

				        case (TradeFeedField.PercentChange):
				        {
				            if (!fd.IsValid || double.IsNaN(fd.Value) || double.IsInfinity(fd.Value))
				            {
				                _infomationDetails.ClearItem("PercentChange");
				                break;
				            }

				            _infomationDetails.SetValue("PercentChange", Formatting.FormatPercent(fd.Value));
				            string tooltip = UIHelper
				                .GetSourceAttributionDescriptionTooltip(Controller.Items.TradeLogic.DisplayExchangeId).Replace(Environment.NewLine, string.Empty);
				            _infomationDetails.SetToolTip("PercentChange", tooltip);
				            break;
				        }
				    }
				}
			}
		}

		#region Timers
		/// <summary>
		/// Each tick requests the positions list, and the callback does the work. Non-critical
		/// errors are logged so the timer keeps running, while critical ones are rethrown.
		/// </summary>
		private void TimerTick(object sender, System.EventArgs e)
		{
			try
			{
			    RefreshPositionsList();
			}
			catch (Exception ex)
			{
				if (Util.IsCriticalException(ex))
					throw;
				_log.Error("OrdersFormBase.timer_Tick()", ex);
			}
		}
		#endregion

    #region UI handling
		/// <summary>
		/// Refreshes the item controls first and then the panel layout.
		/// </summary>
		protected virtual void UpdateUI() 
		{
			UpdateItemsUI();
			UpdatePanelUI();
		}

		/// <summary>
		/// Recomputes the related-order checkboxes and labels from the items. The selectors are
		/// editable only when neither an order id nor a position id was passed. The
		/// take-profit/stop-loss part runs only when both adapters exist, the OCO part when its
		/// adapter exists, and PopulateFields runs last.
		/// </summary>
		protected virtual void UpdateItemsUI() 
		{
			if (Controller.Items == null)
				return;
			bool isInterActive = !Parameters.IsOrderIdValid && !Parameters.IsPositionIdValid;
			SetAccountInstrumentEnable(isInterActive, isInterActive && !ModuleProperties.CopyTradingModeRequested);

            OrderRelationTypes supportedOrderRelations = Controller.Items.SupportedOrderRelations;

			if (OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter != null && OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter != null)
			{
				bool isPosition = Controller.Items.Position != null;
                bool isClosingPosition = Controller.Items.RelatedPosition != null && Controller.Items.RelatedPosition.CorrelationType == CorrelationTypes.CloseOut;
				// For a position, the take profit needs position-close relations and the stop loss
				// needs an owner that does not net intraday. For a new order, each needs its
				// if-done relation flag.
				bool updateRelatedLimit = isPosition ? supportedOrderRelations.HasFlag(OrderRelationTypes.CreateRelatedPositionClose) : supportedOrderRelations.HasFlag(OrderRelationTypes.CreateIfDoneIfTouched2);
				bool updateRelatedStop = isPosition ? !Controller.Items.IsOwnerInIntradayNettingMode : supportedOrderRelations.HasFlag(OrderRelationTypes.CreateIfDoneOco1TradingBot);

				bool instrumentSupportsTakeProfit = Controller.Items.Instrument != null ? Controller.Items.Instrument.SupportsOrderType(OrderType.Limit, Controller.Items.TradeLogic.TradeSubType) : false;
				bool instrumentSupportsStopLoss = Controller.Items.Instrument != null ? Dalneza.FrontEnd.ClientStation.OrderTradeLogic.IncludeStopOrders(Controller.Items.Instrument.GetOrderTypes(Controller.Items.TradeLogic.TradeSubType)) : false;

				bool takeProfitExisting = (OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.OpenOrderItem.OrderId != 0);
				bool takeProfitIsClosePosition = takeProfitExisting && OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.OpenOrderItem.CorrelationType == CorrelationTypes.CloseOut;
				bool takeProfitActive = OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.OpenOrderItem.Active;
				bool stopLossExisting = (OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.OpenOrderItem.OrderId != 0);
				bool stopLossIsClosePosition = stopLossExisting && OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.OpenOrderItem.CorrelationType == CorrelationTypes.CloseOut;
				bool stopLossActive = OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.OpenOrderItem.Active;

				// A box is offered when the instrument supports its type and one of these holds:
				// related limits are allowed, related stops are allowed while the other box is
				// inactive, or the order already exists. For example, a new order with related
				// limits off, related stops on, stop loss active and take profit inactive gives
				// updateTakeProfit false and updateStopLoss true.
				bool updateTakeProfit = instrumentSupportsTakeProfit && (updateRelatedLimit || (updateRelatedStop && !stopLossActive) || takeProfitExisting);
				bool updateStopLoss = instrumentSupportsStopLoss && (updateRelatedLimit || (updateRelatedStop && !takeProfitActive) || stopLossExisting);

				if (takeProfitExisting && OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.OpenOrderItem.AmountFilled > 0)
				{
					// Existing TakeProfit orders on a related position, once filled the related possiton is closed! Do not allow editing!
					updateStopLoss = false;
				}
				if (stopLossExisting && OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.OpenOrderItem.AmountFilled > 0)
				{
					// Existing StopLoss orders on a related position, once filled the related possiton is closed! Do not allow editing!
					updateTakeProfit = false;
				}
				// Because && binds tighter than ||, a key that is not active, or build-up on a new
				// order, restricts both boxes to orders that already exist.
				if (Controller.Items.AllocationKey != null && Controller.Items.AllocationKey.Status != AllocationKeyStatus.Active || 
				    (Controller.Items.PositionBuildUp && !isPosition))
				{
					// Allocation in process, cannot create new orders until it's done, or removed
					updateStopLoss &= stopLossExisting;
					updateTakeProfit &= takeProfitExisting;
					stopLossActive &= stopLossExisting;
					takeProfitActive &= takeProfitExisting;
				}
				// If either existing order closes out the position, neither box may be edited, and
				// the other order is shown inactive.
				if (isClosingPosition)
				{
					// Closing positions cannot have any related orders
					updateStopLoss &= !(stopLossIsClosePosition || takeProfitIsClosePosition);
					updateTakeProfit &= !(stopLossIsClosePosition || takeProfitIsClosePosition);
					stopLossActive &= !takeProfitIsClosePosition;
					takeProfitActive &= !stopLossIsClosePosition;
				}				
				// Allocation rules for each item type can block editing further.
				updateStopLoss &= !Controller.Items.OrderBlockedDueToAllocation(OrderItemType.SecondaryStopLoss);
				updateTakeProfit &= !Controller.Items.OrderBlockedDueToAllocation(OrderItemType.SecondaryTakeProfit);

				string takeProfitOrderText;
				string stopLossOrderText;
				// A new order gets the place text only when it can be edited, and empty text
				// otherwise. An existing order shows its id, followed by the filled and remaining
				// amounts once it is partly filled.
				if (!takeProfitExisting)
				{
					takeProfitOrderText = updateTakeProfit ? Strings.OrderLogicPlaceTakeProfitOrder : string.Empty;
				}
				else
				{
					IOpenOrderItem item = OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.OpenOrderItem;
					takeProfitOrderText = string.Format(CultureInfo.CurrentCulture, Strings.OrderLogicEditTakeProfitOrder1, item.OrderId);
					if (item.AmountFilled > 0)
					{
						string remainingText = string.Format(CultureInfo.CurrentCulture, Strings.OrdersRemainingSummary2, item.AmountFilled, item.AmountRemaining); 
						takeProfitOrderText = takeProfitOrderText + " - " + remainingText;
					}
				}
				if (!stopLossExisting)
				{
					stopLossOrderText = updateStopLoss ? Strings.OrderLogicPlaceStopLossOrder : string.Empty;
				}
				else
				{
					IOpenOrderItem item = OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.OpenOrderItem;
					stopLossOrderText = string.Format(CultureInfo.CurrentCulture, Strings.OrderLogicEditStopLossOrder1, item.OrderId);
					if (item.AmountFilled > 0)
					{
						string remainingText = string.Format(CultureInfo.CurrentCulture, Strings.OrdersRemainingSummary2, item.AmountFilled, item.AmountRemaining); 
						stopLossOrderText = stopLossOrderText + " - " + remainingText;
					}
				}
				if (_checkBoxTakeProfit != null)
				{
					_checkBoxTakeProfit.Text = takeProfitOrderText;
					_checkBoxTakeProfit.Checked = takeProfitActive;
					_checkBoxTakeProfit.Enabled = updateTakeProfit;
					_checkBoxTakeProfit.Visible = updateTakeProfit;
				}
				if (_checkBoxStopLoss != null)
				{
					_checkBoxStopLoss.Text = stopLossOrderText;
					_checkBoxStopLoss.Checked = stopLossActive;
					_checkBoxStopLoss.Enabled = updateStopLoss;
					_checkBoxStopLoss.Visible = updateStopLoss;
				}

				// Cancel and Finish boxes
				if (_labelRelatedLimitOrder != null)
				{
					// Each label stands in for its checkbox, with the same text, when the box is
					// not registered or not editable.
					if ((_checkBoxTakeProfit != null) && updateTakeProfit)
						_labelRelatedLimitOrder.Visible = false;
					else
					{
						_labelRelatedLimitOrder.Text = takeProfitOrderText;
						_labelRelatedLimitOrder.Visible = true;
					}
				}
				if (_labelRelatedStopOrder != null)
				{
					if (_checkBoxStopLoss != null && updateStopLoss)
						_labelRelatedStopOrder.Visible = false;
					else
					{
						_labelRelatedStopOrder.Text = stopLossOrderText;
						_labelRelatedStopOrder.Visible = true;
					}
				}
				if (_labelNoLimitOrder != null)
				{
					_labelNoLimitOrder.Text = Strings.OrderLogicNoTakeProfitOrder;
				}
				if (_labelNoStopOrder != null)
				{
					_labelNoStopOrder.Text = Strings.OrderLogicNoStopLossOrder;
				}
			}

			// The OCO checkbox is editable and shown only for an existing OCO order; otherwise the
			// label shows the text. The label text is then set again from the order id alone,
			// without the filled amounts.
			if (OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter != null)
			{
				bool ocoOrderExisting = (OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.OpenOrderItem.OrderId != 0);
				bool ocoOrderActive = OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.OpenOrderItem.Active;
				bool ocoOrderEnabled = ocoOrderExisting;

				string ocoOrderText;
				if (!ocoOrderExisting)
				{
					ocoOrderText = Strings.OrderLogicPlaceOcoOrder;
				}
				else
				{
					IOpenOrderItem oi = OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.OpenOrderItem;
					ocoOrderText = string.Format(CultureInfo.CurrentCulture, Strings.OrderLogicEditOcoStopOrder1, oi.OrderId);
					if (oi.AmountFilled > 0)
					{
						string remainingText = string.Format(CultureInfo.CurrentCulture, Strings.OrdersRemainingSummary2, oi.AmountFilled, oi.AmountRemaining); 
						ocoOrderText = ocoOrderText + " - " + remainingText;
					}
				}
				if (_checkBoxOcoOrder != null)
				{
					_checkBoxOcoOrder.Text = ocoOrderText;
					_checkBoxOcoOrder.Checked = ocoOrderActive;
					_checkBoxOcoOrder.Enabled = ocoOrderEnabled;
					_checkBoxOcoOrder.Visible = ocoOrderEnabled;
				}
				if (_labelRelatedOcoOrder != null)
				{
					if ((_checkBoxOcoOrder != null) && ocoOrderEnabled)
						_labelRelatedOcoOrder.Visible = false;
					else
					{
						_labelRelatedOcoOrder.Text = ocoOrderText;
						_labelRelatedOcoOrder.Visible = true;
					}
				}
				if (_labelRelatedOcoOrder != null)
				{
					IOpenOrderItem oi = OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.OpenOrderItem;
					string ocoOrderText2;
					if (oi.OrderId > 0)
					{
						ocoOrderText2 = string.Format(CultureInfo.CurrentCulture, Strings.OrderLogicEditOcoStopOrder1, oi.OrderId);
					}
					else
					{
						ocoOrderText2 = Strings.OrderLogicPlaceOcoOrder;
					}
					_labelRelatedOcoOrder.Text = ocoOrderText2;
				}
				if (_labelNoRelatedOcoOrder != null)
				{
					_labelNoRelatedOcoOrder.Text = Strings.OrderLogicNoOcoOrder;
				}
			}

			PopulateFields();
		    SenseUIUpdatedExecuted = true;
		}

	    /// <summary>
	    /// Decides which panels and related-order choices are visible from the loaded items. Three
	    /// branches cover an existing position, an existing primary and a new order, and the mode,
	    /// allocation rules and supported relations narrow the result. The result goes to
	    /// SetRadioButtons, EnableRadioButtons and SetPanelVisibilities.
	    /// </summary>
	    protected void UpdatePanelUI()
		{
			if (Controller.Items == null)
				return;

			bool isPosition = Controller.Items.Position != null;
		    bool stopLossOrderExisting = OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter != null && OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.OpenOrderItem.OrderId != 0;
		    bool takeProfitOrderExisting = OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter != null && OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.OpenOrderItem.OrderId != 0;
            bool ocoOrderExisting = OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter != null && OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.OpenOrderItem.OrderId != 0;

			bool showRelatedOrders = true;
			// With a pending allocation key, or build-up on a new order, the related panels stay
			// only when some related order already exists.
			if (Controller.Items.AllocationKey != null && Controller.Items.AllocationKey.Status != AllocationKeyStatus.Active || 
			    (Controller.Items.PositionBuildUp && !isPosition))
			{
				// Allocation in process, cannot create new orders until it's done, or removed
				showRelatedOrders = stopLossOrderExisting || takeProfitOrderExisting || ocoOrderExisting;
			}

			bool showNoRelatedOrders = true;
			bool showRelatedToCoverOrders = true;
			bool showRelatedProfitsOrders = true;
			bool showSummary;
			bool showAccountInstrument;
			bool showOrder;
            bool isPreAllocationAccount = _accountSelector != null ? _accountSelector.SelectedAccount.IsPreAllocationAccount : false; // Only will be false on very first panel init after login, once to show up it's always correct

			// An existing position shows the summary and hides the account/instrument panel and
			// every related choice; it shows the order panel only in close-position mode.
			if (PositionUIAdapter != null && PositionUIAdapter.OpenOrderItem.OrderId != 0)
			{
				showSummary = true;
				showAccountInstrument = false;
				isPreAllocationAccount = false;
				showOrder = Controller.Items.IsClosePositionMode;

				showRelatedProfitsOrders = showRelatedToCoverOrders = showNoRelatedOrders = false;
			}
			else if (OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter != null && OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter.OpenOrderItem.OrderId != 0)
			{
				// An existing primary order shows the summary and order panels and keeps the
				// related choices unless allocation hides them.
				showSummary = true;
				showAccountInstrument = false;
				showOrder = true;
				isPreAllocationAccount = false;

				bool flag = showRelatedOrders;
				showRelatedToCoverOrders = flag;
				showRelatedProfitsOrders = flag;
				showNoRelatedOrders = flag;
			}
			else
			{
				// A new order shows the account/instrument and order panels, and position build-up
				// hides the related choices.
				showSummary = false;
				showAccountInstrument = true;
				showOrder = true;
				if (Controller.Items.PositionBuildUp)
				{
					showRelatedToCoverOrders = showRelatedProfitsOrders = showNoRelatedOrders = false;
				}
			}

			OrderRelationTypes supportedOrderRelations = Controller.Items.SupportedOrderRelations;
			bool primaryMarketOrder = Controller.Items.OrderPrimary != null && Controller.Items.OrderPrimary.OrderType.IsMarketOrder();

			// Each choice also needs an instrument, an unlocked mode and its relation flag; the
			// cover-type choice is never offered for a market primary.
			showNoRelatedOrders &= Controller.Items.Instrument != null && !OrderModeLocked;
            showRelatedProfitsOrders &= Controller.Items.Instrument != null && !OrderModeLocked && supportedOrderRelations.HasFlag(OrderRelationTypes.CreateIfDoneOco1TradingBot);
			showRelatedToCoverOrders &= Controller.Items.Instrument != null && !OrderModeLocked && !primaryMarketOrder && supportedOrderRelations.HasFlag(OrderRelationTypes.CreateIfDoneIfTouched2);

			if (Controller.Items.OrderPrimary != null && Controller.Items.OrderPrimary.OrderType.IsAlgorithmicOrder())
			{
				// Algorithmic orders cannot create other orders
				showRelatedToCoverOrders = showRelatedProfitsOrders = showNoRelatedOrders = false;
			}
			// Shown only when at least one related-order choice is available. With only "no
			// related orders" available the first clause is false, and with nothing available the
			// second is false. Close-position mode always hides it.
			bool showRelatedOrdersSelection = !Controller.Items.IsClosePositionMode
				&& (!showNoRelatedOrders || showRelatedProfitsOrders || showRelatedToCoverOrders)
				&& (showNoRelatedOrders || showRelatedProfitsOrders || showRelatedToCoverOrders);

			// The panels start from their current visibility, which the switch below overrides for
			// every mode it handles.
			bool showPanelIfDoneOrders = _panelIfDoneOrders != null ? _panelIfDoneOrders.Visible : false;
			bool showPanelOcoOrder = _panelOcoOrder != null ? _panelOcoOrder.Visible : false;
			RelatedOrderSelection relatedOrderSelection = RelatedOrderSelection.None;
			switch (Controller.Items.Mode)
			{
				case OrderTradeLogicMode.Primary:
					relatedOrderSelection = RelatedOrderSelection.NoRelatedOrders;
					showPanelIfDoneOrders = false;
					showPanelOcoOrder = false;
					break;
				case OrderTradeLogicMode.IfDoneOco:
					relatedOrderSelection = RelatedOrderSelection.LimitAndStop;
					showPanelIfDoneOrders = supportedOrderRelations.HasFlag(OrderRelationTypes.CreateIfDoneOco1TradingBot) && showRelatedOrders;
					showPanelOcoOrder = false;
					break;
				case OrderTradeLogicMode.Oco:
					relatedOrderSelection = RelatedOrderSelection.Oco;
					showPanelIfDoneOrders = false;
					showPanelOcoOrder = showRelatedOrders;
					break;
				case OrderTradeLogicMode.StopLossTakeProfitOnly:
					relatedOrderSelection = RelatedOrderSelection.None;
					// Position mode edits only the take profit and stop loss, so the order panel
					// and the selection are hidden.
					showOrder = showRelatedOrdersSelection = false;
					showPanelIfDoneOrders = showRelatedOrders;
					showPanelOcoOrder = false;
					break;
			}

			// Allocation rules can veto every related-order panel and the selection.
			bool allowRelatedOrders = Controller.Items.AllowRelatedOrdersBasedOnAllocation();
			showPanelIfDoneOrders &= allowRelatedOrders;
			showPanelOcoOrder &= allowRelatedOrders;
			showRelatedOrdersSelection &= allowRelatedOrders;

			SetRadioButtons(relatedOrderSelection);
			EnableRadioButtons(showNoRelatedOrders, showRelatedProfitsOrders, showRelatedToCoverOrders);
			SetPanelVisibilities(showSummary, showAccountInstrument, isPreAllocationAccount, showOrder, showRelatedOrdersSelection, showPanelIfDoneOrders, showPanelOcoOrder);
		}
		

		/// <summary>
		/// Removing the handler before adding it keeps one subscription when the same adapter is
		/// set up again; the adapter reports its errors through the primary provider.
		/// </summary>
		public virtual void SetupPrimaryUIControls(IOpenOrderItemUIAdapter adapter)
		{
			adapter.OpenOrderItem.PropertyChanged -= OpenOrderItemPrimaryPropertyChanged;
			adapter.OpenOrderItem.PropertyChanged += OpenOrderItemPrimaryPropertyChanged;

			adapter.RegisterValidationProvider(validationProviderPrimary);
		}
		
		/// <summary>
		/// Same single-subscription pattern for the take-profit adapter, whose errors go to the
		/// limit-order provider.
		/// </summary>
		public virtual void SetupProfitUIControls(IOpenOrderItemUIAdapter adapter)
		{
			adapter.OpenOrderItem.PropertyChanged -= OpenOrderItemTakeProfitPropertyChanged;
			adapter.OpenOrderItem.PropertyChanged += OpenOrderItemTakeProfitPropertyChanged;
			
			adapter.RegisterValidationProvider(validationProviderSecondaryLimitOrder);
		}

		/// <summary>
		/// Same single-subscription pattern for the stop-loss adapter, whose errors go to the
		/// stop-order provider.
		/// </summary>
		public virtual void SetupLossUIControls(IOpenOrderItemUIAdapter adapter)
		{
			adapter.OpenOrderItem.PropertyChanged -= OpenOrderItemStopLossPropertyChanged;
			adapter.OpenOrderItem.PropertyChanged += OpenOrderItemStopLossPropertyChanged;
			
			adapter.RegisterValidationProvider(validationProviderSecondaryStopOrder);
		}

		/// <summary>
		/// Same single-subscription pattern for the OCO adapter, whose errors go to the OCO
		/// provider.
		/// </summary>
		public virtual void SetupOcoUIControls(IOpenOrderItemUIAdapter adapter)
		{
			adapter.OpenOrderItem.PropertyChanged -= OpenOrderItemOcoPropertyChanged;
			adapter.OpenOrderItem.PropertyChanged += OpenOrderItemOcoPropertyChanged;

			adapter.RegisterValidationProvider(validationProviderOco);
		}

		/// <summary>
		/// A side change repopulates the fields, and an order type change refreshes the item
		/// controls and estimates. "TotalOrNomialValue" updates both estimate rows, while
		/// Instrument and every other property are ignored.
		/// </summary>
		private void OpenOrderItemPrimaryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{

		    string propertyName = e.PropertyName;
		    switch (propertyName)
		    {
		        case nameof(IOpenOrderItem.BuySell):
		        case nameof(IOpenOrderItem.OpenClose):
		            PopulateFields();
		            break;
		        case nameof(IOpenOrderItem.OrderType):
		            UpdateItemsUI();
		            SetEstimatedTotalAndNominal();
		            break;
		        case "Instrument":
		            break;
                case "TotalOrNomialValue":
                   IOpenOrderItem primary = Controller.Items.Get(OrderItemType.Primary, create: false);
                   if (primary != null)
                   {
                       _infomationDetails.SetCurrency("EstimatedNominalValue", primary.TotalOrNominalValue, 2, 2);
                       _infomationDetails.SetCurrency("EstimatedTotal", primary.TotalOrNominalValue, 2, 2);
                   }
                   break;
            }
		}

		/// <summary>
		/// An Active change refreshes the checkboxes only after loading has finished.
		/// </summary>
		private void OpenOrderItemTakeProfitPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
            switch (e.PropertyName)
            {
                case nameof(IOpenOrderItem.Active):
                    if (!_ordersLoaded)
                        return;
                    UpdateItemsUI();
                    break;
            }
        }

		/// <summary>
		/// An Active change refreshes the checkboxes only after loading has finished.
		/// </summary>
		private void OpenOrderItemStopLossPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
		    switch (e.PropertyName)
		    {
                case nameof(IOpenOrderItem.Active):
                    if (!_ordersLoaded)
		                return;
                    UpdateItemsUI();
                    break;
		    }
        }

		/// <summary>
		/// An Active change refreshes the checkboxes only after loading has finished.
		/// </summary>
		private void OpenOrderItemOcoPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
		    switch (e.PropertyName)
		    {
                case nameof(IOpenOrderItem.Active):
                        if (!_ordersLoaded) 
                            return;
                    UpdateItemsUI();
                    break;
		    }
        }

		/// <summary>
		/// Copies the checkbox into the OCO item's Active, then refreshes the item controls and
		/// buttons; without an OCO adapter nothing happens.
		/// </summary>
		private void CheckBoxOcoOrderCheckedChanged(object sender, System.EventArgs e)
		{
			if (OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter != null)
			{
				OrdersFormBaseUIAdapters.OrderSecondaryOcoUIAdapter.OpenOrderItem.Active = _checkBoxOcoOrder.Checked;
				UpdateItemsUI();
				UpdateActionButtons();
			}
		}

		private void CheckBoxTakeProfitCheckedChanged(object sender, System.EventArgs e)
		{
			if (OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter != null)
			{
				OrdersFormBaseUIAdapters.OrderSecondaryTakeProfitUIAdapter.OpenOrderItem.Active = _checkBoxTakeProfit.Checked;
				UpdateItemsUI();
				UpdateActionButtons();
			}
		}

		private void CheckBoxStopLossCheckedChanged(object sender, System.EventArgs e)
		{
			if (OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter != null)
			{
				OrdersFormBaseUIAdapters.OrderSecondaryStopLossUIAdapter.OpenOrderItem.Active = _checkBoxStopLoss.Checked;
				UpdateItemsUI();
				UpdateActionButtons();
			}
		}
		#endregion
		#region Properties
		/// <summary>
		/// The position adapter is preferred, so for a loaded position every check made through
		/// this property sees the position, not the primary.
		/// </summary>
		public IOpenOrderItemUIAdapter PrimaryOrPosition
		{
			get { return PositionUIAdapter ?? OrdersFormBaseUIAdapters.OrderPrimaryUIAdapter; }
		}

		/// <summary>
		/// The getter has side effects. It drops the adapter when there is no position, and
		/// disposes and rebuilds it when the items' position item changes, so callers always get an
		/// adapter over the current position.
		/// </summary>
		public IOpenOrderItemUIAdapter PositionUIAdapter
		{
			get
			{
				if (Controller.Items == null || Controller.Items.Position == null)
				{
					_positionUIAdapter = null;
				}
				else if (_positionUIAdapter == null || _positionUIAdapter.OpenOrderItem != Controller.Items.Position)
				{
					if (_positionUIAdapter != null)
						_positionUIAdapter.Dispose();
					_positionUIAdapter = new OpenOrderItemUIAdapter(Controller.Items.Position);
				}
				return _positionUIAdapter;
			}
		}
		
		/// <summary>
		/// Returns the object cast from Properties in the constructor.
		/// </summary>
		public IOrderModuleProperties ModuleProperties
		{
			get { return _moduleProperties; }
		}
	    #endregion
		/// <summary>
		/// ProcessOrders sends the orders and locks the buttons when that succeeds.
		/// </summary>
		private void ActionButtonClick(object sender, System.EventArgs e)
		{
			ProcessOrders();
		}

		private void EnableActionButtonClick(object sender, System.EventArgs e)
		{
            Controller.Items.EnableExecuteOrder();
		}

		/// <summary>
		/// CancelInProgress is set before closing, so cache callbacks and initialization methods
		/// that arrive later return early.
		/// </summary>
		private void CancelButtonClick(object sender, System.EventArgs e)
		{
			Controller.CancelInProgress = true;
            ShellKillMe();
        }

		/// <summary>
		/// Every related-order radio change maps the mode again.
		/// </summary>
		protected virtual void RadioRelatedOrdersCheckChanged(object sender, System.EventArgs e)
		{
			SetupItemMode();
		}

		/// <summary>
		/// Maps the checked radio to the items' mode, and with none checked the mode becomes
		/// StopLossTakeProfitOnly. It is ignored before loading finishes or without items, and once
		/// loading has finished the three radios must be registered.
		/// </summary>
		private void SetupItemMode()
		{
			if (_ordersLoaded && Controller.Items != null)
			{
				if (_radioButtonRelatedOrderNone.Checked)
				{
					Controller.Items.Mode = OrderTradeLogicMode.Primary;
				}
				else if (_radioButtonRelatedOrdersIfDone.Checked)
				{
					Controller.Items.Mode = OrderTradeLogicMode.IfDoneOco;
				}
				else if (_radioButtonRelatedOrdersOco.Checked)
				{
					Controller.Items.Mode = OrderTradeLogicMode.Oco;
				}
				else
				{
					Controller.Items.Mode = OrderTradeLogicMode.StopLossTakeProfitOnly;
				}
			}
		}

		/// <summary>
		/// A validation change can enable or disable sending and preview.
		/// </summary>
		private void ItemsValidationResultChanged(object sender, System.EventArgs e)
		{
			UpdateActionButtons();
			UpdatePreviewButton();
		}
		#region DragAndDrop and Panels resizing
		/// <summary>
		/// Offers a copy effect only for data that CanDropOrPaste accepts.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs e)
		{
			e.Effect = CanDropOrPaste(e.Data) ? DragDropEffects.Copy : DragDropEffects.None;
		}

		/// <summary>
		/// The drop is applied only while the instrument may change, and the base handler runs
		/// either way.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			if (CanSelectInstruments)
				DoDropOrPaste(e.Data);
			base.OnDragDrop(e);
		}

		/// <summary>
		/// A collapsed panel takes its details out of the tab order, and the stacked size is
		/// recomputed.
		/// </summary>
		protected void InfomationPanelCollapsedChanged(object sender, System.EventArgs e)
		{
			_infomationDetails.TabStop = !_infomationPanel.Collapsed;
			UpdatePreferredSize();
		}

		/// <summary>
		/// The panel height is its minimum plus, when expanded, the details height and vertical
		/// margin. For example, 20 + 100 + 6 gives 126 when expanded and 20 when collapsed. The
		/// size is recomputed only when the height changes.
		/// </summary>
		protected void InfomationDetailsSizeChanged(object sender, System.EventArgs e)
		{
			if (_infomationPanel == null) return;

			int heightNeeded = _infomationPanel.MinimumHeight;
			if (!_infomationPanel.Collapsed)
			{
				heightNeeded += _infomationDetails.GetHeight();
				heightNeeded += _infomationDetails.Margin.Vertical;
			}
			if (_infomationPanel.Height != heightNeeded)
			{
				_infomationPanel.Height = heightNeeded;
				UpdatePreferredSize();
			}
		}
		
		/// <summary>
		/// A collapsed greeks panel takes its details out of the tab order, and the stacked size is
		/// recomputed.
		/// </summary>
		protected void GreeksPanelCollapsedChanged(object sender, System.EventArgs e)
	    {
            _greeksDetails.TabStop = !_greeksPanel.Collapsed;
			UpdatePreferredSize();
        }

		/// <summary>
		/// Computes the greeks panel height the same way as InfomationDetailsSizeChanged: the
		/// minimum plus, when expanded, the details height and margin.
		/// </summary>
		protected void GreeksDetailsSizeChanged(object sender, System.EventArgs e)
	    {
            if (_greeksPanel == null) return;

            int heightNeeded = _greeksPanel.MinimumHeight;
            if (!_greeksPanel.Collapsed)
            {
                heightNeeded += _greeksDetails.GetHeight();
                heightNeeded += _greeksDetails.Margin.Vertical;
            }
            if (_greeksPanel.Height != heightNeeded)
            {
                _greeksPanel.Height = heightNeeded;
				UpdatePreferredSize();
            }
        }
		#endregion
		#region  UI event handlers		
		/// <summary>
		/// Only the CostIfFilled row acts as a link. It launches the trading-conditions module
		/// maximized, with the trade logic's account (or an empty string) and its instrument when
		/// one is set.
		/// </summary>
		private void RowLinkClicked(object sender, Controls.InformationDetails.RowDoubleClickedEventArgs e)
		{
			if (e.ClickedRow == "CostIfFilled")
			{
				ModuleParameters p = new ModuleParameters { Account = OrderTradeLogic.Account ?? string.Empty };
				if (OrderTradeLogic.Instrument != null)
					p.Instruments.Add(OrderTradeLogic.Instrument);

				((IShell)Shell).LaunchModule("MyAccount.Reports.TradingConditions", p, LaunchState.Maximized, ModuleStatistics, Helpers.ModuleLaunchHelper.LocationOf(this));
			}
		}

		#region Context Menu related
		/// <summary>
		/// Adds the current instrument to the favorites; with no instrument nothing happens.
		/// </summary>
		private void ContextMenuAddToFavorites_OnClick(object sender, System.EventArgs e)
		{
			if (Controller.Items.Instrument != null)
			{
				((IShell)Shell).Instruments.AddInstrumentToFavorite(Controller.Items.Instrument);
			}
		}

		/// <summary>
		/// Opens a modal dialog for the instrument's amounts, limited to the order types the trade
		/// logic supports; the dialog is disposed when it closes.
		/// </summary>
		private void ContextMenuEditAmounts_OnClick(object sender, System.EventArgs e)
		{
			using (EditAmountsForm form = new EditAmountsForm(Controller.Items.Instrument, Controller.Items.TradeSubType, new Func<OrderType, bool>(Controller.Items.TradeLogic.IsSupportedOrderType), false, AmountInputFormat.Units))
				form.ShowDialog();
		}

		/// <summary>
		/// Copies the instrument's persisted data to the clipboard; with no instrument nothing is
		/// copied.
		/// </summary>
		private void ContextMenuEditCopy_OnClick(object sender, System.EventArgs e)
		{
			if (Controller.Items.Instrument != null)
			{
				DragAssist da = new DragAssist();
				da.Add(Controller.Items.Instrument.GetPersistData());
				da.DoClipboard();
			}
		}

		/// <summary>
		/// Uses the same gate as a drop, so only a new order accepts a pasted instrument.
		/// </summary>
		private void ContextMenuEditPaste_OnClick(object sender, System.EventArgs e)
		{
			if (CanSelectInstruments)
				DoDropOrPaste(Clipboard.GetDataObject());
		}

		/// <summary>
		/// Launches the module chosen in the menu with the current instrument, allocation key and
		/// account, plus the selector's client id.
		/// </summary>
		private void ContextMenuModule_OnClick(object sender, System.EventArgs e)
		{
            UIHelper.LaunchModule(sender as ToolStripMenuItem, Controller.Items.Instrument, Controller.Items.AllocationKey, Controller.Items.Account, 0, ModuleStatistics, Helpers.ModuleLaunchHelper.LocationOf(this), clientId: _accountSelector.SelectedClientId);
        }

		private void ContextMenuSelectInstrument_OnClick(object sender, System.EventArgs e)
		{
			if (_instrumentSelector != null)
				_instrumentSelector.ShowSelector();
		}
		#endregion
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Container that owns the validation providers and the timer created in
		/// InitializeComponent.
		/// </summary>
		private IContainer components;
		/// <summary>
		/// Form-level provider whose validator is Controller.Items; the four below collect the
		/// errors of the primary, take-profit, stop-loss and OCO adapters.
		/// </summary>
		protected ValidationProvider validationProvider;
		protected ValidationProvider validationProviderPrimary;
		protected ValidationProvider validationProviderSecondaryLimitOrder;
		protected ValidationProvider validationProviderSecondaryStopOrder;
	    protected ValidationProvider validationProviderOco;
		/// <summary>
		/// One-second timer that is started and stopped through the position cache helper; each
		/// tick refreshes the positions list.
		/// </summary>
		private System.Windows.Forms.Timer timer;

		/// <summary>
		/// Sets the first panel layout from the launch parameters before any items exist. The
		/// summary is shown for an existing order or position and the account/instrument panel
		/// otherwise. The order and related panels appear unless a position is given, and the
		/// if-done or OCO panel appears when requested.
		/// </summary>
		protected override void OnLoad(System.EventArgs e)
		{
			SetPanelVisibilities(Parameters.IsOrderIdValid || Parameters.IsPositionIdValid, // Summary Panel
				!(Parameters.IsOrderIdValid || Parameters.IsPositionIdValid), // Panel Account Instrument
				false, 
				!Parameters.IsPositionIdValid, // Panel Order
				!Parameters.IsPositionIdValid, // panelRelatedOrders
				Parameters.TakeProfitOrderActive || Parameters.StopLossOrderActive, // panelIfDoneOrders
				Parameters.OcoOrderActive); // panelOcoOrder
		    UpdatePreferredSize();
		}
		/// <summary>
		/// Creates the five validation providers, all bound to this form, and the timer with a 1000
		/// ms interval wired to TimerTick; the timer is not started here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.validationProvider = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
			this.validationProviderPrimary = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
			this.validationProviderSecondaryLimitOrder = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
			this.validationProviderSecondaryStopOrder = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.validationProviderOco = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.timer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.validationProviderPrimary)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.validationProviderSecondaryLimitOrder)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.validationProviderSecondaryStopOrder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderOco)).BeginInit();
			this.SuspendLayout();
			// 
			// validationProvider
			// 
			this.validationProvider.ContainerControl = this;
			// 
			// validationProviderPrimary
			// 
			this.validationProviderPrimary.ContainerControl = this;
			// 
			// validationProviderSecondaryLimitOrder
			// 
			this.validationProviderSecondaryLimitOrder.ContainerControl = this;
			// 
			// validationProviderSecondaryStopOrder
			// 
			this.validationProviderSecondaryStopOrder.ContainerControl = this;
            // 
            // validationProviderOco
            // 
            this.validationProviderOco.ContainerControl = this;
			// 
			// timer
			// 
			this.timer.Interval = 1000;
			this.timer.Tick += new System.EventHandler(this.TimerTick);
			// 
			// OrdersFormBase
			// 
			this.Name = "OrdersFormBase";
			((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.validationProviderPrimary)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.validationProviderSecondaryLimitOrder)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.validationProviderSecondaryStopOrder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderOco)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
