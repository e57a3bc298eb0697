/*
 * Holds the editable state of one trade ticket (account, instrument, amount, side, order type,
 * duration, prices, trailing-stop and slippage settings) and turns each edit into a batch of
 * follow-up work: resets, instrument re-subscription, amount conversion, validation and change
 * events. Setters store a value and call an On...Changed method. That method opens a
 * BeginChanges/EndChanges scope and passes Actions flags to PerformActions. While the scope
 * counter is above zero, notifications, validation and SetInstrument are only recorded, and
 * DeferChanges replays them in a fixed order when the outermost scope closes. A timer on the
 * synchronizing object throttles instrument setting, holds back direct trades after prices turn
 * tradable, and promotes enable-before-trade requests. Trade requests pass validation and, when
 * safety settings ask for it, the ApproveOrderTrade event with an ApprovalHelper before a
 * subclass's Do... methods send them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using ContractParameters = Dalneza.Mits2.Communication.Clients.ContractParameters;
using Instrument = Dalneza.Mits2.Communication.Clients.Instrument;
using MarketInfo = Dalneza.Mits2.Communication.Clients.MarketInfo;
using OrderDuration = Dalneza.Mits2.Communication.Clients.OrderDuration;
using TradeActionCompletedEventArgs = Dalneza.Mits2.Communication.Clients.TradeActionCompletedEventArgs;
using TradeFeedUpdateEventArgs = Dalneza.Mits2.Communication.Clients.TradeFeedUpdateEventArgs;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Subclasses supply the trade object, dealer prices, validator, DoSetInstrument and the Do...
	/// request methods; this base keeps the shared ticket state, the change-batching rules and the
	/// enable-before-trade timing.
	/// </summary>
	public abstract class TradeLogic : NotifyPropertyChangedBase, ISupportInitialize, IValidator, IDisposable, ITradeLogic
	{
		#region Constants

		/// <summary>
		/// Amount input formats offered when advanced amount formats are off or no instrument is
		/// set; SetSupportedAmountValueFormats falls back to this array whenever it receives null.
		/// </summary>
		protected static readonly AmountInputFormat[] DefaultAmountValueFormats = new[]
		                                                                       {
		                                                                       	AmountInputFormat.SizeInTerms
		                                                                       };

		/// <summary>
		/// Shared empty arrays mean "nothing supported"; the filter setters compare against them so
		/// an empty filter and a null filter are treated alike.
		/// </summary>
		public static readonly OrderType[] EmptyOrderTypes = new OrderType[0];
		public static readonly DurationType[] EmptyOrderDurations = new DurationType[0];

		/// <summary>
		/// Returned by GetAllPriceValueFormats when EnableAdvancedPriceValueFormats is on;
		/// otherwise only the single Absolute entry below is offered.
		/// </summary>
		private static readonly PriceValueFormat[] s_allPriceValueFormats = new[]
		                                                                    {
		                                                                    	PriceValueFormat.Absolute,
		                                                                    	PriceValueFormat.PipsInTerms
		                                                                    };

		private static readonly PriceValueFormat[] s_defaultSupportedPriceValueFormat = new[]
		                                                                                {
		                                                                                	PriceValueFormat.Absolute
		                                                                                };

		private const PriceValueFormat DefaultPriceValueFormat = PriceValueFormat.Absolute;

		/// <summary>
		/// These names are passed to OnPropertyChanged. While changes are deferred they also serve
		/// as entries of the queued notification list, so each name is raised at most once per
		/// batch; AmountInfo compares against PropertyNameInstrument to catch instrument changes.
		/// </summary>
		public const string PropertyNameDefault = "";

		public const string PropertyNameUnmapped = "Unmapped";

		public const string PropertyNameAccount = "Account";

		public const string PropertyNameAccountObject = "AccountObject";

		public const string PropertyNameInstrument = "Instrument";

		public const string PropertyNameAmount = "Amount";

		public const string PropertyNameAmountValue = "AmountValue";

		public const string PropertyNameAmountValueFormat = "AmountValueFormat";

		public const string PropertyNameAlgorithmicOrderStrategyId = "AlgorithmicOrderStrategyId";

		public const string PropertyNameAlgorithmicOrderParameters = "AlgorithmicOrderParameters";

		public const string PropertyNameAlgorithmicOrderStrategyDescription = "AlgorithmicOrderStrategyDescription";

		public const string PropertyNameAlgorithmicOrderSupportedDurations = "AlgorithmicOrderSupportedDurations";

		public const string PropertyNameAmountIncrement = "AmountIncrement";

		public const string PropertyNameAllocationKey = "AllocationKey";

		public const string PropertyNamePositionBuildUp = "PositionBuildUp";

		public const string PropertyNameAutoAllocationKeySelectionEnabled = "AutoAllocationKeySelectionEnabled";

		public const string PropertyNameResetAllocationKeyAfterTrade = "ResetAllocationKeyAfterTrade";

		public const string PropertyNameBuySell = "BuySell";

		public const string PropertyNameOpenClose = "OpenClose";

		public const string PropertyNameOrderType = "OrderType";

		public const string PropertyNameOrderDuration = "OrderDuration";

		public const string PropertyNameOrderPrice = "OrderPrice";

		public const string PropertyNamePriceLevel2 = "PriceLevel2";

		public const string PropertyNamePriceType = "PriceType";

		public const string PropertyNameTrailingStopPriceDistance = "TrailingStopPriceDistance";

		public const string PropertyNameTrailingStopPriceChangeThreshold = "TrailingStopPriceChangeThreshold";

		public const string PropertyNameTrailingStopMode = "TrailingStopMode";

		public const string PropertyNameOrderRelation = "OrderRelation";

		public const string PropertyNameRelatedOrderId = "RelatedOrderId";

		public const string PropertyNameSecondRelatedOrderId = "SecondRelatedOrderId";

		public const string PropertyNameTradeMode = "TradeMode";

		public const string PropertyNameOrderRepresentsPosition = "OrderRepresentsPosition";

		public const string PropertyNameSupportedAmountValueFormats = "SupportedAmountValueFormats";

		public const string PropertyNameEnableAdvancedAmountValueFormats = "EnableAdvancedAmountValueFormats";

		public const string PropertyNameSupportedPriceValueFormats = "SupportedPriceValueFormats";

		public const string PropertyNameEnableAdvancedPriceValueFormats = "EnableAdvancedPriceValueFormats";

		public const string PropertyNameSupportedOrderTypes = "SupportedOrderTypes";

		public const string PropertyNameSupportedOrderDurations = "SupportedOrderDurations";

		public const string PropertyNameSupportedOrderDurationPeriodEndDateTimes = "SupportedOrderDurationPeriodEndDateTimes";

		public const string PropertyNameSupportedForwardDates = "SupportedForwardDates";

		public const string PropertyNamePriceToContractFactor = "PriceToContractFactor";

		public const string PropertyNameClosePositionId = "ClosePositionId";

		public const string PropertyNameTradeMakerId = "TradeMakerId";

		public const string PropertyNameNetPosition = "NetPosition";

		public const string PropertyNameAllowDecimalAmount = "AllowDecimalAmount";

		public const string PropertyNameIsTradingEnabled = "IsTradingEnabled";

		public const string PropertyNameTradingSafetySettings = "TradingSafetySettings";

		public const string PropertyNameAdjustSuggestedOrderPrice = "AdjustSuggestedOrderPrice";

		public const string PropertyNameRelatedPosition = "RelatedPosition";

		public const string PropertyNameHedgePositionId = "HedgePositionId";

		public const string PropertyNameDataProvider = "DataProvider";

		public const string PropertyNameDirectTradableDelay = "DirectTradableDelay";

		public const string PropertyNameIsQuotePending = "IsQuotePending";

		public const string PropertyNameIsTradePending = "IsTradePending";

		public const string PropertyNameDelayedPrices = "DelayedPrices";

		public const string PropertyNamePriceDelay = "PriceDelay";

		public const string PropertyNameLastUpdated = "LastUpdated";

		public const string PropertyNameMaxOrderAmount = "MaxOrderAmount";

		public const string PropertyNameAmountFilled = "AmountFilled";

		public const string PropertyNameIsDmaPrice = "IsDmaPrice";

		public const string PropertyNameIsTradeDataValid = "IsTradeDataValid";

		public const string PropertyNameDisplayExchangeId = "DisplayExchangeId";

		public const string PropertyNameIsSuspended = "IsSuspended";

		public const string PropertyNameUseMaxSlippage = "UseMaxSlippage";

		public const string PropertyNameMaxSlippageFormat = "MaxSlippageFormat";

		public const string PropertyNameMaxSlippageValue = "MaxSlippageValue";

		public const string PropertyNameMaxSlippage = "MaxSlippage";

		public const string PropertyNameMarketPrice = "MarketPrice";

		/// <summary>
		/// Default interval before performing delayed SetInstrument on the control.
		/// </summary>
		private const int DelayTimerInterval = 100;

		/// <summary>
		/// Minimum interval between two consecutive calls to DoSetInstrument.
		/// </summary>
		private const int MinSetInstrumentInterval = 250;

		/// <summary>
		/// The trade feed handler reads exactly these two fields to update PriceDelay and
		/// LastUpdated, so every subscription sent by EnableTradeFeed and UpdateFieldSubscription
		/// adds them to whatever else is requested.
		/// </summary>
		private static readonly TradeFeedField[] s_mandatoryTradeFeedFields = new[]
		                                                                      {
		                                                                      	TradeFeedField.PriceDelay,
		                                                                      	TradeFeedField.LastUpdated
		                                                                      };

		#endregion

		#region Private fields

		private IClientInformation _clientInformation;
		private bool _disposed;
		private TradeMode _tradeMode;
		private bool _orderRepresentsPosition;
		private InstrumentData _instrument;
		private BuySellType _buysell;
		private OpenCloseType _openClose;
		private AmountInfo _amountInfo;
		private double _amountFilled;
		private OrderType _orderType;
		private int _secondRelatedOrderId;
		private int _relatedOrderId;
		private OpenOrderRelation _orderRelation;
		private int _closePositionId;
		private TrailingStopMode _trailingStopMode;
		private int _tradeMakerId;
		private int _hedgePositionId;
		private PositionInfo _relatedPosition;
		private double _trailingStopPriceChangeThreshold;
		/// <summary>
		/// Last valid bid and ask used by UpdatePriceMovement; NaN means there is no valid earlier
		/// quote to compare with. They start at 0 until ResetPriceMovement or an invalid price type
		/// stores NaN.
		/// </summary>
		private double _previousBid;
		private double _previousAsk;
		private PriceMovement _bidPriceMovement;
		private PriceMovement _askPriceMovement;
		private bool _delayedPrices;
		private bool _isTradingEnabled;
		private TradingSafetyFlags _tradingSafetySettings;
		private bool _tradePending;
		private bool _quotePending;
		private bool _quoteRequested;
		/// <summary>
		/// Tick from TimerHelper when a side turned Tradable from Indicative or OneSided; 0 means
		/// no tradable delay is running. _lastRequestQuoteTime below plays the same role for quote
		/// requests.
		/// </summary>
		private uint _lastTradablePriceTime;
		private uint _lastRequestQuoteTime;
		/// <summary>
		/// Tick when AllowAdvancedOrderTrade was switched off; Timer_Elapsed switches it back on
		/// after more than _advancedOrderTradableDelay ticks.
		/// </summary>
		private uint _allowAdvancedOrderTradeDisabledTime;
		/// <summary>
		/// The quick-trade fields here and the order fields below form a two-step enable: a request
		/// stamped with its tick, then a manual enable stamped with its own tick, which
		/// UpdateDirectTradeState and UpdateOrderTradeState expire.
		/// </summary>
		private uint _lastQuickTradeEnableTime;
		private bool _isEnableQuickTradeRequested;
		private uint _lastEnableQuickTradeRequestTime;
		private bool _isQuickTradeManuallyEnabled;
		private uint _lastOrderEnableTime;
		private bool _isEnableOrderRequested;
		private uint _lastEnableOrderRequestTime;
		private bool _isOrderManuallyEnabled;
		private bool _awaitingPriceUpdateAfterTrade;
		private bool _enableAdvancedAmountFormats;
		private OrderType[] _supportedOrderTypesFilter;
		private DurationType[] _supportedOrderDurationsFilter;
		private bool _supportedOrderDurationsSubtractionFilter;
		private DurationPeriod _supportedOrderDurationPeriods;
		/// <summary>
		/// Asks subclasses, through ForceOrderPriceUpdate, to suggest a new order price.
		/// Instrument, side and order-type changes set it unless _orderPriceChangedExternal shows
		/// the last price came from outside; SetOrderPrice clears it.
		/// </summary>
		private bool _forceOrderPriceUpdate;
		private bool _orderPriceChangedExternal;
		private int _displayExchangeId;
		private PriceType _priceTypeBid;
		private PriceType _priceTypeAsk;
		private PriceFactors _maxInMarket;
		private PriceFactors _maxFromMarket;
		/// <summary>
		/// Depth of open BeginChanges/DeferChanges(true) scopes; _deferredActions collects the
		/// Actions recorded while the depth is above zero.
		/// </summary>
		private int _deferChanges;
		private Actions _deferredActions;
		/// <summary>
		/// Tick of the last Normal SetInstrumentInternal call; calls closer than
		/// MinSetInstrumentInterval to it are handed to the timer.
		/// </summary>
		private uint _lastSetInstrumentTime;
		private System.Timers.Timer _timer;
		private readonly ISynchronizeInvoke _syncControl;
		/// <summary>
		/// True while a SetInstrument call waits for a timer tick; CanTrade is false during that
		/// time.
		/// </summary>
		private bool _instrumentSetPending;
		private bool _isSuspended;
		private ValidationResult _validationResult;
		private double _priceToContractFactor;
		/// <summary>
		/// Extra trade feed fields requested through UpdateFieldSubscription; EnableTradeFeed
		/// reuses them when the feed is switched on.
		/// </summary>
		private IEnumerable<TradeFeedField> _subscriptionFields;
		private bool _enableTradeFeed;
		private AllocationKeyInfo _allocationKey;
		private bool _positionBuildUp;
		private NetPosition _netPosition;
		/// <summary>
		/// Property names and user messages raised during a batch. DeferChanges copies and clears
		/// both before replaying them; the message dictionary is keyed by text plus message type,
		/// so a repeated message is kept once.
		/// </summary>
		private readonly List<string> _queuedPropertyChangedNotifications = new List<string>();
		private readonly Dictionary<string, MessageEventArgs> _queuedUserMessageNotifications = new Dictionary<string, MessageEventArgs>();
		private TradeValidator _validator;
		/// <summary>
		/// Starts with Absolute only; UpdateSupportedPriceValueFormats swaps in the full list when
		/// advanced price formats are enabled.
		/// </summary>
		private PriceValueFormat[] _supportedPriceValueFormats = s_defaultSupportedPriceValueFormat;
		private bool _enableAdvancedPriceValueFormats;
		private int _algorithmicOrderStrategyId;
		private AlgorithmicOrderParameterList _algorithmicOrderParameters;
		private string _algorithmicOrderStrategyDescription;
		private bool _allowDecimalAmount;
		private bool _useMaxSlippage;
		private DistanceFormat _maxSlippageFormat;
		private double _maxSlippageValue;
		private double _maxSlippage;
		private string _accountId;
		private Account _accountObject;
		private bool _autoAllocationKeySelectionEnabled;

		#endregion

		#region Abstract members

		public abstract ITrade TradeObjectBase { get; }

		public abstract bool IsSupportedInstrumentType(InstrumentTypes type);

		public abstract InstrumentTypes SupportedInstrumentTypes { get; }

		/// <summary>
		/// Called lazily by the Validator property; PreTradedeDisclaimersChanged drops the
		/// instance, so the next validation creates a new one.
		/// </summary>
		protected abstract TradeValidator CreateValidator();

		public abstract bool IsMarketDepthSupported { get; }

		public abstract bool EnableMarketDepth { get; set; }

		public abstract MarketInfo BidInfo { get; }

		public abstract MarketInfo AskInfo { get; }

		#endregion

		#region Constructor

		/// <summary>
		/// Requires a service provider; the connection is fetched from it immediately and is read
		/// later without null checks by CanTrade, IsPropertyChangeAllowed and OnRejectMessage.
		/// </summary>
		protected TradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke control)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");

			ServiceProvider = serviceProvider;
			Connection = ServiceProvider.GetService<IConnection>();
			// When no control is given, the connection's SynchronizingObject is used. If the
			// result is null, EnsureCreateTimer creates no timer and SetInstrumentInternal never
			// delays.
			_syncControl = control ?? Connection.SynchronizingObject;

			// AmountInfo is created before anything else because Amount, AmountValue and
			// AmountValueFormat read it directly, and its events drive the amount change batches.
			CreateAmountInfo();

			// The alerter is created with false as its second argument; its SomethingChanged
			// events feed NetPosition and its UserError events become user messages.
			NetPositionAlerter = new NetPositionAlerter(serviceProvider, false);
			NetPositionAlerter.SomethingChanged += NetPositionAlerter_SomethingChanged;
			NetPositionAlerter.UserError += NetPositionAlerter_UserError;
		}

		/// <summary>
		/// Validating events route to the DoValidate... methods, which throw to reject a value;
		/// changed events route to the On...Changed methods that run the action batches.
		/// </summary>
		private void CreateAmountInfo()
		{
			_amountInfo = new AmountInfo(this);
			_amountInfo.AmountChanged += AmountInfo_AmountChanged;
			_amountInfo.AmountValueChanged += AmountInfo_AmountValueChanged;
			_amountInfo.AmountValueFormatChanged += AmountInfo_AmountValueFormatChanged;
			_amountInfo.ValidatingAmount += AmountInfo_ValidatingAmount;
			_amountInfo.ValidatingAmountValue += AmountInfo_ValidatingAmountValue;
			_amountInfo.ValidatingAmountValueFormat += AmountInfo_ValidatingAmountValueFormat;
			_amountInfo.UserMessage += AmountInfo_UserMessage;
		}

		/// <summary>
		/// Detaches every handler attached in CreateAmountInfo before disposing, so a late
		/// AmountInfo event cannot call back into this object.
		/// </summary>
		private void CleanupAmountInfo()
		{
			if (_amountInfo != null)
			{
				_amountInfo.AmountChanged -= AmountInfo_AmountChanged;
				_amountInfo.AmountValueChanged -= AmountInfo_AmountValueChanged;
				_amountInfo.AmountValueFormatChanged -= AmountInfo_AmountValueFormatChanged;
				_amountInfo.ValidatingAmount -= AmountInfo_ValidatingAmount;
				_amountInfo.ValidatingAmountValue -= AmountInfo_ValidatingAmountValue;
				_amountInfo.ValidatingAmountValueFormat -= AmountInfo_ValidatingAmountValueFormat;
				_amountInfo.UserMessage -= AmountInfo_UserMessage;

				_amountInfo.Dispose();
				_amountInfo = null;
			}
		}

		#endregion

		#region IDisposable implementation

		/// <summary>
		/// Only the managed path does work. The IsDisposed check makes a second Dispose call a
		/// no-op, because Dispose() sets _disposed only after this method returns.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!IsDisposed)
				{
					// Event fields are cleared before the collaborators are released, so teardown
					// steps below raise nothing to outside listeners.
					if (TradeDataUpdated != null)
						TradeDataUpdated = null;

					if (TradeStateUpdated != null)
						TradeStateUpdated = null;

					if (MarketInfoUpdated != null)
						MarketInfoUpdated = null;

					if (MarketDepthSupportUpdated != null)
						MarketDepthSupportUpdated = null;

					ClearEvents();

					if (UserMessage != null)
						UserMessage = null;

					if (NetPositionAlerter != null)
					{
						NetPositionAlerter.UserError -= NetPositionAlerter_UserError;
						NetPositionAlerter.SomethingChanged -= NetPositionAlerter_SomethingChanged;
						NetPositionAlerter.Dispose();
						NetPositionAlerter = null;
					}

					// ClientInformation is only released if it was fetched, which happens lazily
					// on first read of the ClientInformation property.
					if (_clientInformation != null)
					{
						_clientInformation.UnsubscribeAll(this);
						_clientInformation.Dispose();
						_clientInformation = null;
					}

					// The timer is disabled and its Elapsed handler removed before disposal;
					// Timer_Elapsed also checks IsDisposed for ticks already queued.
					if (_timer != null)
					{
						_timer.Enabled = false;
						_timer.Elapsed -= Timer_Elapsed;
						_timer.SynchronizingObject = null;
						_timer.Dispose();
						_timer = null;
					}

					CleanupAmountInfo();
				}
			}
		}

		public bool IsDisposed
		{
			get { return _disposed; }
		}

		protected void CheckNotDisposed()
		{
			if (_disposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
		}

		/// <summary>
		/// Dispose(true) runs first and the flag is set afterwards, so overrides of Dispose(bool)
		/// can still see IsDisposed as false.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			_disposed = true;
		}
		#endregion

		#region Protected properties

		protected IConnection Connection { get; private set; }

		protected IServiceProviderExt ServiceProvider { get; private set; }

		/// <summary>
		/// Fetched from the service provider on first use and subscribed to account, allocation key
		/// and allocation rule updates; Dispose unsubscribes and releases it.
		/// </summary>
		public IClientInformation ClientInformation
		{
			get
			{
				if (_clientInformation == null)
				{
					_clientInformation = ServiceProvider.GetService<IClientInformation>();
					_clientInformation.AccountsUpdated += ClientInformation_AccountsUpdated;
					_clientInformation.AllocationKeysUpdated += ClientInformation_AllocationKeysUpdated;
					_clientInformation.AllocationRulesUpdated += ClientInformation_AllocationRulesUpdated;
				}
				return _clientInformation;
			}
		}

		#endregion

		#region ITradeData implementation

		#region Trading safety

		/// <summary>
		/// Turning trading off also drops any pending or granted enable-before-trade state, so
		/// re-enabling starts from a locked ticket; the batch revalidates and raises both update
		/// events.
		/// </summary>
		public virtual bool IsTradingEnabled
		{
			get
			{
				return _isTradingEnabled;
			}

			set
			{
				if (value != _isTradingEnabled)
				{
					_isTradingEnabled = value;
					BeginChanges();
					try
					{
						// Clearing requests before the manual flags matters little here, since
						// both sets are cleared; each setter also resets its stored tick to 0.
						if (!_isTradingEnabled)
						{
							IsEnableQuickTradeRequested = false;
							IsQuickTradeManuallyEnabled = false;
							IsEnableOrderRequested = false;
							IsOrderManuallyEnabled = false;
						}
						OnPropertyChanged(PropertyNameIsTradingEnabled);
						PerformActions(Actions.OnPropertyChanged | Actions.Validate | Actions.RaiseTradeDataUpdated | Actions.RaiseTradeStateUpdated);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		/// <summary>
		/// When the new flags no longer require enabling before quick trades or orders, the
		/// matching manual enable is cleared; the request flags are left alone. Only the trade
		/// state event is raised, without revalidation.
		/// </summary>
		public TradingSafetyFlags TradingSafetySettings
		{
			get
			{
				return _tradingSafetySettings;
			}

			set
			{
				if (value != _tradingSafetySettings)
				{
					_tradingSafetySettings = value;
					if (!EnableBeforeQuickTrade)
					{
						IsQuickTradeManuallyEnabled = false;
					}
					if (!EnableBeforeOrder)
					{
						IsOrderManuallyEnabled = false;
					}
					OnPropertyChanged(PropertyNameTradingSafetySettings);
					OnTradeStateUpdated();
				}
			}
		}

		/// <summary>
		/// When true, CanPlaceOrChangeOrder and CanPlaceOrderInRelatedToPositionMode accept orders
		/// without a manual enable even though EnableBeforeOrder is set.
		/// </summary>
		public bool WorkingBypassesEnableBeforeOrder { get; set; }

		#endregion

		#region Trade feed

		/// <summary>
		/// The feed handler stays attached in both states; switching the feed off narrows the
		/// subscription to the mandatory fields instead of detaching the handler.
		/// </summary>
		public bool EnableTradeFeed
		{
			get { return _enableTradeFeed; }

			set
			{
				if (value != _enableTradeFeed)
				{
					_enableTradeFeed = value;

					// Removing and re-adding the handler keeps it attached exactly once however
					// often the flag toggles.
					if (TradeObjectBase != null)
					{
						TradeObjectBase.TradeFeedUpdate -= tradeObjectBase_TradeDataUpdated;
						TradeObjectBase.TradeFeedUpdate += tradeObjectBase_TradeDataUpdated;

						if (_enableTradeFeed && _subscriptionFields != null)
						{
							// The union keeps PriceDelay and LastUpdated even if the requested
							// fields omit them.
							TradeObjectBase.SetFieldSubscription(TradeFeedSubscriptionOptions.TradeFeed, Algorithms.Union(MandatoryTradeFeedFields, _subscriptionFields));
						}
						else // just send in mandatory fields.
						{
							if (MandatoryTradeFeedFields != null)
								TradeObjectBase.SetFieldSubscription(TradeFeedSubscriptionOptions.TradeFeed, MandatoryTradeFeedFields);
							else
								TradeObjectBase.SetFieldSubscription(TradeFeedSubscriptionOptions.TradeFeed, new TradeFeedField[0]);
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Allows Account to be null. Without it, DoValidateAccount throws on null; with it,
		/// UpdateAccount leaves AccountObject null, which the getter then reports as Account.None.
		/// </summary>
		public bool EnableNoAccountSelection { get; set; }

		/// <summary>
		/// Trading needs a finished instrument set, the trading flag and a standard login; every
		/// Can... check below builds on this.
		/// </summary>
		protected bool CanTrade
		{
			get { return !_instrumentSetPending && IsTradingEnabled && Connection.IsLoggedInStandard; }
		}

		/// <summary>
		/// Gets or sets the account ID used for trading.
		/// </summary>
		/// <remarks>
		/// When <see cref="Account"/> property is set to an account ID not found in the client info (standard, margin, or pre-allocation) account cache,
		/// the cache will be refreshed automatically.
		/// </remarks>
		public virtual string Account
		{
			get { return _accountId; }
			set
			{
				if (_accountId != value)
				{
					// Validation runs before the field changes, so a rejected null leaves the old
					// account in place and no change batch runs.
					DoValidateAccount(value);
					_accountId = value;
					OnAccountChanged();
				}
			}
		}

		/// <summary>
		/// A null field is replaced with Account.None on read, so callers such as
		/// UpdatePreferredAllocationKey read its members without null checks.
		/// </summary>
		public Account AccountObject
		{
			get { return _accountObject ?? (_accountObject = Dalneza.Mits2.Communication.Clients.Account.None); }
			private set
			{
				if (_accountObject != value)
				{
					// An owner switch means both accounts are non-null and their ClientId differs;
					// it later selects AllPropertyActions, which also resets core trade data.
					bool accountOwnerSwitched = _accountObject != null && value != null && _accountObject.ClientId != value.ClientId;
					_accountObject = value;
					// Allocation keys only apply to pre-allocation accounts, so any other account,
					// or none, clears the key before the account change batch runs.
					if (_accountObject == null || !_accountObject.IsPreAllocationAccount)
					{
						AllocationKey = null;
					}
					OnAccountObjectChanged(accountOwnerSwitched);
				}
			}
		}

		public bool AutoAllocationKeySelectionEnabled
		{
			get { return _autoAllocationKeySelectionEnabled; }

			set
			{
				if (_autoAllocationKeySelectionEnabled != value)
				{
					_autoAllocationKeySelectionEnabled = value;
					OnAutoAllocationKeySelectionEnabledChanged();
				}
			}
		}

		/// <summary>
		/// Gets last trade reject reason error text.
		/// </summary>
		public string LastTradeRejectReasonErrorText
		{
			// The text is part of both TradeValidationData and OrderValidationData, so a change
			// revalidates the ticket.
			get { return _lastTradeRejectReasonErrorText; }

			private set
			{
				if (_lastTradeRejectReasonErrorText != value)
				{
					_lastTradeRejectReasonErrorText = value;
					try
					{
						BeginChanges();
						PerformActions(Actions.Validate);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		/// <summary>
		/// Gets last trade reject reason error.
		/// </summary>
		public RejectReason LastTradeRejectReasonError { get; private set; }

		/// <summary>
		/// Only null is rejected here, and only when EnableNoAccountSelection is off; an empty
		/// string passes and resolves to Account.None in UpdateAccount.
		/// </summary>
		protected virtual void DoValidateAccount(string account)
		{
			// account can be set to not selected
			// because now there is no other way to guaranty that the order is addressed to a manually selected account
			// and not to any account used previously.
			if (account == null && !EnableNoAccountSelection)
				throw new ArgumentNullException("account");
		}

		protected virtual void DoValidateAccount(Account account)
		{
			if (account == null)
				throw new ArgumentNullException("account");
		}

		/// <summary>
		/// UpdateAccount resolves the Account object before netting subscriptions are refreshed,
		/// since both depend on the new ID. The action set resets state and trade data but not core
		/// trade data.
		/// </summary>
		protected virtual void OnAccountChanged()
		{
			try
			{
				BeginChanges();
				UpdateAccount();
				UpdateNettingSubscriptions();
				OnPropertyChanged(PropertyNameAccount);
				PerformActions(Actions.AllPropertyActionsKeepCoreTradeData);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// The preferred allocation key is looked up first because it depends on the new account
		/// object; the action set then depends on whether the owning client changed.
		/// </summary>
		protected virtual void OnAccountObjectChanged(bool accountOwnerSwitched)
		{
			BeginChanges();
			try
			{
				UpdatePreferredAllocationKey();
				OnPropertyChanged(PropertyNameAccountObject);
				// AllPropertyActions includes ResetCoreTradeData;
				// AllPropertyActionsKeepCoreTradeData is the same set without it.
				if (accountOwnerSwitched)
				{
					PerformActions(Actions.AllPropertyActions);
				}
				else
				{
					PerformActions(Actions.AllPropertyActionsKeepCoreTradeData);
				}
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Turning automatic selection on immediately picks the preferred key for the current
		/// account, amount and instrument; turning it off leaves the current key as it is.
		/// </summary>
		protected virtual void OnAutoAllocationKeySelectionEnabledChanged()
		{
			try
			{
				BeginChanges();

				UpdatePreferredAllocationKey();
				OnPropertyChanged(PropertyNameAutoAllocationKeySelectionEnabled);
				PerformActions(Actions.BasicPropertyActions);
			}
			finally
			{
				EndChanges();
			}
		}

		public bool ResetAllocationKeyAfterTrade
		{
			get { return _resetAllocationKeyAfterTrade; }

			set
			{
				if (_resetAllocationKeyAfterTrade != value)
				{
					_resetAllocationKeyAfterTrade = value;
					OnResetAllocationKeyAfterTradeChanged();
				}
			}
		}

		/// <summary>
		/// The key is validated before it is stored, so a subclass override of
		/// DoValidateAllocationKey can throw to keep the old key.
		/// </summary>
		public virtual AllocationKeyInfo AllocationKey
		{
			get
			{
				return _allocationKey;
			}

			set
			{
				if (_allocationKey != value)
				{
					DoValidateAllocationKey(value);
					_allocationKey = value;
					OnAllocationKeyChanged();
				}
			}
		}

		/// <summary>
		/// Accepts every key, including null; subclasses may override it to reject keys.
		/// </summary>
		protected virtual void DoValidateAllocationKey(AllocationKeyInfo allocationKey)
		{
		}

		protected virtual void OnResetAllocationKeyAfterTradeChanged()
		{
			try
			{
				BeginChanges();
				OnPropertyChanged(PropertyNameResetAllocationKeyAfterTrade);
				PerformActions(Actions.BasicPropertyActions);
			}
			finally
			{
				EndChanges();
			}
		}

		protected virtual void OnAllocationKeyChanged()
		{
			try
			{
				BeginChanges();
				OnPropertyChanged(PropertyNameAllocationKey);
				PerformActions(Actions.BasicPropertyActions);
			}
			finally
			{
				EndChanges();
			}
		}

		public bool PositionBuildUp
		{
			get { return _positionBuildUp; }

			set
			{
				if (_positionBuildUp != value)
				{
					_positionBuildUp = value;
					OnPositionBuildUpChanged();
				}
			}
		}

		protected virtual void OnPositionBuildUpChanged()
		{
			try
			{
				BeginChanges();
				OnPropertyChanged(PropertyNamePositionBuildUp);
				PerformActions(Actions.BasicPropertyActions);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Passed unchanged into both validation data snapshots; no shown code here fills it.
		/// </summary>
		public virtual List<Account> AllocatedAccounts { get; set; }

		/// <summary>
		/// A non-null instrument that fails DoValidateInstrument is replaced by
		/// InstrumentData.NoInstrument, unless the current instrument is non-null and already
		/// invalid, in which case the rejected value is stored as given. The equality check runs
		/// before that substitution.
		/// </summary>
		public virtual InstrumentData Instrument
		{
			get
			{
				return _instrument;
			}

			set
			{
				if (_instrument != value)
				{
					if (value != null && !DoValidateInstrument(value))
					{
						if (_instrument == null || _instrument.IsValid)
						{
							value = InstrumentData.NoInstrument;
						}
					}

					_instrument = value;
					OnInstrumentChanged();
				}
			}
		}

		public virtual TradeSubTypes TradeSubType { get { return TradeSubTypes.None; } }

		public virtual TradeSubTypes DefaultTradeSubType(InstrumentData instrument, string account)
		{
			return TradeSubTypes.None;
		}

		/// <summary>
		/// An instrument must be of a supported type and tradable; subclasses may add further
		/// checks.
		/// </summary>
		protected virtual bool DoValidateInstrument(InstrumentData instrument)
		{
			if (!IsSupportedInstrumentType(instrument.Type))
				return false;
			if (!instrument.IsTradable)
				return false;
			return true;
		}

		/// <summary>
		/// Price fields are written directly rather than through their setters, which would
		/// validate and start batches of their own. The order of the Update calls matters:
		/// UpdateSupportedDurationTypes rebuilds the duration periods that UpdateOrderDurationDate
		/// reads.
		/// </summary>
		protected virtual void OnInstrumentChanged()
		{
			try
			{
				BeginChanges();
				// Any price set for the old instrument is meaningless now, so later suggestion
				// code is asked to fill a new one.
				_forceOrderPriceUpdate = true;
				_orderPrice = PriceHelper.AutoSuggestPriceValue;
				_trailingStopPriceDistance = PriceHelper.AutoSuggestPriceValue;
				_trailingStopPriceChangeThreshold = PriceHelper.AutoSuggestPriceValue;
				_priceLevel2 = PriceHelper.AutoSuggestPriceValue;
				_maxFromMarket = new PriceFactors();
				_maxInMarket = new PriceFactors();
				_maxOrderAmount = Instrument != null ? Instrument.MaximumOrderSize : double.NaN;
				// ResetTradeData runs now; the events it would raise, like everything below, wait
				// for EndChanges.
				PerformActions(Actions.ResetTradeData);
				UpdatePriceToContractFactor();
				UpdateSupportedAmountInputFormats();
				UpdateSupportedDurationTypes();
				UpdateOrderDurationDate();
				UpdateSupportedOrderTypes();
				UpdateAmountIncrement();
				UpdatePreferredAllocationKey();
				UpdateMaxSlippage();
				UpdateNettingSubscriptions();
				OnPropertyChanged(PropertyNameInstrument);
				// AllPropertyActions repeats the trade data reset and adds core data, market info
				// and a SetInstrument that is only recorded until the scope closes.
				PerformActions(Actions.AllPropertyActions);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// A side change revokes any manual order enable before storing, so the trader must enable
		/// again for the new side.
		/// </summary>
		public virtual BuySellType BuySell
		{
			get { return _buysell; }

			set
			{
				if (value != _buysell)
				{
					CancelEnableOrder();
					_buysell = value;
					OnBuySellChanged();
				}
			}
		}

		public virtual OpenCloseType OpenClose
		{
			get { return _openClose; }

			set
			{
				if (value != _openClose)
				{
					// Open/close changes share OnBuySellChanged, so they raise the BuySell
					// property name rather than OpenClose.
					CancelEnableOrder();
					_openClose = value;
					OnBuySellChanged();
				}
			}
		}

		/// <summary>
		/// For non-market types a new side needs a new suggested price unless the current price was
		/// typed in from outside.
		/// </summary>
		protected virtual void OnBuySellChanged()
		{
			try
			{
				BeginChanges();
				if (!TradeHelper.IsMarketOrder(OrderType) && !_orderPriceChangedExternal)
				{
					_forceOrderPriceUpdate = true;
				}
				// Max slippage is recomputed because CalculateMaxSlippage converts against the bid
				// or ask depending on BuySell.
				CalculateMaxSlippage();
				OnPropertyChanged(PropertyNameBuySell);
				PerformActions(OnBuySellChangedActions);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Compared with the order-type set, this omits ResetTradeState, ResetMarketInfo and the
		/// duration matching; the trade state event can still come from Validate.
		/// </summary>
		protected virtual Actions OnBuySellChangedActions
		{
			get { return Actions.ResetTradeData | Actions.SetInstrument | Actions.OnPropertyChanged | Actions.Validate | Actions.RaiseTradeDataUpdated | Actions.ResetBaseInstrumentTradeData; }
		}

		/// <summary>
		/// Uses PriceToContractFactorInternal, DefaultTickSize and GetCurrentPrice as inputs, so
		/// the result follows the trade mode: mid price in Advanced, market-or-order price in
		/// Orders, the auto-suggest marker otherwise.
		/// </summary>
		public double ConvertAmount(double valueToConvert, AmountInputFormat from, AmountInputFormat to, bool canTradeZeroAndNegativePrices = false)
		{
			return AmountHelper.Convert(valueToConvert, from, to, PriceToContractFactorInternal, DefaultTickSize, GetCurrentPrice(), true, canTradeZeroAndNegativePrices);
		}

		#region Trade data updates

		/// <summary>
		/// When set, StartTimer and StopTimer do nothing, so an existing timer keeps its current
		/// enabled state.
		/// </summary>
		internal bool DisableTimerForTest { get; set; }

		private OrderDuration _orderDuration = new OrderDuration(DurationType.None, DateTime.MinValue, DurationPeriod.None);
		private double _orderPrice = PriceHelper.AutoSuggestPriceValue;
		private double _priceLevel2 = PriceHelper.AutoSuggestPriceValue;
		private double _trailingStopPriceDistance = PriceHelper.AutoSuggestPriceValue;
		private double _pricesDelay = double.NaN;
		private DateTime _lastUpdated = DateTime.MinValue;
		private double _amountIncrement = 1.0;
		private bool _adjustSuggestedOrderPrice = true;
		private bool _allowDirectTradeOnTradablePrice = true;
		private bool _allowAdvancedOrderTrade = true;
		/// <summary>
		/// Both delays are compared with TimerHelper elapsed ticks; a value of 0 makes the tradable
		/// delay and the advanced-order delay take no effect.
		/// </summary>
		private int _directTradableDelay = 500;
		private int _advancedOrderTradableDelay = 1000;
		private AmountInputFormat[] _supportedAmountValueFormats = DefaultAmountValueFormats;
		private OrderType[] _supportedOrderTypes = EmptyOrderTypes;
		private DurationType[] _supportedOrderDurations = new DurationType[0];
		/// <summary>
		/// Algorithmic strategies start with Day as their only duration until
		/// AlgorithmicOrderSupportedDurations is assigned.
		/// </summary>
		private DurationType[] _algorithmicOrderSupportedDurations = { DurationType.Day };
		/// <summary>
		/// Filled by TryAddOrderDurationPeriod; its keys mirror the bits in
		/// _supportedOrderDurationPeriods.
		/// </summary>
		private readonly Dictionary<DurationPeriod, DateTime> _supportedOrderDurationPeriodEndDateTimes = new Dictionary<DurationPeriod, DateTime>();
		private DataProvider _dataProvider = DataProvider.Unknown;
		private double _maxOrderAmount = double.NaN;
		private string _lastTradeRejectReasonErrorText;
		private bool _resetAllocationKeyAfterTrade;

		/// <summary>
		/// Called by subclasses for each spot quote. Any quote ends the wait that follows a direct
		/// trade and clears the pending-quote flag; slippage is recomputed because it is derived
		/// from the new bid and ask.
		/// </summary>
		protected void OnSpotPriceUpdate(PriceType priceTypeBid, PriceType priceTypeAsk, double bid, double ask)
		{
			if (_awaitingPriceUpdateAfterTrade)
			{
				_awaitingPriceUpdateAfterTrade = false;
			}
			SetPriceType(priceTypeBid, priceTypeAsk);
			// A quote request stays active while both sides are tradable and ends once they are
			// not.
			if (!HasTradablePrices)
			{
				IsQuoteRequested = false;
			}
			IsQuotePending = false;
			// Price types are stored before the movement update, which reads them to decide
			// whether the new values count as valid.
			UpdatePriceMovement(priceTypeBid, priceTypeAsk, bid, ask);
			CalculateMaxSlippage();
		}

		protected void OnOrderPriceUpdate(PriceType priceTypeBid, PriceType priceTypeAsk, double bid, double ask)
		{
			SetPriceType(priceTypeBid, priceTypeAsk);
			UpdatePriceMovement(priceTypeBid, priceTypeAsk, bid, ask);
			CalculateMaxSlippage();
		}

		/// <summary>
		/// Compares each side with the last valid value: bid 1.10 then 1.11 gives Up, then 1.09
		/// gives Down. An unchanged bid becomes Same only if the ask moved; if neither moved the
		/// previous movement is kept. An invalid price type stores NaN and Same, so the next valid
		/// quote shows no movement.
		/// </summary>
		protected void UpdatePriceMovement(PriceType priceTypeBid, PriceType priceTypeAsk, double bid, double ask)
		{
			if (!double.IsNaN(_previousBid))
			{
				if (bid > _previousBid)
					_bidPriceMovement = PriceMovement.Up;
				else if (bid < _previousBid)
					_bidPriceMovement = PriceMovement.Down;
				else if (!double.IsNaN(_previousAsk))
				{
					if (ask != _previousAsk)
						_bidPriceMovement = PriceMovement.Same;
				}
			}
			if (!double.IsNaN(_previousAsk))
			{
				if (ask > _previousAsk)
					_askPriceMovement = PriceMovement.Up;
				else if (ask < _previousAsk)
					_askPriceMovement = PriceMovement.Down;
				else if (!double.IsNaN(_previousBid))
				{
					if (bid != _previousBid)
						_askPriceMovement = PriceMovement.Same;
				}
			}

			// do not update previousBid/Ask with invalid prices
			if (PriceAid.PriceTypeToPriceValidity(priceTypeBid) != PriceValidity.Valid)
			{
				_previousBid = double.NaN;
				_bidPriceMovement = PriceMovement.Same; // no movement to present if there was no valid price before
			}
			else _previousBid = bid;

			if (PriceAid.PriceTypeToPriceValidity(priceTypeAsk) != PriceValidity.Valid)
			{
				_previousAsk = double.NaN;
				_askPriceMovement = PriceMovement.Same; // no movement to present if there was no valid price before
			}
			else _previousAsk = ask;
		}

		/// <summary>
		/// Returns the auto-suggest marker when the OrderType property (not the orderType argument)
		/// is a market type. Otherwise price and distance both start as auto-suggest so the helper
		/// fills them from bid, ask and the instrument's distance settings; only the price is
		/// returned.
		/// </summary>
		protected virtual double SuggestPrice(BuySellType buySell, OrderType orderType, double bidPrice, double askPrice)
		{
			if (TradeHelper.IsMarketOrder(OrderType))
				return PriceHelper.AutoSuggestPriceValue;

			double mo = PriceHelper.AutoSuggestPriceValue;
			double mdo = PriceHelper.AutoSuggestPriceValue;
			PriceDistanceData priceDistance = ClientStation.Shell.Instruments.GetPriceDistanceData(Instrument);
			PriceHelper.GetOrSuggestOrderPriceAndDistance(Instrument, buySell, orderType, bidPrice, askPrice, 0f, ProfitLossRelation.Between,
				OrderDistanceType.Pips,
				priceDistance,
				ref mo, ref mdo);
			return mo;
		}

		/// <summary>
		/// Returns NaN without an instrument; otherwise PriceHelper derives the stop-limit price
		/// from the side and the stop price.
		/// </summary>
		protected static double SuggestStopLimitOrderPrice(BuySellType buySell, double orderPrice, InstrumentData instrument)
		{
			if (instrument == null)
				return double.NaN;
			else
				return PriceHelper.SuggestStopLimitPrice(instrument, buySell, orderPrice);
		}

		/// <summary>
		/// Trails the market price for the order's side when that side has a valid price type, else
		/// falls back to the current order price.
		/// </summary>
		protected double SuggestTrailingStopPriceChangeThreshold()
		{
			double p = HasValidPrice(OrderMarketSide) ? PriceHelper.GetPriceToTrail(BuySell, OrderType, Instrument?.Type ?? InstrumentTypes.None, MarketBidPrice, MarketAskPrice) : OrderPrice;

			return PriceHelper.GetTrailingStopPriceChangeThreshold(Instrument, p);
		}

		protected static double RoundPriceToTickSize(double price, InstrumentData instrument)
		{
			// Without an instrument a tick size of 1 is used.
			double tickSize = instrument != null ? instrument.GetTickSize(price, TickSizeType.General) : 1;
			return RoundPriceToTickSize(price, tickSize);
		}

		protected static double RoundPriceToTickSize(double price, double tickSize)
		{
			// When rounding only changes the value by floating-point noise, as judged by
			// MathHelper.AlmostEqual2, the input is returned so a price already on the grid keeps
			// its exact bits.
			double roundedPrice = Rounding.RoundPriceToTickSize(price, tickSize);
			if (MathHelper.AlmostEqual2(price, roundedPrice))
				return price;
			return roundedPrice;
		}

		/// <summary>
		/// Market orders take the price they would fill at: ask for Buy, bid for any other side.
		/// Other order types use OrderPrice.
		/// </summary>
		public virtual double MarketOrOrderPrice
		{
			get { return TradeHelper.IsMarketOrder(OrderType) ? (BuySell == BuySellType.Buy ? MarketAskPrice : MarketBidPrice) : OrderPrice; }
		}

		/// <summary>
		/// Null, empty and unknown IDs all end up as Account.None, except that a null ID with
		/// EnableNoAccountSelection gives null.
		/// </summary>
		private void UpdateAccount()
		{
			Account account = Dalneza.Mits2.Communication.Clients.Account.None;

			// An empty string skips the lookup entirely and keeps Account.None.
			if (!String.IsNullOrEmpty(Account))
			{
				account = ClientInformation.GetAccount(Account);
				if (account != null && account == Dalneza.Mits2.Communication.Clients.Account.None)
				{
					ClientStation.Log.DebugFormat("TradeLogic.UpdateAccount() - account not found in the cache for accountId: {0}. Refreshing cache...", Account);
					// The lookup is not repeated after the refresh; AccountObject stays
					// Account.None here, and ClientInformation_AccountsUpdated assigns the found
					// account when the accounts update.
					RefreshStatus result = ClientInformation.RefreshAccounts();
					if (result == RefreshStatus.Unchanged)
					{
						// no need to put additional check for IsPreAllocationAccount here since we already refreshed accounts.
						ClientStation.Log.WarnFormat("TradeLogic.UpdateAccount() - Unable to find Account object for accountId={0}. Cache already refreshed.", Account);
					}
				}
			}
			else if (Account == null && EnableNoAccountSelection)
			{
				// Null here means the trader deliberately chose no account, which the
				// AccountObject getter reports as Account.None.
				account = null;
			}
			// Assigning through the property runs the allocation key clearing and the
			// account-object batch only when the object really changed.
			AccountObject = account;
		}

		/// <summary>
		/// Rebuilds the period map from scratch after keeping a copy of the old one. The finally
		/// block raises the change event only if the new map differs, which also covers the early
		/// return for a null instrument after the map was cleared.
		/// </summary>
		private void UpdateSupportedOrderDurationPeriods()
		{
			Dictionary<DurationPeriod, DateTime> oldPeriods = new Dictionary<DurationPeriod, DateTime>(_supportedOrderDurationPeriodEndDateTimes);
			try
			{
				_supportedOrderDurationPeriodEndDateTimes.Clear();
				_supportedOrderDurationPeriods = DurationPeriod.None;

				if (Instrument == null)
					return;

				// create set of all available dates.

				DateTime today = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc);

				// Candidate end dates are computed from today as UTC and aligned to the
				// instrument; TryAddOrderDurationPeriod decides which are kept.
				TryAddOrderDurationPeriod(DurationPeriod.NextWeek, DateTimeHelper.AlignDate(today.AddDays(7), Instrument));
				TryAddOrderDurationPeriod(DurationPeriod.NextMonth, DateTimeHelper.AlignDate(today.AddMonths(1), Instrument));
				TryAddOrderDurationPeriod(DurationPeriod.EndOfWeek, DateTimeHelper.GetAlignedEndofWeek(today, Instrument));
				TryAddOrderDurationPeriod(DurationPeriod.EndOfMonth, DateTimeHelper.GetAlignedEndofMonth(today, Instrument));
				TryAddOrderDurationPeriod(DurationPeriod.EndOfYear, DateTimeHelper.GetAlignedEndofYear(today, Instrument));
				TryAddOrderDurationPeriod(DurationPeriod.GoodTillAnotherDate, Instrument.LastTradingDate);
				// ExpiryDate uses the last trading date, or ten years from today when the
				// instrument has none.
				TryAddOrderDurationPeriod(DurationPeriod.ExpiryDate, Instrument.LastTradingDate != DateTime.MinValue ? Instrument.LastTradingDate : DateTimeHelper.AlignDate(today.AddYears(10), Instrument));
			}
			finally
			{
				if (!Algorithms.DictionaryEquals(oldPeriods, _supportedOrderDurationPeriodEndDateTimes))
				{
					OnPropertyChanged(PropertyNameSupportedOrderDurationPeriodEndDateTimes);
				}
			}
		}

		/// <summary>
		/// A period is kept only if the instrument allows it for TradeSubType and its date lies
		/// after today and not after the last trading date. For example, with a last trading date
		/// three days away, NextWeek (today plus seven, aligned) is dropped.
		/// </summary>
		private void TryAddOrderDurationPeriod(DurationPeriod period, DateTime date)
		{
			if (Instrument == null)
				return;

			DateTime lastTradingDate = Instrument.LastTradingDate;
			if (lastTradingDate == DateTime.MinValue) // no fixed expiration means 10 years from today.
			{
				lastTradingDate = DateTime.SpecifyKind(DateTime.Today.AddYears(10).Date, DateTimeKind.Utc);
			}

			DateTime today = DateTime.SpecifyKind(DateTime.Today.Date, DateTimeKind.Utc);
			// Without a fixed last trading date the limit is ten years from today, so
			// GoodTillAnotherDate, whose date is DateTime.MinValue then, fails the after-today
			// test.
			if ((Instrument.GetDurationPeriods(TradeSubType) & period) != 0 && date.Date <= lastTradingDate.Date && date.Date > today.Date)
			{
				_supportedOrderDurationPeriods |= period;
				_supportedOrderDurationPeriodEndDateTimes.Add(period, date);
			}
		}

		/// <summary>
		/// Forwards feed data with the current account, instrument and amount; the third argument
		/// is passed as null.
		/// </summary>
		protected void OnTradeFeedUpdated(IList<FeedData> updatedFields)
		{
			TradeFeedUpdateEventArgs e = new TradeFeedUpdateEventArgs(Account, Instrument, null, Amount, updatedFields);

			TradeFeedUpdate.SafeInvoke(this, e);
		}

		#endregion

		#region Supported order formats

		/// <summary>
		/// Without an instrument the amount field still needs a limit, so the default for all
		/// supported instrument types is used.
		/// </summary>
		public virtual double MaxAmount
		{
			get
			{
				if (Instrument != null)
					return Instrument.MaxAmount;
				else
					// Since amount field is enabled all the time (e.g. when no instrument chosen yet),
					// should return default max amount for supported instrument types.
					return InstrumentData.GetMaxAmount(SupportedInstrumentTypes);
			}
		}

		/// <summary>
		/// Reset from Instrument.MaximumOrderSize on each instrument change; the setter only raises
		/// a property change and does not revalidate.
		/// </summary>
		public virtual double MaxOrderAmount
		{
			get { return _maxOrderAmount; }

			set
			{
				if (MathHelper.DoublesDiffer(_maxOrderAmount, value))
				{
					_maxOrderAmount = value;
					OnPropertyChanged(PropertyNameMaxOrderAmount);
				}
			}
		}

		public virtual double Amount
		{
			get { return _amountInfo.Amount; }
			set
			{
				// There is no no-change check here, because, having two related properties in the AmountInfo object
				// and having the one which is UI-based (AmountValue) set-up to limited input precision,
				// setting of this Amount might actually update the amount to a slightly different value.
				// The no-change check happens in AmountInfo.
				_amountInfo.Amount = value;
			}
		}

		/// <summary>
		/// Copied into OrderParameters by GetOrderParameters; it raises only a property change.
		/// </summary>
		public virtual double AmountFilled
		{
			get { return _amountFilled; }
			set
			{
				if (_amountFilled != value)
				{
					_amountFilled = value;
					OnPropertyChanged(PropertyNameAmountFilled);
				}
			}
		}

		public virtual bool IsAmountValid
		{
			get { return _amountInfo.IsAmountValid; }
		}

		public virtual double AmountValue
		{
			get { return _amountInfo.AmountValue; }
			set { _amountInfo.AmountValue = value; }
		}

		public bool IsAmountValueValid
		{
			get { return _amountInfo.IsAmountValueValid; }
		}

		/// <summary>
		/// Unsupported formats are dropped silently here, while None is always accepted. AmountInfo
		/// then calls DoValidateAmountInputFormat, which throws for formats outside the supported
		/// list.
		/// </summary>
		public virtual AmountInputFormat AmountValueFormat
		{
			get { return _amountInfo.AmountValueFormat; }
			set
			{
				if (IsSupportedAmountValueFormat(value) || value == AmountInputFormat.None)
				{
					_amountInfo.AmountValueFormat = value;
				}
			}
		}

		/// <summary>
		/// Returns a copy so callers cannot change the stored array; IsSupportedAmountValueFormat
		/// goes through this copy on every call.
		/// </summary>
		public virtual AmountInputFormat[] SupportedAmountValueFormats
		{
			get { return (AmountInputFormat[])_supportedAmountValueFormats.Clone(); }
			protected set { SetSupportedAmountValueFormats(value); }
		}

		public bool EnableAdvancedAmountValueFormats
		{
			get { return _enableAdvancedAmountFormats; }

			set
			{
				if (_enableAdvancedAmountFormats != value)
				{
					_enableAdvancedAmountFormats = value;
					UpdateSupportedAmountInputFormats();
					OnPropertyChanged(PropertyNameEnableAdvancedAmountValueFormats);
				}
			}
		}

		protected virtual void UpdateSupportedAmountInputFormats()
		{
			if (Instrument == null)
			{
				// do not restrict to what the instrument allows. 
				SetSupportedAmountValueFormats(DefaultAmountValueFormats);
			}
			else
			{
				SetSupportedAmountValueFormats(
					EnableAdvancedAmountValueFormats ? Instrument.AmountValueFormats : DefaultAmountValueFormats
					);
			}
		}

		/// <summary>
		/// The difference check compares the array as passed; a null array or disabled advanced
		/// formats then force the default list.
		/// </summary>
		protected virtual void SetSupportedAmountValueFormats(AmountInputFormat[] amountFormats)
		{
			if (!Algorithms.ArrayEquals(_supportedAmountValueFormats, amountFormats))
			{
				// when EnableAdvancedAmountValueFormats is false, reset supported amount to DefaultAmountValueFormats
				if (amountFormats == null || !EnableAdvancedAmountValueFormats)
				{
					amountFormats = DefaultAmountValueFormats;
				}

				_supportedAmountValueFormats = amountFormats;
				OnPropertyChanged(PropertyNameSupportedAmountValueFormats);

				// Potentially we may have an invalid format - supported value format should be corrected.
				// Using AmountInfo directly since we know that AmountValue will be converted on the next TradeDataUpdated.

				if (_amountInfo.AmountValueFormat != AmountInputFormat.None && !IsSupportedAmountValueFormat(_amountInfo.AmountValueFormat))
				{
					// Moves the current format to the first supported one, or to None when the
					// list is empty.
					if (SupportedAmountValueFormats.Length > 0)
						_amountInfo.AmountValueFormat = SupportedAmountValueFormats[0];
					else
						_amountInfo.AmountValueFormat = AmountInputFormat.None;
				}
			}
		}

		public bool EnableAdvancedPriceValueFormats
		{
			get { return _enableAdvancedPriceValueFormats; }

			set
			{
				if (_enableAdvancedPriceValueFormats != value)
				{
					_enableAdvancedPriceValueFormats = value;
					UpdateSupportedPriceValueFormats();
					OnPropertyChanged(PropertyNameEnableAdvancedPriceValueFormats);
				}
			}
		}

		/// <summary>
		/// The private SupportedPriceValueFormats setter raises a change only when the array
		/// contents differ.
		/// </summary>
		protected virtual void UpdateSupportedPriceValueFormats()
		{
			SupportedPriceValueFormats = _enableAdvancedPriceValueFormats ? GetAllPriceValueFormats() : s_defaultSupportedPriceValueFormat;
		}

		#endregion

		#region Supported order selections

		public double PriceToContractFactor
		{
			get { return _priceToContractFactor; }
			set
			{
				if (_priceToContractFactor != value)
				{
					_priceToContractFactor = value;
					OnPropertyChanged(PropertyNamePriceToContractFactor);
				}
			}
		}

		/// <summary>
		/// Falls back to the instrument's FigureSize when the stored factor is 0 and an instrument
		/// is set; without an instrument 0 is returned.
		/// </summary>
		protected double PriceToContractFactorInternal
		{
			get { return PriceToContractFactor != 0 || Instrument == null ? PriceToContractFactor : Instrument.FigureSize; }
		}

		/// <summary>
		/// Zero without an instrument; PriceToContractFactorInternal treats 0 as "use the
		/// instrument's figure size".
		/// </summary>
		protected virtual void UpdatePriceToContractFactor()
		{
			PriceToContractFactor = Instrument != null ? Instrument.FigureSize : 0;
		}

		/// <summary>
		/// The increment is the lot size but at least 1: a lot size of 0.5 gives 1, a lot size of
		/// 100 gives 100.
		/// </summary>
		protected virtual void UpdateAmountIncrement()
		{
			if (Instrument != null)
				AmountIncrement = Math.Max(Instrument.LotSize, 1);
			else
				AmountIncrement = 1.0;
		}

		/// <summary>
		/// Checks run in this order: negative, above MaxAmount, then NaN or infinity. NaN fails
		/// both comparisons and reaches the last check; positive infinity is caught by the
		/// MaxAmount check when MaxAmount is finite.
		/// </summary>
		protected virtual void DoValidateAmount(double amount)
		{
			if (amount < 0)
				throw new ArgumentException(Strings.ErrorValueMustBePositive, "amount");

			if (amount > MaxAmount)
				throw new ArgumentException(String.Format(Strings.ErrorValueMustBeLessThan1, Formatting.FormatAmount(MaxAmount, false)), "amount");

			if (double.IsNaN(amount) || double.IsInfinity(amount))
				throw new ArgumentException(Strings.ErrorValueIsInvalid, "amount");
		}

		/// <summary>
		/// The preferred allocation key depends on the amount, so it is refreshed before the batch
		/// actions run.
		/// </summary>
		protected virtual void OnAmountChanged(bool convertValues)
		{
			try
			{
				BeginChanges();
				UpdatePreferredAllocationKey();
				OnPropertyChanged(PropertyNameAmount);
				// Both branches reset state and data and set the instrument;
				// AllPropertyActionsKeepMarketInfo equals the explicit list plus
				// ConvertAmountValues.
				Actions actions = convertValues
					? Actions.AllPropertyActionsKeepMarketInfo
					: Actions.ResetTradeState | Actions.ResetTradeData | Actions.SetInstrument | Actions.OnPropertyChanged | Actions.Validate | Actions.RaiseTradeDataUpdated | Actions.RaiseTradeStateUpdated | Actions.ResetBaseInstrumentTradeData;
				PerformActions(actions);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// ConvertAmountValues makes AmountInfo derive Amount from the new value; without it only
		/// validation and the property event run.
		/// </summary>
		protected virtual void OnAmountValueChanged(bool convertValues)
		{
			try
			{
				BeginChanges();
				OnPropertyChanged(PropertyNameAmountValue);
				Actions actions = convertValues ? Actions.ConvertAmountValues | Actions.BasicPropertyActions : Actions.BasicPropertyActions;
				PerformActions(actions);
			}
			finally
			{
				EndChanges();
			}
		}

		protected virtual void DoValidateAmountValue(double amountValue)
		{
			if (amountValue < 0)
				throw new ArgumentException(Strings.ErrorValueMustBePositive, "amountValue");

			if (double.IsNaN(amountValue) || double.IsInfinity(amountValue))
				throw new ArgumentException(Strings.ErrorValueIsInvalid, "amountValue");
		}

		/// <summary>
		/// Rejects formats missing from the supported list, and with advanced formats off anything
		/// other than None or SizeInTerms, using the same error text for both.
		/// </summary>
		protected virtual void DoValidateAmountInputFormat(AmountInputFormat inputFormat)
		{
			if (inputFormat != AmountInputFormat.None && !IsSupportedAmountValueFormat(inputFormat))
				throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, Strings.ErrorUnsupportedAmountValueFormat1, StringHelper.GetString(inputFormat, Instrument)));
			if (!EnableAdvancedAmountValueFormats && inputFormat != AmountInputFormat.None && inputFormat != AmountInputFormat.SizeInTerms)
				throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, Strings.ErrorUnsupportedAmountValueFormat1, StringHelper.GetString(inputFormat, Instrument)));
		}

		protected virtual void OnAmountValueFormatChanged(bool convertValues)
		{
			try
			{
				BeginChanges();
				OnPropertyChanged(PropertyNameAmountValueFormat);
				Actions actions = convertValues ? Actions.ConvertAmountValues | Actions.BasicPropertyActions : Actions.BasicPropertyActions;
				PerformActions(actions);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Runs every property action except ResetMarketInfo and ResetCoreTradeData, including
		/// amount conversion.
		/// </summary>
		protected virtual void OnAlgorithmicOrderStrategyIdChanged()
		{
			try
			{
				BeginChanges();
				OnPropertyChanged(PropertyNameAlgorithmicOrderStrategyId);
				PerformActions(Actions.AllPropertyActionsKeepMarketInfo);
			}
			finally
			{
				EndChanges();
			}
		}

		public virtual TradeMode TradeMode
		{
			get { return _tradeMode; }

			set
			{
				if (_tradeMode != value)
				{
					_tradeMode = value;
					OnTradeModeChanged();
				}
			}
		}

		/// <summary>
		/// Uses DeferChanges(true) and DeferChanges(false, true) instead of
		/// BeginChanges/EndChanges, so when this is the outermost scope the recorded SetInstrument
		/// runs with NoDelay rather than being throttled.
		/// </summary>
		protected virtual void OnTradeModeChanged()
		{
			try
			{
				// Max slippage is recomputed first because it is only calculated in Advanced mode.
				DeferChanges(true);
				CalculateMaxSlippage();
				OnPropertyChanged(PropertyNameTradeMode);
				PerformActions(Actions.AllPropertyActions);
			}
			finally
			{
				DeferChanges(false, true);
			}
		}

		public bool OrderRepresentsPosition
		{
			get { return _orderRepresentsPosition; }

			set
			{
				if (_orderRepresentsPosition != value)
				{
					_orderRepresentsPosition = value;
					OnOrderRepresentsPositionChanged();
				}
			}
		}

		/// <summary>
		/// A position-representing order changes the validation options, so the full action set
		/// runs.
		/// </summary>
		protected virtual void OnOrderRepresentsPositionChanged()
		{
			try
			{
				BeginChanges();
				OnPropertyChanged(PropertyNameOrderRepresentsPosition);
				PerformActions(Actions.AllPropertyActions);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Returns a copy; IsSupportedOrderType reads the field directly instead.
		/// </summary>
		public virtual OrderType[] SupportedOrderTypes
		{
			get { return (OrderType[])_supportedOrderTypes.Clone(); }
			protected set { SetSupportedOrderTypes(value); }
		}

		/// <summary>
		/// A null list means none. When a filter is present, only types in both lists remain:
		/// filter {Limit, Stop} with instrument types {Market, Limit} leaves {Limit}.
		/// </summary>
		protected virtual void SetSupportedOrderTypes(OrderType[] orderTypes)
		{
			if (orderTypes == null)
				orderTypes = EmptyOrderTypes;

			// The filtered list is compared with the stored one, so a filter change that leaves
			// the result unchanged raises nothing.
			if (_supportedOrderTypesFilter != null)
				orderTypes = Algorithms.Intersection(_supportedOrderTypesFilter, orderTypes);

			if (!Algorithms.ArrayEquals(_supportedOrderTypes, orderTypes))
			{
				_supportedOrderTypes = orderTypes;
				OnPropertyChanged(PropertyNameSupportedOrderTypes);
				AdjustOrderTypeOnSupportedOrderTypesChenged();
			}
		}

		/// <summary>
		/// Assigns through the OrderType property, which clears IsOrderTypeSetByUser and validates
		/// against the list just stored.
		/// </summary>
		protected virtual void AdjustOrderTypeOnSupportedOrderTypesChenged()
		{
			if (!IsSupportedOrderType(OrderType))
			{
				if (SupportedOrderTypes.Length > 0)
					OrderType = SupportedOrderTypes[0];
				else
					OrderType = OrderType.None;
			}
		}

		/// <summary>
		/// An empty array becomes null so "no filter" has a single form; only a real change
		/// reapplies the instrument's order types.
		/// </summary>
		public virtual void SetSupportedOrderTypesFilter(OrderType[] orderTypes)
		{
			// rationalize empty set to null
			if (Algorithms.ArrayEquals(orderTypes, EmptyOrderTypes))
				orderTypes = null;

			// use provided for filter
			if (!Algorithms.ArrayEquals(_supportedOrderTypesFilter, orderTypes))
			{
				_supportedOrderTypesFilter = orderTypes;
				UpdateSupportedOrderTypes();
			}
		}

		public bool IsSupportedAmountValueFormat(AmountInputFormat amountFormat)
		{
			return SupportedAmountValueFormats.Contains(amountFormat);
		}

		/// <summary>
		/// A null stored array counts as supporting nothing.
		/// </summary>
		public bool IsSupportedOrderType(OrderType orderType)
		{
			return _supportedOrderTypes != null && _supportedOrderTypes.Contains(orderType);
		}

		/// <summary>
		/// Any side except None is accepted.
		/// </summary>
		public bool IsSupportedBuySell(BuySellType buySellType)
		{
			bool result = buySellType != BuySellType.None;
			return result;
		}

		/// <summary>
		/// Every assignment, even of the current value, marks the type as not user-set;
		/// SetOrderType records user interaction instead. A type outside SupportedOrderTypes throws
		/// before anything changes.
		/// </summary>
		public virtual OrderType OrderType
		{
			get { return _orderType; }

			set
			{
				IsOrderTypeSetByUser = false;
				if (_orderType != value)
				{
					DoValidateOrderType(value);
					CancelEnableOrder();
					_orderType = value;
					OnOrderTypeChanged();
				}
			}
		}

		/// <summary>
		/// Also runs the change path when only the user flag differs, so confirming the current
		/// type by hand still triggers OnOrderTypeChanged.
		/// </summary>
		public virtual void SetOrderType(OrderType orderType, bool userInteraction)
		{
			if (_orderType != orderType || IsOrderTypeSetByUser != userInteraction)
			{
				DoValidateOrderType(orderType);
				CancelEnableOrder();
				_orderType = orderType;
				IsOrderTypeSetByUser = userInteraction;
				OnOrderTypeChanged();
			}
		}

		public bool IsOrderTypeSetByUser { get; set; }

		protected virtual void DoValidateOrderType(OrderType orderType)
		{
			if (orderType != OrderType.None && !IsSupportedOrderType(orderType))
				throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, Strings.ErrorUnsupportedOrderType1, StringHelper.GetString(orderType, _instrument)));
		}

		/// <summary>
		/// For non-market types, a new type needs a new suggested price unless the current price
		/// came from outside.
		/// </summary>
		protected virtual void OnOrderTypeChanged()
		{
			try
			{
				BeginChanges();
				if (!TradeHelper.IsMarketOrder(OrderType) && !_orderPriceChangedExternal)
				{
					_forceOrderPriceUpdate = true;
				}
				OnPropertyChanged(PropertyNameOrderType);
				PerformActions(OnOrderTypeChangedActions);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Unlike the side change set, this includes ResetMarketInfo and
		/// SetOrderDurationToMatchOrderType, so a new type can move a duration the user has not
		/// chosen.
		/// </summary>
		protected virtual Actions OnOrderTypeChangedActions
		{
			get
			{
				return Actions.ResetTradeState | Actions.ResetTradeData | Actions.SetInstrument | Actions.OnPropertyChanged | Actions.Validate
					| Actions.RaiseTradeDataUpdated | Actions.RaiseTradeStateUpdated | Actions.ResetMarketInfo | Actions.SetOrderDurationToMatchOrderType;
			}
		}

		protected void UpdateSupportedOrderTypes()
		{
			SetSupportedOrderTypes(GetSupportedOrderTypes(Instrument, TradeSubType));
		}

		/// <summary>
		/// No instrument means no order types; otherwise the instrument lists them per trade
		/// sub-type.
		/// </summary>
		public virtual OrderType[] GetSupportedOrderTypes(InstrumentData instrument, TradeSubTypes tradeSubType)
		{
			if (instrument == null)
				return EmptyOrderTypes;

			return instrument.GetOrderTypes(tradeSubType);
		}

		/// <summary>
		/// Returns the stored array itself, unlike SupportedOrderTypes.
		/// </summary>
		public virtual DurationType[] SupportedOrderDurations
		{
			get
			{
				return _supportedOrderDurations;
			}
			protected set
			{
				SetSupportedOrderDurations(value);
			}
		}

		/// <summary>
		/// Sets the supported order durations.
		/// </summary>
		/// <remarks>
		/// If the OrderDuration is not in the set of supported durations it will be set to some other duration type.
		/// </remarks>
		protected virtual void SetSupportedOrderDurations(DurationType[] durationTypes)
		{
			if (durationTypes == null)
				durationTypes = EmptyOrderDurations;

			// A subtraction filter removes the listed durations; otherwise only durations present
			// in the filter are kept.
			if (_supportedOrderDurationsFilter != null)
			{
				if (_supportedOrderDurationsSubtractionFilter)
					durationTypes = Algorithms.Subtraction(durationTypes, _supportedOrderDurationsFilter);
				else
					durationTypes = Algorithms.Intersection(_supportedOrderDurationsFilter, durationTypes);
			}

			// Instruments without a fixed last trading date (DateTime.MinValue) keep GoodTillDate.
			if (Instrument != null && Instrument.LastTradingDate != DateTime.MinValue)
			{
				// if today is past last trading day, do not allow Good Till Date
				if (Instrument.LastTradingDate.Date < DateTime.Today.Date)
				{
					durationTypes = Algorithms.Exclude(durationTypes, DurationType.GoodTillDate);
				}
			}

			// Only a changed list raises the property event, but the duration mapping below runs
			// in every case.
			if (!Algorithms.ArrayEquals(_supportedOrderDurations, durationTypes))
			{
				_supportedOrderDurations = durationTypes;
				OnPropertyChanged(PropertyNameSupportedOrderDurations);
			}

			// try map current duration type to some supported value if the current one is not supported.
			// If the current OrderDuration.Duration is not valid, but there are some supported durations, then it should be mapped to one of the supported values.

			SetOrderDurationToMatchOrderType();

			// Example: a limit order holding a duration the instrument no longer offers, with
			// {Day, GoodTillDate} available, cannot get GoodUntilCanceled, so the first entry is
			// taken with the old expiry date.
			if (!IsSupportedOrderDuration(OrderDuration.Duration))
			{
				// use default mapping functionality here. (it should use Day and GTC as first try)
				DurationType durationMatchingOrderType = GetDefaultDurationTypeForCurrentOrderSettings();

				// Day for market or algorithmic orders, GoodUntilCanceled for others, as returned
				// by GetDefaultDurationTypeForCurrentOrderSettings.
				if (IsSupportedOrderDuration(durationMatchingOrderType))
				{
					OrderDuration = new OrderDuration(durationMatchingOrderType);
				}
				else if (SupportedOrderDurations.Length > 0)
				{
					OrderDuration = new OrderDuration(SupportedOrderDurations[0], OrderDuration.ExpiryDate, DurationPeriod.None);
				}
				else
					OrderDuration = new OrderDuration(DurationType.None);
			}

			// Periods are rebuilt last from the instrument and TradeSubType only; they do not read
			// the duration list computed above.
			UpdateSupportedOrderDurationPeriods();
		}

		/// <summary>
		/// Changing only the filter mode still reapplies the durations, because the same list means
		/// the opposite in the other mode.
		/// </summary>
		public virtual void SetSupportedOrderDurationsFilter(DurationType[] durationTypes, bool subtractionFilter)
		{
			// rationalize empty set to null
			if (Algorithms.ArrayEquals(durationTypes, EmptyOrderDurations))
				durationTypes = null;

			if (!Algorithms.ArrayEquals(_supportedOrderDurationsFilter, durationTypes) || _supportedOrderDurationsSubtractionFilter != subtractionFilter)
			{
				_supportedOrderDurationsFilter = durationTypes;
				_supportedOrderDurationsSubtractionFilter = subtractionFilter;
				UpdateSupportedDurationTypes();
			}
		}

		/// <summary>
		/// A null stored array counts as supporting nothing.
		/// </summary>
		public virtual bool IsSupportedOrderDuration(DurationType orderDuration)
		{
			return _supportedOrderDurations != null && _supportedOrderDurations.Contains(orderDuration);
		}

		/// <summary>
		/// Returns the live dictionary, which UpdateSupportedOrderDurationPeriods clears and
		/// refills in place.
		/// </summary>
		public virtual Dictionary<DurationPeriod, DateTime> SupportedOrderDurationPeriodEndDates
		{
			get { return _supportedOrderDurationPeriodEndDateTimes; }
		}

		/// <summary>
		/// Like OrderType: every assignment clears the user flag, and null or unsupported durations
		/// throw before anything changes.
		/// </summary>
		public virtual OrderDuration OrderDuration
		{
			get { return _orderDuration; }

			set
			{
				IsOrderDurationSetByUser = false;
				if (_orderDuration != value)
				{
					DoValidateOrderDuration(value);
					CancelEnableOrder();
					_orderDuration = value;
					OnOrderDurationChanged();
				}
			}
		}

		/// <summary>
		/// Also runs the change path when only the user flag differs.
		/// </summary>
		public virtual void SetOrderDuration(OrderDuration orderDuration, bool userInteraction)
		{
			if (_orderDuration != orderDuration || IsOrderDurationSetByUser != userInteraction)
			{
				DoValidateOrderDuration(orderDuration);
				CancelEnableOrder();
				_orderDuration = orderDuration;
				IsOrderDurationSetByUser = userInteraction;
				OnOrderDurationChanged();
			}
		}

		public bool IsOrderDurationSetByUser { get; set; }

		/// <summary>
		/// Skipped once the user picked a duration; otherwise moves to the default type when it is
		/// supported, built with the single-argument OrderDuration constructor.
		/// </summary>
		private void SetOrderDurationToMatchOrderType()
		{
			if (!IsOrderDurationSetByUser)
			{
				DurationType dt = GetDefaultDurationTypeForCurrentOrderSettings();
				if (IsSupportedOrderDuration(dt))
				{
					OrderDuration = new OrderDuration(dt);
				}
			}
		}

		/// <summary>
		/// Market orders and any positive algorithmic strategy ID default to Day; all others to
		/// GoodUntilCanceled.
		/// </summary>
		protected virtual DurationType GetDefaultDurationTypeForCurrentOrderSettings()
		{
			if ((TradeHelper.IsMarketOrder(OrderType) || AlgorithmicOrderStrategyId > 0))
			{
				return DurationType.Day;
			}
			else
			{
				return DurationType.GoodUntilCanceled;
			}
		}

		/// <summary>
		/// DurationType.None passes the support check, so a cleared duration is accepted.
		/// </summary>
		protected virtual void DoValidateOrderDuration(OrderDuration orderDuration)
		{
			if (orderDuration == null)
				throw new ArgumentNullException("orderDuration");

			if (orderDuration.Duration != DurationType.None && !IsSupportedOrderDuration(orderDuration.Duration))
				throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, Strings.ErrorUnsupportedOrderDuration1, StringHelper.GetString(orderDuration.Duration)));
		}

		/// <summary>
		/// A duration change only revalidates and raises the property event; it does not re-set the
		/// instrument.
		/// </summary>
		protected virtual void OnOrderDurationChanged()
		{
			try
			{
				BeginChanges();
				OnPropertyChanged(PropertyNameOrderDuration);
				PerformActions(Actions.BasicPropertyActions);
			}
			finally
			{
				EndChanges();
			}
		}


		protected void UpdateSupportedDurationTypes()
		{
			SetSupportedOrderDurations(GetSupportedDurationTypes(Instrument, TradeSubType));
		}

		public virtual DurationType[] GetSupportedDurationTypes(InstrumentData instrument, TradeSubTypes tradeSubType)
		{
			if (instrument == null)
				return EmptyOrderDurations;

			return instrument.GetDurationTypes(tradeSubType);
		}

		/// <summary>
		/// Only GoodTillDate carries an end date. With no supported periods the date becomes the
		/// last trading date; an unsupported period moves to ExpiryDate if available, else to the
		/// first entry the map enumerates; a supported period whose date lies beyond a fixed last
		/// trading date is recomputed.
		/// </summary>
		protected virtual void UpdateOrderDurationDate()
		{
			if (OrderDuration.Duration == DurationType.GoodTillDate)
			{
				// if instrument valid perform mapping of the OrderDurationPeriod
				if (_supportedOrderDurationPeriods == DurationPeriod.None)
				{
					// The duration is rebuilt with no period, so later calls take this branch
					// again until periods become available.
					OrderDuration = new OrderDuration(OrderDuration.Duration, Instrument.LastTradingDate, DurationPeriod.None);
				}
				else if ((OrderDuration.DurationPeriod & _supportedOrderDurationPeriods) == 0)
				{
					// try the ExpiryDate first
					if ((_supportedOrderDurationPeriods & DurationPeriod.ExpiryDate) != 0)
					{
						OrderDuration = new OrderDuration(OrderDuration.Duration, Instrument.LastTradingDate,
															DurationPeriod.ExpiryDate);
					}
					else
					{
						// Reached only when some period is supported, so the map holds at least
						// one entry.
						KeyValuePair<DurationPeriod, DateTime> defaultValue = _supportedOrderDurationPeriodEndDateTimes.First();

						// use the first supported
						OrderDuration = new OrderDuration(OrderDuration.Duration, defaultValue.Value, defaultValue.Key);
					}
				}
				else
				{
					// make sure that current expiry date conditions are not outdated.

					// if current date is past last date and we have not a "goodforever" instrument,
					// force change the current duration
					if (OrderDuration.ExpiryDate > Instrument.LastTradingDate && Instrument.LastTradingDate != DateTime.MinValue)
					{
						// if it was in ExpiryDate mode - set it to the same mode.
						if (OrderDuration.DurationPeriod == DurationPeriod.ExpiryDate)
						{
							OrderDuration = new OrderDuration(OrderDuration.Duration, Instrument.LastTradingDate, DurationPeriod.ExpiryDate);
						}
						else
						{
							// The current period is in the supported set here, so the map has a
							// date for it.
							OrderDuration = new OrderDuration(OrderDuration.Duration, _supportedOrderDurationPeriodEndDateTimes[OrderDuration.DurationPeriod], OrderDuration.DurationPeriod);

						}
					}
				}
			}
		}

		/// <summary>
		/// Assignments from outside mark the price as external, which stops later side or type
		/// changes from forcing a new suggested price.
		/// </summary>
		public virtual double OrderPrice
		{
			get { return _orderPrice; }

			set
			{
				SetOrderPrice(value, true);
			}
		}

		/// <summary>
		/// Gets the array of supported PriceFormat values.
		/// </summary>
		public virtual PriceValueFormat[] SupportedPriceValueFormats
		{
			// Replaced only through EnableAdvancedPriceValueFormats; the private setter raises a
			// change only when the array contents differ.
			get { return _supportedPriceValueFormats; }

			private set
			{
				if (!Algorithms.ArrayEquals(_supportedPriceValueFormats, value))
				{
					_supportedPriceValueFormats = value;
					OnPropertyChanged(PropertyNameSupportedPriceValueFormats);
				}
			}
		}

		/// <summary>
		/// Subclasses may return more formats; the base list holds Absolute and PipsInTerms.
		/// </summary>
		protected virtual PriceValueFormat[] GetAllPriceValueFormats()
		{
			return s_allPriceValueFormats;
		}

		/// <summary>
		/// Gets value whether trading system allows unrounded order price to be entered.
		/// </summary>
		/// <remarks>Retail and institutional frontends should return true to maintain backward compatibility.</remarks>
		public virtual bool AllowUnroundedOrderPrice
		{
			get { return true; }
		}

		/// <summary>
		/// Gets value whether the validation code should omit trade distance validation against market price when it is zero.
		/// </summary>
		/// <remarks>Retail and institutional frontends should return false to maintain backward compatibility.</remarks>
		public virtual bool SkipMarketDistanceWithZeroPrice
		{
			get { return false; }
		}

		/// <summary>
		/// When true, the AllowMarketOrdersOnZeroPricesAndNoMarket option is added to every order
		/// validation.
		/// </summary>
		protected virtual bool AllowMarketOrdersOnZeroPricesAndNoMarket
		{
			get { return false; }
		}

		/// <summary>
		/// An explicit price, internal or external, cancels a pending forced update. The order
		/// enable is revoked before storing, as for every order-field edit.
		/// </summary>
		protected virtual void SetOrderPrice(double value, bool external)
		{
			if (MathHelper.DoublesDiffer(_orderPrice, value))
			{
				DoValidateOrderPrice(value);
				CancelEnableOrder();
				_orderPriceChangedExternal = external;
				_forceOrderPriceUpdate = false;
				_orderPrice = value;
				OnOrderPriceChanged();
			}
		}

		/// <summary>
		/// Used for prices suggested by this class or subclasses, so _orderPriceChangedExternal
		/// stays false and later side or type changes can suggest again.
		/// </summary>
		protected void SetOrderPriceInternal(double value)
		{
			SetOrderPrice(value, false);
		}

		/// <summary>
		/// Subclasses read this while suggesting prices to decide whether to overwrite the current
		/// one.
		/// </summary>
		protected bool ForceOrderPriceUpdate
		{
			get { return _forceOrderPriceUpdate; }
		}

		/// <summary>
		/// A value passes the first check if it is zero or valid for the instrument, or accepted by
		/// IsNaNOrAutoSuggestPriceValue; NaN and infinity are then rejected by the second check.
		/// </summary>
		protected virtual void DoValidateOrderPrice(double orderPrice)
		{
			if (!PriceHelper.IsZeroOrValidPriceValueForInstrument(orderPrice, Instrument) && !PriceHelper.IsNaNOrAutoSuggestPriceValue(orderPrice))
				throw new ArgumentOutOfRangeException("orderPrice", Strings.ErrorValueMustBePositive);

			if (double.IsNaN(orderPrice) || double.IsInfinity(orderPrice))
				throw new ArgumentException(Strings.ErrorValueIsInvalid, "orderPrice");
		}

		protected virtual void OnOrderPriceChanged()
		{
			try
			{
				BeginChanges();
				OnPropertyChanged(PropertyNameOrderPrice);
				PerformActions(OnOrderPriceChangedActions);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// In Orders mode a price change also re-sets the instrument; in other modes only
		/// validation and the property event run.
		/// </summary>
		protected virtual Actions OnOrderPriceChangedActions
		{
			get
			{
				Actions result = Actions.BasicPropertyActions;
				if (_tradeMode == TradeMode.Orders)
					result |= Actions.SetInstrument;
				return result;
			}
		}

		/// <summary>
		/// Validated and revokes the order enable like the order price, but its batch only
		/// validates and raises the state event.
		/// </summary>
		public virtual double PriceLevel2
		{
			get { return _priceLevel2; }

			set
			{
				if (MathHelper.DoublesDiffer(_priceLevel2, value))
				{
					DoValidatePriceLevel2(value);
					CancelEnableOrder();
					_priceLevel2 = value;
					OnPriceLevel2Changed();
				}
			}
		}

		/// <summary>
		/// Stores without validation, order-enable cancel or revalidation; only the property change
		/// is raised.
		/// </summary>
		protected void SetPriceLevel2Internal(double value)
		{
			if (MathHelper.DoublesDiffer(_priceLevel2, value))
			{
				_priceLevel2 = value;
				OnPropertyChanged(PropertyNamePriceLevel2);
			}
		}

		protected virtual void DoValidatePriceLevel2(double priceLevel2)
		{
			if (priceLevel2 < 0 && !PriceHelper.IsNaNOrAutoSuggestPriceValue(priceLevel2))
				throw new ArgumentOutOfRangeException("priceLevel2", priceLevel2, Strings.ErrorValueMustBePositive);

			if (double.IsNaN(priceLevel2) || double.IsInfinity(priceLevel2))
				throw new ArgumentException(Strings.ErrorValueIsInvalid);
		}

		/// <summary>
		/// Trade data and the instrument subscription are left alone here.
		/// </summary>
		protected virtual void OnPriceLevel2Changed()
		{
			try
			{
				BeginChanges();
				OnPropertyChanged(PropertyNamePriceLevel2);
				PerformActions(Actions.OnPropertyChanged | Actions.Validate | Actions.RaiseTradeStateUpdated);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Only stored and announced here; subclasses read it when suggesting order prices.
		/// </summary>
		public bool AdjustSuggestedOrderPrice
		{
			get { return _adjustSuggestedOrderPrice; }

			set
			{
				if (_adjustSuggestedOrderPrice != value)
				{
					_adjustSuggestedOrderPrice = value;
					OnPropertyChanged(PropertyNameAdjustSuggestedOrderPrice);
				}
			}
		}

		/// <summary>
		/// Both movements are computed by UpdatePriceMovement and cleared by ResetPriceMovement.
		/// </summary>
		public PriceMovement BidPriceMovement
		{
			get { return _bidPriceMovement; }
		}

		public PriceMovement AskPriceMovement
		{
			get { return _askPriceMovement; }
		}

		/// <summary>
		/// Set from the instrument's lot size by UpdateAmountIncrement; a change revalidates.
		/// </summary>
		public virtual double AmountIncrement
		{
			get { return _amountIncrement; }
			protected set
			{
				if (MathHelper.DoublesDiffer(_amountIncrement, value))
				{
					try
					{
						BeginChanges();
						_amountIncrement = value;
						OnPropertyChanged(PropertyNameAmountIncrement);
						PerformActions(Actions.BasicPropertyActions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		/// <summary>
		/// An ID that no longer matches the related position clears that position. RelatedPosition
		/// in turn copies its PositionId here, and because the IDs then match the two setters do
		/// not call each other again.
		/// </summary>
		public virtual int ClosePositionId
		{
			get { return _closePositionId; }

			set
			{
				if (value != _closePositionId)
				{
					_closePositionId = value;
					// The new ID is already stored when this comparison runs.
					if (_relatedPosition != null && _closePositionId != _relatedPosition.PositionId)
						RelatedPosition = null;
					OnClosePositionIdChanged();
				}
			}
		}

		/// <summary>
		/// A position counts as changed when AreEqual fails, which also happens when its related
		/// order IDs changed.
		/// </summary>
		public PositionInfo RelatedPosition
		{
			get { return _relatedPosition; }

			set
			{
				if (!AreEqual(value, _relatedPosition))
				{
					_relatedPosition = value;
					if (_relatedPosition != null)
						ClosePositionId = _relatedPosition.PositionId;

					OnPropertyChanged(PropertyNameRelatedPosition);
				}
			}
		}

		/// <summary>
		/// When true, GetTradeParameters passes BuySell to validation even without a position to
		/// close.
		/// </summary>
		public bool SingleSidedTicket { get; set; }

		public int AlgorithmicOrderStrategyId
		{
			get { return _algorithmicOrderStrategyId; }
			set
			{
				if (value != _algorithmicOrderStrategyId)
				{
					_algorithmicOrderStrategyId = value;
					OnAlgorithmicOrderStrategyIdChanged();
				}
			}
		}

		/// <summary>
		/// Reads the algorithmic duration list only, not SupportedOrderDurations.
		/// </summary>
		private bool IsSupportedAlgoOrderDuration(DurationType orderDuration)
		{
			var currentAlgorithmicOrderDurations = AlgorithmicOrderSupportedDurations;

			return currentAlgorithmicOrderDurations.Any(dt => dt == orderDuration);
		}

		public DurationType[] AlgorithmicOrderSupportedDurations
		{
			get { return _algorithmicOrderSupportedDurations; }
			set { SetSupportedDurationTypes(value); }
		}

		/// <summary>
		/// The algo durations are stored separately. When the current duration is not among them,
		/// the order duration falls back to Day if allowed. Otherwise it takes the first algo
		/// duration, which is also a general one because the algo durations are a subset of
		/// SupportedOrderDurations. With no general durations (no instrument yet) it becomes None.
		/// </summary>
		protected virtual void SetSupportedDurationTypes(DurationType[] durationTypes)
		{
			if (durationTypes == null)
				durationTypes = EmptyOrderDurations;

			if (!Algorithms.ArrayEquals(_algorithmicOrderSupportedDurations, durationTypes))
			{
				if (durationTypes == null)
					durationTypes = EmptyOrderDurations;

				_algorithmicOrderSupportedDurations = durationTypes;
				OnPropertyChanged(PropertyNameAlgorithmicOrderSupportedDurations);
				// try map current duration type to some supported value if the current one is not supported.
				// If the current OrderDuration.Duration is not valid, but there are some supported durations, then it should be mapped to one of the supported values.
				if (!IsSupportedAlgoOrderDuration(OrderDuration.Duration))
				{
					if (AlgorithmicOrderSupportedDurations.Length > 0 && SupportedOrderDurations.Length > 0)
					{
						// Map one duration type to one of the supported, AlgorithmicOrderSupportedDurations are subset of SupportedOrderDurations so we are sure we do not break days of the week constraints.
						OrderDuration = IsSupportedAlgoOrderDuration(DurationType.Day) ?
							new OrderDuration(DurationType.Day, OrderDuration.ExpiryDate, DurationPeriod.None) :
							new OrderDuration(AlgorithmicOrderSupportedDurations[0], OrderDuration.ExpiryDate, DurationPeriod.None);
					}
					else
					{
						OrderDuration = new OrderDuration(DurationType.None);
					}
				}
			}
		}

		/// <summary>
		/// Compared by reference, so changing items inside the same list raises nothing.
		/// </summary>
		public AlgorithmicOrderParameterList AlgorithmicOrderParameters
		{
			get { return _algorithmicOrderParameters; }
			set
			{
				if (!ReferenceEquals(value, _algorithmicOrderParameters))
				{
					_algorithmicOrderParameters = value;
					OnPropertyChanged(PropertyNameAlgorithmicOrderParameters);
				}
			}
		}

		public string AlgorithmicOrderStrategyDescription
		{
			get { return _algorithmicOrderStrategyDescription; }
			set
			{
				if (value != _algorithmicOrderStrategyDescription)
				{
					_algorithmicOrderStrategyDescription = value;
					OnPropertyChanged(PropertyNameAlgorithmicOrderStrategyDescription);
				}
			}
		}

		/// <summary>
		/// A close position change raises only the property event, without revalidation.
		/// </summary>
		protected virtual void OnClosePositionIdChanged()
		{
			OnPropertyChanged(PropertyNameClosePositionId);
		}

		public virtual int HedgePositionId
		{
			get { return _hedgePositionId; }
			set
			{
				if (_hedgePositionId != value)
				{
					_hedgePositionId = value;
					OnPropertyChanged(PropertyNameHedgePositionId);
				}
			}
		}

		public virtual OpenOrderRelation OrderRelation
		{
			get { return _orderRelation; }

			set
			{
				if (value != _orderRelation)
				{
					_orderRelation = value;
					OnPropertyChanged(PropertyNameOrderRelation);
				}
			}
		}

		public virtual int RelatedOrderId
		{
			get { return _relatedOrderId; }

			set
			{
				if (value != _relatedOrderId)
				{
					_relatedOrderId = value;
					OnPropertyChanged(PropertyNameRelatedOrderId);
				}
			}
		}

		public virtual int SecondRelatedOrderId
		{
			get { return _secondRelatedOrderId; }

			set
			{
				if (value != _secondRelatedOrderId)
				{
					_secondRelatedOrderId = value;
					OnPropertyChanged(PropertyNameSecondRelatedOrderId);
				}
			}
		}

		public virtual int TradeMakerId
		{
			get { return _tradeMakerId; }

			set
			{
				if (value != _tradeMakerId)
				{
					_tradeMakerId = value;
					OnPropertyChanged(PropertyNameTradeMakerId);
				}
			}
		}

		/// <summary>
		/// With a trailing stop order and valid trade data, any mode other than None recomputes
		/// price and distance; the batch then revalidates.
		/// </summary>
		public virtual TrailingStopMode TrailingStopMode
		{
			get { return _trailingStopMode; }

			set
			{
				if (value != _trailingStopMode)
				{
					_trailingStopMode = value;
					try
					{
						BeginChanges();
						// UpdateOrderPriceAndTrailingStopPriceDistance(false) keeps the current
						// order price unless the mode is DistanceOnly.
						if (_trailingStopMode != TrailingStopMode.None && IsTradeDataValid && TradeHelper.IsTrailingStopOrder(OrderType))
						{
							UpdateOrderPriceAndTrailingStopPriceDistance(false);
						}
						else if (_trailingStopMode == TrailingStopMode.DistanceOnly && !IsTradeDataValid && OrderPrice == 0)
						{
							// clear order price if it's zero and new mode is distance only
							SetOrderPriceInternal(PriceHelper.AutoSuggestPriceValue);
						}
						OnPropertyChanged(PropertyNameTrailingStopMode);
						PerformActions(Actions.BasicPropertyActions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		/// <summary>
		/// Feeds auto-suggest for whatever the mode leaves open: the order price in DistanceOnly or
		/// when forced, the distance in PriceOnly. The helper fills them from market prices; the
		/// price is then raised to at least the tick size at price 0, so a suggestion of 0.004 with
		/// tick 0.01 becomes 0.01.
		/// </summary>
		protected virtual void UpdateOrderPriceAndTrailingStopPriceDistance(bool forceOrderPriceUpdate)
		{
			if (Instrument != null)
			{
				if (IsTradeDataValid)
				{
					double mo = (TrailingStopMode == TrailingStopMode.DistanceOnly || forceOrderPriceUpdate) ?
						PriceHelper.AutoSuggestPriceValue : OrderPrice;
					double mdo = (TrailingStopMode == TrailingStopMode.PriceOnly) ?
						PriceHelper.AutoSuggestPriceValue : TrailingStopPriceDistance;
					PriceDistanceData priceDistance = ClientStation.Shell.Instruments.GetPriceDistanceData(Instrument);
					PriceHelper.GetOrSuggestOrderPriceAndDistance(Instrument, BuySell, OrderType, MarketBidPrice, MarketAskPrice, 0,
						ProfitLossRelation.Between, OrderDistanceType.Pips, priceDistance, ref mo, ref mdo);

					// do not suggest an order price lower than the tick size.
					mo = Math.Max(Instrument.GetTickSize(0, TickSizeType.General), mo);

					SetOrderPriceInternal(mo);
					TrailingStopPriceDistance = mdo;
				}
				else
				{
					// Without valid trade data the distance returns to auto-suggest and the order
					// price is set to 0.
					if (!PriceHelper.IsNaNOrAutoSuggestPriceValue(TrailingStopPriceDistance))
					{
						TrailingStopPriceDistance = PriceHelper.AutoSuggestPriceValue;
					}
					SetOrderPriceInternal(0);
				}
			}
		}

		/// <summary>
		/// Validated and revokes the order enable before storing.
		/// </summary>
		public virtual double TrailingStopPriceDistance
		{
			get { return _trailingStopPriceDistance; }

			set
			{
				if (MathHelper.DoublesDiffer(_trailingStopPriceDistance, value))
				{
					DoValidateTrailingStopPriceDistance(value);
					CancelEnableOrder();
					_trailingStopPriceDistance = value;
					OnTrailingStopPriceDistanceChanged();
				}
			}
		}

		/// <summary>
		/// Negative values are rejected unless they are NaN or auto-suggest; NaN and infinity are
		/// then rejected by the second check.
		/// </summary>
		protected virtual void DoValidateTrailingStopPriceDistance(double trailingStopPriceDistance)
		{
			if (trailingStopPriceDistance < 0 && !PriceHelper.IsNaNOrAutoSuggestPriceValue(trailingStopPriceDistance))
				throw new ArgumentOutOfRangeException(Strings.ErrorValueMustBePositive);

			if (double.IsNaN(trailingStopPriceDistance) || double.IsInfinity(trailingStopPriceDistance))
				throw new ArgumentException(Strings.ErrorValueIsInvalid, "trailingStopPriceDistance");
		}

		/// <summary>
		/// The helper receives the field itself by ref, so it may adjust the stored distance
		/// directly, without DoValidateTrailingStopPriceDistance or the setter; the property event
		/// raised below reports the final value.
		/// </summary>
		protected virtual void OnTrailingStopPriceDistanceChanged()
		{
			try
			{
				BeginChanges();
				if (IsTradeDataValid && Instrument != null)
				{
					double mo = (TrailingStopMode == TrailingStopMode.DistanceOnly) ?
						PriceHelper.AutoSuggestPriceValue : OrderPrice;
					PriceDistanceData priceDistance = ClientStation.Shell.Instruments.GetPriceDistanceData(Instrument);
					PriceHelper.GetOrSuggestOrderPriceAndDistance(Instrument, BuySell, OrderType, MarketBidPrice,
						MarketAskPrice, 0, ProfitLossRelation.Between,
						OrderDistanceType.Pips, priceDistance, ref mo, ref _trailingStopPriceDistance);
					// Only DistanceOnly trailing stops take the suggested price, raised to at
					// least the tick size at price 0.
					if (TrailingStopMode == TrailingStopMode.DistanceOnly)
					{
						if (TradeHelper.IsTrailingStopOrder(OrderType))
						{
							// do not suggest an order price lower than the tick size.
							mo = Math.Max(Instrument.GetTickSize(0, TickSizeType.General), mo);
							SetOrderPriceInternal(mo);
						}
					}
				}
				else if (OrderPrice == 0)
				{
					// also clear order price if it was zero
					SetOrderPriceInternal(PriceHelper.AutoSuggestPriceValue);
				}
				OnPropertyChanged(PropertyNameTrailingStopPriceDistance);
				PerformActions(Actions.OnPropertyChanged | Actions.Validate | Actions.RaiseTradeStateUpdated);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Validated and revokes the order enable before storing.
		/// </summary>
		public virtual double TrailingStopPriceChangeThreshold
		{
			get { return _trailingStopPriceChangeThreshold; }

			set
			{
				if (MathHelper.DoublesDiffer(_trailingStopPriceChangeThreshold, value))
				{
					DoValidateTrailingStopPriceChangeThreshold(value);
					CancelEnableOrder();
					_trailingStopPriceChangeThreshold = value;
					OnTrailingStopPriceChangeThresholdChanged();
				}
			}
		}

		/// <summary>
		/// Same rules as the trailing distance: negatives rejected unless NaN or auto-suggest, then
		/// NaN and infinity rejected.
		/// </summary>
		protected virtual void DoValidateTrailingStopPriceChangeThreshold(double trailingStopPriceChangeThreshold)
		{
			if (trailingStopPriceChangeThreshold < 0 && !PriceHelper.IsNaNOrAutoSuggestPriceValue(trailingStopPriceChangeThreshold))
				throw new ArgumentOutOfRangeException(Strings.ErrorValueMustBePositive);

			if (double.IsNaN(trailingStopPriceChangeThreshold) || double.IsInfinity(trailingStopPriceChangeThreshold))
				throw new ArgumentException(Strings.ErrorValueIsInvalid, "trailingStopPriceChangeThreshold");
		}

		/// <summary>
		/// With valid trade data, a NaN or auto-suggest threshold is replaced by
		/// SuggestTrailingStopPriceChangeThreshold before the event is raised.
		/// </summary>
		protected virtual void OnTrailingStopPriceChangeThresholdChanged()
		{
			try
			{
				BeginChanges();
				// This value should never be reset to "autosuggest" in this property change.
				// The autosuggest may occur if some other order properties will be changed, when we may need to calculate a reasonable value, but not here.
				if (IsTradeDataValid && PriceHelper.IsNaNOrAutoSuggestPriceValue(_trailingStopPriceChangeThreshold))
				{
					_trailingStopPriceChangeThreshold = SuggestTrailingStopPriceChangeThreshold();
				}
				OnPropertyChanged(PropertyNameTrailingStopPriceChangeThreshold);
				PerformActions(Actions.OnPropertyChanged | Actions.Validate | Actions.RaiseTradeStateUpdated);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Replaced by new PriceFactors on each instrument change and passed into
		/// OrderValidationData; the setter raises no events.
		/// </summary>
		protected PriceFactors MaxInMarket
		{
			get { return _maxInMarket; }
			set
			{
				if (_maxInMarket != value)
				{
					_maxInMarket = value;
				}
			}
		}

		/// <summary>
		/// Handled exactly like MaxInMarket.
		/// </summary>
		protected PriceFactors MaxFromMarket
		{
			get { return _maxFromMarket; }
			set
			{
				if (_maxFromMarket != value)
				{
					_maxFromMarket = value;
				}
			}
		}

		#endregion

		/// <summary>
		/// Reports ValidationResult.Empty until the first validation stores a result.
		/// </summary>
		public IValidationResult ValidationResult
		{
			get { return _validationResult ?? Dalneza.FrontEnd.ClientStation.ValidationResult.Empty; }
		}

		/// <summary>
		/// Combines the delayed and modified flags; both feed validation through GetMarketData.
		/// </summary>
		public virtual PriceAttributes PriceAttributes
		{
			get
			{
				PriceAttributes result = PriceAttributes.None;
				if (DelayedPrices)
					result |= PriceAttributes.Delayed;
				if (ModifiedPrices)
					result |= PriceAttributes.Modified;
				return result;
			}
		}

		/// <summary>
		/// Tick size at price 0 of the general type, or 0 without an instrument.
		/// </summary>
		public virtual double DefaultTickSize
		{
			get
			{
				if (Instrument == null)
					return 0;
				return Instrument.GetTickSize(0, TickSizeType.General);
			}
		}

		/// <summary>
		/// When true, order validation adds the CombinationLeg option.
		/// </summary>
		public bool IsCombinationOrderLeg { get; set; }

		/// <summary>
		/// Set once in the constructor and released by Dispose; UpdateNettingSubscriptions and the
		/// alerter handlers use it.
		/// </summary>
		protected INetPositionAlerter NetPositionAlerter { get; set; }

		/// <summary>
		/// A different object counts as a change, as do differing Long or Short values.
		/// </summary>
		public NetPosition NetPosition
		{
			get { return _netPosition; }

			set
			{
				if (_netPosition != value ||
				    (_netPosition != null && (_netPosition.Long != value.Long || _netPosition.Short != value.Short)))
				{
					_netPosition = value;
					OnNetPositionChanged();
				}
			}
		}

		/// <summary>
		/// Inside the batch the call order does not matter: the flush replays property names before
		/// running validation.
		/// </summary>
		protected virtual void OnNetPositionChanged()
		{
			try
			{
				BeginChanges();
				PerformActions(Actions.Validate);
				OnPropertyChanged(PropertyNameNetPosition);
			}
			finally
			{
				EndChanges();
			}
		}

		public bool AllowDecimalAmount
		{
			get { return _allowDecimalAmount; }

			set
			{
				if (_allowDecimalAmount != value)
				{
					_allowDecimalAmount = value;
					OnPropertyChanged(PropertyNameAllowDecimalAmount);
				}
			}
		}

		/// <summary>
		/// Advanced mode needs usable price types on both sides, Orders mode only on the side the
		/// order prices against; other modes are never valid.
		/// </summary>
		public virtual bool IsTradeDataValid
		{
			get
			{
				switch (TradeMode)
				{
					case TradeMode.Advanced:
						return GetTradeDataValid(MarketSide.Bid) && GetTradeDataValid(MarketSide.Ask);
					case TradeMode.Orders:
						return GetTradeDataValid(OrderMarketSide);
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Any price type except None and Error counts as usable trade data.
		/// </summary>
		public virtual bool GetTradeDataValid(MarketSide side)
		{
			PriceType priceType = GetPriceType(side);
			return priceType != PriceType.None && priceType != PriceType.Error;
		}

		public PriceType DealerBidPriceType
		{
			get { return _priceTypeBid; }
		}

		public PriceType DealerAskPriceType
		{
			get { return _priceTypeAsk; }
		}

		public abstract double DealerBidPrice { get; }

		public abstract double DealerAskPrice { get; }

		/// <summary>
		/// Sides other than Bid and Ask, such as None, get the joined type of both.
		/// </summary>
		public PriceType GetPriceType(MarketSide side)
		{
			switch (side)
			{
				case MarketSide.Bid:
					return DealerBidPriceType;
				case MarketSide.Ask:
					return DealerAskPriceType;
				default:
					return TradeHelper.GetJoinedPriceType(DealerBidPriceType, DealerAskPriceType);
			}
		}

		public int DisplayExchangeId
		{
			get { return _displayExchangeId; }
			protected set
			{
				if (_displayExchangeId != value)
				{
					_displayExchangeId = value;
					OnPropertyChanged(PropertyNameDisplayExchangeId);
				}
			}
		}

		/// <summary>
		/// Outside Orders mode there is no order side; inside it PriceHelper picks the side from
		/// BuySell and OrderType.
		/// </summary>
		public MarketSide OrderMarketSide
		{
			get
			{
				return TradeMode != TradeMode.Orders ? MarketSide.None : PriceHelper.GetMarketSideForPriceCalculation(BuySell, OrderType);
			}
		}

		/// <summary>
		/// Price type of the side the current order would price against.
		/// </summary>
		public PriceType OrderPriceType
		{
			get { return GetPriceType(OrderMarketSide); }
		}

		/// <summary>
		/// Reset to Unknown by ResetTradeData; subclasses set it from incoming data.
		/// </summary>
		public DataProvider DataProvider
		{
			get { return _dataProvider; }
			protected set
			{
				if (_dataProvider != value)
				{
					_dataProvider = value;
					OnPropertyChanged(PropertyNameDataProvider);
				}
			}
		}

		#region Bid and Ask PriceType def

		/// <summary>
		/// Bid is set before ask, so listeners may see the bid change while the ask still holds its
		/// old type.
		/// </summary>
		protected internal void SetPriceType(PriceType priceTypeBid, PriceType priceTypeAsk)
		{
			SetPriceTypeBid(priceTypeBid);
			SetPriceTypeAsk(priceTypeAsk);
		}

		/// <summary>
		/// Validity is sampled before the field changes, so OnIsTradeDataValidChanged fires only on
		/// a real flip.
		/// </summary>
		protected internal void SetPriceTypeBid(PriceType priceTypeBid)
		{
			if (priceTypeBid != _priceTypeBid)
			{
				// Example: Orders mode, Buy limit priced on the ask; a bid change alone may leave
				// IsTradeDataValid as it was, and then no IsTradeDataValid event is raised.
				bool oldIsTradeDataValid = IsTradeDataValid;
				PriceType oldPriceType = _priceTypeBid;
				_priceTypeBid = priceTypeBid;

				// suspend direct trade if we are setting price type to "Tradable" from "Indicative" or "OneSided"
				if (priceTypeBid == PriceType.Tradable &&
					(oldPriceType == PriceType.Indicative ||
					 oldPriceType == PriceType.OneSided))
				{
					// A move to Tradable from Indicative or OneSided starts the direct-trade delay
					// when a timer and a positive delay exist; other changes clear the stamp
					// unless a delay is already running.
					if (Timer != null && _directTradableDelay > 0)
					{
						_lastTradablePriceTime = TimerHelper.TickCount; // use this time to temporarily store frame when tradable price was received.
						AllowDirectTradeOnTradablePrice = false;
					}
					else
					{
						if (AllowDirectTradeOnTradablePrice)
							_lastTradablePriceTime = 0;
					}
				}
				else
				{
					if (AllowDirectTradeOnTradablePrice)
						_lastTradablePriceTime = 0;
				}
				OnPropertyChanged(PropertyNamePriceType);
				if (oldIsTradeDataValid != IsTradeDataValid)
					OnIsTradeDataValidChanged();
			}
		}

		/// <summary>
		/// Mirrors SetPriceTypeBid for the ask side; both sides share _lastTradablePriceTime, so
		/// the later transition restarts the delay.
		/// </summary>
		protected internal void SetPriceTypeAsk(PriceType priceTypeAsk)
		{
			if (priceTypeAsk != _priceTypeAsk)
			{
				bool oldIsTradeDataValid = IsTradeDataValid;
				PriceType oldPriceType = _priceTypeAsk;
				_priceTypeAsk = priceTypeAsk;
				// suspend direct trade if we are setting price type to "Tradable" from "Indicative" or "OneSided"
				if (priceTypeAsk == PriceType.Tradable &&
					(oldPriceType == PriceType.Indicative ||
					 oldPriceType == PriceType.OneSided))
				{
					if (Timer != null && _directTradableDelay > 0)
					{
						_lastTradablePriceTime = TimerHelper.TickCount; // use this time to temporarily store frame when tradable price was received.
						AllowDirectTradeOnTradablePrice = false;
					}
					else
					{
						if (AllowDirectTradeOnTradablePrice)
							_lastTradablePriceTime = 0;
					}
				}
				else
				{
					if (AllowDirectTradeOnTradablePrice)
						_lastTradablePriceTime = 0;
				}
				OnPropertyChanged(PropertyNamePriceType);
				if (oldIsTradeDataValid != IsTradeDataValid)
					OnIsTradeDataValidChanged();
			}
		}

		private void OnIsTradeDataValidChanged()
		{
			OnPropertyChanged(PropertyNameIsTradeDataValid);
		}

		#endregion

		#region PriceMovementFeature

		/// <summary>
		/// Setting it true also clears the tradable stamp; either change raises the trade state
		/// event.
		/// </summary>
		protected bool AllowDirectTradeOnTradablePrice
		{
			get { return _allowDirectTradeOnTradablePrice; }
			private set
			{
				if (_allowDirectTradeOnTradablePrice != value)
				{
					_allowDirectTradeOnTradablePrice = value;
					if (_allowDirectTradeOnTradablePrice)
						_lastTradablePriceTime = 0; // reset time if we are in normal mode.
					OnTradeStateUpdated();
				}
			}
		}

		/// <summary>
		/// False is kept only with a positive delay and a timer, and then the current tick is
		/// stamped; otherwise the flag is forced back to true at once.
		/// </summary>
		protected bool AllowAdvancedOrderTrade
		{
			get { return _allowAdvancedOrderTrade; }

			set
			{
				if (_allowAdvancedOrderTrade != value)
				{
					if (!value && _advancedOrderTradableDelay > 0 && Timer != null)
					{
						_allowAdvancedOrderTrade = false;
						_allowAdvancedOrderTradeDisabledTime = TimerHelper.TickCount;
					}
					else
					{
						_allowAdvancedOrderTrade = true;
						_allowAdvancedOrderTradeDisabledTime = 0;
					}
					OnTradeStateUpdated();
				}
			}
		}

		/// <summary>
		/// Runs on each timer tick and when DirectTradableDelay changes. Direct trading is allowed
		/// at once when no timer runs, the delay is 0, or neither a tradable nor a quote stamp
		/// exists. Otherwise, with both sides tradable, it waits for the delay; without tradable
		/// prices the current value is kept.
		/// </summary>
		private void UpdateDirectTradeState()
		{
			bool direct = AllowDirectTradeOnTradablePrice;
			// reduce the color delay because it is already expired or other circumstances
			// (for example timer is not available but there was previously a request to set AllowDirectTrade to false)
			if (_timer == null || !_timer.Enabled || _directTradableDelay <= 0
			    || (_lastTradablePriceTime == 0 && _lastRequestQuoteTime == 0))
			{
				direct = true;
			}
			else if (HasTradablePrices)
			{
				uint elapsedTicks;
				if (IsQuoteRequested)
					elapsedTicks = TimerHelper.GetElapsedTicks(_lastRequestQuoteTime);
				else
					elapsedTicks = TimerHelper.GetElapsedTicks(_lastTradablePriceTime);

				// The active quote request's stamp wins over the tradable stamp. With a delay of
				// 500, a stamp 300 ticks old gives false and one 501 ticks old gives true.
				direct = elapsedTicks > _directTradableDelay;
			}

			// The setter raises the trade state event only if the value actually changed.
			AllowDirectTradeOnTradablePrice = direct;

			// enable automatically at advanced open if pending and delayed prices gone
			if (EnableBeforeQuickTrade)
			{
				// Only tickets that require an enable step have enable state to expire or promote.
				if (IsQuickTradeManuallyEnabled)
				{
					if (IsApprovingOrder)
					{
						return; // do not reset the manual enable, wait until the order is approved (either done or cancelled).
					}

					// reset "manual enable" state after limited time in enabled state.
					uint elapsed = TimerHelper.GetElapsedTicks(_lastQuickTradeEnableTime);
					// 10000 is compared with TimerHelper elapsed ticks; once it is passed the
					// manual enable lapses and the trader must enable again.
					if (elapsed > 10000)
					{
						IsQuickTradeManuallyEnabled = false;
						OnTradeStateUpdated();
					}
				}
				else if (IsEnableQuickTradeRequested && _lastEnableQuickTradeRequestTime != 0 && _directTradableDelay > 0)
				{
					// A pending request becomes a manual enable once the direct-trade delay has
					// passed, completing EnableQuickTrade's two-step path.
					uint elapsed = TimerHelper.GetElapsedTicks(_lastEnableQuickTradeRequestTime);
					if (elapsed > _directTradableDelay)
					{
						IsQuickTradeManuallyEnabled = true;
						OnTradeStateUpdated();
					}
				}
			}
		}

		/// <summary>
		/// Same expiry and promotion rules as the quick-trade part of UpdateDirectTradeState,
		/// applied to the order enable fields.
		/// </summary>
		private void UpdateOrderTradeState()
		{
			// enable automatically at advanced open if pending and delayed prices gone
			if (EnableBeforeOrder)
			{
				if (IsOrderManuallyEnabled)
				{
					if (IsApprovingOrder)
					{
						return; // do not reset the manual enable, wait until the order is approved (either done or cancelled).
					}

					// reset "manual enable" state after limited time in enabled state.
					uint elapsed = TimerHelper.GetElapsedTicks(_lastOrderEnableTime);
					if (elapsed > 10000)
					{
						IsOrderManuallyEnabled = false;
						OnTradeStateUpdated();
					}
				}
				else if (IsEnableOrderRequested && _lastEnableOrderRequestTime != 0 && _directTradableDelay > 0)
				{
					uint elapsed = TimerHelper.GetElapsedTicks(_lastEnableOrderRequestTime);
					if (elapsed > _directTradableDelay)
					{
						IsOrderManuallyEnabled = true;
						OnTradeStateUpdated();
					}
				}
			}
		}

		/// <summary>
		/// Negative values throw; a change re-evaluates both the direct-trade and order enable
		/// states at once instead of waiting for the next tick.
		/// </summary>
		public int DirectTradableDelay
		{
			get { return _directTradableDelay; }

			set
			{
				// Zero is allowed and turns the tradable delay and the two-step enable off.
				if (value < 0)
					throw new ArgumentOutOfRangeException("value", "Value cannot be negative.");
				if (value != _directTradableDelay)
				{
					_directTradableDelay = value;
					UpdateDirectTradeState();
					UpdateOrderTradeState();
					OnPropertyChanged(PropertyNameDirectTradableDelay);
				}
			}
		}

		/// <summary>
		/// Both the buy side and the sell side must be Tradable; quick trades then go direct
		/// instead of through an advanced order.
		/// </summary>
		protected virtual bool HasTradablePrices
		{
			get { return GetHasTradablePrice(BuySellType.Buy) && GetHasTradablePrice(BuySellType.Sell); }
		}

		/// <summary>
		/// OrderType.None is passed, so the side depends only on buy/sell and instrument type, not
		/// on the ticket's order type.
		/// </summary>
		public virtual bool GetHasTradablePrice(BuySellType buySell)
		{
			PriceType pt = GetPriceType(PriceHelper.GetMarketSide(buySell, OrderType.None, Instrument?.Type ?? InstrumentTypes.None));
			return pt == PriceType.Tradable;
		}

		/// <summary>
		/// Locked counts as valid here but not as displayable in HasDisplayablePrice.
		/// </summary>
		public virtual bool HasValidPrice(MarketSide side)
		{
			PriceType pt = GetPriceType(side);
			return pt == PriceType.OneSided || pt == PriceType.Indicative || pt == PriceType.Tradable || pt == PriceType.Locked;
		}

		public virtual bool GetHasAdvancedOrderPrice(AdvancedTradeType trade)
		{
			return false;
		}

		/// <summary>
		/// A side can be quick-traded directly on a tradable price, or as an advanced order when
		/// the subclass reports a price for it.
		/// </summary>
		protected virtual bool HasQuickTradePrice(BuySellType buySell)
		{
			return GetHasTradablePrice(buySell) || GetHasAdvancedOrderPrice(CurrentQuickTrade(buySell));
		}

		/// <summary>
		/// Same as HasValidPrice without Locked.
		/// </summary>
		public virtual bool HasDisplayablePrice(MarketSide side)
		{
			PriceType pt = GetPriceType(side);
			return pt == PriceType.OneSided || pt == PriceType.Indicative || pt == PriceType.Tradable;
		}

		#endregion

		#region Prices

		/// <summary>
		/// Subclasses may override these with non-dealer prices; validation and max slippage read
		/// these, not the dealer prices.
		/// </summary>
		public virtual double MarketBidPrice
		{
			get { return DealerBidPrice; }
		}

		public virtual double MarketAskPrice
		{
			get { return DealerAskPrice; }
		}

		public virtual bool IsDmaPrice
		{
			get { return false; }
		}

		/// <summary>
		/// Advanced mode uses the mid price when prices are valid for trade: bid 1.1000 and ask
		/// 1.1002 give 1.1001. Orders mode uses MarketOrOrderPrice; otherwise the auto-suggest
		/// marker is returned.
		/// </summary>
		public double GetCurrentPrice()
		{
			double result = PriceHelper.AutoSuggestPriceValue;
			if (TradeMode == TradeMode.Advanced)
			{
				if (ArePricesValidForTrade)
					result = (DealerAskPrice + DealerBidPrice) / 2;
			}
			else if (TradeMode == TradeMode.Orders)
			{
				result = MarketOrOrderPrice;
			}
			return result;
		}

		/// <summary>
		/// Included in PriceAttributes and blocks CanEnableQuickTrade while true.
		/// </summary>
		public virtual bool DelayedPrices
		{
			get { return _delayedPrices; }
			protected set
			{
				if (_delayedPrices != value)
				{
					_delayedPrices = value;
					OnPropertyChanged(PropertyNameDelayedPrices);
				}
			}
		}

		/// <summary>
		/// Set from the PriceDelay trade feed field, or NaN when that field is invalid.
		/// </summary>
		public virtual double PriceDelay
		{
			get { return _pricesDelay; }
			protected set
			{
				if (MathHelper.DoublesDiffer(_pricesDelay, value))
				{
					_pricesDelay = value;
					OnPropertyChanged(PropertyNamePriceDelay);
				}
			}
		}

		public virtual DateTime LastUpdated
		{
			get { return _lastUpdated; }
			protected set
			{
				if (_lastUpdated != value)
				{
					_lastUpdated = value;
					OnPropertyChanged(PropertyNameLastUpdated);
				}
			}
		}

		/// <summary>
		/// The base never reports modified prices; subclasses may override.
		/// </summary>
		public virtual bool ModifiedPrices
		{
			get { return false; }
		}

		#endregion

		/// <summary>
		/// Value of the ticket amount at the price the order would trade at.
		/// </summary>
		public virtual double OrderNominalValue
		{
			get { return NominalValue(MarketOrOrderPrice); }
		}

		public virtual double NominalValueSell
		{
			get { return NominalValue(AdvancedTradeSellPrice); }
		}

		public virtual double NominalValueBuy
		{
			get { return NominalValue(AdvancedTradeBuyPrice); }
		}

		/// <summary>
		/// Overridable entry; the three-argument overload does the conversion.
		/// </summary>
		protected virtual double NominalValue(double price)
		{
			return NominalValue(price, Amount, PriceToContractFactorInternal);
		}

		/// <summary>
		/// Converts the amount from SizeInTerms to SizeInMonetary at the given price, allowing zero
		/// and negative prices only if the instrument does.
		/// </summary>
		protected double NominalValue(double price, double amount, double priceToContractFactor)
		{
			return AmountHelper.Convert(amount, AmountInputFormat.SizeInTerms, AmountInputFormat.SizeInMonetary, priceToContractFactor, 0, price, false, Instrument != null && Instrument.CanTradeZeroAndNegativePrices);
		}

		/// <summary>
		/// Converts the displayed amount value from its current format into currency per tick at
		/// the current price.
		/// </summary>
		public virtual double CurrencyPerTickValue
		{
			get { return AmountHelper.Convert(AmountValue, AmountValueFormat, AmountInputFormat.CurrencyPerTick, PriceToContractFactorInternal, DefaultTickSize, GetCurrentPrice(), false, false); }
		}

		#endregion

		#region Trade functionality

		#region Events

		/// <summary>
		/// Raised through OnTradeDataUpdated, which holds it back while changes are deferred;
		/// AmountInfo listens to it to reconvert amounts on new prices.
		/// </summary>
		public event EventHandler TradeDataUpdated;

		/// <summary>
		/// Raised through OnTradeStateUpdated; ApprovalHelper listens to it, and to
		/// TradeDataUpdated, to refresh its approval state.
		/// </summary>
		public event EventHandler TradeStateUpdated;

		/// <summary>
		/// OnUserMessage defers and collapses repeated messages inside a batch; OnRejectMessage and
		/// the feed path raise their events at once.
		/// </summary>
		public event EventHandler<MessageEventArgs> UserMessage;

		public event EventHandler UserMessageClear;

		/// <summary>
		/// Raised from OnApproveOrderTrade only when the matching confirm flag is set.
		/// </summary>
		public event EventHandler<ApproveOrderTradeEventArgs> ApproveOrderTrade;

		public event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

		/// <summary>
		/// Raised through OnValidationResultChanged, which defers it inside a batch.
		/// </summary>
		public event EventHandler ValidationResultChanged;

		/// <summary>
		/// Carries both forwarded trade object feed events and events built by OnTradeFeedUpdated.
		/// </summary>
		public event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdate;

		public event EventHandler MarketInfoUpdated;

		public event EventHandler MarketDepthSupportUpdated;

		#endregion

		#region Event invokers

		/// <summary>
		/// Raised immediately, with no deferral.
		/// </summary>
		protected virtual void OnMarketDepthSupportUpdated()
		{
			MarketDepthSupportUpdated.SafeInvoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Checks the defer counter directly; it has the same meaning as ShouldDeferActions.
		/// </summary>
		protected virtual void OnMarketInfoUpdated()
		{
			if (_deferChanges != 0)
			{
				AddDeferredActions(Actions.RaiseMarketInfoUpdated);
				return;
			}

			MarketInfoUpdated.SafeInvoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Inside a batch only the flag is recorded; DeferChanges raises the event once at flush
		/// time however many times it was requested.
		/// </summary>
		protected virtual void OnTradeDataUpdated()
		{
			if (ShouldDeferActions)
			{
				AddDeferredActions(Actions.RaiseTradeDataUpdated);
				return;
			}

			TradeDataUpdated.SafeInvoke(this, EventArgs.Empty);
		}

		protected virtual void OnTradeStateUpdated()
		{
			if (ShouldDeferActions)
			{
				AddDeferredActions(Actions.RaiseTradeStateUpdated);
				return;
			}

			TradeStateUpdated.SafeInvoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Saves last reject reason and fires event <see cref="UserMessage">UserMessage</see>.
		/// </summary>
		/// <param name="messageType">Message type.</param>
		/// <param name="reason">Reason.</param>
		protected virtual void OnRejectMessage(MessageType messageType, RejectReason reason)
		{
			// Only errors are stored as the last reject, and storing the text revalidates;
			// warnings are only reported.
			string s = Connection.GetRejectReasonText(reason);
			if (messageType == MessageType.Error)
			{
				LastTradeRejectReasonError = reason;
				LastTradeRejectReasonErrorText = s;
			}
			UserMessage.SafeInvoke(this, new MessageEventArgs(s, reason, messageType));
		}


		/// <summary>
		/// Fires event <see cref="UserMessage">UserMessage</see>.
		/// </summary>
		/// <param name="text">Text.</param>
		/// <param name="messageType">Message type.</param>
		protected virtual void OnUserMessage(string text, MessageType messageType)
		{
			// Messages are keyed by text plus message type: "Invalid" with Error gives the key
			// "InvalidError", so the same error raised twice in one batch is reported once.
			if (ShouldDeferActions)
			{
				var argKey = text + messageType;
				if (!_queuedUserMessageNotifications.ContainsKey(argKey))
				{
					_queuedUserMessageNotifications.Add(argKey, new MessageEventArgs(text, messageType));
				}
			}
			else
			{
				UserMessage.SafeInvoke(this, new MessageEventArgs(text, messageType));
			}
		}

		protected virtual void OnUserMessageClear()
		{
			UserMessageClear.SafeInvoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Inside a batch each name is queued once and replayed in first-seen order at flush time;
		/// outside a batch the base class raises it immediately.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName)
		{
			if (ShouldDeferActions)
			{
				AddDeferredActions(Actions.OnPropertyChanged);
				if (!_queuedPropertyChangedNotifications.Contains(propertyName))
					_queuedPropertyChangedNotifications.Add(propertyName);
			}
			else
			{
				base.OnPropertyChanged(propertyName);
			}
		}

		/// <summary>
		/// The base returns empty trade info; subclasses fill it for the approval event.
		/// </summary>
		protected virtual OrderTradeInfo GetOrderTradeInfo(OrderParameters orderParameters)
		{
			return new OrderTradeInfo();
		}

		/// <summary>
		/// True only during OnApproveOrderTrade; UpdateDirectTradeState and UpdateOrderTradeState
		/// leave manual enables in place while it is set.
		/// </summary>
		private bool IsApprovingOrder { get; set; }

		/// <summary>
		/// Returns OK when no approval step applies, so the caller sends the order itself; Done
		/// when a handler already sent it through the helper; Pending when a handler will decide
		/// later; Cancel otherwise. IsApprovingOrder is cleared in finally even if a handler
		/// throws.
		/// </summary>
		internal OrderApprovalResult OnApproveOrderTrade(OrderParameters orderParameters, AllocationParameters allocationParameters, RelatedOrderInfo entryOrderInfo, bool joinRequest, bool tradeTicketRequest, AdvancedTradeType trade)
		{
			try
			{
				IsApprovingOrder = true;

				// OK is also the result when the confirm flag is off or nobody handles
				// ApproveOrderTrade.
				OrderApprovalResult approvalResult = OrderApprovalResult.OK;

				orderParameters.MakeReadOnly();

				// do not "preview" quickTrade, because quick trade has its own safety system.
				if (trade == AdvancedTradeType.BuyMarket || trade == AdvancedTradeType.SellMarket || trade == AdvancedTradeType.BuyMaxSlippage || trade == AdvancedTradeType.SellMaxSlippage)
				{
					return approvalResult;
				}

				// Note that since OrderId will be absent on forex orders until they are placed,
				// there will never be "ConfirmOrderChange" condition on forex.
				TradingSafetyFlags safetyFlags = orderParameters.OrderId == 0 ? TradingSafetyFlags.ConfirmOrder : TradingSafetyFlags.ConfirmOrderChange;

				// A new order (OrderId 0) checks ConfirmOrder, an existing one ConfirmOrderChange.
				if ((TradingSafetySettings & safetyFlags) != TradingSafetyFlags.None)
				{
					EventHandler<ApproveOrderTradeEventArgs> approveOrderTrade = ApproveOrderTrade;
					if (approveOrderTrade != null)
					{
						ApprovalHelper helper = new ApprovalHelper(this, orderParameters, allocationParameters, entryOrderInfo, trade, tradeTicketRequest);
						OrderTradeInfo tradeInfo = GetOrderTradeInfo(orderParameters);
						OrderTradeData orderTradeData = new OrderTradeData(orderParameters, tradeInfo, null);

						// The related position is only passed on when it still matches
						// ClosePositionId.
						PositionInfo closePosition = RelatedPosition;
						if (closePosition != null && closePosition.PositionId != ClosePositionId)
							closePosition = null;

						ApproveOrderTradeEventArgs e = new ApproveOrderTradeEventArgs(helper, Account, Instrument, GetContractParameters(), orderTradeData, closePosition, AllocationKey, PositionBuildUp);
						approveOrderTrade.Invoke(this, e);
						// Cancelling after the helper already approved is an error, since the
						// order has been sent. If a handler neither approved nor asked to wait,
						// the helper is disabled and the request cancelled.
						if (e.Cancel)
						{
							approvalResult = OrderApprovalResult.Cancel;
							if (helper.IsApproved)
							{
								throw new InvalidOperationException("Cannot cancel order approval which is already completed.");
							}
						}
						else if (helper.IsApproved)
						{
							approvalResult = OrderApprovalResult.Done;
						}
						else if (!e.Pending)
						{
							helper.Disable();
							approvalResult = OrderApprovalResult.Cancel;
						}
						else approvalResult = OrderApprovalResult.Pending;
					}
				}
				return approvalResult;
			}
			finally
			{
				IsApprovingOrder = false;
			}
		}

		/// <summary>
		/// Inside a batch only the flag is recorded for DeferChanges.
		/// </summary>
		protected void OnValidationResultChanged()
		{
			if (ShouldDeferActions)
			{
				AddDeferredActions(Actions.RaiseValidationResultChanged);
				return;
			}

			ValidationResultChanged.SafeInvoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// No disclaimers or no handler count as accepted; only a handler that sets Cancel blocks
		/// the trade.
		/// </summary>
		protected virtual OrderApprovalResult OnShowPreTradeDisclaimer(PreTradeDisclaimerList disclaimers)
		{
			if (!ShowPreTradeDisclaimerBeforeTrade || disclaimers == null || disclaimers.Count == 0)
			{
				return OrderApprovalResult.OK;
			}

			var evtHandler = ShowPreTradeDisclaimer;
			if (evtHandler == null)
			{
				return OrderApprovalResult.OK;
			}

			var e = new ShowPreTradeDisclaimerEventArgs(disclaimers);
			evtHandler(this, e);
			if (e.Cancel)
			{
				return OrderApprovalResult.Cancel;
			}
			return OrderApprovalResult.OK;

		}

		#endregion

		#region Validation functionality

		/// <summary>
		/// Created on first use through CreateValidator and kept until PreTradedeDisclaimersChanged
		/// drops it.
		/// </summary>
		protected TradeValidator Validator
		{
			get
			{
				if (_validator == null)
					_validator = CreateValidator();
				return _validator;
			}
		}

		protected void Validate()
		{
			Validate(false);
		}

		/// <summary>
		/// Inside a batch only the request is recorded. Otherwise a fresh result is built: with
		/// noEvents the caller receives the events to raise as flags; without it the events are
		/// raised here and Actions.None is returned.
		/// </summary>
		protected Actions Validate(bool noEvents)
		{
			Actions result = Actions.None;

			if (ShouldDeferActions)
			{
				AddDeferredActions(Actions.Validate);
			}
			else
			{
				ValidationResult validationResult = new ValidationResult();
				DoValidate(validationResult);
				if (SetValidationResult(validationResult, noEvents))
				{
					if (noEvents)
						result = Actions.RaiseValidationResultChanged | Actions.RaiseTradeStateUpdated;
					else
						OnTradeStateUpdated();
				}
			}
			return result;
		}

		/// <summary>
		/// Null is stored as ValidationResult.Empty; the return value tells whether the stored
		/// result was replaced.
		/// </summary>
		protected bool SetValidationResult(ValidationResult result, bool noEvents)
		{
			bool changed = false;
			if (result == null)
				result = Dalneza.FrontEnd.ClientStation.ValidationResult.Empty;
			if (_validationResult != result)
			{
				_validationResult = result;
				if (!noEvents)
					OnValidationResultChanged();
				changed = true;
			}
			return changed;
		}

		/// <summary>
		/// Advanced mode validates a quick trade, Orders mode the ticket's order; in other modes
		/// the result stays empty.
		/// </summary>
		protected virtual void DoValidate(ValidationResult result)
		{
			if (TradeMode == TradeMode.Advanced)
			{
				TradeValidator validator = Validator;
				TradeParameters tradeParameters = GetTradeParameters();
				TradeValidationMarketData marketData = GetMarketData();
				TradeValidationData validationData = GetTradeValidationData();
				validator.ValidateTrade(tradeParameters, marketData, validationData, ref result);
			}
			else if (TradeMode == TradeMode.Orders)
			{
				OrderParameters orderParameters = GetOrderParameters();
				// Uses live market prices and current trade data, plus the combination leg flag
				// and the defaults from CreateDefaultOrderValidationOptions.
				OrderValidationOptions options = CreateDefaultOrderValidationOptions(OrderValidationOptions.MarketPrices | OrderValidationOptions.CurrentTradeData | (IsCombinationOrderLeg ? OrderValidationOptions.CombinationLeg : OrderValidationOptions.None), TrailingStopMode);
				RelatedOrderInfo entryOrderInfo = _relatedPosition != null
				                                  	? new RelatedOrderInfo(_relatedPosition.Amount, 0, 0, RelatedOrderStatus.None)
				                                  	: null;
				ValidateOrder(orderParameters, options, result, entryOrderInfo);
			}
		}

		/// <summary>
		/// Adds the trailing stop mode and the overridable policy flags to the options the caller
		/// passes in.
		/// </summary>
		public OrderValidationOptions CreateDefaultOrderValidationOptions(OrderValidationOptions validationOptions, TrailingStopMode trailingStopMode)
		{
			if (trailingStopMode == TrailingStopMode.PriceOnly)
				validationOptions |= OrderValidationOptions.TrailingStopPriceOnly;
			else if (trailingStopMode == TrailingStopMode.DistanceOnly)
				validationOptions |= OrderValidationOptions.TrailingStopDistanceOnly;
			if (AllowUnroundedOrderPrice)
				validationOptions |= OrderValidationOptions.AllowUnroundedOrderPrice;
			if (SkipMarketDistanceWithZeroPrice)
				validationOptions |= OrderValidationOptions.SkipMarketDistanceWithZeroPrice;
			if (OrderRepresentsPosition)
				validationOptions |= OrderValidationOptions.OrderRepresentsPosition;
			if (AllowMarketOrdersOnZeroPricesAndNoMarket)
				validationOptions |= OrderValidationOptions.AllowMarketOrdersOnZeroPricesAndNoMarket;
			return validationOptions;
		}

		/// <summary>
		/// Takes a snapshot of validation data, then overrides the entry order, options, remaining
		/// amount and supported order types before calling the validator.
		/// </summary>
		public void ValidateOrder(OrderParameters orderParameters, OrderValidationOptions options, ValidationResult result, RelatedOrderInfo entryOrderInfo = null, OrderInfo originalOrder = null)
		{
			OrderValidationData orderValidationData = GetOrderValidationData();
			if (entryOrderInfo != null)
				orderValidationData.EntryOrderInfo = entryOrderInfo;
			TradeValidationMarketData marketData = GetMarketData();
			orderValidationData.Options = options;
			// A new order has no original, so 0 remaining amount is used.
			orderValidationData.OriginalOrderAmountRemaining = originalOrder == null ? 0 : originalOrder.AmountRemaining;
			// Recomputed for the instrument and TradeSubType, replacing the filtered list the
			// snapshot holds.
			orderValidationData.SupportedOrderTypes = GetSupportedOrderTypes(Instrument, TradeSubType);
			ValidateOrder(orderParameters, marketData, orderValidationData, result);
		}

		/// <summary>
		/// Validate order parameters.
		/// </summary>
		/// <param name="orderParameters">Available order parameters.</param>
		/// <param name="marketData">Market data.</param>
		/// <param name="orderValidationData">Order Validation Data.</param>
		/// <param name="result">The result.</param>
		public virtual void ValidateOrder(OrderParameters orderParameters, TradeValidationMarketData marketData, OrderValidationData orderValidationData, ValidationResult result)
		{
			TradeValidator validator = Validator;
			validator.ValidateOrder(orderParameters, marketData, orderValidationData, ref result);
		}

		/// <summary>
		/// Validate trader's basic state.
		/// </summary>
		/// <param name="result">The result.</param>
		public virtual void ValidateBasicState(ValidationResult result)
		{
			// The market side is only passed in Orders mode, from the side and order type.
			OrderValidationData data = GetOrderValidationData();
			TradeValidationMarketData marketData = GetMarketData();
			TradeValidator validator = Validator;
			validator.ValidateBasicState(marketData, data, result, TradeMode == TradeMode.Orders ? PriceHelper.GetMarketSide(BuySell, OrderType, Instrument?.Type ?? InstrumentTypes.None) : MarketSide.None);
		}

		/// <summary>
		/// Quick trades validate against the ticket amount; a related position supplies the close
		/// amount, otherwise the ticket amount is used.
		/// </summary>
		protected virtual TradeParameters GetTradeParameters()
		{
			TradeParameters result = new TradeParameters
			{
				Amount = Amount,
				ClosePositionId = ClosePositionId,
				ClosePositionAmount = _relatedPosition != null ? _relatedPosition.Amount : Amount
			};
			// The side is only sent when closing a position or on a single-sided ticket.
			if (result.ClosePositionId != 0 || SingleSidedTicket)
				result.BuySell = BuySell;
			// Direct trades on tradable prices have no duration; otherwise the advanced order's
			// duration is validated.
			if (HasTradablePrices)
				result.Duration = DurationType.None;
			else
			{
				OrderParameters p = GetAdvancedOrderTradeOrderParameters(CurrentQuickTrade(BuySell));
				result.Duration = p.OrderDuration.Duration;
			}
			return result;
		}

		/// <summary>
		/// A snapshot of market and dealer price data for the validator.
		/// </summary>
		public virtual TradeValidationMarketData GetMarketData()
		{
			TradeValidationMarketData result = new TradeValidationMarketData
			{
				BidPrice = MarketBidPrice,
				AskPrice = MarketAskPrice,
				BidPriceType = DealerBidPriceType,
				AskPriceType = DealerAskPriceType,
				PriceAttributes = PriceAttributes
			};
			return result;
		}

		/// <summary>
		/// Max slippage validity is None when unsupported, else Valid or Invalid from
		/// EnableMaxSlippage. IsTradeDataValid here is true when either side has a usable price
		/// type, unlike the property, which depends on the trade mode.
		/// </summary>
		protected virtual TradeValidationData GetTradeValidationData()
		{
			// The object is initialized here, instead of live properties, because it is more performant
			// and less accidental property changes might happen during validation algorithm running.
			var data = new TradeValidationData
			{
				TradeValidationOptions = (SupportsMaxSlippage ? EnableMaxSlippage ? TradeValidationOptions.MaxSlippageValid : TradeValidationOptions.MaxSlippageInvalid : TradeValidationOptions.None),
				InstrumentTypeCallback = IsSupportedInstrumentType,
				IsTradingEnabled = IsTradingEnabled,
				AmountValueFormat = AmountValueFormat,
				MaxAmount = MaxAmount,
				MaxOrderAmount = MaxOrderAmount,
				PriceToContractFactor = PriceToContractFactorInternal,
				TickSize = DefaultTickSize,
				NetPosition = NetPosition,
				Account = AccountObject,
				Instrument = Instrument,
				AllocationKey = AllocationKey,
				PositionBuildUp = PositionBuildUp,
				IsTradeDataValid = GetTradeDataValid(MarketSide.Bid) || GetTradeDataValid(MarketSide.Ask),
				LastTradeRejectReasonErrorText = LastTradeRejectReasonErrorText,
				LastTradeRejectReasonError = LastTradeRejectReasonError,
				AllocatedAccounts = AllocatedAccounts,
				AllowDecimalAmount = AllowDecimalAmount,
				ClientProductAreaList = Connection?.ClientProductAreaList
			};

			return data;
		}

		/// <summary>
		/// EntryOrderInfo starts as RelatedOrderInfo.None; ValidateOrder replaces it when an entry
		/// order is known.
		/// </summary>
		public virtual OrderValidationData GetOrderValidationData()
		{
			// The object is initialized here, instead of live properties, because it is more performant
			// and less accidental property changes might happen during validation algorithm running.
			var data = new OrderValidationData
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
				Instrument = Instrument,
				IsTradeDataValid = IsTradeDataValid,
				LastTradeRejectReasonErrorText = LastTradeRejectReasonErrorText,
				LastTradeRejectReasonError = LastTradeRejectReasonError,
				AllocatedAccounts = AllocatedAccounts,
				AllowDecimalAmount = AllowDecimalAmount,
				ClientProductAreaList = Connection?.ClientProductAreaList
			};

			return data;
		}

		#endregion

		#region Trade and validate basic functionality

		/// <summary>
		/// Null when no key is chosen, so orders are sent without allocation.
		/// </summary>
		public virtual AllocationParameters GetAllocationParameters()
		{
			if (AllocationKey == null)
				return null;

			return new AllocationParameters
			{
				AllocationKeyId = AllocationKey.Id,
				PositionBuildUp = PositionBuildUp
			};
		}

		/// <summary>
		/// Copies the ticket into a new OrderParameters. The slippage reference prices are left
		/// untouched here; RequestPlaceOrChangeOrder and ApprovalHelper.Approve fill them from the
		/// market when they are NaN.
		/// </summary>
		public virtual OrderParameters GetOrderParameters()
		{
			OrderParameters result = new OrderParameters();
			result.AllowDecimalAmount = AllowDecimalAmount;
			result.Amount = Amount;
			result.AmountFilled = AmountFilled;
			result.BuySell = BuySell;
			result.OpenClose = OpenClose;
			result.OrderType = OrderType;
			result.OrderDuration = OrderDuration;
			result.OrderPrice = OrderPrice;
			result.PriceLevel2 = PriceLevel2;
			result.TrailingStopPriceDistance = TrailingStopPriceDistance;
			result.TrailingStopPriceChangeThreshold = TrailingStopPriceChangeThreshold;
			result.OrderRelation = OrderRelation;
			result.RelatedOrderId = RelatedOrderId;
			result.SecondRelatedOrderId = SecondRelatedOrderId;
			result.ClosePositionId = ClosePositionId;
			result.TradeMakerId = TradeMakerId;
			result.AlgorithmicOrderStrategyId = AlgorithmicOrderStrategyId;
			result.AlgorithmicOrderParameterList = AlgorithmicOrderParameters;
			result.AlgorithmicOrderStrategyDescription = AlgorithmicOrderStrategyDescription;
			return result;
		}

		#endregion

		#region Allocation key

		/// <summary>
		/// Only runs with automatic selection on and a pre-allocation account; the chosen key may
		/// be null, which the AllocationKey setter stores.
		/// </summary>
		protected void UpdatePreferredAllocationKey()
		{
			if (!AutoAllocationKeySelectionEnabled)
				return;
			if (!AccountObject.IsPreAllocationAccount)
				return;

			AllocationKey = ClientInformation.GetPreferredAllocationKey(AccountObject.AccountId, Amount, Instrument);
		}

		#endregion

		#region Netting

		/// <summary>
		/// Nothing changes without a shell, an instrument list or distance data. Assigning through
		/// the public setters also cancels any quick-trade enable and recomputes MaxSlippage.
		/// </summary>
		private void UpdateMaxSlippage()
		{
			if (ClientStation.Shell == null || ClientStation.Shell.Instruments == null)
				return;

			PriceDistanceData priceDistanceData = ClientStation.Shell.Instruments.GetPriceDistanceData(Instrument);
			if (priceDistanceData == null)
				return;

			MaxSlippageFormat = priceDistanceData.MaxSlippageFormat;
			MaxSlippageValue = priceDistanceData.MaxSlippage;
			UseMaxSlippage = priceDistanceData.UseMaxSlippage;
		}

		/// <summary>
		/// Skips the reset when the alerter already holds exactly this account and instrument.
		/// </summary>
		protected void UpdateNettingSubscriptions()
		{
			// no need to create double subscription for same account and instrument
			if (NetPositionAlerter.AlreadySingleSubscribedTo(GetInstrumentContract(), Account))
				return;

			// Clear current net position first, since it might be computed based on previous instrument.
			NetPosition = null;

			// A single subscription needs a non-empty account, a valid instrument and a trade
			// mode; otherwise every subscription is dropped.
			if (!String.IsNullOrEmpty(Account) && Instrument != null && Instrument.IsValid && TradeMode != TradeMode.None)
			{
				NetPositionAlerter.SetSingleSubscription(GetInstrumentContract(), Account);
			}
			else
			{
				NetPositionAlerter.ClearSubscriptions();
			}
		}

		#endregion

		#region ISupportInitialize implementation

		/// <summary>
		/// Applies all fields in one scope, so validation and events run once at the end. If a
		/// setter throws, the finally block still closes the scope and flushes what was recorded,
		/// and the exception propagates.
		/// </summary>
		public virtual bool SetOrderParameters(OrderParameters orderParameters)
		{
			bool result;
			try
			{
				DeferChanges(true);
				// OrderType is assigned before OrderDuration: the type change can move a duration
				// not set by the user, and the explicit duration assigned afterwards wins.
				Amount = orderParameters.Amount;
				BuySell = orderParameters.BuySell;
				OpenClose = orderParameters.OpenClose;
				OrderType = orderParameters.OrderType;
				OrderDuration = orderParameters.OrderDuration;
				OrderPrice = orderParameters.OrderPrice;
				PriceLevel2 = orderParameters.PriceLevel2;
				TrailingStopPriceDistance = orderParameters.TrailingStopPriceDistance;
				TrailingStopPriceChangeThreshold = orderParameters.TrailingStopPriceChangeThreshold;
				OrderRelation = orderParameters.OrderRelation;
				RelatedOrderId = orderParameters.RelatedOrderId;
				SecondRelatedOrderId = orderParameters.SecondRelatedOrderId;
				ClosePositionId = orderParameters.ClosePositionId;
				AlgorithmicOrderStrategyId = orderParameters.AlgorithmicOrderStrategyId;
				AlgorithmicOrderParameters = orderParameters.AlgorithmicOrderParameterList;
				AlgorithmicOrderStrategyDescription = orderParameters.AlgorithmicOrderStrategyDescription;
			}
			finally
			{
				// True only when this call closed the outermost scope and a SetInstrument had been
				// recorded.
				result = DeferChanges(false, true);
			}
			return result;
		}

		/// <summary>
		/// Example: related order 12 and second related order 0 give the single-order message with
		/// 12 and return false; without a related position, or with neither ID positive, the
		/// message stays empty and true is returned.
		/// </summary>
		public bool CheckRelatedOrdersWhenClosingPositions(out string errorMessage)
		{
			errorMessage = "";
			if (RelatedPosition != null && RelatedPosition.PositionId > 0)
			{
				if (RelatedPosition.RelatedOrderId > 0 && RelatedPosition.SecondRelatedOrderId > 0)
				{
					errorMessage = String.Format(CultureInfo.CurrentCulture, Strings.ErrorPositionHasRelatedOrders2, RelatedPosition.RelatedOrderId, RelatedPosition.SecondRelatedOrderId);
				}
				else if (RelatedPosition.RelatedOrderId > 0)
				{
					errorMessage = String.Format(CultureInfo.CurrentCulture, Strings.ErrorPositionHasRelatedOrders1, RelatedPosition.RelatedOrderId);
				}
				else if (RelatedPosition.SecondRelatedOrderId > 0)
				{
					errorMessage = String.Format(CultureInfo.CurrentCulture, Strings.ErrorPositionHasRelatedOrders1, RelatedPosition.SecondRelatedOrderId);
				}
			}
			return errorMessage.Length == 0;
		}

		/// <summary>
		/// Sets active trade feed subscription fields.
		/// This method replaces any existing subscription.
		/// </summary>
		/// <param name="tradeFeedFields">
		/// Fields that application wants to receive within trade feed data; the mandatory fields are always added.
		/// </param>
		protected void UpdateFieldSubscription(IEnumerable<TradeFeedField> tradeFeedFields)
		{
			// The fields are stored even without a trade object, so EnableTradeFeed can use them
			// later.
			_subscriptionFields = tradeFeedFields;

			if (TradeObjectBase != null)
			{
				// Unlike EnableTradeFeed, this uses the force-reconnection option and sends a
				// subscription whenever a trade object exists.
				if (_enableTradeFeed && _subscriptionFields != null)
				{
					TradeObjectBase.SetFieldSubscription(TradeFeedSubscriptionOptions.TradeFeedForceReconnection, Algorithms.Union(MandatoryTradeFeedFields, _subscriptionFields));
				}
				else // just send in mandatory fields.
				{
					if (MandatoryTradeFeedFields != null)
						TradeObjectBase.SetFieldSubscription(TradeFeedSubscriptionOptions.TradeFeedForceReconnection, MandatoryTradeFeedFields);
					else
						TradeObjectBase.SetFieldSubscription(TradeFeedSubscriptionOptions.TradeFeedForceReconnection, new TradeFeedField[0]);
				}
			}

		}

		/// <summary>
		/// Overridable; the trade feed handler relies on the two base fields being present.
		/// </summary>
		protected virtual IEnumerable<TradeFeedField> MandatoryTradeFeedFields
		{
			get
			{
				return s_mandatoryTradeFeedFields;
			}
		}

		#endregion

		/// <summary>
		/// Property edits are blocked while a trade is pending or without a standard login.
		/// </summary>
		public virtual bool IsPropertyChangeAllowed
		{
			get
			{
				bool result = !IsTradePending && Connection.IsLoggedInStandard;
				return result;
			}
		}

		#region ISupportInitialize implementation

		/// <summary>
		/// Maps ISupportInitialize onto the change batch; EndInit ends with NoDelay, so a recorded
		/// SetInstrument runs immediately.
		/// </summary>
		public void BeginInit()
		{
			DeferChanges(true);
		}

		public void EndInit()
		{
			DeferChanges(false);
		}

		#endregion

		#region Changes management

		/// <summary>
		/// Bit flags for the follow-up work of a change. The composite members below are literal
		/// sums, e.g. BasicPropertyActions 24 = OnPropertyChanged 8 + Validate 16 and
		/// AllPriceUpdateActions 208 = 16 + 64 + 128, so adding or renumbering a flag means
		/// recomputing them.
		/// </summary>
		[Flags]
		protected enum Actions
		{
			None = 0,
			ResetTradeState = 0x0001,
			ResetTradeData = 0x0002,
			SetInstrument = 0x0004,
			OnPropertyChanged = 0x0008,
			Validate = 0x0010,
			RaiseValidationResultChanged = 0x0020,
			RaiseTradeDataUpdated = 0x0040,
			RaiseTradeStateUpdated = 0x0080,
			ResetBaseInstrumentTradeData = 0x0100,
			ResetMarketInfo = 0x0200,
			ConvertAmountValues = 0x400,
			SetOrderDurationToMatchOrderType = 0x0800,
			ResetCoreTradeData = 0x1000,
			RaiseMarketInfoUpdated = 0x2000,

			// must be updated when Actions enum has changed
			// ResetTradeData | RaiseTradeDataUpdated | ResetBaseInstrumentTradeData | ResetMarketInfo
			TradeDataResetActions = 834,
			// OnPropertyChanged | Validate
			BasicPropertyActions = 24,
			// ResetTradeState | ResetTradeData | SetInstrument | OnPropertyChanged | Validate | RaiseTradeDataUpdated | RaiseTradeStateUpdated | ResetBaseInstrumentTradeData | ResetMarketInfo | ConvertAmountValues | ResetCoreTradeData
			AllPropertyActions = 6111,
			// ResetTradeState | ResetTradeData | SetInstrument | OnPropertyChanged | Validate | RaiseTradeDataUpdated | RaiseTradeStateUpdated | ResetMarketInfo
			AllPropertyActionsKeepBaseData = 735,
			// ResetTradeState | ResetTradeData | SetInstrument | OnPropertyChanged | Validate | RaiseTradeDataUpdated | RaiseTradeStateUpdated | ResetBaseInstrumentTradeData | ConvertAmountValues
			AllPropertyActionsKeepMarketInfo = 1503,
			// ResetTradeState | ResetTradeData | SetInstrument | OnPropertyChanged | Validate | RaiseTradeDataUpdated | RaiseTradeStateUpdated | ResetBaseInstrumentTradeData | ResetMarketInfo | ConvertAmountValues
			AllPropertyActionsKeepCoreTradeData = 2015,
			// Validate | RaiseTradeDataUpdated | RaiseTradeStateUpdated
			AllPriceUpdateActions = 208
		}

		/// <summary>
		/// Every BeginChanges needs a matching EndChanges, usually in finally, or notifications
		/// stay queued.
		/// </summary>
		public void BeginChanges()
		{
			DeferChanges(true);
		}

		/// <summary>
		/// Closes with noDelay false, so a SetInstrument recorded in the batch is still subject to
		/// throttling.
		/// </summary>
		public bool EndChanges()
		{
			return DeferChanges(false, false);
		}

		/// <summary>
		/// Closes with noDelay true, so a recorded SetInstrument runs without throttling.
		/// </summary>
		protected bool DeferChanges(bool defer)
		{
			return DeferChanges(defer, true);
		}

		/// <summary>
		/// True while any scope is open; every deferrable method checks it.
		/// </summary>
		protected bool ShouldDeferActions
		{
			get { return _deferChanges != 0; }
		}

		/// <summary>
		/// Flags are OR-ed, so an action requested many times runs once.
		/// </summary>
		protected void AddDeferredActions(Actions actions)
		{
			_deferredActions |= actions;
		}

		/// <summary>
		/// Begin, Begin, End, End gives depths 1, 2, 1, 0, and only the last closes the batch. An
		/// unmatched End computes -1, which is clamped to 0 but is not 0, so nothing is flushed.
		/// </summary>
		protected bool DeferChanges(bool defer, bool noDelay)
		{
			bool instrumentSet = false;
			// The local keeps the unclamped value, which decides whether to flush.
			int deferCount = _deferChanges += defer ? 1 : -1;
			if (_deferChanges < 0)
				_deferChanges = 0;
			// Queues are copied and cleared before replay, so notifications raised by handlers
			// during the replay do not mix with the list being replayed.
			if (deferCount == 0)
			{
				Actions actions = _deferredActions;
				_deferredActions = Actions.None;

				List<string> propertyNameList = null;
				if (_queuedPropertyChangedNotifications.Count > 0)
				{
					propertyNameList = new List<string>(_queuedPropertyChangedNotifications);
					_queuedPropertyChangedNotifications.Clear();
				}

				Dictionary<string, MessageEventArgs> messageList = null;
				if (_queuedUserMessageNotifications.Count > 0)
				{
					messageList = new Dictionary<string, MessageEventArgs>(_queuedUserMessageNotifications);
					_queuedUserMessageNotifications.Clear();
				}

				// Whether this step ran is returned to callers such as SetOrderParameters.
				if ((actions & Actions.SetInstrument) != 0)
				{
					SetInstrumentInternal(noDelay ? SetInstrumentAction.NoDelay : SetInstrumentAction.Normal);
					instrumentSet = true;
				}
				// perform convert actions after set instrument to ensure all dependent fields have been notified that 
				// their value may have changed.
				if ((actions & Actions.ConvertAmountValues) != 0)
				{
					ConvertValuesInternal();
				}

				// fire property changed events before firing re-validation events
				// so that clients will first see property changed events before validation result changed etc.
				if (propertyNameList != null)
				{
					foreach (string s in propertyNameList)
						OnPropertyChanged(s);
				}

				// Validation sees state after conversions and property events; with noEvents false
				// it raises its own events and returns Actions.None.
				if ((actions & Actions.Validate) != 0)
				{
					actions |= Validate(false);
				}

				if ((actions & Actions.RaiseValidationResultChanged) != 0)
					OnValidationResultChanged();

				if ((actions & Actions.RaiseTradeDataUpdated) != 0)
					OnTradeDataUpdated();

				if ((actions & Actions.RaiseTradeStateUpdated) != 0)
					OnTradeStateUpdated();

				if ((actions & Actions.RaiseMarketInfoUpdated) != 0)
					OnMarketInfoUpdated();

				// raise error events last
				if (messageList != null)
				{
					foreach (MessageEventArgs e in messageList.Values)
						OnUserMessage(e.Text, e.MessageType);
				}
			}
			return instrumentSet;
		}

		/// <summary>
		/// On connect, state flags are cleared and the instrument is set again through the
		/// throttled path. On disconnect with usable prices, both sides drop to OneSided so nothing
		/// is tradable, and movement history is cleared.
		/// </summary>
		protected virtual void OnConnectionStateChanged(bool connected)
		{
			if (connected)
			{
				ResetState();
				SetInstrument();
			}
			else if (IsTradeDataValid)
			{
				// Don't call ResetTradeData() here because the client application will be notified anyway.
				// This is the simplest way to reset the tradable status when possible.
				SetPriceType(PriceType.OneSided, PriceType.OneSided);
				ResetPriceMovement();
				OnTradeDataUpdated();
			}
			OnTradeStateUpdated();
		}

		/// <summary>
		/// Inside a batch the resets run at once, while conversion, SetInstrument, validation and
		/// events are only recorded for the flush. ResetBaseInstrumentTradeData and
		/// ResetCoreTradeData run only together with ResetTradeData.
		/// </summary>
		protected void PerformActions(Actions actions)
		{
			if ((actions & Actions.ConvertAmountValues) != 0)
			{
				ConvertValuesInternal();
			}

			if ((actions & Actions.SetOrderDurationToMatchOrderType) != 0)
			{
				SetOrderDurationToMatchOrderType();
			}

			// A state reset always adds the trade state event; a data reset adds the trade data
			// event.
			if ((actions & Actions.ResetTradeState) != 0)
			{
				ResetState();
				actions |= Actions.RaiseTradeStateUpdated;
			}

			// Base and core resets are nested here, so asking for them without ResetTradeData does
			// nothing.
			if ((actions & Actions.ResetTradeData) != 0)
			{
				ResetTradeData();
				if ((actions & Actions.ResetBaseInstrumentTradeData) != 0)
				{
					ResetBaseInstrumentTradeData();
				}
				if ((actions & Actions.ResetCoreTradeData) != 0)
				{
					ResetCoreTradeData();
				}
				actions |= Actions.RaiseTradeDataUpdated;
			}

			// Market info resets are always followed by the market info event.
			if ((actions & Actions.ResetMarketInfo) != 0)
			{
				ResetMarketInfo();
				actions |= Actions.RaiseMarketInfoUpdated;
			}

			// SetInstrument runs after the resets, so the trade object is set up against cleared
			// state.
			if ((actions & Actions.SetInstrument) != 0)
			{
				SetInstrument();
			}

			if ((actions & Actions.Validate) != 0)
			{
				actions |= Validate(false);
			}

			if ((actions & Actions.RaiseValidationResultChanged) != 0)
				OnValidationResultChanged();

			if ((actions & Actions.RaiseTradeDataUpdated) != 0)
				OnTradeDataUpdated();

			if ((actions & Actions.RaiseMarketInfoUpdated) != 0)
				OnMarketInfoUpdated();

			if ((actions & Actions.RaiseTradeStateUpdated) != 0)
				OnTradeStateUpdated();
		}

		/// <summary>
		/// Clears quote, trade and enable-before-trade flags; each setter also resets its stored
		/// tick.
		/// </summary>
		protected virtual void ResetState()
		{
			IsQuoteRequested = false;
			IsQuotePending = false;
			IsTradePending = false;
			IsEnableQuickTradeRequested = false;
			IsQuickTradeManuallyEnabled = false;
			IsEnableOrderRequested = false;
			IsOrderManuallyEnabled = false;
		}

		/// <summary>
		/// Price types go to None, which can raise PriceType and IsTradeDataValid changes. Clearing
		/// the reject text revalidates, and listeners are told to clear user messages.
		/// </summary>
		protected virtual void ResetTradeData()
		{
			SetPriceType(PriceType.None, PriceType.None);
			DataProvider = DataProvider.Unknown;
			PriceDelay = double.NaN;
			LastUpdated = DateTime.MinValue;
			// The direct-trade and advanced-order flags are written to their fields, skipping
			// their setters' trade state events.
			_allowDirectTradeOnTradablePrice = true;
			_lastTradablePriceTime = 0;
			_awaitingPriceUpdateAfterTrade = false;
			_allowAdvancedOrderTrade = true;
			_allowAdvancedOrderTradeDisabledTime = 0;

			// The error is cleared before the text, so the validation run started by the text
			// setter sees neither.
			LastTradeRejectReasonError = RejectReason.None;
			LastTradeRejectReasonErrorText = null;
			OnUserMessageClear();
		}

		protected virtual void ResetBaseInstrumentTradeData()
		{

		}

		protected virtual void ResetCoreTradeData()
		{

		}

		protected virtual void ResetMarketInfo()
		{

		}

		/// <summary>
		/// Only ResetAmountAfterTrade enables the amount part; the default amount comes from the
		/// shell's instrument list. Closes with NoDelay so a resulting SetInstrument is not
		/// throttled.
		/// </summary>
		protected virtual void ResetAfterTrade()
		{
			DeferChanges(true);
			try
			{
				if ((TradingSafetySettings & TradingSafetyFlags.ResetAmountAfterTrade) != 0)
				{
					// actually should be enough to check ResetAmountToZero only
					// but ResetAmountToDefault will have no effect when ResetAmountToZero is enabled
					if ((TradingSafetySettings & TradingSafetyFlags.ResetAmountToZero) != 0)
					{
						Amount = 0;
					}
					else if (Instrument != null)
					{
						Amount = ClientStation.Shell.Instruments.GetDefaultAmount(Instrument);
					}
				}
				// Independent of the amount flags: the allocation key can be cleared even if the
				// amount is kept.
				if (ResetAllocationKeyAfterTrade)
				{
					AllocationKey = null;
				}
			}
			finally
			{
				DeferChanges(false, true);
			}
		}

		/// <summary>
		/// Stops the timer and any pending set, makes the trade object drop its instrument, resets
		/// all trade state and clears validation, then raises both update events. While suspended,
		/// SetInstrumentInternal returns at once.
		/// </summary>
		public virtual void Suspend()
		{
			if (!_isSuspended)
			{
				_isSuspended = true;
				OnPropertyChanged(PropertyNameIsSuspended);
				_instrumentSetPending = false;
				StopTimer();
				if (TradeObjectBase != null)
				{
					// Dropping the instrument first means no further prices arrive for the old one
					// while the state is reset.
					TradeObjectBase.SetNoInstrument();
				}
				ResetState();
				ResetTradeData();
				ResetBaseInstrumentTradeData();

				SetValidationResult(null, false);
				OnTradeDataUpdated();
				OnTradeStateUpdated();
			}
		}

		/// <summary>
		/// Restarts the timer and sets the instrument at once, without throttling.
		/// </summary>
		public virtual void Resume()
		{
			if (_isSuspended)
			{
				_isSuspended = false;
				OnPropertyChanged(PropertyNameIsSuspended);
				StartTimer();
				SetInstrumentInternal(SetInstrumentAction.NoDelay);
			}
		}

		public bool IsSuspended
		{
			get { return _isSuspended; }
		}

		#endregion

		#region Instrument management (SetInstrument)

		/// <summary>
		/// The Normal path: stamps the time and may hand the set to the timer.
		/// </summary>
		protected internal void SetInstrument()
		{
			SetInstrumentInternal(SetInstrumentAction.Normal);
		}

		/// <summary>
		/// Normal stamps the time and may be throttled; NoDelay always sets at once; Timer may be
		/// throttled but leaves the stamp alone, so only Normal calls push the set further out.
		/// </summary>
		private enum SetInstrumentAction
		{
			Normal,
			NoDelay,
			Timer
		}

		/// <summary>
		/// Example with ticks: a Normal call at t=0, another at t=100 (elapsed 100 &lt; 250, so
		/// pending, stamp 100), a tick at t=200 (elapsed 100, still pending), a tick at t=400
		/// (elapsed 300, DoSetInstrument runs). A burst of edits ends in one set once they stop.
		/// </summary>
		private void SetInstrumentInternal(SetInstrumentAction action)
		{
			if (_isSuspended)
				return;

			if (ShouldDeferActions)
			{
				AddDeferredActions(Actions.SetInstrument);
				return;
			}
			// Elapsed is measured before the stamp is updated, so the current call is compared
			// with the previous one.
			uint elapsed = TimerHelper.GetElapsedTicks(_lastSetInstrumentTime);
			bool oldInstrumentSetPending = _instrumentSetPending;

			if (action == SetInstrumentAction.Normal)
				_lastSetInstrumentTime = TimerHelper.TickCount;
			bool result;
			// Throttling needs a sync object; without it every call sets at once.
			if (_syncControl != null && action != SetInstrumentAction.NoDelay && elapsed < MinSetInstrumentInterval)
			{
				result = RequestDelayedSetInstrument();
			}
			else
			{
				result = DoSetInstrument();
				_instrumentSetPending = false;
			}
			if (!result)
			{
				// Even if we could not set instrument we need to reset trade state
				ResetState();
				ResetTradeData();
				ResetBaseInstrumentTradeData();
				OnTradeDataUpdated();
				OnTradeStateUpdated();
				return;
			}

			// CanTrade depends on the pending flag, so clients are told when it flips.
			if (oldInstrumentSetPending != _instrumentSetPending)
				// Clients should not be able to send orders while instrument setting is pending
				OnTradeStateUpdated();
		}

		/// <summary>
		/// Returns false when the instrument cannot be set; SetInstrumentInternal then resets state
		/// and trade data.
		/// </summary>
		protected internal abstract bool DoSetInstrument();

		/// <summary>
		/// True between a throttled request and the timer tick that performs it.
		/// </summary>
		public bool IsInstrumentSetPending
		{
			get { return _instrumentSetPending; }
		}

		/// <summary>
		/// Reading Timer creates and starts it on first use; only when a timer exists is the
		/// pending flag set and true returned.
		/// </summary>
		private bool RequestDelayedSetInstrument()
		{
			bool result = false;
			if (Timer != null)
			{
				result = _instrumentSetPending = true;
			}
			return result;
		}

		#endregion

		#region Timer management

		/// <summary>
		/// Creates the timer on first read; returns null without a sync object or after disposal.
		/// </summary>
		private System.Timers.Timer Timer
		{
			get
			{
				EnsureCreateTimer();
				return _timer;
			}
		}

		/// <summary>
		/// Creates the timer once with DelayTimerInterval (100 milliseconds, the
		/// System.Timers.Timer unit) and the sync object, and starts it.
		/// </summary>
		private void EnsureCreateTimer()
		{
			if (_syncControl != null && _timer == null && !IsDisposed)
			{
				_timer = new System.Timers.Timer
				{
					SynchronizingObject = _syncControl
				};
				_timer.Elapsed += Timer_Elapsed;
				_timer.Interval = DelayTimerInterval;
				StartTimer();
			}
		}

		/// <summary>
		/// Enabling an already enabled System.Timers.Timer keeps it running.
		/// </summary>
		protected virtual void StartTimer()
		{
			if (DisableTimerForTest)
				return;

			if (_timer != null)
			{
				_timer.Enabled = true;
			}
		}

		protected virtual void StopTimer()
		{
			if (DisableTimerForTest)
				return;

			if (_timer != null)
			{
				_timer.Enabled = false;
			}
		}

		#endregion

		/// <summary>
		/// The timer raises Elapsed on the sync control's thread (SynchronizingObject), so the
		/// handler can touch UI-bound state. It is stopped while a pending instrument is set so a
		/// slow set cannot overlap the next tick.
		/// </summary>
		private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// put the timer on hold while handling the tick; it is restarted before the trade state updates.
			StopTimer();
			if (IsDisposed)
				return;
			if (_instrumentSetPending && !IsDisposed)
			{
				SetInstrumentInternal(SetInstrumentAction.Timer);
			}
			// The setter ignores an unchanged value, so an already enabled flag raises nothing.
			uint allowAdvElapsed = TimerHelper.GetElapsedTicks(_allowAdvancedOrderTradeDisabledTime);
			if (allowAdvElapsed > _advancedOrderTradableDelay)
			{
				AllowAdvancedOrderTrade = true;
			}
			// The timer restarts before the enable-state updates, which may raise
			// TradeStateUpdated to listeners.
			StartTimer();
			UpdateDirectTradeState();
			UpdateOrderTradeState();
		}

		/// <summary>
		/// Inside a batch the conversion is recorded and runs at flush time, after SetInstrument.
		/// </summary>
		private void ConvertValuesInternal()
		{
			if (ShouldDeferActions)
			{
				AddDeferredActions(Actions.ConvertAmountValues);
				return;
			}

			_amountInfo.ConvertValues();
		}

		/// <summary>
		/// NaN marks both sides as having no valid earlier quote, so the next update shows no
		/// movement.
		/// </summary>
		protected void ResetPriceMovement()
		{
			_previousBid = double.NaN;
			_previousAsk = double.NaN;
			_bidPriceMovement = PriceMovement.Same;
			_askPriceMovement = PriceMovement.Same;
		}

		/// <summary>
		/// Carries one pending order request from OnApproveOrderTrade to an approval handler.
		/// CanApprove re-checks the owner's current state, and while subscribed the helper
		/// refreshes on each owner data or state event. Approve sends the request through the
		/// owner's private overloads, which validate again but skip the approval step.
		/// </summary>
		internal class ApprovalHelper : OrderApprovalBase
		{
			private TradeLogic _owner;
			private readonly OrderParameters _orderParameters;
			private readonly AllocationParameters _allocationParameters;
			private readonly AdvancedTradeType _trade;
			private readonly bool _tradeTicketRequest;
			private readonly RelatedOrderInfo _entryOrderInfo;

			public ApprovalHelper(TradeLogic owner, OrderParameters orderParameters, AllocationParameters allocationParameters, RelatedOrderInfo entryOrderInfo, AdvancedTradeType trade, bool tradeTicketRequest)
			{
				_owner = owner;
				_orderParameters = orderParameters;
				_entryOrderInfo = entryOrderInfo;
				_allocationParameters = allocationParameters;
				_trade = trade;
				_tradeTicketRequest = tradeTicketRequest;
			}

			/// <summary>
			/// Dropping the owner makes CanApprove false and Unsubscribe a no-op afterwards.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);
				if (disposing)
				{
					_owner = null;
				}
			}

			/// <summary>
			/// Plain orders (trade None) use the owner's order checks with no original order; quick
			/// and advanced trades use CanAdvancedOrderTrade.
			/// </summary>
			public override bool CanApprove
			{
				get
				{
					return !IsApproved && !IsDisabled && _owner != null && (
						_trade == AdvancedTradeType.None
							? _owner.CanPlaceOrChangeOrder(_orderParameters, _entryOrderInfo, null)
							: _owner.CanAdvancedOrderTrade(_trade));
				}
			}

			public override void Approve()
			{
				if (!CanApprove)
					return;
				if (!IsApproved)
				{
					if (_trade == AdvancedTradeType.None)
					{
						// Slippage reference prices are taken from the market at approval time,
						// not when the request was built.
						if (double.IsNaN(_orderParameters.BidPriceUsedForMaxSlippage))
						{
							_orderParameters.BidPriceUsedForMaxSlippage = _owner.MarketBidPrice;
						}

						if (double.IsNaN(_orderParameters.AskPriceUsedForMaxSlippage))
						{
							_orderParameters.AskPriceUsedForMaxSlippage = _owner.MarketAskPrice;
						}

						IsApproved = _owner.RequestPlaceOrChangeOrder(_orderParameters, _allocationParameters, _entryOrderInfo, _tradeTicketRequest);
					}
					else
					{
						IsApproved = _owner.RequestAdvancedOrderTrade(_orderParameters, _allocationParameters, _trade, _tradeTicketRequest);
					}
					// Once the order is sent, the helper stops listening for refreshes.
					if (IsApproved)
					{
						Unsubscribe();
					}
				}
			}

			/// <summary>
			/// Unsubscribes first so repeated calls do not attach the handlers twice.
			/// </summary>
			protected override void Subscribe()
			{
				Unsubscribe();
				if (_owner != null)
				{
					_owner.TradeDataUpdated += Owner_TradeDataUpdated;
					_owner.TradeStateUpdated += Owner_TradeStateUpdated;
				}
			}

			protected override void Unsubscribe()
			{
				if (_owner != null)
				{
					_owner.TradeDataUpdated -= Owner_TradeDataUpdated;
					_owner.TradeStateUpdated -= Owner_TradeStateUpdated;
				}
			}

			private void Owner_TradeStateUpdated(object sender, EventArgs e)
			{
				OnRefresh();
			}

			private void Owner_TradeDataUpdated(object sender, EventArgs e)
			{
				OnRefresh();
			}
		}

		#region Commands

		#region Max Slippage

		/// <summary>
		/// Defaults to true; subclasses can switch it off, which also makes UseMaxSlippage false.
		/// </summary>
		public virtual bool SupportsMaxSlippage { get; protected set; } = true;

		/// <summary>
		/// Limit unsupported gives false. With Limit and Market supported, the stored flag decides.
		/// With Limit but no Market, the result is true in Advanced mode when supported, whatever
		/// the flag holds.
		/// </summary>
		public bool UseMaxSlippage
		{
			get
			{
				if (!IsSupportedOrderType(OrderType.Limit))
					return false;
				if (!_useMaxSlippage && IsSupportedOrderType(OrderType.Market))
					return false;
				return SupportsMaxSlippage && TradeMode == TradeMode.Advanced;
			}
			// Any change cancels a quick-trade enable, since the trade the enable was granted for
			// changes.
			set
			{
				if (_useMaxSlippage != value)
				{
					CancelEnableQuickTrade();
					_useMaxSlippage = value;
					OnUseMaxSlippageChanged();
				}
			}
		}

		/// <summary>
		/// Only the property event is raised; no revalidation runs.
		/// </summary>
		protected virtual void OnUseMaxSlippageChanged()
		{
			try
			{
				BeginChanges();
				OnPropertyChanged(PropertyNameUseMaxSlippage);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// The slippage is recomputed in the old format first. Unless the old format is Percentage,
		/// that absolute value is converted into the new format, so the same distance is shown in
		/// new terms; then the slippage is recomputed in the new format.
		/// </summary>
		public DistanceFormat MaxSlippageFormat
		{
			get { return _maxSlippageFormat; }
			set
			{
				if (_maxSlippageFormat != value)
				{
					CancelEnableQuickTrade();
					CalculateMaxSlippage();
					bool valueChanged = false;
					// From Percentage the value is kept as typed, because no absolute slippage is
					// calculated in that format.
					if (_maxSlippageFormat != DistanceFormat.Percentage)
					{
						_maxSlippageValue = GetMaxSlippageValue(value);
						valueChanged = true;
					}
					_maxSlippageFormat = value;
					CalculateMaxSlippage();
					if (valueChanged)
						OnPropertyChanged(PropertyNameMaxSlippageValue);
					OnPropertyChanged(PropertyNameMaxSlippageFormat);
				}
			}
		}

		public double MaxSlippageValue
		{
			get { return _maxSlippageValue; }
			set
			{
				if (MathHelper.DoublesDiffer(_maxSlippageValue, value))
				{
					CancelEnableQuickTrade();
					_maxSlippageValue = value;
					CalculateMaxSlippage();
					OnPropertyChanged(PropertyNameMaxSlippageValue);
				}
			}
		}

		/// <summary>
		/// Absolute price distance derived by CalculateMaxSlippage; NaN when it is not calculated.
		/// </summary>
		protected double MaxSlippage
		{
			get { return _maxSlippage; }
			private set
			{
				if (MathHelper.DoublesDiffer(_maxSlippage, value))
				{
					_maxSlippage = value;
					OnMaxSlippageChanged();
				}
			}
		}

		/// <summary>
		/// If the slippage cannot be calculated while a price is valid, max slippage use is
		/// switched off, which also cancels any quick-trade enable.
		/// </summary>
		protected virtual void OnMaxSlippageChanged()
		{
			try
			{
				BeginChanges();
				// HasValidPrice(MarketSide.None) checks the joined price type of both sides.
				if (UseMaxSlippage && double.IsNaN(MaxSlippage) && HasValidPrice(MarketSide.None))
				{
					UseMaxSlippage = false;
				}
				OnPropertyChanged(PropertyNameMaxSlippage);
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Gets max slippage advanced trade sell order price.
		/// </summary>
		/// <remarks>
		/// This calculation is made for default case where trades are made at the market price.
		/// Other virtuals can have more complete algorithms that apply to their default case.
		/// </remarks>
		protected double MaxSlippageAdvancedTradeSellOrderPrice
		{
			// Bid minus slippage, rounded to the instrument's MaxSlippage tick size at that price:
			// bid 1.2000 and slippage 0.0005 give 1.1995 before rounding. NaN without an
			// instrument.
			get
			{
				if (Instrument == null)
					return double.NaN;
				double price = MarketBidPrice - MaxSlippage;
				double tickSize = Instrument.GetTickSize(price, TickSizeType.MaxSlippage);
				return Rounding.RoundPriceToTickSize(price, tickSize);
			}
		}

		/// <summary>
		/// Gets max slippage advanced trade buy order price.
		/// </summary>
		/// <remarks>
		/// This calculation is made for default case where trades are made at the market price.
		/// Other virtuals can have more complete algorithms that apply to their default case.
		/// </remarks>
		protected double MaxSlippageAdvancedTradeBuyOrderPrice
		{
			// Ask plus slippage, rounded the same way; NaN without an instrument.
			get
			{
				if (Instrument == null)
					return double.NaN;
				double price = MarketAskPrice + MaxSlippage;
				double tickSize = Instrument.GetTickSize(price, TickSizeType.MaxSlippage);
				return Rounding.RoundPriceToTickSize(price, tickSize);
			}
		}

		/// <summary>
		/// Overridable entry points; the base uses the default market-price calculation.
		/// </summary>
		public virtual double MaxSlippageAdvancedTradeSellPrice
		{
			get
			{
				return MaxSlippageAdvancedTradeSellOrderPrice;
			}
		}

		public virtual double MaxSlippageAdvancedTradeBuyPrice
		{
			get
			{
				return MaxSlippageAdvancedTradeBuyOrderPrice;
			}
		}

		/// <summary>
		/// Quick trades with max slippage use the limit prices computed above; otherwise the dealer
		/// prices.
		/// </summary>
		public double AdvancedTradeSellPrice => UseMaxSlippage ? MaxSlippageAdvancedTradeSellPrice : DealerBidPrice;

		public double AdvancedTradeBuyPrice => UseMaxSlippage ? MaxSlippageAdvancedTradeBuyPrice : DealerAskPrice;

		/// <summary>
		/// Percentage format is excluded, and so is any mode but Advanced.
		/// </summary>
		protected virtual bool ShouldCalculateMaxSlippage
		{
			get { return TradeMode == TradeMode.Advanced && MaxSlippageFormat != DistanceFormat.Percentage && SupportsMaxSlippage; }
		}

		/// <summary>
		/// BuySell None is treated as Buy. A Sell ticket converts MaxSlippageValue against the bid,
		/// a Buy ticket against the ask; any other side value converts both and keeps the larger.
		/// </summary>
		private void CalculateMaxSlippage()
		{
			if (!ShouldCalculateMaxSlippage)
			{
				MaxSlippage = double.NaN;
				return;
			}

			double maxSlippageSell = double.NaN;
			double maxSlippageBuy = double.NaN;
			// The substitution makes a ticket with no side use the ask-based value.
			BuySellType buySell = BuySell != BuySellType.None ? BuySell : BuySellType.Buy;
			PriceValueFormat format = PriceValueFormatHelper.ConvertPriceDistanceFormat(MaxSlippageFormat);
			if (buySell != BuySellType.Buy)
				PriceValueFormatHelper.ConvertPriceValueToMaxSlippage(MaxSlippageValue, MarketBidPrice, format, Instrument,
					out maxSlippageSell);
			if (buySell == BuySellType.Sell)
			{
				MaxSlippage = maxSlippageSell;
				return;
			}
			if (buySell != BuySellType.Sell)
				PriceValueFormatHelper.ConvertPriceValueToMaxSlippage(MaxSlippageValue, MarketAskPrice, format, Instrument,
					out maxSlippageBuy);
			if (buySell == BuySellType.Buy)
			{
				MaxSlippage = maxSlippageBuy;
				return;
			}
			// Math.Max returns NaN if either conversion gave NaN.
			MaxSlippage = Math.Max(maxSlippageSell, maxSlippageBuy);
		}

		/// <summary>
		/// The reverse of CalculateMaxSlippage: converts the current absolute _maxSlippage into the
		/// requested format against bid or ask. BuySell None is not replaced here, so both sides
		/// are converted and the larger is returned.
		/// </summary>
		public double GetMaxSlippageValue(DistanceFormat format)
		{
			if (MaxSlippageFormat == format)
				return MaxSlippageValue;

			double maxSlippageSell = double.NaN;
			double maxSlippageBuy = double.NaN;
			PriceValueFormat valueFormat = PriceValueFormatHelper.ConvertPriceDistanceFormat(format);
			// Returns the stored value unchanged when the format is already current, without
			// conversion.
			if (BuySell != BuySellType.Buy)
				PriceValueFormatHelper.ConvertMaxSlippageToPriceValue(_maxSlippage, MarketBidPrice, valueFormat, Instrument, false, out maxSlippageSell);
			if (BuySell == BuySellType.Sell)
				return maxSlippageSell;
			if (BuySell != BuySellType.Sell)
				PriceValueFormatHelper.ConvertMaxSlippageToPriceValue(_maxSlippage, MarketAskPrice, valueFormat, Instrument, false, out maxSlippageBuy);
			if (BuySell == BuySellType.Buy)
				return maxSlippageBuy;
			return Math.Max(maxSlippageSell, maxSlippageBuy);
		}

		#endregion

		#region Request trade actions

		/// <summary>
		/// The base has no contract parameters; the approval event receives null.
		/// </summary>
		public virtual ContractParameters GetContractParameters()
		{
			return null;
		}

		/// <summary>
		/// Market quick trades only need an advanced order price; max slippage trades also need
		/// SupportsMaxSlippage.
		/// </summary>
		public virtual bool EnableMaxSlippage => GetHasAdvancedOrderPrice(AdvancedTradeType.BuyMarket) || GetHasAdvancedOrderPrice(AdvancedTradeType.SellMarket) || (SupportsMaxSlippage && (GetHasAdvancedOrderPrice(AdvancedTradeType.BuyMaxSlippage) || GetHasAdvancedOrderPrice(AdvancedTradeType.SellMaxSlippage)));

		/// <summary>
		/// Gets Market Side value that should apply to price types for validation purposes.
		/// </summary>
		/// <param name="trade">The trade.</param>
		/// <returns>Market Side value.</returns>
		public static MarketSide GetMarketSide(AdvancedTradeType trade)
		{
			// Sell and join-bid trades validate against the bid, buy and join-offer trades against
			// the ask.
			switch (trade)
			{
				case AdvancedTradeType.SellBid:
				case AdvancedTradeType.JoinBid:
				case AdvancedTradeType.SellMarket:
				case AdvancedTradeType.SellMaxSlippage:
					return MarketSide.Bid;
				case AdvancedTradeType.BuyOffer:
				case AdvancedTradeType.JoinOffer:
				case AdvancedTradeType.BuyMarket:
				case AdvancedTradeType.BuyMaxSlippage:
					return MarketSide.Ask;
				default:
					return MarketSide.None;
			}
		}

		#endregion

		#endregion

		#region <misc>

		/// <summary>
		/// The base offers no quotes; subclasses enable the request path.
		/// </summary>
		public virtual bool SupportsRequestQuote
		{
			get { return false; }
		}

		public virtual bool CanRequestQuote
		{
			get { return false; }
		}

		/// <summary>
		/// Disclaimers must be accepted first. A successful request marks the quote as both
		/// requested and pending and stamps the tick that UpdateDirectTradeState measures the delay
		/// from.
		/// </summary>
		public bool RequestQuote()
		{
			if (!CanRequestQuote)
				return false;

			if (ShowPreTradeDisclaimerBeforeTrade)
			{
				var isDisclaimerAccepted = OnShowPreTradeDisclaimer(ValidationResult.PreTradeDisclaimers);
				if (isDisclaimerAccepted != OrderApprovalResult.OK)
					return false;
			}

			bool result = DoRequestQuote();
			// A failed request clears both flags, which also resets the quote stamp.
			IsQuoteRequested = IsQuotePending = result;
			if (result)
			{
				_lastRequestQuoteTime = TimerHelper.TickCount;
			}
			OnTradeStateUpdated();
			return result;
		}

		protected virtual bool DoRequestQuote()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// No change check: setting false always resets the quote stamp.
		/// </summary>
		public virtual bool IsQuoteRequested
		{
			get { return _quoteRequested; }
			protected set
			{
				_quoteRequested = value;
				if (!_quoteRequested)
				{
					_lastRequestQuoteTime = 0;
				}
			}
		}

		/// <summary>
		/// The base cannot cancel quote requests; subclasses override both members.
		/// </summary>
		public virtual bool CanCancelQuoteRequest
		{
			get { return false; }
		}

		public virtual bool CancelQuoteRequest()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Cleared by OnSpotPriceUpdate on the next quote and by ResetState.
		/// </summary>
		public virtual bool IsQuotePending
		{
			get { return _quotePending; }
			protected set
			{
				if (value != _quotePending)
				{
					_quotePending = value;
					OnPropertyChanged(PropertyNameIsQuotePending);
				}
			}
		}

		/// <summary>
		/// Only in Advanced mode, with trading possible, no pending trade or quote request, no
		/// enable already held or requested, undelayed and unmodified prices, a quick-trade price
		/// on at least one side and no validation error.
		/// </summary>
		public virtual bool CanEnableQuickTrade
		{
			get
			{
				bool result =
					TradeMode == TradeMode.Advanced &&
					CanTrade && !IsTradePending && EnableBeforeQuickTrade && !IsQuoteRequested &&
					!IsQuickTradeManuallyEnabled && !IsEnableQuickTradeRequested &&
					!DelayedPrices && !ModifiedPrices
					&& (HasQuickTradePrice(BuySellType.Buy) || HasQuickTradePrice(BuySellType.Sell))
					&& ValidationResult.Status != ValidationStatus.Error;
				return result;
			}
		}

		/// <summary>
		/// With a delay and a timer the enable is only requested and becomes active when
		/// UpdateDirectTradeState sees the delay pass; otherwise it takes effect at once.
		/// </summary>
		public virtual bool EnableQuickTrade()
		{
			if (!CanEnableQuickTrade)
				return false;

			if (ShowPreTradeDisclaimerBeforeTrade)
			{
				var isDisclimerAccepted = OnShowPreTradeDisclaimer(ValidationResult.PreTradeDisclaimers);
				if (isDisclimerAccepted != OrderApprovalResult.OK)
					return false;
			}

			// Reading Timer here creates the timer on first use, so the promotion can run.
			if (_directTradableDelay > 0 && Timer != null)
				IsEnableQuickTradeRequested = true;
			else
				IsQuickTradeManuallyEnabled = true;
			OnTradeStateUpdated();
			return true;
		}

		/// <summary>
		/// Something must be held or requested to cancel.
		/// </summary>
		public virtual bool CanCancelEnableQuickTrade
		{
			get
			{
				bool result = EnableBeforeQuickTrade && (IsQuickTradeManuallyEnabled || IsEnableQuickTradeRequested);
				return result;
			}
		}

		/// <summary>
		/// Setters of slippage values call this before storing a change, so editing them revokes
		/// the enable.
		/// </summary>
		public virtual bool CancelEnableQuickTrade()
		{
			if (!CanCancelEnableQuickTrade)
				return false;
			IsEnableQuickTradeRequested = false;
			IsQuickTradeManuallyEnabled = false;
			OnTradeStateUpdated();
			return true;
		}

		/// <summary>
		/// Enabling creates the timer so the enable can expire, replaces any pending request and
		/// stamps the enable tick; disabling clears the stamp.
		/// </summary>
		protected bool IsQuickTradeManuallyEnabled
		{
			get { return _isQuickTradeManuallyEnabled; }

			set
			{
				if (value != _isQuickTradeManuallyEnabled)
				{
					_isQuickTradeManuallyEnabled = value;
					if (_isQuickTradeManuallyEnabled)
					{
						EnsureCreateTimer();
						IsEnableQuickTradeRequested = false;
						_lastQuickTradeEnableTime = TimerHelper.TickCount;
					}
					else
					{
						_lastQuickTradeEnableTime = 0;
					}
				}
			}
		}

		/// <summary>
		/// The stamp is what UpdateDirectTradeState measures the promotion delay from.
		/// </summary>
		protected bool IsEnableQuickTradeRequested
		{
			get { return _isEnableQuickTradeRequested; }

			set
			{
				if (value != _isEnableQuickTradeRequested)
				{
					_isEnableQuickTradeRequested = value;
					if (_isEnableQuickTradeRequested)
					{
						_lastEnableQuickTradeRequestTime = TimerHelper.TickCount;
					}
					else
					{
						_lastEnableQuickTradeRequestTime = 0;
					}
				}
			}
		}

		/// <summary>
		/// Pre-trade disclaimers force the enable step even when the safety flag is off.
		/// </summary>
		protected bool EnableBeforeQuickTrade
		{
			get { return (TradingSafetySettings & TradingSafetyFlags.EnableBeforeQuickTrade) != 0 || ShowPreTradeDisclaimerBeforeTrade; }
		}

		/// <summary>
		/// With disclaimers every trade needs enabling; otherwise only market and max slippage
		/// quick trades, and only if quick trades require it.
		/// </summary>
		protected bool EnableBefore(AdvancedTradeType trade)
		{
			if (ShowPreTradeDisclaimerBeforeTrade)
				return true;

			return (trade == AdvancedTradeType.BuyMarket || trade == AdvancedTradeType.SellMarket ||
					trade == AdvancedTradeType.BuyMaxSlippage || trade == AdvancedTradeType.SellMaxSlippage)
				   && EnableBeforeQuickTrade;
		}

		/// <summary>
		/// Only in Orders mode, with trading possible, no pending trade, the enable step required
		/// and not yet held or requested, valid trade data, no validation error, and not an
		/// all-or-none order on a one-sided price.
		/// </summary>
		public virtual bool CanEnableOrder
		{
			get
			{
				bool result =
					TradeMode == TradeMode.Orders &&
					CanTrade && !IsTradePending &&
					EnableBeforeOrder && !IsOrderManuallyEnabled &&
					!IsEnableOrderRequested && IsTradeDataValid &&
					!(OrderDuration.Duration == DurationType.AllOrNone &&
					GetPriceType(OrderMarketSide) == PriceType.OneSided) &&
                    ValidationResult.Status != ValidationStatus.Error;
				return result;
			}
		}

		/// <summary>
		/// Same two-step path as EnableQuickTrade, using the order enable fields and
		/// UpdateOrderTradeState.
		/// </summary>
		public virtual bool EnableOrder()
		{
			if (!CanEnableOrder)
				return false;

			if (ShowPreTradeDisclaimerBeforeTrade)
			{
				var isDisclimerAccepted = OnShowPreTradeDisclaimer(ValidationResult.PreTradeDisclaimers);
				if (isDisclimerAccepted != OrderApprovalResult.OK)
					return false;
			}

			if (_directTradableDelay > 0 && Timer != null)
				IsEnableOrderRequested = true;
			else
				IsOrderManuallyEnabled = true;
			OnTradeStateUpdated();
			return true;
		}

		public virtual bool CanCancelEnableOrder
		{
			get
			{
				bool result = EnableBeforeOrder && (IsOrderManuallyEnabled || IsEnableOrderRequested);
				return result;
			}
		}

		/// <summary>
		/// Called by every order-field setter before storing a change, so editing the order revokes
		/// an enable or request.
		/// </summary>
		public virtual bool CancelEnableOrder()
		{
			if (!CanCancelEnableOrder)
				return false;
			IsEnableOrderRequested = false;
			IsOrderManuallyEnabled = false;
			OnTradeStateUpdated();
			return true;
		}

		/// <summary>
		/// Enabling creates the timer so the enable can expire, replaces any pending request and
		/// stamps the enable tick.
		/// </summary>
		protected bool IsOrderManuallyEnabled
		{
			get { return _isOrderManuallyEnabled; }

			set
			{
				if (value != _isOrderManuallyEnabled)
				{
					_isOrderManuallyEnabled = value;
					if (_isOrderManuallyEnabled)
					{
						EnsureCreateTimer();
						IsEnableOrderRequested = false;
						_lastOrderEnableTime = TimerHelper.TickCount;
					}
					else
					{
						_lastOrderEnableTime = 0;
					}
				}
			}
		}

		protected bool IsEnableOrderRequested
		{
			get { return _isEnableOrderRequested; }

			set
			{
				if (value != _isEnableOrderRequested)
				{
					_isEnableOrderRequested = value;
					if (_isEnableOrderRequested)
					{
						_lastEnableOrderRequestTime = TimerHelper.TickCount;
					}
					else
					{
						_lastEnableOrderRequestTime = 0;
					}
				}
			}
		}

		/// <summary>
		/// Public counterpart of EnableBeforeQuickTrade for orders; disclaimers force it on as
		/// well.
		/// </summary>
		public bool EnableBeforeOrder
		{
			get { return (TradingSafetySettings & TradingSafetyFlags.EnableBeforeOrder) != 0 || ShowPreTradeDisclaimerBeforeTrade; }
		}

		/// <summary>
		/// Any pre-trade disclaimer in the current validation result requires showing it and
		/// enabling before trading.
		/// </summary>
		protected virtual bool ShowPreTradeDisclaimerBeforeTrade
		{
			get
			{
				return ValidationResult.PreTradeDisclaimers.Count > 0;
			}
		}

		/// <summary>
		/// Starting a pending trade drops both manual enables, so the next trade needs a new
		/// enable.
		/// </summary>
		public virtual bool IsTradePending
		{
			get { return _tradePending; }

			protected set
			{
				if (value != _tradePending)
				{
					_tradePending = value;
					if (value)
					{
						IsQuickTradeManuallyEnabled = false;
						IsOrderManuallyEnabled = false;
					}
					OnPropertyChanged(PropertyNameIsTradePending);
				}
			}
		}

		/// <summary>
		/// The base supports no direct trades; subclasses override these.
		/// </summary>
		public virtual bool SupportsDirectTrade(BuySellType buySell)
		{
			return false;
		}

		public virtual bool CanDirectTrade(BuySellType buySell)
		{
			return false;
		}

		/// <summary>
		/// Without a key, direct trades cannot be allocated. For Both, only the ticket's own side
		/// can be allocated directly.
		/// </summary>
		protected virtual bool CanAllocateDirectTrade(BuySellType buySell)
		{
			if (AllocationKey == null)
				return false;
			switch (AllocationKey.Status)
			{
				case AllocationKeyStatus.Inherit:
				case AllocationKeyStatus.PrimarySide:
					return true;
				case AllocationKeyStatus.Oversubscribed:
				case AllocationKeyStatus.Undersubscribed:
					return false;
				case AllocationKeyStatus.Both:
					return BuySell == buySell;
			}
			return false;
		}

		/// <summary>
		/// Cleared by the next spot quote after a direct trade.
		/// </summary>
		protected bool AwaitingPriceUpdateAfterTrade
		{
			get { return _awaitingPriceUpdateAfterTrade; }
		}

		/// <summary>
		/// Gets value whether the current prices are valid for trade on the given side
		/// </summary>
		/// <param name="buySell">buy or sell advanced trade</param>
		/// <returns>true if valid; otherwise false</returns>
		public virtual bool IsPriceValidForTrade(BuySellType buySell)
		{
			// Buy checks the advanced buy price and Sell the sell price; any other side checks 0.
			// The third argument is true when closing a position or when
			// TradeValidator.MatchesExposure holds for the net position.
			double price = 0;
			if (buySell == BuySellType.Buy)
				price = AdvancedTradeBuyPrice;
			else if (buySell == BuySellType.Sell)
				price = AdvancedTradeSellPrice;
			return PriceHelper.IsValidPriceValueForInstrument(
				price, Instrument,
				(ClosePositionId != 0 || TradeValidator.MatchesExposure(NetPosition, AccountObject, Amount, buySell)));
		}

		/// <summary>
		/// Orders mode checks the price the order would trade at; modes other than Advanced and
		/// Orders are never valid.
		/// </summary>
		public virtual bool AreCurrentPricesValidForTrade
		{
			get
			{
				bool result;
				if (TradeMode == TradeMode.Advanced)
				{
					result = ArePricesValidForTrade;
				}
				else if (TradeMode == TradeMode.Orders)
				{
					result = PriceHelper.IsValidPriceValueForInstrument(MarketOrOrderPrice, Instrument);
				}
				else
				{
					result = false;
				}
				return result;
			}
		}

		/// <summary>
		/// Margin checks use the same rule as Advanced trading, whatever the mode.
		/// </summary>
		public virtual bool AreCurrentPricesValidForMargin
		{
			get
			{
				return ArePricesValidForTrade;
			}
		}

		/// <summary>
		/// Without zero or negative prices: false if either side is negative, true if either side
		/// is positive, false when both are 0. For example buy 0 and sell 1.5 give true.
		/// </summary>
		public virtual bool ArePricesValidForTrade
		{
			get
			{
				// For instruments that trade at zero or negative prices, any pair whose sum is not
				// NaN is valid.
				if (Instrument != null && Instrument.CanTradeZeroAndNegativePrices)
					return !Double.IsNaN(AdvancedTradeBuyPrice + AdvancedTradeSellPrice);
				bool result;
				if (AdvancedTradeBuyPrice < 0 || AdvancedTradeSellPrice < 0)
				{
					result = false;
				}
				else if (AdvancedTradeBuyPrice > 0 || AdvancedTradeSellPrice > 0)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}
		}

		/// <summary>
		/// Maps each trade type to its side and reuses IsPriceValidForTrade; unknown types check a
		/// price of 0.
		/// </summary>
		protected virtual bool IsPriceValidForAdvancedTradeOrder(AdvancedTradeType trade)
		{
			BuySellType buySell;
			switch (trade)
			{
				case AdvancedTradeType.BuyOffer:
				case AdvancedTradeType.JoinOffer:
				case AdvancedTradeType.BuyMarket:
				case AdvancedTradeType.BuyMaxSlippage:
					buySell = BuySellType.Buy;
					break;
				case AdvancedTradeType.JoinBid:
				case AdvancedTradeType.SellBid:
				case AdvancedTradeType.SellMarket:
				case AdvancedTradeType.SellMaxSlippage:
					buySell = BuySellType.Sell;
					break;
				default:
					buySell = BuySellType.None;
					break;
			}
			return IsPriceValidForTrade(buySell);
		}

		/// <summary>
		/// Request direct trade on the given side.
		/// </summary>
		/// <param name="buySell">Buy or sell trade.</param>
		/// <returns>true if trade request was sent, otherwise false.</returns>
		public virtual bool RequestDirectTrade(BuySellType buySell)
		{
			// A successful request marks the trade pending; unless a quote was requested, the
			// ticket also waits for the next price update.
			if (!CanDirectTrade(buySell))
				return false;
			bool result = DoRequestDirectTrade(buySell);
			// A failed request clears the pending flag, though it was not necessarily set before.
			IsTradePending = result;
			if (result && !IsQuoteRequested)
			{
				_awaitingPriceUpdateAfterTrade = true;
			}
			OnTradeDataUpdated();
			OnTradeStateUpdated();
			return result;
		}

		protected virtual bool DoRequestDirectTrade(BuySellType buySell)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Outside Advanced mode there is no quick trade; inside, max slippage use picks the limit
		/// variants.
		/// </summary>
		public virtual AdvancedTradeType CurrentQuickTrade(BuySellType buySell)
		{
			if (TradeMode != TradeMode.Advanced)
				return AdvancedTradeType.None;
			return buySell == BuySellType.Buy
					   ? (UseMaxSlippage ? AdvancedTradeType.BuyMaxSlippage : AdvancedTradeType.BuyMarket)
					   : (UseMaxSlippage ? AdvancedTradeType.SellMaxSlippage : AdvancedTradeType.SellMarket);
		}

		/// <summary>
		/// Either path qualifies; RequestQuickTrade decides which one is used.
		/// </summary>
		public virtual bool CanQuickTrade(BuySellType buySell)
		{
			return CanDirectTrade(buySell) || CanAdvancedOrderTrade(CurrentQuickTrade(buySell));
		}

		/// <summary>
		/// With both sides tradable the trade goes direct; otherwise it becomes an advanced order
		/// of the current quick trade type.
		/// </summary>
		public virtual bool RequestQuickTrade(BuySellType buySell)
		{
			if (!CanQuickTrade(buySell))
				return false;
			bool result;
			// The check is on both sides, even though only one side is traded.
			if (HasTradablePrices)
			{
				result = RequestDirectTrade(buySell);
			}
			else
			{
				result = RequestAdvancedOrderTrade(CurrentQuickTrade(buySell));
			}
			return result;
		}

		/// <summary>
		/// The base allows no advanced order trades; subclasses override it.
		/// </summary>
		public virtual bool CanAdvancedOrderTrade(AdvancedTradeType trade)
		{
			return false;
		}

		/// <summary>
		/// Unlike direct trades, a key marked Both cannot be allocated for order trades.
		/// </summary>
		public virtual bool CanAllocateOrderTrade()
		{
			if (AllocationKey == null)
				return false;
			switch (AllocationKey.Status)
			{
				case AllocationKeyStatus.Inherit:
				case AllocationKeyStatus.PrimarySide:
					return true;
				case AllocationKeyStatus.Oversubscribed:
					return false;
				case AllocationKeyStatus.Undersubscribed:
					return false;
				case AllocationKeyStatus.Both:
					return false;
			}
			return false;
		}

		/// <summary>
		/// Join, bid/offer and max slippage trades become limit orders; plain market trades become
		/// market orders.
		/// </summary>
		protected OrderType GetAdvancedTradeOrderType(AdvancedTradeType trade)
		{
			OrderType result;
			switch (trade)
			{
				case AdvancedTradeType.BuyOffer:
				case AdvancedTradeType.JoinBid:
				case AdvancedTradeType.SellBid:
				case AdvancedTradeType.JoinOffer:
				case AdvancedTradeType.BuyMaxSlippage:
				case AdvancedTradeType.SellMaxSlippage:
					result = OrderType.Limit;
					break;
				case AdvancedTradeType.BuyMarket:
				case AdvancedTradeType.SellMarket:
					result = OrderType.Market;
					break;
				case AdvancedTradeType.None:
					result = OrderType.None;
					break;
				default:
					result = OrderType.None;
					break;
			}
			return result;
		}


		/// <summary>
		/// The base returns empty parameters; subclasses build them from the ticket and the trade
		/// type.
		/// </summary>
		public virtual OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade)
		{
			return new OrderParameters();
		}

		/// <summary>
		/// Builds the order, allocation and entry info, then asks for approval. OK sends the order
		/// here, Done means the approval helper already sent it, and Pending or Cancel return
		/// false.
		/// </summary>
		public virtual bool RequestAdvancedOrderTrade(AdvancedTradeType trade)
		{
			if (!CanAdvancedOrderTrade(trade))
				return false;
			// Join trades are flagged so the subclass can treat them as joining a price level.
			bool joinRequest = (trade == AdvancedTradeType.JoinBid || trade == AdvancedTradeType.JoinOffer);
			OrderParameters orderParameters = GetAdvancedOrderTradeOrderParameters(trade);
			AllocationParameters allocationParameters = GetAllocationParameters();
			RelatedOrderInfo entryOrderInfo = _relatedPosition != null
			                                  	? new RelatedOrderInfo(_relatedPosition.Amount, 0, 0, RelatedOrderStatus.None)
			                                  	: null;

			bool result = false;
			// Advanced mode marks the request as coming from a trade ticket.
			OrderApprovalResult approvalResult = OnApproveOrderTrade(orderParameters, allocationParameters, entryOrderInfo,
			                                                         joinRequest, TradeMode == TradeMode.Advanced, trade);
			if (approvalResult == OrderApprovalResult.OK)
			{
				result = DoRequestPlaceOrChangeOrder(orderParameters, allocationParameters, joinRequest, TradeMode == TradeMode.Advanced);
			}
			else if (approvalResult == OrderApprovalResult.Done)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Used by ApprovalHelper after approval, so it checks the trade again but skips the
		/// approval step.
		/// </summary>
		private bool RequestAdvancedOrderTrade(OrderParameters orderParameters, AllocationParameters allocationParameters, AdvancedTradeType trade, bool tradeTicketRequest)
		{
			if (!CanAdvancedOrderTrade(trade))
				return false;
			bool joinRequest = (trade == AdvancedTradeType.JoinBid || trade == AdvancedTradeType.JoinOffer);
			return DoRequestPlaceOrChangeOrder(orderParameters, allocationParameters, joinRequest, tradeTicketRequest);
		}

		/// <summary>
		/// Needs trading possible, Orders mode, valid trade data, no pending trade, an enable when
		/// required (unless bypassed), and not an all-or-none order on a one-sided price;
		/// validation errors are not checked here.
		/// </summary>
		public virtual bool CanPlaceOrderInRelatedToPositionMode
		{
			get
			{
				bool result = CanTrade
				              && TradeMode == TradeMode.Orders
				              && IsTradeDataValid
				              && !IsTradePending
				              && (IsOrderManuallyEnabled || !EnableBeforeOrder || WorkingBypassesEnableBeforeOrder)
				              && !(OrderDuration.Duration == DurationType.AllOrNone &&
				                   GetPriceType(OrderMarketSide) == PriceType.OneSided);
				return result;
			}
		}

		/// <summary>
		/// Gets a value whether user can place orders.
		/// </summary>
		/// <seealso cref="CanPlaceOrderInRelatedToPositionMode"/>
		public virtual bool CanPlaceOrder
		{
			// Adds the validation status to CanPlaceOrderInRelatedToPositionMode.
			get
			{
				bool result = CanPlaceOrderInRelatedToPositionMode && ValidationResult.Status != ValidationStatus.Error;
				return result;
			}
		}

		/// <summary>
		/// PriceHelper may adjust the parameters for the order type (order ID 0 for a new order);
		/// if it fails, nothing is sent.
		/// </summary>
		public virtual bool RequestPlaceOrder()
		{
			if (!CanPlaceOrder)
				return false;

			OrderParameters op;
			if (!PriceHelper.AdjustOrderParametersForTrade(Instrument, OrderType, GetOrderParameters(), 0, out op))
				return false;

			RelatedOrderInfo relatedOrderInfo = _relatedPosition != null ? new RelatedOrderInfo(_relatedPosition.Amount, 0, 0, RelatedOrderStatus.None) : null;
			return RequestPlaceOrChangeOrder(op, false, false, relatedOrderInfo, null);
		}

		/// <summary>
		/// Requests placing a new order or changing an existing one.
		/// </summary>
		public virtual bool RequestPlaceOrChangeOrder(OrderParameters orderParameters, bool joinRequest, bool tradeTicketRequest, RelatedOrderInfo entryOrderInfo, OrderInfo originalOrder)
		{
			// Validates the parameters as given, then asks for approval; only an OK result sends
			// the order from here.
			if (!CanPlaceOrChangeOrder(orderParameters, entryOrderInfo, originalOrder))
				return false;

			AllocationParameters allocationParameters = GetAllocationParameters();

			bool result = false;
			OrderApprovalResult approvalResult = OnApproveOrderTrade(orderParameters, allocationParameters, entryOrderInfo,
			                                                         joinRequest, tradeTicketRequest, AdvancedTradeType.None);
			if (approvalResult == OrderApprovalResult.OK)
			{
				// Slippage reference prices are filled from the market after approval, just before
				// sending, unless already set.
				if (double.IsNaN(orderParameters.BidPriceUsedForMaxSlippage))
				{
					orderParameters.BidPriceUsedForMaxSlippage = MarketBidPrice;
				}

				if (double.IsNaN(orderParameters.AskPriceUsedForMaxSlippage))
				{
					orderParameters.AskPriceUsedForMaxSlippage = MarketAskPrice;
				}

				result = DoRequestPlaceOrChangeOrder(orderParameters, allocationParameters, joinRequest, tradeTicketRequest);
			}
			else if (approvalResult == OrderApprovalResult.Done)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Changing an order has the same preconditions as placing one.
		/// </summary>
		public virtual bool CanChangeOrder
		{
			get { return CanPlaceOrder; }
		}

		/// <summary>
		/// Needs an original order with a positive ID; otherwise false is returned without sending
		/// anything.
		/// </summary>
		public virtual bool RequestChangeOrder(OrderInfo originalOrder)
		{
			if (!CanChangeOrder)
				return false;
			bool result = false;
			if (originalOrder != null && originalOrder.OrderId > 0)
			{
				OrderParameters op;
				if (!PriceHelper.AdjustOrderParametersForTrade(Instrument, OrderType, GetOrderParameters(), originalOrder.OrderId, out op))
					return false;

				result = RequestPlaceOrChangeOrder(op, false, false, null, originalOrder);
			}
			return result;
		}

		/// <summary>
		/// The base sends nothing; subclasses override this and the other Do... methods.
		/// </summary>
		protected virtual bool DoRequestPlaceOrChangeOrder(OrderParameters orderParameters, AllocationParameters allocationParameters, bool joinRequest, bool tradeTicketRequest)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Used by ApprovalHelper after approval; revalidates but sends without another approval
		/// step.
		/// </summary>
		private bool RequestPlaceOrChangeOrder(OrderParameters orderParameters, AllocationParameters allocationParameters, RelatedOrderInfo entryOrderInfo, bool tradeTicketRequest)
		{
			if (!CanPlaceOrChangeOrder(orderParameters, entryOrderInfo))
				return false;
			return DoRequestPlaceOrChangeOrder(orderParameters, allocationParameters, false, tradeTicketRequest);
		}

		/// <summary>
		/// Cancelling needs the order-mode preconditions but ignores validation errors on the
		/// ticket.
		/// </summary>
		public virtual bool CanCancelOrder
		{
			get
			{
				bool result = CanPlaceOrderInRelatedToPositionMode;
				return result;
			}
		}

		/// <summary>
		/// Non-positive IDs are ignored; a sent request raises the trade state event.
		/// </summary>
		public virtual bool RequestCancelOrder(int orderId)
		{
			if (!CanCancelOrder)
				return false;
			bool result = false;
			if (orderId > 0)
			{
				result = DoRequestCancelOrder(Account, orderId);
				OnTradeStateUpdated();
			}
			return result;
		}

		protected virtual bool DoRequestCancelOrder(string account, int orderId)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Validates the given parameters rather than the ticket, then combines the result with the
		/// trading preconditions.
		/// </summary>
		protected virtual bool CanPlaceOrChangeOrder(OrderParameters orderParameters, RelatedOrderInfo entryOrderInfo, OrderInfo originalOrder = null)
		{
			// Fixed options are used here instead of CreateDefaultOrderValidationOptions, so the
			// trailing stop mode and position flag of the ticket are not applied.
			OrderValidationOptions options = OrderValidationOptions.MarketPrices | OrderValidationOptions.CurrentTradeData | OrderValidationOptions.AllowUnroundedOrderPrice;
			if (AllowMarketOrdersOnZeroPricesAndNoMarket)
				options |= OrderValidationOptions.AllowMarketOrdersOnZeroPricesAndNoMarket;
			ValidationResult result = new ValidationResult();
			ValidateOrder(orderParameters, options, result, entryOrderInfo, originalOrder);
			bool isValid = CanTrade && IsTradeDataValid
			               && !IsTradePending
			               && (IsOrderManuallyEnabled || !EnableBeforeOrder || WorkingBypassesEnableBeforeOrder)
			               && !(orderParameters.OrderDuration.Duration == DurationType.AllOrNone
			                    && GetPriceType(PriceHelper.GetMarketSide(orderParameters.BuySell, orderParameters.OrderType, Instrument?.Type ?? InstrumentTypes.None)) == PriceType.OneSided)
			               && result.Status != ValidationStatus.Error;
			return isValid;
		}

		#endregion

		#region Misc properties

		/// <summary>
		/// Equal only when both are null, or when == holds and both related order IDs match, so a
		/// change in related orders counts as a change.
		/// </summary>
		private static bool AreEqual(PositionInfo a, PositionInfo b)
		{
			return (a == null && b == null) || (a != null && a == b && a.RelatedOrderId == b.RelatedOrderId && a.SecondRelatedOrderId == b.SecondRelatedOrderId);
		}

		/// <summary>
		/// Null without an instrument; netting subscriptions and matching use this contract.
		/// </summary>
		public virtual InstrumentContract GetInstrumentContract()
		{
			if (Instrument == null)
				return null;
			return new InstrumentContract(Instrument, null);
		}

		#endregion

		/// <summary>
		/// Forces trade data and trade state update notifications.
		/// </summary>
		public void PriceColorSettingsChanged()
		{
			OnTradeDataUpdated();
			OnTradeStateUpdated();
		}

		/// <summary>
		/// Saves disclaimer settings after each new trade.
		/// </summary>
		/// <param name="e">Instance containing the event data.</param>
		private void RegisterTradeWithThePreTradeDisclaimers(TradeActionCompletedEventArgs e)
		{
			// Only disclaimers already signed off are marked as traded; the event data itself is
			// not read.
			if (!ShowPreTradeDisclaimerBeforeTrade)
				return;
			if (ValidationResult.PreTradeDisclaimers == null)
				return;

			foreach (var disclaimer in ValidationResult.PreTradeDisclaimers)
			{
				if (disclaimer.SignedOff)
				{
					disclaimer.ClientTradedAfterSigningOff();
				}
			}
		}

		/// <summary>
		/// Called by subclasses after a trade or an order placement; both feed the same disclaimer
		/// bookkeeping.
		/// </summary>
		protected void OnTradeExecuted(TradeActionCompletedEventArgs e)
		{
			RegisterTradeWithThePreTradeDisclaimers(e);
		}

		protected void OnOrderPlacedOrChange(TradeActionCompletedEventArgs e)
		{
			RegisterTradeWithThePreTradeDisclaimers(e);
		}

		public void PreTradedeDisclaimersChanged()
		{
			// perform revalidation to clear validation info objects linked to PreTradeDisclaimer (which links to client product area objects).
			_validator = null;
			// The validator is dropped so the next validation builds a new one through
			// CreateValidator.
			PerformActions(Actions.Validate | Actions.RaiseTradeStateUpdated);
		}
		/// <summary>
		/// Data for another instrument or account clears NetPosition; matching data without a
		/// position means flat (Zero); otherwise the reported position is taken.
		/// </summary>
		private void NetPositionAlerter_SomethingChanged(object sender, InstrumentAlerterEventArgs<NetPositionDetails, InstrumentContract> e)
		{
			if (e.Instrument == null || Instrument == null || !Netting.NetPositionAlerter.NetPositionMatches(e.Data ?? new NetPositionDetails(e.Instrument, Account, NetPosition.Zero), GetInstrumentContract(), Account))
			{
				NetPosition = null;
			}
			else if (e.Data == null || e.Data.NetPosition == null)
			{
				NetPosition = NetPosition.Zero;
			}
			else
			{
				NetPosition = e.Data.NetPosition;
			}
		}

		/// <summary>
		/// Netting errors reach the user through the same deferred message path as other user
		/// messages.
		/// </summary>
		private void NetPositionAlerter_UserError(object sender, ErrorMessageEventArgs e)
		{
			OnUserMessage(e.Message, MessageType.Error);
		}

		#endregion

		#region AmountInfo class

		/// <summary>
		/// Keeps Amount and AmountValue consistent with the owner's instrument and prices; its
		/// change and validation events route back to the owner.
		/// </summary>
		internal class AmountInfo : AmountInfoBase, IDisposable
		{
			/// <summary>
			/// Subscribes to the owner's events in the constructor; Dispose detaches them and drops
			/// the owner.
			/// </summary>
			internal AmountInfo(TradeLogic tradeLogic) : base(tradeLogic)
			{
				TradeLogic.PropertyChanged += TradeLogic_PropertyChanged;
				TradeLogic.TradeDataUpdated += TradeLogic_TradeDataUpdated;
			}

			/// <summary>
			/// Disposing twice does nothing the second time, since TradeLogic is null then.
			/// </summary>
			public void Dispose()
			{
				if (TradeLogic != null)
				{
					TradeLogic.PropertyChanged -= TradeLogic_PropertyChanged;
					TradeLogic.TradeDataUpdated -= TradeLogic_TradeDataUpdated;
					TradeLogic = null;
				}
			}

			/// <summary>
			/// AmountInfo's own init scope maps onto the owner's change batch, so its updates join
			/// the same flush.
			/// </summary>
			protected override void BeginInit()
			{
				TradeLogic.BeginChanges();
			}

			protected override void EndInit()
			{
				TradeLogic.EndChanges();
			}

			/// <summary>
			/// Only instrument changes trigger an update; the base class decides which of the two
			/// values to recompute.
			/// </summary>
			private void TradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				string propertyName = e.PropertyName;
				if (propertyName == PropertyNameInstrument)
				{
					bool updateAmountValue = ShouldUpdateAmountValue();
					bool updateAmount = ShouldUpdateAmount();
					UpdateAmountAndValue(updateAmountValue, updateAmount);
				}
			}

			/// <summary>
			/// Runs only with a valid base price, since conversion divides by it.
			/// </summary>
			private void TradeLogic_TradeDataUpdated(object sender, EventArgs e)
			{
				if (IsBasePriceValid)
				{
					// invalid price causes div by null errors in conversion.
					bool updateAmountValue = ShouldUpdateAmountValueOnPriceUpdate();
					bool updateAmount = ShouldUpdateAmountOnPriceUpdate();
					UpdateAmountAndValue(updateAmountValue, updateAmount);
				}
			}
		}

		#endregion

		#region AmountInfo event handlers

		/// <summary>
		/// Validation handlers throw from the DoValidate... methods to reject a value before
		/// AmountInfo stores it.
		/// </summary>
		private void AmountInfo_ValidatingAmount(object sender, AmountInfoValidateEventArgs<double> e)
		{
			DoValidateAmount(e.Value);
		}

		private void AmountInfo_ValidatingAmountValue(object sender, AmountInfoValidateEventArgs<double> e)
		{
			DoValidateAmountValue(e.Value);
		}

		private void AmountInfo_ValidatingAmountValueFormat(object sender, AmountInfoValidateEventArgs<AmountInputFormat> e)
		{
			DoValidateAmountInputFormat(e.Value);
		}

		/// <summary>
		/// Change handlers pass on whether AmountInfo wants the other amount values converted.
		/// </summary>
		private void AmountInfo_AmountChanged(object sender, AmountInfoValueChangedEventArgs<double> e)
		{
			OnAmountChanged(e.ConvertValues);
		}

		private void AmountInfo_AmountValueChanged(object sender, AmountInfoValueChangedEventArgs<double> e)
		{
			OnAmountValueChanged(e.ConvertValues);
		}

		private void AmountInfo_AmountValueFormatChanged(object sender, AmountInfoValueChangedEventArgs<AmountInputFormat> e)
		{
			OnAmountValueFormatChanged(e.ConvertValues);
		}

		private void AmountInfo_UserMessage(object sender, MessageEventArgs e)
		{
			OnUserMessage(e.Text, e.MessageType);
		}

		#endregion

		#region Fields

		/// <summary>
		/// Called when a trade feed message has arrived.
		/// </summary>
		/// <param name="sender">Sender of the update.</param>
		/// <param name="e">Event args containing trade feed data.</param>
		private void tradeObjectBase_TradeDataUpdated(object sender, TradeFeedUpdateEventArgs e)
		{
			// Invalid field data resets PriceDelay to NaN and LastUpdated to DateTime.MinValue;
			// the event is then forwarded unchanged to TradeFeedUpdate listeners.
			FeedData data;
			// refresh
			if (e.GetFieldData(TradeFeedField.PriceDelay, out data))
			{
				// Fields missing from the message leave the current values unchanged.
				PriceDelay = data.IsValid ? data.Value : double.NaN;
			}
			if (e.GetFieldData(TradeFeedField.LastUpdated, out data))
			{
				LastUpdated = data.IsValid ? data.ToDateTime(CultureInfo.InvariantCulture) : DateTime.MinValue;
			}
			TradeFeedUpdate.SafeInvoke(this, e);
		}

		#endregion

		#region Client information

		/// <summary>
		/// Re-reads the account object for the current ID; an unknown ID gives Account.None and
		/// clears a pre-allocation key through the AccountObject setter.
		/// </summary>
		private void ClientInformation_AccountsUpdated(object sender, EventArgs e)
		{
			if (!String.IsNullOrEmpty(Account))
			{
				AccountObject = ClientInformation.GetAccount(Account);
			}
		}

		/// <summary>
		/// Both allocation updates re-run the preferred key selection, which applies only with
		/// automatic selection on.
		/// </summary>
		private void ClientInformation_AllocationKeysUpdated(object sender, EventArgs e)
		{
			UpdatePreferredAllocationKey();
		}

		private void ClientInformation_AllocationRulesUpdated(object sender, EventArgs e)
		{
			UpdatePreferredAllocationKey();
		}

		#endregion
   }
}
