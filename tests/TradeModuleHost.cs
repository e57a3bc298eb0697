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

namespace Dalneza.Tests
{
    /// <summary>
    /// Hosts trade modules as the Shell does: on a WinForms thread, with a shell whose connection is
    /// logged in to the server stand-in as the demo user. Messages the module shows are recorded.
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
            var ready = new ManualResetEventSlim();
            Form form = null;
            var thread = new Thread(() =>
            {
                form = new Form { ShowInTaskbar = false, Size = new System.Drawing.Size(420, 1000) };
                form.Load += (s, e) => ready.Set();
                Application.Run(form);
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(ready.Wait(30000), "the window");
            _form = form;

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
                }
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                return type.IsInterface && type.Namespace.StartsWith("Dalneza") ? new Answering(type, c => null).GetTransparentProxy() : null;
            }).GetTransparentProxy();
            ClientStation.Shell = Shell;

            var loggedIn = new ManualResetEventSlim();
            string failure = null;
            Connection = Run(() =>
            {
                IConnectionControl connection = ConnectionFactory.GetConnection(_form);
                connection.Connected += (s, e) => connection.InitiateLogin(new UserCredentials("demo", "demo-token", AuthenticationMethod.Sso), null);
                connection.LoginCompleted += (s, e) => loggedIn.Set();
                connection.LoginFailed += (s, e) => { failure = "login failed " + e.Text; loggedIn.Set(); };
                connection.InitiateConnect(new ConnectionSettings { ConnectionType = ConnectionType.Tls, Host = "127.0.0.1", Port = StandIn.Started.Value.Port, IgnoreTlsCertificateErrors = true });
                return connection;
            });
            Assert.True(loggedIn.Wait(30000), "the login");
            Assert.Null(failure);
            var accountsRead = new ManualResetEventSlim();
            Run(() => Connection.GetService<IClientInformation>().RefreshAccounts((s, e) => accountsRead.Set()));
            Assert.True(accountsRead.Wait(30000), "the accounts");
            // As the Shell does once the module list is in: the instrument files are ready to read.
            var instruments = Run(() => Connection.GetService<IInstrumentCache>());
            Run(() => instruments.InstrumentFilesReady = true);
            WaitFor(() => Run(() => instruments.IsInstrumentDataReady), "the instrument cache");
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

        /// <summary>Polls the condition (which reaches the window through Run) until it holds.</summary>
        public static void WaitFor(Func<bool> condition, string what, int interval = 200)
        {
            for (DateTime end = DateTime.Now.AddSeconds(40); !condition(); Thread.Sleep(interval))
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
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
            var done = new ManualResetEventSlim();
            var cache = Run(() => Connection.GetService<IPositionsAndOrdersCache>());
            CacheResult result = Run(() => refresh(cache, (s, e) => done.Set()));
            Assert.True(result == CacheResult.DataAlreadyCached || done.Wait(30000), "the positions cache: " + result);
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
            // The window stays on its background thread: closing it disposes the modules' validation
            // providers, which call user32's DestroyIcon (not there under Mono).
            Run(() =>
            {
                Connection.Dispose();
                _form.Hide();
            });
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
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                object result = _answer(call);
                if (result == null && type.IsValueType && type != typeof(void))
                    result = Activator.CreateInstance(type);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
