/*
 * Shows market value by reusing the profit/loss-with-decimals formatter, and returns null for
 * margin products or a missing position.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class MarketValueFormatterWithDecimals : PositionPropertyFormatter<double>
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
        /// Each formatter owns its own delegate, created at construction.
        /// </summary>
        private readonly ProfitLossFormatterWithDecimals _mvFormatter = new ProfitLossFormatterWithDecimals();
    }
}
