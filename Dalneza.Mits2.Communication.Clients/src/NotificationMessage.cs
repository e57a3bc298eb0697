using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// A message pushed by the server for the user: a trade confirmation, a plain or extended force
    /// info (notifications, margin calls, broadcasts) or a client response command. MessageType
    /// holds the <see cref="NotificationMessageTypes"/> flags the Is... properties test; messages
    /// with the confirmable flag are acknowledged through IConnectionControl.NotificationMessageSeen.
    /// </summary>
    [Serializable]
    public class NotificationMessage
    {
        protected NotificationMessage()
        {
            AccountId = "";
            Time = "";
            Text = "";
            MessageTime = DateTime.MinValue;
            ReceivedTime = DateTime.Now;
        }

        /// <summary>
        /// Copies every field of the given message, its received time included.
        /// </summary>
        public NotificationMessage(NotificationMessage message)
        {
            MessageType = message.MessageType;
            MessageId = message.MessageId;
            PublishId = message.PublishId;
            UserId = message.UserId;
            ClientId = message.ClientId;
            OrderId = message.OrderId;
            AccountId = message.AccountId;
            Time = message.Time;
            Text = message.Text;
            Command = message.Command;
            CommandType = message.CommandType;
            Url = message.Url;
            MessageTime = message.MessageTime;
            ReceivedTime = message.ReceivedTime;
        }

        /// <summary>
        /// A trade confirmation for an order.
        /// </summary>
        public NotificationMessage(string accountId, int orderId, string confirmation, int messageId = 0,
            long publishId = 0, DateTime? messageTime = null)
            : this()
        {
            MessageType = NotificationMessageTypes.TradeConfirmation;
            AccountId = accountId;
            OrderId = orderId;
            Text = confirmation;
            MessageId = messageId;
            PublishId = publishId;
            MessageTime = messageTime ?? DateTime.MinValue;
        }

        /// <summary>
        /// A plain force info: a text, or the address of a web page when webPageUrl is set.
        /// </summary>
        public NotificationMessage(string text, bool webPageUrl, DateTime messageTime)
            : this()
        {
            MessageType = webPageUrl ? NotificationMessageTypes.IsUrl : NotificationMessageTypes.None;
            Text = text;
            MessageTime = messageTime;
        }

        /// <summary>
        /// An extended force info; client responses also carry their command, its type and url.
        /// </summary>
        public NotificationMessage(NotificationMessageTypes messageType, int messageId, int userId, int clientId,
            int orderId, string accountId, string time, string text, long publishId, string command = null,
            ClientResponseCommandType commandType = ClientResponseCommandType.None, string url = null,
            DateTime? messageTime = null)
            : this()
        {
            MessageType = messageType;
            MessageId = messageId;
            UserId = userId;
            ClientId = clientId;
            OrderId = orderId;
            AccountId = accountId;
            Time = time;
            Text = text;
            PublishId = publishId;
            Command = command;
            CommandType = commandType;
            Url = url;
            MessageTime = messageTime ?? DateTime.MinValue;
        }

        public NotificationMessageTypes MessageType { get; private set; }
        public int MessageId { get; private set; }
        public long PublishId { get; private set; }
        public int UserId { get; private set; }
        public int ClientId { get; private set; }
        public int OrderId { get; private set; }
        public string AccountId { get; private set; }

        /// <summary>
        /// The server's time text; sent back unchanged when the message is confirmed.
        /// </summary>
        public string Time { get; private set; }
        public string Text { get; private set; }

        /// <summary>
        /// When the server published the message; DateTime.MinValue when it sent no time.
        /// </summary>
        public DateTime MessageTime { get; private set; }

        /// <summary>
        /// Local time the message was created on receipt.
        /// </summary>
        public DateTime ReceivedTime { get; private set; }

        public string Command { get; private set; }
        public ClientResponseCommandType CommandType { get; private set; }
        public string Url { get; private set; }

        public bool IsConfirmationRequired { get { return HasFlag(NotificationMessageTypes.IsConfirmable); } }
        public bool IsWarning { get { return HasFlag(NotificationMessageTypes.Warning); } }
        public bool IsTradeConfirmation { get { return HasFlag(NotificationMessageTypes.Trade); } }
        public bool IsMarginCall { get { return HasFlag(NotificationMessageTypes.Margin); } }
        public bool IsClientResponse { get { return HasFlag(NotificationMessageTypes.ClientResponse); } }
        public bool IsBlocking { get { return HasFlag(NotificationMessageTypes.Blocking); } }

        /// <summary>
        /// Records whether the module a client response names was found: it is then opened as a
        /// module, otherwise the response is invalid.
        /// </summary>
        public void Resolve(bool found)
        {
            CommandType = found ? ClientResponseCommandType.Module : ClientResponseCommandType.Invalid;
        }

        private bool HasFlag(NotificationMessageTypes flag)
        {
            return (MessageType & flag) == flag;
        }

        /// <summary>
        /// Messages are equal when type, id, account, order and text agree, so a message the
        /// server sends twice is recognised.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as NotificationMessage;
            return other != null && MessageType == other.MessageType && MessageId == other.MessageId &&
                   AccountId == other.AccountId && OrderId == other.OrderId && Text == other.Text;
        }

        public override int GetHashCode()
        {
            return MessageId ^ OrderId ^ (Text ?? "").GetHashCode();
        }
    }
}
