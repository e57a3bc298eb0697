namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Set if instrument is tradeable by board pad (check against Dark Pool and max change)
    /// </summary>
    public enum PriceMarketLevel
    {
        /// <summary>
        /// None is the default value, 0.
        /// </summary>
        None,
        Above,
        Below,

        // Further members the callers use: the price helper's first level is above the market.
        AboveMarket = Above,
        First = Above,
        Max = Above,
        Second = Below,
    }
}
