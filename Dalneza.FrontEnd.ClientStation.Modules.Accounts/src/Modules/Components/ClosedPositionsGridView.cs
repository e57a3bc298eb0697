/*
 * Shows closed trading positions in a grid and keeps that grid in step with a ClosedPositionsList.
 * The constructor sets up an ObjectViewModel keyed by ItemId, builds every column, sorts by close
 * execution time (newest first) and wires the grid events. The nested
 * ClosedPositionsViewItemAccessor turns each ClosedPositionModelItem into cell values, and the
 * nested formatter, empty-column and image classes turn those values into text, tooltips and
 * icons. When the list raises ListChanged, the view model is either patched item by item or
 * reloaded in full. After either path, the closing-value and conversion columns are shown or
 * hidden depending on whether any item carries that data. Export, clipboard, drag and the
 * column/group selector dialog each adjust what leaves or is shown in the grid.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    using Dalneza.FrontEnd.ClientStation.Controls.Grid;
    using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
    using static Dalneza.FrontEnd.ClientStation.Controls.Grid.View.ColumnSelector;
    using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
    using static Dalneza.FrontEnd.ClientStation.Controls.Grid.View.GroupSelector;
    using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
    using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
    using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;

    /// <summary>
    /// Grid control for closed positions. It owns the view model, the columns built in
    /// CreateColumns and the list subscription. Public members feed it data (NettingDetailsList,
    /// BaseCurrency), tune highlighting, and expose the selection, grid state and column
    /// configuration.
    /// </summary>
    public class ClosedPositionsGridView : GridViewUserControl
    {
        #region Fields

        /// <summary>
        /// The view model behind GridView. It is created in the constructor and assigned to
        /// GridView.ViewModel before CreateColumns runs, because several columns and sort helpers
        /// read GridView.ViewModel while they are being built.
        /// </summary>
        private readonly ObjectViewModel<ClosedPositionModelItem> _gridViewModel;
        /// <summary>
        /// Highlights rows by ItemId when the list reports added or updated items with
        /// HighlightItems set. HighlightDuration and HighlightFade pass straight through to it.
        /// </summary>
        private readonly GridViewItemHighlighter _positionItemHighlighter;
        /// <summary>
        /// Links sorting of the hidden Market column with the instrument type icon column. It is
        /// created in CreateColumns and disposed in Dispose.
        /// </summary>
        private AssociatedColumnsSortHelper _marketIconSortHelper;
        /// <summary>
        /// Sort helper for a programmatically sorted base-currency column. It is assigned in
        /// CreateColumns and disposed in Dispose.
        /// </summary>
        private OneOffColumnSortHelper _tradingProfitLossBaseCurrencyColSortHelper;
        /// <summary>
        /// Sort helper for the PercentPrice column. It is created in CreateColumns and disposed in
        /// Dispose.
        /// </summary>
        private OneOffColumnSortHelper _pctPriceColSortHelper;
        /// <summary>
        /// Sort helper for the PipsDifference column. It is created in CreateColumns and disposed
        /// in Dispose.
        /// </summary>
        private OneOffColumnSortHelper _pctPipsColSortHelper;
        /// <summary>
        /// Column names whose live grid formatter CustomiseExportView copies onto the export view,
        /// so exported text uses whatever formatter each column currently has. Names must match
        /// column names exactly, including TotalCostBaseCurrencys; names not found in the grid are
        /// skipped there.
        /// </summary>
        private static readonly List<string> s_forceFormatColumns = new List<string>
                    {
                        "Instrument",
                        "Description",
                        "Symbol",
                        "LongShort",
                        "Market",
                        "Amount",
                        "OpenExecutionTime",
                        "CloseExecutionTime",
                        "TradeProfitLoss",
                        "TradeProfitLossBaseCurrency",
                        "ConversionProfitLossBaseCurrency",
                        "TotalCosts",
                        "TotalCostBaseCurrencys",
                        "ProfitLoss",
                        "ProfitLossBaseCurrency",
                        "PipsDifference",
                        "PercentPrice",
                        "CloseValue",
                        "CloseValueBaseCurrency",
                    };

        /// <summary>
        /// Starts true to match the Account entry the constructor puts into DynamicFieldVisibility.
        /// The AccountColumnEnabled setter compares against it to skip repeat calls.
        /// </summary>
        private bool _accountColumnEnabled = true;
        /// <summary>
        /// One shared formatter instance, used by the Strike, LowerBarrier and UpperBarrier
        /// columns. Setting its InstrumentHandler through ProvideInstrumentHandler therefore
        /// affects all three columns at once.
        /// </summary>
        private readonly StrikePriceFormatter _strikeAndBarrierPriceFormatter = new StrikePriceFormatter();

        /// <summary>
        /// Set by the default-button handler when the group tab's default is chosen.
        /// ShowColumnAndGroupSelector clears it before showing the dialog and reads it after OK to
        /// decide whether to reset the sort.
        /// </summary>
        private bool _userClickedGroupDefaultButton;
        /// <summary>
        /// The list currently bound through NettingDetailsList. A null value means RefreshView does
        /// nothing.
        /// </summary>
        private ClosedPositionsList _positionsList;
        /// <summary>
        /// Backing field for BaseCurrency. It is read lazily by the base-currency tooltip
        /// formatters through a lambda.
        /// </summary>
        private string _baseCurrency;

        /// <summary>
        /// Payload for ItemButtonClicked. GridView_CellMouseClick fills it with the clicked row's
        /// model item and the name of the column that was clicked.
        /// </summary>
        public class GridButtonClickedEventArgs : EventArgs
        {
            public ClosedPositionModelItem ModelItem { get; set; }

            public string Column { get; set; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The order matters here: the view model is attached first, then columns are created, then
        /// the highlighter is built over the finished grid, then the default sort is applied and
        /// events are wired. CreateColumns hands GridView.ViewModel to sort helpers and date
        /// formatters, so it must run after the assignment on the next lines.
        /// </summary>
        public ClosedPositionsGridView()
        {
            // Rows are keyed by the ItemId property, which the accessor returns as
            // positionItem.ItemId. OptimizedRefreshView relies on this key when it calls
            // FindItemForKey. Rows start collapsed, and every item is shown without a row limit.
            _gridViewModel = new ObjectViewModel<ClosedPositionModelItem>
            {
                RowCountMethod = RowCountMethod.SHOW_ALL,
                PropertyAccessor = new ClosedPositionsViewItemAccessor(),
                RowKeyPropertyName = "ItemId",
                AreRowsCollapsed = true,
            };

            GridView.ViewModel = _gridViewModel;
            // Makes Account a dynamic column that starts visible, matching _accountColumnEnabled.
            // The AccountColumnEnabled setter later toggles this entry.
            GridView.DynamicFieldVisibility["Account"] = true;

            CreateColumns();

            _positionItemHighlighter = new GridViewItemHighlighter(GridView);

            // Default ordering is by CloseExecutionTime descending, so the most recently closed
            // positions come first. Choosing the group default in the selector dialog replaces
            // this with Instrument ascending.
            _gridViewModel.ApplySorts(
                new GridSortDescriptions
                {
                    new GridSortDescription("CloseExecutionTime", SortOrder.Descending)
                });

            GridView.PersistenceStateChanged += this.GridView_PersistenceStateChanged;

            GridView.CellStyling += new EventHandler<CellStylingEventArgs>(GridView_CellStyling);
            GridView.RowDragged += new EventHandler<RowDraggedEventArgs>(this.GridView_RowDragged);
            GridView.ClipboardDataConstructed += new EventHandler<ClipboardDataConstructedArgs>(this.GridView_ClipboardDataConstructed);
            GridView.CellMouseClick += this.GridView_CellMouseClick;
            GridView.CellMouseMove += this.GridView_CellMouseMove;
        }

        /// <summary>
        /// The setter rewrites the header of the five base-currency columns using the matching
        /// Get...HeaderText helper, then invalidates each column so the new header is painted. The
        /// getter is private; its only readers are the ProfitLossBaseCurrencyTooltipFormatter
        /// lambdas from CreateColumns, which read it whenever a tooltip is built and so always see
        /// the latest value. Until this is set, the headers carry the Strings.BaseCurrency text
        /// that CreateColumns used.
        /// </summary>
        public string BaseCurrency
        {
            private get { return _baseCurrency; }
            set
            {
                _baseCurrency = value;

                // Each column is fetched by name and dereferenced without a null check. This
                // relies on CreateColumns, called from the constructor, having added all five
                // columns.
                GridViewColumn traidingPlBaseCurrencyColumn = GridView.GetColumnByName("TradeProfitLossBaseCurrency");
                traidingPlBaseCurrencyColumn.HeaderText = GetTradeProfitLossBaseCurrencyHeaderText(value);
                GridView.InvalidateColumn("TradeProfitLossBaseCurrency");

                GridViewColumn conversionPlBaseCurrencyColumn = GridView.GetColumnByName("ConversionProfitLossBaseCurrency");
                conversionPlBaseCurrencyColumn.HeaderText = GetConversionProfitLossBaseCurrencyHeaderText(value);
                GridView.InvalidateColumn("ConversionProfitLossBaseCurrency");

                GridViewColumn totalCostBaseCurrencyColumn = GridView.GetColumnByName("TotalCostBaseCurrencys");
                totalCostBaseCurrencyColumn.HeaderText = GetTotalCostsBaseCurrencyHeaderText(value);
                GridView.InvalidateColumn("TotalCostBaseCurrencys");

                GridViewColumn profBaseCurrencyColumn = GridView.GetColumnByName("ProfitLossBaseCurrency");
                profBaseCurrencyColumn.HeaderText = GetProfitLossBaseCurrencyHeaderText(value);
                GridView.InvalidateColumn("ProfitLossBaseCurrency");

                GridViewColumn closeBaseCurrencyColumn = GridView.GetColumnByName("CloseValueBaseCurrency");
                closeBaseCurrencyColumn.HeaderText = GetCloseValueBaseCurrencyHeaderText(value);
                GridView.InvalidateColumn("CloseValueBaseCurrency");

            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Write-only switch for the Account column. A change toggles the column's dynamic
        /// visibility and whether it appears in the group selector. On either change, any existing
        /// grouping by Account is removed and the remaining groups are reapplied.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool AccountColumnEnabled
        {
            set
            {
                // Repeating the current value returns here, so groups are not reapplied without
                // need.
                if (_accountColumnEnabled == value)
                {
                    return;
                }
                _accountColumnEnabled = value;
                GridView.SetDynamicColumnVisibility("Account", _accountColumnEnabled);
                GridView.Columns["Account"].AppearsInGroupSelector = _accountColumnEnabled;

                if (GridView.ViewModel != null && GridView.ViewModel.GroupDescriptions != null)
                {
                    GridGroupDescriptions groupDescriptions = GridView.ViewModel.GroupDescriptions;
                    // Returns null when the grid is not grouped by Account; in that case the group
                    // list is left untouched.
                    GridGroupDescription accountGroupDescription = groupDescriptions.GetGroupDescriptionByPropertyName("Account");
                    if (accountGroupDescription != null)
                    {
                        groupDescriptions.Remove(accountGroupDescription);
                        GridView.ViewModel.ApplyGroups(groupDescriptions);
                    }
                }
            }
        }

        /// <summary>
        /// Passes through to the row highlighter and hides the property from the designer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ItemHighlightDuration HighlightDuration
        {
            get { return _positionItemHighlighter.HighlightDuration; }
            set
            {
                _positionItemHighlighter.HighlightDuration = value;
            }
        }

        /// <summary>
        /// Passes through to the highlighter's FadeHighlight setting.
        /// </summary>
        public bool HighlightFade
        {
            get { return _positionItemHighlighter.FadeHighlight; }
            set
            {
                _positionItemHighlighter.FadeHighlight = value;
            }
        }

        /// <summary>
        /// Binding point for the data. The setter detaches from the old list first, so that list's
        /// changes stop reaching this grid, then attaches to the new list and reloads the view in
        /// full. Setting null only detaches; RefreshView is not called, so the view model keeps the
        /// rows it already had.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ClosedPositionsList NettingDetailsList
        {
            get { return _positionsList; }
            set
            {
                if (_positionsList != null)
                {
                    _positionsList.ListChanged -= this.ClosedPositionsChanged_ListChanged;
                }

                _positionsList = value;

                if (_positionsList != null)
                {
                    _positionsList.ListChanged += this.ClosedPositionsChanged_ListChanged;
                    this.RefreshView();
                }
            }
        }

        /// <summary>
        /// Gets currently selected positions.
        /// If selected item is a group, all positions from this group will be included in returned list.
        /// </summary>
        public List<ClosedPositionModelItem> SelectedItems
        {
            get
            {
                // The view model hands back model objects untyped; each one is cast back to
                // ClosedPositionModelItem. This works because the only data source is
                // _positionsList.AllItems.
                return _gridViewModel.SelectedModelObjects.ConvertAll(i => (ClosedPositionModelItem)i);
            }
        }

        /// <summary>
        /// Gets currently highlighted positions.
        /// If selected item is a group, all positions from this group will be included in returned list.
        /// </summary>
        public List<ClosedPositionModelItem> SelectedItemsHighlightedOnly
        {
            get
            {
                // The same cast over the view model's highlighted-only selection.
                // GridView_ClipboardDataConstructed uses this list to gather instrument data for
                // the clipboard.
                return _gridViewModel.SelectedModelObjectsHighlightedOnly.ConvertAll(i => (ClosedPositionModelItem)i);
            }
        }

        public int DisplayRowCount
        {
            get
            {
                // Adds up DisplayRowCount over the view model's top-level items. An empty grid
                // gives 0.
                return _gridViewModel.TopLevelItems.Sum(item => item.DisplayRowCount);
            }
        }

        #endregion

        public event EventHandler<GridButtonClickedEventArgs> ItemButtonClicked;

        /// <summary>
        /// Raises ItemButtonClicked through the SafeInvoke extension, with this control as the
        /// sender.
        /// </summary>
        private void OnGridButtonClicked(GridButtonClickedEventArgs args)
        {
            ItemButtonClicked.SafeInvoke(this, args);
        }

        /// <summary>
        /// Handles clicks on the details icon column only. The clicked item must be an IGridRowItem
        /// wrapping a position for which IsPositionDetailsAvailable is true. Clicks on any other
        /// kind of grid item, or on any other column, raise nothing.
        /// </summary>
        private void GridView_CellMouseClick(object sender, CellMouseEventArgs e)
        {
            if (e.ColumnName == "ClosedPositionDetails")
            {
                var gridItem = e.GridItem as IGridRowItem;
                if (gridItem != null)
                {
                    var positionModelItem = gridItem.WrappedObject as ClosedPositionModelItem;
                    if (IsPositionDetailsAvailable(positionModelItem))
                    {
                        OnGridButtonClicked(new GridButtonClickedEventArgs
                        {
                            ModelItem = positionModelItem,
                            Column = "ClosedPositionDetails"
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Shows a hand cursor over clickable cells. On the details column this uses the same
        /// availability test as the click handler. Over the context-menu button column the hand
        /// shows for every row.
        /// </summary>
        private void GridView_CellMouseMove(object sender, CellMouseEventArgs e)
        {
            switch (e.ColumnName)
            {
                case "ClosedPositionDetails":
                    var gridItem = e.GridItem as IGridRowItem;
                    if (gridItem != null)
                    {
                        var positionModelItem = gridItem.WrappedObject as ClosedPositionModelItem;
                        if (IsPositionDetailsAvailable(positionModelItem))
                        {
                            Cursor.Current = Cursors.Hand;
                        }
                    }
                    break;
                case "ContextMenuButton":
                    Cursor.Current = Cursors.Hand;
                    break;
            }
        }

        /// <summary>
        /// Returns the grid's persisted layout state so a caller can save it and later pass it to
        /// SetGridState.
        /// </summary>
        public GridViewState GetGridState()
        {
            return GridView.GetState();
        }

        public void SetGridState(GridViewState state)
        {
            GridView.SetState(state);
        }

        public void SelectAll()
        {
            GridView.SelectAll();
        }

        public void CopySelectedItemsToClipboard()
        {
            GridView.CopySelectedItemsToClipboard();
        }

        /// <summary>
        /// HTML export applies the same column setup as any other export.
        /// </summary>
        public override void CustomiseExportViewForHtml(ExportView view)
        {
            CustomiseExportView(view);
        }

        /// <summary>
        /// Prepares an export view. Columns in s_forceFormatColumns take their current grid
        /// formatter. The icon, details and context-menu columns are hidden. Option type, dates,
        /// open/close price and strike get fixed formatters created here, which are separate from
        /// the grid's own instances.
        /// </summary>
        public override void CustomiseExportView(ExportView view)
        {
            // Don't need to set the column formatters since they are default. But the columns might
            // be configured to use different formatters.
            foreach (string columnName in s_forceFormatColumns)
            {
                // A name that is not a column in the grid yields null and is skipped, so export
                // never fails over a missing column.
                GridViewColumn c = GridView.GetColumnByName(columnName);
                if (c != null)
                {
                    view.SetColumnFormatter(columnName, c.Formatter);
                }
            }

            view.SetColumnVisibility("InstrumentTypeIcon", false);
            view.SetColumnVisibility("ClosedPositionDetails", false);
            view.SetColumnVisibility("ContextMenuButton", false);
            view.SetColumnFormatter("OptionType",new OptionTypeFormatter());
            view.SetColumnFormatter("Expiry", new DateFormatter(DateTimeFormatFlags.DateOnly));
            view.SetColumnFormatter("ForwardDate", new DateFormatter(DateTimeFormatFlags.DateOnly));
            view.SetColumnFormatter("OpenPrice", new IPriceFormatter());
            view.SetColumnFormatter("ClosePrice", new IPriceFormatter());
            view.SetColumnFormatter("Strike", new StrikePriceFormatter());

            view.SetMandatoryVisibleColumnHeaders("ForexExoticOptions", "Strike");
        }

        /// <summary>
        /// Finds the grid row wrapping modelItem, takes the bounds of the cell one display position
        /// to the right of the details column in that row, and converts them to screen coordinates.
        /// </summary>
        public Rectangle GetPositionDetailsRectangle(ClosedPositionModelItem modelItem)
        {
            IGridRowItem row = _gridViewModel.FindRowItemForModelItem(modelItem);
            return GridView.RectangleToScreen(
                GridView.GetCellBounds(
                    row.DisplayListIndex,
                    GridView.GetColumnByName("ClosedPositionDetails")
                        .DisplayIndex + 1));
        }

        /// <summary>
        /// Opens the column/group selector as a modal dialog. Before it opens, each dynamic
        /// column's Visible is set to the user's own stored choice, so the dialog lists user
        /// preferences rather than data-driven visibility. After the form is built, dynamic
        /// visibility is reapplied so the grid behind the dialog does not change. On OK, the
        /// dialog's visibility is saved as the user preference and dynamic visibility is recomputed
        /// again. Cancel leaves the stored preferences as they were.
        /// </summary>
        public override void ShowColumnAndGroupSelector(string settingsTabPage)
        {
            // Cleared so that a default-group click from an earlier dialog cannot reset the sort
            // this time.
            _userClickedGroupDefaultButton = false;
            // A snapshot of the dynamic column names, used by all three loops in this method.
            List<string> dynamicColumns = new List<string>(GridView.DynamicFieldVisibility.Keys);
            foreach (string columnName in dynamicColumns)
            {
                GridViewColumn column = GridView.Columns.GetByDataPropertyName(columnName);
                // Puts the user's own visibility choice into Visible so the selector form is built
                // from it.
                column.Visible = GridView.HasUserSetColumnAsVisible(columnName);
            }

            ColumnGroupSelectorForm configurationForm = GridView.GetColumnAndGroupSelector();

            foreach (string columnName in dynamicColumns)
            {
                // Restores the data-driven visibility on the live grid now that the form has
                // captured the user's settings.
                GridView.UpdateDynamicColumnVisibility(columnName);
            }

            configurationForm.DefaultButtonClicked += this.ColumnConfigurationForm_DefaultButtonClicked;
            DialogResult dialogResult = configurationForm.ShowDialog(this);
            if (dialogResult == DialogResult.OK)
            {
                foreach (string columnName in dynamicColumns)
                {
                    GridViewColumn column = GridView.Columns.GetByDataPropertyName(columnName);

                    // Saves what the user ticked as the preference, then lets
                    // UpdateDynamicColumnVisibility combine that preference with the data-driven
                    // state.
                    column.UserPrefferedVisibility = column.Visible;
                    GridView.UpdateDynamicColumnVisibility(columnName);
                }

                // Only the group tab's default button sets this flag; the default grouping is by
                // Market, and here the sort is reset to Instrument ascending to go with it.
                if (_userClickedGroupDefaultButton)
                {
                    _gridViewModel.ApplySorts(
                        new GridSortDescriptions { new GridSortDescription("Instrument", SortOrder.Ascending) });
                }
            }
        }

        /// <summary>
        /// Gives the shared strike/barrier formatter its instrument handler, which reaches the
        /// Strike, LowerBarrier and UpperBarrier columns together.
        /// </summary>
        public void ProvideInstrumentHandler(IInstrumentHandler instrumentHandler)
        {
            _strikeAndBarrierPriceFormatter.InstrumentHandler = instrumentHandler;
        }

        /// <summary>
        /// Collapses every row item in the current display list by calling
        /// SetCollapsedWithoutNotify. Non-row items are skipped. This is the same call
        /// OptimizedRefreshView uses to restore collapse state.
        /// </summary>
        public void CollapseAll()
        {
            foreach (IGridItem gridItem in _gridViewModel.DisplayList)
            {
                if (gridItem is IGridRowItem rowItem)
                {
                    rowItem.SetCollapsedWithoutNotify(true);
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Full rebuild: replaces the view model's data source with every item in the list, then
        /// recomputes the dynamic closing-value and conversion columns. It does nothing while no
        /// list is bound.
        /// </summary>
        private void RefreshView()
        {
            if (_positionsList == null)
            {
                return;
            }

            _gridViewModel.SetDatasource(_positionsList.AllItems);
            this.UpdateDynamicPriceColumnVisibility();
        }

        /// <summary>
        /// Picks the update strategy for one ListChanged batch. If more than
        /// MaxNumberOfChangedPositionsToNotifyGrid (100) items were added, or more than 100
        /// removed, the whole source is reloaded; otherwise items are patched one by one. The
        /// updated count plays no part: 101 added forces a rebuild, while 100 added, 100 removed
        /// and any number updated goes the incremental way.
        /// </summary>
        private void RefreshView(
            List<ClosedPositionModelItem> addedPositions,
            List<ClosedPositionModelItem> removedPositions,
            List<ClosedPositionModelItem> updatedPositions)
        {
            if (_positionsList == null)
            {
                return;
            }

            if (addedPositions.Count > Constants.MaxNumberOfChangedPositionsToNotifyGrid ||
                removedPositions.Count > Constants.MaxNumberOfChangedPositionsToNotifyGrid)
            {
                this.RefreshView();
            }
            else
            {
                this.OptimizedRefreshView(addedPositions, removedPositions, updatedPositions);
            }
        }

        /// <summary>
        /// Applies one change batch in place. First it remembers the collapse state of added items
        /// that already have a row under the same ItemId. Then it removes items, adds items
        /// (restoring the remembered collapse state), sends a property-changed notice for each
        /// updated item, and recomputes the dynamic columns. Any exception is logged as a warning
        /// and the grid falls back to a full RefreshView.
        /// </summary>
        private void OptimizedRefreshView(
            List<ClosedPositionModelItem> addedPositions,
            List<ClosedPositionModelItem> removedPositions,
            ICollection<ClosedPositionModelItem> updatedPositions)
        {
            try
            {
                // Maps an added model object to the Collapsed flag of its existing row. Only items
                // whose ItemId is already present get an entry.
                Dictionary<object, bool> collapseState = new Dictionary<object, bool>();

                foreach (ClosedPositionModelItem modelObj in addedPositions)
                {
                    if (_gridViewModel.FindItemForKey(modelObj.ItemId)
                        is IGridRowItem rowObj)
                    {
                        // If the same object appears twice in addedPositions, Add throws. That
                        // lands in the catch below, which falls back to a full rebuild.
                        collapseState.Add(modelObj, rowObj.Collapsed);
                    }
                }

                // Removals are applied before additions, so an item that is both removed and
                // re-added ends up as a fresh row. The second argument is true only when this
                // batch adds nothing.
                _gridViewModel.ItemsRemoved(removedPositions, addedPositions.Count == 0);

                // Called by ItemsAdded for each new row. It reapplies the remembered Collapsed
                // flag without raising change notices; items with no entry keep the view model's
                // default (collapsed).
                var restoreCollapseState = new Action<object, IGridRowItem>((modelObj, rowObj) =>
                {
                    if (collapseState.TryGetValue(modelObj, out var collapsed))
                    {
                        rowObj.SetCollapsedWithoutNotify(collapsed);
                    }
                });

                _gridViewModel.ItemsAdded(addedPositions, restoreCollapseState);

                foreach (ClosedPositionModelItem updatedModelObj in updatedPositions)
                {
                    // Updated items keep their rows; the view model is only told that their
                    // properties changed.
                    _gridViewModel.ItemPropertyChanged(updatedModelObj);
                }

                this.UpdateDynamicPriceColumnVisibility();
            }
            catch (Exception ex)
            {
                // Any failure in the incremental path ends in a full reload, so the grid does not
                // stay half-updated.
                ClientStation.Log.WarnFormat("Exception while ClosedPositions performing optimised RefreshView, falling back to grid rebuild. Details: {0}", ex);

                this.RefreshView();
            }
        }

        /// <summary>
        /// Derives the visibility of three columns from the whole data source. CloseValue and
        /// CloseValueBaseCurrency show if any item has a non-NaN ClosePremiumInstrumentCurrency or
        /// CloseMarketValueInstrumentCurrency. ConversionProfitLossBaseCurrency shows if any item
        /// has ConversionHappening, UsesRealConversionRate and IsCashProduct all true. For example,
        /// item A with premium NaN and market value 12.5 turns on the closing columns. An empty
        /// source turns all three off. Each column also leaves the column selector when off, so the
        /// user cannot pick a column that has no data.
        /// </summary>
        private void UpdateDynamicPriceColumnVisibility()
        {
            if (null == _gridViewModel || _gridViewModel.DataSource == null)
            {
                return;
            }

            bool showClosingPriceColumns = false;
            bool showConversionProfitLoss = false;
            foreach (ClosedPositionModelItem upmi in
                _gridViewModel.DataSource.Cast<ClosedPositionModelItem>())
            {
                if (!double.IsNaN(upmi.ClosePremiumInstrumentCurrency))
                {
                    showClosingPriceColumns = true;
                }

                if (!double.IsNaN(upmi.CloseMarketValueInstrumentCurrency))
                {
                    showClosingPriceColumns = true;
                }

                if (upmi.ConversionHappening && upmi.UsesRealConversionRate && upmi.IsCashProduct)
                {
                    showConversionProfitLoss = true;
                }

                // Once both flags are true no later item can change the outcome, so the scan stops
                // early.
                if (showClosingPriceColumns && showConversionProfitLoss)
                {
                    break;
                }
            }

            GridView.SetDynamicColumnVisibility("CloseValue", showClosingPriceColumns);
            GridView.GetColumnByName("CloseValue").AppearsInColumnSelector = showClosingPriceColumns;

            GridView.SetDynamicColumnVisibility("CloseValueBaseCurrency", showClosingPriceColumns);
            GridView.GetColumnByName("CloseValueBaseCurrency").AppearsInColumnSelector = showClosingPriceColumns;


            GridView.SetDynamicColumnVisibility("ConversionProfitLossBaseCurrency", showConversionProfitLoss);
            GridView.GetColumnByName("ConversionProfitLossBaseCurrency").AppearsInColumnSelector = showConversionProfitLoss;
        }       

        /// <summary>
        /// Builds every column once, in the order they are added, which is the initial
        /// left-to-right order. Several columns are tied to helpers or formatters that need
        /// GridView.ViewModel, which the constructor has already set. The base-currency headers are
        /// first built with Strings.BaseCurrency and replaced when BaseCurrency is set.
        /// </summary>
        private void CreateColumns()
        {
            // The accessor answers InstrumentTypeIcon with the same InstrumentColumnInfo as
            // Instrument; this formatter renders that value as an icon. The column is hidden in
            // export.
            GridViewColumn instrumentTypeIconColumn = GridViewDomainObjectConfig.InstrumentTypeIcon.CreateColumn("InstrumentTypeIcon");
            instrumentTypeIconColumn.Formatter = new InstrumentTypeIconFormatter();
            GridView.Columns.Add(instrumentTypeIconColumn);

            GridViewColumn marketColumn = GridViewDomainObjectConfig.Market.CreateColumn("Market");
            marketColumn.Visible = false;
            GridView.Columns.Add(marketColumn);
            // Market itself stays hidden, and this helper links its sorting to the visible icon
            // column.
            _marketIconSortHelper = new AssociatedColumnsSortHelper(marketColumn, instrumentTypeIconColumn, GridView.ViewModel, GridView);

            GridViewColumn instrumentColumn = GridViewDomainObjectConfig.Instrument.CreateColumn("Instrument");
            // Keeps the formatter that the domain config created and wraps it in an
            // InstrumentFormatter. The column may span into following cells and is always ticked
            // in the column selector.
            IGridItemPropertyFormatter instrumentBaseFormatter = instrumentColumn.Formatter;
            instrumentColumn.Formatter = new InstrumentFormatter(instrumentBaseFormatter);
            instrumentColumn.MaySpan = true;
            instrumentColumn.AlwaysCheckedInColumnSelector = true;
            GridView.Columns.Add(instrumentColumn);

            // The icon column that opens position details. It has an empty header and a 22-pixel
            // width. The accessor returns ItemId for it, and ClosedPositionDetailsImageSource
            // decides whether an icon is drawn. It is hidden in export.
            GridViewColumn positionDetailsColumn = GridViewConfigHelper.CreateColumn(
                string.Empty,
                "ClosedPositionDetails",
                ColumnSetting.Resizable | ColumnSetting.Tooltip | ColumnSetting.Image,
                new PositionDetailsValueFormatter(),
                new PositionDetailsTooltipFormatter());
            positionDetailsColumn.ImageSource = new ClosedPositionDetailsImageSource();
            positionDetailsColumn.DisplayTextForColumnSelector = Strings.HeadingTitlePositionDetails;
            positionDetailsColumn.Width = 22;
            GridView.Columns.Add(positionDetailsColumn);

            GridView.Columns.Add(GridViewDomainObjectConfig.Symbol.CreateColumn("Symbol"));
            GridView.Columns.Add(GridViewDomainObjectConfig.Description.CreateColumn("Description"));

            // A grouped column that holds the option and date sub-columns. Its Name is the
            // localized heading string, and PositionInfoEmptyPropertyProvider finds it by
            // comparing against that same string.
            GridViewGroupedColumn instrumentDetailsColumn = new GridViewGroupedColumn
            {
                Name = Strings.HeadingTitleInstrumentDetails,
                HeaderText = string.Empty,
                DisplayTextForColumnSelector = Strings.HeadingTitleInstrumentDetails,
                AppearsInGroupSelector = false,
                MayBeSpannedOver = true,
            };
            GridView.Columns.Add(instrumentDetailsColumn);

            // The Account column. It starts visible through DynamicFieldVisibility and is toggled
            // by AccountColumnEnabled.
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleAccount, "Account", ColumnSetting.None));

            GridViewColumn forwardDateColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleForwardDate,
                "ForwardDate",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                new DateFormatter(DateTimeFormatFlags.DateOnly));
            GridViewColumn expiryColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleExpiryDate,
                "Expiry",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                new DateFormatter(DateTimeFormatFlags.DateOnly),
                new ExpiryDateToolTipFormatter());
            // Strike and both barrier columns share _strikeAndBarrierPriceFormatter, so
            // ProvideInstrumentHandler reaches all three through one instance.
            GridViewColumn strikeColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleOptionStrike,
                "Strike",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                _strikeAndBarrierPriceFormatter);
            GridViewColumn callPutColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitlePutCallType,
                "CallPut",
                ColumnSetting.None,
                new PutCallTypeFormatter());
            GridViewColumn optionTypeColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleOptionType,
                "OptionType",
                ColumnSetting.None,
                new OptionTypeFormatter());
            GridViewColumn lowerBarrierColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleLowerBarrier,
                "LowerBarrier",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                _strikeAndBarrierPriceFormatter);
            GridViewColumn upperBarrierColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleUpperBarrier,
                "UpperBarrier",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                _strikeAndBarrierPriceFormatter);

            // The order of these Add calls sets the order of the sub-columns inside the grouped
            // column.
            instrumentDetailsColumn.Columns.Add(optionTypeColumn);
            instrumentDetailsColumn.Columns.Add(callPutColumn);
            instrumentDetailsColumn.Columns.Add(strikeColumn);
            instrumentDetailsColumn.Columns.Add(lowerBarrierColumn);
            instrumentDetailsColumn.Columns.Add(upperBarrierColumn);
            instrumentDetailsColumn.Columns.Add(expiryColumn);
            instrumentDetailsColumn.Columns.Add(forwardDateColumn);
            // Registers forward date and expiry as a compatible pair inside the grouped column.
            instrumentDetailsColumn.CompatibleColumns.Add(new GridViewGroupedColumn.CompatibleColumnPair
            {
                ColumnOne = forwardDateColumn,
                ColumnTwo = expiryColumn
            });

            // Open and close value date columns are hidden by default. The accessor returns the
            // raw dates for them, while ForwardDate shows OpenValueDate only for non-spot Forex.
            GridViewColumn openValueDateColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleOpenValueDate,
                "OpenValueDate",
                ColumnSetting.HiddenByDefault | ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                new ValueDateFormatter());
            GridView.Columns.Add(openValueDateColumn);

            GridViewColumn closeValueDateColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleCloseValueDate,
                "CloseValueDate",
                ColumnSetting.HiddenByDefault | ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                new ValueDateFormatter());
            GridView.Columns.Add(closeValueDateColumn);

            GridViewColumn longShortColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleLongShort,
                "LongShort",
                ColumnSetting.None,
                new LongShortFormatter());
            longShortColumn.TooltipTextFormatter = new LongShortTooltipFormatter();
            GridView.Columns.Add(longShortColumn);

            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleAmount,
                "Amount",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                new NonZeroAmountFormatter()));

            // Open and close price columns are built directly as GridViewPriceColumn,
            // right-aligned, with tooltips that ignore the value and show fixed text. Both use the
            // view model's default sort and are left out of the group selector.
            GridViewPriceColumn openPriceColumn = new GridViewPriceColumn
            {
                DataPropertyName = "OpenPrice",
                HeaderText = Strings.HeadingTitleOpenPrice,
                Name = "OpenPrice",
                TooltipTextFormatter = new OpenColumnTooltipFormatter(),
                AppearsInGroupSelector = false,
                ImageSource = null,
                CellStyle = { Alignment = DataGridViewContentAlignment.MiddleRight },
            };
            GridView.Columns.Add(openPriceColumn);

            GridViewPriceColumn closePriceColumn = new GridViewPriceColumn
            {
                DataPropertyName = "ClosePrice",
                HeaderText = Strings.HeadingTitleClosePrice,
                Name = "ClosePrice",
                TooltipTextFormatter = new CloseColumnTooltipFormatter(),
                AppearsInGroupSelector = false,
                ImageSource = null,
                CellStyle = { Alignment = DataGridViewContentAlignment.MiddleRight },
            };
            GridView.Columns.Add(closePriceColumn);

            // Trade P/L in instrument currency starts hidden. Its tooltip formatter is built with
            // tradeProfitLossOnly = true, so it explains the rate P/L without the cost lines.
            GridViewColumn tradeProfitLossColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTradeProfitLoss,
                "TradeProfitLoss",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.Tooltip | ColumnSetting.NumericSort,
                new ProfitLossFormatter());
            tradeProfitLossColumn.Visible = false;
            tradeProfitLossColumn.Width = 90;
            tradeProfitLossColumn.TooltipTextFormatter = new ProfitLossTooltipFormatter("TradeProfitLoss", GridView, true);
            GridView.Columns.Add(tradeProfitLossColumn);

            GridViewColumn tradeProfitLossBaseCurrencyColumn = GridViewConfigHelper.CreateColumn(
                GetTradeProfitLossBaseCurrencyHeaderText(Strings.BaseCurrency),
                "TradeProfitLossBaseCurrency",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                new ProfitLossNoCurrencyFormatter());
            // Programmatic sort mode puts sorting of this column in code, through the sort helper
            // created after it is added.
            tradeProfitLossBaseCurrencyColumn.SortMode = GridViewColumnSortMode.Programmatic;
            // The lambda reads BaseCurrency each time a tooltip is built, so later changes to the
            // base currency show up without rebuilding the column.
            tradeProfitLossBaseCurrencyColumn.TooltipTextFormatter = new ProfitLossBaseCurrencyTooltipFormatter(() => BaseCurrency);
            GridView.Columns.Add(tradeProfitLossBaseCurrencyColumn);
            _tradingProfitLossBaseCurrencyColSortHelper = new OneOffColumnSortHelper(tradeProfitLossBaseCurrencyColumn, GridView.ViewModel);

            GridViewColumn conversionProfitLossBaseCurrencyColumn = GridViewConfigHelper.CreateColumn(
                GetConversionProfitLossBaseCurrencyHeaderText(Strings.BaseCurrency),
                "ConversionProfitLossBaseCurrency",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                new ProfitLossNoCurrencyFormatter());
            conversionProfitLossBaseCurrencyColumn.SortMode = GridViewColumnSortMode.Programmatic;
            conversionProfitLossBaseCurrencyColumn.TooltipTextFormatter = new ProfitLossBaseCurrencyTooltipFormatter(() => BaseCurrency);
            // The user preference is on, but actual visibility is set by
            // UpdateDynamicPriceColumnVisibility from the data.
            conversionProfitLossBaseCurrencyColumn.UserPrefferedVisibility = true;
            GridView.Columns.Add(conversionProfitLossBaseCurrencyColumn);
            _tradingProfitLossBaseCurrencyColSortHelper = new OneOffColumnSortHelper(conversionProfitLossBaseCurrencyColumn, GridView.ViewModel);

            GridViewColumn totalCostsColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleTotalCosts,
                "TotalCosts",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                new TotalCostFormatter());
            totalCostsColumn.Visible = false;
            totalCostsColumn.Width = 90;
            GridView.Columns.Add(totalCostsColumn);

            // Costs in base currency use a formatter with no currency code. The accessor returns
            // null for zero costs, so those cells stay blank.
            GridViewColumn totalCostsBaseCurrencyColumn = GridViewConfigHelper.CreateColumn(
                GetTotalCostsBaseCurrencyHeaderText(Strings.BaseCurrency),
                "TotalCostBaseCurrencys",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                new TotalCostNoCurrencyFormatter());
            totalCostsBaseCurrencyColumn.Width = 90;
            GridView.Columns.Add(totalCostsBaseCurrencyColumn);

            GridViewColumn profitLossColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingProfitLoss,
                "ProfitLoss",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.Tooltip | ColumnSetting.NumericSort,
                new ProfitLossFormatter());
            // Full P/L tooltip (tradeProfitLossOnly = false), which adds the open and close cost
            // lines to the explanation.
            profitLossColumn.TooltipTextFormatter = new ProfitLossTooltipFormatter("ProfitLoss", GridView, false);
            profitLossColumn.Visible = false;
            GridView.Columns.Add(profitLossColumn);

            GridViewColumn profitLossBaseCurrencyColumn = GridViewConfigHelper.CreateColumn(
                GetProfitLossBaseCurrencyHeaderText(Strings.BaseCurrency),
                "ProfitLossBaseCurrency",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                new ProfitLossNoCurrencyFormatter());
            profitLossBaseCurrencyColumn.SortMode = GridViewColumnSortMode.Programmatic;
            profitLossBaseCurrencyColumn.TooltipTextFormatter = new ProfitLossBaseCurrencyTooltipFormatter(() => BaseCurrency);
            GridView.Columns.Add(profitLossBaseCurrencyColumn);

            // Percent price starts hidden and has its own programmatic sort helper.
            GridViewColumn percentPriceColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingPercentPrice,
                "PercentPrice",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                new PercentFormatter(),
                new PercentPriceTooltipFormatter());
            percentPriceColumn.Visible = false;
            GridView.Columns.Add(percentPriceColumn);
            _pctPriceColSortHelper = new OneOffColumnSortHelper(percentPriceColumn, GridView.ViewModel);

            // The user preference is off for both close value columns.
            // UpdateDynamicPriceColumnVisibility also hides them, and removes them from the
            // selector, when no item has closing-value data.
            GridViewColumn closeValueColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleCloseValue,
                "CloseValue",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.Tooltip | ColumnSetting.NumericSort,
                new PremiumFormatter());
            closeValueColumn.UserPrefferedVisibility = false;
            closeValueColumn.TooltipTextFormatter = new PremiumTooltipFormatter(GridView);
            GridView.Columns.Add(closeValueColumn);

            GridViewColumn closeValueBaseCurrencyColumn = GridViewConfigHelper.CreateColumn(
                GetCloseValueBaseCurrencyHeaderText(Strings.BaseCurrency),
                "CloseValueBaseCurrency",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.Tooltip | ColumnSetting.NumericSort,
                new PremiumNoCurrencyFormatter());
            closeValueBaseCurrencyColumn.UserPrefferedVisibility = false;
            closeValueBaseCurrencyColumn.TooltipTextFormatter = new PremiumTooltipFormatter(GridView);
            GridView.Columns.Add(closeValueBaseCurrencyColumn);

            // Pips difference column: hidden at first, sorted programmatically, and descending on
            // its first sort.
            GridViewPriceColumn pipsDifferenceColumn = new GridViewPriceColumn
            {
                DataPropertyName = "PipsDifference",
                HeaderText = Strings.HeadingTitlePipsDifference,
                Name = "PipsDifference",
                Formatter = new DoublePriceWrapperPriceFormatter(false),
                TooltipTextFormatter = new PipsDifferenceTooltipFormatter(),
                SortMode = GridViewColumnSortMode.Programmatic,
                AppearsInGroupSelector = false,
                ImageSource = null,
                InitialSortOrder = SortOrder.Descending,
                CellStyle = { Alignment = DataGridViewContentAlignment.MiddleRight },
                Visible = false,
            };
            GridView.Columns.Add(pipsDifferenceColumn);
            _pctPipsColSortHelper = new OneOffColumnSortHelper(pipsDifferenceColumn, GridView.ViewModel);

            // Lets the grid ask whether the instrument details grouped column is empty for an
            // item.
            GridView.EmptyPropertyProvider = new PositionInfoEmptyPropertyProvider(GridView);

            // Hidden column; the accessor fills it with the opening and closing position ids
            // joined by a space.
            GridViewColumn positionIdsColumn = GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingPositionId,
                "PositionIds",
                ColumnSetting.HiddenByDefault | ColumnSetting.Resizable | ColumnSetting.Sortable);
            positionIdsColumn.Visible = false;
            GridView.Columns.Add(positionIdsColumn);

            // Both execution time columns show the date through a DynamicDateFormatter bound to
            // the view model and the column's property, and show date and time in the tooltip.
            GridViewColumn openExecutionTimeColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleOpenExecutionTime,
                "OpenExecutionTime",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                new DynamicDateFormatter(GridView.ViewModel, "OpenExecutionTime"),
                new DateTimeTooltipFormatter(DateTimeFormatType.DateAndTime, DateTimeToolTipType.Default));
            openExecutionTimeColumn.Visible = true;
            GridView.Columns.Add(openExecutionTimeColumn);

            GridViewColumn closeExecutionTimeColumn = GridViewConfigHelper.CreateColumn(
                Strings.HeadingTitleCloseExecutionTime,
                "CloseExecutionTime",
                ColumnSetting.AlignRight | ColumnSetting.Resizable | ColumnSetting.Sortable | ColumnSetting.NumericSort,
                new DynamicDateFormatter(GridView.ViewModel, "CloseExecutionTime"),
                new DateTimeTooltipFormatter(DateTimeFormatType.DateAndTime, DateTimeToolTipType.Default));
            closeExecutionTimeColumn.Visible = true;
            GridView.Columns.Add(closeExecutionTimeColumn);

            // The context-menu button column cannot be sorted and is kept out of the group
            // selector. It gets a hand cursor on hover and is hidden in export.
            GridView.Columns.Add(new GridViewContextMenuColumn
            {
                HeaderText = string.Empty,
                Name = "ContextMenuButton",
                DisplayTextForColumnSelector = Strings.HeadingContextMenu,
                AppearsInGroupSelector = false,
                SortMode = GridViewColumnSortMode.NotSortable,
            });
        }

        #endregion

        #region Base Currency Label Methods
        /// <summary>
        /// The five header helpers each insert the currency text into their resource format string.
        /// The constructor path passes Strings.BaseCurrency; the BaseCurrency setter passes the
        /// real value.
        /// </summary>
        private string GetTradeProfitLossBaseCurrencyHeaderText(string baseCurrency)
        {
            return string.Format(Strings.HeadingTradeProfitLossBaseCurrency1, baseCurrency);
        }

        private string GetConversionProfitLossBaseCurrencyHeaderText(string baseCurrency)
        {
            return string.Format(Strings.HeadingConversionProfitLossBaseCurrency1
                                 , baseCurrency);
        }

        private string GetTotalCostsBaseCurrencyHeaderText(string baseCurrency)
        {
            return string.Format(Strings.HeadingTitleTotalCosts1
                                 , baseCurrency);
        }

        private string GetProfitLossBaseCurrencyHeaderText(string baseCurrency)
        {
            return string.Format(Strings.HeadingProfitLossBaseCurrency1
                                 , baseCurrency);
        }

        private string GetCloseValueBaseCurrencyHeaderText(string baseCurrency)
        {
            return string.Format(Strings.HeadingTitleCloseValue1
                                 , baseCurrency);
        }
        #endregion

        #region Configuration

        /// <summary>
        /// Maps a column's property name to the value shown for a position. Several names share one
        /// value: the four instrument columns all get an InstrumentColumnInfo. A returned null
        /// leaves the cell blank, makes PositionPropertyFormatter return null, and counts as empty
        /// for PositionInfoEmptyPropertyProvider. Names not listed fall through to the base
        /// accessor.
        /// </summary>
        class ClosedPositionsViewItemAccessor : PropertyDescriptorAccessor<ClosedPositionModelItem>
        {
            public override object GetValueTyped(ClosedPositionModelItem positionItem, string propertyName)
            {
                switch (propertyName)
                {
                    case "Instrument":
                    case "InstrumentTypeIcon":
                    case "Symbol":
                    case "Description":

                        return new InstrumentColumnInfo(positionItem.InstrumentData, positionItem.Instrument);

                    case "Market":
                    case "InstrumentCategory":

                        return positionItem.InstrumentCategory;

                    case "LongShort":

                        return positionItem.BuySell;

                    case "Amount":

                        // Only positive amounts are shown; zero or negative gives NaN, so 0 and -5
                        // both come out as NaN.
                        return positionItem.Amount > 0 ? positionItem.Amount : double.NaN;

                    case "OpenExecutionTime":

                        return positionItem.OpenExecutionTime;

                    case "CloseExecutionTime":

                        return positionItem.CloseExecutionTime;

                    case "ItemId":

                        return positionItem.ItemId;

                    // Joins the two ids with a space, for example opening 17 and closing 42 give
                    // "17 42".
                    case "PositionIds":

                        return string.Format("{0} {1}"
                            , positionItem.OpeningPositionId
                            , positionItem.ClosingPositionId);

                    case "ClosePrice":

                        return positionItem.ClosePrice;

                    case "CloseValue":

                        // Forex options and anything with the DigitalOption flag show the closing
                        // premium. Otherwise cash products show the closing market value, and
                        // everything else shows null. Both values are in instrument currency here.
                        if (Instrument.IsForexOption(positionItem.InstrumentType) ||
                            (positionItem.InstrumentType & InstrumentTypes.DigitalOption) !=
                            0)
                        {
                            return positionItem.ClosePremiumInstrumentCurrency;
                        }
                        else if (positionItem.IsCashProduct)
                        {
                            return positionItem.CloseMarketValueInstrumentCurrency;
                        }
                        return null;

                    case "CloseValueBaseCurrency":

                        // Same choice as CloseValue but with the base-currency premium and market
                        // value.
                        if (Instrument.IsForexOption(positionItem.InstrumentType) ||
                            (positionItem.InstrumentType & InstrumentTypes.DigitalOption) !=
                            0)
                        {
                            return positionItem.ClosePremium;
                        }
                        else if (positionItem.IsCashProduct)
                        {
                            return positionItem.CloseMarketValue;
                        }
                        return null;

                    case "PercentPrice":

                        return positionItem.PercentPrice;

                    case "ForwardDate":
                        // open forward date is not valid for Forex Spot or Rolling Spot Forex
                        if (positionItem.InstrumentCategory == InstrumentCategory.Forex &&
                            positionItem.InstrumentType != InstrumentTypes.ForexSpot)
                        {
                            return positionItem.OpenValueDate;
                        }

                        return null;

                    case "OpenValueDate":

                        return positionItem.OpenValueDate;

                    case "CloseValueDate":

                        return positionItem.CloseValueDate;

                    case "OpenPrice":

                        return positionItem.OpenPrice;

                    case "Account":

                        return positionItem.AccountDisplayName;

                    case "OptionType":

                        // Null without contract parameters, or when the derived option type is
                        // None, so non-option rows stay blank.
                        if (positionItem.ContractParameters != null)
                        {
                            OptionType optionType = positionItem.GetOptionType(positionItem.InstrumentType);
                            if (optionType == OptionType.None)
                            {
                                return null;
                            }
                            return optionType;
                        }
                        return null;

                    case "LowerBarrier":

                        // A zero barrier is treated as "no barrier" and shown blank; the same
                        // applies to UpperBarrier.
                        if (positionItem.LowerBarrier == 0)
                        {
                            return null;
                        }
                        return positionItem.LowerBarrier;

                    case "UpperBarrier":

                        if (positionItem.UpperBarrier == 0)
                        {
                            return null;
                        }
                        return positionItem.UpperBarrier;

                    case "TradeProfitLoss":

                        return positionItem.RateProfitLossInstrumentCurrency;

                    case "TradeProfitLossBaseCurrency":

                        return positionItem.RateProfitLoss;

                    case "ConversionProfitLossBaseCurrency":

                        return positionItem.ConversionProfitLoss;

                    case "TotalCosts":

                        // Zero costs become null, so the cell is blank and the formatter is
                        // skipped; the base-currency case below follows the same rule.
                        if (positionItem.CostsInstrumentCurrency == 0)
                        {
                            return null;
                        }
                        return positionItem.CostsInstrumentCurrency;

                    case "TotalCostBaseCurrencys":

                        if (positionItem.Costs == 0)
                        {
                            return null;
                        }
                        return positionItem.Costs;

                    case "ProfitLoss":

                        return positionItem.ProfitLossIncludingCostsInstrumentCurrency;

                    case "ProfitLossBaseCurrency":

                        return positionItem.ProfitLossIncludingCosts;

                    case "Expiry":

                        // Expiry is shown for Option or Turbo categories, for forwards with valid
                        // instrument data, for anything with the DigitalOption flag, and for
                        // anything sharing a bit with InstrumentTypes.Forex; all other rows are
                        // null.
                        if (positionItem.InstrumentCategory != InstrumentCategory.Option &&
                            positionItem.InstrumentCategory != InstrumentCategory.Turbo &&
                            ((positionItem.InstrumentType & InstrumentTypes.Forward) != InstrumentTypes.Forward || !positionItem.InstrumentData.IsValid) &&
                            (positionItem.InstrumentType & InstrumentTypes.DigitalOption) == 0 &&
                            (positionItem.InstrumentType & InstrumentTypes.Forex) == 0)
                        {
                            return null;
                        }

                        return positionItem.ExpiryDate;

                    case "Strike":

                        // Strike is shown only for Option or Turbo categories or the DigitalOption
                        // flag.
                        if (positionItem.InstrumentCategory != InstrumentCategory.Option &&
                            positionItem.InstrumentCategory != InstrumentCategory.Turbo &&
                            (positionItem.InstrumentType & InstrumentTypes.DigitalOption) == 0)
                        {
                            return null;
                        }

                        return positionItem.Strike;

                    case "ClosedPositionDetails":

                        // Returns the row key; the details image source ignores this value and
                        // only checks that a model item exists.
                        return positionItem.ItemId;

                    case "CallPut":

                        // PutCallType.None becomes null so non-option rows stay blank.
                        if (positionItem.PutCall == PutCallType.None)
                        {
                            return null;
                        }
                        return positionItem.PutCall;

                    case "PipsDifference":

                        return positionItem.PipsDifference;

                    default:

                        return base.GetValueTyped(positionItem, propertyName);
                }
            }
        }

        /// <summary>
        /// MaxNumberOfChangedPositionsToNotifyGrid is the batch size above which RefreshView
        /// reloads everything instead of patching rows.
        /// </summary>
        static class Constants
        {
            public const int MaxNumberOfChangedPositionsToNotifyGrid = 100;

            public const string ForexExoticOptions = "ForexExoticOptions";
        }

        /// <summary>
        /// Base for position-aware formatters. A null value returns null with no further work.
        /// Otherwise the value is cast to TProperty, which throws if the boxed type differs, and
        /// the model object is cast with "as", so it is null for anything that is not a
        /// ClosedPositionModelItem.
        /// </summary>
        private abstract class PositionPropertyFormatter<TProperty> : IGridItemPropertyFormatter
        {
            public object FormatValue(object propertyValue, object modelObject)
            {
                if (propertyValue == null)
                {
                    return null;
                }

                ClosedPositionModelItem positionModelItem = modelObject as ClosedPositionModelItem;
                TProperty typedPropertyValue = (TProperty)propertyValue;
                return this.FormatValue(typedPropertyValue, positionModelItem);
            }

            protected abstract object FormatValue(TProperty propertyValue, ClosedPositionModelItem modelItem);
        }

        /// <summary>
        /// Tooltip for the close price column; it always returns the same resource text whatever
        /// the price.
        /// </summary>
        private class CloseColumnTooltipFormatter : PositionPropertyFormatter<IPrice>
        {
            protected override object FormatValue(IPrice price, ClosedPositionModelItem modelItem)
            {
                return Strings.ToolTipClosingPriceOfPosition;
            }
        }

        /// <summary>
        /// Tooltip for the open price column; it returns fixed text for any non-null value.
        /// </summary>
        private class OpenColumnTooltipFormatter : PositionPropertyFormatter<object>
        {
            protected override object FormatValue(object propertyValue, ClosedPositionModelItem modelItem)
            {
                return Strings.ToolTipOpenPrice;
            }
        }

        /// <summary>
        /// Builds the explanatory tooltip for the TradeProfitLoss and ProfitLoss columns. The
        /// constructor's column name limits which columns produce text, and tradeProfitLossOnly
        /// picks rate-only P/L without costs versus P/L including costs. Prices are formatted by a
        /// PriceFormatter created here; P/L and amount are formatted with the live ProfitLoss and
        /// Amount column formatters taken from the grid.
        /// </summary>
        private class ProfitLossTooltipFormatter : PositionPropertyFormatter<object>
        {
            private readonly GridView _gridView;
            private readonly string _column;
            private readonly PriceFormatter _priceFormatter;
            private readonly bool _tradeProfitLossOnly;

            public ProfitLossTooltipFormatter(string column, GridView gridView, bool tradeProfitLossOnly)
            {
                _gridView = gridView;
                _column = column;
                _priceFormatter = new PriceFormatter(true);
                _tradeProfitLossOnly = tradeProfitLossOnly;
            }

            protected override object FormatValue(object value, ClosedPositionModelItem modelItem)
            {
                double valueCheckNAN;
                // For IPrice values, an unavailable market price gives a bid-, ask- or no-market
                // message depending on side, and a pending lock price gives a pending message.
                // Neither builds the P/L explanation.
                if (value is IPrice price)
                {
                    valueCheckNAN = price.Value;

                    if (price.PriceType == PriceType.MarketPriceUnavailable)
                    {
                        if (price.MarketSide == MarketSide.Bid)
                        {
                            return ClientStation.Strings.TooltipPriceControlEmptyOrderBookBid;
                        }
                        if (price.MarketSide == MarketSide.Offer)
                        {
                            return ClientStation.Strings.TooltipPriceControlEmptyOrderBookAsk;
                        }
                        return ClientStation.Strings.TooltipPriceControlNoMarket;
                    }

                    if (price.PriceType == PriceType.WebBookLockPriceInProgress)
                    {
                        return ClientStation.Strings.TooltipPriceControlPricePending;
                    }
                }
                else
                {
                    // Non-price values must be boxed doubles; the cast throws for any other type.
                    valueCheckNAN = (double)value;
                }

                StringBuilder sbToolTip = new StringBuilder();

                // A NaN value gives an empty tooltip.
                if (!double.IsNaN(valueCheckNAN))
                {
                    // Only these two column names produce text; any other name passed to the
                    // constructor yields an empty string.
                    if (_column == "ProfitLoss" || _column == "TradeProfitLoss")
                    {
                        switch (_column)
                        {
                            case "ProfitLoss":

                            case "TradeProfitLoss":

                                // Closing Price

                                string closingPriceToolTip = Strings.ToolTipClosingPrice1;

                                if (!string.IsNullOrEmpty(closingPriceToolTip))
                                {
                                    // The first line shows the close price used for the P/L
                                    // calculation, followed by a blank line.
                                    sbToolTip.AppendFormat(closingPriceToolTip, this._priceFormatter.FormatValue(modelItem.ClosePriceForProfitLossCalculation, modelItem));
                                    sbToolTip.Append("\n\n");
                                }

                                // Estimated Sum

                                double closingPrice = modelItem.ClosePriceForProfitLossCalculation;

                                double profitLossValue;
                                if (_tradeProfitLossOnly)
                                {
                                    profitLossValue = modelItem.RateProfitLossInstrumentCurrency;
                                }
                                else
                                {
                                    profitLossValue = modelItem.ProfitLossIncludingCostsInstrumentCurrency;
                                }
                                string profitLossToolTip;
                                // A positive value uses the profit wording; zero and negative
                                // values use the loss wording.
                                if (profitLossValue > 0)
                                {
                                    profitLossToolTip = Strings.ToolTipEstimatedTotalProfit1;
                                }
                                else
                                {
                                    profitLossToolTip = Strings.ToolTipEstimatedTotalLoss1;
                                }

                                // The ProfitLoss column's formatter is used whichever column this
                                // tooltip belongs to. The absolute value is passed, so -250 shows
                                // as 250 under the loss wording.
                                IGridItemPropertyFormatter profitFormatter = _gridView.GetColumnByName("ProfitLoss").Formatter;

                                sbToolTip.AppendFormat(profitLossToolTip
                                    , profitFormatter.FormatValue(Math.Abs(profitLossValue), modelItem)
                                    , "");
                                sbToolTip.Append("\n");

                                // Amount text comes from the Amount column's own formatter, so it
                                // matches the cell.
                                string amount = _gridView.GetColumnByName("Amount")
                                                          .Formatter.FormatValue(modelItem.Amount, modelItem)
                                                          .ToString();
                                string formattedClosePrice = _priceFormatter.FormatValue(closingPrice, modelItem).ToString();
                                string formattedOpenPrice = _priceFormatter.FormatValue(modelItem.Open, modelItem).ToString();

                                // Passed as the final argument to both formats below, always as an
                                // empty string.
                                string conversion = "";

                                // A figure size other than 1.0 picks the five-argument format that
                                // includes the ratio; otherwise the four-argument format without
                                // it is used.
                                if (modelItem.FigureSize != 1.0)
                                {
                                    sbToolTip.AppendFormat(
                                    Strings.ToolTipProfitLossCalculationWithRatio5
                                    , amount, formattedClosePrice
                                    , formattedOpenPrice
                                    , modelItem.FigureSize
                                    , conversion);
                                }
                                else
                                {
                                    sbToolTip.AppendFormat(
                                        Strings.ToolTipProfitLossCalculation4
                                        , amount
                                        , formattedClosePrice
                                        , formattedOpenPrice
                                        , conversion);
                                }

                                // The cost lines appear only for the full P/L tooltip. The open
                                // costs line needs a non-null, non-zero total. For close costs, a
                                // positive total uses subtraction wording and a negative total
                                // uses addition wording with the absolute value. For example, -3.5
                                // is given to Formatting.FormatPrice as 3.5 with 2 decimals.
                                if (!_tradeProfitLossOnly)
                                {
                                    if (modelItem.OpenCostsInstrumentCurrency != null &&
                                        modelItem.OpenCostsInstrumentCurrency.Total != 0)
                                    {
                                        sbToolTip.Append("\n");
                                        sbToolTip.AppendFormat(
                                            Strings.ToolTipOpenCostsSubtraction1
                                            , Formatting.FormatPrice(modelItem.OpenCostsInstrumentCurrency.Total, 2));
                                    }

                                    if (modelItem.CloseCostsInstrumentCurrency != null &&
                                        modelItem.CloseCostsInstrumentCurrency.Total != 0)
                                    {
                                        sbToolTip.Append("\n");
                                        sbToolTip.AppendFormat(
                                            modelItem.CloseCostsInstrumentCurrency.Total > 0
                                                ? Strings.ToolTipCloseCostsSubtraction1
                                                : Strings.ToolTipCloseCostsAdition1
                                            , Formatting.FormatPrice(
                                                Math.Abs(modelItem.CloseCostsInstrumentCurrency.Total),
                                                2));
                                    }
                                }

                                break;
                        }
                    }
                }

                return sbToolTip.ToString();
            }
        }

        /// <summary>
        /// Tooltip for both close value columns. It explains the closing premium for Forex options
        /// and digital options and returns an empty string for every other row, including cash
        /// products that do show a value.
        /// </summary>
        private class PremiumTooltipFormatter : PositionPropertyFormatter<object>
        {
            private readonly GridView _gridView;
            private readonly PriceFormatter _priceFormatter;

            public PremiumTooltipFormatter(GridView gridView)
            {
                _gridView = gridView;
                _priceFormatter = new PriceFormatter(true);
            }

            protected override object FormatValue(object value, ClosedPositionModelItem modelItem)
            {
                if (modelItem == null ||
                    (!Instrument.IsForexOption(modelItem.InstrumentType) &&
                     (modelItem.InstrumentType & InstrumentTypes.DigitalOption) == 0))
                {
                    return string.Empty;
                }

                double valueCheckNAN;
                if (value is IPrice price)
                {
                    valueCheckNAN = price.Value;
                }
                else
                {
                    // As in the P/L tooltip, a non-price value must be a boxed double.
                    valueCheckNAN = (double)value;
                }

                StringBuilder sbToolTip = new StringBuilder();

                if (!double.IsNaN(valueCheckNAN))
                {
                    // The closing price line uses modelItem.Close, while the P/L tooltip uses
                    // ClosePriceForProfitLossCalculation.
                    sbToolTip.AppendFormat(Strings.ToolTipClosingPrice1, _priceFormatter.FormatValue(modelItem.Close, modelItem));
                    sbToolTip.Append("\n\n");

                    // The premium line is always formatted with the CloseValue column's formatter,
                    // even when this tooltip belongs to CloseValueBaseCurrency; it is skipped if
                    // that column or formatter is missing.
                    GridViewColumn closeValueColumn = _gridView.GetColumnByName("CloseValue");
                    if (closeValueColumn != null && closeValueColumn.Formatter != null)
                    {
                        sbToolTip.AppendFormat(
                        Strings.ToolTipPremium1,
                        closeValueColumn.Formatter.FormatValue(valueCheckNAN, modelItem));

                        sbToolTip.Append("\n");
                    }

                    GridViewColumn amountColumn = _gridView.GetColumnByName("Amount");
                    if (amountColumn != null && amountColumn.Formatter != null)
                    {
                        string amount = amountColumn.Formatter.FormatValue(modelItem.Amount, modelItem).ToString();
                        string formattedPrice = _priceFormatter.FormatValue(modelItem.Close, modelItem).ToString();
                        // A figure size other than 1.0 adds the ratio as a third argument to the
                        // calculation line.
                        if (modelItem.FigureSize != 1.0)
                        {
                            sbToolTip.AppendFormat(Strings.ToolTipPremiumCalculationWithRatio3, amount, formattedPrice, modelItem.FigureSize);
                        }
                        else
                        {
                            sbToolTip.AppendFormat(Strings.ToolTipPremiumCalculation2, amount, formattedPrice);
                        }
                    }
                }

                return sbToolTip.ToString();
            }
        }

        /// <summary>
        /// Formats instrument-currency costs together with the item's currency code. Zero costs
        /// never reach it, because the accessor turns them into null.
        /// </summary>
        private class TotalCostFormatter : PositionPropertyFormatter<double>
        {
            protected override object FormatValue(double cost, ClosedPositionModelItem modelItem)
            {
                return Formatting.FormatCurrency(cost, modelItem.InstrumentCurrencyCode, true);
            }
        }

        /// <summary>
        /// Same as TotalCostFormatter but with no currency code, for the base-currency column whose
        /// header already names the currency.
        /// </summary>
        private class TotalCostNoCurrencyFormatter : PositionPropertyFormatter<double>
        {
            protected override object FormatValue(double cost, ClosedPositionModelItem modelItem)
            {
                return Formatting.FormatCurrency(cost, null, true);
            }
        }

        /// <summary>
        /// Hides position details columns by default (if all are empty).
        /// </summary>
        private class PositionInfoEmptyPropertyProvider : IGridItemEmptyColumnProvider
        {
            private readonly GridView _gridView;

            internal PositionInfoEmptyPropertyProvider(GridView gridView)
            {
                _gridView = gridView;
            }

            /// <summary>
            /// Only the instrument details grouped column, found by its localized Name, can be
            /// reported empty. It is empty when every child column's value for the item is null,
            /// and any non-null child makes it non-empty. Every other column is never reported
            /// empty.
            /// </summary>
            public bool IsColumnEmpty(IGridItem gridItem, GridViewColumn column)
            {
                if (column.Name == Strings.HeadingTitleInstrumentDetails)
                {
                    GridViewGroupedColumn groupedColumn = (GridViewGroupedColumn)column;

                    foreach (GridViewColumn childColumn in groupedColumn.Columns)
                    {

                        // This assumes that every childColumn has grid value(property name) defined that is 
                        // known to the PositionPropertyAccessor.
                        object columnValue = _gridView.GetCellValueFromObjectModel(gridItem, childColumn);

                        if (columnValue != null)
                        {
                            return false;
                        }
                    }

                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Draws the details icon in the ClosedPositionDetails column.
        /// </summary>
        private class ClosedPositionDetailsImageSource : IGridItemImageSource
        {
            private readonly Image _icon;

            public ClosedPositionDetailsImageSource()
            {
                // The icon is looked up once, when the image source is constructed, and reused for
                // every row.
                _icon = ClientStation.Resources.Icons.Images[ClientStation.Resources.GetIconIndex((int)IconId.DealingActivityViewGroupIcon)];
            }

            /// <summary>
            /// Returns no image when IsPositionDetailsAvailable is false, so the cell looks empty
            /// and the click and hover handlers also do nothing.
            /// </summary>
            public Image ProvideImage(object propertyValue, object modelObject, GridViewButtonColumn.ButtonCellState buttonCellState = GridViewButtonColumn.ButtonCellState.Normal)
            {
                ClosedPositionModelItem pmi = modelObject as ClosedPositionModelItem;
                bool visible = IsPositionDetailsAvailable(pmi);
                if (!visible)
                {
                    return null;
                }

                return _icon;
            }
        }

        /// <summary>
        /// The one shared test behind the icon, the hand cursor and the click event; it is true for
        /// every non-null model item.
        /// </summary>
        internal static bool IsPositionDetailsAvailable(ClosedPositionModelItem pmi)
        {
            if (pmi == null)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Forwards the grid's layout-state change notice to the control's own persistence event.
        /// </summary>
        private void GridView_PersistenceStateChanged(object sender, EventArgs e)
        {
            this.OnPersistenceStateChanged(e);
        }

        /// <summary>
        /// Close event handler for ClosedPositions class, updates state of BLU display to reflect model change
        /// </summary>
        private void ClosedPositionsChanged_ListChanged(object sender, ClosedPositionsListChangedEventArgs e)
        {
            // The grid is updated first, so the highlighter is handed ItemIds of rows already in
            // the view model. Removed items are never highlighted.
            this.RefreshView(e.AddedPositions, e.RemovedPositions, e.UpdatedPositions);
            if (e.HighlightItems)
            {
                foreach (ClosedPositionModelItem modelItem in e.AddedPositions)
                {
                    _positionItemHighlighter.HighlightItem(modelItem.ItemId);
                }

                foreach (ClosedPositionModelItem modelItem in e.UpdatedPositions)
                {
                    _positionItemHighlighter.HighlightItem(modelItem.ItemId);
                }
            }
        }

        /// <summary>
        /// Applies defaults for the selector tab that is open. The column tab makes every column
        /// visible except Symbol, Market and Description. The group tab replaces any grouping with
        /// Market alone and records the choice so ShowColumnAndGroupSelector can reset the sort
        /// after OK. Exceptions are logged and not rethrown.
        /// </summary>
        private void ColumnConfigurationForm_DefaultButtonClicked(object sender, EventArgs e)
        {
            try
            {
                if (sender is ColumnGroupSelectorForm colGrpSelForm)
                {
                    if (colGrpSelForm.CurrentTab == ColumnGroupSelectorForm.VisibleTab.ColumnSelector)
                    {
                        foreach (ColumnState columnState in colGrpSelForm.ColumnSelector.Columns)
                        {
                            bool visible = columnState.ColumnName != "Symbol" && columnState.ColumnName != "Market" && columnState.ColumnName != "Description";
                            columnState.SetVisible(visible);
                        }
                    }
                    else
                    {   // We est up a default grouping for this grid.
                        GroupSelector groupSel = colGrpSelForm.GroupSelector;
                        groupSel.GroupedColumns.Clear();
                        GroupSelector.ColumnDefinition market = groupSel.AllColumns.FindByName("Market");
                        groupSel.GroupedColumns.Add(market);
                        _userClickedGroupDefaultButton = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ClientStation.Log.Error("ClosedPositionsGridView::ColumnConfigurationForm_DefaultButtonClicked error", ex);
            }
        }

        /// <summary>
        /// Colors negative values in P/L, cost, percent and pips cells. Selected rows return early
        /// and keep the selection colors. Money columns are rounded to 0 decimals before the sign
        /// check, so small negatives that round to zero stay uncolored. PercentPrice and
        /// PipsDifference are checked unrounded.
        /// </summary>
        private void GridView_CellStyling(object sender, CellStylingEventArgs e)
        {
            var cell = e.GridItem as IGridRowItem;
            if (cell != null)
            {
                var positionModelItem = cell.WrappedObject as ClosedPositionModelItem;
                if (cell.IsSelected)
                {
                    return;
                }

                switch (e.ColumnName)
                {
                    case "TradeProfitLoss":
                        if (HighlightNegativeValue(Rounding.RoundToDecimals(positionModelItem.RateProfitLossInstrumentCurrency, 0)))
                        {
                            e.CellStyle.ForeColor = (ClientStation.Resources.GetColor(ColorType.Negative)); ;
                        }
                        break;
                    case "TradeProfitLossBaseCurrency":
                        if (HighlightNegativeValue(Rounding.RoundToDecimals(positionModelItem.RateProfitLoss, 0)))
                        {
                            e.CellStyle.ForeColor = (ClientStation.Resources.GetColor(ColorType.Negative));
                        }
                        break;
                    case "ConversionProfitLossBaseCurrency":
                        if (HighlightNegativeValue(Rounding.RoundToDecimals(positionModelItem.ConversionProfitLoss, 0)))
                        {
                            e.CellStyle.ForeColor = (ClientStation.Resources.GetColor(ColorType.Negative));
                        }
                        break;
                    case "TotalCosts":
                        if (HighlightNegativeValue(Rounding.RoundToDecimals(positionModelItem.CostsInstrumentCurrency, 0)))
                        {
                            e.CellStyle.ForeColor = (ClientStation.Resources.GetColor(ColorType.Negative));
                        }
                        break;
                    case "TotalCostBaseCurrencys":
                        if (HighlightNegativeValue(Rounding.RoundToDecimals(positionModelItem.Costs, 0)))
                        {
                            e.CellStyle.ForeColor = (ClientStation.Resources.GetColor(ColorType.Negative));
                        }
                        break;
                    case "ProfitLoss":
                        if (HighlightNegativeValue(Rounding.RoundToDecimals(positionModelItem.ProfitLossIncludingCostsInstrumentCurrency, 0)))
                        {
                            e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.Negative);
                        }
                        break;
                    case "ProfitLossBaseCurrency":
                        if (HighlightNegativeValue(Rounding.RoundToDecimals(positionModelItem.ProfitLossIncludingCosts, 0)))
                        {
                            e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.Negative);
                        }
                        break;
                    case "PercentPrice":
                        if (HighlightNegativeValue(positionModelItem.PercentPrice))
                        {
                            e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.Negative);
                        }
                        break;
                    case "PipsDifference":
                        // if the pips column is set to be used and the pips value when calculated is negative, set the color to red
                        if (HighlightNegativeValue(positionModelItem.PipsDifference.Value))
                        {
                            e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.Negative);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Check value whether it should high lighted by negative value
        /// </summary>
        /// <param name="value">the object that should be test</param>
        /// <returns>true or false</returns>
        private static bool HighlightNegativeValue(double value)
        {
            return (value < 0 ? true : false);
        }

        /// <summary>
        /// Set data in drang&amp;drop data object
        /// </summary>
        /// <param name="sender">sender of event</param>
        /// <param name="e">grid row drag event arguments</param>
        private void GridView_ClipboardDataConstructed(object sender, ClipboardDataConstructedArgs e)
        {
            this.SetDataToClipboard(e.ClipboardData);

            List<InstrumentPersistData> instrumentPersistData =
                new List<InstrumentPersistData>();

            List<ContractParameters> contractParameters =
                new List<ContractParameters>();

            foreach (ClosedPositionModelItem item in this.SelectedItemsHighlightedOnly)
            {
                if (item.InstrumentData != null)
                {
                    instrumentPersistData.Add(item.InstrumentData.GetPersistData());
                    contractParameters.Add(item.ContractParameters);
                }
            }

            // Each array is stored under its own type through SetData.
            e.ClipboardData.SetData(instrumentPersistData.ToArray());

            e.ClipboardData.SetData(contractParameters.ToArray());
        }

        private void GridView_RowDragged(object sender, RowDraggedEventArgs e)
        {
            // Drag data is the same selection content the grid builds for the clipboard.
            e.DragData = this.GridView.GetSelectedItemsForClipboard();
        }

        /// <summary>
        /// Detaches from the bound list so it no longer calls into this disposed control, and
        /// disposes every sort helper that was created before the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_positionsList != null)
                {
                    _positionsList.ListChanged -= this.ClosedPositionsChanged_ListChanged;
                }

                if (_marketIconSortHelper != null)
                {
                    _marketIconSortHelper.Dispose();
                }

                if (_tradingProfitLossBaseCurrencyColSortHelper != null)
                {
                    _tradingProfitLossBaseCurrencyColSortHelper.Dispose();
                }

                if (_pctPriceColSortHelper != null)
                {
                    _pctPriceColSortHelper.Dispose();
                }
                if (_pctPipsColSortHelper != null)
                {
                    _pctPipsColSortHelper.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
