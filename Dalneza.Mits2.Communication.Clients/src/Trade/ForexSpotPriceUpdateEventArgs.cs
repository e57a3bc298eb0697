using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// ForexSpot price update event args containing update price information.
	/// </summary>
	[Serializable]
	public class ForexSpotPriceUpdateEventArgs : PriceUpdateEventArgs
	{
		/// <summary>
		/// Initializes a new instance of <see cref="ForexSpotPriceUpdateEventArgs"/> class.
		/// </summary>
		/// <param name="dealerBid">The bid price.</param>
		/// <param name="dealerAsk">The ask price.</param>
		/// <param name="valueDate">Transaction value date.</param>
		/// <param name="cost">Single currency trade cost if order is Filled (in deal currency). Not as percentage.</param>
		/// <param name="maxGuaranteedStopOrderSize">For GSLO orders only. Maximum order size for which stop loss order may be guaranteed. Available only for some instruments.</param>
		/// <param name="maxOrderAmount">Max order allowed for a trade in terms of 1st currency.</param>
		/// <param name="priceInfo">The price information.</param>
		/// <param name="tradeDataAttributes">The trade data attributes.</param>
		/// <param name="marketDepthSupported">Indicates if the market depth subscription support is available on instrument datafeed.</param>
		public ForexSpotPriceUpdateEventArgs(double dealerBid, double dealerAsk, DateTime valueDate, double cost,
											double maxGuaranteedStopOrderSize, double maxOrderAmount, PriceInfo priceInfo, TradeDataAttributes tradeDataAttributes, 
			bool marketDepthSupported)
			: base(priceInfo)
		{
			// Private setters fix every value once the constructor returns. The signature order is
			// dealerBid, dealerAsk, valueDate, cost, then the two size limits.
			DealerBid = dealerBid;
			DealerAsk = dealerAsk;
			ValueDate = valueDate;
			// Cost is in deal currency, unlike the account-currency costs of the CFD events, so
			// convert it before combining the two.
			Cost = cost;
			// maxGuaranteedStopOrderSize and maxOrderAmount are adjacent doubles. The first limits
			// GSLO orders only, the second any trade in first-currency terms, so a swap silently
			// changes which limit applies.
			MaxGuaranteedStopOrderSize = maxGuaranteedStopOrderSize;
			MaxOrderAmount = maxOrderAmount;
			TradeDataAttributes = tradeDataAttributes;
			// marketDepthSupported is the last argument, after priceInfo and tradeDataAttributes.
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
