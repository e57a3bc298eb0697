namespace Dalneza.FrontEnd.ClientStation
{
    public enum PriceMarketRelation
    {
        /// <summary>
        /// OK is the default value, 0.
        /// </summary>
        OK,
        TooFarInMarket,
        TooFarFromMarket,

        // Further members the callers use.
        InRangeAggressive,
        MarketEventBeforeOrder,
        None,
        OrderBeforeMarketEvent,
        Outside,
        TooCloseToMarket,
    }
}
