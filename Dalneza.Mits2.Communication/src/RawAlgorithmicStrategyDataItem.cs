/*
 * Holds one strategy parameter value keyed by a meta-parameter id, with a DataType tag fixed by
 * whichever public constructor is used. WriteToStream encodes it as a 4-byte id, a 1-byte type tag
 * and then the value. ReadFromStream decodes the same layout, and Size gives the byte count that
 * layout should take. GetData returns the stored value only when the requested .NET type matches
 * the tag.
 */
using System;

namespace Dalneza.Mits2.Communication
{
	public class RawAlgorithmicStrategyDataItem
	{
        /// <summary>
        /// Boxed value, never null because the private constructor rejects null. Its runtime type
        /// is int, byte, double or string, matching DataType.
        /// </summary>
        private readonly object _data;

	    public RawAlgorithmicDataType DataType { get; private set; }

	    public int MetaParameterId { get; private set; }

	    private RawAlgorithmicStrategyDataItem(int metaParameterId, object data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			MetaParameterId = metaParameterId;
		    _data = data;
		}

		/// <summary>
		/// A char is stored as a byte with the Char tag, so 'A' becomes 65. Convert.ToByte throws
		/// for characters above 255.
		/// </summary>
		public RawAlgorithmicStrategyDataItem(int metaParameterId, char data)
            : this(metaParameterId, Convert.ToByte(data)) { }

        public RawAlgorithmicStrategyDataItem(int metaParameterId, byte data)
            : this(metaParameterId, (object)data)
        {
            DataType = RawAlgorithmicDataType.Char;
        }

		public RawAlgorithmicStrategyDataItem(int metaParameterId, int data)
			: this(metaParameterId, (object)data)
		{
			DataType = RawAlgorithmicDataType.Integer;
		}

		public RawAlgorithmicStrategyDataItem(int metaParameterId, double data)
			: this(metaParameterId, (object)data)
		{
			DataType = RawAlgorithmicDataType.Float;
		}

		public RawAlgorithmicStrategyDataItem(int metaParameterId, string data)
			: this(metaParameterId, (object)data)
		{
			DataType = RawAlgorithmicDataType.String;
		}

		/// <summary>
		/// Returns default(T) instead of throwing on a mismatch, so GetData&lt;int&gt;() on a Float
		/// item yields 0.
		/// </summary>
		public T GetData<T>()
		{
			var result = default(T);

			if (AssertDataMatchesType(typeof (T), DataType))
			{
				result = (T)_data;
			}

            return result;
        }

		public int Size
		{
			get
			{
				var result = 5; // 5 = 4 (parameter id) + 1 (data type)

				switch (DataType)
				{
					case RawAlgorithmicDataType.Char:
						result += 1;
						break;
					case RawAlgorithmicDataType.Float:
						result += 8; // 64 bit
						break;
					case RawAlgorithmicDataType.Integer:
						result += 4; // 32 bit
						break;
					case RawAlgorithmicDataType.String:
                        // Example: "abc" gives 5 + 3*2 + 4 = 15 bytes.
                        var s = GetData<string>();
                        result += s.Length * 2; // Our strings are unicode -> 2 bytes per character
                        result += 4; // 32 bit to store the length of the string (in bytes)
						break;
				}

				return result;
			}
		}

		public void WriteToStream(MsgStream stream)
		{
			// The order of id, type tag and value must stay the same as the order read by
			// ReadFromStream.
			stream.WriteUInt32((uint) MetaParameterId);
			stream.WriteByte((byte) DataType);

			switch (DataType)
			{
				case RawAlgorithmicDataType.Char:
					stream.WriteByte(GetData<byte>());
					break;
				case RawAlgorithmicDataType.Float:
					stream.WriteDouble(GetData<double>());
					break;
				case RawAlgorithmicDataType.Integer:
					stream.WriteInt32(GetData<int>());
					break;
				case RawAlgorithmicDataType.String:
					var t = GetData<string>();
					stream.WriteUnicodeString(t);
					break;
			}
		}

		public static RawAlgorithmicStrategyDataItem ReadFromStream(MsgStream stream)
		{
			RawAlgorithmicStrategyDataItem result = null;

			var metaParameterId = stream.ReadInt32();
			var dataType = (RawAlgorithmicDataType) stream.ReadByte();

			// A type tag that matches no case creates no item, reads no value bytes and returns
			// null.
			switch (dataType)
			{
				case RawAlgorithmicDataType.Char:
					result = new RawAlgorithmicStrategyDataItem(metaParameterId, stream.ReadByte());
					break;
				case RawAlgorithmicDataType.Float:
					result = new RawAlgorithmicStrategyDataItem(metaParameterId, stream.ReadDouble());
					break;
				case RawAlgorithmicDataType.Integer:
					result = new RawAlgorithmicStrategyDataItem(metaParameterId, stream.ReadInt32());
					break;
				case RawAlgorithmicDataType.String:
					result = new RawAlgorithmicStrategyDataItem(metaParameterId, stream.ReadUnicodeString());
					break;
			}

			return result;
		}

		/// <summary>
		/// Matches on the simple type name, and only for the four pairs int/Integer, byte/Char,
		/// double/Float and string/String.
		/// </summary>
		private static bool AssertDataMatchesType(Type dotNetDataType, RawAlgorithmicDataType algorithmicDataType)
		{
			if ((dotNetDataType.Name == typeof(int).Name && algorithmicDataType == RawAlgorithmicDataType.Integer)
				|| (dotNetDataType.Name == typeof(byte).Name && algorithmicDataType == RawAlgorithmicDataType.Char)
				|| (dotNetDataType.Name == typeof(double).Name && algorithmicDataType == RawAlgorithmicDataType.Float)
				|| (dotNetDataType.Name == typeof(string).Name && algorithmicDataType == RawAlgorithmicDataType.String))
			{
				return true;
			}

			return false;
		}
	}
}
