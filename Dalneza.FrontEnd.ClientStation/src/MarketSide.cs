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

        // Further members the callers use (the aliases last, so that no implicit value repeats one above).
        Both,
        Buy,
        BuyingSelling,
        LastTraded,
        Mid,
        Sell,
        SellingBuying,
        ASK = Ask,
        BID = Bid,
        Default = None,
        NA = None,
        Offer = Ask,
        Undecided = None,
        Undefined = None,
    }
}
