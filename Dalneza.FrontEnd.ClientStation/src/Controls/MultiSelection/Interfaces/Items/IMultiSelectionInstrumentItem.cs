/*
 * A multi-selection item that exposes an InstrumentPersistData value through a getter.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items
{
    public interface IMultiSelectionInstrumentItem : IMultiSelectionItem
    {
        InstrumentPersistData InstrumentPersistData { get; }
    }
}
