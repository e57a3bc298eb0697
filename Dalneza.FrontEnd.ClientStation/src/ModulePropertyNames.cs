namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Represents module shared property names and thier meaning.
    /// </summary>
    /// <remarks>
    /// <para><b>Rules of thumb:</b></para>
    /// <para>ModuleName = value in "LastModuleName"</para>
    /// <para>ModuleVersion = value in "LastModuleVersion"</para>
    /// <para>Parameters order is important - always commit new ones to the end of the list.</para>
    /// <para>Default mode parameters (Default, Advance) can't be deleted.</para>
    /// <para>The list of basic parameters that are relevant to registered modules should be refreshed here.</para>
    /// </remarks>
    public static class ModulePropertyNames
    {
        /// <summary>
        /// Holds ClientId parameter name.
        /// </summary>
        /// <remarks>
        /// "STRING" - expects Client Id.
        /// </remarks>
        public const string ClientId = "ClientId";

        /// <summary>
        /// Holds Account parameter name.
        /// </summary>
        /// <remarks>
        /// "STRING" - expects Account.
        /// </remarks>
        public const string Account = "Account";

        /// <summary>
        /// Holds AccountGroupId parameter name.
        /// </summary>
        public const string AccountGroupId = "AccountGroupId";

        /// <summary>
        /// Holds Amount parameter name.
        /// </summary>
        /// <remarks>
        /// "FLOAT" - expects amount in shares.
        /// </remarks>
        public const string Amount = "Amount";

        /// <summary>
        /// Holds AmountValue parameter name.
        /// </summary>
        /// <remarks>
        /// "FLOAT" - expects amount in CurrencyUnits.
        /// </remarks>
        public const string AmountValue = "AmountValue";

        /// <summary>
        /// Holds AmountValueFormat parameter name.
        /// </summary>
        /// <remarks>
        /// "STR:2" - expects number of decimals.
        /// </remarks>
        public const string AmountValueFormat = "AmountValueFormat";

        /// <summary>
        /// Holds Duration parameter name.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects order duration.
        /// </remarks>
        public const string Duration = "Duration";

        /// <summary>
        /// Holds GreekShowFactor parameter name.
        /// </summary>
        /// <remarks>
        /// "FLOAT" - expects float between 0 and 1.
        /// </remarks>
        public const string GreekShowFactor = "GreekShowFactor";

        /// <summary>
        /// Holds Instrument parameter name.
        /// </summary>
        /// <remarks>
        /// "STRING" - expects exchange & symbol of an instrument.
        /// </remarks>
        public const string Instrument = "Instrument";

        /// <summary>
        /// Holds InstrumentForwardDate parameter name.
        /// </summary>
        /// <remarks>
        /// "STR:8" - expects instrument's forward date.
        /// </remarks>
        public const string InstrumentForwardDate = "InstrumentForwardDate";

        /// <summary>
        /// Holds InstrumentForwardDateType parameter name.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects instrument's forward date type.
        /// </remarks>
        public const string InstrumentForwardDateType = "InstrumentForwardDateType";

        /// <summary>
        /// Holds InstrumentType parameter name.
        /// </summary>
        /// <remarks>
        /// "STR:3" - expects selected instrument's types.
        /// </remarks>
        public const string InstrumentType = "InstrumentType";

        /// <summary>
        /// Holds OptionType parameter name.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects Option types.
        /// </remarks>
        public const string OptionType = "OptionType";

        /// <summary>
        /// Holds OrderAmount parameter name.
        /// </summary>
        /// <remarks>
        /// "FLOAT" - expects amount in shares in order's currency.
        /// </remarks>
        public const string OrderAmount = "OrderAmount";

        /// <summary>
        /// Holds OrderBuySell parameter name.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects 0 or 1.
        /// </remarks>
        public const string OrderBuySell = "OrderBuySell";

        /// <summary>
        /// Holds OrderDuration parameter name.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects order duration.
        /// </remarks>
        public const string OrderDuration = "OrderDuration";

        /// <summary>
        /// Holds OrderDurationPeriod parameter name.
        /// </summary>
        /// <remarks>
        /// "INT" - expects order duration's period.
        /// </remarks>
        public const string OrderDurationPeriod = "OrderDurationPeriod";

        /// <summary>
        /// Holds OrderExpiryDate parameter name.
        /// </summary>
        /// <remarks>
        /// "STR:8" - expects order expiry date.
        /// </remarks>
        public const string OrderExpiryDate = "OrderExpiryDate";

        /// <summary>
        /// Holds OrderType parameter name.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects LIMIT or BEST.
        /// </remarks>
        public const string OrderType = "OrderType";

        /// <summary>
        /// Name of the property for indicating AAOP information panel collapsed or expanded.
        /// </summary>
        public const string PanelAaopInfoCollapsed = "PanelAaopInfoCollapsed";

        /// <summary>
        /// Name of the property for indicating account panel collapsed or expanded.
        /// </summary>
        public const string PanelAccountCollapsed = "PanelAccountCollapsed";

        /// <summary>
        /// Indicates whether information panel is collapsed or not.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects I - collapsed, 'O' - expanded
        /// </remarks>
        public const string PanelInformationCollapsed = "PanelInformationCollapsed";

        /// <summary>
        /// Indicates whether information panel is visible or not.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects '0' - invisible, '1' - visible
        /// </remarks>
        public const string PanelInformationVisible = "PanelInformationVisible";

        /// <summary>
        /// Indicates whether greeks panel is collapsed or not.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects 'C' - collapsed, 'O' - expanded
        /// </remarks>
        public const string PanelGreeksCollapsed = "PanelGreeksCollapsed";

        /// <summary>
        /// Indicates whether greeks panel is visible or not.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects '0' - invisible, '1' - visible
        /// </remarks>
        public const string PanelGreeksVisible = "PanelGreeksVisible";

        /// <summary>
        /// Indicates whether margin panel is collapsed or not.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects 'C' - collapsed, 'O' - expanded
        /// </remarks>
        public const string PanelMarginCollapsed = "PanelMarginCollapsed";

        /// <summary>
        /// Name of the property for indicating trade margin panel collapsed or expanded.
        /// </summary>
        public const string PanelTradeMarginCollapsed = "PanelTradeMarginCollapsed";

        /// <summary>
        /// Name of the property for indicating order margin panel collapsed or expanded.
        /// </summary>
        public const string PanelOrderMarginCollapsed = "PanelOrderMarginCollapsed";

        /// <summary>
        /// Indicates whether margin panel is visible or not.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects '0' - invisible, '1' - visible
        /// </remarks>
        public const string PanelMarginVisible = "PanelMarginVisible";

        /// <summary>
        /// Indicates whether market depth panel is collapsed or not.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects 'C' - collapsed, 'O' - expanded
        /// </remarks>
        public const string PanelMarketDepthCollapsed = "PanelMarketDepthCollapsed";

        /// <summary>
        /// Indicates whether market depth panel is visible or not.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects '0' - invisible, '1' - visible
        /// </remarks>
        public const string PanelMarketDepthVisible = "PanelMarketDepthVisible";

        /// <summary>
        /// Indicates whether orders panel is collapsed or not.
        /// </summary>
        public const string PanelOrdersCollapsed = "PanelOrdersCollapsed";

        /// <summary>
        /// Indicates whether orders panel is visible or not.
        /// </summary>
        public const string PanelOrdersVisible = "PanelOrdersVisible";

        /// <summary>
        /// Indicates whether order summary panel is collapsed or not.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects 'C' - collapsed, 'O' - expanded
        /// </remarks>
        public const string PanelOrderSummaryCollapsed = "PanelOrderSummaryCollapsed";

        /// <summary>
        /// Indicates whether order summary panel is collapsed or not.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects 'C' - collapsed, 'O' - expanded
        /// </remarks>
        public const string PanelTradeSummaryCollapsed = "TradeSummaryPanelCollapsed";

        /// <summary>
        /// Indicates whether trading panel is visible or not.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects '0' - invisible, '1' - visible
        /// </remarks>
        public const string PanelTradingVisible = "PanelTradingVisible";

        /// <summary>
        /// Holds PreferredOrderDuration parameter name.
        /// </summary>
        public const string PreferredOrderDuration = "PreferredOrderDuration";

        /// <summary>
        /// Shows if this "Add Related Orders" section 
        /// should be initially visible or folded.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects '0' - invisible, '1' - visible
        /// </remarks>
        public const string ShowAddRelatedOrders = "ShowAddRelatedOrders";

        /// <summary>
        /// Indicates if "Add Related Orders" section 
        /// has been opened or closed by the user.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects '1' - set by user, '0' - set by forex options board
        /// </remarks>
        public const string ShowAddRelatedOrdersSetByUser = "ShowAddRelatedOrdersSetByUser";

        /// <summary>
        /// Shows if this "Delta Hedge" section 
        /// should be initially visible or folded.
        /// </summary>
        /// <remarks>
        /// "STR:1" - expects '0' - invisible, '1' - visible
        /// </remarks>
        public const string ShowDeltaHedge = "ShowDeltaHedge";

        /// <summary>
        /// Holds TrailingStep parameter name.
        /// </summary>
        public const string TrailingStep = "TrailingStep";

        /// <summary>
        /// Holds TrailingStopMode parameter name.
        /// </summary>
        public const string TrailingStopMode = "TrailingStopMode";

        /// <summary>
        /// "BOOL" - expects to use cash settlement instead of physical settlement.
        /// </summary>
        public const string CashSettled = "CashSettled";

        /// <summary>
        /// Holds the OpenClose parameter name.
        /// (e.g. 'Open', 'Auto <-> Open', 'Close, 'Auto <-> Close")
        /// </summary>
        public const string OpenClose = "OpenClose";

        /// <summary>
        /// Indicates whether the maximum slippage functionality is activated
        /// </summary>
        public const string UseMaxSlippage = "UseMaxSlippage";

        /// <summary>
        /// Holds MaxSlippage parameter name.
        /// </summary>
        public const string MaxSlippageFormat = "MaxSlippageFormat";

        /// <summary>
        /// Holds MaxSlippage parameter name.
        /// </summary>
        public const string MaxSlippageValue = "MaxSlippageValue";
    }
}
