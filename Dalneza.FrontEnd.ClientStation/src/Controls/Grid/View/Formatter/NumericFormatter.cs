/*
 * Grid cell formatters for amounts, dates, date-times, percentages and times, each handing a
 * non-null value to the matching Formatting method. All of them return null for a null value. Date
 * and time output uses CultureInfo.CurrentCulture as read at each call. Values are cast straight
 * from object, so a boxed value of another type, such as an int in an amount column, throws
 * InvalidCastException instead of being converted.
 */
using System;
using System.Globalization;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter
{
    /// <summary>
    /// форматтер, форматирует всевозможные величины
    /// </summary>
    public class AmountFormatter : IGridItemPropertyFormatter
    {
        /// <summary>
        /// Virtual, so a subclass can override it.
        /// </summary>
        public virtual object FormatValue(object propertyValue, object modelItem)
        {
            if (propertyValue == null)
            {
                return null;
            }

            double number = (double)propertyValue;
            return Formatting.FormatAmount(number, false, null);
        }
    }

    /// <summary>
    /// форматтер, форматирует даты
    /// </summary>
    public class DateFormatter : IGridItemPropertyFormatter
    {
        private readonly DateTimeFormatFlags _flags;

        /// <summary>
        /// Uses the Default flags unless the column passes others. They go unchanged to FormatDate.
        /// </summary>
        public DateFormatter(DateTimeFormatFlags flags = DateTimeFormatFlags.Default)
        {
            _flags = flags;
        }

        public virtual object FormatValue(object propertyValue, object modelItem)
        {
            if (propertyValue == null)
            {
                return null;
            }

            var date = (DateTime)propertyValue;
            return Formatting.FormatDate(CultureInfo.CurrentCulture, date, _flags);
        }
    }

    /// <summary>
    /// форматтер, форматирующий дату и время
    /// </summary>
    public class DateTimeFormatter : IGridItemPropertyFormatter
    {
        /// <summary>
        /// Chains to the bool constructor with true, so seconds are shown. The field initializer is
        /// overwritten either way.
        /// </summary>
        public DateTimeFormatter() : this(true) { }

        private bool _showSeconds = true;

        public DateTimeFormatter(bool showSeconds)
        {
            _showSeconds = showSeconds;
        }

        public object FormatValue(object propertyValue, object modelItem)
        {
            if (propertyValue == null)
            {
                return null;
            }

            var date = (DateTime)propertyValue;
            // False calls FormatDateTimeWithoutSeconds instead. Both branches use the Default
            // flags rather than configurable ones.
            if (_showSeconds)
            {
                return Formatting.FormatDateTime(CultureInfo.CurrentCulture, date, DateTimeFormatFlags.Default);
            }
            else
            {
                return Formatting.FormatDateTimeWithoutSeconds(CultureInfo.CurrentCulture, date, DateTimeFormatFlags.Default);
            }
        }
    }

    /// <summary>
    /// форматтер, форматирующий процент
    /// </summary>
    public class PercentFormatter : IGridItemPropertyFormatter
    {
        public object FormatValue(object propertyValue, object modelItem)
        {
            if (propertyValue == null)
            {
                return null;
            }

            var number = (double)propertyValue;
            // NaN or infinity returns null, the same result as a missing value.
            if (Double.IsNaN(number) || Double.IsInfinity(number))
            {
                // dont format it
                return null;
            }
            return Formatting.FormatPercent(number, false);
        }
    }

    /// <summary>
    /// форматтер, форматирующий процент со знаком
    /// </summary>
    public class PercentFormatterWithSign : IGridItemPropertyFormatter
    {
        public object FormatValue(object propertyValue, object modelItem)
        {
            if (propertyValue == null)
            {
                return null;
            }

            var number = (double)propertyValue;
            if (Double.IsNaN(number) || Double.IsInfinity(number))
            {
                // dont format it
                return null;
            }
            // Makes the same checks as PercentFormatter; only the second FormatPercent argument
            // differs, true here and false there.
            return Formatting.FormatPercent(number, true);
        }
    }

    /// <summary>
    /// форматтер, форматирующий времы
    /// </summary>
    public class TimeFormatter : IGridItemPropertyFormatter
    {
        public TimeFormatter() : this(true) { }

        /// <summary>
        /// Unlike the field in DateTimeFormatter, this one is readonly and set once in the
        /// constructor.
        /// </summary>
        private readonly bool _showSeconds = true;

        public TimeFormatter(bool showSeconds)
        {
            _showSeconds = showSeconds;
        }

        public object FormatValue(object propertyValue, object modelItem)
        {
            if (propertyValue == null)
            {
                return null;
            }

            var date = (DateTime)propertyValue;
            
            // DynamicDateFormatter uses this formatter, with its own showSeconds setting, when the
            // grid is grouped by its date column.
            if (_showSeconds)
            {
                return Formatting.FormatTime(CultureInfo.CurrentCulture, date, DateTimeFormatFlags.Default);
            }
            else
            {
                return Formatting.FormatTimeWithoutSeconds(CultureInfo.CurrentCulture, date, DateTimeFormatFlags.Default);
            }
        }
    }
}
