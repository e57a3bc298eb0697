/*
 * Holds an alert's type, read flag, instruments and payload, giving it value equality on type and
 * payload alone, so IsRead and Instruments never affect comparison or hashing.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Services
{
    public class AlertDetail
    {
        public AlertType AlertType { get; set; }

        public bool IsRead { get; set; }

        public List<Instrument> Instruments { get; set; }

        public object AlertData { get; set; }
        
        #region Equals Overrides
        /// <summary>
        /// Both null is equal and one null is not; this is checked before calling Equals on lhs.
        /// </summary>
        public static bool operator ==(AlertDetail lhs, AlertDetail rhs)
        {
            if (ReferenceEquals(rhs, null))
                return ReferenceEquals(lhs, null);

            if (ReferenceEquals(lhs, null))
                return false;

            return lhs.Equals(rhs);
        }

        public static bool operator !=(AlertDetail lhs, AlertDetail rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AlertDetail);
        }

        public bool Equals(AlertDetail other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // object.Equals tolerates null payloads and otherwise uses the payload's own Equals.
            return AlertType == other.AlertType && object.Equals(AlertData, other.AlertData);
        }

        public override int GetHashCode()
        {
            // A null payload adds 0, leaving the type's hash times 29.
            return AlertType.GetHashCode() * 29 + (AlertData != null ? AlertData.GetHashCode() : 0);
        }
        #endregion
    }
}
