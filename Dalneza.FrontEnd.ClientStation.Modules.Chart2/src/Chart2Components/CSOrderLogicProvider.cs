/*
 * Connects an order-trade logic object to the chart's order-entry interface. It handles either a
 * new order on one instrument and account, or an existing order together with its linked orders
 * and position. The constructors only store dependencies. Initialize must run before any property
 * is read, because it creates the trade logic through the factory, subscribes to its events,
 * builds the open order items and validates. The setters route their changes through
 * DoTradeLogicWork. Events from the trade logic become validation results, placement results,
 * shell messages, property notifications or an approval dialog, and Dispose detaches the handlers
 * and disposes the trade logic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using DravaRia.Control;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using DravaRia.Control.Providers;
using System.Windows.Forms;
using DravaRia.Common;
using System.Linq;
using System.ComponentModel.Design;
using OrderType = DravaRia.Control.Providers.OrderType;
using Instrument = DravaRia.Common.Instrument;
using BuySellType = DravaRia.Control.Providers.BuySellType;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
	using ValidationInfo = DravaRia.Control.Providers.ValidationInfo;
	using ValidationStatus = DravaRia.Control.Providers.ValidationStatus;

	class CSOrderLogicProvider : OrderLogicProvider, IOrderLogicProvider, IDisposable, INotifyPropertyChanged
	{
		#region Fields
		/// <summary>
		/// Null until Initialize runs, so the properties and methods that read it throw if used
		/// before then.
		/// </summary>
		IOrderTradeLogic _orderTradeLogic;
		/// <summary>
		/// The item the chart edits. For a new order it is the basic item; when editing, it is the
		/// item whose OrderId equals the edited order's. Price, Amount, BuySellType and OrderType
		/// read and write it.
		/// </summary>
		IOpenOrderItem _openOrderItem;
		/// <summary>
		/// Every item created during initialization, the primary one included. ValidateOrder merges
		/// the validation entries of all the other items into the primary's.
		/// </summary>
		List<IOpenOrderItem> _allOpenOrderItems;
		/// <summary>
		/// Set only by the edit constructor; null for a new order.
		/// </summary>
		readonly OrderInfoList _allOrders;
		readonly PositionInfoList _allPositions;
		readonly IShellMethods _shell;
		readonly IPositionsAndOrdersCache _positionsAndOrdersCache;
		readonly ISynchronizeInvoke _synchronizeInvoke;
		string _accountId;
		/// <summary>
		/// Null for a new order, which is how Initialize chooses between InitializeNewOrder and
		/// InitializeExistingOrder.
		/// </summary>
		readonly OrderInfo _orderToEdit;
		/// <summary>
		/// True while Initialize wires up the trade logic, so ValidateOrder raises no validation
		/// event for a half-built state.
		/// </summary>
		bool _isInitializing;
		readonly IClientInformation _clientInformation;
		readonly IOrderTradeLogicFactory _orderTradeLogicFactory;
		bool _isDisposed;
		/// <summary>
		/// Both cost fields are refreshed from the same value, the primary item's Cost, in
		/// OrderTradeLogic_DataChanged.
		/// </summary>
		double _costBuy;
		double _costSell;
		/// <summary>
		/// True when the last message shown was the invalid-instrument reject text.
		/// TradeLogic_PropertyChanged uses it to hide that message again.
		/// </summary>
		bool _invalidInstrumentMessageShown;
		#endregion

		#region .ctor

		// create new order
		public CSOrderLogicProvider(IClientInformation clientInformation, IShellMethods shell, IPositionsAndOrdersCache positionsAndOrdersCache, 
			ISynchronizeInvoke synchronizeInvoke, string accountId, Instrument instrument, IOrderTradeLogicFactory tradeLogicFactory = null) :
			this(clientInformation, tradeLogicFactory, shell, positionsAndOrdersCache, synchronizeInvoke)
		{
			Instrument = instrument;
			// Kept so InitializeNewOrder can apply it through the AccountId setter once the trade
			// logic exists.
			_accountId = accountId;
		}

		// edit order
		public CSOrderLogicProvider(IClientInformation clientInformation, IShellMethods shell, IPositionsAndOrdersCache positionsAndOrdersCache, 
            ISynchronizeInvoke synchronizeInvoke, int orderId, OrderInfoList allOrders, PositionInfoList allPositions, IOrderTradeLogicFactory tradeLogicFactory = null) : 
			this(clientInformation, tradeLogicFactory, shell, positionsAndOrdersCache, synchronizeInvoke)
		{
			// Single throws if the id is missing from allOrders or occurs more than once.
			_orderToEdit = allOrders.Single(o => o.OrderId == orderId);
			_allOrders = allOrders;
			_allPositions = allPositions;

			// The order's instrument data is wrapped in a CSInstrument because Initialize casts
			// ExternalInstrument back to CSInstrument to get InstrumentData.
			var i = _shell.Instruments.GetInstrument(_orderToEdit.Instrument);
			Instrument = new Instrument(i.Symbol, ChartControlHelper.MapInstrumentTypes(i.Type, i.InstrumentCategory),
				new CSInstrument(i, shell));
		}

		private CSOrderLogicProvider(IClientInformation clientInformation, IOrderTradeLogicFactory tradeLogicFactory, 
			IShellMethods shell, IPositionsAndOrdersCache positionsAndOrdersCache, ISynchronizeInvoke synchronizeInvoke)
		{
			_shell = shell;
			_clientInformation = clientInformation;
			_positionsAndOrdersCache = positionsAndOrdersCache;
			_synchronizeInvoke = synchronizeInvoke;

			// Falls back to the shared factory instance when no factory is passed in.
			_orderTradeLogicFactory = tradeLogicFactory ?? OrderTradeLogicFactory.Instance;
		}
		#endregion

		#region ShellShowMessage

		public event EventHandler<EventArgs> ShellHideMessage;

		void OnShellHideMessage()
		{
			ShellHideMessage?.Invoke(this, new EventArgs());
		}
		public event EventHandler<ShellShowMessageEventArgs> ShellShowMessage;

		/// <summary>
		/// The text is compared with two reject reasons. Blocked-user text is never forwarded.
		/// Invalid-instrument text sets the flag and carries sound 500. Any other text clears the
		/// flag and uses sound 0. Nothing, not even the flag, changes while no handler is attached.
		/// </summary>
		void OnShellShowMessage(string message, int iconId)
		{
			if (this.ShellShowMessage != null) {
				bool show = (message != _shell.Connection.GetRejectReasonText(RejectReason.UserInBlockedState));
				int sound = 0;
				
				if (message == _shell.Connection.GetRejectReasonText(RejectReason.InvalidInstrument))
				{
					_invalidInstrumentMessageShown = true;
					sound = 500;
				}
				else
				{
					_invalidInstrumentMessageShown = false;
				}

				if (show)
					ShellShowMessage?.Invoke(this, new ShellShowMessageEventArgs(message, iconId, sound));
			}
		}
		#endregion

		#region Misc properties
		public IOpenOrderItem OpenOrderItem
		{
			get { return _openOrderItem; }
		}
        #endregion

        #region Others
        /// <summary>
        /// Brackets the change with BeginChanges and EndChanges on both the trade logic and the
        /// primary item. The work is skipped entirely after Dispose.
        /// </summary>
        void DoTradeLogicWork(Action work)
		{
			if (!_isDisposed)
			{
				if (_orderTradeLogic != null && _orderTradeLogic.TradeLogic != null)
					_orderTradeLogic.TradeLogic.BeginChanges();
				if (_openOrderItem != null)
					_openOrderItem.BeginChanges();
				work();
				if (_orderTradeLogic != null && _orderTradeLogic.TradeLogic != null)
					_orderTradeLogic.TradeLogic.EndChanges();
				if (_openOrderItem != null)
					_openOrderItem.EndChanges(false);
			}
		}

		/// <summary>
		/// Detaches the same handlers Initialize attached, plus DataChanged. A second call does
		/// nothing. If Initialize never ran, only the flag is set.
		/// </summary>
		public void Dispose()
		{
			if (!_isDisposed)
			{
				if (_openOrderItem != null && _openOrderItem.Parent != null)
					_openOrderItem.Parent.DataChanged -= OrderTradeLogic_DataChanged;

				if (_orderTradeLogic != null)
				{
					_orderTradeLogic.UserMessage -= OrderTradeLogic_UserMessage;
					_orderTradeLogic.OrdersRejected -= OrderTradeLogic_OrdersRejected;
					_orderTradeLogic.OrdersPlaced -= OrderTradeLogic_OrdersPlaced;
					_orderTradeLogic.ApproveOrders -= OrderTradeLogic_ApproveOrders;
					((IValidator)_orderTradeLogic).ValidationResultChanged -= OrderTradeLogic_ValidationResultChanged;
					_orderTradeLogic.TradeLogic.PropertyChanged -= TradeLogic_PropertyChanged;
					_orderTradeLogic.TradeLogic.TradeStateUpdated -= TradeLogic_TradeStateUpdated;
					_orderTradeLogic.TradeLogic.ShowPreTradeDisclaimer -= TradeLogic_ShowPreTradeDisclaimer;

					var disposable = _orderTradeLogic as IDisposable;
					disposable?.Dispose();
				}

				_isDisposed = true;
			}
		}
        #endregion

        #region IOrderLogicProvider
        /// <summary>
        /// The order matters: the trade logic is created and put into BeginInit, handlers are
        /// attached, items are built, DataChanged is hooked, the instrument is assigned, and
        /// EndInit runs. Only then is the flag cleared and validation run.
        /// </summary>
        public void Initialize()
		{
			_isInitializing = true;

			// Throws InvalidCastException unless the Instrument given to the new-order constructor
			// wraps a CSInstrument.
			var instrument = ((CSInstrument)Instrument.ExternalInstrument).InstrumentData;
			_orderTradeLogic = _orderTradeLogicFactory.Create(instrument, _shell, _positionsAndOrdersCache, _synchronizeInvoke);
			((ISupportInitialize)_orderTradeLogic).BeginInit();

			_orderTradeLogic.UserMessage += OrderTradeLogic_UserMessage;
			_orderTradeLogic.OrdersRejected += OrderTradeLogic_OrdersRejected;
			_orderTradeLogic.OrdersPlaced += OrderTradeLogic_OrdersPlaced;
			_orderTradeLogic.ApproveOrders += OrderTradeLogic_ApproveOrders;
			((IValidator)_orderTradeLogic).ValidationResultChanged += OrderTradeLogic_ValidationResultChanged;
			_orderTradeLogic.TradeLogic.PropertyChanged += TradeLogic_PropertyChanged;
			_orderTradeLogic.TradeLogic.TradeStateUpdated += TradeLogic_TradeStateUpdated;
			_orderTradeLogic.TradeLogic.ShowPreTradeDisclaimer += TradeLogic_ShowPreTradeDisclaimer;

			// Recreated here, so calling Initialize again starts from an empty list.
			_allOpenOrderItems = new List<IOpenOrderItem>();
			if (_orderToEdit == null)
			{
				InitializeNewOrder();
			}
			else
			{
				InitializeExistingOrder();
			}

			// _openOrderItem must be set by now. In the edit path that happens only when an item
			// with the edited order's id was created.
			if (_openOrderItem.Parent != null)
				_openOrderItem.Parent.DataChanged += OrderTradeLogic_DataChanged;
			_orderTradeLogic.Instrument = instrument;

			((ISupportInitialize)_orderTradeLogic).EndInit();

			_isInitializing = false;
			// Runs after the flag is cleared, so this is the first validation that actually raises
			// ValidationStateChanged.
			ValidateOrder();
		}

		private void InitializeNewOrder()
		{
			_openOrderItem = _orderTradeLogic.Add(OrderItemType.Basic);
			_allOpenOrderItems.Add(_openOrderItem);
			AccountId = _accountId;
		}

		private void InitializeExistingOrder()
		{
			// For an order tied to a position, builds a position item that mirrors that position:
			// its side, open/close type, amount in lots, open price and id, as a market type.
			// First throws if the position is not in the list.
			if (_orderToEdit.RelatedPositionId != 0)
			{
				_orderTradeLogic.RelatedPosition = _allPositions.First(p => p.PositionId == _orderToEdit.RelatedPositionId);
				_orderTradeLogic.Position = _orderTradeLogic.CreateOpenOrderItem();
				_orderTradeLogic.Position.IsPriceSetByUser = false;
				_orderTradeLogic.Position.RelatedPositionId = _orderToEdit.RelatedPositionId;
				_orderTradeLogic.Position.IsPosition = true;
				_orderTradeLogic.Position.BuySell = _orderTradeLogic.RelatedPosition.BuySell;
				_orderTradeLogic.Position.OpenClose = _orderTradeLogic.RelatedPosition.OpenCloseType;
				_orderTradeLogic.Position.SetAmount(_orderTradeLogic.RelatedPosition.Amount, AmountInputFormat.Lots);
				_orderTradeLogic.Position.Price = _orderTradeLogic.RelatedPosition.OpenPrice;
				_orderTradeLogic.Position.OrderId = _orderTradeLogic.RelatedPosition.PositionId;
				_orderTradeLogic.Position.OrderType = Dalneza.Mits2.Communication.OrderType.Market;
			}

			var tradeLogicOrders = new List<OrderInfo>();
			var mode = OrderTradeLogicMode.Single;

			tradeLogicOrders.Add(_orderToEdit);
			// An OCO order brings its one related order and uses OneCancelsOther mode. An if-done
			// order brings up to two related orders and uses OneTriggersOneOrOther. Anything else
			// stays in Single mode with one order.
			if (CSPositionsAndOrdersProvider.IsOcoOrder(_orderToEdit))
			{
				if (_orderToEdit.RelatedOrderId != 0)
					tradeLogicOrders.Add(_allOrders.Single(o => o.OrderId == _orderToEdit.RelatedOrderId));

				mode = OrderTradeLogicMode.OneCancelsOther;
			}
			else if (CSPositionsAndOrdersProvider.IsIfDoneOrder(_orderToEdit))
			{
				if (_orderToEdit.RelatedOrderId != 0)
					tradeLogicOrders.Add(_allOrders.Single(o => o.OrderId == _orderToEdit.RelatedOrderId));
				if (_orderToEdit.RelatedSecondOrderId != 0)
					tradeLogicOrders.Add(_allOrders.Single(o => o.OrderId == _orderToEdit.RelatedSecondOrderId));

				mode = OrderTradeLogicMode.OneTriggersOneOrOther;
			}

			// Items are built in ascending OrderId order. For example, editing order 12 whose
			// related order is 7 adds 7 first and then 12.
			foreach (var oi in tradeLogicOrders.OrderBy(o => o.OrderId))
			{
				IOpenOrderItem newOi;
				// Without a related position, or for a market order, the order is added as its own
				// item. Otherwise it is attached to the position: stop orders as stop loss,
				// recorded in SecondRelatedOrderId, and all others as take profit, recorded in
				// RelatedOrderId.
				if (_orderToEdit.RelatedPositionId == 0 || TradeHelper.IsMarketOrder(oi.OrderType))
				{
					newOi = _orderTradeLogic.Add(oi);
				}
				else
				{
					newOi = _orderTradeLogic.Create(oi);
					if(TradeHelper.IsStopOrder(oi.OrderType))
					{
						_orderTradeLogic.Add(newOi, OrderItemType.StopLoss);
						_orderTradeLogic.Position.SecondRelatedOrderId = newOi.OrderId;
					}
					else
					{
						_orderTradeLogic.Add(newOi, OrderItemType.TakeProfit);
						_orderTradeLogic.Position.RelatedOrderId = newOi.OrderId;
					}
				}

				if (newOi.OrderId == _orderToEdit.OrderId)
				{
					_openOrderItem = newOi;
				}
				_allOpenOrderItems.Add(newOi);
			}

			// Any related position overrides the OCO or if-done mode with ClosePosition.
			if (_orderToEdit.RelatedPositionId == 0)
				_orderTradeLogic.Mode = mode;
			else
				_orderTradeLogic.Mode = OrderTradeLogicMode.ClosePosition;
			SetPriceRoundedToDecimals(_orderToEdit.Price);
			// Runs while _isInitializing is still true, so it only syncs IsTradingEnabled and
			// raises no event.
			ValidateOrder();
		}

		/// <summary>
		/// The value is in lots. Setting 3 also sets 3 lots on the secondary stop-loss and
		/// take-profit items, but only when they are simple limit or stop orders.
		/// </summary>
		public double Amount
		{
			get { return _openOrderItem.Amount; }
			set
			{
				DoTradeLogicWork(() =>
				{
					_openOrderItem.SetAmount(value, AmountInputFormat.Lots);
					var stopLossOrder = _orderTradeLogic.OrderSecondaryStopLoss;
					var takeProfitOrder = _orderTradeLogic.OrderSecondaryTakeProfit;
					if (stopLossOrder != null)
					{
						if (stopLossOrder.OrderRelation == OpenOrderRelation.SimpleLimitOrder ||
							stopLossOrder.OrderRelation == OpenOrderRelation.SimpleStopOrder)
						{
							stopLossOrder.SetAmount(value, AmountInputFormat.Lots);
						}
					}
					if (takeProfitOrder != null)
					{
						if (takeProfitOrder.OrderRelation == OpenOrderRelation.SimpleLimitOrder ||
						takeProfitOrder.OrderRelation == OpenOrderRelation.SimpleStopOrder)
						{
							takeProfitOrder.SetAmount(value, AmountInputFormat.Lots);
						}
					}
				});
			}
		}

		/// <summary>
		/// Empty; validation is driven by trade logic events and by Initialize.
		/// </summary>
		public void StartValidation()
		{
		}

		public override BuySellType BuySellType
		{
			get { return ChartControlHelper.MapBuySellType(_openOrderItem.BuySell); }
			set
			{
				DoTradeLogicWork(() =>
				{
					_openOrderItem.BuySell = ChartControlHelper.MapBuySellType(value);
				});
			}
		}

		/// <summary>
		/// The chart order type is turned into a CS order type using the instrument, the current
		/// side and the primary order's supported order types. Changing the side later does not
		/// remap the order type.
		/// </summary>
		public override OrderType OrderType
		{
			get { return ChartControlHelper.CSOrderType2OrderType(_openOrderItem.OrderType); }
			set
			{
				DoTradeLogicWork(() =>
				{
					_openOrderItem.OrderType = ChartControlHelper.OrderType2CSOrderType(Instrument, value, BuySellType,
                        _orderTradeLogic.OrderPrimary.SupportedOrderTypes);
				});
			}
		}

		/// <summary>
		/// The setter does nothing when the value is unchanged. Otherwise it updates the trade
		/// logic inside a batch and keeps _accountId in step.
		/// </summary>
		public string AccountId
		{
			get { return _orderTradeLogic.Account; }
			set
			{
				if (_orderTradeLogic.Account != value)
				{
					DoTradeLogicWork(() =>
					{
						_orderTradeLogic.Account = value;
					});
					_accountId = value;
				}
			}
		}

		/// <summary>
		/// A false return is reported at once as Failure. Otherwise the result arrives later
		/// through the OrdersPlaced or OrdersRejected handlers.
		/// </summary>
		public void PlaceOrder()
		{
			if (!_orderTradeLogic.ExecuteOrders())
			{
				OnOrderPlacedResult(OrderPlacementResult.Failure);
			}
		}

		public event EventHandler<ValidationErrorEventArgs> ValidationStateChanged;

		public event EventHandler<OrderPlacedResultEventArgs> OrderPlacedResult;

		/// <summary>
		/// IsTradingEnabled is synced from the shell on every call, even during initialization. The
		/// results are built only afterwards.
		/// </summary>
		public void ValidateOrder()
		{
			if (_orderTradeLogic.IsTradingEnabled != _shell.IsTradingEnabled)
			{
				_orderTradeLogic.IsTradingEnabled = _shell.IsTradingEnabled;
			}
			if (!_isInitializing && _openOrderItem != null)
			{
				var results = new List<ValidationInfo>();

				// SingleOrDefault throws if the account id appears twice. A missing account, or
				// one that cannot trade this instrument type, gives a single invalid-account error
				// instead of item entries.
				var account = _clientInformation.Accounts.SingleOrDefault(a => a.AccountId == AccountId);
				if (account != null && account.CanTrade(_orderTradeLogic.Instrument.Type))
				{
					// The primary item's entries are mapped with false and the other items'
					// entries with true.
					results = ChartControlHelper.ToMappedList(_openOrderItem.ValidationResult.ValidationEntries, false);
					foreach (var oi in _allOpenOrderItems.Where(o => o.OrderId != _openOrderItem.OrderId))
					{
						var list = ChartControlHelper.ToMappedList(((OpenOrderItem)oi).ValidationResult.ValidationEntries, true);
						results.AddRange(list);
					}
				}
				else
				{
					var info = new ValidationInfo(ValidationStatus.Error,
						ValidationSource.Integration,
						LocalizedStrings.GetString(() => Strings.Validation_InvalidSelectedAccount));
					results.Add(info);
				}

				// Added in both account branches whenever the trade data is invalid, as a
				// Deactivated entry.
				if (!_orderTradeLogic.TradeLogic.IsTradeDataValid)
				{
					var info = new ValidationInfo(ValidationStatus.Deactivated,
						ValidationSource.Integration,
						LocalizedStrings.GetString(() => Strings.Validation_UnableToPlaceOrder));
					results.Add(info);
				}

				OnValidationStateChanged(new ValidationErrorEventArgs(results.AsReadOnly()));
			}
		}

		public bool IsDirtyPrice
		{
			get
			{
				// Both CFD properties give false or null when the trade logic is not a
				// CfdTradeLogic.
				var cfd = _orderTradeLogic.TradeLogic as CfdTradeLogic;
				return cfd != null && cfd.IsDirtyPrice;
			}
		}

		public double? EstimatedCfdPrice
		{
			get
			{
				var cfd = _orderTradeLogic.TradeLogic as CfdTradeLogic;
				return cfd?.EstimatedCfdPrice;
			}
		}

		protected override double CostBuy
		{
			get { return _costBuy; }
		}

		protected override double CostSell
		{
			get { return _costSell; }
		}

		protected override double RoundPriceToTickSize(double price, double tickSize)
		{
			return Rounding.RoundPriceToTickSize(price, tickSize);
		}

		public override double Price
		{
			get { return _openOrderItem.Price; }
			// Marks the price as set by the user before assigning it, inside the same batch.
			protected set
			{
				DoTradeLogicWork(() =>
				{
					_openOrderItem.IsPriceSetByUser = true;
					_openOrderItem.Price = value;
				});
			}
		}

		/// <summary>
		/// These three properties report false after Dispose without touching the trade logic.
		/// </summary>
		public bool EnableBeforeOrder
		{
			get { return !_isDisposed && _orderTradeLogic.EnableBeforeOrder; }
		}

		public bool CanPlaceOrder
		{
			get { return !_isDisposed && _orderTradeLogic.CanExecuteOrders; }
		}

		public bool CanEnableOrder
		{
			get { return !_isDisposed && _orderTradeLogic.CanEnableExecuteOrder; }
		}

		public bool EnableOrder()
		{
			return _orderTradeLogic.EnableExecuteOrder();
		}

		protected override void GetValidationData(out double maxInMarket, out double maxFromMarket)
		{
			// Both limits are returned as percentages taken from the trade logic's validation
			// data.
			var ovd = _orderTradeLogic.TradeLogic.GetOrderValidationData();
			maxInMarket = ovd.MaxInMarket.ValueInPercentage;
			maxFromMarket = ovd.MaxFromMarket.ValueInPercentage;
		}
		#endregion

		#region Events

		void OnValidationStateChanged(ValidationErrorEventArgs args)
		{
			ValidationStateChanged.SafeInvoke(this, args);
		}

		void OnOrderPlacedResult(OrderPlacementResult result)
		{
			if (OrderPlacedResult != null)
				OrderPlacedResult(this, new OrderPlacedResultEventArgs(result));
		}
		#endregion

		#region OrderTradeLogic events
		private void OrderTradeLogic_ValidationResultChanged(object sender, EventArgs e)
		{
			ValidateOrder();
		}

		private void OrderTradeLogic_OrdersRejected(object sender, EventArgs e)
		{
			// A rejection shows the reject text with icon 304 and then reports Failure.
			OnShellShowMessage(_orderTradeLogic.RejectReasonText, 304);
			OnOrderPlacedResult(OrderPlacementResult.Failure);
		}

		private void OrderTradeLogic_OrdersPlaced(object sender, EventArgs e)
		{
			OnOrderPlacedResult(OrderPlacementResult.Success);
		}

		private void OrderTradeLogic_UserMessage(object sender, MessageEventArgs e)
		{
			// Empty text is ignored. Icons are 304 for errors, 305 for warnings and 306 for all
			// other types.
			if (e.Text != string.Empty)
			{
				if (e.MessageType == MessageType.Error)
					OnShellShowMessage(e.Text, 304);
				else if (e.MessageType == MessageType.Warning)
					OnShellShowMessage(e.Text, 305);
				else
					OnShellShowMessage(e.Text, 306);
			}
		}

		private void OrderTradeLogic_ApproveOrders(object sender, ApproveOrdersEventArgs e)
		{
			// Shows the approval form modally over the shell's main window. Only an Abort result
			// cancels the orders; any other result leaves Cancel as it was.
			using (var orderApprovalForm = new OrderApprovalForm())
			{
				orderApprovalForm.OrderApproval = e.OrderApproval;
				orderApprovalForm.AccountId = e.AccountId;
				orderApprovalForm.Instrument = e.Instrument;
				orderApprovalForm.ContractParameters = e.ContractParameters;
				orderApprovalForm.Order1 = e.Order1;
				orderApprovalForm.Order2 = e.Order2;
				orderApprovalForm.Order3 = e.Order3;
				orderApprovalForm.PositionInfo = e.RelatedPosition;
				orderApprovalForm.AllocationKey = e.AllocationKey;
				orderApprovalForm.PositionBuildUp = e.PositionBuildUp;
				if (orderApprovalForm.ShowDialog(_shell.MainWindow) == DialogResult.Abort)
				{
					e.Cancel = true;
				}
			}
		}

		private void TradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == TradeLogic.PropertyNamePriceType)
			{
				// While the invalid-instrument message is up, a price-type change hides it once
				// either the bid or the ask price type is neither Streaming nor
				// StreamingEvenIfNotAligned. Without the message, a price-type change just
				// revalidates.
				if (_invalidInstrumentMessageShown)
				{
					if ((_orderTradeLogic.TradeLogic.DealerBidPriceType != PriceType.Streaming 
						&& _orderTradeLogic.TradeLogic.DealerBidPriceType != PriceType.StreamingEvenIfNotAligned) 
						|| 
						(_orderTradeLogic.TradeLogic.DealerAskPriceType != PriceType.Streaming
						&& _orderTradeLogic.TradeLogic.DealerAskPriceType != PriceType.StreamingEvenIfNotAligned))
					{
						OnShellHideMessage();
						_invalidInstrumentMessageShown = false;
					}
				}
				else
					ValidateOrder();
			}

			else if (e.PropertyName == CfdTradeLogic.PropertyNameIsDirtyPrice)
			{
				OnPropertyChanged(IsDirtyPriceProperty);
			}
			else if (e.PropertyName == CfdTradeLogic.PropertyNameEstimatedCfdPrice)
			{
				OnPropertyChanged(EstimatedCfdPriceProperty);
			}
		}

		private void TradeLogic_TradeStateUpdated(object sender, EventArgs e)
		{
			ValidateOrder();
		}

		private void TradeLogic_ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
		{
			TradeUIHelper.ShowPreTradeDisclaimers(_shell, e);
		}

		private void OrderTradeLogic_DataChanged(object sender, EventArgs e)
		{
			var doNotify = false;
			// Both caches take the primary item's Cost, and one CostProperty notification covers a
			// change in either of them.
			if (_costBuy != _openOrderItem.Cost)
			{
				_costBuy = _openOrderItem.Cost;
				doNotify = true;
			}
			if (_costSell != _openOrderItem.Cost)
			{
				_costSell = _openOrderItem.Cost;
				doNotify = true;
			}
			if (doNotify)
			{
				OnPropertyChanged(CostProperty);
			}
		}
		#endregion
	}
}
