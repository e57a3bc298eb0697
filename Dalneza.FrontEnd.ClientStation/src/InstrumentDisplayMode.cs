/*
 * Lists instrument display modes. Members take implicit values from 0 in declaration order.
 */
namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Summary description for InstrumentDisplayMode.
    /// </summary>
    public enum InstrumentDisplayMode
    {
        /// <summary>
        /// Inserting a member above shifts the value of every member after it.
        /// </summary>
        Tradable,
        SmartMode,
        /// <summary>
        /// All (2) and AllInstruments (3) are distinct values, as are Tradable (0) and
        /// TradableInstruments, despite the similar names.
        /// </summary>
        All,

        // Further members the callers use.
        AllInstruments,
        Both,
        Code,
        CompositeSymbol,
        Default,
        DefaultFromMenu,
        IncludeAccountTypes,
        IncludeInstrumentTypes,
        InstrumentTag,
        ListView,
        NameOnly,
        NearFutureOnlyWithWeeklies,
        None,
        Standard,
        Symbol,
        TradableInstruments,
        TradableInstrumentsOnly,
        TradableWithPositionsInstruments,
        Use_AppSettings,
        Used_Only,
    }
}
