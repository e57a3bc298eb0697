using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Prices
{
    /// <summary>
    /// Maps price data to the display rules of <see cref="Formatting"/>: the validity a price
    /// type shows with, and the format flags an instrument's prices use.
    /// </summary>
    public static class PriceAid
    {
        // The value the server uses for "let the server suggest the price" (see TradeHelper).
        private const double AutoSuggestPriceValue = -double.Epsilon;

        /// <summary>
        /// The validity a price of type <paramref name="priceType"/> is shown with. Only a price
        /// with validity Valid shows its value; the others show a placeholder text.
        /// </summary>
        public static PriceValidity PriceTypeToPriceValidity(PriceType priceType)
        {
            switch (priceType)
            {
                case PriceType.None:
                case PriceType.Error:
                case PriceType.Nonexistent:
                case PriceType.NotQueried:
                    return PriceValidity.Invalid;
                case PriceType.NoAccess:
                    return PriceValidity.NoAccess;
                case PriceType.NoMarket:
                case PriceType.MarketPriceUnavailable:
                case PriceType.EmptyOrderBook:
                case PriceType.DoNotQuote:
                case PriceType.NotQuoted:
                    return PriceValidity.NoMarket;
                case PriceType.Pending:
                    return PriceValidity.Pending;
                default:
                    return PriceValidity.Valid;
            }
        }

        /// <summary>
        /// The format flags for prices of <paramref name="instrument"/>: deci-pip instruments show
        /// their last digit as the deci-pip part, special futures use the fraction notation.
        /// </summary>
        public static PriceFormatFlags GetFormatFlagsFromInstrumentData(InstrumentData instrument)
        {
            if (instrument == null)
                return PriceFormatFlags.None;

            PriceFormatFlags flags = PriceFormatFlags.None;
            if (instrument.AllowDecimalPips)
                flags |= PriceFormatFlags.DeciPipsDigit;
            if (instrument.SpecialFuturesFormat)
                flags |= PriceFormatFlags.SpecialFutures;
            return flags;
        }

        /// <summary>
        /// True for NaN and for the auto-suggest marker value (the server picks the price).
        /// </summary>
        public static bool IsNaNOrAutoSuggestPriceValue(double value)
        {
            // NaN needs its own test because NaN never compares equal, not even to itself.
            return value == AutoSuggestPriceValue || Double.IsNaN(value);
        }
    }
}
