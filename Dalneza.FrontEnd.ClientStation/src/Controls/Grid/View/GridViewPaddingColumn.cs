/*
 * Adds a read-only, unsortable column that fills the horizontal space right of the grid's other
 * columns and hides itself when that space is too small. The constructor hooks grid events. Adding
 * or removing columns pins it to the last display index, while painting, resizing and width
 * changes recompute its width. Its own Width and Visible changes are wrapped in a suppression flag
 * so the events they raise don't start another recalculation. Its cells paint with grid styling
 * but never show a value.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GridViewPaddingColumn : GridViewColumn
    {
        public const string SColumnName = "Padding";
        /// <summary>
        /// Subtracted twice from the available width, once for each side of the grid.
        /// </summary>
        internal static readonly int DgvBorderWidth;

        public GridViewPaddingColumn(GridView gridView) : base(new DGVPaddingColumn())
        {
            Name = SColumnName;
            this.HeaderText = "";

            ReadOnly = true;
            MinimumWidth = 2;

            // No sorting
            SortMode = GridViewColumnSortMode.ProgrammaticNoGlyph;

            IsAutoSized = false;
            AppearsInColumnSelector = false;
            AppearsInGroupSelector = false;

            _gridView = gridView;
            _dataGridView = gridView.DataGridView;
            _dataGridView.ColumnAdded += DataGridView_ColumnsChanged;
            _dataGridView.ColumnRemoved += DataGridView_ColumnsChanged;
            _dataGridView.Paint += DataGridView_Paint;
            _dataGridView.SizeChanged += DataGridView_SizeChanged;
            _dataGridView.ColumnWidthChanged += DataGridView_ColumnWidthChanged;
            RecalculateColumnWidth();
        }

        private void DataGridView_Paint(object sender, PaintEventArgs e)
        {
            if (_suppressDGVEventHandling)
            {
                return;
            }

            RecalculateColumnWidth();
        }

        private void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (_suppressDGVEventHandling)
            {
                return;
            }

            // Width changes of Fill-mode columns start no recalculation here; the Paint handler
            // still recalculates on the next paint.
            if (e.Column.AutoSizeMode != DataGridViewAutoSizeColumnMode.Fill)
            {
                RecalculateColumnWidth();
            }
        }

        private void DataGridView_SizeChanged(object sender, EventArgs e)
        {
            if (_suppressDGVEventHandling)
            {
                return;
            }

            RecalculateColumnWidth();
        }

        private void DataGridView_ColumnsChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // The count includes this column, so with 6 columns it is pinned at display index 5,
            // the last one.
            FixedDisplayIndex = _dataGridView.Columns.Count - 1;
        }


        private void RecalculateColumnWidth()
        {
            _suppressDGVEventHandling = false;
            if (_gridView.PaddingColumnVisible)
            {
                // Summed from the columns: Mono's GetColumnsWidth leaves out columns shown after being hidden.
                int width = _dataGridView.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Sum(c => c.Width);
                // The sum includes this column's own width when it is visible, so that width is
                // taken back out to leave only the other columns.
                width -= Width; // The other columns size has already been recalculated
                // Example: a display width of 800, 600 pixels of other columns and a
                // DgvBorderWidth of 0 give 800 - 600 - 1 = 199.
                width = _dataGridView.DisplayRectangle.Width - width - 1 - DgvBorderWidth*2; //the -1 needed for border
                if (!Visible)
                {
                    // While hidden, the computed width is 2 pixels smaller.
                    width -= 2;
                }
                // Below MinimumWidth (2) the column is hidden at zero width instead of being
                // squeezed.
                if (width < MinimumWidth)
                {
                    if (Visible)
                    {
                        _suppressDGVEventHandling = true;
                        Width = 0;
                        Visible = false;
                        _suppressDGVEventHandling = false;
                    }
                }
                else if (width != Width || !Visible)
                {
                    // Only assigned when the width differs or the column is hidden, and under the
                    // flag, so handlers reached during these assignments return early.
                    _suppressDGVEventHandling = true;
                    Width = width;
                    Visible = true;
                    _suppressDGVEventHandling = false;
                }
            }
            else
            {
                // When the grid turns padding off, the column is only hidden and its width stays
                // as it was.
                Visible = false;
            }
        }

        public override CellDragMode GetCellDragMode(int rowIndex)
        {
            // Dragging is allowed from every padding cell, whatever the row.
            return CellDragMode.Always;
        }

        private class DGVPaddingColumn : DataGridViewColumn
        {
            protected internal DGVPaddingColumn() : base(new DGVPaddingCell())
            {
            }
        }

        private class DGVPaddingCell : DataGridViewTextBoxCell, IPaintableCell
        {
            /// <summary>
            /// The cell is passed both as the cell and as its IPaintableCell implementation.
            /// </summary>
            protected override sealed void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle dgvCellStyle, DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle, DataGridViewPaintParts paintParts)
            {
                GridUtils.CellPaint(graphics, clipBounds, cellBounds, rowIndex, cellState, value,
                    formattedValue, errorText, dgvCellStyle, dgvAdvancedBorderStyle,
                    paintParts, this, this /*cancel base cell banding - the border style is already set up*/,
                    checkSpanning: true);
            }

            public object GetClipboardContentForCellInternal(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow,
                bool inLastRow, string format)
            {
                return GetClipboardContent(rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }

            public System.Drawing.Size GetPreferredSizeInternal(System.Drawing.Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex,
                System.Drawing.Size constraintSize)
            {
                return GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
            }
            
            public virtual void PaintInternal(CellPaintMethodArgs args)
            {
                GridViewCellStyle gridViewCellStyle = args.DgvCellStyle.Tag as GridViewCellStyle;
                args.DgvAdvancedBorderStyle = GridUtils.GetDGVBorderStyle(gridViewCellStyle, args.DgvAdvancedBorderStyle);

                // The value and formatted value are replaced by empty strings, so no content text
                // is drawn, and borders follow the GridViewCellStyle held in the cell style's Tag.
                base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState, "", "", args.ErrorText,
                    args.DgvCellStyle, args.DgvAdvancedBorderStyle, args.PaintParts);
            }

            public override DataGridViewCellStyle GetInheritedStyle(DataGridViewCellStyle inheritedCellStyle, int rowIndex, bool includeColors)
            {
                // Get base style
                DataGridViewCellStyle style = base.GetInheritedStyle(inheritedCellStyle, rowIndex, includeColors);
                // The base inherited style is adjusted by GridUtils.GetInheritedStyle for this row
                // and column.
                return GridUtils.GetInheritedStyle(style, rowIndex, this.DataGridView, this.ColumnIndex);
            }
        }

        #region Fields

        private DataGridView _dataGridView;
        private GridView _gridView;
        /// <summary>
        /// Starts true; the first RecalculateColumnWidth call, made by the constructor, clears it.
        /// </summary>
        private bool _suppressDGVEventHandling = true;

        #endregion
    }
}
