using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Trade;
using Xunit;

namespace Dalneza.Tests
{
	/// <summary>
	/// The account views (Accounts), logged in to the server stand-in as their own client (1003), so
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
		private readonly IShell _otherShell;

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

		/// <summary>
		/// Runs this thread's message loop until the condition holds (30 s at most). An exception in
		/// a window's message (the shared grid's group rows fail to paint under Mono) is written out
		/// instead of opening Mono's exception dialog.
		/// </summary>
		private static void WaitFor(Func<bool> condition)
		{
			var time = Stopwatch.StartNew();
			var loop = new ApplicationContext();
			System.Threading.ThreadExceptionEventHandler report = (s, e) => Console.WriteLine("window message failed: " + e.Exception.Message);
			Application.ThreadException += report;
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
			Application.ThreadException -= report;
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
			_otherShell = ClientStation.Shell;
			ClientStation.Shell = (IShell)_shell.GetTransparentProxy();
		}

		public void Dispose()
		{
			ClientStation.Shell = _otherShell;   // another test class's host may have set it
			// The connection ends through its invoker; on another thread than the one that made it
			// (xunit may dispose elsewhere) that would wait for a thread no longer pumping.
			if (!_invoker.InvokeRequired)
			{
				_connection.Dispose();
				_invoker.Dispose();
			}
		}

