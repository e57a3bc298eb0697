/*
 * Holds an immutable description of how long an order stays live: a duration type, an expiry date
 * and a period. The constructors normalize the fields so that only GoodTillDate keeps a caller's
 * date and period; every other type stores the OA zero date and DurationPeriod.None. Equality and
 * hashing compare the type, plus the expiry date only for GoodTillDate, and never the period.
 */
using System;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Order duration and expiry date, can be important if the market structure
    /// requires such information when validating orders.
    /// </summary>
    [Serializable]
    public sealed class OrderDuration: IEquatable<OrderDuration>
    {
        /// <summary>
        /// Shared instance built through the single-argument constructor, so its date is the OA
        /// zero date and its period is None.
        /// </summary>
        public static readonly OrderDuration None = new OrderDuration(DurationType.None);

        private readonly DurationType _durationType;
        private readonly DateTime _expiryDate;
        private readonly DurationPeriod _durationPeriod;

        /// <summary>
        /// Explicitly specify the order duration.
        /// </summary>
        public OrderDuration(DurationType durationType, DateTime expiryDate, DurationPeriod durationPeriod = DurationPeriod.None)
        {
            _durationType = durationType;
            if (_durationType == DurationType.GoodTillDate)
            {
                _expiryDate = expiryDate;
                // A GoodTillDate that is given DurationPeriod.None is stored with Day, so
                // GoodTillDate always carries a real period.
                _durationPeriod = durationPeriod != DurationPeriod.None ? durationPeriod : DurationPeriod.Day;
            }
            else
            {
                // Any date or period passed with a type other than GoodTillDate is discarded.
                _expiryDate = DateTimeHelper.OAZeroDateTime;
                _durationPeriod = DurationPeriod.None;
            }
        }

        /// <summary>
        /// Adhere to exchange default expiry date settings for the order duration.
        /// </summary>
        public OrderDuration(DurationType durationType)
        {
            // GoodTillDate needs a date, so it is rejected here; callers must use the
            // three-argument constructor instead.
            if (durationType == DurationType.GoodTillDate)
            {
                throw new ArgumentException("Duration type G.T.D. is invalid without an expiry date.");
            }

            _durationType = durationType;
            _expiryDate = DateTimeHelper.OAZeroDateTime;
            _durationPeriod = DurationPeriod.None;
        }

        public DurationType Duration
        {
            get
            {
                return _durationType;
            }
        }

        public DateTime ExpiryDate
        {
            get
            {
                return _expiryDate;
            }
        }

        public DurationPeriod DurationPeriod {
            get {
                return _durationPeriod;
            }
        }

        public static bool operator ==(OrderDuration lhs, OrderDuration rhs)
        {
            // Object.Equals treats two nulls as equal and one null as unequal before calling the
            // virtual Equals.
            return Object.Equals(lhs, rhs);
        }
        public static bool operator !=(OrderDuration lhs, OrderDuration rhs)
        {
            return !Object.Equals(lhs, rhs);
        }

        public override bool Equals(object obj)
        {
            if ((object) obj == null)
                return false;

            if ((object) this == obj)
                return true;

            OrderDuration other = obj as OrderDuration;
            if (((object) other) == null)
                return false;

            return this.Equals(other);
        }

        public bool Equals(OrderDuration other)
        {
            if ((object) other == null)
                return false;

            if ((object) this == (object) other)
                return true;

            // The period is not compared, so two GoodTillDate values with the same date but
            // periods Day and None-defaulted-to-Day, or Day and another period, are equal.
            return _durationType == other._durationType
                && (_durationType != DurationType.GoodTillDate || _expiryDate == other._expiryDate);
        }

        public override int GetHashCode()
        {
            int result = _durationType.GetHashCode();
            // Mirrors Equals: the date is mixed in only for GoodTillDate and the period never is,
            // so equal values hash alike.
            if (_durationType == DurationType.GoodTillDate)
            {
                result ^= _expiryDate.GetHashCode();
            }
            return result;
        }

        public override string ToString()
        {
            // For types other than GoodTillDate this prints the OA zero date.
            string result = _durationType.ToString() + " (" + _expiryDate.ToShortDateString() + ") " + _durationPeriod.ToString();
            return result;
        }
    }
}
