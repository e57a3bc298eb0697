/*
 * Decodes a column-described, row-based binary layout from a MsgStream into objects added to a
 * caller's collection. ReadStreamFromAdoFormat first reads a column count and, for each column,
 * its name, type code, size and attribute flags, building a case-insensitive name-to-column map
 * through AddDataColumn. It then reads a row count, and for each row ReadStreamRow fills a
 * StreamRow by reading one value per column in the order columns.Values yields them. The creator
 * delegate turns each row into an item. String columns go through ReadString, which picks the text
 * encoding from the column's type code.
 */
using static Dalneza.Mits2.Communication.Logger;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dalneza.Mits2.Communication.Clients
{
    internal static class AdoReader
    {
        public static bool ReadStreamFromAdoFormat<T>(MsgStream stream, ICollection<T> output, ObjectCreator<T> creator)
        {
            if (output == null)
                throw new ArgumentNullException("output");

            int numberOfRows = 0;

            // Any exception that is not critical, such as one from reading past the data, is
            // logged and reported as false; items already added to output by earlier rows stay
            // there.
            try
            {
                int numberOfColumns = stream.ReadShort();
                // Names compare ignoring case, so two columns such as "Id" and "ID" make
                // columns.Add in AddDataColumn throw, which ends the read.
                var columns = new Dictionary<string, StreamColumn>(numberOfColumns, StringComparer.OrdinalIgnoreCase);
                
                for (int i = 0; i < numberOfColumns; i++)
                {
                    string name = stream.ReadANSIString();
                    short type = stream.ReadShort();
                    short size = stream.ReadShort();
                    int attrib = stream.ReadInt();
                    AddDataColumn(columns, name, (AdoDataTypes)type, (AdoFieldAttributes)attrib, size);
                }

                // Read individual rows
                numberOfRows = stream.ReadShort();
                // The row count is read as a short, so one call yields at most 32767 rows; a
                // negative count reads no rows and still returns true.
                for (int j = 0; j < numberOfRows; j++)
                {
                    var row = ReadStreamRow(columns, stream);
                    output.Add(creator(row));
                }
            }
            catch (Exception e)
            {
                // Critical exceptions are rethrown unchanged; only the rest are turned into a
                // logged false result.
                if (ExceptionHelper.IsCriticalException(e)) throw;
                Log.Error("AdoReader.ReadStreamFromAdoFormat() - Error reading data.", e);
                return false;
            }

            return true;
        }

        #region Helpers

        private static void AddDataColumn(Dictionary<string, StreamColumn> columns, string name, AdoDataTypes type, int size)
        {
            AddDataColumn(columns, name, type, AdoFieldAttributes.Default, size);
        }

        /// <summary>
        /// String columns use size as their maximum length, DateTime columns are marked UTC, and a
        /// column whose flags lack IsNullable is set to reject DBNull; size is ignored for every
        /// other type.
        /// </summary>
        internal static void AddDataColumn(Dictionary<string, StreamColumn> columns, string name, AdoDataTypes type,
            AdoFieldAttributes attribute, int size)
        {
            var col = new StreamColumn(name, type);
            if (col.DataType == typeof(string))
                col.MaxLength = size;
            else if (col.DataType == typeof(DateTime))
                col.DateTimeMode = DateTimeKind.Utc;
            if ((attribute & AdoFieldAttributes.IsNullable) == 0)
                col.AllowDBNull = false;
            columns.Add(col.Name, col);
        }

        internal static StreamRow ReadStreamRow(Dictionary<string, StreamColumn> columns, MsgStream stream)
        {
            StreamRow row = new StreamRow(columns);

            // Invariant culture keeps any culture-dependent conversion in the row independent of
            // the machine's settings.
            row.Locale = CultureInfo.InvariantCulture;

            foreach (StreamColumn col in columns.Values)
            {
                Type type = col.DataType;

                RuntimeTypeHandle handle = type.TypeHandle;
                // A column whose type matches none of these branches consumes no bytes, so the
                // next column is read from the same stream position.
                if (handle.Equals(typeof(int).TypeHandle))
                    row[col.Name] = stream.ReadInt();
                else if (handle.Equals(typeof(double).TypeHandle))
                    row[col.Name] = stream.ReadDouble();
                else if (handle.Equals(typeof(string).TypeHandle))
                    ReadString(row, col, stream);
                else if (handle.Equals(typeof(DateTime).TypeHandle))
                    row[col.Name] = stream.ReadDateTime();
                else if (handle.Equals(typeof(bool).TypeHandle))
                {
                    row[col.Name] = stream.ReadAdoBoolean();
                    // Each boolean is followed by an extra byte that is skipped so that the next
                    // field starts at the right offset.
                    stream.SkipByte(); // 0 is stored for backwards compatibility!
                }
                else if (handle.Equals(typeof(uint).TypeHandle))
                    row[col.Name] = stream.ReadUInt32();
                else if (handle.Equals(typeof(byte).TypeHandle))
                    row[col.Name] = stream.ReadByte();
                else if (handle.Equals(typeof(float).TypeHandle))
                    row[col.Name] = stream.ReadFloat();
                else if (handle.Equals(typeof(short).TypeHandle))
                    row[col.Name] = stream.ReadShort();
                else if (handle.Equals(typeof(ushort).TypeHandle))
                    row[col.Name] = stream.ReadUShort();
                else if (handle.Equals(typeof(long).TypeHandle))
                    row[col.Name] = stream.ReadLong();
                else if (handle.Equals(typeof(byte[]).TypeHandle))
                    row[col.Name] = stream.ReadBinary();
                else if (handle.Equals(typeof(Guid).TypeHandle))
                    row[col.Name] = stream.ReadGuid();
            }
            return row;
        }
        #endregion

        #region Strings

        private static void ReadString(StreamRow row, StreamColumn column, MsgStream stream)
        {
            // A string column whose type code matches no case reads nothing from the stream and
            // leaves its field unset.
            switch (column.AdoDataType)
            {
                case AdoDataTypes.String:
                case AdoDataTypes.DbString:
                case AdoDataTypes.DbWString:
                    row[column.Name] = stream.ReadANSIString();
                    break;
                case AdoDataTypes.BigChar:
                case AdoDataTypes.BigText:
                case AdoDataTypes.Text:
                case AdoDataTypes.BigVarChar:
                    row[column.Name] = stream.ReadUnicodeString();
                    break;
                case AdoDataTypes.BinaryString:
                    row[column.Name] = stream.ReadBinaryString();
                    break;
                case AdoDataTypes.Guid:
                    row[column.Name] = stream.ReadGuidString();
                    break;
            }
        }
        #endregion
    }
}
