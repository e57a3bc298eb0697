/*
 * Migrates a legacy DSMA study into the new chart state. It names the configuration "DSMA" and
 * copies two integer periods from the legacy base settings. The shared StudyMigrationHelper calls
 * then fill in the source field, two line parts and the offset.
 */
using System.Collections.Generic;
using DravaRia.Analysis.Metadata;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using DSMAMetadata = DravaRia.Analysis.Metadata.DSMA;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class DSMAConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            // Every later step writes into this new configuration, so anything the state held
            // before is replaced, not merged.
            state.Configuration = new StudyConfigurationState("DSMA");

            // Both legacy period values are converted with AsInt32 and stored under the DSMA
            // metadata ids, short period first and long period second.
            var configurationValues = new List<StudyPropertyNameValue>();
            configurationValues.Add(new StudyPropertyNameValue(DSMAMetadata.ShortPeriodPropertyId, settings.BaseInfo["_slowPeriod"].AsInt32()));
            configurationValues.Add(new StudyPropertyNameValue(DSMAMetadata.LongPeriodPropertyId, settings.BaseInfo["_fastPeriod"].AsInt32()));

            state.Configuration.PropertyValues = configurationValues.ToArray();
            state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
            state.DisplaySeriesPartConfigurations = StudyMigrationHelper.Create2LinesPartConfiguration(settings, DSMAMetadata.Parts.ShortPeriod, DSMAMetadata.Parts.LongPeriod);
            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
