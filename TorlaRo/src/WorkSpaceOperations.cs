using System;
using System.Globalization;
using System.IO;
using Dalneza.FrontEnd.ClientStation.Modules;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Backups live next to the workspace: .cdt maps to .bdt, .cst to .bst, .cs2 to .bs2, matched
    /// case-insensitively.
    /// </summary>
    public class WorkSpaceOperations : IWorkSpaceOperations
    {
        /// <summary>
        /// Create backup of a workspace file. The workspace just changed extensions, keeping it filename and location.
        /// </summary>
        /// <param name="filename">Workspace filename to backup.</param>
        /// <returns>True if successful.</returns>
        public bool BackupWorkspace(string filename)
        {
            try
            {
                // Get the extension
                var ext = Path.GetExtension(filename);
                string newFilename = null;

                // Other extensions produce no backup but still return true.
                if (String.Compare(ext, ".cdt", true, CultureInfo.InvariantCulture) == 0)
                {
                    newFilename = Path.ChangeExtension(filename, ".bdt");
                }
                else if (String.Compare(ext, ".cst", true, CultureInfo.InvariantCulture) == 0)
                {
                    newFilename = Path.ChangeExtension(filename, ".bst");
                }
                else if (String.Compare(ext, ".cs2", true, CultureInfo.InvariantCulture) == 0)
                {
                    newFilename = Path.ChangeExtension(filename, ".bs2");
                }

                if (newFilename != null)
                {
                    // An old backup is replaced; the workspace is moved, not copied, so afterwards
                    // only the backup exists.
                    if (File.Exists(newFilename))
                    {
                        File.Delete(newFilename);
                    }
                    if (File.Exists(filename))
                    {
                        File.Move(filename, newFilename);
                    }
                }

                return true;

            }
            catch (Exception ex)
            {
                // Critical exceptions are passed on; other IO errors are logged and reported as
                // false.
                if (Util.IsCriticalException(ex))
                    throw;

                ClientStation.Log.Error("Failed to create a backup for workspace: \"" + filename + "\"", ex);
                return false;
            }
        }

        /// <summary>
        /// Return the backup of the file. Backup is the same name as an original with the different extension (example .bdt).
        /// </summary>
        /// <param name="filename">Workspace filename</param>
        /// <returns>Filename of backup or empty string if backup file does not exist.</returns>
        public string GetBackupFilename(string filename)
        {
            string backupFilename;
            // Get the extension
            var ext = Path.GetExtension(filename);

            if (String.Compare(ext, ".cdt", true, CultureInfo.InvariantCulture) == 0)
            {
                backupFilename = Path.ChangeExtension(filename, ".bdt");
                // An empty string means either an unknown extension or no backup on disk.
                return File.Exists(backupFilename) ? backupFilename : "";
            }
            else if (String.Compare(ext, ".cst", true, CultureInfo.InvariantCulture) == 0)
            {
                backupFilename = Path.ChangeExtension(filename, ".bst");
                return File.Exists(backupFilename) ? backupFilename : "";
            }
            else if (String.Compare(ext, ".cs2", true, CultureInfo.InvariantCulture) == 0)
            {
                backupFilename = Path.ChangeExtension(filename, ".bs2");
                return File.Exists(backupFilename) ? backupFilename : "";
            }

            return "";
        }

        /// <summary>
        /// Restores a backup of a file to the original. Need absolute path.
        /// Example:
        ///     RestoreWorkspace("C:\\TestExecutives\\Sample.cst");
        /// </summary>
        /// <param name="filename">Workspace filename.</param>
        /// <returns>True if successful.</returns>
        public bool RestoreWorkspace(string filename)
        {
            try
            {
                var newFilename = GetBackupFilename(filename);
                // Without a backup the current workspace is kept and false is returned.
                if (newFilename == String.Empty)
                {
                    return false;
                }

                if (File.Exists(filename))
                {
                    FileHelper.DeleteFile(filename);
                }

                // Moves rather than copies, so the backup is consumed by restoring.
                File.Move(newFilename, filename);
                return true;
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex))
                    throw;

                ClientStation.Log.Error("Failed to restore backup workspace for file: \"" + filename + "\"", ex);
                return false;
            }
        }
    }
}
