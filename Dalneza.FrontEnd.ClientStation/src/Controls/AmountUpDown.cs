/*
 * A spinner control for money amounts that swaps the base UpDownBase edit box for a TextBoxPlus
 * built from it and hands parsing, formatting and key handling to an AmountControlHandler. The
 * constructor creates the handler first, because ShowCents and Amount delegate to it, then hides
 * the original box and copies its size and location to the visible replacement. Edits reach the
 * handler through the OnChanged, key-press and lost-focus overrides, and the handler's events are
 * re-raised as this control's AmountChanged and AmountSelected. The up and down buttons and the
 * mouse wheel compute the next amount, either by snapping to Increment or by asking AmountData,
 * and then pass it to the handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Amount;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary> Windows Control for entering and displaying money amounts.  </summary>
    [DefaultProperty("Amount")]
    [DefaultEvent("AmountSelected")]
    public class AmountUpDown : UpDownBase, IAmountUpDown
    {
        /// <summary>
        /// Used as the designer default for Increment, and it matches the initial value of
        /// _increment.
        /// </summary>
        public const double DefaultIncrement = 1.0;
        private readonly AmountControlHandler _controlHandler;
        private readonly TextBoxPlus _theNewTextBox;
        private readonly TextBox _theOriginalTextBox;

        private AmountData _amountData;
        private double _increment = 1;
        /// <summary>
        /// Matches the DefaultValue attribute on Maximum, so the designer does not serialize an
        /// unchanged maximum.
        /// </summary>
        private double _maximum = 100000000000;
        private double _minimum;
        /// <summary>
        /// Flags value: the Focus bit drives SelectOnFocus on the inner box, and the ButtonsKeys
        /// bit decides whether a spin selects all text.
        /// </summary>
        private UpDownSelectionMode _selectionMode = UpDownSelectionMode.FocusAndShortcutKeys;

        public AmountUpDown()
        {
            _controlHandler = new AmountControlHandler(this);
            _controlHandler.AmountChanged += ControlHandlerAmountChanged;
            _controlHandler.AmountSelected += ControlHandlerAmountSelected;
            SetStyle(ControlStyles.ResizeRedraw, true);
            DoubleBuffered = true;
            AmountInputFormat = AmountInputFormat.BaseUnits;
            // Turns on double buffering for each child the base class has created by this point,
            // which includes the original edit box.
            foreach (Control ctrl in Controls)
                UIHelper.SetDoubleBufferOnControl(ctrl, true);

            TextAlign = HorizontalAlignment.Right;
            ImeMode = ImeMode.Disable;


            // If no TextBox child exists, no replacement is made and _theNewTextBox stays null,
            // which is why Text and SelectionMode check it.
            _theOriginalTextBox = GetTextBox();

            if (_theOriginalTextBox != null)
            {
                var newTextBox = new TextBoxPlus();
                newTextBox.Clone(_theOriginalTextBox);

                // At construction _selectionMode still holds its field default, and the
                // SelectionMode setter keeps this flag in step afterwards.
                newTextBox.SelectOnFocus = (_selectionMode & UpDownSelectionMode.Focus) != 0;

                newTextBox.KeyDown += OnTextBoxKeyDown;
                newTextBox.KeyPress += OnTextBoxKeyPress;
                newTextBox.LostFocus += OnTextBoxLostFocus;
                newTextBox.Resize += OnTextBoxResize;
                newTextBox.TextChanged += OnTextBoxTextChanged;

                Controls.Add(newTextBox);
                // Docked after the spinner, so a docked box (Mono's is docked Fill) is not laid under it.
                newTextBox.BringToFront();

                // The original stays in Controls, so the base layout still sizes and places it,
                // and its SizeChanged and LocationChanged events are copied to the new box.
                _theOriginalTextBox.SendToBack();
                _theOriginalTextBox.Visible = false;
                _theOriginalTextBox.SizeChanged += UpDownEdit_SizeChanged;
                _theOriginalTextBox.LocationChanged += UpDownEdit_LocationChanged;

                _theNewTextBox = newTextBox;
            };
        }

        #region Events

        /// <summary> Occurs when the amount changes. </summary>
        [Category("Behavior")]
        public event EventHandler AmountChanged;

        /// <summary> Occurs when an amount is selected. </summary>
        [Category("Behavior")]
        public event EventHandler AmountSelected;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the amount control handler.
        /// </summary>
        /// <value>The amount control handler.</value>
        [Browsable(false), Bindable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal IAmountControlHandler ControlHandler
        {
            get
            {
                return _controlHandler;
            }
        }

        /// <summary> Gets or sets the text associated with this control. </summary>
        [Browsable(false), Bindable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get
            {
                // Text reads and writes the visible replacement, not the hidden original box.
                if (_theNewTextBox == null)
                    return string.Empty;
                return _theNewTextBox.Text;
            }
            set
            {
                if (_theNewTextBox != null)
                    _theNewTextBox.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the amount set by the amount being controlled by the AmountUpDown control.
        /// </summary>
        /// <value>The amount.</value>
        [Category("Data")]
        [DefaultValue(0D)]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Amount
        {
            get
            {
                // A NaN amount from the handler is reported as 0, so callers of Amount never see
                // NaN.
                return (!double.IsNaN(_controlHandler.Amount)) ? _controlHandler.Amount : 0;
            }
            set
            {
                _controlHandler.Amount = value;
            }
        }

        /// <summary>
		/// Gets or sets the formatted text of the amount control.
		/// </summary>
		/// <value>The amount text.</value>
		public string AmountText {
			get {
				return Text;
			}
			set {
				// Unlike the plain Text setter, this raises ChangingText first, so UpDownBase does
				// not count the resulting text change as a user edit.
				ChangeText(value);
			}
		}

        /// <summary> Gets or sets the amount to increment when using the arrow keys or buttons. </summary>
        [Category("Data"), DefaultValue(DefaultIncrement)]
        public double Increment
        {
            get
            {
                return _increment;
            }
            set
            {
                _increment = value;
            }
        }

        /// <summary> Gets the data used by the amount control. </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AmountData AmountData
        {
            get
            {
                return _amountData ?? AmountData.Empty;
            }
            set
            {
                _amountData = value;
            }
        }

        /// <summary> Gets or sets the minimum amount. </summary>
        [Category("Data"), DefaultValue(0D)]
        public double Minimum
        {
            get
            {
                // Without cents the minimum is rounded half away from zero, so 2.5 becomes 3 and
                // -2.5 becomes -3.
                if (!double.IsNaN(_minimum) && !ShowCents)
                    return Math.Round(_minimum, 0, MidpointRounding.AwayFromZero);
                return _minimum;
            }
            set
            {
                _minimum = value;
            }
        }

        /// <summary> Gets or sets the maximum amount. </summary>
        [Category("Data"), DefaultValue(100000000000D)]
        public double Maximum
        {
            get
            {
                // Without cents the maximum is truncated toward zero by the long cast rather than
                // rounded, so 99.99 becomes 99.
                if (!double.IsNaN(_maximum) && !ShowCents)
                    return (long)_maximum;
                return _maximum;
            }
            set
            {
                _maximum = value;
            }
        }

        /// <summary> Gets or sets whether the Amount/AmountText includes cents. </summary>
        [Category("Appearance"), DefaultValue(false)]
        public bool ShowCents
        {
            get
            {
                return _controlHandler.ShowCents;
            }
            set
            {
                _controlHandler.ShowCents = value;
            }
        }

        /// <summary> Gets or sets the selection mode of the amount control. </summary>
        [Category("Behavior"), DefaultValue(typeof(UpDownSelectionMode), "FocusAndShortcutKeys")]
        public UpDownSelectionMode SelectionMode
        {
            get
            {
                return _selectionMode;
            }
            set
            {
                _selectionMode = value;
                // The ButtonsKeys bit needs no update here because UpButton and DownButton read
                // _selectionMode on every spin.
                if (_theNewTextBox != null)
                    _theNewTextBox.SelectOnFocus = (_selectionMode & UpDownSelectionMode.Focus) != 0;
            }
        }

        /// <summary> Gets or sets the format of the amount when it is in a editing mode. </summary>
        [Category("Behavior"), DefaultValue(typeof(AmountInputFormat), "BaseUnits")]
        public AmountInputFormat AmountInputFormat { get; set; }

        #endregion

        /// <summary> Force a refresh of the display of AmountUpDown. </summary>
        public void ForceDisplayRefresh()
        {
            // The refresh is done by re-applying the current culture to the handler.
            _controlHandler.SetCulture(CultureInfo.CurrentCulture);
        }

        private void ChangeText(string formattedText) {
            // tell underlying system it is changing the text
			ChangingText = true;
			// actually change the text
			Text = formattedText;
		}
		/// <summary>
		/// Explicit IAmountUpDown member that selects all text in the visible replacement box.
		/// </summary>
		void IAmountUpDown.SelectText() {
			_theNewTextBox.SelectAll();
		}
        /// <summary> Returns a reference to the TextBox from the collection of child controls. Returns null if no existing TextBox. </summary>
        protected virtual TextBox GetTextBox()
        {
            TextBox textBox = null;
            // Returns the first TextBox in Controls order and ignores any later ones.
            foreach (Control ctrl in Controls)
            {
                if (ctrl is TextBox)
                {
                    textBox = ctrl as TextBox;
                    break;
                }
            }
            return textBox;
        }

        private void UpDownEdit_SizeChanged(object sender, EventArgs e)
        {
            // A docked box (Mono's is docked Fill) is sized by the layout, not by the hidden one.
            if (_theOriginalTextBox != null && _theNewTextBox.Dock == DockStyle.None)
                _theNewTextBox.Size = _theOriginalTextBox.Size;
        }

        /// <summary>
        /// Unlike the size handler, the location follows the hidden box whatever the Dock setting
        /// of the new box.
        /// </summary>
        private void UpDownEdit_LocationChanged(object sender, EventArgs e)
        {
            if (_theOriginalTextBox != null)
                _theNewTextBox.Location = _theOriginalTextBox.Location;
        }

        #region Event Handlers

        private void ControlHandlerAmountChanged(object sender, EventArgs e)
        {
            // Re-raised with this control as the sender, so subscribers see the AmountUpDown
            // rather than the handler.
            AmountChanged.SafeInvoke(this, e);
        }

        private void ControlHandlerAmountSelected(object sender, EventArgs e)
        {
            AmountSelected.SafeInvoke(this, e);
        }

        #endregion

        #region Overriden Members

        protected override void OnImeModeChanged(EventArgs e) {
			// Setting ImeMode here raises this method again, and that second pass finds Disable
			// and goes straight to the base.
			if(ImeMode.Disable != ImeMode)
				ImeMode = ImeMode.Disable;
			base.OnImeModeChanged(e);
		}

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // The handler is told when the control loses focus and also when the inner box does,
            // through OnTextBoxLostFocus.
            _controlHandler.HandleLostFocus();
        }

        protected override void OnChanged(object source, EventArgs e)
        {
            base.OnChanged(source, e);
            // The base runs first, then the handler parses the current text into its amount.
            _controlHandler.UpdateAmountFromText();
        }

        protected override void OnTextBoxKeyPress(object source, KeyPressEventArgs e)
        {
            base.OnTextBoxKeyPress(source, e);
            // The handler receives the same event args after the base, so it sees any Handled flag
            // the base has set.
            _controlHandler.HandleKeyPress(e);
        }

        #region IUpDownControl members

        public override void UpButton()
        {
            double amount;
            // The Increment path is used when there is no AmountData or AmountData says to use
            // increments for the current input format; otherwise AmountData supplies the next
            // value.
            if (AmountData == AmountData.Empty || AmountData.GetUseIncrement(AmountInputFormat))
            {
                // Snaps to the multiple below and then adds one step: Amount 7.3 with Increment 5
                // gives 7.3 - 2.3 = 5, then 10, and Amount 10 gives 15. A zero Increment makes the
                // remainder NaN, so the result is Minimum.
                amount = (Amount - (Amount % Increment)); // round down
                amount = ((double.IsNaN(amount)) ? Minimum : amount) + Increment;
            }
            else
            {
                amount = AmountData.GetNextAmount(Amount, true, AmountInputFormat);
            }
            // The handler is called only for a real, different value, so a step that lands on the
            // current amount changes nothing.
            if (!double.IsNaN(amount) && (amount != Amount))
                _controlHandler.DoSetAmount(amount, true, true);
            // Focus goes back to the box after every click, while select-all happens only when the
            // ButtonsKeys bit is set.
            _theNewTextBox.Focus();
            if ((_selectionMode & UpDownSelectionMode.ButtonsKeys) != 0)
                _theNewTextBox.SelectAll();
        }

        public override void DownButton()
        {
            double amount;
            if (AmountData == AmountData.Empty || AmountData.GetUseIncrement(AmountInputFormat))
            {
                // Snaps to the multiple above and then subtracts one step: Amount 7.3 with
                // Increment 5 gives 7.3 + 2.7 = 10, then 5, and Amount 10 stays 10 before becoming
                // 5. With a zero Increment the result is NaN and becomes Minimum.
                amount = (Amount + ((Increment - (Amount % Increment)) % Increment)); // round up
                amount = (double.IsNaN(amount)) ? Minimum : amount - Increment;
            }
            else
            {
                amount = AmountData.GetNextAmount(Amount, false, AmountInputFormat);
            }
            if (!double.IsNaN(amount) && (amount != Amount))
                _controlHandler.DoSetAmount(amount, true, true);
            _theNewTextBox.Focus();
            if ((_selectionMode & UpDownSelectionMode.ButtonsKeys) != 0)
                _theNewTextBox.SelectAll();
        }

        #endregion

        /// <summary>
        /// When the base asks for a refresh of the edit text, the handler formats its current
        /// amount into the box.
        /// </summary>
        protected override void UpdateEditText()
        {
            _controlHandler.UpdateTextFromAmount(true);
        }

        protected override void OnTextBoxLostFocus(object source, EventArgs e)
        {
            base.OnTextBoxLostFocus(source, e);
            _controlHandler.HandleLostFocus();
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_SETFOCUS = 0x0007;
            const int WM_KILLFOCUS = 0x0008;
            const int WM_MOUSEWHEEL = 0x20A;
            switch (m.Msg)
            {
                // Focus that lands on the control itself is passed to the replacement box, either
                // by making it the ActiveControl or by focusing it directly.
                case WM_SETFOCUS:
                    {
                        if (ActiveControl == null)
                            ActiveControl = _theNewTextBox;
                        else
                            _theNewTextBox.Focus();
                        break;
                    }
                case WM_KILLFOCUS:
                    {
                        // Focus loss goes to the default window procedure and skips base.WndProc.
                        DefWndProc(ref m);
                        break;
                    }
                case WM_MOUSEWHEEL:
                    // The signed high word of WParam holds the wheel delta, and 120 is one
                    // standard wheel notch.
                    var delta = ((int)m.WParam.ToInt64() >> 16);
                    // Each message moves at most one step, and partial deltas under one notch are
                    // ignored; the message is not passed on to the base.
                    if (Math.Abs(delta) >= 120)
                    {
                        if (delta < 0)
                            DownButton();
                        else
                            UpButton();
                    }
                    break;
                default:
                    // All other messages get the normal UpDownBase handling.
                    base.WndProc(ref m);
                    break;
            }
        }

        #endregion
    }
}
