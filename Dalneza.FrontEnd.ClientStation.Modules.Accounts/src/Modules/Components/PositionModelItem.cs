/*
 * Represents one trade position for position views and trading decisions, wrapping a PositionInfo
 * snapshot and an optional closing PositionInfo that SetRelatedPosition or UpdateState links in.
 * Whether the item counts as open follows from that closing snapshot: if it is absent, or its
 * amount differs, the item is open, and status, close price, close dates, costs and exchange rates
 * all branch on IsOpen. Values are converted from instrument currency to account currency, using
 * the snapshots' real conversion rates where those apply. They are then converted to client base
 * currency by multiplying with the account-to-client-base rate. The CalculateProfitLoss hook fills
 * two cached profit and loss fields, and the P&L getters read them after calling
 * CalculateProfitLossIfNeeded. Permission properties such as Squarable, Closable, related order
 * placement and modification, and CanExercise combine instrument tradability, lock state, related
 * orders and netting mode.
 */
using System;
using System.Linq;
using System.Globalization;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// Position item backed by a server PositionInfo. ParentPosition links it to a net position,
    /// whose amount bounds the closable amount and whose close price serves as a fallback.
    /// </summary>
    public class PositionModelItem : PositionModelItemBase
    {
        /// <summary>
        /// Snapshot of the opening position, replaced as a whole in UpdateState. The constructor
        /// dereferences it, so a null argument throws there.
        /// </summary>
        private PositionInfo _positionInfo;
        /// <summary>
        /// Snapshot of the position that closed this one, null until SetRelatedPosition or
        /// UpdateState supplies it. Getters that read it without a null check do so only on the
        /// !IsOpen branch, which implies it is set.
        /// </summary>
        private PositionInfo _closingPositionInfo;
        /// <summary>
        /// Price wrapper that yields the closing snapshot's open price, or NaN while no closing
        /// snapshot exists. CurrentPrice and ClosePrice return it once the position is closed.
        /// </summary>
        private readonly IPrice _closedPositionPrice;
        /// <summary>
        /// Manual price wrapper, built only for cash instruments. It reads Close, which for an open
        /// cash position is the snapshot's market value.
        /// </summary>
        private readonly IPrice _manualPrice;
        private AllocationKeyInfo _allocationKey;
        private Account _account;
        /// <summary>
        /// Profit and loss caches written by CalculateProfitLoss through out parameters. They are
        /// null until the first calculation, and the getters report NaN in that case.
        /// </summary>
        private ProfitLossComponents _profitLossInstrumentCurrency;
        private ProfitLossComponents _profitLossAccountCurrency;

        /// <summary>
        /// The base receives the account id (null when account is null), the position id both as an
        /// invariant-culture string and as an int, and the netting orders. DMA pricing is flagged
        /// only for CFD instruments with a known account.
        /// </summary>
        public PositionModelItem(PositionInfo positionInfo, InstrumentData instrumentData, Account account, AllocationKeyInfo allocationKey,
            string clientBaseCurrencyCode, bool useSidedProfitLossCalculations, NetOrders netOrders = null)
            : base(instrumentData, account?.AccountId, positionInfo.PositionId.ToString(CultureInfo.InvariantCulture), positionInfo.PositionId, clientBaseCurrencyCode, useSidedProfitLossCalculations, netOrders)
        {
            _positionInfo = positionInfo;
            _allocationKey = allocationKey;
            _account = account;

            if (instrumentData != null && instrumentData.Type == InstrumentTypes.CFD && account != null)
                IsDmaPrice = account.IsDmaAccount;

            // The lambda casts back to PositionModelItem and reads the closing snapshot at call
            // time. The wrapper therefore follows later SetRelatedPosition and UpdateState changes
            // without being rebuilt.
            _closedPositionPrice = new DoublePriceWrapper<IPositionModelItem>(this, (itemBase) =>
            {
                var positionModelItem = itemBase as PositionModelItem;
                return positionModelItem?._closingPositionInfo == null ? double.NaN : positionModelItem._closingPositionInfo.OpenPrice;
            });

            // Tested against the snapshot's instrument, not InstrumentData, so cash positions get
            // a manual price even without instrument data.
            if (_positionInfo.Instrument.Type == InstrumentTypes.Cash)
                _manualPrice = new DoublePriceWrapper<PositionModelItemBase>(this, (itemBase) => itemBase.Close, (itemBase) => PriceType.Manual);

            // Called last, after every field and price wrapper is assigned.
            CalculateMarketSide();
        }

        /// <summary>
        /// The close id of a position is its own opening id. ClosingPositionId gives the id of the
        /// linked closing position.
        /// </summary>
        public override int ClosePositionId
        {
            get { return OpeningPositionId; }
        }

        protected override bool PriceOverride
        {
            get { return _positionInfo.PriceOverride; }
        }

        /// <summary>
        /// Also reports locked when the base flags a CFD index position derived from a contract
        /// option. This in turn blocks squaring, closing, exercising and related orders.
        /// </summary>
        public override bool LockedByBackoffice
        {
            get { return _positionInfo.LockedByBackoffice || IsCfdIndexPositionFromContractOption; }
        }

        /// <summary>
        /// Only options have an exercise method: cash-settled options yield Cash and the others
        /// Spot. Every other instrument type yields None.
        /// </summary>
        public override ExerciseMethodType ExerciseMethod
        {
            get
            {
                return InstrumentData.Type == InstrumentTypes.Option ? (_positionInfo.CashSettled ? ExerciseMethodType.Cash : ExerciseMethodType.Spot) : ExerciseMethodType.None;
            }
        }

        public override Instrument Instrument
        {
            get { return _positionInfo.Instrument; }
        }

        /// <summary>
        /// Contract options and strips have no value date and yield MinValue. Options, exchange,
        /// solid resource and futures use the spot date, and all other types use the value date.
        /// </summary>
        public override DateTime OpenValueDate
        {
            get { return (InstrumentType == InstrumentTypes.ContractOption || InstrumentType == InstrumentTypes.ContractOptionStrip) ? DateTime.MinValue : ((InstrumentType == InstrumentTypes.Option || InstrumentType == InstrumentTypes.Exchange || InstrumentType == InstrumentTypes.SolidResource || InstrumentType == InstrumentTypes.Future) ? _positionInfo.SpotDate : _positionInfo.ValueDate); }
        }

        /// <summary>
        /// Applies the same type split as OpenValueDate to the closing snapshot. An open or
        /// part-closed position yields MinValue.
        /// </summary>
        public override DateTime CloseValueDate
        {
            get { return IsOpen ? DateTime.MinValue : ((InstrumentType == InstrumentTypes.ContractOption || InstrumentType == InstrumentTypes.ContractOptionStrip) ? DateTime.MinValue : ((InstrumentType == InstrumentTypes.Option || InstrumentType == InstrumentTypes.Exchange || InstrumentType == InstrumentTypes.SolidResource || InstrumentType == InstrumentTypes.Future) ? _closingPositionInfo.SpotDate : _closingPositionInfo.ValueDate)); }
        }

        /// <summary>
        /// Only options, exchange, solid resource, futures, contract options and strips report the
        /// snapshot's premium date. Other types yield MinValue.
        /// </summary>
        public override DateTime PremiumDate
        {
            get { return (InstrumentType == InstrumentTypes.Option || InstrumentType == InstrumentTypes.Exchange || InstrumentType == InstrumentTypes.SolidResource || InstrumentType == InstrumentTypes.Future || InstrumentType == InstrumentTypes.ContractOption || InstrumentType == InstrumentTypes.ContractOptionStrip) ? _positionInfo.PremiumDate : DateTime.MinValue; }
        }

        /// <summary>
        /// Uses the same type list as PremiumDate, read from the closing snapshot. It yields
        /// MinValue while the position is open.
        /// </summary>
        public override DateTime ClosePremiumDate
        {
            get { return IsOpen ? DateTime.MinValue : ((InstrumentType == InstrumentTypes.Option || InstrumentType == InstrumentTypes.Exchange || InstrumentType == InstrumentTypes.SolidResource || InstrumentType == InstrumentTypes.Future || InstrumentType == InstrumentTypes.ContractOption || InstrumentType == InstrumentTypes.ContractOptionStrip) ? _closingPositionInfo?.PremiumDate ?? DateTime.MinValue : DateTime.MinValue); }
        }

        public override double ClosePremium
        {
            get
            {
                if (!IsOpen)
                    return double.NaN;

                return (((InstrumentType & InstrumentTypes.HasPremium) != 0) || (((uint)InstrumentType & 262224u) != 0)) ? NominalValueAtCloseInstrumentCurrency : double.NaN;
            }
        }

        public override PositionTypes PositionType { get { return PositionTypes.Position; } }

        /// <summary>
        /// Derived solely from whether the snapshot carries a positive trade maker id.
        /// </summary>
        public override bool TradeMakerRelated
        {
            get { return TradeMakerId > 0; }
            set { }
        }

        /// <summary>
        /// True when the correlation type carries any social-trade correlation bit.
        /// </summary>
        public override bool SocialTradeRelated
        {
            get { return (_positionInfo.CorrelationType & CorrelationTypes.HasSocialTradeCorrelationPart) != CorrelationTypes.None; }
            set { }
        }

        public override bool HasParentPosition
        {
            get { return ParentPosition != null; }
        }

        /// <summary>
        /// Net position this item belongs to. Its amount bounds the closable and exercisable
        /// amounts, and its close price is the fallback when this item's own is NaN.
        /// </summary>
        public NetPositionModelItem ParentPosition { get; set; }

        public override string NetPositionId
        {
            get { return _positionInfo.NetPositionId; }
        }

        public override ContractParameters ContractParameters
        {
            get { return _positionInfo.Contract; }
        }

        public override double Amount
        {
            get { return _positionInfo.Amount; }
        }

        public double RemainingAmount
        {
            get { return _positionInfo.RemainingAmount; }
        }

        public override BuySellType BuySell
        {
            get { return _positionInfo.BuySell; }
        }

        /// <summary>
        /// Stop-loss bits are tested first, so a correlation type carrying both stop-loss and
        /// take-profit bits reports StopLoss.
        /// </summary>
        public override TradeType TradeType
        {
            get
            {
                if ((_positionInfo.CorrelationType & CorrelationTypes.HasStopLossCorrelationPart) != 0 || (_positionInfo.CorrelationType & CorrelationTypes.IsStopLossOrder) != 0)
                    return TradeType.StopLoss;

                if ((_positionInfo.CorrelationType & CorrelationTypes.HasTakeProfitCorrelationPart) != 0 || (_positionInfo.CorrelationType & CorrelationTypes.IsTakeProfitOrder) != 0)
                    return TradeType.TakeProfit;

                return TradeType.None;
            }
        }

        /// <summary>
        /// Open when no closing snapshot is linked, or when the closing amount differs from this
        /// amount beyond MathHelper's tolerance. For example, 100 closed out of 100 is closed,
        /// while 40 out of 100 is still open (part-closed).
        /// </summary>
        public override bool IsOpen
        {
            get { return _closingPositionInfo == null || MathHelper.DoublesDiffer(_closingPositionInfo.Amount, Amount); }
        }

        /// <summary>
        /// The order of checks sets precedence. A redemption lock wins. Next, any closing snapshot
        /// decides between Closed, Allocated (fully closed with an allocation key) and PartClosed.
        /// Then come the back-office lock, then a pending market order (Closing), and otherwise
        /// Open. For example, a locked position with 30 of 100 closed reports PartClosed, not
        /// Locked.
        /// </summary>
        public override PositionStatus Status
        {
            get
            {
                if (PositionLockReason == PositionLockReason.Redemption)
                    return PositionStatus.Redemption;

                if (_closingPositionInfo != null)
                {
                    if (!MathHelper.DoublesDiffer(_closingPositionInfo.Amount, Amount))
                        return _allocationKey != null ? PositionStatus.Allocated : PositionStatus.Closed;
                    else
                        return PositionStatus.PartClosed;
                }
                else if (LockedByBackoffice)
                    return PositionStatus.Locked;
                else if (HasRelatedMarketOrder)
                    return PositionStatus.Closing;

                return PositionStatus.Open;
            }
        }

        public override string AccountDisplayName
        {
            get { return _account?.AccountDisplayName; }
        }

        protected override Instrument PositionInstrument
        {
            get { return _positionInfo.Instrument; }
        }

        public override double Open
        {
            get { return _positionInfo.OpenPrice; }
        }
        /// <summary>
        /// True only when neither related order id matches the stop-loss or take-profit order id.
        /// With no linked orders both of those ids are 0, so related ids of 0 match and the state
        /// counts as known. Related ids 17 and 18 with no linked orders count as unknown, which
        /// blocks placing or modifying related orders.
        /// </summary>
        private bool HasUnknownOrderState
        {
            get { return ((_positionInfo.RelatedOrderId != StopLossOrderId && _positionInfo.SecondRelatedOrderId != StopLossOrderId) && (_positionInfo.RelatedOrderId != TakeProfitOrderId && _positionInfo.SecondRelatedOrderId != TakeProfitOrderId)); }
        }

        /// <summary>
        /// Cash positions, and positions without valid instrument data, take their decimals from
        /// the snapshot instead of the instrument.
        /// </summary>
        public override int Decimals
        {
            get
            {
                if (Instrument.Type == InstrumentTypes.Cash || InstrumentData == null || !InstrumentData.IsValid)
                    return _positionInfo.PriceDecimals;

                return base.Decimals;
            }
        }

        /// <summary>
        /// Same fallback to the snapshot's price decimals as Decimals.
        /// </summary>
        public override int DisplayDecimals
        {
            get
            {
                if (Instrument.Type == InstrumentTypes.Cash || InstrumentData == null || !InstrumentData.IsValid)
                    return _positionInfo.PriceDecimals;

                return base.DisplayDecimals;
            }
        }

        /// <summary>
        /// Closed positions always show the closing wrapper. Open cash or price-overridden
        /// positions show the manual wrapper, and everything else shows the base live price.
        /// </summary>
        public override IPrice CurrentPrice
        {
            get
            {
                if (!IsOpen)
                    return _closedPositionPrice;

                return (Instrument.Type == InstrumentTypes.Cash || PriceOverride) ? _manualPrice : base.CurrentPrice;
            }
        }

        public override IPrice ClosePrice
        {
            get
            {
                return IsOpen ? CurrentPrice : _closedPositionPrice;
            }
        }

        /// <summary>
        /// MinValue while the position is open; otherwise the closing snapshot's execution time.
        /// </summary>
        public DateTime CloseExecutionTime
        {
            get { return IsOpen ? DateTime.MinValue : _closingPositionInfo.ExecutionTime; }
        }

        /// <summary>
        /// Closed cash positions add the closing snapshot's accrued interest to its price, so 101.2
        /// plus 0.8 gives 102.0. Open cash or overridden positions use the snapshot's market value
        /// instead of a live quote.
        /// </summary>
        public override double Close
        {
            get
            {
                if (!IsOpen)
                {
                    if (Instrument.Type == InstrumentTypes.Cash)
                        return _closingPositionInfo.OpenPrice + _closingPositionInfo.OpenAccruedInterest;

                    return _closingPositionInfo.OpenPrice;
                }

                return (Instrument.Type == InstrumentTypes.Cash || _positionInfo.PriceOverride) ? _positionInfo.MarketValue : base.Close;
            }
        }

        /// <summary>
        /// Squaring off needs an open, tradable, unlocked position with a live price (not in
        /// market-closed or market-open state), no price override, and no related position or
        /// related order of any kind. The last terms also require that the instrument lacks the
        /// close-opposite relation or the owner nets intraday, and that a parent with a
        /// related-position list has exactly one entry. The relation test makes Squarable and
        /// Closable mutually exclusive.
        /// </summary>
        public override bool Squarable
        {
            get
            {
                return IsOpen
                        && CurrentPrice != null
                        && CurrentPrice.PriceType != PriceType.MarketClosed
                        && CurrentPrice.PriceType != PriceType.MarketOpen
                        && !PriceOverride
                        && !HasRelatedPosition
                        && InstrumentData.IsTradable
                        && !LockedByBackoffice
                        && !HasRelatedOrder
                        && PositionAmountIsClosable
                        && ContractParameters.IsTradableAs(InstrumentData.Type)
                        && ((InstrumentData.GetOrderRelationTypes(TradeSubType) & OrderRelationTypes.PositionCloseOpposite) == 0 || IsOwnerInIntradayNettingMode)
                        && (ParentPosition == null || ParentPosition.RelatedPositions == null || ParentPosition.RelatedPositions.Count == 1);
            }
        }

        /// <summary>
        /// Shares most checks with Squarable but rejects only a pending market order rather than
        /// any related order. It requires the close-opposite relation and no intraday netting, the
        /// exact inverse of Squarable's relation test.
        /// </summary>
        public override bool Closable
        {
            get
            {
                return IsOpen
                        && CurrentPrice != null
                        && CurrentPrice.PriceType != PriceType.MarketClosed
                        && CurrentPrice.PriceType != PriceType.MarketOpen
                        && !PriceOverride
                        && !HasRelatedPosition
                        && InstrumentData.IsTradable
                        && !LockedByBackoffice
                        && !HasRelatedMarketOrder
                        && PositionAmountIsClosable
                        && ContractParameters.IsTradableAs(InstrumentData.Type)
                        && (InstrumentData.GetOrderRelationTypes(TradeSubType) & OrderRelationTypes.PositionCloseOpposite) != 0
                        && !IsOwnerInIntradayNettingMode;
            }
        }

        /// <summary>
        /// Common gate for placing take-profit or stop-loss orders. An unknown order state,
        /// allocated related orders or intraday netting each block it.
        /// </summary>
        private bool CanPlacePositionRelatedOrder
        {
            get
            {
                return InstrumentData != null
                        && InstrumentData.IsValid
                        && InstrumentData.IsTradable
                        && OpenClose != OpenCloseType.Close
                        && !HasRelatedPosition
                        && !HasUnknownOrderState
                        && !LockedByBackoffice
                        && !HasRelatedMarketOrder
                        && PositionAmountIsClosable
                        && !HasAllocatedRelatedOrders
                        && !IsOwnerInIntradayNettingMode;
            }
        }

        /// <summary>
        /// Take profit also needs a close-opposite or opposite-stop relation, limit order support
        /// for the trade sub type, and a non-synthetic instrument.
        /// </summary>
        public bool CanPlaceRelatedTakeProfitOrder
        {
            get
            {
                return CanPlacePositionRelatedOrder
                        && ((InstrumentData.GetOrderRelationTypes(TradeSubType) & (OrderRelationTypes.PositionCloseOpposite | OrderRelationTypes.PositionOppositeStop)) != 0)
                        && InstrumentData.SupportsOrderType(OrderType.Limit, TradeSubType)
                        && InstrumentData.Type != InstrumentTypes.Synthetic;
            }
        }

        /// <summary>
        /// Stop loss needs the opposite-stop relation and at least one order type for the trade sub
        /// type that TradeHelper.IsStopOrder accepts.
        /// </summary>
        public bool CanPlaceRelatedStopLossOrder
        {
            get
            {
                return CanPlacePositionRelatedOrder
                        && ((InstrumentData.GetOrderRelationTypes(TradeSubType) & OrderRelationTypes.PositionOppositeStop) != 0)
                        && InstrumentData.GetOrderTypes(TradeSubType).Any(TradeHelper.IsStopOrder);
            }
        }

        /// <summary>
        /// Same checks as CanPlacePositionRelatedOrder except intraday netting, so existing related
        /// orders stay modifiable on intraday-netted accounts.
        /// </summary>
        private bool CanModifyPositionRelatedOrder
        {
            get
            {
                return InstrumentData != null
                        && InstrumentData.IsValid
                        && InstrumentData.IsTradable
                        && OpenClose != OpenCloseType.Close
                        && !HasRelatedPosition
                        && !HasUnknownOrderState
                        && !LockedByBackoffice
                        && !HasRelatedMarketOrder
                        && PositionAmountIsClosable
                        && !HasAllocatedRelatedOrders;
            }
        }

        public bool CanModifyRelatedTakeProfitOrder
        {
            get { return HasRelatedTakeProfitOrder && CanModifyPositionRelatedOrder; }
        }

        public bool CanModifyRelatedStopLossOrder
        {
            get { return HasRelatedStopLossOrder && CanModifyPositionRelatedOrder; }
        }

        /// <summary>
        /// A null account counts as not intraday.
        /// </summary>
        public bool IsOwnerInIntradayNettingMode
        {
            get { return _account != null && _account.NettingMode == PositionNettingMode.Intraday; }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when either an existing take-profit
        /// order or an existing stop-loss order has Allocator correlation.
        /// </summary>
        public bool HasAllocatedRelatedOrders
        {
            get
            {
                return HasRelatedTakeProfitOrder && LimitOrder.CorrelationType == CorrelationTypes.Allocator
                    || HasRelatedStopLossOrder && StopOrder.CorrelationType == CorrelationTypes.Allocator;
            }
        }

        /// <summary>
        /// False while a close is pending. Contract-option positions must also not exceed the net
        /// amount. Without a parent the net amount is this amount, so that second test passes.
        /// </summary>
        private bool PositionAmountIsClosable
        {
            get
            {
                return OpenClose != OpenCloseType.Close && (!IsContractOptionsPosition || Amount <= NetPositionAmount);
            }
        }

        /// <summary>
        /// The snapshot stores a percentage; for example, 4.25 becomes 0.0425.
        /// </summary>
        public override double EffectiveYield
        {
            get { return _positionInfo.EffectiveYield / 100d; }
        }

        public override double BondDuration
        {
            get { return _positionInfo.BondDuration; }
        }

        public override double OpenAccruedInterest
        {
            get { return _positionInfo.OpenAccruedInterest; }
        }

        /// <summary>
        /// For closed positions the accrued interest comes from the closing snapshot's opening
        /// side.
        /// </summary>
        public override double CloseAccruedInterest
        {
            get { return IsOpen ? _positionInfo.CloseAccruedInterest : _closingPositionInfo.OpenAccruedInterest; }
        }

        /// <summary>
        /// Closed positions use Close, and open cash positions use market value plus close accrued
        /// interest. Other open positions use the base value, or the parent's value when the base
        /// value is NaN and a parent exists.
        /// </summary>
        public override double ClosePriceForProfitLossCalculation
        {
            get
            {
                if (!IsOpen)
                    return Close;
                if (Instrument.Type == InstrumentTypes.Cash)
                    return _positionInfo.MarketValue + CloseAccruedInterest;

                var value = base.ClosePriceForProfitLossCalculation;
                if (double.IsNaN(value) && ParentPosition != null)
                    value = ParentPosition.ClosePriceForProfitLossCalculation;

                return value;
            }
        }

        /// <summary>
        /// Ensures the calculation has run, then reads the account-currency cache; yields NaN when
        /// nothing is cached.
        /// </summary>
        public override double NominalValueAtCloseAccountCurrency
        {
            get
            {
                CalculateProfitLossIfNeeded();
                return _profitLossAccountCurrency == null ? double.NaN : _profitLossAccountCurrency.NominalValueAtClose;
            }
        }

        public override double NominalValueAtOpenAccountCurrency
        {
            get
            {
                CalculateProfitLossIfNeeded();
                return _profitLossAccountCurrency == null ? double.NaN : _profitLossAccountCurrency.NominalValueAtOpen;
            }
        }

        /// <summary>
        /// Client-base values multiply the account-currency value by
        /// ExchangeRateAccountToClientBase, so NaN in either factor yields NaN.
        /// </summary>
        public override double NominalValueAtCloseClientBaseCurrency
        {
            get { return NominalValueAtCloseAccountCurrency * ExchangeRateAccountToClientBase; }
        }

        public override double NominalValueAtOpenClientBaseCurrency
        {
            get { return NominalValueAtOpenAccountCurrency * ExchangeRateAccountToClientBase; }
        }

        /// <summary>
        /// Links the closing position by sharing its PositionInfo reference. From then on,
        /// CurrentPrice, Close and the close costs read the closing snapshot. IsOpen, Status and
        /// the close dates and rates switch to it once the closing amount matches.
        /// </summary>
        public void SetRelatedPosition(PositionModelItem closingPosition)
        {
            _closingPositionInfo = closingPosition._positionInfo;
        }

        public AllocationKeyInfo AllocationKey
        {
            get { return _allocationKey; }
        }

        public int OpeningPositionId
        {
            get { return _positionInfo.PositionId; }
        }

        public int ClosingPositionId
        {
            // 0 when no closing position is linked.
            get { return _closingPositionInfo?.PositionId ?? 0; }
        }

        /// <summary>
        /// Requires a non-null account, unlike AccountDisplayName.
        /// </summary>
        public override int ClientId
        {
            get { return _account.ClientId; }
        }

        /// <summary>
        /// The instrument's expiry wins unless it is MinValue, in which case the snapshot's expiry
        /// applies.
        /// </summary>
        public override DateTime ExpiryDate
        {
            get
            {
                return InstrumentData.ExpiryDate != DateTime.MinValue ? InstrumentData.ExpiryDate : _positionInfo.ExpiryDate;
            }
        }

        /// <summary>
        /// Contract options take the strike from instrument data. Otherwise a strike almost equal
        /// to zero counts as no strike and yields NaN.
        /// </summary>
        public override double Strike
        {
            get
            {
                if (IsContractOptionsPosition)
                    return InstrumentData.ContractOptionStrike;

                return MathHelper.AlmostEqual2(_positionInfo.Strike, 0.0) ? double.NaN : _positionInfo.Strike;
            }
        }

        /// <summary>
        /// Closed positions report None regardless of the snapshot's value.
        /// </summary>
        public override OpenCloseType OpenClose
        {
            get
            {
                if (!IsOpen)
                    return OpenCloseType.None;

                return _positionInfo.OpenCloseType;
            }
        }

        public override PutCallType PutCall
        {
            get { return _positionInfo.PutCall; }
        }

        /// <summary>
        /// Exercise needs a European-style tradable instrument, a bought open position within the
        /// net amount, and no pending market order or related position. Under intraday netting, a
        /// parent with a related-position list must have exactly one entry.
        /// </summary>
        public override bool CanExercise
        {
            get
            {
                return !LockedByBackoffice
                    && InstrumentData.IsTradable
                    && InstrumentData.ExerciseStyle == ContractOptionExerciseStyle.European
                    && BuySell == BuySellType.Buy
                    && OpenClose == OpenCloseType.Open
                    && Amount <= NetPositionAmount
                    && !HasRelatedMarketOrder
                    && !HasRelatedPosition
                    && (!IsOwnerInIntradayNettingMode || ParentPosition == null || ParentPosition.RelatedPositions == null || ParentPosition.RelatedPositions.Count == 1);
            }
        }

        /// <summary>
        /// Falls back to this item's own amount when there is no parent, so comparisons of amount
        /// against net amount then pass.
        /// </summary>
        private double NetPositionAmount
        {
            get { return ParentPosition != null ? ParentPosition.Amount : Amount; }
        }

        public override string InstrumentCurrencyCode
        {
            get { return GetCurrencyCode(); }
        }

        /// <summary>
        /// 0 when no limit order is linked; these ids feed HasUnknownOrderState.
        /// </summary>
        public int TakeProfitOrderId
        {
            get { return LimitOrder?.OrderId ?? 0; }
        }

        public int StopLossOrderId
        {
            get { return StopOrder?.OrderId ?? 0; }
        }

        public int RelatedPositionId
        {
            get { return _positionInfo.RelatedPositionId; }
        }

        /// <summary>
        /// Set when the snapshot names a related position or a closing snapshot is linked. Either
        /// one blocks closing, squaring, exercising and related order placement.
        /// </summary>
        public bool HasRelatedPosition
        {
            get { return RelatedPositionId != 0 || _closingPositionInfo != null; }
        }

        public bool HasClosingPosition
        {
            get { return _closingPositionInfo != null; }
        }

        /// <summary>
        /// Null-safe on the snapshot, with 0 meaning no trade maker.
        /// </summary>
        public int TradeMakerId
        {
            get { return _positionInfo?.TradeMakerId ?? 0; }
        }

        public DateTime OpenExecutionTime
        {
            get { return _positionInfo.ExecutionTime; }
        }

        public override ExpirationCut ExpirationCut
        {
            get { return _positionInfo.Contract.ExpirationCut; }
        }

        public override double LowerBarrier
        {
            get { return _positionInfo.Contract.LowerBarrier; }
        }

        public override double UpperBarrier
        {
            get { return _positionInfo.Contract.UpperBarrier; }
        }

        public override DateTime SpotDate
        {
            get { return _positionInfo.SpotDate; }
        }

        public override bool BarrierEventHasOccurred
        {
            get { return _positionInfo.BarrierEventHasOccurred; }
        }

        /// <summary>
        /// Requires a non-null account.
        /// </summary>
        public override string AccountBaseCurrencyCode
        {
            get { return _account.BaseCurrency; }
        }

        /// <summary>
        /// A linked closing position supplies its open costs. Otherwise, with a valid live price,
        /// the live cost of the opposite side is used when it is known and differs from the stored
        /// close-cost total: a sell closes by buying, so it takes CostBuy. For example, a sell with
        /// CostBuy 3.5 and a stored total of 3.0 returns costs whose Total is 3.5 and whose other
        /// components are NaN.
        /// </summary>
        public override PositionCosts CloseCostsInstrumentCurrency
        {
            get
            {
                if (_closingPositionInfo != null)
                    return _closingPositionInfo.OpenCosts;

                if (CurrentPrice != null && CurrentPrice.IsValid && CurrentInstrumentPrice != null)
                {
                    // for bid / ask / cfd instruments, use current close cost, if possible
                    if (BuySell == BuySellType.Sell && !double.IsNaN(CurrentInstrumentPrice.CostBuy) && CurrentInstrumentPrice.CostBuy != _positionInfo.CloseCosts.Total)
                        return new PositionCosts(double.NaN, double.NaN, double.NaN, double.NaN, CurrentInstrumentPrice.CostBuy);

                    if (BuySell == BuySellType.Buy && !double.IsNaN(CurrentInstrumentPrice.CostSell) && CurrentInstrumentPrice.CostSell != _positionInfo.CloseCosts.Total)
                        return new PositionCosts(double.NaN, double.NaN, double.NaN, double.NaN, CurrentInstrumentPrice.CostSell);
                }

                return _positionInfo.CloseCosts;
            }
        }

        public override PositionCosts OpenCostsInstrumentCurrency
        {
            get { return _positionInfo.OpenCosts; }
        }

        /// <summary>
        /// Always NaN for a single position.
        /// </summary>
        public override double ClosedProfitLossInstrumentCurrency
        {
            get { return double.NaN; }
        }

        /// <summary>
        /// Rate and total come from the instrument-currency cache, which is filled on demand.
        /// </summary>
        public override double RateProfitLossInstrumentCurrency
        {
            get { CalculateProfitLossIfNeeded(); return _profitLossInstrumentCurrency?.Rate ?? double.NaN; }
        }

        public override double ProfitLossIncludingCostsInstrumentCurrency
        {
            get { CalculateProfitLossIfNeeded(); return _profitLossInstrumentCurrency?.Total ?? double.NaN; }
        }

        /// <summary>
        /// Each cost component is scaled by the close instrument-to-account rate, which itself
        /// depends on the close price and the close costs. NaN components, as produced by the
        /// live-cost branch, stay NaN.
        /// </summary>
        public override PositionCosts CloseCostsAccountCurrency
        {
            get
            {
                var rate = CloseExchangeRateInstrumentToAccount;
                return new PositionCosts(CloseCostsInstrumentCurrency.Commission * rate, CloseCostsInstrumentCurrency.ExchangeFee * rate, CloseCostsInstrumentCurrency.PerformanceFee * rate, CloseCostsInstrumentCurrency.StampDuty * rate, CloseCostsInstrumentCurrency.Total * rate);
            }
        }

        public override PositionCosts OpenCostsAccountCurrency
        {
            get
            {
                var rate = OpenExchangeRateInstrumentToAccount;
                return new PositionCosts(OpenCostsInstrumentCurrency.Commission * rate, OpenCostsInstrumentCurrency.ExchangeFee * rate, OpenCostsInstrumentCurrency.PerformanceFee * rate, OpenCostsInstrumentCurrency.StampDuty * rate, OpenCostsInstrumentCurrency.Total * rate);
            }
        }

        public override double ClosedProfitLossAccountCurrency
        {
            get { return double.NaN; }
        }

        public override double RateProfitLossAccountCurrency
        {
            get { CalculateProfitLossIfNeeded(); return _profitLossAccountCurrency?.Rate ?? double.NaN; }
        }

        public override double ConversionProfitLossAccountCurrency
        {
            get { CalculateProfitLossIfNeeded(); return _profitLossAccountCurrency?.Conversion ?? double.NaN; }
        }

        public override double CostsAccountCurrency
        {
            get { CalculateProfitLossIfNeeded(); return _profitLossAccountCurrency?.Costs ?? double.NaN; }
        }

        public override double ProfitLossIncludingCostsAccountCurrency
        {
            get { CalculateProfitLossIfNeeded(); return _profitLossAccountCurrency?.Total ?? double.NaN; }
        }

        /// <summary>
        /// Converts the account-currency close costs by multiplying each component with
        /// ExchangeRateAccountToClientBase.
        /// </summary>
        public override PositionCosts CloseCostsClientBaseCurrency
        {
            get
            {
                var costsAccountCurrency = CloseCostsAccountCurrency;
                var rate = ExchangeRateAccountToClientBase;
                return new PositionCosts(costsAccountCurrency.Commission * rate, costsAccountCurrency.ExchangeFee * rate, costsAccountCurrency.PerformanceFee * rate, costsAccountCurrency.StampDuty * rate, costsAccountCurrency.Total * rate);
            }
        }

        public override PositionCosts OpenCostsClientBaseCurrency
        {
            get
            {
                var rate = ExchangeRateAccountToClientBase;
                var costsAccountCurrency = OpenCostsAccountCurrency;
                return new PositionCosts(costsAccountCurrency.Commission * rate, costsAccountCurrency.ExchangeFee * rate, costsAccountCurrency.PerformanceFee * rate, costsAccountCurrency.StampDuty * rate, costsAccountCurrency.Total * rate);
            }
        }

        public override double ClosedProfitLossClientBaseCurrency
        {
            get { return double.NaN; }
        }

        public override double RateProfitLossClientBaseCurrency
        {
            get { return RateProfitLossAccountCurrency * ExchangeRateAccountToClientBase; }
        }

        public override double ConversionProfitLossClientBaseCurrency
        {
            get { return ConversionProfitLossAccountCurrency * ExchangeRateAccountToClientBase; }
        }

        public override double CostsClientBaseCurrency
        {
            get { return CostsAccountCurrency * ExchangeRateAccountToClientBase; }
        }

        public override double ProfitLossIncludingCostsClientBaseCurrency
        {
            get { return ProfitLossIncludingCostsAccountCurrency * ExchangeRateAccountToClientBase; }
        }

        /// <summary>
        /// Requires a non-null account.
        /// </summary>
        public override bool UsesLockingOfConversionRates
        {
            get { return _account.IsLockingOfConversionRateEnabled; }
        }

        public override bool OpenUsesRealConversionRate { get { return GetUsesRealConversionRate(_positionInfo); } }

        /// <summary>
        /// The close side uses real rates only once the position is closed, reading the closing
        /// snapshot.
        /// </summary>
        public override bool CloseUsesRealConversionRate { get { return !IsOpen && GetUsesRealConversionRate(_closingPositionInfo); } }

        /// <summary>
        /// When the snapshot's real rate applies but its PLConvRate is almost zero, the result is
        /// NaN rather than a rate built on zero. Cash products pass the opening nominal value to
        /// GetExchangeRate, and other products pass 0.
        /// </summary>
        protected override double OpenExchangeRateInstrumentToAccount
        {
            get
            {
                if (OpenUsesRealConversionRate)
                {
                    if (MathHelper.AlmostEqual2(_positionInfo.PLConvRate, 0))
                        return double.NaN;

                    return GetExchangeRate(IsCashProduct ? NominalValueAtOpenInstrumentCurrency : 0, OpenCostsInstrumentCurrency?.Total ?? double.NaN, OpenExchangeRateInstrumentToAccountCutPercent, OpenExchangeRateInstrumentToAccountRaw);
                }

                return GetExchangeRate(IsCashProduct ? NominalValueAtOpenInstrumentCurrency : 0, OpenCostsInstrumentCurrency?.Total ?? double.NaN, OpenExchangeRateInstrumentToAccountCutPercent, OpenExchangeRateInstrumentToAccountRaw);
            }
        }

        /// <summary>
        /// Real rates use the snapshot's stored percentage divided by 100, so 0.5 becomes 0.005.
        /// Otherwise the current rate's cut applies.
        /// </summary>
        public override double OpenExchangeRateInstrumentToAccountCutPercent
        {
            get
            {
                if (OpenUsesRealConversionRate)
                    return _positionInfo.CurrencyCutPercentage / 100d;

                return CurrentExchangeRateInstrumentToAccountCutPercent;
            }
        }

        /// <summary>
        /// Real rates use the snapshot's PLConvRate; otherwise the current raw rate applies.
        /// </summary>
        public double OpenExchangeRateInstrumentToAccountRaw
        {
            get
            {
                if (OpenUsesRealConversionRate)
                    return _positionInfo.PLConvRate;

                return CurrentExchangeRateInstrumentToAccountRaw;
            }
        }

        /// <summary>
        /// Takes the close price as an argument so CalculateProfitLossComponents can evaluate any
        /// price. Cash products pass the close nominal value, other products the close plus open
        /// nominal value. Under real rates, a near-zero closing PLConvRate yields NaN.
        /// </summary>
        private double CalcCloseExchangeRateInstrumentToAccount(double closePrice)
        {
            if (CloseUsesRealConversionRate)
            {
                if (MathHelper.AlmostEqual2(_closingPositionInfo.PLConvRate, 0))
                    return double.NaN;

                return GetExchangeRate(IsCashProduct ? CalcNominalValueAtCloseInstrumentCurrency(closePrice) : CalcNominalValueAtCloseInstrumentCurrency(closePrice) + NominalValueAtOpenInstrumentCurrency, CloseCostsInstrumentCurrency.Total, CloseExchangeRateInstrumentToAccountCutPercent, CloseExchangeRateInstrumentToAccountRaw);
            }

            return GetExchangeRate(IsCashProduct ? CalcNominalValueAtCloseInstrumentCurrency(closePrice) : CalcNominalValueAtCloseInstrumentCurrency(closePrice) + NominalValueAtOpenInstrumentCurrency, CloseCostsInstrumentCurrency.Total, CloseExchangeRateInstrumentToAccountCutPercent, CloseExchangeRateInstrumentToAccountRaw);
        }

        /// <summary>
        /// Evaluated at the current P&amp;L close price.
        /// </summary>
        protected override double CloseExchangeRateInstrumentToAccount
        {
            get { return CalcCloseExchangeRateInstrumentToAccount(ClosePriceForProfitLossCalculation); }
        }

        public override double CloseExchangeRateInstrumentToAccountCutPercent
        {
            get
            {
                if (CloseUsesRealConversionRate)
                    return _closingPositionInfo.CurrencyCutPercentage / 100d;

                return CurrentExchangeRateInstrumentToAccountCutPercent;
            }
        }

        private double CloseExchangeRateInstrumentToAccountRaw
        {
            get
            {
                if (CloseUsesRealConversionRate)
                    return _closingPositionInfo.PLConvRate;

                return CurrentExchangeRateInstrumentToAccountRaw;
            }
        }

        public PositionInfo PositionInfo => _positionInfo;
        public override PositionLockReason PositionLockReason => _positionInfo.PositionLockReason;

        /// <summary>
        /// Base equality must hold first; then the type, identity and display-relevant fields are
        /// compared. Parents count as equal when they are the same object, or both exist with the
        /// same NetPositionId. Exactly one null parent makes the items differ.
        /// </summary>
        public override bool Equals(PositionModelItemBase otherItem)
        {
            if (!base.Equals(otherItem))
                return false;

            var other = otherItem as PositionModelItem;
            if (other == null)
                return false;
            if (OpeningPositionId != other.OpeningPositionId
                || BuySell != other.BuySell
                || ClientId != other.ClientId
                || TradeMakerId != other.TradeMakerId
                || SocialTradeRelated != other.SocialTradeRelated
                || IsOpen != other.IsOpen
                || !Common.Utilities.AreEqual(Strike, other.Strike)
                || OpenValueDate != other.OpenValueDate
                || ExpiryDate != other.ExpiryDate
                || AllocationKey != other.AllocationKey
                || (!object.Equals(ParentPosition, other.ParentPosition) && (ParentPosition == null || other.ParentPosition == null || ParentPosition.NetPositionId != other.ParentPosition.NetPositionId))
                )
                return false;

            return true;
        }

        /// <summary>
        /// The change flag is computed from the old fields before they are overwritten; reversing
        /// these steps would compare the new state with itself and report no change. Only an update
        /// that is a PositionModelItem copies the snapshot, closing snapshot, account, allocation
        /// key, market order flag and netting orders.
        /// </summary>
        public override bool UpdateState(PositionModelItemBase updatedState)
        {
            var result = base.UpdateState(updatedState);

            var other = updatedState as PositionModelItem;
            if (other != null)
            {
                result = result
                    || _allocationKey != other._allocationKey
                    || OpeningPositionId != other.OpeningPositionId
                    || _account != other._account
                    || (_closingPositionInfo?.PositionId ?? 0) != (other._closingPositionInfo?.PositionId ?? 0)
                    || (!object.Equals(ParentPosition, other.ParentPosition) && (ParentPosition == null || other.ParentPosition == null || ParentPosition.NetPositionId != other.ParentPosition.NetPositionId))
                    || TakeProfitOrderId != other.TakeProfitOrderId
                    || StopLossOrderId != other.StopLossOrderId
                    || HasRelatedMarketOrder != other.HasRelatedMarketOrder
                    || NetOrders != updatedState.NetOrders;

                _allocationKey = other._allocationKey;
                _positionInfo = other._positionInfo;
                _account = other._account;
                _closingPositionInfo = other._closingPositionInfo;
                HasRelatedMarketOrder = other.HasRelatedMarketOrder;
                NetOrders = updatedState.NetOrders;
            }

            return result;
        }

        /// <summary>
        /// Contract options, strips and futures use the instrument's trade currency, and other
        /// types the instrument currency. When instrument data is missing or gives an empty code,
        /// the snapshot's currency code is used.
        /// </summary>
        private string GetCurrencyCode()
        {
            var currencyCode = (string)null;

            if (InstrumentData != null)
            {
                switch (InstrumentData.Type)
                {
                    case InstrumentTypes.ContractOption:
                    case InstrumentTypes.ContractOptionStrip:
                    case InstrumentTypes.Future:
                        currencyCode = InstrumentData.GetTradeCurrency();
                        break;
                    default:
                        currencyCode = InstrumentData.Currency;
                        break;
                }
            }

            if (string.IsNullOrEmpty(currencyCode))
                currencyCode = _positionInfo.CurrencyCode;

            return currencyCode;
        }

        /// <summary>
        /// Base hook that refills both P&amp;L caches at the current P&amp;L close price.
        /// </summary>
        protected override bool CalculateProfitLoss()
        {
            return CalculateProfitLossComponents(ClosePriceForProfitLossCalculation, out _profitLossInstrumentCurrency, out _profitLossAccountCurrency);
        }

        /// <summary>
        /// Computes both component sets for any close price into the caller's out variables without
        /// touching the caches. It uses the snapshot's open cost total, the current close costs and
        /// both exchange rates. It returns the negation of ProfitLossCalculationLogic's result.
        /// </summary>
        public bool CalculateProfitLossComponents(double closePrice, out ProfitLossComponents instrument, out ProfitLossComponents account)
        {
            var costsInstrument = CloseCostsInstrumentCurrency.Total;
            
            var exchangeRateToAccount = CalcCloseExchangeRateInstrumentToAccount(closePrice);
            return !ProfitLossCalculationLogic.CalculateProfitLossComponents(BuySell, IsMarginProduct, OpenPriceForProfitLossCalculation, closePrice, _positionInfo.OpenCosts.Total, costsInstrument, OpenExchangeRateInstrumentToAccount, exchangeRateToAccount, FigureSize, Amount, out instrument, out account);
        }

        /// <summary>
        /// With conversion-rate locking on, real rates always apply. Without it, a cash product
        /// with a non-zero back-office id that is not locked uses real rates. Otherwise only a
        /// margin product with a non-zero back-office id, no lock and non-zero open costs does. For
        /// example, a margin position with back-office id 42, unlocked and with open costs of 0,
        /// uses current rates.
        /// </summary>
        private bool GetUsesRealConversionRate(PositionInfo positionInfo)
        {
            if (!UsesLockingOfConversionRates)
            {
                if (!IsCashProduct || positionInfo.BackofficeId == 0 || positionInfo.LockedByBackoffice)
                    return IsMarginProduct && positionInfo.BackofficeId != 0 && !positionInfo.LockedByBackoffice && positionInfo.OpenCosts.Total != 0;
            }

            return true;
        }
    }
}
