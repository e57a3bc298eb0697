/*
 * Shows value dates as a date only. Null input and DateTime.MinValue are both treated as an unset
 * date and give null instead of text.
 */
using System;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class ValueDateFormatter : DateFormatter
    {
        public ValueDateFormatter()
            : base(DateTimeFormatFlags.ShowDateOnly)
        {
        }

        public override object FormatValue(object propertyValue, object modelItem)
        {
            if (propertyValue == null)
            {
                return null;
            }

            // Convert.ToDateTime throws if the value cannot be converted to a date.
            var dt = Convert.ToDateTime(propertyValue);

            return dt == DateTime.MinValue ? null : base.FormatValue(dt, modelItem);
        }
    }
}
