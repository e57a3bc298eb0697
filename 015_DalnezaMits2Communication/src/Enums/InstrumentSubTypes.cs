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
        Continuous = 0x01000 // 4096
    }
}
