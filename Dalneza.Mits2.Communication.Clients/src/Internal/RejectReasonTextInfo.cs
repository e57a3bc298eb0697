/*
 * Holds reject reason texts read from data rows, list types that look items up by key, helpers for
 * comparing doubles, and a copyable record of instrument reference data. RejectReasonTextList
 * always searches its items one by one. IndexedListBase also searches one by one until a list of
 * more than ten items changes read-only state, at which point it builds a key dictionary that Find
 * uses from then on. InstrumentBaseData starts with sentinel values such as -1 and empty strings.
 * Its copy constructor gives the copy its own lists and support objects, and several of its
 * members are built on first read.
 */
using System;
using System.Diagnostics;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    [DebuggerDisplay("{Reason}")]
    public sealed class RejectReasonTextInfo
    {
        /// <summary>
        /// The fallbacks given to SafeGetValue are -1 for the reason, which is cast to RejectReason
        /// even if no member has that value, and an empty string for the text.
        /// </summary>
        public RejectReasonTextInfo(IDataRow row)
        {
            Reason = (RejectReason)DataHelper.SafeGetValue(row, "RejectReasonID", -1);
            Text = DataHelper.SafeGetValue(row, "Text", "");
        }

        public RejectReason Reason { get; private set; }

        public string Text { get; private set; }
    }

    /// <summary>
    /// A list of reject reason texts that can hand out a read-only copy and find an entry by
    /// reason.
    /// </summary>
    public sealed class RejectReasonTextList : ListBase<RejectReasonTextInfo>
    {
        public RejectReasonTextList() {}

        public RejectReasonTextList(int capacity) : base(capacity) {}

        public RejectReasonTextList(System.Collections.Generic.IEnumerable<RejectReasonTextInfo> source) : base(source) {}

        /// <summary>
        /// Returns this list if it is already read-only; otherwise it puts the same items into a
        /// new list and makes only that new list read-only, so this list stays writable.
        /// </summary>
        public RejectReasonTextList AsReadOnly()
        {
            if (IsReadOnly)
                return this;
            var ret = new RejectReasonTextList(this);
            ret.MakeReadOnly();
            return ret;
        }

        /// <summary>
        /// A linear search that returns the first item whose reason matches, or null if none does.
        /// </summary>
        public RejectReasonTextInfo Find(RejectReason reason)
        {
            return InnerList.Find(rrti => rrti.Reason == reason);
        }
    }

    /// <summary>
    /// A base for lists whose items carry a key; Find scans the items until the list holds more
    /// than ten items and its read-only state changes, after which a dictionary answers lookups.
    /// </summary>
    [System.Serializable]
    [DebuggerDisplay("Count = {Count}")]
    public abstract class IndexedListBase<TKey, TItem> : ListBase<TItem>
    {
        /// <summary>
        /// Lists of ten items or fewer never get a dictionary; with eleven or more, the read-only
        /// change builds one.
        /// </summary>
        private const int EnableDictionaryLimit = 10;
        /// <summary>
        /// When this is null, Find scans InnerList; only OnReadOnlyChanged sets it, and it is set
        /// back to null when two items share a key.
        /// </summary>
        private System.Collections.Generic.Dictionary<TKey, TItem> _lookupDictionary;

        /// <summary>
        /// Derived types return each item's key; an item whose key equals default(TKey) is never
        /// indexed and can never be found.
        /// </summary>
        protected abstract TKey GetKey(TItem item);

        protected IndexedListBase()
        {}
        protected IndexedListBase(int capacity) : base(capacity) {}
        protected IndexedListBase(System.Collections.Generic.IEnumerable<TItem> range) : base(range) {}
        protected IndexedListBase(System.Collections.Generic.List<TItem> source, bool takeOwnership) : base(source, takeOwnership) {}

        /// <summary>
        /// A key equal to default(TKey), such as 0 for int or null for string, returns
        /// default(TItem) at once without searching.
        /// </summary>
        public TItem Find(TKey key)
        {
            if (System.Collections.Generic.EqualityComparer<TKey>.Default.Equals(key, default(TKey)))
                return default(TItem);

            if (_lookupDictionary == null)
            {
                // With no dictionary, duplicate keys are allowed and the earliest item with the
                // key wins.
                return InnerList.Find(i => System.Collections.Generic.EqualityComparer<TKey>.Default.Equals(key, GetKey(i)));
            }
            // A key that is not in the dictionary leaves item at default(TItem), and that default
            // is returned.
            TItem item;
            _lookupDictionary.TryGetValue(key, out item);
            return item;
        }

        /// <summary>
        /// Runs the base handling first, then indexes the items when there are more than ten,
        /// skipping items whose key is the default. A repeated key stops the loop and throws away
        /// the whole dictionary. For example, 12 items with distinct keys give a dictionary of 12
        /// entries, while 12 items whose keys include 7 twice give none.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            if (InnerList.Count > EnableDictionaryLimit)
            {
                bool error = false;
                _lookupDictionary = new System.Collections.Generic.Dictionary<TKey, TItem>();
                foreach (TItem item in InnerList)
                {
                    TKey key = GetKey(item);
                    if (!System.Collections.Generic.EqualityComparer<TKey>.Default.Equals(key, default(TKey)))
                    {
                        if (_lookupDictionary.ContainsKey(key))
                        {
                            error = true;
                            break;
                        }
                        _lookupDictionary.Add(key, item);
                    }
                }
                // Throwing away the partial dictionary stops Find from seeing only the items
                // indexed before the duplicate; scanning then still returns the first match.
                if (error)
                    _lookupDictionary = null;
            }
        }
    }

    /// <summary>
    /// Two ways to compare doubles: by how many representable values lie between them, and by
    /// inequality that treats two NaNs as equal.
    /// </summary>
    internal static class MathHelper
    {
        /// <summary>
        /// This is 2^-52, the gap between 1.0 and the next larger double.
        /// </summary>
        public const double MachineEpsilon = 2.220446049250313E-16;

        /// <summary>
        /// Returns true when a and b are at most maxUlps representable doubles apart. For example,
        /// 1.0 and the next double above it are 1 apart, so maxUlps 0 gives false and maxUlps 1
        /// gives true.
        /// </summary>
        public static bool AlmostEqual2(double a, double b, int maxUlps)
        {
            // A negative tolerance is rejected before any comparison is made.
            if (maxUlps < 0)
                throw new System.ArgumentOutOfRangeException("maxUpls", "Parameter must be non-negative");

            // NaN never matches anything, not even another NaN.
            if (double.IsNaN(a) || double.IsNaN(b))
            {
                return false;
            }

            // An infinity matches only the same infinity; by bit distance alone, infinity and the
            // largest finite double are just 1 apart.
            if (double.IsInfinity(a) || double.IsInfinity(b))
                return a == b;

            // Make aInt and bInt lexicographically ordered as a two's-complement int
            long aInt = BitConverter.DoubleToInt64Bits(a);
            // For a negative double the sign bit makes the long negative while the other bits hold
            // the magnitude, so long.MinValue - aInt gives minus that magnitude. Then -1.0 maps to
            // the negation of 1.0's pattern, and -0.0, whose bits equal long.MinValue, maps to 0
            // just like +0.0.
            if (aInt < 0)
                aInt = long.MinValue - aInt;
            long bInt = BitConverter.DoubleToInt64Bits(b);
            if (bInt < 0)
                bInt = long.MinValue - bInt;

            long ulps = aInt - bInt;
            // Math.Abs throws OverflowException on long.MinValue, so this difference returns false
            // first.
            if (ulps == long.MinValue)
                return false;
            long ulpsAbs = System.Math.Abs(ulps);
            if (ulpsAbs <= maxUlps)
                return true;
            return false;
        }

        /// <summary>
        /// Meant for comparing doubles like old ones and new ones in property setters.
        /// Will return true if one of the values is Nan but the other isn't for instance.
        /// </summary>
        public static bool DoublesDiffer(double v1, double v2)
        {
            // For example, 1.0 and 2.0 differ; NaN and NaN do not; NaN and 1.0 do, because NaN !=
            // 1.0 is true; 0.0 and -0.0 do not, because they compare equal.
            return (v1 != v2 && !(double.IsNaN(v1) && double.IsNaN(v2)));
        }
    }

    /// <summary>
    /// Settable reference data for one instrument; the parameterless constructor fills in sentinel
    /// values, and the copy constructor builds a copy with its own lists and support objects.
    /// </summary>
    public sealed class InstrumentBaseData
    {
        #region Instance variables

        private string _description = string.Empty;
        private DurationTypeSupport _durationTypeSupport;
        private OrderTypeSupport _orderTypeSupport;
        private OrderRelationTypesSupport _orderRelationTypesSupport;
        private IStrategyDefinition _underlyingLegs;
        #endregion

        #region Constructors

        /// <summary>
        /// Uses -1 for unset ids, empty strings for text, DateTime.MinValue for dates, 0 for the
        /// flag types and 1.0 for FigureSize. AmountValueFormatSupport is created here because its
        /// getter, unlike those of the other support objects, does not create one on demand.
        /// </summary>
        public InstrumentBaseData()
        {
            Uic = -1;
            Symbol = string.Empty;
            InstrumentTypes = 0;
            LegalTradeTypes = 0;
            ExchangeId = -1;
            SectorId = -1;
            Country = string.Empty;
            CurrencyCode = string.Empty;
            FigureSize = 1.0;
            LotSizeType = LotSizeType.NotUsed;
            ExpiryDate = DateTime.MinValue;
            LotSizeText = string.Empty;
            NoticeDate = DateTime.MinValue;
            TickSizeSchemeId = -1;
            ForexOptionStrategyTypes = 0;
            InstrumentSubType = 0;
            ContinuousUic = -1;
            TradingUnitsPlural = string.Empty;
            IsinCode = string.Empty;
            OptionRootId = -1;
            GroupRootId = -1;
            IsGroupRootIdValid = false;
            UnderlyingSymbol = string.Empty;
            BaseInstrumentUic = -1;
            BaseInstrumentType = 0;
            RelatedInstrumentTypes = 0;
            RelatedTradableInstrumentTypes = 0;
            StrategyDefinitionId = -1;
            AmountValueFormatSupport = new AmountValueFormatSupport();
            // AaopInfo stays null until InstantiateAaopInfo or the copy constructor sets it.
            AaopInfo = null;
            CanParticipateInMultiLegOrder = 0;
            PriceCurrencyDisplayName = string.Empty;
        }

        /// <summary>
        /// Copies scalars and strings directly, and builds new list instances and new support
        /// objects through their copy constructors. _underlyingLegs is not copied; the copy
        /// rebuilds it from its copied leg lists the first time it is read.
        /// </summary>
        public InstrumentBaseData(InstrumentBaseData source)
        {
            Uic = source.Uic;
            Symbol = source.Symbol;
            IsInMits = source.IsInMits;
            InstrumentTypes = source.InstrumentTypes;
            LegalTradeTypes = source.LegalTradeTypes;
            _description = source._description;
            ExchangeId = source.ExchangeId;
            SectorId = source.SectorId;
            Country = source.Country;
            CurrencyCode = source.CurrencyCode;
            Decimals = source.Decimals;
            DisplayDecimals = source.DisplayDecimals;
            TickSize = source.TickSize;
            UnderlyingTickSize = source.UnderlyingTickSize;
            AllowDecimalPips = source.AllowDecimalPips;
            FigureSize = source.FigureSize;
            LotSizeType = source.LotSizeType;
            LotSize = source.LotSize;
            MinimumLotSize = source.MinimumLotSize;
            MinimumOrderValue = source.MinimumOrderValue;
            MaximumOrderAmount = source.MaximumOrderAmount;
            ExpiryDate = source.ExpiryDate;
            LotSizeText = source.LotSizeText;
            SpecialFuturesFormat = source.SpecialFuturesFormat;
            NoticeDate = source.NoticeDate;
            PitTraded = source.PitTraded;
            TickSizeSchemeId = source.TickSizeSchemeId;
            ForexOptionStrategyTypes = source.ForexOptionStrategyTypes;
            InstrumentSubType = source.InstrumentSubType;
            BaseInstrumentUic = source.BaseInstrumentUic;
            BaseInstrumentType = source.BaseInstrumentType;
            RelatedInstrumentTypes = source.RelatedInstrumentTypes;
            RelatedTradableInstrumentTypes = source.RelatedTradableInstrumentTypes;
            ContinuousUic = source.ContinuousUic;
            PriceCurrencyDisplayName = source.PriceCurrencyDisplayName;
            TradingUnitsPlural = source.TradingUnitsPlural;
            CfdShortTradeDisabled = source.CfdShortTradeDisabled;
            // Reading source.OrderTypeSupport, DurationTypeSupport or OrderRelationTypesSupport
            // creates an empty instance on source when its field is null, so these three checks
            // always find an object; only AmountValueFormatSupport can be null here.
            OrderTypeSupport = source.OrderTypeSupport != null ? new OrderTypeSupport(source.OrderTypeSupport) : null;
            DurationTypeSupport = source.DurationTypeSupport != null ? new DurationTypeSupport(source.DurationTypeSupport) : null;
            AmountValueFormatSupport = source.AmountValueFormatSupport != null ? new AmountValueFormatSupport(source.AmountValueFormatSupport) : null;
            OrderRelationTypesSupport = source.OrderRelationTypesSupport != null ? new OrderRelationTypesSupport(source.OrderRelationTypesSupport) : null;
            IsinCode = source.IsinCode;
            HasResearchData = source.HasResearchData;
            OptionRootIds = source.OptionRootIds != null ? new System.Collections.Generic.List<int>(source.OptionRootIds) : null;
            OptionRootId = source.OptionRootId; 
            GroupRootId = source.GroupRootId;
            IsGroupRootIdValid = source.IsGroupRootIdValid;
            UnderlyingSymbol = source.UnderlyingSymbol;
            ContractSize = source.ContractSize;
            StrikeTickSize = source.StrikeTickSize;
            ExerciseStyle = source.ExerciseStyle;
            SettlementStyle = source.SettlementStyle;
            FuturesStrategyUics = (source.FuturesStrategyUics != null) ? new System.Collections.Generic.List<int>(source.FuturesStrategyUics) : null;
            StrategyDefinitionId = source.StrategyDefinitionId;
            UnderlyingLegUics = (source.UnderlyingLegUics != null) ? new System.Collections.Generic.List<int>(source.UnderlyingLegUics) : null;
            UnderlyingLegTypes = (source.UnderlyingLegTypes != null) ? new System.Collections.Generic.List<int>(source.UnderlyingLegTypes) : null;
            UnderlyingLegNumbers = (source.UnderlyingLegNumbers != null) ? new System.Collections.Generic.List<int>(source.UnderlyingLegNumbers) : null;
            UnderlyingLegQuantities = (source.UnderlyingLegQuantities != null) ? new System.Collections.Generic.List<int>(source.UnderlyingLegQuantities) : null;
            UnderlyingLegBuySells = (source.UnderlyingLegBuySells != null) ? new System.Collections.Generic.List<string>(source.UnderlyingLegBuySells) : null;
            // AaopInfo is rebuilt from its two values, so the copy holds its own instance.
            if (source.AaopInfo == null)
            {
                AaopInfo = null;
            }
            else
            {
                AaopInfo = new AaopInfo(source.AaopInfo.YearlyExpensePercent,source.AaopInfo.TrailingCommission);
            }
            CanParticipateInMultiLegOrder = source.CanParticipateInMultiLegOrder;
        }

        #endregion

        #region Properties

        public int Uic { get; set; }

        public string Symbol { get; set; }

        public bool IsInMits { get; set; }

        public InstrumentTypes InstrumentTypes { get; set; }

        public InstrumentTypes LegalTradeTypes { get; set; }

        public int ExchangeId { get; set; }

        public int SectorId { get; set; }

        public string Country { get; set; }

        public string CurrencyCode { get; set; }

        public int Decimals { get; set; }

        public int? DisplayDecimals { get; set; }

        public double TickSize { get; set; }

        public double UnderlyingTickSize { get; set; }

        public bool AllowDecimalPips { get; set; }

        public string PriceCurrencyDisplayName { get; set; }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public System.Collections.Generic.List<string> Keywords { get; set; }

        public bool ForexVanillaOptionAllowDecimalPips { get; set; }

        public double FigureSize { get; set; }

        public LotSizeType LotSizeType { get; set; }

        public double LotSize { get; set; }

        public double MinimumLotSize { get; set; }

        public double MinimumOrderValue { get; set; }

        public double MinimumCommissionOrderValue { get; set; }

        public double MaximumOrderAmount { get; set; }

        public DateTime LastTradingDate { get; set; }

        public DateTime ExpiryDate { get; set; }

        public string LotSizeText { get; set; }

        public bool SpecialFuturesFormat { get; set; }

        public DateTime NoticeDate { get; set; }

        public bool PitTraded { get; set; }

        public int TickSizeSchemeId { get; set; }

        public ForexOptionStrategyTypes ForexOptionStrategyTypes { get; set; }

        public InstrumentSubTypes InstrumentSubType { get; set; }

        public int BaseInstrumentUic { get; set; }

        public InstrumentTypes BaseInstrumentType { get; set; }

        /// <summary>
        /// Tradable Instruments related to this instrument
        /// </summary>
        public Communication.InstrumentTypes RelatedInstrumentTypes { get; set; }

        /// <summary>
        /// Tradable Instruments related to this instrument that fit current criterias (exchange etc)
        /// </summary>
        public Communication.InstrumentTypes RelatedTradableInstrumentTypes { get; set; }

        public int ContinuousUic { get; set; }

        public string TradingUnitsPlural { get; set; }

        public bool CfdShortTradeDisabled { get; set; }

        /// <summary>
        /// When no value has been set, an empty instance is created on first read, so this getter
        /// never returns null.
        /// </summary>
        public OrderTypeSupport OrderTypeSupport
        {
            get { return _orderTypeSupport ?? (_orderTypeSupport = new OrderTypeSupport()); }
            private set { _orderTypeSupport = value; }
        }

        public DurationTypeSupport DurationTypeSupport
        {
            get { return _durationTypeSupport ?? (_durationTypeSupport = new DurationTypeSupport()); }
            private set { _durationTypeSupport = value; }
        }

        /// <summary>
        /// This property has no on-demand creation, so it is null when the copy constructor copied
        /// a null value.
        /// </summary>
        public AmountValueFormatSupport AmountValueFormatSupport { get; private set; }

        public OrderRelationTypesSupport OrderRelationTypesSupport
        {
            get { return _orderRelationTypesSupport ?? (_orderRelationTypesSupport = new OrderRelationTypesSupport()); }
            private set { _orderRelationTypesSupport = value; }
        }

        public string IsinCode { get; set; }

        public bool HasResearchData { get; set; }

        public System.Collections.Generic.List<int> OptionRootIds { get; set; }

        public System.Collections.Generic.List<ExpiryToTickSizeSchemeMapping> ExpiryTickSizeMappings { get; set; }

        public System.Collections.Generic.List<ExpiryToTickSizeSchemeMapping> ExpiryMultiLegTickSizeMappings { get; set; }

        public int OptionRootId { get; set; }

        public int GroupRootId { get; set; }

        public bool IsGroupRootIdValid { get; set; }

        public int CanParticipateInMultiLegOrder { get; set; }

        public string UnderlyingSymbol { get; set; }

        public double ContractSize { get; set; }

        public double StrikeTickSize { get; set; }

        public ContractOptionExerciseStyle ExerciseStyle { get; set; }

        public SettlementStyle SettlementStyle { get; set; }

        public System.Collections.Generic.List<int> FuturesStrategyUics { get; set; }

        public int StrategyDefinitionId { get; set; }

        public System.Collections.Generic.List<int> UnderlyingLegUics { get; set; }

        public System.Collections.Generic.List<int> UnderlyingLegTypes { get; set; }

        public System.Collections.Generic.List<int> UnderlyingLegNumbers { get; set; }

        public System.Collections.Generic.List<int> UnderlyingLegQuantities { get; set; }

        public System.Collections.Generic.List<string> UnderlyingLegBuySells { get; set; }

        /// <remarks>
        /// This is not essential data, but created on demand when accessed (making it <c>null</c> idempotent)
        /// </remarks>
        public IStrategyDefinition UnderlyingLegs
        {
            // The legs are built on first read, and only when UnderlyingLegNumbers is set; while
            // it is null the property returns null and tries again on every read.
            get
            {
                if (_underlyingLegs == null)
                {
                    if (UnderlyingLegNumbers != null)
                    {
                        try
                        {
                            // The definition is created from StrategyDefinitionId and then filled
                            // through IStrategyDefinitionCreator with the five leg lists.
                            _underlyingLegs = new StrategyDefinition(StrategyDefinitionId);
                            ((IStrategyDefinitionCreator)_underlyingLegs).CreateLegs(UnderlyingLegNumbers,
                                                                                     UnderlyingLegUics,
                                                                                     UnderlyingLegTypes,
                                                                                     UnderlyingLegQuantities,
                                                                                     UnderlyingLegBuySells);
                        }
                        catch (System.ArgumentNullException)
                        {
                            // We stick an empty strategy definition into here because we do not want to be caught again constantly
                            _underlyingLegs = StrategyDefinition.Empty;
                        }
                        catch (System.InvalidOperationException)
                        {
                            // We stick an empty strategy definition into here because we do not want to be caught again constantly
                            _underlyingLegs = StrategyDefinition.Empty;
                        }
                    }
                }
                // Once this field is set, including to StrategyDefinition.Empty after a failed
                // build, later changes to the leg lists no longer affect what is returned.
                return _underlyingLegs;
            }
        }

        public AaopInfo AaopInfo { get; private set; }
        #endregion

        /// <summary>
        /// Creates a default AaopInfo only when none exists, so an instance already set, for
        /// example by the copy constructor, is kept.
        /// </summary>
        public void InstantiateAaopInfo()
        {
            if (AaopInfo == null)
                AaopInfo = new AaopInfo();
        }
    }
}
