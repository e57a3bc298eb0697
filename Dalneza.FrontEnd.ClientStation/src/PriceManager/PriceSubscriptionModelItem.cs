using System.Collections.Generic;
namespace Dalneza.FrontEnd.ClientStation.PriceManager
{
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;

    /// <summary>
    /// Base model item (data source) of a price subscription.
    /// </summary>
    public abstract class PriceSubscriptionModelItem : IPriceSubscriptionModelItem
    {
        public abstract string AccountID { get;  }
        public abstract InstrumentData InstrumentData { get; } 
        public abstract ContractParameters ContractParameters { get;  }
        /// <summary>
        /// Default zero until assigned.
        /// </summary>
        public virtual int SubscriptionId { get; set; } 
         
        /// <summary>
        /// For use in portfolio control context only
        /// Use in price control context returns 0
        /// </summary>
        public virtual int ClosePositionId
        {
            get
            {
                return 0;
            } 
        }

        /// <summary>
        /// For use in portfolio control context only
        /// Use in price control context returns 0
        /// </summary>
        public virtual double Amount
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// Applies a batch of feed fields to the item.
        /// </summary>
        public abstract void UpdatePrice(List<FeedData> data);
        /// <summary>
        /// Called when the server refuses the subscription, with the given reason.
        /// </summary>
        public abstract void SubscriptionRejected(RejectReason reason);
        /// <summary>
        /// Clears the current price; after this CurrentPriceReceived is expected to be false.
        /// </summary>
        public abstract void ClearCurrentPrice();
        public abstract bool CurrentPriceReceived { get; }
    }
}
