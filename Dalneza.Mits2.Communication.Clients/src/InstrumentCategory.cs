/*
 * Instrument categories, with primary members numbered 0 to 24 followed by alias names mapped onto
 * them. Because aliases share values, Enum.Parse of an alias yields the primary value, and
 * ToString on a shared value is not guaranteed to return the primary name.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    public enum InstrumentCategory
    {
        None = 0,

        Forex = 1,

        ForexVanillaOptions = 2,

        ForexExoticOptions = 3,

        CFD = 4,

        Stock = 5,

        StockOption = 6,

        Index = 7,

        Future = 8,

        FuturesStrategy = 9,
        /// <summary>
        /// Primary values run without gaps from 0 to 24, so a new primary member needs an unused
        /// value, 25 being the next.
        /// </summary>
        ContractOptions = 10,

        MutualFund = 11,

        Bond = 12,

        ForexSwap = 13,

        /// <summary>Forex options of both kinds, vanilla and exotic.</summary>
        ForexOption = 14,

        /// <summary>The continuous instrument of a futures series.</summary>
        ContinuousFuture = 15,

        // Kinds only shown (icons, names); no instrument type maps to them.
        Turbo = 16,
        IndexCfd = 17,
        CurrencyCfd = 18,
        SportsCfd = 19,
        ReutersCfd = 20,
        ExchangeTradedFund = 21,
        ContractForward = 22,
        EventContractCfd = 23,
        CryptoCfd = 24,

        // Other names callers use for the categories above.
        Null = None,
        Indeterminate = None,
        /// <summary>
        /// Spot, FxSpot and ForexSpot all equal Forex (1), so a switch cannot give them separate
        /// cases; C# rejects duplicate case labels.
        /// </summary>
        Spot = Forex,
        FxSpot = Forex,
        ForexSpot = Forex,
        VanillaForexOptions = ForexVanillaOptions,
        ExoticForexOptions = ForexExoticOptions,
        Cfd = CFD,
        StockCfd = CFD,
        CashCfd = CFD,
        Share = Stock,
        Shares = Stock,
        StockOptions = StockOption,
        /// <summary>
        /// Warrant and ICFD are both 6, and Option, FutureOption and StockIndexOption are 10, so
        /// comparisons cannot tell these names from their primaries.
        /// </summary>
        Warrant = StockOption,
        ICFD = StockOption,
        Indices = Index,
        ShareIndices = Index,
        StockIndex = Index,
        Futures = Future,
        Commodity = Future,
        FuturesStrategies = FuturesStrategy,
        ContractOption = ContractOptions,
        Option = ContractOptions,
        Options = ContractOptions,
        FutureOption = ContractOptions,
        FuturesOption = ContractOptions,
        StockIndexOption = ContractOptions,
        Fund = MutualFund,
        Funds = MutualFund,
        Bonds = Bond,
        Tenor = ForexSwap,
        ForexOptions = ForexOption,
        FxOption = ForexOption,
        SecDef = ForexOption
    }
}
