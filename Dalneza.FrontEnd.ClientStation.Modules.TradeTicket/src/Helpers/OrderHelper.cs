/*
 * Static helpers that choose an order type from the types an instrument supports, and that derive
 * a minimum order value and quantity from a USD minimum. GetSuggestedOrderType keeps the desired
 * type when it is supported. For a trailing-stop request, it falls back to the first supported
 * trailing stop, and if that one is side-specific, it prefers the variant matching the buy/sell
 * side.
 */
using System;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Helpers
{
    public static class OrderHelper
    {
        /// <summary>
        /// Returns false with Unknown for a null or empty supported list. Returns true with the
        /// desired type when that type is listed. A type that is unsupported and not a trailing
        /// stop also ends false.
        /// </summary>
        public static bool GetSuggestedOrderType(OrderType desiredType, OrderType[] supportedTypes, BuySellType buySell, out OrderType suggestedType)
        {
            suggestedType = OrderType.Unknown;
            if (supportedTypes == null || supportedTypes.Length == 0)
            {
                return false;
            }

            var supportedTypesList = supportedTypes.ToList();

            if (supportedTypesList.Contains(desiredType))
            {
                suggestedType = desiredType;
                return true;
            }

            if (TradeHelper.IsTrailingStopOrder(desiredType))
            {
                OrderType supportedTrailingStop = supportedTypes.Where(x => TradeHelper.IsTrailingStopOrder(x)).FirstOrDefault();
                // Only side-specific variants get swapped; a generic trailing stop is kept.
                // Example: a Sell request with [TrailingStopBuy, TrailingStopSell] supported first
                // finds TrailingStopBuy, then switches to TrailingStopSell.
                if (supportedTrailingStop == OrderType.TrailingStopBuy ||
                    supportedTrailingStop == OrderType.TrailingStopSell)
                {
                    supportedTrailingStop = GetTrailingStopForBuySellType(buySell, supportedTrailingStop, supportedTypes);
                }

                suggestedType = supportedTrailingStop;
            }

            return suggestedType != OrderType.Unknown;
        }

        /// <summary>
        /// Example: a rate of 1.25 and a 1000 USD minimum give a minimum value of 800. At an order
        /// price of 30 that is 26.67 units, which rounds up to 27. A NaN or non-positive price
        /// returns NaN.
        /// </summary>
        public static double GetMinimumOrderQuantity(double usdPriceExchangeRate, double minimumOrderValueUsd, double orderPrice)
        {
            double minOrderValue = GetMinimumOrderValue(usdPriceExchangeRate, minimumOrderValueUsd);
            if (Double.IsNaN(orderPrice)
                || orderPrice <= 0)
            {
                return Double.NaN;
            }

            return Math.Ceiling(minOrderValue/orderPrice);
        }

        public static double GetMinimumOrderValue(double usdPriceExchangeRate, double minimumOrderValueUsd)
        {
            // A NaN or zero rate returns the USD amount unconverted, which also avoids dividing by
            // zero.
            if ( Double.IsNaN(usdPriceExchangeRate) || usdPriceExchangeRate == 0.0)
            {
                return minimumOrderValueUsd;
            }

            double minimumOrderValue = minimumOrderValueUsd / usdPriceExchangeRate;
            return minimumOrderValue;
        }

        /// <summary>
        /// Returns the side-matching trailing stop if it is listed, otherwise the proposed type
        /// unchanged.
        /// </summary>
        private static OrderType GetTrailingStopForBuySellType(BuySellType buySell, OrderType proposedType, OrderType[] supportedTypes)
        {
            OrderType preferredStopForAction = buySell == BuySellType.Sell
                ? OrderType.TrailingStopSell
                : OrderType.TrailingStopBuy;
            if (supportedTypes == null || !supportedTypes.ToList().Contains(preferredStopForAction))
                return proposedType;

            return preferredStopForAction;
        }
    }
}
