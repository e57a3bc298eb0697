/*
 * Puts either a DataGridViewRowPostPaintEventArgs or a DataGridViewRowPrePaintEventArgs behind one
 * API, so row painting code written against it can run from either DataGridView paint event. The
 * constructor chosen picks a private adapter for that args type; each public property and method
 * then forwards to the adapter, which forwards to the wrapped args. The row item and cell bounds
 * are stored on this object rather than taken from the adapter. PaintParts is absent from the
 * shared surface because post-paint args have no such property.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class RowPostPaintEventArgs
        : EventArgs
    {
        /// <summary>
        /// Assigned once by whichever constructor runs, so it is never null afterwards; every
        /// delegated member reads it.
        /// </summary>
        private IDGVEventArgsAdapter _dgvEventAdaptor;
        /// <summary>
        /// Model item supplied by the caller; nothing here derives it from RowIndex.
        /// </summary>
        private IGridItem _rowItem;
        /// <summary>
        /// Cell area given by the caller; it is independent of RowBounds, which comes from the
        /// wrapped args.
        /// </summary>
        private Rectangle _rowCellsBounds;

        /// <summary>
        /// Post-paint overload: wraps the args in DGVPostPaintEventArgsAdapter. Overload resolution
        /// picks this constructor or the pre-paint one by the static type of dgvEventArgs.
        /// </summary>
        internal RowPostPaintEventArgs(DataGridViewRowPostPaintEventArgs dgvEventArgs, IGridItem rowItem, Rectangle rowCellsBounds)
        {
            _dgvEventAdaptor = new DGVPostPaintEventArgsAdapter(dgvEventArgs);
            _rowItem = rowItem;
            _rowCellsBounds = rowCellsBounds;
        }

        /// <summary>
        /// Pre-paint overload: lets pre-paint code use this same type, so painting calls act before
        /// the grid draws the row itself.
        /// </summary>
        internal RowPostPaintEventArgs(DataGridViewRowPrePaintEventArgs dgvEventArgs, IGridItem rowItem, Rectangle rowCellsBounds)
        {
            _dgvEventAdaptor = new DGVPrePaintEventArgsAdapter(dgvEventArgs);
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
        /// The setter writes through the adapter to the grid's own event args, so a new clip
        /// rectangle changes that args object and not a copy.
        /// </summary>
        public Rectangle ClipBounds
        {
            get { return _dgvEventAdaptor.ClipBounds; }
            set { _dgvEventAdaptor.ClipBounds = value; }
        }

        /// <summary>
        /// Read from the wrapped args each time and never cached here.
        /// </summary>
        public String ErrorText
        {
            get { return _dgvEventAdaptor.ErrorText; }
        }

        /// <summary>
        /// The Graphics belongs to the paint event and is valid only while that event runs, so
        /// handlers must not keep it.
        /// </summary>
        public Graphics Graphics
        {
            get { return _dgvEventAdaptor.Graphics; }
        }

        public DataGridViewCellStyle InheritedRowStyle
        {
            get { return _dgvEventAdaptor.InheritedRowStyle; }
        }

        /// <summary>
        /// Both row position flags come straight from the wrapped args and reflect the grid's
        /// current display.
        /// </summary>
        public Boolean IsFirstDisplayedRow
        {
            get { return _dgvEventAdaptor.IsFirstDisplayedRow; }
        }

        public Boolean IsLastVisibleRow
        {
            get { return _dgvEventAdaptor.IsLastVisibleRow; }
        }

        /// <summary>
        /// Full row rectangle from the wrapped args, which may differ from RowCellsBounds passed in
        /// by the caller.
        /// </summary>
        public Rectangle RowBounds
        {
            get { return _dgvEventAdaptor.RowBounds; }
        }

        /// <summary>
        /// Index into the DataGridView's rows, taken from the wrapped args rather than computed
        /// from RowItem.
        /// </summary>
        public Int32 RowIndex
        {
            get { return _dgvEventAdaptor.RowIndex; }
        }

        /// <summary>
        /// Flags such as Selected or Visible, as reported by the wrapped args for this row.
        /// </summary>
        public DataGridViewElementStates State
        {
            get { return _dgvEventAdaptor.State; }
        }

        /// <summary>
        /// Every painting method below passes its arguments unchanged through the adapter to the
        /// method of the same name on the wrapped args.
        /// </summary>
        public void DrawFocus(Rectangle bounds, Boolean cellsPaintSelectionBackground)
        {
            _dgvEventAdaptor.DrawFocus(bounds, cellsPaintSelectionBackground);
        }

        /// <summary>
        /// paintParts picks which parts to draw; for example, passing All minus Focus draws the
        /// cells without a focus rectangle.
        /// </summary>
        public void PaintCells(Rectangle clipBounds, DataGridViewPaintParts paintParts)
        {
            _dgvEventAdaptor.PaintCells(clipBounds, paintParts);
        }

        public void PaintCellsBackground(Rectangle clipBounds, Boolean cellsPaintSelectionBackground)
        {
            _dgvEventAdaptor.PaintCellsBackground(clipBounds, cellsPaintSelectionBackground);
        }

        public void PaintCellsContent(Rectangle clipBounds)
        {
            _dgvEventAdaptor.PaintCellsContent(clipBounds);
        }

        /// <summary>
        /// Two overloads: this one takes a selection-background flag, the next one takes explicit
        /// paint parts.
        /// </summary>
        public void PaintHeader(Boolean paintSelectionBackground)
        {
            _dgvEventAdaptor.PaintHeader(paintSelectionBackground);
        }

        public void PaintHeader(DataGridViewPaintParts paintParts)
        {
            _dgvEventAdaptor.PaintHeader(paintParts);
        }

        /// <summary>
        /// Common surface of the two DataGridView row paint args types, which share no base type
        /// exposing these members. Any member added to the outer class must be added here and to
        /// both adapters.
        /// </summary>
        interface IDGVEventArgsAdapter
        {
            /// <summary>
            /// The only settable member, because both wrapped args types allow setting ClipBounds.
            /// </summary>
            Rectangle ClipBounds { get; set; }
            String ErrorText { get; }
            Graphics Graphics { get; }
            DataGridViewCellStyle InheritedRowStyle { get; }
            Boolean IsFirstDisplayedRow { get; }
            Boolean IsLastVisibleRow { get; }
            Rectangle RowBounds { get; }
            Int32 RowIndex { get; }
            DataGridViewElementStates State { get; }

            /// <summary>
            /// Painting members mirror the identical methods on both wrapped args types, so each
            /// adapter needs only one-line forwards.
            /// </summary>
            void DrawFocus(Rectangle bounds, Boolean cellsPaintSelectionBackground);
            void PaintCells(Rectangle clipBounds, DataGridViewPaintParts paintParts);
            void PaintCellsBackground(Rectangle clipBounds, Boolean cellsPaintSelectionBackground);
            void PaintCellsContent(Rectangle clipBounds);
            void PaintHeader(Boolean paintSelectionBackground);
            void PaintHeader(DataGridViewPaintParts paintParts);
        }

        /// <summary>
        /// Forwards every IDGVEventArgsAdapter member to a DataGridViewRowPrePaintEventArgs; that
        /// args type's PaintParts and Handled are not reachable through this adapter.
        /// </summary>
        private class DGVPrePaintEventArgsAdapter : IDGVEventArgsAdapter
        {
            /// <summary>
            /// Held by reference, so writes made through this adapter land on the grid's own event
            /// args.
            /// </summary>
            private DataGridViewRowPrePaintEventArgs _dgvEventArgs;

            internal DGVPrePaintEventArgsAdapter(DataGridViewRowPrePaintEventArgs dgvEventArgs)
            {
                _dgvEventArgs = dgvEventArgs;
            }

            public Rectangle ClipBounds
            {
                get { return _dgvEventArgs.ClipBounds; }
                // Changes the grid's args directly; there is no local copy to keep in step.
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

            public Rectangle RowBounds
            {
                get { return _dgvEventArgs.RowBounds; }
            }

            public Int32 RowIndex
            {
                get { return _dgvEventArgs.RowIndex; }
            }

            public DataGridViewElementStates State
            {
                get { return _dgvEventArgs.State; }
            }

            /// <summary>
            /// Each painting method draws immediately with the wrapped args' Graphics during the
            /// pre-paint event.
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

            public void PaintHeader(DataGridViewPaintParts paintParts)
            {
                _dgvEventArgs.PaintHeader(paintParts);
            }
        }

        /// <summary>
        /// Same member-for-member forwarding as the pre-paint adapter, but against
        /// DataGridViewRowPostPaintEventArgs.
        /// </summary>
        private class DGVPostPaintEventArgsAdapter : IDGVEventArgsAdapter
        {
            /// <summary>
            /// Held by reference, like the pre-paint adapter's field, so writes go to the grid's
            /// args.
            /// </summary>
            private DataGridViewRowPostPaintEventArgs _dgvEventArgs;

            internal DGVPostPaintEventArgsAdapter(DataGridViewRowPostPaintEventArgs dgvEventArgs)
            {
                _dgvEventArgs = dgvEventArgs;
            }

            public Rectangle ClipBounds
            {
                get { return _dgvEventArgs.ClipBounds; }
                // Writes through to the post-paint args held by the grid.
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

            public Rectangle RowBounds
            {
                get { return _dgvEventArgs.RowBounds; }
            }

            public Int32 RowIndex
            {
                get { return _dgvEventArgs.RowIndex; }
            }

            public DataGridViewElementStates State
            {
                get { return _dgvEventArgs.State; }
            }

            /// <summary>
            /// Painting methods here draw after the grid has painted the row, so their output lands
            /// on top of it.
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

            public void PaintHeader(DataGridViewPaintParts paintParts)
            {
                _dgvEventArgs.PaintHeader(paintParts);
            }
        }
    }
}
