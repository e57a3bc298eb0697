/*
 * Runs a client connection over TCP and TLS in asynchronous steps. Connect starts a socket
 * connect; its callback wraps the socket in an SslStream and starts authentication under a
 * 60-second timeout; when that completes, the encryption is checked and a read loop starts that
 * passes each received block to TreatIncomingBuffer and then reads again. Sends are made one at a
 * time: _streamWriteLock, the previous write task and _writeCompletedEvent together make each
 * write wait for the one before it. Errors at every step are reported through OnConnectionError,
 * while critical or fatal exceptions are rethrown.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Dalneza.Mits2.Communication.Internal;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// TLS Connection implementation.
	/// </summary>
	internal sealed class TlsTransport : TransportBase
	{
		/// <summary>
		/// Pairs the stream with one buffer that every read on the connection reuses.
		/// </summary>
		private class AsyncReadState
		{
			public readonly byte[] Buffer;
			public readonly SslStream Stream;

			public AsyncReadState(SslStream stream)
			{
				Stream = stream;
				// Each read returns at most 16800 bytes.
				Buffer = new byte[16800];
			}
		}

		/// <summary>
		/// Used in seconds to build the TLS authentication timeout.
		/// </summary>
		private const int TlsConnectTimeout = 60; // seconds

		public const int DefaultPort = 1001;

		// private members
		private SslStream _sslStream;
		private Socket ClientSocket { get; set; }
		/// <summary>
		/// The last write's continuation task, seen as an IAsyncResult; SendBuffer waits on it
		/// before starting another write.
		/// </summary>
		private IAsyncResult _asyncResult;
		private readonly bool _checkCertificateRevocation;
		private bool IsIPv6Supported { get; set; }

		private readonly object _streamWriteLock = new object();
		/// <summary>
		/// Starts signaled so the first send does not wait; each send resets it, and a completed or
		/// failed write sets it again.
		/// </summary>
		private readonly ManualResetEvent _writeCompletedEvent = new ManualResetEvent(true);

		/// <summary>
		/// Timeouts are keyed by connection state, so each one can be removed by the state it
		/// guards.
		/// </summary>
		private readonly TimeoutHandler<ConnectionState> _timeoutHandler = new TimeoutHandler<ConnectionState>();

		public TlsTransport(ConnectionSettings settings, ITransportCallback callback, bool checkCertificateRevocation)
			: base(settings, callback)
		{
			_checkCertificateRevocation = checkCertificateRevocation;
			// Resolves the host once, here, to choose the socket's address family.
			IsIPv6Supported = CheckIPv6Support(Settings.Host);
		}

		/// <summary>
		/// Tries to create a connection.
		/// </summary>
		public override bool Connect()
		{
			// Returns true once the socket connect has started, not when the link is up; later
			// failures arrive through OnConnectionError from the callbacks. Errors raised while
			// starting are reported the same way and give false, except fatal ones, which are
			// rethrown.
			var result = false;
			try
			{
				OnConnectionStateChanged(ConnectionState.Connecting);
				OpenConnection();
				result = true;
			}
			catch (ConnectionException error)
			{
				var code = error.ErrorCode;
				var message = error.Message;
				OnConnectionError(code, message, error);
			}
			catch (Exception error)
			{
				if (IsFatalException(error))
					throw;
				var code = GetSocketErrorCode(error);
				var message = error.Message;
				OnConnectionError(code, message, error);
			}

			return result;
		}

		/// <summary>
		/// Closes connection - completely releases resources.
		/// </summary>
		public override bool Close()
		{
			// Timeouts are cleared first so a pending authentication timeout cannot fire during
			// teardown.
			_timeoutHandler.Clear();

			if (_sslStream != null)
			{
				_sslStream.Close();
				_sslStream = null;
			}

			// OnStreamWriteCompleted sets this event only while IsTerminated is false.
			_writeCompletedEvent.Close();
			base.Close();

			// The socket is shut down separately because the NetworkStream was created without
			// owning it; errors during shutdown are ignored unless fatal.
			if (ClientSocket != null && ClientSocket.Connected)
			{
				try
				{
					ClientSocket.Shutdown(SocketShutdown.Both);
					ClientSocket.Close();
				}
				catch (Exception error)
				{
					if (IsFatalException(error))
						throw;
				}
			}

			return true;
		}

		/// <summary>
		/// Sends data to remote host.
		/// </summary>
		/// <param name="buffer">
		/// A <see cref="System.Byte"/> array containing the data to be sent.
		/// </param>
		public override bool SendBuffer(byte[] buffer, Action callback)
		{
			// Returns false without throwing when the transport is terminated, the buffer is null
			// or empty, or no TLS stream exists yet.
			if (IsTerminated)
				return false;

			if (buffer == null || buffer.Length == 0)
				return false;

			if (_sslStream == null)
				return false;

			try
			{
				lock (_streamWriteLock)
				{
					// Waits for the previous write, so only one write is ever in flight on the
					// stream.
					if (_asyncResult != null && _asyncResult.IsCompleted == false)
					{
						_asyncResult.AsyncWaitHandle.WaitOne();
					}
					var waitHandles = new WaitHandle[] { _writeCompletedEvent };
					const int writeCompletedTimeout = 10 * 1000; // ms
					// Waits up to 10 seconds for the previous write's completion handler; the
					// result is not checked, so after that the write goes ahead anyway.
					WaitHandle.WaitAll(waitHandles, writeCompletedTimeout, true);

					// Reset here so the next send waits until this write has completed.
					_writeCompletedEvent.Reset();

					// The callback runs before the write: it sets the state the server's reply is read in, and the
					// reply can be read before the write's completion comes.
					if (callback != null)
						callback();
					// The continuation task, not the write itself, is stored, so the next send
					// also waits until OnStreamWriteCompleted has run.
					var state = new AsyncCompletionState<SslStream>(_sslStream, null);

					// WriteAsync, not BeginWrite: Mono's SslStream blocks a BeginWrite while the BeginRead is pending.
					_asyncResult = _sslStream.WriteAsync(buffer, 0, buffer.Length).ContinueWith(OnStreamWriteCompleted, state);
				}
			}
			catch (Exception error)
			{
				if (IsCriticalException(error))
					throw;

				// Sets the event again so later sends are not held up by a write that never
				// started, then wraps the error as a ConnectionException.
				_writeCompletedEvent.Set();
				var code = GetSocketErrorCode(error);
				var connectionException = new ConnectionException(Strings.TransportErrorFailedToSendData, code, error);
				throw connectionException;
			}

			return true;
		}

		private bool OpenConnection()
		{
			return OpenConnection(Settings.Host, Settings.Port);
		}

		private bool OpenConnection(string hostName, int port)
		{
			// The address family follows the DNS check made at construction; the host name itself
			// is passed to BeginConnect.
			ClientSocket = new Socket(IsIPv6Supported ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork, SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);

			// Linger on with a zero timeout makes closing the socket drop the connection at once
			// instead of a graceful shutdown.
			ClientSocket.LingerState = new LingerOption(true, 0);
			// Turns off Nagle's algorithm so small messages are sent without delay.
			ClientSocket.NoDelay = true;

			// The socket travels as the async state; a connect failure surfaces when EndConnect is
			// called in the callback.
			ClientSocket.BeginConnect(hostName, port, OnSocketConnectCompleted, ClientSocket);
			return true;
		}

		/// <summary>
		/// Method is called when the TCP is establish.
		/// </summary>
		/// <param name="result"></param>
		/// <remarks>
		/// Creates a secured stream.
		/// </remarks>
		private void OnSocketConnectCompleted(IAsyncResult result)
		{
			try
			{
				var socket = (Socket)result.AsyncState;
				// Throws if the TCP connect failed; the catch blocks turn that into
				// OnConnectionError.
				socket.EndConnect(result);
				OnSocketConnected();
			}
			catch (ConnectionException error)
			{
				OnConnectionError(error.ErrorCode, error.Message, error);
			}
			catch (Exception error)
			{
				if (IsCriticalException(error))
					throw;
				var code = GetSocketErrorCode(error);
				OnConnectionError(code, error.Message, error);
			}
		}

		/// <summary>
		/// This method is called after TCP/IP socket is connected. This is called on a background thread.
		/// </summary>
		private void OnSocketConnected()
		{
			// false means the NetworkStream does not own the socket, which is why Close shuts the
			// socket down itself.
			var stream = new NetworkStream(ClientSocket, false);
			_sslStream = new SslStream(
				stream,
				false, // leaveInnerStreamOpen
				CertificateValidationCallback);

			try
			{
				// The name given to authentication, against which the server certificate is
				// checked.
				var targetHost = TlsHelper.GetTlsTargetHost(Settings.Host);

				// Allows TLS 1.0 to 1.2 and checks certificate revocation according to the
				// constructor's flag.
				_sslStream.BeginAuthenticateAsClient(
					targetHost,
					null, // clientCertificates
					SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls,
					_checkCertificateRevocation,
					OnAuthenticateAsClientCompleted,
					_sslStream);

				// The timeout is armed after authentication has started; OnTimeout reports an
				// error only if the state is still TlsAuthenticating when it fires.
				OnConnectionStateChanged(ConnectionState.TlsAuthenticating);
				_timeoutHandler.SetTimeout(
					ConnectionState.TlsAuthenticating,
					new TimeSpan(0, 0, TlsConnectTimeout),
					OnTimeout);

				Log.Debug("TlsStream - socket connected. Authenticating.");
			}
			catch (Exception error)
			{
				if (IsCriticalException(error))
					throw;
				Log.Error("Failed to establish TLS connection.", error);
				OnConnectionError(
					-2147221455,
					Strings.TlsErrorFailedToEstablishConnection,
					error);
			}
		}

		private void OnTimeout(ConnectionState timeoutState)
		{
			if (IsTerminated)
				return;

			var state = ConnectionState;
			// A timeout that fires after the connection has moved to another state is ignored.
			if (state == timeoutState)
			{
				OnConnectionError(
					-2147221456,
					Strings.ErrorTimeoutWaitingForServerResponse,
					null);
			}
		}

		private bool CertificateValidationCallback(
			object sender,
			X509Certificate certificate,
			X509Chain chain,
			SslPolicyErrors sslPolicyErrors)
		{
			// The final false passes on that invalid server certificates are rejected.
			return TlsHelper.ValidateTlsCertificate(
				Settings,
				certificate,
				chain,
				sslPolicyErrors,
				false	// Invalid TLS server certificates are not allowed.
				);
		}

		/// <summary>
		/// This method is called when the TLS negociation is complete.
		/// </summary>
		/// <param name="result"></param>
		private void OnAuthenticateAsClientCompleted(IAsyncResult result)
		{
			try
			{
				// The timeout is removed first, so it cannot fire while or after the result is
				// handled.
				_timeoutHandler.RemoveTimeout(ConnectionState.TlsAuthenticating);

				var stream = (SslStream)result.AsyncState;
				stream.EndAuthenticateAsClient(result);

				// An unencrypted session is refused with a ConnectionException, handled below.
				if (stream.IsEncrypted == false)
				{
					throw new ConnectionException(Strings.TlsErrorNoEncryption, -2147221485);
				}

				Log.InfoFormat("TLS connection established. Encryption: {0} {1} bit.", stream.CipherAlgorithm, stream.CipherStrength);

				var readState = new AsyncReadState(stream);

				// The first read is already pending by the time listeners react to the
				// authenticated state.
				stream.BeginRead(readState.Buffer, 0, readState.Buffer.Length, OnStreamReadCompleted, readState);
				OnConnectionStateChanged(ConnectionState.TlsAuthenticated);
			}
			catch (AuthenticationException error)
			{
				// e.g. raised when the certificate is not accepted.
				OnConnectionError(
					-2147221454,
					error.Message,
					error);
				// Authentication failures, such as a rejected certificate, are reported with their
				// own code.
				return;

			}
			catch (ConnectionException error)
			{
				OnConnectionError(error.ErrorCode, error.Message, error);
			}
			catch (Exception error)
			{
				if (IsCriticalException(error))
					throw;
				Log.Error("Failed to establish TLS connection.", error);
				var code = GetSocketErrorCode(error);
				OnConnectionError(code, error.Message, error);
			}
		}

		/// <summary>
		/// Used for resends.
		/// </summary>
		private void OnStreamWriteCompleted(Task result, object asyncState)
		{
			try
			{
				var args = (AsyncCompletionState<SslStream>)asyncState;
				var callback = args.Callback;
				// Rethrows any failure of the write itself, so it is reported below.
				result.GetAwaiter().GetResult();

				if (callback != null)
					callback();
			}
			catch (Exception error)
			{
				if (IsCriticalException(error))
					throw;
				var code = GetSocketErrorCode(error);
				OnConnectionError(code, error.Message, error);
			}
			finally
			{
				// Releases waiting senders, unless the transport is terminated.
				if (IsTerminated == false)
					_writeCompletedEvent.Set();
			}
		}

		/// <summary>
		/// Receive async handling.
		/// </summary>
		private void OnStreamReadCompleted(IAsyncResult result)
		{
			try
			{
				var args = (AsyncReadState)result.AsyncState;
				var stream = args.Stream;

				var readLength = stream.EndRead(result);
				// Zero bytes means the remote end closed the connection; the read loop then stops.
				if (readLength == 0)
				{
					// This means that the connection has been closed.
					OnConnectionError((int)System.Net.Sockets.SocketError.ConnectionAborted, Strings.TransportErrorReceivingData, null);
				}
				else
				{
					// The buffer is handled in full before the next read starts, since that read
					// overwrites the same buffer.
					TreatIncomingBuffer(args.Buffer, readLength);

					if (IsTerminated == false)
						stream.BeginRead(args.Buffer, 0, args.Buffer.Length, OnStreamReadCompleted, args);
				}
			}
			catch (ObjectDisposedException error)
			{
				// Expected when Close disposes the stream under a pending read; it is reported
				// only while the transport is not terminated.
				if (IsTerminated == false)
				{
					OnConnectionError(-1, error.Message, error);
				}
			}
			catch (Exception error)
			{
				if (IsCriticalException(error))
					throw;
				var code = GetSocketErrorCode(error);
				OnConnectionError(code, error.Message, error);
			}
		}

		/// <summary>
		/// Calls to these methods are kept only in builds that define DEBUG, and the bodies are
		/// empty either way.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private static void DebugPrint(object value)
		{
		}

		[System.Diagnostics.Conditional("DEBUG")]
		private static void DebugPrint(string message, params object[] args)
		{
		}

		// Checks whether the target address is IPv4 or IPv6
		public static bool CheckIPv6Support(string host)
		{
			// IPv6 is chosen only when the operating system supports it and the first resolved
			// address is IPv6; a SocketException or an empty address list gives false, meaning
			// IPv4.
			try
			{
				// get host IP addresses
				IPHostEntry hostInfo = Dns.GetHostEntry(host);
				// if there are AddressList elements proceeding
				if (hostInfo.AddressList.Length > 0)
				{
					// check if it is IPv6
					return (System.Net.Sockets.Socket.OSSupportsIPv6 && (hostInfo.AddressList[0].AddressFamily == AddressFamily.InterNetworkV6));
				} // if (hostInfo.AddressList.Length > 0)
			} // try
			catch (System.Net.Sockets.SocketException)
			{
				Logger.Log.DebugFormat("Could not check IPv6 support for the '{0}' host. Use IPv4 mode.", host);
			} // catch (System.Net.Sockets.SocketException)
			return false;
		}
	}
}
