using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// ApproveOrderInteractions is 7, the three approval bits. Bits 3, 5 to 7 and above 10 are
    /// unused.
    /// </summary>
    [Flags]
    public enum TradingSafetyFlags
    {
        /// <summary>
        /// None means no approvals and no quick trade.
        /// </summary>
        None = 0,
        ApproveOrder = 1,
        ApproveOrderChange = 2,
        ApproveOrderCancel = 4,
        ApproveOrderInteractions = ApproveOrder | ApproveOrderChange | ApproveOrderCancel,
        EnableQuickTrade = 16,
        ResetAfterTrade = 256,
        UseZeroAsDefaultAmount = 512,
        EnableOrderInteractions = 1024
    }
}
