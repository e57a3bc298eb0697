/*
 * Builds bid and ask Price values from the market prices of a CFD trade logic. Both public
 * accessors route to one private switch. It pairs the market figure for a side with the dealer
 * price type for that same side and with the display exchange id.
 */
#region

#endregion

namespace Dalneza.FrontEnd.ClientStation
{
    public static class CfdTradeLogicPriceSideExtensions
    {
        private static Price GetMarketPrice(this ICfdTradeLogic tradelogic, MarketSide side)
        {
            switch (side)
            {
                case MarketSide.Bid:
                    return new Price(tradelogic.MarketBidPrice, tradelogic.DealerBidPriceType, tradelogic.DisplayExchangeId);
                case MarketSide.Ask:
                    return new Price(tradelogic.MarketAskPrice, tradelogic.DealerAskPriceType, tradelogic.DisplayExchangeId);
                // Any side other than Bid or Ask yields a default-constructed Price, not an error.
                default:
                    return new Price();
            }
        }

        public static Price GetMarketBid(this ICfdTradeLogic tradelogic)
        {
            return GetMarketPrice(tradelogic, MarketSide.Bid);
        }

        public static Price GetMarketAsk(this ICfdTradeLogic tradelogic)
        {
            return GetMarketPrice(tradelogic, MarketSide.Ask);
        }
    }
}
