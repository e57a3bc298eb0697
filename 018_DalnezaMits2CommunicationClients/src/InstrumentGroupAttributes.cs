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
        DefaultForOption = 0x10,
        DefaultForSpot = 0x20,
        SourceBased = Group,
        DefaultUserAdded = GroupCollection
    }
}
