/*
 * Shows the underlying instruments of an option chain in a grid and defines the model item behind
 * each row. The constructor builds the columns, but highlighting, clipboard, drag and resize
 * behaviour only work once SetViewModel has supplied the view model. The control sets its own
 * height to fit one to three rows plus the header and any horizontal scrollbar. It recomputes that
 * height when its size changes, when a column width changes and when rows are inserted. The model
 * item keys rows by symbol and passes price feed updates to its InstrumentPrice.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using System.Linq;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.Model;
using Dalneza.FrontEnd.ClientStation.PriceManager;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain
{
    public class OptionChainUnderlyingGridView : GridViewUserControl
    {
        /// <summary>
        /// Null until SetViewModel runs; ResizeGrid checks for this because SizeChanged is hooked
        /// up in the constructor.
        /// </summary>
        private OptionChainViewModel _viewModel;
        /// <summary>
        /// Created in SetViewModel, so HighlightDuration and HighlightFade must not be used before
        /// that call.
        /// </summary>
        private GridViewItemHighlighter _highlighter;
        /// <summary>
        /// Open interest, expiry date and notice date columns, which start hidden and are shown or
        /// hidden together.
        /// </summary>
        private GridViewColumn[] _futuresSpecificColumns;

        public OptionChainUnderlyingGridView()
        {
            CreateColumns();
            // Any SizeChanged raised before SetViewModel reaches ResizeGrid and returns at once.
            SizeChanged += (s, e) => ResizeGrid();
        }

        public void SetViewModel(OptionChainViewModel viewModel)
        {
            // Bind view properties to the view model
            _viewModel = viewModel;
            viewModel.PropertyChanged += OptionChainViewModel_PropertyChanged;
            GridView.ViewModel = viewModel.UnderlyingGridViewModel;
            // GridView.ViewModel has just been set, so this subscribes to the underlying grid view
            // model's change events.
            GridView.ViewModel.ViewModelChanged += ViewModel_ViewModelChanged;
            GridView.ColumnHeaderContextMenuNeeded += GridView_ColumnHeaderContextMenuNeeded;

            // Drag/drop properties
            GridView.AllowDrop = true;
            // Rows cannot be reordered by dragging; a drag only carries data, and RowDragged
            // supplies that data.
            GridView.AllowUserToOrderRows = false;

            // Monitor column autoresize property for grid resizing
            GridView.ColumnWidthChanged += GridView_ColumnWidthChanged;
            GridView.RowDragged += GridView_RowDragged;
            GridView.ClipboardDataConstructed += GridView_ClipboardDataConstructed;

            // Highlighting configuration
            _highlighter = new GridViewItemHighlighter(GridView)
            {
                HighlightColumnName = OptionChainUnderlyingGridColumn.Instrument.ToString()
            };

            // First real sizing, because earlier ResizeGrid calls returned early while _viewModel
            // was null.
            ResizeGrid();
        }

        /// <summary>
        /// Only a new OptionRootList matters: columns are auto-sized again and the futures columns
        /// are re-evaluated against SelectedOptionRoot.
        /// </summary>
        private void OptionChainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // On new option chain view model --> update visiblity of exotic columns
            if (e.PropertyName == nameof(OptionChainViewModel.OptionRootList))
            {
                AutoSizeAllColumns();
                UpdateColumnVisibility();
            }
        }

        private void UpdateColumnVisibility()
        {
            // A null selected root hides the futures columns; any base type that includes the
            // Future flag shows them.
            var isFuturesSelected = _viewModel.SelectedOptionRoot != null && _viewModel.SelectedOptionRoot.BaseInstrumentType.HasFlag(InstrumentTypes.Future);
            foreach (var column in _futuresSpecificColumns)
                column.Visible = isFuturesSelected;
        }

        /// <summary>
        /// SetDataToClipboard fills the clipboard object first, and the array of persist data from
        /// the selected underlying instruments is then set on top of it.
        /// </summary>
        private void GridView_ClipboardDataConstructed(object sender, ClipboardDataConstructedArgs e)
        {
            // Set data to clipboard
            SetDataToClipboard(e.ClipboardData);

            // Format the data the way we want
            var data = _viewModel.SelectedUnderlyingInstruments.Select(i => i.GetPersistData());
            // ToList().ToArray() evaluates the query at once, so the selection at copy time is
            // stored rather than a deferred query.
            e.ClipboardData.SetData(data.ToList().ToArray());
        }

        private void GridView_RowDragged(object sender, RowDraggedEventArgs e)
        {
            // The drag payload is the same selection that the grid would put on the clipboard.
            e.DragData = GridView.GetSelectedItemsForClipboard();
        }

        private void GridView_ColumnHeaderContextMenuNeeded(object sender, ContextMenuEventArgs e)
        {
            // Cancelling and marking the event handled stops any context menu from opening on
            // column headers.
            e.Cancel = true;
            e.Handled = true;
        }

        public ItemHighlightDuration HighlightDuration
        {
            get { return _highlighter.HighlightDuration; }
            set { _highlighter.HighlightDuration = value; }
        }

        public bool HighlightFade
        {
            get { return _highlighter.FadeHighlight; }
            set { _highlighter.FadeHighlight = value; }
        }

        /// <summary>
        /// Every row named in the change is highlighted by its ItemKey, whatever the change type;
        /// only row insertions also resize and scroll.
        /// </summary>
        private void ViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
        {
            if (e.ViewModelRows != null)
            {
                foreach (var item in e.ViewModelRows)
                    _highlighter.HighlightItem(item.ItemKey);
            }

            if (e.ChangeType == ViewModelChangeType.RowsInserted)
            {
                ResizeGrid();
                ScrollSelectedRowIntoView();
            }
        }

        private void ScrollSelectedRowIntoView()
        {
            // The first selected row in display-list order becomes the top visible row; if no row
            // is selected, the scroll position is left as it was.
            var selected = _viewModel.UnderlyingGridViewModel.DisplayList.Cast<IGridRowItem>().FirstOrDefault(row => row.IsSelected);
            if (selected != null)
                GridView.FirstDisplayedScrollingRowIndex = selected.DisplayListIndex;
        }

        private void GridView_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {
            ResizeGrid();
        }

        private void ResizeGrid()
        {
            // Resize to n rows
            if (_viewModel == null)
                return;

            var rowCount = _viewModel.UnderlyingGridViewModel.DisplayList.Count;
            // Clamps the count to between 1 and 3, so 0 rows give 1, 2 give 2 and 5 give 3.
            rowCount = Math.Max(1, Math.Min(3, rowCount));

            // Example: with a row height of 20, a header height of 24, two rows and a visible
            // scrollbar 17 high, Height = 20*2 + 24 + 17 + 2 = 83.
            var rowHeight = GridView.DefaultCellStyle.RowHeight;
            var headerHeight = GridView.ColumnHeadersDefaultCellStyle.RowHeight;
            var isScrollbarVisible = GridView.HorizontalScrollBar.Enabled ||
            (!GridView.HorizontalScrollBar.Enabled && GridView.HorizontalScrollBar.Maximum != 1); // problem if scrollbar state = disabled and scroll max = 1
                                                                                                  // Once the grid size becomes sufficiently small, the bar becomes disabled but the max
                                                                                                  // value stays at 1.
            var scrollBarHeight = isScrollbarVisible ? GridView.HorizontalScrollBar.Height : 0;

            // Heights are all the same...
            Height = rowHeight * rowCount + headerHeight + scrollBarHeight + 2;
        }

        /// <summary>
        /// Columns are added in display order; the three futures columns are added hidden and
        /// collected for UpdateColumnVisibility.
        /// </summary>
        private void CreateColumns()
        {
            GridView.Columns.Add(GridViewDomainObjectConfig.InstrumentTypeIcon.CreateColumn(OptionChainUnderlyingGridColumn.MarketIcon));
            GridView.Columns.Add(GridViewDomainObjectConfig.Instrument.CreateColumn(OptionChainUnderlyingGridColumn.Instrument));
            GridView.Columns.Add(GridViewDomainObjectConfig.PriceLastTraded.CreateColumn(OptionChainUnderlyingGridColumn.LastTraded));
            GridView.Columns.Add(GridViewDomainObjectConfig.PriceNetChange.CreateColumn(OptionChainUnderlyingGridColumn.NetChange));
            GridView.Columns.Add(GridViewDomainObjectConfig.PricePercentChange.CreateColumn(OptionChainUnderlyingGridColumn.PercentChanged));
            GridView.Columns.Add(GridViewDomainObjectConfig.PriceBid.CreateColumn(OptionChainUnderlyingGridColumn.Bid));
            GridView.Columns.Add(GridViewDomainObjectConfig.PriceAsk.CreateColumn(OptionChainUnderlyingGridColumn.Ask));
            GridView.Columns.Add(GridViewDomainObjectConfig.Volume.CreateColumn(OptionChainUnderlyingGridColumn.Volume));
            var openInterestColumn = GridViewDomainObjectConfig.OpenInterest.CreateColumn(OptionChainUnderlyingGridColumn.OpenInterest);
            openInterestColumn.Visible = false;
            GridView.Columns.Add(openInterestColumn);
            GridView.Columns.Add(GridViewDomainObjectConfig.PriceOpen.CreateColumn(OptionChainUnderlyingGridColumn.Open));
            GridView.Columns.Add(GridViewDomainObjectConfig.PriceHigh.CreateColumn(OptionChainUnderlyingGridColumn.High));
            GridView.Columns.Add(GridViewDomainObjectConfig.PriceLow.CreateColumn(OptionChainUnderlyingGridColumn.Low));

            var expiryDateColumn = GridViewDomainObjectConfig.ExpiryDate.CreateColumn(OptionChainUnderlyingGridColumn.ExpiryDate);
            expiryDateColumn.Visible = false;
            GridView.Columns.Add(expiryDateColumn);

            var noticeDateColumn = GridViewDomainObjectConfig.NoticeDate.CreateColumn(OptionChainUnderlyingGridColumn.NoticeDate);
            noticeDateColumn.Visible = false;
            GridView.Columns.Add(noticeDateColumn);

            _futuresSpecificColumns = new[] { openInterestColumn, expiryDateColumn, noticeDateColumn };

            AutoSizeAllColumns();
        }

        /// <summary>
        /// Each column is marked auto-sized and resized at once; this runs after column creation
        /// and again for each new option root list.
        /// </summary>
        private void AutoSizeAllColumns()
        {
            foreach (var column in GridView.Columns)
            {
                column.IsAutoSized = true;
                GridView.ResizeColumn(column);
            }
        }

        /// <summary>
        /// The market icon column is left out of exported views.
        /// </summary>
        public override void CustomiseExportView(ExportView view)
        {
            view.SetColumnVisibility(OptionChainUnderlyingGridColumn.MarketIcon.ToString(), false);
        }
    }

    /// <summary>
    /// Grid row for one underlying instrument, which also acts as the target for its price
    /// subscription.
    /// </summary>
    public class OptionChainUnderlyingModelItem : InstrumentModelItemBase, IPriceSubscriptionModelItem
    {
        private readonly string _key;
        /// <summary>
        /// -1 until a subscription id is assigned through SubscriptionId.
        /// </summary>
        private int _subscriptionId = -1;

        public OptionChainUnderlyingModelItem(InstrumentData data, Account account) : base(data)
        {
            // The symbol becomes the row key returned by Key.
            _key = data.Symbol;
            // With a null account, AccountID stays null.
            if (account != null)
                AccountID = account.AccountId;
        }

        public bool GroupHasBeenExpanded { get; set; }

        public string Key
        {
            get { return _key; }
        }

        public InstrumentCategory InstrumentCategory
        {
            get { return this.InstrumentData.InstrumentCategory; }
        }

        /// <summary>
        /// Uses the last price when there is one and it is not NaN, otherwise LastClose when it is
        /// not NaN, otherwise NaN. For example, a NaN last price with a close of 98.2 gives 98.2.
        /// </summary>
        public double LastValue
        {
            get
            {
                if (InstrumentPrice != null && InstrumentPrice.LastPrice != null)
                {
                    var val = InstrumentPrice.LastPrice.Value;
                    if (!double.IsNaN(val))
                        return val;
                }

                //else use the close price
                if (InstrumentPrice != null && !double.IsNaN(InstrumentPrice.LastClose))
                    return InstrumentPrice.LastClose;

                return Double.NaN;
            }
        }

        /// <summary>
        /// Gives the instrument text followed by the formatted last value in brackets, such as "XYZ
        /// (101.5)". If the formatter returns null or an empty string, only the instrument text is
        /// returned.
        /// </summary>
        public string GetHeadingText(IGridItemPropertyFormatter priceFormatter)
        {
            var instrumentName = GetUnderlyingInstrumentText();
            var priceText = (string)priceFormatter.FormatValue(LastValue, this);

            return instrumentName + (string.IsNullOrEmpty(priceText) ? "" : " (" + priceText + ")");
        }

        public string GetUnderlyingInstrumentText()
        {
            // Only the instrument data is passed in; the other two arguments are null, and the
            // display text comes from SmartDisplayText.
            var instrumentColumnInfo = new InstrumentColumnInfo(InstrumentData, null, null);
            return instrumentColumnInfo.SmartDisplayText;
        }

        #region IPriceSubscriptionModelItem

            public string AccountID { get; set; }

            public int SubscriptionId
            {
                get { return _subscriptionId; }
                set { _subscriptionId = value; }
            }

            /// <summary>
            /// Always 0, and ClosePositionId below is also always 0: this row stands for an
            /// instrument price, not a position.
            /// </summary>
            public double Amount
            {
                get { return 0; }
            }

            public int ClosePositionId
            {
                get { return 0; }
            }

            public void UpdatePrice(List<FeedData> data)
            {
                // Passes the feed data on to the price object, which updates the values that
                // LastValue and the price columns read.
                InstrumentPrice.Update(data);
            }

            public void ClearCurrentPrice()
            {
                // Clears both the stored prices and the price movements, so the row shows no stale
                // price.
                InstrumentPrice.ClearPrices();
                InstrumentPrice.ClearPriceMovements();
            }

            public bool CurrentPriceReceived
            {
                // False while there is no price object, so a missing InstrumentPrice counts as no
                // price received.
                get { return InstrumentPrice != null && InstrumentPrice.CurrentPriceReceived; }
            }

            public void SubscriptionRejected(RejectReason reason)
            {
                // A rejection passes null to UpdatePrice, and the reject reason is not used.
                UpdatePrice(null);
            }

        #endregion
    }
}
