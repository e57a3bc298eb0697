/*
 * Implements a Windows Forms module for futures trading with two panels. One places an immediate
 * trade, which is set to spot mode, and the other enters orders. Each panel is backed by its own
 * FuturesTradeLogic and its own ValidationProvider, and both share a single client/account
 * selector and an instrument selector. ModuleInitialize creates the logic objects, the alerter and
 * the client information service, then imports parameters into the module properties and wires up
 * selectors and validation. It then calls InitializeFromModuleProperties and posts
 * UpdatePanelUIState to run later. InitializeFromModuleProperties loads every preset between
 * BeginInit and EndInit on both logics and is run again when the tab is reused. Dispose detaches
 * and releases the alerter, both logics and the client information service.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Properties;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class FuturesAdvancedTrade : ModulePlugIn
    {
        //////////////////////////////////////////////////////////////////////////////////
        // Constants
        //////////////////////////////////////////////////////////////////////////////////

        private const InstrumentTypes CodeCompatibleInstrumentTypes = InstrumentTypes.Futures;


        //////////////////////////////////////////////////////////////////////////////////
        // Members
        //////////////////////////////////////////////////////////////////////////////////

        private readonly ModuleProperties _moduleProperties;
        /// <summary>
        /// Logic behind the immediate-trade panel: set to TradeMode.Spot, checked by
        /// validationProvider, and its MaxAmount is the upper bound of amountAdv.
        /// </summary>
        private FuturesTradeLogic _tradeLogic;
        /// <summary>
        /// Second logic, in TradeMode.Orders, so the order panel keeps its own buy/sell, amount,
        /// type, duration and prices apart from the immediate-trade panel; checked by
        /// validationProviderOrders and bounding amountOrder.
        /// </summary>
        private FuturesTradeLogic _tradeLogicOrders;
        /// <summary>
        /// Starts true and is set to false by UpdatePanelUIState just before UpdatePreferredSize is
        /// called.
        /// </summary>
        private bool _freezeUIFrame = true;
        /// <summary>
        /// Created in ModuleInitialize; Dispose removes the UserError and SomethingChanged handlers
        /// before disposing it.
        /// </summary>
        private INetOrdersAlerter _netOrdersAlerter;
        private NetOrders _currentNetOrders;
        /// <summary>
        /// Taken from the service provider and handed to the client/account selector and to both
        /// allocation key selectors; Dispose drops this module's subscriptions before disposing it.
        /// </summary>
        private IClientInformation _clientInformation;
        byte _allocationPreviewFlags;
        /// <summary>
        /// Re-entrancy guard: true while UpdatePanelUIState runs, so a nested call, such as one
        /// from clientAccountSelector_ManualSizingRequired, returns at once.
        /// </summary>
        private bool _updateingPanelUIState;
        private double _previousDefaultAmount = -1d;
        /// <summary>
        /// Created in the constructor; each helper routes linking notifications of one type to its
        /// handler.
        /// </summary>
        private readonly IModuleLinkingNotificationHelper<InstrumentContract> _instrumentNotifier;
        private readonly IModuleLinkingNotificationHelper<Account> _accountNotifier;
        private readonly IModuleLinkingNotificationHelper<AllocationKeyInfo> _allocationKeyNotifier;
        private IContainer components;
        private SummaryPanel panelAccountInstrument;
        private MinSizePanel panelTrading;
        private CollapsiblePanel panelOrders;
        private CollapsiblePanel panelMarketDepth;
        private PriceControl priceBid;
        private PriceControl priceAsk;
        private Button buttonJoinBid;
        private Button buttonJoinOffer;
        private Button buttonSellBid;
        private Button buttonBuyOffer;
        private ColorProvider colorProvider;
        private Label labelInstrument;
        private Label labelSpotAmount;
        private TextBox textBoxNetPosition;
        private Label labelOrderType;
        private Label labelOrderAmount;
        private Label labelOrderPrice;
        private Label labelOrderDuration;
        private Label labelStopLimit;
        private CollapsiblePanel panelInformation;
        private Label labelExpiryDate;
        private TextBox textBoxExpiryDate;
        private TextBox textBoxLastTraded;
        private Label labelLastTraded;
        private TextBox textBoxLotSize;
        private Label labelLotSize;
        private PriceUpDown priceUpDownOrderPrice;
        private PriceUpDown priceUpDownStopLimit;
        private Panel panelPriceAndButtons;
        private SummaryPanel panelTradeSummary;
        private Button buttonPlaceOrder;
        private Label labelBuySell;
        private LinkLabel labelOrderCost;
        private TextBox textBox2;
        private TextBox textBoxOrderCost;
        private SummaryPanel panelOrderSummary;
        private TextBox textBoxAdvCost;
        private LinkLabel labelAdvCost;
        private Panel panelOrderButton;
        private TextBox textBoxNoticeDate;
        private Label labelNoticeDate;
        private TextBox textBoxAdvInitialMargin;
        private TextBox textBoxAdvMaintenanceMargin;
        private TextBox textBoxOrderMaintenanceMargin;
        private TextBox textBoxOrderInitialMargin;
        private Panel panelOrderControls;
        private Panel panelAdvTradeControls;
        private Label labelInitialMargin;
        private Label labelMaintenanceMargin;
        private Label labelOrderInitialMargin;
        private Label labelOrderMaintenanceMargin;
        private Label labelAdvTotal;
        private Label labelOrderTotal;
        private OrderDurationSelector orderDurationSelector;
        private BuySellSelector buySellSelector;
        private OrderTypeSelector orderTypeSelector;
        private TextBox textBoxAdvNominalValue;
        private TextBox textBoxOrderNominalValue;
        private TextBox textBoxOrderPriceDistance;
        private Label labelOrderPriceDistance;
        private Label labelTrailingStep;
        private LinkIndicator linkIndicatorOrderPrices;
        private TextBox textBoxStopLimit;
        private PriceUpDown priceUpDownTrailingStep;
        private PriceUpDown priceUpDownOrderPriceDistance;
        private TextBox textBoxOrderPrice;
        private ValidationProvider validationProvider;
        private ValidationProvider validationProviderOrders;
        private Label labelPlaceholder;
        private AmountSelector amountAdv;
        private AmountSelector amountOrder;
        private Label labelNetPosition;
        private InstrumentSelectorSingle instrumentSelector;
        private ClientAccountSelector clientAccountSelector;
        private Panel panelPriceAndButtonsOuter;
        private Panel panelAmount;
        private MinSizePanel panelAllocationKey;
        private AllocationKeySelector allocationKeySelector;
        private Label labelAllocationKey;
        private MinSizePanel panelOrderAllocationKey;
        private AllocationKeySelector allocationKeySelectorOrders;
        private Label labelAllocationKeyOrders;
        private MarketDepth marketDepth;
        private Panel panelPriceButtonsBackground;
        private MaxSlippageSelector maxSlippage;
        private Button buttonEnable;


        //////////////////////////////////////////////////////////////////////////////////
        // Properties
        //////////////////////////////////////////////////////////////////////////////////

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private bool AllocationPanelVisible
        {
            // The allocation key panel appears only for a selected pre-allocation account; with no
            // account selected it stays hidden.
            get { return clientAccountSelector.SelectedAccount != null && clientAccountSelector.SelectedAccount.IsPreAllocationAccount; }
        }


        //////////////////////////////////////////////////////////////////////////////////
        // Constructors
        //////////////////////////////////////////////////////////////////////////////////

        public FuturesAdvancedTrade()
        {
            // Read before InitializeComponent; from here on it holds the module's persisted
            // settings, which both trade logics are loaded from.
            _moduleProperties = Properties as ModuleProperties;
            InitializeComponent();
            // Auto-scaling is set after InitializeComponent, using a 6x13 font unit as the design
            // base.
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;

            // Default module size of 400 by 619.
            ModulePreferredSize = new ModuleSize(400, 619);
            ModuleSetToolTip(textBoxNetPosition, ClientStation.Strings.TooltipNetPosition);

            //notifications
            _instrumentNotifier = new ModuleLinkingNotificationHelper<InstrumentContract>(HandleInstrumentContractNotification);
            // Account notifications go straight to SelectAccount, while instrument and allocation
            // key notifications pass through their own handlers.
            _accountNotifier = new ModuleLinkingNotificationHelper<Account>(this.SelectAccount);
            _allocationKeyNotifier = new ModuleLinkingNotificationHelper<AllocationKeyInfo>(HandleAllocationKeyNotification);

        }


        //////////////////////////////////////////////////////////////////////////////////
        // Destructors
        //////////////////////////////////////////////////////////////////////////////////


        protected override void Dispose( bool disposing )
        {
            // Managed objects are released only when disposing is true; base.Dispose runs in both
            // cases.
            if ( disposing)
            { 
                if (_netOrdersAlerter != null)
                {
                    // Handlers are detached before Dispose so the alerter no longer refers back to
                    // this module.
                    _netOrdersAlerter.UserError -= NetOrdersAlerter_UserError;
                    _netOrdersAlerter.SomethingChanged -= NetOrdersAlerter_SomethingChanged;
                    _netOrdersAlerter.Dispose();
                    _netOrdersAlerter = null;
                }
                if (components != null)
                    components.Dispose();
                if (_tradeLogic != null)
                {
                    _tradeLogic.Dispose();
                    _tradeLogic = null;
                }
                if (_tradeLogicOrders != null)
                {
                    _tradeLogicOrders.Dispose();
                    _tradeLogicOrders = null;
                }
                if (_clientInformation != null)
                {
                    // UnsubscribeAll(this) removes whatever this module subscribed to before the
                    // service object is disposed and the field cleared.
                    _clientInformation.UnsubscribeAll(this); _clientInformation.Dispose(); _clientInformation = null;
                }
            }
            base.Dispose( disposing );
        }

        //////////////////////////////////////////////////////////////////////////////////
        // ModulePlugIn
        //////////////////////////////////////////////////////////////////////////////////

        protected override void ModuleInitialize()
        {
            try
            {
                // Both logics accept having no account selected.
                _tradeLogic = new FuturesTradeLogic(ServiceProvider, this) { EnableNoAccountSelection = true };
                _tradeLogicOrders = new FuturesTradeLogic(ServiceProvider, this) { EnableNoAccountSelection = true };
                _netOrdersAlerter = new NetOrdersAlerter(ServiceProvider, true);
                // Runs only after both logics and the alerter exist.
                SubscribeEvents();

                _clientInformation = ServiceProvider.GetService<IClientInformation>();

                // Parameters are imported here, before the selectors are set up, so
                // InitializeFromModuleProperties reads the imported values.
                _moduleProperties.ImportParameters(Parameters);

                //initialize selectors with external data sources
                instrumentSelector.Initialize(Shell, null, Shell.Instruments, CodeCompatibleInstrumentTypes);
                // The selector icon comes from the category of the Futures instrument type.
                instrumentSelector.SetCurrentItemImageIndex(ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentData.GetInstrumentCategory(CodeCompatibleInstrumentTypes))));

                // Both price controls are set up with the default instrument type and market side.
                UIHelper.SetupPriceControl(priceBid, default(InstrumentTypes), default(MarketSide));
                UIHelper.SetupPriceControl(priceAsk, default(InstrumentTypes), default(MarketSide));
                priceBid.LinkLabelVisible = false;  // hide link indicator (which is an unusual position for this panel).
                priceAsk.LinkLabelVisible = false;  // hide link indicator (which is an unusual position for this panel).

                marketDepth.MarketDepthClicked += MarketDepth_Clicked;
                marketDepth.SubscriptionRequiredLinkClicked += this.MarketDepth_SubscriptionRequiredLinkClicked;
                UIHelper.SetupBuySell(labelBuySell, buySellSelector);

                //set SummaryBackColor
                Color summaryBackColor = ClientStation.Resources.GetColor(ColorType.MenuBackground);
                panelAccountInstrument.SummaryBackColor = summaryBackColor;
                panelTradeSummary.SummaryBackColor = summaryBackColor;
                panelOrderSummary.SummaryBackColor = summaryBackColor;

                //et cetera
                amountAdv.Maximum = _tradeLogic.MaxAmount;
                // Each amount box is bounded by its own logic's MaxAmount, the same limit
                // InitializeFromModuleProperties checks preset amounts against.
                amountOrder.Maximum = _tradeLogicOrders.MaxAmount;
                InitializeValidation();
                InitializeFromModuleProperties();
                // BeginInvoke queues UpdatePanelUIState on the UI message loop, so panel
                // visibility and collapsed state are applied after ModuleInitialize has returned.
                BeginInvoke((MethodInvoker) this.UpdatePanelUIState);
            }
            catch (Exception ex)
            {
                // Critical exceptions are rethrown; anything else is logged, and the module is
                // left as far as setup got.
                if ( Util.IsCriticalException( ex ))
                    throw;
                ClientStation.Log.Error("FuturesAdvancedTrade.ModuleInitialize() - failed to initialize module", ex);
            }
        }


        private void InitializeValidation()
        {
            // validationProvider checks _tradeLogic and shows each error on the control mapped to
            // the property name it reports.
            validationProvider.Validator = _tradeLogic;

            UIHelper.InitializeValidationProvider(validationProvider);
            validationProvider.AddMapping(TradeLogic.PropertyNameAccount, (Control)clientAccountSelector.AccountSelector);
            validationProvider.AddMapping(TradeLogic.PropertyNameAllocationKey, (Control)allocationKeySelector);
            validationProvider.AddMapping(TradeLogic.PropertyNamePositionBuildUp, (Control)allocationKeySelector);
            validationProvider.AddMapping(TradeLogic.PropertyNameInstrument, instrumentSelector);
            validationProvider.AddMapping(TradeLogic.PropertyNameAmount, amountAdv);
            // Market price errors are attached to the price and buttons panel.
            validationProvider.AddMapping(TradeLogic.PropertyNameMarketPrice, panelPriceAndButtons); //used for market orders only!
            // Errors reported under the empty property name land on amountAdv here, and on
            // buttonPlaceOrder for the order panel.
            validationProvider.AddMapping(string.Empty, amountAdv);

            validationProviderOrders.Validator = _tradeLogicOrders;
            UIHelper.InitializeValidationProvider(validationProviderOrders);
            // Both providers map the account to the same selector because one account selector
            // serves both panels.
            validationProviderOrders.AddMapping(TradeLogic.PropertyNameAccount, (Control)clientAccountSelector.AccountSelector);
            validationProviderOrders.AddMapping(TradeLogic.PropertyNameAllocationKey, (Control)allocationKeySelectorOrders);
            validationProviderOrders.AddMapping(TradeLogic.PropertyNamePositionBuildUp, (Control)allocationKeySelectorOrders);
            validationProviderOrders.AddMapping(TradeLogic.PropertyNameInstrument, instrumentSelector);
            validationProviderOrders.AddMapping(TradeLogic.PropertyNameAmount, amountOrder);
            validationProviderOrders.AddMapping(TradeLogic.PropertyNameBuySell, buySellSelector);
            validationProviderOrders.AddMapping(TradeLogic.PropertyNameOrderType, orderTypeSelector);
            validationProviderOrders.AddMapping(TradeLogic.PropertyNameOrderDuration, orderDurationSelector);
            validationProviderOrders.AddMapping(TradeLogic.PropertyNameOrderPrice, priceUpDownOrderPrice);
            validationProviderOrders.AddMapping(TradeLogic.PropertyNameTrailingStopPriceDistance, priceUpDownOrderPriceDistance);
            validationProviderOrders.AddMapping(TradeLogic.PropertyNameTrailingStopPriceChangeThreshold, priceUpDownTrailingStep);
            validationProviderOrders.AddMapping( string.Empty, buttonPlaceOrder );
            // The stop-limit price is mapped under the literal key "PriceLevel2" rather than a
            // TradeLogic constant.
            validationProviderOrders.AddMapping("PriceLevel2", priceUpDownStopLimit);
        }

        private void UpdatePanelUIState()
        {
            if (_updateingPanelUIState)
                return;
            try
            {
                _updateingPanelUIState = true;
                this.SuspendLayout();
                // The module is hidden and layout suspended while panels are shown, hidden and
                // collapsed; then it is shown again and layout resumed with a forced layout pass.
                Visible = false;

                ShowPanel(panelTrading, _moduleProperties.PanelTradingVisible);
                ShowPanel(panelMarketDepth, _moduleProperties.PanelMarketDepthVisible);
                ShowPanel(panelOrders, _moduleProperties.PanelOrdersVisible);
                ShowPanel(panelInformation, _moduleProperties.PanelInformationVisible);

                panelAccountInstrument.Collapsed = _moduleProperties.PanelAccountCollapsed;
                panelTradeSummary.Collapsed = _moduleProperties.PanelTradeSummaryCollapsed;
                // The market depth control and its panel take the same collapsed flag.
                marketDepth.Collapsed = panelMarketDepth.Collapsed = _moduleProperties.PanelMarketDepthCollapsed;
                panelOrderSummary.Collapsed = _moduleProperties.PanelOrderSummaryCollapsed;
                panelOrders.Collapsed = _moduleProperties.PanelOrdersCollapsed;
                panelInformation.Collapsed = _moduleProperties.PanelInformationCollapsed;

                // Evaluated on each call, so the allocation panel follows whichever account is
                // currently selected.
                panelAllocationKey.Visible = AllocationPanelVisible;

                UpdateAccountInstrumentText();

                _freezeUIFrame = false;
                UpdatePreferredSize();

                Visible = true;
                this.ResumeLayout(true);
            }
            finally
            {
                // The guard is cleared in finally so later calls are not blocked if this one
                // throws.
                _updateingPanelUIState = false;
            }
        }


        /// <summary>
        /// Refuses reuse while either logic has a trade pending; otherwise reloads both logics from
        /// a clone of the new parameters and accepts.
        /// </summary>
        protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
        {
            // do not reuse this module tab, if a trade is pending
            if ((_tradeLogic != null && _tradeLogic.IsTradePending) || (_tradeLogicOrders != null && _tradeLogicOrders.IsTradePending))
                return false;

            // Notification is switched off for the reload; InitializeFromModuleProperties switches
            // it back on at its end.
            _moduleProperties.EnableNotify = false;
            Parameters = parameters.Clone();
            // Properties are reset before the new parameters are imported, then everything is
            // reloaded from them.
            _moduleProperties.ResetParameters();
            _moduleProperties.ImportParameters(Parameters);
            InitializeFromModuleProperties();

            return true;
        }


        private void InitializeFromModuleProperties()
        {
            try
            {
                // Every preset below is applied between BeginInit and EndInit; EndInit sits in
                // finally so both logics leave init state even after an ArgumentException.
                _tradeLogic.BeginInit();
                _tradeLogicOrders.BeginInit();

                // The first call initializes the selector and attaches its handlers; later calls,
                // as on reuse, only change the selected account, so handlers are not attached
                // twice.
                if (!clientAccountSelector.IsInitialized)
                {
                    clientAccountSelector.ManualSizingRequired += clientAccountSelector_ManualSizingRequired;
                    clientAccountSelector.ClientSelected += clientAccountSelector_ClientSelected;
                    clientAccountSelector.Initialize(_clientInformation, CodeCompatibleInstrumentTypes, _moduleProperties.Account, _moduleProperties.ClientId, -3);
                }
                else
                    clientAccountSelector.SetSelectedAccountId(_moduleProperties.Account, false);
                // The client allocations feature flag decides whether both allocation selectors
                // show a preview button.
                bool IsFeatureEnabled = Shell.IsFeatureEnabled(ClientStationFeature.ClientAllocations);
                allocationKeySelector.ClientInformation = _clientInformation;
                allocationKeySelector.PreviewButtonVisible = IsFeatureEnabled;
                allocationKeySelectorOrders.ClientInformation = _clientInformation;
                allocationKeySelectorOrders.PreviewButtonVisible = IsFeatureEnabled;
                // The allocation selectors receive the account only when an account id is preset.
                if (!string.IsNullOrEmpty(_moduleProperties.Account))
                {
                    allocationKeySelector.Account = clientAccountSelector.SelectedAccount;
                    allocationKeySelectorOrders.Account = clientAccountSelector.SelectedAccount;
                }
                // Only a positive allocation key id counts as a preset; zero or less leaves the
                // selectors unchanged.
                if (_moduleProperties.AllocationKeyId > 0)
                {
                    allocationKeySelector.SelectedAllocationKey = _clientInformation.GetAllocationKey(_moduleProperties.AllocationKeyId);
                    allocationKeySelectorOrders.SelectedAllocationKey = _clientInformation.GetAllocationKey(_moduleProperties.AllocationKeyId);
                }

                _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                _tradeLogicOrders.IsTradingEnabled = Shell.IsTradingEnabled;

                _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                _tradeLogicOrders.TradingSafetySettings = Shell.Settings.TradingSafetySettings;

                _tradeLogic.TradeMode = TradeMode.Spot;
                _tradeLogicOrders.TradeMode = TradeMode.Orders;
                _tradeLogicOrders.TrailingStopMode = _moduleProperties.OrderTrailingStopMode;

                // The immediate-trade logic gets a trade feed only when the information panel is
                // both visible and expanded; the order logic's trade feed and market depth follow
                // market depth panel visibility alone.
                _tradeLogic.EnableTradeFeed = _moduleProperties.PanelInformationVisible && !_moduleProperties.PanelInformationCollapsed;
                _tradeLogicOrders.EnableTradeFeed = _tradeLogicOrders.EnableMarketDepth = _moduleProperties.PanelMarketDepthVisible;

                _tradeLogic.ResetAllocationKeyAfterTrade = true;
                _tradeLogicOrders.ResetAllocationKeyAfterTrade = true;
                //set presets
                SelectInstrument(_moduleProperties.Instrument, true);

                // The immediate-trade logic always starts on Buy, while the order logic restores
                // the saved direction.
                _tradeLogic.BuySell = BuySellType.Buy;
                _tradeLogicOrders.BuySell = _moduleProperties.OrderBuySell;
                // A preset amount is used only if it lies in (0, MaxAmount]. With MaxAmount 100, a
                // preset of 150 or 0 falls back to the instrument's default amount, and with no
                // preset instrument the amount is left unchanged.
                if (_moduleProperties.Amount > 0 && _moduleProperties.Amount <= _tradeLogic.MaxAmount)
                    _tradeLogic.Amount = _moduleProperties.Amount;
                else if (_moduleProperties.Instrument != null) _tradeLogic.Amount = Shell.Instruments.GetDefaultAmount(_moduleProperties.Instrument);

                if (_moduleProperties.OrderAmount > 0 && _moduleProperties.OrderAmount <= _tradeLogicOrders.MaxAmount)
                    _tradeLogicOrders.Amount = _moduleProperties.OrderAmount;
                else if (_moduleProperties.Instrument != null) _tradeLogicOrders.Amount = Shell.Instruments.GetDefaultAmount(_moduleProperties.Instrument);

                // Duration and type are applied only once an instrument is set on the order logic,
                // and only if it supports them, so unsupported saved values are skipped.
                if (_tradeLogicOrders.Instrument != null)
                {
                    // The duration is rebuilt from the saved kind, expiry date and period.
                    if (_tradeLogicOrders.IsSupportedOrderDuration(_moduleProperties.OrderDuration))
                        _tradeLogicOrders.OrderDuration = new OrderDuration(_moduleProperties.OrderDuration, _moduleProperties.OrderExpiryDate, _moduleProperties.OrderDurationPeriod);
                    if (_tradeLogicOrders.IsSupportedOrderType(_moduleProperties.OrderType))
                        _tradeLogicOrders.OrderType = _moduleProperties.OrderType;
                }
                // The saved order price is kept only if it is a valid price for the preset
                // instrument.
                if (PriceHelper.IsValidPriceValueForInstrument(_moduleProperties.OrderPrice, _moduleProperties.Instrument, false))
                    _tradeLogicOrders.OrderPrice = _moduleProperties.OrderPrice;

                // Slippage settings use null, the default format and NaN to mean unset, so only
                // values actually saved override the logic's own.
                if (_moduleProperties.UseMaxSlippage != null)
                    _tradeLogic.UseMaxSlippage = _moduleProperties.UseMaxSlippage.Value;
                if (_moduleProperties.MaxSlippageFormat != default(DistanceFormat))
                    _tradeLogic.MaxSlippageFormat = _moduleProperties.MaxSlippageFormat;
                if (!double.IsNaN(_moduleProperties.MaxSlippageValue))
                    _tradeLogic.MaxSlippageValue = _moduleProperties.MaxSlippageValue;
            }
            catch (ArgumentException ex)
            {
                // Only ArgumentException is caught here, logged as invalid settings; other
                // exceptions propagate to the caller.
                if (Util.IsCriticalException(ex))
                    throw;
                ClientStation.Log.Warn("FuturesAdvancedTrade.ModuleInitialize() - invalid module settings/parameters", ex);
            }
            finally
            {
                _tradeLogic.EndInit();
                _tradeLogicOrders.EndInit();
            }

            // Runs after EndInit so the controls show the final state of both logics; notification
            // is switched back on last.
            UpdateControlsFromTradeLogic();

            UpdatePriceButtonTooltips();
            _moduleProperties.EnableNotify = true;
        }

        private void clientAccountSelector_ClientSelected(object sender, EventArgs e)
        {
            // Stores the chosen client id in the module properties.
            _moduleProperties.ClientId = clientAccountSelector.SelectedClientId;
        }

        private void clientAccountSelector_ManualSizingRequired(object sender, EventArgs e)
        {
            // One-shot handler: it detaches itself on the first raise.
            this.clientAccountSelector.ManualSizingRequired -= clientAccountSelector_ManualSizingRequired;
            IClientInformation clientInformation = this._clientInformation;
            if (clientInformation == null)
                return;
            // The account label is aligned 3 px wider than labelInstrument, and the selector fills
            // the rest up to its maximum width.
            clientAccountSelector.SetLabelWidth(this.labelInstrument.Width + 3);
            clientAccountSelector.SetSelectorWidth(clientAccountSelector.MaximumSize.Width - labelInstrument.Bounds.Right);
            // With several clients, a second row of the same height is added. For a 24 px
            // selector, the panel grows by 24, the selector becomes 48 px high, and the instrument
            // row moves down 24.
            if (clientInformation.Clients != null && clientInformation.Clients.Count > 1)
            {
                //add client selector
                int clientHeight = this.clientAccountSelector.Height;
                this.panelAccountInstrument.IncreaseExpandedHeight(clientHeight);
                this.clientAccountSelector.Height += clientHeight;
                labelInstrument.Top += clientHeight;
                this.instrumentSelector.Top += clientHeight;
                UpdatePanelUIState();
            }
            else if (clientInformation.Accounts != null && clientInformation.Clients != null && clientInformation.Accounts.Count <= 1 && clientInformation.Clients.Count <= 1)
            {
                //remove client selector
                if( ! clientInformation.Accounts.Any( account => account.IsSharedAccount ))
                {
                    int clientHeight = this.clientAccountSelector.Height;
                    this.panelAccountInstrument.IncreaseExpandedHeight(-clientHeight);
                    labelInstrument.Top -= clientHeight;
                    this.instrumentSelector.Top -= clientHeight;
                    clientAccountSelector.SendToBack();
                    UpdatePanelUIState();
                }
            }
        }

        protected override Control GetControlToFocusOnCreation()
        {
            //refresh/rebind calls do have no focus at all 
            //and createNew normally is something that should set the focus
            //so here we handle open new module and set focus to instrumentSelector
            InstrumentData instrumentData = instrumentSelector.SelectedInstrumentData;
            // Focuses the instrument selector while no valid instrument is selected, and otherwise
            // the immediate-trade amount.
            return (instrumentData == null || !instrumentData.IsValid) ? instrumentSelector : amountAdv;
        }
    }
}
