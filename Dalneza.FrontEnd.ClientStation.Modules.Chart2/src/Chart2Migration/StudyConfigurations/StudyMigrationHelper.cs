/*
 * Holds the shared building blocks used by the per-study migration classes to turn stored chart
 * settings into study state pieces. These are fixed lines from metadata or from stored optional
 * lines, source field lists in fixed index orders, single-property period lists, display part
 * configurations, and an offset limited to a range. The source-field builders read stored entries
 * by position and convert each through ConvertSourceField with the parent series state. When
 * restricted, they replace a converted name that is not in the matching FieldNames list with that
 * list's canonical field. The methods keep no state, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravaRia.Analysis;
using DravaRia.Analysis.Metadata;
using DravaRia.Common;
using DravaRia.Control.Persisting;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    public static class StudyMigrationHelper
    {
        /// <summary>
        /// Copies each metadata line, in order, into a fixed line with the same id, default flag,
        /// level, color and width. Empty metadata gives an empty array.
        /// </summary>
        public static StudyFixedValueLine[] CreateFixedLinesFromMetadata(System.Collections.ObjectModel.ReadOnlyCollection<FixedValueLineMetadata> linesMetadata)
        {
            List<StudyFixedValueLine> lines = new List<StudyFixedValueLine>();

            foreach(var metadata in linesMetadata)
                lines.Add(new StudyFixedValueLine(metadata.LineId, metadata.IsDefault, metadata.Level, metadata.LineColor, metadata.LineWidth));

            return lines.ToArray();
        }

        /// <summary>
        /// Builds one fixed line from a stored optional line dictionary, taking enabled, level and
        /// color from it. The width is always 1. The dictionary indexer throws KeyNotFoundException
        /// if IsEnabled, Level or LineColor is missing.
        /// </summary>
        public static StudyFixedValueLine CreateFixedLineFromSettingsValue(string id, Dictionary<string, SettingsValue> optionalLine)
        {
            return new StudyFixedValueLine(id, optionalLine[SettingsKey.IsEnabled].AsBoolean(), optionalLine[SettingsKey.Level].AsDouble(), 
                                                optionalLine[SettingsKey.LineColor].ConvertColor(),1d);
        }

        /// <summary>
        /// Reads sourceSettings by position, with index 0 as high and index 1 as low, so the list
        /// needs at least two entries. The result keeps that high, low order.
        /// </summary>
        public static StudyFieldNameValue[] CreateHLSourceFields(bool areRestricted, List<SettingsValue> sourceSettings, DisplaySeriesState parentState)
        {
            var sourceFields = new List<StudyFieldNameValue>();

            var highField = CreateHighField(areRestricted, sourceSettings[0], parentState);
            var lowField = CreateLowField(areRestricted, sourceSettings[1], parentState);

            sourceFields.Add(highField);
            sourceFields.Add(lowField);

            return sourceFields.ToArray();
        }

        /// <summary>
        /// Reads sourceSettings by position, with index 0 as close, index 1 as high and index 2 as
        /// low, so three entries are needed. The output array keeps the close, high, low order.
        /// </summary>
        public static StudyFieldNameValue[] CreateCHLSourceFields(bool areRestricted, List<SettingsValue> sourceSettings, DisplaySeriesState parentState)
        {
            var sourceFields = new List<StudyFieldNameValue>();

            var closeField = CreateCloseField(areRestricted, sourceSettings[0], parentState);
            var highField = CreateHighField(areRestricted, sourceSettings[1], parentState);
            var lowField = CreateLowField(areRestricted, sourceSettings[2], parentState);

            sourceFields.Add(closeField);
            sourceFields.Add(highField);
            sourceFields.Add(lowField);

            return sourceFields.ToArray();
        }

        /// <summary>
        /// Reads sourceSettings by position, with index 0 as open, 1 as close, 2 as high and 3 as
        /// low, so four entries are needed. The output array keeps that order.
        /// </summary>
        public static StudyFieldNameValue[] CreateOCHLSourceFields(bool areRestricted, List<SettingsValue> sourceSettings, DisplaySeriesState parentState)
        {
            var sourceFields = new List<StudyFieldNameValue>();

            var openField = CreateOpenField(areRestricted, sourceSettings[0], parentState);
            var closeField = CreateCloseField(areRestricted, sourceSettings[1], parentState);
            var highField = CreateHighField(areRestricted, sourceSettings[2], parentState);
            var lowField = CreateLowField(areRestricted, sourceSettings[3], parentState);

            sourceFields.Add(openField);
            sourceFields.Add(closeField);
            sourceFields.Add(highField);
            sourceFields.Add(lowField);

            return sourceFields.ToArray();
        }

        /// <summary>
        /// Produces one default source field. It takes the parent study's value field when the
        /// parent is a study with a single display part, and the converted first stored source
        /// otherwise.
        /// </summary>
        public static StudyFieldNameValue[] CreateDefaultSourceField(List<SettingsValue> sourceSettings, DisplaySeriesState parentState)
        {
            string defaultSourceFieldValue;

            // In the single-part study case, sourceSettings is not read, so it may be empty. In
            // every other case it needs at least one entry.
            bool areSingleFieldNameValueSeriesPartSourceField = parentState is DisplayStudySeriesState && parentState.DisplaySeriesPartConfigurations.Count() == 1;
            if (areSingleFieldNameValueSeriesPartSourceField)
                defaultSourceFieldValue = DravaRia.Analysis.Metadata.StudyBase.ValueDataField;
            else
                defaultSourceFieldValue = sourceSettings[0].ConvertSourceField(parentState);

            var sourceFields = new List<StudyFieldNameValue>() { new StudyFieldNameValue(DravaRia.Analysis.Metadata.StudyBase.DefaultSourceField, defaultSourceFieldValue) };

            return sourceFields.ToArray();
        }

        /// <summary>
        /// This is an unrestricted-list variant of the private field builders, where the caller
        /// supplies the allowed names. For example, if the converted name is "X" and the allowed
        /// names are {"A","B"}, "A" is used. An empty allowed list makes FirstOrDefault return
        /// null, so the field name becomes null.
        /// </summary>
        public static StudyFieldNameValue CreateField(string name, IEnumerable<string> allowedFieldNames, SettingsValue settingValue, DisplaySeriesState parentState)
        {
            string fieldName = settingValue.ConvertSourceField(parentState);
            if(!allowedFieldNames.Contains(fieldName))
                fieldName = allowedFieldNames.FirstOrDefault();

            return new StudyFieldNameValue(name, fieldName);
        }

        /// <summary>
        /// Returns a single Period property read from BaseInfo as an integer.
        /// </summary>
        public static StudyPropertyNameValue[] CreateStudyPropertiesWithPeriod(Settings.ChartSettings settings)
        {
            return new List<StudyPropertyNameValue>() { new StudyPropertyNameValue(DravaRia.Analysis.Metadata.PeriodicStudyMetadataBase.PeriodPropertyId, settings.BaseInfo[SettingsKey.Period].AsInt32()) }.ToArray();
        }

        /// <summary>
        /// Returns one line part that takes its color from MainColor and its width from Weight.
        /// </summary>
        public static DisplaySeriesPartConfigurationState[] CreateLinePartConfiguration(Settings.ChartSettings settings, string partName)
        {
            return new List<DisplaySeriesPartConfigurationState>() { StateMigrationHelpers.ConfigureLineSeries(partName, settings.DrawingInfo[SettingsKey.MainColor].ConvertColor(), settings.DrawingInfo[SettingsKey.Weight].AsInt32()) }.ToArray();
        }

        /// <summary>
        /// Returns one band part whose two colors come from FirstLineColor and SecondLineColor,
        /// sharing Weight.
        /// </summary>
        public static DisplaySeriesPartConfigurationState[] CreateBandPartConfiguration(Settings.ChartSettings settings, string partName)
        {
            return new List<DisplaySeriesPartConfigurationState>() { StateMigrationHelpers.ConfigureBandSeries(partName, settings.DrawingInfo[SettingsKey.FirstLineColor].ConvertColor(), settings.DrawingInfo[SettingsKey.SecondLineColor].ConvertColor(), settings.DrawingInfo[SettingsKey.Weight].AsInt32()) }.ToArray();
        }

        /// <summary>
        /// Returns two line parts, the first colored by FirstLineColor and the second by
        /// SecondLineColor. Both use the same Weight.
        /// </summary>
        public static DisplaySeriesPartConfigurationState[] Create2LinesPartConfiguration(Settings.ChartSettings settings, string firstLinePartName, string secondLinePartName)
        {
            return new List<DisplaySeriesPartConfigurationState>() { 
                 StateMigrationHelpers.ConfigureLineSeries(firstLinePartName, settings.DrawingInfo[SettingsKey.FirstLineColor].ConvertColor(), settings.DrawingInfo[SettingsKey.Weight].AsInt32()),
                 StateMigrationHelpers.ConfigureLineSeries(secondLinePartName, settings.DrawingInfo[SettingsKey.SecondLineColor].ConvertColor(), settings.DrawingInfo[SettingsKey.Weight].AsInt32())
            }.ToArray();
        }

        /// <summary>
        /// The range is inclusive, so -100 and 100 are kept while 101 or -150 becomes 0.
        /// Out-of-range values are reset to 0, not clamped to the nearest bound.
        /// </summary>
        public static int GetOffset(Settings.ChartSettings settings)
        {
            int offset = settings.BaseInfo[SettingsKey.Offset].AsInt32();
            if (offset < -100 || offset > 100)
                offset = 0;

            return offset;
        }

        /// <summary>
        /// When isRestricted is false, the converted name is used even if it is not an open-type
        /// field.
        /// </summary>
        private static StudyFieldNameValue CreateOpenField(bool isRestricted, SettingsValue settingValue, DisplaySeriesState parentState)
        {
            string fieldName = settingValue.ConvertSourceField(parentState);
            // A name outside FieldNames.OpenFields is replaced by FieldNames.Open.
            if (isRestricted)
                if (!FieldNames.OpenFields.Contains(fieldName))
                    fieldName = DravaRia.Common.FieldNames.Open;

            return new StudyFieldNameValue(DravaRia.Analysis.Metadata.StudyBase.OpenSourceField, fieldName);
        }

        /// <summary>
        /// When restricted, a converted name outside FieldNames.CloseFields becomes
        /// FieldNames.Close. The result is always bound to the close source slot.
        /// </summary>
        private static StudyFieldNameValue CreateCloseField(bool isRestricted, SettingsValue settingValue, DisplaySeriesState parentState)
        {
            string fieldName = settingValue.ConvertSourceField(parentState);
            if (isRestricted)
                if (!FieldNames.CloseFields.Contains(fieldName))
                    fieldName = DravaRia.Common.FieldNames.Close;

            return new StudyFieldNameValue(DravaRia.Analysis.Metadata.StudyBase.CloseSourceField, fieldName);
        }

        /// <summary>
        /// When restricted, a converted name outside FieldNames.HighFields becomes FieldNames.High.
        /// The result is always bound to the high source slot.
        /// </summary>
        private static StudyFieldNameValue CreateHighField(bool isRestricted, SettingsValue settingValue, DisplaySeriesState parentState)
        {
            string fieldName = settingValue.ConvertSourceField(parentState);
            if (isRestricted)
                if (!FieldNames.HighFields.Contains(fieldName))
                    fieldName = DravaRia.Common.FieldNames.High;

            return new StudyFieldNameValue(DravaRia.Analysis.Metadata.StudyBase.HighSourceField, fieldName);
        }

        /// <summary>
        /// When restricted, a converted name outside FieldNames.LowFields becomes FieldNames.Low.
        /// The result is always bound to the low source slot.
        /// </summary>
        private static StudyFieldNameValue CreateLowField(bool isRestricted, SettingsValue settingValue, DisplaySeriesState parentState)
        {
            string fieldName = settingValue.ConvertSourceField(parentState);
            if (isRestricted)
                if (!FieldNames.LowFields.Contains(fieldName))
                    fieldName = DravaRia.Common.FieldNames.Low;

            return new StudyFieldNameValue(DravaRia.Analysis.Metadata.StudyBase.LowSourceField, fieldName);
        }
    }

} 
