using System;
using System.Diagnostics;

namespace Dalneza.Mits2.Communication.Clients.PriceFeed
{
	/// <summary>
	/// Specifies price feed subscription parameters.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("ID={SubscriptionId}")]
	public class PriceFeedSubscriptionParameters
	{
		/// <summary>
		/// Gets or sets the ID of the subscription.
		/// </summary>
		public int SubscriptionId { get; set; }

		/// <summary>
		/// Gets or sets the instrument.
		/// </summary>
		public Instrument Instrument { get; set; }

		/// <summary>
		/// Gets or sets the contract parameters.
		/// </summary>
		public ContractParameters ContractParameters { get; set; }

		/// <summary>
		/// Gets or sets the account ID.
		/// </summary>
		public string AccountId { get; set; }

		/// <summary>
		/// Gets or sets the amount value.
		/// </summary>
		public double Amount { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="PriceFeedSubscriptionParameters"/> class.
		/// </summary>
		/// <param name="instrument">The instrument.</param>
		/// <param name="accountId">The account ID.</param>
		public PriceFeedSubscriptionParameters(Instrument instrument, string accountId)
			: this(-1, instrument, accountId, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PriceFeedSubscriptionParameters"/> class.
		/// </summary>
		/// <param name="subscriptionId">The subscription ID.</param>
		/// <param name="instrument">The instrument.</param>
		/// <param name="accountId">The account id.</param>
		/// <param name="amount">The amount value.</param>
		public PriceFeedSubscriptionParameters(int subscriptionId, Instrument instrument, string accountId, double amount)
			: this(subscriptionId, instrument, accountId, amount, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PriceFeedSubscriptionParameters"/> class.
		/// </summary>
		/// <param name="subscriptionId">The subscription ID.</param>
		/// <param name="instrument">The instrument.</param>
		/// <param name="accountId">The account ID.</param>
		/// <param name="amount">The amount value.</param>
		/// <param name="contractParamenters">The contract parameters.</param>
		public PriceFeedSubscriptionParameters(int subscriptionId, Instrument instrument, string accountId, double amount, ContractParameters contractParamenters)
		{
			// Every constructor ends here. An instance built with two arguments has SubscriptionId
			// -1, Amount 0 and ContractParameters null until the public setters change them. No
			// argument is checked; a null instrument or account is stored as given.
			SubscriptionId = subscriptionId;
			Instrument = instrument;
			AccountId = accountId;
			Amount = amount;
			ContractParameters = contractParamenters;
		}
	}
}
