using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Broad instrument families; the numeric values are part of the contract and must not change.
    /// </summary>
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
        ContractOptions = 10,

        MutualFund = 11,

        Bond = 12,

        ForexSwap = 13,

        /// <summary>Forex options of both kinds, vanilla and exotic.</summary>
        ForexOption = 14,

        /// <summary>The continuous instrument of a futures series.</summary>
        ContinuousFuture = 15,

        // Other names callers use for the categories above.
        Null = None,
        Cfd = CFD,
        Fund = MutualFund,
        Commodity = Future,
        StockIndex = Index,
        FuturesOption = ContractOptions,
        StockIndexOption = ContractOptions
    }
}
