/*
 * Connects a CFD trade service to the shared trade-logic base and turns the service's events into
 * cached quotes, costs, rates, margins and trade-state notifications. The constructor takes the
 * service from the provider and subscribes to every event. DoSetInstrument then picks the feed
 * fields for the instrument, registers it in quick-trade or order mode, and asks for interest
 * rates. Price-update handlers fill dealer and market quotes, and the computed properties
 * (interest, borrowing cost, margin, nominal value) read those quotes. Advanced trades pass
 * GetHasAdvancedOrderPrice and CanAdvancedOrderTrade, become OrderParameters, and go through
 * approval and DoRequestPlaceOrChangeOrder. That call sets IsTradePending until an execution,
 * placement, cancel or rejection event clears it.
 */
using System;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Trade;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The CFD version of the TradeLogic object. Derived classes need to override some virtual members to change behaviour
    /// from this implementation.
    /// This object is not thread safe and should be used from the UI thread. It also manages state that is modified and the relevant events are raised on this thread. So using it when not on the
    /// UI thread is generally not safe.
    /// </summary>
    public class CfdTradeLogic : TradeLogic, ICfdTradeLogic
    {
        /// <summary>
        /// The three instrument types this logic accepts, combined as flags. It is returned by
        /// SupportedInstrumentTypes and passed to the validator factory, and must match the cases
        /// in IsSupportedInstrumentType.
        /// </summary>
        public const InstrumentTypes SupportedInstrumentTypesFilter
            = InstrumentTypes.Cfd | InstrumentTypes.Cash | InstrumentTypes.Index;

#region Initialization and disposing
        /// <summary>
        /// Trade service taken from the provider in the constructor. Every request and event
        /// handler goes through it, and Dispose disposes it and sets it to null.
        /// </summary>
        private ICfdTrade _cfdTrade;

        /// <summary>
        /// Feed fields for instruments that are neither Index nor Cash. They add last-trade,
        /// volume, cumulated volume and high/low fields to the quote fields of s_tradeFeedFields.
        /// </summary>
        private static readonly TradeFeedField[] s_tradeFeedFieldsWithLastPrice = new[]
        {
            TradeFeedField.Bid, TradeFeedField.Ask, TradeFeedField.LastBid, TradeFeedField.LastAsk, TradeFeedField.LastDir,
            TradeFeedField.LastSize, TradeFeedField.LastPrice, TradeFeedField.LastTime, TradeFeedField.LastVolume, TradeFeedField.CumulatedVolume,
            TradeFeedField.Dma, TradeFeedField.High, TradeFeedField.Low,
            TradeFeedField.MinMaxAmount, TradeFeedField.SessionDateTime, TradeFeedField.TangHigh, TradeFeedField.TangLow, TradeFeedField.TangNet, TradeFeedField.TradeSessionStatus
        };

        /// <summary>
        /// Smaller field set used for Index and Cash instruments and when no instrument is set:
        /// quotes, Dma, MinMaxAmount, session data, TangHigh, TangLow and trade session status.
        /// </summary>
        private static readonly TradeFeedField[] s_tradeFeedFields = new[]
        {
            TradeFeedField.Bid, TradeFeedField.Ask,
            TradeFeedField.Dma, TradeFeedField.MinMaxAmount, TradeFeedField.SessionDateTime,
            TradeFeedField.TangHigh, TradeFeedField.TangLow, TradeFeedField.TradeSessionStatus
        };

        /// <summary>
        /// The base constructor receives the same arguments first. The provider must supply an
        /// ICfdTrade service, because the result is dereferenced with no null check.
        /// </summary>
        public CfdTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke control)
            : base(serviceProvider, control)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");

            _cfdTrade = serviceProvider.GetService<ICfdTrade>();

            // Caches the service's market-depth setting so DoSetInstrument can write it back after
            // each successful instrument registration.
            _enableMarketDepth = _cfdTrade.EnableMarketDepth;

            // Connection and rate events; the rate handlers only store values and raise a data
            // update.
            _cfdTrade.ConnectionStateChanged += CfdTrade_ConnectionStateChanged;
            // Rate and borrowing-cost handlers only set the cached rates and raise a data update;
            // OnInstrumentChanged clears the borrowing-cost rate and its valid flag.
            _cfdTrade.InterestRateUpdate += CfdTrade_InterestRateExUpdate;
            _cfdTrade.BorrowingCostUpdate += CfdTrade_BorrowingCostUpdate;

            // Instrument rejection, order lifecycle, price feeds and request rejections. Each
            // lifecycle and rejection handler clears IsTradePending.
            _cfdTrade.InvalidInstrument += CfdTrade_InvalidInstrument;
            _cfdTrade.OrderCanceled += CfdTrade_OrderCanceled;
            _cfdTrade.TradeExecuted += CfdTrade_TradeExecuted;
            _cfdTrade.OrderPlaced += CfdTrade_OrderPlaced;
            _cfdTrade.OrderPriceUpdate += CfdTrade_OrderPriceUpdate;
            _cfdTrade.QuickTradePriceUpdate += CfdTrade_QuickTradePriceUpdate;
            _cfdTrade.MarketDepthPriceUpdate += CfdTrade_MarketDepthPriceUpdate;
            _cfdTrade.RequestCancelOrderRejected += CfdTrade_RequestCancelOrderRejected;
            _cfdTrade.RequestChangeOrderRejected += CfdTrade_RequestChangeOrderRejected;
            _cfdTrade.RequestPlaceOrderRejected += CfdTrade_RequestPlaceOrderRejected;
        }

        /// <summary>
        /// The base disposal runs first. When disposing, the trade service is disposed and the
        /// reference cleared, after which TradeObject and TradeObjectBase return null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (!IsDisposed)
                {
                    if (_cfdTrade != null)
                    {
                        _cfdTrade.Dispose();
                        _cfdTrade = null;
                    }
                }
            }
        }
#endregion

