using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The trade ticket (TradeTicket) opened with a stock as the program opens it, and its algorithmic orders tab.</summary>
    [Collection("WinForms")]
    public sealed class TradeTicketStockTests : IClassFixture<PriceModuleHost>, IDisposable
    {
        private const string Account = "1001/EUR";
        private readonly PriceModuleHost host;
        private readonly Form _form = new Form { ShowInTaskbar = false, Size = new System.Drawing.Size(420, 1000) };
        private TradeTicket _ticket;

        public TradeTicketStockTests(PriceModuleHost host)
        {
            this.host = host;
        }

        private InstrumentData Aapl => host.Run(() => host.Shell.Instruments.GetInstrument(211, InstrumentTypes.Shares));

        /// <summary>Opens the ticket under a module row of the given instruments with the instrument in its parameters, as the explorer's double-click does.</summary>
        private ITradeTicketController Open(string moduleName, InstrumentTypes compatible, InstrumentData instrument)
        {
            var parameters = new ModuleParameters { Account = Account };
            parameters.Instruments.Add(instrument);
            _ticket = host.Run(() =>
            {
                var ticket = (TradeTicket)Activator.CreateInstance(typeof(TradeTicket), true);
                ticket.Shell = host.Shell;
                ticket.Host = (IModuleHost)new TradeModuleHost.Answering(typeof(IModuleHost), c => null).GetTransparentProxy();
                ticket.Parameters = parameters;
                ticket.ModuleItem = new ModuleItem(ClientModuleType.Module, 1, 0, moduleName, moduleName, typeof(TradeTicket).FullName, "", "", ObjectAttributes.None,
                    default(CompatibleParameters), compatible, 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes));
                _form.Controls.Add(ticket);
                _form.Show();
                ticket.Initialize();
                return ticket;
            });
            return (ITradeTicketController)Field(_ticket, "_controller");
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private PositionInfo[] Shares()
        {
            bool done = false;
            var cache = host.Run(() => host.Connection.GetService<IPositionsAndOrdersCache>());
            CacheResult result = host.Run(() => cache.RefreshPositionsList(Account, (s, e) => done = true, new CacheLookAheadData { AccountId = Account }));
            PriceModuleHost.WaitFor(() => result == CacheResult.DataAlreadyCached || done, "the positions cache");
            return host.Run(() => cache.GetPositionInfoList(Account, "AAPL:xnas", InstrumentTypes.Shares, out int error).ToArray());
        }

        /// <summary>
        /// The stock ticket row takes the stock from its parameters, and its instrument box (which offers the row's
        /// instruments) shows it; its spot tab buys it at market.
        /// </summary>
        [Fact]
        public void TheStockTicketOpensWithTheStockAndBuysItAtMarket()
        {
            InstrumentData aapl = Aapl;
            var controller = Open("Trade.Shares.Unified", InstrumentTypes.Shares, aapl);
            Assert.IsType<StockTradeAdapter>(controller.CurrentInstrumentTradeAdapter);
            Assert.Equal(aapl.Symbol, host.Run(() => controller.CurrentInstrumentTradeAdapter.Instrument.Symbol));
            Assert.Equal(aapl.Symbol, host.Run(() => ((InstrumentSelectorSingle)Field(_ticket, "instrumentSelector")).SelectedInstrumentData?.Symbol));
            var tabs = (TabControl)Field(_ticket, "tabControlViews");
            host.Run(() => tabs.SelectedTab = tabs.TabPages[TradeTicketViewConstants.SpotTradeView]);
            var spot = controller.SpotTradeModel;
            host.Run(() => spot.AmountValue = 10);
            int[] before = Shares().Select(p => p.PositionId).ToArray();   // other tests' AAPL orders may fill meanwhile
            PriceModuleHost.WaitFor(() => host.Run(() => spot.CanQuickTrade(BuySellType.Buy)), "a tradable price");
            Assert.True(host.Run(() => spot.ProcessTrade(BuySellType.Buy)));
            PriceModuleHost.WaitFor(() => Shares().Any(p => !before.Contains(p.PositionId) && p.Amount == 10), "the position");
        }

        /// <summary>A row of other instruments (the FX ticket's) keeps to the ticket's own FX and option types.</summary>
        [Fact]
        public void AnFxTicketRowDoesNotTakeAStock()
        {
            var controller = Open("Trade.Forex.Unified", InstrumentTypes.ForexSpot | InstrumentTypes.ForexForward, Aapl);
            Assert.IsNotType<StockTradeAdapter>(controller.CurrentInstrumentTradeAdapter);
        }

        /// <summary>
        /// The algorithmic tab offers the stand-in's VWAP for the stock. Its start time is mandatory: with "default start
        /// time" chosen in the tab, the order is refused with the strategy validator's own message; a custom start time passes,
        /// for a market order of 100 (no price yet: the strategy's minimum order value of 0 asks nothing of it).
        /// </summary>
        [Fact]
        public void AnAlgorithmicOrderWithoutItsMandatoryStartTimeIsRefused()
        {
            var strategies = host.Run(() => host.Connection.GetService<IAlgorithmicOrderStrategiesCache>());
            host.Run(() => strategies.FilesReady = true);   // as the Shell does once the module list is in
            PriceModuleHost.WaitFor(() => host.Run(() => strategies.Strategies != null), "the strategies");
            var algo = Open("Trade.Shares.Unified", InstrumentTypes.Shares, Aapl).AlgorithmicOrderModel;
            var tabs = (TabControl)Field(_ticket, "tabControlViews");
            PriceModuleHost.WaitFor(() => host.Run(() => tabs.TabPages.ContainsKey(TradeTicketViewConstants.AlgorithmicOrderView)), "the algorithmic tab");
            host.Run(() => tabs.SelectedTab = tabs.TabPages[TradeTicketViewConstants.AlgorithmicOrderView]);
            Assert.Equal("VWAP", host.Run(() => algo.Strategy.Name));
            var time = Field(Field(_ticket, "_algorithmicOrderViewControl"), "panelTimeConfiguration");
            string[] Errors() => host.Run(() => algo.Validator.ValidationResult.ValidationEntries.Where(v => v.Status == ValidationStatus.Error).Select(v => v.Message).ToArray());
            host.Run(() => algo.AmountValue = 100);
            host.Run(() => ((RadioButton)Field(time, "radioStartCustom")).Checked = true);
            Assert.Empty(Errors());
            host.Run(() => ((RadioButton)Field(time, "radioStart")).Checked = true);
            Assert.Equal(new[] { "Mandatory parameter error" }, Errors());
            Assert.False(host.Run(() => algo.CanPlaceOrder));
        }

        /// <summary>
        /// A strategy parameter's constant comes from the strategy files with a dot as its decimal mark: under a
        /// comma-decimal culture a number constant of 1.5 still gives 1.5, and a percentage of 0.5 gives 50%.
        /// </summary>
        [Fact]
        public void AStrategysDecimalConstantReadsTheSameUnderACommaDecimalCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var number = new DoubleParameterConfiguration(new AlgorithmicOrderParameterInfo { ConstValue = "1.5" }, null, null, null, null);
                var percentage = new PercentageParameterConfiguration(new AlgorithmicOrderParameterInfo { ConstValue = "0.5" }, null, null, null, null);
                number.SetValueToDefaultConstValue();
                percentage.SetValueToDefaultConstValue();
                Assert.Equal(1.5, number.TypedValue);
                Assert.Equal(0.5, percentage.TypedValue);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        public void Dispose()
        {
            _ticket?.Dispose();
            _form.Dispose();
        }
    }
}
