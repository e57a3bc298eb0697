/*
 * Declares the order entry tab contract, extending ITradeTicketTabViewModel around a primary order
 * exposed as IOpenOrderItemAdapter. Its type, side with open or close, duration and trailing step
 * change through setter methods. Editing and cancelling go through ProcessEditOrder and
 * ProcessCancelOrder. Approval, disclaimer, state refresh and trade data updates reach subscribers
 * as events. Visible and enabled flags for price controls, trailing stops, stop limits and
 * sub-panels sit alongside.
 */
using System;

using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IOrderViewModel : ITradeTicketTabViewModel
    {
        event EventHandler RefreshState;
        event EventHandler<ApproveOrdersEventArgs> ApproveOrders;
        event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

        void ProcessEditOrder();
        void ProcessCancelOrder();

        IOpenOrderItemAdapter PrimaryOrder { get; }
        bool IsEditingOrders { get; }
        
        bool OrderIsValid { get; set; }
        bool Enabled { get; }

        bool PriceUpDownVisible { get; }

        bool TrailingStopPriceDistanceEnabled { get; }
        bool TrailingStopPriceDistanceVisible { get; }
        bool TrailingStopPriceChangeThresholdEnabled { get; }

        bool StopLimitVisible { get; }
        bool StopLimitEnabled { get; }
        bool EditOrdersPanelVisible { get; }
        bool ContractOptionsSelectorVisible { get; }
        bool UnderlyingLegsPanelVisible { get; }

        /// <summary>
        /// Three of these setters carry a userInteraction or setByUser flag, so user edits and
        /// programmatic changes pass through the same methods with their source marked.
        /// </summary>
        void SetPrimaryOrderType(OrderType type, bool userInteraction);
        void SetPrimaryOrderBuySellOpenCloseType(BuySellType buySell, OpenCloseType openClose);
        void SetPrimaryOrderDuration(DurationType type, DateTime date, Mits2.Communication.Clients.DurationPeriod period, bool userInteraction);
        void SetPrimaryOrderTrailingStep(double price, bool setByUser);

        bool RelatedOrderMenuItemEnabled();

        #region IOrderTradeBase

        bool CanPlaceOrder { get; }
        bool CanEnablePlaceOrder { get; }

        bool EnablePlaceOrder();

        bool EnableBeforeOrder { get; }

        double OrderId { get; }
        #endregion

        string OrderButtonText { get; }
        bool MarginPanelEnabledFromSettings { get; set; }
        bool RelatedOrdersPanelEnabledFromSettings { get; set; }

        string OrderPriceLabelText { get; }
        bool ShowMarketDepth { get; }
        event EventHandler TradeDataUpdated;
    }
}
