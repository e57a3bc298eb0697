using System;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Names the cell an event is about: its column name, its row in the display list and the grid
    /// item shown in that row. Header rows (-1) carry no grid item.
    /// </summary>
    public class CellEventArgs : EventArgs
    {
        public CellEventArgs()
        {
        }

        internal CellEventArgs(GridView gridView, DataGridViewCellEventArgs e, DataGridView dataGridView)
            : this(gridView, e.ColumnIndex, e.RowIndex, dataGridView)
        {
        }

        internal CellEventArgs(GridView gridView, int columnIndex, int rowIndex, DataGridView dataGridView)
        {
            RowIndex = rowIndex;
            if (columnIndex > -1 && columnIndex < dataGridView.Columns.Count)
            {
                ColumnName = dataGridView.Columns[columnIndex].Name;
            }
            if (gridView.ViewModel != null && rowIndex > -1 && rowIndex < gridView.ViewModel.DisplayList.Count)
            {
                GridItem = gridView.ViewModel.DisplayList[rowIndex];
            }
        }

        public string ColumnName { get; set; }

        public IGridItem GridItem { get; set; }

        public int RowIndex { get; set; }
    }
}
