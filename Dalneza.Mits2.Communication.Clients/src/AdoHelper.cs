using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using static Dalneza.Mits2.Communication.Logger;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Reads ADO tables from message streams into DataTables, in the format AdoReader reads into
    /// objects: column definitions, then a row count and the rows' values in column order.
    /// </summary>
    internal static class AdoHelper
    {
        private const string StreamColumnsKey = "StreamColumns";

        /// <summary>
        /// Reads a whole table, columns and rows; null when the stream does not hold one.
        /// </summary>
        public static DataTable ReadDataTableFromAdoFormat(MsgStream stream, string tableName = null)
        {
            return ReadDataTableFromAdoFormat(null, stream, tableName, true);
        }

        /// <summary>
        /// With withColumns the stream starts with column definitions and a new table is begun;
        /// otherwise it holds rows only, which are added to the given table (a continuation
        /// without a table gives null). Null also when the stream cannot be read.
        /// </summary>
        public static DataTable ReadDataTableFromAdoFormat(DataTable table, MsgStream stream, string tableName, bool withColumns)
        {
            try
            {
                Dictionary<string, StreamColumn> columns;
                if (withColumns)
                {
                    table = new DataTable(tableName ?? string.Empty) { Locale = CultureInfo.InvariantCulture };
                    int numberOfColumns = stream.ReadShort();
                    columns = new Dictionary<string, StreamColumn>(numberOfColumns, StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < numberOfColumns; i++)
                    {
                        string name = stream.ReadANSIString();
                        short type = stream.ReadShort();
                        short size = stream.ReadShort();
                        int attrib = stream.ReadInt();
                        AdoReader.AddDataColumn(columns, name, (AdoDataTypes)type, (AdoFieldAttributes)attrib, size);
                        StreamColumn col = columns[name];
                        var dataColumn = new DataColumn(col.Name, col.DataType);
                        if (col.DateTimeMode == DateTimeKind.Utc)
                        {
                            dataColumn.DateTimeMode = DataSetDateTime.Utc;
                        }
                        table.Columns.Add(dataColumn);
                    }
                    table.ExtendedProperties[StreamColumnsKey] = columns;
                }
                else
                {
                    if (table == null)
                    {
                        return null;
                    }
                    columns = (Dictionary<string, StreamColumn>)table.ExtendedProperties[StreamColumnsKey];
                }

                int numberOfRows = stream.ReadShort();
                for (int j = 0; j < numberOfRows; j++)
                {
                    StreamRow streamRow = AdoReader.ReadStreamRow(columns, stream);
                    DataRow row = table.NewRow();
                    foreach (StreamColumn col in columns.Values)
                    {
                        row[col.Name] = streamRow[col.Name] ?? DBNull.Value;
                    }
                    table.Rows.Add(row);
                }
                return table;
            }
            catch (Exception e)
            {
                if (ExceptionHelper.IsCriticalException(e)) throw;
                Log.Error("AdoHelper.ReadDataTableFromAdoFormat() - Error reading table " + tableName + ".", e);
                return null;
            }
        }

        public static T GetFieldValue<T>(this DataRow row, string columnName, DateTimeKind kind = DateTimeKind.Unspecified)
        {
            return GetFieldValue(row, columnName, default(T), kind);
        }

        /// <summary>
        /// The value of a column converted to T, or the default when the column is missing or
        /// null. DateTime values are marked with the given kind.
        /// </summary>
        public static T GetFieldValue<T>(this DataRow row, string columnName, T defaultValue, DateTimeKind kind)
        {
            if (row == null || !row.Table.Columns.Contains(columnName) || row.IsNull(columnName))
            {
                return defaultValue;
            }
            object value = row[columnName];
            if (value is DateTime)
            {
                value = DateTime.SpecifyKind((DateTime)value, kind);
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
