using System.Globalization;
using System.Threading;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Localized texts for the trade ticket module. Each property looks up the resource with the
	/// same name in the current UI culture; a trailing digit in a name appears to give the count of
	/// format arguments the text takes, such as 1 in ErrorInvalidAccount1.
	/// </summary>
	internal sealed class Strings : ResourceStrings
	{
		/// <summary>
		/// Lock object for creating the single instance, so that threads reading a string for the
		/// first time at the same moment do not each build a resource manager.
		/// </summary>
		private static readonly object s_syncObject = new object();

		// The only instance of the resource manager, locked so that only one is created
		private static Strings s_instance;

		/// <summary>
		/// Takes one format argument, going by the naming rule above.
		/// </summary>
		internal static string KeybindingFailedToProcessAction1
		{
			get { return GetStringInternal("KeybindingFailedToProcessAction1"); }
		}

		internal static string KeybindingInstrumentNotValid
		{
			get { return GetStringInternal("KeybindingInstrumentNotValid"); }
		}

		internal static string KeybindingInstrumentNotSet1
		{
			get { return GetStringInternal("KeybindingInstrumentNotSet1"); }
		}

		internal static string KeybindingInstrumentNotTradable
		{
			get { return GetStringInternal("KeybindingInstrumentNotTradable"); }
		}

		internal static string KeybindingAmountMustSetInstrumentFirst
		{
			get { return GetStringInternal("KeybindingAmountMustSetInstrumentFirst"); }
		}

		internal static string KeybindingCannotDirectTradeHere
		{
			get { return GetStringInternal("KeybindingCannotDirectTradeHere"); }
		}


		internal static string KeybindingDirectTradeNotPossible
		{
			get { return GetStringInternal("KeybindingDirectTradeNotPossible"); }
		}

		/// <summary>
		/// Takes two format arguments, going by the naming rule above.
		/// </summary>
		internal static string KeybindingFailedToSetAmount2
		{
			get { return GetStringInternal("KeybindingFailedToSetAmount2"); }
		}
        
		internal static string ErrorInvalidAccount1
		{
			get { return GetStringInternal("ErrorInvalidAccount1"); }
		}    

		/// <summary>
		/// Shown instead of ErrorInvalidAccount1, which takes an argument, when there are no
		/// accounts to name.
		/// </summary>
		internal static string ErrorInvalidAccountNoAccounts
		{
			get { return GetStringInternal("ErrorInvalidAccountNoAccounts"); }
		}

        internal static string ErrorNoMoreCompatibleAccounts
        {
            get { return GetStringInternal("ErrorNoMoreCompatibleAccounts"); }
        }                                                
        
		internal static string KeybindingTradeButtonsDisabled
		{
			get { return GetStringInternal("KeybindingTradeButtonsDisabled"); }
		}

		internal static string TradingKeyboardActive
		{
			get { return GetStringInternal("TradingKeyboardActive"); }
		}

		internal static string TradingKeyboardActiveNotFocused
		{
			get { return GetStringInternal("TradingKeyboardActiveNotFocused"); }
		}                                              

		internal static string KeybindingActionIsUnavailable1
		{
			get { return GetStringInternal("KeybindingActionIsUnavailable1"); }
		}

		internal static string OrdersWereChanged
		{
			get { return GetStringInternal("OrdersWereChanged"); }
		}

		internal static string OrdersWereClosed
		{
			get { return GetStringInternal("OrdersWereClosed"); }
		}

		internal static string OrdersWerePlaced
		{
			get { return GetStringInternal("OrdersWerePlaced"); }
		}

		internal static string OrdersWereRejected
		{
			get { return GetStringInternal("OrdersWereRejected"); }
		}

		// forex-spot
		internal static string ForexSpotTradeTitle
		{
			get { return GetStringInternal("ForexSpotTradeTitle"); }
		}

		// cfd-spot
		// main dialog title for cfd(spot) trading

		internal static string CfdSpotTradeTitle
		{
			get { return GetStringInternal("CfdSpotTradeTitle"); }
		}

		// stocks-spot
		// main dialog title for stocks(spot) trading

		internal static string StocksSpotTradeTitle
		{
			get { return GetStringInternal("StocksSpotTradeTitle"); }
		}

		// futures-spot
		// main dialog title for futures(spot) trading

		internal static string FuturesSpotTradeTitle
		{
			get { return GetStringInternal("FuturesSpotTradeTitle"); }
		}
		// options-spot
		// main dialog title for options(spot) trading

		internal static string ContractOptionsSpotTradeTitle
		{
			get { return GetStringInternal("ContractOptionsSpotTradeTitle"); }
		}
		// forex-order
		//main order placing dialog title for forex

		internal static string ForexOrderTitle
		{
			get { return GetStringInternal("ForexOrderTitle"); }
		}

		// cfd-order
		//main order placing dialog title for cfd

		internal static string CfdOrderTitle
		{
			get { return GetStringInternal("CfdOrderTitle"); }
		}

		// stocks-order
		//main order placing dialog title for stocks

		internal static string StocksOrderTitle
		{
			get { return GetStringInternal("StocksOrderTitle"); }
		}

		// futures-order
		//main order placing dialog title for futures

		internal static string FuturesOrderTitle
		{
			get { return GetStringInternal("FuturesOrderTitle"); }
		}

		// futures-strategies-order
		//order placing dialog title for futures strategies 
		internal static string FuturesStrategiesOrderTitle
		{
			get { return GetStringInternal("FuturesStrategiesOrderTitle"); }
		}

		// options-order
		//main order placing dialog title for options

		internal static string ContractOptionsOrderTitle
		{
			get { return GetStringInternal("ContractOptionsOrderTitle"); }
		}

		// forex -Options
		//main Options placing dialog title for options

		internal static string ForexOptionsOptionTitle
		{
			get { return GetStringInternal("ForexOptionsOptionTitle"); }
		}

		// cfd-algoritmic
		// algoritmic order placing dialog title for cfd

		internal static string CfdAlgorithmicOrderTitle
		{
			get { return GetStringInternal("CfdAlgorithmicOrderTitle"); }
		}

		// stocks-algoritmic
		// algoritmic order placing dialog title for stocks

		internal static string StocksAlgorithmicOrderTitle
		{
			get { return GetStringInternal("StocksAlgorithmicOrderTitle"); }
		}

		// futures-algoritmic
		// algoritmic order placing dialog title for futures

		internal static string FuturesAlgorithmicOrderTitle
		{
			get { return GetStringInternal("FuturesAlgorithmicOrderTitle"); }
		}

		// cfd-level2
		//main level2 placing dialog title

		internal static string CfdLevel2Title
		{
			get { return GetStringInternal("CfdLevel2Title"); }
		}

		// stocks-level2
		//main level2 placing dialog title

		internal static string StocksLevel2Title
		{
			get { return GetStringInternal("StocksLevel2Title"); }
		}

		// futures-level2
		//main level2 placing dialog title

		internal static string FuturesLevel2Title
		{
			get { return GetStringInternal("FuturesLevel2Title"); }
		}

		// edit-orders
		// dialog title for edit orders
		internal static string EditOrdersTitle
		{
			get { return GetStringInternal("EditOrdersTitle"); }
		}

		
		// underlying maker view strategy
		// header of view strategy for underlying maker
		internal static string TradeMakerViewStrategy
		{
			get { return GetStringInternal("TradeMakerViewStrategy"); }
		}

		// underlying maker legs column buysell
		// header legs column Buy or Sell
		internal static string UnderlyingLegsColumnBuySell
		{
			get { return GetStringInternal("UnderlyingLegsColumnBuySell"); }
		}

		// underlying maker legs column quantity
		// header legs column Quantity 
		internal static string UnderlyingLegsColumnQuantity
		{
			get { return GetStringInternal("UnderlyingLegsColumnQuantity"); }
		}

		// underlying maker legs column contract
		// header legs column Contract
		internal static string UnderlyingLegsColumnContract
		{
			get { return GetStringInternal("UnderlyingLegsColumnContract"); }
		}

		internal static string LiquidityDepth
		{
			get { return GetStringInternal("LiquidityDepth"); }
		}
		internal static string MarketDepth
		{
			get { return GetStringInternal("MarketDepth"); }
		}
		// forex Options
		// tool tip for premium label
		internal static string ForexOptionsPremium
		{
			get { return GetStringInternal("ForexOptionsPremium"); }
		}
		/// <summary>
		/// Format variant of ForexOptionsPremium with one argument; keep the two in step when texts
		/// are edited.
		/// </summary>
		internal static string ForexOptionsPremium1
		{
			get { return GetStringInternal("ForexOptionsPremium1"); }
		}
		// forex Options
		// tool tip for Breakeven label
		internal static string ForexOptionsBreakeven
		{
			get { return GetStringInternal("ForexOptionsBreakeven"); }
		}
		// forex Options
		// tool tip for ReturnIfBuy label
		internal static string ForexOptionsReturnIfBuy
		{
			get { return GetStringInternal("ForexOptionsReturnIfBuy"); }
		}
		// forex Options
		// tool tip for Premium Date label
		internal static string ForexOptionsPremiumDate
		{
			get { return GetStringInternal("ForexOptionsPremiumDate"); }
		}
		// Barrier
		internal static string ForexOptionsBarrierLabel
		{
			get { return GetStringInternal("ForexOptionsBarrierLabel"); }
		}

		internal static string ForexOptionsUpperBarrierLabel
		{
			get { return GetStringInternal("ForexOptionsUpperBarrierLabel"); }
		}

		internal static string ForexOptionsLowerBarrierLabel
		{
			get { return GetStringInternal("ForexOptionsLowerBarrierLabel"); }
		}

		// forex Options
		// tool tip for mid spot label
		internal static string ForexOptionsMidSpot
		{
			get { return GetStringInternal("ForexOptionsMidSpot"); }
		}

		// forex Options
		// tool tip for mid Volatility label
		internal static string ForexOptionsMidVolatility
		{
			get { return GetStringInternal("ForexOptionsMidVolatility"); }
		}

		// forex Options
		// tool tip for mid Forward label
		internal static string ForexOptionsMidForward
		{
			get { return GetStringInternal("ForexOptionsMidForward"); }
		}

		// forex Options
		// forex Options delta label
		internal static string ForexOptionsDelta
		{
			get { return GetStringInternal("ForexOptionsDelta"); }
		}

		// forex Options
		// forex Options Gamma label
		internal static string ForexOptionsGamma
		{
			get { return GetStringInternal("ForexOptionsGamma"); }
		}

		// forex Options
		// forex Options Theta label
		internal static string ForexOptionsTheta
		{
			get { return GetStringInternal("ForexOptionsTheta"); }
		}

		// forex Options
		// forex Options Vega label
		internal static string ForexOptionsVega
		{
			get { return GetStringInternal("ForexOptionsVega"); }
		}

		// spot forward
		// header for spot Maturity date cell
		internal static string SpotDate
		{
			get { return GetStringInternal("SpotDate"); }
		}

		// forward
		// tool tip for forward Maturity date cell
		internal static string ValueDate
		{
			get { return GetStringInternal("ValueDate"); }
		}
		// forex-spot
		// forex-spot EstimatedCostIfFilled format string
		internal static string EstimatedCostIfFilled
		{
			get { return GetStringInternal("EstimatedCostIfFilled"); }
		}

		// forex-order
		// forex-order EstimatedCostIfFilled format string
		internal static string EstimatedCostIfFilled1
		{
			// Order dialog variant of EstimatedCostIfFilled; the suffix 1 follows the naming rule
			// above.
			get { return GetStringInternal("EstimatedCostIfFilled1"); }
		}

		// forex-spot
		// forex-spot EstimatedCost format string
		internal static string EstimatedCost
		{
			get { return GetStringInternal("EstimatedCost"); }
		}

		// forex-order
		// forex-order EstimatedCost format string
		internal static string EstimatedCost1
		{
			get { return GetStringInternal("EstimatedCost1"); }
		}


		// forex-spot
		// forex-spot NominalValue format string
		internal static string NominalValue
		{
			get { return GetStringInternal("NominalValue"); }
		}

		// forex-order
		// forex-order NominalValue1 format string
		internal static string NominalValue1
		{
			get { return GetStringInternal("NominalValue1"); }
		}

		// forex-spot
		// forex-spot Contract Option Premium format string
		internal static string ContractOptionPremium
		{
			get { return GetStringInternal("ContractOptionPremium"); }
		}

		// forex-order
		// forex-order Contract Option Premium format string
		internal static string ContractOptionPremium1
		{
			get { return GetStringInternal("ContractOptionPremium1"); }
		}

		// forex-spot
		// forex-spot EstimatedInterestPerDay format string
		internal static string EstimatedInterestPerDay
		{
			get { return GetStringInternal("EstimatedInterestPerDay"); }
		}

		// forex-order
		// forex-order EstimatedInterestPerDay format string
		internal static string EstimatedInterestPerDay1
		{
			get { return GetStringInternal("EstimatedInterestPerDay1"); }
		}

		// forex-spot
		// forex-spot EstimatedBorrowingCostPerDay format string
		internal static string EstimatedBorrowingCostPerDay
		{
			get { return GetStringInternal("EstimatedBorrowingCostPerDay"); }
		}

		// forex-order
		// forex-order EstimatedBorrowingCostPerDay format string
		internal static string EstimatedBorrowingCostPerDay1
		{
			get { return GetStringInternal("EstimatedBorrowingCostPerDay1"); }
		}

		// cfd-order
		// cfd-spot Costs Group CostsBidAsk format string
		internal static string CostsBidAsk
		{
			get { return GetStringInternal("CostsBidAsk"); }
		}

		// cfd-forward
		// cfd-forward Costs Group CostsBidAsk format string
		internal static string CostsBidAsk1
		{
			get { return GetStringInternal("CostsBidAsk1"); }
		}

		// cfd-order
		// cfd-spot Costs Group CostsDHBDLA format string
		internal static string CostsDayHighBidDayLowAsk2
		{
			// Takes two format arguments.
			get { return GetStringInternal("CostsDayHighBidDayLowAsk2"); }
		}

		// cfd-order-level2
		// header for position column in cfd level 2 grid
		internal static string CostsNetPosition
		{
			get { return GetStringInternal("CostsNetPosition"); }
		}

		// cfd-order-level2
		// header for orders column in cfd level 2 grid
		internal static string CostsNetOrders
		{
			get { return GetStringInternal("CostsNetOrders"); }
		}

		// cfd-order
		// cfd-spot Costs Group Estimated cfd price
		internal static string CostsEstimatedCfdPrice
		{
			get { return GetStringInternal("CostsEstimatedCfdPrice"); }
		}

		// cfd-order
		// tooltip for Account Position
		internal static string CostsToolTipNetPosition
		{
			get { return GetStringInternal("CostsToolTipNetPosition"); }
		}

		// cfd-order
		// used as sufix for bid/ask depends of pool
		internal static string CostsSpotBidAskLabel
		{
			get { return GetStringInternal("CostsSpotBidAskLabel"); }
		}

		// cfd-order
		// used as sufix for bid/ask depends of pool
		internal static string CostsSwapBidAskLabel
		{
			get { return GetStringInternal("CostsSwapBidAskLabel"); }
		}

		// cfd-order
		// Tool tip for label for entering entry order for Algorithmic order
		internal static string CostsEntryOrderOnlyTooltip
		{
			get { return GetStringInternal("CostsEntryOrderOnlyTooltip"); }
		}

		// options Order
		// check menu for Show Greeks as Factor
		internal static string ContextMenuShowGreeksAsFactor
		{
			get { return GetStringInternal("ContextMenuShowGreeksAsFactor"); }
		}

		// options Order
		// check menu for Delta Hedged
		internal static string ContextMenuDeltaHedge
		{
			get { return GetStringInternal("ContextMenuDeltaHedge"); }
		}

		// Options Order
		// check menu for cash settled
		internal static string ContextMenuCashSettled
		{
			get { return GetStringInternal("ContextMenuCashSettled"); }
		}

		// Options Order
		// check menu for greeks
		internal static string ContextMenuGreeksVisible
		{
			get { return GetStringInternal("ContextMenuGreeksVisible"); }
		}

		// Futures Order
		// check menu for margin
		internal static string ContextMenuMarginVisible
		{
			get { return GetStringInternal("ContextMenuMarginVisible"); }
		}

		//Futures Order
		// check menu for join best bid offer
		internal static string ContextMenuShowJoinBidOffer
		{
			get { return GetStringInternal("ContextMenuShowJoinBidOffer"); }
		}

		// Futures Order
		// menu for opening related orders
		internal static string ContextMenuOpenRelatedOrders
		{
			get { return GetStringInternal("ContextMenuOpenRelatedOrders"); }
		}

		// Futures Order
		// check menu for related orders
		internal static string ContextMenuRelatedOrdersVisible
		{
			get { return GetStringInternal("ContextMenuRelatedOrdersVisible"); }
		}

		// futures-order
		// futures-order OrderSummaryPrice format string
		internal static string OrderSummaryPrice1
		{
			get { return GetStringInternal("OrderSummaryPrice1"); }
		}

		// futures-order
		// futures-order OrderSummarySufixPercentage format string
		internal static string OrderSummarySuffixPercentage1
		{
			get { return GetStringInternal("OrderSummarySuffixPercentage1"); }
		}

		// CFD order
		// CFD order OrderSummarySufixPercentagePips format string
		internal static string OrderSummarySuffixPercentagePips3
		{
			// Takes three format arguments; the resource text must keep all three placeholders or
			// string.Format will throw.
			get { return GetStringInternal("OrderSummarySuffixPercentagePips3"); }
		}

		// CFD order
		// CFD order OrderSummarySufixPipsApproxValue format string
		internal static string OrderSummarySuffixPercentageApproxPips3
		{
			// Also takes three format arguments, like OrderSummarySuffixPercentagePips3.
			get { return GetStringInternal("OrderSummarySuffixPercentageApproxPips3"); }
		}

		// trading
		// button title for place
		internal static string PlaceOrder
		{
			get { return GetStringInternal("PlaceOrder"); }
		}

		// trading
		// button title for change
		internal static string ChangeOrder
		{
			get { return GetStringInternal("ChangeOrder"); }
		}

		// trading
		// label on the widget for showing price
		internal static string PriceLabel
		{
			get { return GetStringInternal("PriceLabel"); }
		}

		// trading
		// label on the widget for showing share price
		internal static string SharePriceLabel
		{
			get { return GetStringInternal("SharePriceLabel"); }
		}

		// futures-order
		// futures-order MarginRequired format string
		internal static string MarginRequiredBuy
		{
			get { return GetStringInternal("MarginRequiredBuy"); }
		}

		// futures-order
		// futures-order MarginRequired format string
		internal static string MarginRequiredSell
		{
			get { return GetStringInternal("MarginRequiredSell"); }
		}

		/// <summary>
		/// futures-order based on market price
		/// </summary>
		internal static string MarginBasedOnMarketPrice
		{
			get { return GetStringInternal("MarginBasedOnMarketPrice"); }
		}

		// futures-order
		// text for tooltip for last trading date
		internal static string InformationLastTradingDate
		{
			get { return GetStringInternal("InformationLastTradingDate"); }
		}

		// futures-order
		// Expiry date text
		internal static string InformationExpiryDate
		{
			get { return GetStringInternal("InformationExpiryDate"); }
		}

		// futures-order
		// text for percentage change
		internal static string InformationPercentChange
		{
			get { return GetStringInternal("InformationPercentChange"); }
		}

		// futures-order
		// text for last traded
		internal static string InformationLastTraded
		{
			get { return GetStringInternal("InformationLastTraded"); }
		}

		// futures-order
		// text for day high bid
		internal static string InformationDayHighBid
		{
			get { return GetStringInternal("InformationDayHighBid"); }
		}

		// futures-order
		// text for day low ask
		internal static string InformationDayLowAsk
		{
			get { return GetStringInternal("InformationDayLowAsk"); }
		}

		// futures-order
		// notice date text
		internal static string InformationNoticeDate
		{
			get { return GetStringInternal("InformationNoticeDate"); }
		}

		// futures-order
		// lot size text
		internal static string InformationLotSize
		{
			get { return GetStringInternal("InformationLotSize"); }
		}

		// futures-order
		// open interest text
		internal static string InformationOpenInterest
		{
			get { return GetStringInternal("InformationOpenInterest"); }
		}

		// options-order
		// options-order Exercise Style format string
		internal static string InformationExerciseStyle
		{
			get { return GetStringInternal("InformationExerciseStyle"); }
		}

		// options-order
		// options-order Exercise SettlementStyle format string
		internal static string InformationSettlementStyle
		{
			get { return GetStringInternal("InformationSettlementStyle"); }
		}

		// options-order
		// options-order Exercise Underlying Instrument format string
		internal static string InformationUnderlyingInstrument
		{
			get { return GetStringInternal("InformationUnderlyingInstrument"); }
		}

		// options-order
		// options-order ContractSize format string
		internal static string InformationContractSize
		{
			get { return GetStringInternal("InformationContractSize"); }
		}

		// algorithmic-order
		// boxed price
		internal static string InformationBoxedPrice
		{
			get { return GetStringInternal("InformationBoxedPrice"); }
		}

		// all
		// minimum order quantity that can be placed (in case unit is implemented for given instrument type; algo swwap + cfd)
		internal static string MinimumOrderQuantity3
		{
			// Takes three format arguments, while the futures variants below take two or one.
			get { return GetStringInternal("MinimumOrderQuantity3"); }
		}

		// futures-order
		// Symbol information for minimum oq when no unit
		internal static string MinimumOrderQuantityNoUnits2
		{
			get { return GetStringInternal("MinimumOrderQuantityNoUnits2"); }
		}

		// futures-order
		// Symbol information for minimum oq when there is unit
		internal static string MinimumOrderQuantityWithUnits2
		{
			get { return GetStringInternal("MinimumOrderQuantityWithUnits2"); }
		}

		// futures-order
		// Headline for Minimum order quantity
		internal static string MinimumOrderQuantity1
		{
			get { return GetStringInternal("MinimumOrderQuantity1"); }
		}

		// trading
		// validation for minimum order quantity
		internal static string MinimumQuantityValidation
		{
			get { return GetStringInternal("MinimumQuantityValidation"); }
		}

		// trading
		// validation for trading schedule information label
		internal static string TradingScheduleInfoValidation
		{
			get { return GetStringInternal("TradingScheduleInfoValidation"); }
		}

		// trading
		// validation for start end time
		internal static string StartEndTimeRangeValidation2
		{
			// Takes two format arguments, going by the naming rule above.
			get { return GetStringInternal("StartEndTimeRangeValidation2"); }
		}

		// trading
		// validation for start over time
		internal static string StartOverEndTimeValidation
		{
			get { return GetStringInternal("StartOverEndTimeValidation"); }
		}

		// trading
		// validation for End time below current
		internal static string EndTimeBelowCurrentMarketTimeValidation1
		{
			get { return GetStringInternal("EndTimeBelowCurrentMarketTimeValidation1"); }
		}

		// trading
		// validation for start  end time between mc period
		internal static string StartEndTimesAreInsideMarketClosedPeriodValidation
		{
			get { return GetStringInternal("StartEndTimesAreInsideMarketClosedPeriodValidation"); }
		}

		// trading
		// validation mandatory parameters
		internal static string MandatoryParameterError
		{
			get { return GetStringInternal("MandatoryParameterError"); }
		}

		// trading
		// validation max error
		internal static string MaxValueError1
		{
			get { return GetStringInternal("MaxValueError1"); }
		}

		// trading
		// validation min error
		internal static string MinValueError1
		{
			get { return GetStringInternal("MinValueError1"); }
		}

		// algorithmic-order
		// volume limit
		internal static string AlgorithmicOrderVolumeLimit
		{
			get { return GetStringInternal("AlgorithmicOrderVolumeLimit"); }
		}

		// algorithmic-order
		// volume target
		internal static string AlgorithmicOrderVolumeTarget
		{
			get { return GetStringInternal("AlgorithmicOrderVolumeTarget"); }
		}

		// algorithmic-order
		// button caption
		internal static string AlgorithmicOrderButtonText
		{
			get { return GetStringInternal("AlgorithmicOrderButtonText"); }
		}

		// Cfd-order
		// validation for minimum visible volume due to begin complete algorithm parameter
		internal static string MinVolumeParameterValidation
		{
			get { return GetStringInternal("MinVolumeParameterValidation"); }
		}

		// start/end trading hours time note
		internal static string StartEndTradingTimesTimeZoneNote1
		{
			get { return GetStringInternal("StartEndTradingTimesTimeZoneNote1"); }
		}

		// StartValidTime and EndValidTime is not multiple of validation step
		internal static string SuggestedRoundedValueDiffers1
		{
			// Takes one format argument.
			get { return GetStringInternal("SuggestedRoundedValueDiffers1"); }
		}

		// Suggested start of trading time rolled forward and possibly differing from what the user entered.
		internal static string StartOfTradingRolledForward
		{
			get { return GetStringInternal("StartOfTradingRolledForward"); }
		}

		// Suggested end of trading time rolled forward and possibly differing from what the user entered.
		internal static string EndOfTradingRolledForward
		{
			get { return GetStringInternal("EndOfTradingRolledForward"); }
		}

		/// <summary>
		/// Unlike the properties above, these are public, although the class itself is internal, so
		/// they are only reachable inside this assembly.
		/// </summary>
		public static string Today
		{
			get { return GetStringInternal("Today"); }
		}

		public static string Day
		{
			get { return GetStringInternal("Day"); }
		}

		public static string Days
		{
			get { return GetStringInternal("Days"); }
		}

		public static string NoTradableOptions
		{
			get { return GetStringInternal("NoTradableOptions"); }
		}

		public static string RootExpansionFailure
		{
			get { return GetStringInternal("RootExpansionFailure"); }
		}

		public static string ValidationErrorInstrumentIncompatibleWithAllocations
		{
			get { return GetStringInternal("ValidationErrorInstrumentIncompatibleWithAllocations"); }
		}

		public static string ErrorUnableToEditOrder
		{
			get { return GetStringInternal("ErrorUnableToEditOrder"); }
		}

		public static string ErrorValueMustBeLessThan1
		{
			get { return GetStringInternal("ErrorValueMustBeLessThan1"); }
		}

		/// <summary>
		/// Private so that the only instance is the one Instance creates; the type passed to the
		/// base class is used to find this module's resource set.
		/// </summary>
		private Strings()
			: base(typeof(Strings))
		{
		}

		private static Strings Instance
		{
			get
			{
				// Every access takes the lock, not only the first, which keeps creation to one
				// instance at the cost of a lock on each string lookup.
				lock (s_syncObject)
				{
					if (s_instance is null)
					{
						s_instance = new Strings();
					}
				}
				// Read outside the lock; this is fine because the field is never set back to null
				// once it has been assigned.
				return s_instance;
			}
		}

		private static string GetStringInternal(string name)
		{
			// A null culture is passed so the base class picks the culture, which is expected to
			// be the current UI culture of the thread; a missing name's behaviour is up to
			// GetStringBase.
			return Instance.GetStringBase((CultureInfo)null, name);
		}
	}
} // namespace
