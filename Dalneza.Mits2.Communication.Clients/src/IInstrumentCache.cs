/*
 * Disposable cache of instrument reference data: instruments, exchanges, sectors, trade regions
 * and instrument groups, with lookups by symbol, Uic, ISIN, persisted data or option root id. Most
 * instrument lookups take an InstrumentTypes filter, and several also take InstrumentOptions flags
 * that steer filtering and alternatives. Readiness shows through IsInstrumentDataReady,
 * InstrumentFilesReady and HasInstrumentCacheBuildingFailed, and InstrumentCacheUpdated signals
 * that the cached data changed.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients
{
    public interface IInstrumentCache : IDisposable
    {
        InstrumentDataList Instruments { get; }

        InstrumentTypes InstrumentsLegalTradeTypes { get; }

        ExchangeDataList Exchanges { get; }

        SectorDataList Sectors { get; }

        TradeRegionList TradeRegions { get; }

        InstrumentGroupList InstrumentGroups { get; }

        InstrumentGroupList PositionsInstrumentGroups { get; }
        InstrumentGroupCollectionList InstrumentGroupCollections { get; }

        ForexOptionStrategyTypes LegalOptionStrategyTypes { get; }

        bool IsInstrumentDataReady { get; }

        /// <summary>
        /// The only settable member of this interface, so code outside the cache can change this
        /// flag.
        /// </summary>
        bool InstrumentFilesReady { get; set; }

        bool HasInstrumentCacheBuildingFailed { get; }

        InstrumentData GetInstrument(string symbol, InstrumentTypes type);

        InstrumentData GetInstrument(int uic, InstrumentTypes type);

        InstrumentData GetInstrumentFromIsin(string isin, InstrumentTypes type);

        InstrumentData GetInstrument(InstrumentPersistData persistData, TradeRegion tradeRegion, InstrumentTypes typeFilter, InstrumentOptions options);

        InstrumentDataList GetInstruments(IEnumerable<InstrumentPersistData> persistDataList, TradeRegion tradeRegion, InstrumentTypes typeFilter, InstrumentOptions options);

        InstrumentData GetOptionRoot(int optionRootId, InstrumentTypes type);

        InstrumentData GetInstrumentOrOptionRoot(int optionRootId, int uic, InstrumentTypes type);

        InstrumentData DissolveInstrument(InstrumentData instrument);

        InstrumentDataList GetDerivedInstruments(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options);

        InstrumentDataList GetBaseInstruments(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options);

        /// <summary>
        /// Group lookups come in four forms: by int id or by persisted data, each with or without a
        /// trade region.
        /// </summary>
        InstrumentGroup GetInstrumentGroup(int instrumentGroupId);

        InstrumentGroup GetInstrumentGroup(InstrumentPersistData persistData);

        InstrumentGroup GetInstrumentGroup(int instrumentGroupId, int tradeRegionId);

        InstrumentGroup GetInstrumentGroup(InstrumentPersistData persistData, TradeRegion tradeRegion);

        InstrumentGroupCollection GetInstrumentGroupCollection(int instrumentGroupCollectionId);

        InstrumentGroupCollection GetInstrumentGroupCollection(InstrumentPersistData persistData);

        /// <summary>
        /// Reads an InstrumentOptions mask; SmartMode there is 0x05, so passing it also sets
        /// Tradable.
        /// </summary>
        bool FilterInstrument(InstrumentData instrument, InstrumentOptions options);

        /// <summary>
        /// InstrumentTypes is described as a bit-mask in IConnection, so the returned value may
        /// combine several type bits.
        /// </summary>
        InstrumentTypes GetInstrumentTypes(string contractType, string symbol, bool onlyReturnPrimaryType);

        event EventHandler InstrumentCacheUpdated;
    }
}
