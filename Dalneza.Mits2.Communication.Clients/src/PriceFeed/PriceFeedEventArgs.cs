using System;
using System.Diagnostics;

namespace Dalneza.Mits2.Communication.Clients.PriceFeed
{
	/// <summary>
	/// Event arguments base class.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("ID={SubscriptionId}")]
	public abstract class PriceFeedEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the server subscription id.
		/// </summary>
		public int ServerSubscriptionId { get; private set; }
		
		/// <summary>
		/// Gets the subscription id.
		/// </summary>
		public int SubscriptionId { get; private set; }
		
		/// <summary>
		/// Gets the instrument.
		/// </summary>
		public Instrument Instrument { get; private set; }
		
		/// <summary>
		/// Gets the account id.
		/// </summary>
		public string AccountId { get; private set; }

		/// <summary>
		/// Gets or sets the contract parameters.
		/// </summary>
		public ContractParameters ContractParameters { get; set; }
		
		/// <summary>
		/// Gets the amount numeric value.
		/// </summary>
		public double Amount { get; private set; }

		///<summary>
		/// Constructor of the PriceFeedEventArgs class.
		///</summary>
		///<param name="serverSubscriptionId">The id of the subscription in order server. It can be used as key to match responses with requests.</param>
		///<param name="subscriptionId">The client subscription id.</param>
		///<param name="instrument">The instrument for which the PriceFeed is requested.</param>
		///<param name="accountId">The account ID.</param>
		///<param name="contractParameters">The contract parameter.</param>
		///<param name="amount">The amount of the instrument traded. Amount is the amount in terms of the Trading Unit specified in the Contract Details. Quantity is the number of Trading Units requested</param>
		protected PriceFeedEventArgs(int serverSubscriptionId, int subscriptionId, Instrument instrument, string accountId, ContractParameters contractParameters, double amount)
		{
			// ServerSubscriptionId is the server key for matching responses, and SubscriptionId is
			// the client's own ID. Both are ints, so swapping the first two arguments compiles and
			// goes unnoticed.
			ServerSubscriptionId = serverSubscriptionId;
			SubscriptionId = subscriptionId;
			Instrument = instrument;
			AccountId = accountId;
			// ContractParameters is the only member here with a public setter, so it alone can
			// change after construction.
			ContractParameters = contractParameters;
			Amount = amount;
		}
	}
}
