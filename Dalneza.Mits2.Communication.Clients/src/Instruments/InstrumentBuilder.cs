/*
 * Builds the client's in-memory instrument cache from a set of cache files. BuildInstrumentData
 * first has LoadBaseData read each part listed in s_instrumentCacheParts, in table order, into a
 * BaseData object of raw arrays. MakeInstrumentDataCache then turns those arrays into read-only
 * lists of exchanges, sectors, tick schemes, regions and instruments. It also links related
 * instruments and builds the instrument groups. If a single part reports a read error, the result
 * is only marked Incomplete, but an exception while loading or building gives null. Building also
 * writes to shared state: it registers tick schemes and option roots with the
 * DynamicTickSizeSchemeManager and updates related-type fields on the loaded base data objects.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Enums;
using Dalneza.Mits2.Communication.Helpers;
using Dalneza.Mits2.Communication.InstrumentBitmask;

#endregion Using Directives

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
  /// <summary>
  /// A static builder whose only fields are the read-only tables s_instrumentCacheParts and
  /// GeneralGroupViewStates, so calls share no mutable state except the objects passed in.
  /// </summary>
  internal class InstrumentBuilder
  {
    /// <summary>
    /// Entry point. It returns null when loading throws (LoadBaseData then gives null) or when
    /// building fails. Otherwise it returns the cache, with Incomplete set if any part reported an
    /// error. The tick scheme manager is filled as a side effect, so it can hold registrations even
    /// when null is returned.
    /// </summary>
    internal static InstrumentCacheData BuildInstrumentData(InstrumentBuilder.InstrumentCacheInputData icid, DynamicTickSizeSchemeManager tickSchemeManager)
    {
      icid.Log.Debug("InstrumentCache - loading instrument files");
      bool errorOccured;
      // errorOccured only matters when baseData is not null; on an exception LoadBaseData sets the
      // flag to true, returns null, and the method stops here.
      InstrumentBuilder.BaseData baseData = InstrumentBuilder.LoadBaseData(icid, out errorOccured);
      if (baseData == null)
        return (InstrumentCacheData) null;
      icid.Log.Debug("InstrumentCache - creating instrument list");
      InstrumentCacheData cacheData = InstrumentBuilder.MakeInstrumentDataCache(icid, baseData, tickSchemeManager);
      // Incomplete is copied from the load flag, so a cache built from partly read files is still
      // returned, but marked.
      if (cacheData != null)
        cacheData.Incomplete = errorOccured;
      return cacheData;
    }

    /// <summary>
    /// Builds every list of the cache in a fixed order: exchanges, sectors, tick schemes, shared
    /// descriptions and trading units, regions, group collections and schedules. It then makes one
    /// or more InstrumentData entries per visible instrument, runs two passes that link related
    /// types, and finally builds the instrument groups, which need the sorted instrument list. Any
    /// non-critical exception, including a duplicate key in the many Dictionary.Add and
    /// ToDictionary calls, is logged and turns the whole result into null.
    /// </summary>
    private static InstrumentCacheData MakeInstrumentDataCache(InstrumentBuilder.InstrumentCacheInputData icid, InstrumentBuilder.BaseData cacheBaseData, DynamicTickSizeSchemeManager tickSchemeManager)
    {
      // Instruments, exchanges and sectors are required. Tick schemes, descriptions, trading units
      // and the two group arrays are null-checked where they are used, while regions, group
      // collections and schedule arrays are iterated directly.
      if (cacheBaseData.Instruments == null || cacheBaseData.Exchanges == null || cacheBaseData.Sectors == null)
        return (InstrumentCacheData) null;
      InstrumentCacheData instrumentCacheData = new InstrumentCacheData();
      try
      {
        // Collects the union of the types of every InstrumentData created below; it is stored as
        // InstrumentsLegalTradeTypes at the end.
        InstrumentTypes instrumentsLegalTradeTypes = InstrumentTypes.Null;
        // Types the client may see, computed from the partner and client masks; every later
        // visibility filter in this method uses this one mask.
        InstrumentTypes visibleInstruments = Connection.GetClientVisibleInstruments(icid.PartnerLegalInstruments, icid.ClientLegalInstruments);
        ExchangeDataList exchangeList = new ExchangeDataList(cacheBaseData.Exchanges.Length);
        foreach (ExchangeBaseData exchange in cacheBaseData.Exchanges)
        {
          ExchangeData exchangeData = new ExchangeData(exchange);
          exchangeList.Add(exchangeData);
        }
        // Lists are sorted and frozen before the id dictionaries below are built from them;
        // sorting does not change which ids are present.
        exchangeList.Sort();
        instrumentCacheData.Exchanges = exchangeList;
        instrumentCacheData.Exchanges.MakeReadOnly();
        // Capacity is one more than the sector count to leave room for the extra sector added
        // after the loop.
        SectorDataList sectorList = new SectorDataList(cacheBaseData.Sectors.Length + 1);
        foreach (SectorBaseData sector in cacheBaseData.Sectors)
        {
          SectorData sectorData = new SectorData(sector);
          sectorList.Add(sectorData);
        }
        // An extra sector built from null is always added, so the list holds one more entry than
        // the loaded sectors. Its Id becomes a key in sectorsById like any other, and if it equals
        // a loaded id, ToDictionary throws.
        SectorData emptySector = new SectorData((SectorBaseData) null);
        sectorList.Add(emptySector);
        sectorList.Sort();
        instrumentCacheData.Sectors = sectorList;
        instrumentCacheData.Sectors.MakeReadOnly();
        // One scheme per distinct scheme id, sorted by id; see GenerateTickSizeSchemeList.
        instrumentCacheData.TickSizeSchemes = InstrumentBuilder.GenerateTickSizeSchemeList(cacheBaseData);
        instrumentCacheData.TickSizeSchemes.MakeReadOnly();
        // Descriptions and trading units go into SharedInfo, which every InstrumentData below
        // receives as its ISharedInstrumentInfo.
        instrumentCacheData.SharedInfo.InstrumentDescriptions = InstrumentBuilder.GenerateInstrumentDescriptions(cacheBaseData);
        instrumentCacheData.SharedInfo.TradingUnits = InstrumentBuilder.GenerateTradingUnitsCollection(cacheBaseData);
        TradeRegionList tradeRegions = InstrumentBuilder.GenerateTradeRegionList(cacheBaseData);
        tradeRegions.Sort();
        instrumentCacheData.TradeRegions = tradeRegions;
        instrumentCacheData.TradeRegions.MakeReadOnly();
        // Group collections keep file order; unlike regions, they are not sorted.
        InstrumentGroupCollectionList groupCollectionList = InstrumentBuilder.GenerateInstrumentGroupCollectionList(cacheBaseData);
        instrumentCacheData.InstrumentGroupCollections = groupCollectionList;
        instrumentCacheData.InstrumentGroupCollections.MakeReadOnly();
        // Id lookups for the per-instrument loop. ToDictionary throws on a duplicate id, and the
        // catch turns that into a null cache.
        Dictionary<int, ExchangeData> exchangesById = ((IEnumerable<ExchangeData>) exchangeList).ToDictionary<ExchangeData, int>((Func<ExchangeData, int>) (ed => ed.Id));
        Dictionary<int, SectorData> sectorsById = ((IEnumerable<SectorData>) sectorList).ToDictionary<SectorData, int>((Func<SectorData, int>) (sd => sd.Id));
        Dictionary<int, TickSizeScheme> tickSchemesById = ((IEnumerable<TickSizeScheme>) instrumentCacheData.TickSizeSchemes).ToDictionary<TickSizeScheme, int>((Func<TickSizeScheme, int>) (ts => ts.Id));
        // The scheme map is registered before the instrument loop, which then adds option-root
        // tick mappings to the same manager.
        tickSchemeManager.RegisterTickSchemeMap(tickSchemesById);
        // Groups schedule items by ScheduleId into one TradingSchedule each, keeping the order in
        // which items were read. Example: items (id 4, t1), (id 9, t2), (id 4, t3) give schedule 4
        // = [t1, t3] and schedule 9 = [t2].
        Dictionary<int, TradingSchedule> schedulesById = new Dictionary<int, TradingSchedule>();
        foreach (TradingScheduleItemBaseData scheduleItemBaseData in cacheBaseData.TradingScheduleItemBaseData)
        {
          if (schedulesById.ContainsKey(scheduleItemBaseData.ScheduleId))
          {
            schedulesById[scheduleItemBaseData.ScheduleId].Add(new TradingScheduleItem(scheduleItemBaseData.Time, scheduleItemBaseData.State));
          }
          else
          {
            TradingSchedule tradingSchedule = new TradingSchedule();
            tradingSchedule.Add(new TradingScheduleItem(scheduleItemBaseData.Time, scheduleItemBaseData.State));
            schedulesById.Add(scheduleItemBaseData.ScheduleId, tradingSchedule);
          }
        }
        // Schedules are frozen only after all items are added, because the loop above may append
        // to any of them at any point.
        foreach (TradingSchedule tradingSchedule in schedulesById.Values)
          tradingSchedule.MakeReadOnly();
        // Maps each Uic to its schedule map row; a Uic listed twice makes ToDictionary throw and
        // the cache null.
        Dictionary<int, TradingScheduleMapBaseData> scheduleMapByUic = ((IEnumerable<TradingScheduleMapBaseData>) cacheBaseData.TradingScheduleMapBaseData).ToDictionary<TradingScheduleMapBaseData, int>((Func<TradingScheduleMapBaseData, int>) (tsi => tsi.Uic));
        // When both Stock and StockCfd are visible, one stock can yield both a Stock entry and a
        // StockCfd entry, so the capacities double. Example: 5,000 instruments give an initial
        // capacity of 10,000; otherwise 5,000.
        int capacityFactor = (visibleInstruments & (InstrumentTypes.Stock | InstrumentTypes.StockCfd)) == (InstrumentTypes.Stock | InstrumentTypes.StockCfd) ? 2 : 1;
        InstrumentDataList instruments = new InstrumentDataList(cacheBaseData.Instruments.Length * capacityFactor);
        Dictionary<InstrumentPersistData, InstrumentData> instrumentsByPersistData = new Dictionary<InstrumentPersistData, InstrumentData>(cacheBaseData.Instruments.Length * capacityFactor);
        // These lookups feed the relation passes after the loop: option entries by root, and base
        // data by Uic or, for a Uic of -1, by option root.
        Dictionary<int, InstrumentData> instrumentsByOptionRoot = new Dictionary<int, InstrumentData>(cacheBaseData.Instruments.Length);
        Dictionary<int, InstrumentBaseData> baseDataByUic = new Dictionary<int, InstrumentBaseData>(cacheBaseData.Instruments.Length);
        Dictionary<int, InstrumentBaseData> baseDataByOptionRoot = new Dictionary<int, InstrumentBaseData>(cacheBaseData.Instruments.Length);
        // The visible part of each base instrument's type mask is split into several
        // InstrumentData entries, one per type family, in a fixed order. Each branch clears its
        // bits from availableTypes, and the earlier branches stop once nothing is left. All
        // entries of one instrument share the exchange, sector, tick scheme, schedule and
        // tradability worked out first.
        foreach (InstrumentBaseData instrument in cacheBaseData.Instruments)
        {
          string symbol = instrument.Symbol;
          // Instruments with no visible type are skipped completely: no entries, no option-root
          // registration and no place in the relation lookups.
          InstrumentTypes availableTypes = instrument.InstrumentTypes & visibleInstruments;
          if (availableTypes != InstrumentTypes.Null)
          {
            // A Uic of 0 or below marks an option root, which is tradable when OptionRootId is
            // non-negative and the root is tradable. Otherwise the Uic must be tradable and its
            // subtype allowed by the partner mask. Example: Uic 0 with OptionRootId 12 only asks
            // IsOptionRootTradable(12).
            bool isTradable = instrument.Uic <= 0 ? instrument.OptionRootId >= 0 && icid.TradeableInstruments.IsOptionRootTradable(instrument.OptionRootId) : icid.TradeableInstruments.IsUicTradable(instrument.Uic) && InstrumentBuilder.IsSubTypeTradable(instrument.InstrumentSubType, icid.PartnerInstrumentSubTypeMask);
            InstrumentTypes clientVisibleTypes = availableTypes;
            int exchangeId = instrument.ExchangeId;
            ExchangeData exchange = (ExchangeData) null;
            // A negative id is not looked up and leaves the reference null; an id missing from the
            // map also leaves null, without an error.
            if (exchangeId >= 0)
              exchangesById.TryGetValue(exchangeId, out exchange);
            int sectorId = instrument.SectorId;
            SectorData sector = (SectorData) null;
            // Unlike the other lookups, a sector id of -1 is looked up too; any other negative id
            // leaves the sector null.
            if (sectorId == -1 || sectorId >= 0)
              sectorsById.TryGetValue(sectorId, out sector);
            int tickSizeSchemeId = instrument.TickSizeSchemeId;
            TickSizeScheme tickSizeScheme = (TickSizeScheme) null;
            if (tickSizeSchemeId >= 0)
              tickSchemesById.TryGetValue(tickSizeSchemeId, out tickSizeScheme);
            TradingSchedule tradingSchedule = (TradingSchedule) null;
            // The schedule is found in two steps, Uic to map row and then map row to schedule. No
            // row, a ScheduleId of -1 or an unknown schedule each leave it null.
            if (instrument.Uic != -1)
            {
              TradingScheduleMapBaseData uic;
              scheduleMapByUic.TryGetValue(instrument.Uic, out uic);
              if (uic != null && uic.ScheduleId != -1)
                schedulesById.TryGetValue(uic.ScheduleId, out tradingSchedule);
            }
            // Every visible option root registers its single-leg and multi-leg expiry tick
            // mappings with the shared manager, whatever entries it produces below.
            if (instrument.OptionRootId >= 0)
            {
              tickSchemeManager.RegisterOptionRoot(instrument.OptionRootId, instrument.ExpiryTickSizeMappings);
              tickSchemeManager.RegisterMultiLegOptionRoot(instrument.OptionRootId, instrument.ExpiryMultiLegTickSizeMappings);
            }
            // Trade types are limited both to what the instrument allows and to what the client
            // sees, and are empty when the instrument is not tradable. Example: LegalTradeTypes
            // Stock|StockCfd with only Stock visible gives Stock.
            InstrumentTypes innerTradableInstrumentTypes = isTradable ? instrument.LegalTradeTypes & availableTypes : InstrumentTypes.Null;
            // Add throws on a repeated Uic or option root, which ends the build with a null cache;
            // an instrument whose Uic and option root are both -1 is indexed in neither map.
            if (instrument.Uic != -1)
              baseDataByUic.Add(instrument.Uic, instrument);
            else if (instrument.OptionRootId != -1)
              baseDataByOptionRoot.Add(instrument.OptionRootId, instrument);
            // An instrument visible as both StockIndex and StockCfd becomes one combined index CFD
            // entry. Both bits are then cleared, so the separate StockCfd and StockIndex branches
            // below never fire for it.
            if ((availableTypes & (InstrumentTypes.StockIndex | InstrumentTypes.StockCfd)) == (InstrumentTypes.StockIndex | InstrumentTypes.StockCfd))
            {
              // clientVisibleTypes is the instrument's full visible mask and is passed unchanged
              // to every entry, while the second argument narrows to this entry's own types.
              InstrumentData data = new InstrumentData(symbol, availableTypes & (InstrumentTypes.StockIndex | InstrumentTypes.StockCfd), instrument, clientVisibleTypes, innerTradableInstrumentTypes, isTradable, exchange, sector, (ITickSizeScheme) tickSizeScheme, tradingSchedule, (ISharedInstrumentInfo) instrumentCacheData.SharedInfo);
              instruments.Add(data);
              // Each entry's persist data must be unique across all instruments; a repeat makes
              // Add throw and the cache null.
              instrumentsByPersistData.Add(data.GetPersistData(), data);
              instrumentsLegalTradeTypes |= data.InstrumentTypes;
              availableTypes &= ~(InstrumentTypes.StockIndex | InstrumentTypes.StockCfd);
              if (availableTypes == InstrumentTypes.Null)
                continue;
            }
            // A remaining StockCfd bit is skipped when the instrument carries both StockIndex and
            // StockCfd but the client cannot see both. The continue then also drops every later
            // type of this instrument.
            if ((availableTypes & InstrumentTypes.StockCfd) == InstrumentTypes.StockCfd)
            {
              if ((instrument.InstrumentTypes & (InstrumentTypes.StockIndex | InstrumentTypes.StockCfd)) == (InstrumentTypes.StockIndex | InstrumentTypes.StockCfd) && (visibleInstruments & (InstrumentTypes.StockIndex | InstrumentTypes.StockCfd)) != (InstrumentTypes.StockIndex | InstrumentTypes.StockCfd))
              {
                continue;
              }
              else
              {
                // StockIndex cannot be in availableTypes here, because having it together with
                // StockCfd would have been handled and cleared above, so the mask yields StockCfd
                // alone.
                InstrumentData data = new InstrumentData(symbol, availableTypes & (InstrumentTypes.StockIndex | InstrumentTypes.StockCfd), instrument, clientVisibleTypes, innerTradableInstrumentTypes, isTradable, exchange, sector, (ITickSizeScheme) tickSizeScheme, tradingSchedule, (ISharedInstrumentInfo) instrumentCacheData.SharedInfo);
                instruments.Add(data);
                instrumentsByPersistData.Add(data.GetPersistData(), data);
                instrumentsLegalTradeTypes |= data.InstrumentTypes;
                availableTypes &= ~InstrumentTypes.StockCfd;
                if (availableTypes == InstrumentTypes.Null)
                  continue;
              }
            }
            // Stock entry; when both Stock and StockCfd are visible, this is the second entry for
            // the same instrument.
            if ((availableTypes & InstrumentTypes.Stock) == InstrumentTypes.Stock)
            {
              InstrumentData data = new InstrumentData(symbol, availableTypes & InstrumentTypes.Stock, instrument, clientVisibleTypes, innerTradableInstrumentTypes, isTradable, exchange, sector, (ITickSizeScheme) tickSizeScheme, tradingSchedule, (ISharedInstrumentInfo) instrumentCacheData.SharedInfo);
              instruments.Add(data);
              instrumentsByPersistData.Add(data.GetPersistData(), data);
              instrumentsLegalTradeTypes |= data.InstrumentTypes;
              availableTypes &= ~InstrumentTypes.Stock;
              if (availableTypes == InstrumentTypes.Null)
                continue;
            }
            // Same rule as the StockCfd branch: a plain StockIndex entry is not made for an index
            // CFD instrument unless both bits are visible.
            if ((availableTypes & InstrumentTypes.StockIndex) == InstrumentTypes.StockIndex)
            {
              if ((instrument.InstrumentTypes & (InstrumentTypes.StockIndex | InstrumentTypes.StockCfd)) == (InstrumentTypes.StockIndex | InstrumentTypes.StockCfd) && (visibleInstruments & (InstrumentTypes.StockIndex | InstrumentTypes.StockCfd)) != (InstrumentTypes.StockIndex | InstrumentTypes.StockCfd))
              {
                continue;
              }
              else
              {
                InstrumentData data = new InstrumentData(symbol, availableTypes & InstrumentTypes.StockIndex, instrument, clientVisibleTypes, innerTradableInstrumentTypes, isTradable, exchange, sector, (ITickSizeScheme) tickSizeScheme, tradingSchedule, (ISharedInstrumentInfo) instrumentCacheData.SharedInfo);
                instruments.Add(data);
                instrumentsByPersistData.Add(data.GetPersistData(), data);
                instrumentsLegalTradeTypes |= data.InstrumentTypes;
                availableTypes &= ~InstrumentTypes.StockIndex;
                if (availableTypes == InstrumentTypes.Null)
                  continue;
              }
            }
            // All forex types visible on the instrument go into a single entry, not one entry per
            // forex type.
            if ((availableTypes & (InstrumentTypes.Forex | InstrumentTypes.ForexForward | InstrumentTypes.ForexSwap | InstrumentTypes.ForexVanillaOption | InstrumentTypes.ForexBarrierOption | InstrumentTypes.ForexTouchOption | InstrumentTypes.ForexDigitalOption | InstrumentTypes.ForexBinaryOption)) != InstrumentTypes.Null)
            {
              InstrumentTypes legalTradeTypes = innerTradableInstrumentTypes;
              // Forward trading is removed from this entry when all of these hold: forwards are
              // otherwise allowed, clients and a DMA list are present, and every distinct
              // ClientClassForex among the clients finds this Uic in the DMA list. Example: client
              // classes 1, 1 and 3 give {1, 3}. If Find succeeds for both, ForexForward is
              // cleared; if either fails, it stays.
              if ((legalTradeTypes & InstrumentTypes.ForexForward) != InstrumentTypes.Null && icid.Clients != null && (icid.Clients.Count > 0 && icid.ForexDmaInstrumentList != null) && icid.ForexDmaInstrumentList.Count > 0)
              {
                if (icid.Clients.Select<Client, int>((Func<Client, int>) (c => c.ClientClassForex)).Distinct<int>().All<int>((Func<int, bool>) (c => icid.ForexDmaInstrumentList.Find(instrument.Uic, c) != null)))
                  legalTradeTypes &= ~InstrumentTypes.ForexForward;
              }
              // Only this forex entry gets legalTradeTypes, which may lack ForexForward; the other
              // branches pass innerTradableInstrumentTypes.
              InstrumentData data = new InstrumentData(symbol, availableTypes & (InstrumentTypes.Forex | InstrumentTypes.ForexForward | InstrumentTypes.ForexSwap | InstrumentTypes.ForexVanillaOption | InstrumentTypes.ForexBarrierOption | InstrumentTypes.ForexTouchOption | InstrumentTypes.ForexDigitalOption | InstrumentTypes.ForexBinaryOption), instrument, clientVisibleTypes, legalTradeTypes, isTradable, exchange, sector, (ITickSizeScheme) tickSizeScheme, tradingSchedule, (ISharedInstrumentInfo) instrumentCacheData.SharedInfo);
              instruments.Add(data);
              instrumentsByPersistData.Add(data.GetPersistData(), data);
              instrumentsLegalTradeTypes |= data.InstrumentTypes;
              availableTypes &= ~(InstrumentTypes.Forex | InstrumentTypes.ForexForward | InstrumentTypes.ForexSwap | InstrumentTypes.ForexVanillaOption | InstrumentTypes.ForexBarrierOption | InstrumentTypes.ForexTouchOption | InstrumentTypes.ForexDigitalOption | InstrumentTypes.ForexBinaryOption);
              if (availableTypes == InstrumentTypes.Null)
                continue;
            }
            // Futures and CFDs on futures carry their expiry series and whether any member of it
            // is tradable; see GetInstrumentSeries.
            if ((availableTypes & InstrumentTypes.Future) == InstrumentTypes.Future)
            {
              bool futureSeriesTradable;
              ICollection<InstrumentBaseData> instrumentSeries = InstrumentBuilder.GetInstrumentSeries(instrument, cacheBaseData, visibleInstruments, icid, out futureSeriesTradable);
              // Only the futures and CFD-on-futures entries are constructed with the series
              // arguments.
              InstrumentData data = new InstrumentData(symbol, availableTypes & InstrumentTypes.Future, instrument, clientVisibleTypes, innerTradableInstrumentTypes, isTradable, exchange, sector, (ITickSizeScheme) tickSizeScheme, tradingSchedule, (ISharedInstrumentInfo) instrumentCacheData.SharedInfo, instrumentSeries, futureSeriesTradable);
              instruments.Add(data);
              instrumentsByPersistData.Add(data.GetPersistData(), data);
              instrumentsLegalTradeTypes |= data.InstrumentTypes;
              availableTypes &= ~InstrumentTypes.Future;
              if (availableTypes == InstrumentTypes.Null)
                continue;
            }
            if ((availableTypes & InstrumentTypes.Fund) == InstrumentTypes.Fund)
            {
              InstrumentData data = new InstrumentData(symbol, availableTypes & InstrumentTypes.Fund, instrument, clientVisibleTypes, innerTradableInstrumentTypes, isTradable, exchange, sector, (ITickSizeScheme) tickSizeScheme, tradingSchedule, (ISharedInstrumentInfo) instrumentCacheData.SharedInfo);
              instruments.Add(data);
              instrumentsByPersistData.Add(data.GetPersistData(), data);
              instrumentsLegalTradeTypes |= data.InstrumentTypes;
              availableTypes &= ~InstrumentTypes.Fund;
              if (availableTypes == InstrumentTypes.Null)
                continue;
            }
            if ((availableTypes & InstrumentTypes.CfdOnFutures) == InstrumentTypes.CfdOnFutures)
            {
              bool seriesTradable;
              ICollection<InstrumentBaseData> instrumentSeries = InstrumentBuilder.GetInstrumentSeries(instrument, cacheBaseData, visibleInstruments, icid, out seriesTradable);
              InstrumentData data = new InstrumentData(symbol, availableTypes & InstrumentTypes.CfdOnFutures, instrument, clientVisibleTypes, innerTradableInstrumentTypes, isTradable, exchange, sector, (ITickSizeScheme) tickSizeScheme, tradingSchedule, (ISharedInstrumentInfo) instrumentCacheData.SharedInfo, instrumentSeries, seriesTradable);
              instruments.Add(data);
              instrumentsByPersistData.Add(data.GetPersistData(), data);
              instrumentsLegalTradeTypes |= data.InstrumentTypes;
              availableTypes &= ~InstrumentTypes.CfdOnFutures;
              if (availableTypes == InstrumentTypes.Null)
                continue;
            }
            // From Bond onward the branches do not continue when nothing is left; the remaining
            // type checks then simply fail.
            if ((availableTypes & InstrumentTypes.Bond) == InstrumentTypes.Bond)
            {
              InstrumentData data = new InstrumentData(symbol, availableTypes & InstrumentTypes.Bond, instrument, clientVisibleTypes, innerTradableInstrumentTypes, isTradable, exchange, sector, (ITickSizeScheme) tickSizeScheme, tradingSchedule, (ISharedInstrumentInfo) instrumentCacheData.SharedInfo);
              instruments.Add(data);
              instrumentsByPersistData.Add(data.GetPersistData(), data);
              instrumentsLegalTradeTypes |= data.InstrumentTypes;
              availableTypes &= ~InstrumentTypes.Bond;
            }
            // Option entries are also indexed by option root for the relation passes; Add throws
            // if the root is already indexed, which ends the build with a null cache.
            if ((availableTypes & InstrumentTypes.FuturesOption) == InstrumentTypes.FuturesOption)
            {
              InstrumentData data = new InstrumentData(symbol, availableTypes & InstrumentTypes.FuturesOption, instrument, clientVisibleTypes, innerTradableInstrumentTypes, isTradable, exchange, sector, (ITickSizeScheme) tickSizeScheme, tradingSchedule, (ISharedInstrumentInfo) instrumentCacheData.SharedInfo);
              instruments.Add(data);
              instrumentsByPersistData.Add(data.GetPersistData(), data);
              instrumentsByOptionRoot.Add(instrument.OptionRootId, data);
              instrumentsLegalTradeTypes |= data.InstrumentTypes;
              availableTypes &= ~InstrumentTypes.FuturesOption;
            }
            if ((availableTypes & InstrumentTypes.StockIndexOption) == InstrumentTypes.StockIndexOption)
            {
              InstrumentData data = new InstrumentData(symbol, availableTypes & InstrumentTypes.StockIndexOption, instrument, clientVisibleTypes, innerTradableInstrumentTypes, isTradable, exchange, sector, (ITickSizeScheme) tickSizeScheme, tradingSchedule, (ISharedInstrumentInfo) instrumentCacheData.SharedInfo);
              instruments.Add(data);
              instrumentsByPersistData.Add(data.GetPersistData(), data);
              instrumentsByOptionRoot.Add(instrument.OptionRootId, data);
              instrumentsLegalTradeTypes |= data.InstrumentTypes;
              availableTypes &= ~InstrumentTypes.StockIndexOption;
            }
            if ((availableTypes & InstrumentTypes.StockOption) == InstrumentTypes.StockOption)
            {
              InstrumentData data = new InstrumentData(symbol, availableTypes & InstrumentTypes.StockOption, instrument, clientVisibleTypes, innerTradableInstrumentTypes, isTradable, exchange, sector, (ITickSizeScheme) tickSizeScheme, tradingSchedule, (ISharedInstrumentInfo) instrumentCacheData.SharedInfo);
              instruments.Add(data);
              instrumentsByPersistData.Add(data.GetPersistData(), data);
              instrumentsByOptionRoot.Add(instrument.OptionRootId, data);
              instrumentsLegalTradeTypes |= data.InstrumentTypes;
              availableTypes &= ~InstrumentTypes.StockOption;
            }
            if ((availableTypes & InstrumentTypes.FuturesStrategy) == InstrumentTypes.FuturesStrategy)
            {
              InstrumentData data = new InstrumentData(symbol, availableTypes & InstrumentTypes.FuturesStrategy, instrument, clientVisibleTypes, innerTradableInstrumentTypes, isTradable, exchange, sector, (ITickSizeScheme) tickSizeScheme, tradingSchedule, (ISharedInstrumentInfo) instrumentCacheData.SharedInfo);
              instruments.Add(data);
              instrumentsByPersistData.Add(data.GetPersistData(), data);
              instrumentsLegalTradeTypes |= data.InstrumentTypes;
              availableTypes &= ~InstrumentTypes.FuturesStrategy;
            }
          }
        }
        // First relation pass. For an entry with a base instrument, the base's data gains this
        // entry's type and this entry's data gains the base type. For an entry with option roots,
        // the underlying and each root's data gain each other's types. For a strategy, each leg's
        // data gains the strategy type and the strategy's data gains the leg types. Tradable sets
        // are updated only when the contributing side is tradable.
        foreach (InstrumentData instrumentData in instruments)
        {
          if (instrumentData.BaseInstrumentUic != -1)
          {
            InstrumentBaseData ibd;
            if (baseDataByUic.TryGetValue(instrumentData.BaseInstrumentUic, out ibd))
            {
              ibd.RelatedInstrumentTypes |= ((Instrument) instrumentData).Type;
              if (instrumentData.IsTradable)
                ibd.RelatedTradableInstrumentTypes |= ((Instrument) instrumentData).Type;
            }
            InstrumentBaseData relatedBaseData;
            if (baseDataByUic.TryGetValue(instrumentData.Uic, out relatedBaseData))
            {
              relatedBaseData.RelatedInstrumentTypes |= instrumentData.BaseInstrumentType;
              InstrumentData relatedInstrument;
              // The base type is added to the tradable set only if an entry exists for the base
              // Uic and type and that entry is tradable.
              if (instrumentsByPersistData.TryGetValue(InstrumentPersistData.CreateFromIds(-1, instrumentData.BaseInstrumentUic, instrumentData.BaseInstrumentType), out relatedInstrument) && relatedInstrument.IsTradable)
                relatedBaseData.RelatedTradableInstrumentTypes |= instrumentData.BaseInstrumentType;
            }
          }
          else if (instrumentData.OptionRootIds != null)
          {
            InstrumentBaseData ibd;
            if (baseDataByUic.TryGetValue(instrumentData.Uic, out ibd))
            {
              // Option roots of -1 are ignored. Example: an underlying with roots [5, -1] links
              // only to root 5, through the option entry indexed under 5 and the base data stored
              // under 5.
              foreach (int optionRootId in instrumentData.OptionRootIds)
              {
                if (optionRootId != -1)
                {
                  InstrumentData relatedInstrument;
                  if (instrumentsByOptionRoot.TryGetValue(optionRootId, out relatedInstrument))
                  {
                    ibd.RelatedInstrumentTypes |= ((Instrument) relatedInstrument).Type;
                    if (relatedInstrument.IsTradable)
                      ibd.RelatedTradableInstrumentTypes |= ((Instrument) relatedInstrument).Type;
                  }
                  InstrumentBaseData relatedBaseData;
                  if (baseDataByOptionRoot.TryGetValue(optionRootId, out relatedBaseData))
                  {
                    relatedBaseData.RelatedInstrumentTypes |= ((Instrument) instrumentData).Type;
                    if (instrumentData.IsTradable)
                      relatedBaseData.RelatedTradableInstrumentTypes |= ((Instrument) instrumentData).Type;
                  }
                }
              }
            }
          }
          else
          {
            InstrumentBaseData ibd;
            // Only entries with legs and with base data under their own Uic take part; legs whose
            // Uic is -1 are skipped.
            if (instrumentData.HasUnderlyingLegs && baseDataByUic.TryGetValue(instrumentData.Uic, out ibd))
            {
              foreach (IStrategyLeg leg in (IEnumerable<IStrategyLeg>) instrumentData.UnderlyingLegs.Legs)
              {
                if (leg.Uic != -1)
                {
                  InstrumentBaseData relatedBaseData;
                  if (baseDataByUic.TryGetValue(leg.Uic, out relatedBaseData))
                  {
                    relatedBaseData.RelatedInstrumentTypes |= ((Instrument) instrumentData).Type;
                    if (instrumentData.IsTradable)
                      relatedBaseData.RelatedTradableInstrumentTypes |= ((Instrument) instrumentData).Type;
                  }
                  ibd.RelatedInstrumentTypes |= leg.InstrumentType;
                  InstrumentData relatedInstrument;
                  if (instrumentsByPersistData.TryGetValue(InstrumentPersistData.CreateFromIds(-1, leg.Uic, leg.InstrumentType), out relatedInstrument) && relatedInstrument.IsTradable)
                    ibd.RelatedTradableInstrumentTypes |= leg.InstrumentType;
                }
              }
            }
          }
        }
        // Second relation pass. It reads RelatedInstrumentTypes from the InstrumentData entries,
        // while the first pass wrote to InstrumentBaseData objects. Because it runs as a separate
        // loop, every direct link has been recorded before anything is copied. Each entry's data
        // takes over the sets of its base entry, option roots' data take over this entry's sets,
        // and a strategy takes over its legs' sets.
        foreach (InstrumentData instrumentData in instruments)
        {
          if (instrumentData.BaseInstrumentUic != -1)
          {
            InstrumentBaseData ibaseData;
            InstrumentData relatedInstrument;
            // The base entry is matched on its Uic and base type; if either lookup fails, nothing
            // is copied.
            if (baseDataByUic.TryGetValue(instrumentData.Uic, out ibaseData) && instrumentsByPersistData.TryGetValue(InstrumentPersistData.CreateFromIds(-1, instrumentData.BaseInstrumentUic, instrumentData.BaseInstrumentType), out relatedInstrument))
            {
              ibaseData.RelatedInstrumentTypes |= relatedInstrument.RelatedInstrumentTypes;
              ibaseData.RelatedTradableInstrumentTypes |= relatedInstrument.RelatedTradableInstrumentTypes;
            }
          }
          else if (instrumentData.OptionRootIds != null)
          {
            foreach (int optionRootId in instrumentData.OptionRootIds)
            {
              InstrumentBaseData ibd;
              if (optionRootId != -1 && baseDataByOptionRoot.TryGetValue(optionRootId, out ibd))
              {
                ibd.RelatedInstrumentTypes |= instrumentData.RelatedInstrumentTypes;
                ibd.RelatedTradableInstrumentTypes |= instrumentData.RelatedTradableInstrumentTypes;
              }
            }
          }
          else
          {
            InstrumentBaseData ibd;
            if (instrumentData.HasUnderlyingLegs && baseDataByUic.TryGetValue(instrumentData.Uic, out ibd))
            {
              foreach (IStrategyLeg leg in (IEnumerable<IStrategyLeg>) instrumentData.UnderlyingLegs.Legs)
              {
                if (leg.Uic != -1)
                {
                  InstrumentData relatedInstrument;
                  if (instrumentsByPersistData.TryGetValue(InstrumentPersistData.CreateFromIds(-1, leg.Uic, leg.InstrumentType), out relatedInstrument))
                  {
                    ibd.RelatedInstrumentTypes |= relatedInstrument.RelatedInstrumentTypes;
                    ibd.RelatedTradableInstrumentTypes |= relatedInstrument.RelatedTradableInstrumentTypes;
                  }
                }
              }
            }
          }
        }
        // Sorting happens after both passes, which walk the list in build order;
        // GenerateInstrumentGroups below reads the sorted, frozen list through the cache object.
        instruments.Sort();
        instrumentCacheData.Instruments = instruments;
        instrumentCacheData.Instruments.MakeReadOnly();
        instrumentCacheData.InstrumentsLegalTradeTypes = instrumentsLegalTradeTypes;
        // Groups are added in this order: groups from the loaded files, then positions groups,
        // then general groups for each view state. The list is frozen only after all three have
        // been added.
        instrumentCacheData.InstrumentGroups = InstrumentBuilder.GenerateInstrumentGroups(cacheBaseData, instrumentCacheData, visibleInstruments);
        // Positions groups use the partner and client legal masks combined with AND, rather than
        // the result of GetClientVisibleInstruments.
        instrumentCacheData.PositionsInstrumentGroups = InstrumentBuilder.GeneratePositionsInstrumentGroups(icid.PartnerLegalInstruments & icid.ClientLegalInstruments);
        instrumentCacheData.InstrumentGroups.AddRange((IEnumerable<InstrumentGroup>) instrumentCacheData.PositionsInstrumentGroups);
        IEnumerable<InstrumentGroup> generalInstrumentGroups = InstrumentBuilder.GenerateGeneralInstrumentGroups(instrumentCacheData, visibleInstruments);
        instrumentCacheData.InstrumentGroups.AddRange(generalInstrumentGroups);
        instrumentCacheData.InstrumentGroups.MakeReadOnly();
      }
      catch (Exception ex)
      {
        // Critical exceptions are rethrown; anything else is logged and the half-built cache
        // discarded, so callers get either a finished cache or null.
        if (ExceptionHelper.IsCriticalException(ex))
          throw;
        icid.Log.Error("InstrumentCache - failed to generate instrument list", ex);
        instrumentCacheData = (InstrumentCacheData) null;
      }
      return instrumentCacheData;
    }

    /// <summary>
    /// A subtype of None, or a partner mask of None, counts as tradable. Otherwise the subtype is
    /// mapped to a mask and must overlap the partner mask. Example: with a partner mask of None
    /// every subtype passes.
    /// </summary>
    private static bool IsSubTypeTradable(InstrumentSubTypes subType, InstrumentSubTypeMask partnerInstrumentSubTypeMask)
    {
      if (subType != InstrumentSubTypes.None && partnerInstrumentSubTypeMask != InstrumentSubTypeMask.None)
        return (SubTypeHelper.MapToSubTypeMask(subType) & partnerInstrumentSubTypeMask) != InstrumentSubTypeMask.None;
      return true;
    }

    /// <summary>
    /// Returns every loaded instrument that shares ibd's ContinuousUic, except the continuous
    /// instrument itself (the one whose Uic equals ContinuousUic), sorted by ExpiryDate ascending.
    /// Members are included whatever their visibility. oneInSeriesIsTradable is true when at least
    /// one member has a tradable Uic, a legal trade type the client sees, and an allowed subtype.
    /// Each call scans the whole instrument array.
    /// </summary>
    private static ICollection<InstrumentBaseData> GetInstrumentSeries(InstrumentBaseData ibd, InstrumentBuilder.BaseData cacheBaseData, InstrumentTypes clientVisibleInstruments, InstrumentBuilder.InstrumentCacheInputData icid, out bool oneInSeriesIsTradable)
    {
      List<InstrumentBaseData> instrumentBaseDataList = new List<InstrumentBaseData>();
      oneInSeriesIsTradable = false;
      // Instruments without a continuous Uic get an empty series and a false flag, never null.
      if (ibd.ContinuousUic == -1)
        return (ICollection<InstrumentBaseData>) instrumentBaseDataList;
      foreach (InstrumentBaseData instrument in cacheBaseData.Instruments)
      {
        if (ibd.ContinuousUic == instrument.ContinuousUic && instrument.ContinuousUic != -1 && instrument.Uic != instrument.ContinuousUic)
        {
          instrumentBaseDataList.Add(instrument);
          if (icid.TradeableInstruments.IsUicTradable(instrument.Uic) && (clientVisibleInstruments & instrument.LegalTradeTypes) != InstrumentTypes.Null && InstrumentBuilder.IsSubTypeTradable(instrument.InstrumentSubType, icid.PartnerInstrumentSubTypeMask))
            oneInSeriesIsTradable = true;
        }
      }
      // List.Sort is not stable, so members with equal expiry dates can come out in any order.
      instrumentBaseDataList.Sort((Comparison<InstrumentBaseData>)((a, b) => DateTime.Compare(a.ExpiryDate, b.ExpiryDate)));
      return (ICollection<InstrumentBaseData>) instrumentBaseDataList;
    }

    /// <summary>
    /// Keys are (Uic, LanguageCode); a repeated pair makes Add throw, which the caller turns into a
    /// null cache. A null array gives an empty dictionary.
    /// </summary>
    private static Dictionary<DescriptionKey, string> GenerateInstrumentDescriptions(InstrumentBuilder.BaseData cacheBaseData)
    {
      Dictionary<DescriptionKey, string> dictionary = new Dictionary<DescriptionKey, string>();
      if (cacheBaseData.InstrumentDescriptions != null)
      {
        foreach (InstrumentDescriptionBaseData description in cacheBaseData.InstrumentDescriptions)
          dictionary.Add(new DescriptionKey(description.Uic, description.LanguageCode), description.Text);
      }
      return dictionary;
    }

    /// <summary>
    /// Keys are (Key, LanguageCode); a repeated pair throws just like the description table, and a
    /// null array gives an empty dictionary.
    /// </summary>
    private static Dictionary<TradingUnitsKey, string> GenerateTradingUnitsCollection(InstrumentBuilder.BaseData cacheBaseData)
    {
      Dictionary<TradingUnitsKey, string> dictionary = new Dictionary<TradingUnitsKey, string>();
      if (cacheBaseData.TradingUnits != null)
      {
        foreach (TradingUnitsBaseData tradingUnit in cacheBaseData.TradingUnits)
          dictionary.Add(new TradingUnitsKey(tradingUnit.Key, tradingUnit.LanguageCode), tradingUnit.Text);
      }
      return dictionary;
    }

    /// <summary>
    /// Wraps each region row in a TradeRegion, keeping file order; the caller sorts the list.
    /// LoadBaseData always assigns an array, which is empty when nothing was read.
    /// </summary>
    private static TradeRegionList GenerateTradeRegionList(InstrumentBuilder.BaseData cacheBaseData)
    {
      TradeRegionList tradeRegionList = new TradeRegionList();
      foreach (TradeRegionBaseData regionData in cacheBaseData.TradeRegions)
      {
        TradeRegion tradeRegion = new TradeRegion(regionData);
        tradeRegionList.Add(tradeRegion);
      }
      return tradeRegionList;
    }

    /// <summary>
    /// Wraps each collection row in file order; the caller freezes the list without sorting it.
    /// </summary>
    private static InstrumentGroupCollectionList GenerateInstrumentGroupCollectionList(InstrumentBuilder.BaseData cacheBaseData)
    {
      InstrumentGroupCollectionList collectionList = new InstrumentGroupCollectionList();
      foreach (InstrumentGroupCollectionBaseData collectionData in cacheBaseData.InstrumentGroupCollections)
      {
        InstrumentGroupCollection groupCollection = new InstrumentGroupCollection(collectionData);
        collectionList.Add(groupCollection);
      }
      return collectionList;
    }

    /// <summary>
    /// Each distinct SchemeId yields one TickSizeScheme, and its constructor receives the whole row
    /// array, not just the matching rows. Later rows with an id already seen are skipped by the
    /// FindIndex check. Example: rows with ids 3, 1, 3, 2 give schemes 3, 1 and 2, sorted to 1, 2,
    /// 3.
    /// </summary>
    private static TickSizeSchemeList GenerateTickSizeSchemeList(InstrumentBuilder.BaseData cacheBaseData)
    {
      List<TickSizeScheme> list = new List<TickSizeScheme>();
      if (cacheBaseData.TickSizeSchemes != null)
      {
        foreach (TickSizeSchemeBaseData tickSizeScheme in cacheBaseData.TickSizeSchemes)
        {
          int schemeId = tickSizeScheme.SchemeId;
          if (list.FindIndex((Predicate<TickSizeScheme>) (s => s.Id == schemeId)) == -1)
          {
            TickSizeScheme scheme = new TickSizeScheme(schemeId, (IEnumerable<TickSizeSchemeBaseData>) cacheBaseData.TickSizeSchemes);
            list.Add(scheme);
          }
        }
      }
      TickSizeSchemeList tickSizeSchemeList = new TickSizeSchemeList((IEnumerable<TickSizeScheme>) list);
      // Math.Sign keeps the comparison result at -1, 0 or 1.
      tickSizeSchemeList.Sort((Comparison<TickSizeScheme>) ((x, y) => Math.Sign(x.Id - y.Id)));
      return tickSizeSchemeList;
    }

    /// <summary>
    /// Builds the groups defined in the group files. Entries are bucketed by IndicesId and ordered
    /// by DisplayOrder. Each group then becomes either one combined group or, when both Stock and
    /// StockCfd are visible, separate stock and CFD groups. Every member is a copy of a cache
    /// instrument carrying a persist id made from the group id and its position. Groups with no
    /// entries, or whose entries resolve to no instrument, are left out.
    /// </summary>
    private static InstrumentGroupList GenerateInstrumentGroups(InstrumentBuilder.BaseData cacheBaseData, InstrumentCacheData newCacheData, InstrumentTypes clientVisibleInstruments)
    {
      InstrumentGroupList instrumentGroupList = new InstrumentGroupList();
      if (cacheBaseData.InstrumentGroups != null && cacheBaseData.InstrumentGroupInstruments != null)
      {
        // A separate list sorted by Uic, so GetInstrumentsForUic can binary-search it without
        // reordering the cache's own list.
        InstrumentDataList instrumentsByUic = new InstrumentDataList((IEnumerable<InstrumentData>) newCacheData.Instruments);
        instrumentsByUic.Sort((IComparer<InstrumentData>) new InstrumentDataComparerUic());
        Dictionary<int, List<InstrumentGroupEntryBaseData>> dictionary = new Dictionary<int, List<InstrumentGroupEntryBaseData>>();
        foreach (InstrumentGroupEntryBaseData instrument in cacheBaseData.InstrumentGroupInstruments)
        {
          List<InstrumentGroupEntryBaseData> entryBaseDataList;
          if (dictionary.ContainsKey(instrument.IndicesId))
          {
            entryBaseDataList = dictionary[instrument.IndicesId];
          }
          else
          {
            entryBaseDataList = new List<InstrumentGroupEntryBaseData>();
            dictionary.Add(instrument.IndicesId, entryBaseDataList);
          }
          entryBaseDataList.Add(instrument);
        }
        // The comparer subtracts DisplayOrder values; entries with equal orders have no fixed
        // relative order.
        foreach (List<InstrumentGroupEntryBaseData> instrumentGroupEntryBaseDataList in dictionary.Values)
          instrumentGroupEntryBaseDataList.Sort((Comparison<InstrumentGroupEntryBaseData>) ((x, y) => x.DisplayOrder - y.DisplayOrder));
        foreach (InstrumentGroupBaseData instrumentGroupBaseData in cacheBaseData.InstrumentGroups)
        {
          List<InstrumentGroupEntryBaseData> entryBaseDataList;
          if (dictionary.TryGetValue(instrumentGroupBaseData.IndicesId, out entryBaseDataList))
          {
            InstrumentDataList givenSeriesInstruments = new InstrumentDataList();
            // keepCombined starts true unless both Stock and StockCfd are visible, and it can also
            // switch to true during the entry loop.
            bool keepCombined = (clientVisibleInstruments & (InstrumentTypes.Stock | InstrumentTypes.StockCfd)) != (InstrumentTypes.Stock | InstrumentTypes.StockCfd);
            // A group with a positive CollectionId is always kept combined.
            bool isCollection = instrumentGroupBaseData.CollectionId > 0;
            InstrumentDataList stockInstruments = keepCombined ? (InstrumentDataList) null : new InstrumentDataList();
            InstrumentDataList cfdInstruments = keepCombined ? (InstrumentDataList) null : new InstrumentDataList();
            InstrumentTypes instrumentsLegalTradeTypes = InstrumentTypes.Null;
            int groupIndex = 0;
            int stockIndex = 0;
            int cfdIndex = 0;
            InstrumentDataList entryInstruments = new InstrumentDataList();
            foreach (InstrumentGroupEntryBaseData groupEntryBaseData in entryBaseDataList)
            {
              entryInstruments.Clear();
              // A Null entry type means all cache entries for that Uic. A typed entry is cut down
              // to visible types and resolved to one instrument, and it is skipped if nothing is
              // visible or the result is not valid.
              if (groupEntryBaseData.InstrumentType == InstrumentTypes.Null)
              {
                InstrumentBuilder.GetInstrumentsForUic(groupEntryBaseData.Uic, instrumentsByUic, (ICollection<InstrumentData>) entryInstruments);
              }
              else
              {
                InstrumentTypes clientVisibleInstrumentTypes = groupEntryBaseData.InstrumentType & clientVisibleInstruments;
                if (clientVisibleInstrumentTypes == InstrumentTypes.Null)
                  continue;
                InstrumentData instrument = InstrumentCache.GetInstrument(groupEntryBaseData.Uic, clientVisibleInstrumentTypes, newCacheData, clientVisibleInstruments);
                if (!instrument.IsValid)
                  continue;
                entryInstruments.Add(instrument);
              }
              foreach (InstrumentData instrumentData in entryInstruments)
              {
                // Member persist ids put IndicesId in the upper 32 bits and a running position,
                // counted across all entries of the group, in the lower 32. Example: IndicesId 7
                // and position 2 give 7 × 2^32 + 2 = 30064771074.
                long groupId = (long) instrumentGroupBaseData.IndicesId << 32 | (uint) groupIndex++;
                InstrumentPersistData instrumentPersistData = InstrumentPersistData.CreateFromGroupPersistIds(groupId, 4294967296L);
                givenSeriesInstruments.Add(new InstrumentData(instrumentData, instrumentPersistData));
                // The group's own index instrument (a StockIndex whose Uic is the group's Uic)
                // adds nothing to the group's trade types; every other member adds its type.
                if (((Instrument) instrumentData).Type != InstrumentTypes.StockIndex || instrumentData.Uic != instrumentGroupBaseData.Uic)
                  instrumentsLegalTradeTypes |= ((Instrument) instrumentData).Type;
                if (!keepCombined)
                {
                  // The order of the checks matters: the Stock bit is tested first and StockCfd
                  // second, so an index CFD entry (StockIndex|StockCfd) lands in the CFD list, and
                  // only a pure StockIndex reaches the third case.
                  if ((((Instrument) instrumentData).Type & InstrumentTypes.Stock) == InstrumentTypes.Stock)
                  {
                    long collectionId = (long) instrumentGroupBaseData.IndicesId << 32 | (uint) stockIndex++;
                    stockInstruments.Add(new InstrumentData(instrumentData, InstrumentPersistData.CreateFromGroupPersistIds(collectionId, 4294967296L)));
                  }
                  else if ((((Instrument) instrumentData).Type & InstrumentTypes.StockCfd) == InstrumentTypes.StockCfd)
                  {
                    // CFD members use IndicesId + 1000000 in the upper bits, so their ids differ
                    // from the stock members of the same group. Example: IndicesId 7 and the first
                    // CFD member give (1000007 << 32) | 0.
                    long collectionId = (long) (instrumentGroupBaseData.IndicesId + 1000000) << 32 | (uint) cfdIndex++;
                    cfdInstruments.Add(new InstrumentData(instrumentData, InstrumentPersistData.CreateFromGroupPersistIds(collectionId, 4294967296L)));
                  }
                  else if (((Instrument) instrumentData).Type == InstrumentTypes.StockIndex)
                  {
                    // The group's own index goes to the front of both lists uncopied, keeping its
                    // original persist data; other indices are copied into both lists, taking the
                    // next stock and CFD positions.
                    if (instrumentData.Uic == instrumentGroupBaseData.Uic)
                    {
                      stockInstruments.Insert(0, instrumentData);
                      cfdInstruments.Insert(0, instrumentData);
                    }
                    else
                    {
                      long collectionId1 = (long) instrumentGroupBaseData.IndicesId << 32 | (uint) stockIndex++;
                      stockInstruments.Add(new InstrumentData(instrumentData, InstrumentPersistData.CreateFromGroupPersistIds(collectionId1, 4294967296L)));
                      long collectionId2 = (long) (instrumentGroupBaseData.IndicesId + 1000000) << 32 | (uint) cfdIndex++;
                      cfdInstruments.Add(new InstrumentData(instrumentData, InstrumentPersistData.CreateFromGroupPersistIds(collectionId2, 4294967296L)));
                    }
                  }
                  else if (instrumentData.Uic != instrumentGroupBaseData.Uic)
                    keepCombined = true;
                }
              }
            }
            // Combined mode builds one group from all members; split mode builds a Stock group and
            // a StockCfd group from whichever lists are non-empty. A member of any other type that
            // is not the group's own instrument flips keepCombined, after which the already-filled
            // split lists are ignored.
            if (keepCombined | isCollection)
            {
              if (givenSeriesInstruments.Count > 0)
              {
                // A combined group carries the trade types collected above; split groups carry
                // only Stock or only StockCfd.
                InstrumentGroup instrumentGroup = new InstrumentGroup(instrumentGroupBaseData, instrumentsLegalTradeTypes, givenSeriesInstruments, true, InstrumentGroupType.Regular);
                instrumentGroupList.Add(instrumentGroup);
              }
            }
            else
            {
              if (stockInstruments != null && stockInstruments.Count > 0)
              {
                InstrumentGroup instrumentGroup = new InstrumentGroup(instrumentGroupBaseData, InstrumentTypes.Stock, stockInstruments, true, InstrumentGroupType.Regular);
                instrumentGroupList.Add(instrumentGroup);
              }
              if (cfdInstruments != null && cfdInstruments.Count > 0)
              {
                // The CFD group's id becomes IndicesId + 1000000, matching its member ids. This
                // writes to the loaded InstrumentGroupBaseData object itself, which stays changed
                // after the method returns.
                instrumentGroupBaseData.IndicesId += 1000000;
                InstrumentGroup instrumentGroup = new InstrumentGroup(instrumentGroupBaseData, InstrumentTypes.StockCfd, cfdInstruments, true, InstrumentGroupType.Regular);
                instrumentGroupList.Add(instrumentGroup);
              }
            }
          }
        }
        // Sorted once all file-defined groups are in; the positions and general groups appended
        // later are not part of this sort.
        instrumentGroupList.Sort();
      }
      return instrumentGroupList;
    }

    /// <summary>
    /// Runs the per-view-state build once for each entry of GeneralGroupViewStates and joins the
    /// results, so each instrument can appear in groups of all three view states.
    /// </summary>
    private static IEnumerable<InstrumentGroup> GenerateGeneralInstrumentGroups(InstrumentCacheData instrumentCache, InstrumentTypes clientVisibleInstruments)
    {
      InstrumentGroupList instrumentGroupList = new InstrumentGroupList();
      foreach (InstrumentGroupViewState viewState in InstrumentBuilder.GeneralGroupViewStates)
      {
        IEnumerable<InstrumentGroup> groups = InstrumentBuilder.GenerateGeneralInstrumentGroups(instrumentCache, clientVisibleInstruments, viewState);
        instrumentGroupList.AddRange(groups);
      }
      return (IEnumerable<InstrumentGroup>) instrumentGroupList;
    }

    /// <summary>
    /// For one view state, starts with one top-level group per category and then sends each
    /// instrument that has a category and a visible type to the four Put methods. Each of those
    /// returns at once unless the category is one it handles.
    /// </summary>
    private static IEnumerable<InstrumentGroup> GenerateGeneralInstrumentGroups(InstrumentCacheData instrumentCache, InstrumentTypes clientVisibleInstruments, InstrumentGroupViewState viewState)
    {
      InstrumentGroupList instrumentGroupList = new InstrumentGroupList();
      InstrumentGroupList topLevel = InstrumentBuilder.GenerateTopLevelGeneralInstrumentGroups(viewState);
      // Top-level groups are also in the returned list, so the find-or-create lookups on
      // allInstrumentGroups below can match them as well.
      instrumentGroupList.AddRange((IEnumerable<InstrumentGroup>) topLevel);
      foreach (InstrumentData instrument in (ListBase<InstrumentData>) instrumentCache.Instruments)
      {
        InstrumentCategory instrumentCategory = instrument.InstrumentCategory;
        if (instrumentCategory != InstrumentCategory.Null)
        {
          // The visible-type check only filters; the instrument itself, not a narrowed copy, is
          // what gets placed.
          InstrumentTypes instrumentTypes = instrument.InstrumentTypes & clientVisibleInstruments;
          if (instrumentTypes != InstrumentTypes.Null)
          {
            InstrumentBuilder.PutFxInstrumentIntoGeneralInstrumentGroups(viewState, instrumentGroupList, topLevel, instrument, instrumentCategory);
            InstrumentBuilder.PutShareInstrumentIntoGeneralInstrumentGroups(viewState, instrumentGroupList, instrument, instrumentCategory);
            InstrumentBuilder.PutCfdInstrumentIntoGeneralInstrumentGroups(viewState, instrumentGroupList, instrument, instrumentCategory);
            InstrumentBuilder.PutCommonInstrumentIntoGeneralInstrumentGroups(viewState, instrumentGroupList, topLevel, instrument, instrumentCategory);
          }
        }
      }
      return (IEnumerable<InstrumentGroup>) instrumentGroupList;
    }

    /// <summary>
    /// Forex instruments go into the top-level group and the sector or exchange groups, plus a
    /// Metals group when the subtype is Metal. Tradable forward and swap types add copies typed
    /// ForexForward or ForexSwap. Tradable option types add one copy under the ForexOption
    /// category, with the type chosen by GetPreferredInstrumentType. These extra groups depend on
    /// TradableInstrumentTypes, not on visibility.
    /// </summary>
    private static void PutFxInstrumentIntoGeneralInstrumentGroups(InstrumentGroupViewState viewState, InstrumentGroupList allInstrumentGroups, InstrumentGroupList topLevelInstrumentGroups, InstrumentData instrument, InstrumentCategory instrumentCategory)
    {
      if (instrumentCategory != InstrumentCategory.Forex)
        return;
      InstrumentBuilder.PutInstrumentIntoGeneralInstrumentGroups(instrument, (IEnumerable<InstrumentGroup>) topLevelInstrumentGroups, (ICollection<InstrumentGroup>) allInstrumentGroups, instrumentCategory, viewState);
      if (instrument.SubType == InstrumentSubTypes.Metal)
      {
        // Groups are found or created by a key of types, subtype, sector id, exchange id and view
        // state; int.MinValue fills the sector and exchange parts when a group is not keyed by
        // them.
        InstrumentGroup instrumentGroup = InstrumentGroupList.GetInstrumentGroup((IEnumerable<InstrumentGroup>) allInstrumentGroups, InstrumentData.GetInstrumentTypes(instrumentCategory), InstrumentSubTypes.Metal, int.MinValue, int.MinValue, viewState);
        if (instrumentGroup == null)
        {
          instrumentGroup = new InstrumentGroup(new InstrumentGroupBaseData()
          {
            Name = InstrumentGroup.Metals
          }, InstrumentData.GetInstrumentTypes(instrumentCategory), InstrumentGroupType.InstrumentGroup, InstrumentSubTypes.Metal, int.MinValue, int.MinValue, viewState);
          allInstrumentGroups.Add(instrumentGroup);
        }
        instrumentGroup.AddInstrument(instrument);
      }
      if ((instrument.TradableInstrumentTypes & InstrumentTypes.ForexForward) != InstrumentTypes.Null)
      {
        InstrumentGroup instrumentGroup = InstrumentGroupList.GetInstrumentGroup((IEnumerable<InstrumentGroup>) allInstrumentGroups, InstrumentTypes.ForexForward, InstrumentSubTypes.None, int.MinValue, int.MinValue, viewState);
        if (instrumentGroup == null)
        {
          instrumentGroup = new InstrumentGroup(new InstrumentGroupBaseData()
          {
            Name = InstrumentGroup.ForexForwards
          }, InstrumentTypes.ForexForward, InstrumentGroupType.InstrumentGroup, InstrumentSubTypes.None, int.MinValue, int.MinValue, viewState);
          allInstrumentGroups.Add(instrumentGroup);
        }
        // The forwards group holds a copy typed ForexForward, not the forex instrument itself.
        instrumentGroup.AddInstrument(new InstrumentData(instrument, InstrumentTypes.ForexForward));
      }
      if ((instrument.TradableInstrumentTypes & InstrumentTypes.ForexSwap) != InstrumentTypes.Null)
        InstrumentBuilder.PutInstrumentIntoGeneralInstrumentGroups(new InstrumentData(instrument, InstrumentTypes.ForexSwap), (IEnumerable<InstrumentGroup>) topLevelInstrumentGroups, (ICollection<InstrumentGroup>) allInstrumentGroups, InstrumentCategory.ForexSwap, viewState);
      // With ForexSwap removed, the mask keeps only the forex option types; if none of them is
      // tradable, no option copy is made.
      if ((instrument.TradableInstrumentTypes & (InstrumentTypes.ForexSwap | InstrumentTypes.ForexVanillaOption | InstrumentTypes.ForexBarrierOption | InstrumentTypes.ForexTouchOption | InstrumentTypes.ForexDigitalOption | InstrumentTypes.ForexBinaryOption) & ~InstrumentTypes.ForexSwap) == InstrumentTypes.Null)
        return;
      InstrumentTypes instrumentType = InstrumentData.GetPreferredInstrumentType(instrument.TradableInstrumentTypes & (InstrumentTypes.ForexSwap | InstrumentTypes.ForexVanillaOption | InstrumentTypes.ForexBarrierOption | InstrumentTypes.ForexTouchOption | InstrumentTypes.ForexDigitalOption | InstrumentTypes.ForexBinaryOption) & ~InstrumentTypes.ForexSwap);
      InstrumentBuilder.PutInstrumentIntoGeneralInstrumentGroups(new InstrumentData(instrument, instrumentType), (IEnumerable<InstrumentGroup>) topLevelInstrumentGroups, (ICollection<InstrumentGroup>) allInstrumentGroups, InstrumentCategory.ForexOption, viewState);
    }

    /// <summary>
    /// Stock instruments get a sector group in the sector view, and then one of three placements.
    /// Fund, index or ETF subtypes go to an ETF group, warrants go to a warrant group, and anything
    /// else goes to the general stock group plus an exchange group. The ETF and warrant placements
    /// go through EnsureInstrumentGroupOrExchange, so in the by-exchange view they land in an
    /// exchange group instead.
    /// </summary>
    private static void PutShareInstrumentIntoGeneralInstrumentGroups(InstrumentGroupViewState viewState, InstrumentGroupList allInstrumentGroups, InstrumentData instrument, InstrumentCategory instrumentCategory)
    {
      if (instrumentCategory != InstrumentCategory.Stock)
        return;
      InstrumentBuilder.EnsureSectorId(instrument, viewState, allInstrumentGroups, instrumentCategory);
      // Subtype flags are tested in order, fund, index or ETF first and warrant second, so an
      // instrument with flags of both kinds counts as an ETF.
      if ((instrument.SubType & (InstrumentSubTypes.Fund | InstrumentSubTypes.StockIndex | InstrumentSubTypes.ExchangeTradedFund)) != InstrumentSubTypes.None)
        InstrumentBuilder.EnsureInstrumentGroupOrExchange(instrument, viewState, allInstrumentGroups, InstrumentTypes.Stock, InstrumentSubTypes.ExchangeTradedFund, InstrumentGroup.StockExchangeTradedFunds, InstrumentGroupType.InstrumentGroup, int.MinValue, int.MinValue);
      else if ((instrument.SubType & InstrumentSubTypes.Warrant) != InstrumentSubTypes.None)
        InstrumentBuilder.EnsureInstrumentGroupOrExchange(instrument, viewState, allInstrumentGroups, InstrumentTypes.Stock, InstrumentSubTypes.Warrant, InstrumentGroup.StockWarrants, InstrumentGroupType.InstrumentGroup, int.MinValue, int.MinValue);
      else
        InstrumentBuilder.EnsureInstrumentGroupWithExchange(instrument, viewState, allInstrumentGroups, InstrumentTypes.Stock, InstrumentSubTypes.None, InstrumentGroup.Stock, InstrumentGroupType.InstrumentGroup, int.MinValue, int.MinValue);
    }

    /// <summary>
    /// CFD instruments are routed on their exact Type. Index CFDs go to the index CFD group plus a
    /// StockCfd exchange group. Stock CFDs go to the ETF CFD or stock CFD group plus an exchange
    /// group. CFDs on futures are routed by subtype flag, tested in the order forex, metal, bond,
    /// with the rest going to the commodities group. Any other Type only gets the sector group.
    /// </summary>
    private static void PutCfdInstrumentIntoGeneralInstrumentGroups(InstrumentGroupViewState viewState, InstrumentGroupList allInstrumentGroups, InstrumentData instrument, InstrumentCategory instrumentCategory)
    {
      if (instrumentCategory != InstrumentCategory.Cfd)
        return;
      InstrumentBuilder.EnsureSectorId(instrument, viewState, allInstrumentGroups, instrumentCategory);
      switch (((Instrument) instrument).Type)
      {
        case InstrumentTypes.StockIndex | InstrumentTypes.StockCfd:
          InstrumentBuilder.EnsureInstrumentGroup(instrument, viewState, allInstrumentGroups, InstrumentTypes.StockIndex | InstrumentTypes.StockCfd, InstrumentSubTypes.None, InstrumentGroup.IndexCfd, InstrumentGroupType.InstrumentGroup, int.MinValue, int.MinValue);
          InstrumentBuilder.EnsureExchangeId(instrument, viewState, allInstrumentGroups, InstrumentTypes.StockCfd, InstrumentSubTypes.None, InstrumentGroupType.InstrumentGroup, int.MinValue);
          break;
        case InstrumentTypes.StockCfd:
          if ((instrument.SubType & (InstrumentSubTypes.Fund | InstrumentSubTypes.StockIndex | InstrumentSubTypes.ExchangeTradedFund)) != InstrumentSubTypes.None)
          {
            InstrumentBuilder.EnsureInstrumentGroupWithExchange(instrument, viewState, allInstrumentGroups, InstrumentTypes.StockCfd, InstrumentSubTypes.ExchangeTradedFund, InstrumentGroup.CfdExchangeTradedFunds, InstrumentGroupType.InstrumentGroup, int.MinValue, int.MinValue);
            break;
          }
          InstrumentBuilder.EnsureInstrumentGroupWithExchange(instrument, viewState, allInstrumentGroups, InstrumentTypes.StockCfd, InstrumentSubTypes.None, InstrumentGroup.CfdOnStocks, InstrumentGroupType.InstrumentGroup, int.MinValue, int.MinValue);
          break;
        case InstrumentTypes.CfdOnFutures:
          if ((instrument.SubType & InstrumentSubTypes.ForexFuture) != InstrumentSubTypes.None)
          {
            InstrumentBuilder.EnsureInstrumentGroupWithExchange(instrument, viewState, allInstrumentGroups, InstrumentTypes.CfdOnFutures, InstrumentSubTypes.ForexFuture, InstrumentGroup.CfdOnForexFutures, InstrumentGroupType.InstrumentGroup, int.MinValue, int.MinValue);
            break;
          }
          else if ((instrument.SubType & InstrumentSubTypes.MetalFuture) != InstrumentSubTypes.None)
          {
            InstrumentBuilder.EnsureInstrumentGroupWithExchange(instrument, viewState, allInstrumentGroups, InstrumentTypes.CfdOnFutures, InstrumentSubTypes.MetalFuture, InstrumentGroup.ExpiringCfdIndices, InstrumentGroupType.InstrumentGroup, int.MinValue, int.MinValue);
            break;
          }
          else if ((instrument.SubType & InstrumentSubTypes.BondFuture) != InstrumentSubTypes.None)
          {
            InstrumentBuilder.EnsureInstrumentGroupWithExchange(instrument, viewState, allInstrumentGroups, InstrumentTypes.CfdOnFutures, InstrumentSubTypes.BondFuture, InstrumentGroup.CfdOnInterestRatesOrBonds, InstrumentGroupType.InstrumentGroup, int.MinValue, int.MinValue);
            break;
          }
          else
          {
            InstrumentBuilder.EnsureInstrumentGroupWithExchange(instrument, viewState, allInstrumentGroups, InstrumentTypes.CfdOnFutures, InstrumentSubTypes.None, InstrumentGroup.Commodities, InstrumentGroupType.InstrumentGroup, int.MinValue, int.MinValue);
            break;
          }
      }
    }

    /// <summary>
    /// In the by-exchange view only the exchange group is used, with subtype None; in the other two
    /// views only the named group is used. Any other view state places nothing.
    /// </summary>
    private static void EnsureInstrumentGroupOrExchange(InstrumentData instrument, InstrumentGroupViewState viewState, InstrumentGroupList allInstrumentGroups, InstrumentTypes instrumentType, InstrumentSubTypes instrumentSubType, string groupName, InstrumentGroupType instrumentGroupType = InstrumentGroupType.InstrumentGroup, int sectorId = -2147483648, int exchangeId = -2147483648)
    {
      switch (viewState)
      {
        case InstrumentGroupViewState.FullByExchange:
          InstrumentBuilder.EnsureExchangeId(instrument, viewState, allInstrumentGroups, instrumentType, InstrumentSubTypes.None, instrumentGroupType, sectorId);
          break;
        case InstrumentGroupViewState.Full:
        case InstrumentGroupViewState.WithoutExchangeButWithSector:
          InstrumentBuilder.EnsureInstrumentGroup(instrument, viewState, allInstrumentGroups, instrumentType, instrumentSubType, groupName, instrumentGroupType, sectorId, exchangeId);
          break;
      }
    }

    /// <summary>
    /// Places the instrument in the named group and, unless the view excludes exchanges or the
    /// instrument has none, also in an exchange group with subtype None.
    /// </summary>
    private static void EnsureInstrumentGroupWithExchange(InstrumentData instrument, InstrumentGroupViewState viewState, InstrumentGroupList allInstrumentGroups, InstrumentTypes instrumentType, InstrumentSubTypes instrumentSubType, string groupName, InstrumentGroupType instrumentGroupType = InstrumentGroupType.InstrumentGroup, int sectorId = -2147483648, int exchangeId = -2147483648)
    {
      InstrumentBuilder.EnsureInstrumentGroup(instrument, viewState, allInstrumentGroups, instrumentType, instrumentSubType, groupName, instrumentGroupType, sectorId, exchangeId);
      InstrumentBuilder.EnsureExchangeId(instrument, viewState, allInstrumentGroups, instrumentType, InstrumentSubTypes.None, instrumentGroupType, sectorId);
    }

    /// <summary>
    /// Find-or-create: the first call for a key creates a group named groupName and adds it to
    /// allInstrumentGroups. Later calls with the same key reuse that group, so the name from the
    /// first call stays.
    /// </summary>
    private static void EnsureInstrumentGroup(InstrumentData instrument, InstrumentGroupViewState viewState, InstrumentGroupList allInstrumentGroups, InstrumentTypes instrumentType, InstrumentSubTypes instrumentSubType, string groupName, InstrumentGroupType instrumentGroupType = InstrumentGroupType.InstrumentGroup, int sectorId = -2147483648, int exchangeId = -2147483648)
    {
      InstrumentGroup instrumentGroup = InstrumentGroupList.GetInstrumentGroup((IEnumerable<InstrumentGroup>) allInstrumentGroups, instrumentType, instrumentSubType, sectorId, exchangeId, viewState);
      if (instrumentGroup == null)
      {
        instrumentGroup = new InstrumentGroup(new InstrumentGroupBaseData()
        {
          Name = groupName
        }, instrumentType, instrumentGroupType, instrumentSubType, sectorId, exchangeId, viewState);
        allInstrumentGroups.Add(instrumentGroup);
      }
      instrumentGroup.AddInstrument(instrument);
    }

    /// <summary>
    /// Exchange groups are skipped for instruments without an exchange and in the sector view. They
    /// are named after the exchange Text and keyed by its Id, with the given sector id carried into
    /// the key.
    /// </summary>
    private static void EnsureExchangeId(InstrumentData instrument, InstrumentGroupViewState viewState, InstrumentGroupList allInstrumentGroups, InstrumentTypes instrumentType, InstrumentSubTypes instrumentSubType, InstrumentGroupType instrumentGroupType = InstrumentGroupType.InstrumentGroup, int sectorId = -2147483648)
    {
      if (instrument.Exchange == null || viewState == InstrumentGroupViewState.WithoutExchangeButWithSector)
        return;
      int id = instrument.Exchange.Id;
      InstrumentGroup instrumentGroup = InstrumentGroupList.GetInstrumentGroup((IEnumerable<InstrumentGroup>) allInstrumentGroups, instrumentType, instrumentSubType, sectorId, id, viewState);
      if (instrumentGroup == null)
      {
        instrumentGroup = new InstrumentGroup(new InstrumentGroupBaseData()
        {
          Name = instrument.Exchange.Text
        }, instrumentType, instrumentGroupType, instrumentSubType, sectorId, id, viewState);
        allInstrumentGroups.Add(instrumentGroup);
      }
      instrumentGroup.AddInstrument(instrument);
    }

    /// <summary>
    /// Sector groups are made only in the sector view and only for instruments that have a sector;
    /// the key uses the category's type mask and the sector id, and the name is the sector's
    /// ShortDescription.
    /// </summary>
    private static void EnsureSectorId(InstrumentData instrument, InstrumentGroupViewState viewState, InstrumentGroupList allInstrumentGroups, InstrumentCategory instrumentCategory)
    {
      if (instrument.Sector == null || viewState != InstrumentGroupViewState.WithoutExchangeButWithSector)
        return;
      int id = instrument.Sector.Id;
      InstrumentGroup instrumentGroup = InstrumentGroupList.GetInstrumentGroup((IEnumerable<InstrumentGroup>) allInstrumentGroups, InstrumentData.GetInstrumentTypes(instrumentCategory), InstrumentSubTypes.None, id, int.MinValue, viewState);
      if (instrumentGroup == null)
      {
        instrumentGroup = new InstrumentGroup(new InstrumentGroupBaseData()
        {
          Name = instrument.Sector.ShortDescription
        }, InstrumentData.GetInstrumentTypes(instrumentCategory), InstrumentGroupType.InstrumentGroup, InstrumentSubTypes.None, id, int.MinValue, viewState);
        allInstrumentGroups.Add(instrumentGroup);
      }
      instrumentGroup.AddInstrument(instrument);
    }

    /// <summary>
    /// Fund, commodity, futures strategy, futures option, stock index and option categories all
    /// share the general placement path.
    /// </summary>
    private static void PutCommonInstrumentIntoGeneralInstrumentGroups(InstrumentGroupViewState viewState, InstrumentGroupList allInstrumentGroups, IEnumerable<InstrumentGroup> topLevelInstrumentGroups, InstrumentData instrument, InstrumentCategory instrumentCategory)
    {
      if (instrumentCategory != InstrumentCategory.Fund && instrumentCategory != InstrumentCategory.Commodity && instrumentCategory != InstrumentCategory.FuturesStrategy && instrumentCategory != InstrumentCategory.FuturesOption && instrumentCategory != InstrumentCategory.StockIndex && instrumentCategory != InstrumentCategory.StockIndexOption && instrumentCategory != InstrumentCategory.StockOption)
        return;
      InstrumentBuilder.PutInstrumentIntoGeneralInstrumentGroups(instrument, topLevelInstrumentGroups, (ICollection<InstrumentGroup>) allInstrumentGroups, instrumentCategory, viewState);
    }

    /// <summary>
    /// Adds the instrument to its category's top-level group if one exists, then possibly to a
    /// sector group and an exchange group. Which of these apply depends on the view state and
    /// category, as set by the two switches. Example: a Forex instrument in the Full view gets a
    /// sector group but no exchange group; in FullByExchange it gets neither.
    /// </summary>
    private static void PutInstrumentIntoGeneralInstrumentGroups(InstrumentData instrument, IEnumerable<InstrumentGroup> topLevelInstrumentGroups, ICollection<InstrumentGroup> allInstrumentGroups, InstrumentCategory instrumentCategory, InstrumentGroupViewState viewState)
    {
      // All top-level groups were created in advance, so this lookup only searches that list and
      // never creates a group.
      InstrumentGroup instrumentGroup = InstrumentGroupList.GetInstrumentGroup(topLevelInstrumentGroups, InstrumentData.GetInstrumentTypes(instrumentCategory), InstrumentSubTypes.None, int.MinValue, int.MinValue, viewState);
      if (instrumentGroup != null)
        instrumentGroup.AddInstrument(instrument);
      SectorData sector = instrument.Sector;
      bool groupBySector;
      switch (viewState)
      {
        case InstrumentGroupViewState.Full:
          // In the Full view only forex gets sector groups; in the sector view every category
          // except forex swaps and forex options does.
          groupBySector = instrumentCategory == InstrumentCategory.Forex;
          break;
        case InstrumentGroupViewState.FullByExchange:
          groupBySector = false;
          break;
        case InstrumentGroupViewState.WithoutExchangeButWithSector:
          groupBySector = instrumentCategory != InstrumentCategory.ForexSwap && instrumentCategory != InstrumentCategory.ForexOption;
          break;
        default:
          groupBySector = false;
          break;
      }
      if (sector != null && groupBySector)
      {
        instrumentGroup = InstrumentGroupList.GetInstrumentGroup((IEnumerable<InstrumentGroup>) allInstrumentGroups, InstrumentData.GetInstrumentTypes(instrumentCategory), InstrumentSubTypes.None, sector.Id, int.MinValue, viewState);
        if (instrumentGroup == null)
        {
          instrumentGroup = new InstrumentGroup(new InstrumentGroupBaseData()
          {
            Name = sector.ShortDescription
          }, InstrumentData.GetInstrumentTypes(instrumentCategory), InstrumentGroupType.InstrumentGroup, InstrumentSubTypes.None, sector.Id, int.MinValue, viewState);
          allInstrumentGroups.Add(instrumentGroup);
        }
        instrumentGroup.AddInstrument(instrument);
      }
      ExchangeData exchange = instrument.Exchange;
      bool groupByExchange;
      switch (viewState)
      {
        case InstrumentGroupViewState.Full:
          // The Full view leaves forex, swap, forex option, CFD and stock index categories out of
          // exchange grouping; FullByExchange leaves out the same set except CFD.
          groupByExchange = instrumentCategory != InstrumentCategory.Forex && instrumentCategory != InstrumentCategory.ForexSwap && instrumentCategory != InstrumentCategory.ForexOption && instrumentCategory != InstrumentCategory.Cfd && instrumentCategory != InstrumentCategory.StockIndex;
          break;
        case InstrumentGroupViewState.FullByExchange:
          groupByExchange = instrumentCategory != InstrumentCategory.Forex && instrumentCategory != InstrumentCategory.ForexSwap && instrumentCategory != InstrumentCategory.ForexOption && instrumentCategory != InstrumentCategory.StockIndex;
          break;
        case InstrumentGroupViewState.WithoutExchangeButWithSector:
          groupByExchange = false;
          break;
        default:
          groupByExchange = false;
          break;
      }
      if (exchange == null || !groupByExchange)
        return;
      instrumentGroup = InstrumentGroupList.GetInstrumentGroup((IEnumerable<InstrumentGroup>) allInstrumentGroups, InstrumentData.GetInstrumentTypes(instrumentCategory), InstrumentSubTypes.None, int.MinValue, exchange.Id, viewState);
      if (instrumentGroup == null)
      {
        instrumentGroup = new InstrumentGroup(new InstrumentGroupBaseData()
        {
          Name = exchange.Text
        }, InstrumentData.GetInstrumentTypes(instrumentCategory), InstrumentGroupType.InstrumentGroup, InstrumentSubTypes.None, int.MinValue, exchange.Id, viewState);
        allInstrumentGroups.Add(instrumentGroup);
      }
      instrumentGroup.AddInstrument(instrument);
    }

    private static InstrumentGroupList GenerateTopLevelGeneralInstrumentGroups(InstrumentGroupViewState viewState)
    {
      InstrumentGroupList instrumentGroupList = new InstrumentGroupList();
      // One top-level group is made per category that has instrument types (each value once,
      // whatever names it has), so even empty categories have a group.
      foreach (InstrumentCategory category in Enum.GetValues(typeof (InstrumentCategory)).Cast<InstrumentCategory>().Distinct())
      {
        if (InstrumentData.GetInstrumentTypes(category) != InstrumentTypes.Null)
          instrumentGroupList.Add(new InstrumentGroup(new InstrumentGroupBaseData()
          {
            Name = InstrumentGroup.GetInstrumentGroupName(category)
          }, InstrumentData.GetInstrumentTypes(category), InstrumentGroupType.InstrumentGroup, InstrumentSubTypes.None, int.MinValue, int.MinValue, viewState));
      }
      return instrumentGroupList;
    }

    /// <summary>
    /// Creates one positions group for each entry whose type mask overlaps the client mask, each
    /// with a null instrument list, group type Position and the overlapping types. AllPositions
    /// uses every bit, so it appears whenever any type is allowed; a mask of Null gives an empty
    /// list.
    /// </summary>
    private static InstrumentGroupList GeneratePositionsInstrumentGroups(InstrumentTypes clientVisibleInstruments)
    {
      InstrumentGroupList instrumentGroupList = new InstrumentGroupList();
      InstrumentGroupBaseData instrumentGroupBaseData = new InstrumentGroupBaseData();
      Dictionary<string, InstrumentTypes> dictionary = new Dictionary<string, InstrumentTypes>()
      {
        {
          InstrumentGroup.AllPositions,
          ~InstrumentTypes.Null
        },
        {
          InstrumentGroup.ForexPositions,
          InstrumentTypes.Forex | InstrumentTypes.ForexForward | InstrumentTypes.ForexSwap | InstrumentTypes.ForexVanillaOption | InstrumentTypes.ForexBarrierOption | InstrumentTypes.ForexTouchOption | InstrumentTypes.ForexDigitalOption | InstrumentTypes.ForexBinaryOption
        },
        {
          InstrumentGroup.CfdPositions,
          InstrumentTypes.StockCfd | InstrumentTypes.StockIndex | InstrumentTypes.CfdOnFutures
        },
        {
          InstrumentGroup.SharePositions,
          InstrumentTypes.Stock
        },
        {
          InstrumentGroup.FuturePositions,
          InstrumentTypes.Future
        },
        {
          InstrumentGroup.MutualFundPositions,
          InstrumentTypes.Fund
        }
      };
      // Ids start at 1500000 and go up by one for each group actually added, in the dictionary's
      // enumeration order, so skipped entries leave no gaps. Example: with only Stock and Forex
      // allowed, three groups get 1500000, 1500001 and 1500002.
      int num = 1500000;
      foreach (KeyValuePair<string, InstrumentTypes> keyValuePair in dictionary)
      {
        string key = keyValuePair.Key;
        InstrumentTypes instrumentType = keyValuePair.Value;
        if ((clientVisibleInstruments & instrumentType) != InstrumentTypes.Null)
        {
          // The same InstrumentGroupBaseData object is overwritten before each group is
          // constructed and is passed to every group.
          instrumentGroupBaseData.Name = key;
          instrumentGroupBaseData.IndicesId = num;
          InstrumentGroup instrumentGroup = new InstrumentGroup(instrumentGroupBaseData, clientVisibleInstruments & instrumentType, (InstrumentDataList) null, true, InstrumentGroupType.Position);
          instrumentGroupList.Add(instrumentGroup);
          ++num;
        }
      }
      return instrumentGroupList;
    }

    /// <summary>
    /// Fills instruments with every entry of the Uic-sorted list whose Uic equals uic, in list
    /// order, and clears it first. The list must be sorted by Uic for the binary search. Because
    /// the search can land on any match, the method walks left and right to the edges of the run.
    /// Example: Uics [3, 5, 5, 5, 9] and uic 5, with a hit at index 2, widen to indices 1 through 3
    /// and add three entries; a negative search result returns with the collection empty.
    /// </summary>
    private static void GetInstrumentsForUic(int uic, InstrumentDataList instrumentsByUic, ICollection<InstrumentData> instruments)
    {
      instruments.Clear();
      InstrumentDataList instrumentDataList = instrumentsByUic;
      int found = AlgorithmsEx.BinarySearch<InstrumentData, int>((IList<InstrumentData>) instrumentDataList, uic, (Converter<InstrumentData, int>) (id => id.Uic));
      if (found < 0)
        return;
      int first = found;
      int last = found;
      while (first > 0 && instrumentDataList[first - 1].Uic == uic)
        --first;
      while (last < instrumentDataList.Count - 1 && instrumentDataList[last + 1].Uic == uic)
        ++last;
      for (int i = first; i <= last; ++i)
        instruments.Add(instrumentDataList[i]);
    }

    /// <summary>
    /// Reads every part of s_instrumentCacheParts in table order. The first eleven use their own
    /// readers, the next three share one OptionRootBaseDataReader, and the rest share one
    /// InstrumentBaseDataReader, with all instruments going into a single list. errorOccured ORs
    /// together each part's flag, so one bad part marks the whole load. Any exception that is not
    /// fatal is logged and returns null with the flag set.
    /// </summary>
    private static InstrumentBuilder.BaseData LoadBaseData(InstrumentBuilder.InstrumentCacheInputData icid, out bool errorOccured)
    {
      InstrumentBuilder.BaseData baseData = new InstrumentBuilder.BaseData();
      try
      {
        errorOccured = false;
        // index walks the part table and must advance in the same order as the reads; inserting a
        // part in the table shifts every read after it.
        int index = 0;
        List<ExchangeBaseData> exchanges = new List<ExchangeBaseData>();
        errorOccured |= InstrumentBuilder.LoadGeneralCachePart<ExchangeBaseData>(InstrumentBuilder.s_instrumentCacheParts[index++], (BaseDataReader<ExchangeBaseData>) new ExchangeBaseDataReader(icid), exchanges, icid.Log);
        baseData.Exchanges = exchanges.ToArray();
        List<SectorBaseData> sectors = new List<SectorBaseData>();
        errorOccured |= InstrumentBuilder.LoadGeneralCachePart<SectorBaseData>(InstrumentBuilder.s_instrumentCacheParts[index++], (BaseDataReader<SectorBaseData>) new SectorBaseDataReader(icid), sectors, icid.Log);
        baseData.Sectors = sectors.ToArray();
        List<TickSizeSchemeBaseData> tickSizeSchemes = new List<TickSizeSchemeBaseData>();
        errorOccured |= InstrumentBuilder.LoadGeneralCachePart<TickSizeSchemeBaseData>(InstrumentBuilder.s_instrumentCacheParts[index++], (BaseDataReader<TickSizeSchemeBaseData>) new TickSizeSchemeBaseDataReader(icid), tickSizeSchemes, icid.Log);
        baseData.TickSizeSchemes = tickSizeSchemes.ToArray();
        List<InstrumentDescriptionBaseData> descriptions = new List<InstrumentDescriptionBaseData>();
        errorOccured |= InstrumentBuilder.LoadGeneralCachePart<InstrumentDescriptionBaseData>(InstrumentBuilder.s_instrumentCacheParts[index++], (BaseDataReader<InstrumentDescriptionBaseData>) new InstrumentDescriptionBaseDataReader(icid), descriptions, icid.Log);
        baseData.InstrumentDescriptions = descriptions.ToArray();
        List<TradingUnitsBaseData> tradingUnits = new List<TradingUnitsBaseData>();
        errorOccured |= InstrumentBuilder.LoadGeneralCachePart<TradingUnitsBaseData>(InstrumentBuilder.s_instrumentCacheParts[index++], (BaseDataReader<TradingUnitsBaseData>) new TradingUnitsBaseDataReader(icid), tradingUnits, icid.Log);
        baseData.TradingUnits = tradingUnits.ToArray();
        List<InstrumentGroupBaseData> instrumentGroups = new List<InstrumentGroupBaseData>();
        errorOccured |= InstrumentBuilder.LoadGeneralCachePart<InstrumentGroupBaseData>(InstrumentBuilder.s_instrumentCacheParts[index++], (BaseDataReader<InstrumentGroupBaseData>) new InstrumentGroupBaseDataReader(icid), instrumentGroups, icid.Log);
        baseData.InstrumentGroups = instrumentGroups.ToArray();
        List<InstrumentGroupEntryBaseData> groupEntries = new List<InstrumentGroupEntryBaseData>();
        errorOccured |= InstrumentBuilder.LoadGeneralCachePart<InstrumentGroupEntryBaseData>(InstrumentBuilder.s_instrumentCacheParts[index++], (BaseDataReader<InstrumentGroupEntryBaseData>) new InstrumentGroupEntryBaseDataReader(icid), groupEntries, icid.Log);
        baseData.InstrumentGroupInstruments = groupEntries.ToArray();
        List<TradeRegionBaseData> tradeRegions = new List<TradeRegionBaseData>();
        errorOccured |= InstrumentBuilder.LoadGeneralCachePart<TradeRegionBaseData>(InstrumentBuilder.s_instrumentCacheParts[index++], (BaseDataReader<TradeRegionBaseData>) new TradeRegionBaseDataReader(icid), tradeRegions, icid.Log);
        baseData.TradeRegions = tradeRegions.ToArray();
        List<InstrumentGroupCollectionBaseData> groupCollections = new List<InstrumentGroupCollectionBaseData>();
        errorOccured |= InstrumentBuilder.LoadGeneralCachePart<InstrumentGroupCollectionBaseData>(InstrumentBuilder.s_instrumentCacheParts[index++], (BaseDataReader<InstrumentGroupCollectionBaseData>) new InstrumentGroupCollectionBaseDataReader(icid), groupCollections, icid.Log);
        baseData.InstrumentGroupCollections = groupCollections.ToArray();
        List<TradingScheduleMapBaseData> scheduleMaps = new List<TradingScheduleMapBaseData>();
        errorOccured |= InstrumentBuilder.LoadGeneralCachePart<TradingScheduleMapBaseData>(InstrumentBuilder.s_instrumentCacheParts[index++], (BaseDataReader<TradingScheduleMapBaseData>) new TradingScheduleMapBaseDataReader(icid), scheduleMaps, icid.Log);
        baseData.TradingScheduleMapBaseData = scheduleMaps.ToArray();
        List<TradingScheduleItemBaseData> scheduleItems = new List<TradingScheduleItemBaseData>();
        errorOccured |= InstrumentBuilder.LoadGeneralCachePart<TradingScheduleItemBaseData>(InstrumentBuilder.s_instrumentCacheParts[index++], (BaseDataReader<TradingScheduleItemBaseData>) new TradingScheduleItemBaseDataReader(icid), scheduleItems, icid.Log);
        baseData.TradingScheduleItemBaseData = scheduleItems.ToArray();
        // Instrument parts whose types the client cannot see are not read at all; see
        // LoadInstrumentCachePart.
        InstrumentTypes visibleInstruments = Connection.GetClientVisibleInstruments(icid.PartnerLegalInstruments, icid.ClientLegalInstruments);
        List<InstrumentBaseData> instruments = new List<InstrumentBaseData>();
        OptionRootBaseDataReader optionRootReader = new OptionRootBaseDataReader(icid);
        // The three option-root parts, FuturesOptions, StockIndexOptions and StockOptions, come
        // right after the eleven general parts.
        for (int i = 0; i < 3; ++i)
          errorOccured |= InstrumentBuilder.LoadInstrumentCachePart(InstrumentBuilder.s_instrumentCacheParts[index++], (CommonInstrumentBaseDataReader) optionRootReader, instruments, visibleInstruments, icid.Log);
        InstrumentBaseDataReader instrumentReader = new InstrumentBaseDataReader(icid);
        // All remaining parts, from Forex to FuturesStrategies, are read in table order by the
        // same reader into the same list, so Instruments keeps that order.
        for (int instrumentCachePartsCount = InstrumentBuilder.s_instrumentCacheParts.Length; index < instrumentCachePartsCount; ++index)
          errorOccured |= InstrumentBuilder.LoadInstrumentCachePart(InstrumentBuilder.s_instrumentCacheParts[index], (CommonInstrumentBaseDataReader) instrumentReader, instruments, visibleInstruments, icid.Log);
        baseData.Instruments = instruments.ToArray();
      }
      catch (Exception ex)
      {
        // Set before the fatal check; on the non-fatal path the caller sees true together with a
        // null result.
        errorOccured = true;
        if (ExceptionHelper.IsFatalException(ex))
          throw;
        icid.Log.Error("InstrumentCache - error reading instrument data", ex);
        baseData = (InstrumentBuilder.BaseData) null;
      }
      return baseData;
    }

    /// <summary>
    /// Runs one reader over one part. An IOException is logged with the module name and not
    /// rethrown, and the method then returns the flag as the reader left it. Other exceptions
    /// propagate to LoadBaseData's handler.
    /// </summary>
    private static bool LoadGeneralCachePart<T>(InstrumentBuilder.InstrumentCachePart instrumentCachePart, BaseDataReader<T> bdReader, List<T> ibaseData, ILog log) where T : class, new()
    {
      bool errorOccured = false;
      try
      {
        bdReader.LoadBaseData(instrumentCachePart, ibaseData, out errorOccured);
      }
      catch (IOException ex)
      {
        log.Error(string.Format("InstrumentBuilder::LoadGeneralCachePart() failed. Access is denied. Part='{0}'", (object) instrumentCachePart.ModuleName), (Exception) ex);
      }
      return errorOccured;
    }

    /// <summary>
    /// Like LoadGeneralCachePart, but reads the part only if its LegalInstrumentTypes overlap the
    /// visible types; a skipped part returns false. Example: when Bond is not visible, the Bonds
    /// part is never read.
    /// </summary>
    private static bool LoadInstrumentCachePart(InstrumentBuilder.InstrumentCachePart instrumentCachePart, CommonInstrumentBaseDataReader ibdReader, List<InstrumentBaseData> ibaseData, InstrumentTypes clientVisibleInstruments, ILog log)
    {
      bool errorOccured = false;
      if ((instrumentCachePart.LegalInstrumentTypes & clientVisibleInstruments) != InstrumentTypes.Null)
      {
        try
        {
          ibdReader.LoadBaseData(instrumentCachePart, ibaseData, out errorOccured);
        }
        catch (IOException ex)
        {
          log.Error(string.Format("InstrumentBuilder::LoadInstrumentCachePart() failed. Access is denied. Part='{0}'", (object) instrumentCachePart.ModuleName), (Exception) ex);
        }
      }
      return errorOccured;
    }

    /// <summary>
    /// The table order is the contract with LoadBaseData: eleven general parts, three option-root
    /// parts, then nine instrument parts, 23 in all. Several parts share one file and differ by XML
    /// element name, and the general parts have no type restriction.
    /// </summary>
    private static readonly InstrumentBuilder.InstrumentCachePart[] s_instrumentCacheParts = new InstrumentBuilder.InstrumentCachePart[23]
    {
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.Exchanges.xic", "Exchanges"),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.Sectors.xic", "Sectors"),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.General.xic", "TickSizeSchemes"),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.General.xic", "InstrumentDescriptions"),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.General.xic", "TradingUnits"),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.InstrumentGroups.xic", "InstrumentGroups"),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.InstrumentGroups.xic", "InstrumentGroupInstruments"),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.InstrumentGroups.xic", "TradeRegions"),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.InstrumentGroups.xic", "InstrumentGroupCollections"),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.TradingSchedules.xic", "Map"),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.TradingSchedules.xic", "Item"),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.FuturesOptions.xic", "FuturesOptions", InstrumentTypes.FuturesOption),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.StockIndexOptions.xic", "StockIndexOptions", InstrumentTypes.StockIndexOption),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.StockOptions.xic", "StockOptions", InstrumentTypes.StockOption),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.Forex.xic", "Forex", InstrumentTypes.Forex | InstrumentTypes.ForexForward | InstrumentTypes.ForexSwap | InstrumentTypes.ForexVanillaOption | InstrumentTypes.ForexBarrierOption | InstrumentTypes.ForexTouchOption | InstrumentTypes.ForexDigitalOption | InstrumentTypes.ForexBinaryOption),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.Futures.xic", "Futures", InstrumentTypes.Future),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.Stocks.xic", "Stocks", InstrumentTypes.Stock | InstrumentTypes.StockCfd),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.StockIndices.xic", "StockIndices", InstrumentTypes.StockIndex),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.Funds.xic", "Funds", InstrumentTypes.Fund),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.Bonds.xic", "Bonds", InstrumentTypes.Bond),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.IndexCFDs.xic", "IndexCFDs", InstrumentTypes.StockIndex | InstrumentTypes.StockCfd),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.CFDCommodities.xic", "CFDCommodities", InstrumentTypes.CfdOnFutures),
      new InstrumentBuilder.InstrumentCachePart("InstrumentCache.FuturesStrategies.xic", "FuturesStrategies", InstrumentTypes.FuturesStrategy)
    };
    /// <summary>
    /// View states for which GenerateGeneralInstrumentGroups builds a full set of general groups,
    /// in this order.
    /// </summary>
    internal static readonly InstrumentGroupViewState[] GeneralGroupViewStates = new InstrumentGroupViewState[3]
    {
      InstrumentGroupViewState.Full,
      InstrumentGroupViewState.FullByExchange,
      InstrumentGroupViewState.WithoutExchangeButWithSector
    };

    /// <summary>
    /// Settings and sources given to the builder; each base data reader also receives the whole
    /// object in its constructor.
    /// </summary>
    internal class InstrumentCacheInputData
    {
      public ILog Log { get; set; }

      public string DataPath { get; set; }

      /// <summary>
      /// Combined with ClientLegalInstruments through GetClientVisibleInstruments for visibility,
      /// and with AND for the positions groups.
      /// </summary>
      public InstrumentTypes PartnerLegalInstruments { get; set; }

      /// <summary>
      /// A value of None lets every subtype through in IsSubTypeTradable.
      /// </summary>
      public InstrumentSubTypeMask PartnerInstrumentSubTypeMask { get; set; }

      public InstrumentTypes ClientLegalInstruments { get; set; }

      public ModuleInfoList ModuleList { get; set; }

      /// <summary>
      /// Answers tradability by Uic and by option root, both for instruments and for the members of
      /// futures series.
      /// </summary>
      public ITradableInstruments TradeableInstruments { get; set; }

      /// <summary>
      /// Used only together with Clients in the forex branch; when either is null or empty,
      /// ForexForward stays in the trade types.
      /// </summary>
      public ForexDmaInstrumentList ForexDmaInstrumentList { get; set; }

      public ClientList Clients { get; set; }
    }

    /// <summary>
    /// Describes one readable part of the cache files: the file, the XML element inside it, and the
    /// instrument types it holds.
    /// </summary>
    internal class InstrumentCachePart
    {
      public readonly string ModuleName;
      public readonly InstrumentTypes LegalInstrumentTypes;
      public readonly string XmlElementName;

      /// <summary>
      /// The two-argument form sets every type bit, so such a part is never filtered out by type.
      /// </summary>
      public InstrumentCachePart(string m, string x)
        : this(m, x, ~InstrumentTypes.Null)
      {
      }

      public InstrumentCachePart(string m, string x, InstrumentTypes l)
      {
        this.ModuleName = m;
        this.XmlElementName = x;
        this.LegalInstrumentTypes = l;
      }
    }

    /// <summary>
    /// Raw arrays produced by LoadBaseData and consumed by MakeInstrumentDataCache. After a
    /// successful load every array is set, empty rather than null when nothing was read. The
    /// builder writes back into some of these objects: the related-type fields on instruments and
    /// IndicesId on groups split into stock and CFD.
    /// </summary>
    internal class BaseData
    {
      /// <summary>
      /// Holds the option roots and the instruments from all instrument parts together, in read
      /// order.
      /// </summary>
      public InstrumentBaseData[] Instruments { get; set; }

      public ExchangeBaseData[] Exchanges { get; set; }

      public SectorBaseData[] Sectors { get; set; }

      public TickSizeSchemeBaseData[] TickSizeSchemes { get; set; }

      public InstrumentGroupBaseData[] InstrumentGroups { get; set; }

      public InstrumentGroupEntryBaseData[] InstrumentGroupInstruments { get; set; }

      public TradeRegionBaseData[] TradeRegions { get; set; }

      public InstrumentGroupCollectionBaseData[] InstrumentGroupCollections { get; set; }

      public InstrumentDescriptionBaseData[] InstrumentDescriptions { get; set; }

      public TradingUnitsBaseData[] TradingUnits { get; set; }

      public TradingScheduleMapBaseData[] TradingScheduleMapBaseData { get; set; }

      public TradingScheduleItemBaseData[] TradingScheduleItemBaseData { get; set; }
    }
  }
}
