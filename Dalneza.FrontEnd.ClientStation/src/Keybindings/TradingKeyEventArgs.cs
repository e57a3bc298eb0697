namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    using System;

    /// <summary>
    /// Represents the arguments of the key related event.
    /// </summary>
    public class TradingKeyEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        public TradingKey Key { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TradingKeyEventArgs"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public TradingKeyEventArgs(TradingKey key)
        {
            // The key is fixed at construction; the private setter keeps handlers from swapping it
            // while the event is being raised.
            Key = key;
        }
    }
}
