/*
 * String keys that name balance figures. Each constant's value is spelled exactly like its own
 * name. The key type is string, the same as the key type of BalanceRequestEventArgs.BalanceData.
 * Renaming a constant changes only the C# identifier, but editing its value changes the key
 * itself.
 */
namespace Dalneza.Mits2.Communication
{
	public static class BalanceValues
	{
		/// <summary>
		/// The Maintenance keys below each have an Initial counterpart further down.
		/// </summary>
		public const string CashBalance = "CashBalance";
		public const string MaintenanceNetFreeBalance = "MaintenanceNetFreeBalance";
		public const string MaintenanceRealLinePct = "MaintenanceRealLinePct";
		public const string MaintenanceMarginRequired = "MaintenanceMarginRequired";
		public const string MaintenanceNetEquityForMargin = "MaintenanceNetEquityForMargin";
		public const string MarginTradingAllowed = "MarginTradingAllowed";
		public const string CostToClosePositions = "CostToClosePositions";
		public const string MarginProductsPL = "MarginProductsPL";
		public const string MaintenanceCollateralDeduction = "MaintenanceCollateralDeduction";
		public const string CollateralMarketValue = "CollateralMarketValue";
		public const string NetExposure = "NetExposure";
		public const string Securities = "Securities";
		public const string TransactionsNotBooked = "TransactionsNotBooked";
		public const string MaintenanceIntradayMarginDiscount = "MaintenanceIntradayMarginDiscount";
		/// <summary>
		/// These two are separate keys that sit beside MarginProductsPL; no value ties them to it.
		/// </summary>
		public const string MarginProductsPLOpen = "MarginProductsPLOpen";
		public const string MarginProductsPLClosed = "MarginProductsPLClosed";
		public const string MarketValueOptionPositions = "MarketValueOptionPositions";
		public const string VariationMargin = "VariationMargin";
		public const string VariationThreshold = "VariationThreshold";
		/// <summary>
		/// The six Initial keys match the six Maintenance keys one for one: CollateralDeduction,
		/// IntradayMarginDiscount, MarginRequired, NetEquityForMargin, NetFreeBalance and
		/// RealLinePct.
		/// </summary>
		public const string InitialCollateralDeduction = "InitialCollateralDeduction";
		public const string InitialIntradayMarginDiscount = "InitialIntradayMarginDiscount";
		public const string InitialMarginRequired = "InitialMarginRequired";
		public const string InitialNetEquityForMargin = "InitialNetEquityForMargin";
		public const string InitialNetFreeBalance = "InitialNetFreeBalance";
		public const string InitialRealLinePct = "InitialRealLinePct";
	}
}
