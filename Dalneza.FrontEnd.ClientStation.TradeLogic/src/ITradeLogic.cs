/*
 * Declares the trade logic for one instrument in one account: amounts in several input formats,
 * order type and duration with supported lists and filters, order and trailing stop prices, dealer
 * and market prices per side, and quote, quick, direct and advanced trade requests. Callers read
 * state through properties and Can and Is queries, act through setters and bool-returning Request
 * methods, and hear of changes through the events near the end. The file also holds
 * TrailingStopMode, whose many names map onto three values.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface ITradeLogic : IValidator
    {
        bool IsDisposed { get; }
        ITrade TradeObjectBase { get; }
        IClientInformation ClientInformation { get; }
        bool IsTradingEnabled { get; set; }
        TradingSafetyFlags TradingSafetySettings { get; set; }
        bool WorkingBypassesEnableBeforeOrder { get; set; }
        bool EnableTradeFeed { get; set; }
        /// <summary>
        /// The account is set by its identifier string here; AccountObject offers an Account object
        /// but only for reading.
        /// </summary>
        String Account { get; set; }
        Account AccountObject { get; }
        bool AutoAllocationKeySelectionEnabled { get; set; }
        bool ResetAllocationKeyAfterTrade { get; set; }
        AllocationKeyInfo AllocationKey { get; set; }
        bool PositionBuildUp { get; set; }
        InstrumentData Instrument { get; set; }
        BuySellType BuySell { get; set; }
        OpenCloseType OpenClose { get; set; }
        double MaxAmount { get; }
        double Amount { get; set; }
        /// <summary>
        /// AmountValue sits beside Amount with its own AmountValueFormat, and IsAmountValid and
        /// IsAmountValueValid check the two separately.
        /// </summary>
        double AmountValue { get; set; }
        AmountInputFormat AmountValueFormat { get; set; }
        /// <summary>
        /// canTradeZeroAndNegativePrices defaults to false, so a call giving only the value and the
        /// two formats passes false.
        /// </summary>
        double ConvertAmount(double valueToConvert, AmountInputFormat from, AmountInputFormat to, bool canTradeZeroAndNegativePrices = false);
        bool IsAmountValid { get; }
        bool IsAmountValueValid { get; }
        AmountInputFormat[] SupportedAmountValueFormats { get; }
        bool EnableAdvancedAmountValueFormats { get; set; }
        double AmountFilled { get; set; }
        TradeMode TradeMode { get; set; }
        bool OrderRepresentsPosition { get; set; }

        //Order type section:
        OrderType[] SupportedOrderTypes { get; }
        /// <summary>
        /// Takes the instrument and trade sub-type as arguments where SupportedOrderTypes takes
        /// none; GetSupportedDurationTypes pairs with SupportedOrderDurations the same way.
        /// </summary>
        OrderType[] GetSupportedOrderTypes(InstrumentData instrument, TradeSubTypes tradeSubType);
        OrderType OrderType { get; set; }
        bool IsOrderTypeSetByUser { get; set; }
        /// <summary>
        /// OrderType can be set through its setter or here, the only difference in signature being
        /// the userInteraction flag; IsOrderTypeSetByUser is also settable on its own.
        /// </summary>
        void SetOrderType(OrderType orderType, bool userInteraction);
        void SetSupportedOrderTypesFilter(OrderType[] orderTypes);
        //End of order type section

        //Order duration section:
        DurationType[] SupportedOrderDurations { get; }
        DurationType[] GetSupportedDurationTypes(InstrumentData instrument, TradeSubTypes tradeSubType);
        /// <summary>
        /// Maps each DurationPeriod key to a DateTime; as a Dictionary, reading a key it does not
        /// hold throws KeyNotFoundException, which TryGetValue avoids.
        /// </summary>
        Dictionary<DurationPeriod, DateTime> SupportedOrderDurationPeriodEndDates { get; }
        OrderDuration OrderDuration { get; set; }
        void SetOrderDuration(OrderDuration orderDuration, bool userInteraction);
        void SetSupportedOrderDurationsFilter(DurationType[] durationTypes, bool subtractionFilter);
        bool IsOrderDurationSetByUser { get; set; }
        //End of order duration section

        double OrderPrice { get; set; }
        double MarketOrOrderPrice { get; }
        bool AllowUnroundedOrderPrice { get; }
        double PriceLevel2 { get; set; }
        bool AdjustSuggestedOrderPrice { get; set; }
        PriceMovement BidPriceMovement { get; }
        PriceMovement AskPriceMovement { get; }
        double AmountIncrement { get; }
        int ClosePositionId { get; set; }
        PositionInfo RelatedPosition { get; set; }
        int HedgePositionId { get; set; }
        OpenOrderRelation OrderRelation { get; set; }
        int RelatedOrderId { get; set; }
        int SecondRelatedOrderId { get; set; }
        int TradeMakerId { get; set; }

        /// <summary>
        /// Any of TrailingStopMode's names stores one of three values, Normal, DistanceOnly or
        /// PriceOnly, so a value read back equals every name sharing it.
        /// </summary>
        TrailingStopMode TrailingStopMode { get; set; }

        double TrailingStopPriceDistance { get; set; }
        double TrailingStopPriceChangeThreshold { get; set; }
        PriceAttributes PriceAttributes { get; }
        bool IsTradeDataValid { get; }
        /// <summary>
        /// Per-side counterpart of IsTradeDataValid; HasValidPrice, HasDisplayablePrice and
        /// IsPriceValidForTrade likewise take a side or direction.
        /// </summary>
        bool GetTradeDataValid(MarketSide side);
        PriceType DealerBidPriceType { get; }
        PriceType DealerAskPriceType { get; }
        int DisplayExchangeId { get; }
        MarketSide OrderMarketSide { get; }
        PriceType OrderPriceType { get; }
        DataProvider DataProvider { get; }
        int DirectTradableDelay { get; set; }
        bool HasValidPrice(MarketSide side);
        bool GetHasAdvancedOrderPrice(AdvancedTradeType trade);
        bool HasDisplayablePrice(MarketSide side);
        double DealerBidPrice { get; }
        double DealerAskPrice { get; }
        double MarketBidPrice { get; }
        double MarketAskPrice { get; }
        bool IsDmaPrice { get; }
        bool IsPriceValidForTrade(BuySellType buySell);
        bool AreCurrentPricesValidForTrade { get; }
        bool AreCurrentPricesValidForMargin { get; }
        double GetCurrentPrice();
        double PriceToContractFactor { get; set; }
        double DefaultTickSize { get; }
        bool DelayedPrices { get; }
        double PriceDelay { get; }
        DateTime LastUpdated { get; }
        bool ModifiedPrices { get; }
        double OrderNominalValue { get; }
        double NominalValueSell { get; }
        double NominalValueBuy { get; }
        double CurrencyPerTickValue { get; }
        bool IsPropertyChangeAllowed { get; }
        bool IsSuspended { get; }
        /// <summary>
        /// Quote requests are queried through SupportsRequestQuote, CanRequestQuote,
        /// IsQuoteRequested, CanCancelQuoteRequest and IsQuotePending, and carried out by
        /// RequestQuote and CancelQuoteRequest, which return bool.
        /// </summary>
        bool SupportsRequestQuote { get; }
        bool CanRequestQuote { get; }
        bool IsQuoteRequested { get; }
        bool CanCancelQuoteRequest { get; }
        bool IsQuotePending { get; }
        bool CanEnableQuickTrade { get; }
        bool CanCancelEnableQuickTrade { get; }
        bool CanEnableOrder { get; }
        bool CanCancelEnableOrder { get; }
        bool EnableBeforeOrder { get; }
        bool IsTradePending { get; }
        bool CanPlaceOrder { get; }
        bool CanPlaceOrderInRelatedToPositionMode { get; }
        bool CanChangeOrder { get; }

        Netting.NetPosition NetPosition { get; set; }
        int AlgorithmicOrderStrategyId { get; set; }
        DurationType[] AlgorithmicOrderSupportedDurations { get; set; }
        bool EnableMarketDepth { get; set; }
        bool IsMarketDepthSupported { get; }
        MarketInfo BidInfo { get; }
        MarketInfo AskInfo { get; }
        bool IsInstrumentSetPending { get; }
        void Dispose();

        /// <summary>
        /// Each IsSupported check takes one value; SupportedInstrumentTypes below is a single
        /// InstrumentTypes value rather than an array, unlike the other supported lists.
        /// </summary>
        bool IsSupportedInstrumentType(InstrumentTypes type);
        bool IsSupportedOrderType(OrderType orderType);
        bool IsSupportedBuySell(BuySellType buySellType);
        bool IsSupportedOrderDuration(DurationType orderDuration);
        bool IsSupportedAmountValueFormat(AmountInputFormat amountValueFormat);

        PriceValueFormat[] SupportedPriceValueFormats { get; }

        InstrumentTypes SupportedInstrumentTypes { get; }
        List<Account> AllocatedAccounts { get; set; }
        bool EnableAdvancedPriceValueFormats { get; set; }
        TradeSubTypes TradeSubType { get; }
        bool IsCombinationOrderLeg { get; set; }
        TradeSubTypes DefaultTradeSubType(InstrumentData instrument, String account);

        event EventHandler TradeDataUpdated;
        event EventHandler TradeStateUpdated;
        event EventHandler<MessageEventArgs> UserMessage;
        event EventHandler UserMessageClear;
        event EventHandler<ApproveOrderTradeEventArgs> ApproveOrderTrade;
        event PropertyChangedEventHandler PropertyChanged;
        event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdate;
        event EventHandler MarketInfoUpdated;
        event EventHandler MarketDepthSupportUpdated;
        event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

        /// <summary>
        /// Writes into the caller's ValidationResult rather than returning one; entryOrderInfo and
        /// originalOrder default to null, so a call may pass only the first three arguments.
        /// </summary>
        void ValidateOrder(OrderParameters orderParameters, OrderValidationOptions options, ValidationResult result, RelatedOrderInfo entryOrderInfo = null, OrderInfo originalOrder = null);
        /// <summary>
        /// Takes market and order validation data explicitly; GetMarketData and
        /// GetOrderValidationData below return objects of these two types.
        /// </summary>
        void ValidateOrder(OrderParameters orderParameters, TradeValidationMarketData marketData, OrderValidationData orderValidationData, ValidationResult result);
        void ValidateBasicState(ValidationResult result);

        TradeValidationMarketData GetMarketData();
        OrderValidationData GetOrderValidationData();
        AllocationParameters GetAllocationParameters();
        OrderParameters GetOrderParameters();
        bool SetOrderParameters(OrderParameters orderParameters);
        void BeginInit();
        void EndInit();
        /// <summary>
        /// EndChanges returns bool, unlike EndInit; BeginChanges with EndChanges and Suspend with
        /// Resume are declared as pairs, with IsSuspended above reporting the latter.
        /// </summary>
        void BeginChanges();
        bool EndChanges();
        void Suspend();
        void Resume();
        bool RequestQuote();
        bool CancelQuoteRequest();
        bool EnableQuickTrade();
        bool CancelEnableQuickTrade();
        bool EnableOrder();
        bool CancelEnableOrder();
        /// <summary>
        /// Direct trading has three members per side, SupportsDirectTrade, CanDirectTrade and
        /// RequestDirectTrade, each taking a BuySellType.
        /// </summary>
        bool SupportsDirectTrade(BuySellType buySell);
        bool CanDirectTrade(BuySellType buySell);
        bool RequestDirectTrade(BuySellType buySell);
        /// <summary>
        /// Advanced trades are keyed by AdvancedTradeType: this check,
        /// GetAdvancedOrderTradeOrderParameters and RequestAdvancedOrderTrade take one, as does
        /// GetHasAdvancedOrderPrice above.
        /// </summary>
        bool CanAdvancedOrderTrade(AdvancedTradeType trade);

        OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade);

        bool CanQuickTrade(BuySellType buySell);
        AdvancedTradeType CurrentQuickTrade(BuySellType buySell);
        bool RequestQuickTrade(BuySellType buySell);
        bool CanAllocateOrderTrade();
        bool RequestAdvancedOrderTrade(AdvancedTradeType trade);
        bool RequestPlaceOrder();
        bool RequestChangeOrder(OrderInfo originalOrder);
        /// <summary>
        /// Unlike ValidateOrder, every argument is required here; both bools and both related order
        /// objects must be given.
        /// </summary>
        bool RequestPlaceOrChangeOrder(OrderParameters orderParameters, 
            bool joinRequest, bool tradeTicketRequest, 
            RelatedOrderInfo entryOrderInfo,
            OrderInfo originalOrder);
        bool RequestCancelOrder(int orderId);

        /// <summary>
        /// Takes the options to start from and a TrailingStopMode and returns
        /// OrderValidationOptions, a flags type with TrailingStopPriceOnly and
        /// TrailingStopDistanceOnly bits.
        /// </summary>
        OrderValidationOptions CreateDefaultOrderValidationOptions(OrderValidationOptions validationOptions, TrailingStopMode trailingStopMode);

        InstrumentContract GetInstrumentContract();
        bool SupportsMaxSlippage { get; }
        bool UseMaxSlippage { get; set; }
        /// <summary>
        /// MaxSlippageValue is held in MaxSlippageFormat; GetMaxSlippageValue takes a
        /// DistanceFormat argument, and the two advanced trade slippage prices are read-only.
        /// </summary>
        DistanceFormat MaxSlippageFormat { get; set; }
        double MaxSlippageValue { get; set; }
        double MaxSlippageAdvancedTradeSellPrice { get; }
        double MaxSlippageAdvancedTradeBuyPrice { get; }
        double GetMaxSlippageValue(DistanceFormat format);
        ContractParameters GetContractParameters();
        bool EnableMaxSlippage { get; }

        void PriceColorSettingsChanged();
        void PreTradedeDisclaimersChanged();
    }

    /// <summary>
    /// Three values, Normal = 0, DistanceOnly = 1 and PriceOnly = 2; every other member is an alias
    /// of one of them. Aliases compare equal, a switch may hold only one case per value, and
    /// ToString on a shared value may return any of its names.
    /// </summary>
    public enum TrailingStopMode
    {
        Normal = 0,
        /// <summary>
        /// DistanceOnly has ten names in all, Normal and PriceOnly eight each, so name-based
        /// lookups see 26 names over three values.
        /// </summary>
        DistanceOnly,
        PriceOnly,

        /// <summary>
        /// Further names the callers use for Normal, the mode in which neither value is derived
        /// from the other.
        /// </summary>
        None = Normal,
        FlatPrice = Normal,
        Manual = Normal,

        /// <summary>
        /// The order price follows the distance (shown as text), or the distance follows the order price.
        /// </summary>
        OrderPrice = DistanceOnly,
        PriceDistance = PriceOnly,
        Closed = Normal,

        /// <summary>
        /// Names the callers use: the order price follows the distance (MaximizeDistance, shown from the
        /// controls), or the distance follows the order price (MinimizeDistance).
        /// </summary>
        FromControls = DistanceOnly,
        MaximizeDistance = DistanceOnly,
        Distance = PriceOnly,
        MinimizeDistance = PriceOnly,

        /// <summary>
        /// The forex ticket's names: off, trailing from the first price of the stop (the order
        /// price is derived, as in Absolute), trailing from the execution report (the distance is
        /// derived).
        /// </summary>
        Off = Normal,
        FirstPriceOfStop = DistanceOnly,
        Absolute = DistanceOnly,
        ExecutionReport = PriceOnly,

        /// <summary>
        /// The trade ticket's (TradeTicket) names: the mode a new stop or stop loss starts in, the simple
        /// trailing stop (the distance follows the order price) and the advanced one (the order
        /// price follows the distance).
        /// </summary>
        StopOrder = Normal,
        StopLossOrder = Normal,
        TrailingStopSimple = PriceOnly,
        TrailingStopAdvanced = DistanceOnly,

        /// <summary>
        /// The futures ticket's names: the offset by a fixed amount (or in pips; the order price is
        /// derived) and the offset from the basis price (the distance is derived), cycled as
        /// Primary and Secondary.
        /// </summary>
        OffsetByFixedAmount = DistanceOnly,
        Pip = DistanceOnly,
        /// <summary>
        /// This Primary is an alias of DistanceOnly and shares no value link with
        /// OrderItemType.Primary or OrderTradeLogicMode.Primary, which belong to other enums.
        /// </summary>
        Primary = DistanceOnly,
        OffsetByBasisPrice = PriceOnly,
        Secondary = PriceOnly
    }
}
