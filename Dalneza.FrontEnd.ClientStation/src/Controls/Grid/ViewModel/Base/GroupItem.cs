/*
 * Builds and maintains the grid's grouping tree. Each BaseGroupItem is a node whose children are
 * sub-groups or leaf rows, and GroupInstanceValuePath is the read-only list of group values
 * leading to that node. AddLeafToTree consumes a list of group values one level at a time, asks
 * the parent view model to create any missing group, and attaches the row at the deepest level.
 * SortTree sorts each level and passes the comparer down. Collapsing, visibility changes and
 * PopulateDisplayList walk the same tree to decide which headers and rows appear in the flattened
 * display list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
 using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;

 namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base
{
    public class BaseGroupItem<TModelType> : BaseItem, IGridGroupItem
    {
        /// <summary>
        /// Holds sub-groups and leaf rows together in display order. Sort, Unsort,
        /// RetainCurrentOrderAsDefault and the move methods reorder this list.
        /// </summary>
        private readonly TriStateSortedList<IGridItem> _childItems = new TriStateSortedList<IGridItem>();
        /// <summary>
        /// Indexes only the child groups, not rows, by group value. A null value is stored under
        /// the "__null__" key, because Dictionary keys cannot be null.
        /// </summary>
        private readonly Dictionary<object, 
                BaseGroupItem<TModelType>> _childGroupsByGroupValue = new Dictionary<object, BaseGroupItem<TModelType>>();
        private bool _collapsed = false;
        private readonly GroupInstanceValuePath _instanceValuePath;
        private readonly BaseGroupItem<TModelType> _parentGroup;
        private readonly IGridItemComparer _defaultGroupComparer;
        /// <summary>
        /// Remembers the comparer from the last SortTree call, so later inserts with doSort place
        /// new items in the same order.
        /// </summary>
        private IGridItemComparer _comparer;
        private readonly BaseViewModel<TModelType> _parentViewModel;

        public GroupInstanceValue GroupInstanceValue { get { return _instanceValuePath.LastValue; } }
        /// <summary>
        /// The setter first recomputes the children's visibility and then notifies the view model,
        /// so the view model sees the updated visibility when it handles GroupStateChanged.
        /// </summary>
        public override bool Collapsed
        {
            get
            {
                return _collapsed;
            }
            set
            {
                _collapsed = value;
                UpdateChildrenVisibilityAndHighlight();
                _parentViewModel.GroupStateChanged(this);
            }
        }
        /// <summary>
        /// True when this group's level groups by the view model's user-group property and its
        /// value is not null.
        /// </summary>
        public bool IsNonNullUserGroupItem
        {
            get { return GroupInstanceValue.GroupDescription.PropertyName == _parentViewModel.UserGroupPropertyName && 
                GroupInstanceValue.Value != null; }
        }
        /// <summary>
        /// Returns a new list on every call, so changes to the returned list do not affect the
        /// tree.
        /// </summary>
        public List<IGridItem> ChildItems
        {
            get { return _childItems.ToList(); }
        }

        /// <summary>
        /// Sums the children's counts recursively and adds nothing for this group's own header. For
        /// example, children reporting 1, 1 and 3 give 5.
        /// </summary>
        public override int DisplayRowCount
        {
            get
            {
                int headerCount = 0;
                foreach (IGridItem item in ChildItems)
                {
                    headerCount += item.DisplayRowCount;
                }
                return headerCount;
            }
        }

        /// <summary>
        /// Uses the whole path, not just the last value. Two groups with the same value under
        /// different parents therefore get different keys.
        /// </summary>
        public override object ItemKey
        {
            get
            {
                return _instanceValuePath;
            }
        }

        public override bool Visible { get { return base.Visible && IsGroupHeaderVisible(); } }

        public BaseViewModel<TModelType> ParentViewModel
        {
            get { return _parentViewModel; }
        }
        
        /// <summary>
        /// A group has no model object behind it.
        /// </summary>
        public override object WrappedObject
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The given path is copied into a read-only GroupInstanceValuePath, so later changes to
        /// the caller's list do not change this group. Only groups whose last value has Level above
        /// zero are reported to the view model.
        /// </summary>
        public BaseGroupItem(IList<GroupInstanceValue> instanceValuePath, 
                        BaseGroupItem<TModelType> parentGroup,
                        BaseViewModel<TModelType> parentViewModel,
                        IGridItemComparer defaultGroupComparer)
        {
            _parentViewModel = parentViewModel;
            _instanceValuePath = new GroupInstanceValuePath(instanceValuePath);
            ParentItem = parentGroup;
            _parentGroup = parentGroup;
            _defaultGroupComparer = defaultGroupComparer;
            if (_parentViewModel != null && _instanceValuePath.LastValue.Level > 0)
            {
                _parentViewModel.GroupAdded(this);
            }
        }

        /// <summary>
        /// Recurses only into child groups. Rows are kept in whatever order the list now has.
        /// </summary>
        internal void RetainCurrentOrderAsDefault()
        {
            _childItems.RetainCurrentOrderAsDefault();
            foreach (var grp in _childGroupsByGroupValue.Values)
            {
                grp.RetainCurrentOrderAsDefault();
            }
        }

        /// <summary>
        /// Both indices are looked up in this group's own list, so both items must be direct
        /// children of this group.
        /// </summary>
        internal void MoveRowToBefore(IGridItem sourceItem, IGridItem destinationItem)
        {
            _childItems.MoveItemToBefore(_childItems.IndexOf(sourceItem), _childItems.IndexOf(destinationItem));
        }

        internal void MoveRowToAfter(IGridItem sourceItem, IGridItem destinationItem)
        {
            _childItems.MoveItemToAfter(_childItems.IndexOf(sourceItem), _childItems.IndexOf(destinationItem));
        }

        /// <summary>
        /// Removes entries from the caller's list as it descends and returns null at the first
        /// level with no match. The list must not be empty, because index 0 is read at once. Groups
        /// are matched by GroupInstanceValue equality through a linear scan.
        /// </summary>
        internal BaseGroupItem<TModelType> FindGroupByPath(List<GroupInstanceValue> pathRemaining)
        {
            var nextLevelToSearchFor = pathRemaining[0];
            pathRemaining.RemoveAt(0);
            BaseGroupItem<TModelType> grp = null;
            foreach (var item in _childGroupsByGroupValue.Values)
            {
                if (item.GroupInstanceValue.Equals(nextLevelToSearchFor))
                {
                    grp = item;
                    break;
                }
            }
            if (grp == null)
            {
                return null;
            }
            if (pathRemaining.Count > 0)
            {
                return grp.FindGroupByPath(pathRemaining);
            }
            return grp;
        }

        /// <summary>
        /// Empties the caller's key list. Returns the deepest group that received the item.
        /// </summary>
        internal BaseGroupItem<TModelType> AddLeafToTree(List<GroupInstanceValue> keys, BaseItem item, bool doSort)
        {  
            return InternalAddLeafToTree(new List<GroupInstanceValue>(), keys, item, doSort);
        }

        internal BaseGroupItem<TModelType> AddLeafToTree(List<GroupInstanceValue> keys, BaseItem item)
        {
            return AddLeafToTree(keys, item, false);
        }

        /// <summary>
        /// For example, keys [Region=East, Status=null] pop East, look up "East" and create the
        /// group [East] if missing, then recurse. The next step pops null, looks up "__null__" and
        /// creates [East, null] if needed. With no keys left, the item joins that group's children
        /// and gets it as ParentItem. keysToHere is shared and appended at each level.
        /// </summary>
        private BaseGroupItem<TModelType> InternalAddLeafToTree(List<GroupInstanceValue> keysToHere, 
            List<GroupInstanceValue> keysRemaining, BaseItem item, bool doSort)
        {
            if (keysRemaining.Count > 0)
            {
                var theFirst = keysRemaining[0];
                keysRemaining.RemoveAt(0);
                // A real group value equal to the string "__null__" would share this dictionary
                // slot with the null group.
                object groupVal = theFirst.Value ?? "__null__";
                keysToHere.Add(theFirst);
                BaseGroupItem<TModelType> grp;
                _childGroupsByGroupValue.TryGetValue(groupVal, out grp);
                if (grp == null)
                { 
                    grp = _parentViewModel.CreateGroup(keysToHere, this, _parentViewModel, _defaultGroupComparer);
                    _childGroupsByGroupValue[groupVal] = grp;
                    // With doSort the new group is inserted using the stored comparer. SortTree
                    // then re-sorts this level and descends only into the new group.
                    _childItems.Add(grp, doSort ? _comparer : null);
                    if (doSort)
                    {
                        SortTree(_comparer, grp);
                    }
                }
                return grp.InternalAddLeafToTree(keysToHere, keysRemaining, item, doSort);
            }
            _childItems.Add(item, doSort ? _comparer : null);
            item.ParentItem = this;
            return this;
        }

        internal void SortTree(IGridItemComparer comparer)
        {
            SortTree(comparer, null);
        }

        /// <summary>
        /// Sorts this level only when the comparer is active and, if there are child groups,
        /// compares by the column this level groups by. That column is read from the first group
        /// the dictionary yields. If sorted, the column is removed from the comparer handed down,
        /// so deeper levels stop sorting by it. A level with only rows depends on IsActive alone.
        /// </summary>
        internal void SortTree(IGridItemComparer comparer, BaseGroupItem<TModelType> item)
        {
            _comparer = comparer;

            bool doSortLocally = comparer != null && comparer.IsActive();
            string comparingByColumn = null;
            if (_childGroupsByGroupValue.Count > 0)
            {
                var grpEnumerator = _childGroupsByGroupValue.Values.GetEnumerator();
                grpEnumerator.MoveNext();

                comparingByColumn = grpEnumerator.Current.GroupInstanceValue.GroupDescription.PropertyName;
                doSortLocally = doSortLocally && comparer.IsComparingByColumn(comparingByColumn);
            }
            
            if (doSortLocally)
            {
                _childItems.Sort(comparer);
                if (comparingByColumn != null)
                {
                    comparer = comparer.CopyWithColumnRemoved(comparingByColumn);
                }
            }
            else
            {
                // Falls back to the default order, then to the default group comparer, but only if
                // that comparer covers this level's grouping column.
                _childItems.Unsort();
                
                if (_defaultGroupComparer != null && comparingByColumn != null && 
                    _defaultGroupComparer.IsComparingByColumn(comparingByColumn))
                {
                    _childItems.Sort(_defaultGroupComparer);
                }
            }
            // With no target group, every child is visited: groups re-sort recursively and rows
            // sort their linked items. Otherwise only the given group is descended into.
            if (item == null)
            {
                foreach (var childItem in _childItems)
                {
                    var childGroup = childItem as BaseGroupItem<TModelType>;
                    if (childGroup != null)
                    {
                        childGroup.SortTree(comparer);
                    }
                    else
                    {
                        var rowItem = childItem as BaseRowItem<TModelType>;
                        rowItem?.SortLinkedItems(comparer);
                    }
                }
            }
            else
            {
                item.SortTree(comparer);
            }
        }

        /// <summary>
        /// A hidden header is left out, but its children are still processed. Only Collapsed stops
        /// the descent.
        /// </summary>
        public override void PopulateDisplayList(List<IGridItem> flattenedList)
        {
            if (Visible)
            {
                flattenedList.Add(this);
            }
            PopulateDisplayListWithChildren(flattenedList);
        }

        public void PopulateDisplayListWithChildren(List<IGridItem> flattenedList)
        {
            if (Collapsed == false)
            {
                foreach (BaseItem item in _childItems)
                {
                    item.PopulateDisplayList(flattenedList);
                }
            }
        }

        /// <summary>
        /// The dictionary entry is found by scanning with Equals. Because equality compares only
        /// the last group value, the first entry with an equal value is the one removed.
        /// </summary>
        internal void RemoveChildItem(IGridItem item)
        {
            _childItems.Remove(item);
            var groupItem = item as BaseGroupItem<TModelType>;
            if (groupItem != null && _childGroupsByGroupValue.ContainsValue(groupItem))
            {
                foreach (var itm in _childGroupsByGroupValue)
                {
                    if (itm.Value.Equals(groupItem))
                    {
                        _childGroupsByGroupValue.Remove(itm.Key);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes children recursively but leaves both collections filled.
        /// </summary>
        public override void Dispose()
        {
            foreach (BaseItem item in _childItems)
            {
                item.Dispose();
            }
        }

        public override void UpdateVisibility(bool subtreeVisible)
        {
            RequestedVisible = subtreeVisible;
            UpdateChildrenVisibilityAndHighlight();
        }

        /// <summary>
        /// When this header is hidden, children get true, so their rows show directly under the
        /// parent. Otherwise children are visible only if this group was requested visible and is
        /// expanded.
        /// </summary>
        protected virtual void UpdateChildrenVisibilityAndHighlight()
        {
            var subtreeVisible = !IsGroupHeaderVisible() || (RequestedVisible && Collapsed == false);

            foreach (BaseItem child in ChildItems)
            {
                child.UpdateVisibility(subtreeVisible);
            }
        }

        /// <summary>
        /// True only if every child is filtered. An empty group counts as filtered.
        /// </summary>
        public override bool Filtered
        {
            get
            {
                foreach (var child in ChildItems)
                {
                    if (child.Filtered == false) return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The header is hidden only when the description allows it, the value is null, this is the
        /// parent's sole child group and it is expanded. A collapsed header stays visible so it can
        /// be expanded again.
        /// </summary>
        private bool IsGroupHeaderVisible()
        {
            var hideGroup = GroupInstanceValue.GroupDescription.HideIfOnlyNullGroupHasItems &&
                            GroupInstanceValue.IsGroupValueNull() &&
                            IsOnlyGroupInParentGroup() && Collapsed == false;
            return !hideGroup;
        }

        /// <summary>
        /// Counts only the parent's child groups. Sibling rows do not count.
        /// </summary>
        private bool IsOnlyGroupInParentGroup()
        {
            return (_parentGroup._childGroupsByGroupValue.Count == 1);
        }

        #region Value equality
        public static bool operator ==(BaseGroupItem<TModelType> lhs, BaseGroupItem<TModelType> rhs)
        {
            if ((object)rhs == null)
            {
                return (object)lhs == null;
            }

            if ((object)lhs == null)
            {
                return false;
            }

            // Value type check goes last
            return lhs.Equals(rhs);
        }

        public static bool operator !=(BaseGroupItem<TModelType> lhs, BaseGroupItem<TModelType> rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Groups are equal when their last GroupInstanceValue is equal. The rest of the path is
        /// ignored, so equal values under different parents compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as BaseGroupItem<TModelType>);
        }

        public bool Equals(BaseGroupItem<TModelType> other)
        {
            if ((object)other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return GroupInstanceValue.Equals(other.GroupInstanceValue);
        }
        
        /// <summary>
        /// Matches Equals by hashing only the last group value.
        /// </summary>
        public override int GetHashCode()
        {
            return GroupInstanceValue.GetHashCode();
        }
        #endregion

        public override string ToString()
        {
            return $"Group[{GroupInstanceValue.GroupDescription.PropertyName}={GroupInstanceValue.Value}]";
        }
    }


    /// <summary>
    /// Holds a read-only copy of the group values from the top level down to one group. It serves
    /// as that group's key, with element-by-element equality.
    /// </summary>
    internal class GroupInstanceValuePath : IEnumerable<GroupInstanceValue>
    {
        private readonly IList<GroupInstanceValue> _path;

        public GroupInstanceValuePath(IList<GroupInstanceValue> instanceValuesToGroup)
        {
            _path = new System.Collections.ObjectModel.ReadOnlyCollection<GroupInstanceValue>(new List<GroupInstanceValue>(instanceValuesToGroup));
        }

        /// <summary>
        /// Null for an empty path.
        /// </summary>
        public GroupInstanceValue LastValue => _path.Count <= 0 ? null : _path[_path.Count - 1];


        public IEnumerator<GroupInstanceValue> GetEnumerator()
        {
            return _path.GetEnumerator();
        }

        #region Explicit interface definitions
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Value equality
        public static bool operator ==(GroupInstanceValuePath lhs, GroupInstanceValuePath rhs)
        {
            if ((object)rhs == null)
            {
                return (object)lhs == null;
            }

            if ((object)lhs == null)
            {
                return false;
            }

            // Value type check goes last
            return lhs.Equals(rhs);
        }

        public static bool operator !=(GroupInstanceValuePath lhs, GroupInstanceValuePath rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            var other = obj as GroupInstanceValuePath;
            if ((object)other == null || other._path.Count != _path.Count)
            {
                return false;
            }
            for (int i = 0; i < _path.Count; i++)
            {
                if (_path[i].Equals(other._path[i]) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// XOR ignores order and cancels pairs. [A,B] and [B,A] hash alike without being equal, and
        /// [A,A] hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 0;
            for (int i = 0; i < _path.Count; i++)
            {
                hashCode ^= _path[i].GetHashCode();
            }
            return hashCode;
        }
        #endregion
        /// <summary>
        /// For example, [Region=East, Status=null] gives "__group:Region:East,Status:__null__".
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder bldr = new System.Text.StringBuilder("__group:");
            for (int i = 0; i < _path.Count; i++)
            {
                var pathItem = _path[i];
                bldr.Append(pathItem.GroupDescription.PropertyName);
                bldr.Append(':');
                object val = pathItem.Value ?? "__null__";
                bldr.Append(val);
                if (i < _path.Count - 1)
                {
                    bldr.Append(",");
                }
            }
            return bldr.ToString();
        }
    }
}
