namespace Dalneza.FrontEnd.ClientStation
{
    public enum MarketSide
    {
        /// <summary>
        /// None is the default value, 0, and means no side.
        /// </summary>
        None,
        Bid,
        Ask,
    }
}
