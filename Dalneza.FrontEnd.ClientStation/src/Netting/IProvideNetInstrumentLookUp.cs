using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Netting
{
    public interface IProvideNetInstrumentLookUp {
        /// <summary>
        /// Finds the InstrumentData for the clearing instrument, if none found,
        /// check the other instruments in the list for memberd of the group.
        /// </summary>
        InstrumentData GetInstrument(Instrument instrument);
    }
}
