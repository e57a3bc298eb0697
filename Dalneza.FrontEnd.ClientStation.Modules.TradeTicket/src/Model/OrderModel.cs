/*
 * Backs a trade ticket that edits one primary order plus a stop-loss and a take-profit order, each
 * exposed through an adapter whose item comes from an order trade logic built from the current
 * trade interface. SetTradeInterface swaps event subscriptions, rebuilds that logic, wires its
 * items into the adapters and validators, and then calls CacheRefresh. When ModuleProperties
 * carries an order id, CacheRefresh asks the positions-and-orders cache for the order list, and
 * the callback chain ends in PopulateExistingOrders. Events from the trade interface, the order
 * trade logic and its trade logic become property notifications or re-raised events. User choices
 * are saved to ModuleProperties and replayed by RestoreModuleProperties. After placement,
 * rejection or cancellation the model rebuilds its items, launches another module or closes.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
	/// <summary>
	/// Most getters fall back to ModuleProperties or to a NaN, None or false value when
	/// _orderTradeLogic or its TradeLogic is null, so every member stays readable before a trade
	/// interface is set.
	/// </summary>
	public class OrderModel : TabInformationModelBase<IOrderTradeInterface>, IOrderModel
	{
		/// <summary>
		/// Passed to OnPropertyChanged as one name that stands for a broad refresh; the
		/// order-changed and data-changed handlers use it.
		/// </summary>
		public const string AllProperties = "AllProperties";
		/// <summary>
		/// Raised each time the order trade logic is rebuilt, after the old items have been
		/// dropped.
		/// </summary>
		public const string PropertyNameItems = "Items";

		/// <summary>
		/// Re-raised from the order trade logic's ApproveOrders with this model as sender.
		/// </summary>
		public event EventHandler<ApproveOrdersEventArgs> ApproveOrders;

		/// <summary>
		/// Relayed from the trade logic's ShowPreTradeDisclaimer with this model as sender.
		/// </summary>
		public event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

		/// <summary>
		/// Raised by OnCloseModule on user cancel, and by CloseModuleIfSafe once edited orders are
		/// placed and no cancel is pending.
		/// </summary>
		public event EventHandler CloseModule;

		/// <summary>
		/// Relayed from the trade logic, keeping the trade logic as sender.
		/// </summary>
		public event EventHandler MarketInfoUpdated;

		public event EventHandler MarketDepthSupportUpdated;

		/// <summary>
		/// Raised after the feed values carried by an update have been copied into this model's
		/// properties, with the trade logic's sender and arguments.
		/// </summary>
		public event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdated;

		/// <summary>
		/// Shared source of order and position lists, and the sink for the order trade logic's
		/// cache subscriptions. Dispose sets it to null, so each cache callback and refresh checks
		/// it first.
		/// </summary>
		private IPositionsAndOrdersCache _cache;
		/// <summary>
		/// Latest order list read from the cache. GetOrderInfo and OrderExists search it;
		/// SetOrderList and CancelledOrdersCacheUpdated replace it.
		/// </summary>
		private OrderInfoList _orderList;
		/// <summary>
		/// Recreated on each trade interface change and after each placement through
		/// ResetOrderItems; null while no usable trade interface is set.
		/// </summary>
		private IOrderTradeLogic _orderTradeLogic;
		/// <summary>
		/// Kept for the model's lifetime and re-added to the aggregator each time the order trade
		/// logic is rebuilt; instrument and account changes revalidate it.
		/// </summary>
		private readonly AccountAllocationValidator _accountAllocationValidator;

		/// <summary>
		/// Trade maker id of the order being edited; non-zero shows a warning when the feature is
		/// enabled.
		/// </summary>
		private int _tradeMakerId;

		/// <summary>
		/// True from the RefreshOrdersList request in CacheRefresh until CacheOrdersUpdated runs.
		/// It blocks repeat requests and makes late or foreign callbacks no-ops.
		/// </summary>
		private bool _initializingCache;

		/// <summary>
		/// These two flags record which existing related orders were deactivated and so sent a
		/// cancel request just before execution; CancelledOrdersCacheUpdated checks only those ids.
		/// </summary>
		private bool _requestCancelTakeProfitOrder;
		private bool _requestCancelStopLossOrder;
		/// <summary>
		/// While true, CloseModuleIfSafe will not close the ticket; it is cleared only when the
		/// refreshed order list no longer holds the requested ids.
		/// </summary>
		private bool _waitForCancel;

		/// <summary>
		/// Set when the primary order closes in edit mode; it keeps UpdateEnabledState returning
		/// false from then on.
		/// </summary>
		private bool _ordersClosed;

		/// <summary>
		/// Records that Enabled changed while an existing order was loading, so that the
		/// notification is raised once loading ends.
		/// </summary>
		private bool _raiseDeferredEnabledChanged;

		/// <summary>
		/// True only inside the try block of UpdateOrdersFromOrderList. It defers Enabled
		/// notifications and drops empty user messages.
		/// </summary>
		private bool _initalizingExistingOrder;

		/// <summary>
		/// Armed by SetTradeInterface on each real interface change and consumed once when
		/// SupportedOrderBuySellTypes changes for an interface that needs a dynamic restore.
		/// </summary>
		private bool _dynamicPropertiesRestoreNecessary;

		private bool _isEnabled;

		/// <summary>
		/// Combines the primary item, the order trade logic and the account allocation validator;
		/// its result change raises ValidationResult and CanPlaceOrder.
		/// </summary>
		private readonly IValidationAggregator _validatorAggregator;

		/// <summary>
		/// Trade feed snapshot written by TradeLogicTradeFeedUpdated and reset to NaN, or -1 for
		/// the exchange id, when the instrument changes.
		/// </summary>
		private double _lastPrice;
		private double _dayHighBid;
		private double _dayLowAsk;
		private int _displayExchangeId;
		private double _percentChange;
		private double _openInterest;

		/// <summary>
		/// The base starts with a NullOrderTradeInterface, so TradeInterface has an object to
		/// unsubscribe from before the first SetTradeInterface. The cache, adapter factory and
		/// invoker are required; passing null for any of them throws ArgumentNullException.
		/// </summary>
		public OrderModel(IModelFactory modelFactory, IInstrumentAlerterFactory instrumentAlerterFactory,
			ITradeTicketModuleProperties moduleProperties, IPositionsAndOrdersCache cache, IShell shell,
			IAdapterFactory adapterFactory, IClientInformation clientInfo, ISynchronizeInvoke synchronizeInvoke)
			: base(instrumentAlerterFactory, modelFactory, moduleProperties, clientInfo, new NullOrderTradeInterface(), shell)
		{
			if (cache == null)
			{
				throw new ArgumentNullException("cache");
			}

			if (adapterFactory == null)
			{
				throw new ArgumentNullException("adapterFactory");
			}

			if (synchronizeInvoke == null)
			{
				throw new ArgumentNullException("synchronizeInvoke");
			}

			_cache = cache;

			// No order trade logic exists yet, so this CacheRefresh only raises Enabled.
			InitializeNetValueAlerters();
			CacheRefresh(false);

			// The three adapters live as long as the model; only their items are swapped when the
			// order trade logic is rebuilt or an existing order is loaded.
			PrimaryOrder = adapterFactory.CreateOpenOrderItemAdapter();
			StopLossOrder = adapterFactory.CreateOpenOrderItemAdapter();
			TakeProfitOrder = adapterFactory.CreateOpenOrderItemAdapter();

			// Only the primary adapter is listened to; it drives the price and amount
			// notifications.
			PrimaryOrder.PropertyChanged += PrimaryOrderPropertyChanged;

			_validatorAggregator = new ValidationAggregator();
			_validatorAggregator.ValidationResultChanged += ValidatorAggregatorValidationResultChanged;

			_accountAllocationValidator = new AccountAllocationValidator();

			// The contract options model gets this model, and Dispose releases it first.
			ContractOptionsModel = ModelFactory.CreateContractOptionsModel(this, synchronizeInvoke, Shell);
		}

		/// <summary>
		/// Writes come only from UpdateEnabledState and the cancel and fill-check paths. A change
		/// during existing-order loading is stored but not announced until loading completes.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return _isEnabled;
			}
			private set
			{
				if (_isEnabled != value)
				{
					_isEnabled = value;

					if (_initalizingExistingOrder)
					{
						_raiseDeferredEnabledChanged = true;
					}
					else
					{
						OnPropertyChanged("Enabled");
					}
				}
			}
		}

		#region Order related properties

		/// <summary>
		/// In the Standard mode, Amount corresponds to AmountValue.
		/// In the Advanced mode, when the AmountValue is specified in here it is possible to
		/// specify the value using three different input formats:
		/// * dependent: The dependent means that the unit of the value is in the unit of the instrument.
		/// Most of the time it means a number of contracts. For stocks, bonds, futures, etc. it means
		/// a number of shares or units, and for forex products it means a number of units of the quote
		/// (non-base) currency.
		/// * independent: The independent means that the number of contracts is implied by the amount.
		/// * dirty price: The dirty price amount input format is relative to the dirty price of
		/// the order item. Setting the value to N% means that the size of the order will be calculated
		/// as N% of the dirty price.
		/// </summary>
		public override double Amount
		{
			// When the adapter reports NaN the saved module amount is shown instead, so the ticket
			// displays the configured value before an item exists.
			get
			{
				double a = PrimaryOrder.Amount;

				if (double.IsNaN(a) && ModuleProperties != null)
				{
					a = ModuleProperties.Amount;
				}

				return a;
			}
		}

		/// <summary>
		/// This is the value that corresponds either to the dependent quantity, independent quantity,
		/// or gross amount depending on the order AmountValueFormat.
		/// </summary>
		public override double AmountValue
		{
			get
			{
				double a = PrimaryOrder.AmountValue;

				if (double.IsNaN(a) && ModuleProperties != null)
				{
					a = ModuleProperties.AmountValue;
				}

				return a;
			}
			// Goes through the adapter using the current format getter, which itself may fall back
			// to the saved format.
			set
			{
				PrimaryOrder.SetAmount(value, AmountValueFormat);
			}
		}

		/// <summary>
		/// This specifies the format that is used in the AmountValue property.
		/// </summary>
		public override AmountInputFormat AmountValueFormat
		{
			// AmountInputFormat.None from the adapter means no format yet, and the saved format
			// stands in.
			get
			{
				AmountInputFormat a = PrimaryOrder.AmountValueFormat;

				if (a == AmountInputFormat.None && ModuleProperties != null)
				{
					a = ModuleProperties.AmountValueFormat;
				}

				return a;
			}
			set
			{
				PrimaryOrder.AmountValueFormat = value;
			}
		}

		public override InstrumentData Instrument
		{
			get
			{
				return TradeInterface.Instrument;
			}
		}

		public override Account Account
		{
			get
			{
				return TradeInterface.Account;
			}
		}

		public override AllocationKeyInfo AllocationKey
		{
			get
			{
				// Without order trade logic the saved key id is resolved; an id of zero or less
				// yields null.
				AllocationKeyInfo allocationKey = null;

				if (_orderTradeLogic == null)
				{
					if (ModuleProperties.AllocationKeyId > 0)
					{
						allocationKey = ClientInformation.GetAllocationKey(ModuleProperties.AllocationKeyId);
					}
				}
				else
				{
					allocationKey = _orderTradeLogic.AllocationKey;
				}

				return allocationKey;
			}
		}

		public override bool AllocationKeyAuto
		{
			get
			{
				bool allocationKeyAuto;

				// Falls back to the saved flag unless both the order trade logic and its trade
				// logic exist.
				if (_orderTradeLogic == null || _orderTradeLogic.TradeLogic == null)
				{
					allocationKeyAuto = ModuleProperties.AllocationKeyAuto;
				}
				else
				{
					allocationKeyAuto = _orderTradeLogic.TradeLogic.AutoAllocationKeySelectionEnabled;
				}

				return allocationKeyAuto;
			}
		}

		public override ContractParameters ContractParameters
		{
			get
			{
				return TradeInterface.GetContractParameters();
			}
		}

		/// <summary>
		/// The Primary order is the following order properties: Amount, Price, OrderType, OrderDuration and
		/// BuySellOpenClose modifying the way the prospective order will behave when placed into the market.
		/// </summary>
		public IOpenOrderItemAdapter PrimaryOrder
		{
			get;
			private set;
		}

		/// <summary>
		/// Describes properties of an order opposite to the PrimaryOrder that limits the loss of the investment.
		/// </summary>
		public IOpenOrderItemAdapter StopLossOrder
		{
			get;
			private set;
		}

		/// <summary>
		/// Describes properties of an order opposite to the PrimaryOrder that takes the profit of the investment.
		/// </summary>
		public IOpenOrderItemAdapter TakeProfitOrder
		{
			get;
			private set;
		}

		/// <summary>
		/// Returns true if orders were specified.
		/// </summary>
		public bool IsEditingOrders
		{
			// Edit mode is defined purely by a non-zero saved order id, not by whether an existing
			// order was found.
			get
			{
				return ModuleProperties.OrderId != 0;
			}
		}

		/// <summary>
		/// Returns true if error message has been specified because orders were rejected.
		/// </summary>
		public bool OrdersWereRejected
		{
			// An empty string counts as no error, the same as null.
			get
			{
				return !string.IsNullOrEmpty(ModuleProperties.EditOrdersErrorMessage);
			}
		}

		/// <summary>
		/// True while any of the three adapters has an order in flight. Resets, existing-order
		/// loading, enabling and closing all wait on it.
		/// </summary>
		private bool IsProcessingOrders
		{
			get
			{
				return PrimaryOrder.IsOrderProcessing || StopLossOrder.IsOrderProcessing ||
					   TakeProfitOrder.IsOrderProcessing;
			}
		}

		public double OrderId
		{
			get
			{
				return ModuleProperties.OrderId;
			}
		}

		public int TradeMakerId
		{
			get
			{
				return _tradeMakerId;
			}
			private set
			{
				if (_tradeMakerId != value)
				{
					_tradeMakerId = value;
					OnPropertyChanged("TradeMakerId");
				}
			}
		}

		#region Dependent Order properties

		public OrderRelationTypes SupportedOrderRelationTypes
		{
			get
			{
				return _orderTradeLogic == null ? OrderRelationTypes.None : _orderTradeLogic.SupportedOrderRelations;
			}
		}

		#endregion

		#endregion

		#region Properties that Publish and Depend on TradeFeed

		/// <summary>
		/// When the ask is not valid, a NaN price is returned whose type comes from the trade
		/// logic, or RFC when there is none. A valid ask implies both logic objects exist, so the
		/// dereferences below cannot hit null. A CFD trade logic supplies its own market ask; any
		/// other trade logic gives the dealer ask, so MarketAsk equals DealerAsk there.
		/// </summary>
		public override Price MarketAsk
		{
			get
			{
				if (!HasValidAskPrices)
				{
					return new Price(double.NaN,
					                 _orderTradeLogic == null
					                 || _orderTradeLogic.TradeLogic == null
						                 ? PriceType.RFC
						                 : _orderTradeLogic.TradeLogic.
						                   DealerAskPriceType, 0);
				}

				var cfdTradeLogic = _orderTradeLogic.TradeLogic as ICfdTradeLogic;
				if (cfdTradeLogic != null)
				{
					return cfdTradeLogic.GetMarketAsk();
				}

				return _orderTradeLogic.TradeLogic.GetDealerAsk();
			}
		}

		/// <summary>
		/// Mirror of MarketAsk for the bid side, with the same NaN fallback and CFD branch.
		/// </summary>
		public override Price MarketBid
		{
			get
			{
				if (!HasValidBidPrices)
				{
					return new Price(double.NaN,
					                 _orderTradeLogic == null
					                 || _orderTradeLogic.TradeLogic == null
						                 ? PriceType.RFC
						                 : _orderTradeLogic.TradeLogic.
						                   DealerBidPriceType, 0);
				}

				var cfdTradeLogic = _orderTradeLogic.TradeLogic as ICfdTradeLogic;
				if (cfdTradeLogic != null)
				{
					return cfdTradeLogic.GetMarketBid();
				}

				return _orderTradeLogic.TradeLogic.GetDealerBid();
			}
		}

		/// <summary>
		/// Returns delayed or regular <c>Ask</c> price.
		/// </summary>
		public override Price DealerAsk
		{
			// Same invalid-price fallback as MarketAsk but never takes the CFD branch.
			get
			{
				return HasValidAskPrices ? _orderTradeLogic.TradeLogic.GetDealerAsk() : new Price(double.NaN,
				                   _orderTradeLogic == null
				                      || _orderTradeLogic.TradeLogic == null
					                      ? PriceType.RFC
					                      : _orderTradeLogic.TradeLogic.
					                      DealerAskPriceType, 0);
			}
		}

		/// <summary>
		/// Returns delayed or regular <c>Bid</c> price.
		/// </summary>
		public override Price DealerBid
		{
			get
			{
				return HasValidBidPrices ? _orderTradeLogic.TradeLogic.GetDealerBid() : new Price(double.NaN,
				                   _orderTradeLogic == null
				                      || _orderTradeLogic.TradeLogic == null
					                      ? PriceType.RFC
					                      : _orderTradeLogic.TradeLogic.
					                      DealerBidPriceType, 0);
			}
		}

		/// <summary>
		/// Returns true if order can be placed - all validations passes.
		/// </summary>
		public bool CanPlaceOrder
		{
			// These three flags and EnablePlaceOrder all read false when either logic object is
			// missing.
			get
			{
				return _orderTradeLogic != null && _orderTradeLogic.TradeLogic != null &&
					   _orderTradeLogic.CanExecuteOrders;
			}
		}

		public bool CanEnablePlaceOrder
		{
			get
			{
				return _orderTradeLogic != null && _orderTradeLogic.TradeLogic != null &&
					   _orderTradeLogic.CanEnableExecuteOrder;
			}
		}

		public bool EnableBeforeOrder
		{
			get
			{
				return _orderTradeLogic != null && _orderTradeLogic.TradeLogic != null &&
					   _orderTradeLogic.EnableBeforeOrder;
			}
		}

		public bool EnablePlaceOrder()
		{
			return _orderTradeLogic != null && _orderTradeLogic.TradeLogic != null && _orderTradeLogic.EnableExecuteOrder();
		}

		public bool SupportsUnderlyingLegs
		{
			get
			{
				return TradeInterface.SupportsUnderlyingLegs;
			}
		}

		public BuySellType PrimaryOrderBuySell
		{
			get
			{
				return PrimaryOrder == null ? BuySellType.None : PrimaryOrder.BuySell;
			}
		}

		public override IValidator Validator
		{
			get
			{
				return _validatorAggregator;
			}
		}

		public bool ShowMarketDepth
		{
			get
			{
				return TradeInterface.SupportsMarketDepth;
			}
		}

		/// <summary>
		/// Both sides must be valid for the stored last price to be shown; otherwise NaN, while the
		/// stored value is kept for when prices return.
		/// </summary>
		public override double LastPrice
		{
			get
			{
				if (!HasValidPrices)
				{
					return Double.NaN;
				}
				return _lastPrice;
			}
			// Notifies only on change, but NaN compared with NaN is unequal in C#, so writing NaN
			// over NaN still raises LastPrice; the other feed setters behave the same way.
			protected set
			{
				if (_lastPrice != value)
				{
					_lastPrice = value;
					OnPropertyChanged("LastPrice");
				}
			}
		}

		public override double DayHighBid
		{
			get
			{
				if (!HasValidPrices)
				{
					return Double.NaN;
				}
				return _dayHighBid;
			}
			protected set
			{
				if (_dayHighBid != value)
				{
					_dayHighBid = value;
					OnPropertyChanged("DayHighBid");
				}
			}
		}

		public override double DayLowAsk
		{
			get
			{
				if (!HasValidPrices)
				{
					return Double.NaN;
				}
				return _dayLowAsk;
			}
			protected set
			{
				if (_dayLowAsk != value)
				{
					_dayLowAsk = value;
					OnPropertyChanged("DayLowAsk");
				}
			}
		}

		/// <summary>
		/// Uses -1 as the no-data value, matching ResetTradeFeedValues.
		/// </summary>
		public override int DisplayExchangeId
		{
			get
			{
				if (!HasValidPrices)
				{
					return -1;
				}
				return _displayExchangeId;
			}
			protected set
			{
				if (_displayExchangeId != value)
				{
					_displayExchangeId = value;
					OnPropertyChanged("DisplayExchangeId");
				}
			}
		}

		/// <summary>
		/// Unlike the other feed values, it is returned without a price-validity check.
		/// </summary>
		public override double PercentChange
		{
			get
			{
				return _percentChange;
			}
			protected set
			{
				if (_percentChange != value)
				{
					_percentChange = value;
					OnPropertyChanged("PercentChange");
				}
			}
		}

		public MarketInfo BidInfo
		{
			get
			{
				return _orderTradeLogic == null || _orderTradeLogic.TradeLogic == null ? null : _orderTradeLogic.TradeLogic.BidInfo;
			}
		}

		public MarketInfo AskInfo
		{
			get
			{
				return _orderTradeLogic == null || _orderTradeLogic.TradeLogic == null ? null : _orderTradeLogic.TradeLogic.AskInfo;
			}
		}

		public bool IsLevel2DataAvailable
		{
			get
			{
				return _orderTradeLogic != null &&
				       _orderTradeLogic.TradeLogic != null &&
				       _orderTradeLogic.TradeLogic.IsTradeDataValid &&
				       _orderTradeLogic.TradeLogic.IsMarketDepthSupported;
			}
		}

		/// <summary>
		/// Applies a market depth click as one deferred batch between BeginInit and EndInit; it
		/// needs an existing order trade logic. The side is converted and applied only when it
		/// differs, keeping the current open/close choice. The accumulated size is taken as a
		/// dependent quantity and converted into the current amount format. The price is rounded to
		/// the instrument tick size, and the order type is forced to Limit.
		/// </summary>
		public void SetBuySellAmountOrderTypeAndPrice(Controls.MarketDepthEventArgs marketDepthEventArgs)
		{
			_orderTradeLogic.BeginInit();
			BuySellType buySell = UIHelper.ConvertMarketSideToBuySellType(marketDepthEventArgs.Side);
			if (buySell != PrimaryOrder.BuySell)
			{
				SetPrimaryOrderBuySellOpenCloseType(buySell, PrimaryOrder.OpenClose);
			}
			if (marketDepthEventArgs.IsAccumulatedSizeValid)
			{
				double quantity = marketDepthEventArgs.AccumulatedSize;
				double amount = TradeInterface.ConvertAmount(quantity, AmountInputFormat.DependentQuantity, AmountValueFormat, false);
				SetAmount(amount, AmountValueFormat);
			}
			if (marketDepthEventArgs.IsPriceValid)
			{
				PrimaryOrder.SetPrice(Rounding.RoundPriceToTickSize(marketDepthEventArgs.Price, Instrument), true);
			}
			SetPrimaryOrderType(OrderType.Limit, false);
			_orderTradeLogic.EndInit();
		}


		public override double OpenInterest
		{
			get
			{
				// Open interest is gated on trade data validity rather than on bid and ask
				// validity.
				if (_orderTradeLogic == null || _orderTradeLogic.TradeLogic == null || !_orderTradeLogic.TradeLogic.IsTradeDataValid)
				{
					return double.NaN;
				}

				return this._openInterest;
			}
			protected set
			{
				if (_openInterest != value)
				{
					_openInterest = value;
					this.OnPropertyChanged("OpenInterest");
				}
			}
		}

		/// <summary>
		/// Set by BeginChangeOption so that EndChangeOption ends the trade interface changes only
		/// once per Begin.
		/// </summary>
		private bool _isChangingOption;

		public override bool RequireTradeFeed
		{
			get
			{
				return _orderTradeLogic != null && _orderTradeLogic.TradeLogic != null && _orderTradeLogic.TradeLogic.EnableTradeFeed;
			}
			// Silently ignored when there is no trade logic to switch the feed on or off.
			set
			{
				if (_orderTradeLogic == null || _orderTradeLogic.TradeLogic == null) return;

				_orderTradeLogic.TradeLogic.EnableTradeFeed = value;
			}
		}

		public override bool ShowExerciseStyle
		{
			get
			{
				return TradeInterface.SupportsExerciseStyle;
			}
		}

		public override bool ShowSettlementStyle
		{
			get
			{
				return TradeInterface.SupportsSettlementStyle;
			}
		}

		public override bool ShowOpenInterest
		{
			get
			{
				return TradeInterface.SupportsOpenInterest;
			}
		}

		public override bool ShowPercentChange
		{
			get
			{
				return TradeInterface.SupportsPercentChange;
			}
		}

		public override bool ShowLotSize
		{
			get
			{
				return TradeInterface.SupportsLotSize;
			}
		}

		public override bool ShowContractSize
		{
			get
			{
				return TradeInterface.SupportsContractSize;
			}
		}

		public override bool ShowUnderlyingInstrument
		{
			get
			{
				return TradeInterface.SupportsUnderlyingInstrument;
			}
		}

		public override bool ShowDayHighBid
		{
			get
			{
				return TradeInterface.SupportsDayHighBid;
			}
		}

		public override bool ShowDayLowAsk
		{
			get
			{
				return TradeInterface.SupportsDayLowAsk;
			}
		}

		public override bool ShowLastTradingDate
		{
			get
			{
				return TradeInterface.SupportsLastTradingDate;
			}
		}

		public override bool ShowExpiryDate
		{
			get
			{
				return TradeInterface.SupportsExpiryDate;
			}
		}

		public override bool ShowNoticeDate
		{
			get
			{
				return TradeInterface.SupportsNoticeDate;
			}
		}

		public override bool InformationPanelEnabledFromState
		{
			get
			{
				return Instrument != null;
			}
		}

		public override bool GreeksPanelEnabledFromState
		{
			get
			{
				return Instrument != null && TradeInterface.SupportsVolatilityAndGreeks;
			}
		}

		#endregion

		#region IOrderModel implementation

		public override double BuyCost
		{
			get
			{
				return PrimaryOrder.BuySell == BuySellType.Buy ? CostIfFilled : double.NaN;
			}
		}

		public override double SellCost
		{
			get
			{
				return PrimaryOrder.BuySell == BuySellType.Sell ? CostIfFilled : double.NaN;
			}
		}

		public override double CostIfFilled
		{
			get
			{
				return PrimaryOrder.HasItem ? PrimaryOrder.Item.Cost : double.NaN;
			}
		}

		public override double NominalValueBuy
		{
			get
			{
				return PrimaryOrder.BuySell == BuySellType.Buy ? OrderNominalValue : double.NaN;
			}
		}

		public override double NominalValueSell
		{
			get
			{
				return PrimaryOrder.BuySell == BuySellType.Sell ? OrderNominalValue : double.NaN;
			}
		}
 
		/// <summary>
		/// The base for BuyInterest and SellInterest; only the side that matches the primary order
		/// gets a value.
		/// </summary>
		public override double OrderInterest
		{
			get
			{
				// getter is intentionally based on PrimaryOrder instead of OrderItem in order to work also in iCFD mode without OrderItem
				return PrimaryOrder.InterestPerDay;
			}
		}

		public override PriceValidity OrderPriceValidity
		{
			get
			{
				return PrimaryOrder.PriceValidity;
			}
		}

		public override double BuyInterest
		{
			get
			{
				return PrimaryOrder.BuySell == BuySellType.Buy ? OrderInterest : double.NaN;
			}
		}

		public override double SellInterest
		{
			get
			{
				return PrimaryOrder.BuySell == BuySellType.Sell ? OrderInterest : double.NaN;
			}
		}

		public override double BorrowingCost
		{
			get
			{
				return PrimaryOrder.BorrowingCostPerDay;
			}
		}

		public override double EstimatedCfdPrice
		{
			get
			{
				return PrimaryOrder.EstimatedCfdPrice;
			}
		}

		public override DateTime ValueDate
		{
			get
			{
				return TradeInterface.ValueDate;
			}
		}

		public override bool ShowBorrowingCost
		{
			get
			{
				// Borrowing cost is shown only for sell orders whose interface supports it.
				return PrimaryOrderBuySell == BuySellType.Sell && TradeInterface.SupportsBorrowingCost;
			}
		}

		public override bool ShowInterest
		{
			get
			{
				return TradeInterface.SupportsInterest;
			}
		}

		public override bool ShowOrderValues
		{
			get
			{
				return true;
			}
		}

		public override bool ShowValueDate
		{
			get
			{
				return false;
			}
		}

		public override bool ShowCosts
		{
			get
			{
				return TradeInterface.SupportsCosts;
			}
		}

		public override bool ShowNominalValue
		{
			get
			{
				return TradeInterface.SupportsNominalValue;
			}
		}

		public override bool InterestRatesValid
		{
			get
			{
				return TradeInterface.InterestRatesValid;
			}
		}

		public override bool ShowEstimatedCfdPrice
		{
			get
			{
				return TradeInterface.SupportsEstimatedCfdPrice && TradeInterface.IsDirtyPrice;
			}
		}

		public override bool ShowLastTraded
		{
			get
			{
				return TradeInterface.SupportsLastTraded;
			}
		}

		/// <summary>
		/// With &amp;&amp; binding tighter than ||, this is true for no instrument, for Synthetic,
		/// or for a type that has a bit other than Option, does not carry all Future bits and does
		/// not carry all Index bits. A pure Option type leaves no other bit and yields false. A
		/// type flagged Option plus Future passes the first test but fails the Future test and
		/// yields false.
		/// </summary>
		public override bool ShowBidAsk
		{
			get
			{
				return Instrument == null ||
					   Instrument.Type == InstrumentTypes.Synthetic ||
					   (Instrument.Type & ~InstrumentTypes.Option) != 0 &&
					   (Instrument.Type & InstrumentTypes.Future) != InstrumentTypes.Future &&
					   (Instrument.Type & InstrumentTypes.Index) != InstrumentTypes.Index;
			}
		}

		public override bool UseDualNetPositionFormat
		{
			get
			{
				return TradeInterface.SupportsDualNetPositionFormat;
			}
		}

		/// <summary>
		/// Reads the side from the trade interface rather than the adapter; the open/close part is
		/// None when the interface does not support it.
		/// </summary>
		public override bool ImpactsLongNet
		{
			get
			{
				OrderBuySellType booly = OrderBuySellType.LookUp(TradeInterface.BuySell, OpenClose);
				return booly == OrderBuySellType.BuyToOpen || booly == OrderBuySellType.SellToClose;
			}
		}

		public InstrumentData OptionRootInstrument
		{
			get
			{
				return TradeInterface.OptionRootInstrument;
			}
		}

		public InstrumentData SpecificOptionInstrument
		{
			get
			{
				return TradeInterface.InitialSpecificOptionInstrument;
			}
		}

		public InstrumentData InitialUnderlyingInstrument
		{
			get
			{
				return ModuleProperties.InitialUnderlyingInstrument;
			}
		}

		/// <summary>
		/// The module properties are changed only after the trade interface accepts the instrument.
		/// The instrument is saved and the initial underlying cleared. Setters are resumed only if
		/// they were suspended, and the finally block puts that state back even when a setter
		/// throws.
		/// </summary>
		public bool TrySetOption(InstrumentData instrument)
		{
			var result = TradeInterface.TrySetInstrument(instrument);
			if (result)
			{
				//remember, but do not replace the initial instrument parameters
				bool setterSwitch = ModuleProperties.AreSettersSwitchedOn;
				try
				{
					if (!setterSwitch)
						ModuleProperties.ResumePropertySetters();

					ModuleProperties.Instrument = instrument;
					ModuleProperties.InitialUnderlyingInstrument = null;
				}
				finally
				{
					if (!setterSwitch)
						ModuleProperties.SuspendPropertySetters();
				}
			}
			return result;
		}

		public Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces.IContractOptionsModel ContractOptionsModel
		{
			get;
			private set;
		}

		/// <summary>
		/// Must be paired with EndChangeOption; an End without a Begin, or a second End, does
		/// nothing.
		/// </summary>
		public void BeginChangeOption()
		{
			_isChangingOption = true;
			TradeInterface.BeginChanges();
		}

		public void EndChangeOption()
		{
			if (_isChangingOption)
			{
				TradeInterface.EndChanges();
				_isChangingOption = false;
			}
		}

		#endregion

		#region Allocation region

		/// <summary>
		/// Precondition: _orderTradeLogic is set; the call is forwarded without a null check.
		/// </summary>
		public override void SetAmount(double amountValue, AmountInputFormat amountValueFormat)
		{
			_orderTradeLogic.SetAmount(amountValue, amountValueFormat);
		}

		/// <summary>
		/// A preview side is available only when orders can execute and the primary item is on that
		/// side; the two previews are never true together.
		/// </summary>
		public override bool AllocationPreviewBuy
		{
			get
			{
				return _orderTradeLogic != null && _orderTradeLogic.TradeLogic != null && _orderTradeLogic.CanExecuteOrders && _orderTradeLogic.OrderPrimary != null && _orderTradeLogic.OrderPrimary.BuySell == BuySellType.Buy;
			}
		}

		public override bool AllocationPreviewSell
		{
			get
			{
				return _orderTradeLogic != null && _orderTradeLogic.TradeLogic != null && _orderTradeLogic.CanExecuteOrders && _orderTradeLogic.OrderPrimary != null && _orderTradeLogic.OrderPrimary.BuySell == BuySellType.Sell;
			}
		}

		public override bool PositionBuildUp
		{
			get
			{
				if (_orderTradeLogic == null)
				{
					return ModuleProperties.AllocationPositionBuildUp;
				}
				return _orderTradeLogic.PositionBuildUp;
			}
		}

		/// <summary>
		/// Ignored without order trade logic. Turning auto on clears the saved key id, and
		/// reset-after-trade is set to the opposite of auto. For example, true gives key id 0 and
		/// no reset after trade. The saved auto flag then copies what the trade logic accepted,
		/// which can differ from the request.
		/// </summary>
		public override void AllocationAutoCheckChanged(bool autoChecked)
		{
			if (_orderTradeLogic != null)
			{
				if (autoChecked)
				{
					ModuleProperties.AllocationKeyId = 0;
				}

				_orderTradeLogic.AutoAllocationKeySelectionEnabled = autoChecked;

				SetResetAllocationAfterTrade(!autoChecked);

				ModuleProperties.AllocationKeyAuto = _orderTradeLogic.TradeLogic.AutoAllocationKeySelectionEnabled;
			}
		}

		/// <summary>
		/// Builds parameters for an allocation preview on the given side. The price is the dealer
		/// ask for Buy and the dealer bid otherwise. The cost uses BuyCost or SellCost, which are
		/// NaN unless the primary order is on that side; asking for Buy while the primary is Sell
		/// gives a NaN cost. Account must be set.
		/// </summary>
		public override ModuleParameters GetAllocationModuleParameters(BuySellType buySell)
		{
			ModuleParameters mp = new ModuleParameters
									 {
										 Account = Account.AccountId,
										 Amount = Amount,
										 BuySell = buySell,
										 OrderPrice = (buySell == BuySellType.Buy) ? DealerAsk.Value : DealerBid.Value,
										 Cost = (buySell == BuySellType.Buy) ? BuyCost : SellCost,
									 };

			mp.AllocationParameters.AllocationKeyId = AllocationKey != null ? AllocationKey.Id : 0;
			mp.AllocationParameters.PositionBuildUp = _orderTradeLogic != null && _orderTradeLogic.PositionBuildUp;

			if (Instrument != null)
			{
				// The first contract parameter slot is replaced if one exists; otherwise the
				// parameters are appended.
				if (ContractParameters != null)
				{
					if (mp.ContractParameters.Count > 0)
					{
						mp.ContractParameters[0] = ContractParameters;
					}
					else
					{
						mp.ContractParameters.Add(ContractParameters);
					}
				}

				mp.Instruments.Add(Instrument);
			}

			return mp;
		}

		/// <summary>
		/// Turning build-up off is always applied, but turning it on only where supported. The
		/// saved flag mirrors the resulting value, so a rejected true request stores the existing
		/// value.
		/// </summary>
		public override void SetPositionBuildUp(bool positionBuildUp)
		{
			if (_orderTradeLogic != null)
			{
				if (!positionBuildUp || SupportsPositionBuildUp)
				{
					_orderTradeLogic.PositionBuildUp = positionBuildUp;
				}
				ModuleProperties.AllocationPositionBuildUp = _orderTradeLogic.PositionBuildUp;
			}
		}

		/// <summary>
		/// The saved id becomes 0 for auto mode or a null key. Otherwise it takes the id the trade
		/// logic actually holds, and stays unchanged if that key is null.
		/// </summary>
		public override void SetAllocationKey(AllocationKeyInfo key)
		{
			if (_orderTradeLogic != null)
			{
				_orderTradeLogic.AllocationKey = key;

				if (AllocationKeyAuto || key == null)
				{
					ModuleProperties.AllocationKeyId = 0;
				}
				else
				{
					if (_orderTradeLogic.TradeLogic.AllocationKey != null)
					{
						ModuleProperties.AllocationKeyId = _orderTradeLogic.TradeLogic.AllocationKey.Id;
					}
				}
			}
		}

		public override void SetResetAllocationAfterTrade(bool b)
		{
			if (_orderTradeLogic != null)
			{
				_orderTradeLogic.ResetAllocationKeyAfterTrade = b;
			}
		}

		#endregion

		#region Margin Model

		public IMarginModel CreateMarginModel(ISynchronizeInvoke synchronize)
		{
			return ModelFactory.CreateMarginModel(this, synchronize, Shell);
		}

		private bool _showBuyMargin;

		public bool ShowBuyMargin
		{
			get
			{
				return _showBuyMargin;
			}
			private set
			{
				if (_showBuyMargin != value)
				{
					_showBuyMargin = value;
					OnPropertyChanged("ShowBuyMargin");
				}
			}
		}

		private bool _showSellMargin;

		public bool ShowSellMargin
		{
			get
			{
				return _showSellMargin;
			}
			private set
			{
				if (_showSellMargin != value)
				{
					_showSellMargin = value;
					OnPropertyChanged("ShowSellMargin");
				}
			}
		}

		/// <summary>
		/// Exactly one of the two flags is true for Buy or Sell; both are false when no side is
		/// set.
		/// </summary>
		private void UpdateMarginVisibility()
		{
			ShowBuyMargin = PrimaryOrderBuySell == BuySellType.Buy;
			ShowSellMargin = PrimaryOrderBuySell == BuySellType.Sell;
		}

		public bool MarginPanelCollapsed
		{
			get
			{
				return ModuleProperties.MarginPanelCollapsed;
			}
			set
			{
				ModuleProperties.MarginPanelCollapsed = value;
			}
		}

		public bool MarginPanelEnabledFromSettings
		{
			get
			{
				return ModuleProperties.MarginPanelVisible;
			}
			set
			{
				ModuleProperties.MarginPanelVisible = value;
			}
		}

		public OpenCloseType OpenClose
		{
			get
			{
				return TradeInterface.SupportsOpenCloseType ? PrimaryOrder.OpenClose : OpenCloseType.None;
			}
		}

		/// <summary>
		/// Because MarginPriceBasedOnMarketPrice returns true, this yields the dealer bid value,
		/// which is NaN while the bid is invalid.
		/// </summary>
		public double MarginBidPrice
		{
			get
			{
				return (MarginPriceBasedOnMarketPrice ? DealerBid.Value : PrimaryOrder.Price);
			}
		}

		public double MarginAskPrice
		{
			get
			{
				return (MarginPriceBasedOnMarketPrice ? DealerAsk.Value : PrimaryOrder.Price);
			}
		}

		public bool MarginPriceBasedOnMarketPrice
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Needs interface margin support and a client resolved for the account that is not
		/// Client.None.
		/// </summary>
		public bool MarginPanelEnabledFromState
		{
			get
			{
				if (!TradeInterface.SupportsMargin)
				{
					return false;
				}
				var client = ClientInformation.GetClient(Account.ClientId);

				return client != null && client != Client.None;
			}
		}

		/// <summary>
		/// With the market-price basis always on, both general price validity and margin-specific
		/// validity are required.
		/// </summary>
		public bool MarginRequestCurrentlyPossible
		{
			get
			{
				return TradeInterface.HasValidPrices && (!MarginPriceBasedOnMarketPrice || TradeInterface.AreCurrentPricesValidForMargin);
			}
		}

		#endregion

		#region RelatedOrders

		public bool RelatedOrdersPanelCollapsed
		{
			get
			{
				return ModuleProperties.RelatedOrdersPanelCollapsed;
			}
			set
			{
				ModuleProperties.RelatedOrdersPanelCollapsed = value;
				OnPropertyChanged("RelatedOrdersPanelCollapsed");
			}
		}

		public bool RelatedOrdersPanelEnabledFromSettings
		{
			get
			{
				return ModuleProperties.RelatedOrdersPanelVisible;
			}
			set
			{
				ModuleProperties.RelatedOrdersPanelVisible = value;
				OnPropertyChanged("RelatedOrdersPanelEnabledFromSettings");
			}
		}

		/// <summary>
		/// Needs order trade logic, an allocation that permits related orders and interface
		/// support.
		/// </summary>
		public bool RelatedOrdersPanelEnabledFromState
		{
			get
			{
				return _orderTradeLogic != null &&
					   _orderTradeLogic.AllowRelatedOrdersBasedOnAllocation() &&
					   TradeInterface.SupportsRelatedOrders;
			}
		}

		public bool IsOrderBlocked(OrderItemType orderType)
		{
			return _orderTradeLogic != null && _orderTradeLogic.OrderBlockedDueToAllocation(orderType);
		}

		public IRelatedOrdersModel CreateRelatedOrdersModel()
		{
			return ModelFactory.CreateRelatedOrdersModel(this, Shell, ModuleProperties);
		}

		#endregion

		#region Initialization

		/// <summary>
		/// A null argument is compared as the null interface, so passing null while the null
		/// interface is set changes nothing. On a real change the old interface and order trade
		/// logic are unsubscribed before the swap, and a fresh order trade logic is built for the
		/// new one. RestoreModuleProperties runs whenever a trade logic exists, even without a
		/// change, and acts only if the trade logic is suspended. A valid initial specific option
		/// wins over the option root for the final notification.
		/// </summary>
		public void SetTradeInterface(IOrderTradeInterface tradeInterface)
		{
			bool raiseEvents = !ReferenceEquals(TradeInterface, tradeInterface ?? NullTradeInterface);

			if (raiseEvents)
			{
				_dynamicPropertiesRestoreNecessary = true;
				
				UnsubscribeFromTradeInterface();
				UnsubscribeFromOrderTradeLogic();

				TradeInterface = tradeInterface;

				SubscribeToTradeInterface();
				CreateAndSubscribeToOrderTradeLogic();
			   	SetNetValueAlertersInstrument();
			}

			if (TradeInterface != null && TradeInterface.TradeLogic != null)
			{
				RestoreModuleProperties(false);
			}

			if (raiseEvents && TradeInterface != null)
			{
                if (TradeInterface.InitialSpecificOptionInstrument != null && TradeInterface.InitialSpecificOptionInstrument.IsValid)
					OnPropertyChanged("SpecificOptionInstrument");
				else
					OnPropertyChanged("OptionRootInstrument");
			}
		}

		#endregion

		#region Trading Methods

		/// <summary>
		/// Starts execution; the result returns through the OrdersPlaced, OrdersRejected and
		/// BeforeBeginExecuteOrders handlers.
		/// </summary>
		public void ProcessEditOrder()
		{
			if (_orderTradeLogic != null)
			{
				_orderTradeLogic.ExecuteOrders();
			}
		}

		/// <summary>
		/// Only closes the ticket; no order is cancelled here.
		/// </summary>
		public void ProcessCancelOrder()
		{
			OnCloseModule();
		}

		/// <summary>
		/// An unsupported type leaves the adapter as it was, and the saved settings copy the
		/// adapter's actual type and duration.
		/// </summary>
		public void SetPrimaryOrderType(OrderType type, bool userInteraction)
		{
			if (PrimaryOrder == null)
			{
				return;
			}

			if (PrimaryOrder.IsSupportedOrderType(type))
			{
				PrimaryOrder.SetOrderType(type, userInteraction);
			}

			ModuleProperties.OrderType = PrimaryOrder.OrderType;

			if (PrimaryOrder.OrderDuration != null)
			{
				ModuleProperties.OrderDuration = PrimaryOrder.OrderDuration.Duration;
			}
		}

		/// <summary>
		/// Tries the exact side and open/close pair first. Failing that, it tries the same side
		/// with Open, or with None when the interface lacks open/close, and otherwise changes
		/// nothing. For example, an unsupported Sell/Close becomes Sell/Open if that pair is
		/// supported. Open/close is saved only when supported.
		/// </summary>
		public void SetPrimaryOrderBuySellOpenCloseType(BuySellType buySell, OpenCloseType openClose)
		{
			bool supportsOpenClose = TradeInterface.SupportsOpenCloseType;

			if (IsSupportedBuySellType(buySell, openClose))
			{
				PrimaryOrder.SetBuySellOpenClose(buySell, openClose);
			}
			else
			{
				OpenCloseType defaultOpenCloseType = (supportsOpenClose ? OpenCloseType.Open : OpenCloseType.None);

				if (IsSupportedBuySellType(buySell, defaultOpenCloseType))
				{
					PrimaryOrder.SetBuySellOpenClose(buySell, defaultOpenCloseType);
				}
			}

			ModuleProperties.BuySellType = PrimaryOrder.BuySell;

			if (supportsOpenClose)
			{
				ModuleProperties.OpenCloseType = PrimaryOrder.OpenClose;
			}
		}

		/// <summary>
		/// A Period duration is applied only for a period found in the supported end-dates map.
		/// LastTradingDate keeps the caller's date but caps it at the instrument's last trading
		/// date; MinValue disables the cap, so a date five days past that limit is pulled back to
		/// it. Any other period takes its end date from the map. A null instrument with
		/// LastTradingDate returns before anything is saved. The saved duration otherwise always
		/// reflects the adapter's final value.
		/// </summary>
		public void SetPrimaryOrderDuration(DurationType type, DateTime date, DurationPeriod period, bool userInteraction)
		{
			if (PrimaryOrder != null && PrimaryOrder.IsSupportedOrderDuration(type))
			{
				if (type == DurationType.Period)
				{
					if (PrimaryOrder.SupportedOrderDurationPeriodEndDates.ContainsKey(period))
					{
						if (period == DurationPeriod.LastTradingDate)
						{
							if (TradeInterface.Instrument == null)
								return;
							
							if (TradeInterface.Instrument.LastTradingDate != DateTime.MinValue && date.Date > TradeInterface.Instrument.LastTradingDate)
								date = TradeInterface.Instrument.LastTradingDate;
						}
						else date = PrimaryOrder.SupportedOrderDurationPeriodEndDates[period];

						PrimaryOrder.SetOrderDuration(new OrderDuration(type, date, period), userInteraction);
					}
				}
				else
				{
					PrimaryOrder.SetOrderDuration(new OrderDuration(type, date, period), userInteraction);
				}
			}

			if (PrimaryOrder != null && PrimaryOrder.OrderDuration != null)
			{
				ModuleProperties.OrderDuration = PrimaryOrder.OrderDuration.Duration;
				ModuleProperties.OrderExpiryDate = PrimaryOrder.OrderDuration.ExpiryDate;
				ModuleProperties.OrderDurationPeriod = PrimaryOrder.OrderDuration.DurationPeriod;
			}
		}

		/// <summary>
		/// The user flag is set before the threshold, and the saved step is the caller's price even
		/// if the adapter adjusts it.
		/// </summary>
		public void SetPrimaryOrderTrailingStep(double price, bool setByUser)
		{
			PrimaryOrder.IsTrailingStopThresholdSetByUser = setByUser;
			PrimaryOrder.SetTrailingStopPriceChangeThreshold(price);
			ModuleProperties.TrailingStep = price;
		}

		#endregion

		/// <summary>
		/// Must stay paired with UnsubscribeFromTradeInterface; SetTradeInterface and Dispose rely
		/// on removing exactly these handlers.
		/// </summary>
		private void SubscribeToTradeInterface()
		{
			TradeInterface.PropertyChanged += TradeInterfacePropertyChanged;
			TradeInterface.OrderCancelled += TradeInterfaceOrderCancelled;
		}

		private void UnsubscribeFromTradeInterface()
		{
			TradeInterface.PropertyChanged -= TradeInterfacePropertyChanged;
			TradeInterface.OrderCancelled -= TradeInterfaceOrderCancelled;
		}

		/// <summary>
		/// Without a usable interface, the validators are removed, the old logic is released and
		/// the three adapters are emptied. Otherwise the reset-after-trade flag is saved,
		/// defaulting to true when no logic existed. The old logic is released, and a new one is
		/// built over the shared cache. Advanced price formats are always enabled, while advanced
		/// amount formats require the Advanced bit in ConfigMode. The delay flag lets
		/// ResetOrderItems raise CanPlaceOrder once at the end.
		/// </summary>
		private void CreateAndSubscribeToOrderTradeLogic(bool delayPostOfCanPlaceOrderProperty = false)
		{
			if (TradeInterface == null || !IsTradeInterfaceSet())
			{
				// Have to remove validators first because _validatorAggregator.ValidationResultChanged need to be unsubscribed first
				_validatorAggregator.RemoveAllValidators();
				
				if (_orderTradeLogic != null)
				{
					UnsubscribeFromOrderTradeLogic();
					_orderTradeLogic.Dispose();
				}
				
				_orderTradeLogic = null;
				
				PrimaryOrder.SetItem(null);
				StopLossOrder.SetItem(null);
				TakeProfitOrder.SetItem(null);
				return;
			}

			
			// Save the reset state - it must not be reset when we recreate order item model for additional related order
			// and the trading instruction is not aggregated anymore
			bool savedResetAllocationKeyAfterTrade = _orderTradeLogic == null || _orderTradeLogic.ResetAllocationKeyAfterTrade;
			
			_validatorAggregator.RemoveAllValidators();

			if (_orderTradeLogic != null)
			{
				UnsubscribeFromOrderTradeLogic();
				_orderTradeLogic.Dispose();
			}

			_orderTradeLogic = TradeInterface.CreateOrderTradeLogic(_cache);

			if (_orderTradeLogic != null)
			{
				_orderTradeLogic.EnableAdvancedPriceValueFormats = true;
				_orderTradeLogic.EnableAdvancedAmountValueFormats = (ModuleProperties.ConfigMode & (int)ModuleConfigMode.Advanced) == (int)ModuleConfigMode.Advanced;
			}

			OnPropertyChanged(PropertyNameItems);

			if (_orderTradeLogic != null)
			{
				SubscribeToOrderTradeLogic(savedResetAllocationKeyAfterTrade);

				// The primary item is registered as a validator here; PopulateExistingOrders swaps
				// this entry when it replaces the primary item.
				_validatorAggregator.AddValidatorRange(new IValidator[] { _orderTradeLogic.OrderPrimary, _orderTradeLogic, _accountAllocationValidator });

				OnPropertyChanged("ValidationProvider");

				// In edit mode this starts loading the existing order from the cache.
				CacheRefresh(delayPostOfCanPlaceOrderProperty);
			}
		}

		/// <summary>
		/// Adds the primary item, then the stop-loss and take-profit items, and puts each into its
		/// adapter. Shell trading state and safety settings are copied in. BeginInit leaves changes
		/// deferred, and CacheRefresh, UpdateOrdersFromOrderList or RestoreModuleProperties ends
		/// that with EndInit once the deferral is seen. Trade logic events are hooked only when a
		/// trade logic exists.
		/// </summary>
		private void SubscribeToOrderTradeLogic(bool savedResetAllocationKeyAfterTrade)
		{
			if (_orderTradeLogic != null)
			{
				_orderTradeLogic.Add(OrderItemType.PrimaryOrder);
				_orderTradeLogic.Mode = OrderTradeLogicMode.Standard;
				// Mode change is not supported yet.
				_orderTradeLogic.ModeChangeAllowed = false;
				_orderTradeLogic.Add(OrderItemType.SecondaryStopLoss);
				_orderTradeLogic.Add(OrderItemType.SecondaryTakeProfit);

				PrimaryOrder.SetItem(_orderTradeLogic.OrderPrimary);
				StopLossOrder.SetItem(_orderTradeLogic.OrderSecondaryStopLoss);
				TakeProfitOrder.SetItem(_orderTradeLogic.OrderSecondaryTakeProfit);

				_orderTradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
				_orderTradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
				SetResetAllocationAfterTrade(savedResetAllocationKeyAfterTrade);

				_orderTradeLogic.BeginInit();
				_orderTradeLogic.OrdersRejected += OrderItemsOrdersRejected;
				_orderTradeLogic.OrdersPlaced += OrderItemsOrdersPlaced;
				_orderTradeLogic.PrimaryOrderClosed += OrderItemsOrdersClosed;
				_orderTradeLogic.OrdersChanged += OrderItemsOrdersChanged;
				_orderTradeLogic.DataChanged += OrderItemsDataChanged;
				_orderTradeLogic.UserMessage += OrderItemsUserMessage;
				_orderTradeLogic.BidAskChanged += OrderItemsBidAskChanged;
				_orderTradeLogic.PropertyChanged += OrderItemsPropertyChanged;
				_orderTradeLogic.ApproveOrders += OrderItemsApproveOrders;
				_orderTradeLogic.BeforeBeginExecuteOrders += OrderItemsBeforeBeginExecuteOrders;

				if (_orderTradeLogic.TradeLogic != null)
				{
					_orderTradeLogic.TradeLogic.PropertyChanged += TradeLogicOnPropertyChanged;
					_orderTradeLogic.TradeLogic.TradeStateUpdated += TradeLogicTradeStateUpdated;
					_orderTradeLogic.TradeLogic.TradeDataUpdated += TradeLogicTradeDataUpdated;
					_orderTradeLogic.TradeLogic.TradeFeedUpdate += TradeLogicTradeFeedUpdated;
					_orderTradeLogic.TradeLogic.MarketDepthSupportUpdated += TradeLogicMarketDepthSupportUpdated;
					_orderTradeLogic.TradeLogic.MarketInfoUpdated += TradeLogicMarketInfoUpdated;
					_orderTradeLogic.TradeLogic.ShowPreTradeDisclaimer += TradeLogicShowPreTradeDisclaimer;
				}
			}
		}

		/// <summary>
		/// Removes every handler that SubscribeToOrderTradeLogic adds, and drops this model's cache
		/// subscriptions. It then disposes and nulls the logic only while its trade logic exists
		/// and is not disposed; otherwise the field keeps its reference.
		/// </summary>
		private void UnsubscribeFromOrderTradeLogic()
		{
			if (_orderTradeLogic != null)
			{
				_orderTradeLogic.OrdersRejected -= OrderItemsOrdersRejected;
				_orderTradeLogic.OrdersPlaced -= OrderItemsOrdersPlaced;
				_orderTradeLogic.PrimaryOrderClosed -= OrderItemsOrdersClosed;
				_orderTradeLogic.OrdersChanged -= OrderItemsOrdersChanged;
				_orderTradeLogic.DataChanged -= OrderItemsDataChanged;
				_orderTradeLogic.UserMessage -= OrderItemsUserMessage;
				_orderTradeLogic.BidAskChanged -= OrderItemsBidAskChanged;
				_orderTradeLogic.PropertyChanged -= OrderItemsPropertyChanged;
				_orderTradeLogic.ApproveOrders -= OrderItemsApproveOrders;
				_orderTradeLogic.BeforeBeginExecuteOrders -= OrderItemsBeforeBeginExecuteOrders;

				if (_orderTradeLogic.TradeLogic != null)
				{
					_orderTradeLogic.TradeLogic.PropertyChanged -= TradeLogicOnPropertyChanged;
					_orderTradeLogic.TradeLogic.TradeStateUpdated -= TradeLogicTradeStateUpdated;
					_orderTradeLogic.TradeLogic.TradeDataUpdated -= TradeLogicTradeDataUpdated;
					_orderTradeLogic.TradeLogic.TradeFeedUpdate -= TradeLogicTradeFeedUpdated;
					_orderTradeLogic.TradeLogic.MarketDepthSupportUpdated -= TradeLogicMarketDepthSupportUpdated;
					_orderTradeLogic.TradeLogic.MarketInfoUpdated -= TradeLogicMarketInfoUpdated;
					_orderTradeLogic.TradeLogic.ShowPreTradeDisclaimer -= TradeLogicShowPreTradeDisclaimer;
				}

				if (_cache != null)
				{
					_cache.UnsubscribeAll(this);
				}

				if (_orderTradeLogic.TradeLogic != null && !_orderTradeLogic.TradeLogic.IsDisposed)
				{
					_orderTradeLogic.Dispose();
					_orderTradeLogic = null;
				}
			}
		}

		/// <summary>
		/// Skipped while any order is processing. It snapshots the primary and related order
		/// settings, rebuilds the order trade logic and clears the edit error. The new item's
		/// amount is saved as the module amount. With restoreProperties, the snapshot is replayed
		/// in one change batch. Without it, only the open/close choice is carried over, with the
		/// side set to Buy, and related orders are not restored.
		/// </summary>
		private void ResetOrderItems(bool restoreProperties = true)
		{
			if (IsProcessingOrders)
			{
				return;
			}

			double amount = PrimaryOrder.AmountValue;
			AmountInputFormat amountValueFormat = PrimaryOrder.AmountValueFormat;

			OrderType primaryOrderType = PrimaryOrder.OrderType;
			BuySellType primaryOrderBuySell = PrimaryOrder.BuySell;
			OpenCloseType primaryOrderOpenClose = PrimaryOrder.OpenClose;
			OrderDuration primaryOrderDuration = PrimaryOrder.OrderDuration;
			double primaryOrderStopLimitPrice = PrimaryOrder.StopLimitPrice;
			double primaryOrderTrailingStopPriceChangeThreshold = PrimaryOrder.TrailingStopPriceChangeThreshold;
			double primaryOrderTrailingStopPriceDistance = PrimaryOrder.TrailingStopPriceDistance;
			OrderType primaryOrderTakeProfitOrderType = TakeProfitOrder.OrderType;
			// These reads need the related adapters to hold items; the snapshot must be taken
			// before the rebuild swaps them.
			OpenOrderRelation primaryOrderTakeProfitOrderRelation = TakeProfitOrder.Item.OrderRelation;
			OrderType primaryOrderStopLossOrderType = StopLossOrder.OrderType;
			OpenOrderRelation primaryOrderStopLossOrderRelation = StopLossOrder.Item.OrderRelation;
			double primaryOrderStopLossOrderTrailingStopPriceChangeThreshold = StopLossOrder.TrailingStopPriceChangeThreshold;

			bool takeProfitActive = TakeProfitOrder.Active;
			bool stopLossActive = StopLossOrder.Active;

			UnsubscribeFromOrderTradeLogic();
			CreateAndSubscribeToOrderTradeLogic(true);

			ModuleProperties.EditOrdersErrorMessage = string.Empty;

			// Decided before the saved amount is overwritten, so a difference between the old
			// saved amount and the new item's amount is announced.
			bool raiseAmountChanged = ModuleProperties.Amount != PrimaryOrder.Amount;

			ModuleProperties.Amount = PrimaryOrder.Amount;
			ModuleProperties.AmountValue = PrimaryOrder.AmountValue;
			ModuleProperties.AmountValueFormat = PrimaryOrder.AmountValueFormat;

			if (_orderTradeLogic != null)
			{
				if (restoreProperties)
				{
					// Set order type and buy-sell-open-close as the edit mode would do on initialization
					// when the order id is initialized
					PrimaryOrder.Item.BeginChanges();
					PrimaryOrder.SetOrderType(primaryOrderType, false);
					PrimaryOrder.SetOrderDuration(primaryOrderDuration, false);
					PrimaryOrder.SetBuySellOpenClose(primaryOrderBuySell, primaryOrderOpenClose);
					PrimaryOrder.SetStopLimitPrice(primaryOrderStopLimitPrice);
						// For compatibility only. Not used anyway in this mode.
					PrimaryOrder.SetTrailingStopPriceDistance(primaryOrderTrailingStopPriceDistance);
						// for compatibility only - it distance is valid, it is not changed
					PrimaryOrder.SetTrailingStopPriceChangeThreshold(primaryOrderTrailingStopPriceChangeThreshold);
					PrimaryOrder.Item.EndChanges(false);

					// Related orders get their active flags before their types and relations are
					// set.
					TakeProfitOrder.Active = takeProfitActive;
					StopLossOrder.Active = stopLossActive;

					TakeProfitOrder.SetOrderType(primaryOrderTakeProfitOrderType, false);
					TakeProfitOrder.Item.OrderRelation = primaryOrderTakeProfitOrderRelation;

					StopLossOrder.SetOrderType(primaryOrderStopLossOrderType, false);
					StopLossOrder.Item.OrderRelation = primaryOrderStopLossOrderRelation;
					StopLossOrder.SetTrailingStopPriceChangeThreshold(
						primaryOrderStopLossOrderTrailingStopPriceChangeThreshold);
					// for compatibility only - it distance is valid, it is not changed

					TradingSafetyFlags operationMode = Shell == null || Shell.Settings == null ? TradingSafetyFlags.None : Shell.Settings.TradingSafetySettings;
					// When the ResetAfterTrade bit is set, the previous amount is
					// not restored and the new item's default stays.
					bool amountChangeAllowed = (operationMode & TradingSafetyFlags.ResetAfterTrade) == 0;

					if (amountChangeAllowed)
					{
						SetAmount(amount, amountValueFormat);
						// Once the earlier amount is restored, the Amount notification from this
						// method is dropped.
						raiseAmountChanged = false;
					}
				}
				else
				{
					// If not restoring properties, we must make sure that we still reset only items which are 
					// inherited from the edit mode and can be changed at any time - changing items which
					// were present in the module initially could cause amount to be changed (because it could affect 
					// max. initial amount), which is not desirable in allocated instruction mode
					if (primaryOrderOpenClose != OpenCloseType.None)
					{
						SetPrimaryOrderBuySellOpenCloseType(BuySellType.Buy, primaryOrderOpenClose);
					}

					// Don't restore related orders
				}
			}

			if (raiseAmountChanged)
			{
				OnPropertyChanged("Amount");
			}

			// Always raised here because CreateAndSubscribeToOrderTradeLogic was told to delay it.
			OnPropertyChanged("CanPlaceOrder");
		}

		/// <summary>
		/// Loads the order named by the saved id into the items. It does nothing outside edit mode
		/// or while processing, and leaves the items untouched when the id is not in the list. The
		/// primary validator is swapped around the new item. Related ids that are zero, negative or
		/// missing give null items, which are ignored, and each remaining item goes to its adapter
		/// by item type.
		/// </summary>
		private void PopulateExistingOrders()
		{
			if (ModuleProperties.OrderId == 0 || IsProcessingOrders)
			{
				return;
			}

			var orderInfo = GetOrderInfo(ModuleProperties.OrderId);

			if (orderInfo != null)
			{
			    // the 'Primary' order must certainly be set before Related ones in order to match their underlying instruments
				_validatorAggregator.RemoveValidator(_orderTradeLogic.OrderPrimary);
				PrimaryOrder.SetItem(CreateOrderItemForExistingOrder(ModuleProperties.OrderId));
				_validatorAggregator.AddValidator(_orderTradeLogic.OrderPrimary);
				
				var takeProfitItem = CreateOrderItemForExistingOrder(orderInfo.RelatedOrderId);
				var stopLossItem = CreateOrderItemForExistingOrder(orderInfo.RelatedSecondOrderId);

				PopulateExistingRelatedOrder(takeProfitItem);
				PopulateExistingRelatedOrder(stopLossItem);

				ModuleProperties.PopulateStopLossOrder(StopLossOrder);
				ModuleProperties.PopulateTakeProfitOrder(TakeProfitOrder);

				// Trailing stop mode is turned off for an existing trailing stop order.
				if (TradeHelper.IsTrailingStopOrder(PrimaryOrder.OrderType))
				{
					PrimaryOrder.TrailingStopMode = TrailingStopMode.Off;
				}

                if (ClientInformation!=null && orderInfo.AllocationKeyId > 0)
				{
					SetAllocationKey(ClientInformation.GetAllocationKey(orderInfo.AllocationKeyId));
				}

				// Re-applies the saved auto flag after the order's own key, so auto mode clears
				// the saved key id again.
				AllocationAutoCheckChanged(ModuleProperties.AllocationKeyAuto);
			}

			// Edit mode never resets the allocation key after a trade, whether or not the order
			// was found.
			SetResetAllocationAfterTrade(false);
			OnPropertyChanged("IsEditingOrders");
			OnPropertyChanged("ValidationProvider");

			if(orderInfo != null)
				TradeMakerId = orderInfo.TradeMakerId;

			if (TradeMakerId != 0 && Shell.IsFeatureEnabled(ClientStationFeature.TradeMaker))
			{
				OnShellMessageChanged(ClientStation.Strings.TradeMakerOrderModifyWarning,
				                      (int) StatusIcon.Information);
			}
		}

		private void PopulateExistingRelatedOrder(IOpenOrderItem item)
		{
			if (item != null)
			{
				switch (item.ItemType)
				{
					case OrderItemType.SecondaryTakeProfit:
						TakeProfitOrder.SetItem(item);
						TakeProfitOrder.Active = true;
						break;
					case OrderItemType.SecondaryStopLoss:
						StopLossOrder.SetItem(item);
						StopLossOrder.Active = true;
						break;
				}
			}
		}

		/// <summary>
		/// Returns null without order trade logic or for an id of zero or less.
		/// </summary>
		private IOpenOrderItem CreateOrderItemForExistingOrder(int orderId)
		{
			return _orderTradeLogic == null || orderId <= 0 ? null : _orderTradeLogic.Add(GetOrderInfo(orderId));
		}

		/// <summary>
		/// Requires a trade logic that allows property changes, no order in flight and no primary
		/// closed in edit mode.
		/// </summary>
		private void UpdateEnabledState()
		{
			bool tradeLogicIsValid = _orderTradeLogic != null && _orderTradeLogic.TradeLogic != null && _orderTradeLogic.TradeLogic.IsPropertyChangeAllowed;
			Enabled = tradeLogicIsValid && !IsProcessingOrders && !_ordersClosed;
		}

		/// <summary>
		/// True for an adapter whose item is an existing order that the user has deactivated. For
		/// example, an existing stop loss with its Active box cleared is cancelled before
		/// execution.
		/// </summary>
		private static bool IsCancellingOrder(IOpenOrderItemAdapter adapter)
		{
			return adapter != null && adapter.Item.OrderId != 0 && !adapter.Active;
		}

		/// <summary>
		/// Closing waits for pending cancels and in-flight orders, and never happens while a reject
		/// reason is shown.
		/// </summary>
		private void CloseModuleIfSafe()
		{
			if (_waitForCancel || IsProcessingOrders)
			{
				return;
			}
			if (_orderTradeLogic != null && !string.IsNullOrEmpty(_orderTradeLogic.RejectReasonText))
			{
				return;
			}
			OnCloseModule();
		}


		/// <summary>
		/// Instrument and Account changes also retarget the net value alerters; the listed
		/// amount-related names are relayed unchanged.
		/// </summary>
		private void TradeInterfacePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Instrument":
					SetNetValueAlertersInstrument();
					OnPropertyChanged("Instrument");
					break;

				case "Account":
					SetNetValueAlertersInstrument();
					OnPropertyChanged("Account");
					break;

				case "Amount":
				case "AmountValue":
				case "AmountValueFormat":
				case "SupportedAmountValueFormats":
				case "PriceToContractFactor":
					OnPropertyChanged(e.PropertyName);
					break;

				case "DayHighBid":
					OnPropertyChanged("DayHighBid");
					break;

				case "DayLowAsk":
					OnPropertyChanged("DayLowAsk");
					break;

				case "PercentChange":
					OnPropertyChanged("PercentChange");
					break;

				case "LastPrice":
					OnPropertyChanged("LastPrice");
					break;

				case "DisplayExchangeId":
					OnPropertyChanged("DisplayExchangeId");
					break;

				case "OptionRootInstrument":
					OnPropertyChanged("OptionRootInstrument");
					break;

				case "SpecificOptionInstrument":
					OnPropertyChanged("SpecificOptionInstrument");
					break;

				case "NetPosition":
					OnPropertyChanged("NetPosition");
					break;
			}
		}

		/// <summary>
		/// Each cancellation refreshes the order list; CancelledOrdersCacheUpdated decides whether
		/// the ticket may close.
		/// </summary>
		private void TradeInterfaceOrderCancelled(object sender, OrderCanceledEventArgs e)
		{
			CheckCancelledOrderStatus();
		}

		private void OrderItemsOrdersRejected(object sender, EventArgs e)
		{
			// The reason is read first because EditOrderOrPosition can rebuild _orderTradeLogic
			// through ResetOrderItems.
			var rejectReason = _orderTradeLogic.RejectReasonText ?? Strings.OrdersWereRejected;
			EditOrderOrPosition();
			UpdateEnabledState();

			OnPropertyChanged("CanPlaceOrder");
			OnPropertyChanged(AllProperties);
			OnShellMessageChanged(rejectReason, (int)StatusIcon.Error);
		}

		/// <summary>
		/// Applies only when not editing and the working order is not the primary item. With a
		/// position, the ticket hands off. A source-netting account opens an order module in OCO
		/// mode with the related order's values and opposite side. Any other account opens the
		/// related-orders module for the position, with the error attached. The ticket is then
		/// reset without restoring settings. With no position but a placed primary, the positions
		/// cache is checked instead.
		/// </summary>
		private void EditOrderOrPosition()
		{
			//If we are editing the underlying order and the order has encountered a pending problem when we check for positions we must display the order errors
			if (!IsEditingOrders && _orderTradeLogic.WorkingOrder != _orderTradeLogic.OrderPrimary)
				if (_orderTradeLogic.Position != null)
				{
					string nextModule;
					ModuleParameters mp;

					// The take-profit adapter is used when its item is a take-profit order, and
					// the stop loss otherwise.
					var relatedOrder = TakeProfitOrder.Item.IsTakeProfitOrder ? TakeProfitOrder : StopLossOrder;

					if (Account.NettingMode == PositionNettingMode.Source)
					{
						mp = new ModuleParameters
						{
							Account = Account.AccountId,
							Amount = relatedOrder.Amount,
							BuySell = TradeHelper.OppositeBuySell(relatedOrder.BuySell),
							OrderPrice = relatedOrder.Price,
							OrderType = relatedOrder.OrderType
						};
						mp.Instruments.Add(Instrument);
						mp["Mode"] = "OCO";

						nextModule = ModuleNames.GetAddEditOrderModuleName(Instrument.Type);
					}
					else
					{
						mp = new ModuleParameters
						{
							PositionId = _orderTradeLogic.Position.OrderId,
							Account = Account.AccountId
						};

						ModuleProperties.PopulateModuleParameters(mp, TakeProfitOrder, StopLossOrder);

						nextModule = ModuleNames.GetAddEditRelatedOrdersModuleName(Instrument.Type);
					}

					AddOrdersRejectedErrorMessage(mp);

					Shell.LaunchModule(nextModule, mp, LaunchState.Normal);
					ResetOrderItems(false);
				}
				else if (_orderTradeLogic.OrderPrimary.OrderId != 0)
				{
					CheckIfCurrentOrderIsFilled();
				}
		}

		/// <summary>
		/// Disables the ticket until RefreshPositionsCacheHandler runs and recomputes Enabled.
		/// </summary>
		private void CheckIfCurrentOrderIsFilled()
		{
			Enabled = false;
			if (_cache != null)
			{
				_cache.RefreshPositionsList(Shell.Connection.ClientId, RefreshPositionsCacheHandler, null, false);
			}
		}

		/// <summary>
		/// Unsubscribes itself first so that it runs once per refresh. A position is looked up
		/// first by the primary order's related position and then by the order trade logic's
		/// position id. A found position opens its related-orders module. Failing that, a placed
		/// primary reopens the add-order module with that order id. Either way, or with neither,
		/// the ticket is reset without restoring and re-enabled as state allows.
		/// </summary>
		private void RefreshPositionsCacheHandler(object sender, CacheUpdatedEventArgs e)
		{
			PositionInfo positionInfo = null;
			_cache.UnsubscribePositionsListUpdated(RefreshPositionsCacheHandler);

			ModuleParameters mp;

			if (_orderTradeLogic.OrderPrimary != null && _orderTradeLogic.OrderPrimary.OrderId != 0 && _cache != null)
			{
				int index;
				positionInfo = _cache.GetRelatedPositionInfo(_orderTradeLogic.OrderPrimary.OrderId,
													Account.AccountId, out index);
			}
			else if (_orderTradeLogic.Position != null && _orderTradeLogic.Position.OrderId != 0 && _cache != null)
			{
				int index;
				positionInfo = _cache.GetPositionInfo(_orderTradeLogic.Position.OrderId, Account.AccountId, out index);
			}

			#region Refreshed positions list - position or order found (or not)

			mp = new ModuleParameters { Account = Account.AccountId };

			AddOrdersRejectedErrorMessage(mp);
			ModuleProperties.PopulateModuleParameters(mp, TakeProfitOrder, StopLossOrder);

			if (positionInfo != null)
			{
				mp.PositionId = positionInfo.PositionId;

				// A position in the tolerance level has been found
				string nextModule = ModuleNames.GetAddEditRelatedOrdersModuleName(positionInfo);
				Shell.LaunchModule(nextModule, mp, LaunchState.Normal);
			}
			else if (_orderTradeLogic.OrderPrimary != null && _orderTradeLogic.OrderPrimary.OrderId != 0)
			{
				//no position found within the tolerance level and order was rejected
				//you get to try again with the order module
				mp.OrderId = _orderTradeLogic.OrderPrimary.OrderId;
				string nextModule = ModuleNames.GetAddOrderModuleName(Instrument.Type);
				Shell.LaunchModule(nextModule, mp, LaunchState.Normal);
			}

			#endregion Refreshed positions list - position or order found (or not)

			ResetOrderItems(false);
			UpdateEnabledState();
		}

		/// <summary>
		/// An empty reject text counts as missing and is replaced by the generic rejection message.
		/// </summary>
		private void AddOrdersRejectedErrorMessage(ModuleParameters mp)
		{
			if (mp == null || _orderTradeLogic == null)
				return;

			var errorMessage = string.IsNullOrEmpty(_orderTradeLogic.RejectReasonText) ? Strings.OrdersWereRejected : _orderTradeLogic.RejectReasonText;

			mp["ErrorMessage"] = errorMessage;
		}

		/// <summary>
		/// In edit mode the ticket closes if safe; a pending cancel defers closing to
		/// CancelledOrdersCacheUpdated. For a new order, the items are rebuilt with the previous
		/// settings restored.
		/// </summary>
		private void OrderItemsOrdersPlaced(object sender, EventArgs e)
		{
			if (OrderId != 0)
			{
				CloseModuleIfSafe();
			}
			else
			{
				ResetOrderItems();
				OnShellMessageChanged(Strings.OrdersWerePlaced, (int)StatusIcon.Information);
			}

			OnOrderPlaced();
		}

		/// <summary>
		/// Only edit mode reacts; the closed message is withheld when a reject reason exists.
		/// </summary>
		private void OrderItemsOrdersClosed(object sender, EventArgs e)
		{
			if (IsEditingOrders)
			{
				_ordersClosed = true;
				UpdateEnabledState();

				if (string.IsNullOrEmpty(_orderTradeLogic.RejectReasonText))
				{
					OnShellMessageChanged(Strings.OrdersWereClosed, (int)StatusIcon.Information);
				}
			}
		}

		/// <summary>
		/// The changed message is shown only when no other shell message is current.
		/// </summary>
		private void OrderItemsOrdersChanged(object sender, EventArgs e)
		{
			OnPropertyChanged(AllProperties);
			if (string.IsNullOrEmpty(LastShellMessage))
				OnShellMessageChanged(Strings.OrdersWereChanged, (int)StatusIcon.Information);
		}

		/// <summary>
		/// Updates are dropped while the trade logic is suspended or the order trade logic is
		/// working.
		/// </summary>
		private void OrderItemsDataChanged(object sender, EventArgs e)
		{
			if (_orderTradeLogic.TradeLogic.IsSuspended || _orderTradeLogic.Working)
			{
				return;
			}

			OnPropertyChanged("PriceData");
			OnPropertyChanged(AllProperties);
		}

		/// <summary>
		/// During existing-order loading, empty messages are dropped. Message types outside Info,
		/// Warning and Error are passed on as -1.
		/// </summary>
		private void OrderItemsUserMessage(object sender, MessageEventArgs e)
		{
			if (_initalizingExistingOrder && string.IsNullOrEmpty(e.Text))
			{
				return;
			}

			int messageType = -1;
			switch (e.MessageType)
			{
				case MessageType.Info:
					messageType = (int)StatusIcon.Information;
					break;
				case MessageType.Warning:
					messageType = (int)StatusIcon.Warning;
					break;
				case MessageType.Error:
					messageType = (int)StatusIcon.Error;
					break;
			}

			OnShellMessageChanged(e.Text, messageType);
		}

		private void OrderItemsBidAskChanged(object sender, EventArgs e)
		{
			if (HasValidPrices)
			{
				OnPropertyChanged("BidAsk");
			}

			// A market order's displayed price follows the market, so each valid bid/ask change
			// refreshes OrderPrice.
			if (TradeHelper.IsMarketOrder(PrimaryOrder.OrderType) && _orderTradeLogic.TradeLogic != null && _orderTradeLogic.TradeLogic.IsTradeDataValid)
			{
				// Market order must be updated according to the bid/ask change
				OnPropertyChanged("OrderPrice");
			}
		}

		private bool HasValidBidPrices
		{
			get
			{
				return _orderTradeLogic != null && _orderTradeLogic.TradeLogic != null &&
					   _orderTradeLogic.TradeLogic.HasValidPrice(MarketSide.Bid);
			}
		}

		private bool HasValidAskPrices
		{
			get
			{
				return _orderTradeLogic != null && _orderTradeLogic.TradeLogic != null &&
					   _orderTradeLogic.TradeLogic.HasValidPrice(MarketSide.Ask);
			}
		}

		/// <summary>
		/// Both sides must be valid; feed values and BidAsk notifications depend on this stricter
		/// test.
		/// </summary>
		private bool HasValidPrices
		{
			get
			{
				return HasValidBidPrices && HasValidAskPrices;
			}
		}

		private void OrderItemsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "SupportedOrderRelations":
					OnPropertyChanged("SupportedOrderRelations");
					OnPropertyChanged("AllProperties");
					break;
				case "BuySell":
					UpdateMarginVisibility();
					OnPropertyChanged("BuySell");
					break;
				case "OrderType":
					OnPropertyChanged("OrderType");
					break;
				case "Instrument":
					OnPropertyChanged("Instrument");
					break;
			}
		}

		/// <summary>
		/// A new item can change all three amount values at once, so all three are raised.
		/// </summary>
		private void PrimaryOrderPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Price":
					OnPropertyChanged("OrderPrice");
					break;
				case "Item":
					OnPropertyChanged("Amount");
					OnPropertyChanged("AmountValue");
					OnPropertyChanged("AmountValueFormat");
					break;
				case "Amount":
				case "AmountValue":
				case "AmountValueFormat":
					OnPropertyChanged(e.PropertyName);
					break;
			}
		}

		private void ValidatorAggregatorValidationResultChanged(object sender, EventArgs e)
		{
			OnPropertyChanged("ValidationResult");
			OnPropertyChanged("CanPlaceOrder");
		}

		private void OrderItemsApproveOrders(object sender, ApproveOrdersEventArgs e)
		{
			OnApproveOrders(e);
		}

		private void TradeLogicShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
		{
			ShowPreTradeDisclaimer.SafeInvoke(this, e);
		}

		/// <summary>
		/// Runs just before execution. Each deactivated existing related order is cancelled through
		/// the trade interface, and the ticket is disabled. _waitForCancel then holds off closing
		/// until the cancelled orders leave the order list.
		/// </summary>
		private void OrderItemsBeforeBeginExecuteOrders(object sender, EventArgs e)
		{
			_requestCancelStopLossOrder = IsCancellingOrder(StopLossOrder);
			_requestCancelTakeProfitOrder = IsCancellingOrder(TakeProfitOrder);

			if (_requestCancelTakeProfitOrder)
			{
				_waitForCancel = true;
				Enabled = false;
				TradeInterface.RequestCancelOrder(Account.AccountId, TakeProfitOrder.Item.OrderId);
			}

			if (_requestCancelStopLossOrder)
			{
				_waitForCancel = true;
				Enabled = false;
				TradeInterface.RequestCancelOrder(Account.AccountId, StopLossOrder.Item.OrderId);
			}
		}

		#region TradeLogic Change properties

		/// <summary>
		/// Goes through the setters, so each value raises its notification even when it is already
		/// NaN.
		/// </summary>
		private void ResetTradeFeedValues()
		{
			DayHighBid = Double.NaN;
			DayLowAsk = Double.NaN;
			PercentChange = Double.NaN;
			OpenInterest = Double.NaN;
			LastPrice = Double.NaN;
			DisplayExchangeId = -1;

			GreeksVolatilityBid = double.NaN;
			GreeksVolatilityAsk = double.NaN;
			GreeksVolatilityMid = double.NaN;
			GreeksDeltaMid = double.NaN;
			GreeksGammaMid = double.NaN;
			GreeksRhoMid = double.NaN;
			GreeksThetaMid = double.NaN;
			GreeksVegaMid = double.NaN;
		}

		/// <summary>
		/// With false, as from RestoreModuleProperties, only the alerters, the allocation check and
		/// the Instrument notification run. With true, the feed values are cleared and the primary
		/// duration is copied to the saved settings and the adapter, keeping its user-set flag.
		/// Related orders may be activated, and the stop loss gets the instrument's default stop
		/// type unless the user chose one.
		/// </summary>
		private void OnInstrumentChanged(bool actualInstrumentChanged)
		{
			SetNetValueAlertersInstrument();
			_accountAllocationValidator.ValidateAccountAllocation(Account, TradeInterface);

			if (actualInstrumentChanged)
			{
				ResetTradeFeedValues();
				
				if(_orderTradeLogic.OrderPrimary != null)
				{
					ModuleProperties.OrderDuration = _orderTradeLogic.OrderPrimary.OrderDuration.Duration;
					ModuleProperties.OrderDurationPeriod = _orderTradeLogic.OrderPrimary.OrderDuration.DurationPeriod;
					ModuleProperties.OrderExpiryDate = _orderTradeLogic.OrderPrimary.OrderDuration.ExpiryDate;
					
					if(PrimaryOrder != null)
						PrimaryOrder.SetOrderDuration(_orderTradeLogic.OrderPrimary.OrderDuration, _orderTradeLogic.OrderPrimary.IsOrderDurationSetByUser);
				}

				ActivateRelatedOrdersIfNeeded();

				if (_orderTradeLogic.Instrument != null &&
					_orderTradeLogic.OrderSecondaryStopLoss != null &&
					!_orderTradeLogic.OrderSecondaryStopLoss.IsOrderTypeSetByUser)
				{

					_orderTradeLogic.OrderSecondaryStopLoss.SetOrderType(ClientStation.Shell.Instruments.GetPriceDistanceData(_orderTradeLogic.Instrument).DefaultStopType(_orderTradeLogic.OrderSecondaryStopLoss.BuySell), false);
				}
			}

			OnPropertyChanged("Instrument");
		}

		/// <summary>
		/// Events arriving after the order trade logic is gone are ignored.
		/// </summary>
		private void TradeLogicOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (_orderTradeLogic == null)
			{
				return;
			}

			switch (e.PropertyName)
			{
				case "Instrument":
					// order item notifies instrument model about pending instrument change which can be later changed by the solidified instrument notification
					OnInstrumentChanged(true);
					break;
				case "Amount":
				case "AmountValue":
				case "AmountValueFormat":
				case "SupportedAmountValueFormats":
					OnPropertyChanged(e.PropertyName);
					break;
				case "Account":
					// Pushes the model's account into the order trade logic, then revalidates the
					// allocation and margin visibility.
					_orderTradeLogic.Account = Account.AccountId;
					SetNetValueAlertersInstrument();
					_accountAllocationValidator.ValidateAccountAllocation(Account, TradeInterface);
					UpdateMarginVisibility();
					OnPropertyChanged("Account");
					break;
				case "AllocationKey":
				case "AutoAllocationKeySelectionEnabled":
					// Allocation, build-up and trading-state changes each rerun validation on the
					// order trade logic.
					_orderTradeLogic.Validate();
					OnPropertyChanged("Allocation");
					break;
				case "PositionBuildUp":
					// no statistics event, because property is not exposed to the user
					_orderTradeLogic.Validate();
					OnPropertyChanged("PositionBuildUp");
					break;
				case "IsTradingEnabled":
					_orderTradeLogic.Validate();
					break;
				case "SupportedOrderBuySellTypes":
					OnPropertyChanged("SupportedOrderBuySellTypes");
					// The dynamic restore runs at most once per trade interface change, because
					// the flag is cleared before restoring.
					if (TradeInterface.NeedsDynamicRestore && _dynamicPropertiesRestoreNecessary)
					{
						_dynamicPropertiesRestoreNecessary = false;
						RestoreModuleProperties(true);
					}
					break;
				case "OrderDuration":
					// in orders, order duration can change and expiry date has to be also set
					// in orders with EXH and Basket orders, order duration is valid from Easy User Configuration
					// and must not change
					if (_orderTradeLogic.OrderPrimary != null)
					{
						ModuleProperties.OrderDuration = _orderTradeLogic.OrderPrimary.OrderDuration.Duration;
						ModuleProperties.OrderDurationPeriod = _orderTradeLogic.OrderPrimary.OrderDuration.DurationPeriod;
						ModuleProperties.OrderExpiryDate = _orderTradeLogic.OrderPrimary.OrderDuration.ExpiryDate;
					}
					// update order duration reflects when setting from configuration changed during dynamic restore
					// (see above). This is expected side effect.
					break;
				case "OrderPrice":
				case "OrderType":
					OnPropertyChanged(e.PropertyName);
					break;
			}
		}

		private void TradeLogicTradeStateUpdated(object sender, EventArgs e)
		{
			// For tradelogic that means that the instrument state has changed
			UpdateEnabledState();

			OnPropertyChanged("CanPlaceOrder");
			OnPropertyChanged("OpenInterest");
			OnPropertyChanged("BoxedPrice");

			OnTradeStateUpdated();
		}

		private void TradeLogicTradeDataUpdated(object sender, EventArgs e)
		{
			OnTradeDataUpdated();
		}

		/// <summary>
		/// Only fields present in this update are applied; the others keep their last value. The
		/// exchange id is truncated to an int.
		/// </summary>
		private void TradeLogicTradeFeedUpdated(object sender, TradeFeedUpdateEventArgs e)
		{
			FeedData newData;

			if (e.GetFieldData(TradeFeedField.DayHighBid, out newData))
			{
				DayHighBid = newData.Value;
			}
			if (e.GetFieldData(TradeFeedField.DayLowAsk, out newData))
			{
				DayLowAsk = newData.Value;
			}
			if (e.GetFieldData(TradeFeedField.OpenInterest, out newData))
			{
				OpenInterest = newData.Value;
			}
			if (e.GetFieldData(TradeFeedField.PercentChange, out newData))
			{
				PercentChange = newData.Value;
			}
			if (e.GetFieldData(TradeFeedField.LastPrice, out newData))
			{
				LastPrice = newData.Value;
			}
			if (e.GetFieldData(TradeFeedField.DisplayExchangeId, out newData))
			{
				DisplayExchangeId = (int)newData.Value;
			}
			if (e.GetFieldData(TradeFeedField.VolatilityBid, out newData))
			{
				GreeksVolatilityBid = newData.Value;
			}
			if (e.GetFieldData(TradeFeedField.VolatilityAsk, out newData))
			{
				GreeksVolatilityAsk = newData.Value;
			}
			if (e.GetFieldData(TradeFeedField.VolatilityMid, out newData))
			{
				GreeksVolatilityMid = newData.Value;
			}
			if (e.GetFieldData(TradeFeedField.DeltaMid, out newData))
			{
				GreeksDeltaMid = newData.Value;
			}
			if (e.GetFieldData(TradeFeedField.GammaMid, out newData))
			{
				GreeksGammaMid = newData.Value;
			}
			if (e.GetFieldData(TradeFeedField.RhoMid, out newData))
			{
				GreeksRhoMid = newData.Value;
			}
			if (e.GetFieldData(TradeFeedField.ThetaMid, out newData))
			{
				GreeksThetaMid = newData.Value;
			}
			if (e.GetFieldData(TradeFeedField.VegaMid, out newData))
			{
				GreeksVegaMid = newData.Value;
			}

			TradeFeedUpdated.SafeInvoke(sender, e);
		}

		private void TradeLogicMarketInfoUpdated(object sender, EventArgs eventArgs)
		{
			MarketInfoUpdated.SafeInvoke(sender, eventArgs);
		}

		private void TradeLogicMarketDepthSupportUpdated(object sender, EventArgs eventArgs)
		{
			MarketDepthSupportUpdated.SafeInvoke(sender, eventArgs);
		}

		#endregion

		/// <summary>
		/// The entry point for a new order list; it also loads the existing order when editing.
		/// </summary>
		public void SetOrderList(OrderInfoList list)
		{
			_orderList = list;
			UpdateOrdersFromOrderList();
		}

		/// <summary>
		/// Skipped while a request is pending or after Dispose. Without logic it only announces
		/// Enabled. For a new order it syncs the account, ends any deferred init and announces
		/// state; CanPlaceOrder can be held back for ResetOrderItems. In edit mode it only starts
		/// an asynchronous order list refresh, and CacheOrdersUpdated continues from there.
		/// </summary>
		private void CacheRefresh(bool delayPostOfCanPlaceOrderProperty = false)
		{
			if (_initializingCache || _cache == null)
			{
				return;
			}

			if (_orderTradeLogic == null)
			{
				OnPropertyChanged("Enabled");
				return;
			}

			if (ModuleProperties.OrderId == 0)
			{
				// In the normal mode, when placing a new order the order account is updated from the account
				// information in the order model. In the edit mode this is done from UpdateOrderFromOrderList
				// which calls the PopulateExistingOrders.
				if (Account != null && _orderTradeLogic.Account != Account.AccountId)
				{
					_orderTradeLogic.Account = Account.AccountId;
				}

				if (_orderTradeLogic.IsChangesDefered)
				{
					_orderTradeLogic.EndInit();
				}

				if (_raiseDeferredEnabledChanged)
				{
					OnPropertyChanged("Enabled");
				}

				if (!delayPostOfCanPlaceOrderProperty)
				{
					OnPropertyChanged("CanPlaceOrder");
				}

				OnPropertyChanged(AllProperties);
			}
			else
			{
				_initializingCache = true;
				_cache.RefreshOrdersList(Shell.Connection.ClientId, CacheOrdersUpdated, null, false);
			}
		}

		private void CheckCancelledOrderStatus()
		{
			if (_cache == null)
			{
				return;
			}

			_cache.RefreshOrdersList(Shell.Connection.ClientId, CancelledOrdersCacheUpdated, null, false);
		}

		/// <summary>
		/// Acts only on the reply to CacheRefresh's request, clearing the flag before loading the
		/// list for the event's account.
		/// </summary>
		private void CacheOrdersUpdated(object sender, CacheUpdatedEventArgs e)
		{
			if (!_initializingCache || _cache == null)
			{
				return;
			}

			_initializingCache = false;
			SetOrderList(_cache.GetOrderInfoList(e.Account.AccountId, null, InstrumentTypes.All));
		}

		/// <summary>
		/// The finally block clears both flags even if loading throws, so a deferred Enabled
		/// notification is raised at most once.
		/// </summary>
		private void UpdateOrdersFromOrderList()
		{
			if (_orderTradeLogic == null)
			{
				OnPropertyChanged("Enabled");
				return;
			}

			try
			{
				_initalizingExistingOrder = true;

				// In the normal mode, when placing a new order the order account is updated from the account
				// information in the order model. In the edit mode, the PopulateExistingOrders is responsible for updating
				// the account.
				if (Account != null && _orderTradeLogic.Account != Account.AccountId)
				{
					_orderTradeLogic.Account = Account.AccountId;
				}

				PopulateExistingOrders();

				if (_orderTradeLogic.IsChangesDefered)
				{
					_orderTradeLogic.EndInit();
				}

				if (_raiseDeferredEnabledChanged)
				{
					OnPropertyChanged("Enabled");
				}

				OnPropertyChanged("CanPlaceOrder");
				OnPropertyChanged(AllProperties);
			}
			finally
			{
				_initalizingExistingOrder = false;
				_raiseDeferredEnabledChanged = false;
			}
		}

		/// <summary>
		/// The list is always refreshed. A related order counts as closed if no cancel was
		/// requested for it, or if its id is gone from the list. For example, with only the stop
		/// loss requested and its id absent, both counts are true and the ticket may close. If the
		/// id is still listed, waiting goes on until the next cancel event.
		/// </summary>
		private void CancelledOrdersCacheUpdated(object sender, CacheUpdatedEventArgs e)
		{
			if (_cache == null)
			{
				return;
			}

			_orderList = _cache.GetOrderInfoList(Account.AccountId, null, InstrumentTypes.All);

			if (_orderTradeLogic == null ||
				_orderTradeLogic.OrderSecondaryStopLoss == null ||
				_orderTradeLogic.OrderSecondaryTakeProfit == null)
			{
				return;
			}

			bool closedTakeProfit = !_requestCancelTakeProfitOrder;
			bool closedStopLoss = !_requestCancelStopLossOrder;

			if (_requestCancelTakeProfitOrder)
			{
				closedTakeProfit = !OrderExists(_orderTradeLogic.OrderSecondaryTakeProfit.OrderId);
			}

			if (_requestCancelStopLossOrder)
			{
				closedStopLoss = !OrderExists(_orderTradeLogic.OrderSecondaryStopLoss.OrderId);
			}

			if (closedTakeProfit && closedStopLoss)
			{
				_waitForCancel = false;
				CloseModuleIfSafe();
			}
		}

		/// <summary>
		/// A linear scan by id; a null list means no order exists.
		/// </summary>
		private bool OrderExists(int orderId)
		{
			if (_orderList != null)
			{
				foreach (var info in _orderList)
				{
					if (info.OrderId == orderId)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first matching entry, or null when the id is absent or no list is loaded.
		/// </summary>
		private OrderInfo GetOrderInfo(int orderId)
		{
		    var orderList = _orderList;     // save it in case it's replaced in result of some event triggered by the cache update
			if (orderList != null)
			{
				foreach (var info in orderList)
					if (info.OrderId == orderId)
						return info;
			}

			return null;
		}

		/// <summary>
		/// Related orders are prefilled only when the instrument asks for it, the order trade logic
		/// supports both Oco and Is relations, and the settings enable the panel. For example, Oco
		/// alone fails the mask test. Each related order becomes active only if it has at least one
		/// supported type. The panel is then expanded, with setters suspended again only if they
		/// were suspended before.
		/// </summary>
		private void ActivateRelatedOrdersIfNeeded()
		{
			if (_orderTradeLogic.Instrument != null &&
				ClientStation.Shell.Instruments.GetPriceDistanceData(_orderTradeLogic.Instrument).PrefillRelatedOrdersForOrders &&
				(_orderTradeLogic.SupportedOrderRelations & (OrderRelationTypes.Oco | OrderRelationTypes.Is)) == (OrderRelationTypes.Oco | OrderRelationTypes.Is) &&
				RelatedOrdersPanelEnabledFromSettings)
			{
				_orderTradeLogic.Mode = OrderTradeLogicMode.Standard;

				_orderTradeLogic.OrderSecondaryTakeProfit.Active = (_orderTradeLogic.OrderSecondaryTakeProfit.SupportedOrderTypes != null && _orderTradeLogic.OrderSecondaryTakeProfit.SupportedOrderTypes.Length != 0);
				_orderTradeLogic.OrderSecondaryStopLoss.Active = (_orderTradeLogic.OrderSecondaryStopLoss.SupportedOrderTypes != null && _orderTradeLogic.OrderSecondaryStopLoss.SupportedOrderTypes.Length != 0);

				// Related orders are always active after they are changed to be active but related orders panel
				// must be enabled from settings for related orders to be created initially.
				bool setterSwitch = ModuleProperties.AreSettersSwitchedOn;
				ModuleProperties.ResumePropertySetters();
				RelatedOrdersPanelCollapsed = false;

				if (!setterSwitch)
					ModuleProperties.SuspendPropertySetters();
			}
		}

		/// <summary>
		/// Runs when the trade logic is suspended, or on a dynamic restore. A non-dynamic restore
		/// first replays the account and instrument handling skipped during suspension. Saved
		/// primary settings are applied in one change batch in the order type, duration, side,
		/// trailing step and price, and sentinel values skip a step: Undefined, None, zero or
		/// negative, or NaN. Allocation and amount follow. Deferred init is then ended and the
		/// trade logic resumed.
		/// </summary>
		private void RestoreModuleProperties(bool dynamicUpdate)
		{
			if (_orderTradeLogic != null && _orderTradeLogic.TradeLogic != null && (_orderTradeLogic.TradeLogic.IsSuspended || dynamicUpdate))
			{
				if (!dynamicUpdate)
				{
					// Due to suspension in tradeinterface SetInstrument method, expctation of this method is that
					// the modulpe proeprty setters defferd when instrument cannot be set because it is expired or
					// not inputted are applied (most notably, setting of AllocationKeyId, Account, ...)
					TradeLogicOnPropertyChanged(_orderTradeLogic.TradeLogic, new PropertyChangedEventArgs("Account"));
					OnInstrumentChanged(false);
				}

				RestoreCollapsiblePanels();

				if (ModuleProperties != null)
				{
					// this happens when module properties default instrument is a CASH and tradelogic adjusts OpenCloseType to Open
					if (ModuleProperties.Instrument != null && (ModuleProperties.Instrument.Type & InstrumentTypes.CASH) != 0)
					{
						// Set default back to open (and thus also BuySellType to Buy) so that it can be overridden by the settings
						ModuleProperties.OpenCloseType = OpenCloseType.Open;
					}

					PrimaryOrder.Item.BeginChanges();

					if (ModuleProperties.OrderType != OrderType.Undefined)
						SetPrimaryOrderType(ModuleProperties.OrderType, false);

					if (ModuleProperties.OrderDuration != DurationType.None)
						SetPrimaryOrderDuration(ModuleProperties.OrderDuration, ModuleProperties.OrderExpiryDate, ModuleProperties.OrderDurationPeriod,false);

					if (ModuleProperties.BuySellType != BuySellType.None)
						SetPrimaryOrderBuySellOpenCloseType(ModuleProperties.BuySellType, ModuleProperties.OpenCloseType);

					if (ModuleProperties.TrailingStep > 0)
					{
						SetPrimaryOrderTrailingStep(ModuleProperties.TrailingStep, false);
					}

					if (!Double.IsNaN(ModuleProperties.Price))
					{
						PrimaryOrder.SetPrice(ModuleProperties.Price, true);
					}

					PrimaryOrder.Item.EndChanges(false);
				}

				RestoreAllocationProperties();
				RestoreGeneralProperties();

				if (_orderTradeLogic.IsChangesDefered)
				{
					_orderTradeLogic.EndInit();
				}

				TradeInterface.ResumeTradeLogic();
			}
		}

		private void RestoreGeneralProperties()
		{
			// Invalid amount or amount format means that this setter was not called and the
			// preconditions for calling it werent met.
			if (!Double.IsNaN(ModuleProperties.AmountValue) && ModuleProperties.AmountValueFormat != AmountInputFormat.None)
			{
				SetAmount(ModuleProperties.AmountValue, ModuleProperties.AmountValueFormat);
			}
		}

		/// <summary>
		/// The key is set before the auto flag, so turning auto on clears the saved key id again;
		/// build-up is applied last.
		/// </summary>
		private void RestoreAllocationProperties()
		{
			if (ClientInformation != null && ModuleProperties.AllocationKeyId > 0)
			{
				var key = ClientInformation.GetAllocationKey(ModuleProperties.AllocationKeyId);
				SetAllocationKey(key);
			}

			AllocationAutoCheckChanged(ModuleProperties.AllocationKeyAuto);
			SetPositionBuildUp(ModuleProperties.AllocationPositionBuildUp);
		}

		/// <summary>
		/// Writes the saved panel states back through the setters, so panels whose setters notify
		/// refresh their views.
		/// </summary>
		private void RestoreCollapsiblePanels()
		{
			MarginPanelEnabledFromSettings = ModuleProperties.MarginPanelVisible;
			MarginPanelCollapsed = ModuleProperties.MarginPanelCollapsed;
			InformationPanelCollapsed = ModuleProperties.InformationPanelCollapsed;
			GreeksPanelCollapsed = ModuleProperties.GreeksPanelCollapsed;
			RelatedOrdersPanelCollapsed = ModuleProperties.RelatedOrdersPanelCollapsed;
			RelatedOrdersPanelEnabledFromSettings = ModuleProperties.RelatedOrdersPanelVisible;
			AaopInfoPanelCollapsed = ModuleProperties.AaopInfoPanelCollapsed;
		}

		/// <summary>
		/// A linear scan for an exact side and open/close pair; false when the adapter or its list
		/// is missing.
		/// </summary>
		private bool IsSupportedBuySellType(BuySellType buySell, OpenCloseType openClose)
		{
			if (PrimaryOrder != null && PrimaryOrder.SupportedBuySellTypes != null)
			{
				foreach (var item in PrimaryOrder.SupportedBuySellTypes)
				{
					if (item.BuySell == buySell && item.OpenClose == openClose)
					{
						return true;
					}
				}
			}
			return false;
		}

		#region Event invocator methods

		private void OnApproveOrders(ApproveOrdersEventArgs e)
		{
			ApproveOrders.SafeInvoke(this, e);
		}

		private void OnCloseModule()
		{
			CloseModule.SafeInvoke(this, EventArgs.Empty);
		}

		#endregion

		/// <summary>
		/// Releases the options model and the adapters first, then the cache and the validator.
		/// Because _cache is null by the time UnsubscribeFromOrderTradeLogic runs, its cache step
		/// is skipped. The base is disposed last.
		/// </summary>
		public override void Dispose()
		{
			if (ContractOptionsModel != null)
			{
				this.ContractOptionsModel.Dispose();
				this.ContractOptionsModel = null;
			}

			if (PrimaryOrder != null)
			{
				PrimaryOrder.PropertyChanged -= PrimaryOrderPropertyChanged;
				PrimaryOrder.Dispose();
				PrimaryOrder = null;
			}

			if (StopLossOrder != null)
			{
				StopLossOrder.Dispose();
				StopLossOrder = null;
			}

			if (TakeProfitOrder != null)
			{
				TakeProfitOrder.Dispose();
				TakeProfitOrder = null;
			}

			if (_cache != null)
			{
				_cache.UnsubscribeAll(this);
				_cache = null;
			}

			if (_validatorAggregator != null)
			{
				_validatorAggregator.ValidationResultChanged -= ValidatorAggregatorValidationResultChanged;
				_validatorAggregator.Dispose();
			}

			UnsubscribeFromTradeInterface();
			UnsubscribeFromOrderTradeLogic();

			base.Dispose();
		}

		public bool AaopInfoPanelCollapsed
		{
			get
			{
				return ModuleProperties.AaopInfoPanelCollapsed;
			}
			set
			{
				ModuleProperties.AaopInfoPanelCollapsed = value;
				OnPropertyChanged("AaopInfoPanelCollapsed");
			}
		}

		public IAaopInfoModel CreateAaopInfoModel()
		{
			return ModelFactory.CreateAaopInfoModel(this, Shell, ModuleProperties);
		}

		public bool IsMarketDepthSupported
		{
			get
			{
				return _orderTradeLogic != null &&
					   _orderTradeLogic.TradeLogic != null &&
					   _orderTradeLogic.TradeLogic.IsMarketDepthSupported;
			}
		}

		public PriceAttributes PriceAttributes
		{
			get
			{
				// PriceAttributes.None when either logic object is missing.
				return _orderTradeLogic != null && _orderTradeLogic.TradeLogic != null ? _orderTradeLogic.TradeLogic.PriceAttributes : PriceAttributes.None;
			}
		}

		public bool MarketDepthPanelCollapsed
		{
			get
			{
				return ModuleProperties.MarketDepthPanelCollapsed;
			}
			set
			{
				ModuleProperties.MarketDepthPanelCollapsed = value;
				OnPropertyChanged("MarketDepthPanelCollapsed");
			}
		}

		#region GreeksPanel

		public bool ShowVolatilityAndGreeks
		{
			get
			{
				return TradeInterface.SupportsVolatilityAndGreeks;
			}
		}

		private double _greeksVolatilityBid;

		public double GreeksVolatilityBid
		{
			get
			{
				return _greeksVolatilityBid;
			}
			private set
			{
				if (_greeksVolatilityBid != value)
				{
					_greeksVolatilityBid = value;
					OnPropertyChanged("GreeksVolatilityBid");
				}
			}
		}

		private double _greeksVolatilityAsk;

		public double GreeksVolatilityAsk
		{
			get
			{
				return _greeksVolatilityAsk;
			}
			private set
			{
				if (_greeksVolatilityAsk != value)
				{
					_greeksVolatilityAsk = value;
					OnPropertyChanged("GreeksVolatilityAsk");
				}
			}
		}

		private double _greeksVolatilityMid;

		public double GreeksVolatilityMid
		{
			get
			{
				return _greeksVolatilityMid;
			}
			private set
			{
				if (_greeksVolatilityMid != value)
				{
					_greeksVolatilityMid = value;
					OnPropertyChanged("GreeksVolatilityMid");
				}
			}
		}

		private double _greeksDeltaMid;

		public double GreeksDeltaMid
		{
			get
			{
				return _greeksDeltaMid;
			}
			private set
			{
				if (_greeksDeltaMid != value)
				{
					_greeksDeltaMid = value;
					OnPropertyChanged("GreeksDeltaMid");
				}
			}
		}

		private double _greeksGammaMid;

		public double GreeksGammaMid
		{
			get
			{
				return _greeksGammaMid;
			}
			private set
			{
				if (_greeksGammaMid != value)
				{
					_greeksGammaMid = value;
					OnPropertyChanged("GreeksGammaMid");
				}
			}
		}

		private double _greeksRhoMid;

		public double GreeksRhoMid
		{
			get
			{
				return _greeksRhoMid;
			}
			private set
			{
				if (_greeksRhoMid != value)
				{
					_greeksRhoMid = value;
					OnPropertyChanged("GreeksRhoMid");
				}
			}
		}

		private double _greeksThetaMid;

		public double GreeksThetaMid
		{
			get
			{
				return _greeksThetaMid;
			}
			private set
			{
				if (_greeksThetaMid != value)
				{
					_greeksThetaMid = value;
					OnPropertyChanged("GreeksThetaMid");
				}
			}
		}

		private double _greeksVegaMid;

		public double GreeksVegaMid
		{
			get
			{
				return _greeksVegaMid;
			}
			private set
			{
				if (_greeksVegaMid != value)
				{
					_greeksVegaMid = value;
					OnPropertyChanged("GreeksVegaMid");
				}
			}
		}

		#endregion
	}
}
