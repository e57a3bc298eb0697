/*
 * Migrates the AD study and its ADO variant into persisted study state. Both overrides create the
 * configuration first, because every later step writes into state.Configuration. They then set
 * empty properties and the shared close/high/low/volume source fields, build a single line part
 * named after the study, and copy the offset.
 */
using System.Collections.Generic;
using DravaRia.Analysis.Metadata;
using DravaRia.Common;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations {

  internal class ADConfiguration : StudyConfigurationFactory {
    public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
      state.Configuration = new StudyConfigurationState("AD");
      // AD takes no tunable properties, so an empty array is stored rather than a period list.
      state.Configuration.PropertyValues = new StudyPropertyNameValue[] { };
      state.Configuration.SourceFields = CreateADSourceFields(settings, parentState);
      state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "AD");
      state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
    }

    /// <summary>
    /// Reads the first three legacy source fields positionally as close, high and low, so
    /// settings.SourceFields needs at least three entries. Volume is always bound to the fixed
    /// volume field.
    /// </summary>
    protected StudyFieldNameValue[] CreateADSourceFields(Settings.ChartSettings settings, DisplaySeriesState parentState) {
      return new List<StudyFieldNameValue> {
        StudyMigrationHelper.CreateField(FieldNames.Close, FieldNames.CloseFields, settings.SourceFields[0], parentState),
        StudyMigrationHelper.CreateField(FieldNames.High, FieldNames.HighFields, settings.SourceFields[1], parentState),
        StudyMigrationHelper.CreateField(FieldNames.Low, FieldNames.LowFields, settings.SourceFields[2], parentState),
        new StudyFieldNameValue(DravaRia.Analysis.Metadata.StudyBase.VolumeSourceField, FieldNames.Volume)
      }.ToArray();
    }
  }

  internal class ADOConfiguration : ADConfiguration {
    public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
      state.Configuration = new StudyConfigurationState("ADO");
      state.Configuration.PropertyValues = new StudyPropertyNameValue[] { };
      state.Configuration.SourceFields = CreateADSourceFields(settings, parentState);
      state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "ADO");
      state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
    }
  }
}
