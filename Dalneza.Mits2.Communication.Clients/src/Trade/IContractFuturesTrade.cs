/*
 * Declares a contract-futures order client with initial-order, order and market-depth price events
 * and one SetOrderInstrument call, which takes an account, an instrument, an integer contract
 * count and a market-depth flag.
 */
namespace Dalneza.Mits2.Communication.Clients.Trade
{
    public interface IContractFuturesTrade : Dalneza.Mits2.Communication.Clients.IOrderTrade, Dalneza.Mits2.Communication.Clients.IOrderTradeBase, Dalneza.Mits2.Communication.Clients.ITrade, Dalneza.Mits2.Communication.Clients.INotifyConnectionStateChange, System.IDisposable
    {
        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.ContractFuturesInitialOrderPriceUpdateEventArgs> InitialOrderPriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.ContractFuturesOrderPriceUpdateEventArgs> OrderPriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.ContractFuturesMarketDepthPriceUpdateEventArgs> MarketDepthPriceUpdate;

        /// <summary>
        /// A caller that omits algorithmicOrderStrategyId gets 0, fixed at the call site when it is
        /// compiled.
        /// </summary>
        bool SetOrderInstrument(string account, Instrument instrument, int contracts, bool marketDepth, int algorithmicOrderStrategyId = 0);
    }
}
