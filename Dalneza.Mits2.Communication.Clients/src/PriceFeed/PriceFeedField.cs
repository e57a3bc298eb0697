/*
 * Assigns a fixed integer number to each price-feed field, so a field can be named in code but
 * stored, passed or compared as an int. Most members from Bid to TiltProvider also carry a
 * ComAliasName string, and the rest are either bare numbered fields or aliases that reuse another
 * member's number. Because many names share a value, equality tests compare numbers, and turning a
 * value back into a name may give any of its names. Numbers are explicit nearly everywhere, so the
 * order of members in the source does not decide their values.
 */
namespace Dalneza.Mits2.Communication.Clients.PriceFeed
{
    [System.Serializable()]
    public enum PriceFeedField
    {
        /// <summary>
        /// Zero is the default of any unset PriceFeedField field or array element, so an
        /// uninitialised value reads as None, and also as Unknown, which is declared at the end
        /// with the same number.
        /// </summary>
        None = 0,

        /// <summary>
        /// The ComAliasName string belongs to the metadata of this named field and can be read back
        /// only by reflecting on that field. Aliases such as BidPrice carry no attribute, and
        /// Enum.GetName for the value 1 is not guaranteed to return "Bid", so going from a value to
        /// its alias string through a name can find nothing.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName("ClmFidBid")]
        Bid = 1,

        [System.Runtime.InteropServices.ComAliasName("ClmFidAsk")]
        Ask = 2,

        [System.Runtime.InteropServices.ComAliasName("ClmFidMid")]
        Mid = 3,

        [System.Runtime.InteropServices.ComAliasName("ClmFidOpen")]
        Open = 4,

        [System.Runtime.InteropServices.ComAliasName("ClmFidLastClose")]
        LastClose = 5,

        [System.Runtime.InteropServices.ComAliasName("ClmFidLastTraded")]
        LastTraded = 6,

        [System.Runtime.InteropServices.ComAliasName("ClmFidLow")]
        Low = 7,

        [System.Runtime.InteropServices.ComAliasName("ClmFidHigh")]
        High = 8,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUpdateTime")]
        UpdateTime = 9,

        [System.Runtime.InteropServices.ComAliasName("ClmFidSyntetic")]
        Synthetic = 10,

        [System.Runtime.InteropServices.ComAliasName("ClmFidDecimals")]
        Decimals = 11,

        [System.Runtime.InteropServices.ComAliasName("ClmFidContractSize")]
        ContractSize = 12,

        [System.Runtime.InteropServices.ComAliasName("ClmFidCurrency")]
        Currency = 13,

        [System.Runtime.InteropServices.ComAliasName("ClmFidDescription")]
        Description = 14,

        [System.Runtime.InteropServices.ComAliasName("ClmFidExchangeId")]
        ExchangeId = 15,

        [System.Runtime.InteropServices.ComAliasName("ClmFidExpiryDate")]
        ExpiryDate = 16,

        [System.Runtime.InteropServices.ComAliasName("ClmFidValueDate")]
        ValueDate = 17,

        [System.Runtime.InteropServices.ComAliasName("ClmFidFigureSize")]
        FigureSize = 18,

        /// <summary>
        /// PriceToContractFactor has the same number as FigureSize, 18, so the two are one value: a
        /// switch cannot list both as case labels, and a value of 18 can format as either name.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName("ClmFidPriceToContractFactor")]
        PriceToContractFactor = 18,

        [System.Runtime.InteropServices.ComAliasName("ClmFidRequiredMargin")]
        RequiredMargin = 19,

        [System.Runtime.InteropServices.ComAliasName("ClmFidPriceCurrency")]
        PriceCurrency = 20,

        [System.Runtime.InteropServices.ComAliasName("ClmFidTradeCurrency")]
        TradeCurrency = 21,

        [System.Runtime.InteropServices.ComAliasName("ClmFidTradeable")]
        Tradeable = 22,

