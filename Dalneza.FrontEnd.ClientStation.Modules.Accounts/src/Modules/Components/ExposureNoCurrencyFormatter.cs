/*
 * Formats exposure the same way as the currency variant but passes an empty currency code. A NaN
 * exposure still returns null, so the cell stays blank.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class ExposureNoCurrencyFormatter : PositionPropertyFormatter<double>
    {
        protected override object FormatValue(double exposure, IPositionModelItem modelItem)
        {
            if (double.IsNaN(exposure)) return null;

            return Formatting.FormatCurrency(exposure, string.Empty, true);
        }
    }
}
