namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Defines types of client information sharing.
    /// </summary>
    [System.Serializable]
    public enum AccountSharingType : int
    {
        /// <summary>
        /// Client information sharing is not supported.
        /// </summary>
        None = 0,

        /// <summary>
        /// Client trades are published on the yak feed.
        /// </summary>
        TradesPublished = 1,

        // Other names the connection uses
        Normal = None,
        AllAccess = TradesPublished,
        TradingFloor = 2,
        TFLOOR = TradingFloor,
        No = None,
        ReadOnly = TradesPublished
    }
}
