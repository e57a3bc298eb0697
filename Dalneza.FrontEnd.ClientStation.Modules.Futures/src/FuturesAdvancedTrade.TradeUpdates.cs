/*
 * The quick trade and advanced order controls are kept in step with _tradeLogic, and the order
 * entry panel and market depth with _tradeLogicOrders, by handling their data, state, property and
 * feed events. Property handlers copy changed values into the controls and, for most properties,
 * into _moduleProperties as well. Data and state handlers then call shared refresh methods for
 * tooltips, the cursor, the cost summary panels and layout. UpdatePreferredSize first recomputes
 * the trading and orders panel heights and then sums the visible panels, so it reads current
 * heights. The cursor reflects the pending flags of both logic objects together.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	public partial class FuturesAdvancedTrade : ModulePlugIn
	{
		// stop limit order type with the counter flag set
		private const int StopLimitCounterOrderType = 0x40000007;

		#region Ctrl update methods

		/// <summary>
		/// Each bid/ask tooltip is built from the quick trade state of its side. Order parameters
		/// are passed only when direct trading is not possible for that side; otherwise the
		/// argument is null. When there is no logic object or its trade data is invalid, every
		/// tooltip is set to an empty string so that stale text does not remain.
		/// </summary>
		private void UpdatePriceButtonTooltips()
		{
			// quick trade buttons

			// only if we have valid data
			if (_tradeLogic != null && _tradeLogic.IsTradeDataValid)
			{
				// SELL
				var tooltipSell = UIHelper.QuickTradeButtonToolTip(BuySellType.Sell,
					_tradeLogic.CanQuickTrade(BuySellType.Sell),
					_tradeLogic.Instrument,
					_tradeLogic.CanDirectTrade(BuySellType.Sell) ? null : _tradeLogic.GetAdvancedOrderTradeOrderParameters(_tradeLogic.CurrentQuickTrade(BuySellType.Sell)),
					false,
					false,
					double.NaN,
					false);

				// This is built the same way as the sell tooltip, but for the buy side.
				var tooltipBuy = UIHelper.QuickTradeButtonToolTip(BuySellType.Buy,
					_tradeLogic.CanQuickTrade(BuySellType.Buy),
					_tradeLogic.Instrument,
					_tradeLogic.CanDirectTrade(BuySellType.Buy) ? null : _tradeLogic.GetAdvancedOrderTradeOrderParameters(_tradeLogic.CurrentQuickTrade(BuySellType.Buy)),
					false,
					false,
					double.NaN,
					false);

				// The same attribution text is appended to both tooltips, and only when it is
				// non-empty.
				var source = UIHelper.GetSourceAttributionDescriptionTooltip(_tradeLogic.DisplayExchangeId, true);
				if (!string.IsNullOrEmpty(source))
				{
					tooltipBuy += source;
				}

				if (!string.IsNullOrEmpty(source))
				{
					tooltipSell += source;
				}

				// The ask control carries the buy tooltip and the bid control the sell tooltip,
				// mirroring the quick trade button each control shows.
				priceAsk.PriceButtonTooltip = tooltipBuy;
				priceBid.PriceButtonTooltip = tooltipSell;

				// Each advanced button's tooltip shows the duration and expiry of the order
				// parameters for its own trade type. advttp is reused for all four types.
				OrderParameters advttp = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.JoinBid);

				ModuleSetToolTip(buttonJoinBid, string.Format(
					CultureInfo.CurrentCulture,
					Strings.TooltipJoinBidButtonDuration1,
					StringHelper.GetString(advttp.OrderDuration.Duration, advttp.OrderDuration.ExpiryDate, true)));

				advttp = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.JoinOffer);

				ModuleSetToolTip(buttonJoinOffer, string.Format(
					CultureInfo.CurrentCulture,
					Strings.TooltipJoinOfferButtonDuration1,
					StringHelper.GetString(advttp.OrderDuration.Duration, advttp.OrderDuration.ExpiryDate, true)));

				advttp = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.SellBid);

				ModuleSetToolTip(buttonSellBid, string.Format(
					CultureInfo.CurrentCulture,
					Strings.TooltipSellBidButtonDuration1,
					StringHelper.GetString(advttp.OrderDuration.Duration, advttp.OrderDuration.ExpiryDate, true)));

				advttp = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.BuyOffer);

				ModuleSetToolTip(buttonBuyOffer, string.Format(
					CultureInfo.CurrentCulture,
					Strings.TooltipBuyOfferButtonDuration1,
					StringHelper.GetString(advttp.OrderDuration.Duration, advttp.OrderDuration.ExpiryDate, true)));
			}
			else
			{
				// All six tooltip targets are blanked here, matching the set that the valid branch
				// fills.
				priceAsk.PriceButtonTooltip = "";
				priceBid.PriceButtonTooltip = "";
				ModuleSetToolTip(buttonJoinBid, "");
				ModuleSetToolTip(buttonJoinOffer, "");
				ModuleSetToolTip(buttonSellBid, "");
				ModuleSetToolTip(buttonBuyOffer, "");
			}
		}

		/// <summary>
		/// Precedence is trade pending (in either logic object) first, then quote pending. In the
		/// idle case the cursor goes back to Default only if it is one of the two cursors set here,
		/// so a cursor chosen elsewhere is left untouched.
		/// </summary>
		private void UpdateCursor()
		{
			if (_tradeLogic.IsTradePending || _tradeLogicOrders.IsTradePending)
			{
				Cursor = Cursors.WaitCursor;
			}
			else if (_tradeLogic.IsQuotePending)
			{
				Cursor = Cursors.AppStarting;
			}
			else
			{
				if (Cursor == Cursors.WaitCursor || Cursor == Cursors.AppStarting)
				{
					Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// While _freezeUIFrame is set, nothing is recalculated. Height is the account/instrument
		/// panel plus each panel flagged visible. For example, heights of 30 + 100 (depth) + 150
		/// (orders), with trading hidden, give 280.
		/// </summary>
		private void UpdatePreferredSize()
		{
			// don't change UI yet
			if (_freezeUIFrame)
			{
				return;
			}

			// immediate update of panels that would otherwise trigger an UI update on their own (that we don't want at this time)
			UpdatePanelTrading();
			// These calls run before the summation so that panelTrading.Height and
			// panelOrders.Height already hold their recomputed values when they are added.
			UpdatePanelOrders();

			// add the height of the account/instrument panel
			int height = panelAccountInstrument.Height;

			// not using in this module, but, you know...
			if (_moduleProperties.PanelInformationVisible)
			{
				height += panelInformation.Height;
			}

			// do the rest of the calculation...
			if (_moduleProperties.PanelMarketDepthVisible)
			{
				height += panelMarketDepth.Height;
			}

			if (_moduleProperties.PanelOrdersVisible)
			{
				height += panelOrders.Height;
			}

			if (_moduleProperties.PanelTradingVisible)
			{
				height += panelTrading.Height;
			}

			// width is easy -- covered in GetPanelMinWidth(), called anywhere where we want to find out what the minimum width is
			int width = GetPanelMinWidth();

			// and finally, we tell the module that it's preferred size changed
			// THIS IS THE MOMENT WHEN THE MODULE ACTUALLY RESIZES (typically)
			ModulePreferredSize = new ModuleSize(width, height);
		}

		/// <summary>
		/// The inner advanced-controls panel is amount plus price/buttons (plus allocation key when
		/// visible). The outer trading panel also adds the trade summary. For example, 40 + 60 with
		/// a 25-pixel allocation key gives 125 for the inner panel, and adding a 50-pixel summary
		/// gives 175 for the outer one.
		/// </summary>
		private void UpdatePanelTrading()
		{
			// enables/disabled -- implicit UI refresh
			maxSlippage.Enabled = _tradeLogic.EnableMaxSlippage;

			// calculate height
			int panelAdvTcHeight = panelAmount.Height + panelPriceAndButtons.Height;
			int panelTradingHeight = panelAdvTcHeight;

			panelTradingHeight += panelTradeSummary.Height;
			if (AllocationPanelVisible)
			{
				panelTradingHeight += panelAllocationKey.Height;
				panelAdvTcHeight += panelAllocationKey.Height;
			}

			// set height -- implicit UI resize
			panelAdvTradeControls.Height = panelAdvTcHeight;
			panelTrading.Height = panelTradingHeight;
		}

		/// <summary>
		/// Height is recalculated only while the panel is expanded, so a collapsed panel keeps its
		/// height. The order panel's own MinimumHeight is added to the controls, summary and button
		/// heights. The allocation key visibility is set before its height is conditionally
		/// counted.
		/// </summary>
		private void UpdatePanelOrders()
		{
			if (!panelOrders.Collapsed)
			{
				panelOrderAllocationKey.Visible = AllocationPanelVisible;

				int height = panelOrderControls.Height + panelOrders.MinimumHeight + panelOrderSummary.Height + panelOrderButton.Height;
				if (AllocationPanelVisible)
				{
					height += panelOrderAllocationKey.Height;
				}

				// set height -- implicit UI resize
				panelOrders.Height = height;
			}
		}

		/// <summary>
		/// Order price inputs are shown or enabled from the order type and trailing stop mode.
		/// Distance and trailing step are enabled only for trailing stops. Order price is disabled
		/// only for market orders.
		/// </summary>
		private void UpdateOrderPriceControls()
		{
			var isTrailingOrder = TradeHelper.IsTrailingStopOrder(_tradeLogicOrders.OrderType);
			priceUpDownOrderPriceDistance.Enabled = isTrailingOrder;
			priceUpDownTrailingStep.Enabled = isTrailingOrder;
			priceUpDownOrderPrice.Enabled = _tradeLogicOrders.OrderType != OrderType.Market;

			// In fixed-amount trailing mode, a text box takes the place of the order price
			// up-down. In every other case the up-down is shown.
			var needsTrailingStopOffsetEntry = isTrailingOrder && _tradeLogicOrders.TrailingStopMode == TrailingStopMode.OffsetByFixedAmount;
			var isStopLimitOrder = _tradeLogicOrders.OrderType == OrderType.StopLimit;
			var stopLimitSupported = _tradeLogicOrders.IsSupportedOrderType(OrderType.StopLimit);

			textBoxOrderPrice.Visible = needsTrailingStopOffsetEntry;
			priceUpDownOrderPrice.Visible = !needsTrailingStopOffsetEntry;

			// The flag is reused for basis-price mode, which swaps the distance up-down for its
			// text box in the same way.
			needsTrailingStopOffsetEntry = isTrailingOrder && _tradeLogicOrders.TrailingStopMode == TrailingStopMode.OffsetByBasisPrice;
			textBoxOrderPriceDistance.Visible = needsTrailingStopOffsetEntry;
			priceUpDownOrderPriceDistance.Visible = !needsTrailingStopOffsetEntry;

			// These defaults are restored on every call so that a previous stop-limit layout does
			// not leave the distance label hidden.
			labelOrderPriceDistance.Visible = true;
			textBoxStopLimit.Visible = false;

			// The stop-limit layout needs StopLimit to be both supported and selected. It hides
			// all distance controls, including their label, and shows the stop limit input
			// instead.
			if (stopLimitSupported && isStopLimitOrder)
			{
				textBoxOrderPriceDistance.Visible = false;
				priceUpDownOrderPriceDistance.Visible = false;
				labelOrderPriceDistance.Visible = false;
				priceUpDownStopLimit.Visible = true;
				labelStopLimit.Visible = true;
			}
			else
			{
				priceUpDownStopLimit.Visible = false;
				labelStopLimit.Visible = false;
			}

			// The indicator shows Linked for any trailing mode other than None, but it can be
			// interacted with only when the order is a trailing stop.
			linkIndicatorOrderPrices.State = _tradeLogicOrders.TrailingStopMode == TrailingStopMode.None ? LinkIndicatorState.UnLinked : LinkIndicatorState.Linked;
			linkIndicatorOrderPrices.Enabled = isTrailingOrder;
		}

		/// <summary>
		/// true shows only the size column, together with the subscription-required link. false
		/// shows size and date and hides the link.
		/// </summary>
		private void UpdateMarketDepthColumns(bool onlySizeCol)
		{
			if (onlySizeCol)
			{
				marketDepth.ShowSubscriptionRequiredLink = true;
				marketDepth.Columns = MarketDepth.OrderColumns.Size;
			}
			else
			{
				marketDepth.ShowSubscriptionRequiredLink = false;
				marketDepth.Columns = MarketDepth.OrderColumns.SizeAndDate;
			}
		}

		#endregion

		#region TradeLogic handlers

		/// <summary>
		/// The bid control is fed MarketSide.Buy with the dealer bid, and the ask control
		/// MarketSide.Sell with the dealer ask. Both are flagged as available only when an
		/// instrument is set. Button text, tooltips and the summary are refreshed after the prices,
		/// and the preferred size is recomputed last.
		/// </summary>
		private void TradeLogic_TradeDataUpdated(object sender, EventArgs e)
		{
			// update prices (this increments sequence count)
			PriceFormatFlags formatFlags = PriceAid.GetFormatFlagsFromInstrumentData(_tradeLogic.Instrument);

			UIHelper.UpdatePriceControlData(
				priceBid,
				MarketSide.Buy,
				_tradeLogic.GetDealerBid(),
				_tradeLogic.BidPriceMovement,
				_tradeLogic.PriceAttributes,
				_tradeLogic.Instrument,
				formatFlags,
				TradingState.PriceTradable,
				0,
				_tradeLogic.Instrument != null,
				0);

			UIHelper.UpdatePriceControlData(
				priceAsk,
				MarketSide.Sell,
				_tradeLogic.GetDealerAsk(),
				_tradeLogic.AskPriceMovement,
				_tradeLogic.PriceAttributes,
				_tradeLogic.Instrument,
				formatFlags,
				TradingState.PriceTradable,
				0,
				_tradeLogic.Instrument != null,
				0);

			// The max slippage display is based on the dealer bid price. The final flag is true
			// only when both Market and Limit order types are supported.
			maxSlippage.SetDisplayValues(_tradeLogic.Instrument, _tradeLogic.DealerBidPrice,
				_tradeLogic.IsSupportedOrderType(OrderType.Market) && _tradeLogic.IsSupportedOrderType(OrderType.Limit));

			// update buttons
			UpdatePriceButtonText();

			// update
			UpdatePriceButtonTooltips();

			// update prices
			UpdateSummaryPanelControls(
				_tradeLogic,
				panelTradeSummary,
				textBoxAdvCost,
				textBoxAdvNominalValue,
				textBoxAdvInitialMargin,
				textBoxAdvMaintenanceMargin);

			// preferred size
			UpdatePreferredSize();
		}

		/// <summary>
		/// This is static and shared by the quick trade and order panels. Each caller passes its
		/// own logic object and controls. When there is no instrument, or neither side has valid
		/// trade data, all four boxes and the panel caption are cleared and nothing is calculated.
		/// </summary>
		private static void UpdateSummaryPanelControls(
			FuturesTradeLogic tradeLogic,
			SummaryPanel panel,
			TextBox textBoxCost,
			TextBox textBoxTotal,
			TextBox textBoxInitialMargin,
			TextBox textBoxMaintenanceMargin)
		{
			// all invalid?
			if (tradeLogic.Instrument == null
				|| (!tradeLogic.GetTradeDataValid(MarketSide.Buy) && !tradeLogic.GetTradeDataValid(MarketSide.Sell)))
			{
				textBoxCost.Text = string.Empty;
				textBoxTotal.Text = string.Empty;
				textBoxInitialMargin.Text = string.Empty;
				textBoxMaintenanceMargin.Text = string.Empty;
				panel.Text = string.Empty;
				return;
			}

			// COST

			// with calculation spec
			string cost;
			// In advanced order mode, cost uses the price type of the order's market side.
			// Otherwise it uses the better of the dealer bid and ask price types.
			if (tradeLogic.TradeMode == TradeMode.AdvancedOrder)
			{
				cost = TradeLogicHelper.PopulateEstimatedCost(
					textBoxCost,
					null,
					tradeLogic,
					tradeLogic.Cost,
					tradeLogic.GetPriceType(tradeLogic.OrderMarketSide));
				
			}
			else
			{
				// best available price type
				cost = TradeLogicHelper.PopulateEstimatedCost(
					textBoxCost,
					null,
					tradeLogic,
					tradeLogic.Cost,
					TradeHelper.GetBestPriceType(tradeLogic.DealerBidPriceType, tradeLogic.DealerAskPriceType));
			}


			// TOTAL

			// nominal value for order -or- based on last valid price type -or- sell as a last resort
			double nominalValue = tradeLogic.TradeMode == TradeMode.AdvancedOrder
				? tradeLogic.OrderNominalValue
				: (tradeLogic.HasValidPrice(MarketSide.Sell) ? tradeLogic.NominalValueBuy : tradeLogic.NominalValueSell);
			// Outside advanced order mode, the pair is chosen by whether the sell price is valid.
			// If it is valid, NominalValueBuy is used with the ask price type; otherwise
			// NominalValueSell is used with the bid price type. The pair stays matched in both
			// branches.
			PriceType priceType = tradeLogic.TradeMode == TradeMode.AdvancedOrder
				? tradeLogic.OrderPriceType
				: (tradeLogic.HasValidPrice(MarketSide.Sell) ? tradeLogic.DealerAskPriceType : tradeLogic.DealerBidPriceType);

			// Each Populate call fills its own box and returns the formatted string. The caption
			// combines those strings in the order total, cost, initial margin, maintenance margin.
			string total = TradeLogicHelper.PopulateNominalValue(
				textBoxTotal,
				null,
				tradeLogic,
				nominalValue,
				priceType);

			// INITIAL MARGIN

			string initialMargin = TradeLogicHelper.PopulateMargin(
				textBoxInitialMargin,
				null,
				tradeLogic,
				tradeLogic.InitialMargin);

			// MAINTENANCE MARGIN

			string maintenanceMargin = TradeLogicHelper.PopulateMargin(
				textBoxMaintenanceMargin,
				null,
				tradeLogic,
				tradeLogic.MaintenanceMargin);

			// FORMAT

			panel.Text = string.Format(
				CultureInfo.CurrentCulture,
				Strings.SummaryTotalCostMarginRequirements4,
				total,
				cost,
				initialMargin,
				maintenanceMargin);
		}

		/// <summary>
		/// The handler switches on the property name string, and names not listed are ignored. Most
		/// cases persist the new value into _moduleProperties before updating the controls.
		/// </summary>
		private void TradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Instrument and Account share one branch, so both are saved and the subscription
				// is reset whichever of them changed.
				case "Instrument":
				case "Account":
					// save
					_moduleProperties.Instrument = _tradeLogic.Instrument;
					_moduleProperties.Account = _tradeLogic.Account;

					// the selector shows what the logic holds; net orders follow instrument and account
					instrumentSelector.SetSelectedInstrumentData(_tradeLogic.Instrument);
					// The net orders alerter is resubscribed to just the current contract and
					// account.
					_netOrdersAlerter.SetSingleSubscription(_tradeLogic.GetInstrumentContract(), _tradeLogic.Account);

					// expiry and notice dates, lot size of the contract
					var instrument = _tradeLogic.Instrument;
					// DateTime.MinValue is treated as no date and shown as an empty box. The same
					// applies to the notice date below.
					textBoxExpiryDate.Text = instrument != null && instrument.ExpiryDate != DateTime.MinValue ? Formatting.FormatDate(instrument.ExpiryDate) : string.Empty;
					textBoxNoticeDate.Text = instrument != null && instrument.NoticeDate != DateTime.MinValue ? Formatting.FormatDate(instrument.NoticeDate) : string.Empty;
					textBoxLotSize.Text = instrument != null ? Formatting.FormatAmount(instrument.LotSize) : string.Empty;

					UpdateAccountInstrumentText();
					UpdateCostLabels();
					UpdatePriceButtonTooltips();
					break;

				case "Amount":
					// save
					_moduleProperties.Amount = _tradeLogic.Amount;

					amountAdv.Maximum = _tradeLogic.MaxAmount;
					amountAdv.Amount = _tradeLogic.Amount;

					// update tooltips
					UpdatePriceButtonTooltips();
					break;

				case "AllocationKey":
					allocationKeySelector.SelectedAllocationKey = _tradeLogic.AllocationKey;
					break;

				case "NetPosition":
					// Without a net position the box is empty and both amounts are NaN.
					textBoxNetPosition.Text = _tradeLogic.NetPosition == null ? string.Empty : Formatting.FormatAmount(_tradeLogic.NetPosition.Overall);
					amountAdv.NetPositionAmount = _tradeLogic.NetPosition?.Overall ?? double.NaN;
					// The cover amount is net orders to cover plus the overall net position. For
					// example, 5 + (-3) gives 2. If either value is missing, NaN propagates
					// through the sum.
					amountAdv.ToCoverAmount = (_currentNetOrders?.ToCover ?? double.NaN) + (_tradeLogic.NetPosition?.Overall ?? double.NaN);
					break;

				case "UseMaxSlippage":
					// save
					_moduleProperties.UseMaxSlippage = _tradeLogic.UseMaxSlippage;
					// The persisted setting and the control both take the logic's value.
					maxSlippage.UseMaxSlippage = _tradeLogic.UseMaxSlippage;
					break;

				// Format and value are saved and pushed together whichever of them changed, so the
				// control never pairs a new format with an old value.
				case "MaxSlippageFormat":
				case "MaxSlippageValue":
					// save
					_moduleProperties.MaxSlippageFormat = _tradeLogic.MaxSlippageFormat;
					_moduleProperties.MaxSlippageValue = _tradeLogic.MaxSlippageValue;
					maxSlippage.SetFormatAndValue(_tradeLogic.MaxSlippageFormat, _tradeLogic.MaxSlippageValue);
					break;
			}
		}

		/// <summary>
		/// Cursor, quote-enable links, button visibility and enabled state, text and tooltips are
		/// refreshed. The whole module is then enabled or disabled from
		/// IsTradeLogicPropertyChangeAllowed.
		/// </summary>
		private void TradeLogic_TradeStateUpdated(object sender, EventArgs e)
		{
			// update cursor if necessary
			UpdateCursor();

			// update the "enable" links
			UIHelper.UpdatePriceControlsQuoteEnable(
				priceBid,
				false,
				false,
				_tradeLogic.CanEnableQuickTrade,
				_tradeLogic.CanCancelEnableQuickTrade);

			UIHelper.UpdatePriceControlsQuoteEnable(
				priceAsk,
				false,
				false,
				_tradeLogic.CanEnableQuickTrade,
				_tradeLogic.CanCancelEnableQuickTrade);

			// update buttons
			priceBid.PriceButtonVisible = _tradeLogic.CanQuickTrade(BuySellType.Sell);
			// As with the tooltips, the ask control's button is a buy and the bid control's button
			// is a sell.
			priceAsk.PriceButtonVisible = _tradeLogic.CanQuickTrade(BuySellType.Buy);

			// update always needed?
			buttonJoinBid.Enabled = _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.JoinBid);
			buttonSellBid.Enabled = _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.SellBid);
			buttonJoinOffer.Enabled = _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.JoinOffer);
			buttonBuyOffer.Enabled = _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.BuyOffer);

			// update buttons
			UpdatePriceButtonText();

			// update tooltips
			UpdatePriceButtonTooltips();

			// The allocation preview menu is refreshed from the new trade state here and in the
			// orders state handler.
			UpdateAllocationPreviewMenu();

			// update UI
			Enabled = IsTradeLogicPropertyChangeAllowed;
		}

		private void TradeLogic_UserMessage(object sender, MessageEventArgs e)
		{
			ShowUserMessage(e);
		}

		private void TradeLogic_UserMessageClear(object sender, EventArgs e)
		{
			// clear forced messages
			ShellHideMessage(false);
		}

		/// <summary>
		/// Approval requests from both logic objects go through the same helper, with this module
		/// passed as the dialog owner.
		/// </summary>
		private void TradeLogic_ApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
		{
			ShowOrderApprovalDialog(e);
		}

		private void TradeLogicOrders_ApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
		{
			ShowOrderApprovalDialog(e);
		}

		private void ShowOrderApprovalDialog(ApproveOrderTradeEventArgs e)
		{
			TradeUIHelper.ShowOrderApprovalDialog(this, e);
		}

		/// <summary>
		/// Disclaimers are shown against the Shell rather than the module itself.
		/// </summary>
		private void ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
		{
			TradeUIHelper.ShowPreTradeDisclaimers(Shell, e);
		}

		/// <summary>
		/// Only the last traded price field is handled. Other fields, and updates arriving while no
		/// instrument is set, change nothing.
		/// </summary>
		private void TradeLogic_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
		{
			// any instrument data
			if (_tradeLogic.Instrument != null)
			{
				// search for the last traded
				foreach (FeedData data in e.UpdatedFields)
				{
					switch (data.Field)
					{
						// last traded
						case TradeFeedField.LastTradedPriceValue:
							// A value that is invalid, NaN, infinite, zero or negative clears both
							// the box and its tooltip. For example, 0.0 counts as no last trade.
							if (!data.IsValid || double.IsNaN(data.Value) || double.IsInfinity(data.Value) || data.Value <= 0.0)
							{
								textBoxLastTraded.Text = "";
								ModuleSetToolTip(textBoxLastTraded, string.Empty);
							}
							else
							{
								UIHelper.UpdateTextBox(
									textBoxLastTraded,
									Formatting.FormatMarketPrice(data.Value, _tradeLogic.Instrument, false),
									TradeHelper.GetLastTradedPriceType(
										_tradeLogic.DealerBidPriceType,
										_tradeLogic.DealerAskPriceType),
									HorizontalAlignment.Right);
								// The tooltip reuses the source attribution text with line breaks
								// removed.
								ModuleSetToolTip(textBoxLastTraded, UIHelper.GetSourceAttributionDescriptionTooltip(_tradeLogic.DisplayExchangeId, true).Replace(Environment.NewLine, string.Empty));
							}
							break;
					}
				}
			}
		}

		#endregion

		#region TradeLogicOrders handlers

		/// <summary>
		/// Only tooltips and the order summary panel are refreshed here. Unlike the quick trade
		/// handler, prices are not pushed and the preferred size is not recomputed.
		/// </summary>
		private void TradeLogicOrders_TradeDataUpdated(object sender, EventArgs e)
		{
			// update tooltips
			UpdatePriceButtonTooltips();

			// update prices
			UpdateSummaryPanelControls(
				_tradeLogicOrders,
				panelOrderSummary,
				textBoxOrderCost,
				textBoxOrderNominalValue,
				textBoxOrderInitialMargin,
				textBoxOrderMaintenanceMargin);
		}

		/// <summary>
		/// The Enable button appears only when the logic requires enabling before an order. Its
		/// enabled state and that of Place Order come from the logic's own checks.
		/// </summary>
		private void TradeLogicOrders_TradeStateUpdated(object sender, EventArgs e)
		{
			// update cursor if necessary
			UpdateCursor();

			// update visibility of controls
			priceUpDownOrderPrice.Enabled = _tradeLogicOrders.OrderType != OrderType.Market;
			buttonEnable.Visible = _tradeLogicOrders.EnableBeforeOrder;

			// update enabled properties
			buttonEnable.Enabled = _tradeLogicOrders.CanEnableOrder;
			buttonPlaceOrder.Enabled = _tradeLogicOrders.CanPlaceOrder;

			// The stop limit input is enabled both for plain StopLimit and for the stop limit
			// value carrying the counter flag, which is compared as a raw int.
			priceUpDownStopLimit.Enabled = (_tradeLogicOrders.OrderType == OrderType.StopLimit || (int)_tradeLogicOrders.OrderType == StopLimitCounterOrderType);

			// update buttons
			UpdatePriceButtonTooltips();

			UpdateAllocationPreviewMenu();

			// update UI
			Enabled = IsTradeLogicPropertyChangeAllowed;
		}

		private void TradeLogicOrders_UserMessage(object sender, MessageEventArgs e)
		{
			ShowUserMessage(e);
		}

		private void TradeLogicOrders_UserMessageClear(object sender, EventArgs e)
		{
			// clear forced messages
			ShellHideMessage(false);
		}

		/// <summary>
		/// Most cases copy the logic's value into a control and, where it is kept between sessions,
		/// into _moduleProperties.
		/// </summary>
		private void TradeLogicOrders_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// A new instrument reconfigures all four price up-downs, the duration choices, the
				// depth instrument and its caption. It then relayouts the price controls and
				// tooltips.
				case "Instrument":
					// update instrument data
					UIHelper.SetupPriceUpDownData(priceUpDownOrderPrice, _tradeLogicOrders.Instrument, false);
					UIHelper.SetupPriceUpDownData(priceUpDownOrderPriceDistance, _tradeLogicOrders.Instrument, false);
					UIHelper.SetupPriceUpDownData(priceUpDownTrailingStep, _tradeLogicOrders.Instrument, false);
					UIHelper.SetupPriceUpDownData(priceUpDownStopLimit, _tradeLogicOrders.Instrument, false);

					// update order duration
					TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);

					// if instrument changes, the book depth visibility has changed
					marketDepth.Instrument = _tradeLogicOrders.Instrument;

					// update instrument name in title (with CCY)
					panelMarketDepth.Text = (_tradeLogicOrders.Instrument == null || string.IsNullOrEmpty(_tradeLogicOrders.Instrument.CurrencyDisplayString)) ?
						Strings.MarketDepthTitle :
						string.Format(Strings.MarketDepthTitleWithCurrency1, _tradeLogicOrders.Instrument.CurrencyDisplayString);

					// update order price related controls
					UpdateOrderPriceControls();

					// update tooltips
					UpdatePriceButtonTooltips();
					break;

				case "Amount":
					// save
					_moduleProperties.OrderAmount = _tradeLogicOrders.Amount;

					amountOrder.Maximum = _tradeLogicOrders.MaxAmount;
					amountOrder.Amount = _tradeLogicOrders.Amount;

					// update tooltips
					UpdatePriceButtonTooltips();
					break;

				case "BuySell":
					// save
					_moduleProperties.OrderBuySell = _tradeLogicOrders.BuySell;

					// update selector + price displacement direction
					buySellSelector.BuySell = _tradeLogicOrders.BuySell;
					// The distance direction depends on both side and order type, so this case and
					// the OrderType case both recompute it.
					priceUpDownOrderPriceDistance.DistancePriceDirection = PriceHelper.GetPriceDistanceDirection(_tradeLogicOrders.BuySell, _tradeLogicOrders.OrderType);
					break;

				case "OrderType":
					// save
					_moduleProperties.OrderType = _tradeLogicOrders.OrderType;

					// update selector + price displacement direction
					orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;
					priceUpDownOrderPriceDistance.DistancePriceDirection = PriceHelper.GetPriceDistanceDirection(_tradeLogicOrders.BuySell, _tradeLogicOrders.OrderType);

					// update order price related controls
					UpdateOrderPriceControls();

					// update tooltips
					UpdatePriceButtonTooltips();
					break;

				// Duration, expiry date and period are persisted as three separate settings.
				case "OrderDuration":
					// save
					_moduleProperties.OrderDuration = _tradeLogicOrders.OrderDuration.Duration;
					_moduleProperties.OrderExpiryDate = _tradeLogicOrders.OrderDuration.ExpiryDate;
					_moduleProperties.OrderDurationPeriod = _tradeLogicOrders.OrderDuration.DurationPeriod;

					// change updates selected duration items
					TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);
					break;

				// A change in either of the supported-duration lists rebuilds the selector.
				case "SupportedOrderDurations":
				case "SupportedOrderDurationPeriodEndDateTimes":
					TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);
					break;

				case "OrderPrice":
					// save
					_moduleProperties.OrderPrice = _tradeLogicOrders.OrderPrice;

					// set price
					priceUpDownOrderPrice.Price = _tradeLogicOrders.OrderPrice;

					// The up-down always receives the price. The text box is formatted only when
					// an instrument is available.
					if (_tradeLogicOrders.Instrument != null)
					{
						textBoxOrderPrice.Text = Formatting.FormatOrderPrice(
							_tradeLogicOrders.OrderPrice,
							_tradeLogicOrders.Instrument);
					}

					// update displacements
					priceUpDownOrderPriceDistance.BasePrice = _tradeLogicOrders.OrderPrice;
					priceUpDownTrailingStep.BasePrice = _tradeLogicOrders.OrderPrice;

					// update tooltips
					UpdatePriceButtonTooltips();
					break;

				case "PriceLevel2":
					// set price
					priceUpDownStopLimit.Price = _tradeLogicOrders.PriceLevel2;
					textBoxStopLimit.Text = Formatting.FormatOrderPrice(
						_tradeLogicOrders.PriceLevel2,
						_tradeLogicOrders.Instrument);

					// update tooltips
					UpdatePriceButtonTooltips();
					break;

				case "SupportedOrderTypes":
				case "PriceType":
					// Supported types are assigned before OrderType inside one
					// BeginUpdate/EndUpdate bracket, so the current type is reselected against the
					// new list.
					orderTypeSelector.BeginUpdate();
					// special handling required for order types to adjust price type sharing buttons
					orderTypeSelector.SupportedOrderTypes = _tradeLogicOrders.SupportedOrderTypes;
					orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;
					orderTypeSelector.EndUpdate();
					break;

				case "TrailingStopPriceDistance":
					priceUpDownOrderPriceDistance.Price = _tradeLogicOrders.TrailingStopPriceDistance;
					textBoxOrderPriceDistance.Text = Formatting.FormatOrderPrice(
						_tradeLogicOrders.TrailingStopPriceDistance,
						_tradeLogicOrders.Instrument);
					break;

				case "TrailingStopPriceChangeThreshold":
					priceUpDownTrailingStep.Price = _tradeLogicOrders.TrailingStopPriceChangeThreshold;
					break;

				case "TrailingStopMode":
					// save
					_moduleProperties.OrderTrailingStopMode = _tradeLogicOrders.TrailingStopMode;
					break;

				case "AllocationKey":
					allocationKeySelectorOrders.SelectedAllocationKey = _tradeLogicOrders.AllocationKey;
					break;

				case "NetPosition":
					amountOrder.NetPositionAmount = _tradeLogicOrders.NetPosition?.Overall ?? double.NaN;
					// This is the same sum as in the quick trade handler, and it likewise becomes
					// NaN when either part is missing.
					amountOrder.ToCoverAmount = (_currentNetOrders?.ToCover ?? double.NaN) + (_tradeLogicOrders.NetPosition?.Overall ?? double.NaN);
					break;
			}
		}

		/// <summary>
		/// A single-level book is built from the dealer prices and the bid/ask sizes carried in
		/// this update. This is done only when the instrument has no market depth feed of its own.
		/// </summary>
		private void TradeLogicOrders_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
		{
			// any instrument data
			if (_tradeLogicOrders.Instrument != null)
			{
				// save braekdowns for book depth
				double qtyBid = double.NaN;
				// Both sizes start as NaN, so a size that is absent from this update reaches the
				// depth control as NaN.
				double qtyAsk = double.NaN;

				// search for the book sizes
				foreach (FeedData data in e.UpdatedFields)
				{
					switch (data.Field)
					{
						// book size bid ask
						case TradeFeedField.BidSizeValue:
							qtyBid = data.Value;
							break;

						case TradeFeedField.AskSizeValue:
							qtyAsk = data.Value;
							break;
					}
				}

				// if there's no depth -- otherwise, we have a callback receiving Market Depth update messages
				if (!_tradeLogicOrders.IsMarketDepthSupported)
				{
					// build book depth for single entry only
					marketDepth.Update(_tradeLogicOrders.GetDealerBid(), _tradeLogicOrders.GetDealerAsk(), qtyBid, qtyAsk);
				}
			}
		}

		#endregion
	}
}
