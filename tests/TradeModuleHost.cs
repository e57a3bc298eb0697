using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.SettingsStore;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]   // one thread runs every test class (see WinFormsCollection)

namespace Dalneza.Tests
{
    /// <summary>
    /// The test classes that make windows or log in to the shared server stand-in. All tests run on one
    /// thread, which is then the one window thread: Mono's X11 driver does not take several (message loops
    /// on several threads hung, or crashed it with "collection was modified").
    /// </summary>
    [CollectionDefinition("WinForms")]
    public class WinFormsCollection
    {
    }

    /// <summary>
    /// Hosts trade modules as the Shell does: in a window of the test thread, with a shell whose connection is
    /// logged in to the server stand-in as the demo user. Messages the module shows are recorded. One host
    /// per test class (IClassFixture), made after the other classes' connections: the client services' InstrumentCache keeps
    /// its tick size schemes in a static that a connection replaces when made and clears when disposed.
    /// </summary>
    public sealed class TradeModuleHost : IDisposable
    {
        private readonly Form _form;
        private ModulePlugIn _current;   // the module whose messages are recorded
        private InstrumentHandler _instruments;
        public readonly IConnectionControl Connection;
        public readonly IShellMethods Shell;
        public readonly List<string> Messages = new List<string>();
        public int Closed;

        public TradeModuleHost()
        {
            _form = new Form { ShowInTaskbar = false, Size = new System.Drawing.Size(420, 1000) };
            _form.Show();

            // The Shell's services: the connection itself and the services it makes; null for others.
            var services = (IClientStationServices)new Answering(typeof(IClientStationServices), call =>
            {
                if (call.MethodName != "GetService")
                    return null;
                Type type = call.MethodBase.IsGenericMethod ? call.MethodBase.GetGenericArguments()[0] : (Type)call.Args[0];
                if (type == typeof(IInstrumentDefaultsDataStoreService))
                    return new Answering(type, c => null).GetTransparentProxy();   // no amounts or distances stored yet
                try
                {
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
                    case "get_Instruments": return _instruments ?? (_instruments = new InstrumentHandler(Shell, services));
                    case "get_IsTradingEnabled": return true;
                    case "get_ClientTradePreferences": return new ClientTradePreferences(default(TradeRegion), InstrumentTypes.AllInstruments);
                }
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                return type.IsInterface && type.Namespace.StartsWith("Dalneza") ? new Answering(type, c => null).GetTransparentProxy() : null;
            }).GetTransparentProxy();
            ClientStation.Shell = Shell;

            bool loggedIn = false;
            string failure = null;
            IConnectionControl connection = Connection = ConnectionFactory.GetConnection(_form);
            connection.Connected += (s, e) => connection.InitiateLogin(new UserCredentials("demo", "demo-token", AuthenticationMethod.Sso), null);
            connection.LoginCompleted += (s, e) => loggedIn = true;
            connection.LoginFailed += (s, e) => failure = "login failed " + e.Text;
            connection.InitiateConnect(new ConnectionSettings { ConnectionType = ConnectionType.Tls, Host = "127.0.0.1", Port = StandIn.Started.Value.Port, IgnoreTlsCertificateErrors = true });
            WaitFor(() => loggedIn || failure != null, "the login");
            Assert.Null(failure);
            bool accountsRead = false;
            Connection.GetService<IClientInformation>().RefreshAccounts((s, e) => accountsRead = true);
            WaitFor(() => accountsRead, "the accounts");
            // As the Shell does once the module list is in: the instrument files are ready to read.
            var instruments = Connection.GetService<IInstrumentCache>();
            instruments.InstrumentFilesReady = true;
            WaitFor(() => instruments.IsInstrumentDataReady, "the instrument cache");
        }

        public T Open<T>(string moduleName, ModuleParameters parameters) where T : ModulePlugIn
        {
            return (T)Open(moduleName, typeof(T), parameters);
        }

        /// <summary>Opens the module in the host window as the Shell does: created by type, its Shell properties set, then Initialize.</summary>
        public ModulePlugIn Open(string moduleName, Type type, ModuleParameters parameters)
        {
            ModulePlugIn opened = null;
            var host = (IModuleHost)new Answering(typeof(IModuleHost), call =>
            {
                if (call.MethodName == "ShowMessage" && opened == _current)
                    lock (Messages) Messages.Add((string)call.Args[1]);
                else if (call.MethodName == "Close")
                {
                    Closed++;
                    _form.BeginInvoke((Action)opened.Dispose);   // as the Shell closes the window
                }
                return null;
            }).GetTransparentProxy();
            lock (Messages) Messages.Clear();
            ClientStation.Shell = Shell;   // another host may have set its own
            return Run(() =>
            {
                var module = _current = opened = (ModulePlugIn)Activator.CreateInstance(type, true);
                module.Shell = Shell;
                module.Host = host;
                module.Parameters = parameters;
                module.ModuleItem = new ModuleItem(ClientModuleType.Module, 1, 0, moduleName, moduleName, type.FullName, "", "", ObjectAttributes.None,
                    default(CompatibleParameters), default(InstrumentTypes), 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes));
                _form.Controls.Add(module);
                module.Initialize();
                return module;
            });
        }

        public T Run<T>(Func<T> function) { return (T)_form.Invoke(function); }

