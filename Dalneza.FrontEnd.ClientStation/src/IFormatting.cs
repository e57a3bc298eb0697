/*
 * Declares the date formatting flags and the formatting contract for amounts, prices, currencies,
 * dates and percents. Most price and currency methods take a PriceValidity. When that value is not
 * Valid, an implementation can fall back to GetInvalidPriceString instead of a number. FormatDate
 * combines its DateTimeFormatFlags bitwise, so several date options can travel in one argument.
 */
using System;
using System.Globalization;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Each named bit is a distinct single bit from 0x1 to 0x1000000, so any members can be OR-ed
    /// together. For example, DateOnly | UTCTimeZone gives 0x21.
    /// </summary>
    [Flags]
    public enum DateTimeFormatFlags
    {
        None = 0x00,
        UTCTimeZone = 0x01,

        // Further members the callers use.
        ABSOLUTE_MARKET_TIME = 0x2,
        Cet = 0x4,
        DateHideCurrentYear = 0x8,
        DateLongMonthAndDay = 0x10,
        DateOnly = 0x20,
        /// <summary>
        /// Default is 0, like None, so passing it sets no bit, and HasFlag(Default) is true for
        /// every value.
        /// </summary>
        Default = None,
        Expiration = 0x40,
        ForceRegional = 0x80,
        Full = 0x100,
        IncludeTimeZoneIndicator = 0x200,
        LocalDateAndTime = 0x400,
        LocalTime = 0x800,
        LocalTimeZone = 0x1000,
        MediumDateFormat = 0x2000,
        NoContext = 0x4000,
        NoConversion = 0x8000,
        NoDateTimeKind = 0x10000,
        NoTimeZoneConversion = 0x20000,
        NumericDateOnly = 0x40000,
        RELATIVE = 0x80000,
        ShortDate = 0x100000,
        ShortMonthName = 0x200000,
        ShowDateOnly = 0x400000,
        StandardTimeZone = 0x800000,
        UseCheckTime = 0x1000000,
        /// <summary>
        /// Utc, UtcTimeZone and UTCTimeZone all share the 0x01 bit, so testing any of them checks
        /// the same flag.
        /// </summary>
        Utc = UTCTimeZone,
        UtcTimeZone = UTCTimeZone,
    }

    public interface IFormatting
    {
        string FormatAmount(double value);
        /// <summary>
        /// Callers that leave out the last two arguments format with isDmaPrice false and
        /// PriceValidity.Valid.
        /// </summary>
        string FormatMarketPrice(double value, InstrumentData instrument, bool isDmaPrice = false, PriceValidity validity = PriceValidity.Valid);
        string FormatOrderPrice(double value, InstrumentData instrument);
        string FormatBasePrice(double value, InstrumentData instrument, PriceValidity validity = PriceValidity.Valid);
        string FormatPrice(double value, int decimals);
        string GetInvalidPriceString(PriceValidity validity);
        string FormatCurrency(double value, string currencyCode);
        string FormatCurrency(double value, string currencyCode, bool hideDecimals);
        string FormatCurrency(double value, string currencyCode, bool hideDecimals, PriceValidity validity);
        string FormatBorrowingCostCurrency(double value, string currencyCode, PriceValidity validity);

        string FormatInterestCurrency(double value, string currencyCode, int decimals, CultureInfo culture,
            PriceValidity validity);

        string FormatInterestCurrency(double value, string currencyCode, PriceValidity validity);
        /// <summary>
        /// Leaving flags out passes None, that is 0.
        /// </summary>
        string FormatDate(DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None);
        string FormatPercent(double value, bool useSign);
        string FormatPercent(double value, int decimals, bool useSign);

        string Format(string format, object arg0);
        string Format(string format, object arg0, object arg1);
        string Format(string format, object arg0, object arg1, object arg2);
    }
}
