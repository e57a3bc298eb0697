/*
 * Bit flags that a module combines with | to state which launch parameters it accepts and what it
 * needs to be offered. Each member owns one bit from 0x1 up to 0x80000000, and several names are
 * aliases sharing a bit, so testing either name of a pair gives the same answer.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Flags telling which launch parameters a module accepts and what it requires
    /// (ModuleInfo.CompatibleParams).
    /// </summary>
    [Flags]
    public enum CompatibleParameters
    {
        None = 0,
        /// <summary>
        /// No requirements for the module to fit.
        /// </summary>
        N0_RequirementsForModuleToFit = None,
        Instrument = 0x1,
        /// <summary>
        /// Aliases such as this, COMPAT_ACCOUNT, QuantityParameter and Tradable add no new bit.
        /// </summary>
        InstrumentParameter = Instrument,
        Account = 0x2,
        COMPAT_ACCOUNT = Account,
        Amount = 0x4,
        QuantityParameter = Amount,
        Price = 0x8,
        BuySell = 0x10,
        OpenClose = 0x20,
        OrderType = 0x40,
        OrderId = 0x80,
        PositionId = 0x100,
        ClientId = 0x200,
        ContractId = 0x400,
        Strategy = 0x800,
        TradeMakerId = 0x1000,
        AccountType = 0x2000,
        Instrument2 = 0x4000,
        ClientAccount = 0x8000,
        ClientAccount2 = 0x10000,
        Client = 0x20000,
        AccountRequired = 0x40000,
        TradableRequired = 0x80000,
        Tradable = TradableRequired,
        InMitsRequired = 0x100000,
        AllowNoInstrument = 0x200000,
        ExcludeForexOptionStrategy = 0x400000,
        ExcludeNoAdminPerm = 0x800000,
        ExcludeValidInstrument = 0x1000000,
        RequiresLogin = 0x2000000,
        NoExplicitLogin = 0x4000000,
        PreferLogin = 0x8000000,
        Hidden = 0x10000000,
        DataNeeded_Instrument_EnablesOnlyAtToolbarLinking = 0x20000000,
        DataNeeded_Instrument_EnablesOnlyAtAccountLinking = 0x40000000,
        /// <summary>
        /// 0x80000000 is beyond int.MaxValue, so it is cast unchecked; the result is int.MinValue,
        /// the sign bit.
        /// </summary>
        DataNeeded_Account_EnablesOnlyAtDirectLaunch = unchecked((int)0x80000000),
        /// <summary>
        /// ~0 is -1: all 32 bits set, including bits that no named member uses.
        /// </summary>
        All = ~None
    }
}
