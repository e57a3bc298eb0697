/*
 * Extends the basic module properties with settable collapsed and visible flags for the order,
 * trade, information and greeks panels. It adds order-entry values: amounts, side, order type,
 * duration, expiry, trailing-stop mode, allocation key and price.
 */
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public interface IProvideAdvancedModuleProperties : IProvideModuleProperties
    {
        bool PanelOrdersCollapsed { get; set; }
        bool PanelInformationCollapsed { get; set; }
        bool PanelGreeksCollapsed { get; set; }
        bool PanelOrderSummaryCollapsed { get; set; }
        bool PanelOrderMarginCollapsed { get; set; }
        bool PanelTradeSummaryCollapsed { get; set; }
        bool PanelTradeMarginCollapsed { get; set; }
        bool PanelOrdersVisible { get; set; }
        bool PanelTradeVisible { get; set; }
        bool PanelInformationVisible { get; set; }
        bool PanelGreeksVisible { get; set; }

        double TradeAmmount { get; set; }
        double OrderAmount { get; set; }
        OrderBuySellType ContractOptionsBuySellType { get; set; }
        OrderType OrderType { get; set; }
        DurationType DurationType { get; set; }
        DateTime OrderExpiryDate { get; set; }
        DurationPeriod OrderDurationPeriod { get; set; }
        TrailingStopMode OrderTrailingStopMode { get; set; }
        int AllocationKeyId { get; set; }
        double OrderPrice { get; set; }
        /// <summary>
        /// Read-only, unlike every other member here, so only the implementer sets it.
        /// </summary>
        bool Initializing { get; }
    }
}
