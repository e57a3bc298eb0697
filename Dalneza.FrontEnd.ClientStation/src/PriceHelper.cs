using System;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Real = System.Double;

namespace Dalneza.FrontEnd.ClientStation
{

    /// <summary>
    /// Helper class with methods for calculation of prices.
    /// </summary>
    public static class PriceHelper
    {
		private static IShell Shell => ClientStation.Shell;

		// StopLimitPriceTickDistance used to calculate default StopLimitPrice for stop-limit orders
        private const int StopLimitPriceTickDistance = 10;
        private const int FuturesStopLimitPriceTickDistance = 3;

		/// <summary>
		/// Sentinel meaning "no price entered, suggest one". Double.Epsilon is the smallest
		/// positive double, so this is the negative value closest to zero. It can never be a valid
		/// positive price. Test for it with IsNaNOrAutoSuggestPriceValue rather than by comparing
		/// against a literal.
		/// </summary>
		public const Real AutoSuggestPriceValue = -Double.Epsilon;

        #region Calculation of trade prices

        private static double GetSpread(double bid, double ask)
        {
            // Crossed or locked quotes (ask <= bid) give a spread of 0, never a negative spread,
            // so the callers that add or subtract the spread never move a price the wrong way.
            return Math.Max(0, ask - bid);
        }
        
        /// <summary>
        /// Calculates spread in pips.
        /// </summary>
        /// <param name="bid">Bid price.</param>
        /// <param name="ask">Ask price.</param>
        /// <param name="decimals">Decimals for instrument.</param>
        /// <returns>Spread in pips.</returns>
        public static double GetSpreadInPips(double bid, double ask, int decimals)
        {
            // Example: bid 1.1000, ask 1.1003 and decimals 4 give 0.0003 * 10^4 = 3.0 pips. The
            // result is rounded to one decimal, so fractional pips such as 2.5 are kept.
            double spread = GetSpread(bid, ask);
            double spreadInPips = spread * Math.Pow(10, decimals);
            return Rounding.RoundToDecimals(spreadInPips, 1);
        }

        /// <summary>
        /// Calculates the highest price for the specified order.
        /// GetMarketSide() method is used to get market side for the order.
        /// </summary>
        /// <param name="buySell">Click buy/sell.</param>
        /// <param name="bidPrice">Bid price.</param>
        /// <param name="askPrice">Ask price.</param>
        /// <returns>Price of the highest market side.</returns>
        /// <seealso cref="GetMarketSide(BuySellType, OrderType, InstrumentTypes)"/>
        public static double GetTradePrice(BuySellType buySell,
            double bidPrice, double askPrice)
        {
            // With OrderType.Market and InstrumentTypes.Unknown, GetMarketSide takes its default
            // branches: a buy gets the ask and a sell gets the bid.
            return GetTradePrice(buySell, OrderType.Market,
                InstrumentTypes.Unknown, bidPrice, askPrice);
        }

        /// <summary>
        /// Calculates the highest price for the specified order.
        /// GetMarketSide() method is used to get market side for the order.
        /// </summary>
        /// <param name="buySell">Click buy/sell.</param>
        /// <param name="bidPrice">Bid price.</param>
        /// <param name="askPrice">Ask price.</param>
        /// <returns>Price of the highest market side.</returns>
        /// <seealso cref="GetMarketSide(BuySellType, OrderType, InstrumentTypes)"/>
        public static Price GetTradePrice(BuySellType buySell, Price bidPrice, Price askPrice)
        {
            return GetTradePrice(buySell, OrderType.Market,
                InstrumentTypes.Unknown, bidPrice, askPrice);
        }

        /// <summary>
        /// Gets the market side for the specified order type. 
        /// </summary>
        /// <param name="buySell">Click buy/sell.</param>
        /// <param name="orderType">Order type.</param>
        /// <param name="instrumentType">Instrument Type</param>
        /// <returns>MarketSide</returns>
        public static MarketSide GetMarketSide(BuySellType buySell,
            OrderType orderType = OrderType.Market, InstrumentTypes instrumentType = InstrumentTypes.Unknown)
        {
            // The result stays Undecided when buySell is neither Buy nor Sell. The GetTradePrice
            // overloads then return 0 or Price.NoPrice.
            MarketSide side = MarketSide.Undecided;
            if (buySell == BuySellType.Buy)
            {
                switch (orderType)
                {
                    // A buy stop or trailing stop is compared against the bid, not the ask.
                    case OrderType.Stop:
                    case OrderType.SLTPTrailingStop:
                        side = MarketSide.Bid;
                        break;
                    default:
                        // A stop-limit on an FX instrument takes the same bid side as a plain buy
                        // stop. On other instruments it falls through to the ask.
                        if ((orderType == OrderType.StopLimit || orderType == OrderType.SLTPStopLimit) && 
                            (instrumentType & InstrumentTypes.FxTypes) != 0)
                        {
                            side = MarketSide.Bid;
                        }
                        else
                        {
                            side = MarketSide.Ask;
                        }
                        break;
                }
            }
			else if (buySell == BuySellType.Sell)
            {
                switch (orderType)
                {
                    // A sell IfDone or ask-trailing stop is compared against the ask. This mirrors
                    // the buy Stop case above.
                    case OrderType.IfDone:
                    case OrderType.SLTPTrailingStopAsk:
                        side = MarketSide.Ask;
                        break;
                    default:
                        // Mirror of the buy branch: an FX stop-limit sell uses the ask, while
                        // every other sell uses the bid.
                        if ((orderType == OrderType.StopLimit || orderType == OrderType.SLTPStopLimit) &&
                            (instrumentType & InstrumentTypes.FxTypes) != 0)
                        {
                            side = MarketSide.Ask;
                        }
                        else
                        {
                            side = MarketSide.Bid;
                        }
                        break;
                }
            }
            return side;
        }

        /// <summary>
        /// Gets the market side for price calculation.
        /// </summary>
        /// <param name="buySell">Click buy/sell.</param>
        /// <param name="orderType">Order type.</param>
        public static MarketSide GetMarketSideForPriceCalculation(BuySellType buySell, OrderType orderType)
        {
            // This is a reduced version of GetMarketSide. Only Stop (buy) and IfDone (sell) flip
            // the side. Trailing, stop-limit and FX distinctions are ignored here.
            MarketSide side = MarketSide.Undecided;
            if (buySell == BuySellType.Buy)
            {
                if (orderType == OrderType.Stop)
                    side = MarketSide.Bid;
                else
                    side = MarketSide.Ask;
            }
            else if (buySell == BuySellType.Sell)
            {
                if (orderType == OrderType.IfDone)
                    side = MarketSide.Ask;
                else
                    side = MarketSide.Bid;
            }
            return side;
        }

        /// <summary>
        /// Calculates the highest price for the specified order.
        /// GetMarketSide() method is used to get market side for the order.
        /// </summary>
        /// <param name="buySell">Click buy/sell.</param>
        /// <param name="orderType">Order type.</param>
        /// <param name="instrumentType">Instrument Type</param>
        /// <param name="bidPrice">Bid price.</param>
        /// <param name="askPrice">Ask price.</param>
        /// <returns>Price of the highest market side.</returns>
        /// <seealso cref="GetMarketSide(BuySellType, OrderType, InstrumentTypes)"/>
        public static double GetTradePrice(BuySellType buySell, OrderType orderType,
            InstrumentTypes instrumentType, double bidPrice, double askPrice)
        {
            // Returns 0 when the side is Undecided, so a zero result can mean either "no side" or
            // a zero quote.
            double price = 0;
            MarketSide side = GetMarketSide(buySell, orderType, instrumentType);
			if (side == MarketSide.Ask) 
			{
				price = askPrice;
			}
			else if (side == MarketSide.Bid) 
			{
				price = bidPrice;
			}
            return price;
        }

