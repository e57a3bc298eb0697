using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// How a price in TradeData may be traded; one byte in TradeData.
    /// </summary>
    [Serializable, Flags]
    public enum TradableFlags : byte
    {
        None = 0,
        Empty = None,
        TradableStraight = 0x1,
        TradableCancellable = 0x2,
    }
}
