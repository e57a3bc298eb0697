/*
 * A WinForms user control that stacks two amount editors, an up/down box and an up/down combo, at
 * the same spot and shows only one, chosen by AmountMode. Writes to Amount, Minimum and Maximum go
 * to both editors, while reads come from a single editor, and the AmountChanged and AmountSelected
 * events of either editor are re-raised from this control. On load it subscribes to shell
 * notifications and picks the format mode and the visible editor from the format provider and the
 * shell settings. Later, provider events and shell notifications re-run those choices. Instrument
 * changes fetch amount data from the shell and push it and its increment into both editors.
 */
using System;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;
using System.ComponentModel;
using System.Drawing;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    [DefaultEvent("AmountSelected")]
    [DefaultProperty("Amount")]
    public class AmountSelector: WpfChildUserControl, IAmountSelector
    {
        /// <summary>
        /// Amount data for the current instrument; it is null until Instrument, UpdateData or
        /// ProcessSpeedAmountData runs, after which ProcessSpeedAmountData guarantees a non-null
        /// value. SelectDefaultAmount dereferences it, so one of those must have run first.
        /// </summary>
        private AmountData              _amountData;
        /// <summary>
        /// Its two events stay subscribed only while it is assigned; the AmountFormatProvider
        /// setter moves the handlers when it changes.
        /// </summary>
        private IAmountFormatProvider   _amountFormatProvider;
        private AmountSelectorMode      _amountMode;

        private IContainer              components;
        private AmountUpDown            amountUpDown;
        private AmountUpdownCombo       amountUpdownCombo;

        public AmountSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing our own event lists releases subscribers, and unhooking the provider and the
        /// shell stops them from holding on to this control after disposal.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                AmountChanged = null;
                AmountSelected = null;
                UnsubscribeAmountFormatEvents();

                // Mirrors OnLoad, which subscribed only when Shell existed.
                if (ClientStation.Shell != null) 
                    ClientStation.Shell.Notification -= new NotifyEventHandler(Shell_Notification);

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// SetAmountFormatMode sets UseAdvancedAmountFormats on the combo, then
        /// SetAmountSelectorMode decides which editor is visible.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (ClientStation.Shell != null)
                ClientStation.Shell.Notification += new NotifyEventHandler(Shell_Notification);

            SetAmountFormatMode();
            SetAmountSelectorMode();
            base.OnLoad(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // Focus goes to the editor matching the mode, and only when it is visible.
            if (this.AmountMode == AmountSelectorMode.UpDown)
            {
                if (amountUpDown.Visible)
                    amountUpDown.Focus();
            }
            else
            {
                if (amountUpdownCombo.Visible)
                    amountUpdownCombo.Focus();
            }

            base.OnGotFocus(e);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IAmountFormatProvider    AmountFormatProvider
        {
            get { return _amountFormatProvider; }
            set 
            {
                // Reassigning the same instance does nothing; otherwise handlers leave the old
                // provider and join the new one, and assigning null just removes them.
                if (!object.ReferenceEquals(_amountFormatProvider, value))
                {
                    UnsubscribeAmountFormatEvents();
                    _amountFormatProvider = value;
                    SubscribeAmountFormatEvents();
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public InstrumentData Instrument
        {
            // The instrument is stored only on the combo, and UpdateData and
            // ProcessSpeedAmountData read it back from there.
            get { return amountUpdownCombo.Instrument; }
            set
            {
                if (amountUpdownCombo.Instrument != value)
                {
                    amountUpdownCombo.Instrument = value;
                    // Fresh amount data for the new instrument; ProcessSpeedAmountData then
                    // substitutes AmountData.Empty for a null result and pushes it to both
                    // editors.
                    _amountData = ClientStation.Shell.Instruments.GetAmountData(amountUpdownCombo.Instrument);
                    ProcessSpeedAmountData();
                }
            }
        }

        [Category("Data")]
        [DefaultValue(0D)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double           Amount
        {
            get
            {
                // Reads come from the editor for the current mode, while the setter writes both,
                // so a value survives a mode switch.
                if (this.AmountMode == AmountSelectorMode.UpDown)
                    return amountUpDown.Amount;
                return amountUpdownCombo.Amount;
            }
            set
            {
                amountUpDown.Amount = value;
                amountUpdownCombo.Amount = value;
            }
        }

        [Category("Data")]
        [DefaultValue(1)]
        public double           Increment
        {
            // Only amountUpDown holds the increment, and ProcessSpeedAmountData overwrites it
            // whenever the instrument or format changes.
            get { return amountUpDown.Increment; }
            set { amountUpDown.Increment = value; }
        }

        [Category("Data")]
        [DefaultValue(0D)]
        public double           Minimum
        {
            get { return amountUpDown.Minimum; }
            set 
            { 
                amountUpDown.Minimum = value;
                amountUpdownCombo.Minimum = value;
            }
        }

        [Category("Data")]
        [DefaultValue(100000000000D)]
        public double           Maximum
        {
            // Reads come from amountUpDown only, so the two editors agree on limits only while
            // they are set through this control.
            get { return amountUpDown.Maximum; }
            set 
            {
                amountUpDown.Maximum = value;
                amountUpdownCombo.Maximum = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double NetPositionAmount
        {
            get { return amountUpdownCombo.NetPositionAmount; }
            set { amountUpdownCombo.NetPositionAmount = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ToCoverAmount
        {
            get { return amountUpdownCombo.ToCoverAmount; }
            set { amountUpdownCombo.ToCoverAmount = value; }
        }

        [Category("Appearance")]
        [Browsable(true)]
        [DefaultValue(AmountSelectorMode.ComboBox)]
        [Localizable(false)]
        public AmountSelectorMode AmountMode
        {
            get { return _amountMode; }
            set
            {
                // AmountModeChanged runs even when the value is unchanged, reapplying visibility.
                _amountMode = value;
                AmountModeChanged();
            }
        }

        public override Font            Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                // Assigning Height passes through SetBoundsCore below, which replaces the
                // requested value with the taller editor's height plus one.
                this.Height = this.amountUpDown.Height;

                int height = this.amountUpdownCombo.Height;

                if (height > this.Height)
                {
                    // The font shrinks by the combo's excess height as a fraction of this
                    // control's height: an excess of 2 over 20 gives 1 - 2/20 = 0.9, so a 10 pt
                    // font becomes 9 pt.
                    float scaleCoef = 1f - (((float)(height - this.Height) / (float)this.Height));
                    float fontSize = this.Font.SizeInPoints * scaleCoef;

                    Font newFont = new System.Drawing.Font(this.Font.FontFamily, fontSize);
                    amountUpdownCombo.Font = newFont;
                }
            }
        }

        [DefaultValue(false)]
        [Browsable(false)]
        public bool             UseAdvancedAmountFormats
        {
            // Set from the provider's Mode in SetAmountFormatMode.
            get { return amountUpdownCombo.UseAdvancedAmountFormats; }
            set { amountUpdownCombo.UseAdvancedAmountFormats = value; }
        }

        [Category("Appearance")]
        [DefaultValue(AmountInputFormat.Volume)]
        [Browsable(false)]
        public AmountInputFormat AmountValueFormat
        {
            get { return amountUpdownCombo.AmountValueFormat; }
            set
            {
                // Both editors take the format, and the increment is recomputed because it depends
                // on the format.
                amountUpdownCombo.AmountValueFormat = value;
                amountUpDown.AmountInputFormat = value;
                ProcessSpeedAmountData();
            }
        }

        [Browsable(false)]
        [DefaultValue(double.NaN)]
        public double           Price                               { get { return amountUpdownCombo.Price; } set { amountUpdownCombo.Price = value; } }

        [Browsable(false)]
        [DefaultValue(TradeSubTypes.None)]
        public TradeSubTypes    TradeSubType                        { get { return amountUpdownCombo.TradeSubType; } set { amountUpdownCombo.TradeSubType = value; } }

        [Browsable(false)]
        [DefaultValue(null)]
        public Func<OrderType, bool> OrderTypefilter { get { return this.amountUpdownCombo.OrderTypefilter; } set { this.amountUpdownCombo.OrderTypefilter = value; } }

        public void             ForceDisplayRefresh()
        {
            // Both editors refresh, including the hidden one.
            amountUpDown.ForceDisplayRefresh();
            amountUpdownCombo.ForceDisplayRefresh();
        }

        private void AmountModeChanged()
        {
            switch(_amountMode)
            {
            // Any unrecognised mode falls through to the combo branch.
            default:
            case AmountSelectorMode.ComboBox:
                amountUpDown.Visible = false;
                amountUpdownCombo.Visible = true;
                break;

            case AmountSelectorMode.UpDown:
                amountUpDown.Visible = true;
                amountUpdownCombo.Visible = false;
                break;
            }
        }

        public void             SelectDefaultAmount()
        {
            // The default comes from the amount data for the current format, and the Amount setter
            // stores it in both editors.
            Amount = _amountData.GetDefaultAmount(AmountValueFormat);
        }

        public void             UpdateData()
        {
            _amountData = ClientStation.Shell.Instruments.GetAmountData(amountUpdownCombo.Instrument);
            ProcessSpeedAmountData();
        }

        private void ProcessSpeedAmountData()
        {
            // Lazy lookup only when no data is held yet and the shell, its instrument list and an
            // instrument are all available.
            if (_amountData == null && ClientStation.Shell != null && ClientStation.Shell.Instruments != null && amountUpdownCombo.Instrument != null)
                _amountData = ClientStation.Shell.Instruments.GetAmountData(amountUpdownCombo.Instrument);

            // If _amountData is still null, it probably means the instrument has been removed, use some
            // default values
            if (_amountData == null)
                _amountData = AmountData.Empty;

            // The Increment property writes only amountUpDown; both editors then share the same
            // AmountData instance.
            Increment = _amountData.GetIncrement(AmountValueFormat);
            amountUpDown.AmountData = _amountData;
            amountUpdownCombo.AmountData = _amountData;
        }

        private void SubscribeAmountFormatEvents()
        {
            if (_amountFormatProvider != null)
            {
                _amountFormatProvider.AmountValueFormatChanged += AmountFormatSelector_SelectedValueChanged;
                _amountFormatProvider.ModeChanged += AmountFormatSelector_ModeChanged;
            }
        }

        private void UnsubscribeAmountFormatEvents()
        {
            if (_amountFormatProvider != null)
            {
                _amountFormatProvider.AmountValueFormatChanged -= AmountFormatSelector_SelectedValueChanged;
                _amountFormatProvider.ModeChanged -= AmountFormatSelector_ModeChanged;
            }
        }

        private void SetAmountSelectorMode()
        {
            // Up/down mode is chosen when the shell's classic setting is on or the provider's
            // format is OptionContract; otherwise the combo is shown.
            if ((ClientStation.Shell != null && ClientStation.Shell.Settings != null && ClientStation.Shell.Settings.AmountUseClassic == true) ||
                (_amountFormatProvider != null && _amountFormatProvider.AmountValueFormat == AmountInputFormat.OptionContract))
            {
                AmountMode = AmountSelectorMode.UpDown;
            }
            else
            {
                AmountMode = AmountSelectorMode.ComboBox;
            }
        }

        private void SetAmountFormatMode()
        {
            // With no provider the basic formats are used; any provider mode other than Basic
            // enables advanced formats.
            if (_amountFormatProvider != null && _amountFormatProvider.Mode != AdvancedAmountSelectorMode.Basic)
                this.UseAdvancedAmountFormats = true;
            else
                this.UseAdvancedAmountFormats = false;
        }

        private void            OnAmountChanged()
        {
            // Raised with this control as sender whichever editor fired, so subscribers cannot
            // tell the source.
            AmountChanged.SafeInvoke(this, EventArgs.Empty);
        }

        private void            OnAmountSelected()
        {
            AmountSelected.SafeInvoke(this, EventArgs.Empty);
        }

        [Category("Behavior")]
        public event EventHandler   AmountChanged;
        [Category("Behavior")]
        public event EventHandler   AmountSelected;

        private void amountUpDown_AmountChanged(object sender, EventArgs e)
        {
            OnAmountChanged();
        }

        private void amountUpDown_AmountSelected(object sender, EventArgs e)
        {
            OnAmountSelected();
        }

        /// <summary>
        /// Only amountUpDown's Resize is wired, so this handler does not run when the combo alone
        /// changes height.
        /// </summary>
        private void amountUpDown_Resize(object sender, EventArgs e)
        {
            this.Height = Math.Max(amountUpDown.Height, amountUpdownCombo.Height);

            int height = this.amountUpdownCombo.Height;

            if (height > this.Height)
            {
                float scaleCoef = 1f - (((float)(height - this.Height) / (float)this.Height));
                float fontSize = this.Font.SizeInPoints * scaleCoef;
                Font newFont = new System.Drawing.Font(this.Font.FontFamily, fontSize);
                amountUpdownCombo.Font = newFont;
            }
        }

        private void            Shell_Notification(object sender, NotifyEventArgs e)
        {
            // Notifications this control sent itself are ignored.
            if (!Object.ReferenceEquals(this, sender))
            {
                switch(e.EventType)
                {
                case ClientStationEvent.InstrumentChanged:
                    InstrumentData idata = e.Data as InstrumentData;
                    // Null data means refresh regardless; otherwise it refreshes only when both
                    // Uic and Type match the current instrument. The casts assume both objects are
                    // Instrument instances.
                    if (e.Data == null ||
                        (idata != null && this.Instrument != null && idata.Uic == this.Instrument.Uic && ((Instrument)idata).Type == ((Instrument)this.Instrument).Type))
                    {
                        this.UpdateData();
                    }
                    break;

                case ClientStationEvent.AmountUseClassicChanged:
                    // Reapplies the mode because the classic setting is one input of
                    // SetAmountSelectorMode.
                    SetAmountSelectorMode();
                    break;
                }
            }
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // The requested height is ignored: editors of 20 and 22 give 23. Position and width
            // pass through unchanged.
            height = Math.Max(amountUpDown.Height, amountUpdownCombo.Height);
            height++;
            base.SetBoundsCore(x, y, width, height, specified);
        }

        private void AmountFormatSelector_SelectedValueChanged(object sender, EventArgs e)
        {
            // The new format is pushed to the editors before the mode is re-chosen, since
            // OptionContract forces up/down mode.
            this.AmountValueFormat = _amountFormatProvider.AmountValueFormat;
            SetAmountSelectorMode();
        }

        private void AmountFormatSelector_ModeChanged(object sender, EventArgs e)
        {
            // The provider's mode affects both the advanced-format flag and, through the format
            // check, the visible editor.
            SetAmountFormatMode();
            SetAmountSelectorMode();
        }

        private void amountUpdownCombo_AmountChanged(object sender, EventArgs e)
        {
            OnAmountChanged();
        }

        private void amountUpdownCombo_AmountSelected(object sender, EventArgs e)
        {
            OnAmountSelected();
        }

        /// <summary>
        /// Both editors sit at (0,0) with the same width and are anchored left, right and top, so
        /// they stretch horizontally with this control but keep their own heights.
        /// </summary>
        private void InitializeComponent()
        {
            this.amountUpDown = new AmountUpDown();
            this.amountUpdownCombo = new AmountUpdownCombo();
            this.SuspendLayout();
            // 
            // amountUpDown
            // 
            this.amountUpDown.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.amountUpDown.ImeMode = ImeMode.Disable;
            this.amountUpDown.Location = new Point(0, 0);
            this.amountUpDown.Name = "amountUpDown";
            this.amountUpDown.Size = new Size(119, 20);
            this.amountUpDown.TabIndex = 1;
            this.amountUpDown.TextAlign = HorizontalAlignment.Right;
            this.amountUpDown.AmountChanged += new EventHandler(this.amountUpDown_AmountChanged);
            this.amountUpDown.Resize += new EventHandler(this.amountUpDown_Resize);
            this.amountUpDown.AmountSelected += new EventHandler(this.amountUpDown_AmountSelected);
            // 
            // amountUpdownCombo
            // 
            this.amountUpdownCombo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.amountUpdownCombo.ImeMode = ImeMode.Disable;
            this.amountUpdownCombo.Location = new Point(0, 0);
            this.amountUpdownCombo.Margin = new Padding(0);
            this.amountUpdownCombo.Name = "amountUpdownCombo";
            this.amountUpdownCombo.Size = new Size(119, 22);
            this.amountUpdownCombo.TabIndex = 3;
            this.amountUpdownCombo.AmountChanged += new EventHandler(this.amountUpdownCombo_AmountChanged);
            this.amountUpdownCombo.AmountSelected += new EventHandler(this.amountUpdownCombo_AmountSelected);
            // 
            // AmountSelector
            // 
            this.Controls.Add(this.amountUpDown);
            this.Controls.Add(this.amountUpdownCombo);
            this.Name = "SpeedAmount";
            this.Size = new Size(119, 22);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
