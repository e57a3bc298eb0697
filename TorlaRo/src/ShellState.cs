/*
 * Holds the shell's login and start-up progress as a flat set of public flags, counters and a few
 * values that other code reads and sets directly. The constructor runs InitializeAll, which gives
 * every property its starting value. Each value is false, zero or null, except three:
 * ClientResponseForLoginFlowPending starts true, ClientResponseBeingHandled starts at -1 and
 * WebServerLoginResult starts at None. Reset clears per-session state and is called at the end of
 * InitializeAll. ResetForReconnect clears only the instrument-cache, disclaimer and
 * login-flow-response flags.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class ShellState
    {
        public Boolean LoginInProgress { get; set; }
        public Boolean LoginBeingProcessed { get; set; }
        public Boolean LoginCompleted { get; set; }
        public Boolean LastLoginWasAReconnect { get; set; }
        public Boolean AuthenticationTokenReceived { get; set; }
        public String ActiveAuthenticationServiceUrl { get; set; }
        public Boolean ApplicationCustomisationChangedReceived { get; set; }
        public Boolean ClientListUpdateReceived { get; set; }
        public Boolean ClientListRequested { get; set; }
        public Boolean ModuleListUpdatedReceived { get; set; }
        public Boolean ModuleListCreated { get; set; }
        public Boolean MenuStructureUpdatedReceived { get; set; }
        public Boolean MenuInitialized { get; set; }
        public Boolean ShellReady { get; set; }
        public Boolean ReadyToActivateShell { get; set; }
        public Boolean ClientProductAreaDataUpdatedReceived { get; set; } 
        public String ShowingClientProfilePage { get; set; }
        public Boolean ShowingMifidRiskWarning { get; set; }
        public Boolean MifidStatusWindowDone { get; set; }
        public Boolean AppropriatenessTestShown { get; set; }
        public Boolean MiFidRiskWarningShown { get; set; }
        public Boolean ReleaseNotesUpdatedReceived { get; set; }
        public Boolean ApplicationUpdatesCompleted { get; set; }
        public Boolean ProcessingApplicationUpdates { get; set; }
        public Boolean NonConfiguredPartnerClient { get; set; }
        public Boolean InstrumentCacheBuildInitiated { get; set; }
        public Boolean InstrumentCacheBuilt { get; set; }
        public Boolean InstrumentBitmapReceived { get; set; }
        public Boolean WebServerLoginPending { get; set; }
        /// <summary>
        /// Reset puts this back to WebLoginResult.None alongside clearing WebServerLoginPending and
        /// WebServerLoginCompleted, so the three start each session together.
        /// </summary>
        public WebLoginResult WebServerLoginResult { get; set; }
        public Boolean WebServerLoginCompleted { get; set; }
        public Boolean ModuleAndWorkspaceInitialized { get; set; }
        public Boolean ModuleAndWorkspaceInitializationInProgress { get; set; }
        public Boolean WorkspaceLoadInProgress { get; set; }      
        public Boolean ServicesInitialized { get; set; }
        /// <summary>
        /// Counts received login failures; only Reset brings it back to 0, and ResetForReconnect
        /// leaves it untouched.
        /// </summary>
        public Int32 LoginFailedReceivedCounter { get; set; }
        public Boolean TradingDisabledHandled { get; set; }
        public Boolean WorkspaceClosing { get; set; }
        public Boolean BusySequenceInProgress { get; set; }
        public Boolean Disconnected { get; set; }
        public Boolean PreviouslyLoggedIn { get; set; }
        public Boolean LanguageDispatchPending { get; set; }
        public Boolean ModuleUpdateSkipped { get; set; }
        public Boolean StatusChatNotify { get; set; }
        public Int32 UnknownErrorMessageCounter { get; set; }
        /// <summary>
        /// The setter replaces the backing list itself, and Reset later calls Clear on whatever
        /// list is assigned at that moment. Any caller still holding that same list sees it emptied
        /// in place.
        /// </summary>
        public List<Object> BrowsersWorking
        {
            get { return _browsersWorking; }
            set { _browsersWorking = value; }
        }
        public Boolean IsTradingEnabled { get; set; }
        public Boolean SuspendTradeConfirmations { get; set; }
        public Boolean NoMainWindow { get; set; }
        public Boolean ForceQuit { get; set; }
        public Boolean RestartAutomatically { get; set; }
        public Boolean AutoLogoutSuspended { get; set; }
        public Boolean ShowingDisconnectInfo { get; set; }
        public Boolean ShowingInactivityWarningForm { get; set; }
        public Boolean InitializingLastLoginTime { get; set; }
        public Boolean ShowingLastLoginTime { get; set; }
        public Boolean ShowingKeyGenDialogs { get; set; }
        public Boolean WebServerLoginTriggeresHome { get; set; }
        public Boolean DotNetBuggerDone { get; set; }
        public Boolean DotNetBuggerRunning { get; set; }
	public Boolean EnvironmentSwitchResetDueToNoUpdates { get; set; }
	public Boolean PartnerKeyboardSettingsLoaded { get; set; }
        public Boolean AllCloudSettingsRequested { get; set; }
        public Boolean AllCloudSettingsReceived { get; set; }
        /// <summary>
        /// A count kept separately from the AllCloudSettingsReceived flag. Reset zeroes it together
        /// with the requested, received and changed flags.
        /// </summary>
        public Int32 CloudSettingsReceived { get; set; }
        public Boolean CloudSettingsChanged { get; set; }
        public Boolean ClientResponseForLoginFlowPending { get; set; }
        public Boolean ClientResponseForLoginFlowProcessed { get; set; }
        /// <summary>
        /// Only code in the same assembly can set this. Reset puts it at -1 rather than 0, so 0
        /// stays a value distinct from the reset state.
        /// </summary>
        public Int32 ClientResponseBeingHandled { get; internal set; }
        public Boolean DisclaimersRequested { get; set; }
        public Boolean DisclaimersReceived { get; set; }
        public Boolean DisclaimersTimeout { get; set; }
        
        /// <summary>
        /// Runs InitializeAll so a new instance starts in the same state as one that has just been
        /// fully re-initialised.
        /// </summary>
        public ShellState()
        {
            InitializeAll();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this list already exists when the
        /// constructor's call to InitializeAll reaches Reset and its Clear call.
        /// </summary>
        private List<Object> _browsersWorking = new List<Object>();

        /// <summary>
        /// Sets the values that Reset does not touch, then calls Reset for the rest.
        /// PreviouslyLoggedIn, WorkspaceClosing, NoMainWindow, ForceQuit, RestartAutomatically,
        /// AuthenticationTokenReceived and ActiveAuthenticationServiceUrl therefore survive a plain
        /// Reset and return to their starting values only through this method.
        /// </summary>
        public void InitializeAll()
        {
            PreviouslyLoggedIn = false;
            WorkspaceClosing = false;
            NoMainWindow = false;
            ForceQuit = false;
            RestartAutomatically = false;
            AuthenticationTokenReceived = false;
            ActiveAuthenticationServiceUrl = null;
            TradingDisabledHandled = false;
            ShowingKeyGenDialogs = false;
            // Reset sets TradingDisabledHandled and ShowingKeyGenDialogs false again, so setting
            // them above changes nothing.
            Reset();
        }

        /// <summary>
        /// Returns the per-session flags, counters and the browser list to their starting values.
        /// It keeps the seven values that only InitializeAll sets.
        /// </summary>
        public void Reset()
        {
            LoginInProgress = false;
            LoginBeingProcessed = false;
            LoginCompleted = false;
            LastLoginWasAReconnect = false;
            ApplicationCustomisationChangedReceived = false;
            AllCloudSettingsRequested = false;
            AllCloudSettingsReceived = false;
            CloudSettingsReceived = 0;
            CloudSettingsChanged = false;
            ModuleListUpdatedReceived = false;
            ClientListUpdateReceived = false;
            ClientListRequested = false;
            ModuleListCreated = false;
            MenuStructureUpdatedReceived = false;
            MenuInitialized = false;
            ShellReady = false;
            ReadyToActivateShell = false;
            ShowingClientProfilePage = null;
            ShowingMifidRiskWarning = false;
            MifidStatusWindowDone = false;
            AppropriatenessTestShown = false;
            MiFidRiskWarningShown = false;
            ClientProductAreaDataUpdatedReceived = false;
            ReleaseNotesUpdatedReceived = false;
            ApplicationUpdatesCompleted = false;
            ProcessingApplicationUpdates = false;
            NonConfiguredPartnerClient = false;
            BusySequenceInProgress = false;
            InstrumentCacheBuildInitiated = false;
            InstrumentCacheBuilt = false;
            InstrumentBitmapReceived = false;
            WebServerLoginPending = false;
            WebServerLoginResult = WebLoginResult.None;
            WebServerLoginCompleted = false;
            ModuleAndWorkspaceInitialized = false;
            ModuleAndWorkspaceInitializationInProgress = false;
            WorkspaceLoadInProgress = false;      
            ServicesInitialized = false;
            LoginFailedReceivedCounter = 0;
            TradingDisabledHandled = false;
            Disconnected = false;
            LanguageDispatchPending = false;
            ModuleUpdateSkipped = false;
            StatusChatNotify = false;
            UnknownErrorMessageCounter = 0;
            _browsersWorking.Clear();
            IsTradingEnabled = false;
            SuspendTradeConfirmations = false;
            AutoLogoutSuspended = false;
            ShowingDisconnectInfo = false;
            ShowingInactivityWarningForm = false;
            InitializingLastLoginTime = false;
            ShowingLastLoginTime = false;
            ShowingKeyGenDialogs = false;
            WebServerLoginTriggeresHome = false;
            DotNetBuggerDone = false;
            DotNetBuggerRunning = false;
            EnvironmentSwitchResetDueToNoUpdates = false;
            PartnerKeyboardSettingsLoaded = false;
            // The only flag that starts true, so a new login flow begins with a client response
            // already marked as pending.
            ClientResponseForLoginFlowPending = true;
            ClientResponseForLoginFlowProcessed = false;
            ClientResponseBeingHandled = -1;
            DisclaimersRequested = false;
            DisclaimersReceived = false;
            DisclaimersTimeout = false;
        }

        /// <summary>
        /// A lighter reset for reconnecting. Login progress, counters and all other flags keep
        /// their values. The login-flow response is marked pending again, and the instrument-cache
        /// and disclaimer steps count as not done.
        /// </summary>
        public void ResetForReconnect()
        {
            ClientResponseForLoginFlowPending = true;
            InstrumentCacheBuildInitiated = false;
            InstrumentCacheBuilt = false;
            DisclaimersRequested = false;
            DisclaimersReceived = false;
            DisclaimersTimeout = false;
        }
    }
}
