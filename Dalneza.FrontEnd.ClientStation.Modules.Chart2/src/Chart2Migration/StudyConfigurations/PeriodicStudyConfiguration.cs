/*
 * Shares the migration for studies described by one numeric period property and one line output. A
 * subclass passes a study name, a PeriodPropertyMetadata and an output part name to the
 * constructor. ConfigureStudy reads the legacy value named by the metadata and swaps in the
 * default when the value is out of range. It then fills the source field, line part and offset
 * through StudyMigrationHelper.
 */
using System;
using System.Collections.Generic;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    /// <summary>
    /// This abstract class is based on two parameters for common studies: periodic one and output part.
    /// It must be instantiated by study configuration for studies which have described similar parameters.
    /// </summary>
    /// <typeparam name="TNumericType">Type of numeric, usually Int32 or Double</typeparam>
    internal abstract class PeriodicStudyConfiguration<TNumericType> : StudyConfigurationFactory
    {
        /// <summary>
        /// Set once in the constructor and read by ConfigureStudy; studyName and the metadata are
        /// checked, but outputPartName may be null.
        /// </summary>
        private string _studyName;
        private PeriodPropertyMetadata<TNumericType> _periodPropertyMetadata;
        private string _outputPartName;

        public PeriodicStudyConfiguration(string studyName, PeriodPropertyMetadata<TNumericType> periodPropertyMetadata, string outputPartName)
        {
            if (string.IsNullOrEmpty(studyName))
                throw new ArgumentNullException("studyName", "Parameter 'studyName' cannot be null or empty.");
            if (periodPropertyMetadata == null)
                throw new ArgumentNullException("periodPropertyMetadata", "Parameter 'periodPropertyMetadata' cannot be null or empty.");

            _studyName = studyName;
            _periodPropertyMetadata = periodPropertyMetadata;
            _outputPartName = outputPartName;
        }

        public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState(_studyName);

            var configurationValues = new List<StudyPropertyNameValue>();
            // The generic type is resolved at run time with as-casts: double metadata takes the
            // AsDouble path and int metadata the AsInt32 path. The PeriodPropertyMetadata
            // constructor already refuses every other type.
            var doubleMetadata = _periodPropertyMetadata as PeriodPropertyMetadata<double>;
            if (doubleMetadata != null)
            {
                var doubleValue = settings.BaseInfo[_periodPropertyMetadata.LegacyPropertyName].AsDouble();
                // Out-of-range values are replaced by the default, not clamped to the nearest
                // bound. With the EMA limits of 1 to 1024 and a default of 10, a legacy 0.5 or
                // 2000 both become 10, while 1024 is kept because the bounds are inclusive.
                if (doubleValue < doubleMetadata.MinValue || doubleValue > doubleMetadata.MaxValue)
                    doubleValue = doubleMetadata.DefaultValue;
                configurationValues.Add(new StudyPropertyNameValue(_periodPropertyMetadata.PropertyName, doubleValue));
            }
            else
            {
                var intMetadata = _periodPropertyMetadata as PeriodPropertyMetadata<int>;
                if (intMetadata != null)
                {
                    var intValue = settings.BaseInfo[_periodPropertyMetadata.LegacyPropertyName].AsInt32();
                    if (intValue < intMetadata.MinValue || intValue > intMetadata.MaxValue)
                        intValue = intMetadata.DefaultValue;
                    configurationValues.Add(new StudyPropertyNameValue(_periodPropertyMetadata.PropertyName, intValue));
                }
                else
                    throw new NotSupportedException("Unsupported type of '_periodPropertyMetadata' field.");
            }

            state.Configuration.PropertyValues = configurationValues.ToArray();
            state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
            state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, _outputPartName);
            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }

    /// <summary>
    /// Describes one numeric study property: the id it is stored under, the legacy BaseInfo key it
    /// is read from, and the default, minimum and maximum used for the range check. The limits are
    /// not compared with each other, so callers must keep minValue &lt;= maxValue and the default
    /// inside that range.
    /// </summary>
    internal class PeriodPropertyMetadata<TNumericType>
    {
        private TNumericType _defaultValue;
        private TNumericType _minValue;
        private TNumericType _maxValue;

        public PeriodPropertyMetadata(string propertyName, string legacyPropertyName, TNumericType defaultValue, TNumericType minValue, 
            TNumericType maxValue)
        {
            // Types are compared by FullName with an ordinal comparison, so only System.Int32 and
            // System.Double pass; int?, long or float throw an ArgumentException.
            if (string.CompareOrdinal(typeof(TNumericType).FullName, typeof(int).FullName) != 0 &&
                    string.CompareOrdinal(typeof(TNumericType).FullName, typeof(double).FullName) != 0)
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Study property of type '{0}' is not supported.", typeof(TNumericType).Name));

            if(string.IsNullOrEmpty(propertyName))
                throw new ArgumentException("Parameter 'propertyName' cannot be null or empty.", "propertyName");

            if (string.IsNullOrEmpty(legacyPropertyName))
                throw new ArgumentException("Parameter 'legacyPropertyName' cannot be null or empty.", "legacyPropertyName");

            _defaultValue = defaultValue;
            _maxValue = maxValue;
            _minValue = minValue;
            PropertyName = propertyName;
            LegacyPropertyName = legacyPropertyName;
        }

        public TNumericType DefaultValue
        {
            get { return _defaultValue; }
        }

        public TNumericType MinValue
        {
            get { return _minValue; }
        }

        public TNumericType MaxValue
        {
            get { return _maxValue; }
        }

        public string PropertyName { get; private set; }

        /// <summary>
        /// The key looked up in the legacy BaseInfo, such as "_period" or "_smoothingFactor".
        /// </summary>
        public string LegacyPropertyName { get; private set; }
    }
}
