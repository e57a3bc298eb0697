using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.NETChart.ChartAnalysis.Interfaces;
using Dalneza.FrontEnd.NETChart.ChartControl;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Server;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The legacy chart (Chart) against the server stand-in and its chart server.</summary>
    [Collection("WinForms")]
    public class ChartTests : IClassFixture<PriceModuleHost>, IDisposable
    {
        /// <summary>
        /// Static, so the chart server is started once and reused by every test instance of this
        /// class.
        /// </summary>
        private static string s_chartServerUrl;
        private readonly PriceModuleHost host;
        /// <summary>
        /// Every form that Open creates is kept here so that Dispose can close it after the test.
        /// </summary>
        private readonly List<Form> forms = new List<Form>();
        /// <summary>
        /// The arguments of each LaunchModule call that reaches the proxy shell.
        /// </summary>
        private readonly List<object[]> launched = new List<object[]>();

        public ChartTests(PriceModuleHost host)
        {
            this.host = host;
        }

        [Fact]
        public void AChartOpenedForAnInstrumentShowsItsBarsFromTheChartServer()
        {
            Chart chart = Open(null);

            // Open has already waited for bars, so this only checks that the chart control exists
            // on the host's thread.
            Assert.NotNull(host.Run(() => chart.ChartControl));
        }

        [Fact]
        public void TheChartTypeChosenInTheChartsMenuIsDrawnAndMarksTheChartChanged()
        {
            Chart chart = Open(null);

            // The menu item is found by its tag, here the ChartType value.
            host.Run(() => Item(chart, ChartType.Bars).PerformClick());

            Assert.Equal(ChartType.Bars, host.Run(() => chart.ChartControl.ChartManager.AllInstrumentsInfos[0].ChartType));
            // The private settings field is read by reflection. Its HasChanged flag is read on the
            // host's thread.
            object settings = typeof(Chart).GetField("_cs2ChartSettings", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chart);
            Assert.True(host.Run(() => ((CS2ChartSettings)settings).HasChanged));
        }

        [Fact]
        public void AStudyDroppedOnTheChartIsAddedToIt()
        {
            Chart chart = Open(null);

            // AcceptData receives a DataObject holding the study, the same way a drop would.
            host.Run(() => PriceModuleHost.Call(chart, "AcceptData", new DataObject(Studies.BOLL), 0));

            // Saved writes the chart's current settings into a fresh ChartSettings, and StudiesOf
            // lists their studies in pane order.
            Assert.Equal(new[] { Studies.BOLL }, host.Run(() => StudiesOf(Saved(chart))));
        }

        [Fact]
        public void TheChartsMenuOpensATradeWindowForItsInstrumentThroughTheShell()
        {
            Chart chart = Open(null);

            // The only menu item tagged with a ModuleItem is the forex ticket that the proxy's
            // GetModules offers. Single fails if there are none or several.
            host.Run(() => ((ChartControl)chart.ChartControl).DALNEZAMenu.TSMI.OfType<ToolStripMenuItem>().Single(i => i.Tag is ModuleItem).PerformClick());

            // Exactly one launch must be recorded: the first argument is the module name and the
            // second is the parameters carrying the chart's instrument.
            object[] launch = launched.Single();
            Assert.Equal("Trade.Forex.AdvancedTrade", launch[0]);
            Assert.Equal("EURUSD", ((ModuleParameters)launch[1]).Instruments.Single().Symbol);
        }

        [Fact]
        public void TheChartsSettingsAreSavedWithTheWorkspaceAndRestored()
        {
            Chart chart = Open(null);
            // All three changes run in one call on the host's thread before the state is taken.
            host.Run(() =>
            {
                Item(chart, ChartType.LineClosed).PerformClick();
                Item(chart, (int)TimeScales.FourHours).PerformClick();
                PriceModuleHost.Call(chart, "AcceptData", new DataObject(Studies.MA), 0);
            });

            // Open is given the saved state, so the restored chart's type, scale and study can
            // only come from that state.
            ModuleSettings state = host.Run(() => chart.GetModuleState());
            Chart restored = Open(state);

            host.Run(() =>
            {
                Assert.Equal(ChartType.LineClosed, restored.ChartControl.ChartManager.AllInstrumentsInfos[0].ChartType);
                // The period item was tagged with an int, so the restored time scale is compared
                // as an int.
                Assert.Equal((int)TimeScales.FourHours, ((ChartControl)restored.ChartControl).ChartTimeScaleMenu.TimeScale);
                Assert.Equal(new[] { Studies.MA }, StudiesOf(Saved(restored)));
            });
        }

        public void Dispose()
        {
            // The forms belong to the host's thread, so they are disposed there.
            host.Run(() => forms.ForEach(form => form.Dispose()));
        }

        /// <summary>Opens a chart of EURUSD as the Shell does, from a workspace's state when one is given, and waits for its bars.</summary>
        private Chart Open(ModuleSettings state)
        {
            // The Shell's session carries the chart server the trading server named at login, here
            // served on a free port of this machine.
            if (s_chartServerUrl == null)
            {
                // Port 0 yields a free port, which is read and then released for the HttpListener.
                // The UriBuilder keeps the scheme, host and path of the host's chart server URL
                // and replaces only the port.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var chartServer = new UriBuilder(host.Run(() => host.Connection.ChartServerUrl)) { Port = ((IPEndPoint)listener.LocalEndpoint).Port };
                listener.Stop();
                var http = new HttpListener();
                // The prefix covers scheme, host and port with the root path, so every path on
                // that port is answered.
                http.Prefixes.Add(chartServer.Uri.GetLeftPart(UriPartial.Authority) + "/");
                http.Start();
                new Thread(() =>
                {
                    while (http.IsListening)
                        ChartServer.Answer(StandIn.Started.Value.Data, http.GetContext());
                }) { IsBackground = true }.Start();
                // The URL keeps the host's path with the new port. Later calls to Open reuse it
                // without starting another server.
                s_chartServerUrl = chartServer.Uri.ToString();
            }
            // The session answers only the chart server URL. Every other call yields null, or zero
            // for value types.
            var session = new Answering(typeof(ISessionInfo), call => call.MethodName == "get_ChartServerUrl" ? s_chartServerUrl : null).GetTransparentProxy();
            // The settings answer only the application data folder, with the system temp path.
            var settings = new Answering(typeof(ISettings), call => call.MethodName == "GetApplicationDataFolder" ? System.IO.Path.GetTempPath() : null).GetTransparentProxy();
            // The Shell offers the forex ticket for the instrument's menus and records the modules launched.
            var ticket = new ModuleItem(ClientModuleType.Module, 1200, 0, "Trade.Forex.AdvancedTrade", "FX ticket", "ForexAdvancedTrade", "", "", ObjectAttributes.None,
                CompatibleParameters.Instrument | CompatibleParameters.TradableRequired | CompatibleParameters.InMitsRequired, InstrumentTypes.ForexSpot | InstrumentTypes.ForexForward,
                0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes));
            // Calls the switch does not handle fall through to the same method on the host's real
            // shell, invoked by reflection with the original arguments.
            var shell = (IShellMethods)new Answering(typeof(IShellMethods), call =>
            {
                switch (call.MethodName)
                {
                    case "get_SessionInfo": return session;
                    case "get_Settings": return settings;
                    case "GetModules": return new[] { ticket };
                    // The launch is only recorded and returns null, so no module is actually
                    // opened.
                    case "LaunchModule": launched.Add(call.Args); return null;
                }
                return call.MethodBase.Invoke(host.Shell, call.Args);
            }).GetTransparentProxy();
            // The proxy is set both as the global shell and on the module itself.
            ClientStation.Shell = shell;
            var parameters = new ModuleParameters();
            parameters.Instruments.Add(new Instrument("EURUSD", InstrumentTypes.ForexSpot, false));
            Chart chart = host.Run(() =>
            {
                // Parameters are given only when no state is passed, so a restored chart takes its
                // instrument from the state.
                var module = new Chart { Shell = shell, Parameters = state == null ? parameters : null, Dock = DockStyle.Fill };
                // The module host answers every call with null or zero.
                module.Host = (IModuleHost)new Answering(typeof(IModuleHost), call => null).GetTransparentProxy();
                module.ModuleItem = new ModuleItem(ClientModuleType.Module, 1090, 0, ModuleNames.ChartOld, "Chart", typeof(Chart).FullName, "", "", ObjectAttributes.None,
                    default(CompatibleParameters), InstrumentTypes.AllInstruments, 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes));
                // The state is applied before the form is shown and before Initialize. A fresh
                // chart receives null here.
                module.SetModuleState(state);
                var form = new Form { ShowInTaskbar = false, Size = new System.Drawing.Size(900, 700) };
                forms.Add(form);
                form.Controls.Add(module);
                form.Show();
                // Initialize runs after the module is in a shown form.
                module.Initialize();
                return module;
            });
            // WaitFor repeatedly checks on the host's thread until the primary view holds at least
            // one bar.
            PriceModuleHost.WaitFor(() => host.Run(() => Bars(chart).Count > 0), "the bars");
            return chart;
        }

        private static IList Bars(Chart chart)
        {
            object view = chart.ChartControl.ChartManager.DataSourceFacade.PrimaryInstrumentView;
            // Bars is a non-public property of the view, read by reflection.
            return (IList)view.GetType().GetProperty("Bars", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
        }

        /// <summary>The chart's menu item for a chart type, period or study.</summary>
        private static ToolStripMenuItem Item(Chart chart, object tag)
        {
            // The chart control is expected to carry exactly one MenuStrip.
            MenuStrip menu = ((Control)chart.ChartControl).Controls.OfType<MenuStrip>().Single();
            // Only the drop-down items of each top-level menu are searched, and the first whose
            // tag equals the given one wins. A boxed enum never equals a boxed int, so ChartType
            // tags and int period tags do not collide.
            return menu.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).First(i => tag.Equals(i.Tag));
        }

        /// <summary>The chart's settings as it saves them for its module.</summary>
        private static ChartSettings Saved(Chart chart)
        {
            // A fresh settings object, so only what the chart writes into it is read back.
            var settings = new ChartSettings(System.Drawing.Color.Empty, false);
            ((ChartControl)chart.ChartControl).SaveChartSettings(settings);
            return settings;
        }

        private static Studies[] StudiesOf(ChartSettings settings)
        {
            // Only base infos that are StudyInfo are kept, in the pane's item order, so the
            // instrument item is skipped.
            return settings.Pane._chartItemSettings.Cast<ChartItemSettings>().Select(i => i._baseInfo).OfType<StudyInfo>().Select(s => s.Study).ToArray();
        }

        /// <summary>An interface whose calls the given function answers; value types default to zero.</summary>
        private sealed class Answering : RealProxy
        {
            /// <summary>
            /// Maps each intercepted call to the value it returns.
            /// </summary>
            private readonly Func<IMethodCallMessage, object> _answer;

            public Answering(Type type, Func<IMethodCallMessage, object> answer) : base(type) { _answer = answer; }

            /// <summary>
            /// Any call on the proxy lands here; the answer function gives the result.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                object result = _answer(call);
                // A null answer for a method returning a value type is replaced by that type's
                // default. For example, an int method gets 0, so no null is returned where a
                // struct is expected.
                if (result == null && type.IsValueType && type != typeof(void))
                    result = Activator.CreateInstance(type);
                // The reply carries no out arguments and keeps the caller's call context.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
