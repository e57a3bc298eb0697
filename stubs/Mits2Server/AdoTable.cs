// Stand-in for the trading server: writes the ADO table format the client's AdoReader reads
// (i16 column count; per column astr2 name, i16 type, i16 size, i32 attributes; i16 row count;
// then the values in column order).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed class AdoTable
	{
		private readonly List<KeyValuePair<string, object>[]> _rows = new List<KeyValuePair<string, object>[]>();
		private readonly KeyValuePair<string, object>[] _schema;

		/// <summary>A table whose columns (names with a value of their type) are sent even when it has no rows.</summary>
		public AdoTable(params object[] columnsAndSamples)
		{
			_schema = Pairs(columnsAndSamples);
		}

		private static KeyValuePair<string, object>[] Pairs(object[] namesAndValues)
		{
			var row = new KeyValuePair<string, object>[namesAndValues.Length / 2];
			for (int i = 0; i < row.Length; i++)
				row[i] = new KeyValuePair<string, object>((string)namesAndValues[2 * i], namesAndValues[2 * i + 1]);
			return row;
		}

		/// <summary>Adds a row of name/value pairs; every row has the columns of the first.</summary>
		public AdoTable Add(params object[] namesAndValues)
		{
			_rows.Add(Pairs(namesAndValues));
			return this;
		}

		/// <summary>Adds a row from an element's attributes: whole numbers as int, decimals as double, true/false as bool, else text.</summary>
		public AdoTable Add(XElement element, params object[] more)
		{
			var values = new List<object>();
			foreach (XAttribute a in element.Attributes())
			{
				values.Add(a.Name.LocalName);
				values.Add(Parse(a.Value));
			}
			values.AddRange(more);
			return Add(values.ToArray());
		}

		private static object Parse(string text)
		{
			int i;
			double d;
			bool b;
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
				return i;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return d;
			if (bool.TryParse(text, out b))
				return b;
			return text;
		}

		public void WriteTo(MsgStream stream)
		{
			// The columns are every name the rows use, typed by its first value; a row without it gets the type's default.
			var columns = new List<KeyValuePair<string, object>>();
			foreach (var cell in _schema.Concat(_rows.SelectMany(r => r)))
			{
				if (!columns.Any(c => c.Key == cell.Key))
					columns.Add(cell);
			}
			stream.WriteShort((short)columns.Count);
			foreach (var column in columns)
			{
				stream.WriteANSIString(column.Key);
				stream.WriteShort((short)TypeOf(column.Value));
				stream.WriteShort(column.Value is string ? (short)-1 : (short)8);   // -1: text of any length
				stream.WriteInt((int)AdoFieldAttributes.None);
			}
			stream.WriteShort((short)_rows.Count);
			foreach (var row in _rows)
			{
				foreach (var column in columns)
				{
					var cell = row.FirstOrDefault(c => c.Key == column.Key);
					WriteValue(stream, cell.Key != null ? cell.Value : column.Value is string ? "" : Activator.CreateInstance(column.Value.GetType()));
				}
			}
		}

		private static AdoDataTypes TypeOf(object value)
		{
			if (value is int) return AdoDataTypes.Integer;
			if (value is double) return AdoDataTypes.Double;
			if (value is bool) return AdoDataTypes.Boolean;
			if (value is DateTime) return AdoDataTypes.Date;
			if (value is long) return AdoDataTypes.BigInt;
			return AdoDataTypes.BigVarChar;
		}

		private static void WriteValue(MsgStream stream, object value)
		{
			if (value is int) stream.WriteInt((int)value);
			else if (value is double) stream.WriteDouble((double)value);
			else if (value is bool) { stream.WriteAdoBoolean((bool)value); stream.WriteByte(0); }
			else if (value is DateTime) stream.WriteDateTime((DateTime)value);
			else if (value is long) stream.WriteLong((long)value);
			else stream.WriteUnicodeString(Convert.ToString(value, CultureInfo.InvariantCulture));
		}
	}
}
