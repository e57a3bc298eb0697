/*
 * Shows profit or loss as a currency amount in the position's instrument currency code. A NaN
 * value returns null and leaves the cell blank.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class ProfitLossFormatter : PositionPropertyFormatter<double>
    {
        protected override object FormatValue(double profitLoss, IPositionModelItem modelItem)
        {
            if (double.IsNaN(profitLoss)) return null;

            return Formatting.FormatCurrency(profitLoss, modelItem.InstrumentCurrencyCode, true);
        }
    }
}
