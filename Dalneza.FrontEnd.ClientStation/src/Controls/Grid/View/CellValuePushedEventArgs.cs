using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Carries a value the user committed to a cell. A handler that stores the value itself sets
    /// Handled, so the grid does not write it to the row.
    /// </summary>
    public class CellValuePushedEventArgs : CellEventArgs
    {
        internal CellValuePushedEventArgs(GridView gridView, DataGridViewCellValueEventArgs e, DataGridView dataGridView)
            : base(gridView, e.ColumnIndex, e.RowIndex, dataGridView)
        {
            Value = e.Value;
        }

        public object Value { get; private set; }

        public bool Handled { get; set; }
    }
}
