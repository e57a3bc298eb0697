/*
 * Date helpers that treat DateTime.MinValue and the OLE Automation zero date as empty, and that
 * step over Saturday and Sunday when moving to a working day or counting working days.
 */
using System.Diagnostics;

namespace System
{
    [DebuggerStepThrough]
    public static class DateTimeExtensions
    {
        public static readonly DateTime OAZeroDateTime = FromOADate(0);
        public static readonly DateTime OAZeroDefault = DateTime.FromOADate(0);

        public static bool IsEmpty(this DateTime dateTime)
        {
            return dateTime == DateTime.MinValue || dateTime == OAZeroDefault || dateTime == OAZeroDateTime;
        }

        public static bool IsKindSpecified(this DateTime dateTime)
        {
            return (dateTime.Date == DateTime.MinValue.Date) || (dateTime.Kind != DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Saturday moves forward 2 days or back 1, and Sunday forward 1 or back 2, so the result
        /// is Monday or Friday with its time of day kept.
        /// </summary>
        public static DateTime AdjustToWorkingDay(this DateTime date, bool back = false)
        {
            int days = 0;
            if (date.DayOfWeek == DayOfWeek.Saturday)
                days = back ? -1 : 2;
            else if (date.DayOfWeek == DayOfWeek.Sunday)
                days = back ? -2 : 1;

            if (days != 0)
                date += new TimeSpan(days, 0, 0, 0);

            return date;
        }

        /// <summary>
        /// Zero or negative counts return the date unchanged; for example, Friday plus 1 skips
        /// Saturday and Sunday and gives Monday.
        /// </summary>
        public static DateTime AddWorkingDays(this DateTime date, int days)
        {
            for (int i = 0; i < days; )
            {
                date += new TimeSpan(1, 0, 0, 0);
                if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday)
                    i++;
            }

            return date;
        }

        public static DateTime FromOADate(double value)
        {
            // NaN and infinity become 0, the OA zero date, instead of reaching
            // DateTime.FromOADate.
            if (double.IsNaN(value) || double.IsInfinity(value))
                value = 0;

            return DateTime.SpecifyKind(DateTime.FromOADate(value), DateTimeKind.Utc);
        }
    }
}
