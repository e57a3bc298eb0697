using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.Chart2Components;
using Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.FrontEnd.NETChart.ChartAnalysis.Interfaces;
using Dalneza.FrontEnd.NETChart.ChartControl;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Server;
using DravaRia.DataManager;
using DravaRia.JsonDataFeed;
using Xunit;
using InstrumentData = Dalneza.Mits2.Communication.Clients.InstrumentData;
using MigrationSettings = Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using LegacyChart = Dalneza.FrontEnd.NETChart.ChartControl.ChartControl;

namespace Dalneza.Tests
{
    /// <summary>
    /// The new chart (Chart2) where it runs without WPF: a legacy chart's saved settings migrated to the new
    /// chart's state, and the bars of a chart instrument through the session's data feed from the chart server.
    /// </summary>
    [Collection(StandIn.Collection)]
    public class Chart2Tests
    {
        [Fact]
        public void ALegacyChartsSavedSettingsAreReadForTheMigration()
        {
            // The legacy chart (Chart, on NETChart) shows a stock with a moving average and saves its settings as the module does.
            var settings = new ChartSettings(new InstrumentInfo("AAPL:xnas", Dalneza.FrontEnd.NETChart.ChartInterfaces.ChartType.Candles, InstrumentMarketType.Stocks), null, Color.Blue);
            // The legacy chart is disposed at the end of this block, so only what
            // SaveChartSettings writes into settings is carried on to the migration.
            using (var legacy = new LegacyChart(settings, null, false, null, null, null, null, null, null))
            {
                // Adding one study after the instrument leaves the pane with two chart items, the
                // instrument first and the study second, which the indexed checks below rely on.
                legacy.AddStudyToChart(Studies.MA);
                legacy.SaveChartSettings(settings);
            }
            // The two values are stored under the keys the migration's Settings reads them from.
            var data = new ModuleSettingsPersistable();
            data.SetValue("OptionsSettings", settings.OptionsSettings);
            data.SetValue("PaneSettings", settings.PaneSettings);

            var saved = new MigrationSettings(data);

            // No time scale is chosen in this test, so 60 is the scale the legacy chart saves
            // without one.
            Assert.Equal(60, saved.GeneralSettings[SettingsKey.TimeScale].AsInt32());
            // The legacy Candles type must convert to the new chart's CandleStickChart.
            Assert.Equal(DravaRia.Control.ViewModel.Configuration.ChartOptions.ChartType.CandleStickChart, saved.GeneralSettings[SettingsKey.ChartType].ConvertChartType());
            Assert.False(saved.Commands[SettingsKey.View_FreeFormCrosshairs].AsBoolean());
            // Single fails unless the migration produced exactly one pane.
            var charts = saved.PaneSettings.Single().ChartSettings;
            Assert.True(charts[0].IsInstrument);
            Assert.Equal("AAPL:xnas", charts[0].BaseInfo[SettingsKey.Symbol].AsString());
            Assert.Equal(InstrumentTypes.Stock, charts[0].BaseInfo[SettingsKey.InstrumentMarketType].ConvertInstrumentMarketType());
            // The study names its instrument by the instrument's description, which is how the migration finds its source.
            Assert.False(charts[1].IsInstrument);
            Assert.Equal("MA", charts[1].BaseInfo[SettingsKey.Abbreviation].AsString());
            // The study was added without a period, so 14 is the period the legacy chart saves for
            // it.
            Assert.Equal(14, charts[1].BaseInfo[SettingsKey.Period].AsInt32());
            Assert.Equal(charts[0].DrawingInfo[SettingsKey.Description].AsString(), charts[1].BaseInfo[SettingsKey.ParentInfo].AsString());
            // The study is expected to read exactly one field of its source.
            Assert.Single(charts[1].SourceFields);
        }

        [Fact]
        public void TheBarsOfAChartInstrumentComeFromTheChartServerThroughTheSessionsDataFeed()
        {
            // The chart server stand-in on a free port of this machine.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string root = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            var http = new HttpListener();
            http.Prefixes.Add(root);
            // The background thread blocks in GetContext and answers one request at a time while
            // the listener runs. Being a background thread, it does not keep the test process
            // alive.
            http.Start();
            new Thread(() =>
            {
                while (http.IsListening)
                    ChartServer.Answer(StandIn.Started.Value.Data, http.GetContext());
            }) { IsBackground = true }.Start();

            // The session service as the Shell starts it from its module row.
            var services = new ClientStationServices(null);
            // The row names Chart2ServiceFactory by type name and assembly location, as a
            // singleton session service, so the services build it themselves.
            services.AddClientStationSessionServices(new[] { new ModuleItem(ClientModuleType.CSSessionService, 1093, 0, "Chart.All.Chart2Service", "Chart service",
                typeof(Chart2ServiceFactory).FullName, typeof(Chart2ServiceFactory).Assembly.Location, "", ObjectAttributes.Singleton, default(CompatibleParameters),
                InstrumentTypes.AllInstruments, 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes)) });
            // The feed factory comes from the service registered above, not from a direct
            // construction.
            var feeds = services.GetService<IInstrumentDataFeedFactory>();
            feeds.Initialize(new ConnectionInfo { BaseUri = root + "chart", AppIdType = AppIdType.MITS, AppIdDetail = "Sim", User = "501" }, null, false);

            var apple = new InstrumentData("AAPL:xnas", InstrumentTypes.Shares, new InstrumentBaseData { Uic = 211, Symbol = "AAPL:xnas", InstrumentTypes = InstrumentTypes.Shares },
                InstrumentTypes.Shares, InstrumentTypes.Shares, true, null, null, null, null, null);
            // The chart instrument wraps the InstrumentData. The check below expects the same
            // object back when mapping the instrument to its data.
            var instrument = ChartControlHelper.GetChartInstrument(apple, null);
            IList<Bar> bars = null;
            Exception error = null;
            var done = new ManualResetEventSlim();
            // The callback stores the bars and the error before setting the event, so both are
            // written before Wait returns.
            new ChartDataManager(null, feeds).RequestBars(instrument, TimePeriod.OneHour, 50, (b, e) => { bars = b; error = e; done.Set(); });

            // Waiting is bounded at thirty seconds, so a feed that never answers fails the test
            // instead of hanging it.
            Assert.True(done.Wait(30000), "the bars");
            Assert.Null(error);
            Assert.Same(apple, ChartControlHelper.GetInstrumentData(null, instrument));
            Assert.Equal(50, bars.Count);
            // Every bar's close must lie between its low and high.
            Assert.All(bars, bar => Assert.InRange(bar.Close, bar.Low, bar.High));
            // Adjacent bars one hour apart match the TimePeriod.OneHour that was requested.
            Assert.Equal(TimeSpan.FromHours(1), bars[1].Time - bars[0].Time);
        }
    }
}
