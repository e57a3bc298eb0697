/*
 * Models a named group of instruments taken from base data, and shows it either as the stored list
 * or as a filtered view chosen by the group's view state. Constructors copy ids and name through
 * Update. General groups then replace that id with a packed key from GetGeneralInstrumentGroupId,
 * built from private type and sub type codes. The InstrumentList getter switches on view state and
 * tries the forex, CFD and stock view helpers in turn; each helper returns null when the group's
 * type is not its own. Only Position groups accept list replacements, through PositionsUpdate,
 * which raises InstrumentListChanged. Equality and hashing use the id alone, while ordering uses
 * group type, name, id and category.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.Mits2.Communication.Clients
{
    [DebuggerDisplay("ViewState='{ViewState}', Name='{Name}', Type='{Type}'")]
    public sealed class InstrumentGroup
        : IComparable
        , IEquatable<InstrumentGroup>
        , IComparable<InstrumentGroup>
    {
        /// <summary>
        /// Private codes packed into general group ids. Each member's numeric value ends up in the
        /// id, so inserting or reordering members changes every id built from the members after it.
        /// Codes run from 0 to 17, so bit 4 is used only by FutureStrategies (16) and ForexForward
        /// (17).
        /// </summary>
        private enum InstrumentGroupInstrumentTypes : byte
        {
            None = 0,
            ForexAll,
            ForexExoticOptions,
            ForexSpotOTCOptionEU,
            Cfd,
            IndexCfd,
            CfdOnFutures,
            CfdCfdOnFutures,
            Shares,
            Indices,
            MutualFunds,
            Bonds,
            FutureOptions,
            ContractFutures,
            StockOptions,
            StockIndexOptions,
            FutureStrategies,
            ForexForward,
        }

        /// <summary>
        /// Sub type codes shifted to bit 24 of general ids; as with the type codes, member order
        /// defines each value. UnknownSector and OtherSector are never produced by the sub type
        /// mapping; they come only from the sector id in GetGeneralInstrumentGroupId.
        /// </summary>
        private enum InstrumentGroupInstrumentSubTypes : byte
        {
            None = 0,
            Etf,
            ForexMetal,
            UnknownSector,
            OtherSector,
            Warrant,
            CfdOnForexFutures,
            CfdOnInterestRatesOrBonds,
            CfdOnFuturesStockIndices,
        }

        public const int CfdGroupOffset = 1000000;
        public const int PositionGroupOffset = 1500000;

        /// <summary>
        /// Serves both as the high bit of every general id and as the "not set" marker for sector
        /// and exchange ids. Its value is int.MinValue, and unchecked is needed because 0x80000000
        /// does not fit in an int constant.
        /// </summary>
        public const int GeneralGroupOffset = unchecked((int)0x80000000);
        /// <summary>
        /// Bit 30, set in a general id only when an exchange id was given.
        /// </summary>
        public const int ExchangeFlag = 0x40000000;

        /// <summary>
        /// Group name keys, each beginning with an underscore. Position groups are recognised as
        /// top level by comparing their name with AllPositions.
        /// </summary>
        public static readonly string Metals;
        public static readonly string StockExchangeTradedFunds;
        public static readonly string StockWarrants;
        public static readonly string IndexCfd;
        public static readonly string Commodities;
        public static readonly string CfdExchangeTradedFunds;
        public static readonly string Forex;
        public static readonly string ForexVanillaOptions;
        public static readonly string ForexExoticOptions;
        public static readonly string ForexForwards;
        public static readonly string Cfd;
        public static readonly string Stock;
        public static readonly string StockOption;
        public static readonly string Index;
        public static readonly string Future;
        public static readonly string ContractOptions;
        public static readonly string MutualFund;
        public static readonly string Bond;
        public static readonly string CfdOnInterestRatesOrBonds;
        public static readonly string CfdOnForexFutures;
        public static readonly string CfdOnStocks;
        public static readonly string FuturesStrategies;
        public static readonly string ExpiringCfdIndices;
        public static readonly string AllPositions;
        public static readonly string ForexPositions;
        public static readonly string CfdPositions;
        public static readonly string SharePositions;
        public static readonly string FuturePositions;
        public static readonly string MutualFundPositions;

        public static readonly InstrumentGroup Unknown;

        static InstrumentGroup()
        {
            Metals = "_Metals";
            StockExchangeTradedFunds = "_StockExchangeTradedFunds";
            StockWarrants = "_StockWarrants";
            IndexCfd = "_IndexCfd";
            Commodities = "_Commodities";
            CfdExchangeTradedFunds = "_CfdExchangeTradedFunds";
            Forex = "_Forex";
            ForexVanillaOptions = "_ForexVanillaOptions";
            ForexExoticOptions = "_ForexExoticOptions";
            ForexForwards = "_ForexForwards";
            Cfd = "_Cfd";
            Stock = "_Stock";
            StockOption = "_StockOption";
            Index = "_Index";
            Future = "_Future";
            ContractOptions = "_ContractOptions";
            // MutualFund's key text differs from its field name, so compare against the field
            // rather than text built from the name.
            MutualFund = "_ManagedFund";
            Bond = "_Bond";
            CfdOnInterestRatesOrBonds = "_CfdOnInterestRatesOrBonds";
            CfdOnForexFutures = "_CfdOnForexFutures";
            CfdOnStocks = "_CfdOnStocks";
            FuturesStrategies = "_FuturesStrategies";
            ExpiringCfdIndices = "_ExpiringCfdIndices";
            AllPositions = "_AllPositions";
            ForexPositions = "_ForexPositions";
            CfdPositions = "_CfdPositions";
            SharePositions = "_SharePositions";
            FuturePositions = "_FuturePositions";
            MutualFundPositions = "_MutualFundPositions";

            // Unknown goes through Update(null). It therefore has id -1, name "-", Static group
            // type, type 0, an empty list, and sector and exchange ids equal to
            // GeneralGroupOffset.
            Unknown = new InstrumentGroup(null, 0, null);
        }

        /// <summary>
        /// Builds a Static group that does not adopt the caller's list instance.
        /// </summary>
        public InstrumentGroup(InstrumentGroupBaseData baseData, Communication.InstrumentTypes type, InstrumentDataList instrumentList)
            : this(baseData, type, instrumentList, false, InstrumentGroupType.Static)
        {
        }

        private InstrumentDataList _instrumentList = new InstrumentDataList();

        /// <summary>
        /// Ids and name come from baseData via Update, while sub type and view state are readonly
        /// and stay at their defaults here. Sector and exchange ids are also not set: they become
        /// GeneralGroupOffset only when baseData is null (through Reset), and otherwise stay 0.
        /// </summary>
        public InstrumentGroup(InstrumentGroupBaseData baseData, Communication.InstrumentTypes type, InstrumentDataList instrumentList, bool takeOwnershipOfList, InstrumentGroupType groupType)
        {
            Update(baseData, type, groupType);

            // A null list gives an empty list. With takeOwnershipOfList the caller's instance is
            // kept, so the caller's later changes show in this group; otherwise a new
            // InstrumentDataList is built from it.
            if (instrumentList == null)
            {
                _instrumentList = new InstrumentDataList();
            }
            else if (takeOwnershipOfList)
            {
                _instrumentList = instrumentList;
            }
            else
            {
                _instrumentList = new InstrumentDataList(instrumentList);
            }

            // This assignment must follow Update, because Update's null path calls Reset, which
            // clears _type to 0 and sets _groupType to None.
            _type = type;
            _groupType = groupType;
            _isValid = true;
        }

        /// <summary>
        /// Raised only from PositionsUpdate when the stored list is replaced; AddInstrument changes
        /// the list without raising it.
        /// </summary>
        public event EventHandler InstrumentListChanged;

        private bool _isValid;
        private int _id;
        private string _name;
        private int _tradeRegionId;
        private int _collectionId;
        private int _uic;
        private InstrumentGroupType _groupType;
        private Communication.InstrumentTypes _type;
        private readonly InstrumentSubTypes _subType;
        private readonly InstrumentGroupViewState _viewState;
        private int _sectorId;
        private int _exchangeId;

        public InstrumentGroup(InstrumentGroupBaseData baseData, Communication.InstrumentTypes type, InstrumentGroupType groupType, InstrumentSubTypes subType, int sectorId, int exchangeId, InstrumentGroupViewState viewState)
        {
            _instrumentList = new InstrumentDataList();
            // Update must run before the General branch: it sets _id from baseData, and the packed
            // id below has to overwrite that value. If baseData is null, Update's Reset replaces
            // the list created above with another empty one.
            Update(baseData, type, groupType);

            if (groupType == InstrumentGroupType.General)
            {
                // Example: a General ForexAll group with sector -1 gets OtherSector (code 4) at
                // bit 24 and no sector bits, giving 0x80000000 | 0x04000000 | 0x00100000 =
                // 0x84100000 for the Static view.
                _id = GetGeneralInstrumentGroupId(type, subType, sectorId, exchangeId, viewState);
            }

            _subType = subType;
            _sectorId = sectorId;
            _exchangeId = exchangeId;

            // As in the other constructor, _type and _groupType are restored after Update because
            // Reset may have cleared them.
            _type = type;
            _groupType = groupType;
            _viewState = viewState;
            _isValid = true;
        }

        /// <summary>
        /// Copies every field but shares the source's list instance, so AddInstrument on either
        /// group shows in both until PositionsUpdate replaces one group's list. Event subscribers
        /// are not copied.
        /// </summary>
        public InstrumentGroup(InstrumentGroup source)
        {
            _isValid = source._isValid;
            _id = source._id;
            _name = source._name;
            _tradeRegionId = source._tradeRegionId;
            _collectionId = source._collectionId;
            _uic = source._uic;
            _type = source._type;
            _groupType = source._groupType;
            _subType = source._subType;
            _viewState = source._viewState;
            _sectorId = source._sectorId;
            _exchangeId = source._exchangeId;
            _instrumentList = source._instrumentList;
        }

        /// <summary>
        /// Reached only through Update's null path. Sets sector and exchange ids to
        /// GeneralGroupOffset, meaning not set, and clears _type and _groupType, which the
        /// constructors then assign again.
        /// </summary>
        private void Reset()
        {
            _isValid = false;
            _id = 0;
            _name = string.Empty;
            _tradeRegionId = 0;
            _collectionId = 0;
            _uic = 0;
            _type = 0;
            _groupType = InstrumentGroupType.None;
            _sectorId = GeneralGroupOffset;
            _exchangeId = GeneralGroupOffset;
            _instrumentList = new InstrumentDataList();
        }

        public int Id { get { return _id; } }

        public string Name { get { return _name; } }

        public int TradeRegionId { get { return _tradeRegionId; } }

        public int CollectionId { get { return _collectionId; } }

        public int Uic { get { return _uic; } }

        public Communication.InstrumentTypes Type { get { return _type; } }

        public InstrumentGroupType GroupType { get { return _groupType; } }

        /// <summary>
        /// Returns the same value as Type.
        /// </summary>
        public Communication.InstrumentTypes InstrumentTypes { get { return _type; } }

        public InstrumentSubTypes SubType { get { return _subType; } }

        public InstrumentGroupViewState ViewState { get { return _viewState; } }

        public int SectorId { get { return _sectorId; } }

        public int ExchangeId { get { return _exchangeId; } }

        /// <summary>
        /// Packs the group's keys into one int. Bit 31 is always set and bit 30 is the exchange
        /// flag. View state starts at bit 28, the sub type code at bit 24 and the low four bits of
        /// the type code at bit 20; its fifth bit (codes 16 and up) goes to bit 19, with the
        /// exchange or sector id in the low bits. Example: ForexAll (code 1), no sub type, sector
        /// 5, no exchange, Static view gives 0x80000000 | 1&lt;&lt;20 | 5 = 0x80100005.
        /// </summary>
        public static int GetGeneralInstrumentGroupId(Communication.InstrumentTypes type, InstrumentSubTypes subType,
            int sectorId, int exchangeId, InstrumentGroupViewState viewState)
        {
            // Starting from the high bit makes every general id a negative int.
            int generalGroupId = GeneralGroupOffset;
            InstrumentGroupInstrumentTypes instrumentTypesEnum = GetInstrumentGroupInstrumentTypes(type);
            InstrumentGroupInstrumentSubTypes instrumentSubTypesEnum = GetInstrumentGroupInstrumentSubTypes(subType);

            // Exchange wins over sector: when an exchange is given, the sector id is ignored. Ids
            // are ORed in unshifted, so only values below 2^19 stay clear of the type code.
            if (exchangeId != GeneralGroupOffset)
            {
                // Example: ForexAll with exchange 12 and the Static view gives 0x80000000 |
                // 0x40000000 | 12 | 1<<20 = 0xC010000C.
                generalGroupId |= ExchangeFlag;
                generalGroupId |= exchangeId;
            }
            else if (sectorId != GeneralGroupOffset)
            {
                // A negative sector id is recorded only as the OtherSector code, and zero only as
                // UnknownSector. Both replace any sub type mapped from the argument, and neither
                // adds sector bits to the id.
                if (sectorId < 0)
                {
                    instrumentSubTypesEnum = InstrumentGroupInstrumentSubTypes.OtherSector;
                }
                else
                {
                    if (sectorId == 0)
                    {
                        instrumentSubTypesEnum = InstrumentGroupInstrumentSubTypes.UnknownSector;
                    }
                    else
                    {
                        generalGroupId |= sectorId;
                    }
                }
            }

            // Static contributes no bits; any other view state has its byte value shifted to bit
            // 28.
            if (viewState != InstrumentGroupViewState.Static)
            {
                int viewStateNonStaticAdjusted = ((byte)viewState) << 28;
                generalGroupId |= viewStateNonStaticAdjusted;
            }

            if (instrumentSubTypesEnum != InstrumentGroupInstrumentSubTypes.None)
            {
                int instrumentSubTypesEnumAdjusted = ((byte)instrumentSubTypesEnum) << 24;
                generalGroupId |= instrumentSubTypesEnumAdjusted;
            }

            if (instrumentTypesEnum != InstrumentGroupInstrumentTypes.None)
            {
                // Example: ForexForward (code 17) gives (1 << 20) | (16 << 15) = 0x100000 |
                // 0x80000 = 0x180000.
                int instrumentTypesEnumAdjusted = (((byte)instrumentTypesEnum & 0x0F) << 20) | (((byte)instrumentTypesEnum & 0x10) << 15);
                generalGroupId |= instrumentTypesEnumAdjusted;
            }

            return generalGroupId;
        }

        /// <summary>
        /// Replaces the list of a Position group; on any other group type the call does nothing.
        /// The new list is adopted by reference only when it differs from the current one, and then
        /// InstrumentListChanged is raised. Example: current [A, B] and new [A, C] differ at index
        /// 1, so the new list is stored and the event fires. An equal list leaves the old instance
        /// in place and raises nothing.
        /// </summary>
        public void PositionsUpdate(InstrumentDataList instrumentList)
        {
            if (_groupType != InstrumentGroupType.Position)
            {
                return;
            }

            // Null counts as empty. A null update therefore clears a non-empty list and raises the
            // event, while null onto an empty list does nothing.
            if (instrumentList == null)
            {
                // empty list
                instrumentList = new InstrumentDataList();
            }

            bool listChanged = false;
            if (_instrumentList.Count != instrumentList.Count)
            {
                listChanged = true;
            }
            else
            {
                // With equal counts, elements are compared in order using InstrumentData's !=
                // operator, stopping at the first difference. The same instruments in another
                // order count as a change.
                for (int i = 0; i < instrumentList.Count; i++)
                {
                    if (_instrumentList[i] != instrumentList[i])
                    {
                        listChanged = true;
                        break;
                    }
                }
            }

            if (listChanged)
            {
                _instrumentList = instrumentList;
                OnInstrumentListChanged();
            }
        }

        /// <summary>
        /// True for a General group with no sub type, no sector, no exchange and a type exactly
        /// equal to the type of some InstrumentCategory. Also true for a Position group named
        /// AllPositions; every other group gives false. The category type list is rebuilt on each
        /// call.
        /// </summary>
        public bool IsTopLevel()
        {
            if (_groupType == InstrumentGroupType.General)
            {
                List<Communication.InstrumentTypes> allInstrumentTypes = new List<Communication.InstrumentTypes>();

                foreach (InstrumentCategory category in Enum.GetValues(typeof(InstrumentCategory)))
                {
                    allInstrumentTypes.Add(InstrumentData.GetInstrumentTypes(category));
                }

                return _subType == InstrumentSubTypes.None &&
                       _sectorId == GeneralGroupOffset &&
                       _exchangeId == GeneralGroupOffset &&
                       allInstrumentTypes.Contains(_type);
            }
            else
                if (_groupType == InstrumentGroupType.Position)
            {
                return _name == AllPositions;
            }
            return false;
        }

        public void AddInstrument(InstrumentData instrument)
        {
            _instrumentList.Add(instrument);
        }

        /// <summary>
        /// Chooses the instruments to show from the view state. The Exchange and Sector views show
        /// the full list only for top-level groups, or for groups with an exchange or a sector id
        /// respectively, and an empty list otherwise; CFD groups in the Exchange view go through
        /// the CFD view first. The result wraps the chosen list without copying it, so when the
        /// stored list is returned, later additions show through.
        /// </summary>
        public ReadOnlyCollection<InstrumentData> InstrumentList
        {
            get
            {
                InstrumentDataList resultingList;
                switch (_viewState)
                {
                    case InstrumentGroupViewState.Exchange:
                        // The CFD helper returns null both for non-CFD types and for CFD groups
                        // without an exchange whose type is neither IndexCfd nor CfdOnFutures, so
                        // the fallback below covers both cases.
                        resultingList = TryGetInstrumentsDataCfdsView();
                        if (resultingList == null)
                        {
                            if (IsTopLevel() || _exchangeId != GeneralGroupOffset)
                            {
                                resultingList = _instrumentList;
                            }
                            else
                            {
                                resultingList = new InstrumentDataList();
                            }
                        }
                        break;
                    case InstrumentGroupViewState.Sector:
                        if (IsTopLevel() || _sectorId != GeneralGroupOffset)
                        {
                            resultingList = _instrumentList;
                        }
                        else
                        {
                            resultingList = new InstrumentDataList();
                        }
                        break;
                    case InstrumentGroupViewState.Mixed:
                        // Helpers are tried in the order forex, CFD, stock, and the first non-null
                        // result wins, so a type with both Forex and CFD bits uses the forex view.
                        // A group with a sector id that no helper handles gets an empty list.
                        resultingList = TryGetInstrumentsDataForexMixedView();
                        if (resultingList == null)
                        {
                            resultingList = TryGetInstrumentsDataCfdsView();
                        }
                        if (resultingList == null)
                        {
                            resultingList = TryGetInstrumentsDataStocksMixedView();
                        }
                        if (resultingList == null && _sectorId == GeneralGroupOffset)
                        {
                            resultingList = _instrumentList;
                        }
                        if (resultingList == null)
                        {
                            resultingList = new InstrumentDataList();
                        }
                        break;
                    // Static, and any view state not listed above, shows the stored list
                    // unfiltered.
                    default:
                        resultingList = _instrumentList;
                        break;
                }
                return new ReadOnlyCollection<InstrumentData>(resultingList);
            }
        }

        /// <summary>
        /// Maps a category to its group name key. Categories without a case give an empty string,
        /// which matches none of the keys.
        /// </summary>
        public static string GetInstrumentGroupName(InstrumentCategory category)
        {
            switch (category)
            {
                case InstrumentCategory.CFD:
                    return Cfd;

                case InstrumentCategory.Stock:
                    return Stock;

                case InstrumentCategory.StockOption:
                    return StockOption;

                case InstrumentCategory.Forex:
                    return Forex;

                case InstrumentCategory.ForexExoticOptions:
                    return ForexExoticOptions;

                case InstrumentCategory.ForexVanillaOptions:
                    return ForexVanillaOptions;

                case InstrumentCategory.MutualFund:
                    return MutualFund;

                case InstrumentCategory.Future:
                    return Future;

                case InstrumentCategory.Bond:
                    return Bond;

                case InstrumentCategory.Index:
                    return Index;

                case InstrumentCategory.ContractOptions:
                    return ContractOptions;

                case InstrumentCategory.FuturesStrategy:
                    return FuturesStrategies;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Takes the id from the base data's IndicesId, along with name, trade region, collection
        /// and Uic. Null base data resets the group and marks the ids -1 and the name "-".
        /// _groupType is set on both paths because Reset clears it.
        /// </summary>
        private void Update(InstrumentGroupBaseData sbd, Communication.InstrumentTypes type, InstrumentGroupType groupType)
        {
            if (sbd != null)
            {
                _id = sbd.IndicesId;
                _name = sbd.Name;
                _tradeRegionId = sbd.TradeRegionId;
                _collectionId = sbd.CollectionId;
                _uic = sbd.Uic;
            }
            else
            {
                Reset();
                _id = -1;
                _name = "-";
                _tradeRegionId = -1;
                _collectionId = -1;
                _uic = -1;
            }
            _groupType = groupType;
        }

        /// <summary>
        /// Raised through the SafeInvoke extension with empty event args.
        /// </summary>
        private void OnInstrumentListChanged()
        {
            InstrumentListChanged.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Maps flag-valued instrument types to one private code; the first matching test wins, so
        /// order matters. The ForexExoticOptions test accepts any value whose bits all lie within
        /// that flag set. It and the exact matches for ForexSpotOTCOptionEU and ForexForward run
        /// before the any-bit Forex test. Later tests are any-bit matches, so Stock | Index gives
        /// Shares. Unmatched values give None, which adds no type bits to the id.
        /// </summary>
        private static InstrumentGroupInstrumentTypes GetInstrumentGroupInstrumentTypes(Communication.InstrumentTypes instrumentTypes)
        {
            // Zero must be caught first: 0 passes the subset test below and would otherwise map to
            // ForexExoticOptions.
            if (instrumentTypes == 0)
            {
                return InstrumentGroupInstrumentTypes.None;
            }

            if ((instrumentTypes & Communication.InstrumentTypes.ForexExoticOptions) == instrumentTypes)
            {
                return InstrumentGroupInstrumentTypes.ForexExoticOptions;
            }

            if (instrumentTypes == Communication.InstrumentTypes.ForexSpotOTCOptionEU)
            {
                return InstrumentGroupInstrumentTypes.ForexSpotOTCOptionEU;
            }

            if (instrumentTypes == Communication.InstrumentTypes.ForexForward)
            {
                return InstrumentGroupInstrumentTypes.ForexForward;
            }

            if ((instrumentTypes & Communication.InstrumentTypes.Forex) != 0)
            {
                return InstrumentGroupInstrumentTypes.ForexAll;
            }

            // Cfd, IndexCfd and CfdOnFutures need exact matches before the any-bit CfdCfdOnFutures
            // test, which would otherwise claim any of them that share its bits.
            if (instrumentTypes == Communication.InstrumentTypes.Cfd)
            {
                return InstrumentGroupInstrumentTypes.Cfd;
            }

            if (instrumentTypes == Communication.InstrumentTypes.IndexCfd)
            {
                return InstrumentGroupInstrumentTypes.IndexCfd;
            }

            if (instrumentTypes == Communication.InstrumentTypes.CfdOnFutures)
            {
                return InstrumentGroupInstrumentTypes.CfdOnFutures;
            }

            if ((instrumentTypes & Communication.InstrumentTypes.CfdCfdOnFutures) != 0)
            {
                return InstrumentGroupInstrumentTypes.CfdCfdOnFutures;
            }

            if ((instrumentTypes & Communication.InstrumentTypes.Stock) != 0)
            {
                return InstrumentGroupInstrumentTypes.Shares;
            }

            if ((instrumentTypes & Communication.InstrumentTypes.Index) != 0)
            {
                return InstrumentGroupInstrumentTypes.Indices;
            }

            if ((instrumentTypes & Communication.InstrumentTypes.InvestmentFund) != 0)
            {
                return InstrumentGroupInstrumentTypes.MutualFunds;
            }

            if ((instrumentTypes & Communication.InstrumentTypes.Bond) != 0)
            {
                return InstrumentGroupInstrumentTypes.Bonds;
            }

            if ((instrumentTypes & Communication.InstrumentTypes.FuturesOption) != 0)
            {
                return InstrumentGroupInstrumentTypes.FutureOptions;
            }

            if ((instrumentTypes & Communication.InstrumentTypes.ContractFutures) != 0)
            {
                return InstrumentGroupInstrumentTypes.ContractFutures;
            }

            if ((instrumentTypes & Communication.InstrumentTypes.StockOption) != 0)
            {
                return InstrumentGroupInstrumentTypes.StockOptions;
            }

            if ((instrumentTypes & Communication.InstrumentTypes.StockIndexOption) != 0)
            {
                return InstrumentGroupInstrumentTypes.StockIndexOptions;
            }

            if ((instrumentTypes & Communication.InstrumentTypes.FuturesStrategy) != 0)
            {
                return InstrumentGroupInstrumentTypes.FutureStrategies;
            }

            return InstrumentGroupInstrumentTypes.None;
        }

        /// <summary>
        /// Only exact matches are mapped. A combination of sub type flags, or any other sub type,
        /// gives None and adds no sub type bits.
        /// </summary>
        private static InstrumentGroupInstrumentSubTypes GetInstrumentGroupInstrumentSubTypes(InstrumentSubTypes instrumentSubTypes)
        {
            if (instrumentSubTypes == InstrumentSubTypes.None)
            {
                return InstrumentGroupInstrumentSubTypes.None;
            }

            if (instrumentSubTypes == InstrumentSubTypes.CfdEtf)
            {
                return InstrumentGroupInstrumentSubTypes.Etf;
            }

            if (instrumentSubTypes == InstrumentSubTypes.ForexMetal)
            {
                return InstrumentGroupInstrumentSubTypes.ForexMetal;
            }

            if (instrumentSubTypes == InstrumentSubTypes.Warrants)
            {
                return InstrumentGroupInstrumentSubTypes.Warrant;
            }

            if (instrumentSubTypes == InstrumentSubTypes.CfdOnForexFutures)
            {
                return InstrumentGroupInstrumentSubTypes.CfdOnForexFutures;
            }

            if (instrumentSubTypes == InstrumentSubTypes.CfdOnInterestRatesOrBonds)
            {
                return InstrumentGroupInstrumentSubTypes.CfdOnInterestRatesOrBonds;
            }

            if (instrumentSubTypes == InstrumentSubTypes.CfdOnCommoditiesOrStockIndicesOrFutures)
            {
                return InstrumentGroupInstrumentSubTypes.CfdOnFuturesStockIndices;
            }

            return InstrumentGroupInstrumentSubTypes.None;
        }

        /// <summary>
        /// Forex part of the Mixed view. It returns null when the type has no Forex bit, so the
        /// next helper runs. With a sector id, metals are left out; a top-level ForexMetal group
        /// keeps only metals; any other forex group returns the stored list itself.
        /// </summary>
        private InstrumentDataList TryGetInstrumentsDataForexMixedView()
        {
            bool isForexType = (_type & Communication.InstrumentTypes.Forex) != 0;

            if (isForexType)
            {
                InstrumentDataList resultingList;

                if (_sectorId != GeneralGroupOffset) // this is a child view.
                {
                    resultingList = new InstrumentDataList();
                    foreach (InstrumentData instrumentData in _instrumentList)
                    {
                        if (instrumentData.SubType != InstrumentSubTypes.ForexMetal)
                        {
                            resultingList.Add(instrumentData);
                        }
                    }
                }
                else // this is a top level view
                {
                    if (_subType == InstrumentSubTypes.ForexMetal)
                    {
                        resultingList = new InstrumentDataList();
                        foreach (InstrumentData instrumentData in _instrumentList)
                        {
                            if (instrumentData.SubType == InstrumentSubTypes.ForexMetal)
                            {
                                resultingList.Add(instrumentData);
                            }
                        }
                    }
                    else
                    {
                        resultingList = _instrumentList;
                    }
                }
                return resultingList;
            }
            return null;
        }


        /// <summary>
        /// CFD part of the Exchange and Mixed views, for types with any CfdCfdOnFutures bit;
        /// non-CFD types give null. Without an exchange, IndexCfd and CfdOnFutures groups keep only
        /// instruments of exactly their type, and a Mixed CfdEtf group returns the stored list. Any
        /// other case leaves the result null, so the caller falls back.
        /// </summary>
        private InstrumentDataList TryGetInstrumentsDataCfdsView()
        {
            bool isCfdType =
                (_type & Communication.InstrumentTypes.CfdCfdOnFutures) != 0;

            if (isCfdType)
            {
                InstrumentDataList resultingList = null;

                if (_exchangeId != GeneralGroupOffset)
                {
                    resultingList = new InstrumentDataList();
                    // Because && binds tighter than ||, the test below passes in three cases.
                    // Traced by group: a non-Mixed group without the CfdEtf sub type keeps every
                    // remaining CFD. A Mixed group without it keeps only instruments lacking the
                    // CfdEtf, CfdEtc and CfdOnShares bits. A Mixed CfdEtf group keeps all, and a
                    // non-Mixed CfdEtf group keeps none.
                    foreach (InstrumentData instrumentData in _instrumentList)
                    {
                        // index cfd or cfd on future must not be put to cfd exchange group.
                        if (instrumentData.InstrumentTypes != Communication.InstrumentTypes.IndexCfd &&
                            instrumentData.InstrumentTypes != Communication.InstrumentTypes.CfdOnFutures)
                        {
                            // only other cfds should be listed.
                            // one exception: in mixed mode cfd etf should not be listed separatelly as it would be a duplicate of the top level.
                            if ((_subType != InstrumentSubTypes.CfdEtf &&
                                (instrumentData.SubType & InstrumentSubTypes.CfdEtf) == 0 &&
                                (instrumentData.SubType & InstrumentSubTypes.CfdEtc) == 0 &&
                                (instrumentData.SubType & InstrumentSubTypes.CfdOnShares) == 0) ||
                                (_viewState == InstrumentGroupViewState.Mixed && _subType == InstrumentSubTypes.CfdEtf) ||
                                (_viewState != InstrumentGroupViewState.Mixed && _subType != InstrumentSubTypes.CfdEtf) &&
                                ((instrumentData.SubType & InstrumentSubTypes.CfdEtf) != 0 ||
                                (instrumentData.SubType & InstrumentSubTypes.CfdEtc) != 0 ||
                                (instrumentData.SubType & InstrumentSubTypes.CfdOnShares) != 0))
                            {
                                resultingList.Add(instrumentData);
                            }
                        }
                    }
                }
                else
                {
                    if (_type == Communication.InstrumentTypes.IndexCfd)
                    {
                        resultingList = new InstrumentDataList();
                        foreach (InstrumentData instrumentData in _instrumentList)
                        {
                            if (instrumentData.InstrumentTypes == Communication.InstrumentTypes.IndexCfd)
                            {
                                resultingList.Add(instrumentData);
                            }
                        }
                    }
                    else if (_type == Communication.InstrumentTypes.CfdOnFutures)
                    {
                        resultingList = new InstrumentDataList();
                        foreach (InstrumentData instrumentData in _instrumentList)
                        {
                            if (instrumentData.InstrumentTypes == Communication.InstrumentTypes.CfdOnFutures)
                            {
                                resultingList.Add(instrumentData);
                            }
                        }
                    }
                    else if (_viewState == InstrumentGroupViewState.Mixed && _subType == InstrumentSubTypes.CfdEtf)
                    {
                        // this is a top-level CFD with a sub type for the "Mixed" view.
                        resultingList = _instrumentList;
                    }
                }
                return resultingList;
            }
            return null;
        }

        /// <summary>
        /// Stock part of the Mixed view, for types with a Stock bit or exactly Index; other types
        /// give null. With an exchange id, index instruments are dropped. A CfdEtf group then keeps
        /// only instruments with a CfdEtf, CfdEtc or CfdOnShares bit, and any other group keeps
        /// only those without, so the two split the rest. Without an exchange, an Index group keeps
        /// only Index instruments and any other group returns the stored list.
        /// </summary>
        private InstrumentDataList TryGetInstrumentsDataStocksMixedView()
        {
            bool isStockType =
                (_type & Communication.InstrumentTypes.Stock) != 0 ||
                _type == Communication.InstrumentTypes.Index;

            if (isStockType)
            {
                InstrumentDataList resultingList;

                if (_exchangeId != GeneralGroupOffset)
                {
                    resultingList = new InstrumentDataList();
                    foreach (InstrumentData instrumentData in _instrumentList)
                    {
                        // Indices should not be put to stocks exchange groups.
                        if (instrumentData.InstrumentTypes != Communication.InstrumentTypes.Index)
                        {
                            // only non ETF should be listed. Except for mixed mode with ETF set.
                            if ((_subType != InstrumentSubTypes.CfdEtf &&
                                (instrumentData.SubType & InstrumentSubTypes.CfdEtf) == 0 &&
                                (instrumentData.SubType & InstrumentSubTypes.CfdEtc) == 0 &&
                                (instrumentData.SubType & InstrumentSubTypes.CfdOnShares) == 0) ||
                                (_subType == InstrumentSubTypes.CfdEtf &&
                                ((instrumentData.SubType & InstrumentSubTypes.CfdEtf) != 0 ||
                                (instrumentData.SubType & InstrumentSubTypes.CfdEtc) != 0 ||
                                (instrumentData.SubType & InstrumentSubTypes.CfdOnShares) != 0)))
                            {
                                resultingList.Add(instrumentData);
                            }
                        }
                    }
                }
                else
                {
                    if (_type == Communication.InstrumentTypes.Index)
                    {
                        resultingList = new InstrumentDataList();
                        foreach (InstrumentData instrumentData in _instrumentList)
                        {
                            if (instrumentData.InstrumentTypes == Communication.InstrumentTypes.Index)
                            {
                                resultingList.Add(instrumentData);
                            }
                        }
                    }
                    else
                    {
                        resultingList = _instrumentList;
                    }
                }
                return resultingList;
            }
            return null;
        }

        #region Equality

        /// <summary>
        /// Delegates to object.Equals. Two nulls are equal and one null is unequal; otherwise the
        /// virtual Equals is called.
        /// </summary>
        public static bool operator ==(InstrumentGroup lhs, InstrumentGroup rhs)
        {
            return Equals(lhs, rhs);
        }

        public static bool operator !=(InstrumentGroup lhs, InstrumentGroup rhs)
        {
            return !(lhs == rhs);
        }

        #endregion Equality

        #region Overrides from System.Object

        public override bool Equals(object obj)
        {
            InstrumentGroup ig = obj as InstrumentGroup;
            return Equals(ig);
        }

        #endregion Overrides from System.Object

        #region Implementation of IEquatable<IEqualityComparable>

        public bool Equals(InstrumentGroup other)
        {
            // The overloaded == reaches object.Equals with one null side, so it returns false
            // without recursing into this method.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Groups with matching ids are equal whatever their names, types or lists. Every
            // non-General group built from null base data has id -1, so all such groups equal one
            // another and Unknown.
            return _id == other._id;
        }

        #endregion Implementation of IEquatable<IEqualityComparable>

        #region Overrides from System.Object

        /// <summary>
        /// Hashes the id alone, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        #endregion Overrides from System.Object

        #region Implementation of IComparable

        /// <summary>
        /// An argument that is not an InstrumentGroup becomes null, and the call returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            InstrumentGroup other = obj as InstrumentGroup;

            return CompareTo(other);
        }

        #endregion Implementation of IComparable

        #region Implementation of IComparable<IComparable>

        /// <summary>
        /// Orders by group type value, then ordinal name, then id difference, then the difference
        /// of the categories from InstrumentData.GetInstrumentCategory. Two groups equal under
        /// Equals can still compare non-zero if their group types or names differ.
        /// </summary>
        public int CompareTo(InstrumentGroup other)
        {
            if (other == null)
            {
                return 1;
            }

            int result;

            result = (int)(_groupType) - (int)(other._groupType);
            if (result != 0)
            {
                return result;
            }

            result = string.CompareOrdinal(_name, other._name);
            if (result != 0)
            {
                return result;
            }

            result = _id - other._id;
            if (result != 0)
            {
                return result;
            }

            return InstrumentData.GetInstrumentCategory(_type) - InstrumentData.GetInstrumentCategory(other._type);
        }

        #endregion Implementation of IComparable<IComparable>

        /// <summary>
        /// Wraps this group and the filter in a new InstrumentPersistData on each call.
        /// </summary>
        public InstrumentPersistData GetPersistData(InstrumentOptions filter)
        {
            return new InstrumentPersistData(this, filter);
        }
    }
}
