/*
 * Event arguments that carry a message text, its message type and a reject reason. All three
 * values are fixed at construction.
 */
#region

using System;
using Dalneza.Mits2.Communication;

#endregion

namespace Dalneza.FrontEnd.ClientStation
{
    public class MessageEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// For messages without a rejection, the reason is set to RejectReason.None.
        /// </summary>
        public MessageEventArgs(string text, MessageType messageType)
            : this(text, RejectReason.None, messageType)
        {
        }

        public MessageEventArgs(string text, RejectReason reason, MessageType messageType)
        {
            MessageType = messageType;
            Text = text;
            Reason = reason;
        }

        #endregion

        #region Properties

        public string Text { get; private set; }
        public MessageType MessageType { get; private set; }
        public RejectReason Reason { get; private set; }

        #endregion
    }
}
