/*
 * Wraps a DataGridView hit test with the grid's own view of the hit. The constructor resolves,
 * once, the view-model item shown in the hit row, that row's height and the GridViewColumn for the
 * hit column. The properties then answer from those values, the raw hit test and the client point.
 * Cell geometry is read back from the DataGridView on demand. PositionWithinCell and
 * GetCellContentBounds both use cell-relative coordinates, so IsInCellContentBounds can compare
 * them directly.
 */
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GridViewHitTestInfo
    {
        private DataGridView.HitTestInfo _dgvHitTestInfo;
        private DataGridView _dataGridView;
        private IGridItem _gridItem;
        private GridViewColumn _gridViewColumn;
        private int _rowHeight;
        private Point _clientPoint;

        internal GridViewHitTestInfo(GridView gridView, DataGridView dataGridView, Point clientPoint,
            DataGridView.HitTestInfo dgvHitTestInfo)
        {
            _dataGridView = dataGridView;
            _dgvHitTestInfo = dgvHitTestInfo;
            _clientPoint = clientPoint;

            // A row outside the view model's display list, and the -1 of a header or empty-area
            // hit, leaves GridItem null.
            if (dgvHitTestInfo.RowIndex > -1 && dgvHitTestInfo.RowIndex < gridView.ViewModel.DisplayList.Count)
                _gridItem = gridView.ViewModel.DisplayList[dgvHitTestInfo.RowIndex];
            if (dgvHitTestInfo.RowIndex > -1 && dgvHitTestInfo.RowIndex < dataGridView.Rows.Count)
            {
                // SharedRow reads the height without unsharing the row. An out-of-range row leaves
                // RowHeight at 0, which makes both half-of-row tests below false.
                _rowHeight = dataGridView.Rows.SharedRow(dgvHitTestInfo.RowIndex).Height;
            }
            _gridViewColumn = gridView.GetColumnByDGVColumnIndex(dgvHitTestInfo.ColumnIndex);
        }

        internal DataGridView.HitTestInfo DataGridViewHitTestInfo
        {
            get { return _dgvHitTestInfo; }
        }
        public int RowIndex
        {
            get { return _dgvHitTestInfo.RowIndex; }
        }
        public int RowY
        {
            get { return _dgvHitTestInfo.RowY; }
        }
        public int RowHeight
        {
            get { return _rowHeight; }
        }
        public Point PositionWithinCell
        {
            // Offset from the cell's top-left corner, taken from the cell's bounds (Mono's hit test
            // gives the point itself as ColumnX and RowY). Example: client point (130, 62) in a cell
            // at (100, 40) gives (30, 22). Empty for anything that is not a cell.
            get { return Type == GridViewHitTestType.Cell ? _clientPoint - (Size)GetCellDisplayRectangle(false).Location : Point.Empty; }
        }
        public bool InTopHalfOfRow
        {
            // The middle pixel counts as the top half. Example: RowY 40 and RowHeight 25 give 40 +
            // 12 = 52, so Y 52 is in the top half and Y 53 is in the bottom half.
            get { return RowIndex > -1 && RowHeight > 0 && _clientPoint.Y <= RowY + (RowHeight / 2); }
        }
        public bool InBottomHalfOfRow
        {
            get { return RowIndex > -1 && RowHeight > 0 && _clientPoint.Y > RowY + (RowHeight / 2); }
        }
        public IGridItem GridItem
        {
            get { return _gridItem; }
        }
        public GridViewColumn Column
        {
            get { return _gridViewColumn; }
        }
        public int ColumnX
        {
            get { return _dgvHitTestInfo.ColumnX; }
        }
        /// <summary>
        /// Returns the hit cell's rectangle in client coordinates. With cutOverflow false it is the
        /// whole cell, even where the grid's edge clips it.
        /// </summary>
        public Rectangle GetCellDisplayRectangle(bool cutOverflow)
        {
            return _dataGridView.GetCellDisplayRectangle(_dgvHitTestInfo.ColumnIndex, _dgvHitTestInfo.RowIndex, cutOverflow);
        }
        public Rectangle GetCellContentBounds()
        {
            if (Type == GridViewHitTestType.Cell)
            {
                DataGridViewCell dgvCell = _dataGridView.Rows[_dgvHitTestInfo.RowIndex].Cells[_dgvHitTestInfo.ColumnIndex];
                if (dgvCell != null)
                {
                    try
                    {
                        // The public DataGridViewCell.GetContentBounds calls the cell's protected
                        // override, which for the image and link cells returns bounds relative to
                        // the cell. Any exception thrown there leads to Rectangle.Empty below.
                        return dgvCell.GetContentBounds(_dgvHitTestInfo.RowIndex);
                    }
                    catch (System.Exception)
                    {
                        
                    }
                   
                }
            }
            return Rectangle.Empty;
        }
        public bool IsInCellContentBounds()
        {
            // For a non-cell hit both sides are empty, and an empty rectangle contains no point,
            // so the result is false.
            return GetCellContentBounds().Contains(PositionWithinCell);
        }
        public GridViewHitTestType Type
        {
            get
            {
                // Only Cell and ColumnHeader keep their meaning. Scroll bars and every other
                // DataGridView hit type, such as row headers, report None.
                switch (_dgvHitTestInfo.Type)
                {
                    case DataGridViewHitTestType.None:
                        return GridViewHitTestType.None;
                    case DataGridViewHitTestType.Cell:
                        return GridViewHitTestType.Cell;
                    case DataGridViewHitTestType.ColumnHeader:
                        return GridViewHitTestType.ColumnHeader;
                    case DataGridViewHitTestType.HorizontalScrollBar:
                        return GridViewHitTestType.None;
                    case DataGridViewHitTestType.VerticalScrollBar:
                        return GridViewHitTestType.None;
                }
                return GridViewHitTestType.None;
            }
        }
    }
}
