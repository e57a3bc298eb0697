/*
 * Registers DefaultSettingsService as the IProfileSettingsProvider and an
 * InstrumentDataFeedFactory as the IInstrumentDataFeedFactory. Of these, only the settings service
 * receives the shell, in DoInitializeService.
 */
using DravaRia.Control.Providers;
using DravaRia.JsonDataFeed;
using Dalneza.FrontEnd.ClientStation.Modules.Chart2DefaultSettings;

namespace Dalneza.FrontEnd.ClientStation.Services
{
	[ClientStationService]
	public class Chart2ServiceFactory : ClientStationServiceBase
	{
		public override void RegisterServices(IClientStationServices services)
		{
			AddService(services, typeof(IProfileSettingsProvider), new DefaultSettingsService());
			AddService(services, typeof(IInstrumentDataFeedFactory), new InstrumentDataFeedFactory());
		}

		protected override void DoInitializeService(IShell shell, object service)
		{
			// Any service that is not a DefaultSettingsService gets no initialization here.
			if (service is DefaultSettingsService settingsService)
			{
				settingsService.Initialize(shell);
			}
		}
	}
}
