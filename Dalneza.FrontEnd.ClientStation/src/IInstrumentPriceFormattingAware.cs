using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Provides the information needed to format prices of an instrument.
    /// </summary>
    public interface IInstrumentPriceFormattingAware
    {
        /// <summary>
        /// The instrument whose prices are formatted.
        /// </summary>
        InstrumentData InstrumentData { get; }
        /// <summary>
        /// The number of decimals of the price.
        /// </summary>
        int Decimals { get; }
        /// <summary>
        /// The number of decimals to display.
        /// </summary>
        int DisplayDecimals { get; }
    }
}
