using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Instrument types that are handled together.
    /// </summary>
    public static class InstrumentTypesGroups
    {
        /// <summary>
        /// Exchange-listed options on stocks and stock indices.
        /// </summary>
        public const InstrumentTypes ListedStock = InstrumentTypes.StockOptions | InstrumentTypes.StockIndexOptions;
    }
}
