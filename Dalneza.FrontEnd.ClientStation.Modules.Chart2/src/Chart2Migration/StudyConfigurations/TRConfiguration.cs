/*
 * Migrates the stored "TR" study: it writes an empty property list and restricted close, high and
 * low source fields. It also writes a single line part named "TR" and the range-checked offset. No
 * fixed lines are set.
 */
using System.Collections.Generic;
using System.Linq;

using DravaRia.Analysis;
using DravaRia.Control.Persisting;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class TRConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState(DravaRia.Analysis.Metadata.TR.DefaultShortName);

            var generalProperties = new List<StudyPropertyNameValue>();
            // The study takes no properties, so an empty array is stored, not null.
            state.Configuration.PropertyValues = generalProperties.ToArray();

            state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);
            state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "TR");

            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
