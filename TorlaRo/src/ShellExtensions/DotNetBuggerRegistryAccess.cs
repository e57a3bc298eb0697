/*
 * Checks whether a registry key exists under HKEY_LOCAL_MACHINE. The parameterless constructor
 * uses the application's shared log; the other constructor accepts any ILog.
 */
using System.Security;

using log4net;

using Microsoft.Win32;

namespace Dalneza.FrontEnd.ClientStation.ShellExtensions
{
    internal class DotNetBuggerRegistryAccess : IDotNetBuggerRegistryAccess
    {
        private readonly ILog _log;

        public DotNetBuggerRegistryAccess() : this(ClientStation.Log)
        {
        }

        public DotNetBuggerRegistryAccess(ILog log)
        {
            _log = log;
        }

        public bool DoesKeyExists(string keyPath)
        {
            try
            {
                // OpenSubKey returns null when the key is missing; an opened key is disposed by
                // the using block.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        return true;
                    }
                }
            }
            catch (SecurityException e)
            {
                // Only SecurityException is caught. It is logged and reported as false; other
                // exceptions propagate.
                _log.Error("DoesKeyExists() - failed to check for the following registry key: " + keyPath, e);
            }

            return false;
        }
    }
}
