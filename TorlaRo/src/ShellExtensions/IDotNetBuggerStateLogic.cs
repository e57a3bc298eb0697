/*
 * Declares one yes/no query, IsDotNet462Installed, for code that needs only that answer.
 */
namespace Dalneza.FrontEnd.ClientStation.ShellExtensions
{
  public interface IDotNetBuggerStateLogic
  {
    bool IsDotNet462Installed();
  }
}
