/*
 * Declares KSTMA as an integer periodic study. Its "_period" is kept when it lies between 1 and
 * 1024, and is otherwise replaced by 10.
 */
using DravaRia.Analysis.Metadata;
using KSTMAMetadata = DravaRia.Analysis.Metadata.KSTMA;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal class KSTMAConfiguration : PeriodicStudyConfiguration<int>
    {
        public KSTMAConfiguration() : base("KSTMA", new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, "_period", defaultValue: 10, minValue: 1, maxValue: 1024), outputPartName: KSTMAMetadata.Outputs.InputOutputParameterName)
        {


        }
    }

}
