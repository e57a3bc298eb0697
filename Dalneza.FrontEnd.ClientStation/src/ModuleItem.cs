/*
 * Describes one client module: its identity and menu text, where its file is downloaded and
 * installed, how a web module's URL is built from session base addresses, and whether an update is
 * needed. The constructor fills every property, derives DisplayName from the trimmed menu text and
 * builds a satellite resource item from the resource hash, state and cache flag. The copy
 * constructor and Clone rebuild an item from an existing one's values. Ordering uses DisplayName,
 * while equality uses ModuleItemId and ModuleName.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    [DebuggerDisplay("Name = {ModuleName}")]
    public sealed class ModuleItem : IComparable<ModuleItem>, IEquatable<ModuleItem>, IDownloadableFile
    {
        /// <summary>
        /// IsExternalAspPage counts a web item as external when its ModuleItemId is strictly
        /// greater than this; 10000 itself does not qualify.
        /// </summary>
        public const int WebPageItemBaseId = 10000;

        /// <summary>
        /// When true, IsUpdateRequired always returns false. The value is also handed to the
        /// satellite resource and carried over by the copy constructor.
        /// </summary>
        private readonly bool _noUpgradeMode;
        private string _menuDisplayName;
        private readonly IDownloadHelper _downloadHelper;
        private readonly IShellSettings _shellSettings;

        public ModuleItem(ClientModuleType moduleTypeId, int moduleItemId, int iconId, string moduleName, string displayName, string typeName, string fileNameOrUrl, string helpUrl,
                          ObjectAttributes objectAttributes, CompatibleParameters compatibleParameters, InstrumentTypes compatibleInstruments,int configMode, ModuleSize defaultSize, ModuleSize minimumSize,
                          PanelCreationModes defaultDocking, Version latestVersion = null, Version localVersion =null, bool noUpgradeMode = false, string hashCode = "", string resourceSpecificHashCode = "", FileState moduleFileState = FileState.Undetermined,
                          FileState resourceFileState = FileState.Undetermined, bool moduleFileIsInCache = false, bool resourceFileIsInCache = false, IDownloadHelper downloadHelper = null,
                          IShellSettings shellSettings = null, int toSortByModuleItemId = -1, int menuLevel0Id = -1)
        {
            _downloadHelper = downloadHelper ?? new DownloadHelper();
            // Falls back to the shell's settings; when no shell exists the null-conditional leaves
            // this null.
            _shellSettings = shellSettings ?? ClientStation.Shell?.ShellSettings;
            ModuleTypeId = moduleTypeId;
            ModuleItemId = moduleItemId;
            IconId = iconId;
            ModuleName = moduleName;
            TypeName = typeName;
            // FileName is never null, which the later IndexOf calls on it rely on.
            FileName = fileNameOrUrl ?? "";
            HelpUrl = helpUrl;
            ObjectAttributes = objectAttributes;
            CompatibleParameters = compatibleParameters;
            CompatibleInstruments = compatibleInstruments;
            ConfigMode = configMode;
            DefaultSize = defaultSize;
            MinimumSize = minimumSize;
            DefaultDocking = defaultDocking;
            // displayName must be non-null, because the setter trims it and derives DisplayName
            // from it.
            MenuDisplayName = displayName;
            // A missing version becomes new Version(), that is 0.0.
            LatestVersion = latestVersion ?? new Version();
            LocalVersion = localVersion ?? new Version();
            _noUpgradeMode = noUpgradeMode;
            HashCode = hashCode;
            var resourceHash = resourceSpecificHashCode;
            // Uses the second part only when the value splits into exactly two comma-separated
            // parts: "h1,h2" gives "h2", "h1" stays "h1", and "a,b,c" is kept whole.
            if (!string.IsNullOrEmpty(resourceSpecificHashCode))
            {
                var splittedHashes = resourceSpecificHashCode.Split(new[] { ',' });
                if (splittedHashes.Length == 2)
                {
                    resourceHash = splittedHashes[1];
                }
            }
            SatelliteResource = new SatelliteResourceModuleItem(_downloadHelper, _shellSettings, this, noUpgradeMode, resourceHash, resourceFileState, resourceFileIsInCache);
            FileState = moduleFileState;
            FileIsInCache = moduleFileIsInCache;

            // Marks the single sign-on module by a case-insensitive invariant comparison of
            // ModuleName with a fixed name. Url uses this to pick the sign-on base address.
            IsSingleSignOnModule = string.Compare(ModuleName, "CS.Support.SSOHeartBeat", true, CultureInfo.InvariantCulture) == 0;

            // -1 means not given: with toSortByModuleItemId -1 and moduleItemId 42 the value is
            // 42.
            ToSortByModuleItemId = toSortByModuleItemId != -1 ? toSortByModuleItemId : moduleItemId;
            MenuLevel0Id = menuLevel0Id;
        }

        /// <summary>
        /// Passes the satellite resource's current hash, file state and cache flag, so the clone
        /// gets a new satellite item built from those values rather than the original object.
        /// </summary>
        public ModuleItem(ModuleItem orig) : this(orig.ModuleTypeId, orig.ModuleItemId, orig.IconId, orig.ModuleName, orig.MenuDisplayName, orig.TypeName, orig.FileName, orig.HelpUrl,
                                                  orig.ObjectAttributes, orig.CompatibleParameters, orig.CompatibleInstruments, orig.ConfigMode, orig.DefaultSize, orig.MinimumSize, orig.DefaultDocking,
                                                  orig.LatestVersion, orig.LocalVersion, orig._noUpgradeMode, orig.HashCode, orig.SatelliteResource.HashCode, orig.FileState, orig.SatelliteResource.FileState,
                                                  orig.FileIsInCache, orig.SatelliteResource.FileIsInCache, orig._downloadHelper, orig._shellSettings, orig.ToSortByModuleItemId, orig.MenuLevel0Id)
        {
        }

        #region IDownloadableFile Members

        /// <summary>
        /// A null item sorts first; otherwise DisplayName is compared ordinally. Two items with the
        /// same DisplayName compare as 0 even when Equals returns false for them.
        /// </summary>
        public int CompareTo(ModuleItem item)
        {
            return item == null ? 1 : string.CompareOrdinal(DisplayName, item.DisplayName);
        }

        public FileState FileState { get; set; }

        public bool FileIsInCache { get; set; }

        public IDownloadableFile Parent
        {
            get { return null; }
        }


        #endregion

        public CompatibleParameters CompatibleParameters { get; private set; }

        public InstrumentTypes CompatibleInstruments { get; private set; }

        public int ConfigMode { get; private set; }

        public string DisplayName { get; private set; }

        public string MenuDisplayName
        {
            get { return _menuDisplayName; }
            private set
            {
                _menuDisplayName = value.Trim();
                DisplayName = UIHelper.StripAcceleratorKeys(_menuDisplayName);
            }
        }

        public string FileName { get; private set; }

        /// <summary>
        /// Being empty, it makes RelativeFileName equal to FileName and keeps InstallFileName at
        /// RootPath plus FileName.
        /// </summary>
        public string SubPath
        {
            get { return string.Empty; }
        }

        public string RelativeFileName
        {
            get { return Path.Combine(SubPath, FileName); }
        }

        public string RootPath
        {
            // Resource modules live in the shell's local application data folder, which requires a
            // shell. All other types use the download helper's installation directory.
            get
            {
                if (ModuleTypeId == ClientModuleType.Resource) return ClientStation.Shell.GetLocalGenericApplicationDataFolder();

                return _downloadHelper.GetInstallationDirectory();
            }
        }

        public string InstallFileName
        {
            get { return Path.Combine(Path.Combine(RootPath, SubPath), FileName); }
        }

        public string DownloadFileName
        {
            get { return Path.Combine(_downloadHelper.GetDownloadDirectory(), RelativeFileName); }
        }

        public string Url
        {
            // Only web modules have a URL. Checks run in order and the first hit wins: a FileName
            // containing "://" is returned unchanged, then the sign-on base, then the Secure, _32
            // and CustomSettingCategory0 bases, and finally BaseUrl. For example, with both Secure
            // and _32 set, the help base address is used.
            get
            {
                if (ModuleTypeId != ClientModuleType.Web)
                    return string.Empty;

                if (FileName.IndexOf("://", StringComparison.Ordinal) >= 0)
                    return FileName;
                if(IsSingleSignOnModule)
                    return HttpHelper.AddToUrlPath(Authentication.Sso.GetBaseUrl(ClientStation.Shell.Settings), FileName);

                if (CheckOA(ObjectAttributes.Secure))
                    return HttpHelper.AddToUrlPath(ClientStation.Shell.SessionInfo.HelpUrl, FileName);
                if (CheckOA(ObjectAttributes._32))
                    return HttpHelper.AddToUrlPath(ClientStation.Shell.SessionInfo.BaseUrlSecure, FileName);
                if (CheckOA(ObjectAttributes.CustomSettingCategory0))
                    return HttpHelper.AddToUrlPath(ClientStation.Shell.SessionInfo.AccountBaseUrl, FileName);
                
                return HttpHelper.AddToUrlPath(ClientStation.Shell.SessionInfo.BaseUrl, FileName);
            }
        }

        public string HelpUrl { get; private set; }

        public int IconId { get; private set; }

        public Version LatestVersion { get; private set; }

        public int ModuleItemId { get; private set; }

        public string ModuleName { get; private set; }

        public ClientModuleType ModuleTypeId { get; private set; }

        public ObjectAttributes ObjectAttributes { get; private set; }

        public string TypeName { get; private set; }

        public ModuleSize DefaultSize { get; private set; }

        public ModuleSize MinimumSize { get; private set; }

        public PanelCreationModes DefaultDocking { get; private set; }

        public string HashCode { get; private set; }

        public Version LocalVersion { get; set; }

        public bool IsDebugVersion { get; set; }

        public bool IsUpdateRequired
        {
            // Web modules fall through to the same file-state test as executables, and other
            // unlisted types do too. Resource modules report false here and are handled by
            // IsSilentUpdateRequired.
            get
            {
                if (_noUpgradeMode)
                {
                    return false;
                }

                switch (ModuleTypeId)
                {
                    case ClientModuleType.Executable:
                    {
                        return ((FileState == FileState.NotDownloaded) || (FileState == FileState.NewerVersionFound) || (FileState == FileState.OnlyOlderVersionFound));
                    }
                    case ClientModuleType.Web:
                        break;
                    case ClientModuleType.Resource:
                    {
                        return false;
                    }
                }
                return ((FileState == FileState.NotDownloaded) || (FileState == FileState.NewerVersionFound) || (FileState == FileState.OnlyOlderVersionFound));
            }
        }

        /// <summary>
        /// True only for Resource modules whose file is missing or out of date; this property does
        /// not consult no-upgrade mode.
        /// </summary>
        public bool IsSilentUpdateRequired => ModuleTypeId == ClientModuleType.Resource && ((FileState == FileState.NotDownloaded) || (FileState == FileState.NewerVersionFound) || (FileState == FileState.OnlyOlderVersionFound));

        /// <summary>
        /// Requires every bit of the given mask: with a combined mask, one missing bit gives false,
        /// and an empty mask always gives true.
        /// </summary>
        public bool CheckOA(ObjectAttributes attribute)
        {
            return (ObjectAttributes & attribute) == attribute;
        }

        public ModuleItem Clone()
        {
            return new ModuleItem(this);
        }

        public bool IsExternalAspPage()
        {
            // External when any one holds: the item is a web item whose id exceeds 10000; its
            // FileName is an absolute URL that starts with neither the session's secure nor its
            // plain base URL; or it carries the Secure attribute.
            if (ModuleTypeId != ClientModuleType.Web)
                return false;
            if (ModuleItemId > WebPageItemBaseId)
            {
                return true;
            }
            if (FileName.IndexOf("://", StringComparison.Ordinal) >= 0 &&
                FileName.IndexOf(ClientStation.Shell.SessionInfo.BaseUrlSecure, StringComparison.InvariantCultureIgnoreCase) != 0 &&
                FileName.IndexOf(ClientStation.Shell.SessionInfo.BaseUrl, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return true;
            }
            if (CheckOA(ObjectAttributes.Secure))
            {
                return true;
            }
            return false;
        }
        public bool LaunchAsShellModule()
        {
            // Both attributes must be set; either one alone gives false.
            return CheckOA(ObjectAttributes.CustomSettingCategory1) && CheckOA(ObjectAttributes.Audible);
        }

        public bool IsSingleSignOnModule { get; private set; }

        public int ToSortByModuleItemId { get; private set; }

        public int MenuLevel0Id { get; set; }

        public SatelliteResourceModuleItem SatelliteResource { get; private set; }

        public bool NoUpgradeMode
        {
            get { return _noUpgradeMode; }
        }

        public bool Equals(ModuleItem item)
        {
            // A null item is never equal. Otherwise the id must match and the name must match
            // ordinally, so names differing only in case make items unequal.
            if (item == null)
                return false;
            return (ModuleItemId == item.ModuleItemId && string.CompareOrdinal(ModuleName, item.ModuleName) == 0);
        }
    }
}
