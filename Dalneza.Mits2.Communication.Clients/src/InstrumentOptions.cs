/*
 * Flags mask that steers instrument lookup and filtering. The first six members set bits 0x01 to
 * 0x20, with SmartMode the combination 0x05; 0x40 and 0x80 through 0x8000000 each take one more
 * bit, and every other name is an alias of one of these or of zero.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Flags]
    public enum InstrumentOptions
    {
        None = 0x00,
        Tradable = 0x01,
        Dissolve = 0x02,
        /// <summary>
        /// SmartMode is 0x05, Tradable plus bit 0x04: HasFlag(SmartMode) is true only when both
        /// bits are set, so Tradable alone (0x01) fails it, and setting SmartMode turns Tradable on
        /// too.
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

        // Names the client modules use. The options they add outside workspace edit mode are
        // SmartMode; options the cache does not read take their own bits.
        AcceptFuturesOrderBooksOnly = 0x80,
        AllowAccessToSubTypes = 0x100,
        CashOnly = 0x200,
        Delayed = 0x400,
        DisplayPositionInstruments = 0x800,
        ExactMatch = 0x1000,
        FetchCache = 0x2000,
        ForwardDateBrokerValue = 0x4000,
        IgnoreContractParameters = 0x8000,
        IncludeNonTradable = 0x10000,
        IncludeOtc = 0x20000,
        InstrumentsFromElectronicPriceProvider = 0x40000,
        IsBase = 0x80000,
        LoadCurrent = 0x100000,
        LoadOnDemand = 0x200000,
        NoRtc = 0x400000,
        ReplaceOption = 0x800000,
        SearchGlobal = 0x1000000,
        SkipOptionRoot = 0x2000000,
        UpdateAllFields = 0x4000000,
        ValidOnly = 0x8000000,
        IncludeNonTradableInstruments = IncludeNonTradable,
        /// <summary>
        /// All, Default and the other zero aliases add no bits; HasFlag with any of them always
        /// returns true, so they cannot be tested for.
        /// </summary>
        All = None,
        Default = None,
        Normal = None,
        Zero = None,
        DoNotModify = None,
        TradableInstrumentOnly = Tradable,
        TradableOnly = Tradable,
        OnlyTradable = Tradable,
        AllTradable = Tradable,
        ExchangeTradable = Tradable,
        DissolveFutureSpreads = Dissolve,
        IncludeSingles = Dissolve,
        NoCombinations = Dissolve,
        /// <summary>
        /// AllowDuplicates is 0x08, the same bit as RemoveDuplicates, so code cannot tell the two
        /// apart.
        /// </summary>
        AllowDuplicates = RemoveDuplicates,
        GetSuggestedInstrument = SuggestNextAvailable,
        BestMatch = SuggestNextAvailable,
        CreateIfNotFound = SuggestNextAvailable,
        /// <summary>
        /// Every name from here down is SmartMode, 0x05; OR-ing one with RemoveDuplicates gives
        /// 0x0D.
        /// </summary>
        ActiveOnly = SmartMode,
        AutoCreateSynthetic = SmartMode,
        CheckForExpiry = SmartMode,
        CheckInCache = SmartMode,
        EOD = SmartMode,
        ExchangeToTraderTime = SmartMode,
        LastPrice = SmartMode,
        MarkAsNewWorkspace = SmartMode,
        NonConstructible = SmartMode,
        OnlyCurrentlyTradable = SmartMode,
        StrictFindOptions = SmartMode
    }
}
