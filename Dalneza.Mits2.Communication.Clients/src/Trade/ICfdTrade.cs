/*
 * Declares a CFD trading client that adds five price and rate events, a trade-executed event and
 * three calls to the order-trade interfaces it extends. SetQuickTradeInstrument and
 * SetOrderInstrument both take an account, an instrument, a double contract count and a position
 * id to close; SetOrderInstrument also takes a side, an order type and a price.
 */
namespace Dalneza.Mits2.Communication.Clients.Trade
{
    public interface ICfdTrade : IOrderTrade, Dalneza.Mits2.Communication.Clients.IOrderTradeBase, Dalneza.Mits2.Communication.Clients.ITrade, Dalneza.Mits2.Communication.Clients.INotifyConnectionStateChange, System.IDisposable
    {
        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.CfdQuickTradePriceUpdateEventArgs> QuickTradePriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.CfdOrderPriceUpdateEventArgs> OrderPriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.CfdMarketDepthPriceUpdateEventArgs> MarketDepthPriceUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.CfdInterestRateUpdateEventArgs> InterestRateUpdate;

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.Trade.CfdBorrowingCostUpdateEventArgs> BorrowingCostUpdate;

        bool SetQuickTradeInstrument(string account, Instrument instrument, double contracts, int closePositionId);

        /// <summary>
        /// algorithmicOrderStrategy defaults to 0. A default value is compiled into each caller, so
        /// changing it affects only callers that are rebuilt afterwards.
        /// </summary>
        bool SetOrderInstrument(string account, Instrument instrument, Dalneza.Mits2.Communication.BuySellType buySell, Dalneza.Mits2.Communication.OrderType orderType, double contracts, double price, int closePositionId, int algorithmicOrderStrategy = 0);

        bool RequestInterestRates(string currency);

        event System.EventHandler<Dalneza.Mits2.Communication.Clients.TradeExecutedEventArgs> TradeExecuted;
    }
}
