/*
 * Defines the trading contract for a forex option ticket, joining the common trade interface with
 * validation, property-change notification and disposal. It exposes live spot and swap figures
 * with price movement, the option terms a caller may set (strike, put or call, barriers, expiry,
 * cut and cash settlement), and actions for direct trading, quoting and quick trading. Most
 * actions come with a Can or Supports member beside them.
 */
using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.Utils;


namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	public interface IForexOptionTradeInterface 
		: ITradeInterface, IValidator, INotifyPropertyChanged, IDisposable
	{
		event EventHandler<TradeExecutedEventArgs> TradeExecuted;
		event EventHandler<EventArgs<ContractParameters>> ContractParametersUpdated;

		bool PriceBidVisible { get; }
		bool PriceAskVisible { get; }

		PriceMovement BidPriceMovement { get; }
		PriceMovement AskPriceMovement { get; }
		PriceAttributes PriceAttributes { get; }

		/// <summary>
		/// Each barrier level has its own settable active flag, so a level and whether it is active
		/// are set apart from each other.
		/// </summary>
		double UpperBarrier { get; set; }
		double LowerBarrier { get; set; }
		bool IsUpperBarrierActive { get; set; }
		bool IsLowerBarrierActive { get; set; }

		/// <summary>
		/// ExpiryDate is the only date here with a setter; ValueDate, MinExpiryDate,
		/// DefaultExpiryDate and SpotValueDate are read-only.
		/// </summary>
		DateTime ValueDate { get; }
		DateTime ExpiryDate { get; set; }

		DateTime MinExpiryDate { get; }

		DateTime DefaultExpiryDate { get; }

		ExpirationCut ExpirationCut { get; set; }

		double Strike { get; set; }

		double Cost { get; }
		double OptionContractSize { get; }
		bool CashSettled { get; set; }
		double SpotAsk { get; }
		double SpotBid { get; }
		double SwapAsk { get; }
		double SwapBid { get; }
		DateTime SpotValueDate { get; }
		PutCallType PutCall { get; set; }

		bool RequestTrade(BuySellType type);

		bool RequestQuote();

		/// <summary>
		/// The side-specific checks take a BuySellType, so buy and sell are queried one at a time.
		/// </summary>
		bool CanDirectTrade(BuySellType buySellType);
		bool CanAdvancedOrderTrade(AdvancedTradeType trade);

		bool SupportsRequestQuote { get; }

		bool SupportsDirectTrade(BuySellType buySell);
		bool CanQuickTrade(BuySellType buySell);
		bool GetHasAdvancedOrderPrices(AdvancedTradeType type);
		AdvancedTradeType CurrentQuickTrade(BuySellType buySell);

		bool EnableMaxSlippage { get; }

		bool CanRequestQuote { get; }

		bool CanCancelQuoteRequest { get; }
		bool CanCancelEnableQuickTrade { get; }
		bool CanEnableQuickTrade { get; }

		/// <summary>
		/// CancelQuoteRequest, CancelEnableQuickTrade and EnableQuickTrade each sit beside a
		/// matching Can property declared above.
		/// </summary>
		bool CancelQuoteRequest();

		bool CancelEnableQuickTrade();

		
		
		bool EnableQuickTrade();


		IForexOptionInfo ForexOptionInfo { get; }

		/// <summary>
		/// Validity of the option info is exposed as its own flag next to ForexOptionInfo.
		/// </summary>
		bool IsForexOptionInfoValid { get; }

		bool SupportsValueDate { get; }
	}
}
