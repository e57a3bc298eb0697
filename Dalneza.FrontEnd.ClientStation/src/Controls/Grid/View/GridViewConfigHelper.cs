using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// helper class for defining grid view columns
    /// </summary>
    public static class GridViewConfigHelper
    {
        /// <summary>
        /// create a column that renders an image
        /// </summary>
        /// <param name="field">which field should use</param>
        /// <param name="properties">the properties of the column</param>
        /// <param name="formatter">a value formatter for the column</param>
        /// <returns></returns>
        public static GridViewImageColumn CreateImageColumn(object field, ColumnSetting properties, IGridItemPropertyFormatter formatter)
        {
            // Image column with no tooltip formatter.
            return CreateImageColumn(field, properties, formatter, null);
        }

        /// <summary>
        /// create  column render a formatter value
        /// </summary>
        /// <param name="headerText">which field should use</param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static GridViewPriceColumn CreatePriceColumn(string headerText, object field)
        {
            return CreatePriceColumn(headerText, field, null);
        }

        /// <summary>
        /// create a column that render formatter value
        /// </summary>
        /// <param name="headerText">which field should use</param>
        /// <param name="field"></param>
        /// <param name="formatter"></param>
        /// <returns></returns>
        public static GridViewPriceColumn CreatePriceColumn(string headerText, object field, IGridItemPropertyFormatter formatter)
        {
            // Price columns cannot be chosen for grouping; Name and DataPropertyName both come
            // from field.ToString(), so the field must render its bound property name.
            return new GridViewPriceColumn
            {
                HeaderText = headerText,
                Name = field.ToString(),
                AppearsInGroupSelector = false,
                DataPropertyName = field.ToString(),
                Formatter = formatter
            };
        }

        /// <summary>
        /// create a image column with a tooltip formatter
        /// </summary>
        /// <param name="field"></param>
        /// <param name="properties"></param>
        /// <param name="format"></param>
        /// <param name="tooltip"></param>
        /// <returns></returns>
        public static GridViewImageColumn CreateImageColumn(object field, ColumnSetting properties = ColumnSetting.None, IGridItemPropertyFormatter format = null, IGridItemPropertyFormatter tooltip = null)
        {
            // Narrow fixed-width icon column without header text; sorting is only programmatic and
            // shows no glyph.
            var column = new GridViewImageColumn
            {
                Name = field.ToString(),
                HeaderText = "",
                SortMode = GridViewColumnSortMode.ProgrammaticNoGlyph,
                Width = 20,
                IsAutoSized = false,
                Formatter = format,
                TooltipTextFormatter = tooltip,
                DataPropertyName = field.ToString(),
                AppearsInColumnSelector = (properties & ColumnSetting.HiddenInColumnSelector) != ColumnSetting.HiddenInColumnSelector, // do not appear in column selector
                AppearsInGroupSelector = (properties & ColumnSetting.HiddenInGroupSelector) != ColumnSetting.HiddenInGroupSelector // allow to group by this column
            };

            // Set after construction because CellStyle is used as the column already has it.
            column.CellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            return column;
        }

        /// <summary>
        /// create general column without tooltip formatter
        /// </summary>
        /// <param name="headerText"></param>
        /// <param name="field"></param>
        /// <param name="properties"></param>
        /// <param name="formatter"></param>
        /// <returns></returns>
        public static GridViewColumn CreateColumn(string headerText, object field, ColumnSetting properties, IGridItemPropertyFormatter formatter)
        {
            return CreateColumn(headerText, field, properties, formatter, null);
        }

        /// <summary>
        /// create general column
        /// </summary>
        /// <param name="headerText"></param>
        /// <param name="field"></param>
        /// <param name="properties"></param>
        /// <param name="formatter"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static GridViewColumn CreateColumn(string headerText, object field, ColumnSetting properties, IGridItemPropertyFormatter formatter, int width)
        {
            // The width passed here replaces the one the column got in the general overload.
            var col = CreateColumn(headerText, field, properties, formatter, null);
            col.Width = width;
            return col;
        }

        /// <summary>
        /// create general column
        /// </summary>
        /// <param name="headerText"></param>
        /// <param name="field"></param>
        /// <param name="properties"></param>
        /// <returns></returns>
        public static GridViewColumn CreateColumn(string headerText, object field, ColumnSetting properties)
        {
            return CreateColumn(headerText, field, properties, null, null);
        }

        /// <summary>
        /// create column just has header and data binding
        /// </summary>
        /// <param name="headerText"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static GridViewColumn CreateColumn(string headerText, object field)
        {
            return CreateColumn(headerText, field, ColumnSetting.None, null, null);
        }

        /// <summary>
        /// create column with formatter for tooltip
        /// </summary>
        /// <param name="headerText"></param>
        /// <param name="field"></param>
        /// <param name="properties"></param>
        /// <param name="format"></param>
        /// <param name="tooltip"></param>
        /// <returns></returns>
        public static GridViewColumn CreateColumn(string headerText, object field, ColumnSetting properties = ColumnSetting.None, IGridItemPropertyFormatter format = null, IGridItemPropertyFormatter tooltip = null)
        {
            // Bi-state automatic sorting is the default; if both tri-state and programmatic flags
            // are given, tri-state wins because it is tested first.
            GridViewColumnSortMode sortMode = GridViewColumnSortMode.AutomaticBiState;


            if ((properties & ColumnSetting.SortModeAutomaticTriState) == ColumnSetting.SortModeAutomaticTriState)
                sortMode = GridViewColumnSortMode.AutomaticTriState;
            else if ((properties & ColumnSetting.SortModeProgrammaticNoGlyph) == ColumnSetting.SortModeProgrammaticNoGlyph)
                sortMode = GridViewColumnSortMode.ProgrammaticNoGlyph;


            // Text columns are always read-only; visibility, alignment, auto-sizing,
            // formatted-value sorting and first-click sort direction all come from the properties
            // flags.
            var column = new GridViewTextBoxColumn
            {
                Name = field.ToString(),
                HeaderText = headerText,
                ReadOnly = true,
                InitialSortOrder = (properties & ColumnSetting.InitialSortDesc) != ColumnSetting.InitialSortDesc ? SortOrder.Ascending : SortOrder.Descending, // this affects the order of sorting when the user first clickes on a column. 
                SortMode = sortMode,
                DataPropertyName = field.ToString(),
                Formatter = format,
                TooltipTextFormatter = tooltip,
                AppearsInColumnSelector = (properties & ColumnSetting.HiddenInColumnSelector) != ColumnSetting.HiddenInColumnSelector, // do not appear in column selector
                AppearsInGroupSelector = (properties & ColumnSetting.HiddenInGroupSelector) != ColumnSetting.HiddenInGroupSelector, // allow to group by this column
                Visible = (properties & ColumnSetting.NotVisible) != ColumnSetting.NotVisible,
                CellStyle = new GridViewCellStyle
                {
                    Alignment = (properties & ColumnSetting.RightAligned) == ColumnSetting.RightAligned ? DataGridViewContentAlignment.MiddleRight : (properties & ColumnSetting.CenterAligned) != 0 ? DataGridViewContentAlignment.MiddleCenter : DataGridViewContentAlignment.MiddleLeft
                },
                SortFormattedValues = (properties & ColumnSetting.SortFormattedValues) == ColumnSetting.SortFormattedValues,
                IsAutoSized = (properties & ColumnSetting.NoAutoSizing) != ColumnSetting.NoAutoSizing
            };

            // The header follows the cell alignment; the test here is on any bit of RightAligned
            // rather than the full mask used for the cells, which is the same result only if that
            // flag is a single bit.
            if ((properties & ColumnSetting.RightAligned) > 0)
                column.HeaderStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            else
                column.HeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            return column;
        }
    }
}
