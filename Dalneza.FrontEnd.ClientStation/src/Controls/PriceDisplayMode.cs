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
        PipsOnNextLine = 8,
        // Named layouts of the price controls. PriceDrawHelper draws them like Normal.
        PriceButton = 16,
        SmallPrice = 32,
        LargePrice = 64,
        PointsSplit = 128,
        PointsSplitAndDeci = 256,
        UncommonPrice = 512,
        ForexOpt = 1024,
        Bars = 2048
    }
}
