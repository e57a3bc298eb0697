using System;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The exchange-traded options modules (part 017) against the server stand-in's AAPL options.</summary>
    [Collection("WinForms")]
    public class ContractOptionsTests : IClassFixture<TradeModuleHost>
    {
        private const string Account = "1001/USD";
        private const string Call = "AAPL/15F27C190";
        private readonly TradeModuleHost host;

        public ContractOptionsTests(TradeModuleHost host)
        {
            this.host = host;
        }

        private static ModuleParameters Parameters(string symbol, InstrumentTypes type, double amount)
        {
            var parameters = new ModuleParameters { Account = Account, Amount = amount };
            parameters.Instruments.Add(new Instrument(symbol, type, false));
            return parameters;
        }

        private double Net(string symbol = Call, InstrumentTypes type = InstrumentTypes.StockOptions)
        {
            return host.NetAmount(Account, symbol, type);
        }

        /// <summary>Clicks a button as the user does.</summary>
        private static void Click(object button)
        {
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        /// <summary>Opens the options ticket on the call and buys the amount with the trade panel's buy button.</summary>
        private ContractOptionsAdvancedTrade BuyCall(double amount)
        {
            var ticket = host.Open<ContractOptionsAdvancedTrade>("Trade.ContractOptions.AdvancedTrade", Parameters(Call, InstrumentTypes.StockOptions, amount));
            var logic = (ContractOptionsTradeLogic)TradeModuleHost.Field(ticket, "_contractOptionTradeLogic");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.Instrument != null && logic.Instrument.Symbol == Call && logic.CanDirectTrade(BuySellType.Buy)), "a tradable call");
            double before = Net();
            var area = (OptionTradeArea)TradeModuleHost.Field(ticket, "optionTradeArea");
            host.Run(() => Click(TradeModuleHost.Field(area, "buttonBuy")));
            TradeModuleHost.WaitFor(() => Net() == before + amount, "the buy");
            return ticket;
        }

        [Fact]
        public void TicketBuysTheCallAtTheAsk()
        {
            BuyCall(2);
            Assert.Empty(host.Messages);
        }
    }
}
