/*
 * Holds open-position column keys as string constants, each spelled exactly like its member name,
 * so nameof(OpenPositionsGridColumn.Amount) and OpenPositionsGridColumn.Amount both give "Amount".
 * Because they are const, their values are copied into each referencing assembly at compile time,
 * and changing one means rebuilding those assemblies.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// Static and made only of constants, so the class cannot be instantiated and holds no state;
    /// unlike OpenOrdersGridColumn, the keys are strings, so they carry no numeric order and a new
    /// key can go anywhere.
    /// </summary>
    public static class OpenPositionsGridColumn
    {
        public const string ItemId = "ItemId";
        public const string InstrumentTypeIcon = "InstrumentTypeIcon";
        public const string Market = "Market";
        public const string Instrument = "Instrument";
        public const string InstrumentCategory = "InstrumentCategory";
        public const string ValueDate = "ValueDate";
        public const string Account = "Account";
        public const string AllocationKey = "AllocationKey";
        public const string LongShort = "LongShort";
        public const string Amount = "Amount";
        public const string OpenPrice = "OpenPrice";
        public const string ClosePrice = "ClosePrice";
        public const string StopPrice = "StopPrice";
        public const string LimitPrice = "LimitPrice";
        public const string Expiry= "Expiry";
        public const string Strike= "Strike";
        public const string CallPut = "CallPut";
        public const string Exercise = "Exercise";
        public const string ProfitLoss = "ProfitLoss";
        /// <summary>
        /// ProfitLoss, TradeProfitLoss and Exposure each come as a plain key and a BaseCurrency
        /// key, and the two strings differ only by that suffix.
        /// </summary>
        public const string ProfitLossBaseCurrency = "ProfitLossBaseCurrency";
        public const string TradeProfitLoss = "TradeProfitLoss";
        public const string TradeProfitLossBaseCurrency = "TradeProfitLossBaseCurrency";
        public const string ProfitLossPercent = "ProfitLossPercent";
        public const string MarketValue = "MarketValue";
        public const string NetPositionId = "NetPositionId";
        public const string Symbol = "Symbol";
        public const string Description = "Description";
        public const string TradeIdea = "TradeIdea";
        /// <summary>
        /// ContextMenuButton and OpenPositionDetails share this set with the data keys, so not
        /// every key names a value.
        /// </summary>
        public const string ContextMenuButton = "ContextMenuButton";
        public const string Status = "Status";
        public const string OptionType = "OptionType";
        public const string LowerBarrier = "LowerBarrier";
        public const string UpperBarrier = "UpperBarrier";
        public const string Delay = "Delay";
        public const string ForwardDate = "ForwardDate";
        public const string ExerciseMethod = "ExerciseMethod";
        public const string LockedByBackoffice = "LockedByBackoffice";
        public const string PercentPrice = "PercentPrice";
        public const string OpenPositionDetails = "OpenPositionDetails";
        public const string PositionId = "PositionId";
        public const string NoticeDate= "NoticeDate";
        public const string OpenInterest = "OpenInterest";
        public const string PipsDifference = "PipsDifference";
        public const string Exposure = "Exposure";
        public const string ExposureBaseCurrency = "ExposureBaseCurrency";
        public const string Premium = "Premium";
        public const string OrderCount = "OrderCount";
        public const string VolatilityMid = "VolatilityMid";
        /// <summary>
        /// Delta, Gamma, Theta, Vega and VolatilityMid match the IPositionModelItem property names
        /// letter for letter, as do Symbol, Description, Exposure, OpenInterest, PercentPrice,
        /// Status and both barriers.
        /// </summary>
        public const string Delta = "Delta";
        public const string Gamma = "Gamma";
        public const string Theta = "Theta";
        public const string Vega = "Vega";
    }
}
