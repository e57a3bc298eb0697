/*
 * An item holding a price subscription for an account, instrument and amount: it takes feed
 * updates and rejections, can clear its current price, and reports whether one arrived.
 */
using Dalneza.Mits2.Communication.Clients;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.PriceManager
{
    public interface IPriceSubscriptionModelItem
    {
        string AccountID { get; }
        int SubscriptionId { get; set; }
        int ClosePositionId { get; }
        double Amount { get; }
        InstrumentData InstrumentData { get; }
        ContractParameters ContractParameters { get; }

        void UpdatePrice(List<FeedData> data);
        void SubscriptionRejected(Dalneza.Mits2.Communication.RejectReason reason);

        void ClearCurrentPrice();
        bool CurrentPriceReceived { get; }
    }
}
