/*
 * Carries the state reported by StateChanged, captured when the event is queued.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    public class ConnectionManagerStateChangedEventArgs : EventArgs
    {
        public ConnectionManagerState State { get; private set; }

        public ConnectionManagerStateChangedEventArgs(ConnectionManagerState state)
        {
            State = state;
        }
    }
}
