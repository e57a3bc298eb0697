/*
 * Models one trading position for display, turning live price-feed updates and stored exchange
 * rates into prices, exposure, accrued-interest values, pip and percent differences, and tooltip
 * text. Subclasses supply the raw trade data and the profit/loss numbers through abstract members;
 * this base decides which market price counts as the close price and converts values between
 * instrument, account and client-base currency. Feed updates arrive through UpdatePrice, and rate
 * setters and price clears raise RecalculateProfitLoss; CalculateProfitLossIfNeeded then runs the
 * subclass calculation once per raised flag. IsInAllAccountsMode switches every paired figure
 * between account currency and client-base currency.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.PriceManager;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

#endregion

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    #region Public Types

    /// <summary>
    /// Base for position rows. The subclass owns the trade data and the profit/loss results; this
    /// class owns the price subscription state, the order links, the exchange rates and the choice
    /// of close price. A subclass is expected to call CalculateMarketSide once BuySell is known,
    /// because CurrentPrice and Close depend on the side it stores.
    /// </summary>
    public abstract class PositionModelItemBase : PriceSubscriptionModelItem, IPositionModelItem, IInstrumentPriceFormattingAware
    {
        #region Fields

        private readonly string _accountId;
        /// <summary>
        /// Price wrappers built in the constructor over this item, so the IPrice properties below
        /// always read the item's current values rather than a snapshot.
        /// </summary>
        private readonly DoublePriceWrapper<IPositionModelItem> _stopPrice;
        private readonly DoublePriceWrapper<IPositionModelItem> _limitPrice;
        private readonly DoublePriceWrapper<IPositionModelItem> _openPrice;
        private readonly DoublePriceWrapper<IPositionModelItem> _pipsDifference;
        private readonly MidPrice _midPrice;
        private readonly ForexOptionInfo _forexOptionInfo;
        /// <summary>
        /// Supplied by the constructor and replaced through the protected NetOrders setter; when
        /// null, the NetOrders getter falls back to NetOrders.Zero or null.
        /// </summary>
        private NetOrders _netOrders;
        private int _subscriptionId;
        /// <summary>
        /// Chosen by CalculateMarketSide from BuySell; CurrentPrice returns the bid only when this
        /// is Bid and returns the ask for any other value.
        /// </summary>
        private MarketSide _marketSide;
        private readonly string _itemId;
        private readonly bool _useSidedProfitLossCalculations;

        #region RtcOptions extra fields
        /// <summary>
        /// Not readonly, because UpdateState replaces it with the incoming item's instrument data.
        /// </summary>
        private InstrumentData _instrumentData;

        #endregion

        #region Exchange rate info

        /// <summary>
        /// NaN means no usable rate is known. The setters store NaN for values near zero, so NaN
        /// spreads through every converted figure until a real rate arrives.
        /// </summary>
        private double _exchangeRateInstrumentToAccountRaw = double.NaN;
        private double _exchangeRateAccountToClientBaseRaw = double.NaN;

        /// <summary>
        /// Returned by CurrentExchangeRateInstrumentToAccountCutPercent only when the account and
        /// instrument currencies differ; otherwise that getter returns 0.
        /// </summary>
        private double _exchangeRateInstrumentToAccountCutPercent = double.NaN;

        #endregion
        #endregion

        #region Abstract Properties

        /// <summary>
        /// Abstract members supply the subclass's trade data and its profit/loss results in
        /// instrument, account and client-base currency; the members below combine them.
        /// </summary>
        public abstract string NetPositionId { get; }
        public abstract bool HasParentPosition { get; }
        public abstract string InstrumentCurrencyCode { get; }
        public abstract string AccountBaseCurrencyCode { get; }
        public abstract int ClientId { get; }
        public abstract DateTime ExpiryDate { get; }
        public abstract double Strike { get; }
        public abstract OpenCloseType OpenClose { get; }
        public abstract PutCallType PutCall { get; }
        public abstract bool CanExercise { get; }
        public abstract PositionStatus Status { get; }
        protected abstract bool PriceOverride { get; }
        public abstract double EffectiveYield { get; }
        public abstract double BondDuration { get; }
        public abstract double OpenAccruedInterest { get; }
        public abstract double CloseAccruedInterest { get; }
        public abstract double NominalValueAtCloseAccountCurrency { get; }
        public abstract double NominalValueAtOpenAccountCurrency { get; }
        public abstract double NominalValueAtCloseClientBaseCurrency { get; }
        public abstract double NominalValueAtOpenClientBaseCurrency { get; }
        public abstract PositionCosts OpenCostsInstrumentCurrency { get; }
        public abstract PositionCosts CloseCostsInstrumentCurrency { get; }
        public abstract double ClosedProfitLossInstrumentCurrency { get; }
        public abstract double RateProfitLossInstrumentCurrency { get; }
        public abstract double ProfitLossIncludingCostsInstrumentCurrency { get; }
        public abstract PositionCosts OpenCostsAccountCurrency { get; }
        public abstract PositionCosts CloseCostsAccountCurrency { get; }
        public abstract double ClosedProfitLossAccountCurrency { get; }
        public abstract double RateProfitLossAccountCurrency { get; }
        public abstract double ConversionProfitLossAccountCurrency { get; }
        public abstract double CostsAccountCurrency { get; }
        public abstract double ProfitLossIncludingCostsAccountCurrency { get; }
        public abstract PositionCosts OpenCostsClientBaseCurrency { get; }
        public abstract PositionCosts CloseCostsClientBaseCurrency { get; }
        public abstract double ClosedProfitLossClientBaseCurrency { get; }
        public abstract double RateProfitLossClientBaseCurrency { get; }
        public abstract double ConversionProfitLossClientBaseCurrency { get; }
        public abstract double CostsClientBaseCurrency { get; }
        public abstract double ProfitLossIncludingCostsClientBaseCurrency { get; }
        public abstract bool UsesLockingOfConversionRates { get; }
        public abstract bool OpenUsesRealConversionRate { get; }
        public abstract bool CloseUsesRealConversionRate { get; }
        protected abstract double OpenExchangeRateInstrumentToAccount { get; }
        public abstract double OpenExchangeRateInstrumentToAccountCutPercent { get; }
        protected abstract double CloseExchangeRateInstrumentToAccount { get; }
        public abstract double CloseExchangeRateInstrumentToAccountCutPercent { get; }
        public abstract PositionTypes PositionType { get; }
        public abstract double Open { get; }
        public abstract BuySellType BuySell { get; }
        public abstract TradeType TradeType { get; }
        public abstract DateTime OpenValueDate { get; }
        public abstract DateTime CloseValueDate { get; }
        protected abstract Instrument PositionInstrument { get; }
        public abstract PositionLockReason PositionLockReason { get; }

        #endregion

        /// <summary>
        /// Sets up an item whose price data exists only when instrumentData is non-null and valid;
        /// otherwise CurrentInstrumentPrice and _midPrice stay null and every price-based figure
        /// below yields NaN or null.
        /// </summary>
        protected PositionModelItemBase(InstrumentData instrumentData, string accountId, string itemId, int subsId,
            string clientBaseCurrencyCode, bool useSidedProfitLossCalculations, NetOrders netOrders)
        {
            // Starts raised so that the first CalculateProfitLossIfNeeded call always runs the
            // subclass calculation.
            RecalculateProfitLoss = true;
            _instrumentData = instrumentData;
            _accountId = accountId;
            _itemId = itemId;
            _subscriptionId = subsId;
            // The selectors fall back to 0 only when the item is not a PositionModelItemBase; Stop
            // and Limit themselves give NaN when no order is attached.
            _stopPrice = new RelatedOrderPriceWrapper(this, item => (item as PositionModelItemBase)?.Stop ?? 0);
            _limitPrice = new RelatedOrderPriceWrapper(this, item => (item as PositionModelItemBase)?.Limit ?? 0);
            _openPrice = new DoublePriceWrapper<IPositionModelItem>(this, item => item.Open);
            // Pip difference is wrapped like a price, so it is computed on demand through
            // CalculatePipsDifference each time the wrapper reads it.
            _pipsDifference = new DoublePipsWrapper<IPositionModelItem>(this, item => item.CalculatePipsDifference());
            _forexOptionInfo = new ForexOptionInfo();
            _useSidedProfitLossCalculations = useSidedProfitLossCalculations;
            ClientBaseCurrencyCode = clientBaseCurrencyCode;
            // Stays NaN until UpdatePrice receives a valid BoxedPrice feed field, so a boxed-price
            // close price is NaN before then.
            BoxedPrice = double.NaN; // RTC Options
            _netOrders = netOrders;
            if (instrumentData != null && instrumentData.IsValid)
            {
                // The mid price is built over the same price data object, so it follows each later
                // Update on CurrentInstrumentPrice.
                CurrentInstrumentPrice = new InstrumentPriceData(instrumentData);
                _midPrice = new MidPrice(CurrentInstrumentPrice);
            }
        }

        #region Protected Properties

        protected InstrumentPriceData CurrentInstrumentPrice { get; }
        /// <summary>
        /// Dirty flag read by CalculateProfitLossIfNeeded. Price updates, price clears and changed
        /// exchange rates set it; the subclass calculation's return value resets it.
        /// </summary>
        protected bool RecalculateProfitLoss { get; set; }
        #endregion

        #region Common Properties
        public OrderInfo StopOrder { get; set; }
        public OrderInfo LimitOrder { get; set; }
        #endregion

        #region Position status

        /// <summary>
        /// Sub-class will override to provide a more sophisticated implementation.
        /// </summary>
        public virtual bool LockedByBackoffice => false;

        public virtual bool HasRelatedMarketOrder { get; set; }

        /// <summary>
        /// A stop order counts as related only when it points at a position, meaning
        /// RelatedPositionId is non-zero; an attached order with id 0 does not count.
        /// </summary>
        public bool HasRelatedStopLossOrder => StopOrder != null && StopOrder.RelatedPositionId != 0;

        public bool HasRelatedTakeProfitOrder => LimitOrder != null && LimitOrder.RelatedPositionId != 0;

        /// <summary>
        /// True when any of the three kinds of related order is present; the market-order flag is
        /// set from outside, while the other two come from the attached orders.
        /// </summary>
        protected bool HasRelatedOrder =>
            HasRelatedMarketOrder || HasRelatedStopLossOrder || HasRelatedTakeProfitOrder;

        #endregion Position status

        #region General Properties

        public string ClientBaseCurrencyCode { get; }

        /// <summary>
        /// Set only by SubscriptionRejected; it is not cleared here when later prices arrive.
        /// </summary>
        public RejectReason RejectReason { get; private set; }
        #endregion

        #region Calculation flags

        /// <summary>
        /// Used for options only.
        /// </summary>
        public virtual ExerciseMethodType ExerciseMethod => ExerciseMethodType.None;

        /// <summary>
        /// Used for OUCD only.
        /// </summary>
        public virtual DateTime SpotDate => DateTime.MinValue;

        /// <summary>
        /// Used for OUCD only.
        /// </summary>
        public virtual DateTime PremiumDate => DateTime.MinValue;

        /// <summary>
        /// Used for OUCD only.
        /// </summary>
        public virtual DateTime ClosePremiumDate => DateTime.MinValue;
        #endregion Calculation flags

        #region Position enhancements

        #region Stop order

        #region Properties

        /// <summary>
        /// When no stop order is attached, the type reads as None and every numeric stop field
        /// reads as NaN, so callers test for NaN rather than for zero.
        /// </summary>
        public OrderType StopType => StopOrder?.OrderType ?? OrderType.None;
        public double StopDifference => (double?) StopOrder?.TrailingStopPriceDifference ?? double.NaN;
        public double Stop => (double?) StopOrder?.Price ?? double.NaN;
        public double StopAmount => (double?) StopOrder?.Amount ?? double.NaN;
        public IPrice StopPrice => _stopPrice;
        #endregion

        #endregion

        #region Limit order

        #region Properties
        /// <summary>
        /// Same convention as the stop fields: NaN when no limit order is attached.
        /// </summary>
        public double Limit => (double?) LimitOrder?.Price ?? double.NaN;
        public double LimitAmount => (double?) LimitOrder?.Amount ?? double.NaN;
        public IPrice LimitPrice => _limitPrice;
        #endregion

        #endregion

        #endregion Position enhancements

        #region Price overrides

        #region Properties
        /// <summary>
        /// Set by UpdatePrice from the feed's trade-data attributes. It makes equities use share
        /// decimals and makes TradeSubType report Dma.
        /// </summary>
        protected bool IsDmaPrice { get; set; }

        /// <summary>
        /// Flag test, so an instrument type that has either the Fx or the FxNs bit set qualifies.
        /// </summary>
        private bool HasForexRtcPrices => InstrumentData != null && (InstrumentData.Type & (InstrumentTypes.Fx | InstrumentTypes.FxNs)) > 0;

        /// <summary>
        /// Exact comparisons here, unlike the bit test above, so only these two CFD option types
        /// count as RTC.
        /// </summary>
        private bool HasCfdRtcPrices => InstrumentData != null && (InstrumentData.Type == InstrumentTypes.CfdIndexOption ||
                                        InstrumentData.Type == InstrumentTypes.CfdUsOption);
        #endregion

        #region Calculations

        /// <summary>
        /// RTC Options: returns the boxed price for an instrument, or NaN if no boxed price is available.
        /// </summary>
        private double BoxedPrice { get; set; }
        /// <summary>
        /// Used to determine which price to use to calculate profit loss.
        /// </summary>
        public ProfitLossPriceType ProfitLossPrice
        {
            // A price override always wins. Otherwise the instrument type picks the price, and the
            // sided and unsided tables differ only for bonds and Daf. Example: a Bond gives
            // LastTraded when sided and Mid when not, while a Daf gives Mid when not sided but
            // falls through to Close when sided. Any type not listed in either table gives Close.
            get
            {
                if (PriceOverride)
                {
                    return ProfitLossPriceType.Override;
                }

                if (_useSidedProfitLossCalculations)
                {
                    switch (InstrumentType)
                    {
                        case InstrumentTypes.CfdEquity:
                        case InstrumentTypes.UniversalOption:
                        case InstrumentTypes.Equity:
                        case InstrumentTypes.Bond:
                            return ProfitLossPriceType.LastTraded;
                        case InstrumentTypes.IndexOption:
                        case InstrumentTypes.FuturesOption:
                        case InstrumentTypes.CommodityOption:
                            return ProfitLossPriceType.BoxedPrice;
                    }
                }
                else
                {
                    switch (InstrumentType)
                    {
                        case InstrumentTypes.CfdEquity:
                        case InstrumentTypes.UniversalOption:
                        case InstrumentTypes.Equity:
                            return ProfitLossPriceType.LastTraded;
                        case InstrumentTypes.Bond:
                        case InstrumentTypes.Daf:
                            return ProfitLossPriceType.Mid;
                        case InstrumentTypes.IndexOption:
                        case InstrumentTypes.FuturesOption:
                        case InstrumentTypes.CommodityOption:
                            return ProfitLossPriceType.BoxedPrice;
                    }
                }

                return ProfitLossPriceType.Close;
            }
        }

        /// <summary>
        /// Bonds add open accrued interest to the open price, so bond profit/loss and pip figures
        /// start from that sum; every other type uses Open as is.
        /// </summary>
        public virtual double OpenPriceForProfitLossCalculation =>
            Instrument.Type == InstrumentTypes.Bond ? Open + OpenAccruedInterest : Open;

        /// <summary>
        /// The price to use when calculating P/L. Derived classes may override this, for example for RTC Options.
        /// </summary>
        public virtual double ClosePriceForProfitLossCalculation
        {
            // Mirrors CurrentPrice's selection but returns a number. It is NaN when there is no
            // price data, when the chosen price is not valid, or when a boxed price has not yet
            // been received. Close and Override both read Close, which takes the bid or ask side
            // from _marketSide.
            get
            {
                double price = double.NaN;
                if (CurrentInstrumentPrice != null)
                {
                    switch (ProfitLossPrice)
                    {
                        case ProfitLossPriceType.LastTraded:
                            price = CurrentInstrumentPrice.LastPrice.IsValid ? CurrentInstrumentPrice.LastPrice.Value : double.NaN;
                            break;
                        case ProfitLossPriceType.Mid:
                            // With no mid price wrapper, the method returns the NaN that price was
                            // initialised to.
                            if (_midPrice == null)
                            {
                                return price;
                            }

                            price = _midPrice.IsValid ? _midPrice.Value : double.NaN;
                            break;
                        case ProfitLossPriceType.BoxedPrice:
                            // Reads the BoxedPrice field filled by UpdatePrice, not
                            // CurrentInstrumentPrice.BoxedPrice, which CurrentPrice returns for
                            // the same case.
                            price = BoxedPrice;
                            break;
                        default: // Close, Override
                            price = Close;
                            break;
                    }
                }

                return price;
            }
        }

        /// <summary>
        /// Determines whether ClosePriceForProfitLossCalculation is an estimate, or an actual final price.
        /// Derived classes may override this, for example for RTC Options.
        /// </summary>
        public virtual bool ClosePriceForProfitLossCalculationIsAnEstimate => IsOpen;

        /// <summary>
        /// The figure size of the instrument, or NaN if it is zero. Uses 0.01 for bonds.
        /// </summary>
        public double FigureSize
        {
            get
            {
                // A zero figure size becomes NaN, so any value built on FigureSize turns NaN
                // rather than zero. Bonds use 0.01 regardless of the instrument's stored size. The
                // test reads Instrument.Type, not InstrumentType.
                return Instrument.Type == InstrumentTypes.Bond ? 1 / 100d : InstrumentData.FigureSize == 0 ? double.NaN : InstrumentData.FigureSize;
            }
        }

        /// <summary>
        /// Sign convention: the close value is negative for a Sell and positive otherwise, while
        /// the open value below is negative for a Buy. For a Buy the open value is therefore
        /// negative and the close value positive, and for a Sell the reverse.
        /// </summary>
        protected double CalcNominalValueAtCloseInstrumentCurrency(double closePrice)
        {
            return
                (BuySell == BuySellType.Sell ? -1 : 1) *
                (ProfitLossCalculationLogic.CalculateMarketValue(closePrice, Amount, FigureSize));
        }

        /// <summary>
        /// Uses whichever close price ProfitLossPrice selects, so this value turns NaN whenever
        /// that price is unavailable.
        /// </summary>
        public virtual double NominalValueAtCloseInstrumentCurrency => CalcNominalValueAtCloseInstrumentCurrency(ClosePriceForProfitLossCalculation);

        public virtual double NominalValueAtOpenInstrumentCurrency =>
            (BuySell == BuySellType.Buy ? -1 : 1) *
            (ProfitLossCalculationLogic.CalculateMarketValue(OpenPriceForProfitLossCalculation, Amount, FigureSize));

        /// <summary>
        /// Each pair like this picks the client-base figure in all-accounts mode and the
        /// account-currency figure otherwise.
        /// </summary>
        public double NominalValueAtClose => IsInAllAccountsMode ? NominalValueAtCloseClientBaseCurrency : NominalValueAtCloseAccountCurrency;
        public double NominalValueAtOpen => IsInAllAccountsMode ? NominalValueAtOpenClientBaseCurrency : NominalValueAtOpenAccountCurrency;

        public string ExposureCurrencyCode
        {
            get
            {
                // FX-family types are detected by bit test. Their exposure is stated in the trade
                // currency from InstrumentData, and every other type uses InstrumentCurrencyCode.
                var isFx = (InstrumentType & (InstrumentTypes.Fx | InstrumentTypes.FxNs | InstrumentTypes.FxOption | InstrumentTypes.FxForwards |
                                              InstrumentTypes.Spot | InstrumentTypes.FxSwap | InstrumentTypes.Ndf | InstrumentTypes.CryptoCurrency)) > 0;
                string ret = isFx ? InstrumentData.GetTradeCurrency() : InstrumentCurrencyCode;
                return ret;
            }
        }
        
        public double ExposureInstrumentCurrency
        {
            get
            {
                // A closed position has no exposure. NaN is also the result for any open type not
                // listed below.
                if (!IsOpen)
                {
                    return double.NaN;
                }

                switch (InstrumentType)
                {
                    case InstrumentTypes.Fx:
                    case InstrumentTypes.FxNs:
                        // Signed amount times figure size. Example: a Buy of 100000 with figure
                        // size 1 gives 100000, and the same Sell gives -100000.
                        return (BuySell == BuySellType.Buy ? 1 : -1) * Amount * FigureSize;
                    case InstrumentTypes.FxOption:
                        // Options scale the signed amount through the forex option delta before
                        // applying the figure size.
                        return FxoSpecialFields.GetDeltaAmount((BuySell == BuySellType.Buy ? 1 : -1) * Amount) * FigureSize;
                    case InstrumentTypes.CFD:
                    case InstrumentTypes.Future:
                    case InstrumentTypes.CfdEquity:
                    case InstrumentTypes.UniversalOption:
                    case InstrumentTypes.Equity:
                    case InstrumentTypes.Bond:
                    case InstrumentTypes.Daf:
                    case InstrumentTypes.CfdIndexOption:
                    case InstrumentTypes.CfdUsOption:
                        // Instrument-priced products use the signed close value as their exposure,
                        // so it moves with the selected close price.
                        return NominalValueAtCloseInstrumentCurrency;
                }

                return double.NaN;
            }
        }

        public double ExposureAccountCurrency
        {
            get
            {
                var rawExposure = ExposureInstrumentCurrency;

                // No conversion is needed when exposure is already in account currency; NaN is
                // passed on unchanged.
                if (double.IsNaN(rawExposure) || ExposureCurrencyCode == AccountBaseCurrencyCode)
                {
                    return rawExposure;
                }

                switch (InstrumentType)
                {
                    case InstrumentTypes.Fx:
                    case InstrumentTypes.FxNs:
                        // FX exposure sits in the trade currency, so it is replaced by the close
                        // value in instrument currency before the instrument-to-account rate is
                        // applied.
                        rawExposure = NominalValueAtCloseInstrumentCurrency;
                        break;
                    case InstrumentTypes.FxOption:
                        // Option exposure is turned into instrument currency by multiplying by the
                        // mid spot.
                        rawExposure = rawExposure * FxoSpecialFields.MidSpot;
                        break;
                }

                // The rate is 1 when account and instrument currencies match, and NaN when no rate
                // is known, which makes the result NaN.
                return rawExposure * CurrentExchangeRateInstrumentToAccountRaw;
            }
        }

        public virtual double ExposureClientBaseCurrency
        {
            get
            {
                var rawExposure = ExposureInstrumentCurrency;

                // Returns the raw instrument-currency exposure when its currency already is the
                // client base. This uses the same NaN and currency check as the account version.
                if (double.IsNaN(rawExposure) || ExposureCurrencyCode == ClientBaseCurrencyCode)
                {
                    return rawExposure;
                }

                // Conversion runs in two steps, instrument to account and then account to client
                // base, so either missing rate yields NaN.
                rawExposure = ExposureAccountCurrency;

                if (double.IsNaN(rawExposure))
                {
                    return rawExposure;
                }

                return rawExposure * ExchangeRateAccountToClientBase;
            }
        }

        public virtual double Exposure => IsInAllAccountsMode ? ExposureClientBaseCurrency : ExposureAccountCurrency;

        /// <summary>
        /// Builds the calculation half of the instrument-currency exposure tooltip. It returns null
        /// when the position is closed, when exposure is NaN, or when the type is not listed below,
        /// as with CFD and Future, which have an exposure but no tip here.
        /// </summary>
        private string GetExposureCalculationTip()
        {
            if (!IsOpen)
            {
                return null;
            }

            double amount = ExposureInstrumentCurrency;

            if (double.IsNaN(amount))
            {
                return null;
            }

            switch (InstrumentType)
            {
                case InstrumentTypes.Fx:
                case InstrumentTypes.FxNs:
                    // FX and FX options show only the formatted exposure amount, with no price
                    // breakdown.
                    return Formatting.FormatCurrency(amount, ExposureCurrencyCode);
                case InstrumentTypes.FxOption:
                    return Formatting.FormatCurrency(amount, ExposureCurrencyCode);
                case InstrumentTypes.CfdEquity:
                case InstrumentTypes.UniversalOption:
                case InstrumentTypes.Equity:
                case InstrumentTypes.Bond:
                case InstrumentTypes.Daf:
                case InstrumentTypes.CfdIndexOption:
                case InstrumentTypes.CfdUsOption:
                    {
                        var sb = new StringBuilder();
                        string tip = "";

                        // The first tooltip line names the price used for the close value. An
                        // override returns a fixed text at once and skips the exposure lines. A
                        // boxed price leaves tip empty, so only the formatted arguments shape that
                        // line.
                        switch (ProfitLossPrice)
                        {
                            case ProfitLossPriceType.LastTraded:
                                tip = Strings.ToolTipCurrentLastTradedPrice1;
                                break;
                            case ProfitLossPriceType.Mid:
                                tip = Strings.ToolTipCurrentMidPrice1;
                                break;
                            case ProfitLossPriceType.Close:
                                // For a bond, the Close case describes a dirty bid or ask: a Buy
                                // is described with the bid and a Sell with the ask.
                                if (InstrumentType == InstrumentTypes.Bond)
                                {
                                    tip = BuySell == BuySellType.Buy ? Strings.ToolTipCurrentDirtyBidPrice1 : Strings.ToolTipCurrentDirtyAskPrice1;
                                }
                                else
                                {
                                    tip = BuySell == BuySellType.Buy ? Strings.ToolTipCurrentBidPrice1 : Strings.ToolTipCurrentAskPrice1;
                                }
                                break;
                            case ProfitLossPriceType.Override:
                                return Strings.ToolTipClosePriceBasedOnOverride;
                        }
                        var rawAmount = BuySell == BuySellType.Buy ? Amount : -Amount;
                        sb.AppendFormat(tip,
                            Formatting.FormatMarketPrice(ClosePriceForProfitLossCalculation, InstrumentData));
                        sb.Append(Environment.NewLine + Environment.NewLine);
                        sb.AppendFormat(Strings.ToolTipExposure1, Formatting.FormatCurrency(amount, ExposureCurrencyCode, true));
                        sb.Append(Environment.NewLine);
                        // Bonds with a fractional amount are shown with two decimals. Example:
                        // 1500.5 leaves a fraction of 0.5 above epsilon and shows two decimals,
                        // while 1500 uses the whole-number settings.
                        var hasDecimals = InstrumentType == InstrumentTypes.Bond && Math.Abs(rawAmount - Math.Truncate(rawAmount)) > double.Epsilon;
                        var dispRawAmount = Formatting.FormatAmount(
                            rawAmount,
                            maxDecimals: hasDecimals ? 2 : 0,
                            minDecimals: hasDecimals ? 2 : 16);

                        // A NaN figure size also differs from 1 and so takes the three-argument
                        // ratio template.
                        if (FigureSize != 1)
                        {
                            sb.AppendFormat(Strings.ToolTipExposureCalculationWithRatio3,
                                dispRawAmount,
                                Formatting.FormatMarketPrice(ClosePriceForProfitLossCalculation, InstrumentData),
                                FigureSize);
                        }
                        else
                        {
                            sb.AppendFormat(Strings.ToolTipExposureCalculation2,
                                dispRawAmount,
                                Formatting.FormatMarketPrice(ClosePriceForProfitLossCalculation, InstrumentData));
                        }

                        return sb.ToString();
                    }
            }

            return null;
        }

        public string ExposureInstrumentCurrencyCalculationTip
        {
            get
            {
                // Prefixes the calculation with the general exposure info text, and passes on null
                // when no calculation applies.
                string calculation = GetExposureCalculationTip();

                if (calculation == null)
                {
                    return null;
                }

                return Strings.ToolTipExposureInfoText + Environment.NewLine + calculation;
            }
        }

        public string ExposureAccountCurrencyCalculationTip
        {
            get
            {
                var tip = Strings.ToolTipExposureAccountCurrencyInfoText;

                // When the exposure currency is already the account currency, only the info text
                // is shown, with no rate line.
                if (ExposureCurrencyCode == AccountBaseCurrencyCode)
                {
                    return tip;
                }

                double rate;

                switch (InstrumentType)
                {
                    case InstrumentTypes.Fx:
                    case InstrumentTypes.FxNs:
                        // FX needs the mid price to turn trade-currency exposure into instrument
                        // currency; without price data the tooltip is null.
                        if (MidPrice == null)
                        {
                            return null;
                        }
                        // Combined rate equals mid price times instrument-to-account rate.
                        // Example: mid 1.25 and rate 0.8 give 1.0.
                        rate = MidPrice.Value * CurrentExchangeRateInstrumentToAccountRaw;
                        break;
                    case InstrumentTypes.FxOption:
                        rate = FxoSpecialFields.MidSpot * CurrentExchangeRateInstrumentToAccountRaw;
                        break;
                    default:
                        rate = CurrentExchangeRateInstrumentToAccountRaw;
                        break;
                }

                // A missing exchange rate or mid spot leaves NaN, and the whole tooltip is then
                // dropped rather than shown with a NaN rate.
                if (double.IsNaN(rate))
                {
                    return null;
                }

                // The combined rate is passed to FormatPrice with 8, so small conversion factors
                // stay visible.
                return tip + Environment.NewLine + string.Format(
                           Strings.ToolTipExposureCurrencyRate1,
                    Formatting.FormatPrice(rate, 8));
            }
        }

        public virtual string ExposureClientBaseCurrencyCalculationTip
        {
            get
            {
                var tip = Strings.ToolTipExposureBaseCurrencyInfoText;

                if (ExposureCurrencyCode == ClientBaseCurrencyCode)
                {
                    return tip;
                }

                double rate;

                switch (InstrumentType)
                {
                    case InstrumentTypes.Fx:
                    case InstrumentTypes.FxNs:
                        if (MidPrice == null)
                        {
                            return null;
                        }
                        // Three-factor chain for FX, going from trade currency to instrument, then
                        // to account, then to client base.
                        rate = MidPrice.Value * ExchangeRateAccountToClientBase * CurrentExchangeRateInstrumentToAccountRaw;
                        break;
                    case InstrumentTypes.FxOption:
                        rate = FxoSpecialFields.MidSpot * ExchangeRateAccountToClientBase * CurrentExchangeRateInstrumentToAccountRaw;
                        break;
                    default:
                        // conversion rate via ClientBaseCurrency to AccountCurrency * exchange rate from InstrumentCurrency to AccountCurrency
                        rate = ExchangeRateAccountToClientBase * CurrentExchangeRateInstrumentToAccountRaw;
                        break;
                }

                if (double.IsNaN(rate))
                {
                    return null;
                }

                return tip + Environment.NewLine + string.Format(
                    Strings.ToolTipExposureCurrencyRate1,
                    Formatting.FormatPrice(rate, 8));
            }
        }

        /// <summary>
        /// Accrued interest values use the same sign convention as the nominal values: negative at
        /// open for a Buy and negative at close for a Sell.
        /// </summary>
        public virtual double OpenAccruedInterestValueInstrumentCurrency =>
            (BuySell == BuySellType.Buy ? -1 : 1) * (ProfitLossCalculationLogic.CalculateMarketValue(OpenAccruedInterest, Amount, FigureSize));

        public virtual double CloseAccruedInterestValueInstrumentCurrency =>
            (BuySell == BuySellType.Sell ? -1 : 1) * (ProfitLossCalculationLogic.CalculateMarketValue(CloseAccruedInterest, Amount, FigureSize));

        /// <summary>
        /// The ratio of account-currency to instrument-currency nominal value acts as the effective
        /// conversion factor for the interest. A zero instrument nominal value makes the double
        /// division give infinity or NaN.
        /// </summary>
        protected virtual double OpenAccruedInterestValueAccountCurrency =>
            (BuySell == BuySellType.Buy ? -1 : 1) * NominalValueAtOpenAccountCurrency / NominalValueAtOpenInstrumentCurrency * OpenAccruedInterestValueInstrumentCurrency;

        protected virtual double CloseAccruedInterestValueAccountCurrency =>
            (BuySell == BuySellType.Sell ? -1 : 1) * NominalValueAtCloseAccountCurrency / NominalValueAtCloseInstrumentCurrency * CloseAccruedInterestValueInstrumentCurrency;

        protected virtual double OpenAccruedInterestValueClientBaseCurrency =>
            (BuySell == BuySellType.Buy ? -1 : 1) * NominalValueAtOpenClientBaseCurrency / NominalValueAtOpenInstrumentCurrency * OpenAccruedInterestValueInstrumentCurrency;

        protected virtual double CloseAccruedInterestValueClientBaseCurrency =>
            (BuySell == BuySellType.Sell ? -1 : 1) * NominalValueAtCloseClientBaseCurrency / NominalValueAtCloseInstrumentCurrency * CloseAccruedInterestValueInstrumentCurrency;

        public double OpenAccruedInterestValue => IsInAllAccountsMode ? OpenAccruedInterestValueClientBaseCurrency : OpenAccruedInterestValueAccountCurrency;
        public double CloseAccruedInterestValue => IsInAllAccountsMode ? CloseAccruedInterestValueClientBaseCurrency : CloseAccruedInterestValueAccountCurrency;

        /// <summary>
        /// Both fall back when price data is missing: a missing instrument gives DateTime.MinValue
        /// and missing price data gives NaN. The option Greeks below follow the same NaN rule.
        /// </summary>
        public DateTime NoticeDate => InstrumentData != null ? InstrumentData.NoticeDate : DateTime.MinValue;

        public double OpenInterest => CurrentInstrumentPrice != null ? CurrentInstrumentPrice.OpenInterest : double.NaN;

        #region Options
        public double VolatilityMid => CurrentInstrumentPrice != null ? CurrentInstrumentPrice.VolatilityMid : double.NaN;

        public double Delta => CurrentInstrumentPrice != null ? CurrentInstrumentPrice.Delta : double.NaN;

        public double Gamma => CurrentInstrumentPrice != null ? CurrentInstrumentPrice.Gamma : double.NaN;

        public double Theta => CurrentInstrumentPrice != null ? CurrentInstrumentPrice.Theta : double.NaN;

        public double Vega => CurrentInstrumentPrice != null ? CurrentInstrumentPrice.Vega : double.NaN;
        #endregion Options
        /// <summary>
        /// Both cost objects are returned by the subclass and are read here without a null check.
        /// </summary>
        public double CostsInstrumentCurrency => OpenCostsInstrumentCurrency.Total + CloseCostsInstrumentCurrency.Total;

        public bool UsesRealConversionRate => OpenUsesRealConversionRate || CloseUsesRealConversionRate;

        /// <summary>
        /// Chooses the currency of every paired figure. When true, the combined figures report
        /// client-base currency; when false, account currency.
        /// </summary>
        public bool IsInAllAccountsMode { get; set; }

        public PositionCosts OpenCosts => IsInAllAccountsMode ? OpenCostsClientBaseCurrency : OpenCostsAccountCurrency;
        public PositionCosts CloseCosts => IsInAllAccountsMode ? CloseCostsClientBaseCurrency : CloseCostsAccountCurrency;
        public double RateProfitLoss => IsInAllAccountsMode ? RateProfitLossClientBaseCurrency : RateProfitLossAccountCurrency;
        public double ConversionProfitLoss => IsInAllAccountsMode ? ConversionProfitLossClientBaseCurrency : ConversionProfitLossAccountCurrency;
        public double Costs => IsInAllAccountsMode ? CostsClientBaseCurrency : CostsAccountCurrency;
        public double ProfitLossIncludingCosts => IsInAllAccountsMode ? ProfitLossIncludingCostsClientBaseCurrency : ProfitLossIncludingCostsAccountCurrency;
        /// <summary>
        /// Rate from instrument currency to account currency. If AccountCurrency == InstrumentCurrency,
        /// the return value will always be 1.
        /// </summary>
        public double CurrentExchangeRateInstrumentToAccountRaw
        {
            // Same currency always gives 1, whatever was stored; otherwise the stored value is
            // returned, which is NaN until a usable rate is set.
            get
            {
                if (AccountBaseCurrencyCode == InstrumentCurrencyCode)
                {
                    return 1;
                }

                return _exchangeRateInstrumentToAccountRaw;
            }

            set
            {
                // Assigning an unchanged value returns early, so it neither touches the stored
                // rate nor raises the recalculation flag.
                if (!MathHelper.DoublesDiffer(_exchangeRateInstrumentToAccountRaw, value))
                {
                    return;
                }

                // Values near zero, as judged by MathHelper.AlmostEqual2 with 2, are stored as NaN
                // so that conversions fail visibly instead of producing zeros.
                if (MathHelper.AlmostEqual2(value, 0, 2))
                {
                    _exchangeRateInstrumentToAccountRaw = double.NaN;
                }
                else
                {
                    _exchangeRateInstrumentToAccountRaw = value;
                }

                RecalculateProfitLoss = true;
            }
        }

        public double CurrentExchangeRateInstrumentToAccountCutPercent
        {
            get
            {
                if (AccountBaseCurrencyCode == InstrumentCurrencyCode)
                {
                    // With no conversion between instrument and account currency there is no cut,
                    // so 0 is reported.
                    return default(double);
                }

                return _exchangeRateInstrumentToAccountCutPercent;
            }
            set
            {
                _exchangeRateInstrumentToAccountCutPercent = value;
            }
        }

        /// <summary>
        /// Open rate from instrument currency to client base currency. Uses the rates from and to account.
        /// Derived classes will normally use their own method of caclculation for this rate.
        /// </summary>
        public virtual double OpenExchangeRateInstrumentToClientBase => OpenExchangeRateInstrumentToAccount * ExchangeRateAccountToClientBase;
        /// <summary>
        /// The value multiplies the close instrument-to-account rate by the account-to-client-base
        /// rate; NaN in either factor makes the product NaN.
        /// </summary>
        protected virtual double CloseExchangeRateInstrumentToClientBase => CloseExchangeRateInstrumentToAccount * ExchangeRateAccountToClientBase;

        /// <summary>
        /// A rate is never an estimate when no conversion happens; otherwise it counts as an
        /// estimate unless the subclass reports a real conversion rate for that side.
        /// </summary>
        public virtual bool OpenExchangeRateInstrumentToAccountIsAnEstimate =>
            AccountBaseCurrencyCode == InstrumentCurrencyCode ? false : !OpenUsesRealConversionRate;

        public virtual bool CloseExchangeRateInstrumentToAccountIsAnEstimate =>
            AccountBaseCurrencyCode == InstrumentCurrencyCode ? false : !CloseUsesRealConversionRate;

        /// <summary>
        /// Rate from account currency to client base currency. If AccountCurrency == ClientBaseCurrency,
        /// the return value will always be 1.
        /// </summary>
        public double ExchangeRateAccountToClientBase
        {
            get
            {
                // A missing currency code on either side makes the rate unknown, before equality
                // is even tested.
                if (string.IsNullOrEmpty(AccountBaseCurrencyCode) || string.IsNullOrEmpty(ClientBaseCurrencyCode))
                {
                    return double.NaN;
                }

                if (AccountBaseCurrencyCode == ClientBaseCurrencyCode)
                {
                    return 1;
                }

                // The setter already stores NaN for near-zero input, so this check covers only the
                // stored value as read here.
                if (MathHelper.AlmostEqual2(_exchangeRateAccountToClientBaseRaw, 0, 2))
                {
                    return double.NaN;
                }

                return _exchangeRateAccountToClientBaseRaw;
            }
            set
            {
                if (!MathHelper.DoublesDiffer(_exchangeRateAccountToClientBaseRaw, value))
                {
                    return;
                }

                if (MathHelper.AlmostEqual2(value, 0, 2))
                {
                    _exchangeRateAccountToClientBaseRaw = double.NaN;
                }
                else
                {
                    _exchangeRateAccountToClientBaseRaw = value;
                }

                RecalculateProfitLoss = true;
            }
        }

        /// <summary>
        /// Used to calculate the profit/loss of a position in percent.
        /// </summary>
        public virtual double ProfitLossPercent
        {
            get
            {
                // A zero or negative amount yields NaN instead of dividing. Otherwise the result
                // is profit/loss over open nominal value times 100, and the sign of that open
                // value is negative for a Buy.
                if (Amount <= double.Epsilon)
                {
                    return double.NaN;
                }

                return ProfitLossIncludingCostsInstrumentCurrency / NominalValueAtOpenInstrumentCurrency * 100;
            }
        }

        public double PercentPrice
        {
            get
            {
                if (Open == 0)
                {
                    return double.NaN;
                }
                // An open price that rounds to zero at the instrument's precision also yields NaN.
                // Example: with 4 decimals and decimal pips allowed, 0.000001 rounded to 5
                // decimals becomes 0.
                if (Rounding.RoundToDecimals(Open, Math.Abs(Decimals) + (InstrumentData.AllowDecimalPips ? 1 : 0)) == 0)
                {
                    return double.NaN;
                }
                if (BuySell == BuySellType.Sell)
                {
                    // Example: open 100 and close 105 give 5 for a Buy and -5 for a Sell. A NaN
                    // close gives NaN.
                    return (Open - Close) * 100 / Open;
                }
                else
                {
                    return (Close - Open) * 100 / Open;
                }
            }
        }

        public IPrice OpenPrice => _openPrice;
        public IPrice PipsDifference => _pipsDifference;

        public virtual IPrice ClosePrice => CurrentPrice;

        /// <summary>
        /// Follows CurrentPrice, so the side or kind of price depends on ProfitLossPrice and
        /// _marketSide; NaN if that price is missing or invalid.
        /// </summary>
        public virtual double Close => CurrentPrice?.IsValid == true ? CurrentPrice.Value : double.NaN;

        public virtual int Decimals
        {
            get
            {
                // Equities priced through DMA use share decimals; every other case uses the
                // instrument's decimals. DisplayDecimals below follows the same rule.
                if (IsDmaPrice && Instrument != null && Instrument.Type == InstrumentTypes.Equity)
                {
                    return InstrumentData.ShareDecimals;
                }

                return InstrumentData.Decimals;
            }
        }

        public virtual int DisplayDecimals
        {
            get
            {
                if (IsDmaPrice && Instrument != null && Instrument.Type == InstrumentTypes.Equity)
                {
                    return InstrumentData.ShareDecimals;
                }

                return InstrumentData.DisplayDecimals;
            }
        }

        public string ItemId => _itemId;

        public override int SubscriptionId
        {
            get { return _subscriptionId; }
            set { _subscriptionId = value; }
        }
        public override InstrumentData InstrumentData => _instrumentData;
        /// <summary>
        /// Exchange data is exposed only for valid instrument data that marks its exchange data as
        /// public; in every other case this is null.
        /// </summary>
        public ExchangeData Exchange => _instrumentData == null || !_instrumentData.IsValid || !_instrumentData.AreExchangeDataPublic ? null : _instrumentData.Exchange;
        /// <summary>
        /// Without valid instrument data, the category is derived from the position's own
        /// instrument type by the static helper.
        /// </summary>
        public InstrumentCategory InstrumentCategory => InstrumentData == null || !InstrumentData.IsValid ? Dalneza.Mits2.Communication.Clients.InstrumentData.GetInstrumentCategory(PositionInstrument.Type) : InstrumentData.InstrumentCategory;

        public abstract Instrument Instrument { get; }
        /// <summary>
        /// Prefers the position's own instrument and falls back to the instrument data viewed as an
        /// Instrument.
        /// </summary>
        public string Symbol => PositionInstrument == null ? ((Instrument)InstrumentData).Symbol : PositionInstrument.Symbol;

        public string Description
        {
            get
            {
                if (InstrumentData == null || !InstrumentData.IsValid)
                {
                    return PositionInstrument.Symbol;
                }
                else
                {
                    return InstrumentData.Description;
                }
            }
        }

        public InstrumentTypes InstrumentType
        {
            get
            {
                // The instrument data's type is used unless it is missing or None, in which case
                // the position's own instrument type is used.
                return InstrumentData != null && InstrumentData.Type != InstrumentTypes.None
                    ? InstrumentData.Type
                    : PositionInstrument.Type;
            }
        }

        public double OpenExchangeRate => IsInAllAccountsMode ? OpenExchangeRateInstrumentToClientBase : OpenExchangeRateInstrumentToAccount;
        /// <summary>
        /// In all-accounts mode the product is computed here directly, so an override of
        /// CloseExchangeRateInstrumentToClientBase does not change this value.
        /// </summary>
        public double CloseExchangeRate => IsInAllAccountsMode ? CloseExchangeRateInstrumentToAccount * ExchangeRateAccountToClientBase : CloseExchangeRateInstrumentToAccount;
        public double CurrentExchangeRate => IsInAllAccountsMode ? CurrentExchangeRateInstrumentToAccountRaw * ExchangeRateAccountToClientBase : CurrentExchangeRateInstrumentToAccountRaw;

        public IPrice PriceForStopOrder
        {
            get
            {
                // The side is picked by stop order type: plain stops watch the ask, stop-losses
                // the bid, and last-price stops the last traded price. Any other type, including
                // None, falls back to CurrentPrice.
                if (CurrentInstrumentPrice == null)
                {
                    return null;
                }
                if (StopType == OrderType.Stop || StopType == OrderType.StopEntry)
                {
                    return CurrentInstrumentPrice.Ask;
                }
                if (StopType == OrderType.StopLoss || StopType == OrderType.StopLossEntry)
                {
                    return CurrentInstrumentPrice.Bid;
                }
                if (StopType == OrderType.LastStop || StopType == OrderType.LastStopEntry || StopType == OrderType.TrailingLastStop)
                {
                    return CurrentInstrumentPrice.LastPrice;
                }
                return CurrentPrice;
            }
        }

        public virtual IPrice CurrentPrice
        {
            get
            {
                // Returns the live price object for the P/L price kind, or null when the item has
                // no price data. For Close and Override the side comes from _marketSide, set by
                // CalculateMarketSide.
                if (CurrentInstrumentPrice != null)
                {
                    switch (ProfitLossPrice)
                    {
                        case ProfitLossPriceType.LastTraded:
                            return CurrentInstrumentPrice.LastPrice;
                        case ProfitLossPriceType.Mid:
                            return _midPrice;
                        case ProfitLossPriceType.BoxedPrice:
                            return CurrentInstrumentPrice.BoxedPrice;
                        default: // Close, Override
                            if (_marketSide == MarketSide.Bid)
                            {
                                return CurrentInstrumentPrice.Bid;
                            }
                            return CurrentInstrumentPrice.Ask;
                    }                    
                }

                return null;
            }
        }

        protected IPrice MidPrice => _midPrice;

        public IForexOptionInfo FxoSpecialFields => _forexOptionInfo;

        public override string AccountID => _accountId;

        public bool IsContractOptionsPosition => _instrumentData != null && _instrumentData.IsValid && _instrumentData.IsOption;

        /// <summary>
        /// True only for normal or dividend trades on a CFD index option instrument.
        /// </summary>
        protected bool IsCfdIndexPositionFromContractOption => (TradeType == TradeType.DivTrade || TradeType == TradeType.Normal) &&
                                                               (Instrument != null && Instrument.Type == InstrumentTypes.CfdIndexOption);

        public bool IsMarginProduct => Dalneza.Mits2.Communication.Clients.TradeHelper.IsMarginProduct(InstrumentType);
        public bool IsCashProduct => Dalneza.Mits2.Communication.Clients.TradeHelper.IsCashProduct(InstrumentType);

        public abstract string AccountDisplayName { get; }
        /// <summary>
        /// Ordinal comparison, so codes that differ only in case count as different.
        /// </summary>
        public bool ShowInstrumentToAccount => string.CompareOrdinal(InstrumentCurrencyCode, AccountBaseCurrencyCode) != 0;

        /// <summary>
        /// Account-to-base conversion is shown only in all-accounts mode, since only then are
        /// figures reported in client-base currency.
        /// </summary>
        public bool ShowAccountToBase =>
            IsInAllAccountsMode && string.CompareOrdinal(AccountBaseCurrencyCode, ClientBaseCurrencyCode) != 0;

        public bool ConversionHappening => ShowInstrumentToAccount || ShowAccountToBase;

        public abstract bool IsOpen { get; }
        public abstract bool Squarable { get; }
        public bool AllowAmountDecimals => InstrumentType == InstrumentTypes.Bond;
        public abstract bool Closable { get; }
        public abstract ExpirationCut ExpirationCut { get; }

        #region RtcOptions extra properties
        public abstract double LowerBarrier { get; }
        public abstract double UpperBarrier { get; }
        public abstract bool BarrierEventHasOccurred { get; }
        #endregion RtcOptions extra properties

        public TradeSubTypes TradeSubType
        {
            get
            {
                // Order of precedence: a DMA price wins over an RTC classification, and FX RTC is
                // checked before CFD option RTC.
                if (IsDmaPrice)
                {
                    return TradeSubTypes.Dma;
                }
                if (HasForexRtcPrices)
                {
                    return TradeSubTypes.Rtc;
                }
                if (HasCfdRtcPrices)
                {
                    return TradeSubTypes.Rtc;
                }
                return TradeSubTypes.None;
            }
        }
        public NetOrders NetOrders
        {
            get
            {
                // An explicit net-orders object wins. Otherwise an instrument that supports orders
                // for the current sub-type gets NetOrders.Zero, and one that does not gets null.
                if (_netOrders != null)
                {
                    return _netOrders;
                }

                if (InstrumentData.SupportsOrders(TradeSubType))
                {
                    return NetOrders.Zero;
                }

                return null;
            }
            protected set { _netOrders = value; }
        }

        /// <summary>
        /// The close fee. Supplied by subclasses.
        /// </summary>
        public abstract double ClosePremium { get; }

        public abstract bool TradeMakerRelated { get; set; }
        public abstract bool SocialTradeRelated { get; set; }
        #endregion Price overrides

        #region Public Methods

        public double CalculatePipsDifference()
        {
            // Only FX-family instruments have pips, and swaps are excluded even though they belong
            // to that family; everything else returns NaN.
            if ((InstrumentType & (InstrumentTypes.Fx | InstrumentTypes.FxNs | InstrumentTypes.FxOption | InstrumentTypes.FxForwards |
                                   InstrumentTypes.Spot | InstrumentTypes.FxSwap | InstrumentTypes.Ndf | InstrumentTypes.CryptoCurrency)) == 0 ||
                (InstrumentType & InstrumentTypes.FxSwap) != 0)
            {
                return double.NaN;
            }

            // Positive when the position gains. Example: a Buy opened at 1.1000 and now at 1.1025
            // with 4 decimals gives 0.0025 × 10^4 = 25, rounded to whole pips, or to one decimal
            // when decimal pips are allowed.
            var pipValue = BuySell == BuySellType.Buy ?
                ClosePriceForProfitLossCalculation - OpenPriceForProfitLossCalculation :
                OpenPriceForProfitLossCalculation - ClosePriceForProfitLossCalculation;

            return Rounding.RoundToDecimals(pipValue * Math.Pow(10, Decimals), InstrumentData.AllowDecimalPips ? 1 : 0);
        }

        #endregion Public Methods

        #region Protected Methods
        /// <summary>
        /// Same currency always gives 1, so costs and cut are ignored; otherwise the conversion is
        /// delegated to ProfitLossCalculationLogic.
        /// </summary>
        internal double GetExchangeRate(double amountToConvert, double cost, double cut, double rate)
        {
            if (AccountBaseCurrencyCode == InstrumentCurrencyCode)
            {
                return 1;
            }

            return ProfitLossCalculationLogic.CalculateExchangeRate(amountToConvert, cost, cut, rate);
        }

        protected abstract bool CalculateProfitLoss();

        protected void CalculateProfitLossIfNeeded()
        {
            if (RecalculateProfitLoss)
            {
                // The subclass result becomes the new flag value. Returning true keeps the
                // calculation pending for the next call, and returning false caches results until
                // a price update, a price clear or a rate change raises the flag again.
                RecalculateProfitLoss = CalculateProfitLoss();
            }
        }

        protected void CalculateMarketSide()
        {
            // A position with no side gets MarketSide.None, which CurrentPrice treats like any
            // non-Bid side and answers with the ask.
            _marketSide = BuySell == BuySellType.None ? MarketSide.None : PriceHelper.GetMarketSide(BuySell);
        }
        #endregion Protected Methods

        public virtual bool UpdateState(PositionModelItemBase updatedState)
        {
            // A change is detected by the field comparison in Equals plus an epsilon-tolerant
            // check of the stop and limit prices, where the orders themselves may be the same
            // while their prices differ.
            var changed = !Equals(updatedState) ||
                          !Stop.AreEqual(updatedState.Stop) ||
                          !Limit.AreEqual(updatedState.Limit);

            if (changed)
            {
                // Only the instrument data and the two order links are copied from the update, and
                // the market side is then recomputed from this item's BuySell.
                _instrumentData = updatedState._instrumentData;
                LimitOrder = updatedState.LimitOrder;
                StopOrder = updatedState.StopOrder;

                CalculateMarketSide();
            }
            return changed;
        }

        /// <summary>
        /// Identity and state comparison over type, id, symbol, category, amount, open price, net
        /// position and both orders. Amount and Open use the tolerant AreEqual, while the orders
        /// are compared with OrderInfo's != operator.
        /// </summary>
        public virtual bool Equals(PositionModelItemBase otherItem)
        {
            if (PositionType != otherItem.PositionType)
            {
                return false;
            }

            if (ItemId != otherItem.ItemId)
            {
                return false;
            }

            if (Symbol != otherItem.Symbol)
            {
                return false;
            }

            if (InstrumentCategory != otherItem.InstrumentCategory)
            {
                return false;
            }

            if (!Amount.AreEqual(otherItem.Amount))
            {
                return false;
            }

            if (!Open.AreEqual(otherItem.Open))
            {
                return false;
            }

            if (NetPositionId != otherItem.NetPositionId)
            {
                return false;
            }

            if (StopOrder != otherItem.StopOrder)
            {
                return false;
            }

            if (LimitOrder != otherItem.LimitOrder)
            {
                return false;
            }

            return true;
        }

        public OptionType GetOptionType(InstrumentTypes instrumentType)
        {
            // No contract parameters gives OptionType.None.
            return ContractParameters?.GetOptionType(instrumentType) ?? OptionType.None;
        }

        public override bool Equals(object obj)
        {
            var posItem = obj as PositionModelItemBase;
            // Any object that is not a PositionModelItemBase, null included, is unequal.
            return posItem != null && Equals(posItem);
        }

        public override int GetHashCode()
        {
            // Hashes on ItemId alone, which agrees with Equals because equal items must share an
            // ItemId.
            return ItemId.GetHashCode();
        }

        public override void ClearCurrentPrice()
        {
            // Without price data there is nothing to clear, and the recalculation flag is left as
            // it is.
            if (CurrentInstrumentPrice != null)
            {
                CurrentInstrumentPrice.ClearPrices();

                RecalculateProfitLoss = true;
            }
        }

        public override bool CurrentPriceReceived => CurrentInstrumentPrice != null && CurrentInstrumentPrice.CurrentPriceReceived;

        public override void SubscriptionRejected(RejectReason reason)
        {
            // Passing null pushes null into the price data and raises the recalculation flag
            // before the reject reason is stored.
            UpdatePrice(null);
            RejectReason = reason;
        }

        public override void UpdatePrice(List<FeedData> tradeFeedDataList)
        {
            // The price data consumes the whole list first; the loop below then picks out the
            // fields this class keeps itself.
            CurrentInstrumentPrice?.Update(tradeFeedDataList);

            if (tradeFeedDataList != null)
            {
                foreach (var feedData in tradeFeedDataList)
                {
                    switch (feedData.Field)
                    {
                        case TradeFeedField.TradeDataAttributes:
                            // The feed value is a double carrying attribute flags, so it is cast
                            // to int before being read as TradeDataAttributes.
                            var attributes = (TradeDataAttributes) (int) feedData.Value;
                            if (Instrument.Type == InstrumentTypes.Equity)
                            {
                                IsDmaPrice = (attributes & TradeDataAttributes.Dma) != 0;
                            }
                            // An FX bit test, so any type with the Fx bit set has its DMA state
                            // taken from the Headstack flag instead of the Dma flag.
                            if ((Instrument.Type & InstrumentTypes.Fx) == InstrumentTypes.Fx)
                            {
                                IsDmaPrice = (attributes & TradeDataAttributes.Headstack) != 0;
                            }
                            break;
                        case TradeFeedField.ForexOptionGamma:
                            // Invalid option fields are skipped, so the last valid Greek,
                            // volatility or spot stays in place.
                            if (feedData.IsValid)
                            {
                                _forexOptionInfo.SetRawGamma(feedData.Value);
                            }
                            break;
                        case TradeFeedField.ForexOptionDelta:
                            if (feedData.IsValid)
                            {
                                _forexOptionInfo.SetDelta(feedData.Value);
                            }
                            break;
                        case TradeFeedField.ForexOptionTheta:
                            if (feedData.IsValid)
                            {
                                _forexOptionInfo.SetTheta(feedData.Value);
                            }
                            break;
                        case TradeFeedField.ForexOptionVega:
                            if (feedData.IsValid)
                            {
                                _forexOptionInfo.SetRawVega(feedData.Value);
                            }
                            break;
                        case TradeFeedField.ForexOptionMidVol:
                            if (feedData.IsValid)
                            {
                                _forexOptionInfo.SetMidVol(feedData.Value);
                            }
                            break;
                        case TradeFeedField.SpotBid:
                            if (feedData.IsValid)
                            {
                                _forexOptionInfo.SetSpotBid(feedData.Value);
                            }
                            break;
                        case TradeFeedField.SpotAsk:
                            if (feedData.IsValid)
                            {
                                _forexOptionInfo.SetSpotAsk(feedData.Value);
                            }
                            break;
                        case TradeFeedField.BoxedPrice:
                            if (feedData.IsValid)
                            {
                                BoxedPrice = feedData.Value;
                            }
                            break;
                    }
                }
            }

            // Raised on every call, including a null list, so the next CalculateProfitLossIfNeeded
            // always recalculates.
            RecalculateProfitLoss = true;
        }

        #endregion Public Methods

        #region Public Types

        public enum PositionTypes
        {
            Position,
            NetPosition
        }

        /// <summary>
        /// Which market price feeds close values and profit/loss; ProfitLossPrice chooses among
        /// these values.
        /// </summary>
        public enum ProfitLossPriceType
        {
            Close,
            Mid,
            LastTraded,
            Override,
            BoxedPrice
        }

        #endregion Public Types
    }
    #endregion Public Types
}
