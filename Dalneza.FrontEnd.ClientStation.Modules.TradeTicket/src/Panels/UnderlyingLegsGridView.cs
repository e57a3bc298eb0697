/*
 * Shows a read-only style grid of underlying legs with buy/sell, quantity and contract columns.
 * Selection is cleared as soon as it happens, and context menus are cancelled. The constructor
 * configures, styles, builds columns and subscribes to grid events in that order. Initialize
 * assigns the grid view model. On each ViewModelChanged the control sizes itself to between one
 * and four rows, splits the width between the columns, and sets the header texts from the combined
 * instrument types of the legs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using static Dalneza.FrontEnd.ClientStation.Modules.ViewModels.UnderlyingLegsViewModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
	public class UnderlyingLegsGridView : GridViewUserControl
	{
		#region Constants

		private static class PrivateConsts
		{
			private const double GridWidthFor96Dpi = 129;
			/// <summary>
			/// Buy/sell and quantity each take 25/129 of the usable width, about 19%, and contract
			/// takes the rest; the ratios are DPI independent because they are applied to the
			/// measured width.
			/// </summary>
			public const double BuySellColumnWidthRatioFor96Dpi = 25d/GridWidthFor96Dpi;
			public const double QuantityColumnWidthRatioFor96Dpi = 25d / GridWidthFor96Dpi;

			/// <summary>
			/// Caps the visible rows; with more rows than this the grid must scroll, which
			/// CalculateColumnWidths and CalculateHeight both account for.
			/// </summary>
			public const int MaximumDisplayedRows = 4;
		}

		#endregion

		// ReSharper disable UnusedMember.Local

		#region Fields

		private GridViewColumn _buySellColumn;
		private GridViewColumn _quantityColumn;
		private GridViewColumn _contractColumn;

		/// <summary>
		/// These values are passed to CreateColumn as the field keys of the three columns.
		/// </summary>
		private enum UnderlyingLegsFields
		{
			BuySell,
			Quantity,
			Contract
		}

		#endregion

		#region Constructor

		public UnderlyingLegsGridView()
		{
			ConfigureGrid();
			StyleRows();
			CreateColumns();
			SubscribeToGrid();
		}

		#endregion

		#region Implementation

		private void ConfigureGrid()
		{
			GridView.AllowUserToDragRows = false;
			GridView.AllowUserToOrderRows = false;
			GridView.AllowUserToOrderColumns = false;
			GridView.AllowUserToResizeColumns = true;
			// Drops are allowed so that the grid's drag events can be forwarded to this control in
			// SubscribeToGrid.
			GridView.AllowDrop = true;
			GridView.SelectionMode = GridViewSelectionMode.CellSelect;

			GridView.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			GridView.ResizeAutoSizedColumnsOnItemUpdates = true;
			// The horizontal scrollbar is hidden because CalculateColumnWidths fits all columns to
			// the client width.
			GridView.HorizontalScroll.Visible = false;
		}

		private void StyleRows()
		{
			// Empty Border style
			GridView.DefaultCellStyle.BorderStyle.All = CellBorderStyle.Empty;

			// Highlight Cell style
			GridView.HighlightDefaultCellStyle.BackColor = SystemColors.Highlight;
			GridView.HighlightDefaultCellStyle.ForeColor = SystemColors.HighlightText;

			// Selection Cell style
			GridView.SelectionDefaultCellStyle.BackColor = SystemColors.Highlight;
			GridView.SelectionDefaultCellStyle.ForeColor = SystemColors.HighlightText;
			GridView.SelectionDefaultCellStyle.BorderStyle.All = CellBorderStyle.Empty;

			// Rollover cell style
			GridView.RowRolloverDefaultCellStyle.BackColor = Color.Empty;
			GridView.RowRolloverDefaultCellStyle.ForeColor = Color.Empty;

			// AlternatingRowColours
			GridView.AlternatingRowsDefaultCellStyle.BackColor = Color.Empty;
		}

		private void SubscribeToGrid()
		{
			GridView.ContextMenuNeeded += GridViewContextMenuNeeded;
			GridView.ColumnHeaderContextMenuNeeded += GridViewContextMenuNeeded;
			GridView.Resize += GridViewResize;
			GridView.ViewModelChanged += GridViewModelChanged;
			GridView.SelectionChanged += GridViewOnSelectionChanged;

			// Grid-level drag events are re-raised as this control's own DragEnter and DragDrop,
			// so a parent can handle drops onto the grid.
			GridView.DragEnterGrid += (sender, e) => OnDragEnter(e);
			GridView.DragDropGrid += (sender, e) => OnDragDrop(e);

		}

		private void UnSubscribeToGrid()
		{
			GridView.ContextMenuNeeded -= GridViewContextMenuNeeded;
			GridView.ColumnHeaderContextMenuNeeded -= GridViewContextMenuNeeded;
			GridView.Resize -= GridViewResize;
			GridView.ViewModelChanged -= GridViewModelChanged;
			GridView.SelectionChanged -= GridViewOnSelectionChanged;
		}

		void GridViewOnSelectionChanged(object sender, System.EventArgs eventArgs)
		{
			// Any selection is cleared at once, so cells never stay highlighted.
			GridView.ClearSelection();
		}

		public void Initialize(IGridViewModel viewModel)
		{
			if (viewModel == null)
			{
				throw new ArgumentNullException("viewModel");
			}
			GridView.ViewModel = viewModel;
		}

		private void CreateColumns()
		{
			var list = new System.Collections.Generic.List<GridViewColumn>();

			_buySellColumn = GridViewConfigHelper.CreateColumn(Strings.UnderlyingLegsColumnBuySell,
				UnderlyingLegsFields.BuySell, ColumnSetting.None);
			// Auto sizing is turned off on every column so that the widths set in
			// CalculateColumnWidths are kept.
			_buySellColumn.IsAutoSized = false;
			_buySellColumn.SortMode = GridViewColumnSortMode.Automatic;
			list.Add(_buySellColumn);

			_quantityColumn = GridViewConfigHelper.CreateColumn(Strings.UnderlyingLegsColumnQuantity,
				UnderlyingLegsFields.Quantity, ColumnSetting.Units | ColumnSetting.PercentSign | ColumnSetting.Qty);
			_quantityColumn.IsAutoSized = false;
			_quantityColumn.SortMode = GridViewColumnSortMode.Automatic;
			_quantityColumn.Formatter = new AmountFormatter();
			list.Add(_quantityColumn);

			_contractColumn = GridViewConfigHelper.CreateColumn(Strings.UnderlyingLegsColumnContract,
				UnderlyingLegsFields.Contract, ColumnSetting.None);
			_contractColumn.IsAutoSized = false;
			_contractColumn.SortMode = GridViewColumnSortMode.Automatic;
			list.Add(_contractColumn);

			// Columns are added in buy/sell, quantity, contract order, which is their display
			// order.
			foreach (var column in list)
			{
				GridView.Columns.Add(column);
			}
		}

		private void CalculateColumnWidths()
		{
			using (var graphics = this.CreateGraphics())
			{
				// The scale is relative to 96 DPI; at 144 DPI the ratio is 1.5 and the spare
				// margin is ceil(4.5) = 5 px.
				double ratio = graphics.DpiX/96;

				var potentialGridWidth = this.GridView.ClientSize.Width - 
					Math.Ceiling(3*ratio); //creating space so that horizontal scrollbar won't show

				int buySellWidth = Convert.ToInt32(Math.Round(potentialGridWidth * PrivateConsts.BuySellColumnWidthRatioFor96Dpi, 0));
				int quantityWidth = Convert.ToInt32(Math.Round(potentialGridWidth * PrivateConsts.QuantityColumnWidthRatioFor96Dpi, 0));
				// The contract column takes the remainder, so rounding never makes the total
				// exceed the usable width. For example, a 200 px client at 96 DPI gives 197
				// usable, buy/sell round(38.18) = 38, quantity 38, contract 121.
				int contractWidth = Convert.ToInt32(potentialGridWidth - buySellWidth - quantityWidth);

				_buySellColumn.Width = buySellWidth;
				_quantityColumn.Width = quantityWidth;
				_contractColumn.Width = contractWidth;

				// If a vertical scrollbar is shown, or will be because there are more than four
				// rows, its width comes off the contract column only.
				if (this.GridView.VerticalScrollBar.Visible || (this.GridView.ViewModel != null && this.GridView.ViewModel.DisplayList.Count > PrivateConsts.MaximumDisplayedRows))
				{
					_contractColumn.Width -= this.GridView.VerticalScrollBar.Width;
				}
			}
		}

		void GridViewContextMenuNeeded(object sender, ContextMenuEventArgs e)
		{
			// Disable context menu
			e.Cancel = true;
		}

		void GridViewResize(object sender, System.EventArgs e)
		{
			CalculateColumnWidths();
		}

		void GridViewModelChanged(object sender, ViewModelChangedEventArgs e)
		{
			CalculateHeight();
			CalculateColumnWidths();
			SetTableHeaderLabels();
		}

		private void SetTableHeaderLabels()
		{
			// Headers change only for an UnderlyingLegsGridViewModel with a data source; otherwise
			// they are left as they are.
			if (GridView.ViewModel is UnderlyingLegsGridViewModel && ((UnderlyingLegsGridViewModel)GridView.ViewModel).DataSource != null)
			{
				var legTypes = Mits2.Communication.InstrumentTypes.None;

				foreach (UnderlyingLegsInfo leg in ((UnderlyingLegsGridViewModel) GridView.ViewModel).DataSource)
				{
					// The leg types are OR-ed together, so the headers describe the whole set of
					// instrument types present.
					legTypes |= leg.Type;
				}

				_contractColumn.HeaderText = UIHelper.GetInstrumentLabel(legTypes);
				_quantityColumn.HeaderText = UIHelper.GetUnitText(legTypes, "", LabelFormat.ShortName);
			}
		}

		private void CalculateHeight()
		{
			// The row count is clamped to 1..4, so an empty list still shows one row and seven
			// legs show four. This reads the view model's DisplayList, so it needs a view model to
			// be set.
			var height = Math.Min(PrivateConsts.MaximumDisplayedRows, 
				Math.Max(1,
					GridView.ViewModel.DisplayList.Count))*GridView.DefaultCellStyle.RowHeight;

			// Adds the header row and a 3 px allowance to the height of the data rows.
			Height = height + GridView.ColumnHeadersDefaultCellStyle.RowHeight + 3;
		}

		protected override void Dispose(bool disposing)
		{
			// The named grid handlers are detached before base disposal.
			UnSubscribeToGrid();
			base.Dispose(disposing);
		}

		#endregion
	}
}
