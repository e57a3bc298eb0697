/*
 * Bit flags naming price fields. All combines the three fields, giving 7, so fields are tested
 * with a bitwise AND.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Enums
{
    [Flags]
    public enum AlgorithmicOrderAutoSuggestPriceField
    {
        None = 0,
        LimitPrice = 1,
        IWouldPrice = 2,
        DarkBlockLimitPrice = 4,
        All = LimitPrice | IWouldPrice | DarkBlockLimitPrice
    }
}
