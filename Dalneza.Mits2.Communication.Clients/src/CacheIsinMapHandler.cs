using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication.Clients.Instruments;
using static Dalneza.Mits2.Communication.Logger;

namespace Dalneza.Mits2.Communication.Clients
{
  internal static class CacheIsinMapHandler
  {
    /// <summary>
    /// The requested type is first limited to the types the client may see, so hidden kinds always
    /// give NoInstrument.
    /// </summary>
    public static InstrumentData LookUpInIsinMap(string isin, InstrumentTypes type, InstrumentCacheData cache, InstrumentTypes clientVisibleInstruments)
    {
      type &= clientVisibleInstruments;
      if (type == InstrumentTypes.NoInstrument)
        return InstrumentData.NoInstrument;
      
      // Builds the ISIN map on first use; the map is then kept and is not rebuilt when Instruments
      // changes.
      PopulateIsinMap(cache);

      if (cache.InstrumentDataCacheIsinMap.TryGetValue(isin, out var lst))
      {
        //fist pass, find an instrument that matches the tradable type exactly
        var instrData = lst.FirstOrDefault(o => o.Type == type && o.IsTradable) ?? lst.FirstOrDefault(o => o.Type == type);
        // A tradable instrument of the exact type is preferred, then any instrument of that type.
        if (instrData != null && instrData.IsValid)
          return instrData;

        // --- --- --- --- --- --- --- --- --- --- --- --
        // unable to find an instrument that matches the type exactly
        // try to find an instrument that can be traded as such instrument type
        instrData = lst.FirstOrDefault(o => o.IsTradableAs(type)) ?? // instrument can be traded as type directly
                    lst.FirstOrDefault(o => (o.LegalInstrumentTypes & type) == type) ?? // legal type matches, but traded as may be different type (e.g. EUR as FxSpot)
                    InstrumentData.NoInstrument;

        // A looser match is wrapped in a new InstrumentData carrying the requested type, so
        // callers see the type they asked for.
        if (instrData != null && instrData.IsValid)
          return new InstrumentData(instrData, type); // create new instrument with type
      }

      return InstrumentData.NoInstrument;
    }

    private static void PopulateIsinMap(InstrumentCacheData cache)
    {
      if (cache == null) { return; }

      if (cache.InstrumentDataCacheIsinMap == null)
      {
        // ISIN keys ignore case, and one ISIN may map to several instruments of different types.
        cache.InstrumentDataCacheIsinMap =  new Dictionary<String, IList<InstrumentData>>(cache.Instruments.Count, StringComparer.OrdinalIgnoreCase);

        foreach (var abstractData in cache.Instruments)
        {
          var id = (InstrumentData)abstractData; // All instruments in list are InstrumentDatas
          var isin = id.IsinCode;
          
          // Instruments without an ISIN cannot be found by ISIN.
          if (string.IsNullOrEmpty(isin)) { continue; }

          try
          {
            if (cache.InstrumentDataCacheIsinMap.TryGetValue(isin, out IList<InstrumentData> lst))
            { 
              lst.Add(id); 
            }
            else
            {
              cache.InstrumentDataCacheIsinMap.Add(isin, new List<InstrumentData> { id });
            }
          }
          catch (Exception e)
          {
            // A failure on one instrument is logged and skipped so the rest of the map is still
            // built.
            if (ExceptionHelper.IsCriticalException(e)) throw;
            Log.Error(string.Format("InstrumentCache.GetInstrument - InstrumentDataCacheIsinMap.Add() failed. ISIN={0}, Uic={1}, Symbol={2}.", isin, id.Uic, id.Symbol), e);
          }
        }
      }
    }
  }
}
