/*
 * Stands in for an order trade interface when there is no order instrument. It exposes no option
 * instruments, accepts none, creates no order logic and sends no cancel request. Every capability
 * flag is false and the value date is DateTime.MinValue. OrderCancelled is declared but never
 * raised here.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
	using Dalneza.Mits2.Communication;
	using Dalneza.Mits2.Communication.Clients;

	public class NullOrderTradeInterface : NullTradeInterface, IOrderTradeInterface
	{
		/// <summary>
		/// Never raised, even by RequestCancelOrder below.
		/// </summary>
		public event EventHandler<OrderCanceledEventArgs> OrderCancelled;

		/// <summary>
		/// Both option instruments are null, so a caller must check for null before reading them.
		/// </summary>
		public InstrumentData OptionRootInstrument
		{
			get{ return null;}
		}

		public InstrumentData InitialSpecificOptionInstrument
		{
			get{ return null;}
		}

		/// <summary>
		/// Rejects every instrument, null included, and stores nothing, so OptionRootInstrument
		/// stays null.
		/// </summary>
		public bool TrySetInstrument(InstrumentData specificOption)
		{
			return false;
		}

		public bool NeedsDynamicRestore
		{
			get{ return false;}
		}

		/// <summary>
		/// Ignores the cache and returns null in place of order logic.
		/// </summary>
		public IOrderTradeLogic CreateOrderTradeLogic(IPositionsAndOrdersCache cache)
		{
			return null;
		}

		/// <summary>
		/// Sends nothing for any account or order id and raises no OrderCancelled.
		/// </summary>
		public void RequestCancelOrder(string account, int orderId)
		{
		}

		/// <summary>
		/// Every Supports flag in this class returns false.
		/// </summary>
		public bool SupportsLastTradingDate
		{
			get { return false; }
		}

		public bool SupportsExpiryDate
		{
			get { return false; }
		}

		public bool SupportsNoticeDate
		{
			get { return false; }
		}

		public bool SupportsExerciseStyle
		{
			get { return false; }
		}

		public bool SupportsSettlementStyle
		{
			get { return false; }
		}

		public bool SupportsOpenInterest
		{
			get { return false; }
		}
		
		public bool SupportsDayHighBid
		{
			get { return false; }
		}

		public bool SupportsDayLowAsk
		{
			get { return false; }
		}

		public bool SupportsPercentChange
		{
			get { return false; }
		}

		public bool SupportsLastTraded
		{
			get { return false; }
		}

		public bool SupportsValueDate
		{
			get { return false; }
		}

		/// <summary>
		/// DateTime.MinValue is used here as the value for no date.
		/// </summary>
		public DateTime ValueDate
		{
			get { return DateTime.MinValue;}
		}

		public bool SupportsLotSize
		{
			get { return false; }
		}

		public bool SupportsContractSize
		{
			get { return false; }
		}

		public bool SupportsUnderlyingInstrument
		{
			get { return false; }
		}

		public bool SupportsInterest
		{
			get{ return false;}
		}

		public bool SupportsNominalValue
		{
			get{ return false;}
		}

		/// <summary>
		/// Reports false, so any interest figure is marked as not valid.
		/// </summary>
		public bool InterestRatesValid
		{
			get{ return false;}
		}

		public bool SupportsBorrowingCost
		{
			get{ return false;}
		}

		public bool SupportsEstimatedCfdPrice
		{
			get{ return false;}
		}

		public bool SupportsCosts
		{
			get{ return false;}
		}

		public bool SupportsDualNetPositionFormat
		{
			get{ return false;}
		}

		public bool SupportsRelatedOrders
		{
			get{ return false;}
		}

		public bool SupportsUnderlyingLegs
		{
			get{ return false;}
		}

		public bool SupportsMarketDepth
		{
			get { return false; }
		}
	}
}
