/*
 * Keeps per-module web settings in memory and ties them to the settings store. Initialize
 * registers the service under the WebModuleSettings node, and ReadXml and WriteXml are where
 * settings are loaded and saved. SetSetting sets HasChanges and raises SettingsChanged, and
 * WriteXml clears HasChanges. ReadXml replaces the whole dictionary, falling back to an empty one
 * on a null reader, an unsuccessful read or an exception, and raises SettingsChanged in every
 * case. Dispose unregisters the service and drops event handlers and the shell.
 */
using System;
using System.Xml;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;

namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
public class WebModuleSettingsStoreService : IWebModuleSettingsProvider, IClientStationService, IDisposable, ISettingsStoreConsumer
{
    /// <summary>
    /// Swapped for a new instance on each ReadXml rather than changed in place.
    /// </summary>
    private ISerializableWebModuleSettingsDictionary _settings;
    private ISettingsStore _settingsStoreService;

    private IShell Shell { get; set; }

    public event EventHandler SettingsChanged;
    private void OnSettingsChanged()
    {
        SettingsChanged.SafeInvoke(this, EventArgs.Empty);
    }

    public void SetSetting(string moduleName, string data)
    {
        // Adds the module or overwrites its earlier value.
        _settings[moduleName] = data;
        HasChanges = true;
        OnSettingsChanged();
    }

    public string GetSetting(string moduleName)
    {
        // An unknown module yields an empty string rather than null, so callers can't tell a
        // missing setting from one stored as empty.
        if (_settings.ContainsKey(moduleName))
        {
            return _settings[moduleName];
        }

        return string.Empty;
    }

    public WebModuleSettingsStoreService()
    {
        _settings = CreateSerializableDictionary();
    }


    public void Dispose()
    {
        SettingsChanged = null;
        if (_settingsStoreService != null)
        {
            _settingsStoreService.UnRegister(SettingsNode.WebModuleSettings);
        }
        Shell = null;
    }

    public bool HasChanges { get; private set; }

    public void ReadXml(XmlReader reader)
    {
        if (reader == null)
        {
            _settings = CreateSerializableDictionary();
        }
        else
        {
            try
            {
                // Reads into a fresh dictionary so that a failed read is dropped and never becomes
                // the live settings.
                ISerializableWebModuleSettingsDictionary wdict = CreateSerializableDictionary();
                bool success = wdict.ReadXml(reader);
                if (success)
                {
                    _settings = wdict;
                }
                else
                {
                    _settings = CreateSerializableDictionary();
                }
            }
            catch (Exception ex)
            {
                ClientStation.Log.Warn("Failed to load web module settings from settings file", ex);
                _settings = CreateSerializableDictionary();
                UserMessage.Error(Strings.ErrorKeybindingLoadFailed);
            }

        }
        // Raised after every branch, including the fallback to empty settings.
        OnSettingsChanged();
    }

    /// <summary>
    /// Virtual so that a subclass can supply a different dictionary implementation.
    /// </summary>
    protected virtual
        ISerializableWebModuleSettingsDictionary
        CreateSerializableDictionary()
    {
        return new SerializableWebModuleSettingsDictionary();
    }

    public void WriteXml(XmlWriter writer)
    {
        _settings.WriteXml(writer);
        // Cleared only after the write returns, so HasChanges stays true if writing throws.
        HasChanges = false;
    }

    public void RegisterServices(IClientStationServices services)
    {

    }

    public void Initialize(IShell shell)
    {
        // A second Initialize call does nothing.
        if (Shell != null)
        {
            return;
        }

        Shell = shell;
        if (Shell.Services != null)
        {
            _settingsStoreService = Shell.Services.GetService<ISettingsStore>();
        }

        // Without the store nothing is registered, so settings are neither loaded nor saved and
        // exist only in memory.
        if (_settingsStoreService == null)
        {
            // This should never happen
            ClientStation.Log.Warn(
                    "WebModuleSettingsStoreService.Initialize: Unexpected: Could not get ISettingsStore service.");
            return;
        }

        _settingsStoreService.Register(SettingsNode.WebModuleSettings, this);
    }

}
}
