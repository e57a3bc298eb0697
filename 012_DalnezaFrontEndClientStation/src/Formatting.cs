using System;
using System.Globalization;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Flags for date formatting; values are bits so they can be combined.
    /// </summary>
    [Flags]
    public enum DateTimeFormatFlags
    {
        None = 0x00,
        /// <summary>
        /// Formats the date in UTC instead of local time.
        /// </summary>
        UTCTimeZone = 0x01
    }

    /// <summary>
    /// Formats amounts, prices, currencies, dates and percentages for display.
    /// </summary>
    public interface IFormatting
    {
        string FormatAmount(double value);
        /// <summary>
        /// When validity is not Valid, the result can be the invalid price text from
        /// GetInvalidPriceString instead of a number.
        /// </summary>
        string FormatMarketPrice(double value, InstrumentData instrument, bool isDmaPrice = false, PriceValidity validity = PriceValidity.Valid);
        string FormatOrderPrice(double value, InstrumentData instrument);
        string FormatBasePrice(double value, InstrumentData instrument, PriceValidity validity = PriceValidity.Valid);
        string FormatPrice(double value, int decimals);
        /// <summary>
        /// Text shown in place of a price that is not valid.
        /// </summary>
        string GetInvalidPriceString(PriceValidity validity);
        string FormatCurrency(double value, string currencyCode);
        string FormatCurrency(double value, string currencyCode, bool hideDecimals);
        string FormatCurrency(double value, string currencyCode, bool hideDecimals, PriceValidity validity);
        string FormatBorrowingCostCurrency(double value, string currencyCode, PriceValidity validity);

        /// <summary>
        /// Takes an explicit decimal count and culture instead of the defaults.
        /// </summary>
        string FormatInterestCurrency(double value, string currencyCode, int decimals, CultureInfo culture,
            PriceValidity validity);

        string FormatInterestCurrency(double value, string currencyCode, PriceValidity validity);
        string FormatDate(DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None);
        string FormatPercent(double value, bool useSign);
        string FormatPercent(double value, int decimals, bool useSign);

        /// <summary>
        /// String format overloads with one, two or three arguments.
        /// </summary>
        string Format(string format, object arg0);
        string Format(string format, object arg0, object arg1);
        string Format(string format, object arg0, object arg1, object arg2);
    }
}
