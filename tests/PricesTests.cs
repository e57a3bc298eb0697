/*
 * Runs the client's price modules against a local server over TLS without the real Shell.
 * PriceModuleHost builds a window on the test thread and proxy objects answering the Shell's
 * interfaces. Its connection logs in, reads the accounts and waits for the instrument cache, all
 * before any test runs. Tests open a module through Open, which sets the Shell-side properties and
 * calls Initialize on the window thread. They then reach controls and private handlers by
 * reflection and drive them through Run, so every call happens on that thread. Trades go to the
 * server and are checked through NetAmount, which refreshes the positions cache and sums the
 * account's net amount. One host serves every test of the class, and each Open replaces the
 * previous module in the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.SettingsStore;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>
    /// Hosts the price modules (Prices) as the Shell does: in a window of the test thread (the one window
    /// thread, see WinFormsCollection), with a shell whose connection is logged in to the server stand-in as the demo user.
    /// </summary>
    public sealed class PriceModuleHost : IDisposable
    {
        /// <summary>
        /// The host's one window. Run marshals every module call to its thread, and the connection
        /// is created against it.
        /// </summary>
        private readonly Form _form;
        /// <summary>
        /// Created on the first get_Instruments call through the Shell proxy and then kept, so
        /// every module shares one InstrumentHandler.
        /// </summary>
        private InstrumentHandler _instruments;
        /// <summary>
        /// Every module Open made, kept so Dispose can dispose each of them even after the window
        /// has dropped them from its controls.
        /// </summary>
        private readonly List<Control> _opened = new List<Control>();
        /// <summary>
        /// The services and Shell proxies read this field when they are called, not when they are
        /// built, so they see the connection assigned later in the constructor.
        /// </summary>
        public readonly IConnectionControl Connection;
        public readonly IShellMethods Shell;
        /// <summary>
        /// Texts that modules pass to the host's ShowMessage, in call order; additions take a lock
        /// on the list itself.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>The trading safety settings the shell's settings answer.</summary>
        public TradingSafetyFlags SafetySettings;

        /// <summary>
        /// Builds the window, then the proxies, then the connection, and blocks until login,
        /// accounts and instrument data are ready. A failed login fails the Assert.Null here, which
        /// fails every test of the class.
        /// </summary>
        public PriceModuleHost()
        {
            // The window is shown so its handle exists; Invoke needs a created handle to marshal
            // calls to the window thread.
            _form = new Form { ShowInTaskbar = false, Size = new System.Drawing.Size(900, 700) };
            _form.Show();

            // The Shell's services: the connection itself and the services it makes; null for others.
            var services = (IClientStationServices)new Answering(typeof(IClientStationServices), call =>
            {
                // Only GetService is answered. Every other member of the services interface gets
                // null, or its type's default value through Answering.
                if (call.MethodName != "GetService")
                    return null;
                // GetService may be called generically, with the type as type argument, or with a
                // Type argument; both forms are read here.
                Type type = call.MethodBase.IsGenericMethod ? call.MethodBase.GetGenericArguments()[0] : (Type)call.Args[0];
                // The instrument defaults store gets an empty proxy, so the store exists but each
                // of its calls returns null or a default value.
                if (type == typeof(IInstrumentDefaultsDataStoreService))
                    return new Answering(type, c => null).GetTransparentProxy();
                try
                {
                    // The connection serves its own interfaces itself. Any other type goes to
                    // Connection.GetService, and the ArgumentException it throws for a type it
                    // lacks becomes null.
                    return type.IsInstanceOfType(Connection) ? Connection : Connection.GetService(type);
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }).GetTransparentProxy();
            Shell = (IShellMethods)new Answering(typeof(IShellMethods), call =>
            {
                switch (call.MethodName)
                {
                    case "get_Connection": return Connection;
                    case "get_Services": return services;
                    // The handler is created on first use with the Shell proxy and the services,
                    // then cached in _instruments.
                    case "get_Instruments": return _instruments ?? (_instruments = new InstrumentHandler(Shell, services));
                    case "get_IsTradingEnabled": return true;
                    // Trade preferences with the default region and every instrument type allowed.
                    case "get_ClientTradePreferences": return new ClientTradePreferences(default(TradeRegion), InstrumentTypes.AllInstruments);
                    // The settings answer only TradingSafetySettings, read from SafetySettings at
                    // each call, so a test that changes the field changes what modules see next.
                    case "get_Settings": return new Answering(typeof(ISettings), c => c.MethodName == "get_TradingSafetySettings" ? (object)SafetySettings : null).GetTransparentProxy();
                }
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                // Any other member returning an interface of the client's own namespaces gets an
                // empty proxy instead of null, so calls chained on it still return. Other return
                // types get null or a default value.
                return type.IsInterface && type.Namespace.StartsWith("Dalneza") ? new Answering(type, c => null).GetTransparentProxy() : null;
            }).GetTransparentProxy();
            // Set before connecting, so code reading the static ClientStation.Shell finds this
            // proxy.
            ClientStation.Shell = Shell;

            bool loggedIn = false;
            string failure = null;
            // The local lets the event handlers below capture the connection without going through
            // the field.
            IConnectionControl connection = Connection = ConnectionFactory.GetConnection(_form);
            // Login starts only after Connected fires, using the demo user's SSO credentials.
            connection.Connected += (s, e) => connection.InitiateLogin(new UserCredentials("demo", "demo-token", AuthenticationMethod.Sso), null);
            connection.LoginCompleted += (s, e) => loggedIn = true;
            connection.LoginFailed += (s, e) => failure = "login failed " + e.Text;
            connection.InitiateConnect(new ConnectionSettings { ConnectionType = ConnectionType.Tls, Host = "127.0.0.1", Port = StandIn.Started.Value.Port, IgnoreTlsCertificateErrors = true });
            // Waits until either event has fired; failure holds LoginFailed's text, so the assert
            // below shows why it failed.
            WaitFor(() => loggedIn || failure != null, "the login");
            Assert.Null(failure);
            bool accountsRead = false;
            // The accounts and then the instrument cache are loaded once here, before any test
            // opens a module.
            Connection.GetService<IClientInformation>().RefreshAccounts((s, e) => accountsRead = true);
            WaitFor(() => accountsRead, "the accounts");
            var instruments = Connection.GetService<IInstrumentCache>();
            // Marks the instrument files ready, then waits until the cache reports its data ready.
            instruments.InstrumentFilesReady = true;
            WaitFor(() => instruments.IsInstrumentDataReady, "the instrument cache");
        }

        /// <summary>Opens the module in the host window as the Shell does: created by type, its Shell properties set, then Initialize.</summary>
        public T Open<T>(string moduleName, string account, double amount, params string[] symbols) where T : ModulePlugIn
        {
            // Each symbol is added as a ForexSpot instrument. A share is added afterwards instead,
            // through ModuleInitializeForReuse, as ASharesRowShowsItsOwnPrices does.
            var parameters = new ModuleParameters { Account = account, Amount = amount };
            foreach (string symbol in symbols)
                parameters.Instruments.Add(new Instrument(symbol, InstrumentTypes.ForexSpot, false));
            // The module host records the second argument of each ShowMessage call in Messages and
            // answers every other call with null or a default value.
            var host = (IModuleHost)new Answering(typeof(IModuleHost), call =>
            {
                if (call.MethodName == "ShowMessage")
                    lock (Messages) Messages.Add((string)call.Args[1]);
                return null;
            }).GetTransparentProxy();
            ClientStation.Shell = Shell;   // another host may have set its own
            return Run(() =>
            {
                // The true argument lets Activator use a non-public parameterless constructor.
                var module = (T)Activator.CreateInstance(typeof(T), true);
                module.Shell = Shell;
                module.Host = host;
                module.Parameters = parameters;
                // The item carries the module name and the module's full type name; the remaining
                // arguments are empty or default values.
                module.ModuleItem = new ModuleItem(ClientModuleType.Module, 1, 0, moduleName, moduleName, typeof(T).FullName, "", "", ObjectAttributes.None,
                    default(CompatibleParameters), InstrumentTypes.AllInstruments, 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes));
                // Only one module sits in the window at a time. The previous one leaves the
                // controls but stays in _opened until Dispose.
                _form.Controls.Clear();
                _opened.Add(module);
                _form.Controls.Add(module);
                module.Dock = DockStyle.Fill;
                // Initialize comes last, after Shell, Host, Parameters and ModuleItem are set and
                // the module is docked.
                module.Initialize();
                return module;
            });
        }

        /// <summary>
        /// Runs the function on the window thread and returns its result. Invoke blocks until it
        /// has run, and an exception it throws comes back to the caller.
        /// </summary>
        public T Run<T>(Func<T> function) { return (T)_form.Invoke(function); }

        public void Run(Action action) { _form.Invoke(action); }

        /// <summary>
        /// Uses TradeModuleHost's wait; what names the condition awaited.
        /// </summary>
        public static void WaitFor(Func<bool> condition, string what)
        {
            TradeModuleHost.WaitFor(condition, what);
        }

        /// <summary>Calls a private member: a method with its arguments, or a handler the Designer wires.</summary>
        public static object Call(object target, string name, params object[] args)
        {
            // Arguments must be non-null, since their runtime types select the overload. GetMethod
            // finds a private member only on the type that declares it, not through a derived
            // type, which is why the loop climbs base types until it finds the method.
            for (Type type = target.GetType(); ; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args.Select(a => a.GetType()).ToArray(), null);
                if (method != null)
                    return method.Invoke(target, args);
            }
        }

        /// <summary>The account's net amount of the instrument, from the positions cache refreshed as the account windows do.</summary>
        public double NetAmount(string account, string symbol)
        {
            bool done = false;
            // The cache service is fetched and used on the window thread.
            var cache = Run(() => Connection.GetService<IPositionsAndOrdersCache>());
            CacheResult result = Run(() => cache.RefreshNetPositionsList(account, (s, e) => done = true, true));
            // The wait ends on either a DataAlreadyCached result or the completion callback; the
            // result is named in the message on timeout.
            WaitFor(() => result == CacheResult.DataAlreadyCached || done, "the positions cache: " + result);
            // Sums the amounts of the symbol's ForexSpot net positions. For example, positions of
            // 10000 and -5000 give 5000. A null list gives 0, and the error code is discarded.
            return Run(() => cache.GetNetPositionInfoList(account, symbol, InstrumentTypes.ForexSpot, out int error)?.Sum(p => p.Amount) ?? 0);
        }

        public void Dispose()
        {
            // Disposing waits for messages handed to this window thread (Mono's EndInvoke does not run
            // them from the window's own thread), so it runs beside the window's messages.
            var ended = System.Threading.Tasks.Task.Run(() => Connection.Dispose());
            // The test thread stays in WaitFor until the connection's disposal task has finished.
            WaitFor(() => ended.IsCompleted, "the connection's end");
            // The modules opened go with the connection, not to the finalizer (off the window thread).
            _opened.ForEach(module => module.Dispose());
            // The window goes after its modules, and clearing the static Shell leaves nothing of
            // this host for a later one.
            _form.Dispose();
            ClientStation.Shell = null;
        }

        /// <summary>An interface whose calls the given function answers; value types default to zero.</summary>
        private sealed class Answering : RealProxy
        {
            private readonly Func<IMethodCallMessage, object> _answer;

            public Answering(Type type, Func<IMethodCallMessage, object> answer) : base(type) { _answer = answer; }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // The return type comes from the called MethodInfo. Property getters arrive as
                // get_ methods, which is how the Shell proxy's switch matches them.
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                object result = _answer(call);
                // The return message must carry a value that unboxes to the return type, so null
                // becomes false for bool or 0 for int. A void return stays null.
                if (result == null && type.IsValueType && type != typeof(void))
                    result = Activator.CreateInstance(type);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }

    /// <summary>The price list, the trade board and the forex board (Prices) against the server stand-in.</summary>
    [Collection("WinForms")]
    public class PricesTests : IClassFixture<PriceModuleHost>
    {
        private const string Account = "1001/USD";
        private readonly PriceModuleHost host;

        public PricesTests(PriceModuleHost host)
        {
            this.host = host;
        }

        private static ViewModelDisplayHost Display(PricesModuleBase module)
        {
            // Reads DisplayHost by reflection, public or not, declared on PricesModuleBase, so it
            // serves PriceList and DalnezaForexBoard alike.
            return (ViewModelDisplayHost)typeof(PricesModuleBase).GetProperty("DisplayHost", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(module);
        }

        private PriceListInstrument Instrument(PricesModuleBase module, string symbol)
        {
            // Single fails the test unless the module holds exactly one instrument with that
            // symbol.
            return host.Run(() => Display(module).GetAllInstrumentsNotOrdered().Single(i => i.InstrumentData.Symbol == symbol));
        }

        /// <summary>Opens a board with an EURUSD tile that asks before a quick trade, waits for a price, and returns the tile's ask control.</summary>
        private Dalneza.FrontEnd.ClientStation.Controls.PriceControl AskOfATileAskingBeforeQuickTrade(out PriceListInstrument eurusd, out Tile tile)
        {
            // A board for 10000 EURUSD. Its tile gets AskBeforeQuickTrade directly on the tile,
            // not through the host's SafetySettings.
            var board = host.Open<PriceList>("Price.All.Board", Account, 10000, "EURUSD");
            PriceListInstrument instrument = eurusd = Instrument(board, "EURUSD");
            Tile opened = tile = host.Run(() => ((BoardDisplay)Display(board).CurrentView).GetTileForInstrument(instrument));
            host.Run(() => opened.TradingSafetySettings = TradingSafetyFlags.AskBeforeQuickTrade);
            // The wait ends once the instrument can be bought, so the ask control returned already
            // shows a live price.
            PriceModuleHost.WaitFor(() => host.Run(() => instrument.CanDirectTrade(BuySellType.Buy)), "a price");
            // The ask control is the tile's private priceAsk field.
            return (Dalneza.FrontEnd.ClientStation.Controls.PriceControl)typeof(Tile).GetField("priceAsk", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(opened);
        }

        [Fact]
        public void PriceListShowsTheMovingPricesOfItsInstruments()
        {
            var list = host.Open<PriceList>("Price.All.List", Account, 10000, "EURUSD", "USDJPY");
            PriceListInstrument eurusd = Instrument(list, "EURUSD");
            PriceModuleHost.WaitFor(() => host.Run(() => eurusd.HasValidPrice(MarketSide.Bid)), "a price");
            // Keeps the first bid so the next wait can see it change.
            double first = host.Run(() => eurusd.Bid);

            PriceModuleHost.WaitFor(() => host.Run(() => eurusd.Bid != first), "the price to move");
            // A module opened as Price.All.List shows the grid view.
            Assert.IsType<GridDisplay>(host.Run(() => Display(list).CurrentView));
            Assert.True(host.Run(() => eurusd.Ask > eurusd.Bid));
        }

        [Fact]
        public void ASharesRowShowsItsOwnPrices()
        {
            // The list converts an instrument of a forex entry's types (InstrumentTypes.Everything) to that entry; a share keeps its row.
            var list = host.Open<PriceList>("Price.All.List", Account, 10000, "EURUSD");
            var parameters = new ModuleParameters { Account = Account };
            parameters.Instruments.Add(new Instrument("AAPL:xnas", InstrumentTypes.Shares, false));
            // Reuse with new parameters adds the share to the open list, as the Shell does for an
            // instrument opened in a list already open.
            host.Run(() => list.ModuleInitializeForReuse(parameters, list.ModuleItem));
            PriceListInstrument aapl = Instrument(list, "AAPL:xnas");
            PriceModuleHost.WaitFor(() => host.Run(() => aapl.HasValidPrice(MarketSide.Ask)), "the share's price");
        }

        [Fact]
        public void ThePriceListKeepsStreamingBesideASuspendedTradeBoardOfTheSameInstrument()
        {
            // Each module's price feed numbers its subscriptions from the same id and suspends only its own.
            var list = host.Open<PriceList>("Price.All.List", Account, 10000, "EURUSD");
            PriceListInstrument eurusd = Instrument(list, "EURUSD");
            var board = host.Open<PriceList>("Price.All.Board", Account, 10000, "EURUSD");
            PriceListInstrument tile = Instrument(board, "EURUSD");
            PriceModuleHost.WaitFor(() => host.Run(() => tile.HasValidPrice(MarketSide.Bid)), "the board's price");
            // Suspends only the board. The list, opened first with the same instrument, must keep
            // receiving prices.
            host.Run(() => board.Suspend());

            double first = host.Run(() => eurusd.Bid);
            PriceModuleHost.WaitFor(() => host.Run(() => eurusd.Bid != first), "the list's price to move");
        }

        [Fact]
        public void AClickInsideAPriceListRowsAskBuysItsAmount()
        {
            var list = host.Open<PriceList>("Price.All.List", Account, 10000, "EURUSD");
            PriceListInstrument eurusd = Instrument(list, "EURUSD");
            var grid = (GridDisplay)host.Run(() => Display(list).CurrentView);
            // The amount set on the instrument reaches the view through OnCurrentAmountChanged,
            // and TradeEnabled lets the click trade at once.
            host.Run(() => { eurusd.Amount = 5000; Display(list).OnCurrentAmountChanged(eurusd); eurusd.TradeEnabled = true; });
            PriceModuleHost.WaitFor(() => host.Run(() => eurusd.CanDirectTrade(BuySellType.Buy)), "tradable prices");
            // The net is read before the click, so the check below looks for exactly 5000 more: a
            // net of 10000 must become 15000.
            double before = host.NetAmount(Account, "EURUSD");

            host.Run(() =>
            {
                // The mouse stands in the middle of the row's Ask button when the grid reports the click.
                System.Drawing.Rectangle cell = grid.GridView.GetCellBounds(0, grid.GridView.GetColumnBounds(PriceListGridColumn.Ask.ToString()));
                // Moves the real pointer to the screen point of the cell's centre. For a cell at
                // (0, 0) sized 80 by 20, that is client point (40, 10).
                Cursor.Position = grid.GridView.PointToScreen(new System.Drawing.Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2));
                // The handler is called directly with the Ask column, row 0 and the display list's
                // first item, as the grid would raise it.
                PriceModuleHost.Call(grid, "Column_ButtonClicked", grid, new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.CellEventArgs
                    { ColumnName = PriceListGridColumn.Ask.ToString(), GridItem = grid.GridView.ViewModel.DisplayList[0], RowIndex = 0 });
            });
            PriceModuleHost.WaitFor(() => host.NetAmount(Account, "EURUSD") == before + 5000, "the buy");
        }

        [Fact]
        public void TradeBoardShowsATilePerInstrumentAndSwitchesToTheGridAndBack()
        {
            var board = host.Open<PriceList>("Price.All.Board", Account, 10000, "EURUSD", "USDJPY");
            // The as cast gives null for any view other than a board, which the next assert
            // catches.
            var view = host.Run(() => Display(board).CurrentView) as BoardDisplay;
            Assert.NotNull(view);
            // Every instrument of the board must have a tile.
            Assert.All(host.Run(() => Display(board).GetAllInstrumentsNotOrdered().Select(view.GetTileForInstrument).ToList()), Assert.NotNull);

            // ChangeView is private and is called on the window thread; switching to the grid and
            // back must restore a BoardDisplay.
            host.Run(() => PriceModuleHost.Call(board, "ChangeView", PriceListViewMode.Grid));
            Assert.IsType<GridDisplay>(host.Run(() => Display(board).CurrentView));
            host.Run(() => PriceModuleHost.Call(board, "ChangeView", PriceListViewMode.Board));
            Assert.IsType<BoardDisplay>(host.Run(() => Display(board).CurrentView));
        }

        [Fact]
        public void AnInstrumentOpenedInTheListIsAddedAndDeleteRemovesTheSelectedOne()
        {
            var board = host.Open<PriceList>("Price.All.Board", Account, 10000, "EURUSD");
            var view = (BoardDisplay)host.Run(() => Display(board).CurrentView);
            // As the Shell does when an instrument is opened in a price list that is already open.
            var parameters = new ModuleParameters { Account = Account };
            parameters.Instruments.Add(new Instrument("USDJPY", InstrumentTypes.ForexSpot, false));
            host.Run(() => board.ModuleInitializeForReuse(parameters, board.ModuleItem));
            PriceListInstrument usdjpy = Instrument(board, "USDJPY");
            Assert.NotNull(host.Run(() => view.GetTileForInstrument(usdjpy)));
            // The instrument just added becomes the only selected one, so Delete removes it and
            // not EURUSD.
            Assert.Equal(new[] { usdjpy }, host.Run(() => Display(board).GetSelectedInstruments()));

            // The key handler is called directly with a Delete key, as the board would raise it.
            host.Run(() => PriceModuleHost.Call(view, "Board_KeyDown", view, new KeyEventArgs(Keys.Delete)));
            Assert.Equal(new[] { "EURUSD" }, host.Run(() => Display(board).GetAllInstrumentsNotOrdered().Select(i => i.InstrumentData.Symbol).ToArray()));
            Assert.Null(host.Run(() => view.GetTileForInstrument(usdjpy)));
        }

        [Fact]
        public void ClickOnATilesAskPriceBuysTheAmountAtOnce()
        {
            var board = host.Open<PriceList>("Price.All.Board", Account, 10000, "EURUSD");
            PriceListInstrument eurusd = Instrument(board, "EURUSD");
            Tile tile = host.Run(() => ((BoardDisplay)Display(board).CurrentView).GetTileForInstrument(eurusd));
            // The amount is set on the tile, so the click must buy 20000 rather than the module's
            // 10000.
            host.Run(() => tile.Amount = 20000);
            PriceModuleHost.WaitFor(() => host.Run(() => eurusd.CanDirectTrade(BuySellType.Buy)), "tradable prices");
            double before = host.NetAmount(Account, "EURUSD");

            host.Run(() => PriceModuleHost.Call(tile, "PriceAsk_PriceButtonClicked", tile, EventArgs.Empty));
            PriceModuleHost.WaitFor(() => host.NetAmount(Account, "EURUSD") == before + 20000, "the buy");
        }

        [Fact]
        public void ForexBoardShowsTheNetPositionAndExposureAfterASellFromItsTile()
        {
            var board = host.Open<DalnezaForexBoard>("Price.Forex.Board", Account, 10000, "EURUSD");
            PriceListInstrument eurusd = Instrument(board, "EURUSD");
            Tile tile = host.Run(() => ((BoardDisplay)Display(board).CurrentView).GetTileForInstrument(eurusd));
            PriceModuleHost.WaitFor(() => host.Run(() => eurusd.CanDirectTrade(BuySellType.Sell)), "tradable prices");
            // The net expected after the sell: the current net minus the module's amount of 10000.
            double net = host.NetAmount(Account, "EURUSD") - 10000;

            host.Run(() => PriceModuleHost.Call(tile, "PriceBid_PriceButtonClicked", tile, EventArgs.Empty));
            var positions = (ListView)typeof(DalnezaForexBoard).GetField("lstNetPositions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(board);
            var exposures = (ListView)typeof(DalnezaForexBoard).GetField("lstNetExposures", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(board);
            // The net column is compared as text, formatted as Formatting.FormatAmount formats the
            // amount.
            PriceModuleHost.WaitFor(() => host.Run(() => positions.Items.Cast<ListViewItem>().Any(i => i.Text == "EURUSD" && i.SubItems[1].Text == Formatting.FormatAmount(net))), "the net position");
            // Selling EURUSD gives the exposures list an EUR row.
            PriceModuleHost.WaitFor(() => host.Run(() => exposures.Items.Cast<ListViewItem>().Any(i => i.Text == "EUR")), "the EUR exposure");

            // A second sell changes the position the list already shows: its row takes the new net and stays.
            PriceModuleHost.WaitFor(() => host.Run(() => eurusd.CanDirectTrade(BuySellType.Sell)), "tradable prices again");
            host.Run(() => PriceModuleHost.Call(tile, "PriceBid_PriceButtonClicked", tile, EventArgs.Empty));
            PriceModuleHost.WaitFor(() => host.Run(() => positions.Items.Cast<ListViewItem>().Any(i => i.Text == "EURUSD" && i.SubItems[1].Text == Formatting.FormatAmount(net - 10000) && ((NetPositionInstrument)i.Tag).State == NetPositionInstrumentState.Normal)), "the net position after a second sell");
        }

        [Fact]
        public void ForexBoardClearsATilesAmountAfterATradeWhenClearOrderSizeAfterOkIsOn()
        {
            var board = host.Open<DalnezaForexBoard>("Price.Forex.Board", Account, 10000, "EURUSD");
            PriceListInstrument eurusd = Instrument(board, "EURUSD");
            Tile tile = host.Run(() => ((BoardDisplay)Display(board).CurrentView).GetTileForInstrument(eurusd));
            PriceModuleHost.WaitFor(() => host.Run(() => eurusd.CanDirectTrade(BuySellType.Sell)), "tradable prices");
            double before = host.NetAmount(Account, "EURUSD");
            // The Shell's settings proxy reads this field at each call, so the flag applies to
            // this sell. The finally block resets it so later tests on the shared host see None.
            host.SafetySettings = TradingSafetyFlags.ClearOrderSizeAfterOK;
            try
            {
                host.Run(() => PriceModuleHost.Call(tile, "PriceBid_PriceButtonClicked", tile, EventArgs.Empty));
                PriceModuleHost.WaitFor(() => host.NetAmount(Account, "EURUSD") == before - 10000, "the sell");
                // The tile's amount must drop to zero once the sell has gone through.
                PriceModuleHost.WaitFor(() => host.Run(() => tile.Amount) == 0, "the amount cleared");
            }
            finally
            {
                host.SafetySettings = TradingSafetyFlags.None;
            }
        }

        [Fact]
        public void HidingHighAndLowTakesThemOffTheTilesAndTheBoardsFields()
        {
            var board = host.Open<PriceList>("Price.All.Board", Account, 10000, "EURUSD");
            var view = (BoardDisplay)host.Run(() => Display(board).CurrentView);
            Tile tile = host.Run(() => view.GetTileForInstrument(Instrument(board, "EURUSD")));
            // The starting state is read, not assumed, so the check holds whichever way the board
            // opens.
            bool shown = host.Run(() => tile.ShowHighLowPrices);
            Assert.Equal(shown, host.Run(() => view.VisibleColumns.Contains(PriceListGridColumn.High)));

            // One click toggles the setting: the tile's flag and the board's High and Low columns
            // both flip to the opposite of their starting state.
            host.Run(() => PriceModuleHost.Call(board, "ContextMenuShowHighLow_OnClick", board, EventArgs.Empty));
            Assert.Equal(!shown, host.Run(() => tile.ShowHighLowPrices));
            Assert.Equal(!shown, host.Run(() => view.VisibleColumns.Contains(PriceListGridColumn.Low)));
        }

        [Fact]
        public void GroupedInstrumentsGetAHeaderAndAnEndStripPerGroupBeforeTheirTiles()
        {
            var board = host.Open<PriceList>("Price.All.Board", Account, 10000, "EURUSD", "USDJPY");
            var view = (BoardDisplay)host.Run(() => Display(board).CurrentView);
            // Groups the instruments by the Currency column, ascending.
            host.Run(() => Display(board).ViewModel.ApplyGroups(new GridGroupDescriptions { new GridGroupDescription(PriceListGridColumn.Currency.ToString(), SortOrder.Ascending) }));

            // Lists the board's child controls in reading order, top then left. Headers are named
            // by their group text, end strips as end, and tiles by symbol.
            var order = host.Run(() => view.Controls[0].Controls.Cast<Control>().OrderBy(c => c.Top).ThenBy(c => c.Left)
                .Select(c => c is EndGroupHeader ? "end" : c is BoardGroupHeader ? view.GetGroupHeaderText(((BoardGroupHeader)c).GroupItem) : ((Tile)c).Instrument.InstrumentData.Symbol).ToArray());
            // JPY sorts before USD, so the USDJPY group comes first. Each group is a header, its
            // tiles, then an end strip.
            Assert.Equal(new[] { "JPY", "USDJPY", "end", "USD", "EURUSD", "end" }, order);
        }

        [Fact]
        public void ATileAskingBeforeQuickTradeOffersTheEnableLinkOnALivePrice()
        {
            // Only the tile's instrument and ask control are needed here; the tile itself is
            // discarded.
            var ask = AskOfATileAskingBeforeQuickTrade(out PriceListInstrument eurusd, out _);

            Assert.Equal(PriceType.Tradable, host.Run(() => eurusd.PriceTypeAsk));
            Assert.True(host.Run(() => ask.LinkLabelVisible));
            Assert.Equal(ClientStation.Strings.LabelEnableQuickTrade, host.Run(() => ask.LinkLabelText));
        }

        [Fact]
        public void ChangingTheAmountOfATileWithQuickTradeEnabledAsksForItAgain()
        {
            var ask = AskOfATileAskingBeforeQuickTrade(out PriceListInstrument eurusd, out Tile tile);

            // The user enables quick trade; after its pause of five pulses the buy button shows.
            host.Run(() => PriceModuleHost.Call(tile, "PriceControl_LinkLabelClicked", ask, EventArgs.Empty));
            // Five TimerPulse calls are made directly instead of waiting on the tile's timer.
            host.Run(() => Enumerable.Range(0, 5).ToList().ForEach(i => tile.TimerPulse()));
            Assert.True(host.Run(() => ask.PriceButtonVisible));

            // A double-click on the net position box sets the amount this way; once the new amount
            // is priced, the tile asks again before it buys.
            host.Run(() => tile.Amount = 20000);
            PriceModuleHost.WaitFor(() => host.Run(() => eurusd.CanDirectTrade(BuySellType.Buy)), "a price of the new amount");
            // PriceUpdate is called directly so the tile applies the new amount's price at once.
            host.Run(() => tile.PriceUpdate());
            Assert.False(host.Run(() => ask.PriceButtonVisible));
            Assert.True(host.Run(() => ask.LinkLabelVisible));
        }

        [Fact]
        public void APriceControlDrawsItsLinkText()
        {
            // A form and price control of their own, apart from the host, so the drawing depends
            // on no module.
            using (var form = new Form { ShowInTaskbar = false })
            using (var control = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl { Size = new System.Drawing.Size(90, 72), BackColor = System.Drawing.Color.White, PriceButtonVisible = false })
            {
                form.Controls.Add(control);
                form.Show();
                control.LinkLabelText = "Enable quick trade";
                control.LinkLabelVisible = true;
                control.LinkLabelTextColor = System.Drawing.Color.Black;
                // The link is the control's first child control.
                Control link = control.Controls[0];
                using (var bitmap = new System.Drawing.Bitmap(link.Width, link.Height))
                {
                    // DoEvents lets pending layout and paint messages run before the link is
                    // drawn.
                    Application.DoEvents();
                    link.DrawToBitmap(bitmap, link.ClientRectangle);
                    // Passes if any pixel is opaque with red below 100, as black text on the white
                    // background gives. A link drawn without text would leave no such pixel.
                    Assert.Contains(Enumerable.Range(0, link.Width).SelectMany(x => Enumerable.Range(0, link.Height).Select(y => bitmap.GetPixel(x, y))), c => c.A > 0 && c.R < 100);
                }
            }
        }

        [Fact]
        public void ThePriceListsHeaderShowsItsAccountAndInstrumentRowWhole()
        {
            var list = host.Open<PriceList>("Price.All.List", Account, 10000, "EURUSD");
            Func<string, Control> field = name => (Control)typeof(PriceList).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
            // The account and instrument panel must end within the header's client height, so none
            // of it is cut off.
            Assert.True(host.Run(() => field("panelAccountInstrument").Bottom <= field("pnlHeader").ClientSize.Height));
        }

        [Fact]
        public void AnInstrumentSelectorForSomeTypesFindsAForexCrossBySymbol()
        {
            // Selectors (tickets, alerts, the price header) search the cache with their module's types.
            InstrumentDataList found = host.Run(() =>
            {
                InstrumentDataList list;
                // BuildSearch returns its matches through the out parameter. The pass-all filter
                // leaves the symbol and the two types alone to narrow the result.
                host.Shell.Instruments.BuildSearch("EURUSD", InstrumentTypes.ForexSpot | InstrumentTypes.Shares, false, InstrumentDisplayMode.Tradable,
                    new Dalneza.FrontEnd.ClientStation.Instruments.InstrumentFilterPassAll(), ForexOptionStrategyTypes.None, out list);
                return list;
            });
            // Assert.Single fails unless exactly one match comes back.
            Assert.Equal("EURUSD", Assert.Single(found).Symbol);
        }

        [Fact]
        public void ATilesInfoBoxShowsItsTextOnAPriceBackground()
        {
            var board = host.Open<PriceList>("Price.All.Board", Account, 10000, "EURUSD");
            Tile tile = host.Run(() => ((BoardDisplay)Display(board).CurrentView).GetTileForInstrument(Instrument(board, "EURUSD")));
            var info = (TextBox)typeof(Tile).GetField("txtInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tile);
            // Compares the ARGB values of the info box's fore and back colours; equal values would
            // leave its text invisible.
            Assert.NotEqual(host.Run(() => info.ForeColor.ToArgb()), host.Run(() => info.BackColor.ToArgb()));
        }
    }
}
