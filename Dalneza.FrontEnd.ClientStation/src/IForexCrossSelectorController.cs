/*
 * Declares a selector of one instrument that raises InstrumentSelectionChanged and hands out trade
 * and price binding sources as untyped objects.
 */
using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IForexCrossSelectorController
    {
        event EventHandler InstrumentSelectionChanged;

        InstrumentData SelectedInstrument { get; }

        bool SetSelectedInstrument(InstrumentData instrument);

        object GetTradeBindingSource();

        object GetPriceBindingSource();
    }
}
