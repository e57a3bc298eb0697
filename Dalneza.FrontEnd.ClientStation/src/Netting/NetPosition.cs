/*
 * Immutable net position holding separate long and short quantities, each with its own average
 * open price; Overall is long minus short. Equality and IsZero use MathHelper.DoublesDiffer at 10
 * digits, while IsLong and IsShort use a fixed 1e-10 threshold.
 */
using System;
using System.Diagnostics;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Netting
{
  [DebuggerDisplay("Overall='{Overall}', IsDualPosition={IsDualPosition}, IsValid={IsValid}")]
  public class NetPosition : IEquatable<NetPosition>, IComparable<NetPosition>
  {
    public static readonly NetPosition Zero = new NetPosition();

    public double LongAverageOpenPrice { get; } = double.NaN;
    public double ShortAverageOpenPrice { get; } = double.NaN;

    /// <summary>
    /// Called only for Zero. Both quantities stay 0, both prices stay NaN, and IsValid stays false,
    /// while the public constructors always set it true.
    /// </summary>
    private NetPosition()
    {
    }

    public NetPosition(double longPos, double shortPos, double longAverageOpenPrice, double shortAverageOpenPrice)
    {
      Long = longPos;
      Short = shortPos;
      LongAverageOpenPrice = longAverageOpenPrice;
      ShortAverageOpenPrice = shortAverageOpenPrice;
      IsValid = true;
    }

    /// <summary>
    /// Splits a signed quantity into one side. For example, -5 at 100 gives Short 5 with
    /// ShortAverageOpenPrice 100, while Long stays 0 and its price stays NaN. A zero position goes
    /// to the long side.
    /// </summary>
    public NetPosition(double position, double averageOpenPrice)
    {
      if (position < 0)
      {
        Short = -position;
        ShortAverageOpenPrice = averageOpenPrice;
      }
      else
      {
        Long = position;
        LongAverageOpenPrice = averageOpenPrice;
      }

      IsValid = true;
    }

    public double Long { get; }
    public double Short { get; }
    public double Overall => Long - Short;

    /// <summary>
    /// The quantity must be strictly above 1e-10, so tiny leftover quantities do not count as open.
    /// </summary>
    public bool IsLong => Long > DblTol;
    public bool IsShort => Short > DblTol;
    public bool IsZero => !MathHelper.DoublesDiffer(Long, Zero.Long, DblDigits) &&
                          !MathHelper.DoublesDiffer(Short, Zero.Short, DblDigits);
    public bool IsValid { get; }
    public bool IsDualPosition => IsShort && IsLong;

    /// <summary>
    /// For a dual position the long price is returned; when neither side is open the result is NaN.
    /// </summary>
    public double AverageOpenPrice => IsLong ? LongAverageOpenPrice :
        (IsShort ? ShortAverageOpenPrice : double.NaN);

    #region Overloads and Operators
    public override bool Equals(object obj)
    {
      return Equals(obj as NetPosition);
    }

    /// <summary>
    /// IsValid is not part of equality; only the two quantities and the two prices are compared.
    /// </summary>
    public bool Equals(NetPosition other)
    {
      if (ReferenceEquals(other, null))
        return false;

      if (ReferenceEquals(this, other))
        return true;

      return (!MathHelper.DoublesDiffer(Long, other.Long, DblDigits) &&
              !MathHelper.DoublesDiffer(Short, other.Short, DblDigits) &&
              !MathHelper.DoublesDiffer(LongAverageOpenPrice, other.LongAverageOpenPrice, DblDigits) &&
              !MathHelper.DoublesDiffer(ShortAverageOpenPrice, other.ShortAverageOpenPrice, DblDigits));
    }

    public static bool operator ==(NetPosition lhs, NetPosition rhs)
    {
      if (ReferenceEquals(lhs, null))
        return ReferenceEquals(rhs, null);

      return lhs.Equals(rhs);
    }

    public static bool operator !=(NetPosition lhs, NetPosition rhs)
    {
      return !(lhs == rhs);
    }

    public override int GetHashCode()
    {
      return Long.GetHashCode() ^
             Short.GetHashCode() ^
             LongAverageOpenPrice.GetHashCode() ^
             ShortAverageOpenPrice.GetHashCode();
    }

    /// <summary>
    /// A null other returns -1. Exact ties on Overall fall back to AverageOpenPrice, where
    /// double.CompareTo ranks NaN below every number.
    /// </summary>
    public int CompareTo(NetPosition other)
    {
      if (other == null)
        return -1;

      if (Overall != other.Overall)
        return Overall.CompareTo(other.Overall);

      return AverageOpenPrice.CompareTo(other.AverageOpenPrice);
    }

    private const double DblTol = 1e-10;
    private const int DblDigits = 10;

    #endregion
  }
}
