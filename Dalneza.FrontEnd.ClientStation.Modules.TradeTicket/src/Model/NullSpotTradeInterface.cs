/*
 * Stands in for a spot trade interface when nothing can be traded. Capability flags are false,
 * prices, costs and slippage values are NaN, dates are DateTime.MinValue and the forward-date list
 * is empty. Requests and cancels do nothing and return false, and setters discard what they are
 * given. The class is sealed, and the three events are declared but never raised here. The members
 * common to every trade interface come from NullTradeInterface.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
	using Dalneza.Mits2.Communication;
	using Dalneza.Mits2.Communication.Clients;

	public sealed class NullSpotTradeInterface : NullTradeInterface, ISpotTradeInterface
	{
		/// <summary>
		/// These three events are declared for the interface only; nothing here raises them.
		/// </summary>
		public event EventHandler<TradeExecutedEventArgs> TradeExecuted;
		public event EventHandler<OrderPlacedEventArgs> OrderPlaced;
		public event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdate;

		/// <summary>
		/// The related-orders module is reported as neither supported nor launchable.
		/// </summary>
		public bool SupportsExternalRelatedOrdersModule
		{
			get { return false;}
		}

		public bool CanLaunchExternalRelatedOrders
		{
			get { return false;}
		}

		public bool PriceBidVisible
		{
			get { return false;}
		}

		public bool PriceAskVisible
		{
			get { return false;}
		}

		public bool SupportsSpreadLabel
		{
			get { return false;}
		}

		public bool SupportsDayHighBid
		{
			get { return false;}
		}

		public bool SupportsDayLowAsk
		{
			get { return false;}
		}

		public bool SupportsPercentChange
		{
			get { return false;}
		}

		public bool SupportsExpiryDate
		{
			get { return false;}
		}

		public bool SupportsNoticeDate
		{
			get { return false;}
		}

		public bool SupportsLotSize
		{
			get { return false;}
		}

		public bool SupportsContractSize
		{
			get { return false;}
		}

		public bool SupportsUnderlyingInstrument
		{
			get { return false;}
		}

		#region CFD

		/// <summary>
		/// NaN rather than 0 keeps any total built from these costs at NaN, and every comparison
		/// with it is false.
		/// </summary>
		public double CostBuy
		{
			get { return Double.NaN; }
		}

		public double CostSell
		{
			get { return Double.NaN; }
		}

		public double CostIfFilled
		{
			get { return Double.NaN; }
		}

		public double SellInterest
		{
			get { return Double.NaN; }
		}
		public double BuyInterest
		{
			get { return Double.NaN; }
		}

		#endregion

		/// <summary>
		/// The borrowing cost reads NaN, and BorrowingCostValid below marks it as not valid.
		/// </summary>
		public double SellTradeBorrowingCost
		{
			get { return Double.NaN; }
		}

		public bool InterestRatesValid
		{
			get { return false; }
		}

		public bool BorrowingCostValid
		{
			get { return false; }
		}

		/// <summary>
		/// Zero decimals, while the interest values themselves are NaN and InterestRatesValid is
		/// false.
		/// </summary>
		public int OneDayInterestDecimals
		{
			get { return 0; }
		}

		public bool SupportsValueDate
		{
			get { return false; }
		}

		public bool SupportsSingleSpotCost
		{
			get { return false; }
		}

		public bool SupportsInterest
		{
			get { return false; }
		}

		public bool SupportsBorrowingCost
		{
			get { return false; }
		}

		public bool SupportsCosts
		{
			get { return false; }
		}

		public bool SupportsNominalValue
		{
			get { return false; }
		}

		public bool SupportsLastTraded
		{
			get { return false; }
		}

		public bool SupportsSwapBidAsk
		{
			get { return false;}
		}

		public bool SupportsSpotBidAsk
		{
			get { return false;}
		}

		public DateTime ValueDate
		{
			get { return DateTime.MinValue;}
		}

		/// <summary>
		/// Forwards are unsupported: the date check returns false and the forward-date list below
		/// is empty.
		/// </summary>
		public bool SupportsForwards
		{
			get{ return false; }
		}

		public bool IsForwardDateValidForInstrument()
		{
			return false;
		}

		public double SpotBid
		{
			get{ return Double.NaN; }
		}

		public double SpotAsk
		{
			get{ return Double.NaN; }
		}

		public double SwapBid
		{
			get{ return Double.NaN; }
		}

		public double SwapAsk
		{
			get{ return Double.NaN; }
		}

		/// <summary>
		/// Each read builds a new empty array, not null, so a loop over it runs zero times.
		/// </summary>
		public ForwardDate[] SupportedForwardDates
		{
			get{ return new ForwardDate[0];}
		}

		public DateTime SpotValueDate
		{
			get{ return DateTime.MinValue;}
		}

		public DateTime MinForwardDate
		{
			get{ return DateTime.MinValue;}
		}

		/// <summary>
		/// ForwardDate.Empty is the value for no forward date.
		/// </summary>
		public ForwardDate ForwardDate
		{
			get{ return ForwardDate.Empty;}
		}

		/// <summary>
		/// Stores nothing; ForwardDate still reads ForwardDate.Empty afterwards.
		/// </summary>
		public void SetForwardDate( InstrumentData instrument, ForwardDate forwardDate )
		{
		}

		/// <summary>
		/// Returns null for any instrument and forward type, not the instrument passed in.
		/// </summary>
		public InstrumentData GetInstrumentTradeableAsForwardIfPossible( InstrumentData instrument, ForwardDateType forexForward )
		{
			return null;
		}

		/// <summary>
		/// Nothing is sent; the request reports false for either side.
		/// </summary>
		public bool RequestTrade(BuySellType type)
		{
			return false;
		}

		public PriceMovement BidPriceMovement
		{
			get { return PriceMovement.None; }
		}

		public PriceMovement AskPriceMovement
		{
			get { return PriceMovement.None; }
		}

		/// <summary>
		/// Reports PriceAttributes.Valid, while the bid and ask visibility flags are false and the
		/// prices are NaN.
		/// </summary>
		public PriceAttributes PriceAttributes
		{
			get { return PriceAttributes.Valid; }
		}

		public bool RequestAdvancedOrderTrade(AdvancedTradeType type)
		{
			return false;
		}

		public bool CanDirectTrade(BuySellType buySell)
		{
			return false;
		}

		public bool CanAdvancedOrderTrade(AdvancedTradeType trade)
		{
			return false;
		}

		public bool RequestQuote( )
		{
			return false;
		}

		public bool SupportsRequestQuote
		{
			get{ return false;}
		}

		public bool CanQuickTrade( BuySellType buySell )
		{
			return false;
		}

		public bool GetHasAdvancedOrderPrices(AdvancedTradeType type)
		{
			return false;
		}

		/// <summary>
		/// None is the answer for both sides, in line with CanQuickTrade returning false.
		/// </summary>
		public AdvancedTradeType CurrentQuickTrade( BuySellType buySell )
		{
			return AdvancedTradeType.None;
		}

		public bool SupportsDirectTrade( BuySellType buySell )
		{
			return false;
		}

		public bool CanRequestQuote
		{
			get{ return false;}
		}

		public bool CanCancelQuoteRequest
		{
			get{ return false;}
		}

		public bool CanCancelEnableQuickTrade
		{
			get{ return false;}
		}

		public bool CanEnableQuickTrade
		{
			get{ return false;}
		}

		/// <summary>
		/// Cancelling and enabling do nothing, and each reports false, matching the Can flags
		/// above.
		/// </summary>
		public bool CancelQuoteRequest( )
		{
			return false;
		}

		public bool CancelEnableQuickTrade( )
		{
			return false;
		}

		public bool EnableQuickTrade( )
		{
			return false;
		}

		/// <summary>
		/// Slippage is off: the flags are false and their setters discard the value, so
		/// UseMaxSlippage still reads false after being set to true.
		/// </summary>
		public bool SupportsMaxSlippage
		{
			get{ return false;}
		}

		public bool EnableMaxSlippage
		{
			get{ return false;}
		}

		public bool UseMaxSlippage
		{
			get{ return false;}
			set{}
		}

		/// <summary>
		/// Reads DistanceFormat.None and NaN whatever was last assigned.
		/// </summary>
		public DistanceFormat MaxSlippageFormat
		{
			get{ return DistanceFormat.None;}
			set{}
		}

		public double MaxSlippageValue
		{
			get{ return Double.NaN;}
			set{}
		}

		public double MaxSlippageAdvancedTradeSellPrice
		{
			get{ return Double.NaN;}
		}

		public double MaxSlippageAdvancedTradeBuyPrice
		{
			get{ return Double.NaN;}
		}

		/// <summary>
		/// Returns NaN for every format.
		/// </summary>
		public double GetMaxSlippageValue(DistanceFormat format)
		{
			return Double.NaN;
		}

		public bool UseEstimatedCfdPrice
		{
			get{ return false;}
		}
	}
}
