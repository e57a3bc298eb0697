/*
 * Adapts the shared trade logic to options, expiries and warrants by wrapping an IOptionTrade
 * taken from the service provider. Events from that trade object fill the dealer bid and ask,
 * boxed price, commission and delayed-price flag. Validation, suggested prices and quick-trade
 * order building all read these values. A NetOrdersAlerter subscription, tied to the current
 * instrument and account, supplies NetOrders. Changes to net orders, net position or instrument
 * rebuild the list of buy/sell and open/close pairs that pass validation. Place, change and cancel
 * requests go through the trade object and set IsTradePending, which placed, canceled or rejected
 * events clear again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation
{
	public class ContractOptionsTradeLogic : TradeLogic
	{
		public const string PropertyNameSupportedOrderBuySellTypes = "SupportedOrderBuySellTypes";
		public const string PropertyNameNetOrders = "NetOrders";

		/// <summary>
		/// SupportedInstrumentTypes and CreateValidator both use this value, so the two stay in
		/// agreement.
		/// </summary>
		public const InstrumentTypes SupportedInstrumentTypesFilter = InstrumentTypes.Expiry | InstrumentTypes.Option | InstrumentTypes.Warrant;

		/// <summary>
		/// Owned by this instance: Dispose removes its handlers, disposes it and sets it to null.
		/// </summary>
		private IOptionTrade _optionTrade;

		/// <summary>
		/// Replaced as a whole by UpdateSupportedOrderBuySellTypes and never edited in place;
		/// starts empty until the first update.
		/// </summary>
		private List<OrderBuySellType> _supportedOrderBuySellTypes = new List<OrderBuySellType>();

		private Netting.NetOrders _netOrders;

		// Price
		private double _dealerBid;
		private double _dealerAsk;
		/// <summary>
		/// Keeps the last non-NaN boxed price from price updates; while it is NaN,
		/// GetTradeDataValid reports false.
		/// </summary>
		private double _boxedPrice;

		/// <summary>
		/// Stays false until a PriceDelay feed field arrives; until then HasValidPrice and
		/// CanAdvancedOrderTrade return false. ResetTradeData sets it back to false.
		/// </summary>
		private bool _delayedPricesFlagReceived = false;

		/// <summary>
		/// Feed fields subscribed on every DoSetInstrument call; only the price delay field is
		/// needed here.
		/// </summary>
		private static readonly TradeFeedField[] s_tradeFeedFields = new[] {
			Mits2.Communication.TradeFeedField.PriceDelay };

		public ContractOptionsTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke control)
			: base(serviceProvider, control)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");

			SupportsMaxSlippage = false;

			// The trade object must be obtained before SetupEventHandelers, because that method
			// attaches handlers to it.
			_optionTrade = serviceProvider.GetService<IOptionTrade>();

			SetupEventHandelers();

			NetOrdersAlerter = new NetOrdersAlerter(serviceProvider, true);
			// Alerter events are detached again in Dispose before the alerter itself is disposed.
			NetOrdersAlerter.SomethingChanged += NetOrdersAlerterSomethingChanged;
			NetOrdersAlerter.UserError += NetOrdersAlerterUserError;
		}

		/// <summary>
		/// The alerter is released before base.Dispose and the trade object after it. In each case
		/// handlers are detached before disposal and the reference is nulled, so the null checks
		/// skip the work on a repeated call.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && !IsDisposed)
			{
				if (NetOrdersAlerter != null)
				{
					NetOrdersAlerter.SomethingChanged -= NetOrdersAlerterSomethingChanged;
					NetOrdersAlerter.UserError -= NetOrdersAlerterUserError;

					NetOrdersAlerter.Dispose();
					NetOrdersAlerter = null;
				}
			}

			base.Dispose(disposing);

			if (disposing && !IsDisposed)
			{
				if (_optionTrade != null)
				{
					RemoveEventHandelers();
					_optionTrade.Dispose();
					_optionTrade = null;
				}
			}
		}

		/// <summary>
		/// Market depth is not offered for these instruments: no bid or ask info, and the setter
		/// below ignores any value.
		/// </summary>
		public override bool IsMarketDepthSupported
		{
			get { return false; }
		}

		public override MarketInfo BidInfo
		{
			get { return null; }
		}

		public override MarketInfo AskInfo
		{
			get { return null; }
		}

		public override bool EnableMarketDepth
		{
			get { return false; }
			set { }
		}

	#region Public, just contract

		/// <summary>
		/// The comparison is by reference, so assigning the same object again raises no
		/// notifications. DoSetInstrument assigns null to clear net orders that belong to a
		/// previous instrument.
		/// </summary>
		public Netting.NetOrders NetOrders
		{
			get { return _netOrders; }
			set
			{
				if (_netOrders != value)
				{
					_netOrders = value;
					OnNetOrdersChanged();
				}
			}
		}
		
		/// <summary>
		/// Wraps the steps in BeginChanges/EndChanges so the type list update, validation and
		/// property notification count as one change set. The finally block ends the batch even if
		/// validation throws.
		/// </summary>
		protected virtual void OnNetOrdersChanged()
		{
			try
			{
				BeginChanges();

				UpdateSupportedOrderBuySellTypes();

				Validate();

				OnPropertyChanged(PropertyNameNetOrders);
			}
			finally
			{
				EndChanges();
			}

		}


		/// <summary>
		/// DelayedPrices becomes true only when the field is valid and its value is above zero; a
		/// value of 0 or an invalid field gives false. Setting the received flag and then running
		/// the price update actions lets price validity and quick-trade state be evaluated again.
		/// </summary>
		private void OptionTrade_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs eventArgs)
		{
			FeedData feedData;

			if (eventArgs.GetFieldData(Mits2.Communication.TradeFeedField.PriceDelay, out feedData))
			{
				DelayedPrices = feedData.IsValid && feedData.Value > 0;
				_delayedPricesFlagReceived = true;

				PerformActions(Actions.AllPriceUpdateActions);
			}
		}

		/// <summary>
		/// The net position decides which open/close combinations validate, so the supported list
		/// and validation are refreshed after the base handling.
		/// </summary>
		protected override void OnNetPositionChanged()
		{
			base.OnNetPositionChanged();

			UpdateSupportedOrderBuySellTypes();

			Validate();
		}

		/// <summary>
		/// The alerter can report data that matches none of this logic's instrument and account;
		/// only data that NetOrdersMatches accepts for the current Instrument and Account is
		/// applied.
		/// </summary>
		private void NetOrdersAlerterSomethingChanged(object sender, InstrumentAlerterEventArgs<NetOrdersDetails, InstrumentContract> e)
		{
			if ((e.Data != null) && Netting.NetOrdersAlerter.NetOrdersMatches(e.Data, Instrument, null, Account))
				NetOrders = e.Data.NetOrders;
		}

		private void NetOrdersAlerterUserError(object sender, ErrorMessageEventArgs e)
		{
			OnUserMessage(e.Message, MessageType.Error);
		}

		/// <summary>
		/// Set from the CommissionIfFilled value of each price update; ResetTradeData sets it to 0.
		/// </summary>
		public double CostIfFilled
		{
			get;
			private set;
		}

		/// <summary>
		/// Passed unchanged into the validation data built by GetOrderValidationData.
		/// </summary>
		public bool IsClosePositionOrder
		{
			get;
			set;
		}

		/// <summary>
		/// Overrides base property to return <see cref="Mits2.Communication.OpenCloseType.Close"/> if <see cref="TradeMode"/> equals <see cref="TradeMode.Advanced"/>,  otherwise same as <see cref="TradeLogic.OpenClose"/>.
		/// </summary>
		public override OpenCloseType OpenClose
		{
			get
			{
				return (TradeMode == TradeMode.Advanced) ? OpenCloseType.Close : base.OpenClose;
			}

			set
			{
				// The setter always stores the value in the base, so it takes effect again once
				// TradeMode leaves Advanced.
				base.OpenClose = value;
			}
		}

		public double BoxedPrice
		{
			get { return _boxedPrice; }
		}

		/// <summary>
		/// The setter compares the old and new lists with Algorithms.ArrayEquals and raises
		/// PropertyChanged only when that reports a difference.
		/// </summary>
		public List<OrderBuySellType> SupportedOrderBuySellTypes
		{
			get { return _supportedOrderBuySellTypes; }
			private set
			{
				if (!Algorithms.ArrayEquals(_supportedOrderBuySellTypes, value))
				{
					_supportedOrderBuySellTypes = value;
					OnPropertyChanged(PropertyNameSupportedOrderBuySellTypes);
				}
			}
		}

		/// <summary>
		/// Called after instrument, net position and net orders changes. The List constructor
		/// enumerates the lazy filter at once, so the snapshot reflects the state at this moment.
		/// </summary>
		private void UpdateSupportedOrderBuySellTypes()
		{
			SupportedOrderBuySellTypes = new List<OrderBuySellType>(FilterBuySellTypes(OrderBuySellType.SupportedContractOptionsBuySellTypes));
		}

		/// <summary>
		/// Tests each candidate as a one-lot order against the potential net position, using the
		/// current net position and net orders. One validator and one data object serve all
		/// candidates. A type whose order gets an Error status is dropped; one that only gets a
		/// warning is kept.
		/// </summary>
		private IEnumerable<OrderBuySellType> FilterBuySellTypes(IEnumerable<OrderBuySellType> orderBuySellTypes)
		{
			var validator = new ContractOptionTradeValidator();
			var orderValidationData = new ContractOptionValidationData
			{
				Account = AccountObject,
				EntryOrderInfo = RelatedOrderInfo.None,
				OtherRelatedOrderInfo = RelatedOrderInfo.None,
				NetPosition = NetPosition, 
				NetOrders = NetOrders
			};

			foreach (var orderBuySellType in orderBuySellTypes)
			{
				var orderParameters = new OrderParameters
				{
					BuySell = orderBuySellType.BuySell,
					OpenClose = orderBuySellType.OpenClose,
					Amount = 1.0,
				};

				var validationResult = new ValidationResult(null, null);

				validator.ValidateOrderAgainstPotentialNetPosition(orderParameters, orderValidationData, false, validationResult);

				if (validationResult.Status != ValidationStatus.Error)
				{
					yield return orderBuySellType;
				}
			}
		}

		/// <summary>
		/// Sets both parts in one change batch, so validation and notifications never see a
		/// buy/sell value paired with a stale open/close value.
		/// </summary>
		public void UpdateBuySellOpenClose(OrderBuySellType orderBuySellType)
		{
			try
			{
				BeginChanges();

				BuySell = orderBuySellType.BuySell;
				OpenClose = orderBuySellType.OpenClose;
			}
			finally
			{
				EndChanges();
			}
		}

		#endregion // Public, just contract

	#region Public MarketData propperties

		/// <summary>
		/// Both properties return the same trade object, one typed for the base class and one typed
		/// as IOptionTrade.
		/// </summary>
		public override ITrade TradeObjectBase
		{
			get { return _optionTrade; }
		}

		public IOptionTrade TradeObject
		{
			get { return _optionTrade; }
		}

		#endregion // Public

		public override bool SkipMarketDistanceWithZeroPrice
		{
			get { return true; }
		}

		public override InstrumentTypes SupportedInstrumentTypes
		{
			get { return SupportedInstrumentTypesFilter; }
		}

		/// <summary>
		/// Accepts the three filter types plus the three option subtypes. Any value that matches no
		/// case label returns false, so a combined flag value passes only if it equals one of the
		/// listed constants.
		/// </summary>
		public override bool IsSupportedInstrumentType(InstrumentTypes type)
		{
			switch (type)
			{
				case InstrumentTypes.Expiry:
				case InstrumentTypes.Option:
				case InstrumentTypes.Warrant:
				// The exchange-traded option types Option stands for (InstrumentTypes.Option combines them).
				case InstrumentTypes.StockOptions:
				case InstrumentTypes.StockIndexOptions:
				case InstrumentTypes.FuturesOptions:
					return true;

				default:
					return false;
			}
		}

		public override double DealerBidPrice
		{
			get { return _dealerBid; }
		}

		public override double DealerAskPrice
		{
			get { return _dealerAsk; }
		}

		/// <summary>
		/// Resubscribes to the feed fields first. The trade object gets the instrument only with a
		/// non-empty account, a supported instrument type, a non-negative amount and a trade mode;
		/// the cast truncates Amount, so 2.7 is sent as 2. A skipped or failed set calls
		/// SetNoInstrument, so no earlier instrument stays active.
		/// </summary>
		protected internal override bool DoSetInstrument()
		{
			bool result = false;

			UpdateFieldSubscription(s_tradeFeedFields);

			if (!String.IsNullOrEmpty(Account) && (Instrument != null) && IsSupportedInstrumentType(Instrument.Type) && (Amount >= 0.0) && (TradeMode != TradeMode.None))
				result = _optionTrade.SetOrderInstrument(Account, Instrument, (int) Amount);

			if (!result)
				_optionTrade.SetNoInstrument();

			if (NetOrdersAlerter != null)
			{
				// The net orders subscription is rebuilt only when the contract or account differs
				// from the current single subscription. This subscription requires
				// Instrument.IsValid, while the order instrument above requires a supported type
				// instead.
				if (!NetOrdersAlerter.AlreadySingleSubscribedTo(GetInstrumentContract(), Account))
				{
					// Clear eventual previous quote:
					NetOrders = null;

					if (!String.IsNullOrEmpty(Account) && (Instrument != null) && Instrument.IsValid && (TradeMode != TradeMode.None))
						NetOrdersAlerter.SetSingleSubscription(GetInstrumentContract(), Account);
					else
						NetOrdersAlerter.ClearSubscriptions();
				}
			}
			else
			{
				NetOrders = null;
			}

			return result;
		}

		/// <summary>
		/// No side counts as priced until the delay flag has been received, whatever the base
		/// holds.
		/// </summary>
		public override bool HasValidPrice(MarketSide side)
		{
			if (!_delayedPricesFlagReceived)
				return false;

			return base.HasValidPrice(side);
		}

		#region INetOrdersAlerter

		/// <summary>
		/// Set in the constructor; it is null only after Dispose.
		/// </summary>
		public INetOrdersAlerter NetOrdersAlerter
		{
			get;
			private set;
		}

		#endregion // INetOrdersAlerter


	#region Validation

		protected override TradeValidator CreateValidator()
		{
			return TradeValidator.Create(SupportedInstrumentTypesFilter);
		}

		/// <summary>
		/// Adds the boxed price to the base market data. A null result from the base is returned
		/// unchanged.
		/// </summary>
		public override TradeValidationMarketData GetMarketData()
		{
			TradeValidationMarketData result = base.GetMarketData();

			if (result != null)
			{
				result.BoxedPrice = _boxedPrice;
			}

			return result;
		}

		/// <summary>
		/// With SupportsMaxSlippage false, as the constructor sets it, the options are None. If it
		/// is true, EnableMaxSlippage true gives ValidateMaxSlippage, and false gives
		/// ValidateMaxSlippage together with SkipMaxSlippageIfNoPrice.
		/// </summary>
		protected override TradeValidationData GetTradeValidationData()
		{
			var result = GetOrderValidationData();
			result.TradeValidationOptions = SupportsMaxSlippage ? EnableMaxSlippage ?
				TradeValidationOptions.ValidateMaxSlippage
				: TradeValidationOptions.ValidateMaxSlippage | TradeValidationOptions.SkipMaxSlippageIfNoPrice
				: TradeValidationOptions.None;
			return result;
		}


		/// <summary>
		/// Builds a new data object on each call. The reject reason text is empty when the trade
		/// object reports RejectReason.NONE; otherwise it is taken from the connection.
		/// </summary>
		public override OrderValidationData GetOrderValidationData()
		{
			return new ContractOptionValidationData
			{
				InstrumentTypeCallback = IsSupportedInstrumentType,
				IsTradingEnabled = IsTradingEnabled,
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
				OtherRelatedOrderInfo = RelatedOrderInfo.None,

				AllocationKey = AllocationKey,
				Account = AccountObject,
				Instrument = Instrument,
				InstrumentRejectReason = TradeObject.InstrumentRejectReason == RejectReason.NONE ? string.Empty : Connection.GetRejectReasonText(TradeObject.InstrumentRejectReason),
				NetOrders = NetOrders,
				IsClosePositionOrder = IsClosePositionOrder,
				IsTradeDataValid = IsTradeDataValid,
				LastTradeRejectReasonErrorText = LastTradeRejectReasonErrorText,
				LastTradeRejectReasonError = LastTradeRejectReasonError,
				AllocatedAccounts = AllocatedAccounts,
				ClientProductAreaList = Connection?.ClientProductAreaList,
			};
		}

		/// <summary>
		/// With a related position, ClosePositionAmount is that position's amount, otherwise the
		/// order Amount. For example, a related position of 5 and an Amount of 2 give 5.
		/// </summary>
		protected override TradeParameters GetTradeParameters()
		{
			return new TradeParameters
			{
				Amount = Amount,
				ClosePositionId = ClosePositionId,
				ClosePositionAmount = (RelatedPosition != null) ? RelatedPosition.Amount : Amount,
				BuySell = BuySell,
				OpenClose = OpenClose,
			};
		}

		/// <summary>
		/// Open/close is taken from the parameters, not from the OpenClose property, which Advanced
		/// mode forces to Close. In Orders mode the value is OrderNominalValue; in other modes it
		/// is the nominal value for the order's side.
		/// </summary>
		protected override OrderTradeInfo GetOrderTradeInfo(OrderParameters orderParameters)
		{
			OrderTradeInfo orderTrade = base.GetOrderTradeInfo(orderParameters);

			orderTrade.OpenClose = orderParameters.OpenClose;

			if (TradeMode == TradeMode.Orders)
			{
				orderTrade.Cost = CostIfFilled;
				orderTrade.OrderValue = OrderNominalValue;
			}
			else
			{
				orderTrade.Cost = CostIfFilled;
				orderTrade.OrderValue = orderParameters.BuySell == BuySellType.Buy ? NominalValueBuy : NominalValueSell;
			}

			return orderTrade;
		}

	#endregion // Validation

	#region OnPropertyChanged

		/// <summary>
		/// The suggested order price depends on side and order type, so changes to buy/sell, order
		/// type and order price recompute it. Only a NaN or auto-suggest price, or a forced update,
		/// is overwritten.
		/// </summary>
		protected override void OnBuySellChanged()
		{
			base.OnBuySellChanged();

			UpdateSuggestedPrices();
		}

		/// <summary>
		/// In Orders mode, trade data and trade state events are added to the basic actions, so the
		/// order ticket refreshes on every side change.
		/// </summary>
		protected override Actions OnBuySellChangedActions
		{
			get
			{
				Actions result = Actions.BasicPropertyActions;

				if (TradeMode == TradeMode.Orders)
				{
					result |= Actions.RaiseTradeDataUpdated | Actions.RaiseTradeStateUpdated;
				}

				return result;
			}
		}

		protected override void OnOrderTypeChanged()
		{
			base.OnOrderTypeChanged();

			UpdateSuggestedPrices();
		}

		/// <summary>
		/// Order type changes use a narrower action set than BasicPropertyActions and also align
		/// the order duration with the new type.
		/// </summary>
		protected override Actions OnOrderTypeChangedActions
		{
			get
			{
				Actions result = Actions.OnPropertyChanged
					| Actions.Validate
					| Actions.SetOrderDurationToMatchOrderType;

				if (TradeMode == TradeMode.Orders)
				{
					result |= Actions.RaiseTradeDataUpdated | Actions.RaiseTradeStateUpdated;
				}

				return result;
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
				Actions result = Actions.BasicPropertyActions;

				if (TradeMode == TradeMode.Orders)
				{
					result |= Actions.RaiseTradeDataUpdated | Actions.RaiseTradeStateUpdated;
				}

				return result;
			}
		}

		/// <summary>
		/// A NaN or auto-suggest second price level is replaced by a stop-limit suggestion built
		/// from side, order price and instrument. This happens only when trade data is valid, and
		/// before the base handling sees the value.
		/// </summary>
		protected override void OnPriceLevel2Changed()
		{
			try
			{
				BeginChanges();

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

	#endregion // OnPropertyChanged

	#region Advanced mode (Quick trade)

		/// <summary>
		/// A quick-trade price exists only when prices are neither delayed nor modified, the trade
		/// maps to a market side, its order type is supported and that side's price type is Fixed.
		/// </summary>
		public override bool GetHasAdvancedOrderPrice(AdvancedTradeType trade)
		{
			if (DelayedPrices || ModifiedPrices)
				return false;

			MarketSide side = GetMarketSide(trade);

			if (side == MarketSide.None)
				return false;

			if (!IsSupportedOrderType(GetAdvancedTradeOrderType(trade)))
				return false;

			PriceType priceType = GetPriceType(side);

			return priceType == PriceType.Fixed;
		}

		/// <summary>
		/// The chain stops at the first failing condition. The price check and a full validation of
		/// the actual quick-trade order follow only if every condition holds. An Error status
		/// blocks the trade; warnings do not.
		/// </summary>
		public override bool CanAdvancedOrderTrade(AdvancedTradeType trade)
		{
			bool result = CanTrade
				&& (TradeMode == TradeMode.Advanced)
				&& GetHasAdvancedOrderPrice(trade)
				&& IsSupportedOrderType(GetAdvancedTradeOrderType(trade))
				&& !IsTradePending
				&& AllowAdvancedOrderTrade
				&& (IsQuickTradeManuallyEnabled || !EnableBefore(trade))
				&& (Amount > 0.0 && ValidationResult.Status != ValidationStatus.Error)
				&& ((AllocationKey == null) || CanAllocateOrderTrade())
				&& _delayedPricesFlagReceived
				;

			if (result)
			{
				result = IsPriceValidForAdvancedTradeOrder(trade);
			}

			if (result)
			{
				var orderParameters = GetAdvancedOrderTradeOrderParameters(trade);
				var orderValidationData = GetOrderValidationData();
				var tradeValidationMarketData = GetMarketData();
				var validationResult = new ValidationResult(null, null);

				// To get the current MaxSlippage
				Validator.ValidateOrder(orderParameters, tradeValidationMarketData, orderValidationData, ref validationResult);

				result = validationResult.Status != ValidationStatus.Error;
			}

			return result;
		}

		/// <summary>
		/// The duration type comes from the current OrderDuration; Unknown becomes FillOrKill if
		/// supported, else Today. If the chosen type is unsupported, the current OrderDuration is
		/// kept. Market trades use price 0 and Today; the other trades use dealer prices as limits
		/// (BuyOffer buys at the ask, SellBid sells at the bid). Open/close is always Close.
		/// </summary>
		public override OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade)
		{
			BuySellType buySellType;
			double orderPrice;
			OrderType orderType = OrderType.Limit;
			
			DurationType durationType = OrderDuration.Duration;

			if (durationType == DurationType.Unknown)
				durationType = IsSupportedOrderDuration(DurationType.FillOrKill) ? DurationType.FillOrKill : DurationType.Today;

			switch (trade)
			{
				case AdvancedTradeType.BuyOffer:
					buySellType = BuySellType.Buy;
					orderPrice = _dealerAsk;
					break;

				case AdvancedTradeType.JoinBid:
					buySellType = BuySellType.Buy;
					orderPrice = _dealerBid;
					break;

				case AdvancedTradeType.SellBid:
					buySellType = BuySellType.Sell;
					orderPrice = _dealerBid;
					break;

				case AdvancedTradeType.JoinOffer:
					buySellType = BuySellType.Sell;
					orderPrice = _dealerAsk;
					break;

				case AdvancedTradeType.BuyMarket:
					buySellType = BuySellType.Buy;
					orderType = OrderType.Market;
					durationType = DurationType.Today;
					orderPrice = 0;
					break;

				case AdvancedTradeType.SellMarket:
					buySellType = BuySellType.Sell;
					orderType = OrderType.Market;
					durationType = DurationType.Today;
					orderPrice = 0;
					break;

				case AdvancedTradeType.None:
					return null;

				default:
					throw new ArgumentException("Unknown AdvancedTradeType value", "trade");
			}

			bool useMaxSlippage = trade == AdvancedTradeType.BuyMaxSlippage || trade == AdvancedTradeType.SellMaxSlippage;

			return new OrderParameters
			{
				BuySell = buySellType,
				OpenClose = OpenCloseType.Close,
				Amount = Amount,
				OrderPrice = orderPrice,
				OrderType = orderType,
				OrderDuration = IsSupportedOrderDuration(durationType)
					? new OrderDuration(durationType, OrderDuration.ExpiryDate) 
					: OrderDuration,
				OrderRelation = OpenOrderRelation.None,
				ClosePositionId = ClosePositionId,
				MaxSlippage = useMaxSlippage ? MaxSlippage : Double.NaN,
				MaxSlippageFormat = useMaxSlippage ? MaxSlippageFormat : DistanceFormat.None,
				MaxSlippageValue = useMaxSlippage ? MaxSlippageValue : Double.NaN,
				BidPriceUsedForMaxSlippage = MarketBidPrice,
				AskPriceUsedForMaxSlippage = MarketAskPrice,
			};
		}

		/// <summary>
		/// JoinBid and JoinOffer are sent as join requests. Related order info carries only the
		/// related position's amount. A Done approval counts as success without sending anything;
		/// any result other than Approved or Done returns false.
		/// </summary>
		public override bool RequestAdvancedOrderTrade(AdvancedTradeType trade)
		{
			if (!CanAdvancedOrderTrade(trade))
				return false;

			bool join = (trade == AdvancedTradeType.JoinBid) || (trade == AdvancedTradeType.JoinOffer);

			var orderParameters = GetAdvancedOrderTradeOrderParameters(trade);
			var allocationParameters = GetAllocationParameters();

			bool result = false;

			RelatedOrderInfo relatedOrderInfo = (RelatedPosition != null) ? new RelatedOrderInfo(RelatedPosition.Amount, 0.0, 0.0, RelatedOrderStatus.None) : null;

			OrderApprovalResult approvalResult = OnApproveOrderTrade(orderParameters, allocationParameters, relatedOrderInfo, join, TradeMode == TradeMode.Advanced, trade);

			if (approvalResult == OrderApprovalResult.Approved)
			{
				result = DoRequestPlaceOrChangeOrder(orderParameters, allocationParameters, join, TradeMode == TradeMode.Advanced);
			}
			else if (approvalResult == OrderApprovalResult.Done)
			{
				result = true;
			}

			return result;
		}

	#endregion // Advanced mode (Quick trade)

		/// <summary>
		/// An OrderId of 0 means a new order is placed; any other id changes an existing order.
		/// After an accepted ticket placement, AllowAdvancedOrderTrade becomes false, so
		/// CanAdvancedOrderTrade rejects further quick trades until it is set again.
		/// </summary>
		protected override bool DoRequestPlaceOrChangeOrder(OrderParameters orderParameters, AllocationParameters allocationParameters, bool joinRequest, bool tradeTicketRequest)
		{
			bool requestResult;

			if (orderParameters.OrderId == 0)
			{
				requestResult = _optionTrade.RequestPlaceOrder(orderParameters, allocationParameters, joinRequest, tradeTicketRequest);

				if (tradeTicketRequest)
				{
					AllowAdvancedOrderTrade = !requestResult;
				}
			}
			else
			{
				requestResult = _optionTrade.RequestChangeOrder(Account, orderParameters);
			}

			// Pending mirrors request acceptance; the OrderPlaced, OrderCanceled and rejection
			// handlers set it back to false.
			IsTradePending = requestResult;
			OnTradeStateUpdated();

			return requestResult;
		}

		protected override bool DoRequestCancelOrder(string account, int orderId)
		{
			bool requestResult = _optionTrade.RequestCancelOrder(account, orderId, true);

			IsTradePending = requestResult;
			OnTradeStateUpdated();

			return requestResult;
		}

	#region Events and TradeData

		/// <summary>
		/// NaN prices make GetTradeDataValid false until a new boxed price arrives. The cleared
		/// delay flag keeps HasValidPrice false until the feed reports again.
		/// </summary>
		protected override void ResetTradeData()
		{
			CostIfFilled = 0;
			_dealerBid = Double.NaN;
			_dealerAsk = Double.NaN;
			_boxedPrice = Double.NaN;

			DelayedPrices = false;
			_delayedPricesFlagReceived = false;

			base.ResetTradeData();
		}

	#endregion // Events and TradeData

	#region Other

		public override bool GetTradeDataValid(MarketSide side)
		{
			return base.GetTradeDataValid(side) && !Double.IsNaN(_boxedPrice);
		}

		/// <summary>
		/// FigureSize is used as the price-to-contract factor, or 1.0 without an instrument. It is
		/// set before the supported types and base handling run, so they see the new factor.
		/// </summary>
		protected override void OnInstrumentChanged()
		{
			PriceToContractFactor = Instrument == null ? 1.0 : Instrument.FigureSize;

			UpdateSupportedOrderBuySellTypes();

			base.OnInstrumentChanged();
		}

		/// <summary>
		/// Lets callers request revalidation when trade properties outside this class change.
		/// </summary>
		public void DynamicTradePropertyChanged()
		{
			Validate();
		}

	#endregion // Other

	#region TradeObject events

		private void OptionTrade_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
		{
			OnConnectionStateChanged(e.IsLoggedInStandard);
		}

		/// <summary>
		/// State is cleared before the update events fire, so listeners see the emptied values. The
		/// reject message comes last, after revalidation.
		/// </summary>
		private void OptionTrade_InvalidInstrument(object sender, RejectedEventArgs e)
		{
			ResetTradeData();
			
			ResetBaseInstrumentTradeData();

			ResetState();

			OnTradeDataUpdated();
			OnTradeStateUpdated();

			Validate();

			OnRejectMessage(MessageType.Error, e.Reason);
		}

		/// <summary>
		/// Pending is cleared and announced before the placement is handled and the ticket is
		/// reset.
		/// </summary>
		private void OptionTrade_OrderPlaced(object sender, OrderPlacedEventArgs e)
		{
			IsTradePending = false;
			OnTradeStateUpdated();
			
			OnOrderPlacedOrChange(e);

			ResetAfterTrade();
		}

		private void OptionTrade_OrderCanceled(object sender, OrderCanceledEventArgs e)
		{
			IsTradePending = false;
			OnTradeStateUpdated();
		}

		private void OptionTrade_OrderPriceUpdate(object sender, OptionPriceUpdateEventArgs e)
		{
			// Updates are ignored without a trade mode, without an instrument, or while an
			// instrument set is pending, so prices meant for a previous instrument are not applied
			// during a switch.
			if (TradeMode != TradeMode.None && Instrument != null && !IsInstrumentSetPending)
			{
				try
				{
					// Deferring changes makes all fields below notify as one update; the finally
					// block always ends the deferral.
					DeferChanges(true);

					_dealerBid = e.Bid;
					_dealerAsk = e.Ask;
					OnOrderPriceUpdate(e.PriceTypeBid, e.PriceTypeAsk, _dealerBid, _dealerAsk);
					DataProvider = e.DataProvider;

					DisplayExchangeId = e.DisplayExchangeId;

					// A NaN boxed price keeps the previous value and skips the price suggestion
					// below.
					if (!Double.IsNaN(e.BoxedPrice))
						_boxedPrice = e.BoxedPrice;

					CostIfFilled = e.CommissionIfFilled;
					if (e.InitialPriceFields != null)
					{
						MaxInMarket = e.InitialPriceFields.MaxInMarket;
						MaxFromMarket = e.InitialPriceFields.MaxFromMarket;
					}

					if (!Double.IsNaN(e.BoxedPrice))
					{
						UpdateSuggestedPrices();
					}

					PerformActions(Actions.AllPriceUpdateActions);
				}
				finally
				{
					DeferChanges(false);
				}
			}
		}

		/// <summary>
		/// Runs only with valid trade data. Advanced mode rounds the boxed price to the tick size
		/// after clamping it at 0, so -0.3 becomes 0. Other modes ask SuggestPrice with the boxed
		/// price as both bid and ask. Trailing stop orders delegate to the trailing stop update,
		/// and an unset change threshold is filled with a suggestion.
		/// </summary>
		private void UpdateSuggestedPrices()
		{
			if (IsTradeDataValid)
			{
				if ((PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) || ForceOrderPriceUpdate)
					|| (PriceHelper.IsNaNOrAutoSuggestPriceValue(TrailingStopPriceDistance)) 
					|| (TradeHelper.IsTrailingStopOrder(OrderType) && (TrailingStopMode != TrailingStopMode.None)))
				{
					if (!TradeHelper.IsTrailingStopOrder(OrderType))
					{
						if (PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) || ForceOrderPriceUpdate)
						{
							if (TradeMode == TradeMode.Advanced)
							{
								SetOrderPriceInternal(Rounding.RoundPriceToTickSize(Math.Max(0, _boxedPrice), Instrument));
							}
							else
							{
								SetOrderPriceInternal(SuggestPrice(BuySell, OrderType, _boxedPrice, _boxedPrice));
							}
						}
					}
					else
					{
						UpdateOrderPriceAndTrailingStopPriceDistance(ForceOrderPriceUpdate);
					}
				}

				if (TradeHelper.IsTrailingStopOrder(OrderType)
					&& PriceHelper.IsNaNOrAutoSuggestPriceValue(TrailingStopPriceChangeThreshold))
				{
					TrailingStopPriceChangeThreshold = SuggestTrailingStopPriceChangeThreshold();
				}
			}
		}

		/// <summary>
		/// Shared by the cancel, change and place rejection events: each ends the pending state and
		/// shows the reason.
		/// </summary>
		private void OptionTrade_RequestOrderRejected(object sender, RejectedEventArgs e)
		{
			IsTradePending = false;
			OnTradeStateUpdated();
			OnRejectMessage(MessageType.Error, e.Reason);
		}

		/// <summary>
		/// Every subscription here has a matching removal in RemoveEventHandelers, and the two
		/// lists must be kept in step.
		/// </summary>
		private void SetupEventHandelers()
		{
			_optionTrade.ConnectionStateChanged += OptionTrade_ConnectionStateChanged;

			_optionTrade.InvalidInstrument += OptionTrade_InvalidInstrument;

			_optionTrade.OrderPlaced += OptionTrade_OrderPlaced;
			_optionTrade.OrderCanceled += OptionTrade_OrderCanceled;

			_optionTrade.OrderPriceUpdate += OptionTrade_OrderPriceUpdate;

			_optionTrade.RequestCancelOrderRejected += OptionTrade_RequestOrderRejected;
			_optionTrade.RequestChangeOrderRejected += OptionTrade_RequestOrderRejected;
			_optionTrade.RequestPlaceOrderRejected += OptionTrade_RequestOrderRejected;

			_optionTrade.TradeFeedUpdate += OptionTrade_TradeFeedUpdate;
		}

		private void RemoveEventHandelers()
		{
			_optionTrade.ConnectionStateChanged -= OptionTrade_ConnectionStateChanged;

			_optionTrade.InvalidInstrument -= OptionTrade_InvalidInstrument;

			_optionTrade.OrderPlaced -= OptionTrade_OrderPlaced;
			_optionTrade.OrderCanceled -= OptionTrade_OrderCanceled;

			_optionTrade.OrderPriceUpdate -= OptionTrade_OrderPriceUpdate;

			_optionTrade.RequestCancelOrderRejected -= OptionTrade_RequestOrderRejected;
			_optionTrade.RequestChangeOrderRejected -= OptionTrade_RequestOrderRejected;
			_optionTrade.RequestPlaceOrderRejected -= OptionTrade_RequestOrderRejected;

			_optionTrade.TradeFeedUpdate -= OptionTrade_TradeFeedUpdate;
		}

	#endregion // TradeObject events
	}
}
