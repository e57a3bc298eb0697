/*
 * Declares a futures-strategies order client with initial-order, order and market-depth price
 * events and one SetOrderInstrument call. Its member names match those of IContractFuturesTrade,
 * but SetOrderInstrument here has no algorithmic strategy id parameter.
 */
namespace Dalneza.Mits2.Communication.Clients.Trade
{
    public interface IFuturesStrategiesTrade : Dalneza.Mits2.Communication.Clients.IOrderTrade, Dalneza.Mits2.Communication.Clients.IOrderTradeBase, Dalneza.Mits2.Communication.Clients.ITrade, Dalneza.Mits2.Communication.Clients.INotifyConnectionStateChange, System.IDisposable
    {
        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.FuturesStrategiesInitialOrderPriceUpdateEventArgs> InitialOrderPriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.FuturesStrategiesOrderPriceUpdateEventArgs> OrderPriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.FuturesStrategiesMarketDepthPriceUpdateEventArgs> MarketDepthPriceUpdate;

        bool SetOrderInstrument(string account, Instrument instrument, int contracts, bool marketDepth);
    }
}
