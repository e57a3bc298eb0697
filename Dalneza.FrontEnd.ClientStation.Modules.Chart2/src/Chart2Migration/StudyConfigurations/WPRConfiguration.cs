/*
 * Migrates the stored "WPR" study: it writes a single Period property, restricted close, high and
 * low source fields, and one line part. It also writes overbought and oversold fixed lines and the
 * range-checked offset. Stored fixed lines are used when exactly two exist, and any positive
 * stored level is negated before use. Otherwise the metadata lines are copied unchanged.
 */
using DravaRia.Analysis;
using DravaRia.Common;
using DravaRia.Control.Persisting;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class WPRConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState(DravaRia.Analysis.Metadata.WPR.DefaultShortName);

            state.Configuration.PropertyValues = StudyMigrationHelper.CreateStudyPropertiesWithPeriod(settings);
            state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);
            state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, DravaRia.Analysis.Metadata.WPR.LinePartName);

            DravaRia.Analysis.Metadata.WPR metadata = new DravaRia.Analysis.Metadata.WPR();

            // Null or any count other than two uses the metadata lines. With two, entry 0 is
            // overbought and entry 1 is oversold.
            if (settings.OptionalLines != null && settings.OptionalLines.Count == 2)
            {
                StudyFixedValueLine overboughtLine = StudyMigrationHelper.CreateFixedLineFromSettingsValue("OverboughtLine", settings.OptionalLines[0]);
                StudyFixedValueLine oversoldLine = StudyMigrationHelper.CreateFixedLineFromSettingsValue("OversoldLine", settings.OptionalLines[1]);

                // Only positive levels flip sign: a stored 20 becomes -20, while -80 and 0 are
                // kept as they are.
                if (overboughtLine.Value > 0d)
                    overboughtLine.Value = -overboughtLine.Value;

                if (oversoldLine.Value > 0d)
                    oversoldLine.Value = -oversoldLine.Value;
                

                state.Configuration.FixedValueLines = new StudyFixedValueLine[] { overboughtLine, oversoldLine };
            }
            else
            {
                StudyFixedValueLine[] lines = StudyMigrationHelper.CreateFixedLinesFromMetadata(metadata.Metadata.FixedValueLines);
                state.Configuration.FixedValueLines = lines;
            }

            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
