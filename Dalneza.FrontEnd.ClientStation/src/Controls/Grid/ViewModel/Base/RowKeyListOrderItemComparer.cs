using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base
{
    // If two items are in the _orderedRowKeys then sort them based on their relative position
    // If only one item is in _orderedRowKeys then it sorts ahead of the one that is not
    // If neither item is in _orderedRowKeys then compare their keys where both are comparable
    class RowKeyListOrderItemComparer : IGridItemComparer, IComparer<IGridItem>, IComparer<IGridRowItem>
    {
        List<Object> _orderedRowKeys;
        public RowKeyListOrderItemComparer(List<object> orderedRowKeys)
        {
            _orderedRowKeys = orderedRowKeys;
        }
        public bool IsActive()
        {
            return true;
        }
        public bool IsComparingByColumn(string PropertyName)
        {
            return false;
        }
        public IGridItemComparer CopyWithColumnRemoved(string PropertyName)
        {
            return this;
        }
        public int Compare(IGridItem item1, IGridItem item2)
        {
            IGridRowItem row1 = item1 as IGridRowItem;
            IGridRowItem row2 = item2 as IGridRowItem;
            // Anything that is not a row compares as equal, so it keeps no defined place relative
            // to rows.
            if (row1 == null || row2 == null)
                return 0;
            return Compare(row1, row2);
        }
        public int Compare(IGridRowItem row1, IGridRowItem row2)
        {
            object item1 = row1.ItemKey;
            object item2 = row2.ItemKey;

            // Contains and IndexOf are linear scans, so each comparison costs time proportional to
            // the key list length.
            bool contains1 = _orderedRowKeys.Contains(item1);
            bool contains2 = _orderedRowKeys.Contains(item2);

            // Neither item is in _orderedRowKeys
            if (!contains1 && !contains2)
            {
                // Order by the keys themselves where possible
                IComparable i1 = item1 as IComparable;
                IComparable i2 = item2 as IComparable;
                // Keys of different comparable types may throw from CompareTo; keys that are not
                // comparable are treated as equal.
                if (i1 != null && i2 != null)
                    return i1.CompareTo(i2);
                return 0;
            }

            // Only one item is in _orderedRowKeys
            // That item sorts first
            if (contains1 && !contains2)
            {
                return -1;
            }
            if (!contains1 && contains2)
            {
                return 1;
            }

            // Both items are in _orderedRowKeys
            // Return based on their relative positions
            else
            {
                // IndexOf uses the first occurrence, so a key listed twice sorts by its earliest
                // position.
                int index1 = _orderedRowKeys.IndexOf(item1);
                int index2 = _orderedRowKeys.IndexOf(item2);
                return index1.CompareTo(index2);
            }


        }
    }
}
