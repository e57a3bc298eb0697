/*
 * Service lifetime kinds; Transient is another name for External.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public enum ServiceLifetime
    {
        Session,
        Application,
        External,
        Transient = External
    }
}
