/*
 * Turns a DateTime cell value into a time tooltip (HHmm format) through UIHelper, putting the
 * optional extra text on a second line. DateTime.MinValue is treated as no value and gives an
 * empty string.
 */
using System;
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class DateTimePersistedValueToolTipFormatter : IGridItemPropertyFormatter
    {
        private readonly string _toolTip;

        public DateTimePersistedValueToolTipFormatter(string toolTip = null)
        {
            _toolTip = toolTip;
        }

        public object FormatValue(object propertyValue, object modelObject)
        {
            // propertyValue must be a boxed DateTime; the unboxing cast throws for anything else,
            // including null.
            if ((DateTime)propertyValue != DateTime.MinValue)
            {
                if (_toolTip == null)
                {
                    return UIHelper.FormatDateTimeToolTip((DateTime)propertyValue, DateTimeFormatType.HHmm, DateTimeToolTipType.Time);
                }

                return UIHelper.FormatDateTimeToolTip((DateTime)propertyValue, DateTimeFormatType.HHmm, DateTimeToolTipType.Time) + "\n" + _toolTip;
            }

            return string.Empty;
        }
    }
}
