using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The shell's service container: services by type, each with a lifetime, terminated in
    /// reverse creation order.
    /// </summary>
    public interface IClientStationServices : IServiceContainerExt, IServiceProviderExt
    {
        /// <summary>
        /// Disposes the session services, or all services when <paramref name="allServices"/> is true.
        /// </summary>
        void TerminateServices(bool allServices);

        void TerminateService(Type serviceType);
    }
}
