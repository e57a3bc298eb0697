/*
 * Declares a stock order client with order-price and market-depth events and two
 * SetOrderInstrument overloads that take integer contract counts.
 */
namespace Dalneza.Mits2.Communication.Clients.Trade
{
    public interface IStockTrade : Dalneza.Mits2.Communication.Clients.IOrderTrade, Dalneza.Mits2.Communication.Clients.IOrderTradeBase, Dalneza.Mits2.Communication.Clients.ITrade, Dalneza.Mits2.Communication.Clients.INotifyConnectionStateChange, System.IDisposable
    {
        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.StockOrderPriceUpdateEventArgs> OrderPriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.StockMarketDepthPriceUpdateEventArgs> MarketDepthPriceUpdate;

        bool SetOrderInstrument(string account, Instrument instrument, int contracts, int algorithmicOrderStrategyId = 0);

        /// <summary>
        /// A call that passes only an account, an instrument and contracts binds to the first
        /// overload. This one adds a side, an order type and a price, and both overloads default
        /// algorithmicOrderStrategyId to 0.
        /// </summary>
        bool SetOrderInstrument(string account, Instrument instrument, Dalneza.Mits2.Communication.BuySellType buySell, Dalneza.Mits2.Communication.OrderType orderType, int contracts, double price, int algorithmicOrderStrategyId = 0);
    }
}
