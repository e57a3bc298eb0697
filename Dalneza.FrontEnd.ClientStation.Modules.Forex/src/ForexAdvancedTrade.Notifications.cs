/*
 * Glues the advanced forex trade module's UI to two trade-logic objects: one for immediate trades
 * and one for orders and market depth. Shell notifications, clipboard data and linked-module
 * messages are turned into instrument, account and setting changes. SelectInstrument is the common
 * end point, and it always assigns the same instrument and forward date to both logic objects.
 * Suspend, resume and reuse go to both objects, each guarded against null. The context menu and
 * the one-time layout handler read panel visibility and client data to adjust the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	public partial class ForexAdvancedTrade : ModulePlugIn
	{
        #region Event handlers
        /// <summary>
        /// Detaches itself first, so the layout change runs at most once, even when it returns
        /// early because no client information exists yet. With more than one client the selector
        /// row doubles in height and the controls below move down; for example, a height of 24
        /// makes the selector 48 and shifts each label down by 24. With at most one client and one
        /// account, none of them shared, the row is collapsed instead. Any other mix leaves the
        /// layout as it is.
        /// </summary>
        private void clientAccountSelector_ManualSizingRequired(object sender, EventArgs e)
        {
            this.clientAccountSelector.ManualSizingRequired -= new EventHandler(clientAccountSelector_ManualSizingRequired);

            IClientInformation newClientInformation = _clientInformation;
            if(null == newClientInformation)
                return;

            // The label width follows the instrument label, so both selector rows line up at the
            // same left edge.
            this.clientAccountSelector.SetLabelWidth(labelInstrument.Width + 2);
            this.clientAccountSelector.SetSelectorWidth(clientAccountSelector.MaximumSize.Width - labelInstrument.Bounds.Right);
            if((null != newClientInformation.Clients) && (newClientInformation.Clients.Count > 1))
            {
                int delta = clientAccountSelector.Height;
                // Grows the panel's expanded height by the same delta the controls are moved by,
                // so the last moved control still fits inside the panel.
                this.panelAccountInstrument.IncreaseExpandedHeight(delta);
                clientAccountSelector.Height += delta;
                labelInstrument.Top += delta;
                instrumentSelector.Top += delta;
                labelValueDate.Top += delta;
                valueDateSelectorSimple.Top += delta;

                UpdatePanelUIState();
            }
            else if((null != newClientInformation.Accounts) && (null != newClientInformation.Clients) && 
                (newClientInformation.Accounts.Count <= 1) && (newClientInformation.Clients.Count <= 1))
            {
                // A shared account still has to be visible, so in that case the selector row is
                // kept even for a single client and account.
                if(!newClientInformation.Accounts.Any(account => account.IsSharedAccount))
                {
                    int delta = clientAccountSelector.Height;
                    // Shrinks the panel by a negative delta, which mirrors the growth case above;
                    // the selector is sent behind the controls that move up over it.
                    this.panelAccountInstrument.IncreaseExpandedHeight(-delta);
                    labelInstrument.Top -= delta;
                    instrumentSelector.Top -= delta;
                    clientAccountSelector.SendToBack();
                    labelValueDate.Top -= delta;
                    valueDateSelectorSimple.Top -= delta;

                    UpdatePanelUIState();
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns false to refuse reuse while either logic object has a trade pending, so a
        /// pending trade is never disturbed by new parameters. Otherwise the new parameters are
        /// applied to the properties and then the UI is reinitialized from them.
        /// </summary>
        protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
        {
            if(((null != _tradeLogic) && _tradeLogic.IsTradePending) ||
                ((null != _tradeLogicOrders) && _tradeLogicOrders.IsTradePending))
            {
                return false;
            }

            // Notifications are switched off before the parameters are reset and imported; nothing
            // in this method switches them back on.
            _moduleProperties.EnableNotify = false;

            Parameters = parameters.Clone();

            // Reset runs before import, so the import lands on reset values and not on values left
            // from the module's previous use.
            _moduleProperties.ResetParameters();
            _moduleProperties.ImportParameters(Parameters);

            InitializeFromModuleProperties();

            return true;
        }
        
        /// <summary>
        /// Module state is read and written only through the properties object; these two overrides
        /// keep no state of their own.
        /// </summary>
        public override void ModuleInitializeState(IPersistedDataGetter data)
		{
            _moduleProperties.ImportModuleState(data);
        }

        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
		{
            _moduleProperties.ExportModuleState(data);
        }

        /// <summary>
        /// Needs _tradeLogic, its TradeObject, _tradeLogicOrders and _netOrdersAlerter to be
        /// non-null, because every line dereferences them. C# events keep duplicate handlers, so
        /// calling this twice would deliver each event twice.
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
            // Both logic objects share one disclaimer handler. Trade execution and order placement
            // are taken only from the immediate-trade object, and market info only from the orders
            // object.
            _tradeLogic.ShowPreTradeDisclaimer += ShowPreTradeDisclaimer;
            _tradeLogic.TradeObject.TradeExecuted += TradeLogic_TradeObject_TradeExecuted;
            _tradeLogic.TradeObject.OrderPlaced += TradeLogic_TradeObject_OrderPlaced;

            _tradeLogicOrders.TradeDataUpdated += TradeLogicOrders_TradeDataUpdated;
            _tradeLogicOrders.TradeStateUpdated += TradeLogicOrders_TradeStateUpdated;
            _tradeLogicOrders.UserMessage += TradeLogicOrders_UserMessage;
            _tradeLogicOrders.UserMessageClear += TradeLogicOrders_UserMessageClear;
            _tradeLogicOrders.PropertyChanged += TradeLogicOrders_PropertyChanged;
            _tradeLogicOrders.TradeFeedUpdate += TradeLogicOrders_TradeFeedUpdate;
            _tradeLogicOrders.ApproveOrderTrade += TradeLogicOrders_ApproveOrderTrade;
            _tradeLogicOrders.ShowPreTradeDisclaimer += ShowPreTradeDisclaimer;
            _tradeLogicOrders.MarketInfoUpdated += TradeLogicOrders_MarketInfoUpdated;

            _netOrdersAlerter.SomethingChanged += NetOrdersAlerter_SomethingChanged;
            _netOrdersAlerter.UserError += NetOrdersAlerter_UserError;
        }

		protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
		{
        }

		/// <summary>
		/// Both objects are suspended unconditionally; resume below is selective for the orders
		/// object.
		/// </summary>
		protected override void ModuleSuspend()
		{
            if(null != _tradeLogic)
            {
                _tradeLogic.Suspend();
            }

            if(null != _tradeLogicOrders)
            {
                _tradeLogicOrders.Suspend();
            }
		}

		protected override void ModuleResume()
		{
            if(null != _tradeLogic)
            {
                _tradeLogic.Resume();
            }

            if(null != _tradeLogicOrders)
            {
                // The orders logic is resumed only when its output is on screen: market depth is
                // visible, or the orders panel is both visible and expanded. Otherwise it stays
                // suspended after a resume.
                if(_moduleProperties.PanelMarketDepthVisible ||
                    (_moduleProperties.PanelOrdersVisible && !this.panelOrders.Collapsed))
                {
                    _tradeLogicOrders.Resume();
                }
            }
		}

        /// <summary>
        /// Sends each shell event to the part of the module it affects; event types not listed here
        /// are ignored.
        /// </summary>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
		{
            switch(e.EventType)
            {
                case ClientStationEvent.Connection:
                    // Connection start and end both recompute whether the module is enabled from
                    // the same property.
                    Enabled = IsTradeLogicPropertyChangeAllowed;
                    break;
                case ClientStationEvent.ConnectionEnd:
                    Enabled = IsTradeLogicPropertyChangeAllowed;
                    break;
                case ClientStationEvent.TradingAvailabilityChanged:
                    if(null != _tradeLogic)
                    {
                        _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                    }
                    if(null != _tradeLogicOrders)
                    {
                        _tradeLogicOrders.IsTradingEnabled = Shell.IsTradingEnabled;
                    }
                    break;
                case ClientStationEvent.TradingSafetySettingsChanged:
                    if(null != _tradeLogic)
                    {
                        _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                    }
                    if(null != _tradeLogicOrders)
                    {
                        _tradeLogicOrders.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                    }
                    break;
                case ClientStationEvent.SettingsChanged:
                    // For SettingsChanged the event data carries the setting's name, which is
                    // compared as a string. Only two settings are handled, and the price colour
                    // change goes only to the immediate-trade logic.
                    if(e.Data.ToString() == "ShowForexSpread")
                    {
                        spreadLabel1.Visible = this.Shell.Settings.ShowForexSpread;
                    }
                    else if(e.Data.ToString() == "UseSecondAlternativePriceColors")
                    {
                        _tradeLogic.PriceColorSettingsChanged();
                    }
                    break;
                case ClientStationEvent.ReferenceInstrument:
                    if(null != _instrumentNotifier)
                    {
                        // The as-casts here and for Account and AllocationKey pass null to the
                        // notifier when the data has another type.
                        _instrumentNotifier.HandleNotification(e.Data as InstrumentContract);
                    }
                    break;
                case ClientStationEvent.SymbolsUpdated:
                    UpdateAddRelatedOrder();
                    break;
                case ClientStationEvent.ModuleLinkingGroupsChanged:
                    instrumentSelector.ModuleLinkingGroup = Shell.ModuleLinkingGroups.GetGroup(this);
                    break;
                case ClientStationEvent.PreTradeDisclaimerUpdated:
                    // This return leaves the whole method, which has the same effect as break
                    // because nothing follows the switch.
                    if((null == _tradeLogic) || (_tradeLogic.Instrument == null))
                        return;
                    var rule = e.Data as PreTradeDisclaimerRule;
                    // The event is ignored only when a rule is present and the current instrument
                    // fails both its type and its subtype test; a null rule always refreshes the
                    // disclaimers of both logic objects.
                    if((null != rule) && !rule.IsCompatibleInstrumentTypes(_tradeLogic.Instrument.Type) &&
                        !rule.IsCompatibleSubTypes(_tradeLogic.Instrument.SubType))
                    {
                        return;
                    }
                    _tradeLogic.PreTradedeDisclaimersChanged();
                    _tradeLogicOrders.PreTradedeDisclaimersChanged();
                    break;
                case ClientStationEvent.UserDataStatusChanged:
                    if(null != _clientInformation)
                    {
                        _clientInformation.RefreshAllocationData();
                    }
                    break;
                case ClientStationEvent.Account:
                    if(null != _accountNotifier)
                    {
                        _accountNotifier.HandleNotification(e.Data as Account);
                    }
                    break;
                case ClientStationEvent.AllocationKey:
                    if(null != _allocationKeyNotifier)
                    {
                        _allocationKeyNotifier.HandleNotification(e.Data as AllocationKeyInfo);
                    }
                    break;
            }
		}

		#region ContextMenu

		/// <summary>
		/// Builds the menu from scratch on each opening: select and favourites first, then the
		/// module-launch section when an instrument is set, then copy/paste and the settings
		/// submenu.
		/// </summary>
		protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
		{
			bool isValidInstrument = _tradeLogic.Instrument != null;

			ToolStripMenuItem_WithClickCleanup itemSettingsSubmenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);
			ToolStripMenuItem_WithClickCleanup itemOrderDuration = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuOrderDurationSubMenu);
			ToolStripMenuItem_WithClickCleanup itemSelectInstrument = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSelectInstrument, null, ContextMenuSelectInstrument_OnClick);
			ToolStripMenuItem_WithClickCleanup itemAddToFavorites = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuAddToFavorites, null, ContextMenuAddToFavorites_OnClick);
            ToolStripMenuItem_WithClickCleanup itemEditAmounts = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.AmountEditAmount1, null, ContextMenuEditAmounts_OnClick);
			ToolStripMenuItem itemCopy = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
			ToolStripMenuItem itemPaste = ContextMenuHelper.MakeModuleMenuPasteItem(ContextMenuEditPaste_OnClick);
			ToolStripMenuItem_WithClickCleanup itemOrderGtcDuration = new ToolStripMenuItem_WithClickCleanup(StringHelper.GetString(DurationType.GoodTillCancel), null, ContextMenuDurationGtcOrder_OnClick);
			ToolStripMenuItem_WithClickCleanup itemOrderDoDuration = new ToolStripMenuItem_WithClickCleanup(StringHelper.GetString(DurationType.DayOrder), null, ContextMenuDurationDoOrder_OnClick);
			ToolStripMenuItem_WithClickCleanup itemAddRelatedOrder = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuAddRelatedOrdersDialog, null, ContextMenuAddRelatedOrder_OnClick);

            itemEditAmounts.Visible = isValidInstrument;
            if(isValidInstrument)
            {
                // The edit-amounts caption is a format string, and the current instrument's symbol
                // is put into it; the item is hidden when there is no instrument.
                itemEditAmounts.Text = string.Format(itemEditAmounts.Text, _tradeLogic.Instrument.Symbol);
            }
			// Paste is offered only when the clipboard holds forex spot instruments, checked when
			// the menu is built.
			bool pasteInstrument = UIHelper.HasInstruments(System.Windows.Forms.Clipboard.GetDataObject(),
				InstrumentTypes.ForexSpot, InstrumentOptions.None, ForexOptionStrategyTypes.None);

			itemAddToFavorites.Enabled = isValidInstrument;
			itemCopy.Enabled = isValidInstrument;
			itemPaste.Enabled = pasteInstrument;
			// Related orders show as checked only when the feature is available and also switched
			// on in the module properties.
			itemAddRelatedOrder.Checked = EnableAddRelatedOrders && _moduleProperties.ShowAddRelatedOrders;
			itemAddRelatedOrder.Enabled = EnableAddRelatedOrders;
			itemAddRelatedOrder.Visible = EnableAddRelatedOrders;

			itemOrderDuration.Enabled = isValidInstrument;
            itemOrderDuration.Visible = true;
			itemOrderDuration.DropDown.ImageList = menu.ImageList;
            itemOrderDuration.DropDownItems.AddRange(new ToolStripItem[] { itemOrderGtcDuration, itemOrderDoDuration });
			// Each duration item is shown only if the trade logic supports that duration, and it
			// is checked when it matches the stored order duration.
			itemOrderGtcDuration.Visible = _tradeLogic.IsSupportedOrderDuration(DurationType.GoodTillCancel);
			itemOrderGtcDuration.Checked = _moduleProperties.AdvancedTradeOrderDuration == DurationType.GoodTillCancel;
            itemOrderDoDuration.Visible = _tradeLogic.IsSupportedOrderDuration(DurationType.DayOrder);
            itemOrderDoDuration.Checked = _moduleProperties.AdvancedTradeOrderDuration == DurationType.DayOrder;


			ToolStripMenuItem itemTradePanelVisible = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowTradePanel, null, ContextMenuTradePanel_OnClick);
			itemTradePanelVisible.Checked = panelTrading.Visible;
			// A visible panel can be hidden only while one of the other two of trading, market
			// depth and orders is also visible, so at least one stays on screen. For example, with
			// only the trading panel visible its item is disabled, and the other two items stay
			// enabled so they can be shown. The information panel is not part of this rule.
			itemTradePanelVisible.Enabled = !panelTrading.Visible || panelMarketDepth.Visible || panelOrders.Visible;

			ToolStripMenuItem itemMarketDepthVisible = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowLiquidityDepthPanel, null, ContextMenuMarketDepthPanel_OnClick);
			itemMarketDepthVisible.Checked = panelMarketDepth.Visible;
			itemMarketDepthVisible.Enabled = !panelMarketDepth.Visible || panelTrading.Visible || panelOrders.Visible;

			ToolStripMenuItem itemOrdersVisible = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowOrdersPanel, null, ContextMenuOrdersPanel_OnClick);
			itemOrdersVisible.Checked = panelOrders.Visible;
			itemOrdersVisible.Enabled = !panelOrders.Visible || panelTrading.Visible || panelMarketDepth.Visible;

			ToolStripMenuItem itemInfoVisible = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowInformationPanel, null, ContextMenuInfoPanel_OnClick);
			itemInfoVisible.Checked = panelInformation.Visible;

			itemSettingsSubmenu.DropDown.ImageList = menu.ImageList;
            itemSettingsSubmenu.DropDownItems.AddRange(new ToolStripItem[]
			    { itemAddRelatedOrder, itemOrderDuration,
					new ToolStripSeparator(), itemEditAmounts, new ToolStripSeparator(),
					itemTradePanelVisible, itemMarketDepthVisible, itemOrdersVisible, itemInfoVisible });

			// assemble the menu:
			menu.Items.AddRange(new ToolStripItem[] {
				itemSelectInstrument, itemAddToFavorites
			});
			
			if(isValidInstrument)
			{
				// The module section needs a concrete instrument, so it is added only when one is
				// selected.
				ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, _tradeLogic.Instrument, ContextMenuModule_OnClick, ModuleItem, _instrumentStateProvider);
			}

			menu.Items.AddRange(new ToolStripItem[] {
				new ToolStripSeparator(),
				itemCopy, itemPaste,
				new ToolStripSeparator(),
				itemSettingsSubmenu
			});
		}

		#endregion

        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            return new ModuleProperties(this);
        }

        /// <summary>
        /// Reports linking version 1, which goes with the state list below.
        /// </summary>
        public override int SupportedModuleLinkingVersion
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Publishes the account, the instrument contract and the allocation key, the three event
        /// types that ModuleOnNotify accepts from linked modules. A new list is built on each read.
        /// </summary>
        public override IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
        {
            get
            {
                return new List<NotifyEventArgs>() {
                    new NotifyEventArgs(ClientStationEvent.Account, _tradeLogic.AccountObject),
                    new NotifyEventArgs(ClientStationEvent.ReferenceInstrument, _tradeLogic.GetInstrumentContract()),
                    new NotifyEventArgs(ClientStationEvent.AllocationKey, _tradeLogic.AllocationKey)
                };
            }
        }

        /// <summary>
        /// Focus starts in the instrument selector when nothing valid is selected or a default
        /// instrument was filled in; only an instrument the user chose puts focus straight on the
        /// spot amount.
        /// </summary>
        protected override Control GetControlToFocusOnCreation()
        {
            if(instrumentSelector.SelectedInstrumentData == null ||
                !instrumentSelector.SelectedInstrumentData.IsValid ||
                _usingDefaultInstrument)
            {
                return instrumentSelector;
            }
            else
            {
                return amountSpot;
            }
        }

        /// <summary>
        /// Keeps net orders only when they match the current instrument, contract and account and
        /// the instrument supports orders for the trade subtype; otherwise they are cleared.
        /// </summary>
        private void NetOrdersAlerter_SomethingChanged(object sender, InstrumentAlerterEventArgs<NetOrdersDetails, InstrumentContract> e)
        {
            if((null != _tradeLogic) &&
                NetOrdersAlerter.NetOrdersMatches(e.Data, _tradeLogic.Instrument, _tradeLogic.GetContractParameters(), _tradeLogic.Account) &&
                _tradeLogic.Instrument.SupportsOrders(_tradeLogic.TradeSubType))
            {
                _currentNetOrders = e.Data.NetOrders;
            }
            else
            {
                _currentNetOrders = null;
            }

            // To-cover amount is the net orders' to-cover value plus the overall net position, and
            // either one missing yields NaN, because NaN plus any number is NaN. For example, a
            // to-cover value of 1,000,000 and a position of -250,000 give 750,000. The order
            // amount uses the orders logic's net position with the same net orders.
            amountSpot.ToCoverAmount = ((null == _currentNetOrders)?(double.NaN):(_currentNetOrders.ToCover)) + (_tradeLogic?.NetPosition?.Overall ?? double.NaN);

			amountOrder.ToCoverAmount = ((null == _currentNetOrders) ? (double.NaN) : (_currentNetOrders.ToCover)) + (_tradeLogicOrders?.NetPosition?.Overall ?? double.NaN);
		}
        
		private void NetOrdersAlerter_UserError(object sender, ErrorMessageEventArgs e)
		{
			// Alerter errors are only shown to the user; no state is changed.
			ShellShowMessage(e.Message);
		}

        /// <summary>
        /// Runs on every layout pass and moves only panelPriceAndButtons horizontally. For example,
        /// a 600-wide container and a 300-wide panel give a desired left of 150, which the clamp
        /// bounds from 0 up to the placeholder's left.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
	        base.OnLayout(e);

			int panelDesiredLeft = (panelAdvTradeControls.Width - panelPriceAndButtons.Width) / 2; // desired default position - place panelPriceAndButtons under panelAccountInstrument
			int maxLeft = labelPlaceholder.Left; // don't overlap the Account/Instrument panel
			int left = MathHelper.Clamp(panelDesiredLeft, 0, maxLeft);

			panelPriceAndButtons.Left = left;
        }

        /// <summary>
        /// Accepts spot and forward instruments from a clipboard or drag data object and selects
        /// the first one.
        /// </summary>
        private void SelectInstrumentFromDataObject(IDataObject data)
        {
            InstrumentDataList instruments;
            if(UIHelper.GetInstrumentsFromDataObject(data, InstrumentTypes.ForexSpot | InstrumentTypes.ForexForward,
                InstrumentOptions.None, -1, out instruments))
            {
                var forwardDate = ForwardDate.Empty;
                // The forward date is looked up only for a forward instrument and only when an
                // instrument is already selected; otherwise it stays empty and SelectInstrument
                // picks one.
                if((_tradeLogic.Instrument != null) && (instruments[0].Type == InstrumentTypes.ForexForward))
                {
                    IList<ContractParameters> contracts;
                    if(UIHelper.GetContractParametersFromDataObject(data, out contracts))
                    {
                        // The date is taken from the first contract only when it is valid. An
                        // invalid one leaves the date empty, and SelectInstrument then fills it
                        // from the current date or the twelve-month default.
                        var contract = contracts[0];
                        if(contract.ForwardDate.IsValid)
                        {
                            forwardDate = contract.ForwardDate;
                        }
                    }
                    else
                    {
                        // Without contract data, the current forward date is kept, and twelve
                        // months is used when there is none.
                        if(_tradeLogic.Instrument != null)
                        {
                            if(_tradeLogic.ForwardDate.IsValid)
                            {
                                forwardDate = _tradeLogic.ForwardDate;
                            }
                        }
                        if(!forwardDate.IsValid)
                        {
                            forwardDate = ForwardDate.MakeForwardDate(ForwardDateType.TwelveMonths);
                        }
                    }
                }
                if(instruments.Count >= 1)
                {
                    SelectInstrument(instruments[0], true, forwardDate);
                }
            }
        }

        /// <summary>
        /// A null contract is ignored. Otherwise the contract's instrument is resolved to
        /// instrument data and its forward date is used when valid.
        /// </summary>
        private void HandleInstrumentContractNotification(InstrumentContract instrumentContract)
        {
            if(null == instrumentContract)
            {
                return;
            }
            var instrument = Shell.Instruments.DissolveInstrument(instrumentContract.Instrument);
            SelectInstrument(instrument, instrumentContract.Contract);
        }

        /// <summary>
        /// Converts an optional contract into a forward date (empty when the contract is null or
        /// its date is invalid) and always updates amounts.
        /// </summary>
        private void SelectInstrument(InstrumentData instrument, ContractParameters contract = null)
        {
            var forwardDate = (contract != null && contract.ForwardDate.IsValid) ? contract.ForwardDate : ForwardDate.Empty;
            SelectInstrument(instrument, true, forwardDate);
        }

        /// <summary>
        /// Normalizes the instrument to a tradable forex spot or forward and then picks a matching
        /// forward date. Both logic objects get the same instrument and date between BeginChanges
        /// and EndChanges, and EndChanges runs from the finally block even when an exception is
        /// rethrown. A null or untradable instrument ends up as null and clears both objects.
        /// </summary>
        private void SelectInstrument(InstrumentData instrument, bool updateAmounts, ForwardDate forwardDate)
        {
            try
            {
                _tradeLogic.BeginChanges();
                _tradeLogicOrders.BeginChanges();

                if(instrument != null)
                {
                    // Only instruments that are not spot or forward, or forwards that cannot be
                    // traded as forwards, are converted; valid spot and forward instruments pass
                    // through unchanged.
                    if(((instrument.Type != InstrumentTypes.ForexForward) && (instrument.Type != InstrumentTypes.ForexSpot)) ||
                        ((instrument.Type == InstrumentTypes.ForexForward) && !instrument.IsTradableAs(InstrumentTypes.ForexForward)))
                    {
                        // The type is tested as a flag, so any type with the spot bit set is
                        // converted to its spot version.
                        if((instrument.Type & InstrumentTypes.ForexSpot) != 0)
                        {
                            instrument = Shell.Instruments.GetInstrument(instrument.Uic, InstrumentTypes.ForexSpot);
                        }
                        else
                        {
                            // For other types the current instrument is kept when the Uic matches,
                            // the current type is used when the new instrument can be traded as
                            // it, and spot is the last choice. For example, a forward that is not
                            // tradable as a forward, with the same Uic as the current instrument,
                            // keeps the current instrument.
                            if((_tradeLogic.Instrument != null) && (instrument.Uic == _tradeLogic.Instrument.Uic))
                            {
                                instrument = _tradeLogic.Instrument;
                            }
                            else if((_tradeLogic.Instrument != null) && (instrument.IsTradableAs(_tradeLogic.Instrument.Type)))
                            {
                                instrument = Shell.Instruments.GetInstrument(instrument.Uic, _tradeLogic.Instrument.Type);
                            }
                            else
                            {
                                instrument = Shell.Instruments.GetInstrument(instrument.Uic, InstrumentTypes.ForexSpot);
                            }
                        }
                    }
                    // Any result that is not valid or not tradable becomes null, which clears the
                    // selection below.
                    instrument = (instrument.IsValid && instrument.IsTradable) ? (instrument) : (null);
                }
                if(instrument != null)
                {
                    switch(instrument.Type)
                    {
                        case InstrumentTypes.ForexSpot:
                            {
                                // Spot trades have no forward date, so any date passed in is
                                // dropped.
                                forwardDate = ForwardDate.Empty;
                                break;
                            }
                        case InstrumentTypes.ForexForward:
                            {
                                // A forward with no valid date takes the current forward date, and
                                // if there is none it falls back to twelve months.
                                if(!forwardDate.IsValid)
                                {
                                    if(_tradeLogic.Instrument != null)
                                    {
                                        if(_tradeLogic.ForwardDate.IsValid)
                                        {
                                            forwardDate = _tradeLogic.ForwardDate;
                                        }
                                    }
                                    if(!forwardDate.IsValid)
                                    {
                                        forwardDate = ForwardDate.MakeForwardDate(ForwardDateType.TwelveMonths);
                                    }
                                }
                                break;
                            }
                    }
                }

                // In a chained assignment the orders logic's setter runs first, then the trade
                // logic's setter with the same value.
                _tradeLogic.Instrument = _tradeLogicOrders.Instrument = instrument;
                _tradeLogic.ForwardDate = _tradeLogicOrders.ForwardDate = forwardDate;

                if(updateAmounts)
                {
                    // Amounts are refreshed only after both instrument and date are set, so they
                    // reflect the new selection.
                    UpdateAmounts(null, null);
                }

            }
            catch(Exception ex)
            {
                // On failure the selector and the orders logic are set back to whatever instrument
                // the trade logic holds, so all three agree again.
                instrumentSelector.SetSelectedInstrumentData(_tradeLogic.Instrument);
                _tradeLogicOrders.Instrument = _tradeLogic.Instrument;

                // Argument exceptions are shown to the user as messages; any other exception is
                // rethrown after the rollback.
                if(ex is ArgumentException)
                {
                    ShellShowMessage(ex.Message);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                _tradeLogic.EndChanges();
                _tradeLogicOrders.EndChanges();
            }
        }
    }
}
