namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Names of the module parameters in module URLs, templates and saved workspaces; the names are
	/// matched exactly, so ClientID and ClientId are two parameters.
	/// </summary>
	public static class ParameterName
	{
		public const string Account = "Account";
		public const string AccountId = "AccountId";
		public const string AllocationKeyId = "AllocationKeyId";
		public const string Amount = "Amount";
		public const string BuySell = "BuySell";
		public const string ClientID = "ClientID";
		public const string ClientId = "ClientId";
		public const string ContractID = "ContractID";
		public const string ContractType = "ContractType";
		public const string Cost = "Cost";
		public const string ExpirationCut = "ExpirationCut";
		public const string ExpiryDate = "ExpiryDate";
		public const string ForexOptionStrategyType = "ForexOptionStrategyType";
		public const string Instrument = "Instrument";
		public const string InstrumentType = "InstrumentType";
		public const string Isin = "Isin";
		public const string LowerBarrier = "LowerBarrier";
		public const string NetPositionID = "NetPositionID";
		public const string OpenClose = "OpenClose";
		public const string OptionType = "OptionType";
		public const string OrderDuration = "OrderDuration";
		public const string OrderID = "OrderID";
		public const string OrderType = "OrderType";
		public const string PositionBuildUp = "PositionBuildUp";
		public const string PositionID = "PositionID";
		public const string Price = "Price";
		public const string RecommendationID = "RecommendationID";
		public const string StopLimitPrice = "StopLimitPrice";
		public const string StopLossTrailingStopPriceChangeThreshold = "StopLossTrailingStopPriceChangeThreshold";
		public const string StopLossTrailingStopPriceDistance = "StopLossTrailingStopPriceDistance";
		public const string Strike = "Strike";
		public const string Symbol = "Symbol";
		public const string Uic = "Uic";
		public const string UpperBarrier = "UpperBarrier";
		public const string ValueDate = "ValueDate";

		/// <summary>
		/// Every parameter name, in the order the parameters are read from a URL.
		/// </summary>
		public static readonly string[] Names =
		{
			Account, AccountId, AllocationKeyId, Amount, BuySell, ClientID, ClientId, ContractID,
			ContractType, Cost, ExpirationCut, ExpiryDate, ForexOptionStrategyType, Instrument,
			InstrumentType, Isin, LowerBarrier, NetPositionID, OpenClose, OptionType, OrderDuration,
			OrderID, OrderType, PositionBuildUp, PositionID, Price, RecommendationID, StopLimitPrice,
			StopLossTrailingStopPriceChangeThreshold, StopLossTrailingStopPriceDistance, Strike, Symbol,
			Uic, UpperBarrier, ValueDate
		};

		/// <summary>
		/// The parameters a template URL may ask for as [Name].
		/// </summary>
		public static readonly string[] TemplateParameterNames = Names;
	}
}
