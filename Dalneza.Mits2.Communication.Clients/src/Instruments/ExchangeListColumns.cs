/*
 * Holds the column names of an exchange list as string constants in a static class that has no
 * access modifier and so is internal to its assembly. After the general fields, the constants form
 * three families keyed by product: order types, duration types and order relation types. Their
 * values follow a Product_Suffix pattern such as "Stocks_OrderTypes". Many values also appear,
 * spelled the same, in InstrumentListColumns, but each class declares its own copy, so editing a
 * string here leaves the matching one there unchanged.
 */
namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	static class ExchangeListColumns
	{
		public const string ExchangeId = "ExchangeID";
		public const string Symbol = "Symbol";
		public const string ShortDescription = "ShortDescription";
		public const string Description = "Description";
		/// <summary>
		/// Here, and for ShortMarketName, ExchangeName and ShortExchangeName, the member name and
		/// the string differ ("Market", not "MarketName"). Only the value is the column text, so
		/// renaming the member leaves the column unchanged.
		/// </summary>
		public const string MarketName = "Market";
		public const string ShortMarketName = "ShortMarket";
		public const string ExchangeName = "Exchange";
		public const string ShortExchangeName = "ShortExchange";
		public const string SourceAttributionDescription = "SourceAttributionDescription";
		public const string Country = "Country";
		public const string Delay = "Delay";
		public const string TimeZoneId = "TimeZoneId";

		/// <summary>
		/// CurrencyCode opens the block of per-product keys but has no product prefix of its own.
		/// </summary>
		public const string CurrencyCode = "CurrencyCode";
		public const string ForexSpotOrderTypes = "ForexSpot_OrderTypes";
		/// <summary>
		/// The values for the spot DMA and RTC keys drop the word Spot, giving "ForexDma_" and
		/// "ForexRtc_", while the forward variants keep "ForexForward". The duration block below
		/// follows the same pattern.
		/// </summary>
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
		/// <summary>
		/// CfdOnFutures members use the "CFDCommodities" prefix in all three families.
		/// </summary>
		public const string CfdOnFuturesOrderTypes = "CFDCommodities_OrderTypes";
		public const string FuturesOptionsOrderTypes = "FuturesOptions_OrderTypes";
		public const string StockOptionsOrderTypes = "StockOptions_OrderTypes";
		public const string StockIndexOptionsOrderTypes = "StockIndexOptions_OrderTypes";

		/// <summary>
		/// The sixteen duration keys use the same product prefixes, in the same order, as the
		/// sixteen order-type keys above, with "_DurationTypes" in place of "_OrderTypes".
		/// </summary>
		public const string ForexSpotDurationTypes = "ForexSpot_DurationTypes";
		public const string ForexSpotDmaDurationTypes = "ForexDma_DurationTypes";
		public const string ForexSpotRtcDurationTypes = "ForexRtc_DurationTypes";
		public const string ForexForwardDurationTypes = "ForexForward_DurationTypes";
		public const string ForexForwardDmaDurationTypes = "ForexForwardDma_DurationTypes";
		public const string ForexForwardRtcDurationTypes = "ForexForwardRtc_DurationTypes";
		public const string StockDurationTypes = "Stocks_DurationTypes";
		public const string CfdDurationTypes = "CFD_DurationTypes";
		public const string FuturesDurationTypes = "Futures_DurationTypes";
		public const string FuturesStrategiesDurationTypes = "FuturesStrategies_DurationTypes";
		public const string MutualFundsDurationTypes = "MutualFunds_DurationTypes";
		public const string BondsDurationTypes = "Bonds_DurationTypes";
		public const string CfdOnFuturesDurationTypes = "CFDCommodities_DurationTypes";
		public const string FuturesOptionsDurationTypes = "FuturesOptions_DurationTypes";
		public const string StockOptionsDurationTypes = "StockOptions_DurationTypes";
		public const string StockIndexOptionsDurationTypes = "StockIndexOptions_DurationTypes";

		/// <summary>
		/// Only eleven products have an order-relation key: the forex forward, DMA and RTC variants
		/// have none, so ForexSpot is the only forex entry.
		/// </summary>
		public const string ForexSpotOrderRelationTypes = "ForexSpot_OrderRelationTypes";
		public const string StockOrderRelationTypes = "Stocks_OrderRelationTypes";
		public const string CfdOrderRelationTypes = "CFD_OrderRelationTypes";
		public const string FuturesOrderRelationTypes = "Futures_OrderRelationTypes";
		public const string FuturesStrategiesOrderRelationTypes = "FuturesStrategies_OrderRelationTypes";
		public const string MutualFundsOrderRelationTypes = "MutualFunds_OrderRelationTypes";
		public const string BondsOrderRelationTypes = "Bonds_OrderRelationTypes";
		public const string CfdOnFuturesOrderRelationTypes = "CFDCommodities_OrderRelationTypes";
		public const string FuturesOptionsOrderRelationTypes = "FuturesOptions_OrderRelationTypes";
		public const string StockOptionsOrderRelationTypes = "StockOptions_OrderRelationTypes";
		public const string StockIndexOptionsOrderRelationTypes = "StockIndexOptions_OrderRelationTypes";
	}
}
