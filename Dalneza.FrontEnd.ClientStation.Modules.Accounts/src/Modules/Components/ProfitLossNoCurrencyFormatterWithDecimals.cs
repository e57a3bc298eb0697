/*
 * Works like the no-currency profit/loss formatter but passes false instead of true as the last
 * FormatCurrency argument. NaN still returns null.
 */
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class ProfitLossNoCurrencyFormatterWithDecimals : PositionPropertyFormatter<double>
    {
        protected override object FormatValue(double profitLoss, IPositionModelItem modelItem)
        {
            if (double.IsNaN(profitLoss)) return null;

            return Formatting.FormatCurrency(profitLoss, string.Empty, false);
        }
    }
}
