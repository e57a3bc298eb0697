using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// ForexOption price update event args containing update price information.
	/// </summary>
	[Serializable]
	public class ForexOptionPriceUpdateEventArgs : PriceUpdateEventArgs
	{
		/// <summary>
		/// Initializes a new instance of <see cref="ForexOptionPriceUpdateEventArgs"/> class.
		/// </summary>
		/// <param name="dealerBid">The bid price.</param>
		/// <param name="dealerAsk">The ask price.</param>
		/// <param name="fxSpotBid">The FX Spot bid rate.</param>
		/// <param name="fxSpotAsk">The FX Spot ask rate.</param>
		/// <param name="fxSwapBid">The FX Swap bid rate.</param>
		/// <param name="fxSwapAsk">The FX Swap ask rate.</param>
		/// <param name="expiryDate">Expiry date of the option.</param>
		/// <param name="valueDate">Transaction value date.</param>
		/// <param name="spotDate">Transaction spot date.</param>
		/// <param name="cost">Trade cost if order is filled (in account Currency). Not as percentage.</param>
		/// <param name="priceInfo">The price information.</param>		
		/// <param name="tradeDataAttributes">The trade data attributes.</param>
		public ForexOptionPriceUpdateEventArgs(double dealerBid, double dealerAsk,
			double  fxSpotBid,double fxSpotAsk, double fxSwapBid, double fxSwapAsk,
			DateTime expiryDate, DateTime valueDate, DateTime spotDate, double cost, PriceInfo priceInfo, TradeDataAttributes tradeDataAttributes ) : base(priceInfo)
		{
			// Values are fixed once set. Assignment order does not matter, but the signature lists
			// spot rates before swap rates while the lines below set swap first, so match
			// arguments by name, not by the order of these lines.
			DealerBid = dealerBid;
			DealerAsk = dealerAsk;
			FxSwapBid = fxSwapBid;
			FxSwapAsk = fxSwapAsk;
			FxSpotBid = fxSpotBid;
			FxSpotAsk = fxSpotAsk;
			// expiryDate, valueDate and spotDate are three adjacent DateTime arguments in that
			// order. A swap compiles and is stored unchecked.
			ExpiryDate = expiryDate;
			ValueDate = valueDate;
			SpotDate = spotDate;
			Cost = cost;
			// tradeDataAttributes follows priceInfo and is the final argument.
			TradeDataAttributes = tradeDataAttributes;
		}

		/// <summary>
		/// The bid price.
		/// </summary>
		public double DealerBid { get; private set; }

		/// <summary>
		/// The ask price.
		/// </summary>
		public double DealerAsk { get; private set; }

		/// <summary>
		/// The FX Spot bid rate.
		/// </summary>
		public double FxSpotBid { get; private set; } 

		/// <summary>
		/// The FX Spot ask rate.
		/// </summary>
		public double FxSpotAsk { get; private set; } 

		/// <summary>
		/// The FX Swap bid rate.
		/// </summary>
		public double FxSwapBid { get; private set; } 

		/// <summary>
		/// The FX Swap ask rate.
		/// </summary>
		public double FxSwapAsk { get; private set; } 

		/// <summary>
		/// Expiry date of the option.
		/// </summary>
		public DateTime ExpiryDate { get; private set; } 

		/// <summary>
		/// Transaction value date.
		/// </summary>
		public DateTime ValueDate { get; private set; }

		/// <summary>
		/// Transaction spot date.
		/// </summary>
		public DateTime SpotDate { get; private set; }

		/// <summary>
		/// Single currency trade cost if order is Filled (in deal currency). Not as percentage.
		/// </summary>
		public double Cost { get; private set; }

		/// <summary>
		/// The trade data attributes.
		/// </summary>
		public TradeDataAttributes TradeDataAttributes { get; private set; }
	}
}
