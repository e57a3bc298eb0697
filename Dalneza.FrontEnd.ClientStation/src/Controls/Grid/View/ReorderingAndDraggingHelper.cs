using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    internal class ReorderingAndDraggingHelper
    {
        #region Fields

        private GridView _gridView;
        private DataGridView _dataGridView;

        private IGridRowItem _draggedRowItem;
        private GridViewColumn _draggedCellInColumn;
        private Rectangle _initiateDragOutsideRectangle = Rectangle.Empty;
        private bool _isDraggingGridData;

        private List<object> _selectedRowKeys = new List<object>();
        private List<GridUtils.FloatingRowImageDetails> _draggedFloatingRows = new List<GridUtils.FloatingRowImageDetails>();

        private DragOverGridTargetPosition _currentlyOverTargetPosition;

        private Rectangle _lastFloatInvalidationRectangle = Rectangle.Empty;

        #endregion //Fields

        #region Construction

        public ReorderingAndDraggingHelper(GridView gridView, DataGridView dataGridView)
        {
            _gridView = gridView;
            _dataGridView = dataGridView;
            //event registration
            _dataGridView.MouseDown += new MouseEventHandler(DataGridView_MouseDown_PreDrag);
            _dataGridView.MouseUp += new MouseEventHandler(DataGridView_MouseUp_ClearState);
            _dataGridView.MouseMove += new MouseEventHandler(DataGridView_MouseMove_InitiatesDrag);
            _dataGridView.DragOver += new DragEventHandler(DataGridView_DragOver);
            _dataGridView.DragDrop += new DragEventHandler(DataGridView_DragDrop);
            _dataGridView.DragEnter += new DragEventHandler(DataGridView_DragEnter);
            _dataGridView.DragLeave += new EventHandler(DataGridView_DragLeave);
            _gridView.RowPostPaint += new EventHandler<RowPostPaintEventArgs>(GridView_RowPostPaint_TargetMarker);
            _dataGridView.Paint += DataGridView_Paint_FloatingRows;
            _dataGridView.KeyDown += new KeyEventHandler(DataGridView_KeyDown);
            _dataGridView.ColumnDisplayIndexChanged += new DataGridViewColumnEventHandler(DataGridView_ColumnDisplayIndexChanged);
        }

        #endregion //Construction

        #region Mouse-Based Drag

        internal void DataGridView_MouseDown_PreDrag(object sender, MouseEventArgs e)
        {
            // Get the hittest info.
            var hti = _gridView.HitTest(e.X, e.Y);

            // If the settings permit rows to be dragged, check to see if the click is in a place
            // that is allowed to initiate the drag.
            if (_gridView.AllowUserToDragRows && hti.RowIndex > -1)
            {
                int rowIndex = hti.RowIndex;
                // Checks the hit row against the display list as well as the grid, so the indexer
                // below stays in range.
                if (rowIndex > -1 && rowIndex < _gridView.ViewModel.DisplayList.Count)
                {
                    _draggedRowItem = _gridView.ViewModel.DisplayList[rowIndex] as IGridRowItem;
                    _draggedCellInColumn = hti.Column;
                    bool cellAllowsDrag = true;
                    if (_draggedCellInColumn != null)
                    {
                        // The column decides per row whether a press may begin a drag.
                        // NotInContentBounds lets a press on content, such as a button or link,
                        // keep its own meaning.
                        switch (_draggedCellInColumn.GetCellDragMode(rowIndex))
                        {
                            case GridViewColumn.CellDragMode.Always:
                                cellAllowsDrag = true;
                                break;
                            case GridViewColumn.CellDragMode.NotInContentBounds:
                                cellAllowsDrag = !hti.IsInCellContentBounds();
                                break;
                            case GridViewColumn.CellDragMode.Never:
                                cellAllowsDrag = false;
                                break;
                            // Any unknown mode counts as not draggable.
                            default:
                                cellAllowsDrag = false;
                                break;
                        }

                    }
                    if (_draggedRowItem != null && _draggedCellInColumn != null && cellAllowsDrag)
                    {
                        // This is one of the places where a row drag is allowed to initiate, so 
                        // construct a rectangle around the cursor within which the user can wiggle the mouse and not have a drag
                        // triggered.
                        Size dragSize = SystemInformation.DragSize;
                        // Centres a system drag-size box on the press point; MouseMove starts a
                        // drag only once the cursor leaves it. For example, a 4x4 drag size at
                        // (100, 50) gives a box from (98, 48) to (102, 52).
                        _initiateDragOutsideRectangle = new Rectangle(new Point(e.X - (dragSize.Width / 2),
                                                            e.Y - (dragSize.Height / 2)), dragSize);
                        // Leaving here keeps _draggedRowItem, _draggedCellInColumn and the
                        // rectangle set for the MouseMove that follows; every other path falls
                        // through and clears them.
                        return; // Means: Return without clearing the drag-related state.
                    }
                }
            }

            // Any press that cannot start a drag resets the state, so a later MouseMove cannot
            // start a drag from an earlier press.
            _initiateDragOutsideRectangle = Rectangle.Empty;
            _draggedRowItem = null;
            _selectedRowKeys.Clear();
            _draggedCellInColumn = null;
        }

        /// <summary>
        /// Every mouse release ends the drag state. This includes a release after a click that
        /// never became a drag.
        /// </summary>
        internal void DataGridView_MouseUp_ClearState(object sender, MouseEventArgs e)
        {
            //cleanup
            CleanUpAtEndOfRowMove();
        }

        /// <summary>
        /// Starts the OLE drag only while the left button is held, a drag-capable press happened
        /// (non-empty rectangle) and the cursor has left that rectangle.
        /// </summary>
        internal void DataGridView_MouseMove_InitiatesDrag(object sender, MouseEventArgs e)
        {
            // We got here because the mouse moved out of the little "wiggle area" that we
            // constructed in DataGridView_MouseDown_PreDrag.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left
                && _initiateDragOutsideRectangle != Rectangle.Empty && !_initiateDragOutsideRectangle.Contains(e.X, e.Y))
            {
                // Stays null when the method returns before the event is raised, so the finally
                // block below cleans up in that case.
                RowDraggedEventArgs dragArgs = null;
                try
                {
                    // We're going to start a drag, so flag this fact.
                    _isDraggingGridData = true;

                    // A drag that starts on a cell in edit mode is cancelled.
                    if (_dataGridView.IsCurrentCellInEditMode)
                    {
                        // Cleans up here as well as in the finally block; calling it twice does no
                        // harm because it only resets fields.
                        CleanUpAtEndOfRowMove();
                        return;
                    }

                    // Get all selected rows so that they can be dragged together.
                    List<object> selectedModelObjects = _gridView.ViewModel.SelectedModelObjects;
                    // Saves the selection as item keys rather than row objects; GetRowsForItemKeys
                    // turns them back into rows at drop time, after the display list may have
                    // changed.
                    _selectedRowKeys.Clear();
                    foreach (var rowItem in _gridView.ViewModel.SelectedRowItems)
                    {
                        // Skips duplicate keys so that no row is moved twice.
                        if (!_selectedRowKeys.Contains(rowItem.ItemKey))
                            _selectedRowKeys.Add(rowItem.ItemKey);
                    }

                    dragArgs = new RowDraggedEventArgs(selectedModelObjects, _draggedRowItem, _draggedCellInColumn);
                    // Listeners may set DragData or Handled. A handled drag skips the built-in
                    // DoDragDrop, and the finally block then keeps the state.
                    _gridView.OnRowDragged(dragArgs);

                    // With no custom payload, the selected model objects become the drag data.
                    if (dragArgs.DragData == null)
                        dragArgs.DragData = dragArgs.SelectedItems;

                    if (!dragArgs.Handled)
                    {
                        if (_gridView.RowOrderingShowsFloatingRow && _gridView.AllowUserToOrderRows)
                            RenderSelectedRowsToFloatingImages();

                        //actually start the drag     
                        DragDropEffects result = _dataGridView.DoDragDrop(dragArgs.DragData, DragDropEffects.All);

                        // The completion event is raised only when some target accepted the drop.
                        if (result != DragDropEffects.None)
                            _gridView.OnRowDragDropComplete(new RowDragDropCompleteEventArgs(selectedModelObjects, _draggedRowItem, result));
                    }
                }
                finally
                {
                    //cleanup
                    if (dragArgs == null || !dragArgs.Handled)
                        CleanUpAtEndOfRowMove();
                }
            }
        }

        /// <summary>
        /// Keys whose item can no longer be found are skipped, so the result can be shorter than
        /// the input or empty.
        /// </summary>
        private List<IGridRowItem> GetRowsForItemKeys(List<object> rowKeys)
        {
            var retval = new List<IGridRowItem>();
            foreach (var key in rowKeys)
            {
                var rowItem = _gridView.ViewModel.FindItemForKey(key) as IGridRowItem;
                if (rowItem != null)
                    retval.Add(rowItem);
            }
            return retval;
        }

        /// <summary>
        /// Disposes the floating row bitmaps before the list is cleared, to release their GDI
        /// resources.
        /// </summary>
        private void CleanUpAtEndOfRowMove()
        {
            // Clear all truly temporary DragDrop-related state.
            _initiateDragOutsideRectangle = Rectangle.Empty;
            _isDraggingGridData = false;
            _draggedRowItem = null;
            _selectedRowKeys.Clear();
            _draggedCellInColumn = null;
            _currentlyOverTargetPosition = null;
            _lastFloatInvalidationRectangle = Rectangle.Empty;
            foreach (var item in _draggedFloatingRows)
            {
                item.RowImage.Dispose();
            }
            _draggedFloatingRows.Clear();
        }

        #endregion

        #region Drag Over/Drop and OLE Data Transfer

        /// <summary>
        /// DragEnter and DragLeave are only passed on for external data. A drag that started in
        /// this grid is handled here and not reported.
        /// </summary>
        private void DataGridView_DragEnter(object sender, DragEventArgs e)
        {
            //let outside callers know what happened
            if (!IsDraggingGridData() && _gridView.AllowDrop)
                _gridView.OnDragEnterGrid(e);
        }

        private void DataGridView_DragLeave(object sender, EventArgs e)
        {
            //let outside callers know what happened
            if (!IsDraggingGridData() && _gridView.AllowDrop)
                _gridView.OnDragLeaveGrid(e);

            // Clears the drop marker on leave. The marker is drawn during paint, so a refresh is
            // needed to erase it.
            if (_currentlyOverTargetPosition != null)
            {
                _currentlyOverTargetPosition = null;
                _gridView.Refresh();
            }
        }

        /// <summary>
        /// The whole handler is wrapped so that an exception cannot escape into the OLE drag loop.
        /// When row ordering is off, nothing is shown and the default effect stays.
        /// </summary>
        private void DataGridView_DragOver(object sender, DragEventArgs e)
        {
            //determine if they should drop here
            if (!_gridView.AllowUserToOrderRows)
                return;

            try
            {
                // We base positions on client (to us) coordinates.
                Point clientLocation = _gridView.PointToClient(new Point(e.X, e.Y));

                var hti = _gridView.HitTest(clientLocation.X, clientLocation.Y);
                var candidateTargetPosition = ComputeTargetPositionForDragDrop(hti);

                int cursorDistanceFromTopOfVisibleGrid = clientLocation.Y - _dataGridView.ColumnHeadersHeight;
                // Auto-scroll zone. A cursor within 10 pixels of the header row scrolls up one row
                // per DragOver and shows no target on that pass.
                if (cursorDistanceFromTopOfVisibleGrid < 10 && _dataGridView.FirstDisplayedScrollingRowIndex > 0)
                {
                    _currentlyOverTargetPosition = null;
                    _dataGridView.FirstDisplayedScrollingRowIndex--;
                    _dataGridView.Refresh();
                    return;
                }

                int cursorDistanceFromBottomOfVisibleGrid = _dataGridView.DisplayRectangle.Height - clientLocation.Y;
                // The same happens within 10 pixels of the bottom. It stops once the first
                // displayed row is the last row.
                if (cursorDistanceFromBottomOfVisibleGrid < 10 && _dataGridView.FirstDisplayedScrollingRowIndex < _dataGridView.Rows.Count - 1)
                {
                    _currentlyOverTargetPosition = null;
                    _dataGridView.FirstDisplayedScrollingRowIndex++;
                    _dataGridView.Refresh();
                    return;
                }

                // Remembers the old marker row so that the area around it can be invalidated after
                // the target changes.
                int previousRowIndex = -1;
                if (_currentlyOverTargetPosition != null)
                    previousRowIndex = _currentlyOverTargetPosition.RowIndex;

                if (_isDraggingGridData)
                {
                    // Handle canned drag/drop.
                    if (_gridView.AllowUserToOrderRows && candidateTargetPosition != null && CanMoveRowTo(_draggedRowItem.DisplayListIndex,
                                                                    candidateTargetPosition.RowIndex,
                                                                    candidateTargetPosition.AfterThisRow,
                                                                    false))
                    {
                        e.Effect = DragDropEffects.Move;
                        // The floating images are rendered lazily when nothing exists yet, for
                        // example after the drag returned from outside the grid.
                        if (_draggedFloatingRows.Count == 0 && _gridView.RowOrderingShowsFloatingRow && _gridView.AllowUserToOrderRows)
                            RenderSelectedRowsToFloatingImages();
                    }
                    else
                    {
                        e.Effect = DragDropEffects.None;
                        // A rejected target is cleared so that no marker is painted for it.
                        candidateTargetPosition = null;
                    }
                }
                else
                {
                    if (_gridView.AllowDrop)
                    {
                        // Allow override/full customization of drag/drop.
                        var args = new DragOverGridEventArgs(e, hti, candidateTargetPosition);
                        // Listeners decide the effect, and may supply model items and a target
                        // position.
                        _gridView.OnDragOverGrid(args);

                        if (args.Effect != DragDropEffects.None)
                        {
                            if (args.DataAsModelItems != null && args.DataAsModelItems.Count > 0)
                            {
                                // Each external item is snapped to a target that respects its
                                // group and links. The drop is shown only when all items snap to
                                // the same position.
                                candidateTargetPosition = TranslateIntoValidTargetForDragDrop(args.TargetPosition, args.DataAsModelItems[0]);

                                if (candidateTargetPosition != null)
                                {
                                    // Ensure all items yield same target position, which is the criteria for a legal 
                                    // drop.
                                    for (int i = 1; i < args.DataAsModelItems.Count; i++)
                                    {
                                        var tempPosition = TranslateIntoValidTargetForDragDrop(args.TargetPosition, args.DataAsModelItems[i]);
                                        // A null position from an item also counts as a mismatch,
                                        // because comparing its fields cannot succeed.
                                        if (tempPosition.RowIndex != candidateTargetPosition.RowIndex || tempPosition.AfterThisRow != candidateTargetPosition.AfterThisRow)
                                        {
                                            candidateTargetPosition = null;
                                            break;
                                        }
                                    }
                                }
                            }

                            e.Effect = args.Effect;
                        }
                        else
                        {
                            candidateTargetPosition = null;
                        }
                    }
                    else
                    {
                        e.Effect = DragDropEffects.None;
                        candidateTargetPosition = null;
                    }
                }

                //we drew the bar between rows, so redraw that area
                _currentlyOverTargetPosition = candidateTargetPosition;
                // Invalidates the previous marker row and its neighbours, three rows starting one
                // above. An index of -1 means there was no previous marker.
                if (_currentlyOverTargetPosition == null || previousRowIndex != _currentlyOverTargetPosition.RowIndex)
                    _gridView.InvalidateRows(previousRowIndex - 1, 3);
                if (_currentlyOverTargetPosition != null)
                    _gridView.InvalidateRows(previousRowIndex - 1, 3);
                // The whole control is invalidated as well, because the floating images follow the
                // cursor anywhere in the grid.
                _dataGridView.Invalidate();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the given target when the item's group values equal those of the group holding
        /// the target row and the target is a valid destination. Otherwise it returns the default
        /// insert point in the item's own group, or null.
        /// </summary>
        private DragOverGridTargetPosition TranslateIntoValidTargetForDragDrop(DragOverGridTargetPosition targetPosition, object dataAsModelItem)
        {
            // Check if the current target is for the same group.
            // First, find the closest group that is a parent to the tested row.
            IGridItem parentItem = null, targetRowItem = null;
            // Row index 0 is excluded here, so a target on the first row finds no group and falls
            // back to the default position.
            if (targetPosition != null && targetPosition.RowIndex > 0 && targetPosition.RowIndex < _gridView.ViewModel.DisplayList.Count)
            {
                // Find the group that this row belongs to.
                targetRowItem = _gridView.ViewModel.DisplayList[targetPosition.RowIndex];
                parentItem = targetRowItem;
                // While not found - continue to search upwards.
                while (parentItem != null && !(parentItem is IGridGroupItem))
                    parentItem = parentItem.ParentItem;
            }
            IGridGroupItem targetGroupItem = parentItem as IGridGroupItem;
            IGridRowItem hoverOverRow = targetRowItem as IGridRowItem;

            // If the drop target is a linked item, deal linked items drag drop.
            if (hoverOverRow != null)
            {
                // Over a linked parent or child, the target is first moved to an edge of the whole
                // linked block.
                if (hoverOverRow.IsLinkedParentItem || hoverOverRow.IsLinkedChildItem)
                    targetPosition = TranslateIntoValidTargetForDragDropForLinkedItems(targetPosition, dataAsModelItem, hoverOverRow);
            }

            // Check if the dragged item is from a different group, if so it is not legal to drop onto it - because 
            // group by fields do not match.
            // Check if the group by fields of the dragged item are the same as the target position of the drag. If they are - the drop is legal.
            bool sameGroup = false;
            List<GroupInstanceValue> candidateItemGIVs=null;
            if (dataAsModelItem != null)
            {
                candidateItemGIVs = _gridView.ViewModel.GetGroupInstanceValuesForModelItem(dataAsModelItem);
            }
            if (dataAsModelItem != null && targetGroupItem != null)
            {
                // Get the target position group by fields of the target position.
                var targetGIVs = _gridView.ViewModel.GetGroupInstanceValuesForGroupItem(targetGroupItem);
                // Compare
                if (candidateItemGIVs.Count == targetGIVs.Count)
                {
                    bool matches = false;
                    // Here "matches" is set when a value differs, so sameGroup is true only when
                    // no value differs.
                    for (int i = 0; i < candidateItemGIVs.Count; i++)
                    {
                        // Go through all group by fields, if a field is not the same - break. This is not a match.
                        if (!candidateItemGIVs[i].Equals(targetGIVs[i]))
                            matches = true;
                    }

                    if (!matches)
                        sameGroup = true;
                }
            }

            // If the dragged item is not from the same group as the target position,  
            var legalDropInTargetPosition = targetPosition != null && IsValidDestination(targetPosition.RowIndex, targetPosition.AfterThisRow, false);
            var isLegalDropPosition = sameGroup && legalDropInTargetPosition;
            if (isLegalDropPosition)
                // Allow drop.
                return targetPosition;
            else
                // Force drop to be only on the old target position, or nothing if there is no old target position.
                return DefaultTargetForDragDrop(candidateItemGIVs);
        }

        /// <summary>
        /// Returns null for an item with no group values, which means there is no fallback target.
        /// </summary>
        private DragOverGridTargetPosition DefaultTargetForDragDrop(List<GroupInstanceValue> candidateItemGIVs)
        {
            // If there are no groupIDs for the candidate item, then there is no valid default
            if (candidateItemGIVs == null || candidateItemGIVs.Count == 0)
                return null;
            // Find the row that was the last row that had matches to all the giv.
            // Calculate the default position
            var defaultPosition = new DragOverGridTargetPosition(ViewModelHelper.GetInsertPointForItemInGroup(_gridView.ViewModel, candidateItemGIVs), true);
            // Return a new target position object.
            return defaultPosition;
        }

        /// <summary>
        /// Moves a target inside a linked block to the block's first row (before it) or last row
        /// (after it), so a drop never splits a parent from its linked children.
        /// </summary>
        private DragOverGridTargetPosition TranslateIntoValidTargetForDragDropForLinkedItems(
                                DragOverGridTargetPosition targetPosition, object dataAsModelItem,
                                IGridRowItem hoverOverRow)
        {
            // First - find the linked item the mouse is hovered over, it can be the parent or a child of the parent.
            // Show the target at the bottom of the parent linked item.
            // Get the first index of a row that belongs to the linked items.
            var parentFirstIndex = -1; var parentLastIndex = -1; int ownIndex = -1;
            int firstIndex, lastIndex; int itemsCount = 0;
            // For a parent, ownIndex is 0 and the block counts the parent plus its visible linked
            // children.
            if (hoverOverRow.IsLinkedParentItem)
            {
                // Set the parent first index.
                ownIndex = 0;
                parentFirstIndex = hoverOverRow.DisplayListIndex;
                // Search for the last index of the parent or any of it's linked items.
                itemsCount = 1;
                foreach (IGridRowItem childItem in hoverOverRow.LinkedItems)
                {
                    if (childItem.Visible)
                    {
                        itemsCount++;
                        if (childItem.DisplayListIndex > parentLastIndex)
                            parentLastIndex = childItem.DisplayListIndex;
                    }
                }
            }
            else if (hoverOverRow.IsLinkedChildItem)
            {
                // Get the parent item and re-translate.
                IGridRowItem parentItem = hoverOverRow.ParentItem as IGridRowItem;
                // A hidden parent is not counted, and the first visible child becomes the block's
                // first row.
                if (parentItem.Visible)
                {
                    itemsCount = 1;
                    parentFirstIndex = parentItem.DisplayListIndex;
                }
                else
                    itemsCount = 0;
                // Find the maximum of all linked items to find the last visible row belonging to this parent.
                foreach (IGridRowItem childItem in parentItem.LinkedItems)
                {
                    if (childItem.Visible)
                    {
                        itemsCount++;
                        if (itemsCount == 1)
                            parentFirstIndex = childItem.DisplayListIndex;
                        if (childItem.DisplayListIndex > parentLastIndex)
                            parentLastIndex = childItem.DisplayListIndex;
                    }

                    // ownIndex is the hovered row's position among the counted visible rows.
                    if (childItem == hoverOverRow)
                        ownIndex = itemsCount - 1;
                }
            }

            // When the hovered row cannot be placed within the block, the target is returned
            // unchanged.
            if (ownIndex == -1 || itemsCount == 0)
                return targetPosition;
            else
            {
                // Figure out whether to place above or below.
                firstIndex = parentFirstIndex;
                lastIndex = parentLastIndex;

                // If it exactly in the middle then no action is required.
                // Items count: 3, 3 / 2 = 1 (it, in the middle) - 1 = 0, do nothing
                // Items count: 5, 5 / 2 = 2 (it, in the middle) - 2 = 0, do nothing
                int itemsDiff = ownIndex - (itemsCount - 1) / 2;
                if (itemsDiff == 0)
                {
                    // This is the middle item.
                    if (targetPosition.AfterThisRow)
                        // Set at the bottom of it.
                        return new DragOverGridTargetPosition(lastIndex, true);
                    else
                        return new DragOverGridTargetPosition(firstIndex, false);
                }
                else if (itemsDiff < 0)
                {
                    return new DragOverGridTargetPosition(firstIndex, false);
                }
                else
                    return new DragOverGridTargetPosition(lastIndex, true);
            }
        }

        /// <summary>
        /// Wrapped so that no exception escapes into the OLE drop. The finally block always clears
        /// the marker and repaints.
        /// </summary>
        private void DataGridView_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // We base positions on client (to us) coordinates.
                Point clientLocation = _gridView.PointToClient(new Point(e.X, e.Y));

                var hti = _gridView.HitTest(clientLocation.X, clientLocation.Y);
                var candidateTargetPosition = ComputeTargetPositionForDragDrop(hti);

                // A drop that started in this grid moves the selected rows inside the grid.
                // DoDragDrop in the MouseMove handler still sees the effect None set here.
                if (_isDraggingGridData)
                {
                    // Handle the drop, assuming it is legal (that is, AllowUserToOrderRows is true.
                    e.Effect = DragDropEffects.None;

                    // Prevent this drop from happening on the row it came from.
                    if (candidateTargetPosition != null && _gridView.AllowUserToOrderRows &&
                        CanMoveRowTo(_draggedRowItem.DisplayListIndex,
                                     candidateTargetPosition.RowIndex,
                                     candidateTargetPosition.AfterThisRow,
                                     false) && _draggedRowItem.DisplayListIndex != candidateTargetPosition.RowIndex)
                    {
                        _currentlyOverTargetPosition = null;

                        // The rows are looked up again from the saved keys, since the display
                        // indexes may have changed during the drag.
                        var selectedRows = GetRowsForItemKeys(_selectedRowKeys);
                        ReorderRows(selectedRows, candidateTargetPosition.RowIndex,
                                    candidateTargetPosition.AfterThisRow);
                        // The selection is rebuilt from the moved rows; otherwise it would stay on
                        // whatever rows now occupy the old indexes.
                        _gridView.ClearSelection();
                        foreach (var row in selectedRows)
                            row.IsSelected = true;  // Put it back to selected.
                    }
                }
                else
                {
                    // Handle general drop action.
                    if (_gridView.AllowUserToOrderRows)
                    {
                        var args = new DragOverGridEventArgs(e, hti, candidateTargetPosition);
                        // Here the target comes unchanged from the event arguments. It has not
                        // been snapped as in DragOver.
                        candidateTargetPosition = args.TargetPosition;

                        // The current display order is fixed as the manual order first, so the
                        // moves below change that order and do not trigger a re-sort.
                        _gridView.ViewModel.RetainCurrentOrderAsManualOrder(true);
                        // Remembers the key at the target row. If the drop handler changes the
                        // list so that another item sits there, the move below is skipped.
                        object item = candidateTargetPosition != null ? _gridView.ViewModel.DisplayList[candidateTargetPosition.RowIndex].ItemKey : 0;
                        _gridView.OnDragDropGrid(args);

                        // Check if there is something to drag (items count>0) && (the drop target hasn't been changed, if it has - the command has canceled).
                        if ((candidateTargetPosition == null || (_gridView.ViewModel.DisplayList.Count > candidateTargetPosition.RowIndex && _gridView.ViewModel.DisplayList[candidateTargetPosition.RowIndex].ItemKey.Equals(item))) &&
                            (args.DataAsModelItems != null && args.DataAsModelItems.Count > 0))
                        {
                            try
                            {
                                // Auto re-sort, regroup, refilter and raised events are paused
                                // while several items move, and always turned back on in the
                                // finally block.
                                _gridView.ViewModel.StateHelper.SuppressAutoResortRegroupAndRefilter(true);
                                _gridView.ViewModel.StateHelper.SuppressRaisedEvents(true);

                                foreach (var dataAsModelItem in args.DataAsModelItems)
                                {
                                    var rowItem = _gridView.ViewModel.FindRowItemForModelItem(dataAsModelItem);

                                    // Each item is snapped to a legal target for its own group.
                                    // Items that cannot be placed cause a Resort instead.
                                    var translatedCandidateTargetPosition = TranslateIntoValidTargetForDragDrop(candidateTargetPosition, dataAsModelItem);

                                    if (rowItem != null && translatedCandidateTargetPosition != null && rowItem.Visible)
                                    {
                                        if (translatedCandidateTargetPosition.AfterThisRow)
                                            _gridView.ViewModel.MoveItemToAfter(rowItem.DisplayListIndex, translatedCandidateTargetPosition.RowIndex);
                                        else
                                            _gridView.ViewModel.MoveItemToBefore(rowItem.DisplayListIndex, translatedCandidateTargetPosition.RowIndex);
                                        // The next item goes one row further down, so the dropped
                                        // items keep their incoming order.
                                        candidateTargetPosition = new DragOverGridTargetPosition(translatedCandidateTargetPosition.RowIndex + 1, translatedCandidateTargetPosition.AfterThisRow);
                                    }
                                    else
                                        _gridView.ViewModel.Resort();
                                }
                            }
                            finally
                            {
                                _gridView.ViewModel.StateHelper.SuppressAutoResortRegroupAndRefilter(false);
                                _gridView.ViewModel.StateHelper.SuppressRaisedEvents(false);
                            }

                            // Focusing each item in turn expands its groups and scrolls to it; the
                            // last item keeps the focus.
                            foreach (var dataAsModelItem in args.DataAsModelItems)
                            {
                                var rowItem = _gridView.ViewModel.FindRowItemForModelItem(dataAsModelItem);
                                SetFocusOnRowItem(rowItem);
                            }
                            // Mark all items as selected on the new location.
                            try
                            {
                                // Selection changes are made with events suppressed, to avoid one
                                // event per item.
                                _gridView.ViewModel.StateHelper.SuppressRaisedEvents(true);
                                foreach (var obj in args.DataAsModelItems)
                                {
                                    var item2 = _gridView.ViewModel.FindRowItemForModelItem(obj);
                                    if (item2 != null)
                                        item2.IsSelected = true;
                                }
                            }
                            finally
                            {
                                _gridView.ViewModel.StateHelper.SuppressRaisedEvents(false);
                            }
                        }
                    }
                    else
                    {
                        // Not the same grid; just let the caller know and give them a chance to do a file/text/other
                        // type of drag-drop.
                        var args = new DragOverGridEventArgs(e, hti, candidateTargetPosition);
                        _gridView.OnDragDropGrid(args);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _currentlyOverTargetPosition = null;
                _gridView.Refresh();
            }
        }

        /// <summary>
        /// Switches the scroll mode for the duration of the call so the focused row is scrolled
        /// into view, then always restores the caller's mode.
        /// </summary>
        private void SetFocusOnRowItem(IGridRowItem rowItem)
        {
            var scrollMode = _gridView.ScrollMode;
            try
            {
                _gridView.ScrollMode = GridViewScrollMode.KeepFocusRowInView;
                if (rowItem != null)
                {
                    // Find the inner most parent for ungroupables and expand from top to bottom.
                    IGridGroupItem parent = rowItem.ParentItem as IGridGroupItem;
                    // Expands every group around the row, from the inside out, so the row can be
                    // shown.
                    while (parent != null)
                    {
                        parent.Collapsed = false;
                        parent = parent.ParentItem as IGridGroupItem;
                    }

                    _gridView.SetFocusAt(new GridView.CellLocationKey() {ItemKey = rowItem.ItemKey});
                    _gridView.Focus();
                }
            }
            finally
            {
                _gridView.ScrollMode = scrollMode;
            }
        }
        #endregion //Drag Over/Drop and OLE Data Transfer

        #region Painting

        /// <summary>
        /// Draws the drop marker as a line on the top edge of the row below the gap. The only
        /// exception is an "after" target on the last row, which has no row below, so the line goes
        /// on its bottom edge.
        /// </summary>
        private void GridView_RowPostPaint_TargetMarker(object sender, RowPostPaintEventArgs e)
        {
            // Paint the target row position if over.
            if (_gridView.AllowUserToOrderRows && _currentlyOverTargetPosition != null && e.RowIndex < _dataGridView.RowCount)
            {
                // "Before row N" and "after row N-1" mean the same gap, so both are drawn on row
                // N's top edge.
                bool overBefore = (e.RowIndex == _currentlyOverTargetPosition.RowIndex && !_currentlyOverTargetPosition.AfterThisRow) ||
                    (e.RowIndex == (_currentlyOverTargetPosition.RowIndex + 1) && _currentlyOverTargetPosition.AfterThisRow);
                bool overAfterOnEdge = !overBefore && e.RowIndex == _currentlyOverTargetPosition.RowIndex &&
                                        _currentlyOverTargetPosition.AfterThisRow && e.RowIndex == _dataGridView.RowCount - 1;
                if (overBefore || overAfterOnEdge)
                {
                    // Draw an indicator representing the drop location.
                    int y;
                    if (overAfterOnEdge)
                        y = e.RowCellsBounds.Bottom;
                    else
                        y = e.RowCellsBounds.Top;
                    e.Graphics.DrawLine(_gridView.RowOrderingMarkerPen, e.RowCellsBounds.Left, y, e.RowCellsBounds.Right, y);
                }
            }
        }

        /// <summary>
        /// Only painted while an internal drag has a legal target. The rectangle returned by the
        /// draw is stored and cleared at cleanup.
        /// </summary>
        private void DataGridView_Paint_FloatingRows(object sender, PaintEventArgs e)
        {
            // Paint the floating image(s) under the cursor if dragging is happening
            if (_isDraggingGridData && _currentlyOverTargetPosition != null && _gridView.RowOrderingShowsFloatingRow)
            {
                if (_draggedFloatingRows.Count > 0)
                {
                    // Draw at the mouse location but with the image positioned to the lower-right bounds of the mouse cursor.
                    // DataGridView.PointToClient works with screen coordinates, whereas e.Location is relative to the DataGridView,
                    // so we need to account for the layout of the form and how far down the normal DataGridView is drawn, to avoid 
                    // it looking too strange when the floating image is drawn a distance below the cursor.

                    var p = Cursor.Position;
                    p = _dataGridView.PointToClient(p);
                    _lastFloatInvalidationRectangle = GridUtils.DrawFloatingRowImages(e.Graphics, _draggedFloatingRows, p);
                }
            }
        }

        #endregion //Painting

        #region Keyboard Actions

        /// <summary>
        /// Thrown by the NextDisplayIndex helpers when no column can be swapped with;
        /// KeyboardReorderColumn catches it.
        /// </summary>
        private class CannotMoveColumnException : System.Exception
        {
            public CannotMoveColumnException()
            {
            }
        }

        /// <summary>
        /// Puts a column with a fixed display index back after the user moves it. The reset is
        /// delayed until the next KeyUp or MouseUp, because setting DisplayIndex inside this event
        /// can corrupt the grid's state.
        /// </summary>
        private void DataGridView_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Prevent fixed columns from having their display index moved.
            GridViewColumn column = (GridViewColumn)e.Column.Tag;
            if (column.FixedDisplayIndex != null)
            {
                if (e.Column.DisplayIndex != column.FixedDisplayIndex.Value)
                {
                    // Believe it or not, setting the Column.DisplayIndex to a "nicer" value can actually cause a crash out in
                    // the .NET layer - an internal field like column cache can get hosed because this method gets hit
                    // while a .Remove() loop is being conducted!
                    //
                    // Instead, we will add a one-time handler for either a MouseUp or a KeyUp event.

                    #region Captures

                    KeyEventHandler keyEventHandlerToRemove = null;
                    MouseEventHandler mouseEventHandlerToRemove = null;

                    KeyEventHandler kh = delegate(object tempEventSender, KeyEventArgs tempEventArgs)
                    {
                        // Writes to DisplayIndex again; this raises the event once more, which
                        // ends because the index now equals the fixed value.
                        e.Column.DisplayIndex = column.FixedDisplayIndex.Value;
                        _dataGridView.MouseUp -= mouseEventHandlerToRemove;
                        _dataGridView.KeyUp -= keyEventHandlerToRemove;
                    };

                    MouseEventHandler mh = delegate(object tempEventSender, MouseEventArgs tempEventArgs)
                    {
                        e.Column.DisplayIndex = column.FixedDisplayIndex.Value;
                        _dataGridView.MouseUp -= mouseEventHandlerToRemove;
                        _dataGridView.KeyUp -= keyEventHandlerToRemove;
                    };

                    keyEventHandlerToRemove = kh;
                    mouseEventHandlerToRemove = mh;

                    #endregion //Captures

                    _dataGridView.KeyUp += kh;
                    _dataGridView.MouseUp += mh;
                }
            }
        }

        private void DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Respond to recognized ctrl+key combinations for rows and columns.
            switch (e.KeyData)
            {
                // Ctrl plus an arrow key is always marked handled, even when ordering is
                // disallowed, so the grid's default navigation does not run.
                case Keys.Up | Keys.Control: // e.g. ctrl + Up = move row up
                    if (_gridView.AllowUserToOrderRows)
                        KeyboardReorderRow(false);
                    e.Handled = true;
                    break;
                case Keys.Down | Keys.Control:
                    if (_gridView.AllowUserToOrderRows)
                        KeyboardReorderRow(true);
                    e.Handled = true;
                    break;
                case Keys.Left | Keys.Control:
                    if (_gridView.AllowUserToOrderColumns)
                        KeyboardReorderColumn(false);
                    e.Handled = true;
                    break;
                case Keys.Right | Keys.Control:
                    if (_gridView.AllowUserToOrderColumns)
                        KeyboardReorderColumn(true);
                    e.Handled = true;
                    break;
            }
        }

        private void KeyboardReorderRow(bool moveDown)
        {
            if (_dataGridView.CurrentRow == null)
                return;

            // Reorder the row per the desired direction.
            int sourceRowIndex = _dataGridView.CurrentRow.Index;

            // Only row items can move; group header rows are ignored.
            IGridRowItem rowItem = _gridView.ViewModel.DisplayList[sourceRowIndex] as IGridRowItem;
            if (rowItem != null)
            {
                int desiredOffset = moveDown ? 1 : -1;
                // The target is the neighbouring row within the same group, so the keyboard never
                // moves a row out of its group.
                IGridRowItem destRowItem = ViewModelHelper.GetOffsetRowItemInGroup(rowItem, desiredOffset);
                // fromKeyboard allows a move after a linked parent row, which a mouse drop does
                // not allow.
                if (destRowItem != null && CanMoveRowTo(sourceRowIndex, destRowItem.DisplayListIndex, moveDown, true))
                    ReorderRows(sourceRowIndex, destRowItem.DisplayListIndex, moveDown);
            }
        }

        private void KeyboardReorderColumn(bool moveRight)
        {
            //actually move the column
            if (_dataGridView.CurrentCell != null)
            {
                int columnIndex = _dataGridView.CurrentCell.ColumnIndex;
                // Column index 0 is never moved.
                if (columnIndex > 0 && columnIndex < _dataGridView.Columns.Count)
                {
                    DataGridViewColumn column = _dataGridView.Columns[columnIndex];
                    GridViewColumn gvColumn = _gridView.GetColumnByName(column.Name);
                    // Fixed columns are not moved by the keyboard.
                    if (gvColumn.FixedDisplayIndex == null)
                    {
                        try
                        {
                            if (moveRight)
                                gvColumn.DisplayIndex = NextDisplayIndexRight(gvColumn);
                            else
                                gvColumn.DisplayIndex = NextDisplayIndexLeft(gvColumn);
                        }
                        catch (CannotMoveColumnException)
                        {
                            // Don't need to do anything.
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Find the maximum possible display index to move to for the left-key behavior of column up.
        /// </summary>
        private int NextDisplayIndexLeft(GridViewColumn col)
        {
            // Display index 0 is never a target, so a column at 1 or lower cannot move left.
            if (col.DisplayIndex > 1)
            {
                // Skip "One-Off" columns which are the row header columns and don't really participate in the layout
                for (int nextIndex = col.DisplayIndex - 1; nextIndex > 0; nextIndex--)
                {
                    GridViewColumn candidateColumn = _gridView.GetColumnByDisplayIndex(nextIndex);
                    if (candidateColumn != null)
                    {
                        // A column is only swapped with one in the same frozen state, so it never
                        // crosses the frozen boundary. Columns in the other state are skipped.
                        if (candidateColumn.Frozen == col.Frozen)
                        {
                            if (candidateColumn.Visible)
                            {
                                if (candidateColumn.FixedDisplayIndex == null)
                                    return nextIndex;
                            }
                            // A hidden or fixed neighbour in the same state is skipped by
                            // searching again from that neighbour.
                            return NextDisplayIndexLeft(candidateColumn);
                        }
                    }
                }

            }
            throw new CannotMoveColumnException();
        }

        /// <summary>
        /// Find the maximum possible display index to move to for the right-key behavior of column down.
        /// </summary>
        private int NextDisplayIndexRight(GridViewColumn col)
        {
            // A column at the last display index cannot move right.
            if (col.DisplayIndex < _dataGridView.Columns.Count - 1) //can't move 'down' if the col is the last one
            {
                for (int nextIndex = col.DisplayIndex + 1; nextIndex < _dataGridView.Columns.Count; nextIndex++)
                {
                    GridViewColumn candidateColumn = _gridView.GetColumnByDisplayIndex(nextIndex);
                    if (candidateColumn != null)
                    {
                        if (candidateColumn.Frozen == col.Frozen)
                        {
                            if (candidateColumn.Visible)
                            {
                                if (candidateColumn.FixedDisplayIndex == null)
                                    return nextIndex;
                            }
                            // As on the left side, a hidden or fixed neighbour is stepped over by
                            // searching again from it.
                            return NextDisplayIndexRight(candidateColumn);
                        }
                    }

                }

            }
            throw new CannotMoveColumnException();
        }

        #endregion //Keyboard Actions

        #region Helper Methods

        internal bool IsDraggingGridData()
        {
            return _isDraggingGridData;
        }

        /// <summary>
        /// Determine the target for a potential drag/drop operation. Can be null if nothing is appropriate.
        /// </summary>
        private DragOverGridTargetPosition ComputeTargetPositionForDragDrop(GridViewHitTestInfo hitTestInfo)
        {
            // Get the row that the mouse is over.
            int cursorOverRow = hitTestInfo.RowIndex;

            if (cursorOverRow > -1 && cursorOverRow < _dataGridView.Rows.Count)
            {
                // Determine whether row drops go before or after, based on bounds.
                bool targetIsAfterTheRow = hitTestInfo.InBottomHalfOfRow;

                // Return the target position.
                return new DragOverGridTargetPosition(cursorOverRow, targetIsAfterTheRow);
            }

            return null;
        }

        /// <summary>
        /// Blocks drops that would break a linked block. A drop may not go before a linked child,
        /// after a linked parent (except from the keyboard), or between two linked children.
        /// </summary>
        private bool IsValidDestination(int destRowIndex, bool moveToAfter, bool fromKeyboard)
        {
            IGridRowItem destRowItem = null;
            if (destRowIndex > -1 && destRowIndex < _gridView.ViewModel.DisplayList.Count)
                destRowItem = _gridView.ViewModel.DisplayList[destRowIndex] as IGridRowItem;
            if (destRowItem == null)
                return false;
            if (moveToAfter && (destRowItem.IsLinkedParentItem && !fromKeyboard))
                return false;
            if (!moveToAfter && destRowItem.IsLinkedChildItem)
                return false;
            // Checked only when a next row exists. After the last row of a block is allowed; after
            // a child that is followed by another child is not.
            if (moveToAfter && destRowItem.IsLinkedChildItem && destRowIndex < _gridView.ViewModel.DisplayList.Count-1)
            {
                // Check if the next item is the section, if so it is (for a linked item) illegal to drop on.
                IGridRowItem nextRowItem = null;
                if (destRowIndex > -1 && destRowIndex + 1 < _gridView.ViewModel.DisplayList.Count)
                    nextRowItem = _gridView.ViewModel.DisplayList[destRowIndex+1] as IGridRowItem;
                if (nextRowItem != null && nextRowItem.IsLinkedChildItem)
                    return false;
            }
            return true;
        }
        
        private bool CanMoveRowTo(int sourceRowIndex, int destRowIndex, bool moveToAfter, bool fromKeyboard)
        {
            IGridRowItem sourceRowItem = null; IGridRowItem destRowItem = null;

            if (sourceRowIndex > -1 && sourceRowIndex < _gridView.ViewModel.DisplayList.Count)
                sourceRowItem = _gridView.ViewModel.DisplayList[sourceRowIndex] as IGridRowItem;
            if (destRowIndex > -1 && destRowIndex < _gridView.ViewModel.DisplayList.Count)
                destRowItem = _gridView.ViewModel.DisplayList[destRowIndex] as IGridRowItem;

            if (sourceRowItem == null || destRowItem == null)
                return false;

            // Check if the destination index is ok.
            if (!IsValidDestination(destRowIndex, moveToAfter, fromKeyboard))
                return false;

            // To verify allowed movement, we are only going to work within direct siblings (grids and groups).
            if (!(sourceRowItem.ParentItem is IGridGroupItem))
                return false;

            // Compare parents of the source and target row.
            IGridItem destParentItem = destRowItem.ParentItem;
            // When dropping after the last linked child, the parent used for comparison is the
            // group holding the linked block, not the linked parent row.
            if (moveToAfter && destRowItem.IsLinkedChildItem)
            {
                // Get the linked parent item's parent.
                while (destParentItem != null && !(destParentItem is IGridGroupItem))
                    destParentItem = destParentItem.ParentItem;
            }
            return sourceRowItem.ParentItem == destParentItem;
        }

        /// <summary>
        /// Moves the rows one at a time in list order. The target advances by one only when a row
        /// that came from below the target actually moved, so later rows land after it.
        /// </summary>
        private void ReorderRows(List<IGridRowItem> draggedRows, int destinationRowIndex, bool moveToAfter)
        {
            int currentRowMoveIndex = destinationRowIndex;

            foreach (var row in draggedRows)
            {
                // Move all selected rows.
                // Ignore the return index, because we are moving list items up, and this new to me index can go out of bounds during the process.
                // At the end result target index is correct.
                var originalDragDropCurrentRowIndex = row.DisplayListIndex;
                var result = ReorderRows(row.DisplayListIndex, currentRowMoveIndex, moveToAfter);
                if (result != originalDragDropCurrentRowIndex)
                {
                    if (originalDragDropCurrentRowIndex > currentRowMoveIndex)
                        currentRowMoveIndex += 1;
                }
            }
        }

        private int ReorderRows(int sourceRowIndex, int destinationRowIndex, bool moveToAfter)
        {
            // Determine currently selected cell.
            int originalPlace = _dataGridView.CurrentCell.ColumnIndex;

            // Per flag: move the row to be before or after the given destination row.
            int newIndex;
            if (moveToAfter)
                newIndex = _gridView.ViewModel.MoveItemToAfter(sourceRowIndex, destinationRowIndex);
            else
                newIndex = _gridView.ViewModel.MoveItemToBefore(sourceRowIndex, destinationRowIndex);

            // The current cell follows the row to its new index, so focus and selection stay on
            // the moved row.
            _dataGridView.CurrentCell = _dataGridView[originalPlace, newIndex];
            _dataGridView.Rows[newIndex].Selected = true;

            return newIndex;
        }

        private void RenderSelectedRowsToFloatingImages()
        {
            // Rollover and selection styles are swapped for empty styles while the rows are
            // rendered, so the images show no highlight. The originals are put back afterwards.
            GridViewCellStyle normalRolloverStyle = _gridView.RowRolloverDefaultCellStyle;
            GridViewCellStyle normalSelectionStyle = _gridView.SelectionDefaultCellStyle;

            // Save these so we can restore them later.
            _gridView.RowRolloverDefaultCellStyle = new GridViewCellStyle();
            _gridView.SelectionDefaultCellStyle = new GridViewCellStyle();

            IGridRowItem currentRowItem = _gridView.CurrentGridItem as IGridRowItem;
            // Replaces the list without disposing the old images; callers only render when the
            // list is empty.
            _draggedFloatingRows = GridUtils.RenderRowsToFloatingImages(_gridView,
                                                                        GetRowsForItemKeys(_selectedRowKeys),
                                                                        currentRowItem);

            _gridView.RowRolloverDefaultCellStyle = normalRolloverStyle;
            _gridView.SelectionDefaultCellStyle = normalSelectionStyle;
        }

        #endregion //Helper Methods
    }
}
