/*
 * Reads column values from ADO.NET DataRow objects or IDataRow abstractions and converts them to
 * typed results. When the row is null, the column is absent or the cell is null or DBNull, the
 * caller's default is returned instead. Each typed overload first calls a SafeGetValue(row,
 * column) lookup that reduces every kind of absence to DBNull.Value, so the converter only needs
 * one Convert.IsDBNull test. DataRow overloads convert with the owning table's Locale. IDataRow
 * overloads, including rows adapted through Wrap, always use the invariant culture. Some overloads
 * map to domain types: InstrumentTypes through int, ExpirationCut from two-letter codes, and any
 * enum through SafeGetEnumValue.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// Helper functions for extracting valus from DataRow.
    /// </summary>
    internal static class DataHelper
    {
        /// <summary>
        /// Adapts a DataRow so it can use the IDataRow overloads below. Those overloads convert
        /// with the invariant culture, not with the table Locale that the DataRow overloads use.
        /// </summary>
        public static IDataRow Wrap(this DataRow row)
        {
            return new DataRowWrapper(row);
        }

        /// <summary>
        /// Holds the row and reports a missing row or missing column as null. The IDataRow
        /// SafeGetValue lookup then turns that null into DBNull.Value.
        /// </summary>
        private class DataRowWrapper : IDataRow
        {
            private readonly DataRow _row;

            public DataRowWrapper(DataRow row)
            {
                _row = row;
            }

            public object GetValue(string columnName)
            {
                // A null row is accepted here because Wrap does not check for it. An unknown
                // column name gives null instead of the ArgumentException the DataRow indexer
                // would throw.
                if (_row == null || !_row.Table.Columns.Contains(columnName))
                {
                    return null;
                }
                return _row[columnName];
            }
        }



        /// <summary>
        /// True only when the row is non-null, the column exists and the cell holds something other
        /// than null or DBNull.
        /// </summary>
        public static bool HasValue(this DataRow row, string columnName)
        {
            var obj = SafeGetValue(row, columnName);
            return obj != null && !Convert.IsDBNull(obj);
        }

        /// <summary>
        /// Returns DBNull.Value for a null row or an unknown column, otherwise the raw cell, which
        /// may itself be DBNull. The column is checked before indexing, so a wrong name yields the
        /// default instead of an exception.
        /// </summary>
        private static object SafeGetValue(DataRow row, string columnName)
        {
            if (row == null)
            {
                return DBNull.Value;
            }
            if (row.Table.Columns.Contains(columnName))
            {
                return row[columnName];
            }
            return DBNull.Value;
        }

        [Conditional("DEBUG")]
        private static void CheckTypeCodes(object obj, IConvertible dv)
        {
        }

        /// <summary>
        /// A present value goes through Convert.ToBoolean with the table's locale; for example,
        /// integer 0 gives false and any nonzero number gives true. A value that cannot convert
        /// throws, because only an absent value yields defaultValue.
        /// </summary>
        public static bool SafeGetValue(this DataRow row, string columnName, bool defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToBoolean(obj, GetLocale(row)));
            }
            return (defaultValue);
        }

        /// <summary>
        /// A string cell such as "42" becomes 42, parsed with the table locale's number format. A
        /// number outside the Int32 range makes Convert throw OverflowException.
        /// </summary>
        public static int SafeGetValue(this DataRow row, string columnName, int defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToInt32(obj, GetLocale(row)));
            }
            return (defaultValue);
        }

        public static long SafeGetValue(this DataRow row, string columnName, long defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToInt64(obj, GetLocale(row)));
            }
            return (defaultValue);
        }

        /// <summary>
        /// Nullable overloads exist only for IDataRow. A missing or DBNull cell returns
        /// defaultValue, which may itself be null, while a present value is converted with the
        /// invariant culture.
        /// </summary>
        public static bool? SafeGetValue(this IDataRow row, string columnName, bool? defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToBoolean(obj, CultureInfo.InvariantCulture));
            }
            return (defaultValue);
        }

        public static int? SafeGetValue(this IDataRow row, string columnName, int? defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToInt32(obj, CultureInfo.InvariantCulture));
            }
            return (defaultValue);
        }

        public static long? SafeGetValue(this IDataRow row, string columnName, long? defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToInt64(obj, CultureInfo.InvariantCulture));
            }
            return (defaultValue);
        }


        /// <summary>
        /// Reads the column through the int overload, passing the enum default as an int, then
        /// casts the result back. The result is not checked against the defined InstrumentTypes
        /// members.
        /// </summary>
        public static InstrumentTypes SafeGetValue(this DataRow row, string columnName, InstrumentTypes defaultValue)
        {
            return ((InstrumentTypes)SafeGetValue(row, columnName, (int)defaultValue));
        }

        /// <summary>
        /// Strings are parsed with the table's Locale, so the same text can give different doubles
        /// for tables with different locales.
        /// </summary>
        public static double SafeGetValue(this DataRow row, string columnName, double defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToDouble(obj, GetLocale(row)));
            }
            return (defaultValue);
        }

        public static byte SafeGetValue(this DataRow row, string columnName, byte defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToByte(obj, GetLocale(row)));
            }
            return (defaultValue);
        }

        public static short SafeGetValue(this DataRow row, string columnName, short defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToInt16(obj, GetLocale(row)));
            }
            return (defaultValue);
        }

        /// <summary>
        /// A non-null cell is formatted with the table locale, so a numeric or date cell comes back
        /// as text in that culture's format. Only an absent value returns defaultValue, which may
        /// be null.
        /// </summary>
        public static string SafeGetValue(this DataRow row, string columnName, string defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToString(obj, GetLocale(row)));
            }
            return (defaultValue);
        }

        public static DateTime SafeGetValue(this DataRow row, string columnName, DateTime defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToDateTime(obj, GetLocale(row)));
            }
            return (defaultValue);
        }

        public static DateTime? SafeGetValue(this IDataRow row, string columnName, DateTime? defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToDateTime(obj, CultureInfo.InvariantCulture));
            }
            return (defaultValue);
        }
        
        public static bool SafeGetValue(this IDataRow row, string columnName, bool defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToBoolean(obj, CultureInfo.InvariantCulture));
            }
            return (defaultValue);
        }

        public static int SafeGetValue(this IDataRow row, string columnName, int defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToInt32(obj, CultureInfo.InvariantCulture));
            }
            return (defaultValue);
        }

        public static long SafeGetValue(this IDataRow row, string columnName, long defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToInt64(obj, CultureInfo.InvariantCulture));
            }
            return (defaultValue);
        }

        /// <summary>
        /// Builds a 64-bit value from two 32-bit columns: the low column supplies the lower four
        /// bytes and the high column the upper four. Both halves are written and read back with
        /// BitConverter, so the byte order cancels out and the result equals low + high × 2^32. For
        /// example, low 1 and high 2 give 8589934593. A high half of 2^31 or more makes the result
        /// negative.
        /// </summary>
        public static long SafeGetValue(this IDataRow row, string columnNameLow, string columnNameHigh, long defaultValue)
        {
            var obj = SafeGetValue(row, columnNameLow);
            if (!Convert.IsDBNull(obj))
            {
                // Convert.ToUInt32 throws on negative or over-range values, so each column must
                // hold a value in 0..4294967295.
                var tempLow = Convert.ToUInt32(obj, CultureInfo.InvariantCulture);
                obj = SafeGetValue(row, columnNameHigh);
                if (!Convert.IsDBNull(obj))
                {
                    var tempHigh = Convert.ToUInt32(obj, CultureInfo.InvariantCulture);
                    byte[] ret = new byte[sizeof(long)];
                    Buffer.BlockCopy(BitConverter.GetBytes(tempLow), 0, ret, 0, sizeof(uint));
                    Buffer.BlockCopy(BitConverter.GetBytes(tempHigh), 0, ret, sizeof(uint), sizeof(uint));
                    long value = BitConverter.ToInt64(ret, 0);
                    return value;
                }
                // With no high column, the low half is returned alone as a non-negative value. If
                // the low column is missing, defaultValue is returned even when the high column
                // has a value.
                return tempLow;
            }
            return (defaultValue);
        }


        public static InstrumentTypes SafeGetValue(this IDataRow row, string columnName, InstrumentTypes defaultValue)
        {
            return ((InstrumentTypes)SafeGetValue(row, columnName, (int)defaultValue));
        }

        public static double SafeGetValue(this IDataRow row, string columnName, double defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToDouble(obj, CultureInfo.InvariantCulture));
            }
            return (defaultValue);
        }

        public static byte SafeGetValue(this IDataRow row, string columnName, byte defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToByte(obj, CultureInfo.InvariantCulture));
            }
            return (defaultValue);
        }

        public static short SafeGetValue(this IDataRow row, string columnName, short defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToInt16(obj, CultureInfo.InvariantCulture));
            }
            return (defaultValue);
        }

        public static string SafeGetValue(this IDataRow row, string columnName, string defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToString(obj, CultureInfo.InvariantCulture));
            }
            return (defaultValue);
        }

        public static DateTime SafeGetValue(this IDataRow row, string columnName, DateTime defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (Convert.ToDateTime(obj, CultureInfo.InvariantCulture));
            }
            return (defaultValue);
        }

        /// <summary>
        /// Only a cell that already holds a Guid is returned. Any other type, including a GUID
        /// written as a string, falls back to defaultValue without throwing.
        /// </summary>
        public static Guid SafeGetValue(this IDataRow row, string columnName, Guid defaultValue)
        {
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                if (obj is Guid)
                {
                    return (Guid)obj;
                }
            }
            return (defaultValue);
        }

        /// <summary>
        /// Reads the column as a string, which is empty when absent, and matches it
        /// case-insensitively against fixed two-letter codes. For example, "NY" and "ny" both give
        /// New_York. An empty or unrecognised code returns defaultValue.
        /// </summary>
        public static ExpirationCut SafeGetValue(this IDataRow row, string columnName, ExpirationCut defaultValue)
        {
            string tempString = SafeGetValue(row, columnName, "");
            if (String.Compare(tempString, "ny", StringComparison.InvariantCultureIgnoreCase) == 0)
                return (ExpirationCut.New_York);
            if (String.Compare(tempString, "tk", StringComparison.InvariantCultureIgnoreCase) == 0)
                return (ExpirationCut.Tokyo);
            if (String.Compare(tempString, "wr", StringComparison.InvariantCultureIgnoreCase) == 0)
                return (ExpirationCut.Wellington);
            if (String.Compare(tempString, "bd", StringComparison.InvariantCultureIgnoreCase) == 0)
                return (ExpirationCut.Ballard_Dubai);
            if (String.Compare(tempString, "pm", StringComparison.InvariantCultureIgnoreCase) == 0)
                return (ExpirationCut.Paris_Moscow);
            if (String.Compare(tempString, "tr", StringComparison.InvariantCultureIgnoreCase) == 0)
                return (ExpirationCut.Tallin_Riga);
            if (String.Compare(tempString, "mx", StringComparison.InvariantCultureIgnoreCase) == 0)
                return (ExpirationCut.Mexico);
            if (String.Compare(tempString, "mw", StringComparison.InvariantCultureIgnoreCase) == 0)
                return (ExpirationCut.Melbourne_Wellington);
            if (String.Compare(tempString, "ux", StringComparison.InvariantCultureIgnoreCase) == 0)
                return (ExpirationCut.UxBridge);
            return (defaultValue);
        }

        /// <summary>
        /// Returns defaultValue unchanged when T is not an enum. String cells are parsed
        /// case-insensitively. Other values are converted to long and mapped with Enum.ToObject,
        /// which accepts numbers that have no defined member: 99 yields (T)99.
        /// </summary>
        public static T SafeGetEnumValue<T>(this IDataRow row, string columnName, T defaultValue) where T : struct, IConvertible, IComparable, IFormattable
        {
            var enumType = typeof(T);
            var ret = defaultValue;
            if (enumType.IsEnum)
            {
                // Only ArgumentException is swallowed, leaving the default in place. Other
                // exceptions, such as those from Convert.ToInt64 on a value it cannot convert,
                // reach the caller.
                try
                {
                    var val = SafeGetValue(row, columnName);
                    var srcType = val?.GetType();
                    if (srcType != null && srcType != typeof(DBNull))
                    {
                        var sv = val as string;
                        if (sv != null)
                        {// string value
                            T tempRes;
                            // TryParse acts as the guard, so an unknown name leaves the default in
                            // place. Parse then repeats the same case-insensitive parse to produce
                            // the value.
                            if (Enum.TryParse(sv, true, out tempRes))
                            {
                                ret = (T)Enum.Parse(enumType, sv, true);
                            }
                        }
                        else
                        {
                            var lval = Convert.ToInt64(val);
                            ret = (T)Enum.ToObject(enumType, lval);
                        }
                    }
                }
                catch (ArgumentException)
                {
                }
            }
            return ret;
        }

        /// <summary>
        /// The value converted to T, or the default for a missing or null value.
        /// </summary>
        public static T SafeGetValue<T>(this IDataRow row, string columnName, T defaultValue = default(T))
        {
            // Converts with Convert.ChangeType and the invariant culture, and throws if the value
            // cannot become T. When the default's type exactly matches one of the non-generic
            // overloads above, C# overload resolution picks that overload instead of this one.
            var obj = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(obj))
            {
                return (T)Convert.ChangeType(obj, typeof(T), CultureInfo.InvariantCulture);
            }
            return (defaultValue);
        }

        /// <summary>
        /// Get a value by a specified column from a row.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnName"></param>
        /// <returns>A value, or DBNull if the column is not present</returns>
        public static object SafeGetValue(this IDataRow row, string columnName)
        {
            // A null row and a cell that GetValue reports as null are both turned into
            // DBNull.Value. Callers therefore need only one Convert.IsDBNull test.
            if (row == null)
            {
                return DBNull.Value;
            }
            var value = row.GetValue(columnName);
            if (value == null || Convert.IsDBNull(value))
            {
                return DBNull.Value;
            }
            return value;
        }

        /// <summary>
        /// Unlike the lookup above, this calls GetValue directly, so row must not be null. A
        /// missing column reports false through the wrapper's null result.
        /// </summary>
        public static bool HasValue(this IDataRow row, string columnName)
        {
            var obj = row.GetValue(columnName);
            return obj != null && !Convert.IsDBNull(obj);
        }

        #region IFormatProvider retrieval

        /// <summary>
        /// Supplies the format provider for the DataRow overloads: the table's Locale when the row
        /// belongs to a table, otherwise the thread's current culture.
        /// </summary>
        private static CultureInfo GetLocale(DataRow row)
        {
            CultureInfo ret = CultureInfo.CurrentCulture;
            if (row != null && row.Table != null)
            {
                ret = row.Table.Locale;
            }
            return ret;
        }

        #endregion

    }
}
