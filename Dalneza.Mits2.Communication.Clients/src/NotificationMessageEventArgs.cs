/*
 * Event data wrapping one NotificationMessage, stored in a readonly field at construction and
 * returned unchanged by the Message getter.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    [System.Serializable]
    public class NotificationMessageEventArgs : System.EventArgs
    {
        private readonly NotificationMessage _message;

        public NotificationMessageEventArgs(NotificationMessage message)
        {
            _message = message;
        }

        public NotificationMessage Message
        {
            get { return _message; }
        }
    }
}
