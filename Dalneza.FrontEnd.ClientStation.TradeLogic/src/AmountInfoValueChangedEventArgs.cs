using System;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Contains the event data that is sent to the ValueChanged event.
	/// </summary>
	/// <typeparam name="T">Type of value that is sent to ValueChanged event.</typeparam>
	internal class AmountInfoValueChangedEventArgs<T> : EventArgs
	{
		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <value>The value.</value>
		public T Value { get; private set; }

		/// <summary>
		/// Gets a value indicating whether values must be converted.
		/// </summary>
		/// <value>
		/// <c>true</c> if values must be converted; otherwise, <c>false</c>.
		/// </value>
		public bool ConvertValues { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="AmountInfoValueChangedEventArgs&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="convertValues">if set to <c>true</c> values must be converted.</param>
		internal AmountInfoValueChangedEventArgs(T value, bool convertValues)
		{
			// ConvertValues is true only for changes made through the public setters of
			// AmountInfoBase. Internal conversions pass false.
			Value = value;
			ConvertValues = convertValues;
		}
	}
}
