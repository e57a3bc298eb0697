using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalneza.Mits2.Communication.Clients.PriceFeed
{
	/// <summary>
	/// Contains event arguments for a price feed update message.
	/// </summary>
	[Serializable]
	public class PriceFeedUpdateEventArgs : PriceFeedEventArgs
	{
		///<summary>
		///The updated fields with their values.
		///</summary>
		public ReadOnlyCollection<PriceFeedData> UpdatedFields { get; private set; }

		///<summary>
		///Constructor of the PriceFeedUpdateEventArgs class.
		///</summary>
		///<param name="serverSubscriptionId">The id of the subscription in order server. It can be used as key to match responses with requests.</param>
		///<param name="subscriptionId">The client subscription id.</param>
		///<param name="instrument">The instrument for which the PriceFeed is requested.</param>
		///<param name="account">The account for which the quote will be calculated (eg. it affects PnL values).</param>
		/// <param name="contractParameters">Contract parameters.</param>
		///<param name="amount">The amount of the instrument traded. Amount is the amount in terms of the Trading Unit specified in the Contract Details. Quantity is the number of Trading Units requested</param>
		///<param name="data">The updated fields with their values.</param>
		public PriceFeedUpdateEventArgs(int serverSubscriptionId, int subscriptionId, Instrument instrument, string account, ContractParameters contractParameters, double amount, IList<PriceFeedData> data)
			: base(serverSubscriptionId, subscriptionId, instrument, account, contractParameters, amount)
		{
			// The list is wrapped, not copied, so later changes to data show through
			// UpdatedFields. A null list throws ArgumentNullException.
			UpdatedFields = new ReadOnlyCollection<PriceFeedData>(data);
		}

		/// <summary>
		/// Obtains the price feed data for the given field.
		/// If the field occurs more than once, only the first match is returned.
		/// </summary>
		/// <param name="field">The Field name to be matched.</param>
		/// <param name="priceFeedData">The output parameter for data.</param>
		/// <returns>True if data was found.</returns>
		public bool GetFieldData(PriceFeedField field, out PriceFeedData priceFeedData)
		{
			// This is a linear scan run on every call, so each lookup costs one pass over the
			// list.
			for (int i = 0; i < UpdatedFields.Count; i++)
			{
				if (UpdatedFields[i].Field == field)
				{
					priceFeedData = UpdatedFields[i];
					return true;
				}
			}

			// On a miss, the out value is a placeholder built for the requested field, with Value
			// NaN and IsValid false, so ValueAsDateTime returns DateTime.MinValue. An empty
			// UpdatedFields always ends here.
			priceFeedData = new PriceFeedData(field);
			return false;
		}
	}
}
