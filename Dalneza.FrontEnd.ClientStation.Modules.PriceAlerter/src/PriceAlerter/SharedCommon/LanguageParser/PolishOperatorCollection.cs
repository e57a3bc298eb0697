using System;
using System.Collections;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.LexicalAnalyzer;

namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser
{
    /// <summary>
    /// Stores a collection of <see cref="PolishOperator"/> objects.
    /// </summary>
    public class PolishOperatorCollection : CollectionBase
    {
        public PolishOperatorCollection()
        {
        }

        /// <summary>
        /// Presizes the list only; the collection still starts empty.
        /// </summary>
        public PolishOperatorCollection(int capacity)
        {
            this.InnerList.Capacity = capacity;
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        public PolishOperator this[int index]
        {
            get
            {
                return (PolishOperator)this.List[index];
            }
            set
            {
                this.List[index] = value;
            }
        }

        public object SyncRoot
        {
            get
            {
                // Returns the collection itself, so locking it uses this instance.
                return this;
            }
        }

        public void Add(PolishOperator value)
        {
            this.List.Add(value);
        }

        public bool Contains(PolishOperator value)
        {
            return this.List.Contains(value);
        }

        public void CopyTo(PolishOperator[] array, int index)
        {
            this.List.CopyTo(array, index);
        }

        public void Insert(int index, PolishOperator value)
        {
            this.List.Insert(index, value);
        }

        public int IndexOf(PolishOperator value)
        {
            return this.List.IndexOf(value);
        }

        /// <summary>
        /// Removes the specified <see cref="PolishOperator"/>
        /// from this collection.
        /// </summary>
        /// <param name="value">
        /// The <see cref="PolishOperator"/> object to remove from the collection.
        /// </param>
        public void Remove(PolishOperator value)
        {
            this.List.Remove(value);
        }

        /// <summary>
        /// Sorts the collection of <see cref="PolishOperator"/> objects using
        /// their default comparison.
        /// </summary>
        public void Sort()
        {
            // Without a comparer, PolishOperator does not implement IComparable, so sorting more
            // than one element throws.
            this.InnerList.Sort();
        }

        /// <summary>
        /// Sorts the collection of <see cref="PolishOperator"/> objects based on
        /// the specified comparer object.
        /// </summary>
        /// <param name="comparer">
        /// The <see cref="IComparer"/> object to use for performing sort.
        /// </param>
        public void Sort(IComparer comparer)
        {
            this.InnerList.Sort(comparer);
        }

        /// <summary>
        /// Sorts a range of polish operators based on the specified comparer object.
        /// </summary>
        /// <param name="index">
        /// Index of range to sort.
        /// </param>
        /// <param name="count">
        /// Number of polish operators to sort.
        /// </param>
        /// <param name="comparer">
        /// The <see cref="IComparer"/> object to use for performing sort.
        /// </param>
        public void Sort(int index, int count, IComparer comparer)
        {
            InnerList.Sort(index, count, comparer);
        }
    }
}
