/*
 * Formats a double rate with a fixed eight decimals, whatever the instrument; a NaN rate yields
 * null instead of text.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Components;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class ConversionRateFormatter : PositionPropertyFormatter<double>
    {
        protected override object FormatValue(double price, IPositionModelItem modelItem)
        {
            if(double.IsNaN(price))
            {
                return null;
            }

            return Formatting.FormatPrice(price, 8);
        }
    }
}
