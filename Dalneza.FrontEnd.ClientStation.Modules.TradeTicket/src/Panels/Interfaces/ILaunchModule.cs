/*
 * Raises an event that asks for a module to be launched.
 */
using System;


namespace Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces
{
    public interface ILaunchModule
    {
        event EventHandler<ModuleLaunchEventArgs> ModuleLaunchRequired;
    }
}
