using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Defines constants that identify the position lock reason.
    /// </summary>
    [Serializable]
    public enum PositionLockReason
    {
        /// <summary>
        /// Zero is the default for an uninitialised value.
        /// </summary>
        None = 0,
        DrawnBond = 1,
        RedemptionRequestPending = 2,
        Redemption = DrawnBond,
    }
}
