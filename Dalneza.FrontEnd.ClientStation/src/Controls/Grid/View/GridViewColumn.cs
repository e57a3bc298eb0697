using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// A column of a GridView. It wraps the DataGridViewColumn that the inner grid shows (whose Tag
    /// points back to this column) and adds the grid's own settings: styles, formatters, sorting,
    /// spanning and how the column appears in the column and group selectors.
    /// </summary>
    public abstract class GridViewColumn : IGridViewColumnState
    {
        /// <summary>
        /// Whether a press on a cell of this column may start a row drag.
        /// </summary>
        public enum CellDragMode
        {
            Never,
            Always,
            NotInContentBounds
        }

        private readonly DataGridViewColumn _dgvColumn;
        private GridViewColumnSortMode _sortMode;
        private GridViewCellStyle _cellStyle = new GridViewCellStyle();
        private GridViewColumnHeaderStyle _headerStyle = new GridViewColumnHeaderStyle();
        private PropertyConfig _propertyConfig = new PropertyConfig();
        private bool _isAutoSized = true;
        private bool _appearsInColumnSelector = true;
        private bool _appearsInGroupSelector = true;
        private string _displayTextForColumnSelector;

        protected GridViewColumn(DataGridViewColumn dgvColumn)
        {
            _dgvColumn = dgvColumn;
            _dgvColumn.Tag = this;
            _dgvColumn.HeaderCell = new GridViewColumnHeaderCell(this);
            SortMode = GridViewColumnSortMode.Automatic;
            InitialSortOrder = SortOrder.Ascending;
            EditControlImeMode = ImeMode.Inherit;
        }

        #region Inner column

        [Browsable(false)]
        protected internal DataGridViewColumn DataGridViewColumn
        {
            get { return _dgvColumn; }
        }

        [Browsable(false)]
        protected DataGridViewColumn DataGridColumn
        {
            get { return _dgvColumn; }
        }

        [Browsable(false)]
        public GridViewColumnHeaderCell HeaderCell
        {
            get { return _dgvColumn.HeaderCell as GridViewColumnHeaderCell; }
        }

        /// <summary>
        /// The grid showing this column, found through the inner grid's Tag; null until the column
        /// is added.
        /// </summary>
        [Browsable(false)]
        public GridView GridView
        {
            get { return _dgvColumn.DataGridView == null ? null : _dgvColumn.DataGridView.Tag as GridView; }
        }

        /// <summary>
        /// The column's rectangle in the inner grid; only the displayed part when scrolled.
        /// </summary>
        [Browsable(false)]
        public Rectangle DisplayRectangle
        {
            get
            {
                DataGridView dgv = _dgvColumn.DataGridView;
                return dgv == null ? Rectangle.Empty : dgv.GetColumnDisplayRectangle(_dgvColumn.Index, false);
            }
        }

        #endregion

        #region Column properties

        public string Name
        {
            get { return _dgvColumn.Name; }
            set { _dgvColumn.Name = value; }
        }

        public string HeaderText
        {
            get { return _dgvColumn.HeaderText; }
            set { _dgvColumn.HeaderText = value; }
        }

        public string DataPropertyName
        {
            get { return _dgvColumn.DataPropertyName; }
            set { _dgvColumn.DataPropertyName = value; }
        }

        public virtual bool Visible
        {
            get { return _dgvColumn.Visible; }
            set { _dgvColumn.Visible = value; }
        }

        public int Width
        {
            get { return _dgvColumn.Width; }
            // Less than the minimum width is taken as the minimum, as .NET's DataGridView does (Mono's throws).
            set { _dgvColumn.Width = Math.Max(value, _dgvColumn.MinimumWidth); }
        }

        public int MinimumWidth
        {
            get { return _dgvColumn.MinimumWidth; }
            set { _dgvColumn.MinimumWidth = value; }
        }

        public int DisplayIndex
        {
            get { return _dgvColumn.DisplayIndex; }
            set
            {
                DataGridView grid = _dgvColumn.DataGridView;
                List<DataGridViewColumn> order = grid == null ? null : grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).ToList();
                _dgvColumn.DisplayIndex = value;
                if (order == null)
                {
                    return;
                }
                // The column is taken out of its place and put in at the new one, as .NET's DataGridView does. Mono's sorts
                // the columns by their new values and breaks a tie by their index: there each column in turn is moved to the
                // end, which never ties.
                order.Remove(_dgvColumn);
                order.Insert(value, _dgvColumn);
                if (order.Where((column, index) => column.DisplayIndex != index).Any())
                {
                    foreach (DataGridViewColumn column in order)
                    {
                        column.DisplayIndex = order.Count;
                    }
                }
            }
        }

        public bool ReadOnly
        {
            get { return _dgvColumn.ReadOnly; }
            set { _dgvColumn.ReadOnly = value; }
        }

        public bool Frozen
        {
            get { return _dgvColumn.Frozen; }
            set { _dgvColumn.Frozen = value; }
        }

        /// <summary>
        /// Every sort mode except ProgrammaticNoGlyph leaves room for the sort glyph; the inner
        /// column never sorts itself, the grid sorts through its view model.
        /// </summary>
        public GridViewColumnSortMode SortMode
        {
            get { return _sortMode; }
            set
            {
                _sortMode = value;
                _dgvColumn.SortMode = value == GridViewColumnSortMode.ProgrammaticNoGlyph
                    ? DataGridViewColumnSortMode.NotSortable
                    : DataGridViewColumnSortMode.Programmatic;
            }
        }

        /// <summary>
        /// The order of the first sort (or grouping) by this column.
        /// </summary>
        [DefaultValue(SortOrder.Ascending)]
        public SortOrder InitialSortOrder { get; set; }

        /// <summary>
        /// A glyph to show whatever the view model's sort; None shows the real sort.
        /// </summary>
        [DefaultValue(SortOrder.None)]
        public SortOrder SortGlyphOverrideOrder { get; set; }

        public bool SortFormattedValues { get; set; }

        [DefaultValue(true)]
        public virtual bool IsAutoSized
        {
            get { return _isAutoSized; }
            set { _isAutoSized = value; }
        }

        /// <summary>
        /// The display index the column keeps; null lets the user move it.
        /// </summary>
        public int? FixedDisplayIndex { get; set; }

        public ImeMode EditControlImeMode { get; set; }

        #endregion

        #region Styles and formatting

        public virtual GridViewCellStyle CellStyle
        {
            get { return _cellStyle; }
            set { _cellStyle = value; }
        }

        public GridViewColumnHeaderStyle HeaderStyle
        {
            get { return _headerStyle; }
            set { _headerStyle = value; }
        }

        public IGridItemPropertyFormatter Formatter { get; set; }

        public virtual IGridItemPropertyFormatter TooltipTextFormatter { get; set; }

        public IGridItemImageSource ImageSource { get; set; }

        /// <summary>
        /// Sort settings of the column's property, registered with the view model.
        /// </summary>
        public PropertyConfig PropertyConfig
        {
            get { return _propertyConfig; }
            set
            {
                _propertyConfig = value;
                GridView gridView = GridView;
                if (gridView != null)
                {
                    gridView.RegisterPropertyConfigWithViewModel(this);
                }
            }
        }

        #endregion

        #region Spanning, grouping and selectors

        /// <summary>
        /// Whether a cell of this column may spread over empty cells to its right.
        /// </summary>
        public bool MaySpan { get; set; }

        /// <summary>
        /// Whether an empty cell of this column may be covered by a spanning cell to its left.
        /// </summary>
        public bool MayBeSpannedOver { get; set; }

        /// <summary>
        /// The grouped column hosting this one; null for a top level column.
        /// </summary>
        [Browsable(false)]
        public GridViewColumn ParentColumn { get; internal set; }

        /// <summary>
        /// A column grouped on in place of this one (for example a hidden sort column).
        /// </summary>
        public GridViewColumn AssociatedGroupingColumn { get; set; }

        [DefaultValue(true)]
        public bool AppearsInColumnSelector
        {
            get { return _appearsInColumnSelector; }
            set { _appearsInColumnSelector = value; }
        }

        [DefaultValue(true)]
        public bool AppearsInGroupSelector
        {
            get { return _appearsInGroupSelector; }
            set { _appearsInGroupSelector = value; }
        }

        public bool AlwaysCheckedInColumnSelector { get; set; }

        /// <summary>
        /// The text the selectors show; the header text when none is set.
        /// </summary>
        public string DisplayTextForColumnSelector
        {
            get { return _displayTextForColumnSelector ?? HeaderText; }
            set { _displayTextForColumnSelector = value; }
        }

        /// <summary>
        /// The visibility the user chose; null when never chosen.
        /// </summary>
        [Browsable(false)]
        public bool? UserPrefferedVisibility { get; set; }

        #endregion

        public abstract CellDragMode GetCellDragMode(int rowIndex);

        /// <summary>
        /// Called once the column's inner column is in the grid.
        /// </summary>
        protected internal virtual void AddedToCollection(GridViewColumnCollection columns)
        {
            if (FixedDisplayIndex != null && FixedDisplayIndex.Value < _dgvColumn.DataGridView.Columns.Count)
            {
                DisplayIndex = FixedDisplayIndex.Value;
            }
            columns.GridView.RegisterPropertyConfigWithViewModel(this);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
