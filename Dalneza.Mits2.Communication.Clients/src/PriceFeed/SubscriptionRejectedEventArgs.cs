using System;

namespace Dalneza.Mits2.Communication.Clients.PriceFeed
{
	/// <summary>
	/// Price feed event arguments for a price feed subscription rejection event.
	/// </summary>
	[Serializable]
	public class SubscriptionRejectedEventArgs : PriceFeedEventArgs
	{
		///<summary>
		///Rejection reason.
		///</summary>
		public RejectReason Reason { get; private set; }

		///<summary>
		///Constructor of the SubscriptionRejectedEventArgs class.
		///</summary>
		///<param name="serverSubscriptionId">The id of the subscription in order server. It can be used as key to match responses with requests.</param>
		///<param name="subscriptionId">The client subscription id.</param>
		///<param name="instrument">The instrument for which the PriceFeed is requested.</param>
		///<param name="accountId">The account for which the quote will be calculated (eg. it affects PnL values).</param>
		/// <param name="contractParameters">Contract parameters.</param>
		///<param name="amount">The amount of the instrument traded. Amount is the amount in terms of the Trading Unit specified in the Contract Details. Quantity is the number of Trading Units requested</param>
		///<param name="reason">Rejection reason.</param>
		public SubscriptionRejectedEventArgs(int serverSubscriptionId, int subscriptionId, Instrument instrument, string accountId, ContractParameters contractParameters, double amount, RejectReason reason)
			: base(serverSubscriptionId, subscriptionId, instrument, accountId, contractParameters, amount)
		{
			// The base keeps the identity of the rejected subscription, so a handler can match it
			// to its request by SubscriptionId or ServerSubscriptionId. Only the reason is added
			// here.
			Reason = reason;
		}
	}
}
