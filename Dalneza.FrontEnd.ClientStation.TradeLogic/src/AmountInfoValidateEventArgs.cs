using System;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Validates amount info event args.
	/// </summary>
	/// <typeparam name="T">Type of value to be validated.</typeparam>
	internal class AmountInfoValidateEventArgs<T> : EventArgs
	{
		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <value>The value.</value>
		public T Value { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="AmountInfoValidateEventArgs&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		internal AmountInfoValidateEventArgs(T value)
		{
			// Holds the proposed value. The owner's field still holds the old value while handlers
			// run.
			Value = value;
		}
	}
}
