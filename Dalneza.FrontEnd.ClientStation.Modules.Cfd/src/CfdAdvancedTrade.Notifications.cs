/*
 * Drives a CFD trading module that keeps two trade-logic objects side by side: _tradeLogic in
 * TradeMode.Advanced for the trade panel and _tradeLogicOrders in TradeMode.Orders for the orders
 * and market-depth panels. InitializeFromModuleProperties copies stored module properties into the
 * account and allocation selectors and into both logic objects, then refreshes the controls and
 * turns property notifications back on. Shell notifications pass through ModuleOnNotify into the
 * logic objects, selectors or notifiers. ModuleLinkingCurrentState sends the advanced logic's
 * account, contract and allocation key back out. The same partial class also builds the context
 * menu, turns net-orders alerts into to-cover amounts and centres the price panel on layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// This module provides possibility to place trading orders for products defined via PriceLevel package, 
    /// which includes CFD and calendar spread
    /// </summary>
    public partial class CfdAdvancedTrade : ModulePlugIn
    {
        #region Implementation
        /// <summary>
        /// Restores persisted settings into the UI and both trade logics. SelectInstrument runs
        /// before the amount, duration, order type and price steps, because those steps read the
        /// instrument and its supported values afterwards. Controls are updated only once both
        /// logics have left init mode.
        /// </summary>
        private void InitializeFromModuleProperties()
        {
            try
            {
                // Paired with the EndInit calls in the finally block, so both logics leave init
                // mode even when an ArgumentException aborts the settings part way through.
                _tradeLogic.BeginInit();
                _tradeLogicOrders.BeginInit();

                // Initializes account selector
                if (!clientAccountSelector.IsInitialized)
                {
                    // Handlers are attached only on the first call, while the selector is
                    // uninitialized, so calling this method again does not subscribe them twice.
                    // Later calls only reselect the stored account.
                    clientAccountSelector.ManualSizingRequired += new EventHandler(clientAccountSelector_ManualSizingRequired);
                    clientAccountSelector.ClientSelected += new EventHandler(clientAccountSelector_ClientSelected);
                    // Passes _moduleProperties.ClientId, which
                    // clientAccountSelector_ClientSelected keeps current when the user picks a
                    // client.
                    clientAccountSelector.Initialize(_clientInformation, InstrumentTypes.Cfd, _moduleProperties.Account, _moduleProperties.ClientId);
                }
                else
                {
                    clientAccountSelector.SetSelectedAccountId(_moduleProperties.Account, false);
                }

                // Sets account selectors into allocationKeySelector
                if (!string.IsNullOrEmpty(_moduleProperties.Account))
                {
                    // Both allocation key selectors receive the same account, so the advanced and
                    // orders panels allocate against one account. With no stored account, a "DMA"
                    // AccountType parameter makes the selector choose the DMA account instead.
                    allocationKeySelector.Account = clientAccountSelector.SelectedAccount;
                    allocationKeySelectorOrders.Account = clientAccountSelector.SelectedAccount;
                }
                else if (Parameters["AccountType"] == "DMA")
                {
                    clientAccountSelector.SelectDmaAccount();
                }

                // An AllocationKeyId of zero or below means no key was stored, and both selectors
                // keep their current key.
                if (_moduleProperties.AllocationKeyId > 0)
                {
                    allocationKeySelector.SelectedAllocationKey = _clientInformation.GetAllocationKey(_moduleProperties.AllocationKeyId);
                    allocationKeySelectorOrders.SelectedAllocationKey = _clientInformation.GetAllocationKey(_moduleProperties.AllocationKeyId);
                }

                // These shell values are copied once here. ModuleOnNotify keeps them in sync on
                // SubscriptionStatesChanged and TradingSafetySettingsChanged.
                _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                _tradeLogicOrders.IsTradingEnabled = Shell.IsTradingEnabled;
                _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                _tradeLogicOrders.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                _tradeLogic.TradeMode = TradeMode.Advanced;
                _tradeLogicOrders.TradeMode = TradeMode.Orders;
                _tradeLogicOrders.TrailingStopMode = _moduleProperties.OrderTrailingStopMode;
                // The advanced trade feed runs only while the information panel is visible and not
                // collapsed. For the orders logic, the chained assignment ties both the trade feed
                // and market depth to the market-depth panel's visibility.
                _tradeLogic.EnableTradeFeed = _moduleProperties.PanelInformationVisible && !_moduleProperties.PanelInformationCollapsed;
                _tradeLogicOrders.EnableTradeFeed = _tradeLogicOrders.EnableMarketDepth = _moduleProperties.PanelMarketDepthVisible;

                // Reset Allocation key only right after successful order/trade because ClientStation must restore it only if the user changes it. 
                // Typically to the default one. This happens only when TradingPermission is granted to user
                _tradeLogic.ResetAllocationKeyAfterTrade = true;
                _tradeLogicOrders.ResetAllocationKeyAfterTrade = true;

                // InstrumentSelector
                SelectInstrument(_moduleProperties.Instrument, false);

                // The advanced side always starts on Buy, while the orders side restores the
                // stored OrderBuySell.
                _tradeLogic.BuySell = BuySellType.Buy;
                _tradeLogicOrders.BuySell = _moduleProperties.OrderBuySell;

                // AdvTrade AmountSelector
                if (_moduleProperties.Amount > 0 && _moduleProperties.Amount <= _tradeLogic.MaxAmount)
                {
                    // A stored amount is used only if it lies in (0, MaxAmount]. For example, 0,
                    // or a value above MaxAmount, falls back to the instrument's default amount
                    // when an instrument is stored. With no stored instrument the amount is left
                    // as it was.
                    _tradeLogic.Amount = _moduleProperties.Amount;
                }
                else if (_moduleProperties.Instrument != null)
                {
                    _tradeLogic.Amount = Shell.Instruments.GetDefaultAmount(_moduleProperties.Instrument);
                }

                if (_tradeLogic.Instrument != null)
                {
                    // Uses the stored duration if the instrument supports it, otherwise GTC if
                    // supported, otherwise DO. The advanced side never restores an expiry date or
                    // period, so it passes DateTime.MinValue and DurationPeriod.None.
                    if (_tradeLogic.IsSupportedOrderDuration(_moduleProperties.AdvancedTradeOrderDuration))
                        _tradeLogic.OrderDuration = new OrderDuration(_moduleProperties.AdvancedTradeOrderDuration, DateTime.MinValue, DurationPeriod.None);
                    else
                        _tradeLogic.OrderDuration = new OrderDuration(_tradeLogic.IsSupportedOrderDuration(DurationType.GTC) ? DurationType.GTC : DurationType.DO, DateTime.MinValue, DurationPeriod.None);
                }

                // OrderTradePanel AmountSelector
                if (_moduleProperties.OrderAmount > 0 && _moduleProperties.OrderAmount <= _tradeLogicOrders.MaxAmount)
                {
                    // Applies the same range rule as the advanced amount, but checked against the
                    // orders logic's own MaxAmount.
                    _tradeLogicOrders.Amount = _moduleProperties.OrderAmount;
                }
                else if (_moduleProperties.Instrument != null)
                {
                    _tradeLogicOrders.Amount = Shell.Instruments.GetDefaultAmount(_moduleProperties.Instrument);
                }

                // OrderTradePanel ExpiryDateTimePickerSelector
                if (_tradeLogicOrders.Instrument != null)
                {
                    // Unlike the advanced side, an unsupported stored duration or order type is
                    // skipped here, leaving the orders logic's current value. A supported duration
                    // brings back its stored expiry date and period.
                    if (_tradeLogicOrders.IsSupportedOrderDuration(_moduleProperties.OrderDuration))
                        _tradeLogicOrders.OrderDuration = new OrderDuration(_moduleProperties.OrderDuration, _moduleProperties.OrderExpiryDate, _moduleProperties.OrderDurationPeriod);

                    // OrderTradePanel OrderType
                    if (_tradeLogicOrders.IsSupportedOrderType(_moduleProperties.OrderType))
                        _tradeLogicOrders.OrderType = _moduleProperties.OrderType;
                }

                // OrderTradePanel priceUpDownOrderPrice
                if (PriceHelper.IsValidPriceValueForInstrument(_moduleProperties.OrderPrice, _moduleProperties.Instrument))
                {
                    // The price goes into both the up-down control and the orders logic, and only
                    // when PriceHelper accepts it for the stored instrument.
                    priceUpDownOrderPrice.Price = _moduleProperties.OrderPrice;
                    _tradeLogicOrders.OrderPrice = _moduleProperties.OrderPrice;
                }

                // AdvTrade MaxSlippage
                if (_moduleProperties.UseMaxSlippage.HasValue)
                {
                    // Each slippage setting is applied only when it was stored: a non-null flag, a
                    // format other than None, or a value other than NaN. Otherwise the logic keeps
                    // its own default.
                    _tradeLogic.UseMaxSlippage = _moduleProperties.UseMaxSlippage.Value;
                }

                if (_moduleProperties.MaxSlippageFormat != DistanceFormat.None)
                {
                    _tradeLogic.MaxSlippageFormat = _moduleProperties.MaxSlippageFormat;
                }

                if (!double.IsNaN(_moduleProperties.MaxSlippageValue))
                {
                    _tradeLogic.MaxSlippageValue = _moduleProperties.MaxSlippageValue;
                }
            }
            catch (ArgumentException exception)
            {
                // Exceptions that Util.IsCriticalException flags are rethrown. Other
                // ArgumentExceptions from bad settings are logged as a warning, and initialization
                // goes on through the finally block and the UI refresh.
                if (Util.IsCriticalException(exception))
                    throw;
                ClientStation.Log.Warn("CfdAdvancedTrade.ModuleInitialize() - invalid module settings/parameters", exception);
            }
            finally
            {
                _tradeLogic.EndInit();
                _tradeLogicOrders.EndInit();
            }

            // Runs after EndInit so the controls show the final state of both logics.
            UpdateControlsFromTradeLogic();
            UpdateButtonTooltips();

            // re-enable property change notifications
            _moduleProperties.EnableNotify = true;
        }

        /// <summary>
        /// Stores the chosen client in module properties, which InitializeFromModuleProperties
        /// passes back to clientAccountSelector.Initialize.
        /// </summary>
        private void clientAccountSelector_ClientSelected(object sender, EventArgs e)
        {
            _moduleProperties.ClientId = clientAccountSelector.SelectedClientId;
        }

        private void clientAccountSelector_ManualSizingRequired(object sender, EventArgs e)
        {
            // The handler removes itself first, so the sizing adjustment happens at most once per
            // subscription.
            clientAccountSelector.ManualSizingRequired -= new EventHandler(clientAccountSelector_ManualSizingRequired);

            // Reads the field into a local so the null check and the later uses see the same
            // object.
            var clientInformation = _clientInformation;
            if (clientInformation == null)
                return;

            // Aligns the selector's label with the instrument label plus 3 pixels, and lets the
            // selector fill the width to the right of that label.
            clientAccountSelector.SetLabelWidth(labelInstrument.Width + 3);
            clientAccountSelector.SetSelectorWidth(clientAccountSelector.MaximumSize.Width - labelInstrument.Bounds.Right);

            // With several clients, the selector is doubled in height. For example, a 24-pixel
            // selector grows to 48, the panel expands by 24, and the instrument row moves down 24.
            // If Clients or Accounts is null, neither branch runs and the layout stays unchanged.
            if ((clientInformation.Clients != null) && (clientInformation.Clients.Count > 1))
            {
                // increase panel height a little
                int heightShift = clientAccountSelector.Height;
                panelAccountInstrument.IncreaseExpandedHeight(heightShift);
                clientAccountSelector.Height += heightShift;

                labelInstrument.Top += heightShift;
                instrumentSelector.Top += heightShift;
                UpdatePanelUIState();
            }
            else if ((clientInformation.Accounts != null) && (clientInformation.Accounts.Count <= 1) && (clientInformation.Clients != null) && (clientInformation.Clients.Count <= 1))
            {
                // we need to delete this panel - but keep shared account!!
                if (clientInformation.Accounts.Any(account => account.IsSharedAccount))
                {
                    // DO NOT HIDE THIS PANEL
                }
                else
                {
                    // decrease panel height a little
                    int heightShift = clientAccountSelector.Height;
                    // At most one account and one client, none shared: the panel shrinks by the
                    // selector's height and the instrument row moves up into its place.
                    panelAccountInstrument.IncreaseExpandedHeight(-heightShift);
                    labelInstrument.Top -= heightShift;
                    instrumentSelector.Top -= heightShift;
                    clientAccountSelector.SendToBack(); // now clientAccountSelector is hidden

                    UpdatePanelUIState();
                }
            }
        }

        /// <summary>
        /// Focuses the instrument selector while no valid instrument is selected, otherwise the
        /// advanced amount control.
        /// </summary>
        protected override Control GetControlToFocusOnCreation()
        {
            if ((instrumentSelector.SelectedInstrumentData == null) || !instrumentSelector.SelectedInstrumentData.IsValid)
                return instrumentSelector;
            return amountAdv;
        }

        /// <summary>
        /// Both logics share the ShowPreTradeDisclaimer handler. Trade-executed and order-placed
        /// events are taken only from the advanced logic's TradeObject, and market info and depth
        /// events only from the orders logic.
        /// </summary>
        private void SubscribeEvents()
        {
            // TradeLogic Events
            _tradeLogic.TradeDataUpdated += TradeLogic_TradeDataUpdated;
            _tradeLogic.TradeStateUpdated += TradeLogic_TradeStateUpdated;
            _tradeLogic.UserMessage += TradeLogic_UserMessage;
            _tradeLogic.UserMessageClear += TradeLogic_UserMessageClear;
            _tradeLogic.PropertyChanged += TradeLogic_PropertyChanged;
            _tradeLogic.TradeFeedUpdate += TradeLogic_TradeFeedUpdate;
            _tradeLogic.ApproveOrderTrade += TradeLogic_ApproveOrderTrade;
            _tradeLogic.ShowPreTradeDisclaimer += ShowPreTradeDisclaimer;
            _tradeLogic.TradeObject.TradeExecuted += new EventHandler<TradeExecutedEventArgs>(TradeLogic_TradeObject_TradeExecuted);
            _tradeLogic.TradeObject.OrderPlaced += new EventHandler<OrderPlacedEventArgs>(TradeLogic_TradeObject_OrderPlaced);

            // TradeLogicOrders Events 
            _tradeLogicOrders.TradeDataUpdated += TradeLogicOrders_TradeDataUpdated;
            _tradeLogicOrders.TradeStateUpdated += TradeLogicOrders_TradeStateUpdated;
            _tradeLogicOrders.UserMessage += TradeLogicOrders_UserMessage;
            _tradeLogicOrders.UserMessageClear += TradeLogicOrders_UserMessageClear;
            _tradeLogicOrders.PropertyChanged += TradeLogicOrders_PropertyChanged;
            _tradeLogicOrders.TradeFeedUpdate += TradeLogicOrders_TradeFeedUpdate;
            _tradeLogicOrders.ApproveOrderTrade += TradeLogicOrders_ApproveOrderTrade;
            _tradeLogicOrders.ShowPreTradeDisclaimer += ShowPreTradeDisclaimer;
            _tradeLogicOrders.MarketInfoUpdated += TradeLogicOrders_MarketInfoUpdated;
            _tradeLogicOrders.MarketDepthSupportUpdated += TradeLogicOrders_MarketDepthSupportUpdated;

            // Network Alerters
            _netOrdersAlerter.SomethingChanged += NetOrdersAlerter_SomethingChanged;
            _netOrdersAlerter.UserError += NetOrdersAlerter_UserError;
        }

        #region Persistence
        /// <summary>
        /// Restoring state only loads _moduleProperties. InitializeFromModuleProperties later
        /// pushes those values into the controls.
        /// </summary>
        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            _moduleProperties.ImportModuleState(data);
        }

        /// <summary>
        /// Export does not depend on workspaceClosing; the same state is written either way.
        /// </summary>
        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            _moduleProperties.ExportModuleState(data);
        }

        /// <summary>
        /// Called from the main thread when the module should suspend tasks.
        /// Module must not throw exceptions from this function.
        /// All pending tasks must be finished after the return from this function.
        /// </summary>
        protected override void ModuleSuspend()
        {
            // suspend own tradeLogic object updates
            if (_tradeLogic != null)
                _tradeLogic.Suspend();

            // Each logic is null-checked on its own, so suspension works even if only one of them
            // exists.
            if (_tradeLogicOrders != null)
                _tradeLogicOrders.Suspend();
        }

        /// <summary>
        /// Called from the main thread when the module should resume tasks.
        /// Module must not throw exceptions from this function.
        /// </summary>
        protected override void ModuleResume()
        {
            // resume own TradingLogic object updates
            if (_tradeLogic != null)
                _tradeLogic.Resume();

            // The orders logic resumes only while the market-depth panel is visible, or the orders
            // panel is visible and expanded. Otherwise it stays suspended after ModuleSuspend.
            if (_tradeLogicOrders != null && (
                    _moduleProperties.PanelMarketDepthVisible || 
                    (_moduleProperties.PanelOrdersVisible && !panelOrders.Collapsed)))
                _tradeLogicOrders.Resume();
        }
        #endregion

        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                case ClientStationEvent.TradingEnabledChanged:
                    // Both TradingEnabledChanged and PermissionsChanged re-evaluate
                    // IsTradeLogicPropertyChangeAllowed to enable or disable the whole module.
                    base.Enabled = IsTradeLogicPropertyChangeAllowed;
                    break;
                case ClientStationEvent.PermissionsChanged:
                    base.Enabled = IsTradeLogicPropertyChangeAllowed;
                    break;
                case ClientStationEvent.SubscriptionStatesChanged:
                    // Re-reads the shell's trading flag into both logics, mirroring the initial
                    // copy in InitializeFromModuleProperties.
                    if (_tradeLogic != null)
                        _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                    if (_tradeLogicOrders != null)
                        _tradeLogicOrders.IsTradingEnabled = Shell.IsTradingEnabled;
                    break;
                case ClientStationEvent.TradingSafetySettingsChanged:
                    if (_tradeLogic != null)
                        _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                    if (_tradeLogicOrders != null)
                        _tradeLogicOrders.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                    break;
                // Only the UseSecondAlternativePriceColors setting is forwarded, and only to the
                // advanced logic.
                case ClientStationEvent.PriceColorSettingsChanged:
                    // updates Price caption fore-color
                    if (e.Data.ToString() == "UseSecondAlternativePriceColors")
                        _tradeLogic.PriceColorSettingsChanged();
                    break;
                case ClientStationEvent.ChannelStatusChanged:
                    // ignoring
                    break;
                case ClientStationEvent.MarketStatusChanged:
                    // ignoring
                    break;
                case ClientStationEvent.InstrumentsUpdated:
                    instrumentSelector.RefreshRecentlyTradedInstruments();
                    break;
                case ClientStationEvent.CurrentInstrumentContractChanged:
                    // Linked-module notifications are handed to the notifiers. The "as" casts turn
                    // payloads of another type into null.
                    if (_instrumentNotifier != null)
                        _instrumentNotifier.HandleNotification(e.Data as InstrumentContract);
                    break;
                case ClientStationEvent.TradePostTradeStatusChanged:
                    UpdateAddRelatedOrder();
                    break;
                case ClientStationEvent.ModuleLinkingGroupInfoChanged:
                    instrumentSelector.ModuleLinkingGroup = Shell.ModuleLinkingGroups.GetGroup(this);
                    break;
                case ClientStationEvent.ClientInformationChanged:
                    if (_clientInformation != null)
                        _clientInformation.RefreshAllocationData();
                    break;
                case ClientStationEvent.AccountChanged:
                    if (_accountNotifier != null)
                        _accountNotifier.HandleNotification(e.Data as Account);
                    break;
                case ClientStationEvent.AllocationKeyChanged:
                    if (_allocationKeyNotifier != null)
                        _allocationKeyNotifier.HandleNotification(e.Data as AllocationKeyInfo);
                    break;
                case ClientStationEvent.NewPreTradeDisclaimers:
                    // Disclaimer refreshes need an instrument on the advanced logic. A rule
                    // matching neither the instrument's type nor its subtype is ignored, while a
                    // match on either one refreshes both logics. Payloads that are not rules also
                    // refresh both.
                    if (_tradeLogic == null)
                        break;
                    if (_tradeLogic.Instrument == null)
                        break;
                    if (e.Data is PreTradeDisclaimerRule pretradedisclaimer && 
                        !pretradedisclaimer.IsCompatibleInstrumentTypes(_tradeLogic.Instrument.Type) && 
                        !pretradedisclaimer.IsCompatibleSubTypes(_tradeLogic.Instrument.SubType))
                        break;
                    _tradeLogic.PreTradedeDisclaimersChanged();
                    _tradeLogicOrders.PreTradedeDisclaimersChanged();
                    break;
            }
        }

        /// <summary>
        /// Builds the top items (select instrument, add to favorites), an optional modules section,
        /// then copy/paste and a settings submenu holding duration, related orders, amounts and
        /// panel toggles.
        /// </summary>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            var parentMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);
            var orderDurationMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuOrderDurationSubMenu);
            var selectInstrument = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSelectInstrument, null, ContextMenuSelectInstrument_OnClick);
            var addToFavorites = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuAddToFavorites, null, ContextMenuAddToFavorites_OnClick);
            var copy = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
            var paste = ContextMenuHelper.MakeModuleMenuPasteItem(ContextMenuEditPaste_OnClick);
            var gtcOrder = new ToolStripMenuItem_WithClickCleanup(StringHelper.GetString(DurationType.GTC), null, ContextMenuDurationGtcOrder_OnClick);
            var doOrder = new ToolStripMenuItem_WithClickCleanup(StringHelper.GetString(DurationType.DO), null, ContextMenuDurationDoOrder_OnClick);
            var addRelatedOrders = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuAddRelatedOrdersDialog, null, ContextMenuAddRelatedOrder_OnClick);

            // Order Duration
            orderDurationMenu.DropDown.ImageList = menu.ImageList;
            orderDurationMenu.DropDownItems.AddRange(new ToolStripItem[] { gtcOrder, doOrder });
            // Visibility follows the durations the advanced logic supports. The check mark follows
            // the stored AdvancedTradeOrderDuration rather than the logic's current duration.
            gtcOrder.Visible = _tradeLogic.IsSupportedOrderDuration(DurationType.GTC);
            gtcOrder.Checked = _moduleProperties.AdvancedTradeOrderDuration == DurationType.GTC;
            doOrder.Visible = _tradeLogic.IsSupportedOrderDuration(DurationType.DO);
            doOrder.Checked = _moduleProperties.AdvancedTradeOrderDuration == DurationType.DO;
            orderDurationMenu.Enabled = _tradeLogic.Instrument != null; ;
            orderDurationMenu.Visible = true;

            // AddRelatedOrders
            var areOrdersEnabled = EnableAddRelatedOrders;
            // Shown checked only when related orders are allowed and the stored option is on.
            addRelatedOrders.Checked = areOrdersEnabled && _moduleProperties.ShowAddRelatedOrders;
            addRelatedOrders.Enabled = areOrdersEnabled;

            // TradingPanel Visible
            var tradingPanelVisible = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowTradePanel, null, ContextMenuTradePanel_OnClick);
            tradingPanelVisible.Checked = panelTrading.Visible;
            // A visible panel's toggle is disabled unless market depth or the orders panel is also
            // visible, so the last panel cannot be hidden. For example, with only the trading
            // panel shown, its item is checked but disabled.
            tradingPanelVisible.Enabled = !panelTrading.Visible || panelMarketDepth.Visible || panelOrders.Visible;

            // OrdersPanel Visible
            var ordersPanelVisible = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowOrdersPanel, null, ContextMenuOrdersPanel_OnClick);
            ordersPanelVisible.Checked = panelOrders.Visible;
            // Applies the same last-visible-panel rule to the orders panel, counting the trading
            // and market-depth panels.
            ordersPanelVisible.Enabled = !panelOrders.Visible || panelTrading.Visible || panelMarketDepth.Visible;

             // Information Panel Visible
            var infoPanelVisible = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowInformationPanel, null, ContextMenuInfoPanel_OnClick);
            infoPanelVisible.Checked = panelInformation.Visible;
            // The information panel toggle is disabled for DecimalizedOption instruments and
            // enabled when no instrument is selected.
            infoPanelVisible.Enabled = _tradeLogic.Instrument == null || _tradeLogic.Instrument.Type != InstrumentTypes.DecimalizedOption;

            // add all the subitems to the menu
            parentMenu.DropDown.ImageList = menu.ImageList;
            // The amount editor item, labelled with the instrument symbol, is added only when an
            // instrument is selected.
            if (_tradeLogic.Instrument != null)
            {
                var editAmounts = new ToolStripMenuItem_WithClickCleanup(string.Format(ClientStation.Strings.AmountEditAmount1, _tradeLogic.Instrument.Symbol), null, ContextMenuEditAmounts_OnClick);
                parentMenu.DropDownItems.AddRange(new ToolStripItem[] { addRelatedOrders, orderDurationMenu, new ToolStripSeparator(), editAmounts, new ToolStripSeparator(),
                                                                        tradingPanelVisible });
            }
            else
            {
                parentMenu.DropDownItems.AddRange(new ToolStripItem[] { addRelatedOrders, orderDurationMenu, new ToolStripSeparator(), 
                                                                        tradingPanelVisible });
            }

            // The market-depth toggle exists only for DMA accounts and follows the same
            // last-visible-panel rule.
            if (_hasDmaAccount)
            {
                var marketDepthVisible = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowMarketDepthPanel, null, ContextMenuMarketDepthPanel_OnClick);
                marketDepthVisible.Checked = panelMarketDepth.Visible;
                marketDepthVisible.Enabled = _hasDmaAccount && (!panelMarketDepth.Visible || panelTrading.Visible || panelOrders.Visible);
                parentMenu.DropDownItems.Add(marketDepthVisible);
            }

            parentMenu.DropDownItems.AddRange(new ToolStripItem[] { ordersPanelVisible, infoPanelVisible });

            // check whether we have instruments in the clipboard
            var canPaste = UIHelper.HasInstruments(Clipboard.GetDataObject(), InstrumentTypes.Cfd);
            addToFavorites.Enabled = _tradeLogic.Instrument != null;
            copy.Enabled = _tradeLogic.Instrument != null;
            paste.Enabled = canPaste;           

            menu.Items.AddRange(new ToolStripItem[] { selectInstrument, addToFavorites });

            // append "start module" functionality!
            if (_tradeLogic.Instrument != null)
                ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, _tradeLogic.Instrument, ContextMenuModule_OnClick, ModuleItem, _tradeMakerAlerter);

            // append own items
            menu.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), copy, paste, new ToolStripSeparator(), parentMenu});
        }

        #region Properties
        /// <summary>
        /// Supplies the ModuleProperties instance that becomes _moduleProperties, bound to this
        /// module.
        /// </summary>
        protected override ModulePropertiesBase ModuleCreateProperties() { return new ModuleProperties(this); }

        /// <summary>
        /// Cfd Advanced Trade Module now handles IModule among module instances
        /// </summary>
        public override int SupportedModuleLinkingVersion { get { return 1; } }

        /// <summary>
        /// Called when module should generate notification from its current state. Typically call
        /// to ShellNotify(eSomething, myStateObject);
        /// </summary>
        public override IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
        {
            get
            {
                // Reports the three linked values, all taken from the advanced logic, under the
                // same event types that ModuleOnNotify consumes from linked modules.
                return new List<NotifyEventArgs>
                {
                    // account notification
                    new NotifyEventArgs(ClientStationEvent.AccountChanged, _tradeLogic.AccountObject),
                    // instrument contract notification
                    new NotifyEventArgs(ClientStationEvent.CurrentInstrumentContractChanged, _tradeLogic.GetInstrumentContract()),
                    // allocation key notification
                    new NotifyEventArgs(ClientStationEvent.AllocationKeyChanged, _tradeLogic.AllocationKey)
                };
            }
        }

        #endregion
        #endregion

        #region AllocationKey related Code
        private void NetOrdersAlerter_SomethingChanged(object sender, InstrumentAlerterEventArgs<Netting.NetOrdersDetails, InstrumentContract> e)
        {
            // Keeps the alerter's net orders only when they match the advanced logic's instrument
            // and account and the instrument supports orders for its trade subtype. Otherwise the
            // orders are cleared.
            if (_tradeLogic != null && Netting.NetOrdersAlerter.NetOrdersMatches(e.Data, _tradeLogic.Instrument, null, _tradeLogic.Account) && _tradeLogic.Instrument.SupportsOrders(_tradeLogic.TradeSubType))
                _currentNetOrders = e.Data.NetOrders;
            else
                _currentNetOrders = null;

            // To-cover is net orders ToCover plus the net position. For example, ToCover 5 and a
            // position of -3 give 2. If either value is missing, NaN propagates into the result.
            // The orders panel uses the same net orders but the orders logic's position.
            amountAdv.ToCoverAmount = (_currentNetOrders?.ToCover ?? double.NaN) + (_tradeLogic?.NetPosition?.Overall ?? double.NaN);
            amountOrder.ToCoverAmount = (_currentNetOrders?.ToCover ?? double.NaN) + (_tradeLogicOrders?.NetPosition?.Overall ?? double.NaN);
        }

        private void NetOrdersAlerter_UserError(object sender, ErrorMessageEventArgs e)
        {
            // Alerter errors are shown to the user as warnings rather than thrown.
            ShellShowMessage(e.Message, UserMessageType.Warning);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);

            // Centres panelPriceAndButtons, clamped between 0 and labelPlaceholder.Left. For
            // example, 400 px of space and a 200 px panel give 100, cut to 80 if the placeholder
            // sits at 80. A panel wider than its container gives a negative value, clamped to 0.
            var leftPlacableSpace = (panelAdvTradeControls.Width - panelPriceAndButtons.Width) / 2;
            var newLeftPanelPriceAndButtonsLeft = MathHelper.Clamp(leftPlacableSpace, 0, labelPlaceholder.Left);
            panelPriceAndButtons.Left = newLeftPanelPriceAndButtonsLeft;
        }
        #endregion

        #region Instrument Subscribe Unsubscribe
        /// <summary>
        /// Handles InstrumentContract notifications
        /// </summary>
        /// <param name="instrumentContract">Instrument contract</param>
        private void HandleInstrumentContractNotification(InstrumentContract instrumentContract)
        {
            // Null contracts are ignored. Otherwise the contract's instrument is resolved through
            // the shell and selected with the flag set to true, unlike the false used during
            // initialization.
            if (instrumentContract != null)
            {
                var instrumentById = Shell.Instruments.DissolveInstrument(instrumentContract.Instrument);
                SelectInstrument(instrumentById, true);
            }
        }
        #endregion
    }
}
