using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The chart's default settings page: the chart options new charts start from.
    /// </summary>
    [OwnerModule(typeof(Chart))]
    public class ChartModuleSettings : SettingsControl
    {
        /// <summary>The stored defaults, set by the module host through reflection.</summary>
        public static IPersistedDataGetter PersistedData;

        /// <summary>The defaults as the user changed them on this page; cleared when the last chart closes.</summary>
        public static CS2ChartSettings UserChangedSettings;

        private readonly PropertyGrid _options = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false };
        private bool _hasChanged;

        public ChartModuleSettings()
        {
            Controls.Add(_options);
            _options.PropertyValueChanged += delegate
            {
                _hasChanged = true;
                RaiseSettingChangedEvent();
            };
        }

        public override void InitializeState(IPersistedDataGetter data)
        {
            if (UserChangedSettings == null)
            {
                UserChangedSettings = new CS2ChartSettings(null);
                if (data != null && data.HasValues())
                {
                    SettingsService.RestoreChartSetting(data, UserChangedSettings);
                }
            }
            _options.SelectedObject = UserChangedSettings.ChartSettings.options.GeneralSettings;
            _hasChanged = false;
        }

        public override bool HasChanged()
        {
            return _hasChanged;
        }

        public override void PersistState(IPersistedDataSetter data)
        {
            SettingsService.PersistChartSetting(data, UserChangedSettings);
            _hasChanged = false;
        }
    }
}
