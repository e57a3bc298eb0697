namespace Dalneza.FrontEnd.ClientStation.Modules.Common.Exceptions
{
    using System;

    /// <summary>
    /// The message is always Strings.OfflineModeMessage, the text the info bar shows when offline.
    /// </summary>
    [Serializable]
    public class OfflineModeException : CommunicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineModeException"/> class.
        /// </summary>
        public OfflineModeException()
            : base(Strings.OfflineModeMessage)
        {
        }
    }
}
