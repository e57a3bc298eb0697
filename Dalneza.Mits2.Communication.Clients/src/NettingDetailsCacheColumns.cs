/*
 * Column names for the netting details cache, held as constants so code writing and reading cache
 * rows agrees on each string. The columns come in Opening and Closing sets, each with a position
 * id, an execution time, a price, three cost columns and an instrument-to-entity conversion rate.
 */
namespace Dalneza.Mits2.Communication.Clients {
    internal static class NettingDetailsCacheColumns {
        /// <summary>
        /// Spelled AccountId here, but AccountID in the orders and positions column classes.
        /// </summary>
        public const string AccountId = "AccountId";
        /// <summary>
        /// Symbol reads the InstrumentName column, not a Symbol column.
        /// </summary>
        public const string Symbol = "InstrumentName";
        public const string InstrumentType = "InstrumentType";
        public const string ValueDate = "ValueDate";
        public const string PutCall = "PutCall";
        public const string Strike = "Strike";
        public const string ExpiryDate = "ExpiryDate";
        public const string ExpiryCut = "ExpiryCut";
        public const string LowerBarrier = "LowerBarrier";
        public const string UpperBarrier = "UpperBarrier";
        public const string OpeningPositionId = "OpeningPositionId";
        public const string OpeningExecutionTime = "OpeningExecutionTime";
        public const string OpeningPrice = "OpeningPrice";
        /// <summary>
        /// The cost constants drop Cost from their column strings. OpenCostCommission is
        /// OpenCommission here but OpenCostCommission in PositionsCacheColumns.
        /// </summary>
        public const string OpenCostCommission = "OpenCommission";
        public const string OpenCostExchangeFee = "OpenExchangeFee";
        public const string OpenCostStampDuty = "OpenStampDuty";
        public const string OpeningInstrumentToEntityCurrencyConversionRate = "OpeningInstrumentToEntityCurrencyConversionRate";
        public const string ClosingPositionId = "ClosingPositionId";
        public const string ClosingExecutionTime = "ClosingExecutionTime";
        public const string ClosingPrice = "ClosingPrice";
        public const string CloseCostCommission = "CloseCommission";
        public const string CloseCostExchangeFee = "CloseExchangeFee";
        public const string CloseCostStampDuty = "CloseStampDuty";
        public const string ClosingInstrumentToEntityCurrencyConversionRate = "ClosingInstrumentToEntityCurrencyConversionRate";
        public const string IsExplicitClose = "IsExplicitClose";
        public const string AmountClosed = "AmountClosed";
        public const string ClosedProfitLoss = "ClosedProfitLoss";
        public const string ClosedValue = "ClosedValue";
        public const string TradeDate = "TradeDate";
        /// <summary>
        /// These two flag columns take the names of the Opening and Closing conversion rate columns
        /// with IsFluctuating appended.
        /// </summary>
        public const string OpeningInstrumentToEntityCurrencyConversionRateIsFluctuating = "OpeningInstrumentToEntityCurrencyConversionRateIsFluctuating";
        public const string ClosingInstrumentToEntityCurrencyConversionRateIsFluctuating = "ClosingInstrumentToEntityCurrencyConversionRateIsFluctuating";
    }
}
