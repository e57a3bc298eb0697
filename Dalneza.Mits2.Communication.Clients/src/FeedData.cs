using System;
using System.Globalization;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// One field of a trade feed update. Numbers, flags and dates are carried as a double (dates
	/// as OLE automation dates), text as a string; TypeCode says which. A field built without a
	/// value is invalid and blanks the field. Convert.ToInt32(feedData) and the like read the
	/// value through IConvertible.
	/// </summary>
	[Serializable]
	public struct FeedData : IConvertible, IEquatable<FeedData>
	{
		private readonly TradeFeedField _field;
		private readonly double _value;
		private readonly string _text;
		/// <summary>
		/// Empty marks a field without a value; String means the value is held in _text rather than
		/// _value.
		/// </summary>
		private readonly TypeCode _typeCode;

		/// <summary>A field without a value.</summary>
		public FeedData(TradeFeedField field)
		{
			_field = field;
			_value = double.NaN;
			_text = null;
			_typeCode = TypeCode.Empty;
		}

		/// <summary>
		/// The value is stored as given under whatever code the caller passes; there is no check
		/// that the two match.
		/// </summary>
		public FeedData(TradeFeedField field, double value, TypeCode typeCode)
		{
			_field = field;
			_value = value;
			_text = null;
			_typeCode = typeCode;
		}

		public FeedData(TradeFeedField field, double value) : this(field, value, TypeCode.Double) { }

		public FeedData(TradeFeedField field, int value) : this(field, value, TypeCode.Int32) { }

		public FeedData(TradeFeedField field, byte value) : this(field, value, TypeCode.Byte) { }

		/// <summary>
		/// True is stored as 1.0 and false as 0.0; ToBoolean reads any non-zero value back as true.
		/// </summary>
		public FeedData(TradeFeedField field, bool value) : this(field, value ? 1.0 : 0.0, TypeCode.Boolean) { }

		/// <summary>
		/// Stored as an OLE automation date and read back with DateTime.FromOADate.
		/// </summary>
		public FeedData(TradeFeedField field, DateTime value) : this(field, value.ToOADate(), TypeCode.DateTime) { }

		public FeedData(TradeFeedField field, string value)
		{
			_field = field;
			_value = double.NaN;
			// Null text becomes empty, so a String-kind value never holds null text.
			_text = value ?? string.Empty;
			_typeCode = TypeCode.String;
		}

		public TradeFeedField Field { get { return _field; } }

		/// <summary>The value as a number; NaN for text and for a field without a value.</summary>
		public double Value { get { return _value; } }

		public bool IsValid { get { return _typeCode != TypeCode.Empty; } }

		public override string ToString()
		{
			return ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>Equal when field, kind and value (or text) are the same.</summary>
		public bool Equals(FeedData other)
		{
			// double.Equals treats NaN as equal to NaN, so two valueless fields for the same field
			// compare equal, which == on doubles would not do.
			return _field == other._field && _typeCode == other._typeCode && _value.Equals(other._value) && _text == other._text;
		}

		public override bool Equals(object obj)
		{
			return obj is FeedData && Equals((FeedData)obj);
		}

		public override int GetHashCode()
		{
			// The type code is left out of the hash. This is consistent with Equals, because equal
			// values share all the parts that are hashed.
			return ((int)_field * 397) ^ _value.GetHashCode() ^ (_text ?? string.Empty).GetHashCode();
		}

		public static bool operator ==(FeedData lhs, FeedData rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(FeedData lhs, FeedData rhs)
		{
			return !lhs.Equals(rhs);
		}

		#region IConvertible

		public TypeCode GetTypeCode() { return _typeCode; }

		public string ToString(IFormatProvider provider)
		{
			switch (_typeCode)
			{
				case TypeCode.String: return _text;
				case TypeCode.Empty: return string.Empty;
				case TypeCode.Boolean: return ToBoolean(provider).ToString(provider);
				case TypeCode.DateTime: return ToDateTime(provider).ToString(provider);
				// Numeric kinds are formatted with the given provider; the parameterless ToString
				// always uses the invariant culture.
				default: return _value.ToString(provider);
			}
		}

		/// <summary>
		/// NaN compares unequal to zero, so a field without a value reads as true here.
		/// </summary>
		public bool ToBoolean(IFormatProvider provider) { return _typeCode == TypeCode.String ? Convert.ToBoolean(_text, provider) : _value != 0; }

		public DateTime ToDateTime(IFormatProvider provider) { return _typeCode == TypeCode.String ? Convert.ToDateTime(_text, provider) : DateTime.FromOADate(_value); }

		/// <summary>
		/// Text is parsed with the provider; a field without a value returns NaN.
		/// </summary>
		public double ToDouble(IFormatProvider provider) { return _typeCode == TypeCode.String ? Convert.ToDouble(_text, provider) : _value; }

		/// <summary>
		/// Goes through Int32, so the value is rounded before it becomes a char.
		/// </summary>
		public char ToChar(IFormatProvider provider) { return Convert.ToChar(ToInt32(provider)); }
		public sbyte ToSByte(IFormatProvider provider) { return Convert.ToSByte(ToDouble(provider)); }
		public byte ToByte(IFormatProvider provider) { return Convert.ToByte(ToDouble(provider)); }
		public short ToInt16(IFormatProvider provider) { return Convert.ToInt16(ToDouble(provider)); }
		public ushort ToUInt16(IFormatProvider provider) { return Convert.ToUInt16(ToDouble(provider)); }
		/// <summary>
		/// Convert.ToInt32 rounds half to even, so 2.5 gives 2 and 3.5 gives 4. NaN or an
		/// out-of-range value throws OverflowException.
		/// </summary>
		public int ToInt32(IFormatProvider provider) { return Convert.ToInt32(ToDouble(provider)); }
		public uint ToUInt32(IFormatProvider provider) { return Convert.ToUInt32(ToDouble(provider)); }
		public long ToInt64(IFormatProvider provider) { return Convert.ToInt64(ToDouble(provider)); }
		public ulong ToUInt64(IFormatProvider provider) { return Convert.ToUInt64(ToDouble(provider)); }
		/// <summary>
		/// A plain cast, unchecked: values beyond the float range become infinity rather than
		/// throwing.
		/// </summary>
		public float ToSingle(IFormatProvider provider) { return (float)ToDouble(provider); }
		public decimal ToDecimal(IFormatProvider provider) { return Convert.ToDecimal(ToDouble(provider)); }

		public object ToType(Type conversionType, IFormatProvider provider)
		{
			// Converts the double, so text is parsed as a number before any conversion to the
			// target type.
			return Convert.ChangeType(ToDouble(provider), conversionType, provider);
		}

		#endregion
	}
}
