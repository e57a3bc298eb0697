using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Bit flags combined with |; tested with a bitwise check, not equality.
    /// </summary>
    [Flags]
    public enum InstrumentOptions
    {
        None = 0x00,
        Tradable = 0x01,
        Dissolve = 0x02,
        /// <summary>
        /// SmartMode sets the Tradable bit too, so a test for Tradable also matches SmartMode.
        /// </summary>
        SmartMode = Tradable | 0x04,
        RemoveDuplicates = 0x08,
        SuggestNextAvailable = 0x10,
        SkipRollingInstrument = 0x20,

        // Names the instrument cache tests
        FilterOnlyTradableInstruments = Tradable,
        AllowTradableInstAlternativeWhenNotTradable = SmartMode,
        AllowAlternativeInstrumentOnMiss = SuggestNextAvailable,
        DoNotUseSmartModeForInstrumentLookup = SkipRollingInstrument,
        GetRelatedInstrumentIfNoActiveMarket = 0x40,

        // Further names the ClientStation framework (012) uses; the aliases share the value of
        // the member they name, the others have values of their own.
        ActiveOnly = 0x80,
        AllTradable = Tradable,
        AllowDuplicates = 0x100,
        DisplayPositionInstruments = 0x200,
        ExchangeToTraderTime = 0x400,
        GetSuggestedInstrument = SuggestNextAvailable,
        TradableInstrumentOnly = Tradable,
    }
}
