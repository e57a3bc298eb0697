using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>An api that provides synchronous access to an Option cache with option chain data.</summary>
    /// <remarks>
    /// This api is instansiated by the ReferentialDatacache.cs.
    /// </remarks> 
    public interface ITimeOutOptionCache : IOptionCache, ISynchronousOptionCache
    {
        /// <summary>
        /// Raised when a synchronous request gives up waiting for the server.
        /// </summary>
        event EventHandler RequestTimedOut;
    }
}
