using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Describes an updatable file.
    /// </summary>
    /// <remarks>
    /// The version object represents the version installed locally on the hard disk.
    /// </remarks>
    public interface IDownloadableFile
    {
        /// <summary>
        /// The module type this file belongs to.
        /// </summary>
        ClientModuleType ModuleTypeId { get; }

        /// <summary>
        /// The directory path of the file relative to the downloadable root directory.
        /// </summary>
        /// <remarks>
        /// The relative path is part of the local and remote path:
        /// The structure is identical both on the local host or and remote host.
        /// </remarks>
        string SubPath { get; }
        /// <summary>
        /// The file name to check for.
        /// </summary>
        string FileName { get; }
        /// <summary>
        /// The relative path plus file name of the file relative to the downloadable directory.
        /// </summary>
        /// <remarks>
        /// The relative path is part of the local and remote path:
        /// The structure is identical both on the local host or and remote host.
        /// </remarks>
        string RelativeFileName {get;}
        /// <summary>
        /// The root path that points to the downloadable folder in the installation.
        /// </summary>
        /// <remarks>
        /// The root path is used to locate the file when doing a local file check.
        /// </remarks>
        string RootPath {get;}
        /// <summary>
        /// The relative file path of the file within the installation directory.
        /// </summary>
        /// <remarks>
        /// This value is the same as the RelativeFileName, except that Forward Slash characters are converted to Back Slash, if present.
        /// </remarks>
        string InstallFileName { get; }
        /// <summary>
        /// The relative file path of the file within the download directory.
        /// </summary>
        /// <remarks>
        /// This value is identical to the RelativeFileName, but depends on the current software architecture.
        /// </remarks>
        string DownloadFileName { get; }
        /// <summary>
        /// The local version of the file installed on the disk.
        /// </summary>
        Version LocalVersion { get; set; }
        /// <summary>
        /// The newest version available on the server to download.
        /// </summary>
        /// <remarks>
        /// When a newer version is available it will make upgrading necessary and
        /// the local (old) file will be renamed for later deletion.
        /// </remarks>
        Version LatestVersion { get; }
        /// <summary>
        /// Indicates that this is a debug version of the file and must NOT be overwritten.
        /// </summary>
        /// <remarks>
        /// A debug version of an executable file is more meaningful if it contains debug symbols,
        /// which in turn make this file exceptionally larger than normal.
        /// </remarks>
        bool IsDebugVersion { get;set; }
        /// <summary>
        /// The readable name of the module. Can be used for e.g. a module listing.
        /// If not available the <see cref="FileName"/> will be used.
        /// </summary>
        string ModuleName { get; }
        /// <summary>
        /// The readable name to be displayed during UI interaction. Should be user friendly.
        /// </summary>
        string DisplayName { get; }
        /// <summary>
        /// Returns the file hash of the file packed into the zip archive.
        /// </summary>
        string HashCode { get; }

        /// <summary>
        /// Settable, so the update process can move the file through its states.
        /// </summary>
        FileState FileState { get; set; }

        /// <summary>
        /// If the file is on the cache.
        /// </summary>
        bool FileIsInCache { get; set; }

        /// <summary>
        /// Indicates if the file is required to be updated.
        /// </summary>
        bool IsUpdateRequired { get; }
        /// <summary>
        /// Indicates if the file is requried to be updated without the possibility for the user to prevent upgrade.
        /// </summary>
        bool IsSilentUpdateRequired { get; }

        /// <summary>
        /// The owning downloadable file, if there is one.
        /// </summary>
        IDownloadableFile Parent { get; }

        /// <summary>
        /// Tests whether a single ObjectAttributes flag is set for this file.
        /// </summary>
        bool CheckOA(ObjectAttributes attribute);
        /// <summary>
        /// When true, the file stays as it is even if a newer version exists.
        /// </summary>
        bool NoUpgradeMode { get; }
    }
}
