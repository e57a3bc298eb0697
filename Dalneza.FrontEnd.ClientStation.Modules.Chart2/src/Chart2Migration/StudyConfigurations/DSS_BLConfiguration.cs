/*
 * Converts a legacy DSS-BL study. Three integer settings, a period and two smoothing factors,
 * become study properties, the source fields come from the CHL helper, and the PercentK and
 * PercentD outputs are drawn as two lines. The fixed reference lines are not taken from the legacy
 * settings but copied from the DSS-BL metadata defaults.
 */
using System.Collections.Generic;
using DravaRia.Analysis.Metadata;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using DSSBLMetadata = DravaRia.Analysis.Metadata.DSSBL;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class DSS_BLConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState("DSS-BL");

            var configurationValues = new List<StudyPropertyNameValue>();
            // The period uses the generic periodic-study id, while the two smoothing factors use
            // DSS-BL ids; all three are read from BaseInfo as Int32 with no range check.
            configurationValues.Add(new StudyPropertyNameValue(PeriodicStudyMetadataBase.PeriodPropertyId, settings.BaseInfo["_period"].AsInt32()));
            configurationValues.Add(new StudyPropertyNameValue(DSSBLMetadata.FirstSmoothingFactorPropertyId, settings.BaseInfo["_firstSf"].AsInt32()));
            configurationValues.Add(new StudyPropertyNameValue(DSSBLMetadata.SecondSmoothingFactorPropertyId, settings.BaseInfo["_secondSf"].AsInt32()));

            state.Configuration.PropertyValues = configurationValues.ToArray();
            state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);

            state.DisplaySeriesPartConfigurations = StudyMigrationHelper.Create2LinesPartConfiguration(settings, DSSBLMetadata.Parts.PercentK, DSSBLMetadata.Parts.PercentD);
            // A metadata instance is created here only to read its FixedLines.
            var fixedLines = StudyMigrationHelper.CreateFixedLinesFromMetadata((new DSSBLMetadata()).Metadata.FixedLines);
            state.Configuration.FixedValueLines = fixedLines;
            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
