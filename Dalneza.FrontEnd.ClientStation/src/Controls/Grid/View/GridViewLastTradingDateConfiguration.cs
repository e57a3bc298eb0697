using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// View for Last Trading Date folder column.
    /// </summary>
    internal sealed class GridViewLastTradingDateConfiguration : GridViewDomainObjectConfig
    {
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
        /// <summary>
        /// Creates Last Trading Date column.
        /// </summary>
        /// <returns>Configuration of the folder column</returns>
        public override GridViewColumn CreateColumn(object field)
        {
            // DateTime.MinValue marks an unset last trading date and renders as an empty cell
            // instead of a formatted minimum date. Values are stored as numeric fields, so sorting
            // follows the date value rather than the display text.
            GridViewColumn col = GridViewConfigHelper.CreateColumn(Strings.ColumnHeadingLastTradingDate, field,
                ColumnSetting.NumericField, 
                new DelegateFormatter<System.DateTime>(dt => dt == System.DateTime.MinValue ? string.Empty : Formatting.FormatDate(dt)));
            // Hidden by default; the user must enable it explicitly.
            col.Visible = false;
            // Shows the stored value behind the formatted date.
            col.TooltipTextFormatter = new DateTimePersistedValueToolTipFormatter();
            return col;
        }
    }
}
