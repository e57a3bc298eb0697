/*
 * Collection helpers. FormatList joins items into one string, and BinarySearch finds a key in a
 * sorted IList by comparing a key projected from each item.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    internal static class AlgorithmsEx
    {
        /// <summary>Formats a separated list from a collection.</summary>
        public static string FormatList<T>(string separator, IEnumerable<T> collection)
        {
            return FormatList<T>(separator, collection, null);
        }

        /// <summary>Formats a separated list from a collection.</summary>
        public static string FormatList<T>(string separator, IEnumerable<T> collection, Converter<T,string> converter)
        {
            // A null collection gives an empty string. The separator goes only between items and a
            // null separator becomes one space, so [1, null, 3] with ", " gives "1, <null>, 3".
            if (collection == null)
                return "";

            StringBuilder sb = new StringBuilder();
            foreach (T v in collection)
            {
                // Separator placement tests the length built so far, so leading items that format
                // to empty strings get no separator after them.
                if (sb.Length > 0)
                    sb.Append(separator ?? " ");

                if (converter != null)
                    sb.Append(converter(v) ?? "<null>");
                else
                    sb.Append(v != null ? v.ToString() : "<null>");
            }

            return sb.ToString();
        }


        /// <summary>
        /// Requires the list to be sorted by conv(item) under c, which defaults when null. Returns
        /// the index of a match, or the bitwise complement of the insertion point; keys [1,3,5]
        /// searched for 4 give ~2, which is -3.
        /// </summary>
        public static int BinarySearch<T, TKey>(IList<T> a, TKey key, Converter<T,TKey> conv, IComparer<TKey> c)
        {
            if (c == null)
            {
                c = Comparer<TKey>.Default;
            }
            int lo = 0;
            int hi = a.Count - 1;
            while (lo <= hi)
            {
                int i = lo + ((hi - lo) / 2);

                T item = a[i];
                TKey midKey = conv(item);
                int result = c.Compare(midKey, key);
                if (result < 0)
                    lo = i + 1;
                else if (result > 0)
                    hi = i - 1;
                else
                    return i;
            }
            return ~lo;
        }

        public static int BinarySearch<T, TKey>(IList<T> a, TKey key, Converter<T, TKey> conv)
        {
            return BinarySearch(a, key, conv, null);
        }
    }
}
