/*
 * Contract for resolving instruments from module parameters, filtered by type and options and
 * limited to a maximum count, alongside access to an instrument handler.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{

    public interface IProvideInstrumentLookUp
    {
        bool GetInstrumentsFromModuleParameters(ModuleParameters parameters, InstrumentTypes types, InstrumentOptions options, int maxNoOfInstruments, out InstrumentDataList returnInstruments);

        IInstrumentHandler InstrumentHandler { get; }
    }
}
