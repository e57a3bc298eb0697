/*
 * Passes an IPrice straight to Formatting.FormatPrice and ignores the row; the base class already
 * turns null values into null.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Components;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class IPriceFormatter : PositionPropertyFormatter<IPrice>
    {
        protected override object FormatValue(IPrice propertyValue, IPositionModelItem modelItem)
        {
            return Formatting.FormatPrice(propertyValue);
        }
    }

}
