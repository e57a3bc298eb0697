using System;
using System.Diagnostics;

namespace Dalneza.Mits2.Communication.Clients.PriceFeed
{
	/// <summary>
	/// Represents a single unit of price feed data - field plus value.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("F={Field} V={Value}")]
	public struct PriceFeedData
	{
		/// <summary>
		/// Readonly fields keep each value fixed once built. Note that default(PriceFeedData) has
		/// IsValid false and Value 0, not NaN; only the single-argument constructor yields NaN.
		/// </summary>
		private readonly PriceFeedField _field;
		private readonly double _value;
		private readonly bool _isValid;

		/// <summary>
		/// Initializes a new instance of the <see cref="PriceFeedData"/> struct.
		/// </summary>
		/// <param name="field">The field.</param>
		/// <param name="value">The double value.</param>
		/// <param name="isValid">IsValid value.</param>
		public PriceFeedData(PriceFeedField field, double value, bool isValid)
		{
			_field = field;
			_value = value;
			_isValid = isValid;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PriceFeedData" /> struct.
		/// </summary>
		/// <param name="field">The field.</param>
		/// <param name="value">The double value.</param>
		public PriceFeedData(PriceFeedField field, double value)
			: this(field, value, true)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PriceFeedData" /> struct.
		/// </summary>
		/// <param name="field">The field.</param>
		public PriceFeedData(PriceFeedField field)
			: this(field, double.NaN, false)
		{
		}

		///<summary>
		/// The price feed field.
		///</summary>
		public PriceFeedField Field { get { return _field; } }
		
		/// <summary>
		/// If true, the value is set based on response from the server.
		/// If false, the value is invalid. Use this property to find out if the value has been precomputed and request unneeded.
		/// </summary>
		public bool IsValid { get { return _isValid; } }

		/// <summary>
		/// Value as raw double.
		/// </summary>
		public double Value { get { return _value; } }

		/// <summary>
		/// Value as DateTime (only valid for time-based fields).
		/// </summary>
		public DateTime ValueAsDateTime
		{
            get
            {
                // A stored -1 is treated like an invalid value, so both give DateTime.MinValue and
                // never reach DateTimeHelper.FromOADate.
                if (!IsValid || _value == -1)
                {
                    return DateTime.MinValue;
                }

                return DateTimeHelper.FromOADate(_value);
            }
		}

		/// <summary>
		/// Value as TimeSpan (only valid for time-based fields).
		/// </summary>
		public TimeSpan ValueAsTimeOfDay
		{
            get
            {
                // Same rule as ValueAsDateTime. The no-value result is TimeSpan.MinValue, which is
                // a negative span, so callers must test for it before doing arithmetic on time of
                // day.
                if (!IsValid || _value == -1)
                {
                    return TimeSpan.MinValue;
                }

                return DateTimeHelper.FromOADate(_value).TimeOfDay;
            }
		}
	}
}
