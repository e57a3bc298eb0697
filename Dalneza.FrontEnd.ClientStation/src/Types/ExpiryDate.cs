/*
 * Wraps an option expiry date together with the text shown for it, so lists can display the text
 * while sorting and matching on the date itself. Ordering, equality and hashing all defer to
 * OptionDate alone, and DisplayDate only feeds ToString. Two instances with different text but the
 * same option date therefore count as equal.
 */
using System;

using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Types
{
    public class ExpiryDate : IComparable<ExpiryDate>, IEquatable<ExpiryDate>
    {
        public ExpiryDate(string displayDate, OptionExpiryDate optionDate)
        {
            DisplayDate = displayDate;
            OptionDate = optionDate;
        }

        public string DisplayDate { get; private set; }

        public OptionExpiryDate OptionDate { get; private set; }

        public int CompareTo(ExpiryDate other)
        {
            return OptionDate.CompareTo(other.OptionDate);
        }

        public static bool operator ==(ExpiryDate lhs, ExpiryDate rhs)
        {
            if (rhs is null)
                return lhs is null;
            if (lhs is null)
                return false;
            return lhs.Equals(rhs);
        }
        public static bool operator !=(ExpiryDate lhs, ExpiryDate rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ExpiryDate);
        }

        /// <summary>
        /// The cast makes the null check use the overloaded == operator, whose null branch returns
        /// before calling Equals, so the check does not recurse.
        /// </summary>
        public bool Equals(ExpiryDate other)
        {
            // at least one is null?
            if (other == (ExpiryDate)null)
                return false;
            // are they the same object?
            if (ReferenceEquals(this, other))
                return true;

            return OptionDate.Equals(other.OptionDate);
        }

        public override int GetHashCode()
        {
            return OptionDate.GetHashCode();
        }

        public override string ToString()
        {
            return DisplayDate;
        }
    }
}
