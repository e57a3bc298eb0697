using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// Instrument type tests the position and order grids use to pick their formatting.
    /// </summary>
    public static class InstrumentTypesExtensions
    {
        /// <summary>
        /// True when the type shares at least one bit with the given flags.
        /// </summary>
        public static bool HasOneOfFlags(this InstrumentTypes type, InstrumentTypes flags)
        {
            return (type & flags) != InstrumentTypes.None;
        }

        /// <summary>
        /// Shares, stock options and stock index options.
        /// </summary>
        public static bool IsEquity(this InstrumentTypes type)
        {
            return type.HasOneOfFlags(InstrumentTypes.Shares | InstrumentTypes.StockOptions | InstrumentTypes.StockIndexOptions);
        }

        /// <summary>
        /// Contracts for difference, on shares, indices, futures or index options.
        /// </summary>
        public static bool IsCFD(this InstrumentTypes type)
        {
            return type.HasOneOfFlags(InstrumentTypes.ContractsForDifference | InstrumentTypes.CfdOnFutures | InstrumentTypes.CfdOnIndexOptions);
        }

        /// <summary>
        /// Vanilla and exotic forex options.
        /// </summary>
        public static bool IsFxOption(this InstrumentTypes type)
        {
            return Instrument.IsForexOption(type);
        }
    }
}