        public static PriceType GetTradePriceType(BuySellType buySell, OrderType orderType,
            InstrumentTypes instrumentType, PriceType bidPriceType, PriceType askPriceType)
        {
            MarketSide side = GetMarketSide(buySell, orderType, instrumentType);
            if (side == MarketSide.Ask)
            {
                return askPriceType;
            }
            else if (side == MarketSide.Bid)
            {
                return bidPriceType;
            }
            // With no decided side this returns the enum default, not either input.
            return default(PriceType);
        }


        /// <summary>
        /// Calculates the highest price for the specified order.
        /// GetMarketSide() method is used to get market side for the order.
        /// </summary>
        /// <param name="buySell">Click buy/sell.</param>
        /// <param name="orderType">Order type.</param>
        /// <param name="instrumentType">Instrument Type</param>
        /// <param name="bidPrice">Bid price.</param>
        /// <param name="askPrice">Ask price.</param>
        /// <returns>Price of the highest market side.</returns>
        /// <seealso cref="GetMarketSide(BuySellType, OrderType, InstrumentTypes)"/>
        public static Price GetTradePrice(BuySellType buySell, OrderType orderType,
            InstrumentTypes instrumentType, Price bidPrice, Price askPrice)
        {
            MarketSide side = GetMarketSide(buySell, orderType, instrumentType);
            if (side == MarketSide.Ask)
            {
                return askPrice;
            }
            else if (side == MarketSide.Bid)
            {
                return bidPrice;
            }
            // The Price overload signals an undecided side with Price.NoPrice, where the double
            // overload returns 0.
            return Price.NoPrice;
        }

        /// <summary>
        /// Get order's trade price  considering the TFFM validation rules.
        /// </summary>
        /// <param name="buySell">Click buy/sell.</param>
        /// <param name="orderType">Order type.</param>
        /// <param name="instrumentType">Instrument Type</param>
        /// <param name="bidPrice">Bid price.</param>
        /// <param name="askPrice">Ask price.</param>
        /// <returns>Price of the highest market side based on TFFM validation rules.</returns>
        public static double GetTradePriceBasedOnTFFMValidation(BuySellType buySell, OrderType orderType,
            InstrumentTypes instrumentType, double bidPrice, double askPrice)
        {
            // Order types not listed in the switch leave the price at 0.
            double price = 0;
            switch (orderType)
            { 
                // For validation, plain limits and bid-trailing limits measure a buy from the bid
                // and a sell from the ask. This is the opposite of the side GetMarketSide picks
                // for the same order.
                case OrderType.Limit:             
                case OrderType.TrailingLimitBid:  
                    if (buySell == BuySellType.Buy)
                    {
                        price = bidPrice;
                    }
                    else
                    {
                        price = askPrice;
                    }
                    break;

                case OrderType.MarketLimit:        
                case OrderType.TrailingLimitAsk: 
                case OrderType.SLTPFinal:       
                case OrderType.Hedge:           
                case OrderType.SLTPStopLimit:   
                case OrderType.SLTPTrailingLimit:
                    if (buySell == BuySellType.Buy)
                    {
                        price = askPrice;
                    }
                    else
                    {
                        price = bidPrice;
                    }
                    break;

                // Stop-limit follows the same FX split as GetMarketSide: FX buys use the bid and
                // FX sells use the ask. Other instruments are the reverse.
                case OrderType.StopLimit:
                    if ((instrumentType & InstrumentTypes.FxTypes) != 0)
                    {
                        if (buySell == BuySellType.Buy)
                        {
                            price = bidPrice;
                        }
                        else
                        {
                            price = askPrice;
                        }
                    }
                    else
                    {
                        if (buySell == BuySellType.Buy)
                        {
                            price = askPrice;
                        }
                        else
                        {
                            price = bidPrice;
                        }
                    }
                    break;

                // These stop types use the bid, and the types under the next case use the ask,
                // whatever buySell is.
                case OrderType.Stop:           
                case OrderType.SLTPTrailingStop:
                    price = bidPrice;
                    break;

                case OrderType.IfDone:              
                case OrderType.SLTPTrailingStopAsk:
                    price = askPrice;
                    break;


            }
            return price;
        }

        /// <summary>
        /// Gets expected fill price. 
        /// For stop orders and trailing limit we assume that the expecred fill price is dependent on aggressively and isn't the same as trigger price.
        ///     For stop order we have spred additionaly.
        ///     For trailing-limit order we have bid\ask price beyond entry price.
        /// </summary>
        /// <param name="buySell">Click buy/sell.</param>
        /// <param name="orderType">Order type.</param>
        /// <param name="instrumentType">Instrument Type</param>
        /// <param name="orderPrice">Order Price</param>
        /// <param name="bidPrice">Bid price.</param>
        /// <param name="askPrice">Ask price.</param>
        public static double GetExpectedFillPrice(BuySellType buySell, OrderType orderType,
            InstrumentTypes instrumentType, double orderPrice, double bidPrice, double askPrice)
        {
            double expectedFillPrice;
            // A market order fills at the current side price, so orderPrice is ignored for it.
            if (TradeHelper.IsMarketOrder(orderType))
            {
                expectedFillPrice = GetTradePrice(buySell, orderType, instrumentType, bidPrice, askPrice);
            }
            else if (buySell == BuySellType.Buy && TradeHelper.IsBaseStopOrderType(OrderType.Stop, orderType))
            {
                // A buy stop is expected to fill one spread above its trigger. Example: trigger
                // 1.2000 with a spread of 0.0002 gives 1.2002.
                double sprd = GetSpread(bidPrice, askPrice);
                expectedFillPrice = orderPrice + sprd;
            }
            else if (buySell == BuySellType.Sell && TradeHelper.IsBaseStopOrderType(OrderType.IfDone, orderType))
            {
                // A sell IfDone is expected to fill one spread below its trigger.
                double sprd = GetSpread(bidPrice, askPrice);
                expectedFillPrice = orderPrice - sprd;
            }
            else
            {
                // For all other orders the order price is the expected fill. Limits are then
                // capped at the touch price, so a buy is at most the ask and a sell at least the
                // bid.
                expectedFillPrice = orderPrice;
                if (TradeHelper.IsLimitOrder(orderType))
                {
                    // for aggressive limit orders ExpectedFillPrice can't be better than bid\ask price
                    if (buySell == BuySellType.Buy && expectedFillPrice > askPrice)
                    {
                        expectedFillPrice = askPrice;
                    }
                    else if (buySell == BuySellType.Sell && expectedFillPrice < bidPrice)
                    {
                        expectedFillPrice = bidPrice;
                    }
                }
            }
            return expectedFillPrice;
        }

        public static bool IsAggressiveLimitOrder(BuySellType buySell, OrderType orderType, 
            double orderPrice, double bidPrice, double askPrice, double tickSize)
        {
            bool result = false;
            // An unset or auto-suggest price is never treated as aggressive.
            if (TradeHelper.IsLimitOrder(orderType) && !IsNaNOrAutoSuggestPriceValue(orderPrice))
            {
                // The order price and the quote are both rounded to the tick before comparing.
                // This keeps a price that sits within half a tick of the ask or bid from being
                // misjudged by floating-point noise.
                orderPrice = Rounding.RoundPriceToTickSize(orderPrice, tickSize);
                if (buySell == BuySellType.Buy && orderPrice >= Rounding.RoundPriceToTickSize(askPrice, tickSize))
                {
                    result = true;
                }
                else if (buySell == BuySellType.Sell && orderPrice <= Rounding.RoundPriceToTickSize(bidPrice, tickSize))
                {
                    result = true;
                }
            }
            return result;
        }
        #endregion

