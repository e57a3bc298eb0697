/*
 * Keeps AllocationKeyInfo objects in an indexed list keyed by their integer Id, with the same
 * freeze-by-copy AsReadOnly as the account list. It also supplies a comparer that orders entries
 * by Name under the current culture's string rules.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public sealed class AllocationKeyInfoList : IndexedListBase<int, AllocationKeyInfo>
    {
        public AllocationKeyInfoList()
        {
        }

        public AllocationKeyInfoList(int capacity)
            : base(capacity)
        {
        }

        public AllocationKeyInfoList(IEnumerable<AllocationKeyInfo> source)
            : base(source)
        {
        }

        /// <summary>
        /// Returns itself when already read-only; otherwise the original stays writable, and a
        /// separate list built from its current items is marked read-only and returned.
        /// </summary>
        public AllocationKeyInfoList AsReadOnly()
        {
            if (IsReadOnly)
            {
                return this;
            }
            else
            {
                AllocationKeyInfoList allocationKeyInfoList = new AllocationKeyInfoList(this);
                allocationKeyInfoList.MakeReadOnly();
                return allocationKeyInfoList;
            }
        }

        protected override int GetKey(AllocationKeyInfo allocationKeyInfo)
        {
            return allocationKeyInfo.Id;
        }
    }

    class AllocationKeyInfoComparer : IComparer<AllocationKeyInfo>
    {
        enum ComparerMode
        {
            NameCurrentCulture
        }

        ComparerMode _mode;

        private AllocationKeyInfoComparer(ComparerMode mode)
        {
            _mode = mode;
        }

        /// <summary>
        /// Each access creates a new comparer instance rather than sharing one.
        /// </summary>
        internal static AllocationKeyInfoComparer NameCurrentCultureComparer { get { return new AllocationKeyInfoComparer(ComparerMode.NameCurrentCulture); } }
        public int Compare(AllocationKeyInfo x, AllocationKeyInfo y)
        {
            switch (_mode)
            {
                case ComparerMode.NameCurrentCulture:
                    // Ordering follows the thread's current culture, so the same names can sort
                    // differently under different culture settings.
                    return string.Compare(x.Name, y.Name, StringComparison.CurrentCulture);
                default:
                    throw new ArgumentException("Argument ComparerMode unknown: " + _mode, "ComparerMode");
            }
        }
    }
}
