/*
 * Declares a forex client that extends both the direct and the order trading interfaces. Nine
 * events deliver spot, forward, option and order prices, market depth, spot dates, option info and
 * responses to cash-settled changes. Five calls set up a direct or an order instrument and send
 * execute, spot-date and cash-settled requests.
 */
namespace Dalneza.Mits2.Communication.Clients.Trade
{
    public interface IForexTrade : Dalneza.Mits2.Communication.Clients.IDirectTrade, Dalneza.Mits2.Communication.Clients.ITrade, Dalneza.Mits2.Communication.Clients.INotifyConnectionStateChange, System.IDisposable, Dalneza.Mits2.Communication.Clients.IOrderTrade, Dalneza.Mits2.Communication.Clients.IOrderTradeBase
    {
        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.ForexSpotPriceUpdateEventArgs> SpotPriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.ForexForwardPriceUpdateEventArgs> ForwardPriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.ForexOptionPriceUpdateEventArgs> OptionPriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.ForexOrderSpotPriceUpdateEventArgs> OrderSpotPriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.ForexOrderForwardPriceUpdateEventArgs> OrderForwardPriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.ForexMarketDepthPriceUpdateEventArgs> MarketDepthPriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.ForexSpotDateUpdateEventArgs> SpotDateUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.ForexOptionInfoUpdateEventArgs> OptionInfoUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.ForexOptionCashSettledChangeResponseEventArgs> CashSettledChangeResponse;

        bool SetInstrument(string account, Instrument instrument, Dalneza.Mits2.Communication.Clients.ContractParameters contractParameters, double amount, int closePositionId);

        /// <summary>
        /// RequestExecuteTrade takes no account, instrument or amount: only the side, the ids of
        /// the positions to close and to hedge, and the allocation parameters.
        /// </summary>
        bool RequestExecuteTrade(Dalneza.Mits2.Communication.BuySellType buySell, int closePositionId, int hedgePositionId, Dalneza.Mits2.Communication.Clients.AllocationParameters allocationParameters);

        /// <summary>
        /// Amount and price are doubles here, while the futures, stock and mutual-funds interfaces
        /// take integer contract counts.
        /// </summary>
        bool SetOrderInstrument(string account, Instrument instrument, Dalneza.Mits2.Communication.Clients.ContractParameters contractParameters, Dalneza.Mits2.Communication.BuySellType buySell, Dalneza.Mits2.Communication.OrderType orderType, double amount, double price);

        bool RequestSpotDate(Instrument symbol);

        /// <summary>
        /// The position is given by its id together with an account, and the event that carries the
        /// response is CashSettledChangeResponse.
        /// </summary>
        bool RequestCashSettledChange(int positionId, string accountId, bool cashSettled);
    }
}
