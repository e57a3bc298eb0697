namespace Dalneza.FrontEnd.ClientStation
{
  /// <summary>
  /// The numeric values are explicit, so reordering members does not change them.
  /// </summary>
  public enum AdvancedTradeType
  {
    None = 0,
    BuyOffer = 1,
    JoinBid = 2,
    SellBid = 3,
    JoinOffer = 4,
    BuyMarket = 5,
    SellMarket = 6,
    BuyMaxSlippage = 7,
    SellMaxSlippage = 8,

    // Names the callers use: price taking (at the other side) and order on the line (joining the own side).
    PTBuy = BuyOffer,
    PTSell = SellBid,
    OTLBuy = JoinBid,
    OTLSell = JoinOffer,
    LimitBuy = 9,
    LimitSell = 10,
    StopBuy = 11,
    StopSell = 12,
    // Names the callers use: the trade at the other side's price, joining a side, the order on the own side.
    BuyAtOffer = BuyOffer,
    SellAtBid = SellBid,
    BuyAtOfferJoin = JoinOffer,
    SellAtBidJoin = JoinBid,
    BuyOrder = JoinBid,
    SellOrder = JoinOffer,
    ImOverBid = BuyOffer,
    Behind = JoinBid,
    ImUnderAsk = SellBid,
    Around = JoinOffer,

    // Names the forex close windows use for the trades that close at the market: at the other side's price or at market.
    OrderTrade = BuyOffer,
    StopBreakout = BuyMarket,
    StopLoss = SellBid,
    LimitBreakout = SellMarket,
    StopLossBuy = BuyMarket,
    StopLossSell = SellMarket,
    // Names the trade ticket (TradeTicket) uses: the trade at the other side's price, joining a side, the
    // trades at market that the stop and loss buttons make, the strategy total prices.
    Buy = BuyOffer,
    Sell = SellBid,
    JOINBID = JoinBid,
    JOINOFFER = JoinOffer,
    MARKETSTOP = BuyMarket,
    MARKETLOSS = SellMarket,
    TotPrcAsk = BuyOffer,
    TotPrcBid = SellBid,
    // Trades of their own that the ticket offers where a logic allows them.
    TimedMarketOrder = 13,
    ShortMarket = 14,
    Open = 15,
    Roll = 16,
    Close = 17,
    Resize = 18,

    // Names the futures ticket uses: the trade at the other side's price, and the net working order joining the own side.
    AdvancedTradeBuy = BuyOffer,
    AdvancedTradeSell = SellBid,
    NetWorkingOrderBuy = JoinBid,
    NetWorkingOrderSell = JoinOffer,
  }
}
