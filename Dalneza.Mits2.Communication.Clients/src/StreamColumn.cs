using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// One column of an ADO table read from a message stream: its name, the ADO type code it was
    /// sent with, and the .NET type its values are read as.
    /// </summary>
    internal class StreamColumn
    {
        public StreamColumn(string name, AdoDataTypes adoDataType)
        {
            Name = name;
            AdoDataType = adoDataType;
            DataType = GetDataType(adoDataType);
            AllowDBNull = true;
        }

        public string Name { get; private set; }

        public AdoDataTypes AdoDataType { get; private set; }

        public Type DataType { get; private set; }

        public int MaxLength { get; set; }

        /// <summary>
        /// The kind DateTime values of this column are marked with.
        /// </summary>
        public DateTimeKind DateTimeMode { get; set; }

        public bool AllowDBNull { get; set; }

        /// <summary>
        /// The .NET type of an ADO type code. Every string type maps to string, whatever its
        /// encoding on the wire (VarBinary is the binary string); codes with no counterpart map
        /// to object.
        /// </summary>
        private static Type GetDataType(AdoDataTypes adoDataType)
        {
            switch (adoDataType)
            {
                case AdoDataTypes.SmallInt:
                    return typeof(short);
                case AdoDataTypes.Integer:
                case AdoDataTypes.Error:
                    return typeof(int);
                case AdoDataTypes.Single:
                    return typeof(float);
                case AdoDataTypes.Double:
                case AdoDataTypes.Currency:
                    return typeof(double);
                case AdoDataTypes.Date:
                case AdoDataTypes.DBDate:
                case AdoDataTypes.DBTime:
                case AdoDataTypes.DBTimeStamp:
                    return typeof(DateTime);
                case AdoDataTypes.Boolean:
                    return typeof(bool);
                case AdoDataTypes.Decimal:
                case AdoDataTypes.Numeric:
                case AdoDataTypes.VarNumeric:
                    return typeof(decimal);
                case AdoDataTypes.TinyInt:
                    return typeof(sbyte);
                case AdoDataTypes.UnsignedTinyInt:
                    return typeof(byte);
                case AdoDataTypes.UnsignedSmallInt:
                    return typeof(ushort);
                case AdoDataTypes.UnsignedInt:
                    return typeof(uint);
                case AdoDataTypes.BigInt:
                    return typeof(long);
                case AdoDataTypes.UnsignedBigInt:
                    return typeof(ulong);
                case AdoDataTypes.GUID:
                    return typeof(Guid);
                case AdoDataTypes.Binary:
                case AdoDataTypes.LongVarBinary:
                    return typeof(byte[]);
                case AdoDataTypes.BSTR:
                case AdoDataTypes.Char:
                case AdoDataTypes.WChar:
                case AdoDataTypes.VarChar:
                case AdoDataTypes.LongVarChar:
                case AdoDataTypes.VarWChar:
                case AdoDataTypes.LongVarWChar:
                case AdoDataTypes.VarBinary:
                    return typeof(string);
                default:
                    return typeof(object);
            }
        }
    }
}
