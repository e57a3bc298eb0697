using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Server;
using Xunit;

namespace System.Runtime.CompilerServices
{
	/// <summary>Marks the method the runtime calls as the module loads (net48 lacks the type; Mono honours it).</summary>
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}

namespace Dalneza.Tests
{
	/// <summary>
	/// The one server stand-in of the test classes that log in to it. Those classes share one
	/// collection with the form tests (which trade on it too), so xunit runs them one after the other.
	/// </summary>
	internal static class StandIn
	{
		public const string Collection = "WinForms";

		public static readonly Lazy<Server> Started = new Lazy<Server>(() =>
		{
			var server = new Server(ServerData.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml")));
			server.Start(IPAddress.Loopback, 0);
			return server;
		});

		/// <summary>
		/// Each connection (Dalneza.Mits2.Communication) watches the network from its creation to its Dispose. Mono closes its watch
		/// socket when the last watcher goes, and a watcher coming right after can end the process ("Operation
		/// already in progress" in LinuxNetworkChange.OnDataAvailable). One watcher for the whole run keeps it open.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void WatchNetwork()
		{
			NetworkChange.NetworkAvailabilityChanged += delegate { };
			// Each class makes its own connection. Under Mono one whose TLS write waits on its read keeps a pool
			// thread per ping waiting behind it; the pool then adds threads too slowly for the other connections.
			System.Threading.ThreadPool.SetMinThreads(256, 256);
		}
	}

	/// <summary>
	/// The server stand-in over TLS, read with the protocol library's own frame and login message classes. (Through
	/// ConnectionBase itself once its TLS transport reaches Connected and can write under Mono.)
	/// </summary>
	[Collection(StandIn.Collection)]
	public class ServerTests
	{
		private static readonly Server Server = StandIn.Started.Value;
		private SslStream _stream;
		private readonly byte[] _buffer = new byte[200000];
		private int _length;

		private MitsMessage LogIn(string token)
		{
			var client = new TcpClient("127.0.0.1", Server.Port);
			_stream = new SslStream(client.GetStream(), false, (sender, certificate, chain, errors) => true);
			_stream.AuthenticateAsClient("mitslive.tradingvendor.example", null, SslProtocols.Tls12, false);
			Send(MessageTypes.msgLoginInitiate2, 0, new MsgLoginInitiate2(UserTypes.UserClient, AuthenticationMethod.MitsOnly, token, "en", 0, "en-GB", false, -1, "test", -1));
			return Next();
		}

		private void Send(MessageTypes type, int handle, MsgStream body)
		{
			byte[] frame = MitsMessage.CreateMessage(handle, type, body.ToBytes());
			_stream.Write(frame, 0, frame.Length);
		}

		private MitsMessage Next()
		{
			while (true)
			{
				MitsMessage message;
				int used = MitsMessage.ParseBuffer(_buffer, _length, 0, out message);
				if (used > 0)
				{
					Buffer.BlockCopy(_buffer, used, _buffer, 0, _length - used);
					_length -= used;
					return message;
				}
				_length += _stream.Read(_buffer, _length, _buffer.Length - _length);
			}
		}

		private MitsMessage Next(MessageTypes type)
		{
			MitsMessage message;
			while ((message = Next()).Type != type)
			{
			}
			return message;
		}

		[Fact]
		public void KnownTokenLogsInAndUnknownTokenIsRefused()
		{
			MitsMessage refused = LogIn("wrong-token");
			Assert.Equal(MessageTypes.msgDisconnect, refused.Type);
			Assert.Equal(DisconnectReason.InvalidLoginOrPassword, MsgDisconnect.FromStream(refused.Body).Reason);

			MitsMessage accepted = LogIn("demo-token");
			MsgLoginAccept2 accept = MsgLoginAccept2.FromStream(accepted.Body);
			Assert.Equal(LoginMode.RegularMode, accept.LoggedInMode);
			Assert.Equal(1001, accept.ClientOrEmployeeId);
		}

		[Fact]
		public void LimitOrderIsKeptAndFillsIntoAPosition()
		{
			LogIn("second-token");
			var order = new TradeData { Account = "1002/USD", TradeState = TradeMsgStates.RequestPlaceOrder, InstrumentType = InstrumentTypes.ForexSpot,
				Instrument = "EURUSD", Amount = 10000, BuySell = BuySellType.Buy, PlaceOrderType = OrderType.Limit, Price = 2.0 };
			var body = new MsgStream();
			order.ToStream(body);
			Send(MessageTypes.msgTrade, 4, body);
			var placed = new TradeData();
			placed.FromStream(Next(MessageTypes.msgTrade).Body);
			Assert.Equal(TradeMsgStates.OrderPlaced, placed.TradeState);

			MsgStream confirmation = Next(MessageTypes.msgTradeConfirmation).Body;
			Assert.Equal("1002/USD", confirmation.ReadUnicodeString());
			Assert.Equal(placed.OrderId, confirmation.ReadInt());

			var request = new MsgStream();
			request.WriteByte(1);                   // net positions
			request.WriteUnicodeString("1002/USD");
			request.WriteInt(1002);
			Send(MessageTypes.msgPositionList, 5, request);
			MsgStream positions = Next(MessageTypes.msgPositionList).Body;
			positions.SkipBytes(1);
			Assert.Equal("1002/USD", positions.ReadUnicodeString());
			Assert.Equal(0, positions.ReadInt());
			positions.SkipBytes(2);                 // columns follow, no more data
			for (int columns = positions.ReadShort(); columns > 0; columns--)
			{
				positions.ReadANSIString();
				positions.SkipBytes(2 + 2 + 4);
			}
			Assert.Equal(1, positions.ReadShort()); // one net position
		}
	}
}
