using System;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Combinable bits: for example PipsFirst | DeciPipsHigh = 6, the named PipsFirstDeciPipsHigh.
    /// Normal is 0, so test for it with equality, not HasFlag.
    /// </summary>
    [Flags]
    public enum PriceDisplayMode
    {
        Normal = 0,
        PipsOnly = 1,
        DeciPipsHigh = 2,
        PipsFirst = 4,
        PipsFirstDeciPipsHigh = PipsFirst | DeciPipsHigh,
        PipsOnNextLine = 8
    }
}
