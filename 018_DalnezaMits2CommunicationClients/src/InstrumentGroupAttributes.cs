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

        // Further names the ClientStation framework (012) uses; the aliases share the value of
        // the member they name, the others have values of their own.
        DefaultForOption = 0x10,
        DefaultForSpot = 0x20,
        DefaultUserAdded = 0x40,
        SourceBased = 0x80,
    }
}
