/*
 * Declares EMA as a periodic study whose single double-valued property is read from the legacy
 * "_smoothingFactor" key. The shared base logic replaces any value outside 1 to 1024 with 10.
 */
using DravaRia.Analysis.Metadata;
using DravaRia.Control.Persisting.StateContainers;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using EMAMetadata = DravaRia.Analysis.Metadata.EMA;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    /// <summary>
    /// This class is based on PeriodicStudyConfiguration class
    /// </summary>
    internal class EMAConfiguration : PeriodicStudyConfiguration<double>
    {
        public EMAConfiguration() : base("EMA", new PeriodPropertyMetadata<double>(PeriodicStudyMetadataBase.PeriodPropertyId, "_smoothingFactor", defaultValue: 10, minValue: 1, maxValue: 1024), outputPartName: EMAMetadata.Outputs.InputOutputParameterName)
        {


        }
    }

}
