#region Using Directives

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Module which provides facilities for generic trading of Futures.
	/// </summary>
	public partial class FuturesAdvancedTrade : ModulePlugIn
	{
		#region Private members
		private bool IsTradeLogicPropertyChangeAllowed
		{
			get
			{
				// Whether trade logic properties may be changed is decided jointly by the advanced
				// and the orders trade logic.
				return TradeLogicHelper.IsTradeLogicPropertyChangeAllowed(new ITradeLogic[] { _tradeLogic, _tradeLogicOrders });
			}
		}

		void TradeLogicOrders_MarketInfoUpdated(object sender, EventArgs e)
		{
            // The depth display is updated only when the orders logic supports market depth.
            // Otherwise the call is skipped.
            if (_tradeLogicOrders.IsMarketDepthSupported)
			{
				marketDepth.Update(_tradeLogicOrders.BidInfo, _tradeLogicOrders.AskInfo, _tradeLogicOrders.GetPriceType(MarketSide.Bid), _tradeLogicOrders.GetPriceType(MarketSide.Ask),
					_tradeLogicOrders.DisplayExchangeId);
			}
		}

		void TradeLogicOrders_MarketDepthSupportUpdated(object sender, EventArgs eventArgs)
		{
            // The argument is true only when an instrument is set and does not support depth. With
            // no instrument it is false.
            UpdateMarketDepthColumns(_tradeLogicOrders.Instrument != null && !_tradeLogicOrders.IsMarketDepthSupported);
		}

		/// <summary>
		/// The Price control CancelButtonClicked event handler. Handles the CancelButtonClicked event, 
		/// that is fired when the user presses the Cancel button on a Price control.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">CancelButtonClicked event arguments</param>
		private void Price_CancelButtonClicked(object sender, EventArgs e)
		{
			ShellHideMessage();

			// A pending quote request is cancelled first. Only when there is none is a pending
			// quick-trade enable cancelled, so one click cancels at most one of them.
			if (_tradeLogic.CanCancelQuoteRequest)
			{
				_tradeLogic.CancelQuoteRequest();
			}
			else if (_tradeLogic.CanCancelEnableQuickTrade)
			{
				_tradeLogic.CancelEnableQuickTrade();
			}
		}

		/// <summary>
		/// The Price control PriceControlClicked event handler. Handles the PriceControlClicked event, 
		/// that is fired when the user clicks on a Price control.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">PriceControlClicked event arguments</param>
		private void Price_PriceControlClicked(object sender, EventArgs e)
		{
			// Validate instrument selection.
			if (_tradeLogic.Instrument != null && _tradeLogic.Instrument.IsValid)
			{
				// Trading is checked only when a valid instrument is selected.
				UIHelper.EnsureTradingEnabled(Shell);
			}
		}

		/// <summary>
		/// The Price control LinkLabelClicked event handler. Handles the LinkLabelClicked event, 
		/// that is fired when the user clicks on the Enable link of a Price control.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">LinkLabelClicked event arguments</param>
		private void Price_LinkLabelClicked(object sender, EventArgs e)
		{
			ShellHideMessage();

			// The link acts as a toggle: it cancels a pending enable if there is one, and
			// otherwise starts enabling.
			if (_tradeLogic.CanCancelEnableQuickTrade)
			{
				_tradeLogic.CancelEnableQuickTrade();
			}
			else if (_tradeLogic.CanEnableQuickTrade)
			{
				_tradeLogic.EnableQuickTrade();
			}
		}

		/// <summary>
		/// The priceBid PriceButtonClicked event handler. Handles the PriceButtonClicked event, 
		/// that is fired when the user clicks on the Quote Price button.
		/// </summary>
		/// <param name="sender">priceBid button sender</param>
		/// <param name="e">PriceButtonClicked event arguments</param>
		private void priceBid_PriceButtonClicked(object sender, EventArgs e)
		{
			ShellHideMessage();
			// Clicking the bid price sells into the bid, and clicking the ask price buys.
			_tradeLogic.RequestQuickTrade(BuySellType.Sell);
		}

		/// <summary>
		/// The priceAsk PriceButtonClicked event handler. Handles the PriceButtonClicked event, 
		/// that is fired when the user clicks on the Quote Price button.
		/// </summary>
		/// <param name="sender">priceAsk button sender</param>
		/// <param name="e">PriceButtonClicked event arguments</param>
		private void priceAsk_PriceButtonClicked(object sender, EventArgs e)
		{
			ShellHideMessage();
			// Ask side: a quick trade here is a buy.
			_tradeLogic.RequestQuickTrade(BuySellType.Buy);
		}

		/// <summary>
		/// Handles the Click event on the buttonSellBid control, 
		/// that is fired when the user clicks the Sell button.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void buttonSellBid_Click(object sender, EventArgs e)
		{
			ShellHideMessage();
			_tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.SellBid);
		}

		/// <summary>
		/// Handles the Click event on the buttonJoinOffer control, 
		/// that is fired when the user clicks the Join Offer button.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void buttonJoinOffer_Click(object sender, EventArgs e)
		{
			ShellHideMessage();
			_tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.JoinOffer);
		}

		/// <summary>
		/// Handles the Click event on the buttonBuyOffer control, 
		/// that is fired when the user clicks the Buy button.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void buttonBuyOffer_Click(object sender, EventArgs e)
		{
			ShellHideMessage();
			_tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.BuyAtOffer);
		}

		/// <summary>
		/// Handles the Click event on the buttonJoinBid control, 
		/// that is fired when the user clicks the Join Bid button.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void buttonJoinBid_Click(object sender, EventArgs e)
		{
			ShellHideMessage();
			_tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.JoinBid);
		}

		/// <summary>
		/// Handles the DragEnter event. The user has dragged something into
		/// the instrument selector control - we need to check if what the user
		/// is dragging in is an Instrument list and accept the drag if it is.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Drag event arguments</param>
		private void FuturesAdvancedTrade_DragEnter(object sender, DragEventArgs e)
		{
			// The effect starts as None, so anything that is not a futures instrument list is
			// refused.
			e.Effect = DragDropEffects.None;

			// The user has dragged some items into the panel.  We need to see if what
			// they are dragging in is an Instrument list and accept the drag if it is.
			if (UIHelper.HasInstruments(e.Data, InstrumentTypes.Futures))
			{
				e.Effect = DragDropEffects.Copy;
			}
		}

		/// <summary>
		/// Handles the DragDrop event. The user dropped something onto
		/// the instrument selector control - we need to check if what the user
		/// has dropped is an instrument list and add it to the selector if it is.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Drag event arguments</param>
		private void FuturesAdvancedTrade_DragDrop(object sender, DragEventArgs e)
		{
			InstrumentDataList instruments;

			// The user has completed the drag and dropped the instruments on the
			// control.  We need to check if what they have dropped is an instrument
			// list and select the first instrument if it is.
			if (UIHelper.GetInstrumentsFromDataObject(e.Data, InstrumentTypes.Futures, InstrumentOptions.None, 1, out instruments))
			{
				if (instruments.Count > 0)
				{
					SelectInstrument(instruments[0], true);
				}
			}
		}

		/// <summary>
		/// Handles the SelectionChanged event, that is raised when the user selects the sell/buy radio button.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void buySellSelector_SelectionChanged(object sender, EventArgs e)
		{
			if (_tradeLogicOrders != null)
			{
				try
				{
					_tradeLogicOrders.BuySell = buySellSelector.BuySell;
				}
				catch (ArgumentException argumentException)
				{
					ShellShowMessage(argumentException.Message, MessageCodes.Error);

					// Revert the to current value if there was an error.
					buySellSelector.BuySell = _tradeLogicOrders.BuySell;
				}
			}
		}

		/// <summary>
		/// Handles the SelectionChanged event, that is raised when the user changes the order type in the order type selector.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void orderTypeSelector_SelectionChanged(object sender, SelectorEventArgs e)
		{
			if (_tradeLogicOrders != null)
			{
				try
				{
					_tradeLogicOrders.SetOrderType(orderTypeSelector.OrderType, e.UserInteraction);
				}
				catch (ArgumentException argumentException)
				{
					ShellShowMessage(argumentException.Message, MessageCodes.Error);

					// Revert the to current value if there was an error (supported types were modified, for example).
					orderTypeSelector.BeginUpdate();
					orderTypeSelector.SupportedOrderTypes = _tradeLogicOrders.SupportedOrderTypes;
					orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;
					orderTypeSelector.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Handles the SelectionChanged event, that is raised when the user changes the order duration in the order duration selector.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void orderDurationSelector_SelectionChanged(object sender, SelectorEventArgs e)
		{
			try
			{
				_tradeLogicOrders.SetOrderDuration(new OrderDuration(orderDurationSelector.Duration, orderDurationSelector.Date, orderDurationSelector.DurationPeriod), e.UserInteraction);

				// The duration is saved to module properties only after the orders logic accepts
				// it. On ArgumentException the saved values stay unchanged and the selector is
				// repopulated from the orders logic.
				_moduleProperties.OrderDuration = orderDurationSelector.Duration;
				_moduleProperties.OrderExpiryDate = orderDurationSelector.Date;
				_moduleProperties.OrderDurationPeriod = orderDurationSelector.DurationPeriod;
			}
			catch (ArgumentException argumentException)
			{
				ShellShowMessage(argumentException.Message, MessageCodes.Warning);

				// Revert the to current value if there was an error.
				TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);
			}
		}

		/// <summary>
		/// Handles the PriceSelected event, that is raised by the Order Price up/down control.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void priceUpDownOrderPrice_PriceSelected(object sender, EventArgs e)
		{
			if (_tradeLogicOrders != null)
			{
				try
				{
					_tradeLogicOrders.OrderPrice = priceUpDownOrderPrice.Price;
				}
				catch (ArgumentException argumentException)
				{
					// The control is reverted to the value the orders logic kept before the error
					// is shown.
					priceUpDownOrderPrice.Price = _tradeLogicOrders.OrderPrice;

					ShellShowMessage(argumentException.Message, MessageCodes.Error);
				}
			}
		}

		/// <summary>
		/// Handles the PriceSelected event, that is raised by the Stop-Limit price up/down control.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void priceUpDownStopLimit_PriceSelected(object sender, EventArgs e)
		{
			if (_tradeLogicOrders != null)
			{
				try
				{
					_tradeLogicOrders.PriceLevel2 = priceUpDownStopLimit.Price;
				}
				catch (ArgumentException argumentException)
				{
					// The stop-limit control is likewise reset to the kept PriceLevel2 before the
					// message.
					priceUpDownStopLimit.Price = _tradeLogicOrders.PriceLevel2;
				
					ShellShowMessage(argumentException.Message, MessageCodes.Error);
				}
			}
		}

		/// <summary>
		/// Handles the Click event on the buttonPlaceOrder control, 
		/// that is fired when the user clicks the Place Order button.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void buttonPlaceOrder_Click(object sender, EventArgs e)
		{
			ShellHideMessage();
			_tradeLogicOrders.RequestPlaceOrder();
		}

		/// <summary>
		/// Handles the Click event on the buttonEnable control, that is raised when the user
		/// clicks the button to enable order placing.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void buttonEnable_Click(object sender, EventArgs e)
		{
			ShellHideMessage();

			if (_tradeLogicOrders != null)
			{
				_tradeLogicOrders.EnableOrder();
			}
		}

		int GetPanelMinWidth()
		{
            // These are the panels whose minimum widths bound the module. The summary panels
            // inside them are not listed.
            MinSizePanel[] allPanels = new MinSizePanel[] { panelAccountInstrument, panelTrading, panelTradeSummary, panelMarketDepth, panelOrders, panelInformation };
			int panelWidth = 0;

			foreach (MinSizePanel panel in allPanels)
			{
				bool panel_visible = true;
				// The Account/Instrument and Trade Summary panels have no visibility property, so
				// they always start as visible here and are excluded only if collapsed.
				if (panel == panelInformation)
					panel_visible = _moduleProperties.PanelInformationVisible;
				else if (panel == panelMarketDepth)
					panel_visible = _moduleProperties.PanelMarketDepthVisible;
				else if (panel == panelOrders)
					panel_visible = _moduleProperties.PanelOrdersVisible;
				else if (panel == panelTrading)
					panel_visible = _moduleProperties.PanelTradingVisible;
				// The Market Depth panel counts toward the minimum width even when collapsed.
				// Other collapsible panels count only while expanded.
				if (panel_visible && panel != panelMarketDepth && panel is CollapsiblePanelBase cp)
					panel_visible = !cp.Collapsed;
				if (panel_visible)
					panelWidth = Math.Max(panelWidth, panel.MinimumWidth);
			}

			if (AllocationPanelVisible)
			{
				// For the Trading panel only visibility is checked, not collapse. For the Orders
				// panel below, a collapsed panel does not raise the width.
				if (_moduleProperties.PanelTradingVisible)
				{
					int panelMinWidth = allocationKeySelector.Location.X + allocationKeySelector.MinimumSize.Width;
					// The allocation selector's right edge plus a 24-pixel margin. For example, a
					// selector at X = 100 with a minimum width of 200 needs a panel at least 324
					// wide.
					panelMinWidth += 24;

					panelWidth = Math.Max(panelWidth, panelMinWidth);
				}

				if (_moduleProperties.PanelOrdersVisible && !_moduleProperties.PanelOrdersCollapsed)
				{
					int panelMinWidth = allocationKeySelectorOrders.Location.X + allocationKeySelectorOrders.MinimumSize.Width;
					// Same 24-pixel margin as the trading selector. The wider of the two selectors
					// and the panels wins.
					panelMinWidth += 24;

					panelWidth = Math.Max(panelWidth, panelMinWidth);
				}
			}
			return panelWidth;
		}

		private void HandlePanelSuspendResume(Panel panel, bool visible)
		{
			if (panel == null)
				return;
			bool panelCollapsed = panel is CollapsiblePanelBase && ((CollapsiblePanelBase)panel).Collapsed;

			if (panel == panelOrders && _tradeLogicOrders != null)
			{
				// While market depth is shown, the orders logic stays resumed whatever the Orders
				// panel's state, because the depth grid is filled from the orders logic's bid and
				// ask info. Only when depth is hidden does hiding or collapsing the Orders panel
				// suspend it.
				if (!_moduleProperties.PanelMarketDepthVisible)
				{
					if (visible && !panelCollapsed)
						_tradeLogicOrders.Resume();
					else
						_tradeLogicOrders.Suspend();
				}
				else
					_tradeLogicOrders.Resume();
			}
			else if (panel == panelInformation && _tradeLogic != null)
			{
				// The trade feed stays on while market depth is visible, even if the Information
				// panel is hidden or collapsed. Otherwise it is on only when that panel is both
				// visible and expanded.
				_tradeLogic.EnableTradeFeed = (visible && !panelCollapsed) || _moduleProperties.PanelMarketDepthVisible;
			}
		}

		/// <summary>
		/// Shows/hides the specified panel in the module.
		/// </summary>
		/// <param name="panel">Panel to show/hide.</param>
		/// <param name="visible">Bool value showing if the panel is visible.</param>
		private void ShowPanel(Panel panel, bool visible)
		{
			// Save the visibility into properties.
			if (panel == panelTrading)
				_moduleProperties.PanelTradingVisible = visible;
			else if (panel == panelOrders)
				_moduleProperties.PanelOrdersVisible = visible;
			else if (panel == panelMarketDepth)
				_moduleProperties.PanelMarketDepthVisible = visible;
			else if (panel == panelInformation)
				_moduleProperties.PanelInformationVisible = visible;

			// This returns early only when the visibility is unchanged and the module itself is
			// visible. While the module is hidden, the panel is still set and suspend or resume is
			// re-applied. The property was already saved above, so the choice is kept even on an
			// early return.
			if (panel.Visible == visible && Visible)
				return;

			panel.Visible = visible;
			HandlePanelSuspendResume(panel, visible);

			UpdatePreferredSize();
		}

		/// <summary>
		/// Handles the Click event on the panel's collapsed.
		/// </summary>
		/// <param name="sender">Panel than changes.</param>
		/// <param name="e">EventArgs.</param>
		private void panel_CollapsedChanged(object sender, EventArgs e)
		{
			CollapsiblePanelBase panel = sender as CollapsiblePanelBase;

			// HandlePanelSuspendResume acts only on the Orders and Information panels. For other
			// panels this call has no effect.
			HandlePanelSuspendResume(panel, !panel.Collapsed);

			// Shrink the Trading panel and Orders panel if the Trade Summary is collapsed.
			if (sender == panelTradeSummary)
			{
				// The owning panel's height changes by the summary's ExpandHeight, so collapsing
				// and then expanding returns it to the same height. This must run before
				// UpdatePreferredSize below.
				if (panelTradeSummary.Collapsed)
					panelTrading.Height -= panelTradeSummary.ExpandHeight;
				else
					panelTrading.Height += panelTradeSummary.ExpandHeight;
			}
			else if (sender == panelOrderSummary)
			{
				if (panelOrderSummary.Collapsed)
					panelOrders.Height -= panelOrderSummary.ExpandHeight;
				else
					panelOrders.Height += panelOrderSummary.ExpandHeight;
			}

			// Only the collapse state is saved here. Visibility is saved in ShowPanel.
			if (sender == panelAccountInstrument)
				_moduleProperties.PanelAccountCollapsed = panelAccountInstrument.Collapsed;
			else if (sender == panelMarketDepth)
				_moduleProperties.PanelMarketDepthCollapsed = panelMarketDepth.Collapsed;
			else if (sender == panelOrders)
				_moduleProperties.PanelOrdersCollapsed = panelOrders.Collapsed;
			else if (sender == panelInformation)
				_moduleProperties.PanelInformationCollapsed = panelInformation.Collapsed;
			else if (sender == panelTradeSummary)
				_moduleProperties.PanelTradeSummaryCollapsed = panelTradeSummary.Collapsed;
			else if (sender == panelOrderSummary)
				_moduleProperties.PanelOrderSummaryCollapsed = panelOrderSummary.Collapsed;

			// The preferred size is recalculated after the heights and saved states change, then
			// the panel UI state is refreshed.
			UpdatePreferredSize();
			UpdatePanelUIState();
		}

		/// <summary>
		/// Fired when an instrument is selected from the Instrument Selector (rather than dragged and dropped).
		/// </summary>
		/// <param name="sender">Instrument selector control</param>
		/// <param name="e">CancelEventArgs - cancelled if the instrument is not supported</param>
		private void instrumentSelector_InstrumentSelected(object sender, CancelEventArgs e)
		{
			if (instrumentSelector.SelectedInstrumentData != null && _tradeLogic != null && _tradeLogicOrders != null)
			{
				bool instrumentSelected = SelectInstrument(instrumentSelector.SelectedInstrumentData, true);

				if (!instrumentSelected)
				{
					// Cancelling keeps the selector from taking an instrument that the trade logic
					// refused.
					e.Cancel = true;

					string symbol = instrumentSelector.SelectedInstrumentData == null ? "" : instrumentSelector.SelectedInstrumentData.Symbol;

					ShellShowMessage(String.Format(Strings.ErrorUnsupportedInstrument1, symbol), MessageCodes.Warning);
				}
			}
		}

		/// <summary>
		/// Fired when an account is selected from the account selector.
		/// </summary>
		/// <param name="sender">Account selector</param>
		/// <param name="e">Empty event args</param>
		private void accountSelector_AccountSelected(object sender, EventArgs e)
		{
			SelectAccount(clientAccountSelector.SelectedAccount);
		}

		/// <summary>
		/// Handles AllocationKeySelectionChanged event from allocation key selector.
		/// </summary>
		/// <param name="sender">Allocation key selector.</param>
		/// <param name="e">EventArgs.</param>
		private void allocationKeySelector_AllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
		{
			// Choosing the create item opens the key editor, and the selector's current key is
			// still passed on below.
			if (e.IsCreateItemSelected)
			{
				Shell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display",
					null, LaunchState.Normal, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
			}

			SelectAllocationKey(allocationKeySelector.SelectedAllocationKey);
		}

		/// <summary>
		/// Handles AutoCheckChanged event from allocation key selector.
		/// </summary>
		/// <param name="sender">Allocation key selector.</param>
		/// <param name="e">EventArgs.</param>
		private void allocationKeySelector_AutoCheckChanged(object sender, EventArgs e)
		{
			if (_tradeLogic != null)
			{
				// Auto selection and reset-after-trade are always set as opposites from the same
				// checkbox.
				_tradeLogic.AutoAllocationKeySelectionEnabled = allocationKeySelector.AutoChecked;
				_tradeLogic.ResetAllocationKeyAfterTrade = !allocationKeySelector.AutoChecked;
			}
		}

		/// <summary>
		/// Handles PreviewItemClicked event from allocation key selector.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void allocationKeySelector_PreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
		{
			if (_tradeLogic == null)
				return;

			// The preview side comes from the clicked item's Value. A buy is previewed at the ask
			// price and a sell at the bid price.
			BuySellType side = (BuySellType)e.Value;

			ModuleParameters parameters = new ModuleParameters
			{
				Account = _tradeLogic.Account ?? string.Empty,
				Amount = _tradeLogic.Amount,
				BuySell = side,
				OrderPrice = side == BuySellType.Buy ? priceAsk.Price : priceBid.Price,
				Cost = _tradeLogic.Cost,
			};
			// A key id of 0 is passed when no allocation key is selected.
			parameters.AllocationParameters.AllocationKeyId = _tradeLogic.AllocationKey != null ? _tradeLogic.AllocationKey.Id : 0;
			parameters.AllocationParameters.PositionBuildUp = _tradeLogic.PositionBuildUp;

			if (_tradeLogic.Instrument != null)
				parameters.Instruments.Add(_tradeLogic.Instrument);

			Shell.LaunchModule("TradeAllocation.Preview.Display",
				parameters, LaunchState.Normal, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
		}

		/// <summary>
		/// Handles AllocationKeySelectionChanged event from allocation key selector.
		/// </summary>
		/// <param name="sender">Allocation key selector.</param>
		/// <param name="e">EventArgs.</param>
		private void allocationKeySelectorOrders_AllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
		{
			if (_tradeLogicOrders != null)
			{
				try
				{
					_tradeLogicOrders.AllocationKey = allocationKeySelectorOrders.SelectedAllocationKey;
				}
				catch (ArgumentException argumentException)
				{
					ShellShowMessage(argumentException.Message, MessageCodes.Error);
				}
			}
		}

		/// <summary>
		/// Handles AutoCheckChanged event from allocation key selector.
		/// </summary>
		/// <param name="sender">Allocation key selector.</param>
		/// <param name="e">EventArgs.</param>
		private void allocationKeySelectorOrders_AutoCheckChanged(object sender, EventArgs e)
		{
			if (_tradeLogicOrders != null)
			{
				// Same rule as the trading selector: auto selection and reset-after-trade are
				// opposites.
				_tradeLogicOrders.AutoAllocationKeySelectionEnabled = allocationKeySelectorOrders.AutoChecked;
				_tradeLogicOrders.ResetAllocationKeyAfterTrade = !allocationKeySelectorOrders.AutoChecked;
			}
		}

		/// <summary>
		/// Handles PreviewItemClicked event from allocation key selector.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void allocationKeySelectorOrders_PreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
		{
			if (_tradeLogicOrders == null)
				return;

			ModuleParameters parameters = new ModuleParameters
			{
				Account = _tradeLogicOrders.Account ?? string.Empty,
				Amount = _tradeLogicOrders.Amount,
				BuySell = _tradeLogicOrders.BuySell,
				OrderPrice = _tradeLogicOrders.BuySell == BuySellType.Buy ? _tradeLogicOrders.DealerAskPrice : _tradeLogicOrders.DealerBidPrice,
				Cost = _tradeLogicOrders.Cost,
			};
			parameters.AllocationParameters.AllocationKeyId = _tradeLogicOrders.AllocationKey != null ? _tradeLogicOrders.AllocationKey.Id : 0;
			parameters.AllocationParameters.PositionBuildUp = _tradeLogicOrders.PositionBuildUp;

			if (_tradeLogicOrders.Instrument != null)
				parameters.Instruments.Add(_tradeLogicOrders.Instrument);

			Shell.LaunchModule("TradeAllocation.Preview.Display",
				parameters, LaunchState.Normal, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
		}

		/// <summary>
		/// Handles the AmountSelected event, that is raised by the Amount up/down control.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void amountOrder_AmountSelected(object sender, EventArgs e)
		{
			if (_tradeLogicOrders != null)
			{
				try
				{
					_tradeLogicOrders.Amount = amountOrder.Amount;
				}
				catch (ArgumentException argumentException)
				{
					// The amount control is reset to the amount the orders logic kept.
					amountOrder.Amount = _tradeLogicOrders.Amount;
					ShellShowMessage(argumentException.Message, MessageCodes.Error);
				}
			}
		}

		/// <summary>
		/// Handles the AmountSelected event, that is raised by the Amount up/down control.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void amountAdv_AmountSelected(object sender, EventArgs e)
		{
			if (_tradeLogic != null)
			{
				try
				{
					_tradeLogic.Amount = amountAdv.Amount;
				}
				catch (ArgumentException argumentException)
				{
					// Same revert for the advanced trade amount.
					amountAdv.Amount = _tradeLogic.Amount;
					ShellShowMessage(argumentException.Message, MessageCodes.Error);
				}
			}
		}

		/// <summary>
		/// Handles the Click event on the linkIndicatorOrderPrices control, that is raised when
		/// the user clicks on the trailing order indicator.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void linkIndicatorOrderPrices_Click(object sender, EventArgs e)
		{
			// The mode cycles None, then Primary, then Secondary, then back to None. Any other
			// value also goes to None.
			TrailingStopMode currentMode = _tradeLogicOrders.TrailingStopMode;

			if (currentMode == TrailingStopMode.None)
				currentMode = TrailingStopMode.Primary;
			else if (currentMode == TrailingStopMode.Primary)
				currentMode = TrailingStopMode.Secondary;
			else
				currentMode = TrailingStopMode.None;

			_tradeLogicOrders.TrailingStopMode = currentMode;

			// The price controls depend on the trailing mode, so they are refreshed after every
			// change.
			UpdateOrderPriceControls();
		}

		/// <summary>
		/// Handles the PriceSelected event, that is raised by the Order Price Distance up/down control.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void priceUpDownOrderPriceDistance_PriceSelected(object sender, EventArgs e)
		{
			if (_tradeLogicOrders != null)
			{
				try
				{
					_tradeLogicOrders.TrailingStopPriceDistance = priceUpDownOrderPriceDistance.Price;
				}
				catch (ArgumentException argumentException)
				{
					// A rejected distance is reverted and shown only as a warning.
					priceUpDownOrderPriceDistance.Price = _tradeLogicOrders.TrailingStopPriceDistance;

					ShellShowMessage(argumentException.Message, MessageCodes.Warning);
				}
			}
		}

		/// <summary>
		/// Handles the PriceSelected event, that is raised by the Trailing Stop Change up/down control.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">Event arguments</param>
		private void priceUpDownTrailingStep_PriceSelected(object sender, EventArgs e)
		{
			if (_tradeLogicOrders != null)
			{
				try
				{
					_tradeLogicOrders.TrailingStopPriceChangeThreshold = priceUpDownTrailingStep.Price;
				}
				catch (ArgumentException argumentException)
				{
					// A rejected change threshold is reverted and shown as a warning.
					priceUpDownTrailingStep.Price = _tradeLogicOrders.TrailingStopPriceChangeThreshold;

					ShellShowMessage(argumentException.Message, MessageCodes.Warning);
				}
			}
		}

		private void textBoxNetPosition_DoubleClick(object sender, EventArgs e)
		{
			// The amount becomes the size of the overall net position, whatever its sign. For
			// example, a net position of -5 gives 5, and no net position gives 0.
			_tradeLogic.Amount = Math.Abs(_tradeLogic.NetPosition != null ? _tradeLogic.NetPosition.Overall : 0);
			amountAdv.Focus();
		}

		/// <summary>
		/// OnSizeChanged override handler. Performs adjustments to the layout of the module controls
		/// whenever the size of the module changes.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			// The account selector is narrowed by the distance to the instrument label's right
			// edge.
			clientAccountSelector.SetSelectorWidth(clientAccountSelector.Size.Width - labelInstrument.Bounds.Right);
		}

		private void MarketDepth_SubscriptionRequiredLinkClicked()
		{
			Shell.LaunchModule("Account.ServiceBilling.ManageSubscriptions",
				null, LaunchState.Normal, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));

		}

		private void MarketDepth_Clicked(object sender, MarketDepthEventArgs e)
		{
			// This does nothing without an instrument, because rounding to tick size needs one.
			if (_tradeLogicOrders == null || _tradeLogicOrders.Instrument == null)
				return;

			// BeginChanges and EndChanges group side, order type, amount and price into one
			// change. Side and type are set before amount and price. The finally block ends the
			// batch even when a setter rejects a value.
			_tradeLogicOrders.BeginChanges();
			try
			{
				_tradeLogicOrders.BuySell = UIHelper.ConvertMarketSideToBuySellType(e.Side);
				_tradeLogicOrders.OrderType = OrderType.Limit;

				// Amount and price are taken only when the clicked depth row supplies them, so
				// otherwise the current values are kept.
				if (e.IsAccumulatedSizeValid)
				{
					_tradeLogicOrders.Amount = e.AccumulatedSize;
				}

				if (e.IsPriceValid)
				{
					// The clicked depth price is rounded to the instrument's tick size before it
					// becomes the limit price.
					_tradeLogicOrders.OrderPrice = Rounding.RoundPriceToTickSize(e.Price, _tradeLogicOrders.Instrument);
				}
			}
			catch (ArgumentException argumentException)
			{
				ShellShowMessage(argumentException.Message, MessageCodes.Error);
			}
			finally
			{
				_tradeLogicOrders.EndChanges();
			}
		}

		private void maxSlippage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only the three slippage properties are forwarded. Any other property name is
			// ignored.
			switch (e.PropertyName)
			{
				case nameof(MaxSlippageSelector.UseMaxSlippage):
					_tradeLogic.UseMaxSlippage = maxSlippage.UseMaxSlippage;
					break;
				case nameof(MaxSlippageSelector.MaxSlippageFormat):
					_tradeLogic.MaxSlippageFormat = maxSlippage.MaxSlippageFormat;
					break;
				case nameof(MaxSlippageSelector.MaxSlippageValue):
					_tradeLogic.MaxSlippageValue = maxSlippage.MaxSlippageValue;
					break;
			}
		}

		/// <summary>
		/// Handles the LinkClicked event, that is fired by all clicking the cost label.
		/// </summary>
		/// <param name="sender">Object sender</param>
		/// <param name="e">LinkLabelLinkClickedEventArgs</param>
		private void Cost_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ModuleParameters parameters = new ModuleParameters
			{
				Account = _tradeLogic.Account ?? string.Empty,
			};

			if (_tradeLogic.Instrument != null)
				parameters.Instruments.Add(_tradeLogic.Instrument);

			Shell.LaunchModule("MyAccount.Reports.TradingConditions",
				parameters, LaunchState.Normal, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
		}
		#endregion

		#region Module context menu handlers
		/// <summary>
		/// Module context menu AddToFavorites onclick handler.
		/// </summary>
		private void ContextMenuAddToFavorites_OnClick(object sender, EventArgs e)
		{
			// Without an instrument this does nothing.
			if (_tradeLogic.Instrument != null)
			{
				Shell.Instruments.AddInstrumentToFavorite(_tradeLogic.Instrument);
			}
		}

		/// <summary>
		/// Module context menu Edit-Copy onclick handler.
		/// </summary>
		private void ContextMenuEditAmounts_OnClick(object sender, EventArgs e)
		{
			// The menu item exists only while an instrument is selected.
			using (var form = new EditAmountsForm(_tradeLogic.Instrument, _tradeLogic.TradeSubType, _tradeLogic.IsSupportedOrderType))
			{
				form.ShowDialog();
			}
		}

		private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
		{
			if (_tradeLogic.Instrument != null)
			{
				DragAssist dragAssist = new DragAssist();
				// The instrument's persist data goes to the clipboard, where paste and drop read
				// it back.
				dragAssist.Add(_tradeLogic.Instrument.GetPersistData());
				dragAssist.DoClipboard();
			}
		}

		/// <summary>
		/// Module context menu Edit-Paste onclick handler.
		/// </summary>
		private void ContextMenuEditPaste_OnClick(object sender, EventArgs e)
		{
			InstrumentDataList instruments;

			// Only the first futures instrument on the clipboard is selected.
			if (UIHelper.GetInstrumentsFromDataObject(Clipboard.GetDataObject(), InstrumentTypes.Futures, InstrumentOptions.None, out instruments)
				&& instruments.Count >= 1)
			{
				SelectInstrument(instruments[0], true);
			}
		}

		/// <summary>
		/// Module context menu module's menu onclick handler.
		/// </summary>
		private void ContextMenuModule_OnClick(object sender, EventArgs e)
		{
			UIHelper.LaunchModule(sender as ToolStripMenuItem, _tradeLogic.Instrument, _tradeLogic.AllocationKey, _tradeLogic.Account, _tradeLogic.Amount,
				ModuleStatistics, ModuleLaunchHelper.LocationOf(this), _moduleProperties.ClientId);
		}

		/// <summary>
		/// Module context menu Select Instrument onclick handler.
		/// </summary>
		private void ContextMenuSelectInstrument_OnClick(object sender, EventArgs e)
		{
			instrumentSelector.ShowSelector();
		}

		/// <summary>
		/// Module context menu Show Trade Panel onclick handler.
		/// </summary>
		private void ContextMenuTradePanel_OnClick(object sender, EventArgs e)
		{
			// Each panel menu item toggles the panel against its current visibility.
			ShowPanel(panelTrading, !panelTrading.Visible);
		}

		/// <summary>
		/// Module context menu Show Market Depth Panel onclick handler.
		/// </summary>
		private void ContextMenuMarketDepthPanel_OnClick(object sender, EventArgs e)
		{
			ShowPanel(panelMarketDepth, !panelMarketDepth.Visible);
		}

		/// <summary>
		/// Module context menu Show Orders Panel onclick handler.
		/// </summary>
		private void ContextMenuOrdersPanel_OnClick(object sender, EventArgs e)
		{
			ShowPanel(panelOrders, !panelOrders.Visible);
		}

		/// <summary>
		/// Module context menu Show Info Panel onclick handler.
		/// </summary>
		private void ContextMenuInfoPanel_OnClick(object sender, EventArgs e)
		{
			ShowPanel(panelInformation, !panelInformation.Visible);
		}
		#endregion
	}
}
