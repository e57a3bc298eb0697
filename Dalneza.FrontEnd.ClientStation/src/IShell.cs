using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections.ObjectModel;
using System.Globalization;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Defines the set of external methods accessible to the Client Station (Windows Forms) user interface (being the Shell).
    /// </summary>
    /// <remarks>
    /// <para>Note: This interface may NOT be inherited by your own classes. 
    /// The Client Station interface is only meant to be called by your 
    /// implementation, not extended.</para>
    /// </remarks>
    /// 
    public interface IShell
    {
        /// <summary>
        /// Out SDI application mainWindow
        /// </summary>
        System.Windows.Forms.Form MainWindow { get; }


        /// <summary>
        /// When '<see cref="IInstrumentHandler" />' is initialized these instruments is reachable through this member.
        /// </summary>
        IInstrumentHandler Instruments { get; }

        /// <summary>
        /// When '<see cref="IInstrumentHandler" />' is initialized these instruments is reachable through this member. This property
        /// will not attempt to create an instance of the handler. If the handler has not been created this property returns
        /// null.
        /// </summary>
        InstrumentHandler InstrumentsNoCreate { get; }

        /// <summary>
        /// Enables modules access to a set of static utility classes and functions.
        /// </summary>
        IClientStationServices Services { get; }

        /// <summary>
        /// Enables the passing of data between modules in a standardized way.
        /// </summary>
        void SetData(string id, object data);

        /// <summary>
        /// Gets data passed between modules with <see cref="SetData"/>.
        /// </summary>
        object GetData(string id);

        /// <summary>
        /// Gets whether data can be passed between modules.
        /// </summary>
        bool ReadyToGetSetData { get; }

        /// <summary>
        /// Sets the string shown in the statusbar.
        /// </summary>
        void SetStatusText(string text);
        /// <summary>
        /// Returns application settings (to be changed into non-configurable).
        /// </summary>
        ISettings Settings { get; }
        /// <summary>
        /// Returns information about authenticated user and session to service.
        /// </summary>
        ISessionInfo SessionInfo { get; }
        /// <summary>
        /// Object keeping track of the set of modules local to the OS, or Client Station instance, running.
        /// </summary>
        IModuleHandler Modules { get; }

        /// <summary>
        /// Object keeping track of module linking groups with data handled by modules.
        /// </summary>
        IModuleLinkingHandler ModuleLinkingGroups { get; }

        /// <summary>
        /// Sets the instrument display mode (eg. how instruments are presented in 1-line or 2-line in an instrument grid).
        /// </summary>
        void SetInstrumentDisplayMode(InstrumentDisplayMode mode);
        /// <summary>
        /// Application settings to be stored as files by the application.
        /// </summary>
        IShellSettings ShellSettings { get; }
        /// <summary>
        /// Gets whether trading is enabled.
        /// </summary>
        bool IsTradingEnabled { get; }
        /// <summary>
        /// Current instrument display mode (eg. how instruments are presented in 1-line or 2-line in an instrument grid).
        /// </summary>
        InstrumentDisplayMode InstrumentDisplayMode { get; }
        /// <summary>
        /// Gets the base font currently used by the application.
        /// </summary>
        Font CurrentBaseFont { get; }
        /// <summary>
        /// Event raised when text size has been changed in application (in any view or module).
        /// </summary>
        event TextSizeChangedEventHandler TextSizeChanged;
        /// <summary>
        /// Event raised when locale should be reloaded (by strings being provided in new language by module ResourceHandler).
        /// </summary>
        event LocaleChangedEventHandler LocaleChanged;
        /// <summary>
        /// Event raised when the language has been changed.
        /// </summary>
        event LanguageChangedEventHandler LanguageChanged;
        /// <summary>
        /// Event raised when a notification is sent.
        /// </summary>
        event NotifyEventHandler Notification;
        /// <summary>
        /// Event raised on each tick of the flash timer.
        /// </summary>
        event EventHandler<TimerFlashEventArgs> TimerFlash;
        /// <summary>
        /// Registers <paramref name="sender"/> as the object requesting help.
        /// </summary>
        void SetHelpRequested(object sender);

        /// <summary>
        /// Unregisters <paramref name="sender"/> as the object requesting help.
        /// </summary>
        void RemoveHelpRequested(object sender);

#pragma warning disable 1591
        /// <summary>
        /// While suspended, trade confirmations are not shown. Calls should be paired: true to
        /// suspend, then false to resume.
        /// </summary>
        void SuspendTradeConfirmations(bool suspend);

        /// <summary>
        /// The live connection to the API server used for requests.
        /// </summary>
        Dalneza.Mits2.Communication.Clients.IConnection Connection { get; }

        #region Settings & base resources

        /// <summary>
        /// Gets  language codes (three letters) the user wants to use.
        /// </summary>
        ReadOnlyCollection<string> LanguageCodes { get; }

        /// <summary>
        /// Gets whether a language change has occured but the user has refused restarting
        /// the program now and the language will be applied the next time the program is launched anyway.
        /// </summary>
        bool LanguageDispatchPending { get; }
        /// <summary>
        /// Gets whether the parent application is running in Edit (Design) mode.
        /// </summary>
        bool EditMode { get; }

        /// <summary>
        /// Pauses the automatic logout while true, for example during long-running operations. Pass
        /// false again afterwards to resume it.
        /// </summary>
        void SuspendAutoLogout(bool suspend);

        /// <summary>
        /// Folder for module saves and lists, matching ISettings.GetApplicationDataFolder.
        /// </summary>
        string GetApplicationDataFolder();
        /// <summary>
        /// Folder for temporary files of the application.
        /// </summary>
        string GetApplicationTempFolder();
        /// <summary>
        /// The local, non-user-specific application data folder.
        /// </summary>
        string GetLocalGenericApplicationDataFolder();

        /// <summary>
        /// True while the workspace is closing; modules can check it to avoid starting new work.
        /// </summary>
        bool IsWorkspaceClosing { get; }
        /// <summary>
        /// Selects whether profit and loss is calculated per side.
        /// </summary>
        bool UseSidedProfitLossCalculations { get; }
        /// <summary>
        /// The client's trade preferences for the current session.
        /// </summary>
        ClientTradePreferences ClientTradePreferences { get; }
        /// <summary>
        /// Whether the trading keyboard feature is switched on in settings.
        /// IsTradingKeyboardPluggedIn checks the device itself, so both can differ.
        /// </summary>
        bool TradingKeyboardEnabled { get; }
        bool IsTradingKeyboardPluggedIn();
        /// <summary>
        /// Checks whether a named client-station feature is enabled for this session.
        /// </summary>
        bool IsFeatureEnabled(ClientStationFeature feature);

        #endregion

        #region Module methods

        /// <summary>
        /// Find the module object of the currently active window (if any).
        /// </summary>
        /// <returns>Return the active IModule, or null.</returns>
        IModule FindActiveModule();

        /// <summary>
        /// Gets the instance Id of a module (for keeping track of the instance through different tab states).
        /// </summary>
        string FindModuleInstanceId(IModule module);
        /// <summary>
        /// Gets a module from its instance Id.
        /// </summary>
        IModule FindModule(string moduleInstanceId);
        /// <summary>
        /// Gets a view from the instance Id (of module).
        /// </summary>
        IView FindView(int viewId);
        /// <summary>
        /// Gets a view from a module.
        /// </summary>
        IView FindView(IModule module);
        /// <summary>
        /// Gets a strings to present in the menu UI for a <see cref="SystemMenuItem">system menu item</see>.
        /// </summary>
        string GetMenuString(SystemMenuItem itemId);

        /// <summary>
        /// Returns the module item registered under the given name.
        /// </summary>
        ModuleItem GetModule(string moduleName);
        /// <summary>
        /// Returns the modules that match the compatible and required parameters, are not excluded,
        /// and suit the instrument types. With inclusiveInstrumentFilter set, the instrument filter
        /// admits modules rather than only narrowing them.
        /// </summary>
        ModuleItem[] GetModules(CompatibleParameters compatibleParameters, CompatibleParameters requiredParameters,
                                CompatibleParameters excludeParameters,
                                IEnumerable<KeyValuePair<InstrumentTypes, bool>> compatibleInstruments,
                                InstrumentTypes preferredInstrumentType, bool inclusiveInstrumentFilter);
        /// <summary>
        /// With lookForReplacement set, a missing module still counts as present when a replacement
        /// module is available.
        /// </summary>
        bool IsModulePresent(string moduleName, bool lookForReplacement = true);
        /// <summary>
        /// Launches the named module in the given launch state. The optional caller location places
        /// the new module relative to the caller.
        /// </summary>
        IModule LaunchModule(string moduleName, ModuleParameters moduleParameters, LaunchState launchState = LaunchState.Default,
                             IStatisticsContext stats = null, ControlLocation callerLocation = null);
        /// <summary>
        /// Shows a module as a modal dialog and returns the dialog's result once it closes.
        /// </summary>
        DialogResult ShowModalDialogModule(ModuleItem moduleItem, ModuleParameters moduleParameters,
                                           ControlLocation callerLocation, IStatisticsContext stats = null);
        void LaunchModuleDefaultSettings(string id);
        void LaunchTradingSettings();
        void LaunchContextHelp();
        void LaunchContextHelp(string parameters);
        void LaunchContextHelp(ModuleItem moduleItem);
        /// <summary>
        /// Pass true when the old password field should already be filled in.
        /// </summary>
        DialogResult ShowChangePasswordDialog(bool oldPasswordIsFilled);
        void ForceWebServerLogin();
        void Notify(object sender, NotifyEventArgs e);
        /// <summary>
        /// Asks for trading to be enabled if needed and returns the user's choice. With
        /// ignoreIsTradingEnabled set, the current IsTradingEnabled state is not taken into
        /// account.
        /// </summary>
        DialogResult EnsureTradingEnabled(bool ignoreIsTradingEnabled, TradingEnabledSetting tradingEnabled,
                                          bool showTradingDisabledWarning);
        #endregion

        #region Keyboard events
        /// <summary>
        /// Perform a keyboard input callback (enables a form to forward Form.KeyPreview in a module without them knowing).
        /// </summary>
        /// <param name="keys"></param>
        bool PerformKeyAction(Keys keys);
        #endregion

        #region Statistics tracking
        /// <summary>
        /// Provides any service instance data from the context running a current module.
        /// </summary>
        IStatisticsContext Statistics { get; }
#pragma warning restore 1591

        #region IPreTradeDisclaimer

        /// <summary>
        /// Dynamically created list of dsclaimers, one for each instrument type.
        /// </summary>
        ICollection<PreTradeDisclaimerRule> PreTradeDisclaimerRules { get; }

        #endregion

        #endregion

    }

    /// <summary>
    /// Load and and save definitions and tracking of application settings.
    /// </summary>
    public interface IShellSettings : ISettings
    {
        /// <summary>
        /// Gets and sets whether modules should always install new versions 
        /// available from download folder on the update server.
        /// </summary>
        bool AlwaysInstallUpdates { get; set; }
        /// <summary>
        /// Gets the culture currently set for display.
        /// </summary>
        CultureInfo CurrentUICulture { get; }
        /// <summary>
        /// Logging level requested to be extended (on if true, off if false).
        /// </summary>
        bool ExtendedLogging { get; }
        /// <summary>
        /// The last release notification number viewed by user.
        /// </summary>
        int LastReleaseNoteId { get; set; }
        /// <summary>
        /// The most recently used workspace (index 1).
        /// </summary>
        string MruItem1 { get; set; }
        /// <summary>
        /// The second most recently used workspace (index 2).
        /// </summary>
        string MruItem2 { get; set; }
        /// <summary>
        /// The third most recently used workspace (index 3).
        /// </summary>
        string MruItem3 { get; set; }
        /// <summary>
        /// The fourth most recently used workspace (index 4).
        /// </summary>
        string MruItem4 { get; set; }
        /// <summary>
        /// Gets or sets whether the partner resource should be used 
        /// (as opposed to the built-in EN-US en/US resource version).
        /// </summary>
        string PartnerResource { get; set; }

        /// <summary>
        /// Gets or sets whether trade confirmation should be automatically shown upon a turn of trade made by user.
        /// </summary>
        bool ShowTradeConfirmations { get; set; }
        /// <summary>
        /// Gets and sets which save folder to use for Load/Save operations.
        /// </summary>
        string UserSaveFolder { get; set; }

        /// <summary>
        /// Gets and sets whether the user should be prompted whether to save the 
        /// window state as a workspace file on shutdown.
        /// </summary>
        bool WorkspacePromptUser { get; set; }
        /// <summary>
        /// Gets and sets whether window state should be saved as a workspace file on shutdown.
        /// </summary>
        bool WorkspaceSaveOnExit { get; set; }
        /// <summary>
        /// Gets and sets the last presentation date of DnB reports.
        /// </summary>
        DateTime DnbPresentation { get; set; }
        /// <summary>
        /// Gets and sets the download url.
        /// </summary>
        string DownloadUrl { get; set; }
        /// <summary>
        /// Gets and sets whether the main menu is minimized or not
        /// </summary>
        bool MenuMinimizeState { get; set; }
        /// <summary>
        /// Called by a UI element which requested a trade after a a trade of required certain disclaimer type has been made the previous.
        /// </summary>
        /// <remarks>
        /// Checks the user settings file for a number of previous successful trades count since a fixed version of the displayed disclaimer type. If the number is zero (0, default value), the disclaimer has never been presented before has been shown at that version. If it is over zero (&gt;0), then 
        /// the user has performed that number of successful trades since the 
        /// newest version of the message has been shown and approved and
        /// should no longer be presented with the disclaimer anyway.</remarks>
        int GetPreTradeDisclaimerTradesAfterAccept(string name, Version version);

        /// <summary>
        /// Called by a UI element which is sent a successfully negotiated and approved trade after a disclaimer as been presented and agreed to.
        /// </summary>
        /// <remarks>
        /// <para>If the number is zero, the disclaimer has never been presented
        /// before has been shown at that version.</para>
        /// <para>If it is over zero, then the user has performed that number of successful 
        /// trades since the newest version of the message has been shown and approved and
        /// should no longer be presented with the disclaimer.</para>
        /// Shall be called with 0 if the user declined the disclaimer (e.g. pressed cancel), 
        /// and 1 (or current value) if the user accepted the disclaimer.
        /// </remarks>
        void SetPreTradeDisclaimerTradesAfterAccept(string name, Version version, int trades);
    }

    /// <summary>
    /// Method for providing a signal to readyness of a script, timer, or worker thread to know if it's ok to send a request to the API server.
    /// </summary>
    public interface IShellMethods : IShell
    {
        /// <summary>
        /// Returns the current name of the module or tab, when sent a potential file URL and returning remaining specified parameters (or null if parameters is false).
        /// </summary>
        string GetModuleNameFromUrl(string url, out string parameters );

        /// <summary>
        /// Requests a clone module duplication over to the left of the edge of the current module.
        /// </summary>
        void CloneModule(IModule sourceModule);

        /// <summary>
        /// Compares the parent frames of plugIn1 and plugIn2 to see if they are the same.
        /// </summary>
        bool IsSameGroup(IModule plugIn1, IModule plugIn2);
        /// <summary>
        /// Compares the tabs controls (TabControl) of plugIn1 and plugIn2 to see if they are the same.
        /// </summary>
        bool IsSameView(IModule plugIn1, IModule plugIn2);

        /// <summary>
        /// Requests an instance number of a named dialog module instancs
        /// </summary>
        IModule[] FindDialogModule( string moduleName, ModuleParameters parameters );

        /// <summary>
        /// Returns true if the client is currently in master instrument selection mode.
        /// </summary>
        bool MasterInstrumentSelectionMode { get; }

        /// <summary>
        /// Performs a notification on the <paramref name="sender"/>.
        /// </summary>
        void Notify( IModule sender, NotifyEventArgs e );

        /// <summary>
        /// Check the platform the application is running on.
        /// </summary>
        /// <param name="forceLogging"></param>
        void CheckMachineResources(bool forceLogging = false);
    }
}
