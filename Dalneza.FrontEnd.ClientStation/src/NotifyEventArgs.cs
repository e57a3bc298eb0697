/*
 * Event arguments that pair a ClientStationEvent value with an optional payload object; both are
 * set once in a constructor and then exposed only through read-only properties.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public class NotifyEventArgs : EventArgs
    {
        private readonly ClientStationEvent _eventType;

        private readonly object _data;

        public NotifyEventArgs(ClientStationEvent eventType)
        {
            _eventType = eventType;
            _data = null;
        }

        public NotifyEventArgs(ClientStationEvent eventType, object data)
        {
            _eventType = eventType;
            _data = data;
        }

        public ClientStationEvent EventType
        {
            get { return _eventType; }
        }

        /// <summary>
        /// Returns null when the single-argument constructor was used, so receivers should check
        /// for null before casting.
        /// </summary>
        public object Data
        {
            get { return _data; }
        }
    }
}
