/*
 * Turns a comma- or semicolon-separated list of enum names or numbers into an array of T, parsed
 * case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    internal static class ParseHelper
    {
        public static T[] ParseToEnumArray<T>(string values)
        {
            // The signature has no enum constraint, so T is checked here at run time.
            if (!typeof(T).IsSubclassOf(typeof(Enum)))
            {
                throw new InvalidOperationException("ParseToEnumArray requires enum type input");
            }
            T[] orderTypes = null;
            if (!string.IsNullOrEmpty(values))
            {
                var svArray = values.Split(',', ';');
                var tempList = new List<T>(svArray.Length);
                // Enum.Parse throws on a part that is neither a name nor a number, including an
                // empty part. A number with no defined member, such as "99", passes Parse but is
                // dropped by IsDefined.
                tempList.AddRange(svArray.Select(sv => (T)Enum.Parse(typeof(T), sv, true)).Where(val => Enum.IsDefined(typeof(T), val)));
                if (tempList.Count > 0)
                {
                    orderTypes = tempList.ToArray();
                }
            }
            return orderTypes ?? new T[0];
        }
    }
}
