using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// The instrument specific flags (TradeData.InstrSpecFlags) of futures.
    /// </summary>
    [Flags]
    internal enum InstrSpecificationFlags : byte
    {
        PitTrade = TradeData.ISF_FUTURE_PIT_TRADED,
        DelayedPrices = TradeData.ISF_FUTURE_DELAYED_PRICE
    }
}
