/*
 * Hosts a forex trading module with two separate trade logic objects: one executes immediate spot
 * or forward trades, the other builds orders with a preview step. The constructor freezes the UI
 * and wires linking notifications. ModuleInitialize then creates the logics and alerters, imports
 * parameters, attaches validation and calls InitializeFromModuleProperties. That method pushes
 * saved settings into both logics between BeginInit and EndInit. Panel visibility and collapse
 * states are applied afterwards in UpdatePanelUIState, which is queued to run later on the
 * control's thread and unfreezes the UI. Dispose unhooks and releases the alerters, both logics
 * and the client information service.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
	#region Namespace Imports

	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Windows.Forms;
	using Dalneza.Mits2.Communication;
	using Dalneza.Mits2.Communication.Clients;
	using Dalneza.FrontEnd.ClientStation.Controls;
	using Dalneza.FrontEnd.ClientStation.Helpers;
	using Dalneza.FrontEnd.ClientStation.Netting;
	using Dalneza.FrontEnd.ClientStation.Types;

	#endregion

	///<summary>
	/// Advanced forex trading module containing panel to execute forex trades and place forex orders.
	///</summary>
	public partial class ForexAdvancedTrade : ModulePlugIn
	{
		#region Constants

		/// <summary>
		/// Used when no valid instrument is saved; it is looked up as a spot instrument with OTC
		/// instruments included.
		/// </summary>
		private const string DefaultCross = "EURUSD";
		/// <summary>
		/// An instrument counts as compatible when its type shares any bit with Spot or Forward;
		/// the same mask also limits the accounts offered by the account selector.
		/// </summary>
		private const InstrumentTypes CodeCompatibleInstrumentTypes = ( InstrumentTypes.Spot | InstrumentTypes.Forward );

		#endregion Constants

		#region Fields

		/// <summary>
		/// Hides the base member; it holds the base Properties cast with "as", so it is null if
		/// Properties does not implement IModuleProperties.
		/// </summary>
		private new readonly IModuleProperties _moduleProperties;
		/// <summary>
		/// Drives immediate trades; validationProvider reports its errors.
		/// </summary>
		private IForexTradeLogic _tradeLogic;
		/// <summary>
		/// Drives order placement; validationProviderOrders reports its errors, so order state
		/// never mixes with spot trade state.
		/// </summary>
		private IForexTradeLogic _tradeLogicOrders;
		private double _previousDefaultAmount = -1;
		private INetOrdersAlerter _netOrdersAlerter;
		private NetOrders _currentNetOrders;
		private ITradeMakerAlerter _tradeMakerAlerter;
		private IInstrumentStateProvider _instrumentStateProvider;
		private readonly string _labelSpotAmountNormal;
		private readonly string _labelOrderAmountNormal;
		/// <summary>
		/// True from construction until UpdatePanelUIState has applied the panel states.
		/// </summary>
		private bool _freezeUIFrame;
		private IClientInformation _clientInformation;
		private byte _allocationPreviewFlags;
		/// <summary>
		/// Re-entry guard for UpdatePanelUIState, reset in its finally block.
		/// </summary>
		private bool _updateingPanelUIState;
		/// <summary>
		/// Set to the module itself so UpdatePanelUIState can be posted with BeginInvoke.
		/// </summary>
		private readonly ISynchronizeInvoke _synchronizeInvoke;

		/// <summary>
		/// Set when the saved instrument was missing or invalid and DefaultCross was substituted.
		/// </summary>
		private bool _usingDefaultInstrument;
		private readonly IModuleLinkingNotificationHelper<InstrumentContract> _instrumentNotifier;
		private readonly IModuleLinkingNotificationHelper<Account> _accountNotifier;
		private readonly IModuleLinkingNotificationHelper<AllocationKeyInfo> _allocationKeyNotifier;

		#endregion Fields

		#region Designer Fields

		private SummaryPanel panelAccountInstrument;
		private MinSizePanel panelTrading;
		private CollapsiblePanel panelOrders;
		private PriceControl priceBid;
		private PriceControl priceAsk;
		private Button buttonJoinBid;
		private Button buttonJoinOffer;
		private Button buttonSellBid;
		private Button buttonBuyOffer;
		private Label labelSpotValueDate;
		private ColorProvider colorProvider;
		private TextBox textBoxValueDate;
		private Label labelInstrument;
		private Label labelSpotAmount;
		private TextBox textBoxSpotCost;
		private TextBox textBoxNetPosition;
		private Label labelOrderType;
		private Label labelOrderAmount;
		private Label labelOrderPrice;
		private LinkLabel labelOrderCost;
		private Label labelOrderDuration;
		private TextBox textBoxOrderCost;
		private LinkLabel labelSpotCost;
		private PriceUpDown priceUpDownOrderPrice;
		private PriceUpDown priceUpDownStopLimit;
		private Label labelStopLimit;
		private Label labelNetPosition;
		private Panel panelPriceAndButtons;
		private Button buttonPlaceOrder;
		private Label labelBuySell;
		private OrderDurationSelector orderDurationSelector;
		private PriceUpDown priceUpDownOrderPriceDistance;
		private OrderTypeSelector orderTypeSelector;
		private BuySellSelector buySellSelector;
		private Label labelTrailingStep;
		private PriceUpDown priceUpDownTrailingStep;
		private Label labelOrderPriceDistance;
		private TextBox textBoxOrderPrice;
		private TextBox textBoxOrderPriceDistance;
		private LinkIndicator linkIndicatorOrderPrices;
		private TextBox textBoxStopLimit;
		private Panel panelAdvTradeControls;
		private CollapsiblePanel panelInformation;
		private TextBox textBoxDayLowAsk;
		private Label labelDayLowAsk;
		private TextBox textBoxDayHighBid;
		private Label labelDayHighBid;
		private Label labelPercentChange;
		private TextBox textBoxPercentChange;
		private ValidationProvider validationProvider;
		private ValidationProvider validationProviderOrders;
		private Label labelPlaceholder;
		private AmountSelector amountSpot;
		private AmountSelector amountOrder;
		private ForexCrossSelector instrumentSelector;
		private ClientAccountSelector clientAccountSelector;
		private SpreadLabel spreadLabel1;
		private Label labelValueDate;
		private TextBox textBoxSpotAsk;
		private Label labelSpotPrice;
		private TextBox textBoxSpotBid;
		private TextBox textBoxSwapAsk;
		private Label labelSwapPrice;
		private TextBox textBoxSwapBid;
		private MinSizePanel panelForwardInfo;
		private Panel panelJoinButtons;
		private Panel panelPriceButtons;
		private Panel panelTradeButtons;
		private ValueDateSelectorSimple valueDateSelectorSimple;
		private Panel panelOrderControls;
		private CheckBox checkBoxAddRelatedOrders;
		private MinSizePanel panelAddRelatedOrders;
		private SummaryPanel panelTradeSummary;
		private Panel panelValueDate;
		private CollapsiblePanel panelMarketDepth;
		private Panel panelPriceAndButtonsOuter;
		private MinSizePanel panelAllocationKey;
		private AllocationKeySelector allocationKeySelector;
		private Label labelAllocation;
		private MinSizePanel panelOrderAllocationKey;
		private AllocationKeySelector allocationKeySelectorOrders;
		private Label labelAllocationKeyOrders;
		private MaxSlippageSelector maxSlippage;
		private Panel panelMaxSlippage;
		private Panel panelPriceButtonsBackground;
		private Panel panelMaxSlippageBackground;
		private MarketDepth marketDepth;
		private Button buttonEnable;

		#endregion Designer Fields

		/// <summary>
		/// Gets value indicating whether AllocationPanel should be visible
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		protected internal bool AllocationPanelVisible
		{
			// This returns false while the account selector holds no account.
			get { return clientAccountSelector.SelectedAccount != null && clientAccountSelector.SelectedAccount.IsPreAllocationAccount; }
		}

		/// <summary>
		/// Decides whether related orders may be added to a trade.
		/// </summary>
		private bool EnableAddRelatedOrders
		{
			get
			{
				// True only for an FxSpot instrument, with the allocation panel hidden, whose
				// relation types for the current trade subtype include OC or OTC; for example, a
				// mask result of OC alone is non-zero and so gives true.
				return _tradeLogic.Instrument != null &&
				       ((Instrument) _tradeLogic.Instrument).Type == InstrumentTypes.FxSpot &&
				       !this.AllocationPanelVisible &&
				       ( _tradeLogic.Instrument.GetOrderRelationTypes( _tradeLogic.TradeSubType ) & ( OrderRelationTypes.OC | OrderRelationTypes.OTC ) ) != OrderRelationTypes.None;
			}
		}

		/// <summary>
		/// Creates forex advanced trade module.
		/// </summary>
		public ForexAdvancedTrade()
		{
			// Keeps the frame frozen until the deferred panel update has run.
			_freezeUIFrame = true;
			// Cached before InitializeComponent so the field is available to any code that runs
			// during designer setup.
			_moduleProperties = this.Properties as IModuleProperties;
			_synchronizeInvoke = this;
			InitializeComponent();
			// Declares the designer's 6x13 font baseline so the layout scales with the actual
			// font.
			this.AutoScaleDimensions = new SizeF( 6F, 13F );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ModulePreferredSize = new ModuleSize( 400, 585 );
			// Keeps the designer texts of both amount labels so they can be restored after being
			// changed.
			_labelSpotAmountNormal = labelSpotAmount.Text;
			_labelOrderAmountNormal = labelOrderAmount.Text;
			ModuleSetToolTip( linkIndicatorOrderPrices, ClientStation.Strings.ToolTipTrailingStopLinkIndicator );
			ModuleSetToolTip( textBoxNetPosition, ClientStation.Strings.TooltipNetPosition );
			// Each helper routes incoming module-linking notifications of its type to the given
			// handler.
			_instrumentNotifier = new ModuleLinkingNotificationHelper<InstrumentContract>( HandleInstrumentContractNotification );
			_accountNotifier = new ModuleLinkingNotificationHelper<Account>( SelectAccount );
			_allocationKeyNotifier = new ModuleLinkingNotificationHelper<AllocationKeyInfo>( HandleAllocationKeyNotification );
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources;
		/// false to release only unmanaged resources.</param>
		protected override void Dispose( bool disposing )
		{
			// Runs whether or not disposing is true; handlers are detached before Dispose so no
			// alerter event reaches a module being torn down.
			if ( _netOrdersAlerter != null )
			{
				_netOrdersAlerter.UserError -= NetOrdersAlerter_UserError;
				_netOrdersAlerter.SomethingChanged -= NetOrdersAlerter_SomethingChanged;
				_netOrdersAlerter.Dispose();
				_netOrdersAlerter = null;
			}
			// The designer container is released only on explicit disposal, and only once.
			if ( disposing && ( !IsDisposed ) )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			// Each reference is nulled after release, so a second Dispose call skips these blocks.
			if ( _tradeLogic != null )
			{
				_tradeLogic.Dispose();
				_tradeLogic = null;
			}
			if ( _tradeLogicOrders != null )
			{
				_tradeLogicOrders.Dispose();
				_tradeLogicOrders = null;
			}
			// This shares its object with _tradeMakerAlerter, which is disposed just below, so
			// here the reference is only dropped.
			_instrumentStateProvider = null;
			if ( _tradeMakerAlerter != null )
			{
				_tradeMakerAlerter.Dispose();
				_tradeMakerAlerter = null;
			}
			if ( _clientInformation != null )
			{
				// Removes every subscription this module made before the service itself is
				// disposed.
				_clientInformation.UnsubscribeAll( this );
				_clientInformation.Dispose();
				_clientInformation = null;
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Initializes all component controls and tries to configure them according to the settings provided by ModuleProperties
		/// </summary>
		protected override void ModuleInitialize()
		{
			// Non-critical failures are logged and swallowed, which can leave the module only
			// partly initialized; critical exceptions are rethrown.
			try
			{
				// trade logics
				_tradeLogic = new ForexTradeLogic( ServiceProvider, this ) { EnableNoAccountSelection = true };
				// A second, independent instance, so order settings such as side or price never
				// overwrite the spot trade state.
				_tradeLogicOrders = new ForexTradeLogic( ServiceProvider, this ) { EnableNoAccountSelection = true };

				_netOrdersAlerter = new NetOrdersAlerter( ServiceProvider, true );
				// One alerter object serves as both the trade maker alerter and the instrument
				// state provider.
				var alerter = new TradeMakerAlerter( this.Shell, ServiceProvider );
				_tradeMakerAlerter = alerter;
				_instrumentStateProvider = alerter;

				SubscribeEvents();
				_clientInformation = ServiceProvider.GetService<IClientInformation>();
				UIHelper.SetupPriceControl( priceBid );
				UIHelper.SetupPriceControl( priceAsk );
				priceBid.LinkLabelVisible = false;
				priceAsk.LinkLabelVisible = false;
				marketDepth.MarketDepthClicked += MarketDepth_Clicked;
				marketDepth.SubscriptionRequiredLinkClicked += MarketDepth_SubscriptionRequiredLinkClicked;


				// Parameters are imported before validation and InitializeFromModuleProperties
				// read module properties.
				_moduleProperties.ImportParameters( Parameters );
				panelAccountInstrument.SummaryBackColor = 
					panelTradeSummary.SummaryBackColor = 
					ClientStation.Resources.GetColor( ColorType.SummaryPanelBackground );

				// Attaches the validators to both logics before saved values are pushed into them.
				InitializeValidation();
				// The selector must be initialized before InitializeFromModuleProperties selects
				// the saved instrument.
				instrumentSelector.Initialize( this.Shell, _instrumentStateProvider, this.Shell.Instruments, ForexOptionStrategyTypes.Outright, Shell.EditMode );
				InitializeFromModuleProperties();
				UIHelper.SetupBuySell( labelBuySell, buySellSelector );

				UIHelper.SetupSpreadLabel( spreadLabel1 );
				spreadLabel1.Visible = Shell.Settings.ShowForexSpread;

				// Queued on the control's thread rather than called directly, so the panel states
				// are applied only after ModuleInitialize has returned.
				_synchronizeInvoke.BeginInvoke( new System.Windows.Forms.MethodInvoker( UpdatePanelUIState ), null );
			}
			catch ( Exception exc )
			{
				if ( Util.IsCriticalException( exc ) )
					throw;
				Log.Error( "ForexAdvancedTrade.ModuleInitialize() - failed to initialize module", exc );
			}
		}

		/// <summary>
		/// Maps each validation key to the control that shows its error icon. Account and
		/// Instrument map to the same shared selectors in both providers. The empty key collects
		/// errors not tied to a property: on amountSpot for trades and on buttonPlaceOrder for
		/// orders.
		/// </summary>
		private void InitializeValidation()
		{
			// spot trading validation
			validationProvider.Validator = _tradeLogic;
			UIHelper.InitializeValidationProvider( validationProvider );
			validationProvider.AddMapping( "Account", clientAccountSelector.AccountSelector, ErrorIconAlignment.MiddleLeft, 2 );
			validationProvider.AddMapping( "AllocationKey", allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2 );
			validationProvider.AddMapping( "PositionBuildUp", allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2 );
			validationProvider.AddMapping( "Instrument", instrumentSelector, ErrorIconAlignment.MiddleLeft, 2 );
			validationProvider.AddMapping( "Amount", amountSpot, ErrorIconAlignment.MiddleLeft, 2 );
			validationProvider.AddMapping( "ForwardDate", valueDateSelectorSimple, ErrorIconAlignment.MiddleLeft, 2 );
			validationProvider.AddMapping( "MarketPrice", panelPriceAndButtons, ErrorIconAlignment.MiddleLeft, 2 );
			validationProvider.AddMapping( String.Empty, amountSpot, ErrorIconAlignment.MiddleLeft, 2 );
			// order trading validation
			validationProviderOrders.Validator = _tradeLogicOrders;
			UIHelper.InitializeValidationProvider( validationProviderOrders );
			validationProviderOrders.AddMapping( "Account", clientAccountSelector.AccountSelector, ErrorIconAlignment.MiddleLeft, 2 );
			validationProviderOrders.AddMapping( "AllocationKey", allocationKeySelectorOrders, ErrorIconAlignment.MiddleLeft, 2 );
			validationProviderOrders.AddMapping( "PositionBuildUp", allocationKeySelectorOrders, ErrorIconAlignment.MiddleLeft, 2 );
			validationProviderOrders.AddMapping( "Instrument", instrumentSelector, ErrorIconAlignment.MiddleLeft, 2 );
			validationProviderOrders.AddMapping( "Amount", amountOrder, ErrorIconAlignment.MiddleLeft, 2 );
			validationProviderOrders.AddMapping( "BuySell", buySellSelector, ErrorIconAlignment.MiddleLeft, 2 );
			validationProviderOrders.AddMapping( "OrderType", orderTypeSelector, ErrorIconAlignment.MiddleLeft, 2 );
			validationProviderOrders.AddMapping( "OrderDuration", orderDurationSelector, ErrorIconAlignment.MiddleLeft, 2 );
			validationProviderOrders.AddMapping( "OrderPrice", priceUpDownOrderPrice, ErrorIconAlignment.MiddleLeft, 2 );
			validationProviderOrders.AddMapping( "TrailingStopPriceDistance", priceUpDownOrderPriceDistance, ErrorIconAlignment.MiddleLeft, 2 );
			validationProviderOrders.AddMapping( "TrailingStopPriceChangeThreshold", priceUpDownTrailingStep, ErrorIconAlignment.MiddleLeft, 2 );
			validationProviderOrders.AddMapping( String.Empty, buttonPlaceOrder, ErrorIconAlignment.MiddleLeft, 2 );
			validationProviderOrders.AddMapping( "PriceLevel2", priceUpDownStopLimit, ErrorIconAlignment.MiddleLeft, 2 );
		}

		private void UpdatePanelUIState()
		{
			// Returns at once if an update is already running, for example when changing
			// visibility raises events that call back into this method.
			if ( _updateingPanelUIState )
				return;
			try
			{
				_updateingPanelUIState = true;

				// Layout is suspended and the module hidden while panels are shown and collapsed,
				// then made visible again once the preferred size is set.
				SuspendLayout();
				Visible = false;

				ShowPanel( panelTrading, _moduleProperties.PanelTradingVisible );
				ShowPanel( panelMarketDepth, _moduleProperties.PanelMarketDepthVisible );
				ShowPanel( panelOrders, _moduleProperties.PanelOrdersVisible );
				ShowPanel( panelInformation, _moduleProperties.PanelInformationVisible );
				ShowPanel( panelForwardInfo, _moduleProperties.PanelForwardInfoVisible );
				ShowPanel( panelAddRelatedOrders, _moduleProperties.PanelAddRelatedOrdersVisible );
				ShowPanel( panelAllocationKey, AllocationPanelVisible );
				// The order allocation panel appears only when allocation applies and the orders
				// panel is expanded.
				ShowPanel( panelOrderAllocationKey, AllocationPanelVisible && !_moduleProperties.PanelOrdersCollapsed );

				panelAccountInstrument.Collapsed = _moduleProperties.PanelAccountCollapsed;
				panelTradeSummary.Collapsed = _moduleProperties.PanelTradeSummaryCollapsed;
				// Gives the market depth control and its panel the same collapsed state.
				marketDepth.Collapsed = panelMarketDepth.Collapsed = _moduleProperties.PanelMarketDepthCollapsed;
				panelOrders.Collapsed = _moduleProperties.PanelOrdersCollapsed;
				panelInformation.Collapsed = _moduleProperties.PanelInformationCollapsed;
				UpdateAccountInstrumentPanelText();
				UpdateAddRelatedOrder();

				// Cleared before UpdatePreferredSize, so the size is computed with the frame
				// unfrozen.
				_freezeUIFrame = false;
				UpdatePreferredSize();
				Visible = true;

				ResumeLayout( true );
			}
			finally
			{
				_updateingPanelUIState = false;
			}
		}

		/// <summary>
		/// Initializes logic, selectors and button panels
		/// </summary>
		protected internal void InitializeFromModuleProperties()
		{
			try
			{
				// Both logics take their settings in a batch; the finally block makes sure they
				// leave init mode even if an ArgumentException is thrown.
				_tradeLogic.BeginInit();
				_tradeLogicOrders.BeginInit();

				// On the first call the events are wired and the selector is initialized; later
				// calls only reselect the account, so handlers are not subscribed twice.
				if ( !clientAccountSelector.IsInitialized )
				{
					clientAccountSelector.ManualSizingRequired += clientAccountSelector_ManualSizingRequired;
					clientAccountSelector.ClientSelected += clientAccountSelector_ClientSelected;
					clientAccountSelector.Initialize( _clientInformation, CodeCompatibleInstrumentTypes,
													  _moduleProperties.Account, _moduleProperties.ClientId, -3 );
				}
				else
				{
					clientAccountSelector.SetSelectedAccountId( _moduleProperties.Account );
				}

				var allowAllocationPreview = Shell.IsFeatureEnabled( ClientStationFeature.PreviewPositionBuildUp );
				allocationKeySelector.ClientInformation = _clientInformation;
				allocationKeySelector.PreviewButtonVisible = allowAllocationPreview;
				allocationKeySelectorOrders.ClientInformation = _clientInformation;
				allocationKeySelectorOrders.PreviewButtonVisible = allowAllocationPreview;

				// The allocation selectors get the account only when a saved account id exists.
				if ( !String.IsNullOrEmpty( _moduleProperties.Account ) )
				{
					allocationKeySelector.Account = clientAccountSelector.SelectedAccount;
					allocationKeySelectorOrders.Account = clientAccountSelector.SelectedAccount;
				}

				// Only a positive saved key id is looked up.
				if ( _moduleProperties.AllocationKeyId > 0 )
				{
					allocationKeySelector.SelectedAllocationKey = _clientInformation.GetAllocationKey( _moduleProperties.AllocationKeyId );
					allocationKeySelectorOrders.SelectedAllocationKey = _clientInformation.GetAllocationKey( _moduleProperties.AllocationKeyId );
				}

				// A missing or invalid instrument is replaced by DefaultCross as spot. A tradable
				// one whose type shares no bit with Spot or Forward is replaced by the spot
				// instrument of the same symbol; for example, a type with neither bit gives None
				// when masked and so is switched.
				if ( _moduleProperties.Instrument == null || !_moduleProperties.Instrument.IsValid )
				{
					_moduleProperties.Instrument = this.Shell.Instruments.GetInstrument( DefaultCross, InstrumentTypes.Spot, InstrumentOptions.IncludeOtc );
					_usingDefaultInstrument = true;
				}
				else if ( !_moduleProperties.Instrument.IsTradable || ( ( ( Instrument ) _moduleProperties.Instrument ).Type & CodeCompatibleInstrumentTypes ) == InstrumentTypes.None )
				{ // silently switch to another type
					_moduleProperties.Instrument = this.Shell.Instruments.GetInstrument( ( ( Instrument ) _moduleProperties.Instrument ).Symbol, InstrumentTypes.Spot, InstrumentOptions.IncludeOtc );
				}

				_tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
				_tradeLogicOrders.IsTradingEnabled = Shell.IsTradingEnabled;

				_tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
				_tradeLogicOrders.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
				_tradeLogic.ResetAllocationKeyAfterTrade = true;
				_tradeLogicOrders.ResetAllocationKeyAfterTrade = true;
				// Trades execute directly, while orders go through a preview; neither mode has a
				// timeout.
				_tradeLogic.TradeMode = TradeMode.SingleInstrumentSimpleNoTimeout;
				_tradeLogicOrders.TradeMode = TradeMode.SingleInstrumentWithPreviewNoTimeout;
				_tradeLogicOrders.TrailingStopMode = _moduleProperties.OrderTrailingStopMode;
				// The trade feed runs only when the information panel is both visible and
				// expanded.
				_tradeLogic.EnableTradeFeed = _moduleProperties.PanelInformationVisible && !_moduleProperties.PanelInformationCollapsed;
				// Both the trade feed and market depth for orders follow the market depth panel's
				// visibility.
				_tradeLogicOrders.EnableTradeFeed = _tradeLogicOrders.EnableMarketDepth = _moduleProperties.PanelMarketDepthVisible;

				// initialize trading logic
				_tradeLogic.BuySell = BuySellType.Buy; // start with Buy side
				// The saved forward date is passed along with the instrument.
				SelectInstrument( _moduleProperties.Instrument, false, _moduleProperties.ForwardDate );
				this.UpdateAmounts( _moduleProperties.Amount, _moduleProperties.OrderAmount );

				// An unsupported saved duration is ignored and the logic keeps its current
				// duration; the spot logic uses AdvancedTradeOrderDuration, while orders also use
				// the expiry date and period.
				if ( _tradeLogic.IsSupportedOrderDuration( _moduleProperties.AdvancedTradeOrderDuration ) )
					_tradeLogic.OrderDuration = new OrderDuration( _moduleProperties.AdvancedTradeOrderDuration );

				if ( _tradeLogicOrders.IsSupportedOrderType( _moduleProperties.OrderType ) )
					_tradeLogicOrders.OrderType = _moduleProperties.OrderType;
				if ( _tradeLogicOrders.IsSupportedOrderDuration( _moduleProperties.OrderDuration ) )
					_tradeLogicOrders.OrderDuration = new OrderDuration( _moduleProperties.OrderDuration,
					                                                     _moduleProperties.OrderExpiryDate,
					                                                     _moduleProperties.OrderDurationPeriod );
				// None means no side was saved, so the order logic keeps its current side.
				if ( _moduleProperties.OrderBuySell != BuySellType.None )
					_tradeLogicOrders.BuySell = _moduleProperties.OrderBuySell;

				// The saved price is applied to the control and the logic only when it is valid
				// for the chosen instrument.
				if ( PriceHelper.IsValidPriceValueForInstrument( _moduleProperties.OrderPrice, _moduleProperties.Instrument, false ) )
				{
					priceUpDownOrderPrice.Price = _moduleProperties.OrderPrice;
					_tradeLogicOrders.OrderPrice = _moduleProperties.OrderPrice;
				}
				// Each slippage setting is applied only when one is saved: HasValue for the flag,
				// not None for the format and not NaN for the value.
				if ( _moduleProperties.UseMaxSlippage.HasValue )
					_tradeLogic.UseMaxSlippage = _moduleProperties.UseMaxSlippage.Value;
				if ( _moduleProperties.MaxSlippageFormat != DistanceFormat.None )
					_tradeLogic.MaxSlippageFormat = _moduleProperties.MaxSlippageFormat;
				if ( !double.IsNaN( _moduleProperties.MaxSlippageValue ) )
					_tradeLogic.MaxSlippageValue = _moduleProperties.MaxSlippageValue;

			}
			catch ( ArgumentException exc )
			{
				Log.Warn( "ForexAdvancedTrade.ModuleInitialize() - invalid module settings/parameters", exc );
			}
			finally
			{
				_tradeLogic.EndInit();
				_tradeLogicOrders.EndInit();
			}

			// Runs after EndInit, so the controls reflect the final state of the logics.
			UpdateControlsFromTradeLogic();
			UpdatePriceButtonTooltips();
			// Turned on last, so writes made during initialization, such as replacing Instrument,
			// happen before notification is enabled.
			_moduleProperties.EnableNotify = true;
		}

		#region Control Events
		#region Account, Instrument Selectors

		private void clientAccountSelector_ClientSelected( object sender, EventArgs e )
		{
			// Stores the chosen client in the module properties so it is saved with the module.
			_moduleProperties.ClientId = clientAccountSelector.SelectedClientId;
		}
		#endregion Account, Instrument Selectors
		#endregion Control Events
	}
}
