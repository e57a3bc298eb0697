/*
 * Represents an order's side as a fixed set of shared instances, each pairing a buy/sell direction
 * with an open/close flag and a small numeric id. Contract-option instances use ids 0 to 3 and
 * regular ones use ids 0 and 1, so an id alone is ambiguous: GetOrderBuySellTypeFromId needs a
 * flag to pick the group, while LookUp maps the two enum values straight to an instance. Equality
 * ignores the id and compares only the two enum values, and the display text comes from
 * StringHelper.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
    [System.Diagnostics.DebuggerDisplay("{BuySell} {OpenClose}")]
    public class OrderBuySellType : IEquatable<OrderBuySellType>
    {
        /// <summary>
        /// Ids are unique only within a group: BuyToOpen and Buy both have id 0, so id comparisons
        /// must be limited to one group.
        /// </summary>
        public static readonly OrderBuySellType BuyToOpen   = new OrderBuySellType(BuySellType.Buy, OpenCloseType.Open, 0);
        public static readonly OrderBuySellType BuyToClose  = new OrderBuySellType(BuySellType.Buy, OpenCloseType.Close, 1);
        public static readonly OrderBuySellType SellToOpen  = new OrderBuySellType(BuySellType.Sell, OpenCloseType.Open, 2);
        public static readonly OrderBuySellType SellToClose = new OrderBuySellType(BuySellType.Sell, OpenCloseType.Close, 3);
        public static readonly OrderBuySellType Buy         = new OrderBuySellType(BuySellType.Buy, OpenCloseType.None, 0);
        public static readonly OrderBuySellType Sell        = new OrderBuySellType(BuySellType.Sell, OpenCloseType.None, 1);

        /// <summary>
        /// Fallback returned by both lookup methods when nothing matches; its id -1 matches no
        /// supported id.
        /// </summary>
        public static readonly OrderBuySellType None        = new OrderBuySellType(BuySellType.None, OpenCloseType.None, -1);

        private readonly BuySellType _buySellType;
        private readonly OpenCloseType _openClose;
        private readonly int _id;
        /// <summary>
        /// A private constructor keeps the set of instances closed to the static fields above.
        /// </summary>
        private OrderBuySellType(BuySellType buySellType, OpenCloseType openClose, int id)
        {
            _buySellType = buySellType;
            _openClose = openClose;
            _id = id;
        }

        /// <summary>
        /// Yields the instances in id order 0 to 3, and each enumeration runs the iterator again.
        /// </summary>
        public static IEnumerable<OrderBuySellType> SupportedContractOptionsBuySellTypes
        {
            get
            {
                yield return BuyToOpen;
                yield return BuyToClose;
                yield return SellToOpen;
                yield return SellToClose;
            }
        }

        public static IEnumerable<OrderBuySellType> SupportedRegularBuySellTypes
        {
            get 
            {
                yield return Buy;
                yield return Sell;
            }
        }

        /// <summary>
        /// Declared as an instance method though it reads no instance state, and it searches only
        /// the group chosen by isRegularBuySell. For example, id 1 with true gives Sell, id 1 with
        /// false gives BuyToClose, and id 2 with true gives None.
        /// </summary>
        public OrderBuySellType GetOrderBuySellTypeFromId(int id,bool isRegularBuySell)
        {
            if (isRegularBuySell)
            {
                foreach (var orderBuySellType in SupportedRegularBuySellTypes)
                {
                    if (orderBuySellType.Id == id)
                    {
                        return orderBuySellType;
                    }
                }
            }
            else
            {
                foreach (var orderBuySellType in SupportedContractOptionsBuySellTypes)
                {
                    if (orderBuySellType.Id == id)
                    {
                        return orderBuySellType;
                    }
                }
            }
            return None;
        }

        public int Id
        {
            get { return _id; }
        }
        public BuySellType BuySell
        {
            get { return _buySellType; }
        }

        public OpenCloseType OpenClose
        {
            get { return _openClose; }
        }

        public String DisplayString
        {
            get { return StringHelper.GetString(this); }
        }

        #region Equality Members

        public override bool Equals(object obj)
        {
            return this.Equals(obj as OrderBuySellType);
        }

        /// <summary>
        /// The id is not compared, so equality depends only on direction and open/close, and each
        /// static instance has a distinct pair.
        /// </summary>
        public bool Equals(OrderBuySellType other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other._buySellType, _buySellType) && Equals(other._openClose, _openClose);
        }

        public static bool operator ==(OrderBuySellType lhs, OrderBuySellType rhs)
        {
            // Handles a null left operand without calling Equals on it, and two nulls compare
            // equal.
            if (ReferenceEquals(lhs, null)) return ReferenceEquals(rhs, null);

            return lhs.Equals(rhs);
        }

        public static bool operator !=(OrderBuySellType lhs, OrderBuySellType rhs)
        {
            return !(lhs == rhs);
        }

        public override int GetHashCode()
        {
            // Combines the same two fields that Equals compares, so equal instances get equal hash
            // codes.
            return (_buySellType.GetHashCode()*397) ^ _openClose.GetHashCode();
        }
        #endregion

        /// <summary>
        /// Returns the matching static instance, for example Sell with Close gives SellToClose. Any
        /// other direction, or an open/close value other than Open, Close or None, falls through to
        /// None.
        /// </summary>
        public static OrderBuySellType LookUp(BuySellType buySellType, OpenCloseType openClose)
        {
            if (buySellType == BuySellType.Buy)
            {
                if (openClose == OpenCloseType.Open)
                {
                    return OrderBuySellType.BuyToOpen;
                }
                if (openClose == OpenCloseType.Close)
                {
                    return OrderBuySellType.BuyToClose;
                }
                if (openClose == OpenCloseType.None)
                {
                    return OrderBuySellType.Buy;
                }
            }

            if (buySellType == BuySellType.Sell)
            {
                if (openClose == OpenCloseType.Open)
                {
                    return OrderBuySellType.SellToOpen;
                }
                if (openClose == OpenCloseType.Close)
                {
                    return OrderBuySellType.SellToClose;
                }
                if (openClose == OpenCloseType.None)
                {
                    return OrderBuySellType.Sell;
                }
            }
            return OrderBuySellType.None;
        }

        /// <summary>
        /// Uses DisplayString, so the result comes from StringHelper.
        /// </summary>
        public override string ToString()
        {
            return DisplayString;
        }
    }
}
