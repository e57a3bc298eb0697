/*
 * Runs a stock trading module with two independent StockTradeLogic instances: one drives the
 * immediate buy/sell area (TradeMode.Trade) and one drives the order-entry panel
 * (TradeMode.Orders), each checked by its own validation provider. The constructor freezes the UI
 * frame and wires the linking notifiers. ModuleInitialize creates the trade logics, alerter and
 * client information, imports serialized parameters, prepares controls and validation, and applies
 * the module properties. Panel layout is deferred through BeginInvoke so it runs after the
 * collapsible panels have positioned their buttons. The shared _moduleProperties hold visibility,
 * collapse state and trade defaults; they are reapplied on reuse unless either logic has a trade
 * pending.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class StockAdvancedTrade : ModulePlugIn
    {
        /// <summary>
        /// Passed to the instrument selector, the category icon lookup and the client account
        /// selector, so all three work with stock instruments.
        /// </summary>
        private const InstrumentTypes CodeCompatibleInstrumentTypes = InstrumentTypes.Stock;
        /// <summary>
        /// Holds the persisted module settings. It is read during initialization and reuse, and its
        /// EnableNotify flag is switched off while parameters are reloaded.
        /// </summary>
        private readonly ModuleProperties _moduleProperties;
        /// <summary>
        /// Backs the immediate trade area. It is bound to validationProvider, runs in
        /// TradeMode.Trade and has its BuySell set to Buy on every property load.
        /// </summary>
        private StockTradeLogic _tradeLogic;
        /// <summary>
        /// Backs the order panel. It is bound to validationProviderOrders and runs in
        /// TradeMode.Orders, taking its buy/sell side, type, duration and price from the module
        /// properties.
        /// </summary>
        private StockTradeLogic _tradeLogicOrders;
        /// <summary>
        /// Set to true in the constructor and cleared by the first full run of UpdatePanelUIState,
        /// just before the preferred size is recomputed.
        /// </summary>
        private bool _freezeUIFrame;
        /// <summary>
        /// Created in ModuleInitialize; its UserError and SomethingChanged handlers are detached in
        /// Dispose before it is disposed.
        /// </summary>
        private INetOrdersAlerter _netOrdersAlerter;
        private NetOrders _currentNetOrders;
        /// <summary>
        /// Obtained from the service provider and shared with the account and allocation key
        /// selectors; Dispose removes every subscription this module made on it.
        /// </summary>
        private IClientInformation _clientInformation;
        private byte _allocationPreviewFlags;
        /// <summary>
        /// Re-entrancy guard for UpdatePanelUIState, reset in a finally block so a failed run does
        /// not block later runs.
        /// </summary>
        private bool _updateingPanelUIState;
        /// <summary>
        /// The three notifiers are created in the constructor, each forwarding linked-module
        /// notifications of its type to a handler in this class.
        /// </summary>
        private readonly IModuleLinkingNotificationHelper<InstrumentContract> _instrumentNotifier;
        private readonly IModuleLinkingNotificationHelper<Account> _accountNotifier;
        private readonly IModuleLinkingNotificationHelper<AllocationKeyInfo> _allocationKeyNotifier;
        private IContainer components;
        private SummaryPanel panelAccountInstrument;
        private Label labelInstrument;
        private MinSizePanel panelTrading;
        private Panel panelAdvTradeControls;
        private Panel panelPriceAndButtons;
        private Button buttonJoinOffer;
        private PriceControl priceBid;
        private Button buttonJoinBid;
        private Button buttonBuyOffer;
        private PriceControl priceAsk;
        private Button buttonSellBid;
        private Label labelSpotAmount;
        private CollapsiblePanel panelMarketDepth;
        private CollapsiblePanel panelOrders;
        private Panel panelOrderButton;
        private Button buttonPlaceOrder;
        private Panel panelOrderControls;
        private Label labelOrderType;
        private Label labelBuySell;
        private Label labelOrderDuration;
        private PriceUpDown priceUpDownOrderPrice;
        private Label labelOrderPrice;
        private Label labelOrderAmount;
        private ColorProvider colorProvider;
        private SummaryPanel panelTradeSummary;
        private LinkLabel labelAdvCost;
        private SummaryPanel panelOrderSummary;
        private LinkLabel labelOrderCost;
        private Label labelAdvTotal;
        private Label labelOrderTotal;
        private TextBox textBoxAdvTotalBid;
        private TextBox textBoxAdvCostBid;
        private TextBox textBoxOrderTotal;
        private TextBox textBoxOrderCost;
        private TextBox textBoxAdvCostAsk;
        private TextBox textBoxAdvTotalAsk;
        private CollapsiblePanel panelInformation;
        private TextBox textBoxDayLowAsk;
        private Label labelLDayLowAsk;
        private TextBox textBoxLastTraded;
        private Label labelLastTraded;
        private TextBox textBoxDayHighBid;
        private Label labelDayHighBid;
        private TextBox textBoxPercentChange;
        private Label labelPercentChange;
        private OrderDurationSelector orderDurationSelector;
        private BuySellSelector buySellSelector;
        private OrderTypeSelector orderTypeSelector;
        private Label labelOrderPriceDistance;
        private TextBox textBoxOrderPriceDistance;
        private TextBox textBoxOrderPrice;
        private PriceUpDown priceUpDownOrderPriceDistance;
        private LinkIndicator linkIndicatorOrderPrices;
        private Label labelTrailingStep;
        private PriceUpDown priceUpDownTrailingStep;
        private ValidationProvider validationProvider;
        private ValidationProvider validationProviderOrders;
        private Label labelPlaceholder;
        private AmountSelector amountAdv;
        private AmountSelector amountOrder;
        private Label labelStopLimit;
        private PriceUpDown priceUpDownStopLimit;
        private TextBox textBoxStopLimit;
        private TextBox textBoxNetPosition;
        private Label labelNetPosition;
        private InstrumentSelectorSingle instrumentSelector;
        private ClientAccountSelector clientAccountSelector;
        private Panel panelPriceAndButtonsOuter;
        private Panel panelAmount;
        private MinSizePanel panelAllocationKey;
        private Label labelAllocationKey;
        private MinSizePanel panelOrderAllocationKey;
        private AllocationKeySelector allocationKeySelectorOrders;
        private Label labelAllocationKeyOrders;
        private AllocationKeySelector allocationKeySelector;
        private Panel panelAaopInfo;
        private AaopInfoControl aaopInfoControl;
        private MarketDepth marketDepth;
        private Panel panelPriceButtonsBackground;
        private MaxSlippageSelector maxSlippage;
        private Button buttonEnable;

        /// <summary>
        /// Hidden from the designer and not serialized. It dereferences the selected account, so it
        /// needs an account to be selected when it is read.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private bool AllocationPanelVisible => clientAccountSelector.SelectedAccount.IsPreAllocationAccount;

        private double _previousDefaultAmount = -1d;

        /// <summary>
        /// Shortcut to the shared ClientStation resources, used here for icon indexes and summary
        /// panel colors.
        /// </summary>
        private static ResourceHandler Resources => ClientStation.Resources;

        public StockAdvancedTrade()
        {
            // Frozen before the controls are built, so the frame stays frozen until the deferred
            // UpdatePanelUIState has applied the saved panel layout.
            _freezeUIFrame = true;
            // Taken before InitializeComponent; everything after the constructor assumes it holds
            // the module's ModuleProperties.
            _moduleProperties = Properties as ModuleProperties;

            InitializeComponent();

            // To be more readable in visual editor
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            // Default module size of 400 by 597 requested from the host.
            ModulePreferredSize = new ModuleSize(400, 597);

            ModuleSetToolTip(linkIndicatorOrderPrices, Strings.ToolTipTrailingStopLinkIndicator);
            ModuleSetToolTip(textBoxNetPosition, Strings.TooltipNetPosition);

            // Each notifier routes an incoming linked instrument, account or allocation key to the
            // matching handler.
            _instrumentNotifier = new ModuleLinkingNotificationHelper<InstrumentContract>(HandleInstrumentContractNotification);
            _accountNotifier = new ModuleLinkingNotificationHelper<Account>(SelectAccount);
            _allocationKeyNotifier = new ModuleLinkingNotificationHelper<AllocationKeyInfo>(HandleAllocationKeyNotification);
        }

        /// <summary>
        /// Releases resources in a fixed order: the alerter's handlers are detached before it is
        /// disposed, so no alert reaches a half-disposed module; then the designer components and
        /// both trade logics are disposed. Each reference is set to null so a repeated call skips
        /// it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_netOrdersAlerter != null)
                {
                    _netOrdersAlerter.UserError -= NetOrdersAlerter_UserError;
                    _netOrdersAlerter.SomethingChanged -= NetOrdersAlerter_SomethingChanged;
                    _netOrdersAlerter.Dispose();
                    _netOrdersAlerter = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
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
                    // Removes this module's subscriptions before disposing the shared client
                    // information object.
                    _clientInformation.UnsubscribeAll(this);
                    _clientInformation.Dispose();
                    _clientInformation = null;
                }
            }
            // Called last so the base class tears down after this module's own resources.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Order matters here: the trade logics must exist before validation binds to them and
        /// before amount maxima are read, and the client information must be fetched before
        /// InitializeFromModuleProperties hands it to the selectors.
        /// </summary>
        protected override void ModuleInitialize()
        {
            try
            {
                // EnableNoAccountSelection is set on both logics so they can run with no account
                // selected.
                _tradeLogic = new StockTradeLogic(ServiceProvider, this) { EnableNoAccountSelection = true };
                _tradeLogicOrders = new StockTradeLogic(ServiceProvider, this) { EnableNoAccountSelection = true };
                _netOrdersAlerter = new NetOrdersAlerter(ServiceProvider, true);
                SubscribeEvents();

                _clientInformation = ServiceProvider.GetService<IClientInformation>();

                // Import serialized module properties
                _moduleProperties.ImportParameters(Parameters);

                // Limits instrument choice to stocks with no forex option strategy types, in
                // standard display mode.
                instrumentSelector.Initialize((IShell)Shell, null, Shell.Instruments, CodeCompatibleInstrumentTypes, ForexOptionStrategyTypes.None, InstrumentDisplayMode.Standard);
                // The selector shows the icon of the category that matches the stock instrument
                // type.
                instrumentSelector.SetCurrentItemImageIndex(Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentData.GetInstrumentCategory(CodeCompatibleInstrumentTypes))));

                UIHelper.SetupPriceControl(priceBid);
                UIHelper.SetupPriceControl(priceAsk);
                priceBid.LinkLabelVisible = false;
                priceAsk.LinkLabelVisible = false;
                marketDepth.MarketDepthClicked += MarketDepth_Clicked;
                marketDepth.SubscriptionRequiredLinkClicked += MarketDepth_SubscriptionRequiredLinkClicked;

                UIHelper.SetupBuySell(labelBuySell, buySellSelector);

                panelAccountInstrument.SummaryBackColor = Resources.GetColor(ColorType.ControlLight);
                panelTradeSummary.SummaryBackColor = Resources.GetColor(ColorType.ControlLight);
                panelOrderSummary.SummaryBackColor = Resources.GetColor(ColorType.ControlLight);

                // Each amount selector is capped by the maximum of the logic it feeds, so the two
                // areas can allow different maxima.
                amountAdv.Maximum = _tradeLogic.MaxAmount;
                amountOrder.Maximum = _tradeLogicOrders.MaxAmount;

                // Initialize validation providers
                InitializeValidation();

                // Initialize remaining controls from module properties
                InitializeFromModuleProperties();

                // Update panel UI state after resizing controls has been completed
                // NOTE: The Collapse/Expand buttons in the CollapsiblePanel are not positioned until after this method has executed
                BeginInvoke((MethodInvoker)UpdatePanelUIState);
            }
            catch (Exception ex)
            {
                // Critical exceptions are rethrown; any other failure is logged and the module
                // stays open, possibly only partly initialized.
                if (ex.IsCriticalException())
                {
                    throw;
                }
                Log.Error("StockAdvancedTrade.ModuleInitialize() - failed to initialize module", ex);
            }
        }

        /// <summary>
        /// Maps the property names reported by each trade logic's validation to the controls that
        /// show the error bubble. The account and instrument selectors appear in both maps, so
        /// errors on them can come from either logic. Unmapped errors fall back to
        /// PropertyNameDefault, which shows on the amount selector for trades and on the
        /// place-order button for orders.
        /// </summary>
        private void InitializeValidation()
        {
            // StockAdvancedTrade
            validationProvider.Validator = _tradeLogic;
            UIHelper.InitializeValidationProvider(validationProvider);

            validationProvider.AddMapping("Account", clientAccountSelector.AccountSelector);
            validationProvider.AddMapping("AllocationKey", allocationKeySelector);
            validationProvider.AddMapping("PositionBuildUp", allocationKeySelector);
            validationProvider.AddMapping("Instrument", instrumentSelector);
            validationProvider.AddMapping("Amount", amountAdv);
            validationProvider.AddMapping("MarketPrice", panelPriceAndButtons);
            // Also display bubbles for errors that has no mapped Controls
            validationProvider.AddMapping(TradeLogic.PropertyNameDefault, amountAdv);

            // StockOrdersMaintenance
            validationProviderOrders.Validator = _tradeLogicOrders;
            UIHelper.InitializeValidationProvider(validationProviderOrders);

            validationProviderOrders.AddMapping("Account", clientAccountSelector.AccountSelector);
            validationProviderOrders.AddMapping("AllocationKey", allocationKeySelectorOrders);
            validationProviderOrders.AddMapping("PositionBuildUp", allocationKeySelectorOrders);
            validationProviderOrders.AddMapping("Instrument", instrumentSelector);
            validationProviderOrders.AddMapping("Amount", amountOrder);
            validationProviderOrders.AddMapping("BuySell", buySellSelector);
            validationProviderOrders.AddMapping("OrderType", orderTypeSelector);
            validationProviderOrders.AddMapping("OrderDuration", orderDurationSelector);
            validationProviderOrders.AddMapping("OrderPrice", priceUpDownOrderPrice);
            validationProviderOrders.AddMapping("TrailingStopPriceDistance", priceUpDownOrderPriceDistance);
            validationProviderOrders.AddMapping("TrailingStopPriceChangeThreshold", priceUpDownTrailingStep);
            // Also display bubbles for errors that has no mapped Controls
            validationProviderOrders.AddMapping(TradeLogic.PropertyNameDefault, buttonPlaceOrder);
            // Stop limit order validation
            validationProviderOrders.AddMapping("PriceLevel2", priceUpDownStopLimit);
        }

        /// <summary>
        /// Reapplies saved panel visibility and collapse state. The module is hidden and layout is
        /// suspended while it does so, so the intermediate sizes are not shown. It is called from
        /// the deferred BeginInvoke and again when the account selector height changes.
        /// </summary>
        private void UpdatePanelUIState()
        {
            if (_updateingPanelUIState)
            {
                return;
            }
            try
            {
                _updateingPanelUIState = true;
                SuspendLayout();
                Visible = false;
                ShowPanel(panelTrading, _moduleProperties.PanelTradingVisible);
                ShowPanel(panelMarketDepth, _moduleProperties.PanelMarketDepthVisible);
                ShowPanel(panelOrders, _moduleProperties.PanelOrdersVisible);
                ShowPanel(panelInformation, _moduleProperties.PanelInformationVisible);
                panelAccountInstrument.Collapsed = _moduleProperties.PanelAccountCollapsed;
                panelTradeSummary.Collapsed = _moduleProperties.PanelTradeSummaryCollapsed;
                // The market depth control and its surrounding panel share one collapse setting so
                // they stay in step.
                marketDepth.Collapsed = panelMarketDepth.Collapsed = _moduleProperties.PanelMarketDepthCollapsed;
                panelOrderSummary.Collapsed = _moduleProperties.PanelOrderSummaryCollapsed;
                panelOrders.Collapsed = _moduleProperties.PanelOrdersCollapsed;
                panelInformation.Collapsed = _moduleProperties.PanelInformationCollapsed;

                // The allocation key panel is shown only when the selected account is a
                // pre-allocation account.
                panelAllocationKey.Visible = AllocationPanelVisible;

                UpdateAccountInstrumentText();

                // The frame is unfrozen just before the preferred size is recomputed and the
                // module is shown again.
                _freezeUIFrame = false;
                UpdatePreferredSize();
                Visible = true;
                // Passing true forces an immediate layout pass with the new visibility and
                // collapse state.
                ResumeLayout(true);
            }
            finally
            {
                _updateingPanelUIState = false;
            }
        }

        /// <summary>
        /// Reuse is refused while either logic has a trade pending, so a pending trade keeps its
        /// settings; in that case the host needs another module instance.
        /// </summary>
        protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
        {
            // Cannot reuse if trade is pending
            if ((_tradeLogic != null && _tradeLogic.IsTradePending) || (_tradeLogicOrders != null && _tradeLogicOrders.IsTradePending))
            {
                return false;
            }

            // Restore module properties from parameters
            _moduleProperties.EnableNotify = false;
            // The incoming parameters are stored and the properties are reset before the import,
            // so the import starts from reset values rather than the previous session's values.
            Parameters = parameters.Clone();
            _moduleProperties.ResetParameters();
            _moduleProperties.ImportParameters(Parameters);

            // Initialize modified parameters
            InitializeFromModuleProperties();
            return true;
        }

        /// <summary>
        /// Pushes the module properties into both trade logics and the selectors inside a
        /// BeginInit/EndInit bracket. EndInit sits in finally so both logics leave init mode even
        /// when bad settings throw. Only ArgumentException is caught and logged; other exceptions
        /// propagate to the caller. EnableNotify is turned back on only after the controls have
        /// been refreshed from the logics.
        /// </summary>
        private void InitializeFromModuleProperties()
        {
            try
            {
                _tradeLogic.BeginInit();
                _tradeLogicOrders.BeginInit();

                // The account selector is initialized once; its handlers are attached before
                // Initialize so that events raised during initialization are handled. Later calls
                // only change the selected account id.
                if (!clientAccountSelector.IsInitialized)
                {
                    clientAccountSelector.ManualSizingRequired += clientAccountSelector_ManualSizingRequired;
                    clientAccountSelector.ClientSelected += clientAccountSelector_ClientSelected;
                    clientAccountSelector.Initialize(_clientInformation, CodeCompatibleInstrumentTypes, _moduleProperties.Account, _moduleProperties.ClientId, -3);
                }
                else
                {
                    clientAccountSelector.SetSelectedAccountId(_moduleProperties.Account, false);
                }
                // When the PreAllocation feature is off, both allocation key selectors hide their
                // preview button.
                bool allocationPreviewEnabled = Shell.IsFeatureEnabled(ClientStationFeature.PreAllocation);

                allocationKeySelector.ClientInformation = _clientInformation;
                allocationKeySelector.PreviewButtonVisible = allocationPreviewEnabled;
                allocationKeySelectorOrders.ClientInformation = _clientInformation;
                allocationKeySelectorOrders.PreviewButtonVisible = allocationPreviewEnabled;
                // An account is only assigned to the allocation selectors when one was saved, and
                // a key only when its id is positive.
                if (!string.IsNullOrEmpty(_moduleProperties.Account))
                {
                    allocationKeySelector.Account = clientAccountSelector.SelectedAccount;
                    allocationKeySelectorOrders.Account = clientAccountSelector.SelectedAccount;
                }
                if (_moduleProperties.AllocationKeyId > 0)
                {
                    allocationKeySelector.SelectedAllocationKey = _clientInformation.GetAllocationKey(_moduleProperties.AllocationKeyId);
                    allocationKeySelectorOrders.SelectedAllocationKey = _clientInformation.GetAllocationKey(_moduleProperties.AllocationKeyId);
                }

                _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                _tradeLogicOrders.IsTradingEnabled = Shell.IsTradingEnabled;
                _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                _tradeLogicOrders.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                _tradeLogic.TradeMode = TradeMode.Trade;
                _tradeLogicOrders.TradeMode = TradeMode.Orders;
                _tradeLogicOrders.TrailingStopMode = _moduleProperties.OrderTrailingStopMode;

                // The trade logic's feed runs only when the information panel is visible and
                // expanded. The order logic's feed and market depth follow market depth panel
                // visibility.
                _tradeLogic.EnableTradeFeed = _moduleProperties.PanelInformationVisible && !_moduleProperties.PanelInformationCollapsed;
                _tradeLogicOrders.EnableTradeFeed = _tradeLogicOrders.EnableMarketDepth = _moduleProperties.PanelMarketDepthVisible;

                _tradeLogic.ResetAllocationKeyAfterTrade = true;
                _tradeLogicOrders.ResetAllocationKeyAfterTrade = true;

                // The instrument is selected before amounts and durations, because the duration
                // and type checks below need it and the default amount comes from it.
                SelectInstrument(_moduleProperties.Instrument, true);
                _tradeLogic.BuySell = BuySellType.Buy;
                _tradeLogicOrders.BuySell = _moduleProperties.OrderBuySell;
                // A saved amount is used when it lies in (0, MaxAmount]. Otherwise the
                // instrument's default amount is used, for example a saved amount of 0 or one
                // above MaxAmount. With no saved instrument, the amount is left unchanged.
                if (_moduleProperties.Amount > 0d && _moduleProperties.Amount <= _tradeLogic.MaxAmount)
                {
                    _tradeLogic.Amount = _moduleProperties.Amount;
                }
                else if (_moduleProperties.Instrument != null)
                {
                    _tradeLogic.Amount = Shell.Instruments.GetDefaultAmount(_moduleProperties.Instrument);
                }

                // The trade area uses the saved duration if it is supported; otherwise Till End Of
                // Day if supported, otherwise Good Till Cancel. It always has no expiry date and
                // no period.
                if (_tradeLogic.Instrument != null)
                {
                    if (_tradeLogic.IsSupportedOrderDuration(_moduleProperties.AdvancedTradeOrderDuration))
                    {
                        _tradeLogic.OrderDuration = new OrderDuration(_moduleProperties.AdvancedTradeOrderDuration, DateTime.MinValue, DurationPeriod.None);
                    }
                    else
                    {
                        _tradeLogic.OrderDuration = new OrderDuration(_tradeLogic.IsSupportedOrderDuration(DurationType.TillEndOfDay) ? DurationType.TillEndOfDay : DurationType.GoodTillCancel, DateTime.MinValue, DurationPeriod.None);
                    }
                }

                if (_moduleProperties.OrderAmount > 0d && _moduleProperties.OrderAmount <= _tradeLogicOrders.MaxAmount)
                {
                    _tradeLogicOrders.Amount = _moduleProperties.OrderAmount;
                }
                else if (_moduleProperties.Instrument != null)
                {
                    _tradeLogicOrders.Amount = Shell.Instruments.GetDefaultAmount(_moduleProperties.Instrument);
                }

                // Unlike the trade area, an unsupported saved order duration or order type has no
                // fallback and leaves the logic's current value in place.
                if (_tradeLogicOrders.Instrument != null)
                {
                    if (_tradeLogicOrders.IsSupportedOrderDuration(_moduleProperties.OrderDuration))
                    {
                        _tradeLogicOrders.OrderDuration = new OrderDuration(_moduleProperties.OrderDuration, _moduleProperties.OrderExpiryDate, _moduleProperties.OrderDurationPeriod);
                    }
                    if (_tradeLogicOrders.IsSupportedOrderType(_moduleProperties.OrderType))
                    {
                        _tradeLogicOrders.OrderType = _moduleProperties.OrderType;
                    }
                }
                // A saved order price is applied to both the control and the logic only when it is
                // a valid price for the saved instrument.
                if (PriceHelper.IsValidPriceValueForInstrument(_moduleProperties.OrderPrice, _moduleProperties.Instrument))
                {
                    priceUpDownOrderPrice.Price = _moduleProperties.OrderPrice;
                    _tradeLogicOrders.OrderPrice = _moduleProperties.OrderPrice;
                }

                // Module parameters can be set to null to keep the defaults
                if (_moduleProperties.UseMaxSlippage != null)
                {
                    _tradeLogic.UseMaxSlippage = (bool)_moduleProperties.UseMaxSlippage;
                }
                if (_moduleProperties.MaxSlippageFormat != DistanceFormat.Unspecified)
                {
                    _tradeLogic.MaxSlippageFormat = _moduleProperties.MaxSlippageFormat;
                }
                if (!double.IsNaN(_moduleProperties.MaxSlippageValue))
                {
                    _tradeLogic.MaxSlippageValue = _moduleProperties.MaxSlippageValue;
                }
            }
            catch (ArgumentException ex)
            {
                if (ex.IsCriticalException())
                {
                    throw;
                }
                Log.Warn("StockAdvancedTrade.ModuleInitialize() - invalid module settings/parameters", ex);
            }
            finally
            {
                _tradeLogic.EndInit();
                _tradeLogicOrders.EndInit();
            }

            // Controls are refreshed only after EndInit, so they show the final state of both
            // logics.
            UpdateControlsFromTradeLogic();
            UpdatePriceButtonTooltips();

            _moduleProperties.EnableNotify = true;
        }

        /// <summary>
        /// Stores the chosen client so it is saved with the module properties.
        /// </summary>
        private void clientAccountSelector_ClientSelected(object sender, EventArgs e)
        {
            _moduleProperties.ClientId = clientAccountSelector.SelectedClientId;
        }

        /// <summary>
        /// Sizes the client/account area once, because the handler detaches itself first. It
        /// returns if client information is missing. With several clients, the selector height is
        /// doubled, for example 21 to 42, and the panel and instrument row move down by 21. With at
        /// most one client and at most one account, and no shared account, the panel shrinks by the
        /// selector height and the instrument row moves up into that space. Other cases, such as
        /// one client with many accounts, leave the layout as it is.
        /// </summary>
        private void clientAccountSelector_ManualSizingRequired(object sender, EventArgs e)
        {
            clientAccountSelector.ManualSizingRequired -= clientAccountSelector_ManualSizingRequired;
            IClientInformation ci = _clientInformation;
            if (ci == null)
            {
                return;
            }
            // The label width matches the instrument label plus 3 pixels, and the selector fills
            // the remaining width up to its maximum.
            clientAccountSelector.SetLabelWidth(labelInstrument.Width + 3);
            clientAccountSelector.SetSelectorWidth(clientAccountSelector.MaximumSize.Width - labelInstrument.Bounds.Right);

            bool multiClient = ci.Clients != null && ci.Clients.Count > 1;
            if (multiClient)
            {
                int heightChange = clientAccountSelector.Height;
                panelAccountInstrument.IncreaseExpandedHeight(heightChange);
                clientAccountSelector.Height += heightChange;
                labelInstrument.Top += heightChange;
                instrumentSelector.Top += heightChange;
                UpdatePanelUIState();
            }
            else
            {
                // Count <= 1 includes zero accounts; an empty list has no shared account, so the
                // selector space is reclaimed.
                bool singleAccountAndClient = ci.Accounts != null && ci.Clients != null && ci.Accounts.Count <= 1 && ci.Clients.Count <= 1;
                if (singleAccountAndClient)
                {
                    bool hasSharedAccount = ci.Accounts.Any(account => account.IsSharedAccount);
                    if (hasSharedAccount == false)
                    {
                        // There's nothing to display in client/account selector, so adjust controls and use the height
                        int heightChange = clientAccountSelector.Height;
                        panelAccountInstrument.IncreaseExpandedHeight(-heightChange);
                        labelInstrument.Top -= heightChange;
                        instrumentSelector.Top -= heightChange;
                        // The selector is sent behind the other controls so the instrument row
                        // placed over its old space stays on top.
                        clientAccountSelector.SendToBack();
                        UpdatePanelUIState();
                    }
                }
            }
        }

        /// <summary>
        /// Focuses the instrument selector until a valid instrument is chosen; after that, focus
        /// goes to the trade amount.
        /// </summary>
        protected override Control GetControlToFocusOnCreation()
        {
            if ((instrumentSelector.SelectedInstrumentData == null) || (!instrumentSelector.SelectedInstrumentData.IsValid))
                return instrumentSelector;
            else
                return amountAdv;
        }
    }
}
