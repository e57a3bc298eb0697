/*
 * Connects two trade logic objects to this module's controls: `_tradeLogic` drives the instant
 * trade panel, and `_tradeLogicOrders` drives the order panel and the market depth view. Property
 * change notifications from each logic are copied into the matching controls and into
 * `_moduleProperties`, so the shown and stored settings follow the logic. Widget events travel the
 * other way, into the logic's setters. When a setter throws `ArgumentException`, the handler shows
 * the message and resets the widget from the logic's current value. Panel visibility and collapse
 * handlers store the layout, suspend or resume the order logic, switch the trade feed, and
 * recompute the preferred size. Drag and drop accepts stock instruments.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Controls;
using TradeLogicOrders = Dalneza.FrontEnd.ClientStation.StockTradeLogic;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class StockAdvancedTrade : ModulePlugIn
    {
        #region Event Handlers

        /// <summary>
        /// Keeps the instant trade panel, the module properties and the net orders subscription in
        /// step with the trade logic of that panel.
        /// </summary>
        void TradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names not listed below are ignored. Instrument and account share one branch
            // because the labels, costs, tooltips and net orders subscription all depend on the
            // pair.
            switch (e.PropertyName)
            {
                case TradeLogic.PropertyNameInstrument:
                case TradeLogic.PropertyNameAccount:

                    // Both values are stored whichever one changed, so the saved settings always
                    // hold a matching instrument and account.
                    _moduleProperties.Instrument = _tradeLogic.Instrument;
                    _moduleProperties.Account = _tradeLogic.Account;
                    // The selector is set from the logic, so an instrument change made inside the
                    // logic is also shown in the selector.
                    instrumentSelector.SetSelectedInstrumentData(_tradeLogic.Instrument);
                    // Net orders are followed for the instrument and account both panels share.
                    _netOrdersAlerter.SetSingleSubscription(_tradeLogic.GetInstrumentContract(), _tradeLogic.Account);

                    // These refreshes read the instrument and account, so they run after both have
                    // been stored.
                    UpdateAccountInstrumentText();
                    UpdateCostLabels();
                    UpdatePriceButtonTooltips();

                    break;

                case TradeLogic.PropertyNameAmount:

                    _moduleProperties.Amount = _tradeLogic.Amount;
                    // Maximum is assigned before Amount, so the amount control already has the new
                    // limit when the new amount arrives.
                    amountAdv.Maximum = _tradeLogic.MaxAmount;
                    amountAdv.Amount = _tradeLogic.Amount;
                    UpdatePriceButtonTooltips();

                    break;

                case TradeLogic.PropertyNameOrderDuration:

                    // Only the duration kind is persisted for the instant panel; the order panel
                    // also stores expiry date and period.
                    _moduleProperties.AdvancedTradeOrderDuration = _tradeLogic.OrderDuration.Duration;

                    break;

                case TradeLogic.PropertyNameAllocationKey:

                    // The allocation key is only reflected in the selector and is not written to
                    // the module properties here.
                    allocationKeySelector.SelectedAllocationKey = _tradeLogic.AllocationKey;

                    break;

                case TradeLogic.PropertyNameNetPosition:

                    // Without a net position the box is empty and both amounts are NaN.
                    textBoxNetPosition.Text = _tradeLogic.NetPosition == null ? string.Empty : Formatting.FormatAmount(_tradeLogic.NetPosition.Overall);
                    amountAdv.NetPositionAmount = _tradeLogic.NetPosition?.Overall ?? Double.NaN;
                    // NaN propagates through the sum, so a missing net orders record or a missing
                    // net position makes the cover amount NaN. Example: ToCover 500 and Overall
                    // -200 give 300; with no net orders it is NaN + (-200) = NaN.
                    amountAdv.ToCoverAmount = (_currentNetOrders?.ToCover ?? Double.NaN) +
                        (_tradeLogic.NetPosition?.Overall ?? Double.NaN);

                    break;

                case TradeLogic.PropertyNameUseMaxSlippage:

                    // The flag is both persisted and pushed to the slippage control, so a reload
                    // starts in the same mode.
                    _moduleProperties.UseMaxSlippage = _tradeLogic.UseMaxSlippage;
                    maxSlippage.UseMaxSlippage = _tradeLogic.UseMaxSlippage;

                    break;

                case TradeLogic.PropertyNameMaxSlippageFormat:
                case TradeLogic.PropertyNameMaxSlippageValue:

                    // Format and value are always written as a pair, even when only one changed,
                    // so the control never combines a new format with a stale value.
                    _moduleProperties.MaxSlippageFormat = _tradeLogic.MaxSlippageFormat;
                    _moduleProperties.MaxSlippageValue = _tradeLogic.MaxSlippageValue;
                    maxSlippage.SetFormatAndValue(_tradeLogic.MaxSlippageFormat, _tradeLogic.MaxSlippageValue);

                    break;
            }
        }

        /// <summary>
        /// Mirrors the order panel's trade logic into the order controls, the market depth view and
        /// the persisted order settings. It works like `TradeLogic_PropertyChanged`, with its own
        /// set of property names.
        /// </summary>
        void TradeLogicOrders_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(TradeLogicOrders.Instrument):

                    // All four price spinners are reconfigured for the new instrument, because
                    // each one edits a price of that instrument.
                    UIHelper.SetupPriceUpDownData(priceUpDownOrderPrice, _tradeLogicOrders.Instrument);
                    UIHelper.SetupPriceUpDownData(priceUpDownOrderPriceDistance, _tradeLogicOrders.Instrument);
                    UIHelper.SetupPriceUpDownData(priceUpDownTrailingStep, _tradeLogicOrders.Instrument);
                    UIHelper.SetupPriceUpDownData(priceUpDownStopLimit, _tradeLogicOrders.Instrument);

                    TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);

                    marketDepth.Instrument = _tradeLogicOrders.Instrument;
                    // Allocation and order controls are usable only while an instrument is set; a
                    // null instrument disables both panels.
                    panelAllocationKey.Enabled = _tradeLogicOrders.Instrument != null;
                    panelOrderControls.Enabled = _tradeLogicOrders.Instrument != null;

                    // The plain title is used when there is no instrument or the currency text is
                    // empty. Otherwise the currency is formatted into the title.
                    panelMarketDepth.Text = null == _tradeLogicOrders.Instrument || String.IsNullOrEmpty(_tradeLogicOrders.Instrument.CurrencyDisplayString)
                        ? Strings.MarketDepthTitle : String.Format(Strings.MarketDepthTitleWithCurrency1, _tradeLogicOrders.Instrument.CurrencyDisplayString  );

                    UpdatePriceButtonTooltips();

                    break;

                case nameof(TradeLogicOrders.Amount):

                    // The order amount is persisted separately from the instant panel's amount, so
                    // each panel keeps its own value.
                    _moduleProperties.OrderAmount = _tradeLogicOrders.Amount;

                    amountOrder.Maximum = _tradeLogicOrders.MaxAmount;
                    amountOrder.Amount = _tradeLogicOrders.Amount;

                    UpdatePriceButtonTooltips();

                    break;

                case nameof(TradeLogicOrders.BuySell):

                    _moduleProperties.OrderBuySell = _tradeLogicOrders.BuySell;
                    buySellSelector.BuySell = _tradeLogicOrders.BuySell;

                    // The distance direction depends on both side and order type, so it is
                    // recomputed here and again in the OrderType branch.
                    priceUpDownOrderPriceDistance.DistancePriceDirection = PriceHelper.GetPriceDistanceDirection(_tradeLogicOrders.BuySell, _tradeLogicOrders.OrderType);

                    break;

                case nameof(TradeLogicOrders.OrderType):

                    _moduleProperties.OrderType = _tradeLogicOrders.OrderType;
                    orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;

                    priceUpDownOrderPriceDistance.DistancePriceDirection = PriceHelper.GetPriceDistanceDirection(_tradeLogicOrders.BuySell, _tradeLogicOrders.OrderType);

                    // The set of price controls that apply depends on the order type, so they are
                    // refreshed before the tooltips that describe them.
                    UpdateOrderPriceControls();
                    UpdatePriceButtonTooltips();

                    break;

                case nameof(TradeLogicOrders.OrderDuration):

                    // All three parts of the duration are persisted, so a date- or period-based
                    // duration can be restored as it was.
                    _moduleProperties.OrderDuration = _tradeLogicOrders.OrderDuration.Duration;
                    _moduleProperties.OrderExpiryDate = _tradeLogicOrders.OrderDuration.ExpiryDate;
                    _moduleProperties.OrderDurationPeriod = _tradeLogicOrders.OrderDuration.DurationPeriod;

                    TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);

                    break;
                case nameof(TradeLogicOrders.SupportedOrderDurations):
                // Only the selector's choices change here, so it is rebuilt without touching the
                // stored settings.
                case TradeLogic.PropertyNameSupportedOrderDurationPeriodEndDateTimes:

                    TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);

                    break;

                case nameof(TradeLogicOrders.OrderPrice):

                    _moduleProperties.OrderPrice = _tradeLogicOrders.OrderPrice;
                    priceUpDownOrderPrice.Price = _tradeLogicOrders.OrderPrice;

                    // The price text needs the instrument for formatting. Without an instrument
                    // the text box keeps its previous text.
                    if (_tradeLogicOrders.Instrument != null)
                    {
                        textBoxOrderPrice.Text = Formatting.FormatOrderPrice(
                            _tradeLogicOrders.OrderPrice,
                            _tradeLogicOrders.Instrument,
                            PriceValidity.Valid);
                    }

                    // Distance and trailing step spinners are relative to the order price, so
                    // their base follows every order price change.
                    priceUpDownOrderPriceDistance.BasePrice = _tradeLogicOrders.OrderPrice;
                    priceUpDownTrailingStep.BasePrice = _tradeLogicOrders.OrderPrice;
                    UpdatePriceButtonTooltips();
                    break;

                case nameof(TradeLogicOrders.PriceLevel2):

                    priceUpDownStopLimit.Price = _tradeLogicOrders.PriceLevel2;

                    // The stop limit is the second price level and is shown in both a spinner and
                    // a formatted text box.
                    textBoxStopLimit.Text = Formatting.FormatOrderPrice(
                        _tradeLogicOrders.PriceLevel2,
                        _tradeLogicOrders.Instrument,
                        PriceValidity.Valid
                        );
                    UpdatePriceButtonTooltips();

                    break;

                case nameof(TradeLogicOrders.SupportedOrderTypes):
                case TradeLogic.PropertyNamePriceType:

                    // The BeginUpdate/EndUpdate bracket applies the new list and the selection as
                    // one update. The order type is assigned after the list, so the selection
                    // refers to the new list.
                    orderTypeSelector.BeginUpdate();
                    orderTypeSelector.SupportedOrderTypes = _tradeLogicOrders.SupportedOrderTypes;
                    orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;
                    orderTypeSelector.EndUpdate();

                    break;

                case nameof(TradeLogicOrders.TrailingStopPriceDistance):

                    // The trailing distance is shown both in the distance spinner and as formatted
                    // text.
                    priceUpDownOrderPriceDistance.Price = _tradeLogicOrders.TrailingStopPriceDistance;

                    textBoxOrderPriceDistance.Text = Formatting.FormatOrderPrice(
                        _tradeLogicOrders.TrailingStopPriceDistance,
                        _tradeLogicOrders.Instrument,
                        PriceValidity.Valid);

                    break;

                case nameof(TradeLogicOrders.TrailingStopPriceChangeThreshold):

                    priceUpDownTrailingStep.Price = _tradeLogicOrders.TrailingStopPriceChangeThreshold;

                    break;

                case nameof(TradeLogicOrders.TrailingStopMode):

                    // The trailing stop mode is only persisted; no control is updated from it in
                    // this handler.
                    _moduleProperties.OrderTrailingStopMode = _tradeLogicOrders.TrailingStopMode;

                    break;

                case nameof(TradeLogicOrders.AllocationKey):

                    allocationKeySelectorOrders.SelectedAllocationKey = _tradeLogicOrders.AllocationKey;

                    break;

                case nameof(TradeLogicOrders.NetPosition):
                    // Same NaN rule as the instant panel, but using the order logic's net
                    // position. `_currentNetOrders` is shared by both panels.
                    amountOrder.NetPositionAmount = _tradeLogicOrders.NetPosition?.Overall ?? Double.NaN;
                    amountOrder.ToCoverAmount = (_currentNetOrders?.ToCover ?? Double.NaN) +
                        (_tradeLogicOrders.NetPosition?.Overall ?? Double.NaN);
                    break;
            }
        }

        /// <summary>
        /// Feeds the simple market depth view when the instrument has no full depth. Prices missing
        /// from an update stay NaN, and a later field of the same kind overwrites an earlier one.
        /// </summary>
        void TradeLogicOrders_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
        {
            if (null != _tradeLogicOrders.Instrument)
            {
                double lastPrice = double.NaN;
                double closingPrice = double.NaN;

                foreach (var field in e.UpdatedFields)
                {
                    switch (field.Field)
                    {
                        case TradeFeedField.LastPrice:
                            lastPrice = field.Value;
                            break;
                        case TradeFeedField.ClosingPrice:
                            closingPrice = field.Value;
                            break;
                        default:
                            break;
                    }
                }

                // When full depth is supported, MarketInfoUpdated fills the view instead. The two
                // handlers are split on the same flag, so only one of them writes to
                // `marketDepth`.
                if (!_tradeLogicOrders.IsMarketDepthSupported)
                {
                    // The dealer bid and ask are read from the logic on each update; only last and
                    // closing prices come from the event.
                    marketDepth.Update(_tradeLogicOrders.GetDealerBid(), _tradeLogicOrders.GetDealerAsk(), lastPrice, closingPrice);
                }
            }
        }

        /// <summary>
        /// Asks the helper about both trade logics together, so a caller checks one answer instead
        /// of each logic separately.
        /// </summary>
        private bool IsTradeLogicPropertyChangeAllowed =>
            TradeLogicHelper.IsTradeLogicPropertyChangeAllowed(new ITradeLogic[] { _tradeLogic, _tradeLogicOrders });

        void TradeLogicOrders_MarketInfoUpdated(object sender, EventArgs e)
        {
            if (_tradeLogicOrders.IsMarketDepthSupported)
            {
                // The full depth view takes bid and ask info together with the price type of each
                // side and the exchange id to show.
                marketDepth.Update(_tradeLogicOrders.BidInfo, _tradeLogicOrders.AskInfo, _tradeLogicOrders.GetPriceType(MarketSide.Bid), _tradeLogicOrders.GetPriceType(MarketSide.Ask), _tradeLogicOrders.DisplayExchangeId);
            }
        }

        void TradeLogicOrders_MarketDepthSupportUpdated(object sender, EventArgs eventArgs)
        {
            // The simplified column layout is chosen only when an instrument exists and full depth
            // is unsupported. With no instrument, the full layout is passed.
            UpdateMarketDepthColumns(_tradeLogicOrders.Instrument != null && !_tradeLogicOrders.IsMarketDepthSupported);
        }

        void Price_CancelButtonClicked(object sender, EventArgs e)
        {
            // Each user action first clears any shown shell message, so an earlier error does not
            // stay beside the result of the new request.
            ShellHideMessage(false);

            // Cancelling a pending quote request takes priority over cancelling a pending quick
            // trade enablement. If neither is possible, the click does nothing.
            if (_tradeLogic.CanCancelQuoteRequest)
            {
                _tradeLogic.CancelQuoteRequest();
            }
            else if (_tradeLogic.CanCancelEnableQuickTrade)
            {
                _tradeLogic.CancelEnableQuickTrade();
            }
        }

        void Price_PriceControlClicked(object sender, EventArgs e)
        {
            // Trading is only ensured for a valid instrument; a click with no instrument, or an
            // invalid one, is ignored.
            if ((_tradeLogic.Instrument != null) && _tradeLogic.Instrument.IsValid)
            {
                UIHelper.EnsureTradingEnabled(Shell);
            }
        }

        void Price_LinkLabelClicked(object sender, EventArgs e)
        {
            ShellHideMessage(false);

            // The link toggles state: it cancels an enablement in progress, and otherwise starts
            // one if enabling is allowed.
            if (_tradeLogic.CanCancelEnableQuickTrade)
            {
                _tradeLogic.CancelEnableQuickTrade();
            }
            else if (_tradeLogic.CanEnableQuickTrade)
            {
                _tradeLogic.EnableQuickTrade();
            }
        }

        void priceBid_PriceButtonClicked(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            // Clicking the bid price sells at the bid; the ask handler below buys at the ask.
            _tradeLogic.RequestQuickTrade(BuySellType.Sell);
        }

        void priceAsk_PriceButtonClicked(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            _tradeLogic.RequestQuickTrade(BuySellType.Buy);
        }

        void buttonSellBid_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            // Each of the four advanced buttons maps to one AdvancedTradeType. The "Join" variants
            // are separate types from the plain bid and offer trades.
            _tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.SellAtBid);
        }

        void buttonJoinOffer_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            _tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.BuyAtOfferJoin);
        }

        void buttonBuyOffer_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            _tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.BuyAtOffer);
        }

        void buttonJoinBid_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            _tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.SellAtBidJoin);
        }

        void StockAdvancedTrade_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // The effect starts as None, so a drag is refused unless the data holds stock
            // instruments from the electronic price provider.
            e.Effect = System.Windows.Forms.DragDropEffects.None;
            if (UIHelper.HasInstruments(e.Data, (InstrumentTypes.Stock),
                    InstrumentOptions.InstrumentsFromElectronicPriceProvider, ForexOptionStrategyTypes.None))
                e.Effect = System.Windows.Forms.DragDropEffects.Copy;
        }

        void StockAdvancedTrade_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            InstrumentDataList instruments;
            // Only the first instrument returned is selected; a failed extraction or an empty list
            // leaves the current instrument unchanged.
            if (UIHelper.GetInstrumentsFromDataObject(e.Data, InstrumentTypes.Stock,
                    InstrumentOptions.InstrumentsFromElectronicPriceProvider, 1, out instruments)
                && instruments.Count > 0)
                SelectInstrument(instruments[0], true);
        }

        #endregion Event Handlers

        #region Widget Event Handlers

        private void buySellSelector_SelectionChanged(object sender, EventArgs e)
        {
            // Each widget handler below that checks `_tradeLogicOrders` for null does nothing when
            // the order logic does not exist.
            if (null != _tradeLogicOrders)
            {
                try
                {
                    _tradeLogicOrders.BuySell = buySellSelector.BuySell;
                }
                catch (ArgumentException ex)
                {
                    // A rejected side is reported, and the selector is reset to the logic's side
                    // so the UI and the logic agree again.
                    ShellShowMessage(ex.Message, MessageId.ErrorModuleLogic);
                    buySellSelector.BuySell = _tradeLogicOrders.BuySell;
                }
            }
        }

        private void orderTypeSelector_SelectionChanged(object sender, SelectorEventArgs e)
        {
            if (null != _tradeLogicOrders)
            {
                try
                {
                    // The user-interaction flag is passed through, so the logic can tell a user
                    // choice from a programmatic selection change.
                    _tradeLogicOrders.SetOrderType(orderTypeSelector.OrderType, e.UserInteraction);
                }
                catch (ArgumentException ex)
                {
                    ShellShowMessage(ex.Message, MessageId.ErrorModuleLogic);
                    // The rollback rebuilds the list and selection the same way as the
                    // SupportedOrderTypes branch, bracketed by BeginUpdate/EndUpdate.
                    orderTypeSelector.BeginUpdate();
                    orderTypeSelector.SupportedOrderTypes = _tradeLogicOrders.SupportedOrderTypes;
                    orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;
                    orderTypeSelector.EndUpdate();
                }
            }
        }

        private void orderDurationSelector_SelectionChanged(object sender, SelectorEventArgs e)
        {
            try
            {
                // The duration is built from all three selector values, matching the three parts
                // that are persisted.
                var duration = new OrderDuration(
                    orderDurationSelector.Duration,
                    orderDurationSelector.Date,
                    orderDurationSelector.DurationPeriod);

                _tradeLogicOrders.SetOrderDuration(duration, e.UserInteraction);

                // These settings are stored only after SetOrderDuration returns, so a rejected
                // duration is never persisted.
                _moduleProperties.OrderDuration = orderDurationSelector.Duration;
                _moduleProperties.OrderExpiryDate = orderDurationSelector.Date;
                _moduleProperties.OrderDurationPeriod = orderDurationSelector.DurationPeriod;
            }
            catch (ArgumentException ex)
            {
                ShellShowMessage(ex.Message, MessageId.ErrorModuleLogicInstrument);
                // On rejection, the selector is rebuilt from the logic's current duration, which
                // discards the invalid choice.
                TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);
            }
        }

        private void priceUpDownOrderPrice_PriceSelected(object sender, EventArgs e)
        {
            if (null != _tradeLogicOrders)
            {
                try
                {
                    _tradeLogicOrders.OrderPrice = priceUpDownOrderPrice.Price;
                }
                catch (ArgumentException ex)
                {
                    // The spinner is reset to the logic's price before the message is shown, so
                    // the rejected value is not left visible.
                    priceUpDownOrderPrice.Price = _tradeLogicOrders.OrderPrice;
                    ShellShowMessage(ex.Message, MessageId.ErrorModuleLogic);
                }
            }
        }

        private void priceUpDownStopLimit_PriceSelected(object sender, EventArgs e)
        {
            if (null != _tradeLogicOrders)
            {
                try
                {
                    _tradeLogicOrders.PriceLevel2 = priceUpDownStopLimit.Price;
                }
                catch (ArgumentException ex)
                {
                    // The same rollback rule applies to the second price level.
                    priceUpDownStopLimit.Price = _tradeLogicOrders.PriceLevel2;
                    ShellShowMessage(ex.Message, MessageId.ErrorModuleLogic);
                }
            }
        }

        private void buttonPlaceOrder_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            _tradeLogicOrders.RequestPlaceOrder();
        }

        private void buttonEnable_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);

            if (_tradeLogicOrders != null)
            {
                // Enabling the order goes through the order logic only when it exists.
                _tradeLogicOrders.EnableOrder();
            }
        }

        /// <summary>
        /// Returns the largest minimum width among the panels that count, widened when needed for
        /// the allocation key selectors. The result is 0 when no panel counts and no selector is
        /// shown.
        /// </summary>
        private int GetPanelMinWidth()
        {
            var panels =
                new MinSizePanel[]
                {
                    panelAccountInstrument,
                    panelTrading,
                    panelTradeSummary,
                    panelMarketDepth,
                    panelOrders,
                    panelInformation
                };

            int w = 0;

            foreach (MinSizePanel p in panels)
            {
                // Panels with no stored visibility setting (account/instrument and trade summary)
                // are always treated as visible.
                bool visible = true;
                if (p == panelInformation)
                    visible = _moduleProperties.PanelInformationVisible;
                else if (p == panelMarketDepth)
                    visible = _moduleProperties.PanelMarketDepthVisible;
                else if (p == panelOrders)
                    visible = _moduleProperties.PanelOrdersVisible;
                else if (p == panelTrading)
                    visible = _moduleProperties.PanelTradingVisible;

                // The market depth panel counts whenever it is visible, even when collapsed. Every
                // other collapsible panel drops out of the calculation while collapsed.
                if (visible && p != panelMarketDepth)  // not interested in market depth panel
                {
                    if (p is CollapsiblePanelBase cpb)
                    {
                        visible = !cpb.Collapsed;
                    }
                }

                if (visible)
                    w = Math.Max(w, p.MinimumWidth);
            }

            if (AllocationPanelVisible)
            {
                if (_moduleProperties.PanelTradingVisible)
                {
                    // The width is measured from the selector's left edge plus its minimum width,
                    // plus 24 for spacing. Example: X 100 and minimum width 150 give 250 + 24 =
                    // 274.
                    int minw = allocationKeySelector.Location.X + allocationKeySelector.MinimumSize.Width;
                    minw += 8 * 3;  // Horizontal spacing
                    w = Math.Max(w, minw);
                }

                // The order panel's selector counts only when that panel is visible and expanded.
                // The trading selector above counts whenever the trading panel is visible.
                if (_moduleProperties.PanelOrdersVisible && !_moduleProperties.PanelOrdersCollapsed)
                {
                    int minw = allocationKeySelectorOrders.Location.X + allocationKeySelectorOrders.MinimumSize.Width;
                    minw += 8 * 3;  // Horizontal spacing
                    w = Math.Max(w, minw);
                }
            }

            return w;
        }

        /// <summary>
        /// Ties background work to what is shown. The order logic keeps running while the market
        /// depth panel is visible, because the depth view is fed from `_tradeLogicOrders`.
        /// Otherwise it runs only while the orders panel is visible and expanded.
        /// </summary>
        private void HandlePanelSuspendResume(Panel panel, bool visible)
        {
            if (panel != null)
            {
                // Panels that cannot collapse count as expanded.
                bool collapsed = panel is CollapsiblePanelBase cpb && cpb.Collapsed;
                if (panel == panelOrders && _tradeLogicOrders != null)
                {
                    if (!_moduleProperties.PanelMarketDepthVisible)
                    {
                        if (visible && !collapsed)
                            _tradeLogicOrders.Resume();
                        else
                            _tradeLogicOrders.Suspend();
                    }
                    else
                        _tradeLogicOrders.Resume();
                }
                else if (panel == panelInformation)
                {
                    if (_tradeLogic != null)
                    {
                        // The trade feed is needed when the information panel is shown and
                        // expanded, or when market depth is visible; otherwise it is switched off.
                        _tradeLogic.EnableTradeFeed = (visible && !collapsed) || _moduleProperties.PanelMarketDepthVisible;
                    }
                }
            }
        }

        private void ShowPanel(Panel panel, bool visible)
        {
            // The preference is stored before the early return, so it is saved even when the
            // panel's actual state does not change.
            if (panel == panelTrading)
                _moduleProperties.PanelTradingVisible = visible;
            else if (panel == panelOrders)
                _moduleProperties.PanelOrdersVisible = visible;
            else if (panel == panelMarketDepth)
                _moduleProperties.PanelMarketDepthVisible = visible;
            else if (panel == panelInformation)
                _moduleProperties.PanelInformationVisible = visible;

            // A no-op change is skipped only while the module itself is visible. When the module
            // is hidden, the panel is updated and re-evaluated anyway.
            if (panel.Visible == visible && Visible)
                return;

            panel.Visible = visible;
            // Suspend/resume runs after Visible is set and before the resize, so the size
            // calculation sees the new visibility.
            HandlePanelSuspendResume(panel, visible);
            UpdatePreferredSize();
        }

        private void panel_CollapsedChanged(object sender, EventArgs e)
        {
            var pc = sender as CollapsiblePanelBase;

            // The collapse state is passed as visibility, so collapsing a panel suspends its work
            // just as hiding it would.
            HandlePanelSuspendResume(pc, !pc.Collapsed);

            if (sender == panelTradeSummary)
            {
                // A summary panel sits inside its parent, so the parent shrinks or grows by the
                // summary's ExpandHeight. Example: trading height 300 and ExpandHeight 80 give 220
                // when collapsed, and 300 again when expanded.
                if (panelTradeSummary.Collapsed)
                    panelTrading.Height = panelTrading.Height - panelTradeSummary.ExpandHeight;
                else
                    panelTrading.Height = panelTrading.Height + panelTradeSummary.ExpandHeight;
            }
            else if (sender == panelOrderSummary)
            {
                if (panelOrderSummary.Collapsed)
                    panelOrders.Height = panelOrders.Height - panelOrderSummary.ExpandHeight;
                else
                    panelOrders.Height = panelOrders.Height + panelOrderSummary.ExpandHeight;
            }
            // A second, separate chain persists the collapse state of whichever panel raised the
            // event, including the two summary panels resized above.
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

            // Size and UI state are refreshed last, after the heights and stored states are final.
            UpdatePreferredSize();
            UpdatePanelUIState();
        }

        private void instrumentSelector_InstrumentSelected(object sender, CancelEventArgs e)
        {
            // The selection is applied only when there is an instrument and both trade logics
            // exist; otherwise the event passes unchanged.
            if (instrumentSelector.SelectedInstrumentData != null && _tradeLogic != null && _tradeLogicOrders != null)
            {
                var selectValid = SelectInstrument(instrumentSelector.SelectedInstrumentData, true);
                if (!selectValid)
                {
                    // Cancelling the event rejects the choice in the selector, and the message
                    // names the refused symbol.
                    e.Cancel = true;
                    var symbol = instrumentSelector.SelectedInstrumentData == null ? "" : instrumentSelector.SelectedInstrumentData.Symbol;
                    ShellShowMessage(string.Format(Strings.ErrorUnsupportedInstrument1, symbol), MessageId.ErrorModuleLogicInstrument);
                }
            }
        }

        private void accountSelector_AccountSelected(object sender, EventArgs e)
        {
            SelectAccount(clientAccountSelector.SelectedAccount);
        }

        private void allocationKeySelector_AllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
        {
            // Choosing the "create" item opens the key editor modally, and afterwards the
            // selector's current key is applied as usual.
            if (e.IsCreateItemSelected)
            {
                // Launch allocation key editor module
                Shell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display", null, LaunchState.PromptModal, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
            }

            SelectAllocationKey(allocationKeySelector.SelectedAllocationKey);
        }

        private void allocationKeySelector_AutoCheckChanged(object sender, EventArgs e)
        {
            if (_tradeLogic != null)
            {
                // The auto-selection checkbox maps straight to the instant logic's flag.
                _tradeLogic.AutoAllocationKeySelectionEnabled = allocationKeySelector.AutoChecked;
            }
        }

        private void allocationKeySelector_PreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
        {
            if (null == _tradeLogic)
                return;

            // The preview item's value carries the side to preview, read as a BuySellType.
            BuySellType side = (BuySellType)e.Value;

            // The price and cost follow the side: a buy uses the ask price and CostBuy, a sell
            // uses the bid price and CostSell. A null account becomes an empty string.
            var param = new ModuleParameters
            {
                Account = _tradeLogic.Account ?? string.Empty,
                Amount = _tradeLogic.Amount,
                BuySell = side,
                OrderPrice = side == BuySellType.Buy ? priceAsk.Price : priceBid.Price,
                Cost = side == BuySellType.Buy ? _tradeLogic.CostBuy : _tradeLogic.CostSell
            };

            // With no allocation key, the id sent to the preview is 0.
            param.AllocationParameters.AllocationKeyId = _tradeLogic.AllocationKey != null ? _tradeLogic.AllocationKey.Id : 0;
            param.AllocationParameters.PositionBuildUp = _tradeLogic.PositionBuildUp;

            // The instrument list is left empty when no instrument is selected.
            if (_tradeLogic.Instrument != null)
            {
                param.Instruments.Add(_tradeLogic.Instrument);
            }

            Shell.LaunchModule("TradeAllocation.Preview.Display", param, LaunchState.PromptModal, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
        }

        private void allocationKeySelectorOrders_AllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
        {
            if (e.IsCreateItemSelected)
            {
                // Launch allocation key editor module
                Shell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display", null, LaunchState.Prompt, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
            }

            // The order panel sets the key directly on its logic and reports a rejected key as a
            // message.
            if (_tradeLogicOrders != null)
            {
                try
                {
                    _tradeLogicOrders.AllocationKey = allocationKeySelectorOrders.SelectedAllocationKey;
                }
                catch (System.ArgumentException ex)
                {
                    ShellShowMessage(ex.Message, MessageId.ErrorModuleLogic);
                }
            }
        }

        private void allocationKeySelectorOrders_AutoCheckChanged(object sender, EventArgs e)
        {
            if (_tradeLogicOrders != null)
            {
                // The auto-selection checkbox of the order panel maps straight to the order
                // logic's flag.
                _tradeLogicOrders.AutoAllocationKeySelectionEnabled = allocationKeySelectorOrders.AutoChecked;
            }
        }

        #endregion Widget Event Handlers
    }
}
