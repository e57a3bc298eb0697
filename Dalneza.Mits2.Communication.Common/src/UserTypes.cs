using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Translation of some elements in the IDL file.<br/>
    /// IDL file is ms/mt/mtmessages.h
    /// </summary>
    [Serializable]

    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
    public enum UserTypes
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,

        /// <summary>
        /// Mitross1 Client (not GETTEX).
        /// </summary>
        [ComAliasName("ClmUserClient")]
        UserClient = 1,
        Client = UserClient,
        NonBroker = UserClient,
    }
}
