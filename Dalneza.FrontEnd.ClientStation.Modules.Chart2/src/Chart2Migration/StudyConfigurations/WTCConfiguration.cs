/*
 * Migrates the stored "WTC" study: it writes no properties, restricted close, high and low source
 * fields, and one line part named by the metadata. It also writes the range-checked offset. No
 * fixed lines are set.
 */
using DravaRia.Analysis;
using DravaRia.Common;
using DravaRia.Control.Persisting;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class WTCConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState(DravaRia.Analysis.Metadata.WTC.DefaultShortName);

            state.Configuration.PropertyValues = new StudyPropertyNameValue[0];
            // SourceFields must hold at least three entries, read as close, high and low.
            state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);
            state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, DravaRia.Analysis.Metadata.WTC.LinePartName);

            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
