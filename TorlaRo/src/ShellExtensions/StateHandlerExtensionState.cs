/*
 * Bundles the shell state, shell settings, server connection and module handler passed to each
 * state-handler extension. The constructor throws ArgumentNullException for any null argument, and
 * the properties have private setters. After construction, all four references are therefore
 * non-null and cannot be reassigned from outside. The referenced objects can still change:
 * extensions update ShellState flags through this object.
 */
using System;

using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.ShellExtensions
{
    internal class StateHandlerExtensionState
    {
        public ShellState ShellState { get; private set; }

        public IShellSettings ShellSettings { get; private set; }

        public IConnectionControl ServerConnection { get; private set; }

        public IModuleHandler ModuleHandler { get; private set; }

        public StateHandlerExtensionState(ShellState shellState, IShellSettings shellSettings, IConnectionControl serverConnection, IModuleHandler moduleHandler)
        {
            if (shellState == null)
            {
                throw new ArgumentNullException(nameof(shellState));
            }

            if (shellSettings == null)
            {
                throw new ArgumentNullException(nameof(shellSettings));
            }

            if (serverConnection == null)
            {
                throw new ArgumentNullException(nameof(serverConnection));
            }

            if (moduleHandler == null)
            {
                throw new ArgumentNullException(nameof(moduleHandler));
            }

            ShellState = shellState;
            ShellSettings = shellSettings;
            ServerConnection = serverConnection;
            ModuleHandler = moduleHandler;
        }
    }
}
