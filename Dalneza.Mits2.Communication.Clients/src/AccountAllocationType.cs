namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Defines types of allocation.
    /// </summary>
    [System.Serializable]
    public enum AccountAllocationType : int
    {
        /// <summary>
        /// Trade allocation is not supported.
        /// </summary>
        None = 0,

        /// <summary>
        /// Trade allocation is supported on order placement.
        /// </summary>
        PreAllocate = 1,

        /// <summary>
        /// Trade allocation is supported on order execution.
        /// </summary>
        TradeRestrict = 2,

        /// <summary>
        /// Trade allocation is supported on trade execution.
        /// </summary>
        PostAllocate = 4,
        Passthrough = 8,
    }
}
