/*
 * Converts a legacy KMAMA study. The "_firstPeriod" and "_secondPeriod" integers become the first
 * and second period properties, followed by the default source field, a single line part for the
 * study output and the legacy offset.
 */
using System.Collections.Generic;
using DravaRia.Analysis.Metadata;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using KMAMAMetadata = DravaRia.Analysis.Metadata.KMAMA;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class KMAMAConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState("KMAMA");

            var configurationValues = new List<StudyPropertyNameValue>();
            // Values are copied without the range check that the periodic-study base applies, so
            // out-of-range legacy periods are carried over unchanged.
            configurationValues.Add(new StudyPropertyNameValue(KMAMAMetadata.FirstPeriodPropertyId, settings.BaseInfo["_firstPeriod"].AsInt32()));
            configurationValues.Add(new StudyPropertyNameValue(KMAMAMetadata.SecondPeriodPropertyId, settings.BaseInfo["_secondPeriod"].AsInt32()));
            state.Configuration.PropertyValues = configurationValues.ToArray();

            state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
            state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, KMAMAMetadata.Outputs.InputOutputParameterName);
            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
