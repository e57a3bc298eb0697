using System;
using DravaRia.Control.Providers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
	/// <summary>
	/// The chart shows times in the local zone when the user's option DisplayDateTimeInLocalZone
	/// says so, else in UTC.
	/// </summary>
	internal class CSTimeZoneProvider : ITimeZoneProvider
	{
		public TimeZoneInfo TimeZone
		{
			get { return ClientStation.Shell.Settings.DisplayDateTimeInLocalZone ? TimeZoneInfo.Local : TimeZoneInfo.Utc; }
		}
	}
}
