/*
 * Column names for the orders cache, held as constants so every lookup of an order row uses the
 * same string. Several constants differ from their column text. AllocationKeyId is KeysSettingsID,
 * PositionBuildUp is PartOfPositionBuild and OpenClose is ToOpenClose, so search by the string
 * when tracing a column.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    internal static class OrdersCacheColumns
    {
        /// <summary>
        /// Uses ID casing, as PositionsCacheColumns does.
        /// </summary>
        public const string OrderId = "OrderID";
        public const string LinkId = "LinkID";
        public const string LinkType = "LinkType";
        public const string AccountId = "AccountID";
        public const string AllocationKeyId = "KeysSettingsID";
        public const string PositionBuildUp = "PartOfPositionBuild";
        public const string CorrelationType = "CorrelationType";
        public const string ContractType = "ContractType";
        public const string BuySell = "BuySell";
        public const string OpenClose = "ToOpenClose";
        public const string Instrument = "Instrument";
        public const string Amount = "Amount";
        public const string Price = "Price";
        public const string PriceLevel2 = "PriceLevel2";
        public const string TrailingStopPriceChangeThreshold = "TrailingStopPriceChangeThreshold";
        public const string TrailingStopPriceDiff = "TrailingStopPriceDiff";
        public const string RegistrationTime = "RegistrationTime";
        public const string OrderTypeId = "OrderTypeID";
        public const string DurationId = "DurationID";
        /// <summary>
        /// The column is ExpireDate here, but ExpiryDate in PositionsCacheColumns and
        /// NettingDetailsCacheColumns.
        /// </summary>
        public const string ExpiryDate = "ExpireDate";
        public const string RelatedOrderId = "RelatedOrderID";
        public const string RelatedSecondOrderId = "RelatedSecondOrderID";
        public const string OpenOrderRelation = "OpenOrderRelation";
        public const string RelatedPositionId = "RelatedPositionID";
        public const string FilledAmount = "FilledAmount";
        public const string RecommendationId = "RecommendationID";
        public const string ExtOrderStatus = "ExtOrderStatus";
        /// <summary>
        /// The column abbreviates the name to Algo; PositionsCacheColumns uses the same
        /// abbreviation.
        /// </summary>
        public const string AlgorithmicOrderStrategyId = "AlgoOrderStrategyID";
        public const string FxForwardValueDate = "FxForwardValueDate";
        public const string UnderlyingPrice = "UnderlyingPrice";
        /// <summary>
        /// ClientID here but ClientId in PositionsCacheColumns, so the two constants are different
        /// strings.
        /// </summary>
        public const string ClientId = "ClientID";
    }
}
