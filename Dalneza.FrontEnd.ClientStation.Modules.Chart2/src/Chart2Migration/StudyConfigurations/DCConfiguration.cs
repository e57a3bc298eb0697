/*
 * Migrates the DC study into a middle line part plus an upper/lower band part, both drawn from
 * DrawingInfo colours and the shared "_weight".
 */
using System.Collections.Generic;
using DravaRia.Common;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations {

  internal class DCConfiguration : StudyConfigurationFactory {
    public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
      state.Configuration = new StudyConfigurationState("DC");
      state.Configuration.PropertyValues = StudyMigrationHelper.CreateStudyPropertiesWithPeriod(settings);
      state.Configuration.SourceFields = StudyMigrationHelper.CreateHLSourceFields(true, settings.SourceFields, parentState);
      var partConfigurations = new List<DisplaySeriesPartConfigurationState>();
      // The third colour styles the "DC Line" part, and its weight is clamped to 1..5 by
      // ConfigureLineSeries.
      partConfigurations.Add(StateMigrationHelpers.ConfigureLineSeries("DC Line", settings.DrawingInfo["_thirdLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
      partConfigurations.Add(StateMigrationHelpers.ConfigureBandSeries("DC Band", settings.DrawingInfo["_firstLineColor"].ConvertColor(), settings.DrawingInfo["_secondLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
      state.DisplaySeriesPartConfigurations = partConfigurations.ToArray();

      state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
    }
  }
}
