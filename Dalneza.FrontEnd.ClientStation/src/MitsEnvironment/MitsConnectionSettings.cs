/*
 * Maps the connection settings of one trading environment to values in that environment's
 * connection settings subkey. The constructor applies the defaults first. GetSettingsCore then
 * replaces them from an open subkey, and SetSettingsCore writes every property back, turning nulls
 * into empty strings.
 */
using Microsoft.Win32;

namespace Dalneza.FrontEnd.ClientStation.MitsEnvironment
{
    /// <summary>
    /// The connection settings of one trading environment. A help URL or "show as" that was never
    /// stored reads as null.
    /// </summary>
    public class MitsConnectionSettings : MitsEnvironmentSettingsBase
    {
        public MitsConnectionSettings(RegistryHelper registryHelper, string targetRegistrySubKey)
            : base(registryHelper, targetRegistrySubKey)
        {
            InitializeOnFallback();
        }

        public string Host { get; set; }
        public int LastReleaseNoteId { get; set; }
        public string HelpUrl { get; set; }
        public string ShowAs { get; set; }
        public string AuthenticationServiceUrl { get; set; }

        protected override string GetSettingsSubkeyName()
        {
            return RegistryConstants.ConnectionSettings;
        }

        protected override void GetSettingsCore(RegistryKey settingsSubkey)
        {
            // Host and AuthenticationServiceUrl default to an empty string, never null, when the
            // value is absent.
            Host = RegistryHelper.GetStringSetting(settingsSubkey, RegistryConstants.Host, string.Empty);
            LastReleaseNoteId = RegistryHelper.GetIntegerSetting(settingsSubkey, RegistryConstants.LastReleaseNoteId, Settings.Constants.DefaultReleaseNoteId);
            // HelpUrl and ShowAs are read raw so that an absent value stays null; a value stored
            // with a non-string registry type also reads as null.
            HelpUrl = settingsSubkey.GetValue(RegistryConstants.HelpUrl) as string;
            ShowAs = settingsSubkey.GetValue(RegistryConstants.ShowAs) as string;
            AuthenticationServiceUrl = RegistryHelper.GetStringSetting(settingsSubkey, RegistryConstants.AuthenticationServiceUrl, string.Empty);
        }

        protected override void InitializeOnFallback()
        {
            Host = string.Empty;
            LastReleaseNoteId = Settings.Constants.DefaultReleaseNoteId;
            HelpUrl = null;
            ShowAs = null;
            AuthenticationServiceUrl = string.Empty;
        }

        protected override void SetSettingsCore(RegistryKey settingsSubkey)
        {
            RegistryHelper.SetStringSetting(settingsSubkey, RegistryConstants.Host, Host ?? string.Empty);
            RegistryHelper.SetIntegerSetting(settingsSubkey, RegistryConstants.LastReleaseNoteId, LastReleaseNoteId);
            // Null is written as an empty string rather than left out, unlike the partner resource
            // in the application settings.
            RegistryHelper.SetStringSetting(settingsSubkey, RegistryConstants.HelpUrl, HelpUrl ?? string.Empty);
            RegistryHelper.SetStringSetting(settingsSubkey, RegistryConstants.ShowAs, ShowAs ?? string.Empty);
            RegistryHelper.SetStringSetting(settingsSubkey, RegistryConstants.AuthenticationServiceUrl, AuthenticationServiceUrl ?? string.Empty);
        }
    }
}
