using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// Turns a market depth book into the MarketDepthInfo of the price events and into the level
    /// fields of the trade feed.
    /// </summary>
    internal static class MarketDepthHelper
    {
        public static MarketDepthInfo GetMarketDepthInfo(MarketDepthBook book)
        {
            return new MarketDepthInfo(
                GetLevels(book.NoOfBids, book.BidsArray, book.BidSizesArray, book.BidOrdersArray, book.UsingOrders),
                GetLevels(book.NoOfOffers, book.AsksArray, book.AskSizesArray, book.AskOrdersArray, book.UsingOrders));
        }

        /// <summary>
        /// Price, size and (with order counts) orders of every level; the fields of levels the
        /// book does not fill are sent empty, so earlier values are cleared.
        /// </summary>
        public static IList<FeedData> GetMarketDepthFieldUpdates(MarketDepthInfo marketDepthInfo, bool usingOrders)
        {
            var updates = new List<FeedData>();
            AddLevelFields(updates, marketDepthInfo.BidInfo, TradeFeedField.BidLevel1, TradeFeedField.BidSizeLevel1, TradeFeedField.BidOrdersLevel1, usingOrders);
            AddLevelFields(updates, marketDepthInfo.AskInfo, TradeFeedField.AskLevel1, TradeFeedField.AskSizeLevel1, TradeFeedField.AskOrdersLevel1, usingOrders);
            return updates;
        }

        private static MarketLevelInfo[] GetLevels(int count, double[] prices, int[] sizes, int[] orders, bool usingOrders)
        {
            var levels = new MarketLevelInfo[count];
            for (int i = 0; i < count; i++)
            {
                levels[i] = usingOrders ? new MarketLevelInfo(prices[i], sizes[i], orders[i]) : new MarketLevelInfo(prices[i], sizes[i]);
            }
            return levels;
        }

        private static void AddLevelFields(ICollection<FeedData> updates, MarketInfo side, TradeFeedField price, TradeFeedField size, TradeFeedField orders, bool usingOrders)
        {
            for (int i = 0; i < MarketDepthBook.MaxLevels; i++)
            {
                bool present = i < side.LevelCount;
                updates.Add(present ? new FeedData(price + i, side[i].Price) : new FeedData(price + i));
                updates.Add(present ? new FeedData(size + i, side[i].Size) : new FeedData(size + i));
                if (usingOrders)
                    updates.Add(present ? new FeedData(orders + i, side[i].OrderCount) : new FeedData(orders + i));
            }
        }
    }
}
