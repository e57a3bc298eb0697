/*
 * Keeps the stock trading module's controls in step with two trade-logic objects: _tradeLogic
 * drives the bid/ask quick-trade prices, the advanced order buttons and the trade summary, and
 * _tradeLogicOrders drives the order panel. Their data, state and feed events land in handlers
 * here. The handlers write control texts, tooltips, enabled and visible flags, and the cursor.
 * Size-changing updates end in UpdatePreferredSize, which refreshes panel heights first and then
 * sums them into ModulePreferredSize. That whole layout pass is skipped while _freezeUIFrame is
 * set.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// A simplified advanced trading interface suitable for trading stocks.
	/// </summary>
	public partial class StockAdvancedTrade : ModulePlugIn
	{
		/// <summary>
		/// Updates the text of the price buttons.
		/// </summary>
		private void UpdatePriceButtonText()
		{
			// Without trade logic, both price controls are reset so they do not keep showing text
			// from an earlier instrument.
			if (_tradeLogic != null)
			{
				// The bid control is the selling side, so it gets the Sell flags, the sell
				// max-slippage price and whether the current sell quick trade has an advanced
				// order price. The enable flag is true when quick trade can be enabled or its
				// pending enabling can be cancelled.
				UIHelper.UpdatePriceControlTexts(priceBid, true, BuySellType.Sell,
					_tradeLogic.CanQuickTrade(BuySellType.Sell), _tradeLogic.SupportsDirectTrade(BuySellType.Sell),
					_tradeLogic.UseMaxSlippage, _tradeLogic.MaxSlippageAdvancedTradeSellPrice,
					_tradeLogic.Instrument, _tradeLogic.GetHasAdvancedOrderPrice(_tradeLogic.CurrentQuickTrade(BuySellType.Sell)),
					_tradeLogic.CanEnableQuickTrade || _tradeLogic.CanCancelEnableQuickTrade, _tradeLogic.EnableMaxSlippage, false, false);

				// Mirrors the bid call for the ask control, using the Buy side and the buy
				// max-slippage price.
				UIHelper.UpdatePriceControlTexts(priceAsk, true, BuySellType.Buy,
					_tradeLogic.CanQuickTrade(BuySellType.Buy), _tradeLogic.SupportsDirectTrade(BuySellType.Buy),
					_tradeLogic.UseMaxSlippage, _tradeLogic.MaxSlippageAdvancedTradeBuyPrice,
					_tradeLogic.Instrument, _tradeLogic.GetHasAdvancedOrderPrice(_tradeLogic.CurrentQuickTrade(BuySellType.Buy)),
					_tradeLogic.CanEnableQuickTrade || _tradeLogic.CanCancelEnableQuickTrade, _tradeLogic.EnableMaxSlippage, false, false);
			}
			else
			{
				UIHelper.ResetPriceControlTexts(priceBid);

				UIHelper.ResetPriceControlTexts(priceAsk);
			}
		}

		/// <summary>
		/// Updates the tool tips of the quick trade price buttons.
		/// </summary>
		private void UpdatePriceButtonTooltips()
		{
			// Tooltips need valid trade data as well as a trade logic; otherwise the else branch
			// clears every tooltip this method sets.
			if (_tradeLogic != null && _tradeLogic.IsTradeDataValid)
			{
				// When a direct trade is possible no order parameters are passed; otherwise the
				// advanced order parameters of the side's current quick trade describe the order
				// in the tooltip.
				string askButtonToolTip = UIHelper.QuickTradeButtonToolTip(
					BuySellType.Sell,
					_tradeLogic.CanQuickTrade(BuySellType.Sell),
					_tradeLogic.Instrument,
					_tradeLogic.CanDirectTrade(BuySellType.Sell)
						? null
						: _tradeLogic.GetAdvancedOrderTradeOrderParameters(_tradeLogic.CurrentQuickTrade(BuySellType.Sell)),
					false, false, double.NaN, false);

				string bidButtonToolTip = UIHelper.QuickTradeButtonToolTip(
					BuySellType.Buy,
					_tradeLogic.CanQuickTrade(BuySellType.Buy),
					_tradeLogic.Instrument,
					_tradeLogic.CanDirectTrade(BuySellType.Buy)
						? null
						: _tradeLogic.GetAdvancedOrderTradeOrderParameters(_tradeLogic.CurrentQuickTrade(BuySellType.Buy)),
					false, false, double.NaN, false);

				// The source attribution is fetched once and appended to both price tooltips, but
				// only when it is non-empty.
				string marketSourceTooltip = UIHelper.GetSourceAttributionDescriptionTooltip(_tradeLogic.DisplayExchangeId, true);
				if (!string.IsNullOrEmpty(marketSourceTooltip))
				{
					bidButtonToolTip += marketSourceTooltip;
				}

				if (!string.IsNullOrEmpty(marketSourceTooltip))
				{
					askButtonToolTip += marketSourceTooltip;
				}

				priceAsk.PriceButtonTooltip = askButtonToolTip;

				priceBid.PriceButtonTooltip = bidButtonToolTip;

				// Each of the four advanced order buttons gets a tooltip that embeds the duration
				// text built from its own order parameters' Duration and ExpiryDate. The variable
				// is reused for each button in turn.
				var orderParameters = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.JoinBid);
				ModuleSetToolTip(buttonJoinBid, string.Format(CultureInfo.CurrentCulture,
					ClientStation.Strings.TooltipJoinBidButtonDuration1,
					StringHelper.GetString(orderParameters.OrderDuration.Duration, orderParameters.OrderDuration.ExpiryDate, true)));

				orderParameters = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.JoinOffer);
				ModuleSetToolTip(buttonJoinOffer, string.Format(CultureInfo.CurrentCulture,
					ClientStation.Strings.TooltipJoinOfferButtonDuration1,
					StringHelper.GetString(orderParameters.OrderDuration.Duration, orderParameters.OrderDuration.ExpiryDate, true)));

				orderParameters = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.SellBid);
				ModuleSetToolTip(buttonSellBid, string.Format(CultureInfo.CurrentCulture,
					ClientStation.Strings.TooltipSellBidButtonDuration1,
					StringHelper.GetString(orderParameters.OrderDuration.Duration, orderParameters.OrderDuration.ExpiryDate, true)));

				orderParameters = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.BuyOffer);
				ModuleSetToolTip(buttonBuyOffer, string.Format(CultureInfo.CurrentCulture,
					ClientStation.Strings.TooltipBuyOfferButtonDuration1,
					StringHelper.GetString(orderParameters.OrderDuration.Duration, orderParameters.OrderDuration.ExpiryDate, true)));
			}
			else
			{
				// Empty strings clear the price tooltips and the advanced button tooltips
				// together, so none keeps text from valid data.
				priceAsk.PriceButtonTooltip = "";
				priceBid.PriceButtonTooltip = "";

				ModuleSetToolTip(buttonJoinBid, "");
				ModuleSetToolTip(buttonJoinOffer, "");
				ModuleSetToolTip(buttonSellBid, "");
				ModuleSetToolTip(buttonBuyOffer, "");
			}
		}

		/// <summary>
		/// Updates the application cursor depending on the current state.
		/// </summary>
		private void UpdateCursor()
		{
			// Priority order: a pending trade in either logic gives the wait cursor; otherwise a
			// pending quote gives the app-starting cursor.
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
				// With nothing pending, the cursor is reset only if it is one of the two busy
				// cursors set above, so a cursor chosen elsewhere is left alone.
				if (Cursor == Cursors.WaitCursor || Cursor == Cursors.AppStarting)
				{
					Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Updates the extra information region of the UI with values from the trade logic.
		/// </summary>
		private void UpdateExtraInformation()
		{
			// With no instrument selected, the panel caption is empty rather than keeping a stale
			// description.
			panelAccountInstrument.Text = _tradeLogic.Instrument != null
			                              	? _tradeLogic.Instrument.Description
			                              	: string.Empty;

			// A new caption can change the layout, so the preferred size is recomputed here.
			UpdatePreferredSize();
		}

		/// <summary>
		/// Updates the module's preferred size depending on which optional controls are showing or not.
		/// </summary>
		private void UpdatePreferredSize()
		{
			// While the frame is frozen, panel heights and the preferred size are left exactly as
			// they are.
			if (!_freezeUIFrame)
			{
				// Panel heights are refreshed first because the sum below reads them.
				UpdatePanelTrading();
				UpdatePanelOrders();
				UpdateAaopInfoControl();

				// The height sums the account panel and each visible optional panel. Example:
				// account 30 plus information 40, market depth hidden, orders 120 and trading 150
				// gives 340.
				int height = panelAccountInstrument.Height;

				if (_moduleProperties.PanelInformationVisible)
				{
					height += panelInformation.Height;
				}

				if (_moduleProperties.PanelMarketDepthVisible)
				{
					height += panelMarketDepth.Height;
				}

				if (_moduleProperties.PanelOrdersVisible)
				{
					height += panelOrders.Height;
				}

				// This panel is tested by its own Visible flag rather than a module property;
				// UpdateAaopInfoControl has already run above, so the flag is current.
				if (panelAaopInfo.Visible)
				{
					height += panelAaopInfo.Height;
				}

				if (_moduleProperties.PanelTradingVisible)
				{
					height += panelTrading.Height;
				}

				// The width is the panels' minimum width, while the height is the sum built above.
				int minWidth = GetPanelMinWidth();

				ModulePreferredSize = new ModuleSize(minWidth, height);
			}
		}

		/// <summary>
		/// Updates panelTrading display and adjusts its height according to its state.
		/// </summary>
		private void UpdatePanelTrading()
		{
			// Sets whether the slippage control is enabled from the trade logic's
			// EnableMaxSlippage flag.
			maxSlippage.Enabled = _tradeLogic.EnableMaxSlippage;

			// Example: amount 30 plus price-and-buttons 60 gives controls 90; adding summary 40
			// gives trading 130. A visible allocation key of 25 adds to both, giving controls 115
			// and trading 155.
			int panelAdvTradeControlsHeight = panelAmount.Height + panelPriceAndButtons.Height;
			int panelTradingPreferredHeight = panelAdvTradeControlsHeight;
			panelTradingPreferredHeight += panelTradeSummary.Height;

			if (AllocationPanelVisible)
			{
				panelTradingPreferredHeight += panelAllocationKey.Height;
				panelAdvTradeControlsHeight += panelAllocationKey.Height;
			}

			panelAdvTradeControls.Height = panelAdvTradeControlsHeight;
			panelTrading.Height = panelTradingPreferredHeight;
		}

		/// <summary>
		/// Updates panelOrders display and adjusts its height according to its state.
		/// </summary>
		private void UpdatePanelOrders()
		{
			// A collapsed orders panel keeps its current height, and its allocation key visibility
			// is not changed either.
			if (!panelOrders.Collapsed)
			{
				panelOrderAllocationKey.Visible = AllocationPanelVisible;
				// The panel's MinimumHeight is added on top of the child panel heights.
				int panelOrdersHeight = panelOrderControls.Height + panelOrders.MinimumHeight + panelOrderSummary.Height + panelOrderButton.Height;

				if (AllocationPanelVisible)
				{
					panelOrdersHeight += panelOrderAllocationKey.Height;
				}

				panelOrders.Height = panelOrdersHeight;
			}
		}

		/// <summary>
		/// Updates the order price counter controls.
		/// </summary>
		private void UpdateOrderPriceControls()
		{
			// Trailing-stop orders enable the distance and step controls; only market orders
			// disable the price up-down.
			bool hasTrailingStopOrder = TradeHelper.IsTrailingStopOrder(_tradeLogicOrders.OrderType);

			priceUpDownOrderPrice.Enabled = _tradeLogicOrders.OrderType != OrderType.Market;

			priceUpDownOrderPriceDistance.Enabled = hasTrailingStopOrder;

			priceUpDownTrailingStep.Enabled = hasTrailingStopOrder;

			// In FromControls trailing mode, the order price is shown in a text box and the
			// up-down is hidden.
			bool showTrailingStopPriceFromControls = hasTrailingStopOrder && _tradeLogicOrders.TrailingStopMode == TrailingStopMode.FromControls;

			bool isStopLimitOrder = _tradeLogicOrders.OrderType == OrderType.StopLimit;

			bool isSupportedStopLimitOrder = _tradeLogicOrders.IsSupportedOrderType(OrderType.StopLimit);

			textBoxOrderPrice.Visible = showTrailingStopPriceFromControls;

			priceUpDownOrderPrice.Visible = !showTrailingStopPriceFromControls;

			// The flag is reused for Distance mode, where the same text-box-versus-up-down swap
			// applies to the price distance.
			showTrailingStopPriceFromControls = hasTrailingStopOrder && _tradeLogicOrders.TrailingStopMode == TrailingStopMode.Distance;

			textBoxOrderPriceDistance.Visible = showTrailingStopPriceFromControls;

			priceUpDownOrderPriceDistance.Visible = !showTrailingStopPriceFromControls;

			// These defaults are set before the stop-limit branch, which may override them.
			labelOrderPriceDistance.Visible = true;

			textBoxStopLimit.Visible = false;

			// Only a stop-limit order that the logic also reports as supported replaces all
			// distance controls with the stop-limit up-down and label, whatever the trailing mode.
			if (isSupportedStopLimitOrder && isStopLimitOrder)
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

			// The indicator's state follows any trailing mode other than None, while its enabled
			// flag follows the order type. The two are set independently of each other.
			linkIndicatorOrderPrices.State = _tradeLogicOrders.TrailingStopMode != TrailingStopMode.None
				? LinkIndicatorState.LinkEstablished
				: LinkIndicatorState.NoLink;

			linkIndicatorOrderPrices.Enabled = hasTrailingStopOrder;
		}

		/// <summary>
		/// Size-only mode shows just the size column plus the subscription-required link; otherwise
		/// price, size and type columns show without the link.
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
				marketDepth.Columns = MarketDepth.OrderColumns.Price | MarketDepth.OrderColumns.Size
				                      | MarketDepth.OrderColumns.Type;
			}
		}

		/// <summary>
		/// Event handler receiving the TradeDataUpdated event.
		/// </summary>
		private void TradeLogic_TradeDataUpdated(object sender, EventArgs e)
		{
			// Update the UI
			PriceFormatFlags priceFormatFlags = PriceAid.GetFormatFlagsFromInstrumentData(_tradeLogic.Instrument);
			// Both sides pass TradingState.Undefined and zero for the extra numeric arguments; the
			// boolean argument is true only when an instrument is selected.
			UIHelper.UpdatePriceControlData(priceBid, MarketSide.Bid, _tradeLogic.GetDealerBid(), _tradeLogic.BidPriceMovement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument, priceFormatFlags, TradingState.Undefined, 0, _tradeLogic.Instrument != null, 0);
			UIHelper.UpdatePriceControlData(priceAsk, MarketSide.Ask, _tradeLogic.GetDealerAsk(), _tradeLogic.AskPriceMovement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument, priceFormatFlags, TradingState.Undefined, 0, _tradeLogic.Instrument != null, 0);

			// The slippage display is based on the dealer bid price. Its last argument is true
			// only when the logic supports both market and limit orders.
			maxSlippage.SetDisplayValues(_tradeLogic.Instrument, _tradeLogic.DealerBidPrice,
				_tradeLogic.IsSupportedOrderType(OrderType.Market) && _tradeLogic.IsSupportedOrderType(OrderType.Limit));

			// Prices are pushed first, then the dependent text, tooltips and summary.
			// UpdateExtraInformation already recomputes the size, so the call after it repeats
			// that recomputation.
			UpdatePriceButtonText();
			UpdatePriceButtonTooltips();
			UpdateSummaryPanelControls();
			UpdateExtraInformation();
			UpdatePreferredSize();
		}

		private void UpdateSummaryPanelControls()
		{
			// The summary is cleared only if there is no instrument or neither side has valid
			// data; one valid side fills all four boxes.
			if (_tradeLogic.Instrument == null || !(_tradeLogic.GetTradeDataValid(MarketSide.Bid) || _tradeLogic.GetTradeDataValid(MarketSide.Ask)))
			{
				textBoxAdvCostBid.Text = string.Empty;
				textBoxAdvCostAsk.Text = string.Empty;
				textBoxAdvTotalBid.Text = string.Empty;
				textBoxAdvTotalAsk.Text = string.Empty;
				panelTradeSummary.Text = string.Empty;
				return;
			}
			// Bid boxes show sell cost and total with the dealer bid price type; ask boxes show
			// buy values with the ask price type.
			TradeLogicHelper.PopulateEstimatedCost(textBoxAdvCostBid, null, _tradeLogic, _tradeLogic.CostSell, _tradeLogic.DealerBidPriceType);
			TradeLogicHelper.PopulateEstimatedCost(textBoxAdvCostAsk, null, _tradeLogic, _tradeLogic.CostBuy, _tradeLogic.DealerAskPriceType);
			TradeLogicHelper.PopulateNominalValue(textBoxAdvTotalBid, null, _tradeLogic, _tradeLogic.TotalSell, _tradeLogic.DealerBidPriceType);
			TradeLogicHelper.PopulateNominalValue(textBoxAdvTotalAsk, null, _tradeLogic, _tradeLogic.TotalBuy, _tradeLogic.DealerAskPriceType);

			// Each side's price type is mapped to a validity that the currency formatting below
			// receives.
			PriceValidity bidPriceValidity = PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerBidPriceType);
			PriceValidity askPriceValidity = PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerAskPriceType);

			string tipCostSell = Formatting.FormatCurrency(_tradeLogic.CostSell, "", bidPriceValidity);
			string tipTotalSell = Formatting.FormatCurrency(_tradeLogic.TotalSell, "", bidPriceValidity);
			string tipCostBuy = Formatting.FormatCurrency(_tradeLogic.CostBuy, "", askPriceValidity);
			string tipTotalBuy = Formatting.FormatCurrency(_tradeLogic.TotalBuy, "", askPriceValidity);

			// Arguments go in the order total sell, total buy, cost sell, cost buy and instrument
			// currency. The amounts are formatted with an empty currency string, and the currency
			// is passed separately as the last argument.
			panelTradeSummary.Text = string.Format(CultureInfo.CurrentCulture, Strings.StockAdvTradeSummary5,
			                                       tipTotalSell, tipTotalBuy, tipCostSell,
			                                       tipCostBuy, _tradeLogic.Instrument.Currency);

		}

		/// <summary>
		/// Event handler receiving the TradeStateUpdated event.
		/// </summary>
		private void TradeLogic_TradeStateUpdated(object sender, EventArgs e)
		{
			// The cursor is updated first so pending state shows even while the controls are being
			// adjusted.
			UpdateCursor();

			// Update the UI control display
			UIHelper.UpdatePriceControlsQuoteEnable(priceBid, false, false, _tradeLogic.CanEnableQuickTrade, _tradeLogic.CanCancelEnableQuickTrade);
			// Both price controls get the same enable and cancel-enable flags, since those are not
			// per side.
			UIHelper.UpdatePriceControlsQuoteEnable(priceAsk, false, false, _tradeLogic.CanEnableQuickTrade, _tradeLogic.CanCancelEnableQuickTrade);

			// Each side's price button is shown only while quick trade is possible on that side.
			priceBid.PriceButtonVisible = _tradeLogic.CanQuickTrade(BuySellType.Sell);
			priceAsk.PriceButtonVisible = _tradeLogic.CanQuickTrade(BuySellType.Buy);

			// Each advanced order button is enabled on its own, by asking the logic about its
			// specific trade type.
			buttonJoinBid.Enabled = _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.JoinBid);
			buttonSellBid.Enabled = _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.SellBid);

			buttonJoinOffer.Enabled = _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.JoinOffer);
			buttonBuyOffer.Enabled = _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.BuyOffer);

			// Text and tooltips are refreshed after the flags above, because they read the same
			// quick-trade state.
			UpdatePriceButtonText();
			UpdatePriceButtonTooltips();
			UpdateAllocationPreviewMenu();

			// The whole module is enabled or disabled from IsTradeLogicPropertyChangeAllowed,
			// which overrides the individual enables above.
			Enabled = IsTradeLogicPropertyChangeAllowed;
		}

		/// <summary>
		/// Event handler receiving the UserMessage event.
		/// </summary>
		private void TradeLogic_UserMessage(object sender, MessageEventArgs e)
		{
			ShowUserMessage(e);
		}

		/// <summary>
		/// Event handler receiving the UserMessageClear event.
		/// </summary>
		private void TradeLogic_UserMessageClear(object sender, EventArgs e)
		{
			ShellHideMessage(false);
		}

		/// <summary>
		/// Event handler receiving the ApproveOrderTrade event.
		/// </summary>
		private void TradeLogic_ApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
		{
			// Both trade logics send approval requests to the same dialog helper.
			ShowOrderApprovalDialog(e);
		}

		private void TradeLogicOrders_ApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
		{
			ShowOrderApprovalDialog(e);
		}

		private void ShowOrderApprovalDialog(ApproveOrderTradeEventArgs e)
		{
			// This module is passed as the dialog's owner.
			TradeUIHelper.ShowOrderApprovalDialog(this, e);
		}

		private void ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
		{
			// Disclaimers are shown with the shell rather than this module.
			TradeUIHelper.ShowPreTradeDisclaimers(Shell, e);
		}

		/// <summary>
		/// Event handler receiving the TradeFeedUpdate event.
		/// </summary>
		private void TradeLogic_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
		{
			// Feed updates are ignored until an instrument is selected, because formatting the
			// prices needs it.
			if (_tradeLogic.Instrument != null)
			{
				// Always attribute for last traded price
				string marketSourceTooltip = UIHelper.GetSourceAttributionDescriptionTooltip(_tradeLogic.DisplayExchangeId, true).Replace(Environment.NewLine, string.Empty);
				// The attribution tooltip, fetched once per event with its line breaks removed, is
				// reused for each price field below.
				foreach (FeedData fd in e.UpdatedFields)
				{
					switch (fd.Field)
					{
						case TradeFeedField.HighPrice:
							// A price that is flagged invalid, is NaN or infinite, or is zero or
							// negative clears both text and tooltip. Example: a value of 0 empties
							// the box.
							if (!fd.IsValid || double.IsNaN(fd.Value) || double.IsInfinity(fd.Value) || fd.Value <= 0)
							{
								textBoxDayHighBid.Text = "";
								ModuleSetToolTip(textBoxDayHighBid, string.Empty);
							} else {
								// The day high takes its styling from the bid price type, and the
								// day low from the ask price type.
								UIHelper.UpdateTextBox(textBoxDayHighBid, Formatting.FormatMarketPrice(fd.Value, _tradeLogic.Instrument, false, PriceValidity.Unknown), TradeHelper.GetHighLowPriceType(_tradeLogic.DealerBidPriceType), HorizontalAlignment.Right);
								ModuleSetToolTip(textBoxDayHighBid, marketSourceTooltip);
							}
							break;

						case TradeFeedField.LowPrice:
							if (!fd.IsValid || double.IsNaN(fd.Value) || double.IsInfinity(fd.Value) || fd.Value <= 0)
							{
								textBoxDayLowAsk.Text = "";
								ModuleSetToolTip(textBoxDayLowAsk, string.Empty);
							}
							else
							{
								UIHelper.UpdateTextBox(textBoxDayLowAsk, Formatting.FormatMarketPrice(fd.Value, _tradeLogic.Instrument, false, PriceValidity.Unknown), TradeHelper.GetHighLowPriceType(_tradeLogic.DealerAskPriceType), HorizontalAlignment.Right);
								ModuleSetToolTip(textBoxDayLowAsk, marketSourceTooltip);
							}
							break;

						case TradeFeedField.LastTradedPrice:
							if (!fd.IsValid || double.IsNaN(fd.Value) || double.IsInfinity(fd.Value) || fd.Value <= 0)
							{
								textBoxLastTraded.Text = "";
								ModuleSetToolTip(textBoxLastTraded, string.Empty);
							}
							else
							{
								// The last traded price takes its styling from both dealer price
								// types.
								UIHelper.UpdateTextBox(textBoxLastTraded, Formatting.FormatMarketPrice(fd.Value, _tradeLogic.Instrument, false, PriceValidity.Unknown), TradeHelper.GetLastTradedPriceType(_tradeLogic.DealerBidPriceType, _tradeLogic.DealerAskPriceType), HorizontalAlignment.Right);
								ModuleSetToolTip(textBoxLastTraded, marketSourceTooltip);
							}
							break;

						case TradeFeedField.PercentageChange:
							// Unlike the prices, the percentage change accepts zero and negative
							// values, and it gets no tooltip.
							textBoxPercentChange.Text = fd.IsValid && !double.IsNaN(fd.Value) && !double.IsInfinity(fd.Value) ? Formatting.FormatPercent(fd.Value) : "";
							break;
					}
				}
			}
		}

		/// <summary>
		/// Event handler receiving the TradeDataUpdated event.
		/// </summary>
		private void TradeLogicOrders_TradeDataUpdated(object sender, EventArgs e)
		{
			// Tooltips are refreshed before the validity check, so they are updated even when the
			// order summary is cleared below.
			UpdatePriceButtonTooltips();

			// With invalid order data, the summary and both value boxes are emptied, and the
			// method returns before filling them.
			if (!_tradeLogicOrders.IsTradeDataValid)
			{
				panelOrderSummary.Text = string.Empty;
				textBoxOrderCost.Text = string.Empty;
				textBoxOrderTotal.Text = string.Empty;
				return;
			}

			// Update extra information labels
			string estimatedCostText = TradeLogicHelper.PopulateEstimatedCost(textBoxOrderCost, null, _tradeLogicOrders, _tradeLogicOrders.OrderCost, _tradeLogicOrders.OrderPriceType);
			string nominalValueText = TradeLogicHelper.PopulateNominalValue(textBoxOrderTotal, null, _tradeLogicOrders, _tradeLogicOrders.OrderTotal, _tradeLogicOrders.OrderPriceType);

			// The summary uses the texts returned by the populate helpers, nominal value first and
			// then estimated cost.
			panelOrderSummary.Text = string.Format(CultureInfo.CurrentCulture, Strings.StockOrderTradeSummary2, nominalValueText, estimatedCostText);
		}

		/// <summary>
		/// Event handler receiving the TradeStateUpdated event.
		/// </summary>
		private void TradeLogicOrders_TradeStateUpdated(object sender, EventArgs e)
		{
			// The cursor considers both logics, so order state changes can also set or clear the
			// busy cursor.
			UpdateCursor();

			// Update the UI controls and enables
			priceUpDownOrderPrice.Enabled = _tradeLogicOrders.OrderType != OrderType.Market;
			// The enable button is shown only when the order must be enabled before placing, and
			// it is enabled only while enabling is possible.
			buttonEnable.Visible = _tradeLogicOrders.EnableBeforeOrder;
			buttonEnable.Enabled = _tradeLogicOrders.CanEnableOrder;
			buttonPlaceOrder.Enabled = _tradeLogicOrders.CanPlaceOrder;
			// The stop-limit up-down is enabled for StopLimit and StopLimitDestructive orders. Its
			// visibility is set separately in UpdateOrderPriceControls.
			priceUpDownStopLimit.Enabled = _tradeLogicOrders.OrderType == OrderType.StopLimit || _tradeLogicOrders.OrderType == OrderType.StopLimitDestructive;
			UpdatePriceButtonTooltips();
			UpdateAllocationPreviewMenu();

			// As with the quick-trade state handler, the module's overall enabled state is driven
			// by IsTradeLogicPropertyChangeAllowed.
			Enabled = IsTradeLogicPropertyChangeAllowed;
		}

		/// <summary>
		/// Event handler receiving the UserMessage event.
		/// </summary>
		private void TradeLogicOrders_UserMessage(object sender, MessageEventArgs e)
		{
			ShowUserMessage(e);
		}

		/// <summary>
		/// Event handler receiving the UserMessageClear event.
		/// </summary>
		private void TradeLogicOrders_UserMessageClear(object sender, EventArgs e)
		{
			ShellHideMessage(false);
		}
	}
}
