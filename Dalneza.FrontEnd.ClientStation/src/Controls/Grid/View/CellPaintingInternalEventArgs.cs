using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Raised by GridUtils.CellPaint before a cell paints itself. A handler (a theme, the item
    /// highlighter) may adjust the style, paint the background itself and let the cell paint the
    /// rest through Paint; Handled then skips the cell's own painting.
    /// </summary>
    public class CellPaintingInternalEventArgs : HandledEventArgs
    {
        private readonly CellPaintMethodArgs _args;
        private readonly IPaintableCell _paintableCell;

        internal CellPaintingInternalEventArgs(CellPaintMethodArgs args, int columnIndex, IPaintableCell paintableCell, GridViewStyle style, IGridItem gridItem)
        {
            _args = args;
            _paintableCell = paintableCell;
            ColumnIndex = columnIndex;
            Style = style;
            GridItem = gridItem;
        }

        public int ColumnIndex { get; private set; }

        public int RowIndex
        {
            get { return _args.RowIndex; }
        }

        public IGridItem GridItem { get; private set; }

        public GridViewStyle Style { get; private set; }

        public DataGridViewCellStyle DGVCellStyle
        {
            get { return _args.DgvCellStyle; }
        }

        public Graphics Graphics
        {
            get { return _args.Graphics; }
        }

        public Rectangle CellBounds
        {
            get { return _args.CellBounds; }
        }

        public object FormattedValue
        {
            get { return _args.FormattedValue; }
        }

        public DataGridViewPaintParts PaintParts
        {
            get { return _args.PaintParts; }
        }

        /// <summary>
        /// Lets the cell paint the given parts with the current arguments.
        /// </summary>
        public void Paint(DataGridViewPaintParts paintParts)
        {
            CellPaintMethodArgs args = (CellPaintMethodArgs)_args.Clone();
            args.PaintParts = paintParts;
            _paintableCell.PaintInternal(args);
        }
    }
}
