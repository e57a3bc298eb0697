using System;

namespace Dalneza.Mits2.Communication.Clients.PriceFeed
{
	/// <summary>
	/// ExecuteTradeRequest rejected event args that also contain price feed subscription information (incl. client Subscription ID).
	/// </summary>
	[Serializable]
	public class PriceFeedRequestExecuteTradeRejectedEventArgs : RequestExecuteTradeRejectedEventArgs
	{
		///<summary>
		///Id of the price feed subscription on server side.
		///</summary>
		public int ServerSubscriptionId { get; private set; }

		///<summary>
		///Unique client subscription id.
		///</summary>
		public int SubscriptionId { get; private set; }

		///<summary>
		///Constructor of the PriceFeedRequestExecuteTradeRejectedEventArgs class.
		///</summary>
		///<param name="serverSubscriptionId">The ID of the price feed subscription this order relates to on the server.</param>
		///<param name="subscriptionId">The client subscription ID</param>
		///<param name="instrument">The instrument.</param>
		///<param name="account">The account for which the order will be created.</param>
		///<param name="buySell">A value indicating whether the order is a buy or sell order.</param>
		///<param name="amount">The amount of the instrument traded (in the case of a FX Spot or FX Forward transaction   in terms of 1st currency on which transaction is made).</param>
		///<param name="price">The placed order price.</param>
		///<param name="reason">The reason the order was rejected.</param>
		public PriceFeedRequestExecuteTradeRejectedEventArgs(int serverSubscriptionId, int subscriptionId, Instrument instrument, string account, BuySellType buySell, double amount, double price, RejectReason reason)
			: base(account, instrument, buySell, amount, price, reason)
		{
			// The base takes account before instrument, the reverse of this signature. Amount and
			// price are both doubles, so a swap compiles unnoticed. The two subscription IDs tie
			// the rejection back to its price feed subscription.
			ServerSubscriptionId = serverSubscriptionId;
			SubscriptionId = subscriptionId;
		}
	}
}
