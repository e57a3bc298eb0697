using System;
using System.Collections.Generic;
using DravaRia.Common;
using DravaRia.Control.Providers;
using Dalneza.Mits2.Communication.Clients;
using Instrument = DravaRia.Common.Instrument;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
	/// <summary>
	/// Saves the chart's instruments as the client's instrument persist data and finds them again
	/// through the shell's instruments.
	/// </summary>
	internal class CSInstrumentPersisting : IInstrumentPersisting
	{
		/// <summary>
		/// The client's types inside a saved chart state.
		/// </summary>
		public static readonly IEnumerable<Type> PersistTypes = new[] { typeof(InstrumentPersistData) };

		private readonly IShell _shell;

		public CSInstrumentPersisting(IShell shell)
		{
			_shell = shell;
		}

		public object Persist(Instrument instrument)
		{
			return ChartControlHelper.GetInstrumentData(_shell, instrument).GetPersistData();
		}

		/// <summary>
		/// Null for data that names no valid instrument.
		/// </summary>
		public Instrument Restore(object persisted)
		{
			var persistData = persisted as InstrumentPersistData;
			var instrumentData = persistData == null ? null : _shell.Instruments.GetInstrument(persistData);
			return instrumentData == null || !instrumentData.IsValid ? null : ChartControlHelper.GetChartInstrument(instrumentData, _shell);
		}
	}
}
