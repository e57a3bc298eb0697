/*
 * Formats an integer amount for a grid cell in the current culture: below 10,000 it is shown whole
 * with group separators, and larger values are rounded to three significant figures and shown in
 * thousands with "k" or millions with "m", so 12,345 becomes "12.3 k" and 1,234,567 becomes "1.23
 * m". A null value stays null.
 */
using System;
using System.Globalization;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    internal class MarketDepthAmountFormatter : IGridItemPropertyFormatter
    {
        public object FormatValue(object propertyValue, object modelItem) 
        {
            if (propertyValue == null)
                return null;

			var number = (int)propertyValue;
			var culture = CultureInfo.CurrentCulture;

			if (number >= 1000000)
			{
				var shortNumber = ReduceToSignificantFigures(number, 3);

				shortNumber /= 1000000;

				return string.Format(culture, "{0:#,0.###} m", shortNumber);
			}
			if (number >= 10000)
			{

				var shortNumber = ReduceToSignificantFigures(number, 3);

				shortNumber /= 1000;

				return string.Format(culture, "{0:#,0.###} k", shortNumber);
			}

			return string.Format(culture, "{0:#,0}", number);
		}

		static double ReduceToSignificantFigures(double d, int digits)
		{
			// Scale is the next power of ten above d: for 12,345 it is 100,000, so 0.12345 rounds
			// to 0.123 and scales back to 12,300.
			double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(d))) + 1);
			return scale * Math.Round(d / scale, digits);
		}
	}
}
