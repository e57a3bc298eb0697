/*
 * Shows one collapsible section of a trade ticket and keeps its controls in step with a view model
 * that a factory builds from the model given to Initialize. Construction only builds the controls,
 * so Initialize must run before any handler fires. Initialize wires control events, then sets
 * visibility, validation mappings, the collapsed state and all values, in that order. From then
 * on, user edits are written into the view model and raise UserChangedTradeData. View model
 * PropertyChanged notifications push values back into the controls. SetEnabledParameters works out
 * each section's checked and enabled state from the view model.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Components;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication.Clients.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    public class DarkBlockPostingPanelControl : UserControl, IControlVisibility
    {
        IViewModelFactory _viewModelFactory;

        /// <summary>
        /// Null until Initialize and again after Dispose. IsControlVisible, GetPreferredSize,
        /// SetEnabledParameters and LabelCheckedChanged check for null; the other members use it
        /// directly.
        /// </summary>
        IDarkBlockPostingViewModel _viewModel;

        System.ComponentModel.IContainer components;
        Panel panelPosting;
        Panel panelCross;
        PriceUpDown darkBlockLimitAmount;
        RadioButton radioBtnOkToCross;
        RadioButton radioBtnNoCross;
        CollapsiblePanel panelContent;
        CheckBox chkDarkBlockPosting;
        Panel panelLimitPrice;
        CheckLabel labelDarkBlockLimit;
        CheckLabel labelDarkAccessCross;
        Panel panelNighthawkAllocationRate;
        NumericSpinControl nighthawkAllocationRate;
        CheckLabel labelNighthawkAllocationRate;

        /// <summary>
        /// Raised by the edit handlers after they update the view model. Populate methods that
        /// change a control's value also trigger those handlers, because the handlers are attached
        /// before PopulateAll runs.
        /// </summary>
        public event EventHandler UserChangedTradeData;

        public DarkBlockPostingPanelControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// model and viewModelFactory must be non-null; validationProvider may be null, in which
        /// case no validation icons are mapped.
        /// </summary>
        public void Initialize(IDarkBlockPostingModel model, IViewModelFactory viewModelFactory, ValidationProvider validationProvider)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            if (viewModelFactory == null)
                throw new ArgumentNullException(nameof(viewModelFactory));

            _viewModelFactory = viewModelFactory;

            _viewModel = _viewModelFactory.CreateDarkBlockPostingViewModel(model);
            _viewModel.PropertyChanged += ViewModelPropertyChanged;

            panelContent.CollapsedChanged += PanelCollapsedChanged;

            // Dark Access Cross
            radioBtnOkToCross.CheckedChanged += CrossCheckedChanged;
            radioBtnNoCross.CheckedChanged += CrossCheckedChanged;

            // Dark Posting
            chkDarkBlockPosting.CheckedChanged += PostingCheckedChanged;

            // Dark Block Limit
            darkBlockLimitAmount.PriceSelected += LimitPriceChanged;
            darkBlockLimitAmount.PriceChanged += LimitPriceChanged;

            // Nighthawk Allocation Rate
            nighthawkAllocationRate.ValueChanged += AllocationRatePriceChanged;

            labelDarkBlockLimit.CheckedChanged += LabelCheckedChanged;
            labelDarkAccessCross.CheckedChanged += LabelCheckedChanged;
            labelNighthawkAllocationRate.CheckedChanged += LabelCheckedChanged;

            // Uses the null-checked property, which is now backed by the freshly created view
            // model.
            Visible = IsControlVisible;

            // Raises SizeChanged without a real resize, so subscribers can re-read
            // GetPreferredSize now that the view model's support flags are available.
            OnSizeChanged(EventArgs.Empty);

            // Visibility is set after validation mapping and before population, so
            // SetEnabledParameters inside it sees the final panel visibility.
            SetupUiValidation(validationProvider);
            SetPanelVisibility();

            // Set after CollapsedChanged is hooked, so PanelCollapsedChanged may write the same
            // value straight back to the view model.
            panelContent.Collapsed = _viewModel.IsCollapsed;
            PopulateAll();
        }

        /// <summary>
        /// Forwards the refresh to the two numeric inputs; the other controls have nothing to
        /// redraw.
        /// </summary>
        public void ForceDisplayRefresh()
        {
            darkBlockLimitAmount.ForceDisplayRefresh();
            nighthawkAllocationRate.ForceDisplayRefresh();
        }

        public ToolTip ToolTipProvider { get; set; }

        public bool IsControlVisible
        {
            get
            {
                return _viewModel != null && _viewModel.IsVisible;
            }
        }

        /// <summary>
        /// Width comes from the base calculation. Height is the collapsed panel's MinimumHeight
        /// plus the height of each supported section, and the sections count only while expanded.
        /// For example, a MinimumHeight of 20 with supported cross (30) and limit-price (25)
        /// sections gives 75 expanded and 20 collapsed.
        /// </summary>
        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
        {
            Size preferredSize = base.GetPreferredSize(proposedSize);
            int height = panelContent.MinimumHeight;

            if (!panelContent.Collapsed)
            {
                if (_viewModel != null && _viewModel.SupportsDarkBlockCross)
                    height += panelCross.Height;

                if (_viewModel != null && _viewModel.SupportsDarkBlockPosting)
                    height += panelPosting.Height;

                if (_viewModel != null && _viewModel.SupportsDarkBlockLimitPrice)
                    height += panelLimitPrice.Height;

                if (_viewModel != null && _viewModel.SupportsNighthawkAllocationRate)
                    height += panelNighthawkAllocationRate.Height;
            }

            return new Size(preferredSize.Width, height);
        }

        /// <summary>
        /// Maps each view model property name to the controls it drives; names not listed are
        /// ignored. A change to IsVisible also raises SizeChanged so the preferred height is
        /// re-read. A change to Strategy repopulates every section, including visibility and modes.
        /// </summary>
        void ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsVisible":
                    SetPanelVisibility();
                    OnSizeChanged(EventArgs.Empty);
                    break;
                case "IsCollapsed":
                    panelContent.Collapsed = _viewModel.IsCollapsed;
                    break;
                case "Instrument":
                    UIHelper.SetupPriceUpDownData(darkBlockLimitAmount, _viewModel.Instrument, false);
                    break;
                case "Strategy":
                    PopulateAll();
                    break;
                case "UseDarkBlockCross":
                    PopulateCross();
                    break;
                case "UseDarkBlockPosting":
                    PopulatePosting();
                    break;
                case "DarkBlockLimitPrice":
                    PopulateLimitPrice();
                    break;
                case "EnabledParameter":
                    SetEnabledParameters();
                    break;
                case "NighthawkAllocationRate":
                    PopulateNighthawkAllocationRate();
                    break;
            }
        }

        /// <summary>
        /// Pushes a user collapse or expand back into the view model.
        /// </summary>
        void PanelCollapsedChanged(object sender, EventArgs e)
        {
            _viewModel.IsCollapsed = panelContent.Collapsed;
        }

        /// <summary>
        /// Both radio buttons share this handler. Switching the choice fires it once for the button
        /// being cleared and once for the one being set, and each call stores
        /// radioBtnOkToCross.Checked.
        /// </summary>
        public void CrossCheckedChanged(object sender, EventArgs e)
        {
            _viewModel.UseDarkBlockCross = radioBtnOkToCross.Checked;
            OnUserChangedTradeData();
        }

        /// <summary>
        /// Turning posting on copies the limit price currently shown into the view model and
        /// enables the limit-price and UserMarketable parameters. Turning it off disables both.
        /// SetEnabledParameters then re-syncs the labels and inputs with the new state.
        /// </summary>
        public void PostingCheckedChanged(object sender, EventArgs e)
        {
            _viewModel.UseDarkBlockPosting = chkDarkBlockPosting.Checked;

            if (_viewModel.UseDarkBlockPosting)
            {
                _viewModel.DarkBlockLimitPrice = darkBlockLimitAmount.Price;
                _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.DarkBlockLimitPrice, chkDarkBlockPosting.Checked);
                _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.UserMarketable, chkDarkBlockPosting.Checked);
            }
            else
            {
                _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.DarkBlockLimitPrice, false);
                _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.UserMarketable, false);
            }

            SetEnabledParameters();
            OnUserChangedTradeData();
        }

        /// <summary>
        /// Handles both PriceSelected and PriceChanged, so either way of entering a price updates
        /// the view model.
        /// </summary>
        public void LimitPriceChanged(object sender, EventArgs e)
        {
            _viewModel.DarkBlockLimitPrice = darkBlockLimitAmount.Price;
            OnUserChangedTradeData();
        }

        void AllocationRatePriceChanged(object sender, EventArgs e)
        {
            // The spinner holds a decimal; the view model stores a double.
            _viewModel.NighthawkAllocationRate = Convert.ToDouble(nighthawkAllocationRate.Value);
            OnUserChangedTradeData();
        }

        /// <summary>
        /// Visibility runs first because it sets the label modes and the panelPosting.Visible flag
        /// that SetEnabledParameters reads.
        /// </summary>
        void PopulateAll()
        {
            SetPanelVisibility();
            PopulateCross();
            PopulateLimitPrice();
            PopulatePosting();
            PopulateNighthawkAllocationRate();
        }

        void SetPanelVisibility()
        {
            Visible = _viewModel.IsVisible;

            panelCross.Visible = _viewModel.SupportsDarkBlockCross;
            panelPosting.Visible = _viewModel.SupportsDarkBlockPosting;
            panelLimitPrice.Visible = _viewModel.SupportsDarkBlockLimitPrice;
            panelNighthawkAllocationRate.Visible = _viewModel.SupportsNighthawkAllocationRate;

            // When the posting checkbox is shown, it controls whether the limit price applies, so
            // the limit label is a plain label. Otherwise the label is a checkbox unless the
            // parameter is mandatory.
            if (_viewModel.SupportsDarkBlockPosting)
                labelDarkBlockLimit.Mode = CheckLabel.CheckLabelMode.Label;
            else
                labelDarkBlockLimit.Mode = _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.DarkBlockLimitPrice) ?
                                                          CheckLabel.CheckLabelMode.Label : CheckLabel.CheckLabelMode.CheckBox;

            labelDarkAccessCross.Mode = _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.CrossAll) ?
                                                      CheckLabel.CheckLabelMode.Label : CheckLabel.CheckLabelMode.CheckBox;
            labelNighthawkAllocationRate.Mode = _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.NighthawkAllocationRate) ?
                                                      CheckLabel.CheckLabelMode.Label : CheckLabel.CheckLabelMode.CheckBox;

            SetEnabledParameters();
        }

        /// <summary>
        /// Both radio buttons are assigned, so exactly one is checked.
        /// </summary>
        void PopulateCross()
        {
            radioBtnOkToCross.Checked = _viewModel.UseDarkBlockCross;
            radioBtnNoCross.Checked = !_viewModel.UseDarkBlockCross;
        }

        void PopulatePosting()
        {
            chkDarkBlockPosting.Checked = _viewModel.UseDarkBlockPosting;
        }

        void PopulateLimitPrice()
        {
            darkBlockLimitAmount.Price = _viewModel.DarkBlockLimitPrice;
        }

        /// <summary>
        /// A NaN rate shows as 0, and any value is clamped to the spinner's range. For example,
        /// with a range of 1 to 100, 150 shows as 100 and NaN shows as 1.
        /// </summary>
        void PopulateNighthawkAllocationRate()
        {
            decimal allocationRate = 0;
            if (!double.IsNaN(_viewModel.NighthawkAllocationRate))
                allocationRate = (decimal)_viewModel.NighthawkAllocationRate;
            nighthawkAllocationRate.Value = MathHelper.Clamp(allocationRate, nighthawkAllocationRate.Minimum, nighthawkAllocationRate.Maximum);
        }

        /// <summary>
        /// Each mapping links a validation source name to the control that displays its error icon.
        /// Both cross radio buttons share the CrossAll source. The posting checkbox is keyed by the
        /// view model property name rather than a parameter.
        /// </summary>
        void SetupUiValidation(ValidationProvider validationProvider)
        {
            if (validationProvider == null)
                return;

            // Dark Access Cross
            validationProvider.AddMapping(AlgorithmicOrderMetaParameter.CrossAll.ValidationSourceName(), radioBtnNoCross, ErrorIconAlignment.MiddleRight, 2);
            validationProvider.AddMapping(AlgorithmicOrderMetaParameter.CrossAll.ValidationSourceName(), radioBtnOkToCross, ErrorIconAlignment.MiddleRight, 2);

            // Dark Posting and Dark Block Limit
            validationProvider.AddMapping(nameof(_viewModel.UseDarkBlockPosting), chkDarkBlockPosting, ErrorIconAlignment.MiddleRight, 2);
            validationProvider.AddMapping(AlgorithmicOrderMetaParameter.DarkBlockLimitPrice.ValidationSourceName(), darkBlockLimitAmount, ErrorIconAlignment.MiddleRight, 2);

            // Nighthawk Allocation Rate
            validationProvider.AddMapping(AlgorithmicOrderMetaParameter.NighthawkAllocationRate.ValidationSourceName(), nighthawkAllocationRate, ErrorIconAlignment.MiddleRight, 2);
        }

        void OnUserChangedTradeData()
        {
            UserChangedTradeData.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Ignored until the view model reports Initialized. Any one label change re-reads all
        /// three labels and enables or disables all three parameters to match.
        /// </summary>
        void LabelCheckedChanged(object sender, EventArgs e)
        {
            if (_viewModel == null || !_viewModel.Initialized)
                return;

            _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.DarkBlockLimitPrice, labelDarkBlockLimit.Checked);
            _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.CrossAll, labelDarkAccessCross.Checked);
            _viewModel.EnableParameter(AlgorithmicOrderMetaParameter.NighthawkAllocationRate, labelNighthawkAllocationRate.Checked);

            SetEnabledParameters();
            OnUserChangedTradeData();
        }

        /// <summary>
        /// Each section is enabled when its parameter is enabled or mandatory, and its label's
        /// checked state matches. The exception is a visible posting panel, where the limit price
        /// follows the posting checkbox alone.
        /// </summary>
        void SetEnabledParameters()
        {
            if (_viewModel == null)
                return;

            bool enabled;

            if (panelPosting.Visible)
                enabled = chkDarkBlockPosting.Checked;
            else
                enabled = _viewModel.IsParameterEnabled(AlgorithmicOrderMetaParameter.DarkBlockLimitPrice) || _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.DarkBlockLimitPrice);
            labelDarkBlockLimit.Checked = enabled;
            darkBlockLimitAmount.Enabled = enabled;

            enabled = _viewModel.IsParameterEnabled(AlgorithmicOrderMetaParameter.CrossAll) || _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.CrossAll);
            labelDarkAccessCross.Checked = enabled;
            radioBtnNoCross.Enabled = enabled;
            radioBtnOkToCross.Enabled = enabled;

            enabled = _viewModel.IsParameterEnabled(AlgorithmicOrderMetaParameter.NighthawkAllocationRate) || _viewModel.IsMandatory(AlgorithmicOrderMetaParameter.NighthawkAllocationRate);
            labelNighthawkAllocationRate.Checked = enabled;
            nighthawkAllocationRate.Enabled = enabled;
        }

        /// <summary>
        /// The control owns the view model: it unhooks and disposes it, then detaches every control
        /// handler attached in Initialize.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                    _viewModel.Dispose();
                    _viewModel = null;
                }

                radioBtnOkToCross.CheckedChanged -= CrossCheckedChanged;
                radioBtnNoCross.CheckedChanged -= CrossCheckedChanged;
                chkDarkBlockPosting.CheckedChanged -= PostingCheckedChanged;
                darkBlockLimitAmount.PriceSelected -= LimitPriceChanged;
                darkBlockLimitAmount.PriceChanged -= LimitPriceChanged;
                labelDarkBlockLimit.CheckedChanged -= LabelCheckedChanged;
                labelDarkAccessCross.CheckedChanged -= LabelCheckedChanged;
                nighthawkAllocationRate.ValueChanged -= AllocationRatePriceChanged;
                labelNighthawkAllocationRate.CheckedChanged -= LabelCheckedChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree with layout suspended. Positions, sizes, text and the spinner's
        /// range come from the resource file rather than from code.
        /// </summary>
        void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DarkBlockPostingPanelControl));
            panelPosting = new Panel();
            chkDarkBlockPosting = new CheckBox();
            darkBlockLimitAmount = new PriceUpDown();
            panelCross = new Panel();
            labelDarkAccessCross = new CheckLabel();
            radioBtnNoCross = new RadioButton();
            radioBtnOkToCross = new RadioButton();
            panelContent = new CollapsiblePanel();
            panelNighthawkAllocationRate = new Panel();
            nighthawkAllocationRate = new NumericSpinControl();
            labelNighthawkAllocationRate = new CheckLabel();
            panelLimitPrice = new Panel();
            labelDarkBlockLimit = new CheckLabel();
            panelPosting.SuspendLayout();
            panelCross.SuspendLayout();
            panelContent.SuspendLayout();
            panelNighthawkAllocationRate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nighthawkAllocationRate).BeginInit();
            panelLimitPrice.SuspendLayout();
            SuspendLayout();
            //
            // panelPosting
            //
            panelPosting.Controls.Add(chkDarkBlockPosting);
            resources.ApplyResources(panelPosting, "panelPosting");
            panelPosting.Name = "panelPosting";
            //
            // chkDarkBlockPosting
            //
            resources.ApplyResources(chkDarkBlockPosting, "chkDarkBlockPosting");
            chkDarkBlockPosting.Name = "chkDarkBlockPosting";
            chkDarkBlockPosting.UseVisualStyleBackColor = true;
            //
            // darkBlockLimitAmount
            //
            darkBlockLimitAmount.Increment = 1d;
            resources.ApplyResources(darkBlockLimitAmount, "darkBlockLimitAmount");
            darkBlockLimitAmount.Name = "darkBlockLimitAmount";
            darkBlockLimitAmount.UseRounding = false;
            //
            // panelCross
            //
            panelCross.Controls.Add(labelDarkAccessCross);
            panelCross.Controls.Add(radioBtnNoCross);
            panelCross.Controls.Add(radioBtnOkToCross);
            resources.ApplyResources(panelCross, "panelCross");
            panelCross.Name = "panelCross";
            //
            // labelDarkAccessCross
            //
            resources.ApplyResources(labelDarkAccessCross, "labelDarkAccessCross");
            labelDarkAccessCross.Name = "labelDarkAccessCross";
            labelDarkAccessCross.TabStop = false;
            //
            // radioBtnNoCross
            //
            resources.ApplyResources(radioBtnNoCross, "radioBtnNoCross");
            radioBtnNoCross.Name = "radioBtnNoCross";
            radioBtnNoCross.TabStop = true;
            radioBtnNoCross.UseVisualStyleBackColor = true;
            //
            // radioBtnOkToCross
            //
            resources.ApplyResources(radioBtnOkToCross, "radioBtnOkToCross");
            radioBtnOkToCross.Name = "radioBtnOkToCross";
            radioBtnOkToCross.TabStop = true;
            radioBtnOkToCross.UseVisualStyleBackColor = true;
            //
            // panelContent
            //
            resources.ApplyResources(panelContent, "panelContent");
            panelContent.Controls.Add(panelNighthawkAllocationRate);
            panelContent.Controls.Add(panelLimitPrice);
            panelContent.Controls.Add(panelPosting);
            panelContent.Controls.Add(panelCross);
            panelContent.HeaderStyle = PanelHeaderStyle.Small;
            panelContent.Name = "panelContent";
            panelContent.TabStop = true;
            //
            // panelNighthawkAllocationRate
            //
            panelNighthawkAllocationRate.Controls.Add(nighthawkAllocationRate);
            panelNighthawkAllocationRate.Controls.Add(labelNighthawkAllocationRate);
            resources.ApplyResources(panelNighthawkAllocationRate, "panelNighthawkAllocationRate");
            panelNighthawkAllocationRate.Name = "panelNighthawkAllocationRate";
            //
            // nighthawkAllocationRate
            //
            resources.ApplyResources(nighthawkAllocationRate, "nighthawkAllocationRate");
            nighthawkAllocationRate.Name = "nighthawkAllocationRate";
            //
            // labelNighthawkAllocationRate
            //
            labelNighthawkAllocationRate.Checked = false;
            resources.ApplyResources(labelNighthawkAllocationRate, "labelNighthawkAllocationRate");
            labelNighthawkAllocationRate.Mode = CheckLabel.CheckLabelMode.CheckBox;
            labelNighthawkAllocationRate.Name = "labelNighthawkAllocationRate";
            //
            // panelLimitPrice
            //
            panelLimitPrice.Controls.Add(labelDarkBlockLimit);
            panelLimitPrice.Controls.Add(darkBlockLimitAmount);
            resources.ApplyResources(panelLimitPrice, "panelLimitPrice");
            panelLimitPrice.Name = "panelLimitPrice";
            //
            // labelDarkBlockLimit
            //
            resources.ApplyResources(labelDarkBlockLimit, "labelDarkBlockLimit");
            labelDarkBlockLimit.Name = "labelDarkBlockLimit";
            labelDarkBlockLimit.TabStop = false;
            //
            // DarkBlockPostingPanelControl
            //
            resources.ApplyResources(this, "$this");
            Controls.Add(panelContent);
            Name = "DarkBlockPostingPanelControl";
            panelPosting.ResumeLayout(false);
            panelPosting.PerformLayout();
            panelCross.ResumeLayout(false);
            panelCross.PerformLayout();
            panelContent.ResumeLayout(false);
            panelNighthawkAllocationRate.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)nighthawkAllocationRate).EndInit();
            panelLimitPrice.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
