/*
 * Converts an object to a target type. The object is returned as is when its type is already
 * assignable. Otherwise the source's TypeConverter is tried, then the target type's, both with the
 * invariant culture, and an ArgumentException is thrown when neither supports the conversion. The
 * generic extension casts the result to TTarget.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Dalneza.FrontEnd.ClientStation.Modules.Helpers
{
    internal static class TypeConversion
    {
        public static object Convert(object source, Type targetType)
        {
            // source must be non-null: GetType on null throws NullReferenceException before any
            // converter is tried.
            Type t = source.GetType();
            if (targetType.IsAssignableFrom(t))
            {
                return source;
            }

            TypeConverter sc = TypeDescriptor.GetConverter(source);
            if (sc.CanConvertTo(targetType))
            {
                return sc.ConvertTo(null, CultureInfo.InvariantCulture, source, targetType);
            }


            TypeConverter tc = TypeDescriptor.GetConverter(targetType);
            if (tc.CanConvertFrom(t))
            { 
                return tc.ConvertFrom(null, CultureInfo.InvariantCulture, source);
            }

            throw new ArgumentException("Neither the source nor the target has a TypeConverter that supports the requested conversion.");
        }

        public static TTarget Convert<TTarget>(this object source)
        {
            return (TTarget)Convert(source, typeof(TTarget));
        }
    }
}
