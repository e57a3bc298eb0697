/*
 * Migrates DMI into three line parts, "ADX", "+DI" and "-DI", plus a period property,
 * close/high/low source fields and the offset. The parts are added in that order and so appear in
 * that order in the stored array.
 */
using System.Linq;
using DravaRia.Control.Persisting.StateContainers;
using DravaRia.Common;
using DravaRia.Analysis.Metadata;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations {
  internal class DMIConfiguration : StudyConfigurationFactory {
    public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
      state.Configuration = new StudyConfigurationState("DMI");
      state.Configuration.PropertyValues = StudyMigrationHelper.CreateStudyPropertiesWithPeriod(settings);
      state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);
      var partConfigurations = new List<DisplaySeriesPartConfigurationState>();
      // All three lines share the "_weight" value but take their own colours. Each weight is
      // clamped to 1..5 by ConfigureLineSeries, so a weight of 7 draws every line at 5.
      partConfigurations.Add(StateMigrationHelpers.ConfigureLineSeries("ADX", settings.DrawingInfo["_adxLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
      partConfigurations.Add(StateMigrationHelpers.ConfigureLineSeries("+DI", settings.DrawingInfo["_pdiLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
      partConfigurations.Add(StateMigrationHelpers.ConfigureLineSeries("-DI", settings.DrawingInfo["_mdiLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
      state.DisplaySeriesPartConfigurations = partConfigurations.ToArray();
      state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
    }
  }
}
