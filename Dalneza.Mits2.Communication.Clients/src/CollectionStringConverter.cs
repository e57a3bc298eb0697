/*
 * Converts between collections and strings delimited by a comma, colon or semicolon, for any
 * element type. Parsing splits on one separator and maps each piece through a caller-supplied
 * function; formatting joins each element's ToString with the separator. Parsing accepts a
 * semicolon, while formatting offers only comma and colon.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Dalneza.Mits2.Communication.Clients
{
    internal static class CollectionStringConverter<T>
    {
        private const char CommaSeparator = ',';
        private const char ColonSeparator = ':';
        private const char SemiColonSeparator = ';';

        internal static IEnumerable<T> ConvertFromCommaString(string contentString, Func<string, T> fromString)
        {
            return ConvertFromString(contentString, fromString, CommaSeparator);
        }

        internal static IEnumerable<T> ConvertFromColonString(string contentString, Func<string, T> fromString)
        {
            return ConvertFromString(contentString, fromString, ColonSeparator);
        }

        internal static IEnumerable<T> ConvertFromSemiColonString(string contentString, Func<string, T> fromString)
        {
            return ConvertFromString(contentString, fromString, SemiColonSeparator);
        }

        /// <summary>
        /// Nothing is split or converted until the result is enumerated, and each enumeration
        /// splits again. Null or empty input yields no items. Empty pieces are still passed on, so
        /// "a,,b" calls fromString with "a", "" and "b".
        /// </summary>
        private static IEnumerable<T> ConvertFromString(string contentString, Func<string, T> fromString, char separator)
        {
            if (!String.IsNullOrEmpty(contentString))
            {
                String[] arr = contentString.Split(separator);
                foreach (String argItem in arr)
                {
                    yield return fromString(argItem);
                }
            }
        }

        public static string ConvertToCommaString(IEnumerable<T> collection)
        {
            return ConvertToString(collection, CommaSeparator);
        }

        public static string ConvertToColonString(IEnumerable<T> collection)
        {
            return ConvertToString(collection, ColonSeparator);
        }

        /// <summary>
        /// A null collection gives an empty string, and a null element throws on ToString. For [1,
        /// 2, 3] with a colon the result is "1:2:3".
        /// </summary>
        private static string ConvertToString(IEnumerable<T> collection, char seperator)
        {
            if (collection == null)
                return String.Empty;

            StringBuilder sb = new StringBuilder();
            bool isFirst = true;
            foreach (T item in collection)
            {
                if (!isFirst)
                {
                    sb.Append(seperator);
                }
                else
                {
                    isFirst = false;
                }

                sb.Append(item.ToString());
          }

            return sb.ToString();
        }
    }
}
