/*
 * Looks up a key, returning the caller's default, or the type's default, when the key is absent.
 */
using System.Collections.Generic;

namespace System
{
    public static class DictionaryExtensions
    {
        public static TValue SafeGetValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            return dictionary.ContainsKey(key) ? dictionary[key] : defaultValue;
        }
    }
}
