using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication.Enums
{
    /// <summary>
    /// Used to describe a contract option.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
    [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "SubTypes")]
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum ContractOptionMessageSubTypes:byte
    {
        /// <summary>
        /// No subtypes are defined.
        /// </summary>
        ContractOptionNone=0,

        /// <summary>
        /// This Message contains a ContractOption Root Expansion Message
        /// </summary>
        ContractOptionRootExpansion=1,

        /// <summary>
        /// This Message contains a ContractOption Tradable Roots Expansion Message
        /// </summary>
        ContractOptionTradableRoots = 2,
        RequestByOptionRootId = ContractOptionRootExpansion,
    }
}
