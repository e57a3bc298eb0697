using System;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients.Internal.Extensions
{
    internal static class CollectionExtensions
    {
        /// <summary>
        /// Add a range of items to ICollection.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> e)
        {
            // A null target throws, while a null source is ignored on the slow path below.
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // Is this a list; it's a quicker method in that case.
            List<T> l = collection as List<T>;
            if (l != null)
            {
                // List<T>.AddRange throws ArgumentNullException for a null e, unlike the loop
                // below.
                l.AddRange(e);
                return;
            }
            // Otherwise do it the slow way; Unless source is null.
            if (e != null)
            {
                foreach (T item in e)
                {
                    collection.Add(item);
                }
            }
        }
    }
}
