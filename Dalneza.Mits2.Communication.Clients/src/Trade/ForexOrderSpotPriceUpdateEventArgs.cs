using System;


namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// ForexOrderSpot price update event args containing update price information.
	/// </summary>
	[Serializable]
	public class ForexOrderSpotPriceUpdateEventArgs : PriceUpdateEventArgs
	{
		/// <summary>
		/// Initializes a new instance of <see cref="ForexOrderSpotPriceUpdateEventArgs"/> class.
		/// </summary>
		/// <param name="dealerBid">The bid price.</param>
		/// <param name="dealerAsk">The ask price.</param>
		/// <param name="valueDate">Transaction value date.</param>
		/// <param name="cost">Single currency trade cost if order is Filled (in deal currency). Not as percentage.</param>
		/// <param name="maxGuaranteedStopOrderSize">For GSLO orders only. Maximum order size for which stop loss order may be guaranteed. Available only for some instruments.</param>
		/// <param name="maxInMarket">Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Price Feed Subscribers MUST use the percent scale.</param>
		/// <param name="maxFromMarket">Indicates "in market" range of the automated order (within which similar requests for quote do not result in repricing). Trader clients MUST use the pips scale.</param>
		/// <param name="maxOrderAmount">Max order allowed for a trade in terms of 1st currency.</param>
		/// <param name="priceInfo">The price information.</param>
		/// <param name="tradeDataAttributes">The trade data attributes.</param>
		/// <param name="marketDepthSupported">Indicates if the market depth subscription support is available on instrument datafeed.</param>
		public ForexOrderSpotPriceUpdateEventArgs(double dealerBid, double dealerAsk, DateTime valueDate, double cost, double maxGuaranteedStopOrderSize, PriceFactors maxInMarket, PriceFactors maxFromMarket,
			double maxOrderAmount, PriceInfo priceInfo, TradeDataAttributes tradeDataAttributes, bool marketDepthSupported)
			: base(priceInfo)
		{
			// Private setters fix every value at construction. The signature runs dealerBid,
			// dealerAsk, valueDate, cost, the stop size, the two ranges, then maxOrderAmount,
			// priceInfo, tradeDataAttributes and marketDepthSupported.
			DealerBid = dealerBid;
			DealerAsk = dealerAsk;
			ValueDate = valueDate;
			// Cost is in deal currency, not account currency.
			Cost = cost;
			// MaxGuaranteedStopOrderSize limits GSLO orders only, while MaxOrderAmount limits any
			// trade in first-currency terms. Both are doubles, but they sit apart in the
			// signature, separated by the two ranges.
			MaxGuaranteedStopOrderSize = maxGuaranteedStopOrderSize;
			// Both ranges are PriceFactors. MaxInMarket holds the percent scale that price feed
			// subscribers use, and MaxFromMarket the pips scale that trader clients use. A swap
			// compiles, so keep the order.
			MaxInMarket = maxInMarket;
			MaxFromMarket = maxFromMarket;
			MaxOrderAmount = maxOrderAmount;
			TradeDataAttributes = tradeDataAttributes;
			// marketDepthSupported is the last argument.
			MarketDepthSupported = marketDepthSupported;
		}

		/// <summary>
		/// Offered bid rate.
		/// </summary>
		public double DealerBid { get; private set; }

		/// <summary>
		/// Offered ask rate.
		/// </summary>
		public double DealerAsk { get; private set; }

		/// <summary>
		/// Transaction value date.
		/// </summary>
		public DateTime ValueDate { get; private set; }

		/// <summary>
		/// Single currency trade cost if order is Filled (in deal currency). Not as percentage.
		/// </summary>
		public double Cost { get; private set; }

		/// <summary>
		/// For GSLO orders only. Maximum order size for which stop loss order may be guaranteed. Available only for some instruments.
		/// </summary>
		public double MaxGuaranteedStopOrderSize { get; private set; }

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

		/// <summary>
		/// Indicates if the market depth subscription support is available on instrument datafeed.
		/// If FALSE, it means that traders who requested the market depth subscription will have to wait until a new market event on instrument datafeed before they get the subscribed data.
		/// Such situation should be clarified with the trader client customers (that may want to implement market depth support). 
		/// </summary>
		public bool MarketDepthSupported { get; private set; }
	}
}
