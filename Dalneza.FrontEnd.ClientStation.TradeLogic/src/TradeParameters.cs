using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The minimum set of parameters required to validate a trade
    /// </summary>
    public class TradeParameters
    {
        /// <summary>
        /// Gets or sets the amount to trade.
        /// </summary>
        public double Amount { get; set; }

        /// <summary>
        /// Gets or sets the position id to close.
        /// </summary>
        public int ClosePositionId { get; set; }

        /// <summary>
        /// Paired with ClosePositionId. It is the amount of that position being closed.
        /// </summary>
        public double ClosePositionAmount { get; set; }

        /// <summary>
        /// Gets or sets the buy/sell type.
        /// </summary>
        public BuySellType BuySell { get; set; }

        /// <summary>
        /// Gets or sets the open/close type.
        /// </summary>
        public OpenCloseType OpenClose { get; set; }

        /// <summary>
        /// Gets or sets the duration type.
        /// </summary>
        public DurationType Duration { get; set; }
    }
}
