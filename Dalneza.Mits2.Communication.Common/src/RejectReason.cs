using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Reason for rejecting an order or quote (OrderReject.RejectReason).
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    public enum RejectReason
    {
        /// <summary>
        /// Not rejected
        /// </summary>
        Accepted = 0,
        /// <summary>
        /// Illegal instrument type
        /// </summary>
        IllegalInstrumentType = 1,
        /// <summary>
        /// Illegal instrument ID
        /// </summary>
        IllegalInstrumentId = 2,
        /// <summary>
        /// Illegal amount
        /// </summary>
        IllegalAmount = 3,
        /// <summary>
        /// Illegal strike
        /// </summary>
        IllegalStrike = 4,

        /// <summary>
        /// Amount in price currency not allowed<br/>
        /// (client does not have OK for Deal Amount in Price Currency)
        /// </summary>
        AmountInPriceCurrencyNoAllowed = 5,

        /// <summary>
        /// Trading on instrument not enabled
        /// </summary>
        InstrumentNotAllowed = 6,
        /// <summary>
        /// Illegal account
        /// </summary>
        IllegalAccount = 7,
        /// <summary>
        /// Illegal date
        /// </summary>
        IllegalDate = 8,
        /// <summary>
        /// OTC market closed
        /// </summary>
        MarketClosed = 9,
        /// <summary>
        /// Dealer is busy
        /// </summary>
        DealerIsBusy = 11,
        /// <summary>
        /// Dealer office is unavailable
        /// </summary>
        DealerIsUnavailable = 12,
        /// <summary>
        /// Trade details do not match original quote? [Obsolete] Use NoValidQuote instead!
        /// </summary>
        TradeMismatch = 13,
        /// <summary>
        /// There is no valid quote for the requested price.
        /// </summary>
        NoValidQuote = 14,
        /// <summary>
        /// Illegal request
        /// </summary>
        IllegalRequest = 15,
        /// <summary>
        /// Order not found
        /// </summary>
        OrderNotFound = 16,

        /// <summary>
        /// Dealer cannot quote
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Cant")]
        DealerCantQuote = 17,

        /// <summary>
        /// Price off
        /// </summary>
        PriceOff = 18,
        /// <summary>
        /// Account changed
        /// </summary>
        AccountChanged = 19,
        /// <summary>
        /// Dealer disconnected
        /// </summary>
        DealerDisconnected = 20,
        /// <summary>
        /// Quote has timed out
        /// </summary>
        QuoteHasTimedOut = 21,
        /// <summary>
        /// The order violates some of the predefined business rules
        /// </summary>
        BusinessRuleViolation = 22,
        /// <summary>
        /// Client cancels quote request
        /// </summary>
        ClientCancelsQuoteRequest = 23,
        /// <summary>
        /// Client cancels quote
        /// </summary>
        ClientCancelsQuote = 24,
        /// <summary>
        /// Client cancels execution
        /// </summary>
        ClientCancelsExecute = 25,

        /// <summary>
        /// Server error.<br/>
        /// For orders (new, change, cancel) generally the cause is added to the related json Description field.
        /// </summary>
        ServerError = 26,
        /// <summary>
        /// Insufficient cash
        /// </summary>
        InsufficientCash = 27,
        /// <summary>
        /// Amount exceeds available margin
        /// </summary>
        WouldExceedMargin = 28,
        /// <summary>
        /// Code 29, next to WouldExceedMargin (28). Clients and the server exchange the number, so
        /// it must keep this value even if members are moved or renamed.
        /// </summary>
        MarginBorderline = 29,
        /// <summary>
        /// No open position<br/>
        /// Only when order sense=Sell (is reduce open positions only order)
        /// </summary>
        NotOwned = 30,
        /// <summary>
        /// Price is too close to market
        /// </summary>
        TooCloseToMarket = 31,
        /// <summary>
        /// Client cancels place
        /// </summary>
        ClientCancelsPlace = 32,
        /// <summary>
        /// Amount is too small
        /// </summary>
        TradeTooSmall = 33,

        /// <summary>
        /// Requote is required
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Requote")]
        RequoteRequired = 34,
        /// <summary>
        /// Tradeable price is on wrong side of market (eg limit price is too high or low)
        /// </summary>
        OnWrongSideOfMarket = 35,
        /// <summary>
        /// Repeat trade on auto quotes
        /// </summary>
        RepeatTradeOnAutoQuote = 36,
        /// <summary>
        /// Too late to cancel order
        /// </summary>
        TooLateToCancelOrder = 37,

        /// <summary>
        /// Broker Option
        /// </summary>
        BrokerOption = 38,

        /// <summary>
        /// Dealer/system cant trade the instrument
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Cant")]
        DealerCantTrade = 39,

        /// <summary>
        /// Price is too far from market
        /// </summary>
        TooFarFromMarket = 40,

        /// <summary>
        /// Fund is closed, cannot trade.
        /// </summary>
        FundClosed = 41,

        /// <summary>
        /// The fund does not have the required units available e.g to complete a sell order.
        /// </summary>
        FundUnitsNotAvailable = 42,

        #region ValsaLixTrader
        /// <summary>
        /// Short Trade Disabled
        /// </summary>
        ShortTradeDisabled = 43,
        #endregion ValsaLixTrader

        /// <summary>
        /// Trading on stock is momentarily suspended by the exchange.
        /// Reuters cancel the trade and return this error message.
        /// </summary>
        InstrumentSuspended = 44,

        /// <summary>
        /// Trade not completed
        /// </summary>
        TradeNotCompleted = 45,

        /// <summary>
        /// Order already has a pending (any not specific) cancel or replace request.
        /// </summary>
        AlreadyPendingCancelReplace = 46,

        /// <summary>
        /// The order must go stale to be able to do the operation (cancel, replace).
        /// E.g if you want full control over order.
        /// </summary>
        OrderStale = 47,

        /// <summary>
        /// Too late to change order
        /// </summary>
        TooLateToChangeOrder = 48,

        /// <summary>
        /// Order cannot be placed due to restriction of the instrument (price is zero[?] and no ExtendedTradingHours[?]).
        /// </summary>
        NotTradableAtPresent = 49,

        /// <summary>
        /// Order cannot be placed automatically
        /// </summary>
        DirectAccessNotAllowed = 50,

        ///<summary>
        /// WBT Order Placement Not Allowed
        ///</summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Wbt")]
        WbtOrderPlacementNotAllowed = 51,

        /// <summary>card not valid</summary>
        CardNotValid = 52,

        /// <summary>card data invalid (parm!=0)</summary>
        CardDataInvalid = 53, // parm

        /// <summary>declined by provider</summary>
        DeclinedByProvider = 54, // providerText

        /// <summary>above running sum limit</summary>
        AboveRunningSumLimit = 55,

        /// <summary>cash service general rpc failure</summary>
        CashRpcFailed = 56,

        /// <summary>cash server busy , retry</summary>
        CashServerBusy = 57,

        /// <summary>ON Margin During Oneclick Trade</summary>
        [SuppressMessage("Microsoft.Design", "CA1041:ProvideObsoleteAttributeMessage")]
        [Obsolete]
        OnMarginDuringOneclickTrade = 58,

        /// <summary>Price beeing traded is not following underlying instruments TickSizeSchema</summary>
        PriceNotInTickSizeIncrements = 59,

        /// <summary>You choosed no access to data on current user.</summary>
        NoDataAccess = 60,

        /// <summary>Guaranteed stop loss order amount limit error</summary>
        AmountAboveGStopMaxAmount = 61,

        ///<summary>Trailing  stop order amount limit error</summary>
        AmountAboveTrailingStopMaxAmount = 62,

        ///<summary>Cant close position when a trade request is active - Try again after the current transaction has completed</summary>
        PendingTradeRequests = 63,

        /// <summary> Trying to close a position which does not exist/is already closed
        /// </summary>
        RelatedPositionNotFound = 64,

        ///<summary>If order is wrapped to a position, they must match</summary>
        OrderRelatedPositionMismatch = 65,

        ///<summary>If order is wrapped to a position, the position must not be closed</summary>
        OrderRelatedPositionIsClosed = 66,

        ///<summary>If order is wrapped to a position, the order sense and position totalAmount or amount mustn't match</summary>
        RelatedPositionOrderMismatch = 67,

        ///<summary>
        /// If there is a valid relation between position and order - it's no longer open for further trades
        /// </summary>
        TooLateToAddOrdersToPosition = 68,

        ///<summary>
        /// Sell order already exists for owned contracts
        /// </summary>
        SellOrdersAlreadyExistForOwnedContracts = 69,

        /// <summary>
        /// Code 70. Every value is a fixed code shared by client and server, so a new reason needs
        /// a fresh number rather than a reused or shifted one.
        /// </summary>
        ClientExposureLimitation = 70,

        /// <summary>
        /// Order cannot be placed as it will close the position when it is activated.
        /// </summary>
        TooCloseToEntryOrder = 71,

        /// <summary>
        /// Code 72, the dealer-side counterpart of ClientCancelsQuote (24). Code that reports who
        /// ended a quote has to handle both values.
        /// </summary>
        DealerCancelsQuote = 72,

        /// <summary>
        /// Observation start (or things similar, who knows...) for the option/(barriere?) has expired.
        /// </summary>
        InvalidBarrier = 73,

        /// <summary>
        /// Code 74, the value-based counterpart of OrderValueTooLarge (77). TradeTooSmall (33) is a
        /// separate, amount-based code.
        /// </summary>
        OrderValueToSmall = 74,

        /// <summary>
        /// Code 75. Reasons are single codes, not flags, since CA1027 is suppressed. Combining two
        /// with bitwise OR gives a different reason: 75 | 76 yields 79, OrderPriceOutsideLimit.
        /// </summary>
        NoNewOrders = 75,

        /// <summary>
        /// Code 76. Kept apart from MarketClosed (9) and NotTradableAtPresent (49), and each of
        /// them keeps its own value.
        /// </summary>
        NoMarketAccess = 76,

        /// <summary>
        /// Code 77. OrderValueExceedsAverageDailyVolumePct (141) is a separate, volume-based limit
        /// on order value.
        /// </summary>
        OrderValueTooLarge = 77,

        /// <summary>
        /// Code 78. Distinct from InsufficientCash (27) and WouldExceedMargin (28), so any mapping
        /// from reason to message needs its own entry.
        /// </summary>
        CreditLow = 78,

        ///<summary>Order price is outside of the allowed range from current market price</summary>
        OrderPriceOutsideLimit = 79,

        ///<summary>Order with account and mode is DMA, but that exchange is not setup for this account</summary>
        AccountIsDmaButNotSetupForExchange = 80,

        ///<summary>Cannot place order, as exchange is in Auction status</summary>
        CannotPlaceOrderInAuction = 81,

        /// <summary>Switch from Limit to Stop or Stop limit order and vice versa are not supported</summary>
        InvalidOrderTypeChange = 82,

        ///<summary>
        /// Order deactivated due to too many rejects from the external market dealers
        /// or too many undeelts for an agni aggregate ticket in a given time.
        ///</summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Undealts")]
        TooManyDealerRejectsOrUndealtsInTime = 83,

        /// <summary>Reject due to an existing identical priced (directly overlapping) working order</summary>
        SamePricedOrderAlreadyExists = 84,

        /// <summary>Cannot place order, as the price is too favorable and risks to break the aggressive price tolerance.</summary>
        PriceExceedsAggressiveTolerance = 85,

        /// <summary>
        /// Order cannot be placed as it will close (at some point in future) the position of the entry order.
        /// Cannot place stop losses and take profits as entry order is not yet activated.
        /// </summary>
        TooFarFromEntryOrder = 86,

        /// <summary>Guaranteed StopLoss are not allowed for this instrument type</summary>
        GuaranteedStopNotAllowedForContractType = 87,

        /// <summary>
        /// Requested duration for an order is not supported
        /// </summary>
        DurationNotSupported = 88,

        /// <summary>
        /// Code 89, a distance check between the limit and stop prices. The ordering checks for the
        /// same pair of prices are 101 to 104.
        /// </summary>
        LimitTooFarFromStop = 89,

        /// <summary>The server could not calculate the Margin for your Order</summary>
        MarginCalcFailure = 90,

        /// <summary>
        /// Code 91 compares against a related order. OrderRelatedPositionMismatch (65) covers a
        /// related position instead.
        /// </summary>
        AmountDiffersFromAmountOnRelatedOrder = 91,

        /// <summary>
        /// Amendments are not supported during break session
        /// </summary>
        AmendmentsNotSupportedInBreakSession = 92,

        /// <summary>
        /// The end date of the order can't be after the expiry of the underliyng instrument
        /// </summary>
        GtdOrderCannotBeLaterThanExpiry = 93,

        /// <summary>
        /// Code 94. GtdOrderCannotBeLaterThanExpiry (93) concerns an order's end date rather than
        /// an instrument that has already expired.
        /// </summary>
        InstrumentHasExpired = 94,

        /// <summary>
        /// The ClientCannotCancel order reson applies only to Market expiry orders.
        /// </summary>
        ClientCannotCancelMarketExpiryOrder = 95,

        /// <summary>
        /// Code 96. InvalidOrderTypeChange (82) covers switching an existing order's type, not a
        /// type that is unsupported outright.
        /// </summary>
        OrderTypeNotSupported = 96,

        /// <summary>
        /// Code 97 measures price distance to the other order of an OCO pair, whereas
        /// TooCloseToMarket (31) measures distance to the market.
        /// </summary>
        TooCloseToOcoRelatedOrderPrice = 97,

        /// <summary>
        /// Code 98, a dealer rejection of the request itself, distinct from
        /// ClientCancelsQuoteRequest (23) and DealerCantQuote (17).
        /// </summary>
        DealerRejectsQuoteRequest = 98,

        /// <summary>
        /// Code 99, a delta-specific variant of 98. A check for 98 alone does not catch it.
        /// </summary>
        DealerRejectsQuoteRequestExceedsDelta = 99,

        ///<summary>For Option-Barrier orders, the contract values entered is not within the percentage value allowed for barrier verification</summary>
        InvalidOBContractValues = 100,

        /// <summary>
        /// Code 101. Codes 101 to 104 cover limit-versus-stop ordering by side. For example, a sell
        /// with limit 105 and stop 100 falls here.
        /// </summary>
        LimitOrderHigherThanStopOnSell = 101,

        /// <summary>
        /// Code 102, the buy-side mirror of 101: a buy whose limit price is below its stop price.
        /// </summary>
        LimitOrderLowerThanStopOnBuy = 102,

        /// <summary>
        /// Code 103 states the same buy-side relation as 102 (stop above limit), named from the
        /// stop order's side.
        /// </summary>
        StopOrderHigherThanLimitOnBuy = 103,

        /// <summary>
        /// Code 104 states the same sell-side relation as 101 (stop below limit), named from the
        /// stop order's side.
        /// </summary>
        StopOrderLowerThanLimitOnSell = 104,

        /// <summary>Client has not FIFO instruments in portfolio</summary>
        NotFifoCompliant = 105, 

        ///<summary>A Swift operation failed because a Client Iban has not been found</summary>
        CashSwiftIbanCheckFailed = 106,

        ///<summary>A Swift operation failed because a Client Bic has not been found</summary>
        CashSwiftBicCheckFailed = 107,

        ///<summary>A Swift operation failed because Clearing Code has not been found</summary>
        CashSwiftClearingCodeCheckFailed = 108,

        ///<summary>Relation Order too close to market for amount error</summary>
        TooCloseToMarketForAmount = 109,

        ///<summary>Client type does not have authorization to create an OrderRequest from iconcierge</summary>
        RequestForQuoteNotAllowedForPartnerOnlyClients = 110,

        /// <summary>Order leg buy sell differs from complex root</summary>
        BuySellDifferent = 111,

        /// <summary>Order leg instrument differs from complex root</summary>
        InstrumentDifferent = 112,

        ///<summary>A related order has already been activated</summary>
        RelatedOrderHasHitTime = 113,

        /// <summary>Order cannot be changed at this time</summary>
        OrderCannotBeChangedAtThisTime = 114,

        /// <summary>Order cannot be canceled at this time</summary>
        OrderCannotBeCanceledAtThisTime = 115, 

        ///<summary>Forced exposure reduction violation</summary>
        ForcedExposureReductionViolation = 116,

        ///<summary>Indicates that service rescheduling failed.</summary>
        InternalOrderRoutingError = 117,

        /// <summary>Relation with more than one day limit not supported for orders with ExecutionScopeIncludingMarketSessions Only</summary>
        RelationsLongerThanDayRestricted = 118,

        /// <summary>Order cannot be changed between CFD and physically settled instrument on related order</summary>
        TooLateToSwitchCashSettled = 119,

        /// <summary>Invalid allocation key used on order: key doesn't exist, is not defined on the account, or is expired</summary>
        InvalidAllocationKeyUsed = 120,

        /// <summary>Amount is lower than sum of units on allocation key being used on order</summary>
        AmountLowerThanAllocationKeyUnits = 121,

        /// <summary>The chosen allocation key is not valid on account used for an incoming order</summary>
        AllocationKeyDoesNotMatchAccount = 122,

        /// <summary>Only minimum Commission on close of a buildup position</summary>
        PositionBuildupMinCommissionViolation = 123,

        /// <summary>Cant close all positions. Job in progress</summary>
        CloseAllPositionsAlreadyBeingClosed = 124,

        /// <summary>The instrument for an order does not support position buildup functions.</summary>
        PositionBuildupNotValidForInstrument = 125,

        /// <summary>The account used for an incoming order is subject to trade restriction</summary>
        AccountIsTradeRestricted = 126,

        ///<summary>
        /// Client cannot manually change an existing stop out order
        ///</summary>
        ClientCannotChangeStopOutOrder = 127,

        ///<summary>
        /// The amount used for an incoming order is not a multiple of the size specified by the allocation key
        ///</summary>
        AmountNotMultipleOfAllocationKeyUnits = 128,

        ///<summary>
        /// Target price/spot exposure ratio fell below the preset limit during last repricing cycle.
        ///</summary>
        BarrierTooCloseToSpot = 129,

        /// <summary>Option exercise cannot be placed after cutoff time</summary>
        OptionExerciseAfterCutoff = 130,

        /// <summary>
        /// Code 131. Values 10 and 136 to 140 are not defined in this enum, so code must not assume
        /// the numbering has no gaps.
        /// </summary>
        NetPositionCloseOrderAlreadyExist = 131,

        /// <summary>Related order was rejected.</summary>
        RelatedOrderWasRejected = 132,

        /// <summary>Can not place order as market order exists for net position instrument</summary>
        MarketOrderExistForNetPositionInstrument = 133,

        /// <summary>Orders placed must be opposite in direction as existing working child order on instrument</summary>
        PostingModeViolation = 134,

        /// <summary>Client settings may restrict the order</summary>
        TradingProfileViolation = 135,

        /// <summary>Order value cannot be larger than 150% of average daily volume (basket impact trading)</summary>
        OrderValueExceedsAverageDailyVolumePct = 141,

        /// <summary>The order violates the company policy regarding market impact</summary>
        MarketImpactTooHigh = 142,
        None = Accepted,
        NoError = Accepted,
        AllOk = Accepted,
        Ok = Accepted,
        NONE = Accepted,
        NoReason = Accepted,
        NoErrorsHaveBeenDetected = Accepted,
        sTrR_NoRejectError = Accepted,
        NotDefined = Accepted,
        Undefined = Accepted,
        InvalidIType = IllegalInstrumentType,
        InvalidIid = IllegalInstrumentId,
        UnknownInstrument = IllegalInstrumentId,
        InvalidAmount = IllegalAmount,
        InvalidAmountPrice = AmountInPriceCurrencyNoAllowed,
        InvalidInstrument = InstrumentNotAllowed,
        InvalidAccount = IllegalAccount,
        Account = IllegalAccount,
        AccountNotAvailableForTrading = IllegalAccount,
        InvalidDate = IllegalDate,
        sTrR_InvalidDate = IllegalDate,
        DealerBusy = DealerIsBusy,
        DealerUnavailable = DealerIsUnavailable,
        RequestTypeNotSupported = IllegalRequest,
        OrderIdNotFound = OrderNotFound,
        DealerNoQuote = DealerCantQuote,
        UnableToFirmToClient = DealerCantQuote,
        InvalidPrice = PriceOff,
        DealerLostConnection = DealerDisconnected,
        QuoteTimedOut = QuoteHasTimedOut,
        SupressedByMarketLogic = BusinessRuleViolation,
        InsufficientFunds = InsufficientCash,
        UserMarginExceeded = WouldExceedMargin,
        BorderlineMarginExceeded = MarginBorderline,
        ContractSizeTooSmall = TradeTooSmall,
        PriceChangedTooMuch = RequoteRequired,
        WrongSidePrice = OnWrongSideOfMarket,
        RepeatedTradeOnAutoQuote = RepeatTradeOnAutoQuote,
        TooLateToCancel = TooLateToCancelOrder,
        DealerBusyNoTrade = DealerCantTrade,
        PriceTooFarFromMarket = TooFarFromMarket,
        MutualFundFundClosed = FundClosed,
        MutualFundFundSixeCloseTOZero = FundUnitsNotAvailable,
        ShortTradingNotAllowed = ShortTradeDisabled,
        TradingIsSuspendedForThisInstrument = InstrumentSuspended,
        InactiveInstrument = InstrumentSuspended,
        ResponseTimedOut = TradeNotCompleted,
        ReorderCancelByUserAlreadySent = AlreadyPendingCancelReplace,
        OrderTimedOut = OrderStale,
        TooLateToChange = TooLateToChangeOrder,
        FXNotAvailableForSubscription = NotTradableAtPresent,
        InstrumentInvalidForDirectAcessTrading = DirectAccessNotAllowed,
        OrderPlacementNotAllowedForBroker = WbtOrderPlacementNotAllowed,
        CcardInvalid = CardNotValid,
        CcardInvalidExpiryTime = CardDataInvalid,
        CcardDeclined = DeclinedByProvider,
        CcardTooManyDeposit = AboveRunningSumLimit,
        TooManyOutstandingCashRequests = CashServerBusy,
        OneClickNotAvailable = OnMarginDuringOneclickTrade,
        DataWithheld = NoDataAccess,
        BadBarrierValues = InvalidBarrier,
        OrderAmountLimitExceeded = OrderValueTooLarge,
        InsufficientCredit = CreditLow,
        TooMuchTrading = TooManyDealerRejectsOrUndealtsInTime,
        UnsupportedOrderCharacteristic = OrderTypeNotSupported,
        InvalidExpiration = InstrumentHasExpired,
        AllocationKeyNotFound = InvalidAllocationKeyUsed,
        InvalidInstrumentForPositionGeneration = PositionBuildupNotValidForInstrument,
        CloseAllAlreadyClosed = CloseAllPositionsAlreadyBeingClosed,
        AccountTradeRestricted = AccountIsTradeRestricted,
        DigitalOptionBarrierTooCloseToMarket = BarrierTooCloseToSpot,
        DigitalOptionExciseInvalid = OptionExerciseAfterCutoff,
        ClosingOrderExisting = NetPositionCloseOrderAlreadyExist,
        FailedLinkedOrder = RelatedOrderWasRejected,
        TradingProfileRestricted = TradingProfileViolation,
        MarketImpactLimitExceeded = MarketImpactTooHigh,
        NetOutstandingClosureOrderExisting = MarketOrderExistForNetPositionInstrument,
        TradeStepViolation = AmountNotMultipleOfAllocationKeyUnits,
        TradeStepBaseViolation = AmountLowerThanAllocationKeyUnits,
        UserInBlockedState = 136,
        AccountUnderPartner = 137,
        ForexAggregationTradeRejected = 138,
        VersionMismatch = 139,
        sTrR_Denied = 140,
        InstrumentDeactivated = 143,
        FillOrKillFailure = 144,
    }
}
