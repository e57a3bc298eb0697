/*
 * Reports a module's minimum and preferred size, and whether it can be resized.
 */
namespace Dalneza.FrontEnd.ClientStation.Module
{
    public interface IModuleView
    {
        ModuleSize ModuleMinimumSize { get; }
        ModuleSize ModulePreferredSize { get; }
        bool ModuleResizable { get; }
    }
}