        [System.Runtime.InteropServices.ComAliasName("ClmFidStockBased")]
        StockBased = 23,

        [System.Runtime.InteropServices.ComAliasName("ClmFidStrike")]
        Strike = 24,

        [System.Runtime.InteropServices.ComAliasName("ClmFidPutCall")]
        PutCall = 25,

        [System.Runtime.InteropServices.ComAliasName("ClmFidNetChange")]
        NetChange = 26,

        [System.Runtime.InteropServices.ComAliasName("ClmFidPercentChange")]
        PercentChange = 27,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUnderlyingBid")]
        UnderlyingBid = 28,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUnderlyingAsk")]
        UnderlyingAsk = 29,

        [System.Runtime.InteropServices.ComAliasName("ClmFidDataAge")]
        DataAge = 30,

        [System.Runtime.InteropServices.ComAliasName("ClmFidReliabilityWarning")]
        ReliabilityWarning = 31,

        [System.Runtime.InteropServices.ComAliasName("ClmFidMarkup")]
        Markup = 32,

        [System.Runtime.InteropServices.ComAliasName("ClmFidVolume")]
        Volume = 33,

        [System.Runtime.InteropServices.ComAliasName("ClmFidOpenInterest")]
        OpenInterest = 34,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBestBid")]
        BestBid = 35,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBestAsk")]
        BestAsk = 36,

        [System.Runtime.InteropServices.ComAliasName("ClmFidClose")]
        Close = 37,

        [System.Runtime.InteropServices.ComAliasName("ClmFidExchangeIndex")]
        ExchangeIndex = 38,

        [System.Runtime.InteropServices.ComAliasName("ClmFidSuspended")]
        Suspended = 39,

        [System.Runtime.InteropServices.ComAliasName("ClmFidDivAnnounceDate")]
        DivAnnounceDate = 40,

        [System.Runtime.InteropServices.ComAliasName("ClmFidDivExDate")]
        DivExDate = 41,

        [System.Runtime.InteropServices.ComAliasName("ClmFidDivPayDate")]
        DivPayDate = 42,

        [System.Runtime.InteropServices.ComAliasName("ClmFidDivCurrency")]
        DivCurrency = 43,

        [System.Runtime.InteropServices.ComAliasName("ClmFidDividend")]
        Dividend = 44,

        [System.Runtime.InteropServices.ComAliasName("ClmFidDivType")]
        DivType = 45,

        [System.Runtime.InteropServices.ComAliasName("ClmFidLastCloseDate")]
        LastCloseDate = 46,

        [System.Runtime.InteropServices.ComAliasName("ClmFidPIPSize")]
        PipSize = 47,

        /// <summary>
        /// No member uses the number 48, so PipSize (47) and ReliabilityIndicator (49) are not
        /// adjacent values; casting 48 to this enum gives a value that Enum.IsDefined reports as
        /// undefined.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName("ClmFidReliabilityIndicator")]
        ReliabilityIndicator = 49,

        [System.Runtime.InteropServices.ComAliasName("ClmFidInstrumentType")]
        InstrumentType = 50,

        [System.Runtime.InteropServices.ComAliasName("ClmFidInitialMargin")]
        InitialMargin = 51,

        [System.Runtime.InteropServices.ComAliasName("ClmFidMaintenanceMargin")]
        MaintenanceMargin = 52,

        [System.Runtime.InteropServices.ComAliasName("ClmFidNoticeDate")]
        NoticeDate = 53,

        [System.Runtime.InteropServices.ComAliasName("ClmFidPerContractPositionLimit")]
        PerContractPositionLimit = 54,

        [System.Runtime.InteropServices.ComAliasName("ClmFidTotalPositionLimit")]
        TotalPositionLimit = 55,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUIC")]
        Uic = 56,

        [System.Runtime.InteropServices.ComAliasName("ClmIsMarketOpen")]
        IsMarketOpen = 57,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBasis")]
        Basis = 58,

