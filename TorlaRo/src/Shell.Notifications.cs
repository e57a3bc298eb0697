/*
 * Handles failed logins, shows notification and trade-confirmation windows, and runs queued client
 * response commands. It also dispatches shell events to modules and exposes the settings, services
 * and module lookups. Pending notification messages and trade confirmations are held in lists
 * until they are moved into their forms. Those lists are cleared only after a form accepts them.
 * Client response messages are drained from a queue one at a time, with
 * `_state.ClientResponseBeingHandled` guarding against re-entry. `Notify` posts each event through
 * `BeginInvoke`, so `HandleNotify` runs later on the form's thread. `HandleNotify` then plays
 * sounds, flashes the window, forwards the event to `Notification` subscribers and refreshes the
 * status bar or the web launch list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Resources;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;
using Strings = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings;
using Dalneza.FrontEnd.ClientStation.SettingsStore;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;
using Syncfusion.Windows.Forms.Tools;

// ReSharper disable CatchAllClause

namespace Dalneza.FrontEnd.ClientStation
{
    internal partial class Shell : Form, IShellMethods, IShell
    {
        /// <summary>
        /// Handles login failures
        /// </summary>
        /// <param name="warningText"></param>
        /// <param name="errorCode"></param>
        /// <param name="contactType">BrokerContact or SupportContact</param>
        private void HandleLoginFailedWarnAndRetry(string warningText, int errorCode, ContactPointTypes contactType)
        {
            // Re-entry guard: a call made while a previous one is still running (for example from
            // inside the login dialog or from logout) returns at once without doing anything.
            if (!_handlingLoginFailed)
            {
                _handlingLoginFailed = true;
                // The finally block clears the guard on every exit, including the early return
                // after a failed `Logout` and any exception thrown by `Login` or `Logout`.
                try
                {
                    // The SSO logout is requested first, so it happens before the warning is shown
                    // and before any new login prompt.
                    RequestSsoLogout();
                    ShowLoginFailedWarning(warningText, errorCode, contactType);
                    // A failed first or manual login prompts the user again; a failed reconnect
                    // skips the prompt and tears the session down instead.
                    if (!_state.LastLoginWasAReconnect)
                    {
                        var loginState = Login();
                        
                        // Cancelling the new login prompt logs out. The application is closed only
                        // if no login has succeeded earlier in this run, so a previously logged-in
                        // user keeps the shell open.
                        if (loginState == DialogResult.Cancel)
                        {
                            Logout(WorkspaceCloseOption.None);
                            
                            if (!_state.PreviouslyLoggedIn)
                            {
                                CloseApplication();
                            }
                        }
                    }
                    else
                    {
                        // `Logout` runs if the connection still reports a login mode, the last
                        // login was a reconnect, or an authentication token was received.
                        if (_serverConnection.LoggedInMode != LoginMode.NotLoggedIn || _state.LastLoginWasAReconnect || _state.AuthenticationTokenReceived)
                        {
                            // If `Logout` reports failure, the method stops here and leaves the
                            // server connection as it is; the finally block still resets the
                            // guard.
                            if (!Logout(WorkspaceCloseOption.None))
                            {
                                return;
                            }
                        }

                        // The connection-level logout is only called when the connection is not in
                        // the Connected state.
                        if (_serverConnection.StatusCode != ConnectionState.Connected)
                        {
                            _serverConnection.LogOut();
                        }
                        
                    }
                }
                finally
                {
                    _handlingLoginFailed = false;
                }
            }
        }

        /// <summary>
        /// Moves the pending notification messages into the notification form, creating it first if
        /// needed.
        /// </summary>
        private void DisplayNotificationMessages()
        {
            CreateNotificationMessageForm(true);

            // The pending list is cleared only when the form reports that it took the messages;
            // otherwise they stay queued for the next call.
            if (_notificationMessageForm.AddMessages(_notificationMessages))
            {
                _notificationMessages.Clear();
                _notificationMessageForm.DisplayMessages();
            }
        }

        /// <summary>
        /// Does nothing if a form already exists, so `show` only matters for a newly created form.
        /// </summary>
        private void CreateNotificationMessageForm(bool show)
        {
            if (_notificationMessageForm == null)
            {
                _notificationMessageForm = new NotificationMessageForm(this, _serverConnection)
                {
                    Owner = this
                };
                _notificationMessageForm.Center();

                // The Closed handler clears `_notificationMessageForm` when the user closes the
                // window, so the next display builds a new form.
                _notificationMessageForm.Closed += notificationMessageForm_Closed;

                if (show)
                {
                    // `MainWindow` is null when there is no main window or the shell is disposed,
                    // hidden or has no handle. In that case, or when the shell is minimized, the
                    // form is created but not shown, and only the flag is recorded.
                    if (MainWindow == null || MainWindow.WindowState == FormWindowState.Minimized)
                    {
                        _notificationArrivedWhileMinimized = true;
                    }
                    else
                    {
                        _notificationMessageForm.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds an open notification form while keeping its messages, position and size; it
        /// does nothing when no form exists.
        /// </summary>
        private void ReCreateNotificationMessageForm()
        {
            if (_notificationMessageForm != null)
            {
                // The messages are copied into a new list before the old form is closed and
                // disposed, so they outlive it.
                var items = new List<NotificationMessage>(_notificationMessageForm.Messages);

                var oldLocation = _notificationMessageForm.Location;
                var oldSize = _notificationMessageForm.Size;

                CloseNotificationMessageForm();

                CreateNotificationMessageForm(false);

                _notificationMessageForm.Location = oldLocation;
                _notificationMessageForm.Size = oldSize;

                _notificationMessageForm.Show();
                // Messages are added after `Show`, then displayed, in the same order
                // `DisplayNotificationMessages` uses.
                _notificationMessageForm.AddMessages(items);
                _notificationMessageForm.DisplayMessages();
            }
        }

        private void CloseNotificationMessageForm()
        {
            if (_notificationMessageForm != null)
            {
                // Unsubscribing first means that, if `CloseForm` raises Closed,
                // `notificationMessageForm_Closed` does not also dispose the form and clear the
                // field.
                _notificationMessageForm.Closed -= notificationMessageForm_Closed;

                _notificationMessageForm.CloseForm();
                _notificationMessageForm.Dispose();
                _notificationMessageForm = null;
            }
        }

        /// <summary>
        /// Runs when the notification form closes on its own; it releases the form and clears the
        /// field so `CreateNotificationMessageForm` makes a new one next time.
        /// </summary>
        private void notificationMessageForm_Closed(object sender, EventArgs e)
        {
            _notificationMessageForm.Closed -= notificationMessageForm_Closed;
            _notificationMessageForm.Dispose();
            _notificationMessageForm = null;
        }

        /// <summary>
        /// Unlike the notification form, the trade confirmation form is shown as soon as it is
        /// created, whether or not the shell is minimized.
        /// </summary>
        private void DisplayTradeConfirmations()
        {
            if (_tradeConfirmationForm == null)
            {
                _tradeConfirmationForm = new TradeConfirmationForm(this, _serverConnection, ClientStation.Log)
                {
                    Owner = this
                };
                _tradeConfirmationForm.Center();
                _tradeConfirmationForm.Show();
            }

            // As with notifications, the pending confirmations are cleared only when the form
            // accepts them.
            if (_tradeConfirmationForm.AddMessages(_tradeConfirmations))
            {
                _tradeConfirmations.Clear();
                _tradeConfirmationForm.DisplayMessages();
            }

            // The status bar is refreshed after every call, even when the form rejected the
            // confirmations.
            UpdateStatusBar(false);
        }

        private void CloseTradeConfirmationForm()
        {
            if (_tradeConfirmationForm != null)
            {
                _tradeConfirmationForm.CloseForm();
                _tradeConfirmationForm.Dispose();
                _tradeConfirmationForm = null;
            }
        }

        private void SaveSettingsOnLogout()
        {
            // Resets the forced-fallback setting so it does not carry over past a logout.
            _settings.ForceFallbackAuthenticationServiceUrl = false;
        }

        /// <summary>
        /// Drains `_clientResponseMessages`. `ClientResponseBeingHandled` holds the MessageId in
        /// progress and is -1 when idle. A nested call returns at once; messages queued meanwhile
        /// are still picked up, because the loop re-checks Count on each pass.
        /// </summary>
        private void HandleClientResponseMessages()
        {
            if (_state.ClientResponseBeingHandled != -1)
            {
                return;
            }
            try
            {
                // `blockingHandled` records that any dequeued message was blocking.
                // `blockingErrorHandled` records that a launch returned false, which
                // `LaunchClientResponseModule` does only for a blocking message.
                var blockingHandled = false;
                var blockingErrorHandled = false;

                while (_clientResponseMessages.Count > 0)
                {
                    var clientResponse = _clientResponseMessages.Dequeue();

                    _state.ClientResponseBeingHandled = clientResponse.MessageId;

                    var moduleParameters = new ModuleParameters();
                    // Every module launched from a client response receives this marker parameter.
                    moduleParameters["IsFromClientResponseRequest"] = "1";

                    // Starts as null for each message. Only the `LoadModuleFromPanel` lookup below
                    // sets it before the switch, so a message that arrives directly as
                    // `LoadModuleFromUrl` reaches its case with a null module.
                    ModuleItem clientResponseDisplayModule = null;

                    // Panel-based commands are looked up by their Command name. The message is
                    // resolved with whether that module exists. If the type is still
                    // `LoadModuleFromPanel` afterwards, the switch below only logs an error.
                    if (clientResponse.CommandType == ClientResponseCommandType.LoadModuleFromPanel)
                    {
                        clientResponseDisplayModule = GetModule(clientResponse.Command);
                        clientResponse.Resolve(clientResponseDisplayModule != null);
                    }

                    if (clientResponse.IsBlocking)
                    {
                        blockingHandled = true;
                    }

                    var errorText = "";

                    switch (clientResponse.CommandType)
                    {
                        case ClientResponseCommandType.SendLoginPace:
                            ClientStation.Log.Debug("ClientResponse login pace received.");
                            break;
                        case ClientResponseCommandType.NavigationWindow:
                            try
                            {
                                var sizeMode = 0;
                                // The navigation window is built as a hidden, stay-on-top
                                // temporary module that cannot be closed and ignores data
                                // broadcasts.
                                var attributes = ObjectAttributes.ShowInModulesList | ObjectAttributes.ShowInToolMenu | ObjectAttributes.Hidden | ObjectAttributes.StayOnTop | ObjectAttributes.HideClose | ObjectAttributes.CannotCloseWorkspace | ObjectAttributes.IgnoreDataBroadcast;
                                // A null Url is treated as an empty string. An address with a
                                // scheme and host counts as absolute and becomes a web module; a
                                // bare relative path becomes a downloadable module that is fitted
                                // to its panel.
                                var uri = new Uri(clientResponse.Url ?? "", UriKind.RelativeOrAbsolute);

                                if (uri.IsAbsoluteUri)
                                {
                                    attributes |= ObjectAttributes.IsWebModule;
                                }
                                else
                                {
                                    attributes |= ObjectAttributes.IsDownloadableModule;
                                    sizeMode = 2000; //fit on panel;	
                                }
                                var url = uri.ToString();

                                // The raw Url is used as the module name, and the normalized
                                // `uri.ToString()` as the location string.
                                clientResponseDisplayModule = new ModuleItem(ClientModuleType.WebIE, 20000, sizeMode, clientResponse.Url, Strings.UrlNotificationHeading, "", url, "", attributes, 0, 0, 0, new ModuleSize(640, 480), new ModuleSize(400, 300), PanelCreationModes.Temporary, null, null, false, "", "", FileState.Uninitialized, FileState.Uninitialized, false, false, null, null, -1, -1);
                                // A false result here can only come from a blocking message, so it
                                // marks the blocking failure that closes the application after the
                                // loop.
                                if (!LaunchClientResponseModule(clientResponse, clientResponseDisplayModule, moduleParameters))
                                {
                                    blockingErrorHandled = true;
                                }
                            }
                            catch (ClientStationException fee)
                            {
                                UserMessage.Error(fee);
                            }

                            break;
                        case ClientResponseCommandType.LoadModuleFromUrl:
                            try
                            {
                                // Dialog modules are launched directly. This happens even for
                                // blocking or confirmation-required messages, and the launch
                                // result does not affect the failure flags.
                                if (clientResponseDisplayModule != null && clientResponseDisplayModule.ModuleTypeId == ClientModuleType.Dialog)
                                {
                                    LaunchDialogModule(clientResponseDisplayModule, moduleParameters, default(LaunchState), null, Statistics);
                                }
                                else
                                {
                                    if ((clientResponseDisplayModule != null) && (clientResponseDisplayModule.ModuleTypeId == ClientModuleType.WebIE))
                                    {
                                        var urlPath = clientResponse.Url;
                                        // For web modules, a "t" parameter set to the current tick
                                        // count is appended, so repeated launches of the same URL
                                        // produce distinct addresses.
                                        Util.AddUrlParameter(ref urlPath, "t", Environment.TickCount);
                                        moduleParameters.UrlPath = urlPath;
                                    }

                                    // With a null module, `LaunchClientResponseModule` shows the
                                    // "module not found" error and returns true.
                                    if (!LaunchClientResponseModule(clientResponse, clientResponseDisplayModule, moduleParameters))
                                    {
                                        blockingErrorHandled = true;
                                    }
                                }
                            }
                            catch (ClientStationException fee)
                            {
                                UserMessage.Error(fee);
                            }

                            break;
                        case ClientResponseCommandType.LoadModuleFromPanel:
                            errorText = "Unresolved ClientResponse messages cannot be handled - it should be resolved at this stage!";
                            break;
                        case ClientResponseCommandType.Undefined:
                            // At most the first 40 characters of the message text are logged: a
                            // 100-character text logs 40, a 12-character text logs all 12.
                            errorText = "Invalid ClientResponse message: " + clientResponse.Text.Substring(0, Math.Min(40, clientResponse.Text.Length));
                            break;
                        default:
                            errorText = "Unknown ClientResponse command in message: " + clientResponse.Text.Substring(0, Math.Min(40, clientResponse.Text.Length));
                            break;
                    }

                    if (!string.IsNullOrEmpty(errorText))
                    {
                        ClientStation.Log.Error(errorText);
                    }
                }

                // The application closes only when a blocking response failed to launch. Otherwise
                // the client response step of the login flow is marked done, which includes the
                // case of an empty queue.
                if (blockingHandled && blockingErrorHandled)
                {
                    CloseApplication();
                }
                else
                {
                    _state.ClientResponseForLoginFlowProcessed = true;
                }
            }
            finally
            {
                // Clearing the marker in finally keeps later calls from being locked out. If an
                // exception escapes the loop, any messages not yet dequeued stay in the queue.
                _state.ClientResponseBeingHandled = -1;
            }
        }

        /// <summary>
        /// Returns false only when a blocking message's modal dialog ends in anything other than
        /// OK, Yes, Retry or Ignore. A missing module shows an error and returns true; a
        /// non-blocking message without confirmation is launched without waiting.
        /// </summary>
        private bool LaunchClientResponseModule(NotificationMessage clientResponse, ModuleItem clientResponseDisplayModule, ModuleParameters moduleParameters)
        {
            var success = true;

            if (clientResponseDisplayModule != null)
            {
                if (clientResponse.IsConfirmationRequired || clientResponse.IsBlocking)
                {
                    var result = ShowModalDialogModule(clientResponseDisplayModule, moduleParameters, null, Statistics);

                    switch (result)
                    {
                        // None, No, Cancel, Abort and any other result all fall into this branch;
                        // only a blocking message turns them into a failure.
                        case DialogResult.None:
                        case DialogResult.No:
                        default:
                            if (clientResponse.IsBlocking)
                            {
                                // A blocking message that the user cancelled still fails, but
                                // Cancel is not logged as an error.
                                if (result != DialogResult.Cancel)
                                {
                                    ClientStation.Log.ErrorFormat("Blocking ClientResponse failed to load: msgID={0}, cmd='{1}'", clientResponse.MessageId, clientResponse.Command);
                                }

                                //on failed launch we return false to disable application close
                                success = false;
                            }

                            break;
                        case DialogResult.Retry:
                            ClientStation.Log.WarnFormat("ClientResponse command resultet in no action. MsgID={0}, cmd='{1}'", clientResponse.MessageId, clientResponse.Command);
                            break;
                        case DialogResult.Ignore:
                            break;
                        case DialogResult.OK:
                        case DialogResult.Yes:
                            try
                            {
                                // The server is told the message was seen only on OK or Yes, and
                                // only when confirmation was required.
                                if (clientResponse.IsConfirmationRequired)
                                {
                                    _serverConnection.NotificationMessageSeen(clientResponse);
                                }
                            }
                            catch (ClientStationException fe)
                            {
                                UserMessage.Error(fe);
                            }
                            break;
                    }
                }
                else
                {
                    LaunchDialogModule(clientResponseDisplayModule, moduleParameters, default(LaunchState), null, Statistics);
                }
            }
            else
            {
                // The error text includes the support contact point's text, link caption and link
                // URL.
                var cp = ClientStation.Resources.GetContactPointInfo(ContactPointTypes.SupportContact);
                UserMessage.Error(Strings.ClientResponseModuleNotFound + "\n\n" + ContactPointHelper.ContactText(Strings.ErrorFindingClientResponseModuleContactSupport1, cp), 8194, ContactPointHelper.LinkText(cp), ContactPointHelper.LinkUrl(cp));
            }

            return success;
        }

        public Form MainWindow
        {
            // Returns null while the shell has no main window, has no handle yet, is disposed or
            // is hidden; callers use the null to avoid parenting UI on an unusable form.
            get { return _state.NoMainWindow || !IsHandleCreated || IsDisposed || !Visible ? null : this; }
        }

        public IConnection Connection
        {
            get { return _serverConnection; }
        }

        public string GetApplicationDataFolder()
        {
            return _settings.GetApplicationDataFolder();
        }

        public string GetLocalGenericApplicationDataFolder()
        {
            return _settings.GetLocalGenericApplicationDataFolder();
        }

        public string GetApplicationTempFolder()
        {
            return _settings.GetApplicationTempFolder();
        }

        public InstrumentHandler InstrumentsNoCreate
        {
            // Unlike `Instruments`, this getter never creates the handler, so it returns null
            // until the handler exists.
            get
            {
                CheckThread(); //This is THE method that should be called to get instruments. This is to make sure the instrument struct is created in the same thread. 
                return _instrumentHandler;
            }
        }

        public IInstrumentHandler Instruments
        {
            get
            {
                CheckThread(); //This is THE method that should be called to get instruments. This is to make sure the instrument struct is created in the same thread. 
                // The handler is created on first access, and its favorites are loaded once at
                // that point.
                if (_instrumentHandler == null)
                {
                    _instrumentHandler = new InstrumentHandler(this, Services);
                    _instrumentHandler.LoadFavorites();
                }

                return _instrumentHandler;
            }
        }

        public IClientStationServices Services
        {
            get
            {
                CheckThread();
                return _services;
            }
        }

        public ISettings Settings
        {
            // `Settings`, `SessionInfo` and `ShellSettings` all return the same `_settings` object
            // through different interfaces.
            get
            {
                CheckThread();
                return _settings;
            }
        }

        public ISessionInfo SessionInfo
        {
            get
            {
                CheckThread();
                return _settings;
            }
        }

        public IShellSettings ShellSettings
        {
            get
            {
                CheckThread();
                return _settings;
            }
        }

        public TabControlAdv TabViews
        {
            get { return tabViews; }
        }

        public IModuleHandler Modules
        {
            get
            {
                CheckThread(); //This is THE method that should be called to get modules. This is to make sure the modules struct is created in the same thread.
                return _moduleHandler;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has workspace.
        /// </summary>
        /// <value><c>true</c> if this instance has workspace; otherwise, <c>false</c>.</value>
        public bool ReadyToGetSetData
        {
            // True only while a workspace is open; `GetData` and `SetData` depend on it.
            get { return CurrentWorkspace != null; }
        }

        /// <summary>
        /// Get data defined by id, id is user defined id used when saving data using SetData
        /// Data stored will survive layout save and Launch.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public object GetData(string id)
        {
            CheckThread();

            // Without a workspace, `GetData` returns null instead of throwing.
            if (!ReadyToGetSetData)
            {
                return null; // should not occur, but if it do anyway!!
            }

            return CurrentWorkspace.GetData(id);
        }

        /// <summary>
        /// Set the data to be persist accross Layout Save and Launch.
        /// Must be Serializable and the recomended datatype is <see cref="IXmlSerializable"/> or a simple type like, Strings, Double, DateTime etc.
        /// Do not try to store Database Rowsets or XmlDocument. data stored in xmlDocument should actually be wrapped in IXmlSerializable,
        /// insted.
        /// </summary>
        /// <param name="id">The id (key).</param>
        /// <param name="data">The data.</param>
        public void SetData(string id, object data)
        {
            CheckThread();

            if (ReadyToGetSetData)
            {
                CurrentWorkspace.SetData(id, data);
                // Marking the workspace as touched flags it as changed after the data is stored.
                // Without a workspace the value is discarded and only an error is logged.
                CurrentWorkspace.Touched = true;
            }
            else
            {
                ClientStation.Log.Error("SetData() - Setting persist data while Current Workspace is null");
            }
        }

        public IModuleLinkingHandler ModuleLinkingGroups
        {
            get
            {
                CheckThread(); //This is THE method that should be called to get modules. This is to make sure the modules struct is created in the same thread. 
                return _moduleLinkingHandler;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is workspace closing.
        /// </summary>
        /// <value><c>true</c> if this instance is workspace closing; otherwise, <c>false</c>.</value>
        public bool IsWorkspaceClosing
        {
            get { return _state.WorkspaceClosing; }
        }

        /// <summary>
        /// Launches an analysis module. This module is launched on its own, like Todays Trade. Not to be confused with launching analysis modules which are launched inside a current module.
        /// </summary>
        /// <param name="moduleName">Name of the module to launch; this should be a module type that does NOT require an instrument.</param>
        /// <param name="moduleParameters">parameter to pass to module</param>
        /// <param name="launchState">is the launchState of the new module (reorganize if all the active)</param>
        /// <param name="parentContext">The parent statistics context if part of hierarharical structure</param>
        /// <param name="callerLocation">The server location of the caller</param>
        /// <returns>launched module</returns>
        public IModule LaunchModule(string moduleName, ModuleParameters moduleParameters, LaunchState launchState, IStatisticsContext parentContext = null, ControlLocation callerLocation = null)
        {
            CheckThread();

            // Note that the overload takes the caller location before the parent statistics
            // context, the reverse of this method's parameter order.
            return LaunchModule(moduleName, moduleParameters, false, launchState, callerLocation, parentContext);
        }

        public void LaunchModuleDefaultSettings(string id)
        {
            CheckThread();

            ShowSettingsDialog(id); // show default settings of module
        }

        public void LaunchTradingSettings()
        {
            CheckThread();

            ShowSettingsDialog(OptionsForm.OptionTab.Trading, null, Point.Empty, "");
        }

        /// <summary>
        /// Launches the CSH context help to find the correct help file.
        /// </summary>
        private void LaunchWhatIsHelp(object sender, HelpEventArgs hlpevent)
        {
            // Shows a popup naming the control by its dotted path up to its form, for example
            // "OrderForm.pnlOrder.txtPrice" for `txtPrice` inside `pnlOrder` on `OrderForm`.
            CheckThread();

            if (!(sender is Control))
            {
                ClientStation.Log.Warn("Shell.LaunchWhatIsHelp(sender): sender is not a control");
                return;
            }

            var control = (Control)sender;

            var hierarchy = control;
            var name = "";

            // Walks up the parent chain, prefixing each name with a dot separator. It stops after
            // adding the first Form's name, or at the root if there is no Form ancestor.
            while (hierarchy != null)
            {
                if (name.Length > 0)
                {
                    name = "." + name;
                }

                name = hierarchy.Name + name;

                if (hierarchy is Form)
                {
                    break;
                }

                hierarchy = hierarchy.Parent;
            }

            // The popup is placed at the control's location converted to screen coordinates
            // through its parent; a control without a parent uses its raw Location.
            var point = control.Location;

            if (control.Parent != null)
            {
                point = control.Parent.PointToScreen(control.Location);
            }

            Help.ShowPopup(sender as Control, "What-Is help: " + Environment.NewLine + Environment.NewLine + name, point);

            // Marking the event handled stops it from being processed further as a help request.
            hlpevent.Handled = true;
        }

        /// <summary>
        /// Shows the change password dialog.
        /// </summary>
        /// <param name="oldPasswordIsFilled">if set to <c>true</c>, the old password is filled in by the user (and shouldn't be cleared).</param>
        /// <returns></returns>
        public DialogResult ShowChangePasswordDialog(bool oldPasswordIsFilled)
        {
            DialogResult result;

            // The dialog is disposed by the using block, so its result is captured before
            // disposal.
            using (var dlg = new ChangePasswordWebForm(this, ClientStation.Log))
            {
                dlg.Settings = _settings;
                result = dlg.ShowDialog(this);
            }

            return result;
        }

        public void SetHelpRequested(object sender)
        {
            CheckThread();
        }

        /// <summary>
        /// Removes `control_HelpRequested` from the control and, recursively, from every child
        /// control. Non-control senders are ignored, and removing a handler that was never attached
        /// is a no-op for .NET events.
        /// </summary>
        public void RemoveHelpRequested(object sender)
        {
            CheckThread();

            if (!(sender is Control))
            {
                return;
            }

            var control = (Control)sender;

            control.HelpRequested -= control_HelpRequested;

            foreach (Control child in control.Controls)
            {
                RemoveHelpRequested(child);
            }
        }

        private void control_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            LaunchWhatIsHelp(sender, hlpevent);
        }

        private void OnLanguageChanged(LanguageChangedEventArgs args)
        {
            // Subscribers are notified before the pending flag is cleared and the titles are
            // refreshed in the new language.
            LanguageChanged?.Invoke(this, args);
            
            _state.LanguageDispatchPending = false;
            SetTitleUsingWorkspaceName(CurrentWorkspace);
            SetViewTitles();

            // bring back mouse pointer after language change
            this.Cursor = Cursors.Default;
        }

        public void ForceWebServerLogin()
        {
            // Runs only once while `WebServerLoginTriggeresHome` is unset. It clears the pending,
            // result and completed values so that `StateHandler` sees the web server login as not
            // yet done.
            if (!_state.WebServerLoginTriggeresHome)
            {
                _state.WebServerLoginTriggeresHome = true;
                //Trigger web server login
                _state.WebServerLoginPending = false;
                _state.WebServerLoginResult = WebLoginResult.None;
                _state.WebServerLoginCompleted = false;

                StateHandler();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is trading enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is trading enabled; otherwise, <c>false</c>.</value>
        public bool IsTradingEnabled
        {
            get { return _state.IsTradingEnabled; }
        }

        private void EnableTrading(bool enable)
        {
            // The state is updated before the event is raised, so handlers of
            // `TradingStatusChanged` read the new value.
            _state.IsTradingEnabled = enable;

            // `Notify` is asynchronous, so modules learn of the change after this method returns,
            // and not at all if the shell is hidden or disposed.
            Notify(this, new NotifyEventArgs(ClientStationEvent.TradingStatusChanged, null));

            s_infoLog.Info(enable ? "Trading has been ENABLED." : "Trading has been DISABLED.");
        }

        public InstrumentDisplayMode InstrumentDisplayMode
        {
            get
            {
                CheckThread();
                return _settings.InstrumentDisplayMode;
            }
        }

        public Font CurrentBaseFont
        {
            get { return Font; }
        }

        /// <summary>
        /// Gets the language codes supplied by the server
        /// </summary>
        public ReadOnlyCollection<string> LanguageCodes
        {
            get
            {
                // if we haven't done all this already, and we actually have a list from the backend..
                if (_languageCodes == null && _serverConnection != null && _serverConnection.LanguageInfoList != null && _serverConnection.LanguageInfoList.Count > 0)
                {
                    // The list is built once and cached. Until the server supplies a non-empty
                    // list this getter returns null and retries on each call.
                    var addCurrentClientLanguage = false;
                    var languageCodes = new List<string>();
                    foreach (LanguageInfo info in _serverConnection.LanguageInfoList)
                    {
                        var languageCode = info.LanguageCode;
                        // Matching is case-insensitive, so a client language "DE" counts as
                        // present if the server lists "de"; it is added only when missing.
                        if (string.Compare(languageCode, _settings.LanguageCode, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            addCurrentClientLanguage = true;
                        }
                        languageCodes.Add(languageCode);
                    }
                    if (!addCurrentClientLanguage)
                    {
                        languageCodes.Add(_settings.LanguageCode);
                    }

                    var addEnglish = false;
                    // English is always included. For example, server codes {"sv","de"} with
                    // client language "fi" become {"de","en","fi","sv"} after sorting. Duplicate
                    // codes from the server are kept.
                    foreach (var lang in languageCodes)
                    {
                        if (string.Compare(lang, "en", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            addEnglish = true;
                        }
                    }
                    if (!addEnglish)
                    {
                        languageCodes.Add("en");
                    }
                    languageCodes.Sort();

                    _languageCodes = new ReadOnlyCollection<string>(languageCodes);
                }
                return _languageCodes;
            }
        }

        public ModuleItem GetModule(string moduleName)
        {
            CheckThread();
            // Looks the module up by name through the module handler.
            return _moduleHandler.GetModuleItem(moduleName, true, null, true);
        }

        public ModuleItem[] GetModules(CompatibleParameters compatibleParameters, CompatibleParameters requiredParameters, CompatibleParameters excludeParameters, IEnumerable<KeyValuePair<InstrumentTypes, bool>> compatibleInstrumentsList, InstrumentTypes preferredInstrumentType, bool inclusiveInstrumentFilter)
        {
            CheckThread();
            return _moduleHandler.GetModulesFilter(compatibleParameters, requiredParameters, excludeParameters, compatibleInstrumentsList, preferredInstrumentType, inclusiveInstrumentFilter);
        }

        public void Notify(IModule sender, NotifyEventArgs args)
        {
            Notify((object)sender, args);
        }

        public void Notify(object sender, NotifyEventArgs args)
        {
            // Events are dropped while the shell is disposed or hidden, and while their type
            // matches `_blockedEventType`. The handler is posted with `BeginInvoke`, so
            // `HandleNotify` runs later on the form's thread even when `Notify` is called from
            // that thread.
            if (!IsDisposed && Visible && _blockedEventType != args.EventType)
            {
                //Notify should NEVER be called on one thread and call back
                //on another!!
                BeginInvoke(new NotifyEventHandler(HandleNotify), new[] { sender, args });
            }
        }

        /// <summary>
        /// Handles a notification in four steps: reacting to the event type, playing any sound,
        /// flashing or stopping the flash, and forwarding the event to subscribers. It finishes by
        /// refreshing either the web launch list or the status bar.
        /// </summary>
        public void HandleNotify(object sender, NotifyEventArgs args)
        {
            var webLaunchListItemNotify = false;
            var updateViewNotify = false;
            var moduleParameters = View.GetModuleSocket(sender as IModule);
            var flashNotify = false;
            var stopFlashNotify = false;
            var notify = args.EventType;

            //play the sound only if the module sends a predefined event type notification; a message type or undefined notification should not be played
            //notifications for sound alerts are controlled by INotificationSettingsProvider, all defined in ClientStationConstants.BuiltInNotifications
            var eventToHandle = string.Empty;
            // The default sound is the built-in name mapped to the event type; other events play
            // nothing unless a case below sets a name.
            if (ClientStationConstants.BuiltInNotifications.ContainsKey(notify))
            {
                eventToHandle = ClientStationConstants.BuiltInNotifications[notify];
            }

            switch (notify)
            {
                case ClientStationEvent.ChatNotification:
                case ClientStationEvent.ChatDisplayed:
                    // For chat events, the sound is muted if chat sounds are off, and the chat
                    // module opens if the window setting is on. The window flashes when the shell
                    // is minimized or the chat window is not being shown.
                    _state.StatusChatNotify = true;
                    if (!_settings.ChatNotificationPlaySound)
                    {
                        eventToHandle = string.Empty;
                    }

                    if (_settings.ChatNotificationShowWindow)
                    {
                        LaunchModule("Other.Modules.Chat", null, LaunchState.Normal);
                    }

                    if (WindowState == FormWindowState.Minimized || !_settings.ChatNotificationShowWindow)
                    {
                        flashNotify = true;
                    }

                    break;
                case ClientStationEvent.ChatReceived:
                case ClientStationEvent.ChatDisplayedUnread:
                    stopFlashNotify = true;
                    _state.StatusChatNotify = false;

                    break;
                case ClientStationEvent.StartFlashing:
                    flashNotify = true;
                    break;
                case ClientStationEvent.ForceActiveWindow:
                    flashNotify = true;
                    break;
                case ClientStationEvent.ActivateClientStation:
                    stopFlashNotify = true;
                    // Focuses the form that hosts the active module's socket, if there is an
                    // active module.
                    var activeModule = GetActiveModule();
                    if (activeModule != null)
                    {
                        var socket = View.GetModuleSocket(activeModule);
                        var form1 = UIHelper.GetParentForm(socket);
                        if (form1 != null)
                        {
                            form1.Focus();
                        }
                    }

                    break;
                case ClientStationEvent.BrowserBusy:
                    // `BrowsersWorking` holds each busy sender once; a finished sender is removed.
                    if (!_state.BrowsersWorking.Contains(sender))
                    {
                        _state.BrowsersWorking.Add(sender);
                    }
                    break;
                case ClientStationEvent.BrowserFinished:
                    _state.BrowsersWorking.Remove(sender);
                    break;
                case ClientStationEvent.ShowModuleFailed:
                    // A failed or completed load of a module in the web launch list updates its
                    // entry. The method then ends with `WebModuleLaunchHandler` instead of the
                    // status bar refresh.
                    if (moduleParameters != null)
                    {
                        ClientStation.Log.Warn("Load failed for module: " + moduleParameters.ModuleItem.ModuleName);

                        if (IsInWebLaunchList(moduleParameters.ModuleItem.ModuleName))
                        {
                            SetWebLaunchValues(moduleParameters.ModuleItem.ModuleName, false);

                            webLaunchListItemNotify = true;
                        }
                    }
                    break;
                case ClientStationEvent.ShowModuleCompleted:
                    if (moduleParameters != null)
                    {
                        if (IsInWebLaunchList(moduleParameters.ModuleItem.ModuleName))
                        {
                            SetWebLaunchValues(moduleParameters.ModuleItem.ModuleName, true);

                            webLaunchListItemNotify = true;
                        }
                    }

                    break;
                case ClientStationEvent.MarkWorkspaceDirty:
                    if (CurrentWorkspace != null)
                    {
                        CurrentWorkspace.Touched = true;
                    }

                    // Setting `updateViewNotify` stops `MarkWorkspaceDirty` from being forwarded
                    // to subscribers below.
                    updateViewNotify = true;
                    break;
                case ClientStationEvent.ProductAreaDataUpdated:
                    StateHandler();
                    break;
                case ClientStationEvent.ProductAreaChanged:
                case ClientStationEvent.BrandingChanged:
                    // A product area or branding change clears the received flag and asks the
                    // server again; the resulting `ProductAreaDataUpdated` event runs
                    // `StateHandler`.
                    _state.ClientProductAreaDataUpdatedReceived = false;
                    _serverConnection.RequestClientProductAreaDataUpdate();
                    break;
                case ClientStationEvent.PlaySound:
                    // The sound name comes from the event data; data that is not a string yields
                    // null.
                    eventToHandle = args.Data as string;
                    break;
                case ClientStationEvent.PreferencesChanged:
                    if (!_state.WorkspaceClosing && CurrentWorkspace != null)
                    {
                        CurrentWorkspace.Touched = true;
                    }
                    break;
                case ClientStationEvent.NettingModeChanged:
                    OnNettingModeChanged();
                    break;
                case ClientStationEvent.DisclaimerReceived:
                    var disclaimerRule = args.Data as PreTradeDisclaimerRule;
                    // A signed-off disclaimer is answered as a trade response and then re-raised
                    // as `TradingDisclaimerReceived` through `Notify`, so that second event is
                    // handled on a later pass.
                    if (disclaimerRule != null && disclaimerRule.SignedOff)
                    {
                        _disclaimerSystem?.Respond(disclaimerRule.DisclaimerId, DisclaimerResponseTypes.Trade, disclaimerRule.Version, disclaimerRule.Revision, disclaimerRule.LanguageCode);
                        Notify(sender, new NotifyEventArgs(ClientStationEvent.TradingDisclaimerReceived, disclaimerRule));
                    }
                    break;
                case ClientStationEvent.Disclaimer:
                    var errorDisclaimerRule = args.Data as PreTradeDisclaimerRule;
                    // Only an aborted disclaimer is removed, but the pre-trade disclaimers are
                    // requested again in every case.
                    if (errorDisclaimerRule != null && errorDisclaimerRule.AbortOccured)
                    {
                        _disclaimerSystem?.RemoveDisclaimer(errorDisclaimerRule.DisclaimerId);
                    }

                    RequestPreTradeDisclaimers();
                    break;
            }

            // The sound plays after the switch, so the chat mute and the `PlaySound` override
            // above take effect.
            HandleSound(eventToHandle);

            if (flashNotify)
            {
                StartFlashWindow();
            }

            if (stopFlashNotify)
            {
                StopFlashWindow();
            }

            if (!updateViewNotify)
            {
                switch (notify)
                {
                    // View events are not forwarded to subscribers.
                    case ClientStationEvent.ViewAdded:
                    case ClientStationEvent.ViewRemoved:
                    case ClientStationEvent.ViewSelected:
                        break;
                    case ClientStationEvent.ModuleFullScreenModeEntered:
                        // While this event is being forwarded, `Notify` drops any new event of the
                        // same type. The finally block lifts the block even if a subscriber
                        // throws.
                        _blockedEventType = notify;
                        try
                        {
                            var module = sender as IModule;
                            if (module != null)
                            {
                                // For a module sender, the linking group handles the event first.
                                // Only subscribers that belong to other modules of the same group
                                // receive it; the sender and non-module subscribers are skipped. A
                                // module outside any group reaches no subscriber.
                                var group = _moduleLinkingHandler.GetGroup(module);
                                if (@group != null)
                                {
                                    group.HandleNotify(sender, args);

                                    var delegates = Notification.GetInvocationList();
                                    foreach (var d in delegates)
                                    {
                                        var mod = d.Target as IModule;
                                        if (mod != null)
                                        {
                                            if (module != mod)
                                            {
                                                var group2 = _moduleLinkingHandler.GetGroup(mod);
                                                if (@group == group2)
                                                    (d as NotifyEventHandler)?.Invoke(sender, args);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A sender that is not a module broadcasts to all subscribers.
                                Notification?.Invoke(sender, args);
                            }
                        }
                        finally
                        {
                            _blockedEventType = ClientStationEvent.NoEvent;
                        }

                        break;
                    case ClientStationEvent.TradingDisclaimerForwarded:
                        {
                            // Forwarded disclaimers reach modules as TradingDisclaimerForwarded
                            // events, with the rule in Data.
                            args = new NotifyEventArgs(ClientStationEvent.TradingDisclaimerForwarded, args.Data);
                            Notification?.Invoke(sender, args);

                            break;
                        }
                    default:
                        Notification?.Invoke(sender, args);
                        break;
                }
            }

            // The status bar is refreshed only when no web launch list entry changed.
            if (webLaunchListItemNotify)
            {
                WebModuleLaunchHandler();
            }
            else
            {
                UpdateStatusBar(false);
            }
        }

        private void HandleSound(string eventToHandle)
        {
            var settingsStore = Services.GetService<INotificationSettingsProvider>();
            // A sound plays only when the notification settings service exists, sound alerts are
            // enabled and the provider supports the event name. The user's sound path is tried,
            // with the built-in or system sound as fallback.
            if (settingsStore != null && settingsStore.EnableSoundAlerts && settingsStore.IsEventSupported(eventToHandle))
            {
                // play sound event from user settings
                Util.PlaySound(settingsStore.GetSoundPath(eventToHandle), settingsStore.GetBuiltInOrSystemSound(eventToHandle));
            }
        }

        public void SetInstrumentDisplayMode(InstrumentDisplayMode mode)
        {
            _settings.InstrumentDisplayMode = mode;
        }

        public void SuspendTradeConfirmations(bool suspend)
        {
            CheckThread();

            //for improved performance
            if (suspend)
            {
                // The tick count is stored when suspending and reset to 0 when resuming.
                _suspendTradeConfirmationTickCount = Environment.TickCount;
            }
            else
            {
                _suspendTradeConfirmationTickCount = 0;
            }

            // On the change from suspended to resumed, queued confirmations are shown. The
            // suspended flag is still set while they are displayed and is cleared only afterwards.
            if (_state.SuspendTradeConfirmations && !suspend && _tradeConfirmations.Count > 0)
            {
                DisplayTradeConfirmations();
            }

            _state.SuspendTradeConfirmations = suspend;
        }

        public IModule FindActiveModule()
        {
            return GetActiveModule();
        }

        public IView FindView(int viewId)
        {
            // Returns the first view with the given id, or null if none matches.
            return CurrentWorkspace.ViewList.FirstOrDefault(view => view.ViewID == viewId);
        }

        public IView FindView(IModule module)
        {
            return CurrentWorkspace.ViewList.FirstOrDefault(view => view.IsModuleOnThisView(module));
        }

        public string FindModuleInstanceId(IModule module)
        {
            // Searches views in list order and returns the first non-empty instance id, or null if
            // no view holds the module.
            foreach (var view in CurrentWorkspace.ViewList)
            {
                var id = view.GetModuleInstanceId(module);
                if (!string.IsNullOrEmpty(id))
                {
                    return id;
                }
            }

            return null;
        }

        public IModule FindModule(string moduleInstanceId)
        {
            // Returns the module from the first view that holds the instance id, or null if none
            // does.
            foreach (var view in CurrentWorkspace.ViewList)
            {
                var module = view.FindModule(moduleInstanceId);
                if (module != null)
                {
                    return module;
                }
            }

            return null;
        }
    }
}
