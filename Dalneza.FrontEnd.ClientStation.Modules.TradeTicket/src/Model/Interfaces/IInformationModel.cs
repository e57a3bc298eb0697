/*
 * Describes the model behind a ticket's information panel, with read-only figures such as day
 * range, costs, interest, premiums, breakevens, boxed price and spot and swap prices. Many figures
 * have a Show flag named after them, and those flags are read-only, so which items appear comes
 * from the implementation. Changes are signalled both through TradeDataUpdated and through
 * INotifyPropertyChanged. RequireTradeFeed and InformationPanelCollapsed are the only members this
 * interface itself lets a caller set.
 */
using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	public interface IInformationModel : ITabModel, IAccountProvider, IInstrumentProvider, 
		INotifyPropertyChanged, INetValueProvider
	{
		/// <summary>
		/// A plain EventHandler with no payload; listeners re-read the properties they need after
		/// it fires.
		/// </summary>
		event EventHandler TradeDataUpdated;

		double DayHighBid { get; }
		double DayLowAsk { get; }
		int DisplayExchangeId { get; }
		double PercentChange { get; }
		double OpenInterest { get; }

		bool RequireTradeFeed { get; set; }

		/// <summary>
		/// Each Show flag pairs with a figure below or with a Supports flag on
		/// IOrderTradeInterface, such as ShowDayHighBid and SupportsDayHighBid.
		/// </summary>
		bool ShowDayHighBid { get; }
		bool ShowDayLowAsk { get; }
		bool ShowPercentChange { get; }
		bool ShowLastTradingDate { get; }
		bool ShowExpiryDate { get; }
		bool ShowNoticeDate { get; }
		bool ShowLotSize { get; }
		bool ShowOpenInterest { get; }
		bool ShowExerciseStyle { get; }
		bool ShowSettlementStyle { get; }
		bool ShowLastTraded { get; }
		bool ShowNetPosition { get; }
		bool ShowNetOrders { get; }
		
		bool ShowContractSize { get; }
		bool ShowUnderlyingInstrument { get; }
		bool ShowBorrowingCost { get; }
		bool ShowInterest { get; }
		bool ShowOrderValues { get; }
		bool ShowSingleSpotCost { get; }
		bool ShowValueDate { get; }
		bool ShowCosts { get; }
		bool ShowNominalValue { get; }
		bool InterestRatesValid { get; }
		bool UseOneDayInterestDecimals { get; }
		bool ShowEstimatedCfdPrice { get; }
		bool ShowBidAsk { get; }
		bool UseBidAskCurrency { get; }
		bool ShowSpotBidAsk { get; }
		bool ShowSwapBidAsk { get; }
		bool UseDualNetPositionFormat { get; }

		/// <summary>
		/// Costs are given per side and as CostIfFilled; CostsCurrencyUnit below carries their
		/// currency.
		/// </summary>
		double BuyCost { get; }
		double SellCost { get; }
		double CostIfFilled { get; }

		
		double OrderInterest { get; }

		PriceValidity OrderPriceValidity { get; }

		double BuyInterest { get; }
		double SellInterest { get; }

		double BorrowingCost { get; }
		double EstimatedCfdPrice { get; }
		int OneDayInterestDecimals { get; }
		DateTime ValueDate { get; }
		double SpotBid { get; }
		double SpotAsk { get; }
		double SwapBid { get; }
		double SwapAsk { get; }

		double LastPrice { get; }

		string CostsCurrencyUnit { get; }
		bool ShowCostLabelAsLink { get; }
		string PriceCurrencyUnit { get; }

		/// <summary>
		/// Bid and ask each come as a price, a PriceType and a PriceValidity, so a consumer can
		/// read the kind and validity next to the number.
		/// </summary>
		double BidPrice { get; }
		PriceType BidPriceType { get; }
		PriceValidity BidPriceValidity { get; }
		double AskPrice { get; }
		PriceType AskPriceType { get; }
		PriceValidity AskPriceValidity { get; }

		bool IsValidForForexOption { get; }

		/// <summary>
		/// The option-related premiums and breakevens also follow the value-plus-Show-flag pattern,
		/// with IsValidForForexOption above.
		/// </summary>
		bool ShowBuyPremium { get; }
		bool ShowSellPremium { get; }
		bool ShowBuyBreakeven { get; }
		bool ShowSellBreakeven { get; }
		bool ShowBreakeven { get; }
		bool ShowPremiums { get; }
		bool ShowReturnIfBuy { get; }
		bool UseTradeCurrency { get; }

		double BuyPremium { get; }
		double SellPremium { get; }
		double BuyBreakeven { get; }
		double SellBreakeven { get; }
		DateTime PremiumDate { get; }

		double ReturnIfBuy { get; }

        double BoxedPrice { get; }
        bool ShowBoxedPrice { get; }

		/// <summary>
		/// The same pair of a settable collapsed flag and a read-only enabled-from-state flag
		/// recurs in the Greeks, margin, related orders and market rates models.
		/// </summary>
		bool InformationPanelCollapsed { get; set; }
		bool InformationPanelEnabledFromState { get; }

		bool ImpactsLongNet { get; }
		/// <summary>
		/// The only method this interface declares, asked once for each order type.
		/// </summary>
		bool IsSupportedOrderType(OrderType orderType);
	}
}
