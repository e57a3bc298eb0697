/*
 * Event data for dragging rows. The selected items, focused row and focused column are fixed at
 * construction, while handlers can set the object to drag, narrow the allowed effects and mark the
 * event Handled.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class RowDraggedEventArgs : EventArgs
    {
        private List<Object> _selectedItems;
        /// <summary>
        /// Defaults to All, so every effect stays allowed unless a handler narrows it, for example
        /// to Copy | Move.
        /// </summary>
        private DragDropEffects _allowedEffects = DragDropEffects.All;

        private Boolean _handled;
        private IGridRowItem _focusRow;
        private GridViewColumn _focusColumn;
        /// <summary>
        /// Null until a handler assigns it.
        /// </summary>
        private Object _dragData;

        /// <summary>
        /// selectedItems is kept by reference, so changes made to the list later are visible
        /// through SelectedItems.
        /// </summary>
        public RowDraggedEventArgs(List<Object> selectedItems, IGridRowItem focusRow, GridViewColumn focusColumn)
        {
            _selectedItems = selectedItems;
            _focusRow = focusRow;
            _focusColumn = focusColumn;
        }

        public IGridRowItem FocusRow
        {
            get { return _focusRow; }
        }

        public List<Object> SelectedItems
        {
            get { return _selectedItems; }
        }

        public GridViewColumn FocusColumn
        {
            get { return _focusColumn; }
        }

        public Object DragData
        {
            get { return _dragData; }
            set { _dragData = value; }
        }

        public DragDropEffects AllowedEffects
        {
            get { return _allowedEffects; }
            set { _allowedEffects = value; }
        }

        public Boolean Handled
        {
            get { return _handled; }
            set { _handled = value; }
        }

    }
}
