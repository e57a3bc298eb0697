/*
 * Lets the user turn a maximum-slippage limit on or off, choose its unit (percent, plus either
 * pips or ticks depending on the instrument) and enter its size, and reports each change through
 * PropertyChanged. The host calls SetDisplayValues with the instrument and price, which rebuilds
 * the unit list and the numeric box's limits, and calls SetFormatAndValue to load a stored format
 * and value. User edits flow back from the check box, combo box and PriceUpDown event handlers
 * into the UseMaxSlippage, MaxSlippageFormat and MaxSlippageValue properties. UpdateValue
 * recomputes the numeric box's maximum, decimals, increment and tick scheme from the current
 * instrument, price and format. LayoutMaxSlippageSelector keeps the child controls' checked and
 * enabled states in line with UseMaxSlippage and the control's own Enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Windows.Forms;

using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

using TickSizeScheme = Dalneza.FrontEnd.ClientStation.ConstantTickSizeScheme;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class MaxSlippageSelector : UserControl, INotifyPropertyChanged
    {
        #region Member variables

        /// <summary>
        /// These names are passed in PropertyChangedEventArgs, so listeners can compare the changed
        /// property against these constants.
        /// </summary>
        public const string PropertyNameUseMaxSlippage = "UseMaxSlippage";
        public const string PropertyNameMaxSlippageFormat = "MaxSlippageFormat";
        public const string PropertyNameMaxSlippageValue = "MaxSlippageValue";

        private ToolTip                         _toolTip;
        private bool                            _useMaxSlippage;
        /// <summary>
        /// NaN differs from every double, NaN included, so the first SetFormatAndValue call always
        /// stores its value and raises PropertyChanged.
        /// </summary>
        private double                          _maxSlippageValue       = Double.NaN;
        private DistanceFormat                  _maxSlippageFormat;
        private double                          _price;
        /// <summary>
        /// Starts true, so useMaxSlippage.Enabled is only written once a caller passes a different
        /// value to SetDisplayValues.
        /// </summary>
        private bool _supportsSwitchingUseMaxSlippage = true;

        private InstrumentData                  _instrument;
        /// <summary>
        /// Set while the combo box's list is being replaced, so the SelectedIndexChanged events
        /// raised by rebinding do not overwrite _maxSlippageFormat.
        /// </summary>
        private bool                            _switchingDataSource;

        /// <summary>
        /// The three unit items are built once and reused in every list SetDisplayValues builds;
        /// IntData holds the DistanceFormat as an int, and the percent item's text is the current
        /// culture's percent symbol.
        /// </summary>
        private readonly SimpleComboItem _comboBoxItemPercentage = new SimpleComboItem(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, (int)DistanceFormat.Percent);
        private readonly SimpleComboItem _comboBoxItemPips = new SimpleComboItem(ClientStation.Strings.Pips, (int)DistanceFormat.Pips);
        private readonly SimpleComboItem _comboBoxItemTicks = new SimpleComboItem(ClientStation.Strings.Ticks, (int)DistanceFormat.Ticks);

        private IContainer components;
        private CheckBox useMaxSlippage;
        private PriceUpDown maxSlippageValue;
        private ComboBox maxSlippageFormat;
        #endregion

        #region Constructor

        public MaxSlippageSelector()
        {
            InitializeComponent();

            // With ValueMember bound to IntData, SelectedValue is the int form of a
            // DistanceFormat, which the selection handler casts back.
            maxSlippageFormat.DisplayMember = "Display";
            maxSlippageFormat.ValueMember = "IntData";

            Reset();
        }

        #endregion

        #region Public Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clears the tooltip registered for this control on the shared provider before
                // disposal.
                UIHelper.SetToolTip(_toolTip, this, null);

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the tooltip to use.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(true)]
        [Description("Tooltip provider to use")]
        public ToolTip ToolTipProvider
        {
            get { return _toolTip; }
            set
            {
                _toolTip = value;
                UpdateTooltips();
            }
        }

        /// <summary>
        /// Gets or sets whether max slippage is being used.
        /// </summary>
        [Category("Data")]
        [DefaultValue(false)]
        [Browsable(false)]
        public bool UseMaxSlippage
        {
            get { return _useMaxSlippage; }
            set
            {
                // Unchanged values return early, so the layout, the tooltip and the
                // PropertyChanged event are only touched on a real change.
                if (_useMaxSlippage != value)
                {
                    _useMaxSlippage = value;
                    LayoutMaxSlippageSelector();
                    UpdateTooltips();

                    OnPropertyChanged(PropertyNameUseMaxSlippage);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the maxSlippageFormat is shown.
        /// </summary>
        [Category("Data")]
        [DefaultValue(true)]
        [Browsable(false)]
        public bool ShowMaxSlippageFormat
        {
            get { return maxSlippageFormat.Visible; }
            set
            {
                // Only hides the combo box; the stored format is unaffected.
                maxSlippageFormat.Visible = value;
            }
        }

        /// <summary>
        /// Gets/sets format box width.
        /// </summary>
        [Category("Data")]
        [DefaultValue(50)]
        [Browsable(true)]
        public int MaxSlippageFormatWidth
        {
            get { return maxSlippageFormat.Width; }
            set
            {
                // Example: growing from 50 to 70 gives delta 20, so the box moves 20 left and
                // widens by 20, keeping its right edge in place.
                int delta = value - maxSlippageFormat.Width;
                if (delta != 0)
                {
                    maxSlippageFormat.Left -= delta;
                    maxSlippageFormat.Width += delta;
                }
            }
        }

        /// <summary>
        /// Gets or sets the max slippage format.
        /// </summary>
        [Category("Data")]
        [DefaultValue(0)]
        [Browsable(false)]
        public DistanceFormat MaxSlippageFormat
        {
            get { return _maxSlippageFormat; }
            private set
            {
                if (_maxSlippageFormat != value)
                {
                    _maxSlippageFormat = value;
                    // Without an instrument the combo box is not updated and only the field
                    // changes; SetDisplayValues later selects the stored format when it binds a
                    // new list.
                    if (_instrument != null)
                    {
                        maxSlippageFormat.SelectedValue = (int)value;
                    }

                    OnPropertyChanged(PropertyNameMaxSlippageFormat);
                }
            }
        }

        /// <summary>
        /// Gets or sets the max slippage value.
        /// </summary>
        [Category("Data")]
        [DefaultValue(0.0)]
        [Browsable(false)]
        public double MaxSlippageValue
        {
            get { return _maxSlippageValue; }
            private set
            {
                // The comparison is exact, so any tiny difference counts as a change and raises
                // PropertyChanged.
                if (_maxSlippageValue != value)
                {
                    _maxSlippageValue = value;

                    OnPropertyChanged(PropertyNameMaxSlippageValue);
                }
            }
        }

        #endregion

        #region Public Methods

        public void SetFormatAndValue(DistanceFormat format, double value)
        {
            // The format is set before the value so that UpdateValue computes limits for the new
            // unit; UpdateValue runs even when neither value changed.
            MaxSlippageFormat = format;
            MaxSlippageValue = value;

            UpdateValue();
        }

        public void SetDisplayValues(InstrumentData instrument, double price, bool supportsSwitchingUseMaxSlippage)
        {
            bool needToRefresh = false;

            if (_instrument != instrument)
            {
                _instrument = instrument;

                // Percent is always offered; the second item is pips when the instrument type
                // passes the bitmask test, and ticks otherwise, including for a null instrument.
                List<SimpleComboItem> dataSource = new List<SimpleComboItem> { _comboBoxItemPercentage };

                if (_instrument != null && ((int)_instrument.Type & 253959) != 0)
                {
                    dataSource.Add(_comboBoxItemPips);
                }
                else
                {
                    dataSource.Add(_comboBoxItemTicks);
                }

                // Current format might have changed...
                // This is safe to call more than once, so call it...
                if (!(maxSlippageFormat.DataSource as List<SimpleComboItem>).AreEquivalent(dataSource))
                {
                    // The flag stays raised across both the rebinding and the reselection, so the
                    // stored format is restored instead of being replaced by the list's first
                    // item.
                    _switchingDataSource = true;
                    maxSlippageFormat.DataSource = dataSource;
                    maxSlippageFormat.SelectedValue = (int)_maxSlippageFormat;
                    _switchingDataSource = false;
                }

                // Any change of instrument triggers a refresh, even when the unit list stayed the
                // same, because limits and decimals depend on the instrument.
                needToRefresh = true;
            }

            if (MathHelper.DoublesDiffer(_price, price))
            {
                _price = price;
                needToRefresh = true;
            }

            if (_supportsSwitchingUseMaxSlippage != supportsSwitchingUseMaxSlippage)
            {
                _supportsSwitchingUseMaxSlippage = supportsSwitchingUseMaxSlippage;
                useMaxSlippage.Enabled = _supportsSwitchingUseMaxSlippage;
            }

            // UpdateValue runs only when the instrument or the price changed; a change of only the
            // switching flag does not trigger it.
            if (needToRefresh)
            {
                UpdateValue();
            }
        }

        #endregion

        #region Private Methods

        private void Reset()
        {
            // Only the price is reset, to NaN, so the first price passed to SetDisplayValues is
            // compared against NaN.
            _price                  = Double.NaN;
        }

        private void LayoutMaxSlippageSelector()
        {
            // Both conditions are needed: a disabled selector shows unchecked and inactive even
            // while UseMaxSlippage stays true. Each write is guarded so no redundant events fire.
            if (UseMaxSlippage && Enabled)
            {
                if (!useMaxSlippage.Checked)    useMaxSlippage.Checked = true;
                if (!maxSlippageFormat.Enabled) maxSlippageFormat.Enabled = true;
                if (!maxSlippageValue.Enabled)  maxSlippageValue.Enabled = true;
            }
            else
            {
                if (useMaxSlippage.Checked)     useMaxSlippage.Checked = false;
                if (maxSlippageFormat.Enabled)  maxSlippageFormat.Enabled = false;
                if (maxSlippageValue.Enabled)   maxSlippageValue.Enabled = false;
            }
        }

        private void UpdateValue()
        {
            PriceValueFormat priceFormat = PriceValueFormatHelper.ConvertPriceDistanceFormat(MaxSlippageFormat);

            PopulatePriceUpDown(maxSlippageValue,
                               _maxSlippageValue,
                               PriceValueFormatHelper.GetMaximumMaxSlippage(_instrument, _price, priceFormat),
                               PriceValueFormatHelper.GetDecimals(_instrument, priceFormat),
                               PriceValueFormatHelper.GetDisplayDecimals(_instrument, priceFormat),
                               (MaxSlippageFormat == DistanceFormat.Pips && _instrument != null && _instrument.AllowDecimalPips) ? PriceFormatFlags.AllowDeciPips : PriceFormatFlags.None,
                               priceFormat,
                               GetTickSizeScheme(),
                               PriceValueFormatHelper.GetIncrement(_instrument, priceFormat, true));
        }

        //
        //  Set tool tips
        //
        private void UpdateTooltips()
        {
            // Skipped in the designer, and while no provider has been assigned.
            if (_toolTip != null && !DesignMode)
            {
                if (UseMaxSlippage)
                {
                    UIHelper.SetToolTip(_toolTip, useMaxSlippage, ClientStation.Strings.MaxSlippageActiveTooltip);
                }
                else
                {
                    UIHelper.SetToolTip(_toolTip, useMaxSlippage, ClientStation.Strings.MaxSlippageDeactiveTooltip);
                }
            }
        }

        #endregion

        #region Control Event Handlers

        private void useMaxSlippage_CheckedChanged(object sender, EventArgs e)
        {
            // Layout unchecks the box when the control is disabled; this guard keeps that
            // programmatic uncheck from clearing UseMaxSlippage.
            if (Enabled)
            {
                UseMaxSlippage = useMaxSlippage.Checked;
            }
        }

        private void maxSlippageFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_switchingDataSource) return;
            // A null SelectedValue, as with no bound list, falls back to the enum's default value.
            MaxSlippageFormat = (DistanceFormat)(maxSlippageFormat.SelectedValue ?? default(DistanceFormat));
        }

        private void maxSlippageValue_PriceChangedOrSelected(object sender, EventArgs e)
        {
            // Both typing a value and picking one in the PriceUpDown arrive here and update
            // MaxSlippageValue.
            MaxSlippageValue = maxSlippageValue.Price;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Applies the checked and enabled states once the control loads, so any UseMaxSlippage
            // or Enabled values set beforehand are reflected.
            LayoutMaxSlippageSelector();

            base.OnLoad(e);
        }


        #endregion

        #region PropertyChanged Handling

        public event PropertyChangedEventHandler PropertyChanged;

        //
        // This notifies the object's direct consumers that a property has been changed.
        //
        private void OnPropertyChanged(String propertyName)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Property Setters

        private void PopulatePriceUpDown(PriceUpDown priceUpDown, double priceValue, double maximum, int decimals, int displayDecimals,
                                        PriceFormatFlags formatFlags, PriceValueFormat priceFormat,
                                        ITickSizeScheme tickSize, double increment)
        {
            // The tick scheme, increment and decimal-pip setting are only applied when an
            // instrument is present; otherwise the box keeps its earlier settings.
            if (_instrument != null)
            {
                priceUpDown.TickSizeScheme              = tickSize;
                priceUpDown.Increment                   = increment;
                priceUpDown.AllowDeciPips               = _instrument.AllowDecimalPips;
            }

            // When we get a high limit, the value doesn't update. (PriceUpDown has a post-set check that might be causing the issue.)
            // Lifting the maximum before setting the price prevents that issue.
            priceUpDown.Maximum = double.MaxValue;
            priceUpDown.Price = priceValue;

            // The real limit is applied only after the price is in place.
            priceUpDown.Maximum = maximum;

            // Turns rounding on, overriding the false set in InitializeComponent, before decimals
            // and flags are applied.
            priceUpDown.UseRounding                     = true;
            priceUpDown.Decimals                        = decimals;
            priceUpDown.DisplayDecimals                 = displayDecimals;
            priceUpDown.FormatFlags                     = formatFlags;
        }

        private ITickSizeScheme GetTickSizeScheme()
        {
            // Percent uses no tick scheme; pips and ticks both step by a constant scheme built
            // with 1.
            switch (MaxSlippageFormat)
            {
                case DistanceFormat.Percent:
                    return null;

                case DistanceFormat.Pips:
                case DistanceFormat.Ticks:
                    return new TickSizeScheme(1);

                default:
                    Contract.Assert(false);
                    return null;
            }
        }
        #endregion

        private void MaxSlippageSelector_EnabledChanged(object sender, EventArgs e)
        {
            // Enabling or disabling the selector re-runs the layout, which is what unchecks and
            // greys out the children while disabled.
            LayoutMaxSlippageSelector();
        }

        //
        // Need this to make sure parent (Order Ticket) still gets is Mouse Event to track activation of control.
        //
        #region MouseDown

        //
        // Make sure all sub-controls mouse down passes up...
        //
        public event MouseEventHandler MaxSlippageMouseDown
        {
            add
            {
                // Handlers are attached to the check box and the combo box, but not to the numeric
                // box; remove detaches the same delegate from both.
                useMaxSlippage.MouseDown += value;
                maxSlippageFormat.MouseDown += value;
            }

            remove
            {
                useMaxSlippage.MouseDown -= value;
                maxSlippageFormat.MouseDown -= value;
            }
        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MaxSlippageSelector));
            this.useMaxSlippage = new CheckBox();
            this.maxSlippageFormat = new ComboBox();
            this.maxSlippageValue = new PriceUpDown();
            this.SuspendLayout();
            //
            // useMaxSlippage
            //
            resources.ApplyResources(this.useMaxSlippage, "useMaxSlippage");
            this.useMaxSlippage.Name = "useMaxSlippage";
            this.useMaxSlippage.UseVisualStyleBackColor = true;
            this.useMaxSlippage.CheckedChanged += new EventHandler(this.useMaxSlippage_CheckedChanged);
            //
            // maxSlippageFormat
            //
            resources.ApplyResources(this.maxSlippageFormat, "maxSlippageFormat");
            this.maxSlippageFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.maxSlippageFormat.FormattingEnabled = true;
            this.maxSlippageFormat.Name = "maxSlippageFormat";
            this.maxSlippageFormat.SelectedIndexChanged += new EventHandler(this.maxSlippageFormat_SelectedIndexChanged);
            //
            // maxSlippageValue
            //
            resources.ApplyResources(this.maxSlippageValue, "maxSlippageValue");
            this.maxSlippageValue.Mode = PriceUpDownMode.Distance;
            this.maxSlippageValue.Name = "maxSlippageValue";
            this.maxSlippageValue.UseRounding = false;
            this.maxSlippageValue.PriceChanged += new EventHandler(this.maxSlippageValue_PriceChangedOrSelected);
            this.maxSlippageValue.PriceSelected += new EventHandler(this.maxSlippageValue_PriceChangedOrSelected);
            //
            // MaxSlippageSelector
            //
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.maxSlippageValue);
            this.Controls.Add(this.maxSlippageFormat);
            this.Controls.Add(this.useMaxSlippage);
            this.Name = "MaxSlippageSelector";
            resources.ApplyResources(this, "$this");
            this.EnabledChanged += new EventHandler(this.MaxSlippageSelector_EnabledChanged);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
