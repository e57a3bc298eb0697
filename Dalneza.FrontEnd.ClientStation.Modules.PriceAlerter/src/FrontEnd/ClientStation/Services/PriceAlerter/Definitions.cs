/*
 * Defines XML-serializable types under the management-service namespace: the user and session
 * identity sent when the connection is set up, and an alert definition with value equality. Each
 * AlertDefinition property reads and writes a private backing field, and Clone, Equals,
 * GetHashCode and AreImportantFieldsEqual use those fields directly. Equality covers all ten
 * fields, while AreImportantFieldsEqual checks only three.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics;

namespace Dalneza.FrontEnd.ClientStation.Services.PriceAlerter
{
    [Serializable()]
    [XmlTypeAttribute(Namespace="http://Dalneza.PriceAlerter.ManagementService/")]
    [DebuggerDisplay("ClientId: {ClientId}; UserId: {UserId}; AccountId: {AccountId}")]
    public class UserInfo
    {
        /// <summary>
        /// SessionType gets a fixed default here; the other members stay at 0 or null until the
        /// caller sets them, as InitializeSettings does for client, user, session and version.
        /// </summary>
        public UserInfo()
        {
            SessionType = "CS2";
        }
        public string Version { get; set; }
        public int UserId { get; set; }
        public string AccountId { get; set; }
        public int ClientId { get; set; }
        /// <summary>
        /// Can change after setup; the connection-state handler copies the shell's current session
        /// ID here on each standard login.
        /// </summary>
        public int SessionId { get; set; }

        public string SessionType { get; set; }
    }

    [Serializable()] 
    [XmlTypeAttribute(Namespace="http://Dalneza.PriceAlerter.ManagementService/")]
    [DebuggerDisplay("ID: {AlertDefinitionID}; ClientID; {ClientId}; State {State}; Enabled {Enabled}")]
    public class AlertDefinition
    {
        private int alertDefinitionIDField;
        private int userIDField;
        private string accountIdField;
        private int clientIdField;
        private AlertState stateField;
        private string triggerConditionField;
        private bool isRecurringField;
        private string descriptionField;
        private int evaluatorIDField;
        private DateTime expiryDateField;

        /// <summary>
        /// True for both Enabled and Suspended states, so a suspended alert still counts as
        /// enabled; every other state gives false.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return State == AlertState.Enabled ||
                    State == AlertState.Suspended;
            }
        }
        /// <summary>
        /// Copies all ten backing fields into a new instance that shares the same string
        /// references; it compares equal to the source until either is changed.
        /// </summary>
        public AlertDefinition Clone()
        {
            return new AlertDefinition() {
                alertDefinitionIDField = alertDefinitionIDField,
                userIDField = userIDField,
                clientIdField = clientIdField,
                accountIdField = accountIdField,
                stateField = stateField,
                triggerConditionField = triggerConditionField,
                isRecurringField = isRecurringField,
                descriptionField = descriptionField,
                evaluatorIDField = evaluatorIDField,
                expiryDateField = expiryDateField};
        }

        /// <summary>
        /// Compares only ID, trigger condition and recurrence, so changes to state, description,
        /// expiry and the other fields are not counted; src must not be null, since its fields are
        /// read directly.
        /// </summary>
        public bool AreImportantFieldsEqual(AlertDefinition src)
        {
            return this.alertDefinitionIDField == src.alertDefinitionIDField &&
                this.triggerConditionField == src.triggerConditionField &&
                this.isRecurringField == src.isRecurringField;
        }

        /// <summary>
        /// object.Equals returns true for two nulls or the same reference and false when only one
        /// side is null; otherwise it calls the virtual Equals, so == never recurses back into this
        /// operator.
        /// </summary>
        public static bool operator ==(AlertDefinition lhs, AlertDefinition rhs)
        {
            return object.Equals(lhs, rhs);
        }

        public static bool operator !=(AlertDefinition lhs, AlertDefinition rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// A null accountIdField, triggerConditionField or descriptionField contributes 0 to the
        /// hash. XOR of fields means
        /// swapped equal values collide.
        /// </summary>
        public override int GetHashCode()
        {
            // Int fields hash to their own value, so ID 7 with user ID 7 cancel to 0 before the
            // rest is mixed in.
            return this.alertDefinitionIDField.GetHashCode() ^
                this.userIDField.GetHashCode() ^
                this.clientIdField.GetHashCode() ^
                (this.accountIdField == null ? 0 : this.accountIdField.GetHashCode()) ^
                this.stateField.GetHashCode() ^
                (this.triggerConditionField == null ? 0 : this.triggerConditionField.GetHashCode()) ^
                this.isRecurringField.GetHashCode() ^
                (this.descriptionField == null ? 0 : this.descriptionField.GetHashCode()) ^
                this.evaluatorIDField.GetHashCode() ^
                this.expiryDateField.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // A derived instance never equals a base instance because the runtime types must match
            // exactly.
            if (obj == null || GetType() != obj.GetType()) return false;

            AlertDefinition rhs = obj as AlertDefinition;

            // rhs != null goes through the overloaded operator without recursing, because
            // object.Equals checks references first. Strings compare by value.
            return rhs != null &&
                (this.alertDefinitionIDField == rhs.alertDefinitionIDField &&
                this.userIDField == rhs.userIDField &&
                this.clientIdField == rhs.clientIdField &&
                this.accountIdField == rhs.accountIdField &&
                this.stateField == rhs.stateField &&
                this.triggerConditionField == rhs.triggerConditionField &&
                this.isRecurringField == rhs.isRecurringField &&
                this.descriptionField == rhs.descriptionField &&
                this.evaluatorIDField == rhs.evaluatorIDField &&
                this.expiryDateField == rhs.expiryDateField);
        }

        public int AlertDefinitionID
        {
            get { return alertDefinitionIDField; }
            set { alertDefinitionIDField = value; }
        }

        public int UserID
        {
            get { return userIDField; }
            set { userIDField = value; }
        }

        public string AccountId
        {
            get { return accountIdField; }
            set { accountIdField = value; }
        }

        public int ClientId
        {
            get { return clientIdField; }
            set { clientIdField = value; }
        }

        public AlertState State
        {
            get { return stateField; }
            set { stateField = value; }
        }

        public string TriggerCondition
        {
            get { return triggerConditionField; }
            set { triggerConditionField = value; }
        }

        public bool IsRecurring
        {
            get { return isRecurringField; }
            set { isRecurringField = value; }
        }

        public string Description
        {
            get { return descriptionField; }
            set { descriptionField = value; }
        }

        public int EvaluatorID
        {
            get { return evaluatorIDField; }
            set { evaluatorIDField = value; }
        }

        /// <summary>
        /// Compared with DateTime ==, which looks only at ticks, so equal instants with different
        /// Kind values still match.
        /// </summary>
        public DateTime ExpiryDate
        {
            get { return expiryDateField; }
            set { expiryDateField = value; }
        }
    }
}
