using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The FX trade ticket's (TradeTicket) FX options tab, offered when the Shell reports the FX options feature.</summary>
    [Collection("WinForms")]
    public sealed class TradeTicketFxOptionTests : IClassFixture<PriceModuleHost>, IDisposable
    {
        private readonly PriceModuleHost host;
        private readonly Form _form = new Form { ShowInTaskbar = false, Size = new System.Drawing.Size(420, 1000) };
        private readonly IShell _previous = ClientStation.Shell;
        private Shell _shell;
        private TabControl _tabs;
        private ModuleParameters _launched;   // the parameters a module launch handed over (Open opens the ticket with them)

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
                items.Add(new ModuleItem(ClientModuleType.Module, 1, 0, name, name, typeof(TradeTicket).FullName, "", "", ObjectAttributes.None,
                    default(CompatibleParameters), InstrumentTypes.ForexSpotOTCOptionEU, 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes)));
            object handler = TradeModuleHost.Field(_shell, "_moduleHandler");
            handler.GetType().GetMethod("SetModuleList", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(handler, new object[] { items });
            var shell = (IShellMethods)new TradeModuleHost.Answering(typeof(IShellMethods), call => call.MethodName == "IsFeatureEnabled"
                ? _shell.IsFeatureEnabled((ClientStationFeature)call.Args[0]) : call.MethodBase.Invoke(host.Shell, call.Args)).GetTransparentProxy();
            ClientStation.Shell = host.Shell;
            var parameters = _launched ?? new ModuleParameters { Account = "1001/EUR" };
            if (_launched == null)
                parameters.Instruments.Add(new Instrument("EURGBP", InstrumentTypes.ForexSpot, false));
            var ticket = (TradeTicket)Activator.CreateInstance(typeof(TradeTicket), true);
            ticket.Shell = shell;
            ticket.Host = (IModuleHost)new TradeModuleHost.Answering(typeof(IModuleHost), c => null).GetTransparentProxy();
            ticket.Parameters = parameters;
            ticket.ModuleItem = new ModuleItem(ClientModuleType.Module, 1, 0, "Trade.Forex.Unified", "Trade.Forex.Unified", typeof(TradeTicket).FullName, "", "", ObjectAttributes.None,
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

        /// <summary>The account's amount of EURGBP FX options, from the positions cache refreshed as the open positions window does.</summary>
        private double OptionAmount()
        {
            bool done = false;
            var cache = host.Connection.GetService<IPositionsAndOrdersCache>();
            CacheResult result = cache.RefreshPositionsList("1001/EUR", (s, e) => done = true, new CacheLookAheadData { AccountId = "1001/EUR" });
            PriceModuleHost.WaitFor(() => result == CacheResult.DataAlreadyCached || done, "the positions cache");
            return cache.GetPositionInfoList("1001/EUR", "EURGBP", InstrumentTypes.FxOption, out int error).Sum(p => p.Amount);
        }

        /// <summary>The option tab prices the pair's vanilla call at its suggested strike (a premium, not the spot), asks a quote and buys it: the account holds the FX option.</summary>
        [Fact]
        public void TheOptionTabPricesAnFxCallAndBuysIt()
        {
            var controller = Open("Trade.Forex.Options");
            Select(controller, TradeTicketViewConstants.OptionView);
            IForexOptionModel option = controller.ForexOptionModel;
            var logic = (ForexTradeLogic)controller.CurrentInstrumentTradeAdapter.CurrentTradeLogic;
            option.AmountValue = 100000;
            PriceModuleHost.WaitFor(() => logic.Strike > 0 && logic.DealerAskPrice > 0, "the option's price");
            Assert.Equal(PutCallType.Call, logic.PutCallType);
            Assert.Equal(ValidationStatus.OK, logic.ValidationResult.Status);
            Assert.True(logic.DealerAskPrice < logic.SpotBid / 10);
            double before = OptionAmount();
            Assert.True(option.ProcessLink());
            PriceModuleHost.WaitFor(() => option.CanQuickTrade(BuySellType.Buy), "the quote");
            Assert.True(option.ProcessTrade(BuySellType.Buy));
            PriceModuleHost.WaitFor(() => OptionAmount() == before + 100000, "the option position");
        }

        /// <summary>A call tile of the FX options board with 100,000 entered on the board opens the ticket on its option tab with that amount, the tile's expiry and strike, and the tile's side (a buy shows the ask).</summary>
        [Fact]
        public void AnOptionsBoardTileOpensTheTicketOnItsOptionTabWithTheBoardsAmount()
        {
            var board = host.Open<ForexOptionsBoard>("Price.Forex.OptionsBoard", "1001/EUR", 0);
            var calls = (IOptionsBoardViewModel)TradeModuleHost.Field(board, "_callViewModel");
            PriceModuleHost.WaitFor(() => host.Run(() => calls.HasContracts), "the board's call layout");
            host.Run(() => ((AmountSelector)TradeModuleHost.Field(board, "_amountSelector")).Amount = 100000);
            host.Run(() => PriceModuleHost.Call(board, "AmountSelectorAmountSelected", board, EventArgs.Empty));
            IOptionViewModelItem tile = host.Run(() => calls[0, 1]);
            board.Shell = (IShellMethods)new TradeModuleHost.Answering(typeof(IShellMethods), call =>
            {
                if (call.MethodName != "LaunchModule")
                    return call.MethodBase.Invoke(host.Shell, call.Args);
                _launched = (ModuleParameters)call.Args[1];   // the ticket the tile opens, opened below as the Shell would
                return null;
            }).GetTransparentProxy();
            host.Run(() => PriceModuleHost.Call(board, "ForexOptionBoardControlTradeRequested", board, new OptionTileTradeRequestedEventArgs(tile, BuySellType.Buy, null)));
            var controller = Open("Trade.Forex.Options");
            Assert.Equal(TradeTicketViewConstants.OptionView, _tabs.SelectedTab.Name);
            Assert.Equal(TradeInterfaceType.Option, controller.CurrentInstrumentTradeAdapter.CurrentTradeInterfaceType);
            Assert.Equal(100000, controller.ForexOptionModel.Amount);
            Assert.True(controller.ForexOptionModel.ShowAskPrice && !controller.ForexOptionModel.ShowBidPrice);   // the Buy tile's ticket buys at the ask
            var logic = (ForexTradeLogic)controller.CurrentInstrumentTradeAdapter.CurrentTradeLogic;
            Assert.Equal(tile.StrikePrice, logic.Strike);
            Assert.Equal(tile.ExpiryDate, logic.ExpiryDate);
        }

        /// <summary>A disclaimer rule for FX options that changes while the option tab trades revalidates the option screen; the spot screen, of another type, is passed over.</summary>
        [Fact]
        public void AnFxOptionsDisclaimerChangeReachesTheOptionTab()
        {
            var controller = Open("Trade.Forex.Options");
            Select(controller, TradeTicketViewConstants.OptionView);
            ITradeLogic option = controller.CurrentInstrumentTradeAdapter.CurrentTradeLogic;
            int updates = 0;
            option.TradeStateUpdated += (s, e) => updates++;
            controller.PreTradedeDisclaimersChanged(new PreTradeDisclaimerRule(1, "FxOptions", 1, 0, InstrumentTypes.FxOption, Dalneza.Mits2.Communication.Enums.InstrumentSubTypeMask.Etf,
                "en", "http://127.0.0.1/disclaimer", false, 0, 0, false, null));
            Assert.True(updates > 0);
        }

        /// <summary>A vanilla FX option's put or call is its option type and back (the tab's "Vanilla call" sets the put/call the price request needs).</summary>
        [Fact]
        public void AVanillaFxOptionsPutOrCallIsItsOptionTypeAndBack()
        {
            Assert.Equal(OptionType.VanillaCall, TradeHelper.GetOptionType(InstrumentTypes.FxOption, PutCallType.Call, 0, 0));
            Assert.Equal(PutCallType.Put, TradeHelper.GetPutCall(TradeHelper.GetOptionType(InstrumentTypes.FxOption, PutCallType.Put, 0, 0)));
        }

        /// <summary>Clicking into the strike box while the strike is auto-suggested (an empty box) selects without throwing: Mono refuses a negative selection length, and the unhandled exception closed the Shell.</summary>
        [Fact]
        public void AnEmptyAutoSuggestedStrikeBoxTakesTheClick()
        {
            var strike = new PriceUpDown { Price = -double.Epsilon };
            _form.Controls.Add(strike);
            _form.Show();
            object box = TradeModuleHost.Field(strike, "priceUpDownInternal");
            var args = new System.ComponentModel.HandledEventArgs();
            box.GetType().GetMethod("OnTextBoxSelectionRequired", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { box, args });
            Assert.True(args.Handled);
        }
    }
}
