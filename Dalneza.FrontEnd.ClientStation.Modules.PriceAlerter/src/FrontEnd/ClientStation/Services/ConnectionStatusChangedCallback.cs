/*
 * Delegate that reports a new connection status along with a service method name.
 */
namespace Dalneza.FrontEnd.ClientStation.Services
{
    public delegate void ConnectionStatusChangedCallback(ConnectionStatus connectionStatus, string serviceMethodName);
}
