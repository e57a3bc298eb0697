/*
 * Converts DateTime values between a fixed-offset local zone and UTC. When enabled, it applies a
 * one-hour daylight shift between the first Sunday on or after March 8 and the first Sunday on or
 * after November 1, each at 02:00. Daylight periods are computed once per year and cached in a
 * static dictionary. That dictionary is shared by all instances and guarded by locks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace News.Feed.AcquireMedia
{
    public class TimeZoneChanger
    {
        int _minutesOffset;
        bool _dst;

        public TimeZoneChanger(int minutesOffset, bool dst)
        {
            _dst = dst;
            // The offset is stored negated so that ToUTC can add it. With minutesOffset -300,
            // 10:00 local becomes 15:00 UTC, and FromUTC subtracts it again.
            _minutesOffset = -minutesOffset;
        }

        public DateTime ToUTC(DateTime date)
        {
            if (_dst)
            {
                DaylightTime daylightTime = GetTimeForYear(date.Year);
                // The bounds are exclusive, so a time exactly at 02:00 on either switch day gets
                // no shift.
                if (date > daylightTime.Start && date < daylightTime.End)
                {
                    date = date.Subtract(daylightTime.Delta);
                }
            }
            return date.AddMinutes(_minutesOffset);
        }

        public DateTime FromUTC(DateTime date)
        {
            // The offset is applied first so that the daylight period is tested against local
            // time, as ToUTC does.
            date = date.AddMinutes(-_minutesOffset);
            if (_dst)
            {
                DaylightTime daylightTime = GetTimeForYear(date.Year);
                if (date > daylightTime.Start && date < daylightTime.End)
                {
                    date = date.Add(daylightTime.Delta);
                }
            }
            return date;
        }

        private static DaylightTime GetTimeForYear(int year)
        {
            lock (_daylightTimes)
            {
                if (_daylightTimes.ContainsKey(year))
                {
                    return _daylightTimes[year];
                }
            }
            // Starting at March 8 and stepping to the next Sunday yields the second Sunday of
            // March. If March 8 is a Friday, the start is March 10 at 02:00.
            DateTime startTime = new DateTime(year, 3, 8, 2, 0, 0);
            while (startTime.DayOfWeek != DayOfWeek.Sunday)
            {
                startTime = startTime.AddDays(1.0);
            }

            DateTime endTime = new DateTime(year, 11, 1, 2, 0, 0);
            while (endTime.DayOfWeek != DayOfWeek.Sunday)
            {
                endTime = endTime.AddDays(1.0);
            }

            DaylightTime daylightTime = new DaylightTime(startTime, endTime, new TimeSpan(1, 0, 0));
            
            // Another thread may have stored the same year in the meantime. The first stored entry
            // is kept and returned, so all callers share it.
            lock (_daylightTimes)
            {
                if (!_daylightTimes.ContainsKey(year))
                {
                    _daylightTimes.Add(year, daylightTime);
                }
                return _daylightTimes[year];
            }
        }

        static Dictionary<int, DaylightTime> _daylightTimes = new Dictionary<int, DaylightTime>();
    }
}
