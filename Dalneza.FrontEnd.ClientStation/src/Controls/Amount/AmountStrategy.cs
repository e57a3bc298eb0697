/*
 * Holds the base parsing and clamping rules that AmountControlHandler delegates to. Subclasses can
 * change how text is read and can react to each stored value through ValueChanged.
 */
using System;
using System.Globalization;

namespace Dalneza.FrontEnd.ClientStation.Controls.Amount
{
	internal class AmountStrategy
	{
        private readonly IAmountControlHandler _handler;
        
		public AmountStrategy(IAmountControlHandler handler)
		{
            if (handler == null)
                throw new ArgumentNullException("handler");
            _handler = handler;
		}

		public virtual bool TryParseText(string text, bool isDecimal, CultureInfo culture, out double result)
		{
			result = Double.NaN;
			try
			{
				// Empty text fails and leaves result as NaN.
				if (String.IsNullOrEmpty(text)) return false;
				
				// Without decimals only group separators are accepted, so "1.5" fails unless it
				// ends in a suffix, which AmountParser lets through with a decimal point.
				NumberStyles style = isDecimal
					? NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands
					: NumberStyles.AllowThousands;
				text = text.Trim();
                
                // A leading group separator is dropped, so ",500" is read as "500" in a culture
                // that groups with commas.
                text = ProcessText(text, culture);

				return AmountParser.TryParse(text, style, culture, out result);
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

        public virtual bool TryParseTextFinal(string amountText, bool isDecimal, CultureInfo culture, out double result)
		{
		    return TryParseText(amountText, isDecimal, culture, out result);
		}

        private static string ProcessText(string text, CultureInfo culture)
        {
            string groupSeparator = culture.NumberFormat.NumberGroupSeparator;
            if (text.StartsWith(groupSeparator))
                text = text.Substring(groupSeparator.Length, text.Length - groupSeparator.Length);
            return text;
        }

        public virtual void ValueChanged(double amount)
        {}

        public double CheckMaximumAndMinimum(double amount, bool useMinimum)
        {
            if (Double.IsNaN(amount)) return amount;
            // NaN passes through unclamped. Any other value is limited to Minimum (or EmptyValue)
            // and Maximum: with Maximum 1000 and useMinimum false, 1500 becomes 1000 and -5
            // becomes 0.
            return Math.Min(_handler.Maximum, Math.Max(amount, useMinimum ? _handler.Minimum : AmountControlHandler.EmptyValue));
        }

        public bool TryParseMultiply(string amountText, char multiplier, NumberStyles styles, CultureInfo culture, out double amount)
        {
            // This fails when the text does not parse. It also fails when the key is no suffix,
            // though amount then still holds the parsed value.
            return AmountParser.TryParse(amountText, styles, culture, out amount) && AmountParser.TryMultiply(multiplier, ref amount);
        }
        
        public bool IsAmountChar(char keyChar, CultureInfo info)
        {
            // Separators are compared as whole strings, so a culture whose separator is longer
            // than one character never matches a single key.
            string charString = keyChar.ToString(info).ToLower(info);
            return Char.IsDigit(keyChar) ||
                charString.Equals(info.NumberFormat.NumberGroupSeparator) ||
                charString.Equals(info.NumberFormat.NumberDecimalSeparator);
        }
	}
}
