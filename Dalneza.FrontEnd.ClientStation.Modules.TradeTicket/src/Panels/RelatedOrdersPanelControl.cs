/*
 * A WinForms control that shows and edits the limit order and stop order tied to a primary order,
 * and keeps them in step with a related-orders view-model. After construction, Initialize must
 * run: it creates the model and view-model, fills the controls, binds the price-unit combos, sets
 * up validation and then subscribes to control events. From then on data flows both ways. Control
 * events write user input into the view-model, and the view-model's PropertyChanged notifications
 * refresh controls through the Populate methods. Two flags stop these paths from feeding back into
 * each other, and Dispose unhooks the handlers that Initialize added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    /// <summary>
    /// Layout control for related orders.
    /// </summary>
    public class RelatedOrdersPanelControl : UserControl, IControlVisibility
    {
        /// <summary>
        /// OnPaint uses this to darken the parent's back colour for this control's background.
        /// </summary>
        private const Double DarknessPercent = 9;

        /// <summary>
        /// Created in Initialize from the provider; this control owns it and disposes it in
        /// Dispose.
        /// </summary>
        private IRelatedOrdersModel _model;
        /// <summary>
        /// Null until Initialize runs; IsControlVisible, the event handlers and the Populate
        /// methods use it without a null check, so none of them may run before Initialize.
        /// </summary>
        private IRelatedOrdersViewModel _viewModel;
        /// <summary>
        /// Set while SetRelatedOrderPriceFormats rebinds a units combo, so that the selection
        /// events caused by rebinding are not written back to the view-model as user choices.
        /// </summary>
        private Boolean _ignorePriceFormatChanged;
        /// <summary>
        /// Re-entrancy guard for ViewModelPropertyChanged: any notification raised while one is
        /// being handled is dropped.
        /// </summary>
        private Boolean _ignorePropertyChanged;
        private ToolTip _tooltip;
        private IContainer components;
        private Label stepLabel;
        private Panel panelStopStep;
        private Panel panelLimit;
        private BoldPrefixLabel stopDetails;
        private Panel panelStop;
        private BoldPrefixLabel limitDetails;
        private Panel panelLimitDetails;
        private Panel panelStopDetails;
        private CollapsiblePanel panelRelatedStopLimit;
        private PriceUpDown stepAmount;
        private ValidationProvider validationProviderStop;
        private ValidationProvider validationProviderLimit;
        private Panel panelStopLimit;
        private PriceUpDown stopLimitAmount;
        private Label stopLimitLabel;
        private PriceUpDown stopAmount;
        private ComboBox stopUnits;
        private OrderTypeSelector stopType;
        private CheckBox stopCheckbox;
        private PriceUpDown limitAmount;
        private ComboBox limitUnits;
        private CheckBox limitCheckbox;
        /// <summary>
        /// Filled once in Initialize with the tab-stop children of the limit, stop and
        /// trailing-step panels, so collapsing the outer panel can take them out of the tab order.
        /// </summary>
        private readonly List<Control> _tabStopControls = new List<Control>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RelatedOrdersPanelControl"/> class.
        /// </summary>
        public RelatedOrdersPanelControl()
        {
            // Builds the designer layout only; no view-model exists yet, so no data is shown and
            // no events are wired until Initialize.
            this.InitializeComponent();
            _ignorePriceFormatChanged = false;
        }


        /// <summary>
        /// Initializes the panel control.
        /// </summary>
        /// <param name="provider">A data model provider used for creation of models.</param>
        /// <param name="factory">A view-model factory used for construction of view-models.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <paramref name="provider"/> or <paramref name="factory"/> is <b>null</b>.
        /// </exception>
        public void Initialize(IRelatedOrdersProvider provider, IViewModelFactory factory)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            // Only the direct children of panelLimit, panelStop and panelStopStep that start with
            // TabStop set are gathered; the children of panelStopLimit are not part of the list.
            foreach (var control in panelLimit.Controls)
            {
                if (((Control)control).TabStop)
                {
                    _tabStopControls.Add((Control)control);
                }
            }

            foreach (var control in panelStop.Controls)
            {
                if (((Control)control).TabStop)
                {
                    _tabStopControls.Add((Control)control);
                }
            }

            foreach (var control in panelStopStep.Controls)
            {
                if (((Control)control).TabStop)
                {
                    _tabStopControls.Add((Control)control);
                }
            }

            // The view-model wraps the model just created. It is initialised before
            // PropertyChanged is subscribed, so notifications raised during its own set-up do not
            // reach this control.
            _model = provider.CreateRelatedOrdersModel();

            _viewModel = factory.CreateRelatedOrdersViewModel(_model);
            _viewModel.Initialize();
            _viewModel.PropertyChanged += this.ViewModelPropertyChanged;

            this.panelRelatedStopLimit.CollapsedChanged += this.RelatedStopLimitCollapsedChanged;

            // Controls are filled from the view-model before any control event handler is
            // attached, so these programmatic assignments are not written back to the view-model
            // during set-up.
            this.PopulateLimitOrder();
            this.PopulateStopOrder();

            // Unit combos are bound after population. SetRelatedOrderPriceFormats keeps the
            // combo's current selection if it has one, and otherwise uses the view-model's format.
            this.SetRelatedOrderPriceFormats(
                this.stopUnits,
                _viewModel.SupportedStopPriceValueFormats,
                _viewModel.StopPriceValueFormat);

            this.SetRelatedOrderPriceFormats(
                this.limitUnits,
                _viewModel.SupportedLimitPriceValueFormats,
                _viewModel.LimitPriceValueFormat);

            // Validation must be set up after _viewModel exists, because
            // SetBasicOrderPropertyValidation reads ShouldMapAmountValidation.
            this.SetupUIValidation();

            this.limitCheckbox.CheckedChanged += this.LimitCheckboxCheckedChanged;
            this.stopCheckbox.CheckedChanged += this.StopCheckboxCheckedChanged;

            this.stopType.SelectionChanged += this.StopTypeSelectionChanged;

            this.stepAmount.PriceSelected += this.StepAmountPriceSelected;
            this.stepAmount.PriceChanged += this.StepAmountPriceChanged;

            this.limitAmount.PriceSelected += this.LimitAmountPriceSelected;
            this.limitAmount.PriceChanged += this.LimitAmountPriceChanged;

            this.stopAmount.PriceSelected += this.StopAmountPriceSelected;
            this.stopAmount.PriceChanged += this.StopAmountPriceChanged;

            this.stopLimitAmount.PriceSelected += this.StopLimitAmountPriceSelected;
            this.stopLimitAmount.PriceChanged += this.StopLimitAmountPriceChanged;

            // Both units combos use SelectedValueChanged, despite the handler names. Rebinding in
            // SetRelatedOrderPriceFormats raises this event, which is why those handlers check
            // _ignorePriceFormatChanged.
            this.stopUnits.SelectedValueChanged += this.StopUnitsSelectedIndexChanged;
            this.limitUnits.SelectedValueChanged += this.LimitUnitsSelectedIndexChanged;

            // Applies the initial visibility and collapsed state once everything is wired.
            this.UpdateVisualState();
        }

        /// <summary>
        /// Gets or sets a tool tip provider.
        /// </summary>
        public ToolTip ToolTipProvider
        {
            get
            {
                return _tooltip;
            }
            set
            {
                // The provider is also passed to stopType, which exists from construction, so this
                // can be set before or after Initialize.
                _tooltip = value;
                this.stopType.ToolTipProvider = _tooltip;
            }
        }

        /// <summary>
        /// Gets the prefered size of the control.
        /// </summary>
        /// <param name="proposedSize">Proposed size by the layout engine (ignored).</param>
        /// <returns>The prefered size of the control.</returns>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // Width comes from the base layout. Height is the collapsible panel's minimum height
            // plus, when expanded, each row the view-model currently shows. For example, take a
            // minimum of 25, limit and stop rows of 28 each, and no optional rows: expanded gives
            // 81, collapsed gives 25.
            var preferredSize = base.GetPreferredSize(proposedSize);

            int height = this.panelRelatedStopLimit.MinimumHeight;

            if (!this.panelRelatedStopLimit.Collapsed)
            {
                height += this.panelLimit.Height;

                // The null checks let the layout engine query the size before Initialize; until
                // then only the limit and stop rows are counted.
                if (_viewModel != null && _viewModel.LimitDetailsPanelVisible)
                {
                    height += this.panelLimitDetails.Height;
                }

                height += this.panelStop.Height;

                if (_viewModel != null && _viewModel.TrailingStepPanelVisible)
                {
                    height += this.panelStopStep.Height;
                }

                if (_viewModel != null && _viewModel.StopDetailsPanelVisible)
                {
                    height += this.panelStopDetails.Height;
                }

                if (_viewModel != null && _viewModel.StopLimitPanelVisible)
                {
                    height += this.panelStopLimit.Height;
                }
            }

            return new Size(preferredSize.Width, height);
        }

        /// <summary>
        /// Gets a value indicating whether this control is visible.
        /// </summary>
        public Boolean IsControlVisible
        {
            get
            {
                // Valid only after Initialize; before that _viewModel is null and this throws
                // NullReferenceException.
                return _viewModel.IsVisible;
            }
        }

        /// <summary>
        /// Runs from Initialize and again on a ShouldMapAmountValidation notification. Any
        /// exception is caught and discarded, so a failure leaves only the mappings added before it
        /// and is not reported to the caller.
        /// </summary>
        private void SetupUIValidation()
        {
            try
            {
                this.UpdateUIValidation();

                UIHelper.InitializeValidationProvider(this.validationProviderLimit);
                UIHelper.InitializeValidationProvider(this.validationProviderStop);

                // The two extra stop mappings must come after SetBasicOrderPropertyValidation,
                // because that method clears the provider's mappings first and would remove them.
                this.SetBasicOrderPropertyValidation(this.validationProviderStop, this.stopAmount);
                this.validationProviderStop.AddMapping("TrailingStopPriceChangeThreshold", this.stepAmount, ErrorIconAlignment.MiddleRight, 2);
                this.validationProviderStop.AddMapping("PriceLevel2", this.stopLimitAmount, ErrorIconAlignment.MiddleRight, 2);
                this.SetBasicOrderPropertyValidation(this.validationProviderLimit, this.limitAmount);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends the order-level validation property names to one control, so errors on any of them
        /// show an icon beside that price field. A null provider or control is ignored.
        /// </summary>
        private void SetBasicOrderPropertyValidation(ValidationProvider validationProvider, Control validationControl)
        {
            if (validationProvider == null || validationControl == null)
            {
                return;
            }

            // Clearing first makes repeated calls replace the mappings instead of adding
            // duplicates.
            validationProvider.ClearMapping();

            validationProvider.AddMapping("OrderType", validationControl, ErrorIconAlignment.MiddleRight, 2);
            validationProvider.AddMapping("OrderPrice", validationControl, ErrorIconAlignment.MiddleRight, 2);
            validationProvider.AddMapping("OrderDuration", validationControl, ErrorIconAlignment.MiddleRight, 2);
            validationProvider.AddMapping("OpenClose", validationControl, ErrorIconAlignment.MiddleRight, 2);
            validationProvider.AddMapping("OrderRelation", validationControl, ErrorIconAlignment.MiddleRight, 2);
            validationProvider.AddMapping("BuySell", validationControl, ErrorIconAlignment.MiddleRight, 2);

            // Amount errors are mapped only while the view-model asks for it; a change to that
            // flag reruns SetupUIValidation.
            if (_viewModel.ShouldMapAmountValidation)
            {
                validationProvider.AddMapping("Amount", validationControl, ErrorIconAlignment.MiddleRight, 2);
            }
        }

        /// <summary>
        /// Detaches the current validators before attaching the view-model's current ones; also
        /// runs when the view-model reports a new ValidationProvider.
        /// </summary>
        private void UpdateUIValidation()
        {
            this.DisableUIValidation();

            this.validationProviderLimit.Validator = _viewModel.LimitValidator;
            this.validationProviderStop.Validator = _viewModel.StopValidator;
        }

        private void DisableUIValidation()
        {
            // An aggregated validator is emptied of its child validators before being detached.
            // Each provider is then left with no validator.
            if (this.validationProviderLimit.Validator as ValidationAggregator != null)
            {
                ((ValidationAggregator)this.validationProviderLimit.Validator).RemoveAllValidators();
            }

            this.validationProviderLimit.Validator = null;

            if (this.validationProviderStop.Validator as ValidationAggregator != null)
            {
                ((ValidationAggregator)this.validationProviderStop.Validator).RemoveAllValidators();
            }

            this.validationProviderStop.Validator = null;
        }

        private void UpdateVisualState()
        {
            // Visibility and collapsed state are copied from the view-model. SizeChanged is then
            // raised without a real resize, because both affect what GetPreferredSize returns.
            this.Visible = _viewModel.IsVisible;
            this.panelRelatedStopLimit.Collapsed = _viewModel.IsCollapsed;
            this.OnSizeChanged(EventArgs.Empty);
        }


        /// <summary>
        /// Maps each supported format, sorted by enum value before insertion, to its display text
        /// for the current instrument. ToDictionary throws if the same format appears twice.
        /// </summary>
        private Dictionary<PriceValueFormat, String> CreatePriceFormatToStringDictionary(IEnumerable<PriceValueFormat> priceFormats)
        {
            return priceFormats.OrderBy(format => format).ToDictionary(
                format => format,
                format => StringHelper.GetString(format, _viewModel.Instrument));

        }

        /// <summary>
        /// Rebinds a units combo to a new set of formats. It keeps the current choice (or
        /// defaultValue when nothing is selected) if that format is still supported; otherwise it
        /// selects the first entry, the lowest enum value. An empty set leaves the combo's old
        /// items and selection unchanged.
        /// </summary>
        private void SetRelatedOrderPriceFormats(ComboBox comboBox, IEnumerable<PriceValueFormat> formats, PriceValueFormat defaultValue)
        {
            Dictionary<PriceValueFormat, String> priceFormats = this.CreatePriceFormatToStringDictionary(formats);

            // Every SelectedValue, SelectedIndex and DataSource change below can raise
            // SelectedValueChanged; the flag makes the units handlers ignore them. The finally
            // block clears it even if binding throws.
            _ignorePriceFormatChanged = true;

            try
            {
                // When the combo is bound, SelectedValue is the boxed Key of the selected
                // KeyValuePair, because ValueMember is "Key".
                PriceValueFormat comboBoxValue = (PriceValueFormat)(comboBox.SelectedValue ?? defaultValue);
                BindingSource source = comboBox.DataSource as BindingSource;

                if (priceFormats != null && priceFormats.Count > 0)
                {
                    // An existing BindingSource is reused, so DisplayMember, ValueMember and
                    // DataSource are set on the combo only the first time.
                    if (source != null)
                    {
                        source.DataSource = priceFormats;
                    }
                    else
                    {
                        source = new BindingSource { DataSource = priceFormats };
                        comboBox.DisplayMember = "Value";
                        comboBox.ValueMember = "Key";
                        comboBox.DataSource = source;
                    }

                    if (priceFormats.ContainsKey(comboBoxValue))
                    {
                        comboBox.SelectedValue = comboBoxValue;
                    }
                    else
                    {
                        comboBox.SelectedIndex = 0;
                    }
                }
            }
            finally
            {
                _ignorePriceFormatChanged = false;
            }
        }

        /// <summary>
        /// Turns view-model change notifications into control refreshes. Refreshing sets control
        /// values, and any resulting event that writes to the view-model may raise further
        /// notifications; the guard drops those, so they do not trigger another refresh. Property
        /// names not listed are ignored.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_ignorePropertyChanged)
            {
                return;
            }

            try
            {
                _ignorePropertyChanged = true;

                switch (e.PropertyName)
                {
                    case "IsCollapsed":
                        this.panelRelatedStopLimit.Collapsed = _viewModel.IsCollapsed;

                        break;
                    case "IsVisible":
                        this.Visible = _viewModel.IsVisible;
                        this.OnSizeChanged(EventArgs.Empty);
                        break;

                    case "SupportedStopOrderTypes":
                        this.PopulateSupportedStopOrderTypes();
                        break;

                    // A new stop type or stop price can change the trailing step's base price, so
                    // that is updated before the stop row is rebuilt.
                    case "StopOrderType":
                        this.UpdateTrailingStopControls();
                        this.PopulateStopOrder();
                        break;

                    case "TrailingStep":
                        this.PopulateTrailingStep();
                        break;

                    case "StopLimit":
                        this.PopulateStopLimit();
                        break;

                    case "StopPriceValue":
                        this.UpdateTrailingStopControls();
                        this.PopulateStopOrder();
                        break;

                    case "LimitPriceValueFormat":
                    case "LimitPriceValue":
                    case "LimitActive":
                    case "LimitIncrement":
                    case "CanModifyLimitOrder":
                        this.PopulateLimitOrder();
                        break;

                    case "StopActive":
                    case "StopPriceValueFormat":
                    case "StopIncrement":
                    case "CanModifyStopOrder":
                        this.PopulateStopOrder();
                        break;

                    // Both related orders depend on the primary order's price and type, so both
                    // rows are refreshed.
                    case "PrimaryPrice":
                    case "PrimaryOrderType":
                        this.PopulateLimitOrder();
                        this.PopulateStopOrder();
                        break;

                    case "ValidationProvider":
                        this.UpdateUIValidation();

                        break;
                    case "LimitOrderSummaryPrefix":
                    case "LimitOrderSummarySuffix":
                        this.PopulateLimitSummary();
                        break;
                    case "StopOrderSummaryPrefix":
                    case "StopOrderSummarySuffix":
                        this.PopulateStopSummary();
                        break;
                    case "SupportedStopPriceValueFormats":
                        this.SetRelatedOrderPriceFormats(
                            this.stopUnits,
                            _viewModel.SupportedStopPriceValueFormats,
                            _viewModel.StopPriceValueFormat);
                        break;
                    case "SupportedLimitPriceValueFormats":
                        this.SetRelatedOrderPriceFormats(
                            this.limitUnits,
                            _viewModel.SupportedLimitPriceValueFormats,
                            _viewModel.LimitPriceValueFormat);
                        break;
                    // A locale change reformats the four price fields and the two summaries, which
                    // hold locale-dependent text.
                    case "Locale":
                        this.RefreshDisplay();
                        break;
                    case "ShouldMapAmountValidation":
                        this.SetupUIValidation();
                        break;
                }
            }
            finally
            {
                _ignorePropertyChanged = false;
            }
        }

        /// <summary>
        /// Redraws the price fields in place and reloads the summary text without changing any
        /// price values.
        /// </summary>
        private void RefreshDisplay()
        {
            this.limitAmount.ForceDisplayRefresh();
            this.stopAmount.ForceDisplayRefresh();
            this.stopLimitAmount.ForceDisplayRefresh();
            this.stepAmount.ForceDisplayRefresh();

            this.PopulateLimitSummary();
            this.PopulateStopSummary();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.Parent != null)
            {
                // The background is recomputed from the parent on each paint, so it follows
                // changes to the parent's colour; with no parent the current colour is kept.
                this.BackColor = UIHelper.IncreaseDarknessByPercent(this.Parent.BackColor, DarknessPercent);
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// Saves the user's collapse state in the view-model and takes the gathered fields out of
        /// the tab order while collapsed.
        /// </summary>
        private void RelatedStopLimitCollapsedChanged(object sender, System.EventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.IsCollapsed = this.panelRelatedStopLimit.Collapsed;
            }

            foreach (var control in _tabStopControls)
            {
                control.TabStop = !this.panelRelatedStopLimit.Collapsed;
            }
        }

        private void LimitCheckboxCheckedChanged(object sender, System.EventArgs e)
        {
            _viewModel.LimitOrderActive = this.limitCheckbox.Checked;
        }

        private void StopCheckboxCheckedChanged(object sender, System.EventArgs e)
        {
            _viewModel.StopOrderActive = this.stopCheckbox.Checked;
        }

        private void StopTypeSelectionChanged(object sender, EventArgs e)
        {
            _viewModel.StopOrderType = stopType.OrderType;
        }

        /// <summary>
        /// The trailing step is written on both selection and typing, with no NaN filter, unlike
        /// the limit and stop prices.
        /// </summary>
        private void StepAmountPriceSelected(object sender, System.EventArgs e)
        {
            _viewModel.TrailingStep = this.stepAmount.Price;
        }

        private void StepAmountPriceChanged(object sender, System.EventArgs e)
        {
            _viewModel.TrailingStep = this.stepAmount.Price;
        }

        private void LimitAmountPriceSelected(object sender, System.EventArgs e)
        {
            // The second argument is true for a selection and false for a typed change.
            _viewModel.SetLimitPriceValue(limitAmount.Price, true);
        }

        private void LimitAmountPriceChanged(object sender, System.EventArgs e)
        {
            // Typed values that are NaN or the auto-suggest marker are not sent to the view-model;
            // a selection (above) sends whatever price the control holds.
            if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(this.limitAmount.Price))
            {
                _viewModel.SetLimitPriceValue(limitAmount.Price, false);
            }
        }

        private void StopAmountPriceSelected(object sender, System.EventArgs e)
        {
            _viewModel.SetStopPriceValue(stopAmount.Price, true);
        }

        private void StopAmountPriceChanged(object sender, System.EventArgs e)
        {
            if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(this.stopAmount.Price))
            {
                _viewModel.SetStopPriceValue(stopAmount.Price, false);
            }
        }

        private void StopLimitAmountPriceSelected(object sender, System.EventArgs e)
        {
            _viewModel.StopLimit = this.stopLimitAmount.Price;
        }

        private void StopLimitAmountPriceChanged(object sender, System.EventArgs e)
        {
            _viewModel.StopLimit = this.stopLimitAmount.Price;
        }

        /// <summary>
        /// Ignored during rebinding. A bound item is a KeyValuePair from the format dictionary; any
        /// other item type gives null from the nullable cast, and nothing is written.
        /// </summary>
        private void StopUnitsSelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_ignorePriceFormatChanged)
            {
                return;
            }

            var pair = this.stopUnits.SelectedItem as KeyValuePair<PriceValueFormat, String>?;

            if (pair != null)
            {
                _viewModel.StopPriceValueFormat = pair.Value.Key;
            }
        }

        private void LimitUnitsSelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_ignorePriceFormatChanged)
            {
                return;
            }

            var pair = this.limitUnits.SelectedItem as KeyValuePair<PriceValueFormat, String>?;

            if (pair != null)
            {
                _viewModel.LimitPriceValueFormat = pair.Value.Key;
            }
        }

        private void UpdateTrailingStopControls()
        {
            // The base price is set before the step value is reloaded.
            this.stepAmount.BasePrice = _viewModel.TrailingStepBasePrice;
            this.PopulateTrailingStep();
        }

        /// <summary>
        /// Refreshes the whole limit row. Setting Checked raises CheckedChanged only if the value
        /// differs; once handlers are wired, that writes the same value back to the view-model.
        /// </summary>
        private void PopulateLimitOrder()
        {
            this.PopulateLimitPrice();
            this.PopulateLimitSummary();

            Boolean canModifyLimitOrder = _viewModel.CanModifyLimitOrder;

            this.limitCheckbox.Enabled = canModifyLimitOrder;

            Boolean limitOrderActive = _viewModel.LimitOrderActive;

            this.limitCheckbox.Checked = limitOrderActive;
            // Units can be changed only while the limit order is both active and modifiable; with
            // bool operands, & gives the same result as &&.
            this.limitUnits.Enabled = limitOrderActive & canModifyLimitOrder;
            this.panelLimitDetails.Visible = _viewModel.LimitDetailsPanelVisible;
            // The panel's collapsibility depends on both orders, so it is recomputed after either
            // row changes.
            this.SetCollapsibility();
        }

        private void PopulateLimitPrice()
        {
            // The combo is set to the view-model's format before the price field is configured for
            // that format.
            this.limitUnits.SelectedValue = _viewModel.LimitPriceValueFormat;

            this.PopulatePriceUpDown(
                this.limitAmount,
                _viewModel.LimitPriceValue,
                _viewModel.LimitPriceValueMaximum,
                _viewModel.LimitDecimals,
                _viewModel.LimitDisplayDecimals,
                _viewModel.LimitPriceFormatFlags,
                _viewModel.LimitPriceValueFormat,
                _viewModel.LimitTickSizeScheme,
                _viewModel.LimitPriceIncrement);

            this.limitAmount.Enabled = _viewModel.LimitOrderActive && _viewModel.CanModifyLimitOrder;
        }

        private void PopulateLimitSummary()
        {
            this.limitDetails.Prefix = _viewModel.LimitOrderSummaryPrefix;
            this.limitDetails.Suffix = _viewModel.LimitOrderSummarySuffix;
        }

        private void PopulateStopOrder()
        {
            // Order matters: the stop price and order types come before the dependent
            // trailing-step and stop-limit rows. The summary, checkbox and enabled states follow.
            this.PopulateStopPrice();
            this.PopulateSupportedStopOrderTypes();
            this.PopulateTrailingStep();
            this.PopulateStopLimit();
            this.PopulateStopSummary();

            Boolean canModifyStopOrder = _viewModel.CanModifyStopOrder;

            this.stopCheckbox.Enabled = canModifyStopOrder;

            Boolean stopOrderActive = _viewModel.StopOrderActive;

            this.stopCheckbox.Checked = stopOrderActive;
            this.stopUnits.Enabled = stopOrderActive & canModifyStopOrder;
            this.panelStopDetails.Visible = _viewModel.StopDetailsPanelVisible;
            this.SetCollapsibility();
        }

        private void PopulateTrailingStep()
        {
            // A NaN step leaves the field's current price in place. Panel visibility and enabled
            // state are still applied.
            if (!Double.IsNaN(_viewModel.TrailingStep))
            {
                UIHelper.SetupPriceUpDownData(this.stepAmount, _viewModel.Instrument, false);
                stepAmount.Price = _viewModel.TrailingStep;
            }

            Boolean visible = _viewModel.TrailingStepPanelVisible;

            this.panelStopStep.Visible = visible;
            this.stepAmount.Enabled = visible;
        }

        private void PopulateStopLimit()
        {
            // NaN or auto-suggest values leave the field as it is; only a real price reloads the
            // instrument data and the value.
            if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(_viewModel.StopLimit))
            {
                UIHelper.SetupPriceUpDownData(this.stopLimitAmount, _viewModel.Instrument, false);
                this.stopLimitAmount.Price = _viewModel.StopLimit;
            }

            Boolean visible = _viewModel.StopLimitPanelVisible;

            this.panelStopLimit.Visible = visible;
            this.stopLimitAmount.Enabled = visible;
        }

        private void PopulateSupportedStopOrderTypes()
        {
            // BeginUpdate and EndUpdate wrap the four assignments. The view-model's instrument
            // must be an Instrument instance here, or the cast throws; with no instrument, the
            // default instrument type is used.
            this.stopType.BeginUpdate();

            this.stopType.InstrumentType = _viewModel.Instrument != null
                                               ? ((Instrument)_viewModel.Instrument).Type
                                               : default(InstrumentTypes);

            this.stopType.Enabled = _viewModel.StopOrderActive && _viewModel.CanModifyStopOrder;
            this.stopType.SupportedOrderTypes = _viewModel.SupportedStopOrderTypes;
            this.stopType.OrderType = _viewModel.StopOrderType;

            this.stopType.EndUpdate();
        }

        private void PopulateStopPrice()
        {
            // The combo shows PreferredStopPriceValueFormat, while the price field below is
            // configured from StopPriceValueFormat.
            this.stopUnits.SelectedValue = _viewModel.PreferredStopPriceValueFormat;

            this.PopulatePriceUpDown(
                this.stopAmount,
                _viewModel.StopPriceValue,
                _viewModel.StopPriceValueMaximum,
                _viewModel.StopDecimals,
                _viewModel.StopDisplayDecimals,
                _viewModel.StopPriceFormatFlags,
                _viewModel.StopPriceValueFormat,
                _viewModel.StopTickSizeScheme,
                _viewModel.StopPriceIncrement);

            this.stopAmount.Enabled = _viewModel.StopOrderActive && _viewModel.CanModifyStopOrder;
        }

        private void PopulateStopSummary()
        {
            this.stopDetails.Prefix = _viewModel.StopOrderSummaryPrefix;
            this.stopDetails.Suffix = _viewModel.StopOrderSummarySuffix;
        }

        private void SetCollapsibility()
        {
            // The panel can be collapsed or expanded only while neither order is active. For
            // example, an active limit with an inactive stop gives false.
            this.panelRelatedStopLimit.Interactive = !_viewModel.LimitOrderActive && !_viewModel.StopOrderActive;
        }

        /// <summary>
        /// Applies one price field's settings. Without an instrument, the tick scheme, increment
        /// and deci-pip setting keep their previous values.
        /// </summary>
        private void PopulatePriceUpDown(
            PriceUpDown priceUpDown,
            Double priceValue,
            Double maximum,
            Int32 decimals,
            Int32 displayDecimals,
            PriceFormatFlags formatFlags,
            PriceValueFormat priceFormat,
            ITickSizeScheme tickSize,
            Double increment)
        {
            InstrumentData instrument = _viewModel.Instrument;

            if (instrument != null)
            {
                priceUpDown.TickSizeScheme = tickSize;
                priceUpDown.Increment = increment;
                priceUpDown.AllowDeciPips = instrument.AllowDecimalPips;
            }

            // The price is assigned while no finite maximum applies; the view-model's real maximum
            // is set afterwards.
            priceUpDown.Maximum = Double.MaxValue;
            priceUpDown.Price = priceValue;
            priceUpDown.Maximum = maximum;
            // Rounding is turned on only for percentage formats.
            priceUpDown.UseRounding = priceFormat == PriceValueFormat.Percentage;
            priceUpDown.Decimals = decimals;
            priceUpDown.DisplayDecimals = displayDecimals;
            priceUpDown.FormatFlags = formatFlags;
        }

        /// <summary>
        /// With disposing true, this detaches the validators, disposes the model and view-model,
        /// removes the handlers added in Initialize, and disposes the components container that
        /// holds the two validation providers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisableUIValidation();

                if (_model != null)
                {
                    _model.Dispose();
                    _model = null;
                }

                if (_viewModel != null)
                {
                    // Unsubscribing before Dispose keeps notifications raised during the
                    // view-model's disposal out of this control.
                    _viewModel.PropertyChanged -= this.ViewModelPropertyChanged;
                    _viewModel.Dispose();
                    _viewModel = null;
                }

                this.panelRelatedStopLimit.CollapsedChanged -= this.RelatedStopLimitCollapsedChanged;

                this.limitCheckbox.CheckedChanged -= this.LimitCheckboxCheckedChanged;
                this.stopCheckbox.CheckedChanged -= this.StopCheckboxCheckedChanged;

                this.stopType.SelectionChanged -= this.StopTypeSelectionChanged;

                this.stepAmount.PriceSelected -= this.StepAmountPriceSelected;
                this.stepAmount.PriceChanged -= this.StepAmountPriceChanged;

                this.limitAmount.PriceSelected -= this.LimitAmountPriceSelected;
                this.limitAmount.PriceChanged -= this.LimitAmountPriceChanged;

                this.stopAmount.PriceSelected -= this.StopAmountPriceSelected;
                this.stopAmount.PriceChanged -= this.StopAmountPriceChanged;

                this.stopLimitAmount.PriceSelected -= this.StopLimitAmountPriceSelected;
                this.stopLimitAmount.PriceChanged -= this.StopLimitAmountPriceChanged;

                this.stopUnits.SelectedValueChanged -= this.StopUnitsSelectedIndexChanged;
                this.limitUnits.SelectedValueChanged -= this.LimitUnitsSelectedIndexChanged;

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout: the limit, limit-details, stop, stop-details, trailing-step
        /// and stop-limit panels go inside the collapsible panel, with sizes and text loaded from
        /// resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RelatedOrdersPanelControl));
            this.stepLabel = new Label();
            this.panelStopStep = new Panel();
            this.stepAmount = new PriceUpDown();
            this.panelLimit = new Panel();
            this.limitAmount = new PriceUpDown();
            this.limitUnits = new ComboBox();
            this.limitCheckbox = new CheckBox();
            this.panelStop = new Panel();
            this.stopAmount = new PriceUpDown();
            this.stopUnits = new ComboBox();
            this.stopType = new OrderTypeSelector();
            this.stopCheckbox = new CheckBox();
            this.panelLimitDetails = new Panel();
            this.limitDetails = new BoldPrefixLabel();
            this.panelStopDetails = new Panel();
            this.stopDetails = new BoldPrefixLabel();
            this.panelRelatedStopLimit = new CollapsiblePanel();
            this.panelStopLimit = new Panel();
            this.stopLimitAmount = new PriceUpDown();
            this.stopLimitLabel = new Label();
            this.validationProviderStop = new ValidationProvider(this.components);
            this.validationProviderLimit = new ValidationProvider(this.components);
            this.panelStopStep.SuspendLayout();
            this.panelLimit.SuspendLayout();
            this.panelStop.SuspendLayout();
            this.panelLimitDetails.SuspendLayout();
            this.panelStopDetails.SuspendLayout();
            this.panelRelatedStopLimit.SuspendLayout();
            this.panelStopLimit.SuspendLayout();
            ((ISupportInitialize)this.validationProviderStop).BeginInit();
            ((ISupportInitialize)this.validationProviderLimit).BeginInit();
            this.SuspendLayout();
            // 
            // stepLabel
            // 
            resources.ApplyResources(this.stepLabel, "stepLabel");
            this.stepLabel.Name = "stepLabel";
            // 
            // panelStopStep
            // 
            this.panelStopStep.Controls.Add(this.stepAmount);
            this.panelStopStep.Controls.Add(this.stepLabel);
            resources.ApplyResources(this.panelStopStep, "panelStopStep");
            this.panelStopStep.Name = "panelStopStep";
            // 
            // stepAmount
            // 
            resources.ApplyResources(this.stepAmount, "stepAmount");
            this.stepAmount.Mode = PriceUpDownMode.Distance;
            this.stepAmount.Name = "stepAmount";
            this.stepAmount.UseRounding = false;
            // 
            // panelLimit
            // 
            this.panelLimit.Controls.Add(this.limitAmount);
            this.panelLimit.Controls.Add(this.limitUnits);
            this.panelLimit.Controls.Add(this.limitCheckbox);
            resources.ApplyResources(this.panelLimit, "panelLimit");
            this.panelLimit.Name = "panelLimit";
            // 
            // limitAmount
            // 
            resources.ApplyResources(this.limitAmount, "limitAmount");
            this.limitAmount.Name = "limitAmount";
            this.limitAmount.UseRounding = false;
            // 
            // limitUnits
            // 
            this.limitUnits.DropDownStyle = ComboBoxStyle.DropDownList;
            this.limitUnits.FormattingEnabled = true;
            resources.ApplyResources(this.limitUnits, "limitUnits");
            this.limitUnits.Name = "limitUnits";
            // 
            // limitCheckbox
            // 
            resources.ApplyResources(this.limitCheckbox, "limitCheckbox");
            this.limitCheckbox.Name = "limitCheckbox";
            this.limitCheckbox.UseVisualStyleBackColor = true;
            // 
            // panelStop
            // 
            this.panelStop.Controls.Add(this.stopAmount);
            this.panelStop.Controls.Add(this.stopUnits);
            this.panelStop.Controls.Add(this.stopType);
            this.panelStop.Controls.Add(this.stopCheckbox);
            resources.ApplyResources(this.panelStop, "panelStop");
            this.panelStop.Name = "panelStop";
            // 
            // stopAmount
            // 
            resources.ApplyResources(this.stopAmount, "stopAmount");
            this.stopAmount.Name = "stopAmount";
            this.stopAmount.UseRounding = false;
            // 
            // stopUnits
            // 
            this.stopUnits.DropDownStyle = ComboBoxStyle.DropDownList;
            this.stopUnits.FormattingEnabled = true;
            resources.ApplyResources(this.stopUnits, "stopUnits");
            this.stopUnits.Name = "stopUnits";
            // 
            // stopType
            // 
            this.stopType.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.stopType, "stopType");
            this.stopType.Name = "stopType";
            // 
            // stopCheckbox
            // 
            resources.ApplyResources(this.stopCheckbox, "stopCheckbox");
            this.stopCheckbox.Name = "stopCheckbox";
            this.stopCheckbox.UseVisualStyleBackColor = true;
            // 
            // panelLimitDetails
            // 
            resources.ApplyResources(this.panelLimitDetails, "panelLimitDetails");
            this.panelLimitDetails.Controls.Add(this.limitDetails);
            this.panelLimitDetails.Name = "panelLimitDetails";
            // 
            // limitDetails
            // 
            this.limitDetails.ForeColor = SystemColors.ControlDarkDark;
            resources.ApplyResources(this.limitDetails, "limitDetails");
            this.limitDetails.Name = "limitDetails";
            this.limitDetails.Prefix = "";
            this.limitDetails.Suffix = "";
            // 
            // panelStopDetails
            // 
            resources.ApplyResources(this.panelStopDetails, "panelStopDetails");
            this.panelStopDetails.Controls.Add(this.stopDetails);
            this.panelStopDetails.Name = "panelStopDetails";
            // 
            // stopDetails
            // 
            this.stopDetails.ForeColor = SystemColors.ControlDarkDark;
            resources.ApplyResources(this.stopDetails, "stopDetails");
            this.stopDetails.Name = "stopDetails";
            this.stopDetails.Prefix = "";
            this.stopDetails.Suffix = "";
            this.stopDetails.TabStop = false;
            // 
            // panelRelatedStopLimit
            // 
            resources.ApplyResources(this.panelRelatedStopLimit, "panelRelatedStopLimit");
            this.panelRelatedStopLimit.Controls.Add(this.panelStopLimit);
            this.panelRelatedStopLimit.Controls.Add(this.panelStopStep);
            this.panelRelatedStopLimit.Controls.Add(this.panelStopDetails);
            this.panelRelatedStopLimit.Controls.Add(this.panelStop);
            this.panelRelatedStopLimit.Controls.Add(this.panelLimitDetails);
            this.panelRelatedStopLimit.Controls.Add(this.panelLimit);
            this.panelRelatedStopLimit.HeaderStyle = PanelHeaderStyle.Light;
            this.panelRelatedStopLimit.MinimumWidth = 400;
            this.panelRelatedStopLimit.Name = "panelRelatedStopLimit";
            this.panelRelatedStopLimit.TabStop = true;
            // 
            // panelStopLimit
            // 
            this.panelStopLimit.Controls.Add(this.stopLimitAmount);
            this.panelStopLimit.Controls.Add(this.stopLimitLabel);
            resources.ApplyResources(this.panelStopLimit, "panelStopLimit");
            this.panelStopLimit.Name = "panelStopLimit";
            // 
            // stopLimitAmount
            // 
            resources.ApplyResources(this.stopLimitAmount, "stopLimitAmount");
            this.stopLimitAmount.Name = "stopLimitAmount";
            this.stopLimitAmount.UseRounding = false;
            // 
            // stopLimitLabel
            // 
            resources.ApplyResources(this.stopLimitLabel, "stopLimitLabel");
            this.stopLimitLabel.Name = "stopLimitLabel";
            // 
            // validationProviderStop
            // 
            this.validationProviderStop.ContainerControl = this;
            // 
            // validationProviderLimit
            // 
            this.validationProviderLimit.ContainerControl = this;
            // 
            // RelatedOrdersPanelControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelRelatedStopLimit);
            this.Name = "RelatedOrdersPanelControl";
            this.panelStopStep.ResumeLayout(false);
            this.panelStopStep.PerformLayout();
            this.panelLimit.ResumeLayout(false);
            this.panelLimit.PerformLayout();
            this.panelStop.ResumeLayout(false);
            this.panelStop.PerformLayout();
            this.panelLimitDetails.ResumeLayout(false);
            this.panelStopDetails.ResumeLayout(false);
            this.panelRelatedStopLimit.ResumeLayout(false);
            this.panelRelatedStopLimit.PerformLayout();
            this.panelStopLimit.ResumeLayout(false);
            this.panelStopLimit.PerformLayout();
            ((ISupportInitialize)this.validationProviderStop).EndInit();
            ((ISupportInitialize)this.validationProviderLimit).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
