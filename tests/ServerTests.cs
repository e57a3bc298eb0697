using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Server;
using Xunit;

namespace Dalneza.Tests
{
	/// <summary>The server stand-in driven by the project's own ConnectionBase (016) over TLS.</summary>
	public class ServerTests
	{
		private static readonly Server Server = StartServer();

		private static Server StartServer()
		{
			var server = new Server(ServerData.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml")));
			server.Start(IPAddress.Loopback, 0);
			return server;
		}

		/// <summary>The least ConnectionBase that logs in: it sends the login when connected and records the outcome.</summary>
		private sealed class LoginConnection : ConnectionBase
		{
			private readonly string _token;
			public readonly ManualResetEvent Done = new ManualResetEvent(false);
			public bool Completed;
			public string FailureText;

			public LoginConnection(string token) : base(new Direct())
			{
				_token = token;
				TestMode = true;
			}

			public void Connect()
			{
				InitiateConnect(new ConnectionSettings { ConnectionType = ConnectionType.Tls, Host = "127.0.0.1", Port = Server.Port, IgnoreTlsCertificateErrors = true }, UserTypes.UserClient);
			}

			protected override MsgStream CreateLoginInitiateMessage(LoginParameters parameters)
			{
				return new MsgLoginInitiate2(parameters.UserType, AuthenticationMethod, parameters.AuthenticationToken, "en", 0, "en-GB", false, -1, "test", -1);
			}

			protected override void RaiseConnected()
			{
				InitiateLogin(new UserCredentials("DEMO", _token, AuthenticationMethod.MitsOnly), null);
			}

			protected override void RaiseLoginCompleted()
			{
				Completed = true;
				Done.Set();
			}

			protected override void RaiseLoginFailed(int errorCode, string errorText)
			{
				FailureText = errorText;
				Done.Set();
			}

			protected override void CheckState() { }
			protected override void OuterTreatIncomingMessage(MitsMessage message) { }
			protected override void DoInvalidateCachedData() { }
			protected override void RaiseServerDisconnecting(DisconnectReason reason, string errorText) { }
			protected override void RaiseDisconnected(int errorCode, string errorText) { }
			protected override void RaiseLoginProgressReceived(ConnectionState statusCode, string statusText) { }
			protected override void RaiseInstrumentBitmapUpdated() { }
		}

		private sealed class Direct : ISynchronizeInvoke
		{
			public bool InvokeRequired { get { return false; } }
			public IAsyncResult BeginInvoke(Delegate method, object[] args) { method.DynamicInvoke(args); return null; }
			public object EndInvoke(IAsyncResult result) { return null; }
			public object Invoke(Delegate method, object[] args) { return method.DynamicInvoke(args); }
		}

		private static LoginConnection LogIn(string token)
		{
			var connection = new LoginConnection(token);
			connection.Connect();
			Assert.True(connection.Done.WaitOne(30000), "no login outcome");
			return connection;
		}

		[Fact]
		public void KnownTokenLogsInAndUnknownTokenIsRefused()
		{
			LoginConnection good = LogIn("demo-token");
			Assert.True(good.Completed, good.FailureText);
			Assert.Equal(1001, good.ClientId);

			LoginConnection bad = LogIn("wrong-token");
			Assert.False(bad.Completed);
			Assert.Equal("Unknown login token.", bad.FailureText);
		}
	}
}
