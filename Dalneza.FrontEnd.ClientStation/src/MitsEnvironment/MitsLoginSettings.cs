/*
 * Maps one environment's login name, password and the two password-storage switches to the login
 * settings subkey. Both reading and writing tie the password to AllowStoredPassword and
 * RememberPassword: it is read only when both flags hold, and it is removed on save otherwise.
 */
using Microsoft.Win32;

namespace Dalneza.FrontEnd.ClientStation.MitsEnvironment
{
    /// <summary>
    /// The login of one trading environment; the password is kept only while storing it is allowed
    /// and wanted.
    /// </summary>
    public class MitsLoginSettings : MitsEnvironmentSettingsBase
    {
        public MitsLoginSettings(RegistryHelper registryHelper, string targetRegistrySubKey)
            : base(registryHelper, targetRegistrySubKey)
        {
            InitializeOnFallback();
        }

        public bool AllowStoredPassword { get; set; }
        public bool RememberPassword { get; set; }
        public string Login { get; set; }
        public string Pwd { get; set; }

        protected override string GetSettingsSubkeyName()
        {
            return RegistryConstants.LoginSettings;
        }

        protected override void GetSettingsCore(RegistryKey settingsSubkey)
        {
            AllowStoredPassword = RegistryHelper.GetBooleanSetting(settingsSubkey, RegistryConstants.AllowStoredPassword, Settings.Constants.DefaultAllowStoredPassword);
            // Short-circuits: when storing is not allowed, the stored flag is not read and
            // RememberPassword is false. Example: allow false with a stored flag of true gives
            // RememberPassword false and the default password.
            RememberPassword = AllowStoredPassword && RegistryHelper.GetBooleanSetting(settingsSubkey, RegistryConstants.StorePassword, Settings.Constants.DefaultStorePassword);
            Login = RegistryHelper.GetStringSetting(settingsSubkey, RegistryConstants.Login, Settings.Constants.DefaultUserLoginId);
            // GetPasswordSetting is given both value names; a null result also falls back to the
            // default password.
            Pwd = RememberPassword
                ? RegistryHelper.GetPasswordSetting(settingsSubkey, RegistryConstants.Password2, RegistryConstants.Password) ?? Settings.Constants.DefaultPassword
                : Settings.Constants.DefaultPassword;
        }

        protected override void InitializeOnFallback()
        {
            AllowStoredPassword = Settings.Constants.DefaultAllowStoredPassword;
            RememberPassword = Settings.Constants.DefaultStorePassword;
            Login = Settings.Constants.DefaultUserLoginId;
            Pwd = Settings.Constants.DefaultPassword;
        }

        protected override void SetSettingsCore(RegistryKey settingsSubkey)
        {
            RegistryHelper.SetBooleanSetting(settingsSubkey, RegistryConstants.AllowStoredPassword, AllowStoredPassword);
            RegistryHelper.SetBooleanSetting(settingsSubkey, RegistryConstants.StorePassword, RememberPassword);
            RegistryHelper.SetStringSetting(settingsSubkey, RegistryConstants.Login, Login ?? string.Empty);
            // Both flags are checked again here because their setters are public and may have
            // changed since the read.
            if (AllowStoredPassword && RememberPassword)
            {
                RegistryHelper.SetPassWordSetting(settingsSubkey, Pwd ?? string.Empty, RegistryConstants.Password2, RegistryConstants.Password);
            }
            else
            {
                // Removes both password value names. Passing false makes an already absent value
                // no error, so repeated saves without a password succeed.
                settingsSubkey.DeleteValue(RegistryConstants.Password2, false);
                settingsSubkey.DeleteValue(RegistryConstants.Password, false);
            }
        }
    }
}
