/*
 * Extends the numeric up-down box so that stepping snaps to multiples of the increment and the
 * mouse wheel steps once per full notch. Typed text is kept as entered while it is checked against
 * the range. OnTextChanged sets UpdatingText around its work, so UpdateEditText, when the base
 * class calls it, restores the raw text instead of reformatting it. The formatted value is written
 * back only on focus loss or through ForceDisplayRefresh.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    using System;
    using System.Windows.Forms;

    public class NumericSpinControl : NumericUpDown
    {
        private string _text;

        public bool UpdatingText { get; set; }

        public NumericSpinControl()
        {
            // Double buffering is turned on for the control and for each child except the text
            // box.
            this.SetStyle(ControlStyles.UserPaint 
                      | ControlStyles.ResizeRedraw
                      | ControlStyles.AllPaintingInWmPaint
                      | ControlStyles.OptimizedDoubleBuffer, true);
            DoubleBuffered = true;
            foreach (Control control in Controls)
            {
                if (control is TextBox)
                    continue;
                UIHelper.SetDoubleBufferOnControl(control, true);
            }
        }

        public void ForceDisplayRefresh()
        {
            SetText();
        }

        private void SetText()
        {
            // Formats with group separators and DecimalPlaces decimals; for example, 1234.5 with 2
            // places shows 1,234.50 under a culture using comma grouping.
            Text = Value.ToString("N" + DecimalPlaces);
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            SetText();
            base.OnLostFocus(e);
        }

        public override void UpButton()
        {
            // Increments below 1 are raised to 1 for snapping. Off-grid values move to the next
            // multiple: Value 7 with Increment 5 gives 7 % 5 = 2 and delta 5 - 2 = 3, so 10. For
            // Value -7 the remainder -2 is normalised to 3, giving delta 2 and -5. On-grid values
            // take a normal base step.
            decimal increment = Math.Max(Increment, 1);

            if (Value % increment != 0)
            {
                decimal delta = increment - ((Value % increment) + increment) % increment;

                if (Value + delta <= Maximum)
                {
                    Value += delta;
                }
                else
                {
                    Value = Maximum;
                }
            }
            else
            {
                base.UpButton();
            }
        }

        public override void DownButton()
        {
            decimal increment = Math.Max(Increment, 1);

            if (Value % increment != 0)
            {
                // Distance down to the previous multiple: Value 7 with Increment 5 gives delta 2,
                // so 5; Value -7 gives delta 3, so -10. The result is clamped to Minimum.
                decimal delta = ((Value % increment) + increment) % increment;

                if (Value - delta >= Minimum)
                {
                    Value -= delta;
                }
                else
                {
                    Value = Minimum;
                }
            }
            else
            {
                base.DownButton();
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // when decimal places is 0, do not allow any inputs except numberic and control keys
            if (DecimalPlaces == 0 && (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar)))
            {
                e.Handled = true;
            }

            base.OnKeyPress(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            try
            {
                // Set before ParseEditText, so UpdateEditText puts back the text being typed
                // instead of the formatted value.
                UpdatingText = true;
                _text = Text;
                ParseEditText();
                // Clearing the box sets Value to Minimum but leaves the text blank; text outside
                // the range is replaced by the bound it crossed.
                if (Text == string.Empty)
                {
                    Value = Minimum;
                    Text = string.Empty;
                }
                else
                {
                    decimal val;
                    if (decimal.TryParse(Text, out val))
                    {
                        if (val < Minimum)
                        {
                            Text = Minimum.ToString();
                        }
                        else if (val > Maximum)
                        {
                            Text = Maximum.ToString();
                        }
                    }
                }

                base.OnTextChanged(e);
            }
            finally
            {
                UpdatingText = false;
            }
        }

        protected override void UpdateEditText()
        {
            if (UpdatingText)
            {
                Text = _text;
            }
            else
            {
                base.UpdateEditText();
            }
        }

        protected override void WndProc(ref Message m)
        {
            // These constants are defined in Winuser.h
            const int WM_MOUSEWHEEL = 0x20A;
            const short WHEEL_MAX_DELTA = 120;
            switch (m.Msg)
            {
                case WM_MOUSEWHEEL:
                    // The high word of WParam is the signed wheel delta, where one notch is 120.
                    int delta = (int)m.WParam.ToInt64() >> 16;

                    if (Math.Abs(delta) >= WHEEL_MAX_DELTA)
                    {
                        if (delta < 0)
                        {
                            DownButton();
                        }
                        else
                        {
                            UpButton();
                        }
                    }
                    // Do not call base if (Math.Abs(delta < WHEEL_MAX_DELTA), this will ensure that the event is not bubbled up 
                    break;

                default:
                    base.WndProc(ref m);
                    break;
            }
        }
    }
}
