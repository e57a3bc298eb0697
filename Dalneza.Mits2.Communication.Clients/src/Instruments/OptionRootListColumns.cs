/*
 * Holds the column names of an option root list as string constants. Where fields overlap with
 * InstrumentListColumns, such as TickSize, Decimals, LotSize and Description, the strings match.
 * The ID columns, however, are spelled "ExchangeId" and "SectorId" with a lower-case d.
 */
namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	static class OptionRootListColumns
	{
		/// <summary>
		/// The member names carry an OptionRoot prefix that their values drop or reorder, giving
		/// "RootId" and "OptionRoot".
		/// </summary>
		public const string OptionRootId = "RootId";
		public const string OptionRootSymbol = "OptionRoot";
		public const string UnderlyingSymbol = "UnderlyingSymbol";
		public const string ContractSizeDecimal = "ContractSizeDecimal";
		public const string TickSize = "TickSize";
		public const string OptionTickScheme = "OptionTickScheme";
		public const string StrikeTickSize = "StrikeTickSize";
		public const string MultiLegOptionTickScheme = "MultiLegOptionTickScheme";
		public const string Description = "Description";
		public const string Keywords = "Keywords";
		public const string ExchangeId = "ExchangeId";
		public const string SectorId = "SectorId";
		public const string LegalTradeTypes = "LegalTradeTypes";
		public const string UnderlyingType = "UnderlyingType";
		public const string Decimals = "Decimals";
		public const string DisplayDecimals = "DisplayDecimals";
		public const string CurrencyCode = "CurrencyCode";
		public const string ExerciseStyle = "ExerciseStyle";
		public const string LotSize = "LotSize";
		public const string FigureSize = "FigureSize";
		public const string SettlementStyle = "SettlementStyle";
		public const string SpecialFuturesFormat = "SpecialFuturesFormat";
		public const string GroupRootId = "GroupRootId";
		public const string CanParticipateInMultiLegOrder = "CanParticipateInMultiLegOrder";
		public const string PriceCurrencyDisplayName = "PriceCurrencyDisplayName";
	}
}
