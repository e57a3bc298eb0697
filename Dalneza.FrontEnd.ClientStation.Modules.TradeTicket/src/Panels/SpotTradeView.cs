/*
 * Binds a spot trade ticket tab to a view model and keeps the two in step. Initialize creates the
 * view model from the model and factory, hands the model to each sub-panel, wires control and
 * view-model events, and then pushes visibility, tooltips and selector contents into the controls.
 * After that, ViewModelPropertyChanged routes each changed property to the control that shows it,
 * and control events write back to the view model or raise this view's own events. The
 * Initializing flag holds back size notifications during bulk updates and raises a single
 * SizeChanged when it is cleared. Dispose removes the handlers and disposes the view model that
 * Initialize created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    public sealed partial class SpotTradeView : UserControl, ITradeTicketTabView<ISpotTradeViewModel, ISpotTradeModel>
    {
        #region Fields

        #region Private

        /// <summary>
        /// Gates size notifications. SubControl_SizeChanged and UpdateJoinBidOfferButtons stay
        /// silent while it is true. Moving from true to false raises one SizeChanged, so a batch of
        /// visibility changes yields a single resize. Setting false when it is already false raises
        /// nothing.
        /// </summary>
        private bool Initializing
        {
            get { return _initializing; }
            set
            {
                // When we transition from Initializing true to false, trigger a singular SizeChanged event 
                if (_initializing && !value)
                    OnSizeChanged(EventArgs.Empty);
                // The event is raised before the field is cleared, so anything that reads
                // Initializing while handling it still sees true.
                _initializing = value;
            }
        }

        /// <summary>
        /// Created by Initialize and owned by this view. It is null before Initialize and after
        /// Dispose, which the context menu handlers and Validator check for.
        /// </summary>
        private ISpotTradeViewModel _viewModel;
        private ToolTip _tooltip;
        private IShell _shell;

        private bool _initializing;
        /// <summary>
        /// The same designer panels seen through IControlVisibility. GetHeight asks them whether
        /// their section counts toward the height.
        /// </summary>
        private readonly IControlVisibility _informationPanelVisibility;
        private readonly IControlVisibility _marginPanelVisibility;
        private readonly IControlVisibility _allocationVisibility;
        private readonly IControlVisibility _aaopInfoPanelVisibility;

        /// <summary>
        /// Kept so that TabIsSelected can switch validation on and off and Dispose can clear its
        /// mappings. It holds null when Initialize got no provider.
        /// </summary>
        private ValidationProvider _currentValidationProvider;

        #endregion Private

        #endregion Fields

        #region .ctor

        /// <summary>
        /// Builds the controls, then sets font-based scaling and double buffering on the finished
        /// control tree.
        /// </summary>
        public SpotTradeView()
        {
            InitializeComponent();

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;

            // The assignment compiles only because the panel type implements IControlVisibility.
            // Each check throws ArgumentNullException with no parameter name if the designer field
            // is null.
            _informationPanelVisibility = panelInformation;
            if (_informationPanelVisibility == null)
                throw new ArgumentNullException();

            _marginPanelVisibility = panelMargin;
            if (_marginPanelVisibility == null)
                throw new ArgumentNullException();

            _allocationVisibility = panelAllocation;
            if (_allocationVisibility == null)
                throw new ArgumentNullException();

            _aaopInfoPanelVisibility = panelAaopInfo;
            if (_aaopInfoPanelVisibility == null)
                throw new ArgumentNullException();
        }

        #endregion .ctor

        #region Methods

        #region Public

        #region ITradeTicketTabView<ISpotTradeViewModel, ISpotTradeModel>

        /// <summary>
        /// Must run once before any other member that uses the view model. Model, factory and shell
        /// are required, while validationProvider may be null. Initializing is raised first so that
        /// size events from the sub-panels during setup are suppressed, and it is lowered last to
        /// raise one SizeChanged.
        /// </summary>
        public void Initialize(ISpotTradeModel model, IViewModelFactory factory, IShell shell, ValidationProvider validationProvider)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            if (factory == null)
                throw new ArgumentNullException("factory");

            if (shell == null)
                throw new ArgumentNullException("shell");

            this.Initializing = true;
            _shell = shell;

            // The factory builds the view model from the model. Its events are hooked before the
            // sub-panels are initialized.
            _viewModel = factory.CreateSpotTradeViewModel(model);
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
            _viewModel.ApproveOrders += TradeViewModel_ApproveOrders;
            _viewModel.ShowPreTradeDisclaimer += ViewModel_ShowPreTradeDisclaimer;
            _viewModel.PriceQuotesUpdated += TradeViewModel_PriceQuotesUpdated;
            _viewModel.TradeExecuted += TradeViewModel_TradeExecuted;
            _viewModel.LocaleChanged += TradeViewModel_LocaleChanged;
            _viewModel.TradeStateUpdated += TradeViewModelTradeStateUpdated;

            // Most sub-panels receive the model and factory. The price buttons instead get the
            // view model and shell, and the margin panel also gets this view.
            panelAmount.Initialize(model, factory, true);
            panelAllocation.Initialize(model, factory);
            panelMargin.Initialize(model, factory, this);
            panelInformation.Initialize(model, factory);
            panelPriceButtons.Initialize(_viewModel, shell);
            panelPriceButtons.TradeActionClicked += panelPriceButtons_TradeActionClicked;
            panelAaopInfo.Initialize(model, factory);

            panelAddRelatedOrders.Visible = _viewModel.SupportsRelatedOrders;
            // Set before CheckedChanged is hooked below, so the starting value is not written back
            // to the view model.
            checkBoxOpenRelatedOrders.Checked = _viewModel.AddRelatedOrdersDialogChecked;

            valueDateSelectorSimple.ValueDateChanged += ValueDate_SelectedDateChanged;

            buttonJoinOffer.Click += ButtonJoinOffer_Click;
            buttonJoinBid.Click += ButtonJoinBid_Click;

            buttonRequestPrice.Click += ButtonRequestPriceClick;

            checkBoxOpenRelatedOrders.CheckedChanged += OpenRelatedOrders_CheckedChanged;

            panelInformation.RequestSetAmount += SubControlRequestSetAmount;
            panelInformation.RequestShowTradingConditions += SubControlRequestShowTradingConditions;

            maxSlippage.PropertyChanged += maxSlippage_PropertyChanged;

            // The sub-panel size and module-launch events are hooked here and unhooked in Dispose.
            SubscribeToPanelSizeChanged();
            SubscribeToPanelModuleLaunchRequired();

            SetupUIValidation(validationProvider);

            // Visibility is applied before the selectors are filled, so the panels reflect the
            // current view-model flags when they are first laid out.
            UpdateAddRelatedOrdersPanel();
            UpdateJoinBidOfferButtons();
            UpdateToolTips();
            UpdateValueDateSelectorVisibility();
            UpdateRequestPriceVisibility();
            UpdateMaxSlippageVisibility();

            PopulateMaxSlippageSelector();
            PopulateValueDateSelector();

            // Clearing the flag raises the single SizeChanged for the whole setup.
            this.Initializing = false;
        }

        /// <summary>
        /// Sets the amount without touching AmountValueFormat, so the value is read in whatever
        /// format the view model holds at that moment. Always returns true.
        /// </summary>
        public bool TrySetFormattedAmount(double amountValue)
        {
            // Set the formatted value to the amount value.
            _viewModel.AmountValue = amountValue;

            return true;
        }

        /// <summary>
        /// The format must be switched to Raw before the value is assigned, so the number is taken
        /// as a raw amount. Always returns true.
        /// </summary>
        public bool TrySetRawAmount(double amount)
        {
            // Set the amount value to raw, because this is what Amount we want from the proposal.
            _viewModel.AmountValueFormat = AmountInputFormat.Raw;

            // Set the formatted value to the amount value.
            _viewModel.AmountValue = amount;

            return true;
        }

        /// <summary>
        /// Handles RequestSetAmount from the information panel. The sign is dropped, so -5000 and
        /// 5000 both set 5000, and focus then moves to the amount field.
        /// </summary>
        private void SubControlRequestSetAmount(object sender, SetAmountEventArgs e)
        {
            // Set the amount value to raw because that's the only way to tell the trade ticket a specific amount.
            _viewModel.AmountValueFormat = AmountInputFormat.Raw;

            // Set the formatted value to the amount value.
            _viewModel.AmountValue = Math.Abs(e.Amount);

            FocusAmountField();
        }

        /// <summary>
        /// Handles RequestShowTradingConditions from the information panel. It passes the account
        /// id, or an empty string when there is no account, and adds the instrument only when one
        /// is set. The cast throws InvalidCastException if the instrument is not an Instrument. The
        /// request is re-raised with the panel as sender.
        /// </summary>
        private void SubControlRequestShowTradingConditions(object sender, EventArgs e)
        {
            var parameters = new ModuleParameters
                {
                    Account = _viewModel.Account?.AccountId ?? string.Empty
                };

            if (_viewModel.Instrument != null)
                parameters.Instruments.Add((Instrument)_viewModel.Instrument);

            OnModuleLaunchRequired(sender, new ModuleLaunchEventArgs("MyAccount.Reports.TradingConditions", parameters, LaunchState.Floating));
        }

        /// <summary>
        /// Any trade action from the price buttons counts as a user change of trade data.
        /// </summary>
        private void panelPriceButtons_TradeActionClicked(object sender, EventArgs e)
        {
            OnUserChangedTradeData();
        }

        /// <summary>
        /// Adds up the heights of the sections that are shown. Amount and price buttons always
        /// count, and the rest depend on view-model flags or IControlVisibility. For example,
        /// amount 30 plus price buttons 50 plus join buttons 25 with nothing else shown gives 105,
        /// and the related-orders panel adds its height plus 3.
        /// </summary>
        public int GetHeight()
        {
            var height = 0;
            height += panelAmount.Height;

            if (_viewModel.ShowJoinBidOffer)
                height += panelJoinButtons.Height;

            height += panelPriceButtons.Height;

            if (_viewModel.PriceRequestHasSpecialUi)
                height += panelRequestPrice.Height;

            if (_viewModel.ShowMaxSlippage)
                height += panelMaxSlippage.Height;

            if (_viewModel.ValueDateSelectorVisible)
                height += panelValueDate.Height;

            if (_allocationVisibility.IsControlVisible)
                height += panelAllocation.Height;

            if (_informationPanelVisibility.IsControlVisible)
                height += panelInformation.Height;

            if (_marginPanelVisibility.IsControlVisible)
                height += panelMargin.Height;

            if (_viewModel.SupportsRelatedOrders)
                height += panelAddRelatedOrders.Height + 3;

            if (_aaopInfoPanelVisibility.IsControlVisible)
                height += panelAaopInfo.Height;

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

        /// <summary>
        /// Always returns null, so callers must handle a missing price field.
        /// </summary>
        public PriceUpDown PriceField
        {
            get { return null; }
        }

        #endregion ITradeTicketTabView<ISpotTradeViewModel, ISpotTradeModel>

        #endregion Public

        #region Private

        #region ContextMenuItems

        /// <summary>
        /// Turns the view model's menu keys into menu items in the order it gives them, and
        /// silently skips unknown keys. Each item is built with the current value of the setting it
        /// toggles.
        /// </summary>
        ToolStripItem[] ITradeTicketTabView.GetContextMenuItems()
        {
            var items = new List<ToolStripItem>();
            foreach (var menuKey in _viewModel.GetContextMenuItems())
            {
                switch (menuKey)
                {
                    case "ContextMenuOpenRelatedOrders":
                        items.Add(TradeTicketContextMenuHelper.GetMenuItem(Strings.ContextMenuOpenRelatedOrders,
                            ContextMenu_OpenRelatedOrders, _viewModel.AddRelatedOrdersDialogChecked, true));
                        break;

                    case "ContextMenuShowJoingBidAsk":
                        items.Add(TradeTicketContextMenuHelper.GetMenuItem(Strings.ContextMenuShowJoinBidOffer,
                            ContextMenu_ShowJoinBidOffer, _viewModel.ShowJoinBidOffer, true));
                        break;

                    case "ContextMenuMarginPanelVisible":
                        items.Add(TradeTicketContextMenuHelper.GetMenuItem(Strings.ContextMenuMarginVisible,
                            ContextMenu_IsMarginPanelVisible, _viewModel.MarginPanelEnabledFromSettings, true));
                        break;
                }
            }

            return items.ToArray();
        }

        /// <summary>
        /// Flips the setting. It returns early when the view model is null, which happens before
        /// Initialize and after Dispose. The checkbox follows through ViewModelPropertyChanged.
        /// </summary>
        private void ContextMenu_OpenRelatedOrders(object sender, EventArgs e)
        {
            if (_viewModel == null)
                return;

            _viewModel.AddRelatedOrdersDialogChecked = !_viewModel.AddRelatedOrdersDialogChecked;
        }

        /// <summary>
        /// Flips ShowJoinBidOffer. The button panel updates when the view model reports the change.
        /// </summary>
        private void ContextMenu_ShowJoinBidOffer(object sender, EventArgs e)
        {
            if (_viewModel == null)
                return;

            _viewModel.ShowJoinBidOffer = !_viewModel.ShowJoinBidOffer;
        }

        /// <summary>
        /// Flips the margin-panel setting stored in the view model. It does nothing without a view
        /// model.
        /// </summary>
        private void ContextMenu_IsMarginPanelVisible(object sender, EventArgs e)
        {
            if (_viewModel == null)
                return;

            _viewModel.MarginPanelEnabledFromSettings = !_viewModel.MarginPanelEnabledFromSettings;
        }

        #endregion ContextMenuItems

        #region ViewModel

        /// <summary>
        /// Routes each view-model property change to the controls that show it and ignores property
        /// names not listed here.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "TabIsSelected":
                    // Validation stays active only while this tab is selected.
                    if (_currentValidationProvider != null)
                        _currentValidationProvider.IsEnabled = _viewModel.TabIsSelected;
                    break;

                case "Instrument":
                    {
                        // Several visibilities can change together, so the flag merges them into
                        // one SizeChanged. The selector is repopulated before SelectValueDate
                        // reads from it, and SelectValueDate also raises UserChangedTradeData.
                        this.Initializing = true;
                        UpdateValueDateSelectorVisibility();
                        UpdateAddRelatedOrdersPanel();
                        PopulateValueDateSelector();

                        UpdateToolTips();
                        UpdateRequestPriceVisibility();
                        UpdateMaxSlippageVisibility();

                        SelectValueDate();
                        PopulateMaxSlippageSelector();

                        this.Initializing = false;
                    }
                    break;

                case "Account":
                    {
                        // An account change can alter related-orders, request-price and slippage
                        // visibility, and they are batched into one size event.
                        this.Initializing = true;
                        UpdateAddRelatedOrdersPanel();
                        UpdateRequestPriceVisibility();
                        UpdateMaxSlippageVisibility();
                        this.Initializing = false;
                    }
                    break;

                case "JoinBidEnabled":
                case "JoinOfferEnabled":
                case "ShowJoinBidOffer":
                    {
                        // Enable states and visibility are refreshed together. A size event
                        // follows only if visibility actually toggled.
                        UpdateJoinBidOfferButtons();
                    }
                    break;

                case "Enabled":
                    this.Enabled = _viewModel.Enabled;
                    break;

                case "SpotValueDate":
                    // Each date property is copied to the selector one at a time here.
                    // PopulateValueDateSelector copies all of them at once.
                    valueDateSelectorSimple.SpotValueDate = _viewModel.SpotValueDate;
                    break;

                case "MinForwardDate":
                    valueDateSelectorSimple.MinDate = _viewModel.MinForwardDate;
                    break;

                case "SupportedForwardDates":
                    valueDateSelectorSimple.ForwardDates = _viewModel.SupportedForwardDates;
                    break;

                case "AddRelatedOrdersProperty":
                    // Setting Checked to a new value raises CheckedChanged, which writes the same
                    // value back to the view model.
                    checkBoxOpenRelatedOrders.Checked = _viewModel.AddRelatedOrdersDialogChecked;
                    break;

                case "PriceData":
                    panelPriceButtons.PopulatePriceControls();
                    // A missing dealer bid is passed as NaN. The slippage panel's enabled state is
                    // refreshed along with the prices.
                    maxSlippage.SetDisplayValues(_viewModel.Instrument, _viewModel.DealerBid != null ? _viewModel.DealerBid.Value : double.NaN, _viewModel.SupportsSwitchingUseMaxSlippage);
                    panelMaxSlippage.Enabled = _viewModel.EnableMaxSlippage;
                    break;

                case "DefaultSettings":
                    checkBoxOpenRelatedOrders.Checked = _viewModel.AddRelatedOrdersDialogChecked;
                    break;

                case "ForwardDate":
                    // The selector is refreshed before listeners of ForwardDateChanged are told.
                    PopulateValueDateSelector();
                    OnForwardDateChanged();
                    break;

                case "IsDmaPrice":
                    {
                        // A DMA price change can swap the request-price and slippage sections, so
                        // both are batched into one size event.
                        this.Initializing = true;
                        UpdateRequestPriceVisibility();
                        UpdateMaxSlippageVisibility();
                        this.Initializing = false;
                    }
                    break;

                case "UseMaxSlippage":
                case "MaxSlippageFormat":
                case "MaxSlippageValue":
                    // Re-pushes all slippage settings to the selector. Changes in the selector
                    // come back through maxSlippage_PropertyChanged, so both sides mirror each
                    // other.
                    PopulateMaxSlippageSelector();
                    break;
            }
        }

        /// <summary>
        /// The approving flag brackets the dialog, and the finally block clears it even if showing
        /// the dialog throws.
        /// </summary>
        private void TradeViewModel_ApproveOrders(object sender, ApproveOrderTradeEventArgs e)
        {
            try
            {
                _viewModel.SetIsApprovingOrders(true);

                TradeUIHelper.ShowOrderApprovalDialog(this, e);
            }
            finally
            {
                _viewModel.SetIsApprovingOrders(false);
            }
        }

        private void ViewModel_ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            TradeUIHelper.ShowPreTradeDisclaimers(_shell, e);
        }

        /// <summary>
        /// Quote updates reach the price buttons only when there is no request-price UI.
        /// TradeViewModelTradeStateUpdated handles the opposite case.
        /// </summary>
        private void TradeViewModel_PriceQuotesUpdated(object sender, EventArgs e)
        {
            if (_viewModel.PriceRequestHasSpecialUi)
                return;

            panelPriceButtons.PopulatePriceControlQuotes();
        }

        /// <summary>
        /// Only acts when the request-price UI is in use. A disabled button keeps its previous
        /// text, because the text is refreshed only while the button is enabled.
        /// </summary>
        private void TradeViewModelTradeStateUpdated(object sender, EventArgs eventArgs)
        {
            if (!_viewModel.PriceRequestHasSpecialUi)
                return;

            var isEnabled = _viewModel.RequestPriceEnabled;
            buttonRequestPrice.Enabled = isEnabled;
            if (isEnabled)
                buttonRequestPrice.Text = _viewModel.GetRequestPriceText();
        }

        private void ButtonRequestPriceClick(object sender, EventArgs eventArgs)
        {
            _viewModel.ProcessLink();
        }

        /// <summary>
        /// Passes the view model's launch request on with the view model as sender.
        /// </summary>
        private void TradeViewModel_TradeExecuted(object sender, ModuleLaunchEventArgs e)
        {
            OnModuleLaunchRequired(sender, e);
        }

        /// <summary>
        /// Redraws the locale-dependent controls after a culture change.
        /// </summary>
        private void TradeViewModel_LocaleChanged(object sender, EventArgs e)
        {
            panelAmount.ForceDisplayRefresh();
            valueDateSelectorSimple.ForceDisplayRefresh();
            panelPriceButtons.Invalidate();
        }

        /// <summary>
        /// Raises UserChangedTradeData before it pushes the selector's date and type to the view
        /// model.
        /// </summary>
        private void SelectValueDate()
        {
            OnUserChangedTradeData();
            _viewModel.SetValueDate(valueDateSelectorSimple.ForwardDate, valueDateSelectorSimple.ForwardDateType);
        }

        #endregion ViewModel

        #region EventHandling

        private void ValueDate_SelectedDateChanged(object sender, EventArgs e)
        {
            SelectValueDate();
        }

        /// <summary>
        /// Join bid places a Sell and join offer a Buy. The cast throws InvalidCastException if the
        /// view model does not implement IDirectTradeViewModel.
        /// </summary>
        private void ButtonJoinBid_Click(object sender, EventArgs e)
        {
            OnUserChangedTradeData();
            ((IDirectTradeViewModel)_viewModel).ProcessTrade(AdvancedTradeType.Sell);
        }

        private void ButtonJoinOffer_Click(object sender, EventArgs e)
        {
            OnUserChangedTradeData();
            ((IDirectTradeViewModel)_viewModel).ProcessTrade(AdvancedTradeType.Buy);
        }

        /// <summary>
        /// Forwards a sub-panel resize as this view's SizeChanged unless a batch is in progress. In
        /// that case the batch ends with one event.
        /// </summary>
        private void SubControl_SizeChanged(object sender, EventArgs e)
        {
            if (!Initializing)
                OnSizeChanged();
        }

        private void OpenRelatedOrders_CheckedChanged(object sender, EventArgs e)
        {
            _viewModel.AddRelatedOrdersDialogChecked = checkBoxOpenRelatedOrders.Checked;
        }

        /// <summary>
        /// Copies the changed selector setting into the view model, the reverse direction of
        /// PopulateMaxSlippageSelector.
        /// </summary>
        private void maxSlippage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "UseMaxSlippage":
                    _viewModel.UseMaxSlippage = maxSlippage.UseMaxSlippage;
                    break;

                case "MaxSlippageFormat":
                    _viewModel.MaxSlippageFormat = maxSlippage.MaxSlippageFormat;
                    break;

                case "MaxSlippageValue":
                    _viewModel.MaxSlippageValue = maxSlippage.MaxSlippageValue;
                    break;
            }
        }

        #endregion EventHandling

        #region UserInterface

        /// <summary>
        /// Layout is suspended while enable states and visibility change. A size event is raised
        /// only when visibility changed and no batch is running. Visible reads false while any
        /// ancestor is hidden, so wasVisible can be false even for a panel that was set visible.
        /// </summary>
        private void UpdateJoinBidOfferButtons()
        {
            var wasVisible = panelJoinButtons.Visible;

            this.SuspendLayout();
            buttonJoinBid.Enabled = _viewModel.JoinBidEnabled;
            buttonJoinOffer.Enabled = _viewModel.JoinOfferEnabled;
            var isVisible = panelJoinButtons.Visible = _viewModel.ShowJoinBidOffer;
            this.ResumeLayout();

            // Control visibility changed -> Size change
            if (wasVisible != isVisible && !this.Initializing)
                OnSizeChanged();
        }

        /// <summary>
        /// These visibility setters raise no size event of their own. Callers wrap them in
        /// Initializing to get one.
        /// </summary>
        private void UpdateAddRelatedOrdersPanel()
        {
            panelAddRelatedOrders.Visible = _viewModel.SupportsRelatedOrders;
        }

        private void UpdateValueDateSelectorVisibility()
        {
            panelValueDate.Visible = _viewModel.ValueDateSelectorVisible;
        }

        private void UpdateRequestPriceVisibility()
        {
            panelRequestPrice.Visible = _viewModel.PriceRequestHasSpecialUi;
        }

        private void UpdateMaxSlippageVisibility()
        {
            panelMaxSlippage.Visible = _viewModel.ShowMaxSlippage;
        }

        /// <summary>
        /// The display values go in first, then the on/off switch, then format and value together.
        /// A missing dealer bid becomes NaN.
        /// </summary>
        private void PopulateMaxSlippageSelector()
        {
            maxSlippage.SetDisplayValues(_viewModel.Instrument, _viewModel.DealerBid != null ? _viewModel.DealerBid.Value : double.NaN, _viewModel.SupportsSwitchingUseMaxSlippage);
            maxSlippage.UseMaxSlippage = _viewModel.UseMaxSlippage;
            maxSlippage.SetFormatAndValue(_viewModel.MaxSlippageFormat, _viewModel.MaxSlippageValue);
        }

        private void PopulateValueDateSelector()
        {
            // A null list is replaced by a one-element array holding ForwardDate.Empty. Only the
            // type of the view model's forward date is copied, not the date itself.
            valueDateSelectorSimple.ForwardDates = _viewModel.SupportedForwardDates ?? new[] { ForwardDate.Empty };
            valueDateSelectorSimple.SpotValueDate = _viewModel.SpotValueDate;
            valueDateSelectorSimple.MinDate = _viewModel.MinForwardDate;
            valueDateSelectorSimple.ForwardDateType = _viewModel.ForwardDate.Type;
        }

        #endregion UserInterface

        #region ModuleLaunchRequired Event

        /// <summary>
        /// Only the allocation panel's launch requests are forwarded.
        /// </summary>
        private void SubscribeToPanelModuleLaunchRequired()
        {
            panelAllocation.ModuleLaunchRequired += SubControl_ModuleLaunchRequired;
        }

        private void UnsubscribeToPanelModuleLaunchRequired()
        {
            panelAllocation.ModuleLaunchRequired -= SubControl_ModuleLaunchRequired;
        }

        public event EventHandler<ModuleLaunchEventArgs> ModuleLaunchRequired;

        /// <summary>
        /// Re-raises with this view as sender. OnModuleLaunchRequired keeps the original sender
        /// instead.
        /// </summary>
        private void SubControl_ModuleLaunchRequired(object sender, ModuleLaunchEventArgs e)
        {
            ModuleLaunchRequired.SafeInvoke(this, e);
        }
        #endregion ModuleLaunchRequired Event

        #region Size Changed Event

        /// <summary>
        /// Only these six panels forward their SizeChanged. The other sections report size through
        /// UpdateJoinBidOfferButtons or the Initializing transition.
        /// </summary>
        private void SubscribeToPanelSizeChanged()
        {
            panelAllocation.SizeChanged += SubControl_SizeChanged;
            panelMargin.SizeChanged += SubControl_SizeChanged;
            panelInformation.SizeChanged += SubControl_SizeChanged;
            panelPriceButtons.SizeChanged += SubControl_SizeChanged;
            panelAmount.SizeChanged += SubControl_SizeChanged;
            panelAaopInfo.SizeChanged += SubControl_SizeChanged;
        }

        private void UnsubscribeToPanelSizeChanged()
        {
            panelAllocation.SizeChanged -= SubControl_SizeChanged;
            panelMargin.SizeChanged -= SubControl_SizeChanged;
            panelInformation.SizeChanged -= SubControl_SizeChanged;
            panelPriceButtons.SizeChanged -= SubControl_SizeChanged;
            panelAmount.SizeChanged -= SubControl_SizeChanged;
            panelAaopInfo.SizeChanged -= SubControl_SizeChanged;
        }
        #endregion Size Changed Event

        #region Validation

        /// <summary>
        /// Maps validation keys to the controls that show their errors. AllocationKey and
        /// PositionBuildUp both point at the allocation key selector. The provider is stored even
        /// when null.
        /// </summary>
        private void SetupUIValidation(ValidationProvider validationProvider)
        {
            if (validationProvider != null)
            {
                validationProvider.AddMapping("Amount", panelAmount.ValidationPlaceholder, ErrorIconAlignment.MiddleRight, 2);
                validationProvider.AddMapping("AllocationKey", panelAllocation.AllocationKeySelector, ErrorIconAlignment.TopRight, 2);
                validationProvider.AddMapping("PositionBuildUp", panelAllocation.AllocationKeySelector, ErrorIconAlignment.TopRight, 2);
                validationProvider.AddMapping("ForwardDate", valueDateSelectorSimple, ErrorIconAlignment.MiddleRight, 2);
                validationProvider.AddMapping("MarketPrice", panelPriceButtons, ErrorIconAlignment.MiddleRight, -20);
                validationProvider.AddMapping(string.Empty, panelAmount.ValidationPlaceholder, ErrorIconAlignment.MiddleRight, 2);
            }

            _currentValidationProvider = validationProvider;
        }

        /// <summary>
        /// Clears the mappings and drops the reference, so a second call returns at once.
        /// </summary>
        private void DisableUIValidation()
        {
            if (_currentValidationProvider == null)
                return;

            _currentValidationProvider.ClearMapping();
            _currentValidationProvider = null;
        }

        #endregion Validation

        private void SetToolTip(Control control, string text)
        {
            UIHelper.SetToolTip(_tooltip, control, text);
        }

        /// <summary>
        /// Each join button gets a tooltip only when the view model returns order parameters for
        /// that side. Sell goes to the bid button and Buy to the offer button.
        /// </summary>
        private void UpdateToolTips()
        {
            var params1 = _viewModel.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.Sell);
            if (params1 != null)
                SetToolTip(buttonJoinBid, string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.TooltipJoinBidButtonDuration1, StringHelper.GetString(params1.OrderDuration.Duration, params1.OrderDuration.ExpiryDate, true)));

            var params2 = _viewModel.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.Buy);
            if (params2 != null)
                SetToolTip(buttonJoinOffer, string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.TooltipJoinOfferButtonDuration1, StringHelper.GetString(params2.OrderDuration.Duration, params2.OrderDuration.ExpiryDate, true)));
        }

        private void OnSizeChanged()
        {
            OnSizeChanged(EventArgs.Empty);
        }

        private void OnModuleLaunchRequired(object sender, ModuleLaunchEventArgs e)
        {
            ModuleLaunchRequired.SafeInvoke(sender, e);
        }

        /// <summary>
        /// Raised for value-date selection, join clicks and price-button trade actions.
        /// </summary>
        private void OnUserChangedTradeData()
        {
            UserChangedTradeData.SafeInvoke(this, EventArgs.Empty);
        }

        private void OnForwardDateChanged()
        {
            ForwardDateChanged.SafeInvoke(this, EventArgs.Empty);
        }

        #endregion Private

        #region Dispose

        /// <summary>
        /// Runs only once when disposing. It removes every handler added in Initialize and disposes
        /// the view model it created and owns. The margin and amount panels are disposed explicitly
        /// before the container and the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !this.IsDisposed)
            {
                DisableUIValidation();

                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                    _viewModel.ApproveOrders -= TradeViewModel_ApproveOrders;
                    _viewModel.ShowPreTradeDisclaimer -= ViewModel_ShowPreTradeDisclaimer;
                    _viewModel.PriceQuotesUpdated -= TradeViewModel_PriceQuotesUpdated;
                    _viewModel.TradeExecuted -= TradeViewModel_TradeExecuted;
                    _viewModel.LocaleChanged -= TradeViewModel_LocaleChanged;
                    _viewModel.TradeStateUpdated -= TradeViewModelTradeStateUpdated;
                    _viewModel.Dispose();
                    _viewModel = null;
                }

                valueDateSelectorSimple.ValueDateChanged -= ValueDate_SelectedDateChanged;
                buttonJoinOffer.Click -= ButtonJoinOffer_Click;
                buttonJoinBid.Click -= ButtonJoinBid_Click;
                checkBoxOpenRelatedOrders.CheckedChanged -= OpenRelatedOrders_CheckedChanged;
                panelInformation.RequestShowTradingConditions -= SubControlRequestShowTradingConditions;
                panelInformation.RequestSetAmount -= SubControlRequestSetAmount;
                maxSlippage.PropertyChanged -= maxSlippage_PropertyChanged;

                panelMargin.Dispose();
                panelAmount.Dispose();

                UnsubscribeToPanelSizeChanged();
                UnsubscribeToPanelModuleLaunchRequired();

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Dispose

        #endregion Methods

        #region TradeTicketTabView Properties

        /// <summary>
        /// Returns the same object as TypedViewModel, typed as the general tab view model. It is
        /// null before Initialize and after Dispose.
        /// </summary>
        [Browsable(false)]
        public ITradeTicketTabViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
        }

        [Browsable(false)]
        public ISpotTradeViewModel TypedViewModel
        {
            get
            {
                return _viewModel;
            }
        }
        #endregion TradeTicketTabView Properties

        #region ToolTip

        /// <summary>
        /// Hands one tooltip instance to five child controls. Assigning the instance already held
        /// returns early.
        /// </summary>
        public ToolTip Tooltip
        {
            get { return _tooltip; }
            set
            {
                if (_tooltip == value)
                    return;

                _tooltip = value;

                valueDateSelectorSimple.ToolTipProvider =
                    panelAaopInfo.ToolTipProvider =
                    panelMargin.ToolTipProvider =
                    panelInformation.ToolTipProvider =
                    panelPriceButtons.ToolTipProvider = _tooltip;
            }
        }

        #endregion ToolTip

        #region Events

        #region ForwardDate

        /// <summary>
        /// Raised after a ForwardDate change in the view model, once the selector has been
        /// repopulated.
        /// </summary>
        public event EventHandler ForwardDateChanged;

        #endregion

        #region ContractOptionsInstrumentChanged

        /// <summary>
        /// Subscribing or unsubscribing throws NotSupportedException.
        /// </summary>
        public event EventHandler ContractOptionsInstrumentChanged
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        #endregion

        #region UserChangedTradeData
        public event EventHandler UserChangedTradeData;
        #endregion

        #endregion Events

        #region Validator

        /// <summary>
        /// Returns null when there is no view model, before Initialize or after Dispose.
        /// </summary>
        [Browsable(false)]
        public IValidator Validator
        {
            get { return _viewModel == null ? null : _viewModel.Validator; }
        }

        #endregion Validator
    }
}
