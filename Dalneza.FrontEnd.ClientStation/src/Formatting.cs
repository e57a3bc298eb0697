/*
 * Turns amounts, currency and interest values, percentages, spreads, dates and times, prices and
 * instrument symbols into display strings for a given culture or the current one. The date and
 * time formatters build on a private FormatDateTime. It checks the flags, shifts the value between
 * UTC and local time according to the shared static DisplayDateTimeInLocalZone setting, and then
 * applies a format callback. Price formatters take decimals and PriceFormatFlags from instrument
 * data through PriceAid. They then pass everything to one core FormatPrice overload, which handles
 * invalid values, full precision, decimal pips, binary fractions and the culture's negative
 * pattern, and can also split the result into PriceParts. Symbol methods join multi-leg instrument
 * symbols and compress shared root, expiry and exchange text when the legs allow it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Core;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Contains the main formatting functionality that conforms to the client's localizations settings.
    /// </summary>
    public static class Formatting
    {
        /// <summary>
        /// Callback that renders an already zone-adjusted DateTime with the given culture; the
        /// public date and time methods pass lambdas of this shape so flag checks and zone
        /// conversion happen in one place.
        /// </summary>
        private delegate string FormatDateTimeDelegate(CultureInfo culture, DateTime dateTime);

        /// <summary>
        /// Ordinary space used to join currency codes and removed from percent strings; price
        /// output instead uses the no-break space below, which keeps the pieces of a price on one
        /// line when rendered.
        /// </summary>
        private const string SingleSpaceString = " ";
        private const string NoBreakSpace = "\u00A0";
        private const char NoBreakSpaceChar = '\u00A0';
        /// <summary>
        /// Separator between whole part and numerator in special futures prices: '-' for a
        /// denominator of 32, an apostrophe for any other, and a double quote when the chosen one
        /// equals the culture's group separator.
        /// </summary>
        private const char SpecialFuturesSeparator32 = '-';
        private const char SpecialFuturesSeparator = '\'';
        private const char AltSpecialFuturesSeparator = '"';
        /// <summary>
        /// Fixed pattern of two-digit day, abbreviated month name and four-digit year joined by
        /// hyphens; only the month name follows the culture, not the culture's own short date
        /// pattern.
        /// </summary>
        private const string DateFormatString = "dd-MMM-yyyy";
        private const string MonthYearFormatString = "MMM-yyyy";
        /// <summary>
        /// Number of decimals requested from the N format in full-precision price output; trailing
        /// zeros beyond the minimum are stripped afterwards, so this is an upper bound rather than
        /// a fixed width.
        /// </summary>
        private const int DefaultMaxPrecisionDecimals = 16;

        /// <summary>
        /// Decimals for a percentage value
        /// </summary>
        public const int PercentageDecimals = 2;

        /// <summary>
        /// Shared by every formatting call in the process; when true, UTC values are shown in local
        /// time, and when false, local values are shown in UTC. Values of unspecified kind are
        /// never shifted.
        /// </summary>
        private static bool s_displayDateTimeInLocalZone;

        /// <summary>
        /// Single comparer instance reused by FormatCombinationInstrumentSymbol when it sorts legs.
        /// </summary>
        private static readonly SymbolConstructionLegComparer s_symbolConstructionLegComparer =
            new SymbolConstructionLegComparer();

        /// <summary>
        /// Enables or disables conversion of all formatted DateTimes into the local time zone of the client.
        /// </summary>
        public static bool DisplayDateTimeInLocalZone
        {
            get { return s_displayDateTimeInLocalZone; }
            set { s_displayDateTimeInLocalZone = value; }
        }

        /// <summary>
        /// Formats an amount using the current culture
        /// </summary>
        /// <param name="value">The amount</param>
        /// <param name="shortForm">Indicates that the amount can be displayed in short form(i.e. 250,000 as 250 k)</param>
        /// <param name="culture">The culture to use</param>
        /// <returns>The formatted amount</returns>
        public static string FormatAmount(double value, bool shortForm = false, CultureInfo culture = null)
        {
            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            double newValue = value;
            // Short form applies only from 100,000 upward, so negative and smaller amounts always
            // show in full. The value is floored in thousands: 250,000 gives "250 k" and 123,999
            // gives "123 k" in an English culture, never rounding up.
            if (shortForm && newValue >= 100000)
            {
                newValue = Math.Floor(value / 1000);
                return string.Format(culture, "{0:N0} k", newValue);
            }

            // N0 rounds to whole units with group separators, so 1234.6 shows as "1,235".
            return string.Format(culture, "{0:N0}", newValue);
        }

        /// <summary>
        /// Formats an amount using the current culture
        /// </summary>
        /// <param name="value">The amount</param>
        /// <param name="shortForm">Indicates that the amount can be displayed in short form(i.e. 250,000 as 250 k)</param>
        /// <param name="culture">The culture to use</param>
        /// <returns>The formatted amount</returns>
        public static string FormatAmount(long value, bool shortForm = false, CultureInfo culture = null)
        {
            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            long newValue = value;
            if (shortForm && newValue >= 100000)
            {
                // Integer division truncates, which matches the floor of the double overload for
                // the positive values that reach here: 123,999 gives 123 and shows as "123 k".
                newValue = newValue / 1000;
                return string.Format(culture, "{0:N0} k", newValue);
            }

            return string.Format(culture, "{0:N0}", newValue);
        }

        /// <summary>
        /// Formats an amount using the current culture, using a range of decimals
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="minDecimals">Minimum decimals to include</param>
        /// <param name="maxDecimals">Maximum decimals to include</param>
        /// <param name="culture">The culture to use</param>
        /// <returns>The formatted value</returns>
        public static string FormatAmount(double value, int minDecimals, int maxDecimals, CultureInfo culture = null)
        {
            if (culture == null)
                culture = CultureInfo.CurrentCulture;
            int stripped;
            // Formats with maxDecimals places, then trims trailing zeros down to minDecimals. With
            // 2 and 4, the value 1.5 becomes "1.5000" and then "1.50". With 0 and 4, the value 1.0
            // also loses the separator and becomes "1". The stripped count is not needed here.
            return StripInsignificantZeroes(value.ToString("N" + maxDecimals.ToString(CultureInfo.InvariantCulture), culture), minDecimals, culture, out stripped);
        }

        /// <summary>
        /// Formats a currency amount in the current culture
        /// </summary>
        /// <param name="currencyCode">i.e. USD</param>
        public static string FormatCurrency(double value, string currencyCode, PriceValidity validity = PriceValidity.Valid)
        {
            HorizontalAlignment horizontalAlignment;
            // Uses the current culture and discards the alignment hint.
            return FormatCurrency(value, currencyCode, false, null, validity, out horizontalAlignment);
        }

        public static string FormatCurrency(double value, string currencyCode, bool hideDecimals)
        {
            HorizontalAlignment horizontalAlignment;
            return FormatCurrency(value, currencyCode, hideDecimals, null, PriceValidity.Valid, out horizontalAlignment);
        }

        public static string FormatCurrency(double value, string currencyCode, bool hideDecimals, CultureInfo culture, PriceValidity validity)
        {
            HorizontalAlignment horizontalAlignment;
            return FormatCurrency(value, currencyCode, hideDecimals, culture, validity, out horizontalAlignment);
        }

        /// <summary>
        /// Formats a currency amount in the current culture
        /// </summary>
        /// <param name="currencyCode">i.e. USD</param>
        /// <param name="hideDecimals">If true, does not include decimals in the string</param>
        /// <param name="culture">May be null, in which case, current culture is used</param>
        /// <param name="validity">The enumerated value specifying if the value being formatted has a valid or invalid state, or if there is no data yet. In case of invalid or no data state, the method returns a valid string to represent the state.</param>
        public static string FormatCurrency(double value, string currencyCode, bool hideDecimals, CultureInfo culture, PriceValidity validity, out HorizontalAlignment horizontalAlignment)
        {
            string result;

            // Validity is checked before the value, so a non-valid state wins even when the number
            // is finite; Pending shows "..." and any other non-valid state shows "-", both
            // centered.
            if (validity != PriceValidity.Valid)
            {
                result = GetInvalidPriceString(validity);
                horizontalAlignment = HorizontalAlignment.Center;
            }
            else if (double.IsNaN(value) ||
                double.IsInfinity(value))
            {
                // NaN and infinities cannot be written as numbers and show as a centered dash.
                result = "-";
                horizontalAlignment = HorizontalAlignment.Center;
            }
            else
            {
                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                string currencySuffix;

                // A missing code gives no suffix at all rather than a trailing space.
                if (!string.IsNullOrEmpty(currencyCode))
                    currencySuffix = SingleSpaceString + currencyCode;
                else
                    currencySuffix = "";

                // Two decimals by default, none when hidden: 1234.56 with USD gives "1,234.56 USD"
                // or "1,235 USD" in an English culture; numeric results are right-aligned for
                // columns.
                if (!hideDecimals)
                    result = string.Format(culture, "{0:N2}{1}", value, currencySuffix);
                else
                    result = string.Format(culture, "{0:N0}{1}", value, currencySuffix);

                horizontalAlignment = HorizontalAlignment.Right;
            }

            return result;
        }

        public static string FormatBorrowingCostCurrency(double value, string currencyCode, PriceValidity validity)
        {
            HorizontalAlignment horizontalAlignment;
            // Borrowing costs always use two decimals, unlike the FormatInterestCurrency overload
            // that chooses two or three from the magnitude.
            return FormatInterestCurrency(value, currencyCode, 2, null, validity, out horizontalAlignment);
        }

        public static string FormatBorrowingCostCurrency(double value, string currencyCode, PriceValidity validity, out HorizontalAlignment horizontalAlignment)
        {
            return FormatInterestCurrency(value, currencyCode, 2, null, validity, out horizontalAlignment);
        }

        public static string FormatInterestCurrency(double value, string currencyCode, PriceValidity validity,
            out HorizontalAlignment horizontalAlignment)
        {
            return FormatInterestCurrency(value, currencyCode, null, validity, out horizontalAlignment);
        }

        /// <summary>
        /// Formats an interest amount in the current culture
        /// </summary>
        /// <param name="currencyCode">i.e. USD</param>
        /// <param name="culture">May be null, in which case, current culture is used</param>
        /// <param name="validity">The enumerated value specifying if the value being formatted has a valid or invalid state, or if there is no data yet. In case of invalid or no data state, the method returns a valid string to represent the state.</param>
        public static string FormatInterestCurrency(double value, string currencyCode, CultureInfo culture,
            PriceValidity validity, out HorizontalAlignment horizontalAlignment)
        {
            // Amounts under one hundredth in magnitude get a third decimal so they do not collapse
            // to zero: 0.004 gets three decimals, while 0.25 or -0.5 gets two.
            int decimals = Math.Abs(value) >= 0.01 ? 2 : 3;
            return FormatInterestCurrency(value, currencyCode, decimals, culture, validity, out horizontalAlignment);
        }

        /// <summary>
        /// Formats an interest amount in the current culture
        /// </summary>
        /// <param name="currencyCode">i.e. USD</param>
        /// <param name="decimals">Number of decimals</param>
        /// <param name="culture">May be null, in which case, current culture is used</param>
        /// <param name="validity">The enumerated value specifying if the value being formatted has a valid or invalid state, or if there is no data yet. In case of invalid or no data state, the method returns a valid string to represent the state.</param>
        public static string FormatInterestCurrency(double value, string currencyCode, int decimals,
            CultureInfo culture, PriceValidity validity, out HorizontalAlignment horizontalAlignment)
        {
            string result;

            if (validity != PriceValidity.Valid)
            {
                result = GetInvalidPriceString(validity);
                horizontalAlignment = HorizontalAlignment.Center;
            }
            else if (double.IsNaN(value) || double.IsInfinity(value))
            {
                result = "-";
                horizontalAlignment = HorizontalAlignment.Center;
            }
            else
            {
                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                string interest = string.Format(culture, "{0:N" + decimals + "}", value);

                // With three decimals one trailing zero is dropped, so 0 becomes "0.000" and then
                // "0.00", while 0.004 keeps "0.004"; at most one character is removed.
                if (decimals == 3 && interest.EndsWith("0"))
                    interest = interest.Substring(0, interest.Length - 1);

                string currencySuffix;

                if (!string.IsNullOrEmpty(currencyCode))
                    currencySuffix = SingleSpaceString + currencyCode;
                else
                    currencySuffix = "";

                result = interest + currencySuffix;
                horizontalAlignment = HorizontalAlignment.Right;
            }

            return result;
        }

        /// <summary>
        /// Formats a date per the current culture
        /// </summary>
        public static string FormatDate(DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDate(null, date, flags);
        }

        public static string FormatDate(CultureInfo culture, DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            // Uses the fixed dd-MMM-yyyy pattern, so only month names come from the culture; a
            // null culture is passed through to DateTime.ToString, which then uses the current
            // culture.
            return FormatDateTime(culture, date, flags, (ci, dt) => dt.ToString(DateFormatString, ci));
        }

        public static string FormatMonthYear(CultureInfo culture, DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateTime(culture, date, flags, (ci, dt) => dt.ToString(MonthYearFormatString, ci));
        }

        /// <summary>
        /// Formats time per the current culture
        /// </summary>
        public static string FormatTime(DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatTime(null, dateTime, flags);
        }

        public static string FormatTime(CultureInfo culture, DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            // T is the culture's long time pattern and includes seconds; FormatTimeWithoutSeconds
            // uses t, the short pattern.
            return FormatDateTime(culture, dateTime, flags, (ci, dt) => dt.ToString("T", ci));
        }

        public static string FormatTimeWithoutSeconds(DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatTimeWithoutSeconds(null, dateTime, flags);
        }

        public static string FormatTimeWithoutSeconds(CultureInfo culture, DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateTime(culture, dateTime, flags, (ci, dt) => dt.ToString("t", ci));
        }

        public static string FormatDateTime(DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateTime(null, dateTime, flags);
        }

        public static string FormatDateTime(CultureInfo culture, DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            // The date part gets NoDateTimeKind so the kind step in the private FormatDateTime
            // runs only on the time part; both parts convert the time zone with the same flags, so
            // date and time stay consistent across midnight.
            return String.Format("{0} {1}",
                FormatDate(culture, dateTime, flags | DateTimeFormatFlags.NoDateTimeKind),
                FormatTime(culture, dateTime, flags));
        }

        public static string FormatDateTimeWithoutSeconds(DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateTimeWithoutSeconds(null, dateTime, flags);
        }

        public static string FormatDateTimeWithoutSeconds(CultureInfo culture, DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return String.Format("{0} {1}",
                FormatDate(culture, dateTime, flags | DateTimeFormatFlags.NoDateTimeKind),
                FormatTimeWithoutSeconds(culture, dateTime, flags));
        }

        public static string FormatDateTime(CultureInfo culture, DateTime dateTime, DateTimeFormatType formatType, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            var result = String.Empty;

            // Unknown format types fall through to the empty string rather than throwing.
            switch(formatType)
            {
                case DateTimeFormatType.Date:
                    result = FormatDate(culture, dateTime, flags);
                    break;
                case DateTimeFormatType.Time:
                    result = FormatTime(culture, dateTime, flags);
                    break;
                case DateTimeFormatType.DateTime:
                    result = FormatDateTime(culture, dateTime, flags);
                    break;
                case DateTimeFormatType.DateTimeNoSeconds:
                    result = FormatDateTimeWithoutSeconds(culture, dateTime, flags);
                    break;
                default:
                    break;
            }

            return result;
        }

        public static string FormatDateToShortMonth(DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateToShortMonth(null, dateTime, flags);
        }

        public static string FormatDateToShortMonth(CultureInfo culture, DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateTime(culture, dateTime, flags, (ci, dt) => dt.ToString("MMM", ci));
        }

        public static string FormatDateToYear(DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateToYear(null, date, flags);
        }

        public static string FormatDateToYear(CultureInfo culture, DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateTime(culture, date, flags, (ci, dt) => dt.ToString("yyyy", ci));
        }

        public static string FormatDateToShortMonthYear(DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateToShortMonthYear(null, date, flags);
        }

        public static string FormatDateToShortMonthYear(CultureInfo culture, DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            // Joins the short month name and the four-digit year with a space; each part is
            // formatted and converted separately with the same flags.
            return string.Format("{0} {1}", FormatDateToShortMonth(culture, date, flags), FormatDateToYear(culture, date, flags));
        }

        public static string FormatDateToMonthYear(DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateToMonthYear(null, date, flags);
        }

        public static string FormatDateToMonthYear(CultureInfo culture, DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            // MMMM gives the full month name in the culture, and the year is added from a separate
            // conversion.
            string monthString = FormatDateTime(culture, date, flags, (ci, dt) => dt.ToString("MMMM", ci));
            return string.Format("{0} {1}", monthString, FormatDateToYear(culture, date, flags));
        }

        public static string FormatDateOfMonth(DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateOfMonth(null, date, flags);
        }

        public static string FormatDateOfMonth(CultureInfo culture, DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateTime(culture, date, flags, (ci, dt) => dt.ToString("dd", ci));
        }

        public static string FormatDateTime(DateTime dateTime, DateTimeFormatType formatType, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateTime(null, dateTime, formatType, flags);
        }

        public static string FormatDateToDayShortMonthAndTime(DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateToDayShortMonthAndTime(null, dateTime, flags);
        }

        public static string FormatDateToDayShortMonthAndTime(CultureInfo culture, DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            // Day number, short month and short time are joined by spaces; each piece converts the
            // time zone on its own with the same flags, so they agree.
            return string.Format(culture, "{0} {1} {2}",
                FormatDateOfMonth(culture, dateTime, flags),
                FormatDateToShortMonth(culture, dateTime, flags),
                FormatTimeWithoutSeconds(culture, dateTime, flags));
        }

        public static string FormatDateToDayShortMonth(DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return FormatDateToDayShortMonth(null, dateTime, flags);
        }

        public static string FormatDateToDayShortMonth(CultureInfo culture, DateTime dateTime, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return string.Format(culture, "{0} {1}",
                FormatDateOfMonth(culture, dateTime, flags),
                FormatDateToShortMonth(culture, dateTime, flags));
        }

        public static DateTime ConvertToDisplayTimeZone(DateTime date)
        {
            return ConvertToDisplayTimeZone(date, s_displayDateTimeInLocalZone);
        }

        private static DateTime ConvertToDisplayTimeZone(DateTime date, bool displayDateTimeInLocalZone)
        {
            var displayDate = date;

            // Unspecified values are returned as is because their zone is unknown. With the
            // setting on, only Utc values move to local time; with it off, only Local values move
            // to UTC. The result therefore has the requested kind or stays Unspecified, and
            // converting it a second time changes nothing.
            if (date.Kind != DateTimeKind.Unspecified)
            {
                if (displayDateTimeInLocalZone)
                {
                    if (date.Kind == DateTimeKind.Utc)
                    {
                        displayDate = displayDate.ToLocalTime();
                    }
                }
                else
                {
                    if (date.Kind == DateTimeKind.Local)
                    {
                        displayDate = displayDate.ToUniversalTime();
                    }
                }
            }

            return displayDate;
        }

        private static void VerifyFlags(DateTimeFormatFlags flags)
        {
            // Utc asks for a UTC display while NoConversion asks for the raw value, so the two
            // together contradict each other and are rejected with ArgumentException.
            if ((flags & (DateTimeFormatFlags.Utc | DateTimeFormatFlags.NoConversion)) ==
                (DateTimeFormatFlags.Utc | DateTimeFormatFlags.NoConversion))
                throw new ArgumentException("Incompatible DateTimeFormatFlags");
        }

        private static string AddDebugDateTimeKind(string formattedDateTime, DateTime originalDateTime,
            DateTime displayDateTime, bool noConversion)
        {
            return formattedDateTime;
        }

        public static bool DisableDebugSymbols { get; set; }

        private static string FormatDateTime(CultureInfo culture, DateTime dateTime, DateTimeFormatFlags flags,
            FormatDateTimeDelegate formatFunc)
        {
            // Flags are checked first, so a contradictory combination throws before any formatting
            // work.
            VerifyFlags(flags);

            // The Utc flag forces the false branch of the conversion, which turns Local values
            // into UTC regardless of the shared setting; without it the shared setting decides.
            var convertToDisplayTimeZone = (flags & DateTimeFormatFlags.Utc) == 0
                ? s_displayDateTimeInLocalZone
                : false;

            var indicateKind = (flags & DateTimeFormatFlags.NoDateTimeKind) == 0
                ? true
                : false;

            var noConversion = (flags & DateTimeFormatFlags.NoConversion) != 0 ? true : false;

            // NoConversion hands the DateTime to the callback untouched, whatever its kind.
            var displayTime = noConversion
                ? dateTime
                : ConvertToDisplayTimeZone(dateTime, convertToDisplayTimeZone);

            var formattedDateTime = formatFunc(culture, displayTime);

            if (indicateKind)
                formattedDateTime = AddDebugDateTimeKind(formattedDateTime, dateTime, displayTime, noConversion);

            return formattedDateTime;
        }

        public static string FormatDateTimeSmart(DateTime dateTime)
        {
            // The day comparison uses the converted value, while the formatters below receive the
            // original and convert it themselves with the same shared setting, so they show the
            // same time. Today shows only the short time, the previous day shows the localized
            // Yesterday text plus time, and anything else shows day, short month and time.
            var convertDate = ConvertToDisplayTimeZone(dateTime, s_displayDateTimeInLocalZone);

            if (convertDate.Date == DateTime.Now.Date)
                return FormatTimeWithoutSeconds(dateTime);
            else if (convertDate.Date == DateTime.Now.AddDays(-1).Date)
                return string.Format("{0} {1}", Strings.Yesterday, FormatTimeWithoutSeconds(dateTime));
            else
                return FormatDateToDayShortMonthAndTime(dateTime);
        }

        public static string GetDateTimePickerCustomFormat()
        {
            return GetDateTimePickerCustomFormat(CultureInfo.CurrentCulture);
        }

        public static string GetDateTimePickerCustomFormat(CultureInfo culture)
        {
            // For some reason, the WPF DatePicker does not use the custom format string properly, hence this
            // function returns only a date from the custom format.
            return DateFormatString;
        }

        public static string GetDateTimeCustomFormat(CultureInfo culture)
        {
            // Combines the fixed date pattern with the culture's long time pattern; it returns a
            // pattern for a picker or parser, not a formatted value.
            return DateFormatString + " " + culture.DateTimeFormat.LongTimePattern;
        }

        public static string GetDateTimePickerCustomFormatWithSeconds()
        {
            // Detects a 12-hour clock by formatting the current time and looking for AM or PM in
            // the text; a culture whose designators use other text gets the 24-hour pattern.
            var converted = FormatDateTime(CultureInfo.CurrentCulture, DateTime.Now, DateTimeFormatFlags.None);

            if (converted.Contains("PM") || converted.Contains("AM"))
                return DateFormatString + " hh:mm:ss tt";
            else
                return DateFormatString + " HH:mm:ss";
        }

        public static string FormatPercent(double value)
        {
            return FormatPercent(value, false);
        }

        /// <summary>
        /// Formats a percentage value
        /// </summary>
        /// <param name="value">The value to be formatted</param>
        /// <param name="useSign">Use Percent sign or not</param>
        /// <returns>The formatted value</returns>
        public static string FormatPercent(double value, bool useSign)
        {
            return FormatPercent(value, PercentageDecimals, useSign);
        }

        public static string FormatPercent(double value, int decimals, bool useSign)
        {
            // NaN and infinities return a dash before any culture work.
            if (double.IsNaN(value) || double.IsInfinity(value))
                return "-";

            var ci = CultureInfo.CurrentCulture;

            // P multiplies by 100 and adds the culture's percent symbol, then ordinary spaces are
            // removed, so 0.125 gives "12.50%". Without the sign, N is used and the value is not
            // scaled, so the same input gives "0.13".
            if (useSign)
                return value.ToString("P" + decimals, ci).Replace(SingleSpaceString, string.Empty);
            else
                return value.ToString("N" + decimals, ci);
        }

        /// <summary>
        /// Formats a spread value
        /// </summary>
        /// <param name="spreadInPips">The value to be formatted, expected in pips</param>
        /// <param name="decipips">Whether decipips should be displayed or not</param>
        /// <returns>The formatted value</returns>
        public static string FormatSpread(double spreadInPips, bool decipips)
        {
            // One decimal when decipips are shown, none otherwise: 2.4 pips gives "2.4" or "2".
            string format = decipips ? "N1" : "N0";
            return spreadInPips.ToString(format, CultureInfo.CurrentCulture);
        }


        /// <summary>
        /// Formats a price
        /// </summary>
        /// <param name="parts">If not null, the price is broken into its parts</param>
        public static string FormatPrice(IPrice price, PriceParts parts = null, bool dropPercentage = false, bool potentiallyManipulated = false)
        {
            // Validity comes from the price type and is passed down so the core overload can
            // substitute the invalid text.
            var validity = PriceAid.PriceTypeToPriceValidity(price.PriceType);

            PriceFormatFlags flags = PriceAid.GetFormatFlagsFromInstrumentData(price.InstrumentData);
            // Dropping the percentage flag makes the price use its own decimals instead of the
            // fixed two percentage decimals.
            if (dropPercentage)
                flags &= ~PriceFormatFlags.Percentage;

            // Combined prices never split off a decipip digit, whatever the instrument data says.
            var combinedPrice = price as CombinedPrice;
            if (combinedPrice != null)
                flags &= ~PriceFormatFlags.DeciPipsDigit;

            int decimals = (flags & PriceFormatFlags.Percentage) > 0 ? PercentageDecimals : price.Decimals;
            int displayDecimals = (flags & PriceFormatFlags.Percentage) > 0
                                      ? PercentageDecimals
                                      : price.DisplayDecimals;

            // A price flagged as potentially manipulated, or a caller request, switches to full
            // precision with decimals as the minimum, so digits beyond the normal rounding stay
            // visible.
            if ((price.PriceAttributes & PriceAttributes.PotentiallyManipulated) != 0 || potentiallyManipulated)
                flags |= PriceFormatFlags.FullPrecisionWithMinimum;

            return FormatPrice(price.Value, decimals, displayDecimals, flags, parts, null, validity);
        }

        /// <summary>
        /// Formats market price, which varies based on instrument decimals
        /// </summary>
        public static string FormatMarketPrice(double value, InstrumentData instrument, bool isDmaPrice = false, PriceValidity validity = PriceValidity.Valid)
        {
            if (instrument == null)
                return "-";

            PriceFormatFlags flags = PriceAid.GetFormatFlagsFromInstrumentData(instrument);
            // Percentage instruments use two decimals; stocks priced through DMA use the share
            // decimals for both values; everything else uses the instrument's own decimals and
            // display decimals.
            int decimals = (flags & PriceFormatFlags.Percentage) > 0
                ? PercentageDecimals
                : instrument.Type == InstrumentTypes.Stock && isDmaPrice
                    ? instrument.ShareDecimals
                    : instrument.Decimals;

            int displayDecimals = (flags & PriceFormatFlags.Percentage) > 0
                ? PercentageDecimals
                : instrument.Type == InstrumentTypes.Stock && isDmaPrice
                    ? instrument.ShareDecimals
                    : instrument.DisplayDecimals;

            return FormatPrice(value,
                decimals,
                displayDecimals,
                flags,
                null,
                null,
                validity);
        }

        /// <summary>
        /// Formats an average price with full precision, keeping at least the instrument decimals
        /// </summary>
        public static string FormatAveragePrice(double value, InstrumentData instrument, bool isDmaPrice = false, PriceValidity validity = PriceValidity.Valid)
        {
            if (instrument == null)
                return "-";
            PriceFormatFlags flags = PriceAid.GetFormatFlagsFromInstrumentData(instrument);
            int decimals = (flags & PriceFormatFlags.Percentage) > 0
                ? PercentageDecimals
                : instrument.Type == InstrumentTypes.Stock && isDmaPrice
                    ? instrument.ShareDecimals
                    : instrument.Decimals;

            int displayDecimals = (flags & PriceFormatFlags.Percentage) > 0
                ? PercentageDecimals
                : instrument.Type == InstrumentTypes.Stock && isDmaPrice
                    ? instrument.ShareDecimals
                    : instrument.DisplayDecimals;

            // FullPrecisionWithMinimum keeps at least the normal decimals but shows up to seven,
            // trimming trailing zeros; an average of 1.2345678 with four decimals shows as
            // "1.2345678" rather than "1.2346".
            flags |= PriceFormatFlags.FullPrecisionWithMinimum;
            return FormatPrice(value,
                decimals,
                displayDecimals,
                flags,
                null,
                null,
                validity);
        }

        /// <summary>
        /// Formats an order price, which varies based on the instrument decimals
        /// </summary>
        public static string FormatOrderPrice(double value, InstrumentData instrument, PriceValidity validity = PriceValidity.Valid)
        {
            if (instrument == null)
                return "-";

            // Order prices use the order decimals, which can differ from the market decimals,
            // together with the instrument's display decimals and flags.
            return FormatPrice(value,
                instrument.OrderDecimals,
                instrument.DisplayDecimals,
                PriceAid.GetFormatFlagsFromInstrumentData(instrument),
                null,
                null,
                validity);
        }

        public static string FormatBasePrice(double value, InstrumentData instrument, PriceValidity validity = PriceValidity.Valid)
        {
            if (instrument == null)
                return "-";

            // Stocks format base prices with share decimals for both decimal values; other types
            // fall back to the market price rules below.
            if (instrument.Type == InstrumentTypes.Stock)
                return FormatPrice(value,
                    instrument.ShareDecimals,
                    instrument.ShareDecimals,
                    PriceAid.GetFormatFlagsFromInstrumentData(instrument),
                    null,
                    null,
                    validity);

            // otherwise, same as market price
            return FormatMarketPrice(value, instrument, validity: validity);
        }

        /// <summary>
        /// Formats a option strike price
        /// </summary>
        public static string FormatStrikePrice(double value, InstrumentData underlyingInstrument)
        {
            if (underlyingInstrument == null)
                return "-";

            // Special futures strikes are shown in plain full precision with no fraction layout.
            // Other underlyings use the absolute decimals, so an underlying quoted in binary
            // fractions still gives a decimal strike: -5 becomes five decimal places.
            return underlyingInstrument.SpecialFuturesFormat
                   ? FormatPrice(value, 0, 0, PriceFormatFlags.FullPrecision, PriceValidity.Valid)
                   : FormatPrice(value, Math.Abs(underlyingInstrument.Decimals));
        }

        /// <summary>
        /// Formats the price value as per the passed format information. Use <see cref="PriceAid"/> helper class 
        /// to get these instrument specific information.
        /// </summary>
        public static string FormatPrice(double value, int decimals)
        {
            // Display decimals are zero and no flags are set, so non-negative decimals give the
            // plain N format.
            return FormatPrice(value, decimals, 0, PriceFormatFlags.None, null, null, PriceValidity.Valid);
        }

        public static string FormatPrice(double value, int decimals, int displayDecimals)
        {
            return FormatPrice(value, decimals, displayDecimals, PriceFormatFlags.None, null, null, PriceValidity.Valid);
        }

        public static string FormatPrice(double value, int decimals, int displayDecimals, PriceFormatFlags formatFlags, PriceValidity validity = PriceValidity.Valid)
        {
            return FormatPrice(value, decimals, displayDecimals, formatFlags, null, null, validity);
        }

        /// <summary>
        /// Formats a price 
        /// </summary>
        public static string FormatPrice(double value, int decimals, int displayDecimals, PriceFormatFlags formatFlags, PriceParts parts, CultureInfo culture, PriceValidity validity = PriceValidity.Valid)
        {
            // A null culture falls back to the current culture for every number, separator and
            // negative pattern used below.
            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            string formatted;

            // The invalid check must come before Math.Sign below, which throws for NaN. Non-finite
            // values in a Valid state still get the invalid text for that state, which is "-".
            // Only the first part is set, so a split display shows the whole text.
            if (double.IsNaN(value) || double.IsInfinity(value) || validity != PriceValidity.Valid)
            {
                formatted = GetInvalidPriceString(validity);
                if (parts != null) parts.SetFirstPartOnly(formatted);
                return formatted;
            }

            // FullPrecision ignores decimals: the value, sign included, is written with up to
            // sixteen decimals and trailing zeros removed, then split into first and pips parts.
            // The negative handling at the end is never reached, because this path returns before
            // the value is made absolute.
            if ((formatFlags & PriceFormatFlags.FullPrecision) != 0)
            {
                formatted = FormatPriceFullPrecision(value, 0, formatFlags, culture, validity);
                if (parts != null)
                {
                    GetFirstAndPipsParts(formatted, parts, culture);
                    parts.DeciPips = "";
                }
                return formatted;
            }

            // The sign is removed here and re-applied at the end according to the culture's
            // negative pattern, so the digit splitting below only ever sees positive text.
            // Math.Sign of negative zero is 0, so -0.0 shows without a sign.
            bool neg = Math.Sign(value) < 0;
            value = Math.Abs(value);

            bool noRounding = (formatFlags & PriceFormatFlags.NoRounding) != 0;

            // Non-negative decimals mean a decimal price; negative decimals mean a binary fraction
            // price whose denominator is two to the power of the absolute value, handled in the
            // else branch.
            if (decimals >= 0)
            {
                int stripped = 0;

                // Percentage prices use P, so 0.0525 with two decimals shows as 5.25 with the
                // culture's percent symbol. With FullPrecisionWithMinimum, seven decimals are
                // formatted and trimmed back to no fewer than decimals. The result is never split
                // into pips.
                if ((formatFlags & PriceFormatFlags.Percentage) != 0)
                {
                    if ((formatFlags & PriceFormatFlags.FullPrecisionWithMinimum) != 0)
                        formatted = StripInsignificantZeroes(value.ToString("P" + 7, culture), decimals, culture, out stripped);
                    else
                        formatted = value.ToString("P" + decimals.ToString(CultureInfo.InvariantCulture), culture);
                    if (parts != null)
                        parts.SetFirstPartOnly(formatted);
                }
                else if ((formatFlags & (PriceFormatFlags.DeciPipsDigit | PriceFormatFlags.DeciPipsFraction)) == 0)
                {
                    // Plain decimal prices use N with the price's decimals, or seven decimals
                    // trimmed back to decimals; the text is then split into first and pips parts
                    // with an empty decipip.
                    if ((formatFlags & PriceFormatFlags.FullPrecisionWithMinimum) != 0)
                        formatted = StripInsignificantZeroes(value.ToString("N" + 7, culture), decimals, culture, out stripped);
                    else
                        formatted = value.ToString("N" + decimals.ToString(CultureInfo.InvariantCulture), culture);

                    if (parts != null)
                    {
                        GetFirstAndPipsParts(formatted, parts, culture);
                        parts.DeciPips = "";
                    }
                }
                else
                {
                    // Decipip prices are formatted with one extra decimal, and the trailing digits
                    // are cut off as the decipip. With four decimals, 1.23456 formats as "1.23456"
                    // and gives first "1.2345" and decipip "6".
                    string formatted2;
                    int decimalsToStrip = 1;
                    if ((formatFlags & PriceFormatFlags.FullPrecisionWithMinimum) != 0)
                    {
                        // In full precision the cut covers every digit beyond decimals that
                        // survives trimming. With four decimals, 1.2345678 keeps all seven
                        // decimals, stripped is 0, and three digits "678" become the decipip. The
                        // value 1.2345 formats as "1.2345000" and trims to "1.23450"; stripped is
                        // 2, so one digit "0" is cut.
                        formatted2 = StripInsignificantZeroes(value.ToString("N" + 7, culture), decimals + 1, culture, out stripped);
                        decimalsToStrip = 7 - decimals - stripped;
                    }
                    else
                    {
                        formatted2 = value.ToString("N" + (decimals + 1).ToString(CultureInfo.InvariantCulture), culture);
                    }

                    // When decimals is 0, first ends in the decimal separator: 123.4 gives first
                    // "123." and decipip "4". The branches below move that separator onto the
                    // decipip.
                    string first = formatted2.Substring(0, formatted2.Length - decimalsToStrip);
                    string decipip = formatted2.Substring(formatted2.Length - decimalsToStrip, decimalsToStrip);

                    if ((formatFlags & PriceFormatFlags.DeciPipsDigit) != 0)
                    {
                        // Without separator flags the full text is kept as formatted; only the
                        // split moves a dangling separator from first to decipip.
                        if ((formatFlags & (PriceFormatFlags.DeciPipsSpaceSeparator |
                            PriceFormatFlags.DeciPipsDecimalSeparator)) == 0)
                        {
                            formatted = formatted2;
                            if(first.EndsWith(culture.NumberFormat.NumberDecimalSeparator))
                            {
                                first = first.Substring(0, first.Length - 1);
                                decipip = culture.NumberFormat.NumberDecimalSeparator + decipip;
                            }
                        }
                        else if ((formatFlags & PriceFormatFlags.DeciPipsDecimalSeparator) != 0)
                        {
                            // DeciPipsDecimalSeparator also puts the decimal separator before the
                            // decipip, so first "1.2345" and decipip "6" become "1.2345.6" in a
                            // culture that uses a point; when first already ends in the separator,
                            // the separator is simply moved.
                            if (first.EndsWith(culture.NumberFormat.NumberDecimalSeparator))
                            {
                                formatted = formatted2;
                                first = first.Substring(0, first.Length - 1);
                                decipip = culture.NumberFormat.NumberDecimalSeparator + decipip;
                            }
                            else
                            {
                                decipip = culture.NumberFormat.NumberDecimalSeparator + decipip;
                                formatted = first + decipip;
                            }
                        }
                        else
                        {
                            // DeciPipsSpaceSeparator puts a no-break space between first and
                            // decipip, giving "1.2345 6", unless the decimal separator itself has
                            // to move there.
                            if (first.EndsWith(culture.NumberFormat.NumberDecimalSeparator))
                            {
                                first = first.Substring(0, first.Length - 1);
                                decipip = culture.NumberFormat.NumberDecimalSeparator + decipip;
                            }
                            else
                            {
                                decipip = NoBreakSpace + decipip;
                            }
                            formatted = first + decipip;
                        }
                    }
                    else
                    {
                        // fractions
                        bool needsDecimalSeparator = false;
                        // For fraction decipips, a digit of 5 becomes the ½ glyph, and with
                        // DeciPipsSpaceForZero a 0 becomes a no-break space. Neither needs the
                        // decimal separator that a bare first part would otherwise pass on. With
                        // four decimals, 1.23455 gives "1.2345½".
                        if (first.EndsWith(culture.NumberFormat.NumberDecimalSeparator))
                        {
                            first = first.Substring(0, first.Length - 1);
                            needsDecimalSeparator = true;
                        }

                        if (String.CompareOrdinal(decipip, "5") == 0)
                        {
                            decipip = "½";
                            needsDecimalSeparator = false;
                        }
                        else if ((formatFlags & PriceFormatFlags.DeciPipsSpaceForZero) != 0 &&
                            String.CompareOrdinal(decipip, "0") == 0)
                        {
                            decipip = "\u00a0";
                            needsDecimalSeparator = false;
                        }

                        // The space separator flag wins over the decimal separator; only one of
                        // the two is added.
                        if ((formatFlags & PriceFormatFlags.DeciPipsSpaceSeparator) != 0)
                            decipip = NoBreakSpace + decipip;
                        else if (needsDecimalSeparator)
                            decipip = culture.NumberFormat.NumberDecimalSeparator + decipip;

                        formatted = first + decipip;
                    }

                    // Parts split first into first and pips, and the decipip part carries any
                    // separator or space prefix added above.
                    if (parts != null)
                    {
                        GetFirstAndPipsParts(first, parts, culture);
                        parts.DeciPips = decipip;
                    }
                }

                // NoRounding swaps in the full-precision text, with decimals as the minimum,
                // whenever it differs, so the value is not rounded away; only the returned string
                // changes, and parts keep the split made above.
                if (noRounding)
                {
                    // Fix fraction digit rounding problems.
                    string testString = FormatPriceFullPrecision(value, decimals, formatFlags, culture, PriceValidity.Valid);
                    if (!String.IsNullOrEmpty(testString) && formatted != testString)
                    {
                        formatted = testString;
                    }
                }
            }
            else
            {
                // Fractions

                decimals = Math.Min(8, Math.Abs(decimals));

                // Decimals here count binary places, clamped to at most 8, which is a denominator
                // of 256. Special futures may show a coarser denominator taken from
                // displayDecimals, clamped to 2 through 8; otherwise both denominators are the
                // same.
                if ((formatFlags & PriceFormatFlags.SpecialFutures) != 0)
                    displayDecimals = Math.Max(2, Math.Min(8, Math.Abs(displayDecimals)));
                else
                    displayDecimals = decimals;

                // scale is the precision denominator and scale2 the displayed one: 6 and 5 binary
                // places give 64 and 32.
                int scale2 = (1 << displayDecimals);
                int scale = (1 << decimals);

                // The whole part and the remaining fraction are handled separately; the value is
                // already positive here, so flooring cannot move away from zero.
                double first = Math.Floor(value);
                double uptoFirst = value - first;

                // Round to decimals.
                double rfractional = Rounding.Round(uptoFirst * scale);
                // A fraction that rounds up to the full denominator carries into the whole part,
                // so 32 of 32 gives the next whole number with a zero numerator. Otherwise a finer
                // precision denominator is rescaled to the displayed one, which may leave a
                // fraction: 33/64 becomes 16.5/32.
                if (rfractional >= scale)
                {
                    rfractional = 0;
                    first += 1;
                }
                else if (scale != scale2)
                    rfractional = ((rfractional / scale) * scale2);

                // Extra digits follow the numerator only when precision exceeds display, one digit
                // per binary place of difference; 64ths shown as 32nds give N1, so 16.5 is written
                // "16.5".
                int fractiondDecimals = Math.Max(decimals - displayDecimals, 0);
                string moreFractionalFormat = String.Format("N{0}", fractiondDecimals);
                string more_dfractional = rfractional.ToString(moreFractionalFormat, culture);
                string first_s = first.ToString("N0", culture);
                string fractional = "";
                string scale_s = scale2.ToString("N0", culture);

                // Special futures layout is the whole part, the separator, and the numerator
                // zero-padded to the width of the denominator. In 32nds, 101.0625 gives numerator
                // 2, padded to "02" with the '-' separator, so "101-02". The value 101.515625 in
                // 64ths shown as 32nds gives "101-16.5".
                if ((formatFlags & PriceFormatFlags.SpecialFutures) != 0)
                {
                    string z = "";
                    int n = Math.Floor(rfractional).ToString(culture).Length;
                    int m = scale_s.Length;
                    if (m > n)
                        z = new String('0', m - n);

                    char spChar = GetSpecialFuturesSeparator(scale2, culture);

                    fractional = string.Format("{0}{1}{2}", spChar, z, more_dfractional);
                }
                else if (more_dfractional == "0" && (formatFlags & PriceFormatFlags.IncludeZeroFractions) == 0)
                {
                    // If requested, add padding so that it remains aligned to the side.
                    if ((formatFlags & PriceFormatFlags.AdjustFractions) != 0)
                    {
                        // A zero fraction is omitted unless IncludeZeroFractions is set.
                        // AdjustFractions fills the gap with no-break spaces as wide as a space, a
                        // full-width numerator, a slash and the denominator, which is six for
                        // 32nds, so aligned columns stay aligned.
                        fractional = new String(NoBreakSpaceChar, 1 + (2 * scale_s.Length) + 1);
                    }
                }
                else
                {
                    // Standard layout is a no-break space, then numerator over denominator, not
                    // reduced: 101.5 in 32nds gives "101 16/32". AdjustFractions pads a short
                    // numerator on the left, so 4/32 gets a leading no-break space.
                    if ((formatFlags & PriceFormatFlags.AdjustFractions) != 0 &&
                        more_dfractional.Length < scale_s.Length)
                        more_dfractional = RightAdjust(more_dfractional, scale_s.Length, NoBreakSpaceChar);

                    fractional = string.Format("{0}{1}/{2}", NoBreakSpace, more_dfractional, scale_s);
                }

                if (fractional.Length > 0)
                    formatted = string.Format("{0}{1}", first_s, fractional);
                else
                    formatted = first_s;

                // Fraction prices put the whole part in First and the whole fraction text,
                // separator included, in Pips.
                if (parts != null)
                {
                    parts.First = first_s;
                    parts.Pips = fractional;
                    parts.DeciPips = "";
                }

                // Without special futures layout, NoRounding replaces any fraction text with the
                // decimal full-precision form, so 101.515625 in 32nds is shown as "101.515625" and
                // 101.5 as "101.5".
                if (noRounding)
                {
                    string testString = null;
                    if ((formatFlags & PriceFormatFlags.SpecialFutures) == 0)
                    {
                        testString = FormatPriceFullPrecision(value, 0, formatFlags, culture, PriceValidity.Valid);
                    }
                    else
                    {
                        // Special futures keep their layout. The unrounded numerator is written
                        // with at least as many decimals as the gap between precision and display.
                        // It gets at most as many as the value's magnitude leaves of about sixteen
                        // digits, and is then padded to two integer digits. In 32nds, 101.0703125
                        // gives numerator 2.25, and "101-02.25" replaces the text when it differs
                        // from the rounded numerator.
                        rfractional = uptoFirst * scale2;
                        int diff = Math.Abs(displayDecimals - decimals);
                        string prefix = FormatPriceFractionFullPrecision(rfractional, value, diff, formatFlags, culture, PriceValidity.Valid);
                        if (!string.IsNullOrEmpty(prefix))
                        {
                            int idx = prefix.IndexOf(culture.NumberFormat.NumberDecimalSeparator);

                            // Padding applies when a decimal separator is present anywhere but
                            // index 2, or when the text is shorter than two characters, so "2.25"
                            // and "2" become "02.25" and "02" while "16.5" and "16" stay as they
                            // are.
                            if ((idx != -1 && idx != 2) || prefix.Length < 2)
                                prefix = "0" + prefix;

                            if (more_dfractional != prefix)
                            {
                                char spChar = GetSpecialFuturesSeparator(scale2, culture);

                                testString = string.Format("{0}{1}{2}", first_s, spChar, prefix);
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(testString))
                    {
                        formatted = testString;
                    }
                }
            }

            if (neg)
            {
                // Negative values are marked according to NumberNegativePattern. Pattern 0 wraps
                // the text in parentheses, and 1 or any unlisted value prefixes the sign. Pattern
                // 2 prefixes the sign and a no-break space, 3 appends the sign, and 4 appends a
                // no-break space and the sign.
                switch (culture.NumberFormat.NumberNegativePattern)
                {
                    case 0:
                        formatted = string.Format(CultureInfo.InvariantCulture, "({0})", formatted);
                        break;

                    default:
                    case 1:
                        formatted = culture.NumberFormat.NegativeSign + formatted;
                        break;

                    case 2:
                        formatted = culture.NumberFormat.NegativeSign + NoBreakSpace + formatted;
                        break;

                    case 3:
                        formatted = formatted + culture.NumberFormat.NegativeSign;
                        break;

                    case 4:
                        formatted = formatted + NoBreakSpace + culture.NumberFormat.NegativeSign;
                        break;
                }

                if (parts != null)
                {
                    // Parts always carry the sign in front of First, with a no-break space for
                    // patterns 2 and 4, so a split display never has to place parentheses or a
                    // trailing sign.
                    switch (culture.NumberFormat.NumberNegativePattern)
                    {
                        default:
                        case 0:
                        case 1:
                        case 3:
                            parts.First = culture.NumberFormat.NegativeSign + parts.First;
                            break;

                        case 2:
                        case 4:
                            parts.First = culture.NumberFormat.NegativeSign + NoBreakSpace + parts.First;
                            break;
                    }
                }
            }

            return formatted;
        }

        /// <summary>
        /// Gets a fractions token to use in a combination symbol as per the denominator (32: '-', otherwise: ''').
        /// If the culture's NumberGroupSeparator is the default token, an alternative '"' token is used.
        /// </summary>
        public static char GetSpecialFuturesSeparator(int denominator)
        {
            return GetSpecialFuturesSeparator(denominator, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Gets a fractions token to use in a combination symbol as per the denominator (32: '-', otherwise: ''').
        /// If the culture's NumberGroupSeparator is the default token, an alternative '"' token is used.
        /// </summary>
        public static char GetSpecialFuturesSeparator(int denominator, CultureInfo culture)
        {
            culture = culture ?? CultureInfo.CurrentCulture;

            return GetSpecialFuturesSeparator(denominator, culture.NumberFormat);
        }

        /// <summary>
        /// Gets a fractions token to use in a combination symbol as per the denominator (32: '-', otherwise: ''').
        /// If the culture's NumberGroupSeparator is the default token, an alternative '"' token is used.
        /// </summary>
        public static char GetSpecialFuturesSeparator(int denominator, NumberFormatInfo info)
        {
            var res = (denominator == 32) ? SpecialFuturesSeparator32 : SpecialFuturesSeparator;

            // A null format info falls back to the current culture, matching the culture overload.
            info = info ?? CultureInfo.CurrentCulture.NumberFormat;

            // This keeps the separator from reading as digit grouping; a culture that groups with
            // an apostrophe gets '"' for 64ths.
            if (info.NumberGroupSeparator == res.ToString())
                res = AltSpecialFuturesSeparator;

            return res;
        }

        /// <summary>
        /// Gets the invalid price string based on whether the price is null, or the instrument is no longer converting prices
        /// </summary>
        public static string GetInvalidPriceString(PriceType priceType)
        {
            switch (priceType)
            {
                case PriceType.Indicative:
                    return "...";

                default:
                    return "-";
            }
        }

        /// <summary>
        /// Gets the invalid price string based on whether the price is null, or the instrument is no longer converting prices
        /// </summary>
        public static string GetInvalidPriceString(PriceValidity validity)
        {
            // Used by the price and currency formatters for any state other than Valid, and also
            // for non-finite values passed as Valid, which get "-".
            switch (validity)
            {
                case PriceValidity.Pending:
                    return "...";
                default:
                    return "-";
            }
        }

        /// <summary>
        /// Returns the instrument's country name - or empty if undefined
        /// </summary>
        public static string CountryName(this InstrumentData instrument)
        {
            // Returns empty for a missing country. Otherwise it finds the first specific culture
            // whose name ends with the code, ignoring case, so a code of CH matches a culture name
            // ending in -CH. It then uses that culture's region display name. An unmatched code is
            // returned as given.
            if (string.IsNullOrEmpty(instrument.Country))
                return "";

            // Enumerates every specific culture on each call, and the first match in that
            // enumeration decides the region.
            var region = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                            .Where(
                                culture => culture.Name.EndsWith(instrument.Country, StringComparison.InvariantCultureIgnoreCase))
                            .Select(culture => new RegionInfo(culture.LCID))
                            .FirstOrDefault();

            if (region != null)
                return region.DisplayName;

            return instrument.Country;
        }

        private static void GetFirstAndPipsParts(string price, PriceParts parts, CultureInfo culture)
        {
            // A split needs more than two characters, or more than three when a decimal separator
            // is present. The last two characters become pips, or three when those two include the
            // separator. So "1.2345" gives first "1.23" and pips "45", "123.4" gives "12" and
            // "3.4", and "1.2" stays whole with empty pips. Group separators count as characters
            // too.
            int start = (price.IndexOf(culture.NumberFormat.NumberDecimalSeparator) < 0) ? 2 : 3;
            if (price.Length > start)
            {
                int len = 2;
                parts.Pips = price.Substring(price.Length - len, len);

                if (parts.Pips.IndexOf(culture.NumberFormat.NumberDecimalSeparator) >= 0)
                {
                    len = 3;
                    parts.Pips = price.Substring(price.Length - len, len);
                }

                parts.First = price.Substring(0, price.Length - len);
            }
            else
            {
                parts.First = price;
                parts.Pips = "";
            }
        }

        private static string FormatPriceFractionFullPrecision(double fractionalValue, double baseValue, int minDecimals, PriceFormatFlags formatflags, CultureInfo culture, PriceValidity validity = PriceValidity.Valid)
        {
            // The upper bound starts at fifteen decimals and shrinks with the base value's
            // magnitude. A base of 101.5 has a log of 2.006, and rounding log plus 1.5 gives 4, so
            // eleven decimals remain. Bases of 1 or less keep fifteen, and the minimum wins if it
            // is larger.
            int maxDecimals = DefaultMaxPrecisionDecimals - 1;
            double log = Math.Log10(Math.Abs(baseValue));
            if (log > 0)
            {
                maxDecimals -= (int)Math.Round(log + 1.5);
            }
            maxDecimals = Math.Max(minDecimals, maxDecimals);

            return FormatPriceFullPrecision(fractionalValue, minDecimals, maxDecimals, formatflags, culture, validity);
        }

        private static string FormatPriceFullPrecision(double value, int minDecimals, PriceFormatFlags formatflags, CultureInfo culture, PriceValidity validity = PriceValidity.Valid)
        {
            return FormatPriceFullPrecision(value, minDecimals, DefaultMaxPrecisionDecimals, formatflags, culture, validity);
        }

        private static string FormatPriceFullPrecision(double value, int minDecimals, int maxDecimals, PriceFormatFlags formatflags, CultureInfo culture, PriceValidity validity = PriceValidity.Valid)
        {
            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            if (validity != PriceValidity.Valid)
            {
                return GetInvalidPriceString(validity);
            }

            // DeciPipsDigit prices need one more decimal so the decipip digit survives zero
            // trimming.
            if ((formatflags & PriceFormatFlags.DeciPipsDigit) != 0)
                ++minDecimals;

            int stripped;
            // Formats with maxDecimals places, then trims trailing zeros back to minDecimals.
            return StripInsignificantZeroes(value.ToString("N" + maxDecimals.ToString(CultureInfo.InvariantCulture), culture), minDecimals, culture, out stripped);
        }

        /// <summary>
        /// Removes trailing zero decimals while keeping at least minDecimals, and reports how many
        /// characters were removed. Trailing percent symbols, spaces and negative signs are taken
        /// off first and re-attached afterwards, so "12.5000 %" with two minimum decimals gives
        /// "12.50 %" with stripped 2. Text without a decimal separator, or with the separator at
        /// index 0, is returned unchanged.
        /// </summary>
        private static string StripInsignificantZeroes(string text, int minDecimals, CultureInfo culture, out int stripped)
        {
            if (culture == null)
                culture = CultureInfo.CurrentCulture;
            // Negative minimums are treated as their absolute value, matching the negative
            // decimals used for fraction prices.
            minDecimals = Math.Abs(minDecimals);

            stripped = 0;

            string suffix = "";

            if (!string.IsNullOrEmpty(text))
            {
                while (text.EndsWith(culture.NumberFormat.PercentSymbol) ||
                    text.EndsWith(SingleSpaceString) ||
                    text.EndsWith(culture.NumberFormat.NegativeSign))
                {
                    suffix = text.Substring(text.Length - 1, 1) + suffix;
                    text = text.Substring(0, text.Length - 1);
                }
            }

            if (!string.IsNullOrEmpty(text))
            {
                int dpos = text.IndexOf(culture.NumberFormat.NumberDecimalSeparator);
                if (dpos > 0)
                {
                    int strpos = dpos + minDecimals;
                    if (strpos < text.Length)
                    {
                        int length = text.Length - 1;
                        // Scans from the end toward the minimum position and stops at the first
                        // character that is not the digit zero.
                        for (int i = text.Length - 1; i > strpos; --i)
                        {
                            if (!char.IsDigit(text, i) || text[i] != '0')
                                break;

                            length = i - 1;
                        }

                        // If every decimal was zero and the minimum is 0, the separator is dropped
                        // too, so "1.000" becomes "1" with stripped 4.
                        if (length == dpos)
                            --length;

                        stripped = text.Length;

                        if (length < text.Length)
                            text = text.Substring(0, length + 1);

                        stripped -= text.Length;
                    }
                }
            }

            if (text != null && suffix != null)
                return text + suffix;

            return text;
        }

        /// <summary>
        /// Pads on the left up to size, so "4" at width 2 becomes one pad character followed by
        /// "4"; text already at or above size is returned unchanged.
        /// </summary>
        private static string RightAdjust(string value, int size, char padChar)
        {
            if (size <= value.Length)
                return value;

            return new String(padChar, size - value.Length) + value;
        }

        public static string FormatOptionInstrumentDescription(InstrumentData instrument,
            InstrumentData underlyingInstrument)
        {
            // Invalid or missing option instruments show a dash. The strike is added only when it
            // is set and the underlying is valid, formatted according to the underlying's
            // decimals. The put or call type is appended by its enum name when set.
            if (instrument == null || !instrument.IsValid)
                return "-";

            var description = instrument.Description;

            if (!double.IsNaN(instrument.ContractOptionStrike) &&
                underlyingInstrument != null &&
                underlyingInstrument.IsValid)
                description += " - " + FormatStrikePrice(instrument.ContractOptionStrike, underlyingInstrument);

            if (instrument.ContractOptionTradeType != PutCallType.NotSet)
                description += " " + instrument.ContractOptionTradeType;

            return description;
        }

        public static string FormatMultilegInstrumentSymbol(IList<InstrumentData> legs)
        {
            if (legs == null || legs.Count == 0)
                return "-";

            if (legs.Count == 1)
            {
                // A single leg is returned as its own symbol, or as empty text if that leg or its
                // symbol is null.
                return legs[0]?.Symbol ?? "";
            }

            var res = "";
            var typesEqual = true;
            var exchangesEqual = true;
            var hasInvalidInstrument = false;
            var exchangeId = -1;

            // Builds a plain fallback joined with " - " while checking whether a compact
            // combination symbol is possible. That needs every leg to be valid, to carry an option
            // or futures type bit, and to share the previous leg's exchange. Null legs are
            // replaced by InstrumentData.NoInstrument so their members can be read.
            foreach (var leg in legs)
            {
                var inst = leg ?? InstrumentData.NoInstrument;
                if (!inst.IsValid)
                    hasInvalidInstrument = true;

                if (typesEqual && (inst.Type & (InstrumentTypes.ContractOptionsAll | InstrumentTypes.FuturesOption | InstrumentTypes.Fut)) == 0)
                    typesEqual = false;

                // Comparing each leg with the previous one is enough, because equality chains
                // across the whole list.
                if (exchangesEqual && exchangeId != -1 && exchangeId != inst.Exchange.Id)
                    exchangesEqual = false;

                exchangeId = inst.Exchange.Id;

                if (res.Length > 0)
                    res += " - ";

                res += inst.Symbol;
            }

            // The compact symbol is built only when all checks pass, and
            // FormatCombinationInstrumentSymbol can still return a dash for symbols it cannot
            // parse.
            return !hasInvalidInstrument && typesEqual && exchangesEqual
                ? FormatCombinationInstrumentSymbol(legs)
                : res;
        }

        public static string FormatMultilegInstrumentSymbol(IList<Instrument> legs)
        {
            if (legs == null || legs.Count == 0)
                return "-";

            // A single non-null leg returns its symbol; a single null leg falls into the loop and
            // yields an empty string.
            if (legs.Count == 1 && legs[0] != null)
            {
                return legs[0].Symbol;
            }

            var res = "";

            foreach (var instrument in legs)
            {
                if (res.Length > 0)
                    res += " - ";

                // A null leg adds no text, but the separator before it is still written.
                res += (instrument != null) ? instrument.Symbol : null;
            }

            return res;
        }

        /// <summary>
        /// Assumptions:
        ///     Combination of two or three legs
        ///     One leg: Options or Futures
        ///     Other two legs: Both options or both futures
        ///     Typically, all instruments on various combination order tickets:
        ///         - are of the same type
        ///         - have the same expiry date
        ///         - are on the same trading venue (exchange)
        ///         - have put options set as their put/call type
        ///         - all provide symbol data (pass IsValid test)
        ///     Symbol format:
        ///         [OptionTradingsymbolRoot]/[Expiry][P]:[ExchangeSymbol] - [OptionTradingsymbolRoot]/[Expiry][P]:[ExchangeSymbol][P]...
        ///             OR
        ///         [FuturesRoot][Expiry]:[ExchangeSymbol] - [FuturesRoot][Expiry]:[ExchangeSymbol]...
        ///         [TradingsymbolRoot]/Expiry:[ExchangeSymbol] - [TradingsymbolRoot]/[Expiry]:[ExchangeSymbol]...
        /// </summary>
        /// <param name="sortLegs">True if legs ought to be sorted in symbol construction or not</param>
        public static string FormatCombinationInstrumentSymbol(IList<InstrumentData> legs, bool sortLegs = true)
        {
            if (legs == null || legs.Count == 0)
                return "-";

            // Any null or invalid leg turns the whole symbol into a dash.
            foreach (var leg in legs)
            {
                if (leg == null || !leg.IsValid)
                    return "-";
            }

            // Sorting works on a copy, so the caller's list keeps its order; the new order comes
            // from the shared leg comparer.
            var list = new List<InstrumentData>(legs);

            if (sortLegs)
                list.Sort(s_symbolConstructionLegComparer);

            // These track, from leg to leg, the last exchange id and root id, the pending exchange
            // suffix, the separator for a new expiry section, and the last expiry date. Root and
            // expiry text is written only when it changes from the previous leg.
            var lastExchangeId = -1;
            var lastRootId = -1;
            var res = "";
            var root = "";
            var lexch = "";
            var rootSep = " ";
            var expiry = DateTime.MinValue;

            foreach (var instrument in list)
            {
                // Each symbol must contain both ':' and '/', or the result is a dash. The text
                // before the slash is the root and the text from the colon on is the exchange
                // suffix.
                var colIdx = instrument.Symbol.IndexOf(":");

                if (colIdx < 0)
                    return "-";

                var slashIdx = instrument.Symbol.IndexOf("/");
                var rest = instrument.Symbol.Substring(0, colIdx);

                if (slashIdx < 0)
                    return "-";

                if (lastRootId != instrument.OptionRootId)
                {
                    lastRootId = instrument.OptionRootId;
                    root = instrument.Symbol.Substring(0, slashIdx);
                    res += root;
                }

                // Finds the last 'c' or 'p', in either case, between the slash and the colon. The
                // text between the slash and that letter is the expiry section, and the text from
                // the letter up to the colon is the per-leg remainder.
                var lastIdx = rest.LastIndexOf("c",
                    rest.Length - 1,
                    rest.Length - slashIdx,
                    StringComparison.InvariantCultureIgnoreCase);

                var pIdx = rest.LastIndexOf("p",
                    rest.Length - 1,
                    rest.Length - slashIdx,
                    StringComparison.InvariantCultureIgnoreCase);

                var idxMax = Math.Max(lastIdx, pIdx);

                var thisSep = "/";

                // A new expiry starts a section, joined by a space after the root or by " - "
                // after an earlier section, and the remainder follows after a space. Legs that
                // share the expiry add only "/" and their remainder, so R/E1P10:X and R/E1P20:X
                // give "R E1 P10/P20:X".
                if (expiry != instrument.ExpiryDate)
                {
                    expiry = instrument.ExpiryDate;

                    if (res.Length > 0)
                        res += rootSep;

                    res += instrument.Symbol.Substring(slashIdx + 1, idxMax - slashIdx - 1);

                    thisSep = " ";
                    rootSep = " - ";
                }

                res += thisSep;
                res += instrument.Symbol.Substring(idxMax, colIdx - idxMax);

                // Exchange suffixes are written only when the exchange changes, each earlier one
                // followed by '-', and the last one is appended after the loop.
                if (lastExchangeId != instrument.Exchange.Id)
                {
                    if (lastExchangeId != -1)
                        res += lexch + "-";

                    lastExchangeId = instrument.Exchange.Id;
                    lexch = instrument.Symbol.Substring(colIdx);
                }
            }

            res += lexch;

            return res;
        }

        /// <summary>
        /// Builds the same compact form from raw symbol strings, but every leg must share the root
        /// and the exchange suffix, or the result is a dash. Consecutive legs with the same expiry
        /// section are joined by '/', so R/E1P10:X and R/E1C10:X give "R E1 P10/C10:X".
        /// </summary>
        public static string FormatCombinationInstrumentSymbol(IList<string> legs)
        {
            if (legs == null || legs.Count == 0)
                return "-";

            foreach (var leg in legs)
            {
                if (leg == null)
                    return "-";
            }

            var res = "";
            var oldExchangeSymbol = "";
            var oldSuffix0 = "";
            var oldExchange = "";
            var startStrike = " ";
            var oldRoot = "<>";
            var oldSuffix = "<>";
            var oldStrike = "<>";

            foreach (var instrument in legs)
            {
                var colIdx = instrument.IndexOf(":");

                if (colIdx < 0)
                    return "-";

                var slashIdx = instrument.IndexOf("/");
                var rest = instrument.Substring(0, colIdx);

                if (slashIdx < 0)
                    return "-";

                oldRoot = instrument.Substring(0, slashIdx);

                // The first root is written once; any later leg with a different root rejects the
                // whole set.
                if (oldExchangeSymbol != oldRoot)
                {
                    if (oldExchangeSymbol != "")
                        return "-";

                    oldExchangeSymbol = oldRoot;
                    res += oldExchangeSymbol;
                }

                var lastIdx = rest.LastIndexOf("c",
                    rest.Length - 1,
                    rest.Length - slashIdx,
                    StringComparison.InvariantCultureIgnoreCase);

                var pIdx = rest.LastIndexOf("p",
                    rest.Length - 1,
                    rest.Length - slashIdx,
                    StringComparison.InvariantCultureIgnoreCase);

                var idxMax = Math.Max(lastIdx, pIdx);

                var thisSep = "/";

                // The section between the slash and the last 'c' or 'p' is compared with the
                // previous leg's. A change starts a new section, after a space the first time and
                // after " - " later.
                oldStrike = instrument.Substring(slashIdx + 1, idxMax - slashIdx - 1);

                if (oldSuffix0 != oldStrike)
                {
                    oldSuffix0 = oldStrike;

                    if (res.Length > 0)
                        res += startStrike;

                    res += oldSuffix0;

                    thisSep = " ";
                    startStrike = " - ";
                }

                res += thisSep;
                res += instrument.Substring(idxMax, colIdx - idxMax);

                oldSuffix = instrument.Substring(colIdx);

                // The first exchange suffix is kept and appended once at the end; a different
                // suffix on a later leg returns a dash.
                if (oldExchange != oldSuffix)
                {
                    if (oldExchange != "")
                        return "-";

                    oldExchange = oldSuffix;
                }
            }

            res += oldExchange;

            return res;
        }
    }
}
