/*
 * Static helpers over ADO.NET data in two groups: tab-separated text dumps of tables, views and
 * rows, and typed SafeGetValue readers. Each reader goes through a private SafeGetValue that
 * returns DBNull for a null row or a missing column. Those cases, and cells that really hold
 * DBNull, all return the caller's default. Present values go through Convert using the owning
 * table's Locale, or the current culture when no table is reachable. Enum overloads reuse the int
 * reader and cast.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Text;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	public class DataHelper
	{
		/// <summary>
		/// Creates a string of names of the columns in a table.
		/// Each column name is single-quoted and separated by a tab.
		/// The string starts with NewLine
		/// </summary>
		/// <param name="table">table to create names from</param>
		/// <returns>string of column names</returns>
		public static string ColumnsToString(DataTable table)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Environment.NewLine);
			foreach (DataColumn dc in table.Columns)
			{
				sb.AppendFormat("'{0}'", dc.ColumnName);
				// A trailing tab also follows the last name.
				sb.Append("\t");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Creates a string of all the values in a row in the Table.
		/// Each value is single-quoted and separated by a tab.
		/// Use together with ColumnsToString to produce a grid.
		/// </summary>
		/// <param name="table">table to create list from</param>
		/// <param name="index">index of row to create list from</param>
		/// <returns>list of values in the row</returns>
		public static string RowToString(DataTable table, int index)
		{
			StringBuilder sb = new StringBuilder();
			foreach (DataColumn dc in table.Columns)
			{
				// A value shorter than its column name is left-padded to the name's length so it
				// lines up under the ColumnsToString header. Column 'Price' with value '7' gives
				// four spaces before '7'.
				int len = dc.ColumnName.Length;
				// An index out of range throws. A DBNull cell prints as an empty quoted string.
				string tmp = table.Rows[index][dc.ColumnName].ToString();
				if (tmp.Length < len)
				{
					sb.AppendFormat(new string(' ', len - tmp.Length) + "'{0}'", tmp);
				}
				else
				{
					sb.AppendFormat("'{0}'", tmp);
				}
				sb.Append("\t");
			}
			return sb.ToString();
		}

		public static string RowToString(DataView view, int index)
		{
			StringBuilder sb = new StringBuilder();
			// Rows are taken in the view's order and filter, while columns come from the
			// underlying table.
			foreach (DataColumn dc in view.Table.Columns)
			{
				int len = dc.ColumnName.Length;
				string tmp = view[index][dc.ColumnName].ToString();
				if (tmp.Length < len)
				{
					sb.AppendFormat(new string(' ', len - tmp.Length) + "'{0}'", tmp);
				}
				else
				{
					sb.AppendFormat("'{0}'", tmp);
				}
				sb.Append("\t");
			}
			return sb.ToString();
		}

        /// <summary>
        /// Builds two lines, quoted names and then quoted values. Each cell is padded after its
        /// quotes to the wider of name and value so the columns align. A null row yields an empty
        /// string.
        /// </summary>
        public static string RowToString(DataRow row)
        {
            if (row == null)
                return "";
            var sb = new StringBuilder();
            var sb2 = new StringBuilder();
            foreach (DataColumn dc in row.Table.Columns)
            {
                int len = dc.ColumnName.Length;
                string tmp = row[dc.ColumnName].ToString();
                // Column 'Id' with value '12345' pads the name with three spaces; pad2 below pads
                // the value when the name is the longer one.
                string pad = len < tmp.Length ? new string(' ', (tmp.Length - len)) : "";
                sb.AppendFormat("'{0}'{1} ", dc.ColumnName, pad);
                string pad2 = tmp.Length < len ? new string(' ', (len - tmp.Length)) : "";
                sb2.AppendFormat("'{0}'{1} ", tmp, pad2);
            }
            sb.Append(Environment.NewLine);
            // The string concatenation calls ToString on sb.
            return sb + sb2.ToString();
        }

        /// <summary>
        /// Central lookup: returns DBNull for a null row or an absent column, otherwise the raw
        /// cell, which may itself be DBNull.
        /// </summary>
        private static object SafeGetValue(DataRow row, string columnName)
        {
            if (row == null)
                return DBNull.Value;
            if (row.Table.Columns.Contains(columnName))
                return row[columnName];
            else
                return DBNull.Value;
        }

        [Conditional("DEBUG")]
        private static void CheckTypeCodes(object obj, IConvertible dv)
        {
        }

        /// <summary>
        /// Only DBNull maps to the default. A present but unconvertible value, such as text that
        /// isn't a boolean, throws from Convert.
        /// </summary>
        public static bool SafeGetValue(DataRow row, string columnName, bool defaultValue)
        {
            var val = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(val))
                return Convert.ToBoolean(val, GetLocale(row));
            else
                return defaultValue;
        }

        /// <summary>
        /// Convert rounds fractional cells to the nearest even integer, so 2.5 becomes 2, and
        /// values beyond Int32 throw OverflowException.
        /// </summary>
        public static int SafeGetValue(DataRow row, string columnName, int defaultValue)
        {
            var val = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(val))
                return Convert.ToInt32(val, GetLocale(row));
            else
                return defaultValue;
        }

        /// <summary>
        /// The stored integer is cast directly, with no check against the enum's defined members.
        /// </summary>
        public static InstrumentTypes SafeGetValue(DataRow row, string columnName, InstrumentTypes defaultValue)
        {
            return (InstrumentTypes)SafeGetValue(row, columnName, (int)defaultValue);
        }

        public static AmountInputFormat SafeGetValue(DataRow row, string columnName, AmountInputFormat defaultValue)
        {
            return (AmountInputFormat)SafeGetValue(row, columnName, (int)defaultValue);
        }

        public static DistanceFormat SafeGetValue(DataRow row, string columnName, DistanceFormat defaultValue)
        {
            return (DistanceFormat)SafeGetValue(row, columnName, (int)defaultValue);
        }

        public static double SafeGetValue(DataRow row, string columnName, double defaultValue)
        {
            var val = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(val))
                return Convert.ToDouble(val, GetLocale(row));
            else
                return defaultValue;
        }

        public static byte SafeGetValue(DataRow row, string columnName, byte defaultValue)
        {
            var val = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(val))
                return Convert.ToByte(val, GetLocale(row));
            else
                return defaultValue;
        }

        public static short SafeGetValue(DataRow row, string columnName, short defaultValue)
        {
            var val = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(val))
                return Convert.ToInt16(val, GetLocale(row));
            else
                return defaultValue;
        }

        /// <summary>
        /// An empty-string cell stays empty; only DBNull or a missing column yields the default.
        /// </summary>
        public static string SafeGetValue(DataRow row, string columnName, string defaultValue)
        {
            var val = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(val))
                return Convert.ToString(val, GetLocale(row));
            else
                return defaultValue;
        }

        /// <summary>
        /// Text cells are parsed with the table's Locale, so the same text can give different dates
        /// under different cultures.
        /// </summary>
        public static DateTime SafeGetValue(DataRow row, string columnName, DateTime defaultValue)
        {
            var val = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(val))
                return Convert.ToDateTime(val, GetLocale(row));
            else
                return defaultValue;
        }

        /// <summary>
        /// View counterpart that checks for the column on the view's underlying table.
        /// </summary>
        private static object SafeGetValue(DataRowView row, string columnName)
        {
            if (row == null)
                return DBNull.Value;
            if (row.DataView.Table.Columns.Contains(columnName))
                return row[columnName];
            else
                return DBNull.Value;
        }

        /// <summary>
        /// The view readers cover bool, int, InstrumentTypes, double, string and DateTime only.
        /// </summary>
        public static bool SafeGetValue(DataRowView row, string columnName, bool defaultValue)
        {
            var val = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(val))
                return Convert.ToBoolean(val, GetLocale(row));
            else
                return defaultValue;
        }

        public static int SafeGetValue(DataRowView row, string columnName, int defaultValue)
        {
            var val = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(val))
                return Convert.ToInt32(val, GetLocale(row));
            else
                return defaultValue;
        }

        public static InstrumentTypes SafeGetValue(DataRowView row, string columnName, InstrumentTypes defaultValue)
        {
            return (InstrumentTypes)SafeGetValue(row, columnName, (int)defaultValue);
        }

        public static double SafeGetValue(DataRowView row, string columnName, double defaultValue)
        {
            var val = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(val))
                return Convert.ToDouble(val, GetLocale(row));
            else
                return defaultValue;
        }

        public static string SafeGetValue(DataRowView row, string columnName, string defaultValue)
        {
            var val = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(val))
                return Convert.ToString(val, GetLocale(row));
            else
                return defaultValue;
        }

        public static DateTime SafeGetValue(DataRowView row, string columnName, DateTime defaultValue)
        {
            var val = SafeGetValue(row, columnName);
            if (!Convert.IsDBNull(val))
                return Convert.ToDateTime(val, GetLocale(row));
            else
                return defaultValue;
        }

        /// <summary>
        /// Uses the table's Locale when the view reaches a table, otherwise CurrentCulture. A null
        /// row lands here too, but its value is already DBNull.
        /// </summary>
        private static System.Globalization.CultureInfo GetLocale(DataRowView row)
        {
            var retVal = System.Globalization.CultureInfo.CurrentCulture;
            if (row != null && row.DataView != null && row.DataView.Table != null)
                retVal = row.DataView.Table.Locale;
            return retVal;
        }

        /// <summary>
        /// Same rule for a bare row: its table's Locale, else CurrentCulture.
        /// </summary>
        private static System.Globalization.CultureInfo GetLocale(DataRow row)
        {
            var retVal = System.Globalization.CultureInfo.CurrentCulture;
            if (row != null && row.Table != null)
                retVal = row.Table.Locale;
            return retVal;
        }
	}
}
