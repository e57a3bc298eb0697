using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Locates and registers components of a system.
    /// </summary>
    public interface IServiceLocator
    {
        /// <summary>
        /// Gets a registered object of a particular type.
        /// </summary>
        /// <exception cref="InvalidOperationException">No service registered of specified type.</exception>
        T Get<T>();
    }
}
