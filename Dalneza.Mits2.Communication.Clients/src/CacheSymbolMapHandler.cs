using System;
using System.Collections.Generic;

using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Logger;

namespace Dalneza.Mits2.Communication.Clients
{
  internal static class CacheSymbolMapHandler
  {
    /// <summary>
    /// Types that share one symbol namespace; a symbol lookup for any of them searches all of them.
    /// </summary>
    const InstrumentTypes NameSearchMask = InstrumentTypes.Stock | InstrumentTypes.Fund | InstrumentTypes.ETF | InstrumentTypes.Bond | InstrumentTypes.FxSpot |
      InstrumentTypes.CfdIndex | InstrumentTypes.CfdShare | InstrumentTypes.CfdOnFund | InstrumentTypes.CfdOnFutures | InstrumentTypes.CfdOnEtf;

    public static InstrumentData LookUpInSymbolMap(string symbol, InstrumentTypes type, InstrumentCacheData cache, InstrumentTypes clientVisibleInstruments)
    {
      type &= clientVisibleInstruments;
      if (type == InstrumentTypes.NoInstrument)
        return InstrumentData.NoInstrument;

      PopulateSymbolMap(cache);

      // Example: a Stock request searches with every visible type in the mask, while a type
      // outside the mask searches only with itself.
      var typeSearchMask = (type & NameSearchMask) != 0 ? clientVisibleInstruments & NameSearchMask : clientVisibleInstruments & type;

      // A stock and its CFD share a symbol: when the entry found is the other one, the requested type itself is looked up.
      if (cache.InstrumentDataCacheSymbolMap.TryGetValue(new Instrument(symbol, typeSearchMask), out var id) &&
          ((id.Type & type) != 0 || cache.InstrumentDataCacheSymbolMap.TryGetValue(new Instrument(symbol, type), out id)))
      {
        // The requested type is a mask: the instrument found must share a bit with it, and an
        // instrument with bits outside it is narrowed to the shared ones.
        if (id != null && (id.Type & type) != 0)
        {
          if ((id.Type & type) == id.Type)
            return id;
          else
            return new InstrumentData(id, id.Type & type);
        }
      }
      return InstrumentData.NoInstrument;
    }

    public static void AddToSymbolMap(InstrumentData id, InstrumentCacheData cache)
    {
      if (cache == null) { return; }

      if (id == null || id.IsValid == false) { return; };
      try
      {
        // The instrument acts as its own key, so a second entry with an equal key throws and is
        // logged instead of replacing the first.
        cache.InstrumentDataCacheSymbolMap.Add(id, id);
      }
      catch (Exception e)
      {
        if (ExceptionHelper.IsCriticalException(e)) throw;
        Log.Error(string.Format("InstrumentCache.GetInstrument - InstrumentDataCacheSymbolMap.Add() failed. Symbol (Uic={0} {1}) may exist twice in xic files.", id.Uic, id.Symbol), e);
      }
    }

    private static void PopulateSymbolMap(InstrumentCacheData cache)
    {
      if (cache == null) { return; }

      if (cache.InstrumentDataCacheSymbolMap == null)
      {
        // Built once from the current instrument list; instruments added later arrive through
        // AddToSymbolMap.
        cache.InstrumentDataCacheSymbolMap = new Dictionary<Instrument, InstrumentData>(cache.Instruments.Count);

        foreach (var abstractData in cache.Instruments)
        {
          var id = (InstrumentData)abstractData; // All instruments in list are InstrumentDatas

          AddToSymbolMap(id, cache);
        }
      }
    }
  }
}
