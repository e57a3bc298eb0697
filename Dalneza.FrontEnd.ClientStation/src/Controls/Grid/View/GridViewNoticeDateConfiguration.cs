/*
 * Creates the notice date grid column through the shared helper as a numeric field with a date
 * formatter, then returns it hidden and with a tooltip formatter attached.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// View for Notice Date folder column.
    /// </summary>
    internal sealed class GridViewNoticeDateConfiguration : GridViewDomainObjectConfig
    {
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
        /// <summary>
        /// Creates Notice Date column.
        /// </summary>
        /// <returns>Configuration of the folder column</returns>
        public override GridViewColumn CreateColumn(object field)
        {
            // Cells holding DateTime.MinValue show as empty text instead of a formatted date;
            // other values are formatted by Formatting.FormatDate.
            GridViewColumn col = GridViewConfigHelper.CreateColumn(Strings.ColumnHeadingNoticeDate, field,
                ColumnSetting.NumericField, new DelegateFormatter<System.DateTime>(dt => dt == System.DateTime.MinValue ? string.Empty : Formatting.FormatDate(dt)));
            col.Visible = false;
            col.TooltipTextFormatter = new DateTimePersistedValueToolTipFormatter();
            return col;
        }
    }
}
