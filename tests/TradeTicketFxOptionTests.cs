using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The FX trade ticket's (031) FX options tab, offered when the Shell reports the FX options feature.</summary>
    [Collection("WinForms")]
    public sealed class TradeTicketFxOptionTests : IClassFixture<PriceModuleHost>, IDisposable
    {
        private readonly PriceModuleHost host;
        private readonly Form _form = new Form { ShowInTaskbar = false, Size = new System.Drawing.Size(420, 1000) };
        private readonly IShell _previous = ClientStation.Shell;
        private Shell _shell;
        private TabControl _tabs;

        public TradeTicketFxOptionTests(PriceModuleHost host)
        {
            this.host = host;
        }

        /// <summary>Opens the FX ticket for EURGBP with the program's Shell answering the features from the given module list.</summary>
        private ITradeTicketController Open(params string[] modules)
        {
            _shell = new Shell(new Settings());
            var items = new List<ModuleItem>();
            foreach (string name in modules)
                items.Add(new ModuleItem(ClientModuleType.Module, 1, 0, name, name, typeof(WelriNor).FullName, "", "", ObjectAttributes.None,
                    default(CompatibleParameters), InstrumentTypes.ForexSpotOTCOptionEU, 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes)));
            object handler = TradeModuleHost.Field(_shell, "_moduleHandler");
            handler.GetType().GetMethod("SetModuleList", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(handler, new object[] { items });
            var shell = (IShellMethods)new TradeModuleHost.Answering(typeof(IShellMethods), call => call.MethodName == "IsFeatureEnabled"
                ? _shell.IsFeatureEnabled((ClientStationFeature)call.Args[0]) : call.MethodBase.Invoke(host.Shell, call.Args)).GetTransparentProxy();
            ClientStation.Shell = host.Shell;
            var parameters = new ModuleParameters { Account = "1001/EUR" };
            parameters.Instruments.Add(new Instrument("EURGBP", InstrumentTypes.ForexSpot, false));
            var ticket = (WelriNor)Activator.CreateInstance(typeof(WelriNor), true);
            ticket.Shell = shell;
            ticket.Host = (IModuleHost)new TradeModuleHost.Answering(typeof(IModuleHost), c => null).GetTransparentProxy();
            ticket.Parameters = parameters;
            ticket.ModuleItem = new ModuleItem(ClientModuleType.Module, 1, 0, "Trade.Forex.Unified", "Trade.Forex.Unified", typeof(WelriNor).FullName, "", "", ObjectAttributes.None,
                default(CompatibleParameters), InstrumentTypes.AllInstruments, 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes));
            _form.Controls.Add(ticket);
            _form.Show();
            ticket.Initialize();
            _tabs = (TabControl)TradeModuleHost.Field(ticket, "tabControlViews");
            return (ITradeTicketController)TradeModuleHost.Field(ticket, "_controller");
        }

        private TradeInterfaceType Select(ITradeTicketController controller, string view)
        {
            _tabs.SelectedTab = _tabs.TabPages[view];
            return controller.CurrentInstrumentTradeAdapter.CurrentTradeInterfaceType;
        }

        public void Dispose()
        {
            _form.Dispose();
            _shell?.Dispose();
            ClientStation.Shell = _previous;
        }

        /// <summary>With the FX options ticket module listed the ticket switches spot > orders > FX options > spot; the option screen trades an FX option of the pair.</summary>
        [Fact]
        public void TheFxTicketSwitchesToItsFxOptionsTabWhenTheOptionsModuleIsListed()
        {
            var controller = Open("Trade.Forex.Options");
            Assert.True(_tabs.TabPages.ContainsKey(TradeTicketViewConstants.OptionView));
            Assert.Equal(TradeInterfaceType.SpotTrade, controller.CurrentInstrumentTradeAdapter.CurrentTradeInterfaceType);
            Assert.Equal(TradeInterfaceType.Order, Select(controller, TradeTicketViewConstants.OrderView));
            Assert.Equal(TradeInterfaceType.Option, Select(controller, TradeTicketViewConstants.OptionView));
            InstrumentData option = controller.CurrentInstrumentTradeAdapter.CurrentTradeLogic.Instrument;
            Assert.Equal("EURGBP", option.Symbol);
            Assert.True(Instrument.IsForexOption(option.Type));
            Assert.Equal(TradeInterfaceType.SpotTrade, Select(controller, TradeTicketViewConstants.SpotTradeView));
        }

        /// <summary>Only the FX options ticket module itself (no replacement, not the unified ticket) turns the feature on; without it the ticket has no FX options tab.</summary>
        [Fact]
        public void WithoutTheOptionsModuleTheShellReportsNoFxOptionsAndTheTicketHasNoOptionsTab()
        {
            Open("Trade.Forex.OptionsUnified");
            Assert.False(_tabs.TabPages.ContainsKey(TradeTicketViewConstants.OptionView));
            Assert.False(_shell.IsFeatureEnabled(ClientStationFeature.OptionsEnabled));
        }
    }
}
