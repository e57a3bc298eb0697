using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Keybindings;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.ClientStation.Menus.MruMenus;
using Dalneza.FrontEnd.ClientStation.SettingsStore;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Strings = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The start of the program, the connection and login, the menu, the status bar and the
    /// workspace and module launching of the main window.
    /// </summary>
    internal partial class Shell : Form, IShellMethods, IShell
    {
        #region Start

        /// <summary>
        /// Sets up logging, reads the command line and the stored settings, and runs the main
        /// window.
        /// </summary>
        [STAThread]
        internal static void Main(string[] args)
        {
            LogHelper.ConfigureLoggingFramework();
            var logManager = new Log4NetManager(LogHelper.BaseLoggerName);
            s_infoLog = logManager.GetLogger(LogHelper.InfoLoggerName);
            ClientStation.InitLogging(logManager, s_infoLog);
            s_infoLog.Info("Starting version " + Util.GetVersionInfo());

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var arguments = new CommandLineArguments(args);
            // -Report clientId X userId Y workspace Z only collects a problem report.
            if (arguments.ProblemReport.Enabled)
            {
                if (arguments.ProblemReport.Valid)
                {
                    Application.Run(new ProblemReportForm(arguments.ProblemReport.ClientId, arguments.ProblemReport.UserId, arguments.ProblemReport.Workspace));
                }
                return;
            }

            var settings = new Settings();
            LogHelper.SetExtendedLogging(ClientStation.Log, settings.ExtendedLogging);
            // The switches only turn things on; without them the stored settings stay.
            if (arguments.StatisticsEnabled)
            {
                settings.StatisticsEnabled = true;
            }
            if (arguments.PreferredPartnerId != -1)
            {
                settings.PreferredPartnerId = arguments.PreferredPartnerId;
            }

            using (var shell = new Shell(settings))
            {
                shell.NoUpgradeMode = arguments.NoUpgradeMode;
                shell.WorkspaceArgument = arguments.Workspace;
                shell.EditMode = arguments.EditMode;
                shell.UseSidedProfitLossCalculations = arguments.UseSidedProfitLossCalculations;
                shell._isRunByStf = arguments.IsRunByStf;

                // A test run drives the window itself and gets no splash over it.
                if (!shell._isRunByStf)
                {
                    s_splashScreen = new SplashScreen();
                    s_splashScreen.Show();
                }

                Application.Run(shell);
            }
        }

        /// <summary>
        /// Runs once the main window has its size: the application wide services and key bindings,
        /// the connection, the menu and status bar, and then the connect that starts the login.
        /// </summary>
        private void ApplicationLaunch()
        {
            ClientStation.Log.Debug("Shell.ApplicationLaunch()");
            UseLegacySettings();

            // The settings store is given the shell first, so the other settings read from it.
            var settingsStore = new SettingsStoreService();
            settingsStore.Initialize(this);
            _services.AddService(typeof(ISettingsStore), settingsStore, false, ServiceLifetime.Application);
            _services.AddService(typeof(IKeybindingSettingsProvider), new KeybindingSettingsService(), false, ServiceLifetime.Application);
            _services.AddService(typeof(INotificationSettingsProvider), new NotificationSettingsProvider(), false, ServiceLifetime.Application);
            _services.AddService(typeof(IWebModuleSettingsProvider), new WebModuleSettingsStoreService(), false, ServiceLifetime.Application);
            _services.RegisterAndInitializeServices(ServiceLifetime.Application);
            _services.GetService<IKeybindingSettingsProvider>().BindingsChanged += KeybindingSettings_BindingsChanged;
            ReloadKeybindings();

            CreateConnection();
            _activityMonitor = new ActivityMonitor(this);

            RefreshMenu();
            UpdateStatusBar(true);
            UpdateUIState();

            if (s_splashScreen != null)
            {
                s_splashScreen.Close();
                s_splashScreen = null;
            }
            Cursor = Cursors.Default;

            Connect(true);
        }

        /// <summary>
        /// Creates the server connection, which lives as long as the main window, with its
        /// connection manager and the services it offers.
        /// </summary>
        private void CreateConnection()
        {
            var commLogManager = new Log4NetManager(LogHelper.CommLoggerName);
            _commLog = commLogManager.GetLogger("");
            LogHelper.SetExtendedLogging(_commLog, _settings.CommunicationLogEnabled);

            _serverConnection = ConnectionFactory.GetConnection(this);
            _serverConnection.LogManager = new CSLogManagerAdapter(commLogManager);
            _serverConnection.DataPath = Application.StartupPath;

            _serverConnection.Connected += serverConnection_Connected;
            _serverConnection.Disconnected += serverConnection_Disconnected;
            _serverConnection.ServerDisconnecting += serverConnection_ServerDisconnecting;
            _serverConnection.LoginProgressReceived += serverConnection_LoginProgressReceived;
            _serverConnection.LoginCompleted += serverConnection_LoginCompleted;
            _serverConnection.LoginFailed += serverConnection_ConnectingOrLoginFailed;
            _serverConnection.LanguageListUpdated += serverConnection_LanguageListUpdated;
            _serverConnection.AppCustomizationChanged += serverConnection_AppCustomizationChanged;
            _serverConnection.ModuleListUpdated += serverConnection_ModuleListUpdated;
            _serverConnection.MenuStructureUpdated += serverConnection_MenuStructureUpdated;
            _serverConnection.InstrumentBitmapUpdated += serverConnection_InstrumentBitmapUpdated;
            _serverConnection.ClientProductAreaDataUpdated += serverConnection_ClientProductAreaDataUpdated;
            _serverConnection.ReleaseNotesUpdated += serverConnection_ReleaseNotesUpdated;
            _serverConnection.NotificationMessageReceived += serverConnection_NotificationMessageReceived;
            _serverConnection.TradeActionCompleted += serverConnection_TradeActionCompleted;
            _serverConnection.DisconnectInfoReceived += serverConnection_DisconnectInfoReceived;
            _serverConnection.UserAccessInformationUpdated += serverConnection_UserAccessInformationUpdated;

            _services.AddService(typeof(IConnection), _serverConnection, false, ServiceLifetime.Application);
            _serverConnection.RegisterServices(_services);

            _connectionManager = new ConnectionManager(_serverConnection, new Authentication.Sso(_settings));
            _connectionManager.AutomaticReconnectFailed += ConnectionManager_AutomaticReconnectFailed;
            _connectionManager.StateChanged += ConnectionManager_StateChanged;
        }

        #endregion

        #region Connect, login and logout

        /// <summary>
        /// Connects to the server named in the connection settings; the Connected event then logs
        /// in. Without a server (first start) the connection settings are asked for first.
        /// </summary>
        private void Connect(bool closeApplicationOnLoginFailed)
        {
            CheckThread();
            if (string.IsNullOrEmpty(_settings.Host) && ShowSettingsDialog(OptionsForm.OptionTab.Connection, null) != DialogResult.OK)
            {
                return;
            }
            var connectionSettings = new ConnectionSettings
            {
                Host = _settings.Host,
                Port = _settings.PortNumber,
                ConnectionType = _settings.ConnectionType,
                IgnoreTlsCertificateErrors = _settings.IgnoreTlsCertificateErrors,
                HttpProxyDetectionMethod = _settings.HttpProxyDetectionMethod,
                HttpProxy = new ProxyInfo(_settings.HttpProxy),
                CloseApplicationOnLoginFailed = closeApplicationOnLoginFailed
            };
            _serverConnection.LanguageCode = _settings.LanguageCode;
            // No locale is chosen until the options dialog sets one; the connection refuses an empty code.
            if (!string.IsNullOrEmpty(_settings.LocaleCode))
            {
                _serverConnection.CultureCode = _settings.LocaleCode;
            }
            _serverConnection.LastReleaseNoteId = _settings.LastReleaseNoteId;

            LogConnectionEvent("Connect to " + connectionSettings.Host + ":" + connectionSettings.Port);
            _state.LoginInProgress = true;
            SetStatusText(Strings.StatusConnecting);
            UpdateStatusBar();
            _connectionManager.InitiateConnect(connectionSettings);
        }

        /// <summary>
        /// Logs in on the open connection, or connects first. The credentials are the stored user
        /// and token when the password is remembered, otherwise those the login dialog returns.
        /// Cancel means the user gave up the login.
        /// </summary>
        internal DialogResult Login()
        {
            CheckThread();
            // A reconnect logs in again with the credentials the connection manager kept.
            if (_connectionManager.State == ConnectionManagerState.ReconnectingToFeds)
            {
                _connectionManager.ReInitiateLogin();
                return DialogResult.OK;
            }

            if (_serverConnection.IsLoggedIn && !Logout(WorkspaceCloseOption.AllowCancel))
            {
                return DialogResult.Cancel;
            }

            if (_serverConnection.StatusCode != ConnectionState.Connected)
            {
                Connect(_serverConnection.ConnectionSettings != null && _serverConnection.ConnectionSettings.CloseApplicationOnLoginFailed);
                return DialogResult.OK;
            }

            string userLoginId = _settings.UserLoginId;
            string token = _settings.Password;
            if (!_settings.StorePassword || string.IsNullOrEmpty(userLoginId) || string.IsNullOrEmpty(token))
            {
                DisposeLoginForm();
                _loginForm = new LoginWeb(this, ClientStation.Log)
                {
                    Settings = _settings,
                    UserLoginId = _settings.UserLoginId,
                    StorePassword = _settings.StorePassword,
                    AllowStorePassword = _settings.AllowStoredPassword
                };
                SetStatusText("");
                DialogResult result = _loginForm.ShowDialog();
                if (result == DialogResult.Yes)
                {
                    // The dialog asks for the settings or for a fresh start; both log in anew on
                    // a new connection, which picks up changed connection settings.
                    if (_loginForm.LoginDialogResult == LoginDialogResult.ShowSettingsDialog)
                    {
                        ShowSettingsDialog(OptionsForm.OptionTab.Connection, new[]
                        {
                            OptionsForm.OptionTab.Security,
                            OptionsForm.OptionTab.KeyManagement,
                            OptionsForm.OptionTab.Orders,
                            OptionsForm.OptionTab.Confirmations
                        });
                    }
                    DisposeLoginForm();
                    _serverConnection.LogOut();
                    Connect(_serverConnection.ConnectionSettings.CloseApplicationOnLoginFailed);
                    return DialogResult.OK;
                }
                if (result != DialogResult.OK)
                {
                    DisposeLoginForm();
                    _state.LoginInProgress = false;
                    UpdateStatusBar();
                    return DialogResult.Cancel;
                }

                if (!string.IsNullOrEmpty(_loginForm.UserLoginId))
                {
                    userLoginId = _loginForm.UserLoginId;
                }
                token = _loginForm.AuthenticationToken;
                _settings.IsFederated = _loginForm.IsFederated;
                _state.AuthenticationTokenReceived = true;
            }

            _settings.UserLoginId = userLoginId;
            if (_settings.StorePassword)
            {
                _settings.Password = token;
            }

            _state.LoginInProgress = true;
            SetStatusText(Strings.StatusLoginInProgress);
            UpdateStatusBar();
            _connectionManager.InitiateLogin(new UserCredentials(userLoginId, token, AuthenticationMethod.Sso),
                                             new LoginExtraParameters { PreferredPartnerId = _settings.PreferredPartnerId, VersionInfo = Util.GetVersionInfo() });
            return DialogResult.OK;
        }

        /// <summary>
        /// Ends the session: the workspace is offered for saving and closed, the session services
        /// end and the connection is logged out. Returns false when the user cancelled, which only
        /// AllowCancel permits.
        /// </summary>
        internal bool Logout(WorkspaceCloseOption options = WorkspaceCloseOption.None)
        {
            CheckThread();
            bool allowCancel = (options & WorkspaceCloseOption.AllowCancel) != 0;
            WorkSpace ws = CurrentWorkspace;
            if (ws != null)
            {
                if (allowCancel && !ws.CanClose())
                {
                    return false;
                }

                DialogResult result = PromptAndSaveWorkspaceBeforeClose(ws, options);
                if (allowCancel && (result == DialogResult.Cancel || result == DialogResult.Abort))
                {
                    return false;
                }
            }

            CloseCurrentWorkspace(false);
            CloseTradeConfirmationForm();
            CloseNotificationMessageForm();
            DisposeLoginForm();

            _connectionManager.AutomaticReconnect = false;
            if (_serverConnection.IsLoggedIn)
            {
                _serverConnection.LogOut();
            }

            // The session services end with the session; the connection offers its services
            // again for the next one.
            TerminateServices(false);
            _serverConnection.RegisterServices(_services);
            if (_instrumentHandler != null)
            {
                _instrumentHandler.Dispose();
                _instrumentHandler = null;
            }
            _clientInformation = null;
            _disclaimerSystem = null;
            _preTradeDisclaimerRules = null;
            _clientTradePreferences = null;
            _languageCodes = null;
            _webModulesToLaunchFirst.Clear();

            SaveSettingsOnLogout();
            _state.Reset();

            RefreshMenu();
            UpdateStatusBar(false);
            SetStatusText("");
            UpdateUIState();
            SetTitle("");
            Notify(this, new NotifyEventArgs(ClientStationEvent.LoginHasChanged, null));
            return true;
        }

        /// <summary>
        /// Ends the single sign-on session of a login made with a token from the login dialog.
        /// </summary>
        private void RequestSsoLogout()
        {
            if (_state.AuthenticationTokenReceived)
            {
                _state.AuthenticationTokenReceived = false;
                _connectionManager.Sso.RequestLogout();
            }
        }

        private void ConnectionManager_StateChanged(object sender, ConnectionManagerStateChangedEventArgs e)
        {
            LogConnectionEvent("ConnectionManager state: " + e.State);
            switch (e.State)
            {
                case ConnectionManagerState.WatingToReconnect:
                    // The login sequence runs again for the reconnect, keeping the workspace.
                    _state.LastLoginWasAReconnect = true;
                    _state.ResetForReconnect();
                    SetStatusText(Strings.StatusReconnecting);
                    break;
                case ConnectionManagerState.ReconnectingToSso:
                case ConnectionManagerState.ReconnectingToFeds:
                    SetStatusText(Strings.StatusReconnecting);
                    break;
            }
            UpdateStatusBar();
        }

        /// <summary>
        /// A failed attempt the manager retries only shows; giving up ends the session.
        /// </summary>
        private void ConnectionManager_AutomaticReconnectFailed(object sender, ConnectionManagerErrorEventArgs e)
        {
            LogConnectionEvent("AutomaticReconnectFailed (" + e.Error + "): " + e.ErrorText);
            switch (e.Error)
            {
                case ConnectionManagerErrors.ReconnectFailed:
                case ConnectionManagerErrors.AuthenticatinoTokenFailedToReceive:
                    SetStatusText(Strings.StatusReconnecting);
                    break;
                default:
                    SetStatusText("");
                    Logout(WorkspaceCloseOption.None);
                    UserMessage.Error(Strings.ErrorNoMoreReconnect);
                    break;
            }
            UpdateStatusBar();
        }

        #endregion

        #region Close and exit

        /// <summary>
        /// Closes the main window once the current event is done; closing logs out first.
        /// </summary>
        private void CloseApplication()
        {
            ClientStation.Log.Info("Shell.CloseApplication()");
            CloseLoginFailedForm();
            DisposeLoginForm();
            BeginInvoke(new MethodInvoker(Close));
        }

        /// <summary>
        /// Closes the main window without logging out or saving the workspace.
        /// </summary>
        private void ExitApplication()
        {
            _state.ForceQuit = true;
            CloseApplication();
        }

        #endregion

        #region Menu

        /// <summary>
        /// Builds the menu of the login (system entries and the server's menu structure) and marks
        /// it initialized for the login sequence.
        /// </summary>
        private void InitMenu()
        {
            RefreshMenu();
            _state.MenuInitialized = true;
        }

        /// <summary>
        /// Rebuilds the menu model and its presentation: the ribbon where it loads, else the
        /// WinForms menu bar. Before login only the system entries are shown.
        /// </summary>
        private void RefreshMenu()
        {
            DisposeCurrentMenu();

            var menuFactory = new MenuFactory();
            bool loadDynamic = _serverConnection.IsLoggedInStandard && _state.ModuleListCreated;
            _menuModel = menuFactory.CreateMenu(ShellSettings, loadDynamic, _moduleHandler, loadDynamic ? _serverConnection.MenuItemList : null);
            _menuModel.BeforeMenuItemExecute += MenuModelWindowBeforeExecute;
            _menuModel.MenuItemExecute += MenuModelExecute;
            _menuModel.BrandingExecute += BrandingExecute;

            try
            {
                _menuAdapter = menuFactory.CreateMenuAdapter(_menuModel, ShellSettings);
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }
                ClientStation.Log.Warn("Shell.RefreshMenu() - the ribbon menu could not be loaded, the menu bar is used.", ex);
            }
            if (_menuAdapter == null)
            {
                _menuAdapter = new MenuStripAdapter();
                _menuAdapter.Init(_menuModel, null, ShellSettings);
            }

            _menuUI = _menuAdapter.MenuUI;
            _menuUI.Dock = DockStyle.Top;
            Controls.Add(_menuUI);

            if (_menuAdapter.MruMenuAdapter != null)
            {
                _menuAdapter.MruMenuAdapter.MruModelItemExecute += MenuModelExecute;
                _mruManager = new MruMenuManager(ShellSettings, _menuAdapter.MruMenuAdapter);
            }

            _contextViewMenuModel = ContextMenuFactory.CreateContextMenu(_menuModel, ShellSettings);
            _contextViewMenuAdapter = ContextMenuFactory.CreateContextMenuAdapter(_contextViewMenuModel);
            if (_contextViewMenuAdapter.MenuUI.Items.Count > 0)
            {
                tabViews.ContextMenuStrip = _contextViewMenuAdapter.MenuUI;
            }

            SetAcceleratorKeys();
            RefreshWindowsList();
            UpdateUIState();
        }

        private void DisposeCurrentMenu()
        {
            if (_mruManager != null)
            {
                _mruManager.Dispose();
                _mruManager = null;
            }

            if (_menuUI != null)
            {
                Controls.Remove(_menuUI);
                _menuUI = null;
            }

            if (_menuAdapter != null)
            {
                if (_menuAdapter.MruMenuAdapter != null)
                {
                    _menuAdapter.MruMenuAdapter.MruModelItemExecute -= MenuModelExecute;
                }
                _menuAdapter.Dispose();
                _menuAdapter = null;
            }

            if (_contextViewMenuAdapter != null)
            {
                tabViews.ContextMenuStrip = null;
                _contextViewMenuAdapter.Dispose();
                _contextViewMenuAdapter = null;
            }
            _contextViewMenuModel = null;

            if (_menuModel != null)
            {
                _menuModel.BeforeMenuItemExecute -= MenuModelWindowBeforeExecute;
                _menuModel.MenuItemExecute -= MenuModelExecute;
                _menuModel.BrandingExecute -= BrandingExecute;
                _menuModel.Clear();
                _menuModel = null;
            }
        }

        /// <summary>
        /// Shows the key bound to each system action as the shortcut of its menu entry.
        /// </summary>
        private void SetAcceleratorKeys()
        {
            if (_menuModel == null)
            {
                return;
            }

            foreach (IMenuItemModel menuItem in _menuModel.MenuItemList)
            {
                menuItem.Shortcut = Keys.None;
            }

            foreach (var binding in _keyHandler.Actions)
            {
                var action = binding.Value as SystemKeyAction;
                Keys keys = KeyHandler.MapToKeys(binding.Key);
                if (action != null && ToolStripManager.IsValidShortcut(keys))
                {
                    IMenuItemModel menuItem = _menuModel.Search(action.MenuItem);
                    if (menuItem != null)
                    {
                        menuItem.Shortcut = keys;
                    }
                }
            }
        }

        /// <summary>
        /// The text of the system menu entry without its accelerator marks; empty when the menu
        /// has no such entry.
        /// </summary>
        public string GetMenuString(SystemMenuItem itemId)
        {
            IMenuItemModel menuItem = _menuModel != null ? _menuModel.Search(itemId) : null;
            return menuItem != null ? UIHelper.StripAcceleratorKeys(menuItem.Text) : string.Empty;
        }

        /// <summary>
        /// Runs the key binding of the keys against the active module; true when a binding handled
        /// them.
        /// </summary>
        public bool PerformKeyAction(Keys keys)
        {
            CheckThread();
            IModule module = GetActiveModule();
            ModuleParameters parameter = module != null ? module.ModuleGetActionContext() : null;
            return _keyHandler.HandleKey(KeyHandler.MapKeys(keys), parameter);
        }

        private void RefreshWindowsList()
        {
            if (_menuAdapter == null || _menuAdapter.WindowListAdapter == null)
            {
                return;
            }

            View view = GetSelectedView();
            _menuAdapter.WindowListAdapter.RefreshList(view != null ? view.GetWindowsMenu() : null);
        }

        /// <summary>
        /// Enables the menu entries for what the current state allows and names the login and
        /// trading entries after what they will do.
        /// </summary>
        private void UpdateUIState()
        {
            labelWait.Visible = CurrentWorkspace == null;
            if (_menuModel == null)
            {
                return;
            }

            bool loggedIn = _serverConnection != null && _serverConnection.IsLoggedIn;
            bool ready = _state.LoginCompleted && _state.ShellReady && CurrentWorkspace != null;

            SetMenuItemText((int)SystemMenuItem.FileLogin, _state.LoginCompleted ? Strings.SystemMenuFileLogout : Strings.SystemMenuFileLogin);
            SetMenuItemText((int)SystemMenuItem.TradingLogin, _state.LoginCompleted ? Strings.SystemMenuFileLogout : Strings.SystemMenuFileLogin);
            SetMenuItemText((int)SystemMenuItem.FileEnableTrading, IsTradingEnabled ? Strings.SystemMenuToolsDisableTrading : Strings.SystemMenuToolsEnableTrading);
            SetMenuItemText((int)SystemMenuItem.ToolsEnableTrading, IsTradingEnabled ? Strings.SystemMenuToolsDisableTrading : Strings.SystemMenuToolsEnableTrading);

            // Menu entries are made disabled; all are usable but those below.
            foreach (IMenuItemModel menuItem in _menuModel.MenuItemList)
            {
                menuItem.Enabled = true;
            }

            foreach (SystemMenuItem itemId in s_menuItemsNeedingWorkspace)
            {
                IMenuItemModel menuItem = _menuModel.Search(itemId);
                if (menuItem != null)
                {
                    menuItem.Enabled = ready;
                }
            }

            IMenuItemModel changePassword = _menuModel.Search(SystemMenuItem.ToolsChangePassword);
            if (changePassword != null)
            {
                changePassword.Enabled = loggedIn;
            }
        }

        private static readonly SystemMenuItem[] s_menuItemsNeedingWorkspace =
        {
            SystemMenuItem.FileEnableTrading, SystemMenuItem.ToolsEnableTrading, SystemMenuItem.ToolsEnableNonTradableInstruments,
            SystemMenuItem.FileTradeConfirmations, SystemMenuItem.ViewTradeConfirmations, SystemMenuItem.FileNew, SystemMenuItem.FileNewEmpty,
            SystemMenuItem.FileOpen, SystemMenuItem.FileSave, SystemMenuItem.FileSaveAs, SystemMenuItem.FileProperties, SystemMenuItem.FilePrint,
            SystemMenuItem.FilePrintPreview, SystemMenuItem.ViewAdd, SystemMenuItem.ViewClone, SystemMenuItem.ViewProperties, SystemMenuItem.ViewDelete
        };

        private void SetMenuItemText(int menuItemId, string text)
        {
            IMenuItemModel menuItem = _menuModel.Search(menuItemId);
            if (menuItem != null && menuItem.Text != text)
            {
                menuItem.Text = text;
            }
        }

        #endregion

        #region Status bar

        public void SetStatusText(string text)
        {
            statusPanelText.Text = text;
        }

        /// <summary>
        /// Shows the connection, encryption, server, language and activity state; with
        /// updateImages the partner logo is taken again as well.
        /// </summary>
        private void UpdateStatusBar(bool updateImages = false)
        {
            bool connected = _serverConnection != null && _serverConnection.IsLoggedIn;

            if (updateImages)
            {
                Image logo = ClientStation.Resources.GetImage(ImageType.LeftStatusbarLogo);
                statusPanelPowerLogo.Image = logo;
                statusPanelPowerLogo.Width = logo != null ? logo.Width : 0;
            }

            statusPanelConnection.Image = GetStatusImage(connected ? StatusIcon.Connected : StatusIcon.Disconnected);
            statusPanelConnection.ToolTipText = connected ? Strings.StatusConnectedTip : Strings.StatusDisconnectedTip;

            bool encrypted = connected && _serverConnection.Encryption != EncryptionMode.None;
            statusPanelEncryption.Image = GetStatusImage(encrypted ? StatusIcon.Encryption : StatusIcon.NoEncryption);
            statusPanelEncryption.ToolTipText = encrypted ? Strings.StatusEncryptedTip : Strings.StatusNotEncryptedTip;

            if (!connected)
            {
                statusPanelServer.Text = Strings.StatusNoServer;
                statusPanelServer.ToolTipText = Strings.StatusNoServerTip;
            }
            else if (_serverConnection.KeyManagementOnly)
            {
                statusPanelServer.Text = Strings.StatusKeyManagement;
                statusPanelServer.ToolTipText = Strings.StatusKeyManagementTip;
            }
            else
            {
                statusPanelServer.Text = Strings.StatusConnectedToServer;
                statusPanelServer.ToolTipText = Strings.StatusConnectedToServerTip;
            }

            statusPanelLanguage.Text = _settings.LanguageDescription;
            statusPanelDataDisclaimer.Text = ClientStation.Strings.DataDisclaimerLabel;

            statusPanelLoginProgress.Image = _state.LoginInProgress || _state.LoginBeingProcessed ? ClientStation.Resources.GetNotificationAnimation(NotificationAnimation.Login) : null;
            statusPanelLoginProgress.ToolTipText = Strings.StatusLoginProgressTip;
            statusPanelTradeConfirmation.Image = _tradeConfirmations.Count > 0 ? ClientStation.Resources.GetNotificationAnimation(NotificationAnimation.TradeConfirmations) : null;
            statusPanelTradeConfirmation.ToolTipText = Strings.StatusTradeConfirmationTip;
            statusPanelChat.Image = _state.StatusChatNotify ? ClientStation.Resources.GetNotificationAnimation(NotificationAnimation.Chat) : null;
            statusPanelBrowserWorking.Image = _state.BrowsersWorking.Count > 0 ? ClientStation.Resources.GetNotificationAnimation(NotificationAnimation.BrowserWorking) : null;
        }

        private static Image GetStatusImage(StatusIcon icon)
        {
            return ClientStation.Resources.GetIconAtIndex(ClientStation.Resources.GetIconIndex(icon)).ToBitmap();
        }

        /// <summary>
        /// Logs the number of window manager objects the process holds when it reaches a new high,
        /// or always when forced.
        /// </summary>
        private void CheckGuiResources(bool forceLogging)
        {
            int userObjects;
            try
            {
                userObjects = NativeMethods.GetGuiResources(Process.GetCurrentProcess().Handle, NativeMethods.GR_USEROBJECTS);
            }
            catch (TypeLoadException)
            {
                // No window manager object count on this platform (no library or no such entry).
                return;
            }

            _maxUserObjectsPeak = Math.Max(_maxUserObjectsPeak, userObjects);
            if (userObjects > _maxUserObjects)
            {
                _maxUserObjects = userObjects;
                ClientStation.Log.Warn("User objects: " + userObjects);
            }
            else if (forceLogging)
            {
                ClientStation.Log.Info("User objects: " + userObjects + ", peak: " + _maxUserObjectsPeak);
            }
        }

        #endregion

        #region Dialogs

        public DialogResult ShowSettingsDialog()
        {
            return ShowSettingsDialog(OptionsForm.OptionTab.Preferences, null, Point.Empty, "");
        }

        /// <summary>
        /// Shows the options with the given page of module default settings.
        /// </summary>
        public DialogResult ShowSettingsDialog(string moduleDefaultSettingPageId)
        {
            return ShowSettingsDialog(OptionsForm.OptionTab.Module, null, Point.Empty, moduleDefaultSettingPageId);
        }

        public DialogResult ShowSettingsDialog(OptionsForm.OptionTab tab, OptionsForm.OptionTab[] disabledTabs)
        {
            return ShowSettingsDialog(tab, disabledTabs, Point.Empty, "");
        }

        /// <summary>
        /// Shows the options on the given page with some pages disabled. Retry asks for a new login:
        /// the keys changed, or the connection settings changed and the user wants to log in
        /// again.
        /// </summary>
        public DialogResult ShowSettingsDialog(OptionsForm.OptionTab tab, OptionsForm.OptionTab[] disabledTabs, Point location, string moduleDefaultSettingPageId)
        {
            CheckThread();
            DialogResult result;
            using (var options = new OptionsForm(this, _settings, _serverConnection))
            {
                options.ModuleDefaultSettingPageId = moduleDefaultSettingPageId;
                options.SetDialogLocation(location);
                options.SetTabFocus(tab);
                if (disabledTabs != null)
                {
                    foreach (OptionsForm.OptionTab disabledTab in disabledTabs)
                    {
                        options.SetTabEnable(disabledTab, false);
                    }
                }

                result = options.ShowDialog(this);
                if (result == DialogResult.OK && options.ShowReloginDialog &&
                    UserMessage.AskQuestion(Strings.OptionsSavingCommunicationSettings, true) == DialogResult.Yes)
                {
                    result = DialogResult.Retry;
                }
            }

            UpdateStatusBar();
            return result;
        }

        private void ShowAboutBox()
        {
            using (var aboutBox = new Partner.AboutBox { Modules = _moduleHandler.Modules })
            {
                aboutBox.ShowDialog(this);
            }
        }

        private void ShowDataDisclaimerBox()
        {
            using (var dataDisclaimer = new Partner.DataDisclaimer())
            {
                dataDisclaimer.ShowDialog(this);
            }
        }

        /// <summary>
        /// Edits the title, description, icon and visibility of the selected view.
        /// </summary>
        private void ShowViewPropertiesDialog()
        {
            View view = GetSelectedView();
            if (view == null)
            {
                return;
            }

            using (var form = new ViewPropertiesForm(_serverConnection.PartnerInfo.PartnerLegalInstruments, _serverConnection.ClientVisibleInstruments,
                                                     LanguageCodes ?? (IEnumerable<string>)new[] { _settings.LanguageCode }, Instruments.TradeRegions, this))
            {
                form.Title = view.Title;
                form.Description = view.Description;
                form.ImageIndex = view.ImageIndex;
                form.Version = view.Version;
                form.ViewId = view.ViewID;
                form.VisibleForInstrumentTypes = view.VisibleForInstrumentTypes;
                form.SelectedTradeRegionId = view.VisibleForTradeRegionId;
                form.BasedOnWorkspaceTemplate = CurrentWorkspace.WorkspaceTemplate;
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                view.Title = form.Title;
                view.Description = form.Description;
                view.ImageIndex = form.ImageIndex;
                view.Version = form.Version;
                view.ViewID = form.ViewId;
                view.VisibleForInstrumentTypes = form.VisibleForInstrumentTypes;
                view.VisibleForTradeRegionId = form.SelectedTradeRegionId;
            }

            SetViewTitles();
            var tabPage = view.Parent as Syncfusion.Windows.Forms.Tools.TabPageAdv;
            if (tabPage != null)
            {
                tabPage.ImageIndex = view.ImageIndex;
            }
            CurrentWorkspace.Touched = true;
        }

        #endregion

        #region Workspace

        /// <summary>
        /// Loads a workspace file, which then counts as recently used; failures throw.
        /// </summary>
        private WorkSpace LoadWorkspace(string filename, ClientTradePreferences preferences)
        {
            Cursor = Cursors.WaitCursor;
            SetStatusText(Strings.StatusLoadingWorkspace);
            try
            {
                string errorMessage;
                WorkSpace ws = WorkSpace.Load(filename, preferences, true, out errorMessage);
                if (ws != null && !WorkSpace.IsWorkspaceTemplateFile(filename) && _mruManager != null)
                {
                    _mruManager.AddMruItem(filename);
                }
                return ws;
            }
            finally
            {
                SetStatusText("");
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Builds the views of a workspace that just became current (a new one gets one view),
        /// loads their modules and starts the modules every workspace must have.
        /// </summary>
        private void PostProcessLoadedWorkspace(WorkSpace ws)
        {
            bool touched = ws.Touched;
            ws.DeSerializeWorkspace(ws.Filename);
            if (ws.ViewList.Count == 0)
            {
                ws.AddView();
            }
            ws.Touched = touched;

            ws.ResumeCurrentView();
            ws.InitializeModules();
            LaunchMustExistModulesInWorkspace(ws);
            LaunchAutoStartModulesInWorkspace(ws);

            if (_setWorkspaceTouched)
            {
                _setWorkspaceTouched = false;
                ws.Touched = true;
            }

            SetTitleUsingWorkspaceName(ws);
            UpdateUIState();
        }

        /// <summary>
        /// Closes the views and modules of the current workspace. Modules that must exist in every
        /// workspace can stay in the shell for the next workspace.
        /// </summary>
        private void CloseCurrentWorkspace(bool leaveMustExistModules)
        {
            _state.WorkspaceClosing = true;
            try
            {
                SetStatusText(Strings.StatusClosingWorkspace);
                RemoveAllModulesFromShellList(leaveMustExistModules);
                if (CurrentWorkspace != null)
                {
                    CurrentWorkspace.Clear();
                }
                CurrentWorkspace = null;
            }
            finally
            {
                _state.WorkspaceClosing = false;
                SetStatusText("");
            }
            SetTitle("");
            UpdateUIState();
        }

        /// <summary>
        /// Asks whether and where to save the workspace before it closes. OK means save to the file
        /// returned, No means close without saving; Cancel and Abort stop the close when the
        /// options allow cancelling. ForceSave saves an changed workspace without asking.
        /// </summary>
        private DialogResult ShowWorkspaceCloseDialogs(WorkSpace ws, WorkspaceCloseOption options, out string filename)
        {
            filename = ws.WorkspaceSaveFilename;
            if (!ws.Touched)
            {
                return DialogResult.No;
            }

            if ((options & WorkspaceCloseOption.ForceSave) != 0)
            {
                return DialogResult.OK;
            }

            bool save = _settings.WorkspaceSaveOnExit;
            if (_settings.WorkspacePromptUser)
            {
                using (var form = new SaveWorkspaceForm(this) { CanCancel = (options & WorkspaceCloseOption.AllowCancel) != 0 })
                {
                    DialogResult answer = form.ShowDialog(this);
                    if (answer == DialogResult.Cancel || answer == DialogResult.Abort)
                    {
                        return answer;
                    }
                    save = answer == DialogResult.Yes;
                }
            }

            if (!save)
            {
                return DialogResult.No;
            }

            if (ws.ShouldSaveAs)
            {
                DialogResult answer = WorkSpace.ShowSaveAsDialog(EditMode, ws.WorkspaceSaveFilename, ws.WorkspaceSaveFilename, out filename);
                if (answer != DialogResult.OK)
                {
                    return (options & WorkspaceCloseOption.AllowCancel) != 0 ? answer : DialogResult.No;
                }
                _settings.UserSaveFolder = FileHelper.GetDirectoryName(filename);
            }

            return DialogResult.OK;
        }

        /// <summary>
        /// Offers the workspace templates; a dynamic template then asks for the instruments and
        /// trade region to build it for. An empty filename means a blank workspace.
        /// </summary>
        private DialogResult ShowWorkspaceTemplateSelectionDialogs(out string filename, out ClientTradePreferences clientTradePreferences)
        {
            clientTradePreferences = null;
            DialogResult result = AutoTemplateForm.ShowTemplateDialog(this, CurrentWorkspace != null, null, out filename);
            if (result == DialogResult.OK && WorkSpace.IsDynamicWorkspaceTemplateFile(filename) && !EditMode)
            {
                result = ShowWorkspaceConfigurationDialog(out clientTradePreferences);
            }
            return result;
        }

        /// <summary>
        /// Asks for the instrument types and trade region a workspace is made for.
        /// </summary>
        private DialogResult ShowWorkspaceConfigurationDialog(out ClientTradePreferences clientTradePreferences)
        {
            clientTradePreferences = null;
            using (var form = new WorkspaceConfigurationForm
                   {
                       AllowedInstrumentTypes = _serverConnection.ClientVisibleInstruments,
                       AllowedTradeRegions = Instruments.TradeRegions
                   })
            {
                DialogResult result = form.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    clientTradePreferences = new ClientTradePreferences(form.SeletedTradeRegion, form.SelectedInstrumentTypes);
                }
                return result;
            }
        }

        /// <summary>
        /// Sets the instrument types and trade region the current workspace is made for.
        /// </summary>
        private void ShowWorkspacePropertiesDialog()
        {
            WorkSpace ws = CurrentWorkspace;
            ClientTradePreferences clientTradePreferences;
            if (ws != null && ShowWorkspaceConfigurationDialog(out clientTradePreferences) == DialogResult.OK)
            {
                ws.PreferredInstrumentTypes = clientTradePreferences.InstrumentsOfInterest;
                ws.PreferredTradeRegionId = clientTradePreferences.TradeRegion.Id;
                ws.Touched = true;
                _clientTradePreferences = clientTradePreferences;
            }
        }

        private void WorkSpace_Changed(object sender, EventArgs e)
        {
            UpdateUIState();
        }

        private void WorkSpace_SelectedModuleChanged(object sender, EventArgs e)
        {
            RefreshWindowsList();
        }

        #endregion

        #region Module launching

        /// <summary>
        /// Launches the module of the given name. Failures are shown to the user and give null,
        /// unless throwOnError passes them on.
        /// </summary>
        internal IModule LaunchModule(string moduleName, ModuleParameters moduleParameters = null, bool throwOnError = false, LaunchState launchState = LaunchState.Default,
                                      ControlLocation callerLocation = null, IStatisticsContext parentContext = null)
        {
            CheckThread();
            ModuleItem moduleItem = _moduleHandler.GetModuleItem(moduleName, true, null, true);
            return LaunchModule(moduleItem, moduleParameters, throwOnError, launchState, null, callerLocation, parentContext);
        }

        /// <summary>
        /// Launches a module: dialog modules in their own window, shell modules in the shell list
        /// and all others in the selected view, where an existing instance may be reused or moved.
        /// A clone takes the state of the source module. Failures are shown to the user and give
        /// null, unless throwOnError passes them on.
        /// </summary>
        internal IModule LaunchModule(ModuleItem moduleItem, ModuleParameters moduleParameters, bool throwOnError, LaunchState launchState,
                                      IModule sourceModule = null, ControlLocation callerLocation = null, IStatisticsContext statistics = null)
        {
            CheckThread();
            if (moduleItem == null)
            {
                return null;
            }

            (statistics ?? Statistics).Track(moduleItem.ModuleName);
            try
            {
                if (moduleItem.ModuleTypeId == ClientModuleType.Dialog)
                {
                    return LaunchDialogModule(moduleItem, moduleParameters, launchState, callerLocation, statistics);
                }

                if (moduleItem.LaunchAsShellModule())
                {
                    return CreateShellModule(moduleItem, moduleParameters);
                }

                View view = GetSelectedView();
                if (view == null)
                {
                    ClientStation.Log.Warn("Shell.LaunchModule() - no view to launch '" + moduleItem.ModuleName + "' in.");
                    return null;
                }

                bool hidden;
                string caption;
                ModuleSocket socket;
                switch (view.CanModuleLaunchHere(moduleItem, view, out hidden, launchState == LaunchState.ReuseExisting))
                {
                    case View.ModuleShould.BeLaunchedInShell:
                        return CreateShellModule(moduleItem, moduleParameters);

                    case View.ModuleShould.NotBeLaunched:
                        socket = view.SearchModuleSocket(moduleItem);
                        if (socket == null || socket.PlugIn == null)
                        {
                            return null;
                        }
                        if (moduleParameters != null)
                        {
                            socket.PlugIn.ModuleInitializeForReuse(moduleParameters, moduleItem);
                        }
                        view.SetSelectedModule(socket);
                        return socket.PlugIn;

                    case View.ModuleShould.BeLaunchedExternally:
                        Process.Start(new ProcessStartInfo(moduleItem.Url) { UseShellExecute = true });
                        return null;

                    case View.ModuleShould.BeTransferred:
                        socket = view.TransferSocket(moduleItem, out caption);
                        view.AddNewModule(socket, hidden, caption, false, callerLocation);
                        return socket != null ? socket.PlugIn : null;
                }

                socket = new ModuleSocket(moduleItem, _shellListHostHelper, this);
                IModule module = socket.PlugIn;
                if (module != null)
                {
                    module.Parameters = moduleParameters;
                    if (sourceModule != null)
                    {
                        module.SetModuleState(sourceModule.GetModuleState());
                    }
                }
                view.AddNewModule(socket, hidden || launchState == LaunchState.Hidden, "", true, callerLocation);
                return module;
            }
            catch (Exception ex)
            {
                // A module file that cannot be loaded fails the launch like any other error.
                if (throwOnError || Util.IsCriticalException(ex))
                {
                    throw;
                }
                ClientStation.Log.Error("Shell.LaunchModule() - failed to launch '" + moduleItem.ModuleName + "'.", ex);
                var clientStationException = ex as ClientStationException;
                if (clientStationException != null)
                {
                    UserMessage.Error(clientStationException);
                }
                else
                {
                    UserMessage.Error(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorLoadingModule1, moduleItem.DisplayName), ex);
                }
                return null;
            }
        }

        #endregion
    }
}
