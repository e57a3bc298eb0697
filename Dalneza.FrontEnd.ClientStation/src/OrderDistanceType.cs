/*
 * Kinds of order distance, two of which are aliases.
 */
namespace Dalneza.FrontEnd.ClientStation
{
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
        OrderPriceDistance,
        Pips,
        /// <summary>
        /// ProfitDistance equals CloseOrderToMarket (5), and LossDistance equals StopOrderToMarket
        /// (6), so their values cannot be told apart.
        /// </summary>
        ProfitDistance = CloseOrderToMarket,
        LossDistance = StopOrderToMarket,
    }
}
