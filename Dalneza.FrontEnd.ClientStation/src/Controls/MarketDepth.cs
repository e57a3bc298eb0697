/*
 * Shows the top levels of an order book as two grids, the bid grid in the left table column and
 * the ask grid in the right. Callers push data through the public Update overloads, which store
 * each side's levels and price type. The largest size across both sides is found, and each row is
 * filled with price, size, accumulated size and order count, plus a bar fraction kept in the row
 * Tag. Row and cell painting draw the bars and a timed fading highlight over the clicked row. Left
 * clicks pick a level and raise MarketDepthClicked, and Refresh replays the stored data after
 * layout or column changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	[DefaultEvent("MarketDepthClicked")]
	public class MarketDepth : UserControl
	{
		private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
		#region Consts

		public static class PrivateConsts
		{
			/// <summary>
			/// Here scale is changed on this 2 constants  by MulDiv formula.
			/// Column header height specified from properties is always 22 on 125% scale, but by using same forula height will be 23
			/// </summary>
			public const int GridColumnHeaderHeightFor96Dpi = 23;
			/// <summary>
			/// Scaled by truncation in ScaleControl, while the header height is rounded up; at 1.25
			/// this gives 22 and 29.
			/// </summary>
			public const int GridRowHeightFor96Dpi = 18;

			/// <summary>
			/// Expanded grids are sized for this many rows; collapsed or subscription-limited grids
			/// show one.
			/// </summary>
			public const int ShowDepthMaxRows = 5;
			/// <summary>
			/// Marks "no selected row"; the painting code compares the selection with the literal
			/// -1, which must stay equal to this.
			/// </summary>
			public const int NoIndex = -1;
			/// <summary>
			/// Length of the highlight fade, in the units TimerHelper.GetElapsedTicks returns; once
			/// it is exceeded, the timer stops and the highlight is cleared.
			/// </summary>
			public const int FadingDurationTicks = 1500;
		}

		#endregion

		/// <summary>
		/// Only the Count, Size and Accumulated bits matter; every other member is an alias built
		/// from them. CreateColumns and Update test those three bits in the same order, so both
		/// must keep that order.
		/// </summary>
		[Flags]
		public enum OrderColumns
		{
			None = 0,
			Count = 1,
			Size = 2,
			Accumulated = 4,
			All = Count | Size | Accumulated,
			// Names the order forms use. The price column is always shown; order details show as the count.
			Price = None, PriceColumn = None,
			Time = Count, Type = Count, Traders = Count, TraderColumn = Count, AccountColumn = Count,
			Default = Size, BidSizeTitleColAskSize = Size, BidSizeBidColTitleColAskColAskSize = Size,
			SizeAndDate = Size | Count, BidSideTitleColAskSide = All, AllDma = All, AllExceptDma = All
		}

		/// <summary>
		/// Last data per side, written together with _priceTypes by the five-argument Update.
		/// Refresh replays it only when both sides are present, and clicks read levels from it.
		/// </summary>
		private readonly Dictionary<MarketSide, MarketInfo> _marketInfos = new Dictionary<MarketSide, MarketInfo>();
		private readonly Dictionary<MarketSide, PriceType> _priceTypes = new Dictionary<MarketSide, PriceType>();

		private Color _askSideBarColor = ClientStation.Resources.GetColor(ColorType.MarketDepthBarColorAsk);
		private Color _bidSideBarColor = ClientStation.Resources.GetColor(ColorType.MarketDepthBarColorBid);
		private Color _askSideRectangleColor = ClientStation.Resources.GetColor(ColorType.MarketDepthRectangleColorAsk);
		private Color _bidSideRectangleColor = ClientStation.Resources.GetColor(ColorType.MarketDepthRectangleColorBid);
		private Color _rowHighlightColor = ClientStation.Resources.GetColor(ColorType.MarketDepthRowHighlightColor);
		private bool _showSubscriptionRequiredLink;
		private bool _collapsed;
		private bool _highlightEnabled = true;
		private InstrumentData _instrument;

		/// <summary>
		/// Row and header heights in pixels after DPI scaling; the grid heights and every added row
		/// use them.
		/// </summary>
		private int _rowHeight = PrivateConsts.GridRowHeightFor96Dpi;
		private int _columnHeaderHeight = PrivateConsts.GridColumnHeaderHeightFor96Dpi;
		/// <summary>
		/// Index of the clicked row on _selectedMarketSide, or -1; it bounds both the placeholder
		/// rows and the highlighted rows.
		/// </summary>
		private int _selectedRowIndex = PrivateConsts.NoIndex;
		private MarketSide _selectedMarketSide = MarketSide.Ask;
		private OrderColumns _depthOrderColumns;

		/// <summary>
		/// Starting widths for the count, accumulated, size and price columns, indexed in that
		/// order. ResizeColumns later stretches them in proportion to the grid width.
		/// </summary>
		private readonly int[] _columnWidths = {25, 40, 40, 60};
		/// <summary>
		/// Lets the first populated Update resize the columns once; Reset clears it so the next
		/// instrument gets the same treatment.
		/// </summary>
		private bool _firstDataReceived;
		/// <summary>
		/// One-shot flags so each label's top is rescaled only on its first layout pass.
		/// </summary>
		private bool _orderBookLabelLayedOut;
		private bool _subscriptionLinkLabelLayedOut;
		/// <summary>
		/// Exchange id from the last update that wrote a row; Refresh passes it back so tooltips
		/// keep their source attribution.
		/// </summary>
		private int _lastDisplayExchangeId = -1;
		private SizeF _scaleFactor = new SizeF(1.0f, 1.0f);
		/// <summary>
		/// Each 200 ms tick repaints the selected grid with the next fade colour until the fade
		/// duration has passed.
		/// </summary>
		private readonly Timer _fadingTimer = new Timer { Interval = 200 };
		private bool _fadingStarted;
		/// <summary>
		/// Set on the first timer tick after a selection; the painting code measures elapsed time
		/// from it to interpolate the colour.
		/// </summary>
		private uint _fadingStartTicks;	

		private IContainer components;
		private LinkLabel linkManageSubscriptions;
		private Label lblLevel2Data;
		private DataGridView gridViewBid;
		private DataGridView gridViewAsk;
		private TableLayoutPanel tableLayoutPanel;

		#region Properties

		[Browsable(true)]
		[Category("Appearance")]
		[Description("Color of the bar at the ask side")]
		public Color AskSideBarColor
		{
			get { return _askSideBarColor; }
			set
			{
				if (_askSideBarColor == value)
				{
					return;
				}
				_askSideBarColor = value;
				// Only the ask grid draws bars in this colour, so only that grid is repainted.
				gridViewAsk.Invalidate();
			}
		}

		[Browsable(true)]
		[Category("Appearance")]
		[Description("Color of the bar at the bid side")]
		public Color BidSideBarColor
		{
			get { return _bidSideBarColor; }
			set
			{
				if (_bidSideBarColor == value)
				{
					return;
				}
				_bidSideBarColor = value;
				gridViewBid.Invalidate();
			}
		}

		[Browsable(true)]
		[Category("Appearance")]
		[Description("Color of the rectangle at ask side of depth")]
		public Color AskSideRectangleColor
		{
			get { return _askSideRectangleColor; }
			set
			{
				if (_askSideRectangleColor == value)
				{
					return;
				}
				_askSideRectangleColor = value;
				// Repaints the selected side and resets its row background colours, so the new
				// colour shows on the next highlight.
				ClearHighlighting();
			}
		}

		[Browsable(true)]
		[Category("Appearance")]
		[Description("Color of the rectangle at bid side of depth")]
		public Color BidSideRectangleColor
		{
			get { return _bidSideRectangleColor; }
			set
			{
				if (_bidSideRectangleColor == value)
				{
					return;
				}
				_bidSideRectangleColor = value;
				ClearHighlighting();
			}
		}

		[Browsable(true)]
		[Category("Appearance")]
		[Description("Color of the row highlight of depth")]
		public Color RowHighlightColor
		{
			get { return _rowHighlightColor; }
			set
			{
				if (_rowHighlightColor == value)
				{
					return;
				}
				_rowHighlightColor = value;
				ClearHighlighting();
			}
		}

		[Browsable(true)]
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Subscription required info")]
		public bool ShowSubscriptionRequiredLink
		{
			get { return _showSubscriptionRequiredLink; }
			set
			{
				if (_showSubscriptionRequiredLink == value)
				{
					return;
				}
				_showSubscriptionRequiredLink = value;
				// Resizes the grids first, then Refresh refills them from stored data so the row
				// count matches the new one-row or full layout.
				UpdateStates();
				Refresh();
			}
		}

		[Browsable(true)]
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Collapse state of the control")]
		public bool Collapsed
		{
			get { return _collapsed; }
			set
			{
				if (_collapsed == value)
				{
					return;
				}
				_collapsed = value;
				UpdateStates();
				Refresh();
			}
		}

		[Browsable(true)]
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Highlighting state")]
		public bool HighlightEnabled
		{
			get { return _highlightEnabled; }
			set
			{
				if (_highlightEnabled == value)
				{
					return;
				}
				_highlightEnabled = value;
				// Enabling only repaints, letting a fade still in progress resume; disabling also
				// resets the row backgrounds.
				if (_highlightEnabled)
				{
					gridViewBid.Invalidate();
					gridViewAsk.Invalidate();
				}
				else
				{
					ClearHighlighting();
				}
			}
		}

		[Browsable(false)]
		[Category("Data")]
		[DefaultValue(null)]
		public InstrumentData Instrument
		{
			get { return _instrument; }
			set
			{
				if (_instrument != value)
				{
					_instrument = value;
					// Clears the rows and the stored depth for the new instrument, whose price
					// formatting may differ; Refresh does nothing until new data arrives.
					Reset();
				}
			}
		}

		[Browsable(true)]
		[Category("Data")]
		[DefaultValue(OrderColumns.None)]
		[Description("Order columns to display in the market depth.")]
		public OrderColumns Columns
		{
			get { return _depthOrderColumns; }
			set
			{
				if (_depthOrderColumns == value) return;

				_depthOrderColumns = value;
				// Rebuilds both column sets from the new flags, then Refresh refills the cells
				// from the stored depth.
				CreateColumns(MarketSide.Bid);
				CreateColumns(MarketSide.Ask);
				Refresh();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		private MarketSide SelectedMarketSide
		{
			get { return _selectedMarketSide; }
			set
			{
				if (_selectedMarketSide == value)
				{
					return;
				}
				// Clears first, because ClearHighlighting acts on the side that is still selected.
				ClearHighlighting();
				_selectedMarketSide = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		private int SelectedRowIndex
		{
			set
			{
				// Each new selection restarts the fade. Timer_Tick records the start time on its
				// first tick, and a negative index leaves the timer alone so nothing is
				// highlighted.
				_selectedRowIndex = value;
				ClearHighlighting();
				_fadingStarted = false;
				if (_selectedRowIndex >= 0)
				{
					_fadingTimer.Start();
					GetGridView(_selectedMarketSide).Invalidate();
				}
			}
		}

		/// <summary>
		/// Appended on a new line to each price tooltip; a null or empty value leaves it out.
		/// </summary>
		public string MarketDepthClickedTooltip { get; set; }

		#endregion

		#region Constructor

		/// <summary>
		/// The grids exist only after InitializeComponent, so the paint handlers are attached
		/// afterwards. RowPostPaint draws each row's bar, and CellPainting applies the fading row
		/// background.
		/// </summary>
		public MarketDepth()
		{
			InitializeComponent();
			gridViewBid.RowPostPaint += (sender, args) => DrawBar(MarketSide.Bid, args.RowIndex);
			gridViewAsk.RowPostPaint += (sender, args) => DrawBar(MarketSide.Ask, args.RowIndex);
			gridViewBid.CellPainting += GridView_CellPainting;
			gridViewAsk.CellPainting += GridView_CellPainting;

			MarketDepthClickedTooltip = Strings.ToolTipMarketDepthClick;

			_fadingTimer.Tick += Timer_Tick;
 		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Applies the collapse and subscription layout, and fits the columns to the grid widths
		/// the form has given.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			UpdateStates();
			ResizeColumns();
			base.OnLoad(e);
		}

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			if ((specified & BoundsSpecified.Height) != 0)
			{
				// Example at factor 1.25: the row becomes (int)22.5 = 22, the header
				// Ceiling(28.75) = 29.
				_rowHeight = (int)(PrivateConsts.GridRowHeightFor96Dpi * factor.Height);
				_columnHeaderHeight = (int)Math.Ceiling(PrivateConsts.GridColumnHeaderHeightFor96Dpi * factor.Height);
			}
			// The factor is kept only when both width and height are scaled, and OnLayout later
			// divides label positions by its height.
			if ((specified & BoundsSpecified.Size) == BoundsSpecified.Size)
			{
				_scaleFactor = factor;
			}
			base.ScaleControl(factor, specified);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);// force a layout run so that Bounds are recalculated to the current scale.

			// On the first layout that affects the label, its top is divided by the stored
			// vertical factor and its left set to 0. For example, Y 50 at factor 1.25 becomes 40.
			if (!_orderBookLabelLayedOut && e.AffectedControl == lblLevel2Data)
			{
				int scaledTop = (int)(lblLevel2Data.Location.Y / _scaleFactor.Height);
				lblLevel2Data.Location = new Point(0, scaledTop);
				_orderBookLabelLayedOut = true;
			}
			if (!_subscriptionLinkLabelLayedOut && e.AffectedControl == linkManageSubscriptions)
			{
				int scaledTop = (int)(linkManageSubscriptions.Location.Y / _scaleFactor.Height);
				linkManageSubscriptions.Location = new Point(0, scaledTop);
				_subscriptionLinkLabelLayedOut = true;
			}
		}

		public override void Refresh()
		{
			base.Refresh();
			MarketInfo bidMarketInfo;
			MarketInfo askMarketInfo;
			// Replays only when both sides have been stored; after Reset or before any data it
			// just repaints.
			if (_marketInfos.TryGetValue(MarketSide.Bid, out bidMarketInfo) && _marketInfos.TryGetValue(MarketSide.Ask, out askMarketInfo))
			{
				Update(bidMarketInfo, askMarketInfo, _priceTypes[MarketSide.Bid], _priceTypes[MarketSide.Ask], _lastDisplayExchangeId);
			}
		}

		/// <summary>
		/// Any side other than Bid maps to the ask grid.
		/// </summary>
		private DataGridView GetGridView(MarketSide side)
		{
			return side == MarketSide.Bid ? gridViewBid : gridViewAsk;
		}

		/// <summary>
		/// Columns are added in the order count, accumulated, size, price, and the ask list is then
		/// reversed. The bid grid therefore ends with its price column and the ask grid starts with
		/// its own, so the two prices sit side by side.
		/// </summary>
		private void CreateColumns(MarketSide side)
		{
			var grid = GetGridView(side);
			grid.Columns.Clear();
			var columns = new List<DataGridViewColumn>();
			Func<string, int, DataGridViewTextBoxColumn> newColumn = (headerText, width) =>
				{
					var col = new DataGridViewTextBoxColumn
					{
						HeaderText = headerText,
						Width = width,
						ReadOnly = true,
						Resizable = DataGridViewTriState.False,
						SortMode = DataGridViewColumnSortMode.NotSortable
					};
					col.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
					col.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
					return col;
				};

			DataGridViewColumn newColumnItem;
			if ((_depthOrderColumns & OrderColumns.Count) == OrderColumns.Count)
			{
				newColumnItem = newColumn(Strings.MarketDepthColumnOrderCount, _columnWidths[0]);
				columns.Add(newColumnItem);
			}
			if ((_depthOrderColumns & OrderColumns.Accumulated) == OrderColumns.Accumulated)
			{
				newColumnItem = newColumn(Strings.MarketDepthColumnAccumulated, _columnWidths[1]);
				columns.Add(newColumnItem);
			}
			if ((_depthOrderColumns & OrderColumns.Size) == OrderColumns.Size)
			{
				newColumnItem = newColumn(Strings.MarketDepthColumnSize, _columnWidths[2]);
				columns.Add(newColumnItem);
			}

			if (side == MarketSide.Bid)
			{
				newColumnItem = newColumn(Strings.MarketDepthColumnBidPrice, _columnWidths[3]);
				columns.Add(newColumnItem);
			}
			else
			{
				newColumnItem = newColumn(Strings.MarketDepthColumnAskPrice, _columnWidths[3]);
				columns.Add(newColumnItem);
			}

			if (side == MarketSide.Ask)
			{
				columns.Reverse();
			}

			grid.Columns.AddRange(columns.ToArray());

			// Stretches the new columns to the grid width before the scaled header height is
			// applied.
			ResizeColumns(grid);

			grid.ColumnHeadersHeight = _columnHeaderHeight;
		}

		private void Update(MarketInfo marketInfo, MarketSide side, int maxSize, PriceType priceType, int displayExchangeId)
		{
			DataGridView grid = GetGridView(side);

			// A grid with no column, or only the price column, is rebuilt from the current flags
			// before filling.
			if (grid.ColumnCount <= 1)
			{
				CreateColumns(side);
			}

			// calculate actual depth size
			var actualInfoCounter = 0;
			// Counts levels with a positive price and non-negative size; rows beyond that count
			// are dropped from the bottom.
			for (var i = 0; i < marketInfo.LevelCount; i++)
			{
				if (marketInfo[i].Price > 0 && marketInfo[i].Size >= 0)
				{
					actualInfoCounter++;
				}
			}

			while (grid.Rows.Count > actualInfoCounter)
			{
				grid.Rows.RemoveAt(grid.Rows.Count - 1);
			}

			// Keeps placeholder rows up to the selected index so the highlight still has rows to
			// cover. For example, selection 3 when expanded gives min(5, 4) = 4 rows.
			if (_selectedRowIndex >= 0)
			{
				var desiredRowsCount = Math.Min(Collapsed || ShowSubscriptionRequiredLink ? 1 : PrivateConsts.ShowDepthMaxRows, _selectedRowIndex + 1);
				for (var i = grid.Rows.Count; i < desiredRowsCount; ++i)
				{
					GridViewAddRow(grid);
				}
			}

			// With no levels, only the trimming and placeholders above take effect.
			if (marketInfo.LevelCount == 0)
				return;

			var priceValidity = PriceAid.PriceTypeToPriceValidity(priceType);
			// Collapsed or subscription-limited grids take only the first level; otherwise every
			// level gets a row.
			var rowCount = Collapsed || ShowSubscriptionRequiredLink ? 1 : marketInfo.LevelCount;
			for (var rowIndex = 0; rowIndex < rowCount; rowIndex++)
			{
				var price = string.Empty;
				var sizeString = string.Empty;
				var accumulatedSize = string.Empty;
				var orderCountString = string.Empty;

				var doUpdate = false;
				// Levels failing the price and size check leave their row untouched. For a price
				// that is not Valid, only the price text is written, and the bar fraction is not
				// updated.
				if (marketInfo[rowIndex].Price > 0 && marketInfo[rowIndex].Size >= 0)
				{
					price = Formatting.FormatMarketPrice(marketInfo[rowIndex].Price, Instrument, false, priceValidity);
					if (priceValidity == PriceValidity.Valid)
					{
						if (marketInfo[rowIndex].Size > 0)
						{
							sizeString = Formatting.FormatAmount(marketInfo[rowIndex].Size, true, CultureInfo.CurrentCulture);
							accumulatedSize = Formatting.FormatAmount((long)marketInfo.GetAccumulatedSize(rowIndex), true, CultureInfo.CurrentCulture);
						}
						if (marketInfo[rowIndex].OrderCount > 0)
						{
							orderCountString = Formatting.FormatAmount(marketInfo[rowIndex].OrderCount, false, null);
						}
					}
					doUpdate = true;
				}

				if (doUpdate)
				{
					// Reuses the existing row at this index or appends a new one.
					var newRow = grid.Rows.Count > rowIndex ? grid.Rows[rowIndex] : GridViewAddRow(grid);

					// Bid cells fill from column 0 rightward and ask cells from the last column
					// leftward, matching the reversed ask layout. Example: an ask grid with Size
					// only has columns Price, Size, so the size goes to 1 and the price to 0.
					var index = side == MarketSide.Bid ? 0 : grid.ColumnCount - 1;
					var direction = side == MarketSide.Bid ? 1 : -1;

					_lastDisplayExchangeId = displayExchangeId;

					string tooltipComment = UIHelper.GetSourceAttributionDescriptionTooltip(displayExchangeId, true);

					if ((_depthOrderColumns & OrderColumns.Count) == OrderColumns.Count)
					{
						newRow.Cells[index].Value = orderCountString;
						index = index + direction;
					}
					if ((_depthOrderColumns & OrderColumns.Accumulated) == OrderColumns.Accumulated)
					{
						newRow.Cells[index].Value = accumulatedSize;
						index = index + direction;
					}
					if ((_depthOrderColumns & OrderColumns.Size) == OrderColumns.Size)
					{
						newRow.Cells[index].Value = sizeString;
						index = index + direction;
					}

					newRow.Cells[index].Value = price;

					string tooltipText = price + tooltipComment;
					if (!string.IsNullOrEmpty(MarketDepthClickedTooltip))
					{
						tooltipText += Environment.NewLine + MarketDepthClickedTooltip;
					}
					newRow.Cells[index].ToolTipText = tooltipText;

					if (priceValidity == PriceValidity.Valid)
					{
						// Bar fraction read by DrawBar as a double. A size of 300 against a
						// maximum of 1200 gives 0.25, and a maximum of 0 gives 0.0.
						newRow.Tag = maxSize == 0 ? 0.0 : (1.0 * marketInfo[rowIndex].Size / maxSize);
					}
				}
			}
			// Column widths are fitted once more after the first data, then the grid is repainted
			// so bars and highlight redraw.
			if (!_firstDataReceived)
			{
				_firstDataReceived = true;
				ResizeColumns();
			}
			grid.Invalidate();
		}

		/// <summary>
		/// The selection, price types and column set are kept; only rows and stored depth are
		/// cleared.
		/// </summary>
		private void Reset()
		{
			gridViewAsk.Rows.Clear();
			gridViewBid.Rows.Clear();
			_marketInfos.Clear();
			_firstDataReceived = false;
			_lastDisplayExchangeId = -1;
		}

		private DataGridViewRow GridViewAddRow(DataGridView grid)
		{
			// The row starts with a blank value per column (Mono refuses more values than columns, or gives the row more cells than columns) and the scaled row height.
			var newRow = grid.Rows[grid.Rows.Add(Enumerable.Repeat<object>("", grid.ColumnCount).ToArray())];
			newRow.Height = _rowHeight;
			return newRow;
		}

		private void ResizeColumns()
		{
			ResizeColumns(gridViewBid);
			ResizeColumns(gridViewAsk);
		}

		/// <summary>
		/// Columns set to Fill are left out and the rest are scaled by the same factor. Example:
		/// widths 40 and 60 in a 200 px grid give factor 2, so 80 and 120.
		/// </summary>
		private static void ResizeColumns(DataGridView grid)
		{
			if (grid == null || grid.Columns.Count == 0)
			{
				return;
			}

			IList<DataGridViewColumn> resizableColumns = grid.Columns.Cast<DataGridViewColumn>().Where(x => x.AutoSizeMode != DataGridViewAutoSizeColumnMode.Fill).ToList();
			double totalColumnWidths = resizableColumns.Sum(column => column.Width);
			double resizeFactor = grid.Width / totalColumnWidths;
			foreach (DataGridViewColumn column in resizableColumns)
			{
				column.Width = (int)(resizeFactor * column.Width);
			}
		}

		/// <summary>
		/// Sizes each grid for the header, one row and 2 px of border, then removes every row after
		/// the first from the bottom up.
		/// </summary>
		private void CollapseGrids()
		{
			gridViewAsk.Height = gridViewAsk.ColumnHeadersHeight + _rowHeight + 2;
			gridViewBid.Height = gridViewBid.ColumnHeadersHeight + _rowHeight + 2;
			for (var i = gridViewBid.Rows.Count - 1; i > 0; i--)
			{
				gridViewBid.Rows.RemoveAt(i);
			}
			for (var i = gridViewAsk.Rows.Count - 1; i > 0; i--)
			{
				gridViewAsk.Rows.RemoveAt(i);
			}
		}

		/// <summary>
		/// Only the heights change; Update adds rows as data arrives.
		/// </summary>
		private void ExpandGrids()
		{
			gridViewAsk.Height = gridViewAsk.ColumnHeadersHeight + (_rowHeight * PrivateConsts.ShowDepthMaxRows) + 2;
			gridViewBid.Height = gridViewBid.ColumnHeadersHeight + (_rowHeight * PrivateConsts.ShowDepthMaxRows) + 2;
		}

		/// <summary>
		/// Collapsed wins over the subscription flag and also hides the label and link. The
		/// subscription state shows one row together with the label and link.
		/// </summary>
		private void UpdateStates()
		{
			if (_collapsed)
			{
				CollapseGrids();
				lblLevel2Data.Visible = linkManageSubscriptions.Visible = false;
				ClearHighlighting();
				return;
			}

			if (_showSubscriptionRequiredLink)
			{
				CollapseGrids();
			}
			else
			{
				ExpandGrids();
			}

			lblLevel2Data.Visible = linkManageSubscriptions.Visible = _showSubscriptionRequiredLink;
		}

		/// <summary>
		/// Draws an outline that fades from the window colour to the side's rectangle colour as
		/// time passes. It is called after each bar is drawn and painted straight onto the grid, so
		/// it lasts only until the next repaint.
		/// </summary>
		private void HighlightDepth()
		{
			DataGridView grid = GetGridView(_selectedMarketSide);
			if (!_highlightEnabled || !_fadingStarted || _selectedRowIndex == -1)
			{
				return;
			}

			var index = _selectedRowIndex;
			var elapsed = TimerHelper.GetElapsedTicks(_fadingStartTicks);
			var color = ColorHelper.InterpolateColor(ClientStation.Resources.GetColor(ColorType.Window),
				_selectedMarketSide == MarketSide.Bid ? BidSideRectangleColor : AskSideRectangleColor,
				PrivateConsts.FadingDurationTicks, (int)elapsed);

			using (var gr = grid.CreateGraphics())
			using (var highlightPen = new Pen(color, 1))
			{
				var rectRowsTopLeft = new Point(grid.ClientRectangle.Left + 1, _columnHeaderHeight);
				// When expanded, the height spans the header plus one row per index above the
				// selection, less 5 px. For example, header 23, row 18 and index 2 give 23 + 36 -
				// 5 = 54.
				var rectHeight = Collapsed ? _rowHeight : grid.ColumnHeadersHeight + _rowHeight * index - 5;

				gr.DrawRectangle(highlightPen, rectRowsTopLeft.X, rectRowsTopLeft.Y, grid.ClientRectangle.Width - 3, rectHeight);
			}
		}

		/// <summary>
		/// Acts only on the currently selected side's grid.
		/// </summary>
		private void ClearHighlighting()
		{
			var grid = GetGridView(_selectedMarketSide);
			grid.Invalidate();
			for (var i = 0; i < grid.RowCount; i++)
			{
				grid.Rows[i].DefaultCellStyle.BackColor = ClientStation.Resources.GetColor(ColorType.Window);
			}
		}

		/// <summary>
		/// Rows with a null Tag, such as placeholders, get no bar. The bar is drawn on the price
		/// cell, which is the last column for bid and column 0 for ask.
		/// </summary>
		private void DrawBar(MarketSide side, int rowIndex)
		{
			var grid = GetGridView(side);
			if (grid.RowCount <= 0 || grid.Rows[rowIndex].Tag == null)
			{
				return;
			}

			using (var gr = grid.CreateGraphics())
			using (var barPen = new Pen(side == MarketSide.Bid ? BidSideBarColor : AskSideBarColor, 2))
			{
				var cellRectangle = grid.GetCellDisplayRectangle(side == MarketSide.Ask ? 0 : grid.ColumnCount - 1, rowIndex,
					false);
				var barCoefficient = (double) grid.Rows[rowIndex].Tag;
				// For example, a 60 px price cell with fraction 0.25 gives a 15 px bar.
				var barLength = (int) ((cellRectangle.Right - cellRectangle.Left) * barCoefficient);
				// Bid bars grow leftward from the cell's right edge and ask bars rightward from
				// its left edge, both 2 px above the bottom, so the two sides grow away from each
				// other.
				if (side == MarketSide.Bid)
				{
					gr.DrawLine(barPen, cellRectangle.Right - 1 - barLength, cellRectangle.Bottom - 2, cellRectangle.Right - 1,
						cellRectangle.Bottom - 2);
				}
				else
				{
					gr.DrawLine(barPen, cellRectangle.Left, cellRectangle.Bottom - 2, cellRectangle.Left + barLength,
						cellRectangle.Bottom - 2);
				}
			}
			HighlightDepth();
		}

		/// <summary>
		/// The first tick after a selection records the start time, and later ticks repaint until
		/// the duration is exceeded. The timer then stops and the backgrounds are reset.
		/// </summary>
		private void Timer_Tick(object sender, EventArgs e)
		{
			if (!_fadingStarted)
			{
				_fadingStartTicks = TimerHelper.TickCount;
			}
			_fadingStarted = true;
			uint elapsed = TimerHelper.GetElapsedTicks(_fadingStartTicks);
			if (elapsed > PrivateConsts.FadingDurationTicks)
			{
				_fadingStarted = false;
				_fadingTimer.Stop();
				ClearHighlighting();
				return;
			}
			var grid = GetGridView(_selectedMarketSide);
			grid.Invalidate();
		}

		/// <summary>
		/// Only the selected side's grid is tinted, and header cells (row -1) are skipped. Every
		/// row from 0 through the selected index gets the interpolated background.
		/// </summary>
		private void GridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			var grid = GetGridView(_selectedMarketSide);
			if (grid != sender as DataGridView)
			{
				return;
			}
			if (!_highlightEnabled || !_fadingStarted || _selectedRowIndex == -1 || e.RowIndex == -1)
			{
				return;
			}

			var index = _selectedRowIndex;
			var elapsed = TimerHelper.GetElapsedTicks(_fadingStartTicks);
			var color = ColorHelper.InterpolateColor(ClientStation.Resources.GetColor(ColorType.Window), RowHighlightColor,
				PrivateConsts.FadingDurationTicks, (int)elapsed);

			if (e.RowIndex <= index)
			{
				e.CellStyle.BackColor = color;
			}
		}

		/// <summary>
		/// Selection is cleared on every change, so rows never stay shown as selected.
		/// </summary>
		private void GridViewSelectionChanged(object sender, EventArgs e)
		{
			gridViewBid.ClearSelection();
			gridViewAsk.ClearSelection();
		}

		private void GridViewRowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
		{
			// Removes the focus rectangle from row painting.
			e.PaintParts &= ~DataGridViewPaintParts.Focus;
		}

		private void LinkManageSubscriptions_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			var handler = SubscriptionRequiredLinkClicked;
			if (handler != null)
			{
				handler();
			}
		}

		private void GridViewBid_MouseUp(object sender, MouseEventArgs e)
		{
			RaiseMarketDepthClicked(sender as DataGridView, MarketSide.Bid, e);
		}

		private void GridViewAsk_MouseUp(object sender, MouseEventArgs e)
		{
			RaiseMarketDepthClicked(sender as DataGridView, MarketSide.Ask, e);
		}

		/// <summary>
		/// Only left clicks count, and only once depth has been stored.
		/// </summary>
		private void RaiseMarketDepthClicked(DataGridView grid, MarketSide marketSide, MouseEventArgs e)
		{
			if (grid == null || _marketInfos == null || _marketInfos.Count <= 0 || e.Button != MouseButtons.Left) return;

			double accumulatedSize = double.NaN;
			double price = double.NaN;
			double size = double.NaN;
			int orderCount = 0;
			bool validInformation = false;

			// Get the row index
			var hitResults = grid.HitTest(e.X, e.Y);
			// Header and other hits are ignored. An empty-area hit gives row -1, which is treated
			// like a click past the last level.
			if ((hitResults.Type != DataGridViewHitTestType.Cell) && (hitResults.Type != DataGridViewHitTestType.None)) return;
			var rowIndex = hitResults.RowIndex;

			var marketInfo = _marketInfos[marketSide];
			if (rowIndex < 0 || rowIndex >= marketInfo.LevelCount)
			{
				// The row is clamped to the last level, then to the last existing row. For
				// example, 4 levels and 2 rows give 3, then 1; with no rows and no levels it stays
				// -1.
				rowIndex = marketInfo.LevelCount - 1;
				if (rowIndex >= grid.Rows.Count)
				{
					rowIndex = grid.Rows.Count - 1;
				}
			}

			if (rowIndex != -1)
			{
				// If the desired row had been removed, this is not a valid level click
				if ((grid.Rows != null) && (grid.Rows.Count > 0) && (grid.Rows[rowIndex] != null) && (grid.Rows[rowIndex].Tag == null))
				{
					return;
				}

				accumulatedSize = marketInfo.GetAccumulatedSize(rowIndex);
				orderCount = Math.Max(0, marketInfo[rowIndex].OrderCount);
				size = marketInfo[rowIndex].Size;
				price = marketInfo[rowIndex].Price;
				validInformation = true;
			}

			// The side is set first, so the index setter starts the fade on the right grid. A -1
			// index clears the selection without raising the event.
			SelectedMarketSide = marketSide;
			SelectedRowIndex = rowIndex;

			if (validInformation)
			{
				MarketDepthClicked.SafeInvoke(this, new MarketDepthEventArgs(marketSide, rowIndex, price, size, accumulatedSize, orderCount));
			}
		}

		#endregion

		public event EventHandler<MarketDepthEventArgs> MarketDepthClicked;

		public event Action SubscriptionRequiredLinkClicked;

		#region Public Interface

		/// <summary>
		/// Null sides become empty depth. One maximum size across both sides gives both grids the
		/// same bar scale, so a bid max of 500 against an ask max of 1000 draws the bid bar half as
		/// long. Depth is stored even for NoType, but that side's grid is not redrawn.
		/// </summary>
		public void Update(MarketInfo bidMarketInfo, MarketInfo askMarketInfo, PriceType bidPriceType, PriceType askPriceType, int displayExchangeId)
		{
			bidMarketInfo = bidMarketInfo ?? new MarketInfo(); // replace null
			askMarketInfo = askMarketInfo ?? new MarketInfo(); // replace null
			var maxBidSize = 0;
			var maxAskSize = 0;
			for (var i = 0; i < bidMarketInfo.LevelCount; i++)
			{
				maxBidSize = Math.Max(maxBidSize, bidMarketInfo[i].Size);
			}
			for (var i = 0; i < askMarketInfo.LevelCount; i++)
			{
				maxAskSize = Math.Max(maxAskSize, askMarketInfo[i].Size);
			}
			var gmax = Math.Max(maxAskSize, maxBidSize);

			_marketInfos[MarketSide.Bid] = bidMarketInfo;
			_priceTypes[MarketSide.Bid] = bidPriceType;
			if (bidPriceType != PriceType.NoType)
			{
				Update(bidMarketInfo, MarketSide.Bid, gmax, bidPriceType, displayExchangeId);
			}

			_marketInfos[MarketSide.Ask] = askMarketInfo;
			_priceTypes[MarketSide.Ask] = askPriceType;
			if (askPriceType != PriceType.NoType)
			{
				Update(askMarketInfo, MarketSide.Ask, gmax, askPriceType, displayExchangeId);
			}
		}

		public void Update(Price bidPrice, Price askPrice, double bidSize, double askSize)
		{
			// An explicit size is truncated to int. A NaN size keeps the stored top-level size for
			// that side, or 0 when nothing is stored.
			Func<MarketSide, double, int> sizeValue = (side, size) =>
				{
					if (!double.IsNaN(size))
						return (int)size;
					MarketInfo marketInfo;
					if (!_marketInfos.TryGetValue(side, out marketInfo) || marketInfo.LevelCount <= 0)
						return 0;
					return marketInfo[0].Size;
				};

			// Bid
			var bidValue = 0.0;
			var bidPriceType = PriceType.NoType;
			var displayExchangeId = -1;

			if (bidPrice != null)
			{
				bidValue = bidPrice.Value;
				bidPriceType = bidPrice.Type;
				displayExchangeId = bidPrice.DisplayExchangeId;
			}

			// Ask
			var askValue = 0.0;
			var askPriceType = PriceType.NoType;
			if (askPrice != null)
			{
				askValue = askPrice.Value;
				askPriceType = askPrice.Type;
				// When both prices are given, the ask price's exchange id wins.
				displayExchangeId = askPrice.DisplayExchangeId;
			}

			// Each side becomes a single-level depth that replaces any stored full depth. A null
			// price gives price 0, which fails the level check.
			var bidMarketInfo = new MarketInfo(new[] { new MarketLevelInfo(bidValue, sizeValue(MarketSide.Bid, bidSize), 0) });
			var askMarketInfo = new MarketInfo(new[] { new MarketLevelInfo(askValue, sizeValue(MarketSide.Ask, askSize), 0) });

			Update(bidMarketInfo, askMarketInfo, bidPriceType, askPriceType, displayExchangeId);
		}

		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Both grids are built read-only, with no user-added rows or resizing and full-row
		/// selection. The bid grid goes in table column 0 and the ask grid in column 1; the grid
		/// BeginInit calls and layout suspension are undone at the end.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(MarketDepth));
			var bidCellStyle = new DataGridViewCellStyle();
			var askCellStyle = new DataGridViewCellStyle();
			linkManageSubscriptions = new LinkLabel();
			lblLevel2Data = new Label();
			gridViewBid = new DataGridView();
			gridViewAsk = new DataGridView();
			tableLayoutPanel = new TableLayoutPanel();
			((ISupportInitialize)gridViewBid).BeginInit();
			((ISupportInitialize)gridViewAsk).BeginInit();
			tableLayoutPanel.SuspendLayout();
			SuspendLayout();
			// 
			// linkManageSubscriptions
			// 
			resources.ApplyResources(linkManageSubscriptions, "linkManageSubscriptions");
			linkManageSubscriptions.Name = "linkManageSubscriptions";
			linkManageSubscriptions.TabStop = true;
			linkManageSubscriptions.LinkClicked += LinkManageSubscriptions_LinkClicked;
			// 
			// lblLevel2Data
			// 
			resources.ApplyResources(lblLevel2Data, "lblLevel2Data");
			lblLevel2Data.Name = "lblLevel2Data";
			// 
			// gridViewBid
			// 
			gridViewBid.AllowUserToAddRows = false;
			gridViewBid.AllowUserToDeleteRows = false;
			gridViewBid.AllowUserToResizeColumns = false;
			gridViewBid.AllowUserToResizeRows = false;
			resources.ApplyResources(gridViewBid, "gridViewBid");
			gridViewBid.BackgroundColor = SystemColors.Window;
			gridViewBid.BorderStyle = BorderStyle.Fixed3D;
			gridViewBid.CellBorderStyle = DataGridViewCellBorderStyle.None;
			gridViewBid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			gridViewBid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			bidCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			bidCellStyle.BackColor = SystemColors.Window;
			bidCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			bidCellStyle.ForeColor = SystemColors.ControlText;
			bidCellStyle.SelectionBackColor = SystemColors.Highlight;
			bidCellStyle.SelectionForeColor = SystemColors.HighlightText;
			bidCellStyle.WrapMode = DataGridViewTriState.False;
			gridViewBid.DefaultCellStyle = bidCellStyle;
			gridViewBid.Name = "gridViewBid";
			gridViewBid.ReadOnly = true;
			gridViewBid.RowHeadersVisible = false;
			gridViewBid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			gridViewBid.StandardTab = true;
			gridViewBid.TabStop = false;
			gridViewBid.RowPrePaint += GridViewRowPrePaint;
			gridViewBid.SelectionChanged += GridViewSelectionChanged;
			gridViewBid.MouseUp += GridViewBid_MouseUp;
			// 
			// gridViewAsk
			// 
			gridViewAsk.AllowUserToAddRows = false;
			gridViewAsk.AllowUserToDeleteRows = false;
			gridViewAsk.AllowUserToResizeColumns = false;
			gridViewAsk.AllowUserToResizeRows = false;
			resources.ApplyResources(gridViewAsk, "gridViewAsk");
			gridViewAsk.BackgroundColor = SystemColors.Window;
			gridViewAsk.BorderStyle = BorderStyle.Fixed3D;
			gridViewAsk.CellBorderStyle = DataGridViewCellBorderStyle.None;
			gridViewAsk.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			gridViewAsk.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			askCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			askCellStyle.BackColor = SystemColors.Window;
			askCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			askCellStyle.ForeColor = SystemColors.ControlText;
			askCellStyle.SelectionBackColor = SystemColors.Highlight;
			askCellStyle.SelectionForeColor = SystemColors.HighlightText;
			askCellStyle.WrapMode = DataGridViewTriState.False;
			gridViewAsk.DefaultCellStyle = askCellStyle;
			gridViewAsk.Name = "gridViewAsk";
			gridViewAsk.ReadOnly = true;
			gridViewAsk.RowHeadersVisible = false;
			gridViewAsk.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			gridViewAsk.StandardTab = true;
			gridViewAsk.TabStop = false;
			gridViewAsk.RowPrePaint += GridViewRowPrePaint;
			gridViewAsk.SelectionChanged += GridViewSelectionChanged;
			gridViewAsk.MouseUp += GridViewAsk_MouseUp;
			// 
			// tableLayoutPanel
			// 
			resources.ApplyResources(tableLayoutPanel, "tableLayoutPanel");
			tableLayoutPanel.Controls.Add(gridViewAsk, 1, 0);
			tableLayoutPanel.Controls.Add(gridViewBid, 0, 0);
			tableLayoutPanel.Name = "tableLayoutPanel";
			// 
			// MarketDepth
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(lblLevel2Data);
			Controls.Add(linkManageSubscriptions);
			Controls.Add(tableLayoutPanel);
			Name = "MarketDepth";
			((ISupportInitialize)gridViewBid).EndInit();
			((ISupportInitialize)gridViewAsk).EndInit();
			tableLayoutPanel.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion
	}
}
