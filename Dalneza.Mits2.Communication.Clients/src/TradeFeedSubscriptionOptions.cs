/*
 * Bit flags for trade feed subscriptions. TradeFeed aliases Tradable (2), and Updated equals None
 * (0), so HasFlag(Updated) is true for every value.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients {
    [Serializable, Flags]
    // ReSharper disable once InconsistentNaming
    public enum TradeFeedSubscriptionOptions {
        None = 0x0000,

        NoSubscriptionUpdate = 0x0001,

        Tradable = 0x0002,
        Mid = 0x0004,
        TradeFeedForceReconnection = 0x0008,
        TradeFeed = Tradable,
        Updated = None
    }
}
