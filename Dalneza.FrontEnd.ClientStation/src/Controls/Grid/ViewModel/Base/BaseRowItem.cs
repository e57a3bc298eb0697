using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using System.Collections;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base {
    /// <summary>
    /// Base class for view models that are bound to the iteratable grid's row.
    /// </summary>
    public abstract class BaseRowItem<TModelType> : BaseItem, IGridRowItem {
        /// <summary>
        /// If this row has linked children, this is the list of all of them.
        /// </summary>
        private TriStateSortedList<IGridRowItem> _linkedItems;
        /// <summary>
        /// Alternation index value, computed in the iteratable grid element when the list is populated.
        /// </summary>
        private int _alternationIndex;
        /// <summary>
        /// Holds the filtering state for this item.
        /// </summary>
        private bool _filtered;
        /// <summary>
        /// Holds the highlighting state for this item.
        /// </summary>
        private bool _highlighted;
        /// <summary>
        /// This just holds the current collapsing state, collapse/expand anything to actually do anything.
        /// </summary>
        private bool _collapsed;
        /// <summary>
        /// The parent item's accompanying view model, used internally.
        /// </summary>
        private readonly BaseViewModel<TModelType> _parentViewModel;

        /// <summary>
        /// Access the properties of this row that exist from the underlying type as well as strings that indicate a named user group.
        /// </summary>
        /// <param name="propertyName">If the property's name and the wrapped type's property don't match, this parameter must be set to the wrapped type's property name.  Case sensitive!!!</param>
        /// <returns></returns>
        public abstract object this[string propertyName] { get; set; }
        /// <summary>
        /// Read-only property to retrieve the row key.
        /// Data bindings outside of the grid: this is the property to bind an action in the grid relative to.
        /// </summary>
        public abstract override object ItemKey { get; }

        /// <summary>
        /// Returns the list of linked child items.
        /// </summary>
        public TriStateSortedList<IGridRowItem> LinkedItemsSortedList {
            get {
                return _linkedItems;
            }
        }
        /// <summary>
        /// Returns the list of linked child items.
        /// </summary>
        public IList<IGridRowItem> LinkedItems {
            get {
                return _linkedItems;
            }
        }

        /// <summary>
        /// Used internally to determine if an item should have a plus/minus, that way expanding/collapsing existing.
        /// </summary>
        public bool IsLinkedChildItem {
            get {
                return ParentItem is IGridRowItem;
            }
        }
        /// <summary>
        /// Used internally to determine if an item should have a plus/minus, that way expanding/collapsing existing.
        /// </summary>
        public bool IsLinkedParentItem {
            get {
                return _linkedItems != null && _linkedItems.Count > 0;
            }
        }
        /// <summary>
        /// If true, this item matches the view model's highlight matcher.
        /// </summary>
        public bool IsHighlighted {
            get {
                return _highlighted;
            }
        }

        /// <summary>
        /// If true, this item is requested to be collapsed.
        /// Collapsing/expanding notifies the iteratable grid that it should redo its layout!
        /// </summary>
        public override bool Collapsed {
            get {
                return _collapsed;
            }
            set {
                SetCollapsedWithoutNotify(value);
                _parentViewModel.RowStateChanged(this);
            }
        }

        /// <summary>
        /// If true, this item is selected.
        /// Selecting/deselecting notifies the iteratable grid that it should redo its selection!
        /// </summary>
        public bool IsSelected {
            get {
                return _parentViewModel.IsItemKeySelected(ItemKey);
            }
            set {
                // The set is changed in place and then assigned back, so the view model's setter
                // runs and can react to the new selection.
                var locations = _parentViewModel.SelectedLocations;
                var locationKey = new GridLocationKey { ItemKey = ItemKey };
                // Keys are compared by ItemKey, so two row objects with the same key share one
                // selection state, and selecting an already selected row sends no notification.
                bool alreadySelected = locations.Contains(locationKey);

                if (!alreadySelected && value) {
                    locations.Add(locationKey);
                    _parentViewModel.SelectedLocations = locations;
                    _parentViewModel.RowSelectionChanged(this);
                } else if (alreadySelected && !value) {
                    locations.Remove(locationKey);
                    _parentViewModel.SelectedLocations = locations;
                    _parentViewModel.RowSelectionChanged(this);
                }
            }
        }

        /// <summary>
        /// If true, this row is filtered.
        /// </summary>
        public override bool Filtered {
            get {
                return _filtered;
            }
        }

        /// <summary>
        /// Override if you need different behavior if the entire subtree should be skipped in the layout pass.
        /// This is used when RowCountMethod == RowCountMethod.NotLinkedParentsIfTheySaySo.
        /// </summary>
        protected virtual bool SkipCountThisLinkedParent {
            get {
                return true;
            }
        }

        /// <summary>
        /// This is the core of how filtering works.
        /// </summary>
        /// <param name="subtreeVisible">True if the parent item is requested to be visible.</param>
        public override void UpdateVisibility(bool subtreeVisible) {
            // The request has to be stored before children are updated, because
            // UpdateLinkedItemVisibility reads RequestedVisible to decide what the children get.
            this.RequestedVisible = subtreeVisible;

            // Children are told their subtree is visible only when this row was requested visible
            // and is not collapsed; this row's own filter result does not hide its children.
            this.UpdateLinkedItemVisibility();

            if (this._parentViewModel.FilterMatcher != null) {
                // With no matcher every row counts as unfiltered, so clearing the matcher shows
                // every requested row again on the next pass.
                this._filtered = !this._parentViewModel.FilterMatcher.Matches(this);
            } else {
                this._filtered = false;
            }
        }
        /// <summary>
        /// Recomputes the highlighting state from the view model's highlight matcher.
        /// </summary>
        public void UpdateHighlighting() {
            if (this._parentViewModel.HighlightMatcher == null) {
                this._highlighted = false;
            } else {
                this._highlighted = this._parentViewModel.HighlightMatcher.Matches(this);
            }
        }
        /// <summary>
        /// Populate a flattened list of the item tree's currently visible items.
        /// </summary>
        /// <param name="flattenedList"></param>
        public override void PopulateDisplayList(List<IGridItem> flattenedList) {
            // A filtered or hidden parent is left out, but its children are still walked, so
            // matching children of a non-matching parent stay in the flattened list, ordered
            // parent first, then children in list order.
            if (this.Visible) {
                flattenedList.Add(this);
            }
            if (_linkedItems != null) {
                // The cast assumes every linked item derives from BaseRowItem of the same model
                // type; any other IGridRowItem throws InvalidCastException.
                foreach (BaseRowItem<TModelType> item in _linkedItems) {
                    item.PopulateDisplayList(flattenedList);
                }
            }
        }

        /// <summary>
        /// Constructor.  You should not be creating these from your program.
        /// </summary>
        /// <param name="parentViewModel"></param>
        protected BaseRowItem(BaseViewModel<TModelType> parentViewModel) {
            this._parentViewModel = parentViewModel;
            // A null view model is tolerated here, but Collapsed, IsSelected and DisplayRowCount
            // read it without a check and throw on such an item.
            if (this._parentViewModel != null) {
                this._collapsed = this._parentViewModel.AreRowsCollapsed;
            }
        }
        /// <summary>
        /// Hook for setting the "Collapsed" property while debugging to give another place for a breakpoint.
        /// No need to call this in your program, just expand/collapse via the Collapsed property.
        /// </summary>
        /// <param name="value"></param>
        public void SetCollapsedWithoutNotify(bool value) {
            this._collapsed = value;
            // Collapsing pushes visibility to the children straight away, so they are hidden
            // before the grid is told to redo its layout.
            this.UpdateLinkedItemVisibility();
        }
        /// <summary>
        /// Used internally!  Call the linked item's Collapsed setter instead!!!
        /// </summary>
        internal void UpdateLinkedItemVisibility() {
            if (_linkedItems != null) {
                // Uses the stored request, not Visible, so a parent that is filtered out does not
                // hide its expanded children.
                var newValue = RequestedVisible && !Collapsed;
                foreach (BaseItem item in _linkedItems) {
                    item.UpdateVisibility(newValue);
                }
            }
        }
        /// <summary>
        /// Used internally!  Call the parent's LinkItems function instead!!!
        /// </summary>
        /// <param name="item"></param>
        internal void AddLinkedItem(IGridRowItem item) {
            if (_linkedItems == null) {
                // The list is created on the first link only; until then LinkedItems is null,
                // which callers and the count logic must allow for.
                _linkedItems = new TriStateSortedList<IGridRowItem>();
            }
            this._linkedItems.Add(item);
            ((BaseRowItem<TModelType>)item).ParentItem = this;
        }
        /// <summary>
        /// Used internally!  Call the parent's UnlinkItems function instead!!!
        /// </summary>
        /// <param name="item"></param>
        internal void RemoveLinkedItem(IGridRowItem item) {
            if (_linkedItems != null) {
                // The removed item keeps its ParentItem, so IsLinkedChildItem still reports true
                // for it afterwards.
                this._linkedItems.Remove(item);
            }
        }
        /// <summary>
        /// The iteratable grid element needs this to alternate the row colors, a lot easier to do in the view model.
        /// </summary>
        public int AlternationIndex {
            get {
                return _alternationIndex;
            }
            set {
                _alternationIndex = value;
            }
        }

        /// <summary>
        /// Returns the number of rows in the display contributed by this item and all its linked children.
        /// </summary>
        public override int DisplayRowCount {
            get {
                int count = 0;
                // The count uses only the filter state, not Visible, so collapsed or hidden rows
                // still count unless filtered.
                if (!_filtered) {
                    count = 1;
                }
                if (_linkedItems != null)
                {
                    // NotLinkedParents always drops the parent's own row when it has a link list,
                    // and NotLinkedParentsIfTheySaySo drops it only when SkipCountThisLinkedParent
                    // is true. An empty link list still counts as having links here.
                    if (_parentViewModel.RowCountMethod == RowCountMethod.NotLinkedParents
                       || (_parentViewModel.RowCountMethod == RowCountMethod.NotLinkedParentsIfTheySaySo && SkipCountThisLinkedParent))
                    {
                        count = 0;
                    }
                    // NotLinkedChildren counts the parent row only. For example, an unfiltered
                    // parent with two unfiltered leaf children counts 3 by default, 2 with
                    // NotLinkedParents and 1 with NotLinkedChildren.
                    if (_parentViewModel.RowCountMethod != RowCountMethod.NotLinkedChildren)
                    {
                        foreach (var item in _linkedItems)
                        {
                            count += item.DisplayRowCount;
                        }
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// String representation.
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            return "Row[itemKey=" + ItemKey + "]";
        }

        /// <summary>
        /// Clean up children on dispose.
        /// </summary>
        public override void Dispose() {
            if (_linkedItems != null) {
                // Disposal runs down the linked tree only; this item releases nothing of its own
                // and does not unlink its children.
                foreach (var linkedItem in _linkedItems) {
                    ((BaseItem)linkedItem).Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the named user group this row belongs to.
        /// </summary>
        public abstract string UserGroup { get; }
        /// <summary>
        /// Change the sorting of all linked items (if any) to match the passed comparer.
        /// </summary>
        /// <param name="comparer"></param>
        public void SortLinkedItems(IGridItemComparer comparer) {
            if (_linkedItems != null) {
                // The comparer is wrapped because the sorted list needs an IComparer of row items,
                // and every row item is also a grid item.
                var compareWrapper = new RowItemComparerWrapper(comparer);
                _linkedItems.Sort(compareWrapper);
            }
        }
        /// <summary>
        /// Adapts a grid item comparer to compare row items.
        /// </summary>
        private class RowItemComparerWrapper : IComparer<IGridRowItem> {
            private IComparer<IGridItem> _comparer;

            public RowItemComparerWrapper(IComparer<IGridItem> comparer) {
                this._comparer = comparer;
            }
            public int Compare(IGridRowItem x, IGridRowItem y) {
                return _comparer.Compare(x, y);
            }
        }
    }
}
