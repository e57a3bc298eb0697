/*
 * These are combinable safety option bits, each a distinct power of two, so ApproveOrder |
 * ResetAmountAfterTrade gives 0x101 and each bit can be tested on its own.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    [Flags]
    [Serializable]
    public enum EnforcedTradingSafetyFlags
    {
        None                    = 0,
        ApproveOrder            = 0x01,
        ApproveOrderChange      = 0x02,
        ApproveOrderCancel      = 0x04,
        TwoClickDirectTrade     = 0x10,
        ResetAmountAfterTrade   = 0x100,
        UseZeroAsDefaultAmount  = 0x200,
    }
}
