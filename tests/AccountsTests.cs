using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Trade;
using Xunit;

namespace Dalneza.Tests
{
	/// <summary>
	/// Part 025, the account views, logged in to the server stand-in as their own client (1003), so
	/// that the trades here touch no other test's account. Forms: the WinForms collection; the
	/// connection's callbacks come through this thread's message queue.
	/// </summary>
	[Collection("WinForms")]
	public class AccountsTests : IDisposable
	{
		private const string AccountId = "1003/EUR";
		private readonly Control _invoker = new Control();
		private readonly IConnectionControl _connection;
		private readonly ShellProxy _shell;

		/// <summary>The shell as modules see it: its connection and services, trading on, launches recorded.</summary>
		private class ShellProxy : RealProxy, IRemotingTypeInfo
		{
			public readonly List<Tuple<string, ModuleParameters>> Launched = new List<Tuple<string, ModuleParameters>>();
			private readonly IConnectionControl _connection;
			private InstrumentHandler _instruments;

			public ShellProxy(Type type, IConnectionControl connection) : base(type) { _connection = connection; }

			public string TypeName { get; set; }
			public bool CanCastTo(Type type, object o) { return type.IsInterface; }

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				var method = (System.Reflection.MethodInfo)call.MethodBase;
				object result = null;
				if (method.Name == "get_Connection")
					result = _connection;
				else if (method.Name == "get_Services")
					result = new ShellProxy(typeof(IClientStationServices), _connection).GetTransparentProxy();
				else if (method.Name == "GetService")
					result = _connection.GetService(method.IsGenericMethod ? method.GetGenericArguments()[0] : (Type)call.Args[0]);
				else if (method.Name == "get_Instruments")
					result = _instruments ?? (_instruments = new InstrumentHandler((IShell)GetTransparentProxy(),
						(IInstrumentDefaultsHandler)new ShellProxy(typeof(IInstrumentDefaultsHandler), _connection).GetTransparentProxy(), _connection.GetService<IInstrumentCache>(), _connection));
				else if (method.Name == "get_IsTradingEnabled")
					result = true;
				else if (method.Name == "LaunchModule")
					Launched.Add(Tuple.Create((string)call.Args[0], (ModuleParameters)call.Args[1]));
				else if (method.ReturnType.IsInterface)
					result = new ShellProxy(method.ReturnType, _connection).GetTransparentProxy();
				else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
					result = Activator.CreateInstance(method.ReturnType);
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		/// <summary>Runs this thread's message loop until the condition holds (30 s at most).</summary>
		private static void WaitFor(Func<bool> condition)
		{
			var time = Stopwatch.StartNew();
			var loop = new ApplicationContext();
			using (var timer = new Timer { Interval = 20 })
			{
				timer.Tick += (s, e) =>
				{
					if (condition() || time.ElapsedMilliseconds > 30000)
						loop.ExitThread();
				};
				timer.Start();
				Application.Run(loop);
			}
			Assert.True(condition(), "timed out");
		}

		public AccountsTests()
		{
			IntPtr handle = _invoker.Handle;
			bool loggedIn = false;
			string failure = null;
			_connection = ConnectionFactory.GetConnection(_invoker);
			_connection.DataPath = AppDomain.CurrentDomain.BaseDirectory;
			_connection.Connected += (s, e) => _connection.InitiateLogin(new UserCredentials("accounts", "accounts-token", AuthenticationMethod.Sso), null);
			_connection.LoginCompleted += (s, e) => loggedIn = true;
			_connection.LoginFailed += (s, e) => failure = "login failed " + e.ErrorCode;
			_connection.InitiateConnect(new ConnectionSettings { ConnectionType = ConnectionType.Tls, Host = "127.0.0.1", Port = StandIn.Started.Value.Port, IgnoreTlsCertificateErrors = true });
			WaitFor(() => loggedIn || failure != null);
			Assert.Null(failure);
			bool clients = false, accounts = false;
			var clientInformation = _connection.GetService<IClientInformation>();
			clientInformation.RefreshClients((s, e) => clients = true, true);
			clientInformation.RefreshAccounts((s, e) => accounts = true);
			WaitFor(() => clients && accounts);
			// As the shell does once the instrument files are in: the cache builds from them.
			var instruments = _connection.GetService<IInstrumentCache>();
			instruments.InstrumentFilesReady = true;
			WaitFor(() => instruments.IsInstrumentDataReady);
			_shell = new ShellProxy(typeof(IShellMethods), _connection);
			ClientStation.Shell = (IShell)_shell.GetTransparentProxy();
		}

		public void Dispose()
		{
			ClientStation.Shell = null;
			_connection.Dispose();
			_invoker.Dispose();
		}

		private T Module<T>(string moduleName) where T : ModulePlugIn, new()
		{
			var module = new T
			{
				Visible = false,
				Shell = (IShellMethods)_shell.GetTransparentProxy(),
				ModuleItem = new ModuleItem(ClientModuleType.Module, 1, 0, moduleName, moduleName, typeof(T).FullName, typeof(T).Assembly.Location, "",
					ObjectAttributes.None, default(CompatibleParameters), default(InstrumentTypes), 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes)),
			};
			module.Parameters.Account = AccountId;
			module.Initialize();
			return module;
		}

		private static TControl Find<TControl>(Control parent) where TControl : Control
		{
			return parent.Controls.OfType<TControl>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<TControl>).FirstOrDefault(c => c != null);
		}

		/// <summary>Places an order through the forex trade service and waits for the server's answer.</summary>
		private int PlaceForexOrder(BuySellType buySell, OrderType orderType, double amount, double price)
		{
			var trade = _connection.GetService<IForexTrade>();
			bool priced = false;
			OrderPlacedEventArgs placed = null;
			trade.SpotPriceUpdate += (s, e) => priced = true;
			trade.OrderPlaced += (s, e) => placed = e;
			trade.SetInstrument(AccountId, new Instrument("EURUSD", InstrumentTypes.ForexSpot, false), null, 100000, 0);
			WaitFor(() => priced);
			Assert.True(trade.RequestPlaceOrder(new OrderParameters(buySell, OpenCloseType.ToOpen, orderType, new OrderDuration(DurationType.GoodTillCancel), amount, 0, price, 0, 0, 0), null, false, false));
			WaitFor(() => placed != null);
			trade.Dispose();
			return placed.OrderId;
		}

		[Fact]
		public void OpenPositionsShowATradeAndExportAsCsv()
		{
			PlaceForexOrder(BuySellType.Buy, OrderType.Market, 30000, 0);
			using (var module = Module<OpenPositions>(ModuleNames.OpenPositionsList))
			{
				var grid = Find<OpenPositionsGridView>(module);
				WaitFor(() => grid.PositionsList.AllItems.OfType<PositionModelItem>().Any(p => p.Amount == 30000 && p.AccountID == AccountId));

				string[] lines = grid.GetGridExportViewForCSV().GetCSV(grid.GridView.ViewModel.DisplayList, ";").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
				Assert.Contains(lines.Skip(1), l => l.Contains("EURUSD") && (l.Contains("30,000") || l.Contains("30000")));
			}
		}

		[Fact]
		public void OpenOrdersShowAPlacedLimitOrder()
		{
			int orderId = PlaceForexOrder(BuySellType.Sell, OrderType.Limit, 20000, 2.5);
			using (var module = Module<OpenOrders>("Account.OpenOrders.List"))
			{
				var grid = Find<OpenOrdersGridView>(module);
				WaitFor(() => grid.OpenOrdersList.AllItems.Any(o => o.OrderId == orderId));
			}
		}
	}
}
