using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base
{
    // A Sorted List that implements the following:
    // You call Add with a new item.  It is placed in order in the list as defined by the provided Comparer
    // If no comparer is provided then it is placed at the end of the list
    // All comparisons can be done directly on the sorted list
    //
    // Sort() will sort the list as defined by the Comparer
    // This is typically just an indexer comparer but can be any arbitrary order.
    // Sort() can only be done by specifying a comparer, there is no other way
    // There is no need to Sort() after an Add with a comparer since Add maintains the sort order
    //
    // Unsort() will revert to the default order: the order items were added in,
    // or the order retained by the last call to RetainCurrentOrderAsDefault().
    //
    // So
    // - Sorting by the current comparer is achieved by calling Sort(comparer)
    // - Dynamically adding to the list will automatically maintain the sort order
    // - Setting a new sort order is achieved by resorting the list
    // - The default sort order is just to restore items to the order they were added
    // - Unsort() will revert to this order
    // - To redefine Unsort() you call RetainCurrentOrderAsDefault()
    // - MoveItemToBefore/MoveItemToAfter(fromIndex, toIndex) are specialized ways to move an item from one index to another
    public class TriStateSortedList<T> : IList<T>
    {
        // The default order.  Sort() leaves this order unchanged.
        List<T> _unsortedList = new List<T>();

        // sorted list
        // When no comparer is provided to Add the item is appended to the end.
        List<T> _sortedList = new List<T>();

        // Resort the sorted list according to the comparer
        public void Sort(IComparer<T> comparer)
        {
            // Only the visible order changes; the default order kept for Unsort is untouched.
            _sortedList.Sort(comparer);
        }

        // Reset the list back to its unsorted position
        public void Unsort()
        {
            // Copies the default order, so later sorts and moves never change what Unsort
            // restores.
            _sortedList = new List<T>(_unsortedList);
        }

        /// <summary>
        /// Returns the live internal list, not a copy; changes through it bypass the default order.
        /// </summary>
        public List<T> ToList() { return _sortedList; }

        /// <summary>
        /// Walks past every item that is not greater than the new one, so the new item goes after
        /// its equals; for example inserting 2 into 1,2,3 gives 1,2,2,3 with the new 2 second.
        /// </summary>
        public void Add(T item, IComparer<T> comparer)
        {
            // Always appended to the default order, whatever the comparer, so Unsort shows items
            // in arrival order.
            _unsortedList.Add(item);
            int insertIndex = _sortedList.Count;
            // We must specifcally go through this because the _sortedList.Add() method 
            // ignores the comparer
            if (comparer != null)
            {
                insertIndex = 0;
                for (int i = 0; i < _sortedList.Count; i++)
                {
                    if (comparer.Compare(_sortedList[i], item) > 0)
                        break;
                    insertIndex = i + 1;
                }
            }
            _sortedList.Insert(insertIndex, item);
        }

        public int IndexOf(T item)
        {
            return _sortedList.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public T this[int index]
        {
            get
            {
                return _sortedList[index];
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public void Add(T item)
        {
            Add(item, null);
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(T item)
        {
            return _sortedList.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        public int Count
        {
            get { return _sortedList.Count; }
        }

        public bool IsReadOnly
        {
            get { throw new NotSupportedException(); }
        }

        public bool Remove(T item)
        {
            _unsortedList.Remove(item);
            // Removes from both lists so Unsort cannot bring a removed item back; only the first
            // equal item is removed from each.
            return _sortedList.Remove(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _sortedList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _sortedList.GetEnumerator();
        }

        public void RetainCurrentOrderAsDefault()
        {
            // Takes a copy, so later sorts do not alter the new default.
            _unsortedList = new List<T>(_sortedList);
        }
        // Moves the item at the from index to either before or after the item at the to index
        public void MoveItemToBefore(int fromIndex, int toIndex)
        {
            MoveItem(fromIndex, toIndex, false);
        }
        public void MoveItemToAfter(int fromIndex, int toIndex)
        {
            MoveItem(fromIndex, toIndex, true);
        }
        /// <summary>
        /// Moves change only the visible order; call RetainCurrentOrderAsDefault to keep them
        /// across Unsort.
        /// </summary>
        private void MoveItem(int fromIndex, int toIndex, bool moveToAfter)
        {
            if (fromIndex < 0 || fromIndex >= _sortedList.Count)
                throw new ArgumentException("Invalid fromIndex");
            if (toIndex < 0 || toIndex >= _sortedList.Count)
                throw new ArgumentException("Invalid toIndex");

            // Moving an item before or after itself leaves it where it is.
            if (fromIndex == toIndex)
                return;
            T item = _sortedList[fromIndex];
            _sortedList.RemoveAt(fromIndex);
            // After removal every index above fromIndex shifts down one; for example moving index
            // 1 before index 3 in a,b,c,d removes b, targets index 2, and gives a,c,b,d.
            if (fromIndex <= toIndex)
                toIndex--;
            // After adds one so the item lands just past the target; moving index 1 after index 3
            // in a,b,c,d gives a,c,d,b.
            if (moveToAfter)
                toIndex++;
            _sortedList.Insert(toIndex, item);
        }
    }
}
