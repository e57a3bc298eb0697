/*
 * Holds one parsed server alert message: the definition, the triggered value and time, the raw
 * message, the operation code and flags. The communication service switches on AlertOperation. It
 * puts trg items on a stack when they are older than 15 minutes or past the 200-popup limit. It
 * shows popups only for entries with IsPopupRequired set, ordered by TriggeredTime.
 */
using System;
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Services
{
    public class AlertTriggerInfo
    {

        public AlertDefinition AlertDefinition { get; private set; }

        public double TriggeredValue { get; private set; }

        public DateTime TriggeredTime { get; private set; }

        public ServerEventMessage ServerMessage { get; private set; }
        public string AlertOperation { get; private set; }

        public bool IsPopupRequired { get; private set; }

        /// <summary>
        /// Null when the message carried no suspension state; a suspend or resume notification is
        /// sent only when this has a value.
        /// </summary>
        public bool? IsSuspended { get; private set; }

        public bool? IsRecurring { get; private set; }

        public string Comment { get; private set; }

        public AlertTriggerInfo(AlertDefinition alertDefinition, double triggeredValue, DateTime triggeredTime, ServerEventMessage m, string alertOperation, bool isPopupRequired, bool? isSuspended, bool? isRecurring, string comment)
        {
            AlertDefinition = alertDefinition;
            TriggeredValue = triggeredValue;
            TriggeredTime = triggeredTime;
            ServerMessage = m;
            AlertOperation = alertOperation;
            IsPopupRequired = isPopupRequired;
            IsSuspended = isSuspended;
            IsRecurring = isRecurring;
            Comment = comment;
        }

        /// <summary>
        /// Combines all nine members by XOR, the same set that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return AlertDefinition.GetHashCode() ^ TriggeredValue.GetHashCode() ^ TriggeredTime.GetHashCode() ^ 
                ServerMessage.GetHashCode() ^ AlertOperation.GetHashCode() ^ IsPopupRequired.GetHashCode() ^
                 IsSuspended.GetHashCode()  ^ IsRecurring.GetHashCode() ^ Comment.GetHashCode();
        }

        /// <summary>
        /// The exact type check rejects subclasses. AlertDefinition is compared through its
        /// overloaded ==, which compares field by field, and strings compare by value. The nullable
        /// flags use lifted ==, so two nulls match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            var rhs = obj as AlertTriggerInfo;

            if(rhs != null)
                return AlertDefinition == rhs.AlertDefinition &&
                    TriggeredValue == rhs.TriggeredValue &&
                    TriggeredTime == rhs.TriggeredTime &&
                    ServerMessage == rhs.ServerMessage &&
                    AlertOperation == rhs.AlertOperation &&
                    IsPopupRequired == rhs.IsPopupRequired &&
                    IsSuspended == rhs.IsSuspended &&
                    IsRecurring == rhs.IsRecurring &&
                    Comment == rhs.Comment;

            return false;
        }
    }
}
