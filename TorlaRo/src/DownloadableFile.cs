using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// One file on disk shared by several downloadable items (modules naming the same assembly).
    /// It reads as its first item, except that it is as new as its newest item and needs an update
    /// when any item does; the local state found for the file is given to every item.
    /// </summary>
    internal sealed class DownloadableFile : IDownloadableFile
    {
        private readonly List<IDownloadableFile> _items = new List<IDownloadableFile>();

        public DownloadableFile(IDownloadableFile item)
        {
            _items.Add(item);
        }

        private IDownloadableFile First
        {
            get { return _items[0]; }
        }

        /// <summary>
        /// Adds another item that uses the same file.
        /// </summary>
        public void Add(IDownloadableFile item)
        {
            _items.Add(item);
        }

        public ClientModuleType ModuleTypeId => First.ModuleTypeId;
        public string SubPath => First.SubPath;
        public string FileName => First.FileName;
        public string RelativeFileName => First.RelativeFileName;
        public string RootPath => First.RootPath;
        public string InstallFileName => First.InstallFileName;
        public string DownloadFileName => First.DownloadFileName;
        public Version LatestVersion => _items.Max(item => item.LatestVersion);
        public string ModuleName => First.ModuleName;
        public string DisplayName => First.DisplayName;
        public string HashCode => First.HashCode;
        public bool IsUpdateRequired => _items.Any(item => item.IsUpdateRequired);
        public bool IsSilentUpdateRequired => _items.Any(item => item.IsSilentUpdateRequired);
        public IDownloadableFile Parent => First.Parent;
        public bool NoUpgradeMode => First.NoUpgradeMode;

        public Version LocalVersion
        {
            get { return First.LocalVersion; }
            set { _items.ForEach(item => item.LocalVersion = value); }
        }

        public bool IsDebugVersion
        {
            get { return First.IsDebugVersion; }
            set { _items.ForEach(item => item.IsDebugVersion = value); }
        }

        public FileState FileState
        {
            get { return First.FileState; }
            set { _items.ForEach(item => item.FileState = value); }
        }

        public bool FileIsInCache
        {
            get { return First.FileIsInCache; }
            set { _items.ForEach(item => item.FileIsInCache = value); }
        }

        public bool CheckOA(ObjectAttributes attribute)
        {
            return _items.Any(item => item.CheckOA(attribute));
        }
    }
}
