using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// ForexOrderForward price update event args containing update price information.
	/// </summary>
	[Serializable]
	public class ForexOrderForwardPriceUpdateEventArgs : PriceUpdateEventArgs
	{
		/// <summary>
		/// Initializes a new instance of <see cref="ForexOrderForwardPriceUpdateEventArgs"/> class.
		/// </summary>
		/// <param name="dealerBid">The summary bid price.</param>
		/// <param name="dealerAsk">The summary ask price.</param>
		/// <param name="spotBid">Corresponding spot bid rate.</param>
		/// <param name="spotAsk">Corresponding spot ask rate.</param>
		/// <param name="swapBid">Corresponding swap bid rate.</param>
		/// <param name="swapAsk">Corresponding swap ask rate.</param>
		/// <param name="valueDate">Transaction value date.</param>
		/// <param name="spotDate">Transaction Spot date</param>
		/// <param name="cost">Single currency trade cost if order is Filled (in deal currency). Not as percentage.</param>
		/// <param name="maxInMarket">Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Price Feed Subscribers MUST use the percent scale.</param>
		/// <param name="maxFromMarket">Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Trader clients MUST use the pips scale.</param>
		/// <param name="maxOrderAmount">Max order allowed for a trade in terms of 1st currency.</param>
		/// <param name="priceInfo">The price information.</param>
		/// <param name="tradeDataAttributes">The trade data attributes</param>
		public ForexOrderForwardPriceUpdateEventArgs(double dealerBid, double dealerAsk, double spotBid, double spotAsk, double swapBid, double swapAsk,
		DateTime valueDate, DateTime spotDate, double cost, PriceFactors maxInMarket, PriceFactors maxFromMarket, double maxOrderAmount, 
			PriceInfo priceInfo, TradeDataAttributes tradeDataAttributes)
			: base(priceInfo)
		{
			// Private setters fix every value at construction. The summary rates come first, then
			// spot and swap as four doubles in the order spot bid, spot ask, swap bid, swap ask; a
			// misplaced argument compiles unnoticed.
			DealerBid = dealerBid;
			DealerAsk = dealerAsk;
			SpotBid = spotBid;
			SpotAsk = spotAsk;
			SwapBid = swapBid;
			SwapAsk = swapAsk;
			// valueDate comes before spotDate. Both are DateTime, so a swap is not caught.
			ValueDate = valueDate;
			SpotDate = spotDate;
			// Cost is in deal currency, while MaxOrderAmount, further on, is in first-currency
			// terms, so the two are not comparable without conversion.
			Cost = cost;
			// Both ranges are PriceFactors. MaxInMarket takes the percent scale for price feed
			// subscribers and MaxFromMarket the pips scale for trader clients. Nothing tells them
			// apart if the arguments are swapped.
			MaxInMarket = maxInMarket;
			MaxFromMarket = maxFromMarket;
			// maxOrderAmount follows the two ranges, and priceInfo and tradeDataAttributes close
			// the signature.
			MaxOrderAmount = maxOrderAmount;
			TradeDataAttributes = tradeDataAttributes;
		}

		/// <summary>
		/// The summary bid price.
		/// </summary>
		public double DealerBid { get; private set; }

		/// <summary>
		/// The summary ask price.
		/// </summary>
		public double DealerAsk { get; private set; }

		/// <summary>
		/// Corresponding spot bid rate.
		/// </summary>
		public double SpotBid { get; private set; }

		/// <summary>
		/// Corresponding spot ask rate.
		/// </summary>
		public double SpotAsk { get; private set; }

		/// <summary>
		/// Corresponding swap bid rate.
		/// </summary>
		public double SwapBid { get; private set; }

		/// <summary>
		/// Corresponding swap ask rate.
		/// </summary>
		public double SwapAsk { get; private set; }

		/// <summary>
		/// Transaction value date.
		/// </summary>
		public DateTime ValueDate { get; private set; }

		/// <summary>
		/// Transaction Spot date.
		/// </summary>
		public DateTime SpotDate { get; private set; }

		/// <summary>
		/// Single currency trade cost if order is Filled (in deal currency). Not as percentage.
		/// </summary>
		public double Cost { get; private set; }

		/// <summary>
		/// Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Price Feed Subscribers MUST use the percent scale.
		/// </summary>
		public PriceFactors MaxInMarket { get; private set; }

		/// <summary>
		/// Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Trader clients MUST use the pips scale.
		/// </summary>
		public PriceFactors MaxFromMarket { get; private set; }

		/// <summary>
		/// Max order allowed for a trade in terms of 1st currency.
		/// </summary>
		public double MaxOrderAmount { get; private set; }

		/// <summary>
		/// The trade data attributes.
		/// </summary>
		public TradeDataAttributes TradeDataAttributes { get; private set; }
	}
}
