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

        // Further names the ClientStation framework (012) uses; the aliases share the value of
        // the member they name, the others have values of their own.
        Arbitrage = 0x8,
        Forward = 0x10,
        Normal = None,
        Spot = 0x20,
    }
}
