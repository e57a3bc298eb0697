using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.FrontEnd.ClientStation
{
    public class InstrumentHandler : IInstrumentHandler, IDisposable
    {
        /// <summary>Maximum number of instruments in the most recently used list.</summary>
        const int MaxMruInstruments = 10;

        ///<summary>Constructor.</summary>
        ///<param name="shell">Reference to the shell.</param>
        ///<param name="serviceProvider">Service provider to get the instrument cache from.</param>
        public InstrumentHandler(IShell shell, IServiceProviderExt serviceProvider) : this(shell, new InstrumentDefaultsHandler(shell, serviceProvider), serviceProvider.GetService<IInstrumentCache>(), shell.Connection) { }


        /// <summary>Constructor.</summary>
        /// <param name="shell">Reference to the shell.</param>
        /// <param name="amountDataHandler">Amount data handler.</param>
        /// <param name="instrumentCache">Cache object.</param>
        /// <param name="connection">Connection to use.</param>
        public InstrumentHandler(IShell shell, IInstrumentDefaultsHandler amountDataHandler, IInstrumentCache instrumentCache, IConnection connection)
        {
            _shell = shell;
            _amountData = amountDataHandler;
            _instrumentCache = instrumentCache;
            _connection = connection;
            // The handler is subscribed before the ready check, so an update that arrives after
            // construction still refreshes the lists.
            _instrumentCache.InstrumentCacheUpdated += InstrumentCacheInstrumentCacheUpdated;
            // If the cache is not ready the lists start empty, but _instrumentList is not null, so
            // IsInitialized is already true.
            if (_instrumentCache.IsInstrumentDataReady)
            {
                UpdateInstrumentLists();
            }
            else
            {
                ResetInstrumentLists();
            }
        }

        #region private fields

        readonly List<FavoriteElement> _favoriteInstrumentList = new List<FavoriteElement>();
        readonly FavoriteFolderList _folderList = new FavoriteFolderList();
        readonly List<Instrument> _mruInstrumentList = new List<Instrument>();

        readonly IShell _shell;
        string _mruDirectory;

        IInstrumentCache _instrumentCache;
        readonly IConnection _connection;

        IInstrumentDefaultsHandler _amountData;
        InstrumentDataList _instrumentList;
        InstrumentDataList _instrumentSearchList;
        InstrumentGroupList _instrumentGroupList;
        InstrumentGroupList _positionsInstrumentGroupList;
        InstrumentGroupCollectionList _instrumentGroupCollectionList;
        TradeRegionList _tradeRegionList;
        InstrumentTypes _instrumentListLegalTradeTypes;
        ForexOptionStrategyTypes _legalOptionStrategyTypes;

        InstrumentOptions _defaultInstrumentOptions;

        private bool _favoriteInstrumentsInitialized;
        private bool _favoriteInstrumentsSaved;

        #endregion

        #region public properties

        ///<summary>Get instrument list.</summary>
        public InstrumentDataList InstrumentList
        {
            get { return _instrumentList; }
        }

        ///<summary>Get instrument group list.</summary>
        public InstrumentGroupList InstrumentGroups
        {
            get { return _instrumentGroupList; }
        }

        ///<summary>Instrument group collection list.</summary>
        public InstrumentGroupCollectionList InstrumentGroupCollections
        {
            get { return _instrumentGroupCollectionList; }
        }

        ///<summary>List of all legal tradetypes for instruments in group types that does not have explicit list of legal tradetypes.</summary>
        public InstrumentTypes InstrumentListLegalTradeTypes
        {
            get { return _instrumentListLegalTradeTypes; }
        }

        ///<summary>Returns true, if instrument cache is initialized.</summary>
        public bool IsInitialized
        {
            get { return _instrumentList != null; }
        }

        ///<summary>Forex option strategy types. Indicating which Forex option strategy types are definites legal within the instrument set.</summary>
        public ForexOptionStrategyTypes LegalOptionStrategyTypes
        {
            get { return _legalOptionStrategyTypes; }
        }

        #endregion

        #region public methods

        public void Dispose()
        {
            // The fields are cleared after disposal, so a second Dispose call does nothing.
            if (_amountData != null)
            {
                _amountData.Dispose();
                _amountData = null;
            }
            if (_instrumentCache != null)
            {
                // The handler is detached before the cache is disposed, so no update can reach
                // this object during or after disposal.
                _instrumentCache.InstrumentCacheUpdated -= InstrumentCacheInstrumentCacheUpdated;
                ((IDisposable)_instrumentCache).Dispose();
                _instrumentCache = null;
            }
        }

        /// <summary>Gets the option root, searched by option root id in current instrument cache.</summary>
        /// <param name="optionRootId">Option root id.</param>
        /// <param name="type">Instrument types.</param>
        public InstrumentData GetOptionRoot(int optionRootId, InstrumentTypes type)
        {
            return _instrumentCache.GetOptionRoot(optionRootId, type);
        }

        ///<summary>Gets the option root instrument object, from the current instrument cache.</summary>
        ///<param name="instrument">Instrument to find the option root to.</param>
        public InstrumentData GetOptionRoot(InstrumentData instrument)
        {
            return _instrumentCache.GetOptionRoot(instrument.OptionRootId, instrument.Type);
        }

        ///<summary>If instrument passed in is an option, get the option root instrument, otherwise, return the instrument itself.</summary>
        ///<param name="instrument">Instrument for which option root will be fetched if it is an option, otherwise, return same instrument.</param>
        ///<returns>If instrument passed in is an option, get the option root instrument, otherwise, return the instrument itself.</returns>
        public InstrumentData GetOptionRootOrInstrument(InstrumentData instrument)
        {
            // A null input gives null, so callers can chain lookups without their own check.
            if (instrument == null)
            {
                return null;
            }
            // For options the result is the cache root, which can be null if the cache does not
            // know that root.
            if (instrument.IsOption)
            {
                return _instrumentCache.GetOptionRoot(instrument.OptionRootId, instrument.Type);
            }
            return instrument;
        }

        /// <summary>Gets the instrument or option root object, searched by Uic, from the current instrument cache.</summary>
        /// <param name="optionRootId">The optionRootId to search the option root for.</param>
        /// <param name="uic">Uic to look for InstrumentType for.</param>
        /// <param name="type">Type to look for.</param>
        public InstrumentData GetInstrumentOrOptionRoot(int optionRootId, int uic, InstrumentTypes type)
        {
            return _instrumentCache.GetInstrumentOrOptionRoot(optionRootId, uic, type);
        }


        ///<summary>Gets the instrument specified, from the current instrument cache.</summary>
        ///<param name="instrument">InstrumentPersistData object.</param>
        public InstrumentData GetInstrument(Instrument instrument)
        {
            InstrumentData id = instrument as InstrumentData;
            if (id != null)
            {
                return id;
            }
            // InstrumentTypes.All (-1) sets every flag bit and is used here as "any type".
            return GetInstrument(instrument, InstrumentTypes.All, InstrumentOptions.None);
        }

        ///<summary>Gets the instrument specified, from the current instrument cache.</summary>
        ///<param name="types">Any instrument of this type.</param>
        ///<param name="instrument">InstrumentPersistData object.</param>
        ///<param name="options">Only tradable results.</param>
        public InstrumentData GetInstrument(Instrument instrument, InstrumentTypes types, InstrumentOptions options)
        {
            {
                // Avoid loosing reference in lookups, if the instrument is of type InstrumentData, 
                // used the persistent part of that and recurse.
                InstrumentData instrumentData = instrument as InstrumentData;
                // InstrumentData is reduced to its persist data and looked up again, so the result
                // is always the cache's own instance for that identity.
                if (instrumentData != null)
                {
                    return GetInstrument(instrumentData.GetPersistData(), types, options);
                }
            }
            // Both 0 and the all-bits value (-1) mean "no type restriction". The instrument's own
            // type is used instead.
            if (types == 0 || types == InstrumentTypes.All)
            {
                types = instrument.Type;
            }
            else
            {
                // Special Case for TypedInstrument 'IndexOption', mapping only into Instruments of type 'IndexOption'.
                if (types == InstrumentTypes.IndexOption
                    && (types & instrument.Type) == instrument.Type)
                {
                    types = instrument.Type;
                }
                // TEMPORARY TO FIX INDEXES PACKAGED TO I.E. STOCK
                // Special Case for TypedInstrument which gets Instrument types 'Index, IndexOptions' for combined typed 'CFD, index and 'CFD, IndexOptions'.
                else if (types != InstrumentTypes.AllWithKnowledge &&
                         Instrument.IsCombinedInstrumentTypes(types))
                {
                    types = InstrumentData.GetPreferredInstrumentType(types & instrument.Type);
                }
            }
            // From here on the lookup depends only on symbol and the resolved types. Trade region
            // and options are not passed to the cache.
            return _instrumentCache.GetInstrument(instrument.Symbol, types);
        }

        ///<summary>Get a list of instruments from the current cache.</summary>
        ///<param name="instruments">List of instruments.</param>
        public InstrumentDataList GetInstruments(IList<Instrument> instruments)
        {
            return GetInstruments(instruments, TradeRegion.Unknown, InstrumentTypes.All, InstrumentOptions.None);
        }


        /// <summary>Get a list of instruments from the current cache.</summary>
        /// <param name="instruments">List of instruments.</param>
        /// <param name="tradeRegion">Trade region to check regionalized instrument against.</param>
        /// <param name="types">Instrument types to search for.</param>
        /// <param name="options">Options.</param>
        public InstrumentDataList GetInstruments(IList<Instrument> instruments, TradeRegion tradeRegion, InstrumentTypes types, InstrumentOptions options)
        {
            InstrumentDataList result = new InstrumentDataList();
            foreach (Instrument t in instruments)
            {
                InstrumentData instrumentData = t as InstrumentData;
                if (instrumentData != null)
                {
                    // InstrumentData items go through the persist-data path, where trade region,
                    // types and options all apply. Other Instrument items use the symbol lookup
                    // further down.
                    List<InstrumentPersistData> instrumentPersistDataList = new List<InstrumentPersistData> { instrumentData.GetPersistData() };
                    result.AddRange(_instrumentCache.GetInstruments(instrumentPersistDataList, tradeRegion, types, options));
                }
                else
                {
                    // When types is 0 it is replaced by the first plain Instrument's type. That
                    // replacement then stays in force for every later item in the loop.
                    if (types == 0)
                    {
                        types = t.Type;
                    }
                    instrumentData = GetInstrument(t, types, options);
                    // Invalid or missing lookups are left out silently, so the result can be
                    // shorter than the input.
                    if (instrumentData != null && instrumentData.IsValid)
                    {
                        result.Add(instrumentData);
                    }
                }
            }
            return result;
        }

        ///<summary>Get all instruments, that matches.</summary>
        ///<param name="instrumentType">Instrument type.</param>
        ///<param name="filter">Custom filter the instrument must pass.</param>
        ///<param name="instrumentOptions">Restrictions.</param>
        ///<param name="forexOptionStrategyTypes">Forex option strategy types to search for.</param>
        public InstrumentDataList GetInstruments(InstrumentTypes instrumentType, IInstrumentFilter filter, InstrumentOptions instrumentOptions, ForexOptionStrategyTypes forexOptionStrategyTypes)
        {
            InstrumentDataList instrumentDataList = new InstrumentDataList();
            // _instrumentList is null only before the first update. The caller gets an empty list
            // rather than an exception.
            if (_instrumentList == null)
            {
                return instrumentDataList;
            }
            foreach (InstrumentData t in _instrumentList)
            {
                // Instruments with category None are never returned, whatever the type mask.
                if ((t.Type & instrumentType) != 0 && t.InstrumentCategory != InstrumentCategory.None)
                {
                    if (filter == null || filter.Allow(t))
                    {
                        // With TradableInstrumentOnly set, the instrument must be tradable in
                        // general and also tradable as one of the requested types.
                        if ((instrumentOptions & InstrumentOptions.TradableInstrumentOnly) == 0 || (t.IsTradableAs(instrumentType) && t.IsTradable))
                        {
                            // None means no strategy restriction. Otherwise at least one strategy
                            // bit has to match.
                            if (forexOptionStrategyTypes == ForexOptionStrategyTypes.None || (t.ForexOptionStrategyTypes & forexOptionStrategyTypes) != 0)
                            {
                                instrumentDataList.Add(t);
                            }
                        }
                    }
                }
            }
            return instrumentDataList;
        }

        /// <summary>Find object in structure TypedInstrument, MediumTermNotes contains structure TypedInstrument.</summary>
        public InstrumentData DissolveInstrument(InstrumentData instrument)
        {
            return _instrumentCache.DissolveInstrument(instrument);
        }

        /// <summary>Get instrument with preferred tradeRegion from the current instrument cache.</summary>
        /// <param name="instrumentPersistData">InstrumentPersistData object.</param>
        public InstrumentData GetInstrument(InstrumentPersistData instrumentPersistData)
        {
            return _instrumentCache.GetInstrument(instrumentPersistData, _shell.ClientTradePreferences.TradeRegion, InstrumentTypes.All, InstrumentOptions.None);
        }

        /// <summary>Get instrument with preferred tradeRegion from the current instrument cache.</summary>
        /// <param name="instrumentPersistData">InstrumentPersistData object.</param>
        /// <param name="types">Only instruments of these types.</param>
        /// <param name="options">Only tradable results.</param>
        public InstrumentData GetInstrument(InstrumentPersistData instrumentPersistData, InstrumentTypes types, InstrumentOptions options)
        {
            return _instrumentCache.GetInstrument(instrumentPersistData, _shell.ClientTradePreferences.TradeRegion, types, options);
        }

        /// <summary>Get InstrumentDataList from list with InstrumentPersistData using preferred tradeRegion.</summary>
        /// <param name="instrumentPersistDataList">List with InstrumentPersistData.</param>
        public InstrumentDataList GetInstruments(IEnumerable<InstrumentPersistData> instrumentPersistDataList)
        {
            return _instrumentCache.GetInstruments(instrumentPersistDataList, _shell.ClientTradePreferences.TradeRegion, InstrumentTypes.All, InstrumentOptions.None);
        }

        /// <summary>Get InstrumentDataList from list with InstrumentPersistData using given tradeRegion.</summary>
        /// <param name="instrumentPersistDataList">List with InstrumentPersistData.</param>
        /// <param name="tradeRegion">Preferred trade region.</param>
        public InstrumentDataList GetInstruments(IEnumerable<InstrumentPersistData> instrumentPersistDataList, TradeRegion tradeRegion)
        {
            return GetInstruments(instrumentPersistDataList, tradeRegion, InstrumentTypes.All, InstrumentOptions.None);
        }

        /// <summary>Get InstrumentDataList from list with InstrumentPersistData using given tradeRegion and instrument type.</summary>
        /// <param name="instrumentPersistDataList">List with InstrumentPersistData.</param>
        /// <param name="tradeRegion">Preferred trade region.</param>
        /// <param name="types">Only instruments of these types.</param>
        /// <param name="options">Only tradable results.</param>
        public InstrumentDataList GetInstruments(IEnumerable<InstrumentPersistData> instrumentPersistDataList, TradeRegion tradeRegion, InstrumentTypes types, InstrumentOptions options)
        {
            return _instrumentCache.GetInstruments(instrumentPersistDataList, tradeRegion, types, options);
        }

        /// <summary>Get InstrumentDataList from list with InstrumentPersistData using given tradeRegion and instrument type.</summary>
        /// <param name="instrumentPersistDataList">List with InstrumentPersistData.</param>
        /// <param name="tradeRegion">Preferred trade region.</param>
        /// <param name="types">Only instruments of these types.</param>
        /// <param name="options">Only tradable results.</param>
        /// <param name="strategyTypes">Forex option strategy types to find instruments for.</param>
        public InstrumentDataList GetInstruments(IEnumerable<InstrumentPersistData> instrumentPersistDataList, TradeRegion tradeRegion, InstrumentTypes types, InstrumentOptions options, ForexOptionStrategyTypes strategyTypes)
        {
            InstrumentDataList instrumentList = GetInstruments(instrumentPersistDataList, tradeRegion, types, options);
            // None skips the strategy filter, so the cache result is returned unfiltered.
            if (strategyTypes == ForexOptionStrategyTypes.None)
            {
                return instrumentList;
            }
            return instrumentList.FindAll(i => (i.ForexOptionStrategyTypes & strategyTypes) != ForexOptionStrategyTypes.None);
        }

        ///<summary>Gets the instrument specified, from the current instrument cache.</summary>
        ///<param name="symbol">The instruments Symbol.</param>
        ///<param name="type">Only instruments of these types.</param>
        public InstrumentData GetInstrument(string symbol, InstrumentTypes type)
        {
            return _instrumentCache.GetInstrument(symbol, type);
        }

        /// <summary>Gets the instrument specified, from the current instrument cache.</summary>
        /// <param name="symbol">The instruments Symbol.</param>
        /// <param name="type">Only instruments of these types.</param>
        /// <param name="options">Only tradable results.</param>
        public InstrumentData GetInstrument(string symbol, InstrumentTypes type, InstrumentOptions options)
        {
            // first check AssetType only KnowledgeType
            Instrument inst = new Instrument(symbol, type, false);
            // The suggestion flag is cleared before the exact lookup, so GetInstrument itself
            // never applies it. It is applied only in the step after.
            InstrumentData id = GetInstrument(inst, type, options & ~InstrumentOptions.GetSuggestedInstrument);
            if ((options & InstrumentOptions.GetSuggestedInstrument) != 0)
            {
                // The exact match is kept if it is valid and fits the options and types. Otherwise
                // the first cache instrument that fits is used.
                id = GetSuggestedInstrument(id, type, options & ~InstrumentOptions.GetSuggestedInstrument);
            }
            return id;
        }

        /// <summary>Gets the instrument specified, from the current instrument cache.</summary>
        /// <param name="symbol">The instruments Symbol.</param>
        /// <param name="contractType">Instrument type name (only usable for trade types - don't use this for translatable contract types).</param>
        public InstrumentData GetInstrument(string symbol, String contractType)
        {
            InstrumentTypes type = _instrumentCache.GetInstrumentTypes(contractType, symbol, true);

            return GetInstrument(symbol, type);
        }

        /// <summary>Find instrument on uic.</summary>
        public InstrumentData GetInstrument(int uic, InstrumentTypes instrumentType)
        {
            return _instrumentCache.GetInstrument(uic, instrumentType);
        }

        /// <summary>Get the instrument that has the specified isin from the current instrument cache.</summary>
        public InstrumentData GetInstrumentFromIsin(String isin, InstrumentTypes instrumentType)
        {
            return _instrumentCache.GetInstrumentFromIsin(isin, instrumentType);
        }

        /// <summary>Get all the trade regions.</summary>
        public TradeRegionList TradeRegions
        {
            get { return _instrumentCache.TradeRegions; }
        }

        ///<summary>Get a list of instruments that this instrument instance is based on.</summary>
        public InstrumentDataList GetDerivedInstruments(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options)
        {
            return _instrumentCache.GetDerivedInstruments(instrument, instrumentTypesFilter, options);
        }

        /// <summary>Get union of derived instruments from list.</summary>
        /// <param name="instrument">DerivedInstrument to get derived instruments from.</param>
        /// <param name="instrumentTypesFilter">Instrument types filter.</param>
        /// <param name="options">Options.</param>
        public InstrumentDataList GetBaseInstruments(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options)
        {
            return _instrumentCache.GetBaseInstruments(instrument, instrumentTypesFilter, options);
        }

        /// <summary>Get related instruments. If the instrument has any base instruments, those are returned. If it does not have any base instruments, the derived instruments are returned.</summary>
        /// <param name="instrument">DerivedInstrument to get derived instruments from.</param>
        /// <param name="instrumentTypesFilter">Instrument types filter.</param>
        /// <param name="options">Options.</param>
        public InstrumentDataList GetRelatedInstruments(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options)
        {
            InstrumentDataList instrumentDataList = new InstrumentDataList();
            InstrumentDataList baseInstruments = _instrumentCache.GetBaseInstruments(instrument, instrumentTypesFilter, options);
            InstrumentDataList list;
            // Derived instruments are fetched only when there are no base instruments. An
            // instrument with bases gets its bases plus sibling roots, and no derived list.
            if (baseInstruments.Count == 0)
            {
                list = _instrumentCache.GetDerivedInstruments(instrument, instrumentTypesFilter, options);
            }
            else
            {
                list = new InstrumentDataList();
            }
            InstrumentDataList optionRoots = new InstrumentDataList();
            // With options other than 0, the siblings are gathered from all unfiltered bases. The
            // type and option filters are still applied to each base's derived instruments.
            InstrumentDataList allBaseInstruments = (options == 0) ? baseInstruments : _instrumentCache.GetBaseInstruments(instrument, InstrumentTypes.All, InstrumentOptions.None);
            foreach (InstrumentData baseInstrument in allBaseInstruments)
            {
                // The instrument's own type bits are removed from the filter, so siblings of the
                // same type as the input are not returned.
                optionRoots.AddRange(_instrumentCache.GetDerivedInstruments(baseInstrument, instrumentTypesFilter & ~instrument.Type, options));
            }

            // The result order is fixed: bases first, then derived instruments, then sibling
            // option roots. Nothing is removed as a duplicate.
            if (baseInstruments.Count > 0)
            {
                instrumentDataList.AddRange(baseInstruments);
            }
            if (list.Count > 0)
            {
                instrumentDataList.AddRange(list);
            }
            if (optionRoots.Count > 0)
            {
                instrumentDataList.AddRange(optionRoots);
            }
            return instrumentDataList;
        }

        /// <summary>Gets the full instrument group object, from the current instrument cache.</summary>
        /// <param name="persistData">InstrumentPersistData that identifies the instrument group (with type and id).</param>
        /// <returns>Instrument group that matches persist data.</returns>
        public InstrumentGroupCollection GetInstrumentGroupCollection(InstrumentPersistData persistData)
        {
            return _instrumentCache.GetInstrumentGroupCollection(persistData);
        }

        /// <summary>Gets the full instrument group object, from the current instrument cache.</summary>
        /// <param name="persistData">InstrumentPersistData that identifies the instrument group (with type and id).</param>
        /// <returns>Instrument group that matches persist data.</returns>
        public InstrumentGroup GetInstrumentGroup(InstrumentPersistData persistData)
        {
            return _instrumentCache.GetInstrumentGroup(persistData);
        }

        ///<summary>Gets the full instrument group object, from the current instrument cache within current trade region only.</summary>
        ///<param name="persistData">InstrumentPersistData that identifies the instrument group (with type and id).</param>
        ///<returns>Instrument group that matches persist data.</returns>
        public InstrumentGroup GetInstrumentGroupFromCollection(InstrumentPersistData persistData)
        {
            return _instrumentCache.GetInstrumentGroup(persistData, _shell.ClientTradePreferences.TradeRegion);
        }

        /// <summary>
        /// Generates InstrumentOptions for the given display mode.
        /// </summary>
        public static InstrumentOptions InstrumentOptionsFromDisplayMode(InstrumentDisplayMode displayMode)
        {
            // Any display mode other than the two tradable ones maps to no restriction. For
            // example, TradableWithPositionsInstruments gives TradableInstrumentOnly |
            // DisplayPositionInstruments.
            switch (displayMode)
            {
                case InstrumentDisplayMode.TradableInstrumentsOnly: return InstrumentOptions.TradableInstrumentOnly;
                case InstrumentDisplayMode.TradableWithPositionsInstruments: return InstrumentOptions.TradableInstrumentOnly | InstrumentOptions.DisplayPositionInstruments;
                default: // InstrumentDisplayMode.AllInstruments:
                    return InstrumentOptions.None;
            }
        }

        ///<summary>Returns true if child is source or user added.</summary>
        ///<param name="persistData">InstrumentPersistData to check.</param>
        public bool IsInstrumentGroupOrCollection(InstrumentPersistData persistData)
        {
            // All three checks depend on FilterIndex being negative. An entry with a non-negative
            // FilterIndex is never treated as a group or collection, whatever its GroupType.
            IInstrumentPersistDataAccess dyn = persistData;
            bool groupOrCollection =
                (dyn.GroupType == InstrumentGroupAttributes.SourceBased
                 || dyn.GroupType == InstrumentGroupAttributes.DefaultUserAdded) && dyn.FilterIndex < 0;
            return groupOrCollection;
        }

        ///<summary>Returns true if child is source based.</summary>
        ///<param name="persistData">InstrumentPersistData to check.</param>
        public bool IsInstrumentGroup(InstrumentPersistData persistData)
        {
            IInstrumentPersistDataAccess dyn = persistData;
            bool group = dyn.GroupType == InstrumentGroupAttributes.SourceBased && dyn.FilterIndex < 0;
            return group;
        }

        ///<summary>Returns true if child is user added.</summary>
        ///<param name="persistData">InstrumentPersistData to check.</param>
        public bool IsInstrumentGroupCollection(InstrumentPersistData persistData)
        {
            IInstrumentPersistDataAccess dyn = persistData;
            bool groupCollection = dyn.GroupType == InstrumentGroupAttributes.DefaultUserAdded && dyn.FilterIndex < 0;
            return groupCollection;
        }

        ///<summary>Default options for which instruments to include in search.</summary>
        public InstrumentOptions DefaultInstrumentOptions
        {
            get { return _defaultInstrumentOptions; }
            set { _defaultInstrumentOptions = value; }
        }

        ///<summary>Will find all grouped roots if optionRoot is an OptionRoot instrument. Otherwise none..</summary>
        ///<param name="optionRoot">OptionRoot.</param>
        ///<returns>Empty list or list.</returns>
        public InstrumentDataList GetAllGroupedOptionRoots(InstrumentData optionRoot)
        {
            InstrumentDataList grouped = new InstrumentDataList();
            // The input is returned alone when it has no group root (GroupRootId -1). A non-root
            // with a group id gives an empty list.
            if (!optionRoot.IsOptionRoot || optionRoot.GroupRootId == -1)
            {
                if (optionRoot.GroupRootId == -1)
                {
                    // Still the input instrument should be added to the list.
                    grouped.Add(optionRoot);
                }
                // AsReadOnly returns a wrapper. The value is discarded, so the list returned stays
                // modifiable.
                grouped.AsReadOnly();
                return grouped;
            }
            InstrumentData rootData;
            // The group's own root is listed first, and only when the cache has a valid instance
            // of it.
            rootData = GetOptionRoot(optionRoot.GroupRootId, optionRoot.Type);
            if (rootData != null && rootData.IsValid)
            {
                grouped.Add(rootData);
            }
            foreach (InstrumentData id in InstrumentList)
            {
                // Members share the GroupRootId. The group root's own options, whose OptionRootId
                // equals that id, are left out so the root is not listed twice.
                if (id.GroupRootId == optionRoot.GroupRootId
                    && id.OptionRootId != optionRoot.GroupRootId)
                {
                    grouped.Add(id);
                }
            }
            grouped.AsReadOnly();
            return grouped;
        }
        /// <summary>Update search.</summary>
        /// <param name="txtFilter">Filter text.</param>
        /// <param name="instrumentBitMask">A bitmask with allowed instrument types (mask of AllInstrumentTypes).</param>
        /// <param name="showRecentlyTraded">True to show recently traded instruments.</param>
        /// <param name="displayMode">How to display the instruments (All, allTradable).</param>
        /// <param name="filter">How to filter the instruments.</param>
        /// <param name="forexOptionStrategyTypes">Only show instruments of these Forex option strategy types.</param>
        /// <param name="filteredInstrumentDataList">Filtered list of instruments.</param>
        /// <returns>The first index in the filteredInstrumentDataList that is NOT an MRU.</returns>
        public int BuildSearch(string txtFilter, InstrumentTypes instrumentBitMask, bool showRecentlyTraded, InstrumentDisplayMode displayMode, IInstrumentFilter filter, ForexOptionStrategyTypes forexOptionStrategyTypes, out InstrumentDataList filteredInstrumentDataList)
        {
            filteredInstrumentDataList = new InstrumentDataList();

            // A null search list means there is nothing to search. -1 is returned instead of an
            // MRU boundary, and the out list is left empty.
            if (_instrumentSearchList == null)
            {
                return -1;
            }

            // _instrumentSearchList is a sorted copy made in UpdateInstrumentLists, so the results
            // follow that sort order unless the text sort below reorders them.
            foreach (InstrumentData id in _instrumentSearchList)
            {
                // A failure on one instrument is logged and skipped so that the rest of the search
                // still runs. Critical exceptions are rethrown.
                try
                {
                    if ((id.Type & instrumentBitMask) == 0)
                    {
                        continue;
                    }
                    if (id.InstrumentCategory.Equals(InstrumentCategory.None))
                    {
                        continue;
                    }
                    if (!DisplayInstrument(id, displayMode))
                    {
                        continue;
                    }
                    
                    if (filter != null && !filter.Allow(id))
                    {
                        continue;
                    }
                    if (forexOptionStrategyTypes != ForexOptionStrategyTypes.None && (id.ForexOptionStrategyTypes & forexOptionStrategyTypes) == ForexOptionStrategyTypes.None)
                    {
                        continue;
                    }

                    // Check to not show non-tradable options (only show tradable options). Except for account subscriptions
                    if ((id.Type & ~InstrumentTypes.Options) == 0 && (id.TradableInstrumentTypes & InstrumentTypes.Options) == 0 && (id.TradableInstrumentTypes & InstrumentTypes.AccountSubscription) == 0)
                    {
                        continue;
                    }
                    if (!string.IsNullOrEmpty(txtFilter) && !IsTextFilterMatch(id, txtFilter))
                    {
                        continue;
                    }

                    // If it's valid and matches the type requested, then use it (otherwise the data might get downloaded).
                    if (id.IsValid && ((id.Type & instrumentBitMask) == id.Type))
                    {
                        filteredInstrumentDataList.Add(id);
                    }
                    else
                    {
                        // The comparison reads IsValid straight away, so this relies on the cache
                        // lookup not returning null.
                        InstrumentData instIdWithBitmask = GetInstrument(id.GetPersistData(), instrumentBitMask, InstrumentOptions.None);
                        if (instIdWithBitmask.IsValid)
                        {
                            filteredInstrumentDataList.Add(instIdWithBitmask);
                        }
                    }
                }
                catch (Exception e)
                {
                    if (Util.IsCriticalException(e))
                    {
                        throw;
                    }
                    ClientStation.Log.Error("InstrumentHandler.BuildSearch() - failed", e);
                }
            }

            // Text matches are re-sorted by the pattern comparer only when text was entered.
            // Without text, the pre-sorted order of the search list stays.
            if (!string.IsNullOrEmpty(txtFilter))
            {
                filteredInstrumentDataList.Sort(new InstrumentDataPatternComparer { Pattern = txtFilter });
            }
            // Without MRU items the first ordinary result is at index 0.
            int firstInstrumentIndex = 0;
            if (showRecentlyTraded)
            {
                AddMRUInstruments(filteredInstrumentDataList, instrumentBitMask, displayMode, txtFilter, filter, forexOptionStrategyTypes, out firstInstrumentIndex);
            }
            return firstInstrumentIndex;
        }

        /// <summary>Determines whether the specified InstrumentData passes the filter criterias as passed in parameter, based on InstrumentHandler Instance initialization settings.</summary>
        /// <param name="id">The InstrumentData.</param>
        /// <param name="displayMode">All, tradable or tradable with position only instruments.</param>
        public bool DisplayInstrument(InstrumentData id, InstrumentDisplayMode displayMode)
        {
            return _instrumentCache.FilterInstrument(id, InstrumentOptionsFromDisplayMode(displayMode));
        }

        ///<summary>Update the MRU instruments.</summary>
        ///<param name="instrumentDataList">List to add MRU instruments to.</param>
        ///<param name="instrumentBitmask">Bit mask to filter by.</param>
        ///<param name="txtFilter">Text filter to filter by.</param>
        ///<param name="displayMode">Display mode. If display mode is not AllInstruments, only instruments that are tradable will be added to the list.</param>
        ///<param name="filter">Custom filter. If not null and returns false, the instrument will not be added to the list.</param>
        ///<param name="strategyTypes">Only show instruments of these Forex option strategy types.</param>
        ///<param name="firstInstrumentIndex">Returns the index in the list where the first instrument was inserted.</param>
        public void UpdateMRUInstruments(InstrumentDataList instrumentDataList, InstrumentTypes instrumentBitmask, InstrumentDisplayMode displayMode, string txtFilter, IInstrumentFilter filter, ForexOptionStrategyTypes strategyTypes, ref int firstInstrumentIndex)
        {
            // The previous MRU block is removed from the front before a new one is added. This
            // relies on the block still occupying indices 0 to firstInstrumentIndex - 1, as
            // AddMRUInstruments left it.
            while (firstInstrumentIndex > 0)
            {
                instrumentDataList.RemoveAt(0);
                firstInstrumentIndex--;
            }

            AddMRUInstruments(instrumentDataList, instrumentBitmask, displayMode, txtFilter, filter, strategyTypes, out firstInstrumentIndex);
        }

        /// <summary>Add MRU instruments to List</summary>
        /// <param name="instrumentDataList">List to fill instruments to.</param>
        /// <param name="instrumentBitmask">Mask of Asset types.</param>
        /// <param name="displayMode">Display mode. If display mode is not AllInstruments, only instruments that are tradable will be added to the list.</param>
        /// <param name="txtFilter">Text filter.</param>
        /// <param name="filter">Custom filter. If not null and returns false, the instrument will not be added to the list.</param>
        /// <param name="strategyTypes">Only show instruments of these Forex option strategy types.</param>
        /// <param name="firstInstrumentIndex">Returns the index in the list where the first instrument was inserted.</param>
        private void AddMRUInstruments(InstrumentDataList instrumentDataList, InstrumentTypes instrumentBitmask, InstrumentDisplayMode displayMode, string txtFilter, IInstrumentFilter filter, ForexOptionStrategyTypes strategyTypes, out int firstInstrumentIndex)
        {
            // The filtered MRU list is reversed and each kept item is then inserted at index 0, so
            // the front of the list ends up in the original MRU order. For example, MRU [A, B, C]
            // gives a list that starts A, B, C, followed by the search results.
            List<Instrument> filteredMruList = GetFilteredMruList(instrumentBitmask);

            filteredMruList.Reverse();
            // firstInstrumentIndex counts only the MRU items actually inserted. Callers use it as
            // the boundary between the MRU block and the ordinary results.
            firstInstrumentIndex = 0;
            foreach (Instrument instrument in filteredMruList)
            {
                InstrumentData id = GetInstrument(instrument, instrumentBitmask, InstrumentOptions.None);

                if (id.IsValid)
                {
                    if (filter == null || filter.Allow(id))
                    {
                        // Matching is done against "Symbol - Description" with a case-insensitive
                        // invariant comparison. An empty txtFilter matches every item, because
                        // IndexOf of an empty string returns 0.
                        string instrumentIdSearchString = id.Symbol + " - " + id.Description;
                        if (instrumentIdSearchString.IndexOf(txtFilter ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) != -1
                            && (id.InstrumentTypes & instrumentBitmask) != 0)
                        {
                            // Check that the instrument is tradable (if not tradable we want none-tradable to be added if we show more than tradable instruments only)
                            if (id.IsTradable || displayMode == InstrumentDisplayMode.AllInstruments)
                            {
                                try
                                {
                                    // Inside the try, continue skips this instrument only, without
                                    // the insert and the counter increment.
                                    if (strategyTypes != ForexOptionStrategyTypes.None && (id.ForexOptionStrategyTypes & strategyTypes) == ForexOptionStrategyTypes.None)
                                    {
                                        continue;
                                    }
                                    instrumentDataList.Insert(0, id);
                                    firstInstrumentIndex++;
                                }
                                catch (ArgumentException e)
                                {
                                    ClientStation.Log.Error(e.Message);
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Is DynamicStoreElement holding information about an instrument.
        /// </summary>
        public static bool IsNodeAnInstrument(DynamicTreeNode node)
        {
            DynamicStoreInstrumentTreeElement element;
            return IsNodeAnInstrument(node, out element);
        }

        /// <summary>
        /// Can this node have an instrument moved into it (i.e. used as a destination in move).
        /// </summary>
        public static bool IsNodeAnInstrument(DynamicTreeNode node, out DynamicStoreInstrumentTreeElement element)
        {
            element = null;
            if (node != null)
            {
                DynamicStoreTreeElement dynamicStoreElement;
                ElementType elementType = DynamicTreeHelper.GetNodeElementType(node, out dynamicStoreElement);
                element = dynamicStoreElement as DynamicStoreInstrumentTreeElement;
                if (DynamicStoreInstrumentTreeElement.IsElementTypeInstrument(elementType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds instrument tree.
        /// </summary>
        /// <param name="viewState">Allowed view states.</param>
        /// <param name="txtFilter">Filter pattern - only show instruments containing this text.</param>
        /// <param name="treeFilters">Tree filters.</param>
        /// <param name="hideIfEmpty">Remove instrument group if empty.</param>
        public List<DynamicStoreTreeElement> BuildInstrumentTreeElements(ViewStates viewState, string txtFilter, InstrumentFilterSettings treeFilters, bool hideIfEmpty, bool onlyTextInFilterInfo, out long instrumentCount, out long instrumentTotal)
        {
            instrumentCount = instrumentTotal = 0;
            List<DynamicStoreTreeElement> treeElements = new List<DynamicStoreTreeElement>();
            try
            {
                if (treeFilters.ShowGeneralInstrumentGroups)
                {
                    AddGeneralInstrumentGroups(treeElements, viewState, txtFilter, treeFilters, hideIfEmpty, ref instrumentCount, ref instrumentTotal);
                }
                if (treeFilters.ShowInstrumentGroups)
                {
                    AddStaticInstrumentGroups(treeElements, viewState, txtFilter, treeFilters, hideIfEmpty);
                    // Only display group collections in EditMode.
                    if (_shell.EditMode)
                    {
                        AddInstrumentGroupCollections(treeElements);
                    }
                }
                if (treeFilters.ShowPositionsInstrumentGroups)
                {
                    AddPositionsInstrumentGroups(treeElements, viewState, txtFilter, treeFilters, hideIfEmpty);
                }
            }
            catch (Exception e)
            {
                if (Util.IsCriticalException(e))
                {
                    throw;
                }
                ClientStation.Log.Error("InstrumentHandler - failed to build instrument tree.", e);
            }
            return treeElements;
        }

        ///<summary>Builds the search elements.</summary>
        public List<DynamicStoreInstrumentTreeElement> BuildSearchElements(string txtFilter, InstrumentFilterSettings treeFilters)
        {
            List<DynamicStoreInstrumentTreeElement> result = new List<DynamicStoreInstrumentTreeElement>();
            if (_instrumentList != null)
            {
                foreach (InstrumentData id in _instrumentList)
                {
                    try
                    {
                        if (id.InstrumentCategory.Equals(InstrumentCategory.None))
                        {
                            continue;
                        }
                        if (!DisplayInstrument(id, treeFilters.DisplayMode))
                        {
                            continue;
                        }
                        if (!treeFilters.Filter.Allow(id))
                        {
                            continue;
                        }
                        if (!treeFilters.AllowByCategory(id, false))
                        {
                            continue;
                        }
                        // An empty txtFilter ends the loop at the first instrument that passes the
                        // other filters. The method then returns an empty list instead of listing
                        // everything.
                        if (txtFilter.Length == 0)
                        {
                            break;
                        }
                        string text;
                        if (treeFilters.DescriptionFilter)
                        {
                            text = id.Symbol + " " + id.Description;
                        }
                        else
                        {
                            text = id.Symbol;
                        }
                        // An instrument is a match when any one of keywords, the symbol (plus the
                        // description if DescriptionFilter is set) or the ISIN test matches.
                        if (!id.IsInKeywords(txtFilter)
                            && text.IndexOf(txtFilter, StringComparison.OrdinalIgnoreCase) == -1
                            && !InstrumentHelper.IsIsinCodeMatch(id, txtFilter))
                        {
                            continue;
                        }
                        DynamicStoreInstrumentTreeElement element = new DynamicStoreInstrumentTreeElement(id)
                        {
                            ImageIndex = UIHelper.GetInstrumentIconIndex(id)
                        };
                        result.Add(element);
                    }
                    catch (Exception e)
                    {
                        if (Util.IsCriticalException(e))
                        {
                            throw;
                        }
                        ClientStation.Log.Error("InstrumentHandler.BuildSearchElements() failed", e);
                    }
                }
            }
            // The sort runs even when nothing matched, and it uses txtFilter as the ranking
            // pattern.
            result.Sort(new InstrumentTreeItemPatternComparer { Pattern = txtFilter });
            return result;
        }

        ///<summary>Is txtFilter located in Instruments symbol, description or keywords</summary>
        ///<param name="instrument">InstrumentData</param>
        ///<param name="txtFilter">Text filter.</param>
        public bool IsTextFilterMatch(InstrumentData instrument, string txtFilter)
        {
            // Symbol and Description are read directly, so both must be non-null on every
            // instrument searched.
            return instrument.Symbol.IndexOf(txtFilter, StringComparison.OrdinalIgnoreCase) != -1
             || instrument.IsInKeywords(txtFilter)
             || instrument.Description.IndexOf(txtFilter, StringComparison.OrdinalIgnoreCase) != -1
                || InstrumentHelper.IsIsinCodeMatch(instrument, txtFilter);
        }

        ///<summary>Builds and updates the favorite tree elements.</summary>
        ///<param name="favoriteTopFolderElement">Favorites top folder element.</param>
        ///<param name="viewState">View state to use.</param>
        ///<param name="txtFilter">Text to filter by. Only display instruments containing this text.</param>
        ///<param name="treeFilters">Instrument tree filter .</param>
        ///<param name="hideIfEmpty">Only show if not empty.</param>
        ///<param name="viewIx">The view index holding the folder open/close state to use.</param>
        public void UpdateFavoritesFolderElement(ref DynamicStoreBranchElement favoriteTopFolderElement, ViewStates viewState, string txtFilter, InstrumentFilterSettings treeFilters, bool hideIfEmpty, int viewIx)
        {
            if (favoriteTopFolderElement == null)
            {
                favoriteTopFolderElement = new DynamicStoreBranchElement(ClientStation.Strings.FavoriteTopFolder, ElementType.FavoriteTopFolder)
                {
                    ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Favourites)
                };
            }
            // Remove reference to TreeNode. As we are also clearing all children.
            favoriteTopFolderElement.RemoveDynamicTreeNodeReference();
            if (favoriteTopFolderElement.Children != null)
            {
                favoriteTopFolderElement.Children.Clear();
            }

            // The MRU folder is shown when it has entries or when empty folders are not hidden. An
            // MRU folder that has been filtered down to no children is still added.
            if (_mruInstrumentList.Count > 0 || !hideIfEmpty)
            {
                DynamicStoreBranchElement mruFolderElement = new DynamicStoreBranchElement(ClientStation.Strings.FavoriteDefaultRCU, ElementType.MRUFolder)
                {
                    ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Favourites)
                };
                favoriteTopFolderElement.Add(mruFolderElement);

                foreach (Instrument instrument in _mruInstrumentList)
                {
                    try
                    {
                        InstrumentData instrumentData = GetInstrument(instrument);
                        if (instrumentData == null || !instrumentData.IsValid)
                        {
                            continue;
                        }
                        // With no treeFilters, every valid MRU and favourite instrument is shown
                        // unfiltered.
                        if (treeFilters != null)
                        {
                            if (!treeFilters.Filter.Allow(instrumentData))
                            {
                                continue;
                            }

                            if (treeFilters.StrategyFilter != ForexOptionStrategyTypes.None && (instrumentData.ForexOptionStrategyTypes & treeFilters.StrategyFilter) == ForexOptionStrategyTypes.None)
                            {
                                continue;
                            }

                            if (!DisplayInstrument(instrumentData, treeFilters.DisplayMode))
                            {
                                continue;
                            }
                            // Chart views with the DefaultForOption client-visible flag treat
                            // CashCfd instruments as client visible. This flag changes the outcome
                            // of the category check.
                            bool clientVisibleInstrument = viewState == ViewStates.Chart
                                                            && ((InstrumentGroupAttributes)_connection.ClientVisibleInstruments & InstrumentGroupAttributes.DefaultForOption) != 0
                                                            && instrumentData.InstrumentCategory == InstrumentCategory.CashCfd;
                            if (!treeFilters.AllowByCategory(instrumentData, clientVisibleInstrument))
                            {
                                continue;
                            }

                            if (!treeFilters.AllowByTextFilter(instrumentData, txtFilter, viewState, favoriteTopFolderElement.Text))
                            {
                                continue;
                            }
                        }
                        DynamicStoreInstrumentTreeElement instrumentElement = new DynamicStoreInstrumentTreeElement(instrumentData, ElementType.MRUInstrument)
                        {
                            ImageIndex = UIHelper.GetInstrumentIconIndex(instrumentData)
                        };
                        mruFolderElement.Add(instrumentElement);
                    }
                    catch (Exception e)
                    {
                        ClientStation.Log.Error(e.Message, e);
                    }
                }
            }

            foreach (FavoriteFolderElement folder in _folderList)
            {
                DynamicStoreBranchElement folderElement = new DynamicStoreBranchElement(folder.FolderName, folder.ElementType)
                {
                    ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Favourites),
                    Collapsed = folder.State[viewIx] == FolderState.Closed
                };
                favoriteTopFolderElement.Add(folderElement);

                // A folder with no favourites at all is still added, as an empty branch.
                if (_favoriteInstrumentList.Count <= 0)
                {
                    continue;
                }

                foreach (FavoriteElement favoriteElement in _favoriteInstrumentList)
                {
                    try
                    {
                        // Favourites are tied to folders by name. This relies on folder names
                        // being unique, which RenameFolderElement and FindOrAddFavoriteFolder
                        // enforce.
                        if (favoriteElement.FolderElement.FolderName != folderElement.Text)
                        {
                            continue;
                        }
                        InstrumentData instrumentData = GetInstrument(favoriteElement.Instrument);
                        if (instrumentData == null || !instrumentData.IsValid)
                        {
                            continue;
                        }
                        if (treeFilters != null)
                        {
                            if (!treeFilters.Filter.Allow(instrumentData))
                            {
                                continue;
                            }
                            if (!DisplayInstrument(instrumentData, treeFilters.DisplayMode))
                            {
                                continue;
                            }
                            bool clientVisibleInstrument = viewState == ViewStates.Chart
                                                            && ((InstrumentGroupAttributes)_connection.ClientVisibleInstruments & InstrumentGroupAttributes.DefaultForOption) != 0
                                                            && instrumentData.InstrumentCategory == InstrumentCategory.CashCfd;
                            if (!treeFilters.AllowByCategory(instrumentData, clientVisibleInstrument))
                            {
                                continue;
                            }

                            if (!treeFilters.AllowByTextFilter(instrumentData, txtFilter, viewState, favoriteTopFolderElement.Text))
                            {
                                continue;
                            }
                        }
                        DynamicStoreInstrumentTreeElement elment = new DynamicStoreInstrumentTreeElement(instrumentData, ElementType.FavoriteInstrument)
                        {
                            ImageIndex = UIHelper.GetInstrumentIconIndex(instrumentData)
                        };
                        folderElement.Add(elment);

                    }
                    catch (Exception e)
                    {
                        ClientStation.Log.Error(e.Message, e);
                    }
                }
            }
        }

        /// <summary>
        /// Find tree element matching.
        /// </summary>
        public static DynamicStoreTreeElement FindElementFromString(List<DynamicStoreTreeElement> treeElements, string search)
        {
            // The helper fills this fixed-size array with best matches. The first non-null entry
            // selected from it is the result.
            DynamicStoreTreeElement[] bestMatches = new DynamicStoreTreeElement[9];

            // Find the tree element that is the best match to search string
            DynamicTreeHelper.FindElementFromString<InstrumentDataPatternComparer, DynamicStoreInstrumentTreeElement, InstrumentData>(treeElements, new InstrumentDataPatternComparer { Pattern = search }, ref bestMatches);

            return DynamicTreeHelper.SelectFirstElement<DynamicStoreInstrumentTreeElement>(bestMatches);
        }

        /// <summary>
        /// Find tree element matching the instrument.
        /// </summary>
        private DynamicStoreTreeElement FindElementFromInstrument(
            IEnumerable<DynamicStoreTreeElement> elements, InstrumentData instrument, bool matchFromStartOnly,
            bool recursiveSearch)
        {
            if (elements == null)
            {
                return null;
            }
            foreach (DynamicStoreTreeElement element in elements)
            {
                if (DynamicStoreInstrumentTreeElement.IsElementTypeInstrument(element.ElementType))
                {
                    DynamicStoreInstrumentTreeElement instTreeElement = element as DynamicStoreInstrumentTreeElement;
                    // The element's type must contain every bit of the instrument's type.
                    if (instTreeElement != null && (instTreeElement.Instrument.Type & instrument.Type) == instrument.Type)
                    {
                        if (matchFromStartOnly)
                        {
                            if (element.Text.StartsWith(instrument.Symbol, StringComparison.InvariantCultureIgnoreCase))
                            {
                                return element;
                            }
                        }
                        else
                        {
                            if (element.Text.IndexOf(instrument.Symbol, StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                return element;
                            }
                        }
                    }
                }
                else
                {
                    DynamicStoreBranchElement folderElement = element as DynamicStoreBranchElement;
                    // Branches are searched only when recursive search is requested, and only when
                    // they have children.
                    if (folderElement != null && recursiveSearch && folderElement.Children != null && folderElement.Children.Count > 0)
                    {
                        DynamicStoreTreeElement found = FindElementFromInstrument(folderElement.Children, instrument, matchFromStartOnly, true);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Find tree element matching the instrument.
        /// </summary>
        public DynamicStoreTreeElement FindElementFromInstrument(List<DynamicStoreTreeElement> nodes, InstrumentData instrument, bool recursiveSearch)
        {
            // Matches from the start of the text are preferred. A contains-match is searched only
            // when no element starts with the symbol.
            return FindElementFromInstrument(nodes, instrument, true, recursiveSearch) ??
                   FindElementFromInstrument(nodes, instrument, false, recursiveSearch);
        }

        /// <summary>
        /// Returns the node that is the first child in the tree (wing folders aren't really children).
        /// </summary>
        public static DynamicTreeNode GetFavouriteTopFolder(DynamicTreeView tree)
        {
            DynamicTreeNode favTopFolder = null;

            // The favourites top folder should always be the first root node (the wings doesn't count)
            foreach (DynamicTreeNode rootNode in tree.Nodes)
            {
                ElementType nodeType = DynamicTreeHelper.GetNodeElementType(rootNode);
                if (nodeType == ElementType.FavoriteTopFolder)
                {
                    favTopFolder = rootNode;
                    break;
                }
            }
            return favTopFolder;
        }

        ///<summary>Create folder element.</summary>
        private DynamicStoreBranchElement CreateFolderElement(ElementType elementType, string folderName)
        {
            string folderFriendlyName = null;
            int imageIndex = -1;
            // Element types outside these cases give a folder with null text and image index -1.
            switch (elementType)
            {
                case ElementType.InstrumentGroupTopFolder:
                    {
                        folderFriendlyName = ClientStation.Strings.InstrumentTreeInstrumentGroups;
                        imageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FolderClosed);
                        break;
                    }
                case ElementType.InstrumentGroupFolder:
                    {
                        folderFriendlyName = folderName;
                        imageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FolderClosed);
                        break;
                    }
                case ElementType.InstrumentGroupCollectionTopFolder:
                    {
                        folderFriendlyName = "InstrumentGroup Collections";
                        imageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FolderClosed);
                        break;
                    }
                case ElementType.InstrumentGroupCollection:
                    {
                        folderFriendlyName = folderName;
                        imageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FolderClosed);
                        break;
                    }
                case ElementType.PositionsInstrumentGroupTopFolder:
                    {
                        folderFriendlyName = ClientStation.Strings.InstrumentTreePositions;
                        imageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FolderClosed);
                        break;
                    }
            }

            DynamicStoreBranchElement folderElement = new DynamicStoreBranchElement(folderFriendlyName, elementType)
            {
                ImageIndex = imageIndex
            };
            return folderElement;
        }

        ///<summary>Will add static source folders where also data is added.</summary>
        ///<param name="treeElements">Where to add the folders.</param>
        ///<param name="viewState">View state.</param>
        ///<param name="txtFilter">Text filter.</param>
        ///<param name="treeFilters">Tree filter.</param>
        ///<param name="hideIfEmpty">True to hide the top-folder if it is empty.</param>
        private void AddStaticInstrumentGroups(ICollection<DynamicStoreTreeElement> treeElements, ViewStates viewState, string txtFilter, InstrumentFilterSettings treeFilters, bool hideIfEmpty)
        {
            DynamicStoreBranchElement elem = CreateFolderElement(ElementType.InstrumentGroupTopFolder, "");

            long instrumentCount;
            long instrumentTotal;
            // These groups are always hidden when empty, while the top folder itself follows
            // hideIfEmpty.
            AddInstrumentGroupChildren(elem, viewState, txtFilter, treeFilters, true, InstrumentGroupType.SourceBased, out instrumentCount, out instrumentTotal);
            if (!hideIfEmpty || (elem.Children != null && elem.Children.Count > 0))
            {
                treeElements.Add(elem);
            }
        }

        ///<summary>Will add Positions folder with InstrumentGroup and Collections.</summary>
        ///<param name="treeElements">Where to add the folders.</param>
        ///<param name="viewState">View state.</param>
        ///<param name="txtFilter">Text filter.</param>
        ///<param name="treeFilters">Tree filter.</param>
        ///<param name="hideIfEmpty">True to hide the top-folder if it is empty.</param>
        private void AddPositionsInstrumentGroups(ICollection<DynamicStoreTreeElement> treeElements, ViewStates viewState, string txtFilter, InstrumentFilterSettings treeFilters, bool hideIfEmpty)
        {
            DynamicStoreBranchElement elem = CreateFolderElement(ElementType.PositionsInstrumentGroupTopFolder, "");

            // When the first positions group is top level, that group replaces the generic
            // Positions folder, so the tree shows its own name and data.
            if (_positionsInstrumentGroupList != null && _positionsInstrumentGroupList.Count > 0)
            {
                // Only one Instrument group for Positions
                InstrumentGroup instrumentGroup = _positionsInstrumentGroupList[0];
                if (instrumentGroup.IsTopLevel())
                {
                    elem = new DynamicStoreInstrumentGroupBranchElement(instrumentGroup)
                    {
                        ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FolderClosed)
                    };
                }
            }
            long instrumentCount;
            long instrumentTotal;
            AddInstrumentGroupChildren(elem, viewState, txtFilter, treeFilters, false, InstrumentGroupType.PositionsSourceBased, out instrumentCount, out instrumentTotal);
            if (!hideIfEmpty || (elem.Children != null && elem.Children.Count > 0))
            {
                treeElements.Add(elem);
            }
        }

        ///<summary>Adding instrument groups to given top folder.</summary>
        ///<param name="topFolderElement">Top folder element where to add the groups.</param>
        ///<param name="viewState">View state.</param>
        ///<param name="txtFilter">Text filter.</param>
        ///<param name="treeFilters">Tree filter.</param>
        ///<param name="hideGroupsIfEmpty">True to hide group if empty.</param>
        ///<param name="allowedGroupType">Instrument group type.</param>
        private void AddInstrumentGroupChildren(DynamicStoreBranchElement topFolderElement, ViewStates viewState, string txtFilter, InstrumentFilterSettings treeFilters, bool hideGroupsIfEmpty, InstrumentGroupType allowedGroupType, out long instrumentCount, out long instrumentTotal)
        {
            instrumentCount = 0;
            instrumentTotal = 0;
            foreach (InstrumentGroup instrumentGroup in _instrumentGroupList)
            {
                // Top-level groups are skipped here, so only their sub-groups become folders.
                if (instrumentGroup.GroupType == allowedGroupType && !instrumentGroup.IsTopLevel())
                {
                    InstrumentCategory categoryOfInstrumentGroup = InstrumentData.GetInstrumentCategory(instrumentGroup.Type);
                    bool clientVisibleInstrument = viewState == ViewStates.Chart
                                                   && ((InstrumentGroupAttributes)_connection.ClientVisibleInstruments & InstrumentGroupAttributes.DefaultForOption) != 0
                                                   && categoryOfInstrumentGroup == InstrumentCategory.CashCfd;
                    // Without treeFilters every group is skipped, and the counts stay at zero.
                    if (treeFilters == null)
                    {
                        continue;
                    }
                    if (categoryOfInstrumentGroup != InstrumentCategory.None
                        && !treeFilters.AllowCategory(categoryOfInstrumentGroup, clientVisibleInstrument))
                    {
                        // A group rejected by category still adds its size to the total, so the
                        // total counts what the filters hid.
                        instrumentTotal += instrumentGroup.InstrumentList.Count;
                        continue;
                    }

                    string text = instrumentGroup.Name;
                    if (instrumentGroup.Type == InstrumentTypes.CashCfd)
                    {
                        // The CFD suffix goes only into the parent text passed to the text filter.
                        // The element's own caption is taken from the group.
                        text = text + " " + ClientStation.Strings.InstrumentTreeCFDText;
                    }
                    DynamicStoreInstrumentGroupBranchElement instrumentGroupElement = new DynamicStoreInstrumentGroupBranchElement(instrumentGroup)
                    {
                        ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FolderClosed)
                    };

                    foreach (InstrumentData instrument in instrumentGroup.InstrumentList)
                    {
                        if (instrument == null)
                        {
                            continue;
                        }
                        // The total counts every non-null instrument before filtering, and the
                        // count only those added. For example, 10 in a group with 3 shown gives
                        // count 3 and total 10.
                        instrumentTotal++;
                        if (!DisplayInstrument(instrument, treeFilters.DisplayMode))
                        {
                            continue;
                        }
                        if (!treeFilters.Filter.Allow(instrument))
                        {
                            continue;
                        }
                        clientVisibleInstrument = viewState == ViewStates.Chart
                                                               && ((InstrumentGroupAttributes)_connection.ClientVisibleInstruments & InstrumentGroupAttributes.DefaultForOption) != 0
                                                               && instrument.InstrumentCategory == InstrumentCategory.CashCfd;
                        if (!treeFilters.AllowByCategory(instrument, clientVisibleInstrument))
                        {
                            continue;
                        }

                        if (!treeFilters.AllowByTextFilter(instrument, txtFilter, viewState, text, false, topFolderElement.Text))
                        {
                            continue;
                        }
                        DynamicStoreInstrumentTreeElement instrumentElement = new DynamicStoreInstrumentTreeElement(instrument)
                        {
                            ImageIndex = UIHelper.GetInstrumentIconIndex(instrument)
                        };
                        instrumentGroupElement.Add(instrumentElement);
                        instrumentCount++;
                    }

                    if (!hideGroupsIfEmpty || (instrumentGroupElement.Children != null && instrumentGroupElement.Children.Count > 0))
                    {
                        topFolderElement.Add(instrumentGroupElement);
                    }
                }
            }
        }

        ///<summary>Will add tree element of type InstrumentGroupFolderElement</summary>
        ///<param name="treeElements">Tree element to add.</param>
        ///<param name="viewState">View state.</param>
        ///<param name="txtFilter">Text filter.</param>
        ///<param name="instrumentCount">The number of instruments.</param>
        ///<param name="instrumentTotal">Total count of instrument.</param>
        ///<param name="treeFilters">ITree filters.</param>
        ///<param name="hideIfEmpty">Only add tree node if node is not empty.</param>
        public void AddGeneralInstrumentGroups(ICollection<DynamicStoreTreeElement> treeElements, ViewStates viewState, string txtFilter, IInstrumentFilterSettings treeFilters, bool hideIfEmpty, ref long instrumentCount, ref long instrumentTotal)
        {
            // Without filter settings no general groups are added at all, and this is not treated
            // as an error.
            if (treeFilters == null)
            {
                return;
            }
            if (treeElements == null)
            {
                throw new ArgumentNullException("treeElements");
            }

            // Get the group view
            InstrumentGroupViewState igViewState = GetInstrumentGroupViewState(viewState);


            // Keep track of the groups to add at the end
            DynamicStoreBranchElement elementStockIndexGroups = null;
            DynamicStoreBranchElement elementOthers = null;
            DynamicStoreBranchElement elementFuturesStrategy = null;
            DynamicStoreBranchElement elementSectorIndices = null;

            // First build all element groups, and add except for the ones above.
            ICollection<DynamicStoreTreeElement> igCollection = new List<DynamicStoreTreeElement>();
            foreach (InstrumentGroup ig in _instrumentGroupList)
            {
                if (ig.GroupType == InstrumentGroupType.Category
                    && ig.ViewState == igViewState
                    && ig.IsTopLevel())
                {
                    InstrumentCategory igCategory =
                        InstrumentData.GetInstrumentCategory(ig.Type);
                    // && binds tighter than ||. The flag is true for Chart-view CashCfd groups
                    // with DefaultForOption set, or for ForexSpot groups with DefaultForSpot set,
                    // in any view.
                    bool clientVisibleInstrument =
                        viewState == ViewStates.Chart
                        && ((InstrumentGroupAttributes)_connection.ClientVisibleInstruments & InstrumentGroupAttributes.DefaultForOption) != 0
                        && igCategory == InstrumentCategory.CashCfd
                        || ((InstrumentGroupAttributes)_connection.ClientVisibleInstruments & InstrumentGroupAttributes.DefaultForSpot) != 0
                        && igCategory == InstrumentCategory.ForexSpot;

                    if ((igCategory == InstrumentCategory.None || treeFilters.AllowCategory(igCategory, clientVisibleInstrument)))
                    {
                        int index = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(igCategory));
                        DynamicStoreInstrumentGroupBranchElement igElement =
                            new DynamicStoreInstrumentGroupBranchElement(ig)
                            {
                                ImageIndex = index
                            };

                        // If the child pass adds no sub-groups and leaves the total unchanged, the
                        // group had no sub-groups to show. Its instruments are then listed
                        // directly.
                        long total = instrumentTotal;
                        int count = AddGeneralInstrumentGroupChildren(igElement, viewState, txtFilter, treeFilters, hideIfEmpty, ref instrumentCount, ref instrumentTotal);
                        if (count == 0 && total == instrumentTotal)
                        {
                            AddGeneralInstrumentGroupInstruments(igElement, ig, viewState, txtFilter, treeFilters, null, igElement.Text, ref instrumentTotal, ref instrumentCount);
                        }
                        // Client-visible groups are not added at the top level. Stock index and
                        // sector index groups among them may be nested under other groups further
                        // down.
                        if (!clientVisibleInstrument)
                        {
                            igCollection.Add(igElement);
                        }
                        // Determine which group it is all ready that, and if it should be added or not
                        if (ig.InstrumentTypes == InstrumentTypes.Fund)
                        {
                            elementOthers = igElement;
                        }
                        else if (clientVisibleInstrument && ig.InstrumentTypes == InstrumentTypes.StockIndex)
                        {
                            if (!hideIfEmpty || (igElement.Children != null && igElement.Children.Count > 0))
                            {
                                elementStockIndexGroups = igElement;
                            }
                        }
                        else if (ig.InstrumentTypes == InstrumentTypes.FuturesStrategy)
                        {
                            elementFuturesStrategy = igElement;
                        }
                        else if (clientVisibleInstrument && ig.InstrumentTypes == InstrumentTypes.SectorIndex)
                        {
                            if (!hideIfEmpty || (igElement.Children != null && igElement.Children.Count > 0))
                            {
                                elementSectorIndices = igElement;
                            }
                        }
                    }
                }
            }

            // Then add default groups, but only if there are some non-empty groups that will be added.
            foreach (DynamicStoreBranchElement igElement in igCollection)
            {
                // First check if it's someone we shouldn't add.
                bool addGroup = true;
                // When empty groups are hidden, an empty Others or FuturesStrategy group is still
                // kept if it is about to receive a nested group.
                if (hideIfEmpty)
                {
                    // Otherwise see if it's empty.
                    if (igElement.Children == null || igElement.Children.Count == 0)
                    {
                        addGroup = false;
                        // Unless it's one of the groups we want to merge with the one we are about to add.
                        if (igElement == elementOthers && elementStockIndexGroups != null)
                        {
                            addGroup = true;
                        }
                        if (igElement == elementFuturesStrategy && elementSectorIndices != null)
                        {
                            addGroup = true;
                        }
                    }
                }
                if (addGroup)
                {
                    treeElements.Add(igElement);
                }
            }

            // Set the StockIndices group as a sub-group of the Others-group.
            if (elementStockIndexGroups != null)
            {
                elementStockIndexGroups.Text = ClientStation.Strings.InstrumentTreeSubGroupStockIndices;
                // This relies on a Fund group having been found. A stock index group without one
                // would dereference null.
                elementOthers.Add(elementStockIndexGroups);
            }
            if (elementSectorIndices != null)
            {
                MoveFuturesStrategiesToSubFolder(elementSectorIndices);
                // The sector group is reorganised into per-leg sub-folders before it is nested
                // under the futures strategy group.
                elementFuturesStrategy.Add(elementSectorIndices);
            }
            // Only folder children are sorted, and this happens after all nesting, so nested
            // groups are sorted too. The top-level order stays the order in which groups were
            // added.
            SortElements(treeElements);
        }

        /// <summary>
        /// Create subfolders for all strategy instruments based on its legs.
        /// </summary>
        private void MoveFuturesStrategiesToSubFolder(DynamicStoreBranchElement futuresStrategiesElement)
        {
            if (futuresStrategiesElement == null)
            {
                return;
            }
            if (futuresStrategiesElement.Children != null && futuresStrategiesElement.Children.Count > 0)
            {
                foreach (DynamicStoreTreeElement subGroupIF in futuresStrategiesElement.Children)
                {
                    DynamicStoreBranchElement combSubIF = subGroupIF as DynamicStoreBranchElement;
                    if (combSubIF != null)
                    {
                        List<DynamicStoreInstrumentTreeElement> instToDelete = new List<DynamicStoreInstrumentTreeElement>();
                        Dictionary<int, DynamicStoreBranchElement> igSectorIndexFoldersAddOrHider = new Dictionary<int, DynamicStoreBranchElement>();
                        // Strategy elements are moved to sub-folders after the loop, because
                        // removing them from Children while it is being enumerated would throw.
                        foreach (DynamicStoreTreeElement instrument in combSubIF.Children)
                        {
                            // If this is a strategy with legs, that folder
                            DynamicStoreInstrumentTreeElement instTree = instrument as DynamicStoreInstrumentTreeElement;
                            if (instTree != null && PutInstrumentInSubFolder(instTree, ref igSectorIndexFoldersAddOrHider))
                            {
                                instToDelete.Add(instTree);
                            }
                        }
                        // Delete instruments that have various Uic in the combination underlying.
                        foreach (DynamicStoreInstrumentTreeElement deleteInstrument in instToDelete)
                        {
                            combSubIF.Children.Remove(deleteInstrument);
                        }

                        // and update Name for the folder with uic in name.
                        foreach (KeyValuePair<int, DynamicStoreBranchElement> kvp in igSectorIndexFoldersAddOrHider)
                        {
                            // A folder is first named after the leg Uic. The symbol and
                            // description replace that name when the cache knows the instrument.
                            string text = kvp.Key.ToString(CultureInfo.InvariantCulture);
                            InstrumentData inst = GetInstrument(kvp.Key, InstrumentTypes.FuturesStrategy);
                            if (inst != null && inst != InstrumentData.NoInstrument)
                            {
                                text = inst.Symbol + " - " + inst.Description;
                            }

                            // Update the folder with text
                            kvp.Value.Text = text;
                            kvp.Value.ImageIndex = ClientStation.Resources.GetIconIndex(2800);
                        }

                        // then add the folders to the top.
                        combSubIF.AddRange(new List<DynamicStoreTreeElement>(igSectorIndexFoldersAddOrHider.Values));
                    }
                }
            }
        }

        /// <summary>
        /// Put instrument in subfolder based on its legs.
        /// </summary>
        private bool PutInstrumentInSubFolder(DynamicStoreInstrumentTreeElement instrument, ref Dictionary<int, DynamicStoreBranchElement> dictionary)
        {
            bool putInFolder = false;
            // If this is a strategy with legs, that folder
            if (instrument.Instrument.UnderlyingLegs != null)
            {
                // Only the first leg decides the folder. A strategy whose legs use different Uics
                // is still filed under that first Uic only.
                int uic = instrument.Instrument.UnderlyingLegs.Legs[0].Uic; // If multiple legs on different Uic then this will be given multiple folders.
                DynamicStoreBranchElement sectorFolder;
                dictionary.TryGetValue(uic, out sectorFolder);
                if (sectorFolder == null)
                {
                    sectorFolder = new DynamicStoreBranchElement(
                        instrument.Instrument.UnderlyingLegs.Legs[0].Uic.ToString(CultureInfo.InvariantCulture),
                        ElementType.ContractGroup);
                    dictionary.Add(uic, sectorFolder);
                }
                sectorFolder.Add(instrument);
                putInFolder = true;
            }
            return putInFolder;
        }

        ///<summary>Sorts all folders, (everything that is not an instrument)</summary>
        ///<param name="treeElements">Tree element.</param>
        private static void SortElements(IEnumerable<DynamicStoreTreeElement> treeElements)
        {
            // ChildrenIterator is a pre-order walk, so every branch at any depth has its children
            // sorted.
            foreach (DynamicStoreTreeElement childFolder in ChildrenIterator(treeElements))
            {
                DynamicStoreBranchElement folder = childFolder as DynamicStoreBranchElement;
                if (folder != null && folder.Children != null)
                {
                    folder.Children.Sort(new GeneralInstrumentGroupComparer());
                }
            }
        }

        ///<summary>Will add instrument to given group folder.</summary>
        ///<param name="instrumentGroupElement">Folder element where to add instruments.</param>
        ///<param name="ig">Instrument group.</param>
        ///<param name="viewState">View state.</param>
        ///<param name="txtFilter">Text filter.</param>
        ///<param name="filterParentText">Parent filter.</param>
        ///<param name="filterRootText">Root filter.</param>
        ///<param name="treeFilters">Tree filter.</param>
        ///<param name="instrumentTotal">The total number of instruments.</param>
        ///<param name="instrumentCount">The number of instruments.</param>
        void AddGeneralInstrumentGroupInstruments(DynamicStoreBranchElement instrumentGroupElement, InstrumentGroup ig, ViewStates viewState, string txtFilter, IInstrumentFilterSettings treeFilters, string filterParentText, string filterRootText, ref long instrumentTotal, ref long instrumentCount)
        {
            foreach (InstrumentData instrument in ig.InstrumentList)
            {
                if (instrument == null)
                {
                    continue;
                }
                if (!DisplayInstrument(instrument, treeFilters.DisplayMode))
                {
                    continue;
                }
                if (!treeFilters.Filter.Allow(instrument))
                {
                    continue;
                }
                bool clientVisibleInstrument = viewState == ViewStates.Chart
                                                && ((InstrumentGroupAttributes)_connection.ClientVisibleInstruments & InstrumentGroupAttributes.DefaultForOption) != 0
                                                && instrument.InstrumentCategory == InstrumentCategory.CashCfd;
                if (!treeFilters.AllowByCategory(instrument, clientVisibleInstrument))
                {
                    continue;
                }
                // Unlike the static groups, the instrument-type filter applies here too. The total
                // is counted only after all filters except the text filter, so it means "shown if
                // the text matched".
                if (!treeFilters.AllowByInstrumentType(instrument.Type))
                {
                    continue;
                }

                instrumentTotal++;
                if (!treeFilters.AllowByTextFilter(instrument, txtFilter, viewState, filterParentText, false, filterRootText))
                {
                    continue;
                }
                DynamicStoreInstrumentTreeElement instrumentElement = new DynamicStoreInstrumentTreeElement(instrument)
                {
                    ImageIndex = UIHelper.GetInstrumentIconIndex(instrument)
                };
                instrumentGroupElement.Add(instrumentElement);
                instrumentCount++;
            }
        }

        ///<summary>Get count of instrument in general group.</summary>
        int AddGeneralInstrumentGroupChildren(DynamicStoreInstrumentGroupBranchElement element, ViewStates viewState, string txtFilter, IInstrumentFilterSettings treeFilters, bool hideIfEmpty, ref long instrumentCount, ref long instrumentTotal)
        {
            if (treeFilters == null)
            {
                return 0;
            }
            if (element.InstrumentGroup == null)
            {
                return 0;
            }
            // In Chart view, stock index groups get no sub-groups. The caller then falls back to
            // listing their instruments.
            if (viewState == ViewStates.Chart && element.InstrumentGroup.InstrumentTypes == InstrumentTypes.StockIndex)
            {
                return 0;
            }
            InstrumentGroupViewState igViewState = GetInstrumentGroupViewState(viewState);
            int count = 0;
            foreach (InstrumentGroup instrumentGroup in _instrumentGroupList)
            {
                // Candidates are category groups of the same view that are not top level, are not
                // the element's own group, and share a type bit with it.
                if (instrumentGroup.GroupType != InstrumentGroupType.Category
                    || instrumentGroup.ViewState != igViewState
                    || instrumentGroup == element.InstrumentGroup
                    || instrumentGroup.IsTopLevel()
                    || (instrumentGroup.InstrumentTypes & element.InstrumentGroup.InstrumentTypes) == InstrumentTypes.None)
                {
                    continue;
                }
                InstrumentCategory instrumentCategory =
                    InstrumentData.GetInstrumentCategory(instrumentGroup.Type);
                // Might have two sub groups for IndicesIndependent, one with exchange and one without.
                bool isChildFolderOfTopLevel;
                // The InstrumentList view pairs by SubType only. Other views also take the
                // exchange into account, or require a top-level parent when the group has no
                // exchange.
                if (viewState == ViewStates.InstrumentList)
                {
                    isChildFolderOfTopLevel = element.InstrumentGroup.SubType == instrumentGroup.SubType;
                }
                else if (instrumentGroup.ExchangeId != Int32.MinValue)
                {
                    if (viewState == ViewStates.Chart)
                    {
                        isChildFolderOfTopLevel = element.InstrumentGroup.SubType == instrumentGroup.SubType
                                                  && (instrumentCategory != InstrumentCategory.StockIndex || !element.InstrumentGroup.IsTopLevel());
                    }
                    else
                    {
                        isChildFolderOfTopLevel = element.InstrumentGroup.SubType == instrumentGroup.SubType
                                                  && (instrumentCategory != InstrumentCategory.StockIndex || element.InstrumentGroup.IsTopLevel());
                    }
                }
                else
                {
                    // The StockIndex bit is masked out of the child type. The parent must then
                    // cover the rest; for example, a child of StockIndex plus CashCfd needs a
                    // top-level parent with CashCfd.
                    isChildFolderOfTopLevel = (element.InstrumentGroup.Type & instrumentGroup.Type) == (instrumentGroup.Type & ~InstrumentTypes.StockIndex)
                                              && element.InstrumentGroup.IsTopLevel();
                }
                if (isChildFolderOfTopLevel)
                {
                    bool clientVisibleInstrument = viewState == ViewStates.Chart
                                                   && ((InstrumentGroupAttributes)_connection.ClientVisibleInstruments & InstrumentGroupAttributes.DefaultForOption) != 0
                                                   && instrumentCategory == InstrumentCategory.CashCfd;
                    if (instrumentCategory == InstrumentCategory.None || treeFilters.AllowCategory(instrumentCategory, clientVisibleInstrument))
                    {
                        // Might have two sub groups for IndicesIndependent, one with exchange and one without.
                        int imageIndex;
                        // Int32.MinValue marks a missing sector or exchange id. The sector icon
                        // takes precedence over the exchange icon.
                        if (instrumentGroup.SectorId != Int32.MinValue)
                        {
                            imageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Sector);
                        }
                        else if (instrumentGroup.ExchangeId != Int32.MinValue)
                        {
                            imageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Exchange);
                        }
                        else
                        {
                            int instrumentIconId = UIHelper.GetInstrumentIconId(instrumentGroup.InstrumentTypes, instrumentGroup.SubType, ContractIconType.Symbol);
                            imageIndex = ClientStation.Resources.GetIconIndex(instrumentIconId);
                        }
                        DynamicStoreInstrumentGroupBranchElement subElement = new DynamicStoreInstrumentGroupBranchElement(instrumentGroup)
                        {
                            ImageIndex = imageIndex
                        };
                        string subFolderName = subElement.Text;
                        string rootText = GetRoot(element).Text;
                        int subCount = 0;
                        long tempInstrumentTotal = instrumentTotal;
                        // Recursion only happens for groups without an exchange that are Index
                        // sub-types, or for CashCfd sub-groups under a top-level parent in Chart
                        // view.
                        if (instrumentGroup.ExchangeId == Int32.MinValue)
                        {
                            if (instrumentGroup.SubType == InstrumentSubTypes.Index
                                || (viewState == ViewStates.Chart && instrumentGroup != element.InstrumentGroup
                                    && instrumentGroup.Type == InstrumentTypes.CashCfd
                                    && element.InstrumentGroup.IsTopLevel()))
                            {
                                subCount = AddGeneralInstrumentGroupChildren(subElement, viewState, txtFilter, treeFilters, hideIfEmpty, ref instrumentCount, ref instrumentTotal);
                            }
                        }
                        // As in the top-level pass, instruments are listed only when recursion
                        // added no folders and no instruments were counted.
                        if (subCount == 0 && tempInstrumentTotal == instrumentTotal)
                        {
                            // No subfolders, and totalCount is not changed, no instruments added to subfolder, try to add instruments.
                            AddGeneralInstrumentGroupInstruments(subElement, instrumentGroup, viewState, txtFilter, treeFilters, subFolderName, rootText, ref instrumentTotal, ref instrumentCount);
                        }

                        if (!hideIfEmpty || (subElement.Children != null && subElement.Children.Count > 0))
                        {
                            // Exchange-based Index groups are kept only under an Index parent.
                            // Non-exchange groups are skipped under a non-top-level CashCfd
                            // Currency parent. Exchange-based CashCfd Currency groups are kept
                            // under a top-level parent only in FXRates view.
                            if (!(instrumentGroup.SubType == InstrumentSubTypes.Index
                                  && instrumentGroup.ExchangeId != Int32.MinValue
                                  && (element.InstrumentGroup.SubType != InstrumentSubTypes.Index)))
                            {
                                if (!((instrumentGroup.ExchangeId == Int32.MinValue)
                                      && ((int)element.InstrumentGroup.Type == (int)InstrumentTypes.CashCfd)
                                      && element.InstrumentGroup.SubType == InstrumentSubTypes.Currency
                                      && !element.InstrumentGroup.IsTopLevel()))
                                {
                                    if (!((instrumentGroup.Type == InstrumentTypes.CashCfd)
                                          && instrumentGroup.SubType == InstrumentSubTypes.Currency
                                          && instrumentGroup.ExchangeId != Int32.MinValue
                                          && viewState != ViewStates.FXRates
                                          && element.InstrumentGroup.IsTopLevel()))
                                    {
                                        element.Add(subElement);
                                        count++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return count;
        }

        ///<summary>Iterate over all instruments in element out of element type only, no subfolder instruments.</summary>
        ///<param name="elements">First level tree element elements.</param>
        private static IEnumerable<DynamicStoreTreeElement> ChildrenIterator(IEnumerable<DynamicStoreTreeElement> elements)
        {
            foreach (DynamicStoreTreeElement element in elements)
            {
                // Each element is yielded before its children, giving pre-order traversal.
                // Branches with null children are passed over.
                yield return element;
                DynamicStoreBranchElement folderElement = element as DynamicStoreBranchElement;
                if (folderElement != null && folderElement.Children != null)
                {
                    foreach (DynamicStoreTreeElement childElement in ChildrenIterator(folderElement.Children))
                    {
                        yield return childElement;
                    }
                }
            }
        }

        /// <summary>
        /// Get the root, top-level node.
        /// </summary>
        private static DynamicStoreTreeElement GetRoot(DynamicStoreTreeElement element)
        {
            // This walks up to the element without a parent. The whole tree must already be linked
            // for the root text to be right.
            while (element.Parent != null)
            {
                element = element.Parent;
            }
            return element;
        }

        /// <summary>Add instrument group collections to list.</summary>
        private void AddInstrumentGroupCollections(List<DynamicStoreTreeElement> treeElements)
        {
            DynamicStoreBranchElement elem = CreateFolderElement(ElementType.InstrumentGroupCollectionTopFolder, "");
            foreach (InstrumentGroupCollection collection in _instrumentGroupCollectionList)
            {
                // The trade-region dictionary is rebuilt for each collection and is not read
                // afterwards. Duplicate region ids would throw from Add.
                Dictionary<int, TradeRegion> dict = new Dictionary<int, TradeRegion>();
                foreach (TradeRegion region in _tradeRegionList)
                {
                    dict.Add(region.Id, region);
                }
                DynamicStoreInstrumentGroupCollectionBranchElement collectionElement = new DynamicStoreInstrumentGroupCollectionBranchElement(collection)
                {
                    ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FolderClosed)
                };
                elem.Add(collectionElement);
                // Each group appears under the collection whose Id equals its CollectionId. Groups
                // that match no collection are not shown.
                foreach (InstrumentGroup ig in _instrumentGroupList)
                {
                    if (ig.CollectionId != collection.Id)
                    {
                        continue;
                    }
                    DynamicStoreInstrumentGroupBranchElement igElement = new DynamicStoreInstrumentGroupBranchElement(ig)
                    {
                        ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FolderOpen)
                    };
                    collectionElement.Add(igElement);
                    foreach (InstrumentData instrument in ig.InstrumentList)
                    {
                        if (instrument == null)
                        {
                            continue;
                        }
                        DynamicStoreInstrumentTreeElement instrumentElement = new DynamicStoreInstrumentTreeElement(instrument)
                        {
                            ImageIndex = UIHelper.GetInstrumentIconIndex(instrument)
                        };
                        igElement.Add(instrumentElement);
                    }
                }
            }
            // The collections folder is left out when there are no collections.
            if (elem.Children != null && elem.Children.Count > 0)
            {
                treeElements.Add(elem);
            }
        }

        ///<summary>Resets the MRU list.</summary>
        void ResetMRUInstruments()
        {
            _mruInstrumentList.Clear();
        }

        ///<summary>Load MRU instruments from shell.</summary>
        void LoadMRUInstruments()
        {
            try
            {
                int mruInstrumentCount;
                object o;
                try
                {
                    o = _shell.GetData("MRUDirectory");
                    // A missing directory setting falls back to the localized default MRU folder
                    // name.
                    _mruDirectory = o != null ? o.ToString() : ClientStation.Strings.FavoriteDefaultRCU;
                }
                catch (Exception e)
                {
                    if (Util.IsCriticalException(e))
                    {
                        throw;
                    }
                    _mruDirectory = ClientStation.Strings.FavoriteDefaultRCU;
                }
                try
                {
                    o = _shell.GetData("MRUInstrumentCount");
                    if (o != null)
                    {
                        // The stored count is unboxed directly as int, so it must have been saved
                        // as an int. Any other type lands in the catch and is treated as 0.
                        mruInstrumentCount = (int)o;
                    }
                    else
                    {
                        mruInstrumentCount = 0;
                    }
                }
                catch (Exception e)
                {
                    if (Util.IsCriticalException(e))
                    {
                        throw;
                    }
                    mruInstrumentCount = 0;
                }
                _mruInstrumentList.Clear();
                // MRU keys are numbered from 0 up to count - 1, matching SaveMRUInstruments. An
                // entry with an empty symbol or an undefined type value is dropped.
                for (int i = 0; i < mruInstrumentCount; i++)
                {
                    // An exception for one entry ends the whole load through the outer catch.
                    // Entries read before it stay in the list.
                    string instrument = (string)_shell.GetData("MRUInstrument_" + i.ToString(CultureInfo.InvariantCulture));
                    InstrumentTypes instrumentType = (InstrumentTypes)_shell.GetData("MRUInstrumentType_" + i.ToString(CultureInfo.InvariantCulture));
                    // Enum.IsDefined rejects combined flag values that are not single named
                    // members. Only named types survive a reload.
                    if (instrument.Length > 0 && Enum.IsDefined(typeof(InstrumentTypes), instrumentType))
                    {
                        _mruInstrumentList.Add(new Instrument(instrument, instrumentType, false));
                    }
                }
            }
            catch (Exception e)
            {
                if (Util.IsCriticalException(e))
                {
                    throw;
                }
                ClientStation.Log.Error(e.Message);
            }
        }

        /// <summary>Save MRU instruments to shell.</summary>
        void SaveMRUInstruments()
        {
            try
            {
                _shell.SetData("MRUDirectory", _mruDirectory);
                // The full list is written in front-to-back order, so index 0 is the most recent
                // entry when it is read back.
                int mruInstrumentCount = _mruInstrumentList.Count;
                _shell.SetData("MRUInstrumentCount", mruInstrumentCount);
                for (int i = 0; i < mruInstrumentCount; i++)
                {
                    Instrument inst = _mruInstrumentList[i];
                    string symbol = inst.Symbol;
                    InstrumentTypes type = inst.Type;
                    _shell.SetData("MRUInstrument_" + i.ToString(CultureInfo.InvariantCulture), symbol);
                    // The type is stored as int so that the (InstrumentTypes) unbox when loading
                    // succeeds.
                    _shell.SetData("MRUInstrumentType_" + i.ToString(CultureInfo.InvariantCulture), (int)type);
                }
            }
            catch (Exception e)
            {
                if (Util.IsCriticalException(e))
                {
                    throw;
                }
                ClientStation.Log.Error(e.Message);
            }
        }

        /// <summary>
        /// Prints a list of MRU to the debug console.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public void WriteMRUList()
        {
        }

        ///<summary>Returns a list of the most recently used instruments.</summary>
        ///<param name="instrumentTypes">Filter for the instruments.</param>
        ///<returns>A list of instruments of the most recently used instruments in the given filter.</returns>
        public List<Instrument> GetFilteredMruList(InstrumentTypes instrumentTypes)
        {
            List<Instrument> list = new List<Instrument>();
            foreach (Instrument inst in _mruInstrumentList)
            {
                // The MRU entry is kept when its type shares any bit with the mask. It does not
                // need to match the whole mask.
                if ((int)(inst.Type & instrumentTypes) > 0)
                {
                    list.Add(inst);
                }
            }
            return list;
        }

        /// <summary>Add a MRU instrument. Access to MRU list.</summary>
        ///<param name="instrument">Instrument to addd to the MRU list.</param>
        public void AddMRUInstrument(Instrument instrument)
        {
            Instrument mruInstrument;
            // Stocks, client accounts and the MSup fund types are stored under AllWithKnowledge.
            // This lets one MRU entry stand for every tradable form of the symbol, so the same
            // stock is not listed once per type.
            switch (instrument.Type)
            {
                case InstrumentTypes.Stock:
                case InstrumentTypes.ClientAccount:
                case InstrumentTypes.MSupFundCapGuarantee:
                case InstrumentTypes.MSupFundIndexInvestment:
                case InstrumentTypes.MSupFundPensionRights:
                case InstrumentTypes.MSupFundWithProfitContract:
                case InstrumentTypes.MSupFundCapitalCompletion:
                case InstrumentTypes.MSupFundFarmersUnion:
                    mruInstrument = new Instrument(instrument.Symbol, InstrumentTypes.AllWithKnowledge, false);
                    break;
                case InstrumentTypes.FixedMaturityOption:
                case InstrumentTypes.ExpiryDatedOption:
                case InstrumentTypes.StockOption:
                    // An option that is not itself a root is replaced by its option root, so the
                    // MRU list shows roots instead of individual series. Anything that cannot be
                    // resolved is kept as given.
                    InstrumentData inst = GetInstrument(instrument);
                    if (inst.IsValid && inst.IsOption && !inst.IsOptionRoot)
                    {
                        // GetOptionRoot can return null. The instrument is then kept as given.
                        mruInstrument = GetOptionRoot(inst.OptionRootId, inst.Type) ?? instrument;
                    }
                    else
                    {
                        // Intent is to get option roots in the MRU list for options
                        mruInstrument = instrument;
                    }
                    break;
                default:
                    mruInstrument = instrument;
                    break;
            }

            // A repeated instrument is moved to the front rather than added twice, so the list
            // never holds duplicates. For the lookup to work, Instrument equality has to treat the
            // converted MRU form as the same entry.
            int index = _mruInstrumentList.IndexOf(mruInstrument);
            // If instrument was first in list, index==0, and no change is needed, so return.
            if (index > 0)
            {
                _mruInstrumentList.RemoveAt(index);
            }
            else if (index == -1 && _mruInstrumentList.Count >= MaxMruInstruments)
            {
                _mruInstrumentList.RemoveAt(_mruInstrumentList.Count - 1);
            }
            // When index is 0 the instrument is already the most recent. In that case there is no
            // reorder and no MRUInstrumentAdded notification.
            if (index != 0)
            {
                // Reverse, Add, Reverse puts the instrument at the front of the list, so index 0
                // is always the most recent entry. For example, [B, C] with A added becomes [A, B,
                // C].
                _mruInstrumentList.Reverse();
                _mruInstrumentList.Add(mruInstrument);
                _mruInstrumentList.Reverse();
                _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.MRUInstrumentAdded, mruInstrument));
            }
        }

        /// <summary>Remove favorite folder.</summary>
        /// <param name="favoriteFolder">The favorite folder name.</param>
        /// <param name="owner">Window control that owns this messageBox question..</param>
        /// <returns>True if the favorite folder was removed.</returns>
        public bool RemoveFavoriteFolder(string favoriteFolder, Control owner)
        {
            bool folderRemoved = false;
            // Create list with favorites instruments to remove
            List<FavoriteElement> favoriteElementsToRemove = new List<FavoriteElement>();
            // Nothing is removed when the folder does not exist, and false is returned.
            FavoriteFolderElement folder = FindFavoriteFolder(favoriteFolder);

            if (folder != null)
            {
                // Create list with favorites instruments to remove
                foreach (FavoriteElement favEl in _favoriteInstrumentList)
                {
                    if (favEl.FolderElement.FolderName == favoriteFolder)
                    {
                        favoriteElementsToRemove.Add(favEl);
                    }
                }

                // Ask to remove folder if there are favorite instruments
                folderRemoved = true;
                // The user is asked only when the folder still holds favourites. An empty folder
                // is removed without a prompt.
                if (favoriteElementsToRemove.Count > 0)
                {
                    folderRemoved = DialogResult.Yes == UserMessage.AskQuestion(ClientStation.Strings.InstrumentTreeDeleteFolderWarning, false, false, owner);
                    if (folderRemoved)
                    {
                        // remove instruments
                        foreach (FavoriteElement favoriteElement in favoriteElementsToRemove)
                        {
                            RemoveFavoriteInstrument(favoriteElement.Instrument, favoriteFolder);
                        }
                    }
                }

                if (folderRemoved)
                {
                    // remove folder
                    _folderList.RemoveFolder(folder);
                }
            }

            return folderRemoved;
        }

        /// <summary>Find favorite folder.</summary>
        /// <param name="favoriteFolder">The favorite folder name.</param>
        public FavoriteFolderElement FindFavoriteFolder(string favoriteFolder)
        {
            // Name lookup is exact and case-sensitive, and it returns the first match.
            FavoriteFolderElement folder = _folderList.FindFolder(favoriteFolder);
            return folder;
        }

        /// <summary>Add favorite folder if not exist.</summary>
        /// <param name="favoriteFolder">The favorite folder name.</param>
        /// <param name="parentElementType">The favorite parentElement type.</param>
        /// <param name="sort">True if sort the favorite instruments.</param>
        private FavoriteFolderElement AddFavoriteFolder(string favoriteFolder, ElementType parentElementType, bool sort)
        {
            FavoriteFolderElement folder = FindOrAddFavoriteFolder(favoriteFolder, parentElementType);

            // This reads ElementType without a null check, so it relies on the folder being found
            // or created.
            if (folder.ElementType == ElementType.FavoriteFolder || folder.ElementType == ElementType.MRUFolder)
            {
                if (sort)
                {
                    _favoriteInstrumentList.Sort();
                }
            }

            return folder;
        }

        /// <summary>Find or add empty favorite folder element.</summary>
        /// <param name="favoriteFolder">The favorite folder name.</param>
        /// <param name="elementType">The favorite folder element type.</param>
        public FavoriteFolderElement FindOrAddFavoriteFolder(string favoriteFolder, ElementType elementType)
        {
            FavoriteFolderElement favFolder = _folderList.FindFolder(favoriteFolder);

            // Only FavoriteFolder types are created on demand. For any other type the result is
            // null when no folder by that name exists.
            if (favFolder == null && elementType == ElementType.FavoriteFolder)
            {
                favFolder = _folderList.AddFolder(favoriteFolder);
                _favoriteInstrumentsSaved = false;
            }

            return favFolder;
        }

        ///<summary>Resolves a new name that doesn't exist already.</summary>
        ///<returns>A new unique folder name.</returns>
        public string GetNewFavoriteFolderName()
        {
            string result = ClientStation.Strings.InstrumentTreeNewFolder;
            // -1 means no folder uses the base name. With only the base name present the result is
            // the base plus " 1"; with the base followed by " 3", it is the base plus " 4".
            int number = -1;
            foreach (FavoriteFolderElement ffe in _folderList)
            {
                if (ffe.FolderName.IndexOf(ClientStation.Strings.InstrumentTreeNewFolder, StringComparison.Ordinal) != -1)
                {
                    if (ffe.FolderName != ClientStation.Strings.InstrumentTreeNewFolder)
                    {
                        string postfix = ffe.FolderName.Substring(ClientStation.Strings.InstrumentTreeNewFolder.Length).Trim();
                        int postfixValue;
                        // Suffixes that are not integers are ignored, so a folder named with the
                        // base and "x" does not affect the number.
                        if (postfix.Length > 0 && int.TryParse(postfix, out postfixValue) && number < postfixValue)
                        {
                            number = postfixValue;
                        }
                    }
                    else
                    {
                        number = 0;
                    }
                }
            }
            if (number >= 0)
            {
                result += " " + (number + 1).ToString(CultureInfo.InvariantCulture);
            }
            return result;
        }

        ///<summary>Remove favorite instrument.</summary>
        ///<param name="instrument">instrument-object</param>
        ///<param name="favoriteFolder">favorite folder name</param>
        public void RemoveFavoriteInstrument(InstrumentData instrument, string favoriteFolder)
        {
            FavoriteFolderElement folder = FindFavoriteFolder(favoriteFolder);
            if (folder != null)
            {
                FavoriteElement favorite = FindFavoriteInstrument(instrument, folder);

                if (favorite != null)
                {
                    _favoriteInstrumentList.Remove(favorite);
                    _favoriteInstrumentsSaved = false;
                }
            }
        }

        ///<summary>Find favorite instrument.</summary>
        ///<param name="instrument">instrument-object</param>
        ///<param name="folderElement">folder element</param>
        ///<returns>FavoriteElement or null if no favorite instrument is found.</returns>
        private FavoriteElement FindFavoriteInstrument(InstrumentData instrument, FavoriteFolderElement folderElement)
        {
            FavoriteElement favoriteElement = null;

            foreach (FavoriteElement fav in _favoriteInstrumentList)
            {
                // Favourites are matched by category and symbol, not by type. They also have to be
                // in the same folder instance, so the same symbol can sit in different folders.
                if (fav.Instrument.InstrumentCategory == instrument.InstrumentCategory
                    &&
                    fav.Instrument.Symbol == instrument.Symbol
                    && fav.FolderElement == folderElement)
                {
                    favoriteElement = fav;
                    break;
                }
            }

            return favoriteElement;
        }

        ///<summary>Converts sub-instruments and root instruments to the corresponding root element.</summary>
        ///<param name="instrument">Instrument to convert.</param>
        private InstrumentData ConvertInstrument(InstrumentData instrument)
        {
            // Options that are not roots become their option root. This lookup may return null,
            // and the caller checks for it.
            if (instrument.IsOption & !instrument.IsOptionRoot)
            {
                return GetOptionRoot(instrument.OptionRootId, instrument.Type);
            }
            // An instrument that carries some but not all AllWithKnowledge bits is replaced by its
            // AllWithKnowledge form. This matches how the MRU list stores these instruments.
            if ((instrument.Type & InstrumentTypes.AllWithKnowledge) != 0 && (instrument.Type & InstrumentTypes.AllWithKnowledge) != InstrumentTypes.AllWithKnowledge)
            {
                return GetInstrument(instrument.Symbol, InstrumentTypes.AllWithKnowledge);
            }
            return instrument;
        }

        ///<summary>Add favorite instrument.</summary>
        ///<param name="instrument">instrument-object</param>
        ///<param name="favoriteFolder">favorite folder name</param>
        ///<param name="parentElementType">favorite parent element type</param>
        ///<param name="sort">true if sort the favorite instruments</param>
        private FavoriteElement AddFavoriteInstrument(InstrumentData instrument, string favoriteFolder, ElementType parentElementType, bool sort)
        {
            if (instrument == null || instrument.IsValid == false)
            {
                return null;
            }

            InstrumentData id = ConvertInstrument(instrument);
            if (id == null || !id.IsValid)
            {
                return null;
            }

            FavoriteFolderElement folder = FindOrAddFavoriteFolder(favoriteFolder, parentElementType);

            // Only favourite and MRU folders take instruments. Any other folder type gives null.
            if (folder.ElementType == ElementType.FavoriteFolder || folder.ElementType == ElementType.MRUFolder)
            {
                // Adding a favourite that is already in the folder returns the existing element,
                // so the list never holds duplicates in one folder.
                FavoriteElement existing = FindFavoriteInstrument(id, folder);
                if (existing != null)
                {
                    return existing;
                }

                FavoriteElement favEl = new FavoriteElement(id, folder);
                _favoriteInstrumentList.Add(favEl);

                if (sort)
                {
                    _favoriteInstrumentList.Sort();
                }
                _favoriteInstrumentsSaved = false;
                return favEl;
            }

            // This return is reached when the folder type is neither favourite nor MRU.
            // FindOrAddFavoriteFolder returns null for an unknown name with another parent type,
            // so ElementType above is then read on null.
            return null; // Not a known parent!
        }

        /// <summary>
        /// Sort the favorite insturments.
        /// </summary>
        private void SortFavoriteInstruments()
        {
            _favoriteInstrumentList.Sort();
        }

        ///<summary>Add instrument to favorite list with default parameters.</summary>
        ///<param name="instrument">InstrumentDataObject.</param>
        public void AddInstrumentToFavorite(InstrumentData instrument)
        {
            AddInstrumentToFavorite(new InstrumentData[] { instrument });
        }

        ///<summary>Add instrument to favorite list.</summary>
        ///<param name="instrument">InstrumentDataObject.</param>
        ///<param name="folder">favorite folder name.</param>
        ///<param name="sort">true if sort the instruments in the favorite list.</param>
        public void AddInstrumentToFavorite(InstrumentData instrument, string folder, bool sort)
        {
            AddInstrumentToFavorite(new InstrumentData[] { instrument }, folder, sort);
        }

        /// <summary>
        /// Add instruments to favorite list with default parameters.
        /// </summary>
        public void AddInstrumentToFavorite(IEnumerable<InstrumentData> instruments)
        {
            AddInstrumentToFavorite(instruments, ClientStation.Strings.InstrumentTreeNewFolder, true);
        }

        ///<summary>Add instruments to favorite list.</summary>
        ///<param name="instruments">InstrumentDataObjects.</param>
        ///<param name="folder">favorite folder name.</param>
        ///<param name="sort">true if sort the instruments in the favorite list.</param>
        public void AddInstrumentToFavorite(IEnumerable<InstrumentData> instruments, string folder, bool sort)
        {
            foreach (InstrumentData instrument in instruments)
            {
                // Items are added unsorted and sorted once at the end, when requested.
                AddFavoriteInstrument(instrument, folder, ElementType.FavoriteFolder, false);
            }
            if (sort)
            {
                SortFavoriteInstruments();
            }
            // Notifications are suppressed while favourites are being loaded.
            if (_favoriteInstrumentsInitialized)
            {
                _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.FavoriteInstrumentAdded, instruments));
            }
        }

        /// <summary>
        /// Add favorite folder to favorite lists.
        /// </summary>
        public void AddFolderToFavorite(string folder, bool sort)
        {
            AddFavoriteFolder(folder, ElementType.FavoriteFolder, false);
            if (sort)
            {
                SortFavoriteInstruments();
            }
            if (_favoriteInstrumentsInitialized)
            {
                _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.FavoriteInstrumentAdded, null));
            }
        }

        /// <summary>
        /// Rename folder element.
        /// </summary>
        public bool RenameFolderElement(DynamicTreeNode folderNode, string newName)
        {
            if (folderNode == null || String.IsNullOrEmpty(newName))
            {
                return false;
            }

            DynamicStoreBranchElement branch = folderNode.DynamicStoreElement as DynamicStoreBranchElement;

            // If new name exists, return false
            if (FindFavoriteFolder(newName) != null)
            {
                UserMessage.Information(ClientStation.Strings.InstrumentTreeFolderNameInUse);
                return false;
            }

            if (branch != null)
            {
                // Rename the folder element
                FavoriteFolderElement folder = FindFavoriteFolder(branch.Text);
                if (folder != null)
                {
                    // Favourites point at the folder instance, so renaming it moves them along.
                    // The favourites are marked unsaved, so the next save writes the new name.
                    folder.FolderName = newName;
                    _favoriteInstrumentsSaved = false;
                    branch.Text = newName;
                    return true;
                }
            }

            return false;
        }

        public void ResetFavorites()
        {
            ResetMRUInstruments();
            _favoriteInstrumentList.Clear();
            _folderList.Clear();
            _favoriteInstrumentsSaved = false;
            // After a reset the next LoadFavorites reads everything again, and the next
            // SaveFavorites writes the now empty lists.
            _favoriteInstrumentsInitialized = false;
        }

        public void SaveFavorites()
        {
            SaveMRUInstruments();

            // Favourites are written only when something changed since the last load or save. The
            // MRU data above is written every time.
            if (!_favoriteInstrumentsSaved)
            {
                // Favourite keys are numbered from 1 up to the count. Only FavoriteFolder entries
                // are written.
                int folderCount = 0;
                foreach (FavoriteFolderElement folder in _folderList)
                {
                    if (folder.ElementType == ElementType.FavoriteFolder)
                    {
                        folderCount++;
                        _shell.SetData("FavoriteFolder" + folderCount.ToString(CultureInfo.InvariantCulture), folder.FolderName);
                    }
                }

                _shell.SetData("FavoriteFolderCount", folderCount);

                int instrumentCount = 0;
                foreach (FavoriteElement favorite in _favoriteInstrumentList)
                {
                    instrumentCount++;

                    // Saved all instruments as subscription
                    _shell.SetData("FavInstrument" + instrumentCount.ToString(CultureInfo.InvariantCulture), favorite.Instrument.Symbol);
                    // Each favourite is written as three keys sharing one number: symbol, int type
                    // and folder name.
                    _shell.SetData("FavType" + instrumentCount.ToString(CultureInfo.InvariantCulture), (int)favorite.Instrument.Type);
                    _shell.SetData("FavFolder" + instrumentCount.ToString(CultureInfo.InvariantCulture), favorite.FolderElement.FolderName);
                }

                _shell.SetData("FavoriteInstrumentCount", instrumentCount);
                _favoriteInstrumentsSaved = true;
            }
        }

        public void LoadFavorites()
        {
            // Loading runs once per reset, and only when the shell can read data. Later calls do
            // nothing until ResetFavorites clears the flag.
            if (!_favoriteInstrumentsInitialized && _shell.ReadyToGetSetData)
            {
                LoadMRUInstruments();

                int folderCount;
                try
                {
                    object o = _shell.GetData("FavoriteFolderCount");
                    if (o != null)
                    {
                        folderCount = (int)o;
                    }
                    else
                    {
                        folderCount = 0;
                    }
                }
                catch (Exception e)
                {
                    if (Util.IsCriticalException(e))
                    {
                        throw;
                    }
                    folderCount = 0;
                }
                // Favourite instruments are read only when at least one folder was stored.
                if (folderCount > 0)
                {
                    string folderName = "";
                    for (int i = 1; i <= folderCount; i++)
                    {
                        try
                        {
                            folderName = (string)_shell.GetData("FavoriteFolder" + i.ToString(CultureInfo.InvariantCulture));
                            if (folderName.Length > 0)
                            {
                                // Adding a folder here does not notify, because the initialized
                                // flag is still false. A single RefreshFavorites at the end takes
                                // the place of per-item events.
                                AddFolderToFavorite(folderName, false);
                            }
                        }
                        catch (Exception e)
                        {
                            if (Util.IsCriticalException(e))
                            {
                                throw;
                            }
                            ClientStation.Log.Info("Could not read a persisted favorite folder: " + folderName, e);
                        }
                    }

                    int instrumentCount;
                    try
                    {
                        object o = _shell.GetData("FavoriteInstrumentCount");
                        if (o != null)
                        {
                            instrumentCount = (int)o;
                        }
                        else
                        {
                            instrumentCount = 0;
                        }
                    }
                    catch (Exception e)
                    {
                        if (Util.IsCriticalException(e))
                        {
                            throw;
                        }
                        instrumentCount = 0;
                    }
                    string instrumentSymbol = "n/a";
                    for (int i = 1; i <= instrumentCount; i++)
                    {
                        try
                        {
                            instrumentSymbol = (string)_shell.GetData("FavInstrument" + i.ToString(CultureInfo.InvariantCulture));
                            InstrumentTypes instrumentType = (InstrumentTypes)_shell.GetData("FavType" + i.ToString(CultureInfo.InvariantCulture));
                            folderName = (string)_shell.GetData("FavFolder" + i.ToString(CultureInfo.InvariantCulture));
                            // Entries with combined types are skipped, and so are entries with an
                            // empty symbol or folder. A folder named here that was not stored is
                            // created when the instrument is added.
                            if (instrumentSymbol.Length > 0 && folderName.Length > 0 && !Instrument.IsCombinedInstrumentTypes(instrumentType))
                            {
                                // GetInstrument may return an instrument that is not valid.
                                // AddFavoriteInstrument then drops it instead of failing.
                                AddInstrumentToFavorite(GetInstrument(instrumentSymbol, instrumentType), folderName, false);
                            }
                        }
                        catch (Exception e)
                        {
                            if (Util.IsCriticalException(e))
                            {
                                throw;
                            }
                            ClientStation.Log.Info("Could not read a persisted favorite instrument: " + instrumentSymbol, e);
                        }
                    }
                    SortFavoriteInstruments();
                }
                // Loading sets the dirty flag through the add calls, so it is reset here. A
                // freshly loaded set does not count as unsaved.
                _favoriteInstrumentsInitialized = true;
                _favoriteInstrumentsSaved = true;
                RefreshFavorites();
            }
        }

        /// <summary>
        /// Refresh the favorites list.
        /// </summary>
        public void RefreshFavorites()
        {
            _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.FavoriteInstrumentAdded, null));
        }
        #endregion

        #region private methods

        ///<summary>Returns the corresponding InstrumentGroupViewState for a ViewState.</summary>
        ///<param name="viewState">View state.</param>
        ///<returns>InstrumentGroupViewState value.</returns>
        private static InstrumentGroupViewState GetInstrumentGroupViewState(ViewStates viewState)
        {
            switch (viewState)
            {
                case ViewStates.Chart:
                    return InstrumentGroupViewState.Chart;
                case ViewStates.FXRates:
                    return InstrumentGroupViewState.Standard;
                case ViewStates.InstrumentList:
                    return InstrumentGroupViewState.InstrumentList;
                default:
                    return InstrumentGroupViewState.None;
            }
        }
        ///<summary>Returns the instrument if it exists for the given base instrument or if a suggested instrument exists in the base Instrument's rootinstrument..</summary>
        ///<param name="baseInstrument">The instrument to locate.</param>
        ///<param name="options">Options for how to locate the instrument.</param>
        ///<param name="types">types of instruments to locate.</param>
        ///<returns>The located instrument.</returns>
        private InstrumentData GetSuggestedInstrument(InstrumentData baseInstrument, InstrumentTypes types, InstrumentOptions options)
        {
            InstrumentData result = baseInstrument;
            if (result != null)
            {
                if (!result.IsValid || !IsMatchingOptions(result, options) || !IsMatchingTypes(result, types))
                {
                    // The search walks the whole cache in cache order and takes the first valid
                    // instrument that fits. The result therefore depends on that order, not on how
                    // close the instrument is to baseInstrument.
                    foreach (InstrumentData id in _instrumentCache.Instruments)
                    {
                        if (IsMatchingOptions(id, options) && IsMatchingTypes(id, types) && id.IsValid)
                        {
                            result = id;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Function that returns true if instrument match InstrumentOptions.
        /// </summary>
        private static bool IsMatchingOptions(InstrumentData instrument, InstrumentOptions options)
        {
            bool optionsMatch = true;
            // The options test only cares about TradableInstrumentOnly. All other option flags
            // always match.
            if ((options & InstrumentOptions.TradableInstrumentOnly) != 0)
            {
                optionsMatch = instrument.IsTradable;
            }
            return optionsMatch;
        }

        /// <summary>
        /// Function that returns true if instrument match InstrumentTypes.
        /// </summary>
        private static bool IsMatchingTypes(InstrumentData instrument, InstrumentTypes types)
        {
            bool typesMatch;
            // A tradable instrument is checked against its tradable types. A non-tradable one is
            // checked against its legal types.
            if (instrument.IsTradable)
            {
                typesMatch = (instrument.TradableInstrumentTypes & types) != InstrumentTypes.None;
            }
            else
            {
                typesMatch = (instrument.LegalInstrumentTypes & types) != InstrumentTypes.None;
            }
            return typesMatch;
        }

        /// <summary>Happens when the instrument cache is updated.</summary>
        void InstrumentCacheInstrumentCacheUpdated(object sender, EventArgs e)
        {
            // The lists are refreshed before the shell is notified, so listeners read the new
            // data.
            UpdateInstrumentLists();
            _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.InstrumentListsUpdated, null));
        }
        void UpdateInstrumentLists()
        {
            _instrumentGroupList = _instrumentCache.InstrumentGroups;
            _positionsInstrumentGroupList = _instrumentCache.PositionsInstrumentGroups;
            _instrumentGroupCollectionList =
                _instrumentCache.InstrumentGroupCollections;
            _tradeRegionList = _instrumentCache.TradeRegions;
            _instrumentList = _instrumentCache.Instruments;
            // The search list is a separate copy, so sorting it does not reorder _instrumentList,
            // which the tree and group code iterate.
            _instrumentSearchList = new InstrumentDataList(_instrumentCache.Instruments);
            _instrumentSearchList.Sort(new InstrumentDataPatternComparer());
            _instrumentListLegalTradeTypes =
                _instrumentCache.InstrumentsLegalTradeTypes;
            _legalOptionStrategyTypes = _instrumentCache.LegalOptionStrategyTypes;
        }
        void ResetInstrumentLists()
        {
            _instrumentGroupList = new InstrumentGroupList();
            _positionsInstrumentGroupList = new InstrumentGroupList();
            _instrumentGroupCollectionList = new InstrumentGroupCollectionList();
            _tradeRegionList = new TradeRegionList();
            _instrumentList = new InstrumentDataList();
            _instrumentSearchList = new InstrumentDataList();
            // Until the cache is ready, empty lists are used instead of null so that callers can
            // iterate safely.
            _instrumentListLegalTradeTypes = 0;
            _legalOptionStrategyTypes = ForexOptionStrategyTypes.None;
        }

        /// <summary>Gets the amount data object for the supplied instrument.</summary>
        ///<param name="instrument">The instrument to get amount data for.</param>
        public AmountData GetAmountData(InstrumentData instrument)
        {
            return _amountData.GetAmountData(instrument);
        }

        /// <summary>Gets the amount data object for the supplied instrument.</summary>
        /// <param name="instrumentType">The instrument to get defaults for.</param>
        public AmountData GetDefaultAmountData(InstrumentTypes instrumentType)
        {
            return _amountData.GetDefaultAmountData(instrumentType);
        }

        /// <summary>Gets the amount data object for the supplied instrument.</summary>
        /// <param name="instrument">The instrument to get defaults for.</param>
        public AmountData GetDefaultAmountData(InstrumentData instrument)
        {
            return _amountData.GetDefaultAmountData(instrument);
        }

        /// <summary>Gets the default amount for the supplied instrument.</summary>
        /// <param name="instrument">The instrument.</param>
        public double GetDefaultAmount(InstrumentData instrument)
        {
            return _amountData.GetDefaultAmount(instrument);
        }

        /// <summary>Gets the default amount for the supplied instrument.</summary>
        /// <param name="instrumentType">The instrument.</param>
        public double GetDefaultAmount(InstrumentTypes instrumentType)
        {
            return _amountData.GetDefaultAmount(instrumentType);
        }

        /// <param name="instrumentType">The instrument.</param>
        public PriceDistanceData GetPriceDistanceData(InstrumentTypes instrumentType)
        {
            return _amountData.GetPriceDistanceData(instrumentType);
        }

        /// <param name="instrument">The instrument.</param>
        public PriceDistanceData GetPriceDistanceData(InstrumentData instrument)
        {
            return _amountData.GetPriceDistanceData(instrument);
        }

        /// <param name="instrumentType">The instrument.</param>
        public PriceDistanceData GetDefaultPriceDistanceData(InstrumentTypes instrumentType)
        {
            return _amountData.GetDefaultPriceDistanceData(instrumentType);
        }

        /// <param name="instrument">The instrument.</param>
        public PriceDistanceData GetDefaultPriceDistanceData(InstrumentData instrument)
        {
            return _amountData.GetDefaultPriceDistanceData(instrument);
        }


        ///<summary>Saves the amount data for the supplied instrument.</summary>
        ///<param name="instrument">Instrument to save.</param>
        ///<param name="data">Data to save.</param>
        public void SaveAmountData(InstrumentData instrument, AmountData data)
        {
            _amountData.SaveAmountData(instrument, data);
        }

        /// <summary>Saves the amount data for the supplied instrument.</summary>
        /// <param name="instrumentType">Instrument to save.</param>
        /// <param name="data">Data to save.</param>
        public void SavePriceDistanceData(InstrumentTypes instrumentType, PriceDistanceData data)
        {
            _amountData.SavePriceDistanceData(instrumentType, data);
        }

        /// <summary>Saves the amount data for the supplied instrument.</summary>
        /// <param name="instrument">Instrument to save.</param>
        /// <param name="data">Data to save.</param>
        public void SavePriceDistanceData(InstrumentData instrument, PriceDistanceData data)
        {
            _amountData.SavePriceDistanceData(instrument, data);
        }

        /// <summary>Deletes the amount data for the supplied instrument.</summary>
        /// <param name="instrument">Instrument to delete.</param>
        public void DeleteAmountData(InstrumentData instrument)
        {
            _amountData.DeleteAmountData(instrument);
        }

        /// <param name="instrumentType">Instrument to delete.</param>
        public void DeletePriceDistanceData(InstrumentTypes instrumentType)
        {
            _amountData.DeletePriceDistanceData(instrumentType);
        }

        /// <param name="instrument">Instrument to delete.</param>
        public void DeletePriceDistanceData(InstrumentData instrument)
        {
            _amountData.DeletePriceDistanceData(instrument);
        }

        /// <summary>Deletes all amount data.</summary>
        public void DeleteAllAmountData()
        {
            _amountData.DeleteAllAmountData();
        }


        ///<summary>Get the input format for the specified instrument.</summary>
        public IList<AmountInputFormat> GetAmountInputFormats(InstrumentData instrument)
        {
            return _amountData.GetAmountInputFormats(instrument);
        }

        /// <summary>Get the InstrumentTypes from instrument type name.</summary>
        /// <param name="contractType">Instrument type name (might be translated name.)</param>
        /// <param name="symbol">Symbol to possibly be used to resolve translated contact type name.</param>
        /// <param name="onlyReturnPrimaryType">True to only get the 'PrimaryAssetType' part of specified type, false to get otherwise specified flags.</param>
        public InstrumentTypes GetInstrumentTypes(String contractType, String symbol, bool onlyReturnPrimaryType)
        {
            return _instrumentCache.GetInstrumentTypes(contractType, symbol, onlyReturnPrimaryType);
        }

        ///<summary>Returns true if an instrument will or potentially would be forex dma traded.</summary>
        ///<param name="instrument">Instrument to check.</param>
        ///<param name="client">Client to use the ClientClassForex from.</param>
        public bool WillBeForexDmaTraded(InstrumentData instrument, Client client)
        {
            if (_connection == null || _connection.ForexDmaInstrumentList == null || client == null
                || instrument == null || (int)(instrument.Type & InstrumentTypes.AllWithKnowledge) == 0)
            {
                return false;
            }
            // Uic 0 is looked up as the entry for the whole instrument type. It is used only when
            // no entry exists for the instrument's own Uic.
            if (_connection.ForexDmaInstrumentList.Find(instrument.Uic, client.ClientClassForex) != null)
            {
                return true;
            }

            // No specific DMA for instrument, look for DMA for instrument type.
            return _connection.ForexDmaInstrumentList.Find(0, client.ClientClassForex) != null;
        }

        ///<summary>Gets the exchange data of the specified exchange.</summary>
        public ExchangeData GetExchangeData(int exchangeId)
        {
            // -1 is treated as "no exchange" and gives null, as does a cache with no exchange
            // list.
            if (exchangeId == -1 || _instrumentCache.Exchanges == null)
            {
                return null;
            }

            return _instrumentCache.Exchanges.FirstOrDefault(e => e.Id == exchangeId);
        }

        #endregion

        #region Internal classes
        /// <summary>
        /// List of favorite folders.
        /// </summary>
        class FavoriteFolderList : List<FavoriteFolderElement>
        {
            /// <summary>Add favorite folder element.</summary>
            ///<param name="folderName">The folder name.</param>
            public FavoriteFolderElement AddFolder(string folderName)
            {
                FavoriteFolderElement element = new FavoriteFolderElement(folderName, ElementType.FavoriteFolder);
                Add(element);
                return element;
            }

            ///<summary>Remove favorite folder element.</summary>
            ///<param name="folder">The favorite folder.</param>
            public void RemoveFolder(FavoriteFolderElement folder)
            {
                Remove(folder);
            }

            ///<summary>Find favorite folder element.</summary>
            ///<param name="folderName">The folder name.</param>
            ///<returns>Favorite folder element.</returns>
            public FavoriteFolderElement FindFolder(string folderName)
            {
                foreach (FavoriteFolderElement element in this)
                {
                    if (element.FolderName == folderName)
                    {
                        return element;
                    }
                }
                return null;
            }
        }

        public class FavoriteFolderElement : IComparable
        {
            private string _folderName;
            private ElementType _elementType;
            /// <summary>
            /// Index 0 is the Standard view and index 1 the InstrumentList view. Both start closed.
            /// </summary>
            private FolderState[] _folderState = new FolderState[2]; // One for each ViewState - Standard and InstrumentList

            ///<summary>Constructor</summary>
            ///<param name="folderName">The favorite folder name.</param>
            ///<param name="elementType">The favorite element type.</param>
            public FavoriteFolderElement(string folderName, ElementType elementType)
            {
                _folderName = folderName;
                _elementType = elementType;
                State[0] = FolderState.Closed;
                State[1] = FolderState.Closed;
            }

            ///<summary>The favorite folder name.</summary>
            public string FolderName
            {
                get { return _folderName; }
                set { _folderName = value; }
            }

            ///<summary>The favorite element type.</summary>
            public ElementType ElementType
            {
                get { return _elementType; }
                set { _elementType = value; }
            }

            ///<summary>The state of the favorite folder.</summary>
            public FolderState[] State
            {
                get { return _folderState; }
                set { _folderState = value; }
            }

            ///<summary>Compare two objects.</summary>
            ///<param name="obj">A favorite folder element object.</param>
            public int CompareTo(object obj)
            {
                // Folders sort by element type first, then by ordinal name. Comparing with
                // something that is not a FavoriteFolderElement throws an InvalidCastException.
                FavoriteFolderElement folderElement = (FavoriteFolderElement)obj;

                if (_elementType > folderElement._elementType)
                {
                    return 1;
                }
                else if (_elementType == folderElement._elementType)
                {
                    int cmp = String.Compare(_folderName, folderElement._folderName, StringComparison.Ordinal);
                    if (cmp > 0)
                    {
                        return 1;
                    }
                    else if (cmp == 0)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else // _elemtType < folderElement._elemtType
                {
                    return -1;
                }
            }
        }


        class FavoriteElement : IComparable
        {
            public FavoriteElement(InstrumentData instrument, FavoriteFolderElement folderElement)
            {
                Instrument = instrument;
                FolderElement = folderElement;
            }
            public InstrumentData Instrument { get; private set; }

            public FavoriteFolderElement FolderElement { get; private set; }

            public int CompareTo(object obj)
            {
                FavoriteElement f = (FavoriteElement)obj;
                // Favourites sort by folder name, then symbol (both ordinal), then instrument
                // category. The tree shows them in this order once the list has been sorted.
                int res = String.Compare(FolderElement.FolderName, f.FolderElement.FolderName, StringComparison.Ordinal);
                if (res > 0)
                {
                    return 1;
                }
                else if (res == 0)
                {
                    res = String.Compare(Instrument.Symbol, f.Instrument.Symbol, StringComparison.Ordinal);
                    if (res > 0)
                    {
                        return 1;
                    }
                    else if (res == 0)
                    {
                        res = InstrumentData.GetInstrumentCategory(Instrument.Type)
                                            .CompareTo(InstrumentData.GetInstrumentCategory(f.Instrument.Type));
                        if (res > 0)
                        {
                            return 1;
                        }
                        else if (res == 0)
                        {
                            return 0;
                        }
                        else // res < 0
                        {
                            return -1;
                        }
                    }
                    else // res < 0
                    {
                        return -1;
                    }
                }
                else // res < 0.
                {
                    return -1;
                }
            }
        }


        #endregion
    }
}
