/*
 * Lets a module resolve instruments from its module parameters, filtered by type and options and
 * capped at a count, and exposes its instrument handler.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public interface IProvideInstrumentLookUp
    {
        bool GetInstrumentsFromModuleParameters(ModuleParameters parameters, InstrumentTypes types, InstrumentOptions options, int maxNoOfInstruments, out Dalneza.Mits2.Communication.Clients.InstrumentDataList returnInstruments);
        IInstrumentHandler InstrumentHandler { get; }
    }
}
