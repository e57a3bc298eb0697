using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// CFD base event args containing the price update information.
	/// </summary>
	public class CfdPriceUpdateBaseEventArgs : PriceUpdateEventArgs
	{
		/// <summary>
		/// The highest bid price.
		/// </summary>
		public double DealerBid { get; }

		/// <summary>
		/// The lowest ask price.
		/// </summary>
		public double DealerAsk { get; }

		/// <summary>
		/// The market bid price.
		/// </summary>
		public double MarketBid { get; }

		/// <summary>
		/// The market ask price.
		/// </summary>
		public double MarketAsk { get; }

		/// <summary>
		/// Margin currency.
		/// </summary>
		public string Currency { get; }

		/// <summary>
		/// Trade value date.
		/// </summary>
		public DateTime ValueDate { get; }

		/// <summary>
		/// Factor of Price to contract value.
		/// </summary>
		public double PriceToContractFactor { get; }

		/// <summary>
		/// The trade data attributes.
		/// </summary>
		public TradeDataAttributes TradeDataAttributes { get; }

		/// <summary>
		/// Initial margin in percent. Expressed in terms of future value.
		/// </summary>
		public double InitialMargin { get; }

		/// <summary>
		/// Maintenance margin in percent. Expressed in terms of future value.
		/// </summary>
		public double MaintenanceMargin { get; }

		/// <summary>
		/// Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Price Feed Subscribers MUST use the percent scale.
		/// </summary>
		public PriceFactors MaxInMarket { get; }

		/// <summary>
		/// Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Trader clients MUST use the pips scale.
		/// </summary>
		public PriceFactors MaxFromMarket { get; }

		/// <summary>
		/// CFD base event args constructor.
		/// </summary>
		/// <param name="dealerBid">The highest bid price. If not applicable this element MUST NOT be returned.</param>
		/// <param name="dealerAsk">The lowest ask price. If not applicable this element MUST NOT be returned.</param>
		/// <param name="marketBid">The market bid price. If not applicable this element MUST NOT be returned.</param>
		/// <param name="marketAsk">The market ask price. If not applicable this element MUST NOT be returned.</param>
		/// <param name="currency">Margin currency.</param>
		/// <param name="valueDate">Trade value date.</param>
		/// <param name="priceToContractFactor">Factor of Price to contract value.</param>
		/// <param name="tradeDataAttributes">The trade data attributes.</param>
		/// <param name="initialMargin">Initial margin in percent. Expressed in terms of future value.</param>
		/// <param name="maintenanceMargin">Maintenance margin in percent. Expressed in terms of future value.</param>
		/// <param name="maxInMarket">Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Price Feed Subscribers MUST use the percent scale.</param>
		/// <param name="maxFromMarket">Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Trader clients MUST use the pips scale.</param>
		/// <param name="priceInfo">The price information.</param>
		protected CfdPriceUpdateBaseEventArgs(double dealerBid, double dealerAsk, double marketBid, double marketAsk, string currency, DateTime valueDate, double priceToContractFactor,
			TradeDataAttributes tradeDataAttributes, double initialMargin, double maintenanceMargin, PriceFactors maxInMarket, PriceFactors maxFromMarket, PriceInfo priceInfo)
			: base(priceInfo)
		{
			// The constructor is protected, so only subclasses build this type. Get-only
			// properties are fixed here and never change afterwards. The four prices arrive in the
			// order dealerBid, dealerAsk, marketBid, marketAsk, and a swap among these doubles
			// compiles silently.
			DealerBid = dealerBid;
			DealerAsk = dealerAsk;
			MarketBid = marketBid;
			MarketAsk = marketAsk;
			Currency = currency;
			ValueDate = valueDate;
			PriceToContractFactor = priceToContractFactor;
			TradeDataAttributes = tradeDataAttributes;
			// Margins are percentages of future value, not fractions. For example, InitialMargin 5
			// on a future value of 20,000 gives 1,000. Note that tradeDataAttributes sits between
			// priceToContractFactor and the margins in the signature.
			InitialMargin = initialMargin;
			MaintenanceMargin = maintenanceMargin;
			// MaxInMarket and MaxFromMarket share the PriceFactors type. The percent scale goes to
			// MaxInMarket and the pips scale to MaxFromMarket, so keep the two arguments in that
			// order.
			MaxInMarket = maxInMarket;
			MaxFromMarket = maxFromMarket;
		}
	}
}
