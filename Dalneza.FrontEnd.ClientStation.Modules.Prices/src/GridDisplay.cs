/*
 * Hosts the price list grid of the Prices module: it builds the columns, formats and styles each
 * cell from PriceListInstrument rows, and turns clicks on the bid and ask buttons into a direct
 * trade, an order request or a trade ticket through IPricesModule. The Host setter gives the
 * host's view model to the grid and watches it for highlight and trade-header changes. Initialise
 * must run after Host is set, because column construction reads Host.ViewModel. Shared flags stop
 * a click that ends an Amount edit from trading, and reentrancy flags stop settings loads and the
 * paired Amount/EnableTrading visibility from echoing back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.PriceFeed;
using ColumnState=Dalneza.FrontEnd.ClientStation.Controls.Grid.View.ColumnSelector.ColumnState;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	public partial class GridDisplay : GridViewUserControl, IViewModelDisplay
	{
        /// <summary>
        /// Columns shown when the grid is first built and restored by the column selector's Default
        /// button. ConstructGridColumns makes each column visible exactly when it is in this list,
        /// which overrides any Visible value set while the column was built.
        /// </summary>
        private static readonly List<PriceListGridColumn> s_defaultColumns = new List<PriceListGridColumn>
        {
            PriceListGridColumn.TradeType,
            PriceListGridColumn.Instrument,
            PriceListGridColumn.Amount,
            PriceListGridColumn.EnableTrading,
            PriceListGridColumn.Bid,
            PriceListGridColumn.Ask,
            PriceListGridColumn.Spread,
            PriceListGridColumn.High,
            PriceListGridColumn.Low,
            PriceListGridColumn.PctChange,
            PriceListGridColumn.NetChange,
            PriceListGridColumn.LastUpdated
        };

        /// <summary>
        /// Columns whose grid formatter CustomiseExportViewForHtml copies into the export view, so
        /// exported text matches the grid. A listed column the grid lacks is skipped, and Country
        /// takes its formatter from the hidden CountryName column.
        /// </summary>
        private static readonly List<PriceListGridColumn> s_forceFormatColumns = new List<PriceListGridColumn>
        {
            PriceListGridColumn.ValueDate,
            PriceListGridColumn.LastTradingDate,
            PriceListGridColumn.ExpiryDate,
            PriceListGridColumn.Exchange,
            PriceListGridColumn.ExchangeMarket,
            PriceListGridColumn.NetChange,
            PriceListGridColumn.PctChange,
            PriceListGridColumn.BidSize,
            PriceListGridColumn.AskSize,
            PriceListGridColumn.BidYield,
            PriceListGridColumn.AskYield,
            PriceListGridColumn.LastUpdatedDate,
            PriceListGridColumn.Volume,
            PriceListGridColumn.Delay,
            PriceListGridColumn.Open,
            PriceListGridColumn.LastClose,
            PriceListGridColumn.OpenInterest,
            PriceListGridColumn.NoticeDate,
            PriceListGridColumn.LastUpdated,
            PriceListGridColumn.Country,
            PriceListGridColumn.LastPriceUpdated,
            PriceListGridColumn.VolatilityMid,
            PriceListGridColumn.GreekDelta,
            PriceListGridColumn.GreekGamma,
            PriceListGridColumn.GreekRho,
            PriceListGridColumn.GreekTheta,
            PriceListGridColumn.GreekVega
        };

        /// <summary>
        /// Cached names that the mouse, painting, styling and visibility handlers compare against
        /// column names.
        /// </summary>
        private static readonly string s_bidColumnName = PriceListGridColumn.Bid.ToString();
        private static readonly string s_askColumnName = PriceListGridColumn.Ask.ToString();
        /// <summary>
        /// Amount and EnableTrading are kept at the same visibility by
        /// GridView_ColumnVisibilityChanged and ColumnSelector_ColumnStateChanged.
        /// </summary>
        private static readonly string s_amountColumnName = PriceListGridColumn.Amount.ToString();
        private static readonly string s_enableTradingColumnName = PriceListGridColumn.EnableTrading.ToString();

        /// <summary>
        /// Flashes a row's cell in its highlight column when the view model signals a highlight.
        /// UpdateHighlightColumn points it at the leftmost visible column of Instrument, Symbol and
        /// Description.
        /// </summary>
        private readonly GridViewItemHighlighter _itemHighlighter;
        private IPricesModule _pricesModule;
        private IViewModelDisplayHost _host;
        /// <summary>
        /// Pointer position of the last mouse press, used for the hit test that decides whether to
        /// hide focus cues over the price buttons.
        /// </summary>
        private int _mouseDownX;
        private int _mouseDownY;
        /// <summary>
        /// Sort helpers are created in ConstructGridColumns and disposed in GridDisplay_Disposed.
        /// They stay null until Initialise runs.
        /// </summary>
        private OneOffColumnSortHelper _pctChangeColSortHelper;
        private AssociatedColumnsSortHelper _tradeTypeColSortHelper;
        private AssociatedColumnsSortHelper _instrumentSortHelper;
        /// <summary>
        /// Set by the first LoadSettings. Persistence changes are not forwarded to the host before
        /// then, nor while LoadSettings runs (_currentlyUpdatingSettings).
        /// </summary>
        private bool _initialDisplaySettingsLoaded;
        private bool _currentlyUpdatingSettings;
        /// <summary>
        /// Reentrancy guard shared by both Amount/EnableTrading visibility handlers. Setting the
        /// partner column's visibility raises the same event again, and this flag stops that echo.
        /// </summary>
        private bool _currentlyUpdatingColumnState;
        /// <summary>
        /// True from the start to the end of an Amount cell edit on a tradable row. While it is
        /// set, price buttons get no CanActOn state and clicks do not trade.
        /// </summary>
        private bool _editingAmount;
        /// <summary>
        /// Set when the mouse is pressed during an Amount edit, so the press that ends the edit
        /// cannot reach a price button. It is cleared on mouse up or when the grid loses mouse
        /// capture.
        /// </summary>
        private bool _preventTradeAfterAmountEdit;
        /// <summary>
        /// Kept as fields because LoadSettings, RefreshTradeColumnHeaders and the trade checks use
        /// them after construction. RefreshTradeColumnHeaders does nothing while either is null.
        /// </summary>
        private GridViewPriceColumn _bidColumn;
        private GridViewPriceColumn _askColumn;
        /// <summary>
        /// When this column exists but is hidden, IsTradingEnabled, CanPlaceOrder and
        /// CanLaunchTradeTicket all return false.
        /// </summary>
        private GridViewColumn _tradeEnabledColumn;
        private readonly PrintHelper _printHelper;

		/// <summary>
		/// Only configures the grid and subscribes to its events. No columns exist until Initialise
		/// calls ConstructGridColumns.
		/// </summary>
		public GridDisplay()
		{
			// Creates the designer components, including the ErrorProvider, before anything else
			// touches the control.
			InitializeComponent();

            // Event Handlers ====================================

            Disposed += GridDisplay_Disposed;

            //events
            GridView.AllowUserToResizeColumns = true;
            // Rows can be reordered by dragging, and a floating row is shown while a row moves.
            GridView.AllowUserToOrderRows = true;
            GridView.RowOrderingShowsFloatingRow = true;
            GridView.OneClickEditMode = true;
            GridView.ResizeAutoSizedColumnsOnItemUpdates = false;

            // Styling, painting and mouse handlers together drive the price buttons. Styling
            // colours changes and adds validation icons, painting hides the EnableTrading checkbox
            // where trading is impossible, and the mouse handlers manage the amount-edit guard.
            GridView.CellStyling += GridView_CellStyling;

            GridView.MouseDown += GridView_MouseDown;
            GridView.CellPainting += GridView_CellPainting;
            GridView.MouseUp += GridView_MouseUp;
            GridView.CellDoubleClick += GridView_CellDoubleClick;

            // PreviewKeyDown moves focus to Amount when a digit is typed. KeyDown maps Insert,
            // Delete and Ctrl shortcuts to module calls.
            GridView.CellValidating += GridView_CellValidating;
            GridView.CurrentCellChanged += GridView_CurrentCellChanged;
            GridView.KeyDown += GridView_KeyDown;
            GridView.PreviewKeyDown += GridView_PreviewKeyDown;
            GridView.ClipboardDataConstructed += GridView_ClipboardDataConstructed;
            // Begin edit, end edit and capture changes maintain _editingAmount and
            // _preventTradeAfterAmountEdit.
            GridView.CellBeginEdit += GridView_CellBeginEdit;
		    GridView.CellEndEdit += GridView_CellEndEdit;
            GridView.MouseCaptureChanged += GridView_MouseCaptureChanged;

            // Visibility and reorder changes can both change which identity column is leftmost, so
            // both may re-pick the highlight column.
            GridView.ColumnVisibilityChanged += GridView_ColumnVisibilityChanged;
            GridView.ColumnDisplayIndexChanged += GridView_ColumnDisplayIndexChanged;

		    // DragOverGrid turns incoming data into model items, DragDropGrid adds them through
		    // the module, and RowDragged supplies the outgoing drag data.
		    GridView.AllowDrop = true;
            GridView.DragOverGrid += GridView_DragOverGrid;
            GridView.DragDropGrid += GridView_DragDropGrid;
            GridView.RowDragged += GridView_RowDragged;

            // Instrument is the highlight column until UpdateHighlightColumn picks another.
            _itemHighlighter = new GridViewItemHighlighter(GridView);
            _itemHighlighter.HighlightColumnName = PriceListGridColumn.Instrument.ToString();
		    _printHelper = new PrintHelper();
		}

        /// <summary>
        /// Picks the visible column with the smallest DisplayIndex among Instrument, Symbol and
        /// Description, and falls back to Instrument when none is visible. Example: Instrument at
        /// 4, Symbol at 2 and Description at 3 gives Symbol. With Description at 1 instead,
        /// Description wins.
        /// </summary>
        private void UpdateHighlightColumn()
        {
            GridViewColumn descriptionColumn = GridView.GetColumnByName(PriceListGridColumn.Description.ToString());
            GridViewColumn instrumentColumn = GridView.GetColumnByName(PriceListGridColumn.Instrument.ToString());
            GridViewColumn symbolColumn = GridView.GetColumnByName(PriceListGridColumn.Symbol.ToString());
            string highlightColumnName = PriceListGridColumn.Instrument.ToString();
            // int.MaxValue means no visible candidate has been found yet, so any visible Symbol or
            // Description beats it.
            int highlightDisplayIndex = int.MaxValue;
            if (instrumentColumn != null && instrumentColumn.Visible)
            {
                highlightDisplayIndex = instrumentColumn.DisplayIndex;
            }

            if (symbolColumn != null && symbolColumn.Visible && symbolColumn.DisplayIndex < highlightDisplayIndex)
            {
                highlightDisplayIndex = symbolColumn.DisplayIndex;
                highlightColumnName = symbolColumn.Name;
            }

            // Description is checked last, so highlightDisplayIndex needs no update after it.
            if (descriptionColumn != null && descriptionColumn.Visible && descriptionColumn.DisplayIndex < highlightDisplayIndex)
            {
                highlightColumnName = descriptionColumn.Name;
            }

            _itemHighlighter.HighlightColumnName = highlightColumnName;
        }

        /// <summary>
        /// The helpers are null if Initialise never ran, hence the checks.
        /// </summary>
        private void GridDisplay_Disposed(object sender, EventArgs e)
        {
            if (_pctChangeColSortHelper != null) {_pctChangeColSortHelper.Dispose();}
            if (_tradeTypeColSortHelper != null) { _tradeTypeColSortHelper.Dispose(); }
            if (_instrumentSortHelper != null) { _instrumentSortHelper.Dispose(); }
        }

        #region IViewModelDisplay

        /// <summary>
        /// Read directly by the trade checks and by the click, key, drag and context menu handlers,
        /// so it must be assigned before the grid is used.
        /// </summary>
        [DefaultValue(null), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IPricesModule PricesModule
        {
            get { return _pricesModule; }
            set { _pricesModule = value; }
        }

        /// <summary>
        /// Moves the ViewModelChanged subscription from the old host's view model to the new one
        /// and hands the new view model to the grid. The subscription belongs to whichever view
        /// model the host exposes when it is assigned.
        /// </summary>
        [DefaultValue(null), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IViewModelDisplayHost Host
        {
            get { return _host; }
            set
            {
                if (_host != null && _host.ViewModel != null)
                {
                    _host.ViewModel.ViewModelChanged -= ViewModel_ViewModelChanged;
                }
                _host = value;
                if (_host != null && _host.ViewModel != null)
                {
                    _host.ViewModel.ViewModelChanged += ViewModel_ViewModelChanged;
                }
                // A null host clears the grid's view model.
                GridView.ViewModel = _host != null ? _host.ViewModel : null;
            }
        }

		[DefaultValue(null), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ToolTip TooltipProvider { get; set; }

	    [DefaultValue(null), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    public ContextMenuStrip ContextMenuProvider
	    {
	        // The menu lives on the inner grid, not on this control.
	        get { return GridView.ContextMenuStrip; }
	        set { GridView.ContextMenuStrip = value; }
	    }

	    [DefaultValue(null), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IInstrumentStateProvider InstrumentStateProvider { set { } }

	    [DefaultValue(null), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IInstrumentStateProvider NewsStateProvider { get; set; }

		/// <summary>
		/// Maps each visible column's DataPropertyName back to PriceListGridColumn, in
		/// GridView.Columns enumeration order rather than DisplayIndex order. Enum.Parse throws for
		/// a name outside the enum.
		/// </summary>
		public List<PriceListGridColumn> VisibleColumns
		{
			get
			{
				List<PriceListGridColumn> visibleColumns = new List<PriceListGridColumn>();
                foreach (GridViewColumn column in GridView.Columns)
				{
					if (column.Visible)
						visibleColumns.Add((PriceListGridColumn) Enum.Parse(typeof(PriceListGridColumn), column.DataPropertyName));
				}
				return visibleColumns;
			}
		}

	    #region Focus/selection accessors

	    /// <summary>
	    /// Null when the current item is not a row item, such as a group header, or wraps something
	    /// other than a PriceListInstrument.
	    /// </summary>
	    public PriceListInstrument CurrentInstrument
	    {
	        get { return GetInstrumentFromGridItem(GridView.CurrentGridItem); }
	    }

	    #endregion

	    #region Grid state

	    [DefaultValue(null), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GridViewState GridState
        {
            // The same grid state snapshot that LoadSettings applies and SaveSettings stores.
            get { return GridView.GetState(); }
            set { GridView.SetState(value); }
        }

	    #endregion

        #region Clipboard/drag + drop

        public bool IsDragInProgress
        {
            get { return GridView.IsDragFromGridInProgress; }
        }

        #endregion

        #region Initialise

        /// <summary>
        /// Initialises the base grid control, builds all columns and only then subscribes to
        /// persistence changes, so nothing raised during column construction reaches the host. Host
        /// must be assigned first, because ConstructGridColumns reads Host.ViewModel.
        /// </summary>
        public void Initialise()
        {
            Initialize();

            //Instantiate the grid's columns ===========================================================

            ConstructGridColumns();

            //Register event handlers ===========================================================

            GridView.PersistenceStateChanged += GridView_PersistenceStateChanged;
        }

        #endregion

        /// <summary>
        /// Notifies the host of grid persistence changes. Nothing is sent before the first settings
        /// load, during LoadSettings, or when there is no host.
        /// </summary>
        void GridView_PersistenceStateChanged(object sender, EventArgs e)
        {
            if (_initialDisplaySettingsLoaded && !_currentlyUpdatingSettings && _host != null)
            {
                _host.OnPersistenceStateChanged();
            }
        }

        /// <summary>
        /// Every current-cell move notifies the host, including moves within the same row.
        /// </summary>
        private void GridView_CurrentCellChanged(object sender, EventArgs e)
        {
            if (_host != null)
            {
                _host.OnCurrentInstrumentChanged();
            }
        }

        /// <summary>
        /// Does two jobs: it re-picks the highlight column when one of the three identity columns
        /// changes, and it keeps Amount and EnableTrading at the same visibility. Example: hiding
        /// Amount sets both columns hidden. The resulting EnableTrading event re-enters here and is
        /// turned away by the flag.
        /// </summary>
        private void GridView_ColumnVisibilityChanged(object sender, ColumnEventArgs e)
        {
            if (e.Column.Name == PriceListGridColumn.Instrument.ToString() ||
                e.Column.Name == PriceListGridColumn.Symbol.ToString() ||
                e.Column.Name == PriceListGridColumn.Description.ToString())
            {
                UpdateHighlightColumn();
            }
            if (e.Column.Name == s_amountColumnName || e.Column.Name == s_enableTradingColumnName)
            {
                if (!_currentlyUpdatingColumnState)
                {
                    try
                    {
                        _currentlyUpdatingColumnState = true;
                        // Both columns are assigned, including the one that raised the event, so
                        // the order of the two assignments does not matter.
                        GridView.Columns[s_amountColumnName].Visible = e.Column.Visible;
                        GridView.Columns[s_enableTradingColumnName].Visible = e.Column.Visible;
                    }
                    finally
                    {
                        // The guard is reset even if a visibility setter throws, so later changes
                        // still propagate.
                        _currentlyUpdatingColumnState = false;
                    }
                }
            }
        }

        private void GridView_ColumnDisplayIndexChanged(object sender, ColumnEventArgs e)
        {
            if (e.Column.Name == PriceListGridColumn.Instrument.ToString() ||
                e.Column.Name == PriceListGridColumn.Symbol.ToString() ||
                e.Column.Name == PriceListGridColumn.Description.ToString())
            {
                // Reordering can change which identity column is leftmost.
                UpdateHighlightColumn();
            }
        }

        #region Grid Setup

        //Grid columns =====================================================================================================

        private void ConstructGridColumns()
        {

            //Trade type
            GridViewColumn tradeTypeColumn = GridViewConfigHelper.CreateImageColumn(PriceListGridColumn.TradeType, ColumnSetting.IsVisible | ColumnSetting.IsTradeReservedWord, new TradeTypeIconFormatter(), new TradeMakerTooltipFormatter());
            // Trade type shows only an icon, so its header carries the name as a tooltip. Width
            // and minimum width of 22 fit the icon, and FixedDisplayIndex 1 pins its position.
            tradeTypeColumn.HeaderCell.ToolTipText = Strings.ColumnInstrumentType;
            tradeTypeColumn.Width = 22;
            tradeTypeColumn.MinimumWidth = 22;
            // Header clicks sort programmatically, through _tradeTypeColSortHelper, which pairs
            // this column with TradeTypeForSorting.
            tradeTypeColumn.SortMode = GridViewColumnSortMode.Programmatic;
            tradeTypeColumn.CellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            tradeTypeColumn.CellStyle.ImageScalingMode = ImageScalingMode.None;
            tradeTypeColumn.FixedDisplayIndex = 1;
            GridView.Columns.Add(tradeTypeColumn);
            // trade type and market sort compound fields
            GridViewColumn tradeTypeForSortingColumn = GridViewConfigHelper.CreateColumn(PriceListGridColumn.TradeTypeForSorting.ToString(), PriceListGridColumn.TradeTypeForSorting, ColumnSetting.IsEnabled | ColumnSetting.IsVisible);
            // TradeTypeForSorting is created with IsVisible but is not in s_defaultColumns, so the
            // final loop hides it.
            GridView.Columns.Add(tradeTypeForSortingColumn);
            // This helper takes GridView.ViewModel and the instrument helper below takes
            // Host.ViewModel. The Host setter makes the grid's view model the host's.
            _tradeTypeColSortHelper = new AssociatedColumnsSortHelper(tradeTypeForSortingColumn, tradeTypeColumn, GridView.ViewModel, GridView);

            // Market

            GridViewColumn marketColumn = GridViewConfigHelper.CreateColumn(Strings.ColumnMarketName,
                PriceListGridColumn.Market,
                ColumnSetting.IsSortable | ColumnSetting.IsVisible,
                new DelegateFormatter<InstrumentCategory>(StringHelper.GetString));
            // Market text comes from StringHelper and its icon from
            // InstrumentCategoryIconFormatter, which draws only on grouping header rows.
            marketColumn.ImageSource = new InstrumentCategoryIconFormatter();
            GridView.Columns.Add(marketColumn);
            // Grouping by trade type uses the market column.
            tradeTypeColumn.AssociatedGroupingColumn = marketColumn;

            // Instrument with image column for sorting of trade/market columns

            GridViewColumn instrumentColumn = GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingInstrument,
                PriceListGridColumn.Instrument,
                ColumnSetting.IsVisible | ColumnSetting.IsResizeable | ColumnSetting.IsFocusable,
                null,
                new InstrumentTooltipFormatter());
            // Instrument sorting is programmatic, routed through _instrumentSortHelper and the
            // hidden InstrumentForGrouping column.
            instrumentColumn.SortMode = GridViewColumnSortMode.Programmatic;
            GridView.Columns.Add(instrumentColumn);

            GridViewColumn instrumentForGroupingColumn = GridViewDomainObjectConfig.Instrument.CreateColumn(PriceListGridColumn.InstrumentForGrouping);
            // InstrumentForGrouping never shows in the column selector and never sorts by itself.
            // Its selector text reuses the Instrument heading.
            instrumentForGroupingColumn.Visible = false;
            instrumentForGroupingColumn.AppearsInColumnSelector = false;
            instrumentForGroupingColumn.DisplayTextForColumnSelector = ClientStation.Strings.ColumnHeadingInstrument;
            instrumentForGroupingColumn.SortMode = GridViewColumnSortMode.None;
            GridView.Columns.Add(instrumentForGroupingColumn);
            // This reads Host.ViewModel, so Initialise throws a NullReferenceException when Host
            // is null.
            _instrumentSortHelper = new AssociatedColumnsSortHelper(instrumentForGroupingColumn, instrumentColumn, Host.ViewModel, GridView);

            //Symbol
            GridViewColumn symbolColumn = GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingSymbol,
                PriceListGridColumn.Symbol,
                ColumnSetting.IsResizeable | ColumnSetting.IsVisible,
                null,
                new InstrumentTooltipFormatter());
            GridView.Columns.Add(symbolColumn);

            //Description
            GridViewColumn descriptionColumn = GridViewConfigHelper.CreateColumn(
                Strings.ColumnDescription,
                PriceListGridColumn.Description,
                ColumnSetting.IsResizeable | ColumnSetting.IsVisible,
                null,
                new InstrumentTooltipFormatter());
            GridView.Columns.Add(descriptionColumn);
            GridViewColumn instrumentGroupColumn = GridViewConfigHelper.CreateColumn(Strings.ColumnInstrumentGroupName,
                PriceListGridColumn.InstrumentGroupName,
                ColumnSetting.IsVisible | ColumnSetting.IsTradeReservedWord);
            GridView.Columns.Add(instrumentGroupColumn);

            //Amount
            var amountColumn = GridViewConfigHelper.CreateColumn(Strings.ColumnAmount,
                PriceListGridColumn.Amount,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new NonZeroAmountFormatter(), 80);
            // Amount is explicitly made editable. NonZeroAmountFormatter leaves it blank until the
            // instrument's amount is positive.
            amountColumn.ReadOnly = false;
            amountColumn.Width = 80;
            amountColumn.CellStyle.ImageScalingMode = ImageScalingMode.None;
            GridView.Columns.Add(amountColumn);

            // Checkbox/Trading Enabled
            _tradeEnabledColumn = new GridViewCheckBoxColumn { HeaderText = Strings.ColumnEnableTrading,
                Name = PriceListGridColumn.EnableTrading.ToString(),
                AppearsInGroupSelector = false,
                DataPropertyName = PriceListGridColumn.EnableTrading.ToString(),
                Formatter = null,
                SortMode = GridViewColumnSortMode.NotSortable,
                IsAutoSized = false,
                Width = 40
            };
            // Checkbox column whose visibility gates every trade action. GridView_CellPainting
            // draws its cells without the checkbox for instruments that cannot trade, and
            // GridView_CellBeginEdit cancels editing of those cells.
            GridView.Columns.Add(_tradeEnabledColumn);

            //Bid
            _bidColumn = GridViewDomainObjectConfig.PriceBid.CreateColumn(PriceListGridColumn.Bid) as GridViewPriceColumn;
            // Wraps the column's own tooltip formatter, so the base text shows unless a trade
            // action applies.
            _bidColumn.TooltipTextFormatter = new PriceButtonColumnTooltipFormatter(_bidColumn.TooltipTextFormatter, this);
            // The bid button acts as a sell: this provider and Column_ButtonClicked both use
            // BuySellType.Offer for Bid, and the ask column below uses BuySellType.Bid.
            _bidColumn.CellStateProvider = new PriceButtonStateProvider(this, BuySellType.Offer);
            _bidColumn.ImageSource = new GridViewPriceColumn.MovementImageSource(_bidColumn, true);
            // Clicks on both price columns go to Column_ButtonClicked, which tells them apart by
            // column name.
            _bidColumn.ButtonClicked += Column_ButtonClicked;
            GridView.Columns.Add(_bidColumn);

            //Ask
            _askColumn = GridViewDomainObjectConfig.PriceAsk.CreateColumn(PriceListGridColumn.Ask) as GridViewPriceColumn;
            _askColumn.TooltipTextFormatter = new PriceButtonColumnTooltipFormatter(_askColumn.TooltipTextFormatter, this);
            _askColumn.CellStateProvider = new PriceButtonStateProvider(this, BuySellType.Bid);
            _askColumn.ImageSource = new GridViewPriceColumn.MovementImageSource(_askColumn, true);
            _askColumn.ButtonClicked += Column_ButtonClicked;
            GridView.Columns.Add(_askColumn);

            //Spread
            GridViewColumn spreadColumn = GridViewConfigHelper.CreateColumn(
                Strings.ColumnSpread,
                PriceListGridColumn.Spread,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents, null, 50);
            GridView.Columns.Add(spreadColumn);

            //ValueDate
            GridViewColumn settlementDateColumn = GridViewConfigHelper.CreateColumn(
                Strings.ColumnValueDate,
                PriceListGridColumn.ValueDate,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new PriceFieldValidDecoratorFormatter(TradeFeedField.ValueDate, new DateFormatter(DateTimeFormatFlags.NumericDateOnly)),
                70);
            settlementDateColumn.TooltipTextFormatter = new DateTimeTooltipFormatter(DateTimeFormatType.NumericDateOnly, DateTimeToolTipType.Universal);
            GridView.Columns.Add(settlementDateColumn);

            //High
            GridViewColumn highColumn = GridViewDomainObjectConfig.PriceHigh.CreateColumn(PriceListGridColumn.High) as GridViewPriceColumn;
            // High and Low reuse the price tooltip wrapper but get no click handler or button
            // state provider.
            highColumn.TooltipTextFormatter = new PriceButtonColumnTooltipFormatter(highColumn.TooltipTextFormatter, this);
            GridView.Columns.Add(highColumn);

            //Low
            GridViewColumn lowColumn = GridViewDomainObjectConfig.PriceLow.CreateColumn(PriceListGridColumn.Low) as GridViewPriceColumn;
            lowColumn.TooltipTextFormatter = new PriceButtonColumnTooltipFormatter(lowColumn.TooltipTextFormatter, this);
            GridView.Columns.Add(lowColumn);

            //NetChange
            GridView.Columns.Add(GridViewDomainObjectConfig.PriceNetChange.CreateColumn(PriceListGridColumn.NetChange));

            // PctChange
            GridViewColumn pctChangeColumn = GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingPercentChange,
                PriceListGridColumn.PctChange,
                ColumnSetting.IsTradeReservedWord | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new PriceFieldValidDecoratorFormatter(TradeFeedField.PctChange, new PercentFormatter()), 70);
            // ProgrammaticSwitch sorting for this column is handled by _pctChangeColSortHelper.
            // The header tooltip puts the percent-change heading into
            // TooltipPercentChangeColumnHeader1, and Volatility uses the same pattern below.
            pctChangeColumn.SortMode = GridViewColumnSortMode.ProgrammaticSwitch;
            pctChangeColumn.HeaderStyle.TooltipText = String.Format(Strings.TooltipPercentChangeColumnHeader1, ClientStation.Strings.ColumnHeadingPercentChange);
            GridView.Columns.Add(pctChangeColumn);
            // Unlike the instrument helper, this one gets a null view model when there is no host,
            // instead of throwing.
            _pctChangeColSortHelper = new OneOffColumnSortHelper(pctChangeColumn, _host != null ? _host.ViewModel : null);

            //BidSize
            GridView.Columns.Add(GridViewDomainObjectConfig.BidSize.CreateColumn(PriceListGridColumn.BidSize));

            //AskSize
            GridView.Columns.Add(GridViewDomainObjectConfig.AskSize.CreateColumn(PriceListGridColumn.AskSize));

            //BidYield
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(
                Strings.ColumnBidYield,
                PriceListGridColumn.BidYield,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new PriceFormatter(PriceFeedField.Yield),
                70));

            //AskYield
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(
                Strings.ColumnAskYield,
                PriceListGridColumn.AskYield,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new PriceFormatter(PriceFeedField.YieldAsk),
                70));

            //LastClose
            GridView.Columns.Add(GridViewDomainObjectConfig.PriceLastClose.CreateColumn(PriceListGridColumn.LastClose));

            //Open
            GridView.Columns.Add(GridViewDomainObjectConfig.PriceOpen.CreateColumn(PriceListGridColumn.Open));

            //LotSize
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.ColumnLotSize, PriceListGridColumn.LotSize, ColumnSetting.IsVisible, null, 70));

            //Last Trading Date
            GridViewColumn lastTradingDateColumn = GridViewDomainObjectConfig.LastTradingDate.CreateColumn(PriceListGridColumn.LastTradingDate);
            // Last trading date, like Exchange below, is not sortable.
            lastTradingDateColumn.SortMode = GridViewColumnSortMode.None;
            lastTradingDateColumn.Width = 70;
            GridView.Columns.Add(lastTradingDateColumn);

            //Expiry Date
            GridViewColumn expiryDateColumn = GridViewConfigHelper.CreateColumn(
                Strings.ColumnExpiryDate,
                PriceListGridColumn.ExpiryDate,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new PriceFieldValidDecoratorFormatter(TradeFeedField.ProductExpiryDate, new DateFormatter(DateTimeFormatFlags.None)),
                70);
            // The (string) cast selects the constructor overload that takes a string for the null
            // argument.
            expiryDateColumn.TooltipTextFormatter = new DateTimePersistedValueToolTipFormatter((string)null);
            GridView.Columns.Add(expiryDateColumn);

            //Notice Date
            GridViewColumn noticeDateColumn = GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingNoticeDate,
                PriceListGridColumn.NoticeDate,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new PriceFieldValidDecoratorFormatter(TradeFeedField.NoticeDate, new DateFormatter(DateTimeFormatFlags.None)),
                70);
            noticeDateColumn.TooltipTextFormatter = new DateTimePersistedValueToolTipFormatter((string)null);
            GridView.Columns.Add(noticeDateColumn);

            //Volume
            GridView.Columns.Add(GridViewDomainObjectConfig.Volume.CreateColumn(PriceListGridColumn.Volume));

            //Open Interest
            GridViewColumn openInterestColumn = GridViewConfigHelper.CreateColumn(
                Strings.ColumnOpenInterest,
                PriceListGridColumn.OpenInterest,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new DelegateFormatter<double>(delegate(double d) { return double.IsNaN(d) ? string.Empty : Formatting.FormatAmount(d); }),
                70);
            // Open interest shows NaN as empty text and formats other values as amounts.
            GridView.Columns.Add(openInterestColumn);

            // Delay
            GridViewColumn delayColumn = GridViewConfigHelper.CreateColumn(
                Strings.ColumnDelay,
                PriceListGridColumn.Delay,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new DelegateFormatter<double>(delegate(double i) { return string.Empty; }),
                new DelayColumnTooltipFormatter());
            // Delay cell text is always empty. The icon from DelayIconFormatter and the tooltip
            // from DelayColumnTooltipFormatter carry the information.
            delayColumn.ImageSource = new DelayIconFormatter();
            delayColumn.DisplayTextForColumnSelector = Strings.ColumnDelay;
            delayColumn.Width = 22;
            GridView.Columns.Add(delayColumn);

            // Last Updated
            GridViewColumn lastUpdatedDateColumn = GridViewConfigHelper.CreateColumn(
                Strings.ColumnLastUpdateDate,
                PriceListGridColumn.LastUpdatedDate,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new PriceFieldValidDecoratorFormatter(TradeFeedField.LastTradeUpdateUtcTime, new DateFormatter(DateTimeFormatFlags.None)),
                new DateTimeTooltipFormatter(DateTimeFormatType.Full, DateTimeToolTipType.Local));
            lastUpdatedDateColumn.Width = 70;
            GridView.Columns.Add(lastUpdatedDateColumn);
            // LastUpdated is a default column, while LastUpdatedDate above is not.
            GridView.Columns.Add(GridViewDomainObjectConfig.LastUpdated.CreateColumn(PriceListGridColumn.LastUpdated));

            //Last Traded
            GridViewColumn lastTradedColumn = GridViewDomainObjectConfig.PriceLastTraded.CreateColumn(PriceListGridColumn.LastTraded) as GridViewPriceColumn;
            // LoadSettings later looks this column up by name and casts it to GridViewPriceColumn
            // to set ShowPriceMovement.
            lastTradedColumn.TooltipTextFormatter = new PriceButtonColumnTooltipFormatter(lastTradedColumn.TooltipTextFormatter, this);
            GridView.Columns.Add(lastTradedColumn);

            //Last Price Update
            GridViewColumn lastPriceUpdateColumn = GridViewConfigHelper.CreateColumn(
                Strings.ColumnLastPriceUpdate,
                PriceListGridColumn.LastPriceUpdated,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new PriceFieldValidDecoratorFormatter(TradeFeedField.PriceUpdateUtcTime, new TimeFormatter()),
                new DateTimeTooltipFormatter(DateTimeFormatType.Full, DateTimeToolTipType.Local));
            lastPriceUpdateColumn.Width = 80;
            GridView.Columns.Add(lastPriceUpdateColumn);

            // Country
            GridViewColumn countryNameColumn = GridViewConfigHelper.CreateImageColumn(
                PriceListGridColumn.CountryName,
                ColumnSetting.None, // the column is used to hold the country name and never be displayed or used by the user
                new CountryNameFormatter()
            );
            countryNameColumn.Visible = false;
            countryNameColumn.DisplayTextForColumnSelector = ClientStation.Strings.ColumnHeadingCountry;
            GridView.Columns.Add(countryNameColumn); // add this invisible column for sorting purposes only, before _countryColumn

            GridViewColumn countryColumn = GridViewConfigHelper.CreateImageColumn(
                PriceListGridColumn.Country,
                ColumnSetting.IsSortable | ColumnSetting.IsTradeReservedWord | ColumnSetting.HasContents,
                new CountryIconFormatter(),
                new CountryColumnTooltipFormatter());
            // Grouping by country uses the hidden CountryName column's values.
            countryColumn.AssociatedGroupingColumn = countryNameColumn;
            countryColumn.DisplayTextForColumnSelector = ClientStation.Strings.ColumnHeadingCountry;
            countryColumn.Width = 20;
            countryColumn.CellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            countryColumn.CellStyle.ImageScalingMode = ImageScalingMode.None;
            GridView.Columns.Add(countryColumn); // add the actual country column itself after the trade country column (above) to show +/- sorting in Country column while sorting by country name

            //Currency
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.ColumnCurrency, PriceListGridColumn.Currency, ColumnSetting.None, null, 70));

            //Exchange
            GridViewColumn exchangeColumn = GridViewDomainObjectConfig.Exchange.CreateColumn(PriceListGridColumn.Exchange);
            // Exchange is not sortable and has a fixed width of 70.
            exchangeColumn.SortMode = GridViewColumnSortMode.None;
            exchangeColumn.Width = 70;
            GridView.Columns.Add(exchangeColumn);

            //ExchangeMarket
            GridViewColumn exchangeMarketColumn = GridViewConfigHelper.CreateColumn(Strings.ColumnExchangeMarket, PriceListGridColumn.ExchangeMarket, ColumnSetting.None, new DelegateFormatter<ExchangeData>(
                delegate(ExchangeData exchange) { return exchange == null ? null : exchange.ShortMarketName; }),
                new DelegateFormatter<ExchangeData>(
                delegate(ExchangeData exchange) { return exchange == null ? null : exchange.MarketName; }));
            // Cell text is the short market name and the tooltip is the full name. A null
            // ExchangeData gives null for both.
            exchangeMarketColumn.Width = 70;
            GridView.Columns.Add(exchangeMarketColumn);

            //NetPosition
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.ColumnNetPosition, PriceListGridColumn.NetPosition, ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents, new AmountFormatter(), 80));

            // News
            GridViewColumn newsAlertColumn = GridViewConfigHelper.CreateImageColumn(
                PriceListGridColumn.NewsAlert,
                ColumnSetting.IsSortable | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new NewsIconFormatter(),
                new NewsTooltipFormatter(this)
                );
            // Icon-only column, so its name lives in the header tooltip and in the column selector
            // text.
            newsAlertColumn.HeaderCell.ToolTipText = Strings.ColumnNewsAlert;
            newsAlertColumn.Width = 20;
            newsAlertColumn.CellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            newsAlertColumn.CellStyle.ImageScalingMode = ImageScalingMode.None;
            newsAlertColumn.DisplayTextForColumnSelector = Strings.ColumnNewsAlert;
            GridView.Columns.Add(newsAlertColumn);

            // Volatility
            GridViewColumn volatilityColumn = GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingVolatilityMid,
                PriceListGridColumn.VolatilityMid,
                ColumnSetting.IsTradeReservedWord | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new VolatilityFormatter(), 70);
            // Volatility uses ProgrammaticSwitch sorting and the same header tooltip format as
            // PctChange.
            volatilityColumn.SortMode = GridViewColumnSortMode.ProgrammaticSwitch;
            volatilityColumn.HeaderStyle.TooltipText = String.Format(Strings.TooltipPercentChangeColumnHeader1, ClientStation.Strings.ColumnHeadingVolatilityMid);
            GridView.Columns.Add(volatilityColumn);

            //Forward point columns - delta, gamma, rho, theta, vega
            GridViewColumn deltaColumn = GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingDelta, PriceListGridColumn.GreekDelta,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new GreeksFormatter(2), 80);
            // Delta gets 2 decimals and the other Greeks 4. Visible = false here is overridden by
            // the final loop, which hides them anyway because they are not defaults.
            deltaColumn.Visible = false;
            GridView.Columns.Add(deltaColumn);

            GridViewColumn gammaColumn = GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingGamma, PriceListGridColumn.GreekGamma,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new GreeksFormatter(4), 80);
            gammaColumn.Visible = false;
            GridView.Columns.Add(gammaColumn);

            GridViewColumn rhoColumn = GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingRho, PriceListGridColumn.GreekRho,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new GreeksFormatter(4), 80);
            rhoColumn.Visible = false;
            GridView.Columns.Add(rhoColumn);

            GridViewColumn thetaColumn = GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingTheta, PriceListGridColumn.GreekTheta,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new GreeksFormatter(4), 80);
            thetaColumn.Visible = false;
            GridView.Columns.Add(thetaColumn);

            GridViewColumn vegaColumn = GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingVega, PriceListGridColumn.GreekVega,
                ColumnSetting.IsEnabled | ColumnSetting.IsVisible | ColumnSetting.HasContents,
                new GreeksFormatter(4), 80);
            vegaColumn.Visible = false;
            GridView.Columns.Add(vegaColumn);

            //Configure columns based on Prices DefaultColumns========================
            foreach (GridViewColumn col in GridView.Columns)
            {
                //This will throw an exception for a column in the grid whose name isn't in the PriceListGridColumn enum.
                PriceListGridColumn column = (PriceListGridColumn)Enum.Parse(typeof(PriceListGridColumn), col.Name);
                // Every column's visibility ends up as its membership in s_defaultColumns,
                // overriding the Visible values set above. Amount and EnableTrading are both
                // defaults, so they start paired.
                col.Visible = s_defaultColumns.Contains(column);
            }

           
        }

        /// <summary>
        /// Connects cell text highlighting on this grid to the filter control's matched property,
        /// and gives the control the grid. No reference to the CellTextHighlighter is kept here.
        /// </summary>
        public override void SetupFilterHighlightControl(FilterAndHighlightControl filterHighlightControl)
        {
            new CellTextHighlighter(GridView, filterHighlightControl, filterHighlightControl.MatchedProperty);
            filterHighlightControl.GridView = GridView;
        }

        #endregion

        #region Selection / settings

        public void EditUserGroup(string name)
        {
            // Exposes the base class's user group editing as a public member.
            base.EditUserGroup(name);
        }

        /// <summary>
        /// Replaces the selection with the given instruments. With moveFocus, the last instrument
        /// in the list gets focus. Instruments with no row are skipped, and a null or empty list
        /// leaves the current selection untouched.
        /// </summary>
        public void SelectAndFocusInstruments(IList<PriceListInstrument> instruments, bool moveFocus = true)
        {
            if (instruments == null || instruments.Count == 0)
                return;

            GridView.ClearSelection();
            if (moveFocus)
            {
                // Focus goes to the last instrument's row before the selection is rebuilt.
                IGridRowItem focusItem = GridView.ViewModel.FindRowItemForModelItem(instruments[instruments.Count - 1]);
                if (focusItem != null)
                {
                    GridView.SetFocusAt(focusItem);
                }
            }

            try
            {
                // Raised events are suppressed while IsSelected is set row by row. finally turns
                // them back on even if a lookup throws.
                GridView.ViewModel.StateHelper.SuppressRaisedEvents(true);
                foreach (PriceListInstrument instrument in instruments)
                {
                    IGridRowItem rowItem = GridView.ViewModel.FindRowItemForModelItem(instrument);
                    if (rowItem != null)
                    {
                        rowItem.IsSelected = true;
                    }
                }
            }
            finally
            {
                GridView.ViewModel.StateHelper.SuppressRaisedEvents(false);
            }
        }

        public void CopySelectedInstrumentsToClipboard()
        {
            GridView.CopySelectedItemsToClipboard();
        }

        public void ResetStates()
        {
        }

        /// <summary>
        /// Applies saved display settings. Grid state is applied only on the first call; later
        /// calls update only the font, price movement and highlight settings.
        /// _currentlyUpdatingSettings keeps these changes from being reported to the host, and the
        /// column lookups mean this must follow Initialise.
        /// </summary>
        public void LoadSettings(IPriceDisplayModuleSettings props)
        {
            _currentlyUpdatingSettings = true;
            CurrentFont = props.FontConfiguration.ToFont(9.75f);
            if (!_initialDisplaySettingsLoaded)
            {
                GridView.SetState(props.GridViewState);
                _initialDisplaySettingsLoaded = true;
            }

            // ShowPriceMovement goes to all five price columns. Low, High and LastTraded are found
            // by name and cast, so they must exist as GridViewPriceColumn.
            _askColumn.ShowPriceMovement = props.ShowPriceMovement;
            _bidColumn.ShowPriceMovement = props.ShowPriceMovement;
            ((GridViewPriceColumn)GridView.GetColumnByName(PriceListGridColumn.Low.ToString())).ShowPriceMovement = props.ShowPriceMovement;
            ((GridViewPriceColumn)GridView.GetColumnByName(PriceListGridColumn.High.ToString())).ShowPriceMovement = props.ShowPriceMovement;
            ((GridViewPriceColumn)GridView.GetColumnByName(PriceListGridColumn.LastTraded.ToString())).ShowPriceMovement = props.ShowPriceMovement;

            // Highlight duration and fading come from the settings.
            _itemHighlighter.HighlightDuration = props.HighlightDuration;
            _itemHighlighter.FadeHighlight = props.HighlightFade;
            _currentlyUpdatingSettings = false;
        }

        /// <summary>
        /// Always writes the grid state, but writes the font only when one is set, so a null
        /// CurrentFont leaves the stored font unchanged.
        /// </summary>
        public void SaveSettings(IPriceDisplayModuleSettings props)
        {
            props.GridViewState = GridView.GetState();
            if (CurrentFont != null)
            {
                props.FontConfiguration = FontConfiguration.FromFont(CurrentFont, true);
            }
        }

        #endregion

        #region Column Selector / Grouping

        /// <summary>
        /// Shows the column and group selector dialog.
        /// </summary>
        /// <param name="settingsTabPage">The name of the settings tab page to display.</param>
        public override void ShowColumnAndGroupSelector(string settingsTabPage)
        {
            // Opens the dialog modally. The two handlers keep Amount and EnableTrading paired
            // inside the selector and supply this grid's defaults for the Default button.
            ColumnGroupSelectorForm form = GridView.GetColumnAndGroupSelector();
            form.DefaultButtonClicked += ColumnConfigurationForm_DefaultButtonClicked;
            form.ColumnSelector.ColumnStateChanged += ColumnSelector_ColumnStateChanged;
            form.ShowDialog(this);
        }

        /// <summary>
        /// Mirrors GridView_ColumnVisibilityChanged inside the dialog: toggling Amount or
        /// EnableTrading sets both to the same visibility. It shares _currentlyUpdatingColumnState
        /// with the grid handler, so calls made while either is propagating return at once.
        /// </summary>
        private void ColumnSelector_ColumnStateChanged(object sender, ColumnSelector.ColumnStateChangedEventArgs e)
        {
            if (_currentlyUpdatingColumnState)
            {
                return;
            }

            ColumnSelector colSelector = sender as ColumnSelector;
            if (e.ColumnState.ColumnName == s_amountColumnName ||
                e.ColumnState.ColumnName == s_enableTradingColumnName)
            {
                try
                {
                    _currentlyUpdatingColumnState = true;
                    colSelector.Columns.FindByName(s_amountColumnName).SetVisible(e.ColumnState.IsVisible);
                    colSelector.Columns.FindByName(s_enableTradingColumnName).SetVisible(e.ColumnState.IsVisible);
                }
                finally
                {
                    _currentlyUpdatingColumnState = false;
                }
            }
        }

        /// <summary>
        /// On the column tab, resets visibility to s_defaultColumns; on any other tab, clears all
        /// groupings. Enum.Parse throws for a selector column name outside PriceListGridColumn.
        /// </summary>
        private void ColumnConfigurationForm_DefaultButtonClicked(object sender, EventArgs e)
        {
            //Set the default visible columns for the Price Monitor
            ColumnGroupSelectorForm form = sender as ColumnGroupSelectorForm;
            if (form != null)
            {
                if (form.CurrentTab == ColumnGroupSelectorForm.VisibleTab.ColumnSelector)
                {
                    foreach (ColumnState columnState in form.ColumnSelector.Columns)
                    {
                        PriceListGridColumn column = (PriceListGridColumn)Enum.Parse(typeof(PriceListGridColumn), columnState.ColumnName);
                        bool visible = s_defaultColumns.Contains(column);
                        columnState.SetVisible(visible);
                    }
                }
                else
                {
                    GroupSelector groupSelector = form.GroupSelector;
                    groupSelector.GroupedColumns.Clear();
                }
            }
        }

        #endregion

        /// <summary>
        /// Applies the HTML customisation and also hides Country.
        /// </summary>
        public override void CustomiseExportView(ExportView view)
        {
            CustomiseExportViewForHtml(view);

            view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.Country.ToString(), false);
        }

		/// <summary>
		/// Copies grid formatters for s_forceFormatColumns into the export view, hides the icon,
		/// button and detail columns, and then gives the price columns a plain text formatter.
		/// </summary>
		public override void CustomiseExportViewForHtml(ExportView view)
		{
			foreach (PriceListGridColumn column in s_forceFormatColumns)
			{
				GridViewColumn gridViewColumn = GridView.GetColumnByName(column.ToString());
				if (gridViewColumn != null)
				{
					if (column == PriceListGridColumn.Country)
					{
						// For country the grid column uses the hidden sort column for its formatter to show the actual country name, rather than the icon
						// but the export column uses only the country column itself, so fill it from the normal hidden country column and change the column heading label
						GridViewColumn countryColumn = GridView.GetColumnByName(PriceListGridColumn.CountryName.ToString());
						// The export heading for Country becomes the country label, and its text
						// comes from the CountryName column's formatter rather than the icon
						// formatter.
						ExportViewColumn exportViewColumn = view.GetColumnByName(column.ToString());
						exportViewColumn.CustomHeaderText = ClientStation.Strings.ColumnHeadingCountry;
						view.SetColumnFormatter(column.ToString(), countryColumn.Formatter);
					}
					else
					{
						view.SetColumnFormatter(column.ToString(), gridViewColumn.Formatter);
					}
				}
			}

		    // Hidden in every export: the icon columns, EnableTrading, the price columns, and
		    // detail columns such as sizes, open, close, volume, notice date and the Greeks.
		    view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.TradeType.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.EnableTrading.ToString(), false);
            view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.NewsAlert.ToString(), false);
            view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.Bid.ToString(), false);
            view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.Ask.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.High.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.Low.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.AskSize.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.BidSize.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.LastClose.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.Open.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.LotSize.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.Volume.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.LastTraded.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.Currency.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.NoticeDate.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.OpenInterest.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.VolatilityMid.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.GreekDelta.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.GreekGamma.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.GreekRho.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.GreekTheta.ToString(), false);
			view.SetColumnVisibilityByDataPropertyName(PriceListGridColumn.GreekVega.ToString(), false);

			// Format the bid/ask columns (they're not exported by default, but other columns that rely
			// on value and format are exported, eg spread, mid)

			var priceFormatter = new DelegateFormatter<FeedPrice> (delegate(FeedPrice price) 
			{
				// A price whose IsValidValue is false exports as null. Otherwise FormatMarketPrice
				// formats it with the price's own instrument data.
				if (!price.IsValidValue)
					return null;

				return Formatting.FormatMarketPrice(price.Value, price.InstrumentData);
			});

			view.SetColumnFormatterByDataPropertyName(PriceListGridColumn.Bid.ToString(), priceFormatter);
			view.SetColumnFormatterByDataPropertyName(PriceListGridColumn.Ask.ToString(), priceFormatter);
			view.SetColumnFormatterByDataPropertyName(PriceListGridColumn.High.ToString(), priceFormatter);
			view.SetColumnFormatterByDataPropertyName(PriceListGridColumn.Low.ToString(), priceFormatter);
			view.SetColumnFormatterByDataPropertyName(PriceListGridColumn.LastTraded.ToString(), priceFormatter);
		}

        /// <summary>
        /// Always returns true. The content is the HTML export view from GetGridExportViewForHTML.
        /// </summary>
        public bool Print(IShell shell, string moduleDisplayName)
        {
            _printHelper.Print(shell, moduleDisplayName, GetGridExportViewForHTML());
            return true;
        }

        /// <summary>
        /// Same as Print, but shows a preview; it also always returns true.
        /// </summary>
        public bool PrintPreview(IShell shell, string moduleDisplayName)
        {
            _printHelper.PrintPreview(shell, moduleDisplayName, GetGridExportViewForHTML());
            return true;
        }

        #endregion

        #region Grid event handlers

        protected override void OnContextMenuNeeded(ContextMenuEventArgs args)
        {
            // The module fills the menu for this display.
            PricesModule.BuildContextMenu(this, args.ContextMenuStrip);
        }

        private void GridView_CellValidating(object sender, CellValidatingEventArgs e)
        {
        }

        /// <summary>
        /// A press during an Amount edit sets _preventTradeAfterAmountEdit, so the same click
        /// cannot trigger a price button once the edit ends. A press on Bid or Ask also hides focus
        /// cues.
        /// </summary>
        private void GridView_MouseDown(object sender, MouseEventArgs e)
        {
            if (_editingAmount)
            {
                _preventTradeAfterAmountEdit = true;
            }

            _mouseDownX = e.X;
            _mouseDownY = e.Y;

            GridViewHitTestInfo hitTestInfo = GridView.HitTest(_mouseDownX, _mouseDownY);
            if (hitTestInfo.Column != null &&
                (hitTestInfo.Column.Name == s_bidColumnName || hitTestInfo.Column.Name == s_askColumnName))
            {
                GridView.HideFocusCues();
            }
        }

        /// <summary>
        /// Returns null for non-row items, such as group headers, and for rows that wrap something
        /// other than a PriceListInstrument.
        /// </summary>
        private static PriceListInstrument GetInstrumentFromGridItem(IGridItem item)
        {
            IGridRowItem rowItem = item as IGridRowItem;
            if (rowItem != null)
            {
                return rowItem.WrappedObject as PriceListInstrument;
            }
            return null;
        }

        /// <summary>
        /// Ends the guard set in GridView_MouseDown and repaints Bid and Ask, so their buttons can
        /// become active again.
        /// </summary>
        private void GridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (_preventTradeAfterAmountEdit)
            {
                _preventTradeAfterAmountEdit = false;
                InvalidateBidAndAskColumns();
            }
        }

        /// <summary>
        /// A second way to end the guard: once the grid no longer holds the mouse capture, the
        /// guard is cleared and the buttons are repainted.
        /// </summary>
        private void GridView_MouseCaptureChanged(object sender, EventArgs e)
        {
            if (!GridView.DataGridViewHasCapturedMouse && _preventTradeAfterAmountEdit)
            {
                _preventTradeAfterAmountEdit = false;
                InvalidateBidAndAskColumns();
            }
        }

        /// <summary>
        /// Repainting Bid and Ask makes PriceButtonStateProvider read the edit flags again,
        /// enabling or disabling the buttons.
        /// </summary>
        private void InvalidateBidAndAskColumns()
        {
            GridView.InvalidateColumn(PriceListGridColumn.Bid.ToString());
            GridView.InvalidateColumn(PriceListGridColumn.Ask.ToString());
        }

        /// <summary>
        /// True when the module allows trading, the instrument is tradable and at least one side
        /// has a valid price. It does not look at the row's TradeEnabled tick; it decides whether
        /// the EnableTrading checkbox can be edited or drawn.
        /// </summary>
        internal bool IsTradingPossible(PriceListInstrument instrument)
        {
            return _pricesModule.IsTradingEnabled &&
                   instrument.InstrumentData.IsTradable &&
                   (instrument.HasValidPrice(MarketSide.Bid) || instrument.HasValidPrice(MarketSide.Ask));
        }

        /// <summary>
        /// Direct trading needs all of these: the instrument allows it on that side, the row is
        /// ticked TradeEnabled, the module allows trading, and EnableTrading is visible. Hiding
        /// EnableTrading, or Amount, which is paired with it, turns this off along with the two
        /// checks below.
        /// </summary>
        internal bool IsTradingEnabled(PriceListInstrument instrument, MarketSide marketSide)
        {
            return instrument.CanDirectTrade(marketSide) &&
                   instrument.TradeEnabled &&
                   _pricesModule.IsTradingEnabled &&
                   (_tradeEnabledColumn == null || _tradeEnabledColumn.Visible);
        }

        /// <summary>
        /// Has the same gates as IsTradingEnabled, but the instrument test asks whether its current
        /// quick trade for this buy/sell side can go as an advanced order.
        /// </summary>
        internal bool CanPlaceOrder(PriceListInstrument instrument, BuySellType buySell)
        {
            return instrument.CanAdvancedOrderTrade(instrument.CurrentQuickTrade(buySell)) &&
                   instrument.TradeEnabled &&
                   _pricesModule.IsTradingEnabled &&
                   (_tradeEnabledColumn == null || _tradeEnabledColumn.Visible);
        }

        /// <summary>
        /// Has the same gates again, with the instrument test for opening a trade ticket on the
        /// given market side.
        /// </summary>
        internal bool CanLaunchTradeTicket(PriceListInstrument instrument, MarketSide marketSide)
        {
            return instrument.CanLaunchTradeTicket(marketSide) &&
                   instrument.TradeEnabled &&
                   _pricesModule.IsTradingEnabled &&
                   (_tradeEnabledColumn == null || _tradeEnabledColumn.Visible);
        }

        private void GridView_CellEndEdit(object sender, CellEventArgs e)
        {
            // Ends the Amount edit. If a mouse press is pending, the repaint waits for
            // GridView_MouseUp or for the capture loss, each of which clears the guard and
            // invalidates Bid and Ask.
            if (e.ColumnName == PriceListGridColumn.Amount.ToString())
            {
                _editingAmount = false;
                if (!_preventTradeAfterAmountEdit)
                {
                    InvalidateBidAndAskColumns();
                }
            }
        }

        /// <summary>
        /// Edits are allowed only on rows of tradable instruments. Everything else is cancelled,
        /// including group rows and instruments without InstrumentData. Starting an Amount edit
        /// disables the price buttons, and editing EnableTrading is cancelled when
        /// IsTradingPossible fails.
        /// </summary>
        private void GridView_CellBeginEdit(object sender, CellBeginEditEventArgs e)
        {
            IGridRowItem rowItem = e.GridItem as IGridRowItem;
            if (rowItem != null)
            {
                PriceListInstrument instrument = rowItem.WrappedObject as PriceListInstrument;
                if (instrument != null && instrument.InstrumentData != null && instrument.InstrumentData.IsTradable)
                {
                    if (e.ColumnName == PriceListGridColumn.Amount.ToString())
                    {
                        _editingAmount = true;
                        InvalidateBidAndAskColumns();
                    }

                    if (e.ColumnName == PriceListGridColumn.EnableTrading.ToString() && !IsTradingPossible(instrument))
                    {
                        e.Cancel = true;
                    }
                    return;
                }
            }

            e.Cancel = true;
        }

        /// <summary>
        /// Turns a price button click into one action, tried in order: direct trade, order request,
        /// trade ticket. Clicks are ignored during or just after an Amount edit, on non-instrument
        /// rows, and in the cell's outer margin. Example: an Ask click with direct trading off but
        /// a placeable quick-trade order calls RequestPlaceOrder(instrument, BuySellType.Bid).
        /// </summary>
        private void Column_ButtonClicked(object sender, CellEventArgs e)
        {
            PriceListInstrument instrument = GetInstrumentFromGridItem(e.GridItem);
            if (_editingAmount || _preventTradeAfterAmountEdit || instrument == null || !MouseIsInCellButtonArea())
                return;

            BuySellType buySell;
            MarketSide marketSide;
            // Ask buys (BuySellType.Bid) against the ask side, and Bid sells (BuySellType.Offer)
            // against the bid side. Any other column does nothing.
            if (e.ColumnName == PriceListGridColumn.Ask.ToString())
            {
                buySell = BuySellType.Bid;
                marketSide = MarketSide.Ask;
            }
            else if (e.ColumnName == PriceListGridColumn.Bid.ToString())
            {
                buySell = BuySellType.Offer;
                marketSide = MarketSide.Bid;
            }
            else
            {
                return;
            }

            if (IsTradingEnabled(instrument, marketSide))
            {
                _pricesModule.Trade(instrument, buySell);
            }
            else if (CanPlaceOrder(instrument, buySell))
            {
                _pricesModule.RequestPlaceOrder(instrument, buySell);
            }
            else if (CanLaunchTradeTicket(instrument, marketSide))
            {
                // The location passed to LaunchTradeTicket is the screen rectangle from
                // GetCellBounds for the clicked row at column DisplayIndex + 1. It stays null when
                // the item is not a row item.
                ControlLocation location = null;
                IGridRowItem rowItem = e.GridItem as IGridRowItem;
                if (rowItem != null)
                {
                    GridViewColumn column = GridView.Columns.GetByName(e.ColumnName);
                    Rectangle cellBounds = GridView.GetCellBounds(rowItem.DisplayListIndex, column.DisplayIndex + 1);
                    Point screenLocation = GridView.PointToScreen(cellBounds.Location);
                    location = new ControlLocation(screenLocation, cellBounds.Size);
                }
                _pricesModule.LaunchTradeTicket(instrument, buySell, location);
            }
        }

        /// <summary>
        /// Double-clicking an instrument row passes the column and the instrument to the module. A
        /// column whose name is not in PriceListGridColumn is reported as Symbol.
        /// </summary>
        private void GridView_CellDoubleClick(object sender, CellEventArgs e)
        {
            PriceListInstrument instrument = GetInstrumentFromGridItem(e.GridItem);
            if (instrument != null)
            {
                PriceListGridColumn column;
                if (!Enum.TryParse(e.ColumnName, out column))
                {
                    column = PriceListGridColumn.Symbol;
                }
                _pricesModule.HandleClick(column, instrument);
            }
        }

        /// <summary>
        /// Hit-tests the current pointer position and accepts only points inside a margin of 4
        /// pixels left and right and 1 pixel top and bottom. Example: width 60 and row height 20
        /// accept X from 4 to 55 and Y from 1 to 18.
        /// </summary>
        private bool MouseIsInCellButtonArea()
        {
            GridViewHitTestInfo hitTestInfo = GridView.HitTest();
            return hitTestInfo.PositionWithinCell.X >= 4 &&
                   hitTestInfo.PositionWithinCell.X < hitTestInfo.Column.Width - 4 &&
                   hitTestInfo.PositionWithinCell.Y >= 1 &&
                   hitTestInfo.PositionWithinCell.Y < hitTestInfo.RowHeight - 1;
        }

        /// <summary>
        /// For EnableTrading cells of instruments that cannot trade, paints only the background,
        /// border and focus, so no checkbox appears. Handled is set, so the grid does not paint the
        /// cell itself.
        /// </summary>
        private void GridView_CellPainting(object sender, CellPaintingEventArgs e)
        {
            IGridRowItem rowItem = e.GridItem as IGridRowItem;
            if (rowItem != null)
            {
                PriceListInstrument instrument = rowItem.WrappedObject as PriceListInstrument;
                if (e.ColumnName == s_enableTradingColumnName && !IsTradingPossible(instrument))
                {
                    e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.Focus);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Rejected instruments get the rejected colour in every cell. Otherwise PctChange and
        /// NetChange are coloured by sign unless the row is selected. Separately, the Amount cell
        /// of a trade-enabled row whose validation is not Valid shows the status icon on the left
        /// and the status text as its tooltip.
        /// </summary>
        private void GridView_CellStyling(object sender, CellStylingEventArgs e)
        {
            IGridRowItem rowItem = e.GridItem as IGridRowItem;
            if (rowItem == null)
                return;

            ObjectRowItem<PriceListInstrument> objectRowItem = rowItem as ObjectRowItem<PriceListInstrument>;
            PriceListInstrument instrument = objectRowItem.WrappedObject as PriceListInstrument;
            if (instrument.IsRejected)
            {
                e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.PriceRejected);
            }
            else if (e.ColumnName == PriceListGridColumn.PctChange.ToString() && !rowItem.IsSelected)
            {
                HighlightGainsAndLosses(e, instrument.PctChange);
            }
            else if (e.ColumnName == PriceListGridColumn.NetChange.ToString() && !rowItem.IsSelected)
            {
                HighlightGainsAndLosses(e, instrument.NetChange);
            }

            if (e.ColumnName == s_amountColumnName && instrument.TradeEnabled &&
                instrument.ValidationResult(default(MarketSide)).Status != ValidationStatus.Valid)
            {
                int imageIndex = UIHelper.GetValidationImageIndex(instrument.ValidationResult(default(MarketSide)).Status);
                e.CellStyle.Image = ClientStation.Resources.Icons.Images[imageIndex];
                e.CellStyle.ImageAlignment = DataGridViewContentAlignment.MiddleLeft;
                e.CellStyle.TooltipText = UIHelper.GetValidationStatusText(instrument.ValidationResult(default(MarketSide)), false);
            }
        }

        /// <summary>
        /// Negative values get the PriceDown colour and positive ones PriceUp. Zero and NaN keep
        /// the current colour, because both comparisons are false for them. Example: -0.25 is shown
        /// as down, 0 is unchanged.
        /// </summary>
        private static void HighlightGainsAndLosses(CellStylingEventArgs e, double value)
        {
            if (value < 0)
            {
                e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.PriceDown);
            }
            else if (value > 0)
            {
                e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.PriceUp);
            }
        }

        /// <summary>
        /// A drag that starts on Bid or Ask of an instrument with any trade action is marked
        /// Handled and gets no drag data, so pressing a price button does not start a row drag.
        /// Otherwise the selected items become the drag data.
        /// </summary>
        private void GridView_RowDragged(object sender, RowDraggedEventArgs e)
        {
            PriceListInstrument instrument = GetInstrumentFromGridItem(e.FocusRow);
            if (instrument != null &&
                (IsTradingEnabled(instrument, default(MarketSide)) ||
                 CanPlaceOrder(instrument, BuySellType.Bid) ||
                 CanPlaceOrder(instrument, BuySellType.Offer) ||
                 CanLaunchTradeTicket(instrument, default(MarketSide))))
            {
                if (e.FocusColumn.Name == PriceListGridColumn.Ask.ToString() ||
                    e.FocusColumn.Name == PriceListGridColumn.Bid.ToString())
                {
                    e.Handled = true;
                    return;
                }
            }

            e.DragData = GridView.GetSelectedItemsForClipboard();
        }

        /// <summary>
        /// After the base clipboard content is set, adds two parallel arrays for the selected
        /// instruments: persistence data and contract parameters at the same index. Forwards carry
        /// their forward date and other types get default parameters. Instruments without
        /// InstrumentData are left out of both, and nothing is added when none remain.
        /// </summary>
        private void GridView_ClipboardDataConstructed(object sender, ClipboardDataConstructedArgs e)
        {
            SetDataToClipboard(e.ClipboardData);

            List<InstrumentPersistData> persistData = new List<InstrumentPersistData>();
            List<ContractParameters> contractParameters = new List<ContractParameters>();
            foreach (PriceListInstrument instrument in Host.GetSelectedInstruments())
            {
                if (instrument.InstrumentData == null)
                    continue;

                persistData.Add(instrument.InstrumentData.GetPersistData());
                if (instrument.InstrumentData.Type == InstrumentTypes.Forward)
                {
                    contractParameters.Add(new ContractParameters(instrument.ContractParameters.ForwardDate));
                }
                else
                {
                    contractParameters.Add(new ContractParameters());
                }
            }

            if (persistData.Count > 0)
            {
                e.ClipboardData.SetData(persistData.ToArray());
                e.ClipboardData.SetData(contractParameters.ToArray());
            }
        }

        /// <summary>
        /// First looks for tradable instruments of the host's allowed drag types and, if there are
        /// none, retries with non-tradable ones included. Each instrument found is wrapped in a new
        /// PriceListInstrument and added to DataAsModelItems with a Copy effect. With none, the
        /// effect is None.
        /// </summary>
        private void GridView_DragOverGrid(object sender, DragOverGridEventArgs e)
        {
            if (_host == null)
                return;

            InstrumentDataList instruments;
            UIHelper.GetInstrumentsFromDataObject(e.Data, _host.DragDropInstrumentTypes, InstrumentOptions.None, out instruments);
            if (instruments.Count == 0)
            {
                UIHelper.GetInstrumentsFromDataObject(e.Data, _host.DragDropInstrumentTypes, InstrumentOptions.IncludeNonTradable, out instruments);
            }

            if (instruments.Count > 0)
            {
                foreach (InstrumentData instrumentData in instruments)
                {
                    PriceListInstrument instrument = new PriceListInstrument(instrumentData,
                        ((IShell)_pricesModule.Shell).Instruments,
                        _pricesModule.ServiceProvider.GetService<IClientInformation>());
                    e.DataAsModelItems.Add(instrument);
                }
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// The module adds the dropped instruments, and the ones it returns are reported back
        /// through DataAsModelItems. Raised events are suppressed during the add and turned back on
        /// in finally.
        /// </summary>
        private void GridView_DragDropGrid(object sender, DragOverGridEventArgs e)
        {
            if (e.Data == null)
                return;

            try
            {
                GridView.ViewModel.StateHelper.SuppressRaisedEvents(true);
                IList<PriceListInstrument> addedInstruments = PricesModule.AddInstrumentsFromDataObject(e.Data);
                foreach (PriceListInstrument instrument in addedInstruments)
                {
                    e.DataAsModelItems.Add(instrument);
                }
            }
            finally
            {
                GridView.ViewModel.StateHelper.SuppressRaisedEvents(false);
            }
        }

        /// <summary>
        /// A digit key, on the top row or the numeric keypad, moves focus to the Amount cell of the
        /// current row. A failure to move focus is logged as a warning and not rethrown.
        /// </summary>
        private void GridView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            bool isNumericKey = (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) ||
                                (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9);
            if (isNumericKey && GridView.CurrentGridItem != null)
            {
                try
                {
                    GridView.SetFocusAt(new GridView.CellLocationKey
                    {
                        ColumnName = PriceListGridColumn.Amount.ToString(),
                        ItemKey = GridView.CurrentGridItem.ItemKey
                    });
                }
                catch (Exception ex)
                {
                    ClientStation.Log.WarnFormat("GridDisplay: Unable to set focus on amount column on numeric key down preview: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Without Ctrl or Alt, Insert asks the module for new instruments and Delete removes the
        /// selected ones. With Ctrl, V pastes, X copies and then removes the selection, and the
        /// keypad plus key resizes every visible column. Alt without Ctrl is ignored.
        /// </summary>
        private void GridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Control && !e.Alt)
            {
                if (e.KeyCode == Keys.Insert)
                {
                    PricesModule.AddNewInstruments();
                    e.Handled = true;
                    // Insert also tells the host that the current instrument may have changed.
                    Host.OnCurrentInstrumentChanged();
                }
                else if (e.KeyCode == Keys.Delete)
                {
                    PricesModule.RemoveInstruments(Host.GetSelectedInstruments());
                    e.Handled = true;
                }
            }
            else if (e.Control)
            {
                if (e.KeyCode == Keys.V)
                {
                    PricesModule.PasteInstrumentsFromClipboard();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.X)
                {
                    // The copy runs before the removal, while the selection still exists.
                    GridView.CopySelectedItemsToClipboard();
                    PricesModule.RemoveInstruments(Host.GetSelectedInstruments());
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Add)
                {
                    foreach (GridViewColumn column in GridView.Columns)
                    {
                        if (column.Visible)
                        {
                            GridView.ResizeColumn(column);
                        }
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Flashes each row named in a highlight property change. Trade column headers are
        /// refreshed on any change that is not a property change, on a property change with no
        /// name, and on a change to EnableTrading.
        /// </summary>
        private void ViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
        {
            if (e.ChangeType == ViewModelChangeType.PropertyChanged && e.PropertyName == "PropertyNameHighlightInstrument")
            {
                foreach (IGridRowItem rowItem in e.ViewModelRows)
                {
                    _itemHighlighter.HighlightItem(rowItem.ItemKey);
                }
            }

            if (e.ChangeType != ViewModelChangeType.PropertyChanged ||
                string.IsNullOrEmpty(e.PropertyName) ||
                e.PropertyName == s_enableTradingColumnName)
            {
                RefreshTradeColumnHeaders();
            }
        }

        /// <summary>
        /// If any displayed row is trade-enabled, Bid and Ask get the sell/buy headings; otherwise
        /// they get the plain headings. The loop stops at the first trade-enabled row. Example:
        /// three rows with only the third enabled still give the sell/buy headings.
        /// </summary>
        private void RefreshTradeColumnHeaders()
        {
            if (_bidColumn == null || _askColumn == null)
                return;

            List<PriceListInstrument> instruments = new List<PriceListInstrument>();
            foreach (IGridItem item in Host.ViewModel.DisplayList)
            {
                IGridRowItem rowItem = item as IGridRowItem;
                if (rowItem != null)
                {
                    instruments.Add(rowItem.WrappedObject as PriceListInstrument);
                }
            }

            foreach (PriceListInstrument instrument in instruments)
            {
                if (instrument.TradeEnabled)
                {
                    _bidColumn.HeaderText = Strings.ColumnBidSell;
                    _askColumn.HeaderText = Strings.ColumnAskBuy;
                    return;
                }
            }

            _bidColumn.HeaderText = ClientStation.Strings.ColumnHeadingBid;
            _askColumn.HeaderText = ClientStation.Strings.ColumnHeadingAsk;
        }

        #endregion

        #region Formatters

        /// <summary>
        /// Formats a Trade Type for the Trade Type image column, used to display the trade configuration for an instrument
        /// </summary>
        private class TradeTypeIconFormatter : IGridItemPropertyFormatter
        {
            /// <summary>
            /// Uses the property value directly as an index into the shared icon list. Null gives
            /// no image.
            /// </summary>
            public object FormatValue(object propertyValue, object modelObject)
            {
                if (propertyValue == null)
                    return null;
                // Ok, get the image now

                int index = (int)propertyValue;
                return ClientStation.Resources.Icons.Images[index];
            }
        }

        /// <summary>
        /// Formats a News alert state for the News Alert image column, used to display the news reading state for an instrument
        /// </summary>
        private class NewsIconFormatter : IGridItemPropertyFormatter
        {
            private readonly Image _unreadNewsIcon;
            private readonly Image _readNewsIcon;

            /// <summary>
            /// The read icon is the unread icon dimmed twice, so both images come from one
            /// resource.
            /// </summary>
            public NewsIconFormatter()
            {
                _unreadNewsIcon = ClientStation.Resources.Icons.Images[ClientStation.Resources.GetIconIndex(ModuleIcon.NewsUnread)];
                _readNewsIcon = ColorHelper.GetDimmedImage(ColorHelper.GetDimmedImage(_unreadNewsIcon));
            }

            /// <summary>
            /// Unread (true) shows the full icon, false shows the dimmed one, and null shows
            /// nothing.
            /// </summary>
            public object FormatValue(object propertyValue, object modelObject)
            {
                if (propertyValue == null)
                    return null;

                bool unread = (bool)propertyValue;
                if (!unread)
                    return _readNewsIcon;

                return _unreadNewsIcon;
            }
        }

        /// <summary>
        /// Generic grid item property formatter for grid columns which display
        /// PriceListInstrument properties which may be invalid (if !PriceListInstrument.IsFieldValid() for the value being formatted).
        /// Subclasses override FormatValue(TProperty propertyValue, PriceListInstrument priceListInstrument) only.
        /// This class is intended to remove any need to override FormatValue(object,object) for such formatters
        /// </summary>
        /// <typeparam name="TProperty">The type of the PriceListInstrument property being formatted</typeparam>
        private abstract class PriceListInstrumentPropertyFormatter<TProperty> : IGridItemPropertyFormatter
        {
            /// <summary>
            /// Null when the parameterless constructor is used, which turns off the field validity
            /// check.
            /// </summary>
            private readonly PriceFeedField? _field;

            protected abstract object FormatValue(TProperty propertyValue, PriceListInstrument priceListInstrument);

            protected PriceListInstrumentPropertyFormatter(PriceFeedField field)
            {
                _field = field;
            }

            protected PriceListInstrumentPropertyFormatter()
            {
            }

            /// <summary>
            /// A null value formats as empty text and an invalid field as null. Otherwise the value
            /// is cast to TProperty and passed to the subclass; the cast throws if the column's
            /// value has another type.
            /// </summary>
            public object FormatValue(object propertyValue, object modelObject)
            {
                if (propertyValue == null)
                    return String.Empty;

                var instrument = modelObject as PriceListInstrument;
                if (_field.HasValue && !instrument.IsFieldValid(_field.Value))
                    return null;

                TProperty property = (TProperty)propertyValue;
                return FormatValue(property, instrument);
            }
        }

        /// <summary>
        /// Ignores the passed value and reads the instrument's Amount. Anything not greater than
        /// zero, NaN included, shows blank. Example: 0 gives null and 50000 gives
        /// FormatAmount(50000). It is built without a field, so no validity check applies.
        /// </summary>
        private class NonZeroAmountFormatter : PriceListInstrumentPropertyFormatter<double>
        {
            protected override object FormatValue(double propertyValue, PriceListInstrument priceListInstrument)
            {
                if (priceListInstrument == null)
                    return null;
                if (!(priceListInstrument.Amount > 0))
                {
                    return null;
                }
                return Formatting.FormatAmount(priceListInstrument.Amount);
            }
        }

        /// <summary>
        /// Checks the validity of the given feed field, then formats the value as a market price
        /// for the instrument, passing its IsDmaAccount flag.
        /// </summary>
        private class PriceFormatter : PriceListInstrumentPropertyFormatter<double>
        {
            public PriceFormatter(PriceFeedField field) : base(field) { }

            protected override object FormatValue(double propertyValue, PriceListInstrument priceListInstrument)
            {
                return Formatting.FormatMarketPrice(propertyValue, priceListInstrument.InstrumentData, priceListInstrument.IsDmaAccount);
            }
        }

        /// <summary>
        /// Shows blank for NaN and for instruments whose type has none of the Option, Combination
        /// or Strip bits. Otherwise the value is formatted with exactly the given number of
        /// decimals, both minimum and maximum.
        /// </summary>
        private class GreeksFormatter : PriceListInstrumentPropertyFormatter<double>
        {
            private readonly int _decimals;

            public GreeksFormatter(int decimals) { _decimals = decimals; }

            protected override object FormatValue(double propertyValue, PriceListInstrument priceListInstrument)
            {
                if (double.IsNaN(propertyValue))
                    return null;

                if ((priceListInstrument.InstrumentData.Type & (InstrumentTypes.Option | InstrumentTypes.Combination | InstrumentTypes.Strip)) == InstrumentTypes.NotSet)
                    return null;

                return Formatting.FormatPrice(propertyValue, _decimals, _decimals);
            }
        }

        /// <summary>
        /// NaN is blank. Other values go to FormatPercent with its flag set to true.
        /// </summary>
        private class VolatilityFormatter : PriceListInstrumentPropertyFormatter<double>
        {
            protected override object FormatValue(double propertyValue, PriceListInstrument priceListInstrument)
            {
                if (double.IsNaN(propertyValue))
                    return null;

                return Formatting.FormatPercent(propertyValue, true);
            }
        }

        /// <summary>
        /// Uses the instrument's trade maker tooltip text, or its category name when that text is
        /// null or empty.
        /// </summary>
        private class TradeMakerTooltipFormatter : IGridItemPropertyFormatter
        {
            public object FormatValue(object propertyValue, object modelObject)
            {
                PriceListInstrument instrument = modelObject as PriceListInstrument;
                if (instrument == null)
                    return null;
                var message = instrument.TradeMakerToolTipText;
                if (String.IsNullOrEmpty(message))
                {
                    message = StringHelper.GetString(instrument.InstrumentData.InstrumentCategory);
                }
                return message;
            }
        }

        /// <summary>
        /// Formats a tooltip for a tradable instrument, for the News Alert image column
        /// </summary>
        private class NewsTooltipFormatter : IGridItemPropertyFormatter
        {
            private readonly GridDisplay _owner;

            public NewsTooltipFormatter(GridDisplay owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Asks the news state provider for the instrument's tooltip and appends the news list
            /// hint. The provider is cast to IInstrumentAlertSupport, so it must implement that
            /// interface; with no provider there is no tooltip.
            /// </summary>
            public object FormatValue(object propertyValue, object modelObject)
            {
                PriceListInstrument priceListInstrument = modelObject as PriceListInstrument;
                if (priceListInstrument == null || _owner.NewsStateProvider == null)
                    return null;

                int unreadCount;
                string instrumentTooltip;
                ((IInstrumentAlertSupport)_owner.NewsStateProvider).GetInstrumentState(
                    priceListInstrument.InstrumentData,
                    out unreadCount,
                    out instrumentTooltip);

                instrumentTooltip += Strings.TooltipListNews;

                return instrumentTooltip;
            }
        }

        /// <summary>
        /// Formats a tooltip for a tradable instrument, for the Symbol and Description string columns
        /// </summary>
        private class InstrumentTooltipFormatter : IGridItemPropertyFormatter
        {
            /// <summary>
            /// Shows the symbol and description, plus the forward date for forwards, and passes the
            /// text through UIHelper.GetTradableStatus with the instrument's data.
            /// </summary>
            public object FormatValue(object propertyValue, object modelObject)
            {
                PriceListInstrument priceListInstrument = modelObject as PriceListInstrument;
                if ((priceListInstrument == null) || (priceListInstrument.InstrumentData == null))
                    return null;

                string text;

                if (priceListInstrument.InstrumentData.Type == InstrumentTypes.Forward)
                {
                    text = string.Format(Strings.TooltipPriceListInstrumentForward3, priceListInstrument.InstrumentData.Symbol, priceListInstrument.InstrumentData.Description, StringHelper.GetString(priceListInstrument.ContractParameters.ForwardDate));
                }
                else
                {
                    text = string.Format(Strings.TooltipPriceListInstrument2, priceListInstrument.InstrumentData.Symbol, priceListInstrument.InstrumentData.Description);
                }

                return UIHelper.GetTradableStatus(text, priceListInstrument.InstrumentData);
            }
        }

        private class InstrumentCategoryIconFormatter : IGridItemImageSource
        {
            /// <summary>
            /// Draws only when there is no model object, which is the grouping header case where
            /// the value is an InstrumentCategory. Instrument rows get no icon.
            /// </summary>
            public Image ProvideImage(object propertyValue, object modelObject, GridViewButtonColumn.ButtonCellState buttonCellState = default(GridViewButtonColumn.ButtonCellState))
            {
                if (modelObject == null)
                {
                    // a trade type column - used as the grouping header in the price list
                    InstrumentCategory instrumentCategory = (InstrumentCategory)propertyValue;
                    int index = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(instrumentCategory));
                    return ClientStation.Resources.Icons.Images[index];
                }

				return null;
            }
        }

		private class CountryIconFormatter : IGridItemPropertyFormatter
		{
			/// <summary>
			/// A null or empty country gives no icon.
			/// </summary>
			public object FormatValue(object propertyValue, object modelObject)
			{
				PriceListInstrument priceListInstrument = modelObject as PriceListInstrument;

				if ((priceListInstrument != null) && (!String.IsNullOrEmpty(priceListInstrument.InstrumentData.Country)))
				{
					int index = ClientStation.Resources.GetCountryIconIndex(priceListInstrument.InstrumentData.Country);
					return ClientStation.Resources.Icons.Images[index];
				}

				return null;
			}
		}

        private class CountryColumnTooltipFormatter : IGridItemPropertyFormatter
        {
            /// <summary>
            /// Tooltip text is the country name for the instrument's data; non-instruments get
            /// none.
            /// </summary>
            public object FormatValue(object propertyValue, object modelObject)
            {
                PriceListInstrument priceListInstrument = modelObject as PriceListInstrument;
                if (priceListInstrument != null)
                {
                    return Formatting.CountryName(priceListInstrument.InstrumentData);
                }
                return null;
            }
        }

        public class DelayIconFormatter: DelayIconFormatterBase
        {
            /// <summary>
            /// Gives the base formatter the instrument's price type. Internal command rows and
            /// non-instruments report Undefined and return false.
            /// </summary>
            protected override bool TryGetPriceType(object modelObject, out PriceType priceType)
            {
                PriceListInstrument priceListInstrument = modelObject as PriceListInstrument;
                if (priceListInstrument != null && priceListInstrument.MainType != InstrumentTypes.InternalCommand)
                {
                    priceType = priceListInstrument.GetPriceType(default(MarketSide));
                    return true;
                }
                priceType = PriceType.Undefined;
                return false;
            }
        }

        private class DelayColumnTooltipFormatter : IGridItemPropertyFormatter
        {
            /// <summary>
            /// Checks in order. An internal command or an undefined price type gives no tooltip. No
            /// price access (None) shows the reject reason text when there is one, or else a
            /// no-access message. A positive delay shows the delayed message with the delay, and
            /// anything else reads as real-time.
            /// </summary>
            public object FormatValue(object propertyValue, object modelObject)
            {
                PriceListInstrument priceListInstrument = (PriceListInstrument)modelObject;
                PriceType priceType = priceListInstrument.GetPriceType(default(MarketSide));
                if (priceListInstrument.InstrumentData.InstrumentTypes == InstrumentTypes.InternalCommand || priceType == PriceType.Undefined)
                    return null;

                if (priceType == PriceType.None)
                {
                    if (priceListInstrument.RejectReason != RejectReason.Undefined)
                        return ClientStation.Shell.Connection.GetRejectReasonText(priceListInstrument.RejectReason);

                    return ClientStation.Strings.TooltipPriceControlNoAccessToPrice;
                }

                if (priceListInstrument.Delay > 0)
                    return String.Format(ClientStation.Strings.TooltipPriceControlDelayedPrice1, priceListInstrument.Delay);

                return ClientStation.Strings.TooltipPriceControlRealTimePrice;
            }
        }

        /// <summary>
        /// Replaces the column's base tooltip with the action a click would take, checked in the
        /// same order as Column_ButtonClicked: direct trade, then an order with its quick-trade
        /// duration, then a ticket. The base text stays when no action applies or the model is not
        /// an instrument.
        /// </summary>
        private class PriceButtonColumnTooltipFormatter : IGridItemPropertyFormatter
        {
            private readonly IGridItemPropertyFormatter _baseFormatter;
            private readonly GridDisplay _display;

            public PriceButtonColumnTooltipFormatter(IGridItemPropertyFormatter baseFormatter, GridDisplay display)
            {
                _baseFormatter = baseFormatter;
                _display = display;
            }

            public object FormatValue(object propertyValue, object modelObject)
            {
                String baseValue = _baseFormatter.FormatValue(propertyValue, modelObject).ToString();
                IPrice mdPrice = propertyValue as IPrice;
                PriceListInstrument priceListInstrument = modelObject as PriceListInstrument;
                if (priceListInstrument != null)
                {
                    // The ask side maps to a buy (BuySellType.Bid) and the bid side to a sell
                    // (Offer), matching Column_ButtonClicked. Any other side uses the default
                    // BuySellType.
                    BuySellType orderBuySell = mdPrice.MarketSide == MarketSide.Ask
                        ? BuySellType.Bid
                        : mdPrice.MarketSide == MarketSide.Bid ? BuySellType.Offer : default(BuySellType);

                    if (_display.IsTradingEnabled(priceListInstrument, mdPrice.MarketSide))
                    {
                        switch (mdPrice.MarketSide)
                        {
                            case MarketSide.Bid:
                                // Only the direct sell text is passed through GetTradableStatus.
                                baseValue = UIHelper.GetTradableStatus(ClientStation.Strings.TooltipSellDirectButton, mdPrice.InstrumentData);
                                break;
                            case MarketSide.Ask:
                                baseValue = ClientStation.Strings.TooltipBuyDirectButton;
                                break;
                        }
                    }
                    else if (_display.CanPlaceOrder(priceListInstrument, orderBuySell))
                    {
                        switch (mdPrice.MarketSide)
                        {
                            case MarketSide.Bid:
                                {
                                    OrderParameters quickTradeOrderParameters = priceListInstrument.GetQuickTradeOrderParameters(BuySellType.Offer);
                                    baseValue = String.Format(CultureInfo.CurrentCulture, ClientStation.Strings.TooltipSellMarketButtonDuration1, StringHelper.GetString(quickTradeOrderParameters.OrderDuration.Duration, quickTradeOrderParameters.OrderDuration.ExpiryDate, true));
                                    break;
                                }
                            case MarketSide.Ask:
                                {
                                    OrderParameters quickTradeOrderParameters = priceListInstrument.GetQuickTradeOrderParameters(BuySellType.Bid);
                                    baseValue = String.Format(CultureInfo.CurrentCulture, ClientStation.Strings.TooltipBuyMarketButtonDuration1, StringHelper.GetString(quickTradeOrderParameters.OrderDuration.Duration, quickTradeOrderParameters.OrderDuration.ExpiryDate, true));
                                    break;
                                }
                        }
                    }
                    else if (_display.CanLaunchTradeTicket(priceListInstrument, mdPrice.MarketSide))
                    {
                        // The ticket text depends on whether the instrument supports a quote
                        // request.
                        if (priceListInstrument.SupportsRequestQuote)
                            baseValue = String.Format(ClientStation.Strings.TooltipTradeInTradeTicket1, UIHelper.GetInstrumentSmartDisplayText(priceListInstrument.InstrumentData));
                        else
                            baseValue = String.Format(ClientStation.Strings.TooltipTradeInOrderTicket1, UIHelper.GetInstrumentSmartDisplayText(priceListInstrument.InstrumentData));
                    }
                }

                return baseValue;
            }
        }

        private class CountryNameFormatter : PriceListInstrumentPropertyFormatter<string>
        {
            /// <summary>
            /// Returns the country name unchanged, for the hidden CountryName column that Country
            /// grouping and export use.
            /// </summary>
            protected override object FormatValue(string propertyValue, PriceListInstrument priceListInstrument)
            {
                return propertyValue;
            }
        }

        private class PriceButtonStateProvider : GridViewButtonColumn.IButtonCellStateProvider
        {
            private readonly GridDisplay _gridDisplay;
            private readonly BuySellType _buySell;
            public PriceButtonStateProvider(GridDisplay display, BuySellType buySell)
            {
                _gridDisplay = display;
                _buySell = buySell;
            }

            /// <summary>
            /// Each button starts as NoEntry and gains CanActOn when the row has any trade action
            /// for this side and no Amount edit is active or pending. The market side comes from
            /// this provider's buy/sell side with a market order type.
            /// </summary>
            public GridViewButtonColumn.ButtonCellState GetButtonState(object value, IGridRowItem item)
            {
                var state = GridViewButtonColumn.ButtonCellState.NoEntry;
                if (item != null && item.WrappedObject != null)
                {
                    var instrument = item.WrappedObject as PriceListInstrument;
                    if (instrument != null &&
                        (_gridDisplay.IsTradingEnabled(instrument, PriceHelper.GetMarketSide(_buySell, OrderType.Market, InstrumentTypes.NotSet)) ||
                        _gridDisplay.CanPlaceOrder(instrument, _buySell) ||
                        _gridDisplay.CanLaunchTradeTicket(instrument, PriceHelper.GetMarketSide(_buySell, OrderType.Market, InstrumentTypes.NotSet))))
                    {
                        // A nested class can read GridDisplay's private edit flags, so the button
                        // state follows the amount-edit guard.
                        if (!_gridDisplay._editingAmount && !_gridDisplay._preventTradeAfterAmountEdit)
                            state |= GridViewButtonColumn.ButtonCellState.CanActOn;
                    }
                }

                return state;
            }
        }

        #endregion
    }
}
