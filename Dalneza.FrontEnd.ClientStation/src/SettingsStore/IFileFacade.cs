/*
 * File operations behind an interface: exists, delete, copy, and making a file writeable.
 */
namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
    public interface IFileFacade
    {
        bool Exists(string path);

        void Delete(string path);

        void Copy(string sourceFileName, string destFileName);

        void SetFileWriteable(string sourceFileName);
    }
}
