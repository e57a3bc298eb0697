/*
 * Bit flags that tune order validation; every named member is a single bit except None, AllData
 * and EnableMlo, so options combine with | and are tested with &.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation 
{ 
    [Flags]
    public enum OrderValidationOptions
    {
        None = 0,
        MarketPrices = 1 << 0,
        CurrentTradeData = 1 << 1,
        /// <summary>
        /// Combines bits 0 and 1 into 3; testing (options &amp; AllData) == AllData needs both,
        /// while a nonzero &amp; result needs only one.
        /// </summary>
        AllData = MarketPrices | CurrentTradeData,
        TrailingStopPriceOnly = 1 << 2,
        TrailingStopDistanceOnly = 1 << 3,
        AllowUnroundedOrderPrice = 1 << 4,
        SkipMarketDistanceWithZeroPrice = 1 << 5,
        SkipAllocationKeyValidation = 1 << 6,
        OrderRepresentsPosition = 1 << 7,
        SkipInstrumentValidityValidation = 1 << 8,
        SkipZeroAndNegativePricesValidation = 1 << 9,
        ToleranceOrderRounding= 1 << 10,
        OrderIsMultiLeggedOrder = 1 << 11,
        SkipPricesValidation = 1 << 12,
        AllowMarketOrdersOnZeroPricesAndNoMarket = 1 << 13,
        EnableMlo = OrderIsMultiLeggedOrder,
        CombinationLeg = 1 << 14,
        DisableMultiLegOrderSupportCheck = 1 << 15,
        Basket = 1 << 16,
        ClientCapacity = 1 << 17,
        ValidateRemotely = 1 << 18
    }
}
