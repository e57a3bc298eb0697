/*
 * Abstract base for collection types that offer IList<T> plus List<T>-style helpers such as Sort,
 * BinarySearch, Find, FindAll and Exists, all forwarded to one private List<T>. Every member that
 * changes the contents or their order calls CheckReadOnly from FreezableObject first. Reads and
 * searches do not call it. Derived classes reach the storage through InnerList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// A base class for list styled classes, where list operations are delegated to an
    /// internal List instance.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    public abstract class ListBase<T> : FreezableObject, IList<T>
    {
        /// <summary>
        /// Assigned once in a constructor and never replaced, though its contents change.
        /// </summary>
        private readonly List<T> _list;

        protected ListBase()
        {
            _list = new List<T>();
        }

        protected ListBase(int capacity)
        {
            _list = new List<T>(capacity);
        }

        protected ListBase(IEnumerable<T> range)
        {
            _list = new List<T>(range);
        }


        /// <summary>
        /// With takeOwnership, the caller's list becomes the backing store itself, so both see the
        /// same items from then on. Otherwise a shallow copy is taken. A null source throws
        /// ArgumentNullException.
        /// </summary>
        protected ListBase(List<T> source, bool takeOwnership)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (takeOwnership)
            {
                _list = source;
            }
            else
            {
                _list = new List<T>(source);
            }
        }

        /// <summary>
        /// Changes made directly through this list do not pass through CheckReadOnly.
        /// </summary>
        protected List<T> InnerList { get { return _list; } }

        /// <summary>
        /// CheckReadOnly runs once, before any item is added. Items are then appended one at a time
        /// in enumeration order.
        /// </summary>
        public void AddRange(IEnumerable<T> range)
        {
            CheckReadOnly();
            foreach (var item in range)
            {
                InnerList.Add(item);
            }
        }

        public void Sort()
        {
            CheckReadOnly();
            InnerList.Sort();
        }

        public void Sort(Comparison<T> comparison)
        {
            CheckReadOnly();
            InnerList.Sort(comparison);
        }

        public void Sort(IComparer<T> comparer)
        {
            CheckReadOnly();
            InnerList.Sort(comparer);
        }

        /// <summary>
        /// Assumes the list is already sorted by the same ordering. Following
        /// List&lt;T&gt;.BinarySearch, a missing item yields the bitwise complement of its
        /// insertion point: -3 means it belongs at index 2.
        /// </summary>
        public int BinarySearch(T item)
        {
            return InnerList.BinarySearch(item);
        }

        public int BinarySearch(T item, IComparer<T> comparer)
        {
            return InnerList.BinarySearch(item, comparer);
        }

        public T Find(Predicate<T> match)
        {
            return InnerList.Find(match);
        }

        public int FindIndex(Predicate<T> match)
        {
            return InnerList.FindIndex(match);
        }

        public int FindLastIndex(Predicate<T> match)
        {
            return InnerList.FindLastIndex(match);
        }

        /// <summary>
        /// Appends matches to result without clearing it first and returns how many this call
        /// added, so repeated calls accumulate.
        /// </summary>
        public int FindAll(Predicate<T> match, ICollection<T> result)
        {
            var count = 0;
            foreach (var item in InnerList)
            {
                if (match(item))
                {
                    result.Add(item);
                    ++count;
                }
            }
            return count;
        }

        public bool Exists(Predicate<T> match)
        {
            return InnerList.Exists(match);
        }

        #region Implementation of IList<T>

        public int IndexOf(T item)
        {
            return InnerList.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            CheckReadOnly();
            InnerList.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            CheckReadOnly();
            InnerList.RemoveAt(index);
        }

        public T this[int index]
        {
            get { return InnerList[index]; }
            set
            {
                CheckReadOnly();
                InnerList[index] = value;
            }
        }

        public void Add(T item)
        {
            CheckReadOnly();
            InnerList.Add(item);
        }

        public void Clear()
        {
            CheckReadOnly();
            InnerList.Clear();
        }

        public bool Contains(T item)
        {
            return InnerList.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            InnerList.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return InnerList.Count; }
        }

        public bool Remove(T item)
        {
            CheckReadOnly();
            return InnerList.Remove(item);
        }

        /// <summary>
        /// Returns List&lt;T&gt;'s struct enumerator; foreach over a ListBase binds to this method,
        /// while the explicit interface versions below serve callers holding interface references.
        /// </summary>
        public List<T>.Enumerator GetEnumerator()
        {
            return InnerList.GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return InnerList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return InnerList.GetEnumerator();
        }

        #endregion
    }

}
