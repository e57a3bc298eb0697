/*
 * Migrates Bollinger settings by reading the legacy "_average" value as the int period and
 * "_deviation" as the double standard deviation. It binds the default source field and builds a
 * band part, which takes its styling from the band builder.
 */
using System.Collections.Generic;
using DravaRia.Common;
using DravaRia.Analysis.Metadata;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations {

  internal class BOLLConfiguration : StudyConfigurationFactory {
    public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
      state.Configuration = new StudyConfigurationState("BOLL");
      var values = new List<StudyPropertyNameValue>();
      // Throws or misreads if "_average" is missing or not convertible, since the value is indexed
      // and converted directly.
      values.Add(new StudyPropertyNameValue(PeriodicStudyMetadataBase.PeriodPropertyId, settings.BaseInfo["_average"].AsInt32()));
      values.Add(new StudyPropertyNameValue(BOLL.StandardDeviationPropertyId, settings.BaseInfo["_deviation"].AsDouble()));
      state.Configuration.PropertyValues = values.ToArray();
      state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
      state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateBandPartConfiguration(settings, "BOLL");
      state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
    }
  }
}
