// Stand-in for the trading server: one client connection. TLS, framing (MitsMessage), login,
// pings and connect data; the other requests are answered in the Session.*.cs files.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private static int s_lastSessionId;

		private readonly Server _server;
		private readonly TcpClient _client;
		private readonly System.Collections.Generic.Queue<byte[]> _queue = new System.Collections.Generic.Queue<byte[]>();
		private DateTime _lastWrite = DateTime.UtcNow;
		private SslStream _stream;

		public Session(Server server, TcpClient client)
		{
			_server = server;
			_client = client;
		}

		private ServerData Data
		{
			get { return _server.Data; }
		}

		/// <summary>The user logged in on this connection; null before login.</summary>
		private UserData User { get; set; }

		private int SessionId { get; set; }

		public void Run()
		{
			try
			{
				_stream = new SslStream(_client.GetStream(), false);
				_stream.AuthenticateAsServer(_server.Certificate, false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);

				// Mono's SslStream cannot write while a read is pending, so this one thread both
				// reads (when the socket has data) and writes the frames other threads queued.
				var buffer = new byte[70000];
				int length = 0;
				while (true)
				{
					FlushQueue();
					if (!_client.Client.Poll(20000, SelectMode.SelectRead))
					{
						// Mono's SslStream can hold a client's write back while its read waits for data: a ping
						// echo after half a second without a frame ends that read (the client takes it as an echo).
						if (DateTime.UtcNow - _lastWrite > TimeSpan.FromMilliseconds(500))
							Send(MessageTypes.msgPing, 0, new MsgStream(new byte[] { 0xff }));
						continue;
					}
					int read = _stream.Read(buffer, length, buffer.Length - length);
					if (read <= 0)
						break;
					length += read;

					int offset = 0;
					MitsMessage message;
					int used;
					while ((used = MitsMessage.ParseBuffer(buffer, length, offset, out message)) > 0)
					{
						offset += used;
						Handle(message);
					}
					Buffer.BlockCopy(buffer, offset, buffer, 0, length - offset);
					length -= offset;
				}
			}
			catch (IOException)
			{
			}
			catch (AuthenticationException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (Exception error) when (!(error is System.Threading.ThreadAbortException))
			{
				Console.Error.WriteLine("Mits2Server session ended: " + error);
			}
			finally
			{
				Close();
			}
		}

		private void Close()
		{
			Data.Unsubscribe(this);
			_onClose();
			_client.Close();
		}

		/// <summary>Queues one frame; the session thread writes it (replies and pushes from the price thread alike).</summary>
		public void Send(MessageTypes type, int handle, MsgStream body)
		{
			lock (_queue)
				_queue.Enqueue(MitsMessage.CreateMessage(handle, type, body.ToBytes()));
		}

		private void FlushQueue()
		{
			while (true)
			{
				byte[] frame;
				lock (_queue)
				{
					if (_queue.Count == 0)
						return;
					frame = _queue.Dequeue();
				}
				_stream.Write(frame, 0, frame.Length);
				_lastWrite = DateTime.UtcNow;
			}
		}

		private void Handle(MitsMessage message)
		{
			MsgStream body = message.Body;
			int handle = message.SubObjectHandle;
			switch (message.Type)
			{
				case MessageTypes.msgPing:
					if (body.ReadByte() == 0)
						Send(MessageTypes.msgPing, 0, new MsgStream(new byte[] { 0xff }));
					return;

				case MessageTypes.msgConnectData:
					var reply = new MsgStream();
					reply.WriteInt(0);
					reply.WriteUnicodeString(Data.Version);
					Send(MessageTypes.msgConnectData, 0, reply);
					return;

				case MessageTypes.msgLoginInitiate2:
					Login(body);
					return;
			}

			if (User == null)
				return;

			HandleLoggedIn(message.Type, handle, body);
		}

		/// <summary>LoginInitiate2: the token names the user; a known token gets LoginAccept2, any other Disconnect.</summary>
		private void Login(MsgStream body)
		{
			body.ReadByte();                // user type
			body.ReadShort();               // 10
			body.ReadUnicodeString();       // language code
			body.ReadInt();                 // last release note id
			body.ReadUnicodeString();       // culture code
			body.ReadByte();                // force disconnect elsewhere
			body.ReadInt();                 // preferred partner id
			body.ReadANSIString1();         // version info
			body.ReadByte();                // authentication method
			string token = body.ReadUnicodeString();

			UserData user = Data.FindUser(token);
			if (user == null)
			{
				var refuse = new MsgStream();
				refuse.WriteInt((int)DisconnectReason.InvalidLoginOrPassword);
				refuse.WriteUnicodeString(string.IsNullOrEmpty(token) ? "No login token given." : "Unknown login token.");
				Send(MessageTypes.msgDisconnect, 0, refuse);
				return;
			}

			User = user;
			SessionId = System.Threading.Interlocked.Increment(ref s_lastSessionId);
			var accept = new MsgStream();
			accept.WriteByte((byte)LoginMode.RegularMode);
			accept.WriteInt(1);             // server index
			accept.WriteInt(user.ClientId);
			accept.WriteInt(SessionId);
			accept.WriteInt(user.UserId);
			accept.WriteShort(0);           // no session key
			accept.WriteInt((int)AuthenticationTypes.PasswordOnly);
			Send(MessageTypes.msgLoginAccept2, 0, accept);

			PushCatalog();
			WatchAlerts();
		}
	}
}
