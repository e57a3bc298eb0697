/*
 * Formats only the numeric Value of an IPrice through a percentage-enabled PriceFormatter, so
 * decimals and flags come from the row and its instrument.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Components;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class IPriceValueFormatter : PositionPropertyFormatter<IPrice>
    {
        private readonly PriceFormatter _priceFormatter = new PriceFormatter(true);

        protected override object FormatValue(IPrice propertyValue, IPositionModelItem modelItem)
        {
            return _priceFormatter.FormatValue(propertyValue.Value, modelItem);
        }
    }
}
