/*
 * Event data wrapping one ServerEventMessage in a readonly field, set at construction and exposed
 * unchanged through the Message getter.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    [System.Serializable]
    public class ServerEventMessageEventArgs : System.EventArgs
    {
        private readonly ServerEventMessage _message;

        public ServerEventMessageEventArgs(ServerEventMessage message)
        {
            _message = message;
        }

        public ServerEventMessage Message
        {
            get { return _message; }
        }
    }
}
