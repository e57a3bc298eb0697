using System;

namespace Dalneza.Mits2.Communication.Clients.PriceFeed
{
	/// <summary>
	/// Contains event arguments for a trade executed event concerning Stop Order fill.
	/// </summary>
	[Serializable]
	public class PriceFeedTradeExecutedEventArgs : TradeExecutedEventArgs
	{
		///<summary>
		///Id of the price feed subscription on server side.
		///</summary>
		public int ServerSubscriptionId { get; private set; }

		///<summary>
		///Id of the client side subscription.
		///</summary>
		public int SubscriptionId { get; private set; }

		///<summary>
		///Constructor of the PriceFeedTradeExecutedEventArgs class.
		///</summary>
		///<param name="serverSubscriptionId">The ID of the price feed subscribtion this value relates to on the server.</param>
		///<param name="subscriptionId">The client subscription ID</param>
		///<param name="instrument">The instrument.</param>
		///<param name="account">The account for which the order will be created.</param>
		///<param name="orderId">The order ID (if different from -1) linked to this Stop Order.</param>
		///<param name="buySell">A value indicating whether the order is a buy or sell order.</param>
		///<param name="amount">The amount of the instrument traded (in the case of a FX Spot or FX Forward transaction   in terms of 1st currency on which transaction is made).</param>
		///<param name="price">The order price.</param>
		///<param name="valueDate">New position value date.</param>
		public PriceFeedTradeExecutedEventArgs(int serverSubscriptionId, int subscriptionId, Instrument instrument, string account, int orderId, BuySellType buySell, double amount, double price, DateTime valueDate)
			: base(account, orderId, instrument, buySell, amount, price, valueDate, null)
		{
			// The base receives account, orderId and instrument in that order, which differs from
			// this signature. Its last argument is always null here. An orderId of -1 means no
			// order is linked to this Stop Order fill.
			ServerSubscriptionId = serverSubscriptionId;
			SubscriptionId = subscriptionId;
		}
	}
}
