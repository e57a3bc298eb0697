using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// CFD order price update event args containing update price information.
	/// </summary>
	[Serializable]
	public class CfdOrderPriceUpdateEventArgs : CfdPriceUpdateBaseEventArgs
	{
		/// <summary>
		/// The upfront cost in account currency that is applicable for non margin accounts.
		/// </summary>
		public double UpfrontCost { get; }

		/// <summary>
		/// Trade cost if order is Filled (in account base currency). In the case of instruments requiring Open & Close Cost Calculation, this element will reflect the Close Cost. Not as a percentage.
		/// </summary>
		public double CostIfFilled { get; }

		/// <summary>
		/// Estimated CFD price (only applicable if Get_Price_Are_To_Be_Fixed service command is executed). If applicable this element MUST be returned. If not applicable this element MUST return 0 (FP).
		/// </summary>
		public double EstimatedCfdPrice { get; }

		/// <summary>
		/// Pip size to which the pricing engine apply rounding. This value will be 0.01 (since MITS 2.205), unless some exceptions shall be introduced in the configuration.
		/// </summary>
		public double RoundingPipSize { get; }

		/// <summary>
		/// Indicates that the market depth is supported by the instrument's price feed.
		/// Check if this field is true before registering for market depth updates.
		/// </summary>
		public bool MarketDepthSupported { get; }

		/// <summary>
		/// CFD order price update event args constructor.
		/// </summary>
		/// <param name="dealerBid">The highest bid price. If not applicable this element MUST NOT be returned.</param>
		/// <param name="dealerAsk">The lowest ask price. If not applicable this element MUST NOT be returned.</param>
		/// <param name="marketBid">The market bid price. If not applicable this element MUST NOT be returned.</param>
		/// <param name="marketAsk">The market ask price. If not applicable this element MUST NOT be returned.</param>
		/// <param name="upfrontCost">The upfront cost in account currency that is applicable for non margin accounts.</param>
		/// <param name="costIfFilled">Trade cost if order is Filled (in account base currency). In the case of instruments requiring Open & Close Cost Calculation, this element will reflect the Close Cost. Not as a percentage.</param>
		/// <param name="estimatedCfdPrice">Estimated CFD price (only applicable if Get_Price_Are_To_Be_Fixed service command is executed). If applicable this element MUST be returned. If not applicable this element MUST return 0 (FP).</param>
		/// <param name="currency">Margin currency.</param>
		/// <param name="valueDate">Trade value date.</param>
		/// <param name="priceToContractFactor">Factor of Price to contract value.</param>
		/// <param name="roundingPipSize">Pip size to which the pricing engine apply rounding. This value will be 0.01 (since MITS 2.205), unless some exceptions shall be introduced in the configuration.</param>
		/// <param name="tradeDataAttributes">The trade data attributes.</param>
		/// <param name="initialMargin">Initial margin in percent. Expressed in terms of future value.</param>
		/// <param name="maintenanceMargin">Maintenance margin in percent. Expressed in terms of future value.</param>
		/// <param name="maxInMarket">Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Price Feed Subscribers MUST use the percent scale.</param>
		/// <param name="maxFromMarket">Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Trader clients MUST use the pips scale.</param>
		/// <param name="priceInfo">The price information.</param>
		/// <param name="marketDepthSupported">Indicates if Market Depth Feed is available for that instrument.</param>
		public CfdOrderPriceUpdateEventArgs(double dealerBid, double dealerAsk, double marketBid, double marketAsk, double upfrontCost, double costIfFilled,
			double estimatedCfdPrice, string currency, DateTime valueDate, double priceToContractFactor, double roundingPipSize, TradeDataAttributes tradeDataAttributes, double initialMargin, double maintenanceMargin, PriceFactors maxInMarket,
			PriceFactors maxFromMarket, PriceInfo priceInfo, bool marketDepthSupported) : base(dealerBid, dealerAsk, marketBid, marketAsk, currency, valueDate, priceToContractFactor,
				tradeDataAttributes, initialMargin, maintenanceMargin, maxInMarket, maxFromMarket, priceInfo)
		{
			// upfrontCost, costIfFilled and estimatedCfdPrice follow the market prices in the
			// signature but are kept only here, as is roundingPipSize. The signature opens
			// with seven doubles in a row (four prices, then three costs), so a swapped argument
			// compiles silently. marketDepthSupported comes after priceInfo, as the very last
			// argument. The margins passed to the base are percentages of future value:
			// InitialMargin 10 on 50,000 gives 5,000.
			UpfrontCost = upfrontCost;
			CostIfFilled = costIfFilled;
			// A value of 0 stands for not applicable, so test for it before using this as a price.
			EstimatedCfdPrice = estimatedCfdPrice;
			RoundingPipSize = roundingPipSize;
			MarketDepthSupported = marketDepthSupported;
		}
	}
}
