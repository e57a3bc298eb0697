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
    LimitBuy = 9,
    LimitSell = 10,
    StopBuy = 11,
    StopSell = 12,
  }
}
