/*
 * Turns account amounts into currency text and a display color. Decimals are kept only when forced
 * or when the magnitude is below one billion. Negative amounts use the resource color for negative
 * numbers, and all others use the system window-text color.
 */
using System;
using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents
{
    public static class AccountToolbarUtil
    {
        public static string FormatCurrency(double value, bool forceShowDecimals = false)
        {
            bool noDecimals = !forceShowDecimals && !ShowDecimals(value);
            string formattedValue = Formatting.FormatCurrency(value, "", noDecimals);
            return formattedValue;
        }

        public static Color GetValueColor(double value)
        {
            if(value < 0)
            {
                return ClientStation.Resources.GetColor(ColorType.NegativeNumber);
            }

            return SystemColors.WindowText;
        }

        private static bool ShowDecimals(double value)
        {
            // For 2.5E+9 this gives false, so decimals are dropped unless the caller forces them.
            // A NaN value also gives false, because comparisons with NaN are false.
            bool showDecimal = (Math.Abs(value) < 1E+9);
            return showDecimal;
        }
    }
}
