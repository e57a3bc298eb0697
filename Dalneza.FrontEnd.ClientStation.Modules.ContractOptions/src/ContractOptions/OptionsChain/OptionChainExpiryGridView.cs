/*
 * Displays an option chain grouped by expiry, with call columns to the left of a central Strike
 * column and put columns to its right. Initialize sets up the grid's behaviour, event handlers and
 * the bold font. SetViewModel then binds the view models, attaches the windowing helpers and
 * builds the columns; it runs after _viewModel is set because the Bid and Ask button columns
 * capture it. A column reorder is checked against the call–strike–put layout and, if it breaks
 * that layout, rolled back on the next mouse or key release to the order saved at the start of the
 * move. Cell styling, Bid/Ask buttons that open a trade ticket, and row drag-and-drop all pick the
 * call or put side of a row from the column involved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.Windowed;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain
{
    /// <summary>
    /// OptionsChainExpiryGridView is a GridViewUserControl that displays an expiry view of an option chain
    /// </summary>
    public class OptionChainExpiryGridView : GridViewUserControl
    {
        /// <summary>
        /// Snapshot of every column's DisplayIndex, filled by SaveColumnOrder when a move may start
        /// and replayed by GridView_ColumnDisplayIndexChanged to undo a layout that breaks the
        /// call–strike–put order.
        /// </summary>
        private readonly Dictionary<GridViewColumn, int> _displayIndices = new Dictionary<GridViewColumn, int>();
        private OptionChainViewModel _viewModel;
        private Font _boldFont;
        private WindowedGridViewInteractionHandler _windowedGridViewInteractionHandler;
        private WindowedGroupScrollIndicator _windowedGroupScrollIndicator;
        /// <summary>
        /// True while this class assigns DisplayIndex values itself, so the DisplayIndexChanged
        /// events raised by those assignments are not validated again and cannot start a second
        /// restore.
        /// </summary>
        private bool _isResetingColumnIndices;
        /// <summary>
        /// Created in Initialize; PriceCol_ButtonClicked uses it to turn the base trade dialog name
        /// into the module name that is launched.
        /// </summary>
        private TradeTicketModuleSelector _moduleSelector;

        /// <summary>
        /// Columns made visible by CreateColumns; every other column starts hidden. Strike is
        /// listed here so it shows, and because it is left out of the column selector this list is
        /// the only place that sets its visibility.
        /// </summary>
        public static readonly List<OptionChainExpiryGridColumn> DefaultColumns = new List<OptionChainExpiryGridColumn>
        {
            OptionChainExpiryGridColumn.CallBid,
            OptionChainExpiryGridColumn.CallAsk,
            OptionChainExpiryGridColumn.CallAskSize,
            OptionChainExpiryGridColumn.CallBidSize,
            OptionChainExpiryGridColumn.CallLast,
            OptionChainExpiryGridColumn.CallVol,
            OptionChainExpiryGridColumn.CallOpenInt,
            OptionChainExpiryGridColumn.PutBid,
            OptionChainExpiryGridColumn.PutAsk,
            OptionChainExpiryGridColumn.PutLast,
            OptionChainExpiryGridColumn.PutAskSize,
            OptionChainExpiryGridColumn.PutBidSize,
            OptionChainExpiryGridColumn.PutVol,
            OptionChainExpiryGridColumn.PutOpenInt,
            OptionChainExpiryGridColumn.Strike
        };

        /// <summary>
        /// Sets up grid behaviour and events only. Columns are built later, in SetViewModel, so the
        /// bold font and the module selector created here exist before any cell is styled or any
        /// button is clicked.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // An empty colour sets no separate shade for alternating rows.
            GridView.AlternatingRowsDefaultCellStyle.BackColor = Color.Empty;
            // Users may drag columns, so GridView_ColumnDisplayIndexChanged has to check each move
            // against the call–strike–put layout.
            GridView.AllowUserToOrderColumns = true;

            // Rows cannot be reordered, so dragging a row starts an instrument drag-and-drop
            // through GridView_RowDragged instead.
            GridView.RowDragged += GridView_RowDragged;
            GridView.ColumnHeaderContextMenuNeeded += GridView_ColumnHeaderContextMenuNeeded;

            // The first group level holds one header row per expiry, drawn by the custom renderer
            // instead of the default header.
            GridView.GroupHeaderStyles[0].HeaderType = GroupHeaderType.Custom;
            GridView.GroupHeaderStyles[0].HeaderRowRenderer = new OptionChainExpiryGridRowRenderer();

            GridView.SelectionMode = GridViewSelectionMode.FullRowSelect;
            // Column resized
            GridView.ColumnWidthChanged += GridView_ColumnWidthChanged;

            GridView.AllowDrop = true;
            GridView.AllowUserToOrderRows = false;

            // Column move/reordering
            GridView.MouseDown += GridView_MouseDown;
            // MouseDown on a header and this key combination both snapshot the column order before
            // a move can happen.
            GridView.KeyDown += GridView_KeyDown;
            GridView.ColumnDisplayIndexChanged += GridView_ColumnDisplayIndexChanged;

            // Derived from the current font; it is rebuilt in OnCurrentFontChanged and disposed in
            // Dispose, and GridView_CellStyling uses it for at-the-money strikes.
            _boldFont = new Font(CurrentFont, FontStyle.Bold);
            _moduleSelector = new TradeTicketModuleSelector(ClientStation.Shell);
        }

        /// <summary>
        /// Sets the underlying view model for the control to display.
        /// </summary>
        public void SetViewModel(OptionChainViewModel viewModel)
        {
            // These subscriptions keep the grid in step with the models: a TradingState change
            // repaints the buttons, a scroll-indicator setting toggles the indicator, and updated
            // underlyings repaint their expiry headers.
            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            _viewModel.ExpiryGridViewModel.PropertyChanged += ExpiryGridViewModel_PropertyChanged;
            _viewModel.UnderlyingGridViewModel.ViewModelChanged += UnderlyingGridViewModel_ViewModelChanged;


            // The grid shows the expiry grid view model. The underlying grid view model is only
            // watched for changes.
            GridView.ViewModel = viewModel.ExpiryGridViewModel;
            GridView.CellStyling += GridView_CellStyling;

            // Subscribe to events raised by the grid's visible rows observer
            var visibleRowsObserver = new GridViewVisibleRowsObserver<OptionChainExpiryModelItem>(GridView);
            // Each time the set of visible rows changes, the visible expiry items are pushed into
            // the view model.
            visibleRowsObserver.RowsChanged += VisibleRowsObserver_RowsChanged;

            // Setup windowing
            var windowedGridViewInvalidationHandler = new WindowedGridViewInvalidationHandler(GridView);

            // Windowed interaction is keyed to the Strike column by its name.
            _windowedGridViewInteractionHandler = new WindowedGridViewInteractionHandler(GridView)
            {
                ActiveColumnName =
                    OptionChainExpiryGridColumn.Strike.ToString()
            };

            // Scroll indicator on the Strike column; its Enabled flag is kept in step by
            // ExpiryGridViewModel_PropertyChanged.
            _windowedGroupScrollIndicator =
                new WindowedGroupScrollIndicator(GridView, OptionChainExpiryGridColumn.Strike.ToString(), false);

            // Last, because CreatePriceColumn passes _viewModel to ButtonStateProvider, and the
            // field is assigned above.
            CreateColumns();
        }

        /// <summary>
        /// Repaints the header row of each expiry group whose underlying was in an update, so
        /// header content taken from the underlying stays current.
        /// </summary>
        private void UnderlyingGridViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
        {
            if (e.ChangeType == ViewModelChangeType.ViewModelRowsUpdated)
            {
                // Unwraps the updated rows into underlying model items so they can be matched
                // against each group's underlying by Contains.
                var modelItems = e.ViewModelRows.Select(row => row.WrappedObject).Cast<OptionChainUnderlyingModelItem>().ToList();
                // Each top-level item is an expiry group. ChildItems[0] below expects every group
                // to hold at least one row.
                foreach (IGridGroupItem root in GridView.ViewModel.TopLevelItems)
                {
                    // Each root is a different expiry and all its rows share the same underlying,
                    // so we only have to look at the first row item
                    IGridRowItem firstRow = root.ChildItems[0] as IGridRowItem;
                    OptionChainExpiryModelItem expiryItem = firstRow.WrappedObject as OptionChainExpiryModelItem;

                    // If the updated underlyings contain this "row group", then it needs to be redrawn
                    if (modelItems.Contains(expiryItem.UnderlyingModel))
                    {
                        // Only the group's header row, at the group's own display index, is
                        // invalidated, not its child rows.
                        GridView.InvalidateRow(root.DisplayListIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the bold font for one built from the new current font, so at-the-money strikes
        /// follow font changes.
        /// </summary>
        protected override void OnCurrentFontChanged()
        {
            base.OnCurrentFontChanged();

            // The null check covers a font change arriving before Initialize has created the bold
            // font. The old font is disposed before it is replaced so its handle is released.
            if (_boldFont != null)
            {
                _boldFont.Dispose();
            }
            _boldFont = new Font(CurrentFont, FontStyle.Bold);
        }

        #region Dispose Pattern Implementation

        /// <summary>
        /// Releases the bold font and the two windowed helpers that this control created. The null
        /// checks cover disposal before Initialize or SetViewModel has run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_boldFont != null)
                {
                    _boldFont.Dispose();
                }
                if (_windowedGridViewInteractionHandler != null)
                {
                    _windowedGridViewInteractionHandler.Dispose();
                }
                if (_windowedGroupScrollIndicator != null)
                {
                    _windowedGroupScrollIndicator.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Column Moving

        /// <summary>
        /// Accepts a column move that keeps visible calls left of Strike and visible puts right of
        /// it. Otherwise it waits for the move to finish and puts back the order saved by
        /// SaveColumnOrder. For example, if CallBid is dragged to the right of Strike,
        /// ColumnOrderIsValid returns false, and on mouse-up each column gets its saved
        /// DisplayIndex back.
        /// </summary>
        private void GridView_ColumnDisplayIndexChanged(object sender, ColumnEventArgs e)
        {
            // If we are reseting the columns then return
            if (_isResetingColumnIndices)
            {
                // The event was raised by this class's own restore or correction, not by the user.
                return;
            }

            // If the column order is valid then accept it
            if (ColumnOrderIsValid())
            {
                return;
            }

            // Restore the saved column order
            Action resetDisplayList = () =>
            {
                // Each DisplayIndex assignment raises this event again. The flag makes those
                // nested calls return at once.
                _isResetingColumnIndices = true;
                foreach (KeyValuePair<GridViewColumn, int> c in _displayIndices)
                {
                    c.Key.DisplayIndex = c.Value;
                }
                _isResetingColumnIndices = false;
            };

            // Don't restore yet because the mouse/keyboard up event hasn't fired;
            // register handlers to restore the order when it does
            KeyEventHandler handler = null;
            // Both handlers start as null so each delegate can refer to itself and to the other
            // one when it unsubscribes.
            MouseEventHandler mouseHandeler = null;
            // Whichever of KeyUp or MouseUp fires first restores the order and removes both
            // handlers, so the restore runs once per rejected move.
            handler = delegate(object s, KeyEventArgs e2)
            {
                resetDisplayList();
                GridView.KeyUp -= handler;
                GridView.MouseUp -= mouseHandeler;
            };

            GridView.KeyUp += handler;
            mouseHandeler = delegate(object s, MouseEventArgs e2)
            {
                resetDisplayList();
                GridView.KeyUp -= handler;
                GridView.MouseUp -= mouseHandeler;
            };
            GridView.MouseUp += mouseHandeler;
        }

        /// <summary>
        /// Checks only visible call and put columns, so hidden columns may sit on either side of
        /// Strike. Columns that are neither call nor put are ignored. For example, with Strike at
        /// display index 10, a visible call at 12 or a visible put at 7 makes the order invalid.
        /// </summary>
        private bool ColumnOrderIsValid()
        {
            var callColumns = GridView.Columns.Where(c => IsCallColumn(c.Name)).Where(c => c.Visible);
            var putColumns = GridView.Columns.Where(c => IsPutColumn(c.Name)).Where(c => c.Visible);
            // Looked up by name. The Strike column is added by CreateColumns and is never removed
            // by this class.
            var strikeColumn = GridView.Columns.GetByName(OptionChainExpiryGridColumn.Strike.ToString());

            //Check all the called columns precede the strike
            List<GridViewColumn> badCallColumns = callColumns.Where(c => c.DisplayIndex > strikeColumn.DisplayIndex).ToList();
            if (badCallColumns.Count > 0)
            {
                return false;
            }

            //Check all the put columns follow the strike
            List<GridViewColumn> badPutColumns = putColumns.Where(c => c.DisplayIndex < strikeColumn.DisplayIndex).ToList();
            if (badPutColumns.Count > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the display order so that call columns come first and put columns last, with
        /// same-side columns keeping their current relative order. It then writes the result back
        /// as DisplayIndex values. The method returns true whatever the input.
        /// </summary>
        public bool CorrectColumnOrder()
        {
            // The sort works on a copy of the list, so the grid's Columns collection keeps its own
            // order while positions are worked out.
            List<GridViewColumn> sortedColumns = GridView.Columns.ToList();
            sortedColumns.Sort((x, y) =>
                {
                    // Two calls, two puts, or Strike on the left are compared by their current
                    // DisplayIndex.
                    if ((IsCallColumn(x.Name) && IsCallColumn(y.Name))
                        || (IsPutColumn(x.Name) && IsPutColumn(y.Name))
                        || (x.Name == OptionChainExpiryGridColumn.Strike.ToString()))
                    {
                        return x.DisplayIndex - y.DisplayIndex;
                    }
                    // Otherwise a call on the left sorts before the other column, a put on the
                    // left sorts after it, and any remaining pair counts as equal.
                    if (IsCallColumn(x.Name))
                    {
                        return -1;
                    }
                    if (IsPutColumn(x.Name))
                    {
                        return 1;
                    }
                    return 0;
                });
            // The flag stops GridView_ColumnDisplayIndexChanged from validating or restoring
            // during these assignments.
            _isResetingColumnIndices = true;
            foreach (GridViewColumn col in GridView.Columns)
            {
                // Each column takes its sorted position plus one. For example, the column sorted
                // first gets DisplayIndex 1, and the third gets 3.
                col.DisplayIndex = sortedColumns.FindIndex((x) => { return x.Name == col.Name; }) + 1;
            }
            _isResetingColumnIndices = false;

            return true;
        }

        /// <summary>
        /// Snapshots the column order when this key combination arrives, so a keyboard-driven
        /// reorder has a saved order that the KeyUp restore can fall back on.
        /// </summary>
        private void GridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == (Keys.Control | Keys.Space | Keys.Back))
            {
                SaveColumnOrder();
            }
        }

        /// <summary>
        /// Replaces the snapshot with the current DisplayIndex of every column, hidden ones
        /// included.
        /// </summary>
        private void SaveColumnOrder()
        {
            // Clearing first is needed because Dictionary.Add throws on a key that is already
            // present.
            _displayIndices.Clear();
            foreach (GridViewColumn c in GridView.Columns)
            {
                _displayIndices.Add(c, c.DisplayIndex);
            }
        }

        /// <summary>
        /// Only a press on a column header snapshots the order, since a column drag starts there.
        /// Clicks on cells leave the last snapshot in place.
        /// </summary>
        private void GridView_MouseDown(object sender, MouseEventArgs e)
        {
            GridViewHitTestInfo hitTest = GridView.HitTest(e.X, e.Y);
            if (hitTest.Type != GridViewHitTestType.ColumnHeader)
            {
                return;
            }
            SaveColumnOrder();
        }
        #endregion

        /// <summary>
        /// Refreshes the grid if the ViewModel's TradingState property has changed.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ButtonStateProvider reads TradingState to enable or disable the Bid/Ask buttons, so
            // the whole grid is repainted.
            if (e.PropertyName == "TradingState")
            {
                GridView.Invalidate();
            }
        }

        private void ExpiryGridViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the scroll indicator's Enabled flag equal to the view model's setting.
            if (e.PropertyName == OptionChainExpiryGridViewModel.ScrollIndicatorEnabledProperty)
            {
                _windowedGroupScrollIndicator.Enabled = _viewModel.ExpiryGridViewModel.ScrollIndicatorEnabled;
            }
        }

        #region Context Menu & Column Selector

        /// <summary>
        /// Opens the column selector modally, pre-filled from the grid's current columns. Changes
        /// are applied only when it closes with OK.
        /// </summary>
        private void ShowColumnSelector(object sender, System.EventArgs e)
        {
            var dialog = new ColumnSelectorForm();
            dialog.ConfigureFromGridView(GridView);
            dialog.FormClosed += ConfigurationForm_FormClosed;
            dialog.ShowDialog(this);
        }

        /// <summary>
        /// Unsubscribes first so the form holds no reference back to this control. On OK it applies
        /// the chosen columns and raises the persistence-changed notification so listeners can
        /// store the new layout.
        /// </summary>
        private void ConfigurationForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            var form = sender as ColumnSelectorForm;
            form.FormClosed -= ConfigurationForm_FormClosed;
            if (form.DialogResult == DialogResult.OK)
            {
                form.ConfigureToGridView(GridView);
                OnPersistenceStateChanged(EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Repaints every top-level row, that is each expiry header drawn by the custom renderer,
        /// when any column width changes.
        /// </summary>
        private void GridView_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {
            foreach (IGridItem item in GridView.ViewModel.TopLevelItems)
            {
                GridView.InvalidateRow(item.DisplayListIndex);
            }
        }

        /// <summary>
        /// Rebuilds the header context menu on each request: a column selector entry and the grid's
        /// columns submenu for the clicked column. Marking it handled replaces the default header
        /// menu.
        /// </summary>
        private void GridView_ColumnHeaderContextMenuNeeded(object sender, ContextMenuEventArgs e)
        {
            GridViewHitTestInfo hitTest = GridView.HitTest();
            GridViewColumn column = hitTest.Column;

            // Clears the menu first so entries from earlier requests do not pile up.
            ContextMenuHelper.ResetContextMenu(ContextMenuStrip);

            ToolStripMenuItem columnsSubMenu = GridView.BuildColumnHeadingColumnsSubMenu(column);

            var selectColumns =
                new ToolStripMenuItem_WithClickCleanup(Strings.ColumnSelectorTitle + " ...", null,
                    ShowColumnSelector);

            e.ContextMenuStrip.Items.AddRange(new ToolStripItem[] { selectColumns, columnsSubMenu });

            e.Handled = true;
        }

        /// <summary>
        /// Event handler for rows changed events raised by the grid's visible rows observer.
        /// </summary>
        private void VisibleRowsObserver_RowsChanged(object sender, VisibleRowsChangedEventArgs<OptionChainExpiryModelItem> e)
        {
            _viewModel.VisibleExpiryItems = e.VisibleModelItems;
        }
        /// <summary>
        /// Styling delegate for OptionChainExpiryGridView.
        /// </summary>
        private void GridView_CellStyling(object sender, CellStylingEventArgs e)
        {
            // A cell belongs either to an expiry group header, which gets a tooltip, or to a
            // strike row, which gets font or in-the-money styling. Both casts use 'as', so the
            // other one is null.
            IGridRowItem rowItem = e.GridItem as IGridRowItem;
            IGridGroupItem groupItem = e.GridItem as IGridGroupItem;

            // Setting up the tooltips for the group rows
            if (groupItem != null)
            {
                // The tooltip has four lines: underlying instrument, expiry date, last trading
                // date with days to expiry, and a market-local-time note.
                OptionChainUnderlyingModelItem underlyingModel = OptionChainViewModel.GetUnderlyingForGroup(groupItem);
                OptionChainExpiryModelItem expiryModel = OptionChainViewModel.GetExpiryForGroup(groupItem);

                // These replicate logic in OptionChainExpiryDialog etc.
                string expiryDate = Formatting.FormatDate(expiryModel.Expiry.ActualDate,
                        DateTimeFormatFlags.IncludeTimeZoneIndicator);
                string lastTradingDate = Formatting.FormatDateTime(expiryModel.Expiry.LastTradingDate,
                        DateTimeFormatType.ShortDateTime,
                        DateTimeFormatFlags.IncludeTimeZoneIndicator);

                // We are passing in a default "now" here - as we always want to display the Last Trading date relative
                // to now rather than in reference to the relative time of our day meaning we might be quoting 
                // days till the option expires incorrectly on the tip.
                int daysToExpiry = expiryModel.Expiry.GetDaysToExpiry(new DateTime?());

                // Appends the days-to-expiry figure to the formatted last trading date for the
                // tooltip's third line.
                string lastTradingDateDaysToExpiry = lastTradingDate.GetDateWithDaysToExpiry(daysToExpiry);
                
                e.CellStyle.TooltipText = underlyingModel.GetUnderlyingInstrumentText()
                                          + Environment.NewLine
                                          + string.Format(Strings.ExpiryHeader1, expiryDate)
                                          + Environment.NewLine
                                          + string.Format(Strings.LastTradingDateHeader1, lastTradingDateDaysToExpiry)
                                          + Environment.NewLine
                                          + ClientStation.Strings.MarketLocalTime;
            }

            // Row cells: the Strike cell shows at-the-money rows in bold, and call or put cells
            // are shaded when that side is in the money.
            if (rowItem != null)
            {
                if (e.ColumnName == OptionChainExpiryGridColumn.Strike.ToString())
                {
                    var expiryItem = rowItem.WrappedObject as OptionChainExpiryModelItem;
                    // The bold font is the one built from CurrentFont in Initialize and rebuilt on
                    // font changes.
                    if (expiryItem.AtTheMoney)
                    {
                        e.CellStyle.Font = _boldFont;
                    }

                    // Otherwise, don't do anything about the AtTheMoney state
                    return;
                }
                var expModelItem = rowItem.WrappedObject as OptionChainExpiryModelItem;

                // Selected rows keep the grid's selection colours, and in-the-money shading is
                // applied only to rows that are not selected.
                if (!rowItem.IsSelected)
                {
                    // Stays null for a column that is neither call nor put, and for a side whose
                    // InTheMoney is null, so neither gets shading.
                    bool? inTheMoney = null;
                    // Check the columns

                    if (IsPutColumn(e.ColumnName))
                    {
                        inTheMoney = expModelItem.InTheMoney(PutCallType.Put);
                    }
                    if (IsCallColumn(e.ColumnName))
                    {
                        inTheMoney = expModelItem.InTheMoney(PutCallType.Call);
                    }
                    // Shading blends the cell's current back colour with the highlight colour via
                    // GetInTheMoneyColour.
                    if (inTheMoney != null && inTheMoney.Value)
                    {
                        e.CellStyle.BackColor = GetInTheMoneyColour(e.CellStyle.BackColor);
                    }
                }
            }
        }

        /// <summary>
        /// Drags the instrument of the call or put side under the focused column as a copy. A drag
        /// is started only when instrument data was found.
        /// </summary>
        private void GridView_RowDragged(object sender, RowDraggedEventArgs e)
        {
            DragAssist dragAssist = new DragAssist();

            var itemData = e.FocusRow.WrappedObject as OptionChainExpiryModelItem;

            if (itemData != null)
            {
                GridViewColumn strikeColumn = GridView.Columns.GetByName(OptionChainExpiryGridColumn.Strike.ToString());

                OptionChainExpirySideModelItem sideData = null;

                // The side is chosen by position relative to Strike or by column name. A focus on
                // the Strike column itself matches neither branch, so no drag starts. For example,
                // if Strike is at index 10, a focus column at 4 takes the call side and one at 14
                // takes the put side.
                if (e.FocusColumn.DisplayIndex < strikeColumn.DisplayIndex || IsCallColumn(e.FocusColumn.Name))
                {
                    sideData = itemData.CallModel;
                }
                else if (e.FocusColumn.DisplayIndex > strikeColumn.DisplayIndex || IsPutColumn(e.FocusColumn.Name))
                {
                    sideData = itemData.PutModel;
                }

                // A side with no model or no instrument data adds nothing, so no drag starts.
                if (sideData != null && sideData.InstrumentData != null)
                {
                    dragAssist.Add(sideData.InstrumentData.GetPersistData());
                }
            }
               
            if (dragAssist.DragList.Count > 0)
            {
                // Handled is set only when there is data to drag; otherwise the grid's own
                // behaviour continues.
                e.Handled = true;
                dragAssist.DoDragDrop(this, DragDropEffects.Copy);
            }
        }

        #region Utility methods

        /// <summary>
        /// Given the base colour for a cell, returns the equivalent 'In the Money' colour for the system.
        /// This is used for selection rows as well.
        /// </summary>
        public static Color GetInTheMoneyColour(Color baseColor)
        {
            // Blends the base colour with the system highlight colour, using 75 out of 100 when
            // visual styles render and 85 otherwise. ButtonColorProvider also applies it on top of
            // a colour it has already blended.
            int percent = Application.RenderWithVisualStyles ? 75 : 85;
            return ColorHelper.InterpolateColor(baseColor, SystemColors.Highlight, 100, percent);
        }

        /// <summary>
        /// True only for the listed put column names. Strike and any other name return false, so a
        /// put column added to CreateColumns has to be added here too.
        /// </summary>
        public static bool IsPutColumn(string columnName)
        {
            return columnName == OptionChainExpiryGridColumn.PutAsk.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutBid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutOpenInt.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutNetChange.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutLast.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutVol.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutLow.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutHigh.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutOpen.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutClose.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutLastUpdated.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutLastSize.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutBidSize.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutAskSize.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutVolatilityBid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutVolatilityAsk.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutVolatilityMid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutDeltaMid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutGammaMid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutVegaMid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutRhoMid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.PutThetaMid.ToString();
        }

        /// <summary>
        /// True only for the listed call column names. It mirrors IsPutColumn, and any call column
        /// added to CreateColumns has to be added here too.
        /// </summary>
        public static bool IsCallColumn(string columnName)
        {
            return columnName == OptionChainExpiryGridColumn.CallAsk.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallBid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallOpenInt.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallNetChange.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallLast.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallVol.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallLow.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallHigh.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallOpen.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallClose.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallLastUpdated.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallLastSize.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallBidSize.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallAskSize.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallVolatilityBid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallVolatilityAsk.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallVolatilityMid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallDeltaMid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallGammaMid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallVegaMid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallRhoMid.ToString() ||
                   columnName == OptionChainExpiryGridColumn.CallThetaMid.ToString();
        }

        #endregion

        #region GridView Column Setup
        /// <summary>
        /// Adds a column generated from the defaults, wrapping its formatter so that it formats
        /// the PUT or CALL side of the row.
        /// </summary>
        void AddColumn(GridViewColumn column)
        {
            // Every name that is not a call is treated as a put, so only call or put columns may
            // be passed here. Strike is added directly instead.
            PutCallType putOrCall = IsCallColumn(column.Name) ? PutCallType.Call : PutCallType.Put;
            // The adapter gives the original formatter the row's CallModel or PutModel as its
            // model object instead of the whole expiry item.
            column.Formatter = new PutCallFormatterAdapter(column.Formatter, putOrCall);
            GridView.Columns.Add(column);
        }

        /// <summary>
        /// Adds all columns in collection order: calls from the outermost inward, then Strike, then
        /// puts in mirror order. After that it sets the column selector text and the default
        /// visibility.
        /// </summary>
        private void CreateColumns()
        {
            // Packaged generators
            AddColumn(GridViewDomainObjectConfig.VolatilityMid.CreateColumn(OptionChainExpiryGridColumn.CallVolatilityMid));
            // Generated columns go through AddColumn for a side-aware formatter. Price columns are
            // added directly, because CreatePriceColumn sets its own side formatter.
            AddColumn(GridViewDomainObjectConfig.VolatilityBid.CreateColumn(OptionChainExpiryGridColumn.CallVolatilityBid));
            AddColumn(GridViewDomainObjectConfig.VolatilityAsk.CreateColumn(OptionChainExpiryGridColumn.CallVolatilityAsk));
            AddColumn(GridViewDomainObjectConfig.VegaMid.CreateColumn(OptionChainExpiryGridColumn.CallVegaMid));
            AddColumn(GridViewDomainObjectConfig.ThetaMid.CreateColumn(OptionChainExpiryGridColumn.CallThetaMid));
            AddColumn(GridViewDomainObjectConfig.RhoMid.CreateColumn(OptionChainExpiryGridColumn.CallRhoMid));
            AddColumn(GridViewDomainObjectConfig.GammaMid.CreateColumn(OptionChainExpiryGridColumn.CallGammaMid));
            AddColumn(GridViewDomainObjectConfig.DeltaMid.CreateColumn(OptionChainExpiryGridColumn.CallDeltaMid));
            AddColumn(GridViewDomainObjectConfig.OpenInterest.CreateColumn(OptionChainExpiryGridColumn.CallOpenInt));
            AddColumn(GridViewDomainObjectConfig.Volume.CreateColumn(OptionChainExpiryGridColumn.CallVol));
            // A price column with the default flag gets no button providers and appears in the
            // column selector.
            GridView.Columns.Add(CreatePriceColumn(ClientStation.Strings.ColumnHeadingLow, OptionChainExpiryGridColumn.CallLow));
            GridView.Columns.Add(CreatePriceColumn(ClientStation.Strings.ColumnHeadingHigh, OptionChainExpiryGridColumn.CallHigh));
            AddColumn(GridViewDomainObjectConfig.PriceOpen.CreateColumn(OptionChainExpiryGridColumn.CallOpen));
            AddColumn(GridViewDomainObjectConfig.PriceLastClose.CreateColumn(OptionChainExpiryGridColumn.CallClose));
            AddColumn(GridViewDomainObjectConfig.LastUpdated.CreateColumn(OptionChainExpiryGridColumn.CallLastUpdated));
            GridView.Columns.Add(CreatePriceColumn(ClientStation.Strings.ColumnHeadingLastTraded, OptionChainExpiryGridColumn.CallLast));
            AddColumn(GridViewDomainObjectConfig.PriceNetChange.CreateColumn(OptionChainExpiryGridColumn.CallNetChange));
            AddColumn(GridViewDomainObjectConfig.BidSize.CreateColumn(OptionChainExpiryGridColumn.CallBidSize));
            // Passing false turns Bid and Ask into tradable button columns that open the trade
            // ticket and are hidden from the column selector.
            GridView.Columns.Add(CreatePriceColumn(ClientStation.Strings.ColumnHeadingBid, OptionChainExpiryGridColumn.CallBid, false));
            GridView.Columns.Add(CreatePriceColumn(ClientStation.Strings.ColumnHeadingAsk, OptionChainExpiryGridColumn.CallAsk, false));
            AddColumn(GridViewDomainObjectConfig.AskSize.CreateColumn(OptionChainExpiryGridColumn.CallAskSize));

            // Strike column goes in the middle of the puts and calls as a dedicated column
            GridView.Columns.Add(new GridViewStrikeColumn
            {
                Name = OptionChainExpiryGridColumn.Strike.ToString(),
                DataPropertyName = OptionChainExpiryGridColumn.Strike.ToString(),
                HeaderText = ClientStation.Strings.ColumnHeadingStrike,
                ReadOnly = true,
                HeaderStyle = { Alignment = DataGridViewContentAlignment.MiddleCenter },
                CellStyle =
                        {
                            BackColor = ClientStation.Resources.GetColor(ColorType.GridBackground),
                            Alignment = DataGridViewContentAlignment.MiddleCenter
                        },
                IsAutoSized = false,
                Width = 85,
                SortMode = GridViewColumnSortMode.NumericDescending,
                Formatter = StrikeFormatter.Instance,
                AppearsInColumnSelector = false // don't show strike in the column selector
            });

            // The put side, which needs the same side-aware formatting as the call side.
            AddColumn(GridViewDomainObjectConfig.BidSize.CreateColumn(OptionChainExpiryGridColumn.PutBidSize));
            GridView.Columns.Add(CreatePriceColumn(ClientStation.Strings.ColumnHeadingBid, OptionChainExpiryGridColumn.PutBid, false));
            GridView.Columns.Add(CreatePriceColumn(ClientStation.Strings.ColumnHeadingAsk, OptionChainExpiryGridColumn.PutAsk, false));
            AddColumn(GridViewDomainObjectConfig.AskSize.CreateColumn(OptionChainExpiryGridColumn.PutAskSize));
            AddColumn(GridViewDomainObjectConfig.PriceNetChange.CreateColumn(OptionChainExpiryGridColumn.PutNetChange));
            GridView.Columns.Add(CreatePriceColumn(ClientStation.Strings.ColumnHeadingLastTraded, OptionChainExpiryGridColumn.PutLast));
            AddColumn(GridViewDomainObjectConfig.LastUpdated.CreateColumn(OptionChainExpiryGridColumn.PutLastUpdated));
            AddColumn(GridViewDomainObjectConfig.PriceLastClose.CreateColumn(OptionChainExpiryGridColumn.PutClose));
            AddColumn(GridViewDomainObjectConfig.PriceOpen.CreateColumn(OptionChainExpiryGridColumn.PutOpen));
            GridView.Columns.Add(CreatePriceColumn(ClientStation.Strings.ColumnHeadingHigh, OptionChainExpiryGridColumn.PutHigh));
            GridView.Columns.Add(CreatePriceColumn(ClientStation.Strings.ColumnHeadingLow, OptionChainExpiryGridColumn.PutLow));
            AddColumn(GridViewDomainObjectConfig.Volume.CreateColumn(OptionChainExpiryGridColumn.PutVol));
            AddColumn(GridViewDomainObjectConfig.OpenInterest.CreateColumn(OptionChainExpiryGridColumn.PutOpenInt));
            AddColumn(GridViewDomainObjectConfig.DeltaMid.CreateColumn(OptionChainExpiryGridColumn.PutDeltaMid));
            AddColumn(GridViewDomainObjectConfig.GammaMid.CreateColumn(OptionChainExpiryGridColumn.PutGammaMid));
            AddColumn(GridViewDomainObjectConfig.RhoMid.CreateColumn(OptionChainExpiryGridColumn.PutRhoMid));
            AddColumn(GridViewDomainObjectConfig.ThetaMid.CreateColumn(OptionChainExpiryGridColumn.PutThetaMid));
            AddColumn(GridViewDomainObjectConfig.VegaMid.CreateColumn(OptionChainExpiryGridColumn.PutVegaMid));
            AddColumn(GridViewDomainObjectConfig.VolatilityBid.CreateColumn(OptionChainExpiryGridColumn.PutVolatilityBid));
            AddColumn(GridViewDomainObjectConfig.VolatilityAsk.CreateColumn(OptionChainExpiryGridColumn.PutVolatilityAsk));
            AddColumn(GridViewDomainObjectConfig.VolatilityMid.CreateColumn(OptionChainExpiryGridColumn.PutVolatilityMid));
            // Assign display text for column selector
            foreach (GridViewColumn c in GridView.Columns)
            {
                // The Call or Put prefix tells apart same-named headers such as Bid in the
                // selector. Strike and any other column keep their own header text.
                if (IsCallColumn(c.Name))
                {
                    c.DisplayTextForColumnSelector = Strings.ColumnHeadingCall + " " + c.HeaderText;
                }

                if (IsPutColumn(c.Name))
                {
                    c.DisplayTextForColumnSelector = Strings.ColumnHeadingPut + " " + c.HeaderText;
                }
            }

            // Reset default columns visibility
            foreach (GridViewColumn c in GridView.Columns)
            {
                // Enum.Parse throws if a column name is not an OptionChainExpiryGridColumn member,
                // so every column added above must be named after one.
                var enumValue = (OptionChainExpiryGridColumn)Enum.Parse(typeof(OptionChainExpiryGridColumn), c.Name);
                // Visibility depends only on membership in DefaultColumns.
                c.Visible = DefaultColumns.Contains(enumValue);
            }
        }

        // Handles the standard config required to get the price columns
        private GridViewPriceColumn CreatePriceColumn(string headerText, object field,
            bool isNonTradableColumn = true)
        {
            // Common price-column setup, plus button behaviour when the column is tradable. The
            // flag's default of true means a plain, non-button column.
            var priceCol = GridViewConfigHelper.CreatePriceColumn(headerText, field);
            priceCol.ShowPriceMovement = true;
            priceCol.IsAutoSized = false;
            priceCol.ShowPriceDelay = false;
            // Tradable Bid/Ask columns are kept out of the column selector, and the others appear
            // in it.
            priceCol.AppearsInColumnSelector = isNonTradableColumn; // only show non-tradable columns in the column selector
            
            priceCol.Width = 85;
            priceCol.FlatStyle = FlatStyle.Popup;

            // Tradable columns get a state provider that reads _viewModel, so this runs only after
            // SetViewModel has assigned it. They also get a colour provider and the click handler
            // that opens the trade ticket.
            if (!isNonTradableColumn)
            {
                // field.ToString() gives the enum member name, which the put/call name checks
                // compare against.
                priceCol.CellStateProvider = new ButtonStateProvider(_viewModel, IsPutColumn(field.ToString()));
                priceCol.ButtonClicked += PriceCol_ButtonClicked;
                priceCol.CellColorProvider = new ButtonColorProvider(GridView,IsPutColumn(field.ToString()));
            }
            priceCol.SortMode = GridViewColumnSortMode.NumericDescending;
            // Missing prices show as "-" through ValidValueFormatter, chosen by side.
            priceCol.Formatter = IsPutColumn(field.ToString()) ? ValidValueFormatter.PutFormatter : ValidValueFormatter.CallFormatter;
            return priceCol;
        }

        /// <summary>
        /// Opens the trade dialog next to the clicked Bid/Ask cell. A Bid click sells at the bid
        /// and an Ask click buys at the ask. For example, a click on CallBid gives BuySell Sell and
        /// OrderPrice equal to the call's bid.
        /// </summary>
        private void PriceCol_ButtonClicked(object sender, CellEventArgs e)
        {
            // A click on a row that is not a strike row, such as a group header, does nothing.
            IGridRowItem item = GridView.ViewModel.DisplayList[e.RowIndex] as IGridRowItem;

            if (item == null)
            {
                return;
            }

            OptionChainExpiryModelItem data = item.WrappedObject as OptionChainExpiryModelItem;

            var sideData = IsCallColumn(e.ColumnName) ? data.CallModel : data.PutModel;

            GridViewColumn c = GridView.Columns.GetByName(e.ColumnName);
            // The cell's screen bounds are passed as the control location for the launched dialog.
            Rectangle cellBounds = GridView.GetCellBounds(item.DisplayListIndex, c.DisplayIndex + 1);
            var screenPoint = GridView.PointToScreen(cellBounds.Location);
            var controlLocation = new ControlLocation(screenPoint, cellBounds.Size);

            //Create moduleParameters
            InstrumentData instrumentData = sideData.InstrumentData;
            // Cost is the bid whichever button is pressed, and Amount is the instrument's default
            // amount.
            var moduleParams = new ModuleParameters
            {
                Cost = sideData.InstrumentPrice.Bid.Value,
                Account = _viewModel.Account.AccountId,
                InstrumentType = InstrumentTypes.COMMODITY | InstrumentTypes.FUTURE | InstrumentTypes.OPTION,
                BuySell = e.ColumnName == OptionChainExpiryGridColumn.PutBid.ToString() ||
                          e.ColumnName == OptionChainExpiryGridColumn.CallBid.ToString()
                              ? BuySellType.Sell
                              : BuySellType.Buy,
                InstrumentPersistDataList = { instrumentData.GetPersistData() },
                Amount = ClientStation.Shell.Instruments.GetDefaultAmount(instrumentData)
            };
            // OrderPrice is overwritten after construction so it can depend on the BuySell value
            // just set.
            moduleParams.OrderPrice = moduleParams.BuySell == BuySellType.Sell
                                          ? sideData.InstrumentPrice.Bid.Value
                                          : sideData.InstrumentPrice.Ask.Value;

            // Parameters are built before this check, but nothing is launched for a non-tradable
            // instrument.
            if (instrumentData.IsTradable == false)
            {
                return;
            }

            // The selector turns the base dialog name into the one to launch, and the dialog opens
            // docked.
            string tradeDialogName = _moduleSelector.AdjustTradeTicketForNewTradeTicket("Trade.ContractOptions.AdvancedTradeDialog");
            ClientStation.Shell.LaunchModule(tradeDialogName, moduleParams, LaunchState.Docked, null, controlLocation);
        }

        /// <summary>
        /// Base for typed formatters: casts the untyped value to TProperty and the model to an
        /// expiry item. The cast throws if the value has another type, while a model of another
        /// type becomes null.
        /// </summary>
        private abstract class ExpiryGridViewFormatterBase<TProperty> : IGridItemPropertyFormatter
        {
            public object FormatValue(object propertyValue, object modelObject)
            {
                var model = modelObject as OptionChainExpiryModelItem;
                var value = (TProperty)propertyValue;
                return FormatValue(value, model);
            }

            protected abstract object FormatValue(TProperty propertyValue, OptionChainExpiryModelItem modelItem);
        }

        /// <summary>
        /// Formats strike prices using the underlying instrument's data. The shared Instance is the
        /// formatter set on the Strike column.
        /// </summary>
        private class StrikeFormatter : IGridItemPropertyFormatter
        {
            public static readonly StrikeFormatter Instance = new StrikeFormatter();

            public object FormatValue(object propertyValue, object modelObject)
            {
                // A missing row or strike value shows as an empty cell.
                if (modelObject == null || propertyValue == null)
                {
                    return "";
                }
                var item = modelObject as OptionChainExpiryModelItem;
                var value = (double)propertyValue;

                return Formatting.FormatStrikePrice(value, item.UnderlyingModel.InstrumentData);
            }
        }

        /// <summary>
        /// Shows "-" for a missing price and returns a present price unchanged for the price column
        /// to render. With no model item it returns null.
        /// </summary>
        private class ValidValueFormatter : ExpiryGridViewFormatterBase<IPrice>
        {
            private static ValidValueFormatter callFormatter = new ValidValueFormatter(PutCallType.Call);
            private static ValidValueFormatter putFormatter = new ValidValueFormatter(PutCallType.Put);

            private readonly PutCallType _putCallType;

            public ValidValueFormatter(PutCallType putCallType)
            {
                _putCallType = putCallType;
            }

            public static ValidValueFormatter CallFormatter
            {
                get { return callFormatter; }
                set { callFormatter = value; }
            }

            public static ValidValueFormatter PutFormatter
            {
                get { return putFormatter; }
                set { putFormatter = value; }
            }


            protected override object FormatValue(IPrice value, OptionChainExpiryModelItem modelItem)
            {
                if (modelItem == null)
                {
                    return null;
                }

                if (value == null)
                {
                    return "-";
                }

                return value;
            }
        }

        /// <summary>
        /// Redirects formatting to the call or put side model of an expiry row. It returns an empty
        /// string when the model is not an expiry item or that side is missing; for example, a call
        /// column on a row with no CallModel shows blank.
        /// </summary>
        private class PutCallFormatterAdapter : IGridItemPropertyFormatter
        {
            private readonly IGridItemPropertyFormatter _formatter;
            private readonly PutCallType _callPutType;

            public PutCallFormatterAdapter(IGridItemPropertyFormatter formatter, PutCallType callPutType)
            {
                _formatter = formatter;
                _callPutType = callPutType;
            }

            public object FormatValue(object propertyValue, object modelItem)
            {
                var model = modelItem as OptionChainExpiryModelItem;
                if (model == null)
                {
                    return "";
                }
                if (_callPutType == PutCallType.Call && model.CallModel != null)
                {
                    return _formatter.FormatValue(propertyValue, model.CallModel);
                }
                if (_callPutType == PutCallType.Put && model.PutModel != null)
                {
                    return _formatter.FormatValue(propertyValue, model.PutModel);
                }

                return "";
            }
        }

        /// <summary>
        /// Colours the Bid/Ask buttons to match the cell shading in GridView_CellStyling, and also
        /// covers selected rows.
        /// </summary>
        private class ButtonColorProvider : GridViewButtonColumn.IButtonCellColorProvider
        {
            private readonly GridView _gridView;
            private readonly bool _isPutColmun;

            public ButtonColorProvider(GridView gridView, bool isPutColmun)
            {
                _gridView = gridView;
                _isPutColmun = isPutColmun;
            }

            /// <summary>
            /// Starts from the grid's default back colour and applies in-the-money shading. A
            /// selected row is blended again toward the highlight when the grid has focus, or
            /// half-way toward the inactive border colour when it does not.
            /// </summary>
            public Color GetButtonColor(object value, IGridRowItem gridItem)
            {
                var color = _gridView.DefaultCellStyle.BackColor;

                var expModelItem = gridItem.WrappedObject as OptionChainExpiryModelItem;
                bool? inTheMoney = _isPutColmun
                                            ? expModelItem.InTheMoney(PutCallType.Put)
                                            : expModelItem.InTheMoney(PutCallType.Call);
                if (inTheMoney != null && inTheMoney.Value)
                {
                    color = GetInTheMoneyColour(color);
                }
                if(gridItem.IsSelected)
                {
                    if (_gridView.Focused)
                    {
                        color = GetInTheMoneyColour(color);
                    }
                    else
                    {
                        color = ColorHelper.InterpolateColor(color, SystemColors.InactiveBorder, 100, 50);
                    }
                }

                return color;
            }

            /// <summary>
            /// The right half uses the same colour, and the split below is zero.
            /// </summary>
            public Color GetRightButtonColor(object value, IGridRowItem gridItem)
            {
                return GetButtonColor(value, gridItem);
            }

            public float GetButtonColorSplit(object value, IGridRowItem gridItem)
            {
                return 0;
            }

            /// <summary>
            /// Button text uses the grid's default foreground colour.
            /// </summary>
            public Color GetButtonTextColor(object value, IGridRowItem gridItem)
            {
                return _gridView.DefaultCellStyle.ForeColor;
            }
        }

        /// <summary>
        /// Decides whether a Bid/Ask button is hidden, enabled or disabled for a row.
        /// </summary>
        private class ButtonStateProvider : GridViewButtonColumn.IButtonCellStateProvider
        {
            private readonly OptionChainViewModel _viewModel;
            private readonly bool _isPut;

            public ButtonStateProvider(OptionChainViewModel viewModel, bool isPut)
            {
                _viewModel = viewModel;
                _isPut = isPut;
            }

            /// <summary>
            /// A button is Normal only when trading is enabled in the view model and that side
            /// exists and is tradable; in every other case it is Disabled.
            /// </summary>
            public GridViewButtonColumn.ButtonCellState GetButtonState(object value, IGridRowItem gridItem)
            {
                //if only a SELECT row is involved then gridItem may be null as null is used as a "No Item"
                if (gridItem == null)
                {
                    return GridViewButtonColumn.ButtonCellState.Hidden;
                }

                var expModelItem = gridItem.WrappedObject as OptionChainExpiryModelItem;

                // Picks the put or call side as fixed when the provider was created. A missing
                // side counts as not tradable.
                OptionChainExpirySideModelItem sideData = _isPut ? expModelItem.PutModel : expModelItem.CallModel;
                bool optionTradable = sideData != null && sideData.IsTradable;

                if (_viewModel.TradingState == TradingState.Enabled && optionTradable)
                {
                    return GridViewButtonColumn.ButtonCellState.Normal;
                }
                else
                {
                    return GridViewButtonColumn.ButtonCellState.Disabled;
                }
            }
        }
        #endregion
    }
}
