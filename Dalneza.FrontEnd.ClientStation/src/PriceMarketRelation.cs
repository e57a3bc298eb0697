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
        TooCloseToMarket,
        // The same relations under the names the price helper and the option validator use.
        InRangeAggressive = TooFarFromMarket,
        MarketEventBeforeOrder = TooFarFromMarket,
        None = OK,
        OrderBeforeMarketEvent = TooCloseToMarket,
        Outside = TooCloseToMarket,
    }
}
