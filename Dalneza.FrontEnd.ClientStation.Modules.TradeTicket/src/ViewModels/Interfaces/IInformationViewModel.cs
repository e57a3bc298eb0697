/*
 * Declares the information panel contract of a trade ticket. It covers market, contract, cost,
 * nominal value, interest, value date, position, option and money market figures, exposed as
 * strings, most with a matching Visible or Show flag and some with tooltip or label text.
 * NetPositionAmount is the only numeric member. NoticeDate and LotSize are the only settable
 * values besides IsCollapsed. The panel is observable through INotifyPropertyChanged and
 * disposable.
 */
using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IInformationViewModel : INotifyPropertyChanged, IDisposable
    {
        bool IsVisible { get; }
        bool IsCollapsed { get; set; }

        /// <summary>
        /// Each day high and low figure comes with its own tooltip string, so hover text is
        /// supplied by the view model rather than built in the view.
        /// </summary>
        string DayHighBid { get; }
        string DayHighBidToolTip { get; }

        string DayLowAsk { get; }
        string DayLowAskToolTip { get; }
        
        string PercentChange { get; }

        string LastTradingDate { get; }
        string ExpiryDate { get; }
        string NoticeDate { get; set; }
        string LotSize { get; set; }
        string NoticeDateToolTip { get; }
        string LastTradingDateToolTip { get; }
        string ExpiryDateToolTip { get; }
        
        string OpenInterest { get; }
        string ExerciseStyle { get; }
        string SettlementStyle { get; }
        bool DayHighBidVisible { get; }

        string LastPrice { get; }
        bool LastTradedVisible { get; }
        string LastTradedToolTip { get; }

        bool DayLowAskVisible { get; }
        bool PercentChangeVisible { get; }

        bool LastTradingDateVisible { get; }
        bool ExpiryDateVisible { get; }
        bool NoticeDateVisible { get; }
        bool LotSizeVisible { get; }
        bool OpenInterestVisible { get; }
        bool ExerciseStyleVisible { get; }
        bool SettlementStyleVisible { get; }

        /// <summary>
        /// Costs, interest and nominal values come in sell, buy or bid and ask, order and single
        /// spot variants, with the read-only SingleSpotMode flag declared further down beside their
        /// visibility flags.
        /// </summary>
        string CostIfFilled { get; }
        string CostToolTip { get; }

        string NominalOrderValue { get; }
        string NominalValueBid { get; }
        string NominalValueAsk { get; }
        string NominalValueSingleSpot { get; }

        string CostSell { get; }
        string CostBuy { get; }
        string CostSingleSpot { get; }
        string SellInterest { get; }
        string SingleSpotInterest { get; }
        string BuyInterest { get; }
        string OrderInterest { get; }
        string SellBorrowingCost { get; }
        string OrderBorrowingCost { get; }
        string Summary { get; }
        string ValueDate { get; }
        string BidAsk { get; }
        string BidAskTooltipText { get; }
        string NetPosition { get; }
        string NetOrders { get; }
        string EstimatedCfdPrice { get; }

        bool BorrowingCostVisible { get; }
        bool InterestVisible { get; }
        bool OrderValuesVisible { get; }
        bool SingleSpotMode { get; }
        bool ValueDateVisible { get; }
        bool CostsVisible { get; }
        bool NominalValueVisible { get; }
        bool BidAskVisible { get; }
        bool NetPositionVisible { get; }
        bool NetOrdersVisible { get; }
        bool EstimatedCfdPriceVisible { get; }

        /// <summary>
        /// Captions are properties rather than fixed view text, so the view model supplies them.
        /// </summary>
        string BidAskLabelText { get; }
        string PremiumLabelText { get; }
        string CostsLabelText { get; }
        bool ShowCostLabelAsLink { get; }
        string NominalValueLabelText { get; }
        string InterestLabelText { get; }
        string BorrowingCostLabelText { get; }
        string ValueDateLabelText { get; }

        /// <summary>
        /// Carries the position as a number beside the NetPosition string, for callers that need
        /// the value rather than the text.
        /// </summary>
        double NetPositionAmount { get; }
        string ValueDateToolTip { get;}
        //
        // Options
        //
        string Premium { get;}

        string Breakeven { get; }
        string ReturnIfBuy { get; }
        string PremiumDate { get; }
        string PremiumDateToolTip { get; }
        
        //
        // Money Markets
        //
        string SpotBidAsk { get; }
        string SwapBidAsk { get; }
        
        /// <summary>
        /// The option and money market groups use Show flags in the same way the other groups use
        /// Visible flags.
        /// </summary>
        bool ShowBreakeven { get; }
        bool ShowReturnIfBuy { get; }
        bool ShowPremiums { get; }
        bool ShowSwapBidAsk { get; }
        bool ShowSpotBidAsk { get; }

        bool UnderlyingInstrumentVisible { get; }
        string UnderlyingInstrument { get; }

        bool ContractSizeVisible { get; }
        string ContractSize { get; }

        /// <summary>
        /// BoxedPrice follows the same flag-and-string pairing as the other figures.
        /// </summary>
        bool ShowBoxedPrice { get; }
        string BoxedPrice { get; }
    }
}
