using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Encapsulates the chat functionality.
    /// </summary>
    public interface IChat : IDisposable
    {
        #region Public functions

        /// <summary>
        /// Sends the text for chatting.
        /// </summary>
        /// <param name="text">Text of the message</param>
        /// <returns>true if command was sent successfully</returns>
        bool Send(string text);

        #endregion
        #region Events

        /// <summary>
        /// This event is fired when the client receives a response to a Send command.
        /// </summary>
        event EventHandler<ChatReceivedEventArgs> ChatReceived;

        #endregion
    }
}
