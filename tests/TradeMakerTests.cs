/*
 * Tests the TradeMaker trade ideas from the server started by StandIn: the ideas grid, the read
 * state stored per user, the e-mail settings, the order panels and the alert provider. UiThread
 * runs every connection call on one background thread, one call after another. WithTradeIdeas logs
 * in over TLS on that thread and passes the ITradeMakerSupport service to a test. Await then pumps
 * window messages until a callback hands over a value. TradeMakerPanelTests shares one
 * TradeModuleHost and uses the Answers proxy to override chosen IShell calls, then drives private
 * fields and handlers through reflection.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.Modules.ManagementService;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.FrontEnd.ClientStation.Services.TradeMaker;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.PriceAlerter.Server;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>TradeMaker: the trade ideas the server stand-in serves, in the module's grid, read state and settings.</summary>
    [Collection(StandIn.Collection)]
    public class TradeMakerTests
    {
        /// <summary>An instrument handler that knows no instrument.</summary>
        private sealed class NoInstruments : RealProxy
        {
            /// <summary>
            /// Proxies IInstrumentHandler so the grid can be built without a real instrument
            /// source.
            /// </summary>
            public NoInstruments() : base(typeof(IInstrumentHandler)) { }

            /// <summary>
            /// Every call on the interface returns null with no out arguments, whatever method was
            /// called.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                return new ReturnMessage(null, null, 0, null, (IMethodCallMessage)msg);
            }
        }

        /// <summary>Runs the connection's calls and events one after the other, as a UI thread does.</summary>
        private sealed class UiThread : ISynchronizeInvoke, IDisposable
        {
            /// <summary>
            /// Work for the single worker thread; the thread takes items first in, first out, so no
            /// two actions ever overlap.
            /// </summary>
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
            private readonly Thread _thread;

            public UiThread()
            {
                // The loop ends only after Dispose calls CompleteAdding and the queue drains; as a
                // background thread it does not keep the test process alive.
                _thread = new Thread(() => { foreach (Action action in _queue.GetConsumingEnumerable()) action(); }) { IsBackground = true };
                _thread.Start();
            }

            /// <summary>
            /// True on every thread except the worker, so the connection marshals its calls and
            /// events onto the queue.
            /// </summary>
            public bool InvokeRequired { get { return Thread.CurrentThread != _thread; } }
            /// <summary>
            /// Queues the call and returns null, so the caller cannot wait on it; EndInvoke
            /// correspondingly does nothing.
            /// </summary>
            public IAsyncResult BeginInvoke(Delegate method, object[] args) { _queue.Add(() => method.DynamicInvoke(args)); return null; }
            public object EndInvoke(IAsyncResult result) { return null; }
            /// <summary>
            /// Blocks through Run and returns the delegate's result; an exception comes back
            /// wrapped by DynamicInvoke.
            /// </summary>
            public object Invoke(Delegate method, object[] args) { object result = null; Run(() => result = method.DynamicInvoke(args)); return result; }

            /// <summary>
            /// Runs the action on the worker and blocks the caller until it ends, rethrowing its
            /// exception so failed asserts surface in the test; calling it from the worker itself
            /// would wait on its own queued item forever.
            /// </summary>
            public void Run(Action action)
            {
                Exception error = null;
                using (var done = new ManualResetEventSlim())
                {
                    // Sets the event in finally so the waiting caller wakes even when the action
                    // throws.
                    _queue.Add(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                    done.Wait();
                }
                if (error != null)
                    throw error;
            }

            /// <summary>
            /// Ends the worker loop once the already queued actions have run; the thread is not
            /// joined.
            /// </summary>
            public void Dispose() { _queue.CompleteAdding(); }
        }

        /// <summary>Logs in to the stand-in as the demo user and runs <paramref name="test"/> with its trade ideas service.</summary>
        private static void WithTradeIdeas(Action<UiThread, ITradeMakerSupport> test)
        {
            // The connection is created on the worker thread, so its events and completions are
            // delivered there.
            using (var ui = new UiThread())
            {
                IConnectionControl connection = null;
                var loggedIn = new ManualResetEventSlim();
                ui.Run(() =>
                {
                    connection = ConnectionFactory.GetConnection(ui);
                    // The handlers are attached before InitiateConnect runs, so neither event can
                    // fire unobserved; the login starts from Connected with SSO credentials.
                    connection.Connected += (s, e) => connection.InitiateLogin(new UserCredentials("demo", "demo-token", AuthenticationMethod.Sso), null);
                    connection.LoginCompleted += (s, e) => loggedIn.Set();
                    connection.InitiateConnect(new ConnectionSettings { ConnectionType = ConnectionType.Tls, Host = "127.0.0.1", Port = StandIn.Started.Value.Port, IgnoreTlsCertificateErrors = true });
                });
                // Fails the test as "login" if LoginCompleted has not fired within 30 seconds.
                Assert.True(loggedIn.Wait(30000), "login");
                try
                {
                    ITradeMakerSupport support = null;
                    ui.Run(() => support = connection.GetService<ITradeMakerSupport>());
                    test(ui, support);
                }
                finally
                {
                    // The connection is disposed on its own thread even when the test throws.
                    ui.Run(connection.Dispose);
                }
            }
        }

        /// <summary>
        /// Hands start a callback that adds to a blocking collection. It then polls every 100 ms
        /// for up to 30 seconds, pumping messages each round, and returns the first value; if no
        /// value arrives, the assertion fails.
        /// </summary>
        private static T Await<T>(Action<Action<T>> start)
        {
            var result = new BlockingCollection<T>();
            start(result.Add);
            T value = default(T);
            // Completions posted to this thread's window messages arrive while it pumps them.
            Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return result.TryTake(out value, 100); }, 30000));
            return value;
        }

        [Fact]
        public void TheServersIdeasShowInTheGridNewestFirstAndOneIdeaIsFetchedForTheDialog()
        {
            WithTradeIdeas((ui, support) =>
            {
                // Callbacks that carry no list are ignored, so the wait continues until a list
                // arrives or the 30 seconds run out.
                TradeIdeaList ideas = Await<TradeIdeaList>(done => ui.Run(() => support.RefreshTradeIdeaList((s, e) => { if (e.List != null) done(e.List); })));
                using (var grid = new TradeMakerGridView((IInstrumentHandler)new NoInstruments().GetTransparentProxy()))
                {
                    grid.ShowIdeas(ideas);
                    // Each row wraps a TradeMakerModelItem; the ids must appear exactly in the
                    // order 1, 2, 3, 4.
                    Assert.Equal(new[] { 1, 2, 3, 4 }, grid.GridView.ViewModel.DisplayList.Select(i => ((TradeMakerModelItem)i.WrappedObject).Id));
                }
                TradeIdea usdjpy = ideas.Find(2);
                Assert.Equal(BuySellType.Sell, usdjpy.BuySell);
                // For a sell idea the stop lies above the entry and the limit below it, the
                // reverse of a buy.
                Assert.True(usdjpy.StopPrice > usdjpy.EntryPrice && usdjpy.EntryPrice > usdjpy.LimitPrice);
                Assert.Equal(TradeIdeaState.Closed, ideas.Find(4).State);

                // The dialog for one idea asks the server for it by id.
                TradeIdea one = Await<TradeIdea>(done => ui.Run(() => support.RequestTradeIdea(2, (s, e) => done(e.Recommendation))));
                // The idea fetched by id must match the one in the refreshed list.
                Assert.True(one.IsSameAs(usdjpy));
            });
        }

        [Fact]
        public void TheModuleMarksAnIdeaReadAndUnreadForTheUserOnTheServer()
        {
            WithTradeIdeas((ui, support) =>
            {
                TradeIdeaList ideas = Await<TradeIdeaList>(done => ui.Run(() => support.RefreshTradeIdeaList((s, e) => { if (e.List != null) done(e.List); })));
                // The module is built with no shell, so the service is written into its private
                // field instead.
                FieldInfo field = typeof(TradeMaker).GetField("_tradeMakerSupport", BindingFlags.NonPublic | BindingFlags.Instance);
                using (var module = new TradeMaker(null))
                {
                    field.SetValue(module, support);
                    Func<string, TradeIdeaUserState> mark = method =>
                    {
                        // Calls the named private handler with idea 3 from the service's cache,
                        // then asks the server for idea 3 again. The returned state is therefore
                        // the server's, not a local copy.
                        ui.Run(() => typeof(TradeMaker).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(module, new object[] { support.GetTradeIdea(3) }));
                        return Await<TradeIdea>(done => ui.Run(() => support.RequestTradeIdea(3, (s, e) => done(e.Recommendation)))).UserState;
                    };
                    // Order matters: the idea is marked read first, so the second call checks the
                    // change back to unread.
                    Assert.Equal(TradeIdeaUserState.OpenRead, mark("MarkTradeIdeaAsRead"));
                    Assert.Equal(TradeIdeaUserState.OpenNew, mark("MarkTradeIdeaAsUnread"));
                    // The service is the connection's, used on its thread: the module does not let go of it here.
                    field.SetValue(module, null);
                }
            });
        }

        /// <summary>
        /// With no management service address the settings entry reports the failure each time, and no half-made
        /// communication is left for the user info update every TradeMaker module's start runs.
        /// </summary>
        [Fact]
        public void AFailedStartOfTheTradeMakerCommunicationLeavesNoInstanceBehind()
        {
            // The shell answers null to every call, so no management service address is available.
            var shell = (IShell)new TradeModuleHost.Answering(typeof(IShell), call => null).GetTransparentProxy();
            // The second call must throw again; a cached half-built instance would make it return
            // instead.
            Assert.Throws<ArgumentNullException>(() => DalnezaTMCommunication.GetDalnezaTMCommunication(shell));
            Assert.Throws<ArgumentNullException>(() => DalnezaTMCommunication.GetDalnezaTMCommunication(shell));
            // Must complete without throwing, although the communication could not be created.
            DalnezaTMCommunication.UpdateUserInfo(shell);
        }

        /// <summary>A ManagementService address on a free port of this machine.</summary>
        private static string FreeServiceUrl()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped at once so the port is
            // released again.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/ManagementService.asmx";
            free.Stop();
            return url;
        }

        [Fact]
        public void TheSettingsDialogSavesTheUsersTradeMakerEmailSettingsWithTheService()
        {
            string url = FreeServiceUrl();
            // Serves the management service on that address for the dialog and the wrapper.
            new SoapEndpoint(new AlertStore(null)).Start(url);
            using (var service = new ManagementServiceWrapper(null))
            {
                // The user and client ids identify whose settings are read and saved.
                service.InitializeConnection(new Dalneza.FrontEnd.ClientStation.Services.PriceAlerter.TMCommunicationSettings(new Uri(url)), new UserInfo { UserId = 701, ClientId = 1001 });
                // Any error the dialog reports is rethrown, so it fails the test.
                using (var dialog = new TMSettingsDialog(e => { throw e; }, service))
                {
                    // The OK button enables only once the dialog has read the user's settings.
                    Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return ((Button)dialog.AcceptButton).Enabled; }, 30000), "settings read");
                    ((CheckBox)dialog.Controls[0]).Checked = true;
                    // The surrounding spaces must be trimmed before saving, as the read-back at
                    // the end checks.
                    dialog.Controls[1].Text = " trader@example.com ";
                    // Calls the private OK handler directly; the save is asynchronous, so the test
                    // then waits for DialogResult.OK.
                    typeof(TMSettingsDialog).GetMethod("BtnOK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
                    Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return dialog.DialogResult == DialogResult.OK; }, 30000), "saved");
                }
                // The handler is attached before the request, so the completion cannot be missed.
                UserSettingsTM loaded = Await<UserSettingsTM>(done =>
                {
                    service.UserSettingsGetCompleted += (r, settings, c, e) => done(settings);
                    service.GetUserSettingsTM();
                });
                Assert.True(loaded.TMEmail);
                Assert.Equal("trader@example.com", loaded.Email);

                // Errors are ignored here; only the dialog's own validation of the address is
                // checked.
                using (var dialog = new TMSettingsDialog(e => { }, service))
                {
                    ((CheckBox)dialog.Controls[0]).Checked = true;
                    dialog.Controls[1].Text = "not an address";
                    // ValidateControls must reject text that is not an e-mail address while
                    // notifications are checked.
                    Assert.False((bool)typeof(TMSettingsDialog).GetMethod("ValidateControls", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, null));
                }
            }
        }

        [Fact]
        public void AReadOfTheUsersSettingsWhileTheServiceIsOfflineCompletesWithTheError()
        {
            string url = FreeServiceUrl();
            // The wrappers share one static service; the one the other tests use is put back afterwards.
            FieldInfo shared = typeof(ManagementServiceWrapper).GetField("s_managementService", BindingFlags.NonPublic | BindingFlags.Static);
            // Saved so the finally block can put the shared static service back, even if the test
            // fails.
            object previous = shared.GetValue(null);
            try
            {
                using (var service = new ManagementServiceWrapper(null))
                {
                    bool offline = false;
                    // The flag stays true once any status change reports Offline.
                    service.ConnectionStatusChanged += (status, method) => offline |= status.ToString() == "Offline";
                    service.InitializeConnection(new Dalneza.FrontEnd.ClientStation.Services.PriceAlerter.TMCommunicationSettings(new Uri(url)), new UserInfo { UserId = 701, ClientId = 1001 });
                    // Nothing listens on the free port, so this first read drives the status to
                    // Offline.
                    service.GetUserSettingsTM();
                    Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return offline; }, 30000), "offline");

                    // A read made while offline must still raise its completion, carrying a
                    // non-null error.
                    Exception error = Await<Exception>(done =>
                    {
                        service.UserSettingsGetCompleted += (r, settings, c, e) => done(e);
                        service.GetUserSettingsTM();
                    });
                    Assert.NotNull(error);
                }
            }
            finally
            {
                shared.SetValue(null, previous);
            }
        }
    }

    /// <summary>TradeMaker hosted as the Shell hosts it: orders placed from an idea's order panel, and its settings entry.</summary>
    [Collection(StandIn.Collection)]
    public class TradeMakerPanelTests : IClassFixture<TradeModuleHost>
    {
        /// <summary>
        /// One host is shared by all tests in this class through the xUnit class fixture.
        /// </summary>
        private readonly TradeModuleHost host;

        public TradeMakerPanelTests(TradeModuleHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// The host's shell with some answers given: the TradeMaker disclaimer accepted by the user (its page needs a
        /// browser engine), and the named services and settings.
        /// </summary>
        private sealed class Answers : RealProxy
        {
            /// <summary>
            /// The shell, settings or services object that calls are forwarded to.
            /// </summary>
            private readonly object _inner;
            private readonly Func<IMethodCallMessage, object> _answer;

            /// <summary>
            /// The answer function receives each call; a non-null result overrides the forwarded
            /// call.
            /// </summary>
            public Answers(Type type, object inner, Func<IMethodCallMessage, object> answer) : base(type) { _inner = inner; _answer = answer; }

            /// <summary>
            /// The disclaimer is always reported as accepted. Settings and Services are wrapped in
            /// further Answers with the same function, so overrides also reach nested calls. Any
            /// other call goes to the answer function, and a null from it forwards the call to the
            /// inner object; a null answer therefore cannot itself be returned.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result = call.MethodName == "IsTradeMakerDisclaimerAccepted" ? true
                    : call.MethodName == "get_Settings" ? new Answers(typeof(ISettings), ((IShell)_inner).Settings, _answer).GetTransparentProxy()
                    : call.MethodName == "get_Services" ? new Answers(typeof(IClientStationServices), ((IShell)_inner).Services, _answer).GetTransparentProxy()
                    : _answer(call) ?? call.MethodBase.Invoke(_inner, call.Args);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// Reads a private instance field declared on OrderPanelBase from any panel.
        /// </summary>
        private static object Field(object panel, string name)
        {
            return typeof(OrderPanelBase).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
        }

        /// <summary>
        /// Invokes a private click handler with a null sender, as a button would call it.
        /// </summary>
        private static void Call(object panel, string handler)
        {
            typeof(OrderPanelBase).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void AnOrderPlacedFromTheForexIdeasPanelIsInTheOpenOrders()
        {
            // Order ids that existed before the test, so only the orders it places are counted.
            int[] before = host.Orders("1001/EUR", "EURUSD", InstrumentTypes.ForexSpot).Select(o => o.OrderId).ToArray();
            var module = host.Open<TradeMaker>("Trade.All.TradeMaker", new ModuleParameters());
            var forex = (OrderPanelBase)TradeModuleHost.Field(module, "fopForex");
            OrderTradeLogic logic = null;
            // The newest idea (EURUSD) is selected first; its entry, target and stop fill the forex panel alone.
            TradeModuleHost.WaitFor(() => (logic = host.Run(() => (OrderTradeLogic)Field(forex, "_orderTradeLogic"))) != null && host.Run(() => logic.TradeLogic.IsTradeDataValid), "the idea's orders");
            TradeIdea idea = host.Run(() => (TradeIdea)Field(forex, "_selectedTradeIdea"));
            Assert.Equal("EURUSD", idea.Instrument.Symbol);
            // A forex idea leaves the CFD panel hidden.
            Assert.False(host.Run(() => ((Control)TradeModuleHost.Field(module, "copCFD")).Visible));

            // The user moves the suggested prices a percent below the market, so the stand-in's moving price fills none of them.
            double entry = host.Run(() => Math.Round(logic.TradeLogic.DealerBidPrice * 0.99, 5)), target = Math.Round(entry + 0.01, 5), stop = Math.Round(entry - 0.005, 5);
            var prices = new[] { Tuple.Create(logic.OrderPrimary, entry), Tuple.Create(logic.OrderSecondaryTakeProfit, target), Tuple.Create(logic.OrderSecondaryStopLoss, stop) };
            host.Run(() =>
            {
                foreach (var price in prices)
                {
                    price.Item1.IsPriceSetByUser = true;
                    price.Item1.Price = price.Item2;
                }
                // Replaces the panel's shell with Answers so the disclaimer check passes, while
                // all other calls still reach the module's shell.
                typeof(OrderPanelBase).GetField("_shell", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(forex, new Answers(typeof(IShell), module.Shell, call => null).GetTransparentProxy());
                var amount = (AmountSelector)Field(forex, "amount");
                amount.Amount = 10000;
                typeof(AmountSelector).GetMethod("OnAmountSelected", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(amount, null);   // as the user's entry raises it
            });
            // The place button is only clicked once the logic allows the orders to be executed.
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanExecuteOrders), "the place button");
            host.Run(() => Call(forex, "btnPlaceOrders_Click"));

            // A match must be a new order with the given side, the exact price and an amount of
            // 10000.
            Func<BuySellType, double, bool> open = (side, price) => host.Orders("1001/EUR", "EURUSD", InstrumentTypes.ForexSpot).Any(o => !before.Contains(o.OrderId) && o.BuySell == side && o.Price == price && o.Amount == 10000);
            // The entry buys, and the target and stop both sell to close it.
            TradeModuleHost.WaitFor(() => open(BuySellType.Buy, entry) && open(BuySellType.Sell, target) && open(BuySellType.Sell, stop), "the idea's entry, target and stop in the open orders");
        }

        [Fact]
        public void TheAppleIdeaIsTradedOnTheCfdPanel()
        {
            int[] before = host.Orders("1001/EUR", "AAPL:xnas", InstrumentTypes.None).Select(o => o.OrderId).ToArray();
            var module = host.Open<TradeMaker>("Trade.All.TradeMaker", new ModuleParameters());
            TradeIdea apple = null;
            // TradeIdeaList stays null until the ideas have been fetched, hence the
            // null-conditional lookup.
            TradeModuleHost.WaitFor(() => (apple = host.Run(() => host.Connection.GetService<ITradeMakerSupport>().TradeIdeaList?.Find(3))) != null, "the Apple idea");
            Assert.Equal(InstrumentTypes.ContractsForDifference, apple.Instrument.Type);
            var cfd = (OrderPanelBase)TradeModuleHost.Field(module, "copCFD");
            // Idea 3 is selected on the CFD panel directly, and that panel then shows.
            host.Run(() => cfd.SetSelectedTradeIdea(apple));
            Assert.True(host.Run(() => cfd.Visible));

            // The idea buys at market; its stop is checked against the CFD's market bid, then entry, target and stop go out.
            OrderTradeLogic logic = null;
            TradeModuleHost.WaitFor(() => (logic = host.Run(() => (OrderTradeLogic)Field(cfd, "_orderTradeLogic"))) != null && host.Run(() => logic.TradeLogic.IsTradeDataValid), "the idea's orders");
            host.Run(() =>
            {
                // As in the forex test, the disclaimer check is answered while all other calls
                // reach the module's shell.
                typeof(OrderPanelBase).GetField("_shell", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cfd, new Answers(typeof(IShell), module.Shell, call => null).GetTransparentProxy());
                var amount = (AmountSelector)Field(cfd, "amount");
                amount.Amount = 10;
                typeof(AmountSelector).GetMethod("OnAmountSelected", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(amount, null);
            });
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanExecuteOrders), "the place button");
            // Target and stop come from the idea, so they are read only after the logic is ready;
            // the market entry has no fixed price to look for.
            double target = host.Run(() => logic.OrderSecondaryTakeProfit.Price), stop = host.Run(() => logic.OrderSecondaryStopLoss.Price);
            host.Run(() => Call(cfd, "btnPlaceOrders_Click"));

            // Only the target and stop sells are matched, each with an amount of 10.
            Func<double, bool> open = price => host.Orders("1001/EUR", "AAPL:xnas", InstrumentTypes.None).Any(o => !before.Contains(o.OrderId) && o.BuySell == BuySellType.Sell && o.Price == price && o.Amount == 10);
            TradeModuleHost.WaitFor(() => open(target) && open(stop), "the idea's target and stop in the open orders");
        }

        [Fact]
        public void TheDisclaimerIsAcceptedOnceItsPageIsHandedToTheBrowser()
        {
            // Set when the form stores the acceptance through the shell.
            bool stored = false;
            // The answer function only records the call and returns null, so every call still
            // reaches the host's shell.
            var shell = (IShell)new Answers(typeof(IShell), host.Shell, call =>
            {
                stored |= call.MethodName == "SetTradeMakerDisclaimerAccepted";
                return null;
            }).GetTransparentProxy();
            DialogResult result = host.Run(() =>
            {
                // The form is shown, accepted and read on the host's thread; DialogResult is read
                // before the form is disposed.
                using (var form = new Dalneza.FrontEnd.ClientStation.Dialogs.TradeMakerDisclaimerForm(shell))
                {
                    form.Show();   // its load hands the disclaimer to the browser
                    form.GetType().GetMethod("buttonAccept_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
                    return form.DialogResult;
                }
            });
            Assert.Equal(DialogResult.OK, result);
            Assert.True(stored);
        }

        [Fact]
        public void TheSettingsMenuOffersTheTradeMakerSettingsWhenThePartnerHasEmailNotifications()
        {
            var module = host.Open<TradeMaker>("Trade.All.TradeMaker", new ModuleParameters());
            var menu = new ContextMenuStrip();
            // Builds the module's context menu as the Shell would, passing a null sender.
            host.Run(() => typeof(TradeMaker).GetMethod("ModuleBuildContextMenu", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, new object[] { null, menu }));
            string caption = new ResourceManager("Dalneza.FrontEnd.ClientStation.Modules.Strings", typeof(TradeMaker).Assembly).GetString("CaptionTradeMakerSettings");
            // The settings entry is searched for one level down, among the drop-down items of the
            // top-level menu items.
            Assert.Contains(menu.Items.OfType<ToolStripMenuItem>().SelectMany(i => i.DropDownItems.OfType<ToolStripItem>()), i => i.Text == caption);
        }

        [Fact]
        public void ThePriceListsInstrumentAlertsAreTheTradeIdeasOfTheAlertProvider()
        {
            var alerts = new AlertService();
            // Reports every feature and advertising as enabled, and answers GetService for
            // AlertService with the local service.
            var shell = (IShell)new Answers(typeof(IShell), host.Shell, call =>
                call.MethodName == "IsFeatureEnabled" || call.MethodName == "get_IsTradeMakerAdvertisingEnabled" ? true
                : call.MethodName == "GetService" && call.MethodBase.GetGenericArguments()[0] == typeof(AlertService) ? alerts : null).GetTransparentProxy();
            // The provider as the Shell starts it from its module row.
            var provider = (IClientStationService)Activator.CreateInstance(typeof(TradeMaker).Assembly.GetType("Dalneza.FrontEnd.ClientStation.Services.TradeMakerAlertProvider"), true);
            host.Run(() => provider.Initialize(shell));
            // Waits for three recommendation alerts, one per open idea.
            TradeModuleHost.WaitFor(() => host.Run(() => alerts.GetAlerts(AlertType.RecommendationSent, null, true, null).Count() == 3), "the open ideas as alerts");

            IInstrumentStateProvider state = alerts.GetStateProvider(AlertType.InstrumentGroup);
            // The provider registers itself as the state provider for instrument groups.
            Assert.Same(provider, state);
            InstrumentData usdjpy = host.Run(() => host.Shell.Instruments.GetInstrument(new Instrument("USDJPY", InstrumentTypes.ForexSpot, false)));
            // USDJPY is the instrument of idea 2, so the provider must report a state for it.
            Assert.True(host.Run(() => state.GetInstrumentState(usdjpy, out int icon, out string text)));
        }
    }
}
