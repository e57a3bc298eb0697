/*
 * Maps the SUM study through the shared periodic base by passing its short name, the Period
 * settings key, the numbers 10, 1 and 1024, and the text "SUM".
 */
using DravaRia.Analysis;
using DravaRia.Control.Persisting;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    using DravaRia.Analysis.Metadata;
    internal class SUMConfiguration: PeriodicStudyConfiguration<int>
    { 
        public SUMConfiguration() : base(SUM.DefaultShortName, new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, SettingsKey.Period, 10, 1, 1024), "SUM")
        {}
    }
}
