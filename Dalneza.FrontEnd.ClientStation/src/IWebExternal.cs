/*
 * Declares the calls that web pages hosted in the client can make on the object exposed to their
 * script. The interface is COM visible and dispatch-only, so script binds to these members by name
 * at run time. Renaming, removing or changing the parameters of a member therefore breaks pages
 * when they run rather than when the code compiles.
 */
using System.Runtime.InteropServices;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The object web pages inside the client reach as window.external.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebExternal
    {
        string GetPersistData(string name);
        bool IsModulePresent(string moduleName);
        void SetPersistData(string name, string data);
        void SetWebModuleSettings(string data);
        string GetWebModuleSettings();
        string ShowPrompt(string title, string message);
        bool ShowConfirm(string message);
        void ClearPersistData();
        void AcknowledgeSuspendResume();
        void RefreshHandled();
        bool IsClientStation2();
        void LaunchModule(string moduleName, string parameter, bool reuseExisting);
        bool ShowAutoStartSkipOption();
        bool GetAutoStartSkipValue();
        void SetAutoStartSkipValue(bool skipOnStartup);
        void CloseModule();
        void Notify(string eventType, string parameter);
        void ShowInstrumentContextMenu(string instrumentList, string listSeparator, string valuesSeparator, int x, int y, string menuFilterSetup);
        int GetTradableInstrumentTypes(string instrumentId, string instrumentOrContractType);
        int GetHeight();
        int GetWidth();
        bool SetSize(int width, int height, bool centerToParent);
        void DialogAccepted();
        void DialogRejected();
        void DialogDismissed();
    }
}
