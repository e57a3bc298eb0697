using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// CFD market depth price update event args containing market depth update price information.
	/// </summary>
	[Serializable]
	public class CfdMarketDepthPriceUpdateEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CfdMarketDepthPriceUpdateEventArgs" /> class.
		/// </summary>
		/// <param name="marketDepthInfo">The market depth information.</param>
		/// <param name="displayExchangeId">The ID of the display exchange.</param>
		public CfdMarketDepthPriceUpdateEventArgs(MarketDepthInfo marketDepthInfo, int displayExchangeId)
		{
			// BidInfo and AskInfo read through MarketDepthInfo on every access and hold no copy of
			// either side. A null marketDepthInfo makes both throw NullReferenceException.
			MarketDepthInfo = marketDepthInfo;
			DisplayExchangeId = displayExchangeId;
		}

		/// <summary>
		/// Combined market depth information.
		/// </summary>
		public MarketDepthInfo MarketDepthInfo { get; }

		/// <summary>
		/// Bid order book information.
		/// </summary>
		public MarketInfo BidInfo => this.MarketDepthInfo.BidInfo;

		/// <summary>
		/// Ask order book information.
		/// </summary>
		public MarketInfo AskInfo => this.MarketDepthInfo.AskInfo;

		/// <summary>
		/// The ID of the display exchange.
		/// </summary>
		public int DisplayExchangeId { get; }
	}
}
