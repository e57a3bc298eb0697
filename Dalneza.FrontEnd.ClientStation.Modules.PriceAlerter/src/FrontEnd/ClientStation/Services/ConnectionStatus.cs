/*
 * The service connection has two states, online and offline, and nothing in between.
 */
namespace Dalneza.FrontEnd.ClientStation.Services
{
    public enum ConnectionStatus
    {
        Online,
        Offline
    }
}
