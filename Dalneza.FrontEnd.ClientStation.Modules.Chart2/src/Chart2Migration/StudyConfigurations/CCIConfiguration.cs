/*
 * Migrates the CCI study with a period property, close/high/low source fields and a "CCI" line
 * part. Its fixed value lines come from the legacy optional lines when exactly three are present,
 * and otherwise from the CCI metadata defaults.
 */
using DravaRia.Analysis.Metadata;
using DravaRia.Common;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations {
  internal class CCIConfiguration : StudyConfigurationFactory {
    public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
      state.Configuration = new StudyConfigurationState("CCI");
      state.Configuration.PropertyValues = StudyMigrationHelper.CreateStudyPropertiesWithPeriod(settings);
      state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);
      state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "CCI");
      var study = new CCI();
      // Any count other than three, including null or empty, falls back to the metadata defaults.
      if (settings.OptionalLines != null && settings.OptionalLines.Count == 3) {
        // The legacy list is read in reverse: index 2 becomes High, 1 becomes Middle and 0 becomes
        // Low.
        var high = StudyMigrationHelper.CreateFixedLineFromSettingsValue("High", settings.OptionalLines[2]);
        var middle = StudyMigrationHelper.CreateFixedLineFromSettingsValue("Middle", settings.OptionalLines[1]);
        var low = StudyMigrationHelper.CreateFixedLineFromSettingsValue("Low", settings.OptionalLines[0]);

        state.Configuration.FixedValueLines = new StudyFixedValueLine[] { high, middle, low };
      } else {
        var lines = StudyMigrationHelper.CreateFixedLinesFromMetadata(study.Metadata.DefaultFixedVariables);
        state.Configuration.FixedValueLines = lines;
      }
      state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
    }
  }
}
