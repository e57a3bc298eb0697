/*
 * Formats FX option theta and vega as signed amount times value, like the delta/gamma formatter,
 * but in InstrumentData.Currency rather than the trade currency.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class ThetaVegaFormatter : GreeksFormatter
    {
        public ThetaVegaFormatter(int decimals)
            : base(decimals)
        {
        }

        protected override object FormatForexOptionValue(double propertyValue, IPositionModelItem modelItem)
        {
            var currencyCode = modelItem.InstrumentData.Currency;
            return Formatting.FormatCurrency(GetSignedAmount(modelItem) * propertyValue, currencyCode, true);
        }
    }
}