        [System.Runtime.InteropServices.ComAliasName("ClmFidInstrumentID")]
        InstrumentId = 59,

        [System.Runtime.InteropServices.ComAliasName("ClmFidTimeZoneID")]
        TimeZoneId = 60,

        [System.Runtime.InteropServices.ComAliasName("ClmFidMarketOpen")]
        MarketOpen = 61,

        [System.Runtime.InteropServices.ComAliasName("ClmFidMarketClose")]
        MarketClose = 62,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBeta")]
        Beta = 63,

        [System.Runtime.InteropServices.ComAliasName("ClmFidExchangeCost")]
        ExchangeCost = 64,

        [System.Runtime.InteropServices.ComAliasName("ClmFidDelay")]
        Delay = 65,

        [System.Runtime.InteropServices.ComAliasName("ClmFidOptions")]
        Options = 66,

        [System.Runtime.InteropServices.ComAliasName("ClmFidIssuerCountry")]
        IssuerCountry = 67,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBidSize")]
        BidSize = 68,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBidYield")]
        BidYield = 69,

        [System.Runtime.InteropServices.ComAliasName("ClmFidAskSize")]
        AskSize = 70,

        [System.Runtime.InteropServices.ComAliasName("ClmFidAskYield")]
        AskYield = 71,

        [System.Runtime.InteropServices.ComAliasName("ClmFidCoupon")]
        Coupon = 72,

        [System.Runtime.InteropServices.ComAliasName("ClmFidFirstCouponDate")]
        FirstCouponDate = 73,

        [System.Runtime.InteropServices.ComAliasName("ClmFidLastCouponDate")]
        LastCouponDate = 74,

        [System.Runtime.InteropServices.ComAliasName("ClmFidFrequency")]
        Frequency = 75,

        [System.Runtime.InteropServices.ComAliasName("ClmFidMaturity")]
        Maturity = 76,

        [System.Runtime.InteropServices.ComAliasName("ClmFidPrincipalValue")]
        PrincipalValue = 77,

        [System.Runtime.InteropServices.ComAliasName("ClmFidSettlementDateRule")]
        SettlementDateRule = 78,

        [System.Runtime.InteropServices.ComAliasName("ClmFidExCouponDateRule")]
        ExCouponDateRule = 79,

        [System.Runtime.InteropServices.ComAliasName("ClmFidDayCountRule")]
        DayCountRule = 80,

        [System.Runtime.InteropServices.ComAliasName("ClmFidHolidayCalendar")]
        HolidayCalendar = 81,

        [System.Runtime.InteropServices.ComAliasName("ClmFidDirtyComponent")]
        DirtyComponent = 82,

        [System.Runtime.InteropServices.ComAliasName("ClmFidQuoteSize")]
        QuoteSize = 83,

        [System.Runtime.InteropServices.ComAliasName("ClmFidDuration")]
        Duration = 84,

        [System.Runtime.InteropServices.ComAliasName("ClmFidIsLiquid")]
        IsLiquid = 85,

        [System.Runtime.InteropServices.ComAliasName("ClmFidIsVWAP")]
        IsVwap = 86,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUnderlyingVWAPBid")]
        UnderlyingVwapBid = 87,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUnderlyingVWAPOffer")]
        UnderlyingVwapOffer = 88,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUnderlyingPIPSize")]
        UnderlyingPipSize = 89,

        [System.Runtime.InteropServices.ComAliasName("ClmFidTime")]
        Time = 90,

        [System.Runtime.InteropServices.ComAliasName("ClmFidTickSize")]
        TickSize = 91,

        [System.Runtime.InteropServices.ComAliasName("ClmFidLiveSystemType")]
        LiveSystemType = 92,

        /// <summary>
        /// IsAutoQuoted is the only member between Bid and TiltProvider without a ComAliasName, so
        /// reflecting on this field finds no alias string.
        /// </summary>
        IsAutoQuoted = 93,

