using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// One entry of the instrument cache: the record read from an instrument file (one record can
    /// give several entries, e.g. a stock and its CFD), the exchange, sector, tick size scheme and
    /// trading schedule it refers to, and what the tradable-instrument bitmask allows. Options are
    /// built from their option root and the option series reply. Copies made by the filtering
    /// constructors share the record and differ only in type or persist data.
    /// </summary>
    [DebuggerDisplay("{Symbol} ({Type}), Uic={Uic}")]
    public class InstrumentData : Instrument, IComparable<InstrumentData>
    {
        /// <summary>The entry returned when a look-up fails; IsValid is false.</summary>
        public static readonly InstrumentData NoInstrument = new InstrumentData();

        /// <summary>
        /// The single types GetPreferredInstrumentType picks from, best first, and the order
        /// GetInstrumentTypes lists the types of a mask in.
        /// </summary>
        private static readonly InstrumentTypes[] s_preferredTypes =
        {
            InstrumentTypes.ForexSpot, InstrumentTypes.ForexForward, InstrumentTypes.ForexSpotOTCOptionEU,
            InstrumentTypes.ForexKnockInOption, InstrumentTypes.ForexKnockOutOption, InstrumentTypes.ForexOneTouchOption,
            InstrumentTypes.ForexNoTouchOption, InstrumentTypes.ForexBinaryOption, InstrumentTypes.Shares, InstrumentTypes.ContractsForDifference,
            InstrumentTypes.CfdOnFutures, InstrumentTypes.ContractFutures, InstrumentTypes.FuturesStrategies, InstrumentTypes.FuturesOptions,
            InstrumentTypes.StockIndexOptions, InstrumentTypes.StockOptions, InstrumentTypes.MutualFunds, InstrumentTypes.Bonds,
            InstrumentTypes.Indices
        };

        // The single bits of InstrumentTypes the categories are made of.
        private const InstrumentTypes ForexTypes = InstrumentTypes.ForexSpot | InstrumentTypes.ForexForward;
        private const InstrumentTypes ForexVanillaOptionTypes = InstrumentTypes.ForexSpotOTCOptionEU;
        private const InstrumentTypes ForexExoticOptionTypes = InstrumentTypes.ForexKnockInOption | InstrumentTypes.ForexKnockOutOption | InstrumentTypes.ForexOneTouchOption | InstrumentTypes.ForexNoTouchOption | InstrumentTypes.ForexBinaryOption;
        private const InstrumentTypes ForexOptionTypes = ForexVanillaOptionTypes | ForexExoticOptionTypes;
        private const InstrumentTypes ContractOptionTypes = InstrumentTypes.FuturesOptions | InstrumentTypes.StockIndexOptions | InstrumentTypes.StockOptions;
        private const InstrumentTypes CfdTypes = InstrumentTypes.ContractsForDifference | InstrumentTypes.CfdOnFutures;
        private const double MaxForexAmount = 100000000000;
        private const double MaxUnitAmount = 1000000000;

        private readonly InstrumentBaseData _baseData;
        private readonly InstrumentTypes _instrumentTypes;
        private readonly InstrumentTypes _legalInstrumentTypes;
        private readonly InstrumentTypes _tradableInstrumentTypes;
        private readonly bool _isTradable;
        private readonly ExchangeData _exchange;
        private readonly SectorData _sector;
        private readonly ITickSizeScheme _tickSizeScheme;
        private readonly ITickSizeScheme _multiLegTickSizeScheme;
        private readonly TradingSchedule _tradingSchedule;
        private readonly ISharedInstrumentInfo _sharedInfo;
        private readonly int[] _continuousSeriesUics;
        private readonly bool _seriesTradable;
        private readonly IOptionInfo _optionInfo;
        private readonly InstrumentPersistData _persistData;

        #region Constructors

        private InstrumentData()
            : base(string.Empty, InstrumentTypes.None)
        {
        }

        /// <summary>
        /// An entry of the instrument cache built from a record of an instrument file.
        /// </summary>
        /// <param name="type">The types of this entry, a part of the record's types.</param>
        /// <param name="legalInstrumentTypes">The record's types the client may see.</param>
        /// <param name="tradableInstrumentTypes">The types the client may trade it as.</param>
        /// <param name="isTradable">What the tradable-instrument bitmask says.</param>
        public InstrumentData(string symbol, InstrumentTypes type, InstrumentBaseData baseData, InstrumentTypes legalInstrumentTypes,
            InstrumentTypes tradableInstrumentTypes, bool isTradable, ExchangeData exchange, SectorData sector, ITickSizeScheme tickSizeScheme,
            TradingSchedule tradingSchedule, ISharedInstrumentInfo sharedInfo)
            : this(symbol, type, baseData, legalInstrumentTypes, tradableInstrumentTypes, isTradable, exchange, sector, tickSizeScheme, tradingSchedule, sharedInfo, null, false)
        {
        }

        /// <summary>
        /// As above, for futures and CFDs on futures: the other instruments of the continuous
        /// series, earliest expiry first, and whether any of them is tradable.
        /// </summary>
        public InstrumentData(string symbol, InstrumentTypes type, InstrumentBaseData baseData, InstrumentTypes legalInstrumentTypes,
            InstrumentTypes tradableInstrumentTypes, bool isTradable, ExchangeData exchange, SectorData sector, ITickSizeScheme tickSizeScheme,
            TradingSchedule tradingSchedule, ISharedInstrumentInfo sharedInfo, ICollection<InstrumentBaseData> series, bool seriesTradable)
            : base(symbol, type)
        {
            if (baseData == null)
                throw new ArgumentNullException("baseData");
            _baseData = baseData;
            _instrumentTypes = type;
            _legalInstrumentTypes = legalInstrumentTypes;
            _tradableInstrumentTypes = tradableInstrumentTypes;
            _isTradable = isTradable;
            _exchange = exchange;
            _sector = sector;
            _tickSizeScheme = tickSizeScheme;
            _tradingSchedule = tradingSchedule;
            _sharedInfo = sharedInfo;
            _continuousSeriesUics = series == null ? null : series.Select(s => s.Uic).ToArray();
            _seriesTradable = seriesTradable;
        }

        /// <summary>
        /// A copy narrowed to the given type (which must be part of the source's types).
        /// </summary>
        public InstrumentData(InstrumentData source, InstrumentTypes type)
            : this(source, source._persistData, type)
        {
        }

        /// <summary>
        /// A copy that is persisted as a member of an instrument group.
        /// </summary>
        public InstrumentData(InstrumentData source, InstrumentPersistData persistData)
            : this(source, persistData, source.Type)
        {
        }

        public InstrumentData(InstrumentData source, InstrumentPersistData persistData, InstrumentTypes type)
            : base(source.Symbol, type)
        {
            _baseData = source._baseData;
            _instrumentTypes = source._instrumentTypes;
            _legalInstrumentTypes = source._legalInstrumentTypes;
            _tradableInstrumentTypes = source._tradableInstrumentTypes;
            _isTradable = source._isTradable;
            _exchange = source._exchange;
            _sector = source._sector;
            _tickSizeScheme = source._tickSizeScheme;
            _multiLegTickSizeScheme = source._multiLegTickSizeScheme;
            _tradingSchedule = source._tradingSchedule;
            _sharedInfo = source._sharedInfo;
            _continuousSeriesUics = source._continuousSeriesUics;
            _seriesTradable = source._seriesTradable;
            _optionInfo = source._optionInfo;
            _persistData = persistData;
        }

        /// <summary>
        /// One option of an option root, from the option series reply, with the tick size schemes
        /// of its expiry.
        /// </summary>
        public InstrumentData(InstrumentData optionRoot, IOptionInfo optionInfo, ITickSizeScheme tickSizeScheme, ITickSizeScheme multiLegTickSizeScheme)
            : base(optionInfo.Symbol, optionRoot.Type)
        {
            _baseData = optionRoot._baseData;
            _instrumentTypes = optionRoot._instrumentTypes;
            _legalInstrumentTypes = optionRoot._legalInstrumentTypes;
            _tradableInstrumentTypes = optionInfo.Tradable ? optionRoot._tradableInstrumentTypes : InstrumentTypes.None;
            _isTradable = optionRoot._isTradable && optionInfo.Tradable;
            _exchange = optionRoot._exchange;
            _sector = optionRoot._sector;
            _tickSizeScheme = tickSizeScheme ?? optionRoot._tickSizeScheme;
            _multiLegTickSizeScheme = multiLegTickSizeScheme;
            _tradingSchedule = optionRoot._tradingSchedule;
            _sharedInfo = optionRoot._sharedInfo;
            _optionInfo = optionInfo;
        }

        #endregion

        #region Identity

        public bool IsValid
        {
            get { return _baseData != null; }
        }

        public int Uic
        {
            get { return _optionInfo != null ? _optionInfo.Uic : _baseData == null ? -1 : _baseData.Uic; }
        }

        public int OptionRootId
        {
            get { return _baseData == null ? -1 : _baseData.OptionRootId; }
        }

        /// <summary>The option roots of this underlying, null when it has none.</summary>
        public List<int> OptionRootIds
        {
            get { return _baseData == null ? null : _baseData.OptionRootIds; }
        }

        public int GroupRootId
        {
            get { return _baseData == null || !_baseData.IsGroupRootIdValid ? -1 : _baseData.GroupRootId; }
        }

        /// <summary>All types of this entry; Type is narrower in filtered copies.</summary>
        public InstrumentTypes InstrumentTypes
        {
            get { return _instrumentTypes; }
        }

        /// <summary>The types of the record the client may see.</summary>
        public InstrumentTypes LegalInstrumentTypes
        {
            get { return _legalInstrumentTypes; }
        }

        /// <summary>The types the client may trade this entry as; none when it is not tradable.</summary>
        public InstrumentTypes TradableInstrumentTypes
        {
            get { return _tradableInstrumentTypes; }
        }

        public InstrumentSubTypes SubType
        {
            get { return _baseData == null ? InstrumentSubTypes.None : _baseData.InstrumentSubType; }
        }

        public InstrumentCategory InstrumentCategory
        {
            get
            {
                if (Type == InstrumentTypes.ContractFutures && Uic != -1 && Uic == ContinuousInstrumentUic)
                    return InstrumentCategory.ContinuousFuture;
                return GetInstrumentCategory(Type);
            }
        }

        /// <summary>The key under which settings and drag-and-drop keep this entry.</summary>
        public InstrumentPersistData GetPersistData()
        {
            return _persistData ?? InstrumentPersistData.CreateFromInstrumentData(this);
        }

        #endregion

        #region From the instrument file

        public string Description
        {
            get
            {
                if (_baseData == null)
                    return string.Empty;
                string description = _sharedInfo == null ? null : _sharedInfo.GetDescription(Uic, CultureInfo.CurrentUICulture);
                return string.IsNullOrEmpty(description) ? _baseData.Description : description;
            }
        }

        public bool IsInMits
        {
            get { return _baseData != null && _baseData.IsInMits; }
        }

        public string Country
        {
            get { return _baseData == null ? string.Empty : _baseData.Country; }
        }

        /// <summary>The currency prices are quoted in.</summary>
        public string Currency
        {
            get { return _baseData == null ? string.Empty : _baseData.CurrencyCode; }
        }

        public string CurrencyDisplayString
        {
            get { return _baseData == null || string.IsNullOrEmpty(_baseData.PriceCurrencyDisplayName) ? Currency : _baseData.PriceCurrencyDisplayName; }
        }

        public int Decimals
        {
            get { return _baseData == null ? 0 : _baseData.Decimals; }
        }

        /// <summary>The decimals shown; the record's DisplayDecimals, else Decimals.</summary>
        public int DisplayDecimals
        {
            get { return _baseData == null ? 0 : _baseData.DisplayDecimals ?? Decimals; }
        }

        /// <summary>The decimals of order prices: one more than Decimals when decimal pips are allowed.</summary>
        public int OrderDecimals
        {
            get { return Decimals + (AllowDecimalPips ? 1 : 0); }
        }

        /// <summary>The decimals of exchange (DMA) prices: enough for the order tick size.</summary>
        public int ShareDecimals
        {
            get
            {
                if (_baseData == null)
                    return 0;
                decimal tickSize = (decimal)GetTickSize();
                int decimals = 0;
                while (decimals < 10 && tickSize != decimal.Truncate(tickSize))
                {
                    tickSize *= 10;
                    decimals++;
                }
                return Math.Max(Decimals, decimals);
            }
        }

        public bool AllowDecimalPips
        {
            get { return _baseData != null && _baseData.AllowDecimalPips; }
        }

        public bool SpecialFuturesFormat
        {
            get { return _baseData != null && _baseData.SpecialFuturesFormat; }
        }

        public double FigureSize
        {
            get { return _baseData == null ? 1.0 : _baseData.FigureSize; }
        }

        public LotSizeType LotSizeType
        {
            get { return _baseData == null ? LotSizeType.NotUsed : _baseData.LotSizeType; }
        }

        public double LotSize
        {
            get { return _baseData == null ? 0 : _baseData.LotSize; }
        }

        public string LotSizeText
        {
            get { return _baseData == null ? string.Empty : _baseData.LotSizeText; }
        }

        public double MinimumLotSize
        {
            get { return _baseData == null ? 0 : _baseData.MinimumLotSize; }
        }

        public double MinimumOrderValue
        {
            get { return _baseData == null ? 0 : _baseData.MinimumOrderValue; }
        }

        public double MinimumCommissionOrderValue
        {
            get { return _baseData == null ? 0 : _baseData.MinimumCommissionOrderValue; }
        }

        /// <summary>NaN (no limit, as the trade validators read it) where the instrument's data gives none.</summary>
        public double MaximumOrderSize
        {
            get { return _baseData == null || _baseData.MaximumOrderAmount <= 0 ? double.NaN : _baseData.MaximumOrderAmount; }
        }

        /// <summary>The currency of MinimumOrderValue: the exchange's currency.</summary>
        public string MinimumOrderValueCurrency
        {
            get { return _exchange == null || string.IsNullOrEmpty(_exchange.Currency) ? Currency : _exchange.Currency; }
        }

        /// <summary>The largest amount that can be entered for this type.</summary>
        public double MaxAmount
        {
            get { return GetMaxAmount(Type); }
        }

        /// <summary>
        /// The currency amounts are traded in: the first currency of a forex cross (EUR of EURUSD),
        /// else the price currency.
        /// </summary>
        public string GetTradeCurrency()
        {
            if ((Type & (ForexTypes | InstrumentTypes.ForexSwap | ForexOptionTypes)) != InstrumentTypes.None && Symbol.Length >= 6)
                return Symbol.Substring(0, 3);
            return Currency;
        }

        public AmountInputFormat[] AmountValueFormats
        {
            get
            {
                AmountValueFormatSupport support = _baseData == null ? null : _baseData.AmountValueFormatSupport;
                return support == null ? AmountValueFormatSupport.DefaultAmountValueFormats : support.GetAmountValueFormats(Type);
            }
        }

        public bool SupportsAmountValueFormat(AmountInputFormat format)
        {
            return Array.IndexOf(AmountValueFormats, format) >= 0;
        }

        public DateTime ExpiryDate
        {
            get { return _optionInfo != null ? _optionInfo.Expiry.ActualDate : _baseData == null ? DateTime.MinValue : _baseData.ExpiryDate; }
        }

        public DateTime LastTradingDate
        {
            get { return _optionInfo != null ? _optionInfo.Expiry.LastTradingDate : _baseData == null ? DateTime.MinValue : _baseData.LastTradingDate; }
        }

        public DateTime NoticeDate
        {
            get { return _baseData == null ? DateTime.MinValue : _baseData.NoticeDate; }
        }

        public ForexOptionStrategyTypes ForexOptionStrategyTypes
        {
            get { return _baseData == null ? 0 : _baseData.ForexOptionStrategyTypes; }
        }

        public int BaseInstrumentUic
        {
            get { return _optionInfo != null ? _optionInfo.UnderlyingUic : _baseData == null ? -1 : _baseData.BaseInstrumentUic; }
        }

        public InstrumentTypes BaseInstrumentType
        {
            get { return _baseData == null ? InstrumentTypes.None : _baseData.BaseInstrumentType; }
        }

        /// <summary>Types of the instruments related to this one (underlyings, options, legs).</summary>
        public InstrumentTypes RelatedInstrumentTypes
        {
            get { return _baseData == null ? InstrumentTypes.None : _baseData.RelatedInstrumentTypes; }
        }

        public InstrumentTypes RelatedTradableInstrumentTypes
        {
            get { return _baseData == null ? InstrumentTypes.None : _baseData.RelatedTradableInstrumentTypes; }
        }

        public int ContinuousInstrumentUic
        {
            get { return _baseData == null ? -1 : _baseData.ContinuousUic; }
        }

        public bool IsShortTradeDisabled
        {
            get { return _baseData != null && _baseData.CfdShortTradeDisabled; }
        }

        public string IsinCode
        {
            get { return _baseData == null ? string.Empty : _baseData.IsinCode; }
        }

        public bool HasResearchData
        {
            get { return _baseData != null && _baseData.HasResearchData; }
        }

        public double ContractSize
        {
            get { return _baseData == null ? 0 : _baseData.ContractSize; }
        }

        public ContractOptionExerciseStyle ExerciseStyle
        {
            get { return _baseData == null ? default(ContractOptionExerciseStyle) : _baseData.ExerciseStyle; }
        }

        public SettlementStyle SettlementStyle
        {
            get { return _baseData == null ? default(SettlementStyle) : _baseData.SettlementStyle; }
        }

        public AaopInfo AaopInfo
        {
            get { return _baseData == null ? null : _baseData.AaopInfo; }
        }

        /// <summary>The legs of a strategy; null when the record has none.</summary>
        public IStrategyDefinition UnderlyingLegs
        {
            get { return _baseData == null ? null : _baseData.UnderlyingLegs; }
        }

        public bool HasUnderlyingLegs
        {
            get
            {
                IStrategyDefinition legs = UnderlyingLegs;
                return legs != null && legs.Legs != null && legs.Legs.Count > 0;
            }
        }

        /// <summary>True when the keyword list holds the word (case is ignored).</summary>
        public bool IsInKeywords(string keyword)
        {
            return _baseData != null && _baseData.Keywords != null && !string.IsNullOrEmpty(keyword)
                && _baseData.Keywords.Any(k => string.Equals(k, keyword, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The trading units in the given language, else as the record names them.</summary>
        public string GetTradingUnits(CultureInfo cultureInfo)
        {
            if (_baseData == null)
                return string.Empty;
            string units = _sharedInfo == null ? null : _sharedInfo.GetTradingUnits(_baseData.TradingUnitsPlural, cultureInfo);
            return string.IsNullOrEmpty(units) ? _baseData.TradingUnitsPlural : units;
        }

        #endregion

        #region Exchange, sector, schedule, series

        public ExchangeData Exchange
        {
            get { return _exchange; }
        }

        /// <summary>Forex is traded over the counter; its exchange record is not shown.</summary>
        public bool AreExchangeDataPublic
        {
            get { return _exchange != null && (Type & (ForexTypes | InstrumentTypes.ForexSwap | ForexOptionTypes)) == InstrumentTypes.None; }
        }

        public SectorData Sector
        {
            get { return _sector; }
        }

        public TradingSchedule TradingSchedule
        {
            get { return _tradingSchedule ?? TradingSchedule.Unknown; }
        }

        /// <summary>The other instruments of the continuous series, earliest expiry first.</summary>
        public int[] ContinuousSeriesUics
        {
            get { return _continuousSeriesUics; }
        }

        /// <summary>The continuous instrument of a series in which some instrument is tradable.</summary>
        public bool IsContinuousInstrumentWithTradableSeries
        {
            get { return _seriesTradable && Uic != -1 && Uic == ContinuousInstrumentUic; }
        }

        /// <summary>
        /// An index whose record is also a CFD on it: the child is that index CFD, which related
        /// look-ups prefer to searching the index's base and derived instruments.
        /// </summary>
        public bool IsImpactDiceIndexInstrumentWithChildren(out InstrumentData childInstrument)
        {
            childInstrument = null;
            if (Type != InstrumentTypes.StockIndex || (_legalInstrumentTypes & InstrumentTypes.StockCfd) != InstrumentTypes.StockCfd)
                return false;
            childInstrument = new InstrumentData(this, null, InstrumentTypes.StockIndex | InstrumentTypes.StockCfd);
            return true;
        }

        #endregion

        #region Options

        /// <summary>An exchange traded option or option root.</summary>
        public bool IsOption
        {
            get { return IsValid && (Type & ContractOptionTypes) != InstrumentTypes.None; }
        }

        /// <summary>An option root: the option record itself, not one option of its series.</summary>
        public bool IsOptionRoot
        {
            get { return IsOption && _optionInfo == null && OptionRootId >= 0; }
        }

        public double ContractOptionStrike
        {
            get { return _optionInfo == null ? 0 : _optionInfo.Strike; }
        }

        public PutCallType ContractOptionTradeType
        {
            get { return _optionInfo == null ? PutCallType.Unknown : _optionInfo.PutCallType; }
        }

        /// <summary>Binary, digital and touch options pay a single fixed result.</summary>
        public bool IsSingleResultBased
        {
            get { return (Type & (InstrumentTypes.ForexBinaryOption | InstrumentTypes.ForexOneTouchOption | InstrumentTypes.ForexNoTouchOption)) != InstrumentTypes.None; }
        }

        /// <summary>Instance form of Instrument.IsForexOption, for callers holding an InstrumentData.</summary>
        public new bool IsForexOption(InstrumentTypes type)
        {
            return Instrument.IsForexOption(type);
        }

        #endregion

        #region Trading

        /// <summary>True when the bitmask allows trading and the entry's type is a legal trade type.</summary>
        public bool IsTradable
        {
            get { return _isTradable && (_tradableInstrumentTypes & Type) != InstrumentTypes.None; }
        }

        public bool IsTradableAs(InstrumentTypes type)
        {
            return _isTradable && (_tradableInstrumentTypes & type) != InstrumentTypes.None;
        }

        /// <summary>Strategies (spreads) can be priced at zero or below.</summary>
        public bool CanTradeZeroAndNegativePrices
        {
            get { return IsValid && (Type == InstrumentTypes.FuturesStrategies || HasUnderlyingLegs); }
        }

        /// <summary>An option may also be closed at zero, when it is worthless.</summary>
        public bool CanCloseOnZeroPrice
        {
            get { return CanTradeZeroAndNegativePrices || IsOption || Instrument.IsForexOption(Type); }
        }

        public ITickSizeScheme TickSizeScheme
        {
            get { return _tickSizeScheme; }
        }

        public ITickSizeScheme MultiLegTickSizeScheme
        {
            get { return _multiLegTickSizeScheme ?? _tickSizeScheme; }
        }

        public double GetTickSize()
        {
            return GetTickSize(0.0, TickSizeType.Order);
        }

        public double GetTickSize(double price)
        {
            return GetTickSize(price, TickSizeType.Order);
        }

        /// <summary>
        /// The price step for the given use: order prices follow the tick size scheme at the price
        /// (else the record's tick size), display steps follow the decimals, forex pips, strikes and
        /// barriers follow the pip size.
        /// </summary>
        public double GetTickSize(double price, TickSizeType tickSizeType)
        {
            if (_baseData == null)
                return 1.0;
            switch (tickSizeType)
            {
                case TickSizeType.Display:
                    return Math.Pow(10, -DisplayDecimals);
                case TickSizeType.UnderlyingInstrument:
                    return _baseData.UnderlyingTickSize > 0 ? _baseData.UnderlyingTickSize : GetOrderTickSize(_tickSizeScheme, price);
                case TickSizeType.ForexPipSize:
                case TickSizeType.ForexOptionBarrier:
                    return Math.Pow(10, -Decimals);
                case TickSizeType.ForexOptionStrike:
                    return _baseData.StrikeTickSize > 0 ? _baseData.StrikeTickSize : Math.Pow(10, -Decimals);
                case TickSizeType.MultiLegOrder:
                    return GetOrderTickSize(MultiLegTickSizeScheme, price);
                default:
                    return GetOrderTickSize(_tickSizeScheme, price);
            }
        }

        private double GetOrderTickSize(ITickSizeScheme scheme, double price)
        {
            if (scheme != null)
            {
                double tickSize = scheme.GetTickSize(price);
                if (tickSize > 0)
                    return tickSize;
            }
            if (_baseData.TickSize > 0)
                return _baseData.TickSize;
            return Math.Pow(10, -(Decimals + (AllowDecimalPips ? 1 : 0)));
        }

        public OrderType[] GetOrderTypes(TradeSubTypes tradeSubType)
        {
            if (_baseData == null)
                return OrderTypeSupport.EmptyOrderTypes;
            OrderType[] orderTypes = _baseData.OrderTypeSupport.GetOrderTypes(Type, tradeSubType);
            if ((orderTypes == null || orderTypes.Length == 0) && _exchange != null)
                orderTypes = _exchange.OrderTypeSupport.GetOrderTypes(Type, tradeSubType);
            return orderTypes ?? OrderTypeSupport.EmptyOrderTypes;
        }

        public bool SupportsOrderType(OrderType orderType, TradeSubTypes tradeSubType)
        {
            return Array.IndexOf(GetOrderTypes(tradeSubType), orderType) >= 0;
        }

        public bool SupportsOrders(TradeSubTypes tradeSubType)
        {
            return GetOrderTypes(tradeSubType).Length > 0;
        }

        public DurationType[] GetDurationTypes(TradeSubTypes tradeSubType)
        {
            if (_baseData == null)
                return DurationTypeSupport.EmptyDurationTypes;
            DurationType[] durationTypes = _baseData.DurationTypeSupport.GetDurationTypes(Type, tradeSubType);
            if ((durationTypes == null || durationTypes.Length == 0) && _exchange != null)
                durationTypes = _exchange.DurationTypeSupport.GetDurationTypes(Type, tradeSubType);
            return durationTypes ?? DurationTypeSupport.EmptyDurationTypes;
        }

        public bool SupportsDurationType(DurationType durationType, TradeSubTypes tradeSubType)
        {
            return Array.IndexOf(GetDurationTypes(tradeSubType), durationType) >= 0;
        }

        /// <summary>
        /// The periods a good-for-period order can run: none unless the type allows such orders,
        /// up to the contract's end when it expires; a custom date when good-till-date is allowed.
        /// </summary>
        public DurationPeriod GetDurationPeriods(TradeSubTypes tradeSubType)
        {
            DurationPeriod periods = DurationPeriod.None;
            if (SupportsDurationType(DurationType.GoodTillDate, tradeSubType))
                periods |= DurationPeriod.CustomDate;
            if (SupportsDurationType(DurationType.GoodForPeriod, tradeSubType))
            {
                periods |= DurationPeriod.Default & ~DurationPeriod.CustomDate;
                if (LastTradingDate != DateTime.MinValue || ExpiryDate != DateTime.MinValue)
                    periods |= DurationPeriod.EndContract;
            }
            return periods;
        }

        /// <summary>The order relations the instrument file gives for this type.</summary>
        /// <summary>The instrument file's order relations of this type; the exchange's where it gives none (as for order types).</summary>
        public OrderRelationTypes GetInstrumentTypeOrderRelationTypes()
        {
            OrderRelationTypes relationTypes = _baseData == null ? OrderRelationTypes.None : _baseData.OrderRelationTypesSupport.GetOrderRelationTypes(Type);
            return relationTypes == OrderRelationTypes.None && _exchange != null ? _exchange.OrderRelationTypesSupport.GetOrderRelationTypes(Type) : relationTypes;
        }

        /// <summary>
        /// The order relations of this type, narrowed by the exchange where it gives any. The files
        /// give relations per type only, so every trade sub type has the same.
        /// </summary>
        public OrderRelationTypes GetOrderRelationTypes(TradeSubTypes tradeSubType = TradeSubTypes.None)
        {
            OrderRelationTypes relationTypes = GetInstrumentTypeOrderRelationTypes();
            if (_exchange != null)
            {
                OrderRelationTypes exchangeRelationTypes = _exchange.OrderRelationTypesSupport.GetOrderRelationTypes(Type);
                if (exchangeRelationTypes != OrderRelationTypes.None)
                    relationTypes &= exchangeRelationTypes;
            }
            return relationTypes;
        }

        #endregion

        #region Static type helpers

        /// <summary>The category of a type; a type with bits of several categories gives the first match.</summary>
        public static InstrumentCategory GetInstrumentCategory(InstrumentTypes type)
        {
            if (type == InstrumentTypes.None)
                return InstrumentCategory.None;
            if ((type & ForexTypes) != InstrumentTypes.None)
                return InstrumentCategory.Forex;
            if ((type & CfdTypes) != InstrumentTypes.None)
                return InstrumentCategory.CFD;
            if ((type & InstrumentTypes.Shares) != InstrumentTypes.None)
                return InstrumentCategory.Stock;
            if ((type & InstrumentTypes.Indices) != InstrumentTypes.None)
                return InstrumentCategory.Index;
            if ((type & InstrumentTypes.ContractFutures) != InstrumentTypes.None)
                return InstrumentCategory.Future;
            if ((type & InstrumentTypes.FuturesStrategies) != InstrumentTypes.None)
                return InstrumentCategory.FuturesStrategy;
            if ((type & InstrumentTypes.StockOptions) != InstrumentTypes.None)
                return InstrumentCategory.StockOption;
            if ((type & ContractOptionTypes) != InstrumentTypes.None)
                return InstrumentCategory.ContractOptions;
            if ((type & InstrumentTypes.MutualFunds) != InstrumentTypes.None)
                return InstrumentCategory.MutualFund;
            if ((type & InstrumentTypes.Bonds) != InstrumentTypes.None)
                return InstrumentCategory.Bond;
            bool vanilla = (type & ForexVanillaOptionTypes) != InstrumentTypes.None;
            bool exotic = (type & ForexExoticOptionTypes) != InstrumentTypes.None;
            if (vanilla && exotic)
                return InstrumentCategory.ForexOption;
            if (vanilla)
                return InstrumentCategory.ForexVanillaOptions;
            if (exotic)
                return InstrumentCategory.ForexExoticOptions;
            if ((type & InstrumentTypes.ForexSwap) != InstrumentTypes.None)
                return InstrumentCategory.ForexSwap;
            return InstrumentCategory.None;
        }

        /// <summary>The largest amount that can be entered: currency amounts for forex, else units.</summary>
        public static double GetMaxAmount(InstrumentTypes types)
        {
            return (types & (ForexTypes | InstrumentTypes.ForexSwap | ForexOptionTypes)) != InstrumentTypes.None ? MaxForexAmount : MaxUnitAmount;
        }

        /// <summary>Gold, silver, platinum and palladium are traded in ounces.</summary>
        public static bool IsPreciousMetal(string currency)
        {
            return currency == "XAU" || currency == "XAG" || currency == "XPT" || currency == "XPD";
        }

        /// <summary>
        /// The contract type code the server uses for a type; the inverse of the instrument cache's
        /// GetInstrumentTypes(contractType, ...), checking the same types (with all their bits)
        /// except that the index CFD is checked before the plain CFD. Empty for a type without one.
        /// </summary>
        public static string GetContractType(InstrumentTypes type)
        {
            if (HasTypes(type, InstrumentTypes.SpotFx)) return "SF";
            if (HasTypes(type, InstrumentTypes.Share)) return "SH";
            if (HasTypes(type, InstrumentTypes.FxForward)) return "VT";
            if (HasTypes(type, InstrumentTypes.FxVanillaOption)) return "VO";
            if (HasTypes(type, InstrumentTypes.CompoundAmericanStyleOption)) return "BI";
            if (HasTypes(type, InstrumentTypes.KnockInOption)) return "KI";
            if (HasTypes(type, InstrumentTypes.KnockOutOption)) return "KO";
            if (HasTypes(type, InstrumentTypes.WarrantsOnStocks)) return "NT";
            if (HasTypes(type, InstrumentTypes.FsbWarrant)) return "OT";
            if (HasTypes(type, InstrumentTypes.MceTradingAccount)) return "MF";
            if ((type & InstrumentTypes.ContractFutures) != InstrumentTypes.None) return "CF";
            if (HasTypes(type, InstrumentTypes.Bond)) return "BO";
            if (HasTypes(type, InstrumentTypes.CfdOnIndex)) return "CM";
            if (HasTypes(type, InstrumentTypes.ContractForDifference)) return "FF";
            if ((type & ContractOptionTypes) != InstrumentTypes.None) return "CO";
            return string.Empty;
        }

        private static bool HasTypes(InstrumentTypes type, InstrumentTypes types)
        {
            return types != InstrumentTypes.None && (type & types) == types;
        }

        /// <summary>The strategy a forex option of the given type and direction is.</summary>
        public static ForexOptionStrategyTypes GetForexOptionStrategyType(InstrumentTypes type, PutCallType putCall)
        {
            if ((type & InstrumentTypes.ForexOneTouchOption) != InstrumentTypes.None)
                return ForexOptionStrategyTypes.OneTouch;
            if ((type & InstrumentTypes.ForexNoTouchOption) != InstrumentTypes.None)
                return ForexOptionStrategyTypes.NoTouch;
            if (Instrument.IsForexOption(type))
                return putCall == PutCallType.Put ? ForexOptionStrategyTypes.VanillaPut : putCall == PutCallType.Call ? ForexOptionStrategyTypes.VanillaCall : ForexOptionStrategyTypes.Vanilla;
            return ForexOptionStrategyTypes.None;
        }

        /// <summary>
        /// The same instrument, possibly seen through different entries: same Uic and option root
        /// and a shared type bit; an invalid entry is similar only to another with the same symbol.
        /// </summary>
        public static bool AreSimilar(InstrumentData instrument1, InstrumentData instrument2)
        {
            if ((object)instrument1 == null || (object)instrument2 == null)
                return (object)instrument1 == (object)instrument2;
            if (!instrument1.IsValid || !instrument2.IsValid)
                return instrument1.IsValid == instrument2.IsValid && instrument1.Symbol == instrument2.Symbol;
            return instrument1.Uic == instrument2.Uic && instrument1.OptionRootId == instrument2.OptionRootId
                && (instrument1.Type & instrument2.Type) != InstrumentTypes.None;
        }

        /// <summary>All types of a category.</summary>
        public static InstrumentTypes GetInstrumentTypes(InstrumentCategory category)
        {
            switch (category)
            {
                case InstrumentCategory.Forex:
                    return ForexTypes;
                case InstrumentCategory.ForexVanillaOptions:
                    return ForexVanillaOptionTypes;
                case InstrumentCategory.ForexExoticOptions:
                    return ForexExoticOptionTypes;
                case InstrumentCategory.ForexOption:
                    // The builder's forex options join the vanilla options' group: this category has no group name of its own.
                    return ForexVanillaOptionTypes;
                case InstrumentCategory.ForexSwap:
                    return InstrumentTypes.ForexSwap;
                case InstrumentCategory.CFD:
                    return CfdTypes;
                case InstrumentCategory.Stock:
                    return InstrumentTypes.Shares;
                case InstrumentCategory.StockOption:
                    return InstrumentTypes.StockOptions;
                case InstrumentCategory.Index:
                    return InstrumentTypes.Indices;
                case InstrumentCategory.Future:
                    return InstrumentTypes.ContractFutures;
                case InstrumentCategory.FuturesStrategy:
                    return InstrumentTypes.FuturesStrategies;
                case InstrumentCategory.ContractOptions:
                    return InstrumentTypes.FuturesOptions | InstrumentTypes.StockIndexOptions;
                case InstrumentCategory.MutualFund:
                    return InstrumentTypes.MutualFunds;
                case InstrumentCategory.Bond:
                    return InstrumentTypes.Bonds;
                default:
                    return InstrumentTypes.None;
            }
        }

        /// <summary>The single types of a mask, in order of preference.</summary>
        public static List<InstrumentTypes> GetInstrumentTypes(InstrumentTypes types)
        {
            return s_preferredTypes.Where(t => (types & t) == t && t != InstrumentTypes.None).ToList();
        }

        /// <summary>The single type of a mask to use when one must be chosen; None for an empty mask.</summary>
        public static InstrumentTypes GetPreferredInstrumentType(InstrumentTypes types)
        {
            foreach (InstrumentTypes type in s_preferredTypes)
            {
                if ((types & type) == type && type != InstrumentTypes.None)
                    return type;
            }
            // The lowest bit of a mask of types not in the list above.
            return types & (InstrumentTypes)(-(int)types);
        }

        #endregion

        #region Comparison

        /// <summary>By symbol, then by type.</summary>
        public int CompareTo(InstrumentData other)
        {
            if ((object)other == null)
                return 1;
            int result = string.Compare(Symbol, other.Symbol, StringComparison.OrdinalIgnoreCase);
            return result != 0 ? result : ((long)Type).CompareTo((long)other.Type);
        }

        #endregion
    }
}
