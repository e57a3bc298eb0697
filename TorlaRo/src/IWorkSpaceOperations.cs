/*
 * Declares workspace backup and restore by file name, plus backup-name lookup.
 */
namespace Dalneza.FrontEnd.ClientStation
{
  public interface IWorkSpaceOperations
  {
    bool BackupWorkspace(string filename);

    string GetBackupFilename(string filename);

    bool RestoreWorkspace(string filename);
  }
}
