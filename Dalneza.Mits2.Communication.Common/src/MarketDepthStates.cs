using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Market depth (L2) state of a trade: an enabled bit (1) combined with an access right bit (2).
    /// Travels as one byte in TradeData.
    /// </summary>
    [Serializable]
    public enum MarketDepthStates : byte
    {
        NoAccess = 0,
        None = NoAccess,
        NotRequested = NoAccess,
        Unsupported = NoAccess,
        L2Enabled = 1,
        Requested = L2Enabled,
        Supported = L2Enabled,
        L2DisabledAccess = 2,
        L2Access = L2Enabled | L2DisabledAccess,
    }
}
