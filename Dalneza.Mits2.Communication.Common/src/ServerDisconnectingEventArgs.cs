using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Additional information about a server disconnecting event.
    /// </summary>
    [Serializable]
    public sealed class ServerDisconnectingEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerDisconnectingEventArgs"/> class
        /// with the specified reason for disconnecting and disconnect description.
        /// </summary>
        /// <param name="reason">The reason for disconnecting.</param>
        /// <param name="text">The disconnect description.</param>
        public ServerDisconnectingEventArgs(DisconnectReason reason, string text)
        {
            // Neither value is checked. Text may be null, so handlers must allow for a null Text.
            Reason = reason;
            Text = text;
        }

        /// <summary>
        /// Gets the reason for disconnecting.
        /// </summary>
        public DisconnectReason Reason { get; private set; }

        /// <summary>
        /// Gets the disconnect description.
        /// </summary>
        public string Text { get; private set; }
    }
}
