namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Defines constants that identify the status of an exchange.
    /// </summary>
    public enum ExchangeTradeState
    {
        /// <summary>
        /// Indicates the default status.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Indicates that the exchange trade status is automated trading.
        /// </summary>
        AutomatedTrading = 1,

        /// <summary>
        /// Indicates that the exchange trade status is closed.
        /// </summary>
        Closed = 2,

        /// <summary>
        /// Indicates that the exchange trade status is call auction trading.
        /// </summary>
        CallAuctionTrading = 3,

        /// <summary>
        /// Indicates that the exchange trade status is break.
        /// </summary>
        Break = 4,

        /// <summary>
        /// Indicates that the exchange trade status is pit trading.
        /// </summary>
        PitTrading = 5,

        /// <summary>
        /// Indicates that the exchange trade status is post trading.
        /// </summary>
        PostTrading = 6,

        /// <summary>
        /// Indicates that the exchange trade status is pre trading.
        /// </summary>
        PreTrading = 7,

        /// <summary>
        /// Indicates that the exchange trade status is post automated trading.
        /// </summary>
        PostAutomatedTrading = 8,

        /// <summary>
        /// Indicates that the exchange trade status is pre automated trading.
        /// </summary>
        PreAutomatedTrading = 9,

        /// <summary>
        /// Indicates that the exchange trade status is suspended.
        /// </summary>
        Suspended = 10,

        /// <summary>
        /// Indicates that the exchange trade status is halt.
        /// </summary>
        Halt = 11,

        /// <summary>
        /// Indicates that the exchange trade status is auction.
        /// </summary>
        Auction = 12,
    }
}
