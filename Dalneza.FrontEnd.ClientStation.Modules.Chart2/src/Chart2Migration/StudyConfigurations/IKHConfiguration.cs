/*
 * Converts a legacy IKH study into new chart state. Four integer periods are copied from BaseInfo
 * into IKH property ids, and the sources come from the CHL helper. Four display parts are built by
 * hand, three lines and one band. Each part takes its own legacy color. No offset is assigned
 * here, unlike most sibling conversions.
 */
using System.Collections.Generic;
using DravaRia.Analysis.Metadata;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using IKHMetadata = DravaRia.Analysis.Metadata.IKH;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class IKHConfiguration : StudyConfigurationFactory
    {
        public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState)
        {
            state.Configuration = new StudyConfigurationState("IKH");
            var configurationValues = new List<StudyPropertyNameValue>();
            configurationValues.Add(new StudyPropertyNameValue(IKHMetadata.KijunPeriodPropertyId, settings.BaseInfo["_termT"].AsInt32()));
            configurationValues.Add(new StudyPropertyNameValue(IKHMetadata.TenkanPeriodPropertyId, settings.BaseInfo["_termK"].AsInt32()));
            configurationValues.Add(new StudyPropertyNameValue(IKHMetadata.SenkouBPeriodPropertyId, settings.BaseInfo["_termS"].AsInt32()));
            configurationValues.Add(new StudyPropertyNameValue(IKHMetadata.ChikouPeriodPropertyId, settings.BaseInfo["_termC"].AsInt32()));

            state.Configuration.PropertyValues = configurationValues.ToArray();
            state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);

            // Parts are added in the order KijunSen, TenkanSen, SenkouSpan, ChikouSpan, and the
            // resulting array keeps that order.
            var displaySeriesPartConfigurations = new List<DisplaySeriesPartConfigurationState>();
            // The legacy "_weight" is read again for each part, so all four parts get the same
            // thickness.
            displaySeriesPartConfigurations.Add(StateMigrationHelpers.ConfigureLineSeries(IKHMetadata.Parts.KijunSen,
                StateMigrationExtensions.ConvertColor(settings.DrawingInfo["_firstLineColor"]), settings.DrawingInfo["_weight"].AsInt32()));
            displaySeriesPartConfigurations.Add(StateMigrationHelpers.ConfigureLineSeries(IKHMetadata.Parts.TenkanSen,
                StateMigrationExtensions.ConvertColor(settings.DrawingInfo["_secondLineColor"]), settings.DrawingInfo["_weight"].AsInt32()));
            // SenkouSpan is the only band, so it takes two legacy colors, the third and the
            // fourth; that is how five legacy colors cover four parts.
            displaySeriesPartConfigurations.Add(StateMigrationHelpers.ConfigureBandSeries(IKHMetadata.Parts.SenkouSpan,
                StateMigrationExtensions.ConvertColor(settings.DrawingInfo["_thirdLineColor"]),
                StateMigrationExtensions.ConvertColor(settings.DrawingInfo["_fourthLineColor"]), settings.DrawingInfo["_weight"].AsInt32()));
            displaySeriesPartConfigurations.Add(StateMigrationHelpers.ConfigureLineSeries(IKHMetadata.Parts.ChikouSpan,
                StateMigrationExtensions.ConvertColor(settings.DrawingInfo["_fifthLineColor"]), settings.DrawingInfo["_weight"].AsInt32()));

            state.DisplaySeriesPartConfigurations = displaySeriesPartConfigurations.ToArray();
        }
    }
}
