/*
 * Writes small gzip-compressed XML instrument files into a fresh temporary folder, lists them as
 * modules, and builds an instrument cache from them through InstrumentBuilder. It then checks the
 * entries the cache yields: symbol, category, exchange, tick-size bands, persist keys and
 * tradability. Build is the shared path: each test passes pairs of module name and XML body and
 * inspects the returned cache directly. The remaining tests check lookup by symbol across several
 * types, the ids of general instrument groups, and the mapping of instrument types to categories,
 * preferred types and Instrument equality.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Instruments;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Enums;
using Dalneza.Mits2.Communication.InstrumentBitmask;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>
    /// The instrument cache built from instrument files (gzip-compressed XML) into InstrumentData
    /// entries, and the type rules the cache and the trade modules rest on.
    /// </summary>
    public class InstrumentTests
    {
        /// <summary>
        /// A module list row that knows only the module name and the file name; asking for any
        /// other column gives null.
        /// </summary>
        private sealed class Row : IDataRow
        {
            private readonly Dictionary<string, object> _values;
            public Row(string moduleName, string fileName)
            {
                _values = new Dictionary<string, object> { { "ModuleName", moduleName }, { "FileNameOrUrl", fileName } };
            }
            public object GetValue(string columnName)
            {
                object value;
                return _values.TryGetValue(columnName, out value) ? value : null;
            }
        }

        /// <summary>
        /// Reports the bitmask as ready and lists uic 211 as the only tradable uic, with no
        /// tradable option roots. This is why 211 comes out tradable and 212 does not in the first
        /// test.
        /// </summary>
        private sealed class Tradable : ITradableInstruments
        {
            public bool IsReady { get { return true; } }
            public bool IsOptionRootTradable(int optionRootId) { return false; }
            public bool IsUicTradable(int uic) { return uic == 211; }
        }

        /// <summary>
        /// Arguments come in pairs, module name then XML body without its root element, so the
        /// count must be even. Each call writes into its own randomly named folder, so builds never
        /// see each other's files.
        /// </summary>
        private static InstrumentCacheData Build(params string[] fileAndXml)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            var modules = new ModuleInfoList();
            for (int i = 0; i < fileAndXml.Length; i += 2)
            {
                // Files are named by pair index (0.xic, 2.xic, 4.xic), and the module row pairs
                // each given module name with the file written for it.
                string fileName = i + ".xic";
                // The GZipStream owns the FileStream. Disposing it at the end of the using flushes
                // the compressed data and closes the file before the builder reads it.
                using (var gz = new GZipStream(File.Create(Path.Combine(dir, fileName)), CompressionMode.Compress))
                {
                    // Wrapping the body in one InstrumentCache root makes several records of one
                    // file a single XML document.
                    byte[] xml = Encoding.UTF8.GetBytes("<InstrumentCache>" + fileAndXml[i + 1] + "</InstrumentCache>");
                    gz.Write(xml, 0, xml.Length);
                }
                modules.Add(new ModuleInfo(new Row(fileAndXml[i], fileName)));
            }
            var input = new InstrumentBuilder.InstrumentCacheInputData
            {
                Log = Logger.Log,
                DataPath = dir,
                PartnerLegalInstruments = InstrumentTypes.AllInstruments,
                // Shares only, so a stock record gives just its stock entry.
                ClientLegalInstruments = InstrumentTypes.Shares,
                ModuleList = modules,
                TradeableInstruments = new Tradable()
            };
            return InstrumentBuilder.BuildInstrumentData(input, new DynamicTickSizeSchemeManager());
        }

        [Fact]
        public void InstrumentFileRecordsBecomeCacheEntries()
        {
            // The template takes the uic at {0} and the symbol at {1}. LegalTradeTypes carries the
            // Shares flag as its integer value, and TickSizeSchemeID 7 points at the two bands
            // written in the General file.
            string stock = "<Stocks><UIC>{0}</UIC><Symbol>{1}</Symbol><Description>ABC Corp</Description><ExchangeID>1</ExchangeID>"
                + "<Decimals>2</Decimals><CurrencyCode>USD</CurrencyCode><LegalTradeTypes>" + (int)InstrumentTypes.Shares
                + "</LegalTradeTypes><TickSizeSchemeID>7</TickSizeSchemeID></Stocks>";
            InstrumentCacheData cache = Build(
                "InstrumentCache.Exchanges.xic", "<Exchanges><ExchangeID>1</ExchangeID><ShortDescription>NASDAQ</ShortDescription></Exchanges>",
                "InstrumentCache.General.xic", "<TickSizeSchemes><TickSizeSchemeID>7</TickSizeSchemeID><HighPrice>10</HighPrice><TickSize>0.01</TickSize></TickSizeSchemes>"
                    + "<TickSizeSchemes><TickSizeSchemeID>7</TickSizeSchemeID><HighPrice>1000</HighPrice><TickSize>0.05</TickSize></TickSizeSchemes>",
                "InstrumentCache.Stocks.xic", string.Format(stock, 211, "ABC:xnas") + string.Format(stock, 212, "XYZ:xnas"));

            InstrumentData abc = cache.Instruments.Single(i => i.Uic == 211);
            Assert.Equal("ABC:xnas", abc.Symbol);
            Assert.Equal(InstrumentTypes.Shares, abc.Type);
            Assert.Equal(InstrumentCategory.Stock, abc.InstrumentCategory);
            Assert.Equal("ABC Corp", abc.Description);
            Assert.Equal("USD", abc.Currency);
            Assert.Equal("NASDAQ", abc.Exchange.Text);
            Assert.True(abc.IsTradable);
            // The tick size follows the scheme's price bands.
            Assert.Equal(0.01, abc.GetTickSize(5.0));
            // Scheme 7 has bands with high prices 10 and 1000. A price of 5 lies under 10 and gets
            // 0.01; a price of 50 lies above 10 and up to 1000, so it gets 0.05.
            Assert.Equal(0.05, abc.GetTickSize(50.0));
            // The persist key gives back the uic and type the cache looks the entry up by.
            var key = (IInstrumentPersistDataAccess)abc.GetPersistData();
            Assert.Equal(211, InstrumentPersistData.GetUic(key.PersistId));
            Assert.Equal(abc.Type, InstrumentPersistData.GetInstrumentTypes(key.PersistId));
            // Equal persist data built from -1, uic 211 and Shares shows that the entry's key
            // carries nothing else that differs.
            Assert.Equal(abc.GetPersistData(), InstrumentPersistData.CreateFromIds(-1, 211, InstrumentTypes.Shares));

            // The bitmask does not list 212: no trade types, not tradable.
            InstrumentData xyz = cache.Instruments.Single(i => i.Uic == 212);
            Assert.False(xyz.IsTradable);
            Assert.Equal(InstrumentTypes.None, xyz.TradableInstrumentTypes);
        }

        [Fact]
        public void AnEmptyRecordOrAFileCutShortKeepsTheOtherRecords()
        {
            string exchanges = "<Exchanges><ExchangeID>1</ExchangeID><ShortDescription>NASDAQ</ShortDescription></Exchanges>";
            // Each record ends in a newline, so the empty element and every record stand on lines
            // of their own.
            string stock = "<Stocks><UIC>{0}</UIC><Symbol>{1}</Symbol><ExchangeID>1</ExchangeID><CurrencyCode>USD</CurrencyCode><LegalTradeTypes>"
                + (int)InstrumentTypes.Shares + "</LegalTradeTypes></Stocks>\n";

            // A record written as an empty element does not swallow the records after it.
            InstrumentCacheData cache = Build("InstrumentCache.Exchanges.xic", exchanges,
                "InstrumentCache.Stocks.xic", "<Stocks/>\n" + string.Format(stock, 211, "ABC:xnas") + string.Format(stock, 212, "XYZ:xnas"));
            // Only positive uics are compared, so an entry with a uic of zero or less left by the
            // empty element does not count. Both full records must still be present, in uic order.
            Assert.Equal(new[] { 211, 212 }, cache.Instruments.Select(i => i.Uic).Where(uic => uic > 0).OrderBy(uic => uic));

            // A file cut short inside a tag keeps the records before it, and the cache is marked incomplete.
            cache = Build("InstrumentCache.Exchanges.xic", exchanges, "InstrumentCache.Stocks.xic", string.Format(stock, 211, "ABC:xnas") + "<Sto");
            Assert.True(cache.Incomplete);
            Assert.Equal("ABC:xnas", cache.Instruments.Single(i => i.Uic == 211).Symbol);
        }

        [Fact]
        public void ASymbolLookupWithSeveralTypesFindsAnInstrumentOfOneOfThem()
        {
            string stock = "<Stocks><UIC>211</UIC><Symbol>ABC:xnas</Symbol><ExchangeID>1</ExchangeID><CurrencyCode>USD</CurrencyCode><LegalTradeTypes>"
                + (int)InstrumentTypes.Shares + "</LegalTradeTypes></Stocks>";
            InstrumentCacheData cache = Build("InstrumentCache.Exchanges.xic", "<Exchanges><ExchangeID>1</ExchangeID><ShortDescription>NASDAQ</ShortDescription></Exchanges>",
                "InstrumentCache.Stocks.xic", stock);

            // The lookup asks for two types at once. The entry's type, Shares, is one of them, so
            // it is found and keeps Shares as its type.
            InstrumentData found = CacheSymbolMapHandler.LookUpInSymbolMap("ABC:xnas", InstrumentTypes.Shares | InstrumentTypes.MutualFunds, cache, InstrumentTypes.AllInstruments);
            Assert.Equal(211, found.Uic);
            Assert.Equal(InstrumentTypes.Shares, found.Type);
            // Asking for Shares alone returns the very same InstrumentData object, not an equal
            // copy.
            Assert.Same(found, CacheSymbolMapHandler.LookUpInSymbolMap("ABC:xnas", InstrumentTypes.Shares, cache, InstrumentTypes.AllInstruments));
            // Asking for MutualFunds alone finds nothing. The result is a non-null entry whose
            // IsValid is false, since reading IsValid on null would throw.
            Assert.False(CacheSymbolMapHandler.LookUpInSymbolMap("ABC:xnas", InstrumentTypes.MutualFunds, cache, InstrumentTypes.AllInstruments).IsValid);
        }

        [Fact]
        public void GeneralGroupsOfDifferentTypesHaveDifferentIds()
        {
            // Every group gets the same name, view state and both offsets at GeneralGroupOffset,
            // so only the type and sub-type vary between the groups compared.
            Func<InstrumentTypes, InstrumentSubTypes, InstrumentGroup> group = (type, subType) => new InstrumentGroup(new InstrumentGroupBaseData { Name = "G" },
                type, InstrumentGroupType.General, subType, InstrumentGroup.GeneralGroupOffset, InstrumentGroup.GeneralGroupOffset, InstrumentGroupViewState.Static);

            // Forex forwards (type code 17) and futures strategies (16) against groups whose codes share the low four bits.
            Assert.NotEqual(group(InstrumentTypes.ForexSpot, InstrumentSubTypes.CfdEtf), group(InstrumentTypes.ForexForward, InstrumentSubTypes.None));
            Assert.NotEqual(group(InstrumentTypes.None, InstrumentSubTypes.CfdEtf), group(InstrumentTypes.FuturesStrategies, InstrumentSubTypes.None));
            // The id of a ForexSpot group without a sub-type is pinned to one fixed value. The
            // literal has its top bit set, which puts it above int.MaxValue, hence the unchecked
            // cast.
            Assert.Equal(unchecked((int)0x80100000), group(InstrumentTypes.ForexSpot, InstrumentSubTypes.None).Id);
        }

        [Fact]
        public void TypesMapToCategoriesAndPreferredTypes()
        {
            Assert.Equal(InstrumentCategory.CFD, InstrumentData.GetInstrumentCategory(InstrumentTypes.IndexCfd));
            // ForexSpot together with the OTC option bit maps to Forex, while the option bit alone
            // maps to ForexVanillaOptions, so the category depends on the whole combination of
            // bits.
            Assert.Equal(InstrumentCategory.Forex, InstrumentData.GetInstrumentCategory(InstrumentTypes.ForexSpot | InstrumentTypes.ForexSpotOTCOptionEU));
            Assert.Equal(InstrumentCategory.ForexVanillaOptions, InstrumentData.GetInstrumentCategory(InstrumentTypes.ForexSpotOTCOptionEU));
            // An index CFD is traded as the CFD, never as the index.
            Assert.Equal(InstrumentTypes.ContractsForDifference, InstrumentData.GetPreferredInstrumentType(InstrumentTypes.IndexCfd));
            // IndexCfd counts as a combination of types, which is why its preferred type above
            // picks one part of it.
            Assert.True(Instrument.IsCombinedInstrumentTypes(InstrumentTypes.IndexCfd));
            // Indices alone are not a tradable type.
            Assert.False(Instrument.IsTradableInstrumentType(InstrumentTypes.Indices));
            // Instruments are equal by symbol (case ignored) and a shared type bit.
            Assert.Equal(new Instrument("EURUSD", InstrumentTypes.ForexSpot | InstrumentTypes.ForexForward), new Instrument("eurusd", InstrumentTypes.ForexForward));
            // ForexSpot and ForexForward share no bit, so the same symbol still gives unequal
            // instruments.
            Assert.NotEqual(new Instrument("EURUSD", InstrumentTypes.ForexSpot), new Instrument("EURUSD", InstrumentTypes.ForexForward));
        }
    }
}
