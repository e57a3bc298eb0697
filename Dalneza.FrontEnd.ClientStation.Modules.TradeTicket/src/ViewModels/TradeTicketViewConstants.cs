namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    /// <summary>
    /// Names of the ticket's views (its tab pages), the values of the module's SelectedView.
    /// </summary>
    public static class TradeTicketViewConstants
    {
        public const string SpotTradeView = ModuleNames.SpotTradeViewName;
        public const string OrderView = ModuleNames.OrderViewName;
        public const string OptionView = ModuleNames.OptionViewName;
        public const string AlgorithmicOrderView = ModuleNames.AlgorithmicOrderViewName;
    }
}
