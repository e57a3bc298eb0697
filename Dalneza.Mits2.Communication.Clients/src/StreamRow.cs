using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// One row of an ADO table read from a message stream; values are set and read by column
    /// name. A column that is unknown or was given no value reads as null.
    /// </summary>
    internal class StreamRow : IDataRow
    {
        private readonly IDictionary<string, StreamColumn> _columns;
        private readonly Dictionary<string, object> _values;

        public StreamRow(IDictionary<string, StreamColumn> columns)
        {
            _columns = columns;
            _values = new Dictionary<string, object>(columns.Count, StringComparer.OrdinalIgnoreCase);
        }

        public CultureInfo Locale { get; set; }

        /// <summary>
        /// DateTime values are marked with their column's DateTimeMode.
        /// </summary>
        public object this[string columnName]
        {
            get { return GetValue(columnName); }
            set
            {
                StreamColumn column;
                if (value is DateTime && _columns.TryGetValue(columnName, out column))
                {
                    value = DateTime.SpecifyKind((DateTime)value, column.DateTimeMode);
                }
                _values[columnName] = value;
            }
        }

        public object GetValue(string columnName)
        {
            object value;
            return _values.TryGetValue(columnName, out value) ? value : null;
        }
    }
}
