/*
 * Extends the general trade interface with what an algorithmic order ticket shows and checks. It
 * offers Supports flags saying which figures are available, and the figures themselves: costs,
 * interest, borrowing cost, value date and market bid and ask. It also gates order placement.
 * Placed orders and trade feed updates arrive as events, and property changes come through
 * INotifyPropertyChanged.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IAlgorithmicOrderTradeInterface : ITradeInterface,
        IValidator, INotifyPropertyChanged, IDisposable

    {
        event EventHandler<OrderPlacedEventArgs> OrderPlaced;
        event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdate;
        /// <summary>
        /// Several Supports flags pair by name with a value below, for example
        /// SupportsBorrowingCost with OrderBorrowingCost, and SupportsValueDate with ValueDate.
        /// </summary>
        bool SupportsEstimatedCfdPrice { get; }
        bool SupportsCosts { get; }
        bool SupportsNominalValue { get; }
        bool SupportsInterest { get; }
        bool SupportsExerciseStyle { get; }
        bool SupportsSettlementStyle { get; }
        bool SupportsOpenInterest { get; }
        bool SupportsPercentChange { get; }
        bool SupportsLotSize { get; }
        bool SupportsDayHighBid { get; }
        bool SupportsDayLowAsk { get; }
        bool SupportsExpiryDate { get; }
        bool SupportsNoticeDate { get; }
        bool SupportsBorrowingCost { get; }
        bool SupportsValueDate { get; }
        bool InterestRatesValid { get; }
        bool SupportsDualNetPositionFormat { get; }

        bool SupportsLastTraded { get; }
        bool SupportsContractSize { get; }
        bool SupportsUnderlyingInstrument { get; }

        Double CostBuy { get; }
        Double CostSell { get; }
        Double CostIfFilled { get; }
        Double SellInterest { get; }
        Double BuyInterest { get; }
        Double EstimatedCfdPrice { get; }
        Double OrderBorrowingCost { get; }
        DateTime ValueDate { get; }
        Double MarketBidPrice { get; }
        Double MarketAskPrice { get; }
        Boolean CanPlaceOrder { get; }

        bool CanEnablePlaceOrder { get; }

        bool EnableBeforeOrder { get; }
        bool EnablePlaceOrder();

        /// <summary>
        /// Direct trading is checked for each side, and advanced trading for each
        /// AdvancedTradeType.
        /// </summary>
        bool CanDirectTrade(BuySellType buySell);

        bool CanAdvancedOrderTrade(AdvancedTradeType trade);

        TradeValidationMarketData GetMarketData();

        /// <summary>
        /// Bid and ask information is exposed separately, in addition to the combined data that
        /// GetMarketData returns.
        /// </summary>
        MarketInfo BidInfo { get; }
        MarketInfo AskInfo { get; }
    }
}
