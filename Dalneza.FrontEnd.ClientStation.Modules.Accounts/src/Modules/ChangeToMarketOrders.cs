namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// "Trade.All.ChangeToMarketOrders": turns the limit orders named in the module parameters into
    /// market orders.
    /// </summary>
    public class ChangeToMarketOrders : ProcessOrders
    {
        protected override OrderProcessor CreateOrderProcessor()
        {
            return new ChangeToMarketOrderProcessor(ServiceProvider, ServerConnection.IsLoggedInStandard, Shell.IsTradingEnabled);
        }
    }
}
