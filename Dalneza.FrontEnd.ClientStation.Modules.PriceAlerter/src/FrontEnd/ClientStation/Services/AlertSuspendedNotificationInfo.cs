/*
 * Immutable pair of an alert definition ID and whether that alert is suspended, both fixed by the
 * constructor and exposed read-only.
 */
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;

namespace Dalneza.FrontEnd.ClientStation.Services
{
	public sealed class AlertSuspendedNotificationInfo
	{
		private int _alertDefinitionID;
		private bool _isSuspended;

		public int AlertDefinitionID { get { return _alertDefinitionID; } }
		public bool IsSuspended { get { return _isSuspended; } }

		public AlertSuspendedNotificationInfo(int alertDefinitionID, bool isSuspended)
		{
			_alertDefinitionID = alertDefinitionID;
			_isSuspended = isSuspended;
		}
	}
}
