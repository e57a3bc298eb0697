/*
 * Binds an option order-entry panel to an OptionOrdersAreaViewModel in both directions: control
 * events write order type, duration, amount, prices and allocation settings into the view model,
 * and the view model's PropertyChanged and Invalid...Selected events push values back into the
 * controls. InitializeViewModels is the entry point: it stores the trade logic, subscribes to the
 * view model, builds the order summary and margin panel view models, sets up allocation and then
 * fills the controls. When the view model rejects a selection, its event resets the matching
 * control to the view model's current value. UpdateHeight keeps the collapsible panel's expanded
 * height equal to the sum of its parts whenever one of them resizes, collapses or is shown or
 * hidden. The trade logic's NetOrders and the view model's NetPosition together drive the to-cover
 * amount shown on the amount selector.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class OptionOrdersArea : UserControl
    {
        /// <summary>
        /// Only the controls are built here; the designer-wired handlers read _viewModel, so
        /// InitializeViewModels has to run before any of them fire.
        /// </summary>
        public OptionOrdersArea()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removes all nine handlers from the previous view model before adding them to the new
        /// one. A replaced view model then no longer drives these controls, and passing the same
        /// instance twice still leaves exactly one subscription per event.
        /// </summary>
        private void InitializeOrdersViewModel(OptionOrdersAreaViewModel viewModel)
        {
            var previousViewModel = _viewModel;

            if (previousViewModel != null)
            {
                previousViewModel.PropertyChanged -= ViewModelPropertyChanged;
                previousViewModel.InvalidOrderTypeSelected -= ViewModelInvalidOrderTypeSelected;
                previousViewModel.InvalidDurationTypeSelected -= ViewModelInvalidDurationTypeSelected;
                previousViewModel.InvalidAmountSelected -= ViewModelInvalidAmountSelected;
                previousViewModel.InvalidOrderPriceSelected -= ViewModelInvalidOrderPriceSelected;
                previousViewModel.InvalidTrailingStepPriceSelected -= ViewModelInvalidTrailingStepPriceSelected;
                previousViewModel.InvalidPriceDistancePriceSelected -= ViewModelInvalidPriceDistancePriceSelected;
                previousViewModel.InvalidStopLimitPriceSelected -= ViewModelInvalidStopLimitPriceSelected;
                previousViewModel.TradeStateUpdated -= ViewModelTradeStateUpdated;
            }

            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
            _viewModel.InvalidOrderTypeSelected += ViewModelInvalidOrderTypeSelected;
            _viewModel.InvalidDurationTypeSelected += ViewModelInvalidDurationTypeSelected;
            _viewModel.InvalidAmountSelected += ViewModelInvalidAmountSelected;
            _viewModel.InvalidOrderPriceSelected += ViewModelInvalidOrderPriceSelected;
            _viewModel.InvalidTrailingStepPriceSelected += ViewModelInvalidTrailingStepPriceSelected;
            _viewModel.InvalidPriceDistancePriceSelected += ViewModelInvalidPriceDistancePriceSelected;
            _viewModel.InvalidStopLimitPriceSelected += ViewModelInvalidStopLimitPriceSelected;
            _viewModel.TradeStateUpdated += ViewModelTradeStateUpdated;
        }

        /// <summary>
        /// Connects the area, its order summary and its margin panel to the view model and the trade
        /// logic, then fills the controls.
        /// </summary>
        public void InitializeViewModels(OptionOrdersAreaViewModel viewModel, IShell shell, ContractOptionsTradeLogic tradeLogic,
                                         IClientInformation clientInfo, IMarginInfo marginInfo, Action<string, int> showMessage)
        {
            // The trade logic is stored before anything else because PopulateToCover reads
            // _tradeLogic as soon as NetOrders or NetPosition changes.
            _tradeLogic = tradeLogic;
            _tradeLogic.PropertyChanged += TradeLogicPropertyChanged;
            // The view model must be in _viewModel before InitializeBindings runs below, since
            // every binding step reads from it.
            InitializeOrdersViewModel(viewModel);

            _orderSummaryViewModel = new OrderSummaryViewModel(shell, tradeLogic);
            orderSummary.InitializeViewModels(_orderSummaryViewModel);

            // The margin model starts from the collapsed state saved in the view model;
            // MarginPanelViewModelPropertyChanged writes later changes back, so the state survives
            // a rebuild.
            _marginPanelModel = new MarginPanelModel(tradeLogic, marginInfo, viewModel.PanelMarginCollapsed);
            _marginPanelViewModel = new MarginPanelViewModel(_marginPanelModel);
            _marginPanelViewModel.PropertyChanged += MarginPanelViewModelPropertyChanged;
            marginPanel.Initialize(_marginPanelViewModel);

            // Runs before InitializeBindings, so the allocation selector already has its client
            // information and preview-button visibility when SetupAllocation writes the key and
            // account.
            InitializeAllocation(clientInfo, shell.IsFeatureEnabled(Types.ClientStationFeature.AllocationKeyPreview));
            InitializeBindings();
        }

        private void InitializeBindings()
        {
            // Fills the controls from the view model once; after this, ViewModelPropertyChanged
            // keeps them in step.
            UpdateOrderTypeSelector();

            SetupAllocation();
            UpdateAccount();

            priceUpDownOrderPrice.Price = _viewModel.OrderPrice;
            priceUpDownPriceDistance.Price = _viewModel.TrailingStopPriceDistance;
            priceUpDownTrailingStep.Price = _viewModel.TrailingStopPriceChangeThreshold;
            // Tick and format data is applied only when an instrument is known; otherwise the
            // "Instrument" case in ViewModelPropertyChanged applies it when one arrives.
            if (_viewModel.InstrumentData != null)
            {
                UIHelper.SetupPriceUpDownData(priceUpDownOrderPrice, _viewModel.InstrumentData, false);
                UIHelper.SetupPriceUpDownData(priceUpDownStopLimit, _viewModel.InstrumentData, false);
                UIHelper.SetupPriceUpDownData(priceUpDownPriceDistance, _viewModel.InstrumentData, false);
                UIHelper.SetupPriceUpDownData(priceUpDownTrailingStep, _viewModel.InstrumentData, false);
            }
            // The maximum is raised before the price is written so the price is never above it.
            // For example, with a maximum of 50 and PriceLevel2 of 75, the maximum becomes 75 and
            // then the price is set to 75.
            if (priceUpDownStopLimit.Maximum < _viewModel.PriceLevel2)
            {
                priceUpDownStopLimit.Maximum = _viewModel.PriceLevel2;
            }
            // The price is written only when it differs from PriceLevel2, so an equal value causes
            // no write.
            if (priceUpDownStopLimit.Price != _viewModel.PriceLevel2)
            {
                priceUpDownStopLimit.Price = _viewModel.PriceLevel2;
            }
            // Applies the enabled and visible state of the price controls for the current order
            // type and trailing-stop mode.
            UpdateOrderPriceControls();

            amountOrder.Maximum = _viewModel.MaxAmount;  //Max before Amount!!!!
            // The amount is copied only when the view model reports it valid, so the control keeps
            // its own value otherwise.
            if (_viewModel.IsAmountValid)
            {
                amountOrder.Amount = _viewModel.Amount;
            }

            UIHelper.SetupBuySell(labelBuySell, buySellSelector);
            // The radio-button layout needs more height than the default, so the other selectors
            // are moved down to make room.
            if (buySellSelector.UseRadioButtons)
            {
                ConfigureUIForRadioButtons();
            }
        }

        /// <summary>
        /// Sums the heights of the button panel, margin panel, summary, order controls and, only
        /// when visible, the allocation panel. Example: 30 + 60 + 100 + 150 + 40 = 380; with an
        /// expanded height of 350 the panel grows by 30, and a smaller sum passes a negative
        /// difference.
        /// </summary>
        private void UpdateHeight()
        {
            // An expanded height of zero leaves the panel untouched.
            if (panelOrders.ExpandHeight == 0)
            {
                return;
            }

            int newHeight =
                panelOrderButton.Height + marginPanel.Height + orderSummary.Height + panelOrderControls.Height +
                (panelOrderAllocationKey.Visible ? panelOrderAllocationKey.Height : 0);
            if (newHeight != panelOrders.ExpandHeight)
            {
                panelOrders.IncreaseExpandedHeight(newHeight - panelOrders.ExpandHeight);
            }
        }

        /// <summary>
        /// Grows the buy/sell selector until its bottom meets the order type selector's bottom,
        /// measured before anything moves. With the order type bottom at 60 and buy/sell bottom at
        /// 40, the height grows by 20; then the order type and duration selectors move down
        /// together with their labels.
        /// </summary>
        private void ConfigureUIForRadioButtons()
        {
            int expiryDateTop = orderTypeSelector.Bottom;
            buySellSelector.Height += expiryDateTop - buySellSelector.Bottom;
            UIHelper.MoveSelectorAndLabelDown(labelOrderType, orderTypeSelector);
            UIHelper.MoveSelectorAndLabelDown(labelOrderDuration, orderDurationSelector);
        }

        /// <summary>
        /// Writes the allocation key, visibility and both check boxes from the view model.
        /// Visibility is forced while panelOrders is not visible, so the allocation panel and
        /// height are updated even when its Visible value seems unchanged.
        /// </summary>
        private void SetupAllocation()
        {
            allocationKeySelectorOrders.SelectedAllocationKey = _viewModel.AllocationKey;
            UpdateAllocationVisibility(!panelOrders.Visible);
            allocationKeySelectorOrders.AutoChecked = _viewModel.AllocationAuto;
            allocationKeySelectorOrders.PositionBuildUpChecked = _viewModel.AllocationPositionBuildUp;
        }

        private void UpdateAllocationVisibility(bool forceUpdate = false)
        {
            // Visible is written only on a real change or a forced update, so no extra layout
            // pass runs when the value is the same.
            if (forceUpdate || panelOrderAllocationKey.Visible != IsAllocationVisible)
            {
                panelOrderAllocationKey.Visible = IsAllocationVisible;
                UpdateHeight();
            }
        }

        /// <summary>
        /// The selector receives the account so it can offer the keys for it; the "Account" case
        /// calls this again on change.
        /// </summary>
        private void UpdateAccount()
        {
            allocationKeySelectorOrders.Account = _viewModel.Account;
        }

        /// <summary>
        /// Maps validator property names to the controls that show their error icons;
        /// "AllocationKey" and "PositionBuildUp" share the allocation selector, and the empty name
        /// attaches to the place-order button. It reads _viewModel.Validator, so it must be called
        /// after InitializeViewModels.
        /// </summary>
        public void InitializeValidation(ValidationProvider validationProvider)
        {
            validationProvider.Validator = _viewModel.Validator;
            UIHelper.InitializeValidationProvider(validationProvider);
            validationProvider.AddMapping("AllocationKey", allocationKeySelectorOrders, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("PositionBuildUp", allocationKeySelectorOrders, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("Amount", amountOrder, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("BuySell", buySellSelector, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("OrderType", orderTypeSelector, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("OrderDuration", orderDurationSelector, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("OrderPrice", priceUpDownOrderPrice, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("PriceLevel2", priceUpDownStopLimit, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("TrailingStopPriceDistance", priceUpDownPriceDistance, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("TrailingStopPriceChangeThreshold", priceUpDownTrailingStep, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("", buttonPlaceOrder, ErrorIconAlignment.MiddleLeft, 2);
        }

        /// <summary>
        /// Public so the preview button can be turned on or off apart from the rest of the setup.
        /// </summary>
        public void InitializeAllocation(IClientInformation clientInfo, bool showMarginPreview)
        {
            allocationKeySelectorOrders.ClientInformation = clientInfo;
            allocationKeySelectorOrders.PreviewButtonVisible = showMarginPreview;
        }

        /// <summary>
        /// A resize of the summary or the margin panel changes the total, so the expanded height is
        /// recomputed.
        /// </summary>
        private void OrderSummarySizeChanged(object sender, EventArgs e)
        {
            UpdateHeight();
        }

        private void MarginPanelSizeChanged(object sender, EventArgs e)
        {
            UpdateHeight();
        }

        /// <summary>
        /// Dispatches on the changed property name and copies the new value from the view model
        /// into its controls; names not listed are ignored.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SupportedOrderTypes":
                    UpdateOrderTypeSelector();
                    break;
                case "OrderType":
                    orderTypeSelector.OrderType = _viewModel.OrderType;
                    // The distance direction depends on both the buy/sell side and the order type,
                    // so it is recomputed here and in the "SelectedBuySellType" case.
                    priceUpDownPriceDistance.DistancePriceDirection = PriceHelper.GetPriceDistanceDirection(_viewModel.SelectedBuySellType.BuySell, _viewModel.OrderType);
                    UpdateOrderPriceControls();
                    break;
                case "SupportedDurationTypes":
                    UpdateDurationTypeSelector();
                    break;
                case "OrderDuration":
                    UpdateOrderDuration();
                    break;
                case "Amount":
                    // As in InitializeBindings, the maximum is set before the amount; the selector
                    // then receives focus.
                    amountOrder.Maximum = _viewModel.MaxAmount;
                    amountOrder.Amount = _viewModel.Amount;
                    amountOrder.Select();
                    break;
                case "Instrument":
                    UpdateOrderDuration();
                    UIHelper.SetupPriceUpDownData(priceUpDownOrderPrice, _viewModel.InstrumentData, false);
                    UIHelper.SetupPriceUpDownData(priceUpDownStopLimit, _viewModel.InstrumentData, false);
                    UIHelper.SetupPriceUpDownData(priceUpDownPriceDistance, _viewModel.InstrumentData, false);
                    UIHelper.SetupPriceUpDownData(priceUpDownTrailingStep, _viewModel.InstrumentData, false);
                    amountOrder.Instrument = _viewModel.InstrumentData;
                    // The selector gets the view model's IsSupportedOrderType method itself as a
                    // filter, not a fixed list.
                    amountOrder.OrderTypefilter = _viewModel.IsSupportedOrderType;
                    UpdateOrderPriceControls();
                    break;
                case "OrderPrice":
                    priceUpDownOrderPrice.Price = _viewModel.OrderPrice;
                    if (_viewModel.InstrumentData != null)
                    {
                        textBoxPrice.Text = Formatting.FormatOrderPrice(_viewModel.OrderPrice, _viewModel.InstrumentData, PriceValidity.BestPriceAllowed);
                    }
                    // The new order price becomes the base price for the distance and
                    // trailing-step controls, which work in Distance mode.
                    priceUpDownPriceDistance.BasePrice = _viewModel.OrderPrice;
                    priceUpDownTrailingStep.BasePrice = _viewModel.OrderPrice;
                    break;
                case "TrailingStopPriceChangeThreshold":
                    priceUpDownTrailingStep.Price = _viewModel.TrailingStopPriceChangeThreshold;
                    break;
                case "SelectedBuySellType":
                    priceUpDownPriceDistance.DistancePriceDirection = PriceHelper.GetPriceDistanceDirection(_viewModel.SelectedBuySellType.BuySell, _viewModel.OrderType);
                    buySellSelector.BuySell = _viewModel.SelectedBuySellType.BuySell;
                    buySellSelector.OpenClose = _viewModel.SelectedBuySellType.OpenClose;
                    break;
                case "SupportedBuySellTypes":
                    // The supported types are copied into a new array before they are passed to
                    // the selector.
                    var buySellOrderTypes = new OrderBuySellType[_viewModel.SupportedBuySellTypes.Count];
                    _viewModel.SupportedBuySellTypes.CopyTo(buySellOrderTypes, 0);
                    buySellSelector.SupportedBuySellTypes = buySellOrderTypes;
                    break;
                case "TrailingStopPriceDistance":
                    priceUpDownPriceDistance.Price = _viewModel.TrailingStopPriceDistance;
                    textBoxPriceDistance.Text = Formatting.FormatOrderPrice(_viewModel.TrailingStopPriceDistance, _viewModel.InstrumentData, PriceValidity.BestPriceAllowed);
                    break;
                case "PriceLevel2":
                    priceUpDownStopLimit.Price = _viewModel.PriceLevel2;
                    textBoxStopLimit.Text = Formatting.FormatOrderPrice(_viewModel.PriceLevel2, _viewModel.InstrumentData, PriceValidity.BestPriceAllowed);
                    break;
                case "Account":
                    UpdateAccount();
                    break;
                case "AllocationKey":
                    allocationKeySelectorOrders.SelectedAllocationKey = _viewModel.AllocationKey;
                    break;
                case "IsAllocationVisible":
                    UpdateAllocationVisibility();
                    break;
                case "AllocationAuto":
                    allocationKeySelectorOrders.AutoChecked = _viewModel.AllocationAuto;
                    break;
                case "AllocationPositionBuildUp":
                    allocationKeySelectorOrders.PositionBuildUpChecked = _viewModel.AllocationPositionBuildUp;
                    break;
                case "PanelOrdersCollapsed":
                    panelOrders.Collapsed = _viewModel.PanelOrdersCollapsed;
                    break;
                case "PanelOrdersVisible":
                    // Hides or shows the whole area, not just the inner panel; ShowPanel reaches
                    // this through the view model.
                    this.Visible = _viewModel.PanelOrdersVisible;
                    break;
                case "NetPosition":
                    // Without a net position the amount becomes NaN; the to-cover amount is
                    // recomputed in both cases.
                    amountOrder.NetPositionAmount = _viewModel.NetPosition != null ? _viewModel.NetPosition.Overall : double.NaN;
                    PopulateToCover();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing without an instrument. Otherwise it refreshes the selector's content,
        /// passing its own MinDate back unchanged along with the expiry date, supported types,
        /// period end dates, the set-by-user flag and the current duration.
        /// </summary>
        private void UpdateOrderDuration()
        {
            var instrumentData = _viewModel.InstrumentData;
            if (instrumentData != null)
            {
                var instrumentExpiryDate = _viewModel.InstrumentExpiryDate;
                orderDurationSelector.SetContent(instrumentExpiryDate, orderDurationSelector.MinDate, _viewModel.SupportedDurationTypes, _viewModel.DurationPeriodEndDates, _viewModel.IsOrderDurationSetByUser, _viewModel.OrderDuration);
            }
        }

        /// <summary>
        /// Stores the collapsed state in the view model and recomputes the height, because
        /// collapsing changes what the panel has to hold.
        /// </summary>
        private void PanelOrdersCollapsedChanged(object sender, EventArgs e)
        {
            _viewModel.PanelOrdersCollapsed = panelOrders.Collapsed;
            UpdateHeight();
        }

        private void PanelOrderSummaryCollapsedChanged(object sender, CollapsedEventArgs e)
        {
            _viewModel.PanelSummaryCollapsed = e.IsCollapsed;
        }

        /// <summary>
        /// The UserInteraction flag is passed on, so the view model can tell user choices from
        /// programmatic ones.
        /// </summary>
        private void OrderTypeSelectorSelectionChanged(object sender, SelectorEventArgs e)
        {
            _viewModel.SetOrderType(orderTypeSelector.OrderType, e.UserInteraction);
        }

        private void OrderDurationSelectorSelectionChanged(object sender, SelectorEventArgs e)
        {
            _viewModel.SetOrderDuration(new OrderDuration(orderDurationSelector.Duration, orderDurationSelector.Date, orderDurationSelector.DurationPeriod), e.UserInteraction);
        }

        /// <summary>
        /// Only "IsCollapsed" is handled; it is copied from the margin model into the view model so
        /// the state is kept.
        /// </summary>
        private void MarginPanelViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsCollapsed":
                    _viewModel.PanelMarginCollapsed = _marginPanelModel.IsCollapsed;
                    break;
                default:
                    break;
            }
        }

        private void BuySellSelectorSelectionChanged(object sender, EventArgs e)
        {
            _viewModel.SelectedBuySellType = buySellSelector.OrderBuySell;
        }

        /// <summary>
        /// Rejected selections are undone by rebuilding the order type selector from the view
        /// model; the duration, amount and price handlers below do the same for their controls.
        /// </summary>
        private void ViewModelInvalidOrderTypeSelected(object sender, MessageEventArgs e)
        {
            UpdateOrderTypeSelector();
        }

        private void ViewModelInvalidDurationTypeSelected(object sender, MessageEventArgs e)
        {
            UpdateDurationTypeSelector();
        }

        private void ViewModelInvalidAmountSelected(object sender, MessageEventArgs e)
        {
            amountOrder.Amount = _viewModel.Amount;
        }

        private void ButtonPlaceOrderClick(object sender, EventArgs e)
        {
            _viewModel.RequestPlaceOrder();
        }

        private void buttonEnable_Click(object sender, EventArgs e)
        {
            _viewModel.EnableOrder();
        }

        /// <summary>
        /// Amounts above the maximum are clamped in both places. With a maximum of 10 and an entry
        /// of 15, the view model and the control are both set to 10.
        /// </summary>
        private void AmountOrderAmountSelected(object sender, EventArgs e)
        {
            if (amountOrder.Amount <= _viewModel.MaxAmount)
            {
                _viewModel.Amount = amountOrder.Amount;
            }
            else
            {
                amountOrder.Amount = _viewModel.Amount = _viewModel.MaxAmount;
            }
        }

        private void ViewModelInvalidStopLimitPriceSelected(object sender, MessageEventArgs e)
        {
            priceUpDownStopLimit.Price = _viewModel.PriceLevel2;
        }

        private void ViewModelInvalidPriceDistancePriceSelected(object sender, MessageEventArgs e)
        {
            priceUpDownPriceDistance.Price = _viewModel.TrailingStopPriceDistance;
        }

        private void ViewModelInvalidTrailingStepPriceSelected(object sender, MessageEventArgs e)
        {
            priceUpDownTrailingStep.Price = _viewModel.TrailingStopPriceChangeThreshold;
        }

        private void ViewModelInvalidOrderPriceSelected(object sender, MessageEventArgs e)
        {
            priceUpDownOrderPrice.Price = _viewModel.OrderPrice;
        }

        /// <summary>
        /// _waitingForData is set by EnableControls(false); while it is set, the price box, enable
        /// button and place button stay off. The stop-limit price is enabled only for StopLimit and
        /// FastMarketStopLimit orders, and the whole area follows
        /// IsTradeLogicPropertyChangeAllowed.
        /// </summary>
        private void ViewModelTradeStateUpdated(object sender, EventArgs e)
        {
            priceUpDownOrderPrice.Enabled = _viewModel.OrderType != OrderType.Market && !_waitingForData;

            buttonEnable.Visible = !_waitingForData && _viewModel.EnableBeforeOrder;

            buttonEnable.Enabled = !_waitingForData && _viewModel.CanEnableOrder;

            buttonPlaceOrder.Enabled = !_waitingForData && _viewModel.CanPlaceOrder;

            priceUpDownStopLimit.Enabled = _viewModel.OrderType == OrderType.StopLimit || _viewModel.OrderType == OrderType.FastMarketStopLimit;

            Enabled = IsTradeLogicPropertyChangeAllowed;
        }

        private void PriceUpDownOrderPricePriceSelected(object sender, EventArgs e)
        {
            _viewModel.OrderPrice = priceUpDownOrderPrice.Price;
        }

        /// <summary>
        /// Each click moves the trailing-stop mode from None to OrderPrice, then to PriceDistance,
        /// then back to None; any other value also goes to None. The price controls are refreshed
        /// afterwards because the mode decides which value is shown as read-only text.
        /// </summary>
        private void LinkIndicatorOrderPricesClick(object sender, EventArgs e)
        {
            var newMode = _viewModel.TrailingStopMode;
            switch (newMode)
            {
                case TrailingStopMode.None:
                    newMode = TrailingStopMode.OrderPrice;
                    break;
                case TrailingStopMode.OrderPrice:
                    newMode = TrailingStopMode.PriceDistance;
                    break;
                default:
                    newMode = TrailingStopMode.None;
                    break;
            }
            _viewModel.TrailingStopMode = newMode;
            UpdateOrderPriceControls();
        }

        private void PriceUpDownTrailingStepPriceSelected(object sender, EventArgs e)
        {
            _viewModel.TrailingStopPriceChangeThreshold = priceUpDownTrailingStep.Price;
        }

        private void PriceUpDownPriceDistancePriceSelected(object sender, EventArgs e)
        {
            _viewModel.TrailingStopPriceDistance = priceUpDownPriceDistance.Price;
        }

        private void PriceUpDownStopLimitPriceSelected(object sender, EventArgs e)
        {
            _viewModel.PriceLevel2 = priceUpDownStopLimit.Price;
        }

        /// <summary>
        /// Only "NetOrders" matters here, because it changes the to-cover amount.
        /// </summary>
        private void TradeLogicPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "NetOrders":
                    PopulateToCover();
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// To-cover is the net orders' ToCover plus the net position. For example, ToCover 3 and
        /// net position -5 give -2. If the trade logic or its NetOrders is missing, the amount
        /// becomes NaN.
        /// </summary>
        private void PopulateToCover()
        {
            if (_tradeLogic == null || _tradeLogic.NetOrders == null || amountOrder.NetPositionAmount == double.NaN)
            {
                amountOrder.ToCoverAmount = double.NaN;
            }
            else
            {
                amountOrder.ToCoverAmount = _tradeLogic.NetOrders.ToCover + amountOrder.NetPositionAmount;
            }
        }

        /// <summary>
        /// Choosing the create item opens the allocation key editor module, and the selector's
        /// current key is still written to the view model afterwards.
        /// </summary>
        private void AllocationKeySelectorOrdersAllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
        {
            if (e.IsCreateItemSelected)
            {
                _viewModel.LaunchModule("TradeAllocation.AllocationKeyEditor.Display", null, LaunchState.Normal);
            }
            _viewModel.AllocationKey = allocationKeySelectorOrders.SelectedAllocationKey;
        }

        private void AllocationKeySelectorAutoCheckChanged(object sender, EventArgs e)
        {
            _viewModel.AllocationAuto = allocationKeySelectorOrders.AutoChecked;
        }

        private void AllocationKeySelectorPositionBuildUpCheckChanged(object sender, EventArgs e)
        {
            _viewModel.AllocationPositionBuildUp = allocationKeySelectorOrders.PositionBuildUpChecked;
        }

        /// <summary>
        /// The clicked item in the event arguments is not read; BuySellType.Unknown is passed
        /// whichever preview item was chosen.
        /// </summary>
        private void AllocationKeySelectorPreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
        {
            _viewModel.LaunchAllocationPreview(BuySellType.Unknown);
        }
    }
}
