/*
 * Shows a live list of open orders in a grid and keeps it in step with an OpenOrdersList. The
 * constructor builds an object view model keyed on OrderKey, adds the columns, sorts by
 * instrument, groups by market and installs a linkage provider that nests related orders under
 * their parents. Assigning OpenOrdersList subscribes to its list, price and property events. A
 * list change goes through RefreshView, which either patches the model with the added and removed
 * orders or rebuilds the whole data source, then reports the on-screen items back to the list and
 * recomputes which optional columns show. The nested accessor maps column names to item values,
 * and the nested formatters turn those values into cell text, icons, tooltips and export text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using static Dalneza.FrontEnd.ClientStation.Controls.Grid.View.ColumnSelector;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using Dalneza.FrontEnd.ClientStation.PriceManager;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using DateTimeFormatter = Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter.DateTimeFormatter;
using DelegateFormatter = Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter.DelegateFormatter<double>;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
	public class OpenOrdersGridView : GridViewUserControl
	{
		/// <summary>
		/// Column names passed to ItemPropertiesChanged on every price tick, so only these two
		/// cells of the updated row are recomputed instead of the whole row or grid.
		/// </summary>
		private static readonly List<string> s_priceRelatedColumns = new List<string>() { OpenOrdersGridColumn.DistanceToMarket.ToString(), OpenOrdersGridColumn.Delay.ToString() };
		/// <summary>
		/// Columns whose on-screen formatter CustomiseExportView copies onto an export view, so
		/// exported text matches what the grid shows; a name with no matching grid column is
		/// skipped.
		/// </summary>
		private static readonly OpenOrdersGridColumn[] s_forceFormatColumns = new OpenOrdersGridColumn[] { OpenOrdersGridColumn.Instrument,
																										  OpenOrdersGridColumn.Symbol,
																										  OpenOrdersGridColumn.Description,
																										  OpenOrdersGridColumn.Exchange,
																										  OpenOrdersGridColumn.Sector,
																										  OpenOrdersGridColumn.Price,
																										  OpenOrdersGridColumn.Duration,
																										  OpenOrdersGridColumn.BuySell,
																										  OpenOrdersGridColumn.Relation,
																										  OpenOrdersGridColumn.OrderStatus,
																										  OpenOrdersGridColumn.OrderType,
																										  OpenOrdersGridColumn.OrderDate,
																										  OpenOrdersGridColumn.AlgorithmicOrderStrategy,
																										  OpenOrdersGridColumn.OrderTime,
																										  OpenOrdersGridColumn.OptionExpiry};
		/// <summary>
		/// Limit for the incremental refresh: if either the added or the removed list holds more
		/// than 100 orders, RefreshView(added, removed) falls back to a full rebuild.
		/// DurationTypeToSortOrderInt32 also uses this value as the sort rank of GoodTillCancel.
		/// </summary>
		private const int MaxNumberOfChangedOrdersToNotifyGrid = 100;
		/// <summary>
		/// Starts true to match the constructor, which marks the Account column visible in the
		/// dynamic map; the setter acts only when the value really changes.
		/// </summary>
		private bool _multiAccount = true;
		/// <summary>
		/// Starts true to match the constructor, which marks ClientId and ClientName visible; the
		/// setter acts only on a change.
		/// </summary>
		private bool _multiClient = true;
		/// <summary>
		/// Reports which model items are currently on screen; Dispose unhooks it and sets it to
		/// null.
		/// </summary>
		private GridViewVisibleRowsObserver<IOpenOrdersModelItem> _visibleRowsObserver;
		private readonly ObjectViewModel<IOpenOrdersModelItem> _gridViewModel;
		private readonly GridViewItemHighlighter _itemHighlighter;
		/// <summary>
		/// Given the full item list, link items included, before each refresh so parent and child
		/// lookups match the rows the model is about to build.
		/// </summary>
		private readonly RelatedOrderLinkageProvider _orderLinkageProvider;
		/// <summary>
		/// Kept as a field so LocaleChanged can rebuild its cached status texts after a language
		/// change.
		/// </summary>
		private OrderStatusFormatter _orderStatusFormatter;
		/// <summary>
		/// Created up front so ProvideInstrumentHandler can hand it an instrument handler at any
		/// time after construction.
		/// </summary>
		private readonly StrikePriceFormatter _strikePriceFormatter = new StrikePriceFormatter();
		/// <summary>
		/// Created in CreateColumns and disposed in Dispose.
		/// </summary>
		private AssociatedColumnsSortHelper _marketIconSortHelper;

		public OpenOrdersGridView()
		{
			// OrderKey is the row key that FindItemForKey and the item highlighter look rows up
			// by. Rows start collapsed; SetCollapsedAction and the incremental-refresh callback
			// expand the ones that should be open.
			_gridViewModel = new ObjectViewModel<IOpenOrdersModelItem>
				{
					RowCountMethod = RowCountMethod.GridStyle,
					PropertyAccessor = new OpenOrdersViewItemAccessor(),
					RowKeyPropertyName = OpenOrdersGridColumn.OrderKey.ToString(),
					AreRowsCollapsed = true
				};
			base.GridView.ViewModel = _gridViewModel;

			// Each key here makes a column dynamic: its visibility is decided at run time by the
			// data or by properties such as MultiAccount, MultiClient and BlockTradingAccount.
			// ShowColumnAndGroupSelector walks these same keys to keep user choices apart from the
			// data-driven state.
			base.GridView.DynamicFieldVisibility[OpenOrdersGridColumn.Account.ToString()] = true;
			base.GridView.DynamicFieldVisibility[OpenOrdersGridColumn.AllocationKey.ToString()] = true;
			base.GridView.DynamicFieldVisibility[OpenOrdersGridColumn.PositionBuildUp.ToString()] = true;
			base.GridView.DynamicFieldVisibility[OpenOrdersGridColumn.ClientId.ToString()] = true;
			base.GridView.DynamicFieldVisibility[OpenOrdersGridColumn.ClientName.ToString()] = true;
			base.GridView.DynamicFieldVisibility[OpenOrdersGridColumn.SharePrice.ToString()] = true;
			base.GridView.DynamicFieldVisibility[OpenOrdersGridColumn.TrailingStep.ToString()] = true;
			base.GridView.DynamicFieldVisibility[OpenOrdersGridColumn.TrailingDistanceToMarket.ToString()] = true;
			base.GridView.DynamicFieldVisibility[OpenOrdersGridColumn.StopLimitPrice.ToString()] = true;
			base.GridView.DynamicFieldVisibility[OpenOrdersGridColumn.OptionOpenCloseType.ToString()] = true;

			// The grid's drag events are re-raised by this control through its own DragEnterGrid
			// and DragDropGrid events.
			base.GridView.AllowDrop = true;
			base.GridView.DragEnterGrid += GridView_DragEnterGrid;
			base.GridView.DragDropGrid += GridView_DragDropGrid;
			base.GridView.RowDragged += GridView_RowDragged;
			base.GridView.ClipboardDataConstructed += GridView_ClipboardDataConstructed;
			base.GridView.CellDoubleClick += GridView_CellDoubleClick;

			// Columns are added before the default sort and grouping below, which name the
			// Instrument and Market columns that CreateColumns adds.
			CreateColumns();

			_itemHighlighter = new GridViewItemHighlighter(GridView);

			// Default sort; ShowColumnAndGroupSelector applies it again when the user resets
			// grouping to defaults.
			_gridViewModel.ApplySorts(new GridSortDescriptions { new GridSortDescription(OpenOrdersGridColumn.Instrument.ToString(), SortOrder.Ascending) });

			// Grouping by Market is the default layout, which is why CreateColumns hides the
			// Market column itself.
			_gridViewModel.ApplyGroups(new GridGroupDescriptions {
				new GridGroupDescription(OpenOrdersGridColumn.Market.ToString(), SortOrder.Ascending),
			});

			// The view model asks this provider which rows nest under which; RefreshView refills
			// it with the current orders.
			_orderLinkageProvider = new RelatedOrderLinkageProvider();
			_gridViewModel.ItemLinkageProvider = _orderLinkageProvider;

			base.GridView.PersistenceStateChanged += GridView_PersistenceStateChanged;
			base.GridView.CellStyling += GridView_CellStyling;

			_gridViewModel.SelectionChanged += GridViewModel_SelectionChanged;

			// The observer raises RowsChanged as rows scroll into or out of view, which keeps
			// OpenOrdersList.ItemsInView current between refreshes.
			_visibleRowsObserver = new GridViewVisibleRowsObserver<IOpenOrdersModelItem>(GridView);
			_visibleRowsObserver.RowsChanged += VisibleRowsObserver_RowsChanged;
		}

		/// <summary>
		/// Unhooks every handler this control added to the sort helper, visible-rows observer,
		/// order list and grid, so those objects stop calling into a disposed control. Setting
		/// _openOrdersList to null also makes later RefreshView calls return early.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{

				if (_marketIconSortHelper != null)
				{
					_marketIconSortHelper.Dispose();
					_marketIconSortHelper = null;
				}


				if (_visibleRowsObserver != null)
				{
					_visibleRowsObserver.RowsChanged -= VisibleRowsObserver_RowsChanged;
					_visibleRowsObserver = null;
				}
				if (_openOrdersList != null)
				{
					_openOrdersList.ListChanged -= OpenOrdersList_ListChanged;
					_openOrdersList.PriceChanged -= OpenOrdersList_PriceChanged;
					_openOrdersList.PropertyChanged -= OpenOrdersList_PropertyChanged;
					_openOrdersList = null;
				}

				if (base.GridView != null)
				{
					base.GridView.DragEnterGrid -= GridView_DragEnterGrid;
					base.GridView.DragDropGrid -= GridView_DragDropGrid;
					base.GridView.RowDragged -= GridView_RowDragged;
					base.GridView.ClipboardDataConstructed -= GridView_ClipboardDataConstructed;
					base.GridView.CellDoubleClick -= GridView_CellDoubleClick;
					base.GridView.PersistenceStateChanged -= GridView_PersistenceStateChanged;
					base.GridView.CellStyling -= GridView_CellStyling;
				}
			}
			base.Dispose(disposing);
		}

		private void GridView_CellDoubleClick(object sender, CellEventArgs e)
		{
			// A row index of -1 does not address the display list, so such double-clicks raise
			// nothing.
			if (e.RowIndex != -1)
			{
				// Display-list entries that are not IGridRowItem raise no event; for a data row
				// the wrapped order is passed to ItemDoubleClicked.
				IGridRowItem row = GridView.ViewModel.DisplayList[e.RowIndex] as IGridRowItem;
				if (row != null)
				{
					IOpenOrdersModelItem openOrdersObject = (IOpenOrdersModelItem)row.WrappedObject;
					OnItemDoubleClicked(new ItemClickedEventArgs { Item = openOrdersObject });
				}
			}
		}

		#region Contents Refresh

		/// <summary>
		/// Full rebuild. The linkage provider gets the complete list before SetDatasource so parent
		/// lookups work while rows are built. After that the on-screen items and the dynamic
		/// columns are recomputed from the new data. It does nothing while no list is assigned.
		/// </summary>
		private void RefreshView()
		{
			if (_openOrdersList == null)
				return;

			_orderLinkageProvider.Orders = _openOrdersList.AllItemsAndLinkItems;

			_gridViewModel.SetDatasource(_openOrdersList.AllItemsAndLinkItems, SetCollapsedAction);

			UpdateOrdersInView();
			UpdateDynamicPriceColumnVisibility();
		}

		/// <summary>
		/// Called for each row SetDatasource builds: OCO rows are expanded, and every other row
		/// keeps the collapsed default set in the constructor.
		/// </summary>
		private static void SetCollapsedAction(IOpenOrdersModelItem modelObj, IGridRowItem rowObj)
		{
			if (modelObj.OrderRelation == OpenOrderRelation.OCO)
				rowObj.SetCollapsedWithoutNotify(false);
		}

		/// <summary>
		/// Incremental refresh. A null list, or a count over MaxNumberOfChangedOrdersToNotifyGrid
		/// on either side, sends it to the full rebuild. For example 3 added and 1 removed are
		/// patched in place, while 101 added triggers SetDatasource. Any exception during patching
		/// is logged and also ends in a full rebuild.
		/// </summary>
		private void RefreshView(List<IOpenOrdersModelItem> addedOrders, List<IOpenOrdersModelItem> removedOrders)
		{
			if (_openOrdersList == null)
				return;

			if (addedOrders == null || addedOrders.Count > MaxNumberOfChangedOrdersToNotifyGrid ||
				removedOrders == null || removedOrders.Count > MaxNumberOfChangedOrdersToNotifyGrid)
			{
				RefreshView();
				return;
			}

			try
			{
				// The provider is refilled before rows are removed and added, so the new rows can
				// find their parents.
				_orderLinkageProvider.Orders = _openOrdersList.AllItemsAndLinkItems;
				// For each added order whose key already has a row, its collapsed state is saved
				// before removal, so the callback can give the newly added row the same state.
				var collapseState = new Dictionary<IOpenOrdersModelItem, bool>();
				foreach (var addedOrder in addedOrders)
				{
					IGridRowItem row =  _gridViewModel.FindItemForKey(addedOrder.OrderKey) as IGridRowItem;
					if (row != null)
					{
						collapseState.Add(addedOrder, row.Collapsed);
					}
				}
				// Removal runs before addition so an order present in both lists ends up as a
				// single new row.
				_gridViewModel.ItemsRemoved(removedOrders, addedOrders.Count == 0);
				// Runs for each new row: a saved collapsed state is restored first; failing that,
				// OCO rows are expanded as in SetCollapsedAction, and other rows keep the
				// collapsed default.
				var callback = new Action<IOpenOrdersModelItem, IGridRowItem>((modelObj, rowObj) =>
				{
					bool state;
					if (collapseState.TryGetValue(modelObj, out state))
					{
						rowObj.SetCollapsedWithoutNotify(state);
						return;
					}

					if ((modelObj.OrderRelation == OpenOrderRelation.OCO))
						rowObj.SetCollapsedWithoutNotify(false);
				});
				_gridViewModel.ItemsAdded(addedOrders, callback);

				// Visible items and dynamic columns are recomputed just as after a full rebuild.
				UpdateOrdersInView();
				UpdateDynamicPriceColumnVisibility();
			}
			catch (Exception ex)
			{
				// Any failure in the patch path falls back to rebuilding the whole data source, so
				// the grid is rebuilt from the list rather than left half-updated.
				ClientStation.Log.WarnFormat(
					"Exception while OpenOrders performing optimised RefreshView, falling back to grid rebuild. Details: {0}", ex);
				RefreshView();
			}
		}

		/// <summary>
		/// Gives the order list the items currently on screen. OfType keeps only
		/// OpenOrdersModelItem instances, so other IOpenOrdersModelItem implementations are left
		/// out of ItemsInView.
		/// </summary>
		private void UpdateOrdersInView()
		{
			if (_openOrdersList == null)
				return;

			_openOrdersList.ItemsInView = _visibleRowsObserver.GetVisibleModelItems().OfType<OpenOrdersModelItem>();
		}

		#endregion

		#region Events

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool MultiAccount
		{
			get { return _multiAccount; }
			set
			{
				// Repeating the current value returns at once, so the column and grouping are not
				// touched.
				if (_multiAccount == value)
					return;

				_multiAccount = value;

				// The Account column's dynamic visibility and its presence in the group selector
				// both follow the new value.
				GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.Account.ToString(), _multiAccount);
				GridView.Columns[OpenOrdersGridColumn.Account.ToString()].AppearsInGroupSelector = _multiAccount;

				if (GridView.ViewModel == null || GridView.ViewModel.GroupDescriptions == null)
					return;

				// Need to update the model if we remove the account group (fix STON-123976)
				var groupList = GridView.ViewModel.GroupDescriptions;
				// On any change, an existing grouping on Account is removed and the remaining
				// groups are applied again, so the model drops that level.
				var item = groupList.GetGroupDescriptionByPropertyName(OpenOrdersGridColumn.Account.ToString());

				if (item != null)
				{
					groupList.Remove(item);
					GridView.ViewModel.ApplyGroups(groupList);
				}
			}
		}

		private OpenOrdersList _openOrdersList;
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public OpenOrdersList OpenOrdersList
		{
			get { return _openOrdersList; }
			set
			{
				// Handlers on the old list are detached first, so a replaced list no longer drives
				// this grid. Assigning null only detaches and leaves the current rows in place.
				if (_openOrdersList != null)
				{
					_openOrdersList.ListChanged -= OpenOrdersList_ListChanged;
					_openOrdersList.PriceChanged -= OpenOrdersList_PriceChanged;
					_openOrdersList.PropertyChanged -= OpenOrdersList_PropertyChanged;
				}

				_openOrdersList = value;

				if (_openOrdersList != null)
				{
					_openOrdersList.ListChanged += OpenOrdersList_ListChanged;
					_openOrdersList.PriceChanged += OpenOrdersList_PriceChanged;
					_openOrdersList.PropertyChanged += OpenOrdersList_PropertyChanged;

					// The option columns are set before the rebuild; both read the newly assigned
					// list.
					UpdateContractOptionColumnsVisibility();
					RefreshView();
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool MultiClient
		{
			get { return _multiClient; }
			set
			{
				// An unchanged value returns early, leaving column state as it is.
				if (_multiClient == value)
					return;

				_multiClient = value;
				// Client name and id visibility follow the new value; the name column also leaves
				// the column and group selectors, and the id column leaves the column selector.
				GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.ClientName.ToString(), _multiClient);
				GridView.GetColumnByName(OpenOrdersGridColumn.ClientName.ToString()).AppearsInColumnSelector = _multiClient;
				GridView.GetColumnByName(OpenOrdersGridColumn.ClientName.ToString()).AppearsInGroupSelector = _multiClient;
				GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.ClientId.ToString(), _multiClient);
				GridView.GetColumnByName(OpenOrdersGridColumn.ClientId.ToString()).AppearsInColumnSelector = _multiClient;
			}
		}

		/// <summary>
		/// Read only by UpdateDynamicPriceColumnVisibility: NetPosition makes the RelatedPosition
		/// column visible whatever the data, and a change takes effect at the next refresh.
		/// </summary>
		public PositionNettingMode NettingMode { get; set; }

		private bool _blockTradingAccount;
		/// <summary>
		/// Unlike the other setters there is no change check, so every assignment reapplies column
		/// visibility.
		/// </summary>
		public bool BlockTradingAccount
		{
			get { return _blockTradingAccount; }
			set
			{
				_blockTradingAccount = value;
				// While this is true, UpdateDynamicPriceColumnVisibility leaves the
				// PositionBuildUp column to this setter instead of the data.
				GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.AllocationKey.ToString(), _blockTradingAccount);
				GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.PositionBuildUp.ToString(), _blockTradingAccount);
				GridView.GetColumnByName(OpenOrdersGridColumn.AllocationKey.ToString()).AppearsInColumnSelector = _multiClient;
			}
		}

		public List<IOpenOrdersModelItem> SelectedItems
		{
			// Each selected model object is cast to IOpenOrdersModelItem; the result is a new list
			// on each call.
			get { return _gridViewModel.SelectedModelObjects.ConvertAll(i => (IOpenOrdersModelItem)i); }
		}

		public List<IOpenOrdersModelItem> SelectedItemsHighlightedOnly
		{
			// Used by the clipboard handler to collect instrument data for the highlighted
			// selection only.
			get { return _gridViewModel.SelectedModelObjectsHighlightedOnly.ConvertAll(i => (IOpenOrdersModelItem)i); }
		}

		public event EventHandler SelectionChanged;
		protected virtual void OnSelectionChanged()
		{
			// SafeInvoke raises the event with this control as sender.
			SelectionChanged.SafeInvoke(this, EventArgs.Empty);
		}

		public class ItemClickedEventArgs : EventArgs
		{
			public IOpenOrdersModelItem Item { get; set; }
		}

		public event EventHandler<ItemClickedEventArgs> ItemDoubleClicked;

		/// <summary>
		/// Raised from GridView_CellDoubleClick with the order under the clicked row.
		/// </summary>
		protected virtual void OnItemDoubleClicked(ItemClickedEventArgs e)
		{
			if (ItemDoubleClicked != null)
			{
				ItemDoubleClicked(this, e);
			}
		}

		public event EventHandler<System.Windows.Forms.DragEventArgs> DragEnterGrid;
		public event EventHandler<DragOverGridEventArgs> DragDropGrid;

		private void OnDragDropGrid(DragOverGridEventArgs e)
		{
			DragDropGrid.SafeInvoke(this, e);
		}

		private void OnDragEnterGrid(System.Windows.Forms.DragEventArgs e)
		{
			DragEnterGrid.SafeInvoke(this, e);
		}

		/// <summary>
		/// Gives non-working orders an alternate text colour, except on selected rows, which keep
		/// the selection styling.
		/// </summary>
		void GridView_CellStyling(object sender, CellStylingEventArgs e)
		{
			var productTreeItem = e.GridItem as IGridRowItem;
			if (productTreeItem != null)
			{
				IOpenOrdersModelItem openOrdersItem = productTreeItem.WrappedObject as IOpenOrdersModelItem;

				// Select item colour such that it is readable
				if ((openOrdersItem.IsNonWorkingOrder) && (!productTreeItem.IsSelected))
				{
					e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.GridRegularAlt);
				}

			}
		}

		void GridView_DragDropGrid(object sender, Controls.Grid.View.DragOverGridEventArgs e)
		{
			OnDragDropGrid(e);
		}

		void GridView_DragEnterGrid(object sender, System.Windows.Forms.DragEventArgs e)
		{
			OnDragEnterGrid(e);
		}

		/// <summary>
		/// Drag data is the same selection payload used for copying, so dropping and pasting carry
		/// the same content.
		/// </summary>
		private void GridView_RowDragged(object sender, RowDraggedEventArgs e)
		{
			// Constructs the actuall drag data for any drag-drops performed in this grid
			e.DragData = GridView.GetSelectedItemsForClipboard();
		}

		private void GridView_ClipboardDataConstructed(object sender, ClipboardDataConstructedArgs e)
		{
			// Clipboard data for this type is currently constructed in the same way as data for drag/drops
			SetDataToClipboard(e.ClipboardData);

			// Copies order and instrument data into a clipboard object to support drag&drop interoperability
			// e.g. order type text to related order page, or my instruments into trading ticket via drag & drop
			var persistDataList = new List<InstrumentPersistData>();
			// Items without InstrumentData are skipped, so the array can be shorter than the
			// selection or empty.
			foreach (IOpenOrdersModelItem item in SelectedItemsHighlightedOnly)
			{
				if (item.InstrumentData != null)
				{
					persistDataList.Add(item.InstrumentData.GetPersistData());
				}
			}
			e.ClipboardData.SetData(persistDataList.ToArray());
		}

		private void GridView_PersistenceStateChanged(object sender, EventArgs e)
		{
			OnPersistenceStateChanged(e);
		}

		/// <summary>
		/// The grid is refreshed before highlighting so the highlighter can find the new rows by
		/// OrderKey.
		/// </summary>
		private void OpenOrdersList_ListChanged(object sender, OpenOrdersListChangedEventArgs e)
		{
			RefreshView(e.AddedOrders, e.RemovedOrders);

			// Highlight any new items
			if (e.HighlightItems)
			{
				foreach (IOpenOrdersModelItem item in e.AddedOrders)
				{
					_itemHighlighter.HighlightItem(item.OrderKey);
				}
			}
		}

		/// <summary>
		/// Only the HasContractOptions property is acted on; the name is compared as a literal
		/// string.
		/// </summary>
		private void OpenOrdersList_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "HasContractOptions")
			{
				UpdateContractOptionColumnsVisibility();
			}
		}

		private void VisibleRowsObserver_RowsChanged(object sender, VisibleRowsChangedEventArgs<IOpenOrdersModelItem> e)
		{
			// Keeps ItemsInView current as the user scrolls, with the same OfType filter as
			// UpdateOrdersInView.
			_openOrdersList.ItemsInView = e.VisibleModelItems.OfType<OpenOrdersModelItem>();
		}

		private void GridViewModel_SelectionChanged(object sender, EventArgs e)
		{
			OnSelectionChanged();
		}

		/// <summary>
		/// A price tick recomputes only DistanceToMarket and Delay for that one item rather than
		/// refreshing the grid.
		/// </summary>
		private void OpenOrdersList_PriceChanged(object sender, ItemUpdatedEventArgs<OpenOrdersModelItem> e)
		{
			_gridViewModel.ItemPropertiesChanged(e.UpdatedItem, s_priceRelatedColumns);
		}

		#endregion

		#region Columns

		/// <summary>
		/// Create the columns defined by OpenOrdersGridColumn
		/// </summary>
		private void CreateColumns()
		{
            // The instrument-type icon column is kept in a variable because the sort helper below
            // pairs it with the Market column.
            GridViewColumn instrumentTypeIconColumn = GridViewDomainObjectConfig.InstrumentTypeIcon.CreateColumn(OpenOrdersGridColumn.InstrumentTypeIcon);
            GridView.Columns.Add(instrumentTypeIconColumn);

		    var marketColumn = GridViewDomainObjectConfig.Market.CreateColumn(OpenOrdersGridColumn.Market); 
            // Hidden by default because the constructor groups on Market.
            marketColumn.Visible = false; // Defaults to grouped
            GridView.Columns.Add(marketColumn);

            // Ties sorting of the Market column to the instrument-type icon column; the helper is
            // kept so Dispose can release it.
            _marketIconSortHelper = new AssociatedColumnsSortHelper(marketColumn, instrumentTypeIconColumn, GridView.ViewModel, GridView);

            var instrumentColumn = GridViewDomainObjectConfig.Instrument.CreateColumn(OpenOrdersGridColumn.Instrument);
            // Always make the Instrument column appear in the column selector
		    instrumentColumn.AlwaysCheckedInColumnSelector = true;
            GridView.Columns.Add(instrumentColumn);

            GridView.Columns.Add(GridViewDomainObjectConfig.Symbol.CreateColumn(OpenOrdersGridColumn.Symbol));
            GridView.Columns.Add(GridViewDomainObjectConfig.Description.CreateColumn(OpenOrdersGridColumn.Description));

            // A grouped header over the put/call, strike, expiry and forward-date columns; the
            // header itself is not offered for grouping.
            var instrumentDetailsGroup = new GridViewGroupedColumn()
            {
                Name = Strings.InstrumentDetailsColumn,
                HeaderText = Strings.InstrumentDetailsColumn,
                AppearsInGroupSelector = false
            };

            GridView.Columns.Add(instrumentDetailsGroup);

		    // The strike formatter is the shared field so ProvideInstrumentHandler can reach it
		    // later.
		    var strikeColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleStrike, OpenOrdersGridColumn.OptionStrike,
		        ColumnSetting.GroupSelector | ColumnSetting.AllowDecimals | ColumnSetting.AlignRight | ColumnSetting.IsNumeric,
		        _strikePriceFormatter);

            var optionExpiryColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleExpiry, OpenOrdersGridColumn.OptionExpiry,
                ColumnSetting.GroupSelector | ColumnSetting.AllowDecimals | ColumnSetting.AlignRight | ColumnSetting.IsNumeric,
                new DateFormatter(DateTimeFormatFlags.ABSOLUTE_MARKET_TIME));

		    var optionPutCallTypeColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitlePutCallType, OpenOrdersGridColumn.OptionPutCallType,
		        ColumnSetting.DefaultOn, new PutCallTypeFormatter());

		    var forwardDateColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleForwardDate,
                OpenOrdersGridColumn.ForwardDate, ColumnSetting.GroupSelector | ColumnSetting.AllowDecimals | ColumnSetting.AlignRight | ColumnSetting.IsNumeric,
                new DateFormatter(DateTimeFormatFlags.ABSOLUTE_MARKET_TIME));

            instrumentDetailsGroup.Columns.Add(optionPutCallTypeColumn);
            instrumentDetailsGroup.Columns.Add(strikeColumn);
            instrumentDetailsGroup.Columns.Add(optionExpiryColumn);
            instrumentDetailsGroup.Columns.Add(forwardDateColumn);

            instrumentDetailsGroup.CompatibleColumns.Add(new GridViewGroupedColumn.CompatibleColumnPair { ColumnOne = forwardDateColumn, ColumnTwo = optionExpiryColumn });

            GridViewColumn exchangeColumn = GridViewDomainObjectConfig.Exchange.CreateColumn(OpenOrdersGridColumn.Exchange);
            exchangeColumn.Visible = false;
            GridView.Columns.Add(exchangeColumn);

            GridViewColumn sectorColumn = GridViewDomainObjectConfig.Sector.CreateColumn(OpenOrdersGridColumn.Sector);
            sectorColumn.Visible = false;
            GridView.Columns.Add(sectorColumn);

			// Visibility of these three columns is later driven by MultiAccount and MultiClient.
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleAccount, OpenOrdersGridColumn.Account, ColumnSetting.DefaultOn));
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleClientID, OpenOrdersGridColumn.ClientId, ColumnSetting.GroupSelector | ColumnSetting.AlignRight));
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleClientName, OpenOrdersGridColumn.ClientName, ColumnSetting.DefaultOn));

			// type columns
			GridView.Columns.Add(GridViewConfigHelper.CreateImageColumn(OpenOrdersGridColumn.OrderTypeIcon, ColumnSetting.GroupSelector | ColumnSetting.Locked, new OrderTypeIconFormatter()));
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleType, OpenOrdersGridColumn.OrderType, ColumnSetting.AlignLeft, new OrderTypeFormatter()));
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleAlgorithmicOrderStrategy, OpenOrdersGridColumn.AlgorithmicOrderStrategy, ColumnSetting.AlignLeft, new AlgorithmicOrderStrategyIDTypeFormatter()));
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleBuySell, OpenOrdersGridColumn.BuySell, ColumnSetting.DefaultOn, new BuySellFormatter()));
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleOpenCloseType, OpenOrdersGridColumn.OptionOpenCloseType, ColumnSetting.DefaultOn, new OptionOpenCloseTypeFormatter()));
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleAmount, OpenOrdersGridColumn.Amount, ColumnSetting.GroupSelector | ColumnSetting.AllowDecimals | ColumnSetting.AlignRight | ColumnSetting.IsNumeric, new OrderAmountFormatter()));
			
			// No formatter is passed for the order price, and its tooltips are switched off.
			var orderPriceColumn = GridViewConfigHelper.CreatePriceColumn(Strings.HeadingTitlePrice, OpenOrdersGridColumn.Price, null);
		    orderPriceColumn.TooltipTextFormatter = null;
			GridView.Columns.Add(orderPriceColumn);
			
			// Share price is a dynamic column, shown only when some order needs it.
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleSharePrice, OpenOrdersGridColumn.SharePrice, ColumnSetting.GroupSelector | ColumnSetting.AllowDecimals | ColumnSetting.AlignRight | ColumnSetting.IsNumeric, new SharePriceFormatter()));


		    // column format used for "Delay" for extremely compact column
            var delayColumn =GridViewConfigHelper.CreateColumn(
                string.Empty, OpenOrdersGridColumn.Delay, ColumnSetting.GroupSelector|ColumnSetting.IsImage|ColumnSetting.AlignCenter,
				new DelegateFormatter(i => string.Empty));
            // The Delay column has an empty header and a formatter that always returns an empty
            // string; the cell shows an image from OpenOrdersDelayImageSource, the tooltip comes
            // from DelayColumnTooltipFormatter and the selector lists it under the Delay title.
            delayColumn.ImageSource = new OpenOrdersDelayImageSource();
            delayColumn.DisplayTextForColumnSelector = Strings.HeadingTitleDelay;
            delayColumn.Width = 22;
            delayColumn.TooltipTextFormatter = new DelayColumnTooltipFormatter();
            GridView.Columns.Add(delayColumn);


            // distance to market column
			var distanceToMarketColumn = GridViewConfigHelper.CreatePriceColumn(Strings.HeadingTitleDistanceToMarket,  OpenOrdersGridColumn.DistanceToMarket,
				new DistanceToMarketPropertyFormatter());
			// Sorted by cell value, with the delay and no-access markers switched off on this
			// cell; the separate Delay column reports the price state instead.
			distanceToMarketColumn.SortMode = GridViewColumnSortMode.CellValue;
			distanceToMarketColumn.ShowPriceDelay = false;
			distanceToMarketColumn.ShowPriceNoAccessMarker = false;
		    distanceToMarketColumn.TooltipTextFormatter = null;
			GridView.Columns.Add(distanceToMarketColumn);


		    // allocation key column
			var allocationKeyColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleAllocationKeyName, OpenOrdersGridColumn.AllocationKey, ColumnSetting.GroupSelector | ColumnSetting.AlignRight, new AllocationKeyFormatter());
			GridView.Columns.Add(allocationKeyColumn);
			// Sorting uses the formatted text, so keys sort by the name and status text
			// AllocationKeyFormatter produces.
			allocationKeyColumn.SortFormattedValues = true;

            // order status column
            _orderStatusFormatter = new OrderStatusFormatter();
            var orderStatusColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleExternalOrderStatus, OpenOrdersGridColumn.OrderStatus, ColumnSetting.GroupSelector, _orderStatusFormatter);
            // Sorted by display text, so statuses mapped to the same text sort together.
            orderStatusColumn.SortFormattedValues = true;
            GridView.Columns.Add(orderStatusColumn);

			var positionBuildupImageColumn = GridViewConfigHelper.CreateImageColumn(OpenOrdersGridColumn.PositionBuildUp, ColumnSetting.GroupSelector | ColumnSetting.AlignRight, new PositionBuildUpFormatter());
		    positionBuildupImageColumn.HeaderText = Strings.HeadingTitlePositionBuildUp;
		    GridView.Columns.Add(positionBuildupImageColumn);

			// duration column
			var durationColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleDuration, OpenOrdersGridColumn.Duration, ColumnSetting.GroupSelector, new DurationTypeFormatter());
			// Sorting uses DurationComparer, which orders GoodTillDate orders by expiry date
			// instead of by enum value alone.
			durationColumn.PropertyConfig = new PropertyConfig { SortValueComparer = DurationComparer };
			GridView.Columns.Add(durationColumn);

			// Extra Columns
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleStopLimitPrice, OpenOrdersGridColumn.StopLimitPrice, ColumnSetting.GroupSelector | ColumnSetting.AllowDecimals | ColumnSetting.AlignRight | ColumnSetting.IsNumeric, new StopLimitPriceFormatter()));
			// Both trailing columns use NonZeroPriceFormatter, so a zero trailing value shows as
			// an empty cell.
			var trailingDistanceToMarketColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleTrailingDistanceToMarket, OpenOrdersGridColumn.TrailingDistanceToMarket, ColumnSetting.GroupSelector | ColumnSetting.AllowDecimals | ColumnSetting.AlignRight | ColumnSetting.IsNumeric, new NonZeroPriceFormatter());
			trailingDistanceToMarketColumn.SortMode = GridViewColumnSortMode.CellValue;
			GridView.Columns.Add(trailingDistanceToMarketColumn);
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleTrailingStep, OpenOrdersGridColumn.TrailingStep, ColumnSetting.GroupSelector | ColumnSetting.AllowDecimals | ColumnSetting.AlignRight | ColumnSetting.IsNumeric, new NonZeroPriceFormatter()));
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleRemaining, OpenOrdersGridColumn.Remaining, ColumnSetting.GroupSelector | ColumnSetting.AllowDecimals | ColumnSetting.AlignRight | ColumnSetting.IsNumeric, new OrderAmountFormatter()));
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleFilled, OpenOrdersGridColumn.Filled, ColumnSetting.GroupSelector | ColumnSetting.AllowDecimals | ColumnSetting.AlignRight | ColumnSetting.IsNumeric, new OrderAmountFormatter()));
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleOrder, OpenOrdersGridColumn.Order, ColumnSetting.GroupSelector | ColumnSetting.AllowDecimals | ColumnSetting.AlignRight | ColumnSetting.IsNumeric, new DelegateFormatter<int, IOpenOrdersModelItem>(
				delegate(int i, IOpenOrdersModelItem o)
					{
				        // Combination master rows show no order id; every other row shows the id
				        // in the current culture.
				        return (o.OrderRelation == OpenOrderRelation.CombinationChildMaster) ? String.Empty : i.ToString();
					}
				)));
			var relationColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleRelation, OpenOrdersGridColumn.Relation, ColumnSetting.GroupSelector, new OpenOrderRelationFormatter());
			GridView.Columns.Add(relationColumn);
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleRelatedPosition, OpenOrdersGridColumn.RelatedPosition, ColumnSetting.GroupSelector, new RelatedPositionFormatter()));
			var orderTimeColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleOrderTime, OpenOrdersGridColumn.OrderTime, ColumnSetting.GroupSelector | ColumnSetting.AllowDecimals | ColumnSetting.AlignRight | ColumnSetting.IsNumeric, new DateTimeFormatter(), new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter.DateTimeTooltipFormatter(DateTimeFormatType.Local, DateTimeToolTipType.SettlementThenLocalWithType));
			GridView.Columns.Add(orderTimeColumn);
			var tradeIdeaColumn = GridViewConfigHelper.CreateImageColumn(OpenOrdersGridColumn.TradeIdea, ColumnSetting.GroupSelector, new TradeIdeaFormatter());
            tradeIdeaColumn.DisplayTextForColumnSelector = Strings.HeadingTitleTradeIdea;
            // The tooltip shows the social-trade text when SocialTradeRelated is set, the
            // trade-maker text for a positive id, and otherwise nothing; for social trades the
            // accessor supplies 0 as the value.
            tradeIdeaColumn.TooltipTextFormatter = new DelegateFormatter<int, IOpenOrdersModelItem>(
                (i, o) => o.SocialTradeRelated ? Strings.SocialTradePositionOrOrderRelated : i > 0 ? String.Format(Strings.TradeMakerRelated1, i) : String.Empty);
			GridView.Columns.Add(tradeIdeaColumn);
		    // A locked, advanced column whose value is the order's calendar day in the display
		    // time zone, with a relative date formatter.
		    var orderDateColumn = GridViewConfigHelper.CreateColumn(
		        Strings.HeadingTitleOrderTime, OpenOrdersGridColumn.OrderDate, ColumnSetting.Locked | ColumnSetting.IsAdvanced|ColumnSetting.AlignRight,
		        new DateFormatter(DateTimeFormatFlags.RELATIVE),
		        new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter.DateTimeTooltipFormatter(DateTimeFormatType.Market, DateTimeToolTipType.Local));
		    GridView.Columns.Add(orderDateColumn);
			GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleLinkId, OpenOrdersGridColumn.LinkId, ColumnSetting.GroupSelector | ColumnSetting.IsAdvanced| ColumnSetting.AllowDecimals | ColumnSetting.AlignRight | ColumnSetting.IsNumeric, new DelegateFormatter<int, IOpenOrdersModelItem>(
				delegate(int i, IOpenOrdersModelItem o)
				{
					// The link id is shown only for combination orders with a non-zero link id,
					// the same test that UpdateDynamicPriceColumnVisibility and
					// DistanceToMarketPropertyFormatter use.
					if (o.LinkType != LinkType.CombinationOrder || o.LinkId == 0)
					{
						return String.Empty;
					}
					return o.LinkId.ToString();
				})
				));

			// Grouping on order time is pointed at the order-date column, whose values are whole
			// days, rather than at exact times.
			orderTimeColumn.AssociatedGroupingColumn = orderDateColumn;
			var autoGrouper = new GridViewAutoGrouper(GridView);
			autoGrouper.AddAutoGroup(orderTimeColumn, orderDateColumn);
		}

		/// <summary>
		/// Compares two values of the GridOpenOrdersDuration type, returning an integer value between -(max_int) and max_int.
		/// a return value of zero means the objects are equal, a return value not equal to zero indicates that value 1 is bigger or smaller than value 2.
		/// </summary>
		public int DurationComparer(object propertyValue1, object modelObject1, object propertyValue2, object modelObject2)
		{
			// Both casts assume the Duration column's value and model types; any other type
			// throws. Two GoodTillDate orders compare by ExpiryDate. Any other pair compares by
			// rank: GoodForDay is -1, GoodTillCancel is 100, and the rest keep their enum value. A
			// GoodTillDate order against a GoodTillCancel one compares ranks only, and expiry
			// dates play no part.
			DurationType iDuration = (DurationType)propertyValue1;
			DurationType iDuration2 = (DurationType)propertyValue2;
			IOpenOrdersModelItem order1 = (IOpenOrdersModelItem)modelObject1;
			IOpenOrdersModelItem order2 = (IOpenOrdersModelItem)modelObject2;

			if (iDuration == DurationType.GoodTillDate && iDuration2 == DurationType.GoodTillDate)
			{
				return order1.ExpiryDate.CompareTo(order2.ExpiryDate);
			}
			else
			{
				return DurationTypeToSortOrderInt32(iDuration).CompareTo(DurationTypeToSortOrderInt32(iDuration2));
			}
		}

		/// <summary>
		/// Maps a duration to its sort rank: GoodForDay becomes -1, so it sorts before any
		/// non-negative enum value. GoodTillCancel becomes 100, so it sorts after any value below
		/// 100. Every other duration keeps its enum value.
		/// </summary>
		private static int DurationTypeToSortOrderInt32(DurationType duration)
		{
			int result = (int)duration;
			if (duration == DurationType.GoodForDay)
			{
				result = -1;
			}
			else if (duration == DurationType.GoodTillCancel)
			{
				result = MaxNumberOfChangedOrdersToNotifyGrid;
			}
			return result;
		}

		/// <summary>
		/// Scans all items and shows each optional column when at least one item needs it; with no
		/// items every flag stays false and those columns are hidden. It returns early before any
		/// data source exists.
		/// </summary>
		private void UpdateDynamicPriceColumnVisibility()
		{
			if (_gridViewModel == null || _gridViewModel.DataSource == null)
				return;

			bool sharePriceVisible = false;
			bool stopLimitPriceVisible = false;
			bool trailingVisible = false;
			bool positionBuildupNettingColumnsVisible = false;
			bool algorithmicOrderStrategyVisible = false;
			bool linkIdColumnVisible = false;
			// RelatedPosition starts visible under NetPosition netting; otherwise it shows only if
			// some order has a related position.
			bool relatedPositionColumnVisible = NettingMode == PositionNettingMode.NetPosition;
			foreach (IOpenOrdersModelItem mi in _gridViewModel.DataSource)
			{
				var orderType = mi.OrderType;

				// A trailing stop price difference adds the TrailingStop flag to a local copy of
				// the type. A StopLimit order with a difference becomes StopLimit|TrailingStop,
				// which counts as trailing below but no longer equals StopLimit for the stop-limit
				// column.
				if (mi.HasTrailingStopPriceDifference)
					orderType |= OrderType.TrailingStop;

				// The algorithmic test uses the item's own OrderType, not the copy with the
				// trailing flag.
				if (TradeHelper.IsAlgorithmicOrder(mi.OrderType))
				{
					algorithmicOrderStrategyVisible = true;
				}

				// Same test as SharePriceFormatter: a non-market CFD whose price is set and
				// differs from its share price.
				if (mi.IsNonMarketCFD && mi.Price != null && mi.Price.Value != mi.SharePrice)
				{
					sharePriceVisible = true;
				}
				if (orderType == OrderType.StopLimit)
				{
					stopLimitPriceVisible = true;
				}
				if ((orderType & OrderType.TrailingStop) == OrderType.TrailingStop)
				{
					trailingVisible = true;
				}
				if (mi.PositionBuildUp)
				{
					positionBuildupNettingColumnsVisible = true;
				}
				if (mi.LinkType == LinkType.CombinationOrder && mi.LinkId != 0)
				{
					linkIdColumnVisible = true;
				}

				if (mi.RelatedPositionId != 0)
				{
					relatedPositionColumnVisible = true;
				}
				// The scan stops early once the share-price, stop-limit, trailing, build-up and
				// related-position flags are all set.
				if (sharePriceVisible && stopLimitPriceVisible && trailingVisible && positionBuildupNettingColumnsVisible && relatedPositionColumnVisible)
					break;
			}

			GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.SharePrice.ToString(), sharePriceVisible);
			GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.StopLimitPrice.ToString(), stopLimitPriceVisible);
			GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.TrailingStep.ToString(), trailingVisible);
			// Trailing step and trailing distance share one flag, so they appear and disappear
			// together.
			GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.TrailingDistanceToMarket.ToString(), trailingVisible);
			GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.AlgorithmicOrderStrategy.ToString(), algorithmicOrderStrategyVisible);
			GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.LinkId.ToString(), linkIdColumnVisible);

			// While BlockTradingAccount is true, its setter alone decides PositionBuildUp
			// visibility.
			if (!_blockTradingAccount)
				GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.PositionBuildUp.ToString(), positionBuildupNettingColumnsVisible);
			GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.RelatedPosition.ToString(), relatedPositionColumnVisible);
		}

		/// <summary>
		/// Shows the option open/close column, and offers it in both selectors, only while the list
		/// reports contract options. It reads _openOrdersList, so it is called only after a list
		/// has been assigned.
		/// </summary>
		private void UpdateContractOptionColumnsVisibility()
		{
			GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.OptionOpenCloseType.ToString(), _openOrdersList.HasContractOptions);
			GridView.GetColumnByName(OpenOrdersGridColumn.OptionOpenCloseType.ToString()).AppearsInColumnSelector = _openOrdersList.HasContractOptions;
			GridView.GetColumnByName(OpenOrdersGridColumn.OptionOpenCloseType.ToString()).AppearsInGroupSelector = _openOrdersList.HasContractOptions;
		}

		public IOpenOrdersModelItem GetParentItem(IOpenOrdersModelItem potentialChild)
		{
			// The answer comes from the maps built at the last refresh.
			return _orderLinkageProvider.GetParentItemInternal(potentialChild);
		}

		#endregion

		#region ColumnSelector
		/// <summary>
		/// Set by the default-button handler when groups are reset to defaults; cleared each time
		/// the dialog opens. After OK it makes the default instrument sort apply again.
		/// </summary>
		private bool _userClickedGroupDefaultButton = false;

		public override void ShowColumnAndGroupSelector(string settingsTabPage)
		{
			_userClickedGroupDefaultButton = false;

			// Remove the user setting from the column before showing the selector,
			// so any columns that are meant to be initial-visible don't show up in the selector.
			// Keep a backup of this setting in a list though, and restore the
			// user preference after the selector has been closed with OK.
			var dynamicColumnNames = new List<string>(GridView.DynamicFieldVisibility.Keys);

			foreach (string name in dynamicColumnNames)
			{
				GridViewColumn col = GridView.Columns.GetByDataPropertyName(name);
				// The dialog is built while each dynamic column shows only the user's own choice.
				// Just after, the grid's data-driven visibility is restored, so the grid itself
				// does not change while the dialog is open.
				col.Visible = GridView.HasUserSetColumnAsVisible(name);
			}

			var dialog = GridView.GetColumnAndGroupSelector();

			foreach (string name in dynamicColumnNames)
			{
				GridView.UpdateDynamicColumnVisibility(name);
			}

			dialog.DefaultButtonClicked += ColumnConfigurationForm_DefaultButtonClicked;

			// Modal: the code after this runs only once the dialog closes.
			DialogResult result = dialog.ShowDialog(this);

			if (result == DialogResult.OK)
			{
				// Only OK saves anything: each dynamic column's state in the dialog becomes the
				// user preference, and the data-driven rule is applied again on top. Cancel saves
				// no preferences.
				foreach (string name in dynamicColumnNames)
				{
					GridViewColumn col = GridView.Columns.GetByDataPropertyName(name);
					col.UserPrefferedVisibility = col.Visible;

					GridView.UpdateDynamicColumnVisibility(name);
				}

				if (_userClickedGroupDefaultButton)
				{
					_gridViewModel.ApplySorts(new GridSortDescriptions { new GridSortDescription(OpenOrdersGridColumn.Instrument.ToString(), SortOrder.Ascending) });
				}
			}
		}

		/// <summary>
		/// The default button resets the tab currently shown. On the column tab every column is
		/// made visible except Exchange, Sector, Symbol, Market, Relation and Description. On the
		/// group tab grouping becomes Market only, and the default sort is then reapplied after OK.
		/// </summary>
		private void ColumnConfigurationForm_DefaultButtonClicked(object sender, EventArgs e)
		{
			var configForm = sender as ColumnGroupSelectorForm;
			if (configForm != null)
			{
				if (configForm.CurrentTab == ColumnGroupSelectorForm.VisibleTab.ColumnSelector)
				{
					foreach (ColumnState col in configForm.ColumnSelector.Columns)
					{
						bool visible = col.ColumnName != OpenOrdersGridColumn.Exchange.ToString() &&
										col.ColumnName != OpenOrdersGridColumn.Sector.ToString() &&
										col.ColumnName != OpenOrdersGridColumn.Symbol.ToString() &&
										col.ColumnName != OpenOrdersGridColumn.Market.ToString() &&
										col.ColumnName != OpenOrdersGridColumn.Relation.ToString() &&
										col.ColumnName != OpenOrdersGridColumn.Description.ToString();
						col.SetVisible(visible);
					}
				}
				else
				{
					GroupSelector gs = configForm.GroupSelector;
					gs.GroupedColumns.Clear();

					GroupSelector.ColumnDefinition marketCol = gs.AllColumns.FindByName(OpenOrdersGridColumn.Market.ToString());
					gs.GroupedColumns.Add(marketCol);
					_userClickedGroupDefaultButton = true;
				}
			}
		}
		#endregion

		#region GridState

		/// <summary>
		/// Passes the grid's persisted state straight through; SetGridState restores it in the same
		/// way.
		/// </summary>
		public GridViewState GetGridState()
		{
			return GridView.GetState();
		}

		public void SetGridState(GridViewState state)
		{
			GridView.SetState(state);
		}

		#endregion

		public void CopySelectedItemsToClipboard()
		{
			GridView.CopySelectedItemsToClipboard();
		}

		public void SelectAll()
		{
			GridView.SelectAll();
		}

		#region Export Customisation

		public override void CustomiseExportViewForHtml(ExportView view)
		{
			// HTML export uses the same customisation as the other export formats.
			CustomiseExportView(view);
		}

		public override void CustomiseExportView(ExportView view)
		{
			// A formatter is copied only for columns that exist in the grid.
			foreach (OpenOrdersGridColumn column in s_forceFormatColumns)
			{
				GridViewColumn gridColumn = GridView.GetColumnByName(column.ToString());
				if (GridView.GetColumnByName(column.ToString()) != null)
				{
					view.SetColumnFormatter(column.ToString(), gridColumn.Formatter);
				}
			}
			// Icon and image columns and distance to market are hidden in exports; Sector is
			// hidden by data property name rather than by column name.
			view.SetColumnVisibility(OpenOrdersGridColumn.InstrumentTypeIcon.ToString(), false);
			view.SetColumnVisibility(OpenOrdersGridColumn.OrderTypeIcon.ToString(), false);
			view.SetColumnVisibility(OpenOrdersGridColumn.TradeIdea.ToString(), false);
			view.SetColumnVisibility(OpenOrdersGridColumn.Delay.ToString(), false);
			view.SetColumnVisibility(OpenOrdersGridColumn.DistanceToMarket.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(OpenOrdersGridColumn.Sector.ToString(), false);
			view.SetColumnVisibility(OpenOrdersGridColumn.DistanceToMarket.ToString(), false);
			// These two calls run after the loop, so they replace the copied OptionExpiry and
			// Price formatters; Price goes through OrderPriceExportFormatter, which formats the
			// numeric value inside the IPrice.
			view.SetColumnFormatter(OpenOrdersGridColumn.OptionExpiry.ToString(), new DateFormatter(DateTimeFormatFlags.ABSOLUTE_MARKET_TIME));
			view.SetColumnFormatter(OpenOrdersGridColumn.Price.ToString(), new OrderPriceExportFormatter());
		}

		#endregion

		/// <summary>
		/// The status texts are cached when the formatter is built, so a language change needs a
		/// rebuild; invalidating then repaints cells and headers.
		/// </summary>
		public void LocaleChanged()
		{
			if (_orderStatusFormatter != null)
			{
				_orderStatusFormatter.RebuildOrderStatusStringCache();
			}

			// Invalidate grid to rebuild custom headers
			GridView.Invalidate();

		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ItemHighlightDuration HighlightDuration
		{
			// Both highlight settings pass straight through to the item highlighter used when new
			// orders arrive.
			get { return _itemHighlighter.HighlightDuration; }
			set { _itemHighlighter.HighlightDuration = value; }
		}

		public bool HighlightFade
		{
			get { return _itemHighlighter.FadeHighlight; }
			set { _itemHighlighter.FadeHighlight = value; }
		}

		public void ProvideInstrumentHandler(IInstrumentHandler instrumentHandler)
		{
			// Without a handler, strikes are formatted from the option's own instrument data
			// instead of its underlying.
			_strikePriceFormatter.InstrumentHandler = instrumentHandler;
		}

		public int DisplayRowCount
		{
			// Sums each top-level item's display row count, so expanded child rows are included in
			// the total.
			get { return _gridViewModel.TopLevelItems.Sum(item => item.DisplayRowCount); }
		}

		#region Inner Classes

		/// <summary>
		/// Resolves a grid column name to a value on an order. Each name is parsed into
		/// OpenOrdersGridColumn once and then cached; a name that is not a member of that enum
		/// makes Enum.Parse throw. Members not handled in the switch fall back to the base
		/// accessor.
		/// </summary>
		private class OpenOrdersViewItemAccessor : PropertyDescriptorAccessor<IOpenOrdersModelItem>
		{
			private readonly Dictionary<string, OpenOrdersGridColumn> _enumCache = new Dictionary<string, OpenOrdersGridColumn>();

			public override object GetValueTyped(IOpenOrdersModelItem openOrdersItem, string propertyName)
			{
				OpenOrdersGridColumn openOrdersColumn;
				if (!_enumCache.TryGetValue(propertyName, out openOrdersColumn))
				{
					openOrdersColumn = (OpenOrdersGridColumn)Enum.Parse(typeof(OpenOrdersGridColumn), propertyName);
					_enumCache.Add(propertyName, openOrdersColumn);
				}

				switch (openOrdersColumn)
				{
					// All four instrument columns receive the same InstrumentColumnInfo; link
					// items also pass their Symbol.
					case OpenOrdersGridColumn.InstrumentTypeIcon:
					case OpenOrdersGridColumn.Instrument:
					case OpenOrdersGridColumn.Symbol:
					case OpenOrdersGridColumn.Description:
						if (openOrdersItem is OpenOrdersLinkModelItem)
						{
							return new InstrumentColumnInfo(openOrdersItem.InstrumentData, openOrdersItem.Instrument, openOrdersItem.Symbol);
						}
						return new InstrumentColumnInfo(openOrdersItem.InstrumentData, openOrdersItem.Instrument);

					case OpenOrdersGridColumn.Sector:
						return openOrdersItem.Sector;
					// Market and InstrumentCategory return the same value, so grouping by market
					// groups orders by instrument category.
					case OpenOrdersGridColumn.Market:
					case OpenOrdersGridColumn.InstrumentCategory:
						return openOrdersItem.InstrumentCategory;
					case OpenOrdersGridColumn.OrderTypeIcon:
					case OpenOrdersGridColumn.OrderType:
						return openOrdersItem.OrderType;
					case OpenOrdersGridColumn.Account:
						return openOrdersItem.AccountID;
					case OpenOrdersGridColumn.AllocationKey:
						return openOrdersItem.AllocationKey;
					case OpenOrdersGridColumn.PositionBuildUp:
						return openOrdersItem.PositionBuildUp;
					case OpenOrdersGridColumn.BuySell:
						return openOrdersItem.BuySell;
					case OpenOrdersGridColumn.Amount:
						return openOrdersItem.Amount;
					case OpenOrdersGridColumn.Price:
						return openOrdersItem.Price;
					case OpenOrdersGridColumn.Duration:
						return openOrdersItem.Duration;
					case OpenOrdersGridColumn.Remaining:
						return openOrdersItem.Remaining;
					case OpenOrdersGridColumn.Filled:
						return openOrdersItem.Filled;
					case OpenOrdersGridColumn.Order:
						return openOrdersItem.OrderId;
					case OpenOrdersGridColumn.OrderKey:
						return openOrdersItem.OrderKey;
					case OpenOrdersGridColumn.Relation:
						return openOrdersItem.OrderRelation;
					case OpenOrdersGridColumn.RelatedPosition:
						return openOrdersItem.RelatedPositionId;
					case OpenOrdersGridColumn.OrderTime:
						return openOrdersItem.OrderTime;
					case OpenOrdersGridColumn.OrderDate:
						// The order time is first converted to the display time zone, so the day
						// shown can differ from the day in the stored time.
						return Formatting.ConvertToDisplayTimeZone(openOrdersItem.OrderTime).Date;
					case OpenOrdersGridColumn.OrderStatus:
						return openOrdersItem.ExternalOrderStatus;
					case OpenOrdersGridColumn.SharePrice:
						return openOrdersItem.SharePrice;
					case OpenOrdersGridColumn.StopLimitPrice:
						return openOrdersItem.StopLimitPrice;
					case OpenOrdersGridColumn.DistanceToMarket:
						return openOrdersItem.DistanceToMarket;
					case OpenOrdersGridColumn.ClientId:
						return openOrdersItem.ClientId;
					case OpenOrdersGridColumn.ClientName:
						return openOrdersItem.ClientName;
					case OpenOrdersGridColumn.TrailingStep:
						return openOrdersItem.TrailingStep;
					case OpenOrdersGridColumn.Exchange:
						return openOrdersItem.Exchange;
					case OpenOrdersGridColumn.TradeIdea:
						// Social-trade orders report 0 here, so only a plain trade-maker id
						// reaches the value; the formatter and tooltip read SocialTradeRelated
						// from the order directly.
						if (openOrdersItem.SocialTradeRelated)
						{
							return 0;
						}
						else
						{
							return openOrdersItem.TradeMakerId;
						}
					case OpenOrdersGridColumn.TrailingDistanceToMarket:
						return openOrdersItem.TrailingStopPriceDifference;
					case OpenOrdersGridColumn.AlgorithmicOrderStrategy:
						return openOrdersItem.AlgorithmicOrderStrategyId;
					case OpenOrdersGridColumn.OptionStrike:
						return openOrdersItem.OptionStrike;
					case OpenOrdersGridColumn.OptionExpiry:
						return openOrdersItem.OptionExpiry;
					case OpenOrdersGridColumn.OptionPutCallType:
						return openOrdersItem.OptionPutCallType;
					case OpenOrdersGridColumn.OptionOpenCloseType:
						return openOrdersItem.OptionOpenCloseType;
					case OpenOrdersGridColumn.LinkId:
						return openOrdersItem.LinkId;
					case OpenOrdersGridColumn.ForwardDate:
					    // A forward date is returned only for a Bond-category order of Stock type
					    // that has one; any other order gets null.
					    if (openOrdersItem.InstrumentCategory != InstrumentCategory.Bond ||
                            openOrdersItem.InstrumentType != InstrumentTypes.Stock ||
                            !openOrdersItem.ForwardDate.HasValue)
                        {
                            return null;
                        }
                        return openOrdersItem.ForwardDate.Value.Date;

					case OpenOrdersGridColumn.Delay:
                        // NaN marks a missing or invalid distance-to-market price.
                        return openOrdersItem.DistanceToMarket !=null && openOrdersItem.DistanceToMarket.IsValid ? openOrdersItem.DistanceToMarket.Delay : Double.NaN;

					default:
						return base.GetValueTyped(openOrdersItem, propertyName);

				}
			}
		}

		#endregion


		#region Grid Formatters


		/// <summary>
		/// Shows an icon for trade-idea related orders. Both icons are looked up once, in the
		/// constructor; a null resource handler is rejected with ArgumentNullException.
		/// </summary>
		internal class TradeIdeaFormatter : OpenOrderPropertyFormatter<int>
		{
			readonly Image _socialTradeIcon;
			readonly Image _tradeMakerIcon;
			internal TradeIdeaFormatter()
				: this((IResourceHandler)ClientStation.Resources)
			{ }
			internal TradeIdeaFormatter(IResourceHandler resourceHandler)
			{
				if (resourceHandler == null)
				{
					throw new ArgumentNullException("resourceHandler");
				}
				var tradeIdeaRelatedIconIndex = resourceHandler.GetIconIndex(79);
				_socialTradeIcon = resourceHandler.Icons.Images[tradeIdeaRelatedIconIndex];
				var tradeMakerIconIndex = resourceHandler.GetIconIndex(ModuleIcon.TradeMakerFollower);
				_tradeMakerIcon = resourceHandler.Icons.Images[tradeMakerIconIndex];
			}

			public Image SocialTradeIcon
			{
				get
				{
					return _socialTradeIcon;
				}
			}

			public Image TradeMakerIcon
			{
				get
				{
					return _tradeMakerIcon;
				}
			}
			// propertyValue is of type TradeMakerId
			protected override object FormatValue(int tradeMakerId, IOpenOrdersModelItem openOrder)
			{
				// The social-trade icon takes precedence; a non-zero trade maker id gives the
				// trade-maker icon, and anything else gives no image.
				if (openOrder.SocialTradeRelated)
				{
					return SocialTradeIcon;
				}
				else if (tradeMakerId != 0)
				{
					return TradeMakerIcon;
				}
				return null;
			}
		}

		/// <summary>
		/// Shared base for the formatters in this class: a null value gives null, the value is cast
		/// to TProperty and the model object is passed as IOpenOrdersModelItem. The null check
		/// comes before the cast, so boxed value types are never unboxed from null. A value of
		/// another type throws InvalidCastException, and a model object of another type reaches the
		/// typed overload as null.
		/// </summary>
		internal abstract class OpenOrderPropertyFormatter<TProperty> : IGridItemPropertyFormatter
		{

			#region IGridItemPropertyFormatter Members

			public object FormatValue(object propertyValue, object modelObject)
			{
				if (propertyValue == null)
					return null;

				IOpenOrdersModelItem openOrder = modelObject as IOpenOrdersModelItem;
				TProperty val = (TProperty)propertyValue;

				return FormatValue(val, openOrder);
			}

			#endregion

			protected abstract object FormatValue(TProperty propertyValue, IOpenOrdersModelItem openOrder);
		}

		private abstract class ConditionalOrderPriceFormatter : OpenOrderPropertyFormatter<double>
		{
			protected abstract bool EmptyPriceCondition(IOpenOrdersModelItem openOrder);

			/// <summary>
			/// Returns an empty string for NaN, missing instrument data or the subclass's empty
			/// condition. Invalid instrument data formats with zero decimals and no column
			/// separator. Otherwise the instrument's decimals and format flags are used.
			/// </summary>
			protected override object FormatValue(double price, IOpenOrdersModelItem openOrder)
			{
				InstrumentData instrumentData = openOrder.InstrumentData;
				if (Double.IsNaN(price) || instrumentData == null || EmptyPriceCondition(openOrder))
				{
					return string.Empty;
				}

				if (!instrumentData.IsValid)
				{
					return Formatting.FormatPrice(price, 0, 0, PriceFormatFlags.NoColumnSeparator, PriceValidity.Valid);
				}

				return Formatting.FormatPrice(price, GetDecimals(openOrder), GetDisplayDecimals(openOrder), GetFormatFlags(instrumentData), PriceValidity.Valid);
			}

			/// <summary>
			/// Overridable so subclasses such as SharePriceFormatter can take decimals from another
			/// field.
			/// </summary>
			protected virtual int GetDecimals(IOpenOrdersModelItem openOrder)
			{
				return openOrder.InstrumentData.OrderDecimals;
			}

			protected virtual int GetDisplayDecimals(IOpenOrdersModelItem openOrder)
			{
				return openOrder.InstrumentData.DisplayDecimals;
			}

			protected virtual PriceFormatFlags GetFormatFlags(InstrumentData instrumentData)
			{
				return Dalneza.FrontEnd.ClientStation.Prices.PriceAid.GetFormatFlagsFromInstrumentData(instrumentData);
			}
		}

		private class StrikePriceFormatter : OpenOrderPropertyFormatter<double>
		{
			public IInstrumentHandler InstrumentHandler { get; set; }

			protected override object FormatValue(double price, IOpenOrdersModelItem modelItem)
			{
				InstrumentData instrumentData = modelItem.InstrumentData;
				// Returns null unless the order is on a valid option instrument with a numeric
				// strike.
				if (Double.IsNaN(price) || instrumentData == null || !instrumentData.IsValid || !instrumentData.IsOption)
				{
					return null;
				}

				// The underlying's data is preferred for formatting; with no handler, or an
				// invalid or missing underlying, the option's own data is used.
				InstrumentData underlyingInstrument = UnderlyingInstrument(instrumentData);
				if (underlyingInstrument == null || !underlyingInstrument.IsValid)
				{
					return Formatting.FormatStrikePrice(price, instrumentData);
				}

				return Formatting.FormatStrikePrice(price, underlyingInstrument);
			}

			InstrumentData UnderlyingInstrument(InstrumentData instrumentData)
			{
				if (InstrumentHandler == null)
				{
					return null;
				}

				return InstrumentHandler.GetInstrument(instrumentData.BaseInstrumentUic, instrumentData.BaseInstrumentType);
			}
		}

		private class PutCallTypeFormatter : OpenOrderPropertyFormatter<PutCallType>
		{
			protected override object FormatValue(PutCallType propertyValue, IOpenOrdersModelItem openOrder)
			{
				return StringHelper.GetString(propertyValue);
			}
		}

		private class OptionOpenCloseTypeFormatter : OpenOrderPropertyFormatter<OpenCloseType>
		{
			protected override object FormatValue(OpenCloseType propertyValue, IOpenOrdersModelItem openOrder)
			{
				// Statuses other than Open and Close show as an empty string.
				switch(propertyValue)
				{
					case OpenCloseType.Open:
						return ClientStation.Strings.ToOpen;
					case OpenCloseType.Close:
						return ClientStation.Strings.ToClose;
					default:
						return string.Empty;
				}
			}
		}

		private class OrderAmountFormatter : OpenOrderPropertyFormatter<double>
		{
			protected override object FormatValue(double propertyValue, IOpenOrdersModelItem modelItem)
			{
				// Fractions count only when the order allows amount decimals and the value has a
				// non-zero fractional part. For example 12.5 with decimals allowed calls
				// FormatAmount(12.5, 2, 2), 12.0 calls FormatAmount(12, 0, 16), and 12.5 without
				// decimals allowed calls FormatAmount(12.5, 0, 16).
				bool hasFractions = modelItem.AllowAmountDecimals && Math.Abs(propertyValue - Math.Truncate(propertyValue)) > Double.Epsilon;
				return Formatting.FormatAmount(propertyValue, hasFractions ? 2 : 0, hasFractions ? 2 : 16);
			}
		}

		private class StopLimitPriceFormatter : ConditionalOrderPriceFormatter
		{
			protected override bool EmptyPriceCondition(IOpenOrdersModelItem openOrder)
			{
				// The cell stays empty unless the type is exactly StopLimit, so an order combining
				// StopLimit with other flags shows no stop-limit price.
				return openOrder.OrderType != OrderType.StopLimit;
			}
		}

		private class SharePriceFormatter : ConditionalOrderPriceFormatter
		{
			protected override bool EmptyPriceCondition(IOpenOrdersModelItem openOrder)
			{
				// A null Price gives an empty cell, matching the visibility check in
				// UpdateDynamicPriceColumnVisibility.
				return !openOrder.IsNonMarketCFD || openOrder.Price == null || openOrder.Price.Value == openOrder.SharePrice;
			}

			/// <summary>
			/// Share decimals replace order decimals; display decimals and format flags still come
			/// from the base class.
			/// </summary>
			protected override int GetDecimals(IOpenOrdersModelItem openOrder)
			{
				return openOrder.InstrumentData.ShareDecimals;
			}
		}

		private class BuySellFormatter : OpenOrderPropertyFormatter<BuySellType>
		{
			protected override object FormatValue(BuySellType buySell, IOpenOrdersModelItem openOrder)
			{
				return StringHelper.GetString(buySell);
			}
		}

		/// <summary>
		/// Turns an external status into text using one of two tables, chosen by whether the order
		/// is non-working. A status missing from both tables falls back to its enum name, and
		/// allocation orders get an extra allocation suffix.
		/// </summary>
		private class OrderStatusFormatter : OpenOrderPropertyFormatter<ExternalOrderStatus>
		{
			private Dictionary<ExternalOrderStatus, string> _orderStatusStrings;
			private Dictionary<ExternalOrderStatus, string> _orderStatusNonWorkingStrings;

			public OrderStatusFormatter()
			{
				RebuildOrderStatusStringCache();
			}

			public void RebuildOrderStatusStringCache()
			{
				// Rebuilt in the constructor and on LocaleChanged, so the texts follow the current
				// language.
				_orderStatusStrings = new Dictionary<ExternalOrderStatus, string>
				{
					{ExternalOrderStatus.Unknown, Strings.OrderStateUnknown},
					{ExternalOrderStatus.PlacePending, Strings.OrderStateWorking},
					{ExternalOrderStatus.LockedPlacePending, Strings.OrderStateLockedPlacementPending},
					{ExternalOrderStatus.LockedFromPlacing, Strings.OrderStateLockedPlacementPending},
					{ExternalOrderStatus.AddingToExchange, Strings.OrderStateWorking},
					{ExternalOrderStatus.Working, Strings.OrderStateWorkingLockedChangePending},
					{ExternalOrderStatus.LockedChanging, Strings.OrderStateWorkingLockedChangePending},
					{ExternalOrderStatus.LockedCancelPending, Strings.OrderStateWorkingLockedCancelPending},
					{ExternalOrderStatus.LockedCancelling, Strings.OrderStateWorkingLockedCancelPending},
					{ExternalOrderStatus.ChangingOnExchange, Strings.OrderStateWorking},
					{ExternalOrderStatus.Done, Strings.OrderStateFilled},
					{ExternalOrderStatus.PartFilled, Strings.OrderStateWorking},
					{ExternalOrderStatus.Weird, Strings.OrderStateWorking},
					{ExternalOrderStatus.HeldBySessionManager, Strings.OrderStateWorking},
					{ExternalOrderStatus.LockedForEsCheck, Strings.OrderStateWorking},
					{ExternalOrderStatus.LockedForExchangeResponse, Strings.OrderStateWorking},
					{ExternalOrderStatus.WaitingForPriceToMove, Strings.OrderStateWorking},
					{ExternalOrderStatus.StalePlacePending, Strings.OrderStateWorking},
					{ExternalOrderStatus.StaleBuySideCancelled, Strings.OrderStateWorking}
				};
				// Same keys as the working table, with not-working texts for the statuses that
				// differ.
				_orderStatusNonWorkingStrings = new Dictionary<ExternalOrderStatus, string>
				{
					{ExternalOrderStatus.Unknown, Strings.OrderStateUnknown},
					{ExternalOrderStatus.PlacePending, Strings.OrderStateNotWorking},
					{ExternalOrderStatus.LockedPlacePending, Strings.OrderStateLockedPlacementPending},
					{ExternalOrderStatus.LockedFromPlacing, Strings.OrderStateLockedPlacementPending},
					{ExternalOrderStatus.AddingToExchange, Strings.OrderStateNotWorking},
					{ExternalOrderStatus.Working, Strings.OrderStateNotWorkingLockedChangePending},
					{ExternalOrderStatus.LockedChanging, Strings.OrderStateNotWorkingLockedChangePending},
					{ExternalOrderStatus.LockedCancelPending, Strings.OrderStateNotWorkingLockedCancelPending},
					{ExternalOrderStatus.LockedCancelling, Strings.OrderStateNotWorkingLockedCancelPending},
					{ExternalOrderStatus.ChangingOnExchange, Strings.OrderStateNotWorking},
					{ExternalOrderStatus.Done, Strings.OrderStateFilled},
					{ExternalOrderStatus.PartFilled, Strings.OrderStateNotWorking},
					{ExternalOrderStatus.Weird, Strings.OrderStateNotWorking},
					{ExternalOrderStatus.HeldBySessionManager, Strings.OrderStateNotWorking},
					{ExternalOrderStatus.LockedForEsCheck, Strings.OrderStateNotWorking},
					{ExternalOrderStatus.LockedForExchangeResponse, Strings.OrderStateNotWorking},
					{ExternalOrderStatus.WaitingForPriceToMove, Strings.OrderStateNotWorking},
					{ExternalOrderStatus.StalePlacePending, Strings.OrderStateNotWorking},
					{ExternalOrderStatus.StaleBuySideCancelled, Strings.OrderStateNotWorking}
				};

			}
			protected override object FormatValue(ExternalOrderStatus status, IOpenOrdersModelItem openOrder)
			{
				var statusStringdictionary = openOrder.IsNonWorkingOrder
												 ? _orderStatusNonWorkingStrings
												 : _orderStatusStrings;

				// Any order whose correlation type includes the Allocation flag gets the
				// allocation status text appended after a space.
				var tradeAllocationStatus = (openOrder.CorrelationType & CorrelationTypes.Allocation) != 0;

				string statusString;
				if (!statusStringdictionary.TryGetValue(status, out statusString))
					statusString = status.ToString();

				if (tradeAllocationStatus)
				{
					return String.Format("{0} {1}", statusString, Strings.OrderStateTradeAllocationStatus);
				}
				return statusString;
			}
		}

		private class OrderTypeFormatter : OpenOrderPropertyFormatter<OrderType>
		{
			protected override object FormatValue(OrderType orderType, IOpenOrdersModelItem openOrder)
			{
				// A null order is allowed here; the type is then formatted without instrument
				// data.
				InstrumentData instrumentData = openOrder != null ? openOrder.InstrumentData : null;
				return StringHelper.GetString(orderType, instrumentData);
			}
		}

		private class DurationTypeFormatter : OpenOrderPropertyFormatter<DurationType>
		{
			protected override object FormatValue(DurationType durationType, IOpenOrdersModelItem openOrder)
			{
				// The expiry date is passed along so the text can depend on it.
				return StringHelper.GetString(durationType, openOrder.ExpiryDate, false);
			}
		}

		private class AllocationKeyFormatter : OpenOrderPropertyFormatter<AllocationKeyInfo>
		{
			private Dictionary<AllocationKeyStatus, string> _statusStrings;

			public AllocationKeyFormatter()
			{
				BuildStatusStringCache();
			}

			private void BuildStatusStringCache()
			{
				_statusStrings = new Dictionary<AllocationKeyStatus, string>
				{
					{AllocationKeyStatus.Active, string.Empty},
					{AllocationKeyStatus.Inactive, ClientStation.Strings.AllocationKeyStatusInactive},
					{AllocationKeyStatus.OneTimeInactive, ClientStation.Strings.AllocationKeyStatusOneTime},
					{AllocationKeyStatus.Deleted, ClientStation.Strings.AllocationKeyStatusDeleted}
				};
			}

			/// <summary>
			/// A null key gives an empty string and an active key gives its plain name. Any other
			/// status gives its text, with the name in front when present: for example name A with
			/// status Deleted gives "A (" followed by the deleted text and ")". A status missing
			/// from the table falls back to its enum name.
			/// </summary>
			protected override object FormatValue(AllocationKeyInfo propertyValue, IOpenOrdersModelItem openOrder)
			{
				if (propertyValue == null)
				{
					return string.Empty;
				}

				if (propertyValue.Status == AllocationKeyStatus.Active)
				{
					return propertyValue.Name;
				}

				string statusString;
				if (!_statusStrings.TryGetValue(propertyValue.Status, out statusString))
					statusString = propertyValue.Status.ToString();

				if (string.IsNullOrEmpty(propertyValue.Name))
				{
					return string.Format("{0}", statusString);
				}

				return string.Format("{0} ({1})", propertyValue.Name, statusString);
			}
		}

		private class PositionBuildUpFormatter : OpenOrderPropertyFormatter<bool>
		{
			protected override object FormatValue(bool positionBuildUp, IOpenOrdersModelItem openOrder)
			{
				// An image is returned only for a true value and when the resource icon list
				// exists; otherwise the cell has no image.
				if (positionBuildUp && ClientStation.Resources.Icons != null)
				{
					var hasAdjustmentsImageIndex = ClientStation.Resources.GetIconIndex(235);
					return ClientStation.Resources.Icons.Images[hasAdjustmentsImageIndex];
				}
				return null;
			}
		}

		private class NonZeroPriceFormatter : OpenOrderPropertyFormatter<double>
		{
			protected override object FormatValue(double price, IOpenOrdersModelItem openOrder)
			{
				// Exactly 0.0 shows as an empty cell; every other value, negative ones included,
				// is formatted with the instrument's market price format.
				if (price == 0.0)
				{
					return string.Empty;
				}

				return Formatting.FormatMarketPrice(price, openOrder.InstrumentData);
			}
		}

		/// <summary>
		/// Converts delay data from the communication OpenOrdersModelItem class into an index of an image from
		/// the resource handler which can be shown in a grid cell. This supports delayed price display
		/// which changes rapidly (e.g. 10s, 11s, 12s).
		/// </summary>
		private class OpenOrdersDelayImageSource : DelayIconFormatterBase
		{
			/// <summary>
			/// Orders without a distance-to-market price, and non-working orders, report NotQueried
			/// and false; all others report their price type.
			/// </summary>
			protected override bool TryGetPriceType(object modelObject, out PriceType priceType)
			{
				var openOrder = (IOpenOrdersModelItem)modelObject;
				if (openOrder.DistanceToMarket == null || openOrder.IsNonWorkingOrder)
				{
					priceType = PriceType.NotQueried;
					return false;
				}
				else
				{
					priceType = openOrder.DistanceToMarket.PriceType;
					return true;
				}
			}
		}

		private class DelayColumnTooltipFormatter : OpenOrderPropertyFormatter<double>
		{
			protected override object FormatValue(double propertyValue, IOpenOrdersModelItem modelItem)
			{
                // Tooltip text is chosen in order: no access shows the reject reason when there is
                // one, an empty order book names the side, then pending, then a delay in seconds
                // when above zero, and otherwise the real-time text. Without a distance-to-market
                // price there is no tooltip.
                if (modelItem.DistanceToMarket != null)
				{
                    IPrice dtm = modelItem.DistanceToMarket;
				    if (dtm.PriceType == PriceType.NoAccess)
                    {
                        if (modelItem.RejectReason != RejectReason.Ok)
                        {
                            return ClientStation.Shell.Connection.GetRejectReasonText(modelItem.RejectReason);
                        }
				        return ClientStation.Strings.TooltipPriceControlNoAccessToPrice;
                    }

                    if (dtm.PriceType == PriceType.EmptyOrderBook)
                    {
                        if (dtm.MarketSide == MarketSide.Bid)
                        {
                            return ClientStation.Strings.TooltipPriceControlEmptyOrderBookBid;
                        }
                        if (dtm.MarketSide == MarketSide.Ask)
                        {
                            return ClientStation.Strings.TooltipPriceControlEmptyOrderBookAsk;
                        }
                        return ClientStation.Strings.TooltipPriceControlNoMarket;
                    }

                    if (dtm.PriceType == PriceType.Pending)
                    {
                        return ClientStation.Strings.TooltipPriceControlPricePending;
                    }

                    if (dtm.Delay > 0)
                    {
                        return string.Format(ClientStation.Strings.TooltipPriceControlDelayedPrice1, dtm.Delay);
                    }

                    return ClientStation.Strings.TooltipPriceControlRealTimePrice;
                }
				return null;
			}
		}

		private class DistanceToMarketPropertyFormatter : OpenOrderPropertyFormatter<DistanceToMarketPrice>
		{
			protected override object FormatValue(DistanceToMarketPrice propertyValue, IOpenOrdersModelItem openOrder)
			{

				// Non-working orders, market orders and combination orders with a link id show no
				// distance to market; every other order shows the price object as it is.
				if (openOrder.IsNonWorkingOrder || TradeHelper.IsMarketOrder(openOrder.OrderType) ||
					(openOrder.LinkType == LinkType.CombinationOrder && openOrder.LinkId != 0))
				{
					return null;
				}

				return propertyValue;
			}

		}

		private class RelatedPositionFormatter: OpenOrderPropertyFormatter<int>
		{
			protected override object FormatValue(int relatedPosition, IOpenOrdersModelItem openOrder)
			{
				// Zero means no related position and gives an empty cell; other ids are written in
				// invariant culture.
				if (relatedPosition == 0)
				{
					return string.Empty;
				}

				return relatedPosition.ToString(CultureInfo.InvariantCulture);
			}
		}

		private class OpenOrderRelationFormatter : OpenOrderPropertyFormatter<OpenOrderRelation>
		{
			protected override object FormatValue(OpenOrderRelation relation, IOpenOrdersModelItem openOrder)
			{
				// Related ids are placed into the relation text. For Primary, a=5 and b=0 gives
				// "5", a=5 and b=7 gives "5,7", and a=0 with b=7 gives "0,7". Relations not
				// handled here give an empty string.
				int a = openOrder.RelatedOrderId;
				int b = openOrder.RelatedSecondOrderId;
                string str = string.Empty;
			    switch (relation)
			    {
			        case OpenOrderRelation.OCO:
			            str = String.Format("{0} {1}", ClientStation.Strings.OrderRelationOCO, a);
			            break;

			        case OpenOrderRelation.Primary:
			            if (a > 0 || b > 0)
			            {
			                string s = a.ToString(CultureInfo.InvariantCulture);
			                if (b > 0)
			                {
			                    s = s + "," + b.ToString(CultureInfo.InvariantCulture);
			                }
			                str = string.Format(Strings.OrderPrimaryRelation1, s);
			            }
			            break;

			        case OpenOrderRelation.IfDone:
			            str = string.Format("{0} {1}", ClientStation.Strings.OrderRelationIfDone, a);
			            break;

			        case OpenOrderRelation.IfDoneOCO:
			            str = string.Format("{0} {1} - {2} {3}", ClientStation.Strings.OrderRelationIfDone, a, ClientStation.Strings.OrderRelationOCO, b);
			            break;
			    }
			    return str;
			}
		}

		private class OrderTypeIconFormatter : OpenOrderPropertyFormatter<OrderType>
		{
			protected override object FormatValue(OrderType orderType, IOpenOrdersModelItem openOrder)
			{
				// An icon id of 0 means the order type has no icon; the image is also skipped when
				// the resource icon list is missing.
				var iconIndex = IconsUIHelper.GetOrderIconId(orderType, openOrder.RelatedPositionId, openOrder.BuySell,
															 openOrder.IsNonWorkingOrder);

				if (iconIndex != 0 && ClientStation.Resources.Icons != null)
				{
					var index = ClientStation.Resources.GetIconIndex(iconIndex);
					return ClientStation.Resources.Icons.Images[index];
				}

				return null;
			}
		}

		private class AlgorithmicOrderStrategyIDTypeFormatter : OpenOrderPropertyFormatter<int>
		{
			protected override object FormatValue(int algorithmicOrderStrategyType, IOpenOrdersModelItem openOrder)
			{
				// The text comes from the order's strategy ShortName; the integer value is not
				// used.
				if (openOrder != null && openOrder.AlgorithmicOrderStrategy != null)
					return openOrder.AlgorithmicOrderStrategy.ShortName;

				return null;
			}
		}

		private class OrderPriceExportFormatter : OpenOrderPropertyFormatter<IPrice>
		{
            private readonly OrderPriceFormatter _priceFormatter = new OrderPriceFormatter();

            protected override object FormatValue(IPrice propertyValue, IOpenOrdersModelItem modelItem)
            {
                // The base class has already turned a null IPrice into null, so Value is read only
                // from a real price.
                return _priceFormatter.FormatValue(propertyValue.Value, modelItem);
			}
		}

		private class OrderPriceFormatter : ConditionalOrderPriceFormatter
		{
			protected override bool EmptyPriceCondition(IOpenOrdersModelItem modelItem)
			{
			    // Never blanks the price, so only NaN or missing instrument data leave the export
			    // cell empty.
			    return false;
			}
		}

		#endregion

		#region OrderLinkProvider

		/// <summary>
		/// Tells the view model which orders nest under others. Orders fills two maps from the
		/// current list, GetParentItemInternal uses them to find a row's parent and
		/// GetLinkedItemsInternal to list related rows; OCO pairs must also pass
		/// OcoOrdersCanBeLinked.
		/// </summary>
		private class RelatedOrderLinkageProvider : BaseItemLinkageProvider<IOpenOrdersModelItem>
		{
			private bool _hasLinkedItems = false;

			internal IEnumerable<IOpenOrdersModelItem> Orders
			{
				set
				{
					// Both maps are cleared on each assignment, so only a master in the current
					// list can be returned as a parent.
					_ordersById.Clear();
					_combinationOrderMasterByLinkId.Clear();
					// For example a list holding only Parent orders leaves this false; a single
					// OCO order, a combination master, or a combination child with a non-zero link
					// id makes it true.
					bool hasLinkedItems = false;

					// Map parent orders in the order list:
					foreach (var order in value)
					{
						// Combination masters are keyed by link id and all other non-child orders
						// by order id; a later order with the same key replaces the earlier one.
						switch (order.OrderRelation)
						{
							case OpenOrderRelation.CombinationChildMaster:
								_combinationOrderMasterByLinkId[order.LinkId] = order;
								hasLinkedItems = true;
								break;
							case OpenOrderRelation.CombinationChild:
								hasLinkedItems |= (order.LinkId != 0);
								break;
							default:
								_ordersById[order.OrderId] = order;
								hasLinkedItems |= (order.OrderRelation != OpenOrderRelation.Parent);
								break;
						}
						
					}

					// Stored only after the full pass, so HasLinkedItems reflects the whole list
					// that was just assigned.
					_hasLinkedItems = hasLinkedItems;
				}
			}

			readonly Dictionary<int, IOpenOrdersModelItem> _ordersById = new Dictionary<int, IOpenOrdersModelItem>();
			readonly Dictionary<int, IOpenOrdersModelItem> _combinationOrderMasterByLinkId = new Dictionary<int, IOpenOrdersModelItem>();

			/// <summary>
			/// Matched against the whole OrderType value, so a listed type combined with extra
			/// flags does not qualify.
			/// </summary>
			readonly List<OrderType> _validOCOLinkParentTypes = new List<OrderType>
			{
				OrderType.Limit,
				OrderType.Stop,
				OrderType.TrailIfTraded,
				OrderType.TrailingStopIfTraded,
			};

			/// <summary>
			/// Also matched by exact value; the TrailingStop combinations are listed separately for
			/// that reason.
			/// </summary>
			readonly List<OrderType> _validOCOLinkChildTypes = new List<OrderType>
			{
				OrderType.Discretionary,
				OrderType.StopDiscretionary,
				OrderType.StopLimitDiscretionary,
				OrderType.Discretionary | OrderType.TrailingStop,
				OrderType.StopDiscretionary | OrderType.TrailingStop,
				OrderType.StopLimitDiscretionary | OrderType.TrailingStop,
				OrderType.LimitDiscretionary,
				OrderType.StopLimit,
				OrderType.StopIfTraded,
				OrderType.TrailIfTradedDiscretionary,
				OrderType.LimitDiscretionary | OrderType.TrailingStop,
				OrderType.StopLimit | OrderType.TrailingStop
			};

			public override IOpenOrdersModelItem GetParentItemInternal(IOpenOrdersModelItem item)
			{
				// A combination child's parent is its master with the same link id. OCO, IfDone
				// and IfDoneOCO orders point at RelatedOrderId; for OCO the found order must
				// qualify as the OCO parent and this order as its child. Every other case, and any
				// failed lookup, gives null.
				OpenOrderRelation relation = item.OrderRelation;

				if (relation == OpenOrderRelation.CombinationChild)
				{
					IOpenOrdersModelItem combinationMaster;
					_combinationOrderMasterByLinkId.TryGetValue(item.LinkId, out combinationMaster);
					if (combinationMaster != null)
					{
						return combinationMaster;
					}
				}
				else if (relation == OpenOrderRelation.OCO ||
						 relation == OpenOrderRelation.IfDone || relation == OpenOrderRelation.IfDoneOCO)
				{
					IOpenOrdersModelItem childItem;
					_ordersById.TryGetValue(item.RelatedOrderId, out childItem);
					if (childItem != null)
					{
						if (relation != OpenOrderRelation.OCO || OcoOrdersCanBeLinked(childItem, item))
						{
							return childItem;
						}
					}
				}
				return null;
			}

			public override bool HasLinkedItems
			{
				get { return _hasLinkedItems; }
			}

			/// <summary>
			/// For a Primary order, each related id above zero whose order exists and is
			/// non-working is returned, at most two. For an OCO order, the related order is
			/// returned when this order qualifies as parent and the related one as child. Any other
			/// relation gives an empty list.
			/// </summary>
			public override List<IOpenOrdersModelItem> GetLinkedItemsInternal(IOpenOrdersModelItem item)
			{
				var result = new List<IOpenOrdersModelItem>();
				switch (item.OrderRelation)
				{
					case OpenOrderRelation.Primary:
						foreach (int relatedOrder in new[] { item.RelatedOrderId, item.RelatedSecondOrderId })
						{
							if (relatedOrder > 0)
							{
								IOpenOrdersModelItem itemfilledByPrimaryOrder;
								if (_ordersById.TryGetValue(relatedOrder, out itemfilledByPrimaryOrder))
								{
									if (itemfilledByPrimaryOrder.IsNonWorkingOrder)
										result.Add(itemfilledByPrimaryOrder);
								}
							}
						}
						break;

					case OpenOrderRelation.OCO:
						if (item.RelatedOrderId > 0)
						{
							IOpenOrdersModelItem relatedItem;
							if (_ordersById.TryGetValue(item.RelatedOrderId, out relatedItem))
							{
								if (OcoOrdersCanBeLinked(item, relatedItem))
								{
									result.Add(relatedItem);
								}
							}
						}
						break;
					case OpenOrderRelation.CombinationChild:
						IOpenOrdersModelItem combinationMasterItem;
						if (_combinationOrderMasterByLinkId.TryGetValue(item.LinkId, out combinationMasterItem))
						{
							result.Add(item);
						}
						break;

				}
				return result;
			}


			private bool OcoOrdersCanBeLinked(IOpenOrdersModelItem parent, IOpenOrdersModelItem child)
			{
				// A Primary order is never accepted as the OCO child, and both order types must
				// appear in their allowed lists.
				return child.OrderRelation != OpenOrderRelation.Primary
					   && _validOCOLinkParentTypes.Contains(parent.OrderType)
					   && _validOCOLinkChildTypes.Contains(child.OrderType);
			}
		}

		#endregion
	}
}
