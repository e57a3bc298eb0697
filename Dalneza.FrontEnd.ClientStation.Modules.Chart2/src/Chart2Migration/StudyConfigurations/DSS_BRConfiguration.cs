/*
 * Converts a legacy DSS-BR study into new chart state. The period and a single smoothing factor
 * are read as integers, sources come from the CHL helper, and the fixed lines come from the DSS-BR
 * metadata. Unlike the DSS-BL conversion it builds the two line parts itself, so only their
 * thickness comes from the legacy drawing settings.
 */
using System.Collections.Generic;
using System.Windows.Media;
using DravaRia.Analysis.Metadata;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using DSSBRMetadata = DravaRia.Analysis.Metadata.DSSBR;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class DSS_BRConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState("DSS-BR");

            var configurationValues = new List<StudyPropertyNameValue>();
            configurationValues.Add(new StudyPropertyNameValue(PeriodicStudyMetadataBase.PeriodPropertyId, settings.BaseInfo["_period"].AsInt32()));
            configurationValues.Add(new StudyPropertyNameValue(DSSBRMetadata.SmoothingFactorPropertyId, settings.BaseInfo["_sf"].AsInt32()));

            state.Configuration.PropertyValues = configurationValues.ToArray();
            state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);

            // A single legacy weight is shared by both lines.
            var thickness = settings.DrawingInfo["_weight"].AsInt32();
            var displaySeriesPartConfigurations = new List<DisplaySeriesPartConfigurationState>();
            // Colors are hard-coded: PercentK is red and PercentD is green, whatever colors the
            // legacy study used.
            displaySeriesPartConfigurations.Add(StateMigrationHelpers.ConfigureLineSeries(DSSBRMetadata.Parts.PercentK, Colors.Red, thickness));
            displaySeriesPartConfigurations.Add(StateMigrationHelpers.ConfigureLineSeries(DSSBRMetadata.Parts.PercentD, Colors.Green, thickness));

            state.DisplaySeriesPartConfigurations = displaySeriesPartConfigurations.ToArray();
            // The fixed lines are built from a fresh metadata instance, so they match the study
            // defaults rather than anything saved in the legacy settings.
            var fixedLines = StudyMigrationHelper.CreateFixedLinesFromMetadata((new DSSBRMetadata()).Metadata.FixedLines);
            state.Configuration.FixedValueLines = fixedLines;
            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
