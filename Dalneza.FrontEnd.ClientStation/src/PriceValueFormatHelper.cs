/*
 * Converts order prices between three entry formats (an absolute price, a percentage of a base
 * price and a count of pips or ticks) and supplies the decimals, step sizes, maxima and labels
 * each format needs. Conversions to an absolute price add or subtract a distance from the base
 * price, choosing the direction from a stop flag and either the primary order's side or the
 * order's own BuySellType, then round to the instrument's Orders tick size. Conversions back
 * divide the price gap by the base price or by the tick size. The bool-returning wrappers pass NaN
 * or auto-suggest values through unchanged and return false only when a relative format has no
 * usable base price.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    public static class PriceValueFormatHelper
    {
        /// <summary>
        /// Resource strings used for the Price and Percentage labels in
        /// GetRelatedOrderPriceFormats.
        /// </summary>
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;

        /// <summary>
        /// Mask over the instrument's Type value; a nonzero AND selects FX spot tick rounding in
        /// GetTickSize and adds the pips or ticks format in GetRelatedOrderPriceFormats.
        /// </summary>
        private const int SpotInstrumentTypesMask = 253959;

        #region absolute price

        /// <summary>
        /// Price and any unlisted format return relativePrice unchanged, treating it as already
        /// absolute.
        /// </summary>
        public static double ConvertToAbsolutePrice(InstrumentData instrument, double basePrice, double relativePrice, PriceValueFormat format,
              bool isStop, bool primaryOrderIsBuy)
        {
            switch (format)
            {
                case PriceValueFormat.Percentage:
                    return ConvertPercentageToAbsolutePrice(instrument, basePrice, relativePrice, isStop, primaryOrderIsBuy);
                case PriceValueFormat.PipsOrTicks:
                    return ConvertPipsOrTicksToAbsolutePrice(instrument, basePrice, relativePrice, isStop, primaryOrderIsBuy);
                case PriceValueFormat.Price:
                default:
                    return relativePrice;
            }
        }


        #endregion

        #region Format conversion  methods
        /// <summary>
        /// Gives the unsigned gap as a percent of basePrice, rounded to the Percentage decimals
        /// (2). Example: base 200 and secondary 190 give 10 / 200 * 100 = 5.00, and secondary 210
        /// also gives 5.00 because of Math.Abs.
        /// </summary>
        public static double ConvertAbsolutePriceToPercentage(InstrumentData instrument, double basePrice, double secondaryOrderPrice)
        {
            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice) ||
                PriceHelper.IsNaNOrAutoSuggestPriceValue(secondaryOrderPrice))
                return Double.NaN;

            var result = Math.Round(Math.Abs(basePrice - secondaryOrderPrice) / basePrice * 100, GetDecimals(instrument, PriceValueFormat.Percentage));
            // A zero basePrice makes the quotient infinite or NaN; such results come back as 0.0,
            // not NaN.
            if (!Double.IsInfinity(result) && !Double.IsNaN(result))
                return result;

            return 0.0;
        }

        /// <summary>
        /// Like ConvertAbsolutePriceToPercentage but takes the distance itself and keeps its sign,
        /// so a distance of -3 on base 150 gives -2.00.
        /// </summary>
        public static double ConvertDistanceToPercentage(InstrumentData instrument, double basePrice, double distance)
        {
            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice) ||
                PriceHelper.IsNaNOrAutoSuggestPriceValue(distance))
                return Double.NaN;

            var result = Math.Round(distance / basePrice * 100, GetDecimals(instrument, PriceValueFormat.Percentage));
            if (!Double.IsInfinity(result) && !Double.IsNaN(result))
                return result;

            return 0.0;
        }

        /// <summary>
        /// Counts how many tick sizes fit in the gap without rounding; base 1.2345, secondary
        /// 1.2300 and tick 0.0001 give about 45, left fractional for callers such as
        /// ConvertPriceToPriceValue to round.
        /// </summary>
        public static double ConvertAbsolutePriceToPipsOrTicks(InstrumentData instrument, double basePrice, double secondaryOrderPrice)
        {
            var tickSize = GetTickSize(instrument, basePrice);
            // A NaN tick size from a missing instrument passes the <= 0 test, but the division
            // then yields NaN anyway.
            if (tickSize <= 0 || PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice) ||
               PriceHelper.IsNaNOrAutoSuggestPriceValue(secondaryOrderPrice))
                return Double.NaN;

            return Math.Abs(basePrice - secondaryOrderPrice) / tickSize;

        }

        /// <summary>
        /// Signed counterpart of ConvertAbsolutePriceToPipsOrTicks: distance / tickSize with no
        /// Math.Abs and no rounding.
        /// </summary>
        public static double ConvertDistanceToPipsOrTicks(InstrumentData instrument, double basePrice, double distance)
        {
            var tickSize = GetTickSize(instrument, basePrice);
            if (tickSize <= 0 || PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice) ||
               PriceHelper.IsNaNOrAutoSuggestPriceValue(distance))
                return Double.NaN;

            return distance / tickSize;

        }

        /// <summary>
        /// Tick size at basePrice used to measure pips or ticks. Instruments whose Type shares a
        /// bit with SpotInstrumentTypesMask use FxSpotRounding, all others use Orders, and a null
        /// instrument or NoInstrument yields NaN, which makes any count or distance computed from
        /// it NaN.
        /// </summary>
        public static double GetTickSize(InstrumentData instrument, double basePrice)
        {
            if (instrument == null || instrument == InstrumentData.NoInstrument)
                return Double.NaN;

            TickSizeType tickSizeType = TickSizeType.Orders;

            if (((int)((Instrument)instrument).Type & SpotInstrumentTypesMask) > 0)
            {
                tickSizeType = TickSizeType.FxSpotRounding;
            }

            return instrument.GetTickSize(basePrice, tickSizeType);
        }

        #endregion

        #region Conversion Methods




        /// <summary>
        /// Moves basePrice by relativePrice percent of itself. With a buy primary, a stop goes
        /// below the base and a non-stop above it; with a sell primary the directions flip.
        /// Example: base 200, 5 percent, stop with a buy primary gives 200 - 10 = 190.
        /// </summary>
        public static double ConvertPercentageToAbsolutePrice(InstrumentData instrument, double basePrice, double relativePrice, bool isStop,
            bool primaryOrderIsBuy)
        {
            var price = basePrice;
            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(price)) return double.NaN;

            var percentValue = relativePrice / 100 * price;

            double result;
            if (isStop)
            {
                if (primaryOrderIsBuy)
                {
                    result = price - percentValue;
                }
                else
                {
                    result = price + percentValue;
                }
            }
            else
            {
                if (primaryOrderIsBuy)
                {
                    result = price + percentValue;
                }
                else
                {
                    result = price - percentValue;
                }
            }

            // The Orders tick size is looked up at the resulting price rather than at basePrice,
            // so if the tick size depends on the price passed in, the one at the new price
            // applies.
            double roundingTickSize = GetRoundingTickSize(instrument, result);
            return Rounding.RoundPriceToTickSize(result, roundingTickSize);
        }


        /// <summary>
        /// Same direction rules as the percentage overload, with the distance being relativePrice
        /// tick sizes. Example: base 1.2345, 20 ticks of 0.0001, stop with a sell primary gives
        /// 1.2365.
        /// </summary>
        public static double ConvertPipsOrTicksToAbsolutePrice(InstrumentData instrument, double basePrice, double relativePrice, bool isStop,
            bool primaryOrderIsBuy)
        {
            // Rounding uses the Orders tick size at basePrice, while the distance below uses
            // GetTickSize, which for spot instruments is the FxSpotRounding size, so the two sizes
            // can differ.
            var tickSize = GetRoundingTickSize(instrument, basePrice);
            var price = basePrice;
            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(price)) return double.NaN;
            var value = relativePrice * GetTickSize(instrument, basePrice);

            double result;

            if (isStop)
            {
                if (primaryOrderIsBuy)
                {
                    result = price - value;
                }
                else
                {
                    result = price + value;
                }
            }
            else
            {
                if (primaryOrderIsBuy)
                {
                    result = price + value;
                }
                else
                {
                    result = price - value;
                }
            }

            return Rounding.RoundPriceToTickSize(result, tickSize);
        }
        #endregion

        #region helper functions
        /// <summary>
        /// Orders tick size at basePrice, or NaN for a missing instrument; converted absolute
        /// prices are rounded to it.
        /// </summary>
        private static double GetRoundingTickSize(InstrumentData instrument, double basePrice)
        {
            if (instrument == null || instrument == InstrumentData.NoInstrument)
                return Double.NaN;
            return (instrument.GetTickSize(basePrice, TickSizeType.Orders));
        }

        /// <summary>
        /// Distances tick size, used to round the results of ConvertPercentageToDistance and
        /// ConvertPipsOrTicksToDistance.
        /// </summary>
        private static double GetDistanceRoundingTickSize(InstrumentData instrument, double basePrice)
        {
            if (instrument == null || instrument == InstrumentData.NoInstrument)
                return Double.NaN;
            return (instrument.GetTickSize(basePrice, TickSizeType.Distances));
        }

        /// <summary>
        /// Prices get the instrument's OrderDecimals, or 2 when there is no instrument; pips or
        /// ticks get 0; percentages and any other format get 2.
        /// </summary>
        public static int GetDecimals(InstrumentData instrument, Dalneza.Mits2.Communication.PriceValueFormat format)
        {
            switch (format)
            {
                case PriceValueFormat.Price:
                    if (instrument == null || instrument == InstrumentData.NoInstrument)
                        return 2;
                    return instrument.OrderDecimals;
                case PriceValueFormat.PipsOrTicks:
                    return 0;
                case PriceValueFormat.Percentage:
                    return 2;
            }
            return 2;
        }

        /// <summary>
        /// Same table as GetDecimals except that prices use the instrument's DisplayDecimals.
        /// </summary>
        public static int GetDisplayDecimals(InstrumentData instrument, Dalneza.Mits2.Communication.PriceValueFormat format)
        {
            switch (format)
            {
                case PriceValueFormat.Price:
                    if (instrument == null || instrument == InstrumentData.NoInstrument)
                        return 2;
                    return instrument.DisplayDecimals;
                case PriceValueFormat.PipsOrTicks:
                    return 0;
                case PriceValueFormat.Percentage:
                    return 2;
            }
            return 2;
        }

        /// <summary>
        /// The limits apply only when isStop equals primaryOrderIsBuy, exactly the two cases where
        /// the bool-flag conversions subtract from the base, so they keep the converted price from
        /// going below zero. All other cases, and a missing instrument, return Double.MaxValue as
        /// no limit.
        /// </summary>
        public static double GetMaximum(InstrumentData instrument, double basePrice, PriceValueFormat format, bool isStop, bool primaryOrderIsBuy)
        {
            if (instrument == null || instrument == InstrumentData.NoInstrument)
                return Double.MaxValue;

            switch (format)
            {
                case PriceValueFormat.Percentage:
                    //convertion from price value to percents rounds result so 99.999 will be stored as 100.00 value. 
                    //to set the range up to 99.99 only, the maximum value here should be 100
                    if (isStop == primaryOrderIsBuy)
                        return 100;
                    else
                        return Double.MaxValue;
                case PriceValueFormat.PipsOrTicks:
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice))
                        return Double.MaxValue;

                    // Whole ticks that fit in the base price: base 50 with tick 0.25 gives 200,
                    // and 200 ticks down reaches exactly 0.
                    if (isStop == primaryOrderIsBuy)
                        return Math.Floor(basePrice / GetTickSize(instrument, basePrice));
                    else
                        return Double.MaxValue;
                case PriceValueFormat.Price:
                    return Double.MaxValue;
            }
            return Double.MaxValue;
        }

        /// <summary>
        /// Caps slippage at 9.99 percent, or for pips or ticks at that same 9.99 percent of
        /// basePrice expressed as a count. Example: base 100 with tick sizes of 0.01 makes 9.99
        /// percent a distance of 9.99, about 999 ticks.
        /// </summary>
        public static double GetMaximumMaxSlippage(InstrumentData instrument, double basePrice, PriceValueFormat format)
        {
            if (instrument == null || instrument == InstrumentData.NoInstrument)
                return Double.MaxValue;

            var element = format;
            switch (element)
            {
                case PriceValueFormat.PipsOrTicks:
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice))
                        return Double.MaxValue;
                    return
                        Math.Abs(
                            ConvertDistanceToPipsOrTicks(instrument, basePrice,
                                 ConvertPercentageToDistance(instrument, basePrice, 9.99)));

                case PriceValueFormat.Percentage:
                    return 9.99;
                case PriceValueFormat.Price:
                    return Double.MaxValue;
            }
            return Double.MaxValue;
        }

        /// <summary>
        /// Step per format: 1 pip or tick (0.1 when checkForAllowDecimalPips is set and the
        /// instrument allows decimal pips), 0.01 percent, and for prices the Orders tick size
        /// queried at price 0, or 0.1 with no instrument. Any other format gets 1.
        /// </summary>
        public static double GetIncrement(InstrumentData instrument, PriceValueFormat format, bool checkForAllowDecimalPips = false)
        {
            switch (format)
            {
                case PriceValueFormat.PipsOrTicks:
                    if (checkForAllowDecimalPips && instrument != null && instrument.AllowDecimalPips)
                        return 0.1;
                    else
                        return 1;
                case PriceValueFormat.Percentage:
                    return 0.01;
                case PriceValueFormat.Price:
                    if (instrument == null || instrument == InstrumentData.NoInstrument)
                        return 0.1;
                    return instrument.GetTickSize(0, TickSizeType.Orders);
            }

            return 1;
        }

        /// <summary>
        /// Pips and Ticks both map to PipsOrTicks; anything not matched becomes Price.
        /// </summary>
        public static PriceValueFormat ConvertPriceDistanceFormat(DistanceFormat format)
        {
            switch (format)
            {
                case DistanceFormat.Percentage:
                    return PriceValueFormat.Percentage;
                case DistanceFormat.Pips:
                case DistanceFormat.Ticks:
                    return PriceValueFormat.PipsOrTicks;
            }

            return PriceValueFormat.Price;
        }

        /// <summary>
        /// Trailing stops are offered only pips or ticks. Other orders get Price, then pips or
        /// ticks only for instruments matching SpotInstrumentTypesMask, then Percentage, each
        /// paired with its label.
        /// </summary>
        public static Dictionary<PriceValueFormat, string> GetRelatedOrderPriceFormats(InstrumentData instrument, OrderType orderType)
        {
            Dictionary<PriceValueFormat, string> priceValueItems = new Dictionary<PriceValueFormat, string>();
            if (TradeHelper.IsTrailingStopOrder(orderType))
            {
                priceValueItems.Add(PriceValueFormat.PipsOrTicks, StringHelper.GetPipsOrTicksLabelText(instrument));
            }
            else
            {
                priceValueItems.Add(PriceValueFormat.Price, Strings.Price);

                if (instrument != null && ((int)((Instrument)instrument).Type & SpotInstrumentTypesMask) != 0)
                    priceValueItems.Add(PriceValueFormat.PipsOrTicks, StringHelper.GetPipsOrTicksLabelText(instrument));

                priceValueItems.Add(PriceValueFormat.Percentage, Strings.Percentage);
            }

            return priceValueItems;
        }
        #endregion



        /// <summary>
        /// Here the order's own side picks the direction through AddPriceDistance, so BUY moves the
        /// same way as a sell primary in the bool overload. Example: base 200, 5 percent, stop and
        /// BUY give 210, rounded at the resulting price.
        /// </summary>
        public static double ConvertPercentageToAbsolutePrice(InstrumentData instrument, double basePrice, double priceValue, bool isStop,
             BuySellType buySell)
        {
            var price = basePrice;
            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(price))
                return Double.NaN;

            var percentValue = priceValue / 100 * basePrice;
            var result = AddPriceDistance(basePrice, percentValue, buySell, isStop);
            var roundingTickSize = GetRoundingTickSize(instrument, result);

            return Rounding.RoundPriceToTickSize(result, roundingTickSize);
        }
        /// <summary>
        /// Distance of priceValue percent of basePrice, keeping its sign; base 80 and 2.5 percent
        /// give 2.0. The Distances tick size is looked up at the distance itself, whereas
        /// ConvertPipsOrTicksToDistance looks it up at basePrice.
        /// </summary>
        public static double ConvertPercentageToDistance(InstrumentData instrument, double basePrice, double priceValue)
        {
            var price = basePrice;
            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(price)) return Double.NaN;

            var distance = priceValue / 100 * basePrice;
            var roundingTickSize = GetDistanceRoundingTickSize(instrument, distance);

            return Rounding.RoundPriceToTickSize(distance, roundingTickSize);
        }

        /// <summary>
        /// Moves basePrice by pipsOrTicks tick sizes in the direction AddPriceDistance picks, then
        /// rounds to the Orders tick size taken at basePrice.
        /// </summary>
        public static double ConvertPipsOrTicksToAbsolutePrice(InstrumentData instrument, double basePrice, double pipsOrTicks, bool isStop,
             BuySellType buySell)
        {
            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice)) return Double.NaN;

            var roundingTickSize = GetRoundingTickSize(instrument, basePrice);
            var distance = pipsOrTicks * GetTickSize(instrument, basePrice);
            var result = AddPriceDistance(basePrice, distance, buySell, isStop);

            return Rounding.RoundPriceToTickSize(result, roundingTickSize);
        }

        /// <summary>
        /// Distance of pipsOrTicks tick sizes, rounded to the Distances tick size at basePrice; its
        /// sign follows pipsOrTicks.
        /// </summary>
        public static double ConvertPipsOrTicksToDistance(InstrumentData instrument, double basePrice, double pipsOrTicks)
        {
            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice)) return Double.NaN;

            var roundingTickSize = GetDistanceRoundingTickSize(instrument, basePrice);
            var distance = pipsOrTicks * GetTickSize(instrument, basePrice);

            return Rounding.RoundPriceToTickSize(distance, roundingTickSize);
        }

        /// <summary>
        /// Turns a field value into an absolute price through the BuySellType overloads. A NaN or
        /// auto-suggest value comes back unchanged with true; a relative format with a NaN or
        /// auto-suggest basePrice gives NaN and false; Price and other formats copy the value.
        /// </summary>
        public static bool ConvertPriceValueToPrice(double priceValue, double basePrice, PriceValueFormat format, InstrumentData instrument,
            bool isStop,  BuySellType buySell, out double price)
        {
            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(priceValue))
            {
                price = priceValue;
                return true;
            }

            var element = format;
            switch (element)
            {
                case PriceValueFormat.PipsOrTicks:
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice))
                    {
                        price = Double.NaN;
                        return false;
                    }
                    price = ConvertPipsOrTicksToAbsolutePrice(instrument, basePrice, priceValue, isStop,  buySell);
                    return true;
                case PriceValueFormat.Percentage:
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice))
                    {
                        price = Double.NaN;
                        return false;
                    }
                    price = ConvertPercentageToAbsolutePrice(instrument, basePrice, priceValue, isStop,  buySell);
                    return true;
            }

            price = priceValue;
            return true;
        }

        /// <summary>
        /// Same pass-through and false rules as ConvertPriceValueToPrice, but relative values
        /// become a positive price distance through the distance conversions and Math.Abs, not a
        /// price.
        /// </summary>
        public static bool ConvertPriceValueToMaxSlippage(double priceValue, double basePrice, PriceValueFormat format, InstrumentData instrument, out double price)
        {
            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(priceValue))
            {
                price = priceValue;
                return true;
            }

            switch (format)
            {
                case PriceValueFormat.PipsOrTicks:
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice))
                    {
                        price = Double.NaN;
                        return false;
                    }
                    price = Math.Abs(ConvertPipsOrTicksToDistance(instrument, basePrice, priceValue));
                    return true;
                case PriceValueFormat.Percentage:
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice))
                    {
                        price = Double.NaN;
                        return false;
                    }
                    price = Math.Abs(ConvertPercentageToDistance(instrument, basePrice, priceValue));
                    return true;

            }

            price = priceValue;
            return true;
        }

        /// <summary>
        /// Inverse of ConvertPriceValueToPrice, with the same pass-through and false rules. Both
        /// relative results are unsigned, because the gap is taken with Math.Abs.
        /// </summary>
        public static bool ConvertPriceToPriceValue(double price, double basePrice, PriceValueFormat format, InstrumentData instrument,
            bool roundPipsOrTicksValue, out double priceValue)
        {
            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(price))
            {
                priceValue = price;
                return true;
            }

            switch (format)
            {
                case PriceValueFormat.PipsOrTicks:
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice))
                    {
                        priceValue = Double.NaN;
                        return false;
                    }
                    priceValue = ConvertAbsolutePriceToPipsOrTicks(instrument, basePrice, price);
                    // The PipsOrTicks decimals are 0, so this rounds to whole ticks and a raw
                    // 44.9999 becomes 45.
                    if (roundPipsOrTicksValue)
                        priceValue = Math.Round(priceValue, GetDecimals(instrument, PriceValueFormat.PipsOrTicks));
                    return true;
                case PriceValueFormat.Percentage:
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice))
                    {
                        priceValue = Double.NaN;
                        return false;
                    }
                    priceValue = ConvertAbsolutePriceToPercentage(instrument, basePrice, price);
                    return true;
            }

            priceValue = price;
            return true;
        }

        /// <summary>
        /// Inverse of ConvertPriceValueToMaxSlippage: a distance becomes an unsigned tick count,
        /// optionally rounded to whole ticks, or an unsigned percentage. Price and other formats
        /// return the distance unchanged.
        /// </summary>
        public static bool ConvertMaxSlippageToPriceValue(double distance, double basePrice, PriceValueFormat format, InstrumentData instrument,
            bool roundPipsOrTicksValue, out double priceValue)
        {
            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(distance))
            {
                priceValue = distance;
                return true;
            }

            switch (format)
            {
                case PriceValueFormat.PipsOrTicks:
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice))
                    {
                        priceValue = Double.NaN;
                        return false;
                    }
                    priceValue = Math.Abs(ConvertDistanceToPipsOrTicks(instrument, basePrice, distance));
                    if (roundPipsOrTicksValue)
                        priceValue = Math.Round(priceValue, GetDecimals(instrument, PriceValueFormat.PipsOrTicks));
                    return true;
                case PriceValueFormat.Percentage:
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(basePrice))
                    {
                        priceValue = Double.NaN;
                        return false;
                    }
                    priceValue = Math.Abs(ConvertDistanceToPercentage(instrument, basePrice, distance));
                    return true;
                default:
                    priceValue = distance;
                    return true;
            }
        }

        /// <summary>
        /// A BUY stop or SELL non-stop adds the distance, and a BUY non-stop or SELL stop subtracts
        /// it. Example: price 100, distance 2 and a SELL stop give 98.
        /// </summary>
        private static double AddPriceDistance(double price, double distance, BuySellType buySell, bool isStop)
        {
            double result;
            if (buySell == BuySellType.BUY)
            {
                if (isStop)
                {
                    result = price + distance;
                }
                else
                {
                    result = price - distance;
                }
            }
            else
            {
                if (isStop)
                {
                    result = price - distance;
                }
                else
                {
                    result = price + distance;
                }
            }

            return result;
        }
    }
}
