/*
 * Migrates the ARO study: a period property, high/low source fields and a single "ARO" line part,
 * with the configuration created first and the offset copied from the settings last.
 */
using DravaRia.Analysis.Metadata;
using DravaRia.Common;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations {
  internal class AROConfiguration : StudyConfigurationFactory {
    public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
      state.Configuration = new StudyConfigurationState("ARO");
      state.Configuration.PropertyValues = StudyMigrationHelper.CreateStudyPropertiesWithPeriod(settings);
      state.Configuration.SourceFields = StudyMigrationHelper.CreateHLSourceFields(true, settings.SourceFields, parentState);
      state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "ARO");
      state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
    }
  }
}
