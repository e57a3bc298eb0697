/*
 * Base class for option-greek columns. NaN gives null. Equity and CFD values go to FormatPrice
 * with the constructor's decimals as both count arguments. FX options go to the subclass hook, and
 * every other instrument type gives null. Subclasses scale FX values with GetSignedAmount.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal abstract class GreeksFormatter : PositionPropertyFormatter<double>
    {
        private readonly int _decimals;

        protected GreeksFormatter(int decimals)
        {
            _decimals = decimals;
        }

        protected override object FormatValue(double propertyValue, IPositionModelItem modelItem)
        {
            if (double.IsNaN(propertyValue)) return null;

            if (modelItem.InstrumentData.Type.IsEquity() || modelItem.InstrumentData.Type.IsCFD())
            {
                return Formatting.FormatPrice(propertyValue, _decimals, _decimals);
            }

            if (modelItem.InstrumentData.Type.IsFxOption())
            {
                return FormatForexOptionValue(propertyValue, modelItem);
            }

            return null;
        }

        protected abstract object FormatForexOptionValue(double propertyValue, IPositionModelItem modelItem);

        protected static double GetSignedAmount(IPositionModelItem mi)
        {
            var amount = mi.Amount;
            // Sell positions are negated so that greek times amount carries the position's
            // direction: 1000 sold gives -1000. Any other side stays positive.
            if (mi.BuySell == BuySellType.Sell)
            {
                amount = -amount;
            }
            return amount;
        }
    }
}
