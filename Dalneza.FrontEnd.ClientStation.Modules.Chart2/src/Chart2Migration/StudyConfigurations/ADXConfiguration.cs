/*
 * Migrates the ADX study: a period property, close/high/low source fields and a single "ADX" line
 * part, with the configuration created before any of its members are assigned and the offset
 * copied last.
 */
using DravaRia.Analysis.Metadata;
using DravaRia.Common;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations {
  internal class ADXConfiguration : StudyConfigurationFactory {
    public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
      state.Configuration = new StudyConfigurationState("ADX");
      state.Configuration.PropertyValues = StudyMigrationHelper.CreateStudyPropertiesWithPeriod(settings);
      state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);
      state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "ADX");
      state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
    }
  }
}
