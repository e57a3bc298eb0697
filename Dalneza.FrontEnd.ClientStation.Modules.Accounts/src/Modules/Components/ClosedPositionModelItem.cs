/*
 * Models one closed position for display, built from netting details, instrument data, account,
 * client and the opening and closing position records. Most members read straight through to those
 * inputs, and instrument-type flags decide which date, premium, market value or pips figure
 * applies. Profit-and-loss figures are computed lazily by a shared calculation routine and cached
 * in two component sets, one in instrument currency and one in entity currency, until a dirty flag
 * is raised again. UpdateState replaces all inputs at once when the netting details differ and
 * marks the cache dirty.
 */
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// A closed-position view item whose open-only members (limit and stop orders, exposure,
    /// greeks) return null, NaN or fixed defaults instead of live values.
    /// </summary>
    public class ClosedPositionModelItem : IPositionModelItem, IInstrumentPriceFormattingAware
    {
        /// <summary>
        /// Instrument-type flags counted as cash products; IsCashProduct is true when the
        /// instrument type shares any bit with this set.
        /// </summary>
        private const InstrumentTypes CashInstrumentTypeMask = InstrumentTypes.FuturesAndForwards
                                                               | InstrumentTypes.Nondeliverable
                                                               | InstrumentTypes.Cash
                                                               | InstrumentTypes.ContinuousCfd
                                                               | InstrumentTypes.Bond
                                                               | InstrumentTypes.Fund
                                                               | InstrumentTypes.Spot
                                                               | InstrumentTypes.SpotTomNext
                                                               | InstrumentTypes.FxOption
                                                               | InstrumentTypes.Cfd
                                                               | InstrumentTypes.CfdOption
                                                               | InstrumentTypes.ContractOption;

        /// <summary>
        /// Bitwise complement of the cash set, so IsMarginProduct is true when the type has any bit
        /// outside it; a single-flag type is therefore either cash or margin, never both.
        /// </summary>
        private const InstrumentTypes MarginInstrumentTypeMask = ~(InstrumentTypes.FuturesAndForwards
                                                                   | InstrumentTypes.Nondeliverable
                                                                   | InstrumentTypes.Cash
                                                                   | InstrumentTypes.ContinuousCfd
                                                                   | InstrumentTypes.Bond
                                                                   | InstrumentTypes.Fund
                                                                   | InstrumentTypes.Spot
                                                                   | InstrumentTypes.SpotTomNext
                                                                   | InstrumentTypes.FxOption
                                                                   | InstrumentTypes.Cfd
                                                                   | InstrumentTypes.CfdOption
                                                                   | InstrumentTypes.ContractOption);
        /// <summary>
        /// These six inputs are reassigned together by UpdateState and are the only source of the
        /// item's data.
        /// </summary>
        private NettingDetails _nettingDetails;
        private InstrumentData _instrumentData;
        private Account _account;
        private Client _client;

        private PositionInfo _openingPositionInfo;
        private PositionInfo _closingPositionInfo;

        /// <summary>
        /// The price wrappers are created once and kept across UpdateState; their selectors read
        /// through the item, so they see the current state whenever they are invoked.
        /// </summary>
        private readonly DoublePriceWrapper<IPositionModelItem> _closePrice;
        private readonly DoublePriceWrapper<IPositionModelItem> _openPrice;
        private readonly DoublePriceWrapper<IPositionModelItem> _pipsDifference;

        private ProfitLossComponents _profitLossInstrumentCurrency;
        private ProfitLossComponents _profitLossEntityCurrency;

        public ClosedPositionModelItem(NettingDetails nettingDetails, InstrumentData instrumentData, Account account,
                                       Client client, PositionInfo openingPosition, PositionInfo closingPosition)
        {
            // Start dirty so the first profit-and-loss read triggers the calculation.
            RecalculateProfitLoss = true;
            _nettingDetails = nettingDetails;
            _instrumentData = instrumentData;
            _account = account;
            _client = client;
            _openingPositionInfo = openingPosition;
            _closingPositionInfo = closingPosition;
            _closePrice = new DoublePriceWrapper<IPositionModelItem>(
                this,
                item => item.Close);
            _openPrice = new DoublePriceWrapper<IPositionModelItem>(
                this,
                item => item.Open);
            // The pips wrapper is stored as a price wrapper but evaluates CalculatePipsDifference
            // instead of a raw price.
            _pipsDifference = new DoublePipsWrapper<IPositionModelItem>(
                this,
                item => item.CalculatePipsDifference());
        }

        #region IPositionModelItem
        #region PositionModelItem
        public string ItemId => _nettingDetails.ItemId;

        public bool IsOpen => false;

        public bool UsesRealConversionRate => true;

        public OrderInfo LimitOrder => null;

        public OrderInfo StopOrder => null;

        public TradeType TradeType => Mits2.Communication.Clients.TradeType.Normal;

        public Instrument Instrument => _nettingDetails.Instrument;

        public ContractParameters ContractParameters => _nettingDetails.Contract;

        /// <summary>
        /// Contract-option positions take put/call from instrument data; otherwise it comes from
        /// the contract parameters, defaulting to None when there are none.
        /// </summary>
        public PutCallType PutCall => IsContractOptionsPosition
                                         ? InstrumentData.ContractOptionTradeType
                                         : ContractParameters?.PutCallType ?? PutCallType.None;

        /// <summary>
        /// The instrument's expiry wins unless it is DateTime.MinValue, which acts as "unset" and
        /// falls back to the contract's expiry.
        /// </summary>
        public DateTime ExpiryDate => InstrumentData.ExpiryDate != DateTime.MinValue
                                              ? InstrumentData.ExpiryDate
                                              : ContractParameters?.ExpiryDate ?? DateTime.MinValue;

        public double Strike
        {
            get
            {
                if (IsContractOptionsPosition)
                    return InstrumentData.ContractOptionStrike;

                // A contract strike that is almost zero is reported as NaN rather than 0, so an
                // unset strike does not display as a real value.
                if (ContractParameters != null && MathHelper.AlmostEqual2(ContractParameters.Strike, 0))
                    return double.NaN;

                return ContractParameters?.Strike ?? double.NaN;
            }
        }

        public ExpirationCut ExpirationCut => ContractParameters?.ExpirationCut ?? ExpirationCut.None;

        public OptionType GetOptionType(InstrumentTypes instrumentType) =>
            ContractParameters?.GetOptionType(instrumentType) ?? OptionType.None;

        public double LowerBarrier => ContractParameters?.LowerBarrier ?? double.NaN;

        public double UpperBarrier => ContractParameters?.UpperBarrier ?? double.NaN;

        public DateTime NoticeDate => InstrumentData != null
                                          ? InstrumentData.NoticeDate
                                          : DateTime.MinValue;

        public Account Account => _account;

        public string AccountID => Account?.AccountId ?? string.Empty;

        /// <summary>
        /// Resolves the currency in three steps: instrument data (the trade currency for FX options
        /// and CFD types, the plain currency for others), then the opening record, then the closing
        /// record, ending with a fixed placeholder.
        /// </summary>
        public string InstrumentCurrencyCode
        {
            get
            {
                string result = null;
                if (InstrumentData != null)
                {
                    switch (InstrumentData.Type)
                    {
                        case InstrumentTypes.FxOption:
                        case InstrumentTypes.Cfd:
                        case InstrumentTypes.CfdOption:
                            result = InstrumentData.GetTradeCurrency();
                            break;
                        default:
                            result = InstrumentData.Currency;
                            break;
                    }
                }
                // An empty string from instrument data is treated like a missing one and sends the
                // lookup on to the position records.
                if (string.IsNullOrEmpty(result))
                {
                    result = _openingPositionInfo?.CurrencyCode ?? _closingPositionInfo?.CurrencyCode ?? "???";
                }
                return result;
            }
        }

        public string AccountBaseCurrencyCode => _account.BaseCurrency;

        public string ClientBaseCurrencyCode => _client.DefaultBaseCurrency;

        public int ClientId => _client.ClientId;

        /// <summary>
        /// Always non-negative; the direction lives in the sign of AmountClosed and is exposed
        /// through BuySell.
        /// </summary>
        public double Amount => Math.Abs(_nettingDetails.AmountClosed);

        public double FigureSize
        {
            get
            {
                // Bonds use a fixed 0.01 figure size; for other types a zero figure size becomes
                // NaN, so any value computed from it becomes NaN instead of zero.
                return Instrument.Type != InstrumentTypes.Bond
                           ? (InstrumentData.FigureSize == 0 ? double.NaN : InstrumentData.FigureSize)
                           : 0.01;
            }
        }

        /// <summary>
        /// Each profit-and-loss getter first refreshes the cached components if needed and yields
        /// NaN while no component set exists.
        /// </summary>
        public double CostsInstrumentCurrency
        {
            get
            {
                CalculateProfitLossIfNeeded();
                return _profitLossInstrumentCurrency?.Costs ?? double.NaN;
            }
        }

        public double RateProfitLossInstrumentCurrency
        {
            get
            {
                CalculateProfitLossIfNeeded();
                return _profitLossInstrumentCurrency?.Rate ?? double.NaN;
            }
        }

        public double ProfitLossIncludingCostsInstrumentCurrency
        {
            get
            {
                CalculateProfitLossIfNeeded();
                return _profitLossInstrumentCurrency?.Total ?? double.NaN;
            }
        }

        /// <summary>
        /// Entity-currency counterparts of the instrument-currency getters above, read from the
        /// second cached component set.
        /// </summary>
        public double Costs
        {
            get
            {
                CalculateProfitLossIfNeeded();
                return _profitLossEntityCurrency?.Costs ?? double.NaN;
            }
        }

        public PositionCosts OpenCostsInstrumentCurrency => _nettingDetails.OpenCosts;

        /// <summary>
        /// Pairs the raw opening costs with the opening instrument-to-entity rate; CloseCosts does
        /// the same with the closing rate.
        /// </summary>
        public PositionCosts OpenCosts => new PositionCosts(
            _nettingDetails.OpenCosts,
            _nettingDetails.OpeningInstrumentToEntityCurrencyConversionRate);

        public PositionCosts CloseCostsInstrumentCurrency => _nettingDetails.CloseCosts;

        public PositionCosts CloseCosts => new PositionCosts(
            _nettingDetails.CloseCosts,
            _nettingDetails.ClosingInstrumentToEntityCurrencyConversionRate);

        public double RateProfitLoss
        {
            get
            {
                CalculateProfitLossIfNeeded();
                return _profitLossEntityCurrency?.Rate ?? double.NaN;
            }
        }

        public double ConversionProfitLoss
        {
            get
            {
                CalculateProfitLossIfNeeded();
                return _profitLossEntityCurrency?.Conversion ?? double.NaN;
            }
        }

        public double ProfitLossIncludingCosts
        {
            get
            {
                CalculateProfitLossIfNeeded();
                return _profitLossEntityCurrency?.Total ?? double.NaN;
            }
        }

        /// <summary>
        /// Percent change from open to close, sign-adjusted for direction: Buy with Open 1.20 and
        /// Close 1.26 gives (0.06 × 100) / 1.20 = 5; a Sell with the same prices gives -5.
        /// </summary>
        public double PercentPrice
        {
            get
            {
                if (Open == 0)
                    return double.NaN;

                // An open price that rounds to zero at the instrument's precision (one extra
                // decimal when decimal pips are allowed) also yields NaN, so the division is never
                // by a near-zero value that displays as zero.
                if (Rounding.RoundToDecimals(
                        Open,
                        Math.Abs(Decimals) + (InstrumentData.AllowDecimalPips ? 1 : 0))
                    == 0)
                    return double.NaN;

                if (BuySell == BuySellType.Sell)
                    return (Open - Close) * 100 / Open;

                return (Close - Open) * 100 / Open;
            }
        }

        public DateTime OpenExecutionTime => _nettingDetails.OpeningExecutionTime;

        public DateTime CloseExecutionTime => _nettingDetails.ClosingExecutionTime;

        public double Open => _nettingDetails.OpeningPrice;

        public IPrice OpenPrice => _openPrice;

        public double Close => _nettingDetails.ClosingPrice;

        public IPrice ClosePrice => _closePrice;

        public IPrice CurrentPrice => ClosePrice;

        public IPrice PipsDifference => _pipsDifference;
        
        public int OpeningPositionId => _nettingDetails.OpeningPositionId;

        public int ClosingPositionId => _nettingDetails.ClosingPositionId;

        /// <summary>
        /// Direction comes from the sign of the closed amount: positive is Buy, negative is Sell,
        /// zero is None.
        /// </summary>
        public BuySellType BuySell =>
            _nettingDetails.AmountClosed > 0
                ? BuySellType.Buy
                : _nettingDetails.AmountClosed < 0
                    ? BuySellType.Sell
                    : BuySellType.None;

        /// <summary>
        /// CFD types have no value date; FX-style types report the spot date; all other types
        /// report the value date; each falls back to DateTime.MinValue when the opening record is
        /// null.
        /// </summary>
        public DateTime OpenValueDate
        {
            get
            {
                switch (InstrumentType)
                {
                    case InstrumentTypes.Cfd:
                    case InstrumentTypes.CfdOption:
                        return DateTime.MinValue;
                    case InstrumentTypes.FuturesAndForwards:
                    case InstrumentTypes.Spot:
                    case InstrumentTypes.SpotTomNext:
                    case InstrumentTypes.FxOption:
                        return _openingPositionInfo?.SpotDate ?? DateTime.MinValue;
                    default:
                        return _openingPositionInfo?.ValueDate ?? DateTime.MinValue;
                }
            }
        }

        public DateTime CloseValueDate
        {
            get
            {
                if (IsOpen)
                    return DateTime.MinValue;

                switch (InstrumentType)
                {
                    case InstrumentTypes.Cfd:
                    case InstrumentTypes.CfdOption:
                        return DateTime.MinValue;
                    case InstrumentTypes.FuturesAndForwards:
                    case InstrumentTypes.Spot:
                    case InstrumentTypes.SpotTomNext:
                    case InstrumentTypes.FxOption:
                        return _closingPositionInfo?.SpotDate ?? DateTime.MinValue;
                    default:
                        return _closingPositionInfo?.ValueDate ?? DateTime.MinValue;
                }
            }
        }
        #endregion (PositionModelItem)

        #region InstrumentPosition
        /// <summary>
        /// Instrument taken straight from the netting details, used as the fallback when instrument
        /// data is missing or invalid.
        /// </summary>
        private Instrument PositionInstrument => _nettingDetails.Instrument;

        public string AccountDisplayName => _account.AccountDisplayName;

        public bool IsInAllAccountsMode { get; set; }

        /// <summary>
        /// DMA accounts trading stock use the share-specific decimals; every other case uses the
        /// instrument's price decimals.
        /// </summary>
        public int Decimals => Account.IsDmaAccount && Instrument != null
                               && Instrument.Type == InstrumentTypes.Stock
                                   ? InstrumentData.ShareDecimals
                                   : InstrumentData.Decimals;

        public int DisplayDecimals => Account.IsDmaAccount && Instrument != null
                                      && Instrument.Type == InstrumentTypes.Stock
                                          ? InstrumentData.ShareDecimals
                                          : InstrumentData.DisplayDecimals;

        public InstrumentData InstrumentData => _instrumentData;

        /// <summary>
        /// Exchange data is exposed only when instrument data exists, is valid and marks its
        /// exchange data public; otherwise null.
        /// </summary>
        public ExchangeData Exchange => _instrumentData == null || !_instrumentData.IsValid
                                        || !_instrumentData.AreExchangeDataPublic
                                            ? null
                                            : _instrumentData.Exchange;

        public InstrumentCategory InstrumentCategory
        {
            get
            {
                if (InstrumentData == null || !InstrumentData.IsValid)
                {
                    return InstrumentData.GetInstrumentCategory(PositionInstrument.Type);
                }
                return InstrumentData.InstrumentCategory;
            }
        }

        /// <summary>
        /// Prefers the symbol from the netting-details instrument and only uses instrument data
        /// when that instrument is null.
        /// </summary>
        public string Symbol
        {
            get
            {
                if (PositionInstrument == null)
                {
                    return InstrumentData.Symbol;
                }
                return PositionInstrument.Symbol;
            }
        }

        public string Description
        {
            get
            {
                if (InstrumentData == null || !InstrumentData.IsValid)
                {
                    return PositionInstrument.Symbol;
                }
                return InstrumentData.Description;
            }
        }

        /// <summary>
        /// Instrument data's type is used unless it is missing or still the default enum value, in
        /// which case the netting-details instrument's type is used.
        /// </summary>
        public InstrumentTypes InstrumentType
        {
            get
            {
                if (InstrumentData != null && InstrumentData.Type != default(InstrumentTypes))
                {
                    return InstrumentData.Type;
                }
                return PositionInstrument.Type;
            }
        }

        public bool IsContractOptionsPosition => _instrumentData != null && _instrumentData.IsValid &&
                                                 _instrumentData.IsOption;

        public bool IsMarginProduct => (InstrumentType & MarginInstrumentTypeMask) != 0;

        public bool IsCashProduct => (InstrumentType & CashInstrumentTypeMask) != 0;

        /// <summary>
        /// Ordinal, case-sensitive comparison of currency codes; any difference means a conversion
        /// to account currency is shown.
        /// </summary>
        public bool ShowInstrumentToAccount =>
            string.CompareOrdinal(InstrumentCurrencyCode, AccountBaseCurrencyCode) != 0;

        /// <summary>
        /// Account-to-base conversion is only shown in all-accounts mode and only when the account
        /// and client base currencies differ.
        /// </summary>
        public bool ShowAccountToBase => IsInAllAccountsMode
                                         && string.CompareOrdinal(
                                             AccountBaseCurrencyCode, ClientBaseCurrencyCode)
                                         != 0;

        public bool ConversionHappening => ShowInstrumentToAccount || ShowAccountToBase;

        /// <summary>
        /// Closed value in instrument currency converted at the closing instrument-to-entity rate.
        /// </summary>
        public double NominalValueAtClose => _nettingDetails.ClosedValue * CloseExchangeRate;

        public double NominalValueAtCloseInstrumentCurrency => _nettingDetails.ClosedValue;

        /// <summary>
        /// Premium applies only to forex options, nondeliverable, continuous CFD and
        /// contract-option types; other types get NaN.
        /// </summary>
        public double ClosePremiumInstrumentCurrency =>
            Instrument.IsForexOption(InstrumentType)
            || (InstrumentType & (InstrumentTypes.Nondeliverable
                                  | InstrumentTypes.ContinuousCfd
                                  | InstrumentTypes.ContractOption))
            != 0
                ? _nettingDetails.ClosedValue
                : double.NaN;

        public double ClosePremium =>
            Instrument.IsForexOption(InstrumentType)
            || (InstrumentType & (InstrumentTypes.Nondeliverable
                                  | InstrumentTypes.ContinuousCfd
                                  | InstrumentTypes.ContractOption))
            != 0
                ? _nettingDetails.ClosedValue * CloseExchangeRate
                : double.NaN;

        /// <summary>
        /// Market value is the mirror of the premium for cash products: a cash type that is not one
        /// of the premium types gets the closed value, otherwise NaN; non-cash types get NaN from
        /// both.
        /// </summary>
        public double CloseMarketValueInstrumentCurrency =>
            (IsCashProduct && !Instrument.IsForexOption(InstrumentType) &&
             ((InstrumentType & (InstrumentTypes.Nondeliverable | InstrumentTypes.ContinuousCfd | InstrumentTypes.ContractOption)) == 0))
                ? _nettingDetails.ClosedValue
                : double.NaN;

        public double CloseMarketValue =>
            (IsCashProduct && !Instrument.IsForexOption(InstrumentType)
             && ((InstrumentType & (InstrumentTypes.Nondeliverable | InstrumentTypes.ContinuousCfd | InstrumentTypes.ContractOption)) == 0))
                ? _nettingDetails.ClosedValue * CloseExchangeRate
                : double.NaN;

        public bool AllowAmountDecimals => (InstrumentType == InstrumentTypes.Bond);
        #endregion (InstrumentPosition)

        #region MarketValue
        /// <summary>
        /// Dirty flag for the cached profit-and-loss components, set on construction and by
        /// UpdateState and cleared only by a calculation that reports success.
        /// </summary>
        private bool RecalculateProfitLoss { get; set; }

        public double OpenExchangeRate => _nettingDetails.OpeningInstrumentToEntityCurrencyConversionRate;

        public double CloseExchangeRate => _nettingDetails.ClosingInstrumentToEntityCurrencyConversionRate;

        public PositionStatus Status => PositionStatus.Closed;

        public double Exposure => double.NaN;

        public string ExposureCurrencyCode => "XXX";

        public double ExposureInstrumentCurrency => double.NaN;

        public bool ClosePriceForProfitLossCalculationIsAnEstimate => false;

        public bool OpenExchangeRateInstrumentToAccountIsAnEstimate =>
            _nettingDetails.OpeningInstrumentToEntityCurrencyConversionRateIsFluctuating;

        public bool CloseExchangeRateInstrumentToAccountIsAnEstimate =>
            _nettingDetails.ClosingInstrumentToEntityCurrencyConversionRateIsFluctuating;

        /// <summary>
        /// Bonds add opening accrued interest to the price, so a missing opening record makes the
        /// bond price NaN.
        /// </summary>
        public double OpenPriceForProfitLossCalculation => Instrument.Type == InstrumentTypes.Bond
                                                               ? Open + OpenAccruedInterest
                                                               : Open;

        public double ClosePriceForProfitLossCalculation => Close;

        /// <summary>
        /// Sign convention: a Buy gives a negative nominal value at open and any other direction a
        /// positive one.
        /// </summary>
        public double NominalValueAtOpenInstrumentCurrency =>
            (BuySell == BuySellType.Buy ? -1 : +1) *
            ProfitLossCalculationLogic.CalculateMarketValue(
                OpenPriceForProfitLossCalculation,
                Amount,
                FigureSize);

        public double NominalValueAtOpen
        {
            get
            {
                CalculateProfitLossIfNeeded();
                return _profitLossEntityCurrency?.NominalValueAtOpen ?? double.NaN;
            }
        }

        /// <summary>
        /// Premium date is the opening value date for FX-style and CFD types, and DateTime.MinValue
        /// for all others.
        /// </summary>
        public DateTime PremiumDate
        {
            get
            {
                switch (InstrumentType)
                {
                    case InstrumentTypes.FuturesAndForwards:
                    case InstrumentTypes.Spot:
                    case InstrumentTypes.SpotTomNext:
                    case InstrumentTypes.FxOption:
                    case InstrumentTypes.Cfd:
                    case InstrumentTypes.CfdOption:
                        return _openingPositionInfo?.ValueDate ?? DateTime.MinValue;
                    default:
                        return DateTime.MinValue;
                }
            }
        }

        public DateTime ClosePremiumDate
        {
            get
            {
                if (IsOpen)
                    return DateTime.MinValue;

                switch (InstrumentType)
                {
                    case InstrumentTypes.FuturesAndForwards:
                    case InstrumentTypes.Spot:
                    case InstrumentTypes.SpotTomNext:
                    case InstrumentTypes.FxOption:
                    case InstrumentTypes.Cfd:
                    case InstrumentTypes.CfdOption:
                        return _closingPositionInfo?.ValueDate ?? DateTime.MinValue;
                    default:
                        return DateTime.MinValue;
                }
            }
        }

        public bool BarrierEventHasOccurred => _openingPositionInfo?.BarrierEventHasOccurred ?? false;

        /// <summary>
        /// Stored as a percentage and divided by 100; a null opening record makes the lifted result
        /// null, which maps to NaN.
        /// </summary>
        public double EffectiveYield => _openingPositionInfo?.EffectiveYield / 100 ?? double.NaN;

        public double BondDuration => _openingPositionInfo?.BondDuration ?? double.NaN;
        
        public double OpenAccruedInterest => _openingPositionInfo?.OpenAccruedInterest ?? double.NaN;

        public double CloseAccruedInterest => _closingPositionInfo?.OpenAccruedInterest ?? double.NaN;

        /// <summary>
        /// Uses the same Buy-is-negative sign rule as the nominal value at open; the closing
        /// counterpart below flips it so a Sell is negative.
        /// </summary>
        public double OpenAccruedInterestValueInstrumentCurrency =>
            (BuySell == BuySellType.Buy ? -1 : +1) *
            ProfitLossCalculationLogic.CalculateMarketValue(
                OpenAccruedInterest,
                Amount,
                FigureSize);
        
        public double CloseAccruedInterestValueInstrumentCurrency =>
            (BuySell == BuySellType.Sell ? -1 : +1) *
            ProfitLossCalculationLogic.CalculateMarketValue(
                CloseAccruedInterest,
                Amount,
                FigureSize);

        /// <summary>
        /// Converts the instrument-currency interest value to entity currency by scaling it with
        /// the ratio of the entity and instrument nominal values at open, then applies the
        /// direction sign.
        /// </summary>
        public double OpenAccruedInterestValue => 
            (BuySell == BuySellType.Buy ? -1 : +1) * NominalValueAtOpen / NominalValueAtOpenInstrumentCurrency * OpenAccruedInterestValueInstrumentCurrency;
        
        public double CloseAccruedInterestValue => 
            (BuySell == BuySellType.Sell ? -1 : +1) * NominalValueAtClose / NominalValueAtCloseInstrumentCurrency * CloseAccruedInterestValueInstrumentCurrency;

        public bool UsesLockingOfConversionRates => _account.IsLockingOfConversionRateEnabled;

        /// <summary>
        /// Pips are computed only for FX, FX swap, forward, spot, CFD and CFD-option types; FX
        /// options are excluded by the second check even though the first mask includes them.
        /// </summary>
        public double CalculatePipsDifference()
        {
            if ((InstrumentType & (InstrumentTypes.Fx
                                   | InstrumentTypes.FxSwap
                                   | InstrumentTypes.FuturesAndForwards
                                   | InstrumentTypes.Spot
                                   | InstrumentTypes.SpotTomNext
                                   | InstrumentTypes.FxOption
                                   | InstrumentTypes.Cfd
                                   | InstrumentTypes.CfdOption))
                == 0
                || (InstrumentType & InstrumentTypes.FxOption) > 0)
                return double.NaN;
            // Difference is oriented so a favourable move is positive: close minus open for Buy,
            // open minus close otherwise.
            var pipsDifference = BuySell == BuySellType.Buy
                                     ? Close - Open
                                     : Open - Close;
            // Scales by 10^Decimals and rounds to whole pips, or to one decimal when decimal pips
            // are allowed: Buy at 1.1000 closing at 1.1025 with 4 decimals gives 0.0025 × 10000 =
            // 25.
            return Rounding.RoundToDecimals(
                pipsDifference * Math.Pow(10, Decimals),
                InstrumentData.AllowDecimalPips ? 1 : 0);
        }

        /// <summary>
        /// Gate used by every cached getter; after a call the flag holds the negation of the
        /// calculation's result, so a failed calculation is retried on the next read.
        /// </summary>
        private void CalculateProfitLossIfNeeded()
        {
            if (RecalculateProfitLoss)
                RecalculateProfitLoss = CalculateProfitLoss();
        }

        private bool CalculateProfitLoss()
        {
            return CalculateProfitLossComponents(out _profitLossInstrumentCurrency, out _profitLossEntityCurrency);
        }

        /// <summary>
        /// Feeds direction, margin/cash classification, prices, total costs, both conversion rates,
        /// figure size and absolute amount into the shared routine, which fills both component
        /// sets, and inverts its boolean result.
        /// </summary>
        private bool CalculateProfitLossComponents(out ProfitLossComponents instrument,
                                                   out ProfitLossComponents account)
        {
            var result = !ProfitLossCalculationLogic.CalculateProfitLossComponents(
                BuySell,
                IsMarginProduct,
                _nettingDetails.OpeningPrice,
                _nettingDetails.ClosingPrice,
                _nettingDetails.OpenCosts.Total,
                _nettingDetails.CloseCosts.Total,
                OpenExchangeRate,
                CloseExchangeRate,
                FigureSize,
                Amount,
                out instrument,
                out account);
            return result;
        }

        /// <summary>
        /// Replaces every input only when the netting details differ; if they match, nothing is
        /// copied even when account, client or instrument data differ. Returns whether the state
        /// changed.
        /// </summary>
        public bool UpdateState(ClosedPositionModelItem updatedState)
        {
            var stateUpdated = !Equals(updatedState);
            if (stateUpdated)
            {
                // Raising the dirty flag makes the next profit-and-loss read recompute against the
                // new inputs.
                RecalculateProfitLoss = true;
                _nettingDetails = updatedState._nettingDetails;
                _instrumentData = updatedState._instrumentData;
                _account = updatedState._account;
                _client = updatedState._client;
                _openingPositionInfo = updatedState._openingPositionInfo;
                _closingPositionInfo = updatedState._closingPositionInfo;
            }
            return stateUpdated;
        }

        /// <summary>
        /// Identity of a closed item is decided by its netting details alone, compared with the
        /// inequality operator.
        /// </summary>
        private bool Equals(ClosedPositionModelItem otherItem)
        {
            if (_nettingDetails != otherItem._nettingDetails)
                return false;
            return true;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a ClosedPositionModelItem, including null, compares unequal.
            var otherItem = obj as ClosedPositionModelItem;
            return otherItem != null && Equals(otherItem);
        }

        /// <summary>
        /// Hash is based on the netting details' item identifier.
        /// </summary>
        public override int GetHashCode()
        {
            return ItemId.GetHashCode();
        }
        #endregion (MarketValue)
        #endregion (IPositionModelItem)

        #region Not Applicable To Closed Positions
        /// <summary>
        /// Open-interest, option greeks and volatility have no meaning for a closed position and
        /// are fixed at NaN or the enum default.
        /// </summary>
        public double OpenInterest => double.NaN;

        public OpenCloseType OpenClose => default(OpenCloseType);

        public double Delta => double.NaN;

        public double Gamma => double.NaN;

        public double Theta => double.NaN;

        public double Vega => double.NaN;

        public double VolatilityMid => double.NaN;
        #endregion (Not Applicable To Closed Positions)
    }
}
