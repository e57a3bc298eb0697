/*
 * Holds the user's set of tabbed views, saves it to binary files and rebuilds it from them, and
 * picks template files that fit the current screen and UI language. Saving goes through
 * SaveToFile, which backs up the target, lets the serializer call GetObjectData and then checks
 * that the file is not empty. Loading goes through the static Load, whose serialization
 * constructor only keeps a SerializationHandler; DeSerializeWorkspace must then build the views
 * and tabs, and InitializeModules fills them. Each view sits in its own tab of the shell's tab
 * control, and VisibleChanged events track the current and previous view so one is suspended while
 * the other is loaded lazily. Changes are reported through three static events, and the nested
 * LanguageProperties exports and imports view and module titles as one text file per language.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Windows.Forms;
using System.Xml;
using Dalneza.Mits2.Communication;
using log4net;
using Syncfusion.Runtime.Serialization;
using ToolStrip = System.Windows.Forms.ToolStrip;
using Syncfusion.Windows.Forms.Tools;
using Dalneza.FrontEnd;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Serialization goes through ISerializable: GetObjectData writes named values and the
    /// protected constructor receives them, so field attributes do not decide what is stored.
    /// </summary>
    [Serializable]
    internal class WorkSpace : ISerializable
    {
        #region constructor

        /// <summary>
        /// Creates an empty workspace that uses the default backup and restore operations.
        /// </summary>
        public WorkSpace() : this(new WorkSpaceOperations())
        {
        }

        /// <summary>
        /// Key/value settings stored with the workspace as SettingItem objects. SetData and GetData
        /// search it linearly by Id, and GetObjectData writes it as SettingItem1 to SettingItemN.
        /// </summary>
        readonly ArrayList _settingItems = new ArrayList();

        /// <summary>
        /// Creates an empty workspace whose backup and restore calls go to the given operations.
        /// SaveToFile uses them around each write.
        /// </summary>
        public WorkSpace(IWorkSpaceOperations workSpaceOperations)
        {
            ViewList = new List<View>();
            // -1 marks no preferred trade region on a new workspace; a deserialized one without
            // the key gets 0 instead.
            PreferredTradeRegionId = -1;
            PreferredInstrumentTypes = 0x00;
            // By default take the size of the primary monitor
            DesignedForScreenWidth = Screen.PrimaryScreen.Bounds.Width;
            DesignedForScreenHeight = Screen.PrimaryScreen.Bounds.Height;
            WorkspaceTemplate = "";
            WorkspaceSaveFilename = "";
            _workSpaceOperations = workSpaceOperations;
            Filename = "";
            // Linking groups live on the shell and are shared, so a new workspace clears whatever
            // the previous one left. The serialization constructor does not clear them and leaves
            // them to DeSerializeWorkspace.
            Shell.Instance.ModuleLinkingGroups.Clear();
        }

        /// <summary>
        /// Called by the formatter during Load. It sets the same defaults as the public constructor
        /// but builds nothing from the stored data yet. The values are held in a
        /// SerializationHandler until DeSerializeWorkspace runs, because rebuilding needs the file
        /// name and the preference fields that Load sets only after deserialization returns.
        /// </summary>
        protected WorkSpace(SerializationInfo info, StreamingContext c)
        {
            ViewList = new List<View>();
            PreferredTradeRegionId = -1;
            PreferredInstrumentTypes = 0x00;
            // By default take the size of the primary monitor
            DesignedForScreenWidth = Screen.PrimaryScreen.Bounds.Width;
            DesignedForScreenHeight = Screen.PrimaryScreen.Bounds.Height;
            WorkspaceTemplate = "";
            WorkspaceSaveFilename = "";
            Filename = "";

            // Under ISerializable the formatter restores no fields, so a loaded workspace always
            // uses the default operations.
            _workSpaceOperations = new WorkSpaceOperations();
            _serializationHandler = new SerializationHandler(info, c);
        }

        // recreate an object from serialized state
        public void DeSerializeWorkspace(string workspaceFilename)
        {
            // Runs only once: the handler is dropped afterwards. A second call, or a call on a
            // workspace made with the public constructor, does nothing.
            if (_serializationHandler != null)
            {
                DeSerializeWorkspace(_serializationHandler, workspaceFilename);
                _serializationHandler = null;
            }
        }

        // recreate an object from serialized state
        private void DeSerializeWorkspace(SerializationHandler serializationHandler, string workspaceFilename)
        {
            // For a dynamic template the loaded file itself becomes the template; otherwise the
            // template name stored in the file is kept.
            if (IsLoadingDynamicWorkspaceTemplate)
            {
                WorkspaceTemplate = workspaceFilename;
            }
            else
            {
                WorkspaceTemplate = serializationHandler.GetValue("WorkspaceTemplate", "");
            }

            // Both values read as 0 when the keys are missing from the file.
            var designedForScreenHeight = serializationHandler.GetValue("DesignedForScreenHeight", 0);
            var designedForScreenWidth = serializationHandler.GetValue("DesignedForScreenWidth", 0);
            // Example: a file named Trading_1280_1024_de.cdt with no stored size gets 1280 by 1024
            // from its name. If the name cannot be parsed either, the primary screen size set by
            // the constructor stays.
            if (designedForScreenHeight == 0 && designedForScreenWidth == 0)
            {
                // deserializing a workspace that was saved prior to this version...
                // try from the file name
                string name;
                string languageCode;

                if (GetWorkspaceDetails(workspaceFilename, out name, out designedForScreenWidth, out designedForScreenHeight, out languageCode))
                {
                    DesignedForScreenWidth = designedForScreenWidth;
                    DesignedForScreenHeight = designedForScreenHeight;
                }
            }
            else
            {
                DesignedForScreenHeight = designedForScreenHeight;
                DesignedForScreenWidth = designedForScreenWidth;
            }

            // For a dynamic template, Load has already copied the user's preferences into these
            // properties. The stored values must not overwrite them before the view filter below
            // uses them.
            if (!IsLoadingDynamicWorkspaceTemplate)
            {
                PreferredInstrumentTypes = serializationHandler.GetValue("PreferredInstrumentTypes", InstrumentTypes.None);
                PreferredTradeRegionId = serializationHandler.GetValue("PreferredTradeRegionID", 0);
            }

            {
                // Setting keys are numbered from 1, as in GetObjectData; whatever each key reads
                // back as is added to the list, null included.
                int settingItemCount = serializationHandler.GetValue("WorkspaceItems", 0);
                for (int i = 1; i <= settingItemCount; i++)
                {
                    var item = serializationHandler.GetValue("SettingItem" + i.ToString(CultureInfo.InvariantCulture), (SettingItem)null);
                    _settingItems.Add(item);
                }
            }
            // Linking groups are restored before any view is prepared, so LoadGroupsIntoView has
            // them when a view is first shown.
            Shell.Instance.ModuleLinkingGroups.DeSerialize(serializationHandler);

            View currentView = null;
            // Tab index that was selected when the file was saved. It is adjusted below when views
            // before it, or the selected view itself, are skipped.
            int currentIndex = serializationHandler.GetValue("SelectedViewIndex", 0);
            {
                // View keys are numbered from 0, unlike the setting keys. A missing count reads as
                // 0 without being logged, and a view that reads back as null gets no entry in
                // ViewList.
                int viewCount = serializationHandler.GetValue("ViewCount", 0, SerializationHandler.MissingValueLogAction.DoNotLogMissingValue);

                // Read in all view

                for (int viewIndex = 0; viewIndex < viewCount; viewIndex++)
                {
                    View view = serializationHandler.GetValue("View_" + viewIndex.ToString(CultureInfo.InvariantCulture), (View)null);

                    if (currentView == null)
                        currentView = view;

                    if (view != null)
                    {
                        // The name is the key the view was read from, so view names follow their
                        // position in the file, for example View_2.
                        view.Name = "View_" + viewIndex.ToString(CultureInfo.InvariantCulture);
                        view.ParentWorkspace = this;
                        ViewList.Add(view);
                    }
                }
            }

            // Step 1: pre-deserialize all views
            int index = 0;
            // A while loop with a manual index, because skipped views are removed in place. After
            // RemoveAt the next view moves into the same slot, so the index only advances for kept
            // views.
            while (index < ViewList.Count)
            {
                View view = ViewList[index];
                view.PreDeSerializeView();

                // Only dynamic templates filter views, by the preferred instrument types and trade
                // region. Example: with views at 0, 1 and 2 and index 2 selected, skipping view 1
                // moves the selection to 1. Skipping the selected view itself falls back to the
                // first tab.
                if (IsLoadingDynamicWorkspaceTemplate && view.SkipLoad(PreferredInstrumentTypes, PreferredTradeRegionId))
                {
                    ViewList.RemoveAt(index);
                    if (currentIndex > index)
                    {
                        // Selected view comes after we just removed a view...
                        currentIndex--;
                    }
                    else if (currentIndex == index)
                    {
                        // Selected view is the one we just removed...
                        currentIndex = 0;
                    }
                    view.Dispose();
                    continue;
                }

                // Each kept view gets its own tab and event hooks before it deserializes. The
                // tab's text and image are copied only after DeSerializeView has run.
                TabPageAdv tab = PrepareView(view);
                view.DeSerializeView();
                SetTabProperties(tab);
                index++;
            }
            // Views stored without an ID (0) are numbered after the highest ID found on the tabs.
            // Example: tabs with IDs 3, 0 and 5 give the second view ID 6.
            int nextViewId = NextViewID();
            for (int i = 0; i < ViewList.Count; i++)
            {
                View view = ViewList[i];
                if (view.ViewID == 0)
                {
                    view.ViewID = nextViewId;
                    nextViewId++;
                }
            }

            // The stored tab index is applied only when at least one tab exists; the selected
            // tab's view becomes current and is made visible.
            if (Shell.Instance.TabViews.TabPages.Count > 0)
            {
                Shell.Instance.TabViews.SelectedIndex = currentIndex;
                _currentView = GetViewOnTab(Shell.Instance.TabViews.SelectedTab);
                if (_currentView != null)
                {
                    _currentView.Visible = true;
                }
            }
            // Clearing the flag limits the template filtering to this one load.
            IsLoadingDynamicWorkspaceTemplate = false;
        }
		#endregion constructor
		#region properties

        /// <summary>
        /// Path of the file the workspace was last loaded from or saved to. It is empty for a new
        /// workspace, which makes ShouldSaveAs true.
        /// </summary>
        public string Filename { get; internal set; }

		// Suggested filename to save as
		public string WorkspaceSaveFilename { get; set; }

        // set to true if this workspace was loaded as an AutoTemplate along with a module
        // we don't want to prompt for a different template if we find it is modified
        public bool WorkspaceLoadedWasAutoTemplate { get; set; }

		// The last (static) workspace template loaded
		public string WorkspaceTemplate { get; set; }

		// Screen size the workspace designed with.
		public int DesignedForScreenHeight { get; set; }

		// Screen size the workspace designed with.
		public int DesignedForScreenWidth { get; set; }

        /// <summary>
        /// Instrument types and trade region that decide which views a dynamic template keeps; both
        /// are also written to the file.
        /// </summary>
        public InstrumentTypes PreferredInstrumentTypes { get; set; }
		public int PreferredTradeRegionId { get; set; }

        // set the PreferredRegionID filter if we're loading a template
        public bool IsLoadingDynamicWorkspaceTemplate { get; set; }

        /// <summary>
        /// GetObjectData does not write it, and each constructor creates it again.
        /// </summary>
        [NonSerialized]
        private readonly IWorkSpaceOperations _workSpaceOperations;

        /// <summary>
        /// Holds the deserialized values from the serialization constructor until
        /// DeSerializeWorkspace consumes them; null at all other times.
        /// </summary>
        private SerializationHandler _serializationHandler;
        #endregion properties

        #region fields

		// Set when the workspace is changed by some action.
		public bool Touched { get; set; }

        // Set when we are deleting all workspaces (see Clear())
        public bool WorkspaceDeleting { get; private set; }

        /// <summary>
        /// Views in load or creation order; new views are appended as their tabs are added. Saving
        /// reads the tabs, not this list, so tab order at save time becomes list order on the next
        /// load.
        /// </summary>
        public List<View> ViewList { get; private set; }

        #endregion fields

        #region new workspace event

        /// <summary>
        /// Static events shared by every workspace instance. Each is raised with the workspace as
        /// sender, so handlers must check which workspace it came from.
        /// </summary>
        public static event EventHandler Changed;
        public static event EventHandler SelectedModuleChanged;
        public static event EventHandler SelectedViewChanged;

        #endregion new workspace event

        /// <summary>
        /// Tab count at which CreateView refuses a new view, except in edit mode.
        /// </summary>
        private const int MaxViews = 20;

        /// <summary>
        /// Must run after DeSerializeWorkspace has built the views; views whose IsInitialized is
        /// false are skipped.
        /// </summary>
        public void InitializeModules()
        {
            // Step 2 - Now do the deserializing stuff - load the modules in the views.
            foreach (View view in ViewList)
            {
                if (view.IsInitialized)
                    view.LoadModulesIntoView();
            }
        }

        /// <summary>
        /// Recording the view as previous means a later VisibleChanged for the same view neither
        /// suspends it nor reloads its modules.
        /// </summary>
        public void ResumeCurrentView()
        {
            if (_currentView != null)
            {
                _currentView.ResumeView();
                _previousView = _currentView;
            }
        }

	    /// <summary>
	    /// The view's parent is the tab that PrepareView created for it, so this brings the current
	    /// view's tab to the front.
	    /// </summary>
	    public void SelectCurrentView()
	    {
	        Shell.Instance.TabViews.SelectedTab = _currentView.Parent as TabPageAdv;
	    }

	    // Remove the current viewer and frees up all the ModuleSockets and plugins.
	    public void DeleteView()
	    {
	        // delete current view
	        DeleteView(_currentView);
	    }

        /// <summary>
        /// Removes the view from the list and from the tab control, then disposes it. Handlers are
        /// detached first so its visibility changes during teardown do not reach
        /// view_SelectedViewChanged. Forgetting the previous view keeps it from being suspended
        /// later. A null view only refreshes the current view.
        /// </summary>
        public void DeleteView(View view)
        {
            Touched = true;
            _previousView = null;

            if (view != null)
            {
                UnhookView(view);
                view.Clear();
                ViewList.Remove(view);
                // get tab, clear controls and delete
                TabPageAdv tab = view.Parent as TabPageAdv;
                if (tab != null)
                {
                    // The view is taken off the tab before the tab is disposed, since disposing a
                    // control also disposes its children; the view is disposed on its own below.
                    tab.Controls.Clear();
                    tab.Dispose();
                    Shell.Instance.TabViews.TabPages.Remove(tab);
                }

                view.Dispose();
            }

            // The current view becomes the view on whatever tab is now selected, or null when no
            // tabs remain; this also runs for a null argument.
            _currentView = GetViewOnTab(Shell.Instance.TabViews.SelectedTab);
        }

        /// <summary>
        /// Replaces the data of an existing setting with the same id, otherwise appends a new one,
        /// so each id appears at most once through this method.
        /// </summary>
        public void SetData(string id, object data)
	    {
	        SettingItem item = FindSetting(id);
	        if (item != null)
	        {
	            item.Data = data;
	        }
	        else
	        {
	            var newItem = new SettingItem(id, data);
	            _settingItems.Add(newItem);
	        }
	    }

        /// <summary>
        /// Returns null both for an unknown id and for a setting stored with null data.
        /// </summary>
        public object GetData(string id)
	    {
	        object data = null;
	        SettingItem item = FindSetting(id);
	        if (item != null)
	        {
	            data = item.Data;
	        }
	        return data;
	    }

        /// <summary>
        /// Stops at the first view that refuses; a workspace with no views can always close.
        /// </summary>
        public bool CanClose()
        {
            // Ask views if they can be closed

            foreach (View view in ViewList)
            {
                if (!view.CanBeClosed())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when the workspace must be saved under a new name: it has no file, it came from a
        /// static template (.cst), or it came from a dynamic template (.cdt) outside edit mode. In
        /// edit mode a .cdt is saved in place, and a .cs2 always is.
        /// </summary>
        public bool ShouldSaveAs
        {
            get
            {
                string filename = Filename;
                return (string.IsNullOrEmpty(filename) || IsStaticWorkspaceTemplateFile(filename) || (!ClientStation.Shell.EditMode && IsDynamicWorkspaceTemplateFile(filename)));
            }
        }

        /// <summary>
        /// An empty name saves to the current Filename. With changeTemplateExtension the extension
        /// is replaced by .cs2, so Trading.cdt becomes Trading.cs2.
        /// </summary>
        public bool Save(string filename, bool changeTemplateExtension)
        {
            if (string.IsNullOrEmpty(filename))
            {
                filename = Filename;
            }
            if (changeTemplateExtension)
            {
                filename = Path.ChangeExtension(filename, ".cs2");
            }
            return SaveToFile(filename);
        }

        /// <summary>
        /// Returns false without writing when the name is empty or there are no views. Otherwise it
        /// backs up the existing file, saves favourites, writes the workspace and checks the file
        /// is not empty. Only then do Filename change and Touched clear.
        /// </summary>
        private bool SaveToFile(string filename)
        {
            bool succeeded = false;

            if (filename.Length > 0 && ViewListCount() > 0)
            {
                bool backedUp = _workSpaceOperations.BackupWorkspace(filename);  //takes the passed in file and copy it to a .bak file
                if(!backedUp)
                {
                    string msg = string.Format(CultureInfo.CurrentCulture, Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.WorkspaceFailedBackup1, filename);
                }

                // Favourites are saved on every workspace save, before the workspace file is
                // written.
                ClientStation.Shell.Instruments.SaveFavorites();

                // Saving under a template extension records that file as the workspace's template.
                if (IsStaticWorkspaceTemplateFile(filename) || IsDynamicWorkspaceTemplateFile(filename))
                {
                    WorkspaceTemplate = filename;
                }

                // create/binary write/close workspace file
                WriteWorkspaceToFile(filename);


                // GetFileSize returns 0 for a missing file as well as an empty one, so both count
                // as a failed write.
                if (GetFileSize(filename) > 0)
                {
                    succeeded = true;
                    Filename = filename;
                    Touched = false;
                }
                else
                {
                    ClientStation.Log.Error("Workspace has zero size: " + filename);

                    bool failedToRestoreBackup = false;
                    // The backup is restored only if one was made; a failed restore adds a second
                    // line to the error that is thrown.
                    if (backedUp == true && _workSpaceOperations.RestoreWorkspace(filename) == false)    //need to restore the .bak file if backed up.
                    {
                        ClientStation.Log.Error("Failed to restore backup of workspace: " + filename);  
                    
                        failedToRestoreBackup = true;
                    }

                    string saveError = string.Format(CultureInfo.CurrentCulture, Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.WorkSpaceErrorSaving, filename);

                    if (failedToRestoreBackup == true)
                    {
                        saveError = saveError + Environment.NewLine + string.Format(CultureInfo.CurrentCulture, Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.WorkspaceFailedRestore1, filename);
                    }

                    // An empty file ends in an exception rather than a false return.
                    throw new ClientStationException(saveError);
                }
            }

            return succeeded;
        }

        // Virtual method for unit testing purposes.
        protected virtual int ViewListCount()
        {
            return ViewList.Count;
        }

        /// <summary>
        /// Serializes the whole workspace under the key Workspace, which Load reads back; the
        /// serializer calls GetObjectData. The five listed exception types are logged and rethrown
        /// as ClientStationException with the file name, and any other exception passes through
        /// unchanged. The stream is closed on every path.
        /// </summary>
        private void WriteWorkspaceToFile(string fileName)
        {
            Stream fs = null;
            try
            {
                // The file is opened inside the try, so an exception from opening it is wrapped as
                // well.
                fs = CreateFileStream(fileName);

                var serializer = new AppStateSerializer(Syncfusion.Runtime.Serialization.SerializeMode.BinaryFmtStream, fs);
                serializer.SerializeObject("Workspace", this);
                serializer.PersistNow();
                fs.Flush();
            }
            catch (ArgumentOutOfRangeException e)
            {
                ClientStation.Log.Error("Failed to save workspace: " + fileName, e);
                throw new ClientStationException(string.Format(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.WorkspaceFailedSave1, fileName), e);
            }
            catch (NotSupportedException e)
            {
                ClientStation.Log.Error("Failed to save workspace: " + fileName, e);
                throw new ClientStationException(string.Format(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.WorkspaceFailedSave1, fileName), e);
            }
            catch (IOException e)
            {
                ClientStation.Log.Error("Failed to save workspace: " + fileName, e);
                throw new ClientStationException(string.Format(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.WorkspaceFailedSave1, fileName), e);
            }
            catch (SecurityException e)
            {
                ClientStation.Log.Error("Failed to save workspace: " + fileName, e);
                throw new ClientStationException(string.Format(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.WorkspaceFailedSave1, fileName), e);
            }
            catch (UnauthorizedAccessException e)
            {
                ClientStation.Log.Error("Failed to save workspace: " + fileName, e);
                throw new ClientStationException(string.Format(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.WorkspaceFailedSave1, fileName), e);
            }
            finally
            {
                if (fs != null) fs.Close();
            }
        }

        // Pass filestream to constructor of serializer, causes file to get open ONLY when we attempt to save the file.
        protected virtual Stream CreateFileStream(string fileName)
        {
            // FileMode.Create truncates an existing file, and the backup taken in SaveToFile is
            // what lets it be restored after an empty write. FileShare.None keeps other handles
            // out while it is open.
            var fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
            return fs;
        }

        /// <summary>
        /// Writes one translation file per shell language into path, named after the current
        /// Filename. A ClientStationException raised along the way is logged and turned into false.
        /// </summary>
        internal bool ExportDynamicWorkspaceLanguagesProperties(string path)
        {
            try
            {
                LanguageProperties lp = new LanguageProperties(this);
                return lp.ExportLanguage(path, Filename);
            }
            catch (ClientStationException e)
            {
                ClientStation.Log.Error("Language Export halted : " + e.Message);
            }
            return false;
        }
        /// <summary>
        /// Reads the translation files back into the views and modules. A ClientStationException,
        /// such as one for a non-numeric view ID in a line, is logged and returns false.
        /// </summary>
        internal bool ImportDynamicWorkspaceLanguagesProperties(string path)
        {
            try
            {
                LanguageProperties lp = new LanguageProperties(this);
                return lp.ImportLanguage(path, Filename);
            }
            catch (ClientStationException e)
            {
                ClientStation.Log.Error("Language Import halted : " + e.Message);
            }
            return false;
        }
        /// <summary>
        /// Opens and deserializes a workspace, returning null on failure or throwing
        /// ClientStationException when throwOnError is set. The returned workspace has no views
        /// yet: the caller must still call DeSerializeWorkspace with the file name and then
        /// InitializeModules.
        /// </summary>
        public static WorkSpace Load(string filename, ClientTradePreferences preferences, bool throwOnError, out string errorMessage)
        {
            WorkSpace workSpace = null;
            errorMessage = "";

            if (!File.Exists(filename))
            {
                ClientStation.Log.Error("Workspace not found: " + filename);
                errorMessage = string.Format(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.WorkspaceErrorNotFound1, filename);
                if (throwOnError)
                {
                    throw new ClientStationException(errorMessage);
                }

                return null;
            }
            // load and deserialise workspace file

            try
            {
                AppStateSerializer deserializer;
                using (var filestream = File.OpenRead(filename))
                {
                    deserializer = new AppStateSerializer(Syncfusion.Runtime.Serialization.SerializeMode.BinaryFmtStream, filestream);
                }

                // SerializationState is static, so it is reset before each load; otherwise an
                // error left by an earlier load would fail this one.
                SerializationHandler.SerializationState = SerializationHandler.ErrorLevel.NoError;
                workSpace = deserializer.DeserializeObject("Workspace") as WorkSpace;

                // A null result or an Error state discards the workspace. When the result is null
                // and the state is Exception, the handler's status text replaces the generic
                // message.
                if (workSpace == null || SerializationHandler.SerializationState == SerializationHandler.ErrorLevel.Error)
                {
                    errorMessage = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.WorkSpaceErrorLoading;
                    workSpace = null;
                    if (SerializationHandler.SerializationState == SerializationHandler.ErrorLevel.Exception)
                    {
                        errorMessage = SerializationHandler.GetStatusText();
                    }
                    if (throwOnError && !string.IsNullOrEmpty(errorMessage))
                    {
                        throw new ClientStationException(errorMessage);
                    }
                }
                else if (preferences != null)
                {
                    // For a dynamic template (.cdt) the user's instrument types and trade region
                    // replace the stored preferences. The flag makes DeSerializeWorkspace skip
                    // views that do not fit them; other files load every view.
                    workSpace.IsLoadingDynamicWorkspaceTemplate = false;
                    if (IsDynamicWorkspaceTemplateFile(filename))
                    {
                        workSpace.IsLoadingDynamicWorkspaceTemplate = true;
                        workSpace.PreferredInstrumentTypes = preferences.InstrumentsOfInterest;
                        workSpace.PreferredTradeRegionId = preferences.TradeRegion.Id;
                    }
                }
                if (workSpace != null)
                {
                    // Filename is set only for a workspace that survived the checks above;
                    // ShouldSaveAs later uses its extension.
                    workSpace.Filename = filename;
                }
            }
            catch (ClientStationException)
            {
                // Errors already turned into user messages above pass through without being
                // wrapped again.
                throw;
            }
            catch (Exception e)
            {
                // Critical exceptions propagate; any other failure becomes the generic load error.
                if (Util.IsCriticalException(e))
                {
                    throw;
                }

                ClientStation.Log.Error("Failed to load workspace: " + filename);
                errorMessage = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.WorkSpaceErrorLoading;
                if (throwOnError)
                {
                    throw new ClientStationException(errorMessage, e);
                }
            }
            return workSpace;
        }

        // Display the open file dialog.
        public static DialogResult ShowOpenFileDialog(out string filename)
        {
            filename = "";

            using (var dialog = new OpenFileDialog())
            {
                // The filters are listed as workspace, dynamic template, static template, and the
                // dialog opens in the user's save folder.
                dialog.Filter = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.Workspace+" (*.cs2)|*.cs2" + "|" + Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.DynamicWorkspaceTemplate +
                                " (*.cdt)|*.cdt" + "|" + Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.StaticWorkspaceTemplate + " (*.cst)|*.cst";

                dialog.InitialDirectory = FileHelper.GetDirectoryName(ClientStation.Shell.ShellSettings.UserSaveFolder);

                // The ampersand is the menu's mnemonic marker, so it is stripped before the menu
                // text is used as a title.
                dialog.Title = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.SystemMenuFileOpen.Replace("&", "");

                var result = dialog.ShowDialog(ClientStation.Shell.MainWindow);
                if (result == DialogResult.OK)
                {
                    filename = dialog.FileName;
                }
                return result;
            }
        }
        /// <summary>
        /// Splits the file name, without its extension, at underscores into
        /// name_width_height_language. Example: Trading_1920_1080_de.cdt gives Trading, 1920, 1080
        /// and de and returns true, and Trading_1920_1080 gives an empty language code and also
        /// returns true. On false, width and height are -1.
        /// </summary>
        public static bool GetWorkspaceDetails(string filename, out string name, out int width, out int height, out string languageCode)
        {
            name = languageCode = "";
            width = height = -1;
            String Filename = Path.GetFileNameWithoutExtension(filename);
            Int32 Index = Filename.IndexOf("_");

            // The index must be above 0, so a name that starts with an underscore, such as
            // _1920_1080, has no separator and the whole stem becomes the name.
            if (Index > 0)
            {
                name = Filename.Substring(0, Index);
                Filename = Filename.Substring(Index+1);
            }
            else
            {
                name = Filename;
                return false;
            }
            
            
            try
            {
                Index = Filename.IndexOf("_");
                if (Index > 0)
                {
                    // A width with no following underscore, as in Trading_1920, returns false with
                    // width still -1.
                    width = Int32.Parse(Filename.Substring(0, Index));
                    Filename = Filename.Substring(Index+1);
                }
                else
                {
                    return false;
                }

                Index = Filename.IndexOf("_");
                if (Index > 0)
                {
                    // The height may end the stem, in which case the language code is empty. A
                    // height that is not a number, as in Trading_1920_high, throws FormatException
                    // below. Parsing uses the current culture.
                    height = Int32.Parse(Filename.Substring(0, Index));
                    Filename = Filename.Substring(Index+1);
                }
                else
                {
                    height = Int32.Parse(Filename);
                    Filename = "";
                }
                // Everything after the height's underscore is the language code, underscores
                // included, so Trading_1920_1080_de_CH gives de_CH.
                languageCode = Filename;
                return true;
            }
            catch (ArgumentException)
            {
                // A failed parse resets both sizes, so a width parsed before the failure never
                // reaches the caller.
                width = height = -1;
            }
            catch (FormatException)
            {
                width = height = -1;
            }
            catch (OverflowException)
            {
                width = height = -1;
            }
            return false;
        }

        /// <summary>
        /// Returns 0 for a missing file, so SaveToFile treats a file that was never created like an
        /// empty one.
        /// </summary>
        protected virtual long GetFileSize(String filename)
        {
            if (!File.Exists(filename)) 
                return 0;

            FileInfo fileInfo = new FileInfo(filename);
            return fileInfo.Length;
        }
        
        /// <summary>
        /// Walks the list backwards so RemoveAt does not shift entries still to be visited. Names
        /// without an exact .cst or .cdt extension are only dropped from the list. Template files
        /// whose name the module list does not contain are also deleted from disk. A failed delete
        /// is logged and skipped unless the exception is critical.
        /// </summary>
        private static void DeleteTemplatesNotInModuleList(ref List<string> filenames)
        {
            for (int index = filenames.Count - 1; index >= 0; index--)
            {
                var filename = filenames[index];
                
                // make sure it's got a workspace extension first
                if (string.Compare(Path.GetExtension(filename), ".cst", StringComparison.InvariantCultureIgnoreCase) != 0 &&
                    string.Compare(Path.GetExtension(filename), ".cdt", StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    filenames.RemoveAt(index);
                }
                // Check to see if it is a module template - if so delete it, otherwise ignore it
                else if (!ClientStation.Shell.Modules.IsFilenamePresent(Path.GetFileName(filename)))
                {
                    ClientStation.Log.Info("Not an AutoTemplate in the module list. Deleting file: " + filename);
                    filenames.RemoveAt(index);
                    try
                    {
                        File.Delete(filename);
                    }
                    catch (Exception exc)
                    {
                        ClientStation.Log.Error("WorkSpace.DeleteTemplatesNotInModuleList() - Could not delete workspace template file file: " + filename, exc);
                        if (Util.IsCriticalException(exc))
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans the executable's folder for .cdt and .cst files and returns the templates that fit
        /// the primary screen and UI language. Exact size with the UI language comes first, then
        /// neutral-language and smaller-screen matches as below. Templates with another language, a
        /// larger size or an unparsed name are not returned. A non-critical error is logged and
        /// whatever result holds at that point is returned.
        /// </summary>
        internal static List<WorkspaceTemplateItem> GetSuitableWorkspaceTemplates()
        {
            var result = new List<WorkspaceTemplateItem>();

            var languageDimensions = new List<WorkspaceTemplateItem>();
            var smallerDimensions = new List<WorkspaceTemplateItem>();
            var neutralLanguage = new List<WorkspaceTemplateItem>();
            var otherTemplates = new List<WorkspaceTemplateItem>();
            
            try
            {
                var filenames = new List<string>(Directory.GetFiles(Path.GetDirectoryName(Application.ExecutablePath), "*.cdt"));
                filenames.AddRange(Directory.GetFiles(Path.GetDirectoryName(Application.ExecutablePath), "*.cst"));

                if (filenames.Count > 0)
                {
                    DeleteTemplatesNotInModuleList(ref filenames);

                    foreach (var filename in filenames)
                    {
                        if (File.Exists(filename))
                        {
                            // When the file belongs to a module, the module's display name
                            // replaces the name taken from the file name, and the matching below
                            // compares these names.
                            var moduleItem = ClientStation.Shell.Modules.GetModuleItemFromFilename(Path.GetFileName(filename));

                            string name;
                            int width;
                            int height;
                            string languageCode;
                            var recognized = GetWorkspaceDetails(filename, out name, out width, out height, out languageCode);
                            if (moduleItem != null)
                            {
                                name = moduleItem.DisplayName;
                            }

                            var item = new WorkspaceTemplateItem(name, filename, width, height, languageCode, recognized);

                            if (recognized)
                            {
                                // Language matches compare against both the two-letter code and
                                // the full culture name, ignoring case. Example: with a de-DE UI
                                // culture on a 1920 by 1080 screen, A_1920_1080_de goes to result,
                                // A_1920_1080 to neutralLanguage, B_1280_1024_de to
                                // languageDimensions, B_1280_1024 to smallerDimensions, and
                                // C_2560_1440 nowhere.
                                if (width == Screen.PrimaryScreen.Bounds.Width && height == Screen.PrimaryScreen.Bounds.Height)
                                {
                                    if (string.Compare(languageCode, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, true) == 0 ||
                                        string.Compare(languageCode, CultureInfo.CurrentUICulture.Name, true) == 0)
                                        result.Add(item);
                                    else if (languageCode.Length == 0)
                                        neutralLanguage.Add(item);
                                }
                                else if (width <= Screen.PrimaryScreen.Bounds.Width && height <= Screen.PrimaryScreen.Bounds.Height)
                                {
                                    if (string.Compare(languageCode, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, true) == 0 ||
                                        string.Compare(languageCode, CultureInfo.CurrentUICulture.Name, true) == 0)
                                        languageDimensions.Add(item);
                                    else if (languageCode.Length == 0) 
                                        smallerDimensions.Add(item);
                                }
                            }
                            else
                            {
                                otherTemplates.Add(item);
                            }
                        }
                    }
                    // exact language and screen size matches are already in the result list
                    result.Sort();
                    // Each bucket is sorted before the duplicate checks, so when two entries share
                    // a name, the one that sorts first is kept.
                    neutralLanguage.Sort();
                    languageDimensions.Sort();
                    smallerDimensions.Sort();
                    otherTemplates.Sort();

                    // exact screen size, neutral language
                    var neutralResult = new List<WorkspaceTemplateItem>();
                    // A neutral exact-size template is added only when no language-matched
                    // exact-size template has the same name, and only once per name. In the
                    // example, A_1920_1080 is dropped because A_1920_1080_de is in result.
                    foreach (var item in neutralLanguage)
                    {
                        var found = false;
                        // can't already be in the result list
                        foreach (var workSpaceTemplateItem in result)
                        {
                            if (item.Name == workSpaceTemplateItem.Name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            var alreadyAdded = false;
                            foreach (var workSpaceTemplateItem in neutralResult)
                            {
                                if (item.Name == workSpaceTemplateItem.Name)
                                {
                                    alreadyAdded = true;
                                    break;
                                }
                            }
                            if (!alreadyAdded)
                            {
                                neutralResult.Add(item);
                            }
                        }
                    }

                    // language match, smaller screen size
                    var finalResult = new List<WorkspaceTemplateItem>();
                    // Language-matched smaller templates are added once per name, unless that name
                    // already has an exact-size match in result.
                    foreach (var item in languageDimensions)
                    {
                        var found = false;
                        // can't already be in the result list
                        foreach (var workSpaceTemplateItem in result)
                        {
                            if (item.Name == workSpaceTemplateItem.Name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            var alreadyAdded = false;
                            foreach (var workSpaceTemplateItem in finalResult)
                            {
                                if (item.Name == workSpaceTemplateItem.Name)
                                {
                                    alreadyAdded = true;
                                    break;
                                }
                            }
                            if (!alreadyAdded)
                            {
                                finalResult.Add(item);
                            }
                        }
                    }

                    // neutral language, smaller screen size
                    foreach (var item in smallerDimensions)
                    {
                        // A neutral smaller template is dropped when its name has an exact-size
                        // match, or a language match at least as wide and as tall. In the example,
                        // B_1280_1024 is dropped because B_1280_1024_de covers its size;
                        // B_1024_768 would be dropped too, while B_1600_900 would be kept.
                        var found = false;
                        // can't already be in the result list
                        foreach (var workSpaceTemplateItem in result)
                        {
                            if (item.Name == workSpaceTemplateItem.Name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            // or covered by a language match of at least this size
                            foreach (var workSpaceTemplateItem in languageDimensions)
                            {
                                if (item.Name == workSpaceTemplateItem.Name &&
                                    item.Width <= workSpaceTemplateItem.Width && item.Height <= workSpaceTemplateItem.Height)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                var alreadyAdded = false;
                                // This shares neutralResult with the exact-size neutral templates,
                                // so a name added there is not added again at a smaller size.
                                foreach (var workSpaceTemplateItem in neutralResult)
                                {
                                    if (item.Name == workSpaceTemplateItem.Name)
                                    {
                                        alreadyAdded = true;
                                        break;
                                    }
                                }
                                if (!alreadyAdded)
                                {
                                    neutralResult.Add(item);
                                }
                            }
                        }
                    }
                    // All three groups are merged and sorted together, so the final order comes
                    // from the item comparison, not from the priority of the groups.
                    result.AddRange(neutralResult);
                    result.AddRange(finalResult);
                    result.Sort();
                }
            }
            catch (Exception e)
            {
                if (Util.IsCriticalException(e))
                {
                    throw;
                }
                ClientStation.Log.Error("Error retrieving workspace templates.", e);
            }
            return result;
        }
        /// <summary>
        /// Accepts .cs2 workspaces and both template extensions, ignoring case; null or empty names
        /// are rejected.
        /// </summary>
        internal static bool IsWorkspaceFile(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }
            var extension = Path.GetExtension(filename);
            return (String.Compare(extension, ".cs2", true, CultureInfo.InvariantCulture) == 0 || IsDynamicWorkspaceTemplateFile(filename) || IsStaticWorkspaceTemplateFile(filename));
        }
        internal static bool IsWorkspaceTemplateFile(string filename)
        {
            return (IsDynamicWorkspaceTemplateFile(filename) || IsStaticWorkspaceTemplateFile(filename));
        }
        /// <summary>
        /// Extension checks ignore case, so Trading.CDT counts as a dynamic template.
        /// </summary>
        internal static bool IsDynamicWorkspaceTemplateFile(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }
            return string.Compare(Path.GetExtension(filename), ".cdt", StringComparison.InvariantCultureIgnoreCase) == 0;
        }
        internal static bool IsStaticWorkspaceTemplateFile(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }
            return string.Compare(Path.GetExtension(filename), ".cst", StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Creates a new view that copies the current one; see CreateView.
        /// </summary>
        internal bool CloneView()
        {
            return CreateView(true);
        }

        internal bool AddView()
        {
            return CreateView(false);
        }

        /// <summary>
        /// Creates a tab sized like the first existing tab, or like the shell when there is none.
        /// The view is docked in it to fill the tab, with TopLevel cleared so it can be placed
        /// among the tab's controls. Its events are hooked here; DeleteView and Clear detach them.
        /// </summary>
        private TabPageAdv PrepareView(View view)
        {
            var tabPage = new TabPageAdv { ContextMenu = new ContextMenu() };
            if (Shell.Instance.TabViews.TabPages.Count > 0)
            {
                tabPage.Size = Shell.Instance.TabViews.TabPages[0].Size;
            }
            else
            {
                tabPage.Size = Shell.Instance.Size;
            }
            Shell.Instance.TabViews.TabPages.Add(tabPage);
            view.ParentWorkspace = this;
            view.TopLevel = false;
            tabPage.Controls.Add(view);
            view.Dock = DockStyle.Fill;
            view.Show();
            HookView(view);
            return tabPage;
        }

        /// <summary>
        /// Copies the view's caption to the tab, and its image index when that is not negative.
        /// Tabs that hold anything other than exactly one View are left unchanged.
        /// </summary>
        private void SetTabProperties(TabPageAdv tabPage)
        {
            if (tabPage == null)
            {
                return;
            }

            if (tabPage.Controls.Count == 1)
            {
                View view = tabPage.Controls[0] as View;
                if (view != null)
                {
                    if (view.ImageIndex >= 0)
                    {
                        tabPage.ImageIndex = view.ImageIndex;
                    }
                    tabPage.Text = view.Text;
                }
            }
        }

        /// <summary>
        /// Returns one more than the highest ViewID among the views on the tabs, or 1 when there
        /// are none. Views in ViewList that have no tab are not counted.
        /// </summary>
        private int NextViewID()
        {
            int nextID = 0;
            foreach (TabPageAdv tab in Shell.Instance.TabViews.TabPages)
            {
                View view = GetViewOnTab(tab);
                if (view != null && view.ViewID > nextID)
                {
                    nextID = view.ViewID;
                }
            }
            return (nextID + 1);
        }

        /// <summary>
        /// Adds a view, optionally copying the current one, unless the tab limit is reached outside
        /// edit mode, in which case the user is warned. Returns false only when copying throws,
        /// after the new view has been removed again. A limit warning or a copy that reports
        /// failure still returns true.
        /// </summary>
        private bool CreateView(bool copyCurrent)
        {
            if (ClientStation.Shell.EditMode || (Shell.Instance.TabViews.TabPages.Count < MaxViews))
            {
                Cursor.Current = Cursors.WaitCursor;

                var view = new View();
                // The view is listed and given a tab before NextViewID runs, so its own tab is
                // part of the scan that picks its ID.
                ViewList.Add(view);
                TabPageAdv tab = PrepareView(view);
                view.ViewID = NextViewID();

                if (_currentView != null)
                {
                    if (copyCurrent)
                    {
                        // A current view that is not ready is not copied; the new view stays empty
                        // and the same warning as for a failed copy is shown.
                        bool success = false;
                        if (_currentView.IsReady)
                        {
                            try
                            {
                                success = view.Copy(_currentView);
                            }
                            catch (Exception exc)
                            {
                                ClientStation.Log.Error("WorkSpace.CreateView() - failed to copy view.", exc);
                                // NullReferenceException is not rethrown here, even when
                                // IsCriticalException reports it as critical. Like other errors it
                                // removes the new view and returns false.
                                if (Util.IsCriticalException(exc) && !(exc is NullReferenceException))
                                {
                                    throw;
                                }
                                DeleteView(view);
                                return false;
                            }
                        }
                        else
                        {
                            ClientStation.Log.Warn("WorkSpace.CreateView() - Original view was not ready to copy.");
                        }
                        if (!success)
                        {
                            // copy failed.
                            UserMessage.Warning(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.WorkspaceErrorCopyingView);
                        }
                    }
                }

                //  Make it visible
                SetTabProperties(tab);
                
                // _currentView is set first because SelectCurrentView finds the tab through it.
                _currentView = view;
                SelectCurrentView();
                Touched = true;
                Cursor.Current = Cursors.Default;
            }
            else
            {
                // Max views opened
                UserMessage.Warning(string.Format(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ViewMaximumViewsReached1, MaxViews));
            }

            return true;
        }

        /// <summary>
        /// Null when no view has been selected, or after the last view is deleted.
        /// </summary>
        internal View SelectedView
        {
            get
            {
                return _currentView;
            }
        }

        /// <summary>
        /// Tears down every view and tab, resets favourites and settings, and leaves the workspace
        /// empty and untouched. WorkspaceDeleting stays true for the duration.
        /// </summary>
        internal void Clear()
        {
            // clears workspace

            WorkspaceDeleting = true;

            // Handlers are detached from all views first, so a tab brought forward while others
            // are deleted does not trigger selection handling. DeleteView detaches them again, and
            // the second removal has no effect.
            foreach (View view in ViewList)
            {
                UnhookView(view);
            }

            // this also removes the tabs from tabviews control
            while (ViewList.Count > 0)
            {
                // DeleteView removes the view from ViewList, so index 0 holds the next view until
                // the list is empty.
                DeleteView(ViewList[0]);
            }

            // clear out non-tabviews control stuff
            ViewList.Clear();
            // Also removes any tab that was not tied to a listed view.
            Shell.Instance.TabViews.TabPages.Clear();
            // Favourites are reset only if the instrument handler already exists; this call does
            // not create one.
            InstrumentHandler instruments = ClientStation.Shell.InstrumentsNoCreate;
            if (instruments != null)
            {
                instruments.ResetFavorites();
            }
            ClearSettings();

            _currentView = _previousView = null;
            WorkspaceDeleting = false;
            // DeleteView marks the workspace touched, so the flag is cleared last.
            Touched = false;
        }
        private void ClearSettings()
        {
            _settingItems.Clear();
        }

        /// <summary>
        /// Linear search by exact, case-sensitive id that returns the first match or null.
        /// </summary>
        private SettingItem FindSetting(string id)
        {
            SettingItem settingItem = null;
            foreach (SettingItem item in _settingItems)
            {
                if (item.Id == id)
                {
                    settingItem = item;
                    break;
                }
            }
            return settingItem;
        }

        /// <summary>
        /// The view last shown and resumed, kept so it can be suspended when another view is shown.
        /// DeleteView and Clear reset it.
        /// </summary>
        private View _previousView;
        /// <summary>
        /// The selected view, set by VisibleChanged events, tab selection, DeleteView and
        /// CreateView, and read by SelectCurrentView and SelectedView.
        /// </summary>
        private View _currentView;

        private void HookView(View view)
        {
            view.VisibleChanged += view_SelectedViewChanged;
            view.ViewHasChanged += view_ViewHasChanged;
            view.SelectedModuleChanged += view_SelectedModuleChanged;
        }

        private void UnhookView(View view)
        {
            view.VisibleChanged -= view_SelectedViewChanged;
            view.ViewHasChanged -= view_ViewHasChanged;
            view.SelectedModuleChanged -= view_SelectedModuleChanged;
        }

        /// <summary>
        /// Runs when any hooked view changes visibility. When the shown view is not the previous
        /// one, the previous one is suspended and the new one is resumed. If the new view is not
        /// ready, its docking state, modules and linking groups are loaded first. The three static
        /// events fire whenever a view becomes visible, even the same one again; hiding a view
        /// raises nothing.
        /// </summary>
        private void view_SelectedViewChanged(object sender, EventArgs e)
        {
            // Set even when the sender is being hidden; the view shown next then overwrites it.
            _currentView = sender as View;

            // Only a view that shows is loaded: Mono also reports a view hidden while it is still
            // being deserialized, whose modules are not read yet.
            if (_currentView != null && _currentView.Visible)
            {
                if (!ReferenceEquals(_previousView, _currentView))
                {
                    // suspend the previous view and load the new one if needed

                    if (_previousView != null && !_previousView.IsDisposed)
                    {
                        _previousView.SuspendView();
                    }

                    _previousView = _currentView;

                    if (_currentView != null && !_currentView.IsDisposed)
                    {
                        if (!_currentView.IsReady)
                        {
                            Shell.Instance.Cursor = Cursors.WaitCursor;
                            
                            // Docking state first, then modules, then the linking groups for this
                            // view's ID. A module that could not be revived only leads to a
                            // warning, and the view is still resumed.
                            _currentView.LoadInitialDockingState();
                            _currentView.LoadModulesIntoView();
                            LoadGroupsIntoView(_currentView);
                            if (!_currentView.AreAllModulesRevived)
                            {
                                UserMessage.Warning(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ShellErrorProcessingWorkspaceModules);
                            }
                            Shell.Instance.Cursor = Cursors.Default;
                        }

                        _currentView.ResumeView();
                    }
                }
                // Raised in this order, each with this workspace as sender.
                OnSelectedModuleChanged(this);
                OnChanged(this);
                OnSelectedViewChanged(this);
            }
        }

        /// <summary>
        /// Any change reported by a view marks the workspace touched and raises Changed.
        /// </summary>
        private void view_ViewHasChanged(object sender, EventArgs e)
        {
            Touched = true;
            OnChanged(this);
        }

        private void view_SelectedModuleChanged(object sender, EventArgs e)
        {
            OnSelectedModuleChanged(this);
        }

        /// <summary>
        /// Shows the save dialog and returns the chosen name with the extension of the chosen
        /// filter. Edit mode lists the template types first, and FilterIndex, which counts from 1,
        /// is mapped by the switch for that mode. Example: with the dynamic template filter, a
        /// dialog name of Trading. becomes Trading.cdt, and Trading.cs2 becomes Trading.cs2.cdt.
        /// </summary>
        public static DialogResult ShowSaveAsDialog(bool editMode, string initialFolder, string initialFilename, out string filename)
        {
            filename = "";

            using (var fileDialog = new SaveFileDialog())
            {
                if (!editMode)
                {
                    fileDialog.Filter = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.Workspace + " (*.cs2)|*.cs2|" + Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.DynamicWorkspaceTemplate +
                                        " (*.cdt)|*.cdt|" + Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.StaticWorkspaceTemplate + " (*.cst)|*.cst";
                }
                else
                {
                    fileDialog.Filter = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.DynamicWorkspaceTemplate +
                                        " (*.cdt)|*.cdt|" + Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.StaticWorkspaceTemplate + " (*.cst)|*.cst" + "|" + (Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.Workspace) +
                                        " (*.cs2)|*.cs2";
                }

                string suggestedFolder = FileHelper.GetDirectoryName(initialFolder);
                string suggestedFilename = FileHelper.GetFilename(initialFilename);
                fileDialog.InitialDirectory = suggestedFolder;
                // Only the bare name is suggested; the extension comes from the chosen filter.
                fileDialog.FileName = Path.GetFileNameWithoutExtension(suggestedFilename);
                fileDialog.AddExtension = true;

                fileDialog.Title = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.SystemMenuFileSaveAs.Replace("&", "");

                var result = fileDialog.ShowDialog(ClientStation.Shell.MainWindow);
                if (result == DialogResult.OK)
                {
                    int index = fileDialog.FilterIndex;
                    string extension = "";
                    if (!editMode)
                    {
                        switch (index)
                        {
                            case 1:
                                extension = ".cs2";
                                break;
                            case 2:
                                extension = ".cdt";
                                break;
                            case 3:
                                extension = ".cst";
                                break;
                        }
                    }
                    else
                    {
                        switch (index)
                        {
                            case 1:
                                extension = ".cdt";
                                break;
                            case 2:
                                extension = ".cst";
                                break;
                            case 3:
                                extension = ".cs2";
                                break;
                        }
                    }
                    filename = fileDialog.FileName;
                    if (!string.IsNullOrEmpty(extension))
                    {
                        if (string.Compare(Path.GetExtension(filename), extension, StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            if (filename.EndsWith("."))
                            {
                                filename = filename.TrimEnd(new[] {'.'});
                            }
                            filename += extension;
                        }
                    }
                }
                return result;
            }
        }

        private static void OnChanged(WorkSpace ws)
        {
            Changed.SafeInvoke(ws, EventArgs.Empty);
        }

        private static void OnSelectedModuleChanged(WorkSpace ws)
        {
            SelectedModuleChanged.SafeInvoke(ws, EventArgs.Empty);
        }

        private static void OnSelectedViewChanged(WorkSpace ws)
        {
            SelectedViewChanged.SafeInvoke(ws, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the first View among the tab's controls, or null for a null tab or a tab that
        /// holds no View.
        /// </summary>
        private View GetViewOnTab(TabPageAdv tabPage)
        {
            if (tabPage != null)
            {
                foreach (Control control in tabPage.Controls)
                {
                    View view = control as View;
                    if (view != null)
                    {
                        return view;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the workspace for the serializer, and every key must match the name
        /// DeSerializeWorkspace reads. The selected index and the view count come from the tab
        /// control, and the views are stored in tab order.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("WorkspaceTemplate", WorkspaceTemplate);
            info.AddValue("DesignedForScreenHeight", DesignedForScreenHeight);
            info.AddValue("DesignedForScreenWidth", DesignedForScreenWidth);
            info.AddValue("PreferredInstrumentTypes", PreferredInstrumentTypes);
            info.AddValue("PreferredTradeRegionID", PreferredTradeRegionId);
            info.AddValue("SelectedViewIndex", GetViewIndex());
            info.AddValue("ViewCount", GetViewCount());
            // View keys start at 0 while setting keys below start at 1. A tab without a View
            // stores null, which loading skips.
            PersistTabPages(info, 0);

            info.AddValue("WorkspaceItems", _settingItems.Count);

            int i = 1;
            foreach (SettingItem item in _settingItems)
            {
                info.AddValue("SettingItem" + i.ToString(CultureInfo.InvariantCulture), item);
                i++;
            }
            // Linking groups are written last, from the shell's shared collection.
            Shell.Instance.ModuleLinkingGroups.Serialize(info);
        }

        /// <summary>
        /// Writes each tab's view as View_i, counting up from the given index. It is virtual, like
        /// GetViewCount and GetViewIndex, so a derived class can supply the views without the
        /// shell's tab control.
        /// </summary>
        protected virtual void PersistTabPages(SerializationInfo info, int i)
        {
            foreach (TabPageAdv tab in Shell.Instance.TabViews.TabPages)
            {
                View view = GetViewOnTab(tab);
                info.AddValue("View_" + i.ToString(CultureInfo.InvariantCulture), view);
                i++;
            }
        }

        /// <summary>
        /// Each linking group places itself into the view with this view's ID; called when a view
        /// is first shown.
        /// </summary>
        public void LoadGroupsIntoView(View view)
        {
            foreach (IModuleLinkingGroup group in Shell.Instance.ModuleLinkingGroups.Groups)
            {
                group.LoadGroupIntoView(view.ViewID);
            }
        }

        // Virtual method for unit testing purposes.
        protected virtual int GetViewCount()
        {
            // Saved as ViewCount, which matches the number of View_i keys PersistTabPages writes.
            return Shell.Instance.TabViews.TabPages.Count;
        }

        // Virtual method for unit testing purposes.
        protected virtual int GetViewIndex()
        {
            return Shell.Instance.TabViews.SelectedIndex;
        }

        // Save generated XML workspace document to a file
        [System.Diagnostics.Conditional("DEBUG")]
        public void DebugDisplayXmlWorkspace()
        {
            // Calls to this method are dropped from builds without DEBUG defined, and any failure
            // to write the file is ignored.
            XmlDocument xmlDoc = DebugGetXmlWorkspace();
            try
            {
                xmlDoc.Save(@"c:\temp\workspace.xml");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds an XML picture of the workspace. The root holds the selected tab, template and
        /// version, each view appends its own elements, and a settings element lists every setting
        /// as its id and the text of its data.
        /// </summary>
        public XmlDocument DebugGetXmlWorkspace()
        {
            XmlDocument xmlDoc = new XmlDocument();

            // write a new XML workspace file
            xmlDoc.LoadXml("<csv2workspace />");

            // xml rootnode
            XmlElement root = xmlDoc.DocumentElement;

            // root node attributes
            root.SetAttribute("selectedview", Shell.Instance.TabViews.SelectedIndex.ToString(CultureInfo.InvariantCulture));
            xmlDoc.DocumentElement.SetAttribute("workspacetemplate", WorkspaceTemplate);
            xmlDoc.DocumentElement.SetAttribute("version", Util.GetVersionInfo());

            foreach (TabPageAdv tab in Shell.Instance.TabViews.TabPages)
            {
                // tab.Text ignored, written into the views part of the xml later
                View view = GetViewOnTab(tab);
                view.DebugAddXml(xmlDoc.DocumentElement);
            }

            if (_settingItems.Count > 0)
            {
                XmlElement settings = xmlDoc.CreateElement("settings");
                xmlDoc.DocumentElement.AppendChild(settings);
                foreach (SettingItem item in _settingItems)
                {
                    XmlElement xitem = xmlDoc.CreateElement("setting");
                    settings.AppendChild(xitem);
                    xitem.SetAttribute("name", item.Id);
                    xitem.InnerText = item.Data.ToString();
                }
            }
            return xmlDoc;
        }


        [System.Diagnostics.Conditional("DEBUG")]
        private static void DebugPrint(string name, object variable)
        {
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private static void DebugPrint(string text)
        {
        }
        
        /// <summary>
        ///  Helper class to handle multilanguage support for dynamic workspaces
        /// </summary>
        public class LanguageProperties
        {
            /// <summary>
            /// Folder for translation files, set by ImportLanguage or ExportLanguage before
            /// GetTranslationFileName uses it.
            /// </summary>
            private string _path;
            /// <summary>
            /// View titles and descriptions are keyed by ViewID, and module titles by ViewID plus
            /// the docking panel's name; each value holds one string per language code.
            /// </summary>
            private readonly Dictionary<int, MultiLanguageString> _viewTitle;
            private readonly Dictionary<int, MultiLanguageString> _viewDescription;
            private readonly Dictionary<ModuleLanguageProperties, MultiLanguageString> _moduleTitle;
            private readonly WorkSpace _workspace;
            /// <summary>
            /// Key for module titles. Default struct equality compares both fields, so two keys
            /// with the same view and panel name find the same entry.
            /// </summary>
            private struct ModuleLanguageProperties
            {
                public int ViewId;
                public string ModuleName;
            }
            public LanguageProperties(WorkSpace workspace)
            {
                _workspace = workspace;
                _viewTitle = new Dictionary<int, MultiLanguageString>();
                _viewDescription = new Dictionary<int, MultiLanguageString>();
                _moduleTitle = new Dictionary<ModuleLanguageProperties, MultiLanguageString>();
            }
            /// <summary>
            /// Parses one translation line. Example:
            /// &lt;S&gt;View.3.Title:Orders&lt;/S&gt;&lt;T&gt;Auftraege&lt;/T&gt; gives view 3,
            /// field Title and Auftraege, and
            /// &lt;S&gt;View.3.Module.Panel1.Title:Orders&lt;/S&gt;&lt;T&gt;Auftraege&lt;/T&gt;
            /// gives field Module with module name Panel1. The default text after the colon is not
            /// returned. A wrong start or tag order returns false, and a non-numeric view ID throws
            /// ClientStationException.
            /// </summary>
            private bool ParseString(string input, out int viewId, out string moduleName, out string fieldName, out string languageString)
            {
                viewId = -1;
                moduleName = "";
                fieldName = "";
                languageString = "";

                const string startTag = "<S>View.";
                const string endTag = "</S>";
                const string tlStartTag = "<T>";
                const string tlEndTag = "</T>";
                const string moduleTag = ".Module.";
                const string titleTag = ".Title:";
                const string descriptionTag = ".Description:";

                if (!input.StartsWith(startTag, false, CultureInfo.InvariantCulture))
                {
                    ClientStation.Log.Error("ParseString: Wrong start Tag" + input);
                    return false;
                }
                var endTagIndex = input.IndexOf(endTag, startTag.Length, StringComparison.Ordinal);
                var tlStartTagIndex = input.IndexOf(tlStartTag, endTagIndex, StringComparison.Ordinal);
                var tlEndTagIndex = input.IndexOf(tlEndTag, tlStartTagIndex, StringComparison.Ordinal);
                var titleTagIndex = input.IndexOf(titleTag, startTag.Length, StringComparison.Ordinal);
                var descriptionTagIndex = input.IndexOf(descriptionTag, startTag.Length, StringComparison.Ordinal);
                var moduleTagIndex = input.IndexOf(moduleTag, startTag.Length, StringComparison.Ordinal);
                // The S element must close before the T element opens, and T must open before it
                // closes; otherwise the line is rejected.
                if (endTagIndex > tlStartTagIndex || tlStartTagIndex > tlEndTagIndex)
                {
                    ClientStation.Log.Error("ParseString: Cannot parse the string (misplacements of Tags):" + input);
                    return false;
                }
                // The view ID runs from just after View. to the next dot, and the field that
                // follows is identified by which tag starts at that dot.
                var dotIndex = input.IndexOf(".", startTag.Length, StringComparison.Ordinal);
                var viewIdString = input.Substring(startTag.Length, dotIndex - startTag.Length);
                try
                {
                    viewId = Convert.ToInt32(viewIdString);
                }
                catch (Exception e)
                {
                    if (Util.IsCriticalException(e))
                    {
                        throw;
                    }
                    ClientStation.Log.Error("ParseString: ViewId is not a number:" + input, e);
                    throw new ClientStationException("ViewId is not a number:" + input, e);
                }

                if (moduleTagIndex == dotIndex)
                {
                    fieldName = "Module";
                    // The module name is everything between .Module. and .Title:, so it may itself
                    // contain dots.
                    var length = titleTagIndex - moduleTagIndex - moduleTag.Length;
                    var moduleIndex = moduleTagIndex + moduleTag.Length;
                    moduleName = input.Substring(moduleIndex, length);
                }
                else if (descriptionTagIndex == dotIndex)
                {
                    fieldName = "Description";
                }
                else if (titleTagIndex == dotIndex)
                {
                    fieldName = "Title";
                }
                else
                {
                    ClientStation.Log.Error("ParseString: Unrecognisable FieldName:" + input.Substring(dotIndex, input.Length - dotIndex));
                    return false;
                }
                // The translated text is everything between the opening and closing T tags.
                var tlLength = tlEndTagIndex - (tlStartTagIndex + tlStartTag.Length);
                languageString = input.Substring(tlStartTagIndex + tlStartTag.Length, tlLength);
                return true;
            }
            // Formats input into <S>View.ViewId.Module.ModuleName.FieldName:defaultString</S><T>languageString</T>
            private string FormatString(string defaultString, string languageString, string fieldName, int viewId, string moduleName = null)
            {
                if (moduleName == null)
                {
                    return "<S>View." + viewId.ToString(CultureInfo.InvariantCulture) + "." + fieldName + ":" + defaultString + "</S><T>" + languageString + "</T>";
                }
                return "<S>View." + viewId.ToString(CultureInfo.InvariantCulture) + ".Module." + moduleName + "." + fieldName + ":" + defaultString + "</S><T>" + languageString + "</T>";
            }
            /// <summary>
            /// Example: language de and workspace Trading.cdt give Trading_de.txt inside the folder
            /// held in _path.
            /// </summary>
            private string GetTranslationFileName(string languageCode, string workspaceFilename)
            {
                var filenameWithoutExtension = Path.GetFileName(workspaceFilename);
                var fileName = Path.GetFileNameWithoutExtension(filenameWithoutExtension) + "_" + languageCode + ".txt";
                return Path.Combine(_path, fileName);
            }
            // Read strings from path
            public bool ImportLanguage(string path, string workspaceFilename)
            {
                // Returns false without reading anything when the folder is missing. Otherwise the
                // stored strings are cleared, every shell language file that exists is read line
                // by line, and the collected strings are written into the views and modules. A
                // missing file is only logged; a bad line makes the result false but reading
                // continues.
                if (!Directory.Exists(path))
                {
                    return false;
                }
                var done = true;
                _path = path;
                _moduleTitle.Clear();
                _viewTitle.Clear();
                _viewDescription.Clear();
                foreach (var code in Shell.Instance.LanguageCodes)
                {
                    var fileName = GetTranslationFileName(code, workspaceFilename);
                    if (!File.Exists(fileName))
                    {
                        ClientStation.Log.Error("ImportLanguage: Couldn't find file: " + fileName);
                        continue;
                    }
                    using (var fileStream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Read))
                    {
                        var sr = new StreamReader(fileStream);
                        var lineNumber = 0;
                        while (!sr.EndOfStream)
                        {
                            var line = sr.ReadLine();
                            lineNumber++;
                            int viewId;
                            string moduleName;
                            string fieldName;
                            string str;
                            if (!ParseString(line, out viewId, out moduleName, out fieldName, out str))
                            {
                                ClientStation.Log.Error("ImportLanguage: Error parsing line " + lineNumber.ToString(CultureInfo.InvariantCulture) + " in file : " + fileName);
                                done = false;
                                continue;
                            }
                            if (fieldName == "Title")
                            {
                                SetTitle(viewId, str, code);
                            }
                            else if (fieldName == "Description")
                            {
                                SetDescription(viewId, str, code);
                            }
                            else if (fieldName == "Module")
                            {
                                SetModuleTitle(viewId, moduleName, str, code);
                            }
                            else
                            {
                                ClientStation.Log.Error("ImportLanguage: Error parsing line (bad FieldName : " + fieldName + ")" + lineNumber.ToString(CultureInfo.InvariantCulture) + " in file : " + fileName);
                                done = false;
                            }
                        }
                    }
                }
                // Applied once, after all languages are read, so each view receives all its
                // languages together.
                var multiResult = SetMultiStrings();
                done &= multiResult;
                return done;
            }
            // Write strings to path
            public bool ExportLanguage(string path, string workspaceFilename)
            {
                // Collects the current titles and descriptions from the views, then writes one
                // file per shell language, replacing any existing one. Each line pairs the en
                // string as the default with that language's string, which falls back to the en
                // string when absent.
                _path = path;
                var done = GetMultiStrings();
                foreach (var code in Shell.Instance.LanguageCodes)
                {
                    var fileName = GetTranslationFileName(code, workspaceFilename);
                    using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
                    {
                        var sw = new StreamWriter(fileStream);
                        foreach (var viewId in _viewTitle.Keys)
                        {
                            var title = _viewTitle[viewId];
                            string defaultTitle;
                            if (!title.Strings.TryGetValue("en", out defaultTitle))
                            {
                                defaultTitle = "No view title defined in defualt language";
                            }
                            string languageTitle;
                            if (!title.Strings.TryGetValue(code, out languageTitle))
                            {
                                languageTitle = defaultTitle;
                            }
                            var str = FormatString(defaultTitle, languageTitle, "Title", viewId);
                            sw.WriteLine(str);
                        }
                        foreach (var viewId in _viewDescription.Keys)
                        {
                            var desc = _viewDescription[viewId];
                            string defaultDesc;
                            if (!desc.Strings.TryGetValue("en", out defaultDesc))
                            {
                                defaultDesc = "No view description defined in default language";
                            }
                            string languageDesc;
                            if (!desc.Strings.TryGetValue(code, out languageDesc))
                            {
                                languageDesc = defaultDesc;
                            }
                            var str = FormatString(defaultDesc, languageDesc, "Description", viewId);
                            sw.WriteLine(str);
                        }
                        foreach (var moduleLanguageProperties in _moduleTitle.Keys)
                        {
                            var moduleName = moduleLanguageProperties.ModuleName;
                            var viewId = moduleLanguageProperties.ViewId;
                            var title = _moduleTitle[moduleLanguageProperties];
                            string defaultTitle;
                            if (!title.Strings.TryGetValue("en", out defaultTitle))
                            {
                                defaultTitle = "No module title defined in default language";
                            }
                            string languageTitle;
                            if (!title.Strings.TryGetValue(code, out languageTitle))
                            {
                                languageTitle = defaultTitle;
                            }
                            // Module entries are written with field Title and the module name, the
                            // shape ParseString reads back as field Module.
                            var str = FormatString(defaultTitle, languageTitle, "Title", viewId, moduleName);
                            sw.WriteLine(str);
                        }
                        sw.Close();
                        fileStream.Close();
                    }
                }
                return done;
            }
            /// <summary>
            /// Fills the maps from the live views: each view's title and description, and the title
            /// of each renamable module with at least one string. Only docked or floating panels
            /// that hold a module count, and each title is keyed by the panel's name.
            /// </summary>
            private bool GetMultiStrings()
            {
                foreach (var view in _workspace.ViewList)
                {
                    SetTitle(view.ViewID, view.Title);
                    SetDescription(view.ViewID, view.Description);
                    foreach (var control in view.GetDockingManager().ControlsArray)
                    {
                        var dockingControl = (DockingPanel) control;
                        if (dockingControl.DockingState == DockingPanel.State.WithModule ||
                            dockingControl.DockingState == DockingPanel.State.FloatingWithModule)
                        {
                            var sock = dockingControl.GetModuleSocket();
                            if (sock != null && sock.PlugIn != null && sock.PlugIn.ModuleCanRename() && sock.PlugIn.ModuleTitle.Strings.Count > 0)
                            {
                                SetModuleTitle(view.ViewID, dockingControl.Name, sock.PlugIn.ModuleTitle);
                            }
                        }
                    }
                }
                return true;
            }
            /// <summary>
            /// Copies imported strings back into the views and renamable modules, only for shell
            /// language codes present in the imported data; other languages keep their current
            /// text. Module titles are matched by view ID and panel name, as in GetMultiStrings.
            /// </summary>
            private bool SetMultiStrings()
            {
                foreach (var view in _workspace.ViewList)
                {
                    var viewId = view.ViewID;
                    if (_viewTitle.ContainsKey(viewId))
                    {
                        foreach (var locale in Shell.Instance.LanguageCodes)
                        {
                            if (_viewTitle[viewId].Strings.ContainsKey(locale))
                            {
                                view.Title.Strings[locale] = _viewTitle[viewId].Strings[locale];
                            }
                        }
                    }
                    if (_viewDescription.ContainsKey(viewId))
                    {
                        foreach (var locale in Shell.Instance.LanguageCodes)
                        {
                            if (_viewDescription[viewId].Strings.ContainsKey(locale))
                            {
                                view.Description.Strings[locale] = _viewDescription[viewId].Strings[locale];
                            }
                        }
                    }
                    foreach (var control in view.GetDockingManager().ControlsArray)
                    {
                        var dockingControl = (DockingPanel) control;
                        if (dockingControl.DockingState == DockingPanel.State.WithModule ||
                            dockingControl.DockingState == DockingPanel.State.FloatingWithModule)
                        {
                            var sock = dockingControl.GetModuleSocket();
                            if (sock != null && sock.PlugIn != null && sock.PlugIn.ModuleCanRename())
                            {
                                var key = new ModuleLanguageProperties { ViewId = viewId, ModuleName = dockingControl.Name };
                                if (_moduleTitle.ContainsKey(key))
                                {
                                    foreach (var locale in Shell.Instance.LanguageCodes)
                                    {
                                        if (_moduleTitle[key].Strings.ContainsKey(locale))
                                        {
                                            sock.PlugIn.ModuleTitle.Strings[locale] = _moduleTitle[key].Strings[locale];
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }

            /// <summary>
            /// On a miss the out value is a new, empty string set and the result is false.
            /// </summary>
            public bool GetTitle(int viewId, out MultiLanguageString str)
            {
                MultiLanguageString multiLangString;
                if (_viewTitle.TryGetValue(viewId, out multiLangString))
                {
                    str = multiLangString;
                    return true;
                }
                str = new MultiLanguageString();
                return false;
            }
            public bool GetModuleTitle(int viewId, string moduleName, out MultiLanguageString str)
            {
                MultiLanguageString multiLangString;
                var key = new ModuleLanguageProperties { ModuleName = moduleName, ViewId = viewId };
                if (_moduleTitle.TryGetValue(key, out multiLangString))
                {
                    str = multiLangString;
                    return true;
                }
                str = new MultiLanguageString();
                return false;
            }
            /// <summary>
            /// Stores or replaces the whole string set for a view; null is refused.
            /// </summary>
            public bool SetTitle(int viewId, MultiLanguageString str)
            {
                if (str == null)
                {
                    return false;
                }
                if (_viewTitle.ContainsKey(viewId))
                {
                    _viewTitle[viewId] = str;
                }
                else
                {
                    _viewTitle.Add(viewId, str);
                }
                return true;
            }
            /// <summary>
            /// Sets one language's text for a view and creates the entry on first use; import calls
            /// this once per line.
            /// </summary>
            public bool SetTitle(int viewId, string str, string languageCode)
            {
                if (str == null)
                {
                    return false;
                }
                if (_viewTitle.ContainsKey(viewId))
                {
                    var storedStrings = _viewTitle[viewId];
                    storedStrings.Strings[languageCode] = str;
                    _viewTitle[viewId] = storedStrings;
                }
                else
                {
                    var newStrings = new MultiLanguageString();
                    newStrings.Strings[languageCode] = str;
                    _viewTitle.Add(viewId, newStrings);
                }
                return true;
            }
            public bool SetDescription(int viewId, MultiLanguageString str)
            {
                if (str == null)
                {
                    return false;
                }
                if (_viewDescription.ContainsKey(viewId))
                {
                    _viewDescription[viewId] = str;
                }
                else
                {
                    _viewDescription.Add(viewId, str);
                }
                return true;
            }
            public bool SetDescription(int viewId, string str, string languageCode)
            {
                if (str == null)
                {
                    return false;
                }
                if (_viewDescription.ContainsKey(viewId))
                {
                    var storedStrings = _viewDescription[viewId];
                    storedStrings.Strings[languageCode] = str;
                    _viewDescription[viewId] = storedStrings;
                }
                else
                {
                    var newStrings = new MultiLanguageString();
                    newStrings.Strings[languageCode] = str;
                    _viewDescription.Add(viewId, newStrings);
                }
                return true;
            }
            /// <summary>
            /// Unlike the other setters, this one adds without checking, so each view and module
            /// name pair may be added only once per instance, since Dictionary.Add throws
            /// ArgumentException on a repeat. Null text, negative view IDs and empty module names
            /// are refused.
            /// </summary>
            public bool SetModuleTitle(int viewId, string moduleName, MultiLanguageString str)
            {
                if (str == null || viewId < 0 || moduleName == "")
                {
                    return false;
                }
                var key = new ModuleLanguageProperties { ModuleName = moduleName, ViewId = viewId };
                _moduleTitle.Add(key, str);
                return true;
            }
            /// <summary>
            /// Sets one language's module title and creates the entry on first use; refuses null
            /// text, negative view IDs and empty module names.
            /// </summary>
            public bool SetModuleTitle(int viewId, string moduleName, string str, string languageCode)
            {
                if (str == null || viewId < 0 || moduleName == "")
                {
                    return false;
                }
                var key = new ModuleLanguageProperties { ModuleName = moduleName, ViewId = viewId };
                if (_moduleTitle.ContainsKey(key))
                {
                    var storedStrings = _moduleTitle[key];
                    storedStrings.Strings[languageCode] = str;
                    _moduleTitle[key] = storedStrings;
                }
                else
                {
                    var newStrings = new MultiLanguageString();
                    newStrings.Strings[languageCode] = str;
                    _moduleTitle.Add(key, newStrings);
                }
                return true;
            }
        }
    }

    /// <summary>
    /// A named setting saved with the workspace. Data is written along with it, so it must be
    /// something the serializer can store.
    /// </summary>
    [Serializable]
    class SettingItem
    {
        // An item for setting values in the settings
        public SettingItem(string id, object data)
        {
            Id = id;
            Data = data;
        }

        public string Id { get; set; }
        public object Data { get; set; }
    }
}
