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
