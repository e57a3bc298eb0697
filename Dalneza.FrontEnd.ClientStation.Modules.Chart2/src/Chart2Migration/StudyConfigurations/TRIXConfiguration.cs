/*
 * Maps the TRIX study through the shared periodic base by reading the TRIX SmoothingFactor
 * settings key into the period property. It passes 5, 1 and 250 where the SUM and WMA mappings
 * pass 10, 1 and 1024.
 */
using DravaRia.Analysis;
using DravaRia.Common;
using DravaRia.Control.Persisting;
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    using DravaRia.Analysis.Metadata;
    internal class TRIXConfiguration : PeriodicStudyConfiguration<int>
    {

        public TRIXConfiguration()
        : base(TRIX.DefaultShortName, new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, SettingsKey.TRIX.SmoothingFactor, 5, 1, 250), "TRIX")
        { }

    }
}
