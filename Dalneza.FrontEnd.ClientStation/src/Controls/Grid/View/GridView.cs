/*
 * Hosts a virtual-mode DataGridView and drives it from an IGridViewModel. The view model's
 * DisplayList supplies the row count, cell values, row heights and the row facts that shape each
 * cell's style, and user edits go back through CellValuePushed. Selection and the current cell are
 * synchronised in both directions, and two suppress flags stop each direction from echoing the
 * other during programmatic rebuilds. ComputeCellStyle builds every cell's look from theme-cloned
 * default styles, column styles and row state, caching merged results under a string key that is
 * cleared on any style change. Inner-grid events are re-raised as this control's own events, and
 * an optional empty-column adapter lets cell content span following empty columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Represents a Windows in-Icon Grid
    /// </summary>
    public class GridView : UserControl, ISupportInitialize, IStatefulControl<GridViewState>
	{
		/// <summary>
		/// Upper bound on the rows sampled when a column is auto-sized; ResizeColumn spreads the
		/// samples evenly over the visible rows unless it is told to measure them all.
		/// </summary>
		internal const int MaxRowsMeasured = 50;

		#region Event Definitions

		/// <summary>
		/// Occurs when a cell needs a factory for an editing control. 
		/// For example, check whether idx exists.that this grid's cell template has
		/// EditingControlFactory defined, if not, an event is raised providing the
		/// editing control factory.
		/// </summary>
		public event EventHandler<EditingControlTypeNeededEventArgs> EditingControlTypeNeeded;

        /// <summary>
        /// Occurs when a cell is painted
        /// </summary>
        public event EventHandler<CellPaintingEventArgs> CellPainting;

		/// <summary>
		/// Raised only through OnCellPaintingInternal, which is internal, so only code in this
		/// assembly can raise it; nothing in this class calls it.
		/// </summary>
		public event EventHandler<CellPaintingInternalEventArgs> CellPaintingInternal;

		/// <summary>
		/// Occurs when a cells style needs to be calculated
		/// </summary>
		public event EventHandler<CellStylingEventArgs> CellStyling;

		/// <summary>
		/// Occurs when the grid theme needs to be reset
		/// </summary>
		public event EventHandler<EventArgs> ThemeUpdated;

		/// <summary>
		/// Occurs before the view model is changed
		/// </summary>
		public event EventHandler<ViewModelChangedEventArgs> ViewModelChanged;

		/// <summary>
		/// Occurs before the view model is changed
		/// </summary>
		public event EventHandler<FilterOrHighlightChangedEventArgs> FilterOrHighlightChanged;

		/// <summary>
		/// Occurs when group cell value is not set but is needed by the grid
		/// </summary>
		public event EventHandler<GroupHeaderCellValueNeededArgs> GroupCellValueNeeded;

		/// <summary>
		/// In the case of group rows the first column spans the grid.
		/// </summary>
		public event EventHandler<CellEventArgs> CellClick;
		/// <summary>
		/// In the case of group row the first column spans the grid.
		/// </summary>
		public event EventHandler<CellEventArgs> CellDoubleClick;
		/// <summary>
		/// In the case of group row the first column spans the grid.
		/// </summary>
		public event EventHandler<CellEventArgs> CellContentClick;
		/// <summary>
		/// In the case of group row the first column spans the grid.
		/// </summary>
        public event EventHandler<CellEventArgs> CellContentDoubleClick;
		/// <summary>
		/// Forwarded from the inner grid's CellMouseClick, wrapped with this control and the inner
		/// grid.
		/// </summary>
		public event EventHandler<CellMouseEventArgs> CellMouseClick;
		/// <summary>
		/// In the case of group row the first column spans the grid.
		/// </summary>
        public event EventHandler<CellMouseEventArgs> CellMouseDoubleClick;
		/// <summary>
		/// Raised through the private OnCellMouseMove from the inner grid's CellMouseMove
		/// forwarding.
		/// </summary>
		public event EventHandler<CellMouseEventArgs> CellMouseMove;
		/// <summary>
		/// Passed on only while the DGV-to-view-model suppress flag is clear, so selection rebuilt
		/// by RefreshGridData or RefreshSelectionFocusAndScroll does not reach subscribers.
		/// </summary>
		public event EventHandler<EventArgs> SelectionChanged;
		/// <summary>
		/// Raised after DataGridView_EditingControlShowing has set the editor's ImeMode, so
		/// subscribers see the adjusted editor.
		/// </summary>
		public event EventHandler<DataGridViewEditingControlShowingEventArgs> EditingControlShowing;

		/// <summary>
		/// When nothing subscribes, DataGridView_CellValidating returns at once; a subscriber that
		/// sets Cancel cancels the inner grid's validation of the cell.
		/// </summary>
		public event EventHandler<CellValidatingEventArgs> CellValidating;
		/// <summary>
		/// Occurs when the value of a non-virutal column is updated by the user and committed to the grid view
		/// </summary>
		public event EventHandler<CellValuePushedEventArgs> CellValuePushed;

		/// <summary>
		/// Filtered by the same suppress flag as SelectionChanged, so focus restored during a
		/// rebuild is not reported.
		/// </summary>
		public event EventHandler<EventArgs> CurrentCellChanged;

		/// <summary>
		/// Raised through the protected internal OnRowDragged; no method of this class raises it
		/// itself.
		/// </summary>
		public event EventHandler<RowDraggedEventArgs> RowDragged;

		/// <summary>
		/// Raised through the protected internal OnRowDragDropComplete; no method of this class
		/// raises it itself.
		/// </summary>
		public event EventHandler<RowDragDropCompleteEventArgs> RowDragDropComplete;

		/// <summary>
		/// Forwarded unchanged from the inner grid's DataError event.
		/// </summary>
		public event EventHandler<DataGridViewDataErrorEventArgs> DataError;

		/// <summary>
		/// The four drag events are raised through protected internal methods; the inner grid has
		/// AllowDrop set while this control does not.
		/// </summary>
		public event EventHandler<DragEventArgs> DragEnterGrid;
		/// <summary>
		/// Raised through OnDragOverGrid; not raised by other methods of this class.
		/// </summary>
		public event EventHandler<DragOverGridEventArgs> DragOverGrid;
		/// <summary>
		/// Shares the DragOverGridEventArgs type with DragOverGrid and is raised through
		/// OnDragDropGrid.
		/// </summary>
		public event EventHandler<DragOverGridEventArgs> DragDropGrid;
		/// <summary>
		/// Raised through OnDragLeaveGrid.
		/// </summary>
		public event EventHandler<EventArgs> DragLeaveGrid;

		/// <summary>
		/// Raised from DataGridView_CellBeginEdit for data rows only; setting Cancel stops the edit
		/// before the view model's rebuilds are suspended.
		/// </summary>
		public event EventHandler<CellBeginEditEventArgs> CellBeginEdit;
		/// <summary>
		/// Raised last in DataGridView_CellEndEdit, after the view model's rebuild suppression has
		/// been lifted and EditLocation cleared.
		/// </summary>
		public event EventHandler<CellEventArgs> CellEndEdit;

		/// <summary>
		/// Carries the row bounds with any row header width removed and the width set to all
		/// visible columns; setting Handled stops the inner grid's own painting of that row.
		/// </summary>
		public event EventHandler<RowPrePaintEventArgs> RowPrePaint;
		/// <summary>
		/// Also raised manually from the pre-paint handler when a row's painting was handled there,
		/// since the inner grid then does not paint the row itself.
		/// </summary>
		public event EventHandler<RowPostPaintEventArgs> RowPostPaint;

		/// <summary>
		/// Raised only when a user column's Visible state changes; the expand/collapse and padding
		/// columns are excluded.
		/// </summary>
		public event EventHandler<ColumnEventArgs> ColumnVisibilityChanged;
		/// <summary>
		/// Raised for every column, and always followed by PersistenceStateChanged.
		/// </summary>
		public event EventHandler<ColumnEventArgs> ColumnDisplayIndexChanged;
		/// <summary>
		/// Raised for every column width change, including the fixed columns and widths set while
		/// auto-sizing.
		/// </summary>
		public event EventHandler<ColumnEventArgs> ColumnWidthChanged;

		/// <summary>
		/// Signals that something worth saving changed: sort, group, filter or group state, a user
		/// column width, visibility or order, or an OK from the column selector. Suppressed while
		/// UpdateDynamicColumnVisibility changes a column.
		/// </summary>
		public event EventHandler<EventArgs> PersistenceStateChanged;

		/// <summary>
		/// Forwarded from the inner grid when clipboard data has been built.
		/// </summary>
		public event EventHandler<ClipboardDataConstructedArgs> ClipboardDataConstructed;

		/// <summary>
		/// Occurs when the end user rotates the mouse wheel while holding the ctrl key. The ctrl key by default is used for zooming text, so when the control observes this behaviour it will zoom the font and raise this event.
		/// </summary>
		public event EventHandler<MouseEventArgs> MouseWheelZoom;

		/// <summary>
		/// Raised from ContextMenuStrip_Opening for every hit that is not a column header of a grid
		/// with a view model.
		/// </summary>
		protected void OnContextMenuNeeded(ContextMenuEventArgs args)
		{
			ContextMenuNeeded.SafeInvoke(this, args);
		}

		/// <summary>
		/// Subscribers fill the freshly reset menu; it is cancelled when they set Cancel or leave
		/// it without items.
		/// </summary>
		public event EventHandler<ContextMenuEventArgs> ContextMenuNeeded;

		/// <summary>
		/// Raised before the built-in header menu is built; a subscriber that sets Handled replaces
		/// the built-in items entirely.
		/// </summary>
		protected void OnColumnHeaderContextMenuNeeded(ContextMenuEventArgs args)
		{
			ColumnHeaderContextMenuNeeded.SafeInvoke(this, args);
		}


		/// <summary>
		/// Subscribers get the header hit information and the reset menu strip.
		/// </summary>
		public event EventHandler<ContextMenuEventArgs> ColumnHeaderContextMenuNeeded;

		/// <summary>
		/// Raised by the column chooser item of the header context menu.
		/// </summary>
		protected void OnColumnAndGroupSelectorNeeded()
		{
			ColumnAndGroupSelectorNeeded.SafeInvoke(this, EventArgs.Empty);
		}


		/// <summary>
		/// Subscribers are expected to show a selector; GetColumnAndGroupSelector builds one
		/// configured from this grid.
		/// </summary>
		public event EventHandler<EventArgs> ColumnAndGroupSelectorNeeded;

		/// <summary>
		/// Each raiser below passes its arguments unchanged to the matching event through
		/// SafeInvoke.
		/// </summary>
		protected void OnClipboardDataConstructed(ClipboardDataConstructedArgs args)
		{
			ClipboardDataConstructed.SafeInvoke(this, args);
		}
                
		/// <summary>
		/// Raised from ComputeCellStyle for every call with a real column, after caching,
		/// selection, group and border rules have been applied.
		/// </summary>
		protected void OnCellStyling(CellStylingEventArgs args)
		{
			CellStyling.SafeInvoke(this, args);
		}
		
		/// <summary>
		/// Protected internal so other classes of the assembly can ask subscribers for an editor
		/// type.
		/// </summary>
		protected internal void OnEditingControlTypeNeeded(EditingControlTypeNeededEventArgs args)
		{
			EditingControlTypeNeeded.SafeInvoke(this, args);
		}
				
		/// <summary>
		/// Raised last by ApplyTheme, once every style has been replaced and the theme notified.
		/// </summary>
		protected void OnThemeUpdated()
		{
			ThemeUpdated.SafeInvoke(this, EventArgs.Empty);
		}	
		
		protected void OnCellBeginEdit(CellBeginEditEventArgs args)
		{
			CellBeginEdit.SafeInvoke(this, args);
		}
		
		protected void OnCellEndEdit(CellEventArgs args)
		{
			CellEndEdit.SafeInvoke(this, args);
		}
							
		protected void OnCellPainting(CellPaintingEventArgs args)
		{
			CellPainting.SafeInvoke(this, args);
		}
		
		/// <summary>
		/// Internal raiser for CellPaintingInternal; no caller appears in this class.
		/// </summary>
		internal void OnCellPaintingInternal(CellPaintingInternalEventArgs args)
		{
			CellPaintingInternal.SafeInvoke(this, args);
		}
		
		/// <summary>
		/// Raised near the end of ViewModel_ViewModelChanged, after rows have been rebuilt or
		/// repainted and before auto-sized columns are re-measured.
		/// </summary>
		protected void OnViewModelChanged(ViewModelChangedEventArgs args)
		{
			ViewModelChanged.SafeInvoke(this, args);
		}
		
		/// <summary>
		/// Re-raises the view model's FilterOrHighlightChanged; also called once when a view model
		/// is attached.
		/// </summary>
		protected void OnFilterOrHighlightChanged(FilterOrHighlightChangedEventArgs args)
		{
			FilterOrHighlightChanged.SafeInvoke(this, args);
		}
				
		protected void OnCellValidating(CellValidatingEventArgs args)
		{
			CellValidating.SafeInvoke(this, args);
		}
		
		/// <summary>
		/// Raised before the value is written to the row item, so a subscriber that sets Handled
		/// keeps the grid from writing it.
		/// </summary>
		protected void OnCellValuePushed(CellValuePushedEventArgs args)
		{
			CellValuePushed.SafeInvoke(this, args);
		}

		/// <summary>
		/// Raised only for group header rows whose computed style is SummaryData; the handler's
		/// Value becomes the cell value.
		/// </summary>
		protected void OnGroupCellValueNeeded(GroupHeaderCellValueNeededArgs args)
		{
			GroupCellValueNeeded.SafeInvoke(this, args);
		}

		protected void OnCellClick(CellEventArgs args)
		{
			CellClick.SafeInvoke(this, args);
		}

		protected void OnCellDoubleClick(CellEventArgs args)
		{
			CellDoubleClick.SafeInvoke(this, args);
		}

		protected void OnCellContentClick(CellEventArgs args)
		{
			CellContentClick.SafeInvoke(this, args);
		}

		protected void OnCellContentDoubleClick(CellEventArgs args)
		{
			CellContentDoubleClick.SafeInvoke(this, args);
		}
		
		protected void OnCellMouseClick(CellMouseEventArgs args)
		{
			CellMouseClick.SafeInvoke(this, args);
		}
		
		protected void OnCellMouseDoubleClick(CellMouseEventArgs args)
		{
			CellMouseDoubleClick.SafeInvoke(this, args);
		}
		
		/// <summary>
		/// Private, unlike its siblings, so subclasses cannot raise CellMouseMove.
		/// </summary>
		private void OnCellMouseMove(CellMouseEventArgs args)
		{
			CellMouseMove.SafeInvoke(this, args);
		}		
		
		protected void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs args)
		{
			EditingControlShowing.SafeInvoke(this, args);
		}					
		
		/// <summary>
		/// Skips the public event while selection is being set programmatically from the view
		/// model.
		/// </summary>
		protected void OnSelectionChanged(EventArgs args)
		{
			if (!_suppressSelectAndFocusDGVToVMSynchronisation)
			{
				SelectionChanged.SafeInvoke(this, args);
			}
		}	

		/// <summary>
		/// Same suppression as OnSelectionChanged, for the current cell.
		/// </summary>
		protected void OnCurrentCellChanged(EventArgs args)
		{
			if (!_suppressSelectAndFocusDGVToVMSynchronisation)
			{
				CurrentCellChanged.SafeInvoke(this, args);
			}
		}	
		
		protected internal void OnRowDragged(RowDraggedEventArgs args)
		{
			RowDragged.SafeInvoke(this, args);
		}

		protected internal void OnRowDragDropComplete(RowDragDropCompleteEventArgs args)
		{
			RowDragDropComplete.SafeInvoke(this, args);
		}
		
		protected internal void OnDragEnterGrid(DragEventArgs args)
		{
			DragEnterGrid.SafeInvoke(this, args);
		}

		protected internal void OnDragLeaveGrid(EventArgs args)
		{
			DragLeaveGrid.SafeInvoke(this, args);
		}		
		
		protected internal void OnDragOverGrid(DragOverGridEventArgs args)
		{
			DragOverGrid.SafeInvoke(this, args);
		}		
		
		protected internal void OnDragDropGrid(DragOverGridEventArgs args)
		{
			DragDropGrid.SafeInvoke(this, args);
		}
		
		protected void OnDataError(DataGridViewDataErrorEventArgs args)
		{
			DataError.SafeInvoke(this, args);
		}
		
		
		
		protected void OnRowPrePaint(RowPrePaintEventArgs args)
		{
			RowPrePaint.SafeInvoke(this, args);
		}
		
		protected void OnRowPostPaint(RowPostPaintEventArgs args)
		{
			RowPostPaint.SafeInvoke(this, args);
		}
		
		/// <summary>
		/// Checks the handler directly and also respects _suppressPersistenceStateChanged, which
		/// UpdateDynamicColumnVisibility sets so availability-driven visibility changes are not
		/// reported as user state.
		/// </summary>
		protected void OnPersistenceStateChanged(EventArgs args)
		{
			if(PersistenceStateChanged != null && !_suppressPersistenceStateChanged)
			{
				PersistenceStateChanged(this, args);
			}
		}
				                                                                                                                                                		
		protected void OnColumnVisibilityChanged(ColumnEventArgs args)
		{
			ColumnVisibilityChanged.SafeInvoke(this, args);
		}
		
		protected void OnColumnWidthChanged(ColumnEventArgs args)
		{
			ColumnWidthChanged.SafeInvoke(this, args);
		}
		
		protected void OnColumnDisplayIndexChanged(ColumnEventArgs args)
		{
			ColumnDisplayIndexChanged.SafeInvoke(this, args);
		}
		
		protected void OnMouseWheelZoom(MouseEventArgs args)
		{
			MouseWheelZoom.SafeInvoke(this, args);
		}

		#endregion
		
		#region Fields
        /// <summary>
        /// Stored flag; its setter also makes the expand/collapse column recompute its width.
        /// </summary>
        private bool _expandCollapseColumnVisible = true;
        /// <summary>
        /// Display index of the row under the mouse; -2 means no row, which keeps it apart from -1,
        /// the header row index of the inner grid.
        /// </summary>
        private int _mouseOverRowIndex = -2;
		/// <summary>
		/// Row the mouse left last, so RollOverRow can repaint it and re-query its height.
		/// </summary>
		private int _oldMouseOverRowIndex = -2;
		/// <summary>
		/// Holds the column's DisplayIndex, not its inner-grid index; RollOverRow compares it with
		/// the expand/collapse column's DisplayIndex.
		/// </summary>
		private int _mouseOverColumnIndex = -1;
		/// <summary>
		/// The user's setting; the inner grid's own flag is overridden during mouse-down on fixed
		/// headers and while span skipping sends keys, then restored from this field.
		/// </summary>
		private bool _allowUserToOrderColumns = true;
        private bool _paddingColumnVisible = true;
        private bool _displayGroupTree = false;
        /// <summary>
        /// When true, a plain click on an editable data cell begins editing at once.
        /// </summary>
        private bool _oneClickEditmode = true;
		/// <summary>
		/// Toggling this on also turns on row dragging; turning it off leaves dragging as it was.
		/// </summary>
		private bool _allowUserToOrderRows = false;
        /// <summary>
        /// Owned by this control and disposed in GridViewDisposed; used whenever a null marker pen
        /// is assigned.
        /// </summary>
        private readonly Pen _defaultRowOrderingMarkerPen = new Pen(Color.DarkBlue, 4f);
		private bool _rowOrderingShowFloatingRow = true;
        /// <summary>
        /// Inner-grid index of the current row after the last CurrentCellChanged, or -1; used to
        /// repaint a group row that lost focus and the edited row when editing ends unfocused.
        /// </summary>
        private int _currentRowIndex = -1;
		/// <summary>
		/// Set on mouse-down over a check-box's content or any combo-box cell and cleared on
		/// mouse-up; while set, a multi-row selection change is reverted to the view model's
		/// selection.
		/// </summary>
		private bool _isMouseDownOnEditableCell = false;
		/// <summary>
		/// Created from the inner grid in the constructor and used only to measure preferred
		/// widths; disposed with this control.
		/// </summary>
		private Graphics _measureGraphics;
		
		/// <summary>
		/// When false, ItemUpdated changes never trigger column re-measuring.
		/// </summary>
		private bool _resizeAutoSizedColumnsOnItemUpdates = true;
		/// <summary>
		/// Size of the inner grid at the last resize; a change from Size.Empty to a real size
		/// triggers scroll restoration.
		/// </summary>
		private Size _previousSize = Size.Empty;

        /// <summary>
        /// Keyed by data property name; false marks a field unavailable, which hides its column
        /// whatever the user prefers. Fields with no entry are treated as available in the column
        /// submenu.
        /// </summary>
        private Dictionary<String, Boolean> _dynamicFieldVisibility = new Dictionary<string, bool>();

        private bool _allowUserToDragRows = false;
	    /// <summary>
	    /// True only while ResizeColumn assigns a width, so DataGridView_ColumnWidthChanged keeps
	    /// IsAutoSized and raises no persistence change for that width.
	    /// </summary>
	    private bool _columnsAreAutoSizing = false;
	    /// <summary>
	    /// Merged styles shared by every cell with the same key; entries are never written to after
	    /// insertion because ComputeCellStyle clones before changing them. Cleared on any style
	    /// change.
	    /// </summary>
	    private Dictionary<string, GridViewCellStyle> _styleCache = new Dictionary<string, GridViewCellStyle>();
	    /// <summary>
	    /// Set while ResizeCellsOnFontChange rewrites row heights, so the property and list change
	    /// handlers ignore the notifications those writes cause.
	    /// </summary>
	    private bool _resizingFont = false;

		/// <summary>
		/// Tracked from key down/up and cleared on focus loss; shift makes header clicks and sort
		/// or group menu items add to the existing sorts or groups.
		/// </summary>
		private bool _shiftKeyPressed = false;
        /// <summary>
        /// Ctrl enables reorder mode, mouse-wheel zoom and suppresses single-click editing.
        /// </summary>
        private bool _ctrlKeyPressed = false;

		/// <summary>
		/// True while Ctrl is held and row or column ordering is allowed; the current column header
		/// and cells, and the current row, take the rollover look.
		/// </summary>
		private bool _isReorderMode = false;
		/// <summary>
		/// Non-null exactly when EmptyPropertyProvider is set; IsSpanningEnabled reports this.
		/// </summary>
		private IViewSpanProvider _spanProvider;
		/// <summary>
		/// Set by Ctrl+arrow when the matching ordering is allowed and cleared whenever reorder
		/// mode is toggled; while set, selected cells lose the selection style and reorder targets
		/// get the rollover style.
		/// </summary>
		private bool _userHasReorderedRowsOrCols = false;
		private ReorderingAndDraggingHelper _reorderingAndDraggingHelper;
		private GridViewTheme _theme;
		/// <summary>
		/// Item key of the top displayed row recorded by RetainCurrentScrollPosition; keys survive
		/// rebuilds where row indices do not.
		/// </summary>
		private object _firstDisplayedRowItemKey;
		/// <summary>
		/// Last navigation key pressed on a non-group row, cleared on any key up;
		/// DataGridView_CellEnter repeats it to step over spanned cells.
		/// </summary>
		private Keys _navigationKeyCurrentlyDown;
		/// <summary>
		/// While true, inner-grid selection and current-cell changes are not written into the view
		/// model and the matching public events are not raised.
		/// </summary>
		private bool _suppressSelectAndFocusDGVToVMSynchronisation = false;
		/// <summary>
		/// While true, RefreshSelectionFocusAndScroll returns immediately, leaving the inner grid's
		/// focus and selection untouched.
		/// </summary>
		private bool _suppressSelectAndFocusVMToDGVSynchronisation = false;
		/// <summary>
		/// Designer container disposed in Dispose(bool); nothing is added to it in this class.
		/// </summary>
		private IContainer components = null;

		#endregion
		
		#region Models. Controls and Helperrs 
		/// <summary>
		/// Created at field initialisation, so it exists before InitializeComponent configures and
		/// adds it.
		/// </summary>
		private DoubleBufferedDataGridView _dataGridView = new DoubleBufferedDataGridView();
		private Label _emptyGridLabel;
		/// <summary>
		/// Source of rows and selection; replaced only through the ViewModel setter, which moves
		/// the event subscriptions.
		/// </summary>
		private IGridViewModel _viewModel;
		/// <summary>
		/// User-facing column wrappers; the two fixed columns are held separately below and
		/// GetColumnByName resolves them by name first.
		/// </summary>
		private GridViewColumnCollection _columns;
		private GridViewExpandCollapseColumn _expandCollapseColumn;
		private GridViewPaddingColumn _paddingColumn;
		
		#endregion

		#region Styles

		/// <summary>
		/// Each style below is set through SetStyleProperty, which clears the style cache and
		/// subscribes to the style's PropertyChanged.
		/// </summary>
		private GridViewCellStyle _defaultCellStyle;
		private GridViewColumnHeaderStyle _columnHeadersDefaultCellStyle;
		private GridViewCellStyle _alternatingRowsDefaultCellStyle;
		private GridViewCellStyle _rowRolloverDefaultCellStyle;
		private GridViewCellStyle _selectionDefaultCellStyle;
		private GridViewCellStyle _highlightDefaultCellStyle;
		private GridViewCellStyle _linkedParentRowDefaultCellStyle;
		private GridViewCellStyle _linkedChildRowDefaultCellStyle;
		#endregion

		#region Construction

		/// <summary>
		/// The order matters: InitializeComponent creates the label used by UpdateEmptyGridLabel,
		/// the theme is applied before any columns exist, and the fixed columns are added so that
		/// display index 0 and the last index are the ones GetColumnByDisplayIndex treats as fixed.
		/// </summary>
		public GridView()
		{
			InitializeComponent();

			// Lets code holding only the inner grid reach this control through its Tag.
			_dataGridView.Tag = this;
			_measureGraphics = _dataGridView.CreateGraphics();

			// Runs while _columns is still null, so ResizeCellsOnFontChange skips its scaling
			// during construction, and the null checks in RefreshRowHeightConfiguration cover
			// styles not yet assigned.
			ApplyTheme(GridViewTheme.BasicTheme);

			_reorderingAndDraggingHelper = new ReorderingAndDraggingHelper(this, _dataGridView);
			_columns = new GridViewColumnCollection(_dataGridView, this);
			_expandCollapseColumn = new GridViewExpandCollapseColumn(this);
			_paddingColumn = new GridViewPaddingColumn(this);

			_dataGridView.Columns.Add(_expandCollapseColumn.DataGridViewColumn);
			_dataGridView.Columns.Add(_paddingColumn.DataGridViewColumn);

			_dataGridView.RowHeadersVisible = false;
			AllowUserToOrderColumns = true;
			AllowUserToResizeColumns = true;
			_dataGridView.AllowUserToResizeRows = false;
			_dataGridView.AllowUserToAddRows = false;
			_dataGridView.AllowUserToDeleteRows = false;
			_dataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
			this.AllowDrop = false;
			_dataGridView.AllowDrop = true;
			GridColor = Color.DarkGray;
			// Virtual mode means cell values come from CellValueNeeded and edits leave through
			// CellValuePushed; the inner grid stores no data itself.
			_dataGridView.VirtualMode = true;
			SelectionMode = GridViewSelectionMode.FullRowSelection;
			ScrollMode = GridViewScrollMode.RetainScrollIndex;
			_rowOrderingMarkerPen = _defaultRowOrderingMarkerPen;
			_dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			_dataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			DoubleBuffering = true;

			// These handlers are subscribed before the forwarding lambdas in
			// SetupEventForwardingFromDataGridView, so for events wired in both places the
			// internal handling runs before the public event is raised.
			_dataGridView.Invalidated += DataGridView_Invalidated;
			_dataGridView.ColumnDividerDoubleClick += DataGridView_ColumnDividerDoubleClick;
			_dataGridView.ColumnWidthChanged += DataGridView_ColumnWidthChanged;
			_dataGridView.ColumnStateChanged += DataGridView_ColumnStateChanged;
			_dataGridView.ColumnDisplayIndexChanged += DataGridView_ColumnDisplayIndexChanged;
			_dataGridView.CellToolTipTextNeeded += DataGridView_CellToolTipTextNeeded;
			_dataGridView.DataError += DataGridView_DataError;
			_dataGridView.CellFormatting += DataGridView_CellFormatting;
			_dataGridView.CellValueNeeded += DataGridView_CellValueNeeded;
			_dataGridView.CellValuePushed += DataGridView_CellValuePushed;
			_dataGridView.CellClick += DataGridView_CellClick;
			_dataGridView.CellDoubleClick += DataGridView_CellDoubleClick;
			_dataGridView.KeyDown += DataGridView_KeyDown;
			_dataGridView.KeyUp += DataGridView_KeyUp;
			_dataGridView.RowPrePaint += DataGridView_RowPrePaint;
			_dataGridView.RowPostPaint += DataGridView_RowPostPaint;
			_dataGridView.MouseLeave += DataGridView_MouseLeave;
			_dataGridView.MouseMove += DataGridView_MouseMove;
			_dataGridView.MouseDown += DataGridView_MouseDown;
			_dataGridView.MouseUp += DataGridView_MouseUp;
			_dataGridView.MouseWheel += DataGridView_MouseWheel;
			_dataGridView.RowHeightInfoNeeded += DataGridView_RowHeightInfoNeeded;
			_dataGridView.SelectionChanged += DataGridView_SelectionChanged;
			_dataGridView.CurrentCellChanged += DataGridView_CurrentCellChanged;
			_dataGridView.LostFocus += DataGridView_LostFocus;
			_dataGridView.GotFocus += DataGridView_GotFocus;
			_dataGridView.EditingControlShowing += DataGridView_EditingControlShowing;
			_dataGridView.CellBeginEdit += DataGridView_CellBeginEdit;
			_dataGridView.CellEndEdit += DataGridView_CellEndEdit;
			_dataGridView.CellPainting += DataGridView_CellPainting;
			_dataGridView.CellValidating += DataGridView_CellValidating;
			_dataGridView.Scroll += DataGridView_Scroll;
			_dataGridView.CellEnter += DataGridView_CellEnter;
			_dataGridView.FontChanged += DataGridView_FontChanged;
			_dataGridView.ColumnHeadersHeightChanged += DataGridView_ColumnHeadersHeightChanged;
			_dataGridView.VisibleChanged += DataGridView_VisibleChanged;
			_dataGridView.Resize += DataGridView_Resize;

			// Forwarding comes after the internal handlers so subscribers observe state the
			// internal handlers have already updated.
			SetupEventForwardingFromDataGridView();

			// With no view model the display list counts as empty, so the label shows if a message
			// was already set.
			UpdateEmptyGridLabel();

			// Cleanup of the pen, measuring Graphics and context menu is hooked to Disposed rather
			// than Dispose(bool).
			this.Disposed += GridViewDisposed;
		}

		/// <summary>
		/// Forwards the events of the inner data grid view to this control
		/// </summary>
		private void SetupEventForwardingFromDataGridView()
		{
			// Inner-grid input is re-raised as this control's own events, so consumers of GridView
			// see mouse, key, focus and drag activity of the hosted grid.
			_dataGridView.MouseCaptureChanged += (sender, e) => this.OnMouseCaptureChanged(e);
			_dataGridView.MouseClick += (sender, e) => this.OnMouseClick(e);
			_dataGridView.MouseDoubleClick += (sender, e) => this.OnMouseDoubleClick(e);
			_dataGridView.MouseDown += (sender, e) => OnMouseDown(e);
			_dataGridView.MouseEnter += (sender, e) => this.OnMouseEnter(e);
			_dataGridView.MouseHover += (sender, e) => this.OnMouseHover(e);
			_dataGridView.MouseLeave += (sender, e) => this.OnMouseLeave(e);
			_dataGridView.MouseMove += (sender, e) => this.OnMouseMove(e);
			_dataGridView.MouseUp += (sender, e) => this.OnMouseUp(e);
			_dataGridView.MouseWheel += (sender, e) => this.OnMouseWheel(e);

			// Cell events are wrapped with this control and the inner grid so handlers can map
			// indices back to grid columns and items.
			_dataGridView.CellClick += (sender, e) => OnCellClick(new CellEventArgs(this, e, _dataGridView));
			_dataGridView.CellContentClick += (sender, e) => OnCellContentClick(new CellEventArgs(this, e, _dataGridView));
			_dataGridView.CellMouseClick += (sender, e) => OnCellMouseClick(new CellMouseEventArgs(this, e, _dataGridView));
			_dataGridView.CellDoubleClick += (sender, e) => OnCellDoubleClick(new CellEventArgs(this, e, _dataGridView));
			_dataGridView.CellContentDoubleClick += (sender, e) => OnCellContentDoubleClick(new CellEventArgs(this, e, _dataGridView));
			_dataGridView.CellMouseDoubleClick += (sender, e) => OnCellMouseDoubleClick(new CellMouseEventArgs(this, e, _dataGridView));
			_dataGridView.CellMouseMove += (sender, e) => OnCellMouseMove(new CellMouseEventArgs(this, e, _dataGridView));

			_dataGridView.KeyDown += (sender, e) => this.OnKeyDown(e);
			_dataGridView.KeyPress += (sender, e) => this.OnKeyPress(e);
			_dataGridView.KeyUp += (sender, e) => this.OnKeyUp(e);
			_dataGridView.PreviewKeyDown += (sender, e) => this.OnPreviewKeyDown(e);

			_dataGridView.QueryContinueDrag += (sender, e) => this.OnQueryContinueDrag(e);
			_dataGridView.GiveFeedback += (sender, e) => this.OnGiveFeedback(e);

			_dataGridView.Click += (sender, e) => this.OnClick(e);
			_dataGridView.DoubleClick += (sender, e) => this.OnDoubleClick(e);
			_dataGridView.GotFocus += (sender, e) => this.OnGotFocus(e);
			_dataGridView.LostFocus += (sender, e) => this.OnLostFocus(e);
			_dataGridView.Invalidated += (sender, e) => this.OnInvalidated(e);

			// These pass through OnSelectionChanged and OnCurrentCellChanged, which drop events
			// raised during programmatic synchronisation.
			_dataGridView.SelectionChanged += (sender, e) => OnSelectionChanged(e);
			_dataGridView.CurrentCellChanged += (sender, e) => OnCurrentCellChanged(e);
			_dataGridView.Scroll += (sender, e) => this.OnScroll(e);
			_dataGridView.DataError += (sender, e) => OnDataError(e);
			_dataGridView.ClipboardDataConstructed += (sender, e) => OnClipboardDataConstructed(e);
		}

		/// <summary>
		/// Disposes the owned default marker pen and the measuring Graphics, then detaches and
		/// tears down any context menu, releasing the Opening handler.
		/// </summary>
		private void GridViewDisposed(object sender, EventArgs e)
		{
			_defaultRowOrderingMarkerPen.Dispose();
			_measureGraphics.Dispose();

			if (ContextMenuStrip != null)
			{
				ContextMenuStrip.Opening -= ContextMenuStrip_Opening;
				ContextMenuHelper.TearDownContextMenu(ContextMenuStrip);
				ContextMenuStrip = null;
			}
		}

		#endregion
        
		#region Public Properties
		/// <summary>
		/// True while the inner grid holds mouse capture, for example during a column drag.
		/// </summary>
		public bool DataGridViewHasCapturedMouse
		{
			get
			{
				return _dataGridView.Capture;
			}
		}
		
		[Browsable(false)]
		internal bool ColumnsAreAutoSizing
		{
			get
			{
				return _columnsAreAutoSizing;
			}
			set
			{
				_columnsAreAutoSizing = value;
			}
		}
	
		[Browsable(false)]
		internal Graphics MeasureGraphics
		{
			get { return _measureGraphics; }
		}

		/// <summary>
		/// The inner grid is what takes keyboard focus, so focus is reported from it;
		/// ComputeCellStyle uses this to pick the unfocused selection colours.
		/// </summary>
		[Browsable(false)]
		public override bool Focused
		{
			get { return _dataGridView.Focused; }
		}

		/// <summary>
		/// Swapping menus detaches the Opening handler from the old strip and tears it down before
		/// attaching to the new one; assigning the same strip again does nothing.
		/// </summary>
		public override ContextMenuStrip ContextMenuStrip
		{
			get { return base.ContextMenuStrip; }
			set
			{
				if (base.ContextMenuStrip != value)
				{
					if (base.ContextMenuStrip != null)
					{
						base.ContextMenuStrip.Opening -= ContextMenuStrip_Opening;
						ContextMenuHelper.TearDownContextMenu(base.ContextMenuStrip);
					}
					base.ContextMenuStrip = value;
					if (base.ContextMenuStrip != null)
					{
						base.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
					}
				}
			}
		}
		
		[Browsable(false)]
		public ScrollBar HorizontalScrollBar
		{
			get { return _dataGridView.HorizontalScrollBar; }
		}
		[Browsable(false)]
		public ScrollBar VerticalScrollBar
		{
			get { return _dataGridView.VerticalScrollBar; }
		}
                               		
        /// <summary>
        /// The theme passed to the last ApplyTheme; it supplies the base row heights and font size
        /// that ResizeCellsOnFontChange scales from.
        /// </summary>
        public GridViewTheme Theme
        {
        	get  { return _theme; }
        }
				
		/// <summary>
		/// Stored only; no method of this class reads it.
		/// </summary>
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool DisplayGroupTree
        {
        	get{return _displayGroupTree;}
            set{_displayGroupTree=value;}
        }
        
		[DefaultValue(DataGridViewHeaderBorderStyle.Raised)]
		[Category("Appearance")]
		public DataGridViewHeaderBorderStyle ColumnHeadersBorderStyle
		{
			get { return _dataGridView.ColumnHeadersBorderStyle; }
			set { _dataGridView.ColumnHeadersBorderStyle = value; }
		}	
					
		/// <summary>
		/// Merged into the cells of the row under the mouse when that row is not being edited and
		/// reorder mode is off, and into reorder targets.
		/// </summary>
		[Category("Appearance")]
		public GridViewCellStyle RowRolloverDefaultCellStyle
		{
			get { return _rowRolloverDefaultCellStyle; }
			set { SetStyleProperty(ref _rowRolloverDefaultCellStyle, value); }
		}
		
		/// <summary>
		/// The WinForms designer calls ShouldSerialize methods by name; the style is written only
		/// when it differs from the basic theme's.
		/// </summary>
		private bool ShouldSerializeRowRolloverDefaultCellStyle()
		{
			return !GridViewTheme.BasicTheme.RowRolloverDefaultCellStyle.Equals(_rowRolloverDefaultCellStyle);
		}
		
		/// <summary>
		/// Merged into selected data rows; when neither the grid has focus nor a cell is being
		/// edited, back and fore colours are then forced to DarkGray and WindowText.
		/// </summary>
		[Category("Appearance")]
		public GridViewCellStyle SelectionDefaultCellStyle
		{
			get { return _selectionDefaultCellStyle; }
			set { SetStyleProperty(ref _selectionDefaultCellStyle, value); }
		}
		
		private bool ShouldSerializeSelectionDefaultCellStyle()
		{
			return !GridViewTheme.BasicTheme.SelectionDefaultCellStyle.Equals(_selectionDefaultCellStyle);
		}
		
		/// <summary>
		/// Merged into rows whose item reports IsHighlighted.
		/// </summary>
		[Category("Appearance")]
		public GridViewCellStyle HighlightDefaultCellStyle
		{
			get { return _highlightDefaultCellStyle; }
			set { SetStyleProperty(ref _highlightDefaultCellStyle, value); }
		}
		
		private bool ShouldSerializeHighlightDefaultCellStyle()
		{
			return !GridViewTheme.BasicTheme.HighlightDefaultCellStyle.Equals(_highlightDefaultCellStyle);
		}
	
		[Category("Appearance")]
		[DefaultValue(DataGridViewColumnHeadersHeightSizeMode.AutoSize)]
		public DataGridViewColumnHeadersHeightSizeMode ColumnHeadersHeightSizeMode
		{
			get
			{
				return _dataGridView.ColumnHeadersHeightSizeMode;
			}
			set
			{
				_dataGridView.ColumnHeadersHeightSizeMode = value;
			}
		}			
		
		/// <summary>
		/// Setting the style also copies its RowHeight into the inner grid's header height.
		/// </summary>
		[Category("Appearance")]
		public GridViewColumnHeaderStyle ColumnHeadersDefaultCellStyle
		{
			get { return _columnHeadersDefaultCellStyle; }
			set
			{
				SetStyleProperty(ref _columnHeadersDefaultCellStyle, value);
				_dataGridView.ColumnHeadersHeight = ColumnHeadersDefaultCellStyle.RowHeight;
			}
		}

		private bool ShouldSerializeColumnHeadersDefaultCellStyle()
		{
			return !GridViewTheme.BasicTheme.ColumnHeadersDefaultCellStyle.Equals(_columnHeadersDefaultCellStyle);
		}
		
		/// <summary>
		/// A click on an editable data cell begins editing immediately unless Shift or Ctrl is
		/// held.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool OneClickEditMode
		{
			get { return _oneClickEditmode; }
			set { _oneClickEditmode = value; }
		}	
		
		[DefaultValue(typeof(Color), "DarkGray")]
		[Category("Appearance")]
		public Color GridColor
		{
			get { return _dataGridView.GridColor; }
			set { _dataGridView.GridColor = value; }
		}
		
		/// <summary>
		/// Row ordering implies row dragging, so enabling it also sets AllowUserToDragRows.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool AllowUserToOrderRows
		{
			get { return _allowUserToOrderRows; }
			set
			{
				_allowUserToOrderRows = value;
			    if (value)
			    {
			        _allowUserToDragRows = true;
			    }
			}		
		}
		
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool AllowUserToDragRows
		{
			get { return _allowUserToDragRows; }
			set { _allowUserToDragRows = value; }
		}
		
		/// <summary>
		/// Written to both the field and the inner grid; the field is the value restored after
		/// temporary overrides.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool AllowUserToOrderColumns
		{
			get { return _allowUserToOrderColumns; }
			set
			{
				_allowUserToOrderColumns = value;
			    _dataGridView.AllowUserToOrderColumns = value;
			}
		}	
		
		/// <summary>
		/// -2 when the mouse is over no row.
		/// </summary>
		[Browsable(false)]
	    public int MouseOverRowIndex
	    {
	        get { return _mouseOverRowIndex; }
	    }
		
	    [Browsable(false)]
        public int OldMouseOverRowIndex
	    {
	        get { return _oldMouseOverRowIndex; }
	    }

        /// <summary>
        /// Delegates to the inner grid's DoubleBufferedDefault.
        /// </summary>
        public bool DoubleBuffering
        {
            get { return _dataGridView.DoubleBufferedDefault; }
            set { _dataGridView.DoubleBufferedDefault = value; }
        }

		private bool _mouseWheelZoomEnabled = false;

		/// <summary>
		/// When true, Ctrl plus the mouse wheel raises MouseWheelZoom and the scroll is marked
		/// handled.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool MouseWheelZoomEnabled
		{
			get { return _mouseWheelZoomEnabled; }
			set { _mouseWheelZoomEnabled = value; }
		}

		[DefaultValue(true)]
		[Category("Behavior")]
		public bool AllowUserToResizeColumns
		{
			get { return _dataGridView.AllowUserToResizeColumns; }
			set { _dataGridView.AllowUserToResizeColumns = value; }
		}
		
        
		[Category("Appearance")]
		[DefaultValue(DataGridViewAutoSizeRowsMode.None)]
		public DataGridViewAutoSizeRowsMode AutoSizeRowsMode
		{
			get { return _dataGridView.AutoSizeRowsMode; }
			set { _dataGridView.AutoSizeRowsMode = value; }
		}
        
		/// <summary>
		/// Internal access to the hosted grid for helper classes of the assembly, such as the span
		/// adapter below.
		/// </summary>
		internal DoubleBufferedDataGridView DataGridView
		{
			get { return _dataGridView; }
		}
		
		[Category("Appearance")]
		public GridViewCellStyle DefaultCellStyle
		{
			get { return _defaultCellStyle; }
			set { SetStyleProperty(ref _defaultCellStyle, value); }
		}
		private bool ShouldSerializeDefaultCellStyle()
		{
			return !GridViewTheme.BasicTheme.DefaultCellStyle.Equals(_defaultCellStyle);
		}
	
		[Category("Appearance")]
		public GridViewCellStyle AlternatingRowsDefaultCellStyle
		{
			get { return _alternatingRowsDefaultCellStyle; }
			set { SetStyleProperty(ref _alternatingRowsDefaultCellStyle, value); }
		}
		
		private bool ShouldSerializeAlternatingRowsDefaultCellStyle()
		{
			return !GridViewTheme.BasicTheme.AlternatingRowsDefaultCellStyle.Equals(_alternatingRowsDefaultCellStyle);
		}	
		
		[Category("Appearance")]
		public GridViewCellStyle LinkedParentRowDefaultCellStyle
		{
			get { return _linkedParentRowDefaultCellStyle; }
			set { SetStyleProperty(ref _linkedParentRowDefaultCellStyle, value); }
		}
		
		private bool ShouldSerializeLinkedParentRowDefaultCellStyle()
		{
			return !GridViewTheme.BasicTheme.LinkedParentRowDefaultCellStyle.Equals(_linkedParentRowDefaultCellStyle);
		}
		
		[Category("Appearance")]
		public GridViewCellStyle LinkedChildRowDefaultCellStyle
		{
			get { return _linkedChildRowDefaultCellStyle; }
			set { SetStyleProperty(ref _linkedChildRowDefaultCellStyle, value); }
		}
				
		private bool ShouldSerializeLinkedChildRowDefaultCellStyle()
		{
			return !GridViewTheme.BasicTheme.LinkedChildRowDefaultCellStyle.Equals(_linkedChildRowDefaultCellStyle);
		}
		
		/// <summary>
		/// Entry 0 is the style whose row height ResizeCellsOnFontChange rescales.
		/// </summary>
		private GridViewGroupHeaderStyleCollection _groupHeaderStyles;
		[Category("Appearance")]
		public GridViewGroupHeaderStyleCollection GroupHeaderStyles
		{
			get { return _groupHeaderStyles; }
			// Only ApplyTheme assigns this; the new collection must be non-null because its
			// ListChanged event is subscribed unconditionally.
			private set
			{
				if (_groupHeaderStyles != null)
				{
					_groupHeaderStyles.ListChanged -= GroupHeaderStyles_ListChanged;
				}
				_groupHeaderStyles = value;
				_groupHeaderStyles.ListChanged += GroupHeaderStyles_ListChanged;
				RefreshRowHeightConfiguration();
			}
		}
		
		private bool ShouldSerializeGroupHeaderStyles()
		{
			return !GridViewTheme.BasicTheme.GroupHeaderStyles.Equals(_groupHeaderStyles);
		}	
          		
		/// <summary>
		/// The setter only stores the flag and repaints; this class does not read it otherwise.
		/// </summary>
		[Category("Appearance")]
        [DefaultValue(true)]
        public bool PaddingColumnVisible
        {
            get{return _paddingColumnVisible;}
            set 
            {
                _paddingColumnVisible=value;
                _dataGridView.Invalidate();
            }
        } 	        
		
		/// <summary>
		/// The expand/collapse column recalculates its width from this grid after the flag changes.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool ExpandCollapseColumnVisible
        {
            get { return _expandCollapseColumnVisible; }
            set
            {
                _expandCollapseColumnVisible = value;
                _expandCollapseColumn.RecalculateColumnWidth(this);
            }
        }      
                   
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public GridViewColumnCollection Columns
		{
			get
			{
				return _columns;
			}
		}

        /// <summary>
        /// Exposed for reading and editing; SetDynamicColumnVisibility is the path that also
        /// updates the column.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Data")]
        public Dictionary<string, bool> DynamicFieldVisibility
        {
            get
            {
                return _dynamicFieldVisibility;
            }
        }
        
		private Pen _rowOrderingMarkerPen = null;
		
	    /// <summary>
	    /// Replacing the model moves both event subscriptions. On attach, column property configs
	    /// are registered, then a Refresh change and a filter change are simulated so rows,
	    /// selection, column widths and subscribers all catch up with the new model.
	    /// </summary>
	    [DefaultValue(null)]
		[Browsable(false)]
		[Description("The View Model for this grid")]
		public IGridViewModel ViewModel
		{
			get
			{
				return _viewModel;
			}
			set
			{
				if (_viewModel != null)
				{
					_viewModel.ViewModelChanged -= ViewModel_ViewModelChanged;
					_viewModel.FilterOrHighlightChanged -= ViewModel_FilterOrHighlightChanged;
					
					// When the model is removed, the editor is cancelled and closed so no value is
					// pushed after _viewModel becomes null, since the edit handlers dereference
					// it.
					if (value == null)
					{
						CancelEdit();
						EndEdit();
					    
					}
				}
				
				_viewModel = value;
				
				if (_viewModel != null)
				{
					_viewModel.ViewModelChanged += ViewModel_ViewModelChanged;
					_viewModel.FilterOrHighlightChanged += ViewModel_FilterOrHighlightChanged;
					
					RegisterPropertyConfigWithViewModel();
					
					ViewModel_ViewModelChanged(_viewModel, new ViewModelChangedEventArgs(ViewModelChangeType.Refresh));
					ViewModel_FilterOrHighlightChanged(_viewModel, new FilterOrHighlightChangedEventArgs());
				}
			}
		}
		
		/// <summary>
		/// A null value restores the owned default pen; pens assigned from outside are not disposed
		/// by this control.
		/// </summary>
		[Category("Appearance")]
		[Browsable(false)]
		public Pen RowOrderingMarkerPen
		{
			get { return _rowOrderingMarkerPen; }
			set
			{
				if(value == null)
				{
					_rowOrderingMarkerPen = _defaultRowOrderingMarkerPen;
					return;
				}
				
				_rowOrderingMarkerPen = value;
			}
		}
		
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool RowOrderingShowsFloatingRow
		{
			get { return _rowOrderingShowFloatingRow; }
			set { _rowOrderingShowFloatingRow = value; }
		}
		
		/// <summary>
		/// Read by RefreshSelectionFocusAndScroll after every rebuild to decide which row ends up
		/// at the top.
		/// </summary>
		private GridViewScrollMode _scrollMode;
		[Category("Behavior")]
		[DefaultValue(GridViewScrollMode.RetainScrollIndex)]
		public GridViewScrollMode ScrollMode
		{
			get { return _scrollMode; }
			set { _scrollMode = value; }
		}
		
		public Control EditingControl
		{
			get { return _dataGridView.EditingControl; }
		}
		
		/// <summary>
		/// Every mode keeps the inner grid on full-row selection; None additionally clears
		/// selection now, and selection handlers clear it again whenever it reappears.
		/// </summary>
		private GridViewSelectionMode _selectionMode;
		[Category("Behavior")]
		[DefaultValue(GridViewSelectionMode.FullRowSelection)]
		public GridViewSelectionMode SelectionMode
		{
			get { return _selectionMode; }
			set
			{
				_selectionMode = value;
				switch(_selectionMode)
				{
					case GridViewSelectionMode.FullRowSelection:
						_dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
						_dataGridView.MultiSelect = true;
						break;
					case GridViewSelectionMode.SingleFullRowSelection:
						_dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
						_dataGridView.MultiSelect = false;
						break;
					case GridViewSelectionMode.None:
						_dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
						_dataGridView.MultiSelect = false;
						_dataGridView.ClearSelection();
						break;
					default:
						throw new ArgumentException("Unsupported selection mode: " + _selectionMode);
				}
			}
		}
		
		/// <summary>
		/// Shown when the grid has no rows, unless a filtered message exists and a filter is
		/// active.
		/// </summary>
		private string _emptyGridDefaultMessage;
		[Category("Appearance")]
		[DefaultValue(null)]
		public string EmptyGridDefaultMessage
		{
			get { return _emptyGridDefaultMessage; }
			set
			{
				_emptyGridDefaultMessage = value;
				UpdateEmptyGridLabel();
			}
		}
		
		
		
		/// <summary>
		/// Takes precedence over the default message while the view model has a FilterMatcher.
		/// </summary>
		private string _emptyGridFilteredMessage;
		[Category("Appearance")]
		[DefaultValue(null)]
		public string EmptyGridFilteredMessage
		{
			get { return _emptyGridFilteredMessage; }
			set
			{
				_emptyGridFilteredMessage = value;
				UpdateEmptyGridLabel();
			}
		}
		
		/// <summary>
		/// When false, ResizeColumns returns early for ItemUpdated changes, so edits never widen
		/// auto-sized columns.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool ResizeAutoSizedColumnsOnItemUpdates
		{
			get { return _resizeAutoSizedColumnsOnItemUpdates; }
			set
			{
				_resizeAutoSizedColumnsOnItemUpdates = value;
			}
		}
		#endregion
		
		
		/// <summary>
		/// Each style is cloned so edits made through this grid never reach the shared theme. Every
		/// assignment clears the style cache, re-subscribes, rescales for the font and refreshes
		/// row heights. The old theme is told it was removed first, the new one that it was
		/// applied, and ThemeUpdated is raised last.
		/// </summary>
		public void ApplyTheme(GridViewTheme theme)
		{
            if (_theme != null)
            {
                _theme.ThemeRemoved(this);
            }
		    
		    DefaultCellStyle = theme.DefaultCellStyle.Clone() as GridViewCellStyle;
			ColumnHeadersDefaultCellStyle = theme.ColumnHeadersDefaultCellStyle.Clone() as GridViewColumnHeaderStyle;
			AlternatingRowsDefaultCellStyle = theme.AlternatingRowsDefaultCellStyle.Clone() as GridViewCellStyle;
			RowRolloverDefaultCellStyle = theme.RowRolloverDefaultCellStyle.Clone() as GridViewCellStyle;
			SelectionDefaultCellStyle = theme.SelectionDefaultCellStyle.Clone() as GridViewCellStyle;
			HighlightDefaultCellStyle = theme.HighlightDefaultCellStyle.Clone() as GridViewCellStyle;
			LinkedParentRowDefaultCellStyle = theme.LinkedParentRowDefaultCellStyle.Clone() as GridViewCellStyle;
			LinkedChildRowDefaultCellStyle = theme.LinkedChildRowDefaultCellStyle.Clone() as GridViewCellStyle;
			GroupHeaderStyles = theme.GroupHeaderStyles.Clone() as GridViewGroupHeaderStyleCollection;
			RowOrderingMarkerPen = theme.RowOrderingMarkerPen;
			RowOrderingShowsFloatingRow = theme.RowOrderingShowsFloatingRow;
		    GridColor = theme.GridColor;
            // An empty background colour in the theme leaves the inner grid's current background.
            if (theme.BackgroundColor != Color.Empty)
            {
                DataGridView.BackgroundColor = theme.BackgroundColor;
            }
            
            _theme = theme;
			theme.ThemeApplied(this);
			OnThemeUpdated();
		}
		
		
		/// <summary>
		/// The value must be non-null. The cache is cleared before anything else so no later lookup
		/// can return a style merged from the replaced one.
		/// </summary>
		private void SetStyleProperty(ref GridViewCellStyle styleProperty, GridViewCellStyle value)
		{
			ClearStyleCache();
			if (styleProperty != null)
			{
				styleProperty.PropertyChanged -= GridViewStyle_PropertyChanged;
			}

			styleProperty = value;
			styleProperty.PropertyChanged += GridViewStyle_PropertyChanged;
			ResizeCellsOnFontChange();
			RefreshRowHeightConfiguration();
		}
		
        /// <summary>
        /// Header variant of SetStyleProperty; it also re-places the empty-grid label, whose
        /// position depends on the header's bottom edge.
        /// </summary>
        private void SetStyleProperty(ref GridViewColumnHeaderStyle styleProperty, GridViewColumnHeaderStyle value)
        {
            ClearStyleCache();
            if (styleProperty != null)
            {
                styleProperty.PropertyChanged -= GridViewStyle_PropertyChanged;
            }

            styleProperty = value;
            styleProperty.PropertyChanged += GridViewStyle_PropertyChanged;
            ResizeCellsOnFontChange();
            RefreshRowHeightConfiguration();
            UpdateEmptyGridLabel();
        }
		
		/// <summary>
		/// True when any row style or group header style overrides RowHeight; when false, rows get
		/// a fixed height of 20 and UpdateRowHeightInfo does nothing.
		/// </summary>
		private bool _customRowHeightsConfigured = false;
		/// <summary>
		/// Recomputes the custom row height flag from every style. Because UpdateRowHeightInfo is a
		/// no-op once the flag is false, a switch from custom to none first refreshes all heights
		/// while the flag is still true, letting rows fall back to 20.
		/// </summary>
		private void RefreshRowHeightConfiguration()
		{
			bool hasCustomRowHeightsBeenConfigured = _defaultCellStyle != null && !_defaultCellStyle.IsPropertyDefault(GridViewStyle.StyleProperty.RowHeight);
			hasCustomRowHeightsBeenConfigured = hasCustomRowHeightsBeenConfigured || _alternatingRowsDefaultCellStyle != null && !_alternatingRowsDefaultCellStyle.IsPropertyDefault(GridViewStyle.StyleProperty.RowHeight);
			hasCustomRowHeightsBeenConfigured = hasCustomRowHeightsBeenConfigured || _rowRolloverDefaultCellStyle != null && !_rowRolloverDefaultCellStyle.IsPropertyDefault(GridViewStyle.StyleProperty.RowHeight);
			hasCustomRowHeightsBeenConfigured = hasCustomRowHeightsBeenConfigured || _selectionDefaultCellStyle != null && !_selectionDefaultCellStyle.IsPropertyDefault(GridViewStyle.StyleProperty.RowHeight);
			hasCustomRowHeightsBeenConfigured = hasCustomRowHeightsBeenConfigured || _highlightDefaultCellStyle != null && !_highlightDefaultCellStyle.IsPropertyDefault(GridViewStyle.StyleProperty.RowHeight);
			hasCustomRowHeightsBeenConfigured = hasCustomRowHeightsBeenConfigured || _linkedParentRowDefaultCellStyle != null && !_linkedParentRowDefaultCellStyle.IsPropertyDefault(GridViewStyle.StyleProperty.RowHeight);
			hasCustomRowHeightsBeenConfigured = hasCustomRowHeightsBeenConfigured || _linkedChildRowDefaultCellStyle != null && !_linkedChildRowDefaultCellStyle.IsPropertyDefault(GridViewStyle.StyleProperty.RowHeight);
			hasCustomRowHeightsBeenConfigured = hasCustomRowHeightsBeenConfigured || _groupHeaderStyles != null && _groupHeaderStyles.CustomRowHeightsConfigured();
			
			if(_customRowHeightsConfigured && !hasCustomRowHeightsBeenConfigured)
			{
				UpdateRowHeightInfo(0, true);
			}
			
			_customRowHeightsConfigured = hasCustomRowHeightsBeenConfigured;

			// Re-queries every row height from row 0 onward; ignored when no custom heights are
			// configured.
			UpdateRowHeightInfo(0, true);
		}
		
		/// <summary>
		/// Ignored during font rescaling; a change with no descriptor or property name is treated
		/// as possibly touching RowHeight.
		/// </summary>
		private void GroupHeaderStyles_ListChanged(object sender, ListChangedEventArgs e)
		{
			if(!_resizingFont)
			{
				// Only RowHeight changes, or unnamed ones, alter the row height configuration;
				// every other change just repaints.
				if(e.PropertyDescriptor == null || String.IsNullOrEmpty(e.PropertyDescriptor.Name) || e.PropertyDescriptor.Name == "RowHeight")
				{
					RefreshRowHeightConfiguration();
				}
				Invalidate();
			}
		}
		
		/// <summary>
		/// Ignored while font rescaling writes row heights. An empty property name means any
		/// property may have changed, so both the font and row-height paths run for it.
		/// </summary>
		private void GridViewStyle_PropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			if(!_resizingFont)
			{
				ClearStyleCache();
				
				if(sender == DefaultCellStyle)
				{
					if (String.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Font")
					{
						ResizeCellsOnFontChange();
					}
				}
				
				// Any change to the header style re-applies its RowHeight to the inner grid's
				// header height.
				if(sender == ColumnHeadersDefaultCellStyle)
				{
					_dataGridView.ColumnHeadersHeight = ColumnHeadersDefaultCellStyle.RowHeight;
				}
				
				if(String.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "RowHeight")
				{
					RefreshRowHeightConfiguration();
				}

				Invalidate();
			}
		}
		
		private void ClearStyleCache()
		{
		    _styleCache.Clear();
        }
		
		/// <summary>
		/// A control font change rescales because the default cell style falls back to this
		/// control's font when it has none.
		/// </summary>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			
			ResizeCellsOnFontChange();
		}
		
		/// <summary>
		/// If you change the default cell styles of the gridview, you need to perform a recalculation of the row heights for autoscaling rows
		/// This method recalculates the row heights of the grid based on the magnitude of the change to the font size
		/// </summary>
		private void ResizeCellsOnFontChange()
		{
			// _resizingFont mutes the style change handlers for the writes below, which is why the
			// cache clear, row height refresh and repaint are done explicitly here. Errors are
			// logged and swallowed, and the flag is cleared in the finally block.
			try
			{
				_resizingFont = true;
				
				// Always resize based on the default cell font
				Font font = _defaultCellStyle.Font;
				if(font == null)
				{
					font = this.Font;
				}
				
				// Skipped until a theme and at least one column exist, which covers the call made
				// during construction; the theme needs at least one group header style.
				if(font != null && _theme != null && _columns != null &&  _columns.Count > 0)
				{
					int gridViewThemeDefaultCellRowHeight = _theme.DefaultCellStyle.RowHeight;
					int gridViewThemeGroupHeaderRowHeight = _theme.GroupHeaderStyles[0].RowHeight;
					
					// Assume the default theme font size
					float themeFontHeight = 8.25F;
					if(_theme.DefaultCellStyle.Font != null)
					{
						themeFontHeight = _theme.DefaultCellStyle.Font.SizeInPoints;
					}
					// Scale is font size against theme font size, times the horizontal factor
					// UIHelper.Get96DpiScaleFactor reports. Example at factor 1: an 11pt font
					// against the 8.25pt default gives 1.333.
					float fontScaleFactor = font.SizeInPoints / themeFontHeight;
					
					fontScaleFactor *= UIHelper.Get96DpiScaleFactor(this).Width;
					
					// Only the part of the group header height that matches a normal row is
					// scaled, and the fixed extra is added back. Example: theme rows 20 and
					// headers 24 at scale 1.333 give rows round(26.67)=27 and headers
					// round(1.333*20)+4 = 31.
					int extraHeight = gridViewThemeGroupHeaderRowHeight - gridViewThemeDefaultCellRowHeight;
					int newDefaultCellRowHeight = (int)Math.Round(fontScaleFactor * gridViewThemeDefaultCellRowHeight, 0, MidpointRounding.AwayFromZero);
					
					// Add extra related to the difference in height between rows and groupheaders in the theme
					int newGroupHeaderRowHeight = (int)Math.Round(fontScaleFactor * (gridViewThemeGroupHeaderRowHeight - extraHeight), 0, MidpointRounding.AwayFromZero) + extraHeight;
					
					// Captured before being overwritten, because the divergence used for manual
					// column widths divides by it.
					int originalDefaultCellRowHeight = _defaultCellStyle.RowHeight;
					_defaultCellStyle.RowHeight = newDefaultCellRowHeight;
					_columnHeadersDefaultCellStyle.RowHeight = newDefaultCellRowHeight;
					_groupHeaderStyles[0].RowHeight = newGroupHeaderRowHeight;
					_dataGridView.ColumnHeadersHeight = ColumnHeadersDefaultCellStyle.RowHeight;

					ClearStyleCache();
					RefreshRowHeightConfiguration();
					Invalidate();
					
					// Now resize the column widths we need to take into account
					// column padding and other column decorations.
					double fontDivergence = (double) newDefaultCellRowHeight / (double) originalDefaultCellRowHeight;
					
					// Auto-sized columns are re-measured; the rest are scaled by new row height
					// over old. Example: rows going from 20 to 27 turn a 100-pixel manual column
					// into 135 pixels.
					foreach(GridViewColumn columnDefinition in _columns)
					{
						if(columnDefinition.IsAutoSized)
						{
							ResizeColumn(columnDefinition);
						}
						else
						{
						    columnDefinition.Width = (int)Math.Round((double) (columnDefinition.Width * fontDivergence));    
						}
					}
				}
			}
			catch(Exception e)
			{
				ClientStation.Log.ErrorFormat("Error while resizing cells on font change: {0}", e);
			}
			finally
			{
				_resizingFont = false;
			}
		}
		
		private void ViewModel_FilterOrHighlightChanged(object sender, FilterOrHighlightChangedEventArgs e)
		{
			OnFilterOrHighlightChanged(e);
		}
		
		/// <summary>
		/// Maps each view model change type to grid work: edits are closed for anything but item
		/// updates, persisted state is flagged for sort, group and filter changes, rows are rebuilt
		/// or only repainted, subscribers are told, auto-sized columns are re-measured and
		/// highlights may scroll into view.
		/// </summary>
		private void ViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
		{
            // Structural changes discard an edit in progress: CancelEdit reverts the editor value
            // and EndEdit then leaves edit mode, so nothing stale is pushed into rebuilt rows.
            if (e.ChangeType != ViewModelChangeType.ItemUpdated)
            {
                CancelEdit();
                EndEdit();
            }
            	
            if ((e.ChangeType == ViewModelChangeType.Sort) ||
				(e.ChangeType == ViewModelChangeType.Group) ||
				(e.ChangeType == ViewModelChangeType.FilterOrHighlight) ||
				(e.ChangeType == ViewModelChangeType.GroupStateChanged))
			{
				OnPersistenceStateChanged(EventArgs.Empty);
			}

			// These types change the number or order of rows, so the row count and selection are
			// rebuilt; the rebuild is skipped while a cell is still in edit mode.
			if (e.ChangeType == ViewModelChangeType.Refresh ||
				e.ChangeType == ViewModelChangeType.FilterOrHighlight ||
				e.ChangeType == ViewModelChangeType.Sort ||
				e.ChangeType == ViewModelChangeType.Group ||
				e.ChangeType == ViewModelChangeType.GroupStateChanged ||
				e.ChangeType == ViewModelChangeType.ItemsAdded ||
				e.ChangeType == ViewModelChangeType.ItemsRemoved)
			{
			    if(!_dataGridView.IsCurrentCellInEditMode)
				{
					RefreshGridData();
				}
			}
			
			// Item updates and reorders only repaint: a null property name repaints whole rows,
			// otherwise only the cells of the first column bound to that property.
			if(e.ChangeType == ViewModelChangeType.ItemUpdated ||
			   e.ChangeType == ViewModelChangeType.RowOrderChanged)
			{
				if(e.PropertyName == null)
				{
					foreach(IGridRowItem rItem in e.ViewModelRows)
					{
						// Items that are hidden or beyond the current row count carry indices the
						// inner grid cannot paint, so they are skipped.
						if(rItem.DisplayListIndex > -1 && rItem.DisplayListIndex < _dataGridView.RowCount)
						{
							InvalidateRow(rItem.DisplayListIndex);
						}
					}
				}
				else
				{
					// If no column shows the property, nothing is repainted; InvalidateCell itself
					// ignores rows out of range.
					DataGridViewColumn dCol = FindColumnForProperty(e.PropertyName);
					if(dCol != null)
					{
						foreach(IGridRowItem rItem in e.ViewModelRows)
						{
							InvalidateCell(dCol.Index, rItem.DisplayListIndex);
						}
					}
				}
				
				// Ensure row is correctly invalidated
				if(e.ChangeType == ViewModelChangeType.RowOrderChanged)
				{
					// After a reorder, selection and focus are re-applied to the rows' new
					// positions, keeping the current top row.
					RefreshSelectionFocusAndScroll(_dataGridView.FirstDisplayedScrollingRowIndex);
				}
			}
			
			// Subscribers hear of the change after the grid has updated, and columns are
			// re-measured afterwards.
			OnViewModelChanged(e);
			ResizeColumns(e);

			// A new highlight may scroll the first highlighted row to the top.
			if (e.ChangeType == ViewModelChangeType.FilterOrHighlight)
			{
				ScrollBasedOnHighlight();
			}
		}
		
		/// <summary>
		/// Returns without work when there is no model, no highlight matcher or no rows. Leaves the
		/// scroll position alone while the grid has focus; otherwise the first highlighted row item
		/// in display order becomes the top row, group items being skipped. Errors are logged.
		/// </summary>
		private void ScrollBasedOnHighlight()
		{
			if (_viewModel == null || _viewModel.HighlightMatcher == null || _viewModel.DisplayList == null || _viewModel.DisplayList.Count == 0)
			{
				return;
			}

			try
			{
				if (!_dataGridView.Focused)
				{
					foreach (IGridItem item in _viewModel.DisplayList)
					{
						IGridRowItem rowItem = item as IGridRowItem;
						if (rowItem != null)
						{
							if (rowItem.IsHighlighted)
							{
								if (rowItem.DisplayListIndex > -1 && rowItem.DisplayListIndex < _dataGridView.RowCount)
								{
									_dataGridView.FirstDisplayedScrollingRowIndex = rowItem.DisplayListIndex;
								}

								break;
							}
						}
					}
				}
			}
			catch (Exception e1)
			{
				ClientStation.Log.ErrorFormat("Exception while scrolling to highlighted position in grid: {0}", e1);
			}
		}
		
		
		/// <summary>
		/// Width a cell needs for its content, measured with the same computed style used for
		/// painting. Hidden or missing items count as 0. The shared row is read so measuring does
		/// not unshare rows, and every cell is expected to implement IPaintableCell.
		/// </summary>
		private int GetColumnPreferredWidth(GridViewColumn column, IGridItem rowItem, int rowIndex)
		{
		    if (rowItem == null || !rowItem.Visible)
		    {
		        return 0;
		    }
		    

			DataGridViewRow row = column.DataGridViewColumn.DataGridView.Rows.SharedRow(rowIndex);
			DataGridViewCell dgvCell = row.Cells[column.DataGridViewColumn.Index];
			IPaintableCell cell = dgvCell as IPaintableCell;
			GridViewCellStyle style = ComputeCellStyle(column.DataGridViewColumn.Index, rowIndex);
			
			// The inner grid's default style is the base, overlaid by the computed grid style, so
			// unset properties fall back to the inner grid's values.
			DataGridViewCellStyle dgvStyle = new DataGridViewCellStyle(_dataGridView.DefaultCellStyle);
			dgvStyle = style.CreateDGVCellStyle(dgvStyle);
			
			Size prefSize = cell.GetPreferredSizeInternal(_measureGraphics, dgvStyle, rowIndex, Size.Empty);
			return prefSize.Width;
		}
		
		/// <summary>
		/// Header width, measured like a data cell but with the header style and row index -1; used
		/// as the smallest width when auto-sizing.
		/// </summary>
		internal int GetColumnHeaderPreferredWidth(GridViewColumn column)
		{
			IPaintableCell cell = column.HeaderCell;
			GridViewColumnHeaderStyle style = ComputeHeaderCellStyle(column.DataGridViewColumn.Index);

			DataGridViewCellStyle dgvStyle = new DataGridViewCellStyle(_dataGridView.DefaultCellStyle);
			dgvStyle = style.CreateDGVCellStyle(dgvStyle);

			Size prefSize = cell.GetPreferredSizeInternal(_measureGraphics, dgvStyle, -1, Size.Empty);
			return prefSize.Width;
		}
		
		/// <summary>
		/// Resize a column based on the content of the column.  Note that for performance reasons, only the first
        /// MaxRowsMeasured rows will be measured.
		/// </summary>
		/// <param name="column">The column to resize</param>
		public void ResizeColumn(GridViewColumn column)
		{
			if (_viewModel == null)
			{
				return;
			}

			int columnSize = GetColumnHeaderPreferredWidth(column);

			ResizeColumn<IGridItem>(column, _viewModel.DisplayList, columnSize, false);
		}
		
		
		
		/// <summary>
		/// Widens columnSize to the largest sampled cell width and assigns it; columnSize never
		/// shrinks below its starting value. With no visible rows the loop is skipped and the
		/// column gets the starting width. Assigning inside _columnsAreAutoSizing keeps IsAutoSized
		/// set.
		/// </summary>
		private void ResizeColumn<T>(GridViewColumn column, List<T> list, int columnSize, bool forceMeasureAllRows) where T : IGridItem
		{
			List<T> rowItems = list.Where(i => i.Visible == true).ToList();

			double totalRows = (double) rowItems.Count;
			// Example: 200 visible rows with a cap of 50 measures indices floor(i*200/50) = 0, 4,
			// 8 … 196; 30 rows are all measured.
			double numberOfRowsToMeasure = (forceMeasureAllRows) ? totalRows : Math.Min((double) MaxRowsMeasured, totalRows);

			
			for(double i=0; i < numberOfRowsToMeasure; i++)
			{
				var currentIndex = (int) Math.Floor((double)(i * totalRows / numberOfRowsToMeasure));
				int width = GetColumnPreferredWidth(column, rowItems[currentIndex], rowItems[currentIndex].DisplayListIndex);
				
				// Content in a spanning column can spill into following empty columns, so their
				// total width is taken off the measured width.
				if(column.MaySpan && _spanProvider != null)
				{
					int spanWidth = 0;
					_spanProvider.GetCellColumnSpan(rowItems[currentIndex].DisplayListIndex, column.DataGridViewColumn.Index, out spanWidth);
					width -= spanWidth;
				}
				
				if(width > columnSize)
				{
					columnSize = width;
				}
			}

			try
			{
				_columnsAreAutoSizing = true;
				
				column.Width = columnSize;
			}
			catch(NullReferenceException)
			{
				
				ClientStation.Log.Info("Caught NullReferenceException when trying to resize column " + column.Name);
			}
			finally
			{
				_columnsAreAutoSizing = false;		
			}
		}	
		
		/// <summary>
		/// When the inner grid goes from zero size to a real size and a top-row key was retained,
		/// the stored horizontal offset and top row are restored, as scrolling has no effect on a
		/// zero-size grid. A view model must be attached whenever a key is retained.
		/// </summary>
		private void DataGridView_Resize(object sender, EventArgs e)
		{
			if((DataGridView.Size != Size.Empty) && (_previousSize == Size.Empty) && _firstDisplayedRowItemKey != null)
			{
				IGridItem rIt = _viewModel.FindItemForKey(_firstDisplayedRowItemKey);

				if(rIt != null && rIt.Visible) 
				{
					_dataGridView.HorizontalScrollingOffset = _storedHorizontalScrollingOffset;
					_dataGridView.FirstDisplayedScrollingRowIndex = rIt.DisplayListIndex;
				}
			}
			_previousSize = new Size(DataGridView.Size.Width, DataGridView.Size.Height);
		}

	    protected void DataGridView_FontChanged(object sender, EventArgs e)
        {

            UpdateEmptyGridLabel();
	    }
		
	    protected void DataGridView_ColumnHeadersHeightChanged(object sender, EventArgs e)
        {
            UpdateEmptyGridLabel();
	    }
	    
		/// <summary>
		/// Shows the empty-grid message under the header of the first visible column and hides it
		/// otherwise. Returns early when rows exist and the label is already hidden. With no
		/// visible column, or its header off screen, the label is cleared and hidden even if a
		/// message exists.
		/// </summary>
		protected void UpdateEmptyGridLabel()
		{
		    bool displayListIsEmpty = (_viewModel == null || _viewModel.DisplayList.Count == 0);
		    if (!displayListIsEmpty && !_emptyGridLabel.Visible)
		    {
		        return;
		    }
			
		    bool thereIsTextToDisplay = displayListIsEmpty && (!String.IsNullOrEmpty(_emptyGridDefaultMessage) || !String.IsNullOrEmpty(_emptyGridFilteredMessage));

		    if (thereIsTextToDisplay)
			{
				DataGridViewColumn firstVisibleColumn = _dataGridView.Columns.GetFirstColumn(DataGridViewElementStates.Visible);
				if(firstVisibleColumn != null)
				{
					Rectangle visibleColumnDisplayRect = _dataGridView.GetCellDisplayRectangle(firstVisibleColumn.Index, -1, false);
				
					if(visibleColumnDisplayRect != Rectangle.Empty)
					{
						// Not 0 as we dont want the beginning of the text to be obscured by the edge of the panel
						// when the user scrolls the visuals horizontally
						int xLoc = 1;
						if(visibleColumnDisplayRect.X > 0)
						{
							xLoc = visibleColumnDisplayRect.X;
						}
						// The label sits 3 pixels below the header's bottom, at x 1 or the
						// header's left edge when that is further right.
						_emptyGridLabel.Location = new Point(xLoc, visibleColumnDisplayRect.Bottom + 3);
		
                        string message = _emptyGridDefaultMessage;
                        
						bool filterActive = _viewModel != null && _viewModel.FilterMatcher != null;
						
						if (!String.IsNullOrEmpty(_emptyGridFilteredMessage) && filterActive)
						{
							message = _emptyGridFilteredMessage;
						}
	
		                if (!String.IsNullOrEmpty(message))
						{
			                _emptyGridLabel.Text = message;
			                
			                // Uses the default cell style's font, or the inner grid's when it has
			                // none, and the inner grid's colours so the label blends with the
			                // empty area.
			                _emptyGridLabel.Font = DefaultCellStyle.Font != null ? DefaultCellStyle.Font : _dataGridView.Font;
			                
			                _emptyGridLabel.BackColor = _dataGridView.BackgroundColor;
			                _emptyGridLabel.ForeColor = _dataGridView.ForeColor;
						    
					    	_emptyGridLabel.Visible = true;
				    		return;
						}
					}
				}
			}
		    		    
		    _emptyGridLabel.Text = string.Empty;
	    	_emptyGridLabel.Visible = false;
	    }
	    

		/// <summary>
		/// Re-measures visible auto-sized, non-grouped columns after a change. Refresh and group
		/// state changes measure from the header width, so columns may shrink; ItemUpdated on the
		/// column's property and ItemsAdded measure only the changed rows with the current width as
		/// floor, so columns only grow. Other change types keep widths.
		/// </summary>
		private void ResizeColumns(ViewModelChangedEventArgs e)
		{
			if (_columns == null)
			{
				return;
			}

			if (e.ChangeType == ViewModelChangeType.ItemUpdated && !_resizeAutoSizedColumnsOnItemUpdates)
			{
				return;
			}
	
			foreach (GridViewColumn column in _columns)
			{
				if (column.IsAutoSized && column.Visible && !(column is GridViewGroupedColumn))
				{
				    bool propertyUpdated = e.ChangeType == ViewModelChangeType.ItemUpdated && 
				        (String.IsNullOrEmpty(e.PropertyName) || e.PropertyName == column.DataPropertyName);
				    
					if (e.ChangeType == ViewModelChangeType.Refresh || e.ChangeType == ViewModelChangeType.GroupStateChanged)
					{
						ResizeColumn(column);
					}
					else if (propertyUpdated || e.ChangeType == ViewModelChangeType.ItemsAdded)
					{
					    int originalWidth = column.Width;
						// Example: an 80-pixel column receiving an item whose text needs 120
						// becomes 120; a shorter value later leaves it at 120 until the next
						// refresh.
						this.ResizeColumn<IGridRowItem>(column, e.ViewModelRows, originalWidth, false);
					}
				}
			}
		}
		
		
		
		/// <summary>
		/// Each inner column's Tag holds its wrapper; indices outside the inner column range give
		/// null.
		/// </summary>
		internal GridViewColumn GetColumnByDGVColumnIndex(int dgvColumnIndex)
		{
		    if (dgvColumnIndex > -1 && dgvColumnIndex < _dataGridView.Columns.Count)
		    {
		        return _dataGridView.Columns[dgvColumnIndex].Tag as GridViewColumn;
		    }
		    return null;
		}
		
		/// <summary>
		/// The two fixed columns are matched by their inner names before the user columns are
		/// searched.
		/// </summary>
		public GridViewColumn GetColumnByName(string name)
		{
		    if(name == "Expand/Collapse")
		    {
		        return _expandCollapseColumn;
		    }
		    if(name == "Padding")
		    {
		        return _paddingColumn;
		    }
		    
		    return _columns.GetByName(name);
		}

		public int GetRowHeight(int displayIndex)
		{
			return _dataGridView.Rows[displayIndex].Height;
		}
		
		/// <summary>
		/// Display index 0 is taken as the expand/collapse column and the last index as padding;
		/// other indices are searched among user columns, and no match gives null.
		/// </summary>
		internal GridViewColumn GetColumnByDisplayIndex(int displayIndex)
		{
		    // check for preset fixed columns
		    if(displayIndex == 0)
		    {
		        return _expandCollapseColumn;
		    }
		    if(displayIndex == _dataGridView.Columns.Count -1)
		    {
		        return _paddingColumn;
		    }
		    
		    foreach(GridViewColumn col in _columns)
		    {
		        if (col.DisplayIndex == displayIndex)
		        {
		            return col;
		        }
		    }
		    return null;
		}

		/// <summary>
		/// Returns the first inner column, in collection order, bound to the property, or null.
		/// </summary>
		private DataGridViewColumn FindColumnForProperty(String propertyName)
		{
			foreach(DataGridViewColumn dCol in _dataGridView.Columns)
			{
				if(dCol.DataPropertyName == propertyName)
				{
					return dCol;
				}
			}

			return null;
		}
		
		private DataGridViewColumn FindDGVColumnByName(string columnName)
		{
		    foreach(DataGridViewColumn col in _dataGridView.Columns)
		    {
		        if(col.Name == columnName)
		        {
		            return col;
		        }
		    }
		    
		    return null;
		}
		
		
		/// <summary>
		/// Resizes the inner grid to the display list and re-applies focus, selection and scroll,
		/// with DGV-to-view-model sync suppressed. RefreshSelectionFocusAndScroll resets that flag
		/// in its own finally block, so the glyph, repaint and label steps run with it already
		/// cleared.
		/// </summary>
		protected void RefreshGridData()
		{
			try
			{
				_suppressSelectAndFocusDGVToVMSynchronisation = true;
				
				// Captured before the row count changes, since shrinking the count can move the
				// top row.
				int initialFirstDisplayedRowIndex = _dataGridView.FirstDisplayedScrollingRowIndex;
				
				if (_viewModel != null)
				{
					// When the list shrinks, the row count is zeroed first and then set, so 100
					// rows becoming 40 goes 100, 0, 40; a failure while zeroing is ignored.
					if(_viewModel.DisplayList.Count < _dataGridView.RowCount)
					{
						// Work around to have row count updated correctly
						try
						{
							_dataGridView.RowCount = 0;
						}
						catch(Exception)
						{
						}   
					}
					    
                    _dataGridView.RowCount = _viewModel.DisplayList.Count;
				}

				RefreshSelectionFocusAndScroll(initialFirstDisplayedRowIndex);
                
				UpdateColumnSortGlyphs();
				_dataGridView.Invalidate();
				UpdateEmptyGridLabel();
			}
			finally
			{
				_suppressSelectAndFocusDGVToVMSynchronisation = false;
			}
		}

		/// <summary>
		/// Names a cell by item key and inner column name, which stay valid across rebuilds where
		/// row and column indices do not. A null ColumnName means the first displayed column.
		/// </summary>
		public class CellLocationKey
		{
			public object ItemKey { get; set; }
			public String ColumnName { get; set; }

			public override string ToString()
			{
				return "CellLocation { itemKey: " + ItemKey + ", column: " + ColumnName + " }";
			}
		}

		/// <summary>
		/// Last focused cell recorded by DataGridView_CurrentCellChanged;
		/// RefreshSelectionFocusAndScroll puts focus back on it after rebuilds.
		/// </summary>
		private CellLocationKey _currentCellLocation = null;

		/// <summary>
		/// Focuses the item in the first displayed column; returns the row index or -1.
		/// </summary>
		public int SetFocusAt(IGridItem gridItem)
		{
			CellLocationKey key = new CellLocationKey();
			key.ItemKey = gridItem.ItemKey;

			return SetFocusAt(key);
		}

		/// <summary>
		/// Makes the item's cell current and returns its display index, or -1 when nothing was
		/// focused. A null location returns -1; otherwise a view model is required. Focus is
		/// refused for hidden or collapsed items, items under a collapsed parent and items with
		/// linked items.
		/// </summary>
		public int SetFocusAt(CellLocationKey focusLocation)
		{
			if(focusLocation != null)
			{
				IGridItem gridItem = _viewModel.FindItemForKey(focusLocation.ItemKey);
				
				DataGridViewColumn targetColumn = null;
				// Column fallback: the named column, then the first displayed, then the first
				// visible; a hidden pick moves to the next visible column, and none at all aborts.
				if(focusLocation.ColumnName != null)
				{
					targetColumn = _dataGridView.Columns[focusLocation.ColumnName];
				}
				if(targetColumn == null)
				{
					targetColumn = _dataGridView.Columns.GetFirstColumn(DataGridViewElementStates.Displayed);
				}

				if(targetColumn == null)
				{
					targetColumn = _dataGridView.Columns.GetFirstColumn(DataGridViewElementStates.Visible);
				}
				
				// This accomodates user hiding a filter column around the time that the
				// solution is temporarily read-only.  In this case there is no column available
				// to select and so an error is thrown by .Net otherwise as it cannot find a column
				// to select.
				if(targetColumn != null && !targetColumn.Visible)
				{
					targetColumn = _dataGridView.Columns.GetNextColumn(targetColumn, DataGridViewElementStates.Visible, DataGridViewElementStates.None);
				}
				
				
				if(gridItem != null && gridItem.Visible && targetColumn != null && targetColumn.Visible)
				{
				    // Abort if a parent is collapsed, regardless of my collapsed state
				    bool abortFocus = gridItem.Collapsed;
				    IGridRowItem rWrapper = gridItem as IGridRowItem;
				    if(rWrapper != null)
				    {
				        abortFocus |= (rWrapper.ParentItem != null && rWrapper.ParentItem.Collapsed)
				        || (rWrapper.LinkedItems != null && rWrapper.LinkedItems.Count > 0);
				    }
					
				    
				    if(!abortFocus)
					{	
					    // Switching to programmatic edit mode stops the inner grid from opening an
					    // editor when CurrentCell is set; the previous mode is restored in the
					    // finally block.
					    DataGridViewEditMode initialEditMode = _dataGridView.EditMode;
					    _dataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
						try
						{
							_dataGridView.CurrentCell = _dataGridView.Rows[gridItem.DisplayListIndex].Cells[targetColumn.Index]; 
							
							return gridItem.DisplayListIndex;
						}
						finally
						{
							_dataGridView.EditMode = initialEditMode;
							
						    // Setting CurrentCell can select the row, so selection is cleared
						    // again when selection is disabled.
						    if (SelectionMode == GridViewSelectionMode.None)
						    {
						        ClearSelection();
						    }
						}
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Re-applies the view model's focus and selection to the inner grid and then positions the
		/// scroll, with DGV-to-view-model sync suppressed so none of this is written back. Does
		/// nothing while VM-to-DGV sync is suppressed or without a model.
		/// </summary>
		private void RefreshSelectionFocusAndScroll(int initialFirstDisplayedRowIndex)
		{
			if(_suppressSelectAndFocusVMToDGVSynchronisation)
			{
				return;
			}
			_suppressSelectAndFocusDGVToVMSynchronisation = true;

			try
			{
				if(_viewModel == null)
				{
					return;	
				}
				
				// Setting the current cell can scroll sideways, so the horizontal offset is saved
				// and put back.
				int savedHorizontalScrollingOffset =  _dataGridView.HorizontalScrollingOffset;
				
				int rowIndexSetTo = SetFocusAt(_currentCellLocation);

				
				_dataGridView.HorizontalScrollingOffset = savedHorizontalScrollingOffset;
				
				_dataGridView.ClearSelection();

				// A location with no property selects the whole row; one with a property selects
				// only the cell in the column bound to it, which must exist.
				if(_viewModel.SelectedLocations != null)
				{
					foreach (GridLocationKey li in _viewModel.SelectedLocations)
					{
						IGridItem item = _viewModel.FindItemForKey(li.ItemKey);
						if(item != null && item.Visible)
						{
						    // Abort if a parent is collapsed, regardless of my collapsed state
						    bool abortFocus = item.Collapsed;
						    IGridRowItem rWrapper = item as IGridRowItem;
						    if(rWrapper != null)
						    {
						        abortFocus |= (rWrapper.ParentItem != null && rWrapper.ParentItem.Collapsed)
						             || (rWrapper.LinkedItems != null && rWrapper.LinkedItems.Count > 0);
						    }
							if(!abortFocus)
							{
								if (li.PropertyName == null)
								{
									_dataGridView.Rows[item.DisplayListIndex].Selected = true;
								}
								else
								{
									int dgvColIndex = FindColumnForProperty(li.PropertyName).Index;
									_dataGridView.Rows[item.DisplayListIndex].Cells[dgvColIndex].Selected = true;
								}
							}
						}
					}
				}

				switch (_scrollMode)
				{
					case GridViewScrollMode.RetainScrollIndex:

						// Keeps the same top index, clamped to the last row. Example: top row 120
						// with 80 rows left puts row 79 at the top; -1, meaning no rows before,
						// leaves the scroll alone.
						if(initialFirstDisplayedRowIndex >= 0)
						{
							if (initialFirstDisplayedRowIndex >= _dataGridView.RowCount)
							{
								if (_dataGridView.RowCount > 0)
								{
									_dataGridView.FirstDisplayedScrollingRowIndex = _dataGridView.RowCount-1;
								}
							}
							else
							{
								_dataGridView.FirstDisplayedScrollingRowIndex = initialFirstDisplayedRowIndex;
							}
						}
						break;

					case GridViewScrollMode.KeepFirstDisplayedRowAtTop:

						// Puts the previously retained top item back at the top, wherever the
						// rebuild moved it.
						if(_firstDisplayedRowItemKey != null)
						{
							IGridItem rIt = _viewModel.FindItemForKey(_firstDisplayedRowItemKey);

							if(rIt != null && rIt.Visible) 
							{
								_dataGridView.FirstDisplayedScrollingRowIndex = rIt.DisplayListIndex;
							}
						}
						break;

					// Adds nothing; focusing the current cell already scrolls it into view.
					case GridViewScrollMode.KeepFocusRowInView:
						break;
				}
				// Rows may have moved under a stationary mouse, so the rollover row is recomputed
				// from the cursor.
				Point mouseP = _dataGridView.PointToClient(Cursor.Position);
				RollOverRow(mouseP.X, mouseP.Y);
				
			}
			finally
			{
				_suppressSelectAndFocusDGVToVMSynchronisation = false;
			}
			
		}
		
		/// <summary>
		/// Setting it is ignored while the inner grid has zero height.
		/// </summary>
		[Browsable(false)]
	    [DefaultValue(-1)]
		public int FirstDisplayedScrollingRowIndex
		{
			get
			{
				return _dataGridView.FirstDisplayedScrollingRowIndex;
			}
			set
			{
				if(_dataGridView.Height > 0)
				{
					_dataGridView.FirstDisplayedScrollingRowIndex = value;
				}
			}
		}
		
					
		public void EndEdit()
		{
			_dataGridView.EndEdit();
		}
		
		public void CancelEdit()
		{
			_dataGridView.CancelEdit();
		}
	    
		/// <summary>
		/// The editor inherits its ImeMode, and the inner grid takes the column's
		/// EditControlImeMode so the editor picks it up.
		/// </summary>
		private void DataGridView_EditingControlShowing(Object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			GridViewColumn col = CurrentColumn;
			if(col != null)
			{
				e.Control.ImeMode = ImeMode.Inherit;
				_dataGridView.ImeMode = col.EditControlImeMode;
			}
			
			OnEditingControlShowing(e);
		}
		
		/// <summary>
		/// Group rows cannot be edited. Subscribers may cancel. Otherwise display list rebuilding
		/// and automatic re-sort, regroup and refilter are suspended until CellEndEdit, so rows
		/// stay put while a value is being changed, and EditLocation records the edited item and
		/// property.
		/// </summary>
		private void DataGridView_CellBeginEdit(Object sender, DataGridViewCellCancelEventArgs e)
		{
			IGridRowItem rWrapper = _viewModel.DisplayList[e.RowIndex] as IGridRowItem; 

			if(rWrapper == null)
			{
				e.Cancel = true;
				return;
			}
			
			CellBeginEditEventArgs cArg = new CellBeginEditEventArgs(this, e, _dataGridView);
			OnCellBeginEdit(cArg);
			
			if(cArg.Cancel)
			{
				e.Cancel = true;
				return;
			}

			_viewModel.StateHelper.SuppressDisplayListConstruction(true);
			_viewModel.StateHelper.SuppressAutoResortRegroupAndRefilter(true);
			
			_viewModel.EditLocation = new GridLocationKey()
			{
				ItemKey = rWrapper.ItemKey,
				PropertyName = _dataGridView.Columns[e.ColumnIndex].DataPropertyName
			};
		}
		
		/// <summary>
		/// If focus has gone elsewhere, the current row is repainted in its unfocused look. Lifting
		/// the view model's suspension may rebuild rows; the VM-to-DGV flag makes the resulting
		/// focus and selection refresh return early during that step.
		/// </summary>
		private void DataGridView_CellEndEdit(Object sender, DataGridViewCellEventArgs e)
		{
			if(!_dataGridView.Focused)
			{
				InvalidateRow(_currentRowIndex);
			}

			// Suppress DGV's current cell changes from propagating to the ViewModel
			// when the changes are internally triggered
			
			_suppressSelectAndFocusVMToDGVSynchronisation = true;
			try
			{
				_viewModel.StateHelper.SuppressDisplayListConstruction(false);
				_viewModel.StateHelper.SuppressAutoResortRegroupAndRefilter(false);
			}
			finally
			{
				_suppressSelectAndFocusVMToDGVSynchronisation = false;
			}
				
			_viewModel.EditLocation = null;
			
			OnCellEndEdit(new CellEventArgs(this, e, _dataGridView));
		}
		
		/// <summary>
		/// Validation runs only when subscribed and only for data rows inside the display list;
		/// subscribers get the row item, bound property and formatted value, and setting Cancel
		/// rejects the value.
		/// </summary>
		private void DataGridView_CellValidating(Object sender, DataGridViewCellValidatingEventArgs e)
		{
			if(CellValidating == null)
			{
				return;
			}

			IGridRowItem rowItem = null;
			if(e.RowIndex > -1 && e.RowIndex < _viewModel.DisplayList.Count)
			{
				rowItem = _viewModel.DisplayList[e.RowIndex] as IGridRowItem;
			}

			if(rowItem != null)
			{
				CellValidatingEventArgs args = new CellValidatingEventArgs(rowItem, _dataGridView.Columns[e.ColumnIndex].DataPropertyName, e.FormattedValue);
				OnCellValidating(args);
				
				if(args.Cancel)
				{
					e.Cancel = true;
				}
			}
		}
		
		/// <summary>
		/// Returns the bounding rectangle of the row without the header taken into account
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <returns></returns>
		internal Rectangle ComputeRowBoundsNotIncHeader(int rowIndex)
		{
			// This is the bounds of the row when columns to the right have been dragged out of the grid and are non-visible
			Rectangle originalRowBounds = _dataGridView.GetRowDisplayRectangle(rowIndex, false);

			return ComputeRowBoundsNotIncHeader(rowIndex, originalRowBounds);
		}
        
		/// <summary>
		/// Width becomes the total of all visible columns, including ones scrolled out of view;
		/// with columns of 20, 100, 150 and 10 pixels the width is 280. X moves right by the row
		/// header width only while row headers are visible, which the constructor turns off.
		/// </summary>
		internal Rectangle ComputeRowBoundsNotIncHeader(int rowIndex, Rectangle originalRowBounds)
		{
			// This is the bounds of the row when columns to the right have been dragged out of the grid and are non-visible
			int rowWidthWithInvisibleCols = _dataGridView.Columns.GetColumnsWidth(DataGridViewElementStates.Visible);

			DataGridViewRow currentRow = _dataGridView.Rows.SharedRow(rowIndex);

			Rectangle rowBoundsNotIncHeader = new Rectangle(originalRowBounds.Location, originalRowBounds.Size);
			rowBoundsNotIncHeader.Width = rowWidthWithInvisibleCols;

			// We need to account for the row headers IF they are currently visible
			if (_dataGridView.RowHeadersVisible)
			{
				int rowHeaderWidth = currentRow.HeaderCell.Size.Width;

				rowBoundsNotIncHeader.X += rowHeaderWidth;
			}

			return rowBoundsNotIncHeader;
		}
		
		/// <summary>
		/// Subscribers get the first chance to paint; if they handle the row, the grid stops. Group
		/// headers not of SummaryData type are drawn entirely by their header renderer. When the
		/// row ends up handled, RowPostPaint is raised here, because the inner grid skips
		/// post-paint for handled rows.
		/// </summary>
		private void DataGridView_RowPrePaint(Object sender, DataGridViewRowPrePaintEventArgs e)
		{
		    if (_viewModel == null)
		    {
		        return;
		    }
		    
			IGridItem rowItem = null;
			if (e.RowIndex > -1 && e.RowIndex < _viewModel.DisplayList.Count)
			{
				rowItem = _viewModel.DisplayList[e.RowIndex];
			}

			Rectangle rowBoundsNotIncHeader = ComputeRowBoundsNotIncHeader(e.RowIndex, e.RowBounds);
			// Copy taken before the horizontal scroll shift below, so post-paint handlers get
			// unshifted bounds.
			Rectangle mutatedRowBounds = new Rectangle(rowBoundsNotIncHeader.Location, rowBoundsNotIncHeader.Size);
			
			RowPrePaintEventArgs args = new RowPrePaintEventArgs(e, rowItem, rowBoundsNotIncHeader);
			OnRowPrePaint(args);
			if (args.Handled)
			{
				e.Handled = true;
			}
			
			bool mouseOverRow = (_mouseOverRowIndex == e.RowIndex);
			
			IGridGroupItem groupRowItem = rowItem as IGridGroupItem;
			if (!e.Handled && groupRowItem != null)
			{
				GridViewGroupHeaderStyle style = _groupHeaderStyles.GetComputedStyleForGroup(this, groupRowItem);
				if(style.HeaderType != GroupHeaderType.SummaryData)
				{
					e.PaintHeader(true);

					// Rendering needs to start at position 0, so offset to account for grid being scrolled horizontally
					rowBoundsNotIncHeader.X -= _dataGridView.HorizontalScrollingOffset;

					Point mouseP = Cursor.Position;
					mouseP = _dataGridView.PointToClient(mouseP);
					
					DataGridViewRow currentRow = _dataGridView.CurrentRow;
					// The header is drawn focused only while the grid has focus and this row is
					// current.
					bool renderFocused = _dataGridView.Focused && currentRow != null && currentRow.Index == e.RowIndex;
					
					style.HeaderRowRenderer.Render(e.Graphics, rowBoundsNotIncHeader, groupRowItem, this, style, mouseP, renderFocused);
					
					
					// This is the key call that redraws the row above the one being painted -
					// it redraws the "blue line" at the bottom of that row containing the indented Expand/Collapse combo (if applicable)
					// by forcing the repaint of the entire group row even though we only use the indented Expand/Collapse combo
					// portion of it, and ingore the rest.
					// There is no other way to "hook" into the standard grid logic it seems.  
					if(style.UsesIndentedExpandCollapseTree)
					{
						int expandCollapseColWidth = _dataGridView.Columns["Expand/Collapse"].Width;
						Rectangle expandCollapseRect = rowBoundsNotIncHeader;
						expandCollapseRect.Width = expandCollapseColWidth;
						
						// Only the expand/collapse part of the cells is painted on top, keeping
						// the indented tree lines drawn by the cells.
						e.PaintCells(expandCollapseRect, DataGridViewPaintParts.ContentForeground);
					}
					
					// Finish painting row.
					e.Handled = true;
				}
			}
			
			// Signal the end of the pre-paint logic for this row - note we give the postpaint event bounds
			// which exclude the header
			if (e.Handled)
			{
				RowPostPaintEventArgs postPaintEvt = new RowPostPaintEventArgs(e, rowItem, mutatedRowBounds);
				OnRowPostPaint(postPaintEvt);
			}
		}

		/// <summary>
		/// Bounds exclude any row header and span all visible columns, matching the pre-paint
		/// arguments.
		/// </summary>
		private void DataGridView_RowPostPaint(Object sender, DataGridViewRowPostPaintEventArgs e)
		{
		    if (_viewModel == null)
		    {
		        return;
		    }
			
			IGridItem rowItem = null;
			if (e.RowIndex > -1 && e.RowIndex < _viewModel.DisplayList.Count)
			{
			    rowItem = _viewModel.DisplayList[e.RowIndex];
			}

			Rectangle mutatedRowBounds = ComputeRowBoundsNotIncHeader(e.RowIndex, e.RowBounds);
				
			RowPostPaintEventArgs args = new RowPostPaintEventArgs(e, rowItem, mutatedRowBounds);
			OnRowPostPaint(args);
		}
		
		
		
		/// <summary>
		/// Builds a header style: a clone of the default header style, missing back colour and font
		/// filled from the inner grid, then the column's own header style. In reorder mode the
		/// current non-fixed column also gets the rollover style while column ordering is allowed.
		/// Unknown columns return before the column merge.
		/// </summary>
		protected internal GridViewColumnHeaderStyle ComputeHeaderCellStyle(int columnIndex)
		{
			GridViewColumnHeaderStyle style = (ColumnHeadersDefaultCellStyle.Clone() as GridViewColumnHeaderStyle);

			if (style.BackColor == Color.Empty)
			{
				style.BackColor = _dataGridView.ColumnHeadersDefaultCellStyle.BackColor;
			}

			if (style.Font == null)
			{
				style.Font = _dataGridView.ColumnHeadersDefaultCellStyle.Font;
			}

			GridViewColumn column = GetColumnByDGVColumnIndex(columnIndex);
			if (column == null)
			{
				return style;
			}
			style.Merge(column.HeaderStyle);

			bool mouseOverColumnHeader = (_isReorderMode &&
				(GetColumnByDGVColumnIndex(columnIndex).FixedDisplayIndex == null && _dataGridView.CurrentCell != null && _dataGridView.CurrentCell.ColumnIndex == columnIndex));

			if (mouseOverColumnHeader && _allowUserToOrderColumns)
			{
				style.Merge(this.RowRolloverDefaultCellStyle);
			}

			return style;
		}
		
		/// <summary>
		/// Row-level style with no column, so no column style is merged and no CellStyling event is
		/// raised.
		/// </summary>
		protected internal GridViewCellStyle ComputeCellStyle(int rowIndex)
		{
			return ComputeCellStyle(-1, rowIndex);
		}
		
		
		/// <summary>
		/// Copy-on-write holder: cached styles are shared, so the first GetUpdatableCellStyle
		/// clones and later changes stay out of the cache. OverrideStyleTo lets a CellStyling
		/// handler substitute a style it owns, which is then treated as writable.
		/// </summary>
		internal class CloningCellStyleHolder
		{
			private GridViewCellStyle _style;
			private bool _isWritable;

			internal CloningCellStyleHolder(GridViewCellStyle style)
			{
				_style = style;
			}

			internal GridViewCellStyle GetUpdatableCellStyle()
			{
				if (!_isWritable)
				{
					_style = (GridViewCellStyle)_style.Clone();
					_isWritable = true;
				}
				return _style;
			}

			internal GridViewCellStyle GetReadOnlyCellStyle()
			{
				return _style;
			}

			internal void OverrideStyleTo(GridViewCellStyle style)
			{
				_style = style;
				_isWritable = true;
			}
		}

		/// <summary>
		/// Computes a cell's effective style. The merge of defaults, column and row-state styles is
		/// cached under a key built from exactly those inputs; selection, reorder, group header,
		/// first and last row borders and CellStyling are applied each call on a copy. Returns null
		/// without a model or for rows outside the display list.
		/// </summary>
		protected internal GridViewCellStyle ComputeCellStyle(int columnIndex, int rowIndex)
		{
		    if(_viewModel == null)
		    {
		        return null;
		    }
		    
		    if(rowIndex >= _viewModel.DisplayList.Count || rowIndex < 0)
		    {
		        return null;
		    }
		                
			// The editor exists only while a current cell does, so CurrentCell is set whenever
			// this reads it.
			bool editing = _dataGridView.EditingControl != null && _dataGridView.CurrentCell.ColumnIndex == columnIndex && _dataGridView.CurrentCell.RowIndex == rowIndex; 

			GridViewColumn column = GetColumnByDGVColumnIndex(columnIndex);
			IGridItem item = ViewModel.DisplayList[rowIndex];
			IGridRowItem rowItem = item as IGridRowItem;

			bool mouseOverCell = false;
			bool mouseOverRow = false;
			if(_dataGridView.CurrentCell != null)
			{
				mouseOverCell = _isReorderMode && column != null && _dataGridView.CurrentCell.ColumnIndex == columnIndex && _allowUserToOrderColumns && column.FixedDisplayIndex == null;
				mouseOverRow = _isReorderMode && _dataGridView.CurrentCell.RowIndex == rowIndex && _allowUserToOrderRows;
			}
			
			// Example key: column Price, alternating and highlighted row under the mouse gives
			// "def-col(Price)-alt-hil-rol".
			StringBuilder sb = new StringBuilder();
			sb.Append("def");

			if (column != null)
			{
				sb.Append("-col(").Append(column.Name).Append(")");
			}
			if (rowItem != null)
			{
				if (rowItem.AlternationIndex == 1)
				{
					sb.Append("-alt");
				}
				if (rowItem.IsLinkedChildItem)
				{
					sb.Append("-lnc");
				}
				if (rowItem.IsLinkedParentItem)
				{
					sb.Append("-lnp");
				}
				if (rowItem.IsHighlighted)
				{
					sb.Append("-hil");
				}
				if (rowIndex == _mouseOverRowIndex && !editing && !_isReorderMode)
				{
					sb.Append("-rol");
				}
			}

			string cacheKey = sb.ToString();
						
			CloningCellStyleHolder cellStyleHolder;
			GridViewCellStyle requiredCellStyle = null;
			_styleCache.TryGetValue(cacheKey, out requiredCellStyle);
			
			if (requiredCellStyle != null)
			{
				cellStyleHolder = new CloningCellStyleHolder(requiredCellStyle);
			}
			else
			{
				// Merge order below is parent column, column, alternating, linked child, linked
				// parent, highlight, then rollover.
				GridViewCellStyle defStyle = (DefaultCellStyle.Clone() as GridViewCellStyle); // Using CloningCellStyle to Clone is faster than using 2 Merges32.4s vs 48s for a 1600 line scroll.
				// Change notification is turned off on the clone before it is modified.
				defStyle.IsSuppressPropertyChange = true;
                if (defStyle.Font == null)
                {
                    defStyle.Font = _dataGridView.Font;
                }
				if (column != null)
				{
					if (column.ParentColumn != null)
					{
						defStyle.Merge(column.ParentColumn.CellStyle);
					}
					defStyle.Merge(column.CellStyle);
				}
				
				if (rowItem != null)
				{
					if (rowItem.AlternationIndex == 1)
					{
						defStyle.Merge(AlternatingRowsDefaultCellStyle);
					}
					if (rowItem.IsLinkedChildItem)
					{
						defStyle.Merge(LinkedChildRowDefaultCellStyle);
					}
					if (rowItem.IsLinkedParentItem)
					{
						defStyle.Merge(LinkedParentRowDefaultCellStyle);
					}
					if (rowItem.IsHighlighted)
					{
						defStyle.Merge(HighlightDefaultCellStyle);
					}
					if (rowIndex == _mouseOverRowIndex && !editing && !_isReorderMode)
					{
						defStyle.Merge(RowRolloverDefaultCellStyle);
					}
				}

				_styleCache[cacheKey] = defStyle;
				cellStyleHolder = new CloningCellStyleHolder(defStyle);
			}
		
			// Selection styling is per call, not cached: only data rows, not while editing the
			// cell, and not after a Ctrl+arrow reorder.
			if (rowItem != null && IsCellSelected(rowIndex, columnIndex) && !editing && !_userHasReorderedRowsOrCols)
			{
				GridViewCellStyle updatebleCellStyle = cellStyleHolder.GetUpdatableCellStyle();

				// if DataGridView's background colour is lost when a DataGridView control losses focus,we need to reset the pallette when the colour becomes invisible
				Color color1 = updatebleCellStyle.BackColor;
				Color color2 = updatebleCellStyle.ForeColor;

				cellStyleHolder.GetUpdatableCellStyle().Merge(SelectionDefaultCellStyle);

				// Without grid focus and outside edit mode the selection colours are forced to
				// dark gray and window text.
				if (!this.Focused && !_dataGridView.IsCurrentCellInEditMode)
				{
					updatebleCellStyle.BackColor = Color.DarkGray;
					updatebleCellStyle.ForeColor = SystemColors.WindowText;
				}


			}

			// After a keyboard reorder, the current column or row being moved takes the rollover
			// style instead of the selection style.
			if (mouseOverCell && _userHasReorderedRowsOrCols || mouseOverRow && _userHasReorderedRowsOrCols)
			{
				cellStyleHolder.GetUpdatableCellStyle().Merge(this.RowRolloverDefaultCellStyle);
			}
			
			// Merge this last as its overriding the other row styles but is is for group header rows only
			// THIS MUST BE MERGED LAST! It needs to override the default cell styles,
			// or in effect serve as an added "special" style for group headers.
			// Purposefully left out of cache above as we must compute it from the ViewModel
			// rather than from the key.
			IGridGroupItem groupItem = item as IGridGroupItem;
			// Group header style is merged after everything else and kept out of the cache because
			// it comes from the group item, not the key; non-summary headers drop the tooltip
			// here.
			if (groupItem != null)
			{
				GridViewGroupHeaderStyle groupStyle = _groupHeaderStyles.GetComputedStyleForGroup(this, groupItem);
				
				if(groupStyle.HeaderType != GroupHeaderType.SummaryData)
				{
					cellStyleHolder.GetUpdatableCellStyle().TooltipText = null;
				}
				
				cellStyleHolder.GetUpdatableCellStyle().Merge(groupStyle);
			}

			// The first row loses a single top border so nothing is drawn against the header.
			if (rowIndex == 0)
			{
				// ensure there is not top border on the top visible row.
				GridViewBorderStyle updatableBorderStyle = cellStyleHolder.GetUpdatableCellStyle().BorderStyle;
				if (updatableBorderStyle.Top == CellBorderStyle.Single)
				{
					updatableBorderStyle.Top = CellBorderStyle.None;
				}
			}

			// The last row gets a single bottom border when its top border, or its linked parent
			// row's, is single, closing the table. A linked child reads its parent's style through
			// a recursive call.
			if (rowIndex == _dataGridView.RowCount - 1)   // last row gets extra bottom border as its not possible to format the table border.
			{
				GridViewBorderStyle updatableBorderStyle = cellStyleHolder.GetUpdatableCellStyle().BorderStyle;
				GridViewBorderStyle parentBorderStyle = updatableBorderStyle;
				
				if(rowItem != null && rowItem.IsLinkedChildItem)
				{
					GridViewCellStyle parentCellStyle = ComputeCellStyle(columnIndex, rowItem.ParentItem.DisplayListIndex);
					parentBorderStyle = parentCellStyle.BorderStyle;
				}
				
				if (parentBorderStyle.Top == CellBorderStyle.Single)
				{
					if (updatableBorderStyle.Bottom == CellBorderStyle.None || updatableBorderStyle.Bottom == CellBorderStyle.NotSet)
					{
						updatableBorderStyle.Bottom = CellBorderStyle.Single;
					}
				}
			}

			// Subscribers may adjust the style through the holder, but only when a real column is
			// involved.
			if (columnIndex != -1)
			{
				OnCellStyling(new CellStylingEventArgs(cellStyleHolder, item, _dataGridView.Columns[columnIndex].Name, rowIndex));
			}

			return cellStyleHolder.GetReadOnlyCellStyle();
		}

		/// <summary>
		/// Row heights come from here in virtual mode: 20 by default; with custom heights, data
		/// rows use the default style's RowHeight and group rows their group header style's.
		/// </summary>
		private void DataGridView_RowHeightInfoNeeded(object sender, DataGridViewRowHeightInfoNeededEventArgs e)
		{
		    e.Height = 20;
		    if(_customRowHeightsConfigured)
		    {
	    	    int rIndex = e.RowIndex;
		    
    		    if(_viewModel != null && rIndex < _viewModel.DisplayList.Count  && rIndex >= 0)
	    	    {
		             IGridItem item = _viewModel.DisplayList[rIndex];

		   
		            IGridRowItem rowItem = item as IGridRowItem;
		            IGridGroupItem groupItem = item as IGridGroupItem;
		            
		            if (rowItem != null)
		            {
		                // Computing the full cell style here is very expensive when there are many thousands of rows,
		                // as this is invoked on scroll, so the default row height configuration is used directly.
		                e.Height = _defaultCellStyle.RowHeight;
		                return;
		            }
		            
		            if(groupItem != null)
		            {
		                // As above, this needs to be done here rather than in the ComputeCellStyle as the grid automatically rejigs heights on structural recalcs
		                // However for performance reasons (above) we cannot invoke ComputeCellStyle to hit the configuration logic
		                // so we must configure here.
		                GridViewGroupHeaderStyle style = _groupHeaderStyles.GetComputedStyleForGroup(this, groupItem);
		                if(style != null)
		                {
		                    e.Height = style.RowHeight;
		                }
		                
		                return;
		            }
		        }
		    }        
		}
		
		
		/// <summary>
		/// Header cells, row -1, are left to the inner grid.
		/// </summary>
		private void DataGridView_CellPainting(Object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex != -1)
			{
				ContentCellPainting(e);
			}
		}
		
		/// <summary>
		/// Work is skipped when nothing subscribes to CellPainting. A GridViewCellStyle carried in
		/// the inner style's Tag is reused, otherwise the style is computed; the font falls back to
		/// the inner grid's.
		/// </summary>
		private void ContentCellPainting(DataGridViewCellPaintingEventArgs e)
		{
		    if(_viewModel == null || e.RowIndex >= _viewModel.DisplayList.Count || e.RowIndex < 0)
		    {
		        return;
		    }

		    if (CellPainting == null)
			{
				return;
			}

			GridViewCellStyle dgvStyle = e.CellStyle.Tag as GridViewCellStyle;
			if(dgvStyle == null)
			{
				dgvStyle = ComputeCellStyle(e.ColumnIndex, e.RowIndex);
			}
			if (dgvStyle.Font == null)
			{
				dgvStyle.Font = _dataGridView.Font;
			}

			OnCellPainting(new CellPaintingEventArgs(e, _dataGridView, dgvStyle, _viewModel.DisplayList[e.RowIndex]));
		}
		
		
		/// <summary>
		/// Runs for every cell being displayed. A column formatter gets the raw value and the
		/// wrapped object, null for group rows, and a null result shows the style's NullValue. The
		/// inner style is then rebuilt from ComputeCellStyle so painting uses the grid's styles.
		/// </summary>
		private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			// A stale row index during a rebuild gets no formatting.
			if(e.RowIndex >= _viewModel.DisplayList.Count)
			{
				return;
			}

			GridViewColumn gridColumn = GetColumnByDGVColumnIndex(e.ColumnIndex);
			if(gridColumn.Formatter != null)
			{
				IGridRowItem item = _viewModel.DisplayList[e.RowIndex] as IGridRowItem;
				object toObject = null;
				if (item != null)
				{
					toObject = item.WrappedObject;
				}
				e.Value = gridColumn.Formatter.FormatValue(e.Value, toObject);
				if (e.Value == null)
				{
					e.Value = e.CellStyle.NullValue;
				}
				e.FormattingApplied = true;
			}
			
			GridViewCellStyle style = ComputeCellStyle(e.ColumnIndex, e.RowIndex);
			DataGridViewCellStyle dgStyle = style.CreateDGVCellStyle(e.CellStyle);
			e.CellStyle = dgStyle;
		}
		
		/// <summary>
		/// Answers only when the mouse really is over the requested cell, probed one pixel up and
		/// left. Headers use the header style's tooltip; data cells use the covering cell's tooltip
		/// formatter, then group header text, then the computed cell style's tooltip.
		/// </summary>
		private void DataGridView_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
		{
			Point mouseP = PointToClient(MousePosition);
			GridViewHitTestInfo hInfo = HitTest(mouseP.X - 1, mouseP.Y - 1);
			if (hInfo.DataGridViewHitTestInfo.RowIndex != e.RowIndex || hInfo.DataGridViewHitTestInfo.ColumnIndex != e.ColumnIndex)
			{
				return;
			}

			if (e.ColumnIndex > -1)
			{
				if (e.RowIndex == -1)
				{
					GridViewColumnHeaderStyle headerStyle = ComputeHeaderCellStyle(e.ColumnIndex);
					if (!String.IsNullOrEmpty(headerStyle.TooltipText))
					{
						e.ToolTipText = headerStyle.TooltipText;
						return;
					}
				}
				else
				{
					// With spanning, the tooltip belongs to the cell whose content spans over this
					// one.
					int coveringCellIndex = GridUtils.GetCoveringCellIndex(e.RowIndex, e.ColumnIndex, _dataGridView, this);

					IGridItem item = _viewModel.DisplayList[e.RowIndex];
					
					String propertyName = _dataGridView.Columns[coveringCellIndex].DataPropertyName;

					IGridRowItem rowItem = item as IGridRowItem;
					IGridGroupItem gItem = item as IGridGroupItem;

					GridViewColumn gColumn = GetColumnByDGVColumnIndex(coveringCellIndex);
					bool isGrouped = gColumn is GridViewGroupedColumn;

					bool tooltipFormatted = false;
					if (rowItem != null)
					{
					    if (isGrouped || !String.IsNullOrEmpty(propertyName))
					    {
						    if (gColumn.TooltipTextFormatter != null)
						    {
							    // Grouped columns have no single property, so their formatter gets
							    // a null value.
							    var value = isGrouped ? null : rowItem[propertyName];
						    	
							    object result = gColumn.TooltipTextFormatter.FormatValue(value, rowItem.WrappedObject);
						    	
							    e.ToolTipText = result == null ? null : result.ToString();
						    	
						    	// Skip the group header logic if we're successful in using the ToolTipTextFormatter
						    	tooltipFormatted = true;
						    }
					    }
					}

					// Group header row
					if (!tooltipFormatted && gItem != null)
					{
						GridViewGroupHeaderStyle style = _groupHeaderStyles.GetComputedStyleForGroup(this, gItem);
						e.ToolTipText = GetToolTipTextForGroupHeader(gItem, style);
					}

					if (String.IsNullOrEmpty(e.ToolTipText))
					{
						GridViewCellStyle style = ComputeCellStyle(coveringCellIndex, e.RowIndex);
						e.ToolTipText = style.TooltipText;
					}
				}
			}
		}

		/// <summary>
		/// Image for a cell without a precomputed style.
		/// </summary>
		public Image GetImageForCell(int rowIndex, int columnIndex)
		{
			return GetImageForCell(rowIndex, columnIndex, null);
		}

		/// <summary>
		/// Group rows and rows outside the list give null; a column image source gets the cell
		/// value and wrapped object, otherwise the style's Image is used, computing the style when
		/// not supplied.
		/// </summary>
		internal Image GetImageForCell(int rowIndex, int columnIndex, GridViewCellStyle style, GridViewButtonColumn.ButtonCellState buttonCellState = GridViewButtonColumn.ButtonCellState.None)
		{
			List<IGridItem> dList = _viewModel.DisplayList;

			if (rowIndex < 0 || rowIndex >= dList.Count)
			{
				return null;
			}

			IGridGroupItem gItem = dList[rowIndex] as IGridGroupItem;
			if (gItem != null)
			{
				return null;
			}

			GridViewColumn col = GetColumnByDGVColumnIndex(columnIndex);

			if (col.ImageSource != null)
			{
				IGridItem item = dList[rowIndex];
				object value = GetCellValueFromObjectModel(item, rowIndex, columnIndex);

				object toObject = null;
				IGridRowItem row = item as IGridRowItem;
				if (row != null)
				{
					toObject = row.WrappedObject;
				}
				return col.ImageSource.ProvideImage(value, toObject, buttonCellState);
			}
			else
			{
				if(style == null)
				{
					style = ComputeCellStyle(columnIndex, rowIndex);
				}

				return style.Image;
			}
		}
		
		public object GetCellValueFromObjectModel(IGridItem item, GridViewColumn column)
		{
		    return GetCellValueFromObjectModel(item, item.DisplayListIndex, column.DataGridViewColumn.Index);
		}

		
		/// <summary>
		/// Cell value in virtual mode. Data rows read their bound property, and an empty property
		/// name gives null; group rows give a value only for SummaryData headers, asking
		/// GroupCellValueNeeded subscribers; other items give null.
		/// </summary>
		protected internal object GetCellValueFromObjectModel(IGridItem item, int rowIndex, int columnIndex)
		{
		    string dataPropertyName = _dataGridView.Columns[columnIndex].DataPropertyName;
			if (item is IGridRowItem)
			{
				IGridRowItem rItem = item as IGridRowItem;
				if (String.IsNullOrEmpty(dataPropertyName))
				{
					return null;
				}
				
				return rItem[dataPropertyName];
			}
			else if (item is IGridGroupItem)
			{
				IGridGroupItem gItem = item as IGridGroupItem;

				GridViewGroupHeaderStyle style = _groupHeaderStyles.GetComputedStyleForGroup(this, gItem);
				if (style.HeaderType == GroupHeaderType.SummaryData)
				{
					dataPropertyName = _dataGridView.Columns[columnIndex].DataPropertyName;
					string columnName = _dataGridView.Columns[columnIndex].Name;
					GroupHeaderCellValueNeededArgs args = new GroupHeaderCellValueNeededArgs(gItem, columnName, dataPropertyName);

					// having propert column name here looks a little inconsistent, but as this is custom rendering of a summar header we have no need to go into the object graph - its all done before in the UI. 
					OnGroupCellValueNeeded(args);

					return args.Value;
				}
				else
				{
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Supplies cell values in virtual mode; row indices beyond the display list, possible
		/// mid-rebuild, are left without a value.
		/// </summary>
		private void DataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
		{
			if(e.RowIndex >= _viewModel.DisplayList.Count)
			{
				return;
			}
			IGridItem item = _viewModel.DisplayList[e.RowIndex];

			e.Value = GetCellValueFromObjectModel(item, e.RowIndex, e.ColumnIndex);
		}
		
	    /// <summary>
	    /// Subscribers see the pushed value first; unless one sets Handled, a data row's bound
	    /// property receives it. Group rows and unknown columns are never written.
	    /// </summary>
	    private void DataGridView_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
	    {
			IGridRowItem row = _viewModel.DisplayList[e.RowIndex] as IGridRowItem;
			GridViewColumn column = GetColumnByDGVColumnIndex(e.ColumnIndex);

			// call out so solution code can do its thing (e.g. update a business logic object from the updated value)
			// e.Value is source to save as it has been transformed over from the user input.
			CellValuePushedEventArgs customEventArgs = new CellValuePushedEventArgs(this, e, _dataGridView);
			OnCellValuePushed(customEventArgs);
			
			if (row != null && column != null && !customEventArgs.Handled)
			{
				row[column.DataPropertyName] = e.Value;
			}
	    }
	    
		/// <summary>
		/// Begins editing the current cell when not already editing and one-click editing is on,
		/// only for data rows in writable columns; the row alone is selected first, and
		/// BeginEdit(true) selects the editor's content.
		/// </summary>
		private void PerformSingleClickEdit()
		{
			if (!_dataGridView.IsCurrentCellInEditMode && OneClickEditMode)
			{
				IGridRowItem row = _viewModel.DisplayList[_dataGridView.CurrentCell.RowIndex] as IGridRowItem;
				GridViewColumn column = GetColumnByDGVColumnIndex(_dataGridView.CurrentCell.ColumnIndex);

			    if (row != null && column != null && !column.ReadOnly)
				{
					ClearSelection();
					_dataGridView.Rows[_dataGridView.CurrentCell.RowIndex].Selected = true;
					
					_dataGridView.BeginEdit(true);
				}
			}
		}
					
		/// <summary>
		/// Writes the inner grid's selection into the view model as row-level locations, repainting
		/// the previously and newly selected rows. Edits are ended first, and disabled selection is
		/// cleared.
		/// </summary>
		private void DataGridView_SelectionChanged(Object sender, EventArgs e)
		{
			// Without a view model (a grid being disposed clears its selection under Mono) there is
			// nothing to write to.
			if (_suppressSelectAndFocusDGVToVMSynchronisation || _viewModel == null)
			{
				return;
			}
			
			EndEdit();
			
			if(_selectionMode == GridViewSelectionMode.None)
			{
			    ClearSelection();
			    return;
			}
				
			// Don't allow user to move select rows during drag
			// Also if they are trying to drag rows, dont let them select multiple rows (different
			// to above because dragging may only work for one row depending upon distro specifics)
			if(IsDragFromGridInProgress || (_isMouseDownOnEditableCell && _dataGridView.SelectedRows.Count > 1))
			{
				_suppressSelectAndFocusDGVToVMSynchronisation = true;
				_dataGridView.ClearSelection();
				foreach (IGridRowItem rowItem in _viewModel.SelectedRowItems)
				{
					_dataGridView.Rows[rowItem.DisplayListIndex].Selected = true;
				}
				_suppressSelectAndFocusDGVToVMSynchronisation = false;
				return;
			}
				
			
			List<GridLocationKey> oldSelectedRowLocations = _viewModel.SelectedLocations;
			
			List<GridLocationKey> newSelectedRowLocations = new List<GridLocationKey>();

			// When the selection style changes row height, both old and new rows re-query their
			// heights.
			bool mutateRowHeight = !_selectionDefaultCellStyle.IsPropertyDefault(GridViewStyle.StyleProperty.RowHeight);

			// Invalidate prior selection rows
			foreach(GridLocationKey li in oldSelectedRowLocations)
			{
				IGridItem item = _viewModel.FindItemForKey(li.ItemKey);
				if(item != null)
				{
					if(mutateRowHeight)
					{
					    UpdateRowHeightInfo(item.DisplayListIndex, false);
				    }
					
					InvalidateRow(item.DisplayListIndex);
				}
			}
				
			foreach (DataGridViewRow row in _dataGridView.SelectedRows)
			{
				IGridItem item = _viewModel.DisplayList[row.Index];
				newSelectedRowLocations.Add(new GridLocationKey { ItemKey = item.ItemKey });

				if (mutateRowHeight)
				{
					UpdateRowHeightInfo(row.Index, false);
				}
				 
				InvalidateRow(row.Index);
			     
			}
		    
			_viewModel.SelectedLocations = newSelectedRowLocations;
				
			// Reorder mode styles depend on selection, so the whole grid is repainted.
			if (_isReorderMode)
			{
				Invalidate();
			}
			
			
		}
		
		/// <summary>
		/// Selects every row in the inner grid, which flows to the view model through the selection
		/// handler.
		/// </summary>
		public void SelectAll()
		{
			_dataGridView.SelectAll();
		}
		
		/// <summary>
		/// Horizontal offset saved alongside the top-row key.
		/// </summary>
		private int _storedHorizontalScrollingOffset = 0;	
		
		/// <summary>
		/// Stores the first visible item's key and the horizontal offset. While the grid has zero
		/// size the old key is kept, so DataGridView_Resize can restore it. Under Mono the grid can
		/// scroll while it is laid out, before it has a view model.
		/// </summary>
		public void RetainCurrentScrollPosition()
		{
			// Example: with row 15 at the top of 100 rows, row 15's item key and the current
			// horizontal offset are kept.
			if(_viewModel != null && _dataGridView.FirstDisplayedScrollingRowIndex > -1 && _dataGridView.FirstDisplayedScrollingRowIndex < _viewModel.DisplayList.Count) 
			{
				_storedHorizontalScrollingOffset = _dataGridView.HorizontalScrollingOffset;
				_firstDisplayedRowItemKey = _viewModel.DisplayList[_dataGridView.FirstDisplayedScrollingRowIndex].ItemKey;
			}
			else if(!(_dataGridView.Size.IsEmpty))
			{
				_firstDisplayedRowItemKey = null;
			}
		}

		/// <summary>
		/// Only scrolls not caused by programmatic refreshes update the retained position, so the
		/// key stays the top row from before a rebuild.
		/// </summary>
		private void DataGridView_Scroll(object sender, ScrollEventArgs e)
		{
			if (!_suppressSelectAndFocusDGVToVMSynchronisation)
			{
				RetainCurrentScrollPosition();
			}
		}
		
		/// <summary>
		/// Notifies a command column when focus lands on it, then, unless sync is suppressed,
		/// records the new focus as a CellLocationKey and repaints the old group row and the new
		/// current row. _currentRowIndex and the previous cell are updated in every case.
		/// </summary>
		private void DataGridView_CurrentCellChanged(Object sender, EventArgs e)
		{
			// Fire events for the columns.
			
			if(_dataGridView.CurrentCell != null)
			{
				bool isTabOrDirectionMove = false;
				if (_previousDGVCurrentCell != null)
				{
					// isTab: same row, previous cell one display position to the right.
					// isDirectionMove: previous cell one row below and within the first two
					// display positions.
					bool isTab = (_previousDGVCurrentCell.RowIndex == _dataGridView.CurrentCell.RowIndex && _previousDGVCurrentCell.OwningColumn.DisplayIndex - 1 == _dataGridView.CurrentCell.OwningColumn.DisplayIndex);
					bool isDirectionMove = (_previousDGVCurrentCell.RowIndex == _dataGridView.CurrentCell.RowIndex + 1 && _previousDGVCurrentCell.OwningColumn.DisplayIndex < 2);
					isTabOrDirectionMove = isTab || isDirectionMove;
				}

	            GridViewCommandColumn commandColumn = GetColumnByDGVColumnIndex(_dataGridView.CurrentCell.ColumnIndex) as GridViewCommandColumn;
			    if(commandColumn  != null)
			    {
			        commandColumn.FocusChanged(_dataGridView.CurrentCell.RowIndex, false, !isTabOrDirectionMove);
			    }
            }
	        
			if (!_suppressSelectAndFocusDGVToVMSynchronisation)
			{
				CellLocationKey previousFocusLocation = _currentCellLocation;
				
				DataGridViewCell currentCell = _dataGridView.CurrentCell;
				
				CellLocationKey focusLocation = null;
				if (currentCell != null)
				{
					IGridItem item = _viewModel.DisplayList[currentCell.RowIndex];
					if(item != null)
					{
						focusLocation = new CellLocationKey() { ItemKey = item.ItemKey, ColumnName = _dataGridView.Columns[currentCell.ColumnIndex].Name };
					}
				}
				_currentCellLocation = focusLocation;

				// A group header drawn as focused keeps that look until repainted, so the previous
				// current group row is invalidated.
				if(_currentRowIndex > -1 && _currentRowIndex < _viewModel.DisplayList.Count && _viewModel.DisplayList[_currentRowIndex] is IGridGroupItem)
				{
					// We need to invalidate the focused area of the previous row if the row was a group row, as it
					// will mean that the group header row is painted an incorrect colour
					InvalidateRow(_currentRowIndex);
				}

				if(currentCell != null)
				{
					InvalidateRow(currentCell.RowIndex);
				}
			}

			if(_dataGridView.CurrentRow == null)
			{
				_currentRowIndex = -1;
			}
			else
			{
				_currentRowIndex = _dataGridView.CurrentRow.Index;
			}

			_previousDGVCurrentCell = _dataGridView.CurrentCell;
		}
		
		/// <summary>
		/// Current cell seen by the previous CurrentCellChanged.
		/// </summary>
		private DataGridViewCell _previousDGVCurrentCell;
			
		/// <summary>
		/// With spanning on, entering a cell covered by another cell's span repeats the navigation
		/// key so focus moves past it; group headers that are not SummaryData are exempt. The key
		/// is sent later through BeginInvoke with column ordering off, and failures are ignored.
		/// </summary>
		private void DataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
		{
			if (IsSpanningEnabled)
			{
				GridViewColumn column = GetColumnByDGVColumnIndex(e.ColumnIndex);
				int coveringCellIndex = GridUtils.GetCoveringCellIndex(e.RowIndex, e.ColumnIndex, _dataGridView, this);

				bool isOverSpannableCell = (coveringCellIndex != e.ColumnIndex);
				if (isOverSpannableCell)
				{
					IGridGroupItem gItem = null;
					if (e.RowIndex > -1 && e.RowIndex < _viewModel.DisplayList.Count)
					{
						gItem = _viewModel.DisplayList[e.RowIndex] as IGridGroupItem;
					}

					if (gItem != null)
					{
						GridViewGroupHeaderStyle style = _groupHeaderStyles.GetComputedStyleForGroup(this, gItem);
						if (style.HeaderType != GroupHeaderType.SummaryData)
						{
							isOverSpannableCell = false;
						}
					}
				}

				if (isOverSpannableCell)
				{
					this.BeginInvoke((MethodInvoker) (() =>
					{
						bool orderingState = _allowUserToOrderColumns;
						try
						{
							_allowUserToOrderColumns = false;

							// Tab and Right repeat themselves; anything else, including no key
							// recorded, moves left.
							switch (_navigationKeyCurrentlyDown)
							{
								case Keys.Tab:
									SendKeys.SendWait("{TAB}");
									break;
								case Keys.Right:
									SendKeys.SendWait("{RIGHT}");
									break;
								default:
									SendKeys.SendWait("{LEFT}");
									break;
							}
						}
						catch (Exception)
						{
						}
						finally
						{
							_allowUserToOrderColumns = orderingState;
						}
					}));

				}
			}
		}
		
		/// <summary>
		/// Modifier flags are cleared and reorder mode ended, and the grid repainted so selection
		/// switches to its unfocused colours.
		/// </summary>
		private void DataGridView_LostFocus(object sender, EventArgs e)
		{
			_shiftKeyPressed = false;
			_ctrlKeyPressed = false;
			EnableReorderMode(false);
			_dataGridView.Invalidate();
		}
		
		/// <summary>
		/// Repaints so selected rows take their focused colours again.
		/// </summary>
		private void DataGridView_GotFocus(object sender, EventArgs e)
		{
			_dataGridView.Invalidate();
		}

		private void DataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			GridViewColumn column = GetColumnByDGVColumnIndex(e.ColumnIndex);
		}
		
	    /// <summary>
	    /// Tracks the row under the mouse and repaints only what its look depends on. Moving to
	    /// another row repaints old and new when rollover changes anything, either is a group row,
	    /// or the mouse is over the expand/collapse column. Example: from row 3 to 4 with a
	    /// rollover colour repaints both, and MouseOverRowIndex becomes 4.
	    /// </summary>
	    private void RollOverRow(Int32 x, Int32 y)
		{
			Boolean rowCanChangeHeight = !_rowRolloverDefaultCellStyle.IsDefault();
			Boolean changesRowHeight = !_rowRolloverDefaultCellStyle.IsPropertyDefault(GridViewStyle.StyleProperty.RowHeight);
			GridViewHitTestInfo hitTestInfo = HitTest(x, y);

			if (hitTestInfo.Type == GridViewHitTestType.Cell)
			{
				if (hitTestInfo.RowIndex != _mouseOverRowIndex && hitTestInfo.RowIndex >= 0)
				{
					_oldMouseOverRowIndex = _mouseOverRowIndex;
					_mouseOverRowIndex = hitTestInfo.RowIndex;
					_mouseOverColumnIndex = hitTestInfo.Column.DisplayIndex;
					
					bool isExpCollapseColumn= (hitTestInfo.Column == _expandCollapseColumn);
						
										
					Boolean updateOldMouseRow = _oldMouseOverRowIndex >= 0 && _oldMouseOverRowIndex < _viewModel.DisplayList.Count && _viewModel.DisplayList[_oldMouseOverRowIndex] is IGridGroupItem;

					if (rowCanChangeHeight || updateOldMouseRow || isExpCollapseColumn)
					{
						InvalidateRow(_oldMouseOverRowIndex);
					}

					
					Boolean updateMouseRow = _mouseOverRowIndex >= 0 && _mouseOverRowIndex < _viewModel.DisplayList.Count && _viewModel.DisplayList[_mouseOverRowIndex] is IGridGroupItem;

					if (rowCanChangeHeight || updateMouseRow || isExpCollapseColumn)
					{
						InvalidateRow(_mouseOverRowIndex);
					}

					// A rollover style that changes row height also makes both rows re-query their
					// heights.
					if (rowCanChangeHeight && changesRowHeight)
					{
						UpdateRowHeightInfo(_mouseOverRowIndex, false);
						UpdateRowHeightInfo(_oldMouseOverRowIndex, false);
					}
				}
				else
				{
					// Staying on the same row only matters for group rows and for entering or
					// leaving the expand/collapse column.
					int oldColumnIndex = _mouseOverColumnIndex;
					_mouseOverColumnIndex = hitTestInfo.Column.DisplayIndex;
					
					if (_mouseOverRowIndex > -1 && _mouseOverRowIndex < _viewModel.DisplayList.Count)
					{
						IGridGroupItem gItem = _viewModel.DisplayList[_mouseOverRowIndex] as IGridGroupItem;

						Boolean isExpColArea = oldColumnIndex == _expandCollapseColumn.DisplayIndex 
							|| _mouseOverColumnIndex == _expandCollapseColumn.DisplayIndex;

						if (gItem != null | isExpColArea)
						{
							InvalidateRow(_mouseOverRowIndex);
						}
					}
				}
			}
			else
			{
				// Off the cells the sentinel -2 is stored and the row just left repainted.
				_oldMouseOverRowIndex = _mouseOverRowIndex;
				_mouseOverRowIndex = -2; // New constant value to signify edge/no rows covered by the mouse
				InvalidateRow(_oldMouseOverRowIndex);

				if (rowCanChangeHeight && changesRowHeight)
				{
					UpdateRowHeightInfo(_oldMouseOverRowIndex, false);
				}
			}
		}


		/// <summary>
		/// Headers clicked with an index of -1 are ignored.
		/// </summary>
		protected void HandleColumnHeaderClick(int dgvColumnIndex)
		{
			if (dgvColumnIndex > -1)
			{
				GridViewColumn column = GetColumnByDGVColumnIndex(dgvColumnIndex);

				HandleColumnHeaderClick(column);
			}
		}

		/// <summary>
		/// Null when the grid is unsorted or the property has no sort description.
		/// </summary>
		private SortOrder? GetCurrentColumnSortOrder(string propertyName)
		{
			if (_viewModel.SortDescriptions == null || _viewModel.SortDescriptions.Count == 0)
			{
				return null;
			}

			GridSortDescription description = _viewModel.SortDescriptions.GetSortDescriptionForProperty(propertyName);
            
			if (description != null)
			{
				return description.SortOrder;
			}

			return null;
		}

		/// <summary>
		/// Next order for a header click. AutomaticBiState flips Ascending and Descending, starting
		/// from the initial order. Automatic cycles from the initial order back to None: initial
		/// Ascending gives None, Ascending, Descending, None. Other modes give None.
		/// </summary>
		private SortOrder GetNextSortOrder(SortOrder sortOrder, GridViewColumnSortMode sortMode, SortOrder initialSortOrder)
		{
			SortOrder newSortOrder = SortOrder.None;
		    if(sortMode == GridViewColumnSortMode.AutomaticBiState)
		    {
		        switch(sortOrder)
		        {
		            case SortOrder.Ascending:
		                newSortOrder = SortOrder.Descending;
		                break;
		            case SortOrder.Descending:
		                newSortOrder = SortOrder.Ascending;
		                break;
		            case SortOrder.None:
		                newSortOrder = initialSortOrder;
		                break;
		        }
		    }
		    
		    if(sortMode == GridViewColumnSortMode.Automatic)
		    {
    			switch (sortOrder)
			    {
				    case SortOrder.Ascending:
					    newSortOrder = initialSortOrder != SortOrder.Ascending ? SortOrder.None : SortOrder.Descending ;
					    break;
				    case SortOrder.Descending:
					    newSortOrder = initialSortOrder != SortOrder.Descending ? SortOrder.None : SortOrder.Ascending;
					    break;
				    case SortOrder.None:
					    newSortOrder = initialSortOrder;
					    break;
			    }
		    }
			
			return newSortOrder;
		}
		
		/// <summary>
		/// Header click sorting for Automatic and AutomaticBiState columns; a sort glyph override
		/// counts as the current order. With Shift, this column's description is updated or added
		/// and the others kept; otherwise the sort is replaced by this column alone, or cleared
		/// when the cycle reaches None.
		/// </summary>
		internal void HandleColumnHeaderClick(GridViewColumn column)
		{
		    if (column == null)
		    {
		        return;
		    }

		    if (column.SortMode != GridViewColumnSortMode.Automatic && column.SortMode != GridViewColumnSortMode.AutomaticBiState)
		    {
		        return;
		    }

		    string propertyName = column.DataPropertyName;

		    SortOrder? currentOrder = GetCurrentColumnSortOrder(propertyName);
		    if(column.SortGlyphOverrideOrder != SortOrder.None)
		    {
		        currentOrder = column.SortGlyphOverrideOrder;
		    }

		    GridSortDescriptions sortDescriptions = _viewModel.SortDescriptions;
		    if (sortDescriptions == null)
		    {
		        sortDescriptions = new GridSortDescriptions();
		    }

		    if (_shiftKeyPressed)
		    {
		        if (currentOrder != null)
		        {
		            SortOrder newOrder = GetNextSortOrder(currentOrder.Value, column.SortMode, column.InitialSortOrder);
		            
		            GridSortDescription sortDescription = sortDescriptions.GetSortDescriptionForProperty(propertyName);
		            if (sortDescription != null)
		            {
		                sortDescription.SortOrder = newOrder;
		            }
		            else
		            {
		                sortDescriptions.Add(new GridSortDescription { PropertyName = propertyName, SortOrder = newOrder });
		            }
		            // The view model raises a Sort change, which rebuilds the rows and the glyphs.
		            _viewModel.ApplySorts(sortDescriptions);
		        }
		        else
		        {
		            SortOrder initialOrder = GetNextSortOrder(SortOrder.None, column.SortMode, column.InitialSortOrder);
		            
		            sortDescriptions.Add(new GridSortDescription { PropertyName = propertyName, SortOrder = initialOrder });
		            _viewModel.ApplySorts(sortDescriptions);
		        }
		    }
		    else
		    {
		        if(currentOrder == null)
		        {
		            currentOrder = SortOrder.None;
		        }

		        SortOrder newOrder = GetNextSortOrder(currentOrder.Value, column.SortMode, column.InitialSortOrder);
		        
		        if (newOrder != SortOrder.None)
		        {
		            _viewModel.ApplySorts(new GridSortDescriptions() {new GridSortDescription { PropertyName = propertyName, SortOrder = newOrder }});
		        }
		        else
		        {
		            _viewModel.ApplySorts(null);
		        }
		    }
		}

		/// <summary>
		/// Refreshes every header's sort arrow from the view model's sort descriptions.
		/// </summary>
		internal void UpdateColumnSortGlyphs()
		{
			bool isGridSorted = (_viewModel != null && _viewModel.SortDescriptions != null && _viewModel.SortDescriptions.Count > 0);

			UpdateSortGlyphs(isGridSorted, _columns);
		}

		/// <summary>
		/// Recurses into grouped columns' child columns and also sets the grouped column's own
		/// glyph. An override wins; otherwise a matching sort description shows unless the mode is
		/// ProgrammaticNoGlyph; otherwise no arrow.
		/// </summary>
		private void UpdateSortGlyphs(bool isGridSorted, GridViewColumnCollection columns)
		{
		    foreach(GridViewColumn column in columns)
		    {
		        if (column is GridViewGroupedColumn)
		        {
                    GridViewGroupedColumn groupedSetup = (GridViewGroupedColumn)column;
                    UpdateSortGlyphs(isGridSorted, groupedSetup.Columns);
                }

			    GridSortDescription description = null;
			    if (isGridSorted)
			    {
				    description = _viewModel.SortDescriptions.GetSortDescriptionForProperty(column.DataPropertyName);
			    }

				if(column.SortGlyphOverrideOrder != SortOrder.None)
			    {
				    column.DataGridViewColumn.HeaderCell.SortGlyphDirection = column.SortGlyphOverrideOrder;
			    }
			    else if (description != null && column.SortMode != GridViewColumnSortMode.ProgrammaticNoGlyph)
				{
					column.DataGridViewColumn.HeaderCell.SortGlyphDirection = description.SortOrder;
				}
				else
				{
					column.DataGridViewColumn.HeaderCell.SortGlyphDirection = SortOrder.None;
				}
		    }
		}

		/// <summary>
		/// Double-clicking a divider measures every visible row, unlike automatic sizing, and marks
		/// the event handled so the inner grid's own auto-size does not run.
		/// </summary>
		void DataGridView_ColumnDividerDoubleClick(object sender, DataGridViewColumnDividerDoubleClickEventArgs e)
		{
			GridViewColumn setup = GetColumnByDGVColumnIndex(e.ColumnIndex);
			if (setup != null)
			{
				this.ResizeColumn<IGridItem>(setup, this.ViewModel.DisplayList, GetColumnHeaderPreferredWidth(setup), true);
				e.Handled = true;
			}
		}
    	
		/// <summary>
		/// Every width change is reported. A width a user sets on a user column ends auto-sizing
		/// for it. The expand/collapse column recalculates its width. Persisted state is flagged
		/// only for visible user columns changed outside auto-sizing.
		/// </summary>
		private void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			OnColumnWidthChanged(new ColumnEventArgs(e.Column.Tag as GridViewColumn));
			
			
            if (!(e.Column.Tag is GridViewPaddingColumn) && !(e.Column.Tag is GridViewExpandCollapseColumn))
            {
                if (!_columnsAreAutoSizing)
                {
                    GridViewColumn column = e.Column.Tag as GridViewColumn;
                    column.IsAutoSized = false;
                }
            }

            if (e.Column.Index == _expandCollapseColumn.DataGridViewColumn.Index)
            {
                _expandCollapseColumn.RecalculateColumnWidth(this);
            }

            else if (e.Column.Index != _paddingColumn.DataGridViewColumn.Index && !_columnsAreAutoSizing)
            {
                if (e.Column.Visible)
                {
                    OnPersistenceStateChanged(EventArgs.Empty);
                }
            }
		}
		
		
		
		/// <summary>
		/// Only visibility changes of user columns are reported; grouped columns raise the event
		/// but are not flagged for persistence.
		/// </summary>
		private void DataGridView_ColumnStateChanged(object sender, DataGridViewColumnStateChangedEventArgs e)
		{
			if (e.StateChanged == DataGridViewElementStates.Visible
				&& !(e.Column.Tag is GridViewPaddingColumn) && !(e.Column.Tag is GridViewExpandCollapseColumn))
			{
				OnColumnVisibilityChanged(new ColumnEventArgs(e.Column.Tag as GridViewColumn));
				if (!(e.Column.Tag is GridViewGroupedColumn))
				{
					OnPersistenceStateChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Column order is always persisted.
		/// </summary>
		private void DataGridView_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
		{
			OnColumnDisplayIndexChanged(new ColumnEventArgs(e.Column.Tag as GridViewColumn));
			OnPersistenceStateChanged(EventArgs.Empty);
		}
		
	    private void DataGridView_VisibleChanged(Object sender, EventArgs e)
	    {
	        UpdateEmptyGridLabel();
	    }
	    

		/// <summary>
		/// Keeps the header border matching visual styles: None while visual styles are in use,
		/// Raised otherwise.
		/// </summary>
		private void DataGridView_Invalidated(Object sender, InvalidateEventArgs e)
		{
			// Solve the visual styles problem with the line
	    	if(Application.RenderWithVisualStyles != (ColumnHeadersBorderStyle == DataGridViewHeaderBorderStyle.None))
			{
	    		if(Application.RenderWithVisualStyles)
	    		{
	    			ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
	    		}
				else
				{
		    		ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised;
				}
			}
		}
		
		/// <summary>
		/// Ignored while editing. Header clicks sort. Group row clicks go to the header renderer
		/// with bounds that exclude the expand/collapse column when an indented tree is used,
		/// shifted by the horizontal scroll, and the mouse in grid coordinates. Data rows start
		/// one-click editing unless Shift or Ctrl is held.
		/// </summary>
		private void DataGridView_CellClick(Object sender, DataGridViewCellEventArgs e)
		{
			if (_dataGridView.IsCurrentCellInEditMode)
			{
				return;
			}
			if (e.RowIndex == -1)
			{
				HandleColumnHeaderClick(e.ColumnIndex);
				return;
			}

			IGridItem gItem = _viewModel.DisplayList[e.RowIndex];
			IGridGroupItem ggItem = gItem as IGridGroupItem;

			if (ggItem != null)
			{
				GridViewGroupHeaderStyle style = _groupHeaderStyles.GetComputedStyleForGroup(this, ggItem);

				Rectangle originalRowBounds = _dataGridView.GetRowDisplayRectangle(e.RowIndex, false);
				Rectangle rowBoundsNotIncHeader = ComputeRowBoundsNotIncHeader(e.RowIndex, originalRowBounds);
				if (style.UsesIndentedExpandCollapseTree)
				{
					int expandCollapseColWidth = _dataGridView.Columns["Expand/Collapse"].Width;
					rowBoundsNotIncHeader.Width -= expandCollapseColWidth;
					rowBoundsNotIncHeader.X += expandCollapseColWidth;
				}
				rowBoundsNotIncHeader.X -= _dataGridView.HorizontalScrollingOffset;

				Point mouseP = System.Windows.Forms.Cursor.Position;
				mouseP = _dataGridView.PointToClient(mouseP);

				style.HeaderRowRenderer.MouseClick(rowBoundsNotIncHeader, ggItem, this, style, mouseP);
				return;
			}

			if (!_shiftKeyPressed && !_ctrlKeyPressed)
			{
				PerformSingleClickEdit();
			}
		}

		/// <summary>
		/// Starts renaming a user group's header; groups nested below level 1 get the indented
		/// bounds.
		/// </summary>
		public void EditGroupHeader(IGridGroupItem groupItem)
		{
		    if (groupItem.IsNonNullUserGroupItem)
		    {
		        GridViewGroupHeaderStyle style = _groupHeaderStyles.GetComputedStyleForGroup(this, groupItem);

                bool indented = groupItem.GroupInstanceValue.Level > 1;
		        Rectangle row = GetBoundsForGroup(groupItem.DisplayListIndex, style, indented);
		        style.HeaderRowRenderer.EditGroupName(row, groupItem, this, style);
		    }
        }
		
		// Expands and collapses group rows
		private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex != -1)
			{
				IGridItem gItem = _viewModel.DisplayList[e.RowIndex];

				IGridGroupItem ggItem = gItem as IGridGroupItem;

				if (ggItem != null)
				{
					GridViewGroupHeaderStyle style = _groupHeaderStyles.GetComputedStyleForGroup(this, ggItem);

                    bool indented = ggItem.GroupInstanceValue.Level > 1;
				    Rectangle rowBoundsNotIncHeader = GetBoundsForGroup(ggItem.DisplayListIndex, style, indented);

                    Point mouseP = System.Windows.Forms.Cursor.Position;
					mouseP = _dataGridView.PointToClient(mouseP);

					style.HeaderRowRenderer.MouseDoubleClick(rowBoundsNotIncHeader, ggItem, this, style, mouseP);
				}
			}
		}

	    /// <summary>
	    /// Header bounds for renderer calls: with an indented tree, nested groups skip the full
	    /// expand/collapse width and top-level groups skip only WidthWithOneLevel; the result is
	    /// shifted by the horizontal scroll.
	    /// </summary>
	    private Rectangle GetBoundsForGroup(int index, GridViewGroupHeaderStyle style, bool indented)
	    {
            Rectangle originalRowBounds = _dataGridView.GetRowDisplayRectangle(index, false);
            Rectangle rowBoundsNotIncHeader = ComputeRowBoundsNotIncHeader(index, originalRowBounds);
	        if (style.UsesIndentedExpandCollapseTree)
	        {
	            int expandCollapseColWidth = indented
	                ? _dataGridView.Columns["Expand/Collapse"].Width
	                : GridViewExpandCollapseColumn.WidthWithOneLevel;

	            rowBoundsNotIncHeader.Width -= expandCollapseColWidth;
	            rowBoundsNotIncHeader.X += expandCollapseColWidth;
	        }
	        rowBoundsNotIncHeader.X -= _dataGridView.HorizontalScrollingOffset;
	        return rowBoundsNotIncHeader;
	    }
		

		/// <summary>
		/// Needs a current cell and row or column ordering allowed. Resets the reordered flag and
		/// repaints the current column, current row, mouse row and selected rows, since their
		/// styles depend on reorder mode.
		/// </summary>
		private void EnableReorderMode(bool enable)
		{
			if (_dataGridView.CurrentCell != null)
			{
				if (_allowUserToOrderColumns || _allowUserToOrderRows)
				{
					_userHasReorderedRowsOrCols = false;
					_isReorderMode = enable;
				    _dataGridView.InvalidateColumn(_dataGridView.CurrentCell.ColumnIndex);
				    this.InvalidateRow(_dataGridView.CurrentCell.RowIndex);
				    this.InvalidateRow(this.MouseOverRowIndex);
					foreach (DataGridViewRow row in _dataGridView.SelectedRows)
				    {
				        this.InvalidateRow(row.Index);
				    }
				}
			}
		}
		
		/// <summary>
		/// Any key release clears the recorded navigation key. Releasing Ctrl or Shift leaves
		/// reorder mode; F2 on a group row starts renaming it.
		/// </summary>
		private void DataGridView_KeyUp(Object sender, KeyEventArgs e)
		{
			_navigationKeyCurrentlyDown = Keys.None;
			
			switch(e.KeyValue)
			{
				case (int) Keys.ControlKey:
					EnableReorderMode(false);
					_ctrlKeyPressed = false;
					break;
				case (int) Keys.ShiftKey:
					EnableReorderMode(false);
					_shiftKeyPressed = false;
					break;
				case (int) Keys.F2: // Edit grid group name
				{
					IGridGroupItem gItem = this.CurrentGridItem as IGridGroupItem;
					if(gItem != null)
					{
						this.EditGroupHeader(gItem);
					}
					break;
				}                               	
			}
		}
		                     

		/// <summary>
		/// Enter is swallowed, and Ctrl+Add auto-sizes columns to displayed cells; those width
		/// changes happen outside _columnsAreAutoSizing, so affected user columns stop auto-sizing.
		/// </summary>
		private void DataGridView_KeyDown(Object sender, KeyEventArgs e)
		{
			IGridGroupItem gRow = null;
			if (_dataGridView.CurrentRow != null)
			{
				gRow = _viewModel.DisplayList[_dataGridView.CurrentRow.Index] as IGridGroupItem;
			}

			bool isNavigatingKey = false;

			switch (e.KeyData)
			{
				case Keys.Enter:
					// Onetime suppress of enter for compability with grid views that do not have user enter feature.
					e.Handled = true;
					break;
				case Keys.Add | Keys.Control:
					_dataGridView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
					e.Handled = true;
					break;
			}

			switch (e.KeyValue)
			{
				case (int) Keys.ShiftKey:
				{
					_shiftKeyPressed = true;
					break;
				}
				case (int) Keys.ControlKey:
				{
					_ctrlKeyPressed = true;
					break;
				}
			}
			
			GridViewGroupHeaderStyle groupStyle = null;
			if (gRow != null)
			{
				groupStyle = _groupHeaderStyles.GetComputedStyleForGroup(this, gRow);
			}
			
			// On a non-summary group row: Space toggles, Right or Add expands, Left or Subtract
			// collapses, Multiply expands nested groups and Shift+Multiply collapses them.
			// Navigation keys here are not recorded for span skipping.
			if (gRow != null && groupStyle.HeaderType != GroupHeaderType.SummaryData)
			{
				switch (e.KeyData)
				{
					case Keys.Space:
						gRow.Collapsed = !gRow.Collapsed;
						e.Handled = true;
						isNavigatingKey = true;
						break;
					case Keys.Right:
					case Keys.Add:
						gRow.Collapsed = false;
						e.Handled = true;
						isNavigatingKey = true;
						break;
					case Keys.Left:
					case Keys.Subtract:
						gRow.Collapsed = true;
						e.Handled = true;
						isNavigatingKey = true;
						break;

					case Keys.Multiply:
						CollapseGroupRecursively(gRow, false);
						e.Handled = true;
						isNavigatingKey = true;
						break;

					case Keys.Shift | Keys.Multiply:
						CollapseGroupRecursively(gRow, true);
						e.Handled = true;
						isNavigatingKey = true;
						break;
					case Keys.Tab:
					case Keys.Up:
					case Keys.Down:
					case Keys.Shift | Keys.Tab:
						isNavigatingKey = true;
						break;
				}
			}
			else
			{
				// On the expand/collapse column of other rows, Space, Add and Subtract toggle,
				// expand and collapse the item.
				if(CurrentColumn != null && CurrentColumn == _expandCollapseColumn) 
				{
					IGridItem gItm = _viewModel.DisplayList[_dataGridView.CurrentRow.Index];

					switch (e.KeyData)
					{
						case Keys.Space:
							gItm.Collapsed = !gItm.Collapsed;
							e.Handled = true;
							break;
						case Keys.Add:
							gItm.Collapsed = false;
							e.Handled = true;
							break;
						case Keys.Subtract:
							gItm.Collapsed = true;
							e.Handled = true;
							break;
					}
				}
				
	            	
				if (e.KeyValue == (int) Keys.ControlKey)
				{
					EnableReorderMode(true);
				}
					
				// Ctrl+arrows are left to the inner grid; this only notes that a reorder happened
				// when the matching ordering is allowed.
				switch (e.KeyData)
				{
					case Keys.Control | Keys.Up:
					case Keys.Control | Keys.Down:	
						if(AllowUserToOrderRows)
						{
							_userHasReorderedRowsOrCols = true;
						}
						break;
					case Keys.Control | Keys.Left:
					case Keys.Control | Keys.Right:
						if(AllowUserToOrderColumns) 
						{
							_userHasReorderedRowsOrCols = true;
						}
					break;
				}

				switch (e.KeyData)
				{
					case Keys.Tab:
					case Keys.Left:
					case Keys.Up:
					case Keys.Right:
					case Keys.Down:
					case Keys.Shift | Keys.Tab:
						_navigationKeyCurrentlyDown = e.KeyData;
						isNavigatingKey = true;
						break;
				}
			}

			if (isNavigatingKey)
			{
				_dataGridView.SetFocusCuesVisible();
			}
			
			// Tab is consumed by the inner grid, so each parent in turn is asked to select the
			// next control while the inner grid stays active; once focus has left, the key is
			// marked handled so the grid does not move its own current cell too.
			if (e.KeyData == Keys.Tab || e.KeyData == (Keys.Shift | Keys.Tab))
			{
			    // The DataGridView consumes tab key events without passing them to the parent form,
			    // so tab navigation is forwarded to the enclosing controls here.
			    
			    Control parent = Parent;
			    Control currentControl = this;
			    while(parent != null && this.ActiveControl == _dataGridView)
			    {
			        bool fwd = !((e.KeyData & Keys.Shift) == Keys.Shift);
			        parent.SelectNextControl(currentControl, fwd, true, true, true);
			        parent = parent.Parent;
			        currentControl = currentControl.Parent;
			    }

			    if(this.ActiveControl != _dataGridView)
			    {
			        e.Handled = true;
			    }
			}
		}
		
		/// <summary>
		/// Sets the group and every nested group to the same state while display list rebuilding
		/// and raised events are suspended, so the walk does not rebuild rows group by group.
		/// </summary>
		private void CollapseGroupRecursively(IGridGroupItem group, bool collapse)
		{
		    _viewModel.StateHelper.SuppressDisplayListConstruction(true);
		    _viewModel.StateHelper.SuppressRaisedEvents(true);
			
			group.Collapsed = collapse;
			ViewModelHelper.VisitGroupItem(group, new ViewModelHelper.Collapser(collapse));
			
			_viewModel.StateHelper.SuppressDisplayListConstruction(false);
			_viewModel.StateHelper.SuppressRaisedEvents(false);				                            
		}

		protected void DataGridView_MouseMove(Object sender, MouseEventArgs e)
		{
			RollOverRow(e.X, e.Y);
		}

		/// <summary>
		/// The row under the mouse is cleared to -2 and repainted without its rollover look.
		/// </summary>
		private void DataGridView_MouseLeave(Object sender, EventArgs e)
		{
			int oldRowIndex = _mouseOverRowIndex;
			_mouseOverRowIndex = -2;
			InvalidateRow(oldRowIndex);
		}
		
		
	    /// <summary>
	    /// Mouse-down over a check box's content or a combo cell flags editable-cell mode and hides
	    /// focus cues. A non-right press on a fixed header forbids dragging it; on other headers
	    /// ordering follows the user setting after OverrideDoubleBufferTo(false). Presses on cells
	    /// clear the inner selection.
	    /// </summary>
	    private void DataGridView_MouseDown(Object sender, MouseEventArgs e)
	    {
	        GridViewHitTestInfo mouseLocation = HitTest(e.X, e.Y);
			if(mouseLocation.Column !=  null)
			{
				if(mouseLocation.Column is GridViewCheckBoxColumn && mouseLocation.IsInCellContentBounds() || mouseLocation.Column is GridViewComboBoxColumn)
				{
					_isMouseDownOnEditableCell = true;
					HideFocusCues();
				}
			}
			
	        if (mouseLocation.Type == GridViewHitTestType.ColumnHeader)
	        {
	            if (e.Button != MouseButtons.Right)
	            {
		            if(mouseLocation.Column != null && mouseLocation.Column.FixedDisplayIndex != null)
		            {
			       		_dataGridView.AllowUserToOrderColumns = false;
		            }
		            else
		            {
			            _dataGridView.OverrideDoubleBufferTo(false);
                        _dataGridView.AllowUserToOrderColumns = _allowUserToOrderColumns;
	                }
	            }
	        }
	        else if (mouseLocation.Type == GridViewHitTestType.Cell)
	        {
	            _dataGridView.ClearSelection();
	        }

	        RollOverRow(e.X, e.Y);
	    }
		
	    /// <summary>
	    /// Ends editable-cell mode and restores the user's column ordering setting after any
	    /// temporary override.
	    /// </summary>
	    private void DataGridView_MouseUp(Object sender, MouseEventArgs e)
	    {
			_isMouseDownOnEditableCell = false;
			_dataGridView.AllowUserToOrderColumns = _allowUserToOrderColumns;
	    }
        
		/// <summary>
		/// Ctrl plus wheel with zoom enabled raises MouseWheelZoom and marks the wheel turn handled
		/// when the arguments allow it, so the grid need not scroll.
		/// </summary>
		private void DataGridView_MouseWheel(Object sender, MouseEventArgs e)
		{
			// Mouse wheelis also now used to support keyboard zoom, if this is occuring the control should emit a MouseWheelZoom
			if(_ctrlKeyPressed && _mouseWheelZoomEnabled)
			{
				OnMouseWheelZoom(e);

				HandledMouseEventArgs args = e as HandledMouseEventArgs;
				if(args != null)
				{
					args.Handled = true;
				}
			}
		}

		/// <summary>
		/// The menu is reset on every opening. Header hits with a view model may be taken over by a
		/// header subscriber that sets Handled, otherwise get the built-in menu; any other hit is
		/// filled only by ContextMenuNeeded subscribers. An empty or cancelled menu does not open.
		/// </summary>
		private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			e.Cancel = false;
			GridViewHitTestInfo hInfo = HitTest();
			GridViewColumn column = hInfo.Column;

			// The context menu is rebuilt every time it is shown so that customizable items keep their order.
			ContextMenuHelper.ResetContextMenu(ContextMenuStrip);
			
			if (hInfo.Type== GridViewHitTestType.ColumnHeader && hInfo.Column != null && _viewModel != null)
			{
				if (ColumnHeaderContextMenuNeeded != null)
				{
					ContextMenuEventArgs cArgs = new ContextMenuEventArgs(ContextMenuStrip, hInfo);
					OnColumnHeaderContextMenuNeeded(cArgs);
					if (cArgs.Handled)
					{
						e.Cancel = cArgs.Cancel || ContextMenuStrip.Items.Count < 1;
						return;
					}
				}

				BuildColumnHeaderContextMenu(column, ContextMenuStrip);
			}
			else
			{
				ContextMenuEventArgs cArgs = new ContextMenuEventArgs(ContextMenuStrip, hInfo);
				OnContextMenuNeeded(cArgs);
				e.Cancel = cArgs.Cancel || ContextMenuStrip.Items.Count < 1;
			}

			
			
		}

		/// <summary>
		/// Appends the sort items, then the grouping and column items; both builders return true.
		/// </summary>
		public bool BuildColumnHeaderContextMenu(GridViewColumn column, ContextMenuStrip contextMenu)
		{
			bool retVal = true;

			retVal &= BuildColumnHeaderContextMenuSortClause(column, contextMenu);
			retVal &= BuildColumnHeaderContextMenuMainClause(column, contextMenu);

			return retVal;
		}


		/// <summary>
		/// Adds sort entries for a header. Ascending and descending appear unless the mode is
		/// ProgrammaticNoGlyph, and are disabled for fixed columns or the order already in use. A
		/// manual-order entry appears when rows may be ordered; it is enabled only while any sort
		/// is active and checked when none is.
		/// </summary>
		public bool BuildColumnHeaderContextMenuSortClause(GridViewColumn column, ContextMenuStrip contextMenu)
		{
			bool sortEnabled = false;
			SortOrder currentOrder = SortOrder.None;

			if (_viewModel.SortDescriptions != null)
			{
				sortEnabled = _viewModel.SortDescriptions.Count > 0;

				GridSortDescription sortDescription = _viewModel.SortDescriptions.GetSortDescriptionForProperty(column.DataPropertyName);
				if (sortDescription != null)
				{
					currentOrder = sortDescription.SortOrder;
				}
			}

			bool isNotExpandCollapse = !(column is GridViewExpandCollapseColumn) && !(column is GridViewPaddingColumn);

			bool supportsManualOrder = !(column.SortMode == GridViewColumnSortMode.ProgrammaticNoGlyph);

			// Support sorting only where its supported, is not expand collapse or padding.
			bool canSort = isNotExpandCollapse && supportsManualOrder;

			// Only allow ascending if its ascending support and its not already ascending
			bool canSortAsc = canSort && currentOrder != SortOrder.Ascending;

			// Only allow descending if its descending support and its not already descending
			bool canSortDesc = canSort && currentOrder != SortOrder.Descending;
			
			bool canSortManual = AllowUserToOrderRows && supportsManualOrder;
			
			bool canSortManualWhenSorted = canSortManual && sortEnabled;

			// The click handlers read the column back from the menu's Tag.
			contextMenu.Tag = column;

			ToolStripMenuItem asc = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSortAscending, null, ContextMenuSortAsc_OnClick);
			asc.Visible = supportsManualOrder;
			asc.Enabled = canSortAsc;
			asc.Checked = currentOrder == SortOrder.Ascending;

			ToolStripMenuItem dsc = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSortDescending, null, ContextMenuSortDesc_OnClick);
			dsc.Visible = supportsManualOrder;
			dsc.Enabled = canSortDesc;
			dsc.Checked = currentOrder == SortOrder.Descending;

			if (supportsManualOrder)
			{
				contextMenu.Items.AddRange(new ToolStripItem[] { asc, dsc });
			}

			if (canSortManual)
			{
				if (supportsManualOrder)
				{
					contextMenu.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator() });
				}

				ToolStripMenuItem unsort = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuManualSortOrder, null, ContextMenuSortManual_OnClick);
				unsort.Visible = canSortManual;
				unsort.Enabled = canSortManualWhenSorted;
				unsort.Checked = !sortEnabled;

				contextMenu.Items.AddRange(new ToolStripItem[] { unsort });
			}

			return true;
		}

		/// <summary>
		/// Adds grouping and column entries. Grouping state is read from the column's associated
		/// grouping column when it has one. Group-by shows for ungrouped columns and
		/// remove-grouping for grouped ones, both enabled only for user columns shown in the group
		/// selector or having an associated grouping column.
		/// </summary>
		public bool BuildColumnHeaderContextMenuMainClause(GridViewColumn column, ContextMenuStrip contextMenu)
		{
			bool columnIsGrouped = false;

			GridViewColumn firstClassGroupingColumn = column;

			if (column.AssociatedGroupingColumn != null)
			{
				firstClassGroupingColumn = column.AssociatedGroupingColumn;
			}

			if (_viewModel.GroupDescriptions != null)
			{
				GridGroupDescription groupingDescription = _viewModel.GroupDescriptions.GetGroupDescriptionByPropertyName(firstClassGroupingColumn.DataPropertyName);
				columnIsGrouped = (groupingDescription != null);
			}

			bool isNotExpandCollapse = !(column is GridViewExpandCollapseColumn) && !(column is GridViewPaddingColumn);
			bool supportsShowHide = !columnIsGrouped;
			bool supportsGrouping = columnIsGrouped;

			bool canGroup = isNotExpandCollapse && (column.AppearsInGroupSelector || column.AssociatedGroupingColumn != null);

			contextMenu.Tag = column;

			ToolStripMenuItem groupBy = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuGroupBy, null, ContextMenuGroupBy_OnClick);
			groupBy.Visible = !columnIsGrouped;
			groupBy.Enabled = canGroup;

			ToolStripMenuItem removeGroup = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuRemoveGrouping, null, ContextMenuRemoveGroup_OnClick);
			removeGroup.Visible = columnIsGrouped;
			removeGroup.Enabled = canGroup;

			ToolStripMenuItem columnChooser = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ColumnAndGroupSelectorTitle + "...", null, ContextMenuChooseColumns_OnClick);

			ToolStripMenuItem columns = BuildColumnHeadingColumnsSubMenu(column);

			// A separator is added only when sort items already exist.
			if (contextMenu.Items.Count > 0)
			{
				contextMenu.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator() });
			}

			contextMenu.Items.AddRange(new ToolStripItem[] { groupBy, removeGroup, new ToolStripSeparator(), columnChooser, columns });

			return true;
		}

		/// <summary>
		/// Builds the Columns submenu: a hide entry for this column when it appears in the
		/// selector, then every selector column in display-text order, checked when visible.
		/// </summary>
		public ToolStripMenuItem BuildColumnHeadingColumnsSubMenu(GridViewColumn column)
		{
			ToolStripMenuItem columns = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuColumns);

			string hideText = ClientStation.Strings.ContextMenuHideThisColumn;
			if (!String.IsNullOrEmpty(column.DisplayTextForColumnSelector))
			{
				hideText = String.Format(ClientStation.Strings.ContextMenuHideColumn1, column.DisplayTextForColumnSelector);
			}

			if (column.AppearsInColumnSelector)
			{
				ToolStripMenuItem hideIt = new ToolStripMenuItem_WithClickCleanup(hideText, null, ContextMenuToggleColumnVisibility_OnClick);
				hideIt.Enabled = column.AppearsInColumnSelector && !column.AlwaysCheckedInColumnSelector;
				hideIt.Tag = column;

				columns.DropDown.Items.AddRange(new ToolStripItem[] { hideIt, new ToolStripSeparator() });
			}

			// Build up a sorted list of items in the columns collection
			foreach (GridViewColumn setup in this.Columns.OrderedByDisplayText)
			{
				if (setup.AppearsInColumnSelector)
				{
					Boolean dynamicVis = false;
					// Enabled unless the field has a dynamic visibility entry of false: no entry
					// gives true, true gives true, false gives false.
					bool enabled = (!_dynamicFieldVisibility.TryGetValue(setup.Name, out dynamicVis) | dynamicVis);

					String displayText = String.IsNullOrEmpty(setup.DisplayTextForColumnSelector) ? setup.HeaderText : setup.DisplayTextForColumnSelector;
					ToolStripMenuItem item = new ToolStripMenuItem_WithClickCleanup(displayText, null, ContextMenuToggleColumnVisibility_OnClick);
					item.Tag = setup;
					item.Checked = setup.Visible;
					item.Enabled = !setup.AlwaysCheckedInColumnSelector & enabled;
					columns.DropDown.Items.Add(item);
				}
			}

			return columns;
		}

		private void ContextMenuSortAsc_OnClick(object sender, EventArgs e)
		{
			ContextMenuSortHandler(sender, SortOrder.Ascending);
		}

		private void ContextMenuSortDesc_OnClick(object sender, EventArgs e)
		{
			ContextMenuSortHandler(sender, SortOrder.Descending);
		}

		/// <summary>
		/// Sorts by the menu's column. With Shift and an existing sort, the column's description is
		/// updated or appended; otherwise the sort becomes this column alone.
		/// </summary>
		private void ContextMenuSortHandler(object sender, SortOrder newOrder)
		{
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
			if (menuItem != null && menuItem.Owner != null)
			{
				GridViewColumn column = menuItem.Owner.Tag as GridViewColumn;

				if (column != null && _viewModel != null)
				{
					if (_shiftKeyPressed && _viewModel.SortDescriptions != null && _viewModel.SortDescriptions.Count > 0)
					{
						// Preserve the existing sort choices when shift is held.
						GridSortDescriptions sortDescriptions = _viewModel.SortDescriptions;
						GridSortDescription sortDescription = sortDescriptions.GetSortDescriptionForProperty(column.DataPropertyName);

						if (sortDescription != null)
						{
							sortDescription.SortOrder = newOrder;
						}
						else
						{
							sortDescriptions.Add(new GridSortDescription(column.DataPropertyName, newOrder));
						}

						_viewModel.ApplySorts(sortDescriptions);
					}
					else
					{
						_viewModel.ApplySorts(new GridSortDescriptions { new GridSortDescription { PropertyName = column.DataPropertyName, SortOrder = newOrder } });
					}
				}
			}
		}

		/// <summary>
		/// Clears all sorting, returning rows to their manual order.
		/// </summary>
		private void ContextMenuSortManual_OnClick(object sender, EventArgs e)
		{
			{
				if (_viewModel != null)
				{
					_viewModel.ApplySorts(null);
				}
			}
		}

		/// <summary>
		/// Groups by the column's first-class grouping column using its initial sort order. With
		/// Shift the existing descriptions are extended in place, otherwise a new list replaces
		/// them; a property already grouped is not added twice.
		/// </summary>
		private void ContextMenuGroupBy_OnClick(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
			if (menuItem != null && menuItem.Owner != null)
			{
				GridViewColumn column = menuItem.Owner.Tag as GridViewColumn;

				if (column != null && _viewModel != null)
				{
					GridViewColumn firstClassGroupingColumn = column;

					if (column.AssociatedGroupingColumn != null)
					{
						firstClassGroupingColumn = column.AssociatedGroupingColumn;
					}

					GridGroupDescriptions groupDescriptions = _viewModel.GroupDescriptions;

					if (groupDescriptions == null || !_shiftKeyPressed)
					{
						groupDescriptions = new GridGroupDescriptions();
					}

					if (!groupDescriptions.IsGroupingByPropertyName(firstClassGroupingColumn.DataPropertyName))
					{
						groupDescriptions.Add(new GridGroupDescription(firstClassGroupingColumn.DataPropertyName, firstClassGroupingColumn.InitialSortOrder));
					}

					_viewModel.ApplyGroups(groupDescriptions);
				}
			}
		}

		/// <summary>
		/// Removes the grouping description in place and reapplies the rest; the item is only shown
		/// for grouped columns, so descriptions exist.
		/// </summary>
		private void ContextMenuRemoveGroup_OnClick(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
			if (menuItem != null && menuItem.Owner != null)
			{
				GridViewColumn column = menuItem.Owner.Tag as GridViewColumn;

				if (column != null && _viewModel != null)
				{
					GridViewColumn firstClassGroupingColumn = column;

					if (column.AssociatedGroupingColumn != null)
					{
						firstClassGroupingColumn = column.AssociatedGroupingColumn;
					}

					GridGroupDescriptions groupDescriptions = _viewModel.GroupDescriptions;
					GridGroupDescription groupDescription = groupDescriptions.GetGroupDescriptionByPropertyName(firstClassGroupingColumn.DataPropertyName);
					if (groupDescription != null)
					{
						groupDescriptions.Remove(groupDescription);
					}

					_viewModel.ApplyGroups(groupDescriptions);
				}
			}
		}

		private void ContextMenuChooseColumns_OnClick(object sender, EventArgs e)
		{
			OnColumnAndGroupSelectorNeeded();
		}

		/// <summary>
		/// The user's preference is recorded before the column is flipped, so dynamic availability
		/// changes can respect it later.
		/// </summary>
		private void ContextMenuToggleColumnVisibility_OnClick(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
			if (menuItem != null)
			{
				GridViewColumn column = menuItem.Tag as GridViewColumn;

				if (column != null)
				{
					column.UserPrefferedVisibility = !column.Visible;
					column.Visible = !column.Visible;
				}
			}
		}

		
        /// <summary>
        /// Header text for a group. A column formatter for the group's property wins, and a null
        /// result gives null. Without one, the value's text is used, and a null or empty text falls
        /// back to the description's DisplayValueIfNull.
        /// </summary>
        public String GetTextForGroupHeader(IGridGroupItem groupItem, GridViewGroupHeaderStyle style)
        {
			IGridItemPropertyFormatter propertyFormatter = GetFormatterForProperty(groupItem.GroupInstanceValue.GroupDescription.PropertyName);

	        object value = groupItem.GroupInstanceValue.Value;
			if (propertyFormatter != null)
			{
				object result = propertyFormatter.FormatValue(value, null);
				if (result != null)
				{
					return result.ToString();
				}
			}
			else
			{
				String text = null;
				if (value != null)
				{
					text = value.ToString();
				}

				if (String.IsNullOrEmpty(text))
				{
					return groupItem.GroupInstanceValue.GroupDescription.DisplayValueIfNull;
				}

				return text;
			}
			return null;
        }
        
		/// <summary>
		/// A column image source for the group's property wins; otherwise the group style's image,
		/// which may be null.
		/// </summary>
		public Image GetImageForGroupHeader(IGridGroupItem groupItem, GridViewGroupHeaderStyle style)
		{
			IGridItemImageSource imageSource = GetImageSourceForProperty(groupItem.GroupInstanceValue.GroupDescription.PropertyName);

			object value = groupItem.GroupInstanceValue.Value;

			if (imageSource != null)
			{
				return imageSource.ProvideImage(value, null, GridViewButtonColumn.ButtonCellState.None);
			}
				
			if (style.Image != null)
			{
				return style.Image;
			}

			return null;
		}
		
		/// <summary>
		/// A column tooltip formatter for the group's property wins; otherwise the style's tooltip
		/// text.
		/// </summary>
		public String GetToolTipTextForGroupHeader(IGridGroupItem groupItem, GridViewGroupHeaderStyle style)
		{
			IGridItemPropertyFormatter propertiesFormatter = GetTooltipTextFormatterForProperty(groupItem.GroupInstanceValue.GroupDescription.PropertyName);

			object value = groupItem.GroupInstanceValue.Value;

			if (propertiesFormatter != null)
			{
				object result = propertiesFormatter.FormatValue(value, null);
				if (result != null)
				{
					return result.ToString();
				}
			}
			else if(style.TooltipText != null)
			{
			    return style.TooltipText;
			}
			return null;
		}
		
        /// <summary>
        /// These three lookups use the first user column bound to the property and give null when
        /// none is.
        /// </summary>
        protected IGridItemPropertyFormatter GetFormatterForProperty(string dataPropertyName)
        {
            GridViewColumn column = _columns.GetByDataPropertyName(dataPropertyName);
            if (column != null)
            {
                return column.Formatter;
            }

            return null;
        }
        
        protected IGridItemPropertyFormatter GetTooltipTextFormatterForProperty(string dataPropertyName)
        {
            GridViewColumn column = _columns.GetByDataPropertyName(dataPropertyName);
            if (column != null)
            {
                return column.TooltipTextFormatter;
            }

            return null;
        }
        
        protected IGridItemImageSource GetImageSourceForProperty(string dataPropertyName)
        {
            GridViewColumn column = _columns.GetByDataPropertyName(dataPropertyName);
            if (column != null)
            {
                return column.ImageSource;
            }

            return null;
        }
        		
		/// <summary>
		/// Columns without a data property are skipped, and nothing happens before a view model is
		/// attached.
		/// </summary>
		internal void RegisterPropertyConfigWithViewModel(GridViewColumn column)
		{
		    if (_viewModel != null && (!String.IsNullOrEmpty(column.DataPropertyName)))
		    {
		        _viewModel.RegisterPropertyConfig(column.DataPropertyName, column.PropertyConfig);
		    }
		}
		
		
		/// <summary>
		/// Registers every user column; called whenever a view model is attached.
		/// </summary>
		internal void RegisterPropertyConfigWithViewModel()
		{
		    foreach(GridViewColumn column in Columns)
		    {
		        RegisterPropertyConfigWithViewModel(column);
		    }
		}				
		
		

		#region ISupportInitialise Implementation

		/// <summary>
		/// ISupportInitialize members have nothing to do; the designer may still call them around
		/// initialisation.
		/// </summary>
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
		#endregion
		
		#region Misc
		/// <summary>
		/// Declared without override, so it hides Control.Invalidate(): only calls made through a
		/// GridView reference also repaint the inner grid.
		/// </summary>
		public void Invalidate()
		{
		    _dataGridView.Invalidate();
		    base.Invalidate();
		}
		
		/// <summary>
		/// No-op unless custom row heights are configured; out-of-range rows are ignored, and
		/// updateToEnd re-queries every row from rowIndex on.
		/// </summary>
		private void UpdateRowHeightInfo(int rowIndex, bool updateToEnd)
		{
		    if(_customRowHeightsConfigured)
		    {
		        if(rowIndex < 0 || rowIndex >= _dataGridView.Rows.Count)
		        {
		            return;
		        }
		        
		        _dataGridView.UpdateRowHeightInfo(rowIndex, updateToEnd);
		    }
		}
		
		/// <summary>
		/// Indices outside the rows, such as the -2 sentinel, are ignored; the rectangle is widened
		/// one pixel to the left so the row's left edge repaints.
		/// </summary>
		public void InvalidateRow(int rowIndex)
		{
		    if (rowIndex >= 0 && rowIndex < _dataGridView.Rows.Count)
            {
                Rectangle rowRect = _dataGridView.GetRowDisplayRectangle(rowIndex, false);
                
                rowRect.X--;
                rowRect.Width++;
                _dataGridView.Invalidate(rowRect);
            }
		}
        
		/// <summary>
		/// Repaints count rows starting at rowIndex; rows out of range are skipped one by one.
		/// </summary>
		public void InvalidateRows(int rowIndex, int count)
		{
			int currentIndex = rowIndex;
			for (int i = 0; i < count; i++)
			{
				InvalidateRow(currentIndex++);
			}
		}

		/// <summary>
		/// Invalidates a full grid column on client
		/// </summary>
		/// <param name="columnName"></param>
		public void InvalidateColumn(String columnName)
		{
			bool checkForSpan = false;
			foreach(DataGridViewColumn dgvCol in _dataGridView.Columns)
			{
				GridViewColumn column = dgvCol.Tag as GridViewColumn;
				if(column.ParentColumn != null)
				{
					column = column.ParentColumn;
				}
			    if(dgvCol.Name == columnName)
			    {
			    	_dataGridView.InvalidateColumn(column.DataGridViewColumn.Index);
			    	if(!column.MaySpan)
			    	{
			    		break;
			    	}
			    	checkForSpan = true;
			    }
			    else if(column.Visible && checkForSpan)
			    {
    				if(!column.MayBeSpannedOver)
    				{
    					break;
    				}
			    	_dataGridView.InvalidateColumn(column.DataGridViewColumn.Index);
			    }
			}
		}
		
		/// <summary>
		/// Rows outside the current row count are ignored.
		/// </summary>
		public void InvalidateCell(int columnIndex, int rowIndex)
		{
			if (rowIndex > -1 && rowIndex < _dataGridView.RowCount)
			{
				_dataGridView.InvalidateCell(columnIndex, rowIndex);
			}
		}

		/// <summary>
		/// Repaints the named cell, mapped to its parent column, and every following visible cell
		/// its span covers. Example: a span of 3 repaints the cell and the next two visible
		/// columns' cells.
		/// </summary>
		public void InvalidateCell(String columnName, int rowIndex)
		{
		    DataGridViewColumn dgvCol = FindDGVColumnByName(columnName);

			if(dgvCol != null)
			{
				GridViewColumn column = dgvCol.Tag as GridViewColumn;

				if(column.ParentColumn != null)
				{
					column = column.ParentColumn;
				}

				InvalidateCell(column.DataGridViewColumn.Index, rowIndex);
				if (column.MaySpan && _spanProvider != null )
				{
					//need to get the columns skipped over
					int width = 0;
					int span = _spanProvider.GetCellColumnSpan(rowIndex, column.DataGridViewColumn.Index, out width);

					DataGridViewColumn nextcol = column.DataGridViewColumn;
					for (int i = 1; i < span; i++)
					{
						nextcol = _dataGridView.Columns.GetNextColumn(nextcol, DataGridViewElementStates.Visible, DataGridViewElementStates.None);
						if (nextcol == null)
						{
							break;
						}
						InvalidateCell(nextcol.Index, rowIndex);
					}
				}
			}
		}
		
		/// <summary>
		/// Hides the inner grid's focus rectangle.
		/// </summary>
		public void HideFocusCues()
		{
			_dataGridView.SetFocusCuesInvisible();
		}
		
		/// <summary>
		/// Clears the view model's selection too, so the next refresh does not select those rows
		/// again.
		/// </summary>
		public void ClearSelection()
		{
		    if(_viewModel != null)
		    {
		        _viewModel.SelectedLocations = new List<GridLocationKey>();   
		    }
		    _dataGridView.ClearSelection();
		}		
		#endregion
		
		/// <summary>
		/// Selection is read from the view model's items, not the inner grid, unless every cell is
		/// selected. Group items are only selected in that all-selected case.
		/// </summary>
		public bool IsRowSelected(int rowIndex)
		{
			if (rowIndex < 0 || rowIndex >= _viewModel.DisplayList.Count)
			{
				return false;
			}

			if (_dataGridView.AreAllCellsSelected(false))
			{
				return true;
			}

			IGridRowItem gItem = _viewModel.DisplayList[rowIndex] as IGridRowItem;

			if (gItem != null && gItem.IsSelected)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Selection is per row; the column is only range-checked.
		/// </summary>
		public bool IsCellSelected(int rowIndex, int columnIndex)
		{
			if (rowIndex < 0 || rowIndex >= _dataGridView.RowCount)
			{
				return false;
			}

			if (columnIndex < 0 || columnIndex >= _dataGridView.ColumnCount)
			{
				return false;
			}

			return this.IsRowSelected(rowIndex);
		}

		/// <summary>
		/// Coordinates are client coordinates of the inner grid.
		/// </summary>
		public GridViewHitTestInfo HitTest(int x, int y)
		{
			return new GridViewHitTestInfo(this, _dataGridView, new Point(x, y), _dataGridView.HitTest(x, y));
		}
		
		/// <summary>
		/// Intersection of the column's and row's displayed rectangles; empty when either is off
		/// screen.
		/// </summary>
		public Rectangle GetCellBounds(int rowIndex, int columnIndex)
		{
		    Rectangle colBounds = _dataGridView.GetColumnDisplayRectangle(columnIndex, false);
		    return GetCellBounds(rowIndex, colBounds);
		}
		
		public Rectangle GetCellBounds(int rowIndex, Rectangle columnClientRectangle)
		{
			Rectangle rowBounds = _dataGridView.GetRowDisplayRectangle(rowIndex, false);
			
		    Rectangle cellBounds = columnClientRectangle;

		    cellBounds.Intersect(rowBounds);
		    
		    return cellBounds;
		}

		public Rectangle GetColumnBounds(String columnName)
		{
		    DataGridViewColumn dgvCol = FindDGVColumnByName(columnName);
			int index = _dataGridView.Columns.IndexOf(dgvCol);

			return _dataGridView.GetColumnDisplayRectangle(index, false);
		}
		
		
		/// <summary>
		/// Hit test at the current cursor position.
		/// </summary>
		public GridViewHitTestInfo HitTest()
		{
			Point p = System.Windows.Forms.Cursor.Position;
			p = _dataGridView.PointToClient(p);
			
			return new GridViewHitTestInfo(this, _dataGridView, p, _dataGridView.HitTest(p.X, p.Y));
		}
		
		[DefaultValue(null)]
		[Browsable(false)]
	    public IGridItem CurrentGridItem
	    {
		    // Item of the inner grid's current row, or null when there is none.
		    get 
		    {
		    	Point pos = _dataGridView.CurrentCellAddress;
		    	int rowIndex = _dataGridView.CurrentCellAddress.Y;
		        if(rowIndex > -1 && rowIndex < _viewModel.DisplayList.Count)
		        {
		            return _viewModel.DisplayList[rowIndex];
		        }
		        
		        return null;
		    }
	    }
        
		
		[DefaultValue(null)]
		[Browsable(false)]
	    public GridViewColumn CurrentColumn
	    {
		    // Wrapper of the current cell's column; null when there is no current cell.
		    get
		    {
		    	int colIndex = _dataGridView.CurrentCellAddress.X;
				
				return GetColumnByDGVColumnIndex(colIndex);
		    }
	        
	    }

		
		/// <summary>
		/// The flag passed to ExportView is true for HTML and false for CSV.
		/// </summary>
		public ExportView GetExportViewForHTML()
		{
			return new ExportView(this, true);
		}
		
		public ExportView GetExportViewForCSV()
		{
			return new ExportView(this, false);
		}
		
		/// <summary>
		/// Copies the inner grid's clipboard content and keeps it on the clipboard after the
		/// application exits; a null result is logged instead.
		/// </summary>
		public void CopySelectedItemsToClipboard()
        {
        	IDataObject clipBoardContents = _dataGridView.GetClipboardContent();
        	if(clipBoardContents != null)
        	{
	        	Clipboard.SetDataObject(clipBoardContents, true);
        	}
        	else
        	{
        		ClientStation.Log.Error("GridView.CopySelectedItemsToClipboard() - attempt to copy null to clipboard.");
        	}
		}
		
		public IDataObject GetSelectedItemsForClipboard()
		{
            return _dataGridView.GetClipboardContent();
        }
		
		/// <summary>
		/// Builds the selector from this grid's state with the parent's font; Parent must be set.
		/// Closing with OK writes the choices back and flags persisted state.
		/// </summary>
		public ColumnGroupSelectorForm GetColumnAndGroupSelector()
		{
			ColumnGroupSelectorForm form = new ColumnGroupSelectorForm();
			form.Font = Parent.Font; // EDGE CASE CUSTOMISATION!
			
			form.ConfigureFromGridView(this);
			form.FormClosed += ColumnGroupSelector_FormClosed;
			
			return form;
		}
		
		private void ColumnGroupSelector_FormClosed(Object sender, FormClosedEventArgs e)
		{
			ColumnGroupSelectorForm form = sender as ColumnGroupSelectorForm;
			if(form.DialogResult == DialogResult.OK)
			{
				form.ConfigureToGridView(this);
				OnPersistenceStateChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Applies saved state, then stores each dynamically controlled field's saved visibility as
		/// the column's user preference, which UpdateDynamicColumnVisibility combines with
		/// availability.
		/// </summary>
		public void SetState(GridViewState state)
		{
			if (state != null)
			{
				state.ToGridView(this);

				foreach (String field in this.DynamicFieldVisibility.Keys)
				{
					GridViewColumnDefinition colState = state.ColumnDefinitions.Find(i => i.Name == field);
					GridViewColumn column = Columns.GetByDataPropertyName(field);
					
					if (colState != null && column != null)
					{
					    column.UserPrefferedVisibility = colState.Visible;
					}
				}
			}
		}

		/// <summary>
		/// For dynamically controlled fields the saved Visible is the user's preference, not the
		/// current visibility: a wanted column hidden because its field is unavailable is saved as
		/// visible.
		/// </summary>
		public GridViewState GetState()
		{
			GridViewState state = GridViewState.FromGridView(this);

			foreach (String field in DynamicFieldVisibility.Keys)
			{
				GridViewColumnDefinition colState = state.ColumnDefinitions.Find(i => i.Name == field);
				if (colState != null)
				{
					Boolean userVisible = this.HasUserSetColumnAsVisible(field);
				
					colState.Visible = userVisible;
				}
			}

			return state;
		}
		private IGridItemEmptyColumnProvider _emptyPropertyProvider;

		[DefaultValue(null)]
		[Browsable(false)]
		public IGridItemEmptyColumnProvider EmptyPropertyProvider
		{
			get { return _emptyPropertyProvider; }
			set
			{
				_emptyPropertyProvider = value;
				_spanProvider = value == null ? null : new GridItemEmptyPropertyProviderAdapter(this);
			}
		}
		

		[DefaultValue(false)]
		public bool IsSpanningEnabled
		{
			get { return _spanProvider != null; }
		}

		[DefaultValue(false)]
		[Browsable(false)]
		public bool IsDragFromGridInProgress
		{
			get { return _reorderingAndDraggingHelper.IsDraggingGridData(); }
		}

		/// <summary>
		/// Counts partly displayed rows too.
		/// </summary>
		[Browsable(false)]
		public int DisplayedRowCount
		{
			get
			{
				return _dataGridView.DisplayedRowCount(true);
			}
		}

		[DefaultValue(null)]
		[Browsable(false)]
		protected internal IViewSpanProvider ColSpanProvider
		{
			get { return _spanProvider; }
		}

		/// <summary>
		/// Unknown fields are ignored. Unavailable columns are hidden and labelled in the selector
		/// with their header text plus the unavailable suffix; available ones get their normal
		/// label back.
		/// </summary>
		public void SetDynamicColumnVisibility(String field, bool visible)
		{
			GridViewColumn column = this.Columns.GetByDataPropertyName(field);
			if(column != null)
			{
				_dynamicFieldVisibility[field] = visible;
				UpdateDynamicColumnVisibility(field);
			
	   			if (visible)
	   			{
	   				column.DisplayTextForColumnSelector = null;
	   			}
	   			else
	   			{
					column.DisplayTextForColumnSelector = column.HeaderText + " " + ClientStation.Strings.ColumnUnavailable;
	   			}
			}
		}
		
		/// <summary>
		/// A column is visible only while its field is available and the user has not hidden it;
		/// the change is not reported as persisted state. The field must already be in the
		/// dictionary.
		/// </summary>
		public void UpdateDynamicColumnVisibility(String field)
		{
			try
			{
				_suppressPersistenceStateChanged = true;
			    GridViewColumn column = this.Columns.GetByDataPropertyName(field);
			    column.Visible = _dynamicFieldVisibility[field] && HasUserSetColumnAsVisible(field);
			}
			finally
			{
				_suppressPersistenceStateChanged = false;
			}
		}
		
		/// <summary>
		/// No recorded preference counts as visible.
		/// </summary>
		public bool HasUserSetColumnAsVisible(String field)
		{
			GridViewColumn column = this.Columns.GetByDataPropertyName(field);
		
			return (column.UserPrefferedVisibility == null || true == column.UserPrefferedVisibility);
		}
		
		private bool _suppressPersistenceStateChanged = false;
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Designer layout: the label starts with placeholder text that UpdateEmptyGridLabel
		/// replaces, and the 148-pixel inner grid sits at (1,1) in the 150-pixel control, anchored
		/// on all sides, so the ControlDark background shows as a one-pixel border.
		/// </summary>
		private void InitializeComponent()
		{
			_emptyGridLabel = new Label();
			((ISupportInitialize)_dataGridView).BeginInit();
			this.SuspendLayout();
			// 
			// _emptyGridLabel
			// 
			_emptyGridLabel.AutoSize = true;
			_emptyGridLabel.Location = new Point(18, 18);
			_emptyGridLabel.Name = "_emptyGridLabel";
			_emptyGridLabel.Size = new Size(147, 17);
			_emptyGridLabel.TabIndex = 1;
			_emptyGridLabel.Text = "[Empty Grid Message]";
			// 
			// _dataGridView
			// 
			_dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_dataGridView.BackgroundColor = Color.White;
			_dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			_dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			_dataGridView.Location = new Point(1, 1);
			_dataGridView.Name = "_dataGridView";
			_dataGridView.Size = new Size(148, 148);
			_dataGridView.TabIndex = 0;
			// 
			// GridView
			// 
			this.Size = new Size(150, 150);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = SystemColors.ControlDark;
			this.Controls.Add(_emptyGridLabel);
			this.Controls.Add(_dataGridView);
			this.Name = "GridView";
			((ISupportInitialize)_dataGridView).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

        /// <summary>
        /// Returns how many columns a cell's content covers, 1 meaning none, and outputs the width
        /// of the columns covered beyond the first.
        /// </summary>
        protected internal interface IViewSpanProvider
        {
            int GetCellColumnSpan(int rowIndex, int columnIndex, out int width);
        }

		/// <summary>
		/// Span provider built on EmptyPropertyProvider: content may run into following columns
		/// that are empty for that item.
		/// </summary>
		protected internal class GridItemEmptyPropertyProviderAdapter : IViewSpanProvider
		{
			GridView _gridView;

			internal GridItemEmptyPropertyProviderAdapter(GridView gridView)
			{
				_gridView = gridView;
			}
            
            /// <summary>
            /// Returns 1 for header rows, columns that may not span, columns without a property, or
            /// when the cell itself is empty. Otherwise each following visible, spannable, empty
            /// column adds its width. Example: A with content, B empty 60, C empty 40, D filled
            /// gives span 3 and width 100; reaching the last column ends the count too.
            /// </summary>
            public int GetCellColumnSpan(int rowIndex, int columnIndex, out int width)
            {
                width = 0;

                if(rowIndex < 0 || columnIndex < 0)
		        {
		            return 1;
		        }
		        
                DataGridViewColumn dgvcol = _gridView.DataGridView.Columns[columnIndex];
                
                IGridItemEmptyColumnProvider colProv = _gridView.EmptyPropertyProvider;
                GridViewColumn colProvider = dgvcol.Tag as GridViewColumn;

                if (!colProvider.MaySpan)
                {
                    return 1;
                }

                IGridItem item = _gridView.ViewModel.DisplayList[rowIndex];
                if(item == null)
                {
                    return 1;
                }

                if(String.IsNullOrEmpty(dgvcol.DataPropertyName))
                {
                    return 1;
                }

                if (colProv.IsColumnEmpty(item, colProvider))
                {
                    return 1;
                }
		        
		        // Measure how many consecutive empty columns there are following this one
                int colSpan = 0;
                bool empty = false;

                bool maySpanNextColumn = false;
                do
                {
                    colSpan++;
                    dgvcol = _gridView.DataGridView.Columns.GetNextColumn(dgvcol, DataGridViewElementStates.Visible, DataGridViewElementStates.None);
                    
                    if(dgvcol != null)
                    {
                        colProvider = dgvcol.Tag as GridViewColumn;
                      
                        maySpanNextColumn = (colProvider != null && colProvider.MayBeSpannedOver);
                  
                        if (!maySpanNextColumn)
                        {
                            break;
                        }
                        
                        empty = dgvcol != null && colProv.IsColumnEmpty(item, colProvider);
                        if (empty)
                        {
                            width = width + colProvider.Width;
                        }
                    }
                } while (dgvcol != null && maySpanNextColumn && empty);

                return colSpan;
            }
		}

	}
}
