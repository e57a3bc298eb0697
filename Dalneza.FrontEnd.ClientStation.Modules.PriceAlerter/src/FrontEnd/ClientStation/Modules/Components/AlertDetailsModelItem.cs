using System;
using System.Collections.Generic;

using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// Represents a list item of a price-only subscription
    /// </summary>
    /// <remarks>
    /// This class encapsulates an instrument current data, including price and name.
    /// </remarks>
    public class AlertDetailsModelItem : InstrumentPriceSubscriptionModelItem
    {
        /// <summary>
        /// Occurs when subscription rejected
        /// </summary>
        /// <remarks>
        /// The event contains a reason for rejection
        /// </remarks>
        public event EventHandler<PriceFeedRejectionEventArgs> SubscriptionRejectionsSent;

        /// <summary>
        /// Gets the current price data for the instrument
        /// </summary>
        public InstrumentPriceData CurrentInstrumentPrice
        {
            get;
            private set;
        }

        /// <summary>
        /// Handles a rejected subscription and raises <see cref="SubscriptionRejectionsSent"/>
        /// </summary>
        public override void SubscriptionRejected(RejectReason reason)
        {
            // Base handling runs first, so handlers of SubscriptionRejectionsSent see the state it
            // leaves.
            base.SubscriptionRejected(reason);
            SubscriptionRejectionsSent.SafeInvoke(this, new PriceFeedRejectionEventArgs(reason));
        }

        public override void UpdatePrice(List<FeedData> dataList)
        {
            // The property is assigned only after the base constructor returns. An UpdatePrice
            // reached during base construction finds it null and the data is dropped.
            if (CurrentInstrumentPrice != null)
            {
                CurrentInstrumentPrice.Update(dataList);
            }
        }

        /// <summary>
        /// Constructor for AlertDetailsModelItem
        /// </summary>
        public AlertDetailsModelItem(string account, double amount, InstrumentData instrument)
            : base(account, amount, instrument)
        {
            // Each item owns its own price data for the given instrument.
            CurrentInstrumentPrice = new InstrumentPriceData(instrument);
        }
    }
}
