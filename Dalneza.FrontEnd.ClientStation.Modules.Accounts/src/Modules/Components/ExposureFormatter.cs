/*
 * Shows a position's exposure as a currency amount in the position's exposure currency code, and
 * returns null, leaving the cell empty, when the value is NaN.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class ExposureFormatter : PositionPropertyFormatter<double>
    {
        protected override object FormatValue(double exposure, IPositionModelItem modelItem)
        {
            if (double.IsNaN(exposure)) return null;

            return Formatting.FormatCurrency(exposure, modelItem.ExposureCurrencyCode, true);
        }
    }
}