        [System.Runtime.InteropServices.ComAliasName("ClmFidRating")]
        Rating = 94,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBeta240")]
        Beta240 = 95,

        [System.Runtime.InteropServices.ComAliasName("ClmFidIsPitTraded")]
        IsPitTraded = 96,

        [System.Runtime.InteropServices.ComAliasName("ClmFidPitOpen")]
        PitOpen = 97,

        [System.Runtime.InteropServices.ComAliasName("ClmFidPitClose")]
        PitClose = 98,

        [System.Runtime.InteropServices.ComAliasName("ClmFidLastTradedSize")]
        LastTradedSize = 99,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBeta420")]
        Beta420 = 100,

        [System.Runtime.InteropServices.ComAliasName("ClmFidLotSize")]
        LotSize = 101,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBaseContractID")]
        BaseContractId = 102,

        [System.Runtime.InteropServices.ComAliasName("ClmFidValuationType")]
        ValuationType = 103,

        [System.Runtime.InteropServices.ComAliasName("ClmFidIsEODPrice")]
        IsEodPrice = 104,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBidPricePerContract")]
        BidPricePerContract = 105,

        [System.Runtime.InteropServices.ComAliasName("ClmFidAskPricePerContract")]
        AskPricePerContract = 106,

        [System.Runtime.InteropServices.ComAliasName("ClmFidLastTradePricePerContract")]
        LastTradePricePerContract = 107,

        [System.Runtime.InteropServices.ComAliasName("ClmFidClosePricePerContract")]
        ClosePricePerContract = 108,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBestBidProvider")]
        BestBidProvider = 109,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBestAskProvider")]
        BestAskProvider = 110,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUnderlyingUIC")]
        UnderlyingUIC = 111,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUnderlyingInstrumentID")]
        UnderlyingInstrumentID = 112,

        [System.Runtime.InteropServices.ComAliasName("ClmFidTicker")]
        Ticker = 113,

        [System.Runtime.InteropServices.ComAliasName("ClmFidISINcode")]
        IsinCode = 114,

        [System.Runtime.InteropServices.ComAliasName("ClmFidIssueDate")]
        IssueDate = 115,

        [System.Runtime.InteropServices.ComAliasName("ClmFidIssuerName")]
        IssuerName = 116,

        [System.Runtime.InteropServices.ComAliasName("ClmFidIssuePrice")]
        IssuePrice = 117,

        [System.Runtime.InteropServices.ComAliasName("ClmFidIssueYield")]
        IssueYield = 118,

        [System.Runtime.InteropServices.ComAliasName("ClmFidIssueVolume")]
        IssueVolume = 119,

        [System.Runtime.InteropServices.ComAliasName("ClmFidSettlementPrice")]
        SettlementPrice = 120,

        [System.Runtime.InteropServices.ComAliasName("ClmFidName")]
        Name = 121,

        [System.Runtime.InteropServices.ComAliasName("ClmFidProviderId")]
        ProviderId = 122,

        [System.Runtime.InteropServices.ComAliasName("ClmFidOrderExpiryTime")]
        OrderExpiryTime = 123,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBand")]
        Band = 124,

        [System.Runtime.InteropServices.ComAliasName("ClmFidLotSizeType")]
        LotSizeType = 125,

        [System.Runtime.InteropServices.ComAliasName("ClmFidTilt")]
        Tilt = 126,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUnderlyingFuturePrice")]
        UnderlyingFuturePrice = 127,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUnderlyingIndexPrice")]
        UnderlyingIndexPrice = 128,

        [System.Runtime.InteropServices.ComAliasName("ClmFidMinimumLotSize")]
        MinimumLotSize = 129,

        [System.Runtime.InteropServices.ComAliasName("ClmFidMinimumOrderValue")]
        MinimumOrderValue = 130,

        [System.Runtime.InteropServices.ComAliasName("ClmFidLastTradeTime")]
        LastTradeTime = 131,

