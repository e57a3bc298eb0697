/*
 * Supplies static helpers that walk the grid view model's tree of group headers, rows and linked
 * rows. Group lookup and insert-point search descend level by level through ChildItems using group
 * values, and the insert-point search orders nulls and directions as the group sort does. A shared
 * depth-first walker calls a visitor on each item and calls Reset around every nested list, so a
 * visitor such as the order checker can save its per-list state before descending and restore it
 * afterwards. The list builders, collapsers and ordering check are all visitors driven by this
 * walker.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
    using System;
    using System.Collections.Generic;

    public static class ViewModelHelper
    {

        public static IGridGroupItem GetGroupByGroupInstanceValues(IGridViewModel viewModel, List<GroupInstanceValue> groupInstanceValues)
        {

            // The values are copied because each matched level removes the head value, and the
            // caller's list must stay intact.
            List<GroupInstanceValue> groupValues = new List<GroupInstanceValue>(groupInstanceValues);

            List<IGridItem> groupList = viewModel.TopLevelItems;
            IGridGroupItem group = null;
            // An empty value list returns null. If a matched group has no children while values
            // remain, the loop stops and returns the deepest group found so far.
            while (groupList != null && groupList.Count > 0 && groupValues.Count > 0)
            {
                bool foundGroup = false;
                foreach (IGridItem g in groupList)
                {
                    // At each level the first group whose value equals the next value is taken;
                    // the others are not searched further.
                    if (g is IGridGroupItem && ((IGridGroupItem)g).GroupInstanceValue.Equals(groupValues[0]))
                    {
                        group = ((IGridGroupItem)g);
                        groupList = group.ChildItems;
                        groupValues.RemoveAt(0);
                        foundGroup = true;
                        break;
                    }
                }

                // If none of the groups matched then get out of here
                if (!foundGroup)
                {
                    return null;
                }

            }

            return group;
        }

        public static int GetInsertPointForItemInGroup(IGridViewModel viewModel, List<GroupInstanceValue> candidateItemGIVs)
        {

            // The returned value is the display-list index the new item should follow.
            IGridGroupItem parentGroup = GetGroupByGroupInstanceValues(viewModel, candidateItemGIVs);

             
            if (parentGroup != null && parentGroup.Visible)
            {
                // For a visible existing group, the scan moves past its rows to the next group
                // header. Example: a group at 4 with rows at 5 and 6 and a header at 7 returns 6;
                // a group with no rows returns its own index.
                int dLindex = parentGroup.DisplayListIndex + 1;

                while (dLindex < viewModel.DisplayList.Count)
                {
                    if (viewModel.DisplayList[dLindex] is IGridGroupItem)
                    {
                        break;
                    }
                    dLindex++;
                }

                return (dLindex - 1);
            }

            GridGroupDescriptions groupDescriptions = viewModel.GroupDescriptions;
            List<IGridItem> itemList = viewModel.TopLevelItems;

            // With no matching visible group the default is the last display index, so the item
            // goes at the end unless a group sorts after it.
            int insertPoint = viewModel.DisplayList.Count - 1;
            if (groupDescriptions != null)
            {
                for (int i = 0; i < groupDescriptions.Count; i++)
                {
                    // If this groupDescription is not sorting, don't compare - we only differentiate
                    // by sorting groups. The walk still goes down into an equal group, so the next
                    // level is matched at its own level.
                    bool sorting = groupDescriptions[i].SortOrder != System.Windows.Forms.SortOrder.None;

                    // candidateItemGIVs is indexed by grouping level, so it needs one value for
                    // each group description.
                    IComparable candidateGroupValue = candidateItemGIVs[i].Value as IComparable;

                    bool foundGroup = false;
                    // Example: visible top-level groups "A" at 0 and "C" at 5 with ascending
                    // candidate "B": "A" gives a positive result and is passed, "C" gives a
                    // negative one, so the insert point is 4 and the walk stops.
                    for (int x = 0; x < itemList.Count; x++)
                    {
                        if (itemList[x] is IGridGroupItem && itemList[x].Visible)
                        {
                            IGridGroupItem groupItem = (IGridGroupItem)itemList[x];

                            IComparable thisGroupValue = groupItem.GroupInstanceValue.Value as IComparable;

                            // An unsorted level only looks for the equal group.
                            if (!sorting && !groupItem.GroupInstanceValue.Equals(candidateItemGIVs[i]))
                            {
                                continue;
                            }

                            // Nulls sort after non-null values. For example, candidate null
                            // against "B" gives 1, so the walk moves past "B". A descending
                            // level reverses the result, nulls included, as the group sort does.
                            int sort = !sorting || ReferenceEquals(candidateGroupValue, thisGroupValue) ? 0
                                : candidateGroupValue == null ? 1
                                : thisGroupValue == null ? -1
                                : candidateGroupValue.CompareTo(thisGroupValue);
                            if (groupDescriptions[i].SortOrder == System.Windows.Forms.SortOrder.Descending)
                                sort = -sort;

                            if (sort < 0)
                            {
                                insertPoint = groupItem.DisplayListIndex - 1;
                                break;
                            }
                            else if (sort == 0)
                            {
                                // When the equal group is the last visible sibling, the insert
                                // point keeps its earlier value, which is either the end of the
                                // list or a bound set at an outer level.
                                if (x < itemList.Count - 1)
                                {
                                    for (int j = x + 1; j < itemList.Count; j++)
                                    {
                                        if (itemList[j].Visible)
                                        {
                                            insertPoint = itemList[j].DisplayListIndex - 1;
                                            break;
                                        }
                                    }
                                }
                                itemList = groupItem.ChildItems;
                                foundGroup = true;
                                break;
                            }
                        }
                    }

                    // Once a level has no equal group, the insert point found there is final and
                    // deeper levels are not examined.
                    if (!foundGroup)
                    {
                        break;
                    }
                }
            }

            
            return insertPoint;
        }

        public static IGridRowItem GetOffsetRowItemInGroup(IGridRowItem item, int offset)
        {
            // Only rows whose parent is a group have neighbours; other rows return null.
            IGridGroupItem groupItem = item.ParentItem as IGridGroupItem;

            if (groupItem != null)
            {
                List<IGridItem> list = groupItem.ChildItems;
                int itemIndex = -1;
                for (int i = 0; i < list.Count; i++)
                {
                    // The row's position among its siblings is found by matching display index,
                    // not by reference.
                    if (list[i].DisplayListIndex == item.DisplayListIndex)
                    {
                        itemIndex = i;
                        break;
                    }
                }

                if (itemIndex > -1)
                {
                    int pos = itemIndex + offset;
                    // Example: offset -1 from the first child gives position -1, so null is
                    // returned; a neighbour that is not a row also yields null.
                    if (pos > -1 && pos < list.Count)
                    {
                        return list[pos] as IGridRowItem;
                    }
                }
            }

            return null;
        }

        public static IGridRowItem GetNextRowItemInGroup(IGridRowItem item)
        {
            return GetOffsetRowItemInGroup(item, 1);
        }

        public static IGridRowItem GetPreviousRowItemInGroup(IGridRowItem item)
        {
            return GetOffsetRowItemInGroup(item, -1);
        }


        #region GetAll...

        // This method will traverse the entire viewmodel and add all items/rows to the appropriate lists
        public static List<IGridRowItem> GetAllRowItems(IGridViewModel viewModel)
        {
            RowItemListCreator listCreator = new RowItemListCreator();
            VisitViewModel(viewModel, listCreator);
            return listCreator.Items;
        }

        public static List<IGridItem> GetAllItems(IGridViewModel viewModel)
        {
            ItemListCreator listCreator = new ItemListCreator();
            VisitViewModel(viewModel, listCreator);
            return listCreator.Items;
        }


        public static List<IGridItem> GetAllItems(IGridGroupItem groupItem)
        {
            ItemListCreator listCreator = new ItemListCreator();
            VisitGroupItem(groupItem, listCreator);
            return listCreator.Items;
        }

        public static List<IGridRowItem> GetAllRowItems(IGridGroupItem groupItem)
        {
            RowItemListCreator listCreator = new RowItemListCreator();
            VisitGroupItem(groupItem, listCreator);
            return listCreator.Items;
        }


        private class RowItemListCreator : IGridItemVisitor
        {
            private readonly List<IGridRowItem> _items = new List<IGridRowItem>();

            public List<IGridRowItem> Items
            {
                get { return _items; }
            }

            /// <summary>
            /// Keeps only rows, including linked rows, in the order the walker visits them.
            /// </summary>
            public void Visit(IGridItem item)
            {
                if (item is IGridRowItem)
                {
                    _items.Add(item as IGridRowItem);
                }
            }

            /// <summary>
            /// Neither list builder carries state between nested lists, so Reset has nothing to
            /// save or restore.
            /// </summary>
            public object Reset(object state)
            {
                return null;
            }
        }

        private class ItemListCreator : IGridItemVisitor
        {
            private readonly List<IGridItem> _items = new List<IGridItem>();

            public List<IGridItem> Items
            {
                get { return _items; }
            }

            public void Visit(IGridItem item)
            {
                _items.Add(item);
            }

            public object Reset(object state)
            {
                return null;
            }
        }
        #endregion GetAll...

        #region Visitor pattern

        /// <summary>
        /// Visits depth first, each item before its nested items; an empty list visits nothing.
        /// </summary>
        private static void VisitViewModelInternal(System.Collections.IEnumerable items, IGridItemVisitor visitor)
        {
            System.Collections.IEnumerator en = items.GetEnumerator();
            if (en.MoveNext())
            {
                // It is enough to test the type of the first element,
                // as the items are either all rows or all groups

                if (en.Current is IGridRowItem)
                {
                    foreach (object aren in items)
                    {
                        IGridRowItem item = aren as IGridRowItem;
                        visitor.Visit(item);

                        if (item.LinkedItems != null && item.LinkedItems.Count > 0)
                        {
                            // Reset(null) clears the visitor's per-list state and returns the old
                            // state, which is given back after the nested list so the outer list
                            // resumes where it stopped.
                            object state = visitor.Reset(null);
                            VisitViewModelInternal(item.LinkedItems, visitor);
                            visitor.Reset(state);
                        }
                    }
                }
                else
                {

                    // a child cannot have children, so there can be no linkItem here 
                    foreach (object aren in items)
                    {
                        IGridGroupItem item = aren as IGridGroupItem;
                        visitor.Visit(item);

                        object state = visitor.Reset(null);
                        // A group's children are walked the same way, so rows in different groups
                        // are never seen as one sequence by a visitor that uses Reset.
                        VisitViewModelInternal(item.ChildItems, visitor);
                        visitor.Reset(state);
                    }
                }
            }
        }

        public static void VisitViewModel(IGridViewModel viewModel, IGridItemVisitor visitor)
        {
            VisitViewModelInternal(viewModel.TopLevelItems, visitor);
        }

        public static void VisitGroupItem(IGridGroupItem groupItem, IGridItemVisitor visitor)
        {
            VisitViewModelInternal(groupItem.ChildItems, visitor);
        }


        public static bool IsViewModelOrdered(IGridViewModel viewModel, GridSortDescriptions sort)
        {
            // Getting the comparer also binds it to this view model, replacing any view model set
            // on it by an earlier caller.
            IGridItemComparer comparer = sort.GetComparer(viewModel);

            OrderVisitor visitor = new OrderVisitor(comparer);

            VisitViewModel(viewModel, visitor);

            return visitor.IsOrdered;
        }

        public class Collapser : IGridItemVisitor
        {
            private readonly bool _collapse;

            public Collapser(bool collapse)
            {
                _collapse = collapse;
            }

            public void Visit(IGridItem item)
            {
                // Sets Collapsed on every visited item, whether group header, row or linked row.
                item.Collapsed = _collapse;
            }

            public object Reset(object state)
            {
                return null;
            }
        }

        public class GroupItemCollapser : IGridItemVisitor
        {
            private readonly bool _collapse;

            public GroupItemCollapser(bool collapse)
            {
                _collapse = collapse;
            }

            public void Visit(IGridItem item)
            {
                // Changes only group headers, so the collapsed state of rows is left as it is.
                if (item is IGridGroupItem)
                {
                    item.Collapsed = _collapse;
                }
            }

            public object Reset(object state)
            {
                return null;
            }
        }


        private class OrderVisitor : IGridItemVisitor
        {
            private readonly IGridItemComparer _comparer;
            private IGridRowItem _lastRowItem;
            private bool _isOrdered = true;

            public OrderVisitor(IGridItemComparer comparer)
            {
                _comparer = comparer;
            }

            public bool IsOrdered
            {
                get { return _isOrdered; }
            }

            /// <summary>
            /// Swaps in the given last row and hands back the previous one, which lets the walker
            /// save and restore it around each nested list.
            /// </summary>
            public object Reset(object state)
            {
                IGridRowItem last = _lastRowItem;
                _lastRowItem = state as IGridRowItem;
                return last;
            }

            public void Visit(IGridItem item)
            {
                // Once an out-of-order pair has been found, the result stays false and later items
                // are skipped.
                if (!_isOrdered)
                {
                    return;
                }

                IGridRowItem rowItem = item as IGridRowItem;
                if (rowItem != null)
                {
                    if (_lastRowItem != null)
                    {
                        // Each row is compared only with the previous row of the same list.
                        // Example: rows r1 and r2 with linked rows l1 and l2 under r2 compare r1
                        // with r2 and l1 with l2, and after the nested list r2 is restored so the
                        // next sibling r3 is compared with r2.
                        _isOrdered = _comparer.Compare(_lastRowItem, item) <= 0;
                    }
                    _lastRowItem = rowItem;
                }
                else
                {
                    // A group header clears the last row, so the first row after a header is never
                    // compared with a row that came before it.
                    Reset(null);
                }


            }
        }

        #endregion
    }

}
