/*
 * Holds the application-level settings of one trading environment and maps each property to a
 * value in that environment's application settings subkey. The constructor seeds every property
 * with its default, so an object that is never read still holds usable values. GetSettingsCore
 * fills the properties from an open subkey and falls back to each default where a value is
 * missing. SetSettingsCore writes them back under the same value names. InitializeOnFallback
 * applies the same defaults that the reads fall back to.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace Dalneza.FrontEnd.ClientStation.MitsEnvironment
{
    /// <summary>
    /// The application settings of one trading environment: workspace, partner, disclaimers, trading
    /// safety. A partner resource that was never stored reads as null.
    /// </summary>
    public class MitsApplicationSettings : MitsEnvironmentSettingsBase
    {
        public MitsApplicationSettings(RegistryHelper registryHelper, string targetRegistrySubKey)
            : base(registryHelper, targetRegistrySubKey)
        {
            // Without this call the properties would start at CLR defaults (null, 0, false,
            // DateTime.MinValue) rather than the settings defaults.
            InitializeOnFallback();
        }

        public string WorkspaceCurrent { get; set; }
        public string PartnerResource { get; set; }
        public int PartnerPlatformId { get; set; }
        public bool WLPDisclaimerFirstTimeOnly { get; set; }
        public bool WLPDisclaimerAlreadyShown { get; set; }
        public bool AutoEnableTrading { get; set; }
        public bool ShowTradingDisabledWarning { get; set; }
        public int TradeMakerDisclaimerAcceptedUser { get; set; }
        public DateTime TradeMakerDisclaimerLastAcceptedDate { get; set; }
        public bool ChatDisclaimerCollapsedByUser { get; set; }
        public TradingSafetyFlags TradingSafetySettings { get; set; }

        protected override string GetSettingsSubkeyName()
        {
            return RegistryConstants.ApplicationSettings;
        }

        protected override void GetSettingsCore(RegistryKey settingsSubkey)
        {
            WorkspaceCurrent = RegistryHelper.GetStringSetting(settingsSubkey, RegistryConstants.CurrentWorkspace, Settings.Constants.DefaultWorkspaceCurrent);
            // Read raw rather than through RegistryHelper, so that a missing value stays null; a
            // value stored with a non-string registry type also reads as null because of the as
            // cast.
            PartnerResource = settingsSubkey.GetValue(RegistryConstants.PartnerResource) as string;
            PartnerPlatformId = RegistryHelper.GetIntegerSetting(settingsSubkey, RegistryConstants.PartnerPlatformId, Settings.Constants.DefaultPartnerPlatformId);
            WLPDisclaimerFirstTimeOnly = RegistryHelper.GetBooleanSetting(settingsSubkey, RegistryConstants.WlpDisclaimerFirstTimeOnly, Settings.Constants.DefaultWlpDisclaimerFirstTimeOnly);
            WLPDisclaimerAlreadyShown = RegistryHelper.GetBooleanSetting(settingsSubkey, RegistryConstants.WlpDisclaimerAlreadyShown, Settings.Constants.DefaultWlpDisclaimerAlreadyShown);
            AutoEnableTrading = RegistryHelper.GetBooleanSetting(settingsSubkey, RegistryConstants.AutoEnableTrading, Settings.Constants.DefaultAutoEnableTrading);
            ShowTradingDisabledWarning = RegistryHelper.GetBooleanSetting(settingsSubkey, RegistryConstants.ShowTradingDisabledWarning, Settings.Constants.DefaultShowTradingDisabledWarning);
            TradeMakerDisclaimerAcceptedUser = RegistryHelper.GetIntegerSetting(settingsSubkey, RegistryConstants.TradeMakerDisclaimerAcceptedUser, Settings.Constants.DefaultTradeMakerDisclaimerAcceptedUser);
            DateTime acceptedDate;
            // A missing, non-string or unparsable value falls back to the default date.
            // SetSettingsCore writes the date with ToString(InvariantCulture), whose general
            // format has no fractional seconds, so a saved date comes back only to the second and
            // with an unspecified Kind.
            TradeMakerDisclaimerLastAcceptedDate = DateTime.TryParse(settingsSubkey.GetValue(RegistryConstants.TradeMakerDisclaimerLastAcceptedDate) as string,
                DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out acceptedDate) ? acceptedDate : Settings.Constants.DefaultTradeMakerDisclaimerLastAcceptedDate;
            ChatDisclaimerCollapsedByUser = RegistryHelper.GetBooleanSetting(settingsSubkey, RegistryConstants.ChatDisclaimerCollapsedByUser, Settings.Constants.DefaultChatDisclaimerCollapsedByUser);
            // The flags are stored as their int value and cast back, so any combination
            // round-trips bit for bit, including bits that no named member covers.
            TradingSafetySettings = (TradingSafetyFlags)RegistryHelper.GetIntegerSetting(settingsSubkey, RegistryConstants.TradingSafetySettings, (int)Settings.Constants.DefaultTradingSafetySettings);
        }

        protected override void InitializeOnFallback()
        {
            WorkspaceCurrent = Settings.Constants.DefaultWorkspaceCurrent;
            // Null matches what GetSettingsCore yields when the value is absent.
            PartnerResource = null;
            PartnerPlatformId = Settings.Constants.DefaultPartnerPlatformId;
            WLPDisclaimerFirstTimeOnly = Settings.Constants.DefaultWlpDisclaimerFirstTimeOnly;
            WLPDisclaimerAlreadyShown = Settings.Constants.DefaultWlpDisclaimerAlreadyShown;
            AutoEnableTrading = Settings.Constants.DefaultAutoEnableTrading;
            ShowTradingDisabledWarning = Settings.Constants.DefaultShowTradingDisabledWarning;
            TradeMakerDisclaimerAcceptedUser = Settings.Constants.DefaultTradeMakerDisclaimerAcceptedUser;
            TradeMakerDisclaimerLastAcceptedDate = Settings.Constants.DefaultTradeMakerDisclaimerLastAcceptedDate;
            ChatDisclaimerCollapsedByUser = Settings.Constants.DefaultChatDisclaimerCollapsedByUser;
            TradingSafetySettings = Settings.Constants.DefaultTradingSafetySettings;
        }

        protected override void SetSettingsCore(RegistryKey settingsSubkey)
        {
            // A null workspace is written as an empty string rather than skipped.
            RegistryHelper.SetStringSetting(settingsSubkey, RegistryConstants.CurrentWorkspace, WorkspaceCurrent ?? string.Empty);
            // Only a non-null resource is written. Saving with a null therefore leaves any earlier
            // stored value in place, and the next read returns that value.
            if (PartnerResource != null)
                RegistryHelper.SetStringSetting(settingsSubkey, RegistryConstants.PartnerResource, PartnerResource);
            RegistryHelper.SetIntegerSetting(settingsSubkey, RegistryConstants.PartnerPlatformId, PartnerPlatformId);
            RegistryHelper.SetBooleanSetting(settingsSubkey, RegistryConstants.WlpDisclaimerFirstTimeOnly, WLPDisclaimerFirstTimeOnly);
            RegistryHelper.SetBooleanSetting(settingsSubkey, RegistryConstants.WlpDisclaimerAlreadyShown, WLPDisclaimerAlreadyShown);
            RegistryHelper.SetBooleanSetting(settingsSubkey, RegistryConstants.AutoEnableTrading, AutoEnableTrading);
            RegistryHelper.SetBooleanSetting(settingsSubkey, RegistryConstants.ShowTradingDisabledWarning, ShowTradingDisabledWarning);
            RegistryHelper.SetIntegerSetting(settingsSubkey, RegistryConstants.TradeMakerDisclaimerAcceptedUser, TradeMakerDisclaimerAcceptedUser);
            // Written with the invariant culture to match the InvariantInfo parse in
            // GetSettingsCore; a culture-specific format could fail to parse, or parse into a
            // different date, on another machine's culture.
            RegistryHelper.SetStringSetting(settingsSubkey, RegistryConstants.TradeMakerDisclaimerLastAcceptedDate, TradeMakerDisclaimerLastAcceptedDate.ToString(CultureInfo.InvariantCulture));
            RegistryHelper.SetBooleanSetting(settingsSubkey, RegistryConstants.ChatDisclaimerCollapsedByUser, ChatDisclaimerCollapsedByUser);
            // The enum is written as its underlying int, mirroring the cast on read.
            RegistryHelper.SetIntegerSetting(settingsSubkey, RegistryConstants.TradingSafetySettings, (int)TradingSafetySettings);
        }
    }
}
