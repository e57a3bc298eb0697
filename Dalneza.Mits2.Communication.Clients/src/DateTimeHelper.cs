using System;
using System.Diagnostics;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Date helpers of the communication library. Dates sent as OLE automation dates are UTC; day
    /// counts are UTC days back, where 1 is today.
    /// </summary>
    public static class DateTimeHelper
    {
        /// <summary>
        /// OLE date zero (30 December 1899), UTC kind; marks a date that is not set.
        /// </summary>
        public static readonly DateTime OAZeroDateTime = DateTimeExtensions.OAZeroDateTime;

        /// <summary>
        /// The UTC date of an OLE automation date; NaN or infinity give OAZeroDateTime.
        /// </summary>
        public static DateTime FromOADate(double value)
        {
            return DateTimeExtensions.FromOADate(value);
        }

        /// <summary>
        /// Start of the UTC day that is the given number of days back: 1 is today, 2 yesterday.
        /// </summary>
        public static DateTime GetDateFromDaysBack(int daysBack)
        {
            return DateTime.SpecifyKind(DateTime.UtcNow.Date.AddDays(1 - daysBack), DateTimeKind.Utc);
        }

        /// <summary>
        /// The number of days back of a date, the inverse of GetDateFromDaysBack.
        /// </summary>
        public static int GetDaysBackFromDate(DateTime date)
        {
            return (DateTime.UtcNow.Date - date.Date).Days + 1;
        }

        public static DateTime Clamp(DateTime value, DateTime min, DateTime max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// The UTC date moved back to the working day on or before it (the instrument's trading
        /// week runs Monday to Friday), so that a good-till date never falls on a weekend.
        /// </summary>
        public static DateTime AlignDate(DateTime date, InstrumentData instrument)
        {
            return DateTime.SpecifyKind(date.Date, DateTimeKind.Utc).AdjustToWorkingDay(true);
        }

        /// <summary>
        /// The Friday on or after the date.
        /// </summary>
        public static DateTime GetAlignedEndofWeek(DateTime date, InstrumentData instrument)
        {
            return AlignDate(date.AddDays(((int)DayOfWeek.Friday - (int)date.DayOfWeek + 7) % 7), instrument);
        }

        public static DateTime GetAlignedEndofMonth(DateTime date, InstrumentData instrument)
        {
            return AlignDate(new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month)), instrument);
        }

        public static DateTime GetAlignedEndofYear(DateTime date, InstrumentData instrument)
        {
            return AlignDate(new DateTime(date.Year, 12, 31), instrument);
        }

        /// <summary>
        /// Checks made in debug builds only.
        /// </summary>
        public static class AssertionCheck
        {
            [Conditional("DEBUG")]
            public static void IsUtcKind(DateTime dateTime)
            {
                Debug.Assert(dateTime.Kind == DateTimeKind.Utc, "DateTime is expected in UTC.");
            }
        }
    }
}
