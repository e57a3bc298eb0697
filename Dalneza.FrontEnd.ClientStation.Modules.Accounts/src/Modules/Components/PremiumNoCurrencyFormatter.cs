/*
 * Formats the premium like PremiumFormatter but passes an empty currency code. A NaN premium
 * returns null, so the cell stays blank.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class PremiumNoCurrencyFormatter : PositionPropertyFormatter<double>
    {
        protected override object FormatValue(double premium, IPositionModelItem modelItem)
        {
            if (double.IsNaN(premium)) return null;

            return Formatting.FormatCurrency(premium, string.Empty, true);
        }
    }
}