        #region Definition of prices for calculations of close order prices

        /// <summary>
        /// Currently identical to GetTradePrice. It is kept as a separate entry point for trailing
        /// stops.
        /// </summary>
        public static double GetPriceToTrail(BuySellType buySell, OrderType orderType,
            InstrumentTypes instrumentType, double bidPrice, double askPrice)
        {
            return GetTradePrice(buySell, orderType, instrumentType, bidPrice, askPrice);
        }

        public static double GetBaseOrderPrice(BuySellType buySell, OrderType orderType,
            InstrumentTypes instrumentType, double bidPrice, double askPrice,
            double positionOrOrderPrice, ProfitLossRelation relation)
        {
            double price;
            // FromParent measures from the parent position or order price. The one exception is a
            // market parent, which has no price of its own, so the current trade price is used
            // instead.
            if (relation == ProfitLossRelation.FromParent)
            {
                if (TradeHelper.IsMarketOrder(orderType))
                {
                    price = GetTradePrice(buySell, bidPrice, askPrice);
                }
                else
                {
                    price = positionOrOrderPrice;
                }
            }
            else
            {
                // Any other relation measures from the live market side chosen for this order
                // type.
                if (TradeHelper.IsTrailingStopOrder(orderType))
                {
                    price = GetPriceToTrail(buySell, orderType, instrumentType, bidPrice, askPrice);
                }
                else
                {
                    price = GetTradePrice(buySell, orderType, instrumentType, bidPrice, askPrice);
                }
            }
            return price;
        }
        #endregion

        #region Calculation of orders prices and distances using ticks

        /// <summary>
        /// Calculates order absolute price and absolute distance from current market prices given relative distance in ticks. Works for stop orders and limit orders.
        /// </summary>
        /// <param name="buySell">Buy/sell operation.</param>
        /// <param name="orderType">Order type.</param>
        /// <param name="instrumentType">Instrument Type</param>
        /// <param name="bidPrice">Current bid price.</param>
        /// <param name="askPrice">Current ask price.</param>
        /// <param name="positionOrOrderPrice">Position's or order's close price.</param>
        /// <param name="relation">Relation between this order and an exit relative to which this order price is calculated.</param>
        /// <param name="distanceTicks">Distance between order and current market.</param>
        /// <param name="defaultTickSize">Default tick size.</param>
        /// <param name="tickSizeScheme">Tick size scheme to be used in price calculation.</param>
        /// <param name="price">Out parameter for calculated price.</param>
        /// <param name="distance">Out parameter for distance between order and current market.</param>
        public static void CalculateOrderPriceAndDistance(BuySellType buySell, OrderType orderType, 
            InstrumentTypes instrumentType, double bidPrice, double askPrice, 
            double positionOrOrderPrice, ProfitLossRelation relation, double distanceTicks, 
            double defaultTickSize, ITickSizeScheme tickSizeScheme, out double price, 
            out double distance, bool canBeNegativeOrZeroPrice = false)
        {
            // Market orders carry no price or distance. Both outputs are set to the auto-suggest
            // sentinel so callers keep suggesting.
            if (TradeHelper.IsMarketOrder(orderType))
            {
				price = AutoSuggestPriceValue;
                distance = AutoSuggestPriceValue;
                return;
            }

            // The direction sets the sign of the tick offset. Buy stops and sell limits go above
            // the base price; buy limits and sell stops go below it.
            double basePrice = GetBaseOrderPrice(buySell, orderType, instrumentType, bidPrice, askPrice,
                positionOrOrderPrice, relation);
            PriceDirection direction;
            if (buySell == BuySellType.Buy)
                direction = TradeHelper.IsStopOrder(orderType) ? PriceDirection.Up : PriceDirection.Down;
            else
                direction = TradeHelper.IsStopOrder(orderType) ? PriceDirection.Down : PriceDirection.Up;

            // Turns the distance into a signed tick count, so the calls below only ever add.
            if (direction == PriceDirection.Down)
                distanceTicks = -distanceTicks;


			if ( tickSizeScheme != null )
			{
				price = AddOrderPriceTicks(basePrice, distanceTicks, defaultTickSize, tickSizeScheme);

				// The smallest price on the scheme is the tick size at price 0.0. Results below it
				// are clamped up to it unless the instrument allows zero or negative prices.
				double minTickSize = tickSizeScheme.GetTickSize(0.0);
				if (!canBeNegativeOrZeroPrice && price < minTickSize)
				{
					price = minTickSize;
				}

				// change in price can span several ticks
				distance = Math.Abs(price - basePrice);
				//rounding based on the default tick size because original order's tick size can be not suitable for current instrument
				distance = Rounding.RoundPriceToTickSize(distance, defaultTickSize);
			}
			else
			{
				// Without a scheme, the tick count times the default tick size is rounded before
				// it is added. Example: tick 0.25 and -3 ticks from 100.00 gives 99.25.
				double newPrice = basePrice + Rounding.RoundPriceToTickSize(defaultTickSize * distanceTicks, defaultTickSize);
				price = Rounding.RoundPriceToTickSize(newPrice, defaultTickSize);
				// Without a scheme, the floor for a price is one default tick.
				double minTaxSize = defaultTickSize;
				if (!canBeNegativeOrZeroPrice && price < minTaxSize)
				{
					price = minTaxSize;
				}
				distance = Math.Abs(price - basePrice);
				distance = Rounding.RoundPriceToTickSize(distance, defaultTickSize);
			}
		}

		/// <summary>
		/// Returns suggested distance (in ticks) from order price to market price.
		/// </summary>
		/// <param name="instrument">Instrument.</param>
		/// <param name="buySell">Buy/sell.</param>
		/// <param name="orderType">Order type.</param>
		/// <param name="distanceType">Order distance type.</param>
		/// <param name="basePrice">Buy/sell price.</param>
		/// <param name="pdd">PriceDistanceData object for calculations.</param>
		/// <returns>Suggested price distance in ticks.</returns>
		public static double GetSuggestedTickDistance(InstrumentData instrument, BuySellType buySell, 
			OrderType orderType, OrderDistanceType distanceType, 
			double basePrice, PriceDistanceData pdd)
		{
			// A null instrument falls back to tick size 1.0, no pip size and no scheme.
			double defaultTickSize = instrument == null ? 1.0 : instrument.GetTickSize( 0.0, TickSizeType.Default);
			// The pip size is 0 for anything that is not FX. GetTicks never divides by it, because
			// pips are re-read as ticks for non-FX instruments.
			double pipSize = instrument == null || 0 == ( (int)instrument.Type & (int)InstrumentTypes.FxTypes)
				? 0.0 : instrument.GetTickSize( 0.0, TickSizeType.InPips);
			ITickSizeScheme tickSizeScheme = instrument == null ? null : instrument.TickSizeScheme;

			return GetSuggestedTickDistance( buySell, orderType, distanceType, basePrice, defaultTickSize, pipSize, tickSizeScheme, pdd, instrument != null ? instrument.Type : InstrumentTypes.Unknown);
		}

