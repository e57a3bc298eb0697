/*
 * Shows a list of price alerts in a grid and re-raises the grid's user actions as this control's
 * own events. Assigning PriceAlerterList loads all of its items into an object view model and
 * subscribes to the list's change and price events. Those events are then turned into incremental
 * add, remove and property-change calls on that view model. In the other direction, a visible-rows
 * observer reports which alerts are on screen back to the assigned list. Columns are built once in
 * the constructor and grouped by a hidden market column. Selection, clipboard and drag actions
 * read the selected alerts through the view model, while double-clicks are split by column into
 * two events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.PriceManager;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Modules.Properties;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public class PriceAlerterGridView : GridViewUserControl
    {
        /// <summary>
        /// The single view model for the grid, set once in the constructor. It receives both the
        /// full reload from RefreshView and the incremental changes from the list's events.
        /// </summary>
        private readonly ObjectViewModel<PriceAlerterModelItem> _gridViewModel;
        /// <summary>
        /// The currently attached list. Its ListChanged and PriceChanged handlers stay attached
        /// only while it is assigned here, and the visible-rows handler writes back to it.
        /// </summary>
        private PriceAlertsList _priceAlerterList;
        private GridViewVisibleRowsObserver<PriceAlerterModelItem> _visibleRowsObserver;


        /// <summary>
        /// Created in CreateColumns and disposed in Dispose; it is given the hidden market column
        /// and the icon column together, along with the view model and the grid.
        /// </summary>
        private AssociatedColumnsSortHelper _marketIconSortHelper;

        /// <summary>
        /// Null when there is no current grid item, when that item is not an IGridRowItem, or when
        /// its wrapped object is not a PriceAlerterModelItem, so callers must check for null.
        /// </summary>
        public PriceAlerterModelItem CurrentAlert => (GridView.CurrentGridItem as IGridRowItem)?.WrappedObject as PriceAlerterModelItem;

        public IEnumerable<PriceAlerterModelItem> SelectedAlerts
        {
            // An iterator, so the view model's selection is read afresh each time the sequence is
            // enumerated rather than captured when the property is read.
            get
            {
                foreach (PriceAlerterModelItem modelObject in _gridViewModel.SelectedModelObjects)
                {
                    yield return modelObject;
                }
            }
        }


        public PriceAlerterGridView()
        {
            _gridViewModel = new ObjectViewModel<PriceAlerterModelItem>(new PriceAlerterPropertyAccessor());
            // The key is given as a property name string, so renaming that property on the model
            // item would not be caught at compile time.
            _gridViewModel.RowKeyPropertyName = "AlertDefinitionID";
            _gridViewModel.PropertyAccessor = new PriceAlerterPropertyAccessor();

            // The view model must be on GridView before CreateColumns runs, because CreateColumns
            // passes GridView.ViewModel to the market sort helper.
            GridView.ViewModel = _gridViewModel;

            _gridViewModel.SelectionChanged += GridViewModel_SelectionChanged;

            GridView.CellValuePushed += GridView_CellValuePushed;
            GridView.CellDoubleClick += GridView_CellDoubleClick;
            GridView.ClipboardDataConstructed += GridView_ClipboardDataConstructed;
            GridView.RowDragged += GridView_RowDragged;

            GridView.PersistenceStateChanged += GridView_PersistenceStateChanged;

            // Drop is enabled here so that drags over the grid can reach the DragEnterGrid and
            // DragDropGrid handlers subscribed next.
            GridView.AllowDrop = true;

            GridView.DragDropGrid += GridView_DragDropGrid;
            GridView.DragEnterGrid += GridView_DragEnterGrid;

            CreateColumns();
            // Grouping refers to the Market column by name, so it can only be applied after
            // CreateColumns has added that hidden column.
            _gridViewModel.ApplyGroups(
                new GridGroupDescriptions
                {
                    new GridGroupDescription(
                        PriceAlerterGridColumn.Market.ToString(),
                        SortOrder.Ascending)
                });

            // The observer is hooked up last, after the columns and grouping exist; its reports
            // are ignored by the handler until a list is assigned.
            _visibleRowsObserver = new GridViewVisibleRowsObserver<PriceAlerterModelItem>(GridView);
            _visibleRowsObserver.RowsChanged += VisibleRowsObserver_RowsChanged;
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches the handlers this control put on the observer and the list, so they stop
            // calling back into a disposed control. The sort helper is created here, so it is
            // disposed here.
            if (disposing)
            {
                if (_visibleRowsObserver != null)
                {
                    _visibleRowsObserver.RowsChanged -= VisibleRowsObserver_RowsChanged;
                    _visibleRowsObserver = null;
                }

                if (_marketIconSortHelper != null)
                {
                    _marketIconSortHelper.Dispose();
                    _marketIconSortHelper = null;
                }

                // The list reference itself is kept; only the two subscriptions are removed.
                if (_priceAlerterList != null)
                {
                    _priceAlerterList.ListChanged -= PriceAlerterList_ListChanged;
                    _priceAlerterList.PriceChanged -= PriceAlerterList_PriceChanged;
                }

            }

            base.Dispose(disposing);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public PriceAlertsList PriceAlerterList
        {
            get
            {
                return _priceAlerterList;
            }

            set
            {
                // Unsubscribes from the previous list first, so a replaced list no longer drives
                // this grid.
                if (_priceAlerterList != null)
                {
                    _priceAlerterList.ListChanged -= PriceAlerterList_ListChanged;
                    _priceAlerterList.PriceChanged -= PriceAlerterList_PriceChanged;
                }

                _priceAlerterList = value;

                // Assigning null leaves the grid showing the rows from the old list, because
                // RefreshView is only called for a non-null list.
                if (_priceAlerterList != null)
                {
                    _priceAlerterList.ListChanged += PriceAlerterList_ListChanged;
                    _priceAlerterList.PriceChanged += PriceAlerterList_PriceChanged;

                    // A full reload after subscribing; later changes arrive incrementally through
                    // ListChanged and PriceChanged.
                    RefreshView();
                }
            }
        }



        private void RefreshView()
        {
            if (_priceAlerterList == null)
            {
                return;
            }

            // Replaces the view model's whole data source with the list's AllItems. This runs only
            // when a list is assigned, never for individual changes.
            _gridViewModel.SetDatasource(_priceAlerterList.AllItems);
        }

        /// <summary>
        /// These forwarders re-raise the inner grid's events with this control as sender, so
        /// callers subscribe here instead of on GridView.
        /// </summary>
        private void GridView_PersistenceStateChanged(object sender, System.EventArgs e)
        {
            OnPersistenceStateChanged(e);
        }

        private void GridView_DragDropGrid(object sender, DragOverGridEventArgs e)
        {
            OnDragDropGrid(e);
        }

        private void GridView_DragEnterGrid(object sender, DragEventArgs e)
        {
            OnDragEnterGrid(e);
        }

        public event System.EventHandler<DragEventArgs> DragEnterGrid;

        public event System.EventHandler<DragOverGridEventArgs> DragDropGrid;


        private void OnDragDropGrid(DragOverGridEventArgs e)
        {
            DragDropGrid.SafeInvoke(this, e);
        }

        private void OnDragEnterGrid(DragEventArgs e)
        {
            DragEnterGrid.SafeInvoke(this, e);
        }

        private void GridView_CellValuePushed(object sender, CellValuePushedEventArgs args)
        {
            OnCellValuePushed(args);
        }

        public event System.EventHandler<CellValuePushedEventArgs> CellValuePushed;

        private void OnCellValuePushed(CellValuePushedEventArgs args)
        {
            CellValuePushed.SafeInvoke(this, args);
        }

        public event System.EventHandler<AlertClickedEventArgs> TradeMakerIconClicked;

        private void OnTradeMakerIconClicked(AlertClickedEventArgs args)
        {
            TradeMakerIconClicked.SafeInvoke(this, args);
        }

        public event System.EventHandler<AlertClickedEventArgs> AlertDoubleClicked;

        private void OnAlertDoubleClicked(AlertClickedEventArgs args)
        {
            AlertDoubleClicked.SafeInvoke(this, args);
        }


        private void GridView_CellDoubleClick(object sender, CellEventArgs e)
        {
            // The double-clicked item from the event is used, not the current row; items that are
            // not IGridRowItem are ignored.
            var gridItem = e.GridItem as IGridRowItem;

            if (gridItem != null)
            {
                // A hard cast, unlike CurrentAlert, which uses as. The wrapped object of a row
                // must be a PriceAlerterModelItem, or this throws InvalidCastException.
                var item = (PriceAlerterModelItem)gridItem.WrappedObject;

                // A double-click on the market icon column raises TradeMakerIconClicked, and a
                // double-click on any other column raises AlertDoubleClicked. A single
                // double-click never raises both.
                if (e.ColumnName == PriceAlerterGridColumn.MarketIcon.ToString())
                {
                    OnTradeMakerIconClicked(new AlertClickedEventArgs(item));
                }
                else
                {
                    OnAlertDoubleClicked(new AlertClickedEventArgs(item));
                }
            }
        }

        private void GridView_RowDragged(object sender, RowDraggedEventArgs e)
        {
            // Dragging a row carries the same data the grid builds for copying the selection, so a
            // drop target receives what a paste would.
            e.DragData = GridView.GetSelectedItemsForClipboard();
        }

        private void GridView_ClipboardDataConstructed(object sender, ClipboardDataConstructedArgs e)
        {
            // The base clipboard content is set first; the instrument array is then added to the
            // same data object as a further entry.
            SetDataToClipboard(e.ClipboardData);

            var instruments = new List<InstrumentPersistData>();
            // Alerts without instrument data are skipped, so the array can be shorter than the
            // selection, or empty. For example, three selected alerts with one lacking instrument
            // data give two entries.
            foreach (var alert in SelectedAlerts)
            {
                if (alert != null && alert.InstrumentData != null)
                {
                    instruments.Add(alert.InstrumentData.GetPersistData());
                }
            }
            e.ClipboardData.SetData(instruments.ToArray());
        }


        private void PriceAlerterList_ListChanged(object sender, PriceAlerterListChangedEventArgs e)
        {
            var removedItems = e.RemovedItems;
            var addedItems = e.AddedItems;
            // Removals are applied before additions. The second argument is true only when the
            // change adds nothing: two removed and zero added passes true, while one removed and
            // one added passes false.
            _gridViewModel.ItemsRemoved(removedItems, addedItems.Count == 0);
            _gridViewModel.ItemsAdded(addedItems);

            // Updated items are forwarded only when the change neither removed nor added anything.
            // If a change carries additions or removals, its UpdatedItems are not passed to the
            // view model here.
            if (removedItems.Count == 0 && addedItems.Count == 0)
            {
                foreach (var pair in e.UpdatedItems)
                {
                    // No property names are given here, unlike the price handler, which names its
                    // two price columns.
                    _gridViewModel.ItemPropertyChanged(pair, null);
                }
            }
        }


        public event System.EventHandler<System.EventArgs> SelectionChanged;

        private void OnSelectionChanged()
        {
            SelectionChanged.SafeInvoke(this, new System.EventArgs());
        }

        private void GridViewModel_SelectionChanged(object sender, System.EventArgs e)
        {
            OnSelectionChanged();
        }


        private void PriceAlerterList_PriceChanged(object sender, ItemUpdatedEventArgs<PriceAlerterModelItem> e)
        {
            // Only the CurrentValue and DistanceToMarket properties are reported as changed, so a
            // price change refreshes those two columns and not the rest of the row.
            _gridViewModel.ItemPropertiesChanged(e.UpdatedItem, new List<string>
            {
                PriceAlerterGridColumn.CurrentValue.ToString(),
                PriceAlerterGridColumn.DistanceToMarket.ToString()
            });
        }

        private void VisibleRowsObserver_RowsChanged(object sender, VisibleRowsChangedEventArgs<PriceAlerterModelItem> e)
        {
            // Passes the rows currently on screen back to the list. This runs whenever the visible
            // rows change, and does nothing while no list is assigned.
            if (_priceAlerterList != null)
            {
                _priceAlerterList.ItemsInView = e.VisibleModelItems;
            }
        }

        private void CreateColumns()
        {

            // The icon column has no entry in the column selector and uses custom sorting. The
            // sort helper is built for it below, once the hidden market column exists.
            var imageColumn = GridViewConfigHelper.CreateImageColumn(
                PriceAlerterGridColumn.MarketIcon,
                ColumnSetting.NoColumnSelector,
                new TradeTypeIconFormatter(),
                new TradeMakerTooltipFormatter());
            imageColumn.HeaderCell.ToolTipText = Strings.GridColumnMarket;
            imageColumn.SortMode = GridViewColumnSortMode.Custom;
            // Width and minimum width are both 22, so the user cannot narrow the icon column below
            // that.
            imageColumn.Width = imageColumn.MinimumWidth = 22;
            imageColumn.CellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            imageColumn.CellStyle.ImageScalingMode = ImageScalingMode.StretchImage;
            imageColumn.FixedDisplayIndex = 1;
            GridView.Columns.Add(imageColumn);

            var marketColumn = GridViewDomainObjectConfig.Market.CreateColumn(
                PriceAlerterGridColumn.Market);
            // Hidden but still needed: the constructor groups by it, and the sort helper pairs it
            // with the icon column.
            marketColumn.Visible = false;
            GridView.Columns.Add(marketColumn);

            _marketIconSortHelper = new AssociatedColumnsSortHelper(marketColumn, imageColumn, GridView.ViewModel, GridView);

            GridView.Columns.Add(GridViewDomainObjectConfig.Instrument.CreateColumn(
                PriceAlerterGridColumn.Instrument));

            var column = GridViewConfigHelper.CreateColumn(
                Strings.GridColumnType,
                PriceAlerterGridColumn.Type,
                ColumnSetting.Visible,
                new TypeFormatter());
            GridView.Columns.Add(column);


            column = GridViewConfigHelper.CreateColumn(
                Strings.GridColumnCondition,
                PriceAlerterGridColumn.Condition,
                ColumnSetting.Visible,
                new ConditionFormatter());
            column.CellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            GridView.Columns.Add(column);

            var priceColumn = GridViewConfigHelper.CreatePriceColumn(
                Strings.GridColumnValue,
                PriceAlerterGridColumn.Value,
                new ValueFormatter());
            // Tooltips are turned off for the value column.
            priceColumn.TooltipTextFormatter = null;
            GridView.Columns.Add(priceColumn);

            // Repeat and Active are built directly as checkbox columns. Each is bound by
            // DataPropertyName, has no formatter and is left out of the group selector.
            var repeatColumn = new GridViewCheckBoxColumn();
            repeatColumn.HeaderText = Strings.GridColumnRepeat;
            repeatColumn.Name = Strings.GridColumnRepeat;
            repeatColumn.AppearsInGroupSelector = false;
            repeatColumn.DataPropertyName = PriceAlerterGridColumn.Repeat.ToString();
            repeatColumn.Formatter = null;
            repeatColumn.SortMode = GridViewColumnSortMode.Label;
            column = repeatColumn;
            GridView.Columns.Add(column);


            // ActiveString is the column that can be grouped on, and it is created without a
            // column selector entry. The Active checkbox column below names it as its
            // AssociatedGroupingColumn.
            var groupingColumn = GridViewConfigHelper.CreateColumn(
                Strings.GridColumnActive,
                PriceAlerterGridColumn.ActiveString,
                ColumnSetting.NoColumnSelector,
                new ActiveStringFormatter());
            GridView.Columns.Add(groupingColumn);

            var activeColumn = new GridViewCheckBoxColumn();
            activeColumn.HeaderText = Strings.GridColumnActive;
            activeColumn.Name = Strings.GridColumnActive;
            activeColumn.AppearsInGroupSelector = false;
            activeColumn.DataPropertyName = PriceAlerterGridColumn.Active.ToString();
            activeColumn.Formatter = null;
            activeColumn.SortMode = GridViewColumnSortMode.Label;
            activeColumn.AssociatedGroupingColumn = groupingColumn;
            column = activeColumn;
            GridView.Columns.Add(column);

            var commentColumn = new GridViewTextBoxPopupColumn(Properties.Resources.ShowComment, Properties.Resources.ShowComment, Properties.Resources.NoComment, Properties.Resources.NoComment);
            commentColumn.HeaderText = Strings.GridColumnComment;
            commentColumn.Name = Strings.GridColumnComment;
            commentColumn.AppearsInGroupSelector = false;
            commentColumn.DataPropertyName = PriceAlerterGridColumn.Comment.ToString();
            commentColumn.SortMode = GridViewColumnSortMode.Label;
            column = commentColumn;
            column.CellStyle.ImageAlignment = DataGridViewContentAlignment.MiddleCenter;
            GridView.Columns.Add(column);

            column = GridViewConfigHelper.CreateColumn(
                Strings.GridColumnExpiry,
                PriceAlerterGridColumn.ExpiryDate,
                ColumnSetting.VisibleWithColumnSelector,
                new ExpiryDateStringFormatter(),
                new ExpireDateTooltipFormatter());
            GridView.Columns.Add(column);

            // CurrentValue and DistanceToMarket are the two columns the PriceChanged handler
            // refreshes. Both use CurrentValueFormatter and have OnlyShowValidPrices off, but only
            // CurrentValue shows price movement.
            var currentValueColumn = GridViewConfigHelper.CreatePriceColumn(
                Strings.GridColumnCurrentValue,
                PriceAlerterGridColumn.CurrentValue);
            currentValueColumn.SortMode = GridViewColumnSortMode.Label;
            currentValueColumn.OnlyShowValidPrices = false;
            currentValueColumn.ShowPriceMovement = true;

            currentValueColumn.CellStyle.ImageScalingMode = ImageScalingMode.StretchImage;
            currentValueColumn.Formatter = new CurrentValueFormatter();

            GridView.Columns.Add(currentValueColumn);



            var distanceColumn = GridViewConfigHelper.CreatePriceColumn(
                Strings.GridColumnDistance,
                PriceAlerterGridColumn.DistanceToMarket);
            distanceColumn.SortMode = GridViewColumnSortMode.Label;
            distanceColumn.OnlyShowValidPrices = false;

            distanceColumn.CellStyle.ImageScalingMode = ImageScalingMode.StretchImage;
            distanceColumn.Formatter = new CurrentValueFormatter();

            GridView.Columns.Add(distanceColumn);
            column = GridViewConfigHelper.CreateColumn(
                Strings.GridColumnAccount,
                PriceAlerterGridColumn.Account,
                ColumnSetting.VisibleWithColumnSelector);
            GridView.Columns.Add(column);
        }

        public override void CustomiseExportView(ExportView view)
        {
            // The export drops the icon column and reuses the on-screen formatters of four
            // columns, looked up by name. It then sets one shared ExportViewPriceFormatter on the
            // three price-valued columns by their data property names.
            view.SetColumnVisibility(PriceAlerterGridColumn.MarketIcon.ToString(), false);

            view.SetColumnFormatter(PriceAlerterGridColumn.Instrument.ToString(), GridView.GetColumnByName(PriceAlerterGridColumn.Instrument.ToString()).Formatter);
            view.SetColumnFormatter(PriceAlerterGridColumn.ExpiryDate.ToString(), GridView.GetColumnByName(PriceAlerterGridColumn.ExpiryDate.ToString()).Formatter);
            view.SetColumnFormatter(PriceAlerterGridColumn.Condition.ToString(), GridView.GetColumnByName(PriceAlerterGridColumn.Condition.ToString()).Formatter);
            view.SetColumnFormatter(PriceAlerterGridColumn.Value.ToString(), GridView.GetColumnByName(PriceAlerterGridColumn.Value.ToString()).Formatter);

            var exportViewPriceFormatter = new ExportViewPriceFormatter();
            view.SetColumnFormatterByDataPropertyName(
                PriceAlerterGridColumn.CurrentValue.ToString(),
                exportViewPriceFormatter);


            view.SetColumnFormatterByDataPropertyName(
                PriceAlerterGridColumn.DistanceToMarket.ToString(),
                exportViewPriceFormatter);

            view.SetColumnFormatterByDataPropertyName(
                PriceAlerterGridColumn.Value.ToString(),
                exportViewPriceFormatter);
        }

        public override void ShowColumnAndGroupSelector(string settingsTabPage)
        {
            var columnConfigurationForm = GridView.GetColumnAndGroupSelector();

            // ShowDialog is modal, so DefaultButtonClicked is attached before the form is shown,
            // and the reset logic below runs while the form is open.
            columnConfigurationForm.DefaultButtonClicked += ColumnConfigurationForm_DefaultButtonClicked;

            columnConfigurationForm.ShowDialog(this);
        }

        private void ColumnConfigurationForm_DefaultButtonClicked(object sender, System.EventArgs e)
        {
            var columnConfigurationForm = sender as ColumnGroupSelectorForm;

            if (columnConfigurationForm != null)
            {
                // The default button resets only the tab being shown. On the columns tab, every
                // column in the selector is made visible.
                if (columnConfigurationForm.CurrentTab == ColumnGroupSelectorForm.VisibleTab.Columns)
                {
                    foreach (var columnState in columnConfigurationForm.ColumnSelector.Columns)
                    {
                        columnState.SetVisible(true);
                    }
                }
                else
                {
                    // On the other tab, the sort is applied straight to the view model as
                    // Instrument ascending. Grouping is only reset inside the form's group
                    // selector, to Market alone, matching the constructor's grouping.
                    _gridViewModel.ApplySorts(new GridSortDescriptions
                    {
                        new GridSortDescription(
                            PriceAlerterGridColumn.Instrument.ToString(),
                            SortOrder.Ascending)
                    });

                    var groupSelector = columnConfigurationForm.GroupSelector;
                    groupSelector.GroupedColumns.Clear();

                    // The lookup relies on the hidden Market column that CreateColumns added,
                    // since that column is grouped by name.
                    var marketGroupColumn = groupSelector.AllColumns.FindByName(
                        PriceAlerterGridColumn.Market.ToString());
                    groupSelector.GroupedColumns.Add(marketGroupColumn);

                }
            }


        }

        public void SelectAll()
        {
            GridView.SelectAll();
        }
    }

}
