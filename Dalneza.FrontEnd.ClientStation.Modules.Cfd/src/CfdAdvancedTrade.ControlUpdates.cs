/*
 * Keeps the WinForms controls of the CFD advanced trade module in step with two trade logic
 * objects: _tradeLogic feeds the price buttons, join buttons, slippage and summary, and
 * _tradeLogicOrders feeds the order panel. Select methods push user choices into both objects
 * between BeginChanges and EndChanges. Property-change and trade-data events flow the other way,
 * into _moduleProperties and the controls. Update methods recompute texts, tooltips, visibility
 * and heights; UpdatePreferredSize adds up the visible panel heights into ModulePreferredSize.
 * _previousDefaultAmount, _allocationPreviewFlags and _currentNetOrders carry state between calls.
 */
using Dalneza.FrontEnd.ClientStation.Controls;
using static Dalneza.FrontEnd.ClientStation.Controls.MarketDepth;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules {
    public partial class CfdAdvancedTrade : ModulePlugIn {
        /// <summary>
        /// Keeps the trading panel, the module properties and the net orders subscription in step
        /// with the quick-trade logic.
        /// </summary>
        private void TradeLogic_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Property names that are not listed here are ignored. Instrument and Account share
            // one branch because either change alters the contract and account pair that
            // everything below depends on.
            switch (e.PropertyName) {
                case "Instrument":
                case "Account":
                    // Both the account and the instrument are reapplied whichever of the two
                    // changed, so the persisted account and the selector always show the current
                    // pair.
                    _moduleProperties.Account = _tradeLogic.Account;
                    instrumentSelector.SetSelectedInstrumentData(_tradeLogic.Instrument);
                    // Net orders are followed for the instrument and account both panels share.
                    _netOrdersAlerter.SetSingleSubscription(_tradeLogic.GetInstrumentContract(), _tradeLogic.Account);
                    // The information panel is reset before the optional panels, extra
                    // information, cost labels and tooltips are rebuilt for the new pair.
                    ResetInformationPanel();
                    UpdateOptionalPanels();
                    UpdateExtraInformation();
                    UpdateCostLabels();
                    UpdateButtonTooltips();
                    break;
                case "Amount":
                    _moduleProperties.Amount = _tradeLogic.Amount;
                    // The maximum is applied before the amount, so the amount is set against the
                    // bound that belongs to the current instrument.
                    amountAdv.Maximum = _tradeLogic.MaxAmount;
                    amountAdv.Amount = _tradeLogic.Amount;
                    UpdateButtonTooltips();
                    break;
                case "OrderDuration":
                    // Only the Duration part of the order duration is persisted; its expiry date
                    // is not stored here.
                    _moduleProperties.AdvancedTradeOrderDuration = _tradeLogic.OrderDuration.Duration;
                    break;
                case "AllocationKey":
                    allocationKeySelector.SelectedAllocationKey = _tradeLogic.AllocationKey;
                    // The position buildup checkbox can only be used while an allocation key is
                    // selected.
                    allocationKeySelector.CheckboxPositionBuildupEnabled = _tradeLogic.AllocationKey != null;
                    break;
                case "NetPosition":
                    // With no net position the box is left empty rather than showing zero.
                    textBoxNetPosition.Text = _tradeLogic.NetPosition == null ? string.Empty : Formatting.FormatAmount(_tradeLogic.NetPosition.Overall);
                    amountAdv.NetPositionAmount = _tradeLogic.NetPosition?.Overall ?? double.NaN;
                    // NaN stands for "unknown", and it spreads through the sum: ToCover 200 with
                    // an overall position of 500 gives 700, but a missing net orders value gives
                    // NaN + 500 = NaN.
                    amountAdv.ToCoverAmount = (_currentNetOrders?.ToCover ?? double.NaN) + (_tradeLogic.NetPosition?.Overall ?? double.NaN);
                    break;
                case "UseMaxSlippage":
                case "MaxSlippageFormat":
                case "MaxSlippageValue":
                    // A change to any one of the three slippage properties rewrites all three
                    // settings and the control, because format and value are always set together.
                    _moduleProperties.UseMaxSlippage = _tradeLogic.UseMaxSlippage;
                    _moduleProperties.MaxSlippageFormat = _tradeLogic.MaxSlippageFormat;
                    _moduleProperties.MaxSlippageValue = _tradeLogic.MaxSlippageValue;
                    maxSlippage.UseMaxSlippage = _tradeLogic.UseMaxSlippage;
                    maxSlippage.SetFormatAndValue(_tradeLogic.MaxSlippageFormat, _tradeLogic.MaxSlippageValue);
                    break;
            }
        }

        /// <summary>
        /// Null notifications are dropped, so they never clear the allocation key that is currently
        /// selected.
        /// </summary>
        private void HandleAllocationKeyNotification(AllocationKeyInfo allocationKey) {
            if (allocationKey == null) { return; }
            SelectAllocationKey(allocationKey);
        }

        /// <summary>
        /// Returns true only when the instrument was applied without an ArgumentException. Passing
        /// updateAmounts as false keeps the current amounts instead of the default-amount logic in
        /// UpdateAmounts.
        /// </summary>
        private bool SelectInstrument(InstrumentData instrument, bool updateAmounts = true) {
            bool result = false;
            try {
                // Both logic objects are opened for changes together, and the finally block closes
                // both even when a setter throws.
                _tradeLogic.BeginChanges();
                _tradeLogicOrders.BeginChanges();
                if (instrument != null) {
                    if (!_tradeLogic.IsSupportedInstrumentType(instrument.Type)) {
                        // For an unsupported type, the instrument service is asked for a matching
                        // instrument of a supported type, searching globally.
                        instrument = Shell.Instruments.GetInstrument(instrument, _tradeLogic.SupportedInstrumentTypes, InstrumentOptions.SearchGlobal);
                    }
                    // An invalid or untradable instrument becomes null, so both logic objects are
                    // cleared instead of being given it.
                    instrument = instrument.IsValid && instrument.IsTradable ? instrument : null;
                }
                // The chained assignment gives both logic objects the same instrument; the orders
                // logic is set first.
                _tradeLogic.Instrument = _tradeLogicOrders.Instrument = instrument;
                if (updateAmounts) { UpdateAmounts(); }
                result = true;
            }
            catch (ArgumentException e) {
                // On rejection, the selector and the orders logic go back to the instrument
                // _tradeLogic still holds, so all three agree again. 304 is the same code
                // ShowUserMessage uses for errors.
                instrumentSelector.SetSelectedInstrumentData(_tradeLogic.Instrument);
                _tradeLogicOrders.Instrument = _tradeLogic.Instrument;
                ShellShowMessage(e.Message, 304);
            }
            finally {
                _tradeLogic.EndChanges();
                _tradeLogicOrders.EndChanges();
            }
            return result;
        }

        private void SelectAccount(Account account) {
            // Nothing happens before both logic objects exist, or for a null or None account.
            if (_tradeLogic == null || _tradeLogicOrders == null || account == null || account == Account.None) { return; }

            // An account the selector will not accept becomes null, so both logic objects and both
            // allocation key selectors are cleared instead of keeping the previous account.
            if (!clientAccountSelector.AccountSelector.WillAcceptAccount(account.AccountId)) {
                account = null;
            }

            try {
                _tradeLogic.BeginChanges();
                _tradeLogicOrders.BeginChanges();
                allocationKeySelector.Account = account;
                allocationKeySelectorOrders.Account = account;
                _tradeLogic.Account = account != null ? account.AccountId : null;
                _tradeLogicOrders.Account = account != null ? account.AccountId : null;
                // Every non-group account in the selector list is allocated, and the same list
                // instance is handed to both logic objects.
                var result = clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList();
                _tradeLogic.AllocatedAccounts = result;
                _tradeLogicOrders.AllocatedAccounts = result;
            }
            catch (ArgumentException e) {
                ShellShowMessage(e.Message, 304);
            }
            finally {
                _tradeLogic.EndChanges();
                _tradeLogicOrders.EndChanges();
            }
            // This runs outside the try, so the flag is cleared and the panel state refreshed even
            // after an ArgumentException was reported.
            _updateingPanelUIState = false;
            UpdatePanelUIState();
        }

        /// <summary>
        /// Only the quick-trade logic takes the key; the orders logic is not touched here.
        /// </summary>
        private void SelectAllocationKey(AllocationKeyInfo allocationKey) {
            if (_tradeLogic == null) { return; }
            try {
                _tradeLogic.AllocationKey = allocationKey;
            }
            catch (ArgumentException e) {
                ShellShowMessage(e.Message, 304);
            }
        }

        /// <summary>
        /// An amount is overwritten only when the instrument's default differs from the last
        /// default seen, or when the amount is zero. Example: last default 10000, new default 10000
        /// and a user amount of 25000 means the amount is kept; a new default of 5000 resets both
        /// amounts to 5000.
        /// </summary>
        private void UpdateAmounts() {
            if (_tradeLogic != null && _tradeLogic.Instrument != null) {
                double defaultAmount = Shell.Instruments.GetDefaultAmount(_tradeLogic.Instrument);

                bool defaultChanged = _previousDefaultAmount != defaultAmount;

                if (defaultChanged || _tradeLogic.Amount == 0) {
                    _tradeLogic.Amount = defaultAmount;
                }

                if (_tradeLogicOrders != null) {
                    if (defaultChanged || _tradeLogicOrders.Amount == 0) {
                        _tradeLogicOrders.Amount = defaultAmount;
                    }
                }

                // The default is stored even when no amount was overwritten, so the next
                // comparison is made against this instrument's default.
                _previousDefaultAmount = defaultAmount;
            }
        }

        private void ShowUserMessage(MessageEventArgs e) {
            // Message types not listed below keep -1, which is passed on unchanged.
            int notificationCode = -1;
            switch (e.MessageType) {
                case MessageType.Info:
                    notificationCode = 306;
                    break;
                case MessageType.Warning:
                    notificationCode = 305;
                    break;
                case MessageType.Error:
                    notificationCode = 304;
                    break;
            }
            ShellShowMessage(e.Text, notificationCode);
        }

        /// <summary>
        /// Amounts are copied only when the logic reports them valid, so an invalid amount in the
        /// logic does not replace what the control shows.
        /// </summary>
        private void UpdateControlsFromTradeLogic() {
            if (_tradeLogic.IsAmountValid) {
                amountAdv.Amount = _tradeLogic.Amount;
            }
            if (_tradeLogicOrders.IsAmountValid) {
                amountOrder.Amount = _tradeLogicOrders.Amount;
            }
            priceUpDownOrderPrice.Price = _tradeLogicOrders.OrderPrice;
            priceUpDownOrderPriceDistance.Price = _tradeLogicOrders.TrailingStopPriceDistance;
            priceUpDownTrailingStep.Price = _tradeLogicOrders.TrailingStopPriceChangeThreshold;
            if (_tradeLogicOrders.Instrument != null) {
                // The four price up-downs are set up for the instrument only when the orders logic
                // has one.
                UIHelper.SetupPriceUpDownData(priceUpDownOrderPrice, _tradeLogicOrders.Instrument);
                UIHelper.SetupPriceUpDownData(priceUpDownOrderPriceDistance, _tradeLogicOrders.Instrument);
                UIHelper.SetupPriceUpDownData(priceUpDownTrailingStep, _tradeLogicOrders.Instrument);
                UIHelper.SetupPriceUpDownData(priceUpDownStopLimit, _tradeLogicOrders.Instrument);
            }
            // The maximum is only ever raised, and it is raised before the price is set, so a
            // stop-limit level above the current maximum can still be shown.
            if (priceUpDownStopLimit.Maximum < _tradeLogicOrders.PriceLevel2) {
                priceUpDownStopLimit.Maximum = _tradeLogicOrders.PriceLevel2;
            }
            // The price is assigned only when it differs from the control's value.
            if (priceUpDownStopLimit.Price != _tradeLogicOrders.PriceLevel2) {
                priceUpDownStopLimit.Price = _tradeLogicOrders.PriceLevel2;
            }
            buySellSelector.BuySell = _tradeLogicOrders.BuySell;
            if (_tradeLogicOrders.Instrument != null) {
                // Instrument type, supported types and the selected order type are set in that
                // order inside one update bracket, so the selection is applied against the list
                // that fits the instrument.
                orderTypeSelector.BeginUpdate();
                orderTypeSelector.InstrumentType = _tradeLogicOrders.Instrument.Type;
                orderTypeSelector.SupportedOrderTypes = _tradeLogicOrders.SupportedOrderTypes;
                orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;
                orderTypeSelector.EndUpdate();
            }
            TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);
            // Runs after the order type is copied, because the price field visibility depends on
            // it.
            UpdateOrderPriceControls();

            maxSlippage.UseMaxSlippage = _tradeLogic.UseMaxSlippage;
            maxSlippage.SetFormatAndValue(_tradeLogic.MaxSlippageFormat, _tradeLogic.MaxSlippageValue);
        }

        private void UpdateAllocationPreviewMenu() {
            // A buy preview is possible when either a quick buy or a Join Bid is possible; the
            // sell side uses a quick sell or a Join Offer.
            bool hasBuyPreview = _tradeLogic.CanQuickTrade(BuySellType.BuyTrade) || _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.JoinBid);
            bool hasSellPreview = _tradeLogic.CanQuickTrade(BuySellType.SellTrade) || _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.JoinOffer);

            // The two booleans are packed as bit 1 for buy and bit 2 for sell, e.g. sell only
            // gives 2 and both give 3. The preview menu is rebuilt only when this value changes,
            // so repeated calls in the same state do not clear and re-add the items.
            byte flags = (byte)((hasBuyPreview ? 1 : 0) | (hasSellPreview ? 2 : 0));
            if (this._allocationPreviewFlags != flags) {
                allocationKeySelector.SetPreviewButtonEnableState(hasBuyPreview || hasSellPreview);
                allocationKeySelector.ClearPreviewItems();
                this._allocationPreviewFlags = flags;
                if (hasBuyPreview) {
                    // The item ids 1 and 2 match the buy and sell flag bits.
                    allocationKeySelector.AddPreviewItem(1, ClientStation.Strings.AllocationKeySelectorPreviewItemBuy);
                }
                if (hasSellPreview) {
                    allocationKeySelector.AddPreviewItem(2, ClientStation.Strings.AllocationKeySelectorPreviewItemSell);
                }
            }
            // The orders selector's preview button follows CanPlaceOrder on every call and is not
            // cached.
            allocationKeySelectorOrders.SetPreviewButtonEnableState(_tradeLogicOrders.CanPlaceOrder);
        }

        /// <summary>
        /// The bid button drives sell trades and the ask button drives buy trades; each one gets
        /// the max-slippage price for its own side as its order price. Without a trade logic both
        /// buttons are reset.
        /// </summary>
        private void UpdatePriceButtonText() {
            if (_tradeLogic != null) {
                UIHelper.UpdatePriceControlTexts(priceBid, usePriceButton: true, buySell: BuySellType.SellTrade,
                canTrade: _tradeLogic.CanQuickTrade(BuySellType.SellTrade), useDirectTrade: _tradeLogic.SupportsDirectTrade(BuySellType.SellTrade),
                    useLimitOrder: _tradeLogic.UseMaxSlippage, orderPrice: _tradeLogic.MaxSlippageAdvancedTradeSellPrice, instrument: _tradeLogic.Instrument,
                        hasOrderPrice: _tradeLogic.GetHasAdvancedOrderPrice(_tradeLogic.CurrentQuickTrade(BuySellType.SellTrade)),
                        canChangeEnable: _tradeLogic.CanEnableQuickTrade || _tradeLogic.CanCancelEnableQuickTrade,
                        enableMaxSlippage: _tradeLogic.EnableMaxSlippage, isDmaPrice: _tradeLogic.IsDmaPrice);
                UIHelper.UpdatePriceControlTexts(priceAsk, usePriceButton: true, buySell: BuySellType.BuyTrade,
                    canTrade: _tradeLogic.CanQuickTrade(BuySellType.BuyTrade), useDirectTrade: _tradeLogic.SupportsDirectTrade(BuySellType.BuyTrade),
                    useLimitOrder: _tradeLogic.UseMaxSlippage, orderPrice: _tradeLogic.MaxSlippageAdvancedTradeBuyPrice, instrument: _tradeLogic.Instrument,
                        hasOrderPrice: _tradeLogic.GetHasAdvancedOrderPrice(_tradeLogic.CurrentQuickTrade(BuySellType.BuyTrade)),
                        canChangeEnable: _tradeLogic.CanEnableQuickTrade || _tradeLogic.CanCancelEnableQuickTrade,
                        enableMaxSlippage: _tradeLogic.EnableMaxSlippage, isDmaPrice: _tradeLogic.IsDmaPrice);
            }
            else {
                UIHelper.ResetPriceControlTexts(priceBid);
                UIHelper.ResetPriceControlTexts(priceAsk);
            }
        }

        private void UpdateButtonTooltips() {
            if (_tradeLogic != null && _tradeLogic.IsTradeDataValid) {
                // Order parameters go into the tooltip only when a direct trade is not possible
                // for that side. The estimated price is passed only when UseEstimatedCfdPrice is
                // set, and NaN otherwise.
                string toolInfoBuy = UIHelper.QuickTradeButtonToolTip(BuySellType.BuyTrade, _tradeLogic.CanQuickTrade(BuySellType.BuyTrade), _tradeLogic.Instrument,
                    _tradeLogic.CanDirectTrade(BuySellType.BuyTrade) ? null : _tradeLogic.GetAdvancedOrderTradeOrderParameters(_tradeLogic.CurrentQuickTrade(BuySellType.BuyTrade)),
                    canLaunchTradeTicket: false, supportsRequestQuote: false, _tradeLogic.UseEstimatedCfdPrice ? _tradeLogic.MaxSlippageAdvancedTradeBuyPrice : double.NaN, isDmaPrice: _tradeLogic.IsDmaPrice);
                string toolInfoSell = UIHelper.QuickTradeButtonToolTip(BuySellType.SellTrade, _tradeLogic.CanQuickTrade(BuySellType.SellTrade), _tradeLogic.Instrument,
                        _tradeLogic.CanDirectTrade(BuySellType.SellTrade) ? null : _tradeLogic.GetAdvancedOrderTradeOrderParameters(_tradeLogic.CurrentQuickTrade(BuySellType.SellTrade)), 
                        canLaunchTradeTicket: false, supportsRequestQuote: false, _tradeLogic.UseEstimatedCfdPrice ? _tradeLogic.MaxSlippageAdvancedTradeSellPrice : double.NaN, isDmaPrice: _tradeLogic.IsDmaPrice);
                // When the source attribution text is non-empty, it is appended to both the buy
                // and the sell tooltip.
                string sourceAttribDescr = UIHelper.GetSourceAttributionDescriptionTooltip(_tradeLogic.DisplayExchangeId, true);
                if (!string.IsNullOrEmpty(sourceAttribDescr)) {
                    toolInfoSell += sourceAttribDescr;
                }
                if (!string.IsNullOrEmpty(sourceAttribDescr)) {
                    toolInfoBuy += sourceAttribDescr;
                }
                priceAsk.PriceButtonTooltip = toolInfoBuy;
                priceBid.PriceButtonTooltip = toolInfoSell;

                // The Join Bid and Join Offer tooltips show the duration and expiry date taken
                // from the advanced order parameters for each side.
                OrderParameters advBuyOrderParameters = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.JoinBid);
                ModuleSetToolTip(buttonJoinBid, string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                    ClientStation.Strings.TooltipJoinBidButtonDuration1, StringHelper.GetString(advBuyOrderParameters.OrderDuration.Duration, advBuyOrderParameters.OrderDuration.ExpiryDate, true)));

                OrderParameters advSellOrderParameters = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.JoinOffer);
                ModuleSetToolTip(buttonJoinOffer, string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    ClientStation.Strings.TooltipJoinOfferButtonDuration1, StringHelper.GetString(advSellOrderParameters.OrderDuration.Duration, advSellOrderParameters.OrderDuration.ExpiryDate, true)));
            }
            else {
                // Without valid trade data all four tooltips are emptied.
                priceAsk.PriceButtonTooltip = "";
                priceBid.PriceButtonTooltip = "";
                ModuleSetToolTip(buttonJoinBid, "");
                ModuleSetToolTip(buttonJoinOffer, "");
            }

            // The position buildup tooltips are set in both branches.
            allocationKeySelector.CheckboxPositionBuildupTooltip = Strings.PositionBuildupTooltip;
            allocationKeySelectorOrders.CheckboxPositionBuildupTooltip = Strings.PositionBuildupOrderTooltip;
        }

        private void UpdateCursor() {
            // Order of priority: a pending trade in either logic shows the wait cursor, then a
            // pending quote in the quick-trade logic shows the app-starting cursor. Otherwise the
            // cursor is reset only if it is one of those two, so any other cursor is left alone.
            if (_tradeLogic.IsTradePending || _tradeLogicOrders.IsTradePending) {
                this.Cursor = Cursors.WaitCursor;
            }
            else if (_tradeLogic.IsQuotePending) {
                this.Cursor = Cursors.AppStarting;
            }
            else {
                if (this.Cursor == Cursors.WaitCursor || this.Cursor == Cursors.AppStarting) {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        private void UpdateExtraInformation() {
            panelAccountInstrument.Text = _tradeLogic.Instrument != null ? _tradeLogic.Instrument.Description : "";
            string symbol = _tradeLogic.Instrument != null ? _tradeLogic.Instrument.Symbol : "";
            // The DMA suffix is added when the price is a DMA price or the selected account is a
            // DMA account. A symbol such as "XYZ" gives "XYZ - " followed by the display name and
            // the suffix; with no instrument only the display name and suffix are shown.
            string dmaText = _tradeLogic.IsDmaPrice | clientAccountSelector.SelectedAccount.IsDmaAccount ? " " + ClientStation.Strings.DirectMarketAccessMode : "";
            if (symbol.Length > 0) {
                ShellSetCaption(symbol + " - " + ModuleItem.DisplayName + dmaText);
            }
            else {
                ShellSetCaption(ModuleItem.DisplayName + dmaText);
            }
            // The unit text is built from the label's current text.
            labelSpotAmount.Text = _tradeLogic.Instrument != null ? UIHelper.GetUnitText(_tradeLogic.Instrument, labelSpotAmount.Text, LabelFormat.Normal) : "";
        }

        /// <summary>
        /// With no instrument nothing changes: the panels keep their last layout, and the module
        /// properties keep the last instrument.
        /// </summary>
        private void UpdateOptionalPanels() {
            InstrumentData instrument = _tradeLogic.Instrument;

            if (instrument != null) {
                _moduleProperties.Instrument = instrument;

                // Market depth is shown only for CFD instruments.
                bool showMarketDepth = instrument.Type == InstrumentTypes.Cfd;
                ShowPanel(panelMarketDepth, showMarketDepth);

                // Commodities show the commodity panel and force the information panel visible.
                // Other types hide the commodity panel but leave the information panel as it is.
                if (instrument.Type == InstrumentTypes.Commodity) {
                    panelCfdCommodity.Visible = true;
                    ShowPanel(panelInformation, true);
                }
                else {
                    panelCfdCommodity.Visible = false;
                }

                UpdatePreferredSize();
            }
        }

        private void UpdatePreferredSize() {
            // The whole calculation is skipped while the frame is frozen.
            if (_freezeUIFrame) { return; }

            // The trading and orders panel heights are recomputed first, because the sums below
            // read them.
            UpdatePanelTrading();
            UpdatePanelOrders();

            // Example: account panel 30, information panel 100 and orders panel 200, with market
            // depth and trading hidden, gives a minimum height of 330.
            int minHeight = panelAccountInstrument.Height;

            if (_moduleProperties.PanelInformationVisible) {
                minHeight += panelInformation.Height;
            }

            if (_moduleProperties.PanelMarketDepthVisible) {
                minHeight += panelMarketDepth.Height;
            }

            if (_moduleProperties.PanelOrdersVisible) {
                minHeight += panelOrders.Height;
            }

            if (_moduleProperties.PanelTradingVisible) {
                minHeight += panelTrading.Height;
            }

            int minWidth = GetPanelMinWidth();
            ModulePreferredSize = new ModuleSize(minWidth, minHeight);
        }

        /// <summary>
        /// Heights are built bottom-up: price buttons, slippage and join buttons make up the
        /// price-and-buttons block. That block plus the amount panel makes up the controls height,
        /// and the summary, related orders and allocation key panels are added on top for the whole
        /// trading panel.
        /// </summary>
        private void UpdatePanelTrading() {
            panelMaxSlippage.Enabled = _tradeLogic.EnableMaxSlippage;

            int iControlHeight = panelPriceButtons.Height;

            // The slippage panel is fitted to the control's bottom edge plus 6 pixels, e.g. top 4
            // and height 40 give 50.
            panelMaxSlippage.Height = maxSlippage.Top + maxSlippage.Height + 6;
            iControlHeight = iControlHeight + panelMaxSlippage.Height;
            iControlHeight = iControlHeight + panelJoinButtons.Height;

            panelPriceAndButtons.Height = iControlHeight;
            panelPriceAndButtonsOuter.Height = iControlHeight;

            int height = panelAmount.Height + panelPriceAndButtons.Height;
            int panelHeight = height;

            panelHeight = panelHeight + panelTradeSummary.Height;

            if (_moduleProperties.PanelAddRelatedOrdersVisible) {
                panelHeight = panelHeight + panelAddRelatedOrders.Height;
            }

            // The allocation key height goes into both the inner controls height and the outer
            // panel height; the summary and related orders panels count only for the outer one.
            if (AllocationPanelVisible) {
                panelHeight = panelHeight + panelAllocationKey.Height;
                height = height + panelAllocationKey.Height;
            }
            panelAdvTradeControls.Height = height;
            panelTrading.Height = panelHeight;
        }

        private void UpdatePanelOrders() {
            // A collapsed orders panel keeps its height untouched.
            if (!panelOrders.Collapsed) {
                panelOrderAllocationKey.Visible = AllocationPanelVisible;

                // The panel's own MinimumHeight is counted as one of the parts.
                int height = panelOrderControls.Height + panelOrders.MinimumHeight + panelOrderSummary.Height + panelOrderButton.Height;

                if (AllocationPanelVisible) {
                    height += panelOrderAllocationKey.Height;
                }
                panelOrders.Height = height;
            }
        }

        private void UpdateOrderPriceControls() {
            bool trailingStopOrder = TradeHelper.IsTrailingStopOrder(_tradeLogicOrders.OrderType);
            bool stopLimitOrder = _tradeLogicOrders.OrderType == OrderType.StopLimitOrder;
            bool stopLimitOrderSupported = _tradeLogicOrders.IsSupportedOrderType(OrderType.StopLimitOrder);

            priceUpDownOrderPriceDistance.Enabled = trailingStopOrder;
            priceUpDownTrailingStep.Enabled = trailingStopOrder;
            priceUpDownOrderPrice.Enabled = _tradeLogicOrders.OrderType != OrderType.MarketOrder;

            // update order price or distance
            bool showOrderPriceTextBox = trailingStopOrder && _tradeLogicOrders.TrailingStopMode == TrailingStopMode.DistanceOnly;
            // A DistanceOnly trailing stop swaps the order price up-down for a text box, and a
            // PriceOnly one swaps the distance up-down. Any other order type shows both up-downs.
            textBoxOrderPrice.Visible = showOrderPriceTextBox;
            priceUpDownOrderPrice.Visible = !showOrderPriceTextBox;
            showOrderPriceTextBox = trailingStopOrder && _tradeLogicOrders.TrailingStopMode == TrailingStopMode.PriceOnly;
            textBoxOrderPriceDistance.Visible = showOrderPriceTextBox;
            priceUpDownOrderPriceDistance.Visible = !showOrderPriceTextBox;
            labelOrderPriceDistance.Visible = true;

            textBoxStopLimit.Visible = false;        // always hidden in this module

            // Only when stop-limit is both supported and selected is the distance row hidden
            // completely and the stop-limit row shown in its place.
            if (stopLimitOrderSupported && stopLimitOrder) {
                textBoxOrderPriceDistance.Visible = false;
                priceUpDownOrderPriceDistance.Visible = false;
                labelOrderPriceDistance.Visible = false;
                priceUpDownStopLimit.Visible = true;
                labelStopLimit.Visible = true;
            }
            else {
                priceUpDownStopLimit.Visible = false;
                labelStopLimit.Visible = false;
            }

            // The link indicator is locked when there is no trailing stop mode, and it is enabled
            // only for trailing stop orders.
            linkIndicatorOrderPrices.State = _tradeLogicOrders.TrailingStopMode != TrailingStopMode.None ? LinkIndicatorState.Normal : LinkIndicatorState.Locked;
            linkIndicatorOrderPrices.Enabled = trailingStopOrder;
        }

        private void UpdateAddRelatedOrder() {               
            // The default comes from the instrument's price distance data, and only while the user
            // has not chosen a value.
            if (_moduleProperties.Instrument != null && !_moduleProperties.ShowAddRelatedOrdersSetByUser) {
                // not set by user -> take the default from the price distance settings
                PriceDistanceData pdds = Shell.Instruments.GetPriceDistanceData(_moduleProperties.Instrument);
                _moduleProperties.ShowAddRelatedOrders = pdds.PrefillRelatedOrdersForTrades;
            }

            bool enabled = EnableAddRelatedOrders;
            // The handler is detached while Checked is set, so
            // checkBoxAddRelatedOrders_CheckedChanged does not run for this programmatic change.
            checkBoxAddRelatedOrders.CheckedChanged -= checkBoxAddRelatedOrders_CheckedChanged;
            checkBoxAddRelatedOrders.Checked = enabled && _moduleProperties.ShowAddRelatedOrders;
            checkBoxAddRelatedOrders.CheckedChanged += checkBoxAddRelatedOrders_CheckedChanged;
            // A disabled checkbox is always left unchecked.
            checkBoxAddRelatedOrders.Enabled = enabled;
        }

        private void UpdateMarketDepthColumns(bool onlySizeCol) {
            // Size-only mode shows the subscription-required link and only the size column; full
            // mode hides the link and shows price, size and time.
            if (onlySizeCol) {
                marketDepth.ShowSubscriptionRequiredLink = true;
                marketDepth.Columns = OrderColumns.Size;
            }
            else {
                marketDepth.ShowSubscriptionRequiredLink = false;
                marketDepth.Columns = (OrderColumns.Price | OrderColumns.Size | OrderColumns.Time);
            }
        }

        /// <summary>
        /// Runs on each trade data update. It refreshes prices, the slippage display, button texts,
        /// tooltips, the summary, the related-orders checkbox, the caption and the layout, in that
        /// order.
        /// </summary>
        private void TradeLogic_TradeDataUpdated(object sender, EventArgs e) {
            // The format flags are worked out once and used for both sides.
            var currency = PriceAid.GetFormatFlagsFromInstrumentData(_tradeLogic.Instrument);
            UIHelper.UpdatePriceControlData(priceBid, MarketSide.Bid, TradeLogicPriceSideExtensions.GetDealerBid(_tradeLogic), _tradeLogic.BidPriceMovement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument,
                        currency, TradingState.None, 0, _tradeLogic.Instrument != null);
            UIHelper.UpdatePriceControlData(priceAsk, MarketSide.Ask, TradeLogicPriceSideExtensions.GetDealerAsk(_tradeLogic), _tradeLogic.AskPriceMovement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument,
                        currency, TradingState.None, 0, _tradeLogic.Instrument != null);
            // The slippage display uses the dealer bid price. Its flag is true only when both
            // market and immediate-or-cancel orders are supported.
            maxSlippage.SetDisplayValues(_tradeLogic.Instrument, _tradeLogic.DealerBidPrice,
                _tradeLogic.IsSupportedOrderType(OrderType.MarketOrder) && _tradeLogic.IsSupportedOrderType(OrderType.ImmediateOrCancelOrder));

            UpdatePriceButtonText();
            UpdateButtonTooltips();

            UpdateSummaryPanelControls();

            UpdateAddRelatedOrder();
            UpdateExtraInformation();
            UpdatePreferredSize();
        }

        private void UpdateSummaryPanelControls() {
            // Everything is blanked when there is no instrument or neither side has valid trade
            // data; one valid side is enough to fill the summary.
            if (_tradeLogic.Instrument == null || (!_tradeLogic.GetTradeDataValid(MarketSide.Bid) && !_tradeLogic.GetTradeDataValid(MarketSide.Ask))) {
                UIHelper.SetExchangeLocalDateTimeTextAndTooltip(textBoxValueDate, DateTime.MinValue, DateTimeFormatType.DateAndTimeNotExpiry, ModuleToolTip);
                textBoxCostBid.Text = "";
                textBoxCostOffer.Text = "";
                textBoxNominalValueSell.Text = "";
                textBoxNominalValueBuy.Text = "";
                textBoxInterestRecieved.Text = "";
                textBoxPaidPerDay.Text = "";
                textBoxMargin.Text = "";
                UIHelper.SetExchangeLocalDateTimeTextAndTooltip(textBoxExpirydate, DateTime.MinValue, DateTimeFormatType.Date, ModuleToolTip);
                textBoxBorrowingSell.Text = "";
                panelTradeSummary.Text = "";
            }
            else {
                // Sell figures take their validity from the bid price type, and buy figures from
                // the ask price type.
                PriceValidity bidPriceValidity = PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerBidPriceType);
                PriceValidity askPriceValidity = PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerAskPriceType);

                TradeLogicHelper.PopulateEstimatedCost(textBoxCostBid, null, _tradeLogic, _tradeLogic.CostSell, _tradeLogic.DealerBidPriceType);
                TradeLogicHelper.PopulateEstimatedCost(textBoxCostOffer, null, _tradeLogic, _tradeLogic.CostBuy, _tradeLogic.DealerAskPriceType);

                TradeLogicHelper.PopulateNominalValue(textBoxNominalValueSell, null, _tradeLogic, _tradeLogic.NominalValueSell, _tradeLogic.DealerBidPriceType);
                TradeLogicHelper.PopulateNominalValue(textBoxNominalValueBuy, null, _tradeLogic, _tradeLogic.NominalValueBuy, _tradeLogic.DealerAskPriceType);

                TradeLogicHelper.PopulateEstimatedInterestSell(textBoxInterestRecieved, labelInterestRecieved, _tradeLogic);
                TradeLogicHelper.PopulateEstimatedInterestBuy(textBoxPaidPerDay, labelInterestRecieved, _tradeLogic);
                TradeLogicHelper.PopulateBorrowingCostSell(textBoxBorrowingSell, labelBorrowingCostTrade, _tradeLogic, clientAccountSelector.SelectedAccount);

                UIHelper.SetExchangeLocalDateTimeTextAndTooltip(textBoxValueDate, _tradeLogic.ValueDate, DateTimeFormatType.DateAndTimeNotExpiry, ModuleToolTip);
                UIHelper.SetExchangeLocalDateTimeTextAndTooltip(textBoxExpirydate, _tradeLogic.Instrument.ExpiryDate, DateTimeFormatType.Date, ModuleToolTip);

                string marginText = TradeLogicHelper.PopulateMargin(textBoxMargin, null, _tradeLogic, _tradeLogic.MaintenanceMargin);

                string costSell = Formatting.FormatCurrency(_tradeLogic.CostSell, "", bidPriceValidity);
                string nominalValueSell = Formatting.FormatCurrency(_tradeLogic.NominalValueSell, "", bidPriceValidity);
                string costBuy = Formatting.FormatCurrency(_tradeLogic.CostBuy, "", askPriceValidity);
                string nominalValueBuy = Formatting.FormatCurrency(_tradeLogic.NominalValueBuy, "", askPriceValidity);                
                // The summary gets six values in order: nominal sell, nominal buy, cost sell, cost
                // buy, margin text and the instrument currency.
                panelTradeSummary.Text = string.Format(Strings.CfdAdvTradeSummary6, nominalValueSell, nominalValueBuy, costSell, costBuy, marginText, _tradeLogic.Instrument.Currency);
            }

        }
    }
}
