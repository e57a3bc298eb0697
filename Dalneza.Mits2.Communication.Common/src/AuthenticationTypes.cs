/*
 * Flag bits for authentication kinds; each member is a separate bit, so values can combine.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    [Serializable]
    [Flags]
    public enum AuthenticationTypes
    {
        None = 0x00,
        PublicPrivateKey = 0x01,
        OnetimePassword = 0x02,
        PasswordOnly = 0x04,
    }
}
