/*
 * Holds the shared double price formatting path for position rows. NaN, missing instrument data or
 * a subclass's empty condition give null; otherwise the price is formatted with the row's decimals
 * and with flags from the instrument data. Subclasses decide the empty condition and may add
 * flags; PriceFormatter is the plain case that never blanks by row state.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.Prices;

namespace Dalneza.FrontEnd.ClientStation
{
    internal abstract class ConditionalPriceFormatter: PositionPropertyFormatter<double>
    {
        readonly bool _showPercentage;

        protected ConditionalPriceFormatter(bool showPercentage)
        {
            _showPercentage = showPercentage;
        }

        protected override object FormatValue(double price, IPositionModelItem modelItem)
        {
            var instrumentData = modelItem.InstrumentData;

            if (double.IsNaN(price) || instrumentData == null || EmptyPriceCondition(modelItem))
            {
                return null;
            }

            var formatFlags = GetFormatFlags(instrumentData);
            // OptionsInPoints forces 2 price decimals, but unlike DoublePriceWrapperPriceFormatter
            // the display decimals still come from the row.
            var optionsInPoints = (formatFlags & PriceFormatFlags.OptionsInPoints) > 0;

            return Formatting.FormatPrice(price, optionsInPoints ? 2 : GetDecimals(modelItem), GetDisplayDecimals(modelItem), formatFlags);
        }

        protected abstract bool EmptyPriceCondition(IPositionModelItem modelItem);

        /// <summary>
        /// GetDecimals is protected and GetDisplayDecimals private; both read straight from the row
        /// item.
        /// </summary>
        protected int GetDecimals(IPositionModelItem modelItem)
        {
            return modelItem.Decimals;
        }

        int GetDisplayDecimals(IPositionModelItem modelItem)
        {
            return modelItem.DisplayDecimals;
        }

        protected virtual PriceFormatFlags GetFormatFlags(Mits2.Communication.Clients.InstrumentData instrumentData)
        {
            if (_showPercentage)
            {
                return PriceAid.GetFormatFlagsFromInstrumentData(instrumentData);
            }
            // Removes only the Percentage bit when percentage display is off.
            return PriceAid.GetFormatFlagsFromInstrumentData(instrumentData) & ~PriceFormatFlags.Percentage;
        }
    }

    internal class PriceFormatter : ConditionalPriceFormatter
    {
        public PriceFormatter(bool showPercentage)
            : base(showPercentage)
        {

        }

        protected override bool EmptyPriceCondition(IPositionModelItem modelItem)
        {
            return false;
        }
    }
}
