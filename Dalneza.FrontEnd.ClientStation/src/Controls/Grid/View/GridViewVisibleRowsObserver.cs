/*
 * Tracks which rows of a GridView are on screen and raises RowsChanged only when that set changes.
 * Scroll, zoom, resize, view model changes and windowed group updates all lead to
 * RaiseEventForVisibleRows. That method slices the display list and compares it with the last
 * reported lists. The comparison ignores order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.Windowed;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GridViewVisibleRowsObserver<TModelType>
    {
        private readonly GridView _gridView;

        /// <summary>
        /// Last reported snapshots. They start empty, so the first non-empty visible set raises the
        /// event.
        /// </summary>
        private List<IGridItem> _previousVisibleGridItems = new List<IGridItem>();
        private List<TModelType> _previousVisibleModelItems = new List<TModelType>();

        /// <summary>
        /// Remembers whether a filter was active at the previous change, so a FilterOrHighlight
        /// change that removes the filter still refreshes.
        /// </summary>
        private bool _filterMatcherWasSet;

        public GridViewVisibleRowsObserver(GridView gridView)
        {
            _gridView = gridView;
            _gridView.Scroll += GridView_Scroll;
            _gridView.ViewModel.ViewModelChanged += GridView_ViewModelChanged;
            _gridView.MouseWheelZoom += GridView_MouseWheelZoom;
            _gridView.SizeChanged += GridView_SizeChanged;
            var windowedModel = _gridView.ViewModel as IWindowedGridViewModel;
            if (windowedModel != null)
                windowedModel.WindowedGroupUpdated += WindowedViewModel_WindowedGroupUpdated;

        }

        void GridView_MouseWheelZoom(object sender, MouseEventArgs e)
        {
            RaiseEventForVisibleRows();
        }

        void WindowedViewModel_WindowedGroupUpdated(object sender, WindowedGroupUpdatedEventArgs e)
        {
            RaiseEventForVisibleRows();
        }

        void GridView_SizeChanged(object sender, EventArgs e)
        {
            RaiseEventForVisibleRows();
        }

        void GridView_ViewModelChanged(object sender, Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ViewModelChangedEventArgs e)
        {
            // ItemUpdated never raises. FilterOrHighlight raises only if a filter matcher is set
            // now or was set before. Every other change type raises. For example, a pure highlight
            // change with no filter before or after is skipped.
            if (e.ChangeType != ViewModel.ViewModelChangeType.ItemUpdated)
                if (e.ChangeType == ViewModel.ViewModelChangeType.FilterOrHighlight && (_filterMatcherWasSet || _gridView.ViewModel.FilterMatcher != null) || e.ChangeType != ViewModel.ViewModelChangeType.FilterOrHighlight)
                    RaiseEventForVisibleRows();
            // Updated on every change type, including the ones skipped above.
            _filterMatcherWasSet = _gridView.ViewModel.FilterMatcher != null;
        }

        void GridView_Scroll(object sender, ScrollEventArgs e)
        {
            RaiseEventForVisibleRows();
        }

        /// <summary>
        /// Both lists are checked because the model list drops group rows. A change in either one
        /// raises the event and replaces both snapshots.
        /// </summary>
        private void RaiseEventForVisibleRows()
        {
            List<TModelType> itemsList = GetVisibleModelItems();
            List<IGridItem> gridItemsList = GetVisibleGridItems();

            if (!NonSequenceEquals(itemsList, _previousVisibleModelItems) ||
                !NonSequenceEquals(gridItemsList, _previousVisibleGridItems))
            {
                OnRowsChanged(new VisibleRowsChangedEventArgs<TModelType>(gridItemsList, itemsList));

                _previousVisibleModelItems = itemsList;
                _previousVisibleGridItems = gridItemsList;
            }
        }

        /// <summary>
        /// Takes DisplayedRowCount items from FirstDisplayedScrollingRowIndex and stops at the list
        /// end. For example, first 5, count 3, list of 7 gives indices 5 and 6. A negative or
        /// out-of-range start gives an empty list. The do-while adds the first row even when the
        /// count is 0.
        /// </summary>
        public List<IGridItem> GetVisibleGridItems()
        {
            int firstVisibleItemIndex = _gridView.FirstDisplayedScrollingRowIndex;
            int displayedItemsCount = _gridView.DisplayedRowCount;

            var visibleGridItems = new List<IGridItem>();

            if (firstVisibleItemIndex < _gridView.ViewModel.DisplayList.Count && firstVisibleItemIndex >= 0)
            {
                int rowIndex = firstVisibleItemIndex;
                do
                {
                    var gridItem = _gridView.ViewModel.DisplayList[rowIndex];
                    visibleGridItems.Add(gridItem);
                    rowIndex++;
                } while (rowIndex < firstVisibleItemIndex + displayedItemsCount && rowIndex < _gridView.ViewModel.DisplayList.Count);
            }

            return visibleGridItems;
        }

        public List<TModelType> GetVisibleModelItems()
        {
            var visibleItems = new List<TModelType>();
            var gridItemsList = GetVisibleGridItems();
            foreach (var gridItem in gridItemsList)
            {
                // Group rows are skipped. WrappedObject must be a TModelType, or the cast throws.
                var rowItem = gridItem as IGridRowItem;

                if (rowItem != null)
                    visibleItems.Add((TModelType)rowItem.WrappedObject);
            }

            return visibleItems;
        }

        public event EventHandler<VisibleRowsChangedEventArgs<TModelType>> RowsChanged;
        protected void OnRowsChanged(VisibleRowsChangedEventArgs<TModelType> args)
        {
            RowsChanged.SafeInvoke(this, args);
        }

        /// <summary>
        /// Order-insensitive check: counts must match, and every element of listTwo must be found
        /// in listOne by Contains. Duplicates are not counted, so [a,a,b] and [a,b,b] compare
        /// equal.
        /// </summary>
        private static bool NonSequenceEquals<T>(List<T> listOne, List<T> listTwo)
        {
            var resultEquals = true;
            if (listOne.Count == listTwo.Count)
            {
                foreach (T t in listTwo)
                {
                    if (!listOne.Contains(t))
                    {
                        resultEquals = false;
                        break;
                    }
                }
            }
            else
            {
                resultEquals = false;
            }
            return resultEquals;
        }
    }

    /// <summary>
    /// The same list instances become the observer's snapshots, so a handler that edits them
    /// changes what the next comparison sees.
    /// </summary>
    public class VisibleRowsChangedEventArgs<TModelType> : EventArgs
    {
        public VisibleRowsChangedEventArgs(List<IGridItem> visibleGridItems,
                                           List<TModelType> visibleModelItems)
        {
            VisibleGridItems = visibleGridItems;
            VisibleModelItems = visibleModelItems;
        }

        public List<IGridItem> VisibleGridItems { get; private set; }
        public List<TModelType> VisibleModelItems { get; private set; }
    }
}
