/*
 * Builds the grid column for the expiry date: the shared helper creates a numeric-field column
 * with a date formatter, and the column is then hidden by default and given a tooltip formatter.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// View for Expiry Date folder column.
    /// </summary>
    internal sealed class GridViewExpiryDateConfiguration : GridViewDomainObjectConfig
    {
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
        /// <summary>
        /// Creates Expiry Date column.
        /// </summary>
        /// <returns>Configuration of the folder column</returns>
        public override GridViewColumn CreateColumn(object field)
        {
            // A value equal to DateTime.MinValue renders as an empty string; any other date goes
            // through Formatting.FormatDate.
            GridViewColumn col = GridViewConfigHelper.CreateColumn(Strings.ColumnHeadingExpiryDate, field,
                ColumnSetting.NumericField, 
                new DelegateFormatter<System.DateTime>(dt => dt == System.DateTime.MinValue ? string.Empty : Formatting.FormatDate(dt)));
            col.Visible = false;
            col.TooltipTextFormatter = new DateTimePersistedValueToolTipFormatter();
            return col;
        }
    }
}
