/*
 * Declares how a transport reports back to its owner: received bytes, connection state changes,
 * and errors carrying a code, a text and an exception. It also lets the transport read the current
 * ConnectionState. The bytesReceived count travels separately from the buffer, so the buffer may
 * be larger than the data it carries.
 */
using System;

namespace Dalneza.Mits2.Communication
{
	internal interface ITransportCallback
	{
		/// <summary>
		/// Gets the state of the connection.
		/// </summary>
		/// <value>The state of the connection.</value>
		ConnectionState ConnectionState { get; }

		/// <summary>
		/// Called when [buffer received].
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		/// <param name="bytesReceived">The bytes received.</param>
		void OnBufferReceived(byte[] buffer, int bytesReceived);

		/// <summary>
		/// Called when [connection state changed].
		/// </summary>
		/// <param name="state">The state.</param>
		void OnConnectionStateChanged(ConnectionState state);

		/// <summary>
		/// Called when [transport error].
		/// </summary>
		/// <param name="code">The code.</param>
		/// <param name="text">The text.</param>
		/// <param name="exception">The exception.</param>
		void OnTransportError(int code, string text, Exception exception);
	}
}
