/*
 * Column names for the positions cache, held as constants so code that fills and reads the cache
 * agrees on each string. Most constants match their column text, but some are renamed, such as
 * PremiumDate for PremiumValueDate. Several names also appear in the orders and netting column
 * classes with different casing or wording.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    internal static class PositionsCacheColumns
    {
        public const string OrderId = "OrderID";
        public const string BuySell = "BuySell";
        /// <summary>
        /// ToOpenClose, as in OrdersCacheColumns; the constant name drops the To.
        /// </summary>
        public const string OpenClose = "ToOpenClose";
        public const string Amount = "Amount";
        public const string Instrument = "Instrument";
        public const string Strike = "Strike";
        public const string OpenPrice = "OpenPrice";
        public const string BackOfficeId = "BackOfficeID";
        /// <summary>
        /// Same ExpiryDate string as the netting cache; the orders cache uses ExpireDate instead.
        /// </summary>
        public const string ExpiryDate = "ExpiryDate";
        public const string ValueDate = "ValueDate";
        public const string ExecutionTime = "ExecutionTime";
        public const string RelatedPositionId = "RelatedPositionID";
        public const string AccountId = "AccountID";
        public const string OpenSwap = "OpenSwap";
        public const string PremiumDate = "PremiumValueDate";
        public const string SpotDate = "SpotDate";
        public const string CurrencyCode = "CurrencyCode";
        public const string RecommendationId = "RecommendationID";
        public const string LowerBarrier = "LowerBarrier";
        public const string UpperBarrier = "UpperBarrier";
        public const string ExpiryCut = "ExpiryCut";
        /// <summary>
        /// This constant keeps the ID casing of its column, unlike the Id spelling of the other
        /// constant names here.
        /// </summary>
        public const string SourceOrderID = "SourceOrderID";
        public const string NetPositionId = "NetPositionID";
        public const string ClientId = "ClientId";
        public const string InstrumentType = "InstrumentType";
        /// <summary>
        /// The cost columns keep the Cost word here, for example OpenCostCommission.
        /// NettingDetailsCacheColumns maps the same constant names to OpenCommission and similar
        /// strings.
        /// </summary>
        public const string OpenCostTotal = "OpenCostTotal";
        public const string OpenCostStampDuty = "OpenCostStampDuty";
        public const string OpenCostCommission = "OpenCostCommission";
        public const string OpenCostExchangeFee = "OpenCostExchangeFee";
        public const string CloseCostTotal = "CloseCostTotal";
        public const string CloseCostStampDuty = "CloseCostStampDuty";
        public const string CloseCostCommission = "CloseCostCommission";
        public const string CloseCostExchangeFee = "CloseCostExchangeFee";
        public const string InfoFlags = "InfoFlags";
        public const string MarketValue = "MarketValue";
        public const string StopLossOrderId = "StopLossOrderID";
        public const string TakeProfitOrderId = "TakeProfitOrderID";
        public const string BondDuration = "BondDuration";
        public const string EffectiveYield = "EffectiveYield";
        public const string LockedByBackoffice = "LockedByBackoffice";
        public const string PriceDecimals = "PriceDecimals";
        public const string OpenDirtyComponent = "OpenDirtyComponent";
        public const string CloseDirtyComponent = "CloseDirtyComponent";
        public const string BarrierEventHasOccurred = "BarrierEventHasOccurred";
        public const string StrategyId = "StrategyId";
        public const string ContractId = "ContractId";
        /// <summary>
        /// AllocationKeyId, PositionBuildUp and CorrelationType hold the same strings as in
        /// OrdersCacheColumns, so both caches share these column names.
        /// </summary>
        public const string AllocationKeyId = "KeysSettingsID";
        public const string PositionBuildUp = "PartOfPositionBuild";
        public const string CorrelationType = "CorrelationType";
        /// <summary>
        /// Uses the same Algo abbreviation as OrdersCacheColumns.AlgorithmicOrderStrategyId.
        /// </summary>
        public const string OriginatingAlgorithmicOrderStrategyId = "OriginatingAlgoOrderStrategyID";
        public const string CashSettled = "CashSettled";
        public const string ProfitLossConvRate = "PLConvRate";
        public const string CurrencyCutPercentage = "CurrencyCutPercentage";
        public const string PositionLockReason = "PositionLockReason";
    }
}
