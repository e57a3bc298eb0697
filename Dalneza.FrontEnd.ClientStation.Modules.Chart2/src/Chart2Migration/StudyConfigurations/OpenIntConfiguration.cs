/*
 * Converts a legacy OpenInt study without reading any legacy settings. It has no properties, one
 * source field that maps the Interest field to itself, and one black column part. No offset is
 * assigned, and parentState is not used.
 */
using System.Collections.Generic;
using System.Windows.Media;
using DravaRia.Common;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using OpenIntMetadata = DravaRia.Analysis.Metadata.OpenInt;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class OpenIntConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState("OpenInt");
            state.Configuration.PropertyValues = new StudyPropertyNameValue[0];

            var sourceFields = new List<StudyFieldNameValue>();
            // The source is fixed to Interest whatever settings.SourceFields holds, so the legacy
            // source choice is ignored.
            sourceFields.Add(new StudyFieldNameValue(FieldNames.Interest, FieldNames.Interest));
            state.Configuration.SourceFields = sourceFields.ToArray();
            var displaySeriesPartConfigurations = new List<DisplaySeriesPartConfigurationState>();
            displaySeriesPartConfigurations.Add(StateMigrationHelpers.ConfigureColumnSeries(OpenIntMetadata.InputOutputParameterName, Colors.Black));
            state.DisplaySeriesPartConfigurations = displaySeriesPartConfigurations.ToArray();
        }
    }
}
