using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Adapter for <see cref="IOpenOrderItem"/>.
    /// </summary>
    public class OpenOrderItemUIAdapter : IOpenOrderItemUIAdapter, IDisposable
    {
        #region Private Variables

        /// <summary>
        /// Each control field is filled once by its Register method and stays null until then.
        /// Populate methods skip controls that are null.
        /// </summary>
        private IOpenOrderItem _openOrderItem;

        private OrderDurationSelector _orderDurationSelector = null;

        private BuySellSelector _buySellSelector = null;

        private OrderTypeSelector _orderTypeSelector = null;

        private AmountSelector _speedAmount = null;

        private IAccountSelector _accountSelector = null;

        private IInstrumentSelector _instrumentSelector = null;

        private PriceUpDown _priceUpDownOrderPrice = null;
        private TextBox _textBoxOrderPrice = null;

        private PriceUpDown _priceUpDownTrailingStopDiff = null;
        private TextBox _textBoxTrailingStopDiff = null;
        private Label _labelTrailingStopDiff = null;

        private PriceUpDown _priceUpDownTrailingStopStep = null;

        private LinkIndicator _linkIndicatorOrderPrices = null;

        private PriceUpDown _priceUpDownOrderLimitPrice = null;
        private TextBox _textBoxOrderLimitPrice = null;
        private Label _labelOrderLimitPrice = null;

        private CheckBox _showPanelCheckBox = null;

        private Controls.ValidationProvider _validationProvider = null;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="item">Underlying TradeLogic item.</param>
        public OpenOrderItemUIAdapter(IOpenOrderItem item)
            : this(item, null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="item">Underlying TradeLogic item.</param>
        /// <param name="modifier"><see cref="IOpenOrderItemUIAdapterModifier"/>.</param>
        public OpenOrderItemUIAdapter(IOpenOrderItem item, IOpenOrderItemUIAdapterModifier modifier)
        {
            // A null modifier is replaced by the pass-through one, so the Populate methods can
            // call Modifier without a check.
            Modifier = modifier ?? new OpenOrderItemNonUIModifier();

            _openOrderItem = item;
            // The item must not be null. These subscriptions keep the adapter reachable from the
            // item until Dispose removes them.
            _openOrderItem.DataRefresh += new EventHandler(openOrderItem_DataRefresh);
            _openOrderItem.PropertyChanged += new PropertyChangedEventHandler(openOrderItem_PropertyChanged);
        }

        /// <summary>
        /// Implements IDisposable interface.
        /// </summary>
        public void Dispose()
        {
            // Only the disposing path does any work. There is no finalizer, so handlers are
            // removed only through this call.
            Dispose(true);
        }

        /// <summary>
        /// Disposes of resources held in this instance.
        /// </summary>
        /// <param name="disposing">Disposing indicator.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_openOrderItem != null)
                {
                    // A new delegate for the same method and target removes the one added earlier,
                    // since delegates compare by target and method.
                    _openOrderItem.DataRefresh -= new EventHandler(openOrderItem_DataRefresh);
                    _openOrderItem.PropertyChanged -= new PropertyChangedEventHandler(openOrderItem_PropertyChanged);
                    _openOrderItem = null;
                }

                // Controls are unhooked and their references dropped, but they are not disposed
                // here.
                if (_orderDurationSelector != null)
                {
                    _orderDurationSelector.SelectionChanged -= new EventHandler<SelectorEventArgs>(OrderDurationSelector_SelectionChanged);
                    _orderDurationSelector = null;
                }

                if (_buySellSelector != null)
                {
                    _buySellSelector.SelectionChanged -= new EventHandler(BuySellSelector_SelectionChanged);
                    _buySellSelector = null;
                }

                if (_orderTypeSelector != null)
                {
                    _orderTypeSelector.SelectionChanged -= new EventHandler<SelectorEventArgs>(OrderTypeSelector_SelectionChanged);
                    _orderTypeSelector = null;
                }

                if (_speedAmount != null)
                {
                    _speedAmount.AmountSelected -= new EventHandler(SpeedAmount_AmountSelected);
                    _speedAmount = null;
                }

                // No handlers are attached to these two selectors, so they are only dropped.
                _accountSelector = null;
                _instrumentSelector = null;

                if (_priceUpDownOrderPrice != null)
                {
                    _priceUpDownOrderPrice.PriceChanged -= new EventHandler(PriceUpDownOrderPrice_PriceChanged);
                    _priceUpDownOrderPrice.PriceSelected -= new EventHandler(PriceUpDownOrderPrice_PriceSelected);
                    _priceUpDownOrderPrice = null;
                }

                if (_priceUpDownOrderLimitPrice != null)
                {
                    _priceUpDownOrderLimitPrice.PriceChanged -= new EventHandler(PriceUpDownOrderLimitPrice_PriceChanged);
                    _priceUpDownOrderLimitPrice.PriceSelected -= new EventHandler(PriceUpDownOrderLimitPrice_PriceSelected);
                    _priceUpDownOrderLimitPrice = null;
                }

                if (_priceUpDownTrailingStopDiff != null)
                {
                    _priceUpDownTrailingStopDiff.PriceChanged -= new EventHandler(PriceUpDownTrailingStopDiff_PriceChanged);
                    _priceUpDownTrailingStopDiff.PriceSelected -= new EventHandler(PriceUpDownTrailingStopDiff_PriceSelected);
                    _priceUpDownTrailingStopDiff = null;
                }

                if (_priceUpDownTrailingStopStep != null)
                {
                    _priceUpDownTrailingStopStep.PriceChanged -= new EventHandler(PriceUpDownTrailingStopStep_PriceChanged);
                    _priceUpDownTrailingStopStep.PriceSelected -= new EventHandler(PriceUpDownTrailingStopStep_PriceSelected);
                    _priceUpDownTrailingStopStep = null;
                }

                if (_linkIndicatorOrderPrices != null)
                {
                    _linkIndicatorOrderPrices.Click -= new EventHandler(LinkIndicatorOrderPrices_Click);
                    _linkIndicatorOrderPrices = null;
                }

                if (_validationProvider != null)
                {
                    // Clears the item as validator so the provider no longer holds a reference to
                    // it.
                    _validationProvider.Validator = null;
                    _validationProvider = null;
                }
            }
        }

        /// <summary>
        /// Gets the underlying open order item.
        /// </summary>
        public IOpenOrderItem OpenOrderItem
        {
            get { return _openOrderItem; }
        }

        /// <summary>
        /// Gets or sets an <see cref="IOpenOrderItemUIAdapterModifier"/>.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", Justification = "Design decision")]
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", Justification = "Design decision")]
        public IOpenOrderItemUIAdapterModifier Modifier { private get; set; }

        /// <summary>
        /// Populates all data from TradeLogic item.
        /// </summary>
        public void PopulateAll()
        {
            // Includes PopulateAmount, which can write a clipped amount back to the item, and
            // PopulateBuySell, which can move the selector to another supported pair. Populate
            // leaves both out.
            PopulateOrderType();
            PopulateBuySell(_buySellSelector);
            PopulateDuration();
            PopulateAmount(_speedAmount);
            PopulatePrice();
            PopulateStopLimitPrice();
            PopulateTrailingStopPriceDistance();
            PopulateTrailingStopPriceChangeThreshold(_priceUpDownTrailingStopStep);
            PopulateOrderPriceLinkIndicator(_linkIndicatorOrderPrices);
        }

        /// <summary>
        /// Populates all data from TradeLogic item.
        /// </summary>
        /// <remarks><para>This method does not populate all the data. In particular
        /// it does not populate the Buy/Sell selector.</para>
        /// <para>This method can be used to refresh all the data 
        /// after a <see cref="DataRefresh"/> event.</para></remarks>
        public void Populate()
        {
            //do not use PopulateAll here; it will cause unwanted recalculation
            //and unwanted amount change
            PopulateOrderType();
            PopulateDuration();
            PopulatePrice();
        }

        /// <summary>
        /// Populates order type from trade logic item.
        /// </summary>
        public void PopulateOrderType()
        {
            PopulateOrderType(_orderTypeSelector);
        }

        /// <summary>
        /// Populates order type for a given selector from trade logic item.
        /// </summary>
        /// <param name="orderTypeSelector"><see cref="OrderTypeSelector"/></param>
        protected void PopulateOrderType(OrderTypeSelector orderTypeSelector)
        {
            if (orderTypeSelector != null)
            {
                orderTypeSelector.BeginUpdate();
                // Supported types are set before the type, so the type is applied against the
                // current list.
                orderTypeSelector.SupportedOrderTypes = _openOrderItem.SupportedOrderTypes;                
                orderTypeSelector.OrderType = _openOrderItem.OrderType;
                orderTypeSelector.EndUpdate();

                // Enabled goes through Modifier. The default modifier returns the item's flag
                // unchanged.
                orderTypeSelector.Enabled = Modifier.GetOrderTypeEnabled(_openOrderItem.OrderTypeEnabled);
            }
        }

        /// <summary>
        /// Populates duration from trade logic item.
        /// </summary>
        public void PopulateDuration()
        {
            PopulateDuration(_orderDurationSelector);
        }

        /// <summary>
        /// Populates duration for a given selector from trade logic item.
        /// </summary>
        /// <param name="orderDurationSelector"><see cref="OrderDurationSelector"/></param>
        protected virtual void PopulateDuration(OrderDurationSelector orderDurationSelector)
        {
            // Nothing is done until the parent has an instrument, because the content depends on
            // its last trading date.
            if (orderDurationSelector != null &&
                _openOrderItem.Parent.Instrument != null)
            {
                //setuping up content (content based on instrument)
                orderDurationSelector.SetContent(
                    _openOrderItem.Parent.Instrument.LastTradingDate,
                    orderDurationSelector.MinDate,
                    _openOrderItem.SupportedOrderDurations,
                    _openOrderItem.SupportedOrderDurationPeriodEndDates,
                    _openOrderItem.IsOrderDurationSetByUser,
                    _openOrderItem.OrderDuration);

                orderDurationSelector.Enabled = Modifier.GetDurationEnabled(_openOrderItem.OrderDurationEnabled);
            }
        }

        /// <summary>
        /// Populates Buy/Sell selector from trade logic item.
        /// </summary>
        /// <param name="buySellSelector"><see cref="BuySellSelector"/></param>
        protected virtual void PopulateBuySell(BuySellSelector buySellSelector)
        {
            if (buySellSelector != null)
            {
                // Fallback order: keep the item's pair if it is supported, else Undefined when
                // nothing is supported, else the same side with the opposite open/close, else the
                // first supported pair. Example: an item on Buy/Close with only Buy/Open and
                // Sell/Open supported ends on Buy/Open.
                try
                {
                    buySellSelector.BeginUpdate();

                    //first, set up supported buy/sell types in order to set
                    //correct buy/sell and open/close values and keep the validity.
                    buySellSelector.SupportedBuySellTypes = _openOrderItem.SupportedBuySell;

                    //set up open/close and buy/sell
                    //first, attempt to keep unchanged open/close
                    if (buySellSelector.IsSupportedBuySellType(_openOrderItem.BuySell, _openOrderItem.OpenClose))
                    {
                        SetBuySellOpenClose(buySellSelector, _openOrderItem.BuySell, _openOrderItem.OpenClose);
                    }
                    //next, clear all if there are no supported buy/sell
                    else if (buySellSelector.SupportedBuySellTypes.Length == 0)
                    {
                        // The empty list is handled here, before the last fallback indexes element
                        // 0.
                        SetBuySellOpenClose(buySellSelector, BuySellType.Undefined, OpenCloseType.Undefined);
                    }
                    else
                    {
                        //attempt to keep the same buy/sell, but change open/close
                        OpenCloseType oppositeOpenClose = TradeHelper.OppositeOpenClose(_openOrderItem.OpenClose);
                        if (buySellSelector.IsSupportedBuySellType(_openOrderItem.BuySell, oppositeOpenClose))
                        {
                            SetBuySellOpenClose(buySellSelector, _openOrderItem.BuySell, oppositeOpenClose);
                        }
                        //finally, set the first available buy/sell
                        else
                        {
                            // The list is non-empty at this point because the empty case was
                            // handled above.
                            SetBuySellOpenClose(buySellSelector, buySellSelector.SupportedBuySellTypes[0].BuySell,
                                buySellSelector.SupportedBuySellTypes[0].OpenClose);
                        }
                    }
                }
                finally
                {
                    // EndUpdate runs in finally so an exception cannot leave the selector inside
                    // an update bracket.
                    buySellSelector.EndUpdate();
                }

                // Enabled is set after EndUpdate and passes through Modifier, which may override
                // the item's own flag.
                buySellSelector.Enabled = Modifier.GetBuySellEnabled(_openOrderItem.BuySellEnabled);
            }
        }

        /// <summary>
        /// Sets open/close and buy/sell in a selector.
        /// </summary>
        /// <param name="buySellSelector"><see cref="BuySellSelector"/></param>
        /// <param name="buySellType"><see cref="BuySellType"/></param>
        /// <param name="openCloseType"><see cref="OpenCloseType"/></param>
        private static void SetBuySellOpenClose(BuySellSelector buySellSelector, BuySellType buySellType,
            OpenCloseType openCloseType)
        {
            try
            {
                // When called from PopulateBuySell this bracket is nested inside the caller's one,
                // so it has to stay balanced.
                buySellSelector.BeginUpdate();

                //assignin buy/sell and open/close will cause two validity recalculations,
                //but this is up to the control to cache the values to save performance
                buySellSelector.BuySell = buySellType;
                buySellSelector.OpenClose = openCloseType;
            }
            finally
            {
                buySellSelector.EndUpdate();
            }
        }

        /// <summary>
        /// Populates Buy/Sell selector from trade logic item.
        /// </summary>
        public void PopulateBuySell()
        {
            PopulateBuySell(_buySellSelector);
        }

        /// <summary>
        /// Populates order price from trade logic item.
        /// </summary>
        public void PopulatePrice()
        {
            PopulatePrice(_priceUpDownOrderPrice, _textBoxOrderPrice);
        }

        /// <summary>
        /// Populates order price for a given selectors from trade logic item.
        /// </summary>
        /// <param name="priceUpDown">Order price Up/Down control.</param>
        /// <param name="textBox">Order price textbox.</param>
        protected virtual void PopulatePrice(PriceUpDown priceUpDown, TextBox textBox)
        {
            PopulatePrice(priceUpDown);
            PopulatePrice(textBox);
        }

        /// <summary>
        /// Populates order price for a given selectors from trade logic item.
        /// </summary>
        /// <param name="priceUpDown">Order price Up/Down control.</param>
        protected virtual void PopulatePrice(PriceUpDown priceUpDown)
        {
            if (priceUpDown != null)
            {
                // A missing Parent is treated as a setup error and throws, where the other
                // Populate methods simply skip. With a Parent but no TradeLogic, nothing is set.
                if (_openOrderItem.Parent != null)
                {
                    if (_openOrderItem.Parent.TradeLogic != null)
                    {
                        UIHelper.SetupPriceUpDownData(priceUpDown, _openOrderItem.Parent.Instrument, false);
                        priceUpDown.Price = _openOrderItem.Price;
                        priceUpDown.Enabled = _openOrderItem.PriceEnabled;
                        // Hidden only for a trailing stop order in DistanceOnly mode. The price
                        // text box is shown in exactly that case, so one of the two is always
                        // visible.
                        priceUpDown.Visible = _openOrderItem.TrailingStopMode != TrailingStopMode.DistanceOnly 
                            || !TradeHelper.IsTrailingStopOrder(_openOrderItem.OrderType);
                    }
                }
                else
                {
                    priceUpDown.Price = _openOrderItem.Price;
                    throw new InvalidOperationException("OpenOrderItemUIAdapter: Parent initialization missing");
                }
            }
        }

        /// <summary>
        /// Populates order price for a given selectors from trade logic item.
        /// </summary>
        /// <param name="textBox">Order price textbox.</param>
        protected virtual void PopulatePrice(TextBox textBox)
        {
            if ((textBox != null) &&
                (_openOrderItem.Parent != null) &&
                (_openOrderItem.Parent.Instrument != null))
            {
                string priceText = Formatting.FormatOrderPrice(_openOrderItem.Price, _openOrderItem.Parent.Instrument, 
                    PriceValidity.Correct);
                textBox.Text = priceText;

                // Mirror of the up/down rule: the text is shown only for a trailing stop order in
                // DistanceOnly mode.
                textBox.Visible = _openOrderItem.TrailingStopMode == TrailingStopMode.DistanceOnly
                    && TradeHelper.IsTrailingStopOrder(_openOrderItem.OrderType);
            }
        }

        /// <summary>
        /// Populates order limit price from trade logic item.
        /// </summary>
        public void PopulateStopLimitPrice()
        {
            PopulateStopLimitPrice(_priceUpDownOrderLimitPrice);
            PopulateStopLimitPrice(_textBoxOrderLimitPrice);
            UpdateStopLimitTrailingStopControls();
        }

        /// <summary>
        /// Populates order limit price for a given textbox from trade logic item.
        /// </summary>
        /// <param name="textBox">Textbox with order limit price .</param>
        protected virtual void PopulateStopLimitPrice(TextBox textBox)
        {
            if ((textBox != null) &&
                (_openOrderItem.Parent != null) &&
                (_openOrderItem.Parent.Instrument != null))
            {
                string priceText = Formatting.FormatOrderPrice(_openOrderItem.PriceLevel2, _openOrderItem.Parent.Instrument, PriceValidity.Correct);
                textBox.Text = priceText;
                // The limit text box is always hidden, but its text is still kept in step with
                // PriceLevel2.
                textBox.Visible = false;
            }
        }

        /// <summary>
        /// Populates order limit price for a given selectors from trade logic item.
        /// </summary>
        /// <param name="priceUpDown">Order limit price Up/Down control.</param>
        protected void PopulateStopLimitPrice(PriceUpDown priceUpDown)
        {
            if (_openOrderItem.Parent != null &&
                _openOrderItem.Parent.Instrument != null &&
                priceUpDown != null)
            {
                UIHelper.SetupPriceUpDownData(priceUpDown, _openOrderItem.Parent.Instrument, false);
                priceUpDown.Price = _openOrderItem.PriceLevel2;
                priceUpDown.Enabled = _openOrderItem.LimitPriceEnabled;
            }
        }

        /// <summary>
        /// Updates visibility of trailing stop/stop limit price.
        /// The visibility depends on the trailing stop controls on the order form:
        /// if there are trailing stop controls then the stop limit controls are hidden
        /// and vice versa.
        /// </summary>
        protected void UpdateStopLimitTrailingStopControls()
        {
            // Rules: the limit price label and up/down show only for StopLimit. For StopLimit
            // every trailing distance control is hidden. Otherwise the distance up/down hides only
            // for a trailing stop order in PriceOnly mode, where the distance text box shows
            // instead. For other order types the up/down stays visible, and
            // PopulateTrailingStopPriceDistance disables it.
            bool isStopLimit = _openOrderItem.OrderType == OrderType.StopLimit;
            bool isTrailingStop = TradeHelper.IsTrailingStopOrder(_openOrderItem.OrderType);

            if (_labelOrderLimitPrice != null)
            {
                _labelOrderLimitPrice.Visible = isStopLimit;
            }
            if (_priceUpDownOrderLimitPrice != null)
            {
                _priceUpDownOrderLimitPrice.Visible = isStopLimit;
            }

            if (_labelTrailingStopDiff != null)
            {
                _labelTrailingStopDiff.Visible = !isStopLimit;
            }
            if (_priceUpDownTrailingStopDiff != null)
            {
                if (isStopLimit)
                {
                    _priceUpDownTrailingStopDiff.Visible = false;
                }
                else
                {
                    _priceUpDownTrailingStopDiff.Visible = !isTrailingStop
                        || _openOrderItem.TrailingStopMode != TrailingStopMode.PriceOnly;
                }
            }
            if (_textBoxTrailingStopDiff != null)
            {
                if (isStopLimit)
                {
                    _textBoxTrailingStopDiff.Visible = false;
                }
                else
                {
                    _textBoxTrailingStopDiff.Visible = isTrailingStop
                        && _openOrderItem.TrailingStopMode == TrailingStopMode.PriceOnly;
                }
            }
        }

        /// <summary>
        /// Updates the base prices for trailing stop price distance controls.
        /// </summary>
        public void UpdateTrailingStopControls()
        {
            if (_priceUpDownTrailingStopDiff != null)
            {
                // Distance and step controls measure from the order price. They are rebased
                // whenever Price, BuySell/OpenClose or OrderType changes.
                _priceUpDownTrailingStopDiff.BasePrice = _openOrderItem.Price;
                // The direction depends on both side and order type, which is why a BuySell change
                // also calls this method.
                _priceUpDownTrailingStopDiff.DistancePriceDirection =
                    PriceHelper.GetPriceDistanceDirection(_openOrderItem.BuySell, _openOrderItem.OrderType);
            }
            if (_priceUpDownTrailingStopStep != null)
            {
                _priceUpDownTrailingStopStep.BasePrice = _openOrderItem.Price;
            }
        }

        /// <summary>
        /// Populates trailing stop price distance from trade logic item.
        /// </summary>
        public void PopulateTrailingStopPriceDistance()
        {
            PopulateTrailingStopPriceDistance(_priceUpDownTrailingStopDiff);
            PopulateTrailingStopPriceDistance(_textBoxTrailingStopDiff);
            UpdateStopLimitTrailingStopControls();
        }

        /// <summary>
        /// Populates trailing stop price distance for a given selectors from trade logic item.
        /// </summary>
        /// <param name="priceUpDown">Trailing stop price distance Up/Down control.</param>
        protected virtual void PopulateTrailingStopPriceDistance(PriceUpDown priceUpDown)
        {
            if (priceUpDown != null)
            {
                UIHelper.SetupPriceUpDownData(priceUpDown, _openOrderItem.Parent.Instrument, false);
                priceUpDown.Price = _openOrderItem.TrailingStopPriceDistance;
                // Enabled only while prices are editable and the order is a trailing stop. For
                // other order types the control can stay visible but disabled.
                priceUpDown.Enabled = _openOrderItem.PriceEnabled &&
                    TradeHelper.IsTrailingStopOrder(_openOrderItem.OrderType);
                UpdateStopLimitTrailingStopControls();
            }
        }

        /// <summary>
        /// Populates trailing stop price distance for a given selectors from trade logic item.
        /// </summary>
        /// <param name="textBox">Trailing stop price distance textbox.</param>
        protected virtual void PopulateTrailingStopPriceDistance(TextBox textBox)
        {
            if ((textBox != null) &&
                (_openOrderItem.Parent != null) &&
                (_openOrderItem.Parent.Instrument != null))
            {
                string priceText = Formatting.FormatOrderPrice(_openOrderItem.TrailingStopPriceDistance,
                    _openOrderItem.Parent.Instrument, PriceValidity.Correct);
                textBox.Text = priceText;
                UpdateStopLimitTrailingStopControls();
            }
        }

        /// <summary>
        /// Populates trailing stop price change threshold from trade logic item.
        /// </summary>
        public void PopulateTrailingStopPriceChangeThreshold()
        {
            PopulateTrailingStopPriceChangeThreshold(_priceUpDownTrailingStopStep);
        }

        /// <summary>
        /// Populates trailing stop price change threshold for a given selectors 
        /// from trade logic item.
        /// </summary>
        /// <param name="priceUpDown">Trailing stop price change threshold Up/Down control.</param>
        public void PopulateTrailingStopPriceChangeThreshold(PriceUpDown priceUpDown)
        {
            if (priceUpDown != null)
            {
                UIHelper.SetupPriceUpDownData(priceUpDown, _openOrderItem.Parent.Instrument, false);
                priceUpDown.Price = _openOrderItem.TrailingStopPriceChangeThreshold;
                // Same enabling rule as the distance control: editable prices and a trailing stop
                // order type.
                priceUpDown.Enabled = _openOrderItem.PriceEnabled &&
                    TradeHelper.IsTrailingStopOrder(_openOrderItem.OrderType);
            }
        }

        /// <summary>
        /// Sets up visual representation of trailing stop mode.
        /// </summary>
        /// <param name="linkIndicator">Link indicator control.</param>
        protected void PopulateOrderPriceLinkIndicator(LinkIndicator linkIndicator)
        {
            if (linkIndicator != null)
            {
                // Linked is shown only in Normal mode. DistanceOnly and PriceOnly both show the
                // Normal state.
                linkIndicator.State = _openOrderItem.TrailingStopMode != TrailingStopMode.Normal ?
                    LinkIndicatorState.Normal : LinkIndicatorState.Linked;
                // The mode only matters for trailing stop orders, so the indicator is enabled only
                // for them.
                linkIndicator.Enabled = TradeHelper.IsTrailingStopOrder(_openOrderItem.OrderType);
            }
        }

        /// <summary>
        /// Populates amount from trade logic item.
        /// </summary>
        /// <param name="speedAmount">Amount selector control.</param>
        public void PopulateAmount(AmountSelector speedAmount)
        {
            if (speedAmount != null)
            {
                // The maximum is read from the trade logic on every call, so a changed limit takes
                // effect at the next populate.
                speedAmount.Maximum = _openOrderItem.Parent.TradeLogic.MaxAmount;

                if (_openOrderItem.Amount <= speedAmount.Maximum)
                {
                    speedAmount.Amount = _openOrderItem.Amount;
                }
                else
                {
                    speedAmount.Amount = speedAmount.Maximum;
                    // The maximum is also written back to the item, so the item never holds more
                    // than the control can show. Example: maximum 1000 and item amount 1500 gives
                    // 1000 in both. If SetAmount raises an Amount change, the re-entrant call
                    // finds 1000 within the maximum and writes nothing more.
                    _openOrderItem.SetAmount(speedAmount.Amount, AmountInputFormat.Plain);
                }
            }
        }

        /// <summary>
        /// Populates values of cost/proceeds.
        /// </summary>
        /// <param name="textBoxCost">Text box where value is to be displayed.</param>
        /// <param name="labelCost">Label with name of value.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public virtual void PopulateEstimatedCost(TextBox textBoxCost, Label labelCost)
        {
            if (textBoxCost == null || _openOrderItem.Parent == null || _openOrderItem.Parent.Instrument == null)
            {
                return;
            }

            TradeLogicHelper.PopulateEstimatedCost(textBoxCost, labelCost, _openOrderItem.Cost, 
                _openOrderItem.Parent.Instrument.Currency, _openOrderItem.PriceValidity, _openOrderItem.PriceValidity != PriceValidity.Valid);

            //hide Correct Cost for Forex (bug 18910)
            if (_openOrderItem is ForexOpenOrderItem && _openOrderItem.PriceValidity != PriceValidity.Valid)
            {
                // For a Forex item whose price is not Valid, cost and label are shown only when
                // cost is positive. A zero or negative cost hides both. In every other case
                // visibility is left to the helper.
                bool enabled = _openOrderItem.Cost > 0;
                textBoxCost.Visible = enabled;

                if (labelCost != null)
                {
                    labelCost.Visible = enabled;
                }
            }
        }

        /// <summary>
        /// Populates values of cost/proceeds.
        /// </summary>
        /// <param name="textBoxTotal">Text box where value is to be displayed.</param>
        /// <param name="labelTotal">Label with name of value.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public virtual void PopulateEstimatedTotal(TextBox textBoxTotal, Label labelTotal)
        {
            if (textBoxTotal == null || _openOrderItem.Parent == null || _openOrderItem.Parent.Instrument == null)
            {
                return;
            }

            // Unlike the other estimates, the last argument here is true only when PriceValidity
            // is Correct.
            TradeLogicHelper.PopulateNominalValue(textBoxTotal, null, _openOrderItem.TotalOrNominalValue, 
                _openOrderItem.Parent.Instrument.Currency, _openOrderItem.PriceValidity, _openOrderItem.PriceValidity == PriceValidity.Correct);
        }

        /// <summary>
        /// Enables or disables access to amount control.
        /// </summary>
        /// <param name="enabled">Indicates whether the control should be enabled.</param>
        public void SetAccessToAmount(bool enabled)
        {
            // Call only after RegisterSpeedAmountControl, because the control field is used here
            // directly.
            _speedAmount.Enabled = enabled;
        }

        /// <summary>
        /// Populates values of estimated interest.
        /// </summary>
        /// <param name="textBoxInterest">Text box where value is to be displayed.</param>
        /// <param name="labelInterest">Label with name of value.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void PopulateEstimatedInterest(
            TextBox textBoxInterest,
            Label labelInterest)
        {
            // Only CFD items carry interest. For other item types the controls are left untouched.
            if (textBoxInterest == null ||
                !(_openOrderItem is CfdOpenOrderItem) || 
                _openOrderItem.Parent.Instrument == null)
            {
                return;
            }

            //decimal places is determined by interest value
            double interest = (_openOrderItem as CfdOpenOrderItem).Interest;
            // Two decimals from 0.01 up in magnitude, otherwise three, so small amounts still show
            // a digit. Example: 0.004 at two places would read 0.00, so it gets three. 12.5 and
            // -0.01 both get two.
            int precision = Math.Abs(interest) >= 0.01 ? 2 : 3;

            TradeLogicHelper.PopulateEstimatedInterest(textBoxInterest, labelInterest,
                (_openOrderItem as CfdOpenOrderItem).Interest, _openOrderItem.Parent.Instrument.Currency,
                precision, _openOrderItem.PriceValidity, _openOrderItem.PriceValidity != PriceValidity.Valid);
        }

        /// <summary>
        /// Populates values of borrowing cost.
        /// </summary>
        /// <param name="textboxBorrowingCost">Text box where value is to be displayed.</param>
        /// <param name="labelBorrowingCost">Label with name of value.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void PopulateBorrowingCost(TextBox textboxBorrowingCost, Label labelBorrowingCost)
        {
            if (textboxBorrowingCost == null ||
                !(_openOrderItem is CfdOpenOrderItem) ||
                _openOrderItem.Parent == null ||
                _openOrderItem.Parent.Instrument == null)
            {
                return;
            }

            // The last argument is true only for a Buy order whose price is not Valid.
            TradeLogicHelper.PopulateBorrowingCost(textboxBorrowingCost, labelBorrowingCost,
                (_openOrderItem as CfdOpenOrderItem).BorrowingCost, _openOrderItem.Parent.Instrument.Currency,
                _openOrderItem.PriceValidity, _openOrderItem.PriceValidity != PriceValidity.Valid && _openOrderItem.BuySell == BuySellType.Buy);
        }

        /// <summary>
        /// Populates values of estimated cfd price.
        /// </summary>
        /// <param name="textBoxCFD">Text box where value is to be displayed.</param>
        /// <param name="labelCFD">Label with name of value.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void PopulateEstimatedCFDPrice(TextBox textBoxCFD, Label labelCFD)
        {
            // Both controls are required because the label's visibility is always set below.
            if (textBoxCFD == null || labelCFD == null ||
                !(_openOrderItem is CfdOpenOrderItem) ||
                _openOrderItem.Parent == null ||
                _openOrderItem.Parent.Instrument == null)
            {
                return;
            }

            // The estimated CFD price is shown only when the trade logic is a CfdTradeLogic
            // reporting a dirty price. Otherwise the text is cleared and both controls are hidden.
            CfdTradeLogic tradeLogic = _openOrderItem.Parent.TradeLogic as CfdTradeLogic;
            if (tradeLogic != null && tradeLogic.IsDirtyPrice)
            {
                textBoxCFD.Text = Formatting.FormatMarketPrice((_openOrderItem as CfdOpenOrderItem).EstimatedCfdPrice,
                    _openOrderItem.Parent.Instrument, tradeLogic.IsDmaPrice, _openOrderItem.PriceValidity);
                textBoxCFD.Visible = true;
                labelCFD.Visible = true;
            }
            else
            {
                textBoxCFD.Text = "";
                textBoxCFD.Visible = false;
                labelCFD.Visible = false;
            }
        }

        /// <summary>
        /// Populates values of margin.
        /// </summary>
        /// <param name="textBoxInitialMargin">Text box where value of the initial margin is to be displayed.</param>
        /// <param name="textBoxMaintenanceMargin">Text box where value of the initial margin is to be displayed.</param>
        public void PopulateMargin(TextBox textBoxInitialMargin, TextBox textBoxMaintenanceMargin)
        {
            if (_openOrderItem.Parent == null || _openOrderItem.Parent.Instrument == null)
            {
                return;
            }

            // Futures fill both boxes, from InitialMargin and MaintenanceMargin. CFDs fill only
            // the maintenance box, from Margin. Other item types change nothing, and either box
            // may be null.
            if (_openOrderItem is FuturesOpenOrderItem)
            {
                FuturesOpenOrderItem futuresOpenOrderItem = _openOrderItem as FuturesOpenOrderItem;

                if (textBoxInitialMargin != null)
                {
                    TradeLogicHelper.PopulateMargin(textBoxInitialMargin, null,
                        futuresOpenOrderItem.InitialMargin, _openOrderItem.Parent.Instrument.Currency,
                        _openOrderItem.PriceValidity, _openOrderItem.PriceValidity != PriceValidity.Valid);
                }

                if (textBoxMaintenanceMargin != null)
                {
                    TradeLogicHelper.PopulateMargin(textBoxMaintenanceMargin, null,
                        futuresOpenOrderItem.MaintenanceMargin, _openOrderItem.Parent.Instrument.Currency,
                        _openOrderItem.PriceValidity, _openOrderItem.PriceValidity != PriceValidity.Valid);
                }
            }
            else if (_openOrderItem is CfdOpenOrderItem)
            {
                if (textBoxMaintenanceMargin != null)
                {
                    CfdOpenOrderItem cfdOpenOrderItem = _openOrderItem as CfdOpenOrderItem;

                    TradeLogicHelper.PopulateMargin(textBoxMaintenanceMargin, null,
                        cfdOpenOrderItem.Margin, _openOrderItem.Parent.Instrument.Currency,
                        _openOrderItem.PriceValidity, _openOrderItem.PriceValidity != PriceValidity.Valid);
                }
            }
        }

        /// <summary>
        /// Updates net position controls.
        /// </summary>
        /// <param name="netPosition"></param>
        public void UpdateNetPositionControls(double netPosition)
        {
            if (_speedAmount != null)
            {
                _speedAmount.NetPositionAmount = netPosition;
            }
        }

        /// <summary>
        /// Updates to cover controls.
        /// </summary>
        /// <param name="toCover"></param>
        public void UpdateToCoverControls(double toCover)
        {
            if (_speedAmount != null)
            {
                _speedAmount.ToCoverAmount = toCover;
            }
        }

        /// <summary>
        /// Registers validation provider.
        /// </summary>
        /// <param name="provider">Validation provider.</param>
        public void RegisterValidationProvider(ValidationProvider provider)
        {
            // Validation mappings are added only by Register calls made after this one, so the
            // provider has to be registered before any control. A control registered earlier gets
            // no error icon. Only the first provider is kept and later calls are ignored.
            if (_validationProvider == null)
            {
                _validationProvider = provider;
                _validationProvider.Validator = _openOrderItem;
            }
        }

        /// <summary>
        /// Registers Buy/Sell selector.
        /// </summary>
        /// <param name="buySellSelector">Buy/sell selector.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void RegisterBuySellSelector(BuySellSelector buySellSelector)
        {
            // Only the first registration counts and later calls are ignored. Removing the handler
            // before adding it keeps a single subscription even if it was already attached. The
            // other Register methods follow the same pattern.
            if (_buySellSelector == null)
            {
                _buySellSelector = buySellSelector;

                _buySellSelector.SelectionChanged -= new EventHandler(BuySellSelector_SelectionChanged);
                _buySellSelector.SelectionChanged += new EventHandler(BuySellSelector_SelectionChanged);

                if (_validationProvider != null)
                {
                    // The key names the item property whose validation errors are shown on this
                    // control.
                    _validationProvider.AddMapping("BuySell", _buySellSelector, ErrorIconAlignment.MiddleLeft, 2);
                }
            }
        }

        /// <summary>
        /// Registers order type selector.
        /// </summary>
        /// <param name="orderTypeSelector">OrderTypeSelector.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void RegisterOrderTypeSelector(OrderTypeSelector orderTypeSelector)
        {
            if (_orderTypeSelector == null)
            {
                _orderTypeSelector = orderTypeSelector;

                _orderTypeSelector.SelectionChanged -= new EventHandler<SelectorEventArgs>(OrderTypeSelector_SelectionChanged);
                _orderTypeSelector.SelectionChanged += new EventHandler<SelectorEventArgs>(OrderTypeSelector_SelectionChanged);

                if (_validationProvider != null)
                {
                    _validationProvider.AddMapping("OrderType", _orderTypeSelector,
                        ErrorIconAlignment.MiddleLeft, 2);
                }
            }
        }

        /// <summary>
        /// Registers duration control.
        /// </summary>
        /// <param name="orderDurationSelector">OrderDurationSelector.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void RegisterDurationControl(OrderDurationSelector orderDurationSelector)
        {
            if (_orderDurationSelector == null)
            {
                _orderDurationSelector = orderDurationSelector;

                _orderDurationSelector.SelectionChanged -= new EventHandler<SelectorEventArgs>(OrderDurationSelector_SelectionChanged);
                _orderDurationSelector.SelectionChanged += new EventHandler<SelectorEventArgs>(OrderDurationSelector_SelectionChanged);

                if (_validationProvider != null)
                {
                    _validationProvider.AddMapping("OrderDuration", _orderDurationSelector, ErrorIconAlignment.MiddleLeft, 2);
                }
            }
        }

        /// <summary>
        /// The control is only hidden. It is neither stored nor populated.
        /// </summary>
        public void RegisterProfitLossControl(NumericUpDown numericUpDownOrderLossProfit)
        {
            numericUpDownOrderLossProfit.Visible = false;
        }

        /// <summary>
        /// Registers speed amount control.
        /// </summary>
        /// <param name="speedAmount">Amount selector control.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void RegisterSpeedAmountControl(AmountSelector speedAmount)
        {
            if (_speedAmount == null)
            {
                _speedAmount = speedAmount;

                _speedAmount.AmountSelected -= new EventHandler(SpeedAmount_AmountSelected);
                _speedAmount.AmountSelected += new EventHandler(SpeedAmount_AmountSelected);

                if (_validationProvider != null)
                {
                    _validationProvider.AddMapping("Amount", _speedAmount, ErrorIconAlignment.MiddleLeft, 2);
                }
            }
        }

        /// <summary>
        /// Registers account selector control.
        /// </summary>
        /// <param name="instrumentSelector"><see cref="IInstrumentSelector"/>.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void RegisterInstrumentSelectorControl(IInstrumentSelector instrumentSelector)
        {
            // This check runs before the first-registration test, so a non-control argument always
            // throws, including null.
            if (instrumentSelector is Control == false)
            {
                throw new ArgumentException("instrumentSelector must be a Control",
                    "instrumentSelector");
            }

            if (_instrumentSelector == null)
            {
                _instrumentSelector = instrumentSelector;

                if (_validationProvider != null)
                {
                    _validationProvider.AddMapping("Instrument", (Control)_instrumentSelector,
                        ErrorIconAlignment.MiddleLeft, 2);
                }
            }
        }

        /// <summary>
        /// Registers account selector control.
        /// </summary>
        /// <param name="accountSelector"><see cref="IAccountSelector"/>.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void RegisterAccountSelectorControl(IAccountSelector accountSelector)
        {
            // As for the instrument selector, a non-control or null argument throws even if a
            // selector is already registered.
            if (accountSelector is Control == false)
            {
                throw new ArgumentException("accountSelector must be a Control",
                    "accountSelector");
            }

            if (_accountSelector == null)
            {
                _accountSelector = accountSelector;

                if (_validationProvider != null)
                {
                    _validationProvider.AddMapping("Account", (Control)_accountSelector,
                        ErrorIconAlignment.MiddleLeft, 2);
                }
            }
        }

        /// <summary>
        /// Registers order price control.
        /// </summary>
        /// <param name="priceUpDown">Order price Up/Down control.</param>
        public void RegisterPriceControl(PriceUpDown priceUpDown)
        {
            // Without a text box, PopulatePrice skips the text part, so the DistanceOnly price
            // text is never shown.
            RegisterPriceControl(priceUpDown, null);
        }

        /// <summary>
        /// Registers order price control.
        /// </summary>
        /// <param name="priceUpDown">Order price Up/Down control.</param>
        /// <param name="textBoxPrice">Order price textbox.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void RegisterPriceControl(PriceUpDown priceUpDown, TextBox textBoxPrice)
        {
            if (_priceUpDownOrderPrice == null)
            {
                _priceUpDownOrderPrice = priceUpDown;

                _priceUpDownOrderPrice.PriceChanged -= new EventHandler(PriceUpDownOrderPrice_PriceChanged);
                _priceUpDownOrderPrice.PriceChanged += new EventHandler(PriceUpDownOrderPrice_PriceChanged);

                _priceUpDownOrderPrice.PriceSelected -= new EventHandler(PriceUpDownOrderPrice_PriceSelected);
                _priceUpDownOrderPrice.PriceSelected += new EventHandler(PriceUpDownOrderPrice_PriceSelected);

                _textBoxOrderPrice = textBoxPrice;

                if (_validationProvider != null)
                {
                    _validationProvider.AddMapping("OrderPrice", _priceUpDownOrderPrice,
                        ErrorIconAlignment.MiddleLeft, 2);
                }
            }
        }

        /// <summary>
        /// Registers order limit price control.
        /// </summary>
        /// <param name="priceUpDown">Order price Up/Down control.</param>
        public void RegisterLimitPriceControl(PriceUpDown priceUpDown)
        {
            RegisterLimitPriceControl(priceUpDown, null, null);
        }

        /// <summary>
        /// Registers order limit price control.
        /// </summary>
        /// <param name="priceUpDown">Order price Up/Down control.</param>
        /// <param name="textBox">Textbox with order price.</param>
        /// <param name="label">Label with order price name.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void RegisterLimitPriceControl(PriceUpDown priceUpDown, TextBox textBox, Label label)
        {
            if (_priceUpDownOrderLimitPrice == null)
            {
                _priceUpDownOrderLimitPrice = priceUpDown;

                _priceUpDownOrderLimitPrice.PriceChanged -= new EventHandler(PriceUpDownOrderLimitPrice_PriceChanged);
                _priceUpDownOrderLimitPrice.PriceChanged += new EventHandler(PriceUpDownOrderLimitPrice_PriceChanged);

                _priceUpDownOrderLimitPrice.PriceSelected -= new EventHandler(PriceUpDownOrderLimitPrice_PriceSelected);
                _priceUpDownOrderLimitPrice.PriceSelected += new EventHandler(PriceUpDownOrderLimitPrice_PriceSelected);

                _textBoxOrderLimitPrice = textBox;
                _labelOrderLimitPrice = label;

                if (_validationProvider != null)
                {
                    _validationProvider.AddMapping("PriceLevel2", _priceUpDownOrderLimitPrice,
                        ErrorIconAlignment.MiddleLeft, 2);
                }
            }
        }

        /// <summary>
        /// Sets up the control that set trailing stop price distance (from market price).
        /// </summary>
        /// <param name="priceUpDown"><see cref="PriceUpDown"/> control.</param>
        public void RegisterTrailingStopDiffControl(PriceUpDown priceUpDown)
        {
            RegisterTrailingStopDiffControl(priceUpDown, null, null);
        }

        /// <summary>
        /// Sets up the control that set trailing stop price distance (from market price).
        /// </summary>
        ///  /// <param name="priceUpDown"><see cref="PriceUpDown"/> control.</param>
        /// <param name="textBox">Textbox with order price.</param>
        public void RegisterTrailingStopDiffControl(PriceUpDown priceUpDown, TextBox textBox)
        {
            RegisterTrailingStopDiffControl(priceUpDown, textBox, null);
        }

        /// <summary>
        /// Sets up the control that set trailing stop price distance (from market price).
        /// </summary>
        ///  /// <param name="priceUpDown"><see cref="PriceUpDown"/> control.</param>
        /// <param name="textBox">Textbox with order price.</param>
        /// <param name="label">Label with order price name.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public void RegisterTrailingStopDiffControl(PriceUpDown priceUpDown, TextBox textBox, Label label)
        {
            if (_priceUpDownTrailingStopDiff == null)
            {
                _priceUpDownTrailingStopDiff = priceUpDown;

                _priceUpDownTrailingStopDiff.PriceChanged -= new EventHandler(PriceUpDownTrailingStopDiff_PriceChanged);
                _priceUpDownTrailingStopDiff.PriceChanged += new EventHandler(PriceUpDownTrailingStopDiff_PriceChanged);

                _priceUpDownTrailingStopDiff.PriceSelected -= new EventHandler(PriceUpDownTrailingStopDiff_PriceSelected);
                _priceUpDownTrailingStopDiff.PriceSelected += new EventHandler(PriceUpDownTrailingStopDiff_PriceSelected);

                _textBoxTrailingStopDiff = textBox;
                _labelTrailingStopDiff = label;

                if (_validationProvider != null)
                {
                    _validationProvider.AddMapping("TrailingStopPriceDistance", _priceUpDownTrailingStopDiff,
                        ErrorIconAlignment.MiddleLeft, 2);
                }
            }
        }

        /// <summary>
        /// Sets up the control that set trailing stop price distance (from market price).
        /// </summary>
        /// <param name="priceUpdown"><see cref="PriceUpDown"/> control.</param>
        public void RegisterTrailingStopStepControl(PriceUpDown priceUpdown)
        {
            if (_priceUpDownTrailingStopStep == null)
            {
                _priceUpDownTrailingStopStep = priceUpdown;

                _priceUpDownTrailingStopStep.PriceChanged -= new EventHandler(PriceUpDownTrailingStopStep_PriceChanged);
                _priceUpDownTrailingStopStep.PriceChanged += new EventHandler(PriceUpDownTrailingStopStep_PriceChanged);

                _priceUpDownTrailingStopStep.PriceSelected -= new EventHandler(PriceUpDownTrailingStopStep_PriceSelected);
                _priceUpDownTrailingStopStep.PriceSelected += new EventHandler(PriceUpDownTrailingStopStep_PriceSelected);

                if (_validationProvider != null)
                {
                    _validationProvider.AddMapping("TrailingStopPriceChangeThreshold", _priceUpDownTrailingStopStep,
                        ErrorIconAlignment.MiddleLeft, 2);
                }
            }
        }

        /// <summary>
        /// Registers link indicator (for tight/loose/off link of Limit and Stop prices
        /// in trailing stop orders).
        /// </summary>
        /// <param name="linkIndicator"><see cref="LinkIndicator"/> control.</param>
        public void RegisterOrderPriceLinkIndicator(LinkIndicator linkIndicator)
        {
            if (_linkIndicatorOrderPrices == null)
            {
                _linkIndicatorOrderPrices = linkIndicator;

                _linkIndicatorOrderPrices.Click -= new EventHandler(LinkIndicatorOrderPrices_Click);
                _linkIndicatorOrderPrices.Click += new EventHandler(LinkIndicatorOrderPrices_Click);
            }
        }

        /// <summary>
        /// Registers Show Protection Panel checkbox in order to display verification errors on it.
        /// </summary>
        /// <param name="takeProfit">Checkbox for showhiding a panel with protection orders.</param>
        public void RegisterShowPanelCheckBox(CheckBox takeProfit)
        {
            if (_showPanelCheckBox == null)
            {
                _showPanelCheckBox = takeProfit;     
            }

            // BuySell errors are also shown on this checkbox, at its right edge.
            if (_validationProvider != null)
            {
                _validationProvider.AddMapping("BuySell", _showPanelCheckBox, ErrorIconAlignment.MiddleRight, 2);
            }
        }

        #region SelectionChanged event handlers

        private void BuySellSelector_SelectionChanged(object sender, EventArgs e)
        {
            _openOrderItem.Parent.OnUserMessage(string.Empty, MessageType.Info);

            // Both selector values are read before the item is touched. Changing the item's
            // BuySell or OpenClose can raise PropertyChanged, which repopulates this same selector
            // and may move it to another pair partway through.
            OpenCloseType oppositeOpenClose = _buySellSelector.OpenClose;
            BuySellType oppositeBuySell = _buySellSelector.BuySell;

            try
            {
                // Both values are applied inside one BeginChanges/EndChanges bracket so the item
                // takes them as one change. EndChanges runs in finally even if an assignment
                // throws.
                _openOrderItem.BeginChanges();

                _openOrderItem.OpenClose = oppositeOpenClose;
                _openOrderItem.BuySell = oppositeBuySell;
            }
            finally
            {
                _openOrderItem.EndChanges(false);
            }
        }

        private void SpeedAmount_AmountSelected(object sender, EventArgs e)
        {
            _openOrderItem.Parent.OnUserMessage(string.Empty, MessageType.Info);

            _openOrderItem.SetAmount(_speedAmount.Amount, AmountInputFormat.Plain);
        }

        private void OrderTypeSelector_SelectionChanged(object sender, SelectorEventArgs e)
        {
            _openOrderItem.Parent.OnUserMessage(string.Empty, MessageType.Info);

            OrderType orderType = _orderTypeSelector.OrderType;
            // The comparison stops a selector change that only echoes the item from calling
            // SetOrderType again. An example is a change raised while PopulateOrderType writes the
            // type back.
            if (_openOrderItem.OrderType != orderType)
            {
                _openOrderItem.SetOrderType(orderType, e.UserInteraction);
            }
        }

        private void OrderDurationSelector_SelectionChanged(object sender, SelectorEventArgs e)
        {
            _openOrderItem.Parent.OnUserMessage(string.Empty, MessageType.Info);

            // If the selector holds a combination that the OrderDuration constructor rejects, the
            // item is left unchanged and the selector is refilled from the item's current
            // duration.
            try
            {
                //e in this argument doesn't work, because constructor throws exception if the
                //argument is invalid
                OrderDuration orderDuration = new OrderDuration(_orderDurationSelector.Duration, _orderDurationSelector.Date,
                    _orderDurationSelector.DurationPeriod);

                // The user-interaction flag is passed on so the item can tell a user choice from a
                // programmatic one.
                _openOrderItem.SetOrderDuration(orderDuration, e.UserInteraction);
            }
            catch (ArgumentException)
            {
                //error is caused by invalid duration period
                //the reason can be that LastTradingDate is less than MinDate
                //f.e. when we switch to the instrument with later lastTradingDate
                PopulateDuration(_orderDurationSelector);
            }
        }

        private void PriceUpDownOrderPrice_PriceChanged(object sender, EventArgs e)
        {
            // PriceChanged writes the value through without the user flag. Only PriceSelected
            // marks the price as set by the user.
            _openOrderItem.Price = _priceUpDownOrderPrice.Price;
        }

        private void PriceUpDownOrderPrice_PriceSelected(object sender, EventArgs e)
        {
            _openOrderItem.Parent.OnUserMessage(string.Empty, MessageType.Info);

            double newValue = _priceUpDownOrderPrice.Price;
            if (_openOrderItem.Price != newValue)
            {
                // The flag is set before the price so that anything reacting to the Price change
                // already sees a user-set price. An unchanged value touches neither, so selecting
                // the same price does not mark it as set by the user.
                _openOrderItem.IsPriceSetByUser = true;

                _openOrderItem.Price = newValue;
            }
        }

        /// <summary>
        /// Limit price, trailing distance and step have no user-set flag, so the changed and
        /// selected handlers for them both write straight through.
        /// </summary>
        private void PriceUpDownOrderLimitPrice_PriceChanged(object sender, EventArgs e)
        {
            _openOrderItem.PriceLevel2 = _priceUpDownOrderLimitPrice.Price;
        }

        private void PriceUpDownOrderLimitPrice_PriceSelected(object sender, EventArgs e)
        {
            _openOrderItem.Parent.OnUserMessage(string.Empty, MessageType.Info);

            _openOrderItem.PriceLevel2 = _priceUpDownOrderLimitPrice.Price;
        }

        private void PriceUpDownTrailingStopDiff_PriceChanged(object sender, EventArgs e)
        {
            _openOrderItem.TrailingStopPriceDistance = _priceUpDownTrailingStopDiff.Price;
        }

        private void PriceUpDownTrailingStopDiff_PriceSelected(object sender, EventArgs e)
        {
            _openOrderItem.Parent.OnUserMessage(string.Empty, MessageType.Info);

            _openOrderItem.TrailingStopPriceDistance = _priceUpDownTrailingStopDiff.Price;
        }

        private void PriceUpDownTrailingStopStep_PriceChanged(object sender, EventArgs e)
        {
            _openOrderItem.TrailingStopPriceChangeThreshold = _priceUpDownTrailingStopStep.Price;
        }

        private void PriceUpDownTrailingStopStep_PriceSelected(object sender, EventArgs e)
        {
            _openOrderItem.Parent.OnUserMessage(string.Empty, MessageType.Info);

            _openOrderItem.TrailingStopPriceChangeThreshold = _priceUpDownTrailingStopStep.Price;
        }

        private void LinkIndicatorOrderPrices_Click(object sender, EventArgs e)
        {
            // Each click moves one step, Normal to DistanceOnly to PriceOnly and back to Normal.
            // Any other mode returns to Normal. If the item raises a TrailingStopMode change, the
            // handler below refreshes the indicator and both price groups.
            TrailingStopMode mode = _openOrderItem.TrailingStopMode;
            switch (mode)
            {
                case TrailingStopMode.Normal:
                    mode = TrailingStopMode.DistanceOnly;
                    break;

                case TrailingStopMode.DistanceOnly:
                    mode = TrailingStopMode.PriceOnly;
                    break;

                default:
                    mode = TrailingStopMode.Normal;
                    break;
            }
            _openOrderItem.TrailingStopMode = mode;
        }

        /// <summary>
        /// Handles <see cref="IOpenOrderItem.DataRefresh"/> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void openOrderItem_DataRefresh(object sender, EventArgs e)
        {
            // Only duration and order type are refreshed. Price, amount and buy/sell keep their
            // current values.
            PopulateDuration();
            PopulateOrderType();
        }

        /// <summary>
        /// Handles <see cref="IOpenOrderItem.PropertyChanged"/> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void openOrderItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The cases are item property names given as strings. If a property is renamed, its
            // case stops matching without any error.
            switch (e.PropertyName)
            {
                case "Amount":
                    PopulateAmount(_speedAmount);
                    break;
                case "OpenClose":
                case "BuySell":
                    PopulateBuySell(_buySellSelector);
                    // The distance direction depends on the side, so the trailing controls are
                    // rebased as well.
                    UpdateTrailingStopControls();
                    break;
                case "OrderType":
                case "SupportedOrderTypes":
                    // Order type decides price visibility, stop limit versus trailing controls,
                    // the link indicator and enabling, so all of them are refreshed.
                    PopulatePrice();
                    PopulateTrailingStopPriceDistance();
                    PopulateOrderType();
                    PopulateOrderPriceLinkIndicator(_linkIndicatorOrderPrices);
                    UpdateStopLimitTrailingStopControls();
                    UpdateTrailingStopControls();
                    PopulateTrailingStopPriceChangeThreshold();
                    break;
                case "OrderDuration":
                    PopulateDuration();
                    break;
                case "Price":
                    PopulatePrice();
                    UpdateTrailingStopControls();
                    break;
                case "PriceLevel2":
                    PopulateStopLimitPrice();
                    break;
                case "TrailingStopPriceDistance":
                    PopulateTrailingStopPriceDistance();
                    break;
                case "TrailingStopPriceChangeThreshold":
                    PopulateTrailingStopPriceChangeThreshold(_priceUpDownTrailingStopStep);
                    break;
                case "PriceEnabled":
                    // Only the order price up/down follows PriceEnabled here. The trailing
                    // controls pick it up on their next populate.
                    if (_priceUpDownOrderPrice != null)
                    {
                        _priceUpDownOrderPrice.Enabled = _openOrderItem.PriceEnabled;
                    }
                    break;
                case "LimitPriceEnabled":
                    if (_priceUpDownOrderLimitPrice != null)
                    {
                        _priceUpDownOrderLimitPrice.Enabled = _openOrderItem.LimitPriceEnabled;
                    }
                    break;
                case "TrailingStopMode":
                    // The mode decides which of the price up/down and text box shows, so both
                    // price groups are refreshed.
                    PopulateOrderPriceLinkIndicator(_linkIndicatorOrderPrices);
                    PopulatePrice();
                    PopulateStopLimitPrice();
                    PopulateTrailingStopPriceDistance();
                    break;
            }
        }

        #endregion

        #region OpenOrderItemNonUIModifier

        /// <summary>
        /// Non-UI implementation of <see cref="IOpenOrderItemUIAdapterModifier"/>.
        /// </summary>
        private class OpenOrderItemNonUIModifier : IOpenOrderItemUIAdapterModifier
        {
            #region IOpenOrderItemUIAdapterModifier Members

            /// <summary>
            /// Pass-through modifier used when none is given. Each method returns the item's own
            /// enabled flag.
            /// </summary>
            public bool GetOrderTypeEnabled(bool unmodified)
            {
                return unmodified;
            }

            public bool GetBuySellEnabled(bool unmodified)
            {
                return unmodified;
            }

            public bool GetDurationEnabled(bool unmodified)
            {
                return unmodified;
            }

            #endregion
        }

        #endregion
    }
}