        [System.Runtime.InteropServices.ComAliasName("ClmFidIsMarketMakingCFD")]
        IsMarketMakingCFD = 132,

        [System.Runtime.InteropServices.ComAliasName("ClmFidLiquidityFactor")]
        LiquidityFactor = 133,

        [System.Runtime.InteropServices.ComAliasName("ClmFidOrderSizeOffsetBid")]
        OrderSizeOffsetBid = 134,

        [System.Runtime.InteropServices.ComAliasName("ClmFidOrderSizeOffsetAsk")]
        OrderSizeOffsetAsk = 135,

        [System.Runtime.InteropServices.ComAliasName("ClmFidCFDIndexCalcMethod")]
        CfdIndexCalcMethod = 136,

        [System.Runtime.InteropServices.ComAliasName("ClmFidLastBidAskTime")]
        LastBidAskTime = 137,

        [System.Runtime.InteropServices.ComAliasName("ClmFidCorpActionOverwrite")]
        CorpActionOverwrite = 138,

        [System.Runtime.InteropServices.ComAliasName("ClmFidCostBuy")]
        CostBuy = 139,

        [System.Runtime.InteropServices.ComAliasName("ClmFidCostSell")]
        CostSell = 140,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUpFrontCostBuy")]
        UpFrontCostBuy = 141,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUpFrontCostSell")]
        UpFrontCostSell = 142,

        [System.Runtime.InteropServices.ComAliasName("ClmFidCostIfFilledBuy")]
        CostIfFilledBuy = 143,

        [System.Runtime.InteropServices.ComAliasName("ClmFidCostIfFilledSell")]
        CostIfFilledSell = 144,

        [System.Runtime.InteropServices.ComAliasName("ClmFidTradeDataAttributes")]
        TradeDataAttributes = 145,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBasisFrozen")]
        BasisFrozen = 146,

        [System.Runtime.InteropServices.ComAliasName("ClmFidFreezeBasis")]
        FreezeBasis = 147,

        [System.Runtime.InteropServices.ComAliasName("ClmFidFreezeTime")]
        FreezeTime = 148,

        [System.Runtime.InteropServices.ComAliasName("ClmFidUnFreezeTime")]
        UnFreezeTime = 149,

        [System.Runtime.InteropServices.ComAliasName("ClmFidCalcMethodOverride")]
        CalcMethodOverride = 150,

        [System.Runtime.InteropServices.ComAliasName("ClmFidCalcMethodOverrideMethod")]
        CalcMethodOverrideMethod = 151,

        [System.Runtime.InteropServices.ComAliasName("ClmFidBaseInstrumentID")]
        BaseInstrumentId = 152,

        [System.Runtime.InteropServices.ComAliasName("ClmFidReliabilityIndicatorBid")]
        ReliabilityIndicatorBid = 153,

        [System.Runtime.InteropServices.ComAliasName("ClmFidReliabilityIndicatorAsk")]
        ReliabilityIndicatorAsk = 154,

        [System.Runtime.InteropServices.ComAliasName("ClmFidTiltInPips")]
        TiltInPips = 155,

        [System.Runtime.InteropServices.ComAliasName("ClmFidTiltProvider")]
        TiltProvider = 156,

        /// <summary>
        /// No member from here to the end of the enum carries a ComAliasName, so these fields exist
        /// only as a name and a number.
        /// </summary>
        IsVisibleToClients = 157,

        ExpiryDateTimeUtc = 158,

        CoreSpread = 159,

        ClientMinimumSpread = 160,

        SubType = 161,

        ContinuousUic = 162,

        BaseUic = 163,

        BestClientBid = 164,

        BestClientAsk = 165,

        BasisOffsetPrice = 166,

        EodPrice = 167,

        PnLEodTime = 168,

        PnLEodTimeZone = 169,

        SwapBid = 170,

        SwapAsk = 171,

