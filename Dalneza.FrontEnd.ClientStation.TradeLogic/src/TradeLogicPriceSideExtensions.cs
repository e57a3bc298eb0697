/*
 * Side-based accessors for the dealer price type and the dealer price of any trade logic, with bid
 * and ask shortcuts. Each accessor picks the bid or ask field by side, and the shortcuts just pass
 * a fixed side to GetDealerPrice.
 */
#region

#endregion

namespace Dalneza.FrontEnd.ClientStation
{
    public static class TradeLogicPriceSideExtensions
    {
        #region Public Methods

        public static Mits2.Communication.Clients.PriceType GetPriceType(this ITradeLogic tradelogic, MarketSide side)
        {
            switch (side)
            {
                case MarketSide.Bid:
                    return tradelogic.DealerBidPriceType;
                case MarketSide.Ask:
                    return tradelogic.DealerAskPriceType;
                default:
                    // Any side other than Bid or Ask gets a single price type joined from both
                    // dealer types by TradeHelper.
                    return Mits2.Communication.Clients.TradeHelper.GetJoinedPriceType(tradelogic.DealerBidPriceType, tradelogic.DealerAskPriceType);
            }
        }

        public static Price GetDealerPrice(this ITradeLogic tradelogic, MarketSide side)
        {
            switch (side)
            {
                case MarketSide.Bid:
                    return new Price(tradelogic.DealerBidPrice, tradelogic.DealerBidPriceType, tradelogic.DisplayExchangeId);
                case MarketSide.Ask:
                    return new Price(tradelogic.DealerAskPrice, tradelogic.DealerAskPriceType, tradelogic.DisplayExchangeId);
                default:
                    // An unsupported side gives a default Price. This differs from GetPriceType,
                    // which combines both sides instead.
                    return new Price();
            }
        }

        public static Price GetDealerBid(this ITradeLogic tradelogic)
        {
            return GetDealerPrice(tradelogic, MarketSide.Bid);
        }

        public static Price GetDealerAsk(this ITradeLogic tradelogic)
        {
            return GetDealerPrice(tradelogic, MarketSide.Ask);
        }

        #endregion
    }
}
