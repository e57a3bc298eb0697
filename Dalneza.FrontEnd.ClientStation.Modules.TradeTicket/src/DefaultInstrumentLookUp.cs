/*
 * Backs the instrument lookup used by ContractOptionsUtils: module-parameter queries go to
 * UIHelper, and resolving instruments by id goes through the shell's instrument handler.
 */
using Dalneza.Mits2.Communication.Clients;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	public class DefaultInstrumentLookUp : IProvideInstrumentLookUp
	{
		public bool GetInstrumentsFromModuleParameters(ModuleParameters parameters, Mits2.Communication.InstrumentTypes types, InstrumentOptions options, int maxNoOfInstruments, out InstrumentDataList returnInstruments)
		{
			return UIHelper.GetInstrumentsFromModuleParameters(parameters, types, options, maxNoOfInstruments, out returnInstruments);
		}

		public IInstrumentHandler InstrumentHandler
		{
			// Read from the shell on every access rather than cached, so callers get whatever
			// handler the shell holds at that moment.
			get { return ClientStation.Shell.Instruments; }
		}
	}
}
