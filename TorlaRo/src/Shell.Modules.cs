using log4net;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.ClientStation.Menus.MruMenus;
using Dalneza.FrontEnd.ClientStation.Resources;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using CultureInfo = System.Globalization.CultureInfo;


namespace Dalneza.FrontEnd.ClientStation
{
    internal partial class Shell : Form, IShellMethods, IShell

    {
        #region Initialization



        /// <summary>
        /// Adds the specified ProductArea to the specified ICollection objects.
        /// This MIFID method checks for null values and replaces them with "&lt;Unknown&gt;".
        /// </summary>
        /// <param name="productAreas"></param>
        /// <param name="localizedProductAreas"></param>
        /// <param name="clientProductAreaInfos"></param>
        /// <param name="info"></param>
        /// <param name="instrumentType"></param>
        private static void AddProductArea(ICollection<string> productAreas,
                                    ICollection<string> localizedProductAreas,
                                    Dictionary<string, ClientProductAreaInfo> clientProductAreaInfos,
                                    ClientProductAreaInfo info,
                                    InstrumentTypes instrumentType)
        {

            // The info is added to all three collections only when both names are non-empty; the
            // localized name is the dictionary key, so a repeated localized name throws from
            // Dictionary.Add.
            string unlocalized = info.ProductAreaName;
            string localized = info.LocalizedProductAreaName;
            if (!(string.IsNullOrEmpty(unlocalized) || string.IsNullOrEmpty(localized)))
            {
                productAreas.Add(unlocalized);
                localizedProductAreas.Add(localized);
                clientProductAreaInfos.Add(localized, info);
            }
            else
            {
                // If one or both of these are null, then add appropriate values to the collections,
                // as this data might be used after the call to this routine returns.
                //
                // We use a value of "<Unknown>" as it shouldn't display like an empty list when viewed, causing confusion.
                productAreas.Add("<Unknown>");
                // The dictionary gets no entry on this path, so lookups by "<Unknown>" will not
                // find an info object.
                localizedProductAreas.Add("<Unknown>");

                ClientStation.Log.Warn("Shell - MiFID product area name not available for Instruments: " + instrumentType.ToString());
            }
        }


     



        #endregion

        #region main window events


        private void RestoreWindowPosition()
        {
            Point windowLocation = _settings.ApplicationLocation;
            System.Drawing.Size windowSize = _settings.ApplicationSize;
            FormStartPosition startPosition = _settings.ApplicationStartPosition;
            FormWindowState windowState = _settings.ApplicationWindowState;

            // Load persisted window state information
            if (windowState != FormWindowState.Normal)
            {
                // don't restore minimized window state to avoid confusing user
                // when app starts
                windowState = FormWindowState.Maximized;
            }

            // Any start position other than CenterScreen becomes Manual so the saved Location is
            // honoured.
            if (startPosition != FormStartPosition.CenterScreen)
            {
                startPosition = FormStartPosition.Manual;
            }

            // The form is set to Normal first so Location and Size are applied to the restore
            // bounds before the final state is set.
            WindowState = FormWindowState.Normal;

            if (!windowLocation.IsEmpty)
            {
                this.Location = windowLocation;
            }

            if (!windowSize.IsEmpty)
            {
                this.Size = windowSize;
            }

            StartPosition = startPosition;
            WindowState = windowState;

            //Call Refresh incase window position or size changed.  Will ensure window gets refreshed.
            this.Refresh();

            // Window position saving is turned on only after the restore, so the changes made
            // above are not written back as if the user had made them.
            _saveWindowPos = true;

        }

        #endregion

        #region Module Management

        public void DebugDisplayAllModulesFromShellList()

        {
            foreach (ModuleSocket socket in _moduleSocketShellList)
            {
                string dialogCaption = string.Empty;
                Form frmDialogParent = GetDialogParent(socket, false);
                if (frmDialogParent != null)
                {
                    dialogCaption = "Dialog";
                }

                View.Debug_WriteModule(socket.ModuleItem.ModuleName, socket, "Global", dialogCaption, false, -1, -1, null);
            }
        }


        /// <summary>
        /// Adds shell module info to Debug.
        /// </summary>
        /// <param name="parent"></param>
        [Conditional("DEBUG")]  // Don't build it unless in DEBUG build.
        public void DebugAddXml(XmlElement parent)
        {
            if (_moduleSocketShellList.Count == 0)
            {
                return;
            }

            XmlElement xmlModuleList = parent.OwnerDocument.CreateElement("global");
            parent.AppendChild(xmlModuleList);

            foreach (ModuleSocket socket in this._moduleSocketShellList)
            {
                // remember the state of the widget
                XmlElement xmlModule = parent.OwnerDocument.CreateElement("module");
                xmlModuleList.AppendChild(xmlModule);

                xmlModule.SetAttribute("name", socket.ModuleItem.ModuleName);
            }
        }


