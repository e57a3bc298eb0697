/*
 * Keeps a numeric amount in step with the text of an IAmountUpDown control. Typed text is parsed
 * through the current AmountStrategy, and the amount is formatted back into the control's text,
 * with or without cents. Every new value passes through DoSetAmount, which clamps it, tells the
 * strategy, refreshes the text when needed and raises AmountChanged. AmountSelected is raised only
 * for changes that do not come through the Amount setter.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Amount
{
	internal class AmountControlHandler : IAmountControlHandler
	{
		private readonly IAmountUpDown _control;
		private CultureInfo _currentCulture = CultureInfo.CurrentCulture;

		/// <summary>
		/// NaN means there is no amount; the text is then empty, or shows a formatted 0 when a
		/// value must be displayed.
		/// </summary>
		private double _amount = Double.NaN;
		private bool _showCents;
		/// <summary>
		/// This nesting counter is above zero while the Amount setter runs, and OnAmountSet checks
		/// it to skip AmountSelected.
		/// </summary>
		private int _codeBasedChange;
        private AmountStrategy _amountStrategy;

        public const double EmptyValue = 0;

	    public event EventHandler AmountChanged;
        public event EventHandler AmountSelected;

		public AmountControlHandler(IAmountUpDown control)
		{
			if (control == null)
				throw new ArgumentNullException("control");
			_control = control;
            // The strategy reads Minimum and Maximum back through this handler when it clamps a
            // value.
            _amountStrategy = new AmountStrategy(this);
		}
        
		public double Minimum
		{
			get { return _control.Minimum; }
		}

		public double Maximum
		{
			get { return _control.Maximum; }
		}

		public double Amount
		{
			get { return _amount; }
			set
			{
				try
				{
					_codeBasedChange++;
					DoSetAmount(value, false, true);
				}
				finally
				{
					_codeBasedChange--;
				}
			}
		}

		internal bool ShowCents
		{
			get { return _showCents; }
			set
			{
				if (_showCents == value) return;
				_showCents = value;
				// The text is reformatted for the new mode, then reparsed so the amount matches
				// what is shown. The parse result is used even when parsing fails, which gives NaN
				// with the base strategy or the last value with RollbackAmountStrategy.
				UpdateTextFromAmount(true);
				double result;
				TryParseText(out result);
				Amount = result;
			}
		}
        
        public AmountStrategy AmountStrategy
        {
            get { return _amountStrategy; }
            set
            {
                _amountStrategy = value;
                UpdateTextFromAmount(true);
            }
        }
        
		public void UpdateAmountFromText()
		{
            double result;
            bool canBeApplied = TryParseText(out result);
            if (canBeApplied)
            {
                DoSetAmount(result, false, false);
            }
		}

        public void SetCulture(CultureInfo culture)
        {
            _currentCulture = culture;
            UpdateTextFromAmount(true);
        }


		internal void HandleKeyPress(KeyPressEventArgs e)
		{
			// A key that is not a digit, separator, Backspace or Enter, pressed without Ctrl or
			// Alt, is swallowed and tried as a scale suffix on the current text: "5" followed by
			// 'k' gives 5000. A key that is no suffix, or text that does not parse, gives a beep.
			if (!_amountStrategy.IsAmountChar(e.KeyChar, _currentCulture) &&
				e.KeyChar != (int)Keys.Back &&
				e.KeyChar != '\r' &&
                (Control.ModifierKeys & (Keys.Control | Keys.Alt)) == Keys.None)
			{
				e.Handled = true;
				double result;
                if (_amountStrategy.TryParseMultiply(_control.AmountText, e.KeyChar,
                    NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, _currentCulture, out result))
				{
					DoSetAmount(result, false, true);
					_control.SelectText();
				}
				else
				{
					NativeMethods.MessageBeep(NativeMethods.MessageBeepType.Default);
				}
			}
		}

		internal void HandleLostFocus()
		{
            double result;
            bool canBeApplied = TryParseTextFinal(out result);
            if (canBeApplied)
            {
                // Without cents the final value is truncated toward zero, so 12.7 becomes 12.
                DoSetAmount(double.IsNaN(result) || ShowCents ? result : (long) result, false, false);
            }

			// This runs even when parsing fails, so an empty amount shows as a formatted 0 once
			// focus leaves.
			UpdateTextFromAmount(true);
		}

		internal void UpdateTextFromAmount(bool mustDisplayValue)
		{
			string text;
			if (Double.IsNaN(Amount))
				text = mustDisplayValue ? Formatting.FormatAmount(0) : string.Empty;
			else
				text = GetFormattedAmount(Amount);
			// The text is written only when it differs, so identical text is not reset.
			if (!String.Equals(_control.AmountText, text))
				_control.AmountText = text;
		}

		private string GetFormattedAmount(double amount)
		{
			return !ShowCents
				? Formatting.FormatAmount(amount)
				: Formatting.FormatCurrency(amount, null, false);
		}

		private bool TryParseText(out double result)
		{
            return _amountStrategy.TryParseText(_control.AmountText, ShowCents, _currentCulture, out result);
		}

        private bool TryParseTextFinal(out double result)
        {
            return _amountStrategy.TryParseTextFinal(_control.AmountText, ShowCents, _currentCulture, out result);
        }

		public void DoSetAmount(double amount, bool useMinimum, bool isTextUpdateNeeded)
		{
            // Every call in this handler passes useMinimum false, so the lower bound is EmptyValue
            // (0) rather than Minimum.
            var newAmount = _amountStrategy.CheckMaximumAndMinimum(amount, useMinimum);
            bool maximumOrMinimumWasReached = newAmount != amount;
            amount = newAmount;

            // Without cents, a code-side set that would only drop the fraction of the current
            // value is ignored. With _amount 12.5, setting 12 returns here and keeps 12.5.
            if (!ShowCents & isTextUpdateNeeded)
                if (amount == (long)_amount && _amount != (long)_amount) return;

		    // A clamped value is applied even when it equals _amount, so the text is rewritten to
		    // show the clamped number.
		    if ((amount != _amount) || maximumOrMinimumWasReached)
			{
				// Because NaN != NaN is true, this check stops repeated updates and events while
				// the field stays empty.
				if (!(Double.IsNaN(amount) && Double.IsNaN(_amount)))
				{
					_amount = amount;
                    _amountStrategy.ValueChanged(amount);
					// The text is refreshed for code-side sets and for clamped values; otherwise
					// the user's own typing stays as it is.
					if (isTextUpdateNeeded || maximumOrMinimumWasReached)
					{
						UpdateTextFromAmount(false);
					}
					OnAmountSet();
				}
			}
		}

		private void OnAmountSet()
		{
			if (_codeBasedChange == 0)
				OnAmountSelected();
			OnAmountChanged();
		}

        private void OnAmountSelected()
        {
            AmountSelected.SafeInvoke(this, EventArgs.Empty);
        }

		private void OnAmountChanged()
		{
			AmountChanged.SafeInvoke(this, EventArgs.Empty);
		}
	}
}
