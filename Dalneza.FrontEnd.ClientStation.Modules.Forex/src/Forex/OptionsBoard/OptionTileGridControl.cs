/*
 * Keeps a grid of option tile controls inside a scrolling panel, one tile per non-null view model
 * item, keyed by expiry index and strike index. RebuildTileLayout brings the tile dictionary in
 * line with the view model's axes: it creates tiles through the factory, hides or disposes stale
 * ones, then sets tab order, positions and scroll. GetTileLocation places each tile and
 * UpdatePanelScroll turns the view model's first displayed indexes into scroll offsets. Both leave
 * a fixed empty margin around the grid and mirror the columns when RightToLeftTiles is set. Tile
 * focus, view model property changes, resizing and visibility changes all feed back into
 * scrolling, and tile trade and failure events are raised again from this control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
	public partial class OptionTileGridControl : UserControl, IOptionTileGridControl
	{
		private readonly IOptionTileGridFactory _optionTileGridFactory;
		/// <summary>
		/// Keyed by Point(X = expiry index, Y = strike index), while the view model indexer takes
		/// [strike, expiry], so every lookup swaps the order.
		/// </summary>
		private readonly Dictionary<Point, IOptionTileControl> _tileIndex = new Dictionary<Point, IOptionTileControl>();
		private IOptionsBoardViewModel _viewModel;
		private bool _rightToLeftTiles;

		/// <summary>
		/// Empty space before the first tile on each axis; tile positions and scroll offsets both
		/// add it plus one pixel, so scrolling to margin + 1 puts tile (0,0) at the panel's
		/// top-left in left-to-right mode.
		/// </summary>
		private const int EmptyPixelsAtTopAndBottomOfPanel = 10000;
		private const int EmptyPixelsAtLeftAndRightOfPanel = 10000;

		/// <summary>
		/// Invisible label placed past the grid's far corner so the panel's scrollable area covers
		/// all tiles plus margins; it is created on the first rebuild.
		/// </summary>
		private Control _bottomMarker;
		private ContextMenuStrip _contextMenuStrip;
		private ToolTip _toolTip;


		/// <summary>
		/// Parameterless constructor for the designer, using the default factory.
		/// </summary>
		public OptionTileGridControl() : this(new OptionTileGridFactory())
		{
		}

		public OptionTileGridControl(IOptionTileGridFactory optionTileGridFactory)
		{
			if (optionTileGridFactory == null) throw new ArgumentNullException("optionTileGridFactory");

			_optionTileGridFactory = optionTileGridFactory;

			InitializeComponent();
			// Visibility changes re-run scrolling because UpdatePanelScroll applies the view
			// model's offsets only while the control is visible.
			VisibleChanged += OptionTileGridControlVisibleChanged;
		}

		public ContextMenuStrip ModuleContextMenuStrip
		{
			get
			{
				return _contextMenuStrip;
			}
			set
			{
				// Tiles created later also get this menu, because RebuildTileLayout assigns it
				// when it builds each one.
				this._contextMenuStrip = value;
				foreach (OptionTileControl optionTile in this._tileIndex.Values)
				{
					optionTile.ContextMenuStrip = this._contextMenuStrip;
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IOptionsBoardViewModel ViewModel
		{
			set
			{
				// Handlers move from the old view model to the new one; assigning the same
				// instance skips this step but still rebuilds.
				if (_viewModel != value)
				{
					if (_viewModel != null) _viewModel.PropertyChanged -= ViewModel_PropertyChanged;

					_viewModel = value;

					if (_viewModel != null) _viewModel.PropertyChanged += ViewModel_PropertyChanged;
				}

				RebuildTileLayout();
			}
			get
			{
				return _viewModel;
			}
		}

		[Browsable(true)]
		[DefaultValue(false)]
		public bool RightToLeftTiles
		{
			get
			{
				return _rightToLeftTiles;
			}
			set
			{
				// Only stored; tile positions, tab order and scroll follow the new value on the
				// next rebuild, refresh or scroll update.
				_rightToLeftTiles = value;
			}
		}

		[Browsable(true)]
		[DefaultValue(null)]
		public ToolTip ToolTipProvider
		{
			get { return _toolTip; }
			set { _toolTip = value; }
		}

		public void RebuildTileLayout()
		{
			if (_viewModel == null) return;

			// With either axis empty, tiles are kept but hidden and unbound, so a later rebuild
			// that has items can reuse them.
			if (_viewModel.ExpiryDateAxis.Count == 0 || _viewModel.StrikePriceAxis.Count == 0)
			{
				foreach (OptionTileControl tileControl in _tileIndex.Values)
				{
					tileControl.Visible = false;
					tileControl.ViewModelItem = null;
				}

			}
			else
			{
				// Mark any tiles for removal that are now outside valid range of coordinates
				var tilesToRemove = new List<Point>();
				foreach (OptionTileControl tile in _tileIndex.Values)
				{
					IOptionViewModelItem viewModelItem = _viewModel[tile.TileCoordinates.Y, tile.TileCoordinates.X];

					// A tile is kept only if its column and row still fall inside the axes and the
					// view model still has an item there.
					bool inRange = (tile.TileCoordinates.X < _viewModel.ExpiryDateAxis.Count) &&
								   (tile.TileCoordinates.Y < _viewModel.StrikePriceAxis.Count) &&
								   (viewModelItem != null);

					if (inRange) continue;
					// Tiles are removed from the index only after this loop, since the dictionary
					// cannot change while it is being enumerated.
					tile.TradeRequested -= TileTradeRequested;
					tile.Dispose();
					tilesToRemove.Add(tile.TileCoordinates);

				}

				// remove tiles that are now outside valid range of coordinates
				foreach (Point tileCoordinates in tilesToRemove)
				{
					_tileIndex.Remove(tileCoordinates);
				}
			}
			
			if (_bottomMarker == null)
			{
				_bottomMarker = new Label();
				_tilePanel.Controls.Add(_bottomMarker); // just used to set scrollmax
			}
			// Scroll maxima cover the grid plus four margins per axis; for example, 5 strikes of
			// height 40 give 200 + 40000 = 40200.
			RefreshBottomMarkerLocation();_tilePanel.VerticalScroll.Maximum = _viewModel.StrikePriceAxis.Count*_viewModel.TileSize.Height + EmptyPixelsAtTopAndBottomOfPanel*4;
			_tilePanel.HorizontalScroll.Maximum = _viewModel.ExpiryDateAxis.Count * _viewModel.TileSize.Width + EmptyPixelsAtLeftAndRightOfPanel*4;
			UpdatePanelScroll();

			for (int strikeIndex = 0; strikeIndex < _viewModel.StrikePriceAxis.Count; strikeIndex++)
			{
				for (int expiryIndex = 0; expiryIndex < _viewModel.ExpiryDateAxis.Count; expiryIndex++)
				{
					var tileCoordinates = new Point(expiryIndex, strikeIndex);
					IOptionViewModelItem viewModelItem = _viewModel[strikeIndex, expiryIndex];
					if (viewModelItem != null)
					{
						IOptionTileControl tile;
						// A missing tile is built by the factory at its computed rectangle and
						// wired for trade, focus and failure events before it is indexed and added
						// to the panel.
						if (!_tileIndex.TryGetValue(tileCoordinates, out tile))
						{
							tile = _optionTileGridFactory.CreateTile(tileCoordinates, GetTileLocation(tileCoordinates), viewModelItem, _toolTip, this);
							tile.TradeRequested += TileTradeRequested;
							tile.Enter += TileEnter;
							tile.ExceptionUpdatingUI += TileExceptionUpdatingUI;
							tile.ContextMenuStrip = this._contextMenuStrip;
							_tileIndex.Add(tileCoordinates, tile);

							AddTileControlToTilePanel(tile);
						}
						else
						{
							// Existing tiles keep their handlers; they are rebound to the current
							// item and shown again, as empty axes hide them.
							tile.ViewModelItem = viewModelItem;
							tile.Visible = true;
						}
					}
				}
			}

			for (int strikeIndex = 0; strikeIndex < _viewModel.StrikePriceAxis.Count; strikeIndex++)
			{
				for (int expiryIndex = 0; expiryIndex < _viewModel.ExpiryDateAxis.Count; expiryIndex++)
				{
					var tileCoordinates = new Point(expiryIndex, strikeIndex);
					IOptionTileControl tile;
					if (_tileIndex.TryGetValue(tileCoordinates, out tile))
					{
						// Tab order runs row by row, reversed within a row in right-to-left mode:
						// with 3 expiries, strike row 1 gets 3, 4, 5 for expiries 0..2 left to
						// right, or 6, 5, 4 right to left.
						if (_rightToLeftTiles)
							tile.TabIndex = strikeIndex * _viewModel.ExpiryDateAxis.Count
								+ (_viewModel.ExpiryDateAxis.Count - expiryIndex);
						else
							tile.TabIndex = strikeIndex * _viewModel.ExpiryDateAxis.Count
								+ expiryIndex;
					}
				}
			}

			// Reused tiles keep their old rectangle until this point, so every indexed tile is
			// repositioned before the final scroll.
			RefreshTileLocations();

			UpdatePanelScroll();
		}

		/// <summary>
		/// Panelcontrol takes ownership of the tile controls created by the factory. 
		/// This virtual method provides the opportunity to override this.
		/// </summary>
		protected virtual void AddTileControlToTilePanel(IOptionTileControl tileControl)
		{
			_tilePanel.Controls.Add((Control) tileControl);
		}

		private void RefreshTileLocations()
		{
			if (_viewModel != null)
			{
				for (int strikeIndex = 0; strikeIndex < _viewModel.StrikePriceAxis.Count; strikeIndex++)
				{
					for (int expiryIndex = 0; expiryIndex < _viewModel.ExpiryDateAxis.Count; expiryIndex++)
					{
						var tileCoordinates = new Point(expiryIndex, strikeIndex);
						IOptionTileControl tile;
						if (_tileIndex.TryGetValue(tileCoordinates, out tile))
						{
							Rectangle tileLocation = GetTileLocation(tileCoordinates);
							tile.Location = tileLocation.Location;
							tile.Size = tileLocation.Size;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns tile location rectangle relative to the scrollable panel.
		/// </summary>
		public Rectangle GetTileLocation(Point tileCoordinates)
		{
			// Virtual panel width is the grid plus two margins plus one pixel, but never narrower
			// than the client area, so right-to-left columns are measured from the wider of the
			// two.
			int tilePanelWidth = _viewModel.ExpiryDateAxis.Count*_viewModel.TileSize.Width + EmptyPixelsAtLeftAndRightOfPanel*2 + 1;
			if (tilePanelWidth < ClientSize.Width)
				tilePanelWidth = ClientSize.Width;
			int top = _viewModel.TileSize.Height*tileCoordinates.Y + EmptyPixelsAtTopAndBottomOfPanel + 1;
			int left;
			if (_rightToLeftTiles)
			{
				// Mirrors the column: with 3 expiries of width 100 the width is 20301, so column 0
				// starts at 10201 and column 2 at 10001, the left-to-right position of column 0.
				left = tilePanelWidth - (_viewModel.TileSize.Width*(tileCoordinates.X + 1)) - EmptyPixelsAtLeftAndRightOfPanel;
			}
			else
			{
				left = _viewModel.TileSize.Width*tileCoordinates.X + EmptyPixelsAtLeftAndRightOfPanel + 1;
			}
			// Adding the DisplayRectangle offset turns the virtual position into the panel's
			// current client coordinates, which shift as the panel scrolls.
			var location = new Rectangle(
				new Point(left + _tilePanel.DisplayRectangle.X, top + _tilePanel.DisplayRectangle.Y),
				_viewModel.TileSize);

			return location;
		}

		private void RefreshBottomMarkerLocation()
		{
			if (_bottomMarker != null)
			{
				Size totalGrid = GetTotalTileGridSize();
				int x = totalGrid.Width + EmptyPixelsAtLeftAndRightOfPanel * 2;
				int y = totalGrid.Height + EmptyPixelsAtTopAndBottomOfPanel * 2;
				_bottomMarker.Location = new Point(x, y);
				// Drawing the text in the background colour keeps the marker invisible.
				_bottomMarker.ForeColor = _bottomMarker.BackColor;
			}
		}

		private Size GetTotalTileGridSize()
		{
			if (_viewModel == null) return Size.Empty;

			return new Size(
				_viewModel.ExpiryDateAxis.Count*_viewModel.TileSize.Width,
				_viewModel.StrikePriceAxis.Count*_viewModel.TileSize.Height);
		}

		private Rectangle GetCurrentlyDisplayedTileCoordinateArea()
		{
			// A board count of zero means as many whole tiles as fit in the client size; for
			// example, 450 pixels with 100-pixel tiles gives 4.
			int withInclusive = _viewModel.BoardSize.HorizontalCount;
			if (withInclusive == 0) withInclusive = ClientSize.Width / _viewModel.TileSize.Width;

			int heightInclusive = _viewModel.BoardSize.VerticalCount;
			if (heightInclusive == 0) heightInclusive = ClientSize.Height / _viewModel.TileSize.Height;

			return new Rectangle(
				_viewModel.FirstDisplayedExpiryDateIndex,
				_viewModel.FirstDisplayedStrikePriceIndex, withInclusive, heightInclusive);
		}

		private void UpdatePanelScroll()
		{
			if (_viewModel != null)
			{
				// Until tiles exist and the control is visible, both offsets fall back to margin +
				// 1, the grid's origin.
				bool showAll = _tileIndex.Count > 0 && Visible;

				int horizontalPixels;
				if (_rightToLeftTiles)
				{
					// In right-to-left mode the offset counts the columns beyond the displayed
					// block: 5 expiries, first displayed 1 and 3 visible give 1 column, so one
					// tile width plus margin plus one pixel.
					int tileWidthIntheory = showAll ? (_viewModel.ExpiryDateAxis.Count - _viewModel.FirstDisplayedExpiryDateIndex 
						- GetCurrentlyDisplayedTileCoordinateArea().Width) : 0;
					horizontalPixels = tileWidthIntheory * _viewModel.TileSize.Width
						+ EmptyPixelsAtLeftAndRightOfPanel + 1;
				}
				else
				{
					// With first displayed expiry 2 and 100-pixel tiles this gives 10001 + 200 =
					// 10201, which puts column 2 at the panel's left edge.
					horizontalPixels = EmptyPixelsAtLeftAndRightOfPanel + 1 + (showAll ? _viewModel.FirstDisplayedExpiryDateIndex*_viewModel.TileSize.Width : 0);
				}
				int vertialPixels = EmptyPixelsAtTopAndBottomOfPanel + 1 + (showAll ? (_viewModel.FirstDisplayedStrikePriceIndex*_viewModel.TileSize.Height) : 0);

				_tilePanel.SetScroll(horizontalPixels, vertialPixels);
			}

		}
		
		// required because scrollattemptaborted event and approach in control is unstable and unreliable
		private void OptionTileGridControlVisibleChanged(object sender, EventArgs e)
		{
			if (Visible)
			{
			   UpdatePanelScroll();
			   RefreshTileLocations();
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			// The panel is kept at the control's size, and scroll is reapplied because the fitted
			// visible tile counts depend on the client size.
			_tilePanel.Size = Size;
			UpdatePanelScroll();
		}

		#region Tile events

		public event EventHandler<OptionTileTradeRequestedEventArgs> TradeRequested;

		private void TileTradeRequested(object sender, OptionTileTradeRequestedEventArgs e)
		{
			TradeRequested.SafeInvoke(sender, e);
		}

		private void TileEnter(object sender, EventArgs e)
		{
			// When focus lands on a tile outside the displayed block, the first displayed index
			// moves just enough to bring it into view; the left and right flags swap in
			// right-to-left mode, but both modes end with the same index changes.
			var control = sender as OptionTileControl;
			Rectangle displayArea = GetCurrentlyDisplayedTileCoordinateArea();

			bool hitLeft = false;
			bool hitRight = false;
			if (control.TileCoordinates.X < displayArea.Left)
			{
				hitLeft = !_rightToLeftTiles;
				hitRight = _rightToLeftTiles;
			}
			if (control.TileCoordinates.X > displayArea.Right - 1)
			{
				hitRight = !_rightToLeftTiles;
				hitLeft = _rightToLeftTiles;
			}

			if ((hitLeft && !_rightToLeftTiles) || (hitRight && _rightToLeftTiles))
			{
				_viewModel.FirstDisplayedExpiryDateIndex = control.TileCoordinates.X;
			}

			if ((hitRight && !_rightToLeftTiles) || (hitLeft && _rightToLeftTiles))
			{
				// Overshooting the far side aligns the tile with the last visible column: first 2
				// and width 3, entering column 6 gives first 4.
				_viewModel.FirstDisplayedExpiryDateIndex = 1 + control.TileCoordinates.X - displayArea.Width;
			}

			// Rows follow the same rule; the panel follows through ViewModel_PropertyChanged when
			// the view model reports the change.
			if (control.TileCoordinates.Y < displayArea.Top)
			{
				_viewModel.FirstDisplayedStrikePriceIndex = control.TileCoordinates.Y;
			}
			if (control.TileCoordinates.Y > displayArea.Bottom - 1)
			{
				_viewModel.FirstDisplayedStrikePriceIndex = control.TileCoordinates.Y - displayArea.Height + 1;
			}
		}

		#endregion

		#region ExceptionUpdatingUI
		public event EventHandler<EventArgs> ExceptionUpdatingUI;

		internal void TileExceptionUpdatingUI(object sender, EventArgs e)
		{
			// Tile will be unusable after this
			CleanUpAfterUIException();
			OnExceptionUpdatingUI();
		}

		/// <summary>
		/// Unbinds and disposes every tile and empties the index after a tile reports a UI failure,
		/// so the next RebuildTileLayout creates all tiles again.
		/// </summary>
		private void CleanUpAfterUIException()
		{
			if (_tileIndex != null)
			{
				foreach (OptionTileControl tile in _tileIndex.Values)
				{
					tile.ViewModelItem = null;
					tile.TradeRequested -= TileTradeRequested;
					tile.Dispose();
				}
				_tileIndex.Clear();
			}
			OnExceptionUpdatingUI();
		}

		protected void OnExceptionUpdatingUI()
		{
			ExceptionUpdatingUI.SafeInvoke(this, EventArgs.Empty);
		}
		#endregion

		/// <summary>
		/// Changes to the scroll indexes only reposition the panel; trading state, trading validity
		/// and price movement display changes make every tile refresh.
		/// </summary>
		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "FirstDisplayedExpiryDateIndex" || e.PropertyName == "FirstDisplayedStrikePriceIndex")
			{
				UpdatePanelScroll();
			}
			else if (e.PropertyName == "TradingState" || e.PropertyName == "TradingValid" || e.PropertyName == "DisplayPriceMovement")
			{
				UpdateAllTileValues();
			}
		}

		private void UpdateAllTileValues()
		{
			// A copy, as a tile whose refresh fails clears the index.
			foreach (OptionTileControl tile in new List<IOptionTileControl>(_tileIndex.Values))
			{
				tile.RefreshTile(false);
			}
		}

	}
}
