/*
 * Hands out named loggers, and further managers derived by appending a name.
 */
namespace Dalneza.FrontEnd.ClientStation
{
    public interface ILogManager
    {
        ILog GetLogger(string name);
        string BaseName { get; }
        ILogManager GetLogManager(string appendName);
    }
}
