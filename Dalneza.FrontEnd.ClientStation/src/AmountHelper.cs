/*
 * Converts trade amounts between base units, currency per tick and lots and money, and signs
 * amounts by trade side. Convert validates its inputs and then dispatches on the source and target
 * formats to private converters. Each converter turns one side into or out of base units, so
 * conversions between currency per tick and lots and money pass through base units in between.
 * Converters report an unusable factor, tick size or price as NaN instead of throwing, and Convert
 * can round the final figure.
 */
namespace Dalneza.FrontEnd.ClientStation
{
    using System;

    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;

    /// <summary>Helps converting between different amount representations.</summary>
    public static class AmountHelper
    {
        /// <summary>Converts amount value between <paramref name="from"/> and <paramref name="to"/>
        /// representations.</summary>
        /// <param name="valueToConvert">The amount value to convert.</param>
        /// <param name="from">The representation to convert from.</param>
        /// <param name="to">The representation to convert to.</param>
        /// <param name="priceFactor">The price factor for conversions from/to base units.</param>
        /// <param name="tickSize">The tick size for conversions from/to currency per tick.</param>
        /// <param name="price">The price for conversions from/to lots and money.</param>
        /// <param name="round">Indicates whether to round the result to the next integer.</param>
        /// <param name="canTradeZeroAndNegativePrices"><see langword="true"/> to allow cobversion for
        /// <paramref name="price"/> values that are <c>0</c> or negative.</param>
        /// <returns>Amount value in converted representation.</returns>
        public static double Convert(
            double valueToConvert, AmountInputFormat from, AmountInputFormat to,
            double priceFactor, double tickSize, double price, bool round, bool canTradeZeroAndNegativePrices = false)
        {
            // Negative amounts are rejected outright. A signed amount is derived separately by
            // SignedAmount from the trade side.
            if (valueToConvert < 0.0)
            {
                throw new ArgumentException(@"Value must be greater or equal zero.", "valueToConvert");
            }

            // Undefined on either side returns NaN before priceFactor and tickSize are checked, so
            // a negative factor or tick size does not throw in that case.
            if (from == AmountInputFormat.Undefined || to == AmountInputFormat.Undefined)
            {
                return Double.NaN;
            }

            if (priceFactor < 0.0)
            {
                throw new ArgumentException(@"Value must be greater or equal zero.", "priceFactor");
            }

            if (tickSize < 0.0)
            {
                throw new ArgumentException(@"Value must be greater or equal zero.", "tickSize");
            }

            // Set only when the target is LotsAndMoney, where it makes rounding below take the
            // ceiling. Pairs with no matching case, including from equal to to, leave the value
            // unchanged apart from rounding.
            bool requiresLotSize = false;
            switch (from)
            {
                case AmountInputFormat.BaseUnits:
                    switch (to)
                    {
                        case AmountInputFormat.CurrencyPerTick:
                            // Example: 1000 base units with tickSize 0.01 and priceFactor 1 give
                            // 1000 × 0.01 × 1 = 10 currency per tick.
                            valueToConvert = ConvertBaseUnitsToCurrencyPerTick(valueToConvert, priceFactor, tickSize);
                            break;
                        case AmountInputFormat.LotsAndMoney:
                            // Example: 1000 base units at price 1.2 with priceFactor 1 give 1200.
                            // A price that PriceHelper rejects for the instrument yields NaN.
                            valueToConvert = ConvertBaseUnitsToNominalValue(
                                valueToConvert, priceFactor, price, canTradeZeroAndNegativePrices);
                            requiresLotSize = true;
                            break;
                    }

                    break;
                case AmountInputFormat.CurrencyPerTick:
                    switch (to)
                    {
                        case AmountInputFormat.BaseUnits:
                            valueToConvert = ConvertCurrencyPerTickToBaseUnits(valueToConvert, priceFactor, tickSize);
                            break;
                        case AmountInputFormat.LotsAndMoney:
                            {
                                // There is no direct formula between these two formats, so the
                                // value is first turned back into base units. A NaN from either
                                // step carries through to the result.
                                double baseUnits = ConvertCurrencyPerTickToBaseUnits(
                                    valueToConvert, priceFactor, tickSize);
                                valueToConvert = ConvertBaseUnitsToNominalValue(
                                    baseUnits, priceFactor, price, canTradeZeroAndNegativePrices);
                                requiresLotSize = true;
                                break;
                            }
                    }

                    break;
                case AmountInputFormat.LotsAndMoney:
                    switch (to)
                    {
                        case AmountInputFormat.BaseUnits:
                            valueToConvert = ConvertNominalValueToBaseUnits(
                                valueToConvert, priceFactor, price, canTradeZeroAndNegativePrices);
                            break;
                        case AmountInputFormat.CurrencyPerTick:
                            {
                                // Reverse of the two-step route above: money to base units, then
                                // base units to currency per tick.
                                double baseUnits =
                                    ConvertNominalValueToBaseUnits(
                                        valueToConvert, priceFactor, price, canTradeZeroAndNegativePrices);
                                valueToConvert = ConvertBaseUnitsToCurrencyPerTick(baseUnits, priceFactor, tickSize);
                                break;
                            }
                    }

                    break;
            }

            if (round)
            {
                // Rounding takes the ceiling when the target is LotsAndMoney or when AlmostEqual2
                // treats the value as equal to its ceiling, and the floor otherwise. Example: 2.3
                // converted to base units rounds to 2, while 2.3 converted to LotsAndMoney gives
                // 3. NaN stays NaN.
                double roundedUp = Math.Ceiling(valueToConvert);
                valueToConvert = requiresLotSize || MathHelper.AlmostEqual2(valueToConvert, roundedUp, 2) ? 
                    roundedUp : Math.Floor(valueToConvert);
            }

            return valueToConvert;
        }

