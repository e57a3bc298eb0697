using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// A mouse event on a cell. Location is relative to the cell's top left corner.
    /// </summary>
    public class CellMouseEventArgs : CellEventArgs
    {
        internal CellMouseEventArgs(GridView gridView, DataGridViewCellMouseEventArgs e, DataGridView dataGridView)
            : base(gridView, e.ColumnIndex, e.RowIndex, dataGridView)
        {
            Location = e.Location;
            Button = e.Button;
        }

        public Point Location { get; private set; }

        public MouseButtons Button { get; private set; }
    }
}
