namespace Dalneza.FrontEnd.ClientStation
{
    public enum TradingState
    {
        None,
        Enabled,
        Disabled
    }
}
