/*
 * Defines the trading contract for a spot ticket, joining the common trade interface with
 * validation, change notification and disposal. It raises events for executed trades, placed
 * orders and trade feed updates. It exposes spot and swap prices, costs, interest and borrowing
 * figures, and forward-date handling. It also offers direct, advanced, quote and quick trading
 * actions and max slippage settings. Many figures come with a Supports flag beside them.
 */
using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	public interface ISpotTradeInterface : ITradeInterface, IValidator, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Two separate read-only flags cover the external related orders module.
		/// </summary>
		bool SupportsExternalRelatedOrdersModule { get; }

		bool CanLaunchExternalRelatedOrders { get; }

		event EventHandler<TradeExecutedEventArgs> TradeExecuted;
		event EventHandler<OrderPlacedEventArgs> OrderPlaced;
		event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdate;

		bool PriceBidVisible { get; }
		bool PriceAskVisible { get; }


		bool SupportsSpreadLabel { get; }
		bool SupportsDayHighBid { get; }
		bool SupportsDayLowAsk { get; }
		bool SupportsPercentChange { get; }
		bool SupportsExpiryDate { get; }
		bool SupportsNoticeDate { get; }
		bool SupportsLotSize { get; }
		bool SupportsContractSize { get; }
		bool SupportsUnderlyingInstrument { get; }
		

		/// <summary>
		/// Costs and interest are read-only and come with InterestRatesValid and
		/// BorrowingCostValid, so their validity is exposed apart from the numbers.
		/// </summary>
		double CostBuy { get; }
		double CostSell { get; }
		double CostIfFilled { get; }
		double SellInterest { get; }
		double BuyInterest { get; }
		double SellTradeBorrowingCost { get; }
		bool InterestRatesValid { get; }
		bool BorrowingCostValid { get; }
		int OneDayInterestDecimals { get; }

		bool SupportsValueDate { get; }
		bool SupportsSingleSpotCost { get; }

        bool SupportsInterest { get; }
        bool SupportsBorrowingCost { get; }

        bool SupportsCosts { get; }

        bool SupportsNominalValue { get; }

        bool SupportsLastTraded { get; }

		bool SupportsSwapBidAsk { get; }
		bool SupportsSpotBidAsk { get; }

		DateTime ValueDate { get; }

		/// <summary>
		/// ForwardDate has no setter; changing it goes through SetForwardDate, which also takes an
		/// instrument, and MinForwardDate and SupportedForwardDates sit beside it.
		/// </summary>
		bool SupportsForwards { get; }

		bool IsForwardDateValidForInstrument();

	    double SpotBid { get; }
		double SpotAsk { get; }
		double SwapBid { get; }
		double SwapAsk { get; }

		PriceMovement BidPriceMovement { get; }
		PriceMovement AskPriceMovement { get; }
		PriceAttributes PriceAttributes { get; }

		
		ForwardDate[] SupportedForwardDates { get; }

		DateTime SpotValueDate { get; }

		DateTime MinForwardDate { get; }

		ForwardDate ForwardDate { get; }
		void SetForwardDate(InstrumentData instrument, ForwardDate forwardDate);

		/// <summary>
		/// Takes an instrument and a ForwardDateType and returns an InstrumentData.
		/// </summary>
		InstrumentData GetInstrumentTradeableAsForwardIfPossible(InstrumentData instrument, ForwardDateType forexForward);


		/// <summary>
		/// Unlike the forex option contract, this one adds RequestAdvancedOrderTrade next to
		/// CanAdvancedOrderTrade.
		/// </summary>
		bool RequestTrade(BuySellType type);

		bool RequestAdvancedOrderTrade(AdvancedTradeType type);

		bool CanDirectTrade(BuySellType buySell);
		bool CanAdvancedOrderTrade(AdvancedTradeType trade);

		bool RequestQuote();

		bool SupportsRequestQuote { get; }

		bool SupportsDirectTrade(BuySellType buySell);
		bool CanQuickTrade(BuySellType buySell);
		bool GetHasAdvancedOrderPrices(AdvancedTradeType type);
		AdvancedTradeType CurrentQuickTrade(BuySellType buySell);

		bool CanRequestQuote { get; }

		/// <summary>
		/// The cancel and enable-quick-trade methods each have a matching Can property, as on the
		/// forex option contract.
		/// </summary>
		bool CanCancelQuoteRequest { get; }
		bool CanCancelEnableQuickTrade { get; }
		bool CanEnableQuickTrade { get; }

		bool CancelQuoteRequest();

		bool CancelEnableQuickTrade();

		bool EnableQuickTrade();

		/// <summary>
		/// SupportsMaxSlippage and EnableMaxSlippage are read-only, while UseMaxSlippage,
		/// MaxSlippageFormat and MaxSlippageValue are settable.
		/// </summary>
		bool SupportsMaxSlippage { get; }

		bool EnableMaxSlippage { get; }

		bool UseMaxSlippage { get; set; }

		DistanceFormat MaxSlippageFormat { get; set; }

		double MaxSlippageValue { get; set; }

		/// <summary>
		/// The advanced trade slippage prices are read-only, one for each side.
		/// </summary>
		double MaxSlippageAdvancedTradeSellPrice { get; }

		double MaxSlippageAdvancedTradeBuyPrice { get; }

		/// <summary>
		/// Takes its own DistanceFormat argument, separate from the settable MaxSlippageFormat.
		/// </summary>
		double GetMaxSlippageValue(DistanceFormat format);

		/// <summary>
		/// IInformationModel also has ShowEstimatedCfdPrice and EstimatedCfdPrice.
		/// </summary>
		bool UseEstimatedCfdPrice { get; }
	}
}
