/*
 * Provides an amount entry control made of a borderless text box laid over the edit area of an
 * owner-drawn amount combo box. Typed text, key presses and focus loss go to an
 * AmountControlHandler, which holds the amount and the AmountChanged and AmountSelected
 * subscriptions, while most data properties pass straight through to the combo box. Up/Down keys
 * and the mouse wheel step the amount, and picking a combo entry either sets the amount or opens
 * EditAmountsForm. Window focus messages are redirected into the text box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Amount;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    [DefaultEvent("AmountSelected")]
    public class AmountUpdownCombo : UserControl, IAmountUpDown
    {
        /// <summary>
        /// Occurs when the amount changed.
        /// </summary>
        [Category("Behavior")]
        public event EventHandler AmountChanged
        {
            // Subscriptions are stored on the handler, which holds the delegates; nothing in this
            // class raises either event itself.
            add { _controlHandler.AmountChanged += value; }
            remove { _controlHandler.AmountChanged -= value; }
        }

        /// <summary>
        /// Occurs when a new amount is selected.
        /// </summary>
        [Category("Behavior")]
        public event EventHandler AmountSelected
        {
            add { _controlHandler.AmountSelected += value; }
            remove { _controlHandler.AmountSelected -= value; }
        }

        [Category("Data"), DefaultValue(0.0), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Amount
        {
            get
            {
                // A NaN held by the handler is reported as 0, so Amount never returns NaN.
                // UpButton and DownButton rely on this when they treat a NaN result as coming from
                // the increment.
                return (double.IsNaN(_controlHandler.Amount) ? 0 : _controlHandler.Amount);
            }
            set
            {
                _controlHandler.Amount = value;
            }
        }

        public string AmountText
        {
            get
            {
                return textBoxAmount.Text;
            }
            set
            {
                // A changed text raises TextChanged, which calls the handler's
                // UpdateAmountFromText, so text set here takes the same path as typed input.
                textBoxAmount.Text = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AmountData AmountData
        {
            // The key and wheel handlers call AmountData without a null check, so it must be set
            // before the user steps the amount.
            get { return amountComboBox.AmountData; }
            set { amountComboBox.AmountData = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double NetPositionAmount
        {
            get { return amountComboBox.NetPositionAmount; }
            set { amountComboBox.NetPositionAmount = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ToCoverAmount
        {
            get { return amountComboBox.ToCoverAmount; }
            set { amountComboBox.ToCoverAmount = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public InstrumentData Instrument
        {
            get { return amountComboBox.Instrument; }
            set { amountComboBox.Instrument = value; }
        }

        [Category("Data"), DefaultValue(0.0), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Minimum
        {
            get { return amountComboBox.Minimum; }
            set { amountComboBox.Minimum = value; }
        }

        [Category("Data"), DefaultValue(0.0), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Maximum
        {
            get { return amountComboBox.Maximum; }
            set { amountComboBox.Maximum = value; }
        }

        [Category("Appearance"), DefaultValue(false)]
        public bool ShowCents
        {
            get { return _controlHandler.ShowCents; }
            set { _controlHandler.ShowCents = value; }
        }

        /// <summary>
        /// This flag, TradeSubType and OrderTypefilter are read only when the edit entry opens
        /// EditAmountsForm.
        /// </summary>
        [Browsable(false), DefaultValue(false)]
        public bool UseAdvancedAmountFormats { get; set; }

        [Category("Appearance")]
        [Browsable(false)]
        [DefaultValue(AmountInputFormat.Value)]
        public AmountInputFormat AmountValueFormat
        {
            get { return amountComboBox.AmountValueFormat; }
            set { amountComboBox.AmountValueFormat = value; }
        }

        [Browsable(false)]
        [DefaultValue(double.NaN)]
        public double Price
        {
            get { return amountComboBox.Price; }
            set { amountComboBox.Price = value; }
        }

        [Browsable(false)]
        [DefaultValue(TradeSubTypes.Normal)]
        public TradeSubTypes TradeSubType { get; set; }

        /// <summary>
        /// Sets a filter that indicates the order type to display. If this is set to null, then no ordertype filtering will be performed.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public Func<OrderType, bool> OrderTypefilter { get; set; }

        private readonly AmountControlHandler _controlHandler;

        public AmountUpdownCombo()
        {
            _controlHandler = new AmountControlHandler(this);
            
            InitializeComponent();
            amountComboBox.DropDown += AdjustWidthComboBox_DropDown;
        }

        public void ForceDisplayRefresh()
        {
            _controlHandler.SetCulture(System.Globalization.CultureInfo.CurrentCulture);
        }

        public void SelectText()
        {
            textBoxAmount.SelectAll();
        }

        #region Private Methods

        protected override void OnGotFocus(EventArgs e)
        {
            textBoxAmount.Focus();
            base.OnGotFocus(e);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Only a change of Bounds re-fits the text box inside the combo's border, one pixel
            // further in, leaving the scroll bar width free on the right. With a 2x2 border, a
            // 17-pixel scroll bar width, a 104x21 combo and a 13-pixel text box: inset 3, width
            // 104 - (6 + 17) = 81, inner height 21 - 6 = 15, num = (15 - 13) / 2 = 1, Y = 3 + 1 -
            // 1 = 3.
            if (e.AffectedProperty != null)
            {
                switch (e.AffectedProperty)
                {
                    case "Bounds":
                        Size components = SystemInformation.Border3DSize;
                        components.Height += 1;
                        components.Width += 1;
                        int height = SystemInformation.VerticalScrollBarWidth;
                        Point x = new Point(components.Width, components.Height);
                        Size size = new Size(amountComboBox.Width - (components.Width * 2 + height), amountComboBox.Height - components.Height * 2);
                        int num = (size.Height - textBoxAmount.Size.Height) / 2;
                        x.Y = x.Y + num - 1;
                        size.Height = textBoxAmount.Size.Height;
                        textBoxAmount.Location = x;
                        textBoxAmount.Size = size;
                        break;
                }
            }
        }

        private void amountComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // Only a non-null entry other than the edit entry sets the amount; the edit entry is
            // handled in SelectionChangeCommitted.
            if (!(sender is ComboBox)) return;
            SpeedAmountComboItem item = (SpeedAmountComboItem)((ComboBox)sender).SelectedItem;
            if (item == null || item.CurrentDataType == SpeedAmountComboItem.DataType.EditAmount) return;
            _controlHandler.DoSetAmount(item.DoubleData, true, true);
            // While the list is still open, focus stays with the combo box.
            if (!amountComboBox.DroppedDown) textBoxAmount.Focus();
        }

        private void amountComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!(sender is ComboBox)) return;
            SpeedAmountComboItem item = (SpeedAmountComboItem)((ComboBox)sender).SelectedItem;
            // The edit entry opens the amounts editor as a modal dialog with this control's
            // instrument, subtype, filter and format settings. The text box is refocused only when
            // the dialog returns Abort; any other committed entry refocuses it directly.
            if (item != null && item.CurrentDataType == SpeedAmountComboItem.DataType.EditAmount)
                using (EditAmountsForm form = new EditAmountsForm(Instrument, TradeSubType, OrderTypefilter, UseAdvancedAmountFormats, AmountValueFormat))
                {
                    if (form.ShowDialog() == DialogResult.Abort) textBoxAmount.Focus();
                }
            else
                textBoxAmount.Focus();
        }

        private void textBoxAmount_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt+Down opens the list and moves focus to the combo box. It then returns, so the
            // Down key does not also step the amount.
            if (e.Alt && e.KeyCode == Keys.Down)
            {
                amountComboBox.DroppedDown = true;
                amountComboBox.Focus();
                return;
            }

            // In increment mode the amount snaps to a multiple of the increment and moves one
            // step. Otherwise AmountData supplies the next amount, and stepping down happens only
            // while Amount is above Minimum.
            if (AmountData.GetUseIncrement(AmountValueFormat))
            {
                if (e.KeyCode == Keys.Down) DownButton();
                else if (e.KeyCode == Keys.Up) UpButton();
            }
            else
            {
                if (e.KeyCode == Keys.Down)
                {
                    if (Amount > amountComboBox.Minimum)
                        _controlHandler.DoSetAmount(AmountData.GetNextAmount(Amount, false, AmountValueFormat), true, true);
                }
                else if (e.KeyCode == Keys.Up)
                {
                    _controlHandler.DoSetAmount(AmountData.GetNextAmount(Amount, true, AmountValueFormat), true, true);
                }
            }
        }

        private void UpButton()
        {
            double increment = AmountData.GetIncrement(AmountValueFormat);
            // Rounds down to a multiple of the increment, then adds one increment. With increment
            // 0.5, 1.3 gives about 1.0 + 0.5 = 1.5, and 1.0 gives 1.5. A zero increment makes the
            // modulo NaN, and the result is Minimum + increment.
            double d = Amount - Amount % increment;
            _controlHandler.DoSetAmount((double.IsNaN(d) ? amountComboBox.Minimum : d) + increment, true, true);
        }

        private void DownButton()
        {
            double increment = AmountData.GetIncrement(AmountValueFormat);
            // Rounds up to a multiple of the increment, then subtracts one increment; the outer %
            // turns an exact multiple's remainder into 0. With increment 0.5, 1.3 gives 1.5 - 0.5
            // = 1.0, and 1.0 gives 0.5. A NaN d, as with a zero increment, yields Minimum.
            double d = Amount + (increment - Amount % increment) % increment;
            _controlHandler.DoSetAmount((double.IsNaN(d) ? amountComboBox.Minimum : d - increment), true, true);
        }

        private void textBoxAmount_KeyPress(object sender, KeyPressEventArgs e)
        {
            _controlHandler.HandleKeyPress(e);
        }

        private void textBoxAmount_MouseWheel(object sender, MouseEventArgs e)
        {
            if (AmountData.GetUseIncrement(AmountValueFormat))
            {
                // These are the same stepping rules as the Up/Down keys: a negative delta steps
                // down, a positive delta steps up, and zero does nothing.
                if (e.Delta < 0)
                {
                    DownButton();
                }
                else if (e.Delta > 0)
                {
                    UpButton();
                }
            }
            else
            {
                if (e.Delta < 0)
                {
                    if (Amount > amountComboBox.Minimum)
                        _controlHandler.DoSetAmount(AmountData.GetNextAmount(Amount, false, AmountValueFormat), true, true);
                }
                else if (e.Delta > 0)
                {
                    _controlHandler.DoSetAmount(AmountData.GetNextAmount(Amount, true, AmountValueFormat), true, true);
                }
            }
        }

        private void textBoxAmount_TextChanged(object sender, EventArgs e)
        {
            _controlHandler.UpdateAmountFromText();
        }

        private void textBoxAmount_LostFocus(object sender, EventArgs e)
        {
            _controlHandler.HandleLostFocus();
        }

        private void AdjustWidthComboBox_DropDown(object sender, EventArgs e)
        {
            if (!(sender is AmountComboBox)) return;
            AmountComboBox cb = (AmountComboBox)sender;
            // Starting from the combo's own width keeps the list at least as wide as the box. Each
            // entry's Display text is measured in the font the combo uses for that entry's data
            // type.
            int maxWidth = cb.Width;
            Graphics g = cb.CreateGraphics();
            foreach (var item in cb.Items)
            {
                SpeedAmountComboItem st = item as SpeedAmountComboItem;
                if (st != null)
                {
                    Font normal = null;
                    try
                    {
                        TextFormatFlags tf;
                        Font f = cb.GetFontAndFormatFlags(st.CurrentDataType, out normal, out tf);
                        if (f != null)
                        {
                            int w = (int)g.MeasureString(st.Display, f).Width + 1; // +1 for borders
                            if (maxWidth < w) maxWidth = w;
                        }
                    }
                    finally
                    {
                        // The font handed out through the normal parameter is disposed after each
                        // item, even if measuring throws.
                        if (normal != null)
                            normal.Dispose();
                    }
                }
            }
            cb.DropDownWidth = maxWidth;
        }
        #endregion

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // Window focus is forwarded to the text box, by making it the active control when
                // none is set or by focusing it directly. The message is not passed on to the base
                // class.
                case 0x7: //WM_SETFOCUS
                    if (ActiveControl == null)
                        ActiveControl = textBoxAmount;
                    else
                        textBoxAmount.Focus();
                    break;
                case 0x8: //WM_KILLFOCUS
                    DefWndProc(ref m);
                    break;
                case 0x20A: //WM_MOUSEWHEEL
                    // Wheel messages reaching the UserControl itself are dropped; stepping comes
                    // from the text box's MouseWheel handler.
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            amountComboBox = new AmountComboBox();
            textBoxAmount = new TextBoxPlus();
            SuspendLayout();
            // 
            // amountComboBox
            // 
            amountComboBox.Dock = DockStyle.Fill;
            amountComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            amountComboBox.FormattingEnabled = true;
            amountComboBox.Location = new Point(0, 0);
            amountComboBox.MaxDropDownItems = 12;
            amountComboBox.Name = "amountComboBox";
            amountComboBox.RightToLeft = RightToLeft.No;
            amountComboBox.Size = new Size(104, 21);
            amountComboBox.TabIndex = 0;
            amountComboBox.TabStop = false;
            amountComboBox.SelectionChangeCommitted += amountComboBox_SelectionChangeCommitted;
            amountComboBox.SelectedValueChanged += amountComboBox_SelectedValueChanged;
            // 
            // textBoxAmount
            // 
            textBoxAmount.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxAmount.BorderStyle = BorderStyle.None;
            textBoxAmount.Location = new Point(3, 3);
            textBoxAmount.Name = "textBoxAmount";
            textBoxAmount.SelectOnFocus = true;
            textBoxAmount.Size = new Size(67, 13);
            textBoxAmount.TabIndex = 0;
            textBoxAmount.TabStop = false;
            textBoxAmount.TextAlign = HorizontalAlignment.Right;
            textBoxAmount.TextChanged += textBoxAmount_TextChanged;
            textBoxAmount.MouseWheel += textBoxAmount_MouseWheel;
            textBoxAmount.KeyDown += textBoxAmount_KeyDown;
            textBoxAmount.KeyPress += textBoxAmount_KeyPress;
            textBoxAmount.LostFocus += textBoxAmount_LostFocus;
            // 
            // AmountUpdownCombo
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(textBoxAmount);
            Controls.Add(amountComboBox);
            ImeMode = ImeMode.Disable;
            Margin = new Padding(0);
            Name = "AmountUpdownCombo";
            Size = new Size(104, 21);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private IContainer components;
        private AmountComboBox amountComboBox;
        /// <summary>
        /// The text box is added to Controls before the combo box, which puts it in front in
        /// z-order, over the combo's edit area. It is borderless, right-aligned and selects its
        /// text on focus.
        /// </summary>
        private TextBoxPlus textBoxAmount;
    }
}
