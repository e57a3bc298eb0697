/*
 * Keeps the client's list of server-described modules and the list of local files those modules
 * need, and works out which files must be downloaded. CreateModuleList builds ModuleItem objects
 * from the server's module and menu lists and sorts them. It hands them to SetModuleList, which
 * rebuilds the file list, then calls UpdateLocalVersionInfo to set each file's FileState from
 * local versions, hashes and cache contents. GetFileUpdateInfo and the IsFilesInNeedOf… properties
 * read those states. The lookup and filter methods (by name with pseudo-name mapping, by id, file
 * name, URL, flags or attributes) all read the same module list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
    public sealed class ModuleHandler : IModuleHandler
    {
        /// <summary>
        /// Sorted module list that every lookup reads. SetModuleList replaces it with a new list,
        /// and ClearModuleList empties it in place.
        /// </summary>
        private List<ModuleItem> _moduleItems = null;

        /// <summary>
        /// Files derived from _moduleItems by CreatedModuleFilesList, with one entry per distinct
        /// RelativeFileName. Url and the other non-file module types have no entry, so they never
        /// count towards updates.
        /// </summary>
        private List<IDownloadableFile> _moduleFiles = null;

        private readonly IShellSettings _shellSettings;

        /// <summary>
        /// Created by the constructor itself rather than injected. GetModuleItem uses it only to
        /// map a module name it cannot find to a replacement name.
        /// </summary>
        private readonly IModuleReplacementService _moduleReplacementService;
        private readonly IDownloadHelper _downloadHelper;
        private readonly IFileHelper _fileHelper;
        private readonly IVersionHandler _versionHandler;

        #region message flag constants
        /// <summary>
        /// Bit tested in a module's ConfigMode. When the unified module found through the first
        /// pseudo-module table has this bit clear, GetModuleItem falls back to the second table.
        /// </summary>
        private const int NewTradeTicketReplaceOldTradeModuleFlag = 2;
        #endregion

        #region Compare a preferred version of a module with a regular version
        /// <summary>
        /// Column 0 is a pseudo-module name that callers may ask for, and column 1 is the unified
        /// module it maps to. GetModuleItem searches this table first, comparing names
        /// case-insensitively.
        /// </summary>
        private readonly string[,] _pseudoModulesForUnifiedTradeTicket = new string[,] {
            { "Trade.Forex.PreferredSpot", "Trade.Forex.Unified" },
            { "Trade.Forex.PreferredForwards", "Trade.Forex.Unified" },
            { "Trade.Forex.PreferredOptions", "Trade.Forex.OptionsUnified" },
            { "Trade.CFDs.Preferred", "Trade.CFDs.Unified" },
            { "Trade.Futures.Preferred", "Trade.Futures.Unified" },
            { "Trade.FuturesStrategies.Preferred", "Trade.FuturesStrategies.Unified" },
            { "Trade.Shares.Preferred", "Trade.Shares.Unified" },
            { "Trade.ContractOptions.Preferred", "Trade.ContractOptions.Unified" } };

        /// <summary>
        /// Fallback mapping from the same pseudo names to non-unified modules. A name can appear in
        /// several rows, for example PreferredSpot maps to AdvancedTrade and then BasicTrade. Rows
        /// are tried in order, and the first whose target exists wins.
        /// </summary>
        private readonly string[,] _pseudoModules = new string[,] {
            { "Trade.Forex.PreferredSpot", "Trade.Forex.AdvancedTrade" },
            { "Trade.Forex.PreferredSpot", "Trade.Forex.BasicTrade" },
            { "Trade.Forex.PreferredForwards", "Trade.Forex.AdvancedTrade" },
            { "Trade.Forex.PreferredOptions", "Trade.Forex.Options" },
            { "Trade.CFDs.Preferred", "Trade.CFDs.AdvancedTrade" },
            { "Trade.Futures.Preferred", "Trade.Futures.AdvancedTrade" },
            { "Trade.ContractOptions.Preferred", "Trade.ContractOptions.AdvancedTrade" },
            { "Trade.Shares.Preferred", "Trade.Shares.AdvancedTrade" } };
        #endregion


        internal ModuleHandler(IShellSettings shellSettings, IDownloadHelper downloadHelper, IFileHelper fileHelper, IVersionHandler versionHandler)
        {
            _shellSettings = shellSettings;
            // Starts from an empty list so _moduleItems and _moduleFiles are non-null before any
            // server data arrives. On this call the current list passed to Algorithms.UpdateWith
            // is still null. The helpers assigned below are not needed yet, because an empty list
            // yields no files.
            SetModuleList(new List<ModuleItem>());
            _moduleReplacementService = new ModuleReplacementService();
            _downloadHelper = downloadHelper;
            _fileHelper = fileHelper;
            _versionHandler = versionHandler;
        }

        #region IModuleHandler Members
        /// <summary>
        /// Reports whether any file needs downloading, and whether the update must be applied and
        /// needs a restart. The mustUpdate and forceRestart values come from module items, while
        /// both counts come from _moduleFiles. The return value is true only when filesToUpdate is
        /// above zero.
        /// </summary>
        public bool GetFileUpdateInfo(out int filesToUpdate, out bool mustUpdate, out bool forceRestart, out int filesToSilentUpdate)
        {
            mustUpdate = false;
            forceRestart = false;

            //Which module updates require a restart?
            foreach (ModuleItem moduleItem in _moduleItems)
            {
                // Only SharedAssembly, Executable and File modules can raise mustUpdate or
                // forceRestart. Module, FileCache and Url items are ignored here even when they
                // need an update.
                switch (moduleItem.ModuleTypeId)
                {
                    case ClientModuleType.SharedAssembly:
                    case ClientModuleType.Executable:

                        if (moduleItem.IsUpdateRequired)
                        {
                            // Each attribute is tested with a full-mask comparison. Once a flag is
                            // set to true, no later item clears it.
                            if ((moduleItem.ObjectAttributes & ObjectAttributes.MustUpdate) == ObjectAttributes.MustUpdate)
                            {
                                mustUpdate = true;
                            }

                            if ((moduleItem.ObjectAttributes & ObjectAttributes.ForceRestart) == ObjectAttributes.ForceRestart)
                            {
                                forceRestart = true;
                            }
                        }

                        break;

                    case ClientModuleType.File: // same logic as used for shared assembly, executable
                        if (moduleItem.IsUpdateRequired)
                        {
                            if ((moduleItem.ObjectAttributes & ObjectAttributes.MustUpdate) == ObjectAttributes.MustUpdate)
                            {
                                mustUpdate = true;
                            }

                            if ((moduleItem.ObjectAttributes & ObjectAttributes.ForceRestart) == ObjectAttributes.ForceRestart)
                            {
                                forceRestart = true;
                            }
                        }
                        break;
                }
            }

            // Silent updates are counted separately. Neither these files nor their count affect
            // the return value.
            filesToSilentUpdate = _moduleFiles.Count(file => file.IsSilentUpdateRequired);

            //Update all modules that require an update.
            filesToUpdate = _moduleFiles.Count(file => file.IsUpdateRequired);

            return (filesToUpdate > 0);
        }

        /// <summary>
        /// Returns the details for the module with name equal to 'moduleName'
        /// </summary>
        /// <param name="moduleName">The name of the module</param>
        /// <param name="logIfMissing">Should the missing module be logged?</param>
        /// <param name="settings"></param>
        /// <param name="lookForReplacement"></param>
        /// <returns>ModuleItem if a module is found. Otherwise a null object is returned.</returns>
        public ModuleItem GetModuleItem(string moduleName, bool logIfMissing = true, ModuleSettings settings = null, bool lookForReplacement = true)
        {
            if (_moduleItems == null)
            {
                if (logIfMissing)
                {
                    ClientStation.Log.Warn("ModuleHandler.GetModuleItem() - cannot find module '" + moduleName + "', _moduleItems is null.");
                }
                return null;
            }

            //Check if the module name is a special pseudo-module name (like Trade.CFD.PreferredSpot).
            string firstModuleName = moduleName;
            ModuleItem moduleItem = null;

            // First pass: map a pseudo name to its unified module. If the unified module is
            // missing, the loop keeps scanning later rows with the same pseudo name. moduleName is
            // overwritten with the mapped name even when no module is found.
            for (int i = 0; i < _pseudoModulesForUnifiedTradeTicket.GetLength(0); i++)
            {
                if (string.Compare(_pseudoModulesForUnifiedTradeTicket[i, 0], firstModuleName, true, CultureInfo.InvariantCulture) == 0)
                {
                    moduleName = _pseudoModulesForUnifiedTradeTicket[i, 1];
                    bool found = false;
                    foreach (ModuleItem item in _moduleItems)
                    {
                        if (string.Compare(item.ModuleName, moduleName, true, CultureInfo.InvariantCulture) == 0)
                        {
                            moduleItem = item;
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                }
            }


            // Second pass runs when no unified module was found, or the found one lacks flag 2 in
            // ConfigMode. For example, "Trade.Forex.PreferredSpot" gives "Trade.Forex.Unified"
            // first. If that item's ConfigMode has bit 2 clear, this pass tries
            // "Trade.Forex.AdvancedTrade" and then "Trade.Forex.BasicTrade". If neither exists,
            // the Unified item from the first pass is still returned below.
            if (((moduleItem == null) || ((moduleItem.ConfigMode & NewTradeTicketReplaceOldTradeModuleFlag) == 0)))
            {
                for (int i = 0; i < _pseudoModules.GetLength(0); i++)
                {
                    if (string.Compare(_pseudoModules[i, 0], firstModuleName, true, CultureInfo.InvariantCulture) == 0)
                    {
                        moduleName = _pseudoModules[i, 1];
                        bool found = false;
                        foreach (ModuleItem item in _moduleItems)
                        {
                            if (string.Compare(item.ModuleName, moduleName, true, CultureInfo.InvariantCulture) == 0)
                            {
                                moduleItem = item;
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                }
            }


            // A hit in either table returns here. Otherwise moduleName holds the last name mapped
            // from the tables, if any, so the direct search, the replacement lookup and the
            // warning below all use that name instead of the caller's.
            if (moduleItem != null)
            {
                return moduleItem;
            }

            //We did not find a pseudo module name. Look for the module name as specified in the moduleName parameter.
            foreach (ModuleItem item in _moduleItems)
            {
                if (string.Compare(item.ModuleName, moduleName, true, CultureInfo.InvariantCulture) == 0)
                {
                    return item;
                }
            }

            // Replacement lookup is followed for one step only. The recursive call passes
            // lookForReplacement = false, so a replacement of a replacement is not followed and
            // cannot loop. The recursive call still applies the pseudo-name tables to the
            // replacement name.
            if (lookForReplacement)
            {
                var replacement = _moduleReplacementService.GetReplacementModule(moduleName, settings);
                if (!string.IsNullOrEmpty(replacement))
                {
                    ClientStation.Log.Info("ModuleHandler.GetModuleItem() - Replacing deprecated module " + moduleName + " with replacement module " + replacement);
                    return GetModuleItem(replacement, logIfMissing, settings, false);
                }
            }


            if (logIfMissing)
            {
                ClientStation.Log.Warn("ModuleHandler.GetModuleItem() - module: '" + moduleName + "' not found.");
            }
            return null;
        }


        /// <summary>
        /// Returns null when no item has this id.
        /// </summary>
        public ModuleItem GetModuleItem(int moduleItemId)
        {
            return _moduleItems.FirstOrDefault(moduleItem => moduleItem.ModuleItemId == moduleItemId);
        }

        /// <summary>
        /// Case-insensitive match on the module's FileName. The first module in list order wins
        /// when several share a file.
        /// </summary>
        public ModuleItem GetModuleItemFromFilename(string filename)
        {
            return _moduleItems.FirstOrDefault(moduleItem => string.Compare(moduleItem.FileName, filename, true, CultureInfo.InvariantCulture) == 0);
        }

        /// <summary>
        /// Searches the deduplicated file list, not the module list, so a file owned by several
        /// modules is found once. The match ignores case.
        /// </summary>
        public bool IsFilenamePresent(string filename)
        {
            return _moduleFiles.Any(file => (string.Compare(file.FileName, filename, true, CultureInfo.InvariantCulture) == 0));
        }

        /// <summary>
        /// A read-only wrapper over the current list. SetModuleList later swaps in a new list that
        /// earlier wrappers do not see, while ClearModuleList empties the list those wrappers show.
        /// </summary>
        public ICollection<ModuleItem> Modules
        {
            get
            {
                return new ReadOnlyCollection<ModuleItem>(_moduleItems);
            }
        }

        public ICollection<IDownloadableFile> ModuleFiles
        {
            get
            {
                return new ReadOnlyCollection<IDownloadableFile>(_moduleFiles);
            }
        }

        /// <summary>
        /// Files of type File or FileCache that have no hash get their local version from the
        /// version handler instead of a hash check. Any other type, or any file with a hash,
        /// returns false.
        /// </summary>
        public bool ShouldUseVersionHandler(IDownloadableFile file)
        {
            return (file.ModuleTypeId == ClientModuleType.File ||
                     file.ModuleTypeId == ClientModuleType.FileCache) &&
                     string.IsNullOrEmpty(file.HashCode);
        }

        /// <summary>
        /// Retrieve local information about each module
        /// Update local files status.
        /// </summary>
        public void UpdateLocalVersionInfo()
        {
            // Two passes are needed because a StationResources file's state is derived from its
            // Parent's LocalVersion and FileState. Parallel.ForEach blocks until every file in the
            // first pass is done, so parents are settled before satellites are examined.
            try
            {
                // Calculate information about the files.
                Parallel.ForEach(_moduleFiles.FindAll(file => (file.ModuleTypeId != ClientModuleType.StationResources)), UpdateLocalVersionInfo);

                Parallel.ForEach(_moduleFiles.FindAll(file => file.ModuleTypeId == ClientModuleType.StationResources), UpdateLocalVersionInfo);
            }
            catch (AggregateException ae)
            {
                // Only the first inner exception is rethrown. Any others in the AggregateException
                // are dropped.
                foreach (Exception e in ae.InnerExceptions)
                {
                    throw e;
                }
            }
            finally
            {
                // Closes the version handler whether or not the passes failed. The cache-state
                // refresh after this block runs only when no exception escaped.
                _versionHandler.Close();
            }

            UpdateLocalCacheState();
        }

        /// <summary>
        /// Sets FileState, and for assemblies also LocalVersion and IsDebugVersion, for one file.
        /// This runs on pool threads through Parallel.ForEach, one call per file.
        /// </summary>
        private void UpdateLocalVersionInfo(IDownloadableFile file)
        {
            switch (file.ModuleTypeId)
            {
                case ClientModuleType.SharedAssembly:    // .NET assemblies
                case ClientModuleType.Executable:        // executables.
                case ClientModuleType.Module:            // Shell modules.

                    // In no-upgrade mode the file keeps whatever state it already has, initially
                    // Unknown.
                    if (file.NoUpgradeMode)
                    {
                        break;
                    }

                    string filepath = file.InstallFileName;
                    if (_fileHelper.FileExists(filepath))
                    {
                        bool debugVersion;
                        // Assemblies, executables and shell modules have no try/catch here. A
                        // failure while reading the version or hash reaches the caller as an
                        // AggregateException from Parallel.ForEach.
                        file.LocalVersion = _fileHelper.GetFileVersion(filepath, out debugVersion);

                        // A newer server version wins over a hash check. The hash is checked only
                        // when the local version is equal or newer: a mismatch gives
                        // LocalFileCorrupt and a match gives UpToDate.
                        if (file.LatestVersion > file.LocalVersion)
                        {
                            file.FileState = FileState.UpdateFromServerAvailable;
                        }
                        else
                        {
                            if (!_downloadHelper.CheckFileHashCode(filepath, file.HashCode, true)) // check for corruption
                            {
                                file.FileState = FileState.LocalFileCorrupt;
                            }
                            else
                            {
                                file.FileState = FileState.UpToDate;
                            }
                        }

                        // IsDebugVersion is only ever set to true here. A file that was once
                        // marked keeps the mark even if a later check finds a release build.
                        if (debugVersion)
                        {
                            file.IsDebugVersion = true;
                        }
                    }
                    else
                    {
                        file.FileState = FileState.ClientFileMissing;
                    }

                    break;

                case ClientModuleType.StationResources:  // Satellite file. When changed version number all 
                                                         // Station and Module assemblies must be updated.
                    if (file.NoUpgradeMode)
                    {
                        break;
                    }

                    filepath = file.InstallFileName;

                    try
                    {
                        if (!_fileHelper.FileExists(filepath))
                        {
                            file.FileState = FileState.ClientFileMissing;
                        }
                        else
                        {
                            bool debugVersion;
                            Version fileVersion = _fileHelper.GetFileVersion(filepath, out debugVersion);

                            // Compared with the Parent's LatestVersion, because the satellite
                            // carries no version of its own to match.
                            if (file.Parent.LatestVersion > fileVersion)
                            {
                                file.FileState = FileState.UpdateFromServerAvailable;
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(file.HashCode))
                                {
                                    if (!_downloadHelper.CheckFileHashCode(filepath, file.HashCode, true)) // check for corruption)
                                    {
                                        // A hash mismatch on a satellite file gives
                                        // ClientFileMissing, not LocalFileCorrupt as it does for
                                        // assemblies.
                                        file.FileState = FileState.ClientFileMissing;
                                    }
                                    else
                                    {
                                        file.FileState = FileState.UpToDate;
                                    }
                                }
                                else
                                {
                                    // Without a hash, the satellite is judged by its parent. It
                                    // becomes corrupt when the parent is corrupt or updating, or
                                    // when the parent's local version differs from the satellite's
                                    // file version.
                                    if (file.Parent.FileState == FileState.LocalFileCorrupt
                                     || file.Parent.FileState == FileState.UpdateFromServerAvailable
                                     || file.Parent.LocalVersion != fileVersion)
                                    {
                                        file.FileState = FileState.LocalFileCorrupt;
                                    }
                                    else
                                    {
                                        file.FileState = FileState.UpToDate;
                                    }
                                }
                            }
                        }

                        // If the parent needs an update and the satellite needs only a silent
                        // update, the satellite is forced to LocalFileCorrupt, which overrides the
                        // state chosen above.
                        if (file.Parent.IsUpdateRequired && file.IsSilentUpdateRequired && !file.IsUpdateRequired)
                        {
                            file.FileState = FileState.LocalFileCorrupt;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one satellite file is logged and swallowed, so it leaves
                        // that file's earlier state and does not stop the other files.
                        ClientStation.Log.Error(string.Format("ModuleHandler.UpdateLocalVersionInfo() failed for satellite resource module. File: '{0}'.", file.FileName), ex);
                    }
                    break;

                case ClientModuleType.File:
                case ClientModuleType.FileCache:
                    try
                    {
                        // Workspace file or Layout file?
                        if (string.Compare(Path.GetExtension(file.FileName), ".cst", true, CultureInfo.InvariantCulture) == 0 ||
                            string.Compare(Path.GetExtension(file.FileName), ".cdt", true, CultureInfo.InvariantCulture) == 0)
                        {
                            // Only download workspace files that matches the current Ui Culture
                            string name;
                            int version;
                            int status;
                            string culture;
                            // For .cst and .cdt files whose details can be read, the file is
                            // relevant when its culture is blank or matches the UI culture's
                            // two-letter or full name, ignoring case. For example, culture "de"
                            // under UI culture "de-DE" stays relevant, while "fr" becomes
                            // NotRelevant. If the details cannot be read, the normal check below
                            // runs.
                            if (WorkSpace.GetWorkspaceDetails(file.FileName, out name, out version, out status, out culture))
                            {
                                if (culture.Trim() != "" &&
                                    (string.Compare(culture, _shellSettings.CurrentUICulture.TwoLetterISOLanguageName, true, CultureInfo.InvariantCulture) != 0) &&
                                    (string.Compare(culture, _shellSettings.CurrentUICulture.Name, true, CultureInfo.InvariantCulture) != 0))
                                {
                                    file.FileState = FileState.NotRelevant;
                                    // Leaves the switch, so an irrelevant workspace file is not
                                    // checked on disk.
                                    break;
                                }
                            }
                        }

                        filepath = file.InstallFileName;

                        if (!_fileHelper.FileExists(filepath))
                        {
                            file.FileState = FileState.ClientFileMissing;
                        }
                        else
                        {
                            // Files without a hash compare versions from the version handler's
                            // list. Files with a hash are checked against that hash, and a
                            // mismatch marks them LocalFileCorrupt.
                            if (ShouldUseVersionHandler(file))
                            {
                                file.LocalVersion = _versionHandler.GetVersionInfoFromList(file.ModuleName, file.FileName);
                                if (file.LatestVersion > file.LocalVersion)
                                {
                                    file.FileState = FileState.UpdateFromServerAvailable;
                                }
                                else
                                {
                                    file.FileState = FileState.UpToDate;
                                }
                            }
                            else
                            {
                                if (!_downloadHelper.CheckFileHashCode(filepath, file.HashCode, true)) // check for corruption)
                                {
                                    file.FileState = FileState.LocalFileCorrupt;
                                }
                                else
                                {
                                    file.FileState = FileState.UpToDate;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ClientStation.Log.Error(string.Format("ModuleHandler.UpdateLocalVersionInfo() failed for file or cache module. File: '{0}'.", file.FileName), ex);
                    }
                    break;

                // These module types return without touching FileState. Types not named in any
                // case also fall through the switch unchanged.
                case ClientModuleType.Url:
                case ClientModuleType.CustomData:
                case ClientModuleType.Schema:
                case ClientModuleType.PartnerResources:
                    // Do nothing for these modules now
                    return;
            }
        }

        /// <summary>
        /// Updates the internal cache state of all module files.
        /// You must call this each time a file is downloaded to do an update of the cache state.
        /// This method does nothing if no download parameters are available.
        /// </summary>
        public void UpdateLocalCacheState()
        {
            try
            {
                // Sets FileIsInCache on every file, whatever its FileState, by looking for a
                // cached copy under DownloadFileName that matches the file's hash.
                Parallel.ForEach(_moduleFiles, file =>
                {
                    file.FileIsInCache = _downloadHelper.ScanCacheForUsableFile(file.DownloadFileName, file.HashCode);
                });
            }
            catch (AggregateException ae)
            {
                foreach (Exception e in ae.InnerExceptions)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// True when at least one entry in the file list needs a download. Module items without a
        /// file entry are not counted.
        /// </summary>
        public bool IsFilesInNeedOfAnUpdate
        {
            get
            {
                return _moduleFiles.Any(file => file.IsUpdateRequired);
            }
        }
        #endregion

        /// <summary>
        /// Orders items by ascending ModuleItemId and puts null items after all non-null ones. Two
        /// nulls compare as equal.
        /// </summary>
        private class ModuleItemComparer : Comparer<ModuleItem>
        {
            public override int Compare(ModuleItem x, ModuleItem y)
            {
                if (x is null)
                {
                    return y is null ? 0 : 1;
                }

                if (y is null)
                {
                    return -1;
                }

                return x.ModuleItemId - y.ModuleItemId;
            }
        }

        /// <summary>
        /// Set the module list. Typically called after the HandShake.
        /// </summary>
        internal void SetModuleList(List<ModuleItem> moduleItems)
        {
            // Passes the incoming list and the current list to Algorithms.UpdateWith and copies
            // the result into a new list. The file list is then rebuilt from that result, which
            // keeps _moduleFiles in step with _moduleItems. Local file states are not refreshed
            // here.
            _moduleItems = Algorithms.UpdateWith(moduleItems, _moduleItems).ToList();
            _moduleFiles = CreatedModuleFilesList(_moduleItems);
        }

        /// <summary>
        /// Clears the module list.
        /// </summary>
        internal void ClearModuleList()
        {
            // Both lists are cleared in place rather than replaced. Collections previously
            // returned by Modules or ModuleFiles therefore become empty too.
            _moduleItems.Clear();
            _moduleFiles.Clear();
        }

        /// <summary>
        /// Create the module list. Typically called after the HandShake.
        /// </summary>
        
        internal void CreateModuleList(Mits2.Communication.Clients.ModuleInfoList moduleList, Mits2.Communication.Clients.MenuItemInfoList menuList, bool noUpgradeMode)
        {
            // Items are collected into a separate list and installed with one SetModuleList call
            // after all of them are built and sorted.
            var tempModuleList = new List<ModuleItem>();

            // Either list being null throws before any state changes.
            if (moduleList == null)
            {
                throw new ClientStationException(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ErrorLoadingModuleList);
            }

            if (menuList == null)
            {
                throw new ClientStationException(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ErrorLoadingModuleList);
            }

            try
            {
                //Add all the Modules
                foreach (var mi in moduleList)
                {
                    var moduleType = (ClientModuleType)mi.ModuleType;
                    var moduleName = mi.ModuleName;
                    var fileName = mi.FileNameOrUrl;
                    var classType = mi.ClassType;
                    var objectAttributes = (ObjectAttributes)mi.ObjectAttributes;

                    // An unknown module type is only logged at debug level. The item is still
                    // built and added to the list.
                    switch (moduleType)
                    {
                        case ClientModuleType.SharedAssembly:       // .NET assemblies
                        case ClientModuleType.Executable:           // executables.
                        case ClientModuleType.Url:                  // Internet pages.
                        case ClientModuleType.Module:               // Shell modules.
                        case ClientModuleType.FileCache:    // Cache files.
                        case ClientModuleType.File:         // Files in application folders i.e. DefaultBond.cst 
                            break;

                        default:
                            ClientStation.Log.Debug($"ModuleHandler.CreateModuleList() - Unknown/unsupported module type: {moduleType.ToString()} for module: '{moduleName}'");
                            break;
                    }

                    // Every module whose class type is the partner class overwrites
                    // PartnerResource, so the last one in the server list wins.
                    if (classType.Equals("Dalneza.FrontEnd.ClientStation.Partner"))
                    {
                        _shellSettings.PartnerResource = fileName;
                    }

                    var moduleVersion = mi.Version;
                    var debugVersion = new Version(0, 0, 0, 0);

                    var width = mi.DefaultWidth;
                    var height = mi.DefaultHeight;
                    var defaultSize = new ModuleSize(width, height);

                    var minimumWidth = mi.MinimumWidth;
                    var minimumHeight = mi.MinimumHeight;
                    var minimumSize = new ModuleSize(minimumWidth, minimumHeight);

                    var hashCode = mi.HashCode;
                    var languageHashCode = mi.LanguageHashCode;

                    var satellitePackageModuleItemID = -1;
                    var level0MenuItemID = -1;

                    var menuItemInfos = new List<Mits2.Communication.Clients.MenuItemInfo>();
                    // Gathers the menu items attached to this module. The first one found supplies
                    // level0MenuItemID.
                    menuList.FindAll(mli => mli.ModuleItemId == mi.Id, menuItemInfos);

                    if (menuItemInfos.Count == 0)
                    {
                        //We found no menu items connected to this module.
                        //Lets see if this is a language specific module, and if there is a generic module.
                        //If this is the case, we can use the following hack:

                        //For each module without a menu item, check if there is a module with the same prefix, that does have a menu item.

                        if (mi.CompatibleInstruments != InstrumentTypes.None && ((CompatibleParameters)mi.CompatibleParameters & CompatibleParameters.RequiresLogin) != 0)
                        {
                            // Strips the last dot segment, so "A.B.C" gives short name "A.B". A
                            // name with no dot, or only a leading dot, is used whole.
                            var lastDot = moduleName?.LastIndexOf('.') ?? -1;

                            string shortModuleName;
                            if (moduleName != null && lastDot > 0)
                            {
                                shortModuleName = moduleName.Substring(0, lastDot);
                            }
                            else
                            {
                                shortModuleName = moduleName;
                            }

                            var modules = new List<Mits2.Communication.Clients.ModuleInfo>();
                            // A sibling must have a different id and overlap this module's
                            // instruments, or have no instruments at all. Its name must start with
                            // the short name plus a dot, and it must have the same FileNameOrUrl,
                            // ignoring case.
                            moduleList.FindAll(mli =>
                             {
                                 if (mli.Id != mi.Id)
                                 {
                                     if ((mli.CompatibleInstruments & mi.CompatibleInstruments) != InstrumentTypes.None || mli.CompatibleInstruments == InstrumentTypes.None)
                                     {
                                         if (mli.ModuleName.IndexOf(shortModuleName + ".", StringComparison.InvariantCulture) == 0)
                                         {
                                             return string.Compare(mli.FileNameOrUrl, fileName, StringComparison.OrdinalIgnoreCase) == 0;
                                         }
                                     }
                                 }

                                 return false;
                             }, modules);

                            // The fallback applies only when exactly one sibling qualifies. No
                            // candidate, or several, leaves both ids at -1.
                            if (modules.Count == 1)
                            {
                                menuList.FindAll(mli => mli.ModuleItemId == modules[0].Id, menuItemInfos);

                                if (menuItemInfos.Count > 0)
                                {
                                    // The satellite id records which sibling supplied the menu
                                    // item. That sibling's first menu item gives the Level0 id.
                                    satellitePackageModuleItemID = modules[0].Id;
                                    level0MenuItemID = menuItemInfos[0].Level0Id;
                                }
                            }
                        }
                    }
                    else
                    {
                        level0MenuItemID = menuItemInfos[0].Level0Id;
                    }

                    // Every item starts with FileState.Unknown. Real states are set later by
                    // UpdateLocalVersionInfo, after SetModuleList.
                    var item = new ModuleItem(moduleType, mi.Id, mi.IconId, moduleName, mi.DisplayName, classType,
                                              fileName, mi.HelpUrl, objectAttributes,
                                              (CompatibleParameters)mi.CompatibleParameters,
                                              mi.CompatibleInstruments, mi.ConfigMode, defaultSize, minimumSize,
                        (PanelCreationModes)mi.PanelCreationMode,
                                              moduleVersion, debugVersion, noUpgradeMode, hashCode, languageHashCode,
                                              FileState.Unknown, FileState.Unknown, false, false, _downloadHelper, _shellSettings, satellitePackageModuleItemID, level0MenuItemID);


                    tempModuleList.Add(item);
                }

                //Add all the dynamic modules
                foreach (var menuItemInfo in menuList)
                {
                    // Each menu item of type 2 becomes its own Url module. The URL serves as both
                    // module name and file name, and the version is fixed at 1.0.0.0.
                    if (menuItemInfo.Type == 2)    // 2= Is internet page.
                    {
                        var moduleVersion = new Version(1, 0, 0, 0);
                        var debugVersion = new Version(1, 0, 0, 0);

                        var url = menuItemInfo.Url;

                        // The id is offset by 10000, so menu item 5 becomes module item 10005.
                        // These items carry no hash and no size.
                        var item = new ModuleItem(ClientModuleType.Url, 10000 + menuItemInfo.Id, 0, url, menuItemInfo.Text, "", url, "", ObjectAttributes.FromClient | ObjectAttributes.AudienceFirm | ObjectAttributes.NonMoleculePlugin | ObjectAttributes.ExcludeFromRestart, CompatibleParameters.N0_RequirementsForModuleToFit, InstrumentTypes.None, 0, ModuleSize.Empty, ModuleSize.Empty,
                            PanelCreationModes.WithoutSecondaryIcon,
                                                  moduleVersion, debugVersion, noUpgradeMode, "", "", FileState.Unknown,
                                                  FileState.Unknown, false, false, _downloadHelper, _shellSettings, -1, -1);
                        tempModuleList.Add(item);
                    }
                }

                //Now we need to make sure the modules are sorted!
                tempModuleList.Sort(new ModuleItemComparer());

                // Installs the list and rebuilds the file list before local versions are computed,
                // because UpdateLocalVersionInfo iterates _moduleFiles.
                SetModuleList(tempModuleList);

                // Retrieve local version information for all
                // new modules and update the internal status
                UpdateLocalVersionInfo();
            }
            catch (Exception ex)
            {
                // critical exceptions should stop the execution right away
                if (Util.IsCriticalException(ex))
                {
                    // Critical exceptions are rethrown at once without logging. Every other
                    // exception is logged as fatal and rethrown as well, so a caller always sees
                    // the failure.
                    throw;
                }

                ClientStation.Log.Fatal("ModuleHandler.CreateModuleList() - exception while loading module list", ex);
                throw;
            }
        }

        /// <summary>
        /// Only SharedAssembly, Executable, Module, File and FileCache items produce file entries.
        /// Url items and other types yield none.
        /// </summary>
        private List<IDownloadableFile> CreatedModuleFilesList(IEnumerable<ModuleItem> moduleItems)
        {
            var files = new List<IDownloadableFile>();
            foreach (ModuleItem moduleItem in moduleItems)
            {
                switch (moduleItem.ModuleTypeId)
                {
                    case ClientModuleType.SharedAssembly:
                    case ClientModuleType.Executable:
                    case ClientModuleType.Module:
                        AddFileToModuleFilesList(files, moduleItem);
                        // A satellite resource gets its own file entry only when it exists, the
                        // module has the SatelliteResourcesMustBeIndependentFile attribute, and
                        // the UI culture name is not exactly "en".
                        if (moduleItem.SatelliteResource != null && moduleItem.CheckOA(ObjectAttributes.SatelliteResourcesMustBeIndependentFile) && _shellSettings.CurrentUICulture.Name != "en")
                        {
                            AddFileToModuleFilesList(files, moduleItem.SatelliteResource);
                        }
                        break;

                    case ClientModuleType.File:
                    case ClientModuleType.FileCache:
                        AddFileToModuleFilesList(files, moduleItem);
                        break;
                }
            }

            return files;
        }

        private static void AddFileToModuleFilesList(List<IDownloadableFile> moduleFiles, IDownloadableFile downlodableFile)
        {
            // Deduplicates by RelativeFileName using a case-sensitive ordinal comparison. The
            // first owner is wrapped in a new DownloadableFile, and later owners of the same path
            // are passed to that entry's Add.
            var file = moduleFiles.Find(f => (string.CompareOrdinal(f.RelativeFileName, downlodableFile.RelativeFileName) == 0));
            if (file is null)
            {
                moduleFiles.Add(new DownloadableFile(downlodableFile));
            }
            else
            {
                ((DownloadableFile)file).Add(downlodableFile);
            }
        }

        /// <summary>
        /// Filter the modules to return based on a set of filter flags
        /// </summary>
        internal ModuleItem[] GetModulesFilter(CompatibleParameters compatibleParameters, InstrumentTypes compatibleInstruments)
        {
            // Keeps a module when it overlaps any requested instrument flag and any requested
            // parameter flag. An empty instrument mask or N0_RequirementsForModuleToFit turns off
            // that test.
            var matches = new List<ModuleItem>();

            foreach (var moduleItem in _moduleItems)
            {
                //InstrumentType must be compatible with any one of the flags set.
                if (compatibleInstruments == InstrumentTypes.None || (moduleItem.CompatibleInstruments & compatibleInstruments) != InstrumentTypes.None)
                {
                    //CompatibleParameters must be compatible with any one of the flags set.
                    if (compatibleParameters == CompatibleParameters.N0_RequirementsForModuleToFit || (moduleItem.CompatibleParameters & compatibleParameters) != CompatibleParameters.N0_RequirementsForModuleToFit)
                    {
                        matches.Add(moduleItem);
                    }
                }
            }

            // Sorts with ModuleItem's default comparison, not ModuleItemComparer.
            matches.Sort();
            return matches.ToArray();
        }

        internal ModuleItem[] GetModulesFilter(CompatibleParameters compatibleParameters, CompatibleParameters requiredParameters, CompatibleParameters excludeParameters, IEnumerable<KeyValuePair<InstrumentTypes, bool>> compatibleInstrumentsList)
        {
            // Same as the six-argument overload with no preferred instrument and no inclusive
            // fallback, so only the exact filter applies.
            return GetModulesFilter(compatibleParameters, requiredParameters, excludeParameters, compatibleInstrumentsList, InstrumentTypes.None, false);
        }

        internal ModuleItem[] GetModulesFilter(CompatibleParameters compatibleParameters, CompatibleParameters requiredParameters, CompatibleParameters excludeParameters, IEnumerable<KeyValuePair<InstrumentTypes, bool>> compatibleInstrumentsList, InstrumentTypes preferredInstrumentType, bool inclusiveFilter)
        {
            var matches = new List<ModuleItem>();

            // All modules which has the neccesary flags must be returned.
            foreach (var moduleItem in _moduleItems)
            {
                bool match = false;
                // Exact filter: the parameter test in ModuleMatches must pass first. Then, with a
                // preferred instrument type, the module must overlap it and the list is ignored.
                // Without one, the module must overlap every non-None key in
                // compatibleInstrumentsList, whatever each entry's bool value.
                if (ModuleMatches(moduleItem, compatibleParameters, requiredParameters, excludeParameters))
                {
                    match = true;

                    //InstrumentType must be compatible with some or all of the flags set.
                    if (preferredInstrumentType != InstrumentTypes.None)
                    {
                        // Require this preferred instrument type, ignores compatibleInstrumentsList
                        if ((moduleItem.CompatibleInstruments & preferredInstrumentType) == InstrumentTypes.None)
                            match = false;
                    }
                    else
                    {
                        foreach (var instFlag in compatibleInstrumentsList)
                        {
                            if (instFlag.Key != InstrumentTypes.None && (moduleItem.CompatibleInstruments & instFlag.Key) == InstrumentTypes.None)
                            {
                                match = false;
                                break;
                            }
                        }
                    }
                }

                // If no match on exact filter... try to match the instrument filter
                // if a match is found, there is still no match in the parameter filter
                // find all modules which has the necessary flags for its compatible instruments
                if (!match && inclusiveFilter && ModuleMatches(moduleItem, compatibleParameters |
                    CompatibleParameters.RequiresLogin, // require the module to have
                    // some login requirements
                    requiredParameters, excludeParameters))
                {
                    // dont use default exclusion if this instrument is preferred by client
                    // or if the module does not require login
                    if ((preferredInstrumentType & moduleItem.CompatibleInstruments) == InstrumentTypes.None ||
                        ((compatibleParameters & CompatibleParameters.RequiresLogin) != 0) ||
                        ((moduleItem.CompatibleParameters &
                        (CompatibleParameters.RequiresLogin | CompatibleParameters.NoExplicitLogin)) !=
                        CompatibleParameters.RequiresLogin))
                    {
                        // Only list entries that overlap the module's instruments count. A true
                        // Value accepts the module outright. A false Value accepts it only if it
                        // passes the parameter test with RequiresLogin removed from the compatible
                        // mask.
                        foreach (var instrumentFlag in compatibleInstrumentsList)
                        {
                            if ((instrumentFlag.Key & moduleItem.CompatibleInstruments) !=
                                 InstrumentTypes.None)
                            {
                                // if the require default flag is set, exclude if any match fails
                                if (instrumentFlag.Value || ModuleMatches(moduleItem,
                                    compatibleParameters &
                                    ~CompatibleParameters.RequiresLogin, requiredParameters,
                                    excludeParameters))
                                {
                                    match = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (match)
                {
                    matches.Add(moduleItem);
                }
            }

            matches.Sort();
            return matches.ToArray();
        }

        /// <summary>
        /// True when three tests pass. First, the module has any of the compatible flags, or none
        /// were given. Second, it has every required flag. Third, it has none of the excluded
        /// flags. For example, with required = RequiresLogin, a module lacking that flag fails
        /// whatever else matches.
        /// </summary>
        private bool ModuleMatches(ModuleItem moduleItem, CompatibleParameters compatibleParameters, CompatibleParameters requiredParameters, CompatibleParameters excludeParameters)
        {
            //CompatibleParameters must be compatible with any one of the flags set.
            if (compatibleParameters == CompatibleParameters.N0_RequirementsForModuleToFit || (moduleItem.CompatibleParameters & compatibleParameters) != CompatibleParameters.N0_RequirementsForModuleToFit)
            {
                //CompatibleParameters must be compatible with all of the required flags set.
                if ((moduleItem.CompatibleParameters & requiredParameters) == requiredParameters)
                {
                    if (excludeParameters == CompatibleParameters.N0_RequirementsForModuleToFit || (moduleItem.CompatibleParameters & excludeParameters) == CompatibleParameters.N0_RequirementsForModuleToFit)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        internal ModuleItem[] GetSpecificModules(ObjectAttributes objectAttributes)
        {
            // Keeps modules that have every bit of objectAttributes. A mask with no bits set
            // matches every module.
            var matches = _moduleItems.Where(moduleItem => (moduleItem.ObjectAttributes & objectAttributes) == objectAttributes).ToList();

            matches.Sort();
            return matches.ToArray();
        }

        /// <summary>
        /// Reads the file list built by CreatedModuleFilesList, as GetFileUpdateInfo does.
        /// </summary>
        internal bool IsFilesInNeedOfASilentUpdate => _moduleFiles.Any(file => file.IsSilentUpdateRequired);

        internal ModuleItem GetModuleItemFromUrl(string url, bool searchHelpUrl, out string parameters)
        {
            int length = 0;
            ModuleItem moduleItem = null;

            // Cleaning up the URL to make it easier to match
            if (url.IndexOf("https://", StringComparison.Ordinal) == 0)
            {
                url = url.Substring(8);
            }
            if (url.IndexOf("http://", StringComparison.Ordinal) == 0)
            {
                url = url.Substring(7);
            }
            if (url.IndexOf("//", StringComparison.Ordinal) == 0)
            {
                url = url.Substring(2);
            }
            if (url.Length > 0 && url.IndexOf("/", StringComparison.Ordinal) == url.Length - 1)
            {
                url = url.Substring(0, url.Length - 1);
            }

            // parameters keeps the caller's original case. Matching below runs on a lower-cased
            // copy, and both strings have the same length for the substring step at the end.
            parameters = url;
            url = url.ToLower(CultureInfo.InvariantCulture);

            foreach (ModuleItem mi in _moduleItems)
            {
                // Only Url modules are candidates, including the ones built from menu items. Their
                // URLs are normalised the same way as the input.
                if (mi.ModuleTypeId == ClientModuleType.Url)
                {
                    //Cleaning up the URL to make it easier to match
                    var url2 = mi.Url.ToLower(CultureInfo.InvariantCulture);
                    if (url2.IndexOf("https://", StringComparison.Ordinal) == 0) url2 = url2.Substring(8);
                    if (url2.IndexOf("http://", StringComparison.Ordinal) == 0) url2 = url2.Substring(7);
                    if (url2.IndexOf("//", StringComparison.Ordinal) == 0) url2 = url2.Substring(2);
                    if (url2.Length > 0 && url2.IndexOf("/", StringComparison.Ordinal) == url2.Length - 1) url2 = url2.Substring(0, url2.Length - 1);

                    // Keeps the longest module URL that prefixes the input. Because of >=, a later
                    // module with an equally long prefix replaces an earlier one.
                    if (url.StartsWith(url2) && url2.Length >= length)
                    {
                        length = url2.Length;
                        moduleItem = mi;
                    }
                    else
                        if (searchHelpUrl && url.StartsWith(mi.HelpUrl) && mi.HelpUrl.Length >= length)
                        {
                            length = mi.HelpUrl.Length;
                            moduleItem = mi;
                        }

                    // Doesnt get better than this for now at all..
                    if (length == url.Length && length > 0)
                        break;
                }
            }
            if (moduleItem != null)
            {
                if (length >= url.Length - 1)
                {
                    // if the url is equal to the moduleitem url
                    parameters = string.Empty;
                }
                else
                {
                    parameters = parameters.Substring(length);
                }
            }
            // Null when no Url module matched. parameters then holds the whole cleaned input in
            // its original case.
            return moduleItem;
        }
    }
}
