/*
 * Tests the working-day extensions on DateTime: adding working days, moving a weekend date onto a
 * weekday, and the empty-date and OLE-date conversions.
 */
using System;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>Working-day arithmetic that order expiry dates rest on (Dalneza.FrontEnd.Utils).</summary>
    public class WorkingDayTests
    {
        [Fact]
        public void AddWorkingDaysSkipsTheWeekend()
        {
            var friday = new DateTime(2026, 12, 11, 15, 30, 0);
            // Friday plus one working day skips Saturday and Sunday and lands on Monday the 14th,
            // keeping the time of day; plus five lands on the next Friday, the 18th.
            Assert.Equal(new DateTime(2026, 12, 14, 15, 30, 0), friday.AddWorkingDays(1));
            Assert.Equal(new DateTime(2026, 12, 18, 15, 30, 0), friday.AddWorkingDays(5));
            Assert.Equal(friday, friday.AddWorkingDays(0));
        }

        [Fact]
        public void AdjustToWorkingDayMovesForwardOrBack()
        {
            var saturday = new DateTime(2026, 12, 12);
            var sunday = new DateTime(2026, 12, 13);
            Assert.Equal(new DateTime(2026, 12, 14), saturday.AdjustToWorkingDay());
            // Forward moves a weekend date to the following Monday, and back moves it to the
            // preceding Friday.
            Assert.Equal(new DateTime(2026, 12, 11), saturday.AdjustToWorkingDay(back: true));
            Assert.Equal(new DateTime(2026, 12, 14), sunday.AdjustToWorkingDay());
            Assert.Equal(new DateTime(2026, 12, 11), sunday.AdjustToWorkingDay(back: true));
        }

        [Fact]
        public void EmptyDatesAndInvalidOleDates()
        {
            Assert.True(DateTime.MinValue.IsEmpty());
            // An unusable OLE value yields the empty date rather than throwing, while a valid one
            // comes back marked UTC.
            Assert.True(DateTimeExtensions.FromOADate(double.NaN).IsEmpty());
            Assert.Equal(DateTimeKind.Utc, DateTimeExtensions.FromOADate(45000).Kind);
        }
    }
}
