using DravaRia.Control.Providers;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
	/// <summary>
	/// The client's instrument as the chart carries it (Instrument.ExternalInstrument).
	/// </summary>
	internal class CSInstrument : IInstrument
	{
		public CSInstrument(InstrumentData instrumentData, IShell shell)
		{
			InstrumentData = instrumentData;
		}

		public InstrumentData InstrumentData { get; private set; }

		public bool IsTradable
		{
			get { return InstrumentData.IsTradable; }
		}
	}
}
