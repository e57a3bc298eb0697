/*
 * Immutable order totals used for netting: four quantities split by direction and purpose, the
 * excluded portion of each, and an order count. Long, short, overall and to-cover figures are
 * derived from these on each read. Equality compares the four quantities and the count within a
 * 1e-10 tolerance, and ordering goes by Overall, then by count.
 */
using System;
using System.Diagnostics;

namespace Dalneza.FrontEnd.ClientStation.Netting
{
  [DebuggerDisplay("Overall='{Overall}', ToCover={ToCover}, OverallCount={OverallCount}")]
  public class NetOrders : IEquatable<NetOrders>, IComparable<NetOrders>
  {
    /// <summary>
    /// Absolute tolerance for DblEquals; a difference of 1e-10 or more counts as unequal.
    /// </summary>
    private const double DblTol = 1e-10;
    public static readonly NetOrders Zero = new NetOrders(0, 0, 0, 0);
    private readonly double _buyToOpen;
    private readonly double _buyToClose;
    private readonly double _sellToOpen;
    private readonly double _sellToClose;

    /// <summary>
    /// These amounts are removed only from the to-cover figures; Long, Short and Overall still
    /// include them.
    /// </summary>
    private readonly double _buyToOpenExcluded;
    private readonly double _buyToCloseExcluded;
    private readonly double _sellToOpenExcluded;
    private readonly double _sellToCloseExcluded;
    
    private readonly int _orderCount;

    public NetOrders(double buyToOpen, double buyToClose, double sellToOpen, double sellToClose, int orderCount = 0,
                     double buyToOpenExcluded=0.0, double buyToCloseExcluded=0.0, double sellToOpenExcluded=0.0, double sellToCloseExcluded=0.0)
    {
      _buyToOpen = buyToOpen;
      _buyToClose = buyToClose;
      _sellToOpen = sellToOpen;
      _sellToClose = sellToClose;
      _orderCount = orderCount;

      _buyToOpenExcluded = buyToOpenExcluded;
      _buyToCloseExcluded = buyToCloseExcluded;
      _sellToOpenExcluded = sellToOpenExcluded;
      _sellToCloseExcluded = sellToCloseExcluded;
    }

    public double BuyToOpen => _buyToOpen;
    public double BuyToClose => _buyToClose;
    public double SellToOpen => _sellToOpen;
    public double SellToClose => _sellToClose;
    /// <summary>
    /// Example: buy-to-open 10, sell-to-close 3, sell-to-open 5 and buy-to-close 2 give Long 7,
    /// Short 3 and Overall 4.
    /// </summary>
    public double Long => _buyToOpen - _sellToClose;
    public double Short => _sellToOpen - _buyToClose;
    public double Overall => Long - Short;
    /// <summary>
    /// Excluded amounts are subtracted before netting: with 4 of the 10 buy-to-open excluded in the
    /// example above, LongToCover is 3, ShortToCover is 3 and ToCover is 0.
    /// </summary>
    public double LongToCover => _buyToOpen - _buyToOpenExcluded - (_sellToClose - _sellToCloseExcluded);
    public double ShortToCover => _sellToOpen - _sellToOpenExcluded - (_buyToClose - _buyToCloseExcluded);
    public double ToCover => LongToCover - ShortToCover;

    public bool IsZero => Equals(Zero);
    public int OverallCount => _orderCount;

    #region Overloads and Operators

    public override bool Equals(object obj)
    {
      return Equals(obj as NetOrders);
    }

    /// <summary>
    /// Excluded amounts are not compared, so instances that differ only there are equal; the int
    /// count goes through DblEquals as a double.
    /// </summary>
    public bool Equals(NetOrders other)
    {
      if (ReferenceEquals(other, null))
        return false;

      if (ReferenceEquals(this, other))
        return true;

      return (DblEquals(BuyToOpen, other.BuyToOpen) &&
              DblEquals(BuyToClose, other.BuyToClose) &&
              DblEquals(SellToOpen, other.SellToOpen) &&
              DblEquals(SellToClose, other.SellToClose) &&
              DblEquals(OverallCount, other.OverallCount));
    }

    public static bool operator ==(NetOrders lhs, NetOrders rhs)
    {
      if (ReferenceEquals(lhs, null))
        return ReferenceEquals(rhs, null);

      return lhs.Equals(rhs);
    }

    public static bool operator !=(NetOrders lhs, NetOrders rhs)
    {
      return !(lhs == rhs);
    }

    public override int GetHashCode()
    {
      return BuyToOpen.GetHashCode() ^
             BuyToClose.GetHashCode() ^
             SellToOpen.GetHashCode() ^
             SellToClose.GetHashCode() ^
             OverallCount.GetHashCode();
    }

    /// <summary>
    /// A null other returns -1. Overall is compared exactly, and only exact ties fall back to the
    /// count.
    /// </summary>
    public int CompareTo(NetOrders other)
    {
      if (other == null)
        return -1;

      if (Overall != other.Overall)
        return Overall.CompareTo(other.Overall);

      return OverallCount.CompareTo(other.OverallCount);
    }

    #endregion

    /// <summary>
    /// The comparison is strict, so any NaN operand gives false.
    /// </summary>
    private static bool DblEquals(double d1, double d2)
    {
      return d1 > d2 ? d1 - d2 < DblTol : d2 - d1 < DblTol;
    }
  }
}
