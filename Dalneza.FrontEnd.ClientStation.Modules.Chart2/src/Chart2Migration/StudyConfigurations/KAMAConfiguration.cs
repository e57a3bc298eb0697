/*
 * Converts a legacy KAMA study. The period, fast period and slow period are each read as Int32
 * from BaseInfo and stored under their KAMA property ids. The default source field is reused, a
 * single line part is built for the study output, and the offset is carried over.
 */
using System.Collections.Generic;
using DravaRia.Analysis.Metadata;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using KAMAMetadata = DravaRia.Analysis.Metadata.KAMA;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class KAMAConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState("KAMA");

            var configurationValues = new List<StudyPropertyNameValue>();
            // Unlike PeriodicStudyConfiguration, no range check is applied here, so whatever
            // integers the legacy settings hold, including zero or negative values, are copied
            // unchanged.
            configurationValues.Add(new StudyPropertyNameValue(PeriodicStudyMetadataBase.PeriodPropertyId, settings.BaseInfo["_period"].AsInt32()));
            configurationValues.Add(new StudyPropertyNameValue(KAMAMetadata.FastPeriodPropertyId, settings.BaseInfo["_fastPeriod"].AsInt32()));
            configurationValues.Add(new StudyPropertyNameValue(KAMAMetadata.SlowPeriodPropertyId, settings.BaseInfo["_slowPeriod"].AsInt32()));

            state.Configuration.PropertyValues = configurationValues.ToArray();
            state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
            state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, KAMAMetadata.Outputs.InputOutputParameterName);
            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