        private void AddModuleToShellList(ModuleSocket socket)
        {
            if (_moduleSocketShellList == null)
            {
                _moduleSocketShellList = new List<ModuleSocket>();
            }


            _moduleSocketShellList.Add(socket);
        }


        private void RemoveAllModulesFromShellList(bool leaveMustExistModules)
        {
            // Keep any modules that are must exist.
            List<ModuleSocket> preservedModules = new List<ModuleSocket>();
            List<Form> dialogParentsToClose = new List<Form>();
            foreach (ModuleSocket socket in _moduleSocketShellList)
            {
                // Must-exist or no-dock modules are kept only when they are also static dialog or
                // static dockable types; all other modules are removed.
                if (leaveMustExistModules && socket.ModuleItem.CheckOA(ObjectAttributes.CS_CM_TV_MUSTEXIST | ObjectAttributes.OA_CS_SHLM_NODOCK))
                {
                    if (socket.ModuleItem.ModuleTypeId == ClientModuleType.StaticDialog || socket.ModuleItem.ModuleTypeId == ClientModuleType.StaticDockable)
                    {
                        preservedModules.Add(socket);
                        continue;
                    }
                }

                // Sockets hosted in a dialog are closed through their parent form, after the list
                // has been rebuilt; other sockets are disposed directly.
                Form frmDialogParent = GetDialogParent(socket, false);
                if (frmDialogParent != null)
                {
                    dialogParentsToClose.Add(frmDialogParent);
                }
                else
                {
                    socket.Dispose();
                }
            }

            // The list is cleared before the dialogs are closed, so close handlers that call
            // ReleaseModuleFromShellList find nothing left to remove.
            _moduleSocketShellList.Clear();
            if (preservedModules.Count > 0)
            {
                _moduleSocketShellList.AddRange(preservedModules);
            }

            foreach (Form frm in dialogParentsToClose)
            {
                frm.Close();
            }
        }

        private IModule CreateShellModule(ModuleItem moduleItem, ModuleParameters moduleParameters)
        {
            IModule retModule;

            // Reusable modules return an existing instance from the shell list or any ready view
            // instead of creating a second one.
            if (moduleItem.CheckOA(ObjectAttributes.OA_CS_SHLM_REUSE))
            {
                retModule = GetModuleInstance(moduleItem);
                if (retModule != null)
                {
                    return retModule;
                }
            }

            ModuleSocket socket = new ModuleSocket(moduleItem, this._shellListHostHelper, this);
            retModule = socket.PlugIn;
            if (retModule != null)
            {
                retModule.Parameters = moduleParameters;
            }

            // AddModuleToWorkspace() assumes it's a ToolWindow and calls letShowIcon(false) on the PlugIn;
            // we don't want that now if it's a standard, or non-toolwindow dialog
            var visible = !moduleItem.CheckOA(ObjectAttributes.OA_CS_SHLM_NODOCK);
            // No-dock modules are added hidden; the rest are added visible.
            AddShellModule(socket, "", true, visible);

            return retModule;
        }

        internal void AddShellModule(ModuleSocket socket, string caption, bool initialize, bool visible)
        {
            if (socket != null)
            {
                socket.Text = caption;

                AddModuleToShellList(socket);

                // If Parent is null, make sure we don't show the Icon.

                socket.Host = this._shellListHostHelper;
                // Setting Visible true before the requested value makes sure the plug-in's
                // ShowIcon path runs even when the socket ends up hidden.
                socket.Visible = true; // needed to ensure that ShowIcon is properly called on the plugin.
                socket.Visible = visible;

                if (initialize)
                {
                    IModule module = socket.PlugIn;
                    if (module != null)
                    {
                        module.Initialize(false);
                    }
                }
            }
        }

        internal void ReleaseModuleFromShellList(ModuleSocket socket)
        {
            if (_moduleSocketShellList != null)
            {
                // The host is detached before removal so the socket no longer refers back to the
                // shell.
                socket.Host = null;
                _moduleSocketShellList.Remove(socket);
            }
        }

        /// <summary>
        /// Gets a module from global space (modules in the shell list and modules in the views) which matches the specified ModuleItem.
        /// </summary>
        /// <param name="moduleItem"></param>
        /// <returns></returns>
        internal IModule GetModuleInstance(ModuleItem moduleItem)
        {
            View dummy;
            return GetModuleInstance(moduleItem, out dummy);
        }

