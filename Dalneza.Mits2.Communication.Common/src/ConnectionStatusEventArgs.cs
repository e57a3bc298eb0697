using System;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Additional information about a connection status event.
	/// </summary>
	[Serializable]
	public sealed class ConnectionStatusEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionStatusEventArgs"/> class
		/// with the specified status code and status description.
		/// </summary>
		/// <param name="statusCode">The status code.</param>
		/// <param name="statusText">The status description.</param>
		public ConnectionStatusEventArgs(ConnectionState statusCode, string statusText)
		{
			// Stored as given: any ConnectionState number, even one not defined in the enum, and a
			// null text are accepted.
			StatusCode = statusCode;
			Text = statusText;
		}

		/// <summary>
		/// Gets the connection status code.
		/// </summary>
		public ConnectionState StatusCode { get; private set; }

		/// <summary>
		/// Gets the connection status description.
		/// </summary>
		public string Text { get; private set; }
	}
}