        ForwardSpotBid = 172,

        ForwardSpotAsk = 173,

        SpotDate = 174,

        ExchangeCostMember = 175,

        UnderlyingBidWithTilt = 176,

        UnderlyingAskWithTilt = 177,

        LiquidityProviderProfileId = 178,

        /// <summary>
        /// The numbers 179 and 180 are skipped, so LiquidityProviderProfileId (178) and
        /// PartnerBidAmount (181) are not consecutive.
        /// </summary>
        PartnerBidAmount = 181,

        PartnerAskAmount = 182,

        IsPartnerOnlyProfile = 183,

        TotalSidedPartnerBidLiquidity = 184,

        TotalSidedPartnerAskLiquidity = 185,

        MinPossibleTilt = 186,

        MaxPossibleTilt = 187,

        MidPricePerContract = 188,

        DayConvention = 189,

        BorrowingCostRate = 190,

        IgnoreCorporateActionBid = 191,

        IgnoreCorporateActionAsk = 192,

        SettlementId = 193,

        LastTradedType = 194,

        /// <summary>
        /// From here the numbers are sparse. After LastTradedType (194) this section jumps to 259;
        /// the numbers 195 to 243 are assigned further down, and no member takes 244 to 258.
        /// </summary>
        BoxedPrice = 259,

        BidMarketLiquidity = 266,

        AskMarketLiquidity = 267,

        BidLargestQuantity = 340,

        AskLargestQuantity = 341,

        LastPrice = 381,

        LastPriceTime = 382,

        /// <summary>
        /// The Greeks fields form one unbroken run from 397 to 414: ten numbers up to
        /// GreeksCalcTimeStampMid (406), then eight Trade numbers up to GreeksCalcTimeStampTrade
        /// (414).
        /// </summary>
        GreeksVolumeMid = 397,

        GreeksVolatilityBid = 398,

        GreeksVolatilityAsk = 399,

        GreeksVolatilityMid = 400,

        GreeksDeltaMid = 401,

        GreeksGammaMid = 402,

        GreeksVegaMid = 403,

        GreeksRhoMid = 404,

        GreeksThetaMid = 405,

        GreeksCalcTimeStampMid = 406,

        GreeksVolumeTrade = 407,

        GreeksVolatilityTrade = 408,

        GreeksDeltaTrade = 409,

        GreeksGammaTrade = 410,

        GreeksVegaTrade = 411,

        GreeksRhoTrade = 412,

        GreeksThetaTrade = 413,

        GreeksCalcTimeStampTrade = 414,

        /// <summary>
        /// PriceType is 32768 + 512 = 33280. The PriceType family (33280 to 33292) and
        /// DisplayExchangeId (32825) are the only members at or above 32768, far above the plain
        /// numbers, whose largest is 414. These values need the enum's int underlying type and
        /// would not fit in a 16-bit short.
        /// </summary>
        PriceType = 32768 + 512,

        /// <summary>
        /// PriceTypeBid and PriceTypeAsk have no explicit value and take the previous member's
        /// number plus one, 33281 and 33282. Inserting a member between them and PriceType would
        /// shift both, and PriceTypeHigh below (33283) continues directly after them.
        /// </summary>
        PriceTypeBid,

        PriceTypeAsk,

        /// <summary>
        /// DisplayExchangeId is explicit, 32768 + 57 = 32825, so it does not continue the implicit
        /// count from PriceTypeAsk, and every member after it has an explicit number too.
        /// </summary>
        DisplayExchangeId = 32768 + 57,

