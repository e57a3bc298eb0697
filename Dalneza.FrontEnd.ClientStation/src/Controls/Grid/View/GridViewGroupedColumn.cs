/*
 * Shows several hidden nested columns side by side inside one visible grid column, drawing each
 * nested column's cell in its own slice of the host cell. When the host is added to a grid,
 * AddedToCollection creates a private collection of nested columns, hooks view-model changes and
 * divider double-clicks, and works out which nested columns have data. That visibility map is
 * rebuilt whenever the nested list or the view model changes, and it drives host visibility,
 * auto-sizing and slice layout. With full-width group headers, data is tracked per top-level
 * group, so a nested column with no data in a group can be filled from a hidden compatible column.
 * The private cell type relays sizing, painting, mouse input and tooltips to the mapped nested
 * cells.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Point = System.Drawing.Point;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Most members need AddedToCollection to have run first, because the nested collection and the
    /// grid reference are only assigned there.
    /// </summary>
    public class GridViewGroupedColumn : GridViewColumn
    {
        /// <summary>
        /// The host's underlying column uses the private group cell as its template, so every row
        /// cell in it is a DGVGroupCell; sorting is programmatic with no glyph and the minimum
        /// width is 2 pixels.
        /// </summary>
        public GridViewGroupedColumn()
            : this(new DGVGroupColumn())
        {
            SortMode = GridViewColumnSortMode.ProgrammaticNoGlyph;
            MinimumWidth = 2;
            ReadOnly = true;
        }
        /// <summary>
        /// For each visible top-level group, the nested columns with at least one non-empty value
        /// among that group's visible items. Only the full-width-header branch of
        /// ComputeColumnVisibility fills it; in the other branch it stays empty, and lookups then
        /// return null.
        /// </summary>
        private readonly Dictionary<IGridGroupItem, List<GridViewColumn>> _columnsWithDataInEachGroup = new Dictionary<IGridGroupItem, List<GridViewColumn>>();
        /// <summary>
        /// After each ComputeColumnVisibility run, every nested column has an entry here, true or
        /// false.
        /// </summary>
        private readonly Dictionary<GridViewColumn, bool> _columnVisibility = new Dictionary<GridViewColumn, bool>();

        private GridViewHiddenColumnsCollection _columns;
        /// <summary>
        /// Visibility the caller asked for; base.Visible is derived from this and from the nested
        /// visibility map in UpdateVisibility.
        /// </summary>
        private bool _setVisible = true;
        /// <summary>
        /// Whether a filter matcher was present at the last handled view-model change, so that a
        /// filter being cleared (matcher back to null) still counts as a filter change.
        /// </summary>
        private bool _filterMatcherSet;
        private GridView _gridView;

        [DefaultValue(true), Category("Appearance")]
        public bool RenderNestedColumnHeading { get; } = true;

        [Browsable(false)]
        public List<CompatibleColumnPair> CompatibleColumns { get; } = new List<CompatibleColumnPair>();

        /// <summary>
        /// The tooltip formatter lets a host cell's tooltip come from whichever nested column lies
        /// under the mouse.
        /// </summary>
        private GridViewGroupedColumn(DGVGroupColumn dgvColumn)
            : base(dgvColumn)
        {
            TooltipTextFormatter = new TooltipFormatter(this);
        }

        public override bool Visible
        {
            // Returns the requested value, so this can read true while the host is hidden because
            // no nested column is visible.
            get { return _setVisible; }
            set
            {
                _setVisible = value;
                UpdateVisibility();
            }
        }

        [Browsable(false)]
        public GridViewColumnCollection Columns { get { return _columns; } }

        /// <summary>
        /// Host width divided by the visible nested width sum, saved at the last rescale; used when
        /// the previous visible sum is zero and no ratio can be taken.
        /// </summary>
        private double _previousScalingFactor;

        internal int VisibleColumnCount
        {
            // Counts true entries in the map, so it is zero before the first visibility
            // computation.
            get
            {
                int count = 0;

                foreach (KeyValuePair<GridViewColumn, bool> kvp in _columnVisibility)
                {
                    if (kvp.Value) count++;
                }

                return count;
            }
        }

        [Browsable(false)]
        internal List<GridViewColumn> VisibleColumns
        {
            // Keeps the order of the nested collection and filters by the visibility map; each
            // read builds a new list, so loops that read it repeatedly rebuild it each time.
            get
            {
                List<GridViewColumn> visibleColumns = new List<GridViewColumn>();

                foreach (GridViewColumn column in Columns)
                {
                    bool visibility;
                    if (_columnVisibility.TryGetValue(column, out visibility) && visibility)
                    {
                        visibleColumns.Add(column);
                    }
                }

                return visibleColumns;
            }
        }

        private bool _isSizingInternal;
        public override bool IsAutoSized
        {
            get { return base.IsAutoSized; }
            // Assignments made while SizeToFit is setting Width are dropped, so the auto-size flag
            // keeps its value through the internal resize.
            set
            {
                if (!_isSizingInternal)
                {
                    base.IsAutoSized = value;
                }
            }
        }

        /// <summary>
        /// Returns the column whose data belongs in a nested slot for this item. Example: for a
        /// data row whose parent is group G, whose parent is the root, the loop moves once (row to
        /// G) and stops because the root has no parent, so G is the group looked up. A top-level
        /// item keeps itself. When that item is not a group, the slot keeps its own column.
        /// </summary>
        internal GridViewColumn GetMappedColumn(IGridItem gridItem, GridViewColumn nestedColumn)
        {
            // find the group that is ancestor of the gridItem
            IGridItem item = gridItem;
            while (item.ParentItem != null && item.ParentItem.ParentItem != null)
            {
                item = item.ParentItem;
            }

            var group = item as IGridGroupItem;
            if (group == null)
            {
                return nestedColumn;
            }

            List<GridViewColumn> groupColumns;
            // A group missing from the map (no full-width headers, or the group was hidden at the
            // last recompute) leaves groupColumns null, so the nested column is returned
            // unchanged.
            _columnsWithDataInEachGroup.TryGetValue(group, out groupColumns);

            // if the group has no data in the nested column, use a compatible hidden column that has data in this group
            if (groupColumns != null && !groupColumns.Contains(nestedColumn))
            {
                // The first compatible partner that is currently hidden and has data in this group
                // wins; the order follows CompatibleColumns.
                var compatibles = GetCompatibleColumns(nestedColumn).ToList();
                foreach (GridViewColumn compatible in compatibles)
                {
                    if (!VisibleColumns.Contains(compatible) && groupColumns.Contains(compatible))
                    {
                        return compatible;
                    }
                }
            }

            return nestedColumn;
        }

        /// <summary>
        /// Gives the cell that supplies a slot's content. Group rows that draw nested headings use
        /// the mapped column's header cell; every other row is looked up by its DisplayListIndex,
        /// so DataGridView row indexes must match display-list positions.
        /// </summary>
        internal protected DataGridViewCell GetMappedCell(IGridItem gridItem, GridViewColumn nestedColumn)
        {
            DataGridView dataGridView = DataGridViewColumn.DataGridView;
            GridViewColumn mappedColumn = GetMappedColumn(gridItem, nestedColumn);
            int columnIndex = mappedColumn.DataGridViewColumn.Index;
            DataGridViewCell mappedCell;
            IGridGroupItem group = gridItem as IGridGroupItem;
            // if the renderItem is a group item with nested column heading do not use DGV indexing to retrieve the cell, but rather grab the header cell
            if (group != null && RenderNestedHeaders(group))
            {
                mappedCell = mappedColumn.HeaderCell;
            }
            else
            {
                mappedCell = dataGridView.Rows[gridItem.DisplayListIndex].Cells[columnIndex];
            }

            return mappedCell;
        }

        /// <summary>
        /// Nested headings need the group's computed style to be full width and
        /// RenderNestedColumnHeading to be set.
        /// </summary>
        private bool RenderNestedHeaders(IGridGroupItem groupItem)
        {
            if (groupItem == null) return false;
            GridViewGroupHeaderStyle computedGroupStyle = GridView.GroupHeaderStyles.GetComputedStyleForGroup(GridView, groupItem);
            return computedGroupStyle.HeaderType == GroupHeaderType.FullWidth && RenderNestedColumnHeading;
        }

        /// <summary>
        /// True only when the group has a recorded entry, the column has no data in it, and none of
        /// its hidden compatible partners has data there either; a column with no partners
        /// therefore counts as empty. An unrecorded group or a column with data gives false.
        /// </summary>
        internal bool IsNestedColumnEmpty(IGridGroupItem groupItem, GridViewColumn column)
        {
            List<GridViewColumn> groupColumns;
            _columnsWithDataInEachGroup.TryGetValue(groupItem, out groupColumns);

            if (groupColumns != null && !groupColumns.Contains(column))
            {
                var compatibles = GetCompatibleColumns(column);
                bool columnsAreEmpty = true;
                foreach (GridViewColumn compatible in compatibles)
                {
                    if (!VisibleColumns.Contains(compatible))
                    {
                        columnsAreEmpty &= !_columnsWithDataInEachGroup[groupItem].Contains(compatible);
                    }
                }
                return columnsAreEmpty;
            }
            return false;
        }

        /// <summary>
        /// Scans every item under the group, skipping invisible ones, and stops at the first value
        /// that is neither null nor equal to string.Empty. Non-string values such as 0 count as
        /// data because Equals against a string is false for them.
        /// </summary>
        private bool IsColumnEmpty(IGridGroupItem groupItem, GridViewColumn column)
        {
            var items = ViewModelHelper.GetAllItems(groupItem);
            foreach (var currentItem in items)
            {
                if (!currentItem.Visible) continue;
                var content = _gridView.GetCellValueFromObjectModel(currentItem, currentItem.DisplayListIndex, column.DataGridViewColumn.Index);
                if (content != null && !content.Equals(string.Empty))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reacts only to the host's own divider, measures every row, and sets Handled so the
        /// DataGridView does not run its own auto-size for this column.
        /// </summary>
        private void DataGridView_ColumnDividerDoubleClick(object sender, DataGridViewColumnDividerDoubleClickEventArgs e)
        {
            if (e.ColumnIndex == DataGridViewColumn.Index)
            {
                SizeToFit(true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each nested column's width becomes the largest of its header's preferred width, its
        /// current width (partial updates only) and the preferred widths of the measured rows. The
        /// host width is then the sum over visible nested columns, raised to the host header's
        /// preferred width when full-width nested headings are drawn.
        /// </summary>
        private void SizeToFit(bool measureAllRows, List<IGridRowItem> rowItems = null)
        {
            // initialize colWidths with the initial width of every nested column
            Dictionary<GridViewColumn, int> colWidths = new Dictionary<GridViewColumn, int>();
            foreach (GridViewColumn column in Columns)
            {
                colWidths.Add(column, GridView.GetColumnHeaderPreferredWidth(column));
            }

            // size the nested columns based on the data in them   
            var dataGridView = GridView.DataGridView;
            // A null or empty row list, or one with as many items as the grid has rows, means a
            // full measurement. Otherwise only the listed rows are measured and current widths act
            // as a floor, so content in rows that were not measured keeps its width.
            bool calculateAllRows = rowItems == null || !rowItems.Any() || rowItems.Count == dataGridView.RowCount;

            if (!calculateAllRows)
            {
                foreach (GridViewColumn column in Columns)
                {
                    var colWidth = column.Width;
                    if (colWidth > colWidths[column])
                    {
                        colWidths[column] = colWidth;
                    }
                }
            }

            // when we have many rows and when "include all rows" is false we only check a predetermined maximum number of rows (50)
            if (dataGridView.RowCount > 50 && !measureAllRows)
            {
                double increment = dataGridView.RowCount;
                for (double i = 0; i < 50; i += 1d)
                {
                    int rowIndex = (int)Math.Floor((i * increment) / 50);
                    // In a partial update a sampled row is measured only if it is in rowItems; the
                    // Any check is linear in the list for each row.
                    if (calculateAllRows || rowItems.Any(ri => ri.DisplayListIndex == rowIndex))
                    {
                        ComputeColWidthsForRow(rowIndex, colWidths);
                    }
                }
            }
            else
            {
                for (int rowIndex = 0; rowIndex < dataGridView.RowCount; ++rowIndex)
                {
                    if (calculateAllRows || rowItems.Any(ri => ri.DisplayListIndex == rowIndex))
                    {
                        ComputeColWidthsForRow(rowIndex, colWidths);
                    }
                }
            }

            // Widths are worked out for all nested columns but applied only to visible ones, and
            // only visible ones add to the host width.
            int cumWidth = 0;
            foreach (GridViewColumn column in VisibleColumns)
            {
                int width = colWidths[column];
                if (column.Width != width)
                {
                    column.Width = width;
                }

                cumWidth += column.Width;
            }

            // This check reads the first group level's header style, while RenderNestedHeaders
            // uses each group's computed style.
            bool shouldRenderHeaders = _gridView.ViewModel.GroupDescriptions != null &&
                                       _gridView.ViewModel.GroupDescriptions.Count > 0 &&
                                       _gridView.GroupHeaderStyles[0].HeaderType == GroupHeaderType.FullWidth && RenderNestedColumnHeading;

            if (shouldRenderHeaders)
            {
                int preferredWidth = GridView.GetColumnHeaderPreferredWidth(this);
                if (preferredWidth > cumWidth)
                {
                    cumWidth = preferredWidth;
                }
            }

            if (Width != cumWidth)
            {
                // The try/finally resets _isSizingInternal even if setting Width throws, so later
                // IsAutoSized assignments are not dropped.
                try
                {
                    _isSizingInternal = true;
                    Width = cumWidth;
                }
                finally
                {
                    _isSizingInternal = false;
                }
            }
        }

        /// <summary>
        /// Raises colWidths for one row. Each nested column is measured with the cell GetMappedCell
        /// returns, which may belong to a compatible column or be a header cell (measured with row
        /// -1). The style comes from the nested column's own index layered on the grid's default
        /// cell style, and cells that do not implement IPaintableCell are skipped.
        /// </summary>
        private void ComputeColWidthsForRow(int rowIndex, Dictionary<GridViewColumn, int> colWidths)
        {
            foreach (GridViewColumn column in Columns)
            {
                IGridItem item = GridView.ViewModel.DisplayList[rowIndex];
                DataGridViewCell cell = GetMappedCell(item, column);

                IPaintableCell paintableCell = cell as IPaintableCell;
                if (paintableCell == null)
                    continue;

                var epr = ((paintableCell as GridViewColumnHeaderCell) != null) ? -1 : rowIndex;
                GridViewCellStyle style = GridView.ComputeCellStyle(column.DataGridViewColumn.Index, rowIndex);
                DataGridViewCellStyle dgvStyle = new DataGridViewCellStyle(DataGridViewColumn.DataGridView.DefaultCellStyle);
                dgvStyle = style.CreateDGVCellStyle(dgvStyle);

                Size cellSize = paintableCell.GetPreferredSizeInternal(GridView.MeasureGraphics, dgvStyle, epr, Size.Empty);
                if (cellSize.Width > colWidths[column])
                {
                    colWidths[column] = cellSize.Width;
                }
            }
        }

        /// <summary>
        /// The location is relative to the host cell and is made absolute with
        /// DisplayRectangle.Location. When the host is partly scrolled off the left, the point
        /// moves left by the hidden width. Example: Width 300, visible width 200 at X 0, location X
        /// 50 gives -50, which lies 50 pixels into the widened rectangle that starts at -100.
        /// Returns null when no visible nested column contains the point.
        /// </summary>
        public GridViewColumn GetColumn(IGridItem item, Point location)
        {
            Point absoluteLocation = new Point(location.X, location.Y);
            absoluteLocation.Offset(DisplayRectangle.Location);
            if (DisplayRectangle.Width < Width)
            {
                absoluteLocation.Offset(DisplayRectangle.Width - Width, 0);
            }

            foreach (GridViewColumn column in Columns)
            {
                if (GetNestedColumnDisplayRectangle(column).Contains(absoluteLocation))
                {
                    return column;
                }
            }
            return null;
        }

        /// <summary>
        /// Splits the host's display rectangle among visible nested columns in proportion to their
        /// Width values. Example: widths 40 and 60, display width 200 at X 10: the sum is 100, so
        /// the second column starts at 10 + 40*200/100 = 90 and gets 120, the remainder up to the
        /// right edge 210. A column that is not visible has index -1, so its rectangle starts at
        /// the left edge.
        /// </summary>
        public Rectangle GetNestedColumnDisplayRectangle(GridViewColumn nestedColumn)
        {
            Rectangle displayRectangle = DisplayRectangle;
            // A host partly scrolled out of view reports a narrower DisplayRectangle; moving X
            // left by the hidden part and using the full Width keeps slices where they would be if
            // the whole host were visible.
            if (displayRectangle.Width < Width)
            {
                displayRectangle.X -= Width - displayRectangle.Width;
                displayRectangle.Width = Width;
            }

            // determine the rectangle of this column
            int sumWidths = 0;
            int x = 0;
            int index = VisibleColumns.IndexOf(nestedColumn);
            for (int i = 0; i < VisibleColumns.Count; i++)
            {
                if (i == index)
                {
                    x = sumWidths;
                }
                sumWidths += VisibleColumns[i].Width;
            }

            int columnX = displayRectangle.X + (x * displayRectangle.Width) / sumWidths;
            int columnWidth = (nestedColumn.Width * displayRectangle.Width) / sumWidths;

            Rectangle res = new Rectangle(columnX, displayRectangle.Y, columnWidth, displayRectangle.Height);
            if (index == VisibleColumns.Count - 1)
            {
                // give the last column what is left, there might be some pixels missing due to rounding errors 
                res.Width = displayRectangle.Right - res.X;
            }

            return res;
        }

        /// <summary>
        /// The nested collection and _gridView must be assigned before ComputeColumnVisibility,
        /// which reads both and returns early while the view model is null; the base call comes
        /// last.
        /// </summary>
        protected internal override void AddedToCollection(GridViewColumnCollection columns)
        {
            DataGridView dataGridView = DataGridViewColumn.DataGridView;
            _columns = new GridViewHiddenColumnsCollection(dataGridView, columns.GridView, this);
            _columns.ListChanged += Columns_ListChanged;

            _gridView = columns.GridView;
            _gridView.ViewModelChanged += ViewModel_ViewModelChanged;

            ComputeColumnVisibility();
            UpdateVisibility();

            dataGridView.ColumnDividerDoubleClick += DataGridView_ColumnDividerDoubleClick;

            base.AddedToCollection(columns);
        }

        /// <summary>
        /// Any change to the nested list rebuilds visibility, updates host visibility and gives
        /// each nested column the host's DisplayIndex.
        /// </summary>
        private void Columns_ListChanged(object sender, ListChangedEventArgs e)
        {
            ComputeColumnVisibility();
            UpdateVisibility();
            UpdateChildrenDisplayIndex();
        }

        internal bool IsColumnVisible(GridViewColumn column)
        {
            return _columnVisibility.ContainsKey(column) && _columnVisibility[column];
        }

        /// <summary>
        /// With per-group data recorded, a column counts as having data if any group lists it. With
        /// nothing recorded (no full-width headers or no visible groups), it falls back to the
        /// column's visibility flag.
        /// </summary>
        internal bool DoesColumnContainData(GridViewColumn column)
        {
            if (_columnsWithDataInEachGroup.Values.Count > 0)
            {
                foreach (List<GridViewColumn> columns in _columnsWithDataInEachGroup.Values)
                {
                    if (columns.Contains(column))
                    {
                        return true;
                    }
                }
            }
            else
            {
                return IsColumnVisible(column);
            }

            return false;
        }

        private void UpdateChildrenDisplayIndex()
        {
            foreach (GridViewColumn column in _columns)
            {
                column.DisplayIndex = DisplayIndex;
            }
        }

        /// <summary>
        /// The host is shown only when the caller wants it and at least one nested column is
        /// visible.
        /// </summary>
        private void UpdateVisibility()
        {
            base.Visible = _setVisible && VisibleColumns.Count > 0;
        }

        /// <summary>
        /// Without full-width headers, a nested column is visible if any display-list row has a
        /// non-empty value in it or if it has no DataPropertyName. With them, each visible
        /// top-level group records its columns with data, and a column becomes visible unless a
        /// compatible partner is already visible and lacks data in this group. Example: A and B are
        /// compatible, group 1 has data only in A and group 2 only in B: A becomes visible, B stays
        /// hidden, and GetMappedColumn then shows B's values under A for group 2.
        /// </summary>
        private void ComputeColumnVisibility(List<IGridRowItem> rowItems = null)
        {
            if (_gridView.ViewModel == null)
            {
                return;
            }
            //update columnsWithDataInEachGroup with the columns that have data in each group
            _columnVisibility.Clear();
            _columnsWithDataInEachGroup.Clear();

            bool shouldRenderHeaders = _gridView.ViewModel.GroupDescriptions != null &&
                                       _gridView.ViewModel.GroupDescriptions.Count > 0 &&
                                       _gridView.GroupHeaderStyles[0].HeaderType == GroupHeaderType.FullWidth &&
                                       RenderNestedColumnHeading;

            if (!shouldRenderHeaders)
            {
                foreach (var item in _gridView.ViewModel.DisplayList)
                {
                    foreach (var column in _columns)
                    {
                        // Once a column is marked visible it is not tested against later rows,
                        // which bounds the scan to columns still without data.
                        if (_columnVisibility.ContainsKey(column)) continue;

                        if (!string.IsNullOrEmpty(column.DataPropertyName))
                        {
                            var cellProp = _gridView.GetCellValueFromObjectModel(item, item.DisplayListIndex, column.DataGridViewColumn.Index);
                            if (cellProp != null && !cellProp.Equals(""))
                            {
                                _columnVisibility.Add(column, true);
                            }
                        }
                        else
                        {
                            _columnVisibility.Add(column, true);
                        }
                    }
                }
            }
            else
            {
                // The foreach casts every top-level item to IGridGroupItem, so in this branch each
                // top-level item must implement it or an InvalidCastException is thrown.
                foreach (IGridGroupItem group in _gridView.ViewModel.TopLevelItems)
                {
                    if (!group.Visible) continue;
                    List<GridViewColumn> groupColumns = new List<GridViewColumn>();
                    foreach (GridViewColumn column in _columns)
                    {
                        if (IsColumnEmpty(group, column)) continue;
                        if (groupColumns.Contains(column)) continue;

                        groupColumns.Add(column);
                    }
                    _columnsWithDataInEachGroup.Add(group, groupColumns);

                    foreach (var column in groupColumns)
                    {
                        if (_columnVisibility.ContainsKey(column)) continue;

                        IEnumerable<GridViewColumn> compatibles = GetCompatibleColumns(column);
                        bool addColumn = false;
                        // An already-visible partner with no data in this group can host this
                        // column's values through GetMappedColumn, so a separate visible slot is
                        // not added.
                        foreach (GridViewColumn compatible in compatibles)
                        {
                            if (compatible != null && _columnVisibility.ContainsKey(compatible) && !groupColumns.Contains(compatible))
                            {
                                addColumn = true;
                                break;
                            }
                        }

                        if (!addColumn && !_columnVisibility.ContainsKey(column))
                        {
                            _columnVisibility.Add(column, true);
                        }
                    }
                }
            }

            // Columns not marked visible are stored as false, which is what VisibleColumns and
            // IsColumnVisible read.
            foreach (GridViewColumn column in _columns)
            {
                if (!_columnVisibility.ContainsKey(column))
                {
                    _columnVisibility.Add(column, false);
                }
            }

            // Auto-sized hosts are refitted with sampled rows, limited to rowItems when a partial
            // row list is passed.
            if (IsAutoSized)
            {
                SizeToFit(false, rowItems);
            }
        }

        /// <summary>
        /// A pair has no direction: GetCompatibleColumns yields the other member whichever side
        /// matches.
        /// </summary>
        public struct CompatibleColumnPair
        {
            public GridViewColumn ColumnOne { get; set; }
            public GridViewColumn ColumnTwo { get; set; }
        }

        /// <summary>
        /// A lazy iterator that yields one partner per matching pair, so duplicate pairs yield
        /// duplicates and an unset member yields null.
        /// </summary>
        private IEnumerable<GridViewColumn> GetCompatibleColumns(GridViewColumn column)
        {
            foreach (GridViewGroupedColumn.CompatibleColumnPair pair in CompatibleColumns)
            {
                if (pair.ColumnOne == column)
                {
                    yield return pair.ColumnTwo;
                }

                if (pair.ColumnTwo == column)
                {
                    yield return pair.ColumnOne;
                }
            }
        }

        /// <summary>
        /// Runs only while the host is requested visible; in that case _filterMatcherSet is not
        /// updated. It reacts to filter changes, full refreshes, group and group-state changes,
        /// added items, and updated items whose property is unnamed or bound to a nested column. It
        /// then rebuilds visibility for the event's rows and, when not auto-sized, rescales the
        /// host by how much the visible nested widths changed.
        /// </summary>
        private void ViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
        {
            bool filterHasChanged = e.ChangeType == ViewModelChangeType.FilterOrHighlight && (_gridView.ViewModel.FilterMatcher != null || _filterMatcherSet);
            if (!_setVisible)
            {
                return;
            }

            if (!filterHasChanged &&
                e.ChangeType != ViewModelChangeType.All
                && e.ChangeType != ViewModelChangeType.GroupStateChanged
                && e.ChangeType != ViewModelChangeType.Group
                && e.ChangeType != ViewModelChangeType.ItemsAdded
                && e.ChangeType != ViewModelChangeType.ItemUpdated)
            {
                return;
            }

            if (e.ChangeType == ViewModelChangeType.ItemUpdated && !string.IsNullOrEmpty(e.PropertyName) && _columns.GetByDataPropertyName(e.PropertyName) == null)
            {
                return;
            }

            _filterMatcherSet = _gridView.ViewModel.FilterMatcher != null;

            // Taken before the recompute, so it reflects the visibility from the previous
            // computation.
            int visibleWidthSum = 0;
            foreach (GridViewColumn column in _columns)
            {
                if (IsColumnVisible(column))
                {
                    visibleWidthSum += column.Width;
                }
            }

            ComputeColumnVisibility(e.ViewModelRows);

            // recomputing the widths of all the nested columns may fill exact width the GroupedColumn we are visualizing, but in some cases there can be some rounding
            // errors and precision loss that may cause us to be short of pixels. If the nested columns do not fill the exact width of the hosting column increase the hosting
            // column's width with the difference one hand and change each nested column's width while it is being autosized (by setting the GridView's ColumnsAreAutoSizing = true)
            int updatedWidthSum = 0;
            foreach (GridViewColumn column in VisibleColumns)
            {
                updatedWidthSum += column.Width;
            }

            // Example: Width 150, old sum 100, new sum 120 gives a Width of 150*120/100 = 180, and
            // 1.5 is stored. If the old sum was 0, the stored factor is used instead: a new sum of
            // 80 with a factor of 1.5 gives 120. ColumnsAreAutoSizing is set for the change and
            // restored afterwards.
            if (IsAutoSized == false && visibleWidthSum != updatedWidthSum)
            {
                double scaleFactor = (double)Width / visibleWidthSum;
                bool previousAutosizeFlag = _gridView.ColumnsAreAutoSizing;
                _gridView.ColumnsAreAutoSizing = true;
                if (visibleWidthSum != 0)
                {
                    Width = (Width * updatedWidthSum) / visibleWidthSum;
                }
                else if (_previousScalingFactor > 0)
                {
                    Width = (int)(updatedWidthSum * _previousScalingFactor);
                }
                _previousScalingFactor = scaleFactor;
                _gridView.ColumnsAreAutoSizing = previousAutosizeFlag;
            }

            UpdateVisibility();
        }

        public override CellDragMode GetCellDragMode(int rowIndex)
        {
            return CellDragMode.Always;
        }

        /// <summary>
        /// Holds the nested columns: each inserted column is hidden in the DataGridView, starts at
        /// width 10 and gets the host as its ParentColumn.
        /// </summary>
        private class GridViewHiddenColumnsCollection : GridViewColumnCollection
        {
            private readonly GridViewGroupedColumn _groupCol;
            internal GridViewHiddenColumnsCollection(DataGridView dataGridView, GridView gridView, GridViewGroupedColumn groupCol)
                : base(dataGridView, gridView)
            {
                _groupCol = groupCol;
            }

            protected override void InsertItem(int index, GridViewColumn item)
            {
                base.InsertItem(index, item);
                item.DataGridViewColumn.Visible = false;
                item.Width = 10;
                item.ParentColumn = _groupCol;
            }

            protected override void RemoveItem(int index)
            {
                // ParentColumn is cleared before base removal, while this[index] still refers to
                // the item being removed.
                this[index].ParentColumn = null;
                base.RemoveItem(index);
            }

        }

        private class DGVGroupColumn : DataGridViewColumn
        {
            protected internal DGVGroupColumn()
                : this(new DGVGroupCell())
            {
            }

            private DGVGroupColumn(DGVGroupCell dgvCellTemplate)
                : base(dgvCellTemplate)
            {
            }
        }

        /// <summary>
        /// The host column's cell. It finds its GridViewGroupedColumn through the
        /// DataGridViewColumn's Tag and its GridView through the DataGridView's Tag, and both
        /// lookups give null when those tags hold other types.
        /// </summary>
        private class DGVGroupCell : DataGridViewTextBoxCell, IPaintableCell
        {
            private new GridViewGroupedColumn OwningColumn
            {
                get { return base.OwningColumn.Tag as GridViewGroupedColumn; }
            }

            private GridView GridView
            {
                get { return DataGridView.Tag as GridView; }
            }

            /// <summary>
            /// Public wrappers that expose the protected clipboard and sizing members through
            /// IPaintableCell.
            /// </summary>
            public object GetClipboardContentForCellInternal(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
            {
                return GetClipboardContent(rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }

            public Size GetPreferredSizeInternal(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
            {
                return GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
            }

            protected override object GetClipboardContent(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
            {
                GridView gv = DataGridView.Tag as GridView;
                object value = GetEditedFormattedValue(rowIndex, DataGridViewDataErrorContexts.Formatting | DataGridViewDataErrorContexts.ClipboardContent);
                return ExportUtils.GetClipboardContentForCell(gv, this, value, rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }

            /// <summary>
            /// Width is the sum of the mapped cells' preferred widths over visible nested columns
            /// and height is their maximum. Example: 30x20 and 50x24 give 80x24. Returns Size.Empty
            /// when no visible column has a paintable mapped cell.
            /// </summary>
            protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
            {
                Size size = Size.Empty;
                foreach (GridViewColumn column in OwningColumn.VisibleColumns)
                {
                    DataGridViewCell mappedCell = OwningColumn.GetMappedCell(GridView.ViewModel.DisplayList[rowIndex], column);
                    IPaintableCell paintableCell = mappedCell as IPaintableCell;
                    if (paintableCell == null)
                        continue;

                    var epr = ((paintableCell as GridViewColumnHeaderCell) != null) ? -1 : rowIndex;
                    Size cellSize = paintableCell.GetPreferredSizeInternal(graphics, cellStyle, epr, constraintSize);

                    if (size == Size.Empty)
                    {
                        size = cellSize;
                    }
                    else
                    {
                        size.Width += cellSize.Width;
                        if (cellSize.Height > size.Height)
                        {
                            size.Height = cellSize.Height;
                        }
                    }
                }

                return size;
            }

            protected sealed override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle dgvCellStyle, DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle, DataGridViewPaintParts paintParts)
            {
                GridUtils.CellPaint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, dgvCellStyle, dgvAdvancedBorderStyle, paintParts, this, this, true);
            }

            /// <summary>
            /// Paints in three passes: background and borders through base with the paint parts
            /// filtered by GridUtils.RemoveContentAndSelectionPaintParts, then each visible nested
            /// column's mapped cell in its slice, then only Focus through base, so the focus cue is
            /// drawn over the nested content.
            /// </summary>
            public virtual void PaintInternal(CellPaintMethodArgs args)
            {
                GridView gridView = DataGridView.Tag as GridView;
                GridViewCellStyle style = args.DgvCellStyle.Tag as GridViewCellStyle;
                args.DgvAdvancedBorderStyle = GridUtils.GetDGVBorderStyle(style, args.DgvAdvancedBorderStyle);

                base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState, args.Value, args.FormattedValue, args.ErrorText, args.DgvCellStyle, args.DgvAdvancedBorderStyle, GridUtils.RemoveContentAndSelectionPaintParts(args.PaintParts));

                int visibleColumnsCount = OwningColumn.VisibleColumns.Count;
                IGridItem item = GridView.ViewModel.DisplayList[args.RowIndex];
                for (int i = 0; i < visibleColumnsCount; i++)
                {
                    GridViewColumn column = OwningColumn.VisibleColumns[i];
                    DataGridViewCell mappedCell = OwningColumn.GetMappedCell(item, column);
                    Rectangle columnRectangle = OwningColumn.GetNestedColumnDisplayRectangle(column);
                    // The slice takes its horizontal extent from the nested rectangle and its
                    // vertical extent from the host cell being painted.
                    Rectangle cellBounds = new Rectangle(columnRectangle.X, args.CellBounds.Y, columnRectangle.Width, args.CellBounds.Height);

                    // Style and value come from the mapped cell's column, which may be a
                    // compatible hidden column rather than the nested one, combined with the
                    // host's row index.
                    GridViewCellStyle cellStyle = GridView.ComputeCellStyle(mappedCell.ColumnIndex, args.RowIndex);
                    DataGridViewCellStyle dgvCellStyle = new DataGridViewCellStyle(args.DgvCellStyle);
                    dgvCellStyle = cellStyle.CreateDGVCellStyle(dgvCellStyle);
                    DataGridViewAdvancedBorderStyle advancedBorderStyle = cellStyle.BorderStyle.CreateDGVBorderStyle();

                    object value = GridView.GetCellValueFromObjectModel(item, item.DisplayListIndex, mappedCell.ColumnIndex);
                    // A nested heading is a header cell (row -1), whose FormattedValue Mono refuses; its value is the heading.
                    object formattedValue = mappedCell.RowIndex == -1 ? mappedCell.Value : mappedCell.FormattedValue;

                    GridUtils.CellPaint(args.Graphics, args.ClipBounds, cellBounds, args.RowIndex, args.CellState, value, formattedValue, args.ErrorText, dgvCellStyle, advancedBorderStyle, args.PaintParts, mappedCell, mappedCell as IPaintableCell, false);
                }

                base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState, args.Value, args.FormattedValue, args.ErrorText, args.DgvCellStyle, args.DgvAdvancedBorderStyle, DataGridViewPaintParts.Focus);
            }

            /// <summary>
            /// Takes the base inherited style and passes it through GridUtils with this cell's
            /// column index.
            /// </summary>
            public override DataGridViewCellStyle GetInheritedStyle(DataGridViewCellStyle inheritedCellStyle, int rowIndex, bool includeColors)
            {
                var style = base.GetInheritedStyle(inheritedCellStyle, rowIndex, includeColors);
                return GridUtils.GetInheritedStyle(style, rowIndex, DataGridView, ColumnIndex);
            }

            protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
            {
                // A press over a nested slot whose mapped cell is a button cell is forwarded to
                // that cell; the host's own handling runs in every case.
                GridViewButtonColumn.DGVButtonCell actualCell = GetActualCell(e.RowIndex, e.Location) as GridViewButtonColumn.DGVButtonCell;
                if (actualCell != null)
                {
                    actualCell.SimulateMouseDown(e);
                }

                base.OnMouseDown(e);
            }

            protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
            {
                GridViewButtonColumn.DGVButtonCell actualCell = GetActualCell(e.RowIndex, e.Location) as GridViewButtonColumn.DGVButtonCell;
                if (actualCell != null)
                {
                    actualCell.SimulateMouseUp(e);
                }

                base.OnMouseUp(e);
            }

            /// <summary>
            /// The hit point is the current cursor position converted to DataGridView client
            /// coordinates, not a point from the event. Each visible slot is intersected with the
            /// row rectangle, a button cell under the cursor gets a simulated content click, and
            /// OnContentClick is raised for the host afterwards whether or not a slot was hit.
            /// </summary>
            protected override void OnClick(DataGridViewCellEventArgs e)
            {
                var gridItem = GridView.ViewModel.DisplayList[e.RowIndex];

                if (gridItem != null)
                {
                    Rectangle cellDisplayRectangle = GridView.DataGridView.GetRowDisplayRectangle(e.RowIndex, false);
                    Point cursor = Cursor.Position;
                    cursor = GridView.DataGridView.PointToClient(cursor);

                    foreach (GridViewColumn column in (OwningColumn).VisibleColumns)
                    {
                        Rectangle nestedColDispRect = OwningColumn.GetNestedColumnDisplayRectangle(column);
                        Rectangle intersection = cellDisplayRectangle;
                        intersection.Intersect(nestedColDispRect);
                        if (intersection.Contains(cursor))
                        {
                            GridViewButtonColumn.DGVButtonCell mappedCell = OwningColumn.GetMappedCell(gridItem, column) as GridViewButtonColumn.DGVButtonCell;
                            if (mappedCell != null)
                            {
                                mappedCell.SimulateContentClick(e);
                            }
                        }
                    }
                }

                OnContentClick(e);
            }

            /// <summary>
            /// The location is relative to the host cell; returns null when no visible nested
            /// column lies under it.
            /// </summary>
            private DataGridViewCell GetActualCell(int rowIndex, Point location)
            {
                DataGridViewCell actualCell = null;
                GridView gridView = DataGridView.Tag as GridView;
                IGridItem gridItem = gridView.ViewModel.DisplayList[rowIndex];

                GridViewColumn groupColumn = OwningColumn.GetColumn(gridItem, location);
                if (groupColumn != null)
                {
                    actualCell = OwningColumn.GetMappedCell(gridItem, groupColumn);
                }

                return actualCell;
            }
        }

        /// <summary>
        /// Picks the nested column under the mouse by summing nested Width values from the left of
        /// the cell, not the scaled slice widths used for painting. Bounds are strict, so x = 0 and
        /// each boundary pixel give null. It then formats the mapped column's value with that
        /// column's own tooltip formatter, and returns null if the column has none.
        /// </summary>
        private class TooltipFormatter : IGridItemPropertyFormatter
        {
            private readonly GridViewGroupedColumn _column;

            public TooltipFormatter(GridViewGroupedColumn groupedColumn)
            {
                _column = groupedColumn;
            }

            public object FormatValue(object propertyValue, object modelObject)
            {
                // The incoming propertyValue is not used; the value is read again from the
                // hit-test item and the mapped column.
                GridViewHitTestInfo hitTestInfo = _column.GridView.HitTest();
                Point relativePoint = hitTestInfo.PositionWithinCell;
                IGridItem item = hitTestInfo.GridItem;

                if (!relativePoint.IsEmpty && item != null)
                {
                    int xDisplayRectangle = 0;
                    foreach (GridViewColumn column in _column.VisibleColumns)
                    {
                        if (relativePoint.X > xDisplayRectangle && relativePoint.X < xDisplayRectangle + column.Width)
                        {
                            GridViewColumn mappedColumn = _column.GetMappedColumn(item, column);
                            object cell = _column.GridView.GetCellValueFromObjectModel(item, item.DisplayListIndex, mappedColumn.DataGridViewColumn.Index);
                            if (mappedColumn.TooltipTextFormatter != null)
                            {
                                return mappedColumn.TooltipTextFormatter.FormatValue(cell, modelObject);
                            }
                            return null;
                        }
                        xDisplayRectangle += column.Width;
                    }
                }

                return null;
            }
        }
    }
}
