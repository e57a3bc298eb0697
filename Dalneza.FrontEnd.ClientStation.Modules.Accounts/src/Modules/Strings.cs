
namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Every property in this class returns a fresh lookup and nothing is cached here. Whatever
    /// GetStringBase returns at the time of the call is what the caller sees. The class is sealed
    /// and internal, and its only instance is created on demand.
    /// </summary>
    internal sealed class Strings : ResourceStrings
    {
        /// <summary>
        /// s_instance is only assigned under s_syncObject and is never reset. Once built, the same
        /// instance serves every lookup for the life of the AppDomain.
        /// </summary>
        private static Strings s_instance;

        /// <summary>
        /// s_syncObject is private and readonly, so no outside code can lock on it or swap it. That
        /// keeps lock ordering with unrelated locks out of the picture.
        /// </summary>
        private static readonly object s_syncObject = new object();

        /// <summary>
        /// This lookup has the same form as HeadingTitleInstrumentDetails but reads a different
        /// key, "InstrumentDetailsColumn", so the two texts are kept separately.
        /// </summary>
        internal static string InstrumentDetailsColumn
        {
            get { return GetStringInternal("InstrumentDetailsColumn"); }
        }
        /// <summary>
        /// Title for Account column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleAccount
        {
            get { return GetStringInternal("HeadingTitleAccount"); }
        }
        /// <summary>
        /// Title for Alloc Key Name column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleAllocationKeyName
        {
            get { return GetStringInternal("HeadingTitleAllocationKeyName"); }
        }
        /// <summary>
        /// Context menu item to show position builduops in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitlePositionBuildUp
        {
            get { return GetStringInternal("HeadingTitlePositionBuildUp"); }
        }
        /// <summary>
        /// Title for Order File column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleOrder
        {
            get { return GetStringInternal("HeadingTitleOrder"); }
        }
        /// <summary>
        /// Title for BuySell column in OrdersAndPositions module
        /// </summary>
        internal static string HeadingTitleBuySell
        {
            get { return GetStringInternal("HeadingTitleBuySell"); }
        }
        /// <summary>
        /// Title for Instrument Details column in OrdersAndPositions module
        /// </summary>
        internal static string HeadingTitleInstrumentDetails
        {
            get { return GetStringInternal("HeadingTitleInstrumentDetails"); }
        }
        /// <summary>
        /// Title for Type column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleType
        {
            get { return GetStringInternal("HeadingTitleType"); }
        }
        /// <summary>
        /// Title for amount column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleAmount
        {
            get { return GetStringInternal("HeadingTitleAmount"); }
        }
        /// <summary>
        /// Title for the Price column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitlePrice
        {
            get { return GetStringInternal("HeadingTitlePrice"); }
        }
        /// <summary>
        /// Title for Open Price column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleOpenPrice
        {
            get { return GetStringInternal("HeadingTitleOpenPrice"); }
        }
        /// <summary>
        /// Title for Delay Seconds column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleDelay
        {
            get { return GetStringInternal("HeadingTitleDelay"); }
        }
        /// <summary>
        /// Title for Close Price column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleClosePrice
        {
            get { return GetStringInternal("HeadingTitleClosePrice"); }
        }
        /// <summary>
        /// Title for the SharePrice Column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleSharePrice
        {
            get { return GetStringInternal("HeadingTitleSharePrice"); }
        }
        /// <summary>
        /// Title for Stop Limit Price column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleStopLimitPrice
        {
            get { return GetStringInternal("HeadingTitleStopLimitPrice"); }
        }
        /// <summary>
        /// Title for the Duration column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleDuration
        {
            get { return GetStringInternal("HeadingTitleDuration"); }
        }
        /// <summary>
        /// Title for the Filled column in the Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleFilled
        {
            get { return GetStringInternal("HeadingTitleFilled"); }
        }
        /// <summary>
        /// Title for Relation column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleRelation
        {
            get { return GetStringInternal("HeadingTitleRelation"); }
        }
        /// <summary>
        /// Title for RelatedPosition column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleRelatedPosition
        {
            get { return GetStringInternal("HeadingTitleRelatedPosition"); }
        }
        /// <summary>
        /// Title for OrderTime column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleOrderTime
        {
            get { return GetStringInternal("HeadingTitleOrderTime"); }
        }
        /// <summary>
        /// Title for DistanceToMarket column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleDistanceToMarket
        {
            get { return GetStringInternal("HeadingTitleDistanceToMarket"); }
        }
        /// <summary>
        /// Title for TrailingDistanceToMarket column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleTrailingDistanceToMarket
        {
            get { return GetStringInternal("HeadingTitleTrailingDistanceToMarket"); }
        }
        /// <summary>
        /// Title for TrailingStep column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleTrailingStep
        {
            get { return GetStringInternal("HeadingTitleTrailingStep"); }
        }
        internal static string HeadingTitleClientID
        {
            get { return GetStringInternal("HeadingTitleClientID"); }
        }
        /// <summary>
        /// Title for ClientName column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleClientName
        {
            get { return GetStringInternal("HeadingTitleClientName"); }
        }
        /// <summary>
        /// Title for the Remaining column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleRemaining
        {
            get { return GetStringInternal("HeadingTitleRemaining"); }
        }
        /// <summary>
        /// Title for ExternalOrderStatus column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleExternalOrderStatus
        {
            get { return GetStringInternal("HeadingTitleExternalOrderStatus"); }
        }
        /// <summary>
        /// Title for the TradeIdea column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleTradeIdea
        {
            get { return GetStringInternal("HeadingTitleTradeIdea"); }
        }
        /// <summary>
        /// Title for the LinkId column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleLinkId
        {
            get { return GetStringInternal("HeadingTitleLinkId"); }
        }
        /// <summary>
        /// Title for the expiry column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleExpiry
        {
            get { return GetStringInternal("HeadingTitleExpiry"); }
        }
        /// <summary>
        /// Title for the AlgorithmicOrder column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleAlgorithmicOrderStrategy
        {
            get { return GetStringInternal("HeadingTitleAlgorithmicOrderStrategy"); }
        }
        /// <summary>
        /// Title for PipsDifference column in Fx OpenOrders module
        /// </summary>
        internal static string HeadingTitlePipsDifference
        {
            get { return GetStringInternal("HeadingTitlePipsDifference"); }
        }
        /// <summary>
        ///   Looks up a localized string similar to &lt;{0}&gt; -&gt; position &lt;{1}&gt;.
        /// </summary>
        internal static string TradeMakerPositionRelated1
        {
            // The summary shows two placeholders, {0} and {1}. Callers that format this text need
            // to supply both arguments in that order.
            get { return GetStringInternal("TradeMakerPositionRelated1"); }
        }
        /// <summary>
        ///   Looks up a localized string similar to &lt;{0}&gt; -&gt; net position.
        /// </summary>
        internal static string TradeMakerNetPositionRelated
        {
            // The summary shows a single {0} placeholder, so callers supply one argument.
            get { return GetStringInternal("TradeMakerNetPositionRelated"); }
        }
        /// <summary>
        ///   Looks up a localized string similar to Copy of a &lt;{0}&gt; -&gt; position &lt;{1}&gt;.
        /// </summary>
        internal static string SocialTradePositionOrOrderRelated
        {
            // Like TradeMakerPositionRelated1, the summary shows {0} and {1}, so formatting needs
            // two arguments in that order.
            get { return GetStringInternal("SocialTradePositionOrOrderRelated"); }
        }
        /// <summary>
        ///   Looks up a localized string similar to Copy of a &lt;{0}&gt; -&gt; net position.
        /// </summary>
        internal static string SocialTradeNetPositionRelated
        {
            // One {0} placeholder is shown in the summary.
            get { return GetStringInternal("SocialTradeNetPositionRelated"); }
        }
        /// <summary>
        /// Heading for LongShort Order column in the Order &amp; Positions Module
        /// </summary>
        internal static string HeadingTitleLongShort
        {
            get { return GetStringInternal("HeadingTitleLongShort"); }
        }
        internal static string HeadingTitleValueDate
        {
            get { return GetStringInternal("HeadingTitleValueDate"); }
        }
        internal static string HeadingTitleOpenValueDate
        {
            get { return GetStringInternal("HeadingTitleOpenValueDate"); }
        }
        internal static string HeadingTitleCloseValueDate
        {
            get { return GetStringInternal("HeadingTitleCloseValueDate"); }
        }
        /// <summary>
        /// Column Heading
        /// </summary>
        internal static string HeadingTitleForwardDate
        {
            get { return GetStringInternal("HeadingTitleForwardDate"); }
        }
        internal static string HeadingTitleStopPrice
        {
            get { return GetStringInternal("HeadingTitleStopPrice"); }
        }
        internal static string HeadingTitleLimitPrice
        {
            get { return GetStringInternal("HeadingTitleLimitPrice"); }
        }
        internal static string HeadingTitleExpiryDate
        {
            get { return GetStringInternal("HeadingTitleExpiryDate"); }
        }
        internal static string HeadingTitleOptionStrike
        {
            get { return GetStringInternal("HeadingTitleOptionStrike"); }
        }
        internal static string HeadingTitleStrike
        {
            get { return GetStringInternal("HeadingTitleStrike"); }
        }
        internal static string HeadingTitlePutCallType
        {
            get { return GetStringInternal("HeadingTitlePutCallType"); }
        }
        internal static string HeadingTitleOpenCloseType
        {
            get { return GetStringInternal("HeadingTitleOpenCloseType"); }
        }
        /// <summary>
        /// Title for Status column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleStatus
        {
            get { return GetStringInternal("HeadingTitleStatus"); }
        }
        /// <summary>
        /// Title for the ProfitLoss Column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingProfitLoss
        {
            get { return GetStringInternal("HeadingProfitLoss"); }
        }
        /// <summary>
        /// Title for the ProfitLoss Column in Orders &amp; Positions module if base currency is enabled
        /// </summary>
        internal static string HeadingProfitLossBaseCurrency1
        {
            // This key is separate from "HeadingProfitLoss". The summary says it is used when base
            // currency is enabled.
            get { return GetStringInternal("HeadingProfitLossBaseCurrency1"); }
        }
        /// <summary>
        /// Title for the TradeProfitLoss Column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTradeProfitLoss
        {
            get { return GetStringInternal("HeadingTradeProfitLoss"); }
        }
        /// <summary>
        /// Title for the TradeProfitLoss Column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTradeProfitLossBaseCurrency1
        {
            // The summary repeats the one for HeadingTradeProfitLoss, but the key is distinct.
            get { return GetStringInternal("HeadingTradeProfitLossBaseCurrency1"); }
        }
        /// <summary>
        /// Title for the ConversionProfitLoss Column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingConversionProfitLossBaseCurrency1
        {
            get { return GetStringInternal("HeadingConversionProfitLossBaseCurrency1"); }
        }
        /// <summary>
        /// Title for the Exposure Column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingExposure
        {
            get { return GetStringInternal("HeadingExposure"); }
        }
        /// <summary>
        /// Title for the Exposure Column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingExposureBaseCurrency1
        {
            // The summary repeats the one for HeadingExposure, but this reads the separate
            // base-currency key.
            get { return GetStringInternal("HeadingExposureBaseCurrency1"); }
        }
        internal static string HeadingTitleOptionType
        {
            get { return GetStringInternal("HeadingTitleOptionType"); }
        }
        /// <summary>
        /// Title for the LowerBarrier column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleLowerBarrier
        {
            get { return GetStringInternal("HeadingTitleLowerBarrier"); }
        }
        /// <summary>
        /// Title for the UpperBarrier column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleUpperBarrier
        {
            get { return GetStringInternal("HeadingTitleUpperBarrier"); }
        }
        /// <summary>
        /// Title for the ExerciseMethod column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleExerciseMethod
        {
            get { return GetStringInternal("HeadingTitleExerciseMethod"); }
        }
        /// <summary>
        /// Title for the LockedByBackoffice column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleLockedByBackoffice
        {
            get { return GetStringInternal("HeadingTitleLockedByBackoffice"); }
        }
        /// <summary>
        /// Value of Base Currency
        /// </summary>
        internal static string BaseCurrency
        {
            get { return GetStringInternal("BaseCurrency"); }
        }
        internal static string HeadingPercentPrice
        {
            get { return GetStringInternal("HeadingPercentPrice"); }
        }
        internal static string HeadingTitleOpenInterest
        {
            get { return GetStringInternal("HeadingTitleOpenInterest"); }
        }
        /// <summary>
        /// Title for the NoticeDate column in Orders &amp; Positions module
        /// </summary>
        internal static string HeadingTitleNoticeDate
        {
            get { return GetStringInternal("HeadingTitleNoticeDate"); }
        }
        /// <summary>
        /// Title for context menu column in Orders &amp; Position module
        /// </summary>
        internal static string HeadingContextMenu
        {
            get { return GetStringInternal("HeadingContextMenu"); }
        }
        /// <summary>
        /// Tooltip for the net position close component in an open positions list
        /// </summary>
        internal static string TooltipTextNetPositionClose
        {
            get { return GetStringInternal("TooltipTextNetPositionClose"); }
        }
        /// <summary>
        /// Tooltip for a limit order component in an open positions list
        /// </summary>
        internal static string TooltipTextClickLimit
        {
            get { return GetStringInternal("TooltipTextClickLimit"); }
        }
        /// <summary>
        /// Tooltip for a stop order component in an open positions list
        /// </summary>
        internal static string TooltipTextClickStop
        {
            get { return GetStringInternal("TooltipTextClickStop"); }
        }
        /// <summary>
        /// Tooltip for an icon that indicates a related order or position
        /// </summary>
        internal static string TooltipTextHasRelatedPosition
        {
            get { return GetStringInternal("TooltipTextHasRelatedPosition"); }
        }
        /// <summary>
        /// Tooltip for an icon that indicates a position is locked by backoffice
        /// </summary>
        internal static string TooltipTextLockedByBackoffice
        {
            get { return GetStringInternal("TooltipTextLockedByBackoffice"); }
        }
        /// <summary>
        /// Looks up a localized string similar to Position Details.
        /// </summary>
        internal static string HeadingTitlePositionDetails
        {
            // The property name and the resource key differ here: the key is
            // "HeadingTitleOpenPositionDetails". When you rename either one, follow the key as it
            // stands in the resources and not the property name.
            get { return GetStringInternal("HeadingTitleOpenPositionDetails"); }
        }
        /// <summary>
        /// Looks up a localized string similar to View detailed information about this position.
        /// </summary>
        internal static string ToolTipViewPositionDetails
        {
            get { return GetStringInternal("ToolTipViewPositionDetails"); }
        }
        /// <summary>
        /// Looks up a localized string similar to Yes.
        /// </summary>
        internal static string BarrierEventYes
        {
            get { return GetStringInternal("BarrierEventYes"); }
        }
        /// <summary>
        /// Looks up a localized string similar to No.
        /// </summary>
        internal static string BarrierEventNo
        {
            get { return GetStringInternal("BarrierEventNo"); }
        }
        /// <summary>
        /// Looks up a localized string similar to Loading position details....
        /// </summary>
        internal static string PositionDetailsLoadTime1
        {
            get { return GetStringInternal("PositionDetailsLoadTime1"); }
        }
        /// <summary>
        /// Disclaimer text for account net values when real time or set calculate in open positions module
        /// </summary>
        internal static string GroupingHeadingAccountNetValues3
        {
            // The summary says this disclaimer is used when the values are real time or set
            // calculate. GroupingHeadingAccountNetValues4 is the general one.
            get { return GetStringInternal("GroupingHeadingAccountNetValues3"); }
        }
        /// <summary>
        /// Disclaimer text for account net values
        /// </summary>
        internal static string GroupingHeadingAccountNetValues4
        {
            get { return GetStringInternal("GroupingHeadingAccountNetValues4"); }
        }
        internal static string HeadingTitleOrderCount
        {
            get { return GetStringInternal("HeadingTitleOrderCount"); }
        }
        internal static string HeadingTitleOpenExecutionTime
        {
            get { return GetStringInternal("HeadingTitleOpenExecutionTime"); }
        }
        internal static string HeadingTitleCloseExecutionTime
        {
            get { return GetStringInternal("HeadingTitleCloseExecutionTime"); }
        }
        internal static string HeadingTitleTotalCosts
        {
            get { return GetStringInternal("HeadingTitleTotalCosts"); }
        }
        /// <summary>
        /// This key is separate from "HeadingTitleTotalCosts", and each has its own resource entry.
        /// </summary>
        internal static string HeadingTitleTotalCosts1
        {
            get { return GetStringInternal("HeadingTitleTotalCosts1"); }
        }
        internal static string HeadingTitlePremium
        {
            get { return GetStringInternal("HeadingTitlePremium"); }
        }
        internal static string HeadingTitleCloseValue
        {
            get { return GetStringInternal("HeadingTitleCloseValue"); }
        }
        /// <summary>
        /// This key is separate from "HeadingTitleCloseValue", and each has its own resource entry.
        /// </summary>
        internal static string HeadingTitleCloseValue1
        {
            get { return GetStringInternal("HeadingTitleCloseValue1"); }
        }
        internal static string CaptionCurrentPrice
        {
            get { return GetStringInternal("CaptionCurrentPrice"); }
        }

        internal static string CaptionClosedPrice
        {
            get { return GetStringInternal("CaptionClosedPrice"); }
        }
        internal static string Wait
        {
            get { return GetStringInternal("Wait"); }
        }
        internal static string ErrorWrongMarketOrder
        {
            get { return GetStringInternal("ErrorWrongMarketOrder"); }
        }
        /// <summary>
        /// Looks up a localized string similar 
        /// to &quot;Cannot edit the selected items, one or more are already allocated.&quot;
        /// </summary>
        internal static string ErrorAlreadyAllocated
        {
            get { return GetStringInternal("ErrorAlreadyAllocated"); }
        }
        /// <summary>
        /// Looks up a localized string similar to &quot;One or more of the selected items are not supported&quot;
        /// </summary>
        internal static string ErrorNotSupported
        {
            get { return GetStringInternal("ErrorNotSupported"); }
        }
        /// <summary>
        /// Looks up a localized string similar to &quot;Dma Orders are not supported&quot;
        /// </summary>
        internal static string ErrorDmaOrdersNotSupported
        {
            get { return GetStringInternal("ErrorDmaOrdersNotSupported"); }
        }
        internal static string OK
        {
            get { return GetStringInternal("OK"); }
        }
        internal static string SkippedOK
        {
            get { return GetStringInternal("SkippedOK"); }
        }
        internal static string Processing
        {
            get { return GetStringInternal("Processing"); }
        }
        internal static string Error
        {
            get { return GetStringInternal("Error"); }
        }
        /// <summary>
        /// Looks up a localized string similar to Stop is set at {0}.
        /// </summary>
        internal static string ToolTipStopSetAt1
        {
            // The summary shows one {0} placeholder, so one value fills it.
            get { return GetStringInternal("ToolTipStopSetAt1"); }
        }
        internal static string ToolTipTrailingStopSetAt2
        {
            get { return GetStringInternal("ToolTipTrailingStopSetAt2"); }
        }
        /// <summary>
        /// Looks up a localized string similar to Limit is set at {0}.
        /// </summary>
        internal static string ToolTipLimitSetAt1
        {
            // The summary shows one {0} placeholder, so one value fills it.
            get { return GetStringInternal("ToolTipLimitSetAt1"); }
        }
        internal static string ToolTipCurrentBidPrice1
        {
            get { return GetStringInternal("ToolTipCurrentBidPrice1"); }
        }
        internal static string ToolTipCurrentAskPrice1
        {
            get { return GetStringInternal("ToolTipCurrentAskPrice1"); }
        }
        internal static string ToolTipCurrentMidPrice1
        {
            get { return GetStringInternal("ToolTipCurrentMidPrice1"); }
        }
        internal static string ToolTipCurrentBoxedPrice1
        {
            get { return GetStringInternal("ToolTipCurrentBoxedPrice1"); }
        }
        internal static string ToolTipCurrentLastTradedPrice1
        {
            get { return GetStringInternal("ToolTipCurrentLastTradedPrice1"); }
        }
        internal static string ToolTipClosingPrice1
        {
            get { return GetStringInternal("ToolTipClosingPrice1"); }
        }
        internal static string ToolTipCurrentDirtyBidPrice1
        {
            get { return GetStringInternal("ToolTipCurrentDirtyBidPrice1"); }
        }
        internal static string ToolTipCurrentDirtyAskPrice1
        {
            get { return GetStringInternal("ToolTipCurrentDirtyAskPrice1"); }
        }
        internal static string ToolTipEstimatedTotalProfit1
        {
            get { return GetStringInternal("ToolTipEstimatedTotalProfit1"); }
        }
        internal static string ToolTipEstimatedTotalProfitIfHit1
        {
            get { return GetStringInternal("ToolTipEstimatedTotalProfitIfHit1"); }
        }
        internal static string ToolTipEstimatedTotalLoss1
        {
            get { return GetStringInternal("ToolTipEstimatedTotalLoss1"); }
        }
        internal static string ToolTipEstimatedTotalLossIfHit1
        {
            get { return GetStringInternal("ToolTipEstimatedTotalLossIfHit1"); }
        }
        internal static string ToolTipProfitLossCalculation4
        {
            get { return GetStringInternal("ToolTipProfitLossCalculation4"); }
        }
        internal static string ToolTipProfitLossCalculationWithRatio5
        {
            get { return GetStringInternal("ToolTipProfitLossCalculationWithRatio5"); }
        }
        /// <summary>
        /// Looks up a localized string similar to ToolTip for Profit on the Net Position.
        /// </summary>
        internal static string ToolTipNetPositionOpenProfit
        {
            get { return GetStringInternal("ToolTipNetPositionOpenProfit"); }
        }
        /// <summary>
        /// Looks up a localized string similar to ToolTip for Loss on the Net Position.
        /// </summary>
        internal static string ToolTipNetPositionOpenLoss
        {
            get { return GetStringInternal("ToolTipNetPositionOpenLoss"); }
        }
        /// <summary>
        /// Looks up a localized string similar to Included in component subtraction calculation.
        /// </summary>
        internal static string ToolTipOpenCostsSubtraction1
        {
            // This entry has the same summary text as ToolTipCostToCloseSubtraction1, but the two
            // read separate keys and can differ in the resources.
            get { return GetStringInternal("ToolTipOpenCostsSubtraction1"); }
        }
        /// <summary>
        /// Looks up a localized string similar to Included in component subtraction calculation.
        /// </summary>
        internal static string ToolTipCostToCloseSubtraction1
        {
            // This key is separate from ToolTipOpenCostsSubtraction1 even though its summary text
            // is the same.
            get { return GetStringInternal("ToolTipCostToCloseSubtraction1"); }
        }
        internal static string ToolTipCloseCostsSubtraction1
        {
            get { return GetStringInternal("ToolTipCloseCostsSubtraction1"); }
        }
        internal static string ToolTipCloseCostsAdition1
        {
            // The key is spelt "Adition" to match the resource entry. Correcting the spelling here
            // alone would make the lookup miss.
            get { return GetStringInternal("ToolTipCloseCostsAdition1"); }
        }
        /// <summary>
        /// Indicates close price uses last traded price
        /// </summary>
        internal static string ToolTipClosePriceBasedOnLastTraded
        {
            get { return GetStringInternal("ToolTipClosePriceBasedOnLastTraded"); }
        }

        /// <summary>
        /// Indicates close price uses mid price
        /// </summary>
        internal static string ToolTipClosePriceBasedOnMid
        {
            get { return GetStringInternal("ToolTipClosePriceBasedOnMid"); }
        }

        /// <summary>
        /// Indicates close price uses override
        /// </summary>
        internal static string ToolTipClosePriceBasedOnOverride
        {
            get { return GetStringInternal("ToolTipClosePriceBasedOnOverride"); }
        }

        /// <summary>
        /// Indicates close price uses boxed price
        /// </summary>
        internal static string ToolTipClosePriceBasedOnBoxedPrice
        {
            get { return GetStringInternal("ToolTipClosePriceBasedOnBoxedPrice"); }
        }

        /// <summary>
        /// Indicates close price uses ask
        /// </summary>
        internal static string ToolTipClosePriceBasedOnAsk
        {
            get { return GetStringInternal("ToolTipClosePriceBasedOnAsk"); }
        }

        /// <summary>
        /// Indicates close price uses bid
        /// </summary>
        internal static string ToolTipClosePriceBasedOnBid
        {
            get { return GetStringInternal("ToolTipClosePriceBasedOnBid"); }
        }


        /// <summary>
        /// Tooltip on position close price
        /// </summary>
        internal static string ToolTipClosePosition
        {
            get { return GetStringInternal("ToolTipClosePosition"); }
        }

        /// <summary>
        /// Tooltip on Net position close price
        /// </summary>
        internal static string ToolTipCloseNetPosition
        {
            get { return GetStringInternal("ToolTipCloseNetPosition"); }
        }

        #region Related Orders Icon ToolTips
        /// <summary>
        /// Tooltip for 'Related Order Symbol' found in cell EditOrStepTrailing and cell Limit in ListOrders module
        /// </summary>
        internal static string ToolTipClickToEditRelatedOrder
        {
            get { return GetStringInternal("ToolTipClickToEditRelatedOrder"); }
        }
        /// <summary>
        /// Tooltip for 'Related Order Symbol' found in cell EditOrStepTrailing and cell Limit in ListOrders module
        /// </summary>
        internal static string ToolTipCannotEditAllocatedRelatedOrders
        {
            get { return GetStringInternal("ToolTipCannotEditAllocatedRelatedOrders"); }
        }
        #endregion

        internal static string ToolTipClosingPriceOfPosition
        {
            get { return GetStringInternal("ToolTipClosingPriceOfPosition"); }
        }
        internal static string ToolTipProfitCloseComponent1
        {
            get { return GetStringInternal("ToolTipProfitCloseComponent1"); }
        }
        internal static string ToolTipLossCloseComponent1
        {
            get { return GetStringInternal("ToolTipLossCloseComponent1"); }
        }
        internal static string ToolTipClosedProfit1
        {
            get { return GetStringInternal("ToolTipClosedProfit1"); }
        }
        internal static string ToolTipClosedLoss1
        {
            get { return GetStringInternal("ToolTipClosedLoss1"); }
        }
        internal static string ToolTipPercentPriceHeading1
        {
            get { return GetStringInternal("ToolTipPercentPriceHeading1"); }
        }
        internal static string ToolTipPercentPriceCalculation3
        {
            get { return GetStringInternal("ToolTipPercentPriceCalculation3"); }
        }
        /// <summary>
        /// Looks up a localized string similar to This exchange rate is based on the last closing rate since there is a disclaimer applied on the position's base currency [{0}]
        /// </summary>
        internal static string ToolTipExchangeRateEODDisclaimerOpenPosition
        {
            // The summary shows one {0} placeholder, inside square brackets in the text.
            get { return GetStringInternal("ToolTipExchangeRateEODDisclaimerOpenPosition"); }
        }
        /// <summary>
        /// Looks up a localized string similar to This exchange rate is based on the last closing rate since there is a disclaimer applied on the position's base currency [{0}].\nThis cannot be alleviated due to the closing status of the position.
        /// </summary>
        internal static string ToolTipExchangeRateEODDisclaimerClosedPosition
        {
            // The summary shows one {0} placeholder, and the text itself holds a line break.
            get { return GetStringInternal("ToolTipExchangeRateEODDisclaimerClosedPosition"); }
        }
        /// <summary>
        /// Looks up a localized string similar to This exchange rate is fixed since there is a disclaimer applied on the position's base currency [{0}]
        /// </summary>
        internal static string ToolTipExchangeRateLockingDisclaimerOpenPosition
        {
            // The summary shows one {0} placeholder, inside square brackets.
            get { return GetStringInternal("ToolTipExchangeRateLockingDisclaimerOpenPosition"); }
        }
        /// <summary>
        /// Looks up a localized string similar to Exercise Option.
        /// </summary>
        internal static string ToolTipExercisePosition
        {
            get { return GetStringInternal("ToolTipExercisePosition"); }
        }
        internal static string ToolTipExposureInfoText
        {
            get { return GetStringInternal("ToolTipExposureInfoText"); }
        }
        internal static string ToolTipExposureAccountCurrencyInfoText
        {
            get { return GetStringInternal("ToolTipExposureAccountCurrencyInfoText"); }
        }
        internal static string ToolTipExposureBaseCurrencyInfoText
        {
            get { return GetStringInternal("ToolTipExposureBaseCurrencyInfoText"); }
        }
        /// <summary>
        /// Displays delta of FX Vanilla Option
        /// </summary>
        internal static string TooTtipExposureFXOptionDelta
        {
            // The property is spelt TooTtip but the key it reads is
            // "TooltipExposureFXOptionDelta". Renaming the property does not touch the key, and
            // renaming the key breaks the lookup.
            get { return GetStringInternal("TooltipExposureFXOptionDelta"); }
        }
        internal static string ToolTipExposureCurrencyRate1
        {
            get { return GetStringInternal("ToolTipExposureCurrencyRate1"); }
        }
        internal static string ToolTipExposure1
        {
            get { return GetStringInternal("ToolTipExposure1"); }
        }
        internal static string ToolTipExposureCalculation2
        {
            get { return GetStringInternal("ToolTipExposureCalculation2"); }
        }
        internal static string ToolTipExposureCalculationWithRatio3
        {
            get { return GetStringInternal("ToolTipExposureCalculationWithRatio3"); }
        }
        /// <summary>
        /// Looks up a localized string similar to Exercise Method is Cash
        /// </summary>
        internal static string TooltipExerciseMethodIsCash
        {
            get { return GetStringInternal("TooltipExerciseMethodIsCash"); }
        }
        /// <summary>
        /// Looks up a localized string similar to Exercise Method is Spot Delivery
        /// </summary>
        internal static string TooltipExerciseMethodIsSpotPosition
        {
            get { return GetStringInternal("TooltipExerciseMethodIsSpotPosition"); }
        }
        internal static string TooltipProfitBaseCurrency1
        {
            // The property uses "Tooltip" while the key uses "ToolTip". Keys are matched by their
            // exact text, so keep the key spelling as shown.
            get { return GetStringInternal("ToolTipProfitBaseCurrency1"); }
        }
        internal static string TooltipLossBaseCurrency1
        {
            // As with the profit tooltip above, the key spelling "ToolTipLossBaseCurrency1"
            // differs from the property name and must stay as written.
            get { return GetStringInternal("ToolTipLossBaseCurrency1"); }
        }
        internal static string ToolTipPremiumCalculation2
        {
            get { return GetStringInternal("ToolTipPremiumCalculation2"); }
        }
        internal static string ToolTipPremiumCalculationWithRatio3
        {
            get { return GetStringInternal("ToolTipPremiumCalculationWithRatio3"); }
        }
        internal static string ToolTipPremium1
        {
            get { return GetStringInternal("ToolTipPremium1"); }
        }
        /// <summary>
        /// Tooltip for the open price
        /// </summary>
        internal static string ToolTipOpenPrice
        {
            get { return GetStringInternal("ToolTipOpenPrice"); }
        }
        /// <summary>
        /// ToolTips for Average Open Price Tooltip
        /// </summary>
        internal static string ToolTipAverageOpenPrice
        {
            get { return GetStringInternal("ToolTipAverageOpenPrice"); }
        }
        /// <summary>
        /// Tooltip for the average open price of positions that are not closed or squared
        /// </summary>
        internal static string ToolTipAverageOpenPriceNotClosedOrSquared
        {
            get { return GetStringInternal("ToolTipAverageOpenPriceNotClosedOrSquared"); }
        }
        /// <summary>
        /// Tooltip for open positions aggregated across multiple accounts
        /// </summary>
        internal static string ToolTipOpenPositionsAcrossMultipleAccounts
        {
            get { return GetStringInternal("ToolTipOpenPositionsAcrossMultipleAccounts"); }
        }

        /// <summary>
        /// Tooltip for Pips Difference FX
        /// </summary>
        internal static string ToolTipPipsDifferenceFXCalculation4
        {
            get { return GetStringInternal("ToolTipPipsDifferenceFXCalculation4"); }
        }
        /// <summary>
        /// Tooltip for Pips Difference FX Vanilla
        /// </summary>
        internal static string ToolTipPipsDifferenceFXVanillaCalculation4
        {
            get { return GetStringInternal("ToolTipPipsDifferenceFXVanillaCalculation4"); }
        }
        /// <summary>
        /// Tooltip on AccountToolbar button that shows account details.
        /// </summary>
        internal static string TooltipAccountToolbarAccountDetails
        {
            get { return GetStringInternal("TooltipAccountToolbarAccountDetails"); }
        }
        /// <summary>
        /// Tooltip on AccountToolbar button that shows margin requirements.
        /// </summary>
        internal static string TooltipAccountToolbarMarginDetails
        {
            get { return GetStringInternal("TooltipAccountToolbarMarginDetails"); }
        }
        /// <summary>
        /// Tooltip to be shown when the position is due for notice date closing
        /// </summary>
        internal static string ToolTipOpenPositionsNoticeDateClose
        {
            get { return GetStringInternal("ToolTipOpenPositionsNoticeDateClose"); }
        }
        /// <summary>
        /// Tooltip to be shown when the position is due for expiry date closing
        /// </summary>
        internal static string ToolTipOpenPositionsExpiryDateClose
        {
            get { return GetStringInternal("ToolTipOpenPositionsExpiryDateClose"); }
        }

        /// <summary>
        /// Tooltip on Net position with open orders but doesn't contain open positions.
        /// </summary>
        internal static string ToolTipNetPositionOrders2
        {
            // The summary says this one is for a net position that has open orders but no open
            // positions.
            get { return GetStringInternal("ToolTipNetPositionOrders2"); }
        }

        /// <summary>
        /// Tooltip on Net position with open orders.
        /// </summary>
        internal static string ToolTipNetPositionOrders1
        {
            // The summary says this one is used when the net position has open orders.
            // ToolTipNetPositionOrders2 covers the case with no open positions, and the two keys
            // are separate.
            get { return GetStringInternal("ToolTipNetPositionOrders1"); }
        }
        /// <summary>
        /// Displayed on an order, indicating it is child of another order.
        /// </summary>
        internal static string OrderPrimaryRelation1
        {
            get { return GetStringInternal("OrderPrimaryRelation1"); }
        }
        internal static string OrderStateWorking
        {
            get { return GetStringInternal("OrderStateWorking"); }
        }
        internal static string OrderStateNotWorking
        {
            get { return GetStringInternal("OrderStateNotWorking"); }
        }
        internal static string OrderStateLockedPlacementPending
        {
            get { return GetStringInternal("OrderStateLockedPlacementPending"); }
        }
        internal static string OrderStateWorkingLockedChangePending
        {
            get { return GetStringInternal("OrderStateWorkingLockedChangePending"); }
        }
        internal static string OrderStateNotWorkingLockedChangePending
        {
            get { return GetStringInternal("OrderStateNotWorkingLockedChangePending"); }
        }
        internal static string OrderStateWorkingLockedCancelPending
        {
            get { return GetStringInternal("OrderStateWorkingLockedCancelPending"); }
        }
        internal static string OrderStateNotWorkingLockedCancelPending
        {
            get { return GetStringInternal("OrderStateNotWorkingLockedCancelPending"); }
        }
        /// <summary>
        /// This lookup goes through the same path as the other order states, so it falls under the
        /// same key-matching rule.
        /// </summary>
        internal static string OrderStateTradeAllocationStatus
        {
            get { return GetStringInternal("OrderStateTradeAllocationStatus"); }
        }
        internal static string OrderStateFilled
        {
            get { return GetStringInternal("OrderStateFilled"); }
        }

        internal static string OrderStateUnknown
        {
            get { return GetStringInternal("OrderStateUnknown"); }
        }

        /// <summary>
        ///   Looks up a localized string similar to &lt;{0}&gt; -&gt; position &lt;{1}&gt;.
        /// </summary>
        internal static string TradeMakerRelated1
        {
            // The summary shows the same two-placeholder text as TradeMakerPositionRelated1, but
            // it reads its own key, so the two entries can be changed independently.
            get { return GetStringInternal("TradeMakerRelated1"); }
        }

        internal static string InstrumentFilterCaption2
        {
            get { return GetStringInternal("InstrumentFilterCaption2"); }
        }

        internal static string InstrumentFilterCaption3
        {
            get { return GetStringInternal("InstrumentFilterCaption3"); }
        }

        internal static string CountFilterCaption1
        {
            get { return GetStringInternal("CountFilterCaption1"); }
        }

        internal static string CountFilterCaption2
        {
            get { return GetStringInternal("CountFilterCaption2"); }
        }

        internal static string AccountFilterCaption1
        {
            get { return GetStringInternal("AccountFilterCaption1"); }
        }

        internal static string ClientFilterCaption2
        {
            get { return GetStringInternal("ClientFilterCaption2"); }
        }

        internal static string AlgorithmicOrderVWAPEU
        {
            get { return GetStringInternal("AlgorithmicOrderVWAPEU"); }
        }

        internal static string AlgorithmicOrderVWAPAsia
        {
            get { return GetStringInternal("AlgorithmicOrderVWAPAsia"); }
        }

        internal static string AlgorithmicOrderVWAPUS
        {
            get { return GetStringInternal("AlgorithmicOrderVWAPUS"); }
        }

        internal static string AlgorithmicOrderWithVolumeEU
        {
            get { return GetStringInternal("AlgorithmicOrderWithVolumeEU"); }
        }

        internal static string AlgorithmicOrderWithVolumeAsia
        {
            get { return GetStringInternal("AlgorithmicOrderWithVolumeAsia"); }
        }

        internal static string AlgorithmicOrderWithVolumeUS
        {
            get { return GetStringInternal("AlgorithmicOrderWithVolumeUS"); }
        }

        internal static string AlgorithmicOrderISEU
        {
            get { return GetStringInternal("AlgorithmicOrderISEU"); }
        }

        internal static string AlgorithmicOrderISAsia
        {
            get { return GetStringInternal("AlgorithmicOrderISAsia"); }
        }

        internal static string AlgorithmicOrderISUS
        {
            get { return GetStringInternal("AlgorithmicOrderISUS"); }
        }

        internal static string AlgorithmicOrderSmartDarkEUUS
        {
            get { return GetStringInternal("AlgorithmicOrderSmartDarkEUUS"); }
        }

        internal static string AlgorithmicOrderSmartDarkAsia
        {
            get { return GetStringInternal("AlgorithmicOrderSmartDarkAsia"); }
        }

        internal static string AlgorithmicOrderReloadEU
        {
            get { return GetStringInternal("AlgorithmicOrderReloadEU"); }
        }

        internal static string AlgorithmicOrderReloadAsia
        {
            get { return GetStringInternal("AlgorithmicOrderReloadAsia"); }
        }

        internal static string AlgorithmicOrderWorkAndPounce
        {
            get { return GetStringInternal("AlgorithmicOrderWorkAndPounce"); }
        }

        internal static string AlgorithmicOrderNordicMidDK
        {
            get { return GetStringInternal("AlgorithmicOrderNordicMidDK"); }
        }

        /// <summary>
        /// Short Text displayed in Orders &amp; Positions module column heading.
        /// </summary>
        internal static string Long
        {
            get { return GetStringInternal("Long"); }
        }
        /// <summary>
        /// Short Text displayed in Orders &amp; Positions module column heading.
        /// </summary>
        internal static string Short
        {
            get { return GetStringInternal("Short"); }
        }
        internal static string Square
        {
            get { return GetStringInternal("Square"); }
        }
        internal static string PositionStatusOpen
        {
            get { return GetStringInternal("PositionStatusOpen"); }
        }
        internal static string PositionStatusPartClosed
        {
            get { return GetStringInternal("PositionStatusPartClosed"); }
        }
        internal static string PositionStatusClosing
        {
            get { return GetStringInternal("PositionStatusClosing"); }
        }
        internal static string PositionStatusClosed
        {
            get { return GetStringInternal("PositionStatusClosed"); }
        }
        internal static string PositionStatusLocked
        {
            get { return GetStringInternal("PositionStatusLocked"); }
        }
        internal static string PositionStatusAllocated
        {
            get { return GetStringInternal("PositionStatusAllocated"); }
        }
        internal static string PositionStatusRedemption
        {
            get { return GetStringInternal("PositionStatusRedemption"); }
        }

        /// <summary>
        /// Module name
        /// </summary>
        internal static string ModuleNamePositions
        {
            get { return GetStringInternal("ModuleNamePositions"); }
        }
        /// <summary>
        /// Module name for open orders
        /// </summary>
        internal static string ModuleNamePositionsOpen
        {
            get { return GetStringInternal("ModuleNamePositionsOpen"); }
        }
        /// <summary>
        /// Module name for closed orders
        /// </summary>
        internal static string ModuleNamePositionsClosed
        {
            get { return GetStringInternal("ModuleNamePositionsClosed"); }
        }
        /// <summary>
        /// Text for option positions exercise order
        /// </summary>
        internal static string ExercisePosition
        {
            get { return GetStringInternal("ExercisePosition"); }
        }
        /// <summary>
        /// Text for option positions proximal exercise order
        /// </summary>
        internal static string ChangeExerciseMethod
        {
            get { return GetStringInternal("ChangeExerciseMethod"); }
        }
        /// <summary>
        /// Text for option positions delta hedge order
        /// </summary>
        internal static string PlaceDeltaHedgePosition
        {
            get { return GetStringInternal("PlaceDeltaHedgePosition"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Error retrieving position data.
        /// </summary>
        internal static string ErrorRetrievingPositionData
        {
            get { return GetStringInternal("ErrorRetrievingPositionData"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Show Details.
        /// </summary>
        internal static string ContextMenuShowDetails
        {
            get { return GetStringInternal("ContextMenuShowDetails"); }
        }

        /// <summary>
        /// Descriptions of warnings shown on Warning Icon located in 'Orders &amp; Positions' for a 'Related Order'
        /// </summary>
        internal static string RelatedOrderWarningsText
        {
            get { return GetStringInternal("RelatedOrderWarningsText"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Total estimated margin required after this action:
        /// </summary>
        internal static string MarginAvailableInforFormStandardMarginRequired
        {
            get { return GetStringInternal("MarginAvailableInforFormStandardMarginRequired"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Total estimated margin required if not considering existing discount plugin allocations:
        /// </summary>
        internal static string MarginAvailableInforFormMarginRequiredNoDiscount
        {
            get { return GetStringInternal("MarginAvailableInforFormMarginRequiredNoDiscount"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Total maintenance margin used by positions and orders:
        /// </summary>
        internal static string MarginAvailableInforFormMaintenanceMarginUsed
        {
            get { return GetStringInternal("MarginAvailableInforFormMaintenanceMarginUsed"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Real time netting is enabled. Positions and orders have an immediate effect on the margin used
        /// </summary>
        internal static string RealTimeNettingEnabled
        {
            // One of three netting texts. RealTimeNettingDisabled and RealTimeNettingUnknown cover
            // the other states, each under its own key.
            get { return GetStringInternal("RealTimeNettingEnabled"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Real time netting is disabled. Positions and orders only have an effect on the margin used at various matching points throughout the day
        /// </summary>
        internal static string RealTimeNettingDisabled
        {
            get { return GetStringInternal("RealTimeNettingDisabled"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Real time netting can either be enabled or disabled, indicating whether positions and orders have an immediate effect on the margin used
        /// </summary>
        internal static string RealTimeNettingUnknown
        {
            get { return GetStringInternal("RealTimeNettingUnknown"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Margin available to open positions
        /// </summary>
        internal static string MarginAvailable
        {
            get { return GetStringInternal("MarginAvailable"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Initial margin available to open positions
        /// </summary>
        internal static string InitialMarginAvailable
        {
            get { return GetStringInternal("InitialMarginAvailable"); }
        }

        /// <summary>
        /// Looks up a localized string similar to Maintenance margin remaining before stop out is initiated
        /// </summary>
        internal static string MaintenanceMarginAvailable
        {
            get { return GetStringInternal("MaintenanceMarginAvailable"); }
        }

        /// <summary>
        /// The constructor is private, so the only instance is the one made in Instance. Passing
        /// typeof(Strings) lets ResourceStrings find the resources that belong to this type.
        /// </summary>
        private Strings() :
        base(typeof(Strings))
        {

        }

        /// <summary>
        /// Returns a singleton instance of Strings.
        /// </summary>
        private static Strings Instance
        {
            // Creation is deferred to the first string that is requested, so the resources are not
            // touched until some text is actually needed.
            get
            {
                // The lock is taken on every lookup, not only on the first one. Each caption read
                // therefore pays for the lock, which is what keeps the lazy creation single
                // without any further care.
                lock (s_syncObject)
                {
                    // The null check sits inside the lock, so two threads that reach the first
                    // lookup together still create only one Strings. Moving the check outside the
                    // lock without making the field volatile would allow a second instance to be
                    // built.
                    if (s_instance == null)
                    {
                        s_instance = new Strings();
                    }
                    return s_instance;
                }
            }
        }

        /// <summary>
        /// To be used by specific internal property AKAs above.
        /// </summary>
        private static string GetStringInternal(string name)
        {
            // Passes default(CultureInfo), which is null, rather than a chosen culture, so this
            // class never picks the language itself and the choice is left to GetStringBase in
            // ResourceStrings. Keep the named argument in step with the base signature if it
            // changes.
            return Instance.GetStringBase(default(System.Globalization.CultureInfo), name: name);
        }
    }
}
