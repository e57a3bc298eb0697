/*
 * Carries an alert definition ID and its new suspended flag; server messages with operation sps or
 * rsm are sent out in this form.
 */
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;

namespace Dalneza.FrontEnd.ClientStation.Services
{
    public class AlertSuspendedNotificationInfo
    {
        public AlertSuspendedNotificationInfo(int alertDefinitionId, bool isSuspended)
        {
            AlertDefinitionId = alertDefinitionId;
            IsSuspended = isSuspended;
        }

        public int AlertDefinitionId { get; set; }

        public bool IsSuspended { get; set; }
    }
}
