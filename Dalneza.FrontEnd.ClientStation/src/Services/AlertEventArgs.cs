/*
 * Carries one alert change as four AlertDetail lists. None is initialized here, so any of them may
 * be null.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Services
{
	public class AlertEventArgs : EventArgs
	{
		public List<AlertDetail> AlertsAdded { get; set; }

		public List<AlertDetail> AlertsChanged { get; set; }

		public List<AlertDetail> AlertsRemoved { get; set; }

		public List<AlertDetail> InstrumentsCleared { get; set; }
	}
}
