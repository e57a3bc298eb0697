/*
 * Numbers the fields of price and trade feed updates and the trading engine's own trade data.
 * Values below 0x8000 are feed and market data fields. From 0x8000 up, the existing comment marks
 * fields as internal to the engine, grouped in blocks at 0x8000, 0x8100, 0x8200, 0x8400 and
 * 0x8500. The enum is not a Flags type, so each value is an identifier and not a bit mask. Many
 * later members are aliases of earlier values, and the numbers are not in declaration order.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    ///  Defines constants for trade feed fields.
    /// </summary>
    [Serializable]
    public enum TradeFeedField
    {
        None = 0,
        /// <summary>
        /// Mid starts at 3 because Bid (1) and Ask (2) are declared in a later block, so free
        /// numbers can only be found by checking the whole enum.
        /// </summary>
        Mid = 3,
        Open = 4,
        LastClose = 5,
        LastTraded = 6,
        Low = 7,
        High = 8,
        UpdateTime = 9,
        /// <summary>
        /// From here on each member carries its hex value as a trailing comment. When adding or
        /// changing a value, keep that comment equal to the decimal; for example, 26 is 0x1A.
        /// </summary>
        NetChange = 26, // 0x0000001A
        PercentChange = 27, // 0x0000001B
        ReliabilityWarning = 31, // 0x0000001F
        Volume = 33, // 0x00000021
        OpenInterest = 34, // 0x00000022
        ReliabilityIndicator = 49, // 0x00000031
        Delay = 65, // 0x00000041
        BidSize = 68, // 0x00000044
        BidYield = 69, // 0x00000045
        AskSize = 70, // 0x00000046
        AskYield = 71, // 0x00000047
        QuoteSize = 83, // 0x00000053
        ProviderId = 122, // 0x0000007A
        /// <summary>
        /// BoxedPrice (259) sits inside the later range 244 to 264. A new number here must be
        /// checked against both blocks, because C# accepts duplicate enum values silently and a
        /// clash would simply create an alias.
        /// </summary>
        BoxedPrice = 259, // 0x00000103
        BidMarketLiquidity = 266, // 0x0000010A
        AskMarketLiquidity = 267, // 0x0000010B
        BidLargestQuantity = 340, // 0x00000154
        AskLargestQuantity = 341, // 0x00000155
        LastPrice = 381, // 0x0000017D
        LastPriceTime = 382, // 0x0000017E
        GreeksVolumeMid = 397, // 0x0000018D
        GreeksVolatilityBid = 398, // 0x0000018E
        GreeksVolatilityAsk = 399, // 0x0000018F
        GreeksVolatilityMid = 400, // 0x00000190
        GreeksDeltaMid = 401, // 0x00000191
        GreeksGammaMid = 402, // 0x00000192
        GreeksVegaMid = 403, // 0x00000193
        GreeksRhoMid = 404, // 0x00000194
        GreeksThetaMid = 405, // 0x00000195
        GreeksCalcTimeStampMid = 406, // 0x00000196
        GreeksVolumeTrade = 407, // 0x00000197
        GreeksVolatilityTrade = 408, // 0x00000198
        GreeksDeltaTrade = 409, // 0x00000199
        GreeksGammaTrade = 410, // 0x0000019A
        GreeksVegaTrade = 411, // 0x0000019B
        GreeksRhoTrade = 412, // 0x0000019C
        GreeksThetaTrade = 413, // 0x0000019D
        GreeksCalcTimeStampTrade = 414, // 0x0000019E

        //The following fields are not passed to trade feeds but used internally by the trading engine only
        AllFieldsForTrade = 32768, // 0x00008000
        /// <summary>
        /// TradeState (0x8002) is the first named field after the 0x8000 base, and TradeFeedState
        /// further down is an alias of it.
        /// </summary>
        TradeState = 32770, // 0x00008002
        Strike = 32777, // 0x00008009
        ExpiryDate = 32778, // 0x0000800A
        ValueDate = 32779, // 0x0000800B
        SpotDate = 32780, // 0x0000800C
        RelativeDays = 32781, // 0x0000800D
        MarketPriceToContractPrice = 32782, // 0x0000800E
        DealerBid = 32784, // 0x00008010
        DealerAsk = 32785, // 0x00008011
        SpotBid = 32786, // 0x00008012
        SpotAsk = 32787, // 0x00008013
        SwapBid = 32788, // 0x00008014
        SwapAsk = 32789, // 0x00008015
        /// <summary>
        /// Price (0x8018) follows SwapAsk (0x8015). The gap at 0x8016 is taken by TradeDataFlags,
        /// which is declared much further down.
        /// </summary>
        Price = 32792, // 0x00008018
        ServerTime = 32799, // 0x0000801F
        PlaceMarketPrice = 32802, // 0x00008022
        DirectAccessOrder = 32808, // 0x00008028
        InstrSpecFlags = 32812, // 0x0000802C

        /// <summary>
        /// TradableFlags and DisplayExchangeId are consecutive at 0x8038 and 0x8039, and
        /// SuppressSizeTriangle below is an alias of DisplayExchangeId.
        /// </summary>
        TradableFlags = 32824, // 0x00008038
        DisplayExchangeId = 32825, // 0x00008039

        /// <summary>
        /// A second internal block starts at 0x8100 with Account. TradeDataBaseCombined (0x8180)
        /// and the six Comp fields declared later lie between this block and 0x8200.
        /// </summary>
        Account = 33025, // 0x00008101
        InstrumentType = 33027, // 0x00008103
        Instrument = 33028, // 0x00008104
        Amount = 33029, // 0x00008105
        AmountInPriceCurrency = 33030, // 0x00008106
        AllowAmountInPriceCurrency = 33031, // 0x00008107
        PutCall = 33032, // 0x00008108
        PriceCurrency = 33039, // 0x0000810F

        OrderId = 33046, // 0x00008116
        BuySell = 33047, // 0x00008117
        PlaceOrderType = 33049, // 0x00008119
        PlaceOrderDuration = 33050, // 0x0000811A
        PlaceOrderRelation = 33051, // 0x0000811B
        OtherOrderId = 33052, // 0x0000811C
        OrderNote = 33053, // 0x0000811D
        ErrorCode = 33054, // 0x0000811E
        Timeout = 33056, // 0x00008120
        SubObjectHandle = 33057, // 0x00008121
        PlaceCfdAtMarketPrice = 33059, // 0x00008123
        UpFrontCost = 33060, // 0x00008124
        CommissionIfFilled = 33061, // 0x00008125
        OtherPositionId = 33062, // 0x00008126
        SecondOtherOrderId = 33063, // 0x00008127
        PriceLevel2 = 33065, // 0x00008129
        RecommendationId = 33066, // 0x0000812A
        MarketDepthState = 33067, // 0x0000812B
        OrderExpiryDateTime = 33069, // 0x0000812D
        TrailingStopPriceDiff = 33070, // 0x0000812E
        TrailingStopPriceChangeThreshold = 33071, // 0x0000812F
        ExpirationCut = 33072, // 0x00008130
        LowerBarrier = 33073, // 0x00008131
        UpperBarrier = 33074, // 0x00008132
        SecondOtherPositionId = 33075, // 0x00008133
        ContractId = 33076, // 0x00008134
        PositionBuildUp = 33077, // 0x00008135
        AllocationKeyId = 33078, // 0x00008136
        CashSettled = 33079, // 0x00008137
        OpenCloseType = 33080, // 0x00008138
        TradeOrigin = 33081, // 0x00008139
        AlgoStrategyId = 33082, // 0x0000813A
        LinkType = 33083, // 0x0000813B
        LinkId = 33084, // 0x0000813C

        /// <summary>
        /// Price types open a block at 0x8200, and TradeDataBaseLocal is an alias of this base. The
        /// bid and ask price types follow at +1 and +2 and are aliased again by BidPriceType,
        /// AskPriceType and the fldComp names.
        /// </summary>
        PriceType = 33280, // 0x00008200
        PriceTypeBid = 33281, // 0x00008201
        PriceTypeAsk = 33282, // 0x00008202

        NoticeDate = 33289, // 0x00008209
        TickSize = 33292, // 0x0000820C
        TradeDataAttributes = 33293, // 0x0000820D
        UnderlyingBid = 33298, // 0x00008212
        UnderlyingAsk = 33299, // 0x00008213

        // Cost - for Portfolio Pricing System only (like Greeks)
        CostBuy = 33300, // 0x00008214
        /// <summary>
        /// CostSell directly follows CostBuy, at 0x8214 and 0x8215, just after the underlying bid
        /// and ask at 0x8212 and 0x8213.
        /// </summary>
        CostSell = 33301, // 0x00008215

        /// <summary>
        /// Depth fields run ten levels per side, but the offsets differ between series. BidLevel n
        /// is 0x8400 + n, while BidSizeLevel n is 0x8420 + n - 1 and BidOrdersLevel n is 0x8440 + n
        /// - 1. So BidLevel3 is 0x8403 but BidSizeLevel3 is 0x8422.
        /// </summary>
        BidLevels = 33536, // 0x00008400
        BidLevel1 = 33537, // 0x00008401
        BidLevel2 = 33538, // 0x00008402
        BidLevel3 = 33539, // 0x00008403
        BidLevel4 = 33540, // 0x00008404
        BidLevel5 = 33541, // 0x00008405
        BidLevel6 = 33542, // 0x00008406
        BidLevel7 = 33543, // 0x00008407
        BidLevel8 = 33544, // 0x00008408
        BidLevel9 = 33545, // 0x00008409
        BidLevel10 = 33546, // 0x0000840A
        BidSizeLevel1 = 33568, // 0x00008420
        BidSizeLevel2 = 33569, // 0x00008421
        BidSizeLevel3 = 33570, // 0x00008422
        BidSizeLevel4 = 33571, // 0x00008423
        BidSizeLevel5 = 33572, // 0x00008424
        BidSizeLevel6 = 33573, // 0x00008425
        BidSizeLevel7 = 33574, // 0x00008426
        BidSizeLevel8 = 33575, // 0x00008427
        BidSizeLevel9 = 33576, // 0x00008428
        BidSizeLevel10 = 33577, // 0x00008429
        BidOrdersLevel1 = 33600, // 0x00008440
        BidOrdersLevel2 = 33601, // 0x00008441
        BidOrdersLevel3 = 33602, // 0x00008442
        BidOrdersLevel4 = 33603, // 0x00008443
        BidOrdersLevel5 = 33604, // 0x00008444
        BidOrdersLevel6 = 33605, // 0x00008445
        BidOrdersLevel7 = 33606, // 0x00008446
        BidOrdersLevel8 = 33607, // 0x00008447
        BidOrdersLevel9 = 33608, // 0x00008448
        BidOrdersLevel10 = 33609, // 0x00008449

        /// <summary>
        /// Ask depth mirrors bid depth 0x80 higher in every series. AskLevel1 is 0x8481 against
        /// BidLevel1 at 0x8401, and AskSizeLevel1 is 0x84A0 against BidSizeLevel1 at 0x8420.
        /// </summary>
        AskLevels = 33664, // 0x00008480
        AskLevel1 = 33665, // 0x00008481
        AskLevel2 = 33666, // 0x00008482
        AskLevel3 = 33667, // 0x00008483
        AskLevel4 = 33668, // 0x00008484
        AskLevel5 = 33669, // 0x00008485
        AskLevel6 = 33670, // 0x00008486
        AskLevel7 = 33671, // 0x00008487
        AskLevel8 = 33672, // 0x00008488
        AskLevel9 = 33673, // 0x00008489
        AskLevel10 = 33674, // 0x0000848A

        AskSizeLevel1 = 33696, // 0x000084A0
        AskSizeLevel2 = 33697, // 0x000084A1
        AskSizeLevel3 = 33698, // 0x000084A2
        AskSizeLevel4 = 33699, // 0x000084A3
        AskSizeLevel5 = 33700, // 0x000084A4
        AskSizeLevel6 = 33701, // 0x000084A5
        AskSizeLevel7 = 33702, // 0x000084A6
        AskSizeLevel8 = 33703, // 0x000084A7
        AskSizeLevel9 = 33704, // 0x000084A8
        AskSizeLevel10 = 33705, // 0x000084A9
        AskOrdersLevel1 = 33728, // 0x000084C0
        AskOrdersLevel2 = 33729, // 0x000084C1
        AskOrdersLevel3 = 33730, // 0x000084C2
        AskOrdersLevel4 = 33731, // 0x000084C3
        AskOrdersLevel5 = 33732, // 0x000084C4
        AskOrdersLevel6 = 33733, // 0x000084C5
        AskOrdersLevel7 = 33734, // 0x000084C6
        AskOrdersLevel8 = 33735, // 0x000084C7
        AskOrdersLevel9 = 33736, // 0x000084C8
        AskOrdersLevel10 = 33737, // 0x000084C9

        /// <summary>
        /// The forex option Greeks run consecutively from 0x8500 to 0x8506. DeltaForex, GammaForex
        /// and similar names below are their aliases, separate from the Delta and Gamma aliases of
        /// the mid Greeks.
        /// </summary>
        ForexOptionGamma = 33792, // 0x00008500
        ForexOptionDelta = 33793, // 0x00008501
        ForexOptionTheta = 33794, // 0x00008502
        ForexOptionRho = 33795, // 0x00008503
        ForexOptionPhi = 33796, // 0x00008504
        ForexOptionVega = 33797, // 0x00008505
        ForexOptionMidVol = 33798, // 0x00008506
        /// <summary>
        /// Margin and order limit fields run from 0x8510 to 0x8519, and each in-ticks limit is
        /// directly followed by a field of the same name prefixed with Use.
        /// </summary>
        InitialMargin = 33808, // 0x00008510
        MaintenanceMargin = 33809, // 0x00008511
        MaxFromMarket = 33810, // 0x00008512
        MaxInMarket = 33811, // 0x00008513
        MaxGStopOrderSize = 33812, // 0x00008514
        MaxFromMarketInTicks = 33813, // 0x00008515
        UseMaxFromMarketInTicks = 33814, // 0x00008516
        MaxInMarketInTicks = 33815, // 0x00008517
        UseMaxInMarketInTicks = 33816, // 0x00008518
        MaxOrderAmount = 33817, // 0x00008519,

        // Market data fields below 0x8000 and the bounds of the trade data ranges the trade classes test
        Pair = 1000,
        /// <summary>
        /// Fields 1000 to 1055 lie below 0x8000, on the market data side of the boundary in the
        /// existing comment, and carry no hex comments.
        /// </summary>
        Counterparty = 1001,
        UserName = 1002,
        ComboID = 1003,
        MsgState = 1004,
        Deliverable = 1005,
        RfqRole = 1006,
        RfqType = 1007,
        ComboWidth = 1008,
        YellowKey = 1009,
        RfqState = 1010,
        OptionStyle = 1011,
        ExecutionType = 1012,
        OrderType = 1013,
        TimeInForce = 1014,
        DecimalPlaces = 1015,
        MaturityDays = 1016,
        TradeId = 1017,
        PriceEqtyOpt = 1018,
        AllInPrice = 1019,
        Deemed = 1020,
        TradeOccurred = 1021,
        CurrencyFilledAmount = 1022,
        BaseFilledAmount = 1023,
        ParentOrderId = 1024,
        MaturityDaysIn = 1025,
        Date = 1026,
        LastTradeTime = 1027,
        DealDate = 1028,
        BtsDate = 1029,
        IdleSince = 1030,
        ValueDateIn = 1031,
        IsMarginTrade = 1032,
        IsTriangulation = 1033,
        OptionWarning = 1034,
        IsRfq = 1035,
        IsPartialFill = 1036,
        IsAllocated = 1037,
        TradeReferenceId = 1038,
        VampMid = 1039,
        VampMpx = 1040,
        DealerVampMid = 1041,
        DealerVampMpx = 1042,
        DealerTradePnL = 1043,
        TriangulatedVamp = 1044,
        FinancingBid = 1045,
        FinancingBidIn = 1046,
        FinancingAsk = 1047,
        FinancingAskIn = 1048,
        Dividend = 1049,
        DividendYield = 1050,
        MarginRate = 1051,
        TimeToExpiry = 1052,
        XRateSymbol_1 = 1053,
        /// <summary>
        /// XRateSymbol_2 is 1055 while the following BankSpread is 1054, so these values are out of
        /// declaration order. No member uses 1056.
        /// </summary>
        XRateSymbol_2 = 1055,
        BankSpread = 1054,
        /// <summary>
        /// TradeDataBase is another name for AllFieldsForTrade (0x8000), the start of the internal
        /// range.
        /// </summary>
        TradeDataBase = AllFieldsForTrade,
        /// <summary>
        /// TradeDataFlags at 0x8016 falls inside the first internal block, between SwapAsk and
        /// Price, although it is declared here.
        /// </summary>
        TradeDataFlags = 32790, // 0x00008016
        TradeFeedState = TradeState,
        InstrumentSpecificFlags = InstrSpecFlags,
        PlaceCFDatMarketPrice = PlaceCfdAtMarketPrice,
        /// <summary>
        /// Combined fields start at 0x8180, and MsgStateComp through DealDateComp follow at 0x8181
        /// to 0x8186 without hex comments.
        /// </summary>
        TradeDataBaseCombined = 33152, // 0x00008180
        MsgStateComp = 33153,
        BuySellComp = 33154,
        TradeIdComp = 33155,
        PriceEqtyOptComp = 33156,
        BaseFilledAmountComp = 33157,
        DealDateComp = 33158,
        TradeDataBaseLocal = PriceType,
        BidPriceType = PriceTypeBid,
        AskPriceType = PriceTypeAsk,
        fldCompBidPriceType = PriceTypeBid,
        fldCompOfferPriceType = PriceTypeAsk,
        /// <summary>
        /// The internal cancel, reject and process fields and MsgStateUpdate take 0x82F0 to 0x82F3
        /// in that order.
        /// </summary>
        TradeDataBaseInternalCancel = 33520, // 0x000082F0
        TradeDataBaseInternalReject = 33521,
        TradeDataBaseInternalProcess = 33522,
        MsgStateUpdate = 33523,

        // Names the client modules use: aliases of the fields above, market data numbered as in
        // PriceFeedField, and new market data fields at free numbers below 0x8000.
        Bid = 1,
        /// <summary>
        /// Ask (2) pairs with Bid (1) on the line above. Together with LastSize, LotSize, Coupon
        /// and TradeSessionStatus, they take numbers below 0x8000 that the first block leaves
        /// unused.
        /// </summary>
        Ask = 2,
        LastSize = 99, // 0x00000063
        LotSize = 101, // 0x00000065
        Coupon = 72, // 0x00000048
        TradeSessionStatus = 225, // 0x000000E1
        /// <summary>
        /// The exchange imbalance fields through Volatility take the consecutive numbers 244 to
        /// 257, and the option leg Greeks take 260 to 264, around BoxedPrice at 259.
        /// </summary>
        ExchangeBidImbalance = 244,
        ExchangeAskImbalance = 245,
        LastBid = 246,
        LastAsk = 247,
        LastDir = 248,
        QuoteInfo = 249,
        TickerInfo = 250,
        MarketInfo = 251,
        MinMaxAmount = 252,
        SessionDateTime = 253,
        TangHigh = 254,
        TangLow = 255,
        TangNet = 256,
        Volatility = 257,
        OptLeg_Delta = 260,
        OptLeg_Gamma = 261,
        OptLeg_Vega = 262,
        OptLeg_Rho = 263,
        OptLeg_Theta = 264,
        /// <summary>
        /// Only aliases follow. Because several names share one value, Enum.ToString or
        /// Enum.GetName on such a value may return any of them, so numbers rather than names should
        /// be stored and compared.
        /// </summary>
        BidPrice = Bid,
        AskPrice = Ask,
        OfferPrice = Ask,
        MidRaw = Mid,
        MarketOpenPrice = Open,
        Close = LastClose,
        ClosePrice = LastClose,
        ClosingPrice = LastClose,
        MarketLastClosePrice = LastClose,
        Last = LastTraded,
        LastTradedPrice = LastTraded,
        LastTradedPriceValue = LastTraded,
        PricePxTrading = LastTraded,
        TfLastNoCC = LastTraded,
        DayLow = Low,
        DayLowAsk = Low,
        LowPrice = Low,
        MarketAsk = Low,
        DayHigh = High,
        DayHighBid = High,
        HighPrice = High,
        MarketBid = High,
        LastUpdated = UpdateTime,
        LastActivityTime = UpdateTime,
        PriceUpdateUtcTime = UpdateTime,
        NetChanged = NetChange,
        ChangeFromLastPrice = NetChange,
        PercentChanged = PercentChange,
        PctChange = PercentChange,
        PercentageChange = PercentChange,
        ChangeFromLastPricePercent = PercentChange,
        CumulatedVolume = Volume,
        MarketOpenInterest = OpenInterest,
        PriceDelay = Delay,
        DelayedPricesMarket = Delay,
        BidSizeValue = BidSize,
        MarketBidSize = BidSize,
        AskSizeValue = AskSize,
        MarketAskSize = AskSize,
        LastVolume = LastSize,
        Box = BoxedPrice,
        TradableQuantityBid = BidMarketLiquidity,
        TradableQuantityAsk = AskMarketLiquidity,
        TradableQuantityLargestBid = BidLargestQuantity,
        TradableQuantityLargestAsk = AskLargestQuantity,
        LastPriceUpdated = LastPriceTime,
        LastTradedTime = LastPriceTime,
        LastTime = LastPriceTime,
        LastTradeUpdateUtcTime = LastPriceTime,
        /// <summary>
        /// The implied volatility names map to the Greeks volatility fields 398 to 400 for bid, ask
        /// and mid, and the GreeksValuePremium names share those same values.
        /// </summary>
        VolatilityBid = GreeksVolatilityBid,
        ImpliedVolatilityBid = GreeksVolatilityBid,
        BidIv = GreeksVolatilityBid,
        MarketBidIV = GreeksVolatilityBid,
        GreeksValuePremiumBid = GreeksVolatilityBid,
        VolatilityAsk = GreeksVolatilityAsk,
        ImpliedVolatilityAsk = GreeksVolatilityAsk,
        AskIv = GreeksVolatilityAsk,
        MarketAskIV = GreeksVolatilityAsk,
        GreeksValuePremiumAsk = GreeksVolatilityAsk,
        VolatilityMid = GreeksVolatilityMid,
        ImpliedVolatilityMid = GreeksVolatilityMid,
        MidIv = GreeksVolatilityMid,
        MarketMidIV = GreeksVolatilityMid,
        GreeksValuePremiumMid = GreeksVolatilityMid,
        /// <summary>
        /// Delta, Gamma, Vega, Rho and Theta, with their Mid and MarketMid forms, all resolve to
        /// the mid Greeks 401 to 405 and not to the trade Greeks 409 to 413.
        /// </summary>
        Delta = GreeksDeltaMid,
        DeltaMid = GreeksDeltaMid,
        MarketMidDelta = GreeksDeltaMid,
        Gamma = GreeksGammaMid,
        GammaMid = GreeksGammaMid,
        MarketMidGamma = GreeksGammaMid,
        Vega = GreeksVegaMid,
        VegaMid = GreeksVegaMid,
        MarketMidVega = GreeksVegaMid,
        Rho = GreeksRhoMid,
        RhoMid = GreeksRhoMid,
        MarketMidRho = GreeksRhoMid,
        Theta = GreeksThetaMid,
        ThetaMid = GreeksThetaMid,
        MarketMidTheta = GreeksThetaMid,
        /// <summary>
        /// ExpirationDate and ProductExpiryDate equal ExpiryDate (0x800A), and ForwardDate equals
        /// ValueDate (0x800B).
        /// </summary>
        ExpirationDate = ExpiryDate,
        ProductExpiryDate = ExpiryDate,
        ForwardDate = ValueDate,
        Dma = DirectAccessOrder,
        CostIfFilled = CommissionIfFilled,
        MarketDepth = MarketDepthState,
        SuppressSizeTriangle = DisplayExchangeId,
        DeltaForex = ForexOptionDelta,
        GammaForex = ForexOptionGamma,
        VegaForex = ForexOptionVega,
        RhoForex = ForexOptionRho,
        ThetaForex = ForexOptionTheta,
        PhiForex = ForexOptionPhi,
        ImpliedVolatilityFOrex = ForexOptionMidVol
    }
}
