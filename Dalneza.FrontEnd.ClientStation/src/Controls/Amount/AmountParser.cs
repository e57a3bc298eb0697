/*
 * Parses amount text that may end in a scale suffix (H/h for 100, K/k or T/t for 1000, M/m for
 * 1000000) and applies that scale to the parsed number.
 */
using System;
using System.Globalization;

namespace Dalneza.FrontEnd.ClientStation.Controls.Amount
{
	internal static class AmountParser
	{
		private const int HundredMultiplier = 100;
		private const int MillionMultiplier = 1000000;
		private static readonly decimal DefaultMultiplier = 1;
		private const int ThousandMultiplier = 1000;

		/// <summary>
		/// Returns true only when the symbol is a suffix. The result is then rounded and scaled;
		/// otherwise it is left unchanged.
		/// </summary>
		public static bool TryMultiply(char symbol, ref double result)
		{
			int multiply;
			if (GetMultiplier(symbol, out multiply))
			{
				if (multiply != DefaultMultiplier)
				{
					MultiplyInternal(ref result, multiply);
					return true;
				}
			}
			return false;
		}

        public static bool TryParse(string input, NumberStyles numberStyles, IFormatProvider provider, out Double result)
		{
		    result = double.NaN;
            if (string.IsNullOrWhiteSpace(input))
                return false;
            
            int lastIndex = input.Length - 1;
		    char lastChar = input[lastIndex];
		    int multiplier;
		    if (GetMultiplier(lastChar, out multiplier))
		    {
		        // The suffix is cut off and decimals are allowed, so "2.5m" gives 2500000 even
		        // when the caller's styles have no decimal point.
		        input = input.Substring(0, lastIndex);
		        numberStyles |= NumberStyles.AllowDecimalPoint;
		    }
            // On failure, Double.TryParse leaves result at 0, not NaN.
            if (!Double.TryParse(input, numberStyles, provider, out result))
                return false;
			if (multiplier != DefaultMultiplier)
				MultiplyInternal(ref result, multiplier);
			return true;
		}

		private static void MultiplyInternal(ref double result, int multiplier)
		{
			// The number of decimals kept before scaling equals the suffix's power of ten: 2 for
			// hundred, 3 for thousand and 6 for million.
			int roundPrecision = (int)Math.Log10(multiplier);
			result = Rounding.RoundToDecimals(result, roundPrecision);
			result = result * multiplier;
		}

        private static bool GetMultiplier(char lastChar, out int multiplier)
        {
            switch (lastChar)
            {
                case 'H':
                case 'h':
                    multiplier = HundredMultiplier;
                    return true;
                case 'K':
                case 'k':
                case 'T':
                case 't':
                    multiplier = ThousandMultiplier;
                    return true;
                case 'M':
                case 'm':
                    multiplier = MillionMultiplier;
                    return true;
                default:
                    multiplier = (int)DefaultMultiplier;
                    return false;
            }
        }
	}
}
