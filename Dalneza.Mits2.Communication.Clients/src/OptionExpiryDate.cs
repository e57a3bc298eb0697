using System;

namespace Dalneza.Mits2.Communication.Clients
{
  /// <summary>
  /// Describes single option expiry date.
  /// 
  /// Used as model for UI binding.
  /// </summary>
  public class OptionExpiryDate : IComparable<OptionExpiryDate>, IComparable
  {
    public OptionExpiryDate(int displayDay, int displayMonth, int displayYear, DateTime actualDate, DateTime? lastTradingDate = null)
    {
      DisplayDay = displayDay;
      DisplayMonth = displayMonth;
      DisplayYear = displayYear;
      ActualDate = actualDate;
      // A missing last trading date is stored as MinValue, which makes GetDaysToExpiry strongly
      // negative.
      LastTradingDate = lastTradingDate ?? DateTime.MinValue;
    }

    /// <summary>
    /// Day number as it will be displayed later on. 
    /// </summary>
    public int DisplayDay { get; }

    /// <summary>
    /// Month as it will be displayed later on (in format 1 to 12)
    /// </summary>
    public int DisplayMonth { get; }

    /// <summary>
    /// Year as it will be displayed later on.
    /// </summary>
    public int DisplayYear { get; }

    /// <summary>
    /// Value of option expiry date.
    /// This is the actual day when option expires (e.g. if user enters expiry date as Saturday, 
    /// actual date will be Monday and holiday calculations will be evaluated as well).
    /// </summary>
    public DateTime ActualDate { get; }

    /// <summary>
    /// Last trading date.
    /// </summary>
    public DateTime LastTradingDate { get; }
    

    #region Implementation of IEquatable<T>

    public override bool Equals(object other)
    {
      return Equals(other as OptionExpiryDate);
    }

    public bool Equals(OptionExpiryDate other)
    {
      if (ReferenceEquals(other, null))
      {
        return false;
      }
      if (ReferenceEquals(this, other))
      {
        return true;
      }
      // Only ActualDate decides equality; the display fields and LastTradingDate are ignored.
      return ActualDate == other.ActualDate;
    }

    /// <summary>
    /// Overloaded equals operator.
    /// </summary>
    /// <param name="lhs">Left-hand operator.</param>
    /// <param name="rhs">Right-hand operator.</param>
    /// <returns>If expiry dates are equal returns true; otherwise returns false.</returns>
    public static bool operator ==(OptionExpiryDate lhs, OptionExpiryDate rhs)
    {
      // Two nulls are equal; a null left side with a non-null right side is unequal.
      if (ReferenceEquals(lhs, null))
      {
        return ReferenceEquals(rhs, null);
      }
      return lhs.Equals(rhs);
    }

    /// <summary>
    /// Overloaded not-equals operator.
    /// </summary>
    /// <param name="lhs">Left-hand operator.</param>
    /// <param name="rhs">Right-hand operator.</param>
    /// <returns>If expiry dates are equal returns false; otherwise returns true.</returns>
    public static bool operator !=(OptionExpiryDate lhs, OptionExpiryDate rhs)
    {
      return !(lhs == rhs);
    }

    public override int GetHashCode()
    {
      return ActualDate.GetHashCode();
    }

    #endregion

    #region Implementation of IComparable<OptionExpiryDate>

    /// <summary>
    /// Compares current expiry date with other one.
    /// 
    /// Expiry dates are compared with their Actual values;
    /// therfore after sorting all expiry dates will be organized by Actual date.
    /// </summary>
    /// <param name="other">Other option expiry date.</param>
    public int CompareTo(OptionExpiryDate other)
    {
      // other must not be null. Ordering, like equality, uses ActualDate only.
      return ActualDate.CompareTo(other.ActualDate);
    }

    /// <summary>
    /// Compares current expiry date with other one.
    /// 
    /// Expiry dates are compared with their Actual values;
    /// therfore after sorting all expiry dates will be organized by Actual date.
    /// </summary>
    /// <param name="obj">Other object (option expiry date).</param>
    public int CompareTo(object obj)
    {
      // A non-OptionExpiryDate argument throws InvalidCastException. A null argument passes the
      // cast and fails in CompareTo.
      OptionExpiryDate other = (OptionExpiryDate) obj;
      return CompareTo(other);
    }

    #endregion


    public override string ToString()
    {
      return "OptionExpiryDate[DisD=" + DisplayDay + " DisM=" + DisplayMonth + " DisY=" + DisplayYear + " Actual=" + ActualDate + " LTD=" + LastTradingDate + "]";
    } // public String ToString()

    public int GetDaysToExpiry(DateTime? when = null)
    {
      // Defaults to local time.
      var when_ = when ?? DateTime.Now;
      // Counts whole calendar days to LastTradingDate, not to ActualDate. For example,
      // LastTradingDate 10 March with when 7 March 18:00 gives 3; past dates give negative values.
      return (int) (LastTradingDate.Date - when_.Date).TotalDays;
    }
  } // public class OptionExpiryDate : IComparable<OptionExpiryDate>, IComparable
}