#region Overrides
        /// <summary>
        /// Puts every cached CFD quote, rate, cost and attribute back to its "no data" value: NaN
        /// for numbers, false or None for flags, and a default DateTime for the value date. The
        /// borrowing-cost rate is left untouched here. OnAccountChanged and
        /// CfdTrade_InvalidInstrument call this.
        /// </summary>
        protected override void ResetTradeData()
        {
            base.ResetTradeData();

            _dealerBid = double.NaN;
            _dealerAsk = double.NaN;

            _marketBid = double.NaN;
            _marketAsk = double.NaN;

            _oneDayBuyInterestRate = double.NaN;
            _oneDaySellInterestRate = double.NaN;
            _oneDayBuyHardToFinanceRate = double.NaN;
            // With the flag false, OrderInterest, BuyInterest and SellInterest return NaN and
            // OneDayInterestDecimals returns 0 until the next interest-rate event.
            _oneDayInterestRatesValid = false;
            ResetPriceMovement();

            _estimatedCfdPrice = double.NaN;
            _costBuy = double.NaN;
            _costSell = double.NaN;

            // Zero until the next order-price or quick-trade update supplies the factor again.
            PriceToContractFactor = 0;
            _isDmaPrice = false;
            // Writes the backing field directly and so skips the TradeDataAttributes setter. A
            // reset therefore raises no IsDmaPrice notification and runs no ResetTradeState
            // action.
            _tradeDataAttributes = TradeDataAttributes.None;
            DelayedPrices = false;

            _valueDate = new DateTime();

            _maintenanceMargin = double.NaN;
        }

        /// <summary>
        /// Replaces both depth snapshots with empty MarketInfo objects, so BidInfo and AskInfo stay
        /// non-null after a reset.
        /// </summary>
        protected override void ResetMarketInfo()
        {
            base.ResetMarketInfo();
            _bidInfo = new MarketInfo();
            _askInfo = new MarketInfo();
        }

        /// <summary>
        /// Registers the current instrument with the trade service and returns whether the service
        /// accepted it. The call returns false without registering when there is no account, no
        /// instrument, an unsupported type, a negative amount, or a TradeMode other than Advanced
        /// or Orders. In Orders mode it also returns false for an unusable price or an unknown side
        /// or order type. On false the service is told that no instrument is set.
        /// </summary>
        protected internal override bool DoSetInstrument()
        {
            bool ret = false;

            // When no duration is chosen yet, takes the first supported duration and keeps the
            // current expiry date.
            if (Instrument != null && OrderDuration.Duration == 0 && this.SupportedOrderDurations.Length > 0)
            {
                OrderDuration = new OrderDuration(this.SupportedOrderDurations[0], this.OrderDuration.ExpiryDate);
            }

            // A null instrument also takes the else branch and gets the smaller field set.
            if (Instrument != null && Instrument.Type != InstrumentTypes.Index && Instrument.Type != InstrumentTypes.Cash)
            {
                UpdateFieldSubscription(s_tradeFeedFieldsWithLastPrice);
            }
            else
            {
                UpdateFieldSubscription(s_tradeFeedFields);
            }

            if (!string.IsNullOrEmpty(Account))
            {
                if (Instrument != null && IsSupportedInstrumentType(Instrument.Type))
                {
                    if (Amount >= 0 /*amount can be zero for e.g. spot trades */)
                    {
                        if (TradeMode == TradeMode.Advanced)
                        {
                            // Advanced mode registers a quick-trade instrument. Without decimal
                            // amounts the amount is cast to int, which truncates toward zero: 12.7
                            // becomes 12.
                            ret = _cfdTrade.SetQuickTradeInstrument(Account, Instrument, AllowDecimalAmount ? Amount : (int)Amount, ClosePositionId);
                        }
                        else if (TradeMode == TradeMode.Orders)
                        {
                            //Market order must be set the instrument FIRST (in any case), otherwise (session does not support market order for limit), instrument will be not accepted
                            if (TradeHelper.IsMarketOrder(OrderType) || 
                                PriceHelper.IsZeroOrValidPriceValueForInstrument(OrderPrice, Instrument) ||
                                PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice))
                            {
                                // Side and order type must both be known before the service is
                                // called; otherwise ret stays false.
                                if (BuySell != BuySellType.Unknown && OrderType != OrderType.Unknown)
                                {
                                    // A NaN or auto-suggest price is sent as 0, and a market order
                                    // always sends 0. For example, a market order with OrderPrice
                                    // 101.5 is registered at price 0.
                                    double orderPrice = PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) ? 0 : OrderPrice;
                                    if (TradeHelper.IsMarketOrder(OrderType))
                                        orderPrice = 0;
                                    ret = _cfdTrade.SetOrderInstrument(Account, Instrument, BuySell, OrderType,
                                        AllowDecimalAmount ? Amount : (int)Amount, orderPrice, ClosePositionId, AlgorithmicOrderStrategyId);
                                }
                            }
                        }
                    }
                }
            }

            if (ret)
            {
                // Writes the cached market-depth preference back to the service after each
                // successful registration.
                _cfdTrade.EnableMarketDepth = _enableMarketDepth;
                // Old rates stop counting until an InterestRateUpdate arrives for the new request.
                _oneDayInterestRatesValid = false;
                // Instrument is non-null here, because ret can only be true after the instrument
                // checks above. Index instruments get no interest-rate request, and the request is
                // keyed by the instrument currency.
                if (Instrument.Type != InstrumentTypes.Index)
                {
                    _cfdTrade.RequestInterestRates(Instrument.Currency);
                }
            }
            else
            {
                _cfdTrade.SetNoInstrument();
                // Null means support is unknown, so IsMarketDepthSupported reports false until a
                // price update supplies the flag.
                _isMarketDepthSupported = null;
                OnMarketDepthSupportUpdated();
            }

            return ret;
        }

        /// <summary>
        /// Clears state, trade data and base-instrument data, and recomputes durations, expiry date
        /// and order types. All of this happens before the base handler runs.
        /// </summary>
        protected override void OnAccountChanged()
        {
            ResetState();
            this.ResetTradeData();
            this.ResetBaseInstrumentTradeData();
            UpdateSupportedDurationTypes();
            UpdateOrderDurationDate();
            UpdateSupportedOrderTypes();

            base.OnAccountChanged();
        }

        /// <summary>
        /// When the second price level is NaN or auto-suggest and trade data is valid, sets it to a
        /// stop-limit price suggested from side, order price and instrument. BeginChanges and
        /// EndChanges bracket the work in try/finally, so EndChanges runs even when an exception is
        /// thrown.
        /// </summary>
        protected override void OnPriceLevel2Changed()
        {
            try
            {
                BeginChanges();
                if (PriceHelper.IsNaNOrAutoSuggestPriceValue(PriceLevel2) && IsTradeDataValid)
                {
                    this.SetPriceLevel2Internal(TradeLogic.SuggestStopLimitOrderPrice(BuySell, OrderPrice, Instrument));
                }
                base.OnPriceLevel2Changed();
            }
            finally
            {
                EndChanges();
            }
        }

        /// <summary>
        /// DMA takes precedence. Otherwise Cash and Index instruments report CfdRtc, and everything
        /// else is a standard trade.
        /// </summary>
        public override TradeSubTypes TradeSubType
        {
            get
            {
                if (IsDmaPrice)
                    return TradeSubTypes.Dma;
                else if (HasCfdRtcPrices)
                    return TradeSubTypes.CfdRtc;
                else
                    return TradeSubTypes.StandardTrade;
            }
        }

        /// <summary>
        /// Decides from the account's DMA flag when the instrument is valid and the account exists.
        /// The CfdRtc branch reads HasCfdRtcPrices, which looks at the current Instrument property
        /// and not at the instrument argument. Every other case returns StandardTrade.
        /// </summary>
        public override TradeSubTypes DefaultTradeSubType(InstrumentData instrument, string accountId)
        {
            if (instrument != null && instrument.IsValid && accountId != null && ClientInformation != null)
            {
                Account account = ClientInformation.GetAccount(accountId);
                if (account != null)
                {
                    if (account.IsDmaAccount)
                        return TradeSubTypes.Dma;
                    else if (HasCfdRtcPrices)
                        return TradeSubTypes.CfdRtc;
                }
            }
            return TradeSubTypes.StandardTrade;
        }

        /// <summary>
        /// In Advanced mode with slippage support, reruns every price-update action so the
        /// displayed max-slippage prices follow the new setting inside one change batch.
        /// </summary>
        protected override void OnUseMaxSlippageChanged()
        {
            try
            {
                BeginChanges();
                base.OnUseMaxSlippageChanged();

                if (TradeMode == TradeMode.Advanced && SupportsMaxSlippage)
                {
                    PerformActions(Actions.AllPriceUpdateActions);
                }
            }
            finally
            {
                EndChanges();
            }
        }

        /// <summary>
        /// Same rule as OnUseMaxSlippageChanged, applied when the slippage value itself changes.
        /// </summary>
        protected override void OnMaxSlippageChanged()
        {
            try
            {
                BeginChanges();
                base.OnMaxSlippageChanged();

                if (TradeMode == TradeMode.Advanced && SupportsMaxSlippage)
                {
                    PerformActions(Actions.AllPriceUpdateActions);
                }
            }
            finally
            {
                EndChanges();
            }
        }

