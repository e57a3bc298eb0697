/*
 * Connects the futures trading module to its two trade logic objects, the net-orders alerter and
 * the shell. One logic drives quick and advanced trades, and the other drives the orders and
 * market depth panels. Shell notifications are routed into both logics or into the instrument,
 * account and allocation-key notifiers. Account and instrument changes go to both logics inside a
 * BeginChanges/EndChanges batch, so each logic receives the change together. Refresh helpers copy
 * logic state back into controls, the window caption, cost labels and the allocation preview menu.
 * Shared state includes _currentNetOrders, _previousDefaultAmount and _allocationPreviewFlags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Properties;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls;
using AdvancedTradeType = Dalneza.FrontEnd.ClientStation.AdvancedTradeType;
using OrderType = Dalneza.Mits2.Communication.OrderType;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Implements a trading module for Futures (Single Instrument orders).
    /// </summary>
    public partial class FuturesAdvancedTrade : ModulePlugIn
    {
        /// <summary>
        /// Wires handlers to the two logics and the alerter, so all three fields must be created
        /// before this runs. Both logics use the same ShowPreTradeDisclaimer handler. Only the
        /// orders logic reports market info and market depth support changes.
        /// </summary>
        private void SubscribeEvents()
        {
            _tradeLogic.TradeDataUpdated += TradeLogic_TradeDataUpdated;
            _tradeLogic.TradeStateUpdated += TradeLogic_TradeStateUpdated;
            _tradeLogic.UserMessage += TradeLogic_UserMessage;
            _tradeLogic.UserMessageClear += TradeLogic_UserMessageClear;
            _tradeLogic.PropertyChanged += TradeLogic_PropertyChanged;
            _tradeLogic.TradeFeedUpdate += TradeLogic_TradeFeedUpdate;
            _tradeLogic.ApproveOrderTrade += TradeLogic_ApproveOrderTrade;
            _tradeLogic.ShowPreTradeDisclaimer += ShowPreTradeDisclaimer;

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

            _netOrdersAlerter.SomethingChanged += NetOrdersAlerter_SomethingChanged;
            _netOrdersAlerter.UserError += NetOrdersAlerter_UserError;
        }

        /// <exclude />
        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            // State import and export are handled by the module properties object;
            // ModulePersistState passes no workspaceClosing flag on to it.
            _moduleProperties.ImportModuleState(data);
        }

        /// <exclude />
        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            _moduleProperties.ExportModuleState(data);
        }

        /// <exclude />
        protected override void ModuleSuspend()
        {
            // Each logic is suspended on its own null check, so suspending works even if only one
            // logic exists.
            if (_tradeLogic != null)
            {
                _tradeLogic.Suspend();
            }
            if (_tradeLogicOrders != null)
            {
                _tradeLogicOrders.Suspend();
            }
        }

        /// <exclude />
        protected override void ModuleResume()
        {
            if (_tradeLogic != null)
            {
                _tradeLogic.Resume();
            }
            // Because && binds tighter than ||, the orders logic resumes when the market depth
            // panel is visible, or when the orders panel is visible and not collapsed. For
            // example, a visible but collapsed orders panel with depth hidden leaves the orders
            // logic suspended.
            if (_tradeLogicOrders != null && (_moduleProperties.PanelMarketDepthVisible || _moduleProperties.PanelOrdersVisible && (!panelOrders.Collapsed)))
            {
                _tradeLogicOrders.Resume();
            }
        }

        /// <exclude />
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            // Event types not listed below are ignored. Most cases check a logic or notifier for
            // null before touching it.
            switch (e.EventType)
            {
                //prevent trade while market depth is being loaded
                case ClientStationEvent.BeginLoadMarketDepth:
                    // Begin disables the module, and end recomputes Enabled from the property
                    // rather than hard-coding true.
                    this.Enabled = false;
                    break;
                case ClientStationEvent.EndLoadMarketDepth:
                    this.Enabled = IsTradeLogicPropertyChangeAllowed;
                    break;
                // The shell's trading flag is copied into each logic that exists, so both logics
                // gate trading on the same value.
                case ClientStationEvent.TradingEnabledUpdated:
                    if (_tradeLogic != null)
                        _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                    if (_tradeLogicOrders != null)
                        _tradeLogicOrders.IsTradingEnabled = Shell.IsTradingEnabled;
                    break;
                case ClientStationEvent.TradingSafetySettingsChange:
                    if (_tradeLogic != null)
                        _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                    if (_tradeLogicOrders != null)
                        _tradeLogicOrders.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                    break;
                case ClientStationEvent.PreTradeDisclaimerRuleUpdated:
                    // Nothing happens without a selected instrument. A null rule, or a rule
                    // matching either the instrument type or its subtype, tells both logics to
                    // refresh disclaimers. A rule matching neither returns early without doing so.
                    if (_tradeLogic != null && _tradeLogic.Instrument != null)
                    {
                        var rule = e.Data as PreTradeDisclaimerRule;
                        if (rule != null
                            && !rule.IsCompatibleInstrumentTypes(((Instrument)_tradeLogic.Instrument).Type)
                            && !rule.IsCompatibleSubTypes(_tradeLogic.Instrument.SubType))
                            return;
                        _tradeLogic.PreTradedeDisclaimersChanged();
                        _tradeLogicOrders.PreTradedeDisclaimersChanged();
                    }
                    break;
                case ClientStationEvent.ColorSettingsChanged:
                    // Only the alternative price colour setting triggers a refresh, and only the
                    // quick-trade logic is told about it.
                    if (e.Data.ToString() == "UseSecondAlternativePriceColors")
                        _tradeLogic.PriceColorSettingsChanged();
                    break;
                case ClientStationEvent.RecentlyTradedInstrumentsChanged:
                    instrumentSelector.RefreshRecentlyTradedInstruments();
                    break;
                case ClientStationEvent.AllocationKeyUpdated:
                    if (_clientInformation != null)
                    {
                        _clientInformation.RefreshAllocationData();
                    }
                    break;
                case ClientStationEvent.ContractUpdated:
                    // Contract, account and allocation-key events go through notifiers rather than
                    // straight to the logics; a wrong payload type arrives as null through the as
                    // cast.
                    if (_instrumentNotifier != null)
                    {
                        _instrumentNotifier.HandleNotification(e.Data as InstrumentContract);
                    }
                    break;
                case ClientStationEvent.AccountUpdated:
                    if (_accountNotifier != null)
                    {
                        _accountNotifier.HandleNotification(e.Data as Account);
                    }
                    break;
                case ClientStationEvent.AllocationKeyChanged:
                    if (_allocationKeyNotifier != null)
                    {
                        _allocationKeyNotifier.HandleNotification(e.Data as AllocationKeyInfo);
                    }
                    break;
                case ClientStationEvent.LinkingGroupsUpdated:
                    // Re-reads this module's linking group from the shell so the instrument
                    // selector follows any regrouping.
                    instrumentSelector.ModuleLinkingGroup = Shell.ModuleLinkingGroups.GetGroup(this);
                    break;
            }
        }

        /// <exclude />
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            // Builds the menu in this order: select instrument, add to favorites, an optional
            // modules section, copy and paste, then the settings submenu holding the panel
            // toggles.
            var menuSettings = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);
            var itemSelectInstrument = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSelectInstrument, null, ContextMenuSelectInstrument_OnClick);
            var itemAddToFavorites = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuAddToFavorites, null, ContextMenuAddToFavorites_OnClick);
            var itemEditCopy = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
            var itemEditPaste = ContextMenuHelper.MakeModuleMenuPasteItem(ContextMenuEditPaste_OnClick);

            var itemShowTradePanel = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowTradePanel, null, ContextMenuTradePanel_OnClick);
            itemShowTradePanel.Checked = panelTrading.Visible;
            // Each of the three main panel toggles can only be switched off while another of those
            // three panels is visible, so at least one always stays shown. The information panel
            // is outside this rule.
            itemShowTradePanel.Enabled = !panelTrading.Visible || panelMarketDepth.Visible || panelOrders.Visible;

            var itemShowMarketDepthPanel = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowMarketDepthPanel, null, ContextMenuMarketDepthPanel_OnClick);
            itemShowMarketDepthPanel.Checked = panelMarketDepth.Visible;
            itemShowMarketDepthPanel.Enabled = !panelMarketDepth.Visible || panelTrading.Visible || panelOrders.Visible;

            var itemShowOrdersPanel = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowOrdersPanel, null, ContextMenuOrdersPanel_OnClick);
            itemShowOrdersPanel.Checked = panelOrders.Visible;
            itemShowOrdersPanel.Enabled = !panelOrders.Visible || panelTrading.Visible || panelMarketDepth.Visible;

            var itemShowInfoPanel = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowInformationPanel, null, ContextMenuInfoPanel_OnClick);
            itemShowInfoPanel.Checked = panelInformation.Visible;

            menuSettings.DropDown.ImageList = menu.ImageList;

            // The edit-amount entry needs the instrument symbol for its caption, so it and its
            // separator appear only when an instrument is selected.
            if (_tradeLogic.Instrument != null)
            {
                var itemAmount = new ToolStripMenuItem_WithClickCleanup(string.Format(ClientStation.Strings.AmountEditAmount1, ((Instrument)_tradeLogic.Instrument).Symbol), null, ContextMenuEditAmounts_OnClick);
                menuSettings.DropDownItems.AddRange(new ToolStripItem[]
                {
                    itemAmount,
                    new ToolStripSeparator(),
                    itemShowTradePanel,
                    itemShowMarketDepthPanel,
                    itemShowOrdersPanel,
                    itemShowInfoPanel,
                });
            }
            else
            {
                menuSettings.DropDownItems.AddRange(new ToolStripItem[]
                {
                    itemShowTradePanel,
                    itemShowMarketDepthPanel,
                    itemShowOrdersPanel,
                    itemShowInfoPanel,
                });
            }

            // Paste is enabled only when the clipboard holds futures instruments; copy and
            // favorites need a selected instrument.
            bool hasFutureInstruments = UIHelper.HasInstruments(Clipboard.GetDataObject(), InstrumentTypes.Future);
            itemAddToFavorites.Enabled = _tradeLogic.Instrument != null;
            itemEditCopy.Enabled = _tradeLogic.Instrument != null;
            itemEditPaste.Enabled = hasFutureInstruments;

            menu.Items.AddRange(new ToolStripItem[]
            {
                itemSelectInstrument,
                itemAddToFavorites,
            });

            // The section listing other modules for the instrument is added only when one is
            // selected.
            if (_tradeLogic.Instrument != null)
            {
                ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, _tradeLogic.Instrument, ContextMenuModule_OnClick, this.ModuleItem);
            }

            menu.Items.AddRange(new ToolStripItem[]
            {
                new ToolStripSeparator(),
                itemEditCopy,
                itemEditPaste,
                new ToolStripSeparator(),
                menuSettings,
            });
        }

        /// <exclude />
        protected override ModulePropertiesBase ModuleCreateProperties() { return new ModuleProperties(this); }

        /// <exclude />
        public override int SupportedModuleLinkingVersion { get { return 1; } }

        /// <exclude />
        public override IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
        {
            get
            {
                // Returns the current account, contract and allocation key as the same event types
                // that ModuleOnNotify handles, so a linked module can replay this module's
                // selection.
                return new[]
           {
                    new NotifyEventArgs(ClientStationEvent.AccountUpdated, _tradeLogic.AccountObject),
                    new NotifyEventArgs(ClientStationEvent.ContractUpdated, _tradeLogic.GetInstrumentContract()),
                    new NotifyEventArgs(ClientStationEvent.AllocationKeyChanged, _tradeLogic.AllocationKey),
                };
            }
        }

        /// <summary>
        /// Keeps the net orders only when they match the selected instrument and account and the
        /// instrument supports orders for the current trade subtype; otherwise clears them.
        /// </summary>
        private void NetOrdersAlerter_SomethingChanged(object sender, InstrumentAlerterEventArgs<NetOrdersDetails, InstrumentContract> e)
        {
            if (_tradeLogic != null && NetOrdersAlerter.NetOrdersMatches(e.Data, _tradeLogic.Instrument, null, _tradeLogic.Account) && _tradeLogic.Instrument.SupportsOrders(_tradeLogic.TradeSubType))
                _currentNetOrders = e.Data.NetOrders;
            else
                _currentNetOrders = null;

            // The to-cover amount is the net orders' ToCover plus the net position. If either is
            // missing the sum is NaN, e.g. ToCover 5 and position -3 gives 2, but no position
            // gives NaN. Each amount control uses the position of its own logic.
            amountAdv.ToCoverAmount = (_currentNetOrders == null ? double.NaN : _currentNetOrders.ToCover) + (_tradeLogic?.NetPosition?.Overall ?? double.NaN);
            amountOrder.ToCoverAmount = (_currentNetOrders == null ? double.NaN : _currentNetOrders.ToCover) + (_tradeLogicOrders?.NetPosition?.Overall ?? double.NaN);
        }

        private void NetOrdersAlerter_UserError(object sender, ErrorMessageEventArgs e)
        {
            // Alerter errors are shown with the same code ShowUserMessage uses for error messages.
            ShellShowMessage(e.Message, 304);
        }

        /// <exclude />
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);

            // Centres the price-and-buttons panel horizontally, clamped between 0 and the
            // placeholder label's left edge. For example, widths 400 and 200 give 100, but a
            // placeholder at 80 pulls it back to 80.
            int newLeft = MathHelper.Clamp((panelAdvTradeControls.Width - panelPriceAndButtons.Width) / 2, 0, labelPlaceholder.Left);
            panelPriceAndButtons.Left = newLeft;
        }

        private void HandleInstrumentContractNotification(InstrumentContract instrumentContract)
        {
            // A null contract, such as a payload that failed the cast in ModuleOnNotify, is
            // ignored.
            if (instrumentContract == null)
            {
                return;
            }

            // The contract's instrument is resolved through the shell and selected with amounts
            // refreshed.
            var instrument = Shell.Instruments.DissolveInstrument(instrumentContract.Instrument);
            SelectInstrument(instrument, true);
        }

        private void HandleAllocationKeyNotification(AllocationKeyInfo allocationKey)
        {
            // A null key is ignored, so the current allocation key is never cleared through this
            // path.
            if (allocationKey == null)
            {
                return;
            }

            SelectAllocationKey(allocationKey);
        }

        /// <summary>
        /// Does nothing unless both logics exist and a real account is given.
        /// </summary>
        private void SelectAccount(Account account)
        {
            if (_tradeLogic == null || _tradeLogicOrders == null)
                return;
            if (account == null || account == Account.None)
            {
                return;
            }

            // An account the selector will not accept is turned into null, which clears the
            // account in both selectors and both logics rather than being ignored.
            if (!clientAccountSelector.AccountSelector.WillAcceptAccount(account.AccountId))
                account = null;
            try
            {
                _tradeLogic.BeginChanges();
                _tradeLogicOrders.BeginChanges();
                allocationKeySelector.Account = account;
                allocationKeySelectorOrders.Account = account;
                _tradeLogic.Account = (account != null) ? account.AccountId : null;
                _tradeLogicOrders.Account = (account != null) ? account.AccountId : null;

                // Only non-group accounts are passed as allocated accounts, and both logics get
                // the same list.
                var allocatedAccounts = clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList();
                _tradeLogic.AllocatedAccounts = allocatedAccounts;
                _tradeLogicOrders.AllocatedAccounts = allocatedAccounts;
            }
            catch (ArgumentException ex)
            {
                // A setter rejecting the value raises ArgumentException; the message is shown, and
                // the finally block still ends both change batches.
                ShellShowMessage(ex.Message, 304);
            }
            finally
            {
                _tradeLogic.EndChanges();
                _tradeLogicOrders.EndChanges();
            }
            // The flag is cleared before UpdatePanelUIState so the panel refresh runs.
            _updateingPanelUIState = false;
            UpdatePanelUIState();
        }

        /// <summary>
        /// Returns true only when no ArgumentException was raised; a null or untradable instrument
        /// still counts as selected, with the selection cleared.
        /// </summary>
        private bool SelectInstrument(InstrumentData instrument, bool updateAmounts)
        {
            bool selected = false;
            try
            {
                // Both logics batch the change and always get the same instrument; the finally
                // block ends the batch even when a setter throws.
                _tradeLogic.BeginChanges();
                _tradeLogicOrders.BeginChanges();
                if (instrument != null)
                {
                    // A type the logic cannot trade is looked up again as a tradable futures
                    // contract; an invalid or untradable result clears the selection.
                    if (!_tradeLogic.IsSupportedInstrumentType(instrument.Type))
                        instrument = Shell.Instruments.GetInstrument(instrument, _tradeLogic.SupportedInstrumentTypes, InstrumentOptions.SmartMode);
                    instrument = instrument.IsValid && instrument.IsTradable ? instrument : null;
                }
                // Assignment runs right to left, so the orders logic is set first. If its setter
                // throws, the trade logic keeps its old instrument, which the catch block then
                // copies back.
                _tradeLogic.Instrument = _tradeLogicOrders.Instrument = instrument;
                // Amounts are refreshed only on request, e.g. contract notifications pass true.
                if (updateAmounts)
                    UpdateAmounts();
                selected = true;
            }
            catch (ArgumentException ex)
            {
                // The selector and the orders logic go back to the instrument the trade logic kept.
                instrumentSelector.SetSelectedInstrumentData(_tradeLogic.Instrument);
                _tradeLogicOrders.Instrument = _tradeLogic.Instrument;
                ShellShowMessage(ex.Message, 304);
            }
            finally
            {
                _tradeLogic.EndChanges();
                _tradeLogicOrders.EndChanges();
            }
            return selected;
        }

        private void SelectAllocationKey(AllocationKeyInfo allocationKey)
        {
            if (_tradeLogic == null)
                return;

            try
            {
                _tradeLogic.AllocationKey = allocationKey;
            }
            catch (ArgumentException ex)
            {
                ShellShowMessage(ex.Message, 304);
            }
        }

        private void UpdateAmounts()
        {
            // With no instrument nothing changes, including the remembered default.
            if (_tradeLogic != null && _tradeLogic.Instrument != null)
            {
                var defaultAmount = Shell.Instruments.GetDefaultAmount(_tradeLogic.Instrument);
                var isDefaultAmountChanged = _previousDefaultAmount != defaultAmount; // Update default orderAmount if it has been changed

                // The default is pushed when it differs from the last one seen or when the amount
                // is zero. For example, previous default 10, new 10 and amount 5 keeps 5, while a
                // new default of 20 overwrites it with 20.
                if (isDefaultAmountChanged || _tradeLogic.Amount == 0.0)
                {
                    _tradeLogic.Amount = defaultAmount;
                }

                if (_tradeLogicOrders != null)
                {
                    if (isDefaultAmountChanged || _tradeLogicOrders.Amount == 0.0)
                        _tradeLogicOrders.Amount = defaultAmount;
                }

                // Remembered for the next call so a user-entered amount survives until the
                // instrument's default itself changes.
                _previousDefaultAmount = defaultAmount;
            }
        }

        private void ShowUserMessage(MessageEventArgs e)
        {
            // Message types without a case keep -1 and are passed on with that value.
            int flags = -1;
            switch (e.MessageType)
            {
                case MessageType.Success:
                    flags = 306;
                    break;
                case MessageType.Notice:
                    flags = 305;
                    break;
                case MessageType.Error:
                    flags = 304;
                    break;
            }

            ShellShowMessage(e.Text, flags);
        }

        private void UpdateControlsFromTradeLogic()
        {
            // Tooltips are refreshed first. The rest copies both logics' values into controls,
            // with the orders logic driving the order entry controls.
            UpdatePriceButtonTooltips();

            // Amounts are copied only while valid, so an invalid amount leaves the control's
            // current value in place.
            if (_tradeLogic.IsAmountValid)
            {
                amountAdv.Amount = _tradeLogic.Amount;
            }
            if (_tradeLogicOrders.IsAmountValid)
            {
                amountOrder.Amount = _tradeLogicOrders.Amount;
            }

            priceUpDownOrderPrice.Price = _tradeLogicOrders.OrderPrice;
            priceUpDownOrderPriceDistance.Price = _tradeLogicOrders.TrailingStopPriceDistance;
            priceUpDownTrailingStep.Price = _tradeLogicOrders.TrailingStopPriceChangeThreshold;

            if (_tradeLogicOrders.Instrument != null)
            {
                UIHelper.SetupPriceUpDownData(priceUpDownOrderPrice, _tradeLogicOrders.Instrument);
                UIHelper.SetupPriceUpDownData(priceUpDownOrderPriceDistance, _tradeLogicOrders.Instrument);
                UIHelper.SetupPriceUpDownData(priceUpDownTrailingStep, _tradeLogicOrders.Instrument);
                UIHelper.SetupPriceUpDownData(priceUpDownStopLimit, _tradeLogicOrders.Instrument);
            }

            // make sure the Maximum is greater or equal to what we're trying to assign as Value
            if (priceUpDownStopLimit.Maximum < _tradeLogicOrders.PriceLevel2)
            {
                priceUpDownStopLimit.Maximum = _tradeLogicOrders.PriceLevel2;
            }

            // The price is assigned only when it differs, after the maximum has been raised to fit
            // it.
            if (priceUpDownStopLimit.Price != _tradeLogicOrders.PriceLevel2)
            {
                priceUpDownStopLimit.Price = _tradeLogicOrders.PriceLevel2;
            }

            buySellSelector.BuySell = _tradeLogicOrders.BuySell;

            if (_tradeLogicOrders.Instrument != null)
            {
                // The update bracket applies the supported types and the chosen type together. It
                // runs only with an instrument, so otherwise the selector keeps its previous
                // types.
                orderTypeSelector.BeginUpdate();
                orderTypeSelector.SupportedOrderTypes = _tradeLogicOrders.SupportedOrderTypes;
                orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;
                orderTypeSelector.EndUpdate();
            }

            // Durations are filled from the orders logic before the order price controls are
            // refreshed.
            TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);
            UpdateOrderPriceControls();

            maxSlippage.UseMaxSlippage = _tradeLogic.UseMaxSlippage;
            maxSlippage.SetFormatAndValue(_tradeLogic.MaxSlippageFormat, _tradeLogic.MaxSlippageValue);
        }

        private void UpdateAllocationPreviewMenu()
        {
            // Each side is enabled if any of its quick, advanced or net-working trades can be
            // placed.
            bool enableBuy = _tradeLogic.CanQuickTrade(BuySellType.Buy)
                || _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.AdvancedTradeBuy)
                || _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.NetWorkingOrderBuy);
            bool enableSell = _tradeLogic.CanQuickTrade(BuySellType.Sell)
                || _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.AdvancedTradeSell)
                || _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.NetWorkingOrderSell);

            // Packs the two sides into bits, 1 for buy and 2 for sell, so buy only gives 1 and
            // both give 3.
            byte enableFlags = (byte)((enableBuy ? 1 : 0) | (enableSell ? 2 : 0));
            // The preview list is rebuilt only when the packed flags change, and the item ids
            // match the bits.
            if (_allocationPreviewFlags != enableFlags)
            {
                allocationKeySelector.SetPreviewButtonEnableState(enableBuy || enableSell);
                allocationKeySelector.ClearPreviewItems();
                _allocationPreviewFlags = enableFlags;
                if (enableBuy)
                    allocationKeySelector.AddPreviewItem(1, ClientStation.Strings.AllocationKeySelectorPreviewItemBuy);
                if (enableSell)
                    allocationKeySelector.AddPreviewItem(2, ClientStation.Strings.AllocationKeySelectorPreviewItemSell);
            }

            // The orders selector's preview follows whether an order can be placed, and it is
            // updated on every call.
            allocationKeySelectorOrders.SetPreviewButtonEnableState(_tradeLogicOrders.CanPlaceOrder);
        }

        private void UpdateCostLabels()
        {
            // Each cost label is enabled only with a valid instrument, a non-empty account and an
            // available trading conditions module item; each label checks its own logic.
            labelAdvCost.Enabled =
                _tradeLogic != null
                && _tradeLogic.Instrument != null && _tradeLogic.Instrument.IsValid
                && !string.IsNullOrEmpty(_tradeLogic.Account)
                && Shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true, null, true) != null;
            labelOrderCost.Enabled =
                _tradeLogicOrders != null
                && _tradeLogicOrders.Instrument != null && _tradeLogicOrders.Instrument.IsValid
                && !string.IsNullOrEmpty(_tradeLogicOrders.Account)
                && Shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true, null, true) != null;
        }

        private void UpdateAccountInstrumentText()
        {
            // With no instrument the panel text is empty, and the caption below is just the module
            // name.
            panelAccountInstrument.Text = _tradeLogic.Instrument != null ? _tradeLogic.Instrument.Description : string.Empty;
            string symbol = _tradeLogic.Instrument != null ? ((Instrument)_tradeLogic.Instrument).Symbol : string.Empty;
            // A symbol gives a caption such as symbol followed by " - " and the module name.
            if (symbol.Length > 0)
                ShellSetCaption(symbol + " - " + ModuleItem.DisplayName);
            else
                ShellSetCaption(ModuleItem.DisplayName);
        }

        private void UpdatePriceButtonText()
        {
            if (_tradeLogic != null)
            {
                // The bid button is the sell side and the ask button the buy side; each gets that
                // side's trade, slippage and advanced-price state.
                UIHelper.UpdatePriceControlTexts(priceBid, true, BuySellType.Sell,
                    _tradeLogic.CanQuickTrade(BuySellType.Sell),
                    _tradeLogic.SupportsDirectTrade(BuySellType.Sell), _tradeLogic.UseMaxSlippage, _tradeLogic.MaxSlippageAdvancedTradeSellPrice, _tradeLogic.Instrument,
                    _tradeLogic.GetHasAdvancedOrderPrice(_tradeLogic.CurrentQuickTrade(BuySellType.Sell)),
                    _tradeLogic.CanEnableQuickTrade || _tradeLogic.CanCancelEnableQuickTrade, _tradeLogic.EnableMaxSlippage);
                UIHelper.UpdatePriceControlTexts(priceAsk, true, BuySellType.Buy,
                    _tradeLogic.CanQuickTrade(BuySellType.Buy),
                    _tradeLogic.SupportsDirectTrade(BuySellType.Buy), _tradeLogic.UseMaxSlippage, _tradeLogic.MaxSlippageAdvancedTradeBuyPrice, _tradeLogic.Instrument,
                    _tradeLogic.GetHasAdvancedOrderPrice(_tradeLogic.CurrentQuickTrade(BuySellType.Buy)),
                    _tradeLogic.CanEnableQuickTrade || _tradeLogic.CanCancelEnableQuickTrade, _tradeLogic.EnableMaxSlippage);
            }
            else
            {
                // Without a trade logic both price buttons are reset.
                UIHelper.ResetPriceControlTexts(priceBid);
                UIHelper.ResetPriceControlTexts(priceAsk);
            }
        }
    }
}
