/*
 * Migrates the ATR study: a period property, close/high/low source fields and a single "ATR" line
 * part, with the configuration created first and the offset copied from the settings last.
 */
using DravaRia.Control.Persisting.StateContainers;
using DravaRia.Analysis.Metadata;
using DravaRia.Common;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations {
  internal class ATRConfiguration : StudyConfigurationFactory {
    public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
      state.Configuration = new StudyConfigurationState("ATR");
      state.Configuration.PropertyValues = StudyMigrationHelper.CreateStudyPropertiesWithPeriod(settings);
      state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);
      state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "ATR");
      state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
    }
  }
}
