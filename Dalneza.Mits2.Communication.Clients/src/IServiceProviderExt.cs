using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>An extension interface for the ServiceProvider that lets users query the service provider by both generic and type parameters.</summary>
    public interface IServiceProviderExt : IServiceProvider
    {
        /// <summary>Returns a service of type T.</summary> 
        /// <typeparam name="T">The type of service to return.</typeparam>
        T GetService<T>() where T : class;
    }
}
