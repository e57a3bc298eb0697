/*
 * Declares module properties that can compare themselves against another properties object.
 */
using Dalneza.FrontEnd.ClientStation.Module;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IModulePropertiesBase : IModuleProperties
    {
        bool AreEqual(ModulePropertiesBase properties);
    }
}
