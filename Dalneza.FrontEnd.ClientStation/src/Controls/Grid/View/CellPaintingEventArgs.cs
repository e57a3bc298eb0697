/*
 * Wraps the DataGridView's painting arguments for one cell and adds the grid item, column name and
 * computed style. RowIndex, CellBounds, Handled and Paint read or act on the wrapped arguments
 * directly, so a handler's choices reach the DataGridView's own painting of the cell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Raised before a content cell is painted. A handler may paint parts of the cell itself
    /// through Paint and set Handled, so the grid paints nothing more.
    /// </summary>
    public class CellPaintingEventArgs : EventArgs
    {
        private readonly DataGridViewCellPaintingEventArgs _dgvArgs;

        internal CellPaintingEventArgs(DataGridViewCellPaintingEventArgs dgvArgs, DataGridView dataGridView, GridViewCellStyle cellStyle, IGridItem gridItem)
        {
            _dgvArgs = dgvArgs;
            CellStyle = cellStyle;
            GridItem = gridItem;
            // The row header column has index -1; ColumnName then stays null.
            if (dgvArgs.ColumnIndex > -1)
            {
                ColumnName = dataGridView.Columns[dgvArgs.ColumnIndex].Name;
            }
        }

        public IGridItem GridItem { get; private set; }

        public string ColumnName { get; private set; }

        public GridViewCellStyle CellStyle { get; private set; }

        public int RowIndex
        {
            get { return _dgvArgs.RowIndex; }
        }

        public Rectangle CellBounds
        {
            get { return _dgvArgs.CellBounds; }
        }

        public bool Handled
        {
            get { return _dgvArgs.Handled; }
            // Writes through to the wrapped arguments; with true the DataGridView skips its
            // default painting of this cell.
            set { _dgvArgs.Handled = value; }
        }

        public void Paint(Rectangle clipBounds, DataGridViewPaintParts paintParts)
        {
            _dgvArgs.Paint(clipBounds, paintParts);
        }
    }
}
