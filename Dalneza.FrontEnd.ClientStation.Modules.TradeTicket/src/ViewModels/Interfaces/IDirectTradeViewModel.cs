/*
 * Declares a direct-trade tab contract that extends ITradeTicketTabViewModel. Trades are processed
 * per side or per AdvancedTradeType, each paired with a Can or Supports query taking the same
 * argument. Quote and quick-trade capability flags, bid and ask price movement, display flags and
 * maximum slippage state sit alongside.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IDirectTradeViewModel : ITradeTicketTabViewModel
    {
        bool ShowSpreadLabel { get; }

        bool ProcessLink();

        /// <summary>
        /// Two overloads, one for an advanced trade type and one for a plain buy or sell; both
        /// report their outcome as a bool.
        /// </summary>
        bool ProcessTrade(AdvancedTradeType type);
        bool ProcessTrade(BuySellType type);
        void ProcessCancel();

        bool CanQuickTrade(BuySellType buySell);
        bool GetHasAdvancedOrderPrices(AdvancedTradeType type);
        AdvancedTradeType CurrentQuickTrade(BuySellType buySell);
        bool EnableMaxSlippage { get; }

        bool SupportsDirectTrade(BuySellType buySell);

        bool CanDirectTrade(BuySellType buySell);
        bool CanAdvancedOrderTrade(AdvancedTradeType trade);

        bool CanRequestQuote { get; }
        bool CanCancelQuote { get; }
        bool CanEnableQuickTrade { get; }
        bool CanCancelEnableQuickTrade { get; }

        PriceMovement BidPriceMovement { get; }
        PriceMovement AskPriceMovement { get; }
        PriceAttributes PriceAttributes { get; }
        bool PriceBidEnabled { get; }
        bool PriceAskEnabled { get; }
        bool ShowBidPrice { get; }
        bool ShowAskPrice { get; }
        /// <summary>
        /// TradingKeyboardState and UseMaxSlippage are the only settable members this contract
        /// declares itself.
        /// </summary>
        TradingKeyboardState TradingKeyboardState { get; set; }

        OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade);
        TradingState TradingState { get; }
        bool UseMaxSlippage { get; set; }
        double MaxSlippageAdvancedTradeSellPrice { get; }
        double MaxSlippageAdvancedTradeBuyPrice { get; }
        /// <summary>
        /// Returns the maximum slippage in the requested DistanceFormat, next to the read-only buy
        /// and sell slippage prices for advanced trades above.
        /// </summary>
        double GetMaxSlippageValue(DistanceFormat format);
        int DisplayExchangeId { get; }

        bool UseEstimatedCfdPrice { get; }
    }
}