        private static double ConvertBaseUnitsToCurrencyPerTick(double baseUnits, double priceFactor, double tickSize)
        {
            // A zero factor or tick size yields NaN rather than a result of zero. Negative values
            // were already rejected by Convert.
            if (priceFactor == 0.0)
            {
                return Double.NaN;
            }

            if (tickSize == 0.0)
            {
                return Double.NaN;
            }

            double result = baseUnits * tickSize * priceFactor;
            return result;
        }

        private static double ConvertBaseUnitsToNominalValue(
            double baseUnits, double priceFactor, double price, bool canTradeZeroAndNegativePrices)
        {
            if (priceFactor == 0.0)
            {
                return Double.NaN;
            }

            // Whether a zero or negative price is accepted is decided by PriceHelper, using the
            // flag passed through from Convert.
            if (!PriceHelper.IsValidPriceValueForInstrument(price, canTradeZeroAndNegativePrices))
            {
                return Double.NaN;
            }

            double result = baseUnits * price * priceFactor;
            return result;
        }

        private static double ConvertCurrencyPerTickToBaseUnits(double value, double priceFactor, double tickSize)
        {
            if (priceFactor == 0.0)
            {
                return Double.NaN;
            }

            if (tickSize == 0.0)
            {
                return Double.NaN;
            }

            // Inverse of the base-units formula. Example: 10 currency per tick with tickSize 0.01
            // and priceFactor 1 gives 10 / 0.01 = 1000 base units.
            double result = tickSize > 0.0 ? value / (tickSize * priceFactor) : 0.0;
            return result;
        }

        private static double ConvertNominalValueToBaseUnits(
            double amount, double priceFactor, double price, bool canTradeZeroAndNegativePrices)
        {
            if (priceFactor == 0.0)
            {
                return Double.NaN;
            }

            if (!PriceHelper.IsValidPriceValueForInstrument(price, canTradeZeroAndNegativePrices))
            {
                return Double.NaN;
            }

            double result = 0.0;
            // When zero prices are permitted, a price of 0 passes the validity check, and this
            // guard then returns 0 instead of dividing by zero. A permitted negative price gives a
            // negative result.
            if (price != 0.0 && priceFactor > 0.0)
            {
                result = amount / (price * priceFactor);
            }

            return result;
        }

        /// <summary>Computes signed amount from unsigned one.</summary>
        /// <param name="amount">Unsighned amount value.</param>
        /// <param name="buySell">The trade side.</param>
        /// <returns>Signed amount based on provided trade side.</returns>
        public static double SignedAmount(double amount, BuySellType buySell)
        {
            if (buySell == BuySellType.Buy)
            {
                return amount;
            }

            if (buySell == BuySellType.Sell)
            {
                return -amount;
            }

            // Any side other than Buy or Sell has no sign, so NaN is returned.
            return Double.NaN;
        }
    }
}
