using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces
{
    /// <summary>
    /// Provides data for the ModuleLaunch event.
    /// </summary>
    public class ModuleLaunchEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the name of the module to be launched.
        /// </summary>
        public string ModuleName { get; private set; }

        /// <summary>
        /// Gets the parameters to be passed to the module.
        /// </summary>
        public ModuleParameters Parameters { get; private set; }

        /// <summary>
        /// How the module should be launched; the single-argument constructor uses LaunchState.New.
        /// </summary>
        public LaunchState LaunchState { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleLaunchEventArgs"/> class.
        /// </summary>
        /// <param name="moduleName">The name of the module (panel) to be launched.</param>
        public ModuleLaunchEventArgs(string moduleName)
            : this(moduleName, null, LaunchState.New)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleLaunchEventArgs"/> class.
        /// </summary>
        /// <param name="moduleName">The name of the module (panel) to be launched.</param>
        /// <param name="parameters">The parameters to be passed to the module.</param>
        public ModuleLaunchEventArgs(string moduleName, ModuleParameters parameters, LaunchState launchState)
        {
            // Null and empty names are both rejected, and both raise ArgumentNullException.
            // Parameters may be null, as the single-argument constructor passes.
            if (string.IsNullOrEmpty(moduleName))
            {
                throw new ArgumentNullException("moduleName");
            }

            ModuleName = moduleName;
            Parameters = parameters;
            LaunchState = launchState;
        }
    }
}
