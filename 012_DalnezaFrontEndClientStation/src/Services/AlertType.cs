namespace Dalneza.FrontEnd.ClientStation.Services
{
    /// <summary>
    /// Values are implicit, so News2Alert is 0 and TradeMakerAlert is 1. Inserting members before
    /// them renumbers them.
    /// </summary>
    public enum AlertType {
        News2Alert,
        TradeMakerAlert
    }
}
