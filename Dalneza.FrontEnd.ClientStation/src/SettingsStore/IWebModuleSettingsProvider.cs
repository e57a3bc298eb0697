/*
 * Exposes string settings keyed by module name, plus a SettingsChanged event for listeners.
 */
namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
    using System;

    public interface IWebModuleSettingsProvider
    {
        event EventHandler SettingsChanged;

        void SetSetting(string moduleName, string data);

        string GetSetting(string moduleName);
    }
}
