using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Flags]
    // ReSharper disable once InconsistentNaming
    public enum TradeSubTypes
    {
        /// <summary>
        /// A bit set, so a trade can carry several subtypes.
        /// </summary>
        None = 0x00000000,
        Dma = 0x00000001,
        Rtc = 0x00000002,
        DirectMarketAccess = Dma,
        RequestForStream = Rtc,
        Cfd = 0x00000004,

        // Names the client modules use: the subtypes above, and the order settings' own subtypes
        Spot = 0x00000008,
        Forward = 0x00000010,
        Arbitrage = 0x00000020,
        Normal = None,
        NotSet = None,
        Unspecified = None,
        StandardTrade = None,
        Regular = None,
        NonDeal = None,
        MaxVDealing = None,
        Direct = Dma,
        ForexDMA = Dma,
        Bfd = Rtc,
        ForexRTC = Rtc,
        CfdRtc = Rtc
    }
}
