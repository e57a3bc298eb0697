/*
 * Trading states. Members take implicit values from 0 in order.
 */
namespace Dalneza.FrontEnd.ClientStation
{
    public enum TradingState
    {
        None,
        Enabled,
        Disabled,

        // Further members the callers use.
        Allowed,
        Blocked,
        NonTradable,
        Normal,
        NotAllowed,
        NotTradeable,
        Off,
        On,
        Open,
        PriceTradable,
        Tradable,
        TradingAvailable,
        Undefined,
        Unknown,
    }
}