        /// <summary>
        /// Gets a module from global space (modules in the shell list and modules in the views) which matches the specified ModuleItem.
        /// </summary>
        /// <param name="moduleItem"></param>
        /// <returns></returns>
        internal IModule GetModuleInstance(ModuleItem moduleItem, out View view)
        {
            view = null;

            // First check the shell plugins
            for (int cModule = 0; cModule < _moduleSocketShellList.Count; cModule++)
            {
                ModuleSocket socket = _moduleSocketShellList[cModule];
                // Shell-list modules match by module name only; a socket whose PlugIn failed to
                // load is skipped.
                if (socket.PlugIn != null && socket.PlugIn.ModuleItem.ModuleName == moduleItem.ModuleName)
                {
                    return socket.PlugIn;
                }
            }

            // The check the ixf views
            if (CurrentWorkspace != null)
            {
                foreach (View v in CurrentWorkspace.ViewList)
                {
                    // Views that are not ready are skipped; view is set to the last ready view
                    // searched, and is reset to null when no match is found.
                    if (v.IsReady) // Can't use v.State because if it is starting up it will be zero (None).
                    {
                        view = v;
                        ModuleSocket socket = v.SearchModuleSocket(moduleItem);
                        if (socket != null)
                        {
                            return socket.PlugIn;
                        }
                    }
                }
            }

            view = null;
            return null;
        }

