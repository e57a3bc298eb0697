/*
 * The column keys are compile-time constants, so their values are copied into callers in other
 * assemblies, which need a rebuild if a value changes. The keys cover instrument identity and
 * option and barrier details. They also cover open and close times, dates and prices, and profit,
 * loss and cost figures with base-currency variants.
 */
using Dalneza.Mits2.Communication;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// Unique names for the Closed Positions Grid columns, useful when creating the 
    /// Ig GridView Controls columns. Makes code completion work in visual studio.
    /// </summary>
    public static class ClosedPositionsGridColumn
    {
        public const string ItemId = "ItemId";
        public const string InstrumentCategory = "InstrumentCategory";
        public const string InstrumentTypeIcon = "InstrumentTypeIcon";
        public const string Market = "Market";
        public const string Instrument = "Instrument";
        public const string ClosedPositionDetails = "ClosedPositionDetails";
        public const string Symbol = "Symbol";
        public const string Description = "Description";
        public const string ForwardDate = "ForwardDate";
        /// <summary>
        /// Option and barrier columns sit beside the general instrument columns, so rows for other
        /// instruments may leave these cells without a value.
        /// </summary>
        public const string Expiry = "Expiry";
        public const string Strike = "Strike";
        public const string CallPut = "CallPut";
        public const string OptionType = "OptionType";
        public const string LowerBarrier = "LowerBarrier";
        public const string UpperBarrier = "UpperBarrier";
        public const string Account = "Account";
        /// <summary>
        /// Execution time, value date and price each come as an open and close pair, giving both
        /// legs of the closed position separate columns.
        /// </summary>
        public const string OpenExecutionTime = "OpenExecutionTime";
        public const string CloseExecutionTime = "CloseExecutionTime";
        public const string Amount = "Amount";
        public const string OpenValueDate = "OpenValueDate";
        public const string CloseValueDate = "CloseValueDate";
        public const string LongShort = "LongShort";
        public const string OpenPrice = "OpenPrice";
        public const string ClosePrice = "ClosePrice";
        /// <summary>
        /// Trade P&amp;L, conversion P&amp;L, costs, overall P&amp;L and close value each have
        /// their own key. Most of them also have a base-currency key.
        /// </summary>
        public const string TradeProfitLoss = "TradeProfitLoss";
        public const string TradeProfitLossBaseCurrency = "TradeProfitLossBaseCurrency";
        public const string ConversionProfitLossBaseCurrency = "ConversionProfitLossBaseCurrency";
        public const string TotalCosts = "TotalCosts";
        public const string TotalCostsBaseCurrency = "TotalCostBaseCurrencys";
        public const string ProfitLoss = "ProfitLoss";
        public const string ProfitLossBaseCurrency = "ProfitLossBaseCurrency";
        public const string PercentPrice = "PercentPrice";
        public const string PipsDifference = "PipsDifference";
        public const string PositionIds = "PositionIds";
        public const string CloseValue = "CloseValue";
        public const string CloseValueBaseCurrency = "CloseValueBaseCurrency";
        /// <summary>
        /// This key names a column that holds a context-menu button rather than order data.
        /// </summary>
        public const string ContextMenuButton = "ContextMenuButton";
    }    
} // namespace Dalneza.FrontEnd.ClientStation.Modules.Components
