/*
 * Bundles an instrument with its trade ideas and update type, and exposes the instrument as the
 * subscription key for ISubscriptionCarrier.
 */
using Dalneza.Mits2.Communication.Clients;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation
{
    public class TradeMakerInfo: ISubscriptionCarrier<InstrumentData>
    {
        private TradeIdeaList _tradeIdeaList;

        public TradeMakerInfo(
            InstrumentData instrument, 
            IEnumerable<TradeIdea> list, 
            TradeIdeaUpdateType updateType)
        {
            // Set to Unknown first, then replaced by updateType two lines below.
            UpdateType = TradeIdeaUpdateType.Unknown;
            
            Instrument = instrument;
            _tradeIdeaList = new TradeIdeaList(list);
            UpdateType = updateType;
        }

        public InstrumentData Instrument { get; }

        /// <summary>
        /// The same instrument, exposed under the name the subscription interface expects.
        /// </summary>
        public InstrumentData Subscription => Instrument;

        public TradeIdeaList TradeIdeaList
        {
            // Creates an empty list on demand if the field was set to null through the internal
            // setter.
            get { return _tradeIdeaList ?? (_tradeIdeaList = new TradeIdeaList()); }
            internal set { _tradeIdeaList = value; }
        }

        public TradeIdeaUpdateType UpdateType { get; internal set; }        
    }
}
