/*
 * Turns a stored chart study setting into a study state for the study that the factory selects
 * with "PKS". It writes three integer periods (K, K slowing and D), close, high and low source
 * fields, two line parts, fixed overbought and oversold lines, and an offset. The steps run
 * through StudyMigrationHelper in the same order as the FSTOC mapping. The one difference is which
 * stored optional line feeds which fixed line.
 */
using System.Collections.Generic;
using System.Linq;

using DravaRia.Analysis;
using DravaRia.Common;
using DravaRia.Control.Persisting;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class STOC_SConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            // Unlike the FSTOC mapping, the short name comes from the metadata's DefaultShortName
            // rather than from a literal.
            state.Configuration = new StudyConfigurationState(DravaRia.Analysis.Metadata.STOCS.DefaultShortName);

            var generalProperties = new List<StudyPropertyNameValue>();
            // The properties are stored in the order K period, K slowing period, D period, each
            // read from the STOCS settings keys as an integer.
            generalProperties.Add(new StudyPropertyNameValue(DravaRia.Analysis.Metadata.CHLOHLCStudyMetadata.KPeriodPropertyId, settings.BaseInfo[SettingsKey.STOCS.PercentK].AsInt32()));
            generalProperties.Add(new StudyPropertyNameValue(DravaRia.Analysis.Metadata.STOCS.KSlowingPeriodPropertyId, settings.BaseInfo[SettingsKey.STOCS.KPeriodSlowing].AsInt32()));
            generalProperties.Add(new StudyPropertyNameValue(DravaRia.Analysis.Metadata.CHLOHLCStudyMetadata.DPeriodPropertyId, settings.BaseInfo[SettingsKey.STOCS.PercentD].AsInt32()));
            state.Configuration.PropertyValues = generalProperties.ToArray();

            // Passing true makes any stored source outside the close, high or low field lists fall
            // back to Close, High or Low. SourceFields needs at least three entries.
            state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);
            state.DisplaySeriesPartConfigurations = StudyMigrationHelper.Create2LinesPartConfiguration(settings, DravaRia.Analysis.Metadata.STOC.PercentKLineName, DravaRia.Analysis.Metadata.STOC.PercentDLineName);
            
            // This is only read in the else branch, where it supplies the default fixed lines.
            DravaRia.Analysis.Metadata.STOCS metadata = new DravaRia.Analysis.Metadata.STOCS();
             
            // Exactly two stored lines are needed; any other count, or null, uses the metadata
            // lines. Here entry 1 becomes the overbought line and entry 0 the oversold line, the
            // reverse of the FSTOC mapping.
            if (settings.OptionalLines != null && settings.OptionalLines.Count == 2)
            {
                StudyFixedValueLine overboughtLine = StudyMigrationHelper.CreateFixedLineFromSettingsValue("OverboughtLine", settings.OptionalLines[1]);
                StudyFixedValueLine oversoldLine = StudyMigrationHelper.CreateFixedLineFromSettingsValue("OversoldLine", settings.OptionalLines[0]);

                state.Configuration.FixedValueLines = new StudyFixedValueLine[] { overboughtLine, oversoldLine };
            }
            else
            {
                StudyFixedValueLine[] lines = StudyMigrationHelper.CreateFixedLinesFromMetadata(metadata.Metadata.FixedValueLines);
                state.Configuration.FixedValueLines = lines;
            }

            // GetOffset clamps nothing; it resets values outside -100..100 to 0.
            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
