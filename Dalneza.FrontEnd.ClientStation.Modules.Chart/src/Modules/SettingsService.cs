using System.Reflection;
using Dalneza.FrontEnd.NETChart.ChartControl;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Saves the chart settings into the module's persisted data and reads them back. Each public
    /// property of ChartSettings (a string, int or bool) is stored under its own name.
    /// </summary>
    public abstract class SettingsService
    {
        public static void PersistChartSetting(IPersistedDataSetter data, CS2ChartSettings settings)
        {
            foreach (PropertyInfo property in typeof(ChartSettings).GetProperties())
            {
                object value = property.GetValue(settings.ChartSettings, null);
                if (value is int)
                {
                    data.SetValue(property.Name, (int)value);
                }
                else if (value is bool)
                {
                    data.SetValue(property.Name, (bool)value);
                }
                else if (value is string)
                {
                    data.SetValue(property.Name, (string)value);
                }
            }
        }

        /// <summary>
        /// Sets each property found in <paramref name="data"/>; properties it lacks keep their values.
        /// </summary>
        public static void RestoreChartSetting(IPersistedDataGetter data, CS2ChartSettings settings)
        {
            foreach (PropertyInfo property in typeof(ChartSettings).GetProperties())
            {
                string value = data.GetValue(property.Name);
                if (value == null || !property.CanWrite)
                {
                    continue;
                }
                if (property.PropertyType == typeof(int))
                {
                    property.SetValue(settings.ChartSettings, data.GetValue(property.Name, 0), null);
                }
                else if (property.PropertyType == typeof(bool))
                {
                    property.SetValue(settings.ChartSettings, data.GetValue(property.Name, false), null);
                }
                else
                {
                    property.SetValue(settings.ChartSettings, value, null);
                }
            }
        }
    }
}
