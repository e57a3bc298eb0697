/*
 * Bit flags naming client classifications that can be combined with |; Nothing is another name for
 * None.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.Enums
{
    [Flags]
    public enum DisclaimerMiFidConfiguration
    {
        None = 0x0000,
        Classification_Retail = 0x0001,
        Classification_Professional = 0x0002,
        Classification_EligibleCounterpart = 0x0004,
        Nothing = None
    }
}
