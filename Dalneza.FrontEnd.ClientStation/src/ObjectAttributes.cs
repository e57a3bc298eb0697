using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Object attributes
    /// </summary>
    [Flags]
    public enum ObjectAttributes : long
    {
        /// <summary>
        /// No attributes defined.
        /// </summary>
        None = 0,
        /// <summary>
        /// Indicates that this module can NOT be opened multiple times but only once.
        /// </summary>
        Singleton = 1L << 0,
        /// <summary>
        /// Indicates that this module must exist or it will create a problem.
        /// </summary>
        MustExist = 1L << 1,
        /// <summary>
        /// Indicates that this module must be visible to the user when it is opened.
        /// </summary>
        VisibleOnUserCreate = 1L << 2,
        /// <summary>
        /// Indicates that the user is allowed to hide this module.
        /// </summary>
        UserCanHide = 1L << 3,
        /// <summary>
        /// Indicates that the user is allowed to resize this module.
        /// </summary>
        UserCanResize = 1L << 4,
        /// <summary>
        /// Indicates that this module should be not displayed on the frame.
        /// </summary>
        Windowless = 1L << 5,
        /// <summary>
        /// Indicates that his module is visible/activated when the module is created by the application.
        /// </summary>
        VisibleOnAppCreate = 1L << 6,
        /// <summary>
        /// Indicates that the module should no show the menu, e.g. as tool bar.
        /// </summary>
        NoMenu = 1L << 7,
        /// <summary>
        /// The module has no id - this is a fallback in case no proper file information available.
        /// </summary>
        NoId = 1L << 8,
        /// <summary>
        /// used only in web module Configuration.
        /// </summary>
        UseHTTPS = 1L << 9,
        /// <summary>
        /// used only in web module Configuration.
        /// </summary>
        UseUserSessionCookieSuppressSensitiveParms = 1L << 10,
        /// <summary>
        /// Indicates that this module should not save its visibility, dock state, size or location.
        /// </summary>
        NoPersist = 1L << 11,
        /// <summary>
        /// Indicates that this module should be presented only once within each document window.
        /// </summary>
        OnePerView = 1L << 12,

        /// <summary>
        /// Bit 13. The flags are long, so bits above 31 are valid.
        /// </summary>
        UseHelpUrl = 1L << 13,
        /// <summary>
        /// Indicates that the required module can't float out from the main application frame.
        /// </summary>
        UserCanDock = 1L << 14,

        /// <summary>
        /// Bit 15.
        /// </summary>
        UserCanDocument = 1L << 15,

        /// <summary>
        /// Bit 16.
        /// </summary>
        IsDialog = 1L << 16,
        /// <summary>
        /// streaming content is displayed unbuffered in a client station browser.
        /// </summary>
        StreamingContent = 1L << 17,
        /// <summary>
        /// This module is partner specific.
        /// </summary>
        PartnerSpecific = 1L << 18,
        /// <summary>
        /// This module is Bows2 specific.
        /// </summary>
        Bows2Specific = 1L << 19,
        /// <summary>
        /// Indicates that this module should be created automatically after the application is successfully started.
        /// </summary>
        AutoStart = 1L << 20,
        /// <summary>
        /// Indicates that this module will be skiped during the Client startup process.
        /// </summary>
        AutoStartSkip = 1L << 21,
        /// <summary>
        /// Indicates the module is to be used by the ClientStation
        /// </summary>
        UsedByClientStation = 1L << 22,
        /// <summary>
        /// Indicates the module is to be used by the WebConnect.
        /// </summary>
        UsedByWebConnect = 1L << 23,
        /// <summary>
        /// Indicates the module is to be used by the WebTrader
        /// </summary>
        UsedByWebTrader = 1L << 24,
        /// <summary>
        /// Performance optimization for modules that do not use the BROWSER-API
        /// </summary>
        MayLaunchExternalBrowser = 1L << 25,
        /// <summary>
        /// Bit 26.
        /// </summary>
        IsToolbar = 1L << 26,

        /// <summary>
        /// Bit 27.
        /// </summary>
        ForceRestart = 1L << 27,

        /// <summary>
        /// Bit 28.
        /// </summary>
        HasResourceSatelliteAssemblies = 1L << 28,

        /// <summary>
        /// The module is mandatory and is updated silently.
        /// </summary>
        Required = 1L << 29,
        /// <summary>
        /// The module will be forced to be re-downloaded on app startup.
        /// </summary>
        ForceDownload = 1L << 30,

        /// <summary>
        /// Prevents last version of module from doing backwards compatibility of settings
        /// </summary>
        NotToBeUsedForBackwardsCompatibility = 1L << 31,

        /// <summary>
        /// Used in Web modules to indicate to the WPFShell to use the native toolbar.
        /// </summary>
        WebModuleUsesNativeToolbar = 1L << 32,
        /// <summary>
        /// Forces the usage of AccountBaseUrl to locate the html path.
        /// </summary>
        UseAccountBaseUrl = 1L << 35,

        // Names the callers use for the attributes above.
        IsGlobalSingleton = Singleton,
        SingleObject = Singleton,
        CS_CM_TV_MUSTEXIST = MustExist,
        Visible = VisibleOnUserCreate,
        NotifyOnHide = UserCanHide,
        Hidden = Windowless,
        OA_CS_SHLM_NODOCK = Windowless,
        VisibleAtStartup = VisibleOnAppCreate,
        _32 = UseHTTPS,
        DoesNotAccessEntitlements = UseUserSessionCookieSuppressSensitiveParms,
        Transient = NoPersist,
        ReuseExistingInstance = OnePerView,
        OA_CS_SHLM_REUSE = OnePerView,
        Secure = UseHelpUrl,
        Floatable = UserCanDock,
        DocumentCapable = UserCanDocument,
        Dialog = IsDialog,
        ONETICK_CS_DIALOG = IsDialog,
        Modal = IsDialog,
        AudienceFirm = VisibleOnUserCreate,
        CS_CM_TV_AUTOLAUNCH = AutoStart,
        LaunchOnStartup = AutoStart,
        ONETICK_CS_PREMIUMSKIPDLGSTRT = AutoStartSkip,
        ExcludeFromRestart = AutoStartSkip,
        AllowSkipAtRestart = AutoStartSkip,
        IntegratedModule = UsedByClientStation,
        UseBrowserInterface = MayLaunchExternalBrowser,
        FrameworkWithModuleMessageHandling = IsToolbar,
        SatelliteResourcesMustBeIndependentFile = HasResourceSatelliteAssemblies,
        MustUpdate = Required,
        WebFramework = WebModuleUsesNativeToolbar,
        CustomSettingCategory0 = UseAccountBaseUrl,

        // Further attributes, on the bits left free.
        IsSingletonHolder = 1L << 33,
        LocalShellCommand = 1L << 34,
        RealUrl = 1L << 36,
        XmlUrl = 1L << 37,
        DirectLogin = 1L << 38,
        CustomSettingCategory1 = 1L << 39,
        Audible = 1L << 40,
        UseSystemLanguage = 1L << 41,
        StayOnTop = 1L << 42,
        ShowInToolMenu = 1L << 43,
        ShowInModulesList = 1L << 44,
        OpenInNewTabOnOrderModuleClick = 1L << 45,
        NonMoleculePlugin = 1L << 46,
        NonCriticalOnClosure = 1L << 47,
        IsWebModule = 1L << 48,
        IsTradingTicket = 1L << 49,
        IsSingleSignOnObject = 1L << 50,
        IsDownloadableModule = 1L << 51,
        IgnoreDataBroadcast = 1L << 52,
        HideClose = 1L << 53,
        FromClient = 1L << 54,
        DisplayedDuringClientSignon = 1L << 55,
        ChangeAsAdmin = 1L << 56,
        CannotCloseWorkspace = 1L << 57,
        AggregateMode = 1L << 58,
    }
}
