using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// Futures order price update event args containing update price information.
	/// </summary>
	[Serializable]
	public class ContractFuturesOrderPriceUpdateEventArgs : PriceUpdateEventArgs
	{
		/// <summary>
		/// These fields are readonly and set only in the constructor, so a built instance never
		/// changes. Under [Serializable] these field names are the serialized layout; renaming one
		/// changes it. Sizes count whole trading units.
		/// </summary>
		private readonly double _bid;
		private readonly double _ask;
		private readonly int _bidSize;
		private readonly int _askSize;

		///<summary>
		/// ContractFuturesOrderPriceUpdateEventArgs constructor.
		///</summary>
		///<param name="bid">The bid price.</param>
		///<param name="ask">The ask price.</param>
		///<param name="bidSize">The bid size.</param>
		///<param name="askSize">The ask size.</param>
		/// <param name="priceInfo">The price information.</param>
		public ContractFuturesOrderPriceUpdateEventArgs(double bid, double ask, int bidSize, int askSize, PriceInfo priceInfo)
			: base(priceInfo)
		{
			_bid = bid;
			_ask = ask;
			_bidSize = bidSize;
			_askSize = askSize;
		}

		/// <summary>
		/// The bid price that can be used to sell a futures contract.
		/// </summary>
		public double Bid { get { return _bid; } }

		/// <summary>
		/// The ask price that can be used to buy a futures contract.
		/// </summary>
		public double Ask { get { return _ask; } }

		/// <summary>
		/// The bid size in terms of trading unit.
		/// </summary>
		public int BidSize { get { return _bidSize; } }

		/// <summary>
		/// The ask size in terms of trading unit.
		/// </summary>
		public int AskSize { get { return _askSize; } }
	}
}
