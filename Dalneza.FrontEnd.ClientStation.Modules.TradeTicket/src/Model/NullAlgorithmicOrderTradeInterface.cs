/*
 * Stands in for an algorithmic order trade interface that has nothing to trade. Every member
 * reports absence: each capability flag is false, each amount or price is NaN, the value date is
 * DateTime.MinValue and the market data objects are null. The members shared by all trade
 * interfaces come from NullTradeInterface.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
	using Dalneza.Mits2.Communication;
	using Dalneza.Mits2.Communication.Clients;

	public class NullAlgorithmicOrderTradeInterface : NullTradeInterface, IAlgorithmicOrderTradeInterface
	{
		/// <summary>
		/// Declared to satisfy the interface, but nothing in this class raises these events.
		/// </summary>
		public event EventHandler<OrderPlacedEventArgs> OrderPlaced;

		public event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdate;

		/// <summary>
		/// Every Supports flag in this class returns false.
		/// </summary>
		public bool SupportsEstimatedCfdPrice
		{
			get { return false;}
		}

		public bool SupportsCosts
		{
			get { return false;}
		}
		public bool SupportsNominalValue
		{
			get { return false;}
		}

		public bool SupportsInterest
		{
			get { return false;}
		}
		public bool SupportsExerciseStyle
		{
			get { return false;}
		}

		public bool SupportsSettlementStyle
		{
			get { return false;}
		}

		public bool SupportsOpenInterest
		{
			get { return false;}
		}
		public bool SupportsPercentChange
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

		public bool SupportsDayHighBid
		{
			get { return false;}
		}

		public bool SupportsDayLowAsk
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

		public bool SupportsBorrowingCost
		{
			get { return false; }
		}

		public bool SupportsValueDate
		{
			get { return false; }
		}

		/// <summary>
		/// Reports false, so the NaN interest values below are marked as not valid.
		/// </summary>
		public bool InterestRatesValid
		{
			get { return false; }
		}

		public bool SupportsDualNetPositionFormat
		{
			get { return false;}
		}

		public bool SupportsLastTraded
		{
			get { return false;}
		}

		#region CFD

		/// <summary>
		/// NaN rather than 0 keeps any sum or product built from these costs at NaN, and every
		/// comparison with it is false.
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

		public double EstimatedCfdPrice
		{
			get { return Double.NaN; }
		}

		public double OrderBorrowingCost
		{
			get { return Double.NaN; }
		}

		/// <summary>
		/// DateTime.MinValue is used here as the value for no date.
		/// </summary>
		public DateTime ValueDate
		{
			get { return DateTime.MinValue; }
		}

		#endregion

		/// <summary>
		/// Order placement is never possible: both checks return false, and EnablePlaceOrder does
		/// nothing and reports false.
		/// </summary>
		public bool CanPlaceOrder
		{
			get { return false;}
		}

		public bool CanEnablePlaceOrder
		{
			get { return false;}
		}

		public bool EnableBeforeOrder
		{
			get { return false;}
		}

		public bool EnablePlaceOrder()
		{
			return false;
		}

		/// <summary>
		/// Returns false for every side and every trade type, whatever argument is passed.
		/// </summary>
		public bool CanDirectTrade(BuySellType buySell)
		{
			return false;
		}

		public bool CanAdvancedOrderTrade(AdvancedTradeType trade)
		{
			return false;
		}

		/// <summary>
		/// Returns null rather than an empty object, so a caller that reads its members must check
		/// for null first.
		/// </summary>
		public TradeValidationMarketData GetMarketData( )
		{
			return null;
		}

		/// <summary>
		/// Both sides return null MarketInfo, so they need the same null check as GetMarketData.
		/// </summary>
		public MarketInfo BidInfo
		{
			get{ return null; }
		}

		public MarketInfo AskInfo
		{
			get{ return null; }
		}

		/// <summary>
		/// Market prices are NaN, in line with the cost values above.
		/// </summary>
		public double MarketBidPrice
		{
			get{ return Double.NaN;}
		}

		public double MarketAskPrice
		{
			get{ return Double.NaN;}
		}
	}
}
