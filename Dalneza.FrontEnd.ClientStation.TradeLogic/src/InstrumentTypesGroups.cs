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

        /// <summary>
        /// Exchange-traded options and their option roots.
        /// </summary>
        public const InstrumentTypes OptionsAndOptionRoots = InstrumentTypes.ContractOptionsAll;

        /// <summary>
        /// Every instrument type.
        /// </summary>
        public const InstrumentTypes All = InstrumentTypes.All;
    }
}
