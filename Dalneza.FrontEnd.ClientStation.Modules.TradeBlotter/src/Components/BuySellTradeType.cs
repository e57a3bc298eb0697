/*
 * Pairs a side with a trade type as a value key whose equality looks at the side only when the
 * trade type is Normal. Equals(object), both operators and GetHashCode all follow the typed
 * Equals, so two non-Normal instances with different sides compare and hash as the same key.
 */
using System;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public class BuySellTradeType : IEquatable<BuySellTradeType>
    {
        public BuySellType BuySellType { get; private set; }
        public TradeType TradeType { get; private set; }

        public BuySellTradeType(BuySellType buySellType, TradeType tradeType)
        {
            BuySellType = buySellType;
            TradeType = tradeType;
        }

        public override bool Equals(object obj)
        {
            BuySellTradeType other = obj as BuySellTradeType;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            // The hash agrees with Equals because the side is mixed in only for Normal; for
            // example, (Buy, T) and (Sell, T) with a non-Normal T both hash to T's hash alone.
            return (TradeType == TradeType.Normal ? BuySellType.GetHashCode() : 0) ^ TradeType.GetHashCode();
        }

        public static bool operator ==(BuySellTradeType b1, BuySellTradeType b2)
        {
            // Checking references first handles the both-null and same-instance cases, and casting
            // to object keeps these comparisons from calling this operator again.
            if (((object)b1) == ((object)b2))
            {
                return true;
            }

            if (((object)b1) == null || ((object)b2) == null)
            {
                return false;
            }

            return b1.Equals(b2);
        }

        public static bool operator !=(BuySellTradeType b1, BuySellTradeType b2)
        {
            return !(b1 == b2);
        }

        /// <summary>
        /// The trade types are compared, and with TradeType Normal the sides as well. Otherwise the
        /// side is ignored.
        /// </summary>
        public bool Equals(BuySellTradeType other)
        {
            if (other == null)
            {
                return false;
            }

            if (TradeType == TradeType.Normal)
            {
                return other.TradeType == TradeType.Normal && BuySellType == other.BuySellType;
            }

            return TradeType == other.TradeType;
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", BuySellType, TradeType);
        }
    }
}
