/*
 * Read-only event data for a completed row drag-and-drop: the selected items, the focused row item
 * and the resulting DragDropEffects are all fixed by the constructor.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class RowDragDropCompleteEventArgs : EventArgs
    {
        private List<Object> _selectedItems;
        private IGridRowItem _focusRow;
        private DragDropEffects _effects;

        /// <summary>
        /// The list is stored by reference, not copied, so later changes the caller makes to it
        /// show through SelectedItems.
        /// </summary>
        public RowDragDropCompleteEventArgs(List<Object> selectedItems, IGridRowItem focusRow, DragDropEffects effects)
        {
            _selectedItems = selectedItems;
            _focusRow = focusRow;
            _effects = effects;
        }

        public List<Object> SelectedItems
        {
            get { return _selectedItems; }
        }

        public IGridRowItem FocusRow
        {
            get { return _focusRow; }
        }

        public DragDropEffects Effects
        {
            get { return _effects; }
        }
    }
}
