/*
 * Wraps DataGridViewRowPrePaintEventArgs directly and adds the caller's row item and cell bounds;
 * unlike the post-paint wrapper it needs no adapter and also exposes PaintParts. Handled comes
 * from HandledEventArgs and is kept on this object, not forwarded to the wrapped args' own
 * Handled.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class RowPrePaintEventArgs : HandledEventArgs
    {
        /// <summary>
        /// Held by reference, so setters and painting calls act on the grid's own args.
        /// </summary>
        private DataGridViewRowPrePaintEventArgs _dgvEventArgs;
        private IGridItem _rowItem;
        private Rectangle _rowCellsBounds;

        internal RowPrePaintEventArgs(DataGridViewRowPrePaintEventArgs dgvEventArgs, IGridItem rowItem, Rectangle rowCellsBounds)
        {
            _dgvEventArgs = dgvEventArgs;
            _rowItem = rowItem;
            _rowCellsBounds = rowCellsBounds;
        }

        public Rectangle RowCellsBounds
        {
            get { return _rowCellsBounds; }
        }

        public IGridItem RowItem
        {
            get { return _rowItem; }
        }

        /// <summary>
        /// The setter writes through to the wrapped args and changes the clip region the grid uses.
        /// </summary>
        public Rectangle ClipBounds
        {
            get { return _dgvEventArgs.ClipBounds; }
            set { _dgvEventArgs.ClipBounds = value; }
        }

        public String ErrorText
        {
            get { return _dgvEventArgs.ErrorText; }
        }

        public Graphics Graphics
        {
            get { return _dgvEventArgs.Graphics; }
        }

        public DataGridViewCellStyle InheritedRowStyle
        {
            get { return _dgvEventArgs.InheritedRowStyle; }
        }

        public Boolean IsFirstDisplayedRow
        {
            get { return _dgvEventArgs.IsFirstDisplayedRow; }
        }

        public Boolean IsLastVisibleRow
        {
            get { return _dgvEventArgs.IsLastVisibleRow; }
        }

        /// <summary>
        /// Writes go to the wrapped args, so removing a flag here, such as Focus, changes what the
        /// grid paints for this row afterwards.
        /// </summary>
        public DataGridViewPaintParts PaintParts
        {
            get { return _dgvEventArgs.PaintParts; }
            set { _dgvEventArgs.PaintParts = value; }
        }

        public Rectangle RowBounds
        {
            get { return _dgvEventArgs.RowBounds; }
        }

        /// <summary>
        /// Index into the grid's rows from the wrapped args; it is not derived from RowItem.
        /// </summary>
        public Int32 RowIndex
        {
            get { return _dgvEventArgs.RowIndex; }
        }

        public DataGridViewElementStates State
        {
            get { return _dgvEventArgs.State; }
        }

        /// <summary>
        /// Painting calls draw immediately with the wrapped args' Graphics, before the grid paints
        /// the row.
        /// </summary>
        public void DrawFocus(Rectangle bounds, Boolean cellsPaintSelectionBackground)
        {
            _dgvEventArgs.DrawFocus(bounds, cellsPaintSelectionBackground);
        }

        public void PaintCells(Rectangle clipBounds, DataGridViewPaintParts paintParts)
        {
            _dgvEventArgs.PaintCells(clipBounds, paintParts);
        }

        public void PaintCellsBackground(Rectangle clipBounds, Boolean cellsPaintSelectionBackground)
        {
            _dgvEventArgs.PaintCellsBackground(clipBounds, cellsPaintSelectionBackground);
        }

        public void PaintCellsContent(Rectangle clipBounds)
        {
            _dgvEventArgs.PaintCellsContent(clipBounds);
        }

        public void PaintHeader(Boolean paintSelectionBackground)
        {
            _dgvEventArgs.PaintHeader(paintSelectionBackground);
        }

        /// <summary>
        /// Overload of PaintHeader that takes explicit paint parts instead of a
        /// selection-background flag.
        /// </summary>
        public void PaintHeader(DataGridViewPaintParts paintParts)
        {
            _dgvEventArgs.PaintHeader(paintParts);
        }


    }
}