        /// <summary>
        /// Check to see if a 'global' singleton holder is already present - in any view.
        /// </summary>
        /// <param name="moduleItem"></param>
        /// <returns></returns>
        internal bool IsGlobalSingletonHolderPresent(ModuleItem moduleItem)
        {
            // This assumes CurrentWorkspace is not null.
            foreach (View view in this.CurrentWorkspace.ViewList)
            {
                if (view.IsSingletonHolderPresent(moduleItem))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Services and Workspace initializaiton

     

        private void InitializeModulesAndWorkSpace()
        {
            bool bypassWorkspaceLoad = false;

            if (_state.ModuleAndWorkspaceInitialized == false)
            {
                WorkSpace ws = null;
                string filename = "";
                ClientTradePreferences ctp = null;

                // Make sure the left shift key is not pressed.  If so, we want just a blank workspace.
                // See bug #1067.
                if (ModifierKeys == Keys.Shift)
                {
                    bypassWorkspaceLoad = true;
                }
                else
                {
                    if (!string.IsNullOrEmpty(_settings.CurrentWorkspace))
                    {
                        filename = _settings.CurrentWorkspace;

                        // This is special code to handle the case where the user is using a dynamic
                        // workspace file type.  We must have them determine the type of workspace
                        // before proceeding.
                        if (!string.IsNullOrEmpty(filename) &&
                            WorkSpace.IsDynamicWorkspaceTemplateFile(filename) &&
                            !EditMode)
                        {
                            DialogResult r = ShowWorkspaceConfigurationDialog(out ctp);
                            if (r == DialogResult.Cancel)
                            {
                                filename = "";
                            }
                            else
                            {
                                // Abort - We don't want to horribly complicate a bad user configuration, so we 
                                // abort here.
                                if (r == DialogResult.Abort)
                                {
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!EditMode)
                        {
                            DialogResult r = ShowWorkspaceTemplateSelectionDialogs(out filename, out ctp);
                            // Abort - We don't want to horribly complicate a bad user configuration, so we 
                            // abort here.
                            if (r == DialogResult.Abort)
                            {
                                return;
                            }
                        }
                    }
                }


                try
                {
                    _state.WorkspaceLoadInProgress = true;

                    Cursor = Cursors.WaitCursor;
                    string errorMessage = "";
                    if (!string.IsNullOrEmpty(filename))
                    {
                        Cursor = Cursors.WaitCursor;
                        SetStatusText(Resources.Shell.Strings.StatusLoadingWorkspace);
                        ws = WorkSpace.Load(filename, ctp, false, out errorMessage);
                        // A file that fails to load is removed from the recently used list;
                        // errorMessage is shown later through BeginInvoke so it does not block
                        // loading.
                        if (ws == null)
                        {
                            // If we failed to load the workspace, remove from the menu.
                            if (_mruManager != null)
                            {
                                _mruManager.RemoveMruItem(filename);
                            }
                        }
                    }

                    // Look for a backup workspace for this workspace if InactiveUserLoggedOut
                    // setting is true
                    WorkSpaceOperations ops = new WorkSpaceOperations();
                    // The backup restore runs whenever the flag is set and a backup name exists,
                    // even when filename is empty.
                    if (_settings.InactiveUserLoggedOut && !String.IsNullOrEmpty(ops.GetBackupFilename(filename)))
                    {
                        // attempt to restore workspace
                        ops.RestoreWorkspace(filename);
                        _setWorkspaceTouched = true;

                    }

                    // Reset this value so they get asked the next time they log out
                    _settings.InactiveUserLoggedOut = false;


                    if (ws == null)
                    {
                        ws = CreateBlankWorkspace();
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        this.BeginInvoke(new MethodInvoker(delegate { UserMessage.Error(errorMessage); }));
                    }

                    if (ctp != null)
                    {
                        if (ws.IsLoadingDynamicWorkspaceTemplate)
                        {
                            _clientTradePreferences = ctp;
                        }
                    }

                    // Windowless must-exist modules start before CurrentWorkspace is assigned;
                    // workspace-hosted modules are launched elsewhere.
                    LaunchWindowlessMustExistModulesInShell();


                    // Make sure this is set before we initialize so plugins can access it.
                    ws.WorkspaceSaveFilename = DetermineNewWorkspaceFilename(ws);
                    CurrentWorkspace = ws;
                    // A workspace loaded from a template is marked touched, so the view tries to
                    // find a name for it.
                    if (WorkSpace.IsWorkspaceTemplateFile(filename))
                    {
                        // This causes the View to try to find a name to use for the workspace.
                        ws.Touched = true;
                    }

                    _state.ModuleAndWorkspaceInitialized = true;

                    if (bypassWorkspaceLoad)
                    {
                        SetStatusText(Resources.Shell.Strings.StatusBypassWorkspaceLoad);
                    }
                }
                catch (Exception ex)
                {
                    // Critical exceptions propagate; any other failure logs a fatal error, tells
                    // the user and exits the application.
                    if (Util.IsCriticalException(ex))
                    {
                        throw;
                    }
                    ClientStation.Log.Fatal("Shell.InitializeModulesAndWorkSpace() - Error loading workspace.", ex);
                    UserMessage.Error(Resources.Shell.Strings.ShellUnhandledException, ex);
                    ExitApplication();
                }
                finally
                {
                    SetStatusText("");
                    Cursor = Cursors.Default;
                    _state.WorkspaceLoadInProgress = false;
                    _state.InitializingLastLoginTime = true;
                }
            }
        }

        private void LaunchWindowlessMustExistModulesInShell()
        {
            ClientStation.Log.Debug("Starting to - Launch windowless must exist Modules in shell");
            string moduleName = null;
            try
            {
                // Launch all modules which are flagged as must exist in the workspace
                ModuleItem[] modules = _moduleHandler.GetSpecificModules(ObjectAttributes.CS_CM_TV_MUSTEXIST);
                if (modules != null)
                {
                    foreach (ModuleItem moduleItem in modules)
                    {
                        moduleName = moduleItem.ModuleName;
                        if (GetModuleInstance(moduleItem) == null)
                        {
                            // Single sign-on modules are skipped unless the connection actually
                            // used single sign-on.
                            if (moduleItem.IsSingleSignOnModule &&
                                Connection.AuthenticationMethod != AuthenticationMethod.SingleSignOn)
                            {
                                continue;
                            }

                            // We only want to launch windowless modules in this method.
                            if (moduleItem.ModuleTypeId == ClientModuleType.StaticDialog ||
                                moduleItem.ModuleTypeId == ClientModuleType.StaticDockable)
                            {
                                if (moduleItem.CheckOA(ObjectAttributes.OA_CS_SHLM_NODOCK))
                                {
                                    LaunchModule(moduleItem, null, true, LaunchState.Normal, statistics: Statistics);
                                }
                            }
                        }
                    }
                }
            }
            catch (ClientStationException ex)
            {
                ClientStation.Log.Error("Failed to launch required modules" + (moduleName != null ? ": " + moduleName : ""), ex);
                UserMessage.Error(ex.Message, ex.InnerException);
                // A required module that fails to launch closes the whole application.
                CloseApplication();
            }
            ClientStation.Log.Debug("Completed - Launching must exist Modules in shell");
        }

        /// <summary>
        /// WARNING: This method sometimes launches modules in other Workspaces.
        /// </summary>
        /// <param name="ws"></param>
        private void LaunchMustExistModulesInWorkspace(WorkSpace ws)
        {
            // The Touched flag is saved and restored so that launching required modules alone does
            // not mark the workspace as changed by the user.
            bool touched = ws.Touched;
            string moduleName = "";
            try
            {
                // Launch all modules which are flagged as must exist in the workspace
                ModuleItem[] modules = _moduleHandler.GetSpecificModules(ObjectAttributes.CS_CM_TV_MUSTEXIST);
                if (modules != null)
                {
                    foreach (ModuleItem moduleItem in modules)
                    {
                        moduleName = moduleItem.ModuleName;
                        if (GetModuleInstance(moduleItem) == null)
                        {
                            // We only want to launch non-windowless modules in this method.
                            if (moduleItem.ModuleTypeId == ClientModuleType.StaticDialog || moduleItem.ModuleTypeId == ClientModuleType.StaticDockable)
                            {
                                if (!moduleItem.CheckOA(ObjectAttributes.OA_CS_SHLM_NODOCK))
                                {
                                    LaunchModule(moduleItem, null, true, LaunchState.Normal, statistics: Statistics);
                                }
                            }
                        }
                    }
                }
                ws.Touched = touched;
            }
            catch (ClientStationException ex)
            {
                ClientStation.Log.Error("Failed to launch required modules: " + moduleName, ex);
                UserMessage.Error(ex.Message, ex.InnerException);
                CloseApplication();
            }

        }

        private void LaunchAutoStartModulesInWorkspace(WorkSpace ws)
        {
            bool touched = ws.Touched;
            string moduleName = "";
            try
            {
                // Launch all modules which are flagged as auto-start in the workspace
                ModuleItem[] modules = _moduleHandler.GetSpecificModules(ObjectAttributes.CS_CM_TV_AUTOLAUNCH);
                if (modules != null)
                {
                    foreach (ModuleItem moduleItem in modules)
                    {
                        moduleName = moduleItem.ModuleName;

                        View foundModuleInView;
                        var plugin = GetModuleInstance(moduleItem, out foundModuleInView);

                        if (plugin == null)
                        {
                            // We only want to launch non-windowless modules in this method.
                            if ((moduleItem.ModuleTypeId == ClientModuleType.StaticDialog ||
                                 moduleItem.ModuleTypeId == ClientModuleType.StaticDockable)
                                && !moduleItem.CheckOA(ObjectAttributes.OA_CS_SHLM_NODOCK))
                            {
                                var okToLaunch = true;
                                // Modules with this attribute can be skipped at startup through a
                                // per-module user setting.
                                if (moduleItem.CheckOA(ObjectAttributes.ONETICK_CS_PREMIUMSKIPDLGSTRT))
                                {
                                    if (_settings.GetAutoStartSkip(moduleItem))
                                        okToLaunch = false;
                                }

                                if (okToLaunch)
                                {
                                    LaunchModule(moduleItem, null, true, LaunchState.Normal, statistics: Statistics);
                                }
                            }
                        }
                        else
                        {
                            ClientStation.Log.Warn("Auto-start module was already present in workspace: " + moduleName);
                        }
                    }
                }
                ws.Touched = touched;
            }
            catch (ClientStationException ex)
            {
                // Unlike required modules, an auto-start failure is only logged, and the Touched
                // flag is then not restored.
                ClientStation.Log.Warn("Failed to launch auto-start module: " + moduleName, ex);
            }
        }

        private void LaunchClientStationServices()
        {
            // Services are registered once per shell instance; a repeated call does nothing.
            if (!_state.ServicesInitialized)
            {


                // Launch special non-standard services
                _services.AddService(typeof(SettingsStore.IInstrumentDefaultsDataStoreService),
                                     new SettingsStore.InstrumentDefaultsDataStoreService());

                _services.AddService(typeof(IStatisticsService), new StatisticsService());


                _services.AddClientStationSessionServices(_moduleHandler.Modules);

                _state.ServicesInitialized = true;
            }

        }

        #endregion



        #region help

        public void LaunchContextHelp()
        {
            string parameters = "display=" + GetActiveControl();

            LaunchContextHelp(parameters);
        }

        public void LaunchContextHelp(ModuleItem moduleItem)
        {
            string parameters = "display=";
            if (moduleItem != null)
            {
                parameters += moduleItem.ModuleName;
            }

            LaunchContextHelp(parameters);
        }

        /// <summary>
        /// Launches the Help Documentation Plugin as a dialog with the specified parameters.
        /// </summary>
        /// <param name="parameters"></param>
        public void LaunchContextHelp(string parameters)
        {
            // Check for the help plugin
            var helpModlueItem = _moduleHandler.GetModuleItem("Help.ContentList.Display", true);
            bool bDisplayedPlugIn = false;
            if (helpModlueItem != null)
            {
                // The help plug-in is tried first; the browser URL is used only when it is missing
                // or fails to launch.
                var helpModule = LaunchModule(helpModlueItem, ModuleParameterHelper.CreateModuleParameters(parameters, helpModlueItem), false, LaunchState.Ignore, statistics: Statistics);
                if (helpModule != null)
                {
                    bDisplayedPlugIn = true;
                }
            }

            if (!bDisplayedPlugIn)
            {
                if (_settings.HelpUrl.Length > 0)
                {
                    var process = new Process { StartInfo = { UseShellExecute = true } };
                    // The query string is built as "?display=..." before the default and client_id
                    // parameters are appended.
                    if (!string.IsNullOrEmpty(parameters)) parameters = "?" + parameters;
                    ModuleParameterHelper.AddDefaultUrlParameters(this, ref parameters);

                    Util.AddUrlParameter(ref parameters, "client_id", SessionInfo.ClientId);

                    process.StartInfo.FileName = _settings.HelpUrl + "Help.aspx" + parameters;
                    process.Start();
                }
                else
                {
                    UserMessage.Error(Resources.Shell.Strings.ShellErrorHelpInavailable);
                }
            }
        }


        #endregion

        #region print

        private View GetSelectedView()
        {
            if (CurrentWorkspace == null)
            {
                return null;
            }
            return CurrentWorkspace.SelectedView;
        }

        private string GetActiveControl()
        {
            string name = "";

            // look for active plugin control
            View activeView = GetSelectedView();

            if (activeView != null)
            {
                ModuleSocket socket = activeView.GetSelectedModule();
                if (socket != null)
                {
                    IModule module = socket.PlugIn;
                    if (module != null)
                    {
                        // got the module
                        name = module.ModuleItem.ModuleName;
                    }
                }
            }
            return name;
        }

        private void Print()
        {
            IModule module = GetActiveModule();
            if (module != null)
            {
                module.ModulePrint();
            }
        }

        private void PrintPreview()
        {
            IModule module = GetActiveModule();
            if (module != null)
            {
                module.ModulePrintPreview();
            }
        }

        /// <summary>
        /// Get an IModule interface for the currently active module
        /// </summary>
        /// <returns>IModule interface to the active module or null</returns>
        internal IModule GetActiveModule()
        {
            // Return the active dialog plug in if there is one
            if (_activeDialogPlugin != null)
            {
                return _activeDialogPlugin;
            }

            ModuleSocket activeSocket = GetActiveModuleSocket();
            if (activeSocket != null)
            {
                return activeSocket.PlugIn;
            }

            return null;
        }

        private ModuleSocket GetActiveModuleSocket()
        {
            View activeView = GetSelectedView();
            if (activeView != null)
            {
                return activeView.GetActiveModuleSocket();
            }

            return null;
        }

        #endregion

        #region close and exit methods

        // This method will close the login failed form if we attempted to exit while it
        // was visible but is now invisible.  We must do this when the form belongs to another
        // thread other than the main thread. 
        private void CloseLoginFailedForm()
        {
            if (_loginFailedForm != null)
            {
                _loginFailedForm.CloseDialogResult = DialogResult.OK;
                _loginFailedForm.Hide();
                _loginFailedForm.Close();
                _loginFailedForm = null;
            }
        }

        #endregion

        #region workspace and title

        private string DetermineNewWorkspaceFilename(WorkSpace ws)
        {
            string filename = ws.Filename;
            // The auto-template flag is reset on each call and set again below only for a matching
            // template.
            ws.WorkspaceLoadedWasAutoTemplate = false;
            // If no workspace was loaded, we need a default one to save to.
            if (string.IsNullOrEmpty(ws.Filename))
            {
                filename = Resources.Shell.Strings.DefaultFilename;
            }
            else if (WorkSpace.IsWorkspaceTemplateFile(filename))
            {
                var base_filename = Path.GetFileName(filename);

                // Check if this template is an auto-template, and use its module's name
				if (String.Compare(Path.GetDirectoryName(Application.ExecutablePath), Path.GetDirectoryName(filename), true, CultureInfo.InvariantCulture) == 0)
                {
					var moduleItem = Modules.GetModuleItemFromFilename(Path.GetFileName(filename));
					if (moduleItem != null)
	                {
	                    base_filename = FileHelper.RemoveInvalidFilenameChars(moduleItem.DisplayName);
	                    ws.WorkspaceLoadedWasAutoTemplate = true;
	                }
                }

                filename = Path.Combine(_settings.UserSaveFolder, base_filename);

                // Change the file extension so we don't overwrite the template.
                filename = Path.ChangeExtension(filename, ".cs2");
            }

            return filename;
        }

        private void SetTitleUsingWorkspaceName(WorkSpace ws)
        {
            string filename = "";
            if (ws != null)
            {
                // The save filename takes precedence over the loaded filename, and the title shows
                // it without its extension.
                filename = !string.IsNullOrEmpty(ws.WorkspaceSaveFilename)
                               ? ws.WorkspaceSaveFilename
                               : ws.Filename;
            }

            string newTitle = string.IsNullOrEmpty(filename) ? Resources.Shell.Strings.DefaultFilename : System.IO.Path.GetFileNameWithoutExtension(filename);

            SetTitle(newTitle);
        }

        private void SetViewTitles()
        {
            // Set the text of the view tab pages to the current view title text.
            if (CurrentWorkspace != null)
            {
                foreach (View cView in CurrentWorkspace.ViewList)
                {
                    cView.Text = cView.Title.ToString();
                    var tabPageAdv = (cView.Parent as TabPageAdv);
                    if (tabPageAdv != null)
                    {
                        var adv = tabPageAdv;
                        adv.Text = cView.Text;
                    }
                }
            }
        }

        private void SetTitle(string workspaceTitle = "")
        {
            string newTitle = ClientStation.Resources.GetString("Application_Name");
            // If the workspace title wasn't specified, just use the standard text.
            if (!string.IsNullOrEmpty(workspaceTitle))
                newTitle += " - " + workspaceTitle;

            this.Text = newTitle;
        }

        #endregion

        #region waiting methods

        private void TerminateServices(bool all)
        {
            if (_services != null)
            {
                // A partial shutdown saves the locally stored settings first; a full shutdown
                // removes the connection service before all services are terminated.
                if (!all)
                {
                    var iSettingsStore = _services.GetService<SettingsStore.ISettingsStore>();
                    // save all locally stored settings
                    if (iSettingsStore != null)
                    {
                        iSettingsStore.WriteAll();
                    }
                }
                else
                {
                    _services.RemoveService(typeof(Dalneza.Mits2.Communication.Clients.IConnection));
                }

                _services.TerminateServices(all);
            }
            else
            {
                ClientStation.Log.Debug("No services to terminate.");
            }
        }

        #endregion

        #region Find Module

        [Obsolete]
        public IModule[] FindDialogModule(string moduleName, ModuleParameters parameters)
        {
            List<IModule> ret = new List<IModule>();

            foreach (ModuleSocket socket in _moduleSocketShellList)
            {
                if (socket.ModuleItem.CheckOA(ObjectAttributes.ONETICK_CS_DIALOG))
                {
                    if (socket.ModuleItem.ModuleName == moduleName)
                    {
                        IModule module = socket.PlugIn;
                        if (module != null)
                        {
                            bool matches = true;

                            // For each of account, order and position, the validity flags must be
                            // equal, and the values are compared only when the requested parameter
                            // is valid.
                            matches = matches && (module.Parameters.IsAccountValid == parameters.IsAccountValid);
                            if (parameters.IsAccountValid)
                            {
                                matches = matches && (module.Parameters.Account == parameters.Account);
                            }
                            matches = matches && (module.Parameters.IsOrderIdValid == parameters.IsOrderIdValid);
                            if (parameters.IsOrderIdValid)
                            {
                                matches = matches && (module.Parameters.OrderId == parameters.OrderId);
                            }

                            matches = matches && (module.Parameters.IsPositionIdValid == parameters.IsPositionIdValid);
                            if (parameters.IsPositionIdValid)
                            {
                                matches = matches && (module.Parameters.PositionId == parameters.PositionId);
                            }

                            if (matches)
                            {
                                ret.Add(socket.PlugIn);
                            }
                        }
                    }
                }
            }

            return ret.ToArray();
        }
#endregion

        /// <summary>
        ///   <para>
        /// Launches a new modal dialog module</para>
        /// </summary>
        /// <param name="moduleItem">
        ///   <para>The <see cref="ModuleItem"/> to launch</para>
        /// </param>
        /// <returns>
        ///   <para>Returns when the modal dialog returns.</para>
        /// </returns>
        public DialogResult ShowModalDialogModule(ModuleItem moduleItem, ModuleParameters moduleParameters, ControlLocation callerLocation, IStatisticsContext stats = null)
        {
            // Re-entry guard: while a modal module is showing, a second request returns Abort at
            // once instead of stacking dialogs, because the error handler tracks only one module.
            if (_modalModuleItem != null)
            {
                return DialogResult.Abort;
            }                

            _modalModuleItem = moduleItem;
            _modalModuleWebError = null;
            // The handler is attached before the plug-in is created so that load errors raised
            // during construction or Initialize are captured; it is detached again after the
            // dialog returns.
            Notification += ClientResponseModalDialogShellNotification;
            try
            {

            Form dialogForm = new Form();

            ModuleSocket socket = new ModuleSocket(moduleItem, this._shellListHostHelper, this);
            IModule retVal = socket.PlugIn;
            if (retVal != null)
            {
                retVal.Parameters = moduleParameters;
            }

            // use whichever is greater, the plugin size or the default size. The control may have arbitrary size.
            int width = socket.ModuleItem.DefaultSize.Width > 0 ? socket.ModuleItem.DefaultSize.Width : socket.PlugInDisplayControl.Size.Width;
            if (width < MaxFlashOccurenceCount)
                width = 300;
            int height = socket.ModuleItem.DefaultSize.Height > 0 ? socket.ModuleItem.DefaultSize.Height : socket.PlugInDisplayControl.Size.Height;
            if (height < MaxFlashOccurenceCount)
                height = 200;

            Size newSize = new Size(width, height);

            dialogForm.StartPosition = FormStartPosition.CenterScreen;
            if (callerLocation != null)
            {
                // Try to figure out where to position the dialog (based on location metadata passed in)
                Point dialogLocation = UIHelper.GetModuleLocation(newSize, callerLocation,
                                                         dialogForm.Bounds.Width - dialogForm.ClientRectangle.Width);

                // Only set position if it's valid
                if (dialogLocation != Point.Empty)
                {
                    dialogForm.StartPosition = FormStartPosition.Manual;

                    // Slightly offset (right, down) to not obscure the caller control
                    if (UIHelper.TargetsNet40() && (dialogForm.FormBorderStyle == FormBorderStyle.FixedToolWindow || dialogForm.FormBorderStyle == FormBorderStyle.FixedDialog))
                    {
                        // Offset amount will have to be determined based on the borderstyle, since fixedToolWindow (7px) and fixedDialog
                        // (4px) have different dimensions than FormBorderStyle.Fixed (3px)
                        dialogLocation.Offset(5, 5);
                    }
                    dialogForm.Location = dialogLocation;
                }
            }

            // The socket joins the shell list so GetModuleInstance and GetActiveModule-style
            // lookups can find the dialog while it is open.
            AddModuleToShellList(socket);

            dialogForm.KeyPreview = true;
            dialogForm.Closed += new EventHandler(dialogForm_Closed);

            socket.Host = _dialogPlugInHostHelper;

            dialogForm.FormBorderStyle = FormBorderStyle.FixedDialog;
            dialogForm.MinimizeBox = false;
            dialogForm.MaximizeBox = retVal != null && retVal.DisplayComponent.ModuleResizable;

            dialogForm.ControlBox = true;
            dialogForm.TopLevel = true;
            dialogForm.Text = moduleItem.DisplayName;
            dialogForm.Icon = UIHelper.GetResourceIcon(Math.Abs(moduleItem.IconId)); // used to be "Default Application Icon"

            dialogForm.ShowInTaskbar = false;

            // ClientSize rather than Size is set so the computed size belongs to the plug-in area
            // and excludes the border and caption.
            dialogForm.ClientSize = newSize;

            // A minimum size is applied only when both dimensions are positive; a partial value is
            // ignored.
            if (socket.ModuleItem.MinimumSize.Width > 0)
            {
                if (socket.ModuleItem.MinimumSize.Height > 0)
                {
                    dialogForm.MinimumSize = SizeMatters.ToSize(socket.ModuleItem.MinimumSize);
                }
            }
            dialogForm.Controls.Add(socket);
            socket.Dock = DockStyle.Fill;

            DialogResult retValue = DialogResult.None;

            // With no plug-in the dialog is never shown and the result stays None, unless a
            // captured web error below changes it.
            if (retVal != null)
            {
                // let the module know everything is loaded, so it can set up default configuration
                retVal.Initialize(false);

                retValue = dialogForm.ShowDialog(this);
            }


            // A web error captured while the dialog was open overrides whatever the dialog itself
            // returned.
            if (_modalModuleWebError != null)
            {
                if (moduleParameters != null && moduleParameters.HasParameter("IsFromClientResponseRequest"))
                {
                    var statusCode = _modalModuleWebError.Item2;
                    // For client-response requests, status 442 is logged as a missing disclaimer
                    // configuration and returned as Retry with no message box; any other status
                    // shows an error and returns Abort.
                    if (statusCode == 442)
                    {
                        ClientStation.Log.Warn(string.Format("Client wasn't configured for disclaimer: '{0}'.", moduleParameters.UrlPath));
                        retValue = DialogResult.Retry;
                    }
                    else
                    {
                        var clientResponseError = string.Format(Resources.Shell.Strings.ClientResponseWebPageFailedToLoad1, statusCode);
                        var linkInfo = ClientStation.Resources.GetContactPointInfo(ContactPointTypes.Support);
                        UserMessage.Error(clientResponseError + "\n\n" +
                                          ContactPointHelper.ContactText(Resources.Shell.Strings.ErrorLoadingClientResponseWebPage1, linkInfo),
                                          8195, ContactPointHelper.LinkText(linkInfo),
                                          ContactPointHelper.LinkUrl(linkInfo));
                        retValue = DialogResult.Abort;
                    }
                }
                else
                {
                    var webError = string.Format(Resources.Shell.Strings.ModalWebPageFailedToLoad1, _modalModuleWebError.Item2);
                    var linkInfo = ClientStation.Resources.GetContactPointInfo(ContactPointTypes.Support);
                    UserMessage.Error(webError + "\n\n" +
                                      ContactPointHelper.ContactText(Resources.Shell.Strings.ErrorLoadingClientResponseWebPage1, linkInfo),
                                      8195, ContactPointHelper.LinkText(linkInfo),
                                      ContactPointHelper.LinkUrl(linkInfo));
                    retValue = DialogResult.Abort;
                }
            }

            return retValue;
            }
            finally
            {
                // Cleanup runs in the reverse order of setup so the next modal call is allowed again;
                // it is in a finally block, so an exception above does not leave the guard set.
                Notification -= ClientResponseModalDialogShellNotification;
                _modalModuleWebError = null;
                _modalModuleItem = null;
            }
        }

        private void ClientResponseModalDialogShellNotification(object sender, NotifyEventArgs e)
        {
            // Only one modal module is tracked at a time, so errors are matched against
            // _modalModuleItem; a ModuleError whose Data is not a (module name, status code) tuple
            // leaves _modalModuleWebError null and is ignored.
            if (e.EventType == ClientStationEvent.ModuleError && _modalModuleItem != null) // Kind of paranoid about mult. Shells?
            {
                _modalModuleWebError = e.Data as Tuple<string, int>;

                if (_modalModuleWebError != null)
                {
                    // An error raised by some other module must not be reported as this dialog's
                    // failure, so the captured error is discarded unless the module names match
                    // exactly (ordinal comparison).
                    if (string.CompareOrdinal(_modalModuleItem.ModuleName, _modalModuleWebError.Item1) == 0)
                    {
                        var modulePlugIn = sender as ModulePlugIn;
                        if (modulePlugIn != null) 
                        {
                            // Closing through the plug-in's host ends the modal ShowDialog loop,
                            // so ShowModalDialogModule resumes and reports the captured error.
                            modulePlugIn.Host.Close(modulePlugIn);
                        }
                    }
                    else
                    {
                        _modalModuleWebError = null;
                    }
                }
            }
        }
    }
}
