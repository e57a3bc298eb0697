/*
 * Groups the five settings objects of one environment, all created for the same environment name,
 * and loads or saves them together. GetAllSettings and SetAllSettings walk the objects in a fixed
 * order and call the same method on each. The static DeleteEnvironment removes the environment's
 * whole subtree and does not touch any objects already loaded in memory.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.MitsEnvironment
{
    /// <summary>
    /// The settings kept per trading environment (server) under "MITS Environment Settings\&lt;server&gt;",
    /// so that switching the environment brings back that environment's settings.
    /// </summary>
    public class MitsEnvironmentSettings
    {
        public MitsEnvironmentSettings(RegistryHelper registryHelper, string environment)
        {
            // The environment name is passed to each object as its target subkey, so all five read
            // and write under the same environment.
            ApplicationSettingsClause = new MitsApplicationSettings(registryHelper, environment);
            ConnectionSettingsClause = new MitsConnectionSettings(registryHelper, environment);
            LoginSettingsClause = new MitsLoginSettings(registryHelper, environment);
            AutoStartSkipListSettingsClause = new AutoStartSkipListSettings(registryHelper, environment);
            PreTradeDisclaimerTradesAfterAcceptListSettingsClause = new PreTradeDisclaimerTradesAfterAcceptListSettings(registryHelper, environment);
        }

        public MitsApplicationSettings ApplicationSettingsClause { get; private set; }

        public MitsConnectionSettings ConnectionSettingsClause { get; private set; }

        public MitsLoginSettings LoginSettingsClause { get; private set; }

        public AutoStartSkipListSettings AutoStartSkipListSettingsClause { get; private set; }

        public PreTradeDisclaimerTradesAfterAcceptListSettings PreTradeDisclaimerTradesAfterAcceptListSettingsClause { get; private set; }

        public void GetAllSettings()
        {
            foreach (var clause in Clauses())
            {
                clause.GetAllSettings();
            }
        }

        public void SetAllSettings()
        {
            foreach (var clause in Clauses())
            {
                clause.SetAllSettings();
            }
        }

        /// <summary>
        /// Removes all settings kept for <paramref name="environment"/>.
        /// </summary>
        public static void DeleteEnvironment(RegistryHelper registryHelper, string environment)
        {
            using (var settingsRoot = registryHelper.OpenApplicationUserSubKey(RegistryConstants.MitsEnvironmentSettings))
            {
                // A missing settings root means nothing was ever stored, so there is nothing to
                // delete.
                if (settingsRoot != null)
                {
                    // Passing false makes a missing environment subkey a no-op instead of an
                    // exception.
                    settingsRoot.DeleteSubKeyTree(environment, false);
                }
            }
        }

        /// <summary>
        /// Builds a new array on every call. A settings object added to this class must also be
        /// listed here, or it will be neither loaded nor saved.
        /// </summary>
        private MitsEnvironmentSettingsBase[] Clauses()
        {
            return new MitsEnvironmentSettingsBase[]
            {
                ApplicationSettingsClause, ConnectionSettingsClause, LoginSettingsClause,
                AutoStartSkipListSettingsClause, PreTradeDisclaimerTradesAfterAcceptListSettingsClause
            };
        }
    }
}
