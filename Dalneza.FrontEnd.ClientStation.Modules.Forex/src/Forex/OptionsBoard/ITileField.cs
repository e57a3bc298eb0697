/*
 * Defines a flags enum for scaling directions and the optional fields a board tile can display.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    [Flags]
    public enum ScaleDirection 
    {
        Vertical = 1,
        Horizontal = 2,
    }

    public enum TileField
    {
        NetPosition,
        OpenInterest,
        Delta,
        MidVolatility,
        ReturnIfBuy,
    }
}
