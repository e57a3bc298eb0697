namespace Dalneza.FrontEnd.ClientStation.Services.TradeMaker
{
	/// <summary>
	/// Results ManagementServiceWrapper reports with its completion events: like the alerts
	/// service's wrapper, an update of the user settings reports 1.
	/// </summary>
	internal static class UserStateType
	{
		public const int UpdateUserSettings = 1;
	}
}
