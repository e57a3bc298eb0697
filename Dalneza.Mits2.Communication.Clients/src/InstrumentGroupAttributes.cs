using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Bit flags; a group can combine several, for example tradable and smart mode.
    /// </summary>
    [Flags]
    public enum InstrumentGroupAttributes
    {

        None = 0,
        Group = 0x01,
        GroupCollection = 0x02,
        IsTradable = 0x04,
        IsSmartMode = 0x08,

        // Other names of the same flags
        IsInstrumentGroup = Group,
        IsInstrumentGroupCollection = GroupCollection,
        FilterTradable = IsTradable,
        FilterSmartMode = IsSmartMode,
        SetFilterIsTradable = IsTradable,
        SetFilterIsSmartMode = IsSmartMode,
        // Read from the client's visible-instrument mask, so on the two top bits no instrument type
        // uses (0x10 and 0x20 are FuturesOptions and Shares there, and hid the forex tree).
        DefaultForOption = 0x40000000,
        DefaultForSpot = unchecked((int)0x80000000),
        SourceBased = Group,
        DefaultUserAdded = GroupCollection
    }
}
