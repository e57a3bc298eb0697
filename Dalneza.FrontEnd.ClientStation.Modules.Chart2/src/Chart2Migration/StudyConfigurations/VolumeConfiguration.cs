/*
 * Migrates the stored "Volume" study into a fixed configuration that ignores the stored settings
 * and parentState. The short name is "Vol", there are no properties, there is one Volume source
 * field and there is a single black column part named "Vol". Neither Offset nor FixedValueLines is
 * assigned here.
 */
using System.Collections.Generic;
using System.Linq;

using DravaRia.Analysis;
using DravaRia.Common;
using DravaRia.Control.Persisting;
using DravaRia.Control.Persisting.StateContainers;
using System.Windows.Media;
using DravaRia.Analysis.Metadata;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class VolumeConfiguration: StudyConfigurationFactory
    {
        public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState("Vol");

            state.Configuration.PropertyValues = new StudyPropertyNameValue[0];

            List<StudyFieldNameValue> sourceFields = new List<StudyFieldNameValue>();
            // The volume field name is set directly, not converted from stored source settings, so
            // settings.SourceFields is not read.
            sourceFields.Add(new StudyFieldNameValue(StudyBase.VolumeSourceField, DravaRia.Common.FieldNames.Volume));
            state.Configuration.SourceFields = sourceFields.ToArray();

            List<DisplaySeriesPartConfigurationState> parts = new List<DisplaySeriesPartConfigurationState>();

            // The color is always black; no stored drawing color is used.
            parts.Add(StateMigrationHelpers.ConfigureColumnSeries("Vol",Colors.Black));

            state.DisplaySeriesPartConfigurations =  parts.ToArray();
        }
    }
}
