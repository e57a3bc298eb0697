using System.Collections.Generic;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Object keeping track of the set of modules local to the OS, or Client Station instance, running.
    /// </summary>
    public interface IModuleHandler
    {
        /// <summary>
        /// Updates the info in <paramref name="filesToUpdate"/>, <paramref name="mustUpdate"/>, <paramref name="forceRestart"/>, and <paramref name="filesToSilentUpdate"/> if any modules or files outside of the module subsystem need to be updated.
        /// </summary>
        bool GetFileUpdateInfo(out int filesToUpdate, out bool mustUpdate, out bool forceRestart, out int filesToSilentUpdate);
        /// <summary>
        /// Returns the <see cref="ModuleItem"/> with the specified <paramref name="id"/>.
        /// </summary>
        ModuleItem GetModuleItem(int id);
        /// <summary>
        /// Returns the <see cref="ModuleItem"/> with the specified <paramref name="moduleName"/>.
        /// </summary>
        ModuleItem GetModuleItem(string moduleName, bool logIfMissing = true, ModuleSettings settings = null, bool lookForReplacement = true);
        /// <summary>
        /// Returns the <see cref="ModuleItem"/> with the specified <paramref name="fileName"/> (an OS-level file path).
        /// </summary>
        ModuleItem GetModuleItemFromFilename(string fileName);
        /// <summary>
        /// Returns whether or not a specified <paramref name="fileName"/> (OS-level file path) is currently in use by a module item.
        /// </summary>
        bool IsFilenamePresent(string fileName);
        /// <summary>
        /// Gets all modules loaded into the module handler.
        /// </summary>
        ICollection<ModuleItem> Modules { get; }
        /// <summary>
        /// Gets the same modules as <see cref="Modules"/>, but in a readonly collection.
        /// </summary>
        ICollection<IDownloadableFile> ModuleFiles { get; }
        /// <summary>
        /// Returns whether or not a the version handler should be used for a module (not in use currently).
        /// </summary>
        bool ShouldUseVersionHandler(IDownloadableFile moduleItem);

        /// <summary>
        /// Updates version info and loads items not present in previous cache.
        /// </summary>
        void UpdateLocalVersionInfo();
        /// <summary>
        /// Updates the local modules based on the content of the local modules configuration file.
        /// </summary>
        void UpdateLocalCacheState();

        /// <summary>
        /// True if any modules or files outside the module subsystem are in need of an update.
        /// </summary>
        bool IsFilesInNeedOfAnUpdate { get; }
    }
}
