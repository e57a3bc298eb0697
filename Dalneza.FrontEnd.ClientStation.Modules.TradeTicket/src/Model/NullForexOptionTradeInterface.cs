/*
 * Stands in for a forex option trade interface that has no option to price or trade. Its getters
 * return fixed values (0, NaN, DateTime.MinValue, None or Undefined), and every setter throws away
 * what it is given, so a read after a write still returns the constant. Each request, cancel and
 * enable method does nothing and returns false. The events are declared but never raised here.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
	using Dalneza.FrontEnd.Utils;
	using Dalneza.Mits2.Communication;
	using Dalneza.Mits2.Communication.Clients;

	/// <summary>
	/// The attribute only silences a class-coupling warning from the code analyzer.
	/// </summary>
	[SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed. Suppression is OK here." )]
	public class NullForexOptionTradeInterface : NullTradeInterface, IForexOptionTradeInterface
	{
		public event EventHandler<TradeExecutedEventArgs> TradeExecuted;

		public event EventHandler<EventArgs<ContractParameters>> ContractParametersUpdated;

		/// <summary>
		/// The barriers read 0 rather than NaN, unlike Strike and Cost; their setters keep nothing.
		/// </summary>
		public double UpperBarrier
		{
			get{ return 0;}
			set
			{
			}
		}

		public double LowerBarrier
		{
			get{ return 0;}
			set
			{
			}
		}

		public bool IsUpperBarrierActive
		{
			get{ return false;}
			set
			{
			}
		}

		public bool IsLowerBarrierActive
		{
			get{ return false;}
			set
			{
			}
		}

		public DateTime ValueDate
		{
			get{ return DateTime.MinValue;}
		}

		/// <summary>
		/// Setting ExpiryDate has no effect; it and the minimum and default expiry dates all read
		/// DateTime.MinValue.
		/// </summary>
		public DateTime ExpiryDate
		{
			get{ return DateTime.MinValue;}
			set
			{
			}
		}

		public DateTime MinExpiryDate
		{
			get{ return DateTime.MinValue;}
		}

		public DateTime DefaultExpiryDate
		{
			get{ return DateTime.MinValue;}
		}

		/// <summary>
		/// ExpirationCut.None and PutCallType.Undefined below are the enum values for no selection.
		/// </summary>
		public ExpirationCut ExpirationCut
		{
			get{ return ExpirationCut.None;}
			set
			{
			}
		}

		/// <summary>
		/// Strike reads NaN even after a set, because the setter stores nothing.
		/// </summary>
		public double Strike
		{
			get{ return Double.NaN;}
			set
			{
			}
		}

		public double Cost
		{
			get{ return Double.NaN;}
		}

		public double OptionContractSize
		{
			get{ return 0;}
		}

		public bool CashSettled
		{
			get{ return false;}
			set
			{
			}
		}

		public double SpotAsk
		{
			get{ return Double.NaN;}
		}

		public double SpotBid
		{
			get{ return Double.NaN;}
		}

		public double SwapAsk
		{
			get{ return Double.NaN;}
		}

		public double SwapBid
		{
			get{ return Double.NaN;}
		}

		public DateTime SpotValueDate
		{
			get{ return DateTime.MinValue;}
		}

		public PutCallType PutCall
		{
			get{ return PutCallType.Undefined;}
			set
			{
			}
		}

		/// <summary>
		/// Each read builds a new ForexOptionInfo, so two reads never return the same object and
		/// changes to one are lost. IsForexOptionInfoValid reports false for it.
		/// </summary>
		public IForexOptionInfo ForexOptionInfo
		{
			get{ return new ForexOptionInfo();}
		}

		public bool IsForexOptionInfoValid
		{
			get{ return false;}
		}

		public bool PriceBidVisible
		{
			get{ return false;}
		}

		public bool PriceAskVisible
		{
			get{ return false;}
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
		/// Reports PriceAttributes.Valid, while both price visibility flags are false and the spot
		/// and swap values are NaN.
		/// </summary>
		public PriceAttributes PriceAttributes
		{
			get{ return PriceAttributes.Valid;}
		}

		/// <summary>
		/// Nothing is sent; each Request method returns false for any argument.
		/// </summary>
		public bool RequestTrade( BuySellType type )
		{
			return false;
		}

		public bool RequestAdvancedOrderTrade(AdvancedTradeType type)
		{
			return false;
		}

		public bool CanDirectTrade(BuySellType buySell)
		{
			return false;
		}

		public bool RequestDirectTrade( BuySellType buySell )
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

		public bool EnableMaxSlippage
		{
			get{ return false;}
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
		/// Returns true, unlike every other Supports flag here, while ValueDate itself reads
		/// DateTime.MinValue.
		/// </summary>
		public bool SupportsValueDate
		{
			get{ return true;}
		}
	}

}