		/// <summary>
		/// Returns suggested distance (in ticks) from order price to market price.
		/// </summary>
		public static double GetSuggestedTickDistance( BuySellType buySell, 
			OrderType orderType, OrderDistanceType distanceType, 
			double basePrice, double defaultTickSize, double pipSize, 
			ITickSizeScheme tickSizeScheme, 
			PriceDistanceData pdd, InstrumentTypes instrumentType)
		{
			double dist = 0;

			// If a distance is configured for this type, the suggestion is at least one tick. If
			// none is configured, a zero distance is allowed.
			double minSuggestedDistance = pdd.GetDistanceForDistanceType(distanceType) > 0 ? 1.0 : 0.0;

			PriceDirection direction = GetPriceDistanceDirection( buySell, orderType);

			switch (distanceType)
			{
			case OrderDistanceType.OpeningOrderToMarket:
				if ( TradeHelper.IsStopOrder( orderType) )
				{
					//special logic for stop orders for futures instrument
					if ( ( instrumentType & Mits2.Communication.InstrumentTypes.NYMEX_OR_CBOT_Futures ) == Mits2.Communication.InstrumentTypes.NYMEX_OR_CBOT_Futures 
						|| (instrumentType & Mits2.Communication.InstrumentTypes.ICE_IPE) == Mits2.Communication.InstrumentTypes.ICE_IPE 
						|| (instrumentType & Mits2.Communication.InstrumentTypes.OSE_FUTURE) == Mits2.Communication.InstrumentTypes.OSE_FUTURE)
					{
						minSuggestedDistance = StopLimitPriceTickDistance;
					}
				}

				// dist, which is 0 here, is passed in as the fallback. A DistanceFormat not
				// handled in GetTicks therefore yields 0 ticks.
				dist = GetTicks( basePrice, defaultTickSize, pipSize, tickSizeScheme, pdd.EntryDistanceFormat, dist, pdd.EntryDistance, direction, instrumentType);
				break;
			case OrderDistanceType.CloseOrderToMarket:
				dist = GetTicks( basePrice, defaultTickSize, pipSize, tickSizeScheme, pdd.TakeProfitDistanceFormat, dist, pdd.TakeProfitDistance, direction, instrumentType);
				break;
			case OrderDistanceType.StopOrderToMarket:
				dist = GetTicks( basePrice, defaultTickSize, pipSize, tickSizeScheme, pdd.StopLossDistanceFormat, dist, pdd.StopLossDistance, direction, instrumentType);
				break;
			default:
				return 0;
			}

			// The sign is dropped here; direction is reapplied by CalculateOrderPriceAndDistance.
			// The result is also raised to the minimum suggested distance.
			dist = Math.Max(minSuggestedDistance, Math.Abs(dist));
			return dist;
		}

		/// <summary>
		/// Given a distance in various formats, returns it in ticks.
		/// </summary>
		private static double GetTicks( double basePrice, double defaultTickSize, double pipSize, ITickSizeScheme tickSizeScheme, DistanceFormat format, double ticks, double distance, PriceDirection direction, InstrumentTypes instrumentType)
		{
			// convert from pips - if this is not fx then we treat the value as ticks
			if ((( int ) instrumentType & ( int ) InstrumentTypes.FxTypes) == 0 
				&& format == DistanceFormat.Pip)
			{
				// On non-FX instruments pipSize is 0, so a pip setting would otherwise convert to
				// 0 ticks.
				format = DistanceFormat.Tick;
			}

			// compute the distance in ticks
			switch (format)
			{
			case DistanceFormat.Percentage:
				// A percentage is stored as a whole number. For example, 0.5 means 0.5% and
				// becomes a factor of 0.005.
				ticks = CalculateTicks(basePrice, defaultTickSize, tickSizeScheme, distance * 0.01, direction);
				break;
			case DistanceFormat.Tick:
				ticks = distance;
				break;
			case DistanceFormat.Pip:
				// Example: pip 0.0001, tick 0.00001 and a distance of 2 pips give 0.0001 / 0.00001
				// * 2 = 20 ticks.
				ticks = pipSize / defaultTickSize * distance;
				break;
			}

			return ticks;
		}

        /// <summary>
        /// Returns how many ticks are in the price range. (The resulting value will be one-based)
        /// </summary>
        /// <param name="basePrice">Base price from which the range is computed</param>
        /// <param name="defaultTickSize">Default tick size to use if there is no scheme to check against</param>
        /// <param name="tickSizeScheme">The scheme from which we get the actual tick size for that price range</param>
        /// <param name="factor">The available price factor (in pips or percents or ticks)</param>
        /// <param name="direction">The direction we're going - up, down or none (the direction define if we can stop at a border between differenc prices for example)</param>
        private static double CalculateTicks(double basePrice, double defaultTickSize, ITickSizeScheme tickSizeScheme, double factor, PriceDirection direction)
        {
            double factorInPrice = basePrice * factor;

            double tickRes;
            // Without a scheme or a direction, a single default tick size is assumed. Example:
            // base 50.00, factor 0.01 and tick 0.05 give 0.5 / 0.05 = 10 ticks.
            if (tickSizeScheme == null || direction == PriceDirection.Undecided)
            {
                double tickSize = defaultTickSize;
                tickRes = Rounding.Round(factorInPrice / tickSize);
            }
            else
                tickRes = CalculateDistanceInTicks(basePrice, tickSizeScheme, factorInPrice, direction);

            return tickRes;
        }

        internal static double CalculateDistanceInTicks(double basePrice, ITickSizeScheme tickSizeScheme, double distance, PriceDirection direction)
        {
            // A distance that is zero or negative counts as 0 ticks. It also guarantees the loop
            // below starts with positive work.
            if (distance <= 0)
                return 0;

            double ticks = 0;

            // sanity check
            int sign;
            switch (direction)
            {
                // An undecided direction cannot pick which neighbouring tick range to walk into,
                // so 0 is returned.
                case PriceDirection.Down: sign = -1; break;
                case PriceDirection.Up: sign = 1; break;
                default: return ticks;
            }
            // constants:
            //  common price for all periods
            double common = basePrice + sign * distance;
            //  inital price is current
            double priceToCheck = basePrice;

            // go trough all tick ranges
            while (distance > 0)
            {
                // get range from current point
                double rangeMin, rangeMax;
                // The scheme reports the tick size for the band entered from priceToCheck moving
                // in the given direction, plus that band's bounds.
                double tickSize = tickSizeScheme.GetTickSizeRange(priceToCheck, direction, out rangeMin, out rangeMax);
                // check if our range contains our price
                if (rangeMin <= common && common <= rangeMax)
                {
                    // add all ticks for it
                    ticks += (int)Math.Round(distance / tickSize);
                    break;
                }

                // get distance until the range boundary
                double target = common < rangeMin ? rangeMin : rangeMax;
                // The count up to the band edge is rounded to a whole number of ticks. Only that
                // rounded amount is taken off the remaining distance, so rounding error cannot
                // build up across bands.
                int diff = Math.Abs((int)Math.Round((target - priceToCheck) / tickSize));
                // add ticks
                ticks += diff;
                // shift points and constants
                distance -= diff * tickSize;
                priceToCheck = target;
            }

            return ticks;
        }

        /// <summary>
        /// Returnes default tick size for order operation in the provided instrument.
        /// </summary>
        public static double GetOrderDefaultTickSize(InstrumentData instrument)
        {
            // Same fallback as GetSuggestedTickDistance: 1.0 when there is no instrument.
            return instrument == null ? 1.0 : instrument.GetTickSize(0.0, TickSizeType.Default);
        }

