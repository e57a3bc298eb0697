using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base {
    /// <summary>
    /// Represents the base of a row grouping item in an IIteratableGrid view model.
    /// </summary>
    /// <remarks>
    /// This object should not be used directly from the code, only through the API it provides in the grid element.
    /// </remarks>
    public abstract class BaseItem : IGridItem, IDisposable {
        /// <summary>
        /// If true, this item is requested to be visible.
        /// </summary>
        private bool _requestedVisible = true;
        /// <summary>
        /// Holds the item's parent item.
        /// </summary>
        private IGridItem _parentItem;
        /// <summary>
        /// Holds the index in the parent's displayable list.
        /// </summary>
        private int _displayListIndex = -1;

        /// <summary>
        /// If true, this item is requested to be collapsed.
        /// </summary>
        public abstract bool Collapsed { get; set; }
        /// <summary>
        /// If true, this row is filtered.
        /// </summary>
        public abstract bool Filtered { get; }
        /// <summary>
        /// Returns the row key (the value given in the row key property).
        /// </summary>
        public abstract object ItemKey { get; }
        /// <summary>
        /// Returns the number of rows in the display contributed by this item and all its linked children.
        /// </summary>
        public abstract int DisplayRowCount { get; }
        /// <summary>
        /// Returns the underlying model object for this item.
        /// </summary>
        public abstract object WrappedObject { get; }

        /// <summary>
        /// If true, this row is requested to be visible.
        /// This value ignores filtering.
        /// </summary>
        protected bool RequestedVisible {
            get {
                return _requestedVisible;
            }
            set {
                // Set from the parent's state during UpdateVisibility rather than by callers; it
                // says whether the ancestors are expanded and visible, not whether this row passes
                // the filter.
                _requestedVisible = value;
            }
        }
        /// <summary>
        /// If true, this row is visible.
        /// </summary>
        public virtual bool Visible {
            get {
                // Filtering only hides a row on top of the visibility request, so a row shows only
                // when its parent chain asked for it and the filter matcher accepted it.
                return _requestedVisible && !Filtered;
            }
        }

        /// <summary>
        /// Returns this item's parent item.
        /// </summary>
        public IGridItem ParentItem {
            get {
                return _parentItem;
            }
            // Only assembly code may reparent an item; AddLinkedItem sets it so IsLinkedChildItem
            // reflects the link.
            internal set {
                _parentItem = value;
            }
        }
        /// <summary>
        /// Returns the index in the parent's displayable list;
        /// </summary>
        public int DisplayListIndex {
            // Starts at -1 until assigned, so a negative value means the item has not been placed
            // in a parent's displayable list.
            get {
                return _displayListIndex;
            }
            set {
                _displayListIndex = value;
            }
        }
        /// <summary>
        /// This is the core of how filtering works.
        /// </summary>
        /// <param name="subtreeVisible">True if the parent item is requested to be visible.</param>
        public abstract void UpdateVisibility(bool subtreeVisible);
        /// <summary>
        /// Populate a flattened list of the item tree's currently visible items.
        /// </summary>
        /// <param name="flattenedList"></param>
        public abstract void PopulateDisplayList(List<IGridItem> flattenedList);
        /// <summary>
        /// Clean up children on dispose.
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Constructor.
        /// </summary>
        protected BaseItem() {
        }
    }
}
