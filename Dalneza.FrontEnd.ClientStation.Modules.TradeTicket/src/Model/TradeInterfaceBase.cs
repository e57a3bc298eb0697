/*
 * Presents a trade ticket's state and actions by delegating almost every member to the ITradeLogic
 * held in TradeLogic, which a derived class must assign before calling Initialize. Initialize
 * checks its arguments, sets the logic's side and trade mode for the ticket type inside a
 * BeginInit/EndInit pair, and then leaves the logic suspended until ResumeTradeLogic is called.
 * Events from the logic reach the public events through protected virtual handlers, which pass
 * them to private raisers that use this object as the sender. The partial declarations add
 * capability flags and values that default to false, NaN, MinValue or null, plus amount-setting
 * helpers that wrap their writes in BeginChanges/EndChanges.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
	/// <summary>
	/// Base implementation for the ITradeInterface and IOrderTradeInterface.
	/// </summary>
	public abstract partial class TradeInterfaceBase : NotifyPropertyChangedBase, ISpotTradeInterface, IOrderTradeInterface, IAlgorithmicOrderTradeInterface
	{
		#region Events
		//===== Spot Events section ==========================================
		public abstract void RequestCancelOrder(string account, int orderId);

		/// <summary>
		/// Derived classes supply the order logic built over the given positions-and-orders cache.
		/// </summary>
		public abstract IOrderTradeLogic CreateOrderTradeLogic(IPositionsAndOrdersCache cache);

		public event EventHandler<TradeExecutedEventArgs> TradeExecuted;
		public event EventHandler<OrderCanceledEventArgs> OrderCancelled;
		public event EventHandler<OrderPlacedEventArgs> OrderPlaced;
		public event EventHandler TradeDataUpdated;
		public event EventHandler TradeStateUpdated;
		public event EventHandler<MessageEventArgs> UserMessage;
		public event EventHandler<ApproveOrderTradeEventArgs> ApproveOrderTrade;
		public event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;
		public event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdate;
		public event EventHandler ValidationResultChanged;
		//====================================================================

		#endregion

		#region Public section

		public virtual void Initialize(ITradeLogicFactory tradeLogicFactory, TradeInterfaceType tradeInterfaceType, IShell shell, IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronize)
		{
			// All four arguments are checked before any state is stored, so a failed check leaves
			// Shell, ServiceProvider and Synchronize as they were.
			if (shell == null)
				throw new ArgumentNullException("shell");
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			if (synchronize == null)
				throw new ArgumentNullException("synchronize");
			if (tradeLogicFactory == null)
				throw new ArgumentNullException("tradeLogicFactory");
			// Precondition: TradeLogic must already be assigned, through its protected setter,
			// before this base method runs, because Initialize only configures the logic and never
			// creates it.
			if (TradeLogic == null)
			{
				throw new ArgumentException("TradeLogic is null or unexpected type");
			}

			Shell = shell;
			ServiceProvider = serviceProvider;
			Synchronize = synchronize;

			// The finally block pairs EndInit with BeginInit even when an unsupported type throws,
			// so the logic never stays in init mode.
			try
			{
				TradeLogic.BeginInit();
				// Every supported type starts on the Buy side. For example, Order and
				// AlgorithmicOrder both use TradeMode.Order, but only Order also turns on market
				// depth, while SpotTrade and Option use TradeMode.Direct.
				switch (tradeInterfaceType)
				{
					case TradeInterfaceType.SpotTrade:
						TradeLogic.BuySell = BuySellType.Buy;
						TradeLogic.TradeMode = TradeMode.Direct;
						break;
					case TradeInterfaceType.Order:
						TradeLogic.BuySell = BuySellType.Buy;
						TradeLogic.TradeMode = TradeMode.Order;
						TradeLogic.EnableMarketDepth = true;
						break;
					case TradeInterfaceType.AlgorithmicOrder:
						TradeLogic.BuySell = BuySellType.Buy;
						TradeLogic.TradeMode = TradeMode.Order;
						break;
					case TradeInterfaceType.Option:
						TradeLogic.BuySell = BuySellType.Buy;
						TradeLogic.TradeMode = TradeMode.Direct;
						break;
					default:
						throw new ArgumentOutOfRangeException("tradeInterfaceType", "TradeInterfaceType not supported");
				}
			}
			finally
			{
				TradeLogic.EndInit();
			}

			// Reached only when no exception was thrown; the logic is left suspended, so a caller
			// must call ResumeTradeLogic before it runs.
			SuspendTradeLogic();
		}
		#endregion

		#region Protected section
		#region Properties
		/// <summary>
		/// Nearly every member below reads this without a null check, so using them before it is
		/// assigned throws NullReferenceException; SetAmount is the one member that returns early
		/// on null instead.
		/// </summary>
		public ITradeLogic TradeLogic { get; protected set; }
		public IOrderTradeLogic OrderTradeLogic { get; protected set; }
		#endregion
		#endregion

		#region Private section
		/// <summary>
		/// Each private raiser fires its matching public event through SafeInvoke, with this
		/// object, not the trade logic, as the sender.
		/// </summary>
		private void OnOrderCanceled(OrderCanceledEventArgs e)
		{
			OrderCancelled.SafeInvoke(this, e);
		}

		private void OnTradeExecuted(TradeExecutedEventArgs e)
		{
			TradeExecuted.SafeInvoke(this, e);
		}

		private void OnOrderPlaced(OrderPlacedEventArgs e)
		{
			OrderPlaced.SafeInvoke(this, e);
		}

		private void OnTradeDataUpdated(EventArgs e)
		{
			TradeDataUpdated.SafeInvoke(this, e);
		}

		private void OnTradeStateUpdated(EventArgs e)
		{
			TradeStateUpdated.SafeInvoke(this, e);
		}

		private void OnUserMessage(MessageEventArgs e)
		{
			UserMessage.SafeInvoke(this, e);
		}

		private void OnApproveOrderTrade(ApproveOrderTradeEventArgs e)
		{
			ApproveOrderTrade.SafeInvoke(this, e);
		}

		private void OnShowPreTradeDisclaimer(ShowPreTradeDisclaimerEventArgs e)
		{
			ShowPreTradeDisclaimer.SafeInvoke(this, e);
		}

		private void OnTradeFeedUpdate(TradeFeedUpdateEventArgs e)
		{
			TradeFeedUpdate.SafeInvoke(this, e);
		}

		private void OnTradeLogicValidationResultChanged(EventArgs e)
		{
			ValidationResultChanged.SafeInvoke(this, e);
		}

		/// <summary>
		/// Re-raises a property change from the trade logic under the same property name, so
		/// bindings on this object are notified about wrapper properties that share a name with the
		/// logic's properties.
		/// </summary>
		private void OnTradeLogicPropertyChanged(PropertyChangedEventArgs e)
		{
			OnPropertyChanged(e.PropertyName);
		}
		#endregion

		/// <summary>
		/// The protected virtual handlers have event-handler signatures and only forward to the
		/// private raisers. An override that does not call base stops the matching public event
		/// from firing.
		/// </summary>
		protected virtual void TradeObjectTradeExecuted(object sender, TradeExecutedEventArgs e)
		{
			OnTradeExecuted(e);
		}

		protected virtual void TradeObjectOrderCanceled(object sender, OrderCanceledEventArgs e)
		{
			OnOrderCanceled(e);
		}

		protected virtual void TradeObjectOrderPlaced(object sender, OrderPlacedEventArgs e)
		{
			OnOrderPlaced(e);
		}

		protected virtual void TradeLogicTradeDataUpdated(object sender, EventArgs e)
		{
			OnTradeDataUpdated(e);
		}

		protected virtual void TradeLogicTradeStateUpdated(object sender, EventArgs e)
		{
			OnTradeStateUpdated(e);
		}

		protected virtual void TradeLogicUserMessage(object sender, MessageEventArgs e)
		{
			OnUserMessage(e);
		}

		protected virtual void TradeLogicApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
		{
			OnApproveOrderTrade(e);
		}

		protected virtual void TradeLogicShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
		{
			OnShowPreTradeDisclaimer(e);
		}

		protected virtual void TradeLogicTradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
		{
			OnTradeFeedUpdate(e);
		}

		protected virtual void TradeLogicOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnTradeLogicPropertyChanged(e);
		}

		protected virtual void TradeLogicValidationResultChanged(object sender, EventArgs e)
		{
			OnTradeLogicValidationResultChanged(e);
		}

		/// <summary>
		/// Empty by default; derived classes override it to release what they hold.
		/// </summary>
		public virtual void Dispose()
		{

		}

		/// <summary>
		/// Reports the logic's own suspension flag, which Initialize leaves set through
		/// SuspendTradeLogic.
		/// </summary>
		public bool IsTradeLogicSuspended
		{
			get { return TradeLogic.IsSuspended; }
		}

		public void SuspendTradeLogic()
		{
			TradeLogic.Suspend();
		}

		public void ResumeTradeLogic()
		{
			TradeLogic.Resume();
		}

		public IValidationResult ValidationResult
		{
			get { return TradeLogic.ValidationResult; }
		}

		/// <summary>
		/// Set only by Initialize, which rejects null, so it is null only before Initialize;
		/// SetAmount handles that case separately.
		/// </summary>
		protected IShell Shell { get; private set; }
		protected IServiceProviderExt ServiceProvider { get; private set; }
		private ISynchronizeInvoke Synchronize { get; set; }
	}

	public abstract partial class TradeInterfaceBase
	{
		#region Properties
		public virtual bool SupportsExternalRelatedOrdersModule { get { return false; } }
		public virtual bool CanLaunchExternalRelatedOrders { get { return false; } }
		public virtual bool IsDirtyPrice { get { return false; } }

		public virtual Price DealerBid
		{
			get 
			{
				// When the bid is NotQuoted or Invalid, GetDealerBid is not called; a Price with a
				// NaN value is built that still carries the price type, so callers can tell why
				// there is no number.
				if (TradeLogic.DealerBidPriceType == PriceType.NotQuoted || TradeLogic.DealerBidPriceType == PriceType.Invalid)
					return new Price(double.NaN, TradeLogic.DealerBidPriceType, -1);
				return TradeLogic.GetDealerBid();			
			}
		}

		public virtual Price DealerAsk
		{
			get 
			{
				// Same rule as DealerBid, applied to the ask side.
				if (TradeLogic.DealerAskPriceType == PriceType.NotQuoted || TradeLogic.DealerAskPriceType == PriceType.Invalid)
					return new Price(double.NaN, TradeLogic.DealerAskPriceType, -1);
				return TradeLogic.GetDealerAsk();
			}
		}

        public virtual double MarketAskPrice { get { return TradeLogic.MarketAskPrice; } }

        public virtual double MarketBidPrice { get { return TradeLogic.MarketBidPrice; } }

		public virtual bool SupportsBoxedPrice { get { return false; } }
		public virtual double BoxedPrice { get { return double.NaN; } }
		/// <summary>
		/// True only when both the ask side and the bid side pass the logic's check; one valid side
		/// alone gives false.
		/// </summary>
		public virtual bool HasValidPrices { get { return TradeLogic.HasValidPrice(MarketSide.Ask) && TradeLogic.HasValidPrice(MarketSide.Bid); } }
		public virtual bool AreCurrentPricesValidForTrade { get { return TradeLogic.AreCurrentPricesValidForTrade; } }
		public virtual bool AreCurrentPricesValidForMargin { get { return TradeLogic.AreCurrentPricesValidForMargin; } }
        public virtual PriceMovement BidPriceMovement { get { return TradeLogic.BidPriceMovement; } }
		public virtual PriceMovement AskPriceMovement { get { return TradeLogic.AskPriceMovement; } }

		public virtual PriceAttributes PriceAttributes { get { return TradeLogic.PriceAttributes; } }

		public virtual bool IsPropertyChangeAllowed { get { return TradeLogic.IsPropertyChangeAllowed; } }

		public virtual bool IsTradingEnabled { get { return TradeLogic.IsTradingEnabled; } }

		public virtual double MaxAmount { get { return TradeLogic.MaxAmount; } }

		/// <summary>
		/// Not virtual, and the setter writes straight through, so a change here replaces the Buy
		/// side set by Initialize.
		/// </summary>
		public BuySellType BuySell
		{
			get { return TradeLogic.BuySell; }
			set { TradeLogic.BuySell = value; }
		}

		public virtual bool IsTradeDataValid { get { return TradeLogic.IsTradeDataValid; } }
		public virtual bool IsTradePending { get { return TradeLogic.IsTradePending; } }

		public virtual OrderDuration OrderDuration { get { return TradeLogic.OrderDuration; } }
		public virtual double PriceLevel2 { get { return TradeLogic.PriceLevel2; } }
		public virtual double TrailingStopPriceDistance { get { return TradeLogic.TrailingStopPriceDistance; } }
		public virtual double TrailingStopPriceChangeThreshold { get { return TradeLogic.TrailingStopPriceChangeThreshold; } }

		public OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade) { return TradeLogic.GetAdvancedOrderTradeOrderParameters(trade); }

		public virtual OrderType OrderType
		{
			get { return TradeLogic.OrderType; }
			set { TradeLogic.OrderType = value; }
		}

		public virtual OrderType[] SupportedOrderTypes { get { return TradeLogic.SupportedOrderTypes; } }

		public virtual void SetSupportedOrderTypesFilter(OrderType[] orderTypes)
		{
			TradeLogic.SetSupportedOrderTypesFilter(orderTypes);
		}

		public virtual double OrderPrice
		{
			get { return TradeLogic.OrderPrice; }
			set { TradeLogic.OrderPrice = value; }
		}

		public virtual double OrderNominalValue { get { return TradeLogic.OrderNominalValue; } }

		public virtual TradeValidationMarketData GetMarketData() { return TradeLogic.GetMarketData(); }

		public virtual bool EnableTradeFeed
		{
			get { return TradeLogic.EnableTradeFeed; }
			set { TradeLogic.EnableTradeFeed = value; }
		}

		public virtual Netting.NetPosition NetPosition { get { return TradeLogic.NetPosition; } }
        
		public virtual double NominalValueBuy { get { return TradeLogic.NominalValueBuy; } }
        
		public virtual double NominalValueSell { get { return TradeLogic.NominalValueSell; } }
        
		public virtual double CurrencyPerTickValue { get { return TradeLogic.CurrencyPerTickValue; } }
		
		public virtual MarketInfo BidInfo { get { return TradeLogic.BidInfo; } }
        
		public virtual MarketInfo AskInfo { get { return TradeLogic.AskInfo; } }

		public virtual bool SupportsDayHighBid { get { return false; } }
		public virtual bool SupportsDayLowAsk { get { return false; } }
		public virtual bool SupportsPercentChange { get { return false; } }
		public virtual bool SupportsLastTradingDate { get { return false; } }
		public virtual bool SupportsExpiryDate { get { return false; } }
		public virtual bool SupportsNoticeDate { get { return false; } }
		public virtual bool SupportsLotSize { get { return false; } }
		public virtual bool SupportsOpenInterest { get { return false; } }
		public virtual bool SupportsExerciseStyle { get { return false; } }
		public virtual bool SupportsSettlementStyle { get { return false; } }
		public virtual bool SupportsPositions { get { return true; } }
		/// <summary>
		/// False when no instrument is loaded; otherwise the instrument decides for the current
		/// trade subtype.
		/// </summary>
		public virtual bool SupportsOrders { get { return Instrument != null && Instrument.SupportsOrders(TradeSubType); } }
		public virtual bool SupportsContractSize { get { return false; } }
		public virtual bool SupportsUnderlyingInstrument { get { return false; } }

		/// <summary>
		/// Cost, interest and CFD price values default to NaN, matching the Supports flags below,
		/// which default to false, until a derived class overrides both.
		/// </summary>
		public virtual double CostBuy { get { return double.NaN; }	}
		public virtual double CostSell { get { return double.NaN; } }
		public virtual double CostIfFilled { get { return double.NaN; } }
		public virtual double SellInterest { get { return double.NaN; } }
		public virtual double BuyInterest { get { return double.NaN; } }
		public virtual double SellTradeBorrowingCost { get { return double.NaN; } }
		public virtual double OrderBorrowingCost { get { return double.NaN; } }
		public virtual double EstimatedCfdPrice { get { return double.NaN; } }
		public virtual bool InterestRatesValid { get { return false; } }
		public virtual bool BorrowingCostValid { get { return false; } }
		public virtual int OneDayInterestDecimals { get { return 0; } }
		public virtual bool SupportsValueDate { get { return false; } }
		public virtual bool SupportsSingleSpotCost { get { return false; } }
		public virtual bool SupportsInterest { get { return false; } }
		public virtual bool SupportsBorrowingCost { get { return false; } }
		public virtual bool SupportsCosts { get { return false; } }
		public virtual bool SupportsNominalValue { get { return false; } }
		public virtual bool SupportsEstimatedCfdPrice { get { return false; } }
		public virtual bool UseEstimatedCfdPrice { get { return false; } }
		public virtual bool SupportsDualNetPositionFormat { get { return false; } }

		/// <summary>
		/// DateTime.MinValue is the default meaning that no value date applies.
		/// </summary>
		public virtual DateTime ValueDate { get { return DateTime.MinValue; } }
		public virtual DateTime SpotValueDate { get { return DateTime.MinValue; } }

		public virtual DateTime MinForwardDate { get { return DateTime.MinValue; } }

		public virtual bool SupportsSwapBidAsk { get { return false; } }
        public virtual bool SupportsSpotBidAsk { get { return false; } }
		public virtual bool SupportsLastTraded { get { return false; } }

		public virtual bool SupportsRelatedOrders { get { return true; } }

        public virtual bool SupportsUnderlyingLegs { get { return false; } }
		#endregion

		/// <summary>
		/// BeginChanges and EndChanges are forwarded to the logic as a pair; SetAmount and
		/// TrySetAmount use the same pairing inside try/finally.
		/// </summary>
		public void BeginChanges()
		{
			TradeLogic.BeginChanges();
		}

		public void EndChanges()
		{
			TradeLogic.EndChanges();
		}

		#region Methods
		/// <summary>
		/// Option-related members return null or false unless an option ticket overrides them.
		/// </summary>
		public virtual InstrumentData OptionRootInstrument { get { return null; } }
		public virtual InstrumentData InitialSpecificOptionInstrument { get { return null; } }
		public virtual bool SupportsOpenCloseType { get { return false; } }
		#endregion

		#region Protected Methods
		public virtual bool NeedsDynamicRestore { get { return false; } }
		#endregion
	}

	public abstract partial class TradeInterfaceBase
	{
		#region Public properties

		/// <summary>
		/// The max slippage members below pass reads and writes straight through to the logic
		/// without any checks of their own.
		/// </summary>
		public virtual bool IsDmaPrice { get
		{
			return TradeLogic.IsDmaPrice;
		} }

		public virtual bool SupportsMaxSlippage
		{
			get
			{
				return TradeLogic.SupportsMaxSlippage;
			}
		}

		public virtual bool EnableMaxSlippage
		{
			get
			{
				return TradeLogic.EnableMaxSlippage;
			}
		}

		public virtual bool UseMaxSlippage
		{
			get
			{
				return TradeLogic.UseMaxSlippage;
			}
			set
			{
				TradeLogic.UseMaxSlippage = value;
			}
		}

		public virtual DistanceFormat MaxSlippageFormat
		{
			get
			{
				return TradeLogic.MaxSlippageFormat;
			}
			set
			{
				TradeLogic.MaxSlippageFormat = value;
			}
		}

		public virtual double MaxSlippageValue
		{
			get
			{
				return TradeLogic.MaxSlippageValue;
			}
			set
			{
				TradeLogic.MaxSlippageValue = value;
			}
		}

		public virtual double MaxSlippageAdvancedTradeSellPrice
		{
			get
			{
				return TradeLogic.MaxSlippageAdvancedTradeSellPrice;
			}
		}

		public virtual double MaxSlippageAdvancedTradeBuyPrice
		{
			get
			{
				return TradeLogic.MaxSlippageAdvancedTradeBuyPrice;
			}
		}

		/// <summary>
		/// The logic returns the slippage value expressed in the requested distance format.
		/// </summary>
		public virtual double GetMaxSlippageValue(DistanceFormat format)
		{
			return TradeLogic.GetMaxSlippageValue(format);
		}
		#endregion
	}

	public partial class TradeInterfaceBase
	{
		/// <summary>
		/// Unlike the other members of this partial, which return fixed defaults, the subtype comes
		/// from the logic; SupportsOrders also depends on it.
		/// </summary>
		public virtual TradeSubTypes TradeSubType {  get { return TradeLogic.TradeSubType; } }

		public virtual bool SupportsForwards { get { return false; } }
		public virtual bool IsForwardDateValidForInstrument() { return false; }

		public virtual double SpotBid { get { return double.NaN; } }
		public virtual double SpotAsk { get { return double.NaN; } }
		public virtual double SwapBid { get { return double.NaN; } }
		public virtual double SwapAsk { get { return double.NaN; } }

		/// <summary>
		/// Returns a one-element array holding ForwardDate.Empty, not an empty array, so consumers
		/// always get one selectable entry.
		/// </summary>
		public virtual ForwardDate[] SupportedForwardDates
		{
			get { return new[] { ForwardDate.Empty }; }
		}

		public virtual ForwardDate ForwardDate
		{
			get { return ForwardDate.Empty; }
		}

		/// <summary>
		/// A no-op by default; only forward-capable derived classes act on the date.
		/// </summary>
		public virtual void SetForwardDate(InstrumentData instrument, ForwardDate forwardDate)
		{
		}

		/// <summary>
		/// Null means no forward-tradeable instrument is available in the base class.
		/// </summary>
		public virtual InstrumentData GetInstrumentTradeableAsForwardIfPossible(InstrumentData instrument, ForwardDateType forexForward)
		{
			return null;
		}

		public virtual bool PriceBidVisible { get { return false; } }
		public virtual bool PriceAskVisible { get { return false; } }

		public virtual bool SupportsSpreadLabel { get { return false; } }
		/// <summary>
		/// Returns false, meaning no trade was requested, unless overridden.
		/// </summary>
		public virtual bool RequestTrade(BuySellType type) { return false; }
	}

	public partial class TradeInterfaceBase
	{
		#region Public properties

        /// <summary>
        /// Allocation and position build-up settings are stored on the logic; the Supports flags
        /// that follow default to false, whatever those values are.
        /// </summary>
        public virtual AllocationKeyInfo AllocationKey
		{
			get { return TradeLogic.AllocationKey; }
			set { TradeLogic.AllocationKey = value; }
		}

		public virtual bool AutoAllocationKeySelectionEnabled
		{
			get { return TradeLogic.AutoAllocationKeySelectionEnabled; }
			set { TradeLogic.AutoAllocationKeySelectionEnabled = value; }
		}

		public virtual bool ResetAllocationKeyAfterTrade
		{
			get { return TradeLogic.ResetAllocationKeyAfterTrade; }
			set { TradeLogic.ResetAllocationKeyAfterTrade = value; }
		}

		public virtual bool PositionBuildUp
		{
			get { return TradeLogic.PositionBuildUp; }
			set { TradeLogic.PositionBuildUp = value; }
		}

		public virtual bool SupportsAllocation { get { return false; } }
		public virtual bool SupportsPositionBuildUp { get { return false; } }
		public virtual bool SupportsMargin { get { return false; } }
		public virtual bool SupportsVolatilityAndGreeks { get { return false; } }

		#endregion
	}

	public partial class TradeInterfaceBase
	{
		#region Public properties

		public double Amount
		{
			get { return TradeLogic.Amount; }
		}

		/// <summary>
		/// AmountValue is read in the format given by AmountValueFormat; Amount is the logic's own
		/// amount figure.
		/// </summary>
		public double AmountValue
		{
			get { return TradeLogic.AmountValue; }
			set { TradeLogic.AmountValue = value; }
		}

		public AmountInputFormat AmountValueFormat
		{
			get { return TradeLogic.AmountValueFormat; }
			set { TradeLogic.AmountValueFormat = value; }
		}

		public AmountInputFormat[] SupportedAmountValueFormats
		{
			get { return TradeLogic.SupportedAmountValueFormats; }
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Conversion is done by the logic; the optional flag is passed through and defaults to
		/// false.
		/// </summary>
		public double ConvertAmount(double valueToConvert, AmountInputFormat from, AmountInputFormat to, bool canTradeZeroAndNegativePrices = false)
		{
			return TradeLogic.ConvertAmount(valueToConvert, from, to, canTradeZeroAndNegativePrices);
		}

		/// <summary>
		/// Replaces an invalid request with a default before writing it. A request is invalid when
		/// the value is negative or NaN, or when the logic does not support the format.
		/// </summary>
		public virtual void SetAmount(double amountValue, AmountInputFormat amountValueFormat)
		{
			if (TradeLogic == null)
				return;

			try
			{
				TradeLogic.BeginChanges();
				// Written as !(amountValue >= 0) so that NaN, for which every comparison is false,
				// counts as invalid along with negative values.
				if (!(amountValue >= 0) || !TradeLogic.IsSupportedAmountValueFormat(amountValueFormat))
				{
					// Without a Shell, that is before Initialize, the fallback is a plain Amount
					// of 0.
					if (Shell == null)
					{
						amountValueFormat = AmountInputFormat.Amount;
						amountValue = 0;
					}
					else
					{
						// The instrument's amount data, when present, supplies both the format and
						// its default amount, replacing the request.
						AmountData amountData = Shell.Instruments.GetAmountData(TradeLogic.Instrument);
						if (amountData != null)
						{
							amountValueFormat = amountData.AmountFormat;
							amountValue = amountData.GetDefaultAmount(amountValueFormat);
						}

						// Amount is always accepted; any other format must be neither None nor
						// unsupported by the logic. For example, if the amount data gives a format
						// the logic does not support, the code falls back to Amount and the
						// instrument's default amount from Shell.
						bool formatUsable = amountValueFormat == AmountInputFormat.Amount
							|| (amountValueFormat != AmountInputFormat.None && TradeLogic.IsSupportedAmountValueFormat(amountValueFormat));
						if (!formatUsable)
						{
							amountValueFormat = AmountInputFormat.Amount;
							amountValue = Shell.Instruments.GetDefaultAmount(TradeLogic.Instrument);
						}
					}
				}

				// Both values are written within the same BeginChanges/EndChanges pair.
				TradeLogic.AmountValue = amountValue;
				TradeLogic.AmountValueFormat = amountValueFormat;
			}
			catch (ArgumentException ex)
			{
				// An ArgumentException from the logic is not passed on; it is turned into an error
				// UserMessage event, and EndChanges still runs.
				OnUserMessage(new MessageEventArgs(ex.Message, MessageType.Error));
			}
			finally
			{
				TradeLogic.EndChanges();
			}
		}

		/// <summary>
		/// Returns true only when the amount differs and the logic's setter did not throw. An equal
		/// amount, for example setting 1000 when the amount is already 1000, returns false with no
		/// change. NaN never equals itself, so a NaN amount is always attempted.
		/// </summary>
		public virtual bool TrySetAmount(double amount)
		{
			bool success = false;
			if (TradeLogic.Amount != amount)
			{
				double oldAmount = TradeLogic.Amount;
				try
				{
					TradeLogic.BeginChanges();
					TradeLogic.Amount = amount;
					success = true;
				}
				catch (ArgumentException)
				{
					// If the setter throws ArgumentException, the earlier amount is written back
					// inside the same change block, and false is returned.
					TradeLogic.Amount = oldAmount;
				}
				finally
				{
					TradeLogic.EndChanges();
				}
			}
			return success;
		}

		/// <summary>
		/// Null means no contract parameters in the base class.
		/// </summary>
		public virtual ContractParameters GetContractParameters() { return null; }

		public virtual bool CanDirectTrade(BuySellType buySell)
		{
			return TradeLogic.CanDirectTrade(buySell);
		}

		public virtual bool CanAdvancedOrderTrade(AdvancedTradeType trade)
		{
			return TradeLogic.CanAdvancedOrderTrade(trade);
		}

		public virtual bool RequestAdvancedOrderTrade(AdvancedTradeType type)
		{
			return TradeLogic.RequestAdvancedOrderTrade(type);
		}

		public virtual bool RequestQuote()
		{
			return TradeLogic.RequestQuote();
		}

		public virtual bool CanPlaceOrder { get { return TradeLogic.CanPlaceOrder; } }
		/// <summary>
		/// Maps to the logic's CanEnableOrder, a member with a different name.
		/// </summary>
		public virtual bool CanEnablePlaceOrder { get { return TradeLogic.CanEnableOrder; } }
		public virtual bool EnableBeforeOrder { get { return TradeLogic.EnableBeforeOrder; } }

		public virtual bool EnablePlaceOrder()
		{
			return TradeLogic.EnableOrder();
		}

		public virtual bool SupportsRequestQuote { get { return TradeLogic.SupportsRequestQuote; } }
		public virtual bool SupportsDirectTrade(BuySellType buySell) { return TradeLogic.SupportsDirectTrade(buySell); }

		public virtual bool CanQuickTrade(BuySellType buySell)
		{
			return TradeLogic.CanQuickTrade(buySell);
		}

		public virtual bool GetHasAdvancedOrderPrices(AdvancedTradeType type)
		{
			return TradeLogic.GetHasAdvancedOrderPrice(type);
		}

		public virtual AdvancedTradeType CurrentQuickTrade(BuySellType buySell)
		{
			return TradeLogic.CurrentQuickTrade(buySell);
		}

		public virtual bool CanRequestQuote { get { return TradeLogic.CanRequestQuote; } }

		public virtual bool CanCancelQuoteRequest { get { return TradeLogic.CanCancelQuoteRequest; } }

		public virtual bool CanCancelEnableQuickTrade { get { return TradeLogic.CanCancelEnableQuickTrade; } }

		public virtual bool CanEnableQuickTrade { get { return TradeLogic.CanEnableQuickTrade; } }

		public virtual bool CancelQuoteRequest()
		{
			return TradeLogic.CancelQuoteRequest();
		}

		public virtual bool CancelEnableQuickTrade()
		{
			return TradeLogic.CancelEnableQuickTrade();
		}

		public virtual bool EnableQuickTrade()
		{
			return TradeLogic.EnableQuickTrade();
		}

		/// <summary>
		/// The base class never accepts a specific instrument, so it always returns false.
		/// </summary>
		public virtual bool TrySetInstrument(InstrumentData specificOption)
		{
			return false;
		}

		public InstrumentData Instrument
		{
			get { return TradeLogic.Instrument; }
		}
		#endregion
	}

	public partial class TradeInterfaceBase
	{
		/// <summary>
		/// Returns the logic's AccountObject, not an account name or id.
		/// </summary>
		public Account Account { get { return TradeLogic.AccountObject; } }
	}

	public partial class TradeInterfaceBase
	{
		#region Public Properties
		/// <summary>
		/// False here, although Initialize turns on the logic's market depth for Order tickets;
		/// derived classes override this flag to expose it.
		/// </summary>
		public virtual bool SupportsMarketDepth
		{
			get { return false; }
		}
		#endregion

		#region Public delegators from TradeObject
		public bool IsSupportedOrderType(OrderType orderType)
		{
			return TradeLogic.IsSupportedOrderType(orderType);
		}
		#endregion
	}
}
