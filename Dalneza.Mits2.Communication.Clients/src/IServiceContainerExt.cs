using System;
using System.ComponentModel.Design;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>A container service that supports services with different lifetime.</summary>
    public interface IServiceContainerExt : IServiceContainer
    {
        /// <summary>Adds a service of the specified type to the service container.</summary>
        /// <param name="serviceInstance">An instance of the service to add. This object must implement or inherit from the type indicated by the serviceType parameter.</param>
        /// <param name="promote">true to promote this request to any parent service containers; otherwise, false.</param>
        /// <param name="lifetime">The lifetime (singleton or transient) of the service object. </param> 
        /// <typeparam name="T">The type of service to add.</typeparam>
        void AddService<T>(object serviceInstance, bool promote, ServiceLifetime lifetime) where T : class;

        /// <summary>Adds the specified service to the service container, and optionally promotes the service to parent service containers.</summary>
        /// <param name="callback">A callback object that is used to create the service. This allows a service to be declared as available, but delays creation of the object until the service is requested.</param>
        /// <param name="promote">true to promote this request to any parent service containers; otherwise, false.</param>
        /// <param name="lifetime">The lifetime (singleton or transient) of the service object. </param>
        /// <typeparam name="T">The type of service to add.</typeparam>
        void AddService<T>(ServiceCreatorCallback callback, bool promote = false, ServiceLifetime lifetime = ServiceLifetime.Session) where T : class;

        /// <summary>Adds the specified service to the service container.</summary>
        /// <param name="serviceType">The type of service to add.</param>
        /// <param name="serviceInstance">An instance of the service type to add. This object must implement or inherit from the type indicated by the serviceType parameter.</param>
        /// <param name="promote">true to promote this request to any parent service containers; otherwise, false.</param>
        /// <param name="lifetime">The lifetime (singleton or transient) of the service object. </param> 
        void AddService(Type serviceType, object serviceInstance, bool promote, ServiceLifetime lifetime);

        /// <summary>Adds the specified service to the service container, and optionally promotes the service to any parent service containers.</summary>
        /// <param name="serviceType">The type of service to add.</param>
        /// <param name="callback">A callback object that is used to create the service. This allows a service to be declared as available, but delays creation of the object until the service is requested.</param>
        /// <param name="promote">true to promote this request to any parent service containers; otherwise, false.</param>
        /// <param name="lifetime">The lifetime (singleton or transient) of the service object. </param> 
        void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote, ServiceLifetime lifetime);
    }
}
