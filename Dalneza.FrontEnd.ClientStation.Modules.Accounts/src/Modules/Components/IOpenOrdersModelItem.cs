/*
 * Describes one open order as consumed by order grids and models. It covers identifiers,
 * instrument and contract data, order type, duration and prices, live price and distance-to-market
 * fields, option details, and links to related orders and positions. It also carries algorithmic
 * strategy, allocation and netting data. Apart from getters, it has two members that act on state:
 * ClearCurrentPrice and UpdateState, which takes another item of the same interface. It extends
 * IInstrumentPriceFormattingAware.
 */
using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.Netting;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public interface IOpenOrdersModelItem : IInstrumentPriceFormattingAware
    {
        int OrderId { get; }
        string OrderKey { get; }
        int ClientId { get; }
        string AccountID { get; }
        string ClientName { get; }

        // note: InstrumentType, Instrument and ContractType
        InstrumentTypes InstrumentType { get; }
        Instrument Instrument { get; }
        string ContractType { get; }
        
        ContractParameters ContractParameters { get; }

        // note: TradeMakerId and SubscriptionId
        int TradeMakerId { get; }
        int SubscriptionId { get; }

        OrderType OrderType { get; }
        DurationType Duration { get; }
        double StopLimitPrice { get; }
        double SharePrice { get; }
        OrderInfo OrderInfo { get; }

        // note: Modifiable and Cancelable
        bool Modifiable { get; }
        bool Cancelable { get; }

        // note: CurrentPrice, DistanceToMarket and the available price data
        InstrumentPriceData CurrentInstrumentPrice { get; }
        IPrice DistanceToMarket { get; }
        FeedPrice CurrentPrice { get; }
        void ClearCurrentPrice();

        bool HasTrailingStopPriceDifference { get; }
        double TrailingStopPriceDifference { get; }
        bool IsNonMarketCFD { get; }
        bool IsNonWorkingOrder { get; }

        double TrailingStep { get; }

        ExternalOrderStatus ExternalOrderStatus { get; }

        CorrelationTypes CorrelationType { get; }

        AllocationKeyInfo AllocationKey { get; }
        bool PositionBuildUp { get; }

        // note: Instrument attributes highlighted here for grid columns

        DateTime ExpiryDate { get; }

        /// <summary>
        /// Amount, Filled and Remaining are separate getters; the interface does not require that
        /// one be derived from the others.
        /// </summary>
        double Amount { get; }
        double Filled { get; }
        double Remaining { get; }

        IPrice Price { get; }

        BuySellType BuySell { get; }
        string Symbol { get; }
        string Description { get; }

        // Extended instrument attributes

        ExchangeData Exchange { get; }
        SectorData Sector { get; }
        InstrumentCategory InstrumentCategory { get; }

        OpenOrderRelation OrderRelation { get; }

        /// <summary>
        /// These are nullable, so an order that is not an options order can report no strike,
        /// expiry or put/call value rather than a default.
        /// </summary>
        double? OptionStrike { get; }
        DateTime? OptionExpiry { get; }
        PutCallType? OptionPutCallType { get; }
        OpenCloseType? OptionOpenCloseType { get; }

        bool IsContractOptionsOrder { get; }

        /// <summary>
        /// Two related order ids and one related position id are kept as separate integers.
        /// </summary>
        int RelatedOrderId { get; }
        int RelatedSecondOrderId { get; }
        DateTime OrderTime { get; }
        int RelatedPositionId { get; }

        /// <summary>
        /// Both a numeric strategy id and a strategy info object are exposed as independent
        /// members.
        /// </summary>
        int AlgorithmicOrderStrategyId { get; }
        AlgorithmicOrderStrategyInfo AlgorithmicOrderStrategy { get; }

        int LinkId { get; }
        LinkType LinkType { get; }

        bool TradeMakerRelated { get; }

        bool SocialTradeRelated { get; }

        bool AllowAmountDecimals { get; }

        TradeSubTypes TradeSubType { get; }

        /// <summary>
        /// Takes state from another item. The returned bool and the use of the optional symbol,
        /// which defaults to null, are left to implementations.
        /// </summary>
        bool UpdateState(IOpenOrdersModelItem updatedState, string symbol = null);
        
        /// <summary>
        /// The netting members expose the net position and net orders this order belongs to,
        /// alongside the forward date and reject reason.
        /// </summary>
        NetPosition NetPosition { get; }

        NetOrders NetOrder { get; }

        ForwardDate? ForwardDate { get; }
        RejectReason RejectReason { get; }
    }
}
