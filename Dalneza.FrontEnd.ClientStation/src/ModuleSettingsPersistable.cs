/*
 * Wraps one ModuleSettings object and exposes it through typed getters and setters keyed by id.
 * Every read goes through the private Get<T>, and every write goes straight to SetData, so a value
 * may be read with a different type than it was stored with. SetModuleSettings swaps the wrapped
 * object, and GetModuleSettings returns it by reference, so later writes land in the object a
 * caller already holds until the next swap.
 */
using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Reads and writes the values of a <see cref="ModuleSettings"/> for the modules and settings
    /// pages, which persist their state through <see cref="IPersistedDataSetter"/> and read it back
    /// through <see cref="IPersistedDataGetter"/>. A value read with another numeric type than it was
    /// written with is converted; a missing or unconvertible value gives the default.
    /// </summary>
    public class ModuleSettingsPersistable : IPersistedDataGetter, IPersistedDataSetter
    {
        private ModuleSettings _settings = new ModuleSettings();

        public void SetModuleSettings(ModuleSettings settings)
        {
            // A null argument becomes an empty collection, so _settings is never null and the
            // other members need no null checks.
            _settings = settings ?? new ModuleSettings();
        }

        public ModuleSettings GetModuleSettings()
        {
            return _settings;
        }

        public bool HasValues()
        {
            return _settings.Count > 0;
        }

        #region IPersistedDataGetter

        public bool GetValue(string id, bool defaultValue) { return Get(id, defaultValue); }
        public bool? GetValue(string id, bool? defaultValue) { return Get(id, defaultValue); }
        public DateTime GetValue(string id, DateTime defaultValue) { return Get(id, defaultValue); }
        public double GetValue(string id, double defaultValue) { return Get(id, defaultValue); }
        public int GetValue(string id, int defaultValue) { return Get(id, defaultValue); }
        public long GetValue(string id, long defaultValue) { return Get(id, defaultValue); }
        public string GetValue(string id, string defaultValue) { return Get(id, defaultValue); }
        /// <summary>
        /// A missing id gives null here.
        /// </summary>
        public string GetValue(string id) { return Get(id, (string)null); }
        public InstrumentPersistData GetValue(string id, InstrumentPersistData defaultValue) { return Get(id, defaultValue); }
        public ContractParameters GetValue(string id, ContractParameters defaultValue) { return Get(id, defaultValue); }
        public bool[] GetValue(string id, bool[] defaultValues) { return Get(id, defaultValues); }
        public DateTime[] GetValue(string id, DateTime[] defaultValues) { return Get(id, defaultValues); }
        public double[] GetValue(string id, double[] defaultValues) { return Get(id, defaultValues); }
        public int[] GetValue(string id, int[] defaultValues) { return Get(id, defaultValues); }
        public long[] GetValue(string id, long[] defaultValues) { return Get(id, defaultValues); }
        public string[] GetValue(string id, string[] defaultValues) { return Get(id, defaultValues); }

        /// <summary>
        /// Enums are stored by name, so that values still read after members are added.
        /// </summary>
        public T GetEnumValue<T>(string id, T defaultValue) where T : struct
        {
            var text = _settings.GetData(id) as string;
            T value;
            // Enum.TryParse also accepts a numeric string and, in this overload, is
            // case-sensitive; any other text gives the default.
            if (text != null && Enum.TryParse(text, out value))
                return value;
            return defaultValue;
        }

        #endregion

        #region IPersistedDataSetter

        public void SetValue(string id, bool newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, bool? newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, DateTime newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, double newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, int newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, long newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, string newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, InstrumentPersistData newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, ContractParameters newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, bool[] newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, DateTime[] newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, double[] newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, int[] newValues) { _settings.SetData(id, newValues); }
        public void SetValue(string id, long[] newValue) { _settings.SetData(id, newValue); }
        public void SetValue(string id, string[] newValue) { _settings.SetData(id, newValue); }

        public void SetEnumValue<T>(string id, T newValue) where T : struct
        {
            // ToString writes the member name, the number when the value has no named member, or
            // comma-separated names for a combination of a [Flags] enum.
            _settings.SetData(id, newValue.ToString());
        }

        #endregion

        private T Get<T>(string id, T defaultValue)
        {
            object value = _settings.GetData(id);
            // An exact type match is returned as is, including a boxed bool read as bool?.
            if (value is T)
                return (T)value;

            // A nullable target converts to its underlying type; for int? the target is int.
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // Only primitive targets are converted, so string, DateTime, arrays and the persist
            // data types get the default unless the stored value already has that type. Example: a
            // stored int 5 read as double gives 5.0; a stored double 2.7 read as int gives 3,
            // because Convert rounds; a stored string "12" read as int gives 12.
            if (value is IConvertible && type.IsPrimitive)
            {
                try
                {
                    return (T)Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    return defaultValue;
                }
            }
            return defaultValue;
        }
    }
}
