/*
 * Shows the host view model's display list as a board of tiles and group headers, and routes what
 * the user does on a tile to the prices module and the host. Host and PricesModule must both be
 * set before Initialise, because Initialise reads PricesModule.Shell and BuildBoard walks
 * _host.ViewModel.DisplayList. _tiles maps each instrument to its tile, and _order holds every
 * header and tile in display order. LayoutBoard places controls from _order, and keyboard
 * navigation and drop hit-testing also use it. Structural view model changes rebuild both
 * collections, while item updates only refresh the matching tiles. Drag and drop changes the order
 * only in the view model, never on the board directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The board view: one tile per instrument of the host's display list, laid out left to right
    /// and wrapped at the right edge, with a header strip for every group. Prices, amounts and
    /// selection come from the host's view model; trading from a tile goes to the prices module.
    /// </summary>
    public class BoardDisplay : UserControl, IViewModelDisplay
    {
        /// <summary>
        /// Gap in pixels between tiles and rows, and the margin from the panel edge. LayoutBoard
        /// also treats x == TileSpacing as "nothing placed on this row yet".
        /// </summary>
        private const int TileSpacing = 4;

        /// <summary>
        /// Scrolling container for every header and tile. Children reach it only through
        /// AddControl, or stay in it when a tile is reused.
        /// </summary>
        private readonly BoardPanel _panel;
        private readonly GridViewGroupHeaderStyleCollection _headerStyles = new GridViewGroupHeaderStyleCollection();
        /// <summary>
        /// Keyed by instrument so a rebuild can find and keep an instrument's existing tile.
        /// Tile_InstrumentChanged re-keys it when a tile switches instrument.
        /// </summary>
        private readonly Dictionary<PriceListInstrument, Tile> _tiles = new Dictionary<PriceListInstrument, Tile>();
        /// <summary>
        /// Headers and tiles in display order. Headers are recreated on every rebuild; reused tiles
        /// are appended again in their new position.
        /// </summary>
        private readonly List<Control> _order = new List<Control>();
        private IViewModelDisplayHost _host;
        private IShellMethods _shell;
        private IPriceDisplayModuleSettings _settings;
        /// <summary>
        /// True while a tile's QueryContinueDrag reports Continue; a drop on this board clears it.
        /// </summary>
        private bool _dragInProgress;

        public BoardDisplay()
        {
            // AllowDrop together with HookDrop makes the empty panel area a drop target as well as
            // the tiles and headers.
            _panel = new BoardPanel { Dock = DockStyle.Fill, AutoScroll = true, AllowDrop = true };
            // A resize reflows the whole board, so the row wrapping follows the new width.
            _panel.Resize += (sender, e) => LayoutBoard();
            _panel.KeyDown += Board_KeyDown;
            HookDrop(_panel);
            Controls.Add(_panel);
        }

        #region IViewModelDisplay

        /// <summary>
        /// Follows the host's view model: structural changes rebuild the board, item updates
        /// refresh the tile and selection changes mark the selected tiles.
        /// </summary>
        public IViewModelDisplayHost Host
        {
            get { return _host; }
            set
            {
                // Unhooking from the old view model first stops the board from following two
                // models after the host changes.
                if (_host != null && _host.ViewModel != null)
                {
                    _host.ViewModel.ViewModelChanged -= ViewModel_ViewModelChanged;
                    _host.ViewModel.SelectionChanged -= ViewModel_SelectionChanged;
                }
                _host = value;
                // Subscribing does not rebuild the board; the board is built in Initialise or at
                // the next structural change.
                if (_host != null && _host.ViewModel != null)
                {
                    _host.ViewModel.ViewModelChanged += ViewModel_ViewModelChanged;
                    _host.ViewModel.SelectionChanged += ViewModel_SelectionChanged;
                }
            }
        }

        public IPricesModule PricesModule { get; set; }

        public IInstrumentStateProvider InstrumentStateProvider { private get; set; }

        public IInstrumentStateProvider NewsStateProvider { private get; set; }

        public ToolTip TooltipProvider { get; set; }

        /// <summary>
        /// AddControl copies this menu to each control when it is created. A later change reaches
        /// headers at the next rebuild, because headers are recreated, but reused tiles keep the
        /// menu they were given.
        /// </summary>
        public ContextMenuStrip ContextMenuProvider
        {
            get { return _panel.ContextMenuStrip; }
            set { _panel.ContextMenuStrip = value; }
        }

        /// <summary>
        /// The focused tile's instrument, else the first selected one.
        /// </summary>
        public PriceListInstrument CurrentInstrument
        {
            get
            {
                // ContainsFocus is also true when a child of the tile, such as an input box, has
                // the focus.
                Tile focused = _tiles.Values.FirstOrDefault(tile => tile.ContainsFocus);
                if (focused != null)
                {
                    return focused.Instrument;
                }
                // Gives null when there is no host or nothing is selected.
                return _host == null ? null : _host.GetSelectedInstruments().FirstOrDefault();
            }
        }

        /// <summary>
        /// The fields a tile shows with the current settings.
        /// </summary>
        public List<PriceListGridColumn> VisibleColumns
        {
            get
            {
                // The first five fields are always shown. With no settings loaded yet, net
                // position, high/low and value date count as shown, and spot and swap do not.
                // Example: settings with only ShowSwapPrice on give Instrument, Bid, Ask, Spread,
                // Amount, SwapBid, SwapAsk.
                var columns = new List<PriceListGridColumn> { PriceListGridColumn.Instrument, PriceListGridColumn.Bid, PriceListGridColumn.Ask, PriceListGridColumn.Spread, PriceListGridColumn.Amount };
                if (_settings == null || _settings.ShowNetPosition) columns.Add(PriceListGridColumn.NetPosition);
                if (_settings == null || _settings.ShowHighLow) columns.AddRange(new[] { PriceListGridColumn.High, PriceListGridColumn.Low });
                if (_settings == null || _settings.ShowForwardDate) columns.Add(PriceListGridColumn.ValueDate);
                if (_settings != null && _settings.ShowSpotPrice) columns.AddRange(new[] { PriceListGridColumn.ForwardSpotBid, PriceListGridColumn.ForwardSpotAsk });
                if (_settings != null && _settings.ShowSwapPrice) columns.AddRange(new[] { PriceListGridColumn.SwapBid, PriceListGridColumn.SwapAsk });
                return columns;
            }
        }

        public bool IsDragInProgress
        {
            get { return _dragInProgress; }
        }

        public void Initialise()
        {
            // Needs PricesModule set beforehand, and BuildBoard below needs Host and its view
            // model.
            _shell = PricesModule.Shell;
            // Unhooked in Dispose; each flash tick pulses every tile.
            _shell.TimerFlash += Shell_TimerFlash;
            BuildBoard();
        }

        public void LoadSettings(IPriceDisplayModuleSettings properties)
        {
            _settings = properties;
            // The tiles are child controls, so the new font reaches them through WinForms font
            // inheritance unless they set their own.
            Font = properties.FontConfiguration.ToFont(9.75f);
            foreach (Tile tile in _tiles.Values)
            {
                // Existing tiles take the new display flags here; new tiles get them in
                // CreateTile.
                ApplySettings(tile);
            }
            // One explicit reflow, in addition to the relayouts each tile triggers through
            // SizeChanged.
            LayoutBoard();
        }

        public void SaveSettings(IPriceDisplayModuleSettings properties)
        {
            // Only the font is written back; the display flags are not saved here.
            properties.FontConfiguration = FontConfiguration.FromFont(Font, true);
        }

        /// <summary>
        /// The board has no columns to choose, so only the grouping is offered.
        /// </summary>
        public void ShowColumnAndGroupSelector(string settingsTabPage)
        {
            // The user-grouping entry uses the view model's UserGroupPropertyName as both its id
            // and its property. The other entries use the column's enum name through GroupColumn.
            var definitions = new List<GroupSelector.ColumnDefinition>
            {
                new GroupSelector.ColumnDefinition(_host.ViewModel.UserGroupPropertyName, ClientStation.Strings.ContextMenuUserGrouping, _host.ViewModel.UserGroupPropertyName, SortOrder.Ascending),
                GroupColumn(PriceListGridColumn.Market, Strings.ColumnMarketName),
                GroupColumn(PriceListGridColumn.InstrumentGroupName, Strings.ColumnInstrumentGroupName),
                GroupColumn(PriceListGridColumn.Currency, Strings.ColumnCurrency),
                GroupColumn(PriceListGridColumn.Exchange, Strings.ColumnExchange),
                GroupColumn(PriceListGridColumn.CountryName, ClientStation.Strings.ColumnHeadingCountry)
            };

            using (var form = new GroupSelectorForm())
            {
                form.ConfigureFromViewModel(_host.ViewModel, definitions);
                // Default clears the grouping only in the dialog; the view model changes only when
                // the dialog ends with OK.
                form.DefaultButtonClicked += (sender, e) => form.GroupSelector.GroupedColumns.Clear();
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    form.ConfigureToViewModel(_host.ViewModel);
                    // Tells the host that the persisted layout has changed.
                    _host.OnPersistenceStateChanged();
                }
            }
        }

        private static GroupSelector.ColumnDefinition GroupColumn(PriceListGridColumn column, string displayName)
        {
            // The column's enum name is both the definition's id and its property name, sorted
            // ascending.
            return new GroupSelector.ColumnDefinition(column.ToString(), displayName, column.ToString(), SortOrder.Ascending);
        }

        /// <summary>
        /// The board prints nothing of its own; false lets the module print its window.
        /// </summary>
        public bool Print(IShell shell, string moduleDisplayName)
        {
            return false;
        }

        public bool PrintPreview(IShell shell, string moduleDisplayName)
        {
            return false;
        }

        /// <summary>
        /// Without a grid the filter matches the instruments' own values.
        /// </summary>
        public void SetupFilterHighlightControl(FilterAndHighlightControl filterHighlightControl)
        {
            filterHighlightControl.GridView = null;
        }

        public void EditUserGroup(string groupName)
        {
            // EndGroupHeader is excluded because it also derives from BoardGroupHeader for the
            // same group. Matching uses the displayed text, so a group without a value is found by
            // its DisplayValueIfNull text.
            BoardGroupHeader header = _order.OfType<BoardGroupHeader>().FirstOrDefault(h => !(h is EndGroupHeader) && GetGroupHeaderText(h.GroupItem) == groupName);
            if (header != null)
            {
                ScrollTileOrHeaderIntoView(header);
                header.Edit();
            }
        }

        /// <summary>
        /// Selects the instruments' tiles; with moveFocus the last one takes the focus and is
        /// scrolled into view.
        /// </summary>
        public void SelectAndFocusInstruments(IList<PriceListInstrument> instruments, bool moveFocus = true)
        {
            // A null or empty list leaves the selection and focus unchanged.
            if (instruments == null || instruments.Count == 0)
                return;

            // The selection goes through the host, and UpdateSelection then marks the tiles
            // immediately.
            _host.SetSelectedInstrument(instruments);
            UpdateSelection();

            // Only the last instrument's tile can take the focus; this is null when the instrument
            // has no tile on the board.
            Tile tile = GetTileForInstrument(instruments[instruments.Count - 1]);
            if (moveFocus && tile != null)
            {
                tile.Focus();
                ScrollTileOrHeaderIntoView(tile);
            }
        }

        public void CopySelectedInstrumentsToClipboard()
        {
            PricesModule.CopySelectionToClipboard();
        }

        /// <summary>
        /// Disarms every tile's quick trade and takes over the current trading state and safety
        /// settings.
        /// </summary>
        public void ResetStates()
        {
            foreach (Tile tile in _tiles.Values)
            {
                // The safety settings are read from the shell on every call, so changed settings
                // reach existing tiles here.
                tile.TradingSafetySettings = _shell.Settings.TradingSafetySettings;
                // The same rule as in CreateTile: trading is on only when the module allows it and
                // is connected.
                tile.IsTradingEnabled = PricesModule.IsTradingEnabled && !PricesModule.IsDisconnected;
                tile.ResetState();
            }
        }

        #endregion

        #region Tiles and headers

        public Tile GetTileForInstrument(PriceListInstrument instrument)
        {
            Tile tile;
            // A null instrument gives null rather than reaching TryGetValue, which would throw on
            // a null key.
            return instrument != null && _tiles.TryGetValue(instrument, out tile) ? tile : null;
        }

        /// <summary>
        /// The group's value as text; a group without a value shows its description's text for
        /// null.
        /// </summary>
        public string GetGroupHeaderText(IGridGroupItem item)
        {
            object value = item.GroupInstanceValue.Value;
            string text = value == null ? null : value.ToString();
            // Example: a value of 0 gives "0", while a null value or one with empty text gives
            // DisplayValueIfNull.
            return string.IsNullOrEmpty(text) ? item.GroupInstanceValue.GroupDescription.DisplayValueIfNull : text;
        }

        /// <summary>
        /// Groups by trade type carry the instrument icon as their value; other groups have no
        /// icon (-1).
        /// </summary>
        public int GetImageIndexForColumn(IGridGroupItem item)
        {
            // The value must be a boxed int, so any other value type yields -1 even for a
            // trade-type group.
            if (item.GroupInstanceValue.GroupDescription.PropertyName == PriceListGridColumn.TradeType.ToString() && item.GroupInstanceValue.Value is int)
            {
                return (int)item.GroupInstanceValue.Value;
            }
            return -1;
        }

        public void ScrollTileOrHeaderIntoView(Control control)
        {
            // Adjusts the panel's AutoScrollPosition, which LayoutBoard then uses as the offset
            // for every control.
            _panel.ScrollControlIntoView(control);
        }

        /// <summary>
        /// Puts a header for every group and a tile for every instrument of the display list on
        /// the board, in display order; the tiles of instruments still listed are kept. A
        /// first-level group ends with an end strip.
        /// </summary>
        private void BuildBoard()
        {
            // Layout stays suspended during the mass removals and additions, and
            // ResumeLayout(false) skips the automatic pass because LayoutBoard places everything
            // itself.
            _panel.SuspendLayout();
            // Snapshot of the previous tiles. Reused tiles are taken out of it, and whatever
            // remains at the end is disposed.
            var oldTiles = new Dictionary<PriceListInstrument, Tile>(_tiles);
            _tiles.Clear();
            // Headers wrap the current group items, so they are always discarded. Reused tiles
            // stay in the panel and only leave _order.
            foreach (BoardGroupHeader header in _order.OfType<BoardGroupHeader>())
            {
                _panel.Controls.Remove(header);
                header.Dispose();
            }
            _order.Clear();

            // The first-level group that still needs its end strip.
            IGridGroupItem openGroup = null;
            foreach (IGridItem item in _host.ViewModel.DisplayList)
            {
                var group = item as IGridGroupItem;
                if (group != null)
                {
                    // A new level-1 group first closes the previous one. Example: a list G1, a,
                    // G1.1, b, G2, c gives G1, a, G1.1, b, End(G1), G2, c, End(G2), with the last
                    // strip added after the loop.
                    if (group.GroupInstanceValue.Level == 1)
                    {
                        EndGroup(openGroup);
                        openGroup = group;
                    }
                    AddControl(new BoardGroupHeader(group, this, _headerStyles));
                    continue;
                }

                var rowItem = item as IGridRowItem;
                var instrument = rowItem == null ? null : rowItem.WrappedObject as PriceListInstrument;
                // Rows that do not wrap a PriceListInstrument get no tile.
                if (instrument == null)
                    continue;

                Tile tile;
                // A reused tile is appended to _order directly rather than through AddControl, so
                // its event handlers are not hooked twice.
                if (oldTiles.TryGetValue(instrument, out tile))
                {
                    oldTiles.Remove(instrument);
                    _order.Add(tile);
                }
                else
                {
                    // CreateTile adds the new tile to the panel and to _order through AddControl.
                    tile = CreateTile(instrument);
                }
                _tiles[instrument] = tile;
                // Selection and highlight are copied from the row on every rebuild, for new and
                // reused tiles alike.
                tile.Selected = rowItem.IsSelected;
                tile.IsHighlighted = rowItem.IsHighlighted;
            }
            EndGroup(openGroup);

            // Tiles left over belong to instruments no longer listed; they are removed and
            // disposed.
            foreach (Tile tile in oldTiles.Values)
            {
                _panel.Controls.Remove(tile);
                tile.Dispose();
            }
            _panel.ResumeLayout(false);
            LayoutBoard();
        }

        private void EndGroup(IGridGroupItem group)
        {
            if (group != null)
            {
                AddControl(new EndGroupHeader(group, this, _headerStyles));
            }
        }

        private void AddControl(Control control)
        {
            // Child controls receive drag events themselves, so each one needs the drop handlers
            // as well as the panel's context menu.
            control.ContextMenuStrip = ContextMenuProvider;
            control.AllowDrop = true;
            HookDrop(control);
            _panel.Controls.Add(control);
            _order.Add(control);
        }

        /// <summary>
        /// Forex spot and forwards get the forex tile with large pips and the value date; other
        /// instruments the plain tile.
        /// </summary>
        private Tile CreateTile(PriceListInstrument instrument)
        {
            IClientInformation clientInformation = PricesModule.ServiceProvider.GetService<IClientInformation>();
            InstrumentTypes type = instrument.InstrumentData.Type;
            // FX spot and FX forward instruments get TileForexBase; every other type gets the
            // plain Tile.
            Tile tile = type == InstrumentTypes.FxSpot || type == InstrumentTypes.FxForward
                ? new TileForexBase(_shell, true, true, true, clientInformation, _host)
                : new Tile(_shell, true, true, true, clientInformation, _host);

            tile.Instrument = instrument;
            tile.TradingSafetySettings = _shell.Settings.TradingSafetySettings;
            tile.IsTradingEnabled = PricesModule.IsTradingEnabled && !PricesModule.IsDisconnected;
            tile.ToolTipProvider = TooltipProvider;
            ApplySettings(tile);
            // The tile is activated and given its first prices before it is hooked up and placed
            // on the board.
            tile.Activate();
            tile.PriceUpdate();

            // The ask button buys and the bid button sells.
            tile.AskPriceButtonClicked += (sender, e) => TradeFromTile((Tile)sender, BuySellType.Buy, MarketSide.Ask);
            tile.BidPriceButtonClicked += (sender, e) => TradeFromTile((Tile)sender, BuySellType.Sell, MarketSide.Bid);
            tile.CloseButtonClicked += (sender, e) => PricesModule.RemoveInstruments(new List<PriceListInstrument> { ((Tile)sender).Instrument });
            tile.AmountChanged += (sender, e) => _host.OnCurrentAmountChanged(((Tile)sender).Instrument);
            tile.MaxSlippageSetupChanged += (sender, e) => _host.OnCurrentMaxSlippageSetupChanged(((Tile)sender).Instrument);
            tile.Action += (sender, e) => PricesModule.HandleClick(PriceListGridColumn.InstrumentAlert, ((Tile)sender).Instrument);
            tile.InstrumentChanged += Tile_InstrumentChanged;
            tile.Enter += Tile_Enter;
            tile.KeyDown += Board_KeyDown;
            // Any change in a tile's size reflows the whole board.
            tile.SizeChanged += (sender, e) => LayoutBoard();
            tile.QueryContinueDrag += (sender, e) => _dragInProgress = e.Action == DragAction.Continue;
            // Added last, after its handlers, and appended to _order, so it follows the header or
            // tile before it.
            AddControl(tile);
            return tile;
        }

        private void ApplySettings(Tile tile)
        {
            if (_settings != null)
            {
                tile.ShowNetPosition = _settings.ShowNetPosition;
                tile.ShowHighLowPrices = _settings.ShowHighLow;
                tile.ShowForwardDate = _settings.ShowForwardDate;
                tile.ShowForwardSpotInfo = _settings.ShowSpotPrice;
                tile.ShowForwardSwapInfo = _settings.ShowSwapPrice;
            }
        }

        /// <summary>
        /// Tiles flow left to right and wrap at the panel's width; a header starts a new line and
        /// spans the width.
        /// </summary>
        private void LayoutBoard()
        {
            // AutoScrollPosition is negative when the panel is scrolled, so adding it keeps the
            // positions in scrolled content coordinates.
            Point origin = _panel.AutoScrollPosition;
            // Guards against a zero width before the panel is sized.
            int width = Math.Max(_panel.ClientSize.Width, 1);
            int x = TileSpacing, y = TileSpacing, rowHeight = 0;
            foreach (Control control in _order)
            {
                if (control is BoardGroupHeader)
                {
                    // If the current row holds tiles, the header starts below that row. Example:
                    // with rowHeight 60 the header moves down 64.
                    y += x > TileSpacing ? rowHeight + TileSpacing : 0;
                    // A header spans the full width from the panel's left edge, without the tile
                    // margin.
                    control.SetBounds(origin.X, origin.Y + y, width, control.Height);
                    y += control.Height + TileSpacing;
                    x = TileSpacing;
                    rowHeight = 0;
                    continue;
                }

                // A row wraps only when it already holds a tile, so a tile wider than the panel
                // still gets a row to itself. Example: width 300 and tiles 140 wide: the first
                // goes at x=4, the second at 148 (148+140=288), and the third wraps because
                // 292+140>300.
                if (x > TileSpacing && x + control.Width > width)
                {
                    x = TileSpacing;
                    y += rowHeight + TileSpacing;
                    rowHeight = 0;
                }
                control.Location = new Point(origin.X + x, origin.Y + y);
                x += control.Width + TileSpacing;
                // The row height is the tallest tile in the row, so mixed heights do not overlap
                // the next row.
                rowHeight = Math.Max(rowHeight, control.Height);
            }
        }

        private void UpdateSelection()
        {
            foreach (KeyValuePair<PriceListInstrument, Tile> pair in _tiles)
            {
                // A tile whose instrument has no row item is shown as unselected.
                IGridRowItem rowItem = _host.ViewModel.FindRowItemForModelItem(pair.Key);
                pair.Value.Selected = rowItem != null && rowItem.IsSelected;
            }
        }

        #endregion

        #region Trading

        /// <summary>
        /// A click on a price trades at once where the instrument can, else places the quick
        /// trade's order, else opens a trade ticket beside the tile.
        /// </summary>
        private void TradeFromTile(Tile tile, BuySellType buySell, MarketSide marketSide)
        {
            PriceListInstrument instrument = tile.Instrument;
            // Selects the clicked tile's instrument without moving focus before any trading call.
            SelectAndFocusInstruments(new List<PriceListInstrument> { instrument }, false);
            // Tries a direct trade first, then an order for the current quick trade, then a trade
            // ticket; if none is allowed, the click does nothing.
            if (instrument.CanDirectTrade(marketSide))
            {
                PricesModule.Trade(instrument, buySell);
            }
            else if (instrument.CanAdvancedOrderTrade(instrument.CurrentQuickTrade(buySell)))
            {
                PricesModule.RequestPlaceOrder(instrument, buySell);
            }
            else if (instrument.CanLaunchTradeTicket(marketSide))
            {
                // The ticket is placed from the tile's location.
                PricesModule.LaunchTradeTicket(instrument, buySell, ModuleLaunchHelper.LocationOf(tile));
            }
        }

        /// <summary>
        /// A new value date on a forex tile replaces the instrument in the list; one the module
        /// does not take is cancelled, which puts the tile's previous instrument back.
        /// </summary>
        private void Tile_InstrumentChanged(object sender, EventArgs e)
        {
            var tile = (Tile)sender;
            // Only CancelEventArgs can refuse the change; other event args just return.
            var cancel = e as System.ComponentModel.CancelEventArgs;
            if (!PricesModule.IsValidToAdd(tile.Instrument.InstrumentData))
            {
                if (cancel != null) cancel.Cancel = true;
                return;
            }

            PriceListInstrument previous = tile.PreviousInstrument;
            // Re-keying before the replace lets the next rebuild find this tile under the new
            // instrument and keep it.
            _tiles.Remove(previous);
            _tiles[tile.Instrument] = tile;
            // The current instrument group is dissolved before the list changes, in the same order
            // as a drop.
            PricesModule.DissolveCurrentInstrumentGroup();
            PricesModule.ReplaceInstrument(previous, tile.Instrument);
        }

        #endregion

        #region Selection and keys

        private void Tile_Enter(object sender, EventArgs e)
        {
            var tile = (Tile)sender;
            // Entering an unselected tile makes it the only selection; an already selected tile
            // keeps a multi-selection intact.
            if (!tile.Selected)
            {
                _host.SetSelectedInstrument(tile.Instrument);
                UpdateSelection();
            }
            // The host is told about the current instrument on every enter, selected or not.
            _host.OnCurrentInstrumentChanged();
        }

        /// <summary>
        /// Insert adds instruments, Delete removes the selected ones, Ctrl+C/X/V copy, cut and
        /// paste, and the arrow keys move to the previous or next tile.
        /// </summary>
        private void Board_KeyDown(object sender, KeyEventArgs e)
        {
            // The selection is read once, so Ctrl+X removes the same instruments it copied.
            IList<PriceListInstrument> selected = _host.GetSelectedInstruments();
            // Insert and Delete with Ctrl match none of the branches and fall through to the
            // unhandled return.
            if (e.KeyCode == Keys.Insert && !e.Control)
            {
                PricesModule.AddNewInstruments();
            }
            else if (e.KeyCode == Keys.Delete && !e.Control)
            {
                PricesModule.RemoveInstruments(selected);
            }
            else if (e.Control && e.KeyCode == Keys.C)
            {
                PricesModule.CopySelectionToClipboard();
            }
            else if (e.Control && e.KeyCode == Keys.X)
            {
                PricesModule.CopySelectionToClipboard();
                PricesModule.RemoveInstruments(selected);
            }
            else if (e.Control && e.KeyCode == Keys.V)
            {
                PricesModule.PasteInstrumentsFromClipboard();
            }
            else if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Up || e.KeyCode == Keys.Right || e.KeyCode == Keys.Down)
            {
                // Moves through tiles only, skipping headers; Up acts like Left and Down like
                // Right, not by row. With no current tile IndexOf gives -1, so Right or Down go to
                // the first tile and Left or Up do nothing.
                List<Tile> tiles = _order.OfType<Tile>().ToList();
                int index = tiles.IndexOf(GetTileForInstrument(CurrentInstrument)) + (e.KeyCode == Keys.Left || e.KeyCode == Keys.Up ? -1 : 1);
                if (index >= 0 && index < tiles.Count)
                {
                    SelectAndFocusInstruments(new List<PriceListInstrument> { tiles[index].Instrument });
                }
            }
            else
            {
                return;
            }
            // Reached only by the handled keys; every other key returns with Handled still false.
            e.Handled = true;
        }

        #endregion

        #region Drag and drop

        private void HookDrop(Control control)
        {
            control.DragOver += Board_DragOver;
            // Leaving a control clears every drop guide.
            control.DragLeave += (sender, e) => ShowGuide(null, false);
            control.DragDrop += Board_DragDrop;
        }

        /// <summary>
        /// The tile of this board that is being dragged, if any.
        /// </summary>
        private Tile GetDraggedTile(IDataObject data)
        {
            // Every format of the drag data is checked for a Tile that belongs to this board; a
            // tile from another board is treated as external instruments.
            return data.GetFormats().Select(format => data.GetData(format) as Tile).FirstOrDefault(tile => tile != null && _tiles.ContainsValue(tile));
        }

        /// <summary>
        /// The control under the pointer and whether the drop goes after it (right half of a
        /// tile, lower half of a header).
        /// </summary>
        private Control GetDropTarget(int screenX, int screenY, out bool after)
        {
            // Drag coordinates are in screen space, while child Bounds are in panel client space.
            Point point = _panel.PointToClient(new Point(screenX, screenY));
            // The first control whose bounds contain the point, or null in the gaps between
            // controls.
            Control target = _order.FirstOrDefault(control => control.Bounds.Contains(point));
            // Example: a tile with Left 100 and Width 140 puts a drop at X 171 after it, and one
            // at X 170 before it.
            after = target != null && (target is Tile ? point.X > target.Left + target.Width / 2 : point.Y > target.Top + target.Height / 2);
            return target;
        }

        private void ShowGuide(Control target, bool after)
        {
            foreach (Control control in _order)
            {
                var tile = control as Tile;
                var header = control as BoardGroupHeader;
                if (tile != null)
                {
                    // Only the target shows a guide and every other control is cleared, so a null
                    // target clears them all.
                    tile.ShowGuideLeft = control == target && !after;
                    tile.ShowGuideRight = control == target && after;
                }
                else if (header != null)
                {
                    header.ShowGuideTop = control == target && !after;
                    header.ShowGuideBottom = control == target && after;
                }
            }
        }

        /// <summary>
        /// A tile of this board is moved; instruments from elsewhere are copied in when the module
        /// takes any of them.
        /// </summary>
        private void Board_DragOver(object sender, DragEventArgs e)
        {
            bool after;
            if (GetDraggedTile(e.Data) != null)
            {
                Control target = GetDropTarget(e.X, e.Y, out after);
                ShowGuide(target, after);
                // A move is offered only over a tile or header, never over a gap.
                e.Effect = target != null ? DragDropEffects.Move : DragDropEffects.None;
                return;
            }

            InstrumentDataList instruments;
            UIHelper.GetInstrumentsFromDataObject(e.Data, _host.DragDropInstrumentTypes, InstrumentOptions.None, out instruments);
            // Copy is offered when at least one dropped instrument is accepted by the module.
            e.Effect = instruments.Any(PricesModule.IsValidToAdd) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void Board_DragDrop(object sender, DragEventArgs e)
        {
            ShowGuide(null, false);
            _dragInProgress = false;
            Tile dragged = GetDraggedTile(e.Data);
            if (dragged == null)
            {
                // External data adds instruments through the module and then selects them; an
                // empty result changes nothing.
                SelectAndFocusInstruments(PricesModule.AddInstrumentsFromDataObject(e.Data));
                return;
            }

            bool after;
            Control target = GetDropTarget(e.X, e.Y, out after);
            // A header target stands for its group item, and a null target gives a null item
            // through ?., which ends the drop below.
            IGridItem targetItem = target is Tile ? _host.ViewModel.FindRowItemForModelItem(((Tile)target).Instrument) : (IGridItem)((BoardGroupHeader)target)?.GroupItem;
            IGridRowItem draggedItem = _host.ViewModel.FindRowItemForModelItem(dragged.Instrument);
            // Dropping a tile on itself, or on something without a row, does nothing.
            if (targetItem == null || draggedItem == null || target == dragged)
                return;

            PricesModule.DissolveCurrentInstrumentGroup();
            if (after)
            {
                // The move uses display-list indexes in the view model. The tiles are not moved
                // here; the new order reaches the board only through the view model's change
                // events.
                _host.ViewModel.MoveItemToAfter(draggedItem.DisplayListIndex, targetItem.DisplayListIndex);
            }
            else
            {
                _host.ViewModel.MoveItemToBefore(draggedItem.DisplayListIndex, targetItem.DisplayListIndex);
            }
            _host.OnPersistenceStateChanged();
        }

        #endregion

        #region View model events

        private void ViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
        {
            // Property changes never touch the board.
            if (e.ChangeType == ViewModelChangeType.PropertyChanged)
                return;

            // Every change type other than ItemUpdated and PropertyChanged rebuilds the whole
            // board.
            if (e.ChangeType != ViewModelChangeType.ItemUpdated)
            {
                BuildBoard();
                return;
            }

            // Updates that only move the highlighted instrument, or that carry no rows, are
            // ignored.
            if (e.PropertyName == ViewModelDisplayHost.PropertyNameHighlightInstrument || e.ViewModelRows == null)
                return;

            foreach (IGridRowItem rowItem in e.ViewModelRows)
            {
                // Rows without a tile on the board are skipped.
                Tile tile = GetTileForInstrument(rowItem.WrappedObject as PriceListInstrument);
                if (tile != null)
                {
                    tile.IsHighlighted = rowItem.IsHighlighted;
                    tile.PriceUpdate();
                    tile.InformationUpdate();
                }
            }
        }

        private void ViewModel_SelectionChanged(object sender, EventArgs e)
        {
            UpdateSelection();
        }

        /// <summary>
        /// Drives the tiles' quick-trade confirmation window.
        /// </summary>
        private void Shell_TimerFlash(object sender, TimerFlashEventArgs e)
        {
            foreach (Tile tile in _tiles.Values)
            {
                tile.TimerPulse();
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // _shell is null when Initialise never ran, and then there is no TimerFlash handler to
            // remove.
            if (disposing && _shell != null)
            {
                _shell.TimerFlash -= Shell_TimerFlash;
            }
            base.Dispose(disposing);
        }
    }
}