        /// <summary>
        /// Returnes default pip size for instrument.
        /// If instrument is fx option, spot or no instrument was provided then 0.0 value will be returned.
        /// </summary>
        public static double GetOrderDefaultPipSize(InstrumentData instrument)
        {
            // Returns 0.0 for a null instrument or any type outside FxTypes.
            return instrument == null || 0 == ( (int)instrument.Type & (int)InstrumentTypes.FxTypes)
                ? 0.0 : instrument.GetTickSize(0.0, TickSizeType.InPips);
        }

        /// <summary>
        /// Extracts parameters of price distance dependent orders using specified PriceDistanceData.
        /// If price of the order is not specified then it's calculated as sum of base price and specified price distance value.
        /// If price distance is not specified then it's calculated as difference between base price and specified price value.
        /// </summary>
        /// <param name="instrument">Instrument to read price distance settings.</param>
        /// <param name="buySell">The necessary price point.</param>
        /// <param name="orderType">Order type.</param>
        /// <param name="bidPrice">Bid price for the instrument.</param>
        /// <param name="askPrice">Ask price for the instrument.</param>
        /// <param name="positionOrOrderPrice">The price of position of close or stop parent order to take relations into account.</param>
        /// <param name="relation">Desired profit loss relation between the order and exit relative to which price or distance is calculated.</param>
        /// <param name="distanceType">Order distance type.</param>
        /// <param name="pdd">Structure containing settings of price distance dependent orders.</param>
        /// <param name="orderPrice">Price of order.</param>
        /// <param name="orderDistance">Reverse distance between price and order.</param>
        public static void GetOrSuggestOrderPriceAndDistance(InstrumentData instrument, BuySellType buySell, 
            OrderType orderType, double bidPrice, double askPrice, double positionOrOrderPrice, ProfitLossRelation relation, 
            OrderDistanceType distanceType, PriceDistanceData pdd, ref double orderPrice, ref double orderDistance)
        {
            double defaultTickSize = GetOrderDefaultTickSize(instrument);
            double pipSize = GetOrderDefaultPipSize(instrument);
            ITickSizeScheme tickSizeScheme = instrument == null ? null : instrument.TickSizeScheme;

            // Zero and negative prices are allowed only when an instrument is present and permits
            // them.
            bool canBeNegativeOrZeroPrice = instrument != null && instrument.CanTradeZeroAndNegativePrices;

            GetOrSuggestOrderPriceAndDistance(instrument, buySell, orderType, bidPrice, askPrice, positionOrOrderPrice, relation,
                                                distanceType, defaultTickSize, pipSize, tickSizeScheme, pdd, 
                                                ref orderPrice, ref orderDistance, canBeNegativeOrZeroPrice);
        }

        /// <summary>
        /// Extracts parameters of price distance dependent orders using specified PriceDistanceData.
        /// If price of the order is not specified then it's calculated as sum of base price and specified price distance value.
        /// If price distance is not specified then it's calculated as difference between base price and specified price value.
        /// </summary>
        /// <param name="instrument">Instrument to read price distance settings.</param>
        /// <param name="buySell">The necessary price point.</param>
        /// <param name="orderType">Order type.</param>
        /// <param name="bidPrice">Bid price for the instrument.</param>
        /// <param name="askPrice">Ask price for the instrument.</param>
        /// <param name="positionOrOrderPrice">The price of position or order base price to take relations into account.</param>
        /// <param name="relation">Desired profit loss relation between the order and exit relative to which price or distance is calculated.</param>
        /// <param name="distanceType">Order distance type.</param>
        /// <param name="defaultTickSize">Default tick size.</param>
        /// <param name="pipSize">Pip size.</param>
        /// <param name="tickSizeScheme">Tick size scheme to be used in price calculation.</param>
        /// <param name="pdd">Structure containing settings of price distance dependent orders.</param>
        /// <param name="orderPrice">Price of order.</param>
        /// <param name="orderDistance">Reverse distance between price and order.</param>
        /// <param name="canBeNegativeOrZeroPrice">The value indicates whether instrument can have non positive price values.</param>
        public static void GetOrSuggestOrderPriceAndDistance(Instrument instrument, BuySellType buySell, 
            OrderType orderType, double bidPrice, double askPrice, double positionOrOrderPrice, 
            ProfitLossRelation relation, OrderDistanceType distanceType, double defaultTickSize, double pipSize, ITickSizeScheme tickSizeScheme, 
            PriceDistanceData pdd, ref double orderPrice, ref double orderDistance, bool canBeNegativeOrZeroPrice = false)
        {
            // A null instrument is treated as InstrumentTypes.Unknown.
            InstrumentTypes instrumentType = instrument != null ? instrument.Type : InstrumentTypes.Unknown;
            double basePrice = GetBaseOrderPrice(buySell, orderType, instrumentType, bidPrice, askPrice,
                positionOrOrderPrice, relation);

            // If both inputs are unset, price and distance are both suggested. If one is set, the
            // other is derived from it. If both are set, they are left unchanged.
            if (IsNaNOrAutoSuggestPriceValue(orderPrice) && IsNaNOrAutoSuggestPriceValue(orderDistance))
            {
                double suggestedDistanceTicks = GetSuggestedTickDistance(buySell, orderType, distanceType, basePrice, defaultTickSize, pipSize, tickSizeScheme, pdd, instrumentType); 
                CalculateOrderPriceAndDistance(buySell, orderType, instrumentType, bidPrice, askPrice,
                    positionOrOrderPrice, relation, suggestedDistanceTicks, defaultTickSize, tickSizeScheme, out orderPrice, out orderDistance, canBeNegativeOrZeroPrice);
            }
            else if ( IsNaNOrAutoSuggestPriceValue( orderPrice))
            {
                orderPrice = GetOrderPriceFromDistance(buySell, orderType, basePrice, orderDistance, canBeNegativeOrZeroPrice);
                // The tick size is taken at the new price, because a scheme's tick size depends on
                // the price level.
                double tickSize = tickSizeScheme == null ? defaultTickSize : tickSizeScheme.GetTickSize(orderPrice);
                orderPrice = Rounding.RoundPriceToTickSize(orderPrice, tickSize);
            }
            else if (IsNaNOrAutoSuggestPriceValue(orderDistance))
            {
                orderDistance = GetDistanceFromOrderPrice(buySell, orderType, basePrice, orderPrice);
                // A distance is not a price level, so the tick size at price 0.0 is used to round
                // it.
                double tickSize = tickSizeScheme == null ? defaultTickSize : tickSizeScheme.GetTickSize(0.0);
                orderDistance = Rounding.RoundPriceToTickSize(orderDistance, tickSize);
            }
        }

		/// <summary>
		/// Gets order price given buy/sell operation, order type and distance from current market.
		/// </summary>
		public static double GetOrderPriceFromDistance(BuySellType buySell, OrderType orderType, InstrumentTypes instrumentType, double bidPrice, double askPrice, double distance)
        {
            // The base is the live market side. Relation FromOrder with a dummy position price of
            // 0 keeps that dummy out of the calculation.
            double basePrice = GetBaseOrderPrice(buySell, orderType, instrumentType, bidPrice, askPrice,
                0, ProfitLossRelation.FromOrder);

            return GetOrderPriceFromDistance(buySell, orderType, basePrice, distance);
        }

