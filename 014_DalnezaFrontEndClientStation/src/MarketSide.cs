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

        // Further members the callers use.
        ASK = Ask,
        BID = Bid,
        Both,
        Buy,
        BuyingSelling,
        Default = None,
        LastTraded,
        Mid,
        NA = None,
        Offer,
        Sell,
        SellingBuying,
        Undecided = None,
        Undefined = None,
    }
}