        // Fields the price feed subscribes to
        ActualPrice = 195,
        /// <summary>
        /// The subscribed fields from ActualPrice (195) to UseReceiveTime (224) form an unbroken
        /// run directly after LastTradedType (194). They are declared after the 32768-based
        /// members, but only the explicit numbers count.
        /// </summary>
        AskTime = 196,
        BuyMarginAmount = 197,
        Currency1 = 198,
        Currency2 = 199,
        DefaultLots = 200,
        FxSpotAsk = 201,
        FxSpotBid = 202,
        InstrumentName = 203,
        LotSizeStep = 204,
        MarkToMarketBookId = 205,
        MarketCode = 206,
        MaxLimitStopMarkupValue = 207,
        MaxLots = 208,
        MinLots = 209,
        MinQuoteLifeTime = 210,
        NonEstablishedPeriod = 211,
        PriceConversionFactor = 212,
        PriceLastTradeTime = 213,
        Quality = 214,
        SellMarginAmount = 215,
        SpotExposurePrimary = 216,
        SpotExposureSecondary = 217,
        StepLots = 218,
        SupportedOrderTypes = 219,
        Symbol = 220,
        TickId = 221,
        TradingFrozen = 222,
        TradingFrozenReason = 223,
        UseReceiveTime = 224,
        /// <summary>
        /// PriceTypeHigh to PriceTypeMasterLastPrice continue the PriceType family as 33283 to
        /// 33292 (32768 + 512 + 3 up to + 12). They are declared here but numbered straight after
        /// PriceTypeAsk.
        /// </summary>
        PriceTypeHigh = 32768 + 512 + 3,
        PriceTypeLow = 32768 + 512 + 4,
        PriceTypeLastPrice = 32768 + 512 + 5,
        PriceTypeHistOpen = 32768 + 512 + 6,
        PriceTypeHistHigh = 32768 + 512 + 7,
        PriceTypeHistLow = 32768 + 512 + 8,
        PriceTypeHistClose = 32768 + 512 + 9,
        PriceTypeMasterBid = 32768 + 512 + 10,
        PriceTypeMasterAsk = 32768 + 512 + 11,
        PriceTypeMasterLastPrice = 32768 + 512 + 12,