		/// <summary>
		/// Gets order price given buy/sell operation, order type and distance from current market.
		/// </summary>
        public static double GetOrderPriceFromDistance(BuySellType buySell, OrderType orderType, double basePrice,
            double distance, bool canBeNegativeOrZeroPrice = false)
		{
			double price;
			if (buySell == BuySellType.Buy)
				price = TradeHelper.IsStopOrder(orderType) ? basePrice + distance : basePrice - distance;
			else
				price = TradeHelper.IsStopOrder(orderType) ? basePrice - distance : basePrice + distance;

		    // Unless the instrument allows it, a price is never negative; a large distance bottoms
		    // out at 0.
		    if (!canBeNegativeOrZeroPrice)
			    price = Math.Max( 0, price);
			return price;
		}
		
		/// <summary>
		/// Gets distance between current market and order price given buy/sell operation and order type.
		/// </summary>
		public static double GetDistanceFromOrderPrice(BuySellType buySell, OrderType orderType, InstrumentTypes instrumentType, double bidPrice, double askPrice, double orderPrice)
        {
            double basePrice = GetBaseOrderPrice(buySell, orderType, instrumentType, bidPrice, askPrice,
                0, ProfitLossRelation.FromOrder);

            return GetDistanceFromOrderPrice(buySell, orderType, basePrice, orderPrice);
        }

		/// <summary>
		/// Gets distance between current market and order price given buy/sell operation and order type.
		/// </summary>
		public static double GetDistanceFromOrderPrice(BuySellType buySell, OrderType orderType, double basePrice, double orderPrice)
		{
			double distance;
			if (buySell == BuySellType.Buy)
				distance = TradeHelper.IsStopOrder(orderType) ? orderPrice - basePrice : basePrice - orderPrice;
			else
				distance = TradeHelper.IsStopOrder(orderType) ? basePrice - orderPrice : orderPrice - basePrice;
			// An order price on the wrong side of the base yields distance 0, never a negative
			// distance.
			distance = Math.Max(0, distance);
			return distance;
		}
		
		/// <summary>
		/// Calculates the size of the tick based on the instrument's decimals.
		/// </summary>
		/// <param name="decimals">Amount of decimals for the instrument.</param>
		/// <returns>Tick size based on the amount of instrument's decimals.</returns>
		public static double GetTickSizeFromDecimals(int decimals)
		{
			// Negative decimals stand for binary fractions. Example: -3 gives 2^-3 = 0.125, and 4
			// gives 10^-4 = 0.0001.
			if (decimals < 0) 
				return Math.Pow( 2, decimals);
			else 
				return Math.Pow( 10, -decimals);
		}

		/// <summary>
		/// Gets trailing stop order price change threshold according to instrument's price distance setting.
		/// If price is represented in ticks then it's multiplied with tick size, if in pips - with pip size and
		/// if in percents - it's percentage of specified required order price.
		/// </summary>
		/// <param name="instrument">Instrument to read price distance settings.</param>
		/// <param name="orderPrice">Trailing stop order price.</param>
		/// <returns>Trailing stop order price change threshold value.</returns>
		public static double GetTrailingStopPriceChangeThreshold(InstrumentData instrument, double orderPrice)
		{
			double price = 0.0;
			if (instrument != null)
			{
				// Settings come from Shell.Instruments. Null or unknown formats leave the
				// threshold at 0.
				PriceDistanceData pdd = Shell.Instruments.GetPriceDistanceData(instrument);
				double value = pdd.TrailingStepSize;
				DistanceFormat valueAs = pdd.TrailingStepSizeFormat;

				if (valueAs == DistanceFormat.Tick || valueAs == DistanceFormat.Pip)
				{
					//tick size or pip size according to valueas and tick size scheme foreign currencies
					double tickSize = instrument.GetTickSize(orderPrice, TickSizeType.Default);
					// For FX, both ticks and pips are scaled by the order-decimals tick, replacing
					// the scheme tick size at orderPrice.
					if ((instrument.Type & InstrumentTypes.FxTypes) != 0)
					{
						int instrumentDecimals = instrument.OrderDecimals;
						tickSize = GetTickSizeFromDecimals(instrumentDecimals);
					}
					price = tickSize*value;
					price = Math.Max(0, price);
				}
				else if (valueAs == DistanceFormat.Percentage)
				{
					price = orderPrice*value*0.01;
				}
			}
		    return price;
		}


        /// <summary>
        /// Returns tick distance between order price and stop limit order price for stop limit orders.
        /// </summary>
        /// <param name="instrument">Instrument.</param>
        /// <param name="buySell">Buy/sell.</param>
        /// <param name="orderPrice">Order price.</param>
        /// <returns>Suggested stop limit price.</returns>
        public static double SuggestStopLimitPrice(InstrumentData instrument, BuySellType buySell, double orderPrice)
        {
            double result = 0;

            if (instrument == null)
                return result;

            // This is an exact type match, not a flag test. Only a type equal to OSE_FUTURE gets 3
            // ticks; every other type gets 10.
            int tickDistance = instrument.Type == InstrumentTypes.OSE_FUTURE ? FuturesStopLimitPriceTickDistance : StopLimitPriceTickDistance;

            if (buySell == BuySellType.Sell)
            {
                // The stop-limit price goes above the stop for buys and below it for sells.
                tickDistance = -tickDistance;
            }

            var stopPricePlusTicks = AddOrderPriceTicks(instrument, orderPrice, tickDistance);
            var stopLimitPrice = Rounding.RoundPriceToTickSize(stopPricePlusTicks, instrument);
            // The suggestion is never negative, even on instruments that allow negative prices.
            result = Math.Max(0, stopLimitPrice);

            return result;
        }
        #endregion

        #region Price ranges and validation.

