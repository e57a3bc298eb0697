/*
 * Event data for feed updates. FeedUpdateEventArgs wraps the list of changed fields in a
 * ReadOnlyCollection and finds a field by a linear scan. TradeFeedUpdateEventArgs adds the
 * account, instrument, a read-only form of the contract parameters and the amount.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public class TradeFeedUpdateEventArgs : FeedUpdateEventArgs
    {
        public TradeFeedUpdateEventArgs(string accountId, Instrument instrument, ContractParameters contractParameters, double amount, IList<FeedData> updates)
            : base(updates)
        {
            AccountId = accountId;
            Instrument = instrument;
            // A null value stays null. Any other value is stored as a read-only form, so the event
            // cannot be used to edit the caller's parameters.
            ContractParameters = contractParameters == null ? null : contractParameters.AsReadOnly();
            Amount = amount;
        }

        public string AccountId { get; private set; }
        public Instrument Instrument { get; private set; }
        public ContractParameters ContractParameters { get; private set; }
        public double Amount { get; private set; }
    }

    [Serializable]
    public abstract class FeedUpdateEventArgs : EventArgs
    {
        protected FeedUpdateEventArgs(IList<FeedData> updates)
        {
            // ReadOnlyCollection wraps the list rather than copying it, so later changes to the
            // caller's list show through. A null list throws ArgumentNullException.
            UpdatedFields = new ReadOnlyCollection<FeedData>(updates);
        }

        public ReadOnlyCollection<FeedData> UpdatedFields { get; private set; }

        /// <summary>
        /// Returns the first entry whose Field matches, so later duplicates are ignored. If no
        /// entry matches, it hands back a new FeedData for that field and returns false.
        /// </summary>
        public bool GetFieldData(TradeFeedField field, out FeedData tradeFeedData)
        {
            foreach (FeedData feed in UpdatedFields)
            {
                if (feed.Field == field)
                {
                    tradeFeedData = feed;
                    return true;
                }
            }

            tradeFeedData = new FeedData(field);
            return false;
        }
    }
}
