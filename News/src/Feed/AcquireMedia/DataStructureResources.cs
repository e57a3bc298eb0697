using System.Collections.Generic;
using News.Feed.Common;

namespace News.Feed.AcquireMedia
{
    /// <summary>
    /// The code trees and maps built from a feed's resources: the filter trees and their
    /// validators, the asset transformer and the maps that turn the server's codes back into the
    /// client's. Tree codes carry their category prefix (IS/, SB/, GE/), so the validators add none.
    /// </summary>
    internal class DataStructureResources : Singleton<DataStructureResources>
    {
        public XmlTree Countries { get; private set; }
        public XmlTree Sectors { get; private set; }
        public XmlTree Subjects { get; private set; }
        public XmlTree Sources { get; private set; }
        public IParameterDetails CountryValidator { get; private set; }
        public IParameterDetails SectorValidator { get; private set; }
        public IParameterDetails SubjectValidator { get; private set; }
        public AssetParameterDetails StockTransformer { get; private set; }
        public XmlMap ExchangeReverse { get; private set; }
        public Dictionary<string, string> InstrumentOverrideReverse { get; private set; }
        public Dictionary<string, string> ForexMap { get; private set; }

        public void Load(AcquireMediaResources resources)
        {
            Countries = new XmlTree(resources[AcquireMediaResourceType.Geography]);
            Sectors = new XmlTree(resources[AcquireMediaResourceType.Sectors]);
            Subjects = new XmlTree(resources[AcquireMediaResourceType.Subjects]);
            Sources = new XmlTree(resources[AcquireMediaResourceType.Sources]);
            CountryValidator = new ValidatingParameterDetails("", Countries);
            SectorValidator = new ValidatingParameterDetails("", Sectors);
            SubjectValidator = new ValidatingParameterDetails("", Subjects);

            var instrumentOverride = new XmlMap(resources[AcquireMediaResourceType.InstrumentOverride]);
            StockTransformer = new AssetParameterDetails(
                new XmlMap(resources[AcquireMediaResourceType.Exchanges]).Map,
                new XmlMap(resources[AcquireMediaResourceType.Futures]).Map,
                instrumentOverride.Map);
            InstrumentOverrideReverse = instrumentOverride.ReverseMap;
            ExchangeReverse = new XmlMap(resources[AcquireMediaResourceType.ExchangesReverse]);
            ForexMap = new XmlMap(resources[AcquireMediaResourceType.ForexMap]).Map;
        }
    }
}
