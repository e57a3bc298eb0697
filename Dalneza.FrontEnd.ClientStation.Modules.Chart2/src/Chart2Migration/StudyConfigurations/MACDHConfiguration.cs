/*
 * Converts a legacy MACD histogram study. It reuses the MACD period conversion from its base class
 * but replaces the whole ConfigureStudy. The result keeps the study name "MACD" and shows only the
 * histogram output, as a column in the legacy main color.
 */
using System.Collections.Generic;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using MACDMetadata = DravaRia.Analysis.Metadata.MACD;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    /// <summary>
    ///MACDH configuration is based on MACD configuration
    /// </summary>
    internal class MACDHConfiguration : MACDConfiguration
    {

        public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            // The name is "MACD", not a separate histogram study, so the migrated state is an
            // ordinary MACD study whose only displayed part is the histogram.
            state.Configuration = new StudyConfigurationState("MACD");

            state.Configuration.PropertyValues = CreateMACDProperties(settings);
            state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
            var displaySeriesPartConfigurations = new List<DisplaySeriesPartConfigurationState>();
            displaySeriesPartConfigurations.Add(StateMigrationHelpers.ConfigureColumnSeries(MACDMetadata.OutputParameters.MACDHistogram,
                StateMigrationExtensions.ConvertColor(settings.DrawingInfo["_mainColor"])));            
            state.DisplaySeriesPartConfigurations = displaySeriesPartConfigurations.ToArray();
            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
