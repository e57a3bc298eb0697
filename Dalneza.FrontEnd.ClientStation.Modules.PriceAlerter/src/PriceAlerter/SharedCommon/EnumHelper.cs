/*
 * Wraps Enum.Parse so that a failed parse returns false instead of throwing. The overload with two
 * arguments matches names case-sensitively.
 */
using System;

namespace Dalneza.PriceAlerter.SharedCommon
{
    public abstract class EnumHelper
    {
        public static bool TryParse<T>(string value, out T result) where T : struct
        {
            return TryParse<T>(value, out result, false);
        }

        public static bool TryParse<T>(string value, out T result, bool ignoreCase) where T : struct
        {
            result = new T();
            try
            {
                result = (T)System.Enum.Parse(typeof(T), value, ignoreCase);
                return true;
            }
            catch { }
            // Any exception, such as one from a null, empty or unknown name or a non-enum T, ends
            // here with result left at default(T).
            return false;
        }
    }
}
