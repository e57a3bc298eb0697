/*
 * Describes a culture-specific resource file that belongs to a parent downloadable module. Its
 * file name, root path, identity, versions and attribute checks are all read from the parent. Only
 * the hash, the file state and the cache flag are held locally. The paths are built again on every
 * read, from the current UI culture and the download helper's directory, so they always follow the
 * live settings. Both update flags depend on the file state and are switched off entirely in
 * no-upgrade mode.
 */
using System;
using System.IO;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Describes the satellite resource assembly for the current UI culture of a parent module;
    /// version and identity come from the parent.
    /// </summary>
    public sealed class SatelliteResourceModuleItem : IDownloadableFile
    {
        /// <summary>
        /// The helpers and the parent are stored as given and dereferenced lazily by the path and
        /// version getters. The optional arguments default to a file that is up to date, not cached
        /// and has an empty hash.
        /// </summary>
        public SatelliteResourceModuleItem(IDownloadHelper downloadHelper, IShellSettings shellSettings, IDownloadableFile parent, bool noUpgradeMode = false,
            string hashCode = "", FileState fileState = FileState.UpToDate, bool fileIsInCache = false)
        {
            _downloadHelper = downloadHelper;
            _shellSettings = shellSettings;
            _parent = parent;
            _noUpgradeMode = noUpgradeMode;
            HashCode = hashCode;
            FileState = fileState;
            FileIsInCache = fileIsInCache;
        }

        /// <summary>
        /// Copy constructor; shares the same parent, helpers and settings as the original.
        /// </summary>
        public SatelliteResourceModuleItem(SatelliteResourceModuleItem orig)
            : this(orig._downloadHelper, orig._shellSettings, orig._parent, orig._noUpgradeMode, orig.HashCode,
                orig.FileState, orig.FileIsInCache)
        {
        }

        /// <summary>
        /// Example: parent Foo.dll gives Foo.resources.dll.
        /// </summary>
        public string FileName
        {
            get
            {
                // ChangeExtension replaces only the last extension. So "Foo.bar.dll" becomes
                // "Foo.bar.resources.dll", and a parent name with no extension gets
                // ".resources.dll" appended.
                return Path.ChangeExtension(_parent.FileName, ".resources.dll");
            }
        }

        /// <summary>
        /// Depends on the current UI culture, so the paths below change whenever the culture
        /// changes.
        /// </summary>
        public string SubPath
        {
            get
            {
                return _shellSettings.CurrentUICulture.Name;
            }
        }

        public string RelativeFileName
        {
            get
            {
                // Both the install path and the download path use this relative name, so the
                // culture subfolder is laid out the same way in both places.
                return Path.Combine(SubPath, FileName);
            }
        }

        public string RootPath
        {
            get
            {
                return _parent.RootPath;
            }
        }

        public string InstallFileName
        {
            get
            {
                // Installs under the parent's root, in the culture subfolder next to the parent
                // module.
                return Path.Combine(Path.Combine(RootPath, SubPath), FileName);
            }
        }

        public string DownloadFileName
        {
            get
            {
                // The download directory is asked for on every read, not cached.
                return Path.Combine(_downloadHelper.GetDownloadDirectory(), RelativeFileName);
            }
        }

        /// <summary>
        /// Only the constructor sets this, so copies keep the hash of the original.
        /// </summary>
        public string HashCode { get; private set; }

        /// <summary>
        /// Settable by callers; it alone decides the two update flags below.
        /// </summary>
        public FileState FileState { get; set; }

        public bool FileIsInCache { get; set; }

        /// <summary>
        /// No-upgrade mode suppresses both kinds of update regardless of file state.
        /// </summary>
        public bool IsUpdateRequired
        {
            get
            {
                return !_noUpgradeMode && (FileState == FileState.UpdateAvailable || FileState == FileState.DataFileMissing);
            }
        }

        public bool IsSilentUpdateRequired
        {
            get
            {
                // This is a separate state from the two that IsUpdateRequired checks, so the two
                // flags never both return true.
                return !_noUpgradeMode && FileState == FileState.UpdateRequired;
            }
        }

        public ClientModuleType ModuleTypeId
        {
            get
            {
                // Fixed for every instance; it does not come from the parent.
                return ClientModuleType.SatteliteResourceModule;
            }
        }

        public string ModuleName
        {
            get
            {
                return _parent.ModuleName;
            }
        }

        public string DisplayName
        {
            get
            {
                return _parent.DisplayName;
            }
        }

        /// <summary>
        /// Setting a version is not supported because the versions come from the parent module.
        /// </summary>
        public Version LatestVersion
        {
            get
            {
                return _parent.LatestVersion;
            }
            set
            {
                // Throws because the version comes from the parent. Code that sets versions on
                // downloadable files in general must skip items of this type.
                throw new NotSupportedException();
            }
        }

        public Version LocalVersion
        {
            get
            {
                return _parent.LocalVersion;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public bool IsDebugVersion
        {
            get
            {
                return _parent.IsDebugVersion;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public IDownloadableFile Parent
        {
            get
            {
                return _parent;
            }
        }

        public bool CheckOA(ObjectAttributes attribute)
        {
            // Attribute checks are answered entirely by the parent module.
            return _parent.CheckOA(attribute);
        }

        public bool NoUpgradeMode { get { return _noUpgradeMode; } }

        private readonly IDownloadableFile _parent;
        private readonly bool _noUpgradeMode;
        private readonly IDownloadHelper _downloadHelper;
        private readonly IShellSettings _shellSettings;
    }
}
