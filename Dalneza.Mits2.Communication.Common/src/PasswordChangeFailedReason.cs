/*
 * Outcome codes of a password change. None (0), the value of an unset field, is distinct from OK
 * (1), and codes 2 to 5 name the reasons.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
    [Serializable]
    public enum PasswordChangeFailedReason
    {
        None            = 0,
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "OK")]
        OK              = 1, // no error
        ComplexityError = 2,
        RecentlyChanged = 3,
        ReuseError      = 4,
        GeneralError    = 5,
    }
}
