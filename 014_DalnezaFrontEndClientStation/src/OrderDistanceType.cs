namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// None is the default value, 0.
    /// </summary>
    public enum OrderDistanceType
    {
        None,
        Normal,
        TakeProfit,
        StopLoss,
        OpeningOrderToMarket,
        CloseOrderToMarket,
        StopOrderToMarket,
        TrailingStop,
        ProfitDistance,
        LossDistance,
        OrderPriceDistance,
        Pips,
    }
}