#endregion

#region ICfdTradeLogic, ICfdTrade & ITrade Members
        /// <summary>
        /// Both TradeObjectBase and TradeObject return the same service instance.
        /// </summary>
        public override ITrade TradeObjectBase { get { return _cfdTrade; } }

        public ICfdTrade TradeObject { get { return _cfdTrade; } }

        /// <summary>
        /// The setter updates both the service and the cached copy; DoSetInstrument writes the
        /// cache back after each successful registration.
        /// </summary>
        public override bool EnableMarketDepth
        {
            get { return _cfdTrade.EnableMarketDepth; }
            set
            {
                _cfdTrade.EnableMarketDepth = value;
                _enableMarketDepth = value;
            }
        }

        public override InstrumentTypes SupportedInstrumentTypes { get { return SupportedInstrumentTypesFilter; } }

        /// <summary>
        /// Has to accept exactly the types combined in SupportedInstrumentTypesFilter.
        /// </summary>
        public override bool IsSupportedInstrumentType(InstrumentTypes type)
        {
            switch (type)
            {
                case InstrumentTypes.Cfd:
                case InstrumentTypes.Cash:
                case InstrumentTypes.Index:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Adds flags to the base attributes from TradeDataAttributes and the instrument type. For
        /// example, a non-DMA Cash instrument whose attributes contain PriceInvalid yields base |
        /// Invalid | CfdRtc.
        /// </summary>
        public override PriceAttributes PriceAttributes
        {
            get
            {
                PriceAttributes priceAttributes = base.PriceAttributes;
                if ((TradeDataAttributes & TradeDataAttributes.PriceInvalid) != 0)
                    priceAttributes |= PriceAttributes.Invalid;
                if (IsDmaPrice)
                    priceAttributes |= PriceAttributes.Dma;
                if ((TradeDataAttributes & TradeDataAttributes.PriceConverting) != 0)
                    priceAttributes |= PriceAttributes.Converting;
                if (HasCfdRtcPrices)
                    priceAttributes |= PriceAttributes.CfdRtc;
                return priceAttributes;
            }
        }

        /// <summary>
        /// With an instrument set, returns the tick size the Default tick table gives at price 0;
        /// otherwise returns the base value.
        /// </summary>
        public override double DefaultTickSize
        {
            get
            {
                if (Instrument == null)
                    return base.DefaultTickSize;
                return Instrument.GetTickSize(0, TickSizeType.Default);
            }
        }

        /// <summary>
        /// For non-DMA CFDs whose dealer and market bids differ, shifts the order price by the
        /// dealer-minus-market bid and rounds it to |Decimals| places. Example: order price 100.00,
        /// dealer bid 100.50, market bid 100.20 gives 100.30. For other instruments MarketBidPrice
        /// already returns the dealer bid, so the order price is returned unchanged.
        /// </summary>
        public override double MaxSlippageAdvancedTradeSellPrice
        {
            get
            {
                if (Instrument == null)
                    return double.NaN;

                if (Instrument.Type == InstrumentTypes.Cfd && !IsDmaPrice && MathHelper.DoublesDiffer(DealerBidPrice, MarketBidPrice))
                    return Rounding.RoundToDecimals(MaxSlippageAdvancedTradeSellOrderPrice + (DealerBidPrice - MarketBidPrice), Math.Abs(Instrument.Decimals));
                else
                    return MaxSlippageAdvancedTradeSellOrderPrice;
            }
        }

        /// <summary>
        /// Ask-side twin of MaxSlippageAdvancedTradeSellPrice. Example: order price 50.10, dealer
        /// ask 50.40, market ask 50.25 gives 50.25.
        /// </summary>
        public override double MaxSlippageAdvancedTradeBuyPrice
        {
            get
            {
                if (Instrument == null)
                    return double.NaN;
                
                if (Instrument.Type == InstrumentTypes.Cfd && !IsDmaPrice && MathHelper.DoublesDiffer(DealerAskPrice, MarketAskPrice))
                    return Rounding.RoundToDecimals(MaxSlippageAdvancedTradeBuyOrderPrice + (DealerAskPrice - MarketAskPrice), Math.Abs(Instrument.Decimals));
                else
                    return MaxSlippageAdvancedTradeBuyOrderPrice;
            }
        }

        /// <summary>
        /// True only for Cash and Index instruments. It drives the GTC duration filter, the CfdRtc
        /// sub type and the advanced-trade price-type rules.
        /// </summary>
        public bool HasCfdRtcPrices
        {
            get { return Instrument != null && (Instrument.Type == InstrumentTypes.Cash || Instrument.Type == InstrumentTypes.Index); }
        }

        protected override bool HasTradablePrices { get { return false; } } // dealer prices (with CFD only availbale if RTC is enabled) are shown and used only for order price suggestions as without RTC market is not available then

        public override bool GetHasTradablePrice(BuySellType buySell)
        {
            return false; // cfd doesn't use market prices, only dealer prices (with bid>ask)
        }

        /// <summary>
        /// Decides whether current prices allow the given advanced trade. Delayed or modified
        /// prices block every trade. After that the checks are the market side, a supported order
        /// type and the GTC rule for RTC instruments, and then each trade type has its own set of
        /// accepted price types.
        /// </summary>
        public override bool GetHasAdvancedOrderPrice(AdvancedTradeType trade)
        {
            if (DelayedPrices || ModifiedPrices)
                return false;

            MarketSide marketSide = GetMarketSide(trade);
            if (marketSide == MarketSide.None)
                return false; // unknown order type

            OrderParameters orderParameters = GetAdvancedOrderTradeOrderParameters(trade);
            if (!IsSupportedOrderType(orderParameters.OrderType))
                return false; // unsupported order type

            PriceType priceType = GetPriceType(marketSide);

            if ((HasCfdRtcPrices) && (orderParameters.OrderDuration.Duration == DurationType.GoodTillCancel)
                 && (priceType != PriceType.FullMarket) && (priceType != PriceType.CfdRtc))
                return false; // CFD RTC can trade only FullMarket price type for GTC orders (use PriceType.CfdRtc for IoC/FoK orders+advanced trades for backward compatibility)

            switch (trade)
            {
                case AdvancedTradeType.BuyMaxSlippage:
                case AdvancedTradeType.SellMaxSlippage:
                    return (priceType == PriceType.FullMarket || priceType == PriceType.CfdRtc);

                case AdvancedTradeType.BuyMarket:
                case AdvancedTradeType.SellMarket:
                    return (priceType == PriceType.FullMarket || priceType == PriceType.CfdRtc);

                case AdvancedTradeType.BuyOffer:
                case AdvancedTradeType.SellBid:
                    return (!HasCfdRtcPrices && priceType == PriceType.FullMarket);

                case AdvancedTradeType.JoinBid:
                case AdvancedTradeType.JoinOffer:
                    // && binds tighter than ||, so the first group reads (HasCfdRtcPrices &&
                    // CfdRtc) || FullMarket. The instrument must also be DMA-priced or Cash/Index;
                    // a non-DMA CFD with FullMarket prices therefore gets false.
                    return ((HasCfdRtcPrices && priceType == PriceType.CfdRtc || priceType == PriceType.FullMarket) &&
                        (IsDmaPrice || Instrument.Type == InstrumentTypes.Cash || Instrument.Type == InstrumentTypes.Index));

                default:
                    return false; // unknown order type
            }
        }

        /// <summary>
        /// Every nested condition must hold, and they short-circuit, so GetHasAdvancedOrderPrice is
        /// only evaluated for a tradable Advanced ticket. Max-slippage trades also need
        /// UseMaxSlippage and a MaxSlippage of zero or more. Trade values missing from the switch,
        /// such as None, fall through to false.
        /// </summary>
        public override bool CanAdvancedOrderTrade(AdvancedTradeType trade)
        {
            if (CanTrade)
                if (TradeMode == TradeMode.Advanced)
                    if (GetHasAdvancedOrderPrice(trade))
                        if (!IsTradePending)
                            if (AllowAdvancedOrderTrade)
                                if (IsQuickTradeManuallyEnabled || !EnableBefore(trade))
                                    if (Amount > 0)
                                        if (this.ValidationResult.Status != ValidationStatus.Error)
                                            if (AllocationKey == null || CanAllocateOrderTrade())
                                            {
                                                if (IsPriceValidForAdvancedTradeOrder(trade))
                                                {
                                                    switch (trade)
                                                    {
                                                        case AdvancedTradeType.BuyOffer:
                                                        case AdvancedTradeType.JoinBid:
                                                        case AdvancedTradeType.SellBid:
                                                        case AdvancedTradeType.JoinOffer:
                                                        case AdvancedTradeType.BuyMarket:
                                                        case AdvancedTradeType.SellMarket:
                                                            return true;
                                                        case AdvancedTradeType.BuyMaxSlippage:
                                                        case AdvancedTradeType.SellMaxSlippage:
                                                            return UseMaxSlippage && MaxSlippage >= 0;
                                                    }
                                                }
                                            }
            return false;
        }

        /// <summary>
        /// Builds the order for an advanced trade from the ticket. An unknown duration defaults to
        /// FillOrKill when supported, else ImmediateOrCancel. Market trades force ImmediateOrCancel
        /// at price 0. Max-slippage trades use GoodTillCancel for RTC instruments and
        /// ImmediateOrCancel otherwise. A chosen duration is used only when supported; otherwise
        /// the ticket's OrderDuration is kept. None returns null, and unknown values throw
        /// ArgumentException.
        /// </summary>
        public override OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade)
        {
            BuySellType buySell;
            double price;
            DurationType durationType = OrderDuration.Duration;
            if (durationType == DurationType.Unknown)
                durationType = IsSupportedOrderDuration(DurationType.FillOrKill) ? DurationType.FillOrKill : DurationType.ImmediateOrCancel;
            switch (trade)
            {
                // Offer and bid trades cross the spread (buy at ask, sell at bid); Join trades
                // rest on the near side (buy at bid, sell at ask).
                case AdvancedTradeType.BuyOffer:
                    buySell = BuySellType.Buy;
                    price = MarketAskPrice;
                    break;
                case AdvancedTradeType.JoinBid:
                    buySell = BuySellType.Buy;
                    price = MarketBidPrice;
                    break;
                case AdvancedTradeType.SellBid:
                    buySell = BuySellType.Sell;
                    price = MarketBidPrice;
                    break;
                case AdvancedTradeType.JoinOffer:
                    buySell = BuySellType.Sell;
                    price = MarketAskPrice;
                    break;
                case AdvancedTradeType.BuyMarket:
                    buySell = BuySellType.Buy;
                    durationType = DurationType.ImmediateOrCancel;
                    price = 0;
                    break;
                case AdvancedTradeType.SellMarket:
                    buySell = BuySellType.Sell;
                    durationType = DurationType.ImmediateOrCancel;
                    price = 0;
                    break;
                case AdvancedTradeType.BuyMaxSlippage:
                    buySell = BuySellType.Buy;
                    durationType = HasCfdRtcPrices ? DurationType.GoodTillCancel : DurationType.ImmediateOrCancel;
                    price = MaxSlippageAdvancedTradeBuyOrderPrice;
                    break;
                case AdvancedTradeType.SellMaxSlippage:
                    buySell = BuySellType.Sell;
                    durationType = HasCfdRtcPrices ? DurationType.GoodTillCancel : DurationType.ImmediateOrCancel;
                    price = MaxSlippageAdvancedTradeSellOrderPrice;
                    break;
                case AdvancedTradeType.None:
                    return null;
                default:
                    throw new ArgumentException("Unknown AdvancedTradeType value", "trade");
            }
            OrderType orderType = GetAdvancedTradeOrderType(trade);
            
            // for enable max slippage order fill fields, to make these readable after partial order execution
            // and prolonged order execution
            bool isMaxSlippageTrade = 
                trade == AdvancedTradeType.BuyMaxSlippage || trade == AdvancedTradeType.SellMaxSlippage;
            
            var orderParameters = new OrderParameters
            {
                BuySell = buySell,
                AllowDecimalAmount = AllowDecimalAmount,
                Amount = Amount,
                OrderPrice = price,
                OrderType = orderType,
                OrderDuration = IsSupportedOrderDuration(durationType) ? new OrderDuration(durationType, OrderDuration.ExpiryDate) : OrderDuration,
                OrderRelation = OpenOrderRelation.New,
                ClosePositionId = ClosePositionId,
                MaxSlippage = isMaxSlippageTrade ? MaxSlippage : double.NaN,
                MaxSlippageFormat = isMaxSlippageTrade ? MaxSlippageFormat : DistanceFormat.Default,
                MaxSlippageValue =  isMaxSlippageTrade ? MaxSlippageValue : double.NaN,
                BidPriceUsedForMaxSlippage = MarketBidPrice,
                AskPriceUsedForMaxSlippage = MarketAskPrice
            };

            return orderParameters;
        }

        /// <summary>
        /// Runs the approval hook before anything is sent. Approved sends the order and returns the
        /// send result. Done counts as success without sending. Any other result returns false, as
        /// does a trade that CanAdvancedOrderTrade rejects.
        /// </summary>
        public override bool RequestAdvancedOrderTrade(AdvancedTradeType trade)
        {
            bool success = false;
            if (CanAdvancedOrderTrade(trade))
            {
                bool joinRequest = (trade == AdvancedTradeType.JoinBid || trade == AdvancedTradeType.JoinOffer); // a join request can change the price and type of whatever is set in the log object
                OrderParameters orderParameters = GetAdvancedOrderTradeOrderParameters(trade);

                AllocationParameters allocationParameters = GetAllocationParameters();
                // Only the related position's amount is passed; the two numeric arguments are 0
                // and the status is None.
                RelatedOrderInfo relatedOrderInfo = (RelatedPosition != null ? new RelatedOrderInfo(RelatedPosition.Amount, 0, 0, RelatedOrderStatus.None) : null);

                bool alreadyApproved = false;
                var approvalResult = OnApproveOrderTrade(orderParameters, allocationParameters, relatedOrderInfo, joinRequest, TradeMode == TradeMode.Advanced, trade);
                if (approvalResult == OrderApprovalResult.Approved)
                    alreadyApproved = DoRequestPlaceOrChangeOrder(orderParameters, allocationParameters, joinRequest, TradeMode == TradeMode.Advanced);
                else if (approvalResult == OrderApprovalResult.Done)
                    alreadyApproved = true;

                success = alreadyApproved;
            }
            return success;
        }


        /// <summary>
        /// An OrderId of 0 places a new order; any other id changes that order for the current
        /// Account. For trade-ticket placements a successful send sets AllowAdvancedOrderTrade to
        /// false, which keeps CanAdvancedOrderTrade false, while a failed send sets it back to
        /// true. IsTradePending mirrors the send result until an event handler clears it.
        /// </summary>
        protected override bool DoRequestPlaceOrChangeOrder(OrderParameters orderParameters, AllocationParameters allocationParameters, bool joinRequest, bool tradeTicketRequest)
        {
            bool success;
            if (orderParameters.OrderId == 0)
            {
                success = _cfdTrade.RequestPlaceOrder(orderParameters, allocationParameters, joinRequest, tradeTicketRequest);
                if (tradeTicketRequest)
                    AllowAdvancedOrderTrade = !success;
            }
            else
            {
                success = _cfdTrade.RequestChangeOrder(Account, orderParameters);
            }
            IsTradePending = success;
            OnTradeStateUpdated();
            return success;
        }

        /// <summary>
        /// IsTradePending follows the send result, and the cancel or rejection event later resets
        /// it.
        /// </summary>
        protected override bool DoRequestCancelOrder(string account, int orderId)
        {
            bool success = _cfdTrade.RequestCancelOrder(account, orderId, true);
            IsTradePending = success;
            OnTradeStateUpdated();
            return success;
        }

#endregion

#region Properties
        public override double DealerBidPrice { get { return _dealerBid; } }
        public override double DealerAskPrice { get { return _dealerAsk; } }

        /// <summary>
        /// Only CFDs carry separate market quotes. For Cash and Index the market prices equal the
        /// dealer prices, so dealer-minus-market adjustments come out as zero.
        /// </summary>
        public override double MarketBidPrice { get { return Instrument != null && Instrument.Type == InstrumentTypes.Cfd ? _marketBid : _dealerBid; } }
        public override double MarketAskPrice { get { return Instrument != null && Instrument.Type == InstrumentTypes.Cfd ? _marketAsk : _dealerAsk; } }

        public double EstimatedCfdPrice { get { return _estimatedCfdPrice; } }

        public double CostBuy { get { return _costBuy; } }

        public double CostSell { get { return _costSell; } }

        public DateTime ValueDate { get { return _valueDate; } }

        /// <summary>
        /// Stores the flags. When the PriceDma bit flips, it updates _isDmaPrice, raises the
        /// IsDmaPrice notification and runs ResetTradeState. Changes to any other bit raise nothing
        /// here.
        /// </summary>
        private TradeDataAttributes TradeDataAttributes
        {
            get { return _tradeDataAttributes; }
            set
            {
                _tradeDataAttributes = value;
                bool isDmaPrice = (0 != (value & TradeDataAttributes.PriceDma));
                if (_isDmaPrice != isDmaPrice)
                {
                    _isDmaPrice = isDmaPrice;
                    OnPropertyChanged(PropertyNameIsDmaPrice);
                    PerformActions(Actions.ResetTradeState);
                }
            }
        }

        public override bool IsDmaPrice { get { return _isDmaPrice; } }

        public const string PropertyNameIsDirtyPrice = "IsDirtyPrice";

        public bool IsDirtyPrice { get { return _isDirtyPrice; } }

        public const string PropertyNameEstimatedCfdPrice = "EstimatedCfdPrice";

        /// <summary>
        /// Null, meaning support is unknown, counts as not supported.
        /// </summary>
        public override bool IsMarketDepthSupported { get { return _isMarketDepthSupported == true; } }

        public override MarketInfo BidInfo { get { return _bidInfo; } }
        public override MarketInfo AskInfo { get { return _askInfo; } }

        /// <summary>
        /// After the base handler runs, Orders mode with an RTC instrument limits durations to
        /// GoodTillCancel; any other combination removes the filter. OnTradeModeChanged applies the
        /// same rule, so the filter follows both inputs.
        /// </summary>
        protected override void OnInstrumentChanged()
        {
            // The borrowing cost has no request of its own, so only another instrument drops it.
            _borrowingCostRate = double.NaN;
            _borrowingCostRateValid = false;
            base.OnInstrumentChanged();
            if (TradeMode == TradeMode.Orders && HasCfdRtcPrices)
                SetSupportedOrderDurationsFilter(new[] { DurationType.GoodTillCancel }, true);
            else
                SetSupportedOrderDurationsFilter(null, true);
        }

        protected override void OnTradeModeChanged()
        {
            base.OnTradeModeChanged();
            if (TradeMode == TradeMode.Orders && HasCfdRtcPrices)
                SetSupportedOrderDurationsFilter(new[] { DurationType.GoodTillCancel }, true);
            else
                SetSupportedOrderDurationsFilter(null, true);
        }

        /// <summary>
        /// Always NaN; GetOrderTradeInfo copies it into the order info.
        /// </summary>
        public double InitialMargin { get { return double.NaN; } }

        /// <summary>
        /// Multiplies the margin rate by the nominal value at a reference price. Advanced mode uses
        /// the dealer ask when the ask side has a valid price, else the dealer bid. Orders mode
        /// uses the estimated CFD price for CFDs, else the market-or-order price. Example: rate 0.1
        /// and nominal 5000 give 500; a NaN rate gives NaN.
        /// </summary>
        public double MaintenanceMargin
        {
            get
            {
                double price;
                if (TradeMode == TradeMode.Advanced)
                    price = HasValidPrice(MarketSide.Ask) ? DealerAskPrice : DealerBidPrice;
                else
                    price = (UseEstimatedCfdPrice ? EstimatedCfdPrice : MarketOrOrderPrice);
                return _maintenanceMargin * NominalValue(price);
            }
        }

        /// <summary>
        /// The PriceModified bit only counts for DMA prices.
        /// </summary>
        public override bool ModifiedPrices
        {
            get { return IsDmaPrice && (0 != (TradeDataAttributes & TradeDataAttributes.PriceModified)); }
        }

        public bool IsInterestRatesValid
        {
            get { return _oneDayInterestRatesValid; }
        }

        public bool IsBorrowingCostValid
        {
            get { return _borrowingCostRateValid; }
        }

        /// <summary>
        /// Borrowing-cost rate times the nominal value at the order reference price. Unlike
        /// SellBorrowingCost, it does not check IsBorrowingCostValid.
        /// </summary>
        public double OrderBorrowingCost
        {
            get
            {
                double price = UseEstimatedCfdPrice ? EstimatedCfdPrice : MarketOrOrderPrice;
                return _borrowingCostRate * NominalValue(price);
            }
        }
        /// <summary>
        /// Day-count basis: 365 for GBP instruments, and 360 for every other currency or when no
        /// instrument is set.
        /// </summary>
        public int InterestDaysInYear
        {
            get
            {
                return (Instrument != null && Instrument.Currency == "GBP") ? 365 : 360;
            }
        }

        /// <summary>
        /// In Orders mode both costs hold the same CostIfFilled value, so the side only matters
        /// after quick-trade updates.
        /// </summary>
        public double OrderCost
        {
            get { return (BuySellType.Buy == BuySell ? CostBuy : CostSell); }
        }

        public override double OrderNominalValue
        {
            get
            {
                double price = UseEstimatedCfdPrice ? EstimatedCfdPrice : MarketOrOrderPrice;
                return NominalValue(price);
            }
        }

        /// <summary>
        /// Buys add the hard-to-finance rate to the buy rate; sells use the sell rate alone.
        /// Example: buy rate 0.0002, hard-to-finance 0.0001 and nominal 10000 give 3.0.
        /// </summary>
        public double OrderInterest
        {
            get
            {
                if (!IsInterestRatesValid)
                    return double.NaN;

                double price = UseEstimatedCfdPrice ? EstimatedCfdPrice : MarketOrOrderPrice;
                if (BuySell == BuySellType.Buy)
                    return MathHelper.Sum(_oneDayBuyInterestRate, _oneDayBuyHardToFinanceRate) * NominalValue(price);
                else
                    return _oneDaySellInterestRate * NominalValue(price);
            }
        }

        /// <summary>
        /// Quick-trade view that prices the nominal value at the dealer bid.
        /// </summary>
        public double SellBorrowingCost
        {
            get
            {
                if (!IsBorrowingCostValid)
                    return double.NaN;

                return _borrowingCostRate * NominalValue(DealerBidPrice);
            }
        }

        /// <summary>
        /// Quick-trade view at the dealer ask, with the same rate sum as OrderInterest uses for
        /// buys.
        /// </summary>
        public double BuyInterest
        {
            get
            {
                if (!IsInterestRatesValid)
                    return double.NaN;

                return MathHelper.Sum(_oneDayBuyInterestRate, _oneDayBuyHardToFinanceRate) * NominalValue(DealerAskPrice);
            }
        }

        public double SellInterest // if negative it is a cost of paying interest, if positive it is an tax income
        {
            get
            {
                if (!IsInterestRatesValid)
                    return double.NaN;

                return _oneDaySellInterestRate * NominalValue(DealerBidPrice);
            }
        }

        /// <summary>
        /// Reports 0 decimals while rates are invalid.
        /// </summary>
        public int OneDayInterestDecimals
        {
            get { return IsInterestRatesValid ? _oneDayInterestRateDecimals : 0; }
        }

        /// <summary>
        /// Orders mode copies the ticket's cost, nominal value and, for CFDs, the estimated CFD
        /// price. Advanced mode picks each value by the order's side and uses the dealer ask or bid
        /// as the estimated price. Both modes add DMA and margin figures.
        /// </summary>
        protected override OrderTradeInfo GetOrderTradeInfo(OrderParameters orderParameters)
        {
            OrderTradeInfo info = base.GetOrderTradeInfo(orderParameters);

            info.IsDma = IsDmaPrice;

            if (TradeMode == TradeMode.Orders)
            {
                info.Cost = OrderCost;
                info.OrderValue = OrderNominalValue;
                if (UseEstimatedCfdPrice)
                    info.EstimatedCfdPrice = EstimatedCfdPrice;
            }
            else
            {
                info.Cost = orderParameters.BuySell == BuySellType.Buy ? CostBuy : CostSell;
                info.OrderValue = orderParameters.BuySell == BuySellType.Buy ? NominalValueBuy : NominalValueSell;
                if (UseEstimatedCfdPrice)
                    info.EstimatedCfdPrice = orderParameters.BuySell == BuySellType.Buy ? DealerAskPrice : DealerBidPrice;
            }

            info.InitialMargin = InitialMargin;
            info.MaintenanceMargin = MaintenanceMargin;

            return info;
        }

        /// <summary>
        /// True only for CFD instruments; the nominal, interest, borrowing and margin properties
        /// then price at EstimatedCfdPrice.
        /// </summary>
        public bool UseEstimatedCfdPrice
        {
            get { return Instrument != null && Instrument.Type == InstrumentTypes.Cfd; }
        }

        protected override bool AllowMarketOrdersOnZeroPricesAndNoMarket
        {
            get { return true; } // no separate market, always allow market/stop orders
        }

        protected override TradeValidator CreateValidator()
        {
            return TradeValidator.Create(SupportedInstrumentTypesFilter);
        }

        /// <summary>
        /// Options are set only when SupportsMaxSlippage is true. The result is
        /// AllowMarketOrdersOnZeroPrices when max slippage is enabled, else DisallowMarketOrders,
        /// plus CheckMarketAgainstDelay for Cash and Index. Example: an Index with support but
        /// EnableMaxSlippage false gives DisallowMarketOrders | CheckMarketAgainstDelay. Without
        /// support the result is None.
        /// </summary>
        protected override TradeValidationData GetTradeValidationData()
        {
            TradeValidationData tradeValidationData = base.GetTradeValidationData();

            tradeValidationData.TradeValidationOptions =
                ((SupportsMaxSlippage || (SupportsMaxSlippage && Instrument != null && Instrument.Type == InstrumentTypes.Cfd)) ?
                 (EnableMaxSlippage ? TradeValidationOptions.AllowMarketOrdersOnZeroPrices : TradeValidationOptions.DisallowMarketOrders) |
                 ((Instrument != null && (Instrument.Type == InstrumentTypes.Cash || Instrument.Type == InstrumentTypes.Index)) ?
                    TradeValidationOptions.CheckMarketAgainstDelay : TradeValidationOptions.None)
                : TradeValidationOptions.None);

            // The large-order flags come from the attributes of the last price update.
            tradeValidationData.LargeOrderValueWarning = (TradeDataAttributes & TradeDataAttributes.LargeOrderValueWarning) != 0;
            tradeValidationData.LargeOrderAmountError = (TradeDataAttributes & TradeDataAttributes.LargeOrderAmountError) != 0;

            return tradeValidationData;
        }

        public override OrderValidationData GetOrderValidationData()
        {
            OrderValidationData orderValidationData = base.GetOrderValidationData();

            orderValidationData.LargeOrderValueWarning = (TradeDataAttributes & TradeDataAttributes.LargeOrderValueWarning) != 0;
            orderValidationData.LargeOrderAmountError = (TradeDataAttributes & TradeDataAttributes.LargeOrderAmountError) != 0;

            return orderValidationData;
        }
#endregion

#region CfdTrade EventHandlers

        private void CfdTrade_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            OnConnectionStateChanged(e.IsLoggedInStandard);
        }

        /// <summary>
        /// Accepts the rates without matching them to an instrument, marks them valid, and raises a
        /// data update.
        /// </summary>
        private void CfdTrade_InterestRateExUpdate(object sender, CfdInterestRateUpdateEventArgs e)
        {
            _oneDayBuyInterestRate = e.OneDayBuyInterestRate;
            _oneDaySellInterestRate = e.OneDaySellInterestRate;
            _oneDayInterestRateDecimals = e.Decimals;
            _oneDayBuyHardToFinanceRate = e.OneDayBuyHardToFinanceRate;
            _oneDayInterestRatesValid = true;
            OnTradeDataUpdated();
        }

        private void CfdTrade_BorrowingCostUpdate(object sender, CfdBorrowingCostUpdateEventArgs e)
        {
            // The handler ignores updates for any instrument other than the current one; the flag
            // stays set until the instrument changes.
            if (Instrument == null || Instrument.Symbol != e.Instrument.Symbol || Instrument.Type != e.Instrument.Type)
                return;
            _borrowingCostRate = e.OneDayBorrowingCost;
            _borrowingCostRateValid = true;
            OnTradeDataUpdated();
        }

        /// <summary>
        /// Clears trade data and state, raises both update notifications, then shows the rejection
        /// reason as an error.
        /// </summary>
        private void CfdTrade_InvalidInstrument(object sender, RejectedEventArgs e)
        {
            ResetTradeData();
            ResetBaseInstrumentTradeData();
            ResetState();
            OnTradeDataUpdated();
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }

        private void CfdTrade_OrderCanceled(object sender, OrderCanceledEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
        }

        /// <summary>
        /// Clears the pending state first. When the executed amount is below the ticket amount, for
        /// example 300 of 500, it shows a partial-fill message. Amount is read before
        /// ResetAfterTrade runs.
        /// </summary>
        private void CfdTrade_TradeExecuted(object sender, TradeExecutedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            if (e.Amount < Amount)
                OnUserMessage(string.Format(ClientStation.Strings.MessagePartialFill2, Formatting.FormatAmount(e.Amount), Formatting.FormatAmount(Amount)), MessageType.Info);
            OnTradeExecuted(e);
            ResetAfterTrade();
        }

        private void CfdTrade_OrderPlaced(object sender, OrderPlacedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnOrderPlacedOrChange(e);
            ResetAfterTrade();
        }

        /// <summary>
        /// Handles order-price updates only in Orders mode, with an instrument set and no
        /// registration pending. DeferChanges(true/false) brackets the work in try/finally, so the
        /// deferral always ends. Quotes, costs, attributes and limits are stored before any price
        /// suggestion, then order price, trailing stop, stop-limit level, durations and order types
        /// are updated.
        /// </summary>
        private void CfdTrade_OrderPriceUpdate(object sender, CfdOrderPriceUpdateEventArgs e)
        {
            if (TradeMode == TradeMode.Orders && Instrument != null && !IsInstrumentSetPending)
            {
                try
                {
                    DeferChanges(true);
                    DataProvider = e.DataProvider;
                    DisplayExchangeId = e.DisplayExchangeId;

                    _valueDate = e.ValueDate;

                    // The event carries a single cost, so both sides get CostIfFilled.
                    _costBuy = e.CostIfFilled;
                    _costSell = e.CostIfFilled;

                    _dealerBid = e.DealerBid;
                    _dealerAsk = e.DealerAsk;
                    _marketBid = e.MarketBid;
                    _marketAsk = e.MarketAsk;
                    // Compared as a nullable, so the first update after a reset (null) always
                    // raises the support notification.
                    if (_isMarketDepthSupported != e.MarketDepthSupported)
                    {
                        _isMarketDepthSupported = e.MarketDepthSupported;
                        OnMarketDepthSupportUpdated();
                    }

                    // Only a change beyond MathHelper.AlmostEqual2's tolerance replaces the cached
                    // price and raises a notification.
                    if (!MathHelper.AlmostEqual2(_estimatedCfdPrice, e.EstimatedCfdPrice, 10))
                    {
                        _estimatedCfdPrice = e.EstimatedCfdPrice;
                        OnPropertyChanged(PropertyNameEstimatedCfdPrice);
                    }

                    // Assigned through the property so a DMA toggle fires. It has to come before
                    // DelayedPrices and ModifiedPrices, which read these flags.
                    TradeDataAttributes = e.TradeDataAttributes;
                    DelayedPrices = (0 != (TradeDataAttributes & TradeDataAttributes.PriceDelayed));
                    // The price counts as dirty for CFDs when the estimated price differs from a
                    // set market-or-order price.
                    bool estimatedPriceUpdated = UseEstimatedCfdPrice && !MathHelper.AlmostEqual2(EstimatedCfdPrice, MarketOrOrderPrice, 10) &&
                                                 !PriceHelper.IsNaNOrAutoSuggestPriceValue(MarketOrOrderPrice);
                    if (_isDirtyPrice != estimatedPriceUpdated)
                    {
                        _isDirtyPrice = estimatedPriceUpdated;
                        OnPropertyChanged(PropertyNameIsDirtyPrice);
                    }
                    PriceToContractFactor = e.PriceToContractFactor;
                    _maintenanceMargin = e.MaintenanceMargin;

                    MaxInMarket = e.MaxInMarket;
                    MaxFromMarket = e.MaxFromMarket;

                    // For modified DMA prices, dealer quotes are snapped to the tick grid before
                    // OnOrderPriceUpdate publishes them.
                    if (ModifiedPrices)
                    {
                        _dealerBid = Rounding.RoundPriceToTickSize(_dealerBid, Instrument.GetTickSize(_dealerBid, TickSizeType.Default));
                        _dealerAsk = Rounding.RoundPriceToTickSize(_dealerAsk, Instrument.GetTickSize(_dealerAsk, TickSizeType.Default));
                    }

                    OnOrderPriceUpdate(e.PriceTypeBid, e.PriceTypeAsk, _dealerBid, _dealerAsk);

                    // Captured before the suggestion below changes OrderPrice, so the stop-limit
                    // step still knows whether the order price was suggested.
                    bool isSuggestedPrice = (PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) || ForceOrderPriceUpdate);

                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) ||
                        ForceOrderPriceUpdate ||
                        PriceHelper.IsNaNOrAutoSuggestPriceValue(TrailingStopPriceDistance) ||
                        (TradeHelper.IsTrailingStopOrder(OrderType) && TrailingStopMode != TrailingStopMode.None))
                    {
                        // Non-trailing orders get a suggested price only when the price is unset
                        // or forced and trade data is valid; trailing-stop orders update price and
                        // distance together.
                        if (!TradeHelper.IsTrailingStopOrder(OrderType))
                        {
                            if ((PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) || ForceOrderPriceUpdate) && IsTradeDataValid)
                                SetOrderPriceInternal(SuggestPrice(BuySell, OrderType, MarketBidPrice, MarketAskPrice));
                        }
                        else
                        {
                            UpdateOrderPriceAndTrailingStopPriceDistance(ForceOrderPriceUpdate);
                        }
                    }

                    if (TradeHelper.IsTrailingStopOrder(OrderType) && PriceHelper.IsNaNOrAutoSuggestPriceValue(TrailingStopPriceChangeThreshold))
                    {
                        TrailingStopPriceChangeThreshold = SuggestTrailingStopPriceChangeThreshold();
                    }

                    // For stop-based order types, the second level is re-suggested when the order
                    // price was suggested or the level is unset.
                    if (TradeHelper.IsBaseStopOrderType(OrderType.Stop, OrderType))
                    {
                        if (isSuggestedPrice || PriceHelper.IsNaNOrAutoSuggestPriceValue(PriceLevel2))
                        {
                            PriceLevel2 = TradeLogic.SuggestStopLimitOrderPrice(BuySell, OrderPrice, Instrument);
                        }
                    }

                    // Durations, expiry date and order types are recomputed after each update,
                    // before every price-update action runs.
                    UpdateSupportedDurationTypes();
                    UpdateOrderDurationDate();
                    UpdateSupportedOrderTypes();

                    PerformActions(Actions.AllPriceUpdateActions);
                }
                finally
                {
                    DeferChanges(false);
                }
            }
        }

        /// <summary>
        /// Advanced-mode counterpart of CfdTrade_OrderPriceUpdate. It keeps separate buy and sell
        /// costs and does not touch estimated price, dirty flag, depth support or order-price
        /// suggestions. Attributes are assigned before the ModifiedPrices check that reads them.
        /// </summary>
        private void CfdTrade_QuickTradePriceUpdate(object sender, CfdQuickTradePriceUpdateEventArgs e)
        {
            if (TradeMode == TradeMode.Advanced && Instrument != null && !IsInstrumentSetPending)
            {
                try
                {
                    DeferChanges(true);
                    _dealerBid = e.DealerBid;
                    _dealerAsk = e.DealerAsk;
                    _marketBid = e.MarketBid;
                    _marketAsk = e.MarketAsk;
                    _maintenanceMargin = e.MaintenanceMargin;
                    MaxInMarket = e.MaxInMarket;
                    MaxFromMarket = e.MaxFromMarket;
                    DataProvider = e.DataProvider;
                    DisplayExchangeId = e.DisplayExchangeId;
                    TradeDataAttributes = e.TradeDataAttributes;
                    DelayedPrices = 0 != (TradeDataAttributes & TradeDataAttributes.PriceDelayed);

                    if (ModifiedPrices)
                    {
                        _dealerBid = Rounding.RoundPriceToTickSize(_dealerBid, Instrument.GetTickSize(_dealerBid, TickSizeType.Default));
                        _dealerAsk = Rounding.RoundPriceToTickSize(_dealerAsk, Instrument.GetTickSize(_dealerAsk, TickSizeType.Default));
                    }
                    OnOrderPriceUpdate(e.PriceTypeBid, e.PriceTypeAsk, _dealerBid, _dealerAsk);
                    _valueDate = e.ValueDate;
                    _costBuy = e.CostBuy;
                    _costSell = e.CostSell;
                    PriceToContractFactor = e.PriceToContractFactor;

                    UpdateSupportedDurationTypes();
                    UpdateOrderDurationDate();
                    UpdateSupportedOrderTypes();

                    PerformActions(Actions.AllPriceUpdateActions);
                }
                finally
                {
                    DeferChanges(false);
                }
            }
        }

        /// <summary>
        /// Accepted in every mode except Orders. Each update copies both sides into new MarketInfo
        /// objects before raising the market-info notification.
        /// </summary>
        private void CfdTrade_MarketDepthPriceUpdate(object sender, CfdMarketDepthPriceUpdateEventArgs e)
        {
            if (TradeMode != TradeMode.Orders && Instrument != null && !IsInstrumentSetPending)
            {
                try
                {
                    DeferChanges(true);
                    _bidInfo = new MarketInfo(e.BidInfo);
                    _askInfo = new MarketInfo(e.AskInfo);
                    DisplayExchangeId = e.DisplayExchangeId;
                    OnMarketInfoUpdated();
                }
                finally
                {
                    DeferChanges(false);
                }
            }
        }

        /// <summary>
        /// The three rejection handlers behave alike: clear pending, notify, and show the reason as
        /// an error.
        /// </summary>
        private void CfdTrade_RequestCancelOrderRejected(object sender, RequestCancelOrderRejectedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }

        private void CfdTrade_RequestChangeOrderRejected(object sender, RequestChangeOrderRejectedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }

        private void CfdTrade_RequestPlaceOrderRejected(object sender, RequestPlaceOrderRejectedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }
        #endregion

        /// <summary>
        /// Dealer and market quotes start at 0, are set by price updates, and ResetTradeData sets
        /// them to NaN.
        /// </summary>
        private double _dealerBid;
        private double _dealerAsk;
        private double _marketBid;
        private double _marketAsk;
        private DateTime _valueDate;
        private double _oneDayBuyInterestRate;
        private double _oneDaySellInterestRate;
        private int _oneDayInterestRateDecimals;
        private double _oneDayBuyHardToFinanceRate;
        private bool _oneDayInterestRatesValid;
        private bool _isDirtyPrice;
        /// <summary>
        /// Set by BorrowingCostUpdate for the current instrument only; OnInstrumentChanged sets it
        /// to NaN and clears its valid flag.
        /// </summary>
        private double _borrowingCostRate;
        private bool _borrowingCostRateValid;
        private TradeDataAttributes _tradeDataAttributes;
        private bool _isDmaPrice;
        private bool _enableMarketDepth;
        /// <summary>
        /// Null until a price update reports depth support, and again after a failed instrument
        /// registration.
        /// </summary>
        private bool? _isMarketDepthSupported;
        private double _estimatedCfdPrice = Double.NaN;
        private double _costBuy = Double.NaN;
        private double _costSell = Double.NaN;
        private MarketInfo _bidInfo = new MarketInfo();
        private MarketInfo _askInfo = new MarketInfo();
        private double _maintenanceMargin = Double.NaN;
    }
}
