/*
 * Immutable payload holding an alert definition ID and the route of a status change. The price
 * alerter communication service wraps it in PriceAlertDefinitionStatusChanged shell notifications
 * for triggered, expired, deleted and error-disabled alerts.
 */
using System.Diagnostics;

namespace Dalneza.FrontEnd.ClientStation.Services
{
    [DebuggerDisplay("ID: {AlertDefinitionID}; Direction: {_direction}; ")]
    public sealed class AlertDeletedNotificationInfo
    {
        /// <summary>
        /// The FromServerToAll values come from the server operation codes trg, exp, del and err.
        /// </summary>
        public enum NotificationWay
        {
            FromListToDetails,
            FromDetailsToList,
            FromServerToAllTriggered,
            FromServerToAllExpired,
            FromServerToAllDeleted,
            FromServerToAllDisableDueToError
        }

        private int _alertDefinitionID;
        private NotificationWay _direction;

        public int AlertDefinitionID { get { return _alertDefinitionID; } }
        public NotificationWay Direction { get { return _direction; } }

        public AlertDeletedNotificationInfo(int alertDefinitionID, NotificationWay direction)
        {
            _alertDefinitionID = alertDefinitionID;
            _direction = direction;
        }
    }
}
