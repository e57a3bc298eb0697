/*
 * A strategy variant that falls back to the last known amount when text cannot be parsed, and
 * treats blank text as 0 when editing ends.
 */
using System;
using System.Globalization;

namespace Dalneza.FrontEnd.ClientStation.Controls.Amount
{
    internal class RollbackAmountStrategy : AmountStrategy
    {
        /// <summary>
        /// The last stored or parsed amount, which is 0 until a value arrives.
        /// </summary>
        private double _default;

        public RollbackAmountStrategy(IAmountControlHandler handler) : base(handler)
        {
        }

        public override void ValueChanged(double amount)
        {
            _default = amount;
        }

        public override bool TryParseText(string text, bool isDecimal, CultureInfo culture, out double result)
        {
            if (!base.TryParseText(text, isDecimal, culture, out result))
            {
                // Failure is still reported, so UpdateAmountFromText ignores it, but callers that
                // use the result anyway, such as ShowCents, get the previous amount.
                result = _default;
                return false;
            }
            _default = result;
            return true;
        }

        public override bool TryParseTextFinal(string amountText, bool isDecimal, CultureInfo culture, out double result)
        {
            // Blank text at lost focus becomes EmptyValue and is applied. The base strategy would
            // leave the old amount in place.
            if (String.IsNullOrWhiteSpace(amountText))
            {
                result = AmountControlHandler.EmptyValue;
                return true;
            }
            return TryParseText(amountText, isDecimal, culture, out result);
        }
    }
}
