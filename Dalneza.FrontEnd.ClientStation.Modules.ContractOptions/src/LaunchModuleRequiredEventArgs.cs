using System;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Asks the hosting module to launch a module, since a view model does not launch modules itself.
    /// </summary>
    public class LaunchModuleRequiredEventArgs : EventArgs
    {
        public LaunchModuleRequiredEventArgs(string moduleName, ModuleParameters moduleParameters, LaunchState launchState)
        {
            ModuleName = moduleName;
            ModuleParameters = moduleParameters;
            LaunchState = launchState;
        }

        public string ModuleName { get; private set; }

        public ModuleParameters ModuleParameters { get; private set; }

        public LaunchState LaunchState { get; private set; }
    }
}
