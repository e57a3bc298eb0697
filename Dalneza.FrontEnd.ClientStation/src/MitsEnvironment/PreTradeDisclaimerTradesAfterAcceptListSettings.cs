/*
 * Keeps a string-to-integer dictionary as one settings section, which the base class reads from
 * and writes to a named registry subkey through the overrides below.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace Dalneza.FrontEnd.ClientStation.MitsEnvironment
{
	public class PreTradeDisclaimerTradesAfterAcceptListSettings : MitsEnvironmentSettingsBase
	{
		public Dictionary<string, int> PreTradeDisclaimerTradesAfterAccept { get; set; }

		public PreTradeDisclaimerTradesAfterAcceptListSettings(RegistryHelper registryHelper, string targetRegistrySubKey)
			: base(registryHelper, targetRegistrySubKey)
		{
			// Starts empty; GetSettingsCore and SetSettingsCore both hand this same instance to
			// RegistryHelper.
			PreTradeDisclaimerTradesAfterAccept = new Dictionary<string, int>();
		}

		protected override string GetSettingsSubkeyName()
		{
			return "Pre Trade Disclaimer Trade After Accept List";
		}

		protected override void GetSettingsCore(RegistryKey settingsSubkey)
		{
			RegistryHelper.GetDictionary<int>(settingsSubkey, PreTradeDisclaimerTradesAfterAccept);
		}

		protected override void InitializeOnFallback()
		{
			// Replaces the dictionary with a new empty one instead of keeping entries that were
			// read before the fallback.
			PreTradeDisclaimerTradesAfterAccept = new Dictionary<string, int>();
		}

		protected override void SetSettingsCore(RegistryKey settingsSubkey)
		{
			RegistryHelper.SetDictionary<int>(settingsSubkey, PreTradeDisclaimerTradesAfterAccept);
		}
	}
}
