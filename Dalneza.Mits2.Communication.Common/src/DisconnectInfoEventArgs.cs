using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Additional information about a disconnect information.
    /// </summary>
    public sealed class DisconnectInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DisconnectInfoEventArgs"/> class
        /// with the specified information text.
        /// </summary>
        /// <param name="text">The information text.</param>
        public DisconnectInfoEventArgs(string text)
        {
            // Stored as given, null included. Unlike most sibling event args, this class is not
            // marked Serializable.
            Text = text;
        }

        /// <summary>
        /// Gets the information text.
        /// </summary>
        public string Text { get; private set; }
    }
}
