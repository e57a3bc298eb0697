using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// An extended force info flagged as a server event. Its text is XML, and MessageSubtype is the
    /// "type" attribute of its msg element (see <see cref="ServerMessageEventSubtypes"/>).
    /// </summary>
    [Serializable]
    public class ServerEventMessage : NotificationMessage
    {
        public ServerEventMessage(NotificationMessageTypes messageType, string messageSubtype, int messageId,
            int userId, int clientId, int orderId, string accountId, string time, string text)
            : base(messageType, messageId, userId, clientId, orderId, accountId, time, text, 0)
        {
            MessageSubtype = messageSubtype;
        }

        public string MessageSubtype { get; private set; }
    }
}
