/*
 * Ticket model for forex options. It covers option type, expiry and cut, strike, barriers, cash
 * settlement and contract size, plus prices, quote requests and trade actions. Market rates and
 * Greeks, allocation, margin, information and net value come from inherited interfaces. Strike and
 * barriers are read as properties but changed through Set methods, while option type, expiry, cut
 * and cash settlement are settable properties.
 */
using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IForexOptionModel : IMarketRatesAndGreeksModel, ITabModel, IAccountProvider,
        IInstrumentProvider, INotifyPropertyChanged, IAllocationModel, IMarginProvider, IInformationModel, INetValueProvider, IDisposable
    {
        event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;
        bool Enabled { get; }
        Boolean ArePricesValid { get; }

        Boolean PriceBidEnabled { get; }

        Boolean PriceAskEnabled { get; }

        OptionType OptionType { get; set; }

        PutCallType PutCallType { get; }

        DateTime ExpiryDate { get; set; }

        DateTime MinExpiryDate { get; }

        ExpirationCut ExpirationCut { get; set; }

        bool ShowExpirationCut { get; set; }

        double Strike { get; }

        void SetStrike(double value);

		double OptionContractSize { get; }

        double UpperBarrier { get; }

        void SetUpperBarrier(double value);

        double LowerBarrier { get; }

        void SetLowerBarrier(double value);

        /// <summary>
        /// Each barrier has its own active flag alongside its value.
        /// </summary>
        Boolean IsUpperBarrierActive { get; set; }

        Boolean IsLowerBarrierActive { get; set; }

        Boolean CashSettled { get; set; }

        ForexOptionModuleMode OptionModuleMode { get; }

        OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade);

        Boolean OpenDeltaHedgeAfterTrade { get; set; }
		Boolean EnableAmount { get; }

        bool IsDeltaHedgeAllowed { get; }

        /// <summary>
        /// ProcessTrade has two overloads: one takes a buy or sell side, the other an advanced
        /// trade type. Both return a bool.
        /// </summary>
        bool ProcessTrade(BuySellType type);

        bool ProcessTrade(AdvancedTradeType type);

        void ProcessCancel();

        bool IsTradingEnabled { get; }

        bool ProcessLink();

        PriceMovement BidPriceMovement { get; }

        PriceMovement AskPriceMovement { get; }

        bool SupportsRequestQuote { get; }

		bool SupportsDirectTrade(BuySellType buySell);

        bool CanQuickTrade(BuySellType buySell);

        bool GetHasAdvancedOrderPrices(AdvancedTradeType type);

        /// <summary>
        /// Maps a side to the advanced trade type currently in use for quick trading on that side.
        /// </summary>
        AdvancedTradeType CurrentQuickTrade(BuySellType buySell);

        bool EnableMaxSlippage { get; }

        bool CanDirectTrade(BuySellType buySell);

        bool CanAdvancedOrderTrade(AdvancedTradeType trade);

        /// <summary>
        /// Quote requests and quick trade each come as a pair of checks, one to start the action
        /// and one to cancel it.
        /// </summary>
        bool CanRequestQuote { get; }

        bool CanCancelQuote { get; }

        bool CanEnableQuickTrade { get; }

        bool CanCancelEnableQuickTrade { get; }

        PriceAttributes PriceAttributes { get; }

        bool ShowBidPrice { get; }

        bool ShowAskPrice { get; }

        bool ShowSpreadLabel { get; }

        ICollection<OptionType> FilterLegalOptionTypes();

        /// <summary>
        /// Takes the forex-option trade interface, in the same way that the algorithmic model takes
        /// its own kind.
        /// </summary>
        void SetTradeInterface(IForexOptionTradeInterface tradeInterface);
    }
}
