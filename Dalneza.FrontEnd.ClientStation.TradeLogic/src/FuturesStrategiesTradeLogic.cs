/*
 * Drives order entry for futures strategy instruments by wrapping the IFuturesStrategiesTrade
 * service taken from the service provider and turning its events into base TradeLogic state. The
 * constructor subscribes to the service events. DoSetInstrument sends account, instrument and
 * amount to the service. The price-update events then carry dealer prices, margins, dates, the
 * pit-trade flag and cost into private fields, and suggested prices are recomputed while changes
 * are deferred. Place, change and cancel requests set IsTradePending, and the placed, canceled and
 * rejected handlers clear it again. Dispose disposes the service, so this object owns it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Trade;

namespace Dalneza.FrontEnd.ClientStation
{
    public class FuturesStrategiesTradeLogic : TradeLogic
    {
        #region Private Fields
        /// <summary>
        /// Market-depth snapshots for each side. They are replaced with new instances, not changed
        /// in place, by the depth update and by ResetMarketInfo.
        /// </summary>
        private MarketInfo _bidInfo = new MarketInfo();
        private MarketInfo _askInfo = new MarketInfo();
        /// <summary>
        /// Set to null in Dispose. Most members use it without a null check, so they must not be
        /// called after disposal.
        /// </summary>
        private IFuturesStrategiesTrade _futuresStrategiesTrade;
        /// <summary>
        /// Dealer prices from the price-update events. They are NaN after ResetTradeData until the
        /// next update, and they feed both the suggested order price and the advanced order prices.
        /// </summary>
        private double _dealerBid;
        private double _dealerAsk;
        /// <summary>
        /// Cost if filled, taken from the initial price update; it is the same in every trade mode.
        /// </summary>
        private double _cost;
        /// <summary>
        /// Local copy of the market-depth flag that is passed to SetOrderInstrument; the
        /// EnableMarketDepth setter keeps it equal to the service value.
        /// </summary>
        private bool _enableMarketDepth;
        /// <summary>
        /// Null means unknown, which is the state after a failed instrument set.
        /// IsMarketDepthSupported reads null as false, and the initial update raises a notification
        /// only when the reported value differs from this one.
        /// </summary>
        private bool? _isMarketDepthSupported;
        /// <summary>
        /// Per-unit margins; the public margin properties multiply them by Amount.
        /// </summary>
        private double _initialMargin;
        private double _maintenanceMargin;
        private DateTime _expiryDate;
        private DateTime _noticeDate;
        private bool _pitTraded;
        /// <summary>
        /// Durations taken out of the instrument's list when the instrument is pit traded.
        /// </summary>
        private static readonly DurationType[] GtcGtdDurations = new DurationType[] { DurationType.GTC, DurationType.GTD };
        /// <summary>
        /// Feed fields requested on every instrument set, so that the service supplies
        /// CostIfFilled.
        /// </summary>
        private static readonly TradeFeedField[] s_tradeFeedFields = new[] { TradeFeedField.CostIfFilled };
        #endregion
        #region Construction, Disposing
        public FuturesStrategiesTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke control)
            : base(serviceProvider, control)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }
            SupportsMaxSlippage = false;
            _futuresStrategiesTrade = serviceProvider.GetService<IFuturesStrategiesTrade>();
            // Seeds the local flag from the service so the first DoSetInstrument uses the
            // service's current setting.
            _enableMarketDepth = _futuresStrategiesTrade.EnableMarketDepth;
            _futuresStrategiesTrade.InvalidInstrument += FuturesStrategiesTrade_InvalidInstrument;
            _futuresStrategiesTrade.OrderCanceled += FuturesStrategiesTrade_OrderCanceled;
            _futuresStrategiesTrade.OrderPlaced += FuturesStrategiesTrade_OrderPlaced;
            _futuresStrategiesTrade.InitialOrderPriceUpdate += FuturesStrategiesTrade_InitialOrderPriceUpdate;
            _futuresStrategiesTrade.OrderPriceUpdate += FuturesStrategiesTrade_OrderPriceUpdate;
            _futuresStrategiesTrade.MarketDepthPriceUpdate += FuturesStrategiesTrade_MarketDepthPriceUpdate;
            _futuresStrategiesTrade.RequestCancelOrderRejected += FuturesStrategiesTrade_RequestCancelOrderRejected;
            _futuresStrategiesTrade.RequestChangeOrderRejected += FuturesStrategiesTrade_RequestChangeOrderRejected;
            _futuresStrategiesTrade.RequestPlaceOrderRejected += FuturesStrategiesTrade_RequestPlaceOrderRejected;
            _futuresStrategiesTrade.ConnectionStateChanged += FuturesStrategiesTrade_ConnectionStateChanged;
        }

        /// <summary>
        /// Releases the trade service only on an explicit dispose, and only once, guarded by
        /// IsDisposed, before the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                if (_futuresStrategiesTrade != null)
                {
                    _futuresStrategiesTrade.Dispose();
                    _futuresStrategiesTrade = null;
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Reset

        /// <summary>
        /// Dealer prices go to NaN and dates to MinValue to mean "not known". Margins, cost and the
        /// contract factor go to zero, which makes NominalValue return NaN until new data arrives.
        /// </summary>
        protected override void ResetTradeData()
        {
            base.ResetTradeData();
            _dealerBid = Double.NaN;
            _dealerAsk = Double.NaN;
            ResetPriceMovement();
            _cost = 0;
            PriceToContractFactor = 0;
            _initialMargin = 0;
            _maintenanceMargin = 0;
            _expiryDate = DateTime.MinValue;
            _noticeDate = DateTime.MinValue;
            DelayedPrices = false;
            _pitTraded = false;
        }

        /// <summary>
        /// Empty depth info, so no stale levels remain visible after a reset.
        /// </summary>
        protected override void ResetMarketInfo()
        {
            base.ResetMarketInfo();
            _bidInfo = new MarketInfo();
            _askInfo = new MarketInfo();
        }

        #endregion

        #region Update Trade

        /// <summary>
        /// Refreshes the field subscription first. The instrument is requested only with a
        /// non-empty account, a non-null supported instrument, a non-negative Amount and a trade
        /// mode other than None. Amount is cast to int, so 2.7 is sent as 2. If the request is
        /// skipped or fails, the service is cleared and market-depth support returns to unknown,
        /// with a notification.
        /// </summary>
        protected internal override bool DoSetInstrument()
        {
            bool result = false;
            UpdateFieldSubscription(s_tradeFeedFields);
            if (!string.IsNullOrEmpty(Account) && Instrument != null && IsSupportedInstrumentType(Instrument.Type) && Amount >= 0 && TradeMode != TradeMode.None)
            {
                result = _futuresStrategiesTrade.SetOrderInstrument(Account, Instrument, (int)Amount, _enableMarketDepth);
            }
            if (!result)
            {
                _futuresStrategiesTrade.SetNoInstrument();
                _isMarketDepthSupported = null;
                OnMarketDepthSupportUpdated();
            }
            return result;
        }

        /// <summary>
        /// Runs only while the trade data is valid. resetPriceLevel2 is captured before the order
        /// price may be replaced, so that a freshly suggested order price also pulls in a new
        /// stop-limit price.
        /// </summary>
        private void UpdateSuggestedPrices()
        {
            if (IsTradeDataValid)
            {
                bool resetPriceLevel2 = OrderPrice.IsNaNOrAutoSuggestPriceValue() || ForceOrderPriceUpdate;
                // Does any work only if the order price, or the trailing-stop distance, is unset
                // or auto, if an update is forced, or if a trailing stop with a mode is in use.
                if (OrderPrice.IsNaNOrAutoSuggestPriceValue() || ForceOrderPriceUpdate ||
                    TrailingStopPriceDistance.IsNaNOrAutoSuggestPriceValue() ||
                    (TradeHelper.IsTrailingStopOrder(OrderType) && TrailingStopMode != TrailingStopMode.None))
                {
                    if (!TradeHelper.IsTrailingStopOrder(OrderType))
                    {
                        if (OrderPrice.IsNaNOrAutoSuggestPriceValue() || ForceOrderPriceUpdate)
                        {
                            // In Advanced mode the order price is the higher of dealer bid and
                            // ask, floored at 0 and rounded to the tick size. For example, bid
                            // 101.50 and ask 101.75 give 101.75. If either price is NaN, Math.Max
                            // yields NaN.
                            if (TradeMode == TradeMode.Advanced)
                            {
                                SetOrderPriceInternal(Rounding.RoundPriceToTickSize(Math.Max(0d, Math.Max(_dealerBid, _dealerAsk)), Instrument));
                            }
                            else
                            {
                                // Other modes let SuggestPrice pick a price from the side and
                                // order type.
                                SetOrderPriceInternal(SuggestPrice(BuySell, OrderType, _dealerBid, _dealerAsk));
                            }
                        }
                    }
                    else
                    {
                        // Trailing-stop orders update both the order price and the trailing
                        // distance together.
                        UpdateOrderPriceAndTrailingStopPriceDistance(ForceOrderPriceUpdate);
                    }
                }

                // The change threshold is suggested only while it is unset or auto, so a value the
                // user typed is kept.
                if (TradeHelper.IsTrailingStopOrder(OrderType) && TrailingStopPriceChangeThreshold.IsNaNOrAutoSuggestPriceValue())
                {
                    TrailingStopPriceChangeThreshold = SuggestTrailingStopPriceChangeThreshold();
                }
                // For stop-limit orders the limit price (PriceLevel2) follows the order price
                // whenever the order price was just re-suggested, or whenever PriceLevel2 itself
                // is unset.
                if (TradeHelper.IsBaseStopOrderType(OrderType.StopLimit, OrderType) && (resetPriceLevel2 || PriceLevel2.IsNaNOrAutoSuggestPriceValue()))
                {
                    PriceLevel2 = SuggestStopLimitOrderPrice(BuySell, OrderPrice, Instrument);
                }
            }
        }

        #endregion
        #region Properties, BBA

        public override ITrade TradeObjectBase
        {
            get
            {
                return _futuresStrategiesTrade;
            }
        }

        public IFuturesStrategiesTrade TradeObject
        {
            get
            {
                return _futuresStrategiesTrade;
            }
        }

        /// <summary>
        /// The setter writes both the service and the local copy, so the next DoSetInstrument sends
        /// the new value.
        /// </summary>
        public override bool EnableMarketDepth
        {
            get
            {
                return _futuresStrategiesTrade.EnableMarketDepth;
            }
            set
            {
                _futuresStrategiesTrade.EnableMarketDepth = value;
                _enableMarketDepth = value;
            }
        }

        #endregion

        #region Instrument

        /// <summary>
        /// The only instrument type this logic accepts; IsSupportedInstrumentType compares for
        /// equality with it.
        /// </summary>
        public const InstrumentTypes SupportedInstrumentTypesFilter = InstrumentTypes.FUTURESSTRATEGY;

        public override InstrumentTypes SupportedInstrumentTypes
        {
            get
            {
                return FuturesStrategiesTradeLogic.SupportedInstrumentTypesFilter;
            }
        }

        public override bool IsSupportedInstrumentType(InstrumentTypes type)
        {
            return (type == FuturesStrategiesTradeLogic.SupportedInstrumentTypesFilter);
        }

        /// <summary>
        /// Null instrument gives the empty list. Pit-traded instruments get their duration list
        /// minus GTC and GTD, so a list of Day, GTC and FAS becomes Day and FAS.
        /// </summary>
        public override DurationType[] GetSupportedDurationTypes(InstrumentData instrument, TradeSubTypes tradeSubType)
        {
            DurationType[] dt;
            if (instrument == null)
            {
                dt = EmptyOrderDurations;
            }
            else if (!PitTraded)
            {
                dt = instrument.GetDurationTypes(tradeSubType);
            }
            else
            {
                dt = Algorithms.Subtraction<DurationType>(instrument.GetDurationTypes(tradeSubType), GtcGtdDurations);
            }
            return dt;
        }
        #endregion

        #region Properties

        protected override void OnBuySellChanged()
        {
            base.OnBuySellChanged();
            UpdateSuggestedPrices();
        }

        /// <summary>
        /// Orders mode adds trade data and trade state notifications on top of the basic actions.
        /// </summary>
        protected override Actions OnBuySellChangedActions
        {
            get
            {
                var actions = Actions.BasicPropertyActions;
                if (TradeMode == TradeMode.Orders)
                {
                    actions |= Actions.RaiseTradeDataUpdated | Actions.RaiseTradeStateUpdated;
                }
                return actions;
            }
        }

        protected override void OnOrderTypeChanged()
        {
            base.OnOrderTypeChanged();
            UpdateSuggestedPrices();
        }

        /// <summary>
        /// Lists its flags one by one and adds matching the order duration to the new order type.
        /// Orders mode adds the data and state notifications.
        /// </summary>
        protected override Actions OnOrderTypeChangedActions
        {
            get
            {
                var actions = Actions.OnPropertyChanged | Actions.Validate | Actions.SetOrderDurationToMatchOrderType;
                if (TradeMode == TradeMode.Orders)
                {
                    actions |= Actions.RaiseTradeDataUpdated | Actions.RaiseTradeStateUpdated;
                }
                return actions;
            }
        }

        protected override void OnOrderPriceChanged()
        {
            base.OnOrderPriceChanged();
            UpdateSuggestedPrices();
        }

        protected override Actions OnOrderPriceChangedActions
        {
            get
            {
                var actions = Actions.BasicPropertyActions;
                if (TradeMode == TradeMode.Orders)
                {
                    actions |= Actions.RaiseTradeDataUpdated | Actions.RaiseTradeStateUpdated;
                }
                return actions;
            }
        }

        /// <summary>
        /// If PriceLevel2 is cleared to NaN or auto, it is replaced with a suggestion before the
        /// base handler runs. The finally block makes sure EndChanges always pairs with
        /// BeginChanges.
        /// </summary>
        protected override void OnPriceLevel2Changed()
        {
            try
            {
                BeginChanges();
                if (PriceLevel2.IsNaNOrAutoSuggestPriceValue() && IsTradeDataValid)
                {
                    SetPriceLevel2Internal(SuggestStopLimitOrderPrice(BuySell, OrderPrice, Instrument));
                }
                base.OnPriceLevel2Changed();
            }
            finally
            {
                EndChanges();
            }
        }
        #endregion

        #region Advanced Order Trade
        /// <summary>
        /// No advanced price exists for delayed, modified or pit-traded prices. Otherwise the trade
        /// must map to a market side and a supported order type, and that side's price type must be
        /// Valid.
        /// </summary>
        public override bool GetHasAdvancedOrderPrice(AdvancedTradeType trade)
        {
            if (DelayedPrices || ModifiedPrices || PitTraded)
            {
                return false;
            }

            MarketSide side = GetMarketSide(trade);
            if (side == MarketSide.None)
            {
                return false;
            }

            if (!IsSupportedOrderType(GetAdvancedTradeOrderType(trade)))
            {
                return false;
            }

            PriceType pt = GetPriceType(side);
            return (pt == PriceType.Valid);
        }

        /// <summary>
        /// Every gate must pass: trade allowed, Advanced mode, a price, a supported type, no
        /// pending trade, a positive amount, no validation error, and allocation only when an
        /// AllocationKey is set. The price-validity check runs last, and only when the rest hold.
        /// </summary>
        public override bool CanAdvancedOrderTrade(AdvancedTradeType trade)
        {
            bool valid = CanTrade && TradeMode == TradeMode.Advanced && GetHasAdvancedOrderPrice(trade) && IsSupportedOrderType(GetAdvancedTradeOrderType(trade)) &&
              !IsTradePending && AllowAdvancedOrderTrade && (IsQuickTradeManuallyEnabled || !EnableBefore(trade)) &&
              (Amount > 0 && ValidationResult.Status != ValidationStatus.Error) &&
              (AllocationKey == null ? true : CanAllocateOrderTrade());
            if (valid)
            {
                valid = IsPriceValidForAdvancedTradeOrder(trade);
            }
            return valid;
        }

        /// <summary>
        /// Buying at the offer and joining the offer use the dealer ask, while selling at the bid
        /// and joining the bid use the dealer bid. Market trades use price 0 with Day duration. An
        /// unknown duration becomes FAS when supported, otherwise Day. None returns null, and
        /// values with no case throw.
        /// </summary>
        public override OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade)
        {
            BuySellType buySell;
            double orderPrice;
            OrderType orderType = OrderType.Limit;
            DurationType duration = OrderDuration.Duration;
            if (duration == DurationType.Unknown)
            {
                duration = IsSupportedOrderDuration(DurationType.FAS) ? DurationType.FAS : DurationType.Day;
            }
            switch (trade)
            {
                case AdvancedTradeType.BuyOffer:
                    buySell = BuySellType.Buy;
                    orderPrice = _dealerAsk;
                    break;
                case AdvancedTradeType.JoinBid:
                    buySell = BuySellType.Buy;
                    orderPrice = _dealerBid;
                    break;
                case AdvancedTradeType.SellBid:
                    buySell = BuySellType.Sell;
                    orderPrice = _dealerBid;
                    break;
                case AdvancedTradeType.JoinOffer:
                    buySell = BuySellType.Sell;
                    orderPrice = _dealerAsk;
                    break;
                case AdvancedTradeType.BuyMarket:
                    buySell = BuySellType.Buy;
                    orderType = OrderType.Market;
                    duration = DurationType.Day;
                    orderPrice = 0;
                    break;
                case AdvancedTradeType.SellMarket:
                    buySell = BuySellType.Sell;
                    orderType = OrderType.Market;
                    duration = DurationType.Day;
                    orderPrice = 0;
                    break;
                case AdvancedTradeType.None:
                    return null;
                default:
                    throw new ArgumentException("Unknown AdvancedTradeType value", "trade");
            }
            bool maxSlippageUsed = (trade == AdvancedTradeType.BuyMaxSlippage || trade == AdvancedTradeType.SellMaxSlippage);
            // If the chosen duration is not supported, the current OrderDuration is kept;
            // otherwise a new one keeps the current expiry date.
            return new OrderParameters
            {
                BuySell = buySell,
                Amount = Amount,
                OrderPrice = orderPrice,
                OrderType = orderType,
                OrderDuration = IsSupportedOrderDuration(duration) ? new OrderDuration(duration, OrderDuration.ExpiryDate, DurationPeriod.None) : OrderDuration,
                OrderRelation = OpenOrderRelation.Normal,
                ClosePositionId = ClosePositionId,
                MaxSlippage = maxSlippageUsed ? MaxSlippage : Double.NaN,
                MaxSlippageFormat = maxSlippageUsed ? MaxSlippageFormat : DistanceFormat.Percentage,
                MaxSlippageValue = maxSlippageUsed ? MaxSlippageValue : Double.NaN,
                BidPriceUsedForMaxSlippage = MarketBidPrice,
                AskPriceUsedForMaxSlippage = MarketAskPrice,
            };
        }

        /// <summary>
        /// Approve sends the order. Done counts as success without sending anything here. Any other
        /// approval result returns false. Join trades are flagged so that the service receives a
        /// join request.
        /// </summary>
        public override bool RequestAdvancedOrderTrade(AdvancedTradeType trade)
        {
            if (!CanAdvancedOrderTrade(trade))
            {
                return false;
            }
            bool joinRequest = trade == AdvancedTradeType.JoinBid || trade == AdvancedTradeType.JoinOffer;
            OrderParameters orderParameters = GetAdvancedOrderTradeOrderParameters(trade);
            AllocationParameters allocationParameters = GetAllocationParameters();
            // Related-order info is built only when there is a related position, and only its
            // amount is carried over.
            RelatedOrderInfo relatedOrderInfo = (RelatedPosition != null) ? new RelatedOrderInfo(RelatedPosition.Amount, 0, 0, RelatedOrderStatus.None) : null;
            bool success = false;
            OrderApprovalResult result = OnApproveOrderTrade(orderParameters, allocationParameters, relatedOrderInfo, joinRequest, TradeMode == TradeMode.Advanced,
                trade);
            if (result == OrderApprovalResult.Approve)
            {
                success = DoRequestPlaceOrChangeOrder(orderParameters, allocationParameters, joinRequest, TradeMode == TradeMode.Advanced);
            }
            else if (result == OrderApprovalResult.Done)
            {
                success = true;
            }
            return success;
        }

        /// <summary>
        /// OrderId 0 marks a new order to place; any other id changes that existing order on the
        /// current account.
        /// </summary>
        protected override bool DoRequestPlaceOrChangeOrder(OrderParameters orderParameters, AllocationParameters allocationParameters, bool joinRequest, bool tradeTicketRequest)
        {
            bool success;

            if (orderParameters.OrderId == 0)
            {
                success = _futuresStrategiesTrade.RequestPlaceOrder(orderParameters, allocationParameters, joinRequest, tradeTicketRequest);
                if (tradeTicketRequest)
                {
                    // After a ticket order has been placed, further advanced trades are blocked. A
                    // failed request leaves them allowed.
                    AllowAdvancedOrderTrade = !success; // Recursive call guard  
                }
            }
            else
            {
                success = _futuresStrategiesTrade.RequestChangeOrder(Account, orderParameters);
            }

            // Pending stays true only while a request is outstanding; the placed, canceled and
            // rejected handlers reset it.
            IsTradePending = success;
            OnTradeStateUpdated();
            return success;
        }

        protected override bool DoRequestCancelOrder(String account, int orderId)
        {
            // Pending follows the result of sending the cancel, as it does for placing.
            bool success = _futuresStrategiesTrade.RequestCancelOrder(account, orderId, true);
            IsTradePending = success;
            OnTradeStateUpdated();
            return success;
        }
        #endregion

        #region Price
        public override double DealerBidPrice
        {
            get
            {
                return _dealerBid;
            }
        }

        public override double DealerAskPrice
        {
            get
            {
                return _dealerAsk;
            }
        }

        public double Cost
        {
            get
            {
                return _cost;
            }
        }

        protected override double NominalValue(double price)
        {
            // Nominal value is NaN unless the instrument has a positive FigureSize and the
            // contract factor is positive. After a reset the factor is 0, so the result is NaN.
            double contractFactor = (Instrument != null && Instrument.FigureSize > 0) ? PriceToContractFactor : 0;
            if (contractFactor <= 0)
            {
                return Double.NaN;
            }
            else
            {
                return base.NominalValue(price);
            }
        }

        public override bool IsMarketDepthSupported
        {
            get
            {
                // Unknown (null) and false both report no support.
                return (_isMarketDepthSupported == true);
            }
        }

        public override MarketInfo BidInfo
        {
            get
            {
                return _bidInfo;
            }
        }

        public override MarketInfo AskInfo
        {
            get
            {
                return _askInfo;
            }
        }

        #endregion

        #region Order
        public double InitialMargin
        {
            // Per-unit margin times the order amount, for example 1500 × 3 = 4500.
            get { return _initialMargin * Amount; }
        }

        public double MaintenanceMargin
        {
            get { return _maintenanceMargin * Amount; }
        }

        public DateTime ExpiryDate
        {
            get { return _expiryDate; }
        }

        public DateTime NoticeDate
        {
            get { return _noticeDate; }
        }

        public bool PitTraded
        {
            get { return _pitTraded; }
        }

        /// <summary>
        /// Margins and cost are the same in every mode. Orders mode uses the order's nominal value,
        /// while other modes pick the buy or sell nominal value by the order side.
        /// </summary>
        protected override OrderTradeInfo GetOrderTradeInfo(OrderParameters orderParameters)
        {
            OrderTradeInfo orderTradeInfo = base.GetOrderTradeInfo(orderParameters);
            orderTradeInfo.InitialMargin = InitialMargin;
            orderTradeInfo.MaintenanceMargin = MaintenanceMargin;
            if (TradeMode == TradeMode.Orders)
            {
                orderTradeInfo.Cost = Cost;
                orderTradeInfo.OrderValue = OrderNominalValue;
            }
            else
            {
                orderTradeInfo.Cost = Cost;
                orderTradeInfo.OrderValue = orderParameters.BuySell == BuySellType.Buy ? NominalValueBuy : NominalValueSell;
            }
            return orderTradeInfo;
        }
        #endregion

        #region Order Validation
        /// <summary>
        /// Creates a TradeValidator object
        /// </summary>
        protected override TradeValidator CreateValidator()
        {
            return TradeValidator.Create(SupportedInstrumentTypesFilter);
        }

        /// <summary>
        /// Only NaN and infinities are rejected here; zero and negative prices pass this check.
        /// </summary>
        protected override void DoValidateOrderPrice(double orderPrice)
        {
            if (double.IsNaN(orderPrice) || double.IsInfinity(orderPrice))
            {
                throw new ArgumentException(Strings.ErrorValueIsInvalid, "orderPrice");
            }
        }
        #endregion

        #region Event Handlers and mapper methods

        /// <summary>
        /// Only the standard login state is forwarded to the base class.
        /// </summary>
        private void FuturesStrategiesTrade_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            OnConnectionStateChanged(e.IsLoggedInStandard);
        }

        /// <summary>
        /// A rejected instrument wipes trade data, base-instrument data and state, notifies
        /// listeners, and then shows the reason as an error.
        /// </summary>
        private void FuturesStrategiesTrade_InvalidInstrument(object sender, RejectedEventArgs e)
        {
            ResetTradeData();
            ResetBaseInstrumentTradeData();
            ResetState();
            OnTradeDataUpdated();
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }

        private void FuturesStrategiesTrade_OrderCanceled(object sender, OrderCanceledEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
        }

        /// <summary>
        /// Pending is cleared and listeners are notified before the placed order is reported, and
        /// the ticket is reset only after that.
        /// </summary>
        private void FuturesStrategiesTrade_OrderPlaced(object sender, OrderPlacedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();

            OnOrderPlacedOrChange(e);

            ResetAfterTrade();
        }

        private void FuturesStrategiesTrade_InitialOrderPriceUpdate(object sender, FuturesStrategiesInitialOrderPriceUpdateEventArgs e)
        {
            // Updates are ignored without a trade mode or an instrument, and while an instrument
            // set is still pending, so stale prices from an earlier instrument are dropped.
            if (TradeMode != TradeMode.None && Instrument != null &&
                !IsInstrumentSetPending)
            {
                try
                {
                    // Deferring batches the many property changes below into one round of
                    // notifications, and the finally block always ends it.
                    DeferChanges(true);

                    _dealerBid = e.Bid;
                    _dealerAsk = e.Ask;
                    // Here the new prices are stored before OnOrderPriceUpdate.
                    OnOrderPriceUpdate(e.PriceTypeBid, e.PriceTypeAsk, _dealerBid, _dealerAsk);

                    DataProvider = e.DataProvider;
                    DisplayExchangeId = e.DisplayExchangeId;

                    UpdateSuggestedPrices();

                    // The contract factor is stored after UpdateSuggestedPrices, so the suggestion
                    // above runs with the previous factor.
                    PriceToContractFactor = e.PriceToContractFactor;

                    if (_isMarketDepthSupported != e.MarketDepthSupported)
                    {
                        _isMarketDepthSupported = e.MarketDepthSupported;
                        OnMarketDepthSupportUpdated();
                    }

                    _initialMargin = e.InitialMargin;
                    _maintenanceMargin = e.MaintenanceMargin;
                    MaxInMarket = e.MaxInMarket;
                    MaxFromMarket = e.MaxFromMarket;
                    _noticeDate = e.NoticeDate;
                    // A year of 1900 is treated as "no notice date" and stored as MinValue, the
                    // same value ResetTradeData uses.
                    if (_noticeDate.Year == 1900)
                    {
                        _noticeDate = DateTime.MinValue;   // Workaround for default DateTime value in .Net for Market Mode
                    }
                    _expiryDate = e.ExpiryDate;
                    DelayedPrices = e.DelayedPrices;
                    _pitTraded = e.PitTrade;
                    _cost = e.CostIfFilled;
                    // Duration types are recomputed after _pitTraded is set, because
                    // GetSupportedDurationTypes removes GTC and GTD for pit-traded instruments.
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

        private void FuturesStrategiesTrade_OrderPriceUpdate(object sender, FuturesStrategiesOrderPriceUpdateEventArgs e)
        {
            // Later updates refresh only prices, data provider and exchange; margins, dates, cost
            // and the contract factor keep their values from the initial update.
            if (TradeMode != TradeMode.None && Instrument != null &&
                !IsInstrumentSetPending)
            {
                try
                {
                    DeferChanges(true);

                    _dealerBid = e.Bid;
                    _dealerAsk = e.Ask;
                    OnOrderPriceUpdate(e.PriceTypeBid, e.PriceTypeAsk, _dealerBid, _dealerAsk);

                    DataProvider = e.DataProvider;
                    DisplayExchangeId = e.DisplayExchangeId;
                    UpdateSuggestedPrices();
                    PerformActions(Actions.AllPriceUpdateActions);
                }
                finally
                {
                    DeferChanges(false);
                }
            }
        }

        private void FuturesStrategiesTrade_MarketDepthPriceUpdate(object sender, FuturesStrategiesMarketDepthPriceUpdateEventArgs e)
        {
            // Unlike the price handlers, this one does not require an instrument. The incoming
            // info is copied into new MarketInfo objects, and only trade data listeners are
            // notified.
            if (TradeMode != TradeMode.None && !IsInstrumentSetPending)
            {
                try
                {
                    DeferChanges(true);

                    _bidInfo = new MarketInfo(e.BidInfo);
                    _askInfo = new MarketInfo(e.AskInfo);

                    OnTradeDataUpdated();
                }
                finally
                {
                    DeferChanges(false);
                }
            }
        }

        /// <summary>
        /// Each rejection clears pending, notifies state listeners and shows the reason as an
        /// error; the three reject handlers do the same thing.
        /// </summary>
        private void FuturesStrategiesTrade_RequestCancelOrderRejected(object sender, RequestCancelOrderRejectedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }

        private void FuturesStrategiesTrade_RequestChangeOrderRejected(object sender, RequestChangeOrderRejectedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }

        private void FuturesStrategiesTrade_RequestPlaceOrderRejected(object sender, RequestPlaceOrderRejectedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }

        #endregion
    }
}
