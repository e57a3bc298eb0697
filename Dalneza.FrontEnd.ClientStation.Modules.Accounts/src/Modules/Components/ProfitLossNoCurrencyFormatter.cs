/*
 * Sends profit or loss through FormatCurrency with an empty currency code and true as the last
 * argument. NaN returns null, so the cell stays blank.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class ProfitLossNoCurrencyFormatter : PositionPropertyFormatter<double>
    {
        protected override object FormatValue(double profitLoss, IPositionModelItem modelItem)
        {
            if (double.IsNaN(profitLoss)) return null;

            return Formatting.FormatCurrency(profitLoss, string.Empty, true);
        }
    }
}
