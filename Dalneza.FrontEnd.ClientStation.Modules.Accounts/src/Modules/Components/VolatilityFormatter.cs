/*
 * Shows volatility as a percentage through FormatPercent with true as its flag. NaN returns null,
 * leaving the cell blank.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class VolatilityFormatter : PositionPropertyFormatter<double>
    {
        protected override object FormatValue(double propertyValue, IPositionModelItem modelItem)
        {
            return double.IsNaN(propertyValue) ? null : Formatting.FormatPercent(propertyValue, true);
        }
    }
}
