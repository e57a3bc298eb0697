using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Event args that are passed to the event handler. 
    /// Event type is stored in EventType.
    /// </summary>
    public class NotifyEventArgs : EventArgs
    {
        /// <summary>
        /// Data defaults to null when the event carries no extra payload.
        /// </summary>
        public NotifyEventArgs(ClientStationEvent eventType, object data = null)
        {
            EventType = eventType;
            Data = data;
        }
        
        /// <summary>
        /// Gets the type of the notify event.
        /// </summary>
        public ClientStationEvent EventType { get; private set; }

        /// <summary>
        /// Auxiliary data that can be passed along with the event.
        /// </summary>
        public object Data { get; private set; }
    }
}
