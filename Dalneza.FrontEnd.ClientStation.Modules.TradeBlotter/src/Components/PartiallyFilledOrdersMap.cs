/*
 * Stores partial-fill groups keyed by Id, together with a running count of the groups that
 * currently have linked children, which backs HasLinkedItems. The count changes when groups are
 * added, removed, replaced or cleared, and it also rises through each group's
 * OnFirstLinkedItemAppeared. Every stored group must therefore stay subscribed for the count to
 * track it.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class PartiallyFilledOrdersMap
    {

        /// <summary>
        /// Counts groups that have children, not individual fills.
        /// </summary>
        private int _partialFillCount;
        private Dictionary<int, PartiallyFilledOrdersInfo> _partiallyFilledOrdersMap;

        public bool HasLinkedItems
        {
            get{ return (_partialFillCount > 0); }
        }

        public int PartialFillCount
        {
            get { return _partialFillCount; }
        }

        public PartiallyFilledOrdersMap()
        {
            _partiallyFilledOrdersMap = new Dictionary<int, PartiallyFilledOrdersInfo>();
            _partialFillCount = 0; 
        }

        public void Add(int key, PartiallyFilledOrdersInfo value)
        {
            if (value.HasLinkedItems)
            {
                _partialFillCount++;
            }
            // The subscription lets a group that gains its first child later raise the count
            // without being added again.
            value.OnFirstLinkedItemAppeared += value_OnFirstLinkedItemAppeared;
            _partiallyFilledOrdersMap.Add(key, value);
        }

        public bool ContainsKey(int key)
        {
            return _partiallyFilledOrdersMap.ContainsKey(key);
        }

        public ICollection<int> Keys
        {
            get { return _partiallyFilledOrdersMap.Keys; }
        }

        public bool Remove(int key)
        {
            // Indexing throws KeyNotFoundException for an unknown key, so this method never gets
            // as far as returning false; the group is unsubscribed before it leaves the map.
            _partiallyFilledOrdersMap[key].OnFirstLinkedItemAppeared -= value_OnFirstLinkedItemAppeared;
            if (_partiallyFilledOrdersMap[key].HasLinkedItems)
            {
                _partialFillCount--;
            }
            return _partiallyFilledOrdersMap.Remove(key);
        }

        public bool TryGetValue(int key, out PartiallyFilledOrdersInfo value)
        {
            return _partiallyFilledOrdersMap.TryGetValue(key, out value); 
        }

        public ICollection<PartiallyFilledOrdersInfo> Values
        {
            get { return _partiallyFilledOrdersMap.Values; }
        }

        public PartiallyFilledOrdersInfo this[int key]
        {
            get
            {
                return _partiallyFilledOrdersMap[key];
            }
            set
            {
                // The getter throws for a missing key, so the setter can only replace existing
                // entries, and assigning the same instance leaves the subscription and the count
                // unchanged.
                if (_partiallyFilledOrdersMap[key] == value)
                {
                    _partiallyFilledOrdersMap[key] = value;
                }
                else
                {
                    // The old group is detached and its share of the count removed before the new
                    // group is subscribed and counted.
                    _partiallyFilledOrdersMap[key].OnFirstLinkedItemAppeared -= value_OnFirstLinkedItemAppeared;
                    if (_partiallyFilledOrdersMap[key].HasLinkedItems)
                    {
                        _partialFillCount--;
                    }
                    _partiallyFilledOrdersMap[key] = value;
                    value.OnFirstLinkedItemAppeared += value_OnFirstLinkedItemAppeared;
                    if (value.HasLinkedItems)
                    {
                        _partialFillCount++;
                    }
                }
            }
        }

        public void Clear()
        {
            foreach (PartiallyFilledOrdersInfo info in Values)
            {
                info.OnFirstLinkedItemAppeared -= value_OnFirstLinkedItemAppeared;
            }
            // The count is reset rather than decremented, because every group is dropped.
            _partialFillCount = 0; 
            _partiallyFilledOrdersMap.Clear();
        }

        void value_OnFirstLinkedItemAppeared(object sender, EventArgs e)
        {
            _partialFillCount++;
        }

        public override string ToString()
        {
            string retVal = string.Empty;
            int[] keys = new int[Keys.Count];
            Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            { 
                // Each group is formatted through its own ToString.
                retVal +=  string.Format("Key: {0}\t\t--> Value: [{1}]\r\n", keys[i], this[keys[i]]);
            }

            return retVal; 
        }

    }
}
