/*
 * Formats FX option delta and gamma as a currency amount: the greek value times the signed
 * position amount, in the trade currency from GetTradeCurrency. Equity and CFD handling comes from
 * GreeksFormatter.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class DeltaGammaFormatter : GreeksFormatter
    {
        public DeltaGammaFormatter(int decimals)
            : base(decimals)
        {
        }

        protected override object FormatForexOptionValue(double propertyValue, IPositionModelItem modelItem)
        {
            var currencyCode = modelItem.InstrumentData.GetTradeCurrency();
            return Formatting.FormatCurrency(GetSignedAmount(modelItem) * propertyValue, currencyCode, true);
        }
    }
}
