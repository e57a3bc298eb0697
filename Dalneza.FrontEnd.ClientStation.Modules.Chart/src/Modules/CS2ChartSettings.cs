/*
 * Keeps one chart's settings object and its list of instruments, and moves both between the chart
 * and a key/value persistence store. The constructor builds default settings from the current
 * theme and turns on InitializationMode, which mutes the HasChanged setter. ChangeInstrument
 * rebuilds the settings for a new primary instrument and keeps the existing options.
 * LoadChartSetting and SaveChartSetting use reflection over the settings object's public
 * properties, storing each one under its property name. They also read and write the instrument
 * list under indexed keys, so the two methods must keep the same key scheme. SetPointsQuantity
 * either applies a visible-point count to an end-of-day chart or records the chart's current count
 * in the options.
 */
using System;
using System.Drawing;
using Dalneza.FrontEnd.NETChart.ChartControl;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu.Commands.Parameters;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu.Menus;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;
using static Dalneza.FrontEnd.NETChart.ChartInterfaces.SharedStorage;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class CS2ChartSettings
    {
        #region private members

        /// <summary>
        /// The constructor sets this to true, and while it stays true the HasChanged setter returns
        /// at once: it neither changes the flag nor notifies the shell.
        /// </summary>
        public bool InitializationMode { get; set; }

        private InstrumentDataList _instruments;
        private ChartSettings _chartSettings;
        private Chart _chart;

        #endregion private members

        public ChartSettings ChartSettings
        {
            get
            {
                return _chartSettings;
            }

            set
            {
                _chartSettings = value;
            }
        }

        /// <summary>
        /// The getter gives the first list entry, or null when the list is missing or empty. The
        /// setter replaces the whole list with a new one-element list, so any secondary instruments
        /// are dropped, and a null value is stored as that single element.
        /// </summary>
        public InstrumentData PrimaryInstrument
        {
            get
            {
                if (_instruments != null && _instruments.Count>0)
                {
                    return _instruments[0];
                }
                return null;
            }
            set
            {
                _instruments = new InstrumentDataList();
                _instruments.Add(value);
            }
        }

        public InstrumentDataList Instruments
        {
            get
            {
                return _instruments;
            }
            set
            {
                _instruments = value;
            }
        }

        public CS2ChartSettings(Chart chart)
        {
            InitializationMode = true;
            _chart = chart;
            var forColor = ClientStation.Resources.GetColor(ColorType.Chart_HighlightColor);
            var isDarkTheme = ClientStation.Resources.ThemeStyle == ThemeStyle.Dark;
            // Default settings use the theme's highlight colour plus a dark-theme flag, so a chart
            // created under the dark theme starts with matching defaults.
            _chartSettings = new ChartSettings(forColor, isDarkTheme);
        }

        public void ChangeInstrument(InstrumentDataList instruments, int primaryIndex)
        {
            const int maxCount = 500;
            // The service builds the info array from the list with 500 as its count limit. The
            // result is then indexed with primaryIndex, so the primary entry is expected at the
            // same position it has in the list.
            InstrumentInfo[] infos = InstrumentsService.CreateInstrumentInfoArray(instruments, primaryIndex, maxCount);
            Options options = null;
            // Existing options go into the new settings so user choices survive an instrument
            // change; before any settings exist they are passed as null.
            if (_chartSettings != null)
            {
                options = _chartSettings.options;
            }
            var highlight = ClientStation.Resources.GetColor(ColorType.Chart_HighlightColor);
            var info = infos[primaryIndex];
            _chartSettings = new ChartSettings(info, options, highlight);
        }

        public bool HasChanged
        {
            get
            {
                // The getter reads through options and GeneralSettings without checks, so it needs
                // both to exist, unlike the setter, which checks each step.
                return _chartSettings.options.GeneralSettings.HasChanged;
            }
            set
            {
                if (InitializationMode)
                {
                    return;
                }
                if (_chartSettings != null &&
                    _chartSettings.options != null &&
                    _chartSettings.options.GeneralSettings != null)
                {
                    _chartSettings.options.GeneralSettings.HasChanged = value;
                }
                // Only a change to true notifies the shell with SetData; clearing the flag stays
                // silent.
                if (value && _chart != null)
                {
                    _chart.Shell.Notify(_chart, new NotifyEventArgs(ClientStationEvent.SetData));
                }
            }
        }

        internal void LoadChartSetting(IPersistedDataGetter data)
        {
            if (data == null || !data.HasValues())
            {
                return;
            }

            Type t = null;
            string key = null;

            // Each public property of the settings' runtime type is read under its own name. The
            // typed second argument (0, 0L, 0.0, false or null) picks the GetValue overload and
            // serves as the default.
            foreach (var propInfo in this._chartSettings.GetType().GetProperties())
            {
                try
                {
                    key = propInfo.Name;
                    t = propInfo.PropertyType;
                    if (t == typeof(string))
                    {
                        string str = data.GetValue(key);
                        propInfo.SetValue(_chartSettings, str, null);
                    }
                    else if (t == typeof(int))
                    {
                        propInfo.SetValue(_chartSettings, data.GetValue(key, 0), null);
                    }
                    else if (t == typeof(long))
                    {
                        propInfo.SetValue(_chartSettings, data.GetValue(key, 0L), null);
                    }
                    else if (t== typeof(double))
                    {
                        propInfo.SetValue(_chartSettings, data.GetValue(key, default(double)), null);
                    }
                    else if (t == typeof(bool))
                    {
                        propInfo.SetValue(_chartSettings, data.GetValue(key, false), null);
                    }
                    else if (t== typeof(InstrumentPersistData))
                    {
                        propInfo.SetValue(_chartSettings, data.GetValue(key, (InstrumentPersistData)null), null);
                    }
                    else
                    {
                        // A property of any other type ends the whole load, because only
                        // ArgumentException is caught below.
                        throw new NotSupportedException("The {0} type is not supported for persisting.");
                    }
                    // The highlight colour is reapplied after every property, so a stored value
                    // can never replace the current theme colour.
                    _chartSettings.options.HighlightColor = ClientStation.Resources.GetColor(ColorType.Chart_HighlightColor);
                }
                catch (ArgumentException exc)
                {
                    // An ArgumentException, such as SetValue on a property without a setter, is
                    // recorded in shared storage and then rethrown, so loading stops at that
                    // property.
                    SharedStorage.SetData(SharedStorageKey.OrderProfitLossException, exc);
                    throw exc;
                }
            }

            var il = new InstrumentDataList();
            int index = 0;
            // Instruments are resolved through the chart's shell, so without a chart the stored
            // list is not restored.
            if (_chart != null)
            {
                // Keys ChartInstrument0, ChartInstrument1 and so on are read until a lookup gives
                // an invalid instrument, with at most 256 keys. For example, with two saved
                // instruments indexes 0 and 1 resolve and the loop stops at 2.
                for (; index < 256; index++)
                {
                    InstrumentPersistData def = null;

                    var persistData = data.GetValue("ChartInstrument" + index, def);

                    var instr = this._chart.Shell.Instruments.GetInstrument(persistData);
                    if (!instr.IsValid)
                    {
                        break;
                    }

                    il.Add(instr);
                }

                // When nothing valid is found, the current list is kept instead of being replaced
                // by an empty one.
                if (il.Count > 0)
                {
                    this.Instruments = il;
                }
            }
        }

        /// <summary>
        /// Saves chart settings.
        /// </summary>
        /// <param name="data"></param>
        internal void SaveChartSetting(IPersistedDataSetter data)
        {
            Type t = null;
            object val = null;
            string key = null;

            if (_chartSettings.options != null && 
                _chartSettings.options.GeneralSettings != null)
            {
                // The flag is cleared directly before writing, which skips the InitializationMode
                // check and sends no shell notification.
                _chartSettings.options.GeneralSettings.HasChanged = false;
            }
            foreach (var propInfo in this._chartSettings.GetType().GetProperties())
            {
                try
                {
                    key = propInfo.Name;
                    t = propInfo.PropertyType;
                    val = propInfo.GetValue(_chartSettings, null);

                    if (t == typeof(int))
                    {
                        data.SetValue(key, (int)val);
                    }
                    else if (t == typeof(long))
                    {
                        data.SetValue(key, (long)val);
                    }
                    else if (t == typeof(double))
                    {
                        data.SetValue(key, (double)val);
                    }
                    else if (t == typeof(bool))
                    {
                        data.SetValue(key, (bool)val);
                    }
                    else if (t == typeof(string))
                    {
                        data.SetValue(key, (string)val);
                    }
                    else if (t == typeof(InstrumentPersistData))
                    {
                        data.SetValue(key, (InstrumentPersistData)val);
                    }
                    else
                    {
                        throw new NotSupportedException("The {0} type is not supported for persisiting.");
                    }
                }
                catch (InvalidCastException exc)
                {
                    // A failed cast is recorded and the loop goes on to the next property, so the
                    // other values are still written. NotSupportedException is not caught and
                    // stops the save.
                    SharedStorage.SetData(SharedStorageKey.OrderProfitLossException, exc);
                }
            }

            if (_instruments != null && _chart != null)
            {
                int index = 0;
                // Entries are written as ChartInstrument0, ChartInstrument1 and so on, in list
                // order, which is the scheme LoadChartSetting reads back. Without a chart no
                // instrument keys are written.
                foreach (var instBroker in _instruments)
                {
                    var persistData = instBroker.GetPersistData();
                    data.SetValue("ChartInstrument" + index, persistData);
                    index++;
                }
            }
        }

        /// <summary>
        /// Updates the number of visible periods depending on what time unit was selected in Auto Size menu.
        /// </summary>
        internal void SetPointsQuantity()
        {
            if (_chart != null)
            {
                IChartControl chartControl = this._chart.ChartControl;
                if (chartControl != null)
                {
                    int quantity = chartControl.GetPointsCount();
                    // For an end-of-day primary instrument, the point count is applied to the
                    // chart and the method returns without saving the current count into the
                    // options.
                    if (chartControl.ChartManager.DataSourceFacade.PrimaryInstrumentView.EOD)
                    {
                        var settings = ChartSettings.options.GeneralSettings;
                        var param = settings.MenuCommandBatch[ViewMenuCommands.AutoSizePeriod] as ViewCommandParameters;
                        // If auto-size is on or the AutoSizePeriod command has no view parameters,
                        // the chart's default point number is used. Otherwise the parameter's
                        // Period is used, for example 60 visible points when Period is 60.
                        if(settings.AutoSize || param == null)
                        {
                            chartControl.SetInitialPointsNumber();
                            return;
                        }
                        int num = param.Period;
                        chartControl.SetInitialPointsNumber(num);
                        return;
                    }
                    // A count of zero leaves the previous InitialPointsNumber in place.
                    if (quantity != 0)
                    {
                        ChartSettings.options.InitialPointsNumber = quantity;
                    }
                }
            }
        }
    }
}
