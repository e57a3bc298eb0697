/*
 * Orders tick-size scheme mappings by how far ahead each one's time-to-expiry reaches. The
 * comparer applies both mappings' offsets to the same base date and compares the resulting dates,
 * so day, week, month and year offsets can be ranked against each other. Each mapping holds a
 * scheme id with a unit and a count and turns them into a date offset.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients
{
    #region Comparers

    public class ExpiryTickSizeMappingTimeToExpiryComparer : IComparer<ExpiryToTickSizeSchemeMapping>
    {
        public int Compare(ExpiryToTickSizeSchemeMapping x, ExpiryToTickSizeSchemeMapping y)
        {
            if (x == null || y == null)
            {
                // A null on either side throws instead of sorting nulls first or last.
                throw new ArgumentNullException();
            }

            // A shared base date makes offsets in different units comparable: from
            // DateTime.MinValue (1 January 0001), 1 Months gives 1 February and 30 Days gives 31
            // January, so the month mapping sorts after.
            DateTime x1 = x.AddTimeToExpiry(DateTime.MinValue);
            DateTime y1 = y.AddTimeToExpiry(DateTime.MinValue);

            if (x1 == y1)
                return 0;
            else if (x1 > y1)
                return +1;
            else return -1;
        }
    }
    #endregion

    public class ExpiryToTickSizeSchemeMapping
    {
        public int SchemeId { get; private set; }
        public ExpiryTickSizeMappingTimeUnit TimeToExpiryUnit { get; }
        public int TimeToExpiryValue { get; }

        public ExpiryToTickSizeSchemeMapping(int schemeId, ExpiryTickSizeMappingTimeUnit timeToExpiryUnit, int timeToExpiryValue)
        {
            this.SchemeId = schemeId;
            this.TimeToExpiryUnit = timeToExpiryUnit;
            this.TimeToExpiryValue = timeToExpiryValue;
        }

        public DateTime AddTimeToExpiry(DateTime baseDate)
        {
            switch (TimeToExpiryUnit)
            {
                case ExpiryTickSizeMappingTimeUnit.Days:
                    return baseDate.AddDays(TimeToExpiryValue);
                case ExpiryTickSizeMappingTimeUnit.Weeks:
                    // Weeks are counted as whole days, so 2 Weeks adds 14 days.
                    return baseDate.AddDays(TimeToExpiryValue *7);
                case ExpiryTickSizeMappingTimeUnit.Months:
                    // Months and years follow the calendar, so the days they add depend on the
                    // base date.
                    return baseDate.AddMonths(TimeToExpiryValue);
                case ExpiryTickSizeMappingTimeUnit.Years:
                    return baseDate.AddYears(TimeToExpiryValue);
                default:
                    // Enum values outside the four handled units throw ArgumentException.
                    throw new ArgumentException("Unknown unit type: " + TimeToExpiryUnit.ToString());
            }
        }
    }
}
