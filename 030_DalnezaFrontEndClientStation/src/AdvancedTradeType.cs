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

    // Further members the callers use: the stop and breakout order prices of the closing windows.
    StopBuy = 9,
    StopLossBuy = 10,
    StopSell = 11,
    StopLossSell = 12,
    OrderTrade = 13,
    StopBreakout = 14,
    StopLoss = 15,
    LimitBreakout = 16,
  }
}
