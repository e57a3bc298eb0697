/*
 * Shows market value in base currency by reusing the base-currency profit/loss formatter. It
 * returns null for margin products and when no position is supplied.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class MarketValueBaseCurrencyFormatterWithDecimals : PositionPropertyFormatter<double>
    {
        protected override object FormatValue(double propertyValue, IPositionModelItem modelItem)
        {
            if (modelItem == null || modelItem.IsMarginProduct)
            {
                return null;
            }

            return _mvFormatter.FormatValue(propertyValue, modelItem);
        }

        /// <summary>
        /// Each formatter owns one delegate instance, created along with it.
        /// </summary>
        private readonly ProfitLossBaseCurrencyFormatterWithDecimals _mvFormatter = new ProfitLossBaseCurrencyFormatterWithDecimals();
    }
}