        public void Run(Action action) { _form.Invoke(action); }

        /// <summary>Polls the condition until it holds; meanwhile the window's messages (the connection's answers among them) are handled.</summary>
        public static void WaitFor(Func<bool> condition, string what, int interval = 200)
        {
            for (DateTime end = DateTime.Now.AddSeconds(40); !condition(); )
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                for (DateTime next = DateTime.Now.AddMilliseconds(interval); DateTime.Now < next; Thread.Sleep(10))
                    Application.DoEvents();
            }
        }

        /// <summary>Waits for a ticket's ask to rise and to fall, and checks that each move shows its own arrow.</summary>
        public void AssertTheAskArrowFollowsTheAsk(ITradeLogic logic)
        {
            var asks = new List<Tuple<double, PriceMovement>>();
            Run(() => logic.TradeDataUpdated += (s, e) => asks.Add(Tuple.Create(logic.DealerAskPrice, logic.AskPriceMovement)));
            // Each move: the ask before, the ask after and the arrow shown with it.
            Func<Tuple<double, double, PriceMovement>[]> moves = () => Run(() => asks.Skip(1).Select((a, i) => Tuple.Create(asks[i].Item1, a.Item1, a.Item2))
                .Where(m => !double.IsNaN(m.Item1) && m.Item1 != m.Item2).ToArray());
            WaitFor(() => moves().Select(m => m.Item2 > m.Item1).Distinct().Count() == 2, "the ask to rise and fall");
            Assert.All(moves(), m => Assert.Equal(m.Item2 > m.Item1 ? PriceMovement.Up : PriceMovement.Down, m.Item3));
        }

        /// <summary>A private member of the module: a field, or a handler the Designer wires to a control.</summary>
        public static object Field(object module, string name)
        {
            return module.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(module);
        }

        public static void Call(object module, string handler, EventArgs e = null)
        {
            module.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, new object[] { null, e ?? EventArgs.Empty });
        }

        /// <summary>Enters a price in one of the module's price fields, as the user does.</summary>
        public static void EnterPrice(object module, string field, double price)
        {
            ((PriceUpDown)Field(module, field)).Price = price;
            Call(module, field + "_PriceSelected");
        }

        /// <summary>Picks an order type in the module's order type selector, as the user does.</summary>
        public static void PickOrderType(object module, OrderType orderType)
        {
            ((OrderTypeSelector)Field(module, "orderTypeSelector")).OrderType = orderType;
            Call(module, "orderTypeSelector_SelectionChanged", new SelectorEventArgs(true));
        }

        /// <summary>Refreshes the positions cache from the server as the account windows do, then reads it.</summary>
        private T ReadCache<T>(Func<IPositionsAndOrdersCache, EventHandler<CacheUpdatedEventArgs>, CacheResult> refresh, Func<IPositionsAndOrdersCache, T> read)
        {
            bool done = false;
            var cache = Run(() => Connection.GetService<IPositionsAndOrdersCache>());
            CacheResult result = Run(() => refresh(cache, (s, e) => done = true));
            WaitFor(() => result == CacheResult.DataAlreadyCached || done, "the positions cache: " + result, 20);
            return Run(() => read(cache));
        }

        /// <summary>The account's net amount of the instrument.</summary>
        public double NetAmount(string account, string symbol, InstrumentTypes type)
        {
            return ReadCache((c, h) => c.RefreshNetPositionsList(account, h, true), c => c.GetNetPositionInfoList(account, symbol, type, out int error).Sum(p => p.Amount));
        }

        /// <summary>The account's open positions of the instrument.</summary>
        public PositionInfo[] Positions(string account, string symbol, InstrumentTypes type)
        {
            return ReadCache((c, h) => c.RefreshPositionsList(account, h, new CacheLookAheadData { AccountId = account }), c => c.GetPositionInfoList(account, symbol, type, out int error).ToArray());
        }

        /// <summary>The account's open orders of the instrument.</summary>
        public OrderInfo[] Orders(string account, string symbol, InstrumentTypes type)
        {
            return ReadCache((c, h) => c.RefreshOrdersList(account, h), c => c.GetOrderInfoList(account, symbol, type).ToArray());
        }

        /// <summary>A text of the trade logic's Strings resource, as the code formats it.</summary>
        public static string TradeLogicString(string name, params object[] args)
        {
            return string.Format(new ResourceManager("Dalneza.FrontEnd.ClientStation.Strings", typeof(TradeLogic).Assembly).GetString(name), args);
        }

        public void Dispose()
        {
            // Disposing waits for messages handed to this window thread (Mono's EndInvoke does not run
            // them from the window's own thread), so it runs beside the window's messages.
            var ended = System.Threading.Tasks.Task.Run(() => Connection.Dispose());
            WaitFor(() => ended.IsCompleted, "the connection's end");
            _form.Dispose();
            ClientStation.Shell = null;
        }

        /// <summary>An interface whose calls the given function answers; value types default to zero.</summary>
        internal sealed class Answering : RealProxy
        {
            private readonly Func<IMethodCallMessage, object> _answer;

            public Answering(Type type, Func<IMethodCallMessage, object> answer) : base(type) { _answer = answer; }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                object result = _answer(call);
                if (result == null && type.IsValueType && type != typeof(void))
                    result = Activator.CreateInstance(type);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
