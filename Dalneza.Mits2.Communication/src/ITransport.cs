/*
 * Internal transport contract: connect, close, and send a buffer with a completion callback.
 */
using System;

namespace Dalneza.Mits2.Communication
{
	internal interface ITransport : IDisposable
	{
		bool Connect();

		bool Close();

		bool SendBuffer(byte[] buffer, Action callback);
	}
}
