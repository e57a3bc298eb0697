/*
 * Bit flags selecting trade validation checks and behaviour, one bit per named member from bit 0
 * to bit 16.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation 
{
    [Flags]
    public enum TradeValidationOptions
    {
        /// <summary>
        /// Has no initializer, so it is 0 and equals a value with no flag set; the highest flag,
        /// ValidatePreTradeDisclaimers, is 65536.
        /// </summary>
        None,
        ValidateMarketPrice = (1 << 0),
        WarnOnIndicativeMarketPrice = (1 << 1),
        RedirectToOrderTicket = (1 << 2),
        MaxSlippage = (1 << 3),
        GradeAndSlippage = (1 << 4),
        IndicativeIntraDayLevels = (1 << 5),
        MaxSlippageValid = (1 << 6),
        MaxSlippageInvalid = (1 << 7),
        ValidateMaxSlippage = (1 << 8),
        SkipMaxSlippageIfNoPrice = (1 << 9),
        AllowMarketOrdersOnZeroPrices = (1 << 10),
        DisallowMarketOrders = (1 << 11),
        CheckMarketAgainstDelay = (1 << 12),
        NoExchangeCommission = (1 << 13),
        ValidateExpectedAmount = (1 << 14),
        ValidateMinAmount = (1 << 15),
        ValidatePreTradeDisclaimers = (1 << 16)
    }
}
