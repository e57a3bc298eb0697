using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Reads and writes typed values by id in a ModuleSettings, the form in which module state and
    /// options page defaults are stored. A value read back under another type than it was written
    /// with gives the default.
    /// </summary>
    public class ModuleSettingsPersistable : IPersistedDataGetter, IPersistedDataSetter
    {
        private ModuleSettings _settings = new ModuleSettings();

        /// <summary>
        /// Later writes go to the given settings.
        /// </summary>
        public void SetModuleSettings(ModuleSettings settings)
        {
            _settings = settings;
        }

        public ModuleSettings GetModuleSettings()
        {
            return _settings;
        }

        private T Get<T>(string id, T defaultValue)
        {
            var value = _settings.GetData(id);
            return value is T ? (T)value : defaultValue;
        }

        #region IPersistedDataGetter members

        public bool HasValues()
        {
            return _settings.Count > 0;
        }

        public bool GetValue(string id, bool defaultValue) { return Get(id, defaultValue); }
        public bool? GetValue(string id, bool? defaultValue) { return Get(id, defaultValue); }
        public System.DateTime GetValue(string id, System.DateTime defaultValue) { return Get(id, defaultValue); }
        public double GetValue(string id, double defaultValue) { return Get(id, defaultValue); }
        public int GetValue(string id, int defaultValue) { return Get(id, defaultValue); }
        public long GetValue(string id, long defaultValue) { return Get(id, defaultValue); }
        public string GetValue(string id, string defaultValue) { return Get(id, defaultValue); }
        public string GetValue(string id) { return Get(id, (string)null); }
        public InstrumentPersistData GetValue(string id, InstrumentPersistData defaultValue) { return Get(id, defaultValue); }
        public ContractParameters GetValue(string id, ContractParameters defaultValue) { return Get(id, defaultValue); }

        public bool[] GetValue(string id, bool[] defaultValues) { return Get(id, defaultValues); }
        public System.DateTime[] GetValue(string id, System.DateTime[] defaultValues) { return Get(id, defaultValues); }
        public double[] GetValue(string id, double[] defaultValues) { return Get(id, defaultValues); }
        public int[] GetValue(string id, int[] defaultValues) { return Get(id, defaultValues); }
        public long[] GetValue(string id, long[] defaultValues) { return Get(id, defaultValues); }
        public string[] GetValue(string id, string[] defaultValues) { return Get(id, defaultValues); }

        public T GetEnumValue<T>(string id, T defaultValue)
            where T : struct
        {
            return Get(id, defaultValue);
        }

        #endregion

        #region IPersistedDataSetter members

        public void SetValue(string id, bool newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, bool? newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, System.DateTime newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, double newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, int newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, long newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, string newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, InstrumentPersistData newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, ContractParameters newValue) { _settings.SetData(id, newValue); }

        public void SetValue(string id, bool[] newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, System.DateTime[] newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, double[] newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, int[] newValues) { _settings.SetData(id, newValues); }
        public void SetValue(string id, long[] newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, string[] newValue) { _settings.SetData(id, newValue); }

        public void SetEnumValue<T>(string id, T newValue)
            where T : struct
        {
            _settings.SetData(id, newValue);
        }

        #endregion
    }
}
