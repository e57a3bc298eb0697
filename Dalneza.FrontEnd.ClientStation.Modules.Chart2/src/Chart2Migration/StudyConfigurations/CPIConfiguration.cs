/*
 * Migrates CPI by copying three int properties from BaseInfo: "_period", "_fastPeriod" and
 * "_slowPeriod". It then binds the default source field, builds a single "CPI" line part and
 * copies the offset.
 */
using System.Linq;
using DravaRia.Control.Persisting.StateContainers;
using DravaRia.Common;
using DravaRia.Analysis.Metadata;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations {
  internal class CPIConfiguration : StudyConfigurationFactory {
    public override void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
      state.Configuration = new StudyConfigurationState("CPI");
      var values = new List<StudyPropertyNameValue>();
      // Each key is indexed directly, so all three must be present and convertible to int.
      values.Add(new StudyPropertyNameValue(CPI.PeriodPropertyId, settings.BaseInfo["_period"].AsInt32()));
      values.Add(new StudyPropertyNameValue(CPI.FastPeriodPropertyId, settings.BaseInfo["_fastPeriod"].AsInt32()));
      values.Add(new StudyPropertyNameValue(CPI.SlowPeriodPropertyId, settings.BaseInfo["_slowPeriod"].AsInt32()));
      state.Configuration.PropertyValues = values.ToArray();
      state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
      state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "CPI");
      state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
    }
  }
}
