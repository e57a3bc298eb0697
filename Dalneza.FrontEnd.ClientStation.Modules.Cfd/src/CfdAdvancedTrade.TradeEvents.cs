/*
 * Event handlers that keep the CFD trading form in step with two trade-logic objects.
 * `_tradeLogic` drives the quick-trade quote controls and the information panel, and
 * `_tradeLogicOrders` drives the order entry panel, the order summary and the market depth view.
 * State-updated handlers recompute which controls are usable. Feed handlers write formatted prices
 * into text boxes. The property-changed handler copies each changed order property into its
 * control and into `_moduleProperties`. Bid and ask sizes from the order feed are cached in
 * `_bidSize` and `_askSize`, reset to NaN when the order instrument changes. The form's own
 * Enabled state is always taken from both trade logics together.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;

  using Dalneza.FrontEnd.ClientStation;
  using Dalneza.FrontEnd.ClientStation.Controls;
  using Dalneza.FrontEnd.ClientStation.Helpers;
  using Dalneza.Mits2.Communication;
  using Dalneza.Mits2.Communication.Clients;
  using Dalneza.Mits2.Communication.Clients.Internal;


  public partial class CfdAdvancedTrade : ModulePlugIn
  {
    /// <summary>
    /// Runs whenever `_tradeLogic` reports a state change, so every quick-trade, join and
    /// price-button control is recomputed from the current trade logic flags rather than toggled
    /// incrementally.
    /// </summary>
    private void TradeLogic_TradeStateUpdated(object sender, EventArgs e)
    {
      this.UpdateCursor();

      UIHelper.UpdatePriceControlsQuoteEnable(
        this.priceBid, false, false, this._tradeLogic.CanEnableQuickTrade, this._tradeLogic.CanCancelEnableQuickTrade);
      UIHelper.UpdatePriceControlsQuoteEnable(
        this.priceAsk, false, false, this._tradeLogic.CanEnableQuickTrade, this._tradeLogic.CanCancelEnableQuickTrade);
      // The bid control's button sells and the ask control's button buys, matching hitting the bid
      // versus lifting the offer.
      this.priceBid.PriceButtonVisible = this._tradeLogic.CanQuickTrade(BuySellType.Sell);
      this.priceAsk.PriceButtonVisible = this._tradeLogic.CanQuickTrade(BuySellType.Buy);

      this.buttonJoinBid.Enabled = this._tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.JoinBid);
      this.buttonJoinOffer.Enabled = this._tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.JoinOffer);

      this.UpdatePriceButtonText();
      this.UpdateButtonTooltips();
      this.UpdateAllocationPreviewMenu();

      // The module-wide Enabled flag is evaluated over both trade logics, so this handler and the
      // orders state handler set the same value for the same combined state.
      this.Enabled = this.IsTradeLogicPropertyChangeAllowed;
    }

    private void TradeLogic_UserMessage(object sender, MessageEventArgs e)
    {
      this.ShowUserMessage(e);
    }

    private void TradeLogic_UserMessageClear(object sender, EventArgs e)
    {
      this.ShellHideMessage(false);
    }

    private void TradeLogic_ApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
    {
      this.ShowOrderApprovalDialog(e);
    }

    /// <summary>
    /// Approval requests from either trade logic open the same dialog, owned by this module.
    /// </summary>
    private void TradeLogicOrders_ApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
    {
      this.ShowOrderApprovalDialog(e);
    }

    private void ShowOrderApprovalDialog(ApproveOrderTradeEventArgs e)
    {
      TradeUIHelper.ShowOrderApprovalDialog(this, e);
    }

    private void ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
    {
      TradeUIHelper.ShowPreTradeDisclaimers(this.Shell, e);
    }

    /// <summary>
    /// Blanks every information field. The last-traded row stays visible when there is no trade
    /// logic, no instrument, or a stock instrument, and is hidden for all other instrument types;
    /// the null checks let this run before an instrument is chosen.
    /// </summary>
    private void ResetInformationPanel()
    {
      this.textBoxLastTraded.Text = "";
      this.labelLastTraded.Visible = 
        this.textBoxLastTraded.Visible =
          this._tradeLogic == null || this._tradeLogic.Instrument == null || this._tradeLogic.Instrument.Type == InstrumentTypes.Stock;
      this.textBoxDayHighBid.Text = "";
      this.textBoxDayLowAsk.Text = "";
      this.textBoxPercentChange.Text = "";
      this.textBoxExpirydate.Text = "";
      this.textBoxDayHighBid2.Text = "";
      this.textBoxDayLowAsk2.Text = "";
      this.textBoxPercentChange2.Text = "";
    }

    /// <summary>
    /// Each cost label is enabled only if its trade logic has a valid instrument, a non-empty
    /// account, and the shell can find the trading-conditions report module; the module lookup is
    /// repeated for each label.
    /// </summary>
    private void UpdateCostLabels()
    {
      this.labelSpotCost.Enabled =
        this._tradeLogic != null
        && this._tradeLogic.Instrument != null
        && this._tradeLogic.Instrument.IsValid
        && !string.IsNullOrEmpty(this._tradeLogic.Account)
        && this.Shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true, null, true) != null;

      this.labelCostOrder.Enabled =
        this._tradeLogicOrders != null
        && this._tradeLogicOrders.Instrument != null
        && this._tradeLogicOrders.Instrument.IsValid
        && !string.IsNullOrEmpty(this._tradeLogicOrders.Account)
        && this.Shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true, null, true) != null;
    }

    /// <summary>
    /// Applies feed fields from `_tradeLogic` to the information panel, ignoring any field other
    /// than day high, day low, last traded and percent change, and doing nothing while no
    /// instrument is set. Index instruments write to the boxes suffixed 2, all others to the
    /// primary boxes.
    /// </summary>
    private void TradeLogic_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
    {
      if (this._tradeLogic.Instrument != null)
      {
        var isIndexInstrument = this._tradeLogic.Instrument.Type == InstrumentTypes.Index;
        // Built once per update, before the loop, and stripped of line breaks so the tooltip text
        // is a single line.
        var exchangeDescription = UIHelper.GetSourceAttributionDescriptionTooltip(this._tradeLogic.DisplayExchangeId, true).Replace(Environment.NewLine, string.Empty);

        foreach (FeedData data in e.UpdatedFields)
        {
          switch (data.Field)
          {
            case TradeFeedField.DayHigh:
              // An invalid price clears both the primary and the 2 box and their tooltips, so a
              // stale value cannot survive in whichever layout is not shown.
              if (!PriceHelper.IsValidPriceValueForInstrument(data.Value, this._tradeLogic.Instrument))
              {
                this.textBoxDayHighBid2.Text = "";
                this.textBoxDayHighBid.Text = "";
                this.ModuleSetToolTip(this.textBoxDayHighBid, string.Empty);
                this.ModuleSetToolTip(this.textBoxDayHighBid2, string.Empty);
              }
              else if (isIndexInstrument)
              {
                // Day high takes its display style from the dealer bid price type; the day-low
                // case below uses the dealer ask price type.
                UIHelper.UpdateTextBox(
                  this.textBoxDayHighBid2, 
                  Formatting.FormatMarketPrice(data.Value, this._tradeLogic.Instrument, this._tradeLogic.IsDmaPrice), 
                  TradeHelper.GetHighLowPriceType(this._tradeLogic.DealerBidPriceType), 
                  HorizontalAlignment.Right);
                this.ModuleSetToolTip(this.textBoxDayHighBid2, exchangeDescription);
              }
              else
              {
                UIHelper.UpdateTextBox(
                  this.textBoxDayHighBid, 
                  Formatting.FormatMarketPrice(data.Value, this._tradeLogic.Instrument, this._tradeLogic.IsDmaPrice),
                  TradeHelper.GetHighLowPriceType(this._tradeLogic.DealerBidPriceType), 
                  HorizontalAlignment.Right);
                this.ModuleSetToolTip(this.textBoxDayHighBid, exchangeDescription);
              }
              break;
            case TradeFeedField.DayLow:
              if (!PriceHelper.IsValidPriceValueForInstrument(data.Value, this._tradeLogic.Instrument))
              {
                this.textBoxDayLowAsk2.Text = "";
                this.textBoxDayLowAsk.Text = "";
                this.ModuleSetToolTip(this.textBoxDayLowAsk, string.Empty);
                this.ModuleSetToolTip(this.textBoxDayLowAsk2, string.Empty);
              }
              else if (isIndexInstrument)
              {
                UIHelper.UpdateTextBox(
                  this.textBoxDayLowAsk2, 
                  Formatting.FormatMarketPrice(data.Value, this._tradeLogic.Instrument, this._tradeLogic.IsDmaPrice), 
                  TradeHelper.GetHighLowPriceType(this._tradeLogic.DealerAskPriceType), 
                  HorizontalAlignment.Right);
                this.ModuleSetToolTip(this.textBoxDayLowAsk2, exchangeDescription);
              }
              else
              {
                UIHelper.UpdateTextBox(
                  this.textBoxDayLowAsk,
                  Formatting.FormatMarketPrice(data.Value, this._tradeLogic.Instrument, this._tradeLogic.IsDmaPrice),
                  TradeHelper.GetHighLowPriceType(this._tradeLogic.DealerAskPriceType), 
                  HorizontalAlignment.Right);
                this.ModuleSetToolTip(this.textBoxDayLowAsk, exchangeDescription);
              }
              break;
            // Last traded has a single box for every instrument type and is formatted as a base
            // price, so the DMA flag used for the high and low is not applied here.
            case TradeFeedField.LastTraded:
              if (!PriceHelper.IsValidPriceValueForInstrument(data.Value, this._tradeLogic.Instrument))
              {
                this.textBoxLastTraded.Text = "";
                this.ModuleSetToolTip(this.textBoxLastTraded, string.Empty);
              }
              else
              {
                // The price style is derived from both the dealer bid and dealer ask price types.
                UIHelper.UpdateTextBox(
                  this.textBoxLastTraded, 
                  Formatting.FormatBasePrice(data.Value, this._tradeLogic.Instrument),
                  TradeHelper.GetLastTradedPriceType(this._tradeLogic.DealerBidPriceType, this._tradeLogic.DealerAskPriceType), 
                  HorizontalAlignment.Right);
                this.ModuleSetToolTip(this.textBoxLastTraded, exchangeDescription);
              }
              break;
            case TradeFeedField.PercentChange:
              // Both percent boxes get the same text; it is blank when the field is flagged
              // invalid or its value is NaN or infinite.
              this.textBoxPercentChange2.Text = 
                this.textBoxPercentChange.Text = 
                  (data.IsValid && !(double.IsNaN(data.Value) || double.IsInfinity(data.Value))) ? Formatting.FormatPercent(data.Value) : "";
              break;
          }
        }
      }
    }

    /// <summary>
    /// Tells the shell about the executed trade with its order id. The related-orders module is
    /// launched only when both flags allow it and the id is positive, so an id of 0 only produces
    /// the notification.
    /// </summary>
    private void TradeLogic_TradeObject_TradeExecuted(object sender, TradeExecutedEventArgs e)
    {
      Shell.Notify(this, new NotifyEventArgs(
                           ClientStationEvent.TradeExecuted,
                           e.OrderId));
      if (this.EnableAddRelatedOrders && this._moduleProperties.ShowAddRelatedOrders && e.OrderId > 0)
      {
        ModuleLaunchHelper.LaunchRelatedOrdersModule(e, this.Shell, base.ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
      }
    }

    /// <summary>
    /// Same flow as the trade-executed handler, but raises the order-placed event.
    /// </summary>
    private void TradeLogic_TradeObject_OrderPlaced(object sender, OrderPlacedEventArgs e)
    {
      Shell.Notify(this, new NotifyEventArgs(
                           ClientStationEvent.OrderPlaced,
                           e.OrderId));
      if (this.EnableAddRelatedOrders && this._moduleProperties.ShowAddRelatedOrders && e.OrderId > 0)
      {
        ModuleLaunchHelper.LaunchRelatedOrdersModule(e, this.Shell, base.ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
      }
    }

    /// <summary>
    /// Refreshes the order cost fields after `_tradeLogicOrders` recalculates. Tooltips are
    /// refreshed first in both branches; without an instrument or with invalid trade data every
    /// field and the summary are blanked.
    /// </summary>
    private void TradeLogicOrders_TradeDataUpdated(object sender, EventArgs e)
    {
      this.UpdateButtonTooltips();

      if ((this._tradeLogicOrders.Instrument == null) || !this._tradeLogicOrders.IsTradeDataValid)
      {
        this.textBoxCfdPrice.Text = "";
        this.textBoxCostOrder.Text = "";
        this.textBoxOrderNominalValue.Text = "";
        this.textBoxInterestOrder.Text = "";
        this.textBoxBorrowingCost.Text = "";
        this.textBoxMarginOrder.Text = "";
        this.panelOrderSummary.Text = "";
      }
      else
      {
        // With a dirty price the estimated CFD price gets its own box and the order price label is
        // renamed to share price; otherwise that box is hidden and the order price is labelled as
        // the CFD price.
        if (this._tradeLogicOrders.IsDirtyPrice)
        {
          this.textBoxCfdPrice.Text = Formatting.FormatMarketPrice(
            this._tradeLogicOrders.EstimatedCfdPrice,
            this._tradeLogicOrders.Instrument,
            this._tradeLogicOrders.IsDmaPrice);
          this.labelCfdOrderPrice.Visible = true;
          this.textBoxCfdPrice.Visible = true;
          this.labelOrderPrice.Text = Strings.SharePrice + @":";
        }
        else
        {
          this.textBoxCfdPrice.Text = "";
          this.labelCfdOrderPrice.Visible = false;
          this.textBoxCfdPrice.Visible = false;
          this.labelOrderPrice.Text = Strings.CFDPrice + @":";
        }

        // These helpers fill the text boxes first because the summary below is composed from their
        // formatted Text, not from the raw values; reordering would put stale text in the summary.
        TradeLogicHelper.PopulateEstimatedCost(this.textBoxCostOrder, null, _tradeLogicOrders, this._tradeLogicOrders.OrderCost, _tradeLogicOrders.OrderPriceType);
        TradeLogicHelper.PopulateNominalValue(this.textBoxOrderNominalValue, null, _tradeLogicOrders, this._tradeLogicOrders.OrderNominalValue, _tradeLogicOrders.OrderPriceType);
        TradeLogicHelper.PopulateEstimatedInterestOrder(this.textBoxInterestOrder, this.labelInterestRecievedOrder, _tradeLogicOrders);
        TradeLogicHelper.PopulateBorrowingCostOrder(this.textBoxBorrowingCost, this.labelBorrowingCost, _tradeLogicOrders, this.clientAccountSelector.SelectedAccount);
        TradeLogicHelper.PopulateMargin(this.textBoxMarginOrder, null, _tradeLogicOrders, this._tradeLogicOrders.MaintenanceMargin);

        string tradeSummary;
        bool isIndexInstrument = this._tradeLogicOrders.Instrument.Type == InstrumentTypes.Index;
        // Index instruments use a three-value summary without interest; every other type uses four
        // values, adding the interest text.
        if (isIndexInstrument)
        {
          tradeSummary = string.Format(
            Strings.CfdOrderTradeSummary3,
            this.textBoxOrderNominalValue.Text,
            this.textBoxCostOrder.Text,
            this.textBoxMarginOrder.Text);
        }
        else
        {
          tradeSummary = string.Format(
            Strings.CfdOrderTradeSummary4,
            this.textBoxOrderNominalValue.Text,
            this.textBoxCostOrder.Text,
            this.textBoxMarginOrder.Text,
            this.textBoxInterestOrder.Text);
        }
        this.panelOrderSummary.Text = tradeSummary;

        // The unit text is derived from the instrument and the label's current text.
        this.labelOrderAmount.Text = this._tradeLogicOrders.Instrument != null ? UIHelper.GetUnitText(this._tradeLogicOrders.Instrument, this.labelOrderAmount.Text, LabelFormat.OrderAmount) : "";
      }
    }

    /// <summary>
    /// Recomputes order-panel enablement after `_tradeLogicOrders` changes state. The order price
    /// is editable for every order type except QuoteFill, and the stop-limit price only for
    /// StopLimit and StopLimitOnQuote.
    /// </summary>
    private void TradeLogicOrders_TradeStateUpdated(object sender, EventArgs e)
    {
      this.UpdateCursor();

      this.priceUpDownOrderPrice.Enabled = this._tradeLogicOrders.OrderType != OrderType.QuoteFill;

      this.buttonEnable.Visible = this._tradeLogicOrders.EnableBeforeOrder;
      this.buttonEnable.Enabled = this._tradeLogicOrders.CanEnableOrder;
      this.buttonPlaceOrder.Enabled = this._tradeLogicOrders.CanPlaceOrder;
      this.priceUpDownStopLimit.Enabled = this._tradeLogicOrders.OrderType == OrderType.StopLimit || this._tradeLogicOrders.OrderType == OrderType.StopLimitOnQuote;

      this.UpdateButtonTooltips();
      this.UpdateAllocationPreviewMenu();

      this.Enabled = this.IsTradeLogicPropertyChangeAllowed;
    }

    private void TradeLogicOrders_UserMessage(object sender, MessageEventArgs e)
    {
      this.ShowUserMessage(e);
    }

    private void TradeLogicOrders_UserMessageClear(object sender, EventArgs e)
    {
      this.ShellHideMessage(false);
    }

    /// <summary>
    /// Mirrors one changed `_tradeLogicOrders` property into the UI, keyed by the property name
    /// string. Names not listed are ignored, and several cases also store the value in
    /// `_moduleProperties`.
    /// </summary>
    private void TradeLogicOrders_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "Account":
          {
            this.SetMarketDepthInstrument();
            break;
          }
        case "Instrument":
          {
            // The price up-down controls and duration choices are set up only for a non-null
            // instrument; the panels below are disabled when it is null.
            if (this._tradeLogicOrders.Instrument != null)
            {
              UIHelper.SetupPriceUpDownData(this.priceUpDownOrderPrice, this._tradeLogicOrders.Instrument);
              UIHelper.SetupPriceUpDownData(this.priceUpDownOrderPriceDistance, this._tradeLogicOrders.Instrument);
              UIHelper.SetupPriceUpDownData(this.priceUpDownTrailingStep, this._tradeLogicOrders.Instrument);
              UIHelper.SetupPriceUpDownData(this.priceUpDownStopLimit, this._tradeLogicOrders.Instrument);
              TradeLogicHelper.PopulateOrderDurationSelector(this.orderDurationSelector, this._tradeLogicOrders);
            }
            this.panelAllocationKey.Enabled = this._tradeLogicOrders.Instrument != null;
            this.panelOrderControls.Enabled = this._tradeLogicOrders.Instrument != null;

            // Cached sizes belong to the previous instrument, so they are reset to NaN until the
            // new feed supplies them.
            this._bidSize = double.NaN;
            this._askSize = double.NaN;
            this.SetMarketDepthInstrument();
            // Falls back to the plain title when there is no instrument or its currency text is
            // empty.
            this.panelMarketDepth.Text = this._tradeLogicOrders.Instrument == null || string.IsNullOrEmpty(this._tradeLogicOrders.Instrument.CurrencyDisplayString)
                ? ClientStation.Strings.MarketDepthTitle : string.Format(ClientStation.Strings.MarketDepthTitleWithCurrency1, _tradeLogicOrders.Instrument.CurrencyDisplayString);

            this.UpdateButtonTooltips();
            break;
          }
        case "Amount":
          this._moduleProperties.OrderAmount = this._tradeLogicOrders.Amount;
          this.amountOrder.Maximum = this._tradeLogicOrders.MaxAmount;
          this.amountOrder.Amount = this._tradeLogicOrders.Amount;
          this.UpdateButtonTooltips();
          break;
        case "BuySell":
          this._moduleProperties.OrderBuySell = this._tradeLogicOrders.BuySell;
          this.buySellSelector.BuySell = this._tradeLogicOrders.BuySell;
          // The distance direction depends on both side and order type, so it is recomputed in
          // both the BuySell and OrderType cases.
          this.priceUpDownOrderPriceDistance.DistancePriceDirection = PriceHelper.GetPriceDistanceDirection(this._tradeLogicOrders.BuySell, this._tradeLogicOrders.OrderType);
          break;
        case "OrderType":
          this._moduleProperties.OrderType = this._tradeLogicOrders.OrderType;
          this.orderTypeSelector.OrderType = this._tradeLogicOrders.OrderType;
          this.priceUpDownOrderPriceDistance.DistancePriceDirection = PriceHelper.GetPriceDistanceDirection(this._tradeLogicOrders.BuySell, this._tradeLogicOrders.OrderType);

          this.UpdateOrderPriceControls();
          this.UpdateButtonTooltips();
          break;
        case "OrderDuration":
          this._moduleProperties.OrderDuration = this._tradeLogicOrders.OrderDuration.Duration;
          this._moduleProperties.OrderExpiryDate = this._tradeLogicOrders.OrderDuration.ExpiryDate;
          this._moduleProperties.OrderDurationPeriod = this._tradeLogicOrders.OrderDuration.DurationPeriod;
          TradeLogicHelper.PopulateOrderDurationSelector(this.orderDurationSelector, this._tradeLogicOrders);
          break;
        // Both property names fall through to the same selector refresh.
        case "SupportedOrderDurations":
        case "SupportedOrderDurationPeriodEndDateTimes":
          TradeLogicHelper.PopulateOrderDurationSelector(this.orderDurationSelector, this._tradeLogicOrders);
          break;
        case "OrderPrice":
          this._moduleProperties.OrderPrice = this._tradeLogicOrders.OrderPrice;
          this.priceUpDownOrderPrice.Price = this._tradeLogicOrders.OrderPrice;
          if (this._tradeLogicOrders.Instrument != null)
          {
            this.textBoxOrderPrice.Text = Formatting.FormatOrderPrice(this._tradeLogicOrders.OrderPrice, this._tradeLogicOrders.Instrument);
          }
          // The new order price also becomes the base for the distance and trailing-step controls.
          this.priceUpDownOrderPriceDistance.BasePrice = this._tradeLogicOrders.OrderPrice;
          this.priceUpDownTrailingStep.BasePrice = this._tradeLogicOrders.OrderPrice;
          this.UpdateButtonTooltips();
          break;
        case "PriceLevel2":
          this.priceUpDownStopLimit.Price = this._tradeLogicOrders.PriceLevel2;
          // Unlike the OrderPrice case, this formats without checking that an instrument is set.
          this.textBoxStopLimit.Text = Formatting.FormatOrderPrice(this._tradeLogicOrders.PriceLevel2, this._tradeLogicOrders.Instrument);
          this.UpdateButtonTooltips();
          break;
        case "SupportedOrderTypes":
        case "PriceType":
          // Selector changes are batched between BeginUpdate and EndUpdate. OrderType is
          // reassigned after the new supported list so the current selection is applied against
          // that list.
          this.orderTypeSelector.BeginUpdate();
          if (this._tradeLogicOrders.Instrument != null)
          {
            this.orderTypeSelector.InstrumentType = this._tradeLogicOrders.Instrument.Type;
          }
          this.orderTypeSelector.SupportedOrderTypes = this._tradeLogicOrders.SupportedOrderTypes;
          this.orderTypeSelector.OrderType = this._tradeLogicOrders.OrderType;
          this.orderTypeSelector.EndUpdate();
          break;
        case "TrailingStopPriceDistance":
          this.priceUpDownOrderPriceDistance.Price = this._tradeLogicOrders.TrailingStopPriceDistance;
          this.textBoxOrderPriceDistance.Text = Formatting.FormatOrderPrice(this._tradeLogicOrders.TrailingStopPriceDistance, this._tradeLogicOrders.Instrument);
          break;
        case "TrailingStopPriceChangeThreshold":
          this.priceUpDownTrailingStep.Price = this._tradeLogicOrders.TrailingStopPriceChangeThreshold;
          break;
        case "TrailingStopMode":
          this._moduleProperties.OrderTrailingStopMode = this._tradeLogicOrders.TrailingStopMode;
          break;
        case "AllocationKey":
          this.allocationKeySelectorOrders.SelectedAllocationKey = this._tradeLogicOrders.AllocationKey;
          this.allocationKeySelectorOrders.CheckboxPositionBuildupEnabled = this._tradeLogicOrders.AllocationKey != null;
          break;
        case "NetPosition":
          // The net amount is NaN when there is no net position. ToCover adds the net-orders
          // ToCover to the net position; because NaN propagates through addition, the result is
          // NaN if either side is missing, e.g. ToCover 100 with no net position gives NaN.
          this.amountOrder.NetPositionAmount = this._tradeLogicOrders.NetPosition == null ? double.NaN : this._tradeLogicOrders.NetPosition.Overall;
          this.amountOrder.ToCoverAmount = (this._currentNetOrders == null ? double.NaN : this._currentNetOrders.ToCover) +
                                           (this._tradeLogicOrders.NetPosition == null ? double.NaN : this._tradeLogicOrders.NetPosition.Overall);
          break;
      }
    }

    /// <summary>
    /// Chooses the instrument shown in market depth. For a stock whose price attributes lack
    /// Perfect, or whose price is DMA, the CFD instrument with the same symbol is looked up; in
    /// every other case the order instrument itself is used.
    /// </summary>
    private void SetMarketDepthInstrument()
    {
      if (this._tradeLogicOrders.Instrument != null && this._tradeLogicOrders.Instrument.Type == InstrumentTypes.Stock)
      {
        if ((this._tradeLogicOrders.PriceAttributes & PriceAttributes.Perfect) == 0 || this._tradeLogicOrders.IsDmaPrice)
        {
          marketDepth.Instrument = this.Shell.Instruments.GetInstrument(this._tradeLogicOrders.Instrument.Symbol, InstrumentTypes.Cfd);
          return;
        }
      }

      marketDepth.Instrument = this._tradeLogicOrders.Instrument;
    }

    private void TradeLogicOrders_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
    {
      if (this._tradeLogicOrders.Instrument != null)
      {
        // Sizes are cached across updates because one update may carry only the bid size or only
        // the ask size.
        foreach (FeedData data in e.UpdatedFields)
        {
          switch (data.Field)
          {
            case TradeFeedField.BidSize:
              this._bidSize = data.Value;
              break;
            case TradeFeedField.AskSize:
              this._askSize = data.Value;
              break;
          }
        }

        // Market depth is fed from here only when full depth is not supported; otherwise the
        // market-info handler supplies it.
        if (!this._tradeLogicOrders.IsMarketDepthSupported)
        {
          if (this._tradeLogicOrders.Instrument != null && this._tradeLogicOrders.Instrument.Type == InstrumentTypes.Stock)
          {
            this.SetMarketDepthInstrument();
            // Without the Perfect attribute a stock shows market prices with the cached sizes;
            // with it, dealer prices with sizes of zero.
            if ((this._tradeLogicOrders.PriceAttributes & PriceAttributes.Perfect) == 0)
            {
              this.marketDepth.Update(_tradeLogicOrders.GetMarketBid(), this._tradeLogicOrders.GetMarketAsk(), this._bidSize, this._askSize);  
            }
            else
            {
              this.marketDepth.Update(this._tradeLogicOrders.GetDealerBid(), this._tradeLogicOrders.GetDealerAsk(), 0.0, 0.0);  
            }
          }
          else
          {
            // Non-stock instruments show dealer prices with the cached sizes.
            this.marketDepth.Update(this._tradeLogicOrders.GetDealerBid(), this._tradeLogicOrders.GetDealerAsk(), this._bidSize, this._askSize);  
          }
        }
      }
    }

    /// <summary>
    /// Rescans the client's accounts. Only `_borrowingCostEnabled` is reset first; this method only
    /// ever sets `_hasDmaAccount` to true.
    /// </summary>
    private void ClientInformation_AccountsUpdated(object sender, EventArgs e)
    {
      _borrowingCostEnabled = false;

      if (_clientInformation.Accounts != null)
      {
        foreach (Account acct in _clientInformation.Accounts)
        {
          if (acct.IsDmaAccount)
          {
            _hasDmaAccount = true;
          }

          if (acct.IsBorrowingCostEnabled)
          {
            _borrowingCostEnabled = true;
          }

          // Once both flags are true, no later account can change them, so the scan stops early.
          if (_hasDmaAccount && _borrowingCostEnabled)
          {
            break;
          }
        }
      }
    }

    /// <summary>
    /// Combines both trade logics in one helper call, so the result reflects the pair rather than
    /// either alone.
    /// </summary>
    private bool IsTradeLogicPropertyChangeAllowed
    {
      get
      {
        return TradeLogicHelper.IsTradeLogicPropertyChangeAllowed(new ITradeLogic[] { this._tradeLogic, this._tradeLogicOrders });
      }
    }
    
    /// <summary>
    /// When the order trade logic supports full depth, passes the bid and ask depth with their
    /// price types and the display exchange; without that support this handler does nothing and the
    /// feed handler updates market depth instead.
    /// </summary>
    private void TradeLogicOrders_MarketInfoUpdated(object sender, EventArgs e)
    {
      if (this._tradeLogicOrders.IsMarketDepthSupported)
      {
        this.marketDepth.Update(
          this._tradeLogicOrders.BidInfo,
          this._tradeLogicOrders.AskInfo,
          this._tradeLogicOrders.GetPriceType(MarketSide.Bid),
          this._tradeLogicOrders.GetPriceType(MarketSide.Ask),
          this._tradeLogicOrders.DisplayExchangeId);
      }
    }
  }
}
