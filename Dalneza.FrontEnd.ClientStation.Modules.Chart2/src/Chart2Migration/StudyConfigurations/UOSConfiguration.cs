/*
 * Migrates the stored "UOS" study: it writes three integer period properties and restricted close,
 * high and low source fields. It also writes one line part, the metadata's default fixed lines and
 * the range-checked offset. Unlike the overbought and oversold mappings, it never reads
 * settings.OptionalLines, so stored fixed-line levels are not carried over.
 */
using System.Collections.Generic;
using System.Linq;

using DravaRia.Analysis;
using DravaRia.Common;
using DravaRia.Control.Persisting;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class UOSConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState(DravaRia.Analysis.Metadata.UOS.DefaultShortName);

            var generalProperties = new List<StudyPropertyNameValue>();
            // The properties are written in first, second, third period order, each from its own
            // UOS settings key.
            generalProperties.Add(new StudyPropertyNameValue(DravaRia.Analysis.Metadata.UOS.FirstPeriodPropertyId, settings.BaseInfo[SettingsKey.UOS.FirstPeriod].AsInt32()));
            generalProperties.Add(new StudyPropertyNameValue(DravaRia.Analysis.Metadata.UOS.SecondPeriodPropertyId, settings.BaseInfo[SettingsKey.UOS.SecondPeriod].AsInt32()));
            generalProperties.Add(new StudyPropertyNameValue(DravaRia.Analysis.Metadata.UOS.ThirdPeriodPropertyId, settings.BaseInfo[SettingsKey.UOS.ThirdPeriod].AsInt32()));
            state.Configuration.PropertyValues = generalProperties.ToArray();

            state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);
            state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, DravaRia.Analysis.Metadata.UOS.LinePartName);

            // This only serves to read the default fixed lines, which are copied unchanged.
            DravaRia.Analysis.Metadata.UOS metadata = new DravaRia.Analysis.Metadata.UOS();
            StudyFixedValueLine[] lines = StudyMigrationHelper.CreateFixedLinesFromMetadata(metadata.Metadata.FixedValueLines);
            state.Configuration.FixedValueLines = lines;

            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
