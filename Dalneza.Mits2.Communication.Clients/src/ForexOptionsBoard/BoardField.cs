/*
 * Byte-backed field codes for the options board, where many names are aliases sharing one code.
 * For example Buy, Bid, BidPrice and Barrier are all 1, so a switch with case labels for two of
 * these names does not compile.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.ForexOptionsBoard
{
    [Serializable]
    public enum BoardField : byte
    {
        None = 0,
        Bid = 1,
        Ask = 2,
        VolatilityMid = 3,
        PriceType = 4,
        OpenInterest = 5,
        Delta = 6,
        Vega = 7,
        Gamma = 8,
        BidPrice = Bid,
        AskPrice = Ask,
        Volatility = VolatilityMid,
        BidQuantity = PriceType,
        AskQuantity = OpenInterest,
        Barrier = Bid,
        Premium = 12,
        Pnl = 13,
        PerContractPnl = 14,
        PositionRisk = Ask,
        Buy = Bid,
        Sell = Ask,
        MidVolatility = VolatilityMid
    }
}
