/*
 * Adapts the generic TradeLogic base to futures contracts by routing all requests through an
 * IContractFuturesTrade service taken from the service provider. The constructor subscribes to the
 * service's events. Price events store dealer bid and ask, recompute suggested order prices and
 * run the base price actions. Placement, cancellation and rejection events clear the pending flag
 * and raise state updates. DoSetInstrument must register an instrument before price events are
 * accepted. Margins, cost, the pit-traded flag and the price-to-contract factor arrive with the
 * initial price update and are cleared again by ResetTradeData.
 */
using System;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Trade;

using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// FuturesTradeLogic class encapsulates basic trade logic for Futures.
    /// </summary>
    public class FuturesTradeLogic : TradeLogic
    {
        /// <summary>
        /// Durations removed from the instrument's own list when the current contract is pit
        /// traded; see GetSupportedDurationTypes.
        /// </summary>
        private static readonly DurationType[] s_gtcGtdDurations = new DurationType[]
           {
                      DurationType.GoodTillCancelled,
               DurationType.GoodTillDate
           };

        /// <summary>
        /// Service that carries every place, change and cancel request and raises the events wired
        /// in the constructor; disposed and set to null in Dispose, after which TradeObject and
        /// TradeObjectBase return null.
        /// </summary>
        private IContractFuturesTrade _futuresTrade;

        /// <summary>
        /// Market depth snapshots for each side, replaced by new objects on each market depth
        /// update and on ResetMarketInfo rather than edited in place, so BidInfo and AskInfo never
        /// return null.
        /// </summary>
        private MarketInfo _bidInfo = new MarketInfo();
        private MarketInfo _askInfo = new MarketInfo();

        /// <summary>
        /// Last dealer prices from a price update event; NaN after ResetTradeData until the next
        /// update arrives.
        /// </summary>
        private double _dealerBid;
        private double _dealerAsk;
        private double _cost;
        /// <summary>
        /// Local copy of the market depth flag that DoSetInstrument passes to the service; the
        /// EnableMarketDepth setter keeps it equal to the service's value.
        /// </summary>
        private bool _enableMarketDepth;

        /// <summary>
        /// Three states: null means unknown (no instrument, or not yet reported), which
        /// IsMarketDepthSupported reports as false; every change raises
        /// OnMarketDepthSupportUpdated.
        /// </summary>
        private bool? _isMarketDepthSupported;

        /// <summary>
        /// Per-contract margins from the initial price update; the public properties multiply them
        /// by Amount.
        /// </summary>
        private double _initialMargin;
        private double _maintenanceMargin;
        /// <summary>
        /// Set from the initial price update; when true, GTC and GTD durations are removed and
        /// GetHasAdvancedOrderPrice returns false.
        /// </summary>
        private bool _pitTraded;

        /// <summary>
        /// Feed fields re-subscribed each time an instrument is set, whether or not the instrument
        /// is then accepted.
        /// </summary>
        private static readonly TradeFeedField[] s_tradeFeedFields = new TradeFeedField[]
        {
            TradeFeedField.QuoteInfo,
            TradeFeedField.MarketDepth,
        };

        /// <summary>
        /// Instrument's types suppoted by this class.
        /// </summary>
        public const InstrumentTypes SupportedInstrumentTypesFilter =
            InstrumentTypes.Futures;

        /// <summary>
        /// Initializes a new instance of the FuturesTradeLogic class.
        /// </summary>
        public FuturesTradeLogic(IServiceProviderExt serviceProvider, System.ComponentModel.ISynchronizeInvoke control)
            : base(serviceProvider, control)
        {
            // The base constructor has already run with the same argument when this check
            // executes; the check protects the GetService call below.
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            // The result is used without a null check, so the provider has to supply an
            // IContractFuturesTrade.
            _futuresTrade = serviceProvider.GetService<IContractFuturesTrade>();

            _enableMarketDepth = _futuresTrade.EnableMarketDepth;

            // Every service event is routed to a handler here: price events feed dealer prices and
            // market depth, while placement, cancel and rejection events end a pending request.
            _futuresTrade.InvalidInstrument += this.FuturesTrade_InvalidInstrument;
            _futuresTrade.OrderCanceled += this.FuturesTrade_OrderCanceled;
            _futuresTrade.OrderPlaced += this.FuturesTrade_OrderPlaced;
            _futuresTrade.InitialOrderPriceUpdate += this.FuturesTrade_InitialOrderPriceUpdate;
            _futuresTrade.OrderPriceUpdate += this.FuturesTrade_OrderPriceUpdate;
            _futuresTrade.MarketDepthPriceUpdate += this.FuturesTrade_MarketDepthPriceUpdate;
            _futuresTrade.RequestCancelOrderRejected += this.FuturesTrade_RequestCancelOrderRejected;
            _futuresTrade.RequestChangeOrderRejected += this.FuturesTrade_RequestChangeOrderRejected;
            _futuresTrade.RequestPlaceOrderRejected += this.FuturesTrade_RequestPlaceOrderRejected;
            _futuresTrade.ConnectionStateChanged += FuturesTrade_ConnectionStateChanged;
        }

        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first; the service is released only on explicit disposal,
            // and clearing the reference keeps it from being disposed twice.
            base.Dispose(disposing);
            if (disposing && !IsDisposed && _futuresTrade != null)
            {
                _futuresTrade.Dispose();
                _futuresTrade = null;
            }
        }
        /// <summary>
        /// Clears futures-specific values when the instrument changes or is rejected; NaN dealer
        /// prices mark missing quotes, and zero margins make InitialMargin and MaintenanceMargin
        /// read 0 for any Amount.
        /// </summary>
        protected override void ResetTradeData()
        {
            base.ResetTradeData();

            _dealerBid = Double.NaN;
            _dealerAsk = Double.NaN;

            ResetPriceMovement();

            _cost = 0;

            // A zero factor makes NominalValue return NaN until the next initial price update sets
            // it.
            PriceToContractFactor = 0;

            _initialMargin = 0;
            _maintenanceMargin = 0;

            DelayedPrices = false;

            // Clearing the flag restores the full duration list and lets advanced one-click prices
            // be offered again.
            _pitTraded = false;
        }

        protected override void ResetMarketInfo()
        {
            base.ResetMarketInfo();

            // Fresh empty objects rather than null, so readers of BidInfo and AskInfo need no null
            // check.
            _bidInfo = new MarketInfo();
            _askInfo = new MarketInfo();
        }

        /// <summary>
        /// Registers the current account, instrument and amount with the service and returns
        /// whether it was accepted; on failure the service is left with no instrument.
        /// </summary>
        internal protected override bool DoSetInstrument()
        {
            bool result = false;

            UpdateFieldSubscription(s_tradeFeedFields);

            // Requires a non-empty account, a non-null futures instrument and a non-negative
            // Amount. The cast to int drops any fraction, so an Amount of 2.7 is sent as 2.
            if (!String.IsNullOrEmpty(Account) && Instrument != null && IsSupportedInstrumentType(Instrument.Type) && Amount >= 0)
            {
                // Only Advanced and Orders modes send the instrument; any other mode leaves result
                // false and takes the failure path below.
                switch (TradeMode)
                {
                    case TradeMode.Advanced:
                        result = _futuresTrade.SetOrderInstrument(
                            Account, Instrument, (int)Amount,
                            _enableMarketDepth,
                            AlgorithmicOrderStrategyId );
                        break;
                    case TradeMode.Orders:
                        result = _futuresTrade.SetOrderInstrument(
                            Account, Instrument, (int)Amount,
                            _enableMarketDepth,
                            AlgorithmicOrderStrategyId);
                        break;
                }

            }
            // Tells the service there is no instrument, marks market depth support as unknown and
            // notifies listeners, even when the flag was already null.
            if (!result)
            {
                _futuresTrade.SetNoInstrument();
                _isMarketDepthSupported = null;
                OnMarketDepthSupportUpdated();
            }
            return result;
        }

        /// <summary>
        /// Fills in auto-suggested prices. OrderPrice is replaced when it is NaN or the
        /// auto-suggest marker, or when ForceOrderPriceUpdate is set. In Advanced mode the new
        /// price is the higher of dealer bid and ask, floored at 0 and rounded to tick size: bid
        /// 99.97 and ask 100.03 give 100.03. Orders mode asks SuggestPrice for the side and order
        /// type. Trailing stops are handed to the base helper. The trailing threshold and the
        /// second stop-limit level are then filled in when unset.
        /// </summary>
        private void UpdateSuggestedPrices()
        {
            if (IsTradeDataValid)
            {
                // Captured before OrderPrice is overwritten, so PriceLevel2 below is re-suggested
                // whenever the first level was auto-filled in this pass.
                bool setPriceLevel1 = PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) ||
                    ForceOrderPriceUpdate;

                // Any auto or forced value, or an active trailing stop mode on a trailing stop
                // order, triggers a recompute; otherwise user-entered prices are left alone.
                if ((PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) ||
                    ForceOrderPriceUpdate ||
                    PriceHelper.IsNaNOrAutoSuggestPriceValue(TrailingStopPriceDistance)) ||
                    (TradeHelper.IsTrailingStopOrder(OrderType) && TrailingStopMode != TrailingStopMode.None)
                    )
                {
                    if (!TradeHelper.IsTrailingStopOrder(OrderType))
                    {
                        if (PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) ||
                            ForceOrderPriceUpdate)
                        {
                            if (TradeMode == TradeMode.Advanced)
                            {
                                // Math.Max(0, ...) keeps the suggestion from going below zero; a
                                // NaN dealer price propagates through Math.Max as NaN.
                                SetOrderPriceInternal(Rounding.RoundPriceToTickSize(Math.Max(0,
                                    Math.Max(_dealerBid, _dealerAsk)), Instrument));
                            }
                            else
                            {
                                SetOrderPriceInternal(SuggestPrice(BuySell, OrderType,
                                    _dealerBid, _dealerAsk));
                            }
                        }
                    }
                    else
                    {
                        // Trailing stop orders get both the order price and the trailing distance
                        // from the base helper, which receives the force flag.
                        UpdateOrderPriceAndTrailingStopPriceDistance(ForceOrderPriceUpdate);
                    }
                }

                // The change threshold is suggested only while it is unset, so a value the user
                // entered survives price updates.
                if (TradeHelper.IsTrailingStopOrder(OrderType) &&
                     PriceHelper.IsNaNOrAutoSuggestPriceValue(TrailingStopPriceChangeThreshold))
                {
                    TrailingStopPriceChangeThreshold = SuggestTrailingStopPriceChangeThreshold();
                }

                // For stop-type orders the second level is derived from OrderPrice, which may have
                // just been replaced above.
                if (TradeHelper.IsBaseStopOrderType(OrderType.Stop, OrderType))
                {
                    if (setPriceLevel1 || PriceHelper.IsNaNOrAutoSuggestPriceValue(PriceLevel2))
                    {
                        PriceLevel2 = SuggestStopLimitOrderPrice(BuySell, OrderPrice, Instrument);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the base trade object by which the requests are done.
        /// </summary>
        public override ITrade TradeObjectBase
        {
            get
            {
                return _futuresTrade;
            }
        }

        /// <summary>
        /// Gets the futures trade object by which the requests are done.
        /// </summary>
        public IContractFuturesTrade TradeObject
        {
            get
            {
                return _futuresTrade;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Logic object sets the 
        /// market depth subscription.
        /// </summary>
        public override bool EnableMarketDepth
        {
            // The getter reads the service; the setter writes both the service and the local copy
            // that the next DoSetInstrument passes along.
            get
            {
                return _futuresTrade.EnableMarketDepth;
            }
            set
            {
                _futuresTrade.EnableMarketDepth = value;
                _enableMarketDepth = value;
            }
        }

        /// <summary>
        /// Gets bit combination of instrument types suppoted by this class.
        /// </summary>
        /// <remarks>
        /// <para>This particular class suppports Futures.</para>
        /// </remarks>
        public override InstrumentTypes SupportedInstrumentTypes
        {
            get
            {
                return SupportedInstrumentTypesFilter;
            }
        }

        /// <summary>
        /// Returns a value showing whether specified instrument type 
        /// is suppoted by this class.
        /// </summary>
        /// <param name="type">Instrument type being checked.</param>
        public override bool IsSupportedInstrumentType(InstrumentTypes type)
        {
            // Exact equality, not a bit test: a mask combining Futures with any other type returns
            // false.
            return type == SupportedInstrumentTypesFilter;
        }

        /// <summary>
        /// Gets a value that contains all supported durations for the provided instrument.
        /// </summary>
        /// <param name="instrument">instrument's data that is used for retrieving a list of all supported durations.</param>
        /// <param name="tradeSubType"><see cref="TradeSubTypes"/> of the trade.</param>
        /// <returns>list of all supported durations for the provided instrument.</returns>
        public override DurationType[] GetSupportedDurationTypes(InstrumentData instrument, TradeSubTypes tradeSubType)
        {
            // Returns the empty list for a null instrument, and otherwise the instrument's list
            // minus GTC and GTD when the current contract is pit traded. The pit flag comes from
            // this object's current instrument, not from the argument.
            DurationType[] res;
            if (instrument == null)
            {
                res = EmptyOrderDurations;
            }
            else if (!PitTraded)
            {
                res = instrument.GetDurationTypes(tradeSubType);
            }
            else
            {
                res = Dalneza.FrontEnd.Utils.Algorithms.Subtraction(instrument.GetDurationTypes(tradeSubType), s_gtcGtdDurations);
            }

            return res;
        }

        /// <summary>
        /// This method is called when BuySell property changes its value.
        /// </summary>
        /// <remarks>The method is overridden to execute additional actions concerned with trade logics.</remarks>
        protected override void OnBuySellChanged()
        {
            // The base handler runs first, so the suggestions below use the new side.
            base.OnBuySellChanged();
            UpdateSuggestedPrices();
        }

        protected override Actions OnBuySellChangedActions
        {
            get
            {
                // Orders mode also raises trade data and trade state updates when the side
                // changes.
                Actions mask = Actions.BasicPropertyActions;
                if (TradeMode == TradeMode.Orders)
                {
                    mask |= Actions.RaiseTradeDataUpdated | Actions.RaiseTradeStateUpdated;
                }
                return mask;
            }
        }

        /// <summary>
        /// This method is called when OrderType property changes its value.
        /// </summary>
        /// <remarks>The method is overridden to execute additional actions concerned with trade logics.</remarks>
        protected override void OnOrderTypeChanged()
        {
            // Recomputes suggestions after the base handler so a new order type gets prices that
            // suit it.
            base.OnOrderTypeChanged();
            UpdateSuggestedPrices();
        }

        protected override Actions OnOrderTypeChangedActions
        {
            get
            {
                // Unlike the side and price masks, this one adds aligning the order duration with
                // the new order type.
                Actions mask = Actions.OnPropertyChanged | Actions.Validate |
                    Actions.SetOrderDurationToMatchOrderType;
                if (TradeMode == TradeMode.Orders)
                {
                    mask |= Actions.RaiseTradeDataUpdated | Actions.RaiseTradeStateUpdated;
                }
                return mask;
            }
        }

        /// <summary>
        /// This method is called when OrderPrice property changes its value.
        /// </summary>
        /// <remarks>The method is overridden to execute additional actions concerned with trade logics.</remarks>
        protected override void OnOrderPriceChanged()
        {
            // Re-suggesting after a price change refreshes dependent values such as PriceLevel2
            // for stop orders.
            base.OnOrderPriceChanged();
            UpdateSuggestedPrices();
        }

        protected override Actions OnOrderPriceChangedActions
        {
            get
            {
                Actions mask = Actions.BasicPropertyActions;
                if (TradeMode == TradeMode.Orders)
                {
                    mask |= Actions.RaiseTradeDataUpdated | Actions.RaiseTradeStateUpdated;
                }
                return mask;
            }
        }

        /// <summary>
        /// This method is called when PriceLevel2 property changes its value.
        /// </summary>
        protected override void OnPriceLevel2Changed()
        {
            // BeginChanges and EndChanges bracket the update; the finally block runs EndChanges
            // even if a step throws.
            try
            {
                BeginChanges();
                // An auto PriceLevel2 is replaced with a suggestion from OrderPrice before the
                // base handler runs, so listeners see the concrete value.
                if (PriceHelper.IsNaNOrAutoSuggestPriceValue(PriceLevel2) && IsTradeDataValid)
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

        /// <summary>
        /// This method is called when UseMaxSlippage property changes its value.
        /// </summary>
        protected override void OnUseMaxSlippageChanged()
        {
            try
            {
                BeginChanges();
                base.OnUseMaxSlippageChanged();
                // Only Advanced mode reruns the price actions, since slippage settings feed the
                // max-slippage one-click trades offered there.
                if (TradeMode == TradeMode.Advanced)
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
        /// This method is called when MaxSlippage property changes its value.
        /// </summary>
        protected override void OnMaxSlippageChanged()
        {
            try
            {
                BeginChanges();
                base.OnMaxSlippageChanged();
                // Same bracketing and Advanced-only recompute as for UseMaxSlippage.
                if (TradeMode == TradeMode.Advanced)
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
        /// Returns a value that indicates whether there is
        /// a price available for a specified advanced one-click order trade.
        /// </summary>
        public override bool GetHasAdvancedOrderPrice(AdvancedTradeType trade)
        {
            // Delayed, modified or pit-traded prices never count as usable for one-click trades.
            if (DelayedPrices || ModifiedPrices || PitTraded)
            {
                return false;
            }
            MarketSide side = GetMarketSide(trade);
            if (side == MarketSide.None)
            {
                return false;
            }
            // The one-click trade's order type must be supported for the instrument.
            if (!IsSupportedOrderType(GetAdvancedTradeOrderType(trade)))
            {
                return false;
            }
            // Only a firm price on the relevant market side qualifies.
            PriceType priceType = GetPriceType(side);
            return priceType == PriceType.Firm;
        }

        /// <summary>
        /// Returns a value that indicates whether a specified advanced one-click order trade can be requested.
        /// </summary>
        public override bool CanAdvancedOrderTrade(AdvancedTradeType trade)
        {
            // All conditions must hold: trading allowed, Advanced mode, a firm price, nothing
            // pending, one-click trades allowed, a positive Amount, a validation result present,
            // and allocation possible when an allocation key is set.
            bool result = CanTrade && TradeMode == TradeMode.Advanced &&
                GetHasAdvancedOrderPrice(trade) && !IsTradePending && AllowAdvancedOrderTrade &&
                (IsQuickTradeManuallyEnabled || !EnableBefore(trade)) &&
                Amount > 0 && ValidationResult.Status != ValidationStatus.NotRequested &&
                (AllocationKey == null || CanAllocateOrderTrade());
            if (result)
            {
                // The price check runs only after every cheaper condition has passed.
                result = IsPriceValidForAdvancedTradeOrder(trade);
            }
            if (result)
            {
                // The six plain trade types pass unchanged; max-slippage trades also need a
                // non-negative MaxSlippage with UseMaxSlippage on, and any other value, None
                // included, is refused.
                switch (trade)
                {
                    case AdvancedTradeType.BuyOffer:
                    case AdvancedTradeType.JoinBid:
                    case AdvancedTradeType.SellBid:
                    case AdvancedTradeType.JoinOffer:
                    case AdvancedTradeType.BuyMarket:
                    case AdvancedTradeType.SellMarket:
                        break;
                    case AdvancedTradeType.BuyMaxSlippage:
                    case AdvancedTradeType.SellMaxSlippage:
                        result = (MaxSlippage >= 0 && UseMaxSlippage);
                        break;
                    default:
                        result = false;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns OrderParameters of a specified one click order trade in accordance with the current trade request parameters.
        /// </summary>
        public override OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade)
        {
            BuySellType buySell;
            double orderPrice;
            // With no duration chosen, GTC is used when supported, otherwise Day.
            DurationType orderDurationType = OrderDuration.Duration;
            if (orderDurationType == DurationType.None)
            {
                orderDurationType = IsSupportedOrderDuration(DurationType.GoodTillCancelled) ?
                    DurationType.GoodTillCancelled : DurationType.Day;
            }
            // Buying at the offer or selling at the bid crosses the spread; joining rests on the
            // same side at the current bid or offer. Market and max-slippage trades force Day
            // duration.
            switch (trade)
            {
                case AdvancedTradeType.BuyOffer:
                    buySell = BuySellType.Buy;
                    orderPrice = DealerAskPrice;
                    break;
                case AdvancedTradeType.JoinBid:
                    buySell = BuySellType.Buy;
                    orderPrice = DealerBidPrice;
                    break;
                case AdvancedTradeType.SellBid:
                    buySell = BuySellType.Sell;
                    orderPrice = DealerBidPrice;
                    break;
                case AdvancedTradeType.JoinOffer:
                    buySell = BuySellType.Sell;
                    orderPrice = DealerAskPrice;
                    break;
                case AdvancedTradeType.BuyMarket:
                    buySell = BuySellType.Buy;
                    orderDurationType = DurationType.Day;
                    // A price of 0 is what market trades carry here.
                    orderPrice = 0;
                    break;
                case AdvancedTradeType.SellMarket:
                    buySell = BuySellType.Sell;
                    orderDurationType = DurationType.Day;
                    orderPrice = 0;
                    break;
                case AdvancedTradeType.BuyMaxSlippage:
                    buySell = BuySellType.Buy;
                    orderDurationType = DurationType.Day;
                    orderPrice = MaxSlippageAdvancedTradeBuyPrice;
                    break;
                case AdvancedTradeType.SellMaxSlippage:
                    buySell = BuySellType.Sell;
                    orderDurationType = DurationType.Day;
                    orderPrice = MaxSlippageAdvancedTradeSellPrice;
                    break;
                // None yields no parameters; RequestAdvancedOrderTrade never reaches this, because
                // CanAdvancedOrderTrade refuses None.
                case AdvancedTradeType.None:
                    return null;
                default:
                    // Any value outside the enum throws rather than producing parameters.
                    throw new ArgumentException("Unknown AdvancedTradeType value", "trade");
            }
            OrderType orderType = GetAdvancedTradeOrderType(trade);
            bool usesMaxSlippage = trade == AdvancedTradeType.BuyMaxSlippage || trade == AdvancedTradeType.SellMaxSlippage;
            // The chosen duration is used only if supported, keeping the current expiry date;
            // otherwise the current OrderDuration is kept, so a forced Day falls back when Day is
            // not offered. Slippage fields are NaN or Unknown for non-slippage trades, and the
            // market bid and ask are always recorded.
            OrderParameters orderParameters = new OrderParameters
            {
                BuySell = buySell,
                Amount = Amount,
                OrderPrice = orderPrice,
                OrderType = orderType,
                OrderDuration = IsSupportedOrderDuration(orderDurationType) ? new OrderDuration(orderDurationType, OrderDuration.ExpiryDate) : OrderDuration,
                OrderRelation = OpenOrderRelation.None,
                ClosePositionId = ClosePositionId,
                MaxSlippage = usesMaxSlippage ? MaxSlippage : Double.NaN,
                MaxSlippageFormat = usesMaxSlippage ? MaxSlippageFormat : DistanceFormat.Unknown,
                MaxSlippageValue = usesMaxSlippage ? MaxSlippageValue : Double.NaN,
                BidPriceUsedForMaxSlippage = MarketBidPrice,
                AskPriceUsedForMaxSlippage = MarketAskPrice,
            };
            return orderParameters;
        }

        /// <summary>
        /// Requests a specified advanced one-click order trade.
        /// </summary>
        /// <param name="trade">Specifies what exactly the one-click order trade should be.</param>
        public override bool RequestAdvancedOrderTrade(AdvancedTradeType trade)
        {
            // Every eligibility rule is rechecked here, so a stale UI state cannot send a trade.
            if (!CanAdvancedOrderTrade(trade))
            {
                return false;
            }
            bool joinRequest = trade == AdvancedTradeType.JoinBid || trade == AdvancedTradeType.JoinOffer;
            OrderParameters orderParameters = GetAdvancedOrderTradeOrderParameters(trade);
            AllocationParameters allocationParameters = GetAllocationParameters();

            // An order opened against a related position carries that position's amount, with
            // zeros and no status in the other fields.
            RelatedOrderInfo relatedParentOrderToSpawnFrom =
                RelatedPosition != null ? new RelatedOrderInfo(RelatedPosition.Amount, 0, 0, RelatedOrderStatus.None) : null;


            bool result = false;
            // Undefined means no approval handler decided, so the order is sent here; Done means
            // it was handled elsewhere and counts as success; any other result returns false
            // without sending.
            OrderApprovalResult orderApprovalResult =
                    OnApproveOrderTrade(orderParameters, allocationParameters, relatedParentOrderToSpawnFrom,
                        joinRequest, TradeMode == TradeMode.Advanced, trade);
            if (orderApprovalResult == OrderApprovalResult.Undefined)
            {
                result = DoRequestPlaceOrChangeOrder(orderParameters, allocationParameters, joinRequest, TradeMode == TradeMode.Advanced);
            }
            else if (orderApprovalResult == OrderApprovalResult.Done)
            {
                result = true;
            }
            return result;
        }

        protected override bool DoRequestPlaceOrChangeOrder(OrderParameters orderParameters, AllocationParameters allocationParameters,
            bool joinRequest, bool tradeTicketRequest)
        {
            bool result;
            // An OrderId of 0 means a new order to place; any other id changes that order under
            // the current Account.
            if (orderParameters.OrderId == 0)
            {
                result = _futuresTrade.RequestPlaceOrder(orderParameters, allocationParameters, joinRequest, tradeTicketRequest);
                // After a one-click or ticket request, a successful send blocks further one-click
                // trades and a failed send allows them again.
                if (tradeTicketRequest)
                {
                    AllowAdvancedOrderTrade = !result;
                }
            }
            else
            {
                result = _futuresTrade.RequestChangeOrder(Account, orderParameters);
            }
            // Pending only when the service accepted the request; the placed, canceled and
            // rejected handlers clear it.
            IsTradePending = result;
            OnTradeStateUpdated();
            return result;
        }

        protected override bool DoRequestCancelOrder(string account, int orderId)
        {
            // Pending follows whether the service accepted the cancel request, and is cleared by
            // the cancel and reject handlers.
            bool result = _futuresTrade.RequestCancelOrder(account, orderId, true);
            IsTradePending = result;
            OnTradeStateUpdated();
            return result;
        }

        /// <summary>
        /// Gets dealer's bid price of the instrument.
        /// The actual price value is updated when TradeDataUpdated event is raised.
        /// </summary>
        public override double DealerBidPrice
        {
            get
            {
                return _dealerBid;
            }
        }

        /// <summary>
        /// Gets dealer's ask price of the instrument.
        /// The actual price value is updated when TradeDataUpdated event is raised.
        /// </summary>
        public override double DealerAskPrice
        {
            get
            {
                return _dealerAsk;
            }
        }

        /// <summary>
        /// Gets cost.
        /// The actual value is updated when TradeDataUpdated event is raised.
        /// </summary>
        public double Cost
        {
            get
            {
                return _cost;
            }
        }

        protected override double NominalValue(double price)
        {
            // NaN when there is no instrument, its FigureSize is not positive, or the factor is
            // zero or negative, as it is after ResetTradeData; otherwise the base calculation
            // applies.
            var factor = Instrument != null && Instrument.FigureSize > 0 ? PriceToContractFactor : 0;
            if (factor <= 0)
            {
                return Double.NaN;
            }
            return base.NominalValue(price);
        }

        /// <summary>
        /// Gets a value that indicates whether the subscription to market depth is supported for the instrument value that was 
        /// set with the SetInstrument method.
        /// </summary>
        /// <remarks>
        /// If the instrument's value is null, the value returned is false.
        /// </remarks>
        public override bool IsMarketDepthSupported
        {
            get
            {
                // Both null (unknown) and false report false.
                return _isMarketDepthSupported == true;
            }
        }

        /// <summary>
        /// Specifies additional information (actual quantity) that is supplied with the bid price. 
        /// Valid only when <see cref="TradeLogic.IsMarketDepthSupported" /> is true and <b>MarketQty</b> is set to 1.
        /// </summary>
        public override MarketInfo BidInfo
        {
            get { return _bidInfo; }
        }

        /// <summary>
        /// Specifies additional information (actual quantity) that is supplied with the ask price. 
        /// Valid only when <see cref="TradeLogic.IsMarketDepthSupported" /> is true and <b>MarketQty</b> is set to 1.
        /// </summary>
        public override MarketInfo AskInfo
        {
            get { return _askInfo; }
        }

        /// <summary>
        /// Gets current initial margin.
        /// The actual value is updated when tradeDataUpdated event is raised.
        /// </summary>
        public double InitialMargin
        {
            get
            {
                // Scaled by the current Amount: a per-contract margin of 1500 with Amount 3 reads
                // 4500.
                return _initialMargin * Amount;
            }
        }

        /// <summary>
        /// Gets maintenance margin of an order.
        /// The actual value is updated when tradeDataUpdated event is raised.
        /// </summary>
        public double MaintenanceMargin
        {
            get
            {
                return _maintenanceMargin * Amount;
            }
        }

        private bool PitTraded
        {
            get
            {
                return _pitTraded;
            }
        }

        protected override OrderTradeInfo GetOrderTradeInfo(OrderParameters orderParameters)
        {
            // Margins come from the current Amount, not from orderParameters.Amount.
            OrderTradeInfo info = base.GetOrderTradeInfo(orderParameters);
            info.InitialMargin = InitialMargin;
            info.MaintenanceMargin = MaintenanceMargin;

            // Cost is the same in both modes; Orders mode reports the order's nominal value, while
            // Advanced mode picks the buy or sell nominal value by the order's side.
            if (TradeMode == TradeMode.Orders)
			{
                info.Cost = Cost;
                info.OrderValue = OrderNominalValue;
            }
            else
            {
                info.Cost = Cost;
                info.OrderValue = orderParameters.BuySell == BuySellType.Buy ?
                    NominalValueBuy : NominalValueSell;
            } 
            return info;
        }

        protected override TradeValidator CreateValidator()
        {
            // The validator applies the rules for futures only.
            return TradeValidator.Create(InstrumentTypes.Futures);
        }

        void FuturesTrade_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            // Forwards only the standard login state to the base class.
            OnConnectionStateChanged(e.IsLoggedInStandard);
        }

        /// <summary>
        /// A rejected instrument clears trade data, base-instrument data and state, publishes the
        /// cleared values, then shows the reason as an error.
        /// </summary>
        private void FuturesTrade_InvalidInstrument(object sender, RejectedEventArgs e)
        {
            ResetTradeData();
            ResetBaseInstrumentTradeData();
            ResetState();

            OnTradeDataUpdated();
            OnTradeStateUpdated();

            OnRejectMessage(MessageType.Error, e.Reason);
        }

        private void FuturesTrade_OrderCanceled(object sender, OrderCanceledEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
        }

        /// <summary>
        /// Clears pending and publishes state before reporting the placed order; ResetAfterTrade
        /// runs last.
        /// </summary>
        private void FuturesTrade_OrderPlaced(object sender, OrderPlacedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnOrderPlacedOrChange(e);
            ResetAfterTrade();
        }

        private void FuturesTrade_InitialOrderPriceUpdate(object sender, ContractFuturesInitialOrderPriceUpdateEventArgs e)
        {
            // Events are ignored with no trade mode, no instrument, or while an instrument is
            // being set, so stale quotes from a previous instrument are dropped.
            if (TradeMode != TradeMode.None && Instrument != null && !IsInstrumentSetPending)
            {
                try
                {
                    // Defers change handling for the whole batch; the finally block ends deferral
                    // even if a step throws.
                    DeferChanges(true);
                    _dealerBid = e.Bid;
                    _dealerAsk = e.Ask;
                    // The dealer prices are stored before OnOrderPriceUpdate, so it receives the new
                    // bid and ask.
                    OnOrderPriceUpdate(e.PriceTypeBid, e.PriceTypeAsk, _dealerBid, _dealerAsk);

                    DataProvider = e.DataProvider;
                    DisplayExchangeId = e.DisplayExchangeId;

                    // Runs before margins, the pit flag, cost and durations are taken from this
                    // event, so it sees this event's dealer prices but those other fields as they
                    // were before.
                    UpdateSuggestedPrices();

                    PriceToContractFactor = e.PriceToContractFactor;
                    // The nullable comparison also counts null to a value as a change, so the
                    // first report always raises the notification.
                    bool? old = _isMarketDepthSupported;
                    if (old != e.MarketDepthSupported)
                    {
                        _isMarketDepthSupported = e.MarketDepthSupported;
                        OnMarketDepthSupportUpdated();
                    }

                    _initialMargin = e.InitialMargin;
                    _maintenanceMargin = e.MaintenanceMargin;

                    MaxInMarket = e.MaxInMarket;
                    MaxFromMarket = e.MaxFromMarket;

                    DelayedPrices = e.DelayedPrices;
                    _pitTraded = e.PitTrade;
                    _cost = e.CostIfFilled;
                    // Called after the pit flag is stored, so GTC and GTD removal reflects this
                    // event.
                    UpdateSupportedDurationTypes();
                    UpdateOrderDurationDate();
                    UpdateSupportedOrderTypes();
                    // The base price actions run last, once every field from the event is stored.
                    PerformActions(Actions.AllPriceUpdateActions);
                }
                finally
                {
                    DeferChanges(false);
                }
            }
        }

        private void FuturesTrade_OrderPriceUpdate(object sender, ContractFuturesOrderPriceUpdateEventArgs e)
        {
            // Same guard as the initial update; later updates refresh only prices, data provider
            // and exchange id.
            if (TradeMode != TradeMode.None && Instrument != null && !IsInstrumentSetPending)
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

        private void FuturesTrade_MarketDepthPriceUpdate(object sender, ContractFuturesMarketDepthPriceUpdateEventArgs e)
        {
            // This guard checks trade mode and a pending instrument set only.
            if (TradeMode != TradeMode.None && !IsInstrumentSetPending)
            {
                try
                {
                    DeferChanges(true);
                    // New MarketInfo objects built from the event data replace the old snapshots.
                    _bidInfo = new MarketInfo(e.BidInfo);
                    _askInfo = new MarketInfo(e.AskInfo);
                    OnMarketInfoUpdated();
                }
                finally
                {
                    DeferChanges(false);
                }
            }
        }

        private void FuturesTrade_RequestCancelOrderRejected(object sender, RequestCancelOrderRejectedEventArgs e)
        {
            // Each rejection ends the pending request, publishes state and shows the reason as an
            // error.
            IsTradePending = false;
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }

        private void FuturesTrade_RequestChangeOrderRejected(object sender, RequestChangeOrderRejectedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }

        private void FuturesTrade_RequestPlaceOrderRejected(object sender, RequestPlaceOrderRejectedEventArgs e)
        {
            IsTradePending = false;
            OnTradeStateUpdated();
            OnRejectMessage(MessageType.Error, e.Reason);
        }
    }
}
