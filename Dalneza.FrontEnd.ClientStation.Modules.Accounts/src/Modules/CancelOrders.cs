namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// "Trade.All.CancelOrders": cancels the open orders named in the module parameters. The class
    /// name stays within that module name, so ProcessOrders shows the cancel wording of the
    /// trade maker warning.
    /// </summary>
    public class CancelOrders : ProcessOrders
    {
        protected override OrderProcessor CreateOrderProcessor()
        {
            return new CancelOrderProcessor(ServiceProvider, ServerConnection.IsLoggedInStandard, Shell.IsTradingEnabled);
        }
    }
}
