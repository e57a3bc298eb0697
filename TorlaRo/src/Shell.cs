/*
 * Shell is the client station's main window form. Its constructor records itself as the single
 * shell instance, builds the module handlers, hooks static workspace events and key-handler
 * events, and reads settings only when they are given. Statistics go to a placeholder context
 * until a statistics service exists, and that placeholder's data is then merged into the service's
 * context. Trade preferences and pre-trade disclaimer rules are built lazily on first read and
 * then cached. Trading keyboard input may arrive on another thread and is moved to the UI thread.
 * From there it is typed as keystrokes, passed to an intercept delegate, or routed through the key
 * handler, and keybinding changes flow back to accelerators, the settings store and the modules.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Xml;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Enums;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Keybindings;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.ClientStation.Menus.MruMenus;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.ShellExtensions;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.FrontEnd.Utils;
using log4net;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
namespace Dalneza.FrontEnd.ClientStation
{
    internal partial class Shell : Form, IShellMethods, IShell
    {
        #region Private constants

        /// <summary> Max pending trade confirmations on client </summary>
        private const int MaxPendingTradeConfirmations = 25;
        /// <summary> Max delay of a trade confirmation </summary>
        private const int MaxTradeConfirmationDelay = 3600;  // Seconds
        /// <summary>Time to suspend trade confirmation notification form after flood</summary>
        private const int SuspendTradeConfirmationsTimeOut = 15 * 1000;
        /// <summary> Time between displaying notification messages</summary>
        private const int TimeBetweenTradeConfirmations = 1 * 1000;
        /// <summary> Time after a trade confirmation is touched, until it is allowed for a notification</summary>
        private const int MaxTimeSinceTradeConfirmationUpdate = 5 * 1000;
        /// <summary> Number of consecutive trade confirmation notifications after which notification is suspended</summary>
        private const int TradeConfirmationFloodLimit = 5;
        /// <summary> Time to wait for a web login to complete</summary>
        private const int WebLoginTimeOut = 30 * 1000;
        /// <summary> Max number of times to flash the shell taskbar button when a dialog is displayed</summary>
        private const int MaxFlashOccurenceCount = 10;
        #endregion

        #region Private members

        private bool _isRunByStf;
        private LoginFailedForm _loginFailedForm;
        private readonly Settings _settings;
        private ILoginForm _loginForm;
        private bool _windowsForcedMinimized;
        /// <summary>
        /// Holds shell-wide flags read here, such as LanguageDispatchPending, LoginCompleted and
        /// DisclaimersReceived.
        /// </summary>
        private readonly ShellState _state = new ShellState();
        private readonly ModuleHandler _moduleHandler;
        private readonly ModuleLinkingHandler _moduleLinkingHandler;
        private IModule _activeDialogPlugin;
        private BaseMenuUI _menuUI;
        private IMenuModel _menuModel;
        private MruMenuManager _mruManager;
        private IMenuAdapter _menuAdapter;
        private IMenuModel _contextViewMenuModel;
        private IContextMenuAdapter _contextViewMenuAdapter;
        /// <summary>
        /// Both user-object trackers below start at this threshold of 7500 rather than at zero.
        /// </summary>
        private const int UserObjectsLoggingThreshold = 7500;
        private int _maxUserObjects = UserObjectsLoggingThreshold;
        private int _maxUserObjectsPeak = UserObjectsLoggingThreshold;
        private string _workspaceArgument = "";
        private readonly KeyHandler _keyHandler;
        private ITradingKeyboardHandler _tradingKeyboardHandler;
        /// <summary>
        /// When set, trading keys that are not digits, decimal or enter go to
        /// _interceptTradingKeysDelegate instead of the key handler; if that delegate is null, such
        /// keys are dropped.
        /// </summary>
        private bool _interceptTradingKeys;
        private Action<TradingKey> _interceptTradingKeysDelegate;
        /// <summary>
        /// Invoked after a keyboard disconnect has been handled, but only once login has completed.
        /// </summary>
        private MethodInvoker _tradingKeyboardDisconnectedDelegate;
        /// <summary>
        /// While true, UpdateSettingsStoreWithKeybindings returns without writing to the keybinding
        /// settings provider.
        /// </summary>
        private bool _updatingKeybindings;
        private DateTime _lastTradeConfirmationReceivedTime = DateTime.MinValue;
        private int _tradeConfirmationFloodCount;

        private TradeConfirmationForm _tradeConfirmationForm;

        private readonly NotificationMessageList _notificationMessages = new NotificationMessageList();

        private NotificationMessageForm _notificationMessageForm;
        private bool _saveWindowPos;
        private ConnectionManager _connectionManager;
        private IConnectionControl _serverConnection;
        private InstrumentHandler _instrumentHandler;
        private IInstrumentCache _instrumentCache;
        private IClientInformation _clientInformation;
        private IAlgorithmicOrderStrategiesCache _algorithmicOrderStrategiesCache;
        private static SplashScreen s_splashScreen;
        private static Shell s_instance;
        private WorkSpace _currentWorkspace;
        private bool _handlingLoginFailed;
        private DisconnectReason _serverDisconnectReason;
        private string _serverDisconnectReasonText;
        private bool _noUpgrade;
        private ClientTradePreferences _clientTradePreferences;
        private int _suspendTradeConfirmationTickCount;
        private int _webLoginTickCount;
        private static ILog s_infoLog;
        private ILog _commLog;
        private readonly ClientStationServices _services;
        private ReadOnlyCollection<string> _languageCodes;
        private readonly ShellPluginHostHelper _shellListHostHelper;
        private readonly DialogPluginHostHelper _dialogPlugInHostHelper;
        private readonly Queue<NotificationMessage> _clientResponseMessages = new Queue<NotificationMessage>();
        private bool _autoLogoutDisabledOnServer;
        private List<ModuleSocket> _moduleSocketShellList = new List<ModuleSocket>();
        private bool _setWorkspaceTouched;
        private ActivityMonitor _activityMonitor;
        private int _lastLoginTickCount;
        private const int LastLoginShowTimeMSecs = 4000;
        private List<WebModuleItem> _webModulesToLaunchFirst = new List<WebModuleItem>();
        /// <summary>
        /// Starts at the construction-time tick count, so a shell that has had no input counts its
        /// idle time from creation.
        /// </summary>
        private uint _lastRegisteredUserActivity = TimerHelper.TickCount;
        /// <summary>
        /// Default of 60000 ms, that is one minute.
        /// </summary>
        private int _autoLogoutTimeMSecs = 60000;
        private bool _notificationArrivedWhileMinimized;
        private DateTime _nextDateRollover;
        private ModuleItem _modalModuleItem;
        private Tuple<string, int> _modalModuleWebError;
        private IDisclaimerSystem _disclaimerSystem;
        private const uint DISCLAIMERS_TIMEOUT = 10000u;
        private uint _disclaimersRequested = TimerHelper.TickCount;
        private IStatisticsContext _statistics;
        /// <summary>
        /// Placeholder context returned by Statistics until a statistics service is registered; it
        /// is set to null once its data has been merged.
        /// </summary>
        private IStatisticsContext _dummyContext;
        private ICollection<PreTradeDisclaimerRule> _preTradeDisclaimerRules;

        private ClientStationEvent _blockedEventType;
        private int _deciSec;

        #endregion

        #region Designer fields

        private System.ComponentModel.IContainer components;
        private Panel pnlBackground;
        private ToolTip toolTip;
        private System.Windows.Forms.Timer timer;
        private TabControlAdv tabViews;
        private ClientStationStatusStrip statusStrip;
        private ClientStationToolStripStatusLabel statusPanelText;
        private ClientStationToolStripStatusLabel statusPanelChat;
        private ClientStationToolStripStatusLabel statusPanelTradeConfirmation;
        private ClientStationToolStripStatusLabel statusPanelLoginProgress;
        private ClientStationToolStripStatusLabel statusPanelBrowserWorking;
        private ClientStationToolStripStatusLabel statusPanelConnection;
        private ClientStationToolStripStatusLabel statusPanelEncryption;
        private ClientStationToolStripStatusLabel statusPanelServer;
        private ClientStationToolStripStatusLabel statusPanelLanguage;
        private ClientStationToolStripStatusLabel statusPanelPowerLogo;
        private ClientStationToolStripStatusLabel statusPanelSeparator2;
        private ToolStripStatusLabel statusPanelSeparator1;
        private Label labelWait;
        private ContextMenuStrip contextViewMenuStrip;
        private ClientStationToolStripStatusLabel statusPanelDataDisclaimer;
        private System.Windows.Forms.Timer timerShellTick;

        #endregion

        /// <summary>
        /// Returns the cached context while it is still active. Otherwise it asks the services for
        /// IStatisticsService. With no service it hands out one placeholder context, created once,
        /// so calls before workspace load still record data. When a service appears, its context
        /// takes over and absorbs the placeholder's data.
        /// </summary>
        public IStatisticsContext Statistics
        {
            get
            {
                if ((_statistics != null) && _statistics.Active)
                    return _statistics;

                // None found or it is not active any more, so check if a service has been registered
                if ((_statistics == null) || !_statistics.Active)
                {
                    // An inactive context is dropped here, so a disposed statistics service's
                    // context is not handed out again.
                    _statistics = null;
                    var service = _services.GetService<IStatisticsService>();
                    if (service == null)
                    {
                        // Service not yet registered or already disposed, so return a dummy
                        if (_dummyContext == null)
                            _dummyContext = new StatisticsContext("PreWorkspaceLoadContext", null);
                        return _dummyContext;
                    }

                    // OK, I got hold of a new service
                    _statistics = service.Statistics;

                    // If a dummy context has collected data then salvage that
                    if (_dummyContext != null)
                    {
                        // Merging before releasing the placeholder keeps data that was recorded
                        // before the service existed.
                        _statistics.Merge(_dummyContext);
                        _dummyContext = null;
                    }
                }

                return _statistics;
            }
        }

        /// <summary>
        /// Passes null settings, so the settings-dependent steps in the main constructor are
        /// skipped.
        /// </summary>
        public Shell() :  this(null)
        {
        }

        /// <summary>
        /// The order matters: the static references are set before InitializeComponent, and the
        /// designer controls exist only after InitializeComponent. A single DownloadHelper is
        /// shared by the module handler and its VersionHandler.
        /// </summary>
        public Shell(Settings settings)
        {
            MasterInstrumentSelectionMode = false;

            // Both the ClientStation.Shell reference and s_instance point to the most recently
            // constructed shell.
            ClientStation.Shell = this;
            s_instance = this;
            _settings = settings;
            var downloadHelper = new DownloadHelper();
            _moduleHandler = new ModuleHandler(settings, downloadHelper, new FileHelperMonostate(), new VersionHandler(downloadHelper));
            _moduleLinkingHandler = new ModuleLinkingHandler(this, ClientStationEvent.ModuleLoad);

            // tabViews and the other designer fields are null until this call, so the tab setup
            // must follow it.
            InitializeComponent();
            tabViews.ImageList = ClientStation.Resources.Icons;

            tabViews.ShowCloseButtonForActiveTabOnly = true;

            // These are static events on WorkSpace, so the handlers follow whichever workspace
            // raises them, not one instance.
            WorkSpace.Changed += WorkSpace_Changed;
            WorkSpace.SelectedModuleChanged += WorkSpace_SelectedModuleChanged;
            WorkSpace.SelectedViewChanged += WorkSpace_SelectedViewChanged;

            Icon = ClientStation.Resources.GetApplicationIcon();
            // Starts with an empty title part; SetTitle is expected to fill in the rest.
            SetTitle("");

            _keyHandler = new KeyHandler(this);
            _keyHandler.KeybindingsUpdated += KeyHandler_KeybindingsUpdated;

            // The settings object is dereferenced here only when present, since the
            // parameterless constructor passes null.
            if (_settings != null)
            {
                _settings.PropertyChanged += settings_PropertyChanged;
                UpdateDateTimeDisplaySettings();
            }

            // Runs whether or not settings exist, because it does not depend on _settings in this
            // constructor.
            SetDateRolloverTime();

            // The services container is created after the key handler; Dispose and the keybinding
            // code look up providers through it.
            _services = new ClientStationServices(this);

            _shellListHostHelper = new ShellPluginHostHelper(this);
            _dialogPlugInHostHelper = new DialogPluginHostHelper(this);

            // The extension list starts with a single DotNetBuggerStateLogic entry and can be
            // replaced through the property setter.
            StateHandlerExtensions = new List<IStateHandlerExtension>
            {
                new DotNetBuggerStateLogic()
            };
        }

        #region Settings

        /// <summary>
        /// Migrates the old proxy flag. When the flag is set, the proxy is detected automatically
        /// and compared with the stored one. If they differ, the stored proxy is kept and the
        /// method is switched to Manual. If they match, the method becomes Automatic and the stored
        /// proxy is reset to an empty ProxyInfo. When the flag is clear, nothing changes. This
        /// requires _settings to be non-null.
        /// </summary>
        private void UseLegacySettings()
        {
            if (_settings.OldUseHttpProxy)
            {
                var detectedProxy = new ProxyInfo();
                ProxyHelper.DetectWebProxy(ProxyDetectionMethod.Automatic, detectedProxy);
                var storedProxy = _settings.HttpProxy;
                if (detectedProxy != storedProxy)
                {
                    _settings.HttpProxyDetectionMethod = ProxyDetectionMethod.Manual;
                    return;
                }
                _settings.HttpProxyDetectionMethod = ProxyDetectionMethod.Automatic;
                _settings.HttpProxy = new ProxyInfo();
            }
        }

        /// <summary>
        /// Local-zone display is enabled only when a time zone id can be determined and the user
        /// setting asks for it; if either is missing, it is turned off.
        /// </summary>
        private void UpdateDateTimeDisplaySettings()
        {
            TimeZoneId timeZoneId;
            var hasTimeZone = TimeZoneHelper.GetTimeZoneId(out timeZoneId);
            Formatting.DisplayDateTimeInLocalZone = hasTimeZone && _settings.DisplayDateTimeInLocalZone;
        }

        #endregion

        /// <summary>
        /// Cleanup runs only when disposing is true. Event handlers are removed before their
        /// sources are disposed, so no callback reaches a half-torn-down shell. Each disposed field
        /// is then set to null, so a second pass skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_services != null)
                {
                    // The keybinding provider is looked up again rather than cached; if it is no
                    // longer registered, there is nothing to unhook.
                    var keybindingSettings = _services.GetService<IKeybindingSettingsProvider>();
                    if (keybindingSettings != null)
                    {
                        keybindingSettings.BindingsChanged -= KeybindingSettings_BindingsChanged;
                    }
                }

                if (_tradingKeyboardHandler != null)
                {
                    _tradingKeyboardHandler.TradingKeyPressed -= TradingKeyboardHandler_TradingKeyPressed;
                    // The key-press handler is removed before Disconnect, so no key is delivered
                    // during shutdown.
                    _tradingKeyboardHandler.Disconnect();
                }

                DisposeCurrentMenu();

                if (components != null)
                {
                    components.Dispose();
                }

                if (_clientInformation != null)
                {
                    // Subscriptions held for this shell are dropped before the information object
                    // itself is disposed.
                    _clientInformation.UnsubscribeAll(this);
                    _clientInformation.Dispose();
                    _clientInformation = null;
                }

                if (_activityMonitor != null)
                {
                    _activityMonitor.Dispose();
                    _activityMonitor = null;
                }

                if (_instrumentHandler != null)
                {
                    _instrumentHandler.Dispose();
                    _instrumentHandler = null;
                }

                if (_connectionManager != null)
                {
                    // Both handlers are removed first, so disposing the manager cannot raise
                    // reconnect or state-change callbacks into this form.
                    _connectionManager.AutomaticReconnectFailed -= ConnectionManager_AutomaticReconnectFailed;
                    _connectionManager.StateChanged -= ConnectionManager_StateChanged;
                    _connectionManager.Dispose();
                    _connectionManager = null;
                }

                if (_serverConnection != null)
                {
                    _serverConnection.Dispose();
                    _serverConnection = null;
                }

                // The status strip is torn down last, after everything that might update its
                // labels has been released.
                UIHelper.TearDownToolStrip(statusStrip);
            }
            base.Dispose(disposing);
        }

        #region Workspace handling

        /// <summary>
        /// Nothing is scheduled when the shell is disposed or hidden, because BeginInvoke needs a
        /// live window handle.
        /// </summary>
        private void WorkSpace_SelectedViewChanged(object sender, EventArgs e)
        {
            if (!IsDisposed && Visible)
            {
                // the following must be done after all pending UI events.
                BeginInvoke((MethodInvoker)EnsureMessageFormsInFront);
            }
        }

        /// <summary>
        /// The notification form is raised first and the trade confirmation form second, so a trade
        /// confirmation ends up above a notification. Forms that are null, disposed or hidden are
        /// skipped.
        /// </summary>
        private void EnsureMessageFormsInFront()
        {
            if (!IsDisposed)
            {
                if ((_notificationMessageForm != null) &&
                    !_notificationMessageForm.IsDisposed &&
                    _notificationMessageForm.Visible)
                {
                    _notificationMessageForm.BringToFront();
                }

                if ((_tradeConfirmationForm != null) &&
                    !_tradeConfirmationForm.IsDisposed &&
                    _tradeConfirmationForm.Visible)
                {
                    _tradeConfirmationForm.BringToFront();
                }
            }
        }

        /// <summary>
        /// Returns the last shell built by the constructor, or null before any shell exists.
        /// </summary>
        internal static Shell Instance
        {
            get { return s_instance; }
        }

        internal ICollection<IStateHandlerExtension> StateHandlerExtensions { get; set; }

        /// <summary>
        /// Assigning the same workspace does nothing. Assigning a new non-null workspace stores its
        /// file name in settings and post-processes it. Assigning null only clears the field. The
        /// windows list is refreshed in both of the changing cases.
        /// </summary>
        internal WorkSpace CurrentWorkspace
        {
            get { return _currentWorkspace; }
            set
            {
                if (_currentWorkspace == value)
                    return;

                _currentWorkspace = value;

                if (_currentWorkspace != null)
                {
                    _settings.CurrentWorkspace = _currentWorkspace.Filename;
                    PostProcessLoadedWorkspace(_currentWorkspace);
                }

                RefreshWindowsList();
            }
        }

        #endregion

        #region State

        /// <summary>
        /// Read from the shared shell state rather than stored here.
        /// </summary>
        public bool LanguageDispatchPending
        {
            get { return _state.LanguageDispatchPending; }
        }

        public bool EditMode { get; private set; }

        public bool UseSidedProfitLossCalculations{ get; private set; }


        /// <summary>
        /// Reflects the key handler's action setting, which SetTradingKeyboardEnabled and the
        /// disconnect handler turn off on failure.
        /// </summary>
        public bool TradingKeyboardEnabled
        {
            get { return KeyHandler.Actions.TradingKeyboardEnabled; }
        }

        internal bool NoUpgradeMode
        {
            get { return _noUpgrade; }
            set { _noUpgrade = value; }
        }

        #endregion

        #region Diagnostics

        /// <summary>
        /// A non-empty argument also becomes the settings' current workspace. Null or empty is only
        /// stored and leaves the settings untouched.
        /// </summary>
        internal string WorkspaceArgument
        {
            get { return _workspaceArgument; }
            set
            {
                _workspaceArgument = value;
                if (!string.IsNullOrEmpty(_workspaceArgument))
                {
                    _settings.CurrentWorkspace = _workspaceArgument;
                }
            }
        }

        #endregion

        internal KeyHandler KeyHandler
        {
            get { return _keyHandler; }
        }

        /// <summary>
        /// Rebuilt while the cache is null or still holds the unknown region. The workspace's
        /// preferred region id is searched among the instrument trade regions. For example, a
        /// preferred id of 3 with a region of id 3 present gives preferences for that region and
        /// the workspace's instrument types. No match, no workspace or no regions falls through to
        /// the fallback below.
        /// </summary>
        public ClientTradePreferences ClientTradePreferences
        {
            get
            {
                if (_clientTradePreferences == null || _clientTradePreferences.TradeRegion.Id == TradeRegion.Unknown.Id)
                {
                    if (CurrentWorkspace != null && this.Instruments != null && this.Instruments.TradeRegions != null)
                    {
                        foreach (var t in this.Instruments.TradeRegions)
                        {
                            if (t.Id == CurrentWorkspace.PreferredTradeRegionId)
                            {
                                _clientTradePreferences = new ClientTradePreferences(t, CurrentWorkspace.PreferredInstrumentTypes);
                                break;
                            }
                        }
                    }
                }
                // Falls back to the unknown region with all instrument type bits set: InstrumentTypes.All,
                // which is -1, turns on every bit. This fallback is cached, and the check above
                // retries it on the next read.
                return _clientTradePreferences ?? (_clientTradePreferences = new ClientTradePreferences(TradeRegion.Unknown, InstrumentTypes.All));
            }
        }


        /// <summary>
        /// True only when the partner's MiFID configuration enables the appropriateness test and
        /// both the client profile status module and the appropriateness test display module are
        /// present. This requires _serverConnection to be set and to be an IConnection.
        /// </summary>
        protected virtual bool HasAppropriatenessTest
        {
            get
            {
                var mifidConfig = ((IConnection)_serverConnection).PartnerInfo.MifidConfiguration;
                if (!mifidConfig.HasFlag(MifidConfigurationFlags.AppropriatenessTestEnabled))
                    return false;

                return (IsModulePresent("Client.ClientProfile.Status", true)) &&
                       IsModulePresent("Client.AppropriatenessTest.Display", true);
            }
        }

        /// <summary>
        /// Built once and cached. While no modules are loaded it returns null without caching, so a
        /// later read tries again. Rules come from server disclaimers when they have been received
        /// and a disclaimer system exists; otherwise they come from client modules whose names
        /// start with "Features.PreTradeDisclaimer".
        /// </summary>
        public ICollection<PreTradeDisclaimerRule> PreTradeDisclaimerRules
        {
            get
            {
                if (_preTradeDisclaimerRules != null)
                    return _preTradeDisclaimerRules;

                if (!ClientStation.Shell.Modules.Modules.Any()) return null;

                _preTradeDisclaimerRules = new List<PreTradeDisclaimerRule>();
                if (_state.DisclaimersReceived && _disclaimerSystem != null)
                {
                    // ShowAlways flag given server side
                    var disclaimerModule = ClientStation.Shell.Modules.Modules.FirstOrDefault(m => String.Compare(m.ModuleName, "Features.Display.Disclaimer") == 0);
                    if (disclaimerModule != null)
                    {
                        // Only general disclaimers become rules. Missing optional values default
                        // to no instruments, no subtypes, zero counts and no exposure-increase
                        // restriction.
                        foreach (var dr in _disclaimerSystem.DisclaimerList.Where(d => d.DisclaimerType == DisclaimerTypes.GeneralDisclaimer))
                        {
                            // Each rule gets its own copy of the module file name, with the
                            // disclaimer id and key added as d_id and key parameters.
                            var filename = disclaimerModule.FileName;
                            Util.AddUrlParameter(ref filename, "d_id", dr.DisclaimerId);
                            Util.AddUrlParameter(ref filename, "key", dr.DisclaimerKey);
                            _preTradeDisclaimerRules.Add(new PreTradeDisclaimerRule(dr.DisclaimerId,
                                                                                    dr.DisclaimerKey,
                                                                                    dr.Version,
                                                                                    dr.Revision,
                                                                                    dr.LegalInstruments ?? InstrumentTypes.None,
                                                                                    dr.InstrumentSubTypeMask ?? InstrumentSubTypeMask.None,
                                                                                    dr.LanguageCode,
                                                                                    filename,
                                                                                    dr.ShowAlways,
                                                                                    dr.Counted ?? 0,
                                                                                    dr.ShowCount ?? 0,
                                                                                    dr.ExposureIncreaseOnly ?? false,
                                                                                    Notify));
                        }
                    }
                }
                else
                {
                    // ShowAlways flag given client side
                    var disclaimers = ClientStation.Shell.Modules.Modules.Where(m => m.ModuleName.StartsWith("Features.PreTradeDisclaimer", StringComparison.OrdinalIgnoreCase));

                    // Each matching module yields one rule keyed by user id, a dot and the module
                    // name. For example, user "u1" and module "Features.PreTradeDisclaimer.Bonds"
                    // give the key "u1.Features.PreTradeDisclaimer.Bonds". The rule uses the
                    // module's major version, revision 0, language "-", show-always false, counted
                    // 0, show count 2 and the exposure-increase flag set.
                    foreach (var mi in disclaimers)
                    {
                        var accepted = ShellSettings.GetPreTradeDisclaimerTradesAfterAccept(Connection.UserId + "." + mi.ModuleName, mi.LatestVersion);
                        _preTradeDisclaimerRules.Add(new PreTradeDisclaimerRule(42,
                                                                                Connection.UserId + "." + mi.ModuleName,
                                                                                mi.LatestVersion.Major,
                                                                                0,
                                                                                mi.CompatibleInstruments,
                                                                                InstrumentSubTypeMask.None,
                                                                                "-",
                                                                                mi.FileName,
                                                                                false,
                                                                                0,
                                                                                2,
                                                                                true,
                                                                                Notify));
                    }
                }

                return _preTradeDisclaimerRules;
            }
        }

        #region Thread handling

        /// <summary>
        /// Stores the current tick count as the moment of the latest user activity.
        /// </summary>
        public void SetLastRegisteredUserActivity()
        {
            _lastRegisteredUserActivity = TimerHelper.TickCount;
        }

        /// <summary>
        /// Throws when called from any thread other than the one that owns the form's handle; the
        /// message includes the thread name, which may be null.
        /// </summary>
        private void CheckThread()
        {
            if (InvokeRequired)
            {
                throw new InvalidOperationException("Illegal cross thread call to Shell, thread: " + Thread.CurrentThread.Name);
            }
        }

        #endregion


        #region Notifications

        /// <summary>
        /// Trade confirmations received, and those still waiting to be shown; the constants at the
        /// top limit their count, age and display rate.
        /// </summary>
        private readonly NotificationMessageList _tradeConfirmations = new NotificationMessageList();
        private NotificationMessageList _tradeConfirmationsNotifyPending = new NotificationMessageList();

        /// <summary>
        /// Does nothing when no login form exists. A login form that is also a Form is hidden and
        /// closed before disposal, and the field is cleared so a repeated call is a no-op.
        /// </summary>
        private void DisposeLoginForm()
        {
            if (_loginForm != null)
            {
#pragma warning disable 252,253
                var theForm = _loginForm as Form;
#pragma warning restore 252,253
                if (theForm != null)
                {
                    theForm.DialogResult = DialogResult.Abort; // so that Application.Exit does work
                    theForm.Hide();
                    theForm.Close();
                    theForm.DialogResult = DialogResult.Abort; // so that Application.Exit does work
                }
                // Dispose is called through the interface even when the login form is not a Form.
                _loginForm.Dispose();
                _loginForm = null;
            }
        }

        #endregion

        #region UI components handling

        /// <summary>
        /// Returns true only when enabled is true, the connection is logged in as standard, and the
        /// keyboard connects. The handler is created on the first enabling call. Failure to load it
        /// shows an error, turns the action off and marks support as failed. A failed connect shows
        /// an error and turns the action off. Disabling, or not being logged in, disconnects an
        /// existing handler and returns false.
        /// </summary>
        public bool SetTradingKeyboardEnabled(bool enabled)
        {
            if (enabled && _tradingKeyboardHandler == null && Connection != null && Connection.IsLoggedInStandard)
            {
                CreateTradingKeyboardHandler();
                if (_tradingKeyboardHandler == null)
                {
                    ClientStation.Log.Warn("Failed to load the keyboard trading library.");
                    UserMessage.Error(Resources.Shell.Strings.ErrorFailedToLoadTradingKeyboard);
                    KeyHandler.Actions.TradingKeyboardEnabled = false;
                    KeyHandler.TradingKeyboardSupportLoadFailed = true;
                }
            }

            if (_tradingKeyboardHandler != null)
            {
                if (enabled && Connection != null && Connection.IsLoggedInStandard)
                {
                    if (_tradingKeyboardHandler.Connect())
                        return true;

                    ClientStation.Log.Warn("Failed to connect to trading keyboard.  Is it connected?");
                    UserMessage.Error(Resources.Shell.Strings.ErrorFailedToConnectToTradingKeyboard);
                    KeyHandler.Actions.TradingKeyboardEnabled = false;
                }
                else
                {
                    _tradingKeyboardHandler.Disconnect();
                }
            }

            return false;
        }

        /// <summary>
        /// The loader may return null; events are hooked only on a handler that was created, and
        /// only once, because a second call finds the field already set.
        /// </summary>
        private void CreateTradingKeyboardHandler()
        {
            if (_tradingKeyboardHandler == null)
            {
                _tradingKeyboardHandler = TradingKeyboardLoader.CreateKeyboardHandler();

                if (_tradingKeyboardHandler != null)
                {
                    _tradingKeyboardHandler.TradingKeyPressed += TradingKeyboardHandler_TradingKeyPressed;
                    _tradingKeyboardHandler.TradingKeyboardDisconnected += TradingKeyboardHandler_TradingKeyboardDisconnected;
                }
            }
        }

        /// <summary>
        /// The keyboard library may raise this off the UI thread. BeginInvoke queues the key for
        /// the UI thread without blocking the caller, while a call already on the UI thread handles
        /// the key directly.
        /// </summary>
        private void TradingKeyboardHandler_TradingKeyPressed(object sender, TradingKeyEventArgs e)
        {
            ClientStation.Log.Debug("TradingKeyPressed: " + e.Key);
            var tradingKey = e.Key;
            if (InvokeRequired)
            {
                BeginInvoke(new Action<TradingKey>(HandleTradingKey), tradingKey);
            }
            else
            {
                HandleTradingKey(tradingKey);
            }
        }

        private void TradingKeyboardHandler_TradingKeyboardDisconnected(object sender, EventArgs e)
        {
            ClientStation.Log.Warn("Trading keyboard connection was lost.");

            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(HandleTradingKeyboardDisconnected));
            }
            else
            {
                HandleTradingKeyboardDisconnected();
            }
        }

        /// <summary>
        /// Disconnect runs in every case. The error message, the action switch-off, the keybinding
        /// notification and the callback happen only after login has completed, so a disconnect
        /// during login passes silently.
        /// </summary>
        private void HandleTradingKeyboardDisconnected()
        {
            if (_state.LoginCompleted)
            {
                UserMessage.Error(Resources.Shell.Strings.ErrorTradingKeyboardDisconnected);
                KeyHandler.Actions.TradingKeyboardEnabled = false;
            }
            _tradingKeyboardHandler.Disconnect();

            if (_state.LoginCompleted)
            {
                Notify(this, new NotifyEventArgs(ClientStationEvent.UpdateKeybindings, null));

                if (_tradingKeyboardDisconnectedDelegate != null)
                {
                    _tradingKeyboardDisconnectedDelegate();
                }
            }
        }

        /// <summary>
        /// Digit keys, the decimal key and enter are typed into the focused control through
        /// SendKeys. The decimal key uses the current culture's currency separator, which is ","
        /// under German settings. Every other key goes to the intercept delegate while interception
        /// is on. Otherwise it is mapped and passed to the key handler along with the active
        /// module's action context, or null when no module is active.
        /// </summary>
        private void HandleTradingKey(TradingKey key)
        {
            switch (key)
            {
                case TradingKey.Key1:
                    SendKeys.SendWait("1");
                    break;
                case TradingKey.Key2:
                    SendKeys.SendWait("2");
                    break;
                case TradingKey.Key3:
                    SendKeys.SendWait("3");
                    break;
                case TradingKey.Key4:
                    SendKeys.SendWait("4");
                    break;
                case TradingKey.Key5:
                    SendKeys.SendWait("5");
                    break;
                case TradingKey.Key6:
                    SendKeys.SendWait("6");
                    break;
                case TradingKey.Key7:
                    SendKeys.SendWait("7");
                    break;
                case TradingKey.Key8:
                    SendKeys.SendWait("8");
                    break;
                case TradingKey.Key9:
                    SendKeys.SendWait("9");
                    break;
                case TradingKey.Key0:
                    SendKeys.SendWait("0");
                    break;
                case TradingKey.Decimal:
                    SendKeys.SendWait(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator);
                    break;
                case TradingKey.Enter:
                    SendKeys.SendWait("{ENTER}");
                    break;
                default:
                    if (_interceptTradingKeys)
                    {
                        if (_interceptTradingKeysDelegate != null)
                        {
                            _interceptTradingKeysDelegate(key);
                        }
                    }
                    else
                    {
                        var module = GetActiveModule();
                        var parameter = module != null ? module.ModuleGetActionContext() : null;
                        _keyHandler.HandleKey(KeyHandler.MapTradingKey(key), parameter);
                    }

                    break;
            }
        }

        #endregion

        #region Keybindings

        /// <summary>
        /// Accelerators are refreshed first, then the settings store is written, and then modules
        /// are told to update their keybindings.
        /// </summary>
        private void KeyHandler_KeybindingsUpdated(object sender, EventArgs e)
        {
            SetAcceleratorKeys();
            UpdateSettingsStoreWithKeybindings();
            Notify(this, new NotifyEventArgs(ClientStationEvent.UpdateKeybindings, null));
        }

        /// <summary>
        /// The provider is looked up on each call and its Bindings property is replaced with the
        /// key handler's current actions; the provider is expected to be registered.
        /// </summary>
        private void UpdateSettingsStoreWithKeybindings()
        {
            if (_updatingKeybindings)
            {
                return;
            }
            var bindingSetupData = Services.GetService<IKeybindingSettingsProvider>();
            bindingSetupData.Bindings = _keyHandler.Actions;
        }

        #endregion
    }
}
