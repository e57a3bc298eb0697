/*
 * Connects a stock trading module to two trade-logic objects and a net-orders alerter, and keeps
 * the screen in step with them. _tradeLogic drives the quick and advanced trade side, and
 * _tradeLogicOrders drives the order side. Shell notifications, module linking, the context menu
 * and selection helpers all funnel changes into these two objects. Instrument and account changes
 * are wrapped in BeginChanges/EndChanges on both objects. The Update* helpers copy their state
 * back to the controls.
 */
using System;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Netting;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	partial class StockAdvancedTrade
	{
		#region Subscriptions

		/// <summary>
		/// Both trade-logic objects raise the same set of events to parallel handlers and share one
		/// ShowPreTradeDisclaimer handler. Only _tradeLogicOrders reports market info and
		/// market-depth support.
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

		#endregion

		#region Client Notifications

		public override void ModuleInitializeState(IPersistedDataGetter data)
		{
			_moduleProperties.ImportModuleState(data);
		}

		/// <summary>
		/// workspaceClosing is not consulted, so state is exported the same way whether or not the
		/// workspace is closing.
		/// </summary>
		public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
		{
			_moduleProperties.ExportModuleState(data);
		}

		/// <summary>
		/// Each trade-logic object is suspended only if it exists; a null one is skipped.
		/// </summary>
		protected override void ModuleSuspend()
		{
			if (_tradeLogic != null)
			{
				_tradeLogic.Suspend();
			}

			if (_tradeLogicOrders != null)
			{
				_tradeLogicOrders.Suspend();
			}
		}

		/// <summary>
		/// The main logic always resumes. The orders logic resumes only when its output is on
		/// screen: the market depth panel is visible, or the orders panel is visible and not
		/// collapsed. Otherwise it stays suspended here.
		/// </summary>
		protected override void ModuleResume()
		{
			if (_tradeLogic != null)
			{
				_tradeLogic.Resume();
			}

			if (_tradeLogicOrders != null)
			{
				if (_moduleProperties.PanelMarketDepthVisible ||
						(_moduleProperties.PanelOrdersVisible && !panelOrders.Collapsed))
				{
					_tradeLogicOrders.Resume();
				}
			}
		}

		protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
		{
			switch (e.EventType)
			{
				// Account and layout changes both recompute Enabled from the same
				// IsTradeLogicPropertyChangeAllowed value.
				case ClientStationEvent.AccountsUpdated:
					Enabled = IsTradeLogicPropertyChangeAllowed;
					break;

				case ClientStationEvent.WorkspaceLayoutChanged:
					Enabled = IsTradeLogicPropertyChangeAllowed;
					break;

				case ClientStationEvent.TradingEnabledChanged:
					if (_tradeLogic != null)
					{
						_tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
					}

					if (_tradeLogicOrders != null)
					{
						_tradeLogicOrders.IsTradingEnabled = Shell.IsTradingEnabled;
					}
					break;

				case ClientStationEvent.TradingSafetySettingsChanged:
					if (_tradeLogic != null)
					{
						_tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
					}

					if (_tradeLogicOrders != null)
					{
						_tradeLogicOrders.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
					}
					break;

				// The rule in e.Data acts as a filter. The refresh is skipped only when a rule is
				// present and matches neither the instrument's type nor its subtype. If e.Data is
				// not a PreTradeDisclaimerRule, including null, both logic objects refresh. For
				// example, a rule matching the type but not the subtype still refreshes.
				case ClientStationEvent.DisclaimersChanged:
					if (_tradeLogic != null && _tradeLogic.Instrument != null)
					{
						var preDisclaimerRule = e.Data as PreTradeDisclaimerRule;
						if (preDisclaimerRule != null &&
								!preDisclaimerRule.IsCompatibleInstrumentTypes(_tradeLogic.Instrument.Type) &&
								!preDisclaimerRule.IsCompatibleSubTypes(_tradeLogic.Instrument.SubType))
						{
							break;
						}

						_tradeLogic.PreTradedeDisclaimersChanged();
						_tradeLogicOrders.PreTradedeDisclaimersChanged();
					}
					break;

				case ClientStationEvent.QuotingSettingsChanged:
					// e.Data is compared through ToString, and only this one setting name triggers
					// a price colour refresh, on _tradeLogic alone.
					if (e.Data.ToString() == "UseSecondAlternativePriceColors")
					{ 
						_tradeLogic.PriceColorSettingsChanged();
					}
					break;

				case ClientStationEvent.RecentActivityChanged:
					instrumentSelector.RefreshRecentlyTradedInstruments();
					break;

				case ClientStationEvent.AccountAllocationsChanged:
					if (_clientInformation != null)
					{
						_clientInformation.RefreshAllocationData();
					}
					break;

				// The three linking events go through their notifier objects with e.Data cast by
				// "as", so data of the wrong type reaches the notifier as null.
				case ClientStationEvent.InstrumentFound:
					if (_instrumentNotifier != null)
					{
						_instrumentNotifier.HandleNotification(e.Data as InstrumentContract);
					}
					break;

				case ClientStationEvent.AccountSelected:
					if (_accountNotifier != null)
					{
						_accountNotifier.HandleNotification(e.Data as Account);
					}
					break;

				case ClientStationEvent.AllocationKeySelected:
					if (_allocationKeyNotifier != null)
					{
						_allocationKeyNotifier.HandleNotification(e.Data as AllocationKeyInfo);
					}
					break;

				case ClientStationEvent.ModuleLinkingGroupsChanged:
					// Re-reads the linking group the shell now assigns to this module and hands it
					// to the instrument selector.
					instrumentSelector.ModuleLinkingGroup = Shell.ModuleLinkingGroups.GetGroup(this);
					break;
			}
		}

		#endregion

		#region Module Context Menu

		/// <summary>
		/// The top level holds select-instrument and add-to-favourites, then a modules section when
		/// an instrument is selected, then copy/paste. A settings submenu at the end holds order
		/// duration and panel toggles.
		/// </summary>
		protected override void ModuleBuildContextMenu(object sender, System.Windows.Forms.ContextMenuStrip menu)
		{
			var mnuSettings = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu); 
			var mnuOrderDuration = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuOrderDurationSubMenu); 
			var mnuSelectInstrument = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSelectInstrument, null, ContextMenuSelectInstrument_OnClick);
			var mnuAddToFavorites = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuAddToFavorites, null, ContextMenuAddToFavorites_OnClick);
			var mnuEditCopy = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
			var mnuEditPaste = ContextMenuHelper.MakeModuleMenuPasteItem(ContextMenuEditPaste_OnClick);

			var mnuDurationGtcOrder = new ToolStripMenuItem_WithClickCleanup(StringHelper.GetString(DurationType.GTC), null, ContextMenuDurationGtcOrder_OnClick);
			var mnuDurationDoOrder = new ToolStripMenuItem_WithClickCleanup(StringHelper.GetString(DurationType.Day), null, ContextMenuDurationDoOrder_OnClick);

			mnuOrderDuration.DropDown.ImageList = menu.ImageList;
			mnuOrderDuration.DropDownItems.AddRange(
				new System.Windows.Forms.ToolStripItem[]
				{
					mnuDurationGtcOrder,
					mnuDurationDoOrder
				});

			// Each duration item is shown only if _tradeLogic supports that duration. It is
			// checked when it equals the saved AdvancedTradeOrderDuration, so at most one of the
			// two is checked.
			mnuDurationGtcOrder.Visible = _tradeLogic.IsSupportedOrderDuration(DurationType.GTC);
			mnuDurationGtcOrder.Checked = (_moduleProperties.AdvancedTradeOrderDuration == DurationType.GTC);
			mnuDurationDoOrder.Visible = _tradeLogic.IsSupportedOrderDuration(DurationType.Day);
			mnuDurationDoOrder.Checked = (_moduleProperties.AdvancedTradeOrderDuration == DurationType.Day);

			mnuOrderDuration.Enabled = (_tradeLogic.Instrument != null);

			var mnuTradePanelVisible = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowTradePanel, null, ContextMenuTradePanel_OnClick);
			mnuTradePanelVisible.Checked = panelTrading.Visible;
			// A panel toggle is disabled only when its panel is the last visible one of trading,
			// market depth and orders. This stops the menu from hiding all three. For example,
			// with only trading visible, the trading item is disabled and the other two stay
			// enabled. The information panel is outside this rule.
			mnuTradePanelVisible.Enabled = !panelTrading.Visible || panelMarketDepth.Visible || panelOrders.Visible;

			var mnuMarketDepthPanelVisible = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowMarketDepthPanel, null, ContextMenuMarketDepthPanel_OnClick);
			mnuMarketDepthPanelVisible.Checked = panelMarketDepth.Visible;
			mnuMarketDepthPanelVisible.Enabled = !panelMarketDepth.Visible || panelTrading.Visible || panelOrders.Visible;

			var mnuOrdersPanelVisible = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowOrdersPanel, null, ContextMenuOrdersPanel_OnClick);
			mnuOrdersPanelVisible.Checked = panelOrders.Visible;
			mnuOrdersPanelVisible.Enabled = !panelOrders.Visible || panelTrading.Visible || panelMarketDepth.Visible;

			var mnuInfoPanelVisible = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowInformationPanel, null, ContextMenuInfoPanel_OnClick);
			mnuInfoPanelVisible.Checked = panelInformation.Visible;

			mnuSettings.DropDown.ImageList = menu.ImageList;
			// The amounts-edit item, labelled with the instrument symbol, and its separator appear
			// only when an instrument is selected. Otherwise the same list is built without them.
			if (_tradeLogic.Instrument != null)
			{
				var mnuSetAmounts = new ToolStripMenuItem_WithClickCleanup(string.Format(ClientStation.Strings.AmountEditAmount1, _tradeLogic.Instrument.Symbol), null, ContextMenuEditAmounts_OnClick);

				mnuSettings.DropDownItems.AddRange(
					new System.Windows.Forms.ToolStripItem[]
					{
						mnuOrderDuration, 
						new System.Windows.Forms.ToolStripSeparator(), 
						mnuSetAmounts,
						new System.Windows.Forms.ToolStripSeparator(), 
						mnuTradePanelVisible,
						mnuMarketDepthPanelVisible,
						mnuOrdersPanelVisible,
						mnuInfoPanelVisible,
					});
			}
			else
			{
				mnuSettings.DropDownItems.AddRange(
					new System.Windows.Forms.ToolStripItem[]
					{
						mnuOrderDuration, 
						new System.Windows.Forms.ToolStripSeparator(), 
						mnuTradePanelVisible,
						mnuMarketDepthPanelVisible,
						mnuOrdersPanelVisible,
						mnuInfoPanelVisible,
					});
			}
			// Paste is enabled only when the clipboard, read once as the menu is built, holds
			// stock instruments (subtypes allowed).
			bool cbHasInstrumentData = UIHelper.HasInstruments(System.Windows.Forms.Clipboard.GetDataObject(), 
				InstrumentTypes.Stock, InstrumentOptions.AllowAccessToSubTypes, ForexOptionStrategyTypes.NA);
			mnuAddToFavorites.Enabled = (_tradeLogic.Instrument != null);
			mnuEditCopy.Enabled = (_tradeLogic.Instrument != null);
			mnuEditPaste.Enabled = cbHasInstrumentData;

			menu.Items.AddRange(
				new System.Windows.Forms.ToolStripItem[]
				{
					mnuSelectInstrument, 
					mnuAddToFavorites,
				});

			if (_tradeLogic.Instrument != null)
			{
				ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, _tradeLogic.Instrument, ContextMenuModule_OnClick, ModuleItem);
			}

			menu.Items.AddRange(
				new System.Windows.Forms.ToolStripItem[]
				{
					new System.Windows.Forms.ToolStripSeparator(), 
					mnuEditCopy,
					mnuEditPaste,
					new System.Windows.Forms.ToolStripSeparator(), 
					mnuSettings,
				});
		}

		#endregion

		#region Module Capabilities

		protected override ModulePropertiesBase ModuleCreateProperties()
		{
			return new ModuleProperties(this);
		}

		public override int SupportedModuleLinkingVersion { get { return 1; } }
		/// <summary>
		/// Publishes the account, instrument contract and allocation key as the same event kinds
		/// that ModuleOnNotify handles for AccountSelected, InstrumentFound and
		/// AllocationKeySelected.
		/// </summary>
		public override System.Collections.Generic.IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
		{
			get
			{
				return new NotifyEventArgs[] {
					new NotifyEventArgs(ClientStationEvent.AccountSelected, _tradeLogic.AccountObject),
					new NotifyEventArgs(ClientStationEvent.InstrumentFound, _tradeLogic.GetInstrumentContract()),
					new NotifyEventArgs(ClientStationEvent.AllocationKeySelected, _tradeLogic.AllocationKey),
				};
			}
		}

		#endregion

		#region NetOrders alerter

		/// <summary>
		/// _currentNetOrders is kept only when the alerter data matches the current instrument and
		/// account and the instrument supports orders for the trade subtype; otherwise it is
		/// cleared.
		/// </summary>
		private void NetOrdersAlerter_SomethingChanged(object sender, InstrumentAlerterEventArgs<NetOrdersDetails, Dalneza.Mits2.Communication.Clients.InstrumentContract> e)
		{
			if (_tradeLogic != null && NetOrdersAlerter.NetOrdersMatches(e.Data, _tradeLogic.Instrument, null, _tradeLogic.Account) &&
				_tradeLogic.Instrument.SupportsOrders(_tradeLogic.TradeSubType))
			{
				_currentNetOrders = e.Data.NetOrders;
			}
			else
			{
				_currentNetOrders = null;
			}

			// Each to-cover amount is the net orders' ToCover plus that logic's overall net
			// position. A missing part becomes NaN, which makes the sum NaN. For example, ToCover
			// 100 and position -40 give 60, and no matching net orders give NaN.
			amountAdv.ToCoverAmount = (_currentNetOrders?.ToCover ?? double.NaN) + (_tradeLogic?.NetPosition?.Overall ?? double.NaN);
			amountOrder.ToCoverAmount = (_currentNetOrders?.ToCover ?? double.NaN) + (_tradeLogicOrders?.NetPosition?.Overall ?? double.NaN);
		}

		private void NetOrdersAlerter_UserError(object sender, ErrorMessageEventArgs e)
		{
			base.ShellShowMessage(e.Message, (int)StationMessage.Error);
		}

		#endregion

		#region Handling resize

		/// <summary>
		/// Centres the price-and-buttons panel inside the controls panel, clamped between 0 and
		/// labelPlaceholder.Left.
		/// </summary>
		protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e)
		{
			base.OnLayout(e);

			// Uses integer division. Widths 400 and 200 give 100, which becomes 80 if the
			// placeholder sits at 80. An inner panel wider than the outer one gives a negative
			// offset, which clamps to 0.
			var offsetPriceBtn = MathHelper.Clamp((panelAdvTradeControls.Width - panelPriceAndButtons.Width) / 2, 0, labelPlaceholder.Left);
			panelPriceAndButtons.Left = offsetPriceBtn;
		}

		/// <summary>
		/// Null contracts are ignored. Otherwise the contract's instrument is resolved through
		/// Shell.Instruments and selected with amounts updated.
		/// </summary>
		private void HandleInstrumentContractNotification(InstrumentContract instrumentContract)
		{
			if (instrumentContract == null)
			{
				return;
			}

			var instData = Shell.Instruments.DissolveInstrument(instrumentContract.Instrument);
			SelectInstrument(instData, true);
		}

		private void HandleAllocationKeyNotification(AllocationKeyInfo allocationKey)
		{
			if (allocationKey == null)
			{
				return;
			}

			SelectAllocationKey(allocationKey);
		}

		/// <summary>
		/// Changes to both logic objects sit between BeginChanges and EndChanges, and EndChanges
		/// runs in finally so it also runs after an exception. Returns true only when no
		/// ArgumentException occurred.
		/// </summary>
		private bool SelectInstrument(InstrumentData instrument, bool updateAmounts = true)
		{
			var succeeded = false;

			try
			{
				_tradeLogic.BeginChanges();
				_tradeLogicOrders.BeginChanges();

				if (instrument != null)
				{
					// For an unsupported type, the shell is asked for a related instrument of a
					// supported type. Outside edit mode the lookup also passes NonConstructible.
					if (!_tradeLogic.IsSupportedInstrumentType(instrument.Type))
					{
						var options = InstrumentOptions.AllowAccessToSubTypes | (Shell.EditMode ? InstrumentOptions.None : InstrumentOptions.NonConstructible);
						instrument = Shell.Instruments.GetInstrument(instrument, _tradeLogic.SupportedInstrumentTypes, options);
					}

					// An invalid or non-tradable instrument becomes null, which clears the
					// selection on both logic objects.
					instrument = instrument.IsValid && instrument.IsTradable ? instrument : null;
				}

				_tradeLogic.Instrument = _tradeLogicOrders.Instrument = instrument;

				if (updateAmounts)
				{
					UpdateAmounts();
				}

				succeeded = true;
			}
			catch (ArgumentException err)
			{
				// On ArgumentException the selector and the orders logic are realigned to whatever
				// _tradeLogic still holds, so all three show the same instrument.
				instrumentSelector.SetSelectedInstrumentData(_tradeLogic.Instrument);
				_tradeLogicOrders.Instrument = _tradeLogic.Instrument;
				base.ShellShowMessage(err.Message, (int)StationMessage.Error);
			}
			finally
			{
				_tradeLogic.EndChanges();
				_tradeLogicOrders.EndChanges();
			}

			return succeeded;
		}

		/// <summary>
		/// Returns early if either logic object is missing or the account is null or Account.None.
		/// An account the selector will not accept becomes null, which clears the account on both
		/// selectors and both logic objects.
		/// </summary>
		private void SelectAccount(Account account)
		{
			if (_tradeLogic == null || _tradeLogicOrders == null || account == null || account == Account.None)
			{
				return;
			}

			if (clientAccountSelector.AccountSelector.WillAcceptAccount(account.AccountId) == false)
			{
				account = null;
			}

			try
			{
				_tradeLogic.BeginChanges();
				_tradeLogicOrders.BeginChanges();

				allocationKeySelector.Account = account;
				allocationKeySelectorOrders.Account = account;
				_tradeLogic.Account = account != null ? account.AccountId : null;
				_tradeLogicOrders.Account = account != null ? account.AccountId : null;

				// Both logic objects receive the same list: every non-group account the client
				// account selector holds.
				var accs = clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList();
				_tradeLogic.AllocatedAccounts = accs;
				_tradeLogicOrders.AllocatedAccounts = accs;
			}
			catch (ArgumentException err)
			{
				base.ShellShowMessage(err.Message, (int)StationMessage.Error);
			}
			finally
			{
				_tradeLogic.EndChanges();
				_tradeLogicOrders.EndChanges();
			}

			// Runs after EndChanges, including when an ArgumentException was reported above.
			_updateingPanelUIState = false;
			UpdatePanelUIState();
		}

		/// <summary>
		/// Only _tradeLogic receives the key, and a null key is passed through.
		/// HandleAllocationKeyNotification is what filters nulls out first.
		/// </summary>
		private void SelectAllocationKey(AllocationKeyInfo allocationKey)
		{
			if (_tradeLogic == null)
			{
				return;
			}

			try
			{
				_tradeLogic.AllocationKey = allocationKey;
			}
			catch (ArgumentException err)
			{
				base.ShellShowMessage(err.Message, (int)StationMessage.Error);
			}
		}

		/// <summary>
		/// The default amount overwrites a logic object's amount when the default changed since the
		/// last call or that amount is 0. For example, with previous default 100 and new default
		/// 100, an amount of 250 stays and an amount of 0 becomes 100. A new default of 500
		/// replaces both amounts.
		/// </summary>
		private void UpdateAmounts()
		{
			if (_tradeLogic != null && _tradeLogic.Instrument != null)
			{
				double defAmount = Shell.Instruments.GetDefaultAmount(_tradeLogic.Instrument);
				bool defAmountChanged = (_previousDefaultAmount != defAmount);

				if (defAmountChanged || _tradeLogic.Amount == 0)
				{
					_tradeLogic.Amount = defAmount;
				}
				if (_tradeLogicOrders != null)
				{
					if (defAmountChanged || _tradeLogicOrders.Amount == 0)
					{
						_tradeLogicOrders.Amount = defAmount;
					}
				}

				// Remembered only when an instrument is selected, so a call with no instrument
				// leaves the comparison base unchanged.
				_previousDefaultAmount = defAmount;
			}
		}

		private void ShowUserMessage(MessageEventArgs e)
		{
			// Any message type other than Info, Warning or Error is shown with status -1.
			int status = -1;

			switch (e.MessageType)
			{
				case MessageType.Info:
					status = (int)StationMessage.Info;
					break;

				case MessageType.Warning:
					status = (int)StationMessage.Warning;
					break;

				case MessageType.Error:
					status = (int)StationMessage.Error;
					break;
			}

			base.ShellShowMessage(e.Text, status);
		}

		private void UpdateControlsFromTradeLogic()
		{
			UpdatePriceButtonTooltips();

			// Amounts are copied only when valid, so an invalid value in the logic does not
			// replace what the amount box shows.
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
				UIHelper.SetupPriceUpDownData(priceUpDownOrderPrice, _tradeLogicOrders.Instrument, false);
				UIHelper.SetupPriceUpDownData(priceUpDownOrderPriceDistance, _tradeLogicOrders.Instrument, false);
				UIHelper.SetupPriceUpDownData(priceUpDownTrailingStep, _tradeLogicOrders.Instrument, false);
				UIHelper.SetupPriceUpDownData(priceUpDownStopLimit, _tradeLogicOrders.Instrument, false);
			}

			// The maximum is raised before Price is assigned, so a PriceLevel2 above the current
			// maximum fits within the control's range. Price is then assigned only when it
			// differs.
			if (priceUpDownStopLimit.Maximum < _tradeLogicOrders.PriceLevel2)
			{
				priceUpDownStopLimit.Maximum = _tradeLogicOrders.PriceLevel2;
			}

			if (priceUpDownStopLimit.Price != _tradeLogicOrders.PriceLevel2)
			{
				priceUpDownStopLimit.Price = _tradeLogicOrders.PriceLevel2;
			}

			buySellSelector.BuySell = _tradeLogicOrders.BuySell;

			if (_tradeLogicOrders.Instrument != null)
			{
				// Supported types are set before the selected type inside BeginUpdate/EndUpdate,
				// so the type is applied against the new list.
				orderTypeSelector.BeginUpdate();
				orderTypeSelector.SupportedOrderTypes = _tradeLogicOrders.SupportedOrderTypes;
				orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;
				orderTypeSelector.EndUpdate();
			}
			TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);
			UpdateOrderPriceControls();

			maxSlippage.UseMaxSlippage = _tradeLogic.UseMaxSlippage;
			maxSlippage.SetFormatAndValue(_tradeLogic.MaxSlippageFormat, _tradeLogic.MaxSlippageValue);
		}

		private void UpdateAaopInfoControl()
		{
			// Visibility and the branch share one computed value. The panel shows only when the
			// orders instrument has AaopInfo; otherwise the control is reset.
			var nextAaopInfoVisible = panelAaopInfo.Visible = _tradeLogicOrders.Instrument != null && _tradeLogicOrders.Instrument.AaopInfo != null;
			if (nextAaopInfoVisible)
			{
				aaopInfoControl.SetAaopInfo(_tradeLogicOrders.Instrument.AaopInfo);
			}
			else
			{
				aaopInfoControl.ResetAaopInfo();
			}
		}

		private void UpdateAllocationPreviewMenu()
		{
			// Buy is enabled if quick buy, buy market or buy order is allowed, and sell likewise.
			bool enableBuy = _tradeLogic.CanQuickTrade(BuySellType.Buy) ||
				_tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.BuyMarket) ||
				_tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.BuyOrder);

			bool enableSell = _tradeLogic.CanQuickTrade(BuySellType.Sell) ||
				_tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.SellMarket) ||
				_tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.SellOrder);

			// Buy is packed into bit 0x01 and sell into bit 0x02, and the preview list is rebuilt
			// only when this pair changes. For example, buy only gives 0x01. When sell becomes
			// possible, 0x03 differs, so Buy and Sell items are re-added.
			byte buyMask = (byte)(enableBuy ? 0x01 : 0x00);
			byte sellMask = (byte)(enableSell ? 0x02 : 0x00);

			if (_allocationPreviewFlags != (buyMask | sellMask))
			{
				allocationKeySelector.SetPreviewButtonEnableState(enableBuy | enableSell);
				allocationKeySelector.ClearPreviewItems();
				_allocationPreviewFlags = (byte)(buyMask | sellMask);

				if (enableBuy)
				{
					allocationKeySelector.AddPreviewItem((byte)BuySellType.Buy, ClientStation.Strings.AllocationKeySelectorPreviewItemBuy);
				}
				if (enableSell)
				{
					allocationKeySelector.AddPreviewItem((byte)BuySellType.Sell, ClientStation.Strings.AllocationKeySelectorPreviewItemSell);
				}
			}

			// Unlike the main selector, the orders selector's preview button is updated on every
			// call.
			allocationKeySelectorOrders.SetPreviewButtonEnableState(_tradeLogicOrders.CanPlaceOrder);
		}

		private void UpdateCostLabels()
		{
			// Enabled only when the logic has a valid instrument and a non-empty account, and the
			// shell can find the trading conditions report module. The same test is repeated for
			// the orders side.
			labelAdvCost.Enabled = (_tradeLogic != null &&
															_tradeLogic.Instrument != null &&
															_tradeLogic.Instrument.IsValid &&
															!string.IsNullOrEmpty(_tradeLogic.Account) &&
															Shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true, null, true) != null);

			labelOrderCost.Enabled = (_tradeLogicOrders != null &&
																_tradeLogicOrders.Instrument != null &&
																_tradeLogicOrders.Instrument.IsValid &&
																!string.IsNullOrEmpty(_tradeLogicOrders.Account) &&
																Shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true, null, true) != null);
		}

		/// <summary>
		/// The panel shows the instrument description. The caption becomes "symbol - display name"
		/// when a symbol exists, for example "ABC - " followed by the module's display name.
		/// Otherwise it is just the display name.
		/// </summary>
		private void UpdateAccountInstrumentText()
		{
			panelAccountInstrument.Text = (_tradeLogic.Instrument != null ? _tradeLogic.Instrument.Description : string.Empty);

			string wsName = (_tradeLogic.Instrument != null ? _tradeLogic.Instrument.Symbol : string.Empty);
			if (wsName.Length > 0)
			{
				base.ShellSetCaption(wsName + " - " + base.ModuleItem.DisplayName);
			}
			else
			{
				base.ShellSetCaption(base.ModuleItem.DisplayName);
			}
		}

		#endregion
	}
}
