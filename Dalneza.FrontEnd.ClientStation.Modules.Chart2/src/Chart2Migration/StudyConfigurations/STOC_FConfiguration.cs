/*
 * Turns a stored chart study setting into a study state for the study that the factory selects
 * with "FSTOC". It writes K and D periods from BaseInfo, close, high and low source fields, two
 * line parts, an overbought and an oversold fixed line, and an offset. Each step delegates to
 * StudyMigrationHelper, and each step assigns onto the configuration created first. The fixed
 * lines come from the stored settings only when exactly two optional lines exist; otherwise they
 * come from the study metadata.
 */
using System.Collections.Generic;
using System.Linq;

using DravaRia.Analysis;
using DravaRia.Common;
using DravaRia.Control.Persisting;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class STOC_FConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            // The short name here is the literal "STOC-F". The configuration has to be assigned
            // before its PropertyValues, SourceFields, FixedValueLines and Offset are set on it.
            state.Configuration = new StudyConfigurationState("STOC-F");

            var generalProperties = new List<StudyPropertyNameValue>();
            // The properties are added K period first, then D period, and both are read as
            // integers from the STOCF settings keys.
            generalProperties.Add(new StudyPropertyNameValue(DravaRia.Analysis.Metadata.CHLOHLCStudyMetadata.KPeriodPropertyId, settings.BaseInfo[SettingsKey.STOCF.PercentK].AsInt32()));
            generalProperties.Add(new StudyPropertyNameValue(DravaRia.Analysis.Metadata.CHLOHLCStudyMetadata.DPeriodPropertyId, settings.BaseInfo[SettingsKey.STOCF.PercentD].AsInt32()));
            state.Configuration.PropertyValues = generalProperties.ToArray();

            // Passing true restricts each field, so a stored source that is not in the matching
            // close, high or low field list falls back to Close, High or Low. SourceFields must
            // hold at least three entries, in close, high, low order.
            state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);
            state.DisplaySeriesPartConfigurations = StudyMigrationHelper.Create2LinesPartConfiguration(settings, DravaRia.Analysis.Metadata.STOC.PercentKLineName, DravaRia.Analysis.Metadata.STOC.PercentDLineName);

            // This is created only so the else branch can copy its default fixed lines.
            DravaRia.Analysis.Metadata.STOCF metadata = new DravaRia.Analysis.Metadata.STOCF();

            // Null, one or three stored lines all fall back to the metadata defaults. With exactly
            // two, entry 0 becomes the overbought line and entry 1 the oversold line.
            if (settings.OptionalLines != null && settings.OptionalLines.Count == 2)
            {
                StudyFixedValueLine overboughtLine = StudyMigrationHelper.CreateFixedLineFromSettingsValue("OverboughtLine", settings.OptionalLines[0]);
                StudyFixedValueLine oversoldLine = StudyMigrationHelper.CreateFixedLineFromSettingsValue("OversoldLine", settings.OptionalLines[1]);
                state.Configuration.FixedValueLines = new StudyFixedValueLine[] { overboughtLine, oversoldLine };
            }
            else
            {
                StudyFixedValueLine[] lines = StudyMigrationHelper.CreateFixedLinesFromMetadata(metadata.Metadata.FixedValueLines);
                state.Configuration.FixedValueLines = lines;
            }

            // Stored offsets outside -100..100 become 0.
            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
