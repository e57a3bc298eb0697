/*
 * Holds the column names of the instrument list as string constants in an internal static class.
 * General instrument fields come first. Per-product order-type, duration-type and
 * order-relation-type keys follow, using the same Product_Suffix values as ExchangeListColumns.
 * The class ends with option, futures-strategy leg, and expense and fee fields. Both classes
 * declare their own copies, so a prefix changed in one must be changed in the other by hand if the
 * two are to keep identical strings.
 */
namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	static class InstrumentListColumns
	{
		/// <summary>
		/// Values in this class write "ID" and "UIC" in upper case, as ExchangeListColumns does,
		/// whereas OptionRootListColumns writes "ExchangeId" and "SectorId".
		/// </summary>
		public const string MitsId = "MitsID";
		public const string Symbol = "Symbol";
		public const string InstrumentTypes = "InstrumentTypes";
		public const string Uic = "UIC";
		public const string Description = "Description";
		public const string Keywords = "Keywords";
		public const string ExchangeId = "ExchangeID";
		public const string SectorId = "SectorID";
		public const string Country = "Country";
		public const string LegalTradeTypes = "LegalTradeTypes";
		public const string ActiveTradeTypes = "ActiveTradeTypes";
		public const string CurrencyCode = "CurrencyCode";
		public const string Decimals = "Decimals";
		public const string DisplayDecimals = "DisplayDecimals";
		/// <summary>
		/// TickSize and UnderlyingTickSize are separate columns. TickSizeSchemeId below has the
		/// same value as TickSizeSchemeListColumns.TickSizeSchemeId.
		/// </summary>
		public const string TickSize = "TickSize";
		public const string UnderlyingTickSize = "UnderlyingTickSize";
		public const string AllowDecimalPips = "AllowDecimalPips";
		/// <summary>
		/// Several members differ from their values: this one is "ForexOptionAllowDecimalPips",
		/// MaximumOrderAmount is "MaximumOrderSize" and LotSizeText is "ContractSize". Renaming a
		/// member leaves its string, and so the column, unchanged.
		/// </summary>
		public const string ForexVanillaOptionAllowDecimalPips = "ForexOptionAllowDecimalPips";
		public const string FigureSize = "FigureSize";
		public const string LotSizeType = "LotSizeType";
		public const string LotSize = "LotSize";
		public const string MinimumLotSize = "MinimumLotSize";
		public const string MinimumOrderValue = "MinimumOrderValue";
		public const string MinimumCommissionOrderValue = "MinimumCommissionOrderValue";
		public const string MaximumOrderAmount = "MaximumOrderSize";
		public const string ExpiryDate = "ExpiryDate";
		public const string LotSizeText = "ContractSize";
		public const string SpecialFuturesFormat = "SpecialFuturesFormat";
		public const string NoticeDate = "NoticeDate";
		public const string PitTraded = "PitTraded";
		public const string TickSizeSchemeId = "TickSizeSchemeID";
		public const string TradingUnitsSingular = "TradingUnitsSingular";
		public const string TradingUnitsPlural = "TradingUnitsPlural";
		public const string BaseInstrumentUic = "BaseInstrumentUIC";
		public const string ContinuousUic = "ContinuousUIC";
		public const string InstrumentSubType = "InstrumentSubType";
		public const string SeriesBaseIndentifier = "SeriesBaseIndentifier";
		/// <summary>
		/// This general field carries the "CFD_" prefix that the per-product families below also
		/// use.
		/// </summary>
		public const string CfdShortTradeDisabled = "CFD_ShortTradeDisabled";

		/// <summary>
		/// These sixteen order-type values match those in ExchangeListColumns entry for entry.
		/// </summary>
		public const string ForexSpotOrderTypes = "ForexSpot_OrderTypes";
		public const string ForexSpotDmaOrderTypes = "ForexDma_OrderTypes";
		public const string ForexSpotRtcOrderTypes = "ForexRtc_OrderTypes";
		public const string ForexForwardOrderTypes = "ForexForward_OrderTypes";
		public const string ForexForwardDmaOrderTypes = "ForexForwardDma_OrderTypes";
		public const string ForexForwardRtcOrderTypes = "ForexForwardRtc_OrderTypes";
		public const string StockOrderTypes = "Stocks_OrderTypes";
		public const string CfdOrderTypes = "CFD_OrderTypes";
		public const string FuturesOrderTypes = "Futures_OrderTypes";
		public const string FuturesStrategiesOrderTypes = "FuturesStrategies_OrderTypes";
		public const string MutualFundsOrderTypes = "MutualFunds_OrderTypes";
		public const string BondsOrderTypes = "Bonds_OrderTypes";
		public const string CfdOnFuturesOrderTypes = "CFDCommodities_OrderTypes";
		public const string FuturesOptionsOrderTypes = "FuturesOptions_OrderTypes";
		public const string StockOptionsOrderTypes = "StockOptions_OrderTypes";
		public const string StockIndexOptionsOrderTypes = "StockIndexOptions_OrderTypes";

		public const string ForexSpotDurationTypes = "ForexSpot_DurationTypes";
		public const string ForexSpotDmaDurationTypes = "ForexDma_DurationTypes";
		public const string ForexSpotRtcDurationTypes = "ForexRtc_DurationTypes";
		public const string ForexForwardDurationTypes = "ForexForward_DurationTypes";
		public const string ForexForwardDmaDurationTypes = "ForexForwardDma_DurationTypes";
		public const string ForexForwardRtcDurationTypes = "ForexForwardRtc_DurationTypes";

		/// <summary>
		/// The duration block here departs from ExchangeListColumns. It adds
		/// "IndexCFDRtc_DurationTypes" and "CFDCommoditiesRtc_DurationTypes", giving eighteen
		/// duration keys against sixteen there.
		/// </summary>
		public const string StockDurationTypes = "Stocks_DurationTypes";
		public const string CfdDurationTypes = "CFD_DurationTypes";
		public const string IndexCfdRtcDurationTypes = "IndexCFDRtc_DurationTypes";
		public const string FuturesDurationTypes = "Futures_DurationTypes";
		public const string FuturesStrategiesDurationTypes = "FuturesStrategies_DurationTypes";
		public const string MutualFundsDurationTypes = "MutualFunds_DurationTypes";
		public const string BondsDurationTypes = "Bonds_DurationTypes";
		public const string CfdOnFuturesDurationTypes = "CFDCommodities_DurationTypes";
		public const string CfdOnFuturesRtcDurationTypes = "CFDCommoditiesRtc_DurationTypes";
		public const string FuturesOptionsDurationTypes = "FuturesOptions_DurationTypes";
		public const string StockOptionsDurationTypes = "StockOptions_DurationTypes";
		public const string StockIndexOptionsDurationTypes = "StockIndexOptions_DurationTypes";

		/// <summary>
		/// The relation block has ten keys, one fewer than ExchangeListColumns, because it has no
		/// FuturesStrategies entry. The three keys after it carry no product prefix.
		/// </summary>
		public const string ForexSpotOrderRelationTypes = "ForexSpot_OrderRelationTypes";
		public const string StockOrderRelationTypes = "Stocks_OrderRelationTypes";
		public const string CfdOrderRelationTypes = "CFD_OrderRelationTypes";
		public const string FuturesOrderRelationTypes = "Futures_OrderRelationTypes";
		public const string MutualFundsOrderRelationTypes = "MutualFunds_OrderRelationTypes";
		public const string BondsOrderRelationTypes = "Bonds_OrderRelationTypes";
		public const string CfdOnFuturesOrderRelationTypes = "CFDCommodities_OrderRelationTypes";
		public const string FuturesOptionsOrderRelationTypes = "FuturesOptions_OrderRelationTypes";
		public const string StockOptionsOrderRelationTypes = "StockOptions_OrderRelationTypes";
		public const string StockIndexOptionsOrderRelationTypes = "StockIndexOptions_OrderRelationTypes";
		public const string ForexOptionStrategyTypes = "ForexOptionStrategyTypes";
		public const string IsinCode = "ISINCode";
		public const string HasResearchData = "HasResearchData";

		public const string OptionRootsIdsExtra = "OptionRootsIdsExtra";

		/// <summary>
		/// Among the seven futures-strategy and leg keys, UnderlyingLegTypes maps to
		/// "UnderlyingLegInstrumentTypes" rather than to a string matching the member name.
		/// </summary>
		public const string FuturesStrategyUics = "FuturesStrategyUics";
		public const string StrategyDefinitionId = "StrategyDefinitionId";
		public const string UnderlyingLegUics = "UnderlyingLegUics";
		public const string UnderlyingLegTypes = "UnderlyingLegInstrumentTypes";
		public const string UnderlyingLegNumbers = "UnderlyingLegNumbers";
		public const string UnderlyingLegQuantities = "UnderlyingLegQuantities";
		public const string UnderlyingLegBuySells = "UnderlyingLegBuySells";

		/// <summary>
		/// The expense and fee fields come in pairs, each a percent column followed by a DateTime
		/// column.
		/// </summary>
		public const string YearlyExpensePercent = "YearlyExpensePercent";
		public const string YearlyExpenseDateTime = "YearlyExpenseDateTime";
		public const string DalnezaBankFeePercent = "DalnezaBankFeePercent";
		public const string DalnezaBankFeeDateTime = "DalnezaBankFeeDateTime";
		/// <summary>
		/// The same "PriceCurrencyDisplayName" string is defined separately in
		/// OptionRootListColumns.
		/// </summary>
		public const string PriceCurrencyDisplayName = "PriceCurrencyDisplayName";
	}
}
