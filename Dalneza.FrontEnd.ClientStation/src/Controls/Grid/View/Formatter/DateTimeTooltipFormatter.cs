using System;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.Model;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter
{
    /// <summary>
    /// форматирует значение свойства - дату/время в соответствии с заданным форматом инструмента
    /// </summary>
    public class DateTimeTooltipFormatter : IGridItemPropertyFormatter
    {

        private DateTimeFormatType _dateTimeFormatType;
        private DateTimeToolTipType _tooltipType;

        /// <param name="dateTimeFormatType">одно из следующих значений: быстрое отображение времени, дата/время, время/ дата</param>
        public DateTimeTooltipFormatter(DateTimeFormatType dateTimeFormatType, 
            DateTimeToolTipType tooltipType = DateTimeToolTipType.None)
        {
            this._dateTimeFormatType = dateTimeFormatType;
            this._tooltipType = tooltipType;
        }

        public object FormatValue(object propertyValue, object modelObject)
        {
            string formatedValue = string.Empty;
            // Convert.ToDateTime turns null into DateTime.MinValue, so a missing value is still
            // formatted rather than returned as null.
            DateTime dt = Convert.ToDateTime(propertyValue);

            formatedValue = UIHelper.FormatDateTimeToolTip(dt, this._dateTimeFormatType, this._tooltipType); ;
            return formatedValue;
        }
    }
}
