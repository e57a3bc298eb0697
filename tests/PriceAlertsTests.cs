/*
 * Tests the price alerter at three levels. The first is the condition language's builder and
 * parser. The second is the ManagementServiceWrapper client against a SoapEndpoint on a free
 * loopback port, each endpoint with its own AlertStore. The third is the client's forms and lists,
 * driven through reflection. Service calls finish by raising events, so Await attaches to the
 * completion event before starting the call and then blocks for up to 30 seconds. The end-to-end
 * test also runs a Server loaded from data.xml and pointed at the endpoint, with a connection
 * whose calls and events run in order on a UiThread. Tests that touch ClientStation.Shell replace
 * it with a RealProxy and restore it in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Server;
using Dalneza.PriceAlerter.Server;
using Dalneza.PriceAlerter.SharedCommon;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.Condition;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.Exceptions;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>
    /// The price alerter (PriceAlerter): its condition language, its ManagementService client against the
    /// alerts service stand-in, and a triggered alert arriving as the server event the client reads.
    /// </summary>
    public class PriceAlertsTests
    {
        private static string StartAlertService()
        {
            // Binding to port 0 lets the system choose a free port. The port is read and the
            // listener is stopped so the endpoint can take it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string url = "http://127.0.0.1:" + port + "/ManagementService.asmx";
            // Starts an endpoint over a new AlertStore. The returned url is where clients and the
            // server are pointed.
            new SoapEndpoint(new AlertStore(null)).Start(url);
            return url;
        }

        private static ManagementServiceWrapper Connect(string url, int userId, int clientId)
        {
            var wrapper = new ManagementServiceWrapper(null);
            // The account id is derived from the client id: 1001 gives 1001/EUR.
            wrapper.InitializeConnection(new PriceAlerterCommunicationSettings(new Uri(url)), new UserInfo { UserId = userId, ClientId = clientId, AccountId = clientId + "/EUR" });
            return wrapper;
        }

        /// <summary>Starts an operation and waits for the completion it raises.</summary>
        private static T Await<T>(Action<Action<T>> subscribe, Action start)
        {
            // TrySetResult does not throw when a handler that is still attached completes a second
            // time. That happens when several tests' handlers stay hooked to the same event.
            var done = new TaskCompletionSource<T>();
            // The test subscribes before starting, so a completion raised during start is not
            // missed.
            subscribe(result => done.TrySetResult(result));
            start();
            // Fails if nothing completes within 30 seconds. Result then returns the value the
            // handler passed.
            Assert.True(done.Task.Wait(30000));
            return done.Task.Result;
        }

        private static AlertDefinition Alert(int uic, double level, int userId)
        {
            // An enabled alert that expires in seven days. It triggers when the bid of the given
            // forex uic is at or above level. The description embeds the level: 1.25 gives "EURUSD
            // above 1.25".
            return new AlertDefinition
            {
                UserID = userId, ClientId = 1001, AccountId = "1001/EUR", State = AlertState.Enabled, Description = "EURUSD above " + level, ExpiryDate = DateTime.UtcNow.AddDays(7),
                TriggerCondition = Language.ConstructExpression(uic, (int)InstrumentType.Forex, Language.PriceType.Bid, Language.InstrumentFunction.Tick, Language.Operator.GreaterOrEqual, level),
            };
        }

        [Fact]
        public void ConditionsReadBackAsTheFunctionInstrumentOperatorAndValueTheyWereBuiltFrom()
        {
            // Builds an ask-at-or-below condition and parses it back. The resulting TickCondition
            // must carry the same uic, type, price type, operator and value.
            var tick = (TickCondition)Language.ParseExpression(Language.ConstructExpression(21, (int)InstrumentType.Forex, Language.PriceType.Ask, Language.InstrumentFunction.Tick, Language.Operator.LessOrEqual, 1.0825));
            Assert.Equal(new object[] { 21, InstrumentType.Forex, Language.PriceType.Ask, Language.Operator.LessOrEqual, 1.0825 },
                new object[] { tick.InstrumentUIC, tick.InstrumentType, tick.PriceType, tick.ConditionOperator, tick.Value });

            // A PercentChange expression parses to a PercentChangeCondition whose value type is
            // PercentChange.
            Assert.IsType<PercentChangeCondition>(Language.ParseExpression("@1 PercentChange(#211#1) >= -2.5"));
            Assert.Equal(InstrumentPropertyType.PercentChange, Utility.GetConditionValueType(Language.ParseExpression("@1 PercentChange(#211#1) >= -2.5")));
            // An index CFD has no traded price: its traded condition watches the ask.
            Assert.Equal(InstrumentPropertyType.Ask, Utility.GetConditionValueType(Language.ParseExpression("@1 Traded(#4912#13) >= 18000")));
        }

        [Fact]
        public void UnreadableConditionsAreRefusedWithTheParserErrors()
        {
            // Each kind of malformed text has its own exception: empty input; no version prefix;
            // an unknown version, reported as 2; and a stray character reported by index. That
            // index is 25, the position of $ in the string.
            Assert.Equal("The input expression is empty.", Assert.Throws<LanguageParserException>(() => Language.ParseExpression("")).Message);
            Assert.Equal("Cannot find language version.", Assert.Throws<UnknownLanguageVersionException>(() => Language.ParseExpression("Tick(#21#3, Bid) >= 1")).Message);
            Assert.Equal(2, Assert.Throws<UnknownLanguageVersionException>(() => Language.ParseExpression("@2 Tick(#21#3, Bid) >= 1")).LanguageVersion);
            Assert.Equal(25, Assert.Throws<ScannerException>(() => Language.ParseExpression("@1 Tick(#21#3, Bid) >= 1 $")).Index);
        }

        [Fact]
        public void AnAddressWhoseNameIsALoneQuotationMarkIsRefused()
        {
            // A quoted local part that is only an opening quotation mark is refused. A properly
            // closed quoted name is accepted.
            Assert.False(EmailSyntaxValidator.IsValidEmail("\"@example.com"));
            Assert.True(EmailSyntaxValidator.IsValidEmail("\"J Doe\"@example.com"));
        }

        [Fact]
        public void AnAlertCreatedThroughTheServiceIsListedBackAndDeleted()
        {
            // Each test starts its own endpoint, so the lists contain only this test's alerts.
            using (var service = Connect(StartAlertService(), 601, 1001))
            {
                // The handler passes null when the event carries an error, so the id check fails
                // instead of reading a partial result.
                AlertDefinition added = Await<AlertDefinition>(done => service.AlertAdded += (r, a, c, e) => done(e == null ? a : null), () => service.AddAlertDefinition(Alert(21, 1.25, 601)));
                Assert.True(added.AlertDefinitionID > 0);

                // The listed alert keeps its condition and description, and Single shows it is the
                // user's only alert.
                AlertDefinition[] listed = Await<AlertDefinition[]>(done => service.AlertsListUpdated += (a, c, e) => done(a), service.GetUserAlertDefinitions);
                Assert.Equal(added.TriggerCondition, listed.Single(a => a.AlertDefinitionID == added.AlertDefinitionID).TriggerCondition);
                Assert.Equal("EURUSD above 1.25", listed.Single().Description);

                // Bulk delete finishes with its own event. Its first argument is awaited only to
                // know that the call ended.
                Await<int>(done => service.AlertDeletedBulk += (r, ids, c, e) => done(r), () => service.DeleteAlertDefinitionBulk(new[] { added.AlertDefinitionID }));
                // A new handler is attached here. The earlier one also runs, but its task is
                // already complete.
                Assert.Empty(Await<AlertDefinition[]>(done => service.AlertsListUpdated += (a, c, e) => done(a), service.GetUserAlertDefinitions));
            }
        }

        [Fact]
        public void AnAlertThePriceMeetsArrivesAsAPriceAlertEventAndIsUsedUp()
        {
            string url = StartAlertService();
            // The server loads data.xml, is pointed at the alert endpoint through the PriceAlerts
            // element, and starts on any free port.
            var server = new Server(ServerData.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml")));
            server.Data.Root.Element("PriceAlerts").SetAttributeValue("ManagementService", url);
            server.Start(IPAddress.Loopback, 0);
            using (var service = Connect(url, 501, 1001))
            using (var ui = new UiThread())
            {
                var events = new BlockingCollection<ServerEventMessage>();
                IConnectionControl connection = null;
                ui.Invoke(() =>
                {
                    // The connection is created and wired on the UiThread, so its events arrive
                    // there. Once connected it logs in, once logged in it releases held server
                    // events, and every event is queued for the test.
                    connection = ConnectionFactory.GetConnection(ui);
                    connection.Connected += (s, e) => connection.InitiateLogin(new UserCredentials("demo", "demo-token", AuthenticationMethod.Sso), null);
                    connection.LoginCompleted += (s, e) => connection.ReleaseServerEventMessages();
                    connection.ServerEventMessageReceived += (s, e) => events.Add(e.Message);
                    connection.InitiateConnect(new ConnectionSettings { ConnectionType = ConnectionType.Tls, Host = "127.0.0.1", Port = server.Port, IgnoreTlsCertificateErrors = true });
                }, null);
                try
                {
                    // The bid is always above zero, so the alert triggers at the server's next check.
                    AlertDefinition added = Await<AlertDefinition>(done => service.AlertAdded += (r, a, c, e) => done(a), () => service.AddAlertDefinition(Alert(21, 0, 501)));

                    ServerEventMessage message;
                    // The first server event within 30 seconds is parsed as the trigger notice.
                    Assert.True(events.TryTake(out message, 30000));
                    // The parsed notice must be a trigger of the alert just added, with the same
                    // condition, and it must ask for a popup.
                    AlertTriggerInfo trigger = AlertNotificationParser.ParseTriggerInfoXml(message);
                    Assert.Equal(AlertNotificationParser.PublicConsts.OperationTriggered, trigger.AlertOperation);
                    Assert.Equal(added.AlertDefinitionID, trigger.AlertDefinition.AlertDefinitionID);
                    Assert.Equal(added.TriggerCondition, trigger.AlertDefinition.TriggerCondition);
                    Assert.True(trigger.IsPopupRequired);
                    Assert.InRange(trigger.TriggeredValue, 0.8, 1.4);

                    // A one-time alert is gone from the user's alerts once triggered.
                    Assert.Empty(Await<AlertDefinition[]>(done => service.AlertsListUpdated += (a, c, e) => done(a), service.GetUserAlertDefinitions));
                }
                finally
                {
                    // The connection is disposed on its own thread before the server stops.
                    ui.Invoke(() => connection.Dispose(), null);
                    server.Stop();
                }
            }
        }

        [Fact]
        public void APopupThatCannotShowItsAlertTriesAgainOnlyForTheNextAlert()
        {
            // Every instrument lookup is counted and then throws, so the popup can never resolve
            // the alert's instrument.
            int lookups = 0;
            var instruments = new TradeModuleHost.Answering(typeof(IInstrumentHandler), call =>
            {
                lookups++;
                throw new InvalidOperationException("The instrument is not known.");
            }).GetTransparentProxy();
            IShell other = ClientStation.Shell;
            // The shell returns the failing handler for Instruments and null for everything else.
            // The previous shell is kept in other so it can be restored.
            IShell shell = ClientStation.Shell = (IShell)new TradeModuleHost.Answering(typeof(IShell), call => call.MethodName == "get_Instruments" ? instruments : null).GetTransparentProxy();
            try
            {
                // The popup of triggered alerts, as the alerts service makes it (an internal form).
                Type type = typeof(PriceAlerterCommunication).Assembly.GetType("Dalneza.FrontEnd.ClientStation.Modules.PriceAlerter.AlertConfirmationForm");
                using (var popup = (System.Windows.Forms.Form)Activator.CreateInstance(type, shell))
                {
                    var definition = Alert(21, 1.25, 601);
                    definition.AlertDefinitionID = 9;
                    // Adds a single triggered alert, id 9, through the form's AddAlerts method
                    // found by reflection.
                    type.GetMethod("AddAlerts").Invoke(popup, new object[] { new[] { new AlertTriggerInfo(definition, 1.26, DateTime.UtcNow, null, "trg", true, null, false, "") } });
                    // Pumps the message loop for two seconds, sleeping 10 ms between passes, so
                    // the popup's queued work and timers run before it is disposed.
                    for (DateTime end = DateTime.Now.AddSeconds(2); DateTime.Now < end; Thread.Sleep(10))
                        System.Windows.Forms.Application.DoEvents();
                }
            }
            finally
            {
                ClientStation.Shell = other;
            }
            // The popup looked the instrument up for the alert (twice where its first pass came after the alert), then waits for the next alert.
            Assert.InRange(lookups, 1, 2);
        }

        /// <summary>The shell as the alerts service sees it: the notifications it is sent are kept.</summary>
        private sealed class NotifiedShell : RealProxy
        {
            /// <summary>
            /// Notifications in call order. Only Notify's second argument, the event args, is
            /// stored.
            /// </summary>
            public readonly List<NotifyEventArgs> Notified = new List<NotifyEventArgs>();

            public NotifiedShell() : base(typeof(IShell)) { }

            /// <summary>
            /// Every shell call returns null, which serves both void members and getters the test
            /// does not answer.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName == "Notify")
                    Notified.Add((NotifyEventArgs)call.Args[1]);
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void ATriggeredAlertsSoundIsAskedOfTheShellByItsPlaySoundEvent()
        {
            var shell = new NotifiedShell();
            IShell other = ClientStation.Shell;
            ClientStation.Shell = (IShell)shell.GetTransparentProxy();
            try
            {
                // The popup of triggered alerts plays the sound once it took them.
                typeof(PriceAlerterCommunication).GetMethod("PlaySound", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new PriceAlerterCommunication(), null);
            }
            finally
            {
                ClientStation.Shell = other;
            }
            // The event the shell plays the user's sound setting for.
            Assert.Equal(new object[] { ClientStationEvent.PlaySound, "CustomPriceAlert" }, new[] { shell.Notified.Single().EventType, shell.Notified.Single().Data });
        }

        [Fact]
        public void PopupOnlySettingsAreSavedWhenNoSettingsWereLoaded()
        {
            // Handlers the settings form attaches to the service are stored under the event name,
            // with the add_ prefix stripped, so the test can raise them.
            var handlers = new Dictionary<string, Delegate>();
            UserSettings saved = null;
            var service = (IPriceAlerterCommunication)new TradeModuleHost.Answering(typeof(IPriceAlerterCommunication), call =>
            {
                if (call.MethodName.StartsWith("add_"))
                    handlers[call.MethodName.Substring(4)] = (Delegate)call.Args[0];
                else if (call.MethodName == "UpdateUserSettings")
                    saved = (UserSettings)call.Args[0];
                return null;
            }).GetTransparentProxy();
            // The connection answers only PartnerInfo, and the shell answers only Connection.
            // Every other member returns null.
            object connection = new TradeModuleHost.Answering(typeof(IConnectionControl), call => call.MethodName == "get_PartnerInfo" ? new PartnerInfo() : null).GetTransparentProxy();
            var shell = (IShellMethods)new TradeModuleHost.Answering(typeof(IShellMethods), call => call.MethodName == "get_Connection" ? connection : null).GetTransparentProxy();
            int errorDialogs = 0;
            using (var module = new ModulePlugIn { Shell = shell })
            using (var settings = new Dalneza.FrontEnd.ClientStation.Modules.Common.PriceAlerterSettings(module, service))
            using (var closer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                // An error dialog is counted and closed.
                closer.Tick += (s, e) =>
                {
                    foreach (var box in System.Windows.Forms.Application.OpenForms.OfType<UserMessageBox>().ToList())
                    {
                        errorDialogs++;
                        box.Close();
                    }
                };
                closer.Start();
                // The service answers the settings query without settings; the user keeps popups only and clicks OK.
                handlers["UserSettingsGetCompleted"].DynamicInvoke(0, null, false, null);
                settings.Show();
                ((System.Windows.Forms.Button)settings.Controls.Find("_btnOK", true).Single()).PerformClick();
            }
            // No error box may have appeared, and the saved settings keep popups only.
            Assert.Equal(0, errorDialogs);
            Assert.Equal(NotificationType.Popup, saved.NotificationType);
        }

        [Fact]
        public void TheAlertsListAsksForItsAlertsAgainWhenTheServiceTellsOfAnExpiredAlert()
        {
            var shell = new NotifiedShell();
            IShell other = ClientStation.Shell;
            ClientStation.Shell = (IShell)shell.GetTransparentProxy();
            try
            {
                // An expiry notice for alert 7. RefreshExpiredAlert is invoked privately, and the
                // notification it sends to the shell is recorded.
                var expired = new AlertTriggerInfo(new AlertDefinition { AlertDefinitionID = 7 }, 0, DateTime.UtcNow, null, "exp", false, null, null, "");
                typeof(PriceAlerterCommunication).GetMethod("RefreshExpiredAlert", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new PriceAlerterCommunication(), new object[] { expired });
            }
            finally
            {
                ClientStation.Shell = other;
            }
            using (var list = new Dalneza.FrontEnd.ClientStation.Modules.PriceAlerterList())
            {
                // Replays the recorded notification into the list's private handler with a null
                // sender.
                typeof(Dalneza.FrontEnd.ClientStation.Modules.PriceAlerterList).GetMethod("ModuleOnNotify", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { null, shell.Notified.Single() });
                // The list's query of the user's alerts is on its way (its timer runs).
                Assert.True(((System.Windows.Forms.Timer)typeof(Dalneza.FrontEnd.ClientStation.Modules.PriceAlerterList).GetField("_alertListQueryTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list)).Enabled);
            }
        }

        [Fact]
        public void TheAlertsListsCurrentValueShowsAStocksLivePriceAndAForexQuote()
        {
            using (var grid = new Dalneza.FrontEnd.ClientStation.Modules.Components.PriceAlerterGridView())
            {
                // The CurrentValue column decides through its cell state provider whether a cell
                // shows its value.
                var column = (Dalneza.FrontEnd.ClientStation.Controls.Grid.View.GridViewButtonColumn)grid.GridView.GetColumnByName("CurrentValue");
                // Builds an alert for one instrument and feeds it a bid of 190.45 with the given
                // price-type flags and a delay of 0.0. It reports whether the cell state includes
                // ShowValue.
                Func<string, InstrumentTypes, InstrumentType, bool, bool> shown = (symbol, type, alertType, dealerQuote) =>
                {
                    var instrument = new Dalneza.Mits2.Communication.Clients.InstrumentData(symbol, type, new Dalneza.Mits2.Communication.Clients.Internal.InstrumentBaseData { Uic = 211, Symbol = symbol, InstrumentTypes = type }, type, type, true, null, null, null, null, null);
                    var alert = new Dalneza.FrontEnd.ClientStation.Modules.Components.PriceAlerterModelItem(new AlertDefinition
                    {
                        AlertDefinitionID = 1, AccountId = "1001/EUR",
                        TriggerCondition = Language.ConstructExpression(211, (int)alertType, Language.PriceType.Bid, Language.InstrumentFunction.Tick, Language.Operator.GreaterOrEqual, 200),
                    }, instrument);
                    // The live bid as the trade feed brings it: a stock's is priced without a dealer quote (the client services' StockTrade), a forex quote with one.
                    PriceType priceType = Dalneza.Mits2.Communication.Clients.Trade.PriceTypeHelper.CreatePriceType(190.45, 190.47, dealerQuote, false, RejectReason.Accepted);
                    // The price type is passed as an int, next to the delay and the bid, in a
                    // single update.
                    alert.CurrentInstrumentPrice.Update(new[] { new FeedData(TradeFeedField.PriceTypeBid, (int)priceType), new FeedData(TradeFeedField.Delay, 0.0), new FeedData(TradeFeedField.Bid, 190.45) });
                    var state = column.CellStateProvider.GetButtonState(alert.CurrentValue, null);
                    // ShowValue is one flag within the state, so it is tested with a bitwise and.
                    return (state & Dalneza.FrontEnd.ClientStation.Controls.Grid.View.GridViewButtonColumn.ButtonCellState.ShowValue) != 0;
                };
                // A stock priced without a dealer quote and a forex quote priced with one must
                // both show their value.
                Assert.True(shown("AAPL:xnas", InstrumentTypes.Shares, InstrumentType.Stocks, false));
                Assert.True(shown("EURUSD", InstrumentTypes.ForexSpot, InstrumentType.Forex, true));
            }
        }

        [Fact]
        public void ADeletedAlertLeavesTheRowsInView()
        {
            var list = new Dalneza.FrontEnd.ClientStation.Modules.Components.PriceAlertsList();
            // Ids 1 and 2 are assigned by position, and no instrument is attached.
            var alerts = new[] { Alert(21, 1.25, 601), Alert(21, 1.30, 601) }.Select((a, i) =>
            {
                a.AlertDefinitionID = i + 1;
                return new Dalneza.FrontEnd.ClientStation.Modules.Components.PriceAlerterModelItem(a, null);
            }).ToList();
            list.Update(alerts);
            // Both alerts are loaded and both are in view before the removal.
            list.ItemsInView = alerts;

            list.Remove(new List<Dalneza.FrontEnd.ClientStation.Modules.Components.PriceAlerterModelItem> { alerts[0] });
            // The price manager subscribes the rows in view: the deleted alert's row is no longer one of them.
            Assert.Equal(new[] { alerts[1] }, list.ItemsInView);
        }

        /// <summary>A thread that runs the connection's calls and events one after the other, as a UI thread does.</summary>
        private sealed class UiThread : ISynchronizeInvoke, IDisposable
        {
            /// <summary>
            /// Actions queued for the thread and run in arrival order.
            /// </summary>
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
            private readonly Thread _thread;

            public UiThread()
            {
                // A background thread, so it does not keep the process alive. Its loop ends once
                // adding is completed and the queue is drained.
                _thread = new Thread(() => { foreach (Action action in _queue.GetConsumingEnumerable()) action(); }) { IsBackground = true };
                _thread.Start();
            }

            /// <summary>
            /// Calls made on the queue's own thread run inline. Without this, a queued action that
            /// invokes again would wait on itself forever.
            /// </summary>
            public bool InvokeRequired { get { return Thread.CurrentThread != _thread; } }

            /// <summary>
            /// Queues the call without waiting. It returns no IAsyncResult, so EndInvoke has
            /// nothing to wait for.
            /// </summary>
            public IAsyncResult BeginInvoke(Delegate method, object[] args)
            {
                _queue.Add(() => method.DynamicInvoke(args));
                return null;
            }

            public object EndInvoke(IAsyncResult result) { return null; }

            /// <summary>
            /// From another thread, the delegate is queued and the caller blocks until it has run.
            /// The finally block releases the caller even if the delegate throws.
            /// </summary>
            public object Invoke(Delegate method, object[] args)
            {
                if (!InvokeRequired)
                    return method.DynamicInvoke(args);
                object result = null;
                using (var done = new ManualResetEventSlim())
                {
                    _queue.Add(() => { try { result = method.DynamicInvoke(args); } finally { done.Set(); } });
                    done.Wait();
                }
                return result;
            }

            public void Dispose()
            {
                // Lets the consuming loop end after the queued actions. Any later Add throws.
                _queue.CompleteAdding();
            }
        }
    }
}
