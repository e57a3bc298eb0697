/*
 * Binds a trade-ticket tab for algorithmic orders to an IAlgorithmicOrderViewModel that Initialize
 * creates. User edits go from control events into view-model setters and also raise
 * UserChangedTradeData. View-model PropertyChanged notifications come back through
 * ViewModelPropertyChanged, which refreshes the matching controls, panel visibility, validation
 * and buttons. The Initializing flag blocks per-panel size notifications during bulk updates and
 * sends one SizeChanged when the update ends, so hosts can re-read GetHeight. Initialize must run
 * before any member that touches the view model, and Dispose detaches handlers and disposes the
 * view model and several sub-panels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Components;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;
using OrderType = Dalneza.Mits2.Communication.OrderType;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    public partial class AlgorithmicOrderView : UserControl, ITradeTicketTabView<IAlgorithmicOrderViewModel, IAlgorithmicOrderModel>
    {
        /// <summary>
        /// Created by the factory in Initialize and set to null in Dispose. Most members use it
        /// without a null check, so they need Initialize to have run first.
        /// </summary>
        private IAlgorithmicOrderViewModel _viewModel;
        /// <summary>
        /// May be null, either because Initialize was given null or after DisableUIValidation has
        /// run. Every use checks for null first.
        /// </summary>
        private ValidationProvider _currentValidationProvider;

        /// <summary>
        /// Designer locations of the place-order and enable buttons, captured once in the
        /// constructor. UpdateButtonState moves the buttons between these slots depending on
        /// whether the cancel button is shown.
        /// </summary>
        private readonly Point _placeOrderEditOrdersPosition;
        private readonly Point _enablePlaceOrderEditOrdersPosition;
        /// <summary>
        /// Set when the user changes the limit price or the side. The next LimitPriceProperty
        /// notification clears it and restores the Limit validation mapping that PriceChanged may
        /// have removed.
        /// </summary>
        private bool _waitingForPriceUpdate;

        /// <summary>
        /// Tooltip that is shared with the sub controls of this view.
        /// </summary>
        private ToolTip _tooltip;

        /// <summary>
        /// Shell that is used to display windows.
        /// </summary>
        private IShell _shell;

        /// <summary>
        /// The same panel objects as the designer fields, seen through IControlVisibility.
        /// GetHeight uses them to ask whether each optional panel currently counts towards the
        /// height.
        /// </summary>
        private readonly IControlVisibility _allocationVisibility;
        private readonly IControlVisibility _timeConfigurationPanelControlVisibility;
        private readonly IControlVisibility _displayQuantityControlVisibility;
        private readonly IControlVisibility _darkBlockPostingPanelControlVisibility;
        private readonly IControlVisibility _infoPanelVisibility;
        /// <summary>
        /// Backing field for Initializing; the property explains what the flag controls.
        /// </summary>
        private bool _initializing;

        /// <summary>
        /// True while a bulk refresh runs. SubControlSizeChanged ignores panel size changes while
        /// it is set. Clearing it from true to false raises one size change for the whole control
        /// instead, so a refresh that resizes five panels gives a single notification. Setting it
        /// to true, or setting false when it is already false, raises nothing.
        /// </summary>
        private bool Initializing
        {
            get => _initializing;
            set
            {
                // Only the true-to-false transition raises the event. The flag is still true while
                // listeners run, so sub-panel resizes they cause are not forwarded a second time.
                if (_initializing && !value)
                {
                    OnSizeChanged(EventArgs.Empty);
                }

                _initializing = value;
            }
        }

        /// <summary>
        /// Both properties return the same view-model instance, typed for the general tab interface
        /// and for this tab. They are null before Initialize and after Dispose. Browsable(false)
        /// keeps them out of the designer property grid.
        /// </summary>
        [Browsable(false)]
        public ITradeTicketTabViewModel ViewModel => _viewModel;

        [Browsable(false)]
        public IAlgorithmicOrderViewModel TypedViewModel => _viewModel;

        /// <summary>
        /// Setting the tooltip hands the same instance to the five sub-controls below before
        /// storing it, so they share one tooltip. The getter only returns the stored value.
        /// </summary>
        public ToolTip Tooltip
        {
            get => _tooltip;
            set
            {
                panelDarkBlockPosting.ToolTipProvider = value;
                panelTimeConfiguration.ToolTipProvider = value;
                panelDisplayQuantity.ToolTipProvider = value;
                panelInformation.ToolTipProvider = value;
                orderTypeSelector.ToolTipProvider = value;
                _tooltip = value;
            }
        }

        /// <summary>
        /// This tab adds no context-menu entries; the returned array is always empty.
        /// </summary>
        public ToolStripItem[] GetContextMenuItems()
        {
            return new ToolStripItem[0];
        }

        public event EventHandler ForwardDateChanged;
        public event EventHandler ContractOptionsInstrumentChanged;
        public event EventHandler OrderIsValidChanged;
        public event EventHandler<ModuleLaunchEventArgs> ModuleLaunchRequired;
        public event EventHandler CloseModule;
        public event EventHandler UserChangedTradeData;

        /// <summary>
        /// Builds the designer layout, then keeps the optional panels as IControlVisibility views
        /// and records the button positions that UpdateButtonState uses later. No view model exists
        /// yet, so nothing here may read _viewModel.
        /// </summary>
        public AlgorithmicOrderView()
        {
            this.InitializeComponent();

            //init
            AutoScaleDimensions = new SizeF(6F, 13F);
            // Scaling is set after InitializeComponent, so it applies to the layout the designer
            // built, with a base font cell of 6 by 13 pixels.
            AutoScaleMode = AutoScaleMode.Font;

            // Double buffering lets the control redraw once when many panels are shown, hidden and
            // laid out together.
            DoubleBuffered = true;

            this._allocationVisibility = this.panelAllocation;
            // These checks throw only if a designer-created panel field were null. The assignments
            // compile because each panel type implements IControlVisibility.
            if (this._allocationVisibility == null)
            {
                throw new ArgumentNullException();
            }

            this._timeConfigurationPanelControlVisibility = this.panelTimeConfiguration;
            if (this._timeConfigurationPanelControlVisibility == null)
            {
                throw new ArgumentNullException();
            }

            this._displayQuantityControlVisibility = this.panelDisplayQuantity;
            if (this._displayQuantityControlVisibility == null)
            {
                throw new ArgumentNullException();
            }

            this._darkBlockPostingPanelControlVisibility = this.panelDarkBlockPosting;
            if (this._darkBlockPostingPanelControlVisibility == null)
            {
                throw new ArgumentNullException();
            }

            this._infoPanelVisibility = this.panelInformation;
            if (this._infoPanelVisibility == null)
            {
                throw new ArgumentNullException();
            }

            // Read after InitializeComponent has applied the resource layout, so these are the
            // designer positions.
            _placeOrderEditOrdersPosition = btn_PlaceOrder.Location;
            _enablePlaceOrderEditOrdersPosition = btn_Enable.Location;
        }

        /// <summary>
        /// Connects the view to a new view model built from model by factory, initializes the
        /// sub-panels with the same model, subscribes the control events, sets up validation and
        /// fills the controls from the view model. model, factory and shell must not be null.
        /// validationProvider may be null, and then no validation errors are shown. The whole
        /// sequence runs with Initializing set, so size changes are reported once at the end.
        /// </summary>
        public void Initialize(IAlgorithmicOrderModel model, IViewModelFactory factory, IShell shell, ValidationProvider validationProvider)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            if (shell == null)
            {
                throw new ArgumentNullException("shell");
            }

            // Set before any panel is initialized, so their size changes during setup are not
            // forwarded one at a time.
            Initializing = true;

            _shell = shell;
            _currentValidationProvider = validationProvider;
            // View-model events are subscribed before the sub-panels and controls are set up, so
            // notifications raised during the rest of setup already reach
            // ViewModelPropertyChanged.
            _viewModel = factory.CreateAlgorithmicOrderViewModel(model);
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
            _viewModel.ApproveOrders += ViewModel_ApproveOrders;
            _viewModel.ShowPreTradeDisclaimer += ViewModel_ShowPreTradeDisclaimer;
            _viewModel.LocaleChanged += ViewModelLocaleChanged;

            // The amount panel gets false as its third argument. The allocation and information
            // panels get no validation provider, while the other panels share the current one.
            panelAmount.Initialize(model, factory, false);
            panelAllocation.Initialize(model, factory);
            strategyProviderControl.Initialize(model, factory, _currentValidationProvider);
            panelTimeConfiguration.Initialize(model, factory, _currentValidationProvider);
            panelDisplayQuantity.Initialize(model, factory, _currentValidationProvider);
            panelDarkBlockPosting.Initialize(model, factory, _currentValidationProvider);
            panelInformation.Initialize(model, factory);

            // Only these three panels report user edits. Each one is forwarded as this control's
            // UserChangedTradeData.
            panelTimeConfiguration.UserChangedTradeData += SubControlUserChangedTradeData;
            panelDarkBlockPosting.UserChangedTradeData += SubControlUserChangedTradeData;
            panelDisplayQuantity.UserChangedTradeData += SubControlUserChangedTradeData;

            buySellSelector.SelectionChanged += BuySellSelectorSelectionChanged;
            orderTypeSelector.SelectionChanged += OrderTypeSelectorSelectionChanged;
            orderDurationSelector.SelectionChanged += OrderDurationSelectorSelectionChanged;
            comboBoxUrgency.SelectedIndexChanged += UrgencySelectedIndexChanged;
            comboBoxExecutionStyle.SelectedIndexChanged += ExecutionStyleSelectedIndexChanged;
            spinMinVolume.ValueChanged += MinimumVolumeChanged;
            // A typed price and a picked price both go to the same handler. Typed and picked
            // amounts for the minimum quantity work the same way, as do prices for the I-Would
            // level below.
            limitPriceControl.PriceChanged += PriceChanged;
            limitPriceControl.PriceSelected += PriceChanged;
            spinMinQuantity.AmountSelected += MinimumQuantityChanged;
            spinMinQuantity.AmountChanged += MinimumQuantityChanged;
            spinVolumeLimit.ValueChanged += VolumeLimitChanged;
            cbVolumeRef.SelectedIndexChanged += VolumeReferenceChanged;
            spinIWould.PriceChanged += IWouldPriceChanged;
            spinIWould.PriceSelected += IWouldPriceChanged;
            // Both radio buttons share one handler, so a single click can raise it for both
            // buttons. Each call works out the strategy from radioBtnIWould alone.
            radioBtnIWould.CheckedChanged += DarkPostingRadioButtonCheckedChanged;
            radioBtnPassive.CheckedChanged += DarkPostingRadioButtonCheckedChanged;
            // All optional-parameter labels share one handler, which re-reads every label instead
            // of only the sender.
            this.labelUrgency.CheckedChanged += LabelCheckedChanged;
            this.labelMinVolume.CheckedChanged += LabelCheckedChanged;
            this.labelMinQuantity.CheckedChanged += LabelCheckedChanged;
            this.labelVolumeLimit.CheckedChanged += LabelCheckedChanged;
            this.labelVolumeRef.CheckedChanged += LabelCheckedChanged;
            this.labelIWould.CheckedChanged += LabelCheckedChanged;
            this.labelDarkPosting.CheckedChanged += LabelCheckedChanged;
            this.labelExecutionStyle.CheckedChanged += LabelCheckedChanged;

            panelInformation.RequestSetAmount += SubControlRequestSetAmount;
            panelInformation.RequestShowTradingConditions += SubControlRequestShowTradingConditions;

            btn_Cancel.Click += CancelButtonOnClick;
            btn_PlaceOrder.Click += btn_PlaceOrder_Click;
            btn_Enable.Click += btn_Enable_Click;

            // Panel-size and module-launch subscriptions are kept in subscribe/unsubscribe pairs,
            // so Dispose removes exactly the same set.
            SubscribeToPanelSizeChanged();
            SubscribeToPanelModuleLaunchRequired();

            // Runs before SetAllValues, so the provider already has the view model's validator and
            // the control mappings when the controls are first filled.
            SetupUIValidation();

            UpdateButtonState();
            SetAllValues();
            UIHelper.SetupBuySell(this.labelBuySell, this.buySellSelector);
            // The selector is limited to the regular buy/sell types. PopulateBuySell later falls
            // back to the first of these when the view model's side is not among them.
            buySellSelector.SupportedBuySellTypes = OrderBuySellType.SupportedRegularBuySellTypes.ToArray();

            // Clearing the flag raises the single size change for the whole setup, as described at
            // Initializing.
            Initializing = false;
        }

        /// <summary>
        /// OrderType.None is not passed on, so an empty selector leaves the view model's order type
        /// unchanged. e.UserInteraction tells the view model whether the user made the choice.
        /// </summary>
        private void OrderTypeSelectorSelectionChanged(object sender, SelectorEventArgs e)
        {
            if (orderTypeSelector.OrderType != OrderType.None)
            {
                _viewModel.SetOrderType(orderTypeSelector.OrderType, e.UserInteraction);
            }
        }

        /// <summary>
        /// Sets the amount in whatever input format the view model currently uses. Always returns
        /// true.
        /// </summary>
        public bool TrySetFormattedAmount(double amountValue)
        {
            _viewModel.AmountValue = amountValue;
            return true;
        }

        /// <summary>
        /// Switches the amount format to Apo before assigning, so the number is read in that format
        /// whatever the previous format was. Always returns true. SubControlRequestSetAmount uses
        /// the same two steps.
        /// </summary>
        public bool TrySetRawAmount(double amount)
        {
            _viewModel.AmountValueFormat = AmountInputFormat.Apo;
            _viewModel.AmountValue = amount;
            return true;
        }

        /// <summary>
        /// Handles all view-model notifications, switching on the property name; names not listed
        /// are ignored. Each case refreshes only the controls bound to that property. Instrument
        /// and Strategy are the exceptions and rebuild most of the view.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "TabIsSelected":
                    // The provider is switched on only while this tab is selected, so a hidden tab
                    // shows no errors.
                    if (_currentValidationProvider != null)
                    {
                        _currentValidationProvider.IsEnabled = _viewModel.TabIsSelected;
                    }
                    break;
                case "Instrument":
                    // A new instrument changes price steps, sides, order types and durations all
                    // at once. The Initializing bracket merges the resulting panel resizes into
                    // one size change when it is cleared.
                    this.Initializing = true;
                    // Price and quantity controls get the instrument before any values are pushed,
                    // so SetAllValues below fills them after their instrument data is set.
                    spinMinQuantity.Instrument = _viewModel.Instrument;
                    UIHelper.SetupPriceUpDownData(limitPriceControl, _viewModel.Instrument, false);
                    UIHelper.SetupPriceUpDownData(spinIWould, _viewModel.Instrument, false);

                    PopulateBuySell();

                    PopulateOrderType();
                    PopulateDuration();

                    UpdateUI();
                    UpdateButtonState();
                    SetAllValues();
                    this.Initializing = false;
                    break;
                case "BuySell":
                    // A side change can move the view model's price, so the limit-price control is
                    // refreshed along with the selector.
                    buySellSelector.BuySell = _viewModel.BuySell;
                    limitPriceControl.Price = _viewModel.Price;
                    break;

                case "OrderType":
                    orderTypeSelector.OrderType = _viewModel.OrderType;
                    PopulateDuration();
                    break;

                case "AlgorithmicOrderSupportedDurations":
                    PopulateDuration();
                    break;

                case "Enabled":
                    Enabled = _viewModel.Enabled;
                    break;

                // Showing or hiding the limit-price panel also turns the Limit parameter on or off
                // in the view model, so the parameter's enabled state follows the panel. UpdateUI
                // does the same.
                case nameof(_viewModel.LimitPriceVisible):
                    panelLimitPrice.Visible = _viewModel.LimitPriceVisible;
                    _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.Limit,
                        _viewModel.LimitPriceVisible);
                    break;

                // A strategy change alters which parameters exist. Visibility is refreshed first,
                // then values are loaded, and then the buttons, the validator, order types and
                // durations are updated.
                case "Strategy":
                    UpdateUI();
                    SetAllValues();
                    UpdateButtonState();
                    UpdateUiValidation();
                    PopulateOrderType();
                    PopulateDuration();
                    break;
                case "Urgency":
                    // The list is filled only while it is empty; later notifications just move the
                    // selection. Execution style and volume reference below work the same way.
                    if (comboBoxUrgency.Items.Count == 0)
                        PopulateUrgencyList();
                    SelectUrgency();
                    break;
                case "ExecutionStyle":
                    if (comboBoxExecutionStyle.Items.Count == 0)
                        PopulateExecutionStyleList();
                    SelectExecutionStyle();
                    break;

                case "MinimumVolumeProperty":
                    SetAmount(spinMinVolume, _viewModel.MinimumVolume);
                    break;

                case "LimitPriceProperty":
                    // Second half of the price handshake that PriceChanged starts. Once the view
                    // model reports the new price, the Limit mapping removed there is added back.
                    // If a side change set the flag instead, the mapping was never removed, and
                    // ReenablePriceValidation finds it present and does nothing.
                    limitPriceControl.Price = _viewModel.Price;

                    if (_waitingForPriceUpdate)
                    {
                        _waitingForPriceUpdate = false;
                        ReenablePriceValidation();
                    }
                    break;

                case "MinimumQuantity":
                    SetAmount(spinMinQuantity, _viewModel.MinimumQuantity);
                    break;

                case "VolumeLimit":
                    SetAmount(spinVolumeLimit, _viewModel.VolumeLimit);
                    break;

                case "VolumeReference":
                    if (cbVolumeRef.Items.Count == 0)
                        PopulateVolumeReferenceList();
                    SelectVolumeReference();
                    break;

                case "DarkPostingStrategy":
                    // Both radio buttons are set from the strategy. A value that is neither IWould
                    // nor Passive leaves both unchecked.
                    radioBtnIWould.Checked = _viewModel.DarkPostingStrategy == DarkPostingStrategy.IWould;
                    radioBtnPassive.Checked = _viewModel.DarkPostingStrategy == DarkPostingStrategy.Passive;
                    break;

                case "IWouldLevelProperty":
                    spinIWould.Price = _viewModel.IWouldLevel;
                    break;

                case "UIProperties":
                    UpdateUI();
                    break;

                case "ValidationResult":
                    // A new validation result can change whether an order may be placed, so only
                    // the buttons are refreshed.
                    UpdateButtonState();
                    break;

                case "EnabledParameter":
                    SetEnabledParameters();
                    break;

                case "OrderPriceLabelText":
                    this.labelLimitPrice.Text = _viewModel.OrderPriceLabelText;
                    break;

                case "MinimumValidOrderQuantity":
                    panelAmount.Minimum = _viewModel.MinimumValidOrderQuantity;
                    break;

                case "OrderDuration":
                    // OrderDuration, OrderType and AlgorithmicOrderSupportedDurations all end in
                    // PopulateDuration, which rebuilds the duration selector from the view model.
                    PopulateDuration();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the order-type list between BeginUpdate and EndUpdate so the selector updates
        /// once. The filter keeps only types for which TradeHelper.IsAlgorithmicOrder returns
        /// false, so only non-algorithmic order types are listed.
        /// </summary>
        private void PopulateOrderType()
        {
            SuspendLayout();

            orderTypeSelector.BeginUpdate();
            orderTypeSelector.Filter = type => !TradeHelper.IsAlgorithmicOrder(type);
            orderTypeSelector.SupportedOrderTypes = _viewModel.SupportedOrderTypes;
            orderTypeSelector.OrderType = _viewModel.OrderType;
            orderTypeSelector.EndUpdate();

            ResumeLayout();
        }

        private void SubControlUserChangedTradeData(object sender, EventArgs e)
        {
            this.OnUserChangedTradeData();
        }

        /// <summary>
        /// The flag is set before the side is passed on. A LimitPriceProperty notification raised
        /// while the view model handles the new side therefore already finds it set.
        /// </summary>
        private void BuySellSelectorSelectionChanged(object sender, EventArgs e)
        {
            this.OnUserChangedTradeData();
            _waitingForPriceUpdate = true;
            _viewModel.BuySell = buySellSelector.BuySell;
        }

        /// <summary>
        /// Unspecified is ignored. If the view model rejects the duration, date or period with an
        /// ArgumentException, the selector is rebuilt from the view model's current duration, so
        /// the rejected choice does not stay on screen. When that duration is null, the content is
        /// left as it is.
        /// </summary>
        private void OrderDurationSelectorSelectionChanged(object sender, SelectorEventArgs e)
        {
            if (orderDurationSelector.Duration != DurationType.Unspecified)
            {
                try
                {
                    _viewModel.SetOrderDuration(orderDurationSelector.Duration, orderDurationSelector.Date, orderDurationSelector.DurationPeriod, e.UserInteraction);
                }
                catch (ArgumentException)
                {
                    PopulateDuration();
                }
            }
        }

        /// <summary>
        /// Forwards a panel's size change as this control's SizeChanged. During a bulk refresh it
        /// does nothing, because the Initializing setter sends one combined notification instead.
        /// </summary>
        private void SubControlSizeChanged(object sender, EventArgs e)
        {
            if (!Initializing)
            {
                OnSizeChanged();
            }
        }

        /// <summary>
        /// SelectedItem is null when nothing is selected, for example after PopulateUrgencyList
        /// clears the list. Such changes are neither passed on nor reported as user edits. The cast
        /// relies on every item being the urgency/text pair that PopulateUrgencyList adds.
        /// </summary>
        private void UrgencySelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxUrgency.SelectedItem != null)
            {
                OnUserChangedTradeData();
                // The key is the urgency value. The string is only the display text, shown through
                // DisplayMember "Value".
                var kvp = (KeyValuePair<AlgorithmicOrderStrategyUrgency, string>)comboBoxUrgency.SelectedItem;
                _viewModel.Urgency = kvp.Key;
            }
        }

        /// <summary>
        /// Same pattern as urgency, with string keys. The key is what the view model stores, and
        /// the value is the displayed text.
        /// </summary>
        private void ExecutionStyleSelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxExecutionStyle.SelectedItem != null)
            {
                OnUserChangedTradeData();
                var kvp = (KeyValuePair<string, string>)comboBoxExecutionStyle.SelectedItem;
                _viewModel.ExecutionStyle = kvp.Key;
            }
        }

        /// <summary>
        /// The spinner works in decimal and the view model stores double, so the value is cast
        /// here. SetAmount converts in the other direction.
        /// </summary>
        private void MinimumVolumeChanged(object sender, EventArgs e)
        {
            this.OnUserChangedTradeData();
            _viewModel.MinimumVolume = (double)spinMinVolume.Value;
        }

        /// <summary>
        /// If the edited price differs from the view model's, the Limit validation mapping is
        /// removed and a price update is awaited. Errors reported under the Limit source name are
        /// then not mapped to this control until the view model has taken the new price and
        /// reported it back through LimitPriceProperty. If the price is unchanged, the mapping
        /// stays.
        /// </summary>
        private void PriceChanged(object sender, EventArgs e)
        {
            this.OnUserChangedTradeData();
            if (_viewModel.Price != limitPriceControl.Price)
            {
                DisablePriceValidation();
                _waitingForPriceUpdate = true;
            }
            _viewModel.Price = limitPriceControl.Price;
        }

        /// <summary>
        /// Typed and picked amounts both arrive here. The selector's Amount is passed on unchanged.
        /// </summary>
        private void MinimumQuantityChanged(object sender, EventArgs e)
        {
            OnUserChangedTradeData();
            _viewModel.MinimumQuantity = spinMinQuantity.Amount;
        }

        private void VolumeLimitChanged(object sender, EventArgs e)
        {
            this.OnUserChangedTradeData();
            _viewModel.VolumeLimit = (double)spinVolumeLimit.Value;
        }

        private void VolumeReferenceChanged(object sender, EventArgs e)
        {
            if (cbVolumeRef.SelectedItem != null)
            {
                this.OnUserChangedTradeData();
                var kvp = (KeyValuePair<VolumeReference, string>)cbVolumeRef.SelectedItem;
                _viewModel.VolumeReference = kvp.Key;
            }
        }

        private void IWouldPriceChanged(object sender, EventArgs e)
        {
            this.OnUserChangedTradeData();
            _viewModel.IWouldLevel = spinIWould.Price;
        }

        /// <summary>
        /// Any state other than radioBtnIWould being checked counts as Passive, including a moment
        /// when both buttons are unchecked.
        /// </summary>
        private void DarkPostingRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            this.OnUserChangedTradeData();
            _viewModel.DarkPostingStrategy = radioBtnIWould.Checked ? DarkPostingStrategy.IWould : DarkPostingStrategy.Passive;
        }

        /// <summary>
        /// Pushes the checked state of each visible optional-parameter label to the view model,
        /// then re-reads all enabled states through SetEnabledParameters. That method ORs in
        /// IsMandatory, so a mandatory parameter stays checked even if its label was cleared.
        /// Hidden parameters keep their stored state. Does nothing until the view model exists and
        /// reports Initialized, so label changes made during setup are not taken as user choices.
        /// </summary>
        private void LabelCheckedChanged(object sender, EventArgs e)
        {
            if (_viewModel == null || !_viewModel.Initialized)
                return;

            if (_viewModel.UrgencyVisible)
            {
                _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.Urgency, this.labelUrgency.Checked);
            }

            if (_viewModel.MinimumVolumeVisible)
            {
                _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.MinVolume, this.labelMinVolume.Checked);
            }

            if (_viewModel.MinimumQuantityVisible)
            {
                _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.MinQuantity, this.labelMinQuantity.Checked);
            }

            if (_viewModel.VolumeLimitVisible)
            {
                _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.VolumeLimit, this.labelVolumeLimit.Checked);
            }

            if (_viewModel.VolumeReferenceVisible)
            {
                _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.VolumeReference, this.labelVolumeRef.Checked);
            }

            if (_viewModel.IWouldThresholdVisible)
            {
                _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.IWouldThreshold, this.labelIWould.Checked);
            }

            if (_viewModel.DarkPostingVisible)
            {
                _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.DarkPostingStrategy, this.labelDarkPosting.Checked);
            }

            if (_viewModel.ExecutionStyleVisible)
            {
                _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.ExecutionStyle, this.labelExecutionStyle.Checked);
            }

            SetEnabledParameters();
            this.OnUserChangedTradeData();
        }

        /// <summary>
        /// NaN is replaced by 0 first, because casting NaN to decimal throws OverflowException. The
        /// converted value is then passed to MathHelper.Clamp together with the spinner's own
        /// Minimum and Maximum before it is assigned.
        /// </summary>
        private void SetAmount(NumericUpDown amountSelector, double amount)
        {
            decimal value = 0;
            if (!double.IsNaN(amount))
            {
                value = (decimal)amount;
            }

            amountSelector.Value = MathHelper.Clamp(value, amountSelector.Minimum, amountSelector.Maximum);
        }

        /// <summary>
        /// Overload for AmountSelector, which works in double directly. NaN is still replaced by 0
        /// before MathHelper.Clamp receives the selector's Minimum and Maximum.
        /// </summary>
        private void SetAmount(AmountSelector amountSelector, double amount)
        {
            if (double.IsNaN(amount))
            {
                amount = 0;
            }

            amountSelector.Amount = MathHelper.Clamp(amount, amountSelector.Minimum, amountSelector.Maximum);
        }

        /// <summary>
        /// Decides for each optional parameter whether it is on, meaning either enabled by the user
        /// or mandatory. The result sets both the label's check mark and the input control, so a
        /// checked label always goes with an enabled input. Dark posting drives both radio buttons.
        /// Does nothing before Initialize. Example: a mandatory Urgency that was disabled still
        /// gives urgencyEnabled true, so the combo box stays usable.
        /// </summary>
        private void SetEnabledParameters()
        {
            if (_viewModel == null)
            {
                return;
            }

            bool urgencyEnabled = _viewModel.IsParameterEnabled(AlgorithmicOrderMetaParameter.Urgency) || _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.Urgency);
            bool minimumVolumeEnabled = _viewModel.IsParameterEnabled(AlgorithmicOrderMetaParameter.MinVolume) || _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.MinVolume);
            bool minimumQuantityEnabled = _viewModel.IsParameterEnabled(AlgorithmicOrderMetaParameter.MinQuantity) || _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.MinQuantity);
            bool volumeLimitEnabled = _viewModel.IsParameterEnabled(AlgorithmicOrderMetaParameter.VolumeLimit) || _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.VolumeLimit);
            bool volumeReferenceEnabled = _viewModel.IsParameterEnabled(AlgorithmicOrderMetaParameter.VolumeReference) || _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.VolumeReference);
            bool iWouldLevelEnabled = _viewModel.IsParameterEnabled(AlgorithmicOrderMetaParameter.IWouldThreshold) || _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.IWouldThreshold);
            bool darkPostingEnabled = _viewModel.IsParameterEnabled(AlgorithmicOrderMetaParameter.DarkPostingStrategy) || _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.DarkPostingStrategy);
            bool executionStyleEnabled = _viewModel.IsParameterEnabled(AlgorithmicOrderMetaParameter.ExecutionStyle) || _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.ExecutionStyle);

            labelUrgency.Checked = urgencyEnabled;
            comboBoxUrgency.Enabled = urgencyEnabled;

            labelMinVolume.Checked = minimumVolumeEnabled;
            spinMinVolume.Enabled = minimumVolumeEnabled;

            labelMinQuantity.Checked = minimumQuantityEnabled;
            spinMinQuantity.Enabled = minimumQuantityEnabled;

            labelVolumeLimit.Checked = volumeLimitEnabled;
            spinVolumeLimit.Enabled = volumeLimitEnabled;

            labelVolumeRef.Checked = volumeReferenceEnabled;
            cbVolumeRef.Enabled = volumeReferenceEnabled;

            labelIWould.Checked = iWouldLevelEnabled;
            spinIWould.Enabled = iWouldLevelEnabled;

            labelExecutionStyle.Checked = executionStyleEnabled;
            comboBoxExecutionStyle.Enabled = executionStyleEnabled;

            labelDarkPosting.Checked = darkPostingEnabled;
            radioBtnIWould.Enabled = darkPostingEnabled;
            radioBtnPassive.Enabled = darkPostingEnabled;
        }

        /// <summary>
        /// Adds up the five always-counted panels, then each optional panel only when its
        /// IControlVisibility reports it visible, and the button row when the view model shows
        /// order buttons. Example: with the allocation and information panels visible and the other
        /// optional panels hidden, the result is the five fixed heights plus those two. Needs
        /// Initialize to have run, because it reads _viewModel.
        /// </summary>
        public int GetHeight()
        {
            var height = 0;

            height += panelAmount.Height;
            height += strategyProviderControl.Height;
            height += panelAlgorithmicOrderControls.Height;
            height += panelBuySell.Height;
            height += panelEntryType.Height;

            if (_allocationVisibility.IsControlVisible)
            {
                height += panelAllocation.Height;
            }
            if (_timeConfigurationPanelControlVisibility.IsControlVisible)
            {
                height += panelTimeConfiguration.Height;
            }
            if (_displayQuantityControlVisibility.IsControlVisible)
            {
                height += panelDisplayQuantity.Height;
            }
            if (_darkBlockPostingPanelControlVisibility.IsControlVisible)
            {
                height += panelDarkBlockPosting.Height;
            }
            if (_infoPanelVisibility.IsControlVisible)
            {
                height += panelInformation.Height;
            }

            if (_viewModel.OrderButtonsVisible)
            {
                height += panelPlaceOrder.Height;
            }

            return height;
        }

        /// <summary>
        /// Null until Initialize has created the view model, and null again after Dispose.
        /// </summary>
        [Browsable(false)]
        public IValidator Validator => _viewModel?.Validator;

        public void FocusAmountField()
        {
            this.panelAmount.FocusAmountField();
        }

        /// <summary>
        /// Give callers direct access to the amount panel's amount selector and to the limit-price
        /// control.
        /// </summary>
        public AmountSelector AmountField => this.panelAmount.AmountField;
        public PriceUpDown PriceField => this.limitPriceControl;

        #region validation

        /// <summary>
        /// Gives the validator to the provider, then maps each validation source name to the
        /// control that shows its error. Some names share a control: AllocationKey and
        /// PositionBuildUp both go to the allocation key selector, and Limit and OrderPrice both go
        /// to the limit-price control. The dark-posting name is mapped to both radio buttons. Does
        /// nothing without a provider.
        /// </summary>
        private void SetupUIValidation()
        {
            UpdateUiValidation();

            if (_currentValidationProvider != null)
            {
                // Amount errors go to the amount panel's placeholder control, not to the amount
                // field itself.
                _currentValidationProvider.AddMapping("Amount", this.panelAmount.ValidationPlaceholder);
                _currentValidationProvider.AddMapping("AllocationKey", this.panelAllocation.AllocationKeySelector, ErrorIconAlignment.TopRight, 2);

                _currentValidationProvider.AddMapping("PositionBuildUp", this.panelAllocation.AllocationKeySelector, ErrorIconAlignment.TopRight, 2);
                // Meta-parameter mappings use ValidationSourceName, so the same key is produced
                // here and in DisablePriceValidation and ReenablePriceValidation.
                _currentValidationProvider.AddMapping(AlgorithmicOrderMetaParameter.Urgency.ValidationSourceName(), comboBoxUrgency);
                _currentValidationProvider.AddMapping(AlgorithmicOrderMetaParameter.ExecutionStyle.ValidationSourceName(), comboBoxExecutionStyle);
                _currentValidationProvider.AddMapping(AlgorithmicOrderMetaParameter.MinVolume.ValidationSourceName(), spinMinVolume);
                _currentValidationProvider.AddMapping(AlgorithmicOrderMetaParameter.Limit.ValidationSourceName(), limitPriceControl);
                _currentValidationProvider.AddMapping("OrderPrice", limitPriceControl);
                _currentValidationProvider.AddMapping("OrderType", orderTypeSelector);
                _currentValidationProvider.AddMapping("OrderDuration", orderDurationSelector);
                _currentValidationProvider.AddMapping(AlgorithmicOrderMetaParameter.MinQuantity.ValidationSourceName(), spinMinQuantity);
                _currentValidationProvider.AddMapping(AlgorithmicOrderMetaParameter.VolumeLimit.ValidationSourceName(), spinVolumeLimit);
                _currentValidationProvider.AddMapping(AlgorithmicOrderMetaParameter.VolumeReference.ValidationSourceName(), cbVolumeRef);
                _currentValidationProvider.AddMapping(AlgorithmicOrderMetaParameter.IWouldThreshold.ValidationSourceName(), spinIWould);
                _currentValidationProvider.AddMapping(AlgorithmicOrderMetaParameter.DarkPostingStrategy.ValidationSourceName(), radioBtnPassive);
                _currentValidationProvider.AddMapping(AlgorithmicOrderMetaParameter.DarkPostingStrategy.ValidationSourceName(), radioBtnIWould);
                _currentValidationProvider.AddMapping("PlaceOrder", btn_PlaceOrder, ErrorIconAlignment.MiddleLeft, 2);
                _currentValidationProvider.AddMapping("", btn_PlaceOrder, ErrorIconAlignment.MiddleLeft, 2); // solves app-level validation
            }
        }

        /// <summary>
        /// Removes only the Limit mapping, and only when it is present, so it can run on every
        /// price edit while an update is still pending.
        /// </summary>
        private void DisablePriceValidation()
        {
            if (_currentValidationProvider != null && _currentValidationProvider.ContainsMapping(AlgorithmicOrderMetaParameter.Limit.ValidationSourceName()))
            {
                _currentValidationProvider.RemoveMapping(AlgorithmicOrderMetaParameter.Limit.ValidationSourceName(), limitPriceControl);
            }
        }

        /// <summary>
        /// Counterpart of DisablePriceValidation. It adds the mapping back only when it is missing,
        /// so it does nothing after a side change that never removed it.
        /// </summary>
        private void ReenablePriceValidation()
        {
            if (_currentValidationProvider != null && !_currentValidationProvider.ContainsMapping(AlgorithmicOrderMetaParameter.Limit.ValidationSourceName()))
            {
                _currentValidationProvider.AddMapping(AlgorithmicOrderMetaParameter.Limit.ValidationSourceName(), limitPriceControl);
            }
        }

        /// <summary>
        /// Clears all mappings and drops the provider reference. After this, every provider check
        /// in the class sees null and skips validation work. Dispose calls it first.
        /// </summary>
        private void DisableUIValidation()
        {
            if (_currentValidationProvider == null)
                return;

            _currentValidationProvider.ClearMapping();
            _currentValidationProvider = null;
        }

        /// <summary>
        /// Gives the provider the view model's current validator again. Validator is read from
        /// _viewModel each time, so a strategy change calls this to pass on whatever the view model
        /// now returns.
        /// </summary>
        private void UpdateUiValidation()
        {
            if (_currentValidationProvider != null)
            {
                _currentValidationProvider.Validator = Validator;
            }
        }

        #endregion

        #region populating

        /// <summary>
        /// Chooses the side to show: the view model's side if the selector supports it with
        /// OpenCloseType.None, otherwise the first supported type, otherwise Unspecified. Example:
        /// if the view model holds a side that is not among the regular types, the selector shows
        /// the first regular type instead. EndUpdate runs in finally, so an exception while setting
        /// the side does not leave the selector in update mode.
        /// </summary>
        private void PopulateBuySell()
        {
            SuspendLayout();

            try
            {
                buySellSelector.BeginUpdate();

                if (buySellSelector.IsSupportedBuySellType(_viewModel.BuySell, OpenCloseType.None))
                {
                    SetBuySellOpenClose(buySellSelector, _viewModel.BuySell);
                }
                else if (buySellSelector.SupportedBuySellTypes.Length > 0)
                {
                    // Default to the first value we get
                    SetBuySellOpenClose(buySellSelector, buySellSelector.SupportedBuySellTypes[0].BuySell);
                }
                else
                {
                    SetBuySellOpenClose(buySellSelector, BuySellType.Unspecified);
                }
            }
            finally
            {
                buySellSelector.EndUpdate();
            }

            // If this order is being edited, then we can't allow the BuySell to change
            bool allowBuySellChange = !_viewModel.IsEditingOrders;
            buySellSelector.Enabled = allowBuySellChange;

            ResumeLayout();
        }

        private static void SetBuySellOpenClose(BuySellSelector buySellSelector,
            BuySellType buySellType)
        {
            buySellSelector.BuySell = buySellType;
        }

        /// <summary>
        /// Rebuilds the duration selector when an instrument is known. The content is replaced only
        /// when the view model has an order duration. The call passes the instrument's last trading
        /// date, the selector's current MinDate, the supported durations and period end dates, and
        /// whether the user set the duration. Label and selector visibility and enabled state
        /// always follow OrderDurationEnabled. Without an instrument nothing changes.
        /// </summary>
        private void PopulateDuration()
        {
            if (orderDurationSelector != null && _viewModel.Instrument != null)
            {
                SuspendLayout();

                if (_viewModel.OrderDuration != null)
                {
                    this.orderDurationSelector.SetContent(
                        _viewModel.Instrument.LastTradingDate,
                        orderDurationSelector.MinDate,
                        _viewModel.SupportedOrderDurations,
                        _viewModel.SupportedOrderDurationPeriodEndDates,
                        _viewModel.IsOrderDurationSetByUser,
                        _viewModel.OrderDuration);
                }

                var enable = _viewModel.OrderDurationEnabled;
                labelOrderDuration.Visible = enable;
                orderDurationSelector.Visible = enable;
                orderDurationSelector.Enabled = enable;

                ResumeLayout();
            }
        }

        /// <summary>
        /// Applies the strategy's parameter layout. It shows each parameter panel the view model
        /// marks visible and turns labels of mandatory parameters into plain labels and the others
        /// into checkboxes. It then updates enabled states, shows or hides the three sub-panels and
        /// updates the volume-limit caption. The last step enables the Limit parameter exactly when
        /// the limit-price panel is visible, matching the LimitPriceVisible notification.
        /// </summary>
        private void UpdateUI()
        {
            SuspendLayout();

            panelUrgency.Visible = _viewModel.UrgencyVisible;
            panelMinVolume.Visible = _viewModel.MinimumVolumeVisible;
            panelLimitPrice.Visible = _viewModel.LimitPriceVisible;
            panelMinQuantity.Visible = _viewModel.MinimumQuantityVisible;
            panelVolumeLimit.Visible = _viewModel.VolumeLimitVisible;
            panelVolumeRef.Visible = _viewModel.VolumeReferenceVisible;
            panelIWould.Visible = _viewModel.IWouldThresholdVisible;
            panelDarkPosting.Visible = _viewModel.DarkPostingVisible;
            panelExecutionStyle.Visible = _viewModel.ExecutionStyleVisible;

            labelUrgency.Mode = GetCheckedLabelState(AlgorithmicOrderMetaParameter.Urgency);
            labelMinVolume.Mode = GetCheckedLabelState(AlgorithmicOrderMetaParameter.MinVolume);
            labelMinQuantity.Mode = GetCheckedLabelState(AlgorithmicOrderMetaParameter.MinQuantity);
            labelVolumeLimit.Mode = GetCheckedLabelState(AlgorithmicOrderMetaParameter.VolumeLimit);
            labelVolumeRef.Mode = GetCheckedLabelState(AlgorithmicOrderMetaParameter.VolumeReference);
            labelIWould.Mode = GetCheckedLabelState(AlgorithmicOrderMetaParameter.IWouldThreshold);
            labelDarkPosting.Mode = GetCheckedLabelState(AlgorithmicOrderMetaParameter.DarkPostingStrategy);
            labelExecutionStyle.Mode = GetCheckedLabelState(AlgorithmicOrderMetaParameter.ExecutionStyle);

            SetEnabledParameters();

            panelTimeConfiguration.Visible = _viewModel.TimeConfigurationVisible;
            panelDisplayQuantity.Visible = _viewModel.DisplayQuantityVisible;
            panelDarkBlockPosting.Visible = _viewModel.DarkAccessVisible;

            labelVolumeLimit.LabelText = _viewModel.VolumeLimitText;
            _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.Limit, _viewModel.LimitPriceVisible);
            ResumeLayout();
        }

        /// <summary>
        /// Mandatory parameters cannot be switched off, so they get a plain label. Optional ones
        /// get a checkbox the user can clear.
        /// </summary>
        private CheckLabel.CheckLabelMode GetCheckedLabelState(AlgorithmicOrderMetaParameter param)
        {
            return _viewModel.IsMandatory(param) ? CheckLabel.CheckLabelMode.Label : CheckLabel.CheckLabelMode.CheckBox;
        }

        /// <summary>
        /// Lists are filled before their selections are made, because the Select methods only
        /// choose among existing items. Numeric and price controls and the dark-posting radio
        /// buttons are then set straight from the view model.
        /// </summary>
        private void SetAllValues()
        {
            PopulateUrgencyList();
            PopulateExecutionStyleList();
            PopulateVolumeReferenceList();

            SelectUrgency();
            SelectExecutionStyle();

            SetAmount(spinMinVolume, _viewModel.MinimumVolume);
            SetAmount(spinMinQuantity, _viewModel.MinimumQuantity);
            SetAmount(spinVolumeLimit, _viewModel.VolumeLimit);

            SelectVolumeReference();
            limitPriceControl.Price = _viewModel.Price;
            spinIWould.Price = _viewModel.IWouldLevel;

            radioBtnIWould.Checked = _viewModel.DarkPostingStrategy == DarkPostingStrategy.IWould;
            radioBtnPassive.Checked = _viewModel.DarkPostingStrategy == DarkPostingStrategy.Passive;
        }

        /// <summary>
        /// Rebuilds the urgency list from the view model's dictionary and restores the previous
        /// selection unless it was None. Restoring goes through SelectedItem, which finds the pair
        /// by value equality. The old pair is therefore found only if both the urgency and its
        /// display text still exist in the new list.
        /// </summary>
        private void PopulateUrgencyList()
        {
            KeyValuePair<AlgorithmicOrderStrategyUrgency, string> selectedKvp = new KeyValuePair<AlgorithmicOrderStrategyUrgency, string>(AlgorithmicOrderStrategyUrgency.None, "");
            if (comboBoxUrgency.SelectedItem != null)
                selectedKvp = (KeyValuePair<AlgorithmicOrderStrategyUrgency, string>)comboBoxUrgency.SelectedItem;

            comboBoxUrgency.Items.Clear();
            if (_viewModel.SupportedUrgencyLevels != null)
            {
                foreach (var urgency in _viewModel.SupportedUrgencyLevels.Keys)
                {
                    var value = _viewModel.SupportedUrgencyLevels[urgency];
                    var newKvp = new KeyValuePair<AlgorithmicOrderStrategyUrgency, string>(urgency, value);
                    comboBoxUrgency.Items.Add(newKvp);
                }
            }

            // An empty selection is stored as None and skipped here, so a first fill leaves the
            // list unselected until SelectUrgency runs.
            if (selectedKvp.Key != AlgorithmicOrderStrategyUrgency.None)
            {
                comboBoxUrgency.SelectedItem = selectedKvp;
            }
        }

        /// <summary>
        /// Selects the item whose key equals the view model's urgency; with no match the current
        /// selection is kept. If the selection changes, SelectedIndexChanged fires, which pushes
        /// the same value back to the view model and reports a user edit.
        /// </summary>
        private void SelectUrgency()
        {
            foreach (KeyValuePair<AlgorithmicOrderStrategyUrgency, string> kvp in comboBoxUrgency.Items)
            {
                if (kvp.Key == _viewModel.Urgency)
                    comboBoxUrgency.SelectedItem = kvp;
            }
        }

        /// <summary>
        /// Same rebuild as the urgency list, with string keys. The old selection is put back unless
        /// its key is NORMAL in any letter case; that item is left for SelectExecutionStyle to
        /// pick.
        /// </summary>
        private void PopulateExecutionStyleList()
        {
            KeyValuePair<string, string> selectedKvp = new KeyValuePair<string, string>(string.Empty, string.Empty);
            if (comboBoxExecutionStyle.SelectedItem != null)
                selectedKvp = (KeyValuePair<string, string>)comboBoxExecutionStyle.SelectedItem;

            comboBoxExecutionStyle.Items.Clear();
            if (_viewModel.SupportedExecutionStyles != null)
            {
                foreach (var executionStyle in _viewModel.SupportedExecutionStyles.Keys)
                {
                    var value = _viewModel.SupportedExecutionStyles[executionStyle];
                    var newKvp = new KeyValuePair<string, string>(executionStyle, value);
                    comboBoxExecutionStyle.Items.Add(newKvp);
                }
            }

            if (string.Compare(selectedKvp.Key, "NORMAL", true) != 0)
            {
                comboBoxExecutionStyle.SelectedItem = selectedKvp;
            }
        }

        /// <summary>
        /// The key comparison ignores case, so a view-model style of "normal" matches an item keyed
        /// NORMAL.
        /// </summary>
        private void SelectExecutionStyle()
        {
            foreach (KeyValuePair<string, string> kvp in comboBoxExecutionStyle.Items)
            {
                if (string.Compare(kvp.Key, _viewModel.ExecutionStyle, true) == 0)
                {
                    comboBoxExecutionStyle.SelectedItem = kvp;
                }
            }
        }

        /// <summary>
        /// Same matching as SelectUrgency, for the volume-reference list.
        /// </summary>
        private void SelectVolumeReference()
        {
            foreach (KeyValuePair<VolumeReference, string> kvp in cbVolumeRef.Items)
            {
                if (kvp.Key == _viewModel.VolumeReference)
                    cbVolumeRef.SelectedItem = kvp;
            }
        }

        /// <summary>
        /// Same rebuild as the urgency list. VolumeReference.None marks an empty selection and is
        /// not restored.
        /// </summary>
        private void PopulateVolumeReferenceList()
        {
            KeyValuePair<VolumeReference, string> selectedKvp = new KeyValuePair<VolumeReference, string>(VolumeReference.None, "");
            if (cbVolumeRef.SelectedItem != null)
                selectedKvp = (KeyValuePair<VolumeReference, string>)cbVolumeRef.SelectedItem;

            cbVolumeRef.Items.Clear();
            if (_viewModel.SupportedVolumeReferences != null)
            {
                foreach (var volumeRef in _viewModel.SupportedVolumeReferences.Keys)
                {
                    var value = _viewModel.SupportedVolumeReferences[volumeRef];
                    var newKvp = new KeyValuePair<VolumeReference, string>(volumeRef, value);
                    cbVolumeRef.Items.Add(newKvp);
                }
            }

            if (selectedKvp.Key != VolumeReference.None)
            {
                cbVolumeRef.SelectedItem = selectedKvp;
            }
        }

        /// <summary>
        /// Turns a signed amount into a side and a size. A positive amount selects Buy, a negative
        /// one selects Sell, and zero keeps the current side. Example: -500 sets the selector to
        /// Sell and the amount to 500 in Apo format, then focuses the amount field. Setting the
        /// selector's BuySell can raise its SelectionChanged, which passes the side on to the view
        /// model.
        /// </summary>
        private void SubControlRequestSetAmount(object sender, SetAmountEventArgs e)
        {
            var buySell = BuySellType.Unspecified;
            if (e.Amount > 0)
            {
                buySell = BuySellType.Buy;
            }
            else if (e.Amount < 0)
            {
                buySell = BuySellType.Sell;
            }

            if (buySell != BuySellType.Unspecified)
            {
                buySellSelector.BuySell = buySell;
            }

            _viewModel.AmountValueFormat = AmountInputFormat.Apo;
            _viewModel.AmountValue = Math.Abs(e.Amount);
            this.FocusAmountField();
        }

        /// <summary>
        /// Opens the trading-conditions report in a floating window for the current account and
        /// instrument. A missing account becomes an empty account id, and a missing instrument is
        /// not added. The cast requires the view model's instrument to be an Instrument; otherwise
        /// it throws InvalidCastException.
        /// </summary>
        private void SubControlRequestShowTradingConditions(object sender, EventArgs e)
        {
            var para = new ModuleParameters
            {
                Account = _viewModel.Account?.AccountId ?? string.Empty
            };

            if (_viewModel.Instrument != null)
            {
                para.Instruments.Add((Instrument)_viewModel.Instrument);
            }

            OnModuleLaunchRequired(sender, new ModuleLaunchEventArgs("MyAccount.Reports.TradingConditions", para, LaunchState.Floating));
        }

        #endregion populating

        #region size handling

        /// <summary>
        /// Resizes of these panels are forwarded. GetHeight also reads fixed panels, such as
        /// panelBuySell, that are not listed here.
        /// </summary>
        private void SubscribeToPanelSizeChanged()
        {
            this.panelAllocation.SizeChanged += SubControlSizeChanged;
            this.panelAlgorithmicOrderControls.SizeChanged += SubControlSizeChanged;
            this.panelTimeConfiguration.SizeChanged += SubControlSizeChanged;
            this.panelDisplayQuantity.SizeChanged += SubControlSizeChanged;
            this.panelDarkBlockPosting.SizeChanged += SubControlSizeChanged;
            this.panelInformation.SizeChanged += SubControlSizeChanged;
            this.panelAmount.SizeChanged += SubControlSizeChanged;
        }

        private void UnsubscribeToPanelSizeChanged()
        {
            this.panelAllocation.SizeChanged -= SubControlSizeChanged;
            this.panelAlgorithmicOrderControls.SizeChanged -= SubControlSizeChanged;
            this.panelTimeConfiguration.SizeChanged -= SubControlSizeChanged;
            this.panelDisplayQuantity.SizeChanged -= SubControlSizeChanged;
            this.panelDarkBlockPosting.SizeChanged -= SubControlSizeChanged;
            this.panelInformation.SizeChanged -= SubControlSizeChanged;
            this.panelAmount.SizeChanged -= SubControlSizeChanged;
        }

        /// <summary>
        /// Runs the inherited size-change handling with empty arguments, so SizeChanged listeners,
        /// including those added through the ITradeTicketTabView event, can re-read the height.
        /// </summary>
        private void OnSizeChanged()
        {
            base.OnSizeChanged(EventArgs.Empty);
        }

        #endregion

        #region button handling

        /// <summary>
        /// Refreshes button state from the view model and moves the buttons. When orders are being
        /// edited, cancel is shown and the other two buttons keep their designer positions.
        /// Otherwise the place-order button moves into the cancel button's slot and the enable
        /// button moves into the place-order button's original slot. Example: with cancel hidden,
        /// btn_PlaceOrder.Location becomes btn_Cancel.Location and btn_Enable.Location becomes
        /// _placeOrderEditOrdersPosition.
        /// </summary>
        private void UpdateButtonState()
        {
            SuspendLayout();

            btn_Enable.Enabled = _viewModel.CanEnablePlaceOrder;
            btn_Enable.Visible = _viewModel.EnableBeforeOrder;

            btn_PlaceOrder.Enabled = _viewModel.CanPlaceOrder;
            btn_PlaceOrder.Text = _viewModel.OrderButtonText;

            btn_Cancel.Visible = _viewModel.IsEditingOrders;
            btn_Cancel.Enabled = _viewModel.IsEditingOrders;

            btn_PlaceOrder.Location = btn_Cancel.Visible ? _placeOrderEditOrdersPosition : btn_Cancel.Location;
            btn_Enable.Location = btn_Cancel.Visible ? _enablePlaceOrderEditOrdersPosition : _placeOrderEditOrdersPosition;

            ResumeLayout();
        }

        /// <summary>
        /// The view model does the work. Any approval or disclaimer requests it raises come back to
        /// ViewModel_ApproveOrders and ViewModel_ShowPreTradeDisclaimer.
        /// </summary>
        private void btn_PlaceOrder_Click(object sender, EventArgs e)
        {
            _viewModel.ProcessOrder();
        }

        private void btn_Enable_Click(object sender, EventArgs e)
        {
            _viewModel.EnablePlaceOrder();
        }

        /// <summary>
        /// Closing is left to the host through CloseModule; this view is not disposed here.
        /// </summary>
        private void CancelButtonOnClick(object sender, EventArgs e)
        {
            CloseModule.SafeInvoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Passes the original sender on, unlike SubControl_ModuleLaunchRequired, which reports
        /// this view as the sender.
        /// </summary>
        private void OnModuleLaunchRequired(object sender, ModuleLaunchEventArgs e)
        {
            ModuleLaunchRequired.SafeInvoke(sender, e);
        }

        #region Dispose

        /// <summary>
        /// Cleanup runs only once, because IsDisposed guards against a second call. Validation
        /// mappings are cleared first. View-model handlers are then detached before the view model
        /// is disposed and dropped, followed by control handlers, sub-panel events and several
        /// sub-panels. The base call runs in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                DisableUIValidation();

                if (components != null)
                {
                    components.Dispose();
                }

                // Handlers are removed before the view model's Dispose, so nothing the view model
                // raises while disposing reaches this view.
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                    _viewModel.ApproveOrders -= ViewModel_ApproveOrders;
                    _viewModel.ShowPreTradeDisclaimer -= ViewModel_ShowPreTradeDisclaimer;
                    _viewModel.LocaleChanged -= ViewModelLocaleChanged;
                    _viewModel.Dispose();
                    _viewModel = null;
                }

                this.orderTypeSelector.SelectionChanged -= OrderTypeSelectorSelectionChanged;
                this.orderDurationSelector.SelectionChanged -= OrderDurationSelectorSelectionChanged;
                this.buySellSelector.SelectionChanged -= BuySellSelectorSelectionChanged;
                comboBoxUrgency.SelectedIndexChanged -= UrgencySelectedIndexChanged;
                comboBoxExecutionStyle.SelectedIndexChanged -= ExecutionStyleSelectedIndexChanged;
                spinMinVolume.ValueChanged -= MinimumVolumeChanged;
                limitPriceControl.PriceChanged -= PriceChanged;
                limitPriceControl.PriceSelected -= PriceChanged;
                spinMinQuantity.AmountSelected -= MinimumQuantityChanged;
                spinMinQuantity.AmountChanged -= MinimumQuantityChanged;
                spinVolumeLimit.ValueChanged -= VolumeLimitChanged;
                cbVolumeRef.SelectedIndexChanged -= VolumeReferenceChanged;
                spinIWould.PriceChanged -= IWouldPriceChanged;
                spinIWould.PriceSelected -= IWouldPriceChanged;
                radioBtnIWould.CheckedChanged -= DarkPostingRadioButtonCheckedChanged;
                radioBtnPassive.CheckedChanged -= DarkPostingRadioButtonCheckedChanged;
                this.labelUrgency.CheckedChanged -= LabelCheckedChanged;
                this.labelMinVolume.CheckedChanged -= LabelCheckedChanged;
                this.labelMinQuantity.CheckedChanged -= LabelCheckedChanged;
                this.labelVolumeLimit.CheckedChanged -= LabelCheckedChanged;
                this.labelVolumeRef.CheckedChanged -= LabelCheckedChanged;
                this.labelDarkPosting.CheckedChanged -= LabelCheckedChanged;
                this.labelExecutionStyle.CheckedChanged -= LabelCheckedChanged;

                panelInformation.RequestShowTradingConditions -= SubControlRequestShowTradingConditions;
                panelInformation.RequestSetAmount -= SubControlRequestSetAmount;

                btn_Cancel.Click -= CancelButtonOnClick;
                btn_PlaceOrder.Click -= btn_PlaceOrder_Click;
                btn_Enable.Click -= btn_Enable_Click;

                // Also unsubscribe to a ton of events

                panelTimeConfiguration.UserChangedTradeData -= SubControlUserChangedTradeData;
                panelDarkBlockPosting.UserChangedTradeData -= SubControlUserChangedTradeData;
                panelDisplayQuantity.UserChangedTradeData -= SubControlUserChangedTradeData;
                // These sub-panels are disposed here, after their UserChangedTradeData handlers
                // have been removed.
                panelTimeConfiguration.Dispose();
                panelDisplayQuantity.Dispose();
                panelDarkBlockPosting.Dispose();
                panelAmount.Dispose();

                UnsubscribeToPanelSizeChanged();
                UnsubscribeToPanelModuleLaunchRequired();
            }

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// The approval dialog is shown with this view as its owner.
        /// </summary>
        private void ViewModel_ApproveOrders(object sender, ApproveOrderTradeEventArgs e)
        {
            TradeUIHelper.ShowOrderApprovalDialog(this, e);
        }

        /// <summary>
        /// Disclaimers are shown through the shell passed to Initialize, not relative to this
        /// control.
        /// </summary>
        private void ViewModel_ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            TradeUIHelper.ShowPreTradeDisclaimers(_shell, e);
        }

        /// <summary>
        /// A locale change only makes these controls refresh how they display their current values.
        /// No view-model value is changed here.
        /// </summary>
        private void ViewModelLocaleChanged(object sender, EventArgs e)
        {
            this.panelAmount.ForceDisplayRefresh();
            this.limitPriceControl.ForceDisplayRefresh();
            this.orderDurationSelector.ForceDisplayRefresh();
            this.spinIWould.ForceDisplayRefresh();
            this.spinMinQuantity.ForceDisplayRefresh();
            this.panelDisplayQuantity.ForceDisplayRefresh();
            this.panelDarkBlockPosting.ForceDisplayRefresh();
        }

        /// <summary>
        /// Only the allocation panel's module-launch requests are relayed this way. The information
        /// panel's trading-conditions request goes through SubControlRequestShowTradingConditions
        /// instead.
        /// </summary>
        private void SubscribeToPanelModuleLaunchRequired()
        {
            this.panelAllocation.ModuleLaunchRequired += SubControl_ModuleLaunchRequired;
        }

        private void UnsubscribeToPanelModuleLaunchRequired()
        {
            this.panelAllocation.ModuleLaunchRequired -= SubControl_ModuleLaunchRequired;
        }

        /// <summary>
        /// Re-raises with this view as the sender, so hosts see the tab rather than the inner
        /// panel.
        /// </summary>
        private void SubControl_ModuleLaunchRequired(object sender, ModuleLaunchEventArgs e)
        {
            ModuleLaunchRequired.SafeInvoke(this, e);
        }

        /// <summary>
        /// The one place where user edits are reported. Every input handler calls it, usually
        /// before passing the new value to the view model.
        /// </summary>
        private void OnUserChangedTradeData()
        {
            UserChangedTradeData.SafeInvoke(this, EventArgs.Empty);
        }

        #region explicit interface implementations

        /// <summary>
        /// The interface's SizeChanged is mapped onto Control.SizeChanged. Hosts subscribed through
        /// ITradeTicketTabView therefore get both real resizes and the ones raised by OnSizeChanged
        /// and the Initializing setter.
        /// </summary>
        event EventHandler ITradeTicketTabView.SizeChanged
        {
            add => SizeChanged += value;
            remove => SizeChanged -= value;
        }

        #endregion explicit interface implementations
    }
}
