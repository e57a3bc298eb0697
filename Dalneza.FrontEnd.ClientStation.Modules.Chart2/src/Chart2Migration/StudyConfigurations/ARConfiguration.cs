/*
 * Migrates the AR study: period property, high/low source fields and two line parts named
 * "AroonUp" and "AroonDown". The configuration must exist before its properties and offset are
 * set.
 */
using DravaRia.Analysis.Metadata;
using DravaRia.Common;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations {
  internal class ARConfiguration : StudyConfigurationFactory {
    public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
      state.Configuration = new StudyConfigurationState("AR");
      state.Configuration.PropertyValues = StudyMigrationHelper.CreateStudyPropertiesWithPeriod(settings);
      state.Configuration.SourceFields = StudyMigrationHelper.CreateHLSourceFields(true, settings.SourceFields, parentState);
      state.DisplaySeriesPartConfigurations = StudyMigrationHelper.Create2LinesPartConfiguration(settings, "AroonUp", "AroonDown");
      state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
    }
  }
}
