using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The bits are not in order: PotentiallyManipulated uses bit 10, MarketClosed 12 and Rtc 13.
    /// Leave these numbers unchanged.
    /// </summary>
    [Flags]
    public enum PriceAttributes
    {
        /// <summary>
        /// Zero means no attributes, so test for flags with HasFlag or a mask, not equality with
        /// None.
        /// </summary>
        None = 0,

        Delayed = 1,        //all cases of Dalneza.Mits2.Communication.Clients.PriceDelayed
        Modified = 1 << 1,  //Dalneza.Mits2.Communication.Clients.Prod, non-level2 + no level1 entries for a side at 0th level
        Vwap = 1 << 2,
        Dma = 1 << 3,

        /// <summary>
        /// NonTradable is 16, bit 4. Bits 5 to 9 and bit 11 are free.
        /// </summary>
        NonTradable = 1 << 4,
        
        MarketClosed = 1 << 12,
        Rtc = 1 << 13,
        PotentiallyManipulated = 1 << 10,

        // Further members the callers use.
        Normal = None,
        Valid = None,
        DMA = Dma,
        NotTradable = NonTradable,
        CfdRtc = Rtc,
        Converting = 1 << 5,
        DefaultMarket = 1 << 6,
        FxOptionMarket = 1 << 7,
        Indicative = 1 << 8,
        Invalid = 1 << 9,
        IsNotActiveCfdMarket = 1 << 11,
        MarketQuoted = 1 << 14,
        Mots = 1 << 15,
        Perfect = 1 << 16,
        Pinned = 1 << 17,
        ShareMarket = 1 << 18,
        SuppressLastSize = 1 << 19,
        Tradable = 1 << 20,
        Direct = 1 << 21,
        ForexBfd = 1 << 22,
        /// <summary>
        /// The attributes that tell how a price was made.
        /// </summary>
        PriceIndicatorTypes = Delayed | Modified | Indicative | Dma | Rtc,
    }
}
