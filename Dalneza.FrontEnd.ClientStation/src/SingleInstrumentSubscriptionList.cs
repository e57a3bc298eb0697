using Dalneza.Mits2.Communication;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Subscription list that always holds exactly one item, TheInstrument, and subscribes to bid and
    /// offer and to the last price and last close its item's LastValue reads.
    /// </summary>
    public class SingleInstrumentSubscriptionList :
        Dalneza.FrontEnd.ClientStation.PriceManager.PriceSubscriptionListBase<InstrumentPriceSubscriptionModelItem>
    {
        private InstrumentPriceSubscriptionModelItem _theInstrument;
        public InstrumentPriceSubscriptionModelItem TheInstrument
        {
            get { return _theInstrument; }
            set
            {
                // The view is rebuilt only when the instrument reference changes, so assigning the
                // same item again does not reset ItemsInView.
                if (_theInstrument != value)
                {
                    _theInstrument = value;
                    ItemsInView = new List<InstrumentPriceSubscriptionModelItem>(this.AllItems);
                }
            }
        }

        public override TradeFeedField[] DataFieldSubscriptions
        {
            get
            {
                return new TradeFeedField[] { TradeFeedField.BidPrice, TradeFeedField.OfferPrice, TradeFeedField.LastPrice, TradeFeedField.LastClose };
            }
        }

        /// <summary>
        /// Yields TheInstrument even when it is null, so callers can receive a single null item.
        /// </summary>
        public override IEnumerable<InstrumentPriceSubscriptionModelItem> AllItems
        {
            get
            {
                yield return TheInstrument;
            }
        }
    }

}
