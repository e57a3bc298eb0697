/*
 * Declares the instrument service that modules reach through the shell. It resolves InstrumentData
 * from symbols, UICs, ISINs, contract types, persisted data or communication-layer Instrument
 * objects. It filters instruments into flat search results or tree elements for pickers, and
 * manages favorite folders. It also reads, saves and deletes amount and price-distance defaults,
 * either per instrument or per instrument type. Favorite-folder lookups return a type nested in
 * the concrete InstrumentHandler class, so this interface depends on that class.
 */
using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.FrontEnd.ClientStation.Types;


namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Utility object that keeps track of instruments.
    /// </summary>
    /// <remarks>
    /// This interface contains all the members of the 
    /// <see cref="Dalneza.FrontEnd.ClientStation.InstrumentHandler"/>, 
    /// which implements it.
    /// </remarks>
    public interface IInstrumentHandler
    {
        InstrumentGroupList InstrumentGroups { get; }
        InstrumentDataList InstrumentList { get; }
        /// <summary>
        /// Instrument types allowed in InstrumentList, of the same InstrumentTypes type that
        /// BuildSearch and UpdateMRUInstruments take as a bitmask.
        /// </summary>
        InstrumentTypes InstrumentListLegalTradeTypes { get; }
        bool IsInitialized { get; }
        ForexOptionStrategyTypes LegalOptionStrategyTypes { get; }
        TradeRegionList TradeRegions { get; }
        /// <summary>
        /// Combines the text, type mask, recently-traded flag, display mode, filter and option
        /// strategy types. The matching instruments come back through the out list, separately from
        /// the int return value.
        /// </summary>
        int BuildSearch(String txtFilter, InstrumentTypes instrumentBitMask,
                        bool showRecentlyTraded, InstrumentDisplayMode displayMode,
                        IInstrumentFilter filter,
                        ForexOptionStrategyTypes forexOptionStrategyTypes,
                        out InstrumentDataList filteredInstrumentDataList);
        /// <summary>
        /// Takes the same filter inputs as BuildSearch. Because firstInstrumentIndex is passed by
        /// ref, the implementation can give the caller back a changed first-instrument position.
        /// </summary>
        void UpdateMRUInstruments(InstrumentDataList instrumentDataList, InstrumentTypes instrumentBitmask,
                                  InstrumentDisplayMode displayMode, string txtFilter, IInstrumentFilter filter,
                                  ForexOptionStrategyTypes strategyTypes,
                                  ref int firstInstrumentIndex);
        /// <summary>
        /// Builds search results as instrument tree elements instead of a flat InstrumentDataList,
        /// driven by the text filter and tree filter settings.
        /// </summary>
        List<DynamicStoreInstrumentTreeElement> BuildSearchElements(string txtFilter,
                                                                    InstrumentFilterSettings treeFilters);
        void AddInstrumentToFavorite(InstrumentData instrument);
        void AddInstrumentToFavorite(IEnumerable<InstrumentData> instruments);
        /// <summary>
        /// The widest overload, which also names the target favorite folder and whether to sort.
        /// </summary>
        void AddInstrumentToFavorite(IEnumerable<InstrumentData> instruments, string folder, bool sort);
        /// <summary>
        /// Saving favorites is its own call, separate from the add and remove members.
        /// </summary>
        void SaveFavorites();
        /// <summary>
        /// Amount data has two forms: the per-instrument value here, and defaults by instrument or
        /// by instrument type below.
        /// </summary>
        AmountData GetAmountData(InstrumentData instrument);
        double GetDefaultAmount(InstrumentData instrument);
        double GetDefaultAmount(InstrumentTypes instrumentType);
        AmountData GetDefaultAmountData(InstrumentData instrument);
        AmountData GetDefaultAmountData(InstrumentTypes instrumentType);

        /// <summary>
        /// An option root can be looked up by root id plus type, or from an existing instrument.
        /// </summary>
        InstrumentData GetOptionRoot(int optionRootId, InstrumentTypes type);
        InstrumentData GetOptionRoot(InstrumentData instrument);
        /// <summary>
        /// The name says the instrument itself is the fallback when it has no option root; the code
        /// behind it is not shown.
        /// </summary>
        InstrumentData GetOptionRootOrInstrument(InstrumentData instrument);
        InstrumentDataList GetAllGroupedOptionRoots(InstrumentData optionRoot);

        /// <summary>
        /// Instrument lookups are keyed by symbol, UIC, ISIN, symbol plus contract type, a
        /// communication-layer Instrument, or persisted data, each returning a single
        /// InstrumentData.
        /// </summary>
        InstrumentData GetInstrument(String symbol, InstrumentTypes type);
        InstrumentData GetInstrument(String symbol, InstrumentTypes type, InstrumentOptions options);
        InstrumentData GetInstrument(int uic, InstrumentTypes type);
        InstrumentData GetInstrument(String symbol, String contractType);
        InstrumentData GetInstrumentFromIsin(string isin, InstrumentTypes instrumentType);
        InstrumentData GetInstrument(Instrument instrument);
        InstrumentData GetInstrument(Instrument instrument,
                                     InstrumentTypes types, InstrumentOptions options);
        InstrumentData GetInstrument(InstrumentPersistData instrumentPersistData);

        InstrumentData DissolveInstrument(InstrumentData instrument);

        /// <summary>
        /// onlyReturnPrimaryType lets the caller ask for just the primary type instead of every
        /// type that matches the contract type and symbol.
        /// </summary>
        InstrumentTypes GetInstrumentTypes(String contractType, String symbol, bool onlyReturnPrimaryType);
        /// <summary>
        /// Plural lookups come in two kinds: those driven by a list of Instrument objects or
        /// persisted data, and one that enumerates by type mask and filter.
        /// </summary>
        InstrumentDataList GetInstruments(IList<Instrument> instruments,
                                          TradeRegion tradeRegion, InstrumentTypes types, InstrumentOptions options);
        InstrumentDataList GetInstruments(InstrumentTypes instrumentType, IInstrumentFilter filter,
                                          InstrumentOptions instrumentOptions,
                                          ForexOptionStrategyTypes forexOptionStrategyTypes);
        InstrumentDataList GetInstruments(IEnumerable<InstrumentPersistData> instrumentPersistDataList,
                                          TradeRegion tradeRegion,
                                          InstrumentTypes types,
                                          InstrumentOptions options,
                                          ForexOptionStrategyTypes strategyTypes);
        InstrumentDataList GetInstruments(IEnumerable<InstrumentPersistData> instrumentPersistDataList,
                                          TradeRegion tradeRegion,
                                          InstrumentTypes types,
                                          InstrumentOptions options);
        /// <summary>
        /// The shortest persisted-data overload, which takes no trade region, types, options or
        /// strategy types.
        /// </summary>
        InstrumentDataList GetInstruments(IEnumerable<InstrumentPersistData> instrumentPersistDataList);

        InstrumentGroup GetInstrumentGroupFromCollection(InstrumentPersistData persistData);

        /// <summary>
        /// Besides the tree elements, it reports two counts through the out longs, instrumentCount
        /// and instrumentTotal. hideIfEmpty and onlyTextInFilterInfo shape the output.
        /// </summary>
        List<DynamicStoreTreeElement> BuildInstrumentTreeElements(ViewStates viewState, string txtFilter,
                                                                         InstrumentFilterSettings treeFilters,
                                                                         bool hideIfEmpty, bool onlyTextInFilterInfo,
                                                                         out long instrumentCount,
                                                                         out long instrumentTotal);
        /// <summary>
        /// Persisted data can describe a group, a collection or either one. The three predicates
        /// here and below let callers choose GetInstrumentGroup or GetInstrumentGroupCollection.
        /// </summary>
        bool IsInstrumentGroupCollection(InstrumentPersistData persistData);
        void DeleteAmountData(InstrumentData instrument);
        void DeleteAllAmountData();
        void DeletePriceDistanceData(InstrumentTypes instrumentType);
        void DeletePriceDistanceData(InstrumentData instrument);
        PriceDistanceData GetDefaultPriceDistanceData(InstrumentTypes instrumentType);
        PriceDistanceData GetDefaultPriceDistanceData(InstrumentData instrument);
        /// <summary>
        /// options defaults to None. A call that passes only persisted data binds to the
        /// one-parameter overload above, because C# prefers the candidate that needs no omitted
        /// optional arguments. Adding types selects this overload.
        /// </summary>
        InstrumentData GetInstrument(InstrumentPersistData instrumentPersistData, InstrumentTypes types, InstrumentOptions options = InstrumentOptions.None);
        /// <summary>
        /// Takes both an option root id and a UIC, and returns either the root or the instrument.
        /// </summary>
        InstrumentData GetInstrumentOrOptionRoot(int optionRootId, int uic, Mits2.Communication.InstrumentTypes type);
        InstrumentGroup GetInstrumentGroup(InstrumentPersistData persistData);

        InstrumentGroupCollection GetInstrumentGroupCollection(InstrumentPersistData persistData);

        PriceDistanceData GetPriceDistanceData(InstrumentTypes instrumentType);
        PriceDistanceData GetPriceDistanceData(InstrumentData instrument);
        /// <summary>
        /// Unlike the base and related lookups, this one has no defaults, so the type filter and
        /// options must always be given.
        /// </summary>
        InstrumentDataList GetDerivedInstruments(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options);
        /// <summary>
        /// With the defaults All and None, a call that passes only the instrument applies no type
        /// restriction.
        /// </summary>
        InstrumentDataList GetBaseInstruments(InstrumentData instrument, InstrumentTypes instrumentTypesFilter = InstrumentTypes.All, InstrumentOptions options = InstrumentOptions.None);
        InstrumentDataList GetRelatedInstruments(InstrumentData instrument, InstrumentTypes instrumentTypesFilter = InstrumentTypes.All, InstrumentOptions options = InstrumentOptions.None);

        bool IsInstrumentGroup(InstrumentPersistData persistData);
        bool IsInstrumentGroupOrCollection(InstrumentPersistData persistData);
        /// <summary>
        /// Amount data is saved only per instrument, while price-distance data can also be saved
        /// per instrument type.
        /// </summary>
        void SaveAmountData(InstrumentData instrument, AmountData data);
        void SavePriceDistanceData(InstrumentTypes instrumentType, PriceDistanceData data);
        void SavePriceDistanceData(InstrumentData instrument, PriceDistanceData data);

        IList<AmountInputFormat> GetAmountInputFormats(InstrumentData instrument);
        /// <summary>
        /// recursiveSearch controls whether child nodes are searched as well as the given list.
        /// </summary>
        DynamicStoreTreeElement FindElementFromInstrument(List<DynamicStoreTreeElement> nodes, InstrumentData instrument, bool recursiveSearch);
        InstrumentHandler.FavoriteFolderElement FindFavoriteFolder(string favoriteFolder);
        /// <summary>
        /// Unlike FindFavoriteFolder, this can create the folder, using elementType for the new
        /// element.
        /// </summary>
        InstrumentHandler.FavoriteFolderElement FindOrAddFavoriteFolder(string favoriteFolder, ElementType elementType);
        string GetNewFavoriteFolderName();
        /// <summary>
        /// Takes a Windows Forms control as owner, and reports the outcome as a bool.
        /// </summary>
        bool RemoveFavoriteFolder(string favoriteFolder, System.Windows.Forms.Control owner);
        void RemoveFavoriteInstrument(InstrumentData instrument, string favoriteFolder);
        bool RenameFolderElement(DynamicTreeNode folderNode, string newName);
        /// <summary>
        /// The branch element is passed by ref, so the implementation can replace the caller's
        /// reference with a new object. viewIx identifies which view is being updated.
        /// </summary>
        void UpdateFavoritesFolderElement(ref DynamicStoreBranchElement favoriteTopFolderElement, ViewStates viewState,
                                          string txtFilter,
                                          InstrumentFilterSettings treeFilters,
                                          bool hideIfEmpty, int viewIx);
        bool IsTextFilterMatch(InstrumentData instrument, string txtFilter);
        /// <summary>
        /// The result depends on the client as well as the instrument.
        /// </summary>
        bool WillBeForexDmaTraded(InstrumentData instrument, Client client);
        ExchangeData GetExchangeData(int exchangeId);


    }
}
