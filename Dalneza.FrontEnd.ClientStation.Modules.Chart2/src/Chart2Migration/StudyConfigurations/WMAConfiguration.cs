/*
 * Maps the WMA study through the shared periodic base with its short name, the Period settings
 * key, the numbers 10, 1 and 1024, and the text "WMA".
 */
using DravaRia.Analysis;
using DravaRia.Control.Persisting;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    using DravaRia.Analysis.Metadata;
    internal class WMAConfiguration: PeriodicStudyConfiguration<int>
    {
        public WMAConfiguration()
            : base(WMA.DefaultShortName, new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, SettingsKey.Period, 10, 1, 1024),"WMA")
        {}
    }
}
