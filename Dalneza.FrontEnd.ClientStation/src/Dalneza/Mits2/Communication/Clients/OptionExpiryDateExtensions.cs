/*
 * Turns an OptionExpiryDate into display strings that append the days left to expiry. Month-year
 * text is built from DisplayYear and DisplayMonth on the first of that month; full-date text comes
 * from ActualDate with NoConversion. Both routes end in GetDateWithDaysToExpiry for the suffix.
 */
using System;
using System.Globalization;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Core;

namespace Dalneza.Mits2.Communication.Clients
{
    public static class OptionExpiryDateExtensions
    {
        public static string GetDisplayDate(this OptionExpiryDate optionDate)
        {
            return Formatting.FormatMonthYear(null, new DateTime(optionDate.DisplayYear, optionDate.DisplayMonth, 1), DateTimeFormatFlags.None);
        }
        public static string GetExpiryDateWithDaysToExpiry(this OptionExpiryDate optionDate)
        {
            var formattedDate = Formatting.FormatDate(optionDate.ActualDate, DateTimeFormatFlags.NoConversion);
            var daysToExpiry = optionDate.GetDaysToExpiry();

            return GetDateWithDaysToExpiry(formattedDate, daysToExpiry);
        }
        public static string GetDisplayDateWithDaysToExpiry(this OptionExpiryDate optionDate, DateTime? when = null)
        {
            string formattedDate;
            try
            {
                formattedDate = GetDisplayDate(optionDate);
            }
            catch (ArgumentOutOfRangeException)
            {
                formattedDate = Formatting.FormatDate((CultureInfo)null, optionDate.ActualDate, DateTimeFormatFlags.NoConversion);
            }
            var daysToExpiry = optionDate.GetDaysToExpiry(when);

            return GetDateWithDaysToExpiry(formattedDate, daysToExpiry);
        }
        public static string GetDateWithDaysToExpiry(this string formattedDate, int daysToExpiry)
        {
            // Zero shows the Strings.Today text with no number and 1 uses the singular
            // Strings.Day; any other count, negatives included, uses Strings.Days, so 5 gives
            // "date (5 Days)".
            if (daysToExpiry == 0) return $"{formattedDate} ({Strings.Today})";

            if (daysToExpiry == 1) return $"{formattedDate} (1 {Strings.Day})";

            return $"{formattedDate} ({daysToExpiry} {Strings.Days})";
        }
    }
}
