/*
 * Holds cached instrument data sets and lookup maps, plus a SharedInstrumentInfo with localized
 * descriptions and trading units. Its two lookups share one pattern: try the exact culture name as
 * the key, and on a miss ask HasFallbackCulture for the next culture and recurse. A search
 * therefore walks from a specific culture toward its parent until it finds a hit or no fallback is
 * left, and then yields null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
    internal class InstrumentCacheData
    {
        private InstrumentTypes _instrumentsLegalTradeTypes;

		public InstrumentDataList Instruments { get; set; }
		public ExchangeDataList Exchanges { get; set; }
		public SectorDataList Sectors { get; set; }
        public TickSizeSchemeList TickSizeSchemes { get; set; }
        public InstrumentGroupList InstrumentGroups { get; set; }
        public InstrumentGroupList PositionsInstrumentGroups { get; set; }

        public TradeRegionList TradeRegions { get; set; }
        public InstrumentGroupCollectionList InstrumentGroupCollections { get; set; }
        public bool Incomplete { get; internal set; }
        public Dictionary<Instrument, InstrumentData> InstrumentDataCacheSymbolMap { get; set; }
        public Dictionary<string, IList<InstrumentData>> InstrumentDataCacheIsinMap { get; set; }
        public Dictionary<InstrumentPersistData, InstrumentData> InstrumentDataCacheUicMap { get; set; }
        public InstrumentTypes InstrumentsLegalTradeTypes { get => _instrumentsLegalTradeTypes; set => _instrumentsLegalTradeTypes = value; }

        /// <summary>
        /// SharedInfo starts as an instance whose dictionaries are null, so both lookups return
        /// null until the dictionaries are assigned.
        /// </summary>
        private SharedInstrumentInfo _sharedInfo = new SharedInstrumentInfo();
        public SharedInstrumentInfo SharedInfo { get => _sharedInfo; set => _sharedInfo = value; }

        public class SharedInstrumentInfo : ISharedInstrumentInfo
        {
            public Dictionary<DescriptionKey, string> InstrumentDescriptions { get; set; }
            public Dictionary<TradingUnitsKey, string> TradingUnits { get; set; }

            public string GetDescription(int uic, CultureInfo cultureInfo)
            {
                string result = null;
                if (InstrumentDescriptions != null && cultureInfo != null)
                {
                    // DescriptionKey compares the culture name ordinally, so en-GB and en-gb are
                    // different keys.
                    if (InstrumentDescriptions.TryGetValue(new DescriptionKey(uic, cultureInfo.Name), out result))
                        return result;

                    CultureInfo fallbackCultureInfo;
                    // For example, de-AT misses and recurses with de; if that also misses and no
                    // further fallback exists, null is returned.
                    if (HasFallbackCulture(cultureInfo, out fallbackCultureInfo))
                        return GetDescription(uic, fallbackCultureInfo);
                }
                return result;
            }

            public string GetTradingUnits(string key, CultureInfo cultureInfo)
            {
                string result = null;
                if (TradingUnits != null && cultureInfo != null)
                {
                    if (TradingUnits.TryGetValue(new TradingUnitsKey(key, cultureInfo.Name), out result))
                        return result;

                    CultureInfo fallbackCultureInfo;
                    if (HasFallbackCulture(cultureInfo, out fallbackCultureInfo))
                        return GetTradingUnits(key, fallbackCultureInfo);
                }
                return result;
            }

			/// <summary>
			/// Returns false when there is no next culture, leaving fallbackCultureInfo equal to
			/// the input.
			/// </summary>
			private static bool HasFallbackCulture(CultureInfo cultureInfo, out CultureInfo fallbackCultureInfo)
			{
				// Initialize to the existing CultureInfo, the out-variable simplifies the code below.
				fallbackCultureInfo = cultureInfo;

				// zh-TW and zh-CN, in any letter case, end the chain.
				if (string.Compare(cultureInfo.Name, "zh-TW", StringComparison.OrdinalIgnoreCase) == 0 ||
					string.Compare(cultureInfo.Name, "zh-CN", StringComparison.OrdinalIgnoreCase) == 0)
				{
					// We never fall back from these values.
					return false;
				}
				// A null parent, or the invariant culture's empty name, means there is no parent
				// to climb to; only the Chinese script and legacy names below are redirected.
				if (cultureInfo.Parent == null || string.IsNullOrEmpty(cultureInfo.Parent.Name))
				{
					// zh-Hant or zh-CHT retries as zh-TW, which the check above then stops, so a
					// miss there ends with null.
					if (string.Compare(cultureInfo.Name, "zh-Hant", StringComparison.OrdinalIgnoreCase) == 0 ||
						string.Compare(cultureInfo.Name, "zh-CHT", StringComparison.OrdinalIgnoreCase) == 0)
					{
						// Translate zh-Hant and zh-CHT to zh-TW
						fallbackCultureInfo = new CultureInfo("zh-TW", true);
						return true;
					}
					if (string.Compare(cultureInfo.Name, "zh-Hans", StringComparison.OrdinalIgnoreCase) == 0 ||
						string.Compare(cultureInfo.Name, "zh-CHS", StringComparison.OrdinalIgnoreCase) == 0)
					{
						// Translate zh-Hans and zh-CHS to zh-CN
						fallbackCultureInfo = new CultureInfo("zh-CN", true);
						return true;
					}
					// There are no fallback cultures available.
					return false;
				}
				// Otherwise the parent is tried next; fr-CA, for example, falls back to fr.
				fallbackCultureInfo = cultureInfo.Parent;
				return true;
			}
        }
    }
}
