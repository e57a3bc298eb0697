/*
 * Sorts instrument tree elements with the same pattern-aware ordering as instrument records:
 * Pattern reads and writes the wrapped comparer's Pattern, and Compare orders two elements by
 * their Instrument values.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class InstrumentTreeItemPatternComparer : IComparer<DynamicStoreInstrumentTreeElement>, IComparerWithPattern
    {
        private readonly InstrumentDataPatternComparer _instrumentComparer;

        public InstrumentTreeItemPatternComparer()
        {
            _instrumentComparer = new InstrumentDataPatternComparer();
        }

        public string Pattern
        {
            get
            {
                return _instrumentComparer.Pattern;
            }
            set
            {
                _instrumentComparer.Pattern = value;
            }
        }

        /// <summary>
        /// Neither element may be null, since each one's Instrument is read directly.
        /// </summary>
        public int Compare(DynamicStoreInstrumentTreeElement x, DynamicStoreInstrumentTreeElement y)
        {
            return _instrumentComparer.Compare(x.Instrument, y.Instrument);
        }
    }
}
