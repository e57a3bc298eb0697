/*
 * Declares the contract for a spot trade ticket model: enable flags for bid, ask and join actions,
 * value-date and forward-date selection, trade, cancel and link commands, quick-trade and
 * quote-request checks, and max-slippage settings. It also inherits five other model and provider
 * interfaces, so an implementer must satisfy all of them as well. A trade interface is handed in
 * through SetTradeInterface. Three events report quote updates, order approval and pre-trade
 * disclaimer display, and a fourth asks for another module to be launched.
 */
using System;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication;


namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface ISpotTradeModel : IInformationModel, IAllocationModel, IMarginProvider, IRelatedOrdersProvider, IAaopInfoProvider
    {        
        bool Enabled { get; }
        bool RelatedOrdersSupportedByInstrument { get; }
        bool OpenRelatedOrdersAfterTrade { get; set; }
        bool OpenRelatedOrdersAfterTradeSetByUser { get; set; }        
        bool PriceAskEnabled { get; }        
        bool PriceBidEnabled { get; }
        bool JoinOfferEnabled { get; }
        bool JoinBidEnabled { get; }
        bool ShowJoinBidOffer { get; set; }        
        ForwardDate[] SupportedForwardDates { get; }
        DateTime SpotValueDate { get; }
        DateTime MinForwardDate { get; }
        ForwardDate ForwardDate { get; }
        bool ValueDateSelectorVisible { get; }
        bool ForwardInfoVisible { get; }        
        /// <summary>
        /// The forward date and its ForwardDateType are passed together in one call, so both are
        /// set at once.
        /// </summary>
        void SetValueDate(ForwardDate forwardDate, ForwardDateType type);
        void SetTradeInterface(ISpotTradeInterface tradeInterface);
        OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade);
        /// <summary>
        /// There are two overloads: one takes a plain buy or sell side and the other an
        /// AdvancedTradeType, and both return a bool result.
        /// </summary>
        bool ProcessTrade(BuySellType type);
        bool ProcessTrade(AdvancedTradeType type);
        void ProcessCancel();
        bool ProcessLink();        
        PriceMovement BidPriceMovement { get; }
        PriceMovement AskPriceMovement { get; }
        bool SupportsRequestQuote { get; }
        bool SupportsDirectTrade(BuySellType buySell);
        bool CanQuickTrade(BuySellType buySell);
        bool GetHasAdvancedOrderPrices(AdvancedTradeType type);
        AdvancedTradeType CurrentQuickTrade(BuySellType buySell);
        bool CanDirectTrade(BuySellType buySell);
        bool CanAdvancedOrderTrade(AdvancedTradeType trade);
        bool CanRequestQuote { get; }
        bool CanCancelQuote { get; }
        bool CanEnableQuickTrade { get; }
        bool CanCancelEnableQuickTrade { get; }
        PriceAttributes PriceAttributes { get; }
        bool ShowSpreadLabel { get; }
        bool IsTradingEnabled { get; }
        void SetIsApprovingOrders(bool approvingOrders);
        bool ShowMaxSlippage { get; }
        bool EnableMaxSlippage { get; }
        bool UseMaxSlippage { get; set; }
        DistanceFormat MaxSlippageFormat { get; set; }
        double MaxSlippageValue { get; set; }
        double MaxSlippageAdvancedTradeSellPrice { get; }
        double MaxSlippageAdvancedTradeBuyPrice { get; }
        /// <summary>
        /// Takes a DistanceFormat, so callers can read the slippage value in a format other than
        /// the current MaxSlippageFormat.
        /// </summary>
        double GetMaxSlippageValue(DistanceFormat format);
        bool UseEstimatedCfdPrice { get; }

        event EventHandler QuotesUpdated;
        event EventHandler<ApproveOrderTradeEventArgs> ApproveOrders;
        event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

        event EventHandler<Panels.Interfaces.ModuleLaunchEventArgs> ModuleLaunchRequired;
    }
}
