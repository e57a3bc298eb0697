/*
 * Holds the display state kept for one instrument in the explorer tree: the instrument, the tree
 * elements that show it, icon indices, an alert flag and its trade idea data.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    internal class InstrumentElementInfo
    {
        public List<DynamicStoreInstrumentTreeElement> InstrumentElements { get; } = new List<DynamicStoreInstrumentTreeElement>();

        public InstrumentElementInfo(InstrumentData instrument)
        {
            this.Instrument = instrument;
            this.UpdateType = TradeIdeaUpdateType.IsNotSupported;
        }

        public int InstrumentIconIndex { get; set; }
        public int AlertIconIndex { get; set; }
        public InstrumentData Instrument { get; }
        public bool InAlert { get; set; }
        private TradeIdeaList _tradeIdeaList;
        public TradeIdeaUpdateType UpdateType { get; set; }
        public TradeIdeaList TradeIdeaList
        {
            // A null list, whether never set or assigned null, is replaced by a new empty list on
            // the next read, so this getter never returns null.
            get => _tradeIdeaList ?? (_tradeIdeaList = new TradeIdeaList());
            set => _tradeIdeaList = value;
        }
    }
}
