/*
 * Declares the filter settings that an instrument view applies: a display mode, a forex option
 * strategy filter and a replaceable IInstrumentFilter. Its checks decide, per instrument,
 * category, instrument type or search text, whether an item is allowed.
 */
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IInstrumentFilterSettings
    {
        InstrumentDisplayMode DisplayMode { get; set; }

        ForexOptionStrategyTypes StrategyFilter { get; set; }

        /// <summary>
        /// Browsable(false) hides Filter from the property grid, and Hidden keeps the designer from
        /// serializing it.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IInstrumentFilter Filter { get; set; }

        void SetFilter(InstrumentTypes instrumentTypes);

        bool AllowByCategory(InstrumentData id, bool useStockFilterOnIndices);

        bool AllowCategory(InstrumentCategory category, bool useStockFilterOnIndices);

        bool AllowByInstrumentType(InstrumentTypes instrumentType);

        bool AllowByTextFilter(InstrumentData id, string txtFilter, ViewStates viewState, string parentText,
            bool parentExactMatch, string rootText);

        bool AllowByTextFilter(InstrumentData id, string txtFilter, ViewStates viewState, string rootText);

        void SetStrategyFilter(ForexOptionStrategyTypes strategyFilter);
    }
}
