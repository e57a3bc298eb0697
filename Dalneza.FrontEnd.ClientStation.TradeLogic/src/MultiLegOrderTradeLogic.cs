/*
 * Coordinates a multi-leg option or stock order built from several per-leg trade logics,
 * presenting them as one tradable order with combined direction, amount, prices, Greeks and
 * validation. SetLegs registers the legs and rebuilds the combined bid, ask and price-suggestion
 * objects. Leg property and feed events then drive price suggestion, direction and Greek
 * recalculation. ExecuteOrders rounds the price, runs an optional approval step and then places a
 * new order or changes an existing one through the injected multi-leg trade service. Combined
 * changes to direction, amount, trading state and auto-suggested price are pushed down to every
 * leg.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Clients.Trade;
using Dalneza.FrontEnd.ClientStation.Prices;

namespace Dalneza.FrontEnd.ClientStation
{
	public class MultiLegOrderTradeLogic : TradeLogic
	{
		private IMultiLegOrderTrade _multiLegOrderTrade;

		/// <summary>
		/// Zero means a new order is placed; any other value makes BeginExecuteOrders request a
		/// change to that linked order instead.
		/// </summary>
		private int _linkId;

		public const string PropertyNameOrderAsk = nameof(OrderAsk);
		public const string PropertyNameOrderBid = nameof(OrderBid);
		public const string PropertyNameOrderMid = nameof(OrderMid);
		public const string PropertyNameLinkId = nameof(LinkId);

		public const string PropertyNameOrderTickSize = nameof(OrderTickSize);
		public const string PropertyNameOrderTickSizeInstrument = nameof(OrderTickSizeInstrument);

		/// <summary>
		/// Only limit orders with day duration are offered, and both arrays are returned as-is by
		/// the supported-type members.
		/// </summary>
		private static readonly OrderType[] s_supportedOrderTypes = { OrderType.Limit };

		private static readonly DurationType[] s_supportedOrderDurations = { DurationType.DayOrder };

		private MultiLegOrderTradeValidator _multiLegOrderTradeValidator;

		/// <summary>
		/// Each entry wraps one leg's sub trade logic together with its cached Greek values; the
		/// list order decides which leg is "first" for validation instrument, tick size default and
		/// option root lookup.
		/// </summary>
		private readonly List<IOrderLeg> _orderLegs = new List<IOrderLeg>();

		private readonly CombinedPrice _orderBid = new CombinedPrice();

		private readonly CombinedPrice _orderAsk = new CombinedPrice();

		/// <summary>
		/// The mid price is built in average mode from the combined ask and bid, which the
		/// constructor attaches below.
		/// </summary>
		private readonly CombinedPrice _orderMid = new CombinedPrice(CombinedPrice.Mode.Average);

		/// <summary>
		/// Per-leg order prices combined into a candidate order price; TrySetOrderPrice copies it
		/// into OrderPrice when it carries a usable price type.
		/// </summary>
		private readonly CombinedPrice _orderPriceSuggestion = new CombinedPrice();

		private static readonly DefiningLegComparer s_definingLegComparer = new DefiningLegComparer();

		public MultiLegOrderTradeLogic(IServiceProviderExt serviceProvider, System.ComponentModel.ISynchronizeInvoke control) :
			base(serviceProvider, control)
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException(nameof(serviceProvider));
			}

			// Subscriptions made here are removed in Dispose, which also disposes this trade
			// object.
			_multiLegOrderTrade = serviceProvider.GetService<IMultiLegOrderTrade>();

			base.OrderRelation = OpenOrderRelation.MultiLeg;

			_multiLegOrderTrade.ConnectionStateChanged += MultiLegOrderTradeOnConnectionStateChanged;
			_multiLegOrderTrade.InvalidInstrument += MultiLegOrderTradeOnInvalidInstrument;
			_multiLegOrderTrade.OrderPlaced += MultiLegOrderTradeOnOrderPlaced;
			_multiLegOrderTrade.RequestPlaceOrderRejected += MultiLegOrderTradeOnRequestPlaceOrderRejected;
			_multiLegOrderTrade.RequestChangeOrderRejected += MultiLegOrderTrade_RequestChangeOrderRejected;

			_orderMid.AddSubPrice(_orderAsk, CombinedPrice.SignMode.Same);
			_orderMid.AddSubPrice(_orderBid, CombinedPrice.SignMode.Same);
			// With no legs yet, this keeps the current direction, or Buy when it is None.
			DetermineBuySellIndicator();

		}

		protected override void Dispose(bool disposing)
		{
			// The IsDisposed and null checks make the unsubscribe and dispose run at most once.
			if (disposing && (!IsDisposed) && _multiLegOrderTrade != null)
			{
				_multiLegOrderTrade.ConnectionStateChanged -= MultiLegOrderTradeOnConnectionStateChanged;
				_multiLegOrderTrade.InvalidInstrument -= MultiLegOrderTradeOnInvalidInstrument;
				_multiLegOrderTrade.OrderPlaced -= MultiLegOrderTradeOnOrderPlaced;
				_multiLegOrderTrade.RequestPlaceOrderRejected -= MultiLegOrderTradeOnRequestPlaceOrderRejected;
				_multiLegOrderTrade.RequestChangeOrderRejected -= MultiLegOrderTrade_RequestChangeOrderRejected;
				_multiLegOrderTrade.Dispose();
				_multiLegOrderTrade = null;
			}
			base.Dispose(disposing);
		}

		public event EventHandler<ApproveMultiLegOrderEventArgs> ApproveOrder;
		public event EventHandler OrderPlaced;
		public event EventHandler<EventArgs<RejectReason>> PlaceOrderRejected;
		public event EventHandler<EventArgs<RejectReason>> ChangeOrderRejected;

		#region Properties

		public int LinkId
		{
			get { return _linkId; }
			set
			{
				if (_linkId != value)
				{
					_linkId = value;
					OnPropertyChanged(PropertyNameLinkId);
				}
			}
		}

		public IPrice OrderBid
		{
			get { return _orderBid; }
		}

		public IPrice OrderAsk
		{
			get { return _orderAsk; }
		}

		public IPrice OrderMid
		{
			get { return _orderMid; }
		}

		public override BuySellType BuySell
		{
			get { return base.BuySell; }
			set
			{
				// Flipping the combined direction flips every leg, so each leg keeps its direction
				// relative to the order; internal updates write base.BuySell directly to avoid
				// this flip.
				if (value != base.BuySell)
				{
					// propagate the change of the value to every order leg
					foreach (var orderLeg in _orderLegs)
					{
						orderLeg.SubTradeLogic.SwitchBuySell();
					}

					base.BuySell = value;
				}
			}
		}

		public override ITrade TradeObjectBase
		{
			get { return _multiLegOrderTrade; }
		}

		public override double DealerBidPrice
		{
			get { return double.NaN; }
		}

		public override double DealerAskPrice
		{
			get { return double.NaN; }
		}

		public override bool IsMarketDepthSupported
		{
			get { return false; }
		}

		public override MarketInfo BidInfo
		{
			get { return new MarketInfo(); }
		}

		public override MarketInfo AskInfo
		{
			get { return new MarketInfo(); }
		}

		public override bool EnableMarketDepth
		{
			get { return false; }
			set { }
		}

		public override InstrumentTypes SupportedInstrumentTypes
		{
			get { return InstrumentTypes.CFDOption | InstrumentTypes.FxOption | InstrumentTypesGroups.ListedStock; }
		}

		public override OrderType[] SupportedOrderTypes
		{
			get { return s_supportedOrderTypes; }
		}

		public override OrderType[] GetSupportedOrderTypes(InstrumentData instrument, TradeSubTypes tradeSubType)
		{
			return s_supportedOrderTypes;
		}

		public override DurationType[] SupportedOrderDurations
		{
			get { return s_supportedOrderDurations; }
		}

		public override bool CanPlaceOrder
		{
			get
			{
				// An order can be placed only when trading is possible, validation has no error,
				// the price is a real value rather than NaN or the auto-suggest marker, and the
				// type is not Market.
				return CanTrade &&
					ValidationResult.Status != ValidationStatus.Error &&
					!PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) &&
					OrderType != OrderType.Market;
			}
		}

		/// <summary>
		/// When set, holds the parameters of the existing order; BeginExecuteOrders and
		/// GetApprovalInfo compare against it to detect an unchanged order.
		/// </summary>
		public MultiLegOrderInfo Original { get; set; }

		public override double Amount
		{
			get
			{
				return base.Amount;
			}
			set
			{
				if (MathHelper.DoublesDiffer(base.Amount, value))
				{
					base.Amount = value;

					// propagate the change of the value to every order leg
					foreach (var orderLeg in _orderLegs)
					{
						// Each leg gets the combined amount times its ratio, e.g. amount 10 and
						// ratio 3 give the leg an amount of 30.
						orderLeg.SubTradeLogic.Amount = value * orderLeg.SubTradeLogic.Ratio;
					}
				}
			}
		}

		public override bool IsTradingEnabled
		{
			get
			{
				return base.IsTradingEnabled;
			}
			set
			{
				base.IsTradingEnabled = value;

				// propagate the change of the value to every order leg
				foreach (var orderLeg in _orderLegs)
				{
					orderLeg.SubTradeLogic.IsTradingEnabled = value;
				}
			}
		}

		private MultiLegOrderTradeValidator MultiLegOrderTradeValidator
		{
			get
			{
				// Created lazily so that CreateValidator and the tick-size properties share one
				// validator instance.
				if (_multiLegOrderTradeValidator == null)
				{
					_multiLegOrderTradeValidator = new MultiLegOrderTradeValidator();
				}
				return _multiLegOrderTradeValidator;
			}
		}

		public double? OrderTickSize
		{
			get
			{
				return MultiLegOrderTradeValidator.TickSize;
			}
			set
			{
				MultiLegOrderTradeValidator.TickSize = value;
				OnPropertyChanged(PropertyNameOrderTickSize);
			}
		}

		public InstrumentData OrderTickSizeInstrument
		{
			get
			{
				return MultiLegOrderTradeValidator.TickSizeInstrument;
			}
			set
			{
				MultiLegOrderTradeValidator.TickSizeInstrument = value;
				OnPropertyChanged(PropertyNameOrderTickSizeInstrument);
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Reconciles the leg list with the given list: new legs are added and subscribed, missing
		/// ones unsubscribed and dropped, legs in both are kept. Then the instrument, Greeks and
		/// combined prices are rebuilt, direction and validation refreshed, and the order price
		/// reset to auto-suggest. Always returns true.
		/// </summary>
		public bool SetLegs(List<IOrderLegSubTradeLogic> legs)
		{
			//addind new logic items
			foreach (var leg in legs)
			{
				if (!_orderLegs.Any(o => o.SubTradeLogic == leg))
				{
					_orderLegs.Add(new OrderLeg(leg));
					leg.PropertyChanged += LegPropertyChanged;
					leg.TradeFeedUpdate += Leg_TradeFeedUpdate;
				}
			}

			// removing old logic items
			var removeList = new List<IOrderLeg>();
			// Legs to drop are collected first because removing from _orderLegs while enumerating
			// it would throw.
			foreach (var leg in _orderLegs)
			{
				if (!legs.Any(o => leg.SubTradeLogic == o))
				{
					leg.SubTradeLogic.PropertyChanged -= LegPropertyChanged;
					leg.SubTradeLogic.TradeFeedUpdate -= Leg_TradeFeedUpdate;
					removeList.Add(leg);
				}
			}

			foreach (var r in removeList)
			{
				_orderLegs.Remove(r);
			}

			// will try to obtain instruments from leges
			DoSetInstrument();
			CalculateAllGreeks();

			//define combined bids and asks
			_orderBid.Clear();
			_orderAsk.Clear();
			_orderPriceSuggestion.Clear();

			// The lambdas read this object's BuySell when the price is evaluated, so a later
			// change of combined direction changes which side each leg contributes.
			foreach (var leg in _orderLegs)
			{
				//define bit
				var bid = new DoublePriceWrapper<IOrderLegSubTradeLogic>(leg.SubTradeLogic,
					o => (o.BuySell.BuySell == BuySell ? o.Bid.Value : -o.Ask.Value) * o.Ratio,
					o => (o.BuySell.BuySell == BuySell ? o.Bid.PriceType : o.Ask.PriceType),
					o => (o.BuySell.BuySell == BuySell ? o.Bid.DisplayExchangeId : o.Ask.DisplayExchangeId),
					o => (o.BuySell.BuySell == BuySell ? o.Bid.Delay : o.Ask.Delay)
				);
				_orderBid.AddSubPrice(bid);

				//define ask (reverted of bid)
				var ask = new DoublePriceWrapper<IOrderLegSubTradeLogic>(leg.SubTradeLogic,
					o => (o.BuySell.BuySell == BuySell ? o.Ask.Value : -o.Bid.Value) * o.Ratio,
					o => (o.BuySell.BuySell == BuySell ? o.Ask.PriceType : o.Bid.PriceType),
					o => (o.BuySell.BuySell == BuySell ? o.Ask.DisplayExchangeId : o.Bid.DisplayExchangeId),
					o => (o.BuySell.BuySell == BuySell ? o.Ask.Delay : o.Bid.Delay)
				);
				_orderAsk.AddSubPrice(ask);

				//define suggested order price
				var orderPriceSuggestion = new DoublePriceWrapper<IOrderLegSubTradeLogic>(leg.SubTradeLogic,
					o => (o.BuySell.BuySell == BuySell ? o.OrderPrice : -o.OrderPrice)*o.Ratio,
					o =>
						PriceHelper.IsNaNOrAutoSuggestPriceValue(o.OrderPrice)
							? PriceType.NoPrice
							: (o.BuySell.BuySell == BuySell ? o.Bid.PriceType : o.Ask.PriceType),
					o => (o.BuySell.BuySell == BuySell ? o.Bid.DisplayExchangeId : o.Ask.DisplayExchangeId),
					o => (o.BuySell.BuySell == BuySell ? o.Bid.Delay : o.Ask.Delay)
				);
				_orderPriceSuggestion.AddSubPrice(orderPriceSuggestion);
			}

			DetermineBuySellIndicator();
			Validate();
			ProvideAdditionalValidationForOrderLegs();

			OrderPrice = PriceHelper.AutoSuggestPriceValue;

			return true;
		}

		/// <summary>
		/// Returns false only when the order cannot be placed or approval was cancelled; Done and
		/// Pending approvals count as success even though no request is sent here.
		/// </summary>
		public bool ExecuteOrders()
		{
			if (!CanPlaceOrder)
			{
				return false;
			}

			// get the OrderParameter instance
			var orderParameters = GetOrderParameters();

			// adjust the price if necessary so that it complies with the rules of the instrument
			orderParameters.OrderPrice = Rounding.RoundPriceToTickSize(orderParameters.OrderPrice, MultiLegOrderTradeValidator.GetTickSize(orderParameters.OrderPrice, TickSizeType.Undefined));

			// first let the approval process proceed
			var approvalResult = OnApproveOrders(orderParameters);

			if (approvalResult == OrderApprovalResult.OK)
			{
				return BeginExecuteOrders(orderParameters);
			}

			return approvalResult != OrderApprovalResult.Cancel;
		}
		#endregion

		#region Private methods

		private bool BeginExecuteOrders(OrderParameters orderParameters)
		{
			if (!CanPlaceOrder)
			{
				return false;
			}

			// When the linked order's amount, price, type and duration all equal Original, no
			// request is sent and OrderPlaced is raised locally with null event arguments.
			if (LinkId != 0)
			{
				if (Original != null && Original.OrderInfo != null && Original.OrderInfo.OrderParameters.Amount == orderParameters.Amount &&
					Original.OrderInfo.OrderParameters.OrderPrice == orderParameters.OrderPrice &&
					Original.OrderInfo.OrderParameters.OrderType == orderParameters.OrderType && Original.OrderInfo.OrderParameters.OrderDuration == orderParameters.OrderDuration)
				{
					MultiLegOrderTradeOnOrderPlaced(this, null);
					return true;
				}

				return _multiLegOrderTrade.RequestChangeOrder(LinkId, orderParameters
					, _orderLegs.Select(leg => leg.SubTradeLogic.CreateOrderLegParameters()));
			}

			return _multiLegOrderTrade.RequestPlaceOrder(orderParameters, GetAllocationParameters(),
				_orderLegs.Select(leg => leg.SubTradeLogic.CreateOrderLegParameters()));
		}

		/// <summary>
		/// Reacts to property changes of any leg. Direction, price, ratio and order-price changes
		/// can re-suggest the combined price, with a forced update only for direction, order price
		/// and ratio. Instrument changes clear the leg's cached Greeks before recalculating, so
		/// stale values from the previous instrument are not summed.
		/// </summary>
		private void LegPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			switch (propertyChangedEventArgs.PropertyName)
			{
				case PropertyNameBuySell:
					DetermineBuySellIndicator();
					TrySetOrderPrice(true);
					OnPropertyChanged(PropertyNameOrderAsk);
					OnPropertyChanged(PropertyNameOrderBid);
					OnPropertyChanged(PropertyNameOrderMid);
					CalculateAllGreeks();
					break;
				case "AskPrice":
					TrySetOrderPrice(false);
					OnPropertyChanged(PropertyNameOrderAsk);
					break;
				case "BidPrice":
					TrySetOrderPrice(false);
					OnPropertyChanged(PropertyNameOrderBid);
					break;
				case "MidPrice":
					OnPropertyChanged(PropertyNameOrderMid);
					break;
				case PropertyNameOrderPrice:
					TrySetOrderPrice(true);
					break;
				case "Ratio":
					ProvideAdditionalValidationForOrderLegs();
					TrySetOrderPrice(true);
					break;
				case "InstrumentData":
					ResetGreeks(sender as IOrderLegSubTradeLogic);
					CalculateAllGreeks();
					ProvideAdditionalValidationForOrderLegs();
					DetermineBuySellIndicator();
					OnPropertyChanged(PropertyNameMaxOrderAmount);
					break;
			}
		}

		private void MultiLegOrderTradeOnInvalidInstrument(object sender, RejectedEventArgs e)
		{
		}

		private void MultiLegOrderTradeOnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs connectionStateChangedEventArgs)
		{
		}

		private void MultiLegOrderTradeOnRequestPlaceOrderRejected(object sender, RequestPlaceOrderRejectedEventArgs e)
		{
			PlaceOrderRejected.SafeInvoke(this, new EventArgs<RejectReason>(e.Reason));
		}

		private void MultiLegOrderTrade_RequestChangeOrderRejected(object sender, RequestChangeOrderRejectedEventArgs e)
		{
			ChangeOrderRejected.SafeInvoke(this, new EventArgs<RejectReason>(e.Reason));
		}

		private void MultiLegOrderTradeOnOrderPlaced(object sender, OrderPlacedEventArgs e)
		{
			OrderPlaced.SafeInvoke(this, new EventArgs());
		}

		/// <summary>
		/// Hides the base property with a read-only version, so outside code cannot change the
		/// relation fixed to MultiLeg in the constructor.
		/// </summary>
		public new OpenOrderRelation OrderRelation
		{
			get { return base.OrderRelation; }
		}

		public override double MaxOrderAmount
		{
			get
			{
				if (!_orderLegs.Any())
				{
					return base.MaxOrderAmount;
				}
				// The combined limit is the smallest leg maximum divided by its ratio, e.g. maxima
				// 100 at ratio 1 and 150 at ratio 2 give min(100, 75) = 75.
				return _orderLegs.Min(o => o.SubTradeLogic.InstrumentData.MaximumOrderSize / o.SubTradeLogic.Ratio);
			}
			set { base.MaxOrderAmount = value; }
		}
		#endregion

		#region Implementation of abstract methods inherited from TradeLogic

		protected override void DoValidateOrderPrice(double orderPrice)
		{
			// Only NaN and infinite prices are rejected here.
			if (double.IsNaN(orderPrice) || double.IsInfinity(orderPrice))
			{
				throw new ArgumentException(Strings.ErrorValueIsInvalid, nameof(orderPrice));
			}
		}

		protected override void DoValidateOrderDuration(OrderDuration orderDuration)
		{
		}

		protected override void DoValidateOrderType(OrderType orderType)
		{
		}

		protected override void DoValidate(ValidationResult result)
		{
			var orderParameters = GetOrderParameters();
			// A single leg switches off the multi-leg support check, but the order is still
			// reported as an error below because at least two legs are needed.
			var additionalOptions = _orderLegs == null || _orderLegs.Count != 1 ? OrderValidationOptions.EnableMlo : OrderValidationOptions.DisableMultiLegOrderSupportCheck;//EnableMlo cannot be used with empty instrument because some OrderValidationOptions will fail - see ValidateEntityId
			var validationOptions = CreateDefaultOrderValidationOptions(additionalOptions, TrailingStopMode);
			ValidateOrder(orderParameters, validationOptions, result, null, null);

			if (_orderLegs.Count == 1)
			{
				result.AddEntry(ValidationStatus.Error, "", Strings.ValidationErrorOrderLegsTooFew);
			}
		}

		public override OrderValidationData GetOrderValidationData()
		{
			return new OrderValidationData
			{
				InstrumentTypeCallback = IsSupportedInstrumentType,
				IsTradingEnabled = IsTradingEnabled,
				AmountValueFormat = AmountValueFormat,
				MaxAmount = MaxAmount,
				MaxOrderAmount = MaxOrderAmount,
				PriceToContractFactor = PriceToContractFactorInternal,
				TickSize = DefaultTickSize,
				MaxInMarket = MaxInMarket,
				MaxFromMarket = MaxFromMarket,
				SupportedOrderTypes = SupportedOrderTypes,
				SupportedOrderDurations = SupportedOrderDurations,
				NetPosition = NetPosition,
				EntryOrderInfo = RelatedOrderInfo.None,
				AllocationKey = AllocationKey,
				PositionBuildUp = PositionBuildUp,
				Account = AccountObject,
				Instrument = GetValidationInstrument(),
				IsTradeDataValid = IsTradeDataValid,
				LastTradeRejectReasonErrorText = LastTradeRejectReasonErrorText,
				LastTradeRejectReasonError = LastTradeRejectReasonError,
				AllocatedAccounts = AllocatedAccounts,
				AllowDecimalAmount = AllowDecimalAmount,
				ClientProductAreaList = Connection?.ClientProductAreaList
			};
		}

		/// <summary>
		/// Registers the combined order with the trade service only when an account is set, the
		/// amount is not negative, at least one leg exists and every leg has a valid, supported,
		/// non option-root instrument. In every other case, or when the service refuses, the
		/// service is told there is no instrument and false is returned.
		/// </summary>
		protected internal override bool DoSetInstrument()
		{
			var result = false;
			// The tick-size instrument is refreshed from the current legs before the instrument is
			// set, using price 0.
			SetOrderTickSize(0);

			if (!string.IsNullOrEmpty(Account) && Amount >= 0 && _orderLegs != null && _orderLegs.Any() &&
					_orderLegs.All(leg => leg.SubTradeLogic.InstrumentData != null && leg.SubTradeLogic.InstrumentData.IsValid &&
						IsSupportedInstrumentType(leg.SubTradeLogic.InstrumentData.Type) && !leg.SubTradeLogic.InstrumentData.IsOptionRoot))
			{
				result = _multiLegOrderTrade.SetOrderInstrument(Account,  GetOrderParameters(), GetAllocationParameters(),
					_orderLegs.Select(leg => leg.SubTradeLogic.CreateOrderLegParameters()));
			}

			if (!result)
			{
				_multiLegOrderTrade.SetNoInstrument();
			}

			return result;
		}
		#endregion

		#region Support for inherited abstract properties

		public override bool IsSupportedInstrumentType(InstrumentTypes type)
		{
			// Returns true if the type shares any flag with the same set that
			// SupportedInstrumentTypes reports.
			return (type & (InstrumentTypes.CFDOption | InstrumentTypes.FxOption | InstrumentTypesGroups.ListedStock)) != 0;
		}

		protected override void OnAmountChanged(bool convertValues)
		{
			try
			{
				// BeginChanges and EndChanges are paired through finally so a throw in the base
				// handler cannot leave change batching open.
				BeginChanges();
				base.OnAmountChanged(convertValues);
				OnPropertyChanged(PropertyNameMaxOrderAmount);
			}
			finally
			{
				EndChanges();
			}
		}

		protected override void OnOrderPriceChanged()
		{
			try
			{
				BeginChanges();
				base.OnOrderPriceChanged();

				// Clearing the combined price to NaN or auto-suggest also resets every leg's price
				// to auto-suggest.
				if (PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice))
				{
					foreach (var orderLeg in _orderLegs)
					{
						orderLeg.SubTradeLogic.OrderPrice = PriceHelper.AutoSuggestPriceValue;
					}
				}
			}
			finally
			{
				EndChanges();
			}
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			// Revalidates before notifying, so listeners of IsTradingEnabled see a result that
			// already reflects the new state.
			if (propertyName == PropertyNameIsTradingEnabled)
			{
				Validate();
			}

			base.OnPropertyChanged(propertyName);
		}

		protected override Actions OnBuySellChangedActions
		{
			get
			{
				return Actions.BasicPropertyActions;
			}
		}

		protected override TradeValidator CreateValidator()
		{
			return MultiLegOrderTradeValidator;
		}

		public override double OrderPrice
		{
			get
			{
				return base.OrderPrice;
			}
			set
			{
				base.OrderPrice = value;
				// The tick-size instrument follows the price, because leg tick sizes can depend on
				// the price level.
				SetOrderTickSize(base.OrderPrice);
			}
		}

		#endregion
		#region Other private methods

		/// <summary>
		/// Sets the combined direction from the leg that the defining-leg comparer sorts first,
		/// passing each leg's list position as its original sort index. It writes base.BuySell so
		/// the override's leg flipping is skipped.
		/// </summary>
		private void DetermineBuySellIndicator()
		{
			try
			{
				var buySell = BuySell != BuySellType.None ? BuySell : BuySellType.Buy;
				//if has legs, then:
				//  sort legs by (defining leg priority), 
				//     take the first as defining leg
				//     take its buy sell

				BeginChanges();

				var facades = new List<IInstrumentLeg>();
				for (int i = 0; i < _orderLegs.Count; i++)
				{
					facades.Add(new OrderLegFacade(_orderLegs[i].SubTradeLogic, i));
				}
				facades.Sort(s_definingLegComparer);
				base.BuySell = facades.Count > 0 ? facades[0].BuySell : buySell;
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Attaches leg-level errors: a Uic shared with another leg, and ratios that are all equal
		/// and above 1. Ratios 2 and 2 flag both legs, while 1 and 1 or 2 and 1 do not. Each call
		/// replaces the previous result.
		/// </summary>
		private void ProvideAdditionalValidationForOrderLegs()
		{
			foreach (var leg in _orderLegs)
			{
				var result = new ValidationResult();
				if (_orderLegs.Any(l => l != leg && l.SubTradeLogic.InstrumentData.Uic == leg.SubTradeLogic.InstrumentData.Uic))
				{
					result.AddEntry(ValidationStatus.Error, "InstrumentData", Strings.ValidationErrorOrderLegsMustHaveUniqueUic);
				}

				if (leg.SubTradeLogic.Ratio > 1 && _orderLegs.All(l => l.SubTradeLogic.Ratio == leg.SubTradeLogic.Ratio))
				{
					result.AddEntry(ValidationStatus.Error, "InstrumentData", Strings.ValidationErrorOrderLegsMustHaveValidRatios);
				}

				leg.SubTradeLogic.AdditionalValidation = result;
			}
		}

		/// <summary>
		/// Without legs the order's own instrument is used; otherwise the first leg's instrument,
		/// or its option root from the instrument cache when that leg is an option.
		/// </summary>
		private InstrumentData GetValidationInstrument()
		{
			if (!_orderLegs.Any())
			{
				return Instrument;
			}

			var firstleg = _orderLegs[0].SubTradeLogic.InstrumentData;
			if (!firstleg.IsOption)
			{
				return firstleg;
			}

			return ServiceProvider.GetService<IInstrumentCache>().GetOptionRoot(firstleg.OptionRootId, firstleg.InstrumentTypes);
		}

		private void TrySetOrderPrice(bool forcedUpdate)
		{
			// Proceeds for a forced update while no order is linked, or whenever a real suggestion
			// exists and the current price is still NaN or auto-suggest. This keeps an edited
			// linked order from being overwritten by forced updates.
			if ((LinkId == 0 && forcedUpdate) || (!PriceHelper.IsNaNOrAutoSuggestPriceValue(_orderPriceSuggestion.Value) && PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice)))
			{
				if (double.IsNaN(_orderPriceSuggestion.Value) || !HasValidPriceSuggestion())
				{
					// Falls back to auto-suggest when the suggestion is NaN or its price type is
					// not one of the four usable types.
					OrderPrice = PriceHelper.AutoSuggestPriceValue;
				}
				else
				{
					var tickSize = MultiLegOrderTradeValidator.GetTickSize(_orderPriceSuggestion.Value, TickSizeType.Undefined);
					OrderPrice = Rounding.RoundPriceToTickSize(_orderPriceSuggestion.Value, tickSize);
				}
				Validate();
			}
		}

		private bool HasValidPriceSuggestion()
		{
			return
				_orderPriceSuggestion.PriceType == PriceType.Indicative ||
					_orderPriceSuggestion.PriceType == PriceType.Tradable ||
					_orderPriceSuggestion.PriceType == PriceType.Level1 ||
					_orderPriceSuggestion.PriceType == PriceType.Quote;
		}

		/// <summary>
		/// Approval only runs when the ConfirmAllTrades flag is set, a handler is attached and the
		/// order differs from Original; otherwise OK is returned and the caller sends the order at
		/// once. After the handler, Cancel wins over everything, an approval done during the
		/// handler gives Done, a pending flag gives Pending, and anything else disables the helper
		/// and cancels.
		/// </summary>
		private OrderApprovalResult OnApproveOrders(OrderParameters orderParameters)
		{
			var result = OrderApprovalResult.OK;
			if ((TradingSafetySettings & TradingSafetyFlags.ConfirmAllTrades) != 0)
			{
				var handler = ApproveOrder;
				if (handler != null)
				{
					MultiLegOrderApprovalData orderApprovalData;
					var isApprovalNeeded = GetApprovalInfo(orderParameters, out orderApprovalData);
					if (isApprovalNeeded)
					{
						var helper = new MLOApprovalHelper(this, orderParameters);
						var e = new ApproveMultiLegOrderEventArgs(helper, Account,
							ClientStation.Shell.Instruments.GetOptionRoot(_orderLegs.First().SubTradeLogic.InstrumentData), orderApprovalData, null, AllocationKey, PositionBuildUp);
						handler(this, e);

						if (e.Cancel)
						{
							result = OrderApprovalResult.Cancel;
							if (helper.IsApproved)
							{
								// Cancelling after the helper has already sent the order is
								// treated as an error because the request cannot be taken back.
								throw new InvalidOperationException("Cannot cancel order approval which is already completed.");
							}
						}
						else if (helper.IsApproved)
						{
							result = OrderApprovalResult.Done;
						}
						else if (e.Pending)
						{
							result = OrderApprovalResult.Pending;
						}
						else
						{
							helper.Disable();
							result = OrderApprovalResult.Cancel;
						}
					}
				}
			}

			return result;
		}

		private bool GetApprovalInfo(OrderParameters orderParameters, out MultiLegOrderApprovalData orderApprovalData)
		{
			var legs = new List<IStrategyLeg>();
			for (int index = 0; index < _orderLegs.Count(); index++)
			{
				var olp = _orderLegs[index].SubTradeLogic.CreateOrderLegParameters();
				// Leg amounts are cast to int for the strategy leg, so any fractional part is
				// dropped.
				var leg = new StrategyLeg(index, _orderLegs[index].SubTradeLogic.InstrumentData.Uic, _orderLegs[index].SubTradeLogic.InstrumentData.Symbol,
					_orderLegs[index].SubTradeLogic.InstrumentData.InstrumentTypes,
					(int)olp.ExtendedOrderParameters.OrderParameters.Amount, olp.ExtendedOrderParameters.OrderParameters.BuySell,
					olp.ExtendedOrderParameters.OrderParameters.OpenClose, _orderLegs[index].SubTradeLogic.OrderId);
				legs.Add(leg);
			}

			orderApprovalData = new MultiLegOrderApprovalData(new OrderTradeData(orderParameters, GetOrderTradeInfo(),
				Original != null ? Original.OrderInfo : null), legs);

			// Approval is needed for a new order or when any of amount, price, type or duration
			// differs from the original order.
			return (Original == null || Original.OrderInfo == null) || Original.OrderInfo.OrderParameters.Amount != orderApprovalData.Order.OrderParameters.Amount ||
				Original.OrderInfo.OrderParameters.OrderPrice != orderApprovalData.Order.OrderParameters.OrderPrice ||
				Original.OrderInfo.OrderParameters.OrderType != orderApprovalData.Order.OrderParameters.OrderType ||
				Original.OrderInfo.OrderParameters.OrderDuration != orderApprovalData.Order.OrderParameters.OrderDuration;
		}

		private OrderTradeInfo GetOrderTradeInfo()
		{
			var oti = new OrderTradeInfo
			{
				IsDma = false,
				Cost = _orderLegs.Sum(l => l.SubTradeLogic.Cost)
			};
			return oti;
		}

		private void Leg_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
		{
			// Only the five Greek fields are cached per leg, and only those that arrived are
			// recalculated.
			var logic = _orderLegs.FirstOrDefault(o => o.SubTradeLogic == sender);
			if (logic != null)
			{
				var fields = new List<TradeFeedField>();
				foreach (var v in e.UpdatedFields)
				{
					if (v.Field == TradeFeedField.Delta || v.Field == TradeFeedField.Gamma || v.Field == TradeFeedField.Theta || v.Field == TradeFeedField.Vega ||
							v.Field == TradeFeedField.Rho)
					{
						fields.Add(v.Field);
						logic.SetData(v.Field, v.Value);
					}
				}

				if (fields.Count > 0)
				{
					CalculateGreek(fields.ToArray());
				}
			}
		}

		private void CalculateAllGreeks()
		{
			var list = new List<TradeFeedField> { TradeFeedField.Delta, TradeFeedField.Gamma, TradeFeedField.Rho, TradeFeedField.Vega, TradeFeedField.Theta };
			CalculateGreek(list);
		}

		/// <summary>
		/// For each field the legs' values times ratio are added for buy legs and subtracted for
		/// sell legs. E.g. buy delta 0.5 ratio 1 and sell delta 0.3 ratio 2 give 0.5 - 0.6 = -0.1.
		/// The result is NaN with no legs, or when any leg is not an option, has base Uic -1, or
		/// has a base different from the first leg's.
		/// </summary>
		private void CalculateGreek(IList<TradeFeedField> fields)
		{
			var result = new List<FeedData>();
			var sums = new Dictionary<TradeFeedField, double>();
			foreach (var field in fields)
			{
				var oneBase = -1;
				sums[field] = _orderLegs.Count == 0 ? double.NaN : 0D;
				foreach (var logic in _orderLegs)
				{
					if (oneBase == -1)
					{
						oneBase = logic.SubTradeLogic.InstrumentData.BaseInstrumentUic;
					}

					if (!logic.SubTradeLogic.InstrumentData.IsOption || logic.SubTradeLogic.InstrumentData.BaseInstrumentUic == -1 || logic.SubTradeLogic.InstrumentData.BaseInstrumentUic != oneBase)
					{
						sums[field] = double.NaN;
						break;
					}

					double value;
					// A Greek that has not arrived yet reads as NaN, which makes the whole sum
					// NaN.
					logic.GetData(field, out value);
					var value2 = logic.SubTradeLogic.Ratio * value;
					if (logic.SubTradeLogic.BuySell.BuySell == BuySellType.Sell)
					{
						sums[field] = sums[field] - value2;
					}
					else
					{
						sums[field] = sums[field] + value2;
					}
				}

				result.Add(new FeedData(field, sums[field]));
			}

			OnTradeFeedUpdated(result);
		}

		private void ResetGreeks(IOrderLegSubTradeLogic orderLegSubTradeLogic)
		{
			var logic = _orderLegs.FirstOrDefault(o => o.SubTradeLogic == orderLegSubTradeLogic);
			ResetGreeks(logic);
		}

		private void ResetGreeks(IOrderLeg leg)
		{
			if (leg == null)
			{
				return;
			}

			var fields = new List<TradeFeedField> { TradeFeedField.Delta, TradeFeedField.Gamma, TradeFeedField.Rho, TradeFeedField.Vega, TradeFeedField.Theta };
			foreach (var field in fields)
			{
				leg.ResetData(field);
			}
		}

		/// <summary>
		/// Picks the leg instrument with the smallest order-entry tick size at the given price,
		/// defaulting to the first leg, and stores it on the validator, which raises its property
		/// change. With no legs, null is stored.
		/// </summary>
		private void SetOrderTickSize(double price = 0)
		{
			var minimalTickSize = double.NaN;
			InstrumentData tickInstrumentData = null;
			if (_orderLegs != null && _orderLegs.Count > 0)
			{
				tickInstrumentData = _orderLegs[0].SubTradeLogic.InstrumentData;
				foreach (var leg in _orderLegs)
				{
					var tickSizeCandidate = leg.SubTradeLogic.InstrumentData.GetTickSize(price, TickSizeType.OrderEntry);
					if ((double.IsNaN(minimalTickSize) || tickSizeCandidate < minimalTickSize))
					{
						minimalTickSize = tickSizeCandidate;
						tickInstrumentData = leg.SubTradeLogic.InstrumentData;
					}
				}
			}

			OrderTickSizeInstrument = tickInstrumentData;
		}

		#endregion

		/// <summary>
		/// Approval handle passed to the approval event; approving it sends the order through the
		/// owner's BeginExecuteOrders with the parameters captured at creation.
		/// </summary>
		private class MLOApprovalHelper : OrderApprovalBase
		{
			private readonly MultiLegOrderTradeLogic _owner;

			private readonly OrderParameters _orderParameters;

			public MLOApprovalHelper(MultiLegOrderTradeLogic owner, OrderParameters orderParameters)
			{
				_owner = owner;
				_orderParameters = orderParameters;
			}

			public override bool CanApprove
			{
				get { return !IsApproved && !IsDisabled && _owner != null && _owner.CanPlaceOrder; }
			}

			public override void Approve()
			{
				if (!CanApprove)
				{
					return;
				}

				if (!IsApproved)
				{
					// After a successful send the helper stops listening to the owner, since no
					// further refresh is needed.
					IsApproved = _owner.BeginExecuteOrders(_orderParameters);

					if (IsApproved)
					{
						Unsubscribe();
					}
				}
			}

			protected override void Subscribe()
			{
				// Unsubscribing first keeps the handler from being attached twice when Subscribe
				// is called repeatedly.
				Unsubscribe();
				if (_owner != null)
				{
					_owner.PropertyChanged += OwnerPropertyChanged;
				}
			}

			private void OwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				OnRefresh();
			}

			protected override void Unsubscribe()
			{
				if (_owner != null)
				{
					_owner.PropertyChanged -= OwnerPropertyChanged;
				}
			}
		}

		/// <summary>
		/// Adapts a leg to IInstrumentLeg so the defining-leg comparer can sort legs by direction,
		/// instrument and original position.
		/// </summary>
		private class OrderLegFacade : IInstrumentLeg
		{
			private readonly IOrderLegSubTradeLogic _subTradeLogic;

			public OrderLegFacade(IOrderLegSubTradeLogic subTradeLogic, int sortIndex = 0)
			{
				if (subTradeLogic == null)
				{
					throw new ArgumentNullException(nameof(subTradeLogic));
				}

				_subTradeLogic = subTradeLogic;
				OriginalSortIndex = sortIndex;
			}

			public BuySellType BuySell
			{
				get { return _subTradeLogic.BuySell.BuySell; }
			}

			public InstrumentData InstrumentData
			{
				get { return _subTradeLogic.InstrumentData; }
			}

			public int OriginalSortIndex { get; private set; }
		}

		private class OrderLeg : IOrderLeg
		{
			/// <summary>
			/// Greek values received from the leg's feed, keyed by field; absent keys mean no value
			/// yet.
			/// </summary>
			private Dictionary<TradeFeedField, double> _list = new Dictionary<TradeFeedField, double>();

			public OrderLeg(IOrderLegSubTradeLogic tradeLogic)
			{
				SubTradeLogic = tradeLogic;
			}

			public IOrderLegSubTradeLogic SubTradeLogic { get; private set; }

			/// <summary>
			/// Returns false and yields defaultValue, NaN unless given, when the field has no
			/// stored value.
			/// </summary>
			public bool GetData(TradeFeedField field, out double value, double defaultValue = double.NaN)
			{
				var b = _list.TryGetValue(field, out value);
				if (!b)
				{
					value = defaultValue;
				}
				return b;
			}

			public void ResetData(TradeFeedField field)
			{
				_list.Remove(field);
			}

			/// <summary>
			/// Adds the value for a new field or overwrites the stored one.
			/// </summary>
			public void SetData(TradeFeedField field, double value)
			{
				double val;
				if (!_list.TryGetValue(field, out val))
				{
					_list.Add(field, value);
				}
				else
				{
					_list[field] = value;
				}
			}
		}

		private interface IOrderLeg
		{
			IOrderLegSubTradeLogic SubTradeLogic { get; }
			bool GetData(TradeFeedField field, out double value, double defaultValue = double.NaN);
			void ResetData(TradeFeedField field);
			void SetData(TradeFeedField field, double value);
		}
	}
}
