using System;

namespace Dalneza.FrontEnd.ClientStation.ShellExtensions
{
    public static class DotNetEnvironmentManager
    {
        private const string DotNetCheckKey = @"Software\Microsoft\NET Framework Setup\NDP\v4\Full";

        /// <summary>
        /// Determines if the client is running under .NET 4.0 or higher
        /// </summary>
        public static bool UsingDotNet4ClrOrHigher => Environment.Version.Major >= 4;

        /// <summary>
        /// Helper to check what flavor of .NET the client has installed at the time of access
        /// </summary>
        public static bool IsFullDotNet4Installed => _registryAccess.DoesKeyExists(DotNetCheckKey);

        private static IDotNetBuggerRegistryAccess _registryAccess = new DotNetBuggerRegistryAccess();
    }
}
