/*
 * Exposes the module's application-scoped settings through one shared instance, created once and
 * wrapped with ApplicationSettingsBase.Synchronized. The only setting is a web service URL, read
 * by key from the settings store, which falls back to the default-value attribute when nothing is
 * configured.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.1.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        /// <summary>
        /// The Synchronized wrapper lets the single shared instance be read from several threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Every call returns the same synchronized instance.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Application-scoped, so the property has only a getter and cannot be saved back through
        /// this class.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://alerts-server.example/ManagementService.asmx")]
        public string PriceAlerter_ManagementService_ManagementService {
            get {
                // The indexer key must match the property name exactly.
                return ((string)(this["PriceAlerter_ManagementService_ManagementService"]));
            }
        }
    }
}