		private T Module<T>(string moduleName, ModuleParameters parameters = null, string account = AccountId) where T : ModulePlugIn, new()
		{
			var module = new T
			{
				Visible = false,
				Parameters = parameters,
				Shell = (IShellMethods)_shell.GetTransparentProxy(),
				ModuleItem = new ModuleItem(ClientModuleType.Module, 1, 0, moduleName, moduleName, typeof(T).FullName, typeof(T).Assembly.Location, "",
					ObjectAttributes.None, default(CompatibleParameters), default(InstrumentTypes), 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes)),
			};
			module.Parameters.Account = account;
			module.Initialize();
			return module;
		}

		private static TControl Find<TControl>(Control parent) where TControl : Control
		{
			return parent.Controls.OfType<TControl>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<TControl>).FirstOrDefault(c => c != null);
		}

		/// <summary>Places an order through the forex trade service and waits for the server's answer.</summary>
		private int PlaceForexOrder(BuySellType buySell, OrderType orderType, double amount, double price, string symbol = "EURUSD", int closePositionId = 0, string account = AccountId)
		{
			var trade = _connection.GetService<IForexTrade>();
			bool priced = false;
			OrderPlacedEventArgs placed = null;
			trade.SpotPriceUpdate += (s, e) => priced = true;
			trade.OrderPlaced += (s, e) => placed = e;
			trade.SetInstrument(account, new Instrument(symbol, InstrumentTypes.ForexSpot, false), null, 100000, 0);
			WaitFor(() => priced);
			Assert.True(trade.RequestPlaceOrder(new OrderParameters(buySell, closePositionId == 0 ? OpenCloseType.ToOpen : OpenCloseType.ToClose, orderType, new OrderDuration(DurationType.GoodTillCancel), amount, 0, price, 0, 0, 0) { ClosePositionId = closePositionId }, null, false, false));
			WaitFor(() => placed != null);
			trade.Dispose();
			return placed.OrderId;
		}

		/// <summary>Buys the amount at market through the trade service once <paramref name="ready"/> holds (its instrument priced), and waits until the order is placed.</summary>
		private static void BuyAtMarket(IOrderTrade trade, double amount, Func<bool> ready)
		{
			OrderPlacedEventArgs placed = null;
			trade.OrderPlaced += (s, e) => placed = e;
			WaitFor(ready);
			Assert.True(trade.RequestPlaceOrder(new OrderParameters(BuySellType.Buy, OpenCloseType.ToOpen, OrderType.Market, new OrderDuration(DurationType.DayOrder), amount, 0, 0, 0, 0, 0), null, false, false));
			WaitFor(() => placed != null);
			trade.Dispose();
		}

		/// <summary>Waits for the open positions grid to show a row of the symbol, and returns it.</summary>
		private static IGridRowItem WaitForRow(OpenPositionsGridView grid, string symbol)
		{
			IGridRowItem row = null;
			WaitFor(() => (row = grid.GridView.ViewModel.DisplayList.OfType<IGridRowItem>().FirstOrDefault(r => ((IPositionModelItem)r.WrappedObject).Symbol == symbol)) != null);
			return row;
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
				// One row per instrument: a single position, or the net of several.
				double net = grid.PositionsList.AllItems.OfType<PositionModelItem>().Where(p => p.InstrumentData.Symbol == "EURUSD").Sum(p => p.Amount);
				Assert.Contains(lines.Skip(1), l => l.StartsWith("EURUSD;") && l.Contains(";\"" + Math.Abs(net).ToString("N0") + "\";"));
			}
		}

		[Fact]
		public void OpenPositionsShowLiveProfitLossFromTheMarketPrices()
		{
			PlaceForexOrder(BuySellType.Buy, OrderType.Market, 40000, 0);
			using (var form = new Form())
			using (var module = Shown<OpenPositions>(form, ModuleNames.OpenPositionsList))
			{
				var grid = Find<OpenPositionsGridView>(module);
				PositionModelItem position = null;
				WaitFor(() => (position = grid.PositionsList.AllItems.OfType<PositionModelItem>().FirstOrDefault(p => p.Amount == 40000 && p.AccountID == AccountId)) != null);
				// The trade feed's prices (bid and ask) value the position at its closing side.
				WaitFor(() => !double.IsNaN(position.RateProfitLossInstrumentCurrency));
				Assert.Equal(40000 * (position.ClosePriceForProfitLossCalculation - position.OpenPriceForProfitLossCalculation), position.RateProfitLossInstrumentCurrency, 6);
				// The feed gives the price valuing it (its own or its net position's) a type: a valid price (the alert list's current value asks the same).
				WaitFor(() => Dalneza.FrontEnd.ClientStation.Prices.PriceAid.PriceTypeToPriceValidity(((PositionModelItemBase)position.ParentPosition ?? position).ClosePrice.PriceType) == PriceValidity.Valid);
				// In the account's currency (EUR): converted at the EURUSD rate, moved off it by the account's currency cut.
				WaitFor(() => !double.IsNaN(position.RateProfitLossAccountCurrency));
				double converted = position.RateProfitLossInstrumentCurrency * position.CurrentExchangeRateInstrumentToAccountRaw;
				Assert.Equal(converted, position.RateProfitLossAccountCurrency, Math.Abs(converted) * 0.001 + 1e-6);
			}
		}

		[Fact]
		public void OpenPositionsValueAStockAtItsLastTradedPrice()
		{
			var trade = _connection.GetService<IStockTrade>();
			bool priced = false;
			trade.OrderPriceUpdate += (s, e) => priced = true;
			trade.SetOrderInstrument(AccountId, new Instrument("AAPL:xnas", InstrumentTypes.Shares, false), 7);
			BuyAtMarket(trade, 7, () => priced);
			using (var form = new Form())
			using (var module = Shown<OpenPositions>(form, ModuleNames.OpenPositionsList))
			{
				var grid = Find<OpenPositionsGridView>(module);
				PositionModelItem position = null;
				WaitFor(() => (position = grid.PositionsList.AllItems.OfType<PositionModelItem>().FirstOrDefault(p => p.Amount == 7 && p.InstrumentData.Symbol == "AAPL:xnas")) != null);
				// A share is valued at its last traded price, typed as StockTrade reports a live exchange price (indicative).
				Assert.Equal(PositionModelItemBase.ProfitLossPriceType.LastTraded, position.ProfitLossPrice);
				WaitFor(() => !double.IsNaN(position.RateProfitLossInstrumentCurrency));
				Assert.Equal(7 * (position.ClosePriceForProfitLossCalculation - position.OpenPriceForProfitLossCalculation), position.RateProfitLossInstrumentCurrency, 6);
			}
		}

		/// <summary>
		/// A short position shows its amount and its close price (the close button's state takes the types prices carry);
		/// after a partial close of a netting client the net row's P/L is that of its trades.
		/// </summary>
		[Fact]
		public void APartlyClosedNetPositionShowsItsTradesAmountsPricesAndProfitLoss()
		{
			PlaceForexOrder(BuySellType.Sell, OrderType.Market, 10000, 0, "EURGBP");
			PlaceForexOrder(BuySellType.Sell, OrderType.Market, 5000, 0, "EURGBP");
			PlaceForexOrder(BuySellType.Buy, OrderType.Market, 4000, 0, "EURGBP");
			using (var form = new Form())
			using (var module = Shown<OpenPositions>(form, ModuleNames.OpenPositionsList))
			{
				var grid = Find<OpenPositionsGridView>(module);
				NetPositionModelItem net = null;
				WaitFor(() => (net = grid.PositionsList.AllItems.OfType<NetPositionModelItem>().FirstOrDefault(p => p.Symbol == "EURGBP")) != null
					&& net.RelatedPositions.Count == 2 && !double.IsNaN(net.ProfitLossIncludingCostsAccountCurrency) && !double.IsNaN(net.RelatedPositions.Sum(p => p.ProfitLossIncludingCostsAccountCurrency)));
				Assert.Equal(new[] { 5000.0, 6000.0 }, net.RelatedPositions.Where(p => p.BuySell == BuySellType.Sell).Select(p => p.Amount).OrderBy(a => a));
				var closeState = ((GridViewButtonColumn)grid.GridView.GetColumnByName("ClosePrice")).CellStateProvider;
				IGridRowItem row = grid.GridView.ViewModel.DisplayList.OfType<IGridRowItem>().First(r => r.WrappedObject == net);
				Assert.True((closeState.GetButtonState(net.ClosePrice, row) & GridViewButtonColumn.ButtonCellState.ShowValue) != 0);
				Assert.Equal(net.RelatedPositions.Sum(p => p.ProfitLossIncludingCostsAccountCurrency), net.ProfitLossIncludingCostsAccountCurrency, 6);
			}
		}

		/// <summary>A bought stock option shows its series' strike and expiry.</summary>
		[Fact]
		public void OpenPositionsShowAStockOptionsStrikeAndExpiry()
		{
			const string account = "1003/USD";
			var trade = _connection.GetService<IOptionTrade>();
			bool priced = false;
			trade.OrderPriceUpdate += (s, e) => priced = true;
			trade.SetOrderInstrument(account, new Instrument("AAPL/15F27C190", InstrumentTypes.StockOptions, false), 2);
			BuyAtMarket(trade, 2, () => priced);
			using (var form = new Form())
			using (var module = Shown<OpenPositions>(form, ModuleNames.OpenPositionsList, account))
			{
				var grid = Find<OpenPositionsGridView>(module);
				IGridRowItem row = WaitForRow(grid, "AAPL/15F27C190");
				Assert.Equal(new object[] { 190.0, new DateTime(2027, 1, 15) }, new[] { row["Strike"], ((DateTime)row["Expiry"]).Date });
			}
		}

		/// <summary>
		/// A bought CFD (3 lots of the index CFD) shows its instrument, side and amount, and a close price, P/L and exposure
		/// (its nominal value) from the live price (the price manager subscribes a CFD through the CFD trade feed; the forex feed refuses it).
		/// </summary>
		[Fact]
		public void OpenPositionsShowABoughtCfdsClosePriceAndProfitLoss()
		{
			var trade = _connection.GetService<ICfdTrade>();
			bool priced = false;
			trade.OrderPriceUpdate += (s, e) => priced = true;
			trade.SetOrderInstrument(AccountId, new Instrument("GER40.I", InstrumentTypes.Cfd, false), BuySellType.Buy, OrderType.Market, 3, 0, 0);
			BuyAtMarket(trade, 3, () => priced);
			using (var form = new Form())
			using (var module = Shown<OpenPositions>(form, ModuleNames.OpenPositionsList))
			{
				var grid = Find<OpenPositionsGridView>(module);
				IGridRowItem row = WaitForRow(grid, "GER40.I");
				Assert.Equal(new object[] { "Germany 40 CFD", BuySellType.Buy, 3.0 }, new[] { ((InstrumentColumnInfo)row["Instrument"]).Description, row["LongShort"], row["Amount"] });
				var position = (PositionModelItemBase)row.WrappedObject;
				WaitFor(() => Dalneza.FrontEnd.ClientStation.Prices.PriceAid.PriceTypeToPriceValidity(((IPrice)row["ClosePrice"]).PriceType) == PriceValidity.Valid && !double.IsNaN((double)row["TradeProfitLoss"]));
				Assert.Equal(3 * (position.ClosePriceForProfitLossCalculation - position.OpenPriceForProfitLossCalculation), (double)row["TradeProfitLoss"], 6);
				Assert.Equal(3 * position.ClosePriceForProfitLossCalculation, (double)row["Exposure"], 6);
			}
		}

		/// <summary>
		/// Bought futures (2 Euro-Bund contracts, 1,000 EUR a point: the instrument's FigureSize) count in the account's balance with the
		/// P/L their row shows, and the row shows their exposure (the nominal value, as a CFD's).
		/// </summary>
		[Fact]
		public void ABoughtFutureCountsInTheBalanceWithTheProfitLossOfItsRow()
		{
			const string account = "1003/USD";   // the other tests here square their FX trades in it: its balance's P/L is the future's (and cents of an option's)
			var clientInformation = _connection.GetService<IClientInformation>();
			bool entity = false, priced = false;
			clientInformation.RequestCalculationEntityIdForAccount(clientInformation.GetAccount(account), (s, e) => entity = true);
			var trade = _connection.GetService<IContractFuturesTrade>();
			trade.OrderPriceUpdate += (s, e) => priced = true;
			trade.SetOrderInstrument(account, new Instrument("FGBLH7", InstrumentTypes.Future, false), 2, false);
			BuyAtMarket(trade, 2, () => priced && entity);
			using (var form = new Form())
			using (var module = Shown<OpenPositions>(form, ModuleNames.OpenPositionsList, account))
			{
				var grid = Find<OpenPositionsGridView>(module);
				IGridRowItem row = WaitForRow(grid, "FGBLH7");
				var position = (PositionModelItemBase)row.WrappedObject;
				WaitFor(() => !double.IsNaN((double)row["TradeProfitLossBaseCurrency"]));
				Assert.Equal(2 * 1000 * position.ClosePriceForProfitLossCalculation, (double)row["Exposure"], 6);

				// The balance values the future at its mid price, the row at its close price a tick off. The stand-in moves its prices once a
				// second: the balance is asked for right after a move that takes the P/L further off (3 ticks more allowed, should one come between).
				double tolerance = 2 * 1000 * 4 * position.InstrumentData.GetTickSize() * position.CurrentExchangeRateInstrumentToAccountRaw, shown = double.NaN;
				WaitFor(() => Math.Abs(shown = (double)row["TradeProfitLossBaseCurrency"]) > 1.1 * tolerance);
				BalanceReceivedEventArgs balance = null;
				Assert.True(clientInformation.RequestBalance(clientInformation.GetAccount(account), (s, e) => balance = e));
				WaitFor(() => balance != null);
				Assert.Equal(shown, balance.Balance.UnrealizedMarginProfitLoss, tolerance);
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

		private static void Click(Control parent, string buttonName)
		{
			var button = (Button)parent.Controls.Find(buttonName, true).Single();
			WaitFor(() => button.Enabled);
			button.PerformClick();
		}

		/// <summary>Shows the open orders, selects all and clicks the button; runs the processing module it launches, as the shell would.</summary>
		private void ProcessFromOpenOrders<T>(string buttonName, string moduleName, params int[] orderIds) where T : ProcessOrders, new()
		{
			using (var form = new Form())
			using (var orders = Module<OpenOrders>("Account.OpenOrders.List"))
			{
				orders.Visible = true;
				form.Controls.Add(orders);
				form.Show();
				var grid = Find<OpenOrdersGridView>(orders);
				WaitFor(() => orderIds.All(id => grid.OpenOrdersList.AllItems.Any(o => o.OrderId == id)));
				grid.GridView.SelectAll();
				if (buttonName == "_btnCancelAll")
				{
					// Cancel all is armed for a few seconds by its own button first.
					Assert.False(orders.Controls.Find(buttonName, true).Single().Enabled);
					Click(orders, "_btnEnableCancelAll");
				}
				Click(orders, buttonName);
			}
			Tuple<string, ModuleParameters> launched = _shell.Launched.Last();
			Assert.Equal(moduleName, launched.Item1);
			Assert.Subset(new HashSet<int>(launched.Item2.OrderIds), new HashSet<int>(orderIds));

			using (var form = new Form())
			using (var processor = Module<T>(moduleName, launched.Item2))
			{
				processor.Visible = true;
				form.Controls.Add(processor);
				form.Show();
				var list = (ListView)processor.Controls.Find("listView", true).Single();
				WaitFor(() => list.Items.Count >= orderIds.Length);
				Click(processor, "btnStart");
				var cache = _connection.GetService<IPositionsAndOrdersCache>();
				var time = Stopwatch.StartNew();
				while (!orderIds.All(id => cache.GetOrderInfo(id, AccountId) == null))
				{
					Assert.True(time.ElapsedMilliseconds < 30000, "orders still open");
					bool read = false;
					cache.RefreshOrdersList(AccountId, (s, e) => read = true);
					WaitFor(() => read);
				}
			}
		}

		[Fact]
		public void OrdersCancelledOneByOneOrAllLeaveTheOpenOrders()
		{
			int first = PlaceForexOrder(BuySellType.Sell, OrderType.Limit, 10000, 2.5);
			ProcessFromOpenOrders<CancelOrders>("_btnCancelOrder", "Trade.All.CancelOrders", first);

			int second = PlaceForexOrder(BuySellType.Sell, OrderType.Limit, 11000, 2.6), third = PlaceForexOrder(BuySellType.Buy, OrderType.Limit, 12000, 0.5);
			ProcessFromOpenOrders<CancelOrders>("_btnCancelAll", "Trade.All.CancelOrders", second, third);
		}

		[Fact]
		public void OrderChangedToMarketFillsIntoAPosition()
		{
			int order = PlaceForexOrder(BuySellType.Buy, OrderType.Limit, 13000, 0.5);
			ProcessFromOpenOrders<ChangeToMarketOrders>("_btnChangeToMarketOrder", "Trade.All.ChangeToMarketOrders", order);

			var cache = _connection.GetService<IPositionsAndOrdersCache>();
			bool read = false;
			cache.RefreshPositionsList(AccountId, (s, e) => read = true);
			WaitFor(() => read);
			int errorCode;
			Assert.Contains(cache.GetPositionInfoList(AccountId, "EURUSD", InstrumentTypes.ForexSpot, out errorCode), p => p.Amount == 13000);
		}

		/// <summary>Shows the module in a window (its grid then follows the rows in view), as the shell does.</summary>
		private T Shown<T>(Form form, string moduleName, string account = AccountId) where T : ModulePlugIn, new()
		{
			T module = Module<T>(moduleName, null, account);
			module.Visible = true;
			form.Controls.Add(module);
			form.Show();
			return module;
		}

		[Fact]
		public void PositionClosedFromTheListShowsInTheClosedPositions()
		{
			const string account = "1003/USD";   // its only position: a row of its own, not under a net position
			PlaceForexOrder(BuySellType.Sell, OrderType.Market, 17000, 0, "EURUSD", 0, account);
			int positionId;
			string netPositionId;
			using (var form = new Form())
			using (var module = Shown<OpenPositions>(form, ModuleNames.OpenPositionsList, account))
			{
				var grid = Find<OpenPositionsGridView>(module);
				IGridItem row = null;
				WaitFor(() => (row = grid.GridView.ViewModel.DisplayList.FirstOrDefault(i => (i.WrappedObject as PositionModelItem)?.Amount == 17000)) != null);
				positionId = ((PositionModelItem)row.WrappedObject).OpeningPositionId;
				netPositionId = ((PositionModelItem)row.WrappedObject).NetPositionId;
				Find<DataGridView>(grid.GridView).Rows[grid.GridView.ViewModel.DisplayList.IndexOf(row)].Selected = true;
				Click(module, "_btnClosePosition");
			}
			Tuple<string, ModuleParameters> launched = _shell.Launched.Last();
			// Square the FX position (its instrument closes by squaring): the forex close-net ticket, for its net position.
			Assert.Equal(ModuleNames.ForexCloseNetPosition, launched.Item1);
			Assert.Equal(netPositionId, launched.Item2.NetPositionId);
			Assert.Equal(account, launched.Item2.Account);

			// The close ticket (Forex) closes it with a trade naming the position.
			PlaceForexOrder(BuySellType.Buy, OrderType.Market, 17000, 0, "EURUSD", positionId, account);
			using (var form = new Form())
			using (var module = Shown<ClosedPositions>(form, "Account.ClosedPositions.List", account))
			{
				var grid = Find<ClosedPositionsGridView>(module);
				WaitFor(() => grid.NettingDetailsList.AllItems.Any(p => p.OpeningPositionId == positionId && p.Amount == 17000 && p.BuySell == BuySellType.Sell));
			}
			// The connection lists the closed positions (module and menu entry) only while a client nets intraday, as this one does.
			ModuleInfo closedPositions = _connection.ModuleList.Single(m => m.ModuleName == "Account.ClosedPositions.List");
			Assert.Contains(_connection.MenuItemList, m => m.ModuleItemId == closedPositions.Id);
		}

		[Fact]
		public void APositionSquaredByATradeNamingNoneShowsInTheClosedPositionsOfAClientNettingInRealTime()
		{
			const string account = "1003/USD";
			PlaceForexOrder(BuySellType.Buy, OrderType.Market, 9000, 0, "USDJPY", 0, account);
			PlaceForexOrder(BuySellType.Sell, OrderType.Market, 9000, 0, "USDJPY", 0, account);
			using (var form = new Form())
			using (var module = Shown<ClosedPositions>(form, "Account.ClosedPositions.List", account))
			{
				var grid = Find<ClosedPositionsGridView>(module);
				WaitFor(() => grid.NettingDetailsList.AllItems.Any(p => p.Amount == 9000));
				// Its P/L in the account's currency is the instrument's converted at the row's rate (USD per JPY), its expiry the value date.
				ClosedPositionModelItem closed = grid.NettingDetailsList.AllItems.Last(p => p.Amount == 9000);
				Assert.Equal(closed.ProfitLossIncludingCostsInstrumentCurrency * closed.CloseExchangeRate, closed.ProfitLossIncludingCosts, 6);
				Assert.InRange(closed.CloseExchangeRate, 0.001, 0.1);
				Assert.Equal(DateTime.Today, closed.ExpiryDate);
			}
		}

		[Fact]
		public void AccountToolbarShowsBalanceAndMarginThatATradeChanges()
		{
			Func<string[]> figures = () =>
			{
				using (var form = new Form())
				using (var toolbar = Shown<AccountToolbar>(form, "Account.Toolbar.Display"))
				{
					var labels = new[] { "labelCashBalanceValue", "labelAccountValueValue", "labelMarginAvailableValue", "labelMarginUtilisationValue" }
						.Select(name => toolbar.Controls.Find(name, true).Single()).ToArray();
					WaitFor(() => labels.All(l => l.Text != ""));
					return labels.Select(l => l.Text).ToArray();
				}
			};
			string[] before = figures();
			PlaceForexOrder(BuySellType.Buy, OrderType.Market, 200000, 0);
			string[] after = figures();

			Assert.Equal(before[0], after[0]);      // cash stays
			Assert.NotEqual(before[2], after[2]);   // margin available shrinks by the new position's margin
		}
	}
}
