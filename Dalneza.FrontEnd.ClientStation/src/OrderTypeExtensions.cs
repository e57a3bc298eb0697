/*
 * Lets callers write orderType.IsStopOrder() instead of calling TradeHelper. Each method only
 * forwards to the TradeHelper method of the same name, so which order types count as stop,
 * trailing, algorithmic or market orders is decided there, and these results always match
 * TradeHelper's.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The order kind tests of <see cref="TradeHelper"/> on the order type itself.
    /// </summary>
    public static class OrderTypeExtensions
    {
        public static bool IsStopOrder(this OrderType orderType)
        {
            return TradeHelper.IsStopOrder(orderType);
        }

        public static bool IsTrailingStopOrder(this OrderType orderType)
        {
            return TradeHelper.IsTrailingStopOrder(orderType);
        }

        public static bool IsAlgorithmicStopOrder(this OrderType orderType)
        {
            return TradeHelper.IsAlgorithmicStopOrder(orderType);
        }

        public static bool IsMarketOrder(this OrderType orderType)
        {
            return TradeHelper.IsMarketOrder(orderType);
        }

        public static bool IsAlgorithmicOrder(this OrderType orderType)
        {
            return TradeHelper.IsAlgorithmicOrder(orderType);
        }
    }
}
