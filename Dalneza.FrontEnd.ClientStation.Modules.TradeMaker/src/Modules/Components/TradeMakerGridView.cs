/*
 * Shows trade ideas in a generic grid. The constructor binds an object view model keyed by id,
 * adds the columns and a descending sort on update time, then hooks the selection, double-click
 * and styling events. Callers push ideas through ShowIdeas, which pairs each idea with its
 * instrument, and may then call SelectFirstItem; flags set around those two calls shape what the
 * selection handler reports. SelectedIndexChanged fires only when the selected id differs from the
 * last one reported, and a double-click on a row raises ItemDoubleClicked with that row's item. A
 * bold font for unread rows is built on first need and dropped when the font changes or the
 * control is disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// Grid of trade ideas, one row per idea keyed by its id, newest update first. Unread ideas
    /// are shown in bold.
    /// </summary>
    public class TradeMakerGridView : GridViewUserControl
    {
        private readonly ObjectViewModel<TradeMakerModelItem> _gridViewModel;
        private readonly IInstrumentHandler _instrumentHandler;
        private Font _boldFont;

        /// <summary>
        /// Set while the grid moves the selection itself, so the selection event asks to delay
        /// marking the idea as read.
        /// </summary>
        private bool _selectingFirstItem;

        /// <summary>
        /// The id of the idea last reported selected. While ideas are shown anew the grid clears
        /// and restores its selection: that reports nothing, so the idea is not marked as read again.
        /// </summary>
        private int _selectedId;
        /// <summary>
        /// True only while ShowIdeas replaces the data source, so any selection events raised
        /// during the swap are ignored.
        /// </summary>
        private bool _showingIdeas;

        public TradeMakerGridView(IInstrumentHandler instrumentHandler)
        {
            _instrumentHandler = instrumentHandler;
            // The row key is the Id column's name, which is the same id the selection handler
            // compares with _selectedId.
            _gridViewModel = new ObjectViewModel<TradeMakerModelItem>(new PropertyDescriptorAccessor<TradeMakerModelItem>())
            {
                RowKeyPropertyName = TradeMakerGridColumn.Id.ToString()
            };
            GridView.ViewModel = _gridViewModel;

            CreateColumns();
            // With UpdateTime descending, an idea updated at 10:05 sorts above one updated at
            // 09:40, so FirstItem and SelectFirstItem pick the most recently updated idea shown.
            _gridViewModel.ApplySorts(new GridSortDescriptions
            {
                new GridSortDescription(TradeMakerGridColumn.UpdateTime.ToString(), SortOrder.Descending)
            });

            _gridViewModel.SelectionChanged += GridViewModel_SelectionChanged;
            GridView.CellDoubleClick += GridView_CellDoubleClick;
            GridView.CellStyling += GridView_CellStyling;
        }

        public event EventHandler<TradeMakerEventArgs> ItemDoubleClicked;

        public event EventHandler<TradeIdeaSelectedEventArgs> SelectedIndexChanged;

        /// <summary>
        /// The idea of the current row; null when no row or a group header is current.
        /// </summary>
        public TradeMakerModelItem SelectedItem
        {
            get { return _gridViewModel.SelectedModelObjects.OfType<TradeMakerModelItem>().FirstOrDefault(); }
        }

        /// <summary>
        /// The idea of the first row shown; null when the grid is empty.
        /// </summary>
        public TradeMakerModelItem FirstItem
        {
            get
            {
                // OfType skips entries that are not rows, such as group headers, so the first data
                // row is found even when a header comes first.
                var first = _gridViewModel.DisplayList.OfType<IGridRowItem>().FirstOrDefault();
                return first != null ? (TradeMakerModelItem)first.WrappedObject : null;
            }
        }

        /// <summary>
        /// Shows the given ideas in place of the ones shown before.
        /// </summary>
        public void ShowIdeas(IEnumerable<TradeIdea> ideas)
        {
            _showingIdeas = true;
            try
            {
                // ToList builds every item before the grid sees any of them, so the whole set is
                // swapped in a single SetDatasource call.
                _gridViewModel.SetDatasource(ideas.Select(idea => new TradeMakerModelItem(idea, _instrumentHandler.GetInstrument(idea.Instrument))).ToList());
            }
            finally
            {
                // Clearing the flag in finally keeps it from staying set if building the items
                // throws; otherwise every later selection would be ignored.
                _showingIdeas = false;
            }
        }

        public void SelectFirstItem()
        {
            var first = _gridViewModel.DisplayList.OfType<IGridRowItem>().FirstOrDefault();
            // On an empty grid nothing is focused and no selection event follows.
            if (first != null)
            {
                _selectingFirstItem = true;
                try
                {
                    // The flag reaches listeners only if the selection event is raised inside
                    // SetFocusAt; finally clears it even if focusing throws.
                    GridView.SetFocusAt(first);
                }
                finally
                {
                    _selectingFirstItem = false;
                }
            }
        }

        public void CopySelectedToClipboard()
        {
            GridView.CopySelectedItemsToClipboard();
        }

        public GridViewState GetGridState()
        {
            return GridView.GetState();
        }

        public void SetGridState(GridViewState state)
        {
            GridView.SetState(state);
        }

        public override void ShowColumnAndGroupSelector(string settingsTabPage)
        {
            // The dialog is modal and owned by this control; the tab page argument does not affect
            // it.
            GridView.GetColumnAndGroupSelector().ShowDialog(this);
        }

        protected override void OnCurrentFontChanged()
        {
            base.OnCurrentFontChanged();
            // The cached bold font was built from the old CurrentFont, so it is disposed and
            // nulled here; the next unread cell to be styled then builds a new one from the
            // current font.
            if (_boldFont != null)
            {
                _boldFont.Dispose();
                _boldFont = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _boldFont != null)
            {
                _boldFont.Dispose();
                _boldFont = null;
            }
            base.Dispose(disposing);
        }

        private void CreateColumns()
        {
            GridView.Columns.Add(GridViewDomainObjectConfig.InstrumentTypeIcon.CreateColumn(TradeMakerGridColumn.InstrumentTypeIcon));
            var marketColumn = GridViewDomainObjectConfig.Market.CreateColumn(TradeMakerGridColumn.Market);
            // The market column is added but starts hidden.
            marketColumn.Visible = false;
            GridView.Columns.Add(marketColumn);
            GridView.Columns.Add(GridViewDomainObjectConfig.Instrument.CreateColumn(TradeMakerGridColumn.Instrument));
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.ColumnHeaderStrategyType, TradeMakerGridColumn.Type));
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.ColumnHeaderStrategyDecription, TradeMakerGridColumn.Description));
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.ColumnHeaderCreateDate, TradeMakerGridColumn.CreateTime, ColumnSetting.RightAligned,
                new DynamicDateFormatter(_gridViewModel, TradeMakerGridColumn.CreateTime.ToString()), new DateTimeTooltipFormatter(DateTimeFormatType.DateAndTime, DateTimeToolTipType.Default)));
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.ColumnHeaderUpdateTime, TradeMakerGridColumn.UpdateTime, ColumnSetting.RightAligned,
                new DynamicDateFormatter(_gridViewModel, TradeMakerGridColumn.UpdateTime.ToString()), new DateTimeTooltipFormatter(DateTimeFormatType.DateAndTime, DateTimeToolTipType.Default)));
            // An open idea reads "Open"; a closed one its closing reason, e.g. "Closed - Expired".
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.ColumnHeaderState, TradeMakerGridColumn.State, ColumnSetting.None,
                new DelegateFormatter<TradeIdeaState, TradeMakerModelItem>((state, item) => state == TradeIdeaState.Open ?
                    Strings.StrategyOpen : TradeMaker.GetClosedTypeString((TradeMaker.RecommendationClosedType)item.Idea.ClosedType))));
        }

        private void GridViewModel_SelectionChanged(object sender, EventArgs e)
        {
            TradeMakerModelItem item = SelectedItem;
            // No selection maps to id 0: clearing the selection after idea 7 reports once (7 to
            // 0), and a second clear (0 to 0) reports nothing.
            int id = item != null ? item.Id : 0;
            // While ShowIdeas runs, _selectedId is left untouched, so when the grid restores the
            // same idea the ids match and no event is raised.
            if (!_showingIdeas && id != _selectedId)
            {
                _selectedId = id;
                // The args carry _selectingFirstItem, which is true when SelectFirstItem moved the
                // focus and false otherwise.
                SelectedIndexChanged.SafeInvoke(this, new TradeIdeaSelectedEventArgs(_selectingFirstItem));
            }
        }

        private void GridView_CellDoubleClick(object sender, CellEventArgs e)
        {
            // Double-clicks on group headers or other non-row items are ignored.
            var rowItem = e.GridItem as IGridRowItem;
            if (rowItem != null)
            {
                ItemDoubleClicked.SafeInvoke(this, new TradeMakerEventArgs((TradeMakerModelItem)rowItem.WrappedObject));
            }
        }

        private void GridView_CellStyling(object sender, CellStylingEventArgs e)
        {
            var rowItem = e.GridItem as IGridRowItem;
            // Read is checked on each styling call, so an idea that has been marked read is drawn
            // in the normal font the next time its cells are styled.
            if (rowItem != null && !((TradeMakerModelItem)rowItem.WrappedObject).Read)
            {
                if (_boldFont == null)
                {
                    // One bold font is shared by all unread cells instead of a new one being
                    // created for each cell.
                    _boldFont = new Font(CurrentFont, FontStyle.Bold);
                }
                e.CellStyle.Font = _boldFont;
            }
        }
    }
}
