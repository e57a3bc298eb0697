/*
 * Holds a map of module names to skip flags, and supplies the overridden hooks through which the
 * base class names the registry subkey, reads the map into the current instance, writes it back,
 * and falls back to an empty map.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace Dalneza.FrontEnd.ClientStation.MitsEnvironment
{
	/// <summary>
	/// The modules whose automatic start the user chose to skip, persisted in the
	/// registry.
	/// </summary>
	public class AutoStartSkipListSettings : MitsEnvironmentSettingsBase
	{
		public Dictionary<string, bool> AutoStartSkips { get; set; }

		public AutoStartSkipListSettings(RegistryHelper registryHelper, string targetRegistrySubKey)
			: base(registryHelper, targetRegistrySubKey)
		{
			AutoStartSkips = new Dictionary<string, bool>();
		}

		protected override string GetSettingsSubkeyName()
		{
			return RegistryConstants.AutoStartSkipList;
		}

		protected override void GetSettingsCore(RegistryKey settingsSubkey)
		{
			// The existing AutoStartSkips instance is passed in rather than replaced by a returned
			// dictionary.
			RegistryHelper.GetDictionary<bool>(settingsSubkey, AutoStartSkips);
		}

		protected override void InitializeOnFallback()
		{
			// Swaps in a new empty map, dropping any entries the instance held before.
			AutoStartSkips = new Dictionary<string, bool>();
		}

		protected override void SetSettingsCore(RegistryKey settingsSubkey)
		{
			RegistryHelper.SetDictionary<bool>(settingsSubkey, AutoStartSkips);
		}
	}
}
