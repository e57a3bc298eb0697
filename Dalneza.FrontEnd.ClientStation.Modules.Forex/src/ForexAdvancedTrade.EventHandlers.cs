/*
 * Event handlers for a partial forex trade module that keeps two trade-logic objects in step with
 * the window: _tradeLogic drives the quote and quick-trade side, and _tradeLogicOrders drives the
 * order side. Control events such as value date, account, allocation key, instrument and
 * price-link clicks are pushed into these objects or into Shell launches. Their feed, state and
 * property-change events flow back as text, enabled flags and _moduleProperties values. Handlers
 * that read Instrument return early while it is null, because a selection may not yet have
 * happened. Market depth is fed from one of two handlers, depending on IsMarketDepthSupported.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Properties;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

#endregion

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class ForexAdvancedTrade : ModulePlugIn
    {
        #region Event Handling

        #region BasicDataControls

        /// <summary>
        /// Rebuilds the instrument when the value date changes. The same Uic is kept, and only the
        /// instrument type is switched between spot and forward.
        /// </summary>
        private void ValueDate_SelectedDateChanged(object sender, EventArgs e)
        {
            // With no instrument selected there is no Uic to look up, so the date change is
            // ignored.
            if (_tradeLogic.Instrument == null)
                return;

            InstrumentTypes instrumentType;
            // Forward is chosen only when both conditions hold. A date of Today, or an instrument
            // not tradable as Forward, falls back to FxSpot even if a later date was picked.
            if (valueDateSelectorSimple.ForwardDateType != ForwardDateType.Today && _tradeLogic.Instrument.IsTradableAs(InstrumentTypes.Forward))
                instrumentType = InstrumentTypes.Forward;
            else
                instrumentType = InstrumentTypes.FxSpot;

            // The instrument is fetched again by Uic and type rather than reused, because the spot
            // and forward forms are separate entries in Shell.Instruments.
            var instrumentData = Shell.Instruments.GetInstrument(_tradeLogic.Instrument.Uic, instrumentType);
            // The selected forward date is passed on so the new instrument is set up for that
            // date. The true argument is forwarded to SelectInstrument unchanged.
            SelectInstrument(instrumentData, true, valueDateSelectorSimple.ForwardDate);
        }

        #endregion

        #region Trade Logic

        private void TradeLogic_UserMessage(object sender, MessageEventArgs e)
        {
            ShowUserMessage(e);
        }

        private void TradeLogic_UserMessageClear(object sender, EventArgs e)
        {
            ShellHideMessage();
        }

        /// <summary>
        /// The quote-side and order-side approval events share one dialog path, so both trade-logic
        /// objects show the same approval UI.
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
        /// Pre-trade disclaimers are shown through Shell rather than this module, unlike the
        /// approval dialog, which is parented to this.
        /// </summary>
        private void ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            TradeUIHelper.ShowPreTradeDisclaimers(Shell, e);
        }

        /// <summary>
        /// Switches between the forward info panel and the related-orders panel. It also relabels
        /// the date caption so forwards show a spot date and spot deals show a value date.
        /// </summary>
        private void UpdateForwardInfoVisibility()
        {
            var tradeLogicsAreReady = (_tradeLogic != null &&
                                       _tradeLogic.Instrument != null);
            // When no trade logic or instrument exists, isForwards is false, so the spot layout is
            // the default.
            var isForwards = (tradeLogicsAreReady && _tradeLogic.Instrument.Type == InstrumentTypes.Forward);

            ShowPanel(panelForwardInfo, isForwards);
            // The two panels are always shown as opposites: forward info for forwards,
            // add-related-orders otherwise.
            ShowPanel(panelAddRelatedOrders, !isForwards);

            string spotValueDateText = isForwards ? ClientStation.Strings.LabelSpotDate : ClientStation.Strings.LabelValueDate;
            
            labelSpotValueDate.Text = spotValueDateText;
        }

        /// <summary>
        /// Clears the three daily statistics boxes that TradeLogic_TradeFeedUpdate fills. Otherwise
        /// values from a previous instrument would stay on screen.
        /// </summary>
        private void ResetInformationPanel()
        {
            textBoxDayHighBid.Text = "";
            textBoxDayLowAsk.Text = "";
            textBoxPercentChange.Text = "";
        }

        /// <summary>
        /// Each cost label is enabled only when its own trade logic has a valid instrument and a
        /// non-empty account, and the trading-conditions report module can be resolved. Failing any
        /// one of these disables it.
        /// </summary>
        private void UpdateCostLabels()
        {
            labelSpotCost.Enabled =
                (_tradeLogic != null &&
                 _tradeLogic.Instrument != null &&
                 _tradeLogic.Instrument.IsValid &&
                 !string.IsNullOrEmpty(_tradeLogic.Account) &&
                 Shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true, null, true) != null);

            // The order-side label repeats the same checks against _tradeLogicOrders, so the two
            // labels can differ. For example, an account may be set on one side and not the other.
            labelOrderCost.Enabled =
                (_tradeLogicOrders != null &&
                 _tradeLogicOrders.Instrument != null &&
                 _tradeLogicOrders.Instrument.IsValid &&
                 !string.IsNullOrEmpty(_tradeLogicOrders.Account) &&
                 Shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true, null, true) != null);
        }

        /// <summary>
        /// Updates day high, day low and percent change from the quote-side feed. Only fields
        /// present in this update are touched; the others keep their last text.
        /// </summary>
        private void TradeLogic_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
        {
            if (_tradeLogic.Instrument == null)
            {
                return;
            }

            // UpdatedFields carries only changed fields, so a single update may set any subset of
            // the three boxes.
            foreach (FeedData fieldUpdate in e.UpdatedFields)
            {
                switch ((TradeFeedField)fieldUpdate.Field)
                {
                    case TradeFeedField.DayHigh:
                        // A day high is shown only if valid, finite and strictly positive. A value
                        // of 0.0, NaN or infinity blanks the box instead of showing a meaningless
                        // price.
                        if (fieldUpdate.IsValid && !double.IsNaN(fieldUpdate.Value) && !double.IsInfinity(fieldUpdate.Value) && fieldUpdate.Value > 0.0)
                        {
                            // The text is coloured by the price type derived from the dealer bid
                            // price type, which pairs the high with the bid side.
                            UIHelper.UpdateTextBox(
                                textBoxDayHighBid,
                                Formatting.FormatMarketPrice(
                                    fieldUpdate.Value, _tradeLogic.Instrument, false),
                                TradeHelper.GetHighLowPriceType(_tradeLogic.DealerBidPriceType),
                                HorizontalAlignment.Right);
                        }
                        else
                        {
                            textBoxDayHighBid.Text = "";
                        }
                        break;

                    case TradeFeedField.DayLow:
                        // Uses the same filter as DayHigh. The low is paired with the dealer ask
                        // price type for colouring.
                        if (fieldUpdate.IsValid && !double.IsNaN(fieldUpdate.Value) && !double.IsInfinity(fieldUpdate.Value) && fieldUpdate.Value > 0.0)
                        {
                            UIHelper.UpdateTextBox(
                                textBoxDayLowAsk,
                                Formatting.FormatMarketPrice(
                                    fieldUpdate.Value, _tradeLogic.Instrument, false),
                                TradeHelper.GetHighLowPriceType(_tradeLogic.DealerAskPriceType),
                                HorizontalAlignment.Right);
                        }
                        else
                        {
                            textBoxDayLowAsk.Text = "";
                        }
                        break;

                    case TradeFeedField.PercentChange:
                        // Unlike the prices, percent change accepts zero and negative values,
                        // since a day can end flat or down. Only invalid, NaN or infinite values
                        // blank it.
                        textBoxPercentChange.Text = fieldUpdate.IsValid && !double.IsNaN(fieldUpdate.Value) && !double.IsInfinity(fieldUpdate.Value) ? Formatting.FormatPercent(fieldUpdate.Value) : "";
                        break;
                }
            }
        }

        /// <summary>
        /// Tells the shell a trade succeeded, then may open the related-orders module for the new
        /// order.
        /// </summary>
        private void TradeLogic_TradeObject_TradeExecuted(object sender, TradeExecutedEventArgs e)
        {
            Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.TradeSucceeded, e.OrderId));

            // Related orders are offered only for FxSpot with a positive OrderId. Both the
            // EnableAddRelatedOrders flag and the module setting must also be on, so forward
            // trades never trigger the launch.
            if (EnableAddRelatedOrders && _moduleProperties.ShowAddRelatedOrders && e.OrderId > 0 && e.Instrument.Type == InstrumentTypes.FxSpot)
            {
                ModuleLaunchHelper.LaunchRelatedOrdersModule(e, Shell, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
            }
        }

        /// <summary>
        /// Mirrors the trade-executed handler for placed orders. It uses the same four conditions
        /// but sends OrderSucceeded.
        /// </summary>
        private void TradeLogic_TradeObject_OrderPlaced(object sender, OrderPlacedEventArgs e)
        {
            Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.OrderSucceeded, e.OrderId));

            if (EnableAddRelatedOrders && _moduleProperties.ShowAddRelatedOrders && e.OrderId > 0 && e.Instrument.Type == InstrumentTypes.FxSpot)
            {
                ModuleLaunchHelper.LaunchRelatedOrdersModule(e, Shell, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
            }
        }

        /// <summary>
        /// Refreshes the estimated order cost. An invalid trade data state clears the cost box and
        /// returns before the market depth columns are updated.
        /// </summary>
        private void TradeLogicOrders_TradeDataUpdated(object sender, EventArgs e)
        {
            if (!_tradeLogicOrders.IsTradeDataValid)
            {
                textBoxOrderCost.Text = string.Empty;
                return;
            }
            // Cost and OrderPriceType come from _tradeLogicOrders, so the estimate follows the
            // order side and not the quote side.
            TradeLogicHelper.PopulateEstimatedCost(textBoxOrderCost, labelOrderCost, _tradeLogicOrders, _tradeLogicOrders.Cost, _tradeLogicOrders.OrderPriceType);

            UpdateMarketDepthColumns();
        }

        private void TradeLogicOrders_TradeStateUpdated(object sender, EventArgs e)
        {
            // Re-applies the order side's permissions to the buttons after any state change. The
            // module-wide Enabled flag is set last from both trade logics.
            UpdateCursor();
            UpdateAllocationPreviewMenu();
            // Visible and Enabled are separate. The enable button can be shown yet disabled when
            // EnableBeforeOrder is set but CanEnableOrder is false.
            buttonEnable.Visible = _tradeLogicOrders.EnableBeforeOrder;
            buttonEnable.Enabled = _tradeLogicOrders.CanEnableOrder;
            buttonPlaceOrder.Enabled = _tradeLogicOrders.CanPlaceOrder;
            // The stop-limit price box is enabled for StopLimit and for one further order type
            // compared by its raw integer value. Every other type disables it.
            priceUpDownStopLimit.Enabled = _tradeLogicOrders.OrderType == OrderType.StopLimit ||
                                           (int)_tradeLogicOrders.OrderType == 0x40000007;
            // Enabled covers the whole module, so one trade logic in a state that forbids property
            // changes locks every control, including those of the other side.
            Enabled = IsTradeLogicPropertyChangeAllowed;
        }

        private void TradeLogicOrders_UserMessage(object sender, MessageEventArgs e)
        {
            ShowUserMessage(e);
        }

        private void TradeLogicOrders_UserMessageClear(object sender, EventArgs e)
        {
            ShellHideMessage();
        }

        /// <summary>
        /// Copies each changed order-side property into the matching control and, where one exists,
        /// into _moduleProperties. The switch on the property name string means a rename in the
        /// trade logic silently stops that update.
        /// </summary>
        private void TradeLogicOrders_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Instrument":
                    // All three price spinners are reconfigured from the new instrument. This lets
                    // their precision follow the instrument; null is passed through unchanged.
                    UIHelper.SetupPriceUpDownData(priceUpDownOrderPrice, _tradeLogicOrders.Instrument, false);
                    UIHelper.SetupPriceUpDownData(priceUpDownOrderPriceDistance, _tradeLogicOrders.Instrument, false);
                    UIHelper.SetupPriceUpDownData(priceUpDownTrailingStep, _tradeLogicOrders.Instrument, false);
                    marketDepth.Instrument = _tradeLogicOrders.Instrument;

                    // Order controls are usable only for an FxSpot instrument that has at least
                    // one supported order type and one supported duration. An empty array counts
                    // the same as null.
                    if ((_tradeLogicOrders.Instrument != null) &&
                        (_tradeLogicOrders.Instrument.Type == InstrumentTypes.FxSpot) &&
                        (_tradeLogicOrders.SupportedOrderTypes != null) &&
                        (_tradeLogicOrders.SupportedOrderTypes.Length > 0) &&
                        (_tradeLogicOrders.SupportedOrderDurations != null) &&
                        (_tradeLogicOrders.SupportedOrderDurations.Length > 0))
                    {
                        validationProviderOrders.IsEnabled = true;
                        panelOrderControls.Enabled = true;
                        panelOrderAllocationKey.Enabled = true;
                    }
                    else
                    {
                        validationProviderOrders.IsEnabled = false;
                        panelOrderControls.Enabled = false;
                        panelOrderAllocationKey.Enabled = false;
                    }

                    break;

                // A new forward date reassigns the same instrument to marketDepth. Reassigning
                // makes the depth view take the change into account.
                case "ForwardDate":
                    marketDepth.Instrument = _tradeLogicOrders.Instrument;
                    break;

                case "Amount":
                    _moduleProperties.OrderAmount = _tradeLogicOrders.Amount;
                    amountOrder.Amount = _tradeLogicOrders.Amount;
                    break;

                case "BuySell":
                    _moduleProperties.OrderBuySell = _tradeLogicOrders.BuySell;
                    buySellSelector.BuySell = _tradeLogicOrders.BuySell;
                    // The distance direction depends on both BuySell and OrderType. It is
                    // recomputed here and again in the OrderType case, whichever of the two
                    // changes.
                    priceUpDownOrderPriceDistance.DistancePriceDirection =
                        PriceHelper.GetPriceDistanceDirection(_tradeLogicOrders.BuySell, _tradeLogicOrders.OrderType);
                    break;

                case "OrderType":
                    _moduleProperties.OrderType = _tradeLogicOrders.OrderType;
                    orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;
                    priceUpDownOrderPriceDistance.DistancePriceDirection =
                        PriceHelper.GetPriceDistanceDirection(_tradeLogicOrders.BuySell, _tradeLogicOrders.OrderType);
                    // Changing the order type can change which price inputs apply, so the order
                    // price controls are refreshed after the selector is set.
                    UpdateOrderPriceControls();
                    break;

                case "OrderDuration":
                    // The duration is stored as three separate values: the kind, the expiry date
                    // and the period. All three are saved so the full duration can be rebuilt
                    // later.
                    _moduleProperties.OrderDuration = _tradeLogicOrders.OrderDuration.Duration;
                    _moduleProperties.OrderExpiryDate = _tradeLogicOrders.OrderDuration.ExpiryDate;
                    _moduleProperties.OrderDurationPeriod = _tradeLogicOrders.OrderDuration.DurationPeriod;
                    // The selector is rebuilt, not just re-selected, because the set of valid
                    // choices can depend on the current duration.
                    TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);
                    break;

                case "SupportedOrderDurationPeriodEndDateTimes":
                    TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);
                    break;

                case "SupportedOrderDurations":
                    // A new list of supported durations can turn the order panels on or off. That
                    // is why the same enable check as for Instrument is repeated here.
                    TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);

                    // Same gate as in the Instrument case. For example, an FxSpot instrument with
                    // two order types but an empty duration array leaves the panels disabled.
                    if ((_tradeLogicOrders.Instrument != null) &&
                        (_tradeLogicOrders.Instrument.Type == InstrumentTypes.FxSpot) &&
                        (_tradeLogicOrders.SupportedOrderTypes != null) &&
                        (_tradeLogicOrders.SupportedOrderTypes.Length > 0) &&
                        (_tradeLogicOrders.SupportedOrderDurations != null) &&
                        (_tradeLogicOrders.SupportedOrderDurations.Length > 0))
                    {
                        validationProviderOrders.IsEnabled = true;
                        panelOrderControls.Enabled = true;
                        panelOrderAllocationKey.Enabled = true;
                    }
                    else
                    {
                        validationProviderOrders.IsEnabled = false;
                        panelOrderControls.Enabled = false;
                        panelOrderAllocationKey.Enabled = false;
                    }
                    break;

                case "OrderPrice":
                    _moduleProperties.OrderPrice = _tradeLogicOrders.OrderPrice;
                    priceUpDownOrderPrice.Price = _tradeLogicOrders.OrderPrice;
                    // The order price text box is formatted only when an instrument exists, since
                    // formatting needs the instrument's price format.
                    if (_tradeLogicOrders.Instrument != null)
                    {
                        textBoxOrderPrice.Text = Formatting.FormatOrderPrice(_tradeLogicOrders.OrderPrice, _tradeLogicOrders.Instrument, PriceValidity.Valid);
                    }
                    // The distance and trailing-step spinners use the order price as their base.
                    // They are updated whenever the order price changes.
                    priceUpDownOrderPriceDistance.BasePrice = _tradeLogicOrders.OrderPrice;
                    priceUpDownTrailingStep.BasePrice = _tradeLogicOrders.OrderPrice;
                    break;

                case "PriceLevel2":
                    priceUpDownStopLimit.Price = _tradeLogicOrders.PriceLevel2;
                    textBoxStopLimit.Text = Formatting.FormatOrderPrice(_tradeLogicOrders.PriceLevel2, _tradeLogicOrders.Instrument, PriceValidity.Valid);
                    // PriceLevel2 is the stop-limit price shown in priceUpDownStopLimit, so the
                    // price button tooltips are refreshed with it.
                    UpdatePriceButtonTooltips();
                    break;

                case "SupportedOrderTypes":
                    // BeginUpdate and EndUpdate wrap the list swap and reselection. This lets the
                    // selector apply both together instead of reacting to a list that does not yet
                    // match the order type.
                    orderTypeSelector.BeginUpdate();
                    orderTypeSelector.SupportedOrderTypes = _tradeLogicOrders.SupportedOrderTypes;
                    orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;
                    orderTypeSelector.EndUpdate();

                    // A change in supported order types re-runs the same enable check, completing
                    // the three triggers: Instrument, SupportedOrderDurations and
                    // SupportedOrderTypes.
                    if ((_tradeLogicOrders.Instrument != null) &&
                        (_tradeLogicOrders.Instrument.Type == InstrumentTypes.FxSpot) &&
                        (_tradeLogicOrders.SupportedOrderTypes != null) &&
                        (_tradeLogicOrders.SupportedOrderTypes.Length > 0) &&
                        (_tradeLogicOrders.SupportedOrderDurations != null) &&
                        (_tradeLogicOrders.SupportedOrderDurations.Length > 0))
                    {
                        validationProviderOrders.IsEnabled = true;
                        panelOrderControls.Enabled = true;
                        panelOrderAllocationKey.Enabled = true;
                    }
                    else
                    {
                        validationProviderOrders.IsEnabled = false;
                        panelOrderControls.Enabled = false;
                        panelOrderAllocationKey.Enabled = false;
                    }
                    break;

                case "TrailingStopPriceDistance":
                    priceUpDownOrderPriceDistance.Price = _tradeLogicOrders.TrailingStopPriceDistance;
                    textBoxOrderPriceDistance.Text =
                        Formatting.FormatOrderPrice(_tradeLogicOrders.TrailingStopPriceDistance, _tradeLogicOrders.Instrument, PriceValidity.Valid);
                    break;

                case "TrailingStopPriceChangeThreshold":
                    priceUpDownTrailingStep.Price = _tradeLogicOrders.TrailingStopPriceChangeThreshold;
                    break;

                // Trailing stop mode is only saved to _moduleProperties; no control is updated in
                // this handler.
                case "TrailingStopMode":
                    _moduleProperties.OrderTrailingStopMode = _tradeLogicOrders.TrailingStopMode;
                    break;

                case "AllocationKey":
                    allocationKeySelectorOrders.SelectedAllocationKey = _tradeLogicOrders.AllocationKey;
                    break;

                case "NetPosition":
                    // A missing net position shows as NaN instead of zero, so the amount control
                    // can tell "unknown" from "flat".
                    amountOrder.NetPositionAmount = _tradeLogicOrders.NetPosition?.Overall ?? double.NaN;
                    // To-cover adds the net orders' ToCover to the overall position. For example,
                    // ToCover 500 and Overall -2000 give -1500. If either source is null, NaN
                    // carries through the sum and the result is NaN.
                    amountOrder.ToCoverAmount = (_currentNetOrders?.ToCover ?? double.NaN) + (_tradeLogicOrders.NetPosition?.Overall ?? double.NaN);
                    break;
            }
        }

        /// <summary>
        /// Collects imbalance values from the order-side feed and redraws market depth from dealer
        /// prices. It does this only when the feed has no market depth of its own.
        /// </summary>
        private void TradeLogicOrders_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
        {
            if (_tradeLogicOrders.Instrument == null)
            {
                return;
            }

            // Both imbalances start as NaN, so a side that is missing from this update is passed
            // on as NaN and not as zero.
            double exchangeBidImbalance = double.NaN;
            double exchangeAskImbalance = double.NaN;

            foreach (FeedData fieldUpdate in e.UpdatedFields)
            {
                switch ((TradeFeedField)fieldUpdate.Field)
                {
                    case TradeFeedField.ExchangeBidImbalance:
                        exchangeBidImbalance = fieldUpdate.Value;
                        break;

                    case TradeFeedField.ExchangeAskImbalance:
                        exchangeAskImbalance = fieldUpdate.Value;
                        break;
                }
            }

            // Update market depth here if it is not supported by feed.
            if (!_tradeLogicOrders.IsMarketDepthSupported)
            {
                // When market depth is supported, TradeLogicOrders_MarketInfoUpdated fills the
                // view instead. Exactly one of the two handlers updates it for a given
                // IsMarketDepthSupported value.
                marketDepth.Update(
                    _tradeLogicOrders.GetDealerBid(),
                    _tradeLogicOrders.GetDealerAsk(),
                    exchangeBidImbalance,
                    exchangeAskImbalance);
            }
        }

        /// <summary>
        /// True only if TradeLogicHelper allows property changes on both the quote and the order
        /// trade logic. TradeLogicOrders_TradeStateUpdated uses it to enable or disable the whole
        /// module.
        /// </summary>
        private bool IsTradeLogicPropertyChangeAllowed
        {
            get
            {
                return TradeLogicHelper.IsTradeLogicPropertyChangeAllowed(new ITradeLogic[] { _tradeLogic, _tradeLogicOrders });
            }
        }

        /// <summary>
        /// Feeds full bid and ask depth from the trade logic into the view. It acts only when the
        /// feed supports market depth.
        /// </summary>
        private void TradeLogicOrders_MarketInfoUpdated(object sender, EventArgs e)
        {
            if (_tradeLogicOrders.IsMarketDepthSupported)
            {
                marketDepth.Update(_tradeLogicOrders.BidInfo, _tradeLogicOrders.AskInfo, _tradeLogicOrders.GetPriceType(MarketSide.Bid), _tradeLogicOrders.GetPriceType(MarketSide.Ask), _tradeLogicOrders.DisplayExchangeId);
            }
        }

        #endregion Trade Logic

        #region Account

        protected internal void accountSelector_AccountSelected(object sender, EventArgs e)
        {
            SelectAccount(clientAccountSelector.SelectedAccount);
        }

        #endregion Account

        #region AllocationKey

        /// <summary>
        /// Choosing the "create" entry opens the allocation key editor. The handler still goes on
        /// to apply whatever key the selector now holds.
        /// </summary>
        private void allocationKeySelector_AllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
        {
            if (e.IsCreateItemSelected)
            {
                Shell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display", null, LaunchState.Display, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
            }

            SelectAllocationKey(allocationKeySelector.SelectedAllocationKey);
        }

        private void allocationKeySelector_AutoCheckChanged(object sender, EventArgs e)
        {
            // Auto selection and reset-after-trade are kept as opposites. With auto on, the key is
            // chosen automatically and not reset; with auto off, a manual key is cleared after
            // each trade.
            if (_tradeLogic != null)
            {
                _tradeLogic.AutoAllocationKeySelectionEnabled = allocationKeySelector.AutoChecked;
                _tradeLogic.ResetAllocationKeyAfterTrade = !allocationKeySelector.AutoChecked;
            }
        }

        /// <summary>
        /// Opens the allocation preview for a quote-side trade. The direction comes from the
        /// clicked item and not from the trade logic.
        /// </summary>
        private void allocationKeySelector_PreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
        {
            if (_tradeLogic == null)
                return;

            // The preview item's Value carries a BuySellType, which is cast back here. Buy is
            // priced at the displayed ask and Sell at the displayed bid.
            BuySellType direction = (BuySellType)e.Value;
            ModuleParameters previewParams = new ModuleParameters()
            {
                Account = _tradeLogic.Account ?? string.Empty,
                Amount = _tradeLogic.Amount,
                BuySell = direction,
                OrderPrice = direction == BuySellType.Buy ? priceAsk.Price : priceBid.Price,
                Cost = _tradeLogic.Cost
            };

            // A missing allocation key is sent as id 0.
            previewParams.AllocationParameters.AllocationKeyId = _tradeLogic.AllocationKey != null ? _tradeLogic.AllocationKey.Id : 0;

            if (_tradeLogic.Instrument != null)
            {
                // Contract parameters go into slot 0, replacing an existing entry or adding the
                // first one. This keeps a single contract in the preview.
                if (previewParams.ContractParameters.Count > 0)
                {
                    previewParams.ContractParameters[0] = _tradeLogic.GetContractParameters();
                }
                else
                {
                    previewParams.ContractParameters.Add(_tradeLogic.GetContractParameters());
                }

                previewParams.Instruments.Add(_tradeLogic.Instrument);
            }

            Shell.LaunchModule("TradeAllocation.Preview.Display", previewParams, LaunchState.Display, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
        }

        private void allocationKeySelectorOrders_AllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
        {
            if (e.IsCreateItemSelected)
            {
                Shell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display", null, LaunchState.Display, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
            }

            // Setting the key can throw ArgumentException, for example when the key does not fit
            // the order. The exception is shown as a shell message instead of escaping the event.
            if (_tradeLogicOrders != null)
            {
                try
                {
                    _tradeLogicOrders.AllocationKey = allocationKeySelectorOrders.SelectedAllocationKey;
                }
                catch (ArgumentException ex)
                {
                    ShellShowMessage(ex.Message, 304);
                }
            }
        }

        /// <summary>
        /// Same auto/reset pairing as the quote side, applied to the order trade logic.
        /// </summary>
        private void allocationKeySelectorOrders_AutoCheckChanged(object sender, EventArgs e)
        {
            if (_tradeLogicOrders != null)
            {
                _tradeLogicOrders.AutoAllocationKeySelectionEnabled = allocationKeySelectorOrders.AutoChecked;
                _tradeLogicOrders.ResetAllocationKeyAfterTrade = !allocationKeySelectorOrders.AutoChecked;
            }
        }

        /// <summary>
        /// Order-side preview. Unlike the quote side, direction comes from the trade logic's own
        /// BuySell, prices come from the dealer ask or bid, and no contract parameters are added.
        /// </summary>
        private void allocationKeySelectorOrders_PreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
        {
            if (_tradeLogicOrders == null)
                return;

            ModuleParameters previewParams = new ModuleParameters()
            {
                Account = _tradeLogicOrders.Account ?? string.Empty,
                Amount = _tradeLogicOrders.Amount,
                BuySell = _tradeLogicOrders.BuySell,
                OrderPrice = _tradeLogicOrders.BuySell == BuySellType.Buy ? _tradeLogicOrders.DealerAskPrice : _tradeLogicOrders.DealerBidPrice,
                Cost = _tradeLogicOrders.Cost
            };

            previewParams.AllocationParameters.AllocationKeyId = _tradeLogicOrders.AllocationKey != null ? _tradeLogicOrders.AllocationKey.Id : 0;

            if (_tradeLogicOrders.Instrument != null)
            {
                previewParams.Instruments.Add(_tradeLogicOrders.Instrument);
            }

            Shell.LaunchModule("TradeAllocation.Preview.Display", previewParams, LaunchState.Display, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
        }

        #endregion AllocationKey

        #region Instrument

        /// <summary>
        /// The selector's current instrument data is passed with a null forward date, so no date is
        /// carried over from the value date control.
        /// </summary>
        protected internal void instrumentSelector_InstrumentSelected(object sender, CancelEventArgs e)
        {
            SelectInstrument(instrumentSelector.SelectedInstrumentData, null);
        }

        /// <summary>
        /// Puts the current contract parameters on the drag data as a one-element
        /// ContractParameters array. When there are none, the drag carries no such data.
        /// </summary>
        private void instrumentSelector_BeforeDragAndDrop(object sender, BeforeDragAndDropEventArgs e)
        {
            var contractParams = _tradeLogic.GetContractParameters();
            if (contractParams != null)
            {
                var dropObject = new List<ContractParameters>() { contractParams };
                e.DataObject.SetData(dropObject.ToArray());
            }
        }

        #endregion Instrument

        #region PriceControls

        /// <summary>
        /// Runs the first action that the current state allows, in priority order. Cancelling a
        /// pending quote or quick-trade comes before starting a new one, so one click toggles
        /// between the two.
        /// </summary>
        private void Price_LinkLabelClicked(object sender, EventArgs e)
        {
            // Any shown message is cleared first, so a stale message does not stay next to the new
            // request state.
            ShellHideMessage();

            if (_tradeLogic.CanCancelQuoteRequest)
                _tradeLogic.CancelQuoteRequest();
            else if (_tradeLogic.CanRequestQuote)
                _tradeLogic.RequestQuote();
            else if (_tradeLogic.CanCancelEnableQuickTrade)
                _tradeLogic.CancelEnableQuickTrade();
            else if (_tradeLogic.CanEnableQuickTrade)
                _tradeLogic.EnableQuickTrade();
        }

        /// <summary>
        /// The cancel button only cancels. A pending quote request is cancelled before a pending
        /// quick-trade enable, and nothing happens when neither can be cancelled.
        /// </summary>
        private void Price_CancelButtonClicked(object sender, EventArgs e)
        {
            ShellHideMessage();
            if (_tradeLogic.CanCancelQuoteRequest)
                _tradeLogic.CancelQuoteRequest();
            else if (_tradeLogic.CanCancelEnableQuickTrade)
                _tradeLogic.CancelEnableQuickTrade();
        }

        #endregion PriceControls

        #endregion Event Handling
    }
}
