using System;

namespace Dalneza.Mits2.Communication.Enums
{
    /// <summary>
    /// Translation of some elements in the IDL file.<br/>
    /// IDL file is ms/mt/mtmessages.h
    /// </summary>
    /// <remarks>These relate to bitmask used in bitTagMessages - eg bitmasks.json</remarks>
    [Flags]
    public enum InstrumentSubTypes
    {
        /// <summary>
        /// No subtype. "Not tagged".
        /// </summary>
        None = 0,

        /// <summary>
        /// Not actually Forex metals (MetalSpot).
        /// </summary>
        ForexMetal = 0x00001,

        /// <summary>
        /// CFD on Forex futures.
        /// </summary>
        CfdOnForexFutures = 0x00002,

        /// <summary>
        /// CFD on Bonds (Interest rates)
        /// </summary>
        CfdOnInterestRatesOrBonds = 0x00004,

        /// <summary>
        /// CFD on Futures stocks indices.
        /// </summary>
        CfdOnFuturesStockIndices = 0x00008,

        /// <summary>
        /// Exhange Traded Fund
        /// </summary>
        Etf = 0x00010,

        /// <summary>
        /// ETN (?)
        /// </summary>
        Etn = 0x00020,

        /// <summary>
        /// Exchange traded commodity
        /// </summary>
        Etc = 0x00040,

        /// <summary>
        /// Rights
        /// </summary>
        Rights = 0x00100,

        /// <summary>
        /// Warrant
        /// </summary>
        Warrant = 0x00200,

        /// <summary>
        /// Only for bitmask applies for all CFD
        /// </summary>
        Continuous = 0x01000, // 4096
        NA = None,
        Undefined = None,
        Unknown = None,
        Metal = ForexMetal,
        ExchangeTradedFund = Etf,
        CfdEtf = Etf,
        CfdEtc = Etc,
        Warrants = Warrant,
        ForexFuture = CfdOnForexFutures,
        BondFuture = CfdOnInterestRatesOrBonds,
        CfdOnCommoditiesOrStockIndicesOrFutures = CfdOnFuturesStockIndices,
        Fund = 0x80,
        StockIndex = 0x400,
        CfdOnShares = 0x800,
        ContractForDifferenceOrStockCfd = CfdOnShares,
        Dma = 1 << 13,
        Rtc = 1 << 14,
        CfdRtc = Rtc,
        OtcSwap = 1 << 15,
        ATR = 1 << 16,
        Inverted = 1 << 17,
        Volatility = 1 << 18,
        Dark = 1 << 19,
        Dlm = 1 << 20,
        NormalizedUnitPrice = 1 << 21,
        AssetToken = 1 << 22,
        TokenCrypto = AssetToken | Currency,
        NFT = 1 << 23,
        AssetNFT = AssetToken | NFT,
        Blockchain = 1 << 24,
        AssetBlockchain = AssetToken | Blockchain,
        Currency = 1 << 25,
        Commodity = 1 << 26,
        Exchange = 1 << 27,
        Inflation = 1 << 28,
        Libor = 1 << 29,
        Rate = Libor,
        Derived = 1 << 30,
        Index = StockIndex,
        Exchange_Calculated = Exchange | Derived,
        Cpi = Inflation | Derived,
        Controlled = Commodity | Derived,
        MixedPrecious = ForexMetal | Commodity,
        MetalFuture = ForexMetal | CfdOnForexFutures,
        Own = Exchange | Dma,
        Pegged = Currency | Derived,
        Sponsored = Etf | Derived,
    }
}
