/*
 * Converts a legacy MACD study. Three period values are read as doubles, scaled up when they look
 * like fractions, truncated to integers and stored as properties. The output is drawn as a band.
 * CreateMACDProperties is protected and is also used by the MACDH conversion.
 */
using System.Collections.Generic;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using MACDMetadata = DravaRia.Analysis.Metadata.MACD;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class MACDConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState("MACD");

            state.Configuration.PropertyValues = CreateMACDProperties(settings);
            state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
            state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateBandPartConfiguration(settings, MACDMetadata.OutputParameters.InputOutputParameterName);
            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }

        protected StudyPropertyNameValue[] CreateMACDProperties(ChartSettings settings)
        {
            var configurationValues = new List<StudyPropertyNameValue>();
            var longValue = settings.BaseInfo["_longValue"].AsDouble();
            var shortValue = settings.BaseInfo["_shortValue"].AsDouble();
            var triggerValue = settings.BaseInfo["_trigger"].AsDouble();
            var isPercentMode = settings.BaseInfo["_isPercentMode"].AsBoolean();
            // A study not flagged as percent mode is still treated as one when all three values
            // lie between 0 and 1 inclusive; for example, 0.12, 0.26 and 0.09 become 12, 26 and 9.
            if (!isPercentMode && longValue >= 0.0 && longValue <= 1.0 && shortValue >= 0.0 && shortValue <= 1.0 && triggerValue >= 0 && triggerValue <= 1)
                isPercentMode = true;
            
            if (isPercentMode)
            {
                // Scaling goes through decimal because 0.29 * 100 in double arithmetic gives
                // 28.999999999999996, which the int cast would truncate to 28; the decimal path
                // gives exactly 29.
                longValue = (double)((decimal)longValue * 100m);
                shortValue = (double)((decimal)shortValue * 100m);
                triggerValue = (double)((decimal)triggerValue * 100m);
            }
            // The casts truncate, so a non-percent value of 12.7 becomes 12.
            configurationValues.Add(new StudyPropertyNameValue("LongPeriod", (int)longValue));
            configurationValues.Add(new StudyPropertyNameValue("ShortPeriod", (int)shortValue));
            configurationValues.Add(new StudyPropertyNameValue("TriggerPeriod", (int)triggerValue));
            return configurationValues.ToArray();
        }
    }
}
