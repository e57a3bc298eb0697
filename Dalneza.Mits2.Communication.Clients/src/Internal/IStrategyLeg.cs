/*
 * Describes one strategy leg: its order id, instrument, quantity, and buy/sell and open/close
 * sides. IComparable lets legs be sorted. GetResultingBuySellType takes the strategy's BuySellType
 * and returns a BuySellType for this leg.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    public interface IStrategyLeg : IComparable
    {
        int OrderId { get; }
        int Number { get; }
        int Uic { get; }
        string Symbol { get; }
        Dalneza.Mits2.Communication.InstrumentTypes InstrumentType { get; }
        int Quantity { get; }
        Dalneza.Mits2.Communication.BuySellType BuySellType { get; }
        Dalneza.Mits2.Communication.OpenCloseType OpenCloseType { get; }

        Dalneza.Mits2.Communication.BuySellType GetResultingBuySellType(Dalneza.Mits2.Communication.BuySellType strategyBuySellType);
    }
}