        // Names the client modules use: aliases of the fields above, and new fields at free
        // numbers from 225 (TradeFeedField uses the same numbers for the same fields).
        TradingSessionStatus = 225,
        /// <summary>
        /// The new fields run from 225 (TradingSessionStatus) to 243 (PriceQuotingUnitUnicode) with
        /// no gaps.
        /// </summary>
        PreviousSessionTradingSessionStatus = 226,
        TradingStatus = 227,
        TrueDelay = 228,
        StaleTickThreshold = 229,
        PriceBid = 230,
        PriceAsk = 231,
        MidPrevious = 232,
        HighAndLowTimestamp = 233,
        ContractSpecification = 234,
        DefaultExpiryDate = 235,
        ForexOptionsRtcPriceAttributesStd = 236,
        ForexOptionsRtcValidTimeStd = 237,
        ForexOptionsRtcInactivationReasonStd = 238,
        FixingMethodUnicode = 239,
        ClientIntUnicode = 240,
        ClientIntExtUnicode = 241,
        PriceQuotingUnitFul = 242,
        PriceQuotingUnitUnicode = 243,
        /// <summary>
        /// Unknown takes None's value, 0, so comparing an unset value with either name gives the
        /// same result.
        /// </summary>
        Unknown = None,
        /// <summary>
        /// FirstFieldId equals Bid, 1, the lowest non-zero number. Counting upward from it reaches
        /// unassigned numbers such as 48, 179 and 180, and the aliases below add no new numbers.
        /// </summary>
        FirstFieldId = Bid,
        /// <summary>
        /// Every member from here on is an alias that adds a name for an existing number, so
        /// Enum.GetNames lists it as a separate name while its value is already covered above.
        /// </summary>
        BidPrice = Bid,
        AskPrice = Ask,
        /// <summary>
        /// Offer, OfferSize, OfferYield and YieldAsk reach the Ask-side fields (2, 70 and 71),
        /// while Yield on its own is BidYield, 69.
        /// </summary>
        Offer = Ask,
        OfferSize = AskSize,
        Yield = BidYield,
        YieldAsk = AskYield,
        OfferYield = AskYield,
        MidRaw = Mid,
        OpenPrice = Open,
        HighPrice = High,
        LowPrice = Low,
        /// <summary>
        /// Last, LastTradedPrice and LastTraded are all 6, so a value of 6 does not show which of
        /// these names was used to produce it.
        /// </summary>
        Last = LastTraded,
        LastTradedPrice = LastTraded,
        LastUpdated = UpdateTime,
        LastUpdateTime = UpdateTime,
        TimeToday = UpdateTime,
        /// <summary>
        /// LastPriceUpdateTime and TradeTimeToday point at LastPriceTime (382), not at UpdateTime
        /// (9) as LastUpdated, LastUpdateTime and TimeToday above do.
        /// </summary>
        LastPriceUpdateTime = LastPriceTime,
        TradeTimeToday = LastPriceTime,
        Change = NetChange,
        PercentChanged = PercentChange,
        PctChange = PercentChange,
        Timer = Delay,
        DelayInSeconds = Delay,
        Tradable = Tradeable,
        InstrumentDescription = Description,
        ExchangeSymbol = Ticker,
        Expiry = ExpiryDate,
        ExpirationDate = ExpiryDate,
        /// <summary>
        /// ForwardDate and ForwardPointsDate are both ValueDate, 17.
        /// </summary>
        ForwardDate = ValueDate,
        ForwardPointsDate = ValueDate,
        OptionStrikePrice = Strike,
        DividendAmount = Dividend,
        FundingCostBuy = CostBuy,
        FundingCostSell = CostSell,
        PriceAttribute = TradeDataAttributes,
        PriceAttributes = TradeDataAttributes,
        /// <summary>
        /// UnderlyingVWAPBid differs from UnderlyingVwapBid only in letter case and has the same
        /// value, 87; UnderlyingVWAPAsk matches UnderlyingVwapOffer, 88. A case-insensitive
        /// Enum.Parse of either spelling gives the same number.
        /// </summary>
        UnderlyingVWAPBid = UnderlyingVwapBid,
        UnderlyingVWAPAsk = UnderlyingVwapOffer,
        Box = BoxedPrice,
        /// <summary>
        /// These three alias the PriceType family as 33280, 33281 and 33282, so their values move
        /// if the implicit numbering of PriceTypeBid and PriceTypeAsk changes.
        /// </summary>
        BidAskPriceType = PriceType,
        BidPriceType = PriceTypeBid,
        AskPriceType = PriceTypeAsk,
        /// <summary>
        /// SuppressSizeTriangle has the same value as DisplayExchangeId, 32825.
        /// </summary>
        SuppressSizeTriangle = DisplayExchangeId,
        /// <summary>
        /// Each volatility and Greek alias maps to a number between 398 and 405 (the Bid, Ask and
        /// Mid fields); none maps to the Trade fields from 407 to 414.
        /// </summary>
        VolatilityBid = GreeksVolatilityBid,
        ImpliedVolatilityBid = GreeksVolatilityBid,
        VolatilityAsk = GreeksVolatilityAsk,
        ImpliedVolatilityAsk = GreeksVolatilityAsk,
        VolatilityMid = GreeksVolatilityMid,
        ImpliedVolatilityMid = GreeksVolatilityMid,
        ImpliedVolatility = GreeksVolatilityMid,
        DeliverableVolatilityMid = GreeksVolatilityMid,
        Delta = GreeksDeltaMid,
        DeliverableGreekDelta = GreeksDeltaMid,
        Gamma = GreeksGammaMid,
        DeliverableGreekGamma = GreeksGammaMid,
        Vega = GreeksVegaMid,
        DeliverableGreekVega = GreeksVegaMid,
        Rho = GreeksRhoMid,
        DeliverableGreekRho = GreeksRhoMid,
        Theta = GreeksThetaMid,
        DeliverableGreekTheta = GreeksThetaMid
    }
}
