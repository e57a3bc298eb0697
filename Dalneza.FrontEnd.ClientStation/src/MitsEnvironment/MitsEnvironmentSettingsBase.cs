/*
 * Reads and writes a group of settings kept in the registry under "MITS Environment Settings",
 * then TargetRegistrySubKey, then a subkey named by the derived class. GetAllSettings opens that
 * path and passes the innermost key to GetSettingsCore, or calls InitializeOnFallback if any level
 * is missing. SetAllSettings creates any missing level and passes the key to SetSettingsCore.
 */
using Microsoft.Win32;
using System;

namespace Dalneza.FrontEnd.ClientStation.MitsEnvironment
{
    public class MitsEnvironmentSettingsBase
    {
        public string TargetRegistrySubKey { get; private set; }

        public RegistryHelper RegistryHelperEngine { get; private set; }

        public MitsEnvironmentSettingsBase(RegistryHelper registryHelper, string targetRegistrySubKey)
        {
            this.RegistryHelperEngine = registryHelper;

            this.TargetRegistrySubKey = targetRegistrySubKey;
        }

        /// <summary>
        /// Returns true once the sender key opens, even if the settings subkey beneath it is
        /// missing, and never calls GetSettingsSubkeyName.
        /// </summary>
        public bool SettingsExist()
        {
            using (RegistryKey settingsRoot = this.RegistryHelperEngine.OpenApplicationUserSubKey("MITS Environment Settings"))
            {
                if (settingsRoot == null)
                {
                    return false;
                }

                using (RegistryKey settingsBySender = settingsRoot.OpenSubKey(this.TargetRegistrySubKey))
                {
                    if (settingsBySender == null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void GetAllSettings()
        {
            // A flag is used instead of calling InitializeOnFallback inside the using blocks, so
            // the hook runs only after every opened key is disposed.
            bool fallback = false;
            using (RegistryKey settingsRoot = this.RegistryHelperEngine.OpenApplicationUserSubKey("MITS Environment Settings"))
            {
                if (settingsRoot == null)
                {
                    fallback = true;
                }
                else
                {
                    using (RegistryKey settingsBySender = settingsRoot.OpenSubKey(this.TargetRegistrySubKey))
                    {
                        if (settingsBySender == null)
                        {
                            fallback = true;
                        }
                        else
                        {
                            // Reached only when both outer keys exist, so the throwing base
                            // GetSettingsSubkeyName goes unnoticed here until they do.
                            using (RegistryKey settings = settingsBySender.OpenSubKey(this.GetSettingsSubkeyName()))
                            {
                                if (settings == null)
                                {
                                    fallback = true;
                                }
                                else
                                {
                                    this.GetSettingsCore(settings);
                                }
                            }
                        }
                    }
                }
            }

            if (fallback)
            {
                this.InitializeOnFallback();
            }
        }

        /// <summary>
        /// Builds the whole path on a first save, so a later GetAllSettings finds it.
        /// </summary>
        public void SetAllSettings()
        {
            using (RegistryKey settingsRoot = this.RegistryHelperEngine.CreateApplicationUserSubKey("MITS Environment Settings"))
            {
                using (RegistryKey settingsBySender = settingsRoot.CreateSubKey(this.TargetRegistrySubKey))
                {
                    using (RegistryKey settings = settingsBySender.CreateSubKey(this.GetSettingsSubkeyName()))
                    {
                        this.SetSettingsCore(settings);
                    }
                }
            }
        }

        /// <summary>
        /// Subclasses must override this before SetAllSettings can succeed.
        /// </summary>
        protected virtual string GetSettingsSubkeyName()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// The hooks do nothing by default, so a subclass that skips one loads or saves no values.
        /// </summary>
        protected virtual void GetSettingsCore(RegistryKey settingsSubkey) { }
        protected virtual void InitializeOnFallback() { }
        protected virtual void SetSettingsCore(RegistryKey settingsSubkey) { }
    }
}
