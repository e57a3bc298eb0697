/*
 * Shows an option premium as a currency amount in the position's instrument currency code. NaN
 * gives null, so the cell is empty.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class PremiumFormatter : PositionPropertyFormatter<double>
    {
        protected override object FormatValue(double premium, IPositionModelItem modelItem)
        {
            if (double.IsNaN(premium)) return null;

            return Formatting.FormatCurrency(premium, modelItem.InstrumentCurrencyCode, true);
        }
    }
}