        /// <summary>
        /// Gets the price relation between the order price and market price.
        /// If order type is not Stop or InRangeOrOutFactor is not specified then PriceMarketRelation.None is returned.
        /// </summary>
        /// <returns></returns>
        public static PriceMarketRelation GetOrderPriceMarketRelation(double orderPrice, BuySellType buySell,
            OrderType orderType, InstrumentTypes instrumentType, double marketBidPrice, double marketAskPrice, PriceFactors maxInMarketFactor,
            PriceFactors maxFromMarketFactor, double tickSize, out PriceMarketLevel level)
        {
            level = PriceMarketLevel.None;

            // Market orders have no price to compare.
            if (TradeHelper.IsMarketOrder(orderType))
                return PriceMarketRelation.None;

            // first cover the InRange case.

            PriceMarketRelation result = PriceMarketRelation.None;

            double market = GetTradePrice(buySell, orderType, instrumentType, marketBidPrice, marketAskPrice);
            // Stop orders are always checked for being on the wrong side of the market. Other
            // orders are checked only when an in-market factor is set, meaning its value is
            // non-negative.
            if (maxInMarketFactor.ValueInPercentage >= 0 || TradeHelper.IsStopOrder(orderType))
            {
                if (TradeHelper.IsStopOrder(orderType))
                {
                    // A buy stop below the market (or a sell stop above it) would trigger at once.
                    // This counts as aggressive without any tolerance.
                    if (buySell == BuySellType.Buy && orderPrice < market)
                    {
                        result = PriceMarketRelation.InRangeAggressive;
                        level = PriceMarketLevel.Second;
                    }
                    else if (buySell == BuySellType.Sell && orderPrice > market)
                    {
                        result = PriceMarketRelation.InRangeAggressive;
                        level = PriceMarketLevel.First;
                    }
                }
                else
                {
                    double maxInMarketDist = GetMaxDist(market, maxInMarketFactor, tickSize);

                    // A limit counts as aggressive only when it passes the market by more than the
                    // allowed distance, after rounding to the tick.
                    if (buySell == BuySellType.Buy && orderPrice > Rounding.RoundPriceToTickSize(market + maxInMarketDist, tickSize))
                    {
                        result = PriceMarketRelation.InRangeAggressive;
                        level = PriceMarketLevel.First;
                    }
                    else if (buySell == BuySellType.Sell && orderPrice < Rounding.RoundPriceToTickSize(market - maxInMarketDist, tickSize))
                    {
                        result = PriceMarketRelation.InRangeAggressive;
                        level = PriceMarketLevel.Second;
                    }
                }
            }

            // The "too far from market" check runs only when no in-range result was found, so at
            // most one relation is reported.
            if (result == PriceMarketRelation.None && maxFromMarketFactor.ValueInPercentage >= 0)
            {
                // The far-from-market check measures from the TFFM side, which can differ from the
                // side used for the in-range check.
                market = GetTradePriceBasedOnTFFMValidation(buySell, orderType, instrumentType, marketBidPrice, marketAskPrice);

                double maxFromMarketDist = GetMaxDist(market, maxFromMarketFactor, tickSize);

                if (TradeHelper.IsStopOrder(orderType))
                {
                    if (buySell == BuySellType.Buy && orderPrice > Rounding.RoundPriceToTickSize(market + maxFromMarketDist, tickSize))
                    {
                        result = PriceMarketRelation.Outside;
                        level = PriceMarketLevel.First;
                    }
                    else if (buySell == BuySellType.Sell && orderPrice < Rounding.RoundPriceToTickSize(market - maxFromMarketDist, tickSize))
                    {
                        result = PriceMarketRelation.Outside;
                        level = PriceMarketLevel.Second;
                    }
                }
                else
                {
                    if (buySell == BuySellType.Buy && orderPrice < Rounding.RoundPriceToTickSize(market - maxFromMarketDist, tickSize))
                    {
                        result = PriceMarketRelation.Outside;
                        level = PriceMarketLevel.Second;
                    }
                    else if (buySell == BuySellType.Sell && orderPrice > Rounding.RoundPriceToTickSize(market + maxFromMarketDist, tickSize))
                    {
                        result = PriceMarketRelation.Outside;
                        level = PriceMarketLevel.First;
                    }
                }
            }
            
            return result;
        }

        private static double GetMaxDist(double marketPrice, PriceFactors factor, double tickSize)
        {
            // The tick limit is converted to price units. Example: 5 ticks of 0.01 gives 0.05.
            double maxInMarketFactorTicks = factor.ValueInTicks * tickSize;

            if (factor.PreferredValueFormat == PriceValueFormat.Ticks)
            {
                return maxInMarketFactorTicks;
            }

            // The larger of the percentage and tick limits wins. Example: market 100 with a 1%
            // factor (0.01) and a 0.05 tick limit gives max(1.0, 0.05) = 1.0.
            return Math.Max(Math.Abs(marketPrice*factor.ValueInPercentage), maxInMarketFactorTicks);
        }
        #endregion

        #region Miscellaneous

        /// <summary>
        /// Adds the specified number of ticks to the given order price.
        /// </summary>
        /// <param name="instrument">Instrument</param>
        /// <param name="orderPrice">Original order price</param>
        /// <param name="ticks">The number of ticks</param>
        /// <returns>New order price</returns>
        public static double AddOrderPriceTicks(InstrumentData instrument, double orderPrice, int ticks)
        {
            double defaultTickSize = instrument == null ? 1.0 : instrument.GetTickSize(0.0, TickSizeType.Default);
            ITickSizeScheme tickSizeScheme = instrument == null ? null : instrument.TickSizeScheme;
            return AddOrderPriceTicks(orderPrice, ticks, defaultTickSize, tickSizeScheme);
        }

        /// <summary>
        /// Adds the specified number of ticks to the given order price.
        /// </summary>
        public static double AddOrderPriceTicks(double orderPrice, double ticks, double defaultTickSize, ITickSizeScheme tickSizeScheme)
        {
            double newOrderPrice = orderPrice;
            double newTickSize = defaultTickSize;

            if (tickSizeScheme == null)
            {
                // Without a scheme, the price moves linearly. Fractional ticks are kept here and
                // rounded at the end.
                double change = ticks * newTickSize;
                newOrderPrice = orderPrice + change;
            }
            else
            {
                PriceDirection direction = (ticks < 0) ? PriceDirection.Down : PriceDirection.Up;
                // With a scheme, the tick count is truncated toward zero; 2.7 ticks become 2.
                int ticksToCheck = (int)Math.Abs(ticks);
                int sign = Math.Sign(ticks);
                do
                {
                    double rangeMin, rangeMax;
                    newTickSize = tickSizeScheme.GetTickSizeRange(newOrderPrice, direction, out rangeMin, out rangeMax);
                    // Stepping stops once the price is no longer positive. A scheme walk therefore
                    // never goes further below zero.
                    if (ticksToCheck > 0 && newOrderPrice > 0)
                    {
                        double newOrderPriceNew = newOrderPrice + newTickSize * sign * ticksToCheck;
                        // If the whole move fits inside the current band, it is applied in one
                        // step.
                        if (rangeMin <= newOrderPriceNew && newOrderPriceNew <= rangeMax)
                        {
                            newOrderPrice = newOrderPriceNew;
                            ticksToCheck = 0;
                        }
                        else
                        {
                            // Otherwise the price moves to the band edge, and only the ticks
                            // actually spent are subtracted before the next band is read.
                            double target = newOrderPriceNew < rangeMin ? rangeMin : rangeMax;
                            int newTicks = (int)Math.Round((target - newOrderPrice) / newTickSize);
                            newOrderPrice = target;
                            ticksToCheck -= Math.Abs(newTicks);
                            // If a zero-tick step were allowed, the loop would stay at the same
                            // edge forever.
                            if (newTicks == 0) // possible infinte cycle if tickSize is too small for given precision
                                ticksToCheck = 0;
                        }
                    }
                }
                while (ticksToCheck > 0 && newOrderPrice > 0);
            }

            // The result is rounded with the tick size of the last band visited, which can differ
            // from defaultTickSize.
            newOrderPrice = Rounding.RoundPriceToTickSize(newOrderPrice, newTickSize);
            return newOrderPrice;
        }

        /// <summary>
        /// Gets the price direction for calculation of distance between current market and order price.
        /// </summary>
        /// <param name="buySell">Buy/sell.</param>
        /// <param name="orderType">Order type.</param>
        /// <returns>Determined price direction.</returns>
        public static PriceDirection GetPriceDistanceDirection(BuySellType buySell, OrderType orderType)
        {
            PriceDirection direction;
            if (buySell == BuySellType.Buy)
            {
                direction = TradeHelper.IsStopOrder(orderType) ? PriceDirection.Up : PriceDirection.Down;
            }
            else
            {
                direction = TradeHelper.IsStopOrder(orderType) ? PriceDirection.Down : PriceDirection.Up;
            }
            return direction;
        }

		public static bool IsNaNOrAutoSuggestPriceValue( this Real value )
		{
			return PriceAid.IsNaNOrAutoSuggestPriceValue( value );
		}

