/*
 * Declares KRI as a periodic study with one integer period read from the legacy "_period" key. The
 * shared base keeps values from 1 to 1024 and replaces any other value with 10.
 */
using DravaRia.Analysis.Metadata;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using KRIMetadata = DravaRia.Analysis.Metadata.KRI;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    /// <summary>
    /// This class is based on PeriodicStudyConfiguration class
    /// </summary>
    internal class KRIConfiguration : PeriodicStudyConfiguration<int>
    {
        public KRIConfiguration() : base("KRI", new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, "_period", defaultValue: 10, minValue: 1, maxValue: 1024), outputPartName: KRIMetadata.Outputs.InputOutputParameterName)
        {


        }
    }

}
