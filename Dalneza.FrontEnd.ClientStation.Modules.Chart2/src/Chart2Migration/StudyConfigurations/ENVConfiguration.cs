/*
 * Converts a legacy ENV study. An integer period and a shift percentage become study properties,
 * the default source field is reused, and the output is drawn as a band from the legacy drawing
 * settings, followed by the offset.
 */
using System.Collections.Generic;
using DravaRia.Analysis.Metadata;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using ENVMetadata = DravaRia.Analysis.Metadata.ENV;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class ENVConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState("ENV");
            var configurationValues = new List<StudyPropertyNameValue>();
            configurationValues.Add(new StudyPropertyNameValue(PeriodicStudyMetadataBase.PeriodPropertyId, settings.BaseInfo["_period"].AsInt32()));
            // The shift is read with AsDouble, unlike the period, so a fractional value such as
            // 2.5 survives migration instead of being truncated.
            configurationValues.Add(new StudyPropertyNameValue(ENVMetadata.ShiftPercentPropertyId, settings.BaseInfo["_shift"].AsDouble()));

            state.Configuration.PropertyValues = configurationValues.ToArray();
            state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
            state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateBandPartConfiguration(settings, ENVMetadata.OutputLabel);
            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
