/*
 * Formats a DoublePriceWrapper price for a position row using the wrapper's own decimals and price
 * type, with format flags taken from the row's instrument data and the percentage flag optionally
 * stripped.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.Prices;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class DoublePriceWrapperPriceFormatter : PositionPropertyFormatter<DoublePriceWrapper<IPositionModelItem>>
    {
        readonly bool _showPercentage;

        /// <summary>
        /// Percentage display defaults to on here, whereas AveragePriceFormatter defaults it to
        /// off.
        /// </summary>
        public DoublePriceWrapperPriceFormatter(bool showPercentage = true)
        {
            _showPercentage = showPercentage;
        }

        protected override object FormatValue(DoublePriceWrapper<IPositionModelItem> price, IPositionModelItem modelItem)
        {
            var instrumentData = modelItem.InstrumentData;

            if (double.IsNaN(price.Value) || instrumentData == null)
            {
                return null;
            }

            var formatFlags = GetFormatFlags(instrumentData);
            // When OptionsInPoints is set, both decimal counts are forced to 2, overriding the
            // wrapper's Decimals and DisplayDecimals.
            var optionsInPoints = (formatFlags & PriceFormatFlags.OptionsInPoints) > 0;

            return Formatting.FormatPrice(
                price.Value, 
                optionsInPoints ? 2 : price.Decimals, 
                optionsInPoints ? 2 : price.DisplayDecimals, 
                formatFlags, 
                PriceAid.PriceTypeToPriceValidity(price.PriceType)
            );
        }

        PriceFormatFlags GetFormatFlags(Mits2.Communication.Clients.InstrumentData instrumentData)
        {
            if (_showPercentage)
            {
                return PriceAid.GetFormatFlagsFromInstrumentData(instrumentData);
            }
            // Clears only the Percentage bit and keeps every other flag from the instrument data.
            return PriceAid.GetFormatFlagsFromInstrumentData(instrumentData) & ~PriceFormatFlags.Percentage;
        }
    }
}
