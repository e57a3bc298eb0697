using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class IconsUIHelper
    {
        /// <summary>
        /// Returns the index of the appropriate icon in the groupIconList
        /// corresponding to the order settings.
        /// </summary>
        public static int GetOrderIconId(OrderType orderType, int relatedPositionId, BuySellType buySell, bool isNonWorkingOrder)
        {
            // The index of the picture for the order.
            int imageIndex = 0;
            // A non-zero related position means a protecting order, which takes precedence over
            // the non-working and pending checks.
            if (relatedPositionId != 0)
            {
                // if the order has a related position it's protecting order.
                if (buySell != BuySellType.Sell)
                {
                    // for buy orders
                    if (orderType.IsTrailingStopOrder())
                    {
                        // trailing stop order
                        imageIndex = 244;
                    }
                    else if (orderType.IsStopOrder())
                    {
                        // any other stop order
                        imageIndex = 203;
                    }
                    else
                    {
                        // limit and market orders
                        imageIndex = 202;
                    }
                }
                else
                {
                    // for sell orders
                    if (orderType.IsTrailingStopOrder())
                    {
                        // trailing stop order
                        imageIndex = 245;
                    }
                    else if (orderType.IsStopOrder())
                    {
                        // any other stop order
                        imageIndex = 241;
                    }
                    else
                    {
                        // limit and market orders
                        imageIndex = 240;
                    }
                }
            }
            else
            {
                // if the order is non-working
                if (isNonWorkingOrder)
                {
                    // Non-working orders do not distinguish trailing stops from other stops; both
                    // get the stop icon.
                    if (buySell != BuySellType.Sell)
                    {
                        // buy order
                        if (orderType.IsStopOrder())
                        {
                            // any non-working stop order
                            imageIndex = 232;
                        }
                        else
                        {
                            // limit and market orders
                            imageIndex = 231;
                        }
                    }
                    else
                    {
                        // sell order
                        if (orderType.IsStopOrder())
                        {
                            // any non-working stop order
                            imageIndex = 239;
                        }
                        else
                        {
                            // limit and market orders
                            imageIndex = 238;
                        }
                    }
                }
                else
                {
                    // if the order can be pending
                    if (orderType.IsTrailingStopOrder())
                    {
                        // the trailing stop order
                        if (buySell != BuySellType.Sell)
                        {
                            // buy order
                            imageIndex = 242;
                        }
                        else
                        {
                            // sell order
                            imageIndex = 243;
                        }
                    }
                    else if (orderType == OrderType.OneCancelsOther)
                    {
                        // One-cancels-other orders get their own buy and sell icons, checked
                        // before the general stop test.
                        if (buySell != BuySellType.Sell)
                        {
                            imageIndex = 251;
                        }
                        else
                        {
                            imageIndex = 252;
                        }
                    }
                    else if (orderType.IsAlgorithmicStopOrder())
                    {
                        // Algorithmic stops are tested before the generic IsStopOrder branch, so
                        // they keep their own icons.
                        if (buySell != BuySellType.Sell)
                        {
                            imageIndex = 265;
                        }
                        else
                        {
                            imageIndex = 266;
                        }
                    }
                    else
                    {
                        // The order is pending
                        if (buySell != BuySellType.Sell)
                        {
                            // buy order
                            if (orderType.IsStopOrder())
                            {
                                // any stop order
                                imageIndex = 230;
                            }
                            else
                                if (orderType == OrderType.Limit)
                                {
                                    // limit orders
                                    imageIndex = 229;
                                }
                        }
                        else
                        {
                            // sell order
                            if (orderType.IsStopOrder())
                            {
                                // any stop order
                                imageIndex = 237;
                            }
                            else
                                if (orderType == OrderType.Limit)
                                {
                                    // limit orders
                                    imageIndex = 236;
                                }
                        }
                    }
                }
            }
            // Pending market orders and other unmatched types fall through with index 0.
            return imageIndex;
        }
    }
}
