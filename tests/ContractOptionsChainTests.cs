using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The options chain (ContractOptions) for the stand-in's AAPL option root (77): its grid, prices and the ticket its price buttons open.</summary>
    [Collection("WinForms")]
    public class ContractOptionsChainTests : IClassFixture<TradeModuleHost>
    {
        private readonly TradeModuleHost host;

        public ContractOptionsChainTests(TradeModuleHost host)
        {
            this.host = host;
        }

        /// <summary>Opens the chain on the AAPL root, as typing AAPL in its instrument box does, and waits for the January 190 call's ask.</summary>
        private ContractOptionsChain OpenChain(out OptionChainViewModel vm, out OptionChainExpiryModelItem january190)
        {
            var chain = host.Open<ContractOptionsChain>("Price.ContractOptions.Chain", new ModuleParameters { Account = "1001/USD" });
            var model = vm = (OptionChainViewModel)TradeModuleHost.Field(chain, "_viewModel");
            host.Run(() => typeof(ContractOptionsChain).GetMethod("SelectInstrument", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(chain, new object[] { ClientStation.Shell.Instruments.GetInstrumentOrOptionRoot(77, -1, InstrumentTypes.StockOptions) }));
            OptionChainExpiryModelItem row = null;
            TradeModuleHost.WaitFor(() => host.Run(() => (row = model.ExpiryGridViewModel.DisplayList.OfType<IGridRowItem>().Select(r => (OptionChainExpiryModelItem)r.WrappedObject)
                .FirstOrDefault(i => i.CallModel?.Symbol == "AAPL/15F27C190" && i.CallModel.InstrumentPrice.Ask.IsValidValue)) != null), "the January 190 call's ask");
            january190 = row;
            return chain;
        }

        /// <summary>The call's ask button opens the options ticket on that series, whose buy opens the position.</summary>
        [Fact]
        public void CallAskButtonOpensTheTicketThatBuysTheCall()
        {
            var chain = OpenChain(out var vm, out var row);
            string launched = null;
            ModuleParameters parameters = null;
            IShell shell = ClientStation.Shell;
            ClientStation.Shell = (IShell)new TradeModuleHost.Answering(typeof(IShell), call =>
            {
                if (call.MethodName == "LaunchModule" && call.Args[1] is ModuleParameters p)
                {
                    launched = (string)call.Args[0];
                    parameters = p;
                    return null;
                }
                return call.MethodBase.Invoke(shell, call.Args);
            }).GetTransparentProxy();
            try
            {
                var grid = ((OptionChainExpiryGridView)TradeModuleHost.Field(chain, "_optionChainGridView")).GridView;
                host.Run(() =>
                {
                    IGridRowItem item = vm.ExpiryGridViewModel.DisplayList.OfType<IGridRowItem>().Single(r => r.WrappedObject == row);
                    GridViewColumn ask = grid.Columns.GetByName(OptionChainExpiryGridColumn.CallAsk.ToString());
                    typeof(GridViewButtonColumn).GetMethod("OnButtonClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(ask, new object[] { new CellEventArgs { ColumnName = ask.Name, GridItem = item, RowIndex = item.DisplayListIndex } });
                });
            }
            finally
            {
                ClientStation.Shell = shell;
            }
            Assert.Equal("Trade.ContractOptions.AdvancedTradeDialog", launched);
            Assert.Equal(BuySellType.Buy, parameters.BuySell);

            double before = host.NetAmount("1001/USD", "AAPL/15F27C190", InstrumentTypes.StockOptions);
            var ticket = host.Open<ContractOptionsAdvancedTrade>(launched, parameters);
            var selector = (OptionSelectorViewModel)TradeModuleHost.Field(ticket, "_optionSelectorViewModel");
            TradeModuleHost.WaitFor(() => host.Run(() => selector.SpecificOption?.Symbol == "AAPL/15F27C190" && !selector.Waiting), "the ticket on the call");
            var buy = (Control)TradeModuleHost.Field(TradeModuleHost.Field(ticket, "optionTradeArea"), "buttonBuy");
            host.Run(() => ((OptionTradeAreaViewModel)TradeModuleHost.Field(ticket, "_optionTradeAreaViewModel")).Amount = 2);   // as the amount field does
            TradeModuleHost.WaitFor(() => host.Run(() => buy.Enabled), "the buy button");
            host.Run(() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(buy, new object[] { EventArgs.Empty }));
            TradeModuleHost.WaitFor(() => host.NetAmount("1001/USD", "AAPL/15F27C190", InstrumentTypes.StockOptions) == before + 2, "the bought call");
            Assert.Empty(host.Messages);
        }

        /// <summary>
        /// The chain's prices come with their price types, so they format as prices (a price of no type
        /// paints blank), and its underlying's last price opens the expiry groups (every group is
        /// live, none expired, and open) and puts a call in the money when its strike is below that price, a put when above.
        /// </summary>
        [Fact]
        public void ChainShowsLiveExpiriesOpenWithFormattedPrices()
        {
            OpenChain(out var vm, out var row);
            host.Run(() =>
            {
                IPrice ask = row.CallModel.InstrumentPrice.Ask;
                Assert.Equal(Formatting.FormatPrice(ask.Value, 2), Formatting.FormatPrice(ask));
                double last = row.UnderlyingModel.LastValue;
                Assert.False(double.IsNaN(last));
                Assert.Equal(new bool?[] { row.Strike < last, row.Strike > last }, new[] { row.InTheMoney(PutCallType.Call), row.InTheMoney(PutCallType.Put) });
            });
            TradeModuleHost.WaitFor(() => host.Run(() => vm.ExpiryGridViewModel.TopLevelItems.Cast<IGridGroupItem>().All(g => !g.Collapsed)), "the expiry groups to open");
            host.Run(() => Assert.All(vm.ExpiryGridViewModel.TopLevelItems.Cast<IGridGroupItem>(),
                g => Assert.True(OptionChainViewModel.GetExpiryForGroup(g).Expiry.ActualDate >= DateTime.Today)));
        }

        /// <summary>
        /// The chain lays its call columns left of the strike and its puts right of it (CorrectColumnOrder moves each column
        /// in turn, which a grid must do as .NET's does: taking the column out and putting it in at its new place).
        /// </summary>
        [Fact]
        public void ChainLaysItsCallsLeftOfTheStrikeAndItsPutsRight()
        {
            var chain = OpenChain(out var vm, out var row);
            var view = (OptionChainExpiryGridView)TradeModuleHost.Field(chain, "_optionChainGridView");
            host.Run(() =>
            {
                Assert.True((bool)typeof(OptionChainExpiryGridView).GetMethod("ColumnOrderIsValid", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, null));
                Assert.Equal(view.GridView.Columns.Count, view.GridView.Columns.Select(c => c.DisplayIndex).Distinct().Count());
            });
        }

        /// <summary>The heading's calls and puts labels stand over the first visible call and put columns (the hidden columns left out).</summary>
        [Fact]
        public void HeadingLabelsStandOverTheirColumns()
        {
            var heading = TradeModuleHost.Field(OpenChain(out _, out _), "_optionChainHeading");
            var grid = (GridView)TradeModuleHost.Field(heading, "_gridView");
            Func<string, int> left = label => ((Label)TradeModuleHost.Field(heading, label)).Left;
            TradeModuleHost.WaitFor(() => host.Run(() => left("_putsLabel") == grid.GetColumnBounds("PutBidSize").Left), "the puts heading");
            Assert.Equal(host.Run(() => grid.GetColumnBounds("CallOpenInt").Left), host.Run(() => left("_callsLabel")));
        }
    }
}
