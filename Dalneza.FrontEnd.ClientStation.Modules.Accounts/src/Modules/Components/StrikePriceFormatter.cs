/*
 * Formats an option's strike price using its underlying instrument when that instrument can be
 * found and is valid, and otherwise using the option's own instrument data. A NaN price or missing
 * or invalid instrument data gives null.
 */
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class StrikePriceFormatter : PositionPropertyFormatter<double>
    {
        /// <summary>
        /// Must be set after construction for the underlying lookup to happen. While it is null,
        /// strikes are formatted with the option's own instrument.
        /// </summary>
        public IInstrumentHandler InstrumentHandler { get; set; }

        protected override object FormatValue(double price, IPositionModelItem modelItem)
        {
            var instrumentData = modelItem.InstrumentData;
            if (double.IsNaN(price) || instrumentData == null || !instrumentData.IsValid) return null;

            var underlyingInstrument = UnderlyingInstrument(instrumentData);
            return (underlyingInstrument == null || !underlyingInstrument.IsValid)
                ? Formatting.FormatStrikePrice(price, instrumentData)
                : Formatting.FormatStrikePrice(price, underlyingInstrument);
        }

        private Dalneza.Mits2.Communication.Clients.InstrumentData UnderlyingInstrument(Dalneza.Mits2.Communication.Clients.InstrumentData instrumentData)
        {
            return InstrumentHandler == null
                   ? null
                   : InstrumentHandler.GetInstrument(instrumentData.BaseInstrumentUic, instrumentData.BaseInstrumentType);
        }
    }
}
