/*
 * Turns grid contents into text for the clipboard and for export files. ExportUtils renders single
 * cells as tab-separated text, CSV or HTML table fragments. Each call emits only its own piece,
 * and the firstCell, lastCell, inFirstRow and inLastRow flags decide where separators, line breaks
 * and the opening and closing table and row tags go, so the pieces form a whole table only when
 * joined in row order. ExportView takes a snapshot of a GridView's columns, lets callers change
 * their visibility and formatters, and then writes whole CSV or HTML tables from items of the
 * shared view model. ShowCSVExportDialog ties the two together: it asks for a file, calls
 * ExportView.GetCSV and writes the result as UTF-8.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Stateless helpers. The Shell, Log and Strings properties read ClientStation on every access
    /// instead of caching it, so they reflect whatever ClientStation holds at call time.
    /// </summary>
    public static class ExportUtils
    {
        private static IShell Shell => ClientStation.Shell;
        private static ILog Log => ClientStation.Log;
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
        /// <summary>
        /// Fallback separator used when the culture or system list separator is empty.
        /// EncodeCSVField also quotes any value that contains it.
        /// </summary>
        public const string DefaultCsvColumnSeparator = ";";
        private const string CSVExtension = ".csv";

        /// <summary>
        /// Returns the clipboard text for one cell in the given format, where rowIndex -1 means the
        /// column header row. A cell detached from its grid or a row outside the grid gives null. A
        /// cell in a grouped column expands into one fragment per visible child column, so the
        /// copied table has as many columns as the grid shows sub-columns.
        /// </summary>
        public static object GetClipboardContentForCell(GridView gridView, DataGridViewCell dgvCell,
            object formattedValue, int rowIndex, bool firstCell, bool lastCell,
            bool inFirstRow, bool inLastRow, string format)
        {
            var viewModel = gridView.ViewModel;
            if (dgvCell.DataGridView == null || rowIndex < -1 || rowIndex >= dgvCell.DataGridView.Rows.Count)
            {
                return null;
            }

            bool inHeaderRow = rowIndex == -1;

            var groupedColumn = dgvCell.OwningColumn.Tag as GridViewGroupedColumn;

            if (groupedColumn != null)
            {
                // Cell corresponds to a grouped column:
                // Render all the columns that make up this grouped column
                var sb = new StringBuilder();
                for (int i = 0; i < groupedColumn.VisibleColumns.Count; i++)
                {
                    var childColumn = groupedColumn.VisibleColumns[i];
                    // Only the first child of a grouped column can start a row and only the last
                    // can end it, so inner children always get a column separator (text) and no
                    // row tags (HTML). Example: for a grouped column with three visible children
                    // that is the row's last cell, only the third child receives lastCell.
                    var currentFirstCell = firstCell && i == 0;
                    var currentLastCell = lastCell && i == groupedColumn.VisibleColumns.Count - 1;

                    if (inHeaderRow) // render header value
                    {
                        // The grouped caption is written once, in the first child, and the other
                        // children get empty header cells so the header keeps the same column
                        // count as the data rows.
                        string value = (i == 0) ? groupedColumn.HeaderText : "";
                        sb.Append(FormatCell(currentFirstCell, inFirstRow, currentLastCell, inLastRow, true, value, format));
                    }
                    else // render cell in row
                    {
                        // Grid rows past the end of DisplayList have no item to map, so an empty
                        // cell is written to keep the columns aligned.
                        if (rowIndex >= viewModel.DisplayList.Count)
                        {
                            sb.Append(FormatCell(currentFirstCell, inFirstRow, currentLastCell, inLastRow, false, null, format));
                            continue;
                        }
                        IGridItem item = viewModel.DisplayList[rowIndex];
                        // The grouped column maps the row item to the real cell of the child
                        // column, and that cell renders itself. A mapped header cell is asked for
                        // the header row (-1) instead of the current row.
                        DataGridViewCell dataGridViewCell = groupedColumn.GetMappedCell(item, childColumn);

                        var isHeaderRow = dataGridViewCell is GridViewColumnHeaderCell;
                        var paintableCell = dataGridViewCell as IPaintableCell;
                        var clipboardContent = paintableCell.GetClipboardContentForCellInternal(
                                isHeaderRow ? -1 : rowIndex,
                                currentFirstCell,
                                currentLastCell,
                                inFirstRow,
                                inLastRow,
                                format);

                        // Only string content is kept, so any other returned object adds nothing
                        // to the combined text.
                        var text = clipboardContent as string;
                        if (text != null)
                        {
                            sb.Append(text);
                        }
                    }
                }

                return sb.ToString();
            }
            else
            {
                bool isGroupHeaderRow = false;
                // Group heading rows span the whole row: the first cell carries the heading text,
                // built with the same style lookup the grid uses, every other cell is blanked, and
                // the whole row is formatted as a header (bold in HTML).
                if (rowIndex > -1 && rowIndex < viewModel.DisplayList.Count)
                    if (viewModel.DisplayList[rowIndex] is IGridGroupItem)
                    {
                        isGroupHeaderRow = true;

                        if (firstCell)
                        {
                            // The group header text is displayed in the first cell only
                            var groupHeadingItem = viewModel.DisplayList[rowIndex] as IGridGroupItem;
                            var style = gridView.GroupHeaderStyles.GetComputedStyleForGroup(gridView, groupHeadingItem);
                            formattedValue = gridView.GetTextForGroupHeader(groupHeadingItem, style);
                        }
                        else
                        {
                            formattedValue = "";
                        }
                    }

                return FormatCell(firstCell, inFirstRow, lastCell, inLastRow, inHeaderRow || isGroupHeaderRow, formattedValue, format);
            }
        }

        /// <summary>
        /// Dispatches on the format name, compared case-insensitively. Html gives a table fragment,
        /// CommaSeparatedValue gives a CSV-encoded field, Text and UnicodeText give raw
        /// tab-separated text, and any other format yields null.
        /// </summary>
        public static string FormatCell(
            bool firstCell, bool inFirstRow, bool lastCell, bool inLastRow,
            bool isHeader, object formattedValue, string format)
        {
            if (string.Equals(format, DataFormats.Html, StringComparison.OrdinalIgnoreCase))
            {
                return FormatCellValueAsHTML(firstCell, inFirstRow, lastCell, inLastRow, isHeader, formattedValue);
            }
            
            bool csv = string.Equals(format, DataFormats.CommaSeparatedValue, StringComparison.OrdinalIgnoreCase);
            if (csv || string.Equals(format, DataFormats.Text, StringComparison.OrdinalIgnoreCase) || 
                       string.Equals(format, DataFormats.UnicodeText, StringComparison.OrdinalIgnoreCase))
            {
                return FormatCellValueAsText(firstCell, inFirstRow, lastCell, inLastRow, formattedValue, csv);
            }

            return null;
        }

        /// <summary>
        /// Emits the value followed by whatever ends it: the column separator after every cell but
        /// the last, Environment.NewLine after the last cell of every row but the last, and nothing
        /// after the final cell. Example: copying two rows a,b and c,d as text gives
        /// a&lt;tab&gt;b&lt;newline&gt;c&lt;tab&gt;d, with no trailing newline.
        /// </summary>
        public static string FormatCellValueAsText(bool firstCell, bool inFirstRow,
            bool lastCell, bool inLastRow, object formattedValue, bool csv)
        {
            StringBuilder sb = new StringBuilder(64);

            string columnSeparator = "\t";
            if (csv)
            {
                // CSV follows the current culture, so a culture whose list separator is ';' yields
                // a;b rather than a,b.
                columnSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                // If not found, use DefaultCsvColumnSeparator column separator
                if (string.IsNullOrEmpty(columnSeparator))
                {
                    columnSeparator = DefaultCsvColumnSeparator;
                }
            }

            if (formattedValue != null)
            {
                if (csv)
                {
                    // If the value includes separators, quote marks or line feeds, add quotes around the whole thing
                    // and double up on the quote marks
                    sb.Append(EncodeCSVField(formattedValue.ToString()));
                }
                else
                {
                    sb.Append(formattedValue);
                }
            }
            if (lastCell)
            {
                if (!inLastRow)
                {
                    sb.Append(Environment.NewLine);
                }
            }
            else
            {
                sb.Append(columnSeparator);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds one &lt;td&gt; fragment. The first cell of the first row also opens the
        /// &lt;table&gt;, the first cell of each row opens &lt;tr&gt;, and the last cell closes
        /// &lt;/tr&gt; and, in the last row, &lt;/table&gt;. Header cells are wrapped in &lt;b&gt;,
        /// and a null value is written as &amp;nbsp; rather than left empty.
        /// </summary>
        public static string FormatCellValueAsHTML(bool firstCell, bool inFirstRow,
            bool lastCell, bool inLastRow, bool isHeader, object formattedValue)
        {
            StringBuilder sb = new StringBuilder(64);
            if (firstCell)
            {
                if (inFirstRow)
                {
                    sb.Append("<table>");
                }
                sb.Append("<tr>");
            }

            sb.Append("<td>");

            if (isHeader)
            {
                sb.Append("<b>");
            }

            if (formattedValue != null)
            {
                sb.Append(EncodeHTMLField(formattedValue.ToString()));
            }
            else
            {
                sb.Append("&nbsp;");
            }

            if (isHeader)
            {
                sb.Append("</b>");
            }

            sb.Append("</td>");

            if (lastCell)
            {
                sb.Append("</tr>");
                if (inLastRow)
                {
                    sb.Append("</table>");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Quote marks are doubled first, then the field is wrapped in quotes if it holds a quote,
        /// comma, semicolon or line feed. Example: say "hi" becomes "say ""hi""", and 1;2 becomes
        /// "1;2". A null argument gives an empty string, and any other object goes through
        /// ToString.
        /// </summary>
        public static string EncodeCSVField(object fieldValue)
        {
            if (fieldValue == null) { return ""; }
                string str = fieldValue.ToString();
            str = str.Replace("\"", "\"\"");

            // The check runs after doubling, which cannot add or remove a quote, so every value
            // containing a quote gets wrapped.
            if (str.Contains("\"") || str.Contains(",") || str.Contains(DefaultCsvColumnSeparator) || str.Contains("\n"))
            {
                str = "\"" + str + "\"";
            }
            return str;
        }

        /// <summary>
        /// HTML-escapes a value for use inside a table cell: &lt;, &gt;, " and &amp; become
        /// entities, runs of spaces keep their width, and line breaks turn into spaces. Null gives
        /// an empty string. Example: a&lt;b &amp; c gives a&amp;lt;b &amp;amp; c.
        /// </summary>
        public static string EncodeHTMLField(string s)
        {
            if (s == null) { return ""; }
                // previousCharacter starts as NUL, so the first space of the string is always
                // written as a plain space.
                const char NoMatch = '\u0000';
            int length = s.Length;
            char previousCharacter = NoMatch;
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < length; i++)
            {
                char c = s[i];
                switch (c)
                {
                    case '<':
                        sb.Append("&lt;");
                        break;
                    case '>':
                        sb.Append("&gt;");
                        break;
                    case '"':
                        sb.Append("&quot;");
                        break;
                    case '&':
                        sb.Append("&amp;");
                        break;
                    // A run of spaces keeps its width: the first space stays plain and each one
                    // after it becomes &nbsp;. Example: three spaces give " &nbsp;&nbsp;".
                    case ' ':
                        if (previousCharacter == ' ')
                        {
                            sb.Append("&nbsp;");
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                    // Line breaks collapse to spaces, so a value stays on one line of the cell. A
                    // CR LF pair gives two spaces, and the second one is not turned into &nbsp;
                    // because previousCharacter is compared only with ' '.
                    case '\n':
                    case '\r':
                        sb.Append(' ');
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
                // The raw input character is remembered, not what was written, so a space that
                // follows an escaped character or a line break still stays a plain space.
                previousCharacter = c;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Creates or overwrites the file (append is false) and writes UTF-8. With Encoding.UTF8,
        /// StreamWriter also writes a byte order mark at the start.
        /// </summary>
        private static void WriteToFile(string fileName, string content)
        {
            using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                writer.Write(content);
            }
        }

        /// <summary>
        /// Asks for a target file and writes ExportView.GetCSV(items) to it. The dialog starts in
        /// the folder remembered in the shell settings, with the suggested name stripped of its
        /// extension. After a successful write, that setting moves to the chosen file's folder, so
        /// the next export opens where the last one was saved. Nothing is written if the dialog is
        /// not confirmed with OK.
        /// </summary>
        public static void ShowCSVExportDialog(string initialFilename, ExportView exportView, IEnumerable<IGridItem> items)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                // One filter entry, built from the localized caption: a caption X gives "X
                // (*.csv)|*.csv".
                dialog.Filter = String.Format("{0} (*{1})|*{1}", Strings.CSVFormat, CSVExtension);
                string initialFolder = Shell.ShellSettings.UserSaveFolder;
                string filename = FileHelper.GetFilename(initialFilename);
                dialog.InitialDirectory = initialFolder;
                dialog.FileName = Path.GetFileNameWithoutExtension(filename);
                dialog.AddExtension = true;
                dialog.Title = Strings.ExportToCSV;

                DialogResult result = dialog.ShowDialog(Shell.MainWindow);
                if (result == DialogResult.OK)
                {

                    int filterIndex = dialog.FilterIndex;
                    string requiredExtension = "";

                    // FilterIndex is 1-based, and with a single filter entry, index 1 is the CSV
                    // filter.
                    if (filterIndex == 1)
                    {
                        requiredExtension = CSVExtension;
                    }

                    string filePath = dialog.FileName;

                    // The .csv extension is forced when the chosen name has another extension or
                    // none, compared case-insensitively. Examples: report becomes report.csv,
                    // report.CSV is kept, and report.txt becomes report.txt.csv.
                    if ((!string.IsNullOrEmpty(requiredExtension)) &&
                        (string.Compare(Path.GetExtension(filePath), requiredExtension, StringComparison.InvariantCultureIgnoreCase) != 0))
                    {
                        if (filePath.EndsWith("."))
                        {
                            // TrimEnd removes every trailing dot, so both report. and report...
                            // become report before .csv is added.
                            filePath = filePath.TrimEnd('.');
                        }
                        filePath += requiredExtension;
                    }

                    try
                    {
                        WriteToFile(filePath, exportView.GetCSV(items));
                        // The remembered folder is updated only after the file has been written,
                        // so a failed save leaves it unchanged.
                        Shell.ShellSettings.UserSaveFolder = FileHelper.GetDirectoryName(filePath);
                    }
                    catch (Exception e)
                    {
                        // Exceptions that Util.IsFatalException flags are rethrown. Any other
                        // failure, such as an IOException or UnauthorizedAccessException from
                        // opening the file, is logged with the path and shown to the user, and the
                        // export ends there.
                        if (Util.IsFatalException(e))
                        {
                            throw;
                        }
                        Log.Error("Failed to export to CSV: " + filePath, e);
                        UserMessageBox.Show(string.Format(Strings.FileSaveFailed1, filePath), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
    }

    /// <summary>
    /// ExportView provides a view of data in a way that is convenient for exporting it to an external format.
    /// The current ViewModel and column set of the view represent the initial state of the ExportView.
    /// Based on that state, the ExportView allows changes in column visibility, and optionally
    /// custom header captions. Columns can be associated with formatters for rendering values;
    /// these formatters allow exports and presentation in views to be consistent.
    ///
    /// The ExportView has no Model of its own. Its rows are taken from the underlying ViewModel.
    /// </summary>
    public class ExportView
    {
        /// <summary>
        /// Source of rows, sort descriptions and display list. ExportView only reads from it.
        /// </summary>
        private readonly IGridViewModel _viewModel;

        /// <summary>
        /// Maps a group value, as text, to the column header texts that a group line in GetCSV
        /// writes even when the group's child cells in that column are empty.
        /// </summary>
        private readonly Dictionary<string, List<string>> _mandatoryVisibleColumnHeaders =
            new Dictionary<string, List<string>>();

        /// <summary>
        /// Snapshot of the grid's columns taken in the constructor. Grouped columns appear as their
        /// child columns, never as the grouped column itself.
        /// </summary>
        private List<ExportViewColumn> Columns { get; } = new List<ExportViewColumn>();

        /// <summary>
        /// Rebuilt on every access as the visible columns sorted by the grid's display order,
        /// returned read-only. The export methods read it once per call, so every row of one export
        /// uses the same column order.
        /// </summary>
        private IList<ExportViewColumn> VisibleColumnsByDisplayIndex
        {
            get
            {
                var list = new List<ExportViewColumn>();
                foreach (var column in Columns)
                {
                    if (column.Visible)
                    {
                        list.Add(column);
                    }
                }

                list.Sort(new ExportColumnComparer());

                return list.AsReadOnly();
            }
        }
                                              
        /// <summary>
        /// Holds only the view model. The public constructor fills the columns.
        /// </summary>
        private ExportView(IGridViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// retainCellFormatting decides whether each column starts with the grid column's formatter
        /// or with none. With none, values are exported through ToString.
        /// </summary>
        public ExportView(GridView gridView, bool retainCellFormatting)
            : this(gridView.ViewModel)
        {
            // Make a copy of the columns at the time so that modifications to this view do not
            // modify the grid view...
            foreach (var gridViewColumn in gridView.Columns)
            {
                // Grouped columns are flattened. Each child becomes its own export column, visible
                // only if the group is visible and the child holds data. This replaces the
                // visibility that the ExportViewColumn constructor chose.
                if (gridViewColumn is GridViewGroupedColumn)
                {
                    var groupedColumn = gridViewColumn as GridViewGroupedColumn;
                    foreach (var child in groupedColumn.Columns)
                    {
                        var exportColumn = new ExportViewColumn(child, retainCellFormatting);
                        exportColumn.Visible = groupedColumn.Visible && groupedColumn.DoesColumnContainData(child);
                        Columns.Add(exportColumn);
                    }
                }
                else
                {
                    Columns.Add(new ExportViewColumn(gridViewColumn, retainCellFormatting));
                }
            }
        }

        /// <summary>
        /// Linear search by grid column name. Returns the first match, or null if no column has
        /// that name.
        /// </summary>
        public ExportViewColumn GetColumnByName(string name)
        {
            foreach (ExportViewColumn column in Columns)
            {
                if (column.Name == name)
                {
                    return column;
                }
            }
            return null;
        }

        /// <summary>
        /// Callers can used named columns from the GridView to show or hide them
        /// </summary>
        public bool SetColumnVisibility(string name, bool visible)
        {
            // Returns false and changes nothing when no column has the name.
            var column = GetColumnByName(name);
            if (column != null)
            {
                column.Visible = visible;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Callers can use data source property names to show or hide columns. Presumably a single
        /// column is associated with a DataPropertyName
        /// </summary>
        public bool SetColumnVisibilityByDataPropertyName(string dataPropertyName, bool visible)
        {
            // Only the first column bound to that property is changed. Returns false if none
            // matches.
            var column = GetColumnByDataPropertyName(dataPropertyName);
            if (column != null)
            {
                column.Visible = visible;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Callers can used named columns from the GridView to set a formatter for it
        /// </summary>
        public bool SetColumnFormatter(string name, IGridItemPropertyFormatter formatter)
        {
            var column = GetColumnByName(name);
            if (column != null)
            {
                column.Formatter = formatter;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Callers can use data source property names to set the formatter for a column. Presumably a single
        /// column is associated with a DataPropertyName
        /// </summary>
        public bool SetColumnFormatterByDataPropertyName(string dataPropertyName, IGridItemPropertyFormatter formatter)
        {
            var column = GetColumnByDataPropertyName(dataPropertyName);
            if (column != null)
            {
                column.Formatter = formatter;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first column whose grid column binds to the property name, or null.
        /// GetFormattedGroupHeaderValue uses it to find the formatter for a group's property.
        /// </summary>
        private ExportViewColumn GetColumnByDataPropertyName(string dataPropertyName)
        {
            foreach (var column in Columns)
            {
                if (column.GridViewColumn.DataPropertyName == dataPropertyName)
                {
                    return column;
                }
            }

            return null;
        }

        /// <summary>
        /// Callers can just use this method to show all columns within the view
        /// </summary>
        public void ShowAllColumns()
        {
            // This also shows columns without a DataPropertyName, which the ExportViewColumn
            // constructor hides. Their cells export as empty unless a formatter produces a value
            // from the null it is given.
            foreach (var column in Columns)
            {
                column.Visible = true;
            }
        }

        /// <summary>
        /// Records that GetCSV group lines whose group value text equals groupName must write the
        /// header of the column whose header text is colName. Adding a pair that is already
        /// recorded does nothing.
        /// </summary>
        public void SetMandatoryVisibleColumnHeaders(string groupName, string colName)
        {
            if (!_mandatoryVisibleColumnHeaders.ContainsKey(groupName))
            {
                _mandatoryVisibleColumnHeaders.Add(groupName, new List<string>());
            }

            if (!_mandatoryVisibleColumnHeaders[groupName].Contains(colName))
            {
                _mandatoryVisibleColumnHeaders[groupName].Add(colName);
            }
        }

        /// <summary>
        /// With showHiddenRows set, every item from ViewModelHelper.GetAllItems is exported;
        /// otherwise only the displayed list is. The collapsed-group CSS class is added only when
        /// exporting the displayed list.
        /// </summary>
        public string GetHTMLTable(bool showHiddenRows)
        {
            List<IGridItem> items;
            if (showHiddenRows)
            {
                // Exporting everything, including the invisible rows:
                items = ViewModelHelper.GetAllItems(_viewModel);
            }
            else
            {
                items = _viewModel.DisplayList;
            }
            return GetHTMLTable(items, !showHiddenRows);
        }

        /// <summary>
        /// Writes a complete table: a header row of visible column captions, one row per row item,
        /// and one spanning row per group heading. Every value passes through EncodeHTMLField.
        /// Styling is expressed only as CSS class names, with no inline styles.
        /// </summary>
        public string GetHTMLTable(IEnumerable<IGridItem> itemsToDisplay, bool addCollapsedGroupsCSSClass)
        {
            var columns = VisibleColumnsByDisplayIndex;

            var sb = new StringBuilder();
            sb.Append("<table class=\"gridview_table\">\n");
            sb.Append("  <tr class=\"gridview_column_header\">\n");

            foreach (var column in columns)
            {
                string sort = "";

                // Only the primary sort description is marked, and only on the column bound to the
                // sorted property. A sort order other than ascending or descending leaves the
                // class empty.
                if (_viewModel.SortDescriptions != null && _viewModel.SortDescriptions.Count > 0
                    && _viewModel.SortDescriptions[0].PropertyName == column.GridViewColumn.DataPropertyName)
                {
                    switch (_viewModel.SortDescriptions[0].SortOrder)
                    {
                        case SortOrder.Ascending:
                            sort = "gridview_sort_asc";
                            break;
                        case SortOrder.Descending:
                            sort = "gridview_sort_desc";
                            break;
                    }
                }

                sb.Append("    <th class=\"" + sort + "\">");
                sb.Append(ExportUtils.EncodeHTMLField(column.HeaderText));
                sb.Append("</th>\n");
            }
            sb.Append("  </tr>\n");

            // Items that are neither row items nor group items produce no output.
            foreach (var item in itemsToDisplay)
            {
                var rowItem = item as IGridRowItem;
                var groupItem = item as IGridGroupItem;

                if (rowItem != null)
                {
                    string rowClass = "gridview_row";
                    // Row classes accumulate. Example: an alternating, highlighted row gets
                    // "gridview_row gridview_alternating_row gridview_highlighted_row".
                    if (rowItem.AlternationIndex > 0)
                    {
                        rowClass += " gridview_alternating_row";
                    }
                    if (rowItem.IsLinkedParentItem)
                    {
                        rowClass += " gridview_linked_parent_row";
                    }
                    if (rowItem.IsLinkedChildItem)
                    {
                        rowClass += " gridview_linked_child_row";
                    }
                    if (rowItem.IsHighlighted)
                    {
                        rowClass += " gridview_highlighted_row";
                    }

                    sb.Append("  <tr class=\"" + rowClass + "\">\n");
                    foreach (var column in columns)
                    {
                        string formattedValue = GetFormattedCellValue(rowItem, column);
                        string alignmentClass = MapHorizontalAlignmentToCSSClass(column.HorizontalAlignment);
                        sb.Append("    <td class=\"" + alignmentClass + "\">");
                        sb.Append(ExportUtils.EncodeHTMLField(formattedValue));
                        sb.Append("</td>\n");
                    }
                    sb.Append("  </tr>\n");
                }
                else if (groupItem != null)
                {
                    // Level 0 group items are skipped. Level n gives the class
                    // gridview_level_n_group_header (for example gridview_level_2_group_header)
                    // and a single cell spanning all visible columns.
                    if (groupItem.GroupInstanceValue.Level > 0)
                    {
                        string formattedValue = GetFormattedGroupHeaderValue(groupItem);
                        var numColumns = columns.Count;

                        string rowClass = "gridview_group_header";
                        rowClass += " gridview_level_" + (groupItem.GroupInstanceValue.Level) + "_group_header";
                        // Collapsed groups get the extra class only when
                        // addCollapsedGroupsCSSClass is also set.
                        if (groupItem.Collapsed & addCollapsedGroupsCSSClass)
                        {
                            rowClass += " gridview_collapsed_group_header";
                        }

                        sb.Append("  <tr class=\"" + rowClass + "\">\n");
                        sb.Append("    <td colspan=\"" + numColumns + "\">");
                        sb.Append(ExportUtils.EncodeHTMLField(formattedValue));
                        sb.Append("</td>\n");
                        sb.Append("  </tr>\n");
                    }
                }
            }

            sb.Append("</table>\n");

            return sb.ToString();
        }

        /// <summary>
        /// Unknown values fall back to the left class. ExportViewColumn sets its alignment to Left
        /// and its setter is private, so every cell gets gridview_horizontal_left.
        /// </summary>
        private static string MapHorizontalAlignmentToCSSClass(HorizontalAlignment alignment)
        {
            switch (alignment)
            {
                case HorizontalAlignment.Left:
                    return "gridview_horizontal_left";
                case HorizontalAlignment.Center:
                    return "gridview_horizontal_center";
                case HorizontalAlignment.Right:
                    return "gridview_horizontal_right";
                default:
                    return "gridview_horizontal_left";
            }
        }

        /// <summary>
        /// Reads the value through the row's indexer with the bound property name, then lets the
        /// formatter, if any, turn it into display text using the whole wrapped object. A column
        /// with no property name passes null to the formatter. The result is never null.
        /// </summary>
        private static string GetFormattedCellValue(IGridRowItem row, ExportViewColumn column)
        {
            object columnValue = null;
            if (!string.IsNullOrEmpty(column.GridViewColumn.DataPropertyName))
            {
                columnValue = row[column.GridViewColumn.DataPropertyName];
            }

            if (column.Formatter != null)
            {
                columnValue = column.Formatter.FormatValue(columnValue, row.WrappedObject);
            }
            string formattedValue = (columnValue != null) ? columnValue.ToString() : null;

            // prevent null reference exceptions in calles...
            if (formattedValue == null) { formattedValue = ""; }
            return formattedValue;
        }

        /// <summary>
        /// Used where the item is typed only as IGridItem. The value is read from the grid's own
        /// cell at the item's display-list index instead of from the item. Unlike the IGridRowItem
        /// overload, the formatter is skipped when the item wraps no object.
        /// </summary>
        private static string GetFormattedCellValue(IGridItem item, ExportViewColumn column)
        {
            object columnValue = null;
            
            if (!string.IsNullOrEmpty(column.GridViewColumn.DataPropertyName))
            {
                var row = column.GridViewColumn.DataGridViewColumn.DataGridView.Rows.SharedRow(item.DisplayListIndex);

                // When the rows are based on subsets of lists, the item.DisplayListIndex does not correspond to a row index,
                // and the SharedRow returns a negative value with getter set to null
                if (row.Index == -1)
                {
                    // Indexing Rows directly returns a real row, which in WinForms unshares that
                    // row.
                    row = column.GridViewColumn.DataGridViewColumn.DataGridView.Rows[item.DisplayListIndex];
                }

                // Count of items in SharedRow = count of columns in the grid, but if never scrolled, not all may be visible
                if (row.Cells.Count > column.GridViewColumn.DataGridViewColumn.Index)
                {
                    var cell = row.Cells[column.GridViewColumn.DataGridViewColumn.Index];
                    columnValue = cell.Value;
                }
            }

            if (column.Formatter != null && item.WrappedObject != null)
            {
                columnValue = column.Formatter.FormatValue(columnValue, item.WrappedObject);
            }
            string formattedValue = (columnValue != null) ? columnValue.ToString() : null;

            // prevent null reference exceptions in calles...
            if (formattedValue == null)
            {
                formattedValue = "";
            }
            return formattedValue;
        }

        /// <summary>
        /// A formatter on the column bound to the group's property wins. It is given null as the
        /// wrapped object, and Convert.ToString turns a null result into an empty string. Without
        /// one, a null or empty group value shows the group description's DisplayValueIfNull text;
        /// otherwise the value's ToString is used.
        /// </summary>
        private string GetFormattedGroupHeaderValue(IGridGroupItem group)
        {
            string strValue = "";
            var groupValue = group.GroupInstanceValue.Value;
            ExportViewColumn column = GetColumnByDataPropertyName(group.GroupInstanceValue.GroupDescription.PropertyName);
            if (column != null && column.Formatter != null)
            {
                return Convert.ToString(column.Formatter.FormatValue(groupValue, null));
            }

            if (groupValue == null || (groupValue.ToString() == string.Empty))
            {
                return group.GroupInstanceValue.GroupDescription.DisplayValueIfNull;
            }
            else
            {
                 return groupValue.ToString();
            }
        }

        /// <summary>
        /// Builds a CSV table: a header line of visible column captions, then one line per row
        /// item, and for each group heading above level 0 a line whose first field is the group
        /// value and whose other fields repeat captions of columns that group uses. itemsToDisplay
        /// is enumerated twice, so it must yield the same items both times.
        /// </summary>
        public string GetCSV<T>(IEnumerable<T> itemsToDisplay, string colSeparator = null) where T : IGridItem
        {
            var sb = new StringBuilder();
            // The separator is the argument when it is non-empty, otherwise the system list
            // separator from NativeMethods, otherwise the semicolon default.
            string columnSeparator = string.IsNullOrEmpty(colSeparator) ?
                NativeMethods.GetSystemListSeparator() : colSeparator;
            // If not found, use DefaultCsvColumnSeparator column separator
            if (string.IsNullOrEmpty(columnSeparator))
            {
                columnSeparator = ExportUtils.DefaultCsvColumnSeparator;
            }

            // Only the first group item decides. If its level is 0, the items count as root level,
            // and a sequence with no group item counts as root level too.
            bool itemsAtRootLevel = true;
            foreach (var item in itemsToDisplay)
            {
                var groupItem = item as IGridGroupItem;
                if (groupItem != null)
                {
                    itemsAtRootLevel = groupItem.GroupInstanceValue.Level == 0;
                    break;
                }
            }

            var columns = VisibleColumnsByDisplayIndex;

            for (int i = 0; i < columns.Count; i++)
            {
                var column = columns[i];

                // With non-root grouping, child columns get an empty caption in the header line,
                // but the separator is still written so the fields stay aligned. Example: columns
                // Name (top-level) and Qty (child) with ';' give the header line Name;.
                if (itemsAtRootLevel || column.GridViewColumn.ParentColumn == null)
                {
                    sb.Append(ExportUtils.EncodeCSVField(column.HeaderText));
                }

                if (i < columns.Count - 1)
                {
                    sb.Append(columnSeparator);
                }
            }
            sb.Append(Environment.NewLine);

            foreach (var item in itemsToDisplay)
            {
                var rowItem = item as IGridRowItem; 
                var groupItem = item as IGridGroupItem;

                if (rowItem != null)
                {
                    for (int i = 0; i < columns.Count; i++)
                    {
                        var column = columns[i];
                        sb.Append(ExportUtils.EncodeCSVField(GetFormattedCellValue(rowItem, column)));
                        if (i < columns.Count - 1)
                        {
                            sb.Append(columnSeparator);
                        }
                    }
                    sb.Append(Environment.NewLine);
                }
                else if (groupItem != null)
                {
                    if (groupItem.GroupInstanceValue.Level > 0)
                    {
                        // The group value takes the place of the first column, so the first
                        // column's caption is never repeated on a group line. Example: with three
                        // columns and ';', group East, the second column (Qty) holding values in
                        // the group and the third not, the line is East;Qty;.
                        var groupValue = GetFormattedGroupHeaderValue(groupItem);
                        sb.Append(ExportUtils.EncodeCSVField(groupValue));
                        sb.Append(columnSeparator);

                        // Start from 2nd column
                        for (int i = 1; i < columns.Count; i++)
                        {
                            var column = columns[i];
                            if (ContainsValuesInChildCells(groupItem, column) || ColumnHeaderMandatory(groupItem, column))
                            {
                                sb.Append(ExportUtils.EncodeCSVField(column.HeaderText));
                            }

                            if (i < columns.Count - 1)
                            {
                                sb.Append(columnSeparator);
                            }
                        }
                        sb.Append(Environment.NewLine);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Only child columns can qualify. Returns true when at least one visible child item of the
        /// group has a non-empty formatted value in the column.
        /// </summary>
        private static bool ContainsValuesInChildCells(IGridGroupItem group, ExportViewColumn column)
        {
            if (column.GridViewColumn.ParentColumn == null)
            {
                return false;
            }

            return group.ChildItems.Any(item => item.Visible && !string.IsNullOrEmpty(GetFormattedCellValue(item, column)));
        }

        /// <summary>
        /// Looks up the group value's ToString in the map filled by
        /// SetMandatoryVisibleColumnHeaders and matches on HeaderText, which is the custom caption
        /// when one is set. A null group value is never mandatory.
        /// </summary>
        private bool ColumnHeaderMandatory(IGridGroupItem group, ExportViewColumn column)
        {
            if (group.GroupInstanceValue.Value == null)
            {
                return false;
            }

            if (_mandatoryVisibleColumnHeaders.ContainsKey(group.GroupInstanceValue.Value.ToString()) &&
                    _mandatoryVisibleColumnHeaders[group.GroupInstanceValue.Value.ToString()].Contains(column.HeaderText))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Orders by the grid's DisplayIndex, then by the DataGridViewColumn index, so columns with
        /// equal display indexes still come out in a fixed order.
        /// </summary>
        private class ExportColumnComparer : IComparer<ExportViewColumn>
        {
            public int Compare(ExportViewColumn x, ExportViewColumn y)
            {
                var comparison = x.GridViewColumn.DisplayIndex.CompareTo(y.GridViewColumn.DisplayIndex);
                if (comparison == 0)
                {
                    // equal display indexes fall back to the underlying column index
                    comparison = x.GridViewColumn.DataGridViewColumn.Index.CompareTo(y.GridViewColumn.DataGridViewColumn.Index);
                }

                return comparison;
            }
        }
    }

    /// <summary>
    /// Export settings for one grid column: visibility, an optional custom caption and a formatter,
    /// kept apart from the grid column, which is only read. A column without a DataPropertyName
    /// starts hidden because no value can be read for it by property; any other column starts with
    /// the grid column's visibility. The formatter is copied only when retainCellFormatting is set.
    /// </summary>
    [DebuggerDisplay("HeaderText='{HeaderText}', Visible={Visible}")]
    public class ExportViewColumn
    {
        public ExportViewColumn(GridViewColumn gridViewColumn, bool retainCellFormatting)
        {
            GridViewColumn = gridViewColumn;
            if (string.IsNullOrEmpty(GridViewColumn.DataPropertyName))
            {
                Visible = false;
            }
            else
            {
                Visible = gridViewColumn.Visible;
            }
            HorizontalAlignment = HorizontalAlignment.Left;
            if (retainCellFormatting)
            {
                Formatter = gridViewColumn.Formatter;
            }
        }

        public string Name
        {
            get { return GridViewColumn.Name; }
        }

        public string HeaderText
        {
            // A non-empty CustomHeaderText wins. A null or empty one falls back to the grid
            // column's caption.
            get
            {
                if (!string.IsNullOrEmpty(CustomHeaderText))
                {
                    return CustomHeaderText;
                }
                return GridViewColumn.HeaderText;
            }
        }

        public string CustomHeaderText { get; set; }

        public GridViewColumn GridViewColumn { get; }

        public bool Visible { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; private set; }

        public IGridItemPropertyFormatter Formatter { get; set; }
    }
}
