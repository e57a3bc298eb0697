/*
 * Converts a legacy KCH study. Only the middle period comes from the legacy settings; the other
 * four properties are fixed constants. Four source fields are built from the first three legacy
 * source fields, with the close source used for both the middle line and the ATR close input. The
 * middle line takes the third legacy color and the channel band takes the first two, all at the
 * legacy weight.
 */
using System.Collections.Generic;
using DravaRia.Analysis.Metadata;
using DravaRia.Common;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using KCHMetadata = DravaRia.Analysis.Metadata.KCH;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class KCHConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState("KCH");

            var configurationValues = new List<StudyPropertyNameValue>();
            configurationValues.Add(new StudyPropertyNameValue(KCHMetadata.MiddlePeriodPropertyId, settings.BaseInfo["_period"].AsInt32()));
            // These four values are constants, not read from settings, so every migrated KCH gets
            // a channel width factor of 1.5 and a channel period of 20, whatever the legacy study
            // used.
            configurationValues.Add(new StudyPropertyNameValue(KCHMetadata.MiddleCalculationMethodPropertyId, 0));
            configurationValues.Add(new StudyPropertyNameValue(KCHMetadata.ChannelCalculationMethodPropertyId, 0));
            configurationValues.Add(new StudyPropertyNameValue(KCHMetadata.ChannelWidthFactorPropertyId, 1.5));
            configurationValues.Add(new StudyPropertyNameValue(KCHMetadata.ChannelPeriodPropertyId, 20));

            state.Configuration.PropertyValues = configurationValues.ToArray();

            var sourceFields = new List<StudyFieldNameValue>();
            // Indexes 0, 1 and 2 of settings.SourceFields are taken as close, high and low in that
            // order, so the legacy list needs at least three entries; index 0 is used twice, here
            // and for the ATR close.
            sourceFields.Add(StudyMigrationHelper.CreateField(KCHMetadata.MiddleSourceField, FieldNames.CloseFields, settings.SourceFields[0], parentState));
            sourceFields.Add(StudyMigrationHelper.CreateField(KCHMetadata.HighATRSourceField, FieldNames.HighFields, settings.SourceFields[1], parentState));
            sourceFields.Add(StudyMigrationHelper.CreateField(KCHMetadata.LowATRSourceField, FieldNames.LowFields, settings.SourceFields[2], parentState));
            sourceFields.Add(StudyMigrationHelper.CreateField(KCHMetadata.CloseATRSourceField, FieldNames.CloseFields, settings.SourceFields[0], parentState));
            state.Configuration.SourceFields = sourceFields.ToArray();

            var displaySeriesPartConfigurations = new List<DisplaySeriesPartConfigurationState>();
            displaySeriesPartConfigurations.Add(StateMigrationHelpers.ConfigureLineSeries(KCHMetadata.Parts.Middle,
                                                StateMigrationExtensions.ConvertColor(settings.DrawingInfo["_thirdLineColor"]), settings.DrawingInfo["_weight"].AsInt32()));
            displaySeriesPartConfigurations.Add(StateMigrationHelpers.ConfigureBandSeries(KCHMetadata.Parts.Channel,
                                                StateMigrationExtensions.ConvertColor(settings.DrawingInfo["_firstLineColor"]),
                                                StateMigrationExtensions.ConvertColor(settings.DrawingInfo["_secondLineColor"]), settings.DrawingInfo["_weight"].AsInt32()));

            state.DisplaySeriesPartConfigurations = displaySeriesPartConfigurations.ToArray();
            state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
        }
    }
}
