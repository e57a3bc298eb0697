using Dalneza.Mits2.Communication;
using System.Linq;
namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Default lookup that forwards to UIHelper and the shell's shared instrument handler, so
    /// callers can depend on the interface rather than on static helpers.
    /// </summary>
    public class DefaultInstrumentLookUp : IProvideInstrumentLookUp
    {
        /// <summary>
        /// Gets instruments from the module parameters
        /// </summary>
        /// <param name="parameters">The parameters for this module</param>
        /// <param name="types">The type of instruments the returned data will be limited to</param>
        /// <param name="returnInstruments">The instruments found</param>
        public bool GetInstrumentsFromModuleParameters(ModuleParameters parameters,
                                                       InstrumentTypes types,
                                                       Dalneza.Mits2.Communication.Clients.InstrumentOptions options,
                                                       int maxNoOfInstruments,
                                                       out Dalneza.Mits2.Communication.Clients.InstrumentDataList returnInstruments)
        {
            // Returns whatever UIHelper reports; returnInstruments is assigned by that call
            // because it is passed straight through as an out parameter.
            return UIHelper.GetInstrumentsFromModuleParameters(parameters, types, options, maxNoOfInstruments, out returnInstruments);
        }

        /// <summary>
        /// Read on every access, so it follows the shell's current instrument collection rather
        /// than one captured at construction.
        /// </summary>
        public IInstrumentHandler InstrumentHandler => ClientStation.Shell.Instruments;
    }
}
