using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Raised before a cell enters edit mode; setting Cancel keeps the cell out of edit mode.
    /// </summary>
    public class CellBeginEditEventArgs : CellEventArgs
    {
        internal CellBeginEditEventArgs(GridView gridView, DataGridViewCellCancelEventArgs e, DataGridView dataGridView)
            : base(gridView, e.ColumnIndex, e.RowIndex, dataGridView)
        {
            Cancel = e.Cancel;
        }

        public bool Cancel { get; set; }
    }
}