		/// <summary>
		/// checks price value for validity.
		/// consumers must consider possible scenario where instrument value is not provided.
		/// </summary>
		/// <param name="value">designated price value</param>
		/// <param name="instrument">instrument value, its zero and negative prices settings to be used for validation</param>
		/// <param name="isClosingTrade"></param>
		/// <returns>true - value if fine</returns>
		public static bool IsValidPriceValueForInstrument( Real value, InstrumentData instrument, bool isClosingTrade = false )
		{
			// A closing trade is validated against CanCloseOnZeroPrice. Other trades use
			// CanTradeZeroAndNegativePrices. A null instrument allows neither.
			return IsValidPriceValueForInstrument( value, instrument != null && ( isClosingTrade ? instrument.CanCloseOnZeroPrice : instrument.CanTradeZeroAndNegativePrices) );
		}

		public static bool IsValidPriceValueForInstrument( Real value, bool canTradeZeroAndNegativePrices )
		{
			// NaN and the sentinel fail the > 0 test. When non-positive prices are allowed, they
			// are still rejected explicitly.
			return value > 0
				|| ( canTradeZeroAndNegativePrices && false == IsNaNOrAutoSuggestPriceValue( value ) );
		}
		public static bool IsZeroOrValidPriceValueForInstrument( Real value, InstrumentData instrument )
		{
			// Zero is accepted whatever the instrument settings are.
			if ( value == 0 )
				return true;
			else
				return IsValidPriceValueForInstrument( value, instrument != null && instrument.CanTradeZeroAndNegativePrices );
		}

        /// <summary>
        /// Calculates minimum increment value for specified decimals and flags.
        /// </summary>
        /// <param name="decimals">Decimal digits after delimiter.</param>
        /// <param name="formatFlags">Format flags.</param>
        /// <returns>Minimum increment value.</returns>
        public static double CalcMinimumIncrement(int decimals, PriceFormatFlags formatFlags)
        {
            double result;
            if (decimals > 0)
            {
                // FractionForLastDigit adds one more decimal. Example: 4 decimals give 0.00001
                // instead of 0.0001.
                bool fractionForLastDigit = (formatFlags & PriceFormatFlags.FractionForLastDigit) != 0;
                result = Math.Pow(10, -decimals - (fractionForLastDigit ? 1 : 0));
            }
            else
            {
                // Zero or negative decimals give powers of two: 0 gives 1, and -2 gives 0.25.
                result = Math.Pow(2, decimals);
            }
            return result;
        }

        /// <summary>
        /// Rounds price-related parameters of the order to the nearest allowed value according to instrument.
        /// If rounding operation puts prices above limit orders into the wrong state then the order is invalidated with zero prices.
        /// </summary>
        /// <param name="instrument">Instrument.</param>
        /// <param name="orderType">Order type.</param>
        /// <param name="original">Original parameters of order.</param>
        /// <param name="orderId">Order identifier to set in adjusted parameters.</param>
        /// <param name="adjusted">Out parameter for structure with adjusted order parameters.</param>
        /// <returns>True if order was validated, false is it was invalidated with zero prices.</returns>
        public static bool AdjustOrderParametersForTrade(InstrumentData instrument, OrderType orderType, 
            OrderParameters original, int orderId, out OrderParameters adjusted)
        {
            adjusted = original;
            adjusted.OrderId = orderId;

            double orderPrice = adjusted.OrderPrice;
            double priceLevel2 = adjusted.PriceLevel2;
            double trailingStopPriceDistance = adjusted.TrailingStopPriceDistance;
            double trailingStopPriceChangeThreshold = adjusted.TrailingStopPriceChangeThreshold;
            
            bool orderIsValid = GetRoundedOrderPrices(instrument, orderType, ref orderPrice, ref priceLevel2,
                ref trailingStopPriceDistance, ref trailingStopPriceChangeThreshold);

            // still can do nothing if zero
            if (!orderIsValid)
				ClientStation.Log.Warn( "Order rejected because prices roundes to 0 (zero)");

            adjusted.OrderPrice = orderPrice;
            adjusted.PriceLevel2 = priceLevel2;
            adjusted.TrailingStopPriceDistance = trailingStopPriceDistance;
            adjusted.TrailingStopPriceChangeThreshold = trailingStopPriceChangeThreshold;

            if (!adjusted.AllowDecimalAmount)
            {
                // Without decimal amounts, the cast truncates toward zero; 10.9 becomes 10.
                adjusted.Amount = (long) adjusted.Amount;
            }

            return orderIsValid;
        }

        /// <summary>
        /// Rounds order prices using tick size for the instrument.
        /// Order parameters are validated with zero price if rounded prices are below the allowed value for the instrument.
        /// </summary>
        /// <param name="instrument">Instrument.</param>
        /// <param name="orderType">Order type.</param>
        /// <param name="orderPrice">Order price</param>
        /// <param name="orderPriceLevel2">Order price level 2.</param>
        /// <param name="trailingStopPriceDistance">Trailing stop price distance.</param>
        /// <param name="trailingStopPriceChangeThreshold">Trailing stop price change threshold.</param>
        /// <returns>True if order persists, false if it was invalidated with zero prices.</returns>
        public static bool GetRoundedOrderPrices(InstrumentData instrument, OrderType orderType,
            ref double orderPrice, ref double orderPriceLevel2, ref double trailingStopPriceDistance,
            ref double trailingStopPriceChangeThreshold)
        {
            bool orderIsValid = true;
            // Even if the order parameters are properly taking instrument tradable decimals into account, they will not probably just after logon
            // when instrument data is not ready yet, but order decimals are already known from somwhere else.
            if (instrument != null)
            {
                if (TradeHelper.IsMarketOrder(orderType))
                {
                    // A market order carries no price, so it is forced to 0.0 and not validated.
                    orderPrice = 0.0;
                }
                else
                {
                    orderPrice = Rounding.RoundPriceToTickSize(orderPrice, instrument);
                    // We don't work with uninitialized data (+ we don't treat uninitialized price as order validator)
                    orderIsValid &= orderPrice > 0 || instrument.CanTradeZeroAndNegativePrices;
                }

                // Price level 2 applies only to stop-limit based types. For every other type it is
                // cleared to 0.0.
                if (TradeHelper.IsBaseStopOrderType(OrderType.StopLimit, orderType))
                {
                    orderPriceLevel2 = Rounding.RoundPriceToTickSize(orderPriceLevel2, instrument);
                    // We don't work with uninitialized data (+ we don't treat uninitialized price as order validator)
                    orderIsValid &= orderPriceLevel2 > 0 || instrument.CanTradeZeroAndNegativePrices;
                }
                else
                {
                    orderPriceLevel2 = 0.0;
                }

                if (TradeHelper.IsTrailingStopOrder(orderType))
                {
                    // Trailing distances are rounded with the default tick size at price 0.0, not
                    // with the tick at the order price.
                    double tickSize = instrument.GetTickSize(0.0, TickSizeType.Default); 
                    trailingStopPriceDistance = Rounding.RoundPriceToTickSize(trailingStopPriceDistance, tickSize);
                    trailingStopPriceChangeThreshold = Rounding.RoundPriceToTickSize(trailingStopPriceChangeThreshold, tickSize);
                    // The trailing distance must stay positive after rounding. A threshold of 0 is
                    // accepted.
                    orderIsValid &= trailingStopPriceDistance > 0.0 && trailingStopPriceChangeThreshold >= 0.0;
                }
                else
                {
                    trailingStopPriceDistance = 0.0;
                    trailingStopPriceChangeThreshold = 0.0;
                }
            }
            return orderIsValid;
        }
        #endregion
    }
}
