using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Server;
using Xunit;

namespace Dalneza.Tests
{
    using DravaRia = Dalneza.FrontEnd.ClientStation.Modules.DravaRia;   // the class, not 010's namespace of that name

    /// <summary>The legacy chart (part 009) against the server stand-in and its chart server.</summary>
    [Collection("WinForms")]
    public class ChartTests : IClassFixture<PriceModuleHost>
    {
        private readonly PriceModuleHost host;

        public ChartTests(PriceModuleHost host)
        {
            this.host = host;
        }

        [Fact]
        public void AChartOpenedForAnInstrumentShowsItsBarsFromTheChartServer()
        {
            // The Shell's session carries the chart server the trading server named at login, here
            // served on a free port of this machine.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var chartServer = new UriBuilder(host.Run(() => host.Connection.ChartServerUrl)) { Port = ((IPEndPoint)listener.LocalEndpoint).Port };
            listener.Stop();
            var http = new HttpListener();
            http.Prefixes.Add(chartServer.Uri.GetLeftPart(UriPartial.Authority) + "/");
            http.Start();
            new Thread(() =>
            {
                while (http.IsListening)
                    ChartServer.Answer(StandIn.Started.Value.Data, http.GetContext());
            }) { IsBackground = true }.Start();
            string chartServerUrl = chartServer.Uri.ToString();
            var session = new Answering(typeof(ISessionInfo), call => call.MethodName == "get_ChartServerUrl" ? chartServerUrl : null).GetTransparentProxy();
            var settings = new Answering(typeof(ISettings), call => call.MethodName == "GetApplicationDataFolder" ? System.IO.Path.GetTempPath() : null).GetTransparentProxy();
            var shell = (IShellMethods)new Answering(typeof(IShellMethods), call =>
                call.MethodName == "get_SessionInfo" ? session : call.MethodName == "get_Settings" ? settings : call.MethodBase.Invoke(host.Shell, call.Args)).GetTransparentProxy();
            ClientStation.Shell = shell;
            var parameters = new ModuleParameters();
            parameters.Instruments.Add(new Instrument("EURUSD", InstrumentTypes.ForexSpot, false));
            DravaRia chart = host.Run(() =>
            {
                var module = new DravaRia { Shell = shell, Parameters = parameters, Dock = DockStyle.Fill };
                module.Host = (IModuleHost)new Answering(typeof(IModuleHost), call => null).GetTransparentProxy();
                module.ModuleItem = new ModuleItem(ClientModuleType.Module, 1090, 0, ModuleNames.ChartOld, "Chart", typeof(DravaRia).FullName, "", "", ObjectAttributes.None,
                    default(CompatibleParameters), InstrumentTypes.AllInstruments, 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes));
                var form = new Form { ShowInTaskbar = false, Size = new System.Drawing.Size(900, 700) };
                form.Controls.Add(module);
                form.Show();
                module.Initialize();
                return module;
            });

            Assert.NotNull(host.Run(() => chart.ChartControl));
            PriceModuleHost.WaitFor(() => host.Run(() => Bars(chart).Count > 0), "the bars");
            host.Run(() => chart.FindForm().Dispose());   // left to the finalizer, Mono's tool strip host disposes the chart's selector off its thread
        }

        private static IList Bars(DravaRia chart)
        {
            object view = ((Dalneza.FrontEnd.NETChart.ChartControl.ChartControl)chart.ChartControl).ChartManager.DataSourceFacade.PrimaryInstrumentView;
            return (IList)view.GetType().GetProperty("Bars", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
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
