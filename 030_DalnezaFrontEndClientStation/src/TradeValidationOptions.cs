using System;

namespace Dalneza.FrontEnd.ClientStation 
{
    /// <summary>
    /// Options combine as bits; None is zero.
    /// </summary>
    [Flags]
    public enum TradeValidationOptions
    {
        None,
        ValidateMarketPrice = (1 << 0),
        WarnOnIndicativeMarketPrice = (1 << 1),
        RedirectToOrderTicket = (1 << 2)
    }
}
