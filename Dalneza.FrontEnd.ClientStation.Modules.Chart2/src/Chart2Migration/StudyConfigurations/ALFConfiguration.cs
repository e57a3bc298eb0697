/*
 * Sets up ALF as a periodic study of int, passing the period property id, the settings key
 * "_period" and the arguments 10, 1 and 1024.
 */
using DravaRia.Control.Persisting.StateContainers;
using DravaRia.Common;
using DravaRia.Analysis.Metadata;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations {
  internal class ALFConfiguration : PeriodicStudyConfiguration<int> {
    public ALFConfiguration() : base("ALF", new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, "_period", 10, 1, 1024), "ALF") { }
  }
}
