/*
 * Bit flags for trade info kinds: FillTradeInfo aliases Trades (1), and Balance uses bit 4.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    // ReSharper disable once InconsistentNaming
    [Flags]
    public enum TradeInfoTypes
    {
        None = 0x00000000,
        Trades = 0x00000001,
        [Obsolete("Not supported by FEDS")]
        Orders = 0x00000002,
        FillTradeInfo = Trades,
        Balance = 0x00000004
    }
}
