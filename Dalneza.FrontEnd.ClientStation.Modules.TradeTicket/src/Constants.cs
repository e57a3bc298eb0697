/*
 * Central list of the name keys that trade ticket components raise and compare in change
 * notifications, plus one integer setting. A publisher and its listeners must use the same
 * constant for a name to match. Because these are const fields, C# copies each value into every
 * assembly that references it, so a changed value reaches other assemblies only after they are
 * rebuilt. Most values repeat the constant name without its Property suffix, but several differ in
 * suffix, spelling or case, so code should compare against the constant and not against a retyped
 * literal.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
   /// <summary>
   /// Static and holding only const members, so there is no instance or initialization order to
   /// manage.
   /// </summary>
   public static class Constants
   {
       // Constants to identify PropertyChange and ActionRequested events
       public const string IsCollapsedProperty = "IsCollapsed";
       /// <summary>
       /// Separate from IsCollapsedProperty, so collapse changes and visibility changes arrive
       /// under different keys, and a listener tracking both must check both.
       /// </summary>
       public const string IsVisibleProperty = "IsVisible";
       public const string TabIsSelectedProperty = "TabIsSelected";

       /// <summary>
       /// AmountProperty has the same value as PropertyNameAmount, so a notification raised with
       /// either one matches a listener checking the other.
       /// </summary>
       public const string InstrumentProperty = "Instrument";
       public const string AmountProperty = "Amount";
       public const string AmountValueProperty = "AmountValue";
       /// <summary>
       /// The current amount format and the formats on offer are announced under separate keys, so
       /// a listener that refreshes a format choice may need both.
       /// </summary>
       public const string AmountValueFormatProperty = "AmountValueFormat";
       public const string SupportedAmountValueFormatsProperty = "SupportedAmountValueFormats";
       public const string PriceToContractFactorProperty = "PriceToContractFactor";
       /// <summary>
       /// Unlike its neighbours, this constant name has no Property suffix, though its value still
       /// equals the name.
       /// </summary>
       public const string SupportedOrderTypes = "SupportedOrderTypes";
       public const string AccountProperty = "Account";
       public const string EnabledProperty = "Enabled";
       public const string CurrentViewProperty = "CurrentView";
       public const string OrderIsValidProperty = "OrderIsValid";
       public const string AllocationProperty = "Allocation";
       public const string PositionBuildUpProperty = "PositionBuildUp";
       public const string SpecificOptionInstrumentProperty = "SpecificOptionInstrument";
       public const string LocaleProperty = "Locale";
       public const string VisualStateProperty = "VisualState";

       /// <summary>
       /// Same value as PropertyNameOrderPrice, so the two constants are interchangeable in
       /// comparisons.
       /// </summary>
       public const string OrderPriceProperty = "OrderPrice";

       public const string PriceBidEnabledProperty = "PriceBidEnabled";
       public const string PriceAskEnabledProperty = "PriceAskEnabled";
       public const string JoinBidEnabledProperty = "JoinBidEnabled";
       public const string JoinOfferEnabledProperty = "JoinOfferEnabled";
       public const string TradingKeyboardStateProperty = "TradingKeyboardState";

       public const string ValidationResultProperty = "ValidationResult";

       public const string IsTradingEnabledProperty = "IsTradingEnabled";

       /// <summary>
       /// The name lacks the Property suffix, and the value equals the name.
       /// </summary>
       public const string TradingSafetySettings = "TradingSafetySettings";
       public const string SpotValueDateProperty = "SpotValueDate";
       public const string MinForwardDateProperty = "MinForwardDate";

       public const string SpotBidAskProperty = "SpotBidAsk";
       public const string SwapBidAskProperty = "SwapBidAsk";

       public const string ShowJoinBidOfferProperty = "ShowJoinBidOffer";

       /// <summary>
       /// Kept as two keys, one for whether slippage is limited and one for the limit itself, so
       /// each change is notified on its own.
       /// </summary>
       public const string UseMaxSlippageProperty = "UseMaxSlippage";
       public const string MaxSlippageProperty = "MaxSlippage";

       /// <summary>
       /// Market data keys. The tooltip keys are separate, so a price change and its tooltip text
       /// are notified independently.
       /// </summary>
       public const string DayHighBidProperty = "DayHighBid";
       public const string DayHighBidToolTipProperty = "DayHighBidToolTip";
       public const string DayLowAskProperty = "DayLowAsk";
       public const string LastPriceProperty = "LastPrice";
       public const string DayLowAskToolTipProperty = "DayLowAskToolTip";
       public const string DisplayExchangeIdProperty = "DisplayExchangeId";
       public const string PercentChangeProperty = "PercentChange";
       public const string OpenInterestProperty = "OpenInterest";

       public const string ExerciseStyleProperty = "ExerciseStyle";
       public const string SettlementStyleProperty = "SettlementStyle";
       

       /// <summary>
       /// Keys for the algorithmic strategy selection and the strategy parameters that follow.
       /// </summary>
       public const string EnabledParameterProperty = "EnabledParameter";
       public const string StrategyProperty = "Strategy";
       public const string ExchangeProperty = "Exchange";

       public const string BrokerProperty = "Broker";

       public const string StrategyGroupProperty = "StrategyGroup";
       public const string MinimumQuantityProperty = "MinimumQuantity";

       public const string UrgencyProperty = "Urgency";

       public const string ExecutionStyleProperty = "ExecutionStyle";

       public const string VolumeReferenceProperty = "VolumeReference";

       public const string VolumeLimitProperty = "VolumeLimit";
       public const string ExchangeRateProperty = "ExchangeRate";
       public const string DarkPostingStrategyProperty = "DarkPostingStrategy";
       public const string DarkPostingStrategyIWouldProperty = "DarkPostingStrategyIWould";
       public const string DarkPostingStrategyPassiveProperty = "DarkPostingStrategyPassive";

       /// <summary>
       /// These two values include the word Property inside the string itself, unlike most keys
       /// here, so a literal without it will not match.
       /// </summary>
       public const string LimitPriceProperty = "LimitPriceProperty";
       public const string MinimumVolumeProperty = "MinimumVolumeProperty";

       public const string ValidStrategyGroupsProperty = "ValidStrategyGroups";

       public const string MinimumValidOrderQuantityProperty = "MinimumValidOrderQuantity";
       public const string UseDefaultStartTimeProperty = "UseDefaultStartTime";
       public const string UseDefaultEndTimeProperty = "UseDefaultEndTime";
       public const string CustomStartTimeProperty = "CustomStartTime";
       public const string CustomEndTimeProperty = "CustomEndTime";
       public const string ExcludedAuctionsProperty = "ExcludedAuctions";
       public const string IncludedAuctionsProperty = "IncludedAuctions";

       public const string UseTargetScheduleProperty = "UseTargetSchedule";
       public const string UseIncludeAuctionsProperty = "UseIncludeAuctions";

       /// <summary>
       /// Every IWould value also carries the Property suffix inside the string.
       /// </summary>
       public const string IWouldLevelProperty = "IWouldLevelProperty";
       public const string IWouldOffsetProperty = "IWouldOffsetProperty";
       public const string IWouldModeProperty = "IWouldModeProperty";
       public const string IWouldModeLevelProperty = "IWouldModeLevelProperty";
       public const string IWouldModeOffsetProperty = "IWouldModeOffsetProperty";

       public const string DisplayQuantityCheckedProperty = "DisplayQuantityChecked";
       public const string DisplayQuantityModeProperty = "DisplayQuantityMode";
       public const string DisplayQuantityModeSharesProperty = "DisplayQuantityModeShares";
       public const string DisplayQuantityModeDepthProperty = "DisplayQuantityModeDepth";
       public const string DisplayQuantitySharesProperty = "DisplayQuantityShares";
       public const string DisplayQuantityAverageDepthProperty = "DisplayQuantityAverageDepth";

       public const string UseDarkBlockCrossProperty = "UseDarkBlockCross";
       /// <summary>
       /// Neither value here is its constant name spelled out, so these keys can only be matched
       /// through the constants.
       /// </summary>
       public const string DarkBlockOkToCrossProperty = "UseDarkBlockOkToCrossCross";
       public const string DarkBlockNoCrossProperty = "UseDarkBlockNoCrossCross";

       public const string UseDarkBlockPostingProperty = "UseDarkBlockPosting";
       public const string DarkBlockLimitPriceProperty = "DarkBlockLimitPrice";

       public const string NighthawkAllocationRateProperty = "NighthawkAllocationRate";

       public const string ContextMenuMarginPanelVisible = "ContextMenuMarginPanelVisible";
       /// <summary>
       /// The string value is not identical to the constant name, so compare against this constant.
       /// </summary>
       public const string ContextMenuShowJoinBidAsk = "ContextMenuShowJoingBidAsk";
       public const string ContextMenuOpenRelatedOrders = "ContextMenuOpenRelatedOrders";

       public const string ContextMenuGreeksPresentation = "ContextMenuGreeksPresentation";
       public const string ContextMenuDeltaHedge = "ContextMenuDeltaHedge";
       public const string ContextMenuCashSettled = "ContextMenuCashSettled";
       public const string ContextMenuShowMarketRatesPanel = "ContextMenuShowMarketRatesPanel";
       public const string ContextMenuRelatedOrdersVisible = "ContextMenuRelatedOrdersVisible";

       public const string PlaceOrderProperty = "PlaceOrder";

       /// <summary>
       /// Panel collapse keys. Some panels also have an EnabledFromSettings key, so whether a panel
       /// is enabled by settings is reported apart from its collapse state.
       /// </summary>
       public const string PropertyNameInformationPanelCollapsed = "InformationPanelCollapsed";
       public const string PropertyNameGreeksPanelCollapsed = "GreeksPanelCollapsed";
       public const string PropertyNameCostsPanelCollapsed = "CostsPanelCollapsed";
       public const string PropertyNameMarketRatesAndGreeksPanelCollapsed = "MarketRatesAndGreeksPanelCollapsed";
       public const string PropertyNameMarketRatesAndGreeksPanelEnabledFromSettings = "MarketRatesAndGreeksPanelEnabledFromSettings";
       public const string PropertyNamePremiumsPanelCollapsed = "PremiumsPanelCollapsed";
       public const string PropertyNameMarketDepthPanelCollapsed = "MarketDepthPanelCollapsed";
       public const string PropertyNameRelatedOrdersPanelCollapsed = "RelatedOrdersPanelCollapsed";
       public const string PropertyNameRelatedOrdersPanelEnabledFromSettings = "RelatedOrdersPanelEnabledFromSettings";
       public const string PropertyNameAaopInfoPanelCollapsed = "AaopInfoPanelCollapsed";
       public const string PropertyNameAaopInfoPanelEnabledFromSettings = "AaopInfoPanelEnabledFromSettings";
       public const string PropertyNameTimeConfigurationPanelCollapsed = "TimeConfigurationPanelCollapsed";
       public const string PropertyNameDisplayQuantityPanelCollapsed = "DisplayQuantityPanelCollapsed";
       public const string PropertyNameDarkBlockPostingPanelCollapsed = "DarkBlockPostingPanelCollapsed";

       public const string PropertyNameNetPositionPanelCollapsed = "NetPositionPanelCollapsed";


       public const string PropertyNameDefaultSettings = "DefaultSettings";

       public const string NetPositionProperty = "NetPosition";
       public const string NetOrdersProperty = "NetOrders";

       public const string PropertyNamePriceData = "PriceData";
       public const string PropertyNameShowSpreadLabel = "ShowSpreadLabel";
       public const string PropertyNameLimitPriceEnabled = "LimitPriceEnabled";

       /// <summary>
       /// These PropertyName keys repeat the values already defined above for Amount and
       /// OrderPrice. OrderType, BuySell and SupportedOrderRelations appear only here.
       /// </summary>
       public const string PropertyNameAmount = "Amount";
       public const string PropertyNameOrderPrice = "OrderPrice";
       public const string PropertyNameOrderType = "OrderType";
       public const string PropertyNameBuySell = "BuySell";
       public const string PropertyNameSupportedOrderRelations = "SupportedOrderRelations";

       public const string PropertyNameAlgorithmicOrderSupportedDurations = "AlgorithmicOrderSupportedDurations";

       //used on BrokerageWidget
       public const string ShowBuyMarginProperty = "ShowBuyMargin";
       public const string ShowSellMarginProperty = "ShowSellMargin";

       //ForexOption view
       public const string OptionRootInstrumentProperty = "OptionRootInstrument";
       public const string SelectedExpiryProperty = "SelectedExpiry";
       public const string SelectedStrikeProperty = "SelectedStrike";
       public const string SelectedCallPutProperty = "SelectedCallPut";
       public const string ExpiriesProperty = "Expiries";
       public const string StrikesProperty = "Strikes";
       public const string CallPutsProperty = "CallPuts";
       public const string SpecificOptionProperty = "SpecificOption";
       public const string WaitingProperty = "Waiting";
       public const string SupportedOrderBuySellTypesProperty = "SupportedOrderBuySellTypes";

       public const string ErrorMessageProperty = "ErrorMessage";
       
       /// <summary>
       /// The value differs from the constant name in letter case, so a case-sensitive comparison
       /// against a retyped name will fail; use the constant.
       /// </summary>
       public const string AmountSelectorSupportedInputFormatsProperty = "AmountSelectorsupportedInputFormats";
       public const string AmountSelectorInputFormatProperty = "AmountSelectorInputFormat";
       public const string AmountSelectorSummaryPrefixProperty = "AmountSelectorSummaryPrefix";       
       public const string AmountSelectorSummarySuffixProperty = "AmountSelectorSummarySuffix";
       public const string AmountSelectorSummarySecondLineProperty = "AmountSelectorSummarySecondLine";
       public const string AmountSelectorModeProperty = "AmountSelectorMode";
       public const string AmountSelectorAdvancedAmountValueProperty = "AmountSelectorAdvancedAmountValue";
       public const string AmountSelectorIncrementProperty = "AmountSelectorIncrement";

       public const string BoxedPriceProperty = "BoxedPrice";
       public const string TooltipProperty = "Tooltip";

       /// <summary>
       /// The only non-string member. Code that uses it should refer to this constant rather than
       /// repeating the literal number.
       /// </summary>
       public const int  AdvancedAmountSelectorModel = 4;

       //Greeks Data
       public const string GreeksVolatilityBidProperty = "GreeksVolatilityBid";
       /// <summary>
       /// Volatility has bid, ask and mid keys, while each of the other Greeks below has only a mid
       /// key.
       /// </summary>
       public const string GreeksVolatilityAskProperty = "GreeksVolatilityAsk";
       public const string GreeksVolatilityMidProperty = "GreeksVolatilityMid";
       public const string GreeksDeltaMidProperty = "GreeksDeltaMid";
       public const string GreeksGammaMidProperty = "GreeksGammaMid";
       public const string GreeksRhoMidProperty = "GreeksRhoMid";
       public const string GreeksThetaMidProperty = "GreeksThetaMid";
       public const string GreeksVegaMidProperty = "GreeksVegaMid";        
   }
}
