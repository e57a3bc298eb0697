/*
 * Exchanges chat text over a connection as UTF-16 message bodies: TreatMessage decodes incoming
 * ChatReceived messages and raises the ChatReceived event, while Send encodes text and sends it
 * under the same message type.
 */
using System;
using System.Text;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    internal class Chat : ConnectionSubObject, IChat, IDisposable
    {
        public Chat(IConnectionInternal connection)
            : base(connection)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the event drops every subscriber, so disposal releases the references
                // to their handlers.
                ChatReceived = null;
            }

            base.Dispose(disposing);
        }

        public override bool IsMessageTypeSupported(MessageTypes type)
        {
            if( type == MessageTypes.ChatReceived )
            {
                return true;
            }
            return false;
        }

        public override bool TreatMessage(MitsMessage message)
        {
            if( !IsMessageTypeSupported(message.Type))
            {
                return false;
            }

            // Bodies under two bytes are rejected; otherwise the last two bytes are left unread,
            // so a 6-byte body decodes 4 bytes, which is two UTF-16 characters.
            if( message.Body.Length < 2)
            {
                return false;
            }

            var bytes = new byte[message.Body.Length - 2];
            message.Body.Read(bytes, 0, bytes.Length);

            RaiseChatReceived(Encoding.Unicode.GetString(bytes, 0, bytes.Length));

            return true;
        }

        public event EventHandler<ChatReceivedEventArgs> ChatReceived = null;

        public bool Send(string text)
        {
            CheckState();

            // Capacity is two bytes per UTF-16 code unit plus two; for example, "hi" gives 6,
            // while 4 bytes are written.
            var msgStream = new MsgStream(text.Length * 2 + 2);
            msgStream.WriteStream(Encoding.Unicode.GetBytes(text));

            return Send(MessageTypes.ChatReceived, (byte[])msgStream);
        }

        protected void RaiseChatReceived(string chatText)
        {
            RaiseConnectionEvent(ChatReceived, new ChatReceivedEventArgs(chatText), "Chat.ChatReceived");
        }
    }
}
