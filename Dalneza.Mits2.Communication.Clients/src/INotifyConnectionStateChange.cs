/*
 * Single-event contract for connection state changes, inherited by IConnection and ITrade.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    public interface INotifyConnectionStateChange
    {
        event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
    }
}
