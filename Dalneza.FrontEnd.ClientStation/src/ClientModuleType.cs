namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Kind of a module item in the server's module list (ModuleInfo.ModuleType).
    /// </summary>
    public enum ClientModuleType
    {
        Unknown = 0,
        /// <summary>Executables.</summary>
        Executable = 1,
        /// <summary>.NET assemblies.</summary>
        SharedAssembly = 2,
        /// <summary>Shell modules.</summary>
        Module = 3,
        /// <summary>Internet pages.</summary>
        Url = 4,
        Web = Url,
        WebIE = 6,
        WebClient = 7,
        WebBrowser = 8,
        Resource = 9,
        /// <summary>Satellite (language) resource files.</summary>
        StationResources = 10,
        SatteliteResourceModule = 11,
        /// <summary>Files in application folders, e.g. DefaultBond.cst.</summary>
        File = 12,
        /// <summary>Cache files.</summary>
        FileCache = 13,
        CustomData = 14,
        CustomDataAccessClient = 15,
        Schema = 16,
        PartnerResources = 17,
        PartnerSettings = 18,
        CSSessionService = 19,
        Plugin = 20,
        SettingsPlugin = 21,
        Managed = 22,
        Managed2 = 23,
        StaticDockable = 24,
        StaticDialog = 25,
        Dialog = 26,
        Window = 27,
        DesktopClient = 28,
        ClientStation = 29,
        Custom = 30,
        HardwareDriver = 31,
        Multileg = 32,
        Protective = 33
    }
}
