/*
 * Holds one row of a price list: it wraps an instrument, takes streamed price-feed fields through
 * SetValues, and exposes prices, sizes and dates to the grid. From that state it decides which
 * trade paths are open for the row: direct trade, request quote, order placement or trade ticket.
 * It also builds market or stop order parameters that carry a max-slippage distance. The private
 * _tradable value, the DMA/RTC flags worked out from the instrument and the account, and the
 * progress flags are shared by all of the Can* checks. ResetValues must run after the handler and
 * client information are set, because the DMA lookup needs both; the constructor does this last.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Enums;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Clients.PriceFeed;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.Model;
using Dalneza.FrontEnd.Utils;
using System.Linq;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    [Serializable]
    public class PriceListInstrument : InstrumentModelItemBase, IComparable<PriceListInstrument>
    {
        private string _instrumentGroupName;
        /// <summary>
        /// Checks LimitedIncorporatePart, then CustomerTailoredForward, then Future, and returns
        /// the first mask that shares at least one bit with the instrument's type without being
        /// equal to it. If none match, the type is returned unchanged. Because of that order, a
        /// type overlapping both the first and the last mask maps to LimitedIncorporatePart.
        /// </summary>
        private static InstrumentTypes FindAcceptableRelatedInstrumentType(Instrument instrument)
        {
            if ((instrument.Type & InstrumentTypes.LimitedIncorporatePart) != 0 && instrument.Type != InstrumentTypes.LimitedIncorporatePart)
            {
                return InstrumentTypes.LimitedIncorporatePart;
            }

            if ((instrument.Type & InstrumentTypes.CustomerTailoredForward) != 0 && instrument.Type != InstrumentTypes.CustomerTailoredForward)
            {
                return InstrumentTypes.CustomerTailoredForward;
            }

            if ((instrument.Type & InstrumentTypes.Future) != 0 && instrument.Type != InstrumentTypes.Future)
            {
                return InstrumentTypes.Future;
            }

            return instrument.Type;
        }

        /// <summary>
        /// Swaps in the related instrument of the chosen type and loads default slippage settings
        /// only when a handler is given. Without a handler, the row keeps the instrument exactly as
        /// passed.
        /// </summary>
        public PriceListInstrument(InstrumentData instrument, IInstrumentHandler handler, IClientInformation clientInformation)
            : base(instrument)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }

            var instrumentType = FindAcceptableRelatedInstrumentType(instrument);
            if (handler != null)
            {
                _instrumentHandler = handler;
                if (InstrumentData.Type != instrumentType)
                {
                    // Asks the handler for the related instrument of the chosen type. The
                    // InstrumentData setter then recomputes the DMA flag, but at this point
                    // _clientInformation is not yet assigned, so that first lookup yields
                    // Unspecified; ResetValues below redoes it.
                    InstrumentData = _instrumentHandler.GetInstrument(instrument, FindAcceptableRelatedInstrumentType(instrument), InstrumentOptions.None);
                }
                var priceDistanceData = _instrumentHandler.GetPriceDistanceData(InstrumentData);
                if (priceDistanceData != null)
                {
                    MaxSlippageFormat = priceDistanceData.MaxSlippageFormat;
                    MaxSlippageValue = priceDistanceData.MaxSlippage;
                    UseMaxSlippage = priceDistanceData.UseMaxSlippage;
                }
            }

            _clientInformation = clientInformation;

            // Runs last so that ResetIsDmaPrice inside it sees both _instrumentHandler and
            // _clientInformation, and so that every price, flag and side-specific value starts in
            // its cleared state.
            ResetValues();
        }

        public event EventHandler ValidationResultChanged;

        public double Ask
        {
            get { return InstrumentPrice.Ask.Value; }
        }

        public PriceMovement AskMovement
        {
            get { return InstrumentPrice.Ask.Movement; }
        }

        public double Bid
        {
            get { return InstrumentPrice.Bid.Value; }
        }

        public PriceMovement BidMovement
        {
            get { return InstrumentPrice.Bid.Movement; }
        }

        public double AskSize
        {
            get { return InstrumentPrice.AskSize; }
        }

        public double AskYield
        {
            get { return InstrumentPrice.AskYield; }
        }

        public double BidSize
        {
            get { return InstrumentPrice.BidSize; }
        }

        public double BidYield
        {
            get { return InstrumentPrice.BidYield; }
        }

        public double Delay
        {
            get { return InstrumentPrice.Delay; }
        }

        public DateTime ExpiryDate { get; private set; }

        public double High
        {
            get { return InstrumentPrice.High.Value; }
        }

        public double LastClose
        {
            get { return InstrumentPrice.LastClose; }
        }

        public DateTime LastUpdated
        {
            get { return InstrumentPrice.LastUpdated; }
        }

        public DateTime LastPriceUpdated
        {
            get { return InstrumentPrice.LastPriceUpdated; }
        }

        public double Low
        {
            get { return InstrumentPrice.Low.Value; }
        }

        public double Mid
        {
            get { return InstrumentPrice.Mid.Value; }
        }

        public double NetChange
        {
            get { return InstrumentPrice.NetChange; }
        }

        public double Open
        {
            get { return InstrumentPrice.Open; }
        }

        public double OpenInterest
        {
            get { return InstrumentPrice.OpenInterest; }
        }

        public double PctChange
        {
            get { return InstrumentPrice.PercentChanged; }
        }

        public double Volume
        {
            get { return InstrumentPrice.Volume; }
        }

        public DateTime SpotValueDate { get; set; }

        public DateTime MinForwardDate { get; set; }

        public DateTime SpotValueDateRequestTime { get; set; }

        public DateTime NoticeDate
        {
            get { return InstrumentData.NoticeDate; }
        }

        public bool UseEstimatedCfdPrice
        {
            // True only for the ContractsForDifference type itself, not for the leveraged or
            // non-leveraged CFD types handled elsewhere in this class.
            get { return InstrumentData != null && InstrumentData.Type == InstrumentTypes.ContractsForDifference; }
        }

        private string _account = "";

        /// <summary>
        /// The DMA decision and the Tradable state both depend on the account, so a new account
        /// clears _tradable and recomputes the DMA flag. Order checks stay blocked until the feed
        /// sends a fresh Tradable value.
        /// </summary>
        public string Account
        {
            get { return _account; }
            set
            {
                if (_account != value)
                {
                    _account = value;
                    _tradable = double.NaN;
                    ResetIsDmaPrice();
                }
            }
        }

        /// <summary>
        /// -1 is the value a row has until a caller assigns an id.
        /// </summary>
        private int _uniqueId = -1;

        public int UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; }
        }

        /// <summary>
        /// Every time a different instrument is stored, the DMA flag is recomputed, because the
        /// trade subtype depends on the instrument's type and validity.
        /// </summary>
        public override InstrumentData InstrumentData
        {
            get { return base.InstrumentData; }
            protected set
            {
                if (base.InstrumentData != value)
                {
                    base.InstrumentData = value;
                    ResetIsDmaPrice();
                }
            }
        }

        private double _amount;
        /// <summary>
        /// Reads as 0 when there is no instrument or it is not tradable, while the stored amount is
        /// kept. A changed amount clears _tradable, so CanPlaceOrder and CanLaunchTradeTicket fail
        /// until the next Tradable field arrives.
        /// </summary>
        public double Amount
        {
            get
            {
                if (InstrumentData == null || !InstrumentData.IsTradable)
                    return 0;
                return _amount;
            }
            set
            {
                if (_amount != value)
                {
                    _amount = value;
                    _tradable = double.NaN;
                }
            }
        }

        public double OptionsAmount { get; set; }

        public double SwapAsk { get; private set; }
        public double SwapBid { get; private set; }

        public double ForwardSpotAsk { get; private set; }
        public double ForwardSpotBid { get; private set; }


        public double BidMarketLiquidity { get; private set; }

        public double AskMarketLiquidity { get; private set; }

        /// <summary>
        /// Both underlying VWAP values start as NaN after ResetValues and are filled from the
        /// UnderlyingVWAP feed fields in SetValues.
        /// </summary>
        private double UnderlyingVwapBid { get; set; }

        private double UnderlyingVwapAsk { get; set; }

        /// <summary>
        /// Reference price for sell-side slippage. For a ContractsForDifference row on a non-DMA
        /// account with a positive underlying VWAP, the VWAP is used; otherwise the displayed Bid
        /// is. A NaN VWAP fails the "&gt; 0" test, so it falls back to Bid.
        /// </summary>
        private double MarketBidPrice
        {
            get
            {
                if (InstrumentData != null
                        && InstrumentData.Type == InstrumentTypes.ContractsForDifference
                        && !IsDmaAccount
                        && UnderlyingVwapBid > 0)
                {
                    return UnderlyingVwapBid;
                }

                return Bid;
            }
        }

        /// <summary>
        /// Ask-side counterpart of MarketBidPrice, with the same rule applied to the underlying
        /// VWAP ask.
        /// </summary>
        private double MarketAskPrice
        {
            get
            {
                if (InstrumentData != null
                        && InstrumentData.Type == InstrumentTypes.ContractsForDifference
                        && !IsDmaAccount
                        && UnderlyingVwapAsk > 0)
                {
                    return UnderlyingVwapAsk;
                }

                return Ask;
            }
        }

        /// <summary>
        /// Only ResetValues assigns this, to NotSet, so the slippage conversions below compute both
        /// sides and take the larger.
        /// </summary>
        private BuySellType OrderBuySell { get; set; }

        private DistanceFormat _maxSlippageFormat = DistanceFormat.NotSet;

        private bool _useMaxSlippage = false;
        /// <summary>
        /// Stop orders are a precondition. An explicit max-slippage choice then depends only on
        /// AllowLimitOrder. Without that choice, a row that supports market orders uses them
        /// (false). A row that supports only stop orders falls back to AllowLimitOrder, because a
        /// stop is then the only way to quick-trade.
        /// </summary>
        public bool UseMaxSlippage
        {
            get
            {
                if (!IsSupportedOrderType(OrderType.Stop)) { return false; }
                else if (_useMaxSlippage) { return AllowLimitOrder; }
                else if (IsSupportedOrderType(OrderType.Market)) { return false; }
                else { return AllowLimitOrder; }
            }
            set
            {
                if (_useMaxSlippage != value)
                {
                    _useMaxSlippage = value;
                }
            }
        }

        public DistanceFormat MaxSlippageFormat
        {
            get { return _maxSlippageFormat; }
            // Keeps the same absolute slippage when the unit changes. It first refreshes
            // _maxSlippage under the old format, then re-expresses that distance in the new
            // format, stores the format and recomputes. When the old format was NotSet there is
            // nothing to convert, and the current value is taken as already being in the new unit.
            set
            {
                if (_maxSlippageFormat != value)
                {
                    CalculateMaxSlippage();
                    if (_maxSlippageFormat != DistanceFormat.NotSet)
                    {
                        _maxSlippageValue = GetMaxSlippageValue(value);
                    }
                    _maxSlippageFormat = value;
                    CalculateMaxSlippage();
                }
            }
        }

        private double _maxSlippageValue;
        public double MaxSlippageValue
        {
            get { return _maxSlippageValue; }
            // DoublesDiffer stops tiny floating-point differences from triggering a recalculation.
            // A real change converts the value into the absolute distance held in MaxSlippage.
            set
            {
                if (MathHelper.DoublesDiffer(_maxSlippageValue, value))
                {
                    _maxSlippageValue = value;
                    CalculateMaxSlippage();
                }
            }
        }

        private double _maxSlippage;
        /// <summary>
        /// Absolute price distance derived from MaxSlippageValue in MaxSlippageFormat. NaN means no
        /// usable distance; the stop order prices built from it are then NaN as well.
        /// </summary>
        private double MaxSlippage
        {
            get { return _maxSlippage; }
            set
            {
                if (_maxSlippage != value)
                {
                    _maxSlippage = value;
                    OnMaxSlippageChanged();
                }
            }
        }

        private void OnMaxSlippageChanged()
        {
        }

        /// <summary>
        /// Price for a sell stop: the reference bid less the slippage distance, rounded to the
        /// MaxSlippage tick size. For example, a bid of 1.2500 with a distance of 0.0010 gives
        /// 1.2490 before tick rounding.
        /// </summary>
        private double MaxSlippageAdvancedTradeSellOrderPrice
        {
            get
            {
                if (InstrumentData == null)
                {
                    return double.NaN;
                }

                var value = MarketBidPrice - MaxSlippage;

                return Rounding.RoundPriceToTickSize(value,
                                                   InstrumentData.GetTickSize(value, TickSizeType.MaxSlippage));
            }
        }

        /// <summary>
        /// Buy-side mirror: the reference ask plus the distance, rounded the same way. For example,
        /// an ask of 1.2510 with 0.0010 gives 1.2520 before rounding.
        /// </summary>
        private double MaxSlippageAdvancedTradeBuyOrderPrice
        {
            get
            {
                if (InstrumentData == null)
                {
                    return double.NaN;
                }

                var value = MarketAskPrice + MaxSlippage;

                return Rounding.RoundPriceToTickSize(value,
                                                   InstrumentData.GetTickSize(value, TickSizeType.MaxSlippage));
            }
        }

        /// <summary>
        /// The price shown to the user for a sell stop. When the VWAP reference differs from the
        /// displayed Bid, the order price is shifted by (Bid - VWAP) so it reads relative to the
        /// quote on screen. For example, Bid 100.50, VWAP 100.40 and distance 0.20 give an order
        /// price of 100.20 and a shown price of 100.30.
        /// </summary>
        public double MaxSlippageAdvancedTradeSellPrice
        {
            get
            {
                if (InstrumentData == null)
                {
                    return double.NaN;
                }

                if (InstrumentData.Type == InstrumentTypes.ContractsForDifference && !IsDmaAccount && MathHelper.DoublesDiffer(Bid, MarketBidPrice))
                {
                    // Rounds to the instrument's decimals, using the absolute value so that a
                    // negative Decimals setting still gives a valid digit count.
                    return Rounding.RoundToDecimals(MaxSlippageAdvancedTradeSellOrderPrice + (Bid - MarketBidPrice), Math.Abs(InstrumentData.Decimals));
                }

                return MaxSlippageAdvancedTradeSellOrderPrice;


            }
        }

        /// <summary>
        /// Buy-side mirror of MaxSlippageAdvancedTradeSellPrice, shifting by (Ask - VWAP ask) only
        /// for non-DMA ContractsForDifference rows whose reference differs from Ask.
        /// </summary>
        public double MaxSlippageAdvancedTradeBuyPrice
        {
            get
            {
                

                if (InstrumentData == null)
                {
                    return double.NaN;
                }

                if (InstrumentData.Type == InstrumentTypes.ContractsForDifference && !IsDmaAccount && MathHelper.DoublesDiffer(Ask, MarketAskPrice))
                {
                    return Rounding.RoundToDecimals(MaxSlippageAdvancedTradeBuyOrderPrice + (Ask - MarketAskPrice), Math.Abs(InstrumentData.Decimals));
                }

                return MaxSlippageAdvancedTradeBuyOrderPrice;
            }
        }

        /// <summary>
        /// Turns the user's slippage value into an absolute distance: the sell side is measured
        /// from Bid and the buy side from Ask. With OrderBuySell NotSet both are computed and
        /// Math.Max keeps the wider one; if either side is NaN, Math.Max returns NaN. SetValues
        /// calls this again whenever Bid or Ask changes, because percentage-style formats depend on
        /// the price.
        /// </summary>
        private void CalculateMaxSlippage()
        {
            if (MaxSlippageFormat == DistanceFormat.NotSet)
            {
                MaxSlippage = double.NaN;
            }

            var forSell = double.NaN;
            var forBuy = double.NaN;
            var priceValueFormat = PriceValueFormatHelper.ConvertPriceDistanceFormat(MaxSlippageFormat);
            if (OrderBuySell != BuySellType.Buy)
            {
                PriceValueFormatHelper.ConvertPriceValueToMaxSlippage(MaxSlippageValue, Bid, priceValueFormat, InstrumentData, out forSell);
            }

            if (OrderBuySell == BuySellType.Sell)
            {
                MaxSlippage = forSell;
                return;
            }

            if (OrderBuySell != BuySellType.Sell)
            {
                PriceValueFormatHelper.ConvertPriceValueToMaxSlippage(MaxSlippageValue, Ask, priceValueFormat, InstrumentData, out forBuy);
            }

            if (OrderBuySell == BuySellType.Buy)
            {
                MaxSlippage = forBuy;
                return;
            }

            MaxSlippage = Math.Max(forSell, forBuy);
        }

        // Includes Max Slippage conversion too
        private double GetMaxSlippageValue(DistanceFormat format)
        {
            if (MaxSlippageFormat == format)
            {
                return MaxSlippageValue;
            }

            double forSell = double.NaN, forBuy = double.NaN;
            var conversionFormat = PriceValueFormatHelper.ConvertPriceDistanceFormat(format);
            if (OrderBuySell != BuySellType.Buy)
            {
                PriceValueFormatHelper.ConvertMaxSlippageToPriceValue(_maxSlippage, Bid, conversionFormat, InstrumentData, false, out forSell);
            }

            if (OrderBuySell == BuySellType.Sell)
            {
                return forSell;
            }

            if (OrderBuySell != BuySellType.Sell)
            {
                PriceValueFormatHelper.ConvertMaxSlippageToPriceValue(_maxSlippage, Ask, conversionFormat, InstrumentData, false, out forBuy);
            }

            if (OrderBuySell == BuySellType.Buy)
            {
                return forBuy;
            }

            return Math.Max(forSell, forBuy);
        }

        /// <summary>
        /// ResetValues clears this, so every Can* check stays false until a caller turns trading on
        /// again.
        /// </summary>
        public bool IsTradingEnabled { private get; set; }

        public bool TradeEnabled { get; set; }

        /// <summary>
        /// Uses the combined validation result, whose disclaimers are the union of the buy and sell
        /// sides, so a disclaimer on either side is enough.
        /// </summary>
        public bool ShowPreTradeDisclaimerBeforeTrade
        {
            get
            {
                var result = ValidationResult(MarketSide.None);
                if (result == null)
                {
                    return false;
                }

                return result.PreTradeDisclaimers.Count > 0;
            }
        }

        /// <summary>
        /// True for types overlapping the LimitedIncorporatePart or WellDefinedForward bits, unless
        /// the row is already priced as forex DMA. DMA and RTC are therefore exclusive for forex.
        /// </summary>
        public bool HasForexRtcPrices
        {
            get
            {
                return InstrumentData != null
                        && (InstrumentData.Type & (InstrumentTypes.LimitedIncorporatePart | InstrumentTypes.WellDefinedForward)) != InstrumentTypes.None
                        && !IsForexDmaPrice;
            }
        }

        public bool HasCfdRtcPrices
        {
            get
            {
                return InstrumentData != null
                        && (InstrumentData.Type == InstrumentTypes.LeveragedCfd
                            || InstrumentData.Type == InstrumentTypes.NonLeveragedCfd);
            }
        }

        /// <summary>
        /// Writes IsForexDmaPrice only when the value actually changes.
        /// </summary>
        private void SetIsDmaPrice(bool isDmaPrice)
        {
            if (IsForexDmaPrice != isDmaPrice)
            {
                IsForexDmaPrice = isDmaPrice;
            }
        }

        /// <summary>
        /// Recomputes the DMA flag from the current instrument and account. It is called whenever
        /// either of them changes and on every reset.
        /// </summary>
        private void ResetIsDmaPrice()
        {
            SetIsDmaPrice(DefaultTradeSubType(InstrumentData, Account) == TradeSubTypes.Dma);
        }

        /// <summary>
        /// Returns Unspecified unless the instrument is valid and the account id, client
        /// information and handler are all present. Forex-type instruments decide DMA per client
        /// through the shell; leveraged and non-leveraged CFDs decide it from the account's DMA
        /// flag. Otherwise RTC applies if RTC prices exist. HasForexRtcPrices here reads the
        /// IsForexDmaPrice value held before this recomputation.
        /// </summary>
        TradeSubTypes DefaultTradeSubType(InstrumentData instrument, string accountId)
        {
            if (instrument != null && instrument.IsValid && accountId != null &&
                _clientInformation != null && _instrumentHandler != null)
            {
                if ((instrument.Type & InstrumentTypes.MajorBullionExotic) != 0)
                {
                    var client = _clientInformation.GetClient(accountId);
                    if (client != null)
                    {
                        if (ClientStation.Shell.Instruments.WillBeForexDmaTraded(instrument, client))
                        {
                            return TradeSubTypes.Dma;
                        }
                        if (HasForexRtcPrices)
                        {
                            return TradeSubTypes.Rtc;
                        }
                    }
                }
                else if (instrument.Type == InstrumentTypes.LeveragedCfd
                    || instrument.Type == InstrumentTypes.NonLeveragedCfd)
                {
                    var account = _clientInformation.GetAccount(accountId);
                    if (account != null)
                    {
                        if (account.IsDmaAccount)
                        {
                            return TradeSubTypes.Dma;
                        }
                        if (HasCfdRtcPrices)
                        {
                            return TradeSubTypes.Rtc;
                        }
                    }
                }
            }
            return TradeSubTypes.Unspecified;
        }

        /// <summary>
        /// Direct trading needs a tradable instrument, green prices (_tradable == 1), a non-CFD
        /// type and neither forex DMA nor forex RTC pricing, since those rows trade through other
        /// paths.
        /// </summary>
        public bool SupportsDirectTrade
        {
            get
            {
                return InstrumentData.IsTradable
                    && GreenPrices
                    && InstrumentData != null && InstrumentData.Type != InstrumentTypes.LeveragedCfd && InstrumentData.Type != InstrumentTypes.NonLeveragedCfd
                    && !IsForexDmaPrice && !HasForexRtcPrices;
            }
        }

        /// <summary>
        /// Request-for-quote applies to forex-type instruments that are neither DMA nor RTC priced.
        /// SupportsPlaceOrder excludes such rows.
        /// </summary>
        public bool SupportsRequestQuote
        {
            get
            {
                return InstrumentData.IsTradable
                    && (InstrumentData.Type & InstrumentTypes.MajorBullionExotic) != InstrumentTypes.None
                    && !IsForexDmaPrice && !HasForexRtcPrices;
            }
        }

        /// <summary>
        /// Order placement needs the instrument to support orders for the current trade subtype and
        /// not be a request-quote row. It also needs either market orders, or stop orders together
        /// with AllowLimitOrder.
        /// </summary>
        public bool SupportsPlaceOrder
        {
            get
            {
                return InstrumentData.IsTradable
                    && InstrumentData.SupportsOrders(TradeSubType)
                    && !SupportsRequestQuote
                    && (IsSupportedOrderType(OrderType.Market) ||
                            IsSupportedOrderType(OrderType.Stop) && AllowLimitOrder);
            }
        }

        public bool SupportsLaunchTradeTicket
        {
            get
            {
                return InstrumentData.IsTradable && HasValidAddPositionModule;
            }
        }

        /// <summary>
        /// All conditions must hold together: trading switched on, direct-trade support, a valid
        /// price on the side, no trade or order in progress, no delayed or modified prices, and a
        /// validation result for that side that is not Invalid. ValidationResult falls back to an
        /// empty result, so the Status read does not need a null check.
        /// </summary>
        public bool CanDirectTrade(MarketSide marketSide)
        {
            return IsTradingEnabled && SupportsDirectTrade
                    && HasValidPrice(marketSide) && !TradeInProgress
                    && !PlaceOrderInProgress && !DelayedPrices && !ModifiedPrices
                    && ValidationResult(marketSide).Status != ValidationStatus.Invalid;
        }

        /// <summary>
        /// Converts the buy/sell choice into a market side using market-order rules for this
        /// instrument type, then checks that side.
        /// </summary>
        public bool CanDirectTrade(BuySellType buySell)
        {
            return CanDirectTrade(PriceHelper.GetMarketSide(buySell, OrderType.Market, InstrumentData.Type));
        }

        /// <summary>
        /// An advanced trade needs both the general order checks for its buy/sell direction and a
        /// usable price for its specific order type.
        /// </summary>
        public bool CanAdvancedOrderTrade(AdvancedTradeType trade)
        {
            return CanPlaceOrder(GetBuySell(trade)) && GetHasAdvancedOrderPrice(trade);
        }

        /// <summary>
        /// Tries direct trade first; if that is blocked, falls back to the stop or limit advanced
        /// trade picked by CurrentQuickTrade.
        /// </summary>
        public bool CanQuickTrade(BuySellType buySell)
        {
            return CanDirectTrade(buySell) || CanAdvancedOrderTrade(CurrentQuickTrade(buySell));
        }

        public bool CanPlaceOrder(BuySellType buySell)
        {
            // _tradable >= 0 also rejects NaN, because any comparison with NaN is false. Orders
            // are therefore blocked until the feed has sent a Tradable value after the last reset,
            // account or amount change, or trade start.
            return IsTradingEnabled
                    && _tradable >= 0
                    && SupportsPlaceOrder
                    && !TradeInProgress
                    && !PlaceOrderInProgress
                    && !AwaitingPriceUpdateAfterTrade
                    && !DelayedPrices && !ModifiedPrices
                    && ValidationResult(PriceHelper.GetMarketSide(buySell, OrderType.Market, InstrumentData.Type)).Status != ValidationStatus.Invalid;
        }

        /// <summary>
        /// Unlike CanPlaceOrder, this does not block on delayed or modified prices. Instead it
        /// requires trade data for the side (a price type other than None or Unknown) and that the
        /// preferred ticket module is present.
        /// </summary>
        public bool CanLaunchTradeTicket(MarketSide marketSide)
        {
            return IsTradingEnabled
                    && _tradable >= 0
                    && SupportsLaunchTradeTicket
                    && GetTradeDataValid(marketSide)
                    && !TradeInProgress
                    && !PlaceOrderInProgress
                    && !AwaitingPriceUpdateAfterTrade
                    && ValidationResult(marketSide).Status != ValidationStatus.Invalid;
        }

        /// <summary>
        /// Priority order: forex DMA, then forex RTC, then CFD RTC. The result feeds
        /// SupportsOrders, SupportsOrderType and SupportsDurationType, so it shapes the order types
        /// and durations offered.
        /// </summary>
        public TradeSubTypes TradeSubType
        {
            get
            {
                if (IsForexDmaPrice)
                {
                    return TradeSubTypes.Dma;
                }
                else if (HasForexRtcPrices)
                {
                    return TradeSubTypes.Rtc;
                }
                else if (HasCfdRtcPrices)
                {
                    return TradeSubTypes.Rtc;
                }
                return TradeSubTypes.Unspecified;
            }
        }

        /// <summary>
        /// Set by callers after a trade. SetValues clears it once the feed reports tradable prices
        /// or a changed bid or ask, and CanPlaceOrder and CanLaunchTradeTicket stay false until
        /// then.
        /// </summary>
        public bool AwaitingPriceUpdateAfterTrade { private get; set; }

        /// <summary>
        /// Request-quote rows open the add-position module for their type; all other rows open the
        /// add-order module.
        /// </summary>
        public string PreferredTradeTicket
        {
            get
            {
                if (SupportsRequestQuote)
                {
                    return ModuleNames.GetAddPositionModuleName(InstrumentData.Type, false);
                }
                return ModuleNames.GetAddOrderModuleName(InstrumentData.Type);
            }
        }

        private bool HasValidAddPositionModule
        {
            get
            {
                return ClientStation.Shell.IsModulePresent(PreferredTradeTicket, true);
            }
        }

        public bool PlaceOrderInProgress { private get; set; }

        public bool TradeInProgress
        {
            private get
            {
                return _tradeInProgress;
            }
            // Starting a trade clears _tradable, so the order and ticket checks need a fresh
            // Tradable value from the feed before they pass again. Ending a trade leaves _tradable
            // unchanged.
            set
            {
                _tradeInProgress = value;
                if (_tradeInProgress)
                {
                    _tradable = double.NaN;
                }
            }
        }

        /// <summary>
        /// Feed Tradable values 1 and 2 both count as tradable here; only 1 counts as green for
        /// direct trading.
        /// </summary>
        private bool TradablePrices
        {
            get { return (_tradable == 1 || _tradable == 2); }
        }

        private bool GreenPrices
        {
            get
            {
                return _tradable == 1;
            }
        }

        private bool DelayedPrices
        {
            get { return InstrumentPrice.DelayedPrices; }
        }

        private bool ModifiedPrices
        {
            get { return InstrumentPrice.ModifiedPrices; }
        }

        /// <summary>
        /// Any reject reason other than NotDefined marks the row as rejected. The price types then
        /// report Stale or None instead of the feed's values.
        /// </summary>
        public bool IsRejected
        {
            get { return RejectReason != RejectReason.NotDefined; }
        }

        public RejectReason RejectReason { get; set; }

        private bool _hasValidNetPosition;
        public bool HasValidNetPosition
        {
            get { return _hasValidNetPosition; }
            private set { _hasValidNetPosition = value; }
        }

        private double _netPosition;
        public double NetPosition
        {
            get { return _netPosition; }
            // Any assignment, including 0, marks the net position as valid. ResetValues writes the
            // field directly so that it can clear the valid flag.
            set
            {
                _netPosition = value;
                HasValidNetPosition = true;
            }
        }

        private double _netPositionAverageOpenPrice;
        public double NetPositionAverageOpenPrice
        {
            get { return _netPositionAverageOpenPrice; }
            set { _netPositionAverageOpenPrice = value; }
        }

        private double _toCoverAmount;
        public double ToCoverAmount
        {
            get { return _toCoverAmount; }
            set { _toCoverAmount = value; }
        }

        private InstrumentTypes _mainType;
        /// <summary>
        /// Set by ResetValues: the instrument type itself, folded to MajorBullionExotic when the
        /// type overlaps those bits, so all such instruments group together.
        /// </summary>
        public InstrumentTypes MainType
        {
            get { return _mainType; }
        }

        private bool _failedWithTradeLogic;
        public bool FailedWithTradeLogic
        {
            get { return _failedWithTradeLogic; }
            set { _failedWithTradeLogic = value; }
        }

        private string _failedWithTradeLogicText = "";
        public string FailedWithTradeLogicText
        {
            get { return _failedWithTradeLogicText; }
            set { _failedWithTradeLogicText = value; }
        }

        private int _imageIndex = -1;
        private int _tradeMakerImageIndex = -1;

        /// <summary>
        /// Caches the base icon only once the instrument is valid, so an invalid instrument is
        /// looked up again on each call. When a trade-maker alert is active with recommendations,
        /// the tradable icon is cached lazily; while flashing it alternates with the base icon, and
        /// once the flash budget is spent it stays on the tradable icon.
        /// </summary>
        public int ImageIndex
        {
            get
            {
                int imageIndex = _imageIndex;
                if (imageIndex == -1)
                {
                    imageIndex = UIHelper.GetInstrumentIconIndex(InstrumentData);
                    if (InstrumentData.IsValid)
                    {
                        _imageIndex = imageIndex;
                    }
                }
                if (TradeMakerRecommendationInAlert && TradeMakerRecommendationCount > 0)
                {
                    if (_tradeMakerImageIndex == -1)
                        _tradeMakerImageIndex = UIHelper.GetInstrumentIconIndex(InstrumentData, ContractIconType.Tradable);

                    if (Flashing && _flashCounter > 0)
                    {
                        if (_flash)
                            return _tradeMakerImageIndex;
                        else
                            return imageIndex;
                    }
                    return _tradeMakerImageIndex;
                }
                else
                {
                    return imageIndex;
                }
            }
        }

        private bool _flashing;
        private int _flashCounter;
        public bool Flashing
        {
            get { return _flashing; }
            set
            {
                _flashing = value;
                // Turning flashing on allows 20 Flash updates. Each accepted Flash assignment uses
                // one, and once the count reaches 0 further assignments are ignored.
                _flashCounter = _flashing ? 20 : 0;
            }
        }

        private bool _flash;
        public bool Flash
        {
            get { return _flash; }
            set
            {
                if (_flashCounter > 0)
                {
                    _flash = value;
                    _flashCounter--;
                }
            }
        }

        /// <summary>
        /// The category is shifted left 13 bits so small per-variant offsets never cross into
        /// another category's block, and Indices is folded into Index so both sort together. For
        /// example, category 3 gives 24576: leveraged 24572, non-leveraged CFD 24573, CFD subtype
        /// 24574, DMA/RTC 24575, plain 24576, OTC swap 24577.
        /// </summary>
        public int TradeTypeSortOrder
        {
            get
            {
                var result = (int)(InstrumentData.InstrumentCategory == InstrumentCategory.Indices ? InstrumentCategory.Index : InstrumentData.InstrumentCategory) << 13;
                if ((InstrumentData.SubType & InstrumentSubTypes.OtcSwap) > 0)
                {
                    ++result;
                }
                else if ((InstrumentData.Type & InstrumentTypes.Leveraged) > 0)
                {
                    result -= 4;
                }
                else if (InstrumentData.Type == InstrumentTypes.NonLeveragedCfd)
                {
                    result -= 3;
                }
                else if ((InstrumentData.SubType & InstrumentSubTypes.ContractForDifferenceOrStockCfd) > 0)
                {
                    result -= 2;
                }
                else if ((InstrumentData.SubType & (InstrumentSubTypes.Dma | InstrumentSubTypes.Rtc | InstrumentSubTypes.CfdRtc)) > 0)
                {
                    --result;
                }
                return result;
            }
        }

        public PriceType PriceTypeBid
        {
            // A rejected row reports Stale if the instrument was deactivated and None for any
            // other reason; otherwise the feed's bid price type is used.
            get { if (IsRejected) { if (RejectReason == RejectReason.InstrumentDeactivated) { return PriceType.Stale; } else { return PriceType.None; } } else { return InstrumentPrice.Bid.PriceType; } }
        }

        public PriceType PriceTypeAsk
        {
            get { if (IsRejected) { if (RejectReason == RejectReason.InstrumentDeactivated) { return PriceType.Stale; } else { return PriceType.None; } } else { return InstrumentPrice.Ask.PriceType; } }
        }

        /// <summary>
        /// Any side other than Ask or Bid, such as None, gets the joined type of both sides from
        /// TradeHelper.
        /// </summary>
        public PriceType GetPriceType(MarketSide side)
        {
            switch (side)
            {
                case MarketSide.Ask: return PriceTypeAsk;
                case MarketSide.Bid: return PriceTypeBid;
                default: return TradeHelper.GetJoinedPriceType(PriceTypeBid, PriceTypeAsk);
            }
        }

        /// <summary>
        /// Indicative prices count as valid here as well as Executable and Tradable ones, so
        /// showing a price is not the same as executing on it.
        /// </summary>
        public bool HasValidPrice(MarketSide side)
        {
            var priceType = GetPriceType(side);

            return (priceType == PriceType.Indicative || 
                    (priceType == PriceType.Executable) ||
                    (priceType == PriceType.Tradable));
        }

        /// <summary>
        /// Checks in order: no delayed or modified prices, a real market side, an order type the
        /// instrument supports, and RTC streaming rules. For RTC rows with price-stream-dependent
        /// duration, only Tradable prices pass, or Executable ones on non-WellDefinedForward types.
        /// After that, type-specific rules decide.
        /// </summary>
        public bool GetHasAdvancedOrderPrice(AdvancedTradeType trade)
        {
            if (DelayedPrices || ModifiedPrices)
            {
                return false;
            }

            var marketSide = TradeLogic.GetMarketSide(trade);
            if (marketSide == MarketSide.None)
            {
                return false;
            }

            var orderParameters = GetAdvancedOrderTradeOrderParameters(trade);
            if (!IsSupportedOrderType(orderParameters.OrderType))
            {
                return false;
            }

            var priceType = GetPriceType(marketSide);
            if ((HasCfdRtcPrices || HasForexRtcPrices) && 
                orderParameters.OrderDuration.Duration == DurationType.PriceStreamDependent &&
                priceType != PriceType.Tradable)
            {
                if (priceType != PriceType.Executable || InstrumentData.Type == InstrumentTypes.WellDefinedForward)
                {
                    return false;
                }
            }

            switch (trade)
            {
                case AdvancedTradeType.StopBuy:
                case AdvancedTradeType.StopSell:
                    // Forex-type instruments allow advanced orders only when DMA or RTC priced,
                    // and only with an Executable or Tradable price.
                    if ((InstrumentData.Type & InstrumentTypes.MajorBullionExotic) != InstrumentTypes.None)
                    {
                        return (IsForexDmaPrice || HasForexRtcPrices)
                                && (priceType == PriceType.Executable || priceType == PriceType.Tradable);
                    }

                    // A non-DMA ContractsForDifference stop needs at least one underlying VWAP
                    // value, since MarketBidPrice and MarketAskPrice may be based on them.
                    if (InstrumentData.Type == InstrumentTypes.ContractsForDifference
                        && !IsDmaAccount && double.IsNaN(UnderlyingVwapAsk) && double.IsNaN(UnderlyingVwapBid))
                    {
                        return false;
                    }

                    // Leveraged and non-leveraged CFDs on a DMA account do not get advanced order
                    // prices.
                    if (InstrumentData.Type == InstrumentTypes.LeveragedCfd ||
                        InstrumentData.Type == InstrumentTypes.NonLeveragedCfd)
                    {
                        if (IsDmaAccount)
                        {
                            return false;
                        }
                    }

                    return priceType == PriceType.Executable || priceType == PriceType.Tradable;

                case AdvancedTradeType.LimitBuy:
                case AdvancedTradeType.LimitSell:
                    if ((InstrumentData.Type & InstrumentTypes.MajorBullionExotic) != InstrumentTypes.None)
                    {
                        return (IsForexDmaPrice || HasForexRtcPrices)
                                && (priceType == PriceType.Executable || priceType == PriceType.Tradable);
                    }

                    if (InstrumentData.Type == InstrumentTypes.LeveragedCfd ||
                        InstrumentData.Type == InstrumentTypes.NonLeveragedCfd)
                    {
                        if (IsDmaAccount)
                        {
                            return false;
                        }
                    }

                    return priceType == PriceType.Executable || priceType == PriceType.Tradable;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Max slippage can be edited when any of the four advanced trade types has a usable price.
        /// </summary>
        public bool EnableMaxSlippage
        {
            get
            {
                return GetHasAdvancedOrderPrice(AdvancedTradeType.LimitBuy) ||
                       GetHasAdvancedOrderPrice(AdvancedTradeType.LimitSell) ||
                       GetHasAdvancedOrderPrice(AdvancedTradeType.StopBuy) ||
                       GetHasAdvancedOrderPrice(AdvancedTradeType.StopSell);
            }
        }

        public bool GetTradeDataValid(MarketSide side)
        {
            var priceType = GetPriceType(side);
            return priceType != PriceType.None && priceType != PriceType.Unknown;
        }

        /// <summary>
        /// RTC-priced forex and CFD rows always carry the Tradable attribute, whatever the feed
        /// sent.
        /// </summary>
        public PriceAttributes PriceAttributes
        {
            get
            {
                var attrs = InstrumentPrice.PriceAttributes;
                if (HasForexRtcPrices)
                {
                    attrs |= PriceAttributes.Tradable;
                }

                if (HasCfdRtcPrices)
                {
                    attrs |= PriceAttributes.Tradable;
                }
                
                return attrs;
            }
        }
        
        /// <summary>
        /// Bid maps to the sell result and Ask to the buy result. Any other side gets a new
        /// combined result: only the validation entries present on both sides, and the disclaimers
        /// of either side.
        /// </summary>
        public IValidationResult ValidationResult(MarketSide side)
        {
            switch (side)
            {
                case MarketSide.Bid:
                    return ValidationResultSell;

                case MarketSide.Ask:
                    return ValidationResultBuy;
            }
            return new ValidationResult(
                        Algorithms.Intersection(ValidationResultBuy.ValidationEntries,
                                                ValidationResultSell.ValidationEntries),
                        Algorithms.Union(ValidationResultBuy.PreTradeDisclaimers,
                                         ValidationResultSell.PreTradeDisclaimers));
        }

        private IValidationResult _validationResultBuy;
        public IValidationResult ValidationResultBuy
        {
            // Never returns null: an unset result reads as the shared Empty result, which callers
            // rely on when reading Status.
            get { return _validationResultBuy == null ? Dalneza.FrontEnd.ClientStation.ValidationResult.Empty : _validationResultBuy; }
            // The change event fires only when Equals reports a different result, so re-assigning
            // an equal result does not notify listeners.
            set
            {
                if (!Equals(_validationResultBuy, value))
                {
                    _validationResultBuy = value;
                    ValidationResultChanged.SafeInvoke(this, EventArgs.Empty);
                }
            }
        }

        private IValidationResult _validationResultSell;
        public IValidationResult ValidationResultSell
        {
            get { return _validationResultSell == null ? Dalneza.FrontEnd.ClientStation.ValidationResult.Empty : _validationResultSell; }
            set
            {
                if (!Equals(_validationResultSell, value))
                {
                    _validationResultSell = value;
                    ValidationResultChanged.SafeInvoke(this, EventArgs.Empty);
                }
            }
        }

        private TradeValidator _validator;
        public TradeValidator Validator
        {
            get
            {
                if (_validator != null)
                {
                    return _validator;
                }

                // Created on first use from the instrument type and cached. With no instrument it
                // returns null and caches nothing, so a later call tries again.
                return _validator = (InstrumentData == null) ? null : TradeValidator.Create(InstrumentData.Type);
            }
        }

        public int TradeMakerRecommendationCount
        {
            get { return _tradeMakerRecommendationCount; }
            set { _tradeMakerRecommendationCount = value; }
        }

        public bool TradeMakerRecommendationInAlert
        {
            get { return _tradeMakerRecommendationInAlert; }
            set { _tradeMakerRecommendationInAlert = value; }
        }

        private int _tradeMakerRecommendationCount;
        private bool _tradeMakerRecommendationInAlert;

        private string _tradeMakerToolTipText = string.Empty;
        public string TradeMakerToolTipText
        {
            get { return _tradeMakerToolTipText; }
            set { _tradeMakerToolTipText = value; }
        }

        private bool _newsAlerting;
        public bool NewsAlerting
        {
            get { return _newsAlerting; }
            set { _newsAlerting = value; }
        }

        public string SymbolDisplayText
        {
            get
            {
                return UIHelper.GetInstrumentDisplayText(InstrumentData);
            }
        }

        /// <summary>
        /// Well-defined forwards append the contract's forward date using the forward title format;
        /// other types use the smart display text alone.
        /// </summary>
        public string InstrumentDisplayText
        {
            get
            {
                string text;
                if (this.InstrumentData.Type == InstrumentTypes.WellDefinedForward)
                {
                    text = String.Format(ClientStation.Strings.TitleForwardDescription2, UIHelper.GetInstrumentSmartDisplayText(InstrumentData), StringHelper.GetString(ContractParameters.ForwardDate));
                }
                else
                {
                    text = UIHelper.GetInstrumentSmartDisplayText(InstrumentData);
                }
                return text;
            }
        }

        public string Spread
        {
            get
            {
                string text = "";
                // A spread in pips is shown only when both bid and ask are valid and the
                // instrument's types include every LimitedIncorporatePart bit; otherwise the text
                // is empty.
                if (IsFieldValid(PriceFeedField.Bid) && IsFieldValid(PriceFeedField.Ask) && (InstrumentData.InstrumentTypes & InstrumentTypes.LimitedIncorporatePart) == InstrumentTypes.LimitedIncorporatePart)
                {
                    double spreadInPips = PriceHelper.GetSpreadInPips(Bid, Ask, InstrumentData.Decimals);
                    text = Formatting.FormatSpread(spreadInPips, InstrumentData.AllowDecimalPips);
                }
                return text;
            }
        }

        /// <summary>
        /// For grouped instruments with a filter index other than -1, the cached field is returned
        /// without another lookup once set. Otherwise the group is found by id and its short name
        /// cached. Ungrouped instruments, or a group id not found, reset the cache to empty.
        /// </summary>
        public string InstrumentGroupName
        {
            get
            {
                IInstrumentPersistDataAccess persistData = InstrumentData.GetPersistData();
                if (persistData.HasGroupOrGroupCollection && persistData.FilterIndex != -1)
                {
                    if (_instrumentGroupName != null)
                        return _instrumentGroupName;

                    int groupId = persistData.GroupId;
                    var groups = ClientStation.Shell.Instruments.InstrumentGroups;
                    InstrumentGroup instrumentGroup = groups.Find(ig => ig.Id == groupId);
                    if (instrumentGroup != null)
                    {
                        _instrumentGroupName = StringHelper.GetShortInstrumentGroupName(instrumentGroup);
                        return _instrumentGroupName;
                    }
                }
                _instrumentGroupName = string.Empty;
                return _instrumentGroupName;
            }
        }

        private int _sortManualIndex = 0;
        public int SortManualIndex
        {
            get { return _sortManualIndex; }
            set { _sortManualIndex = value; }
        }

        /// <summary>
        /// Orders rows only by SortManualIndex; a null argument compares as equal (0).
        /// </summary>
        public int CompareTo(PriceListInstrument instrument)
        {
            Int32 result = 0;
            if (instrument != null)
            {
                result = _sortManualIndex.CompareTo(instrument.SortManualIndex);
            }

            return result;
        }

        /// <summary>
        /// The price model is updated first, so the IsChanged flags read below describe this batch.
        /// Non-price fields are copied into local properties. Afterwards, a trade that was waiting
        /// for prices is released and the max slippage is recomputed if bid or ask moved.
        /// </summary>
        public void SetValues(IEnumerable<PriceFeedData> data)
        {
            if (InstrumentPrice != null)
            {
                InstrumentPrice.Update(data);
            }

            bool priceChanged = false;

            if (data != null)
            {
                foreach (PriceFeedData priceFeedData in data)
                {
                    switch (priceFeedData.Field)
                    {
                        case PriceFeedField.ExpiryDate:
                            // -1 marks a missing expiry and becomes DateTime.MinValue, which
                            // IsFieldValid treats as invalid. A value that cannot be converted is
                            // logged and the previous expiry kept.
                            if (priceFeedData.Value != -1)
                            {
                                try
                                {
                                    ExpiryDate = priceFeedData.ValueAsDateTime;
                                }
                                catch (ArgumentException e)
                                {
                                    ClientStation.Log.Debug("PriceListInstrument.SetValues(ExpiryDate)", e);
                                }
                            }
                            else
                            {
                                ExpiryDate = DateTime.MinValue;
                            }
                            break;

                        case PriceFeedField.Tradable:
                            _tradable = priceFeedData.Value;
                            break;

                        case PriceFeedField.ForwardPointsDate:
                            var newTime = priceFeedData.ValueAsDateTime;
                            // Only the date is taken from the feed; the existing forward date type
                            // is kept.
                            ContractParameters.ForwardDate = new ForwardDate(newTime, ContractParameters.ForwardDate.Type);
                            break;

                        case PriceFeedField.SwapBid:
                            SwapBid = priceFeedData.Value;
                            break;

                        case PriceFeedField.SwapAsk:
                            SwapAsk = priceFeedData.Value;
                            break;

                        case PriceFeedField.ForwardSpotBid:
                            ForwardSpotBid = priceFeedData.Value;
                            break;

                        case PriceFeedField.ForwardSpotAsk:
                            ForwardSpotAsk = priceFeedData.Value;
                            break;

                        case PriceFeedField.Bid:
                            // IsChanged comes from the price model updated above, so only a real
                            // bid or ask change, not a repeated value, triggers the slippage
                            // recalculation.
                            priceChanged |= InstrumentPrice.Bid.IsChanged;
                            break;

                        case PriceFeedField.Ask:
                            priceChanged |= InstrumentPrice.Ask.IsChanged;
                            break;

                        case PriceFeedField.BidMarketLiquidity:
                            BidMarketLiquidity = priceFeedData.Value;
                            break;

                        case PriceFeedField.AskMarketLiquidity:
                            AskMarketLiquidity = priceFeedData.Value;
                            break;
                        case PriceFeedField.UnderlyingVWAPBid:
                            UnderlyingVwapBid = priceFeedData.Value;
                            break;
                        case PriceFeedField.UnderlyingVWAPAsk:
                            UnderlyingVwapAsk = priceFeedData.Value;
                            break;
                    }
                }
            }

            // Both operands are plain booleans, so the non-short-circuit | has the same result as
            // ||.
            if (AwaitingPriceUpdateAfterTrade && (TradablePrices | priceChanged))
            {
                AwaitingPriceUpdateAfterTrade = false;
            }

            if (priceChanged)
            {
                CalculateMaxSlippage();
            }
        }

        /// <summary>
        /// Streamed price fields defer to the base class. Locally held fields are valid when set: a
        /// date other than MinValue, a non-NaN Tradable, or a value that passes IsValidValue. Any
        /// other field reports invalid.
        /// </summary>
        public override bool IsFieldValid(PriceFeedField priceFeedField)
        {
            switch (priceFeedField)
            {
                case PriceFeedField.Ask:
                case PriceFeedField.AskSize:
                case PriceFeedField.Bid:
                case PriceFeedField.BidSize:
                case PriceFeedField.High:
                case PriceFeedField.Low:
                case PriceFeedField.Mid:
                case PriceFeedField.NetChange:
                case PriceFeedField.Open:
                case PriceFeedField.OpenInterest:
                case PriceFeedField.PercentChanged:
                case PriceFeedField.Volume:
                case PriceFeedField.PriceBid:
                case PriceFeedField.PriceAsk:
                case PriceFeedField.StaleTickThreshold:
                case PriceFeedField.Delay:
                case PriceFeedField.TrueDelay:
                case PriceFeedField.TradingSessionStatus:
                case PriceFeedField.PreviousSessionTradingSessionStatus:
                    return base.IsFieldValid(priceFeedField);

                case PriceFeedField.ExpiryDate:
                    return ExpiryDate != DateTime.MinValue;

                case PriceFeedField.NoticeDate:
                    return NoticeDate != DateTime.MinValue;

                case PriceFeedField.Tradable:
                    return !double.IsNaN(_tradable);

                case PriceFeedField.SwapBid:
                    return IsValidValue(SwapBid);

                case PriceFeedField.SwapAsk:
                    return IsValidValue(SwapAsk);

                case PriceFeedField.ForwardSpotBid:
                    return IsValidValue(ForwardSpotBid);

                case PriceFeedField.ForwardSpotAsk:
                    return IsValidValue(ForwardSpotAsk);

                case PriceFeedField.ForwardPointsDate:
                    return ContractParameters.ForwardDate.IsValid;

                case PriceFeedField.BidMarketLiquidity:
                    return IsValidValue(BidMarketLiquidity);

                case PriceFeedField.AskMarketLiquidity:
                    return IsValidValue(AskMarketLiquidity);

                case PriceFeedField.UnderlyingVWAPBid:
                    return IsValidValue(UnderlyingVwapBid);

                case PriceFeedField.UnderlyingVWAPAsk:
                    return IsValidValue(UnderlyingVwapAsk);

                default:
                    return false;
            }
        }

        public void ResetPriceMovements()
        {
            InstrumentPrice.ClearPriceMovements();
        }

        /// <summary>
        /// Returns the row to its initial state: prices cleared, DMA flag recomputed, trading and
        /// progress flags off, Tradable unknown (NaN), and all side-specific feed values NaN so
        /// IsFieldValid reports them missing until the feed sends them again.
        /// </summary>
        public void ResetValues()
        {
            InstrumentPrice.ClearPrices();

            ResetIsDmaPrice();

            ExpiryDate = DateTime.MinValue;
            IsTradingEnabled = false;
            TradeEnabled = false;
            _tradeInProgress = false;
            PlaceOrderInProgress = false;
            AwaitingPriceUpdateAfterTrade = false;
            _tradable = double.NaN;
            OrderBuySell = BuySellType.NotSet;
            RejectReason = RejectReason.NotDefined;

            SpotValueDate = DateTime.MinValue;
            // Derived from the cleared spot date, so the minimum forward date stays consistent
            // with SpotValueDate until a real spot date is set.
            MinForwardDate = ForexTradeLogic.DefaultMinForwardDate(SpotValueDate);
            SpotValueDateRequestTime = DateTime.MinValue;

            HasValidNetPosition = false;
            _netPosition = 0;
            _netPositionAverageOpenPrice = 0;
            _toCoverAmount = 0;

            _failedWithTradeLogic = false;
            _failedWithTradeLogicText = "";

            SwapBid = double.NaN;
            SwapAsk = double.NaN;

            ForwardSpotBid = double.NaN;
            ForwardSpotAsk = double.NaN;

            BidMarketLiquidity = double.NaN;
            AskMarketLiquidity = double.NaN;

            UnderlyingVwapBid = double.NaN;
            UnderlyingVwapAsk = double.NaN;

            if (InstrumentData != null)
            {
                _mainType = InstrumentData.Type;
                if ((InstrumentData.Type & InstrumentTypes.MajorBullionExotic) != 0)
                {
                    _mainType = InstrumentTypes.MajorBullionExotic;
                }
            }
        }

        /// <summary>
        /// Replaces the instrument with the handler's NoRtc variant of the same type. The setter
        /// then recomputes the DMA flag, which can change TradeSubType and the RTC-based checks.
        /// </summary>
        public void Dissolve(IInstrumentHandler handler)
        {
            InstrumentData = handler.GetInstrument(InstrumentData, InstrumentData.Type, InstrumentOptions.NoRtc);
        }

        public TradeParameters GetTradeParameters()
        {
            // Amount reads as 0 for an instrument that is not tradable, so the parameters carry 0
            // in that case.
            var parameters = new TradeParameters { Amount = Amount };
            return parameters;
        }

        /// <summary>
        /// Max slippage on picks a stop trade; otherwise a limit trade, which
        /// GetAdvancedOrderTradeOrderParameters sends as a market order. Any side other than Buy or
        /// Sell gives None.
        /// </summary>
        public AdvancedTradeType CurrentQuickTrade(BuySellType buySell)
        {
            switch (buySell)
            {
                case BuySellType.Buy:
                    return UseMaxSlippage
                       ? AdvancedTradeType.StopBuy
                       : AdvancedTradeType.LimitBuy;

                case BuySellType.Sell:
                    return UseMaxSlippage
                       ? AdvancedTradeType.StopSell
                       : AdvancedTradeType.LimitSell;
            }
            return AdvancedTradeType.None;
        }

        private static BuySellType GetBuySell(AdvancedTradeType trade)
        {
            switch (trade)
            {
                case AdvancedTradeType.LimitBuy:
                case AdvancedTradeType.StopBuy:
                    return BuySellType.Buy;

                case AdvancedTradeType.LimitSell:
                case AdvancedTradeType.StopSell:
                    return BuySellType.Sell;
            }
            return BuySellType.NotSet;
        }

        public OrderParameters GetQuickTradeOrderParameters(BuySellType buySell)
        {
            return GetAdvancedOrderTradeOrderParameters(CurrentQuickTrade(buySell));
        }

        /// <summary>
        /// Stop trades carry the slippage-based order price, distance, value, format and the bid
        /// and ask they were measured from. All other trades become market orders with price 0 and
        /// no slippage, but still record the current bid and ask.
        /// </summary>
        private OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade)
        {
            var result = new OrderParameters
            {
                BuySell = GetBuySell(trade),
                Amount = Amount,
                OrderRelation = OpenOrderRelation.None
            };

            if (trade == AdvancedTradeType.StopBuy || trade == AdvancedTradeType.StopSell)
            {
                result.OrderPrice = result.BuySell == BuySellType.Buy
                                    ? MaxSlippageAdvancedTradeBuyOrderPrice
                                    : MaxSlippageAdvancedTradeSellOrderPrice;

                result.MaxSlippage = MaxSlippage;
                result.MaxSlippageValue = MaxSlippageValue;
                result.MaxSlippageFormat = MaxSlippageFormat;
                result.BidPriceUsedForMaxSlippage = Bid;
                result.AskPriceUsedForMaxSlippage = Ask;

                result.OrderType = OrderType.Stop;

                // For stop orders, CFD RTC also qualifies for price-stream-dependent duration when
                // the instrument supports it for the trade subtype; otherwise the order is
                // fill-or-kill.
                if (IsForexDmaPrice || HasForexRtcPrices || HasCfdRtcPrices)
                {
                    if (InstrumentData.SupportsDurationType(DurationType.PriceStreamDependent, TradeSubType))
                    {
                        result.OrderDuration = new OrderDuration(DurationType.PriceStreamDependent);
                    }
                    else
                    {
                        result.OrderDuration = new OrderDuration(DurationType.FillOrKill);
                    }
                }
                else
                {
                    result.OrderDuration = new OrderDuration(DurationType.FillOrKill);
                }
            }
            else
            {
                result.OrderPrice = 0;
                result.MaxSlippage = double.NaN;
                result.MaxSlippageValue = double.NaN;
                result.MaxSlippageFormat = DistanceFormat.NotSet;
                result.BidPriceUsedForMaxSlippage = Bid;
                result.AskPriceUsedForMaxSlippage = Ask;

                result.OrderType = OrderType.Market;

                // Market orders consider only forex DMA or forex RTC for price-stream-dependent
                // duration; CFD RTC market orders are fill-or-kill.
                if (IsForexDmaPrice || HasForexRtcPrices)
                {
                    if (InstrumentData.SupportsDurationType(DurationType.PriceStreamDependent, TradeSubType))
                    {
                        result.OrderDuration = new OrderDuration(DurationType.PriceStreamDependent);
                    }
                    else
                    {
                        result.OrderDuration = new OrderDuration(DurationType.FillOrKill);
                    }
                }
                else
                {
                    result.OrderDuration = new OrderDuration(DurationType.FillOrKill);
                }
            }

            // Options and credit default swaps are limited to closing existing positions.
            if (InstrumentData.Type == InstrumentTypes.FuturesOption ||
                InstrumentData.Type == InstrumentTypes.StockOption ||
                InstrumentData.Type == InstrumentTypes.CreditDefaultSwap)
            {
                result.OpenClose = OpenCloseType.ClosePositionOnly;
            }

            return result.AsReadOnly();
        }
        /// <summary>
        /// Read by UseMaxSlippage and SupportsPlaceOrder to decide whether stop orders may be used.
        /// </summary>
        public bool AllowLimitOrder { private get; set; }


        /// <summary>
        /// With no instrument, no order type is supported. Otherwise support depends on both the
        /// type and the current TradeSubType.
        /// </summary>
        public bool IsSupportedOrderType(OrderType orderType)
        {
            return (InstrumentData != null && InstrumentData.SupportsOrderType(orderType, TradeSubType));
        }

        private readonly IInstrumentHandler _instrumentHandler;
        private readonly IClientInformation _clientInformation;
        private bool _tradeInProgress;
        /// <summary>
        /// Last Tradable value from the feed. NaN means not received since the last reset, account
        /// or amount change, or trade start; 1 counts as green and 2 as tradable.
        /// </summary>
        private double _tradable;
    }
}
