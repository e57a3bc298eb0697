namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Defines a service for replacement of missing modules in side window arrangements.
    /// Must be assigned to <see cref="ModuleHandler"/> before any module arrangement starts reloading.
    /// </summary>
    public interface IModuleReplacementService
    {
        /// <summary>
        /// Requests a replacement for a module with the name <paramref name="moduleName"/> and launch configuration <paramref name="settings"/>.
        /// </summary>
        /// <returns>The name of a replacement module or an empty string if no replacement could be found.</returns>
        string GetReplacementModule(string moduleName, ModuleSettings settings);
    }
}
