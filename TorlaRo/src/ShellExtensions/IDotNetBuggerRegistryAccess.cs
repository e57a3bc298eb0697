/*
 * Checks whether a registry key exists at the given path.
 */
using Microsoft.Win32;

namespace Dalneza.FrontEnd.ClientStation.ShellExtensions
{
  public interface IDotNetBuggerRegistryAccess
  {
      bool DoesKeyExists(string keyPath);
  }
}
