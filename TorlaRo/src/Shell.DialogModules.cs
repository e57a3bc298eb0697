/*
 * Hosts plug-in modules in their own top-level dialog forms owned by the shell, and routes a
 * socket's window requests (close, caption, visibility, sizing) to the form that contains it. Each
 * dialog socket is added to the shell module list when launched and released when its form closes,
 * while the Activated and Deactivate events keep _activeDialogPlugin current. A list of web
 * modules that must launch first is built, launched and tracked, and its combined outcome is
 * written into _state for StateHandler. Server connection handlers update settings, state flags
 * and the UI, and ServerDisconnecting stores the reason that the later Disconnected event reports
 * once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Authentication;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using log4net;
using IConnection=Dalneza.Mits2.Communication.Clients.IConnection;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Class Shell.
    /// </summary>
    internal partial class Shell : Form, IShellMethods, IShell
    {
        /// <summary>
        /// Launches a dialog window module.
        /// </summary>
        /// <param name="moduleItem">The module item.</param>
        /// <param name="moduleParameters">The module parameters.</param>
        /// <param name="launchState">State of the launch.</param>
        /// <param name="callerLocation">The caller location.</param>
        /// <param name="parentContext">The parent context.</param>
        /// <returns>IModule.</returns>
        private IModule LaunchDialogModule(ModuleItem moduleItem, ModuleParameters moduleParameters, LaunchState launchState, ControlLocation callerLocation, IStatisticsContext parentContext)
        {
            // Reuse a currently loaded module if requested and available.
            if (launchState == LaunchState.InformationalOpen
                || launchState == LaunchState.GenericRevision)
            {
                // Only the InformationalOpen and GenericRevision launch states look for a reuse
                // match, and the first matching socket in the shell list wins; every other launch
                // state always builds a new dialog.
                foreach (var socket in this._moduleSocketShellList)
                {
                    if (socket.PlugIn != null)
                    {
                        // A socket matches when its plug-in says it already shows this item and
                        // these parameters, or when both are Protective modules with the same Url,
                        // whatever their parameters are.
                        if (socket.PlugIn.IsThisYou(moduleItem, moduleParameters) ||
                            (socket.ModuleItem.ModuleTypeId == ClientModuleType.Protective &&
                             moduleItem.Url == socket.ModuleItem.Url))
                        {
                            // Initialize the module properly for reuse.
                            socket.PlugIn.ModuleInitializeForReuse(moduleParameters, moduleItem);

                            // Attempt to get the parent dialog window and activate it.
                            var parent = socket.FindForm();
                            // FindForm returns null when the socket is not on any form, so the
                            // module is still reused but nothing is brought to the front.
                            if (parent != null)
                            {
                                parent.BringToFront();
                            }

                            return socket.PlugIn;
                            }
                        }
                    }
                }

            // Create the (top-level) form that we use for a new dialog module object.
            var dialogForm = new Form();

                // Create the module socket and plug in that the dialog form will display.
            var moduleSocket = new ModuleSocket(moduleItem, this._shellListHostHelper, this);

                    // PlugIn can be null; the dialog is still built and shown in that case, and
                    // null is returned to the caller.
                    var moduleInstance = moduleSocket.PlugIn;
            if (moduleInstance != null)
            {
                moduleInstance.Parameters = moduleParameters;
                        }

                    // The item's DefaultSize wins when positive, otherwise the display control's
                    // current size is used, and a result below MaxFlashOccurenceCount falls back
                    // to 300 by 200; for example DefaultSize (640, 0) takes width 640 from the
                    // item and height from the control.
                    int width = moduleSocket.ModuleItem.DefaultSize.Width > 0 ? moduleSocket.ModuleItem.DefaultSize.Width : moduleSocket.PlugInDisplayControl.Size.Width;
                if (width < MaxFlashOccurenceCount)
                {
                    width = 300;
                }

                int height = moduleSocket.ModuleItem.DefaultSize.Height > 0 ? moduleSocket.ModuleItem.DefaultSize.Height : moduleSocket.PlugInDisplayControl.Size.Height;
                if (height < MaxFlashOccurenceCount)
                {
                    height = 200;
                }

                Size moduleSize = new Size(width, height);

            dialogForm.StartPosition = FormStartPosition.CenterScreen;

            // Registering the socket here lets the reuse loop above find it on a later launch, and
            // lets dialogForm_Closed release it again.
            AddModuleToShellList(moduleSocket);

            // KeyPreview makes the form receive keys before the docked module controls, so
            // dialogForm_KeyDown sees F1 and the shell key actions.
            dialogForm.KeyPreview = true;
            // These handlers free the sockets when the form closes and keep _activeDialogPlugin in
            // step with which dialog has focus.
            dialogForm.Closed += dialogForm_Closed;
            dialogForm.KeyDown += dialogForm_KeyDown;
            dialogForm.Activated += dialogForm_Activated;
            dialogForm.Deactivate += dialogForm_Deactivated;

            // The socket was built with the shell list host helper; for a dialog it is given the
            // dialog host helper instead.
            moduleSocket.Host = _dialogPlugInHostHelper;

            dialogForm.FormBorderStyle = FormBorderStyle.FixedDialog;
            dialogForm.MinimizeBox = false;
            // The border starts fixed even when the maximize box is shown;
            // DialogModuleSetResizable can switch it to Sizable later.
            dialogForm.MaximizeBox = moduleInstance != null && moduleInstance.DisplayComponent.ModuleResizable;
                            dialogForm.ControlBox = true;
            dialogForm.TopLevel = true;
            dialogForm.Text = moduleItem.DisplayName;
            // Math.Abs makes a negative IconId load the same icon as its positive value.
            dialogForm.Icon = UIHelper.GetResourceIcon(Math.Abs(moduleItem.IconId));
            dialogForm.ShowInTaskbar = false;
            dialogForm.ClientSize = moduleSize;

            // A minimum size is applied only when both its width and height are positive; a zero
            // in either leaves the form's default.
            if (moduleSocket.ModuleItem.MinimumSize.Width > 0)
            {
                if (moduleSocket.ModuleItem.MinimumSize.Height > 0)
                {
                    dialogForm.MinimumSize = SizeMatters.ToSize(moduleSocket.ModuleItem.MinimumSize);
                }
            }

            // Docking to Fill makes the socket follow the ClientSize set above and any later
            // resizing of the form.
            dialogForm.Controls.Add(moduleSocket);
            moduleSocket.Dock = DockStyle.Fill;

                // Take the parent form as a necessary precaution to keep the dialog icon off
                // the bottom bar
                dialogForm.Owner = this;

            // Reading Handle forces the window handle to be created before the module is
            // initialized and before the form is shown.
            var moduleHandle = dialogForm.Handle;

                if (moduleInstance != null)
                {
                    // Initialize runs only after the form is fully set up, owned and has a handle.
                    moduleInstance.Initialize(false);
                }


            // Set the dialog location on screen...
                if (callerLocation != null)
                {
                // The border width is passed as the outer width minus the client width; for
                // example bounds 316 wide around a 300 client gives 16.
                Point calcLocation = UIHelper.GetModuleLocation(dialogForm.ClientSize, callerLocation, dialogForm.Bounds.Width - dialogForm.ClientRectangle.Width);
                // Point.Empty means no position was computed, so the form keeps the CenterScreen
                // start position set earlier.
                if (calcLocation != Point.Empty)
                {
                    dialogForm.StartPosition = FormStartPosition.Manual;
                    if (UIHelper.TargetsNet40())
                    {
                        // Under TargetsNet40 the computed location is shifted 5 pixels right and 5
                        // down.
                        calcLocation.Offset(5, 5);
                    }
                    dialogForm.Location = calcLocation;
                }
            }

            // Show is non-modal, so this returns right away while the dialog stays open until
            // closed.
            dialogForm.Show();
            dialogForm.BringToFront();

            return moduleInstance;
        }

        /// <summary>
        /// Frees each module socket on the closed form, drops it from the shell list, hands focus
        /// back to the shell, and requests a logout when the module that closed is critical.
        /// </summary>
        private void dialogForm_Closed(object sender, EventArgs e)
        {
            var dialogForm = sender as Form;
            // This flag is overwritten for each socket that has a ModuleItem, so with several
            // sockets only the last one examined decides.
            bool criticalClosure = false;

            if (dialogForm != null)
            {
                    // Handle all of the modules apparently embedded in this dialog form.
                var releaseList = new List<ModuleSocket>();

                foreach (Control c in dialogForm.Controls)
                {
                    var childSocket = c as ModuleSocket;
                    if (childSocket != null)
                {
                        // The host is cleared before Dispose so the disposed socket is detached
                        // from the dialog host helper.
                        childSocket.Host = null;
                        childSocket.Dispose();
                        releaseList.Add(childSocket);

                        if (childSocket.ModuleItem != null)
                            {
                            // A module is critical unless its item carries the
                            // NonCriticalOnClosure attribute.
                            criticalClosure = (!childSocket.ModuleItem.CheckOA(
                                ObjectAttributes.NonCriticalOnClosure));
                        }
                    }
                }

                // Release from the shell list is done only after the scan of the form's controls
                // has finished, and is skipped when the list is null.
                if (_moduleSocketShellList != null)
                {
                    foreach (ModuleSocket socket in releaseList)
                    {
                        ReleaseModuleFromShellList(socket);
                    }
                }

                    // Only take focus if we ourselves currently have it.
                if (dialogForm.ContainsFocus)
                {
                    // The shell is activated only when focus was inside the closing dialog, so a
                    // dialog closed from elsewhere does not take focus away.
                    Activate();
                }
            }

            // Has a critical module closed down?
            if (criticalClosure)
            {
                // Closing a critical module raises LogoutRequested for the whole client station.
                Notify(
                    this, 
                    new NotifyEventArgs(ClientStationEvent.LogoutRequested, null));
            }
        }

        private void dialogForm_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 without Shift opens context help; every other key, Shift+F1 included, is passed
            // to PerformKeyAction with its modifiers.
            if (e.KeyCode == Keys.F1 && !e.Shift)
            {
                var form = sender as Form;
                // With no plug-in found the selection id is just "display=" with an empty name.
                string displayModuleName = "";
                IModule plugIn = GetDialogPlugInFromForm(form);
                if (plugIn != null)
                {
                    displayModuleName = plugIn.ModuleItem.ModuleName;
                }

                string selectionId = "display=" + displayModuleName;
                LaunchContextHelp(selectionId);
            }
            else
            {
                PerformKeyAction(e.KeyData);
            }
        }

        private void dialogForm_Activated(object sender, EventArgs e)
        {
            var form = sender as Form;
            // The first module socket's plug-in becomes the active dialog plug-in; a form without
            // sockets sets it to null.
            _activeDialogPlugin = GetDialogPlugInFromForm(form);
        }

        private void dialogForm_Deactivated(object sender, EventArgs e)
        {
            // Clearing on deactivation means _activeDialogPlugin is non-null only while one of
            // these dialogs is active.
            _activeDialogPlugin = null;
        }

        private IModule GetDialogPlugInFromForm(Form form)
        {
            // Only the first ModuleSocket child counts; any later sockets on the same form are
            // ignored.
            foreach (Control c in form.Controls)
            {
                var childSocket = c as ModuleSocket;
                if (childSocket != null)
            {
                    IModule plugIn = childSocket.PlugIn;
                    return plugIn;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the form that holds the socket only when that form is not a View, so sockets
        /// hosted in views get null and dialog operations on them do nothing.
        /// </summary>
        private Form GetDialogParent(ModuleSocket socket, bool enableLog = true)
        {
            if (socket != null)
            {
                Form dialogParent = socket.FindForm();
                if (dialogParent != null && !(dialogParent is View))
                {
                    return dialogParent;
                }

                // Callers can pass false to query a socket without logging an error when it has no
                // dialog parent; a null socket returns null without logging.
                if (enableLog)
                {
                    ClientStation.Log.Error($"GetDialogParent: Couldn't find parent form for <{socket.PlugIn.ModuleItem.ModuleName}>");
                }

                return null;
            }
            return null;
        }

        private void DialogModuleClose(ModuleSocket socket)
        {
            Form parent = GetDialogParent(socket);
            if (parent != null)
                {
                // Closing the form raises dialogForm_Closed, which disposes the socket and
                // releases it from the shell list.
                parent.Close();
            }
        }

        private void DialogModuleSetCaption(ModuleSocket socket, string caption)
        {
            Form parent = GetDialogParent(socket);
            if (parent != null)
            {
                parent.Text = caption;
                }
            }

        private string DialogModuleGetCaption(ModuleSocket socket)
        {
            Form parent = GetDialogParent(socket);
            if (parent != null)
            {
                return parent.Text;
        }

            // An empty caption is returned when the socket has no dialog parent.
            return "";
        }

        private void DialogModuleSetVisible(ModuleSocket socket, bool visible)
        {
            Form parent = GetDialogParent(socket);
            if (parent != null)
            {
                parent.Visible = visible;
                }
            }

        private bool DialogModuleIsVisible(ModuleSocket socket)
        {
            Form parent = GetDialogParent(socket);
            // A socket without a dialog parent reports not visible.
            return parent != null ? parent.Visible : false;
        }

        private void DialogModuleSetMinimumSize(ModuleSocket socket)
        {
            Form parent = GetDialogParent(socket);
            if (parent != null && socket.PlugIn != null)
            {
                // The module gives a client-area minimum, but MinimumSize applies to the whole
                // window, so the frame size is added; for example a 400x300 minimum inside a
                // 416x339 window with a 400x300 client gives 416x339.
                var delta = parent.Size - parent.ClientSize;
                var newMinimumSize = SizeMatters.ToSize(socket.PlugIn.DisplayComponent.ModuleMinimumSize) + delta;
                // An empty module minimum leaves the form's current minimum size unchanged.
                if (!socket.PlugIn.DisplayComponent.ModuleMinimumSize.IsEmpty)
                {
                    parent.MinimumSize = newMinimumSize;
                }
            }
        }

        private void DialogModuleSetResizable(ModuleSocket socket)
        {
            Form parent = GetDialogParent(socket);
            if (parent != null)
            {
                // The border style follows the module's ModuleResizable flag, switching between
                // Sizable and the fixed dialog border set at launch.
                if (socket.PlugIn.DisplayComponent.ModuleResizable)
                {
                    parent.FormBorderStyle = FormBorderStyle.Sizable;
                }
                else
                {
                    parent.FormBorderStyle = FormBorderStyle.FixedDialog;
                }
            }
        }

        private void DialogModuleSetPreferredSize(ModuleSocket socket)
        {
            Form parent = GetDialogParent(socket);
            if (parent != null && socket != null)
            {
                // The preferred size sets the client area, so the frame is added on top; an empty
                // preferred size leaves the form as it is.
                if (!socket.ModulePreferredSize.IsEmpty)
                {
                    parent.ClientSize = SizeMatters.ToSize(socket.ModulePreferredSize);
        }
            }
        }

        /// <summary>
        /// Combines the states of the pre-launch web modules into a single WebServerLoginResult and
        /// passes it to StateHandler once every item has finished.
        /// </summary>
        private void WebModuleLaunchHandler()
        {
            int successCount = 0;
            bool failure = false;

            // First, count how many progress and how many succeeded
            foreach (var item in _webModulesToLaunchFirst)
            {
                // succeeded - keep looking to see if we should continue
                if (item.Succeeded)
                {
                    successCount++;
                }
                // failure - flag it, but keep looking
                else if (item.Failed)
                {
                    failure = true;
                }
                // we're not done, so get out
                else
                {
                    // Any item that has neither succeeded nor failed stops the check at once with
                    // no state change, even if failures were already seen.
                    return;
                }
            }

            // One failure decides the result; for example three items with two succeeded and one
            // failed gives Failed.
            if (failure)
            {
                _state.WebServerLoginResult = WebLoginResult.Failed;
                StateHandler();
                return;
            }

            // An empty list also reaches here with 0 equal to 0 and is reported as Succeeded.
            if (_webModulesToLaunchFirst.Count == successCount)
            {
                _state.WebServerLoginResult = WebLoginResult.Succeeded;
                StateHandler();
                return;
            }
        }

        /// <summary>
        /// For each pre-launch web module, an already launched module that still has a running
        /// instance is told that authentication changed; any other module is launched, and marked
        /// Launched when the launch returns an instance.
        /// </summary>
        private void ContinueLaunchWebModuleList()
        {
            // moduleName is kept outside the loop so the catch block can log which module was
            // being handled when the exception was thrown.
            var moduleName = "";
            try
            {
                foreach (var item in _webModulesToLaunchFirst)
                {
                    moduleName = item.ModuleName;
                    ModuleItem module = null;
                    IModule moduleInstance = null;
                    // Only an item already marked Launched is looked up; a new item leaves module
                    // null and goes straight to launching.
                    if (item.Launched)
                    {
                        // get the requested module info
                        module = GetModule(item.ModuleName);
                    }
                    if (module != null)
                    {
                        moduleInstance = GetModuleInstance(module);
                    }
                    if (moduleInstance != null)
                    {
                        moduleInstance.Notify(this, new NotifyEventArgs(ClientStationEvent.AuthenticationChanged, null));
                    }
                    else
                    {
                        ClientStation.Log.Debug(string.Format("Shell.LaunchWebModuleList() - Launching initial web module: {0}", moduleName));
                        var retMod = LaunchModule(item.ModuleName);

                        if (retMod != null)
                        {
                            item.Launched = true;
                        }
                    }
                }
            }
            catch (ClientStationException ex)
            {
                // A ClientStationException here is shown to the user and closes the application.
                ClientStation.Log.Error("Failed to launch a pre-launch web module: " + moduleName, ex);
                UserMessage.Error(ex.Message, ex.InnerException);
                CloseApplication();
            }
        }

        private void LaunchWebModuleList()
        {
            try
            {
                foreach (var item in _webModulesToLaunchFirst)
                {
                    // Resetting every item first lets WebModuleLaunchHandler wait for fresh
                    // results from this launch round.
                    item.ResetState();
                }
            }
            catch (ClientStationException ex)
            {
                ClientStation.Log.Error("Failed to reset launch state for a pre-launch web module ", ex);
                UserMessage.Error(ex.Message, ex.InnerException);
                CloseApplication();
            }
            ContinueLaunchWebModuleList();
        }

        /// <summary>
        /// Rebuilds the pre-launch list from the modules with the IsSingleSignOnObject attribute
        /// that are Protective and launch as shell modules.
        /// </summary>
        private void CreateWebModuleList()
        {
            if (_webModulesToLaunchFirst == null)
            {
                _webModulesToLaunchFirst = new List<WebModuleItem>();
            }
            // Clearing makes each call a full rebuild, so module names are not added twice.
            _webModulesToLaunchFirst.Clear();
            var modules = this._moduleHandler.GetSpecificModules(ObjectAttributes.IsSingleSignOnObject);
            if (modules != null)
            {
                foreach (var module in modules)
                {
                    if ((module.ModuleTypeId == ClientModuleType.Protective) && module.LaunchAsShellModule())
                    {
                        // Modules that are not single sign-on are always added; single sign-on
                        // modules are added only when the connection uses
                        // CommunicationSecurityVerificationCode authentication.
                        if (!module.IsSingleSignOnModule || Connection.AuthenticationMethod == Mits2.Communication.AuthenticationMethod.CommunicationSecurityVerificationCode)
                        {
                            var webModuleItem = new WebModuleItem(module.ModuleName);
                            _webModulesToLaunchFirst.Add(webModuleItem);
                        }
                    }
                }
            }
        }

        private bool IsInWebLaunchList(string moduleName)
        {
            foreach (var item in _webModulesToLaunchFirst)
            {
                // Names are compared exactly and case-sensitively.
                if (item.ModuleName == moduleName)
                {
                    return true;
                }
            }
            return false;
        }

        private void SetWebLaunchValues(string moduleName, bool success)
        {
            foreach (var item in _webModulesToLaunchFirst)
            {
                if (item.ModuleName == moduleName)
                {
                    // Only the first item with this name is updated; Failed is always the opposite
                    // of Succeeded, so the item stops counting as pending in
                    // WebModuleLaunchHandler, and an unknown name changes nothing.
                    item.Succeeded = success;
                    item.Failed = !item.Succeeded;
                    break;
                }
            }
        }

        private void serverConnection_AppCustomizationChanged(object sender, EventArgs e)
        {
            LogConnectionEvent("AppCustomizationChanged");

            // Customization changes are ignored once the application updates have completed.
            if (!_state.ApplicationUpdatesCompleted)
            {
                // A null chart server URL marks the client as not configured for a partner and
                // ends handling here, after StateHandler has run.
                if (_serverConnection.ChartServerUrl == null)
                {
                    _state.NonConfiguredPartnerClient = true;
                    StateHandler();
                    return;
                }

                // Partner settings are copied only for a standard login; in other cases only
                // StateHandler runs and the received flag stays unset.
                if (_serverConnection.IsLoggedInStandard)
                {
                    var newPartnerInfo = _serverConnection.PartnerInfo;

                    _settings.BaseUrl = newPartnerInfo.BaseUrl;
                    _settings.BaseUrlSecure = newPartnerInfo.BaseUrlSecure;
                    _settings.DefaultLanguageCode = newPartnerInfo.DefaultLanguageCode;
                    _settings.DownloadUrl = newPartnerInfo.DownloadUrl;
                    _settings.AccountBaseUrl = newPartnerInfo.AccountBaseUrl;
                    _settings.HelpUrl = newPartnerInfo.HelpUrl;
                    _settings.ShowAs = newPartnerInfo.ShowAs;
                    _settings.PartnerDirectory = newPartnerInfo.PartnerDirectory;
                    _settings.PartnerName = newPartnerInfo.PartnerName;
                    _settings.ChartServerUrl = _serverConnection.ChartServerUrl;
                    _settings.DcAccessGroupId = _serverConnection.DcAccessGroupId;
                    _settings.NewsServerUrl = _serverConnection.NewsServerUrl;
                    _settings.PartnerId = newPartnerInfo.PartnerId;
                    _settings.PartnerPlatformId = newPartnerInfo.PlatformId;
                    _settings.PriceAlerterServerUrl = _serverConnection.PriceAlerterServerUrl;
                    _settings.EquityResearchServerUrl = _serverConnection.EquityResearchServerUrl;
                    _settings.WlpDisclaimerFirstTimeOnly = newPartnerInfo.WlpDisclaimerFirstTimeOnly;

                    s_infoLog.Info("Partner: '" + newPartnerInfo.PartnerName + "', Dir: '" + newPartnerInfo.PartnerDirectory + "'. Resource DLL: '" + _settings.PartnerResource + "'");
                    s_infoLog.Info("Download URL: '" + newPartnerInfo.DownloadUrl + "'");
                    s_infoLog.Info("Platform ID: " + newPartnerInfo.PlatformId);
                    s_infoLog.Debug("Chart server URL: '" + _serverConnection.ChartServerUrl + "'");
                    s_infoLog.Debug("News server URL: '" + _serverConnection.NewsServerUrl + "'");
                    s_infoLog.Debug("PriceAlerter server URL: '" + _serverConnection.PriceAlerterServerUrl + "'");
                    s_infoLog.Debug("EquityResearch server URL: '" + _serverConnection.EquityResearchServerUrl + "'");

                    // This flag lets StateHandler know the partner customization has been applied
                    // to the settings.
                    _state.ApplicationCustomisationChangedReceived = true;
                }

                StateHandler();
            }
        }

        private void serverConnection_Connected(object sender, EventArgs e)
        {
            // In server mode, or on an authentication service connection, connect data is
            // refreshed before logging in.
            if (_settings.EnvironmentMode == EnvironmentMode.Server || _serverConnection.ConnectionSettings.ConnectionType == ConnectionType.AuthenticationService)
            {
                // The handler is subscribed before RefreshConnectData so an update raised during
                // the call is not missed.
                _serverConnection.ConnectDataUpdated += serverConnection_ConnectDataUpdated;
                // A true result means the data will arrive through
                // serverConnection_ConnectDataUpdated, which then performs the login; otherwise
                // the handler is removed and the login happens here.
                if (_serverConnection.RefreshConnectData())
                {
                    // wait for idp service url data to arrive
                    return;
                }
                _serverConnection.ConnectDataUpdated -= serverConnection_ConnectDataUpdated;
            }

            Login();
        }

        private void serverConnection_ConnectDataUpdated(object sender, ConnectDataUpdatedEventArgs e)
        {
            // The handler removes itself so it runs once for each refresh.
            _serverConnection.ConnectDataUpdated -= serverConnection_ConnectDataUpdated;
            // When the settings were changed from the identity provider URL, the session is logged
            // out and reconnected instead of logging in on the old connection.
            if (Sso.UpdateFromAuthenticationServiceUrl(e.IdpBaseUrl, _settings))
            {
                _serverConnection.LogOut();
                Connect(_serverConnection.ConnectionSettings.CloseApplicationOnLoginFailed);
                return;
            }

            Login();
        }

        private void disclaimerSystem_DisclaimersUpdated(object sender, DisclaimerRequestReceivedEventArgs e)
        {
            // The received flag is set even when the request failed, so StateHandler does not wait
            // for disclaimers.
            _state.DisclaimersReceived = true;
            
            if (e.ErrorCode != 0)
            {
                // Error code 3 is logged as a failed response registration and does not show a
                // message to the user; other error codes are logged and shown.
                if (e.ErrorCode == 3) {
                    ClientStation.Log.Error(string.Format(
                        "Failed to register disclaimer response. Error code = {0}", e.ErrorCode));

                    // Only for request id -1 is each listed disclaimer matched to its pre-trade
                    // rule, and that rule is told its response registration failed.
                    if (e.RequestId == -1)
                    {
                        foreach (DisclaimerInfo disclaimer in e.Disclaimers)
                        {
                            var preTradeRule = PreTradeDisclaimerRules.FirstOrDefault(r => r.DisclaimerId == disclaimer.DisclaimerId);
                            if (preTradeRule != null)
                            {
                                preTradeRule.ResponseRegistrationFailed();
                            }
                        }
                    }
                }
                else
                {
                    ClientStation.Log.Error(string.Format("Failed to retrieve disclaimers. Error code = {0}", e.ErrorCode));
                    UserMessage.Error(string.Format("Failed to retrieve disclaimers. Error code = {0}", e.ErrorCode));
                }
            }
            else
            {
                ClientStation.Log.Debug(string.Format(
                   "Disclaimers received = {0}", e.Disclaimers.Count()));

                // Dropping the cached pre-trade rules and raising UpdatePreTradeRules happens only
                // when at least one pre-trade disclaimer arrived.
                if (e.Disclaimers.Any(d => d.DisclaimerType == DisclaimerTypes.PreTrade))
                {
                    _preTradeDisclaimerRules = null;

                   Notify(this, new NotifyEventArgs(ClientStationEvent.UpdatePreTradeRules, null));
                }
            }
            
            StateHandler();
        }

        private void serverConnection_Disconnected(object sender, ConnectionErrorEventArgs e)
        {
            if (_serverConnection.StatusCode == ConnectionState.Closed && e.ErrorCode == 0)
            {
                // Already checked and processed.
                return;
            }

            // The error code is formatted with the invariant culture so log entries read the same
            // in every locale.
            LogConnectionEvent("Disconnected (" + e.ErrorCode.ToString(System.Globalization.CultureInfo.InvariantCulture) + "): " + e.Text);

            // The login flags are reset and pending trade confirmations are discarded before
            // listeners are told through LoginHasChanged.
            _state.LoginInProgress = false;
            _state.Disconnected = true;

            _tradeConfirmations.Clear();
            _tradeConfirmationsNotifyPending.Clear();

            UpdateStatusBar(false);
            SetStatusText("");
            UpdateUIState();

            Notify(
                this, 
                new NotifyEventArgs(ClientStationEvent.LoginHasChanged, null));

            // The reason stored by serverConnection_ServerDisconnecting is shown once and then
            // reset to Unknown; any other reason shows no message.
            switch (_serverDisconnectReason)
            {
                case DisconnectReason.Admin:
                    _serverDisconnectReason = DisconnectReason.Unknown;
                    UserMessage.Information(String.Format(Strings.MessageDisconnectAdminRequest2, Formatting.FormatDateTime(CultureInfo.CurrentCulture, DateTime.Now), _serverDisconnectReasonText));
                    // Only the Admin reason uses the stored reason text, and it is cleared here.
                    _serverDisconnectReasonText = null;
                    break;
                case DisconnectReason.LoggedInElsewhere:
                    _serverDisconnectReason = DisconnectReason.Unknown;
                    UserMessage.Information(String.Format(Strings.MessageDisconnectLoggedInElsewhere1, Formatting.FormatDateTime(CultureInfo.CurrentCulture, DateTime.Now)));
                    break;
                case DisconnectReason.ClientDeactivated:
                    _serverDisconnectReason = DisconnectReason.Unknown;
                    UserMessage.Information(String.Format(Strings.MessageDisconnectClientDeactivated1, Formatting.FormatDateTime(CultureInfo.CurrentCulture, DateTime.Now)));
                    break;
            }

            // Logout runs only when the connection has fully closed.
            if (_serverConnection.StatusCode == ConnectionState.Closed)
            {
                Logout(WorkspaceCloseOption.None);
            }
        }

        private void serverConnection_ServerDisconnecting(object sender, ServerDisconnectingEventArgs e)
        {
            LogConnectionEvent("ServerDisconnecting (" + ((int) e.Reason).ToString(CultureInfo.InvariantCulture) + "): " + e.Text);

            // The reason and text are stored so the Disconnected event that follows can show the
            // matching message to the user.
            _serverDisconnectReason = e.Reason;
            _serverDisconnectReasonText = e.Text;
            switch (e.Reason)
            {
                case DisconnectReason.Admin:
                    ClientStation.Log.Warn("User was logged out by the administrator: " + e.Text);
                    break;
                case DisconnectReason.LoggedInElsewhere:
                    ClientStation.Log.Warn("User was logged out because of a login elsewhere: " + e.Text);
                    break;
                case DisconnectReason.ClientDeactivated:
                    ClientStation.Log.Warn("User was logged out because his client was deactivated: " + e.Text);
                    break;
            }
        }

        private void serverConnection_LanguageListUpdated(object sender, EventArgs e)
        {
            LogConnectionEvent("LanguageListUpdated");

            var languages = _serverConnection.LanguageInfoList;
            if (languages != null && languages.Count > 0)
            {
                // The configured language code is matched without regard to case; when there is no
                // match the stored description stays unchanged.
                var lang = languages.Find(
                    i => 
                        String.Compare(i.LanguageCode, _settings.LanguageCode, StringComparison.InvariantCultureIgnoreCase) == 0);

                if (lang != null)
                {
                    _settings.LanguageDescription = lang.Description;
                }
            }
        }
    }
}
