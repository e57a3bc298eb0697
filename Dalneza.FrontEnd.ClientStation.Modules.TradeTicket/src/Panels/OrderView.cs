/*
 * Renders an order ticket tab as a WinForms user control that binds an order view model to
 * selectors, price spinners, buttons and a stack of optional information panels. Initialize
 * creates the view model through the factory and hands the same model and factory to each
 * sub-panel. It then wires view-model and primary-order PropertyChanged events to Populate methods
 * that copy state into controls, and wires control events back to view-model setters. The
 * Initializing flag holds back panel size notifications during a batch of updates and raises a
 * single SizeChanged at the end, so a host that sizes the tab through GetHeight sees one settled
 * height. Dispose unhooks these handlers and disposes the view model.
 */
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    /// <summary>
    /// Implements the trade-ticket tab contract for orders. The host reads its height, context menu
    /// items, validator and events, while all order state lives in the view model created in
    /// Initialize.
    /// </summary>
    public sealed class OrderView : UserControl, ITradeTicketTabView<IOrderViewModel, IOrderModel>
    {
        /// <summary>
        /// Null until Initialize runs and again after Dispose. Most members dereference it without
        /// a check, so they can only be used between those two calls.
        /// </summary>
        private IOrderViewModel _viewModel;
        private ToolTip _tooltip;
        /// <summary>
        /// Kept from Initialize so pre-trade disclaimer dialogs can be shown through the shell.
        /// </summary>
        private IShell _shell;

        /// <summary>
        /// Each optional panel is also held through its IControlVisibility interface. GetHeight
        /// asks these flags whether a panel counts toward the tab height. The flag is separate from
        /// Control.Visible, as UpdateControlInstruments shows by copying one into the other for two
        /// panels.
        /// </summary>
        private readonly IControlVisibility _informationPanelVisibility;
        private readonly IControlVisibility _greeksPanelVisibility;
        private readonly IControlVisibility _relatedOrdersVisibility;
        private readonly IControlVisibility _marginPanelVisibility;
        private readonly IControlVisibility _allocationVisibility;
        private readonly IControlVisibility _contractOptionsPanelVisitiblity;
        private readonly IControlVisibility _marketDepthPanelVisibility;
        private readonly IControlVisibility _tradeMakerPanelVisibility;
        private readonly IControlVisibility _underlyingLegsPanelVisibility;
        private readonly IControlVisibility _aaopInfoPanelVisibility;
        /// <summary>
        /// Design-time locations of the place-order and enable buttons. They are recorded in the
        /// constructor and reused by UpdateButtonState, which moves the buttons depending on
        /// whether Cancel is shown.
        /// </summary>
        private readonly Point _placeOrderEditOrdersPosition;
        private readonly Point _enablePlaceOrderEditOrdersPosition;

        /// <summary>
        /// Backing field for Initializing; true while Initialize or an instrument switch is pushing
        /// many values into controls.
        /// </summary>
        private bool _initializing;
        private bool _showMarketDepth;
        /// <summary>
        /// Last visibility requested for the header through SetPanelHeaderVisibility; GetHeight
        /// reads this rather than PanelHeader.Visible.
        /// </summary>
        private bool _panelHeaderVisible;

        /// <summary>
        /// Right padding given to pnlBuySell when the buy/sell selector uses radio buttons and is
        /// docked to the right.
        /// </summary>
        private const int BuySellSelectorRightPudding = 20;
        /// <summary>
        /// Switching from true to false raises SizeChanged once, so panel size changes that
        /// SubControlSizeChanged held back during the batch still reach the host. Setting the same
        /// value again, or going from false to true, raises nothing.
        /// </summary>
        private bool Initializing
        {
            get { return _initializing; }
            set
            {
                if (_initializing && !value)
                {
                    OnSizeChanged(EventArgs.Empty);
                }
                _initializing = value;
            }
        }

        /// <summary>
        /// The setter always pushes the value to the market-depth panel and shows the header only
        /// while market depth is hidden. It raises SupportsMarketDepthChanged only on an actual
        /// change. Example: setting true twice updates the panel both times but fires the event
        /// once.
        /// </summary>
        [Category("Behavior")]
        [Description("Determines whether the Market Depth panel is visible.")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool ShowMarketDepth
        {
            get
            {
                return _showMarketDepth;
            }
            set
            {
                panelMarketDepth.IsControlVisible = value;
                SetPanelHeaderVisibility(!value);

                if (_showMarketDepth == value) return;
                _showMarketDepth = value;
                SupportsMarketDepthChanged.SafeInvoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SupportsMarketDepthChanged;
        /// <summary>
        /// Provider passed to Initialize. ViewModelPropertyChanged enables it only while this tab
        /// is selected, and DisableUIValidation clears its mappings during Dispose.
        /// </summary>
        private Controls.ValidationProvider _currentValidationProvider;

        [Browsable(false)]
        public ITradeTicketTabViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
        }

        [Browsable(false)]
        public IOrderViewModel TypedViewModel
        {
            get
            {
                return _viewModel;
            }
        }

        /// <summary>
        /// The chained assignment gives the same ToolTip to ten sub-controls and stores it in
        /// _tooltip. The getter returns only the stored field, not what the sub-controls currently
        /// hold.
        /// </summary>
        public ToolTip Tooltip
        {
            get { return _tooltip; }
            set
            {
                _tooltip =
                panelTradeMaker.ToolTipProvider = panelUnderlyingLegs.ToolTipProvider = buySellSelector.ToolTipProvider =
                    orderDurationSelector.ToolTipProvider = orderTypeSelector.ToolTipProvider = panelContractOptionsSelector.ToolTipProvider =
                        panelInformation.ToolTipProvider = panelMargin.ToolTipProvider = panelRelatedStopLimit.ToolTipProvider = panelAaopInfo.ToolTipProvider = value;
            }
        }

        public event EventHandler ForwardDateChanged
        {
            add { }
            remove { }
        }

        public event EventHandler ContractOptionsInstrumentChanged;

        event EventHandler ITradeTicketTabView.UserChangedTradeData
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Routes the interface's SizeChanged to Control.SizeChanged. The host therefore hears the
        /// events raised through OnSizeChanged when Initializing ends and from
        /// SubControlSizeChanged.
        /// </summary>
        event EventHandler ITradeTicketTabView.SizeChanged
        {
            add
            {
                SizeChanged += value;
            }

            remove
            {
                SizeChanged -= value;
            }
        }

        public event EventHandler OrderIsValidChanged;

        /// <summary>
        /// Builds the control tree, exposes key panels through role-named properties and records
        /// the two button positions before any later code moves them. The null checks run after
        /// InitializeComponent, so they throw only if one of those panel fields was not created
        /// there.
        /// </summary>
        public OrderView()
        {
            InitializeComponent();

            // Layout scales with the font from a 6 by 13 base size. Double buffering cuts flicker
            // while many panels are shown, hidden and resized.
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            DoubleBuffered = true;

            PanelHeader = panelHeader;
            AmountControl = panelAmount;
            PanelEntryType = pnlEntryType;
            PanelPrice = pnlPrice;
            PanelDuration = panelOrderDuration;
            PanelTrailingStopOrderControls = pnlTrailingStopOrderControls;
            PanelEditOrder = pnlEditOrder;
            PanelPlaceOrder = pnlPlaceOrder;
            PanelStopLimit = pnlStopLimit;
            PanelBuySell = pnlBuySell;
            ButtonPlaceOrder = btn_PlaceOrder;
            ButtonEnable = btn_Enable;

            // Both locations must be read here, before UpdateButtonState runs for the first time,
            // because that method overwrites them.
            _placeOrderEditOrdersPosition = ButtonPlaceOrder.Location;
            _enablePlaceOrderEditOrdersPosition = ButtonEnable.Location;

            _aaopInfoPanelVisibility = panelAaopInfo;

            if (_aaopInfoPanelVisibility == null)
                throw new ArgumentNullException();

            _informationPanelVisibility = panelInformation;
            if (_informationPanelVisibility == null)
                throw new ArgumentNullException();

            _greeksPanelVisibility = panelGreeks;
            if (_greeksPanelVisibility == null)
                throw new ArgumentNullException();

            _relatedOrdersVisibility = panelRelatedStopLimit;
            if (_relatedOrdersVisibility == null)
                throw new ArgumentNullException();

            _marginPanelVisibility = panelMargin;
            if (_marginPanelVisibility == null)
                throw new ArgumentNullException();

            _allocationVisibility = panelAllocation;
            if (_allocationVisibility == null)
                throw new ArgumentNullException();

            _contractOptionsPanelVisitiblity = panelContractOptionsSelector;
            if (_contractOptionsPanelVisitiblity == null)
                throw new ArgumentNullException();

            _marketDepthPanelVisibility = panelMarketDepth;
            if (_marketDepthPanelVisibility == null)
                throw new ArgumentNullException();

            _tradeMakerPanelVisibility = panelTradeMaker;
            if (_tradeMakerPanelVisibility == null)
                throw new ArgumentNullException();

            _underlyingLegsPanelVisibility = panelUnderlyingLegs;
            if (_underlyingLegsPanelVisibility == null)
                throw new ArgumentNullException();
        }

        /// <summary>
        /// These properties give panels created in InitializeComponent role names for GetHeight,
        /// UpdateEnabledState and the Populate methods. Except for AmountControl they are set only
        /// in the constructor.
        /// </summary>
        internal Panel PanelHeader
        {
            get;
            private set;
        }

        /// <summary>
        /// Unlike the other aliases, this one can be replaced from inside the assembly. GetHeight
        /// and UpdateEnabledState use whatever control it currently holds.
        /// </summary>
        public Control AmountControl
        {
            get;
            internal set;
        }

        internal Panel PanelEntryType
        {
            get;
            private set;
        }

        internal Panel PanelPrice
        {
            get;
            private set;
        }

        internal Panel PanelDuration
        {
            get;
            private set;
        }

        internal Panel PanelTrailingStopOrderControls
        {
            get;
            private set;
        }

        internal Panel PanelEditOrder
        {
            get;
            private set;
        }

        internal Panel PanelPlaceOrder
        {
            get;
            private set;
        }

        internal Panel PanelStopLimit
        {
            get;
            private set;
        }

        internal Panel PanelBuySell
        {
            get;
            private set;
        }

        private Button ButtonPlaceOrder
        {
            get;
            set;
        }

        private Button ButtonEnable
        {
            get;
            set;
        }

        /// <summary>
        /// Must be called once before any member that reads the view model. The steps run in a
        /// fixed order: window handles are forced first, and Initializing is raised so that panel
        /// size events collapse into one. The view model is then created and hooked, the sub-panels
        /// are initialized with the same model and factory, and the control handlers are attached.
        /// The closing Update calls push the initial state.
        /// </summary>
        public void Initialize(IOrderModel model, IViewModelFactory factory, IShell shell, Controls.ValidationProvider validationProvider)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            if (factory == null)
                throw new ArgumentNullException("factory");

            if (shell == null)
                throw new ArgumentNullException("shell");

            // Reading Handle forces each top-level child to create its window handle. As the
            // inline note says, inner controls otherwise have no text or height yet.
            foreach (Control control in Controls)
            {
                var _ = control.Handle;//All controls have to be loaded otherwise inner controls text/height is not set
            }

            Initializing = true;

            _shell = shell;

            // The view keeps only this view model, while the sub-panels each receive the raw model
            // and the factory.
            _viewModel = factory.CreateOrderViewModel(model);
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
            _viewModel.RefreshState += ViewModelRefreshState;
            _viewModel.ApproveOrders += OrderViewModelApproveOrders;
            _viewModel.ShowPreTradeDisclaimer += ViewModel_ShowPreTradeDisclaimer;
            // The primary order raises its own PropertyChanged with order-item property names, so
            // it needs a separate handler from the view model's.
            _viewModel.PrimaryOrder.PropertyChanged += PrimaryOrderOnPropertyChanged;
            _viewModel.LocaleChanged += OrderViewModelLocaleChanged;

            // for sub-controls
            panelAmount.Initialize(model, factory, false);
            panelAllocation.Initialize(model, factory);
            panelMargin.Initialize(model, factory, this);
            panelRelatedStopLimit.Initialize(model, factory);
            panelAaopInfo.Initialize(model, factory);
            panelInformation.Initialize(model, factory);
            panelGreeks.Initialize(model, factory);
            panelContractOptionsSelector.Initialize(model, factory);
            panelMarketDepth.Initialize(model, factory);
            panelTradeMaker.Initialize(model, factory);
            // The underlying-legs panel also receives the shell's instrument source, which the
            // other panels do not.
            panelUnderlyingLegs.Initialize(shell.Instruments, model, factory);

            // Size and module-launch hooks are attached while Initializing is still true. Size
            // changes caused by the remaining setup are then folded into the single SizeChanged
            // raised at the end.
            SubscribeToPanelSizeChanged();
            SubscribeToPanelModuleLaunchRequired();
            SetupUIValidation(validationProvider);

            // events
            orderTypeSelector.SelectionChanged += OrderTypeSelectorSelectionChanged;
            orderDurationSelector.SelectionChanged += OrderDurationSelectorSelectionChanged;
            buySellSelector.SelectionChanged += BuySellSelectorSelectionChanged;
            priceUpDownOrderPrice.PriceChanged += PriceUpDownOrderPricePriceChanged;
            priceUpDownOrderPrice.PriceSelected += PriceUpDownOrderPricePriceSelected;
            priceUpDownDistance.PriceChanged += PriceUpDownDistancePriceChanged;
            priceUpDownDistance.PriceSelected += PriceUpDownDistancePriceSelected;
            priceUpDownDistance.VisibleChanged += DistanceControlsVisibleChanged;
            priceUpDownTrailingStep.PriceChanged += PriceUpDownTrailingStepPriceChanged;
            priceUpDownTrailingStep.PriceSelected += PriceUpDownTrailingStepPriceSelected;
            priceUpDownOrderPrice.VisibleChanged += PriceControlsVisibleChanged;
            priceUpDownDistance.VisibleChanged += DistanceControlsVisibleChanged;
            priceUpDownStopLimit.PriceChanged += PriceUpDownStopLimit_PriceChanged;
            priceUpDownStopLimit.PriceSelected += PriceUpDownStopLimit_PriceSelected;
            btn_Cancel.Click += CancelButtonOnClick;
            ButtonPlaceOrder.Click += btn_PlaceOrder_Click;
            ButtonEnable.Click += btn_Enable_Click;
            panelInformation.RequestSetAmount += SubControlRequestSetAmount;
            panelInformation.RequestShowTradingConditions += SubControlRequestShowTradingConditions;
            panelContractOptionsSelector.ContractOptionsInstrumentChanged += OnContractOptionsInstrumentChanged;
            panelTradeMaker.TradeMakerLinkClicked += TradeMakerLinkClicked;
            panelUnderlyingLegs.DragEnter += UnderlyingLegsDragEnter;
            panelUnderlyingLegs.DragDrop += UnderlyingLegsDragDrop;

            // Initial sync: buy/sell label setup, then visibility, buttons and
            // instrument-dependent state. The two VisibleChanged handlers are called directly so
            // each label matches its spinner even if no visibility change event fired.
            UIHelper.SetupBuySell(labelBuySell, buySellSelector);
            UpdatePriceVisibility();
            UpdateButtonState();
            UpdateControlInstruments();
            PriceControlsVisibleChanged(null, null);
            DistanceControlsVisibleChanged(null, null);

            // Leaving initialization raises one SizeChanged, so the host can read the final
            // height.
            Initializing = false;
        }

        /// <summary>
        /// Sums the heights of the panels stacked in this tab. Amount, entry type, duration,
        /// place-order and buy/sell always count; the rest count only when a view-model flag or
        /// their IControlVisibility says so. Example: amount 60, entry 25, duration 25, place-order
        /// 30, buy/sell 25 and a visible price panel of 25 give 190. The method reads _viewModel,
        /// so it needs Initialize first.
        /// </summary>
        public int GetHeight()
        {
            int height = 0;
            height += AmountControl.Height;

            // Uses the tracked flag because PanelHeader.Visible also reports false whenever a
            // parent control is hidden.
            if (_panelHeaderVisible)
            {
                height += PanelHeader.Height;
            }

            if (_viewModel.EditOrdersPanelVisible)
            {
                height += PanelEditOrder.Height;
            }

            if (_viewModel.TrailingStopPriceDistanceVisible)
            {
                height += PanelTrailingStopOrderControls.Height;
            }

            if (_viewModel.StopLimitVisible)
            {
                height += PanelStopLimit.Height;
            }

            if (_viewModel.PriceUpDownVisible)
            {
                height += PanelPrice.Height;
            }

            height += PanelEntryType.Height;
            height += PanelDuration.Height;
            height += PanelPlaceOrder.Height;
            height += PanelBuySell.Height;

            if (_allocationVisibility.IsControlVisible)
            {
                height += panelAllocation.Height;
            }

            if (_contractOptionsPanelVisitiblity.IsControlVisible)
            {
                height += panelContractOptionsSelector.Height;
            }

            if (_aaopInfoPanelVisibility.IsControlVisible)
            {
                height += panelAaopInfo.Height;
            }

            if (_informationPanelVisibility.IsControlVisible)
            {
                height += panelInformation.Height;
            }

            if (_greeksPanelVisibility.IsControlVisible)
            {
                height += panelGreeks.Height;
            }

            if (_marketDepthPanelVisibility.IsControlVisible)
            {
                height += panelMarketDepth.Height;
            }

            if (_marginPanelVisibility.IsControlVisible)
            {
                height += panelMargin.Height;
            }

            if (_tradeMakerPanelVisibility.IsControlVisible)
            {
                height += panelTradeMaker.Height;
            }

            if (_relatedOrdersVisibility.IsControlVisible)
            {
                height += panelRelatedStopLimit.Height;
            }

            // Underlying legs count only when both the view-model flag and the panel's own
            // visibility flag are set.
            if (_viewModel.UnderlyingLegsPanelVisible && _underlyingLegsPanelVisibility.IsControlVisible)
            {
                height += panelUnderlyingLegs.Height;
            }

            return height;
        }

        public void FocusAmountField()
        {
            panelAmount.FocusAmountField();
        }

        public AmountSelector AmountField
        {
            get { return panelAmount.AmountField; }
        }

        public PriceUpDown PriceField
        {
            get { return priceUpDownOrderPrice; }
        }

        /// <summary>
        /// Turns each flag string from the view model into a toggle menu item. Strings not matched
        /// by a case are skipped, so the array can be empty. The margin item passes true as its
        /// last argument, where the related-orders item asks RelatedOrderMenuItemEnabled.
        /// </summary>
        public ToolStripItem[] GetContextMenuItems()
        {
            List<ToolStripItem> menuItems = new List<ToolStripItem>();

            var menuItemFlags = _viewModel.GetContextMenuItems();

            foreach (var item in menuItemFlags)
            {
                switch (item)
                {
                    case "ContextMenuMarginPanelVisible":
                        menuItems.Add(TradeTicketContextMenuHelper.GetMenuItem(
                            Strings.ContextMenuMarginVisible,
                            ContextMenu_IsMarginPanelVisible,
                            _viewModel.MarginPanelEnabledFromSettings,
                            true));
                        break;
                    case "ContextMenuRelatedOrdersVisible":
                        menuItems.Add(TradeTicketContextMenuHelper.GetMenuItem(
                            Strings.ContextMenuRelatedOrdersVisible,
                            ContextMenu_IsRelatedOrdersVisible,
                            _viewModel.RelatedOrdersPanelEnabledFromSettings,
                            _viewModel.RelatedOrderMenuItemEnabled()));
                        break;
                }
            }

            return menuItems.ToArray();
        }

        /// <summary>
        /// The null-conditional read returns null before Initialize and after Dispose instead of
        /// throwing.
        /// </summary>
        [Browsable(false)]
        public IValidator Validator
        {
            get
            {
                return _viewModel?.Validator;
            }
        }

        /// <summary>
        /// Refreshes only the controls that depend on the changed order property. Changes to
        /// buy/sell, order type or price also call UpdateTrailingStopControls, because the
        /// trailing-stop base price and distance direction are derived from those three values.
        /// </summary>
        private void PrimaryOrderOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IOpenOrderItemAdapter.BuySell):
                    PopulateBuySell();
                    UpdateTrailingStopControls();
                    break;
                case nameof(IOpenOrderItemAdapter.OrderType):
                case nameof(IOpenOrderItemAdapter.SupportedOrderTypes):
                    PopulateOrderType();
                    PopulateStopLimitPrice();
                    UpdateTrailingStopControls();
                    break;
                case nameof(IOpenOrderItemAdapter.OrderDuration):
                    PopulateDuration();
                    break;
                case nameof(IOpenOrderItemAdapter.Price):
                    PopulatePrice();
                    UpdateTrailingStopControls();
                    break;
                // PriceEnabled only toggles the price panel; the spinner's value is not rewritten
                // here.
                case nameof(IOpenOrderItemAdapter.PriceEnabled):
                    PanelPrice.Visible = _viewModel.PriceUpDownVisible;
                    break;
                // A trailing-stop mode change refreshes the price, stop-limit and distance
                // spinners together.
                case nameof(IOpenOrderItemAdapter.TrailingStopMode):
                    PopulatePrice();
                    PopulateStopLimitPrice();
                    PopulateTrailingStopDistance();
                    break;
                case nameof(IOpenOrderItemAdapter.TrailingStopPriceChangeThreshold):
                    PopulateTrailingStopPriceChangeThreshold();
                    break;
                case nameof(IOpenOrderItemAdapter.TrailingStopPriceDistance):
                    PopulateTrailingStopDistance();
                    break;
                case nameof(IOpenOrderItemAdapter.StopLimitPrice):
                    PopulateStopLimitPrice();
                    break;
            }
        }

        /// <summary>
        /// With no instrument, the order-type selector gets the default InstrumentTypes value.
        /// ShowMarketDepth is set through its property, so the header visibility also updates and
        /// SupportsMarketDepthChanged may fire. The panelAaopInfo and panelGreeks panels copy their
        /// IControlVisibility flag into Control.Visible.
        /// </summary>
        private void UpdateControlInstruments()
        {
            var instrumentType = _viewModel.Instrument != null ? _viewModel.Instrument.Type : default(InstrumentTypes);
            orderTypeSelector.InstrumentType = instrumentType;

            ShowMarketDepth = _viewModel.ShowMarketDepth;
            panelAaopInfo.Visible = panelAaopInfo.IsControlVisible;
            panelGreeks.Visible = panelGreeks.IsControlVisible;
        }

        /// <summary>
        /// Some cases match nameof members and some match raw strings. The raw strings must equal
        /// the names the view model raises, because the compiler does not check them.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The validation provider is enabled only while this tab is the selected one.
                case nameof(IOrderViewModel.TabIsSelected):
                    if (_currentValidationProvider != null)
                    {
                        _currentValidationProvider.IsEnabled = _viewModel.TabIsSelected;
                    }
                    break;
                case "SupportedOrderTypes":
                    PopulateOrderType();
                    PopulateStopLimitPrice();
                    UpdateTrailingStopControls();
                    break;
                // An instrument switch refreshes almost every control. Wrapping it in Initializing
                // collapses the panel size changes it causes into one SizeChanged at the end.
                case nameof(IOrderViewModel.Instrument):
                    Initializing = true;
                    UpdateControlInstruments();
                    UpdatePanelsVisibility();
                    PopulateAll();
                    UpdateButtonState();
                    Initializing = false;
                    break;
                case nameof(IOrderViewModel.Enabled):
                    UpdateEnabledState();
                    break;
                case nameof(IOrderViewModel.OrderIsValid):
                    OnOrderIsValidChanged();
                    break;
                case nameof(IOrderViewModel.CanPlaceOrder):
                    UpdateButtonState();
                    break;
                case "BuySell":
                    PopulateBuySell();
                    break;
                // Only the selected type is pushed here; the list of supported types is refreshed
                // by the SupportedOrderTypes case.
                case "OrderType":
                    orderTypeSelector.OrderType = _viewModel.PrimaryOrder.OrderType;
                    break;
                case "SupportedOrderBuySellTypes":
                    PopulateBuySell();
                    break;
                case nameof(IOrderViewModel.OrderPriceLabelText):
                    labelOrderPrice.Text = _viewModel.OrderPriceLabelText;
                    break;
            }
        }

        /// <summary>
        /// Applies the view model's Enabled flag to every input panel in one suspended layout pass.
        /// It then recomputes the buttons, whose state also depends on Enabled, and raises
        /// EnabledChanged. The control's own Enabled property is left unchanged.
        /// </summary>
        private void UpdateEnabledState()
        {
            SuspendLayout();

            var enabled = _viewModel.Enabled;

            panelAllocation.Enabled = enabled;
            AmountControl.Enabled = enabled;
            PanelEditOrder.Enabled = enabled;
            PanelPrice.Enabled = enabled;
            PanelEntryType.Enabled = enabled;
            PanelDuration.Enabled = enabled;
            PanelTrailingStopOrderControls.Enabled = enabled;
            PanelStopLimit.Enabled = enabled;
            panelRelatedStopLimit.Enabled = enabled;
            panelMargin.Enabled = enabled;
            panelInformation.Enabled = enabled;
            panelGreeks.Enabled = enabled;
            panelTradeMaker.Enabled = enabled;
            panelUnderlyingLegs.Enabled = enabled;
            PanelBuySell.Enabled = enabled;
            panelAaopInfo.Enabled = enabled;

            ResumeLayout();

            UpdateButtonState();

            OnEnabledChanged(EventArgs.Empty);
        }

        /// <summary>
        /// A full refresh request from the view model repopulates every control.
        /// </summary>
        private void ViewModelRefreshState(object sender, EventArgs e)
        {
            PopulateAll();
        }

        private void OrderViewModelApproveOrders(object sender, ApproveOrdersEventArgs e)
        {
            OrderUIHelper.ShowOrderApprovalDialog(this, e);
        }

        private void ViewModel_ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            TradeUIHelper.ShowPreTradeDisclaimers(_shell, e);
        }

        /// <summary>
        /// After the view model's locale changes, the price spinners, the duration selector and the
        /// amount panel are asked to refresh their display.
        /// </summary>
        private void OrderViewModelLocaleChanged(object sender, EventArgs e)
        {
            priceUpDownOrderPrice.ForceDisplayRefresh();
            priceUpDownDistance.ForceDisplayRefresh();
            priceUpDownStopLimit.ForceDisplayRefresh();
            priceUpDownTrailingStep.ForceDisplayRefresh();
            orderDurationSelector.ForceDisplayRefresh();
            panelAmount.ForceDisplayRefresh();
        }

        /// <summary>
        /// This handler and the next differ only in the flag passed to SetPrice: true from
        /// PriceSelected, false from PriceChanged.
        /// </summary>
        private void PriceUpDownOrderPricePriceSelected(object sender, EventArgs e)
        {
            if (ShouldIgnorePriceUpdate()) return;
            _viewModel.PrimaryOrder.SetPrice(priceUpDownOrderPrice.Price, true);
        }

        private void PriceUpDownOrderPricePriceChanged(object sender, EventArgs e)
        {
            if (ShouldIgnorePriceUpdate()) return;
            _viewModel.PrimaryOrder.SetPrice(priceUpDownOrderPrice.Price, false);
        }

        /// <summary>
        /// True when the order price is NaN or the auto-suggest value and the spinner shows 0. A
        /// spinner sitting at zero then does not overwrite an unset order price with 0. A non-zero
        /// spinner value, or an order that already has a real price, lets the update through.
        /// </summary>
        private bool ShouldIgnorePriceUpdate()
        {
            return PriceHelper.IsNaNOrAutoSuggestPriceValue(_viewModel.PrimaryOrder.Price)
            && priceUpDownOrderPrice.Price == 0.0;
        }

        /// <summary>
        /// Selecting a distance marks it as set by the user; a plain change clears that mark before
        /// the same value is stored.
        /// </summary>
        private void PriceUpDownDistancePriceSelected(object sender, EventArgs e)
        {
            _viewModel.PrimaryOrder.IsTrailingStopDistanceSetByUser = true;
            _viewModel.PrimaryOrder.SetTrailingStopPriceDistance(priceUpDownDistance.Price);
        }

        private void PriceUpDownDistancePriceChanged(object sender, EventArgs e)
        {
            _viewModel.PrimaryOrder.IsTrailingStopDistanceSetByUser = false;
            _viewModel.PrimaryOrder.SetTrailingStopPriceDistance(priceUpDownDistance.Price);
        }

        /// <summary>
        /// The trailing step follows the same split as the price: true when selected, false when
        /// merely changed.
        /// </summary>
        private void PriceUpDownTrailingStepPriceSelected(object sender, EventArgs e)
        {
            _viewModel.SetPrimaryOrderTrailingStep(priceUpDownTrailingStep.Price, true);
        }

        private void PriceUpDownTrailingStepPriceChanged(object sender, EventArgs e)
        {
            _viewModel.SetPrimaryOrderTrailingStep(priceUpDownTrailingStep.Price, false);
        }

        /// <summary>
        /// Same user-set marking as the distance: selecting marks the stop-limit price as set by
        /// the user, a change clears the mark.
        /// </summary>
        private void PriceUpDownStopLimit_PriceSelected(object sender, EventArgs e)
        {
            _viewModel.PrimaryOrder.IsStopLimitPriceSetByUser = true;
            _viewModel.PrimaryOrder.SetStopLimitPrice(priceUpDownStopLimit.Price);
        }

        private void PriceUpDownStopLimit_PriceChanged(object sender, EventArgs e)
        {
            _viewModel.PrimaryOrder.IsStopLimitPriceSetByUser = false;
            _viewModel.PrimaryOrder.SetStopLimitPrice(priceUpDownStopLimit.Price);
        }

        /// <summary>
        /// Buy/sell and open/close are sent in one call, taken together from the selector.
        /// </summary>
        private void BuySellSelectorSelectionChanged(object sender, EventArgs e)
        {
            _viewModel.SetPrimaryOrderBuySellOpenCloseType(buySellSelector.BuySell, buySellSelector.OpenClose);
        }

        /// <summary>
        /// Ignores the Unspecified placeholder. If the view model rejects the choice with
        /// ArgumentException, the selector is repopulated from the order so it shows the order's
        /// current duration again rather than the rejected one.
        /// </summary>
        private void OrderDurationSelectorSelectionChanged(object sender, SelectorEventArgs e)
        {
            if (orderDurationSelector.Duration == DurationType.Unspecified) return;

            try
            {
                _viewModel.SetPrimaryOrderDuration(
                    orderDurationSelector.Duration,
                    orderDurationSelector.Date,
                    orderDurationSelector.DurationPeriod,
                    e.UserInteraction);
            }
            catch (ArgumentException)
            {
                PopulateDuration();
            }
        }

        /// <summary>
        /// Ignores Unspecified. After the type change, the price spinner is shown only if the new
        /// order type has PriceEnabled. Hiding it also hides its label through
        /// PriceControlsVisibleChanged.
        /// </summary>
        private void OrderTypeSelectorSelectionChanged(object sender, SelectorEventArgs e)
        {
            if (orderTypeSelector.OrderType == OrderType.Unspecified) return;

            _viewModel.SetPrimaryOrderType(orderTypeSelector.OrderType, e.UserInteraction);
            priceUpDownOrderPrice.Visible = _viewModel.PrimaryOrder.PriceEnabled;
        }

        private void btn_PlaceOrder_Click(object sender, EventArgs e)
        {
            _viewModel.ProcessEditOrder();
        }

        private void btn_Enable_Click(object sender, EventArgs e)
        {
            _viewModel.EnablePlaceOrder();
        }

        private void CancelButtonOnClick(object sender, EventArgs e)
        {
            _viewModel.ProcessCancelOrder();
        }

        /// <summary>
        /// Panel size changes reach the host only outside initialization. During it they are
        /// dropped here and replaced by the single SizeChanged that Initializing raises when it
        /// turns false.
        /// </summary>
        private void SubControlSizeChanged(object sender, EventArgs eventArgs)
        {
            if (!Initializing)
            {
                OnSizeChanged();
            }
        }

        /// <summary>
        /// Opens the trade-maker dialog module as a single instance, passing the clicked
        /// trade-maker id in the parameters.
        /// </summary>
        private void TradeMakerLinkClicked(object sender, TradeMakerLinkClickedEventArgs e)
        {
            var parameters = new ModuleParameters
            {
                TradeMakerId = e.TradeMakerId
            };

            OnModuleLaunchRequired(this, new ModuleLaunchEventArgs(
                "Trade.All.TradeMakerDialog", parameters, LaunchState.SingleInstance));
        }

        /// <summary>
        /// Drag events from the legs panel are raised again as this control's own DragEnter and
        /// DragDrop, so handlers attached to the view see drops onto that panel.
        /// </summary>
        private void UnderlyingLegsDragEnter(object sender, DragEventArgs e)
        {
            OnDragEnter(e);
        }

        private void UnderlyingLegsDragDrop(object sender, DragEventArgs e)
        {
            OnDragDrop(e);
        }

        /// <summary>
        /// Flips the stored setting. The null check covers clicks that arrive after Dispose has
        /// cleared the view model.
        /// </summary>
        private void ContextMenu_IsRelatedOrdersVisible(object sender, EventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.RelatedOrdersPanelEnabledFromSettings = !_viewModel.RelatedOrdersPanelEnabledFromSettings;
            }
        }

        private void ContextMenu_IsMarginPanelVisible(object sender, EventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.MarginPanelEnabledFromSettings = !_viewModel.MarginPanelEnabledFromSettings;
            }
        }

        /// <summary>
        /// Copies the complete primary-order state into every control in a fixed order. Used for
        /// RefreshState and after an instrument switch.
        /// </summary>
        private void PopulateAll()
        {
            PopulateOrderType();
            PopulateBuySell();
            PopulateDuration();
            PopulatePrice();
            PopulateStopLimitPrice();
            PopulateTrailingStopDistance();
            PopulateTrailingStopPriceChangeThreshold();
            PopulateEditOrder();
            PopulatePlaceOrderButton();
            PopulateAllocationKeyControl();
        }

        /// <summary>
        /// The distance and trailing-step spinners measure from the current order price. The
        /// distance direction is derived from buy/sell together with order type.
        /// </summary>
        private void UpdateTrailingStopControls()
        {
            priceUpDownDistance.BasePrice = _viewModel.PrimaryOrder.Price;
            priceUpDownDistance.DistancePriceDirection = PriceHelper.GetPriceDistanceDirection(_viewModel.PrimaryOrder.BuySell, _viewModel.PrimaryOrder.OrderType);
            priceUpDownTrailingStep.BasePrice = _viewModel.PrimaryOrder.Price;
        }

        /// <summary>
        /// The supported list is assigned before the selected type, with both writes inside
        /// BeginUpdate and EndUpdate. The enabled state then follows the order's OrderTypeEnabled
        /// flag.
        /// </summary>
        private void PopulateOrderType()
        {
            SuspendLayout();

            orderTypeSelector.BeginUpdate();

            orderTypeSelector.SupportedOrderTypes = _viewModel.PrimaryOrder.SupportedOrderTypes;
            orderTypeSelector.OrderType = _viewModel.PrimaryOrder.OrderType;

            orderTypeSelector.EndUpdate();

            var isEnabled = _viewModel.PrimaryOrder.OrderTypeEnabled;
            orderTypeSelector.Enabled = isEnabled;

            ResumeLayout();
        }

        /// <summary>
        /// Returns early without an instrument, because SetContent needs its last trading date.
        /// When the order has no duration the selector content is left as it is, but visibility and
        /// enabled state are still applied.
        /// </summary>
        private void PopulateDuration()
        {
            if (orderDurationSelector == null || _viewModel.Instrument == null)
            {
                return;
            }

            SuspendLayout();

            if (_viewModel.PrimaryOrder.OrderDuration != null)
            {
                // The selector's own MinDate is passed back as the lower bound, so that bound
                // stays unchanged.
                orderDurationSelector.SetContent(
                    _viewModel.Instrument.LastTradingDate,
                    orderDurationSelector.MinDate,
                    _viewModel.PrimaryOrder.SupportedOrderDurations,
                    _viewModel.PrimaryOrder.SupportedOrderDurationPeriodEndDates,
                    _viewModel.PrimaryOrder.IsOrderDurationSetByUser,
                    _viewModel.PrimaryOrder.OrderDuration);
            }

            var isEnabled = _viewModel.PrimaryOrder.OrderDurationEnabled;
            labelOrderDuration.Visible = isEnabled;
            orderDurationSelector.Visible = isEnabled;
            orderDurationSelector.Enabled = isEnabled;

            ResumeLayout();
        }

        /// <summary>
        /// Chooses what the selector shows. First choice is the order's own pair if supported; with
        /// no supported types at all, Unspecified for both. Next comes the order's buy/sell with
        /// the opposite open/close, and last the first supported pair. Example: supported [Sell/X]
        /// and an order Buy/Y fail the first and third tests, so Sell/X is selected.
        /// </summary>
        private void PopulateBuySell()
        {
            SuspendLayout();

            try
            {
                buySellSelector.BeginUpdate();

                // A null list is treated as empty, so the Length check below sees zero instead of
                // failing.
                var supportedBuySellTypes = _viewModel.PrimaryOrder.SupportedBuySellTypes ?? new OrderBuySellType[] { };
                buySellSelector.SupportedBuySellTypes = supportedBuySellTypes;

                if (buySellSelector.IsSupportedBuySellType(_viewModel.PrimaryOrder.BuySell, _viewModel.PrimaryOrder.OpenClose))
                {
                    SetBuySellOpenClose(buySellSelector, _viewModel.PrimaryOrder.BuySell, _viewModel.PrimaryOrder.OpenClose);
                }
                else if (buySellSelector.SupportedBuySellTypes.Length == 0)
                {
                    SetBuySellOpenClose(buySellSelector, BuySellType.Unspecified, OpenCloseType.Unspecified);
                }
                else
                {
                    // try to set the opposite OpenClose for the selected BuySell
                    var oppositeOpenCloseType = TradeHelper.OppositeOpenClose(_viewModel.PrimaryOrder.OpenClose);
                    if (buySellSelector.IsSupportedBuySellType(_viewModel.PrimaryOrder.BuySell, oppositeOpenCloseType))
                    {
                        SetBuySellOpenClose(buySellSelector, _viewModel.PrimaryOrder.BuySell, oppositeOpenCloseType);
                    }
                    else
                    {
                        // opposite doesn't exist, so switch to the first supported type
                        SetBuySellOpenClose(
                            buySellSelector,
                            buySellSelector.SupportedBuySellTypes[0].BuySell,
                            buySellSelector.SupportedBuySellTypes[0].OpenClose);
                    }
                }

                // In radio-button mode the selector docks right with a fixed right padding, and
                // the row takes the selector's preferred height. A height change here raises
                // pnlBuySell.SizeChanged, which reaches the host through SubControlSizeChanged.
                if (buySellSelector.UseRadioButtons)
                {
                    var currentSize = buySellSelector.GetPreferredSize(buySellSelector.Size);
                    buySellSelector.Dock = DockStyle.Right;
                    pnlBuySell.Padding = new Padding(
                         buySellSelector.Padding.Left,
                         buySellSelector.Padding.Top,
                         BuySellSelectorRightPudding,
                         buySellSelector.Padding.Bottom);
                    pnlBuySell.Height = currentSize.Height;
                }
            }
            finally
            {
                buySellSelector.EndUpdate();
            }

            // Buy/sell cannot be changed while existing orders are being edited.
            var isEnabled = !_viewModel.IsEditingOrders;
            buySellSelector.Enabled = isEnabled;

            ResumeLayout();
        }

        private void SetBuySellOpenClose(BuySellSelector selector, BuySellType buySellType, OpenCloseType openCloseType)
        {
            selector.BuySell = buySellType;
            selector.OpenClose = openCloseType;
        }

        /// <summary>
        /// Configures the spinner from the instrument, then sets the minimum before the price is
        /// assigned. Instruments that allow zero and negative prices get a range that mirrors the
        /// maximum: a maximum of 1000 gives a minimum of -1000. All others start at 0.
        /// </summary>
        private void PopulatePrice()
        {
            SuspendLayout();

            UIHelper.SetupPriceUpDownData(priceUpDownOrderPrice, _viewModel.Instrument, false);

            if (_viewModel.Instrument != null
            && _viewModel.Instrument.CanTradeZeroAndNegativePrices)
            {
                priceUpDownOrderPrice.Minimum = -priceUpDownOrderPrice.Maximum;
            }
            else
            {
                priceUpDownOrderPrice.Minimum = 0;
            }

            priceUpDownOrderPrice.Price = _viewModel.PrimaryOrder.Price;

            // OrderIsValid becomes true only when both the dealer bid and ask exist with a type
            // other than Unspecified or Indicative. Example: an indicative bid with a firm ask
            // gives false. If the view model raises PropertyChanged for it,
            // ViewModelPropertyChanged passes it on as OrderIsValidChanged.
            var bid = _viewModel.DealerBid != null
            && _viewModel.DealerBid.Type != PriceType.Unspecified
            && _viewModel.DealerBid.Type != PriceType.Indicative;

            var ask = _viewModel.DealerAsk != null
            && _viewModel.DealerAsk.Type != PriceType.Unspecified
            && _viewModel.DealerAsk.Type != PriceType.Indicative;

            _viewModel.OrderIsValid = bid && ask;

            PanelPrice.Visible = _viewModel.PriceUpDownVisible;

            ResumeLayout();
        }

        /// <summary>
        /// The order id is formatted with the invariant culture, and the panel showing it is
        /// visible only while editing.
        /// </summary>
        private void PopulateEditOrder()
        {
            SuspendLayout();

            textBoxEditOrder.Text = _viewModel.OrderId.ToString(CultureInfo.InvariantCulture);
            PanelEditOrder.Visible = _viewModel.IsEditingOrders;

            ResumeLayout();
        }

        /// <summary>
        /// A NaN or auto-suggest distance leaves the spinner's value and setup untouched.
        /// Visibility requires both the enabled flag and the visible flag.
        /// </summary>
        private void PopulateTrailingStopDistance()
        {
            SuspendLayout();

            if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(_viewModel.PrimaryOrder.TrailingStopPriceDistance))
            {
                priceUpDownDistance.Price = _viewModel.PrimaryOrder.TrailingStopPriceDistance;
                UIHelper.SetupPriceUpDownData(priceUpDownDistance, _viewModel.Instrument, false);
            }

            var isEnabled = _viewModel.TrailingStopPriceDistanceEnabled && _viewModel.TrailingStopPriceDistanceVisible;
            labelDistance.Visible = isEnabled;
            priceUpDownDistance.Visible = isEnabled;

            ResumeLayout();
        }

        /// <summary>
        /// Same rule for the trailing step: only real values are written, and visibility follows
        /// TrailingStopPriceChangeThresholdEnabled.
        /// </summary>
        private void PopulateTrailingStopPriceChangeThreshold()
        {
            SuspendLayout();

            if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(_viewModel.PrimaryOrder.TrailingStopPriceChangeThreshold))
            {
                priceUpDownTrailingStep.Price = _viewModel.PrimaryOrder.TrailingStopPriceChangeThreshold;
                UIHelper.SetupPriceUpDownData(priceUpDownTrailingStep, _viewModel.Instrument, false);
            }

            var isEnabled = _viewModel.TrailingStopPriceChangeThresholdEnabled;
            labelTrailingStep.Visible = isEnabled;
            priceUpDownTrailingStep.Visible = isEnabled;

            ResumeLayout();
        }

        /// <summary>
        /// Only real stop-limit values are written to the spinner. It shows when StopLimitVisible
        /// is set but accepts input only when the order's LimitPriceEnabled is set.
        /// </summary>
        private void PopulateStopLimitPrice()
        {
            SuspendLayout();

            if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(_viewModel.PrimaryOrder.StopLimitPrice))
            {
                priceUpDownStopLimit.Price = _viewModel.PrimaryOrder.StopLimitPrice;
                UIHelper.SetupPriceUpDownData(priceUpDownStopLimit, _viewModel.Instrument, false);
            }

            var isEnabled = _viewModel.StopLimitVisible;
            labelStopLimit.Visible = isEnabled;
            priceUpDownStopLimit.Visible = isEnabled;

            var isPriceEnabled = _viewModel.PrimaryOrder.LimitPriceEnabled;
            priceUpDownStopLimit.Enabled = isPriceEnabled;

            ResumeLayout();
        }

        private void PopulatePlaceOrderButton()
        {
            ButtonPlaceOrder.Text = _viewModel.OrderButtonText;
        }

        /// <summary>
        /// Allocation can be changed only while OrderId is 0.
        /// </summary>
        private void PopulateAllocationKeyControl()
        {
            panelAllocation.Enabled = _viewModel.OrderId == 0;
        }

        /// <summary>
        /// The enable and place-order buttons both also require the view model's Enabled flag.
        /// Cancel shows only while editing and only while the enable button is hidden. With Cancel
        /// visible, place-order and enable take their recorded positions; without it, place-order
        /// moves to Cancel's spot and enable to place-order's recorded spot. Example: editing with
        /// EnableBeforeOrder false shows Cancel and keeps both buttons where they started.
        /// </summary>
        private void UpdateButtonState()
        {
            SuspendLayout();

            ButtonEnable.Enabled = _viewModel.CanEnablePlaceOrder && _viewModel.Enabled;
            ButtonEnable.Visible = _viewModel.EnableBeforeOrder && _viewModel.Enabled;
            ButtonPlaceOrder.Enabled = _viewModel.CanPlaceOrder && _viewModel.Enabled;
            btn_Cancel.Visible = _viewModel.IsEditingOrders && !ButtonEnable.Visible;
            btn_Cancel.Enabled = _viewModel.IsEditingOrders && !ButtonEnable.Visible;
            ButtonPlaceOrder.Location = btn_Cancel.Visible ? _placeOrderEditOrdersPosition : btn_Cancel.Location;
            ButtonEnable.Location = btn_Cancel.Visible ? _enablePlaceOrderEditOrdersPosition : _placeOrderEditOrdersPosition;

            ResumeLayout();
        }

        /// <summary>
        /// Sets the initial spinner visibility during Initialize. The distance label follows its
        /// spinner through DistanceControlsVisibleChanged, while the trailing-step and stop-limit
        /// labels are set directly here.
        /// </summary>
        private void UpdatePriceVisibility()
        {
            SuspendLayout();

            // trailing stop
            priceUpDownDistance.Visible = _viewModel.TrailingStopPriceDistanceEnabled;

            // price step
            var visible = _viewModel.TrailingStopPriceChangeThresholdEnabled;
            labelTrailingStep.Visible = visible;
            priceUpDownTrailingStep.Visible = visible;

            // stop limit
            visible = _viewModel.StopLimitVisible;
            labelStopLimit.Visible = visible;
            priceUpDownStopLimit.Visible = visible;

            priceUpDownStopLimit.Enabled = _viewModel.StopLimitEnabled;

            ResumeLayout();
        }

        /// <summary>
        /// Only the underlying-legs panel takes its visibility from the view model here.
        /// </summary>
        private void UpdatePanelsVisibility()
        {
            panelUnderlyingLegs.Visible = _viewModel.UnderlyingLegsPanelVisible;
        }

        /// <summary>
        /// Passes the value in the view model's current amount format and always reports success.
        /// </summary>
        public bool TrySetFormattedAmount(double amountValue)
        {
            _viewModel.AmountValue = amountValue;
            return true;
        }

        /// <summary>
        /// The format is switched to Decimal before the value is set, so the amount is taken as a
        /// plain decimal. Always reports success.
        /// </summary>
        public bool TrySetRawAmount(double amount)
        {
            _viewModel.AmountValueFormat = AmountInputFormat.Decimal;
            _viewModel.AmountValue = amount;
            return true;
        }

        #region SubControlEvents

        /// <summary>
        /// The sign of the requested amount picks the side: positive buys, negative sells, and zero
        /// leaves the selector alone. The magnitude is sent as a decimal amount and the amount
        /// field gets focus. Example: -250 selects Sell and sets 250.
        /// </summary>
        private void SubControlRequestSetAmount(object sender, SetAmountEventArgs e)
        {
            BuySellType buySellType = BuySellType.Unspecified;

            if (e.Amount > 0)
            {
                buySellType = BuySellType.Buy;
            }
            else if (e.Amount < 0)
            {
                buySellType = BuySellType.Sell;
            }

            if (buySellType != BuySellType.Unspecified)
                buySellSelector.BuySell = buySellType;

            _viewModel.AmountValueFormat = AmountInputFormat.Decimal;
            _viewModel.AmountValue = Math.Abs(e.Amount);
            FocusAmountField();
        }

        /// <summary>
        /// Launches the trading-conditions report for the current account, or an empty account id
        /// if there is none, and for the instrument if there is one. The original sender is passed
        /// on as the event source.
        /// </summary>
        private void SubControlRequestShowTradingConditions(object sender, EventArgs e)
        {
            var parameters = new ModuleParameters
            {
                Account = _viewModel.Account?.AccountId ?? string.Empty
            };

            if (_viewModel.Instrument != null)
            {
                parameters.Instruments.Add(_viewModel.Instrument);
            }

            OnModuleLaunchRequired(sender, new ModuleLaunchEventArgs("MyAccount.Reports.TradingConditions", parameters, LaunchState.SingleInstanceSelf));
        }

        #endregion

        /// <summary>
        /// Each listed panel reports size changes through SubControlSizeChanged, so growth of any
        /// of them reaches the host that calls GetHeight.
        /// </summary>
        private void SubscribeToPanelSizeChanged()
        {
            panelAllocation.SizeChanged += SubControlSizeChanged;
            panelMargin.SizeChanged += SubControlSizeChanged;
            panelRelatedStopLimit.SizeChanged += SubControlSizeChanged;
            panelControls.SizeChanged += SubControlSizeChanged;
            panelInformation.SizeChanged += SubControlSizeChanged;
            panelGreeks.SizeChanged += SubControlSizeChanged;
            panelContractOptionsSelector.SizeChanged += SubControlSizeChanged;
            pnlBuySell.SizeChanged += SubControlSizeChanged;
            pnlPrice.SizeChanged += SubControlSizeChanged;
            panelUnderlyingLegs.SizeChanged += SubControlSizeChanged;
            panelAmount.SizeChanged += SubControlSizeChanged;
            panelAaopInfo.SizeChanged += SubControlSizeChanged;
            panelMarketDepth.SizeChanged += SubControlSizeChanged;
        }

        private void UnsubscribeToPanelSizeChanged()
        {
            panelAllocation.SizeChanged -= SubControlSizeChanged;
            panelMargin.SizeChanged -= SubControlSizeChanged;
            panelRelatedStopLimit.SizeChanged -= SubControlSizeChanged;
            panelInformation.SizeChanged -= SubControlSizeChanged;
            panelGreeks.SizeChanged -= SubControlSizeChanged;
            panelContractOptionsSelector.SizeChanged -= SubControlSizeChanged;
            pnlBuySell.SizeChanged -= SubControlSizeChanged;
            pnlPrice.SizeChanged -= SubControlSizeChanged;
            panelUnderlyingLegs.SizeChanged -= SubControlSizeChanged;
            panelAmount.SizeChanged -= SubControlSizeChanged;
            panelAaopInfo.SizeChanged -= SubControlSizeChanged;
            panelMarketDepth.SizeChanged -= SubControlSizeChanged;
        }

        /// <summary>
        /// Only the allocation panel can ask for a module launch; the request is passed on through
        /// ModuleLaunchRequired.
        /// </summary>
        private void SubscribeToPanelModuleLaunchRequired()
        {
            panelAllocation.ModuleLaunchRequired += OnModuleLaunchRequired;
        }

        private void UnsubscribeToPanelModuleLaunchRequired()
        {
            panelAllocation.ModuleLaunchRequired -= OnModuleLaunchRequired;
        }

        public event EventHandler<ModuleLaunchEventArgs> ModuleLaunchRequired;

        /// <summary>
        /// Maps validation keys to the controls that show their error icons. OpenClose shares
        /// buySellSelector with BuySell, and PositionBuildUp shares the allocation key selector
        /// with AllocationKey. The provider is stored even when null, which leaves the
        /// TabIsSelected case and DisableUIValidation doing nothing.
        /// </summary>
        private void SetupUIValidation(Controls.ValidationProvider validationProvider)
        {
            if (validationProvider != null)
            {
                validationProvider.AddMapping("Amount", panelAmount.ValidationPlaceholder, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("BuySell", buySellSelector, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("OrderType", orderTypeSelector, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("OrderDuration", orderDurationSelector, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("OrderPrice", priceUpDownOrderPrice, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("TrailingStopPriceDistance", priceUpDownDistance, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("TrailingStopPriceChangeThreshold", priceUpDownTrailingStep, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("OpenClose", buySellSelector, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("AllocationKey", panelAllocation.AllocationKeySelector, ErrorIconAlignment.TopRight);
                validationProvider.AddMapping("PositionBuildUp", panelAllocation.AllocationKeySelector, ErrorIconAlignment.TopRight);
                validationProvider.AddMapping("PriceLevel2", priceUpDownStopLimit, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping(string.Empty, ButtonPlaceOrder, ErrorIconAlignment.MiddleLeft);
            }

            _currentValidationProvider = validationProvider;
        }

        /// <summary>
        /// The null check plus the reset to null mean a second call does nothing.
        /// </summary>
        private void DisableUIValidation()
        {
            if (_currentValidationProvider == null) return;

            _currentValidationProvider.ClearMapping();
            _currentValidationProvider = null;
        }

        private void OnSizeChanged()
        {
            OnSizeChanged(EventArgs.Empty);
        }

        private void OnOrderIsValidChanged()
        {
            OrderIsValidChanged.SafeInvoke(this, new EventArgs());
        }

        /// <summary>
        /// Keeps the original sender, so a launch requested by the allocation panel arrives with
        /// that panel as sender.
        /// </summary>
        private void OnModuleLaunchRequired(object sender, ModuleLaunchEventArgs e)
        {
            ModuleLaunchRequired.SafeInvoke(sender, e);
        }

        /// <summary>
        /// Updates the header and the tracked flag together, so GetHeight always reads the
        /// requested state.
        /// </summary>
        private void SetPanelHeaderVisibility(bool visible)
        {
            PanelHeader.Visible = visible;
            _panelHeaderVisible = visible;
        }

        /// <summary>
        /// The IsDisposed guard stops the teardown from running twice. Handlers are removed from
        /// the controls and from the view model before it is disposed and cleared. Three child
        /// panels are disposed explicitly; the rest are left to base.Dispose along with the control
        /// tree.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                DisableUIValidation();

                orderTypeSelector.SelectionChanged -= OrderTypeSelectorSelectionChanged;
                orderDurationSelector.SelectionChanged -= OrderDurationSelectorSelectionChanged;
                buySellSelector.SelectionChanged -= BuySellSelectorSelectionChanged;
                priceUpDownOrderPrice.PriceChanged -= PriceUpDownOrderPricePriceChanged;
                priceUpDownOrderPrice.PriceSelected -= PriceUpDownOrderPricePriceSelected;
                priceUpDownDistance.PriceChanged -= PriceUpDownDistancePriceChanged;
                priceUpDownDistance.PriceSelected -= PriceUpDownDistancePriceSelected;
                priceUpDownDistance.VisibleChanged -= DistanceControlsVisibleChanged;
                priceUpDownTrailingStep.PriceChanged -= PriceUpDownTrailingStepPriceChanged;
                priceUpDownTrailingStep.PriceSelected -= PriceUpDownTrailingStepPriceSelected;
                priceUpDownOrderPrice.VisibleChanged -= PriceControlsVisibleChanged;
                priceUpDownDistance.VisibleChanged -= DistanceControlsVisibleChanged;
                priceUpDownStopLimit.PriceChanged -= PriceUpDownStopLimit_PriceChanged;
                priceUpDownStopLimit.PriceSelected -= PriceUpDownStopLimit_PriceSelected;
                btn_Cancel.Click -= CancelButtonOnClick;
                ButtonPlaceOrder.Click -= btn_PlaceOrder_Click;
                ButtonEnable.Click -= btn_Enable_Click;
                panelInformation.RequestShowTradingConditions -= SubControlRequestShowTradingConditions;
                panelInformation.RequestSetAmount -= SubControlRequestSetAmount;
                panelContractOptionsSelector.ContractOptionsInstrumentChanged -= OnContractOptionsInstrumentChanged;
                panelTradeMaker.TradeMakerLinkClicked -= TradeMakerLinkClicked;
                panelUnderlyingLegs.DragEnter -= UnderlyingLegsDragEnter;
                panelUnderlyingLegs.DragDrop -= UnderlyingLegsDragDrop;

                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                    _viewModel.RefreshState -= ViewModelRefreshState;
                    _viewModel.ApproveOrders -= OrderViewModelApproveOrders;
                    _viewModel.ShowPreTradeDisclaimer -= ViewModel_ShowPreTradeDisclaimer;
                    // PrimaryOrder is read here, while the view model is still alive, to detach
                    // the order handler.
                    _viewModel.PrimaryOrder.PropertyChanged -= PrimaryOrderOnPropertyChanged;
                    _viewModel.LocaleChanged -= OrderViewModelLocaleChanged;

                    _viewModel.Dispose();
                    _viewModel = null;
                }

                panelRelatedStopLimit.Dispose();
                panelAmount.Dispose();
                panelAaopInfo.Dispose();

                UnsubscribeToPanelSizeChanged();
                UnsubscribeToPanelModuleLaunchRequired();

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Keeps the price label's visibility matched to its spinner.
        /// </summary>
        private void PriceControlsVisibleChanged(object sender, EventArgs e)
        {
            labelOrderPrice.Visible = priceUpDownOrderPrice.Visible;
        }

        /// <summary>
        /// Keeps the distance label's visibility matched to its spinner.
        /// </summary>
        private void DistanceControlsVisibleChanged(object sender, EventArgs e)
        {
            labelDistance.Visible = priceUpDownDistance.Visible;
        }

        /// <summary>
        /// Raised again with this view as sender, so listeners do not depend on the inner panel.
        /// </summary>
        private void OnContractOptionsInstrumentChanged(object sender, EventArgs e)
        {
            ContractOptionsInstrumentChanged.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Container for non-control components; Dispose disposes it when present.
        /// </summary>
        private IContainer components;
        private Panel panelOrderControls;
        private Button btn_PlaceOrder;
        private Label labelDistance;
        private PriceUpDown priceUpDownDistance;
        private RelatedOrdersPanelControl panelRelatedStopLimit;
        private Label labelTrailingStep;
        private PriceUpDown priceUpDownTrailingStep;
        private MarginPanelControl panelMargin;
        private Panel panelControls;
        private Panel pnlEditOrder;
        private TextBox textBoxEditOrder;
        private Label labelEditOrder;
        private AllocationPanelControl panelAllocation;
        private Panel pnlPlaceOrder;
        private Panel pnlEntryType;
        private Panel pnlTrailingStopOrderControls;
        private OrderTypeSelector orderTypeSelector;
        private Label labelOrderType;
        private Button btn_Cancel;
        private InformationPanelControl panelInformation;
        private Panel pnlStopLimit;
        private Label labelStopLimit;
        private PriceUpDown priceUpDownStopLimit;
        private ContractOptionsSelector panelContractOptionsSelector;
        private CollapsiblePanel panelHeader;
        private Panel pnlBuySell;
        private Label labelBuySell;
        private BuySellSelector buySellSelector;
        private Panel panelOrderDuration;
        private Label labelOrderDuration;
        private OrderDurationSelector orderDurationSelector;
        private Panel pnlPrice;
        private PriceUpDown priceUpDownOrderPrice;
        private Label labelOrderPrice;
        private TradeMakerPanelControl panelTradeMaker;
        private UnderlyingLegsPanelControl panelUnderlyingLegs;
        private AmountPanelControl panelAmount;
        private AaopInfoPanelControl panelAaopInfo;
        private MarketDepthPanelControl panelMarketDepth;
        private GreeksPanelControl panelGreeks;
        private Button btn_Enable;

        /// <summary>
        /// Creates every child control and nests them: row panels go inside panelControls and
        /// panelOrderControls, and the three buttons go inside pnlPlaceOrder. Localized layout is
        /// applied from resources while layout is suspended. The distance and trailing-step
        /// spinners use Distance mode, the price spinners disable rounding, and the market-depth
        /// panel starts with IsControlVisible false.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OrderView));
            this.panelOrderControls = new Panel();
            this.panelControls = new Panel();
            this.pnlStopLimit = new Panel();
            this.labelStopLimit = new Label();
            this.priceUpDownStopLimit = new PriceUpDown();
            this.pnlTrailingStopOrderControls = new Panel();
            this.priceUpDownTrailingStep = new PriceUpDown();
            this.labelTrailingStep = new Label();
            this.labelDistance = new Label();
            this.priceUpDownDistance = new PriceUpDown();
            this.panelOrderDuration = new Panel();
            this.labelOrderDuration = new Label();
            this.orderDurationSelector = new OrderDurationSelector();
            this.pnlPrice = new Panel();
            this.priceUpDownOrderPrice = new PriceUpDown();
            this.labelOrderPrice = new Label();
            this.pnlEntryType = new Panel();
            this.orderTypeSelector = new OrderTypeSelector();
            this.labelOrderType = new Label();
            this.pnlBuySell = new Panel();
            this.labelBuySell = new Label();
            this.buySellSelector = new BuySellSelector();
            this.pnlEditOrder = new Panel();
            this.textBoxEditOrder = new TextBox();
            this.labelEditOrder = new Label();
            this.btn_PlaceOrder = new Button();
            this.pnlPlaceOrder = new Panel();
            this.btn_Enable = new Button();
            this.btn_Cancel = new Button();
            this.panelTradeMaker = new TradeMakerPanelControl();
            this.panelMargin = new MarginPanelControl();
            this.panelInformation = new InformationPanelControl();
            this.panelRelatedStopLimit = new RelatedOrdersPanelControl();
            this.panelAllocation = new AllocationPanelControl();
            this.panelContractOptionsSelector = new ContractOptionsSelector();
            this.panelAaopInfo = new AaopInfoPanelControl();
            this.panelHeader = new CollapsiblePanel();
            this.panelMarketDepth = new MarketDepthPanelControl();
            this.panelUnderlyingLegs = new UnderlyingLegsPanelControl();
            this.panelAmount = new AmountPanelControl();
            this.panelGreeks = new GreeksPanelControl();
            this.panelOrderControls.SuspendLayout();
            this.panelControls.SuspendLayout();
            this.pnlStopLimit.SuspendLayout();
            this.pnlTrailingStopOrderControls.SuspendLayout();
            this.panelOrderDuration.SuspendLayout();
            this.pnlPrice.SuspendLayout();
            this.pnlEntryType.SuspendLayout();
            this.pnlBuySell.SuspendLayout();
            this.pnlEditOrder.SuspendLayout();
            this.pnlPlaceOrder.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelOrderControls
            // 
            resources.ApplyResources(this.panelOrderControls, "panelOrderControls");
            this.panelOrderControls.Controls.Add(this.panelControls);
            this.panelOrderControls.Controls.Add(this.pnlBuySell);
            this.panelOrderControls.Controls.Add(this.pnlEditOrder);
            this.panelOrderControls.Name = "panelOrderControls";
            // 
            // panelControls
            // 
            resources.ApplyResources(this.panelControls, "panelControls");
            this.panelControls.Controls.Add(this.pnlStopLimit);
            this.panelControls.Controls.Add(this.pnlTrailingStopOrderControls);
            this.panelControls.Controls.Add(this.panelOrderDuration);
            this.panelControls.Controls.Add(this.pnlPrice);
            this.panelControls.Controls.Add(this.pnlEntryType);
            this.panelControls.Name = "panelControls";
            // 
            // pnlStopLimit
            // 
            resources.ApplyResources(this.pnlStopLimit, "pnlStopLimit");
            this.pnlStopLimit.Controls.Add(this.labelStopLimit);
            this.pnlStopLimit.Controls.Add(this.priceUpDownStopLimit);
            this.pnlStopLimit.Name = "pnlStopLimit";
            // 
            // labelStopLimit
            // 
            resources.ApplyResources(this.labelStopLimit, "labelStopLimit");
            this.labelStopLimit.Name = "labelStopLimit";
            // 
            // priceUpDownStopLimit
            // 
            resources.ApplyResources(this.priceUpDownStopLimit, "priceUpDownStopLimit");
            this.priceUpDownStopLimit.Name = "priceUpDownStopLimit";
            this.priceUpDownStopLimit.UseRounding = false;
            // 
            // pnlTrailingStopOrderControls
            // 
            resources.ApplyResources(this.pnlTrailingStopOrderControls, "pnlTrailingStopOrderControls");
            this.pnlTrailingStopOrderControls.Controls.Add(this.priceUpDownTrailingStep);
            this.pnlTrailingStopOrderControls.Controls.Add(this.labelTrailingStep);
            this.pnlTrailingStopOrderControls.Controls.Add(this.labelDistance);
            this.pnlTrailingStopOrderControls.Controls.Add(this.priceUpDownDistance);
            this.pnlTrailingStopOrderControls.Name = "pnlTrailingStopOrderControls";
            // 
            // priceUpDownTrailingStep
            // 
            resources.ApplyResources(this.priceUpDownTrailingStep, "priceUpDownTrailingStep");
            this.priceUpDownTrailingStep.Mode = PriceUpDownMode.Distance;
            this.priceUpDownTrailingStep.Name = "priceUpDownTrailingStep";
            this.priceUpDownTrailingStep.UseRounding = false;
            // 
            // labelTrailingStep
            // 
            resources.ApplyResources(this.labelTrailingStep, "labelTrailingStep");
            this.labelTrailingStep.Name = "labelTrailingStep";
            // 
            // labelDistance
            // 
            resources.ApplyResources(this.labelDistance, "labelDistance");
            this.labelDistance.Name = "labelDistance";
            // 
            // priceUpDownDistance
            // 
            resources.ApplyResources(this.priceUpDownDistance, "priceUpDownDistance");
            this.priceUpDownDistance.Mode = PriceUpDownMode.Distance;
            this.priceUpDownDistance.Name = "priceUpDownDistance";
            this.priceUpDownDistance.UseRounding = false;
            // 
            // panelOrderDuration
            // 
            this.panelOrderDuration.Controls.Add(this.labelOrderDuration);
            this.panelOrderDuration.Controls.Add(this.orderDurationSelector);
            resources.ApplyResources(this.panelOrderDuration, "panelOrderDuration");
            this.panelOrderDuration.Name = "panelOrderDuration";
            // 
            // labelOrderDuration
            // 
            resources.ApplyResources(this.labelOrderDuration, "labelOrderDuration");
            this.labelOrderDuration.Name = "labelOrderDuration";
            // 
            // orderDurationSelector
            // 
            this.orderDurationSelector.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.orderDurationSelector, "orderDurationSelector");
            this.orderDurationSelector.Name = "orderDurationSelector";
            // 
            // pnlPrice
            // 
            this.pnlPrice.Controls.Add(this.priceUpDownOrderPrice);
            this.pnlPrice.Controls.Add(this.labelOrderPrice);
            resources.ApplyResources(this.pnlPrice, "pnlPrice");
            this.pnlPrice.Name = "pnlPrice";
            // 
            // priceUpDownOrderPrice
            // 
            resources.ApplyResources(this.priceUpDownOrderPrice, "priceUpDownOrderPrice");
            this.priceUpDownOrderPrice.Name = "priceUpDownOrderPrice";
            this.priceUpDownOrderPrice.UseRounding = false;
            // 
            // labelOrderPrice
            // 
            resources.ApplyResources(this.labelOrderPrice, "labelOrderPrice");
            this.labelOrderPrice.Name = "labelOrderPrice";
            // 
            // pnlEntryType
            // 
            this.pnlEntryType.Controls.Add(this.orderTypeSelector);
            this.pnlEntryType.Controls.Add(this.labelOrderType);
            resources.ApplyResources(this.pnlEntryType, "pnlEntryType");
            this.pnlEntryType.Name = "pnlEntryType";
            // 
            // orderTypeSelector
            // 
            this.orderTypeSelector.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.orderTypeSelector, "orderTypeSelector");
            this.orderTypeSelector.Name = "orderTypeSelector";
            // 
            // labelOrderType
            // 
            resources.ApplyResources(this.labelOrderType, "labelOrderType");
            this.labelOrderType.Name = "labelOrderType";
            // 
            // pnlBuySell
            // 
            this.pnlBuySell.Controls.Add(this.labelBuySell);
            this.pnlBuySell.Controls.Add(this.buySellSelector);
            resources.ApplyResources(this.pnlBuySell, "pnlBuySell");
            this.pnlBuySell.Name = "pnlBuySell";
            // 
            // labelBuySell
            // 
            resources.ApplyResources(this.labelBuySell, "labelBuySell");
            this.labelBuySell.Name = "labelBuySell";
            // 
            // buySellSelector
            // 
            resources.ApplyResources(this.buySellSelector, "buySellSelector");
            this.buySellSelector.Name = "buySellSelector";
            // 
            // pnlEditOrder
            // 
            this.pnlEditOrder.Controls.Add(this.textBoxEditOrder);
            this.pnlEditOrder.Controls.Add(this.labelEditOrder);
            resources.ApplyResources(this.pnlEditOrder, "pnlEditOrder");
            this.pnlEditOrder.Name = "pnlEditOrder";
            // 
            // textBoxEditOrder
            // 
            this.textBoxEditOrder.BackColor = Color.WhiteSmoke;
            this.textBoxEditOrder.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxEditOrder, "textBoxEditOrder");
            this.textBoxEditOrder.Name = "textBoxEditOrder";
            this.textBoxEditOrder.ReadOnly = true;
            this.textBoxEditOrder.TabStop = false;
            // 
            // labelEditOrder
            // 
            resources.ApplyResources(this.labelEditOrder, "labelEditOrder");
            this.labelEditOrder.Name = "labelEditOrder";
            // 
            // btn_PlaceOrder
            // 
            resources.ApplyResources(this.btn_PlaceOrder, "btn_PlaceOrder");
            this.btn_PlaceOrder.Name = "btn_PlaceOrder";
            this.btn_PlaceOrder.UseVisualStyleBackColor = true;
            // 
            // pnlPlaceOrder
            // 
            this.pnlPlaceOrder.Controls.Add(this.btn_Enable);
            this.pnlPlaceOrder.Controls.Add(this.btn_PlaceOrder);
            this.pnlPlaceOrder.Controls.Add(this.btn_Cancel);
            resources.ApplyResources(this.pnlPlaceOrder, "pnlPlaceOrder");
            this.pnlPlaceOrder.Name = "pnlPlaceOrder";
            // 
            // btn_Enable
            // 
            resources.ApplyResources(this.btn_Enable, "btn_Enable");
            this.btn_Enable.Name = "btn_Enable";
            this.btn_Enable.UseVisualStyleBackColor = true;
            // 
            // btn_Cancel
            // 
            resources.ApplyResources(this.btn_Cancel, "btn_Cancel");
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // panelTradeMaker
            // 
            resources.ApplyResources(this.panelTradeMaker, "panelTradeMaker");
            this.panelTradeMaker.Name = "panelTradeMaker";
            this.panelTradeMaker.ToolTipProvider = null;
            // 
            // panelMargin
            // 
            resources.ApplyResources(this.panelMargin, "panelMargin");
            this.panelMargin.Name = "panelMargin";
            this.panelMargin.ToolTipProvider = null;
            // 
            // panelInformation
            // 
            resources.ApplyResources(this.panelInformation, "panelInformation");
            this.panelInformation.Name = "panelInformation";
            this.panelInformation.ToolTipProvider = null;
            // 
            // panelRelatedStopLimit
            // 
            resources.ApplyResources(this.panelRelatedStopLimit, "panelRelatedStopLimit");
            this.panelRelatedStopLimit.BackColor = Color.FromArgb(232, 232, 232);
            this.panelRelatedStopLimit.Name = "panelRelatedStopLimit";
            this.panelRelatedStopLimit.ToolTipProvider = null;
            // 
            // panelAllocation
            // 
            resources.ApplyResources(this.panelAllocation, "panelAllocation");
            this.panelAllocation.Name = "panelAllocation";
            this.panelAllocation.ToolTipProvider = null;
            // 
            // panelContractOptionsSelector
            // 
            resources.ApplyResources(this.panelContractOptionsSelector, "panelContractOptionsSelector");
            this.panelContractOptionsSelector.Name = "panelContractOptionsSelector";
            this.panelContractOptionsSelector.ToolTipProvider = null;
            // 
            // panelAaopInfo
            // 
            resources.ApplyResources(this.panelAaopInfo, "panelAaopInfo");
            this.panelAaopInfo.Name = "panelAaopInfo";
            this.panelAaopInfo.ToolTipProvider = null;
            // 
            // panelHeader
            // 
            resources.ApplyResources(this.panelHeader, "panelHeader");
            this.panelHeader.HeaderStyle = PanelHeaderStyle.Simple;
            this.panelHeader.Interactive = false;
            this.panelHeader.MinimumWidth = 400;
            this.panelHeader.Name = "panelHeader";
            // 
            // panelMarketDepth
            // 
            resources.ApplyResources(this.panelMarketDepth, "panelMarketDepth");
            this.panelMarketDepth.IsControlVisible = false;
            this.panelMarketDepth.Name = "panelMarketDepth";
            // 
            // panelUnderlyingLegs
            // 
            resources.ApplyResources(this.panelUnderlyingLegs, "panelUnderlyingLegs");
            this.panelUnderlyingLegs.Name = "panelUnderlyingLegs";
            this.panelUnderlyingLegs.ToolTipProvider = null;
            // 
            // panelAmount
            // 
            resources.ApplyResources(this.panelAmount, "panelAmount");
            this.panelAmount.Name = "panelAmount";
            // 
            // panelGreeks
            // 
            resources.ApplyResources(this.panelGreeks, "panelGreeks");
            this.panelGreeks.Name = "panelGreeks";
            // 
            // OrderView
            // 
            this.BackColor = SystemColors.ControlLightLight;
            this.Controls.Add(this.panelTradeMaker);
            this.Controls.Add(this.pnlPlaceOrder);
            this.Controls.Add(this.panelGreeks);
            this.Controls.Add(this.panelMargin);
            this.Controls.Add(this.panelInformation);
            this.Controls.Add(this.panelAaopInfo);
            this.Controls.Add(this.panelRelatedStopLimit);
            this.Controls.Add(this.panelUnderlyingLegs);
            this.Controls.Add(this.panelOrderControls);
            this.Controls.Add(this.panelAmount);
            this.Controls.Add(this.panelAllocation);
            this.Controls.Add(this.panelContractOptionsSelector);
            this.Controls.Add(this.panelHeader);
            this.Controls.Add(this.panelMarketDepth);
            resources.ApplyResources(this, "$this");
            this.Name = "OrderView";
            this.panelOrderControls.ResumeLayout(false);
            this.panelOrderControls.PerformLayout();
            this.panelControls.ResumeLayout(false);
            this.panelControls.PerformLayout();
            this.pnlStopLimit.ResumeLayout(false);
            this.pnlTrailingStopOrderControls.ResumeLayout(false);
            this.panelOrderDuration.ResumeLayout(false);
            this.pnlPrice.ResumeLayout(false);
            this.pnlEntryType.ResumeLayout(false);
            this.pnlBuySell.ResumeLayout(false);
            this.pnlEditOrder.ResumeLayout(false);
            this.pnlEditOrder.PerformLayout();
            this.pnlPlaceOrder.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
